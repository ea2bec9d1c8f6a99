/*
 * Shows the movement or attack range of a unit as a diamond of translucent tile markers around a
 * centre tile. The constructor creates one AnimatedSprite for the centre and one for each tile
 * whose distance from it is 1 to distance - 1. Update places those markers in the same fixed order
 * every frame, tints them by faction and hides markers that fall off the map. The non-enemy
 * overlays also hide markers on occupied tiles, while the enemy overlay hides its centre marker
 * instead.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

namespace App
{
    internal class MoveRangeOverlay : IGameObject, IDisposable
    {
        public enum Faction
        {
            Player,
            Enemy,
            Ally,
        }

        public ActorNode Components13
        {
            get { return components; }
        }

        ActorNode IGameObject.Components
        {
            get { return components; }
        }

        public MoveRangeOverlay(UnitEntity entity, TilePosition position, int distance, Faction faction)
            : base()
        {
            components = new ActorNode(this);
            
            // The count is 1 + 4 * (1 + 2 + ... + (distance - 1)). For example, distance 3 gives 1
            // + 4 + 8 = 13, and distance 1 or less gives just the centre marker. Update must visit
            // exactly this many markers.
            int count = 1;
            for (short ring = 1; ring < distance; ++ring)
            {
                count += ring * 4;
            }

            for (int i = 0; i < count; ++i)
            {
                AnimatedSprite animationObject = new AnimatedSprite("System//place.xml", "System//", "PLACE");
                markers.Add(animationObject);
                Components13.Attach(animationObject, 0);
            }

            center = position;
            this.distance = distance;
            this.faction = faction;
            unit = entity;
        }

        ~MoveRangeOverlay()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool flag)
        {
            if (flag == true)
            {
                foreach (AnimatedSprite marker in markers)
                {
                    marker.Dispose();
                }
                Components13.Dispose();
            }
        }

        public virtual void Update()
        {
            // The faction's team colour is used at alpha 128, so the markers are half transparent.
            Microsoft.Xna.Framework.Graphics.Color color = new Color(TeamColors[(int)faction].R, TeamColors[(int)faction].G, TeamColors[(int)faction].B, 128);
            Microsoft.Xna.Framework.Vector3 position = BattleScene.Current.Map.ToWorldPosition(new Vector3Data(center));
            BattleScene.Current.View.ApplyTo(ref position);

            // A non-enemy centre marker stays visible from its default. An enemy overlay hides it,
            // which leaves the unit's own tile unmarked.
            if (faction != Faction.Enemy)
            {
                markers[0].Position = position;
                markers[0].Tint = color;
            }
            else
            {
                markers[0].IsVisible = false;
            }

            int index = 1;
            for (int i = 1; i < distance; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    TilePosition[] directions = new TilePosition[]
                    {
                        new TilePosition(0, -1, 0),
                        new TilePosition(-1, 0, 0),
                        new TilePosition(0, 1, 0),
                        new TilePosition(1, 0, 0),
                    };

                    TilePosition[] steps = new TilePosition[]
                    {
                        new TilePosition(-1, 1, 0),
                        new TilePosition(1, 1, 0),
                        new TilePosition(1, -1, 0),
                        new TilePosition(-1, -1, 0),
                    };

                    // Ring i has 4 * i tiles. Each side starts i tiles out along directions[j] and
                    // walks diagonally by steps[j]. For i = 2 and j = 0 the offsets visited are
                    // (0,-2) and then (-1,-1), so the four sides cover all eight tiles at distance
                    // 2 exactly once.
                    TilePosition start = TilePosition.Add(center, TilePosition.Multiply(directions[j], i));
                    for (int k = 0; k < i; ++k)
                    {
                        TilePosition cell = TilePosition.Add(start, TilePosition.Multiply(steps[j], k));

                        // Off-map cells still use up a marker index, so the index stays in step
                        // with the count computed in the constructor.
                        if (BattleScene.Current.Map.InBounds(cell))
                        {
                            // The enemy overlay marks occupied tiles too; the others hide the
                            // marker on tiles with a unit.
                            if (faction == Faction.Enemy || faction != Faction.Enemy && BattleScene.Current.FindUnitAt(cell) == null)
                            {
                                markers[index].IsVisible = true;
                                cell.Height = BattleScene.Current.Map.ExitCost(cell);

                                position = BattleScene.Current.Map.ToWorldPosition(new Vector3Data(cell));
                                BattleScene.Current.View.ApplyTo(ref position);
                                markers[index].Position = position;

                                markers[index].Tint = color;
                            }
                            else
                            {
                                markers[index].IsVisible = false;
                            }
                        }
                        else
                        {
                            markers[index].IsVisible = false;
                        }

                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// Indexed by the Faction value, so the entries must stay in enum order: Player green,
        /// Enemy red, Ally blue.
        /// </summary>
        public readonly Color[] TeamColors = new Color[]
        {
            new Color(32, 128, 32),
            new Color(128, 32, 32),
            new Color(32, 32, 128),
        };

        private ActorNode components;
        private List<AnimatedSprite> markers = new List<AnimatedSprite>();
        private TilePosition center;
        private int distance;
        private Faction faction;
        private UnitEntity unit;
    }
}
