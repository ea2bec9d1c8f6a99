using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace App.Tests
{
	public class EnemyTurnTests
	{
		public EnemyTurnTests()
		{
			ScriptedGame.EnterDataFolder();
		}

		/// <summary>
		/// Our two units wait where they stand; Gob1, in reach, moves beside one of them and hits it;
		/// Gob2, far away, waits; then Alice comes up again.
		/// </summary>
		[Fact]
		public void AnEnemyInReachMovesBesideAndHitsOneOutOfReachWaits()
		{
			Dictionary<Unit, int> hpBefore = null;
			List<string> popups = new List<string>();
			int gob2Charge = -1;
			ScriptedGame.Play(SoundCue.Host, 8, frame =>
			{
				BattleScene battle = BattleScene.Current;
				Unit gob2 = battle.Units[3].State;
				ScriptedGame.WaitWithOurUnits(battle, frame);
				if (hpBefore == null && battle.Components21.FindComponent<AttackAction>() != null)
				{
					hpBefore = battle.Units.ToDictionary(u => u.State, u => u.State.HitPoints);
				}
				popups.AddRange(Screen.Texts());
				if (gob2Charge < 0 && gob2.IsBlocked)
				{
					gob2Charge = gob2.Charge;
				}
				Assert.True(frame < 3000, "the enemies did not act");
				return gob2Charge < 0 || battle.Components21.FindComponent<MoveAction>() == null;
			});

			BattleScene scene = BattleScene.Current;
			Unit gob1 = scene.Units[2].State;
			Unit hit = scene.Units.Select(u => u.State).Single(u => u.HitPoints < hpBefore[u]);
			int damage = CombatMath.CalculateDamage(hit, gob1);
			Assert.Equal(hpBefore[hit] - damage, hit.HitPoints);
			Assert.Contains(damage.ToString(), popups);
			Assert.Equal(1, Directions.Distance(gob1.Position, hit.Position));
			TilePosition toTarget = TilePosition.Subtract(hit.Position, gob1.Position);
			toTarget.Height = 0;
			Assert.Equal(toTarget, Directions.GetDirection(gob1.Facing));

			Assert.Equal(new TilePosition(7, 0, 1), scene.Units[3].State.Position);
			Assert.Equal(30, gob2Charge);
			Assert.False(scene.Units[0].State.IsBlocked);
		}

		[Fact]
		public void TheSearchTakesAnOpenAttackAndPutsEveryUnitBack()
		{
			ScriptedGame.InBattle(battle =>
			{
				// Gob1 (4,6) has the most charge, so it moves; Alice (1,6) and Bob (2,7) are in reach.
				battle.Units[2].State.Charge = 100;
				string before = Describe(battle.UnitStates);
				MoveSearch search = new MoveSearch(battle.Map, battle.UnitStates);
				// In the search's own copies a hit finishes Alice, and once she has acted too
				// everybody is blocked, so a new round starts.
				List<Unit> copies = battle.UnitStates.Select(u => search.UnitAt(u.Position)).ToList();
				search.UnitAt(new TilePosition(1, 6, 0)).HitPoints = 1;
				search.UnitAt(new TilePosition(2, 7, 0)).IsBlocked = search.UnitAt(new TilePosition(7, 0, 0)).IsBlocked = true;
				string copiesBefore = Describe(copies);

				MoveOption best = search.BestMove();

				Assert.Equal(MoveOption.StepKind.Advance, best.Kind);
				Assert.Contains(battle.Units.Take(2), u => u.State.Position.X == best.Target.X && u.State.Position.Y == best.Target.Y);
				Assert.Equal(1, Directions.Distance(best.Destination, best.Target));
				Assert.Equal(before, Describe(battle.UnitStates));
				Assert.Equal(copiesBefore, Describe(copies));
			});
		}

		[Fact]
		public void MovesLeaveOutDefeatedUnitsStrikeBesideAFarAllyAndAHitRaisesTheScore()
		{
			ScriptedGame.InBattle(battle =>
			{
				MoveSearch search = new MoveSearch(battle.Map, battle.UnitStates);
				Unit alice = search.UnitAt(new TilePosition(1, 6, 0));
				Unit gob1 = search.UnitAt(new TilePosition(4, 6, 0));
				Unit gob2 = search.UnitAt(new TilePosition(7, 0, 0));

				float score = search.StaticScore(gob1);
				alice.TakeDamage(10);
				Assert.True(search.StaticScore(gob1) > score);

				alice.TakeDamage(alice.HitPoints);
				Assert.DoesNotContain(search.GenerateMoves(gob1), m => m.Kind == MoveOption.StepKind.Advance && m.Target.X == 1 && m.Target.Y == 6);

				gob1.Position = new TilePosition(7, 3, 1);
				Assert.Contains(search.GenerateMoves(gob2), m => m.Kind == MoveOption.StepKind.Strike);
			});
		}

		static string Describe(IEnumerable<Unit> units)
		{
			return string.Join(";", units.Select(u => string.Format("{0},{1},{2} {3} {4} {5} {6} {7}", u.Position.X, u.Position.Y, u.Position.Height, u.Facing, u.HitPoints, u.Charge, u.IsBlocked, u.StateFlags)));
		}

		[Fact]
		public void FindMovableReachesTilesCloserThanTheRangeAroundBlockedOnes()
		{
			using (GameMap map = new GameMap("Maps\\0\\Map.xml", "Maps\\0\\Chipset.xml"))
			{
				PathFinder finder = new PathFinder(map);
				Assert.Equal(new[] { "0,0", "0,1", "0,2", "1,0", "1,1", "2,0" }, Tiles(finder.FindMovable(new TilePosition(0, 0, 1), 3)));

				finder.Reachable[1] = false;
				Assert.Equal(new[] { "0,0", "0,1", "0,2", "1,1" }, Tiles(finder.FindMovable(new TilePosition(0, 0, 1), 3)));
			}
		}

		static IEnumerable<string> Tiles(List<TilePosition> tiles)
		{
			return tiles.Select(t => t.X + "," + t.Y).OrderBy(t => t);
		}
	}
}
