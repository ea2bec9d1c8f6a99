/*
 * Keyboard-driven tile cursor for choosing a target or destination on the battle map. Each Update
 * moves the cursor with the repeat-key flags, clamps it to the map, scrolls the view to it and
 * keeps one UnitInfoPanel in its component node for any unit under it. Update then checks the
 * accept and confirm keys and positions the blinking cursor sprite and the hand sprite. The owner
 * polls State and SelectedPosition. X moves the state to Selecting only on a valid tile, while Z
 * moves it to Confirmed unconditionally.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace App
{
    internal class MapCursorController : IGameObject, IDisposable
    {
        public enum TargetMode
        {
            Enemy,
            Empty,
        }

        public enum SelectionState
        {
            Idle,
            Selecting,
            Confirmed,
        }

        public ActorNode Components10
        {
            get { return components; }
        }

        ActorNode IGameObject.Components
        {
            get { return components; }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public MapCursorController.SelectionState State
        {
            get { return state; }
        }

        public TilePosition SelectedPosition
        {
            get { return selectedPosition; }
        }

        /// <summary>
        /// The distance is compared with Directions.Distance from the origin tile, and the cursor starts
        /// on the origin.
        /// </summary>
        public MapCursorController(UnitEntity unit, TilePosition position, int distance, TargetMode targetMode)
            : base()
        {
            components = new ActorNode(this);
            cursorSprite = new AnimatedSprite("System//MapCursor.xml", "System//", "MAPCURSOR");
            cursorSprite.SetMotion(0);
            Components10.Attach(cursorSprite, 0);

            handSprite = new AnimatedSprite("System//Hand_ToLower.xml", "System//", "HANDLOWER");
            handSprite.SetMotion(0);
            Components10.Attach(handSprite, 0);

            origin = position;
            cursor = position;
            this.distance = distance;
            state = SelectionState.Idle;
            mode = targetMode;

            this.unit = unit;
        }

        ~MapCursorController()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed children are released only on the explicit Dispose path: both sprites, then the
        /// component node.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
            if (flag == true)
            {
                cursorSprite.Dispose();
                handSprite.Dispose();
                Components10.Dispose();
            }
        }

        public virtual void Update()
        {
            // Opposite keys held together cancel out. Up decreases Y and Left decreases X.
            if (KeyboardInput.UpRepeat)
            {
                --cursor.Y;
            }

            if (KeyboardInput.DownRepeat)
            {
                ++cursor.Y;
            }

            if (KeyboardInput.LeftRepeat)
            {
                --cursor.X;
            }

            if (KeyboardInput.RightRepeat)
            {
                ++cursor.X;
            }

            // Keeps the cursor on the map. On a map 10 wide, X = 10 becomes 9 and X = -1 becomes
            // 0.
            cursor.X = Math.Max(0, Math.Min(cursor.X, (BattleScene.Current.Map.Width - 1)));
            cursor.Y = Math.Max(0, Math.Min(cursor.Y, (BattleScene.Current.Map.Height - 1)));

            BattleScene.Current.View.ScrollTo(cursor);

            // The panel is replaced only when the unit under the cursor changes. It is removed
            // when no unit is there, and created when a unit appears and no panel exists.
            UnitEntity target = BattleScene.Current.FindUnitAt(cursor);
            bool refresh = false;
            UnitInfoPanel panel = Components10.FindComponent<UnitInfoPanel>();
            if (target != null)
            {
                if (panel != null)
                {
                    if (panel.Target != target.State)
                    {
                        panel.Dispose();
                        refresh = true;
                    }
                }
                else
                {
                    refresh = true;
                }
            }
            else
            {
                if (panel != null)
                {
                    panel.Dispose();
                }
            }

            if (refresh == true)
            {
                // Enemy targeting shows the panel on the right side, while Empty targeting shows
                // it on the left.
                if (mode == TargetMode.Enemy)
                {
                    Components10.Attach(new UnitInfoPanel(target.State, UnitInfoPanel.PanelSide.Right), 2);
                }
                else
                {
                    Components10.Attach(new UnitInfoPanel(target.State, UnitInfoPanel.PanelSide.Left), 2);
                }
            }

            // The comparison is strict, so with distance 3 only tiles at distance 0 to 2 from the
            // origin can be picked.
            if (Directions.Distance(cursor, origin) < distance && KeyboardInput.XPressed)
            {
                bool flag = false;
                UnitEntity found = BattleScene.Current.FindUnitAt(cursor);

                switch (mode)
                {
                    // Enemy mode needs a unit other than the acting one. Empty mode accepts a free
                    // tile or the acting unit's own tile.
                    case TargetMode.Enemy:
                        if (found != null && found != unit)
                        {
                            flag = true;
                        }
                        break;
                    case TargetMode.Empty:
                        if (found == null || found == unit)
                        {
                            flag = true;
                        }
                        break;
                }

                if (flag == true)
                {
                    state = SelectionState.Selecting;
                    selectedPosition = cursor;
                }
            }

            // Z skips the range and occupancy checks. Because it is tested after X, Z wins when
            // both are pressed in the same update.
            if (KeyboardInput.ZPressed)
            {
                state = SelectionState.Confirmed;
                selectedPosition = cursor;
            }

            // The phase wraps every 12.5 updates, which gives a triangle wave from 0 up to 0.5 and
            // back.
            blinkPhase += 0.08f;
            if (blinkPhase >= 1.0f)
            {
                blinkPhase -= 1.0f;
            }

            float alpha = blinkPhase < 0.5f ? blinkPhase : 1.0f - blinkPhase;
            // Maps the wave to an alpha of 128 to 192. For example, phase 0.25 gives (0.125 + 0.5)
            // * 256 = 160, and the 0.5 peak gives 192, so the byte cast never overflows.
            alpha = (alpha * 0.5f + 0.5f) * 256;

            cursorSprite.Tint = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, (byte)alpha);
            // The cursor tile takes its height from Map.ExitCost before it is converted to a world
            // position. The hand is then drawn 40 units above the cursor sprite.
            cursor.Height = BattleScene.Current.Map.ExitCost(cursor);
            Microsoft.Xna.Framework.Vector3 position = BattleScene.Current.Map.ToWorldPosition(new Vector3Data(cursor));
            BattleScene.Current.View.ApplyTo(ref position);
            cursorSprite.Position = position;
            position.Y -= 40;
            handSprite.Position = position;
        }

        private ActorNode components;
        private AnimatedSprite cursorSprite;
        private AnimatedSprite handSprite;
        private TilePosition origin;
        private TilePosition cursor;
        private int distance;
        private MapCursorController.SelectionState state;
        private bool isVisible = true;
        private TilePosition selectedPosition;
        private float blinkPhase;
        private MapCursorController.TargetMode mode;
        private UnitEntity unit;
    }
}
