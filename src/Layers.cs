/*
 * Priorities passed to Attach; units and actions share 8, and the camera uses 7.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class Layers
	{
		public static readonly int CameraLayer = 7;		// カメラの優先

		public static readonly int UnitLayer = 8;		// ユニットの優先

		public static readonly int ActionLayer = 8;		// 行動の優先
	}
}
