/*
 * Draws a straight line between two points given relative to the parent, queuing it for drawing
 * outside the darkness pass, and in masked drawing skips the line unless its whole bounding box
 * lies inside the mask.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
    public class UILine : UIPart
    {

        public Vector2 position2;
        /// <summary>
        /// Passed unchanged to drawOrderLine with each draw.
        /// </summary>
        float scale = 1f;
        public UILine(Vector2 start, Vector2 end, float scale, Color color, string name = "")
        {
            this.position = start;
            this.position2 = end;
            this.color = color;
            this.scale = scale;
            this.name = name;
        }

        public override void Draw(Vector2 parentPosition, float depth)
        {
            if (!visible) return;
            // The end point is passed before the start point.
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(parentPosition+position2, parentPosition+position, scale, color, depth, -1f));

            base.Draw(parentPosition, depth);
        }

        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            if (!visible) return;
            // Bounding box of the line in absolute coordinates: start (0,0), end (30,-10) and
            // parent (100,100) give (100,90,30,10).
            Rectangle r = new Rectangle((int)(parentPosition.X + Math.Min(position.X, position2.X)), (int)(parentPosition.Y + Math.Min(position.Y, position2.Y)), (int)Math.Abs(position2.X-position.X), (int)Math.Abs(position2.Y-position.Y));
            if (!mask.Contains(r)) return;
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(parentPosition + position2, parentPosition + position, scale, color, depth, -1f));

            base.Draw(parentPosition, depth);
        }
    }
}
