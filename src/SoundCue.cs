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
		Cue3 = 3
	}
}
