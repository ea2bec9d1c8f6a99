/*
 * Chooses an action for the unit at the head of the turn order by alpha-beta search to a fixed
 * depth over private copies of the units. Every tried option first records each unit's charge and
 * blocked flag, then it is applied, the blocked flags may be reset, the turn order is re-sorted,
 * the resulting position is searched, and UndoMove restores everything through the recorded
 * changes. Scores come from StaticScore and are negated, with the window swapped, whenever the
 * next mover is on the other side; consecutive moves by the same side keep the sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App
{
    partial class MoveSearch
    {
        #region フィールド
        private GameMap map;
        /// <summary>
        /// Number of plies, counting the root choice made in BestMove.
        /// </summary>
        private readonly int searchDepth = 4;
        /// <summary>
        /// The search mutates these copies; turnOrder holds the same objects sorted so that index 0
        /// is the next mover.
        /// </summary>
        private List<Unit> units = new List<Unit>();
        private List<Unit> turnOrder = new List<Unit>();
        #endregion

        #region 構築
        /// <summary>
        /// AIが重要する変数を初期化
        /// </summary>
        /// <param name="_field">戦場</param>
        /// <param name="_entity">戦場上の戦闘ユニット</param>
        public MoveSearch(GameMap _field, List<Unit> _entity)
        {
            map = _field;
            foreach (Unit c in _entity)
            {
                // The copy shares the original's UnitStats object, so only the runtime state is
                // separate.
                Unit f = new Unit(c);
                units.Add(f);
                turnOrder.Add(f);
            }
            // Sorting before any search makes turnOrder[0] the unit BestMove plans for.
            SortTurnOrder();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// AIプログラム動くのスタート、このメソッドを通じて、キャラクター全体の最適な行動経路と攻撃目標を算出する
        /// </summary>
        public MoveOption BestMove()
        {
            Unit c = turnOrder[0];
            List<MoveOption> d = GenerateMoves(c);

            //行動がない場合は待機、一つだけの場合はそれを返す
            if (d.Count == 0)
            {
                // No options: the unit waits in place.
                return MoveOption.CreateIdle(c);
            }
            if (d.Count == 1)
            {
                // A single option is returned without searching.
                return d[0];
            }

            int Depth = searchDepth;//Mapの検索深度を設定
            float maxAlpha = float.MinValue;
            float minBeta = float.MaxValue;

            //結論用の行動構造体
            MoveOption resultAcion = null;
            foreach (MoveOption e in d)
            {
                // Charge and blocked flag of every unit are saved before the move, because the move
                // and the later blocked-flag reset can change them for any unit; UndoMove restores
                // them through Commit.
                foreach (Unit f in units)
                {
                    //行動値を記録する
                    e.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Gauge, f, f.Charge));
                    e.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Block, f, f.IsBlocked ? 1 : 0));
                }

                //AIシュミレーションを行う
                ApplyMove(e);
                // The search limit check and re-sort happen after the move so that turnOrder[0] is
                // the next mover for the side test below.
                ApplySearchLimit();
                SortTurnOrder();

                float h;

                // Same side next: the value is already from this side's view. Other side: negate
                // and swap the window, negamax style.
                if (c.Stats.side == turnOrder[0].Stats.side)
                {
                    h = Evaluate(Depth - 1, maxAlpha, minBeta);
                }
                else
                {
                    h = -Evaluate(Depth - 1, -minBeta, -maxAlpha);
                }

                //状態をリセットする
                UndoMove(e);

                // Only a strictly higher score replaces the choice, so among equal scores the
                // first generated option is kept.
                if (h > maxAlpha)
                {
                    maxAlpha = h;
                    resultAcion = e;
                }
            }
            return resultAcion;
        }
        
        /// <summary>
        /// アルファーベータ法演算
        /// 
        ///  0th    α         β 
        /// ------------------------
        ///  1th    β         α
        /// ------------------------
        ///  2th    α         β 
        ///     ・  ・ 
        ///  N-1th  β(α)      α(β)
        ///    ・  ・ 
        ///  Nth    α(β)      β(α)
        /// ------------------------
        /// </summary>
        /// <param name="maxDepth"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        /// <returns></returns>
        public float Evaluate(int maxDepth , float alpha, float beta)
        {
            Unit en = turnOrder[0];//キャラクターを選択
            // Leaf when the mover's side has no living units or the depth is used up; the static
            // score is taken from the mover's side.
            if (NoAlliesAlive(en) || maxDepth == 0)
            {
                //静止探索時の方法 
                return StaticScore(en);
            }

            List<MoveOption> orderedMoves = GenerateMoves(en);
            
            // A unit with no options passes with an idle action, using up a ply, so the search
            // still reaches the units after it.
            if (orderedMoves.Count == 0)
            {
                //実施可能な行動はないか
                MoveOption ac = MoveOption.CreateIdle(en);

                foreach (Unit f in units)
                {
                    ac.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Gauge, f, f.Charge));
                    ac.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Block, f, f.IsBlocked ? 1 : 0));
                }
                ApplyMove(ac);
                ApplySearchLimit();
                SortTurnOrder();

                float val;

                if (en.Stats.side == turnOrder[0].Stats.side)
                {
                    val = Evaluate(maxDepth - 1, alpha, beta);
                }
                else
                {
                    val = -Evaluate(maxDepth - 1, -beta, -alpha);
                }

                UndoMove(ac);

                return val;
            }

            //遷移した状態を再び次のAI検索処理を行う。

            foreach (MoveOption ai in orderedMoves)
            {
                foreach (Unit f in units)
                {
                    ai.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Gauge, f, f.Charge));
                    ai.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Block, f, f.IsBlocked ? 1 : 0));
                }
                ApplyMove(ai);
                ApplySearchLimit();
                SortTurnOrder();

                float value;
                if (en.Stats.side == turnOrder[0].Stats.side)
                {
                    value = Evaluate(maxDepth - 1, alpha, beta);
                }
                else
                {
                    value = -Evaluate(maxDepth - 1, -beta, -alpha);
                }

                UndoMove(ai);

                // Cutoff: once a reply reaches beta the remaining options are skipped and that
                // value is returned. Example: with alpha 0 and beta 2, a reply worth 3 returns 3
                // at once.
                if (value >= beta)   return value;
                alpha = Math.Max(alpha, value);
            }
            // The best score found, or the incoming alpha when no option beat it.
            return alpha;
        }

        /// <summary>
        /// 行動を適用する
        /// </summary>
        /// <param name="_player"></param>
        /// <returns></returns>
        public float ApplyMove(MoveOption _player)
        {
            //戻り値初期化
            float ret = 0.0f;

            //アクション設定
            _player.Unit.Position  = _player.Destination;
            // Position and facing change for every kind, including Guard and Wait.
            _player.Unit.Facing = _player.Direction;

            //行動の種類に応じて実施
            switch (_player.Kind)
            {
                case MoveOption.StepKind.Strike:
                    // ApplyHit only acts on an unblocked unit: it takes 100 from charge, blocks
                    // the unit and, for Critical, adds agility times 3.
                    _player.Unit.ApplyHit(Unit.HitKind.Critical);
                    // Appended after the pre-move Block entry, so undoing this option leaves the
                    // mover unblocked.
                    _player.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Block, _player.Unit, 0));
                    break;
                case MoveOption.StepKind.Advance:
                    // 攻撃などの行動。

                    //攻撃対象を検索
                    Unit enemy = UnitAt(_player.Target);

                    //ダメージを計算する
                    int damage = CombatMath.CalculateDamage(enemy, _player.Unit);

                    // HP is recorded before damage so Commit can restore it and clear Defeated.
                    // Example: 24 damage on a 20 HP unit leaves HP 0, blocks it, zeroes its charge
                    // and sets Defeated; undo restores 20 HP and the charge and blocked flag saved
                    // before the move.
                    _player.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Hp, enemy, enemy.HitPoints));

                    _player.Changes.Add(new MoveOption.StateChange(MoveOption.StateChange.ChangeKind.Block, _player.Unit, 0));
                    
                    //HP変更
                    enemy.TakeDamage(damage);

                    // The mover spends its turn: 100 charge and the blocked flag.
                    _player.Unit.ApplyHit(Unit.HitKind.Normal);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 行動を元に戻す
        /// </summary>
        /// <param name="_player"></param>
        public void UndoMove(MoveOption _player)
        {
            _player.Unit.Position = _player.OriginalPosition;
            _player.Unit.Facing = _player.OriginalFacing;

            switch (_player.Kind)
            {
                case MoveOption.StepKind.Advance:
                    Unit enemy = UnitAt(_player.Target);
                    break;
                case MoveOption.StepKind.Strike:
                    break;
            }
            // Commit replays the recorded changes: HP (with the Defeated flag), charge and blocked
            // flag.
            _player.Commit();

            // Re-sorting is needed because the restored charges and blocked flags change who moves
            // first.
            SortTurnOrder();
        }
        /// <summary>
        /// 評価値を算出する
        /// </summary>
        public float StaticScore(Unit _subject)
        {
            //戻り値をちゃんと作る
            float ret = 0.0f;

            // The result lies between -3 and 3 times the number of units; a defeated unit adds
            // nothing.
            foreach (Unit player in units)
            {
                if (player.IsDefeated())
                {
                    continue;
                }

                if (player.Stats.side == _subject.Stats.side)
                {
                    // Each living ally adds up to 3 scaled by remaining HP; each living enemy
                    // subtracts the same. Example: an enemy at 20/50 HP gives -0.4*3 = -1.2.
                    // Defeated units add nothing.
                    ret += ((float)player.HitPoints / (float)player.Stats.maxHitPoints) * 3.0f;
                }
                else
                {
                    ret -= ((float)player.HitPoints / (float)player.Stats.maxHitPoints) * 3.0f;
                }
            }

            return ret;
        }

        /// <summary>
        /// AIが可能な行動を積む
        /// </summary>
        /// <param name="_player"></param>
        /// <returns>戻り値が状態は可能なアクションを積む</returns>
        public List<MoveOption> GenerateMoves(Unit _player)
        {
            //戻り値の確保
            List<MoveOption> orderList = new List<MoveOption>(0x10);

            //AIキャラクターの移動範囲を計算する
            PathFinder move = new PathFinder(BattleScene.Current.Map);
            // FindMovable gets a new PathFinder for the current scene's map with every tile
            // passable, so units do not block the paths it counts.
            List<TilePosition> moveResult = move.FindMovable(_player.Position , _player.MoveRange);

            //味方の近くの有無
            bool isNearAlly = false;

            // isNearAlly becomes true when any other living ally is within distance 1, and that
            // turns off every Strike option below.
            foreach (Unit player in units)
            {
                if (player == _player || player.IsDefeated() || player.Stats.side != _player.Stats.side)
                {
                    continue;
                }
                // Distance under 2 means another ally is adjacent or on the same tile.
                int actionDiff = Directions.Distance(player.Position , _player.Position);
                if (actionDiff < 2)
                {
                    isNearAlly = true;
                    break;
                }
            }
            
            //移動はできるの場合
            foreach (TilePosition pos in moveResult)
            {
                // Any unit standing on a tile, defeated or not, rules it out; this includes the
                // mover's own starting tile, so no option keeps the unit in place.
                if (UnitAt(pos) != null)
                {
                    continue;
                }

                // Each of the four neighbours of a free tile can yield one option, so a tile
                // contributes at most four.
                for (int d = 0; d < 4; ++d)
                {
                    TilePosition n = TilePosition.Add(pos , Directions.GetDirection(d));
                    Unit player = UnitAt(n);
                    // Excluding the unit itself matters because it still stands at its starting
                    // tile while these options are listed; defeated units are neither targets nor
                    // allies.
                    if (player != null && player != _player && !player.IsDefeated())
                    {
                        if (player.Stats.side != _player.Stats.side)
                        {
                            MoveOption ac = new MoveOption();
                            ac.Unit = _player;
                            // The destination takes its height from the map's height table.
                            ac.Destination = new TilePosition(pos.X , pos.Y , map.ExitCost(pos));
                            // Faces toward the adjacent enemy at direction d, and that enemy's
                            // tile becomes the Target.
                            ac.Direction = d;
                            ac.Kind = MoveOption.StepKind.Advance;
                            ac.Target = n;
                            ac.OriginalPosition = _player.Position;
                            ac.OriginalFacing = _player.Facing;
                            orderList.Add(ac);
                        }
                        else if (!isNearAlly)
                        {
                            MoveOption ac = new MoveOption();
                            ac.Unit = _player;
                            ac.Destination = new TilePosition(pos.X , pos.Y , map.ExitCost(pos));
                            // + binds tighter than &, so this is (d + 2) & 3, the opposite of d;
                            // with d = 1 the unit faces 3, away from the adjacent ally.
                            ac.Direction = d + 2 & 3;
                            ac.Kind = MoveOption.StepKind.Strike;
                            ac.OriginalPosition = _player.Position;
                            ac.OriginalFacing = _player.Facing;
                            orderList.Add(ac);
                        }
                    }
                }
            }
            return orderList;
        }

        /// <summary>
        /// 味方が全滅しているか
        /// </summary>
        /// <param name="_subject"></param>
        public bool NoAlliesAlive(Unit _subject)
        {
            foreach (Unit player in units)
            {
                // The subject itself counts, so this is false while the subject is alive.
                if (player.Stats.side == _subject.Stats.side && !player.IsDefeated())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 指定位置のキャラクターを探す
        /// </summary>
        public Unit UnitAt(TilePosition ps)
        {
            foreach (Unit player in units)
            {
                // Height is ignored and the first unit in list order wins, including a defeated
                // one.
                if (player.Position.X == ps.X && player.Position.Y == ps.Y)
                {
                    return player;
                }
            }
            //指定位置キャラクターがないの場合,nullを戻る
            return null;
        }

        private void SortTurnOrder()
        {
            turnOrder.Sort(new UnitOrder());

            // When the head of the order cannot act, because it is blocked or defeated, every
            // living unit is unblocked, which starts a new round.
            if (!turnOrder[0].CanAct())
            {
                foreach (Unit f in units)
                {
                    if (!f.IsDefeated())
                    {
                        f.ClearBlocked();
                    }
                }
            }
        }

        /// <summary>
        /// 探索中のユニットの最短行動ターン数 (行動できるユニットがいなければ int.MaxValue)
        /// </summary>
        public int GetSearchLimit()
        {
            return BattleScene.MinimumDelay(units);
        }

        /// <summary>
        /// 探索の上限を調べる
        /// </summary>
        private void ApplySearchLimit()
        {
            // When the delay is int.MaxValue, every unit is unblocked, defeated ones included.
            int queueDepth = this.GetSearchLimit();
            //上限に達した場合、全員の行動済みを解除する
            if (queueDepth == int.MaxValue)
            {
                foreach (Unit player in units)
                {
                    player.ClearBlocked();
                }
            }
        }
        #endregion
    }
}
