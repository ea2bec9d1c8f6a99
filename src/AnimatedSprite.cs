/*
 * Loads an XML animation definition into a table of ChipSprite motions keyed by integer id, then
 * draws the current motion's frame each update. For each sprite element the constructor loads a
 * face under a key built from the prefix, the motion id and the sprite's position within its
 * motion. Pattern set elements then add lines that refer back to those keys with a delay. Update
 * advances the selected motion by one step and, while visible, queues that frame's texture with
 * SpriteRenderer at Position, offset by the motion's origin and scaled by the battle view's zoom.
 * Dispose must be called to release the motions and the component node.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App
{
    internal class AnimatedSprite : IGameObject, IDisposable
    {
        public ActorNode Components11
        {
            get { return components; }
        }

        ActorNode IGameObject.Components
        {
            get { return components; }
        }

        public int CurrentMotion
        {
            get { return currentMotion; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Color Tint
        {
            get { return tint; }
            set { tint = value; }
        }

        public DrawLayer Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        /// <summary>
        /// The definition's root element must be named Animation. Motion, sprite, pattern and set
        /// element names are matched case-insensitively through ToLower, but attribute names such
        /// as id, filename and delay must match exactly.
        /// </summary>
        public AnimatedSprite(string definitionPath, string directory, string keyPrefix): base()
        {
            components = new ActorNode(this);        
            currentMotion = 0;
            // Appends a backslash when one is missing, so that directory + fileName below forms a
            // path.
            if (!directory.EndsWith("\\"))
            {
                directory += "\\";
            }

            // Only XmlException is swallowed. Malformed XML stops parsing and keeps the motions
            // built so far, while a missing attribute or an unparsable number still throws out of
            // the constructor.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document loader does not fetch external resources that the
                // XML refers to.
                doc.XmlResolver = null;
                doc.Load(definitionPath);

                foreach (XmlNode node in doc["Animation"])
                {
                    if (node.NodeType == XmlNodeType.Element && node.Name.ToLower() == "motion")
                    {
                        XmlElement elem = node as XmlElement;
                        int id = int.Parse(elem.Attributes.GetNamedItem("id").Value);
                        // A repeated motion id makes Dictionary.Add throw ArgumentException, which
                        // the XmlException handler below does not catch.
                        motions.Add(id, new ChipSprite());

                        int spriteIndex = 0;
                        foreach (XmlNode child in elem)
                        {
                            if (child.Name.ToLower() == "sprite")
                            {
                                XmlElement childElement = child as XmlElement;
                                string fileName = childElement.Attributes.GetNamedItem("filename").Value;
                                Vector2 center = Vector2.Zero;
                                // Only centerx is checked, so a sprite that has centerx must also
                                // have centery. Without centerx the origin stays zero, which
                                // selects the automatic anchoring in Update.
                                if (childElement.Attributes.GetNamedItem("centerx") != null)
                                {
                                    center = new Vector2(float.Parse(childElement.Attributes.GetNamedItem("centerx").Value), float.Parse(childElement.Attributes.GetNamedItem("centery").Value));
                                }

                                // For example, prefix "PLACE", motion 0 and the third sprite give
                                // the key "PLACE0_2".
                                string key = keyPrefix + id + "_" + spriteIndex;

                                motions[id].LoadFace(directory + fileName, key);
                                // The origin belongs to the whole motion, so each sprite
                                // overwrites it and the last sprite element decides it.
                                motions[id].Origin = center;
                                ++spriteIndex;
                            }
                            else if (child.Name.ToLower() == "pattern")
                            {
                                XmlElement childElement = child as XmlElement;
                                foreach (XmlNode setElement in childElement)
                                {
                                    if (setElement.Name.ToLower() == "set")
                                    {
                                        // The pattern attribute is a sprite index within the same
                                        // motion. With id 0, pattern="1" and delay="5", the line
                                        // added is AddLine("PLACE0_1", 5) when the prefix is
                                        // "PLACE".
                                        int patInfoId = int.Parse(setElement.Attributes.GetNamedItem("pattern").Value);
                                        int delay = int.Parse(setElement.Attributes.GetNamedItem("delay").Value);
                                        motions[id].AddLine(keyPrefix + id + "_" + patInfoId, delay);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
            }
        }

        ~AnimatedSprite()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed children are disposed only on the explicit Dispose path. The finalizer path
        /// touches nothing.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
            if (flag == true)
            {
                foreach (KeyValuePair<int, ChipSprite> kvp in motions)
                {
                    kvp.Value.Dispose();
                }

                Components11.Dispose();
            }
        }

        public virtual void SetMotion(int id)
        {
            currentMotion = id;
            if (motions.ContainsKey(id) == true)
            {
                motions[id].SeekLine(0);
            }
        }

        public virtual void Update()
        {
            if (motions.ContainsKey(currentMotion) == false)
            {
                return;
            }

            // Each Update call moves the motion forward by exactly one step, so timing is counted
            // in calls to Update.
            motions[currentMotion].Advance(1);

            if (isVisible == true)
            {
                Vector3 drawPosition = position;

                ChipSprite motion = motions[currentMotion];
                string textureName = motion.CurrentLine();
                CachedTexture texture = TextureCache.GetTexture(textureName);

                // With a zero origin the frame is centred horizontally and raised by its height
                // less 12. For example, a 32x48 texture shifts X by 16 and Y by 36.
                if (motion.Origin == Vector2.Zero)
                {
                    drawPosition.X -= (texture.Width2 / 2f);
                    drawPosition.Y -= (texture.Height2 - 12);
                }
                else
                {
                    drawPosition.X -= motion.Origin.X;
                    drawPosition.Y -= motion.Origin.Y;
                }

                if (texture != null)
                {
                    // Without a current battle scene the sprite is drawn at scale 1.
                    float scale = BattleScene.Current != null ? BattleScene.Current.View.Zoom : 1.0f;
                    SpriteRenderer.Instance.AddTextScaled(layer, drawPosition.X, drawPosition.Y, drawPosition.Z, scale, tint, textureName);
                }
            }
        }

        private ActorNode components;
        private Dictionary<int, ChipSprite> motions = new Dictionary<int, ChipSprite>();
        private int currentMotion;
        private Vector3 position;
        private Color tint = Color.White;
        private DrawLayer layer = DrawLayer.qp;
        private bool isVisible = true;
    }
}
