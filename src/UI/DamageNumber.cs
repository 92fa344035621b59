/*
 * Shows a short floating label at a world position: text with optional prefix, background and
 * suffix icons, which bounces up, grows in scale and then expires. The first constructor takes
 * ready-made text. The second builds the text from the settings of an actor value in Data.avs and
 * enlarges and shakes large HP changes. Update must be called each frame with the elapsed time; it
 * advances the timer, offset and scale, and returns true once the number's lifetime has passed.
 * Draw reads that state and adds texture and string entries to Game1.drawQueueIgnoreDarkness
 * instead of drawing directly.
 */
namespace Tactics.UI {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class DamageNumber {
        public string text;
        public Vector2 position;
        public Color color;
        public Color outlineColor;
        Vector2 offset;
        public HashSet<string> iconsPrefix;
        public HashSet<string> iconsBackground;
        public List<string> iconsSuffix;
        float timer;
        public string actorValue = "";
        public bool useWorldPos = true;
        public bool bounce = true;
        /// <summary>
        /// Starts negative so offset.Y first moves upward; bounceAccel then slows and reverses it,
        /// and Update clamps offset.Y to the range bounceMin to 0.
        /// </summary>
        float bounceSpeed = -60.0f;
        const float duration = 0.75f;
        const float bounceDuration = 0.65f;
        const float bounceMax = 0.0f;
        const float bounceMin = -1110.0f;
        const float bounceAccel = 180.0f;
        const float startBounceSpeed = -60.0f;
        /// <summary>
        /// When nonzero, this replaces duration + durationMod as the lifetime checked in Update.
        /// </summary>
        public float durationOverride = 0f;
        public float scale = 1.0f;
        public float scaleSpeed = 3.0f;
        public float scaleMult = 1.0f;
        public float scaleMinMult = 1.0f;
        const float scaleDuration = 0.65f;
        public float scaleMax = 2.0f;
        public float scaleMin = 1.0f;
        const float scaleAccel = -18.0f;
        const float startScaleSpeed = 3.0f;
        /// <summary>
        /// Grows separately from scale but is capped by it, and sizes only the background icons.
        /// </summary>
        float bgScale = 0f;
        float bgScaleSpeed = 10f;
        float bgScaleAccel = -28f;

        /// <summary>
        /// Multiplies the elapsed time in Update, so lowering it slows every animation and
        /// stretches the real lifetime.
        /// </summary>
        float speed = 1.0f;
        float durationMod = 0f;
        float jostleMult = 0f;
        bool flashOutlineColor = false;

        public DamageNumber(string text, Vector2 worldPos, float scaleMult = 1f, Color? c = null, bool move = true, float durationOverride = 0f) {
            timer = 0f;
            this.text = text;
            position = worldPos;
            offset = Vector2.Zero;
            this.scaleMult = scaleMult;
            this.durationOverride = durationOverride;
            iconsPrefix = new HashSet<string>();
            iconsBackground = new HashSet<string>();
            iconsSuffix = new List<string>();
            color = Color.White;
            outlineColor = Color.Black;
            if (c != null) color = (Color)c;
            // A still number gets no bounce and starts with 0.5 already on the timer, so with the
            // default 0.75 duration only 0.25 of timer time remains.
            if (!move) {
                bounceSpeed = 0f;
                timer = 0.5f;
            }
        }

