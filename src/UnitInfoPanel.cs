/*
 * Text panel for one Unit that queues three lines with TextRenderer on each Update, anchored at
 * the left or right of the screen. MapCursorController creates it and compares Target with the
 * unit under the cursor to decide when to replace it.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace App
{
    internal class UnitInfoPanel : IGameObject, IDisposable
    {
        public enum PanelSide
        {
            Left,
            Right,
        }

        public ActorNode Components12
        {
            get { return components; }
        }

        ActorNode IGameObject.Components
        {
            get { return components; }
        }

        /// <summary>
        /// This is the same Unit object passed to the constructor, which lets callers detect a
        /// change by reference comparison.
        /// </summary>
        public Unit Target
        {
            get { return unit; }
        }

        public UnitInfoPanel(Unit entity, PanelSide side): base()
        {
            components = new ActorNode(this);
            unit = entity;
            this.side = side;
        }

        ~UnitInfoPanel()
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
                Components12.Dispose();
            }
        }

        public virtual void Update()
        {
            Vector2 position;
            Color color = Color.White;

            // Both sides share y = 320. The left side starts at x = 16 and the right side at x =
            // 272.
            if (side == PanelSide.Left)
            {
                position = new Vector2(16, 320);
            }
            else
            {
                position = new Vector2(272, 320);
            }

            // The first line shows Stats.label, then MovePoints and ActionPoints in the Lv and Exp
            // slots. Each later line is drawn 12 pixels lower.
            TextRenderer.Instance.QueueText(ref position, ref color, string.Format("[{0}] Lv{1}/Exp{2}", unit.Stats.label, unit.MovePoints, unit.ActionPoints));
            position.Y += 12;
            TextRenderer.Instance.QueueText(ref position, ref color, string.Format("HP {0}/{1}", unit.HitPoints, unit.Stats.maxHitPoints));
            position.Y += 12;
            TextRenderer.Instance.QueueText(ref position, ref color, string.Format("MP {0}/{1}", unit.Gauge, unit.Stats.magic));
            position.Y += 12;
        }

        private ActorNode components;
        private Unit unit;
        private PanelSide side;
    }
}
