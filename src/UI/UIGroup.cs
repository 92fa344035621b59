/*
 * Holds child UI parts in a list, which sets drawing and input order, and in a dictionary keyed by
 * unique names for lookup. Drawing queues the group's own texture and outline, then draws each
 * child relative to the group's position at slightly decreasing depths, passing the group's
 * rectangle as a mask when mask is set. Input goes to the children under the mouse in list order
 * until one accepts it. Changing the children through the add, rename and clear methods keeps both
 * collections in step and names unique.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{    
    public class UIGroup : UIPart
    {

        public List<UIPart> uiParts;
        public Dictionary<string, UIPart> uiPartsDict;
        /// <summary>
        /// When true, children are drawn with this group's rectangle as their mask.
        /// </summary>
        public bool mask = false;

        public UIGroup()
        {
            uiParts = new List<UIPart>();
            uiPartsDict = new Dictionary<string, UIPart>();
            position = Vector2.Zero;
            size = Vector2.Zero;
            texture = "";
        }
        public UIGroup(Vector2 position, Vector2? size = null, string name = "", Color? color = null, Color? outlineColor = null, int outlineThickness = 0, string texture = "")
        {
            uiParts = new List<UIPart>();
            uiPartsDict = new Dictionary<string, UIPart>();
            text = ""; this.texture = texture;
            this.position = position;
            this.name = name;
            this.sourceRect = sourceRect;
            
            // With no size given, the size comes from the texture's pixel dimensions, so texture
            // must then be a key in Game1.textures.
            if (size != null) this.size = (Vector2)size;
            else this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);

            if (color != null) this.color = (Color)color;
            else this.color = Color.White;

            this.outlineThickness = outlineThickness;
            if (outlineColor != null) this.outlineColor = (Color)outlineColor;
            else this.outlineColor = Color.White;

            this.tooltip = "";
        }

        /// <summary>
        /// The part's name may be changed to keep names unique, so callers should read uiPart.name
        /// afterwards rather than reuse the name they set.
        /// </summary>
        public void addUIPart(UIPart uiPart)
        {
            uiParts.Add(uiPart);
            string newname = uiPart.name;

            // Keep a unique name for every part in here
            if (uiPartsDict.ContainsKey(newname))
            {
                int i = 1;
                // Suffixes are tried from 1 upward until one is free: with "ok" and "ok_1" taken,
                // the part becomes "ok_2".
                while (uiPartsDict.ContainsKey(newname))
                {
                    newname = uiPart.name + "_" + i.ToString();
                    i++;
                }
                uiPart.name = newname;
            }
            uiPartsDict.Add(uiPart.name, uiPart);
        }

        public void renameUIPartAt(int index, string newName)
        {
            string baseName = newName;
            // The check runs before the old key is removed, so renaming a part to its current name
            // "ok" gives "ok_1".
            if (uiPartsDict.ContainsKey(newName))
            {
                int i = 1;
                while (uiPartsDict.ContainsKey(newName))
                {
                    newName = baseName + "_" + i.ToString();
                    i++;
                }
            }
            uiPartsDict.Remove(uiParts[index].name);
            uiParts[index].name = newName;
            uiPartsDict[newName] = uiParts[index];
        }

        public void clearUIParts()
        {
            uiParts.Clear();
            uiPartsDict.Clear();
        }

        public override void Draw(Vector2 parentPosition, float depth)
        {
            if (!visible) return;
            // Each child is drawn at a depth 0.0000001 lower than the one before, starting below
            // the group's own: at depth 0.5 the first child gets 0.4999999 and the second
            // 0.4999998.
            float topDepth = depth - 0.0000001f;
            Vector2 drawPosition = position + parentPosition;
            Rectangle drawRectangle = new Rectangle((int)drawPosition.X, (int)drawPosition.Y, (int)size.X, (int)size.Y);
            Color drawColor = color;

            if (texture != "") Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, drawRectangle, sourceRect, drawColor, 0, Vector2.Zero, SpriteEffects.None, depth));
            // The outline is drawn as four pixel strips around the outside of the box: at (10,10)
            // with size (100,50) and thickness 2, top is (8,8,104,2), bottom (8,60,104,2), left
            // (8,8,2,54) and right (110,8,2,54).
            if(outlineThickness != 0 && borderSetTexture == "")
            {
                Vector2 s = size;
                int o = outlineThickness;
                float x = drawPosition.X;
                float y = drawPosition.Y;
                Rectangle topRect = new Rectangle((int)(x - o), (int)(y - o), (int)(s.X + 2 * o), o);
                Rectangle bottomRect = new Rectangle((int)(x - o), (int)(y + s.Y), (int)(s.X + 2 * o), o);
                Rectangle leftRect = new Rectangle((int)(x - o), (int)(y - o), o, (int)(s.Y + 2 * o));
                Rectangle rightRect = new Rectangle((int)(x + s.X), (int)(y - o), o, (int)(s.Y + 2 * o));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", topRect, null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", bottomRect, null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", leftRect, null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", rightRect, null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, depth));
            }
            foreach (UIPart u in uiParts)
            {
                drawPosition = parentPosition + position;
                if (mask) u.Draw(drawPosition, topDepth, drawRectangle); // mask
                else u.Draw(drawPosition, topDepth);
                topDepth -= 0.0000001f;
            }
            base.Draw(parentPosition, depth);
        }

        public override void Draw(Vector2 parentPosition, float depth, Rectangle rMask)
        {
            if (!visible) return;
            // Only the group's top-left corner is tested against the mask, so a group starting
            // inside the mask is drawn in full even if it extends past it.
            if(canBeMasked && (rMask.X > position.X + parentPosition.X || rMask.Y > position.Y + parentPosition.Y || rMask.X + rMask.Width < position.X + parentPosition.X || rMask.Y + rMask.Height < position.Y + parentPosition.Y))
                hiddenByMask = true;
            else
            {
                hiddenByMask = false;
                Draw(parentPosition, depth);
            }

            // The hidden state is copied to maskable children even when the group was drawn, which
            // clears any earlier hidden flag on them.
            foreach (UIPart u in uiParts)
                if (u.canBeMasked)
                    u.hiddenByMask = hiddenByMask;
        }

        public override bool handleInput(Vector2 parentPosition)
        {
            // Input without a key is handled as the "lm" key.
            return handleInput(parentPosition, "lm");
        }

        public override bool handleInput(Vector2 parentPosition, string inputKey)
        {
            if (!visible) return false;

            Vector2 mouse = ControlsManager.I.mousePos();
            // The mouse is made relative to this group so it can be tested against child
            // positions, which are stored relative to the group.
            Vector2 mouseRelativeToMe = ControlsManager.I.mousePos() - position - parentPosition;
            Vector2 hoverPartPosition = Vector2.Zero;

            foreach (UIPart u in uiParts)
            {
                if (isPositionWithinUIPart(mouseRelativeToMe, u.position, u))
                {
                    // Children get the group's absolute position as their parent position, and the
                    // first one that reports the input handled stops the loop.
                    if (u.handleInput(position + parentPosition, inputKey))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Only the children move; the group's own position, outline and texture stay where they
        /// are.
        /// </summary>
        public void pan(Vector2 movement)
        {
            Vector2 m = movement;
            foreach (UIPart u in uiParts)
            {
                u.position += m;
            }
        }
    }
}