        public DamageNumber(string actorValue,string prefixText, HashSet<string> prefixIcons, HashSet<string> BGIcons, float value, string appendText, Vector2 worldPos, float scaleMult = 1f, bool move = true) {
            timer = 0f;
            this.actorValue = actorValue;
            text = prefixText;
            position = worldPos;
            position += new Vector2(0.1f, 0.645f);
            offset = Vector2.Zero;
            this.scaleMult = scaleMult;
            iconsPrefix = new HashSet<string>();
            iconsBackground = new HashSet<string>();
            iconsSuffix = new List<string>();


            // Data.avs is indexed directly, so actorValue must be a key in it. With the sign
            // shown, positive values gain "+" and negative ones keep the "-" from ToString;
            // without it, the absolute value is used.
            if (Data.avs[actorValue].showDamageNumbersMagnitude) {
                if (Data.avs[actorValue].showDamageNumbersSign) {
                    if (value > 0) text += "+";
                    text += value.ToString();
                } else text += Math.Abs(value).ToString();
            }

            // The three HP thresholds add up. A change of 25 gets scaleMult 1+3+2 = 6, speed 0.8,
            // durationMod 0.2 and jostleMult 3. At 30 or more, speed is 0.5 and durationMod is
            // -0.2, so a 0.55 timer lifetime lasts 1.1 in real time.
            if (actorValue == "HP" && Math.Abs(value) >= 10) {
                this.scaleMult += 3;
                durationMod += 200.0f / 1000;
                jostleMult += 2;
                flashOutlineColor = true;
            }
            if (actorValue == "HP" && Math.Abs(value) >= 20) {
                this.scaleMult += 2;
                speed -= 0.2f;
                jostleMult += 1f;
                flashOutlineColor = true;
            }
            if (actorValue == "HP" && Math.Abs(value) >= 30) {
                this.scaleMult += 2;
                scaleMinMult += 1;
                speed -= 0.3f;
                durationMod -= 400.0f / 1000;
                jostleMult += 2;
                flashOutlineColor = true;
            }

            // Icons are copied into this instance's own sets, and only when the actor value
            // enables element display.
            if (Data.avs[actorValue].showDamageNumbersElements) {
                if (prefixIcons != null) foreach (string s in prefixIcons) iconsPrefix.Add(s);
                if (BGIcons != null) foreach (string s in BGIcons) iconsBackground.Add(s);
            }

            // Suffix choice, in order: the "_boat" texture in a boat zone, a texture named after
            // the actor value, an "<icon=name>" tag reduced to "name", and otherwise the icon
            // string appended to the text.
            if (Data.avs[actorValue].showDamageNumbersIcon) {
                if (ZoneManager.I.z.boatZone && Game1.textures.ContainsKey(actorValue + "_boat")) iconsSuffix.Add(actorValue + "_boat");
                else if (Game1.textures.ContainsKey(actorValue)) iconsSuffix.Add(actorValue);
                else if (Data.avs[actorValue].icon.StartsWith("<icon=")) {
                    string icon = Data.avs[actorValue].icon.Remove(0, 6);
                    icon = icon.Replace(">", "");
                    iconsSuffix.Add(icon);
                } else text += Data.avs[actorValue].icon;
            }
            text += appendText;
            // A zero change clears the text, but its icons are still drawn and the outline stays
            // black.
            if (value == 0) text = "";
            if (value > 0) outlineColor = Data.avs[actorValue].damageNumberColor_Positive;
            if (value < 0) outlineColor = Data.avs[actorValue].damageNumberColor_Negative;
            if (!move) {
                bounceSpeed = 0f;
                timer = 0.5f;
            }
            color = Color.White;
            // Positive HP changes (healing) use light sky blue text and drop the prefix icons.
            if(actorValue=="HP" && value>0) {
                color = Color.LightSkyBlue;
                iconsPrefix.Clear();
            }
        }

