namespace App
{
	/// <summary>
	/// Game difficulty setting.
	/// </summary>
	public enum Difficulty
	{
		Normal,
		Hard,
		味方 = Normal,	// 味方陣営
		敵 = Hard		// 敵陣営
	}
}
