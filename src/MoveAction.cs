/*
 * Runs a player-controlled unit's turn, which is a move optionally followed by an attack. The
 * constructor marks reachable tiles in a PathFinder, centres the view, and opens a CommandMenu and
 * a UnitInfoPanel. Each Update call polls components attached to Components5: the menu choice,
 * then a move cursor, then, for Attack only, an enemy-target cursor. A chosen target takes damage,
 * and 60 calls later the turn ends. Each state finds and disposes the components that the previous
 * state attached, so they must exist when that state runs. A cursor in the Selecting state is
 * handled as a decision and one in the Confirmed state as a cancel.
 */
namespace App
{
	partial class MoveAction : UnitAction
	{
		public enum FieldTransitionState
		{
			Start,
			LoadMap,
			FadeOut,
			Move,
			FadeIn,
			Finished,
		}

		/// <summary>
		/// Starts at Start because it keeps the enum's default value.
		/// </summary>
		FieldTransitionState m_State;

		UnitEntity m_pMyUnit;

		/// <summary>
		/// Together with m_sourceDirection, holds the position and facing at construction. Both are
		/// restored when attack targeting is cancelled.
		/// </summary>
		TilePosition m_sourcePos;
		int m_sourceDirection;
		int m_count;

		PathFinder m_pFinding;

		/// <summary>
		/// The menu choice taken in Start. LoadMap checks whether it is Attack.
		/// </summary>
		CommandMenu.MenuSelection m_faceSide;

		public MoveAction( UnitEntity unit )
		{
			m_pMyUnit = unit;
			m_sourcePos = unit.State.Position;
			m_sourceDirection = unit.State.Facing;
			m_pFinding = new PathFinder( BattleScene.Current.Map );

			for( int y = 0; y < BattleScene.Current.Map.Height; y++ )
			{
				for( int x = 0; x < BattleScene.Current.Map.Width; x++ )
				{
					TilePosition temp = new TilePosition( x, y, 0 );
					// Row-major index. On a 10-wide map, tile (3,2) has index 2*10+3 = 23.
					int index = y * BattleScene.Current.Map.Width + x;
					// The flag is cleared first, so tiles skipped by the checks below stay
					// unreachable.
					m_pFinding.Reachable[ index ] = false;

					// Tiles whose ExitCost is 0 or less are unreachable.
					if( BattleScene.Current.Map.ExitCost( temp ) <= 0 )
						continue;

					UnitEntity pOther = BattleScene.Current.FindUnitAt( temp );
					// A tile held by another unit is unreachable. The unit's own tile stays
					// reachable.
					if( pOther != null && pOther != unit )
						continue;

					m_pFinding.Reachable[ index ] = true;
				}
			}

			BattleScene.Current.View.ScrollTo( m_pMyUnit.State.Position );
			BattleScene.Current.View.SetTargetZoom( BattleScene.MaxSpeed );

			// Opens the menu and the panel that Start waits on.
			ShowReachable();
		}

		~MoveAction()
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
			fm.WriteLine( m_State.ToString() );