        public bool Update(float elapsedTime) {
            elapsedTime *= speed;
            timer += elapsedTime;
            
            // Bounce runs only during the first bounceDuration of scaled time.
            if (bounce) if (timer < bounceDuration) {
                    offset.Y += elapsedTime * bounceSpeed;
                    offset.Y = Math.Max(bounceMin, Math.Min(0f, offset.Y));
                    bounceSpeed += elapsedTime * bounceAccel;
                }
            // The growth window scales with scaleMult; at scaleMult 6 it is 3.9, longer than the
            // lifetime. scaleAccel turns growth into shrinking, and the clamp holds scale between
            // scaleMin*scaleMinMult and scaleMax*scaleMult.
            if (timer < scaleDuration*scaleMult) {
                scale += elapsedTime * scaleSpeed * scaleMult;
                scale = Math.Max(scaleMin*scaleMinMult, Math.Min(scaleMax*scaleMult, scale));
                scaleSpeed += elapsedTime * scaleAccel;
            }
            // bgScale never goes below 0 or above the current scale.
            bgScale = Math.Max(0, Math.Min(scale, bgScale + elapsedTime * bgScaleSpeed*scaleMult));
            bgScaleSpeed += bgScaleAccel * elapsedTime;
            // A return value of true means the number has expired.
            if (durationOverride != 0f) {
                if (timer > durationOverride) return true;
                else return false;
            } else
                if (timer > duration+durationMod) return true;
            else return false;
        }
        public void Draw(Vector2 drawPt, float depth) {
            // Half the measured size is passed as the origin so the text is centred on drawPt.
            Vector2 strSize = Game1.fonts["thickIconsBGFill"].MeasureString(text) / 2;
            strSize.X = (float)Math.Floor(strSize.X);

            drawPt += new Vector2(2f, -28f);
            // A position of (-1,-1) makes the number follow the mouse cursor at a fixed depth of
            // 0.05.
            if(position == -Vector2.One) {
                drawPt = ControlsManager.I.mousePos();
                depth = 0.05f;
            }

            // Shake grows with how far scale is above scaleMinMult; ordinary numbers have
            // jostleMult 0 and do not shake. The next line halves the vector.
            Vector2 jostle = (scale-scaleMinMult) * jostleMult* Game1.jostle;
            jostle -= jostle / 2;

            Color col = color;
            Color col2 = outlineColor;

            // Big hits flash their outline by scaling its red channel with Game1.jostle.X while
            // scale is above its minimum.
            if (flashOutlineColor) if (scale > scaleMin * scaleMinMult) col2 = new Color((int)(outlineColor.R * Game1.jostle.X), (int)outlineColor.G, (int)outlineColor.B);
            drawPt.X = (float)Math.Floor(drawPt.X);
            offset.X = (float)Math.Floor(offset.X);
            jostle.X = (float)Math.Floor(jostle.X);
            
            float iconOff = 12;
            Vector2 curIcon = -new Vector2(14 * scale, 1) ;
            Vector2 off = new Vector2(8, 8) * scale;
            // Shifts the start left by half the suffix icons' scaled width so the group stays
            // centred.
            drawPt.X -= iconOff * iconsSuffix.Count * scale * 0.5f;
            // Prefix icons step left by iconOff each, and each gets a slightly different depth so
            // they layer consistently.
            foreach (string prefix in iconsPrefix) {
                depth -= 0.00000006f;
                string s = prefix;
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(s, drawPt + offset + jostle + curIcon - off, Color.White, scale, depth, "", "", "", false));
                curIcon += -new Vector2(iconOff, 0);
            }

            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", text, drawPt + offset + jostle, col, 0f, strSize, scale, 0, depth, null));
            // The outline layer uses the fill font, shifted left by 2*scale, at a depth just
            // behind the main text.
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", text, drawPt + offset + jostle - new Vector2(scale * 2, 0), col2, 0f, strSize, scale, 0, depth - -0.0000001f, null));

            // Above scale 1, two more copies offset by ±scale thicken the outline.
            if (scale > 1f) {
                //x
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", text, drawPt + offset + jostle - new Vector2(scale, 0), col2, 0f, strSize, scale, 0, depth - -0.0000001f, null));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", text, drawPt + offset + jostle + new Vector2(scale, 0), col2, 0f, strSize, scale, 0, depth - -0.0000001f, null));
            }
            // Background icons use bgScale, so they pop in on their own curve rather than with the
            // text.
            foreach (string bgIcon in iconsBackground) {
                string s = bgIcon;
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(s, drawPt + offset + jostle + new Vector2(-27, scaleAccel) * bgScale, Color.White, bgScale,
                    depth - -0.0000001f * 800, "", "", "", false));
                depth -= 0.00000006f;
            }

            // Suffix icons start right of the text centre, near its top edge; drawPt then moves
            // right by an unscaled iconOff for each icon.
            Vector2 currIconPos = new Vector2(strSize.X * scale /2f, -strSize.Y * scale - 1);
            foreach (string suffix in iconsSuffix) {
                depth -= 0.00000006f;
                string s = suffix;
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(s, drawPt + offset + jostle + currIconPos, Color.White, scale, depth, "", "", "", false));
                drawPt += new Vector2(iconOff, 0);
            }
        }
    }
}
