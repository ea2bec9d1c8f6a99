/*
 * Holds the data types shared by the combat and map code: UnitStats, a class of per-unit
 * attributes with default values, and TilePosition, a value type of grid X, Y and Height with
 * component-wise arithmetic and equality.
 */
using System;

namespace App
{
    /// <summary>
    /// キャラクターの能力値
    /// </summary>
    class UnitStats
    {
        public int level;
        public int id;
        /// <summary>
        /// Team marker; the search treats units with equal side values as allies.
        /// </summary>
        public Difficulty side;
        public string label = "ああああ";
        /// <summary>
        /// Used as the FindMovable range, where 3 allows moves of up to 2 steps.
        /// </summary>
        public int movePower = 3;
        public int jumpPower = 2;
        /// <summary>
        /// Denominator of the HP ratio in StaticScore.
        /// </summary>
        public int maxHitPoints = 50;
        public int strength = 16;
        public int magic = 24;
        public int vitality = 20;
        public int armor = 10;
        public int spirit = 7;
        public int agility = 10;
        public int dexterity = 3;
        public int weight = 4;
        public YesNo moveKind = YesNo.Yes;
    }
    /// <summary>
    /// マップ上の座標
    /// </summary>
    struct TilePosition
    {
        public int X;
        public int Y;
        /// <summary>
        /// Included in Equals, so two positions that differ only in height are unequal, while
        /// MoveSearch.UnitAt compares only X and Y.
        /// </summary>
        public int Height;

        public static readonly TilePosition Zero = new TilePosition(0, 0, 0);

        public TilePosition(int _x, int _y, int _height )
        {
            X = _x;
            Y = _y;
            Height = _height ;
        }

        /// <summary>
        /// Each component is added separately; adding a direction offset to a position yields a
        /// neighbouring tile.
        /// </summary>
        public static TilePosition Add(TilePosition _loc1, TilePosition _loc2)
        {
            return new TilePosition(_loc1.X + _loc2.X, _loc1.Y + _loc2.Y, _loc1.Height + _loc2.Height);
        }

        public static TilePosition Subtract(TilePosition _loc1, TilePosition _loc2)
        {
            return new TilePosition(_loc1.X - _loc2.X, _loc1.Y - _loc2.Y, _loc1.Height - _loc2.Height);
        }

        public static TilePosition Multiply(TilePosition _loc1, int _value)
        {
            return new TilePosition(_loc1.X * _value, _loc1.Y * _value, _loc1.Height * _value);
        }


        /// <summary>
        /// Equals boxes the argument and compares all three components.
        /// </summary>
        public static bool IsEqualTo(TilePosition _loc1, TilePosition _loc2)
        {
            return (_loc1.Equals(_loc2));
        }

        public static bool IsNotEqualTo(TilePosition _loc1, TilePosition _loc2)
        {
            return !(_loc1.Equals(_loc2));
        }

        public override bool Equals(object obj)
        {
            // The type check rejects null and any boxed value that is not a TilePosition before
            // the unboxing cast.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            TilePosition lp = (TilePosition)obj;
            return (X == lp.X && Y == lp.Y && Height == lp.Height);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
