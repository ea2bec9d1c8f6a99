namespace App
{
	/// <summary>
	/// Passed to SceneManager.Request by MainScene.
	/// </summary>
	enum SoundCue
	{
		Cue0 = 0,
		Cue1 = 1,
		Cue2 = 2,
		Cue3 = 3,
		/// <summary>
		/// The scenes SceneManager builds; Host (the battle) is Cue0, which MainScene requests.
		/// </summary>
		Host = Cue0,
		Title = Cue1,
		ReturnTitle = Cue2,
		Main = Cue3
	}
}
