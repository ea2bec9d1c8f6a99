/*
 * A floating number shown over a map tile. Each Update projects the tile through the current
 * battle map and view and queues the gap value as white text; after 60 updates the popup disposes
 * itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	class DamagePopup : IGameObject, IDisposable
	{
    	public enum PopupKind
		{
    		Damage,
    		Heal
		}
	
		ActorNode cont_;
		TilePosition mob;
		PopupKind type_;
		int gap;
		int time;
		
	 	///<summary>コントローラーオブジェクト取得</summary>
		public ActorNode Components16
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
				return Components16;
			}
		}
		
		public DamagePopup(TilePosition mob, PopupKind type, int gap)
		{
			cont_ = new ActorNode(this);
			this.mob = mob;
			this.type_ = type;
			this.gap = gap;
		}
		
		~DamagePopup()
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
				Components16.Dispose();
			}
		}
		
		///<summary>フレームアップデート</summary>
		public virtual void Update()
		{
			Vector3 temp = BattleScene.Current.Map.ToWorldPosition(new Vector3Data(mob));
			BattleScene.Current.View.ApplyTo(ref temp);
			Vector2 position = new Vector2(temp.X,temp.Y);
			Color c = Color.White;
			TextRenderer.Instance.QueueText(ref position, ref c, gap.ToString());
			// time starts at 0 and is incremented before the test, so the 60th Update is the last
			// one drawn and it disposes the ActorNode.
			if((time+=1) >= 60)
			{
				Dispose();
			}
		}
		
		private static AssetCache cache = new AssetCache();
	}
}
