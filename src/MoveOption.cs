/*
 * Describes one candidate action for the search, namely the unit, where it moves, which way it
 * faces, the action kind and the target, together with its starting position and facing so that it
 * can be undone. The StateChange list is an undo log: entries saved before and during the move are
 * replayed in order by Commit, which writes the recorded values back.
 */
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// AIの行動
    /// </summary>
    partial class MoveOption
    {
        #region 操作メモリ

        /// <summary>
        /// 状態変化の記録
        /// </summary>
        private List<MoveOption.StateChange> changes = new List<MoveOption.StateChange>(0x10);

        /// <summary>
        /// 行動するユニット
        /// </summary>
        private Unit     unit = null;
        /// <summary>
        /// 移動先座標
        /// </summary>
        private TilePosition     destination;
        /// <summary>
        /// 向き
        /// </summary>
        private int   direction;
        /// <summary>
        /// 行動の種類
        /// </summary>
        private StepKind kind;
        /// <summary>
        /// 攻撃対象の座標
        /// </summary>
        private TilePosition     target;
        /// <summary>
        /// 元の座標
        /// </summary>
        private TilePosition     originalPosition;
        /// <summary>
        /// 元の向き
        /// </summary>
        private int   originalFacing;
        #endregion

        #region Getter
        /// <summary>
        /// Callers add entries before ApplyMove and ApplyMove adds more; nothing here clears the
        /// list, so entries accumulate if one option is applied more than once.
        /// </summary>
        public List<MoveOption.StateChange> Changes { get { return changes; } }
        /// <summary>
        /// 何もしない行動 (その場で向きも変えずに待つ)
        /// </summary>
        public static MoveOption CreateIdle(Unit _unit)
        {
            // Destination and facing equal the current ones and Wait has no case in ApplyMove, so
            // applying it changes no unit state, and its change list starts empty.
            MoveOption idle = new MoveOption();
            idle.Unit = _unit;
            idle.Destination = _unit.Position;
            idle.Direction = _unit.Facing;
            idle.Kind = StepKind.Wait;
            idle.OriginalPosition = _unit.Position;
            idle.OriginalFacing = _unit.Facing;
            return idle;
        }
        /// <summary>
        /// 記録した状態を元に戻す
        /// </summary>
        public void Commit()
        {
            // Entries are replayed in list order, so when one unit has two entries of the same
            // kind the later one decides the restored value.
            foreach (StateChange behavior in changes)
            {
                switch (behavior.kind)
                {
                    // Restoring HP leaves the Defeated flag set when the recorded value is 0 or
                    // below.
                    case StateChange.ChangeKind.Hp:
                        behavior.unit.HitPoints = behavior.value;
                        // A unit that had HP left was not defeated, so undoing a finishing hit
                        // revives it.
                        if (behavior.value > 0) behavior.unit.StateFlags &= ~Unit.UnitFlags.Defeated;
                        break;
                    // Restores the turn-order value held in Charge.
                    case StateChange.ChangeKind.Gauge:
                        behavior.unit.Charge = behavior.value;
                        break;
                    case StateChange.ChangeKind.Block:
                        // Value 1 restores a blocked unit; the mover's own entry records 0, as it
                        // was unblocked before acting.
                        behavior.unit.IsBlocked = behavior.value != 0;
                        break;
                    default:
                        break;
                }
            }
        }

        public Unit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        public TilePosition Destination
        {
            get
            {
                return destination;
            }
            set
            {
                destination = value;
            }
        }

        public int Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        public StepKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public TilePosition Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        public TilePosition OriginalPosition
        {
            get
            {
                return originalPosition;
            }
            set
            {
                originalPosition = value;
            }
        }

        public int OriginalFacing
        {
            get
            {
                return originalFacing;
            }
            set
            {
                originalFacing = value;
            }
        }

        /// <summary>
        /// In ApplyMove, Advance attacks the unit at Target and Strike applies a critical hit to
        /// the acting unit; Guard and Wait only move and turn.
        /// </summary>
        public enum StepKind : int
        {
            Advance = 0 ,
            Strike  = 1 ,
            Guard  = 2 ,
            Wait = 3 ,
        }
        #endregion
        /// <summary>
        /// 変化前の状態を記録する
        /// </summary>
        public class StateChange
        {
            /// <summary>
            /// One saved value per entry; which field it goes back to depends on kind, and Block
            /// takes 1 for blocked.
            /// </summary>
            public StateChange.ChangeKind kind;
            public Unit unit;
            public int value;

            public StateChange(StateChange.ChangeKind _type, Unit _subject , int _value)
            {
                this.kind = _type;
                this.unit = _subject;
                this.value = _value;
            }

            /// <summary>
            /// Selects which unit property Commit writes the saved value back to.
            /// </summary>
            public enum ChangeKind : int
            {
                Hp = 0,
                Gauge = 1,
                Block = 2,
            }
        }
    }
}  
