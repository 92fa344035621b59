/*
 * Keeps a camera centred on a point in tile units that eases toward a target. Each frame it
 * advances timed screen effects: shakes, tints, darkness-colour fades, a white flash, a row-by-row
 * blackening sweep and zoom. Update must run before Draw. Draw works out the visible tile range,
 * drawStartPt and the rolling-pin values, then queues draw orders for sky, tiles, lights, actors,
 * highlights, FX, flags and backgrounds. The conversion and picking methods reuse whatever the
 * last Draw left in those fields. The static FX queue is filled by the addFXtoQueue overloads,
 * aged and pruned by Update, and drawn by Draw.
 */
namespace Tactics
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;

    using Color = Microsoft.Xna.Framework.Color;


    /// <summary>
    /// Positions are fractional tile coordinates; tileScale (tile size times Scale) turns one tile
    /// into screen pixels, and drawStartPt plus minX/minY anchor that grid on screen.
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// Pixels per second per unit of magnitude that the shake offset moves. With magnitude 4
        /// and a 1/60 s frame the step is about 33 px, so the offset hits the clamp every frame and
        /// flips between +4 and -4.
        /// </summary>
        private const float screenshakeSpeed = 500f;
        /// <summary>
        /// Current camera centre in tile units. Update eases it toward targetPosition. Draw adds
        /// cameraOffset to it while drawing and subtracts it again at the end.
        /// </summary>
        public Vector2 position;
        /// <summary>
        /// Point the camera moves toward. It is set by the pointCameraAt and setCameraTo overloads
        /// or by the tracked actor in Update, and Draw clamps it to the zone edges.
        /// </summary>
        public Vector2 targetPosition;
        /// <summary>
        /// Step applied to position in the last Update, capped per axis so it never passes the
        /// target.
        /// </summary>
        public Vector2 movementThisUpdate;
        /// <summary>
        /// Extra shift added to position when Draw computes the visible rectangles; setCameraTo
        /// resets it to zero.
        /// </summary>
        public Vector2 offset;
        /// <summary>
        /// Fraction of the remaining distance covered per second. At 8 and 60 fps the camera closes
        /// about 13% of the gap each frame.
        /// </summary>
        public float trackingSpeed = 8f;
        /// <summary>
        /// While positive it counts down in Update and puts trackingSpeed back to 8 when it runs
        /// out; zero or below means no pending reset.
        /// </summary>
        public float timer_resetTrackingSpeed = 0f;
        /// <summary>
        /// Shakes whose delay has not run out yet; Update counts their delays down and starts them.
        /// </summary>
        private List<Screenshake> queuedShakes;
        private Vector2 screenshakeMagnitudeV2;
        private Vector2 screenshakeOffset;
        /// <summary>
        /// Half-tile shift added when aiming at a tile or actor. The constructor subtracts (0.5,
        /// 0.5) again, so by default a new camera starts exactly on the actor's position.
        /// </summary>
        public Vector2 tileOffset = new Vector2(0.5f, 0.5f);
        private List<Screenwave> queuedScreenwaves;
        /// <summary>
        /// Tile row that Draw treats as the rolling-pin row in rollingPinStyle zones; rows just
        /// above it are squashed and stacked.
        /// </summary>
        private int rollpinY;
        /// <summary>
        /// Screen height, in tiles from the top of the view, where squashed rolling-pin rows begin.
        /// It is recomputed by Draw and read by sky drawing, picking, flags and highlight culling.
        /// </summary>
        private float baseRollpinPos;
        /// <summary>
        /// How far between rows the camera sits, as 0..1, used to blend the squash scales; values
        /// very near 0 or 1 snap to 1.
        /// </summary>
        private float rollpinPercent;
        private float rollpinExtraPercent;
        /// <summary>
        /// True only during and after a Draw of a rollingPinStyle zone; getActorScreenPosition,
        /// background offsets and FX cropping check it.
        /// </summary>
        private bool currentlyInRollingPinZone = false;
        /// <summary>
        /// Row offset used in the rolling-pin arithmetic; at 1, Draw pulls minOnscreenY up by three
        /// rows.
        /// </summary>
        private float rollpinAt = 1f;
        /// <summary>
        /// When true, Update drops actor tracking every frame so the camera stays on its target
        /// point.
        /// </summary>
        public bool fixedCamera = false;
        /// <summary>
        /// Lock timer. While it is positive every pointCameraAt, setCameraTo and trackActor call
        /// returns at once, including the trackActor("") calls inside Update.
        /// </summary>
        public float cameraCantBeChangedTimer = -1f;
        /// <summary>
        /// Used together with fixedCamera: roof hiding and the blackening sweep are decided by the
        /// tile under the camera position instead of by a tracked actor.
        /// </summary>
        public bool fixCameraAsIfUnderRoof = false;
        private float screenshakeMagnitude = 0f;
        private float screenshakeTimer = 0f;
        private float screenshakeSign = 1f;
        /// <summary>
        /// Backing store for darknessColor. Update nudges its channels directly so the per-channel
        /// float accumulators are not reset.
        /// </summary>
        private Color _darknessColor;
        /// <summary>
        /// Pixel copy of the light map, fetched at most once per frame by getLightColorAtScreenPos.
        /// </summary>
        private Color[] darknessEval;
        /// <summary>
        /// Transparent means no override. Any other value stops Update from fading darknessColor
        /// toward the zone's darkness colour.
        /// </summary>
        public Color darknessColorOverride = Color.Transparent;
        /// <summary>
        /// Cleared at the start of each Update so the first light query of the frame refreshes
        /// darknessEval.
        /// </summary>
        private bool darknessEvalUpToDateForThisFrame = false;
        /// <summary>
        /// Target colour of the current world tint. During fade-in each channel of Game1.worldTint
        /// is held at or above this value.
        /// </summary>
        private Color worldTintFade;
        /// <summary>
        /// Per-channel speed accumulators rather than colours. They grow by worldTintFadeSpeed each
        /// second, so tint fades speed up over time.
        /// </summary>
        private float worldTintFadeR;
        private float worldTintFadeG;
        private float worldTintFadeB;
        public float worldTintFadeA;
        /// <summary>
        /// Rate at which the fade accumulators grow; tintScreen overwrites it with the caller's
        /// fadeSpeed.
        /// </summary>
        private float worldTintFadeSpeed = 10f;
        private float worldTintFadeInTimer = 0f;
        /// <summary>
        /// Set to fade-in time plus hold time, so fading back to white only starts after both have
        /// passed.
        /// </summary>
        private float worldTintFadeOutTimer = 0f;
        private List<ScreenTint> queuedTints;
        /// <summary>
        /// Float copies of the darkness channels, so sub-unit steps add up before they are written
        /// back as bytes.
        /// </summary>
        private float darkColorFadeR;
        private float darkColorFadeG;
        private float darkColorFadeB;
        /// <summary>
        /// Channel units per second. At 30, moving a channel from 0 to 60 takes about two seconds.
        /// </summary>
        private float darkColorFadeSpeed = 30f;
        /// <summary>
        /// Alpha of the full-screen white flash. It rises while whiteTintTimer is positive, then
        /// falls at the same fade speed.
        /// </summary>
        public float whiteTintAlpha = 0f;
        private float whiteTintFadeSpeed = 0f;
        private float whiteTintTimer = 0f;
        public bool applyTintToUI = false;
        /// <summary>
        /// While positive, tintScreen(ScreenTint) ignores new tints.
        /// </summary>
        public float preventOtherTints_timer = 0f;
        /// <summary>
        /// Copied to Game1.timeSpeedMod every Update and zeroed once timeSpeedModDuration runs out.
        /// It also scales shake speed by (1 - timeSpeedMod), so a value of 1 freezes the shake
        /// offset.
        /// </summary>
        public float timeSpeedMod = 0f;
        public float timeSpeedModDuration = 0f;
        /// <summary>
        /// Static, so all Camera instances share one zoom level; the static addFXtoQueue overloads
        /// read it to size new FX.
        /// </summary>
        private static float Scale;
        /// <summary>
        /// Zoom change per second while Update eases Scale toward targetScale.
        /// </summary>
        public float scaleSpeed = 4f;
        public float targetScale;
        /// <summary>
        /// Lasts one frame. Update re-sets it to true after using it, so a caller must clear it
        /// before every Update to keep the camera off the tracked actor.
        /// </summary>
        public bool pointCameraAtActorToTrack = true;
        /// <summary>
        /// Actor the camera follows. Null or empty means no tracking, which switches Update's roof
        /// checks over to the camera position.
        /// </summary>
        private string actorToTrackID;
        /// <summary>
        /// Refreshed from the player's actor ID each Update. When empty, Draw skips the fog-of-war
        /// test and draws every tile.
        /// </summary>
        private string actorThatMapsZone;
        /// <summary>
        /// Grows by skyboxMoveSpeed per second and wraps at the skybox texture width; Draw uses it
        /// as the x of the scrolling sky.
        /// </summary>
        private float skyboxOffsetX = 0f;
        private float skyboxMoveSpeed = 1f;
        /// <summary>
        /// Pixel height of the sky band, computed by Draw from baseRollpinPos.
        /// </summary>
        private int bottomOfSky_Y = 0;
        /// <summary>
        /// Rows per second that the blackening sweep grows or shrinks.
        /// </summary>
        private float blackenTilesRowSpeed = 80f;
        /// <summary>
        /// Number of rows, counted from minOnscreenY, covered by the darkened-tile overlay. Zero
        /// means no sweep, and 1 starts a new one.
        /// </summary>
        public float blackenTilesRowY = 0f;

        /// <summary>
        /// Each List here is paired with the TileHighlight style after it; Draw resolves tiles that
        /// appear in more than one list by a fixed priority.
        /// </summary>
        public List<TileCoord> tileHighlightsRed;
        public TileHighlight tileHighlightRed;
        public List<TileCoord> tileHighlightsGreen;
        public TileHighlight tileHighlightGreen;
        public List<TileCoord> tileHighlightsBlue;
        private TileHighlight tileHighlightBlue;
        public List<TileCoord> tileHighlightsLightBlue;
        private TileHighlight tileHighlightLightBlue;
        public List<TileCoord> tileHighlightsFaintBlue;
        private TileHighlight tileHighlightFaintBlue;
        public List<TileCoord> tileHighlightsLightRed;
        private TileHighlight tileHighlightLightRed;
        public List<TileCoord> tileHighlightsWhite;
        private TileHighlight tileHighlightWhite;
        public List<TileCoord> tileHighlightsDashWhite;
        private TileHighlight tileHighlightDashWhite;
        /// <summary>
        /// Highlight groups keyed by a caller ID, so one group can be replaced or removed without
        /// touching the others.
        /// </summary>
        public Dictionary<string,Dictionary<TileHighlight, List<TileCoord>>> tileHighlightsWithIDs;
        public List<TileCoordAndRot> tileHighlightsArrow;
        public List<TileCoordAndRot> tileHighlightsArrowFaint;
        public List<TileCoordAndRot> tileHighlightsGreenArrowBG;
        public TileHighlight tileHighlightGreenArrowBG;
        public List<TileCoordAndRot> tileHighlightsRedArrowBG;
        public TileHighlight tileHighlightRedArrowBG;
        public List<TileCoordAndRot> tileHighlightsWhiteArrowBG;
        public TileHighlight tileHighlightWhiteArrowBG;
        /// <summary>
        /// Pulsing alpha that bounces between the min and max below. At 0.25 per second one full
        /// cycle from 0.4 to 0.6 and back takes 1.6 s.
        /// </summary>
        private float currentTileHighlightAlpha = 0f;
        private float minTileHighlightAlpha = 0.4f;
        private float maxTileHighlightAlpha = 0.6f;
        private float tileHighlightAlphaSpeed = 0.25f;

        /// <summary>
        /// Extra scale for green and arrow-background highlights. Update adds to it and clamps it
        /// to 0..1, and it is public so other code can set it back.
        /// </summary>
        public float greenTileScaleOffset = 0f;
        private float greenTileScaleOffsetSpeed = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_SPEED;
        private float greenTileScaleOffset_min = 0f;
        private float greenTileScaleOffset_max = 1f;

        public bool tileSelectorVisible = false;
        /// <summary>
        /// Tile the animated selector is drawn on when tileSelectorVisible is set; roofs on this
        /// tile are hidden too.
        /// </summary>
        public TileCoord tileSelectorPosition = new TileCoord(0, 0);
        private float tileSelectorAnimTimer = 0f;
        /// <summary>
        /// Four frames at 0.5 s each, so the selector animation loops every 2 s.
        /// </summary>
        private float tileSelectorAnimFrames = 4f;
        private float tileSelectorAnimTimePerFrame = 0.5f;
        /// <summary>
        /// Tiles left uncovered by the blackening sweep, filled from the blackenOtherTiles area
        /// around the focus tile.
        /// </summary>
        public List<TileCoord> tilesToNotBlacken;
        /// <summary>
        /// Background scroll offset in pixels. It wraps at one scaled background tile, and each
        /// axis is forced to zero when that axis's scroll speed is zero.
        /// </summary>
        private Vector2 bgMoveOffset = Vector2.Zero;
        /// <summary>
        /// Fog-of-war memory for the zone being drawn, looked up by zone name in Draw and indexed
        /// [x, y].
        /// </summary>
        private GameState.TileMemory[,] fog;

        /// <summary>
        /// Visible area in tile units; the "offscreen" set uses offscreenRectangle and the
        /// "onscreen" set uses the rectangle passed to Draw. Both add a two-tile margin.
        /// </summary>
        private Vector2 offscreenDimensionsInTiles, offscreenTopLeftPtZone, offscreenBottomRightPtZone;
        public Vector2 onscreenDimensionsInTiles;
        private Vector2 onscreenTopLeftPtZone, onscreenBottomRightPtZone;
        private drawOrderFX bgFX;
        private string bgFXID = "";
        public Rectangle offscreenRectangle;
        /// <summary>
        /// Clipped tile index range Draw iterates. minX/minY are also the grid origin for every
        /// screen-to-tile conversion.
        /// </summary>
        private int minX, minY, maxX, maxY; 

        /// <summary>
        /// Pixel part of the distance between the offscreen top-left edge and the first whole drawn
        /// tile.
        /// </summary>
        public float screenEdgeToTopLeftTileX, screenEdgeToTopLeftTileY;
        /// <summary>
        /// Screen pixel where tile (minX, minY) is drawn, including screenshake; all screen and
        /// tile conversions start from it.
        /// </summary>
        public Vector2 drawStartPt;
        /// <summary>
        /// Scratch fields overwritten by Draw, drawHighlight and the depth helpers; they hold
        /// nothing between calls.
        /// </summary>
        private Vector2 drawPt, drawPt2;
        private float depth;
        private int minOnscreenX, minOnscreenY, maxOnscreenX, maxOnscreenY;
        private int tX, tY;
        /// <summary>
        /// Static queues shared by all instances. Finished FX go into the second list first,
        /// because the first cannot be changed while Update is enumerating it.
        /// </summary>
        private static List<drawOrder> drawFXQueue,
            drawFXQueueRemove;

        /// <summary>
        /// Zone area limit. When topLeft.X is 0 or more, Draw covers every tile outside the box
        /// with the darkened tile and adds black bars past the zone origin.
        /// </summary>
        public TileCoord zoneTileLimit_topLeft = TileCoord.NegativeOne;
        public TileCoord zoneTileLimit_btmRight = TileCoord.NegativeOne;

        /// <summary>
        /// Setting it also seeds the float fade channels, so Update's gradual fade continues from
        /// the new colour.
        /// </summary>
        public Color darknessColor
        {
            get
            {
                return _darknessColor;
            }
            set
            {
                _darknessColor = value;
                darkColorFadeR = value.R;
                darkColorFadeG = value.G;
                darkColorFadeB = value.B;
            }
        }

        /// <summary>
        /// The setter snaps targetScale too, so setting scale directly cancels any zoom in
        /// progress. Update writes Scale instead to keep easing.
        /// </summary>
        public float scale
        {
            get
            {
                return Scale;
            }
            set
            {
                Scale = value;
                targetScale = value;
            }
        }

        /// <summary>
        /// Pixel size of one tile at the current zoom. It has no stored value, so assigning it does
        /// nothing.
        /// </summary>
        public float tileScale
        {
            get
            {
                return Game1.tileSize * Scale;
            }
            set { }
        }

        /// <summary>
        /// Starts on the given actor if ZoneManager.I.z.actors contains it, otherwise at
        /// tileOffset. It also replaces the static FX queues, which drops any FX already queued.
        /// </summary>
        public Camera(string actorToTrack, Rectangle offscreenRectangle)
        {
            darknessColor = Color.Black;
            worldTintFade = Color.White;

            this.offscreenRectangle = offscreenRectangle;

            tileHighlightsRed = new List<TileCoord>();
            tileHighlightRed = new TileHighlight(Color.Red, "tileHighlight");
            tileHighlightsGreen = new List<TileCoord>();
             tileHighlightGreen = new TileHighlight(Color.Green, "tileHighlight");
            tileHighlightGreenArrowBG = new TileHighlight(Color.Green, "tileHighlightArrowShape");
            tileHighlightRedArrowBG = new TileHighlight(Color.Red, "tileHighlightArrowShape");
            tileHighlightWhiteArrowBG = new TileHighlight(new Color(.5f,.5f,.5f), "tileHighlightArrowShape");
            tileHighlightsBlue = new List<TileCoord>();
            tileHighlightBlue = new TileHighlight(Color.Blue, "tileHighlight");
            tileHighlightsLightBlue = new List<TileCoord>();
            tileHighlightLightBlue = new TileHighlight(new Color(0,0,.5f), "tileHighlight");
            tileHighlightsFaintBlue = new List<TileCoord>();
            tileHighlightFaintBlue = new TileHighlight(new Color(0, 0, .16f), "tileHighlight");
            tileHighlightsLightRed = new List<TileCoord>();
            tileHighlightLightRed = new TileHighlight(Color.Red, "tileHighlight");
            tileHighlightsWhite = new List<TileCoord>();
            tileHighlightWhite = new TileHighlight(new Color(.5f,.5f,.5f),"tileHighlight");
            tileHighlightDashWhite = new TileHighlight(new Color(.75f, .75f, .75f), "tileHighlightDash");
            tileHighlightsDashWhite = new List<TileCoord>();
            tileHighlightsArrow = new List<TileCoordAndRot>();
            tileHighlightsArrowFaint = new List<TileCoordAndRot>();
            tileHighlightsGreenArrowBG = new List<TileCoordAndRot>();
            tileHighlightsRedArrowBG = new List<TileCoordAndRot>();
            tileHighlightsWhiteArrowBG = new List<TileCoordAndRot>();
            tileHighlightsWithIDs = new Dictionary<string, Dictionary<TileHighlight, List<TileCoord>>>();

            tilesToNotBlacken = new List<TileCoord>();

            screenshakeOffset = Vector2.Zero;
            queuedShakes = new List<Screenshake>();
            queuedTints = new List<ScreenTint>();
            queuedScreenwaves = new List<Screenwave>();

            actorToTrackID = actorToTrack;
            // The ContainsKey check means an unknown or null actor ID starts the camera at (0.5,
            // 0.5) instead of throwing.
            if (actorToTrack != null && ZoneManager.I.z.actors.ContainsKey(actorToTrack))
            {
                position = ZoneManager.I.z.actors[actorToTrack].position + (tileOffset - new Vector2(.5f, .5f));
            }
            else
            {
                position = Vector2.Zero + tileOffset;
            }
            targetPosition = position;

            scale = 1;
            tileScale = scale * Game1.tileSize;
            targetScale = 1f;
            offset = Vector2.Zero;

            drawFXQueue = new List<drawOrder>();

            drawFXQueueRemove = new List<drawOrder>();

        }

        /// <summary>
        /// Draw switches. The private ones are always on in this class; the public ones let other
        /// code turn off lights, fog, flags and the like, or show wires, buried items and roofs.
        /// </summary>
        private bool drawTiles = true;
        private bool drawActors = true;
        private bool drawFX = true;
        private bool drawDamageNumbers = true;
        private bool drawHighlights = true;
        public bool drawLights = true;
        public bool drawWires = false;
        public bool drawBuriedItems = false;
        public bool drawRoofs = false;
        public bool drawFogOfWar = true;
        public bool drawLocationFlags = true;
        public bool drawRoofsNoMatterWhat = false;
        public bool requireLoS = true;

        /// <summary>
        /// Runs once per frame before Draw. In order it handles timers, the tracking target, roof
        /// and blackening decisions, queued shakes, waves and tints, colour fades, easing toward
        /// the target, FX lifetimes and time scaling. Combat mode is applied last, so it overrides
        /// the earlier roof decisions.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Roofs default to visible each frame. The checks below turn them off when the focus
            // tile, dialog partner or selector is under a roof, and combat mode turns them off
            // last.
            drawRoofs = true;

            darknessEvalUpToDateForThisFrame = false;

            actorThatMapsZone = Game1.currentGameState.playerActorID;

            // Only the sign matters, so the timer may run far below zero.
            cameraCantBeChangedTimer -= elapsedTime;

            if (timer_resetTrackingSpeed > 0f)
            {
                timer_resetTrackingSpeed -= elapsedTime;
                if (timer_resetTrackingSpeed <= 0f)
                    trackingSpeed = 8f;
            }

            // Replaced every frame, so boat zones get a lighter blue and other zones a dark blue,
            // whatever the zone switched from.
            if (ZoneManager.I.z.boatZone)
                tileHighlightLightBlue = new TileHighlight(new Color(.6f, .6f, .9f), "tileHighlight");
            else tileHighlightLightBlue = new TileHighlight(new Color(0, 0, .5f), "tileHighlight");

            // A lockCameraAtX of -1 means no lock. Otherwise, outside build mode, the camera snaps
            // to the lock point and stays fixed; the trackActor("") call is ignored while the lock
            // timer runs.
            if (ZoneManager.I.z.lockCameraAtX != -1)
                if (InputManager.I.currentMode != InputManager.gameMode.build)
                {
                    targetPosition = new Vector2(ZoneManager.I.z.lockCameraAtX, ZoneManager.I.z.lockCameraAtY);
                    position = targetPosition;
                    trackActor("");
                    fixedCamera = true;
                }

            if (fixedCamera)
                trackActor("");

            // Wrapping by subtracting the width keeps the offset in 0..width, so the two sky
            // copies in Draw always cover the screen.
            skyboxOffsetX += elapsedTime * skyboxMoveSpeed;
            if (skyboxOffsetX > Game1.textures["skybox"].Width)
                skyboxOffsetX -= Game1.textures["skybox"].Width;

            // Colourblind mode draws move highlights white instead of green; the colour is set
            // every frame so toggling the option takes effect at once.
            if (Globals.ColorblindAdjustments)
            {
                tileHighlightGreen.color = Color.White;
                tileHighlightGreenArrowBG.color = Color.White;
            }
            else
            {
                tileHighlightGreen.color = Color.Green;
                tileHighlightGreenArrowBG.color = Color.Green;
            }

            greenTileScaleOffset += greenTileScaleOffsetSpeed * elapsedTime;
            greenTileScaleOffset = Math.Max(greenTileScaleOffset_min, greenTileScaleOffset);
            greenTileScaleOffset = Math.Min(greenTileScaleOffset_max, greenTileScaleOffset);

            // Zoom moves toward targetScale by scaleSpeed * elapsedTime and stops exactly on it.
            // From 1 to 2 at speed 4 with 0.1 s frames it goes 1.4, 1.8, 2.0. Shadow hulls are
            // flagged for a rebuild on every zooming frame.
            if (targetScale != scale)
            {
                if (scale < targetScale)
                    Scale = Math.Min(Scale + scaleSpeed * elapsedTime, targetScale);
                else
                    Scale = Math.Max(Scale - scaleSpeed * elapsedTime, targetScale);
                if (targetScale != scale)
                    tileScale = Game1.tileSize * Scale;
                else
                    tileScale = Game1.tileSize * Scale;

                ZoneManager.I.reconstructShadowHulls_ASAP = true;
            }

            // The modulo keeps the offset within one scaled background tile and keeps its sign, so
            // negative speeds give negative offsets, which drawBackground checks.
            bgMoveOffset.X += elapsedTime * ZoneManager.I.z.bgMoveSpeedX;
            bgMoveOffset.Y += elapsedTime * ZoneManager.I.z.bgMoveSpeedY;
            bgMoveOffset.X %= Game1.tileSize * ZoneManager.I.z.bgScale * scale;
            bgMoveOffset.Y %= Game1.tileSize * ZoneManager.I.z.bgScale * scale;

            if (ZoneManager.I.z.bgMoveSpeedX == 0f) bgMoveOffset.X = 0f;
            if (ZoneManager.I.z.bgMoveSpeedY == 0f) bgMoveOffset.Y = 0f;

            bool shouldBlacken = false;

            // When the tracked actor exists, the target follows its position plus half a tile down
            // and the tile's height adjustment. Without an actor, tracking is dropped.
            Actor b = ZoneManager.I.getActor(actorToTrackID);
            Tile t;
            if (b != null)
            {
                t = ZoneManager.I.z.getTileAt(actorToTrackID);

                if (pointCameraAtActorToTrack)
                {
                    trackingSpeed = 8f;
                    // The 1/tileSize argument asks for the height adjustment in tile units rather
                    // than pixels.
                    targetPosition = (b.position + tileOffset + new Vector2(0, .5f + t.getHeightDrawPtMod(1f / Game1.tileSize)));
                }

                // Standing under a roof or faded roof hides roofs, so the tracked actor stays
                // visible.
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.roof) || t.hasAnyItemsWithProperty(ItemType.specialProperty.roofFaded))
                    drawRoofs = false;
            }
            else
                trackActor(""); //If actor to track is null, make the camera stop trying to track it because that probs means the actor is gone.


            // Re-arms tracking for the next frame; see the field comment.
            pointCameraAtActorToTrack = true;

            // Blackening starts when the tracked actor's tile, or during dialog the player's tile,
            // carries blackenOtherTiles. The first such frame collects the linked tiles to leave
            // uncovered and sets the row counter to 1, which starts the sweep.
            if ((b != null && ZoneManager.I.z.getTileAt(actorToTrackID).hasAnyItemsWithProperty(ItemType.specialProperty.blackenOtherTiles))
                || (InputManager.I.currentMode == InputManager.gameMode.dialog && ZoneManager.I.z.getTileAt(ZoneManager.I.getPlayer().positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.blackenOtherTiles)))
            {
                // If the actor has moved outside the remembered set, clearing also zeroes
                // blackenTilesRowY, so the lines below rebuild the set from the new tile.
                if (!String.IsNullOrEmpty(actorToTrackID))
                    if (!tilesToNotBlacken.Contains(b.positionTC))
                        clearBlackenTiles();

                shouldBlacken = true;
                // A row counter of zero means the earlier sweep finished shrinking, so the old
                // tile set is stale and is thrown away.
                if (blackenTilesRowY <= 0)
                    tilesToNotBlacken.Clear();
                if (tilesToNotBlacken.Count <= 0)
                {
                    if (!String.IsNullOrEmpty(actorToTrackID))
                        tilesToNotBlacken.AddRange(ZoneManager.I.getTilesWithItemProperty(b.positionTC, ItemType.specialProperty.blackenOtherTiles, ItemType.specialProperty.notBlackened));
                    blackenTilesRowY = 1;
                }
            }
            else
            {
                shouldBlacken = false;
                // With no qualifying actor, a fixed camera set to act as if under a roof runs the
                // same sweep from the tile under the camera position. The set is only filled when
                // a tracked actor ID is present.
                if (fixedCamera && fixCameraAsIfUnderRoof)
                    if (ZoneManager.I.z.getTileAt(position).hasAnyItemsWithProperty(ItemType.specialProperty.blackenOtherTiles))
                    {
                        shouldBlacken = true;
                        if (blackenTilesRowY <= 0)
                            tilesToNotBlacken.Clear();
                        if (tilesToNotBlacken.Count <= 0)
                        {
                            if (!String.IsNullOrEmpty(actorToTrackID))
                                tilesToNotBlacken.AddRange(ZoneManager.I.getTilesWithItemProperty(new TileCoord(position), ItemType.specialProperty.blackenOtherTiles, ItemType.specialProperty.notBlackened));
                            blackenTilesRowY = 1;
                        }
                    }


            }

            // Without a tracked actor, and outside travel mode, roofs hide when the camera
            // position itself is on a roof tile.
            if (string.IsNullOrEmpty(actorToTrackID))
            {
                if (InputManager.I.currentMode != InputManager.gameMode.travel)
                {
                    if (ZoneManager.I.z.getTileAt(position).hasAnyItemsWithProperty(ItemType.specialProperty.roof) || ZoneManager.I.z.getTileAt(position).hasAnyItemsWithProperty(ItemType.specialProperty.roofFaded))
                        drawRoofs = false;
                }
                else if (InputManager.I.currentMode != InputManager.gameMode.dialog && !String.IsNullOrEmpty(actorToTrackID) && (ZoneManager.I.z.getTileAt(b.positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.roof) || ZoneManager.I.z.getTileAt(b.positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.roofFaded)))
                    drawRoofs = false;

                if (fixedCamera && fixCameraAsIfUnderRoof)
                {
                    if (ZoneManager.I.z.getTileAt(position).hasAnyItemsWithProperty(ItemType.specialProperty.roof) ||
                        ZoneManager.I.z.getTileAt(position).hasAnyItemsWithProperty(ItemType.specialProperty.roofFaded))
                        drawRoofs = false;
                }
            }

            // During dialog a roof over the player hides roofs; otherwise a roof over the actor
            // being talked to does.
            if (InputManager.I.currentMode == InputManager.gameMode.dialog && ZoneManager.I.z.getTileAt(ZoneManager.I.getPlayer().positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.roof))
                drawRoofs = false;
            else if (ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo) != null)
                if (ZoneManager.I.z.getTileAt(InputManager.I.currentActorTalkingTo).hasAnyItemsWithProperty(ItemType.specialProperty.roof))
                    drawRoofs = false;

            // Hovering the selector over a roofed tile hides roofs so the tile under it can be
            // seen.
            if (tileSelectorVisible)
                if ((ZoneManager.I.z.getTileAt(tileSelectorPosition).hasAnyItemsWithProperty(ItemType.specialProperty.roof)) || (ZoneManager.I.z.getTileAt(tileSelectorPosition).hasAnyItemsWithProperty(ItemType.specialProperty.roofFaded)))
                    drawRoofs = false;

            // In wire view, holding roof or notBlackened items forces roofs visible.
            if (drawWires)
                if (InputManager.I.heldItems.numOfItem(ItemType.specialProperty.roof) > 0 || InputManager.I.heldItems.numOfItem(ItemType.specialProperty.notBlackened) > 0)
                    drawRoofs = true;

            // A queued shake whose delay has run out is started with zero extra delay, so it
            // applies now instead of being queued again. The i-- after RemoveAt keeps the next
            // element from being skipped.
            for (int i = 0; i < queuedShakes.Count; i++)
            {
                queuedShakes[i].delay -= elapsedTime;
                if (queuedShakes[i].delay <= 0)
                {
                    screenshake(queuedShakes[i],0f);
                    queuedShakes.RemoveAt(i);
                    i--;
                }
            }

            // Screenwave.Update returning true marks a finished wave, which is removed the same
            // way.
            for (int i = 0; i < queuedScreenwaves.Count; i++)
            {
                if (queuedScreenwaves[i].Update(elapsedTime))
                {
                    queuedScreenwaves.RemoveAt(i);
                    i--;
                }
            }

            // The sign flips when the offset reaches either bound. The X axis decides the flips
            // when it has a magnitude, otherwise Y does, and both axes move with the same sign.
            // Once the timer ends the offset returns to zero.
            if (screenshakeTimer > 0)
            {
                screenshakeTimer -= elapsedTime;

                if (screenshakeMagnitudeV2.X != 0f)
                {
                    if (screenshakeSign == 1)
                    {
                        if (screenshakeOffset.X >= screenshakeMagnitudeV2.X)
                            screenshakeSign *= -1;
                    }
                    else
                    {
                        if (screenshakeOffset.X <= -screenshakeMagnitudeV2.X)
                            screenshakeSign *= -1;
                    }
                }
                else if (screenshakeMagnitudeV2.Y != 0f)
                {
                    if (screenshakeSign == 1)
                    {
                        if (screenshakeOffset.Y >= screenshakeMagnitudeV2.Y)
                            screenshakeSign *= -1;
                    }
                    else
                    {
                        if (screenshakeOffset.Y <= -screenshakeMagnitudeV2.Y)
                            screenshakeSign *= -1;
                    }
                }

                // Offset grows by magnitude * sign * (1 - timeSpeedMod) * elapsedTime * 500 and is
                // clamped to ±magnitude on each axis right after.
                screenshakeOffset += screenshakeMagnitudeV2 * screenshakeSign * (1 - timeSpeedMod) * elapsedTime * screenshakeSpeed;

                screenshakeOffset.X = Math.Min(screenshakeOffset.X, screenshakeMagnitudeV2.X);
                screenshakeOffset.X = Math.Max(screenshakeOffset.X, -screenshakeMagnitudeV2.X);
                screenshakeOffset.Y = Math.Min(screenshakeOffset.Y, screenshakeMagnitudeV2.Y);
                screenshakeOffset.Y = Math.Max(screenshakeOffset.Y, -screenshakeMagnitudeV2.Y);
            }
            else
                screenshakeOffset = Vector2.Zero;

            // Records whether fade-in was still running before this frame's countdown. On the
            // first frame after it ends, the negative accumulators are zeroed before fading back.
            bool hadInitialWorldFadeIn = false;
            if (worldTintFadeInTimer > 0)
                hadInitialWorldFadeIn = true;

            // Queued tints are replayed through tintScreen with zero extra delay once their own
            // delay runs out.
            for (int i = 0; i < queuedTints.Count; i++)
            {
                queuedTints[i].delay -= elapsedTime;
                if (queuedTints[i].delay <= 0)
                {
                    tintScreen(queuedTints[i], 0f);
                    queuedTints.RemoveAt(i);
                    i--;
                }
            }

            worldTintFadeInTimer -= elapsedTime;
            worldTintFadeOutTimer -= elapsedTime;
            preventOtherTints_timer -= elapsedTime;
            // During fade-in each channel drops by an accumulator that grows more negative every
            // frame, with the target colour as a floor. At speed 10 and 0.1 s frames, R goes 255,
            // 254, 252, 249, and so on.
            if (worldTintFadeInTimer > 0)
            {
                worldTintFadeR -= worldTintFadeSpeed * elapsedTime;
                worldTintFadeG -= worldTintFadeSpeed * elapsedTime;
                worldTintFadeB -= worldTintFadeSpeed * elapsedTime;
                worldTintFadeA -= worldTintFadeSpeed * elapsedTime;
                Game1.worldTint.R = (byte)Math.Max(worldTintFade.R, Game1.worldTint.R + worldTintFadeR);
                Game1.worldTint.G = (byte)Math.Max(worldTintFade.G, Game1.worldTint.G + worldTintFadeG);
                Game1.worldTint.B = (byte)Math.Max(worldTintFade.B, Game1.worldTint.B + worldTintFadeB);
                Game1.worldTint.A = (byte)Math.Max(worldTintFade.A, Game1.worldTint.A + worldTintFadeA);
            }
            else if (Game1.worldTint != Color.White)
            {
                if (hadInitialWorldFadeIn)
                {
                    worldTintFadeR = 0f;
                    worldTintFadeG = 0f;
                    worldTintFadeB = 0f;
                    worldTintFadeA = 0f;
                }
                if (worldTintFadeOutTimer <= 0)
                {

                    worldTintFadeR += worldTintFadeSpeed * elapsedTime;
                    worldTintFadeG += worldTintFadeSpeed * elapsedTime;
                    worldTintFadeB += worldTintFadeSpeed * elapsedTime;
                    worldTintFadeA += worldTintFadeSpeed * elapsedTime;
                    Game1.worldTint.R = (byte)Math.Min(255, Game1.worldTint.R + worldTintFadeR);
                    Game1.worldTint.G = (byte)Math.Min(255, Game1.worldTint.G + worldTintFadeG);
                    Game1.worldTint.B = (byte)Math.Min(255, Game1.worldTint.B + worldTintFadeB);
                    Game1.worldTint.A = (byte)Math.Min(255, Game1.worldTint.A + worldTintFadeA);
                }
            }
            else
            {
                Game1.paletteOverride = ZoneManager.I.z.paletteOverride;
                darknessColorOverride = Color.Transparent;
            }

            // While blackening, the covered rows grow by 80 per second up to maxOnscreenY, so 20
            // rows take 0.25 s. When it stops they are clamped to the visible rows and shrink at
            // 160 per second while above half of maxOnscreenY, then at 80.
            if (shouldBlacken)
            {
                if (blackenTilesRowY < maxOnscreenY)
                    blackenTilesRowY += elapsedTime * blackenTilesRowSpeed;
            }
            else if (blackenTilesRowY > 0)
            {
                if (blackenTilesRowY > onscreenDimensionsInTiles.Y)
                    blackenTilesRowY = onscreenDimensionsInTiles.Y;

                if (blackenTilesRowY > (maxOnscreenY / 2))
                    blackenTilesRowY -= elapsedTime * blackenTilesRowSpeed;

                blackenTilesRowY -= elapsedTime * blackenTilesRowSpeed;
            }

            // With no override, each darkness channel moves toward the zone's colour by
            // darkColorFadeSpeed per second in the direction of Math.Sign. At 30 per second and
            // 0.1 s frames that is 3 units per frame.
            if (darknessColorOverride == Color.Transparent)
                if (darknessColor != ZoneManager.I.z.darknessColor)
                {

                    darkColorFadeR += darkColorFadeSpeed * elapsedTime * Math.Sign(ZoneManager.I.z.darknessColor.R - darknessColor.R);
                    darkColorFadeG += darkColorFadeSpeed * elapsedTime * Math.Sign(ZoneManager.I.z.darknessColor.G - darknessColor.G);
                    darkColorFadeB += darkColorFadeSpeed * elapsedTime * Math.Sign(ZoneManager.I.z.darknessColor.B - darknessColor.B);

                    _darknessColor.R = (byte)darkColorFadeR;
                    _darknessColor.G = (byte)darkColorFadeG;
                    _darknessColor.B = (byte)darkColorFadeB;
                }

            // The flash alpha climbs to 1 while the timer runs, then falls to 0 at the same fade
            // speed.
            whiteTintTimer -= elapsedTime;
            if (whiteTintTimer > 0)
            {
                whiteTintAlpha = Math.Min(1,whiteTintAlpha + elapsedTime * whiteTintFadeSpeed);
            }
            else if (whiteTintAlpha > 0)
                whiteTintAlpha = Math.Max(0, whiteTintAlpha - elapsedTime * whiteTintFadeSpeed);


            // When the walking player is tracked in travel mode and is not a boat, the camera gets
            // 22 extra tracking speed, 30 in total. It also snaps onto the target once within
            // about 0.14 tiles, since 0.02 is a squared distance.
            bool hasATarget = true;
            bool maxCameraSpeedToHalfPlayerSpeed = false;
            if (!string.IsNullOrEmpty(actorToTrackID))
                if (actorToTrackID == Game1.currentGameState.playerActorID)
                    if (InputManager.I.currentMode == InputManager.gameMode.travel)
                        if (!Data.actorTypes_array[ZoneManager.I.getPlayer().actorTypeIDnum].iAmABoat)
                            if (ZoneManager.I.getPlayer().movement != Vector2.Zero)
                                maxCameraSpeedToHalfPlayerSpeed = true;

            Vector2 toTarget = targetPosition - position;
            float distanceToTarget = toTarget.LengthSquared();
            if (maxCameraSpeedToHalfPlayerSpeed)
                if (actorToTrackID == Game1.currentGameState.playerActorID)
                    if (distanceToTarget <= .02f)
                        hasATarget = false;
            if (hasATarget)
            {
                float trackSpeed = trackingSpeed;
                if(maxCameraSpeedToHalfPlayerSpeed)
                trackSpeed += 22f;
                // The step is the gap times elapsedTime times speed, capped per axis at the gap.
                // At speed 8 and 0.05 s it covers 40%; at 0.2 s it would be 160%, so it lands on
                // the target exactly.
                movementThisUpdate = toTarget * elapsedTime * trackSpeed;
                if (Math.Abs(movementThisUpdate.X) > Math.Abs(toTarget.X))
                    movementThisUpdate.X = toTarget.X;
                if (Math.Abs(movementThisUpdate.Y) > Math.Abs(toTarget.Y))
                    movementThisUpdate.Y = toTarget.Y;
                position += movementThisUpdate;
            }
            else
                position = targetPosition;

            // Clamping runs after the move, so position stays inside the zone even if the target
            // is outside it.
            adjustPositionForEdges();

            // The direction flips when either bound is reached; the clamp after the step keeps a
            // large frame time from overshooting.
            if (currentTileHighlightAlpha >= maxTileHighlightAlpha || currentTileHighlightAlpha <= minTileHighlightAlpha)
                tileHighlightAlphaSpeed *= -1;
            currentTileHighlightAlpha += tileHighlightAlphaSpeed * elapsedTime;
            currentTileHighlightAlpha = Math.Min(Math.Max(currentTileHighlightAlpha, minTileHighlightAlpha), maxTileHighlightAlpha);

            // Wraps after four 0.5 s frames, keeping the frame index in Draw between 0 and 3.
            tileSelectorAnimTimer += elapsedTime;
            if (tileSelectorAnimTimer >= tileSelectorAnimTimePerFrame * tileSelectorAnimFrames)
                tileSelectorAnimTimer -= tileSelectorAnimTimePerFrame * tileSelectorAnimFrames;

            // FX whose Update returns true are collected here and removed in the next loop,
            // because the queue is being enumerated.
            foreach (drawOrderFX d in drawFXQueue)
            {
                if (d.Update(elapsedTime))
                {
                    drawFXQueueRemove.Add(d);
                }
            }
            // For each finished FX, only the first end FX whose AoE fit and formula requirement
            // both pass is spawned, because of the break. The parallel lists are indexed by i, and
            // a missing or empty entry means no requirement.
            foreach (drawOrderFX fx in drawFXQueueRemove)
            {
                for (int i = 0; i < fx.spawnFXatEnd.Count; i++)
                {
                    // The position is shifted by half a tile before conversion, so the checks use
                    // the tile under the FX's centre.
                    TileCoord tc = new TileCoord(fx.position + Vector2.One * .5f);
                    if (fx.spawnFXatEndAoEID.Count <= i || fx.spawnFXatEndAoEID[i] == "" || ZoneManager.I.isTileOccupiable(Data.AoE[fx.spawnFXatEndAoEID[i]], tc, tc))
                        if (fx.spawnFXatEnd_fReq.Count <= i || fx.spawnFXatEnd_fReq[i] == "" || new Formula(fx.spawnFXatEnd_fReq[i]).calculate(null, ZoneManager.I.getActorAt(tc, true, "", true), 0f, false, 0f, tc) > 0)
                        {
                            float rotMod = 0f;
                            Vector2 velocMod = Vector2.Zero;
                            if (fx.spawnFXatEndInheritRot.Count > i)
                                if (fx.spawnFXatEndInheritRot[i])
                                    rotMod = fx.rotation;
                            if (fx.spawnFXatEndInheritVeloc.Count > i)
                                if (fx.spawnFXatEndInheritVeloc[i] != 0f)
                                    velocMod = fx.veloc * fx.spawnFXatEndInheritVeloc[i];

                            // FX with a destination spawn their follow-up as a travelling FX from
                            // the current position to that destination. The new FX is updated once
                            // with zero time so it is set up before its first draw.
                            if (fx.destinationPosition != null)
                                addFXtoQueue(fx.spawnFXatEnd[i], fx.position, fx.destinationPosition.Value, "White", rotMod, velocMod, fx.actorID);
                            else
                                addFXtoQueue(fx.spawnFXatEnd[i], "White", fx.position, rotMod, 1f, velocMod, Vector2.Zero, actorID: fx.actorID);
                            ((drawOrderFX)drawFXQueue[drawFXQueue.Count - 1]).Update(0f);
                            break;
                        }

                }

                drawFXQueue.Remove(fx);
            }

            // The removal list is nulled entry by entry and then cleared, so it is empty for the
            // next frame.
            for (int i = 0; i < drawFXQueueRemove.Count; i++)
            {
                drawFXQueueRemove[i] = null;
            }
            drawFXQueueRemove.Clear();


            // A finished background FX is dropped; drawFullScreenBackgroundFX creates a new one on
            // the next Draw.
            if (bgFX != null)
            {
                if (bgFX.Update(elapsedTime))
                {
                    bgFX = null;
                }
            }

            timeSpeedModDuration -= elapsedTime;
            if (timeSpeedModDuration <= 0)
            {
                timeSpeedMod = 0;
            }
            Game1.timeSpeedMod = timeSpeedMod;

            // While the sweep has not yet passed this row (visible rows minus 5, capped at the
            // zone height), roofs stay drawn outside build mode. With 20 visible rows the cut-off
            // is row 15.
            float roofBufferTop = (float)Math.Min(ZoneManager.I.z.sizeY, onscreenDimensionsInTiles.Y - 5);

            if (InputManager.I.currentMode != InputManager.gameMode.build)
                if (tilesToNotBlacken.Count > 0)
                    if (blackenTilesRowY < roofBufferTop)
                        drawRoofs = true;

            // Combat overrides everything above: roofs hidden and any sweep cancelled at once.
            if (ZoneManager.I.combatMode)
            {

                drawRoofs = false;
                blackenTilesRowY = 0;
            }
        }

        /// <summary>
        /// A texture narrower than the view is centred: with a view of 800 px, width 400 and scale
        /// 1 it returns 200. A wider one slides left in proportion to camera X over the zone width:
        /// width 1200 with the camera halfway gives -200. The result is rounded to 0.1 px.
        /// </summary>
        public float getParallaxOffset(Zone zone, Rectangle onscreenRectangle, float width)
        {
            if (width* scale < onscreenRectangle.Width)
            {
                return onscreenRectangle.Width / 2 - width * scale / 2f;
            }

            float cameraPosPercent = position.X / zone.sizeX;
            float remainingSpace = Math.Abs(width * scale) - onscreenRectangle.Width;
            float moveBy = -remainingSpace * cameraPosPercent;
            moveBy = (float)Math.Round(moveBy * 10) / 10f;
            return moveBy;
        }

        /// <summary>
        /// Only in rolling-pin zones. It returns -height * (1 - position.Y / sizeY), so the texture
        /// is raised by its full height at the top of the zone and not at all at the bottom.
        /// </summary>
        public float getRollingPinScrollBackgroundTexOffset(Zone zone, Rectangle onscreenRectangle, float height)
        {
            if (!currentlyInRollingPinZone)
                return 0f;
            float cameraPosPercent = position.Y / zone.sizeY;

            float percentage = 1 - cameraPosPercent;
            float moveBy = height * percentage;
            return -moveBy;
        }


        /// <summary>
        /// Draws the given zone. In order it handles the background FX, visible bounds and
        /// rolling-pin values, sky, target clamping, draw origin, tiles with fog and blackening,
        /// out-of-range lights, actors, UI highlights, the selector, FX, the sky light, damage
        /// numbers, triggers, flags, parallax backgrounds and black border bars.
        /// </summary>
        public void Draw(Rectangle onscreenRectangle, Vector2 cameraOffset, Zone zone, float depthOffset = 0.0f, float zoneScaleMult = 1f, bool canDrawFog = true, bool canDrawLights = true, bool canDrawHidden = true, bool drawUIElements = true, bool? forceIgnoreDarkness = null, bool drawingSpecialZone = false)
        {
            if (Game1.currentGameState == null || zone == null)
                return;
            // zone is passed by ref because setPalettesToZonePalettes takes it by ref; the tile
            // and light Draw calls below take it by ref as well.
            Data.setPalettesToZonePalettes(ref zone);
            // zoneScaleMult scales everything drawn for this zone, but the conversion helpers use
            // plain tileScale, so they only match drawing when the multiplier is 1.
            float adjustedScale = scale * zoneScaleMult;
            float adjustedTileScale = tileScale * zoneScaleMult;

            if (drawTiles)
            {
                if (zone.bgFXID != "")
                    drawFullScreenBackgroundFX(.899999f, adjustedScale, adjustedTileScale, zone.bgFX_sineWave);
                else
                    bgFX = null;
            }

            if (drawRoofsNoMatterWhat)
            {
                drawRoofs = true;
                blackenTilesRowY = 0f;
            }

            float baseDepth = .1f + depthOffset;

            // Half a tile is added to the caller's offset, and position carries the total until it
            // is removed at the end of Draw.
            cameraOffset += Vector2.One / 2f;

            position += cameraOffset;
            // Visible size in tiles plus a two-tile margin: an 800 px wide rectangle with 32 px
            // tiles gives 27 tiles.
            offscreenDimensionsInTiles = new Vector2((offscreenRectangle.Width / adjustedTileScale) + 2, (offscreenRectangle.Height / adjustedTileScale) + 2);
            offscreenTopLeftPtZone = new Vector2(position.X + offset.X - offscreenDimensionsInTiles.X / 2, position.Y + offset.Y - offscreenDimensionsInTiles.Y / 2);
            offscreenBottomRightPtZone = new Vector2(position.X + offset.X + offscreenDimensionsInTiles.X / 2, position.Y + offset.Y + offscreenDimensionsInTiles.Y / 2);

            onscreenDimensionsInTiles = new Vector2((onscreenRectangle.Width / adjustedTileScale) + 2, (onscreenRectangle.Height / adjustedTileScale) + 2);
            onscreenTopLeftPtZone = new Vector2(position.X + offset.X - onscreenDimensionsInTiles.X / 2, position.Y + offset.Y - onscreenDimensionsInTiles.Y / 2);
            onscreenBottomRightPtZone = new Vector2(position.X + offset.X + onscreenDimensionsInTiles.X / 2, position.Y + offset.Y + onscreenDimensionsInTiles.Y / 2);


            // Visible index range, clipped to the zone. Tiles between this and the wider offscreen
            // range are only drawn if an item asks for it.
            minOnscreenX = (int)Math.Max(0, Math.Floor(onscreenTopLeftPtZone.X));
            minOnscreenY = (int)Math.Max(0, Math.Floor(onscreenTopLeftPtZone.Y));
            maxOnscreenX = (int)Math.Min(Math.Ceiling(onscreenBottomRightPtZone.X), zone.sizeX);
            maxOnscreenY = (int)Math.Min(Math.Ceiling(onscreenBottomRightPtZone.Y), zone.sizeY);

            currentlyInRollingPinZone = false;
            bottomOfSky_Y = 0;
            // Rolling-pin values are rebuilt each Draw, except in build mode with buried items
            // shown, where the zone draws flat.
            if (zone.rollingPinStyle)
                if ((InputManager.I.currentMode != InputManager.gameMode.build || !drawBuriedItems))
                {
                    currentlyInRollingPinZone = true;
                    // rollpinAt - 4 is -3 at the default, so three more rows above the view are
                    // included for the squashed rows.
                    minOnscreenY += (int)(rollpinAt - 4);

                    // Fraction of position.Y shifted by half a row: 0.3 becomes 0.8 and gives a
                    // percent of 0.2; 0.7 becomes 0.2 and gives 0.8.
                    float decimalY = position.Y % 1f;
                    if (decimalY < .5f)
                        decimalY += 1;
                    decimalY -= .5f;

                    float percentToMove = 1 - decimalY;
                    rollpinPercent = 1 - decimalY;
                    // Percents very near 0 or 1 snap to 1, so a nearly empty blend never collapses
                    // the rows.
                    if (percentToMove > .999f || percentToMove < .01f)
                        rollpinPercent = 1f;

                    float scrollRatio = onscreenRectangle.Height / adjustedTileScale;
                    float decimalAdjust = scrollRatio / 2f % 1;
                    float tileAdjustPoint = decimalAdjust + 2 + rollpinAt;

                    // Half the whole visible rows, less rollpinAt and 2, is how many rows sit
                    // above the pin. With 20 rows that is 10 - 1 - 2 = 7, and camera Y 30 gives
                    // rollpinY (int)(30 - 7.49) = 22.
                    float roundedOnscreenDimensions = (float)Math.Floor(Math.Floor(onscreenDimensionsInTiles.Y) / 2);
                    float bufferForTop = roundedOnscreenDimensions - rollpinAt - 2;

                    rollpinY = (int)(position.Y - (bufferForTop + .49f));

                    // A 600 px view with 32 px tiles has 18.75 rows; half is 9.375, whose fraction
                    // .375 plus 3 minus 1.37 puts the pin about 2 tiles from the top.
                    baseRollpinPos = tileAdjustPoint - 1.37f;
                    rollpinExtraPercent = 0f;
                }

            // The sky fills down to the rolling-pin line. Day and night textures are blended by
            // sky brightness, so their weights add up to 1. A second copy one skybox width to the
            // left covers the gap left by scrolling, and black pixels behind both fill any empty
            // area.
            if (zone.drawSky)
            {
                float rollpinOffset = 0.1f;
                float brightness = Game1.currentGameState.getSkyBrightness();
                Color clrRegular = Color.White * brightness;
                Color clrNight = Color.White * (1 - brightness);

                bottomOfSky_Y = (int)((baseRollpinPos + rollpinOffset) * adjustedTileScale);

                int yPos = 0;
                // An override Y pins the sky to a world row, so it scrolls with the camera instead
                // of staying at the top of the screen.
                if (zone.drawSky_overrideYpos != -1)
                    yPos = (int)((-position.Y + zone.drawSky_overrideYpos) * adjustedTileScale);

                Game1.addToDrawQueue(new drawOrderTexture("pixel", new Rectangle((int)skyboxOffsetX, yPos, onscreenRectangle.Width, bottomOfSky_Y), null, Color.Black, 0f, Vector2.Zero, SpriteEffects.None, .80000013f));
                Game1.addToDrawQueue(new drawOrderTexture("pixel", new Rectangle((int)(skyboxOffsetX - Game1.textures["skybox"].Width), yPos, Game1.textures["skybox"].Width, (int)((baseRollpinPos + rollpinOffset) * adjustedTileScale)), null, Color.Black, 0f, Vector2.Zero, SpriteEffects.None, .80000013f));
                Game1.addToDrawQueue(new drawOrderTexture("skybox", new Rectangle((int)skyboxOffsetX, yPos, onscreenRectangle.Width, bottomOfSky_Y), null, clrRegular, 0f, Vector2.Zero, SpriteEffects.None, 0.8f));
                Game1.addToDrawQueue(new drawOrderTexture("skybox", new Rectangle((int)(skyboxOffsetX - Game1.textures["skybox"].Width - 1), yPos, Game1.textures["skybox"].Width, (int)((baseRollpinPos + rollpinOffset) * adjustedTileScale)), null, clrRegular, 0f, Vector2.Zero, SpriteEffects.None, 0.8f));
                Game1.addToDrawQueue(new drawOrderTexture("skybox_night", new Rectangle((int)skyboxOffsetX, yPos, onscreenRectangle.Width, bottomOfSky_Y), null, clrNight, 0f, Vector2.Zero, SpriteEffects.None, 0.8000001f));
                Game1.addToDrawQueue(new drawOrderTexture("skybox_night", new Rectangle((int)(skyboxOffsetX - Game1.textures["skybox"].Width - 1), yPos, Game1.textures["skybox"].Width, bottomOfSky_Y), null, clrNight, 0f, Vector2.Zero, SpriteEffects.None, 0.8000001f));
            }

            // The target, not position, is clamped so the view shows at most one tile past each
            // edge. With 27 visible columns the smallest X is -1 + 13.5 = 12.5.
            if (ZoneManager.I.z == zone)

                if (!ZoneManager.I.z.allowCameraPastZoneEdges)
                    if (InputManager.I.currentMode != InputManager.gameMode.build)
                    {
                        targetPosition.X = Math.Max(targetPosition.X, (-1 + onscreenDimensionsInTiles.X / 2));
                        targetPosition.Y = Math.Max(targetPosition.Y, (-1 + onscreenDimensionsInTiles.Y / 2));
                        targetPosition.X = Math.Min(targetPosition.X, (1f + zone.sizeX - onscreenDimensionsInTiles.X / 2));
                        targetPosition.Y = Math.Min(targetPosition.Y, (1f + zone.sizeY - onscreenDimensionsInTiles.Y / 2));
                    }


            // The wider loop range over the offscreen rectangle; lights and offscreen-drawn items
            // use it.
            minX = (int)Math.Max(0, Math.Floor(offscreenTopLeftPtZone.X));
            minY = (int)Math.Max(0, Math.Floor(offscreenTopLeftPtZone.Y));
            maxX = (int)Math.Min(Math.Ceiling(offscreenBottomRightPtZone.X), zone.sizeX);
            maxY = (int)Math.Min(Math.Ceiling(offscreenBottomRightPtZone.Y), zone.sizeY);



            // The sub-tile pixel remainder moves the whole grid so it scrolls smoothly between
            // tile steps.
            screenEdgeToTopLeftTileX = (float)Math.Floor((offscreenTopLeftPtZone.X - minX) * adjustedTileScale);
            screenEdgeToTopLeftTileY = (float)Math.Floor((offscreenTopLeftPtZone.Y - minY) * adjustedTileScale);
            drawStartPt = new Vector2(offscreenRectangle.X - screenEdgeToTopLeftTileX, offscreenRectangle.Y - screenEdgeToTopLeftTileY);
            drawStartPt.X += onscreenRectangle.X;
            drawStartPt.Y += onscreenRectangle.Y;

            // A zone smaller than the view is centred by shifting the origin back by half the
            // unused tiles.
            if (ZoneManager.I.z.sizeX < onscreenDimensionsInTiles.X)
                drawStartPt.X -= ((onscreenDimensionsInTiles.X - ZoneManager.I.z.sizeX - 1) * adjustedTileScale) / 2;
            if (ZoneManager.I.z.sizeY < onscreenDimensionsInTiles.Y)
                drawStartPt.Y -= ((onscreenDimensionsInTiles.Y - ZoneManager.I.z.sizeY - 1) * adjustedTileScale) / 2;
            // Rounding puts every tile on whole pixels, since all later positions are whole tile
            // steps from this point.
            drawStartPt.X = (float)Math.Round(drawStartPt.X);
            drawStartPt.Y = (float)Math.Round(drawStartPt.Y);

            // Only the origin is shaken, so everything placed from drawStartPt moves together, and
            // conversions made during a shake include it.
            if (screenshakeTimer > 0)
                drawStartPt += screenshakeOffset;

            // A single pixel scaled 2000 times covers the screen with the white flash at its
            // current alpha.
            if (drawUIElements)
                if (whiteTintAlpha > 0)
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", Vector2.Zero, new Color(whiteTintAlpha, whiteTintAlpha, whiteTintAlpha, whiteTintAlpha), 2000f, baseDepth, "", "", "", false));


            float eachTileScale = adjustedScale;
            Vector2 drawPos = Vector2.Zero;
            int darkenedTileTextureID = Game1.textures_IDs[zone.darkenedTileTexture];
            Vector2 drawPtHalfTileSizes = (Game1.tileVector2 + Vector2.One * 2) * adjustedScale / 2;
            // If the game state has no fog for this zone name, fog ends up null, so the fog test
            // below relies on isNoAITest or the other conditions short-circuiting first.
            Game1.currentGameState.zoneFogOfWar.TryGetValue(Game1.currentGameState.currentZoneName, out fog);
            bool isNoAITest = string.IsNullOrEmpty(actorThatMapsZone),
                forceDrawFog = false;
            //Check if the player is blinded.
            //If they are, we need to set forceDrawFog = true
            if (zone == ZoneManager.I.z)
                if (ZoneManager.I.getCurrentActor() != null)
                    if (ZoneManager.I.getCurrentActor().getActorValue(Data.avIndex_blind) > 0)
                        forceDrawFog = true;
            // Special zones, such as previews, ignore the area limit.
            bool drawZoneLimitCheck = zoneTileLimit_topLeft.X >= 0
                && !drawingSpecialZone;

            // Tiles draw 10% larger than the scale while a zoom is in progress.
            float forceHighFog = adjustedScale;
            if (targetScale != scale)
                forceHighFog *= 1.1f;

            // Tiles are visited column by column, and each tile gets a screen point one tile step
            // from drawStartPt.
            for (tX = minX; tX < maxX; tX++)
            {
                for (tY = minY; tY < maxY; tY++)
                {
                    Tile t = zone.tiles[tX, tY];
                    TileCoord world_tc = t.tc();
                    drawPt = new Vector2(drawStartPt.X + (tX - minX) * adjustedTileScale,
                        drawStartPt.Y + (tY - minY) * adjustedTileScale);

                    drawPos.X = drawPt.X;
                    drawPos.Y = drawPt.Y;

                    // Lower rows get smaller depth. With an offscreen height of 600, a tile at
                    // relative y 299 gets .1 + .5 * .01 = .105. A tiny per-column term breaks
                    // ties.
                    depth = depthOffset + .1f + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
                    depth += tX * .00000006f;

                    // The bounds are inclusive. Tiles outside them but inside the loop range draw
                    // only if one of their item types has drawTileWhenOffscreen, and then once,
                    // because of the break.
                    if (tX >= minOnscreenX && tX <= maxOnscreenX && tY >= minOnscreenY && tY <= maxOnscreenY)
                    {
                        if (drawTiles)
                        {
                            eachTileScale = forceHighFog;
                            float heightAdjustment = adjustedScale;

                            // The six rows from rollpinY - 4 to rollpinY + 1 are squashed and
                            // stacked down from baseRollpinPos. At rollpinPercent 1 their scales
                            // are .1, .2, .3, .5, .8 and 1.0, with tops at base + 0, .1, .3, .6,
                            // 1.1 and 1.9 tiles. Rows - 5 and - 6 get scale 0.
                            if (currentlyInRollingPinZone)
                            {
                                if (tY == rollpinY - 4)
                                {
                                    float toMult = rollpinPercent * .1f,
                                        add = 0;
                                    eachTileScale *= toMult + add;
                                    heightAdjustment = adjustedScale * ((rollpinPercent * .1f) + .9f);

                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * baseRollpinPos);
                                }
                                else if (tY == rollpinY - 3)
                                {
                                    float toMult = (rollpinPercent * .1f);
                                    float add = .1f + rollpinExtraPercent;

                                    eachTileScale *= toMult + add;

                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + (rollpinPercent * .1f) + 0));
                                }
                                else if (tY == rollpinY - 2)
                                {
                                    float toMult = (rollpinPercent * .1f);
                                    float add = .2f + rollpinExtraPercent;

                                    eachTileScale *= toMult + add;

                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + (rollpinPercent * .2f) + .1f));
                                }
                                else if (tY == rollpinY - 1)
                                {
                                    float toMult = (rollpinPercent * .2f);
                                    float add = .3f + rollpinExtraPercent;
                                    eachTileScale *= toMult + add;
                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + (rollpinPercent * .3f) + .3f));
                                }
                                else if (tY == rollpinY)
                                {
                                    float toMult = (rollpinPercent * .3f);
                                    float add = .5f + rollpinExtraPercent;
                                    eachTileScale *= toMult + add;
                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + (rollpinPercent * .5f) + .6f));
                                }
                                else if (tY == rollpinY + 1)
                                {
                                    float toMult = (rollpinPercent * .2f);
                                    float add = .8f + rollpinExtraPercent;
                                    eachTileScale *= toMult + add;
                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + (rollpinPercent * .8f) + 1.1f));
                                }

                                else if (tY == rollpinY - 5)
                                {
                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + ((1 - rollpinPercent) * .2f)));

                                    eachTileScale = 0f;
                                    heightAdjustment = adjustedScale * ((rollpinPercent * .3f) + .5f);
                                }
                                else if (tY == rollpinY - 6)
                                {
                                    drawPos.Y = (float)Math.Ceiling(adjustedTileScale * (baseRollpinPos + ((1 - rollpinPercent) * .2f) + .2f));

                                    eachTileScale = 0f;
                                    heightAdjustment = adjustedScale * ((rollpinPercent * .5f) + 0f);
                                }
                            }
                            // Within the first blackenTilesRowY rows, any tile not in the keep set
                            // gets the darkened overlay. The flag is then set, and the tile's own
                            // Draw below is skipped.
                            bool tileNotBlackened = false;
                            if (canDrawFog)
                            {
                                if (blackenTilesRowY > 0)
                                    if (blackenTilesRowY + minOnscreenY > tY)
                                        if (!tilesToNotBlacken.Contains(world_tc))
                                        {
                                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(darkenedTileTextureID, drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
                                          depth - .001f + .00000006f, "", "", "", false));
                                            tileNotBlackened = true;
                                        }

                                // A tile outside the area limit is covered the same way, unless
                                // the sweep already covered it.
                                if (drawZoneLimitCheck)
                                    if (!tileNotBlackened)
                                        if (!world_tc.isWithin(zoneTileLimit_topLeft, zoneTileLimit_btmRight, true))
                                        {
                                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(darkenedTileTextureID, drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
                      depth - .001f + .00000006f, "", "", "", false));
                                            tileNotBlackened = true;
                                        }

                            }

                            // A tile is drawn normally when fog does not apply (LoS not required,
                            // fog disabled, fog not allowed, or no mapping actor) or when the tile
                            // is known. An unknown tile directly above or below a known one is
                            // drawn under a dark overlay; any other unknown tile gets only the
                            // overlay.
                            if ((!(requireLoS && canDrawFog) || !drawFogOfWar) || isNoAITest || fog[tX, tY].known)
                            {
                                if (!tileNotBlackened)
                                    t.Draw(ref zone, ref drawPos, Color.White, forceHighFog, eachTileScale,
                                    depth + .001f, drawBuriedItems & canDrawHidden,
                                    forceIgnoreHeight: true, drawRoofs: drawRoofs, overrideHeightAdj: heightAdjustment, forceIgnoreDarkness: forceIgnoreDarkness);
                            }
                            else if (tY + 1 < zone.sizeY && fog[tX, tY + 1].known
                                || (tY - 1 > 0 && fog[tX, tY - 1].known))
                            {
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Game1.texture_darkenedTile, drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
                    depth - .001f, "", "", "", false));

                                t.Draw(ref zone, ref drawPos, Color.White, forceHighFog, forceHighFog,
                                    depth + .001f, drawBuriedItems & canDrawHidden,
                                    forceIgnoreHeight: true, drawRoofs: drawRoofs, overrideHeightAdj: -1f, forceIgnoreDarkness: forceIgnoreDarkness);
                            }
                            else
                                 Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Game1.texture_darkenedTile, drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
                    depth - .001f, "", "", "", false));

                            // A blind current actor sees only tiles within one tile; all others
                            // get a dithered overlay, the faint version when intense effects are
                            // off.
                            if (forceDrawFog)
                                if (ZoneManager.I.getCurrentActor().positionTC.distanceInTiles(world_tc) > 1f)
                                {
                                    if (Globals.IntenseVisualEffectsEnabled)
                                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ditheredTile", drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
              depth - .001f, "", "", "", false));
                                    else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ditheredTile_faint", drawPos - drawPtHalfTileSizes, Color.White, adjustedScale / 2,
              depth - .001f, "", "", "", false));
                                }

                        }
                    }
                    else
                        for (int i = 0; i < zone.tiles[tX, tY].items.Count; i++)
                            if (Data.itemTypes_array[zone.tiles[tX, tY].items[i].IDnum].drawTileWhenOffscreen)
                            {
                                zone.tiles[tX, tY].Draw(ref zone, ref drawPos, Color.White, forceHighFog,
                                eachTileScale, depth + .001f, drawBuriedItems & canDrawHidden,
                                forceIgnoreHeight: true, drawRoofs: drawRoofs, overrideHeightAdj: eachTileScale, forceIgnoreDarkness: forceIgnoreDarkness);
                                break;
                            }
                    // In dark zones, terrain and item lights are drawn for every tile in the wider
                    // loop range, including offscreen ones.
                    if ((zone.dark && drawLights) && canDrawLights)
                    {
                        Data.terrainTypes_array[t.terrainTypeIDnum].light.Draw(drawPos, adjustedScale);
                        t.DrawItemLights(drawPt, adjustedScale, drawRoofs);
                    }
                    if (drawWires)
                        if (canDrawHidden)
                        {
                            t.DrawItemSpecialTC(drawPos, adjustedScale, baseDepth);
                        }
                }
            }
            // Lights from tiles up to two beyond the loop range are drawn too, so their glow
            // reaches in from the edges. Tiles already handled are skipped, and only coordinates
            // that checkForZoneBounds passes are indexed.
            int wallLookaheadTL = 2;
            if (zone.dark && drawLights)
                for (int xOut = minX - wallLookaheadTL;
                xOut < maxX + wallLookaheadTL;
                    xOut++)
                    for (int yOut = minY - wallLookaheadTL;
                        yOut < maxY + wallLookaheadTL;
                        yOut++)
                    {
                        if (xOut >= minX && xOut < maxX && yOut >= minY && yOut < maxY)
                            continue;
                        TileCoord tVT = new TileCoord(xOut, yOut);
                        if (!ZoneManager.I.checkForZoneBounds(ref tVT, ref zone))
                        {
                            drawPt = new Vector2(drawStartPt.X + (xOut - minX) * adjustedTileScale, drawStartPt.Y + (yOut - minY) * adjustedTileScale);

                            if (zone.dark && drawLights)
                            {
                                Data.terrainTypes_array[zone.tiles[xOut, yOut].terrainTypeIDnum].light.Draw(drawPt, adjustedScale);

                                zone.tiles[xOut, yOut].DrawItemLights(drawPt, adjustedScale, drawRoofs);
                            }
                        }
                    }
            // Pure black world tint hides all actors.
            bool skipActors = false;
            if (Game1.worldTint == Color.Black) skipActors = true;
            if (drawActors && !skipActors)
                foreach (Actor a in zone.actors.Values)
                {
                    // The actor being held by input is skipped here.
                    if (InputManager.I.heldActor != null)
                        if (a.ID == InputManager.I.heldActor.ID)
                            continue;
                    // Actors outside the loop range are culled unless their type is always drawn.
                    if (!(a.position.X >= minX && a.position.Y >= minY && a.position.X <= maxX && a.position.Y <= maxY)
                        && !Data.actorTypes_array[a.actorTypeIDnum].alwaysDrawActor)
                        continue;
                    drawPt = getActorScreenPosition(a, zoneScaleMult);

                    // Same row-based depth as tiles, plus 1e-6 per tile of X; the two negatives
                    // cancel. The tile's actor depth mod is added after.
                    depth = baseDepth + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
                    depth -= a.position.X * -.0000001f * 10;

                    float moreScaling = 1;
                    Tile aT = zone.getTileAt(a.ID);

                    if (aT != null)
                    {
                        depth += aT.getActorDepthMod();
                    }
                    bool canDraw = true;
                    // In rolling-pin zones actors stay at or below the pin line. Those above the
                    // pin row shrink: at the pin row 22, an actor at 21 gets 0.9, and one at 20
                    // gets 0.8 * 21.5/22 * 21/22 ≈ 0.75. More than 3.4 rows above, they are hidden
                    // unless always drawn.
                    if (currentlyInRollingPinZone)
                    {
                        float sizeYRunThrough = (float)Math.Floor(onscreenDimensionsInTiles.Y) / 2f - rollpinAt - 2f,
                            decimalY = position.Y - (sizeYRunThrough + .49f);
                        drawPt.Y = Math.Max(drawPt.Y, baseRollpinPos * adjustedTileScale + Data.actorTypes_array[a.actorTypeIDnum].offsetFromRollpinYLimit * adjustedScale);
                        if (a.position.Y < decimalY)
                        {
                            depth -= (decimalY - a.position.Y) * -.000001f * 400;
                            moreScaling = 1 - (decimalY - a.position.Y) * .1f;

                            if (a.position.Y + 3 < decimalY)
                                moreScaling *= (a.position.Y + 2) / decimalY;

                            if (a.position.Y + 2.5f < decimalY)
                                moreScaling *= (a.position.Y + 2.5f) / decimalY;
                            if (a.position.Y + 1.5f < decimalY)
                                moreScaling *= (a.position.Y + 1.5f) / decimalY;
                            if (a.position.Y + 1 < decimalY)
                                moreScaling *= (a.position.Y + 1f) / decimalY;

                            if (Data.actorTypes_array[a.actorTypeIDnum].ignoreRollpinScaling)
                                moreScaling = 1f;
                        }

                        if (decimalY - a.position.Y > 3.4f)
                            if (!Data.actorTypes_array[a.actorTypeIDnum].alwaysDrawActor)
                                canDraw = false;
                    }

                    if (canDraw)
                        a.Draw(drawPt, Color.White, adjustedScale * moreScaling,
                                depth, aT, -360f, true, forceIgnoreDarkness, !drawingSpecialZone);

                    // Actor lights draw only for visible actors that can act, are not
                    // incapacitated and are not critical.
                    if (canDraw && zone.dark && drawLights && !drawingSpecialZone)
                    {
                        if (!a.incapacitated && a.isAbleToAct() && !a.isCritical())
                        {
                            if (a.visible)
                                Data.actorTypes_array[a.actorTypeIDnum].light.Draw(drawPt + a.offset * adjustedScale, adjustedScale * moreScaling,
                                    a.facingRot + 360f, 1f);


                        }
                    }
                }
            // Highlight precedence: green and dash-white hide red on the same tile; light red
            // turns red into a steady .75 alpha; arrow backgrounds yield to plain highlights of
            // the same colour.
            if (drawUIElements)
            if (drawHighlights)
            {
                foreach (TileCoord tH in tileHighlightsRed)
                    if ((!tileHighlightsGreen.Contains(tH))
                        && (!tileHighlightsDashWhite.Contains(tH)))
                    {
                        if (!tileHighlightsLightRed.Contains(tH))
                            drawHighlight(tH, ref tileHighlightRed,
                                baseDepth + 0.00000006f, ref offscreenRectangle,
                                currentTileHighlightAlpha);
                        else drawHighlight(tH, ref tileHighlightRed,
                baseDepth + 0.00000006f, ref offscreenRectangle, .75f);

                    }
                // Arrow backgrounds use greenTileScaleOffset and the tile's rotation, so they grow
                // and point like the green ones.
                foreach (TileCoordAndRot tH in tileHighlightsRedArrowBG)
                    if (!tileHighlightsRed.Contains(new TileCoord(tH.X,tH.Y)))
                        drawHighlight((TileCoord)tH, ref tileHighlightRedArrowBG, baseDepth,
                            ref offscreenRectangle,
                    currentTileHighlightAlpha, greenTileScaleOffset, tH.rot);

                foreach (TileCoord tH in tileHighlightsGreen)
                    drawHighlight(tH, ref tileHighlightGreen, baseDepth,
                        ref offscreenRectangle,
                    currentTileHighlightAlpha, greenTileScaleOffset);

                foreach (TileCoordAndRot tH in tileHighlightsGreenArrowBG)
                    if (!tileHighlightsGreen.Contains(new TileCoord(tH.X, tH.Y)))
                        drawHighlight((TileCoord)tH, ref tileHighlightGreenArrowBG, baseDepth,
                            ref offscreenRectangle,
                    currentTileHighlightAlpha, greenTileScaleOffset, tH.rot);

                foreach (TileCoord tH in tileHighlightsDashWhite)
                    if (!tileHighlightsGreen.Contains(tH))
                    drawHighlight(tH, ref tileHighlightDashWhite, baseDepth, ref offscreenRectangle,
                        currentTileHighlightAlpha);

                // A blue tile also in light blue is drawn light blue at .75. A blue tile also in
                // light red is drawn blue slightly in front.
                foreach (TileCoord tH in tileHighlightsBlue)
                    if (!tileHighlightsLightBlue.Contains(tH) && !tileHighlightsLightRed.Contains(tH))
                        drawHighlight(tH, ref tileHighlightBlue, baseDepth,
                            ref offscreenRectangle,
                    currentTileHighlightAlpha);
                    else if (!tileHighlightsLightRed.Contains(tH))
                        drawHighlight(tH, ref tileHighlightLightBlue,
                    baseDepth, ref offscreenRectangle, .75f);
                else drawHighlight(tH, ref tileHighlightBlue,
                    baseDepth + 0.00000006f, ref offscreenRectangle, currentTileHighlightAlpha);

                // Light blue alone is faint at .2 and is skipped where blue already drew it.
                foreach (TileCoord tH in tileHighlightsLightBlue)
                    if (!tileHighlightsBlue.Contains(tH))
                        drawHighlight(tH, ref tileHighlightLightBlue, baseDepth,
                ref offscreenRectangle,
        .2f);

                // Faint blue shows only when there are no blue, light blue, red or light red
                // highlights at all.
                if (tileHighlightsBlue.Count <= 0)
                    if (tileHighlightsLightBlue.Count <= 0)
                        if (tileHighlightsRed.Count <= 0)
                            if (tileHighlightsLightRed.Count <= 0)
                                foreach (TileCoord tB in tileHighlightsFaintBlue)
                                drawHighlight(tB, ref tileHighlightFaintBlue,
                                baseDepth,
                                ref offscreenRectangle,
                                .06f);
                foreach (TileCoord tH in tileHighlightsLightRed)
                    if (!tileHighlightsRed.Contains(tH))

                        drawHighlight(tH, ref tileHighlightLightRed, baseDepth,
            ref offscreenRectangle,
    .2f);




                // White highlights draw just behind the base depth at a fixed .1 alpha, below the
                // other highlights.
                foreach (TileCoord tH in tileHighlightsWhite)
                    drawHighlight(tH, ref tileHighlightWhite, baseDepth - 6e-08f, ref offscreenRectangle,
                .1f);

                foreach (TileCoordAndRot tH in tileHighlightsWhiteArrowBG)
                    if (!tileHighlightsWhite.Contains(new TileCoord(tH.X, tH.Y)))
                        drawHighlight((TileCoord)tH, ref tileHighlightWhiteArrowBG, baseDepth - 0.00000006f,
                            ref offscreenRectangle,
                    currentTileHighlightAlpha, greenTileScaleOffset, tH.rot);

                // Grouped highlights all use a fixed .1 alpha and go through the by-value
                // overload, since foreach variables cannot be passed by ref.
                foreach (string ID in tileHighlightsWithIDs.Keys)
                {
                    foreach (TileHighlight tH in tileHighlightsWithIDs[ID].Keys)
                        foreach (TileCoord tC in tileHighlightsWithIDs[ID][tH])
                            drawHighlight(tC, tH, baseDepth - 0.00000006f, ref offscreenRectangle, .1f);

                }

                // Arrows are queued as FX during every Draw at their tile, rotated by tC.rot; the
                // faint list uses the same FX.
                foreach (TileCoordAndRot tC in tileHighlightsArrow)
                {
                    Vector2 arrowPos = new Vector2(tC.X, tC.Y);
                    addFXtoQueue("tileArrow_transp", "White", arrowPos, tC.rot, 1f, Vector2.Zero, Vector2.Zero);
                }

                foreach (TileCoordAndRot tC in tileHighlightsArrowFaint)
                {
                    Vector2 arrowPos = new Vector2(tC.X, tC.Y);
                    addFXtoQueue("tileArrow_transp", "White", arrowPos, tC.rot, 1f, Vector2.Zero, Vector2.Zero);
                }
            }

            // The selector is only drawn in the zone that matches ZoneManager.I.z and not above
            // the rolling pin. It is raised by the tile height, and its frame index timer/0.5 runs
            // 0..3.
            if (drawUIElements)
                if (tileSelectorVisible)
                    if (ZoneManager.I.z.ID == zone.ID)
                        if (!ZoneManager.I.z.rollingPinStyle ||
                            !Game1.camera.isWorldTCAboveRollingPin(tileSelectorPosition))
                        {
                            drawPt = new Vector2(drawStartPt.X + (tileSelectorPosition.X - minX) * adjustedTileScale - (3 * adjustedScale),
                                drawStartPt.Y + (tileSelectorPosition.Y - minY) * adjustedTileScale - (3 * adjustedScale));
                            drawPt -= Game1.tileCenter * adjustedScale;
                            drawPt.Y -= ZoneManager.I.z.getTileAt(tileSelectorPosition).height * adjustedScale;

                            depth = depthOffset + .1f + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
                            drawOrderTexture d = new drawOrderTexture("tileSelector", drawPt, Color.White, adjustedScale, depth + -.000001f, "", "", "", false);
                            d.setSourceRect(22, 22, (int)(tileSelectorAnimTimer / tileSelectorAnimTimePerFrame), 0);

                            Game1.drawQueueIgnoreDarkness.Add(d);
                        }

            // Screen-positioned FX are used as they are; world FX are converted from drawStartPt.
            // Lights scale with FX scale or alpha when flagged, and FX with a destination get both
            // end points.
            if (drawFX)
                if (zone.ID == ZoneManager.I.z.ID)
                {
                    foreach (drawOrderFX q in drawFXQueue)
                    {
                        if (q.positionIsScreenPosition)
                            drawPt = q.position;
                        else drawPt = new Vector2(drawStartPt.X + (q.position.X - minX) * adjustedTileScale,
                            drawStartPt.Y + (q.position.Y - minY) * adjustedTileScale);

                        depth = depthOffset + .1f + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
                        if (q.shouldThisFXBeDrawn())
                        {
                            float newScale = adjustedScale;
                            float newAlpha = 1;
                            if (q.scaleLightSizeWithScale)
                                newScale *= q.scale;
                            if (q.scaleLightAlphaWithAlpha)
                                newAlpha = q.color.A / 255f;
                            q.drawLight(drawPt, newScale, newAlpha);
                        }
                        if (q.destinationPosition.HasValue)
                        {
                            drawPt2 = new Vector2(drawStartPt.X + (q.destinationPosition.Value.X - minX) * adjustedTileScale,
                                drawStartPt.Y + (q.destinationPosition.Value.Y - minY) * adjustedTileScale);

                            drawOrder dO =
                                q.getDrawOrderTexture(drawPt, drawPt2, depth + -.0001f);
                            if (q.ignoreDarkness)
                                Game1.drawQueueIgnoreDarkness.Add(dO);
                            else
                                Game1.addToDrawQueue(dO);
                        }
                        else
                        {
                            drawOrder dO =
                                q.getDrawOrderTexture(drawPt, depth + -.0001f);
                            if (q.ignoreDarkness)
                                Game1.drawQueueIgnoreDarkness.Add(dO);
                            else
                                Game1.addToDrawQueue(dO);
                        }


                    }
                }
            // In rolling-pin zones a sky light sits 70 px above the top centre. Its colour is
            // brightness + .45, capped at 1, with alpha brightness + .015.
            if (drawLights)
                if (currentlyInRollingPinZone)
                {
                    float brightness = Game1.currentGameState.getSkyBrightness();
                    Color bColor = new Color(Math.Min(1, brightness + .45f), Math.Min(1, brightness + .45f), Math.Min(1, brightness + .45f), brightness + .015f);
                    Light skyLight = new Light("krypton", bColor,
                        8 + 4 * brightness);
                    skyLight.Draw(new Vector2((int)(onscreenRectangle.Width / 2), -70f), 1f);
                }


            if (drawUIElements)
                if (drawDamageNumbers)
                {
                    foreach (UI.DamageNumber g in UI.UIManager.I.damageNumbers)
                    {
                        // World-positioned damage numbers are converted to screen; others already
                        // hold screen coordinates.
                        if (g.useWorldPos)
                            drawPt = new Vector2(drawStartPt.X + (g.position.X - minX) * adjustedTileScale,
                                    drawStartPt.Y + (g.position.Y - minY) * adjustedTileScale);
                        else
                            drawPt = g.position;
                        depth = depthOffset + .1f + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
                        g.Draw(drawPt, depth + -.1f);
                    }
                }


            // In wire view, each trigger rectangle is outlined between its top-left and
            // bottom-right tiles.
            if (canDrawHidden)
                if (drawWires)
                {
                    foreach (Trigger t in zone.triggers)
                    {
                        for (int i = 0; i < t.topLeft.Count; i++)

                            t.Draw(getTileCoordScreenPosition(t.topLeft[i]), getTileCoordScreenPosition(t.btmRight[i]), adjustedScale, Color.DarkMagenta, baseDepth);

                    }


                }
            Vector2 flagPos;
            // Discovered ports in this zone within 100 tiles get a faction flag and shadow. In
            // rolling-pin zones the flag is held at or below one row above the pin and shrinks as
            // it is pushed down, shifting right to stay centred.
            if (drawLocationFlags)
            if (Game1.currentGameState.locations.ContainsKey(zone.ID)) 
                foreach (Location l in Game1.currentGameState.locations[zone.ID].Values)
                {
                    if (l.zoneThisLocationIsIn == zone.ID)
                        if (l.port && l.discovered)
                        if (l.xy.distanceInTiles(new TileCoord(position)) < 100)
                        {
                            flagPos = getTileCoordScreenPosition(l.xy - TileCoord.One) + new Vector2(0, -Game1.tileCenter.Y * adjustedScale);
                            float addPixelsTop = adjustedScale;
                            if (currentlyInRollingPinZone)
                            {
                                float yLevel = (baseRollpinPos - 1) * adjustedTileScale;
                                addPixelsTop = Math.Max(0f, Math.Min(addPixelsTop, (flagPos.Y - yLevel + adjustedTileScale*.65f) / adjustedTileScale));
                                flagPos.Y = Math.Max(flagPos.Y, yLevel);
                                float differenceInScale = adjustedScale - addPixelsTop;
                                flagPos.Y += Math.Min(adjustedTileScale + 2, (adjustedScale - addPixelsTop) * adjustedTileScale * .75f);
                                flagPos.X += Game1.tileSize * differenceInScale / 2;
                            }

                            Game1.addToDrawQueue(new drawOrderTexture(l.getFactionIcon(false) + "_overworld", flagPos, Color.White, addPixelsTop, baseDepth, "", "", "", false));
                            Game1.addToDrawQueue(new drawOrderTexture("flag_shadow_flat", flagPos, new Color(.5f, .5f, .5f, .5f), addPixelsTop, baseDepth + .00000006f, "", "", "", false));
                        }
                }





            // Background textures missing from Game1.textures are skipped. Each later texture goes
            // slightly behind the one before, and all are offset by parallax and rolling-pin
            // scroll.
            for (int i = 0; i < zone.backgroundTex.Count; i++)
            {
                if (!Game1.textures.ContainsKey(zone.backgroundTex[i]))
                    continue;
                float width = Game1.textures[zone.backgroundTex[i]].Width;

                float moveBy = getParallaxOffset(zone, onscreenRectangle, width);
                float moveByHeight = getRollingPinScrollBackgroundTexOffset(zone, onscreenRectangle,
                    Game1.textures[zone.backgroundTex[i]].Height);

                Game1.addToDrawQueue(
            new drawOrderTexture(zone.backgroundTex[i], new Rectangle(
                (int)(moveBy),
                (int)(moveByHeight),
                (int)(Game1.textures[zone.backgroundTex[i]].Width * scale),
                (int)(Game1.textures[zone.backgroundTex[i]].Height * scale)),
                null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.8f - .00000006f * i));

            }

            // When the area limit or the sweep is active, black bars cover any screen area left of
            // or above the zone's first tile.
            if (drawTiles)
                if (drawZoneLimitCheck || blackenTilesRowY > 0)
                {
                    drawPt = new Vector2(drawStartPt.X + -minX * adjustedTileScale,
                                    drawStartPt.Y + -minY * adjustedTileScale);
                    if (drawPt.X > 0)
                        Game1.addToDrawQueue(new drawOrderTexture("pixel", new Rectangle(0, 0,
                            (int)(drawPt.X), onscreenRectangle.Height), null,
                        Color.Black, 0f, Vector2.Zero, SpriteEffects.None, .09f));
                    if (drawPt.Y > 0)
                        Game1.addToDrawQueue(new drawOrderTexture("pixel", new Rectangle(0, 0,
                            onscreenRectangle.Width, (int)drawPt.Y), null,
                        Color.Black, 0f, Vector2.Zero, SpriteEffects.None, .09f));
                }



            // Undoes the shift added at the start, so Update sees the camera's true position.
            position -= cameraOffset;
        }

        /// <summary>
        /// Uses unscaled tileScale and the last Draw's origin, then raises the highlight by the
        /// tile height. It is skipped above the rolling pin. A drop to the tile below passes
        /// heightDiff so the style can draw the step.
        /// </summary>
        private void drawHighlight(TileCoord tH, ref TileHighlight t, float cameraDepth, ref Rectangle offscreenRectangle, float alpha, float scaleOffset = 0f, float rot = 0f)
        {
            drawPt = new Vector2(drawStartPt.X + (tH.X - minX) * tileScale,
                drawStartPt.Y + (tH.Y - minY) * tileScale);
            depth = cameraDepth + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
            drawPt.Y -= ZoneManager.I.z.getTileAt(tH).height * (scale + scaleOffset);
            if (ZoneManager.I.z.rollingPinStyle)
                if (isScreenPositionAboveRollingPin(drawPt))
                    return;
            int heightDiff = ZoneManager.I.getHeightDiff(tH, TileCoord.YOne);
            if (heightDiff < 0)
                t.Draw(drawPt, alpha, scale + scaleOffset, depth + .0001f, heightDiff, rot);
            else
                t.Draw(drawPt, alpha, scale + scaleOffset, depth + .0001f, rot);
        }

        /// <summary>
        /// Draws at a given screen point, with the pulsing alpha times alphaMult capped at 1.
        /// </summary>
        public void drawHighlight(Vector2 screenPos, ref TileHighlight t, float depth, float alphaMult = 1f, float scaleMult = 1f)
        {
            t.Draw(screenPos, Math.Min(currentTileHighlightAlpha * alphaMult, 1f), scale * scaleMult, depth, 0, 0f);
        }

        /// <summary>
        /// Takes the highlight by value so callers can pass foreach iteration variables, which C#
        /// will not pass by ref.
        /// </summary>
        private void drawHighlight(TileCoord tH, TileHighlight t, float cameraDepth, ref Rectangle offscreenRectangle, float alpha, float scaleOffset = 0f)
        {
            drawHighlight(tH, ref t, cameraDepth, ref offscreenRectangle, alpha, scaleOffset, 0f);
        }

        /// <summary>
        /// Tiles the zone's background terrain sprite behind one tile. Parallax shifts it by the
        /// camera position modulo 1/ratio: at ratio .5 and X 3.3 the shift is 1.3 * .5 = .65 tiles.
        /// The area grows a tile toward the scroll direction and into right or lower neighbours
        /// that hide the background.
        /// </summary>
        public void drawBackground(Vector2 drawPt, Vector2 t, float depth)
        {
            if (ZoneManager.I.z.bgTerrainTypeID == "") return;

            if (!Data.terrainTypes.ContainsKey(ZoneManager.I.z.bgTerrainTypeID))
                return;
            depth += .1f;
            float alpha = ZoneManager.I.z.bgScale;
            Rectangle sourceRect = TerrainType.getSourceRect(Data.terrainTypes[ZoneManager.I.z.bgTerrainTypeID].IDnum, false);
            string pR = Data.terrainTypes[ZoneManager.I.z.bgTerrainTypeID].pR;
            string pG = Data.terrainTypes[ZoneManager.I.z.bgTerrainTypeID].pG;
            string pB = Data.terrainTypes[ZoneManager.I.z.bgTerrainTypeID].pB;
            // The period is 1/ratio tiles, so the pattern repeats after the camera has moved that
            // far.
            Vector2 remainder = new Vector2(position.X % (1f / ZoneManager.I.z.bgParallaxRatio), position.Y % (1f / ZoneManager.I.z.bgParallaxRatio));
            remainder *= ZoneManager.I.z.bgParallaxRatio;
            drawPt -= remainder * Game1.tileSize * scale;
            drawPt.X = (float)Math.Floor(drawPt.X);
            drawPt.Y = (float)Math.Floor(drawPt.Y);
            if (alpha < 1f)
                drawPt -= Game1.tileVector2 * alpha * scale;

            Vector2 drawPtLeft = drawPt;
            Vector2 drawPtBtmRight = drawPt + (Game1.tileVector2 * scale);

            if (bgMoveOffset.X > 0) drawPt.X -= Game1.tileSize * alpha * scale;
            if (bgMoveOffset.Y > 0) drawPt.Y -= Game1.tileSize * alpha * scale;
            if (bgMoveOffset.X < 0) drawPtBtmRight.X += Game1.tileSize * alpha * scale;
            if (bgMoveOffset.Y < 0) drawPtBtmRight.Y += Game1.tileSize * alpha * scale;
            // Neighbours that do not show background are covered too, so the gap under them is
            // filled.
            if (!Data.terrainTypes[ZoneManager.I.z.getTileAt(new TileCoord(t.X + 1, t.Y)).terrainTypeID].showBackground) drawPtBtmRight.X += Game1.tileSize * scale;
            if (!Data.terrainTypes[ZoneManager.I.z.getTileAt(new TileCoord(t.X, t.Y + 1)).terrainTypeID].showBackground) drawPtBtmRight.Y += Game1.tileSize * scale;
            while (drawPt.X <= drawPtBtmRight.X)
            {
                while (drawPt.Y <= drawPtBtmRight.Y)
                {
                    Game1.drawQueueBackground.Add(new drawOrderTexture("terrain", drawPt + bgMoveOffset,
                        sourceRect, Color.White, 0f, Game1.tileCenter, scale * alpha, SpriteEffects.None,
                        depth, pR, pG, pB, false));
                    drawPt.Y += Game1.tileSize * scale * alpha;
                }
                drawPt.X += Game1.tileSize * scale * alpha;
                drawPt.Y = drawPtLeft.Y;
            }
        }

        /// <summary>
        /// Covers the screen with a grid of the zone's background particle, starting one particle
        /// before the wrapped camera offset. In rolling-pin zones a cell crossing the pin line is
        /// cropped from the top: cell top 0, height 100, pin 40 gives percentCovered .4, so 40 px
        /// are removed.
        /// </summary>
        private void drawFullScreenBackgroundFX(float depth, float zoneScale, float zoneTileScale, float sinWaveMagnitude = 0f)
        {
            depth += .1f;
            string fxID = ZoneManager.I.z.bgFXID;
            if (!Data.FXs.ContainsKey(fxID))
                return;
            string particleID = Data.FXs[fxID].particleID;
            if (!Data.particles.ContainsKey(particleID))
                return;
            // The FX object is reused across frames and rebuilt only when missing or when the
            // zone's FX ID changes.
            if (bgFX == null
                || fxID != bgFXID)
            {
                bgFX = Data.getFX(fxID, Color.White, Vector2.Zero)[0];
                bgFXID = fxID;
            }

            float newScale = zoneScale * bgFX.scale;
            Vector2 particleSize = new Vector2(newScale * Data.particles[particleID].sourceRect.Width,
                newScale * Data.particles[particleID].sourceRect.Height);
            Vector2 drawPt = new Vector2(((position.X * zoneTileScale) % particleSize.X),
                                     ((position.Y * zoneTileScale) % particleSize.Y)) * -1;
            // The sine term adds a vertical bob of up to the given magnitude, shifted down by
            // twice the magnitude.
            if (sinWaveMagnitude != 0f)
                drawPt.Y += Game1.sin_offset * sinWaveMagnitude - sinWaveMagnitude * 2;

            Vector2 targetSize =
                new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height);
            Vector2 drawPosStart = drawPt - particleSize;

            while (drawPosStart.X < targetSize.X)
            {
                while (drawPosStart.Y < targetSize.Y)
                {
                    Vector2 textureDimensions = particleSize;
                    drawOrder d = bgFX.getDrawOrderTexture(drawPosStart, 0);
                    d.scale = newScale;
                    d.depth = depth;
                    if (currentlyInRollingPinZone)
                    {
                        float rollpinYPos = baseRollpinPos * zoneTileScale;
                        if (rollpinYPos > drawPosStart.Y
                             &&
                                 rollpinYPos <
                                     drawPosStart.Y + textureDimensions.Y)
                        {
                            float percentCovered = 1 - ((drawPosStart.Y + textureDimensions.Y - (rollpinYPos)) / textureDimensions.Y);
                            int heightRemove = (int)(percentCovered * textureDimensions.Y);
                            d.position.Y += heightRemove;
                            ((drawOrderTexture)d).destRect = new Rectangle((int)d.position.X, (int)d.position.Y, (int)particleSize.X, (int)textureDimensions.Y - heightRemove);
                        }
                    }

                    Game1.drawQueueReflective.Add(d);
                    drawPosStart.Y += textureDimensions.Y;
                }
                drawPosStart.X += particleSize.X;
                drawPosStart.Y = drawPt.Y;
            }
        }


        /// <summary>
        /// Clears tracking unless the same actor is already tracked; trackActor=true makes it
        /// follow from now on. The target is aimed half a tile below the actor.
        /// </summary>
        public void pointCameraAt(string actorID, bool trackActor = false)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            fixedCamera = false;
            if (actorID != actorToTrackID)
                actorToTrackID = null;
            if (trackActor)
                actorToTrackID = actorID;
            if (ZoneManager.I.getActor(actorID) != null)
                targetPosition = (ZoneManager.I.getActor(actorID).position + tileOffset + new Vector2(0, .5f));
        }
        /// <summary>
        /// Aims at a tile: (3, 4) becomes (3.5, 5.0) with the default tileOffset. Tracking stops,
        /// and the camera can be marked fixed.
        /// </summary>
        public void pointCameraAt(TileCoord tc, bool fixedCamera = false)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            this.fixedCamera = fixedCamera;
            actorToTrackID = null;
            targetPosition = (tc.ToVector2() + tileOffset + new Vector2(0, .5f));
        }
        /// <summary>
        /// Aims at the midpoint of two tiles, computed with TileCoord arithmetic, with the same
        /// offsets as the single-tile version.
        /// </summary>
        public void pointCameraAt(TileCoord tc1, TileCoord tc2, bool fixedCamera = false)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            this.fixedCamera = fixedCamera;
            actorToTrackID = null;
            TileCoord tc = tc1 + (tc2 - tc1)/2;
            targetPosition = (tc.ToVector2() + tileOffset + new Vector2(0, .5f));
        }

        /// <summary>
        /// Aims at the float midpoint of two world points.
        /// </summary>
        public void pointCameraAt(Vector2 v1, Vector2 v2, bool fixedCamera = false)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            this.fixedCamera = fixedCamera;
            actorToTrackID = null;
            Vector2 v = new Vector2(v1.X + ((v2.X - v1.X) / 2), v1.Y + ((v2.Y - v1.Y) / 2));
            targetPosition = (v + tileOffset + new Vector2(0, .5f));
        }

        /// <summary>
        /// Jumps at once instead of easing: position, target, offset and last movement are all
        /// reset, then clamped to the edges.
        /// </summary>
        public void setCameraTo(Vector2 v)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            targetPosition = v;
            position = targetPosition;
            offset = Vector2.Zero;
            movementThisUpdate = Vector2.Zero;
            adjustPositionForEdges();
        }
        public void setCameraTo(TileCoord tc)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            targetPosition = (tc.ToVector2() + tileOffset + new Vector2(0, .5f));
            position = targetPosition;
            offset = Vector2.Zero;
            movementThisUpdate = Vector2.Zero;
            adjustPositionForEdges();
        }
        /// <summary>
        /// Changes the tracked actor unless the lock timer is running; an empty ID stops tracking.
        /// </summary>
        public void trackActor(string actorID)
        {
            if (cameraCantBeChangedTimer > 0)
                return;
            actorToTrackID = actorID;
        }

        /// <summary>
        /// Keeps the view inside the zone: the centre stays half a screen plus half a tile from
        /// each edge. With 32 px tiles and an 800 px screen that is (32 + 800) / 64 = 13 tiles. It
        /// is skipped in build mode and where the zone allows the camera past its edges.
        /// </summary>
        public void adjustPositionForEdges()
        {
            if (InputManager.I.currentMode == InputManager.gameMode.build)
                return;

            float distanceToSide = 0,
                distanceToTop = 0;
            if (!ZoneManager.I.z.allowCameraPastZoneEdges)
            {
                distanceToSide = ((tileScale + Game1.screenRectangle.Width)) / ((tileScale) * 2);
                distanceToTop = ((tileScale + Game1.screenRectangle.Height)) / ((tileScale) * 2);
                position.X = Math.Max(position.X, distanceToSide);
                position.X = Math.Min(position.X, (float)(ZoneManager.I.z.sizeX - distanceToSide));
                position.Y = Math.Max(position.Y, distanceToTop);
                position.Y = Math.Min(position.Y, (float)(ZoneManager.I.z.sizeY - distanceToTop));
            }
        }

        /// <summary>
        /// Compares against the pin line plus three quarters of a tile, in unscaled screen pixels.
        /// </summary>
        public bool isScreenPositionAboveRollingPin(Vector2 screenPos)
        {
            if (screenPos.Y <
                (baseRollpinPos + .75f) * tileScale)
                return true;
            return false;
        }
        public bool isWorldTCAboveRollingPin(TileCoord tc)
        {
            if (isScreenPositionAboveRollingPin(getScreenPositionAtTileCoord(tc)))
                return true;
            return false;
        }

        /// <summary>
        /// A "!" prefix cancels instead of adding. Known FX go to the screen-position overload with
        /// the camera position; any other ID is played as a sound, at once or after the delay.
        /// </summary>
        public static void addFXtoQueue(string fx, bool useScreenPos = true, float initialDelayMod = 0f)
        {
            if (checkAndTryCancelFXOrSound(fx))
                return;
            // Every add path stops once the queue holds more than 5000 FX.
            if (drawFXQueue.Count > 5000)
                return;
            if (Data.FXs.ContainsKey(fx))
            {
                addFXtoQueue(fx, "White", Game1.camera.position,useScreenPos, -1f, initialDelayMod);
            }
            else
            {
              if (initialDelayMod == 0f)
              SoundManager.I.playSound(fx);
              else SoundManager.I.queueSound(fx, 1f, 0f, initialDelayMod);
            }
        }
        public static void addFXtoQueue(string fx, TileCoord worldTC, string color = "White")
        {
            if (drawFXQueue.Count > 5000)
                return;
            addFXtoQueue(fx, color, worldTC.ToVector2(), 0f, 1f, Vector2.Zero, Vector2.Zero);
        }
        public static void addFXtoQueue(string fx, Vector2 worldPos, string color = "White")
        {
            if (drawFXQueue.Count > 5000)
                return;
            addFXtoQueue(fx, color, worldPos, 0f, 1f, Vector2.Zero, Vector2.Zero);
        }
        public static void addFXtoQueue(string fx, Vector2 worldPos, string actorID, string color)
        {
            if (drawFXQueue.Count > 5000)
                return;
            addFXtoQueue(fx, color, worldPos, 0f, 1f, Vector2.Zero, Vector2.Zero, actorID: actorID);
        }
        /// <summary>
        /// The two positions switch roles when passed on: destPos becomes the target and worldPos
        /// the origin, so the FX travels from worldPos to destPos.
        /// </summary>
        public static void addFXtoQueue(string fx, Vector2 worldPos, Vector2 destPos, string color = "White",
            float rotMod = 0f, Vector2? velocMod = null,
            string actorID = "")
        {
            if (drawFXQueue.Count > 5000)
                return;
            Vector2 velocMod2 = new Vector2();
            if (velocMod != null)
                velocMod2 = velocMod.Value;
            addFXtoQueue(fx, color, destPos, worldPos, 0f, rotMod, 1f, velocMod2, Vector2.Zero, actorID: actorID);
        }

        /// <summary>
        /// Optionally raises the point by its tile height, in tile units. In rolling-pin zones a
        /// point above rollpinY is folded back down: with rollpinY 22, Y 20 becomes 22.2.
        /// </summary>
        public static void addFXtoQueue(string fx, Vector2 worldPos, bool incorporateRollingPinAndHeightPosAdjust)
        {
            if (drawFXQueue.Count > 5000)
                return;
            if (incorporateRollingPinAndHeightPosAdjust)
            {
                
                worldPos.Y -= ZoneManager.I.getTile(new TileCoord(worldPos)).height * (1f / Game1.tileSize);
                if (ZoneManager.I.z.rollingPinStyle)
                                if (worldPos.Y < Game1.camera.rollpinY)
                    worldPos.Y = Game1.camera.rollpinY - 
                        (worldPos.Y-Game1.camera.rollpinY)*.1f;
            }
            addFXtoQueue(fx, worldPos, "White");
        }
        /// <summary>
        /// World-position overload. Each FX from Data.getFX is offset to worldPos and the tile
        /// height, scaled by the current zoom, and adjusted by the additive modifiers and the alpha
        /// multipliers. It can rotate its starting motion by its rotation and borrow the tile's
        /// terrain sprite and palette.
        /// </summary>
        public static void addFXtoQueue(string fx, string color, Vector2 worldPos, float rotMod, float scaleMult, 
            Vector2 velocMod, Vector2 accelMod, float speedMult = 1, float initialDelayMod = 0, float durationMod = 0, 
            float rotVelocMod = 0, float rotAccelMod = 0, float scaleVelocMod = 0, float scaleAccelMod = 0,
            byte alphaVelocMult = 1, byte alphaAccelMult = 1, string actorID = "")
        {
            if (checkAndTryCancelFXOrSound(fx))
                return;
            if (drawFXQueue.Count > 5000)
                return;
            // All modifiers are relative, so the same FX definition can be reused at any place,
            // angle and size.
            List<drawOrderFX> newFXS = Data.getFX(fx, worldPos, color, initialDelayMod, actorID: actorID);

            Tile tile = ZoneManager.I.getTile(new TileCoord(worldPos));
            FXData fxD;
            Data.FXs.TryGetValue(fx, out fxD);
            foreach (drawOrderFX newFX in newFXS)
            {
                newFX.position += worldPos;
                newFX.position.Y += tile.getHeightDrawPtMod(1f / Game1.tileSize);
                if (newFX.addTileHeightDepth)
                    newFX.depth += tile.getHeightDepthAdjust();
                newFX.rotation += rotMod;
                newFX.scale = newFX.scale * Scale * scaleMult;
                newFX.veloc += velocMod;
                newFX.accel += accelMod;
                newFX.speed *= speedMult;
                newFX.initialDelay += initialDelayMod;
                newFX.duration += durationMod;
                newFX.rotVeloc += rotVelocMod;
                newFX.rotAccel += rotAccelMod;
                newFX.scaleVeloc += scaleVelocMod;
                newFX.scaleAccel += scaleAccelMod;
                newFX.alphaVeloc *= alphaVelocMult;
                newFX.alphaAccel *= alphaAccelMult;
                if (fxD != null)
                {
                    if (fxD.rotateStartingVelocAccel)
                    {
                        newFX.veloc = Data.RotateVector2(newFX.veloc, newFX.rotation, Vector2.Zero);
                        newFX.accel = Data.RotateVector2(newFX.accel, newFX.rotation, Vector2.Zero);
                    }
                }

                if (newFX.useTileTerrainData)
                {
                    int terrainType = tile.terrainTypeIDnum;
                    int spriteSheetOffset = Data.terrainTypes_array[terrainType].sprite;
                    newFX.texture = Data.terrainTypes_array[terrainType].texture;
                    spriteSheetOffset += tile.spriteOffset;
                    Rectangle sourceRect2 = TerrainType.getSourceRect(spriteSheetOffset, 0, 0, 0, TerrainType.SpriteType.single, false);
                    newFX.sourceRect.X += sourceRect2.X;
                    newFX.sourceRect.Y += sourceRect2.Y;

                    newFX.pR = Data.terrainTypes_array[terrainType].pR;
                    newFX.pG = Data.terrainTypes_array[terrainType].pG;
                    newFX.pB = Data.terrainTypes_array[terrainType].pB;
                }

                drawFXQueue.Add(newFX);
            }
        }
            /// <summary>
            /// Targeted overload. An FX with a travel speed, or any "throw_" FX (which uses the
            /// "throw" FX speed), starts at the origin and moves toward the target along the
            /// normalised direction, plus the fixed and random target offsets. That path reads
            /// originWorldPos.Value, so a throw needs an origin; other FX sit on the target.
            /// </summary>
            public static void addFXtoQueue(string fx, string color, Vector2 targetWorldPos, Vector2? originWorldPos,
                float originRot, float rotMod, float scaleMult, Vector2 velocMod,
                Vector2 accelMod, float speedMult = 1, float initialDelayMod = 0, 
                float durationMod = 0, float rotVelocMod = 0, float rotAccelMod = 0,
                float scaleVelocMod = 0, float scaleAccelMod = 0,
                byte alphaVelocMult = 1, byte alphaAccelMult = 1, string actorID = "")
        {
            if (checkAndTryCancelFXOrSound(fx))
                return;
            if (drawFXQueue.Count > 5000)
                return;
            List<drawOrderFX> newFXS = Data.getFX(fx, targetWorldPos, color, initialDelayMod, actorID: actorID);


            FXData fxD;
            Data.FXs.TryGetValue(fx, out fxD);
            Tile tile = ZoneManager.I.getTile(new TileCoord(targetWorldPos));
            foreach (drawOrderFX newFX in newFXS)
            {
                bool castingItemFX = fx.StartsWith("throw_") &&
                    (fxD == null || fxD.useItemSpeedIfItemFX);
                if (!castingItemFX)
                if (fxD == null || fxD.travelToTargetSpeed==0)
                    newFX.position += targetWorldPos;
                newFX.rotation += rotMod;
                if (newFX.addTileHeightDepth)
                    newFX.depth += tile.getHeightDepthAdjust();
                newFX.scale = newFX.scale * Scale * scaleMult;
                newFX.veloc += velocMod;
                newFX.accel += accelMod;
                if (fxD != null || castingItemFX)
                {
                    if (castingItemFX || (fxD.travelToTargetSpeed != 0 && originWorldPos != null))
                    {
                        Vector2 dir = targetWorldPos - originWorldPos.Value;
                        // Normalising a zero vector would give NaN, so origin and target being the
                        // same leaves the direction zero.
                        if (dir != Vector2.Zero)
                            dir.Normalize();
                        if (castingItemFX)
                            newFX.veloc += (Data.FXs["throw"].travelToTargetSpeed) * dir;
                        else newFX.veloc += (fxD.travelToTargetSpeed) * dir;
                        newFX.position += originWorldPos.Value;
                        newFX.destinationPosition = targetWorldPos;
                        
                        if (fxD != null)
                        {
                            newFX.destinationPosition += fxD.targetPosOffset;
                        }
                        if (fxD != null)
                        {
                            newFX.destinationPosition += new Vector2(fxD.targetRandPosOffset.X * (float)Game1.random.NextDouble(),
                                fxD.targetRandPosOffset.Y * (float)Game1.random.NextDouble());
                        }
                    }
                }
                if (fxD != null && fxD.addCasterRotation)
                {
                    newFX.rotation += originRot;
                }
                if (fxD != null && fxD.rotateStartingVelocAccel)
                {
                    newFX.veloc = Data.RotateVector2(newFX.veloc, newFX.rotation, Vector2.Zero);
                    newFX.accel = Data.RotateVector2(newFX.accel, newFX.rotation, Vector2.Zero);
                }

                if (newFX.useTileTerrainData)
                {
                    int terrainType = tile.terrainTypeIDnum;
                    int spriteSheetOffset = Data.terrainTypes_array[terrainType].sprite;
                    spriteSheetOffset += tile.spriteOffset;
                    Rectangle sourceRect2 = TerrainType.getSourceRect(spriteSheetOffset, 0, 0, 0, TerrainType.SpriteType.single, false);
                    newFX.sourceRect.X += sourceRect2.X;
                    newFX.sourceRect.Y += sourceRect2.Y;
                    newFX.texture = Data.terrainTypes_array[terrainType].texture;

                    newFX.pR = Data.terrainTypes_array[terrainType].pR;
                    newFX.pG = Data.terrainTypes_array[terrainType].pG;
                    newFX.pB = Data.terrainTypes_array[terrainType].pB;
                }

                newFX.speed *= speedMult;
                newFX.initialDelay += initialDelayMod;
                newFX.duration += durationMod;
                newFX.rotVeloc += rotVelocMod;
                newFX.rotAccel += rotAccelMod;
                newFX.scaleVeloc += scaleVelocMod;
                newFX.scaleAccel += scaleAccelMod;
                newFX.alphaVeloc *= alphaVelocMult;
                newFX.alphaAccel *= alphaAccelMult;

                drawFXQueue.Add(newFX);
            }
        }


        /// <summary>
        /// Screen-position overload. Unless locked to the screen, the FX is placed at the world
        /// point under screenPos and scaled by the zoom. It ignores darkness and uses depth .05,
        /// unless terrain depth or an explicit depth applies, and can face along its velocity.
        /// </summary>
        public static void addFXtoQueue(string fx, string color, Vector2 screenPos, bool lockToScreenPos = false,
            float depth = -1, float initialDelayMod = 0)
        {
            if (checkAndTryCancelFXOrSound(fx))
                return;
            if (drawFXQueue.Count > 5000)
                return;
            Vector2 worldPos = Game1.camera.getTileVector2AtScreenPosition(screenPos, true);
            List<drawOrderFX> newFXS = Data.getFX(fx, worldPos, color, 
                initialDelayMod, lockToScreenPos);


            foreach (drawOrderFX newFX in newFXS)
            {
                if (!lockToScreenPos)
                    newFX.position += worldPos;
                else newFX.position = screenPos + newFX.origin;
                if (!lockToScreenPos)
                    newFX.scale = newFX.scale * Scale;
                newFX.ignoreDarkness = true;
                newFX.depth = .05f;
                newFX.positionIsScreenPosition = lockToScreenPos || newFX.positionIsScreenPosition;
                // Terrain depth is taken at the tile under the FX, through the same conversion
                // helpers, so it sorts with that tile's row.
                if (newFX.useTerrainDepth)
                    newFX.depth = Game1.camera.getDepthAtScreenPosition(
                       Game1.camera.getScreenPositionAtTileCoord(new TileCoord(newFX.position))
                        );
                if (depth!=-1)
                        newFX.depth = depth;
                // A larger depthMod lowers depth by a millionth per unit.
                newFX.depth += newFX.depthMod*-.000001f;
                if (newFX.rotateBasedOnVelocity)
                if (newFX.veloc != Vector2.Zero)
                    newFX.rotation = Data.particles[newFX.ID].rotation + Data.Vector2ToAngle(newFX.veloc);

                drawFXQueue.Add(newFX);
            }
        }

        /// <summary>
        /// "!abc" removes every queued FX whose ID contains "abc" and stops the sound "abc"; it
        /// returns true so the caller adds nothing.
        /// </summary>
        public static bool checkAndTryCancelFXOrSound(string fx)
        {
            if (fx.StartsWith("!"))
            {
                fx = fx.Remove(0, 1);
                clearFXQueue(fx);
                SoundManager.I.stopSound(fx);
                return true;
            }
            else return false;
        }
        /// <summary>
        /// An empty argument clears everything; otherwise IDs are matched as substrings, with i--
        /// after each removal.
        /// </summary>
        public static void clearFXQueue(string fx = "")
        {
            if (fx == "")
                drawFXQueue.Clear();
            else
                for (int i = 0; i < drawFXQueue.Count; i++)
                    if (((drawOrderFX)drawFXQueue[i]).ID.Contains(fx))
                    {
                        drawFXQueue.RemoveAt(i);
                        i--;
                    }
        }

        /// <summary>
        /// Zeroing the row counter ends the sweep at once, and the next Update may start a new one.
        /// </summary>
        public void clearBlackenTiles()
        {
            tilesToNotBlacken.Clear();
            blackenTilesRowY = 0;
        }

        /// <summary>
        /// Replaces any group under this ID with one style and a new list built from tc. It writes
        /// through Game1.camera rather than this instance.
        /// </summary>
        public void addTileHighlights(string ID, TileHighlight tH, List<TileCoord> tc)
        {
            Game1.camera.tileHighlightsWithIDs[ID] = new Dictionary<TileHighlight, List<TileCoord>>();
            Game1.camera.tileHighlightsWithIDs[ID].Add(tH, new List<TileCoord>(tc));
        }

        public void clearTileHighlightsOfID(string ID = "")
        {
            if (ID == "")
                tileHighlightsWithIDs.Clear();
            else tileHighlightsWithIDs.Remove(ID);
        }

        /// <summary>
        /// True if the tile is in the green list or in the green arrow list; the arrow lookup is
        /// made with a rotation of -360.
        /// </summary>
        public bool doTileHighlightsGreenContainTC(TileCoord tc)
        {
            if (tileHighlightsGreen.Contains(tc)
                || tileHighlightsGreenArrowBG.Contains(new TileCoordAndRot(tc, -360f)))
                return true;
            return false;
        }
        public bool doTileHighlightsGreenContainTC(TileCoordAndRot tc)
        {
            if (tileHighlightsGreen.Contains(new TileCoord((TileCoord)tc))
                || tileHighlightsGreenArrowBG.Contains(tc))
                return true;
            return false;
        }
            /// <summary>
            /// With the grid origin inside the screen, each buffer is cut by the number of whole
            /// tiles between the screen edge and the origin (two extra rows at the top). A null
            /// tile counts as offscreen.
            /// </summary>
            public bool isTCOnscreen(TileCoord tc, int bufferLeft, int bufferRight, int bufferTop, int bufferBtm)
        {
            if (drawStartPt.X > -tileScale && drawStartPt.Y > -tileScale)
            {
                bufferLeft -= (int)(drawStartPt.X / tileScale);
                bufferRight -= (int)(drawStartPt.X / tileScale);
                bufferTop -= (int)((drawStartPt.Y + 2 * tileScale) / tileScale);
                bufferBtm -= (int)((drawStartPt.Y + 2 * tileScale) / tileScale);
            }
            if (tc == null)
                return false;
            else if (tc.X - bufferLeft < minOnscreenX)
                return false;
            else if (tc.X + bufferRight > maxOnscreenX)
                return false;
            else if (tc.Y - bufferTop < minOnscreenY)
                return false;
            else if (tc.Y + bufferBtm > maxOnscreenY)
                return false;
            return true;
        }
        /// <summary>
        /// Uses the last Draw's origin and unscaled tileScale. The tile's actor draw adjustment is
        /// added only for in-bounds tiles, unless adjustments are switched off.
        /// </summary>
        public Vector2 getScreenPositionAtTileCoord(TileCoord tc,
            bool ignoreHeightAndOtherAdjustments = false, bool ignoreZoneBounds = false)
        {
            if (tc == null)
                return Vector2.Zero;
            Vector2 v = new Vector2(drawStartPt.X + (tc.X - minX) * tileScale,
                                           drawStartPt.Y + (tc.Y - minY) * tileScale);
            if (ignoreZoneBounds)
            {
                if (!(tc.X >= 0 && tc.Y >= 0 && tc.X <= ZoneManager.I.z.sizeX) || tc.Y > ZoneManager.I.z.sizeY)
                    return v;
            }
            Vector2 bounds = tc.ToVector2();
            if (!ignoreHeightAndOtherAdjustments)
            if (!ZoneManager.I.checkForZoneBounds(ref bounds))
                v.Y += ZoneManager.I.z.tiles[tc.X, tc.Y].getActorDrawPtMod(scale);
            return v;
        }

        public Vector2 getScreenPositionAtTileVector2(Vector2 tV)
        {
            Vector2 v = new Vector2(drawStartPt.X + (tV.X - minX) * tileScale,
                                           drawStartPt.Y + (tV.Y - minY) * tileScale);
            Vector2 bounds = tV;
            if (!ZoneManager.I.checkForZoneBounds(ref bounds))
                v.Y += ZoneManager.I.z.tiles[(int)tV.X, (int)tV.Y].getActorDrawPtMod(scale);

            return v;
        }

        /// <summary>
        /// Screen to tile: (p - drawStartPt) / tileScale + .5, then minX/minY. With 32 px tiles and
        /// the origin at (0, 0), the point (48, 16) gives (2.0, 1.0) before the minimum is added.
        /// If the tile below is higher, clicks near the bottom of this tile go to that tile.
        /// </summary>
        public TileCoord getTileCoordAtScreenPosition(Vector2 screenPosition, bool ignoreHeight = false)
        {
            Vector2 returnTileCoord = ((screenPosition - drawStartPt)
                / tileScale) + new Vector2(.5f, .5f);
            TileCoord vV = new TileCoord(returnTileCoord);
            vV.X += minX;
            vV.Y += minY;

            // Tiles already in blue, green or red highlights keep the plain result, so clicking a
            // highlighted tile selects it.
            bool ignoreSelfHeightDueToIHitThis = tileHighlightsBlue.Contains(vV)
                || doTileHighlightsGreenContainTC(vV) || tileHighlightsRed.Contains(vV);

            if (!ignoreHeight && !ignoreSelfHeightDueToIHitThis)//if I hit anything, don't adjustment
            {

                int curHeight = ZoneManager.I.z.getTileAt(vV).getEffectiveHeight(true);
                TileCoord nextTC = vV + TileCoord.YOne;
                int newHeight = ZoneManager.I.z.getTileAt(nextTC).getEffectiveHeight(true) - curHeight;
                if (newHeight > 0)
                {
                    // The lower threshold is 1 - heightDiff / tileSize, because scale / tileScale
                    // equals 1 / tileSize.
                    if (returnTileCoord.Y % 1 > 1 - newHeight * (1 * scale / tileScale))
                        vV.Y += 1;
                }
            }
            ZoneManager.I.checkForZoneBounds(ref vV);
            return vV;
        }


        /// <summary>
        /// Fractional version of the same conversion. Unless boundaries are ignored, an
        /// out-of-range point is replaced by the corrected TileCoord from checkForZoneBounds.
        /// </summary>
        public Vector2 getTileVector2AtScreenPosition(Vector2 screenPosition, bool ignoreBoundaries = false)
        {
            Vector2 returnTileCoord = ((screenPosition - drawStartPt)
                / tileScale) + new Vector2(.5f, .5f);
            returnTileCoord.X += minX;
            returnTileCoord.Y += minY;

            TileCoord tc = new TileCoord(returnTileCoord);
            if (!ignoreBoundaries)
                if (ZoneManager.I.checkForZoneBounds(ref tc))
                    return tc.ToVector2();
            return returnTileCoord;
        }
        /// <summary>
        /// A mounted actor is placed at its mount's position. In rolling-pin zones an actor above
        /// the pin row is lifted by a factor that grows with distance, matching the shrinking rows
        /// drawn in Draw.
        /// </summary>
        public Vector2 getActorScreenPosition(Actor a, float zoneScaleMult = 1f)
        {
            if (a.mountedOn != "")
            {
                Actor a2 = ZoneManager.I.getActor(a.mountedOn);
                if (a2 != null)
                    a = a2;
            }

            float scaleAdjustment = tileScale * zoneScaleMult;
            float scaleAdjustment2 = scale * zoneScaleMult;
            Vector2 v = new Vector2(drawStartPt.X
                + (a.position.X - minX) * scaleAdjustment,
                drawStartPt.Y + (a.position.Y - minY) * scaleAdjustment);
            Vector2 checkBounds = a.position;
            if (!ZoneManager.I.checkForZoneBounds(ref checkBounds))
            {
                v.Y += ZoneManager.I.z.tiles[a.positionTC.X, a.positionTC.Y].getActorDrawPtMod(scaleAdjustment2,
                    a.isJumping());
            }
            if (currentlyInRollingPinZone)
            {
                float sizeYRunThrough = (float)Math.Floor(onscreenDimensionsInTiles.Y) / 2f - rollpinAt - 2f,
                    decimalY = position.Y - (sizeYRunThrough + .49f);

                if (checkBounds.Y < decimalY)
                {
                    float toMult = 1 - checkBounds.Y / decimalY;

                    if (decimalY - checkBounds.Y > 4.4f)
                        toMult *= 1.1f;


                    if (checkBounds.Y + 1.55f< decimalY)
                        toMult *= (checkBounds.Y + 1.55f) / decimalY;

                    v.Y -= (checkBounds.Y - decimalY) * scaleAdjustment * 3.5f *
                        toMult;
                }
            }
            return v;
        }

        /// <summary>
        /// Same row-based depth formula as Draw, without a depth offset or tile mods.
        /// </summary>
        public float getActorDepth(Actor a)
        {
            drawPt = getActorScreenPosition(a);
            depth = .1f + (1 - (drawPt.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
            return depth;
        }
        public float getDepthAtScreenPosition(Vector2 screenPosition)
        {
            depth = .1f + (1 - (screenPosition.Y + 1 - drawStartPt.Y) / offscreenRectangle.Height) * .01f;
            return depth;
        }

        /// <summary>
        /// Raw grid position with no height or rolling-pin adjustment.
        /// </summary>
        public Vector2 getTileCoordScreenPosition(TileCoord tc)
        {
            Vector2 v = new Vector2(drawStartPt.X + (tc.X - minX) * tileScale,
                                           drawStartPt.Y + (tc.Y - minY) * tileScale);

            return v;
        }
        /// <summary>
        /// Tries the tile below first, shifted up a full tile, for tall sprites hanging over this
        /// one; then this tile; then the tile before height correction. tcOffset reports which one
        /// matched.
        /// </summary>
        public Item getItemAtScreenPosition(Vector2 screenPosition, ref TileCoord tcOffset, bool treatAllInteractiveItemsAsFullTile = false)
        {
            TileCoord vV = getTileCoordAtScreenPosition(screenPosition);
            TileCoord vV2 = getTileCoordAtScreenPosition(screenPosition, true);
            bool offsetTile = vV != vV2;
            if (ZoneManager.I.checkForZoneBounds(ref vV))
                return null;
            else
            {
                Item returnI = null;
                Vector2 tileScreenOffset = (((screenPosition - drawStartPt)
                    / scale) + Game1.tileCenter);

                tileScreenOffset.X %= Game1.tileSize;
                tileScreenOffset.Y %= Game1.tileSize;
                if (!treatAllInteractiveItemsAsFullTile || ZoneManager.I.getTile(vV).getAllInteractiveItems(true).Count == 0)
                returnI = getItemAtTC(vV + TileCoord.YOne, tileScreenOffset, -new Vector2(0, Game1.tileSize), offsetTile);


                tcOffset = TileCoord.Zero;
                if (returnI == null)
                {
                    returnI = getItemAtTC(vV, tileScreenOffset, Vector2.Zero, offsetTile);
                    if (returnI == null)
                    {
                        returnI = getItemAtTC(vV2, tileScreenOffset, Vector2.Zero, false, treatAllInteractiveItemsAsFullTile);
                        if (returnI != null)
                            if (vV != vV2)
                                tcOffset = vV2 - vV;
                    }
                }
                else tcOffset = TileCoord.YOne;
                return returnI;

            }
        }

        /// <summary>
        /// Pixel hit test on one tile. Items are reordered: roofs last when drawn, raised or
        /// low-priority items first. Each item's sprite is sampled at the click point and one pixel
        /// either side. Later matches override earlier ones, so the last match in that order wins.
        /// </summary>
        public Item getItemAtTC(TileCoord tc, Vector2 tileScreenOffset, Vector2 tileOffset, 
            bool offsetTile = false, bool treatAllInteractiveItemsAsFullTile = false)
        {

            Item returnItem = null;

            bool offsetTile2 = false;
            Tile t = ZoneManager.I.z.getTileAt(tc);
            if (t.hasAnyItemsWithProperty(ItemType.specialProperty.itemsOnSameTileAreRaised, null))
            {
                offsetTile2 = true;
                tileScreenOffset -= ZoneManager.I.z.getTileAt(tc).
                    getAllItemsWithProperty(ItemType.specialProperty.itemsOnSameTileAreRaised)[0].
                    getDrawAdjustment();
                // Subtracting -4 moves the offset down 4 px, undoing the raise drawn for items on
                // a raising item.
                tileScreenOffset.Y -= -4;
            }
            if (t.getEffectiveHeight(true) > 0)
            {
                if (offsetTile)
                    tileScreenOffset.Y -= t.getEffectiveHeight(true) * (1*scale/tileScale);
                else tileScreenOffset.Y += t.getEffectiveHeight(true);
            }
            // Working on a copy lets the loop reorder items without changing the tile's list.
            List<Item> itemsCopied = new List<Item>(t.items),
                containerForLast = new List<Item>();
            for (int i = 0; i < itemsCopied.Count; i++)
            {
                if (drawRoofs)
                    if (itemsCopied[i].hasSpecialProperty(ItemType.specialProperty.roof))
                    {
                        Item i2 = itemsCopied[i];
                        itemsCopied.Remove(i2);
                        i--;
                        containerForLast.Add(i2);
                        continue;
                    }
                if (itemsCopied[i].hasSpecialProperty(ItemType.specialProperty.itemsOnSameTileAreRaised))
                {
                    Item i3 = itemsCopied[i];
                    itemsCopied.Remove(i3);
                    itemsCopied.Insert(0, i3);
                }
                else if (itemsCopied[i].hasSpecialProperty(ItemType.specialProperty.bottomPriorityItemClickSearchOrder))
                {
                    Item i4 = itemsCopied[i];
                    itemsCopied.Remove(i4);
                    itemsCopied.Insert(0, i4);
                }
                else if (treatAllInteractiveItemsAsFullTile && !itemsCopied[i].isInteractive() && !itemsCopied[i].canBePickedUp())
                {

                    Item i5 = itemsCopied[i];
                    itemsCopied.Remove(i5);
                    itemsCopied.Insert(0, i5);
                }
            }
            itemsCopied.AddRange(containerForLast);


            foreach (Item item in itemsCopied)
            {
                Vector2 tileScreenOffsetCopy = tileScreenOffset;
                // Buried and invisible items only count when buried items are shown, and roofs
                // only when roofs are drawn.
                if (item.buried && !drawBuriedItems)
                    continue;
                //if we're in build mode and the item has the hitbox switch, use that hitbox rather than vector image
                if(!(InputManager.I.currentMode == InputManager.gameMode.build))
                if (item.hasSpecialProperty(ItemType.specialProperty.noTileHitbox))
                   continue;

                    if (!drawRoofs)
                    if (item.hasSpecialProperty(ItemType.specialProperty.roof))
                        continue;

                if (!drawBuriedItems)
                    if (item.hasSpecialProperty(ItemType.specialProperty.invisible))
                        continue;

                tileScreenOffsetCopy -= item.getDrawAdjustment();


                int sizeX = (int)Game1.tileSize, sizeY = (int)Game1.tileSize;

                // Items 2, 3 or 4 tiles tall shift the sample point down to match and enlarge the
                // sampled area; double-wide items shift right by half a tile.
                if (Data.itemTypes_array[item.IDnum].spriteScaleMult.Y == 2)
                {
                    offsetTile2 = offsetTile;
                    tileScreenOffsetCopy.Y += Game1.tileSize;
                    sizeY *= 2;
                }
                if (Data.itemTypes_array[item.IDnum].spriteScaleMult.Y == 3)
                {
                    offsetTile2 = offsetTile;
                    tileScreenOffsetCopy.Y += Game1.tileSize * 2;
                    sizeY *= 3;

                }
                if (Data.itemTypes_array[item.IDnum].spriteScaleMult.Y == 4)
                {
                    offsetTile2 = offsetTile;
                    tileScreenOffsetCopy.Y += Game1.tileSize * 3;
                    sizeY *= 4;

                }
                if (Data.itemTypes_array[item.IDnum].spriteScaleMult.X == 2)
                {
                    tileScreenOffsetCopy.X += Game1.tileSize / 2;
                    sizeX *= 2;
                }

                if (item.hasSpecialProperty(ItemType.specialProperty.itemsOnSameTileAreRaised))
                    tileScreenOffsetCopy.Y += -4;
                int itemSizeAdjustment = 0;
                // A point above the sprite is out unless the tile is height-offset, in which case
                // the sample area grows by that amount. A point left of it ends the whole search
                // with null.
                if (tileScreenOffsetCopy.Y < 0)
                {
                    if (offsetTile2)
                        itemSizeAdjustment = -(int)tileScreenOffsetCopy.Y;
                        else return null;
                }
                if (tileScreenOffsetCopy.X < 0)
                    return null;
                string texName = "items";
                if (!string.IsNullOrEmpty(Data.itemTypes_array[item.IDnum].texture))
                    texName = Data.itemTypes_array[item.IDnum].texture;


                Color[] colorDataOfTexture = new Color[sizeX * (sizeY + itemSizeAdjustment)];
                // Full-tile hitboxes sample a fixed full-tile region of the texture instead of the
                // item's own sprite.
                if (item.hasSpecialProperty(ItemType.specialProperty.fullTileHitbox)
                    || (treatAllInteractiveItemsAsFullTile && (item.isInteractive() || item.canBePickedUp())
                    && Data.itemTypes_array[item.IDnum].spriteScaleMult.X == 1 && Data.itemTypes_array[item.IDnum].spriteScaleMult.Y == 1))
                {

                    colorDataOfTexture = Data.getColorDataOfItem(texName, new Rectangle(0, 16, sizeX, sizeY));
                }
                else
                    colorDataOfTexture = Data.getColorDataOfItem(texName,
                        Data.itemTypes_array[item.IDnum].getSourceRect(false, false, item.quantity));

                Vector2 tileScreenOffset2 = tileScreenOffsetCopy;
                // The sample point is rotated into sprite space: at 90 degrees (x, y) becomes (y,
                // tileSize - 1 - x). A negative rotation then mirrors one axis.
                float angle = Math.Abs(item.rot) % 360;
                if (angle == 0)
                {

                }
                else if (angle == 90)
                {
                    tileScreenOffset2.X = tileScreenOffsetCopy.Y;
                    tileScreenOffset2.Y = Game1.tileSize - 1 - tileScreenOffsetCopy.X;
                }
                else if (angle == 180)
                {
                    tileScreenOffset2.X = Game1.tileSize - 1 - tileScreenOffsetCopy.X;
                    tileScreenOffset2.Y = Game1.tileSize - 1 - tileScreenOffsetCopy.Y;
                }
                else if (angle == 270)
                {
                    tileScreenOffset2.X = Game1.tileSize - 1 - tileScreenOffsetCopy.Y;
                    tileScreenOffset2.Y = tileScreenOffsetCopy.X;
                }
                if (item.rot < 0)
                {
                    if (angle == 90 || angle == 270)
                        tileScreenOffset2.Y = sizeY - tileScreenOffset2.Y;
                    else tileScreenOffset2.X = sizeX - tileScreenOffset2.X;
                }

                tileScreenOffset2 += tileOffset;
                // Row-major index x + y * width into the sampled pixels; the neighbours either
                // side are checked before giving up.
                int pixelIndex = ((int)tileScreenOffset2.X + ((int)tileScreenOffset2.Y * sizeX));
                if (pixelIndex < colorDataOfTexture.Length
                    && pixelIndex > 0
                    && colorDataOfTexture[pixelIndex] != Color.Transparent)
                {
                    returnItem = item;
                }
                else
                {
                    pixelIndex++;
                    if (pixelIndex < colorDataOfTexture.Length
                    && pixelIndex > 0
                    && colorDataOfTexture[pixelIndex] != Color.Transparent)
                    {
                        returnItem = item;
                    }
                    else
                    {
                        pixelIndex-= 2;
                        if (pixelIndex < colorDataOfTexture.Length
                            && pixelIndex > 0
                            && colorDataOfTexture[pixelIndex] != Color.Transparent)
                        {
                            returnItem = item;
                        }
                    }
                }
            }
            return returnItem;
        }


        /// <summary>
        /// Queries outside the visible index range get Transparent here and count as dark in the
        /// next method.
        /// </summary>
        public Color getLightColorAtTC(TileCoord tc)
        {
            Vector2 v = getTileCoordScreenPosition(tc);
            if (tc.X >= minOnscreenX && tc.X <= maxOnscreenX && tc.Y >= minOnscreenY && tc.Y <= maxOnscreenY)
                return getLightColorAtScreenPos(v);

            return Color.Transparent;
        }
        public bool checkIfDarkAtTC(TileCoord tc)
        {
            Vector2 v = getTileCoordScreenPosition(tc);
            if (tc.X >= minOnscreenX && tc.X <= maxOnscreenX && tc.Y >= minOnscreenY && tc.Y <= maxOnscreenY)
                return checkIfDarkAtScreenPos(v);

            return true;
        }

        /// <summary>
        /// Copies the whole light map once per frame on first use and then reads single pixels by
        /// index x + y * width. Points off the texture return Transparent.
        /// </summary>
        public Color getLightColorAtScreenPos(Vector2 v)
        {
            Texture2D texture = Game1.krypton.mMap;
            if (v.X < 0 || v.Y < 0 || texture.Width <= v.X || texture.Height <= v.Y)
                return Color.Transparent;
            if (!darknessEvalUpToDateForThisFrame)
            {
                darknessEval = new Color[texture.Width * texture.Height];
                texture.GetData(0, new Rectangle(0, 0, texture.Width, texture.Height),
                    darknessEval, 0, texture.Width * texture.Height);


                darknessEvalUpToDateForThisFrame = true;
            }
            int loc = (int)(v.X + v.Y * texture.Width);
            return darknessEval[loc];
        }

        /// <summary>
        /// A point counts as dark when the summed absolute channel difference from darknessColor is
        /// under 20; (10, 10, 10) against black gives 30, so it is lit.
        /// </summary>
        public bool checkIfDarkAtScreenPos(Vector2 v)
        {
            if (colorDistance(getLightColorAtScreenPos(v), darknessColor) < 20)
                return true;
            return false;
        }
        private int colorDistance(Color a, Color b)
        {
            int rD = Math.Abs(a.R - b.R),
                bD = Math.Abs(a.G - b.G),
                gD = Math.Abs(a.B - b.B),
              fD = rD+bD+gD;
            return fD;
        }


        /// <summary>
        /// Picks the actor on the tile under the point. For mounts, a click in the top 8 px of the
        /// tile picks the rider, unless the rider's type hides stats while riding. In travel mode
        /// the player is also picked within .52 tiles.
        /// </summary>
        public Actor getActorAtScreenPosition(Vector2 screenPosition, bool debug = false)
        {
            TileCoord vV = getTileCoordAtScreenPosition(screenPosition);
            if (ZoneManager.I.checkForZoneBounds(ref vV))
                return null;
            else
            {
                Vector2 tileScreenOffset = ((screenPosition - drawStartPt
                    + Game1.tileVector2 * 1.5f * scale)
                    / scale);
                tileScreenOffset.X %= Game1.tileSize;
                tileScreenOffset.Y %= Game1.tileSize;

                bool offsetTile = tileScreenOffset.Y < 8;
                Actor player = ZoneManager.I.getPlayer(false, false);
                string zoneName = "";
                bool useEqual = true; //because if they ARE mounted, only check the scorpion, NOT the player TC too
                if (InputManager.I.currentMode == InputManager.gameMode.travel)
                    if (player != null)
                        zoneName = player.ID;
                Actor actor = ZoneManager.I.getActorAt(vV, true, zoneName, useEqual);
                if (actor != null && actor.visible)
                {
                    if (actor.mountedBy != "" && offsetTile)
                    {
                        Actor rider = ZoneManager.I.getActor(actor.mountedBy);
                        if (rider != null)
                            if (!Data.actorTypes_array[rider.actorTypeIDnum].hideStatsWhileRiding)
                                return rider;
                        return actor;
                    }

                    if (actor.mountedOn != "" && Data.actorTypes_array[actor.actorTypeIDnum].hideStatsWhileRiding)
                        return ZoneManager.I.getActor(actor.mountedOn);
                    if (actor.mountedOn == "" || offsetTile)
                        return actor;
                    else return ZoneManager.I.getActor(actor.mountedOn);
                }


                if (InputManager.I.currentMode == InputManager.gameMode.travel)
                    if (player != null)
                    {
                        // The half-tile shift lines the click up with actor positions, which sit
                        // half a tile away from the converted point.
                        Vector2 targetVector = getTileVector2AtScreenPosition(screenPosition) - Vector2.One*.5f;
                        Vector2 playerPos = player.position,
                            playerPos2 = playerPos + new Vector2(0, -.4f);
                            float distance = (playerPos - targetVector).Length();
                            if (debug)
                            {
                                Game1.debug_drawString("d", distance);
                                Game1.debug_drawString("tileScreenOffset", tileScreenOffset);
                                Game1.debug_drawWorldPoint(targetVector, timer: .0001f);
                                Game1.debug_drawWorldPoint(playerPos, timer: .0001f);
                                Game1.debug_drawWorldPoint(playerPos2, timer: .0001f);
                            }

                            if (distance < (.52f))
                            {
                                if (player.mountedBy != "" && targetVector.Y < playerPos.Y)
                                    return ZoneManager.I.getActor(player.mountedBy);
                                return player;
                            }
                        }

                return null;
            }
        }

        /// <summary>
        /// Empty string when no actor is under the point.
        /// </summary>
        public string getActorIDAtScreenPosition(Vector2 screenPosition, bool debug = false)
        {
            Actor actorToReturn = getActorAtScreenPosition(screenPosition, debug);
            if (actorToReturn != null)
                return actorToReturn.ID;
            return "";
        }

        /// <summary>
        /// Pixel offset inside the tile under the point, in unscaled tile pixels; zero outside the
        /// zone.
        /// </summary>
        public Vector2 getVector2TileOffset(Vector2 screenPosition)
        {
            TileCoord vV = getTileCoordAtScreenPosition(screenPosition);
            if (ZoneManager.I.checkForZoneBounds(ref vV))
                return Vector2.Zero;
            else
            {
                Vector2 returnTileCoord = ((screenPosition - drawStartPt + Game1.tileVector2)
                        / scale);
                returnTileCoord.X %= Game1.tileSize;
                returnTileCoord.Y %= Game1.tileSize;
                return returnTileCoord;
            }
        }


        /// <summary>
        /// Does nothing when intense effects are off. X shakes by default, and Y only shakes alone
        /// when Xshake is false and Yshake is true. A new shake replaces the current one.
        /// </summary>
        public void screenshake(float magnitude, float duration, bool Xshake = true, bool Yshake = false)
        {
            if (!Globals.IntenseVisualEffectsEnabled) return;
            screenshakeMagnitude = magnitude;
            screenshakeTimer = duration;
            screenshakeOffset = Vector2.Zero;
            screenshakeMagnitudeV2 = Vector2.Zero;
            if (Xshake)
                screenshakeMagnitudeV2.X = magnitude;
            if (Yshake)
                screenshakeMagnitudeV2.Y = magnitude;
            if (!Xshake && !Yshake)
                screenshakeMagnitudeV2.X = magnitude;
        }

        /// <summary>
        /// With any delay, a new Screenshake built from it is queued with the extra delay;
        /// otherwise it starts at once.
        /// </summary>
        public void screenshake(Screenshake shake, float delay = 0f)
        {
            if (!Globals.IntenseVisualEffectsEnabled) return;
            if (delay + shake.delay > 0f)
            {
                Screenshake newShake = new Screenshake(shake);
                newShake.delay += delay;
                queuedShakes.Add(newShake);
            }
            else
            screenshake(shake.magnitude, shake.duration, shake.xShake, shake.yShake);
        }


        /// <summary>
        /// Black tints still apply with intense effects off. A fade-in time of 0 sets the tint
        /// immediately. Accumulators reset to 0, and the fade back starts after fade-in plus
        /// duration.
        /// </summary>
        public void tintScreen(Color tint, float fadeInTime, float tintDuration, float fadeSpeed = 1, bool applyTintToUI = false)
        {
            if (!Globals.IntenseVisualEffectsEnabled && tint != Color.Black) return;
            if (fadeInTime == 0)
                Game1.worldTint = tint;

            worldTintFade = tint;
            worldTintFadeR = 0;
            worldTintFadeG = 0;
            worldTintFadeB = 0;
            worldTintFadeA = 0;
            worldTintFadeInTimer = fadeInTime;
            worldTintFadeOutTimer = fadeInTime + tintDuration;
            worldTintFadeSpeed = fadeSpeed;
            this.applyTintToUI = applyTintToUI;
        }

        public void tintScreen(ScreenTint tint, float delay = 0f)
        {
            if (!Globals.IntenseVisualEffectsEnabled && tint.color != Color.Black) return;
            // While a blocking tint is active, other tints, queued ones included, are dropped. The
            // block starts when the tint is shown, after any delay, and lasts for its fade-in plus
            // duration.
            if (preventOtherTints_timer > 0)
                return;
            if (tint.preventOtherTints && delay + tint.delay <= 0f)
                preventOtherTints_timer = tint.duration + tint.fadeInTime;
            // A delayed tint is queued as a new ScreenTint with the extra delay added; Update
            // replays it with zero delay, which re-runs the blocking check.
            if (delay + tint.delay > 0f)
            {
                ScreenTint newTint = new ScreenTint(tint, 0f);
                newTint.delay += delay;
                queuedTints.Add(newTint);
            }
            else
            {
                // White tints drive the flash overlay instead of the world tint. Both kinds set
                // the palette and darkness overrides when shown.
                if (tint.whiteTint)
                {
                    whiteTintAlpha = 0f;
                    whiteTintTimer = tint.duration;
                    whiteTintFadeSpeed = tint.fadeSpeed;
                }
                else
                    tintScreen(tint.color, tint.fadeInTime, tint.duration, tint.fadeSpeed, tint.applyTintToUI);
                Game1.paletteOverride = tint.paletteOverride;
                Game1.camera.darknessColorOverride = tint.darknessColor;
            }
        }

        /// <summary>
        /// Resets the tint, palette and darkness override at once. Queued tints are kept unless
        /// clearQueued is set.
        /// </summary>
        public void clearTint(bool clearQueued = false)
        {
            if (clearQueued)
                queuedTints.Clear();
            Game1.worldTint = Color.White;
            Game1.paletteOverride = ZoneManager.I.z.paletteOverride;
            darknessColorOverride = Color.Transparent;
        }


        /// <summary>
        /// Each wave is added as a new Screenwave built from the argument, and Update removes it
        /// when finished.
        /// </summary>
        public void addScreenwave(Screenwave screenwave)
        {
            queuedScreenwaves.Add(new Screenwave(screenwave));
        }
    }
}
