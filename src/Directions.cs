/*
 * Four-direction helpers for tiles: a table of unit offsets indexed 0 to 3, the reverse mapping
 * from a vector to an index, and the Manhattan distance.
 */
using System;
using Microsoft.Xna.Framework;

namespace App
{
	class Directions
	{
		static TilePosition[] pos = new TilePosition[]
		{
			new TilePosition( 0, 1, 0),
			new TilePosition(-1, 0, 0),
			new TilePosition( 0,-1, 0),
			new TilePosition( 1, 0, 0)
		};

		/// <summary>
		/// The inverse of GetDirection: (0,1), (-1,0), (0,-1) and (1,0) give 0, 1, 2 and 3; other
		/// vectors go to the nearest quarter turn.
		/// </summary>
		public static Int32 GetDirectionIndex(TilePosition pos)
		{
			float length = 1 / (float)Math.Sqrt(pos.X * pos.X + pos.Y * pos.Y);
			float cosX = pos.X * length;
			float cosY = pos.Y * length;
			float angle = (float)Math.Atan2(cosY, cosX);
			// For example, (0,-1) has angle -pi/2, which gives -1 + 3 = 2.
			int dir = (int)(MathUtil.RoundToStep(angle, MathHelper.PiOver2) / MathHelper.PiOver2) + 3;
			return ((dir < 0) ? dir + 4 : dir) & 3;
		}

		/// <summary>
		/// タイル間の距離 (X と Y の差の絶対値の和)
		/// </summary>
		public static int Distance(TilePosition a, TilePosition b)
		{
			return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
		}

		/// <summary>
		/// 移動差分を求める
		/// </summary>
		public static TilePosition GetDirection(int dir)
		{
			// The mask wraps any int into 0..3, e.g. -1 gives 3 and 5 gives 1.
			return pos[dir & 3];
		}
	}
}
