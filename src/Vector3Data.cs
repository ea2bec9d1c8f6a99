namespace App
{
	/// <summary>
	/// マップ上の位置。X, Y はタイル座標、Z は高さ
	/// </summary>
	struct Vector3Data
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3Data(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vector3Data(TilePosition pos)
			: this(pos.X, pos.Y, pos.Height)
		{
		}
	}
}
