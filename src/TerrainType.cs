/*
 * Describes one kind of map terrain: how it is drawn (sprite number, sprite layout kind, palette
 * channels, offsets, depth, flip) and how it behaves in play (move cost, blocking flags, swimming,
 * flying and teleport rules, element reactions). A type is built from constructor arguments, from
 * a key/value dictionary, or by copying an existing type under a new ID, number and free color.
 * Static timers advanced by UpdateAnimations drive shared frame counters, which getSourceRect and
 * getSprOffsetBasedOnXY read to turn a sprite number and tile coordinates into a cell of the
 * terrain texture sheet. ToString either writes a short tooltip description or writes key=value
 * pairs using the same keys the dictionary constructor reads. changeID and changeColor keep the
 * Data lookup tables, the build menu and the current zone consistent when a type is renamed or
 * recolored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Tactics
{
    /// <summary>
    /// Instances are looked up in Data.terrainTypes by ID, in Data.terrainTypesByColor by color and
    /// in Data.terrainTypes_array by IDnum; changeID and changeColor update the first two tables in
    /// place.
    /// </summary>
    public class TerrainType
    {

        //used to save / load
        public string ID;
        /// <summary>
        /// Index into Data.terrainTypes_array. getSourceRect treats 0 as "no type" and skips the
        /// per-type offset steps for it. ToString does not write this value.
        /// </summary>
        public int IDnum;
        public string texture = "terrain";
        /// <summary>
        /// Set from Data.terrainTypesIndex in every constructor and never copied from a clone
        /// source.
        /// </summary>
        internal int textureIndex = 0;
        public string name = "";
        public int sprite;
        /// <summary>
        /// -1 means "same as sprite". The dictionary and copy constructors replace -1 with sprite;
        /// the argument constructor leaves it at -1.
        /// </summary>
        public int buildSelectSprite = -1;
        public string buildMarkerText = "";
        public string journalID = "";
        /// <summary>
        /// Every constructor overwrites this for the wallSet48 variants (columns + 2) and for
        /// wallSet16/wallSet20 (columns + 1). With a 16-column sheet, for example, wallSet48 gets
        /// 18, which is one row down and two cells across.
        /// </summary>
        public int defaultSpriteOffset = 0;

        /// <summary>
        /// Any style other than none makes needsToChangeWhenAdjacentTileChanges return true,
        /// whatever the spriteType.
        /// </summary>
        public int dynamicWallSetSprite = 1; // if there is more of these dependent style textures in the same terrain group
        public wallSetStyle dynamicWallSetStyle = wallSetStyle.none;

        public int heightMod = 0;
        public int heightMod_actor = 0;
        public int sideSprite = 3;
        public int sideSpriteYMod = 0;

        /// <summary>
        /// Scale the per-tile offset in getSprOffsetBasedOnXY. For wind-based animated12 types,
        /// getSourceRect ignores these values and picks multipliers from the wind direction.
        /// </summary>
        public float spriteXOffsetMult = 1;
        public float spriteYOffsetMult = 1;
        /// <summary>
        /// Period, in tiles, of the position-based sprite offset on each axis; 0 or less turns the
        /// offset off for that axis.
        /// </summary>
        public int spriteXOffsetModulo = 0;
        public int spriteYOffsetModulo = 0;
        /// <summary>
        /// When nonzero, the X offset rises to this value and then folds back down, giving a wave
        /// instead of a sawtooth.
        /// </summary>
        public int spriteXOffsetWaveApex = 0;
        /// <summary>
        /// In this class these are only compared, in needsToChangeWhenZoneLoads, where differing
        /// values mean the sprite must be re-picked on zone load, and written out by ToString.
        /// </summary>
        public int spriteOffsetRandomMin = 0;
        public int spriteOffsetRandomMax = 0;
        public int spriteOffsetRandomMult = 1;
        /// <summary>
        /// ToString writes the member name, so renaming a member changes the saved text. The
        /// numeric values are explicit and are not sequential.
        /// </summary>
        public enum SpriteType
        {
            none = -1,
            single = 0,
            animated2 = 1,
            animated4 = 2,
            animated8 = 228,
            animated12 = 229,
            animated12_irregular = 2229,
            animated12_windBased = 2299,
            animated12_windBased_irregular = 22999,
            wallSet48 = 3,
            wallSet48_noScaleY_96down = 301,
            wallSet48_random2 = 302,
            wallSet16 = 4,
            wallSet16_random2 = 402,
            wallSet20 = 5,
            wallSet3 = 6,
            wallSet3NS = 7,
            ledgeSet_North = 30,
            ledgeSet_South = 31,
            ledgeSet_East = 32,
            ledgeSet_West = 33,
            slopeBasedWallSet9_North = 8,
            slopeBasedWallSet9_South = 9,
            slopeBasedWallSet9_East = 10,
            slopeBasedWallSet9_West = 11,
            animated2Slow = 24,
            animated4Slow = 25,
            animated8Slow = 26,
            animated16Slow = 27,
            animated8Med = 266,
            picture = 36,
            picture2x2 = 37,
            picture2x2_animated8 = 38,
            picture3x3 = 39
        };
        public SpriteType spriteType = SpriteType.single;
        public string terrainGroup = "";

        /// <summary>
        /// Shared by all terrain types. Each clock adds elapsed time times its speed to its timer
        /// and steps its frame when the timer reaches 1.
        /// </summary>
        public static float terrainAnimSpeed = 6;
        public static float terrainAnimTimer = 0;
        public static int terrainAnimFrame = 0;

        public static float terrainAnimSpeedMed = 3.2f;
        public static float terrainAnimTimerMed = 0;
        public static int terrainAnimFrameMed = 0;

        public static float terrainAnimSpeedSlow = 2;
        public static float terrainAnimTimerSlow = 0;
        public static int terrainAnimFrameSlow = 0;

        public static float terrainAnimSpeedFast = 20;
        public static float terrainAnimTimerFast = 0;
        public static int terrainAnimFrameFast = 0;

        public static float terrainAnim12Speed = 18;
        public static float terrainAnim12Timer = 0;
        public static int terrainAnim12Frame = 0;

        /// <summary>
        /// Drive the pause between 12-frame cycles for irregular animations: delay counts frame
        /// steps since the pause began, and total is the pause length in steps.
        /// </summary>
        public static int terrainAnim12Frame_delay = 0;
        public static int terrainAnim12Frame_delay_total = 0;
        public static bool terrainAnim12Frame_delaying = false;
        public string animation = "";
        /// <summary>
        /// -1 means none. Any other value indexes Data.constantAnimators, and getSourceRect adds
        /// that animator's current keyframe frame to the sprite number.
        /// </summary>
        internal int constantAnimatorIndex = -1;
        public bool useIrregularAnim = false;

        /// <summary>
        /// When true, needsToChangeWhenAdjacentTileChanges returns false outside build mode once
        /// the first game has loaded, unless a new save is loading.
        /// </summary>
        public bool onlyUpdateTileSpriteIDInBuildMode = false;
        
        public Element terrainElement = Element.none;
        public bool blockLoE = false;
        public bool blockLoS = false;
        public bool blockLight = false;
        /// <summary>
        /// The dictionary constructor turns a value exactly equal to .1 into 1, so loaded types get
        /// 1 as their effective default. The other constructors keep .1.
        /// </summary>
        public float blockLightEdgeAdjust = .1f;
        public float moveCost = 1f;
        public bool blockWalking = false;
        public bool blockJumping = false;
        public bool blockItems = false;
        public int fallAngle = -1; // not technically terrain, but end of track...

        public bool canSwimIn = false;
        public bool canFlyOver = true;
        public bool canTeleportOver = true;

        public bool reflective = false;
        public bool showBackground = false;
        public bool transparent = false;


        //drawn under special offset:
        public string typeToDrawUnderThisTile = "";
        public int drawOffsetTileUnderThisTileX = 0;
        public int drawOffsetTileUnderThisTileY = 0;

        //palette modifications:
        public string pR = "";
        public string pG = "";
        public string pB = "";
        /// <summary>
        /// Cleared by refreshPaletteData when any channel names a zone palette or an entry in one
        /// of the animated palette tables.
        /// </summary>
        public bool staticPalettes = true;
        public int pRi = 0;
        public int pGi = 1;
        public int pBi = 2;

        public float depthMod = 0.0f;
        public float depthMod_typeUnder = 0.0f;
        public float rotation = 0.0f;
        public SpriteEffects flip = SpriteEffects.None;

        /// <summary>
        /// Key into Data.terrainTypesByColor. The copy constructor searches for a color that is not
        /// already taken, and changeColor refuses one that is.
        /// </summary>
        public XnaColor color;
        /// <summary>
        /// Transparent means no checkerboard color. ToString omits the R_checkerboard keys in that
        /// case.
        /// </summary>
        public XnaColor checkerboardColor;

        public Light light;
        /// <summary>
        /// ToString writes this list only when it has entries.
        /// </summary>
        public List<int> canJumpOverFromAngle;
        public List<ElementReaction> reactions;
        public bool reactionsCauseTerrainFX = true;
        public List<string> treatAsSameGroup;


        #region Constructors

        /// <summary>
        /// Does not call refreshPaletteData, so pRi/pGi/pBi keep 0, 1 and 2 and staticPalettes
        /// stays true. Also leaves IDnum and buildSelectSprite at their field defaults.
        /// </summary>
        public TerrainType(string ID = "", string name = "", int sprite = 0, SpriteType spriteType = SpriteType.single, Element terrainElement = Element.none,
            float moveCost = 1, bool blockLoE = false, bool blockLoS = false, bool blockWalking = false, bool blockJumping = false,
            bool canSwimIn = false, bool canFlyOver = true, bool canTeleportOver = true)
        {
            this.ID = ID;
            this.name = name;
            this.sprite = sprite;
            this.spriteType = spriteType;

            this.terrainElement = terrainElement;
            this.moveCost = moveCost;
            this.blockLoE = blockLoE;
            this.blockLoS = blockLoS;
            this.blockWalking = blockWalking;
            this.blockJumping = blockJumping;

            this.canSwimIn = canSwimIn;
            this.canFlyOver = canFlyOver;
            this.canTeleportOver = canTeleportOver;

            color = XnaColor.White;
            checkerboardColor = XnaColor.Transparent;
            light = Light.None;
            reactions = new List<ElementReaction>();
            treatAsSameGroup = new List<string>();
            canJumpOverFromAngle = new List<int>();

            // Must follow the spriteType assignment, since the offset depends on it. The same
            // block closes the other two constructors.
            if (spriteType == SpriteType.wallSet48 || spriteType == SpriteType.wallSet48_random2 || spriteType == SpriteType.wallSet48_noScaleY_96down)
                defaultSpriteOffset = Data.terrainTextureColumns + 2;
            else if (spriteType == SpriteType.wallSet16 || spriteType == SpriteType.wallSet16_random2)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;
            else if (spriteType == SpriteType.wallSet20)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;

            textureIndex = Data.terrainTextureIndex;
        }

        public TerrainType(Dictionary<string, string> v)
        {
            
            textureIndex = Data.terrainTextureIndex;
            light = Light.None;
            reactions = new List<ElementReaction>();
            treatAsSameGroup = new List<string>();
            canJumpOverFromAngle = new List<int>();
            DataManager.createObjectFromDict<TerrainType>(this, v);
            if (buildSelectSprite == -1)
                buildSelectSprite = sprite;
            if (blockLightEdgeAdjust == .1f) //changed default
                blockLightEdgeAdjust = 1;
            // R, G and B are required. A missing key throws KeyNotFoundException, and a value
            // outside 0–255 (for example 256) makes byte.Parse throw OverflowException. Alpha is
            // always 255.
            color = new XnaColor(byte.Parse(v["R"]), byte.Parse(v["G"]), byte.Parse(v["B"]), (byte)255);
            checkerboardColor = XnaColor.Transparent;
            // Only R_checkerboard is tested for, so when it is present, G_checkerboard and
            // B_checkerboard must be present too.
            if (v.ContainsKey("R_checkerboard"))
                checkerboardColor = new XnaColor(byte.Parse(v["R_checkerboard"]), byte.Parse(v["G_checkerboard"]), byte.Parse(v["B_checkerboard"]), (byte)255);

            // Only "True" has an effect: it sets a vertical flip. "False" or a missing key leaves
            // flip at None.
            if (v.ContainsKey("flip"))
                if (Boolean.Parse(v["flip"]))
                    flip = SpriteEffects.FlipVertically;

            // Once any channel names a palette, the blank ones are filled with the default channel
            // names before the names are resolved.
            if (pR != "" || pG != "" || pB != "")
            {
                if (pR == "")
                    pR = "pR";
                if (pG == "")
                    pG = "pG";
                if (pB == "")
                    pB = "pB";
            }

            // Must run after the names are final, because it turns them into indices and sets
            // staticPalettes.
            refreshPaletteData();

            if (spriteType == SpriteType.wallSet48 || spriteType == SpriteType.wallSet48_random2 || spriteType == SpriteType.wallSet48_noScaleY_96down)
                defaultSpriteOffset = Data.terrainTextureColumns + 2;
            else if (spriteType == SpriteType.wallSet16 || spriteType == SpriteType.wallSet16_random2)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;
            else if (spriteType == SpriteType.wallSet20)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;
        }

        /// <summary>
        /// Copies the drawing and behavior settings of cloneFrom under a new ID and number. The
        /// color is moved to the first free one found, and the palette indices are resolved again.
        /// </summary>
        public TerrainType(TerrainType cloneFrom, string newID, int newIDnum, XnaColor newColor)
        {
            textureIndex = Data.terrainTextureIndex;
            ID = newID;
            IDnum = newIDnum;
            texture = cloneFrom.texture;
            name = cloneFrom.name;
            sprite = cloneFrom.sprite;
            buildSelectSprite = cloneFrom.buildSelectSprite;
            buildMarkerText = cloneFrom.buildMarkerText;
            journalID = cloneFrom.journalID;
            defaultSpriteOffset = cloneFrom.defaultSpriteOffset;
            sideSprite = cloneFrom.sideSprite;
            heightMod = cloneFrom.heightMod;
            heightMod_actor = cloneFrom.heightMod_actor;
            sideSpriteYMod = cloneFrom.sideSpriteYMod;

            dynamicWallSetSprite = cloneFrom.dynamicWallSetSprite;
            dynamicWallSetStyle = cloneFrom.dynamicWallSetStyle;

            spriteXOffsetModulo = cloneFrom.spriteXOffsetModulo;
            spriteYOffsetModulo = cloneFrom.spriteYOffsetModulo;
            spriteXOffsetMult = cloneFrom.spriteXOffsetMult;
            spriteYOffsetMult = cloneFrom.spriteYOffsetMult;
            spriteXOffsetWaveApex = cloneFrom.spriteXOffsetWaveApex;
            spriteOffsetRandomMin = cloneFrom.spriteOffsetRandomMin;
            spriteOffsetRandomMax = cloneFrom.spriteOffsetRandomMax;
            spriteOffsetRandomMult = cloneFrom.spriteOffsetRandomMult;

            useIrregularAnim = cloneFrom.useIrregularAnim;

            onlyUpdateTileSpriteIDInBuildMode = cloneFrom.onlyUpdateTileSpriteIDInBuildMode;

            animation = cloneFrom.animation;
            constantAnimatorIndex = cloneFrom.constantAnimatorIndex;
            spriteType = cloneFrom.spriteType;

            terrainElement = cloneFrom.terrainElement;
            moveCost = cloneFrom.moveCost;
            blockLightEdgeAdjust = cloneFrom.blockLightEdgeAdjust;

            // A new list, so adding or removing entries on the copy leaves the source's list
            // unchanged. The same holds for reactions and treatAsSameGroup.
            canJumpOverFromAngle = new List<int>(cloneFrom.canJumpOverFromAngle);
            fallAngle = cloneFrom.fallAngle;

            drawOffsetTileUnderThisTileX = cloneFrom.drawOffsetTileUnderThisTileX;
            drawOffsetTileUnderThisTileY = cloneFrom.drawOffsetTileUnderThisTileY;
            typeToDrawUnderThisTile = cloneFrom.typeToDrawUnderThisTile;

            blockLoE = cloneFrom.blockLoE;
            blockLoS = cloneFrom.blockLoS;
            blockLight = cloneFrom.blockLight;
            blockWalking = cloneFrom.blockWalking;
            blockJumping = cloneFrom.blockJumping;
            blockItems = cloneFrom.blockItems;

            canSwimIn = cloneFrom.canSwimIn;
            canFlyOver = cloneFrom.canFlyOver;
            canTeleportOver = cloneFrom.canTeleportOver;

            reflective = cloneFrom.reflective;
            transparent = cloneFrom.transparent;
            showBackground = cloneFrom.showBackground;
            
            depthMod = cloneFrom.depthMod;
            rotation = cloneFrom.rotation;
            flip = cloneFrom.flip;

            terrainElement = cloneFrom.terrainElement;
            terrainGroup = cloneFrom.terrainGroup;

            pR = cloneFrom.pR;
            pG = cloneFrom.pG;
            pB = cloneFrom.pB;

            // Built from the entry registered under cloneFrom.ID in Data.terrainTypes rather than
            // from cloneFrom itself. That ID must be in the table, or the indexer throws.
            light = new Light(ref Data.terrainTypes[cloneFrom.ID].light); //in case of combo/combo2 combination bs
            reactions = new List<ElementReaction>(cloneFrom.reactions);
            treatAsSameGroup = new List<string>(cloneFrom.treatAsSameGroup);

            if (buildSelectSprite == -1)
                buildSelectSprite = sprite;
            // Steps the color until no registered type uses it: first R, then G once R is 255,
            // then B. For example, a taken (10,20,30) becomes (11,20,30), and a taken (255,40,0)
            // becomes (255,41,0). A taken (255,255,255) resets every 255 channel to 1, giving
            // (1,1,1). The loop only reads the table and does not register the chosen color. Color
            // is a struct, so the caller's value is not changed.
            while (Data.terrainTypesByColor.ContainsKey(newColor))
            {
                if (newColor.R < 255)
                    newColor.R++;
                else if (newColor.G < 255)
                    newColor.G++;
                else if (newColor.B < 255)
                    newColor.B++;
                else
                {
                    if (newColor.R == 255)
                        newColor.R = (byte)1;
                    if (newColor.G == 255)
                        newColor.G = (byte)1;
                    if (newColor.B == 255)
                        newColor.B = (byte)1;
                }
            }
            color = newColor;
            checkerboardColor = cloneFrom.checkerboardColor;

            if (pR != "" || pG != "" || pB != "")
            {
                if (pR == "")
                    pR = "pR";
                if (pG == "")
                    pG = "pG";
                if (pB == "")
                    pB = "pB";
            }

            refreshPaletteData();

            if (spriteType == SpriteType.wallSet48 || spriteType == SpriteType.wallSet48_random2 || spriteType == SpriteType.wallSet48_noScaleY_96down)
                defaultSpriteOffset = Data.terrainTextureColumns + 2;
            else if (spriteType == SpriteType.wallSet16 || spriteType == SpriteType.wallSet16_random2)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;
            else if (spriteType == SpriteType.wallSet20)
                defaultSpriteOffset = Data.terrainTextureColumns + 1;
        }
        #endregion

        /// <summary>
        /// Call once per frame. The `%= 1` keeps only the fraction, so a clock steps at most one
        /// frame per call. For example, speed 6 with two 0.1 updates takes the timer 0.6, then 1.2,
        /// which steps the frame and leaves 0.2. Fast at speed 20 with a 0.15 update reaches 3.0
        /// but still steps only once. Counter ranges: normal 0–3, slow 0–7, fast 0–3, medium 0–7.
        /// </summary>
        public static void UpdateAnimations(float elapsedTime)
        {
            //terrain sprite animation -- all animations from same source for same FPS
            terrainAnimTimer += elapsedTime * terrainAnimSpeed;
            if (terrainAnimTimer >= 1)
            {
                terrainAnimTimer %= 1;
                terrainAnimFrame++;
                if (terrainAnimFrame >= 4)
                    terrainAnimFrame = 0;
            }

            terrainAnimTimerSlow += elapsedTime * terrainAnimSpeedSlow;
            if (terrainAnimTimerSlow >= 1)
            {
                terrainAnimTimerSlow %= 1;
                terrainAnimFrameSlow++;
                if (terrainAnimFrameSlow >= 8)
                    terrainAnimFrameSlow = 0;
            }

            terrainAnimTimerFast += elapsedTime * terrainAnimSpeedFast;
            if (terrainAnimTimerFast >= 1)
            {
                terrainAnimTimerFast %= 1;
                terrainAnimFrameFast++;
                if (terrainAnimFrameFast >= 4)
                    terrainAnimFrameFast = 0;
            }

            terrainAnimTimerMed += elapsedTime * terrainAnimSpeedMed;
            if (terrainAnimTimerMed >= 1)
            {
                terrainAnimTimerMed %= 1;
                terrainAnimFrameMed++;
                if (terrainAnimFrameMed >= 8)
                    terrainAnimFrameMed = 0;
            }

            // The 12-frame clock also counts delay on every step, even when no pause is running.
            terrainAnim12Timer += elapsedTime * terrainAnim12Speed;
            if (terrainAnim12Timer >= 1)
            {
                terrainAnim12Timer %= 1;
                terrainAnim12Frame++;
                terrainAnim12Frame_delay++;
                // At each wrap outside a pause, a new pause length is drawn: 12 times the random
                // result, clamped at 0, so negative draws mean no pause. A draw of 3 gives 36
                // steps. The pause is checked only at wraps, so a total of 36 ends at the third
                // wrap after it starts. The frame counter keeps cycling during the pause;
                // getSprOffsetBasedOnXY is what holds tiles on their base sprite.
                if (terrainAnim12Frame >= 12)
                {
                    terrainAnim12Frame = 0;
                    if (!terrainAnim12Frame_delaying)
                    {
                        terrainAnim12Frame_delay = 0;
                        terrainAnim12Frame_delay_total = 12 * (Game1.random.Next(-5, 5));
                        terrainAnim12Frame_delay_total = Math.Max(terrainAnim12Frame_delay_total, 0);
                        if (terrainAnim12Frame_delay_total > 0)
                            terrainAnim12Frame_delaying = true;
                    }
                    else if (terrainAnim12Frame_delay >= terrainAnim12Frame_delay_total)
                    {
                        terrainAnim12Frame_delaying = false;
                        terrainAnim12Frame_delay_total = 0;
                    }
                }
            }
        }

        #region Source Rect Code

        /// <summary>
        /// Uses the type's own sprite and spriteType at tile (0,0). Since X % modulo is 0 there,
        /// there is no position offset, but the constant animator and the irregular hold still
        /// apply.
        /// </summary>
        public static Rectangle getSourceRect(int IDnum, bool getBuildSprite = false)
        {
            return getSourceRect(Data.terrainTypes_array[IDnum].sprite, 0, 0, IDnum, Data.terrainTypes_array[IDnum].spriteType, getBuildSprite);
        }

        public static Rectangle getSourceRect(int sprite, int X, int Y, int terrainTypeIDnum = 0, SpriteType spriteType = SpriteType.single, bool getBuildSprite = false)
        {
            int spriteNum = sprite;
            if (sprite == -1 && terrainTypeIDnum != 0)
                spriteNum = Data.terrainTypes_array[terrainTypeIDnum].sprite;
            // The base sprite before animation, kept so that the position offsets wrap relative to
            // it and so that the irregular hold and the wind fallback can return to it.
            int sprOrig = spriteNum;

            int constantAnimatorIndex = Data.terrainTypes_array[terrainTypeIDnum].constantAnimatorIndex;
            if (constantAnimatorIndex != -1)
            {
                spriteNum += Data.constantAnimators[constantAnimatorIndex].keyframe.frame;
            }

            bool default_localAnimated12_on = true;
            int sprOffsetByMult = 0;
            if (terrainTypeIDnum != 0)
            {
                if (getBuildSprite)
                    spriteNum = Data.terrainTypes_array[terrainTypeIDnum].buildSelectSprite;
                float default_sprXMult = Data.terrainTypes_array[terrainTypeIDnum].spriteXOffsetMult;
                float default_sprYMult = Data.terrainTypes_array[terrainTypeIDnum].spriteYOffsetMult;
                if (spriteType == SpriteType.animated12_windBased || spriteType == SpriteType.animated12_windBased_irregular)
                {
                    switch ((int)Game1.currentGameState.windRot)
                    {
                        case 0:
                            default_sprXMult = 3;
                            default_sprYMult = 8;
                            break;
                        case 45:
                            default_sprXMult = 3;
                            default_sprYMult = 8;
                            break;
                        case 90:
                            default_sprXMult = 1;
                            default_sprYMult = 9;
                            break;
                        case 135:
                            default_sprXMult = 3;
                            default_sprYMult = 5;
                            break;
                        case 180:
                            default_sprXMult = 3;
                            default_sprYMult = 1;
                            break;
                        case 225:
                            default_sprXMult = 3;
                            default_sprYMult = 2;
                            break;
                        case 270:
                            default_sprXMult = 1;
                            default_sprYMult = 3;
                            break;
                        case 315:
                            default_sprXMult = 3;
                            default_sprYMult = 3;
                            break;
                        default:
                            default_sprXMult = 0;
                            default_sprYMult = 0;
                            default_localAnimated12_on = false;
                            break;
                    }
                }

                // sprOffsetByMult is passed by value as 0, so inside the call it holds only the
                // offset added there. The call updates spriteNum alone.
                getSprOffsetBasedOnXY(X, Y, ref spriteNum, sprOffsetByMult, sprOrig, Data.terrainTypes_array[terrainTypeIDnum].spriteXOffsetModulo,
                    Data.terrainTypes_array[terrainTypeIDnum].spriteYOffsetModulo,
                    default_sprXMult, default_sprYMult, Data.terrainTypes_array[terrainTypeIDnum].spriteXOffsetWaveApex,
                    Data.terrainTypes_array[terrainTypeIDnum].useIrregularAnim);
            }
            if (!default_localAnimated12_on)
                spriteNum = sprOrig;

            // Sheet cells are spaced tileSize + 1 pixels apart on both axes. For example, with
            // tileSize 16 and 16 columns, sprite 37 is column 5, row 2, giving x 85, y 34 and a
            // 16×16 rectangle.
            float tileMult = Game1.tileSize + 1;
            float texMult = Game1.tileSize + 1;

            Rectangle default_returnThis = new Rectangle((int)((spriteNum % Data.terrainTextureColumns) * tileMult), (int)(Math.Floor((float)(spriteNum / Data.terrainTextureColumns)) * texMult), (int)Game1.tileSize, (int)Game1.tileSize);

            return default_returnThis;
        }

        /// <summary>
        /// Adds a tile-position offset to spriteNum, wrapped so it stays within one period of
        /// sprOrig. For example, with sprOrig 10, X modulo 4, multiplier 3 and X=3: 3 × 3 = 9,
        /// giving 19, which is lowered by 4 twice to 11. C# % keeps the sign of X, so a negative X
        /// gives a negative offset, and the loops leave that alone.
        /// </summary>
        public static void getSprOffsetBasedOnXY(int X, int Y, ref int spriteNum, int sprOffsetByMult, int sprOrig, int spriteXOffsetModulo, 
            int spriteYOffsetModulo, float sprXMult, float sprYMult, int spriteXOffsetWaveApex, bool useIrregularTiming)
        {
            if (spriteXOffsetModulo > 0)
            {
                int xModulated = (int)((X % spriteXOffsetModulo) * sprXMult);
                if (spriteXOffsetWaveApex != 0)
                {
                    // Folds values at or above the apex back down. For example, with apex 3 and a
                    // value of 4, the result is 3 − (4 − 3) = 2.
                    if (xModulated >= spriteXOffsetWaveApex)
                        xModulated = spriteXOffsetWaveApex - (xModulated - spriteXOffsetWaveApex);
                }
                spriteNum += (xModulated);
                sprOffsetByMult += (xModulated);
                while (spriteNum >= sprOrig + spriteXOffsetModulo)
                {
                    spriteNum -= spriteXOffsetModulo;
                }
                if (spriteXOffsetWaveApex != 0)
                {
                    while (spriteNum >= sprOrig + spriteXOffsetWaveApex)
                    {
                        spriteNum -= spriteXOffsetWaveApex;
                    }
                }
            }
            if (spriteYOffsetModulo > 0)
            {
                int yModulated = (int)((Y % spriteYOffsetModulo) * sprYMult);
                spriteNum += (yModulated);
                sprOffsetByMult += (yModulated);
                while (spriteNum >= sprOrig + spriteYOffsetModulo)
                {
                    spriteNum -= spriteYOffsetModulo;
                }
            }
            #region more animation
            // Maps the offset into 1–12 for positive values and leaves 0 at 0. For example, 24
            // becomes 12 and 13 becomes 1.
            int effSprOffsetByMult = 12;
            if (sprOffsetByMult % effSprOffsetByMult == 0 && sprOffsetByMult > 0)
                sprOffsetByMult = effSprOffsetByMult;
            else
                sprOffsetByMult %= effSprOffsetByMult;
            // During a pause, tiles show sprOrig while the delay is between 12 − offset and total
            // − offset. With total 36, offset 0 holds from step 12 to 36, and offset 5 holds from
            // 7 to 31, so tiles enter and leave the hold at staggered steps.
            if (useIrregularTiming)
                if (terrainAnim12Frame_delaying)
                    if (terrainAnim12Frame_delay >= 12 - sprOffsetByMult)
                        if (terrainAnim12Frame_delay <= terrainAnim12Frame_delay_total - sprOffsetByMult)
                            spriteNum = sprOrig;
            
            #endregion
        }
        #endregion

        

        /// <summary>
        /// Gate first, then by kind: a dynamic wall style gives true, single gives false, and wall
        /// sets, ledges, slopes and pictures give true. The animated kinds fall through to false.
        /// </summary>
        public bool needsToChangeWhenAdjacentTileChanges()
        {
            if (onlyUpdateTileSpriteIDInBuildMode)
                if (Game1.firstGameLoaded)
                    if (InputManager.I.currentMode != InputManager.gameMode.build && !Game1.loading_newSave)
                        return false;

            if (dynamicWallSetStyle != wallSetStyle.none)
                return true;
            else if (spriteType == SpriteType.single)
                return false;
            else if (spriteType == SpriteType.wallSet16
                || spriteType == SpriteType.wallSet16_random2 || spriteType == SpriteType.wallSet20 
                || spriteType == SpriteType.wallSet48 || spriteType == SpriteType.wallSet48_noScaleY_96down
                 || spriteType == SpriteType.wallSet48_random2 || spriteType == SpriteType.wallSet3 || spriteType == SpriteType.wallSet3NS
                || spriteType == SpriteType.ledgeSet_North || spriteType == SpriteType.ledgeSet_East
                || spriteType == SpriteType.ledgeSet_West || spriteType == SpriteType.ledgeSet_South
                || spriteType == SpriteType.slopeBasedWallSet9_North || spriteType == SpriteType.slopeBasedWallSet9_South
                || spriteType == SpriteType.slopeBasedWallSet9_East || spriteType == SpriteType.slopeBasedWallSet9_West
                || spriteType == SpriteType.picture || spriteType == SpriteType.picture2x2
                || spriteType == SpriteType.picture2x2_animated8 || spriteType == SpriteType.picture3x3)
                return true;
            else return false;
        }

        /// <summary>
        /// True for the random-variant wall sets, or when a random offset range is set (min differs
        /// from max).
        /// </summary>
        public bool needsToChangeWhenZoneLoads()
        {

            if (spriteType == SpriteType.wallSet16_random2 || spriteType == SpriteType.wallSet48_random2)
                return true;
            else if (spriteOffsetRandomMin != spriteOffsetRandomMax)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns false when newID is already a key, including when it equals the current ID. The
        /// build menu entry and the zone references are renamed while ID still holds the old value,
        /// and the new key is added before the old one is removed. That old ID must have an entry
        /// in the build grid. IDnum and color are not touched.
        /// </summary>
        public bool changeID(string newID)
        {
            if (Data.terrainTypes.ContainsKey(newID))
            {
                return false;
            }
            else
            {
                InputManager.I.buildTerrain_selectGrid.renameUIPart(this.ID, newID);
                InputManager.I.buildTerrain_selectGrid.uiPartsDict[newID].tooltipTitle = newID;
                Data.terrainTypes.Add(newID, this);
                Data.terrainTypes.Remove(ID);
                ZoneManager.I.z.replaceTerrainType(this.ID, newID);
                ID = newID;
                return true;
            }
        }

        /// <summary>
        /// Returns false when the color is taken, including by this type itself. DataManager is
        /// given the old and new colors before the field changes.
        /// </summary>
        public bool changeColor(XnaColor newColor)
        {
            if (Data.terrainTypesByColor.ContainsKey(newColor))
            {
                return false; 
            }
            else
            {
                Data.terrainTypesByColor.Add(newColor, this);
                Data.terrainTypesByColor.Remove(color);
                DataManager.changeTerrainTypeColor(color, newColor);
                color = newColor;
                return true;
            }
        }

        /// <summary>
        /// Resolves palettes first so the menu receives the normalized names. The tooltip uses the
        /// description form.
        /// </summary>
        public void refreshInputManagerBuildData()
        {
            refreshPaletteData();

            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].tooltipTitle = this.ID;
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].tooltip = this.ToString(true);
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].rotation = this.rotation;
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].pR = this.pR;
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].pG = this.pG;
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].pB = this.pB;
            // terrainTypeIDnum defaults to 0 here, so the per-type steps are skipped and the menu
            // shows the plain cell of buildSelectSprite, plus any constant animator set on entry
            // 0.
            InputManager.I.buildTerrain_selectGrid.uiPartsDict[ID].sourceRect = getSourceRect(this.buildSelectSprite, 0, 0);
        }

        /// <summary>
        /// The default names "pR", "pG" and "pB" must be keys of Data.palettes, or the index
        /// lookups below throw. staticPalettes is rebuilt from true on every call.
        /// </summary>
        void refreshPaletteData()
        {
            if (!Data.palettes.ContainsKey(pR))
                pR = "pR";
            if (!Data.palettes.ContainsKey(pG))
                pG = "pG";
            if (!Data.palettes.ContainsKey(pB))
                pB = "pB";

            pRi = Data.palettes[pR];
            pGi = Data.palettes[pG];
            pBi = Data.palettes[pB];

            staticPalettes = true;
            if (pR.Contains("zone"))
                staticPalettes = false;
            if (pG.Contains("zone"))
                staticPalettes = false;
            if (pB.Contains("zone"))
                staticPalettes = false;
            if (Data.animatedPalettes_originalBytes.ContainsKey(pR) || Data.animatedPalettes_originalBytes.ContainsKey(pG) || Data.animatedPalettes_originalBytes.ContainsKey(pB))
                staticPalettes = false;
            if (Data.animatedPalettes_reqGlobalVar_originalBytes.ContainsKey(pR) || Data.animatedPalettes_reqGlobalVar_originalBytes.ContainsKey(pG) || Data.animatedPalettes_reqGlobalVar_originalBytes.ContainsKey(pB))
                staticPalettes = false;
            if (Data.fastAnimatedPalettes_originalBytes.ContainsKey(pR) || Data.fastAnimatedPalettes_originalBytes.ContainsKey(pG) || Data.fastAnimatedPalettes_originalBytes.ContainsKey(pB))
                staticPalettes = false;
            if (Data.slowAnimatedPalettes_originalBytes.ContainsKey(pR) || Data.slowAnimatedPalettes_originalBytes.ContainsKey(pG) || Data.slowAnimatedPalettes_originalBytes.ContainsKey(pB))
                staticPalettes = false;
        }

        /// <summary>
        /// A call with no argument, ToString(), binds to object.ToString, because C# prefers the
        /// overload that needs no default arguments. Pass the argument to reach this method.
        /// </summary>
        public string ToString(bool description = false)
        {
            string result = "\n";
            if (description)
            {
                if (light != Light.None)
                    result += "Bright ";
                
                if (!string.IsNullOrEmpty(terrainGroup))
                    result += "Group: " + terrainGroup + "; ";

                result += "Blocks: ";
                if (blockLoS) result += "LoS, ";
                if (blockLoE) result += "LoE, ";
                if (blockWalking) result += "walking, ";
                if (blockJumping) result += "jumping, ";

                // canSwimIn defaults to false, so most types list "swimming". A default type reads
                // "\nBlocks: swimming, and has moveCost of 1.".
                if (canSwimIn == false) result += "swimming, ";
                if (canFlyOver == false) result += "flying, ";
                if (canTeleportOver == false) result += "teleporting, ";

                // This is true only when nothing was added after "Blocks: ", because the
                // second-to-last character is then the colon.
                if (result[result.Length - 2] == ':')
                    result += "nothing, ";
                result += "and has moveCost of " + moveCost.ToString() + ".";
            }
            else
            {
                // The key=value form. Optional groups are written only when they differ from their
                // defaults, and the keys match those the dictionary constructor reads. IDnum,
                // textureIndex and the resolved palette indices are not written.
                result += "[TerrainType] ID=" + ID + "; \n";

                if (texture != "terrain")
                    result += "texture=" + texture + "; \n";
                result += "name=" + name.ToString() + "; sprite=" + sprite.ToString() + "; heightMod=" + heightMod.ToString()
                    + "; heightMod_actor=" + heightMod_actor.ToString() + "; sideSprite=" + sideSprite.ToString()
                        + "; sideSpriteYMod=" + sideSpriteYMod.ToString() + "; spriteXOffsetMult=" + spriteXOffsetMult.ToString()
                        + "; spriteYOffsetMult=" + spriteYOffsetMult.ToString() + "; spriteXOffsetModulo=" + spriteXOffsetModulo.ToString()
                        + "; spriteYOffsetModulo=" + spriteYOffsetModulo.ToString() + "; spriteXOffsetWaveApex=" + spriteXOffsetWaveApex.ToString()
                        + "; spriteOffsetRandomMin=" + spriteOffsetRandomMin.ToString() + "; spriteOffsetRandomMax=" + spriteOffsetRandomMax.ToString()
                        + "; spriteOffsetRandomMult=" + spriteOffsetRandomMult.ToString()
                        + "; useIrregularAnim=" + useIrregularAnim.ToString() + "; onlyUpdateTileSpriteIDInBuildMode=" + onlyUpdateTileSpriteIDInBuildMode.ToString()
                        + "; animation=" + animation + "; ";
                result += "journalID=" + journalID.ToString() + "; ";
                if (buildSelectSprite != sprite || buildMarkerText != "" || defaultSpriteOffset != 0)
                    result += "buildSelectSprite=" + buildSelectSprite.ToString() + "; buildMarkerText=" + buildMarkerText + "; defaultSpriteOffset=" + defaultSpriteOffset.ToString() + "; \n";

                result += "dynamicWallSetSprite=" + dynamicWallSetSprite.ToString() + "; ";
                result += "dynamicWallSetStyle=" + dynamicWallSetStyle.ToString() + "; \n";

                result += "spriteType=" + spriteType.ToString() + "; \n"
                    + "terrainElement=" + terrainElement.ToString() + "; terrainGroup=" + terrainGroup.ToString()
                    + "; \n";
                foreach (string tas in treatAsSameGroup)
                    result += "treatAsSameGroup=" + tas + "; ";
                if (treatAsSameGroup.Count > 0)
                    result += "\n";
                if (moveCost != 1 || blockLoS || blockLoE || blockWalking || blockJumping || blockLight || blockItems)
                    result += "moveCost=" + moveCost.ToString()
                        + "; blockLoS=" + blockLoS.ToString() + "; blockLoE=" + blockLoE.ToString() + "; \nblockLight=" + blockLight.ToString()
                        + "; blockItems=" + blockItems.ToString()
                        + "; blockWalking=" + blockWalking.ToString() + "; blockJumping=" + blockJumping.ToString() + "; \n";
                result += "blockLightEdgeAdjust=" + blockLightEdgeAdjust.ToString() + "; ";
                if (canJumpOverFromAngle.Count > 0)
                    result += DataManager.convert_List_toSaveString<int>("canJumpOverFromAngle", canJumpOverFromAngle);
                result += "fallAngle=" + fallAngle.ToString() + "; ";
                if (canSwimIn || !canFlyOver || !canTeleportOver)
                    result += "canSwimIn=" + canSwimIn.ToString() + "; canFlyOver=" + canFlyOver.ToString() + "; canTeleportOver=" + canTeleportOver.ToString() + "; \n";

                if (drawOffsetTileUnderThisTileX != 0 || drawOffsetTileUnderThisTileY != 0)
                    result += "drawOffsetTileUnderThisTileX=" + drawOffsetTileUnderThisTileX.ToString() + "; drawOffsetTileUnderThisTileY=" + drawOffsetTileUnderThisTileY.ToString() + "; \n";
                if (typeToDrawUnderThisTile != "")
                    result += "typeToDrawUnderThisTile=" + typeToDrawUnderThisTile.ToString() + "; \n";

                if (depthMod != 0 || rotation != 0)
                    result += "depthMod=" + depthMod.ToString() + "; rotation=" + rotation.ToString() + "; \n";
                if (reflective)
                    result += "reflective=" + reflective.ToString() + "; \n";
                if (transparent)
                    result += "transparent=" + transparent.ToString() + "; \n";
                if (showBackground)
                    result += "showBackground=" + showBackground.ToString() + "; \n";
                result += "reactionsCauseTerrainFX=" + reactionsCauseTerrainFX.ToString() + "; \n";
                // Written only for a vertical flip, which is the only value the dictionary
                // constructor sets from "flip".
                if (flip == SpriteEffects.FlipVertically)
                    result += "flip=True;\n";
                result += "pR=" + pR.ToString() + "; pG=" + pG.ToString() + "; pB=" + pB.ToString() + "; \n";
                // Always written, since the dictionary constructor requires R, G and B. Alpha is
                // left out because loading always sets it to 255.
                result += "R=" + color.R.ToString() + "; G=" + color.G.ToString() + "; B=" + color.B.ToString() + "; ";
                if (checkerboardColor != XnaColor.Transparent)
                    result += "R_checkerboard=" + checkerboardColor.R.ToString() + "; G_checkerboard=" + checkerboardColor.G.ToString() + "; B_checkerboard=" + checkerboardColor.B.ToString() + "; ";
                // Each reaction goes on its own line with the [TerrainReaction] header and this
                // type's ID. The trailing blank line separates records.
                foreach (ElementReaction reac in reactions)
                    result += "\n" + reac.ToString("[TerrainReaction]", ID);
                result += "\n\n";
            }
            return result;
        }

        /// <summary>
        /// ToString writes the member name. Any member other than none makes
        /// needsToChangeWhenAdjacentTileChanges return true.
        /// </summary>
        public enum wallSetStyle
        {
            none,
            simple,
            allCorners,
            detailed,
            texOutput
        }
    }
}
