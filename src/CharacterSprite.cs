/*
 * Wraps an AnimatedSprite loaded from a per-character folder and keeps it in step with a grid
 * position and a facing/variant motion code. SetAnimation pushes the combined code to the sprite.
 * Update reprojects the position through the current battle map and view every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class CharacterSprite : IGameObject, IDisposable
	{
		ActorNode cont_;
		AnimatedSprite ani;
		int direction_;
		Vector3Data pos_;
		int motion;
		
		public static readonly int FacingDown = 0;
		public static readonly int FacingLeft = 1;
		public static readonly int FacingRight = 2;
		public static readonly int FacingUp = 3;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components17
		{
			get
			{
				return cont_;
			}
		}
		
		ActorNode IGameObject.Components
		{
			get
			{
				return Components17;
			}
		}
		
		public int CurrentAnimation
		{
			get
			{
				return direction_;
			}
		}
		
		public Vector3Data Position
		{
			get
			{
				return pos_;
			}
			set
			{
				pos_ = value;
			}
		}
		
		public int Variant
		{
			get
			{
				return motion;
			}
			set
			{
				motion = value;
			}
		}
		
		public bool IsVisible
		{
			get
			{
				return ani.IsVisible;
			}
			set
			{
				ani.IsVisible = value;
			}
		}
		
		public CharacterSprite(string filename)
		{
			cont_ = new ActorNode(this);
			direction_ = FacingDown;
			motion = 0;
			// Animation data comes from Charactors\<filename>\Animation.xml, and the same folder
			// is passed as the asset base path.
			ani = new AnimatedSprite("Charactors\\"+filename+"\\Animation.xml","Charactors\\"+filename+"\\",filename);
			cont_.Attach(ani, 0);
		}
		
		~CharacterSprite()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Components17.Dispose();
			}
		}
		
		/// <summary>
		/// Changing Variant alone does not reach the sprite, because the motion code is only
		/// recomputed here; for example, Variant 2 with FacingRight gives 2 + 2*1000 = 2002.
		/// </summary>
		public void SetAnimation(int d)
		{
			direction_ = d;
			int motionTmp = direction_+motion*1000;
			ani.SetMotion(motionTmp);
		}
		
		///<summary>フレームアップデート</summary>
		public virtual void Update()
		{
			Vector3 temp = BattleScene.Current.Map.ToWorldPosition(pos_);
			BattleScene.Current.View.ApplyTo(ref temp);
			ani.Position = temp;
		}
	}
}
