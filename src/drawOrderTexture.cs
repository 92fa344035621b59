/*
 * Describes one sprite draw that is issued later through Game1.spriteBatch, with an optional
 * three-channel palette swap. The texture is held as an integer ID into Game1.textures_array, and
 * names are resolved through Game1.textures_IDs. A name missing from Game1.textures falls back to
 * ID 0 and is reported through Game1.debug_error, but only when scale is above zero. The _pR, _pG
 * and _pB fields hold palette indices. When they keep their defaults 0, 1 and 2, the sprite is
 * tinted normally; otherwise Draw packs the indices into the color channels it hands to
 * SpriteBatch. calculateColor reproduces that packing without drawing, and the
 * change_drawOrderTexture methods refill an existing instance with new arguments.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Tactics {
    public class drawOrderTexture : drawOrder
    {
        public string texture
        {
            // Texture names and IDs are mapped through two Game1 lookups, which must stay inverse
            // to each other. A name missing from textures_IDs maps to ID 0, and the
            // constructor's ContainsKey check reports it.
            get { return Game1.textures_IDs_reverse[textureIDnum]; }
            set { textureIDnum = Game1.textures_IDs.ContainsKey(value) ? Game1.textures_IDs[value] : 0; }
        }
        /// <summary>
        /// Warning: this is case-sensitive, so you have to be careful with palettes to capitalize the letter correctly.
        /// </summary>
        public string pR
        {
            // An empty name restores this channel's default index 0; any other name must be a key
            // of Data.palettes.
            set { if (value == "") _pR = 0; else _pR = Data.palettes[value]; }
        }
        public int pR_byIntID
        {
            // ID 0 restores the default index 0; any other ID indexes Data.palettes_array.
            set { if (value == 0) _pR = 0; else _pR = Data.palettes_array[value]; }
        }
        public string pG
        {
            // Green's default is 1, not 0, matching the 0, 1, 2 pattern that Draw treats as
            // unpaletted.
            set { if (value == "") _pG = 1; else _pG = Data.palettes[value]; }
        }
        public int pG_byIntID
        {
            set { if (value == 0) _pG = 1; else _pG = Data.palettes_array[value]; }
        }
        public string pB
        {
            // Blue's default is 2, completing the unpaletted pattern.
            set { if (value == "") _pB = 2; else _pB = Data.palettes[value]; }
        }
        public int pB_byIntID
        {
            set { if (value == 0) _pB = 2; else _pB = Data.palettes_array[value]; }
        }

        //If this is a texture, fill in the necessary info here.
        public int textureIDnum = 0;
        /// <summary>
        /// With a zero width, Draw places the sprite at position using scale. Any other width makes
        /// Draw stretch the texture into this rectangle instead.
        /// </summary>
        public Rectangle destRect;
        /// <summary>
        /// Null draws the whole texture; setSourceRect fills this in for sprite-sheet frames.
        /// </summary>
        public Rectangle? sourceRect;
        /// <summary>
        /// Only this exact combination marks the sprite as unpaletted; any other values switch Draw
        /// and calculateColor to the palette encoding.
        /// </summary>
        public int _pR = 0, _pG = 1, _pB = 2;

        /// <summary>
        /// Highlight forces a full-red, alpha-127 tint on unpaletted sprites and sets the low alpha
        /// bit on paletted ones.
        /// </summary>
        public bool highlight = false;

        public drawOrderTexture(string texture, Vector2 position, Color color, float scale, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            // Assigning through the property resolves the name to textureIDnum.
            this.texture = texture;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = null;
            this.color = color;
            this.alpha = color.A;
            this.rotation = 0;
            this.origin = new Vector2(0, 0);
            this.scale = scale;
            this.sprEffect = SpriteEffects.None;
            // Depth is stored as passed here, while the overloads that take rotation clamp it to
            // 0..1.
            this.depth = depth;
            this.destRect = new Rectangle();
            // Empty palette names pass through the setters, which reset each channel to its
            // default.
            this.pR = pR;
            this.pG = pG;
            this.pB = pB;
            this.highlight = highlight;
            // A scale of zero or less suppresses the error message, but the texture still falls
            // back to ID 0.
            if (!Game1.textures.ContainsKey(texture))
            {
                if(scale>0)Game1.debug_error("No texture '" + texture + "' found!");
                textureIDnum = 0;
            }
        }
        /// <summary>
        /// The texture ID is taken directly. The missing-texture check below reads the name back
        /// through the texture property's reverse lookup.
        /// </summary>
        public drawOrderTexture(int textureIDnum, Vector2 position, Color color, float scale, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = null;
            this.color = color;
            this.alpha = color.A;
            this.rotation = 0;
            this.origin = new Vector2(0, 0);
            this.scale = scale;
            this.sprEffect = SpriteEffects.None;
            this.depth = depth;
            this.destRect = new Rectangle();
            this.pR = pR;
            this.pG = pG;
            this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture)) {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        public drawOrderTexture(string texture, Vector2 position, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.texture = texture;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            // Origin is truncated to whole pixels, like position.
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = Math.Max(0, Math.Min(1, depth));
            this.destRect = new Rectangle();
            // Empty names leave the field initializer defaults in place, which gives the same 0,
            // 1, 2 result as calling the setters.
            if (pR != "") this.pR = pR;
            if (pG != "") this.pG = pG;
            if (pB != "") this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                textureIDnum = 0;
            }
        }
        public drawOrderTexture(int textureIDnum, Vector2 position, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = Math.Max(0, Math.Min(1, depth));
            this.destRect = new Rectangle();
            if (pR != "") this.pR = pR;
            if (pG != "") this.pG = pG;
            if (pB != "") this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        /// <summary>
        /// Takes a destination rectangle, so Draw uses the stretching overload and the scale passed
        /// here has no effect on the drawn size.
        /// </summary>
        public drawOrderTexture(int textureIDnum, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            if (pR != "") this.pR = pR;
            if (pG != "") this.pG = pG;
            if (pB != "") this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }

        /// <summary>
        /// Refills an existing instance in place using the constructors' steps. It resets destRect
        /// so that Draw uses position and scale.
        /// </summary>
        public void change_drawOrderTexture(int textureIDnum, Vector2 position, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, string pR, string pG, string pB, bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            this.position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = new Rectangle();
            this.pR = pR;
            this.pG = pG;
            this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        /// <summary>
        /// This is the name-based destination-rectangle variant: it has no scale parameter, and
        /// Draw stretches into destRect.
        /// </summary>
        public drawOrderTexture(string texture, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, SpriteEffects sprEffect, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.texture = texture;
            position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            if (pR != "") this.pR = pR;
            if (pG != "") this.pG = pG;
            if (pB != "") this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        public drawOrderTexture(int textureIDnum, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, SpriteEffects sprEffect, float depth, string pR = "", string pG = "", string pB = "", bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            if (pR != "") this.pR = pR;
            if (pG != "") this.pG = pG;
            if (pB != "") this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        /// <summary>
        /// The R, G, and B must be integers that represent the color.
        /// </summary>
        public drawOrderTexture(int textureIDnum, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, SpriteEffects sprEffect, float depth, int pRi, int pGi, int pBi)
        {
            this.textureIDnum = textureIDnum;
            position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            // Raw palette indices are stored as given, without going through Data. Values above
            // 255 therefore reach the overflow flags in the color encoding.
            this._pR = pRi;
            this._pG = pGi;
            this._pB = pBi;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }
        /// <summary>
        /// The R, G, and B must be integers that represent the color.
        /// </summary>
        public void change_drawOrderTexture(int textureIDnum, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, SpriteEffects sprEffect, float depth, int pRi, int pGi, int pBi)
        {
            this.textureIDnum = textureIDnum;
            position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            // Raw indices bypass the palette lookups, and highlight keeps whatever value it
            // already had.
            this._pR = pRi;
            this._pG = pGi;
            this._pB = pBi;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }

        /// <summary>
        /// Refills the instance for a destination-rectangle draw, resolving palette names through
        /// the setters.
        /// </summary>
        public void change_drawOrderTexture(int textureIDnum, Rectangle destRect, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, SpriteEffects sprEffect, float depth, string pR, string pG, string pB, bool highlight = false)
        {
            this.textureIDnum = textureIDnum;
            position = new Vector2((int)position.X, (int)position.Y);
            this.sourceRect = sourceRect;
            this.color = color;
            this.alpha = color.A;
            this.rotation = rotation;
            this.origin = new Vector2((int)origin.X, (int)origin.Y);
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = depth;
            this.destRect = destRect;
            this.pR = pR;
            this.pG = pG;
            this.pB = pB;
            this.highlight = highlight;
            if (!Game1.textures.ContainsKey(texture))
            {
                if (scale > 0) Game1.debug_error("No texture '" + texture + "' found!");
                this.textureIDnum = 0;
            }
        }

        //Calculate what the color would be, so when we manipulate the colors, we can get the colors we want AFTER drawing.
        public Color calculateColor()
        {
            // Color is a struct, so this works on a copy and leaves the stored fields untouched.
            Color col = color;
            if (_pR == 0 && _pG == 1 && _pB == 2)
            {
                // Alpha of 0 or 1 yields Transparent. Otherwise alpha is remapped into 128..255:
                // 255 stays 255, 100 becomes 178 and 2 becomes 129.
                if (col.A > 1)
                {
                    col.A = (byte)(col.A / 2 + 128);
                    if (highlight)
                    {
                        // Highlight overrides red to full and alpha to 127, whatever the input
                        // alpha was.
                        col.R = 0xFF;
                        col.A = (byte)0x7F;
                    }
                }
                else
                {
                    return Color.Transparent;
                }
            }
            else
            {
                // The paletted encoding starts from channels 0, 1, 2 with alpha 0, then overwrites
                // each channel with its palette index modulo 256.
                col = new Color((byte)0x00, (byte)0x01, (byte)0x02, (byte)0x00);
                // An index above 255 adds a fixed amount to alpha: 2 for red, 10 for green, 100
                // for blue. Only whether the index exceeded 255 is recorded, so 300 and 556 both
                // give R 44 and alpha 2.
                int i = _pR; col.R = (byte)(i % 256); if (i > 0xFF) col.A += 0x02;
                int j = _pG; col.G = (byte)(j % 256); if (j > 0xFF) col.A += 0x0A;
                int k = _pB; col.B = (byte)(k % 256); if (k > 0xFF) col.A += 0x64;
                if (highlight)
                {
                    // Highlight adds 1. The overflow amounts are all even, so this odd bit stays
                    // distinguishable from them.
                    col.A += 0x01;
                }
            }
            return col;
        }
        public static Color calculateColor(
            string pR,
            string pG,
            string pB
        )
        {
            // Builds a throwaway instance with texture ID 0 and white at full alpha, only to run
            // the palette setters. With all names empty, the result is therefore white.
            drawOrderTexture d = new drawOrderTexture(0, Vector2.Zero, Color.White, 1, 0, pR, pG, pB, false);
            return d.calculateColor();
        }
        public void setSourceRect(int frameWidth, int frameHeight, int frame, int rowNum)
        {
            // Frames advance across a row and rows go down the sheet. For 16x24 frames at frame 3,
            // row 2, the rectangle is (48, 48, 16, 24).
            this.sourceRect = new Rectangle(frame * frameWidth, rowNum * frameHeight, frameWidth, frameHeight);
        }

        public override void Draw()
        {
            // Uses the same color encoding as calculateColor, but applies it to the color field
            // itself before drawing.
            if (_pR == 0 && _pG == 1 && _pB == 2)
            {
                if (color.A > 1)
                {
                    color.A = (byte)(color.A / 2 + 128);
                    if (highlight)
                    {
                        color.R = 0xFF;
                        color.A = (byte)0x7F;
                    }
                }
                else
                {
                    // Near-transparent unpaletted sprites return here without any SpriteBatch
                    // call.
                    return;
                }
            }
            else
            {
                color = new Color((byte)0x00, (byte)0x01, (byte)0x02, (byte)0x00);
                int i = _pR; color.R = (byte)(i % 256); if (i > 0xFF) color.A += 0x02;
                int j = _pG; color.G = (byte)(j % 256); if (j > 0xFF) color.A += 0x0A;
                int k = _pB; color.B = (byte)(k % 256); if (k > 0xFF) color.A += 0x64;
                if (highlight)
                {
                    color.A += 0x01;
                }
            }
            float f = 0;
            if (rotation != 0)
            {
                // Rotation is stored in degrees and converted to radians for SpriteBatch, so 90
                // becomes about 1.571.
                f = rotation / 180 * (float)Math.PI;
            }
            // Indexes textures_array directly, so textureIDnum must be a valid index; the
            // missing-texture fallback sets it to 0.
            Texture2D tex = Game1.textures_array[textureIDnum];
            // A zero-width destRect selects the position-and-scale overload. Otherwise the
            // rectangle overload stretches the texture and scale is not used.
            if (destRect.Width == 0)
                Game1.spriteBatch.Draw(tex, this.position, this.sourceRect, color, f, origin, scale, sprEffect, depth);
            else
                Game1.spriteBatch.Draw(tex, this.destRect, this.sourceRect, color, f, origin, sprEffect, depth);
        }
    }
}
