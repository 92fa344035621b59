/*
 * Holds one drawable piece of an actor's body: its IDs, the part it hangs from, its sprite, its
 * per-frame transform and its render flags. The sprite is stored as an index into Game1's texture
 * tables, and the property converts between that index and a texture name. getSourceRect picks the
 * rectangle to draw from the sprite sheet. The column comes from the frame number. The row comes
 * either from wrapping a long strip onto further rows or from the facing rotation, with the number
 * of rotation rows judged by how many frame-heights tall the texture is.
 * BodyStructure.makeNewBodyParts creates parts from a template, and the copy constructor
 * duplicates one part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    public class BodyPart
    {
        public string partID; //this is the main ID of the entire part, with all animations and frames combined (e.g. leftHand).
        public string partID_animAlias = ""; //this is the shortened ID you use in animations (e.g. "hand" for "leftHand").  If you don't specify this, the full part ID is assumed.
        public string connectedTo;
        /// <summary>
        /// The getter looks the name up from spriteIDnum in Game1.textures_IDs_reverse. The setter
        /// maps a name to its index, and any name not in Game1.textures_IDs is replaced by "pixel",
        /// so the index always refers to a registered texture.
        /// </summary>
        public string sprite
        {
            get
            {
                return Game1.textures_IDs_reverse[spriteIDnum];
            }
            set
            {
                if (!Game1.textures_IDs.ContainsKey(value))
                    value = "pixel";

                spriteIDnum = Game1.textures_IDs[value];
            }
        }
        /// <summary>
        /// Index into Game1.textures_array, which getSourceRect reads for the sheet's size.
        /// </summary>
        public int spriteIDnum;
        public Vector2 origin = Vector2.Zero; //This is the location within the bodypart's sprite that it's anchored to. (0,0) places this bodypart's sprite at the top corner.
        public bool useFacingRotRows = true;
        public Vector2 spriteSizeMod = Vector2.Zero; //This increases (or decreases, if negative) the height/width of the sprite source rect by this amount.  For example, a frame height offset of -1 will decrease the height of each frame by 1 pixel, which  might matter to certain image formats if the sprite is several frames long.

        public Vector2 position;
        public Vector2 offset;
        public float facingRot;
        public float rotation;
        public float depth = 0;
        public int frame;

        public SpriteEffects sprEffect = SpriteEffects.None;
        public bool ignoreDarkness = false;
        public bool ignorePalettes = false;
        public bool rotateWithConnectedTo = true;
        /// <summary>
        /// Stays -1 unless set. makeNewBodyParts gives trailing parts the indices 0, 1, 2 and so
        /// on, in the order the parts were added.
        /// </summary>
        public int trailBehind = -1;
        public bool solidCollision = false;
        public bool protectedFromAvs = false;

        public string paletteOverride = "";

        public Formula fReq = null; //optional to use formula to determine whether this part renders
        public bool fReq_lastCalc = false;
        /// <summary>
        /// Stays -1 unless BodyStructure maps a required AV ID to that AV's IDnum.
        /// </summary>
        public int avIndexReq = -1;

        /// <summary>
        /// Every constructor creates a new draw-order texture, so a cloned part never shares this
        /// draw state with its source.
        /// </summary>
        public drawOrderTexture dT;

        public BodyPart()
        {
            partID = "";
            connectedTo = "";
            position = Vector2.Zero;
            offset = Vector2.Zero;
            facingRot = 0;
            rotation = 0;
            frame = 0;
            sprite = "";

            dT = new drawOrderTexture("", Vector2.Zero, Color.White, 0, 0, "", "", "", false);
        }

        /// <summary>
        /// A part with no given origin is anchored at Game1.tileCenter. A part with no
        /// spriteSizeMod keeps Vector2.Zero, so frames keep their passed size.
        /// </summary>
        public BodyPart(string partID, string connectedTo, string sprite, bool ignoreDarkness = false, bool rotateWithConnectedTo = true, int trailBehind = -1, bool solidCollision = false, bool protectedFromAvs = false, Vector2? origin = null, Vector2? spriteSizeMod = null, Vector2? collisionsOffset = null, bool ignorePalettes= false, string paletteOverride = "")
        {
            this.partID = partID;
            this.connectedTo = connectedTo;
            position = Vector2.Zero;
            offset = Vector2.Zero;

            if (origin != null)
                this.origin = (Vector2)origin;
            else
                this.origin = Game1.tileCenter;

            facingRot = 0;
            rotation = 0;
            frame = 0;
            this.sprite = sprite;

            this.ignoreDarkness = ignoreDarkness;
            this.ignorePalettes = ignorePalettes;
            this.rotateWithConnectedTo = rotateWithConnectedTo;
            this.trailBehind = trailBehind;
            this.solidCollision = solidCollision;
            this.protectedFromAvs = protectedFromAvs;

            if (spriteSizeMod != null)
                this.spriteSizeMod = (Vector2)spriteSizeMod;

            this.paletteOverride = paletteOverride;

            dT = new drawOrderTexture("", Vector2.Zero, Color.White, 0, 0, "", "", "", false);
        }

        /// <summary>
        /// Copies the layout and flags. The sprite is assigned through the property and so is
        /// looked up again by name. fReq is the same Formula object as in cloneFrom.
        /// </summary>
        public BodyPart(BodyPart cloneFrom)
        {
            partID = cloneFrom.partID;
            partID_animAlias = cloneFrom.partID_animAlias;
            connectedTo = cloneFrom.connectedTo;
            position = cloneFrom.position;
            offset = cloneFrom.offset;
            origin = cloneFrom.origin;
            facingRot = cloneFrom.facingRot;
            rotation = cloneFrom.rotation;
            frame = cloneFrom.frame;
            sprite = cloneFrom.sprite;
            fReq = cloneFrom.fReq;
            avIndexReq = cloneFrom.avIndexReq;

            ignoreDarkness = cloneFrom.ignoreDarkness;
            ignorePalettes = cloneFrom.ignorePalettes;
            rotateWithConnectedTo = cloneFrom.rotateWithConnectedTo;
            trailBehind = cloneFrom.trailBehind;
            solidCollision = cloneFrom.solidCollision;
            protectedFromAvs = cloneFrom.protectedFromAvs;

            spriteSizeMod = cloneFrom.spriteSizeMod;
            useFacingRotRows = cloneFrom.useFacingRotRows;
            paletteOverride = cloneFrom.paletteOverride;

            dT = new drawOrderTexture("", Vector2.Zero, Color.White, 0, 0, "", "", "", false);
        }

        /// <summary>
        /// Both frame dimensions first receive spriteSizeMod, for example a 32-pixel frame with X =
        /// -1 becomes 31 wide. The column offset is then frame * width before any row is chosen.
        /// </summary>
        public Rectangle getSourceRect(int frameWidth, int frameHeight, int frame, float fRot)
        {
            frameWidth += (int)spriteSizeMod.X;
            frameHeight += (int)spriteSizeMod.Y;

            Rectangle sourceRect = new Rectangle(frame * frameWidth, 0, frameWidth, frameHeight);

            int row = 0;

            // When spriteIDnum is past the texture array's length, the frame's unrowed rectangle
            // is returned without reading the texture.
            if (Game1.textures_array.Length < spriteIDnum)
                return sourceRect;

            // With facing rows, a frame whose start lies at or past the texture width falls back
            // to frame 0. For example, a 128-wide sheet with 32-wide frames maps frame 4 to frame
            // 0.
            if (useFacingRotRows)
                if (Game1.textures_array[spriteIDnum].Width <= frameWidth * frame)
                {
                    frame = 0;
                    sourceRect = new Rectangle(frame * frameWidth, 0, frameWidth, frameHeight);
                }

            // Without facing rows, the sheet is read as a strip that wraps onto further rows. For
            // example, 32-wide frames on a 128-wide sheet put frame 5 at X = 160, which wraps to X
            // = 32 in row 1.
            if (!useFacingRotRows)
            {
                while (sourceRect.X >= Game1.textures_array[spriteIDnum].Width)
                {
                    sourceRect.X -= Game1.textures_array[spriteIDnum].Width;
                    row++;
                }
            }
            else if (Game1.textures_array[spriteIDnum].Bounds.Height == frameHeight)
                sourceRect.Y = 0;
            else if (Game1.textures_array[spriteIDnum].Bounds.Height >= frameHeight * 5)
            {
                // A sheet at least five frames tall has five rotation rows, so the rotation goes
                // through Data.getNearestRot with a step of 45. Row 0 is 90, row 1 is 0 or 180,
                // row 2 is 270, row 3 is 45 or 135, and row 4 is 225 or 315. Any other result
                // leaves row 0. This test must come before the three-row test, because a five-row
                // sheet also passes that one.
                fRot = Data.getNearestRot(fRot, 45, -360);

                if (fRot == 90)
                    row = 0;
                else if (fRot == 0 || fRot == 180)
                    row = 1;
                else if (fRot == 270)
                    row = 2;
                else if (fRot == 45 || fRot == 135)
                    row = 3;
                else if (fRot == 225 || fRot == 315)
                    row = 4;
            }
            else if (Game1.textures_array[spriteIDnum].Bounds.Height >= frameHeight * 3)
            {
                // A three-row sheet uses a step of 90 and has no diagonal rows, so only 90, 0 or
                // 180, and 270 select a row.
                fRot = Data.getNearestRot(fRot, 90, -360);

                if (fRot == 90)
                    row = 0;
                else if (fRot == 0 || fRot == 180)
                    row = 1;
                else if (fRot == 270)
                    row = 2;
            }
            else
            {
                // A two-row sheet only tells one way from the other: a result of 180 selects row 1
                // and anything else stays on row 0.
                fRot = Data.getNearestRot(fRot, 180, -360);

                if (fRot == 180)
                    row = 1;
            }

            // The chosen row becomes the vertical offset. A single-row sheet and the unmatched
            // rotation cases keep row 0, which puts Y at 0.
            sourceRect.Y = row * frameHeight;

            return sourceRect;
        }
    }
}
