/*
 * Runtime state of one unit in battle layered over a UnitStats object that copies share. Turn
 * order works through charge and a blocked flag: AddCharge raises charge by agility while the unit
 * is unblocked, ApplyHit spends 100 charge and blocks the unit, and ClearBlocked frees it for the
 * next round. TakeDamage floors HP at 0 and, on reaching 0, blocks the unit, zeroes its charge and
 * sets the Defeated flag that IsDefeated and CanAct read.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace App
{
    class Unit
    {
        #region フィールド
        /// <summary>
        /// A reference shared with copies made by the copy constructor, so changing a stat changes
        /// it for every copy.
        /// </summary>
        private UnitStats stats;//実際のキャラの実情報
        /// <summary>
        /// Its difference between attacker and defender selects the attack rate in CombatMath.
        /// </summary>
        private int movePoints;//レベル
        private int actionPoints;
        private int hitPoints;//HP現在値
        private int gauge;
        /// <summary>
        /// Turn-order value; ApplyHit lowers it and AddCharge raises it.
        /// </summary>
        private int charge;//行動順の値
        /// <summary>
        /// Set once the unit has acted or been defeated; CanAct requires it to be false.
        /// </summary>
        private bool isBlocked;//行動済みか
        /// <summary>
        /// Direction index; the search uses values 0..3, with (d + 2) &amp; 3 as the opposite.
        /// </summary>
        private int facing;//向き
        private TilePosition position;//現在の座標
        private Unit predecessor;
        private Unit.UnitFlags stateFlags;//状態フラグ

        //以下ゲッター

        public UnitStats Stats
        {
            get
            {
                return stats;
            }
        }

        public int MovePoints
        {
            get
            {
                return movePoints;
            }
            set
            {
                movePoints = value;
            } 
        }

        public int ActionPoints
        {
            get
            {
                return actionPoints;
            }
            set
            {
                actionPoints = value;
            }
        }

        public int HitPoints
        {
            get
            {
                return hitPoints;
            }
            set
            {
                hitPoints = value;
            }
        }

        public int Gauge
        {
            get
            {
                return gauge;
            }
            set
            {
                gauge = value;
            }
        }

        public int Charge
        {
            get
            {
                return charge;
            }
            set
            {
                charge = value;
            }
        }

        public bool IsBlocked
        {
            get { return isBlocked; }
            set { isBlocked = value; }
        }

        public int Facing
        {
            get { return facing; }
            set { facing = value; }
        }

        /// <summary>
        /// Used as the FindMovable range, which counts the start as step 0, so a value of 3 reaches
        /// tiles 2 steps away.
        /// </summary>
        public int MoveRange
        {
            get
            {
                return stats.movePower;
            }
        }

        public int Jump
        {
            get
            {
                return stats.jumpPower;
            }
        }

        public int Strength
        {
            get
            {
                return stats.strength;
            }
        }

        public int Magic
        {
            get
            {
                return stats.magic;
            }
        }

        public int Vitality
        {
            get
            {
                return stats.vitality;
            }
        }

        public int Armor
        {
            get
            {
                return stats.armor;
            }
        }

        public int Spirit
        {
            get
            {
                return stats.spirit;
            }
        }

        public int Agility
        {
            get
            {
                return stats.agility;
            }
        }

        public int Dexterity
        {
            get
            {
                return stats.dexterity;
            }
        }

        public int Weight
        {
            get
            {
                return stats.weight;
            }
        }

        public TilePosition Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public Unit Predecessor
        {
            get
            {
                return predecessor;
            }
            set
            {
                predecessor = value;
            }
        }

        public Unit.UnitFlags StateFlags
        {
            get
            {
                return stateFlags;
            }
            set
            {
                stateFlags = value;
            }
        }
        /// <summary>
        /// Bit flags combined with |; Defeated is the one IsDefeated tests.
        /// </summary>
        public enum UnitFlags : uint
        {
            None        =0u<<0,
            Ready  = 1u << 0,
            Defeated   = 1u<<1,
        }

        public enum HitKind : int
        {
            Normal = 0 , 
            Critical=1,
        }

        #endregion


        #region 構築
        /// <summary>
        /// Stats start from the UnitStats defaults with the given id and side; the runtime fields
        /// keep their default values.
        /// </summary>
        public Unit(int _id , Difficulty _fanction)
        {
            stats = new UnitStats();
            stats.id = _id;
            stats.side = _fanction;
        }

        /// <summary>
        /// The stats object is shared rather than duplicated.
        /// </summary>
        public Unit(Unit _target)
        {
            stats = _target.stats;
            movePoints = _target.movePoints;
            hitPoints = _target.hitPoints;
            gauge = _target.gauge;
            charge = _target.charge;
            actionPoints = _target.actionPoints;
            position = _target.position;
            predecessor = _target.predecessor;
            stateFlags = _target.stateFlags;
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 行動状態のリセット処理
        /// </summary>
        public void ClearBlocked()
        {
            isBlocked = false;
        }

        /// <summary>
        /// 行動順の値を加算する
        /// </summary>
        public void AddCharge(int _addValue)
        {
            //行動済みでない場合のみ
            if (!IsBlocked)
            {
                // Only an unblocked unit gains charge; agility 10 with a value of 2 adds 20.
                charge += Stats.agility * _addValue;
            }
        }


        /// <summary>
        /// HP never drops below 0, and the defeat steps run whenever HP ends at 0, even on a unit
        /// that was already at 0.
        /// </summary>
        public void TakeDamage(int _damage)
        {
            //受けたダメージ分,減らす
            HitPoints = Math.Max(0, HitPoints - _damage);
            
            //体力が０になる場合
            if (HitPoints == 0)
            {
                isBlocked = true;
                charge = 0;
                stateFlags |= Unit.UnitFlags.Defeated;
            }
        }

        /// <summary>
        /// 戦闘不能状態か
        /// </summary>
        public bool IsDefeated()
        {
            // True when the Defeated bit is set, whatever the other bits hold.
            return (this.StateFlags & Unit.UnitFlags.Defeated) == Unit.UnitFlags.Defeated;
        }

        /// <summary>
        /// 行動できるの確保
        /// </summary>
        public bool CanAct()
        {
            // A unit can act only while it is neither blocked nor defeated.
            return (this.isBlocked == false && !IsDefeated());
        }

        /// <summary>
        /// 行動遷移制御
        /// </summary>
        public void ApplyHit(HitKind _phase)
        {
            // Has no effect on a blocked unit, so only the first hit in a round changes charge.
            // With agility 10, a Normal hit costs 100 and a Critical hit costs a net 70.
            if (!isBlocked)
            {
                charge -= 100;
                isBlocked = true;

                //クリティカルの場合、敏捷性に応じて加算する
                if (_phase == HitKind.Critical)
                {
                    charge += Agility * 3;
                }
            }
        }
        #endregion
    }
}
