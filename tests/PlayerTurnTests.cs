using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace App.Tests
{
	public class PlayerTurnTests
	{
		/// <summary>
		/// Taps the keys one by one, each while one of our units waits for input (its command menu
		/// or a map cursor is open), until done says the flow is over.
		/// </summary>
		static void Drive(Keys[] keys, System.Func<BattleScene, bool> done)
		{
			int next = 0;
			ScriptedGame.Play(SoundCue.Host, 4, frame =>
			{
				BattleScene battle = BattleScene.Current;
				MoveAction action = battle.Components21.FindComponent<MoveAction>();
				bool waiting = action != null && (action.Components5.FindComponent<CommandMenu>() != null || action.Components5.FindComponent<MapCursorController>() != null);
				if (waiting && next < keys.Length && frame % 5 == 0)
				{
					ScriptedGame.Tap(keys[next++]);
				}
				Assert.True(frame < 2000, "the turn did not end");
				return next < keys.Length || !done(battle);
			});
		}

		[Fact]
		public void AttackMovesFacesAndHitsTheEnemyBesideAndADefeatedEnemyLeavesTheMap()
		{
			int damage = -1;
			bool popupSeen = false;
			// Alice (1,6) attacks Gob1 (4,6) from (3,6); Bob (2,7) then attacks it from (4,7).
			Drive(new[] { Keys.X, Keys.Right, Keys.Right, Keys.X, Keys.Right, Keys.X, Keys.X, Keys.Right, Keys.Right, Keys.X, Keys.Up, Keys.X }, battle =>
			{
				Unit alice = battle.Units[0].State, bob = battle.Units[1].State, gob = battle.Units[2].State;
				popupSeen |= damage > 0 && Screen.Texts().Contains(damage.ToString());
				if (alice.IsBlocked && damage < 0)
				{
					damage = CombatMath.CalculateDamage(gob, alice);
					Assert.Equal(gob.Stats.maxHitPoints - damage, gob.HitPoints);
					gob.HitPoints = damage;
				}
				return bob.IsBlocked;
			});

			BattleScene scene = BattleScene.Current;
			Unit first = scene.Units[0].State, second = scene.Units[1].State, enemy = scene.Units[2].State;
			Assert.True(popupSeen);
			Assert.Equal(new TilePosition(3, 6, 1), first.Position);
			Assert.Equal(new TilePosition(1, 0, 0), Directions.GetDirection(first.Facing));
			Assert.Equal(0, first.Charge);
			Assert.Equal(new TilePosition(4, 7, 1), second.Position);
			Assert.Equal(new TilePosition(0, -1, 0), Directions.GetDirection(second.Facing));
			Assert.True(enemy.IsDefeated());
			Assert.Null(scene.FindUnitAt(new TilePosition(4, 6, 1)));
		}

		[Fact]
		public void WaitMovesAndEndsTheTurnForLessCharge()
		{
			Drive(new[] { Keys.Down, Keys.X, Keys.Right, Keys.X }, battle => battle.Units[0].State.IsBlocked);

			Unit alice = BattleScene.Current.Units[0].State;
			Assert.Equal(new TilePosition(2, 6, 1), alice.Position);
			Assert.Equal(30, alice.Charge);
		}

		[Fact]
		public void CancellingTheTargetPutsTheUnitBackAndReopensTheDestination()
		{
			int after = 0;
			Drive(new[] { Keys.X, Keys.Right, Keys.Right, Keys.X, Keys.Z }, battle => ++after > 10);

			BattleScene scene = BattleScene.Current;
			MoveAction action = scene.Components21.FindComponent<MoveAction>();
			Assert.Equal(new TilePosition(1, 6, 1), scene.Units[0].State.Position);
			Assert.Equal(0, scene.Units[0].State.Facing);
			Assert.NotNull(action.Components5.FindComponent<MapCursorController>());
			Assert.Null(action.Components5.FindComponent<CommandMenu>());
		}

		[Fact]
		public void PickingNeedsATileCloserThanTheRangeAndTheRightOccupant()
		{
			ScriptedGame.InBattle(battle =>
			{
				UnitEntity alice = battle.Units[0];
				// Alice stands on (1,6), Bob on (2,7); (1,3) and (3,6) are free.
				Assert.Equal(MapCursorController.SelectionState.Idle, Pick(alice, MapCursorController.TargetMode.Empty, Keys.Up, Keys.Up, Keys.Up));
				Assert.Equal(MapCursorController.SelectionState.Selecting, Pick(alice, MapCursorController.TargetMode.Empty, Keys.Right, Keys.Right));
				Assert.Equal(MapCursorController.SelectionState.Selecting, Pick(alice, MapCursorController.TargetMode.Empty));
				Assert.Equal(MapCursorController.SelectionState.Idle, Pick(alice, MapCursorController.TargetMode.Empty, Keys.Right, Keys.Down));
				Assert.Equal(MapCursorController.SelectionState.Idle, Pick(alice, MapCursorController.TargetMode.Enemy));
				Assert.Equal(MapCursorController.SelectionState.Selecting, Pick(alice, MapCursorController.TargetMode.Enemy, Keys.Right, Keys.Down));
			});
		}

		[Fact]
		public void TheRangeHidesTheMarkOfATileAUnitStepsOnto()
		{
			ScriptedGame.InBattle(battle =>
			{
				Unit bob = battle.Units[1].State;
				bob.Position = new TilePosition(7, 7, 1);
				using (MoveRangeOverlay range = new MoveRangeOverlay(battle.Units[0], battle.Units[0].State.Position, 3, MoveRangeOverlay.Faction.Ally))
				{
					range.Update();
					int shown = range.Components13.FindComponents<AnimatedSprite>().Count(marker => marker.IsVisible);
					bob.Position = new TilePosition(1, 5, 1);
					range.Update();
					Assert.Equal(shown - 1, range.Components13.FindComponents<AnimatedSprite>().Count(marker => marker.IsVisible));
				}
			});
		}

		/// <summary>
		/// A cursor of range 3 from the unit's tile, moved by the keys, then X.
		/// </summary>
		static MapCursorController.SelectionState Pick(UnitEntity unit, MapCursorController.TargetMode mode, params Keys[] keys)
		{
			using (MapCursorController cursor = new MapCursorController(unit, unit.State.Position, 3, mode))
			{
				foreach (Keys key in keys.Concat(new[] { Keys.X }))
				{
					Keyboard.SetKeyState(key, true);
					KeyboardInput.Instance.Update();
					cursor.Update();
					Keyboard.SetKeyState(key, false);
					KeyboardInput.Instance.Update();
				}
				return cursor.State;
			}
		}

		[Fact]
		public void AHeldArrowRepeatsOnThePressThenEveryInterval()
		{
			List<int> repeats = new List<int>();
			Keyboard.SetKeyState(Keys.Down, true);
			for (int update = 1; update <= 2 * KeyboardInput.RepeatInterval + 1; update++)
			{
				KeyboardInput.Instance.Update();
				if (KeyboardInput.DownRepeat)
				{
					repeats.Add(update);
				}
			}
			Keyboard.SetKeyState(Keys.Down, false);
			KeyboardInput.Instance.Update();

			Assert.Equal(new[] { 1, 1 + KeyboardInput.RepeatInterval, 1 + 2 * KeyboardInput.RepeatInterval }, repeats);
		}
	}
}
