/*
 * Collects draw commands during a frame and replays them in sorted order. The Add methods append
 * command objects. DrawAll sorts the list and draws each command. Update clears the list. Commands
 * must therefore be added after Update and before DrawAll in each frame, or they are dropped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
	partial class SpriteRenderer : IGameObject, IDisposable
	{
		/// <summary>
		/// 更新テーブル
		/// </summary>
		public ActorNode Disposables { get { return m_pUpdateTable; } }
		ActorNode m_pUpdateTable;
		ActorNode IGameObject.Components { get { return Disposables; } }

		public static SpriteRenderer Instance { get { return ms_Instance; } }

		System.Collections.Generic.List<DrawCommand> m_Commands = new System.Collections.Generic.List<DrawCommand>();

		public SpriteRenderer()
			: base()
		{
			m_pUpdateTable = new ActorNode( this );
		}

		#region IDisposable メンバ

		/// <summary>
		/// Explicit interface implementation, reachable only through an IDisposable reference.
		/// </summary>
		void IDisposable.Dispose()
		{
			Disposables.Dispose();
		}
		#endregion

		#region アプリケーションの実装
		/// <summary>
		/// 更新。
		/// </summary>
		public virtual void Update()
		{
			// Clears the commands from the previous frame.
			ClearQueue();
		}

		public void DrawAll( GraphicsDevice gd )
		{
			// Order comes from DrawCommand's own comparison, not from insertion order. List.Sort
			// is not stable, so commands that compare equal may swap.
			m_Commands.Sort();
			foreach( DrawCommand cmd in m_Commands )
				cmd.Draw( gd );
		}

		/// <summary>
		/// 描画命令を全て捨てる。
		/// </summary>
		public void ClearQueue()
		{
			m_Commands.Clear();
		}

		public void AddSprite( DrawLayer layer, Color color )
		{
			m_Commands.Add( new FillCommand( layer, color ) );
		}

		public void AddRectangle( DrawLayer layer, int x, int y, int width, int height, Color color )
		{
			m_Commands.Add( new RectCommand( layer, x, y, width, height, color ) );
		}

		public void AddText( DrawLayer layer, float x, float y, float z, Color color, string name )
		{
			// This overload passes false for the flag.
			m_Commands.Add( new TextCommand( layer, x, y, z, color, name, false ) );
		}

		public void AddTextScaled( DrawLayer layer, float x, float y, float z, float scale, Color color, string name )
		{
			m_Commands.Add( new ScaledTextCommand( layer, x, y, z, scale, color, name, false ) );
		}

		public void AddText( DrawLayer layer, float x, float y, float z, Color color, string name, bool flag )
		{
			m_Commands.Add( new TextCommand( layer, x, y, z, color, name, flag ) );
		}

		#endregion

		/// <summary>
		/// The single shared instance used by ChipSprite and FaceSprite.
		/// </summary>
		static SpriteRenderer ms_Instance = new SpriteRenderer();
	}
}
