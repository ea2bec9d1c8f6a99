/*
 * Static combat formulas used by the search: damage from strength and magic scaled by a move-point
 * difference and reduced by the defender's guard, a hit chance from agility and height
 * differences, and a matchup from facings. Both rate tables are indexed by bands of a stat
 * difference.
 */
using System;
using System.Linq;

namespace App
{
    /// <summary>
    /// 戦闘計算
    /// </summary>
    class CombatMath
    {
        /// <summary>
        /// Indexed by the attacker-minus-defender MovePoints difference plus 3, which maps
        /// differences -3..2 to indices 0..5.
        /// </summary>
        private static int[] attackRates = { 70, 80, 90, 100, 110, 120 };

        /// <summary>
        /// Chosen by the agility difference bands in CalculateHitChance, from lowest to highest.
        /// </summary>
        private static int[] luckRates = { -10, -5, 0, 5, 10 };

        /// <summary>
        /// ダメージを計算する
        /// </summary>
        /// <param name="_you"></param>
        /// <param name="_me"></param>
        /// <returns></returns>
        public static int CalculateDamage(Unit _you , Unit _me)
        {
            // A missing attacker or defender yields 0 rather than throwing.
            if (_you == null || _me == null)
            {
                return 0;
            }

            //レベル差による補正値
            int fixAttackRate = attackRates[MathUtil.Clamp(-3, _me.MovePoints - _you.MovePoints, 2) + 3];

            //基礎ダメージ
            int baseDamage = (_me.Strength + _me.Magic)
                * fixAttackRate / 100;

            //防御値
            int guardValue = _you.Vitality / 3 + _you.Armor;

            // All divisions are integer. Example: strength 16 and magic 24 at rate 100 give 40;
            // vitality 20 gives 20/3 = 6 plus armor 10 for a guard of 16, so damage is 24. A guard
            // above the base damage gives 0.
            return Math.Max(0, baseDamage - guardValue);
        }


        public static int CalculateHitChance(Unit _you , Unit _me)
        {
            if (_you == null || _me == null)
            {
                return 0;
            }

            //敏捷性補正値
            int luckDif = _me.Agility - _you.Agility;
            // Bands: below -14 gives -10, -14..-5 gives -5, -4..5 gives 0, 6..15 gives 5, and 16
            // or more gives 10.
            int fixLuckRate;
            if (luckDif < -14)
                fixLuckRate = luckRates[0];
            else if (luckDif < -4)
                fixLuckRate = luckRates[1];
            else if (luckDif < 6)
                fixLuckRate = luckRates[2];
            else if (luckDif < 16)
                fixLuckRate = luckRates[3];
            else
                fixLuckRate = luckRates[4];

            //高低差補正
            int heightDif = Math.Abs(_you.Position.Height - _me.Position.Height);
            // Each level of height difference in either direction costs 5 points.
            int fixHeightRate = (heightDif * 5);

            // Base 90; for example a difference of +8 (rate 5) and a height gap of 2 (rate 10)
            // give 85. Nothing clamps the result.
            return 90 + fixLuckRate - fixHeightRate;

        }

        /// <summary>
        /// 向きの関係を判定する
        /// </summary>
        public static Matchup GetMatchup(Unit _acter, Unit _other)
        {
            // Neither unit is checked for null here. Equal facings give Strong.
            if (_acter.Facing == _other.Facing)
            {
                return Matchup.Strong;
            }

            int dif = Math.Abs(_acter.Facing - _other.Facing);

            // A facing difference of exactly 2 gives Weak; differences of 1 or 3 give Neutral, so
            // on four facings 0..3, as the search uses them, opposite facings are Weak.
            if (dif != 2)
            {
                return Matchup.Neutral;
            }
            else
            {
                return Matchup.Weak;
            }
        }
        /// <summary>
        /// Underlying values are 0, 1 and 2 in the order listed.
        /// </summary>
        public enum  Matchup : int
        {
            Weak,
            Neutral,
            Strong
        }
    }
}
