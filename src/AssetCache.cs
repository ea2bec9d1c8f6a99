namespace App
{
	/// <summary>
	/// Shared cache that MessageWindow, PromptBanner and DamagePopup each create once; nothing is
	/// kept in it.
	/// </summary>
	class AssetCache
	{
	}
}
