/*
 * Draws a straight segment by stretching the pixel texture: the constructor stores the start
 * point, the Atan2 angle and the length, and Draw scales the pixel to length by thickness.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tactics
{
    public class drawOrderLine : drawOrder
    {
        float length = 1;

        public drawOrderLine(Vector2 point1, Vector2 point2, float scale, Color color, float depth, float distanceOverride = -1)
        {
            position = point1;
            this.color = color; alpha = color.A;
            origin = Vector2.Zero;
            rotation = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            this.scale = scale;
            length = Vector2.Distance(point1, point2);
            // -1 keeps the real distance; any other value replaces the length.
            if (distanceOverride != -1) length = distanceOverride;
            sprEffect = SpriteEffects.None;
            this.depth = Math.Max(0, Math.Min(1f, depth));
        }

        public override void Draw()
        {
            if (scale <= 0) return;
            // Skips a zero or negative thickness; the start is shifted along X by half the
            // thickness whatever the angle.
            Game1.spriteBatch.Draw(Game1.textures_array[Game1.texture_pixel], position + new Vector2(scale / 2, 0), null, color, rotation, origin, new Vector2(length, scale), sprEffect, depth);
        }
    }
}
