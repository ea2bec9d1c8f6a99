using System;
using Microsoft.Xna.Framework.Input;

namespace App
{
	/// <summary>
	/// キー入力。毎更新キーボードの状態を読み、押した瞬間・押しっぱなし・リピートを返す
	/// </summary>
	class KeyboardInput : IGameObject, IDisposable
	{
		/// <summary>
		/// The keys the game reads; m_Held counts, for each, the updates it has been down.
		/// Declared before ms_Instance, which needs them when the type loads.
		/// </summary>
		static readonly Keys[] ms_Keys = new Keys[] { Keys.X, Keys.Z, Keys.C, Keys.Q, Keys.W, Keys.Up, Keys.Down, Keys.Left, Keys.Right };
		int[] m_Held = new int[ ms_Keys.Length ];

		static KeyboardInput ms_Instance = new KeyboardInput();

		public static KeyboardInput Instance
		{
			get { return ms_Instance; }
		}

		/// <summary>
		/// Updates between two repeats of a held key.
		/// </summary>
		public static readonly int RepeatInterval = 8;

		public ActorNode Components7 { get { return m_pUpdateTable; } }
		ActorNode m_pUpdateTable;
		ActorNode IGameObject.Components { get { return m_pUpdateTable; } }

		public static bool XPressed { get { return Held( Keys.X ) == 1; } }
		public static bool ZPressed { get { return Held( Keys.Z ) == 1; } }
		public static bool CHeld { get { return Held( Keys.C ) > 0; } }
		public static bool QRepeat { get { return Repeat( Keys.Q ); } }
		public static bool WRepeat { get { return Repeat( Keys.W ); } }
		public static bool UpRepeat { get { return Repeat( Keys.Up ); } }
		public static bool DownRepeat { get { return Repeat( Keys.Down ); } }
		public static bool LeftRepeat { get { return Repeat( Keys.Left ); } }
		public static bool RightRepeat { get { return Repeat( Keys.Right ); } }

		public KeyboardInput()
		{
			m_pUpdateTable = new ActorNode( this );
		}

		public void Dispose()
		{
			m_pUpdateTable.Dispose();
		}

		public virtual void Update()
		{
			KeyboardState state = Keyboard.GetState();
			for( int i = 0; i < ms_Keys.Length; i++ )
			{
				m_Held[ i ] = state.IsKeyDown( ms_Keys[ i ] ) ? m_Held[ i ] + 1 : 0;
			}
		}

		static int Held( Keys key )
		{
			return ms_Instance.m_Held[ Array.IndexOf( ms_Keys, key ) ];
		}

		/// <summary>
		/// True on the update the key goes down, then every RepeatInterval updates while it is held.
		/// </summary>
		static bool Repeat( Keys key )
		{
			int held = Held( key );
			return held > 0 && ( held - 1 ) % RepeatInterval == 0;
		}
	}
}
