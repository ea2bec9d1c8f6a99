using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace App.Tests
{
	public class BattleTests
	{
		public BattleTests()
		{
			ScriptedGame.EnterDataFolder();
		}

		/// <summary>
		/// Our units wait on every turn; the enemy in reach attacks until both are defeated, the
		/// other has nobody in reach and waits.
		/// </summary>
		[Fact]
		public void RoundsRunByChargeUntilMissionFailedThenTheTitle()
		{
			List<string> acted = new List<string>();
			Dictionary<Unit, bool> wasBlocked = new Dictionary<Unit, bool>();
			int lastTurn = 0;
			int failedAt = -1;

			ScriptedGame.Play(SoundCue.Host, 8, frame =>
			{
				BattleScene battle = BattleScene.Current;
				if (frame == 0)
				{
					Player.Instance.Slot = Slots.HudSlot;
					Assert.Equal(new[] { "Alice 1,6,1", "Bob 2,7,1", "Gob1 4,6,1", "Gob2 7,0,1" }, battle.Units.Select(u => string.Format("{0} {1},{2},{3}", u.State.Stats.label, u.State.Position.X, u.State.Position.Y, u.State.Position.Height)));
				}
				if (SceneManager.Instance.Current == SoundCue.Title)
				{
					Assert.Equal(120, frame - failedAt);
					return false;
				}

				foreach (UnitEntity unit in battle.Units)
				{
					bool blocked;
					if (unit.State.IsBlocked && !unit.State.IsDefeated() && wasBlocked.TryGetValue(unit.State, out blocked) && !blocked)
					{
						acted.Add(unit.State.Stats.label);
					}
					wasBlocked[unit.State] = unit.State.IsBlocked;
				}
				string hud = Screen.Page().FirstOrDefault(line => line.StartsWith("GT"));
				if (hud != null)
				{
					int turn = int.Parse(hud.Substring(hud.IndexOf("Turn") + 4));
					Assert.InRange(turn, lastTurn, lastTurn + 1);
					lastTurn = turn;
				}
				if (failedAt < 0 && Screen.Texts().Contains("Mission failed"))
				{
					failedAt = frame;
				}

				ScriptedGame.WaitWithOurUnits(battle, frame);
				Assert.True(frame < 20000, "the battle did not end");
				return true;
			});

			// Everyone starts with the same charge, so the first round goes by id; Gob1 attacked and
			// paid more charge than the others, who waited, so in the second round Gob2 comes first.
			Assert.Equal(new[] { "Alice", "Bob", "Gob1", "Gob2", "Alice", "Bob", "Gob2", "Gob1" }, acted.Take(8));
			Assert.True(lastTurn >= 3);
			Assert.True(failedAt > 0);
		}

		[Fact]
		public void TurnOrderIsChargeThenIdWithThoseWhoCannotActLast()
		{
			Unit low = NewUnit(0, 50);
			Unit highLaterId = NewUnit(2, 80);
			Unit highFirstId = NewUnit(1, 80);
			Unit blocked = NewUnit(3, 99);
			blocked.ApplyHit(Unit.HitKind.Normal);
			Unit defeated = NewUnit(4, 99);
			defeated.TakeDamage(defeated.HitPoints);
			List<Unit> units = new List<Unit> { blocked, low, defeated, highLaterId, highFirstId };

			units.Sort(new UnitOrder());

			Assert.Equal(new[] { 1, 2, 0 }, units.Take(3).Select(u => u.Stats.id));
			Assert.False(units[3].CanAct());
			Assert.False(units[4].CanAct());
		}

		[Fact]
		public void ChargeGrowsWithAgilityAndActingCostsOncePerRound()
		{
			Unit attacker = NewUnit(0, 0);
			attacker.AddCharge(3);
			Assert.Equal(30, attacker.Charge);
			attacker.ApplyHit(Unit.HitKind.Normal);
			Assert.Equal(-70, attacker.Charge);
			attacker.AddCharge(5);
			attacker.ApplyHit(Unit.HitKind.Normal);
			Assert.Equal(-70, attacker.Charge);

			// Waiting (Critical) gives back three times the agility.
			Unit waiter = NewUnit(1, 100);
			waiter.ApplyHit(Unit.HitKind.Critical);
			Assert.Equal(30, waiter.Charge);
		}

		[Fact]
		public void MinimumDelayIsTheFewestStepsToFullChargeOfThoseWhoCanAct()
		{
			ScriptedGame.InBattle(battle =>
			{
				Assert.Equal(10, battle.MinimumDelay());
				battle.Units[2].State.Charge = 45;
				Assert.Equal(6, battle.MinimumDelay());
				battle.Units[2].State.ApplyHit(Unit.HitKind.Normal);
				Assert.Equal(10, battle.MinimumDelay());
				foreach (UnitEntity unit in battle.Units)
				{
					unit.State.IsBlocked = true;
				}
				Assert.Equal(int.MaxValue, battle.MinimumDelay());
			});
		}

		[Fact]
		public void HeightsComeFromTheRidableChipsAndAreZeroOffTheMap()
		{
			using (GameMap map = new GameMap("Maps\\0\\Map.xml", "Maps\\0\\Chipset.xml"))
			{
				Assert.Equal(1, map.ExitCost(new TilePosition(0, 0, 0)));
				Assert.Equal(2, map.ExitCost(new TilePosition(2, 2, 0)));
				Assert.Equal(3, map.ExitCost(new TilePosition(4, 3, 0)));
				Assert.Equal(0, map.ExitCost(new TilePosition(8, 0, 0)));
				Assert.Equal(0, map.ExitCost(new TilePosition(0, -1, 0)));
			}
		}

		[Fact]
		public void AMapWhoseLayersLeaveTilesOutLoadsDrawsAndIsReleased()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "<Map><layer id='0' width='2' height='2'><point x='0' y='0' priority='0'><chip id='0' height='0' flags='ridable'/></point></layer>"
				+ "<layer id='1' width='2' height='2'><point x='1' y='1' priority='0'><chip id='0' height='1'/></point></layer></Map>");
			ScriptedGame.InBattle(battle =>
			{
				GameMap map = new GameMap(path, "Maps\\0\\Chipset.xml");
				Assert.Equal(0, map.ExitCost(new TilePosition(1, 0, 0)));
				SpriteRenderer.Instance.ClearQueue();
				map.ProjectChips();
				Assert.Equal(2, Screen.Sprites().Count);
				map.Dispose();
			});
			File.Delete(path);
		}

		[Fact]
		public void ASpriteWithACommentInItsPatternLoadsAndDraws()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "<Animation><Motion id='0'><Sprite filename='place.png'/><Pattern><!-- one frame --><Set pattern='0' delay='30'/></Pattern></Motion></Animation>");
			using (AnimatedSprite sprite = new AnimatedSprite(path, "System", "COMMENTED"))
			{
				SpriteRenderer.Instance.ClearQueue();
				sprite.Update();
				Assert.Equal(new[] { "COMMENTED0_0" }, Screen.Sprites());
			}
			File.Delete(path);
		}

		[Theory]
		[InlineData("Neutral", "Human")]
		[InlineData("Ourside", "Boss")]
		public void AnUnknownSideOrRoleInTheUnitsFileFailsTheLoad(string side, string role)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, string.Format("<Units><Unit name='A' chara='Hero' side='{0}' role='{1}' x='0' y='0'/></Units>", side, role));
			using (GameMap map = new GameMap("Maps\\0\\Map.xml", "Maps\\0\\Chipset.xml"))
			{
				Assert.Throws<Exception>(() => UnitParser.Parse(path, map));
			}
			File.Delete(path);
		}

		static Unit NewUnit(int id, int charge)
		{
			Unit unit = new Unit(id, Difficulty.味方);
			unit.HitPoints = unit.Stats.maxHitPoints;
			unit.Charge = charge;
			return unit;
		}
	}
}
