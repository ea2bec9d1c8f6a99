using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace App
{
	/// <summary>
	/// ユニットの行動の基底クラス
	/// </summary>
	abstract class UnitAction : IGameObject, IDisposable
	{
		private ActorNode mC;

		/// <summary>
		/// キャラクター階層
		/// </summary>
		public ActorNode Components5 { get { return mC; } }
		ActorNode IGameObject.Components { get { return mC; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitAction()
		{
			mC = new ActorNode(this);
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~UnitAction()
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
				Components5.Dispose();
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public virtual void Update()
		{
		}
	}
}
