using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The program keeps its scenes and renderers in static instances, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
	/// <summary>
	/// Runs the program's own MainGame loop in a window (the README runs the tests under Xvfb) and
	/// calls a script after each update with the update's number; the game exits when it returns
	/// false. Keys tapped by the script are down for exactly one update, so a key tapped on two updates in a
	/// row is one press held.
	/// </summary>
	class ScriptedGame : MainGame
	{
		readonly Func<int, bool> m_Script;
		readonly int m_UpdatesPerFrame;
		readonly List<Keys> m_Tapped = new List<Keys>();
		int m_Frame;
		bool m_Done;

		ScriptedGame(int updatesPerFrame, Func<int, bool> script)
		{
			m_UpdatesPerFrame = updatesPerFrame;
			m_Script = script;
		}

		/// <summary>
		/// The program reads its data relative to the current directory.
		/// </summary>
		public static void EnterDataFolder()
		{
			Environment.CurrentDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
		}

		/// <summary>
		/// Makes a battle outside the game loop, as the current one, for the action, and disposes
		/// it afterwards.
		/// </summary>
		public static void InBattle(Action<BattleScene> action)
		{
			EnterDataFolder();
			BattleScene battle = new BattleScene();
			BattleScene.Current = battle;
			try
			{
				action(battle);
			}
			finally
			{
				battle.Dispose();
			}
		}

		public static void Play(SoundCue start, Func<int, bool> script)
		{
			Play(start, 1, script);
		}

		/// <summary>
		/// Runs several updates (each followed by the script) before each drawn frame, so that long
		/// flows take less time.
		/// </summary>
		public static void Play(SoundCue start, int updatesPerFrame, Func<int, bool> script)
		{
			EnterDataFolder();
			// A failed test may have left keys down.
			foreach (Keys key in Enum.GetValues(typeof(Keys)))
			{
				Keyboard.SetKeyState(key, false);
			}
			SceneManager.Instance.Request(start);
			ScriptedGame game = new ScriptedGame(updatesPerFrame, script);
			game.BackBufferWidth = 512;
			game.BackBufferHeight = 384;
			MainGame.Instance = game;
			game.Run();
		}

		/// <summary>
		/// Plays our units' turns by waiting where they stand: in the command menu Down to 待機 and
		/// X, then X on the unit's own tile. Call it on every update of a battle.
		/// </summary>
		public static void WaitWithOurUnits(BattleScene battle, int frame)
		{
			MoveAction action = battle.Components21.FindComponent<MoveAction>();
			if (action == null || frame % 2 != 0)
			{
				return;
			}
			CommandMenu menu = action.Components5.FindComponent<CommandMenu>();
			if (menu != null && menu != Current.m_MovedDown)
			{
				Tap(Keys.Down);
				Current.m_MovedDown = menu;
			}
			else if (menu != null || action.Components5.FindComponent<MapCursorController>() != null)
			{
				Tap(Keys.X);
			}
		}
		CommandMenu m_MovedDown;

		static ScriptedGame Current
		{
			get { return (ScriptedGame)MainGame.Instance; }
		}

		public static void Tap(params Keys[] keys)
		{
			foreach (Keys key in keys)
			{
				Keyboard.SetKeyState(key, true);
				Current.m_Tapped.Add(key);
			}
		}

		protected override void Update(GameTime gameTime)
		{
			for (int i = 0; i < m_UpdatesPerFrame && !m_Done; i++)
			{
				base.Update(gameTime);
				foreach (Keys key in m_Tapped)
				{
					Keyboard.SetKeyState(key, false);
				}
				m_Tapped.Clear();
				if (!m_Script(m_Frame++))
				{
					m_Done = true;
					Exit();
				}
			}
		}
	}

	/// <summary>
	/// What the last update queued for the screen: text lines in order, and the sprite commands
	/// (their texture keys, or their type where they have none) sorted by name.
	/// </summary>
	static class Screen
	{
		public static List<string> Texts()
		{
			List<string> texts = new List<string>();
			foreach (object entry in Field<IEnumerable>(TextRenderer.Instance, "m_Messages"))
			{
				texts.Add(Field<string>(entry, "Text"));
			}
			return texts;
		}

		public static List<string> Sprites()
		{
			List<string> keys = new List<string>();
			foreach (object command in Field<IEnumerable>(SpriteRenderer.Instance, "m_Commands"))
			{
				FieldInfo key = command.GetType().GetField("key", BindingFlags.Instance | BindingFlags.NonPublic);
				keys.Add(key == null ? command.GetType().Name : (string)key.GetValue(command));
			}
			keys.Sort(string.CompareOrdinal);
			return keys;
		}

		/// <summary>
		/// The text of the page Player shows, in the order it was queued.
		/// </summary>
		public static List<string> Page()
		{
			List<string> texts = new List<string>();
			foreach (object entry in Field<IEnumerable>(Player.Instance, "mDeffered"))
			{
				texts.Add(Field<string>(entry, "Text"));
			}
			return texts;
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}
	}
}
