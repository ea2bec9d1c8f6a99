namespace App
{
	/// <summary>
	/// Game difficulty setting.
	/// </summary>
	public enum Difficulty
	{
		Normal,
		Hard
	}
}