			switch( m_State )
			{
				case FieldTransitionState.Start:
					{
						CommandMenu pSelectCmd = Components5.FindComponent<CommandMenu>();

						// FullPushしていなかったら、
						// なにもしない。
						if( pSelectCmd.Phase != CommandMenu.MenuPhase.Active )
							break;
			
						// The selection is copied before the menu is disposed, because later
						// states read it from m_faceSide.
						m_faceSide = pSelectCmd.Selection;
						pSelectCmd.Dispose();

						UnitInfoPanel pCmdSelect = Components5.FindComponent<UnitInfoPanel>();
						// AllMapUpdate then attaches the move cursor, the overlay and the prompt
						// that LoadMap finds.
						pCmdSelect.Dispose();

						// カーソル生成
						AllMapUpdate();

						m_State = FieldTransitionState.LoadMap;
						break;
					}
				case FieldTransitionState.LoadMap:
					{
						// Both components are looked up on every call, and LoadMap assumes that
						// they exist.
						MapCursorController pCur = Components5.FindComponent<MapCursorController>();
						MoveRangeOverlay pFinalScr = Components5.FindComponent<MoveRangeOverlay>();

						// 決定・・・
						if( pCur.State == MapCursorController.SelectionState.Selecting )
						{
							pCur.IsVisible = false;
							BattleScene.Current.View.ScrollTo( pCur.SelectedPosition );
							BattleScene.Current.View.SetTargetZoom( BattleScene.MaxSpeed );
							m_pMyUnit.State.Position = pCur.SelectedPosition;
							// Facing comes from the offset between the chosen tile and the
							// position at construction.
							m_pMyUnit.State.Facing = Directions.GetDirectionIndex( TilePosition.Subtract( pCur.SelectedPosition, m_sourcePos ) );

							PromptBanner pMsgClose = Components5.FindComponent<PromptBanner>();
							pMsgClose.Dispose();

							pCur.Dispose();
							pFinalScr.Dispose();

							// Only Attack continues to targeting. Any other choice ends the turn
							// with a Critical hit kind and returns without base.Update.
							switch( m_faceSide )
							{
								case CommandMenu.MenuSelection.Attack:
									m_State = FieldTransitionState.FadeOut;
									break;
								default:
									m_pMyUnit.State.ApplyHit( Unit.HitKind.Critical );
									this.Dispose();
									return;
							}
						}
						// キャンセル・・・
						else if( pCur.State == MapCursorController.SelectionState.Confirmed )
						{
							// On cancel the unit has not moved yet. ShowReachable reopens the menu
							// and the panel, and the state goes back to Start.
							pCur.IsVisible = false;
							BattleScene.Current.View.ScrollTo( m_pMyUnit.State.Position );
							BattleScene.Current.View.SetTargetZoom( BattleScene.MaxSpeed );
							ShowReachable();

							PromptBanner pMsgClose = Components5.FindComponent<PromptBanner>();
							if( pMsgClose != null )
								pMsgClose.Dispose();

							m_State = FieldTransitionState.Start;

							pCur.Dispose();
							pFinalScr.Dispose();
						}
						break;
					}
				case FieldTransitionState.FadeOut:
					{
						// Runs for a single call. It attaches the panel, an enemy-mode cursor and
						// an overlay ranged by Jump, and the attack prompt, all of which Move then
						// polls.
						Components5.Attach( new UnitInfoPanel( m_pMyUnit.State, UnitInfoPanel.PanelSide.Left ), 0 );

						MapCursorController pSourceCursor = new MapCursorController( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.Jump, MapCursorController.TargetMode.Enemy );
						pSourceCursor.IsVisible = true;
						Components5.Attach( pSourceCursor, 0 );

						Components5.Attach( new PromptBanner( PromptBanner.PromptKind.AttackTarget ), 0 );

						m_State = FieldTransitionState.Move;

						MoveRangeOverlay pEntrySourceFaceCmd = new MoveRangeOverlay( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.Jump, MoveRangeOverlay.Faction.Enemy );
						Components5.Attach( pEntrySourceFaceCmd, 0 );
						break;
					}
				case FieldTransitionState.Move:
					{
						MapCursorController pSourceCursor = Components5.FindComponent<MapCursorController>();
						MoveRangeOverlay pTargetCursor = Components5.FindComponent<MoveRangeOverlay>();

						if( pSourceCursor.State == MapCursorController.SelectionState.Selecting )
						{
							// Faces the target, measured from the unit's new position.
							m_pMyUnit.State.Facing = Directions.GetDirectionIndex( TilePosition.Subtract( pSourceCursor.SelectedPosition, m_pMyUnit.State.Position ) );

							m_State = FieldTransitionState.FadeIn;
							m_count = 0;

							UnitInfoPanel pInfoPanel = Components5.FindComponent<UnitInfoPanel>();
							pInfoPanel.Dispose();

							// 取得
							UnitEntity pOpenEnemy = BattleScene.Current.FindUnitAt( pSourceCursor.SelectedPosition );
							int sourceDirection = CombatMath.CalculateDamage( pOpenEnemy.State, m_pMyUnit.State );
							pOpenEnemy.State.TakeDamage( sourceDirection );
							Components5.Attach( new DamagePopup( pOpenEnemy.State.Position, DamagePopup.PopupKind.Damage, sourceDirection ), 0 );

							if( pOpenEnemy.State.IsDefeated() )
							{
								pOpenEnemy.Hide();
							}

							pSourceCursor.IsVisible = false;

							pSourceCursor.Dispose();
							pTargetCursor.Dispose();
						}
						// キャンセルされた時の
						else if( pSourceCursor.State == MapCursorController.SelectionState.Confirmed )
						{
							// 戻す。
							UnitInfoPanel pInfoPanel = Components5.FindComponent<UnitInfoPanel>();
							if( pInfoPanel != null )
								pInfoPanel.Dispose();

							// Cancelling the target restores the original position and facing. It
							// rebuilds the move cursor, so the player picks a destination again,
							// and m_faceSide stays Attack.
							m_pMyUnit.State.Position = m_sourcePos;
							m_pMyUnit.State.Facing = m_sourceDirection;
							AllMapUpdate();

							m_State = FieldTransitionState.LoadMap;

							pSourceCursor.IsVisible = false;

							pSourceCursor.Dispose();
							pTargetCursor.Dispose();
						}

						break;
					}
				case FieldTransitionState.FadeIn:
					{
						{
							// Waits 60 calls after the attack before ending the turn with a Normal
							// hit kind.
							if( ++m_count < 60 )
								break;
						}

						m_State = FieldTransitionState.FadeOut;
						m_pMyUnit.State.ApplyHit( Unit.HitKind.Normal );
						this.Dispose();
						return;
					}
			}
			// Runs only on calls that did not end the action.
			base.Update();
		}

		// 全部動作
		void AllMapUpdate()
		{
			BattleScene.Current.View.ScrollTo( m_pMyUnit.State.Position );
			BattleScene.Current.View.SetTargetZoom( BattleScene.BaseSpeed );

			// The cursor uses MoveRange and Empty target mode, and the overlay below uses the ally
			// faction, for picking a destination.
			MapCursorController pSourceCursor = new MapCursorController( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.MoveRange, MapCursorController.TargetMode.Empty );
			pSourceCursor.IsVisible = true;
			Components5.Attach( pSourceCursor, 0 );

			MoveRangeOverlay pDispTargetCommand = new MoveRangeOverlay( m_pMyUnit, m_pMyUnit.State.Position, m_pMyUnit.State.MoveRange, MoveRangeOverlay.Faction.Ally );
			Components5.Attach( pDispTargetCommand, 0 );

			// The prompt already attached, if one is found, is disposed before the MoveTarget
			// prompt is added.
			PromptBanner pMsgClose = Components5.FindComponent<PromptBanner>();
			if( pMsgClose != null )
				pMsgClose.Dispose();
			Components5.Attach( new PromptBanner( PromptBanner.PromptKind.MoveTarget ), 0 );
		}

		// コマンドメニューとユニット情報を開く
		void ShowReachable()
		{
			// Attaches the menu and the panel that Start expects to find.
			Components5.Attach( new CommandMenu( m_pMyUnit ), 0 );
			Components5.Attach( new UnitInfoPanel( m_pMyUnit.State, UnitInfoPanel.PanelSide.Left ), 0 );
		}
	}
}
