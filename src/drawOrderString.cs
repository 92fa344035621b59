/*
 * Holds one piece of text that Draw later sends to the shared Game1.spriteBatch by replaying the
 * stored DrawString arguments. The font name is looked up in Game1.fonts both when clipping and
 * when drawing. The full constructor trims the text to an optional mask rectangle up front, so
 * Draw does no clipping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tactics
{
    class drawOrderString : drawOrder
    {
        public string text;
        public string font;

        public drawOrderString(string font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, Rectangle? mask = null)
        {
            this.font = font;
            this.text = text;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = origin;
            this.scale = scale;
            this.sprEffect = sprEffect;
            // Depth is clamped to SpriteBatch's 0..1 layer range, so 1.5 becomes 1 and -0.2
            // becomes 0.
            this.depth = Math.Max(0, Math.Min(1, depth));
            if (mask.HasValue)
            {
                Rectangle m = mask.Value;
                // Left clipping drops one leading character at a time and moves the start right by
                // that character's scaled width. With mask X 100, start 90 and 6-pixel glyphs, two
                // characters go and the text starts at 102.
                while (this.position.X < m.X && this.text.Length > 0)
                {
                    this.position.X += Game1.fonts[font].MeasureString(this.text[0].ToString()).X * this.scale;
                    this.text = this.text.Remove(0, 1);
                }
                while (this.position.X + Game1.fonts[font].MeasureString(this.text).X * this.scale > m.X + m.Width && this.text.Length > 0)
                {
                    this.text = this.text.Remove(this.text.Length - 1);
                }
                // Text that sticks out vertically is dropped whole rather than cut, with 2 pixels
                // of slack at the bottom.
                if (this.position.Y < m.Y || this.position.Y + Game1.fonts[font].MeasureString(this.text).Y * this.scale > m.Y + m.Height + 2) this.text = "";
            }
        }
        public drawOrderString(string text, Vector2 position, Color color, float depth = 0, string font = "debug", float scale = 1)
        {
            this.font = font;
            this.text = text;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.color = color;
            this.alpha = color.A;
            this.rotation = 0;
            this.origin = new Vector2(0, 0);
            this.scale = scale;
            this.sprEffect = SpriteEffects.None;
            this.depth = Math.Max(0, Math.Min(1, depth));
        }

        public override void Draw()
        {
            Game1.spriteBatch.DrawString(Game1.fonts[font], text, this.position, color, rotation, origin, scale, sprEffect, depth);
        }
    }
}
