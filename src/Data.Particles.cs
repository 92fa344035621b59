/*
 * Builds a string-keyed table of effect templates and stores it in the static particles field of
 * Data. loadParticles replaces that field with a new dictionary. It then adds each template with
 * one long positional drawOrderFX constructor call and, where needed, adjusts fields such as
 * light, loop, ignoreDarkness, rotation or scale motion on the entry it has just added. Keys must
 * be unique, because Dictionary.Add throws on a duplicate. Each follow-up assignment must name a
 * key that is already added, or the indexer throws. A few entries read Game1's tile rectangle,
 * tile center and tile size at load time, so those must hold their final values before this method
 * runs.
 */
using System.Collections.Generic; 
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Audio; 
using Microsoft.Xna.Framework.Content; 
using Microsoft.Xna.Framework.Graphics; 
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Media;

namespace Tactics
{
	public partial class Data
	{
        /// <summary>
        /// Takes no input and returns nothing; its only effect is to replace the static particles
        /// table. Because it builds a fresh dictionary, calling it a second time discards every
        /// earlier entry and any field changes made to them. Objects fetched from the old table
        /// before the call are separate from the new entries and are not updated.
        /// </summary>
        public static void loadParticles()
        {
            // Assigning a new Dictionary instead of clearing the old one means no Add below can
            // collide with an entry from an earlier call; a collision can only come from two Add
            // calls in this method using the same key. The default string comparer is ordinal and
            // case-sensitive, so "pixelR" and "pixelr" would be different keys.
            particles = new Dictionary<string, drawOrderFX>();

            #region PIXEL/LINE
            //***********************************
            // Pixel/line
            //***********************************
            particles.Add("pixel", new drawOrderFX("pixel", "pixel", Vector2.Zero, new Rectangle(0, 0, 1, 1 ), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
            // Fields set after construction reach the entry through the indexer, so the key must
            // match the Add above exactly; a typo throws KeyNotFoundException during loading and
            // does not silently create a new entry.
            particles["pixel"].ignoreDarkness = true;

            // pixel2 repeats pixel's arguments except the last int pair, which is 0, 0 instead of
            // -30, -10, and it leaves ignoreDarkness at whatever the constructor gives it.
            particles.Add("pixel2", new drawOrderFX("pixel2", "pixel", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            // Same numbers as pixel, including -30, -10, but a different second string and no
            // ignoreDarkness override, unlike pixelBlack_static further down, which sets it.
            particles.Add("pixelBlack", new drawOrderFX("pixelBlack", "pixelBlack", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
			// A 6x6 source with origin (3,3) puts the origin at the exact middle, so any rotation
			// or scaling pivots around the center of the image rather than a corner.
			particles.Add("circle", new drawOrderFX("circle", "fx_circle", Vector2.Zero, new Rectangle(0, 0, 6, 6), Color.White, 0, new Vector2(3, 3), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			// Same constructor arguments as circle; the only difference is the flag set on the
			// next line. pop_ignoreDarkness and glint_ignoreDarkness follow the same pattern.
			particles.Add("circle_ignoreDarkness", new drawOrderFX("circle_ignoreDarkness", "fx_circle", Vector2.Zero, new Rectangle(0, 0, 6, 6), Color.White, 0, new Vector2(3, 3), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles["circle_ignoreDarkness"].ignoreDarkness = true;
            // A 4x1 source anchored at (0,0) extends four pixels to the right of the draw position
            // instead of being centered on it.
            particles.Add("pixel_offset", new drawOrderFX("pixel_offset", "fx_pixel_offset", Vector2.Zero, new Rectangle(0, 0, 4, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            // Scale is the int literal 1 here where most neighbors pass 1f; other calls pass 1.5f
            // and 6f in the same slot, so the parameter is a floating type and the int converts
            // implicitly to the same value.
            particles.Add("pixelR", new drawOrderFX("pixelR", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
            // A 100x100 source with origin (50,50) is placed by its center point.
            particles.Add("pixelManyR", new drawOrderFX("pixelManyR", "fx_pixelManyR", Vector2.Zero, new Rectangle(0, 0, 100, 100), Color.White, 0, new Vector2(50, 50), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            // The numbers match pixelR exactly; only the name and second string differ.
            particles.Add("pixelR128", new drawOrderFX("pixelR128", "pixelR128", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
			// Starts from pixelR's numbers, then gets a brand-new Light on the next line that
			// replaces whatever light the constructor attached. The two light-related lines after
			// it must stay below that assignment, because anything set on the old light object is
			// lost once it is replaced.
			particles.Add("pixelRBright", new drawOrderFX("pixelRBright", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
            // The same three-argument Light form, a Color followed by two numbers, is used for the
            // other pixelR light entries below, with only these values changing.
            particles["pixelRBright"].light = new Light(Color.Red, 0.4f, 0.05f);
            particles["pixelRBright"].scaleLightSizeWithScale = true;
            // lightmask is the light texture most lit entries pick; pixelRConeLight and tallLight
            // are among the few that choose a different string.
            particles["pixelRBright"].light.texture = "lightmask";
			// The sprite arguments match pixelRBright; the Light on the next line uses 0.5f and
			// 0.2f where pixelRBright uses 0.4f and 0.05f.
			particles.Add("pixelRBrighter", new drawOrderFX("pixelRBright", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
            particles["pixelRBrighter"].light = new Light(Color.Red, 0.5f, 0.2f);
            particles["pixelRBrighter"].scaleLightSizeWithScale = true;
            particles["pixelRBrighter"].light.texture = "lightmask";
			// Mirrors pixelRBright exactly except that its Light uses Color.White instead of
			// Color.Red.
			particles.Add("pixelRBrightWhite", new drawOrderFX("pixelRBrightWhite", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, -30, -10, 0f));
            particles["pixelRBrightWhite"].light = new Light(Color.White, 0.4f, 0.05f);
            particles["pixelRBrightWhite"].scaleLightSizeWithScale = true;
            particles["pixelRBrightWhite"].light.texture = "lightmask";
			// Differs from the other pixelR entries in its last four values, 25, -60, 0, 0f, where
			// pixelR passes 0f, -30, -10, 0f. Its light texture below is lightmaskCone instead of
			// lightmask.
			particles.Add("pixelRConeLight", new drawOrderFX("pixelRConeLight", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 25, -60, 0, 0f));
            particles["pixelRConeLight"].light = new Light(Color.White, 0.1f, 0.1f);
            // The texture is set after the new Light so it is not thrown away; the
            // scaleLightSizeWithScale line that follows is independent of light and could go in
            // either order.
            particles["pixelRConeLight"].light.texture = "lightmaskCone";
            particles["pixelRConeLight"].scaleLightSizeWithScale = true;
			// Same as pixelR apart from the trailing int pair, 0, 0 instead of -30, -10, and the
			// dimmer white Light assigned below.
			particles.Add("pixelRDim", new drawOrderFX("pixelRDim", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles["pixelRDim"].light = new Light(Color.White, 0.2f, 0.01f);
            particles["pixelRDim"].scaleLightSizeWithScale = true;
            particles["pixelRDim"].light.texture = "lightmask";
			// Differs from pixelR only in the fourth number after the two Vector2 values: 0.3f
			// instead of 1f. It gets no light.
			particles.Add("pixelRFast", new drawOrderFX("pixelRFast", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 0.3f, 0f, 0f, 0f, -30, -10, 0f));
			particles.Add("pixelRVeryDim", new drawOrderFX("pixelRVeryDim", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            // The four-float Color constructor scales each 0..1 channel to a byte, so 0.4f becomes
            // about 102 of 255 for red, green, blue and alpha alike.
            particles["pixelRVeryDim"].light = new Light(new Color(0.4f,0.4f,0.4f,0.4f), 0.1f, 0.02f);
            particles["pixelRVeryDim"].scaleLightSizeWithScale = true;
            // Unlike the other pixelR light entries, this one also sets ignoreDarkness, and it
            // sets no light texture.
            particles["pixelRVeryDim"].ignoreDarkness = true;
			// In the run of numbers after the Vector2 pair, the first is 1 and the third is 0
			// throughout this method. The second and fourth vary from entry to entry; here they
			// are 0.05f and 0.2f.
			particles.Add("pixelMovingInward", new drawOrderFX("pixelMovingInward", "fx_pixelMovingInward", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			// loop is switched off after construction; entries that never touch it keep whatever
			// drawOrderFX assigns by default, and laser_loop is the only entry that sets it to
			// true explicitly.
			particles["pixelMovingInward"].loop = false;
			// Same numbers as pixelMovingInward; only the second string differs.
			particles.Add("pixelMovingInwardR", new drawOrderFX("pixelMovingInwardR", "fx_pixelMovingInwardR", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pixelMovingInwardR"].loop = false;
			// Every argument, including the second string, matches pixelMovingInwardR; only the
			// key differs. The two are still separate objects, so changing one at run time does
			// not affect the other.
			particles.Add("pixelMovingInwardR_st", new drawOrderFX("pixelMovingInwardR_st", "fx_pixelMovingInwardR", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pixelMovingInwardR_st"].loop = false;
			// A 16x16 source with origin (8,8) doubles the 8x8 sibling in both size and origin.
			// Unlike that sibling, it keeps the default loop and passes -30, -10 as its trailing
			// ints.
			particles.Add("pixelMovingInward_big", new drawOrderFX("pixelMovingInward_big", "fx_pixelMovingInward_big", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, -30, -10, 0f));
			// Reuses fx_pixelMovingInward but with 0.45f for both the second and fourth numbers
			// and 0, -10 as the trailing ints. It does not set loop to false, unlike
			// pixelMovingInward.
			particles.Add("pixelSuspendedNear", new drawOrderFX("pixelSuspendedNear", "fx_pixelMovingInward", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.45f, 0f, 0.45f, 0f, 0f, 0f, 0, -10, 0f));
			// The _static variants pass 0, 0 in the trailing int pair where pixelR, pixel and
			// pixelBlack pass -30, -10; all their other arguments match their counterparts.
			particles.Add("pixelR_static", new drawOrderFX("pixelR_static", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("pixel_static", new drawOrderFX("pixel_static", "pixel", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("pixelBlack_static", new drawOrderFX("pixelBlack_static", "pixelBlack", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            // Only the black static variant gets ignoreDarkness; pixel_static and pixelR_static
            // are left at the default.
            particles["pixelBlack_static"].ignoreDarkness = true;
            // Passing null for the source rectangle requires that parameter to be nullable; in
            // SpriteBatch.Draw a null source means the whole texture is used. The second number
            // after the Vector2 pair is 1f, and the trailing ints are 0, -999.
            particles.Add("line", new drawOrderFX("line", "line", Vector2.Zero, null, Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 1f, 0f, 0.5f, 0f, 0f, 0f, 0, -999, 0f));
            // Same second string as line but scale 1.5f, a fourth number of 1.4f instead of 0.5f,
            // and trailing ints 0, -141.
            particles.Add("wideLine", new drawOrderFX("wideLine", "line", Vector2.Zero, null, Color.White, 0f, new Vector2(0, 0), 1.5f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 1f, 0f, 1.4f, 0f, 0f, 0f, 0, -141, 0f));
            // Same as wideLine apart from scale 6f and trailing ints 0, -220.
            particles.Add("hugeLine", new drawOrderFX("hugeLine", "line", Vector2.Zero, null, Color.White, 0f, new Vector2(0, 0), 6f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 1f, 0f, 1.4f, 0f, 0f, 0f, 0, -220, 0f));
			// Origin (1,30) on a 2x30 source is the bottom-center, so the image extends upward
			// from its anchor before any rotation. Scale 4f and the last four values 400, -8000,
			// 0, 0f set it apart from thinTallVertLine.
			particles.Add("thinTallVertLineBlast", new drawOrderFX("thinTallVertLineBlast", "fx_thinTallVertLine", Vector2.Zero, new Rectangle(0, 0, 2, 30), Color.White, 0, new Vector2(1, 30), 4f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.5f, 0f, 0.5f, 0f, 0f, 400, -8000, 0, 0f));
            // Same constructor arguments as thinTallVertLineBlast; the key and the ignoreDarkness
            // flag on the next line tell the two apart.
            particles.Add("thinTallVertLineBlast_ignoreDark", new drawOrderFX("thinTallVertLineBlast", "fx_thinTallVertLine", Vector2.Zero, new Rectangle(0, 0, 2, 30), Color.White, 0, new Vector2(1, 30), 4f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.5f, 0f, 0.5f, 0f, 0f, 400, -8000, 0, 0f));
			particles["thinTallVertLineBlast_ignoreDark"].ignoreDarkness = true;
			// The same 2x30 source and bottom-center origin as the blast version, but at scale 1f,
			// with 0.4f for the second and fourth numbers and zeros in the last four values.
			particles.Add("thinTallVertLine", new drawOrderFX("thinTallVertLine", "fx_thinTallVertLine", Vector2.Zero, new Rectangle(0, 0, 2, 30), Color.White, 0, new Vector2(1, 30), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.4f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            // A 2x800 source with origin (1,400) is anchored at its middle, so at scale 1 it
            // reaches 400 pixels above and below the draw position, unlike the bottom-anchored
            // 2x30 lines.
            particles.Add("thinSuperTallVertLine_ignoreDark", new drawOrderFX("thinSuperTallVertLine_ignoreDark", "fx_thinSuperTallVertLine", Vector2.Zero, new Rectangle(0, 0, 2, 800), Color.White, 0, new Vector2(1, 400), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.4f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["thinSuperTallVertLine_ignoreDark"].ignoreDarkness = true;
			// Same arguments as the ignoreDark twin above; only the flag differs.
			particles.Add("thinSuperTallVertLine", new drawOrderFX("thinSuperTallVertLine", "fx_thinSuperTallVertLine", Vector2.Zero, new Rectangle(0, 0, 2, 800), Color.White, 0, new Vector2(1, 400), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.4f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            // A 1x3 source with origin (0,1) is anchored on its middle row. The last four values
            // are -2, -5, 0, 0f.
            particles.Add("thinVertLine", new drawOrderFX("thinVertLine", "fx_thinVertLine", Vector2.Zero, new Rectangle(0, 0, 1, 3), Color.White, 0, new Vector2(0, 1), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.2f, 0f, 0.2f, 0f, 0f, -2, -5, 0, 0f));
            #endregion

			// A 10x10 source with origin (5,5) is centered. ping_square on the next line differs
			// only in its strings.
			particles.Add("ping", new drawOrderFX("ping", "fx_ping", Vector2.Zero, new Rectangle(0, 0, 10, 10), Color.White, 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("ping_square", new drawOrderFX("ping_square", "fx_ping_square", Vector2.Zero, new Rectangle(0, 0, 10, 10), Color.White, 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// The same numbers as ping on a 16x16 source, with origin (8,8) keeping it centered.
			particles.Add("largePing", new drawOrderFX("largePing", "fx_largePing", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0.5f, 0.5f) on a 1x1 source is the pixel's exact center, and scale is the
			// int 2. Its light is configured field by field below instead of through new Light.
			particles.Add("brightOrb", new drawOrderFX("pixel", "pixel", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0.5f, 0.5f), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1.5f, 0f, 0f, 0f, -20, -6, 0f));
            particles["brightOrb"].ignoreDarkness = true;
            // These four assignments use light without creating one, so they depend on the
            // constructor leaving light non-null; if it were null, the first of them would throw
            // NullReferenceException during loading.
            particles["brightOrb"].light.texture = "lightmask";
            particles["brightOrb"].light.color = Color.White;
            particles["brightOrb"].light.size = 0.6f;
            particles["brightOrb"].light.flicker = 0;
            // A 16x16 centered source that plays once, because loop is turned off on the next
            // line. Its trailing ints are 0, -5.
            particles.Add("circle_form", new drawOrderFX("circle_form", "fx_circleForming", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.4f, 0f, 0f, 0f, 0, -5, 0f));
			particles["circle_form"].loop = false;

			// Origin (16,16) on a 16x16 source is the bottom-right corner, not the center.
			// Combined with scale 0.5f, the image sits up and to the left of the draw position at
			// half size.
			particles.Add("square16_shine", new drawOrderFX("square16_shine", "fx_square16_shine", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(16, 16), 0.5f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.45f, 0f, 0f, 0f, 0, 0, 0f));
			// Same bottom-right origin as square16_shine but at full scale; the _thick variant
			// below repeats these numbers with a different second string.
			particles.Add("square16_ping", new drawOrderFX("square16_ping", "fx_square16_ping", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(16, 16), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.33f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("square16_ping_thick", new drawOrderFX("square16_ping_thick", "fx_square16_ping_thick", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(16, 16), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.33f, 0f, 0f, 0f, 0, 0, 0f));
			// A 32x32 source with a centered origin (16,16). Its second and fourth numbers are
			// 0.03f and 0.21f.
			particles.Add("egg_fade", new drawOrderFX("egg_fade", "fx_egg_fade", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.21f, 0f, 0f, 0f, 0, 0, 0f));

			// A 12x12 centered source with 0.055f and 0.495f as its second and fourth numbers.
			particles.Add("spinRing", new drawOrderFX("spinRing", "fx_spinRing", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(6, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.055f, 0f, 0.495f, 0f, 0f, 0f, 0, 0, 0f));
			// A 54x54 source with a centered origin (27,27); the second and fourth numbers are
			// both 0.15f.
			particles.Add("fx_heart", new drawOrderFX("fx_heart", "fx_heart", Vector2.Zero, new Rectangle(0, 0, 54, 54), Color.White, 0, new Vector2(27, 27), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.15f, 0f, 0.15f, 0f, 0f, 0f, 0, 0, 0f));
			// A 16x16 centered source with 0.35f for both the second and fourth numbers.
			particles.Add("boulder", new drawOrderFX("boulder", "fx_boulder", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.35f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			// A 200x8 source with origin (100,4) is centered on both axes, so the strip spreads
			// 100 pixels to each side of the draw position at scale 1.
			particles.Add("wideThinFlash", new drawOrderFX("wideThinFlash", "fx_wideThinFlash", Vector2.Zero, new Rectangle(0, 0, 200, 8), Color.White, 0, new Vector2(100, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("smog", new drawOrderFX("smog", "fx_smog", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            // pR is given the string "pPurple" here. sandSplash and the water splash entries below
            // give the same field other strings.
            particles["smog"].pR = "pPurple";

            // A 2x2 source with origin (1,1), the shared corner of its four pixels.
            particles.Add("dust_tiny", new drawOrderFX("dust_tiny", "fx_dust_tiny", Vector2.Zero, new Rectangle(0, 0, 2, 2), Color.White, 0, new Vector2(1, 1), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// new Color(1f, 1f, 1f, 1f) produces the same value as Color.White, with every channel
			// at 255, so this matches the Color.White entries in color.
			particles.Add("dustCircle", new drawOrderFX("dustCircle", "fx_dustCircle", Vector2.Zero, new Rectangle(0, 0, 20, 20), new Color(1f, 1f, 1f, 1f), 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 0.32f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("splot", new drawOrderFX("splot", "fx_splot", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (16,4) on a 32x5 source is centered horizontally and sits at the top of the
			// last pixel row.
			particles.Add("dust_impact", new drawOrderFX("dust_impact", "fx_dust_impact", Vector2.Zero, new Rectangle(0, 0, 32, 5), Color.White, 0, new Vector2(16, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.045f, 0f, 0.36f, 0f, 0f, 0f, 0, 0, 0f));
			// Same numbers as dust_impact; only the second string differs.
			particles.Add("dust_impact_small", new drawOrderFX("dust_impact_small", "fx_dust_impact_small", Vector2.Zero, new Rectangle(0, 0, 32, 5), Color.White, 0, new Vector2(16, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.045f, 0f, 0.36f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0,16) on a 16x16 source is the bottom-left corner. The last argument is
			// written as the int 0, which converts to the same value as 0f.
			particles.Add("sidedust", new drawOrderFX("sidedust", "fx_sidedust", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 16), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 0.56f, 0f, 0f, 0f, 0, 0, 0));
			// Same as sidedust except for SpriteEffects.FlipHorizontally. The origin stays (0,16);
			// it is not mirrored to (16,16).
			particles.Add("sidedust_flip", new drawOrderFX("sidedust_flip", "fx_sidedust", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 16), 1f, SpriteEffects.FlipHorizontally, 0, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 0.56f, 0f, 0f, 0f, 0, 0, 0));
			// The origin's y value is computed from Game1.tileSize when this line runs. For
			// example, a tileSize of 16 would give 85 - 16 = 69. Vector2 is a value type, so
			// changing tileSize afterward does not update this entry.
			particles.Add("tallExplosion", new drawOrderFX("tallExplosion", "fx_explode_tall", Vector2.Zero, new Rectangle(0, 0, 77, 77), Color.White, 0, new Vector2(38, 85 - Game1.tileSize), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
            // Only color and flicker are set on the existing light; its size and texture stay at
            // whatever the constructor provided.
            particles["tallExplosion"].light.color = Color.White;
            particles["tallExplosion"].light.flicker = 0.1f;
			// fx_splash is shared with waterSplash; the two differ only in their key and in the pR
			// string set after each.
			particles.Add("sandSplash", new drawOrderFX("sandSplash", "fx_splash", Vector2.Zero, new Rectangle(0, 0, 77, 77), Color.White, 0, new Vector2(38, 70), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
            particles["sandSplash"].pR = "zoneDirt";
			particles.Add("waterSplash", new drawOrderFX("waterSplash", "fx_splash", Vector2.Zero, new Rectangle(0, 0, 77, 77), Color.White, 0, new Vector2(38, 70), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
            particles["waterSplash"].pR = "zoneWater";
			// A 39x39 source anchored at (17,37), near the bottom and slightly left of center. The
			// flat variant below uses the same source and origin.
			particles.Add("waterSplash_small", new drawOrderFX("waterSplash_small", "fx_splash_small", Vector2.Zero, new Rectangle(0, 0, 39, 39), Color.White, 0, new Vector2(17, 37), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
            particles["waterSplash_small"].pR = "zoneWater";
			// Same source and origin as waterSplash_small, but with a different second string and
			// a fourth number of 0.3f instead of 0.8f.
			particles.Add("waterSplash_flat", new drawOrderFX("waterSplash_flat", "fx_splash_flat", Vector2.Zero, new Rectangle(0, 0, 39, 39), Color.White, 0, new Vector2(17, 37), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles["waterSplash_flat"].pR = "zoneWater";
			// The color has alpha 0f where most entries pass Color.White. The last three values,
			// 0, 550, -650f, are shared with medExplosion and whiteExplosion.
			particles.Add("implosion", new drawOrderFX("implosion", "fx_implode", Vector2.Zero, new Rectangle(0, 0, 48, 48), new Color(1f, 1f, 1f, 0f), 0, new Vector2(24, 24), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 1.44f, 0f, 0f, 0f, 0, 550, -650f));
            particles["implosion"].light.color = Color.White;
            // Setting A on light.color compiles only because color is a field on the light object;
            // assigning through a struct-typed property would be a compile error. 122 of 255 gives
            // an alpha of about 0.48. This line must follow the Color.White assignment above,
            // which sets alpha back to 255.
            particles["implosion"].light.color.A = 122;
            particles["implosion"].light.size = 0.2f;
            particles["implosion"].light.flicker = 0.05f;
			// With an odd 49-pixel width, origin 24 is half a pixel left of and above the true
			// center at 24.5.
			particles.Add("medExplosion", new drawOrderFX("medExplosion", "fx_explode_med", Vector2.Zero, new Rectangle(0, 0, 49, 49), new Color(1f, 1f, 1f, 0f), 0, new Vector2(24, 24), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.48f, 0f, 0f, 0f, 0, 550, -650f));
            particles["medExplosion"].light.color = Color.White;
            particles["medExplosion"].light.flicker = 0.2f;
			// A 31x31 source with origin (15,15) is likewise half a pixel off the 15.5 center. The
			// trailing values are zeros, unlike medExplosion's 550, -650f.
			particles.Add("smallExplosion", new drawOrderFX("smallExplosion", "fx_explode_small", Vector2.Zero, new Rectangle(0, 0, 31, 31), new Color(1f, 1f, 1f, 0f), 0, new Vector2(15, 15), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
            particles["smallExplosion"].light.color = Color.White;
            particles["smallExplosion"].light.size = 0.3f;
            particles["smallExplosion"].light.flicker = 0.2f;
			// A 4x4 source centered at (2,2). Its light values below are the smallest among the
			// explosion entries.
			particles.Add("explode_tiny", new drawOrderFX("explode_tiny", "fx_explode_tiny", Vector2.Zero, new Rectangle(0, 0, 4, 4), new Color(1f, 1f, 1f, 1f), 0, new Vector2(2, 2), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["explode_tiny"].light.color = new Color(1,1,1,0.5f);
            particles["explode_tiny"].light.size = 0.06f;
            particles["explode_tiny"].light.flicker = 0.01f;
			// Same sprite numbers as explode_tiny; only the second string differs and the three
			// light values below are smaller.
			particles.Add("explode_tiny_smoke", new drawOrderFX("explode_tiny_smoke", "fx_explode_tiny_smoke", Vector2.Zero, new Rectangle(0, 0, 4, 4), new Color(1f, 1f, 1f, 1f), 0, new Vector2(2, 2), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["explode_tiny_smoke"].light.color = new Color(1,1,1,0.2f);
            particles["explode_tiny_smoke"].light.size = 0.045f;
            particles["explode_tiny_smoke"].light.flicker = 0.008f;
			// A 16x16 centered source with alpha 0 in its color and 0.07f and 0.63f as its second
			// and fourth numbers.
			particles.Add("cloud_explosion", new drawOrderFX("cloud_explosion", "fx_cloud_explosion", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 0f), 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.63f, 0f, 0f, 0f, 0, 0, 0f));
            particles["cloud_explosion"].light.color = Color.White;
            particles["cloud_explosion"].light.size = 0.1f;
            particles["cloud_explosion"].light.flicker = 0.05f;
			// Same source size and light color as cloud_explosion, but with a fourth number of
			// 1.05f and a larger, faster-flickering light.
			particles.Add("shine_explosion", new drawOrderFX("shine_explosion", "fx_shine_explosion", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 0f), 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 1.05f, 0f, 0f, 0f, 0, 0, 0f));
            particles["shine_explosion"].light.color = Color.White;
            particles["shine_explosion"].light.size = 0.3f;
            particles["shine_explosion"].light.flicker = 0.2f;
			// Doubles the source to 32x32 with origin (16,16) and uses 1.26f as the fourth number.
			particles.Add("shine_bigExplosion", new drawOrderFX("shine_bigExplosion", "fx_shine_bigExplosion", Vector2.Zero, new Rectangle(0, 0, 32, 32), new Color(1f, 1f, 1f, 0f), 0, new Vector2(16, 16), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 1.26f, 0f, 0f, 0f, 0, 0, 0f));
            particles["shine_bigExplosion"].light.color = Color.White;
            particles["shine_bigExplosion"].light.size = 0.4f;
            particles["shine_bigExplosion"].light.flicker = 0.2f;
			// Origin (25,27) on a 50x50 source is horizontally centered and two pixels below the
			// vertical middle.
			particles.Add("flamethrower", new drawOrderFX("flamethrower", "fx_flamethrower", Vector2.Zero, new Rectangle(0, 0, 50, 50), new Color(1f, 1f, 1f, 0f), 0, new Vector2(25, 27), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.45f, 0f, 0f, 0f, 0, 0, 0f));
            particles["flamethrower"].light.color = Color.White;
            particles["flamethrower"].light.size = 0.3f;
            particles["flamethrower"].light.flicker = 0.2f;
			// A 90x90 source centered at (45,45). Its alpha is 0 and its trailing values are 0,
			// 550, -650f, like implosion and medExplosion.
			particles.Add("whiteExplosion", new drawOrderFX("whiteExplosion", "fx_explode_white", Vector2.Zero, new Rectangle(0, 0, 90, 90), new Color(1f, 1f, 1f, 0f), 0, new Vector2(45, 45), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 550, -650f));
            particles["whiteExplosion"].light.color = Color.White;
            particles["whiteExplosion"].light.flicker = 0.2f;
            // Not a plain copy of whiteExplosion plus a flag: its color has alpha 1f instead of
            // 0f, and its last three values are 0, 0, 0f instead of 0, 550, -650f.
            particles.Add("whiteExplosion_ignoreDarkness", new drawOrderFX("whiteExplosion_ignoreDarkness", "fx_explode_white", Vector2.Zero, new Rectangle(0, 0, 90, 90), new Color(1f, 1f, 1f, 1f), 0, new Vector2(45, 45), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
            particles["whiteExplosion_ignoreDarkness"].light.color = Color.White;
            particles["whiteExplosion_ignoreDarkness"].light.flicker = 0.2f;
			particles["whiteExplosion_ignoreDarkness"].ignoreDarkness = true;
			// A 32x32 centered source whose scale is passed as the int 1; only light color and
			// flicker are changed afterward.
			particles.Add("explosionHoriz", new drawOrderFX("explosionHoriz", "fx_explosionHoriz", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.48f, 0f, 0f, 0f, 0, 0, 0f));
            particles["explosionHoriz"].light.color = Color.White;
            particles["explosionHoriz"].light.flicker = 0.2f;
			// Origin (3,32) on a 32x32 source sits at the bottom edge, three pixels in from the
			// left, and the scale is the int 2.
			particles.Add("fireSlash", new drawOrderFX("fireSlash", "fx_fireSlash", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(3, 32), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["fireSlash"].loop = false;
			// Origin (4,9) on a 20x20 source is well left of center and one pixel above the
			// vertical middle.
			particles.Add("fireball_form", new drawOrderFX("fireball_form", "fx_fireball_form", Vector2.Zero, new Rectangle(0, 0, 20, 20), new Color(1f, 1f, 1f, 1f), 0, new Vector2(4, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.42f, 0f, 0f, 0f, 0, 0, 0f));
            particles["fireball_form"].light.color = Color.White;
            particles["fireball_form"].light.size = 0.15f;
            particles["fireball_form"].light.flicker = 0.2f;
			// An 18x18 source centered at (9,9) that plays once; its light gets no texture, unlike
			// fireburst below.
			particles.Add("burn", new drawOrderFX("burn", "fx_burn", Vector2.Zero, new Rectangle(0, 0, 18, 18), new Color(1f, 1f, 1f, 1f), 0, new Vector2(9, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.25f, 0f, 0f, 0f, 0, 0, 0f));
            particles["burn"].light.color = Color.White;
            particles["burn"].light.size = 0.2f;
            particles["burn"].light.flicker = 0.2f;
			particles["burn"].loop = false;
			// Same light color, size and flicker as burn, but the light texture is set and loop is
			// left at the default.
			particles.Add("fireburst", new drawOrderFX("fireburst", "fx_fireburst", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 1f), 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.055f, 0f, 0.33f, 0f, 0f, 0f, 0, 0, 0f));
            particles["fireburst"].light.color = Color.White;
            particles["fireburst"].light.size = 0.2f;
            particles["fireburst"].light.flicker = 0.2f;
            particles["fireburst"].light.texture = "lightmask";
			// energyShotWhite below repeats every sprite argument; only light.color differs, Red
			// here and White there.
			particles.Add("energyShot", new drawOrderFX("energyShot", "fx_energyShot", Vector2.Zero, new Rectangle(0, 0, 10, 10), new Color(1f, 1f, 1f, 1f), 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["energyShot"].light.color = Color.Red;
            particles["energyShot"].light.size = 0.2f;
            particles["energyShot"].light.flicker = 0.2f;
            particles["energyShot"].light.texture = "lightmask";
			particles.Add("energyShotWhite", new drawOrderFX("energyShotWhite", "fx_energyShot", Vector2.Zero, new Rectangle(0, 0, 10, 10), new Color(1f, 1f, 1f, 1f), 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["energyShotWhite"].light.color = Color.White;
            particles["energyShotWhite"].light.size = 0.2f;
            particles["energyShotWhite"].light.flicker = 0.2f;
            particles["energyShotWhite"].light.texture = "lightmask";
			// Same numbers and light as energyShotWhite; only the second string differs.
			particles.Add("bubbleShotWhite", new drawOrderFX("bubbleShotWhite", "fx_bubbleShot", Vector2.Zero, new Rectangle(0, 0, 10, 10), new Color(1f, 1f, 1f, 1f), 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["bubbleShotWhite"].light.color = Color.White;
            particles["bubbleShotWhite"].light.size = 0.2f;
            particles["bubbleShotWhite"].light.flicker = 0.2f;
            particles["bubbleShotWhite"].light.texture = "lightmask";
			// Reuses the fx_dustCircle string from dustCircle but with 0.1f and 0.4f instead of
			// 0.08f and 0.32f, plus a red light.
			particles.Add("redCircle", new drawOrderFX("redCircle", "fx_dustCircle", Vector2.Zero, new Rectangle(0, 0, 20, 20), new Color(1f, 1f, 1f, 1f), 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["redCircle"].light.color = Color.Red;
            particles["redCircle"].light.size = 0.2f;
            particles["redCircle"].light.flicker = 0.2f;
            particles["redCircle"].light.texture = "lightmask";
			// Origin (24,47) on a 48x48 source is the bottom-center, on the last pixel row.
			particles.Add("eruptFire", new drawOrderFX("eruptFire", "fx_eruptFire", Vector2.Zero, new Rectangle(0, 0, 48, 48), new Color(1f, 1f, 1f, 0f), 0, new Vector2(24, 47), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
            particles["eruptFire"].light.color = Color.White;
            particles["eruptFire"].light.size = 0.3f;
            particles["eruptFire"].light.flicker = 0.2f;
            particles["eruptFire"].light.texture = "lightmask";
			// Origin 29 on a 57-pixel source is half a pixel right of and below the 28.5 center.
			particles.Add("circleExplosion_fancy", new drawOrderFX("circleExplosion_fancy", "fx_circleExplosion_fancy", Vector2.Zero, new Rectangle(0, 0, 57, 57), new Color(1f, 1f, 1f, 0f), 0, new Vector2(29, 29), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
            particles["circleExplosion_fancy"].light.color = Color.White;
            particles["circleExplosion_fancy"].light.size = 0.4f;
            particles["circleExplosion_fancy"].light.flicker = 0.2f;
            particles["circleExplosion_fancy"].light.texture = "lightmask";
			// Origin 45 on an 89-pixel source is again half a pixel past the 44.5 center. The
			// numbers otherwise match circleExplosion_fancy.
			particles.Add("circleExplosion_fancy_big", new drawOrderFX("circleExplosion_fancy_big", "fx_circleExplosion_fancy_big", Vector2.Zero, new Rectangle(0, 0, 89, 89), new Color(1f, 1f, 1f, 0f), 0, new Vector2(45, 45), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
            particles["circleExplosion_fancy_big"].light.color = Color.White;
            particles["circleExplosion_fancy_big"].light.size = 0.4f;
            particles["circleExplosion_fancy_big"].light.flicker = 0.2f;
            particles["circleExplosion_fancy_big"].light.texture = "lightmask";
			// Same source and origin as circleExplosion_fancy_big, but with 0.03f and 2f as the
			// second and fourth numbers and a flicker of 0.1f.
			particles.Add("circleExplosion_fancy_big_orb", new drawOrderFX("circleExplosion_fancy_big_orb", "fx_circleExplosion_fancy_big_orb", Vector2.Zero, new Rectangle(0, 0, 89, 89), new Color(1f, 1f, 1f, 0f), 0, new Vector2(45, 45), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
            particles["circleExplosion_fancy_big_orb"].light.color = Color.White;
            particles["circleExplosion_fancy_big_orb"].light.size = 0.4f;
            particles["circleExplosion_fancy_big_orb"].light.flicker = 0.1f;
            particles["circleExplosion_fancy_big_orb"].light.texture = "lightmask";
			// Origin (48,0) on a 96x96 source is the top-center, so before any rotation the image
			// hangs below its anchor. The scale is the int 2.
			particles.Add("laser_start", new drawOrderFX("laser_start", "fx_laser_start", Vector2.Zero, new Rectangle(0, 0, 96, 96), Color.White, 0, new Vector2(48, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
            particles["laser_start"].light.color = Color.White;
			// The loop, flicker, ignoreDarkness and texture assignments touch independent fields,
			// so their order here does not matter.
			particles["laser_start"].loop = false;
            particles["laser_start"].light.flicker = 0.2f;
			particles["laser_start"].ignoreDarkness = true;
            particles["laser_start"].light.texture = "lightmask";
			// Same source, origin and scale as laser_start, with 0.03f and 2f as its second and
			// fourth numbers.
			particles.Add("laser_loop", new drawOrderFX("laser_loop", "fx_laser_loop", Vector2.Zero, new Rectangle(0, 0, 96, 96), Color.White, 0, new Vector2(48, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
            particles["laser_loop"].light.color = Color.White;
			// loop is set to true explicitly; this is the only entry in the method that does so.
			particles["laser_loop"].loop = true;
            particles["laser_loop"].light.size = 1f;
            particles["laser_loop"].light.flicker = 1f;
			particles["laser_loop"].ignoreDarkness = true;
            particles["laser_loop"].light.texture = "lightmask";
			// Same source, origin and scale as laser_start, with 0.05f and 0.35f, and a light size
			// of 0.6f instead of a flicker value.
			particles.Add("laser_end", new drawOrderFX("laser_end", "fx_laser_end", Vector2.Zero, new Rectangle(0, 0, 96, 96), Color.White, 0, new Vector2(48, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			particles["laser_end"].light.color = Color.White;
            particles["laser_end"].light.size = 0.6f;
			particles["laser_end"].loop = false;
			particles["laser_end"].ignoreDarkness = true;
            particles["laser_end"].light.texture = "lightmask";
			// Origin (0,48) is the left-middle of the 96x96 source, so the image extends to the
			// right of its anchor instead of below it.
			particles.Add("laser_angle", new drawOrderFX("laser_angle", "fx_laser_angle", Vector2.Zero, new Rectangle(0, 0, 96, 96), Color.White, 0, new Vector2(0, 48), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			particles["laser_angle"].light.color = Color.White;
			particles["laser_angle"].light.size = 0.6f;
			particles["laser_angle"].loop = false;
			particles["laser_angle"].ignoreDarkness = true;
			particles["laser_angle"].light.texture = "lightmask";
			// A 16x16 centered source with the common white lightmask light setup: size 0.3f and
			// flicker 0.2f.
			particles.Add("elecBlast", new drawOrderFX("elecBlast", "fx_elecBlast", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 1f), 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["elecBlast"].light.color = Color.White;
            particles["elecBlast"].light.size = 0.3f;
            particles["elecBlast"].light.flicker = 0.2f;
            particles["elecBlast"].light.texture = "lightmask";
			// elec_diag2 below is identical apart from its second string and a fourth number of
			// 0.3f instead of 0.45f.
			particles.Add("elec_diag1", new drawOrderFX("elec_diag1", "fx_elec_diag1", Vector2.Zero, new Rectangle(0, 0, 20, 20), new Color(1f, 1f, 1f, 1f), 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.45f, 0f, 0f, 0f, 0, 0, 0f));
            particles["elec_diag1"].light.color = Color.White;
            particles["elec_diag1"].light.size = 0.3f;
            particles["elec_diag1"].light.flicker = 0.2f;
            particles["elec_diag1"].light.texture = "lightmask";
			particles.Add("elec_diag2", new drawOrderFX("elec_diag2", "fx_elec_diag2", Vector2.Zero, new Rectangle(0, 0, 20, 20), new Color(1f, 1f, 1f, 1f), 0, new Vector2(10, 10), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles["elec_diag2"].light.color = Color.White;
            particles["elec_diag2"].light.size = 0.3f;
            particles["elec_diag2"].light.flicker = 0.2f;
            particles["elec_diag2"].light.texture = "lightmask";
			// Its light uses the "krypton" texture with palette "pBW". Every entry in this method
			// that uses krypton also sets a palette.
			particles.Add("zap", new drawOrderFX("zap", "fx_zap", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.24f, 0f, 0f, 0f, 0, 0, 0f));
            particles["zap"].light.color = Color.White;
            particles["zap"].light.size = 0.3f;
            particles["zap"].light.flicker = 0.1f;
            particles["zap"].light.texture = "krypton";
            particles["zap"].light.palette = "pBW";
			// A 10x10 centered source with the white lightmask light; its second number, 0.1f, is
			// twice that of the similar shot entries.
			particles.Add("spark", new drawOrderFX("spark", "fx_spark", Vector2.Zero, new Rectangle(0, 0, 10, 10), new Color(1f, 1f, 1f, 1f), 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
            particles["spark"].light.color = Color.White;
            particles["spark"].light.size = 0.2f;
            particles["spark"].light.flicker = 0.2f;
            particles["spark"].light.texture = "lightmask";
			// An 8x8 centered source with a smaller light than spark: size 0.15f and flicker 0.1f.
			particles.Add("horizSpark", new drawOrderFX("horizSpark", "fx_horizSpark", Vector2.Zero, new Rectangle(0, 0, 8, 8), new Color(1f, 1f, 1f, 1f), 0, new Vector2(4, 4), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.36f, 0f, 0f, 0f, 0, 0, 0f));
            particles["horizSpark"].light.color = Color.White;
            particles["horizSpark"].light.size = 0.15f;
            particles["horizSpark"].light.flicker = 0.1f;
            particles["horizSpark"].light.texture = "lightmask";
			particles.Add("sparkShot", new drawOrderFX("sparkShot", "fx_sparkShot", Vector2.Zero, new Rectangle(0, 0, 16, 16), new Color(1f, 1f, 1f, 1f), 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.16f, 0f, 0f, 0f, 0, 0, 0f));
            // The flag is set before the light fields, but because these assignments touch
            // separate fields, the order between them does not matter.
            particles["sparkShot"].rotateBasedOnVelocity = true;
            particles["sparkShot"].light.color = Color.White;
            particles["sparkShot"].light.size = 0.2f;
            particles["sparkShot"].light.flicker = 0.2f;
            particles["sparkShot"].light.texture = "lightmask";
			particles.Add("lightningbolt", new drawOrderFX("lightningbolt", "fx_lightningbolt", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.28f, 0f, 0f, 0f, 0, 0, 0f));
            // The three-float Color constructor leaves alpha at 255; 0.5f and 0.8f become about
            // 128 and 204 for the channels.
            particles["lightningbolt"].light = new Light(new Color(0.5f, 0.5f, 0.8f), 0.33f, 0.3f);
            particles["lightningbolt"].light.texture = "lightmask";
			// A 14x32 source with origin (7,28) is horizontally centered and four pixels above the
			// bottom.
			particles.Add("lightningbolt2", new drawOrderFX("lightningbolt2", "fx_lightningbolt2", Vector2.Zero, new Rectangle(0, 0, 14, 32), Color.White, 0, new Vector2(7, 28), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.42f, 0f, 0f, 0f, 0, 0, 0f));
            particles["lightningbolt2"].ignoreDarkness = true;
            particles["lightningbolt2"].light = new Light(new Color(0.5f, 0.5f, 0.8f), 0.33f, 0.3f);
            particles["lightningbolt2"].light.texture = "lightmask";
			// Origin (17,24) on a 32x32 source is off center, and scale is 2; thunderboltRot below
			// uses the same second string at scale 1.
			particles.Add("thunderbolt", new drawOrderFX("thunderbolt", "fx_thunderbolt", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(17, 24), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["thunderbolt"].light.color = Color.SkyBlue;
            particles["thunderbolt"].light.size = 0.4f;
            particles["thunderbolt"].light.flicker = 0.3f;
            particles["thunderbolt"].light.texture = "lightmask";
			particles.Add("thunderboltRot", new drawOrderFX("thunderboltRot", "fx_thunderbolt", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(17, 24), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
			// The rotation is overwritten after construction, replacing the 0 passed in the
			// constructor's rotation slot, so this entry starts at -90.
			particles["thunderboltRot"].rotation = -90;
			particles["thunderboltRot"].rotateBasedOnVelocity = true;
            particles["thunderboltRot"].light.color = Color.SkyBlue;
            particles["thunderboltRot"].light.size = 0.4f;
            particles["thunderboltRot"].light.flicker = 0.3f;
            particles["thunderboltRot"].light.texture = "lightmask";
			// A 32x96 source with origin (16,82), horizontally centered and 14 pixels above the
			// bottom. It has the largest light size among the thunderbolt entries.
			particles.Add("thunderbolt2", new drawOrderFX("thunderbolt2", "fx_thunderbolt2", Vector2.Zero, new Rectangle(0, 0, 32, 96), Color.White, 0, new Vector2(16, 82), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
            particles["thunderbolt2"].light.color = Color.SkyBlue;
            particles["thunderbolt2"].light.size = 0.8f;
            particles["thunderbolt2"].light.flicker = 0.3f;
            particles["thunderbolt2"].light.texture = "lightmask";
			// Origin (62,160) on a 90x170 source is right of center and ten pixels above the
			// bottom. This entry plays once and replaces its light with a new one.
			particles.Add("giantLightning", new drawOrderFX("giantLightning", "fx_giantLightning", Vector2.Zero, new Rectangle(0, 0, 90, 170), Color.White, 0, new Vector2(62, 160), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			particles["giantLightning"].ignoreDarkness = true;
			// The int arguments 1 and 1 convert implicitly to the Light constructor's numeric
			// parameters.
			particles["giantLightning"].light = new Light(new Color(0.5f, 0.5f, 0.8f), 1, 1);
			particles["giantLightning"].light.texture = "lightmask";
			particles["giantLightning"].loop = false;
			// A 23x115 source anchored at (11,8), near the top-center. The _long variant below
			// matches every number and differs only in its second string.
			particles.Add("stormCannonShoot", new drawOrderFX("stormCannonShoot", "fx_stormCannonShoot", Vector2.Zero, new Rectangle(0, 0, 23, 115), Color.White, 0, new Vector2(11, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.92f, 0f, 0f, 0f, 0, 0, 0f));
			particles["stormCannonShoot"].ignoreDarkness = true;
			particles["stormCannonShoot"].light = new Light(new Color(0.5f, 0.5f, 0.8f), 1, 1);
			particles["stormCannonShoot"].light.texture = "lightmask";
			particles["stormCannonShoot"].loop = false;
			particles.Add("stormCannonShoot_long", new drawOrderFX("stormCannonShoot_long", "fx_stormCannonShoot_long", Vector2.Zero, new Rectangle(0, 0, 23, 115), Color.White, 0, new Vector2(11, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.92f, 0f, 0f, 0f, 0, 0, 0f));
			particles["stormCannonShoot_long"].ignoreDarkness = true;
			particles["stormCannonShoot_long"].light = new Light(new Color(0.5f, 0.5f, 0.8f), 1, 1);
			particles["stormCannonShoot_long"].light.texture = "lightmask";
			particles["stormCannonShoot_long"].loop = false;
			// Origin (0,90) on a 90x90 source is the bottom-left corner, and the 0.03f and 0.15f
			// numbers are among the smallest in the table.
			particles.Add("hitdash", new drawOrderFX("hitdash", "fx_hitdash", Vector2.Zero, new Rectangle(0, 0, 90, 90), Color.White, 0, new Vector2(0, 90), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.15f, 0f, 0f, 0f, 0, 0, 0f));
			particles["hitdash"].loop = false;
			// slash and cut share all numbers and differ only in their strings; cut32x32 below
			// doubles the source and origin.
			particles.Add("slash", new drawOrderFX("slash", "fx_slash", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("cut", new drawOrderFX("cut", "fx_cut", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("cut32x32", new drawOrderFX("cut32x32", "fx_cut32x32", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			// Here the first number after the Vector2 pair is the int 1 instead of 1f; the value
			// is the same.
			particles.Add("strike", new drawOrderFX("strike", "fx_strike", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.04f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			// Scale 1.2f on a 32x32 centered source; swipe1 below is the same entry with
			// SpriteEffects.FlipVertically.
			particles.Add("swipe", new drawOrderFX("swipe", "fx_swipe", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1.2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.035f, 0f, 0.245f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("swipe1", new drawOrderFX("swipe1", "fx_swipe", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1.2f, SpriteEffects.FlipVertically, 0, Vector2.Zero, Vector2.Zero, 1f, 0.035f, 0f, 0.245f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (7,9) on a 16x16 source is one pixel left of and below the center.
			particles.Add("pop", new drawOrderFX("pop", "fx_pop", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(7, 9), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("pop_ignoreDarkness", new drawOrderFX("pop_ignoreDarkness", "fx_pop", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(7, 9), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
            particles["pop_ignoreDarkness"].ignoreDarkness = true;
            // Origin (2,16) on an 18x18 source sits near the bottom-left, two pixels above the
            // bottom edge.
            particles.Add("splatter", new drawOrderFX("splatter", "fx_splatter", Vector2.Zero, new Rectangle(0, 0, 18, 18), Color.White, 0, new Vector2(2, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("KOsplash", new drawOrderFX("KOsplash", "fx_KOsplash", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("triSlash", new drawOrderFX("triSlash", "fx_triSlash", Vector2.Zero, new Rectangle(0, 0, 13, 13), Color.White, 0, new Vector2(6, 6), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.32f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("longslash", new drawOrderFX("longslash", "fx_longslash", Vector2.Zero, new Rectangle(0, 0, 64, 64), Color.White, 0, new Vector2(32, 32), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0,0) anchors this 32x32 source at its top-left corner, unlike most centered
			// entries.
			particles.Add("diagBlast", new drawOrderFX("diagBlast", "fx_diagBlast", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("drain", new drawOrderFX("drain", "fx_drain", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			// This is the only call in the method whose second Vector2 is nonzero, (0,20).
			// projectile_arrow_noGravity below is identical apart from that Vector2 and the key.
			particles.Add("projectile_arrow", new drawOrderFX("projectile_arrow", "fx_projectile_arrow", Vector2.Zero, new Rectangle(0, 0, 9, 9), Color.White, 0, new Vector2(5, 5), 1, SpriteEffects.None, 0f, Vector2.Zero, new Vector2(0, 20), 1f, 0.40f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_arrow"].rotateBasedOnVelocity = true;
			particles.Add("projectile_arrow_noGravity", new drawOrderFX("projectile_arrow_noGravity", "fx_projectile_arrow", Vector2.Zero, new Rectangle(0, 0, 9, 9), Color.White, 0, new Vector2(5, 5), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.40f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_arrow_noGravity"].rotateBasedOnVelocity = true;
			// The base, big and huge cannon entries share 0.23f and 2f and turn loop off. The
			// chain variant uses 0.03f and keeps the default loop.
			particles.Add("projectile_cannon", new drawOrderFX("projectile_cannon", "fx_projectile_cannon", Vector2.Zero, new Rectangle(0, 0, 6, 6), Color.White, 0, new Vector2(3, 3), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.23f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_cannon"].loop = false;
			particles.Add("projectile_cannon_big", new drawOrderFX("projectile_cannon_big", "fx_projectile_cannon_big", Vector2.Zero, new Rectangle(0, 0, 6, 6), Color.White, 0, new Vector2(3, 3), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.23f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_cannon_big"].loop = false;
			// A 7x7 source with origin (3,3) is half a pixel left of and above the 3.5 center.
			particles.Add("projectile_cannon_huge", new drawOrderFX("projectile_cannon_huge", "fx_projectile_cannon_huge", Vector2.Zero, new Rectangle(0, 0, 7, 7), Color.White, 0, new Vector2(3, 3), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.23f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_cannon_huge"].loop = false;
			particles.Add("projectile_cannon_chain", new drawOrderFX("projectile_cannon_chain", "fx_projectile_cannon_chain", Vector2.Zero, new Rectangle(0, 0, 11, 11), Color.White, 0, new Vector2(5, 5), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("projectile_cannon_arrow", new drawOrderFX("projectile_cannon_arrow", "fx_projectile_cannon_arrow", Vector2.Zero, new Rectangle(0, 0, 6, 6), Color.White, 0, new Vector2(3, 3), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["projectile_cannon_arrow"].loop = false;
			// Plays once and ignores darkness. targetRet2 below differs in its second string and
			// in using 0.05f and 0.35f instead of 0.045f and 0.315f.
			particles.Add("targetRet", new drawOrderFX("targetRet", "fx_targetRet", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.045f, 0f, 0.315f, 0f, 0f, 0f, 0, 0, 0f));
            particles["targetRet"].loop = false;
            particles["targetRet"].ignoreDarkness = true;
			particles.Add("targetRet2", new drawOrderFX("targetRet2", "fx_targetRet2", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
            particles["targetRet2"].loop = false;
            particles["targetRet2"].ignoreDarkness = true;
			// A 16x16 centered source with 0.1f and 1.2f. scanInfo_flip below adds
			// SpriteEffects.FlipHorizontally and otherwise matches.
			particles.Add("scanInfo", new drawOrderFX("scanInfo", "fx_scan_info", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["scanInfo"].loop = false;
            particles["scanInfo"].ignoreDarkness = true;
			particles.Add("scanInfo_flip", new drawOrderFX("scanInfo_flip", "fx_scan_info", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.FlipHorizontally, 0, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["scanInfo_flip"].loop = false;
			particles["scanInfo_flip"].ignoreDarkness = true;

			// A 16x16 centered source whose trailing ints are 0, -100.
			particles.Add("blood", new drawOrderFX("blood", "fx_blood", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, -100, 0f));
			// An 8x2 source anchored at (1,1), near the left end of the strip.
			particles.Add("bug", new drawOrderFX("bug", "fx_bug", Vector2.Zero, new Rectangle(0, 0, 8, 2), Color.White, 0, new Vector2(1, 1), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
            // dragonfly_flip differs only in its second string; unlike sidedust_flip and
            // scanInfo_flip, it passes SpriteEffects.None.
            particles.Add("dragonfly", new drawOrderFX("dragonfly", "fx_dragonfly", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.02f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("dragonfly_flip", new drawOrderFX("dragonfly_flip", "fx_dragonfly_flip", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.02f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
            // Origin (2.5f, 2.5f) is the exact center of a 5x5 source, which needs a fractional
            // value because the width is odd.
            particles.Add("beetle", new drawOrderFX("beetle", "fx_beetle", Vector2.Zero, new Rectangle(0, 0, 5, 5), Color.White, 0, new Vector2(2.5f, 2.5f), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.2f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
            // Origin (5,5) on a 10x5 source is the bottom-center, so the image sits on its anchor
            // point.
            particles.Add("crab", new drawOrderFX("crab", "fx_crab", Vector2.Zero, new Rectangle(0, 0, 10, 5), Color.White, 0, new Vector2(5, 5), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (6,6) on a 12x6 source is likewise the bottom-center.
			particles.Add("rodent", new drawOrderFX("rodent", "fx_rodent", Vector2.Zero, new Rectangle(0, 0, 12, 6), Color.White, 0, new Vector2(6, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("bird_sky", new drawOrderFX("bird_sky", "fx_bird_sky", Vector2.Zero, new Rectangle(0, 0, 5, 5), Color.White, 0, new Vector2(2.5f, 2.5f), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.2f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			// A second number of 0.01f is among the smallest in the table; the fourth is 0.4f.
			particles.Add("spine", new drawOrderFX("spine", "fx_spine", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.01f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			// An 8x2 source with origin (4,1), the center.
			particles.Add("worm", new drawOrderFX("worm", "fx_worm", Vector2.Zero, new Rectangle(0, 0, 8, 2), Color.White, 0, new Vector2(4, 1), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));

			// Origin (8,8) on a 32x32 source is a quarter of the way in on each axis, not the
			// center.
			particles.Add("skelph", new drawOrderFX("skelph", "skelph_particle", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("fallingFeather", new drawOrderFX("fallingFeather", "fx_fallingFeather", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
			// The same numbers as fallingFeather; only the second string differs.
			particles.Add("fallingFeather_slow", new drawOrderFX("fallingFeather_slow", "fx_fallingFeather_slow", Vector2.Zero, new Rectangle(0, 0, 8, 8), Color.White, 0, new Vector2(4, 4), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("wet", new drawOrderFX("wet", "wetStatus", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("worms_spawn", new drawOrderFX("worms_spawn", "fx_worms_spawn", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("jeffery_run", new drawOrderFX("jeffery_run", "fx_jeffery_run", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.075f, 0f, 3.15f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("pillbug_roll", new drawOrderFX("pillbug_roll", "fx_pillbug_roll", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (12,14) on a 24x24 source is horizontally centered and two pixels below the
			// middle.
			particles.Add("pillburrow_spawn", new drawOrderFX("pillburrow_spawn", "fx_pillburrow_spawn", Vector2.Zero, new Rectangle(0, 0, 24, 24), Color.White, 0, new Vector2(12, 14), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pillburrow_spawn"].loop = false;
			// Origin (27,44) on a 54x54 source is horizontally centered and ten pixels above the
			// bottom.
			particles.Add("corespawner1_die", new drawOrderFX("corespawner1_die", "fx_corespawner1_die", Vector2.Zero, new Rectangle(0, 0, 54, 54), Color.White, 0, new Vector2(27, 44), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 1.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["corespawner1_die"].loop = false;
			particles.Add("corespawner2_charge", new drawOrderFX("corespawner2_charge", "fx_corespawner2_charge", Vector2.Zero, new Rectangle(0, 0, 47, 47), Color.White, 0, new Vector2(23, 43), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.09f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			particles["corespawner2_charge"].loop = false;
			// The light is replaced after loop is set; the two assignments touch different fields,
			// so their order does not matter.
			particles["corespawner2_charge"].light = new Light(Color.White, 1, 0.3f);
			particles.Add("kraskleg", new drawOrderFX("kraskleg", "fx_kraskleg", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			// 0.9f for both the second and fourth numbers. serpent_cutsc2 below keeps these
			// numbers with a 48x48 centered source.
			particles.Add("serpent_cutsc", new drawOrderFX("serpent_cutsc", "fx_serpent_cutsc", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.9f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("serpent_cutsc2", new drawOrderFX("serpent_cutsc2", "fx_serpent_cutsc2", Vector2.Zero, new Rectangle(0, 0, 48, 48), Color.White, 0, new Vector2(24, 24), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.9f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin 18 on a 38-pixel source is one pixel left of and above the 19 center.
			particles.Add("zoarbat", new drawOrderFX("zoarbat", "fx_zoarbat", Vector2.Zero, new Rectangle(0, 0, 38, 38), Color.White, 0, new Vector2(18, 18), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.25f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("batling", new drawOrderFX("batling", "fx_batling", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(6, 6), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("sweat", new drawOrderFX("sweat", "fx_sweat", Vector2.Zero, new Rectangle(0, 0, 18, 18), Color.White, 0, new Vector2(9, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.09f, 0f, 0.45f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0,95) on a 190x190 source is the left-middle. heart_vein_anim below shares
			// every argument except the second number, 99.9f here versus 0.06f there.
			particles.Add("heart_vein", new drawOrderFX("heart_vein", "fx_heart_vein", Vector2.Zero, new Rectangle(0, 0, 190, 190), Color.White, 0, new Vector2(0, 95), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 99.9f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("heart_vein_anim", new drawOrderFX("heart_vein_anim", "fx_heart_vein", Vector2.Zero, new Rectangle(0, 0, 190, 190), Color.White, 0, new Vector2(0, 95), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// The first number after the Vector2 pair is the int 1, and the fourth is the int 6,
			// the largest value in that slot apart from a few entries such as pointerArrow and
			// exclaim_red.
			particles.Add("heart_cutsc", new drawOrderFX("heart_cutsc", "fx_heart_cutsc", Vector2.Zero, new Rectangle(0, 0, 54, 54), Color.White, 0, new Vector2(27, 27), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.95f, 0f, 6, 0f, 0f, 0f, 0, 0, 0f));
			particles["heart_cutsc"].loop = false;

			// Scale 2 on a 16x16 centered source, with trailing ints -20, -10. ward below matches
			// it apart from a fourth number of 0.48f instead of 0.36f.
			particles.Add("shield", new drawOrderFX("shield", "fx_shield", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.06f, 0f, 0.36f, 0f, 0f, 0f, -20, -10, 0f));
            particles["shield"].loop = false;
            // Origin (2.5f, 0) is the top-center of a 5x1 source.
            particles.Add("wave_ocean", new drawOrderFX("wave_ocean", "fx_wave_ocean", Vector2.Zero, new Rectangle(0, 0, 5, 1), Color.White, 0, new Vector2(2.5f, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.2f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("ward", new drawOrderFX("ward", "fx_ward", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.06f, 0f, 0.48f, 0f, 0f, 0f, -20, -10, 0f));
            particles["ward"].loop = false;

			particles.Add("glowOrb", new drawOrderFX("glowOrb", "fx_glowOrb", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["glowOrb"].light.color = Color.White;
            // Alpha 200 of 255 is about 0.78; this must come after the Color.White line, which
            // sets alpha back to 255.
            particles["glowOrb"].light.color.A = 200;
            particles["glowOrb"].light.size = 0.5f;
            particles["glowOrb"].ignoreDarkness = true;
			// A 16x16 centered source with 0.03f and 0.39f; no fields are changed afterward.
			particles.Add("iceExplosion", new drawOrderFX("iceExplosion", "fx_iceexplosion", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.39f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (16,23) on a 32x32 source is horizontally centered and seven pixels below the
			// middle. The trailing ints are 0, -250.
			particles.Add("iceBurst", new drawOrderFX("iceBurst", "fx_iceBurst", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 23), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.8f, 0f, 0f, 0f, 0, -250, 0f));
			particles["iceBurst"].loop = false;
			// Origin (21,27) on a 32x32 source is right of center and low. The trailing ints are
			// 0, -450.
			particles.Add("iceShards", new drawOrderFX("iceShards", "fx_iceShards", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(21, 27), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.02f, 0f, 0.4f, 0f, 0f, 0f, 0, -450, 0f));
			particles["iceShards"].loop = false;
			// A 28x28 centered source with trailing ints 0, -50, playing once.
			particles.Add("shadowWhirl", new drawOrderFX("shadowWhirl", "fx_shadowWhirl", Vector2.Zero, new Rectangle(0, 0, 28, 28), Color.White, 0, new Vector2(14, 14), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.54f, 0f, 0f, 0f, 0, -50, 0f));
			particles["shadowWhirl"].loop = false;
			particles.Add("icefrost", new drawOrderFX("icefrost", "fx_icefrost", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.35f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("icefreeze", new drawOrderFX("icefreeze", "fx_icefreeze", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.54f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("ice_sink", new drawOrderFX("ice_sink", "fx_ice_sink", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.08f, 0f, 0.48f, 0f, 0f, 0f, 0, 0, 0f));
			// Trailing ints are 0, -5. The entry ignores darkness and plays once.
			particles.Add("eyeOpen", new drawOrderFX("eyeOpen", "fx_eyeOpen", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, -5, 0f));
            particles["eyeOpen"].ignoreDarkness = true;
            particles["eyeOpen"].loop = false;
			// A 16x16 centered source with 0.07f and 0.21f, playing once.
			particles.Add("spike_spawn", new drawOrderFX("spike_spawn", "fx_spike_spawn", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 0.21f, 0f, 0f, 0f, 0, 0, 0f));
            particles["spike_spawn"].loop = false;
			// A 16x16 centered source with 0.025f and 0.225f; sonicWave below uses an 18x18
			// centered source with 0.03f and 0.21f.
			particles.Add("sonicBoom", new drawOrderFX("sonicBoom", "fx_sonicBoom", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.025f, 0f, 0.225f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("sonicWave", new drawOrderFX("sonicWave", "fx_sonicWave", Vector2.Zero, new Rectangle(0, 0, 18, 18), Color.White, 0, new Vector2(9, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.03f, 0f, 0.21f, 0f, 0f, 0f, 0, 0, 0f));
			// 0.25f and 1f for the second and fourth numbers on a 24x24 centered source.
			particles.Add("windSlash", new drawOrderFX("windSlash", "fx_windSlash", Vector2.Zero, new Rectangle(0, 0, 24, 24), Color.White, 0, new Vector2(12, 12), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.25f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0,6) on a 12x12 source is the left-middle, so the image extends to the right
			// of its anchor.
			particles.Add("smallShockwave", new drawOrderFX("smallShockwave", "fx_smallShockwave", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(0, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// Doubles the scale to 2f and turns on rotateBasedOnVelocity; the source and origin
			// match smallShockwave.
			particles.Add("smallShockwave_rot", new drawOrderFX("smallShockwave", "fx_smallShockwave", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(0, 6), 2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles["smallShockwave_rot"].rotateBasedOnVelocity = true;
			// Same numbers as smallShockwave with a different second string; the _rot variant
			// below again doubles the scale.
			particles.Add("smallShockwaveR", new drawOrderFX("smallShockwaveR", "fx_smallShockwaveR", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(0, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("smallShockwaveR_rot", new drawOrderFX("smallShockwaveR_rot", "fx_smallShockwaveR", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(0, 6), 2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles["smallShockwaveR_rot"].rotateBasedOnVelocity = true;
			// Same sprite arguments as smallShockwave_rot, plus a new Light. In that light, 0.6f
			// becomes about 153 for green and blue, with red at 255.
			particles.Add("smallShockwave_redLight_rot", new drawOrderFX("smallShockwave", "fx_smallShockwave", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(0, 6), 2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			particles["smallShockwave_redLight_rot"].rotateBasedOnVelocity = true;
			particles["smallShockwave_redLight_rot"].light = new Light(new Color(1f,0.6f,0.6f), 0.4f, 0.04f);
			particles["smallShockwave_redLight_rot"].light.texture = "lightmask";
			// An 11x11 source with origin (6,6), half a pixel past the 5.5 center.
			particles.Add("whirlSlash", new drawOrderFX("whirlSlash", "fx_whirlSlash", Vector2.Zero, new Rectangle(0, 0, 11, 11), Color.White, 0, new Vector2(6, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// A 9x9 source with origin (4,4), half a pixel before the 4.5 center, drawn at scale
			// 2f.
			particles.Add("windWave", new drawOrderFX("windWave", "fx_windWave", Vector2.Zero, new Rectangle(0, 0, 9, 9), Color.White, 0, new Vector2(4, 4), 2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.42f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("dustSplat", new drawOrderFX("dustSplat", "fx_dustSplat", Vector2.Zero, new Rectangle(0, 0, 18, 18), Color.White, 0, new Vector2(9, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.32f, 0f, 0f, 0f, 0, 0, 0f));
			// A 32x32 centered source at scale 2f.
			particles.Add("windBlast", new drawOrderFX("windBlast", "fx_windBlast", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), 2f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			// A fourth number of 2 on a 16x16 centered source.
			particles.Add("tornado", new drawOrderFX("tornado", "fx_tornado", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("wind_curl", new drawOrderFX("wind_curl", "fx_wind_curl", Vector2.Zero, new Rectangle(0, 0, 18, 16), Color.White, 0, new Vector2(9, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            // ignoreDarkness is set to false explicitly, so whatever default the constructor uses,
            // this entry ends up with the flag off.
            particles["wind_curl"].ignoreDarkness = false;
			particles.Add("wind_wave", new drawOrderFX("wind_wave", "fx_wind_wave", Vector2.Zero, new Rectangle(0, 0, 20, 16), Color.White, 0, new Vector2(10, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.48f, 0f, 0f, 0f, 0, 0, 0f));
            particles["wind_wave"].ignoreDarkness = false;

            // The rectangle is rebuilt from Game1.tileRectangle's X, Y, Width and Height, which
            // gives the same value because Rectangle is a struct. These values, and tileCenter
            // used as the origin, are read when this line runs, so Game1 must have set them before
            // loadParticles is called.
            particles.Add("terrain", new drawOrderFX("terrain", "terrain", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 0f, 0f, 1, 0f, 0f, 0f, 0, 0, 0f));
            // The second string is empty, and the second number is 9999f. actorSpriteFX is set on
            // the next line.
            particles.Add("actor", new drawOrderFX("actor", "", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 9999f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles["actor"].actorSpriteFX = true;
            // The five actor keys all pass "actor" as the name string and differ only in the
            // fourth number: 0.3f for actor, 0.225f here, then 0.15f, 0.6f and 1f.
            particles.Add("actor_short", new drawOrderFX("actor", "", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 9999f, 0f, 0.225f, 0f, 0f, 0f, 0, 0, 0f));
            particles["actor_short"].actorSpriteFX = true;
            // The same tile-based rectangle and origin as actor, with a fourth number of 0.15f.
            particles.Add("actor_veryShort", new drawOrderFX("actor", "", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 9999f, 0f, 0.15f, 0f, 0f, 0f, 0, 0, 0f));
            particles["actor_veryShort"].actorSpriteFX = true;
            // The same tile-based rectangle and origin as actor, with a fourth number of 0.6f.
            particles.Add("actor_med", new drawOrderFX("actor", "", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 9999f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["actor_med"].actorSpriteFX = true;
            // The same tile-based rectangle and origin as actor, with a fourth number of 1f.
            particles.Add("actor_long", new drawOrderFX("actor", "", Vector2.Zero, new Rectangle(Game1.tileRectangle.X, Game1.tileRectangle.Y, Game1.tileRectangle.Width, Game1.tileRectangle.Height), Color.White, 0f, Game1.tileCenter, 1f, SpriteEffects.None, 0f, new Vector2(0, 0), new Vector2(0, 0), 1f, 9999f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles["actor_long"].actorSpriteFX = true;
			// A zero-width, zero-height source with a second number of 99f. The visible result is
			// left to the light fields set below.
			particles.Add("tallLight", new drawOrderFX("tallLight", "pixelX", Vector2.Zero, new Rectangle(0, 0, 0, 0), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 99f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			// Sets rotation to 270f after construction, replacing the 0 passed to the constructor.
			particles["tallLight"].rotation = 270f;
            particles["tallLight"].scaleLightAlphaWithAlpha = true;
			particles["tallLight"].light.color = Color.White;
			// It uses lightmaskLine instead of lightmask; circleLight below sets no light texture
			// at all.
			particles["tallLight"].light.texture = "lightmaskLine";
			particles["tallLight"].light.size = 1.1f;
			particles["tallLight"].light.flicker = 0.01f;
			// The same zero-size source and numbers as tallLight, without the rotation override
			// and with a smaller light: size 0.17f and flicker 0.03f.
			particles.Add("circleLight", new drawOrderFX("circleLight", "pixelX", Vector2.Zero, new Rectangle(0, 0, 0, 0), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 99f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
            particles["circleLight"].scaleLightAlphaWithAlpha = true;
			particles["circleLight"].light.color = Color.White;
			particles["circleLight"].light.size = 0.17f;
			particles["circleLight"].light.flicker = 0.03f;
			// Trailing values are 0, -100, 0; the last is written as an int.
			particles.Add("counter", new drawOrderFX("counter", "fx_counter", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, -100, 0));
			// Origin (3,10) on a 7x10 source is the bottom edge, so the image sits above its
			// anchor. The fourth number is 8, and the trailing values are 0, -20, -40.
			particles.Add("pointerArrow", new drawOrderFX("pointerArrow", "fx_pointerArrow", Vector2.Zero, new Rectangle(0, 0, 7, 10), Color.White, 0, new Vector2(3, 10), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.1f, 0f, 8, 0f, 0f, 0f, 0, -20, -40));
            particles["pointerArrow"].ignoreDarkness = true;
			// 0.015f for both the second and fourth numbers, the smallest pair in the table.
			particles.Add("tileArrow", new drawOrderFX("tileArrow", "fx_tileArrow", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.015f, 0f, 0.015f, 0f, 0f, 0f, 0, 0, 0f));
            particles["tileArrow"].ignoreDarkness = true;
			// Origin (10,3) on a 20x7 source is horizontally centered. The trailing values are 0,
			// -300, -100.
			particles.Add("act_Circle", new drawOrderFX("act_Circle", "act_Circle", Vector2.Zero, new Rectangle(0, 0, 20, 7), Color.White, 0, new Vector2(10, 3), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0f, 0f, 1, 0f, 0f, 0f, 0, -300, -100));
            particles["act_Circle"].ignoreDarkness = true;
			// A 40x12 source with origin (20,6) is centered on both axes.
			particles.Add("act_Circle_expand", new drawOrderFX("act_Circle_expand", "fx_act_Circle_expand", Vector2.Zero, new Rectangle(0, 0, 40, 12), Color.White, 0, new Vector2(20, 6), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles["act_Circle_expand"].ignoreDarkness = true;
			// A 225x225 source anchored at the top-left at scale 2. The _reverse entry below
			// differs only in its strings.
			particles.Add("journalTurnPage", new drawOrderFX("journalTurnPage", "fx_journalTurnPage", Vector2.Zero, new Rectangle(0, 0, 225, 225), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.09f, 0f, 0f, 0f, 0, 0, 0f));
            particles["journalTurnPage"].ignoreDarkness = true;
			particles.Add("journalTurnPage_reverse", new drawOrderFX("journalTurnPage_reverse", "fx_journalTurnPage_reverse", Vector2.Zero, new Rectangle(0, 0, 225, 225), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.09f, 0f, 0f, 0f, 0, 0, 0f));
            particles["journalTurnPage_reverse"].ignoreDarkness = true;
			// A 16x16 source anchored at the top-left at scale 2, with the same 0.03f and 0.09f
			// numbers as the journal page entries.
			particles.Add("journalArrowBtn_prev", new drawOrderFX("journalArrowBtn_prev", "ui_journalArrowBtn_prev", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.09f, 0f, 0f, 0f, 0, 0, 0f));
            particles["journalArrowBtn_prev"].ignoreDarkness = true;
			// ruinSpinAura below repeats every argument and adds a purple light.
			particles.Add("groundSpinAura", new drawOrderFX("groundSpinAura", "fx_groundSpinAura", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("ruinSpinAura", new drawOrderFX("ruinSpinAura", "fx_groundSpinAura", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
            particles["ruinSpinAura"].light.color = Color.Purple;
            particles["ruinSpinAura"].light.size = 0.2f;
            particles["ruinSpinAura"].light.flicker = 0.01f;
			// Reuses fx_pop with 0.2f and 0.8f and last four values of 500, 50, 0, 0f, where pop
			// passes zeros.
			particles.Add("screenWave", new drawOrderFX("screenWave", "fx_pop", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(7, 9), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.2f, 0f, 0.8f, 0f, 0f, 500, 50, 0, 0f));
			// This is one of the two calls with a nonzero first Vector2: (10,40) here and (20,40)
			// for raindrop_big.
			particles.Add("raindrop", new drawOrderFX("raindrop", "fx_raindrop", Vector2.Zero, new Rectangle(0, 0, 4, 8), Color.White, 0, new Vector2(2f, 4f), 1f, SpriteEffects.None, 0f, new Vector2(10, 40), Vector2.Zero, 1f, 0f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			// Doubles raindrop's source to 8x16 with a centered origin (4,8), and doubles the
			// first Vector2's x value to 20.
			particles.Add("raindrop_big", new drawOrderFX("raindrop_big", "fx_raindrop_big", Vector2.Zero, new Rectangle(0, 0, 8, 16), Color.White, 0, new Vector2(4f, 8f), 1f, SpriteEffects.None, 0f, new Vector2(20, 40), Vector2.Zero, 1f, 0f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("cloudCover", new drawOrderFX("cloudCover", "fx_cloudCover", Vector2.Zero, new Rectangle(0, 0, 64, 64), Color.White, 0, new Vector2(32, 32), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 6f, 0f, 0f, 0f, 0, 0, 0f));
            particles["cloudCover"].light.texture = "lightmask_cloudCover";
            // 0.25f becomes about 64 of 255 for each color channel and 0.2f about 51 for alpha.
            // This must follow the texture assignment only in the sense that both set independent
            // fields.
            particles["cloudCover"].light.color = new Color(0.25f,0.25f,0.25f,0.2f);
            particles["cloudCover"].light.size = 10.1f;
			// A 2048x2048 source anchored at the top-left, with 999999 in the fourth slot.
			// loopAroundZoneEdge is set on the next line.
			particles.Add("cloudshade", new drawOrderFX("cloudshade", "fx_cloudshade", Vector2.Zero, new Rectangle(0, 0, 2048, 2048), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 999999, 0f, 0f, 0f, 0, 0, 0f));
            particles["cloudshade"].loopAroundZoneEdge = true;
            particles["cloudshade"].ignoreDarkness = true;
			// 1.2f and 2.2f; read_book_page below keeps 2.2f but uses 0.2f in the second slot.
			// Both play once.
			particles.Add("read_book", new drawOrderFX("read_book", "fx_read_book", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 1.2f, 0f, 2.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["read_book"].loop = false;
			particles.Add("read_book_page", new drawOrderFX("read_book_page", "fx_read_book_page", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.2f, 0f, 2.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["read_book_page"].loop = false;
			// Of the four wash_cup entries, only wash_cup2 and wash_cup4 turn loop off; wash_cup
			// and wash_cup3 keep the default.
			particles.Add("wash_cup", new drawOrderFX("wash_cup", "fx_wash_cup", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.25f, 0f, 1.05f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("wash_cup2", new drawOrderFX("wash_cup2", "fx_wash_cup2", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.15f, 0f, 1.05f, 0f, 0f, 0f, 0, 0, 0f));
			particles["wash_cup2"].loop = false;
			particles.Add("wash_cup3", new drawOrderFX("wash_cup3", "fx_wash_cup3", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.5f, 0f, 1.05f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("wash_cup4", new drawOrderFX("wash_cup4", "fx_wash_cup4", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1.05f, 0f, 0f, 0f, 0, 0, 0f));
			particles["wash_cup4"].loop = false;
			// Origin (0,8) on a 16x16 source is the left-middle, so the image extends to the right
			// of its anchor.
			particles.Add("ropeToss", new drawOrderFX("ropeToss", "fx_ropeToss", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(0, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.6f, 0f, 0f, 0f, 0, 0, 0f));
			particles["ropeToss"].loop = false;
			// An 18x16 source with the same left-middle origin as ropeToss.
			particles.Add("ropeToss_extend", new drawOrderFX("ropeToss_extend", "fx_ropeToss_extend", Vector2.Zero, new Rectangle(0, 0, 18, 16), Color.White, 0, new Vector2(0, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["ropeToss_extend"].loop = false;
			// Same arguments as ropeToss_extend except origin (8,8); on an 18-wide source the
			// exact center would be (9,8), so this is one pixel left of it.
			particles.Add("ropeToss_extend_centerOrigin", new drawOrderFX("ropeToss_extend_centerOrigin", "fx_ropeToss_extend", Vector2.Zero, new Rectangle(0, 0, 18, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["ropeToss_extend_centerOrigin"].loop = false;
			// The same left-middle layout as ropeToss, with 0.05f and 0.5f; chainToss_extend below
			// mirrors ropeToss_extend with 0.4f.
			particles.Add("chainToss", new drawOrderFX("chainToss", "fx_chainToss", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(0, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["chainToss"].loop = false;
			particles.Add("chainToss_extend", new drawOrderFX("chainToss_extend", "fx_chainToss_extend", Vector2.Zero, new Rectangle(0, 0, 18, 16), Color.White, 0, new Vector2(0, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.06f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["chainToss_extend"].loop = false;
			// A 16x16 centered source with 0.05f and 0.2f, playing once.
			particles.Add("doorway_square_open", new drawOrderFX("doorway_square_open", "fx_doorway_square_open", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["doorway_square_open"].loop = false;
			// Origin (8,8) on a 32x32 source is a quarter of the way in. The entry plays once and
			// gets a new orange Light.
			particles.Add("burlapPile_burnAway", new drawOrderFX("burlapPile_burnAway", "fx_burlapPile_burnAway", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["burlapPile_burnAway"].loop = false;
            particles["burlapPile_burnAway"].light = new Light(Color.Orange, 1, 0.1f);

			// Origin (3,4) on a 5x7 source is half a pixel past the center on both axes.
			particles.Add("sparkle", new drawOrderFX("sparkle", "fx_sparkle", Vector2.Zero, new Rectangle(0, 0, 5, 7), Color.White, 0, new Vector2(3, 4), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
            particles["sparkle"].light = new Light(Color.SkyBlue, 0.2f, 0.01f);
            particles["sparkle"].light.texture = "lightmask";
			// glint_ignoreDarkness below repeats every argument and adds only the flag.
			particles.Add("glint", new drawOrderFX("glint", "fx_glint", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(6, 6), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("glint_ignoreDarkness", new drawOrderFX("glint_ignoreDarkness", "fx_glint", Vector2.Zero, new Rectangle(0, 0, 12, 12), Color.White, 0, new Vector2(6, 6), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["glint_ignoreDarkness"].ignoreDarkness = true;
			// Origin (3,2) on a 5x5 source is half a pixel right of and above the 2.5 center. The
			// second and fourth numbers are both 0.3f.
			particles.Add("tinyStar", new drawOrderFX("tinyStar", "fx_tinyStar", Vector2.Zero, new Rectangle(0, 0, 5, 5), Color.White, 0, new Vector2(3, 2), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.3f, 0f, 0.3f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (25,17) on a 50x32 source is horizontally centered and one pixel below the
			// middle, at scale 2.
			particles.Add("gateForm", new drawOrderFX("gateForm", "fx_gateForm", Vector2.Zero, new Rectangle(0, 0, 50, 32), Color.White, 0, new Vector2(25, 17), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["gateForm"].loop = false;
			// The gate entries use origin (17,17), one pixel past the 16 center of the 32x32
			// source. gate itself keeps the default loop; the open and close entries turn it off.
			particles.Add("gateOpen", new drawOrderFX("gateOpen", "fx_gateOpen", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(17, 17), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.95f, 0f, 0f, 0f, 0, 0, 0f));
			particles["gateOpen"].loop = false;
			particles.Add("gate", new drawOrderFX("gate", "fx_gate", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(17, 17), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.2f, 0f, 1.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("gateClose", new drawOrderFX("gateClose", "fx_gateClose", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(17, 17), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.95f, 0f, 0f, 0f, 0, 0, 0f));
			particles["gateClose"].loop = false;
			// Same as gateClose except origin (0,17), which moves the anchor to the left edge.
			particles.Add("gateClose_originOffset", new drawOrderFX("gateClose_originOffset", "fx_gateClose", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 17), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 0.95f, 0f, 0f, 0f, 0, 0, 0f));
			particles["gateClose_originOffset"].loop = false;
			// A 38x38 source centered at (19,19), with a fourth number of 5, playing once.
			particles.Add("gate_cannon", new drawOrderFX("gate_cannon", "fx_gate_cannon", Vector2.Zero, new Rectangle(0, 0, 38, 38), Color.White, 0, new Vector2(19, 19), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 5, 0f, 0f, 0f, 0, 0, 0f));
			particles["gate_cannon"].loop = false;
			particles.Add("minigate", new drawOrderFX("minigate", "fx_minigate", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1, 0f, 0f, 0f, 0, 0, 0f));
			// 0.7f in both the second and fourth slots; the entry ignores darkness.
			particles.Add("musicNote1", new drawOrderFX("musicNote1", "fx_musicNote1", Vector2.Zero, new Rectangle(0, 0, 7, 8), Color.White, 0, new Vector2(4, 4), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.7f, 0f, 0.7f, 0f, 0f, 0f, 0, 0, 0f));
            particles["musicNote1"].ignoreDarkness = true;
            // Origin (24.5f, 47f) is the exact center of a 49x94 source; the fractional x handles
            // the odd width. spireR below differs only in its strings.
            particles.Add("spire", new drawOrderFX("spire", "fx_spire", Vector2.Zero, new Rectangle(0, 0, 49, 94), Color.White, 0, new Vector2(24.5f, 47f), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 4f, 0f, 4f, 0f, 0f, 0f, 0, 0, 0f));
            particles.Add("spireR", new drawOrderFX("spireR", "fx_spireR", Vector2.Zero, new Rectangle(0, 0, 49, 94), Color.White, 0, new Vector2(24.5f, 47f), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 4f, 0f, 4f, 0f, 0f, 0f, 0, 0, 0f));
            // Uses 30f for both the second and fourth numbers instead of 4f, and sets scaleAccel
            // on the next line.
            particles.Add("spire_scale", new drawOrderFX("spire_scale", "fx_spire", Vector2.Zero, new Rectangle(0, 0, 49, 94), Color.White, 0, new Vector2(24.5f, 47f), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 30f, 0f, 30f, 0f, 0f, 0f, 0, 0, 0f));
            particles["spire_scale"].scaleAccel = 0.065f;
			// A 16x16 centered source with 0.03f and 0.12f.
			particles.Add("ropeExtend", new drawOrderFX("ropeExtend", "fx_ropeExtend", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.12f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("sealDoorOpen", new drawOrderFX("sealDoorOpen", "fx_sealDoorOpen", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.035f, 0f, 0.14f, 0f, 0f, 0f, 0, 0, 0f));
			// 0.026f and 0.104f; sealDoorOpen above uses 0.035f and 0.14f.
			particles.Add("sealDoorClose", new drawOrderFX("sealDoorClose", "fx_sealDoorClose", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.026f, 0f, 0.104f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("portableWallOpen", new drawOrderFX("portableWallOpen", "fx_portableWallOpen", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.035f, 0f, 0.14f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("portableWallClose", new drawOrderFX("portableWallClose", "fx_portableWallClose", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.035f, 0f, 0.14f, 0f, 0f, 0f, 0, 0, 0f));
			// The extend entries double the fourth number of the open and close entries, from
			// 0.14f to 0.28f, and keep 0.035f.
			particles.Add("portableWallExtend", new drawOrderFX("portableWallExtend", "fx_portableWallExtend", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.035f, 0f, 0.28f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("conveyorExtend", new drawOrderFX("conveyorExtend", "fx_conveyorExtend", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.035f, 0f, 0.28f, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (0,16) on a 32x32 source is the left-middle. The light color below becomes
			// about 255, 102, 102.
			particles.Add("spearTrap_wall", new drawOrderFX("spearTrap_wall", "fx_spearTrap_wall", Vector2.Zero, new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(0, 16), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.03f, 0f, 0.28f, 0f, 0f, 0f, 0, 0, 0f));
            particles["spearTrap_wall"].light.color = new Color(1f, 0.4f, 0.4f);
            particles["spearTrap_wall"].light.size = 0.3f;

			// A 16x16 centered source with 0.1f and 2.
			particles.Add("aerstone", new drawOrderFX("aerstone", "fx_aerstone", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.1f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("remote_item", new drawOrderFX("remote_item", "fx_remote_item", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.1f, 0f, 0.8f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("aldbush", new drawOrderFX("aldbush", "fx_aldbush", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.25f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));
			// Origin (8,14) on a 16x16 source is horizontally centered and near the bottom. The
			// light color below, with blue at 0.4f, becomes about 255, 0, 102.
			particles.Add("handGrab", new drawOrderFX("handGrab", "fx_handGrab", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 14), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.06f, 0f, 0.9f, 0f, 0f, 0f, 0, 0, 0f));
			particles["handGrab"].loop = false;
            particles["handGrab"].light.color = new Color(1f, 0, 0.4f);
            particles["handGrab"].light.texture = "lightmask";
            particles["handGrab"].light.size = 1.1f;
            particles["handGrab"].light.flicker = 0.01f;
			// A 112x18 source with origin (56,9) is centered on both axes. It uses 2f and 2 for
			// the second and fourth numbers.
			particles.Add("gameOver", new drawOrderFX("gameOver", "ui_GAMEOVER", Vector2.Zero, new Rectangle(0, 0, 112, 18), Color.White, 0, new Vector2(56, 9), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 2f, 0f, 2, 0f, 0f, 0f, 0, 0, 0f));

			// The four pixelR light_ entries share a 1x1 source at scale 0.01f with 0.1f and 0.2f
			// and turn loop off. They differ only in light color, size and flicker.
			particles.Add("light_blue_dim1", new drawOrderFX("light_blue_dim1", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_blue_dim1"].loop = false;
			// 0.16f and 0.8f become about 41 and 204 of 255.
			particles["light_blue_dim1"].light.color = new Color(0.16f,0.16f,0.8f,0.8f);
			particles["light_blue_dim1"].light.texture = "lightmask";
			particles["light_blue_dim1"].light.size = 0.05f;
			particles["light_blue_dim1"].light.flicker = 0.01f;
			particles.Add("light_blue_dim2", new drawOrderFX("light_blue_dim2", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_blue_dim2"].loop = false;
			particles["light_blue_dim2"].light.color = new Color(0.2f,0.2f,1f,0.9f);
			particles["light_blue_dim2"].light.texture = "lightmask";
			particles["light_blue_dim2"].light.size = 0.08f;
			particles["light_blue_dim2"].light.flicker = 0.01f;
			particles.Add("light_bright_white1", new drawOrderFX("light_bright_white1", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_bright_white1"].loop = false;
			particles["light_bright_white1"].light.color = new Color(1f,1f,1f,0.9f);
			particles["light_bright_white1"].light.texture = "lightmask";
			particles["light_bright_white1"].light.size = 0.5f;
			particles["light_bright_white1"].light.flicker = 0.05f;
			particles.Add("light_bright_white2", new drawOrderFX("light_bright_white2", "pixelR", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_bright_white2"].loop = false;
			particles["light_bright_white2"].light.color = new Color(1f,1f,1f,0.99f);
			particles["light_bright_white2"].light.texture = "lightmask";
			particles["light_bright_white2"].light.size = 0.8f;
			particles["light_bright_white2"].light.flicker = 0.2f;
			// light_pBW and light_p90 use pixelX with a fourth number of 1f instead of 0.2f, and
			// add a krypton texture with a palette.
			particles.Add("light_pBW", new drawOrderFX("light_pBW", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_pBW"].loop = false;
			particles["light_pBW"].light.color = new Color(1f, 1f, 1f, 0.99f);
			particles["light_pBW"].light.texture = "krypton";
			particles["light_pBW"].light.size = 0.8f;
			particles["light_pBW"].light.flicker = 0.2f;
			particles["light_pBW"].light.palette = "pBW";
			// The same setup as light_pBW with light size 0.7f and palette "p90".
			particles.Add("light_p90", new drawOrderFX("light_p90", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), Color.White, 0, new Vector2(0, 0), 0.01f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.1f, 0f, 1f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_p90"].loop = false;
			particles["light_p90"].light.color = new Color(1f, 1f, 1f, 0.99f);
			particles["light_p90"].light.texture = "krypton";
			particles["light_p90"].light.size = 0.7f;
			particles["light_p90"].light.flicker = 0.2f;
			particles["light_p90"].light.palette = "p90";
			// A 120x120 source at the top-left, with 0.065f and 9999999f. It plays once, keeps
			// ignoreDarkness off and sets useTerrainDepth.
			particles.Add("alvoraA", new drawOrderFX("alvoraA", "fx_alvoraA", Vector2.Zero, new Rectangle(0, 0, 120, 120), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.065f, 0f, 9999999f, 0f, 0f, 0f, 0, 0, 0f));
			particles["alvoraA"].loop = false;
			particles["alvoraA"].ignoreDarkness = false;
            particles["alvoraA"].useTerrainDepth = true;
			// The same setup as alvoraA on a 94x94 source.
			particles.Add("lvora", new drawOrderFX("lvora", "fx_lvora", Vector2.Zero, new Rectangle(0, 0, 94, 94), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.065f, 0f, 9999999f, 0f, 0f, 0f, 0, 0, 0f));
			particles["lvora"].loop = false;
			particles["lvora"].ignoreDarkness = false;
            particles["lvora"].useTerrainDepth = true;
			// The same setup on a 110x110 source with 0.07f.
			particles.Add("title_tactics", new drawOrderFX("title_tactics", "fx_title_tactics", Vector2.Zero, new Rectangle(0, 0, 110, 110), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 9999999f, 0f, 0f, 0f, 0, 0, 0f));
			particles["title_tactics"].loop = false;
			particles["title_tactics"].ignoreDarkness = false;
            particles["title_tactics"].useTerrainDepth = true;
			// A 25x25 source at the top-left with 0.05f and 2f. It plays once and ignores
			// darkness.
			particles.Add("mivavia_logo", new drawOrderFX("mivavia_logo", "fx_mivavia_logo", Vector2.Zero, new Rectangle(0, 0, 25, 25), Color.White, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.05f, 0f, 2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["mivavia_logo"].loop = false;
			particles["mivavia_logo"].ignoreDarkness = true;
			// A 160x64 source at the top-left at scale 2. oceanB below differs only in its
			// strings.
			particles.Add("ocean", new drawOrderFX("ocean", "fx_ocean", Vector2.Zero, new Rectangle(0, 0, 160, 64), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 1.47f, 0f, 0f, 0f, 0, 0, 0f));
			particles.Add("oceanB", new drawOrderFX("oceanB", "fx_oceanB", Vector2.Zero, new Rectangle(0, 0, 160, 64), Color.White, 0, new Vector2(0, 0), 2, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.07f, 0f, 1.47f, 0f, 0f, 0f, 0, 0, 0f));
			// A scale of 0.001f on the 1x1 pixelX source; the visible result comes from the white
			// light set below.
			particles.Add("smallLight", new drawOrderFX("smallLight", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 0), 0.001f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
            particles["smallLight"].light.color = Color.White;
            particles["smallLight"].light.size = 0.2f;
            particles["smallLight"].light.flicker = 0.025f;
			// Its flicker of 1.4f is the largest flicker value in the table.
			particles.Add("pBWFlash", new drawOrderFX("pBWFlash", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.4f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pBWFlash"].light.color = Color.White;
            particles["pBWFlash"].light.size = 0.8f;
            particles["pBWFlash"].light.flicker = 1.4f;
            particles["pBWFlash"].light.texture = "krypton";
            particles["pBWFlash"].light.palette = "pBW";
			// Sets scaleVeloc to -20f and a krypton light with palette "pWhite".
			particles.Add("pWhiteFlash", new drawOrderFX("pWhiteFlash", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 1.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pWhiteFlash"].light.color = Color.White;
            particles["pWhiteFlash"].light.size = 0.5f;
            particles["pWhiteFlash"].light.flicker = 0;
            particles["pWhiteFlash"].light.texture = "krypton";
            particles["pWhiteFlash"].light.palette = "pWhite";
            particles["pWhiteFlash"].scaleLightSizeWithScale = true;
            particles["pWhiteFlash"].scaleVeloc = -20f;
			// Overrides scale to 0.5f after construction, then sets scaleAccel -20f and scaleVeloc
			// 5f, pairing a negative acceleration with a positive starting value where pWhiteFlash
			// sets only scaleVeloc.
			particles.Add("pWhiteLight", new drawOrderFX("pWhiteFlash", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 1.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["pWhiteLight"].scale = 0.5f;
			particles["pWhiteLight"].light.color = Color.White;
            particles["pWhiteLight"].light.size = 0.125f;
            particles["pWhiteLight"].light.flicker = 0;
            particles["pWhiteLight"].light.texture = "krypton";
            particles["pWhiteLight"].light.palette = "pWhite";
            particles["pWhiteLight"].scaleLightSizeWithScale = true;
            particles["pWhiteLight"].scaleAccel = -20f;
            particles["pWhiteLight"].scaleVeloc = 5f;
			// Its light size of 2f is the largest among the krypton entries. It pairs
			// scaleLightSizeWithScale with a scaleVeloc of -10f.
			particles.Add("light_pBlack", new drawOrderFX("light_pBlack", "pixelX", Vector2.Zero, new Rectangle(0, 0, 1, 1), new Color(1f, 1f, 1f, 1f), 0, new Vector2(0, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 1.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["light_pBlack"].light.color = Color.White;
            particles["light_pBlack"].light.size = 2f;
            particles["light_pBlack"].light.flicker = 0f;
            particles["light_pBlack"].light.texture = "krypton";
            particles["light_pBlack"].light.palette = "pBlack";
            particles["light_pBlack"].scaleLightSizeWithScale = true;
            particles["light_pBlack"].scaleVeloc = -10f;

            // A 22x22 source centered at (11,11), playing once and ignoring darkness.
            particles.Add("tileSelector_select", new drawOrderFX("tileSelector_select", "tileSelector_select", Vector2.Zero, new Rectangle(0, 0, 22, 22), Color.White, 0, new Vector2(11, 11), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.04f, 0f, 0.2f, 0f, 0f, 0f, 0, 0, 0f));
			particles["tileSelector_select"].ignoreDarkness = true;
			particles["tileSelector_select"].loop = false;

            // Origin (8,0) is the top-center of the 16x16 source. statDownArrow below uses the
            // same numbers.
            particles.Add("statUpArrow", new drawOrderFX("statUpArrow", "fx_statUpArrow", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.035f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["statUpArrow"].ignoreDarkness = true;
			particles["statUpArrow"].loop = false;
            particles.Add("statDownArrow", new drawOrderFX("statDownArrow", "fx_statDownArrow", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 0), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0.035f, 0f, 0.5f, 0f, 0f, 0f, 0, 0, 0f));
			particles["statDownArrow"].ignoreDarkness = true;
			particles["statDownArrow"].loop = false;

            // Origin (3,28) lies below the bottom of the 20-pixel-tall source, so the image sits
            // entirely above its anchor point. question below uses the same origin on a 16x16
            // source.
            particles.Add("exclamation", new drawOrderFX("exclamation", "fx_!", Vector2.Zero, new Rectangle(0, 0, 20, 20), Color.White, 0, new Vector2(3, 28), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0f, 0f, 1, 0f, 0f, 0f, 0, 0, 0f));
            particles["exclamation"].ignoreDarkness = true;
            // A fourth number of 7 with trailing values 0, 20, -28; the entry ignores darkness and
            // plays once.
            particles.Add("exclaim_red", new drawOrderFX("exclaim_red", "fx_exclaim_red", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.05f, 0f, 7, 0f, 0f, 0f, 0, 20, -28));
			particles["exclaim_red"].ignoreDarkness = true;
			particles["exclaim_red"].loop = false;
            particles.Add("question", new drawOrderFX("question", "fx_question", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(3, 28), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0f, 0f, 1, 0f, 0f, 0f, 0, 0, 0f));
            particles["question"].ignoreDarkness = true;

            // The third number after the Vector2 pair is the int 0 here instead of 0f; the value
            // is the same.
            particles.Add("coinflash", new drawOrderFX("coinflash", "fx_coinflash", Vector2.Zero, new Rectangle(0, 0, 25, 25), Color.White, 0, new Vector2(12, 12), 1, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1, 0.045f, 0, 0.63f, 0f, 0f, 0f, 0, 0, 0f));
            particles["coinflash"].ignoreDarkness = true;

            // The five skill_ entries share all sprite numbers, including trailing values 0, -400,
            // -50. They differ only in their strings and light color.
            particles.Add("skill_Fire", new drawOrderFX("skill_Fire", "skill_Fire", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, -400, -50));
            particles["skill_Fire"].ignoreDarkness = true;
            particles["skill_Fire"].light.color = Color.Red;
            particles["skill_Fire"].light.size = 0.4f;
            particles["skill_Fire"].light.flicker = 0.05f;
            particles["skill_Fire"].light.texture = "lightmask";
            // The same setup as skill_Fire with a blue light.
            particles.Add("skill_Ice", new drawOrderFX("skill_Ice", "skill_Ice", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, -400, -50));
            particles["skill_Ice"].ignoreDarkness = true;
            particles["skill_Ice"].light.color = Color.Blue;
            particles["skill_Ice"].light.size = 0.4f;
            particles["skill_Ice"].light.flicker = 0.05f;
            particles["skill_Ice"].light.texture = "lightmask";
            // The same setup as skill_Fire with a yellow light.
            particles.Add("skill_Elec", new drawOrderFX("skill_Elec", "skill_Elec", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, -400, -50));
            particles["skill_Elec"].ignoreDarkness = true;
            particles["skill_Elec"].light.color = Color.Yellow;
            particles["skill_Elec"].light.size = 0.4f;
            particles["skill_Elec"].light.flicker = 0.05f;
            particles["skill_Elec"].light.texture = "lightmask";
            // The same setup as skill_Fire with a white light.
            particles.Add("skill_Wind", new drawOrderFX("skill_Wind", "skill_Wind", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, -400, -50));
            particles["skill_Wind"].ignoreDarkness = true;
            particles["skill_Wind"].light.color = Color.White;
            particles["skill_Wind"].light.size = 0.4f;
            particles["skill_Wind"].light.flicker = 0.05f;
            particles["skill_Wind"].light.texture = "lightmask";
            // The same setup as skill_Fire with a purple light.
            particles.Add("skill_Ruin", new drawOrderFX("skill_Ruin", "skill_Ruin", Vector2.Zero, new Rectangle(0, 0, 16, 16), Color.White, 0, new Vector2(8, 8), 1f, SpriteEffects.None, 0f, Vector2.Zero, Vector2.Zero, 1f, 0f, 0f, 1f, 0f, 0f, 0f, 0, -400, -50));
            particles["skill_Ruin"].ignoreDarkness = true;
            particles["skill_Ruin"].light.color = Color.Purple;
            particles["skill_Ruin"].light.size = 0.4f;
            particles["skill_Ruin"].light.flicker = 0.05f;
            particles["skill_Ruin"].light.texture = "lightmask";

        }
    }
}
