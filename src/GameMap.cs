/*
 * Loads a layered tile map from XML and draws it in isometric projection. Each layer is a width x
 * height list in which a point element becomes a Stage holding chip entries and object entries,
 * and positions without a point stay null. After loading, a height map is built from the ridable
 * chips of layer 0, and ExitCost reads it. ToWorldPosition turns grid coordinates plus a height
 * into screen X, Y and a depth value, and ProjectChips draws every chip of every layer at that
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace App
{
	class GameMap : IDisposable
	{
        /// <summary>
        /// チップセットID
        /// </summary>
        private int chipSetId;
        /// <summary>
        /// 横幅
        /// </summary>
        private int mapWidth;
        /// <summary>
        /// 縦幅
        /// </summary>
        private int mapHeight;
        /// <summary>
        /// Layer id to a row-major tile list indexed y * mapWidth + x.
        /// </summary>
        private Dictionary<int, List<Stage>> layers = new Dictionary<int, List<Stage>>();
        /// <summary>
        /// X rotates the grid 45 degrees, Y drops with x + y and rises by HeightStep per height
        /// unit, and Z grows with x + y so later rows draw in front. Example on a 10 x 10 map: grid
        /// (3,1) at height 0 gives Z = 4 / 20 = 0.2.
        /// </summary>
        public Vector3 ToWorldPosition(Microsoft.Xna.Framework.Vector2 _loc, float _height)
        {
            float scaleXY = 1.0f / (mapWidth + mapHeight);
            return new Vector3(
                //４５度分廻る
                 (_loc.X - _loc.Y) * ChipSet.TileWidth/2,
                 //縦方向に縮めて高さ分上げる
                 (_loc.X + _loc.Y) * ChipSet.TileHeight/2 - (ChipSet.HeightStep * _height),
                 //Z方向に行かせるパラメータ(高さ)
                (_height / GameMap.TileSize) * scaleXY + (_loc.X + _loc.Y)*scaleXY
                );
        }
        
        public Vector3 ToWorldPosition(Vector3Data _pos)
        {
            // The Z component of the data is used as the height.
            return ToWorldPosition(new Vector2((float)_pos.X ,(float)_pos.Y ) , (float)_pos.Z);
        }
        /// <summary>
        /// Only scales height into the depth term of ToWorldPosition.
        /// </summary>
        public static readonly int TileSize = 32;//タイルの大きさ

        //以下はゲッター

        public int Width
        {
            get
            {
                return mapWidth;
            }
        }

        public int Height
        {
            get
            {
                return mapHeight;
            }
        }

        public ChipSet ChipSet
        {
            get
            {
                return chipSet;
            }
        }

        /// <summary>
        /// パスを指定して地形を指定する
        /// </summary>
        /// <param name="_pass">地形参考データのパス</param>
        /// <param name="_TileSetFilePassSetting">地形を指定する</param>
        public GameMap(string _pass, string _TileSetFilePassSetting)
        {
            // TileSetの読み込み.
            chipLibrary = new ChipsetMap(_TileSetFilePassSetting);

            //地形データを読み込むため、XMLドキュメントを作成する
            XmlDocument MapDoc = new XmlDocument();
            MapDoc.XmlResolver = null;
            // The resolver is set to null first so that loading does not resolve external
            // resources.
            MapDoc.Load(_pass);

            //レイヤーを順に解析する
            foreach (XmlNode mapChild in MapDoc["Map"])
            {
                //レイヤー要素か判断する
                if (mapChild.NodeType == XmlNodeType.Element && mapChild.Name.ToLower() == "layer")
                {
                    XmlElement mapLayer = (XmlElement)mapChild;
                    int id = int.Parse(mapLayer.Attributes.GetNamedItem("id").Value);
                    // Width and height are read again for every layer, so the last layer's size is
                    // used for all index arithmetic.
                    mapWidth = int.Parse(mapLayer.Attributes.GetNamedItem("width").Value);
                    mapHeight = int.Parse(mapLayer.Attributes.GetNamedItem("height").Value);

                    //レイヤーのタイルを空で埋める
                    layers[id] = new List<Stage>();
                    // A layer id seen again replaces the earlier list; every position starts as
                    // null and only point elements fill it.
                    for (int row = 0; row < mapHeight; ++row)
                    {
                        for (int col = 0; col < mapWidth; ++col)
                        {
                            layers[id].Add(null);
                        }
                    }

                    //Point要素を解析する
                    foreach (XmlNode Pointchild in mapLayer)
                    {
                        if (Pointchild.Name.ToLower() == "point")
                        {
                            XmlElement pointMember = (XmlElement)Pointchild;
                            // The point lands at index pointY * mapWidth + pointX, so coordinates
                            // outside the layer's size throw when the tile is stored.
                            int pointX = int.Parse(pointMember.Attributes.GetNamedItem("x").Value);
                            int pointY = int.Parse(pointMember.Attributes.GetNamedItem("y").Value);
                            float priority = float.Parse(pointMember.Attributes.GetNamedItem("priority").Value);

                            //タイルを追加する
                            layers[id][pointY * mapWidth + pointX] = new Stage(id);

                            //Chip要素を解析する
                            foreach (XmlNode chip in pointMember)
                            {
                                if (chip.Name.ToLower() == "chip")
                                {
                                    XmlElement chipMember = (XmlElement)chip;
                                    MenuItem tile = new MenuItem();
                                    // The chip id is resolved through the chipset library; the
                                    // height attribute is stored in Index and later used as the
                                    // chip's base height.
                                    tile.Depth = chipLibrary.Map[int.Parse(chipMember.Attributes.GetNamedItem("id").Value)];
                                    tile.Index = int.Parse(chipMember.Attributes.GetNamedItem("height").Value);

                                    // フラグ(乗れるか、通れるか)の判断
                                    if (chipMember.Attributes.GetNamedItem("flags") != null)
                                    {
                                        // Flags are comma-separated and compared
                                        // case-insensitively without trimming, so only exact words
                                        // match and unknown words are ignored.
                                        string[] flags = chipMember.Attributes.GetNamedItem("flags").Value.ToLower().Split(',');
                                        foreach (string flag in flags)
                                        {
                                            if (flag == "ridable") tile.Kind |= MenuItem.MenuItemKind.Ridable;
                                            if (flag == "thruable") tile.Kind |= MenuItem.MenuItemKind.Thruable;
                                        }

                                    }

                                    // Looks up the Stage created for this point just above.
                                    TileAt(id, pointX, pointY).MenuItems.Add(tile);
                                    continue;
                                }

                                // オブジェクトを追加する.
                                if (chip.Name.ToLower() == "object")
                                {
                                    XmlElement chipMember = (XmlElement)chip;
                                    Tile evnt = new Tile();
                                    // The id attribute goes into Row and the height attribute into
                                    // Column.
                                    evnt.Row = int.Parse(chipMember.Attributes.GetNamedItem("id").Value);
                                    evnt.Column = int.Parse(chipMember.Attributes.GetNamedItem("height").Value);

                                    TileAt(id, pointX, pointY).Tiles.Add(evnt);
                                    continue;
                                }
                            }

                            continue;
                        }

                        // チップセットを読み出す.
                        if (Pointchild.Name.ToLower() == "chipset")
                        {
                            XmlElement chipMember = (XmlElement)Pointchild;
                            // A chipset element inside a layer sets the map's chipset id; the last
                            // one read wins.
                            chipSetId = int.Parse(chipMember.Attributes.GetNamedItem("id").Value);
                            continue;
                        }
                    }
                }
            }

            //チップ情報を読み込む
            chipSet = new ChipSet("Chips\\Chips.xml");

            //高さマップを計算する
            heights = new List<int>(mapWidth * mapHeight);
            // The chip data is loaded before the height map because CalcHeight asks it for each
            // chip's height, and layer 0 must exist or TileAt throws.
            for (int y = 0; y < mapHeight; ++y)
            {
                for (int x = 0; x < mapWidth; ++x)
                {
                    heights.Add(CalcHeight(new TilePosition(x , y , 0)));
                }
            }
        }

        /// <summary>
        /// 指定座標の高さを取得する
        /// </summary>
        public int ExitCost(TilePosition _pos)
        {
            // Positions off the map report 0, and the Height of the argument is ignored.
            if (!InBounds(_pos))
            {
                return 0;
            }
            return heights[_pos.Y * mapWidth + _pos.X];
        }

        /// <summary>
        /// 指定座標の高さを計算する
        /// </summary>
        private int CalcHeight(TilePosition _pos)
        {
            int height = 0;

            //レイヤー0のタイルを取得する
            Stage tile = TileAt(0, _pos.X, _pos.Y);

            // A position with no point in layer 0 has no ground, so its height stays 0.
            if (tile == null) return height;
            // Only ridable chips count, and the highest sum of Index plus the chip's height wins.
            // Example: a ridable chip with Index 1 and chip height 2 gives 3, and a non-ridable
            // chip with Index 4 is skipped, so the result is 3.
            foreach (MenuItem chip in tile.MenuItems)
            {
                //チップの高さを加える
                int calced = chip.Index + chipSet.GetHeight(chip.Depth);

                if ((chip.Kind & MenuItem.MenuItemKind.Ridable) == MenuItem.MenuItemKind.Ridable)
                {
                    //一番高いの高さ
                    if (calced > height)
                    {
                        height = calced;
                    }
                }
            }
            return height;
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void ProjectChips()
        {

            //レイヤー
            foreach (KeyValuePair<int, List<Stage>> layer in layers)
            {
                //縦
                for (int y = 0; y < mapHeight; ++y)
                {
                    //横
                    for (int x = 0; x < mapWidth; ++x)
                    {
                        // A position with no point in this layer stays null and has nothing to draw.
                        Stage tile = layer.Value[y * mapWidth + x];
                        if (tile == null) continue;

                        //チップセットの描画
                        foreach (MenuItem chip in tile.MenuItems)
                        {
                            //座標取る Y座標->高さ 注意Z座標->視点方向（X座標 + Y座標）
                            Vector3 pos = BattleScene.Current.Map.ToWorldPosition(new Vector2((float)x, (float)y), chip.Index);

                            // The position is computed through the current scene's map and then
                            // transformed in place by the scene's view before drawing; the chip's
                            // Index serves as the height.
                            BattleScene.Current.View.ApplyTo(ref pos);
                            fc_Draw(chip, ref pos);

                        }
                    }
                }
            }
        }

        private void fc_Draw(MenuItem chip, ref Vector3 pos)
        {
            chipSet.GetSprite(chip.Depth).DrawLine(ref pos);
        }

        /// <summary>
        /// チップセットライブラリ
        /// </summary>
        private ChipsetMap chipLibrary;

        /// <summary>
        /// チップセット
        /// </summary>
        private ChipSet chipSet;

        /// <summary>
        /// 高さマップ
        /// </summary>
        private List<int> heights;

        /// <summary>
        /// 指定レイヤー・座標のタイルを取得する
        /// </summary>
        /// <returns></returns>
        public Stage TileAt(int _layerIndex , int _x, int _y)
        {
            // Neither the layer id nor the coordinates are checked: a missing layer throws
            // KeyNotFoundException, and coordinates off the map throw or reach a different row.
            List<Stage> layer = layers[_layerIndex];

            return layer[_y * mapWidth + _x];
        }

        public bool InBounds(TilePosition _pos)
        {
            // Bounds are checked against the size read from the last layer.
            return _pos.X >= 0 && _pos.X < mapWidth && _pos.Y >= 0 && _pos.Y < mapHeight;
        }

        #region IDisposable メンバ
        
        ~GameMap()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the chipset and every non-null Stage; the
            // finalizer does nothing.
            if (disposing)
            {
                chipSet.Dispose();
                foreach (KeyValuePair<int, List<Stage>> layer in layers)
                {
                    // TileItem
                    foreach (Stage tile in layer.Value)
                    {
                        if (tile != null) tile.Dispose();
                    }
                }
            }
        }
        #endregion

    }
}
