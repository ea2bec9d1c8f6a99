namespace App
{
	/// <summary>
	/// Priorities of nodes in the content tree; a higher one loads and draws later among its
	/// siblings.
	/// </summary>
	class Capacities
	{
		public static readonly int ScreenCapacity = 16;

		public static readonly int LargeCapacity = 256;
	}
}
