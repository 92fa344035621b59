/*
 * Describes a light source and renders it each frame as either a shadow-casting Krypton light or a
 * sprite queued for the light pass. The texture setter keeps _texture and textureIDnum in step,
 * and every constructor routes through it except the default one. Draw picks the path from
 * _texture: "krypton" builds a Light2D for Game1.krypton or for a per-palette list, and any other
 * texture adds a drawOrderTexture to Game1.lightsDrawQueue.
 */
using Krypton.Lights;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Tactics;
using System;
namespace Tactics
{
    /// <summary>
    /// Represents a light emitting object
    /// </summary>
    public class Light
    {
        /// <summary>
        /// The color of the light.
        /// </summary>
        public Color color;
        public string texture
        {
            get
            {
                return _texture;
            }
            set
            {
                // "krypton" skips the ID lookup, so textureIDnum keeps its earlier value, which is
                // 0 unless set before. A name missing from Game1.textures_IDs fails here.
                if (value != "krypton" && value != "")
                {
                    _texture = value;
                    textureIDnum = Game1.textures_IDs[value];
                }
                // An empty name falls back to "lightmask" rather than being stored.
                if (value == "")
                {
                    _texture = "lightmask";
                    textureIDnum = Game1.textures_IDs[("lightmask")];
                }
                else
                    _texture = value;
            }
        }
        /// <summary>
        /// Shared default with a transparent colour, so Draw skips it.
        /// </summary>
        static Light none = new Light();
        public static Light None {
            get {
                return none;
            }
            // Assignments are ignored, so None always returns the same instance.
            set {
                
            }
        }
        /// <summary>
        /// The size of the light. This value is multiplied by the draw scale. When the texture is "krypton", the value is multiplied by 100.
        /// </summary>
        public float size = 1;
        /// <summary>
        /// The range of random movement applied to the size.
        /// </summary>
        public float flicker = 0;
        public bool flip = false;
        public Vector2 offset = Vector2.Zero;
        public string palette = "";
        int textureIDnum = 0;
        string _texture = "lightmask";
        /// <summary>
        /// _texture keeps its "lightmask" initializer and textureIDnum 0 without a lookup.
        /// </summary>
        public Light()
        {
            textureIDnum = 0;
            color = Color.Transparent;
            size = .5f;
            flicker = 0;
        }
        public Light(Color color, float size, float flicker = 0)
        {
            texture = "lightmask";
            this.color = color;
            this.size = size;
            this.flicker = flicker;
        }
        public Light(string texture, Color color, float size, float flicker = 0)
        {
            this.texture = texture;
            this.color = color;
            this.size = size;
            this.flicker = flicker;
        }
        public Light(Dictionary<string, string> v)
        {
            // Dictionary-built lights default to the shadow-casting path.
            texture = "krypton";
            var alpha = 1f;
            if (v.ContainsKey("alpha"))
                alpha = float.Parse(v["alpha"]);
            // A "red" key also requires "green" and "blue", or the indexer throws.
            if (v.ContainsKey("red"))
            {
                color = new Color(float.Parse(v["red"]), float.Parse(v["green"]), float.Parse(v["blue"]), alpha);
            }
            else
                color = new Color(1f, 1f, 1f, alpha);
            if (v.ContainsKey("X"))
                offset.X = float.Parse(v["X"]);
            if (v.ContainsKey("Y"))
                offset.Y = float.Parse(v["Y"]);
            DataManager.createObjectFromDict(this, v);
            // The texture is assigned after createObjectFromDict, so the setter runs on the final
            // value.
            if (v.ContainsKey("texture"))
                texture = v["texture"];
        }
        public Light(Light l)
        {
            color = l.color;
            size = l.size;
            flicker = l.flicker;
            // Assigning through the setter resolves the ID again instead of copying textureIDnum.
            texture = l.texture;
            flip = l.flip;
            offset = l.offset;
            palette = l.palette;
        }
        /// <summary>
        /// Same copy as the plain copy constructor. The ref is only read.
        /// </summary>
        public Light(ref Light l)
        {
            color = l.color;
            size = l.size;
            flicker = l.flicker;
            texture = l.texture;
            flip = l.flip;
            offset = l.offset;
            palette = l.palette;
        }
        public void Draw (Vector2 drawPt, float scale, float rot = 0, float alpha = 1)
        {
            if (color.A > 0)
            {
                // The C# remainder keeps the sign, so -450 becomes -90 and a negative angle still
                // flips the light.
                rot = rot % 360;
                var castShadows = true;
                var extraCos = true;
                float drawScale;
                SpriteEffects eff;
                Vector2 trans, origin;
                Color drawColor;

                if (_texture != "krypton")
                    castShadows = false;
                // With scale 2, size 1 and flicker 0.5, the result is 2, or 2.5 when Next(2)
                // returns 1.
                drawScale = scale * size + Game1.random.Next(2) * flicker * scale / 2;
                eff = SpriteEffects.None;
                // A negative rotation toggles the vertical flip, whatever flip is set to.
                if (flip ^ (rot < 0))
                    eff = SpriteEffects.FlipVertically;
                trans = offset * Game1.tileSize * scale;
                // Mirrors the offset horizontally for negative rotations, to match the flip.
                if (rot < 0)
                    trans.X *= -1;
                drawPt += trans;
                origin = Vector2.Zero;
                // Centres sprite lights on drawPt. Krypton lights are placed by X and Y instead.
                if (_texture != "krypton")
                    origin = new Vector2(Game1.textures_array[textureIDnum].Width, Game1.textures_array[textureIDnum].Height) / 2;

                // Multiplying a Color by alpha scales all four channels, alpha included.
                drawColor = new Color(color.R, color.G, color.B, color.A) * alpha;
                if (castShadows)
                {
                    // Range scales drawScale by 100. Angle turns clockwise degrees into negative
                    // radians, so 90 becomes -π/2. Y is negated because Krypton's Y axis points up
                    // from the screen centre.
                    Light2D light2D = new Light2D
                    {
                        Texture = Game1.mLightTexture,
                        Range = drawScale * 100,
                        Color = drawColor,
                        Intensity = 1.0f,
                        Angle = MathHelper.TwoPi * (float)(-((rot % 360) / 360)),
                        X = drawPt.X - Game1.screenCenter.X,
                        Y = -(drawPt.Y - Game1.screenCenter.Y)
                    };
                    light2D.ShadowType = ShadowType.Illuminated;
                    light2D.Fov = MathHelper.TwoPi;
                    if (palette == "")
                        Game1.krypton.Lights.Add(light2D);
                    else
                    {
                        // Creates the palette's list on first use in a frame.
                        if (!Game1.pLightsThisFrame.ContainsKey(palette))
                            Game1.pLightsThisFrame[palette] = new List<ILight2D>();
                        Game1.pLightsThisFrame[palette].Add(light2D);
                    }
                }
                if (castShadows)
                    extraCos = false;
                if (extraCos)
                {
                    // Only sprite lights without a palette are queued.
                    if (palette == "")
                        Game1.lightsDrawQueue.Add(new drawOrderTexture(textureIDnum, drawPt,
                                                                        null, drawColor, rot,
                                                                        origin,
                                                                        drawScale, eff, 0));
                }
            }
        }
    }
}
