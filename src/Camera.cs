/*
 * Keeps a focus position and zoom that ease toward target values. ScrollTo and SetTargetZoom set
 * the targets, and each Update moves the current values 5% of the remaining way. ApplyTo then
 * offsets a position so the focus lands at the center of the render texture and maps its Z into
 * MinZoom..MaxZoom. ApplyTo reads the map through BattleScene.Current.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	/// <summary>
	/// カメラ
	/// </summary>
	class Camera : IGameObject, IDisposable
	{
		// 最小拡大率
		public static readonly float MinZoom = 0.1f;

		// 最大拡大率
		public static readonly float MaxZoom = 0.5f;


		private ActorNode mC;

		/// <summary>
		/// カメラ座標
		/// </summary>
		private Vector3Data mCameraPos;

		/// <summary>
		/// カメラ目標座標
		/// </summary>
		private Vector3Data mCameraTargetPos;

		/// <summary>
		/// カメラ拡大率
		/// </summary>
		private float mCameraZoom = 1.0f;

		/// <summary>
		/// カメラ拡大目標率
		/// </summary>
		private float mCameraTargetZoom = 1.0f;

		public ActorNode Components2 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }

		public Vector3Data Focus { get { return mCameraPos; } set { mCameraPos = value; } }

		public float Zoom { get { return mCameraZoom; } set { mCameraZoom = value; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Camera()
		{
			mC = new ActorNode(this);
			mCameraPos = new Vector3Data(0, 0, 0);
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~Camera()
		{
			Dispose(false);
		}

		/// <summary>
		/// Idispsableパターンによるデストラクタ
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool B)
		{
			if (B)
			{
				Components2.Dispose();
			}
		}

		/// <summary>
		/// ターゲット倍率設定
		/// </summary>
		/// <param name="zoom"></param>
		public void SetTargetZoom(float zoom)
		{
			mCameraTargetZoom = zoom;
		}

		/// <summary>
		/// 指定タイルをカメラの目標座標にする
		/// </summary>
		public void ScrollTo(TilePosition pos)
		{
			// Only the target changes here; the visible focus follows over later Update calls.
			mCameraTargetPos = new Vector3Data(pos);
		}

		/// <summary>
		/// カメラ座標と拡大率を座標に適用
		/// </summary>
		public void ApplyTo(ref Vector3 camera)
		{
			// Converts the focus from map coordinates to world pixels through the current scene's
			// map.
			Vector3 target = BattleScene.Current.Map.ToWorldPosition(mCameraPos);

			// Subtracting the focus and adding half the texture size puts a point at the focus
			// exactly in the center of the render texture.
			camera.X = camera.X - target.X + RenderTargetPair.TextureWidth / 2;
			camera.Y = camera.Y - target.Y + RenderTargetPair.TextureHeight / 2;
			// Z is taken as a 0..1 ratio; e.g. 0.5 becomes 0.5 * 0.4 + 0.1 = 0.3, and 0 and 1 give
			// MinZoom and MaxZoom.
			camera.Z = camera.Z * (MaxZoom - MinZoom) + MinZoom;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// ターゲットへスムージング移動
			Vector3 current = new Vector3(mCameraPos.X, mCameraPos.Y, mCameraPos.Z);
			Vector3 target = new Vector3(mCameraTargetPos.X, mCameraTargetPos.Y, mCameraTargetPos.Z);
			// Each call keeps 95% of the remaining gap, e.g. 100 becomes 95 and then 90.25, so the
			// focus approaches the target without ever reaching it exactly.
			Vector3.Lerp(ref current, ref target, 0.05f, out current);

			// The eased values are written back field by field into mCameraPos.
			mCameraPos.X = current.X;
			mCameraPos.Y = current.Y;
			mCameraPos.Z = current.Z;

			// ターゲット倍率を作用
			mCameraZoom = MathUtil.Lerp(mCameraZoom, mCameraTargetZoom, 0.05f);
		}
	}
}
