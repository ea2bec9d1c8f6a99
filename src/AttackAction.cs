/*
 * Runs one unit's turn without player input, as a state machine that moves one step per Update
 * call. The constructor centres the view on the unit and attaches an ally-faction move-range
 * overlay. After 60 Idle calls a MoveSearch picks the best move, the unit is placed there, and the
 * overlay is disposed. An Advance move then shows an info panel and an enemy-faction overlay, and
 * 60 calls later it applies damage to the unit at the move's target. Any other move kind ends the
 * turn at once. Both endings call ApplyHit on the unit's state and dispose the action.
 */
namespace App
{
	class AttackAction : UnitAction
	{
		public enum EncounterState
		{
			Idle,
			Prepare,
			Check,
			Fight,
			Finish,
		}
		/// <summary>
		/// Starts as Idle because it keeps the enum's default value. Prepare only passes to Check,
		/// so the chosen move is examined one call after it is made.
		/// </summary>
		EncounterState m_State;

		UnitEntity m_pMyUnit;
		TilePosition m_sourcePos;
		/// <summary>
		/// Counts Update calls for the 60-call waits in Idle, Fight and Finish. It is reset to 0
		/// when Fight and Finish are entered, so each wait is a full 60 calls.
		/// </summary>
		int m_count;

		/// <summary>
		/// Set in Idle. Check reads its Kind and Fight reads its Target, so it must hold a result
		/// before Idle is left.
		/// </summary>
		MoveOption ms_tSelectedFace;

		public AttackAction( UnitEntity unit )
		{
			m_pMyUnit = unit;
			m_sourcePos = unit.State.Position;
			m_count = 0;

			// Attaches the move-range overlay that Idle later finds and disposes.
			AllMapUpdate();
		}

		~AttackAction()
		{
			Dispose( false );
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		public override void Update()
		{
			TextWriter fm = Player.CreateWriter( 12, 10, Slots.HudSlot );
			// Writes the current state's name to the HUD on every call.
			fm.WriteLine( m_State.ToString() );

			switch( m_State )
			{
				case EncounterState.Idle:
					if( ++m_count >= 60 )
					{
						// Found before the search so that it can be disposed once the new position
						// is set. It is the overlay attached by AllMapUpdate.
						MoveRangeOverlay pDispTargetCommand = Components5.FindComponent<MoveRangeOverlay>();

						MoveSearch faceSelect = new MoveSearch( BattleScene.Current.Map, BattleScene.Current.UnitStates );

						ms_tSelectedFace = faceSelect.BestMove();

						BattleScene.Current.View.ScrollTo( ms_tSelectedFace.Destination );
						BattleScene.Current.View.SetTargetZoom( BattleScene.MaxSpeed );
						// Position and facing are assigned directly from the chosen move, with no
						// step-by-step movement.
						m_pMyUnit.State.Position = ms_tSelectedFace.Destination;
						m_pMyUnit.State.Facing = ms_tSelectedFace.Direction;

						m_State = EncounterState.Prepare;

						pDispTargetCommand.Dispose();
					}
					break;
				case EncounterState.Prepare:
					m_State = EncounterState.Check;
					break;
				case EncounterState.Check:
					// 選択結果
					if( ms_tSelectedFace.Kind == MoveOption.StepKind.Advance )
					{
						Components5.Attach( new UnitInfoPanel( m_pMyUnit.State, UnitInfoPanel.PanelSide.Left ), 0 );
						m_State = EncounterState.Fight;

						m_count = 0;
						// Uses Jump as the range and the enemy faction. Fight finds this overlay
						// and disposes it when the wait ends.
						MoveRangeOverlay pFinalScroll = new MoveRangeOverlay( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.Jump, MoveRangeOverlay.Faction.Enemy );
						Components5.Attach( pFinalScroll, 0 );
					}
					else
					{
						m_pMyUnit.State.ApplyHit( Unit.HitKind.Critical );
						this.Dispose();
						return;
					}
					break;
				case EncounterState.Fight:
					// The attack display stays up for another 60 calls before damage is applied.
					if( ++m_count >= 60 )
					{
						MoveRangeOverlay pFinalScroll = Components5.FindComponent<MoveRangeOverlay>();

						m_State = EncounterState.Finish;
						m_count = 0;

						// 表示削除
						UnitInfoPanel pDelete = Components5.FindComponent<UnitInfoPanel>();
						pDelete.Dispose();

						// 取得
						UnitEntity pOpenEnemy = BattleScene.Current.FindUnitAt( new TilePosition( ms_tSelectedFace.Target.X, ms_tSelectedFace.Target.Y, BattleScene.Current.Map.ExitCost( ms_tSelectedFace.Target ) ) );
						// sourceDirection holds the damage amount from CalculateDamage. The same
						// value is subtracted and shown in the popup.
						int sourceDirection = CombatMath.CalculateDamage( pOpenEnemy.State, m_pMyUnit.State );
						pOpenEnemy.State.TakeDamage( sourceDirection );

						Components5.Attach( new DamagePopup( pOpenEnemy.State.Position, DamagePopup.PopupKind.Damage, sourceDirection ), 0 );

						// A defeated unit is only hidden, not removed, so it can still be found by
						// position lookups.
						if( pOpenEnemy.State.IsDefeated() )
						{
							pOpenEnemy.Hide();
						}

						pFinalScroll.Dispose();
					}
					break;
				case EncounterState.Finish:
					{
						if( ++m_count >= 60 )
						{
							// Finish waits 60 more calls, then ends with a Normal hit kind. The
							// state reset matters only if Update is called again after Dispose.
							m_State = EncounterState.Prepare;
							m_pMyUnit.State.ApplyHit( Unit.HitKind.Normal );
							this.Dispose();
							return;
						}

					}
					break;
			}
			// Runs only on calls that did not end the action.
			base.Update();
		}

		// 全部動作
		void AllMapUpdate()
		{
			BattleScene.Current.View.ScrollTo( m_pMyUnit.State.Position );
			// Zooms with BaseSpeed here, where the other view moves use MaxSpeed.
			BattleScene.Current.View.SetTargetZoom( BattleScene.BaseSpeed );
			MoveRangeOverlay pDispTargetCommand = new MoveRangeOverlay( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.MoveRange, MoveRangeOverlay.Faction.Ally );
			Components5.Attach( pDispTargetCommand, 0 );
		}
	}
}
