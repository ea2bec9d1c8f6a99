/*
 * A single scene switcher keyed by SoundCue, which creates a new scene object for each requested
 * value. Title is requested at construction.
 */
namespace App
{
	class SceneManager : ScreenSwitcher<SoundCue>
	{
		public static SceneManager Instance
		{
			get { return ms_Instance; }
		}

		private SceneManager()
			: base( ItemSizes.Level16, 0, SoundCue.Title )
		{
		}

		public override IGameObject CreateScene( SoundCue _data )
		{
			switch( _data )
			{
				case SoundCue.Title:
					return new TitleScene();
				case SoundCue.Host:
					// Host also stores the new BattleScene in BattleScene.Current, which unit
					// actions read.
					return BattleScene.Current = new BattleScene();
				case SoundCue.ReturnTitle:
					return new TitleScene();
				case SoundCue.Main:
					return new MainScene();
				default:
					return null;
			}
		}

		/// <summary>
		/// The single instance is created by the static field initializer.
		/// </summary>
		static SceneManager ms_Instance = new SceneManager();
	}
}
