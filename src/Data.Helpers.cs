using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// Shared helpers. Rotations are in degrees with screen axes: 0 points along +X, 90 along +Y
    /// (down the screen), and -360 stands for "no rotation".
    /// </summary>
    public partial class Data
    {
        //Rotations and vectors-----------------------------------------------------------------------

        /// <summary>
        /// Snaps a rotation to the nearest multiple of 'nearest' and wraps it into [0,360), so 350
        /// gives 0 and -90 gives 270. A rotation exactly between two steps goes to the one closer
        /// to tieBreakRot when that is given, otherwise up.
        /// </summary>
        public static float getNearestRot(float rot, float nearest = 90, float tieBreakRot = -360)
        {
            float result = rot;
            if (nearest > 0)
            {
                float steps = rot / nearest;
                float lower = (float)Math.Floor(steps) * nearest;
                float upper = lower + nearest;
                if (rot - lower < upper - rot) result = lower;
                else if (upper - rot < rot - lower) result = upper;
                else if (tieBreakRot != -360 && Math.Abs(AngleDifference(tieBreakRot, lower)) < Math.Abs(AngleDifference(tieBreakRot, upper))) result = lower;
                else result = upper;
            }
            return wrapRot(result);
        }

        private static float wrapRot(float rot)
        {
            rot %= 360;
            if (rot < 0) rot += 360;
            // -0 would print as "-0" in rotation-named animations.
            return rot == 0 ? 0 : rot;
        }

        /// <summary>
        /// The facing for a move along v: the nearest 45 degrees with include45DegStance,
        /// otherwise the dominant axis. A diagonal then takes whichever of its two axes is closer
        /// to currentFacingRot (the horizontal one when none is given). A zero vector gives -360.
        /// </summary>
        public static float getFacingRot(Vector2 v, float currentFacingRot = -360, bool include45DegStance = false)
        {
            if (v == Vector2.Zero) return -360;
            if (include45DegStance) return getNearestRot(Vector2ToAngle(v), 45, currentFacingRot);
            float horizontal = v.X >= 0 ? 0 : 180;
            float vertical = v.Y >= 0 ? 90 : 270;
            if (Math.Abs(v.X) > Math.Abs(v.Y)) return horizontal;
            if (Math.Abs(v.Y) > Math.Abs(v.X)) return vertical;
            if (currentFacingRot != -360 && Math.Abs(AngleDifference(currentFacingRot, vertical)) < Math.Abs(AngleDifference(currentFacingRot, horizontal)))
                return vertical;
            return horizontal;
        }

        /// <summary>
        /// The unit vector a facing points along: 0 gives (1,0), 90 gives (0,1).
        /// </summary>
        public static Vector2 FacingRotToVector2(float rot)
        {
            double rad = MathHelper.ToRadians(rot);
            return new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad));
        }

        /// <summary>
        /// Turns v about origin by 'degrees', clockwise on screen.
        /// </summary>
        public static Vector2 RotateVector2(Vector2 v, float degrees, Vector2 origin = default)
        {
            if (degrees % 360 == 0) return v;
            double rad = MathHelper.ToRadians(degrees);
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            Vector2 d = v - origin;
            return origin + new Vector2(d.X * cos - d.Y * sin, d.X * sin + d.Y * cos);
        }

        /// <summary>
        /// The facing of a vector in [0,360); (0,1) gives 90.
        /// </summary>
        public static float Vector2ToAngle(Vector2 v)
        {
            return wrapRot(MathHelper.ToDegrees((float)Math.Atan2(v.Y, v.X)));
        }

        /// <summary>
        /// How far to turn from 'from' to reach 'to', the short way: positive for increasing
        /// angles, in (-180,180]. For example, 350 to 10 gives 20.
        /// </summary>
        public static float AngleDifference(float from, float to)
        {
            float d = wrapRot(to - from);
            if (d > 180) d -= 360;
            return d;
        }

        /// <summary>
        /// The nearest multiple of 'nearest'; a step of 0 leaves the value as is.
        /// </summary>
        public static float getNearest(float value, float nearest)
        {
            if (nearest == 0) return value;
            return (float)Math.Round(value / nearest, MidpointRounding.AwayFromZero) * nearest;
        }

        /// <summary>
        /// A roll on the scale of chance formulas (100 always hits): a whole number from 1 to 100,
        /// or with wholeNumber off any value from 0 up to 100, for checks that compare finer
        /// chances.
        /// </summary>
        public static float rollRandomChance(bool wholeNumber = true)
        {
            if (wholeNumber) return Game1.random.Next(1, 101);
            return (float)Game1.random.NextDouble() * 100f;
        }

        //Lists---------------------------------------------------------------------------------------

        /// <summary>
        /// The entry 'offset' places after current, wrapping around the list. An entry missing from
        /// the list counts as standing just before the first one (for forward steps) or just after
        /// the last (for backward steps); an empty list or a zero step gives current back.
        /// </summary>
        public static T getNextInList<T>(List<T> list, T current, int offset)
        {
            if (list.Count == 0) return current;
            int index = list.IndexOf(current);
            if (index == -1)
            {
                if (offset == 0) return current;
                index = offset > 0 ? -1 : list.Count;
            }
            int count = list.Count;
            return list[(((index + offset) % count) + count) % count];
        }

        /// <summary>
        /// A copy without repeated entries, keeping the first of each in order.
        /// </summary>
        public static List<T> removeDuplicatesFromList<T>(List<T> list)
        {
            List<T> result = new List<T>();
            HashSet<T> seen = new HashSet<T>();
            foreach (T item in list)
                if (seen.Add(item))
                    result.Add(item);
            return result;
        }

        /// <summary>
        /// Keeps one coordinate per tile; a coordinate that also carries a rotation keeps the
        /// first rotation listed for its tile.
        /// </summary>
        public static List<T> removeDuplicateTileCoords<T>(List<T> list) where T : TileCoord
        {
            return removeDuplicatesFromList(list);
        }

        public static bool doesTileCoordAndRotListContain(List<TileCoordAndRot> list, TileCoord tc)
        {
            return list.Exists(t => t.X == tc.X && t.Y == tc.Y);
        }

        /// <summary>
        /// The entries starting with text (ignoring case), shortest first; skipNumEntries steps on
        /// through them and wraps, so repeated tabs cycle. With no match, text comes back as is.
        /// </summary>
        public static string autocompleteToShortestEntryInList(List<string> list, string text, int skipNumEntries = 0)
        {
            List<string> matches = list.FindAll(s => s.StartsWith(text, StringComparison.OrdinalIgnoreCase));
            if (matches.Count == 0) return text;
            matches.Sort((a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b));
            return matches[((skipNumEntries % matches.Count) + matches.Count) % matches.Count];
        }

        /// <summary>
        /// A random option not yet in 'used', which is then added to it. Once every option is used
        /// the pick is from all of them again; no options gives the default value.
        /// </summary>
        public static T getRandomUnusedFromList<T>(ref List<T> used, List<T> options)
        {
            if (options.Count == 0) return default(T);
            List<T> unused = new List<T>();
            foreach (T option in options)
                if (!used.Contains(option))
                    unused.Add(option);
            if (unused.Count == 0) unused = options;
            T pick = unused[Game1.random.Next(0, unused.Count)];
            used.Add(pick);
            return pick;
        }

        public static Actor getActorFromList(List<Actor> actors, string ID)
        {
            return actors.Find(a => a.ID == ID);
        }

        //Strings and enums---------------------------------------------------------------------------

        /// <summary>
        /// The text without its markup tags, e.g. "&lt;color=Red&gt;Axe&lt;color=&gt;" gives "Axe".
        /// </summary>
        public static string stripCodeFromString(string text)
        {
            return Game1.regexXMLTag.Replace(text, "");
        }

        /// <summary>
        /// Cuts the end off the text, marking the cut with "..", until it fits 'width' pixels in
        /// the font.
        /// </summary>
        public static string shortenStringToFit(string text, string font, float width)
        {
            SpriteFont spriteFont = Game1.fonts[font];
            if (spriteFont.MeasureString(text).X <= width) return text;
            string cut = text;
            while (cut.Length > 0 && spriteFont.MeasureString(cut + "..").X > width)
                cut = cut.Remove(cut.Length - 1);
            return cut + "..";
        }

        /// <summary>
        /// 4 gives "IV"; 0 or less gives an empty string.
        /// </summary>
        public static string getRomanNumeral(int number)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            string result = "";
            for (int i = 0; i < values.Length; i++)
                while (number >= values[i])
                {
                    result += numerals[i];
                    number -= values[i];
                }
            return result;
        }

        public static T stringToEnum<T>(string value) where T : struct, Enum
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// The enum member at this position in value order (not the member with this value).
        /// </summary>
        public static T intToEnum<T>(int index) where T : struct, Enum
        {
            return (T)Enum.GetValues(typeof(T)).GetValue(index);
        }

        //Colours-------------------------------------------------------------------------------------

        /// <summary>
        /// Reads a colour as the data text writes it: "R,G,B" or "R,G,B,A" (0-255, spaces allowed),
        /// or the name of an XNA colour such as "DarkRed" (any case). Empty or unknown text gives
        /// white.
        /// </summary>
        public static Color getColor(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return Color.White;
            string[] parts = text.Split(',');
            if (parts.Length >= 3)
            {
                int alpha = parts.Length > 3 ? int.Parse(parts[3].Trim()) : 255;
                return new Color(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()), int.Parse(parts[2].Trim()), alpha);
            }
            PropertyInfo named = typeof(Color).GetProperty(text.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named != null && named.PropertyType == typeof(Color)) return (Color)named.GetValue(null);
            return Color.White;
        }

        /// <summary>
        /// The text getColor reads back to the same colour: "R,G,B", with ",A" added when not
        /// opaque.
        /// </summary>
        public static string colorToString(Color c)
        {
            string result = c.R + "," + c.G + "," + c.B;
            if (c.A != 255) result += "," + c.A;
            return result;
        }

        /// <summary>
        /// Shifts each channel by the given amount, held within 0-255; alpha is kept.
        /// </summary>
        public static Color addToColor(Color c, int r, int g, int b)
        {
            return new Color(MathHelper.Clamp(c.R + r, 0, 255), MathHelper.Clamp(c.G + g, 0, 255), MathHelper.Clamp(c.B + b, 0, 255), c.A);
        }

        /// <summary>
        /// The pixels of a rectangle of an item texture, row by row; pixels outside the texture
        /// come back transparent.
        /// </summary>
        public static Color[] getColorDataOfItem(string texture, Rectangle rect)
        {
            loadItemTypeColorData(texture);
            Color[] all = itemTypes_colorData[texture];
            int width = Game1.textures[texture].Width;
            int height = Game1.textures[texture].Height;
            Color[] result = new Color[rect.Width * rect.Height];
            for (int y = 0; y < rect.Height; y++)
                for (int x = 0; x < rect.Width; x++)
                {
                    int tx = rect.X + x, ty = rect.Y + y;
                    if (tx >= 0 && ty >= 0 && tx < width && ty < height)
                        result[y * rect.Width + x] = all[ty * width + tx];
                }
            return result;
        }

        /// <summary>
        /// The background icons of the elements that have one, for a damage number.
        /// </summary>
        public static HashSet<string> getElementBGsHashSet(List<Element> elements)
        {
            HashSet<string> result = new HashSet<string>();
            foreach (Element e in elements)
            {
                string bg;
                if (elementIconBG.TryGetValue(e, out bg)) result.Add(bg);
            }
            return result;
        }

        //FX------------------------------------------------------------------------------------------

        /// <summary>
        /// The particles of one play of an effect, placed relative to the spot (the caller moves
        /// them there and applies the delay). An effect ID plays its FXData; a bare particle ID
        /// gives one copy of that particle; anything else gives none. actorID names the actor the
        /// effect copies its sprite from; ignoreSoundFade plays its sound at full volume.
        /// </summary>
        public static List<drawOrderFX> getFX(string fx, Vector2 worldPos, string color = "White", float initialDelayMod = 0, bool ignoreSoundFade = false, string actorID = "")
        {
            return getFX(fx, getColor(color), worldPos, initialDelayMod, ignoreSoundFade, actorID);
        }

        public static List<drawOrderFX> getFX(string fx, Color color, Vector2 worldPos, float initialDelayMod = 0, bool ignoreSoundFade = false, string actorID = "")
        {
            FXData fxD;
            drawOrderFX particle;
            if (FXs.TryGetValue(fx, out fxD))
            {
                if (!particles.TryGetValue(fxD.particleID, out particle)) return new List<drawOrderFX>();
                Actor actor = actorID != "" ? ZoneManager.I.getActor(actorID) : null;
                return fxD.createFromFX(particle, color, worldPos, initialDelayMod, actor != null ? actor.facingRot : 0, actor, ignoreSoundFade);
            }
            List<drawOrderFX> result = new List<drawOrderFX>();
            if (particles.TryGetValue(fx, out particle))
                result.Add(new drawOrderFX(particle, color));
            return result;
        }

        /// <summary>
        /// How long an effect plays (or, with getOverlapDuration, how long before the next may
        /// start), plus the time it takes to travel from origin to target when both are given and
        /// it travels. Thrown items travel at the "throw" effect's speed. Unknown IDs take no time.
        /// </summary>
        public static float getFXDuration(string fx, bool getOverlapDuration = false, TileCoord origin = null, TileCoord target = null)
        {
            FXData fxD;
            drawOrderFX particle;
            float duration = 0;
            if (FXs.TryGetValue(fx, out fxD))
            {
                if (particles.ContainsKey(fxD.particleID)) duration = fxD.getDuration(getOverlapDuration);
            }
            else if (particles.TryGetValue(fx, out particle))
                duration = particle.duration;

            float speed = fxD != null ? fxD.travelToTargetSpeed : 0;
            if (fx.StartsWith("throw_") && (fxD == null || fxD.useItemSpeedIfItemFX) && FXs.ContainsKey("throw"))
                speed = FXs["throw"].travelToTargetSpeed;
            if (speed > 0 && origin != null && target != null)
                duration += origin.distance(target) / speed;
            return duration;
        }

        //Body parts----------------------------------------------------------------------------------

        /// <summary>
        /// The connection of a part in its actor type's body structure, and the frame and facing
        /// of the part it hangs from, which pick the connection's data. Null when the structure
        /// has no such part.
        /// </summary>
        private static BodyPartConnection getBodyPartConnection(int actorTypeIDnum, string part, Dictionary<string, BodyPart> bodyParts, out int frame, out float facingRot)
        {
            frame = 0;
            facingRot = 0;
            BodyPartConnection connection;
            if (!bodyStructures[actorTypes_array[actorTypeIDnum].bodyStructure].BodyPartConnections.TryGetValue(part, out connection))
                return null;
            BodyPart connectedTo;
            if (connection.connectedTo != null && bodyParts.TryGetValue(connection.connectedTo, out connectedTo))
            {
                frame = connectedTo.frame;
                facingRot = connectedTo.facingRot;
            }
            return connection;
        }

        public static Vector2 getBodyPartConnectionOffset(int actorTypeIDnum, string part, ref Dictionary<string, BodyPart> bodyParts)
        {
            int frame; float facingRot;
            BodyPartConnection c = getBodyPartConnection(actorTypeIDnum, part, bodyParts, out frame, out facingRot);
            return c != null ? c.getOffset(frame, facingRot) : Vector2.Zero;
        }

        public static SpriteEffects getBodyPartConnectionFlip(int actorTypeIDnum, string part, ref Dictionary<string, BodyPart> bodyParts)
        {
            int frame; float facingRot;
            BodyPartConnection c = getBodyPartConnection(actorTypeIDnum, part, bodyParts, out frame, out facingRot);
            return c != null ? c.getFlip(frame, facingRot) : SpriteEffects.None;
        }

        public static float getBodyPartDepthMod(int actorTypeIDnum, string part, ref Dictionary<string, BodyPart> bodyParts)
        {
            int frame; float facingRot;
            BodyPartConnection c = getBodyPartConnection(actorTypeIDnum, part, bodyParts, out frame, out facingRot);
            return c != null ? c.getDepthMod(frame, facingRot) : 0;
        }

        public static float getBodyPartRotOffset(int actorTypeIDnum, string part, ref Dictionary<string, BodyPart> bodyParts)
        {
            int frame; float facingRot;
            BodyPartConnection c = getBodyPartConnection(actorTypeIDnum, part, bodyParts, out frame, out facingRot);
            return c != null ? c.getRotOffset(frame, facingRot) : 0;
        }

        public static float getBodyPartFacingRotOffset(int actorTypeIDnum, string part, ref Dictionary<string, BodyPart> bodyParts)
        {
            int frame; float facingRot;
            BodyPartConnection c = getBodyPartConnection(actorTypeIDnum, part, bodyParts, out frame, out facingRot);
            return c != null ? c.getFacingRotOffset(frame, facingRot) : 0;
        }
    }
}
