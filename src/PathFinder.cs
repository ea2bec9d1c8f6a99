/*
 * Grid search helpers for a map's width x height. The reachable flags, all true at construction
 * and public for editing, mark passable tiles. FindMovable does a breadth-first flood from a start
 * tile limited by step count, and FindPath does a best-first search that expands any open tile
 * whose steps plus Manhattan distance fit under a threshold raised one at a time, storing a back
 * direction per tile to rebuild the route.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// キャラクター移動などの計算も含む
    /// </summary>
    partial class PathFinder
    {
        /// <summary>
        /// マップ
        /// </summary>
        private GameMap  map;

        /// <summary>
        /// Size captured once; all lists are indexed y * width + x.
        /// </summary>
        private int   width;
        private int   height;

        /// <summary>
        /// 通行可能か
        /// </summary>
        public List<bool> Reachable { get { return reachable; } }
        /// <summary>
        /// Indexed like the map tiles; a false entry keeps both searches off that tile.
        /// </summary>
        private List<bool> reachable = new List<bool>();

        public PathFinder(GameMap field)
        {
            map = field;
            width = map.Width;
            height = map.Height;
            this.reachable.Clear();
            for (int i = 0; i < width * height; ++i)
            {
                this.reachable.Add(true);
            }
        }

        /// <summary>
        /// 開始座標から通行可能な座標だけを通って、歩数が_range未満で行ける座標を全て返す(開始座標を含む)
        /// </summary>
        public List<TilePosition> FindMovable(TilePosition _start, int _range)
        {
            //高さを無視して移動の計算をする
            _start.Height = 0;

            // Returned positions carry height 0. The start is listed first and is neither
            // bounds-checked nor tested against reachable.
            List<TilePosition> result = new List<TilePosition>();
            List<int> distStep = new List<int>(width * height);
            for (int i = 0; i < width * height; ++i)
            {
                distStep.Add(-1);
            }

            Queue<TilePosition> searchingList = new Queue<TilePosition>();
            distStep[_start.Y * width + _start.X] = 0;
            result.Add(_start);
            searchingList.Enqueue(_start);

            while (searchingList.Count > 0)
            {
                TilePosition current = searchingList.Dequeue();
                int nextStep = distStep[current.Y * width + current.X] + 1;
                // A tile at step s expands only when s + 1 is below the range; with range 3 the
                // search reaches tiles 2 steps away, and with a range of 1 or less only the start
                // is returned.
                if (nextStep >= _range)
                {
                    continue;
                }

                for (int d = 0; d < 4; ++d)
                {
                    TilePosition next = TilePosition.Add(current, Directions.GetDirection(d));
                    if (!map.InBounds(next))
                    {
                        continue;
                    }
                    int index = next.Y * width + next.X;
                    // A distance of -1 means unvisited, so each tile is added at most once, at its
                    // shortest step count.
                    if (distStep[index] >= 0 || reachable[index] == false)
                    {
                        continue;
                    }
                    distStep[index] = nextStep;
                    result.Add(next);
                    searchingList.Enqueue(next);
                }
            }
            return result;
        }

        public List<TilePosition> FindPath(TilePosition _starMass, TilePosition _targetMass)
        {
            //高さを無視して移動の計算をする
            _starMass.Height = 0;
            _targetMass.Height = 0;

            List<TilePosition> result = new List<TilePosition>(0x10);

            //状態定義
            List<int> distStep = new List<int>(width * height);

            // Manhattan distance from each tile to the goal, used as the estimate.
            List<int> needPoint = new List<int>(width * height);

            // For each tile, the direction that leads back toward the tile it was reached from.
            List<byte> resultIssueDir = new List<byte>(width * height);

            LinkedList<TilePosition> searchingList = new LinkedList<TilePosition>();

            LinkedList<TilePosition> searchedList = new LinkedList<TilePosition>();

            for (int py = 0; py < height; ++py)
            {
                for (int px = 0; px < width; ++px)
                {
                    // Manhattan distance to the goal.
                    needPoint.Add(Math.Abs(px - _targetMass.X) + Math.Abs(py - _targetMass.Y));

                    // Every tile starts at 0 steps; only tiles already placed in the open list are
                    // ever read.
                    distStep.Add(0);

                    resultIssueDir.Add((byte)0);
                }
            }


            distStep[_starMass.Y * width + _starMass.X] = 0;
            searchingList.AddLast(new LinkedListNode<TilePosition>(_starMass));

            //探索リストが空になるまで処理を行う
            int phasedStep = 0;
            // The open list is scanned in insertion order for the first tile whose steps plus
            // estimate are at or below the threshold; when none qualifies, the threshold rises by
            // one and the scan repeats.
            while (searchingList.Count > 0)
            {
                //次に展開する座標
                TilePosition seastMass = TilePosition.Zero;
                bool isFindDest = false;
                foreach (TilePosition comparIng in searchingList)
                {
                    int subjndex = comparIng.Y * width + comparIng.X;
                    //歩数と推定距離の合計
                    int comparIngPoint = distStep[subjndex] + needPoint[subjndex];
                    //閾値以下の探索地点
                    if (comparIngPoint <= phasedStep)
                    {
                        seastMass = comparIng;
                        isFindDest = true;
                        break;
                    }
                }

                //見つからない場合は閾値を上げる
                if (!isFindDest)
                {
                    phasedStep++;
                    continue;
                }

                //現在の座標までの歩数
                int selfStep = distStep[seastMass.Y * width + seastMass.X];

                //四方向を調べる
                for (int d = 0; d < 4; ++d)
                {
                    // Neighbours that are off the map, already closed, already open or impassable
                    // are skipped; LinkedList.Contains scans each list linearly and compares all
                    // three components.
                    TilePosition targetMass = TilePosition.Add(seastMass, Directions.GetDirection(d));
                    int subjndex = targetMass.Y * width + targetMass.X;

                    //範囲外、探索済み、通行不可の場合は飛ばす
                    if (!map.InBounds(targetMass) 
                        || searchedList.Contains(targetMass)
				        || searchingList.Contains(targetMass)
				        || reachable[subjndex] == false)
                    {
                        continue;
                    }

                    //探索リストに追加する
                    searchingList.AddLast(new LinkedListNode<TilePosition>(targetMass));
                    
                    //ステップ数を上げて追加
                    distStep[subjndex] = selfStep + 1;
 
                    //戻る方向を記録する
                    resultIssueDir[subjndex] = (byte)((d + 2) & 3);
                    
                    
                    //目的地に着いた場合は経路を組み立てる
                    if (!TilePosition.IsEqualTo(targetMass, _targetMass)) continue;

                    // The goal is detected when it is generated, and the path is traced back
                    // through stored directions. It runs from the goal to the tile next to the
                    // start and leaves the start out. Example: from (0,0) to (2,0) the result is
                    // [(2,0), (1,0)].
                    while (TilePosition.IsNotEqualTo(targetMass, _starMass))
                    {
                        int addSubIndex = targetMass.Y * width + targetMass.X;
                        result.Add(targetMass);
                        targetMass = TilePosition.Add(targetMass, Directions.GetDirection(resultIssueDir[addSubIndex]));
                    }

                    return result;
                }

                //探索済みに移す
                searchingList.Remove(seastMass);
                // The expanded tile moves from the open list to the closed list. When the open
                // list empties without reaching the goal, the empty result is returned.
                searchedList.AddLast(new LinkedListNode<TilePosition>(seastMass));
            }

            //探索対象の座標が見つけない場合
            return result;
        }
    }
}
