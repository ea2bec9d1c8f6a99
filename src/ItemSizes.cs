namespace App
{
	/// <summary>
	/// Update slots: the priority an object is attached with in the update tree. Lower slots update
	/// first.
	/// </summary>
	class ItemSizes
	{
		public static readonly int Level2 = 2;

		public static readonly int Level6 = 6;

		public static readonly int Level7 = 7;

		public static readonly int Level8 = 8;

		public static readonly int Level16 = 16;

		public static readonly int Level20 = 20;
	}
}
