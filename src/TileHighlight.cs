using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// A tinted tile-sized overlay (plain, dashed or arrow-shaped) the camera lays over tiles to
    /// mark them. Draw points are tile centres on screen, as for items and the tile selector.
    /// </summary>
    public class TileHighlight
    {
        public Color color;
        public string texture;

        public TileHighlight(Color color, string texture)
        {
            this.color = color;
            this.texture = texture;
        }

        /// <summary>
        /// Draws the overlay centred on drawPt, turned by rot degrees (arrows point along it).
        /// </summary>
        public void Draw(Vector2 drawPt, float alpha, float scale, float depth, float rot = 0f)
        {
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, drawPt, null, color * alpha, rot,
                Game1.tileCenter, scale, SpriteEffects.None, depth));
        }

        /// <summary>
        /// As above, and a height step of heightDiff pixels under the tile is covered too, by
        /// stretching the overlay's bottom row down over it.
        /// </summary>
        public void Draw(Vector2 drawPt, float alpha, float scale, float depth, int heightDiff, float rot)
        {
            Draw(drawPt, alpha, scale, depth, rot);
            if (heightDiff == 0)
                return;
            int texHeight = Game1.textures[texture].Height;
            int texWidth = Game1.textures[texture].Width;
            Rectangle bottomRow = new Rectangle(0, texHeight - 1, texWidth, 1);
            Rectangle step = new Rectangle((int)(drawPt.X - Game1.tileCenter.X * scale), (int)(drawPt.Y + Game1.tileCenter.Y * scale),
                (int)(texWidth * scale), (int)(Math.Abs(heightDiff) * scale));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, step, bottomRow, color * alpha, 0f, Vector2.Zero,
                SpriteEffects.None, depth));
        }
    }
}
