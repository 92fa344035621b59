using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System;
using Krypton;
using System.Text.RegularExpressions;
using Steamworks;
using Tactics.UI;

namespace Tactics
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Picks the branch of Update's switch each tick; Menu has no case of its own and runs
        /// under the default branch, and Splash is the start mode set in Initialize and set again
        /// in LoadContent.
        /// </summary>
        public enum GameMode { Menu, Game, Loading, Quitting, Splash };
        /// <summary>
        /// Static so that static helpers such as getScreenshot, colorSwapTexture and setSamplers
        /// can reach the device and sprite batch without a Game1 instance; spriteBatch is created
        /// in Initialize and again in LoadContent.
        /// </summary>
        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        /// <summary>
        /// Set in Initialize and read by changeScreenResolution to pass the client bounds on to
        /// screenResolutionWasChanged.
        /// </summary>
        public static GameWindow myWindow;

        /// <summary>
        /// Lighting engine whose light map is composited in draw2 only for dark zones; the
        /// palette-light pass reuses it with other lights and a black ambient colour, which draw1
        /// overwrites again at the start of the next frame.
        /// </summary>
        public static KryptonEngine krypton;
        /// <summary>
        /// Point-light texture built once in Initialize, at a size of 512, by Krypton's texture
        /// builder.
        /// </summary>
        public static Texture2D mLightTexture;

        /// <summary>
        /// Left null where the VideoPlayer constructor throws NotImplementedException; Initialize
        /// adds to videos only when a player exists, so playVideo reaches Play only with a player,
        /// and drawVideoPlayer checks for null itself.
        /// </summary>
        public static VideoPlayer videoPlayer;
        public static Dictionary<string, Video> videos;

        /// <summary>
        /// A nonzero width marks a pending resolution request; Update keeps calling
        /// changeScreenResolution while the scaled screen size differs from it, and
        /// changeScreenResolution2 sets both fields back to 0.
        /// </summary>
        public static int changeToDisplayWidth = 0; //there will be a 0.2 second delay before changing resolution because some settings call for both a change in resolution AND a maximization, which is ridiculous if you look carefully at how the window flickers.
        public static int changeToDisplayHeight = 0;
        public static bool windowIsActive = true;
        /// <summary>
        /// Set at the end of Initialize2; Update's data refresh on regaining window focus runs only
        /// once this is true.
        /// </summary>
        public static bool firstGameLoaded = false;
        /// <summary>
        /// Chooses between the tMainMenuFX and tMainMenuFXReload triggers in
        /// playMainMenuTitleAnimation, and Draw only paints the main-menu background once it is
        /// true.
        /// </summary>
        public static bool mainMenuIntroPlayed = false;
        /// <summary>
        /// False until the first Update has run Initialize2; that Update does nothing else, and
        /// Draw returns early while this is false.
        /// </summary>
        public static bool fullyInitialized = false;

        /// <summary>
        /// Update adds timeSpeedMod to timeSpeed and floors the sum at 0.02, so timeSpeed 1 with a
        /// mod of -1.5 gives -0.5, clamped to 0.02, and elapsedTime becomes 2% of real time;
        /// Loading mode ignores both and runs at 1.
        /// </summary>
        public static float timeSpeed = 1f;
        public static float timeSpeedMod = 0f;

        public static SoundManager SoundManager2;
        public static SoundManager SoundManager_weather;

        /// <summary>
        /// Flips between 0 and 1 once per slowBobAnim_time (1 second) of scaled time, driven by
        /// slowBobAnim_timer in Update.
        /// </summary>
        public static int slowBobAnim_mod = 0; //0 or 1
        float slowBobAnim_time = 1f;
        float slowBobAnim_timer = 0f;

        /// <summary>
        /// Counts Draw calls, including those that return early; fpsCounter copies it into
        /// frameRate and resets it once per second of game time.
        /// </summary>
        int frameCounter = 0;
        public static int frameRate = 0;
        TimeSpan elapsedTimeSpan = TimeSpan.Zero;

        /* Textures and strings that can be used for ItemType images, like so:
         * > Texture2D temp;
         * > Game1.textures.TryGetValue(itemTypesArray[ID].imgString, out temp);
         */
        public static Dictionary<string, Texture2D> textures; //a texture2D. Used only for loading a texture
        /// <summary>
        /// ID 0 is reserved for the empty string and maps to the pixel texture, so an unset ID of
        /// zero draws a pixel; addTexture hands out the other IDs in ascending order from
        /// texturesAdded.
        /// </summary>
        public static Dictionary<string, int> textures_IDs; //the ID of a given string. Use this first, and then use the textures_array[] to find the texture (index doesn't match up with items in textures, since there will be some fonts and crap in there)
        public static Dictionary<int, string> textures_IDs_reverse; //the OPPOSITE of the above. Doh!
        /// <summary>
        /// Sized to 9999 slots in Initialize2; addTexture writes a new texture at index
        /// texturesAdded, and removeTexture nulls a slot without moving the others.
        /// </summary>
        public static Texture2D[] textures_array; //all textures, by int. by using this we can avoid some heavy lookup times of just using strings in textures

        /// <summary>
        /// Next free slot in textures_array; starts at 1 in Initialize2 because slot 0 belongs to
        /// the empty-string ID.
        /// </summary>
        public static int texturesAdded = 0;
        /// <summary>
        /// Texture IDs looked up once in Initialize2 so draw code can pass the int instead of doing
        /// a string lookup.
        /// </summary>
        public static int texture_pixel = 0;
        public static int texture_blank = 0;
        public static int texture_darkenedTile = 0;
        public static int lastTextureDrawn = 0;
        public static int numTimesTextureSwitched = 0;
        public static Dictionary<string, SpriteFont> fonts;
        public static BasicEffect effect;

        /// <summary>
        /// All of these are null until Initialize builds them with RegexOptions.Compiled.
        /// </summary>
        public static Regex regexBslash; //constructors of this Regex class are used to improve performance when seaching for certain characters
        public static Regex regexFslash;
        public static Regex regexBar;
        public static Regex regexCarets;
        public static Regex regexColon;
        public static Regex regexPeriod;
        public static Regex regexMinus;
        public static Regex regexSpace;
        public static Regex regexNewline;
        public static Regex regexIndent;
        public static Regex regexOperators; //Finds matches for the operators -, |, *, +, /, %, (, and )
        public static Regex regexNumbers;
        public static Regex regexXMLTag; //Finds matches for XML tags of any kind, i.e. any instance of <*> where * can be any string

        /// <summary>
        /// The tile fields below are computed once from tileSize when the class is first used: with
        /// 16, tileCenter is (8, 8) and tileRectangle is 16 by 16; assigning tileSize later does
        /// not update them.
        /// </summary>
        public static float tileSize = 16f;
        public static Vector2 tileVector2 = new Vector2(tileSize, tileSize);
        public static Vector2 Vector2half = new Vector2(0.5f, 0.5f);
        public static TileCoord tileTileCoord = new TileCoord((int)tileSize, (int)tileSize);
        public static Vector2 tileCenter = new Vector2(tileSize / 2, tileSize / 2);
        public static Rectangle tileRectangle = new Rectangle(0, 0, (int)tileSize, (int)tileSize);
        public static int sprite_actorExtraHeight = 16;

        /// <summary>
        /// Half of screenRectangle's size, kept current by its setter using integer division: an
        /// 801 by 600 screen gives (400, 300).
        /// </summary>
        public static Vector2 screenCenter = Vector2.Zero;
        public static Vector2 lightmaskVector2 = new Vector2(250f, 250f);
        public static Vector2 lightmaskCenter = new Vector2(125, 125);
        /// <summary>
        /// Maps a palette name to the Krypton lights drawn for it this frame; draw2 runs one light
        /// pass per key and clears the dictionary afterwards whether or not it had entries.
        /// </summary>
        public static Dictionary<string, List<Krypton.Lights.ILight2D>> pLightsThisFrame = new Dictionary<string, List<Krypton.Lights.ILight2D>>();

        /// <summary>
        /// Assigned from krypton.mMap in draw1 each frame, so the queued light orders are drawn
        /// straight into the map Krypton composites.
        /// </summary>
        RenderTarget2D rt2D_dark;

        private float mVerticalUnits = 50.0f;

        /// <summary>
        /// Scaled seconds of the latest Update, read by the static draw and debug helpers; Update
        /// uses the previous frame's value to count down timeSinceWasLoading before it recomputes
        /// this one.
        /// </summary>
        public static float elapsedTime = 0f;
        public static bool hideMenus = false;
        public static bool drawUIManager = true;
        public static bool drawMainMenuBG = true;
        /// <summary>
        /// Random offset with each axis in [-0.5, 0.5), replaced whenever jostleTimer passes
        /// jostleEveryHowOften (0.035 s); jostle_prev holds the value from the tick before.
        /// </summary>
        public static Vector2 jostle = Vector2.Zero;
        public static Vector2 jostle_prev = Vector2.Zero;
        float jostleTimer = 0f;
        float jostleEveryHowOften = 0.035f;
        /// <summary>
        /// The highlight pulse bounces between minHighlightMagnitude and 1 at
        /// highlightColorChangeSpeed per second: with 0.4 and 0.5, each sweep takes 0.6 / 0.5 = 1.2
        /// seconds of scaled time.
        /// </summary>
        float minHighlightMagnitude = 0.4f;
        float highlightColorMagnitude = 1f;
        int highlightColorChangeDir = 1;
        float highlightColorChangeSpeed = 0.5f;
        /// <summary>
        /// When set, the Loading branch switches to the chargen input mode right after executeLoad
        /// and clears this flag.
        /// </summary>
        public static bool startingANewGame = false;

        public const int aiSearchRange = 3;

        /// <summary>
        /// The loading_ fields carry a request from beginLoadingNewZone or beginLoadingNewSave to
        /// executeLoad, which runs only once the fade has reached full black; loading_newSave picks
        /// a save load over a zone load and is reset after each load.
        /// </summary>
        public static bool loading_newSave = false;
        static string loading_nameToLoad = "";
        static bool loading_systemSave = false;
        static TileCoord loading_newPlayerTC = null;
        public static bool loading_dontLoadFog = false;
        /// <summary>
        /// True while the loading overlay fades in towards black, false while it fades back out;
        /// executeLoad sets it false.
        /// </summary>
        static bool fadingToBlack = false;
        /// <summary>
        /// Opacity of the loading fade, kept in [0, 1] by the Loading branch of Update and also
        /// used as the alpha of the loading icon.
        /// </summary>
        static float loading_fadeAlpha = 0f;
        /// <summary>
        /// Fade change per second of scaled time; Update caps each step at 0.1, and executeLoad
        /// resets this to the default after every load.
        /// </summary>
        public static float loading_fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED;
        public static bool loading_showIcon = true;
        const int TargetFrameRate = 60; //this is used ONLY when Game1.IsFixedTimeStep = true

        private static Rectangle _screenRectangle;
        /// <summary>
        /// Logical screen size in game pixels, before screenScale is applied; the setter keeps
        /// screenCenter and scaledScreenRectangle in step, so assigning through the property is
        /// what keeps them valid.
        /// </summary>
        public static Rectangle screenRectangle
        {
            get
            {
                return _screenRectangle;
            }
            set
            {
                _screenRectangle = value;
                screenCenter = new Vector2(_screenRectangle.Width / 2, _screenRectangle.Height / 2);
                // With a 640 by 360 screen and screenScale 2, screenCenter becomes (320, 180) and
                // scaledScreenRectangle 1280 by 720.
                scaledScreenRectangle = new Rectangle(0, 0, (int)(_screenRectangle.Width * Globals.screenScale), (int)(_screenRectangle.Height * Globals.screenScale));
            }
        }
        /// <summary>
        /// Size in back-buffer pixels; draw1 also recomputes it every frame, and the composited
        /// screen targets are allocated at this size.
        /// </summary>
        public static Rectangle scaledScreenRectangle;
        /// <summary>
        /// Screen rectangle grown by offscreenExtraMargin on every side: an 800 by 600 screen gives
        /// (-500, -500, 1800, 1600); the camera is given it as its offscreenRectangle.
        /// </summary>
        public Rectangle offscreenRectangle;
        public static int offscreenExtraMargin = 500; //for some reason this determines how far outside the screen we count to be (offscreenExtraMargin/2) units into the level
        /// <summary>
        /// Primary monitor bounds from Windows Forms, refreshed on every resize; it widens the
        /// actor update range on wide monitors and places the intro effects when the window
        /// maximizes at once.
        /// </summary>
        public static Rectangle monitorRectangle;
        public Rectangle screenRectangleNonFullscreen;
        public static RenderTarget2D renderTarget2D; //the main render target. This contains the current frame being drawn.
        /// <summary>
        /// Background, world, UI and reflective layers are drawn into separate targets at the
        /// logical size and then stretched together onto renderTargetScreenWithoutUI at the scaled
        /// size; all of them are rebuilt whenever the resolution changes.
        /// </summary>
        public static RenderTarget2D renderTargetBG2D;
        public static RenderTarget2D renderTargetUI2D;
        public static RenderTarget2D shadowRenderTarget2D;
        public static RenderTarget2D reflectiveRenderTarget2D;
        /// <summary>
        /// Krypton renders each palette's light map into this target during the palette-light pass
        /// in draw2.
        /// </summary>
        public static RenderTarget2D renderTarget2DKryptonPaletteLights;
        public static RenderTarget2D renderTarget2DTacticsPaletteLights;
        /// <summary>
        /// Holds the lit, shader-processed world without the UI at back-buffer size; the magnify
        /// and palette-light passes read from it.
        /// </summary>
        public static RenderTarget2D renderTargetScreenWithoutUI;
        public static RenderTarget2D renderTargetScreenWithoutUI2;
        RenderTarget2D renderTarget2D_screenshot;
        RenderTarget2D renderTargetBG2D_screenshot;
        RenderTarget2D renderTargetUI2D_screenshot;
        RenderTarget2D shadowRenderTarget2D_screenshot;
        RenderTarget2D reflectiveRenderTarget2D_screenshot;
        RenderTarget2D rt2D_dark_screenshot;
        RenderTarget2D rt2D_screenshot;

        /// <summary>
        /// RenderTarget2D derives from Texture2D, so these fields only hold references to the
        /// render targets, not copies.
        /// </summary>
        Texture2D screenTexture2D;
        Texture2D screenTextureBG2D;
        Texture2D screenTextureUI2D;
        Texture2D reflectiveTexture2D;
        /// <summary>
        /// Native SDL window handle taken from Window.Handle in Initialize; every SDL window call
        /// in this class goes through it.
        /// </summary>
        static IntPtr gameWindow;
        /// <summary>
        /// Cursor ID to SDL cursor handle; each ID also has an entry whose key ends in 2, built
        /// from the double-size images, which Update picks when Globals.cursorScale is 2.
        /// </summary>
        static Dictionary<string, IntPtr> cursors;

        public static Effect colorSwap; //shader for color swaps, used to replace sprite's colors with colors from a color palette
        public static Effect screenShader; //shader when drawing the screen
        public static Effect screenDarkShader; //shader when drawing the screen while it's darkened (message boxes, menus, etc)
        /// <summary>
        /// Takes the palette texture and a screenTexture parameter; draw2 runs it once per palette,
        /// feeding each result into the next pass.
        /// </summary>
        public static Effect paletteLight;
        public static Effect magnifyShader;
        /// <summary>
        /// Advanced by screenShaderTimeModSpeed per scaled second in draw1 and reduced by 100 once
        /// it passes 100, so it stays near [0, 100].
        /// </summary>
        public static float screenShaderTimeMod = 0f;
        public static float screenShaderTimeModSpeed = 0.2f;

        /// <summary>
        /// Fixed array of 30000 entries filled from the front; addToDrawQueue drops orders once
        /// drawOrdersInQueue reaches 30000, and drawQueued resets the count without clearing old
        /// entries.
        /// </summary>
        public static drawOrder[] drawQueue;
        /// <summary>
        /// Orders drawn into the UI target, so neither lighting nor the world tint applies to them
        /// unless camera.applyTintToUI is set.
        /// </summary>
        public static List<drawOrder> drawQueueIgnoreDarkness;
        /// <summary>
        /// Appended to drawQueueIgnoreDarkness on every flush but not cleared by either flush
        /// method, so its orders draw each frame until removed.
        /// </summary>
        public static List<drawOrder> debugDrawQueueIndefinite;
        /// <summary>
        /// Flushed into reflectiveRenderTarget2D, which screenShader receives as reflectTexture.
        /// </summary>
        public static List<drawOrder> drawQueueReflective;
        public static List<drawOrder> drawQueueBackground;
        /// <summary>
        /// Light orders drawn additively into the Krypton light map, only in dark zones; draw1
        /// clears the list every frame either way.
        /// </summary>
        public static List<drawOrder> lightsDrawQueue;
        public static Dictionary<string, List<drawOrder>> paletteLightsDrawQueue = new Dictionary<string, List<drawOrder>>(); //[palette, [stuff to be drawn]]
        /// <summary>
        /// setCursor keeps the highest-priority request of the frame; Update applies it, remembers
        /// it in lastFramesCursor to skip repeated SDL calls, and resets both fields.
        /// </summary>
        static string thisFramesCursor = "";
        static int thisFramesCursorPriority = 0;
        static string lastFramesCursor = "";
        /// <summary>
        /// Count of filled entries in drawQueue; drawOrdersInQueue_highestSoFar keeps the largest
        /// count any flush has seen.
        /// </summary>
        public static int drawOrdersInQueue = 0;
        public static int drawOrdersInQueue_highestSoFar = 0;

        /// <summary>
        /// Multiplies the background and world layers when composited, and the UI as well when
        /// camera.applyTintToUI is set.
        /// </summary>
        public static Color worldTint = Color.White;
        /// <summary>
        /// Takes effect only when intense visual effects are on or the zone's own paletteOverride
        /// equals it; it is stamped onto drawOrderTexture orders as they are flushed.
        /// </summary>
        public static string paletteOverride = ""; //set this to override the current palette for the next things drawn - make sure it's erased afterwards!

        public static Game1.GameMode currentGameMode;
        public static GameState currentGameState;
        public static Camera camera;
        /// <summary>
        /// Shared generator; Update draws the jostle offsets from it.
        /// </summary>
        public static Random random;
        /// <summary>
        /// Pulsing grey set each Update, with one channel raised for the highlighted actor or item;
        /// highlightColor_greyOnly keeps the grey from before that tint.
        /// </summary>
        public static Color highlightColor;
        public static Color highlightColor_greyOnly;
        /// <summary>
        /// Blend state whose source factor is the destination colour and whose destination factor
        /// is zero, so each drawn pixel becomes source times destination.
        /// </summary>
        public static BlendState Multiply;

        /// <summary>
        /// In Game mode a pause skips the tasker, zone manager, fleet and puppet updates but still
        /// updates the current zone, the camera, controls, UI and input.
        /// </summary>
        public static bool paused = false;
        /// <summary>
        /// shouldBeFullscreen is the wanted state and isFullscreen the applied one; while they
        /// differ, Update keeps calling changeScreenResolution.
        /// </summary>
        public static bool shouldBeFullscreen = false;
        /// <summary>
        /// Handled on the next full Update by toggleFrameLimit, which clears it.
        /// </summary>
        public static bool toggleFPSLimitASAP = false;
        public static bool isFullscreen = false;
        public static bool useBorderlessFullscreen = true;
        /// <summary>
        /// Sine of sin_timer, which grows by scaled elapsed time, so a full cycle takes 2π (about
        /// 6.28) seconds.
        /// </summary>
        public static float sin_offset = 0; //-1 becomes 1
        float sin_timer = 0;
        /// <summary>
        /// Set to 0 by Draw on every Loading frame and counted down by elapsedTime afterwards;
        /// while above -0.2 the cursor is hidden, a black overlay covers the screen and the loading
        /// icon shows, so these last about 0.2 seconds past the end of loading.
        /// </summary>
        private float timeSinceWasLoading = 0f;
        /// <summary>
        /// Messages shown by draw_debugStrings; every debug_ write resets debugMessageTimer to 10
        /// seconds, and Update clears the whole dictionary once it runs out.
        /// </summary>
        public static Dictionary<string, string> debugMessages;
        public static float debugMessageTimer = 0f;
        public static Vector2 debugMessagePos = Vector2.Zero;
        /// <summary>
        /// Screen positions drawn as small squares in draw1; debugPointTimer holds the longest
        /// timer requested, and Update clears all points when it expires.
        /// </summary>
        public static Dictionary<Vector2, Microsoft.Xna.Framework.Color> debugPoints;
        public static float debugPointTimer = 0f;
        /// <summary>
        /// Lets Update resume music and sounds once, on the first focused tick after a paused one.
        /// </summary>
        bool wasNotActiveLastFrame = false;

        /// <summary>
        /// It starts at 0, so unless raised the first Splash tick calls goToMainMenu.
        /// </summary>
        private float splashScreenTimeLeft = 0f; //after the logo splash screen, the duration after which to fade. if this is 0f at the end of the update loop, it means the video has ended (or the player specified no video), and we should go back to the main menu.
        /// <summary>
        /// Unscaled seconds since start, taken from GameTime, unlike the scaled elapsedTime.
        /// </summary>
        public static float totalGameTime = 0;

        public const float windowMinMouseHoldDragTime = 0.001f;
        /// <summary>
        /// Holding the delegate in a static field keeps it alive for the garbage collector while
        /// SDL holds a native pointer to it as the event filter.
        /// </summary>
        static SDL2.SDL.SDL_EventFilter doSDLEventCrap = new SDL2.SDL.SDL_EventFilter(DoSDLEventCrap);

        /// <summary>
        /// Both window events call the same handler, which recomputes the logical screen size and
        /// rebuilds the render targets.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Window.AllowUserResizing = true;
            Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);
            Window.OrientationChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged); //for windowed mode, when window is maximized
        }

        /// <summary>
        /// Sets up what does not need the content data: device profile, back buffer, Krypton,
        /// shaders, regexes, video and cursors. It does not call base.Initialize, so LoadContent
        /// only runs later, from Initialize2.
        /// </summary>
        protected override void Initialize()
        {
            windowIsActive = IsActive;
            myWindow = Window;
            // Routes SDL events through DoSDLEventCrap before they are queued, which lets a window
            // close request be confirmed first.
            SDL2.SDL.SDL_SetEventFilter(doSDLEventCrap, (IntPtr)0);
            currentGameMode = GameMode.Splash;
            // Fixed time step and vertical sync start on together; toggleFrameLimit flips both as
            // a pair.
            this.IsFixedTimeStep = true;
            graphics.SynchronizeWithVerticalRetrace = true;
            // HiDef when the adapter supports it, else Reach; usingHiDefProfile then decides
            // whether Update, Draw and screenResolutionWasChanged cap the resolution to the Reach
            // limits.
            if (this.GraphicsDevice.Adapter.IsProfileSupported(GraphicsProfile.HiDef))
            {
                graphics.GraphicsProfile = GraphicsProfile.HiDef;
                Globals.usingHiDefProfile = true;
            }
            else
            {
                graphics.GraphicsProfile = GraphicsProfile.Reach;
            }
            // The back buffer starts at 800 by 600; screenCenter is set directly because
            // screenRectangle is not assigned until Initialize2.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            graphics.PreferMultiSampling = false;
            graphics.ApplyChanges();
            screenCenter = new Vector2(400,300);
            gameWindow = Window.Handle;
            Multiply = new BlendState()
            {
                AlphaSourceBlend = Blend.DestinationAlpha,
                AlphaDestinationBlend = Blend.Zero,
                AlphaBlendFunction = BlendFunction.Add,
                ColorSourceBlend = Blend.DestinationColor,
                ColorDestinationBlend = Blend.Zero,
                ColorBlendFunction = BlendFunction.Add,
            };
            // Krypton loads its effect from the content path given and is initialized before the
            // light texture is built from the device.
            krypton = new KryptonEngine(this, "Shader/KryptonEffect");
            krypton.Initialize();
            mLightTexture = Krypton.LightTextureBuilder.CreatePointLight(GraphicsDevice, 512);

            Formula.initFormula();

            RegexOptions myRegexOptions = RegexOptions.Compiled; //Compiled allows the matches to be faster at the expense of using more memory.
            // One or more backslashes in a row count as a single match.
            regexBslash = new Regex(@"\\+", myRegexOptions); //search in a string for the \ character
            regexFslash = new Regex("/", myRegexOptions); //search in a string for the / character
            regexBar = new Regex(@"\|", myRegexOptions); //search in a string for the | character
            regexColon = new Regex(":", myRegexOptions); //search in a string for the : character
            regexCarets = new Regex("<|>", myRegexOptions); //search in a string for the < and > characters
            regexMinus = new Regex("-", myRegexOptions); //search in a string for the - character (can be useful for removing it instead of it being a subtraction)
            regexSpace = new Regex(@"\s+", myRegexOptions); //search in a string for whitespace
            // Each tab, carriage return, line feed or vertical tab is matched singly; plain spaces
            // are not.
            regexNewline = new Regex("[\t\r\n\v]", myRegexOptions); //search in a string for newlines, tabs, and returns
            regexIndent = new Regex(@"[\t\v]", myRegexOptions); //search in a string for indents (tabs and vert tabs)
            // Inside the character class '|' is literal, the leading '-' is literal too, and the
            // '+' joins neighbours, so "(1+2)*3" yields the matches "(", "+" and ")*".
            regexOperators = new Regex(@"[-|\*|\+|/|%|\(|\)]+", myRegexOptions); //finds matches for the operators -, |, *, +, /, %, (, and )
            regexPeriod = new Regex(@"\.", myRegexOptions); //finds matches of periods
            // Matches one digit at a time, so "42" gives two matches.
            regexNumbers = new Regex(@"1|2|3|4|5|6|7|8|9|0", myRegexOptions); //finds matches of numbers
            // [^>]+ needs at least one character, so "<>" is not matched, while "<b>x</b>" gives
            // two matches.
            regexXMLTag = new Regex(@"<[^>]+>", myRegexOptions); //Finds matches for XML tags of any kind, i.e. any instance of <*> where * can be any string

            DataManager.I.Update(0f); //checks if anything that needes to be created or destroyed has been


            Data.reassignPaths(); //resets all the paths to the defaults
            // Primary monitor size from Windows Forms; screenResolutionWasChanged reads it again
            // after each resize.
            monitorRectangle = new Rectangle(0, 0,System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);

            debugMessages = new Dictionary<string, string>();
            debugPoints = new Dictionary<Vector2, Color>();
            base.IsMouseVisible = true;

            jostle = Vector2.Zero;
            highlightColor = Color.White;

            // spriteBatch and the first three shaders are created again in LoadContent when
            // Initialize2 calls base.Initialize.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            colorSwap = Content.Load<Effect>("Shader/replaceColor");
            screenShader = Content.Load<Effect>("Shader/screenShader");
            screenDarkShader = Content.Load<Effect>("Shader/screenDarkShader");
            paletteLight = Content.Load<Effect>("Shader/paletteLight");
            magnifyShader = Content.Load<Effect>("Shader/magnify");

            // Video loading is skipped when no player could be created, leaving videos empty so
            // playVideo only stops playback.
            videos = new Dictionary<string, Video>();
            // Where the platform can't play video (MonoGame DesktopGL), no video is loaded and the
            // splash takes its no-video path.
            try { videoPlayer = new VideoPlayer(); } catch (NotImplementedException) { videoPlayer = null; }
            if (videoPlayer != null) videos["introAnim"] = Content.Load<Video>("Movies/introAnim.ogv");

            Window.Title = "Kingsvein";

            // Every cursor image is loaded twice, once at normal size and once from the Scale2x
            // folder, as SDL surfaces that are turned into cursors below.
            cursors = new Dictionary<string, IntPtr>();
            IntPtr surface_mainCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_main.bmp");
            IntPtr surface_loadingCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_loading.bmp");
            IntPtr surface_HandClosedCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_handClosed.bmp");
            IntPtr surface_HandOpenCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_handOpen.bmp");
            IntPtr surface_HandPointCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_handPoint.bmp");
            IntPtr surface_MoveNECursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_NE.bmp");
            IntPtr surface_MoveNWCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_NW.bmp");
            IntPtr surface_MoveNCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_N.bmp");
            IntPtr surface_MoveSECursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_SE.bmp");
            IntPtr surface_MoveSWCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_SW.bmp");
            IntPtr surface_MoveSCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_S.bmp");
            IntPtr surface_MoveECursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_E.bmp");
            IntPtr surface_MoveWCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_W.bmp");
            IntPtr surface_MoveCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_move_.bmp");
            IntPtr surface_SwordCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_sword.bmp");
            IntPtr surface_FeetCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_feet.bmp");
            IntPtr surface_TargetCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_target.bmp");
            IntPtr surface_EyedropCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_eyedrop.bmp");
            IntPtr surface_FillCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_fillBucket.bmp");
            IntPtr surface_CancelCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_cancel.bmp");
            IntPtr surface_NoneCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_none.bmp");
            IntPtr surface_ExamineCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_none.bmp"); //no actual examine cursor, because the examine UI (drawn on top) serves the purpose of the cursor
            IntPtr surface_Examine2Cursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_none.bmp");
            IntPtr surface_StashCursor = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\cursor_stash.bmp");

            //scale2x
            IntPtr surface_mainCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_main2.bmp");
            IntPtr surface_loadingCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_loading2.bmp");
            IntPtr surface_HandClosedCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_handClosed2.bmp");
            IntPtr surface_HandOpenCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_handOpen2.bmp");
            IntPtr surface_HandPointCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_handPoint2.bmp");
            IntPtr surface_MoveNECursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_NE2.bmp");
            IntPtr surface_MoveNWCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_NW2.bmp");
            IntPtr surface_MoveNCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_N2.bmp");
            IntPtr surface_MoveSECursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_SE2.bmp");
            IntPtr surface_MoveSWCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_SW2.bmp");
            IntPtr surface_MoveSCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_S2.bmp");
            IntPtr surface_MoveECursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_E2.bmp");
            IntPtr surface_MoveWCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_W2.bmp");
            IntPtr surface_MoveCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_move_2.bmp");
            IntPtr surface_SwordCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_sword2.bmp");
            IntPtr surface_FeetCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_feet2.bmp");
            IntPtr surface_TargetCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_target2.bmp");
            IntPtr surface_EyedropCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_eyedrop2.bmp");
            IntPtr surface_FillCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_fillBucket2.bmp");
            IntPtr surface_CancelCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_cancel2.bmp");
            IntPtr surface_NoneCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_none2.bmp");
            IntPtr surface_ExamineCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_none2.bmp"); //no actual examine cursor, because the examine UI (drawn on top) serves the purpose of the cursor
            IntPtr surface_Examine2Cursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_none2.bmp");
            IntPtr surface_StashCursor2 = SDL2.SDL.SDL_LoadBMP(@"Content\Images\Cursors\Scale2x\cursor_stash2.bmp");

            // The two numbers after each surface are the hotspot, in pixels from the image's
            // top-left, that SDL treats as the pointer position; IDs added here must match those
            // passed to setCursor, since Update looks them up by key.
            cursors.Add("main", SDL2.SDL.SDL_CreateColorCursor(surface_mainCursor, 0, 0));
            cursors.Add("loading", SDL2.SDL.SDL_CreateColorCursor(surface_loadingCursor, 0, 0));
            cursors.Add("handClosed", SDL2.SDL.SDL_CreateColorCursor(surface_HandClosedCursor, 2, 2));
            cursors.Add("handOpen", SDL2.SDL.SDL_CreateColorCursor(surface_HandOpenCursor, 0, 0));
            cursors.Add("handPoint", SDL2.SDL.SDL_CreateColorCursor(surface_HandPointCursor, 0, 0));
            cursors.Add("move_NE", SDL2.SDL.SDL_CreateColorCursor(surface_MoveNECursor, 31, 0));
            cursors.Add("move_NW", SDL2.SDL.SDL_CreateColorCursor(surface_MoveNWCursor, 0, 0));
            cursors.Add("move_SE", SDL2.SDL.SDL_CreateColorCursor(surface_MoveSECursor, 31, 31));
            cursors.Add("move_SW", SDL2.SDL.SDL_CreateColorCursor(surface_MoveSWCursor, 0, 31));
            cursors.Add("move_N", SDL2.SDL.SDL_CreateColorCursor(surface_MoveNCursor, 6, 0));
            cursors.Add("move_S", SDL2.SDL.SDL_CreateColorCursor(surface_MoveSCursor, 26, 31));
            cursors.Add("move_E", SDL2.SDL.SDL_CreateColorCursor(surface_MoveECursor, 17, 6));
            cursors.Add("move_W", SDL2.SDL.SDL_CreateColorCursor(surface_MoveWCursor, 0, 26));
            cursors.Add("move_", SDL2.SDL.SDL_CreateColorCursor(surface_MoveCursor, 4, 4));
            cursors.Add("sword", SDL2.SDL.SDL_CreateColorCursor(surface_SwordCursor, 0, 0));
            cursors.Add("feet", SDL2.SDL.SDL_CreateColorCursor(surface_FeetCursor, 0, 0));
            cursors.Add("target", SDL2.SDL.SDL_CreateColorCursor(surface_TargetCursor, 8, 8));
            cursors.Add("eyedrop", SDL2.SDL.SDL_CreateColorCursor(surface_EyedropCursor, 0, 0));
            cursors.Add("fill", SDL2.SDL.SDL_CreateColorCursor(surface_FillCursor, 0, 0));
            cursors.Add("cancel", SDL2.SDL.SDL_CreateColorCursor(surface_CancelCursor, 8, 8));
            cursors.Add("none", SDL2.SDL.SDL_CreateColorCursor(surface_NoneCursor, 0, 0));
            cursors.Add("examine", SDL2.SDL.SDL_CreateColorCursor(surface_ExamineCursor, 0, 0));
            cursors.Add("examine!", SDL2.SDL.SDL_CreateColorCursor(surface_ExamineCursor, 0, 0));
            cursors.Add("stash", SDL2.SDL.SDL_CreateColorCursor(surface_StashCursor, 0, 0));

            // Keys are the same IDs with "2" appended, which is the key Update builds when
            // Globals.cursorScale is 2; hotspots are multiplied by s so they sit on the same spot
            // of the doubled image, e.g. move_S moves from (26, 31) to (52, 62).
            int s = 2; //scale2x
            cursors.Add("main"+s, SDL2.SDL.SDL_CreateColorCursor(surface_mainCursor2, 0, 0));
            cursors.Add("loading" + s, SDL2.SDL.SDL_CreateColorCursor(surface_loadingCursor2, 0, 0));
            cursors.Add("handClosed" + s, SDL2.SDL.SDL_CreateColorCursor(surface_HandClosedCursor2, 2*s, 2*s));
            cursors.Add("handOpen" + s, SDL2.SDL.SDL_CreateColorCursor(surface_HandOpenCursor2, 0, 0));
            cursors.Add("handPoint" + s, SDL2.SDL.SDL_CreateColorCursor(surface_HandPointCursor2, 0, 0));
            cursors.Add("move_NE" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveNECursor2, 31*s, 0));
            cursors.Add("move_NW" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveNWCursor2, 0, 0));
            cursors.Add("move_SE" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveSECursor2, 31*s, 31*s));
            cursors.Add("move_SW" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveSWCursor2, 0, 31*s));
            cursors.Add("move_N" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveNCursor2, 6*s, 0));
            cursors.Add("move_S" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveSCursor2, 26*s, 31*s));
            cursors.Add("move_E" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveECursor2, 17*s, 6*s));
            cursors.Add("move_W" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveWCursor2, 0, 26*s));
            cursors.Add("move_" + s, SDL2.SDL.SDL_CreateColorCursor(surface_MoveCursor2, 4*s, 4*s));
            cursors.Add("sword" + s, SDL2.SDL.SDL_CreateColorCursor(surface_SwordCursor2, 0, 0));
            cursors.Add("feet" + s, SDL2.SDL.SDL_CreateColorCursor(surface_FeetCursor2, 0, 0));
            cursors.Add("target" + s, SDL2.SDL.SDL_CreateColorCursor(surface_TargetCursor2, 8 * s, 8 * s));
            cursors.Add("eyedrop" + s, SDL2.SDL.SDL_CreateColorCursor(surface_EyedropCursor2, 0, 0));
            cursors.Add("fill" + s, SDL2.SDL.SDL_CreateColorCursor(surface_FillCursor2, 0, 0));
            cursors.Add("cancel" + s, SDL2.SDL.SDL_CreateColorCursor(surface_CancelCursor2, 8*s, 8*s));
            cursors.Add("none" + s, SDL2.SDL.SDL_CreateColorCursor(surface_NoneCursor2, 0, 0));
            cursors.Add("examine" + s, SDL2.SDL.SDL_CreateColorCursor(surface_ExamineCursor2, 0, 0));
            cursors.Add("examine!" + s, SDL2.SDL.SDL_CreateColorCursor(surface_ExamineCursor2, 0, 0));
            cursors.Add("stash" + s, SDL2.SDL.SDL_CreateColorCursor(surface_StashCursor2, 0, 0));
        
            SDL2.SDL.SDL_SetWindowBordered(gameWindow, SDL2.SDL.SDL_bool.SDL_FALSE); //no window bar (maximize, minimize, close

            SDL2.SDL.SDL_SetWindowResizable(gameWindow, SDL2.SDL.SDL_bool.SDL_TRUE);

            
            // A fixed seed of 1 makes the random sequence identical on every run.
            random = new System.Random(1);
            // Only queues the request; the first Update runs Initialize2 instead of applying
            // cursors, so the cursor is first set on the second Update.
            setCursor("main");
        }

        /// <summary>
        /// Runs from the first Update rather than from Initialize, loading textures, fonts, draw
        /// queues, render targets, data files, the main-menu save or a fallback zone, config and
        /// sounds in that order; base.Initialize near the end runs LoadContent, which rebuilds the
        /// draw queues and render targets at the then-current screen size.
        /// </summary>
        private void Initialize2()
        {
            textures = new Dictionary<string, Texture2D>();
            textures_IDs = new Dictionary<string, int>();
            textures_IDs_reverse = new Dictionary<int, string>();
            textures_array = new Texture2D[9999];
            texturesAdded = 1; //this should definitely not be zero, as any textureID of zero becomes a plailin' pixel

            // Later lines index textures and textures_IDs by fixed names such as "pixel",
            // "darkenedTile" and "terrain"; a name missing from those dictionaries at that point
            // throws KeyNotFoundException.
            DataManager.loadTexture2DsInFolder("Content/Images/", ref textures, false, null);
            textures.Add("", textures["pixel"]); //dummy textures encapsulating "pixel"
            // The empty string gets ID 0 in both directions and slot 0 holds the pixel, so an
            // empty texture name or an ID of 0 both draw the single pixel.
            textures_IDs.Add("", 0);
            textures_IDs_reverse.Add(0, "");
            textures_array[0] = textures["pixel"];

            addTexture("line", textures["pixel"]); //dummy textures encapsulating "pixel"
            texture_pixel = textures_IDs["pixel"];
            texture_darkenedTile = textures_IDs["darkenedTile"];
            Data.terrainTextureIndex = textures_IDs["terrain"];

            // Fonts are stored by key, and lookups such as fonts["generic"] in
            // get_debug_string_height use these exact strings; loadFont can replace an entry
            // later.
            fonts = new Dictionary<string, SpriteFont>();
            fonts.Add("debug", Content.Load<SpriteFont>("Fonts/debugFont"));
            fonts.Add("stats", Content.Load<SpriteFont>("Fonts/statFont"));
            fonts.Add("8bitlim", Content.Load<SpriteFont>("Fonts/8bitlimFont")); fonts.Add("DPComic", Content.Load<SpriteFont>("Fonts/DPComicFont"));
            fonts.Add("bigDPComic", Content.Load<SpriteFont>("Fonts/bigDPComicFont"));
            fonts.Add("DPComicDense", Content.Load<SpriteFont>("Fonts/DPComicDenseFont"));
            fonts.Add("generic", Content.Load<SpriteFont>("Fonts/genericFont"));
            fonts.Add("boldGeneric", Content.Load<SpriteFont>("Fonts/boldGenericFont"));
            fonts.Add("bigGeneric", Content.Load<SpriteFont>("Fonts/bigGenericFont"));
            fonts.Add("bigBoldGeneric", Content.Load<SpriteFont>("Fonts/bigBoldGenericFont"));
            fonts.Add("hugeGeneric", Content.Load<SpriteFont>("Fonts/hugeGenericFont"));
            fonts.Add("flagstaff", Content.Load<SpriteFont>("Fonts/flagstaffFont"));
            fonts.Add("flagstaff2", Content.Load<SpriteFont>("Fonts/flagstaff2Font"));
            fonts.Add("vania", Content.Load<SpriteFont>("Fonts/vaniaFont"));
            fonts.Add("vaniaBGFill", Content.Load<SpriteFont>("Fonts/vaniaBGFillFont"));
            fonts.Add("thickIcons", Content.Load<SpriteFont>("Fonts/thickIconsFont"));
            fonts.Add("thickIconsRevise", Content.Load<SpriteFont>("Fonts/thickIconsReviseFont"));
            fonts.Add("thickIconsRevise2", Content.Load<SpriteFont>("Fonts/thickIconsRevise2Font"));
            fonts.Add("thickIconsBGFill", Content.Load<SpriteFont>("Fonts/thickIconsBGFillFont"));
            fonts.Add("thickIcons2", Content.Load<SpriteFont>("Fonts/thickIcons2Font"));
            fonts.Add("thickIcons2BGFill", Content.Load<SpriteFont>("Fonts/thickIcons2BGFillFont"));
            fonts.Add("thickIcons3", Content.Load<SpriteFont>("Fonts/thickIcons3Font"));
            fonts.Add("thickIcons3BGFill", Content.Load<SpriteFont>("Fonts/thickIcons3BGFillFont"));
            fonts.Add("thickIconsDense", Content.Load<SpriteFont>("Fonts/thickIconsDenseFont"));
            fonts.Add("thickIconsDenseBGFill", Content.Load<SpriteFont>("Fonts/thickIconsDenseBGFillFont"));
            fonts.Add("thickIconsWide2", Content.Load<SpriteFont>("Fonts/thickIconsWide2Font"));
            fonts.Add("thickIconsDense2", Content.Load<SpriteFont>("Fonts/thickIconsDense2Font"));
            fonts.Add("thickIconsDenser2", Content.Load<SpriteFont>("Fonts/thickIconsDenser2Font"));
            fonts.Add("thickIconsSmall", Content.Load<SpriteFont>("Fonts/thickIconsSmallFont"));
            fonts.Add("smallStats", Content.Load<SpriteFont>("Fonts/smallStatFont"));
            fonts.Add("itemNum", Content.Load<SpriteFont>("Fonts/itemNumFont"));
            fonts.Add("smallpix3x4", Content.Load<SpriteFont>("Fonts/smallpix3x4Font"));
            fonts.Add("smallpix3x5", Content.Load<SpriteFont>("Fonts/smallpix3x5Font"));
            fonts.Add("smallpix3x5Wide", Content.Load<SpriteFont>("Fonts/smallpix3x5WideFont"));
            fonts.Add("dyslexic", Content.Load<SpriteFont>("Fonts/dysFont"));

            fonts.Add("foreignScript1", Content.Load<SpriteFont>("Fonts/foreignScript1Font"));
            fonts.Add("ruluorn", Content.Load<SpriteFont>("Fonts/ruluornFont"));
            fonts.Add("ruluorn_small", Content.Load<SpriteFont>("Fonts/ruluornFont_small"));
            fonts.Add("scuri", Content.Load<SpriteFont>("Fonts/scuriFont"));
            fonts.Add("buralk", Content.Load<SpriteFont>("Fonts/buralkFont"));
            fonts.Add("crub", Content.Load<SpriteFont>("Fonts/CrubFont"));
            fonts.Add("wisp", Content.Load<SpriteFont>("Fonts/wispFont"));
            fonts.Add("wisp2", Content.Load<SpriteFont>("Fonts/wisp2Font"));

            // Same 30000 bound that addToDrawQueue checks; the two numbers have to change
            // together.
            drawQueue = new drawOrder[30000];
            debugDrawQueueIndefinite= new List<drawOrder>(); //this is for debug rendering like light-blocking boxes, so it isn't closed when it reaches 30,000 and has to rotate.
            drawQueueIgnoreDarkness = new List<drawOrder>();
            drawQueueReflective = new List<drawOrder>();
            drawQueueBackground = new List<drawOrder>();
            lightsDrawQueue = new List<drawOrder>();

            // The client bounds can have a non-zero origin, so the rectangle is rebuilt at (0, 0)
            // with the same size; each assignment goes through the setter and refreshes
            // screenCenter and scaledScreenRectangle.
            screenRectangle = Window.ClientBounds;

            // Update our rectangles
            screenRectangle = new Rectangle(
                0,
                0,
                screenRectangle.Width,
                screenRectangle.Height);
            offscreenRectangle = new Rectangle(
                screenRectangle.X - offscreenExtraMargin,
                screenRectangle.Y - offscreenExtraMargin,
                screenRectangle.Width + offscreenExtraMargin * 2,
                screenRectangle.Height + offscreenExtraMargin * 2);
            screenRectangleNonFullscreen = screenRectangle;

            // Create our rendertarget
            renderTarget2D = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            // The first six targets use the logical screenRectangle size and the last three the
            // scaled size; scaledScreenRectangle is already current because the setter ran above.
            renderTargetBG2D = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);
            renderTargetUI2D = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            shadowRenderTarget2D = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            reflectiveRenderTarget2D = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            renderTarget2DKryptonPaletteLights = new RenderTarget2D(
            GraphicsDevice,
            screenRectangle.Width,
            screenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            // Scaled size from here on, matching the back-buffer size these targets are composited
            // at.
            renderTarget2DTacticsPaletteLights = new RenderTarget2D(
            GraphicsDevice,
            scaledScreenRectangle.Width,
            scaledScreenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            renderTargetScreenWithoutUI = new RenderTarget2D(
            GraphicsDevice,
            scaledScreenRectangle.Width,
            scaledScreenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            renderTargetScreenWithoutUI2 = new RenderTarget2D(
            GraphicsDevice,
            scaledScreenRectangle.Width,
            scaledScreenRectangle.Height,
            false,
            GraphicsDevice.DisplayMode.Format,
            DepthFormat.Depth24);

            Data.load(); //loads a bunch of stuff


            // Item definitions load first and the second call skips the items folder so those
            // files are not read twice; mods.ini is read before refreshModData and the instance
            // files after it.
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/Definitions/items/", null, true);
            List<string> folderNames_systemTextFiles_toIgnore = new List<string>(); folderNames_systemTextFiles_toIgnore.Add("items"); //load these elsewhere because of dependancies
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/Definitions/", folderNames_systemTextFiles_toIgnore, true);
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/AI/", null, true);
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/Misc/", null, true);
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/Dialog/", null, true);
            DataManager.loadTextFilesInFolder("Content/Images/", null, true);
            DataManager.loadTextFile(Data.filepath_Ini + "mods.ini");
            DataManager.refreshModData();
            DataManager.loadTextFilesInFolder("Content/Data/SystemData/Instances/", null, true);
            DataManager.loadLastData();
            LuaManager.I.Initialize();


            // The camera exists before any save is loaded and starts with the off-screen rectangle
            // as its bounds.
            camera = new Camera(null, offscreenRectangle);
            //set up the zone to prevent null pointer errors
            if (!DataManager.loadGame("mainMenu", true))
            {
                // Fallback world: a 1 by 1 zone, a "Player" actor facing 90 degrees added to the
                // party, and 1 by 1 fog of war, so the zone, player and game state all exist.
                ZoneManager.I.z = new Zone("zoneBlank", 1, 1, "c_dirt1");
                ZoneManager.I.addActor(new Actor("Player", "man", "none", 0f, 0f, 90f), true, false);
                ZoneManager.I.z.actors["Player"].facingRot = 90f;
                currentGameState = new GameState("", "Player", "zoneBlank");
                InputManager.I.setupUI();
                currentGameState.addToParty("Player", true, true);
                currentGameState.initFogOfWar("zoneBlank", 1, 1, false, false);
            }
            // User config and keybinds come from the ini folder, falling back to the defaults in
            // the content root only when the user file fails to load.
            if (!DataManager.loadTextFile(Data.filepath_Ini + "config.ini")) DataManager.loadTextFile((Content.RootDirectory) + "/default.config.ini"); 
            if (!DataManager.loadTextFile(Data.filepath_Ini + "keybinds.ini")) DataManager.loadTextFile((Content.RootDirectory) + "/default.keybinds.ini");
            DataManager.loadTextFile("consoleCommands.txt");
            InputManager.I.setup_onLoadGame();
            // Camera scale starts at 3; the screenshot helpers and shader parameters read
            // camera.scale from here on.
            camera.scale = 3f;

            worldTint = Color.White;
            // Both colour-replacement shaders read the palette from the texture named by
            // Globals.paletteFile.
            colorSwap.Parameters["palette"].SetValue(textures[Globals.paletteFile]);
            paletteLight.Parameters["palette"].SetValue(textures[Globals.paletteFile]);
            screenShader.Parameters["waveSinFrequency"].SetValue(0); //to disable screen shader, set it all to 0
            screenDarkShader.Parameters["waveSinFrequency"].SetValue(0);
            screenShader.Parameters["waveSinAmplitude"].SetValue(Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE);
            screenDarkShader.Parameters["waveSinAmplitude"].SetValue(Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE);
            // base.Initialize calls LoadContent, which runs its body now because screenRectangle
            // already has a width.
            base.Initialize();

            firstGameLoaded = true;

            // Sounds load last, after LoadContent has run.
            DataManager.loadSoundsInFolder("Content/Sound/", ref SoundManager.I.sounds, false, null);
        }

        /// <summary>
        /// Does nothing while screenRectangle has no width, which is the case until Initialize2
        /// assigns it; when it runs it resets the back buffer to 800 by 600, recreates the sprite
        /// batch, shaders and draw queues, and rebuilds the render targets.
        /// </summary>
        protected override void LoadContent()
        {
            if (screenRectangle.Width > 0)
            {
                currentGameMode = GameMode.Splash;

                Multiply = new BlendState()
                {
                    AlphaSourceBlend = Blend.DestinationAlpha,
                    AlphaDestinationBlend = Blend.Zero,
                    AlphaBlendFunction = BlendFunction.Add,
                    ColorSourceBlend = Blend.DestinationColor,
                    ColorDestinationBlend = Blend.Zero,
                    ColorBlendFunction = BlendFunction.Add,
                };

                monitorRectangle = new Rectangle(0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
                
                graphics.PreferredBackBufferWidth = 800;
                graphics.PreferredBackBufferHeight = 600;
                graphics.PreferMultiSampling = false;
                graphics.ApplyChanges();
                screenCenter = new Vector2(400, 300);
                base.IsMouseVisible = true;
                highlightColor = Color.White;

                spriteBatch = new SpriteBatch(GraphicsDevice);
                colorSwap = Content.Load<Effect>("Shader/replaceColor");
                screenShader = Content.Load<Effect>("Shader/screenShader");
                screenDarkShader = Content.Load<Effect>("Shader/screenDarkShader");

                drawQueue = new drawOrder[30000];
                debugDrawQueueIndefinite = new List<drawOrder>(); //this is for debug rendering like light-blocking boxes, so it isn't closed when it reaches 30,000 and has to rotate.
                drawQueueIgnoreDarkness = new List<drawOrder>();
                drawQueueReflective = new List<drawOrder>();
                drawQueueBackground = new List<drawOrder>();
                lightsDrawQueue = new List<drawOrder>();

                // Each side is held to at least 100 pixels below, so a minimized or tiny window
                // still yields usable render targets.
                screenRectangle = Window.ClientBounds;

                // Update our rectangles
                screenRectangle = new Rectangle(
                    0,
                    0,
                    Math.Max(screenRectangle.Width, 100),
                    Math.Max(screenRectangle.Height, 100));
                offscreenRectangle = new Rectangle(
                    screenRectangle.X - offscreenExtraMargin,
                    screenRectangle.Y - offscreenExtraMargin,
                    screenRectangle.Width + offscreenExtraMargin * 2,
                    screenRectangle.Height + offscreenExtraMargin * 2);
                screenRectangleNonFullscreen = screenRectangle;

                // Create our rendertarget
                renderTarget2D = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                renderTargetBG2D = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);
                renderTargetUI2D = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                shadowRenderTarget2D = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                reflectiveRenderTarget2D = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                renderTarget2DKryptonPaletteLights = new RenderTarget2D(
                GraphicsDevice,
                screenRectangle.Width,
                screenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                renderTarget2DTacticsPaletteLights = new RenderTarget2D(
                GraphicsDevice,
                scaledScreenRectangle.Width,
                scaledScreenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                renderTargetScreenWithoutUI = new RenderTarget2D(
                GraphicsDevice,
                scaledScreenRectangle.Width,
                scaledScreenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                renderTargetScreenWithoutUI2 = new RenderTarget2D(
                GraphicsDevice,
                scaledScreenRectangle.Width,
                scaledScreenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);
                worldTint = Color.White;
                colorSwap.Parameters["palette"].SetValue(textures[Globals.paletteFile]);
                screenShader.Parameters["waveSinFrequency"].SetValue(0); //to disable screen shader, set it all to 0
                screenDarkShader.Parameters["waveSinFrequency"].SetValue(0);
                screenShader.Parameters["waveSinAmplitude"].SetValue(Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE);
                screenDarkShader.Parameters["waveSinAmplitude"].SetValue(Globals.SCREEN_WAVE_DEFAULT_WAVE_AMPLITUDE);
                // Applies 800 by 600 through changeScreenResolution only when no request is
                // pending or the pending one is itself 800 by 600, leaving any other pending size
                // for Update.
                if (changeToDisplayWidth==0 || (changeToDisplayWidth==800&&changeToDisplayHeight==600)) changeScreenResolution(800, 600);
            }
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Order per tick: scale time, on the first call run Initialize2 and stop, then handle
        /// focus, resolution requests, shared animation values, highlight colour and the mode's
        /// managers, and finally sounds, cursor and Steam callbacks.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            totalGameTime = (float)gameTime.TotalGameTime.TotalSeconds;
            float baseTimeSpeed = timeSpeed + timeSpeedMod;
            if (baseTimeSpeed < 0.02f) baseTimeSpeed = 0.02f;
            // Fades and loads run at real speed, so time scaling cannot stretch the loading
            // screen; outside Loading the post-loading countdown continues.
            if (currentGameMode == Game1.GameMode.Loading) baseTimeSpeed = 1f;
            else timeSinceWasLoading -= elapsedTime;
            // Priority 9999 keeps any other request this frame from showing a cursor until 0.2
            // seconds after loading ends.
            if (timeSinceWasLoading > -0.2f) setCursor("none",9999);

            // At 60 frames per second (0.0167 s) and a time speed of 0.5, elapsedTime is about
            // 0.0083.
            elapsedTime = elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds * baseTimeSpeed;
            // The first tick only loads; no manager updates or base.Update happen until the next
            // one.
            if (!fullyInitialized)
            {
                Initialize2();
                fullyInitialized = true;
            }
            else
            {
                windowIsActive = IsActive;
                // Losing focus with PauseOnLossOfFocus, or a window under 10 pixels on a side,
                // pauses audio; the tick stops here unless AIManager reports an actor in progress,
                // in which case it carries on.
                if ((Globals.PauseOnLossOfFocus && !IsActive) || screenRectangle.Height < 10 || screenRectangle.Width < 10)
                {
                    wasNotActiveLastFrame = true;
                    SoundManager.I.pauseMusic();
                    SoundManager.I.pauseSounds();
                    if (AIManager.I.currentlyWorkingOnActor == "") return;
                }
                else if (wasNotActiveLastFrame)
                {
                    // First focused tick after a pause: resume audio once, then, only in debug
                    // mode with the refresh flags set, reload changed data files.
                    SoundManager.I.resumeMusic();
                    SoundManager.I.resumeSounds();
                    wasNotActiveLastFrame = false;

                    if (Globals.refreshDataOnWindowFocus && firstGameLoaded && InputManager.I.currentMode != InputManager.gameMode.none && Globals.debugMode && Globals.PauseOnLossOfFocus)
                    {
                        // refreshCoreData returns true when something changed, and only then are
                        // mod data and the last data reloaded on top.
                        if (DataManager.refreshCoreData(true, Globals.refreshTexOnWindowFocus)) //changes
                        {
                            DataManager.refreshModData(); //changes
                            DataManager.loadLastData(); //changes
                        }
                    }
                }

                // Reach cannot hold the larger render targets, so an oversized screen is cut down
                // to the Reach limits; Draw skips frames until this lands.
                if (!Globals.usingHiDefProfile) //if not using hidef, we can't use textures larger than 2048x2048 huh
                    if (screenRectangle.Width > Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE || screenRectangle.Height > Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE)
                    {
                        changeScreenResolution(Math.Min(screenRectangle.Width, Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE), Math.Min(screenRectangle.Height, Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE));
                    }
                if (changeToDisplayWidth != 0 || shouldBeFullscreen!=isFullscreen) //happens when the window is resized in SDL (client-side) for windowed mode
                {
                    // Compares the scaled screen size with the request: a 400 by 300 screen at
                    // screenScale 2 equals an 800 by 600 request and triggers nothing. While the
                    // changeScreenResolution2 timer exists the call is skipped, so it is not
                    // issued again every frame during the delay.
                    if (screenRectangle.Width * Globals.screenScale != changeToDisplayWidth || screenRectangle.Height * Globals.screenScale != changeToDisplayHeight || shouldBeFullscreen!=isFullscreen)
                    {
                        if (!UIManager.I.doesTimerExist("changeScreenResolution2")) changeScreenResolution(changeToDisplayWidth, changeToDisplayHeight);
                    }
                }
                // Catches window sizes that changed without an event: the client size, floored at
                // the minimums and divided by screenScale, must equal screenRectangle; a 1920 by
                // 1080 window at scale 2 must give 960 by 540, else the resolution is reapplied.
                if ((Math.Floor((double)(Math.Max(base.Window.ClientBounds.Width, Globals.MIN_RESOLUTION_WIDTH) / Globals.screenScale)) != screenRectangle.Width || Math.Floor((double)(Math.Max(base.Window.ClientBounds.Height, Globals.MIN_RESOLUTION_HEIGHT) / Globals.screenScale)) != screenRectangle.Height))
                {
                    changeScreenResolution(Window.ClientBounds.Width, Window.ClientBounds.Height);
                }

                sin_timer += elapsedTime;
                sin_offset = (float)Math.Sin(sin_timer);
                jostleTimer += elapsedTime;
                // jostle_prev is copied before the possible refresh, so it lags jostle by one
                // tick.
                jostle_prev = jostle;
                if (jostleTimer>jostleEveryHowOften)
                {
                    jostleTimer = 0f;
                    jostle = new Vector2((float)(random.NextDouble() - 0.5), (float)(random.NextDouble() - 0.5));
                }
                slowBobAnim_timer += elapsedTime;
                // A loop rather than an if, so a long frame flips once per whole period: with a
                // 1-second period, a timer of 2.3 flips twice and keeps 0.3.
                while (slowBobAnim_timer > slowBobAnim_time)
                {
                    slowBobAnim_timer -= slowBobAnim_time;
                    if (slowBobAnim_mod == 0) slowBobAnim_mod = 1;
                    else slowBobAnim_mod = 0;
                }
                if (toggleFPSLimitASAP) toggleFrameLimit();

                // Every debug message and point is cleared at once when its timer runs out, not
                // one by one.
                debugMessageTimer -= elapsedTime;
                if (debugMessageTimer <= 0f) debugMessages.Clear();
                debugPointTimer -= elapsedTime;
                if (debugPointTimer <= 0f) debugPoints.Clear();

                // Example: magnitude 0.98 rising with elapsedTime 0.05 reaches 1.005, reverses
                // direction, and is clamped back to 1; falling below 0.4 reverses the same way.
                highlightColorMagnitude += highlightColorChangeSpeed * highlightColorChangeDir * elapsedTime;
                if (highlightColorMagnitude < minHighlightMagnitude || highlightColorMagnitude >= 1f) highlightColorChangeDir *= -1; //if too small or too big, move in opposite direction
                highlightColorMagnitude = Math.Min(highlightColorMagnitude, 1f);
                highlightColorMagnitude = Math.Max(minHighlightMagnitude, highlightColorMagnitude);
                // Color's float constructor takes each channel in [0, 1], so a magnitude of 0.5
                // gives a mid grey.
                highlightColor = new Color(highlightColorMagnitude, highlightColorMagnitude, highlightColorMagnitude);

                // Color is a struct, so this keeps the grey from before the tint below.
                highlightColor_greyOnly = highlightColor;
                // The highlighted actor sets one channel to full: blue if it is controllable,
                // green if not hostile, red otherwise; a highlighted item with no actor raises red
                // and green to 220 instead.
                Actor a = ZoneManager.I.getActor(InputManager.I.highlightActorID);
                if (a != null)
                {
                    if (a.isControllable())
                    {
                        highlightColor.B = 255;
                    }
                    else if (!a.isHostile())
                    {
                        highlightColor.G = 255;
                    }
                    else
                    {
                        highlightColor.R = 255;
                    }
                }
                else if (InputManager.I.highlightItem != null)
                {
                    highlightColor.R = 220;
                    highlightColor.G = 220;
                }
                // When neither highlight-all flag is on and the halve timer is running, the tint
                // is discarded and the colour becomes grey at half the magnitude.
                if (!Globals.highlightAllActors && !Globals.highlightAllItems)
                    if (InputManager.I.halveHighlightColorTimer > 0f)
                        highlightColor = new Color(highlightColorMagnitude / 2f, highlightColorMagnitude / 2f, highlightColorMagnitude / 2f);

                // Only one branch runs per tick; the per-frame work after the switch runs in every
                // mode that gets this far.
                switch (currentGameMode)
                {
                    // Main menu and any other mode without a case: managers update, with the
                    // camera position passed in place of a player.
                    default: //main menu
                        ControlsManager.I.Update(elapsedTime);
                        UIManager.I.Update(elapsedTime);
                        InputManager.I.Update(elapsedTime);
                        Tasker.Update(elapsedTime);
                        ZoneManager.I.Update(elapsedTime, camera.position);
                        PuppetMaster.I.Update(elapsedTime);
                        camera.Update(elapsedTime);
                        if (!SoundManager.I.isSongPlaying("") && !SoundManager.I.isSongPlaying("") && !SoundManager.I.isSongPlaying("KP-CreationIntro")) SoundManager.I.playSong("");
                        break;
                    // Tasker, zone, fleet and puppet updates stop while paused; the camera,
                    // controls, UI, input and game state still update, and gameTime advances by
                    // scaled time even when paused.
                    case GameMode.Game:
                        if (!paused)
                        {
                            Tasker.Update(elapsedTime);
                            ZoneManager.I.Update(elapsedTime, currentGameState.playerActorID);
                            FleetManager.I.Update(elapsedTime);
                            PuppetMaster.I.Update(elapsedTime);
                        }
                        else ZoneManager.I.z.Update(elapsedTime);
                        camera.Update(elapsedTime);
                        ControlsManager.I.Update(elapsedTime);
                        UIManager.I.Update(elapsedTime);
                        InputManager.I.Update(elapsedTime, ZoneManager.I.getPlayer());
                        currentGameState.Update(elapsedTime, ZoneManager.I.getPlayer());
                        currentGameState.gameTime += elapsedTime;
                        break;
                    // Fade to black, load while black, then fade back out; the direction of each
                    // step depends on fadingToBlack.
                    case GameMode.Loading:
                        setCursor("none", 9999);
                        
                        // Holds the alpha from before this tick's step, which the checks below
                        // compare with the new one.
                        float newFadingToBlack = loading_fadeAlpha;
                        // Each step is capped at 0.1: a speed of 2 at 0.0167 seconds gives 0.033,
                        // while a one-second hitch still moves only 0.1.
                        float fadeModifier = Math.Min(0.1f, loading_fadeSpeed * elapsedTime);
                        if (fadingToBlack) loading_fadeAlpha += fadeModifier;
                        else loading_fadeAlpha -= fadeModifier;
                        loading_fadeAlpha = Math.Min(1f, Math.Max(0f, loading_fadeAlpha));//cap it at 1f or 0f, no higher or lower
                        // True only when the alpha was already 1 on the previous tick and is still
                        // 1, so the screen has sat at full black for a tick before executeLoad
                        // runs.
                        bool completelyBlack = newFadingToBlack == 1f && loading_fadeAlpha == 1f;

                        ZoneManager.I.Update_LoadingMode(elapsedTime, completelyBlack);
                        SoundManager.I.Update(elapsedTime);
                        InputManager.I.hideQuickslots = true; InputManager.I.hideCharstats = true;
                        if (newFadingToBlack == 0f && loading_fadeAlpha == 0f) //was already reset and is now done fading (i.e. darkness mod has "fast forwarded" through fading to black)
                        {
                            // The save name decides where the fade-out lands: the main-menu save
                            // goes back to Menu with the mainMenu input mode, anything else to
                            // unpaused Game with the save's hidden-UI setting.
                            if (currentGameState.saveName == "mainMenu")
                            {
                                currentGameMode = GameMode.Menu;
                                InputManager.I.changeMode(InputManager.gameMode.mainMenu);
                                if (!SoundManager.I.isSongPlaying("")) SoundManager.I.playSong("");
                                InputManager.I.hideQuickslots = true; InputManager.I.hideCharstats = true; //needs to be called after loadGame
                            }
                            else
                            {
                                currentGameMode = GameMode.Game;
                                paused = false;
                                InputManager.I.hideQuickslots = currentGameState.hiddenUI; InputManager.I.hideCharstats = currentGameState.hiddenUI; //needs to be called after loadGame
                            }
                        }
                        else if (completelyBlack) //now completely black and ready for loading
                        {
                            // executeLoad turns fadingToBlack off, so the following ticks fade
                            // back out; a new game goes straight to the chargen input mode in
                            // Menu.
                            InputManager.I.hideQuickslots = true; InputManager.I.hideCharstats = true;
                            executeLoad();
                            if (startingANewGame)
                            {
                                currentGameMode = GameMode.Menu;
                                InputManager.I.changeMode(InputManager.gameMode.chargen);
                                startingANewGame = false;
                            }
                        }
                        break;
                    // The splash draws a black pixel scaled by the larger screen dimension each
                    // tick and counts splashScreenTimeLeft down; at or below 0 it leaves through
                    // goToMainMenu.
                    case GameMode.Splash:
                        setCursor("none",5);
                        drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", Vector2.Zero, Color.Black, Math.Max(screenRectangle.Width, screenRectangle.Height), 1f));
                        splashScreenTimeLeft -= elapsedTime;
                        Tasker.Update(elapsedTime);
                        ZoneManager.I.Update(elapsedTime, camera.position);
                        camera.Update(elapsedTime);
                        if (splashScreenTimeLeft <= 0f) goToMainMenu();
                        break;
                    // Exit ends the game loop; quit() only sets this mode, so the exit happens on
                    // the next Update.
                    case GameMode.Quitting:
                        Exit();
                        break;
                }
                // These run after the switch in every mode that reached it.
                fpsCounter(gameTime);
                Data.updatePalettes(elapsedTime);
                Data.updateAnimators(elapsedTime);
                Actor.UpdateStatusEffectAnimations(elapsedTime);

                SoundManager.I.Update(elapsedTime);
                // Applies this tick's winning cursor: SDL_SetCursor is called only when the ID
                // differs from the last one applied, using the "2" key at cursorScale 2, and any
                // other scale sets nothing. A tick with no request keeps the current cursor.
                if (thisFramesCursor != "")
                {
                    if (Globals.cursorScale == 1f)
                    {
                        if (lastFramesCursor != thisFramesCursor) SDL2.SDL.SDL_SetCursor(cursors[thisFramesCursor]);
                    }
                    else if (Globals.cursorScale == 2f)
                        if (lastFramesCursor != thisFramesCursor) SDL2.SDL.SDL_SetCursor(cursors[thisFramesCursor+"2"]);
                    lastFramesCursor = thisFramesCursor;

                    thisFramesCursor = "";
                    thisFramesCursorPriority = 0;
                }

                //steambase stuff
                if (Globals.steamAPIInit && SteamAPI.IsSteamRunning())
                {
                    // Steam callbacks are pumped only when the Steam API was initialised and Steam
                    // is running.
                    SteamAPI.RunCallbacks();
                }

                // base.Update updates any registered game components.
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Queues the mode's overlays, then draw1 and draw2 render everything; returns early before
        /// initialization, for windows under 20 pixels, for oversized Reach screens and for a
        /// disposed device.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Counted before the early returns, so skipped frames still count toward frameRate.
            frameCounter++;
            if (!fullyInitialized) return;
            if (screenRectangle.Height < 20 || screenRectangle.Width < 20) return;
            if (!Globals.usingHiDefProfile) //if not using hidef, we can't use textures larger than 2048x2048 huh
                if (screenRectangle.Width > Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE || screenRectangle.Height > Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE)
                    return;

            if (GraphicsDevice.IsDisposed) return;

            // For 0.2 seconds after loading a full-screen black overlay stays on top; while fading
            // to black its alpha follows the fade, otherwise it is fully black, and its depth just
            // above 0 lets depth-0 orders still draw over it under BackToFront sorting.
            if (timeSinceWasLoading > -0.2f)
            {
                // With tiles exempt from blackening, the row limit is set to the camera's Y plus
                // the screen height in tiles: 600 pixels at tile size 16 adds 37.5.
                if (camera.tilesToNotBlacken.Count > 0) camera.blackenTilesRowY = camera.position.Y + screenRectangle.Height / Game1.tileSize;
                float fadingToBlack2 = loading_fadeAlpha;
                if (!fadingToBlack) fadingToBlack2 = 1f;
                drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", Vector2.Zero, Color.Black * fadingToBlack2, Math.Max(scaledScreenRectangle.Width, scaledScreenRectangle.Height), 0.00000006f));
            }
            if (currentGameMode == GameMode.Loading)
            {
                // Held at 0 during every Loading frame, so the countdown in Update starts when
                // loading ends.
                timeSinceWasLoading = 0f;
                Vector2 pos = new Vector2(0, 0);
                Vector2 borderDims = new Vector2(textures["fadeBar"].Width, textures["fadeBar"].Height);
                // Stacks fadeBar images from y = 0 while y is still on screen, down both edges
                // with the right copy flipped; a 600-pixel screen with 64-pixel bars takes 10
                // rows, the last starting at 576.
                while (pos.Y < screenRectangle.Height)
                {
                    drawQueueIgnoreDarkness.Add(new drawOrderTexture("fadeBar", pos, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.09f));
                    drawQueueIgnoreDarkness.Add(new drawOrderTexture("fadeBar", pos + new Vector2(screenRectangle.Width-borderDims.X, 0), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0.09f));
                    pos.Y += borderDims.Y;
                }
            }
            else if (currentGameMode == GameMode.Menu)
            {
                // Background and side bars only appear once the intro trigger has run and the main
                // menu reports itself visible; the background is drawn at half scale.
                if (drawMainMenuBG)
                {
                    float mag = 0.5f;
                    Vector2 pos = Vector2.Zero;
                    if (mainMenuIntroPlayed && InputManager.I.getMainMenuVisible())
                    {
                        if (InputManager.I.getMainMenuVisible(true)) drawQueueIgnoreDarkness.Add(new drawOrderTexture("mainMenuBG", pos, null, Color.White, 0f, Vector2.Zero, mag, SpriteEffects.None, 0.09f)); //the mainMenu itself, as opposed to the loading icon

                        Vector2 pos2 = new Vector2(0, 0);
                        Vector2 borderDims = new Vector2(textures["fadeBar"].Width, textures["fadeBar"].Height);
                        while (pos2.Y < screenRectangle.Height)
                        {
                            // Bars sit at a depth slightly different from the background's 0.09,
                            // so their order under BackToFront sorting is fixed rather than a tie.
                            drawQueueIgnoreDarkness.Add(new drawOrderTexture("fadeBar", pos2, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.09000006f));
                            drawQueueIgnoreDarkness.Add(new drawOrderTexture("fadeBar", pos2 + new Vector2(screenRectangle.Width - borderDims.X, 0), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0.09000006f));
                            pos2.Y += borderDims.Y;
                        }
                    }

                }
            }

            setSamplers();

            // draw1 queues the world and UI and ends with renderTargetBG2D bound, which is where
            // draw2's first batch draws, so the two must run in this order.
            draw1(gameTime);
            draw2(gameTime);
        }

        /// <summary>
        /// Slot 0 is point-sampled; slot 1 is point-sampled in retro visuals mode and linear
        /// otherwise; every other slot set here is linear.
        /// </summary>
        public static void setSamplers()
        {
            //sampler state - 15 are available, so go from 0 - 14
            graphics.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp; //the most recently drawn texture
            if (Globals.RetroVisualsMode) graphics.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp; //the most recently drawn texture
            else graphics.GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp; //the most recently drawn texture
            graphics.GraphicsDevice.SamplerStates[2] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[3] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[4] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[5] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[6] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[7] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[8] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[9] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[10] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[11] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[12] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[13] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[14] = SamplerState.LinearClamp;
            graphics.GraphicsDevice.SamplerStates[15] = SamplerState.LinearClamp;
        }

        /// <summary>
        /// Queues the world and UI, prepares the light map and sets the background render target
        /// </summary>
        /// <param name="gameTime"></param>
        private void draw1(GameTime gameTime)
        {
            // Recomputed each frame from screenRectangle with the same formula as the property
            // setter, so a change to Globals.screenScale without a new screenRectangle still shows
            // up next frame.
            scaledScreenRectangle = screenRectangle;
            scaledScreenRectangle.Width = (int)(scaledScreenRectangle.Width * Globals.screenScale);
            scaledScreenRectangle.Height = (int)(scaledScreenRectangle.Height * Globals.screenScale);
            screenShaderTimeMod += screenShaderTimeModSpeed * elapsedTime;
            // The highlight colour reaches the colour-swap shader here, once per frame.
            colorSwap.Parameters["highlightColor"].SetValue(highlightColor.ToVector4());
            screenShader.Parameters["timeMod"].SetValue(screenShaderTimeMod);
            screenShader.Parameters["screenHeight"].SetValue(screenRectangle.Height);
            screenShader.Parameters["scale"].SetValue(camera.scale);
            // Precomputed multiples of scale over screen height: scale 3 on a 600-pixel screen
            // gives 0.005, 0.01, 0.015 and 0.02.
            screenShader.Parameters["scaleDivScreenHeight"].SetValue(camera.scale / screenRectangle.Height);
            screenShader.Parameters["scale2DivScreenHeight"].SetValue(2f*camera.scale / screenRectangle.Height);
            screenShader.Parameters["scale3DivScreenHeight"].SetValue(3f * camera.scale / screenRectangle.Height);
            screenShader.Parameters["scale4DivScreenHeight"].SetValue(4f * camera.scale / screenRectangle.Height);
            screenDarkShader.Parameters["timeMod"].SetValue(screenShaderTimeMod);
            // Wrapped after the shaders receive it, so they see values up to just over 100.
            if (screenShaderTimeMod > 100f) screenShaderTimeMod -= 100f;

            // Managers only queue draw orders here; nothing reaches the screen until draw2 flushes
            // the queues.
            if (drawUIManager) UIManager.I.Draw();
            InputManager.I.Draw();

            // Special zones are skipped when not drawn, and in build mode unless wires are drawn.
            // A flickering zone is drawn only while its flicker flag is off, and shouldFlicker
            // toggles that flag every frame, so it appears every other frame; each is offset by
            // its negative position with a depth offset of -0.000001 times depthMod.
            foreach (ZoneManager.SpecialZone sz in ZoneManager.I.specialZones)
            {
                if (!sz.draw) continue;
                if (!camera.drawWires && InputManager.I.currentMode == InputManager.gameMode.build) continue;
                if (!sz.flicker)
                    if (camera.drawRoofs || !sz.drawOnlyWhenDrawingRoofs) camera.Draw(screenRectangle, -sz.position, sz.zone, -0.000001f * sz.depthMod, sz.scale, false, false, false, false, sz.forceIgnoreDarkness, true);
                if (sz.shouldFlicker) sz.flicker = !sz.flicker;
            }
            // The main zone is queued only when DataManager has no objects waiting to be created.
            if (DataManager.objectsToCreate.Count<=0) camera.Draw(screenRectangle, Vector2.Zero, ZoneManager.I.z);

            // A Transparent override means no override; any other override colour replaces the
            // camera's darkness colour as the ambient.
            Color ambientColor = camera.darknessColor;
            if (camera.darknessColorOverride != Color.Transparent) ambientColor = camera.darknessColorOverride;

            //Sets the darkness color 
            krypton.AmbientColor = ambientColor;

            /* This is the matrix for the entire light map, and needs 
             * to be placed in between Prepare and Draw.
             * 
             * This way you’re able to have full control over the 
             * batch and sampling states. (Allows colored lights to be added )!
             */
            Matrix viewMatrix = Matrix.Identity;
            // Translating by the zero vector gives identity, so the light matrix is just an
            // orthographic projection of the screen size.
            Matrix matrixTranslationOffset = Matrix.CreateTranslation(new Vector3(0, 0, 0) * -1);
            Matrix matrixOrthographicOffCenter = Matrix.CreateOrthographic(screenRectangle.Width, screenRectangle.Height, 0f, 1f);
            krypton.Matrix = viewMatrix * matrixTranslationOffset * matrixOrthographicOffCenter;

            /* Height of the lights is used to simulate the distance
            * from the source of light to the simulated surface. 
            * A larger value results on more spread out light with 
            * softer borders and a smaller value results in sharper
            * light with harder edges.
            */
            krypton.Bluriness = 0f;
            /* Begins Krypton Engine Processes (Updates internal logic) */
            krypton.LightMapPrepare(base.GraphicsDevice.ScissorRectangle);

            /* Any jobs that require access to the draw method of the 
             * lightmap(including shadow hull rendering)
             * must be placed between the Prepare and Draw methods of 
             * the Krypton Engine. 
             * 
             * Draw() signals to the Krypton Engine that you’re finished
             * rendering to the lightmap, and does the final processing
             * to the lightmap.
             */
            base.GraphicsDevice.Clear(Color.White);

            //DEBUG DRAW POINTS
            foreach (Vector2 v in debugPoints.Keys)
            {
                // Each debug point becomes a 3-scale square in 75% of its colour, offset one pixel
                // up-left and drawn slightly deeper, under a 1-scale dot in full colour, giving a
                // one-pixel ring.
                drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", v - Vector2.One, debugPoints[v] * 0.75f, 3f, 0.0000001f));
                drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", v, debugPoints[v], 1f, 0f));
            }

            // Taken from Krypton each frame rather than once, so the light orders go into the map
            // Krypton currently holds.
            rt2D_dark = krypton.mMap;

            // Lights are drawn additively into the map only for dark zones, but the light queue is
            // cleared either way, so lit zones do not collect light orders across frames.
            if (ZoneManager.I.z.dark)
            {
                base.GraphicsDevice.SetRenderTarget(rt2D_dark);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                drawQueueUnsorted(lightsDrawQueue);
                spriteBatch.End();
            }
            lightsDrawQueue.Clear();

            // Left bound on purpose: draw2's first batch draws the background into it.
            base.GraphicsDevice.SetRenderTarget(renderTargetBG2D);
            base.GraphicsDevice.Clear(Color.Transparent);
        }
        private void draw2(GameTime gameTime)
        {
            // Background orders draw in queue order (Deferred) through the colour-swap shader.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap);
            drawQueueUnsorted(drawQueueBackground);
            drawQueueBackground.Clear();
            spriteBatch.End();

            base.GraphicsDevice.SetRenderTarget(renderTarget2D);
            base.GraphicsDevice.Clear(Color.Transparent);
            //animations and actors
            draw_debugStrings(); //only matters in regards to draw order

            // BackToFront sorts the world orders by layer depth, so queue order does not decide
            // their layering.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap);
            drawQueued(); //~3000 draworders per frame

            spriteBatch.End();

            //draw reflective stuff (water, ice)
            base.GraphicsDevice.SetRenderTarget(reflectiveRenderTarget2D);
            // Reflective orders get the palette override too, and the result is bound to
            // screenShader as reflectTexture for the composite below.
            base.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap);
            drawQueueUnsorted(drawQueueReflective,true);
            drawQueueReflective.Clear();
            spriteBatch.End();
            reflectiveTexture2D = reflectiveRenderTarget2D;
            base.GraphicsDevice.SetRenderTarget(null);

            screenShader.Parameters["reflectTexture"].SetValue(reflectiveTexture2D);

            //set darkenTarget - ui screen
            base.GraphicsDevice.SetRenderTarget(renderTargetUI2D);
            // UI layer: ignore-darkness orders, debug strings and the video frame; with
            // PauseOnLossOfFocus and no focus, the shader batch is ended and a half-transparent
            // black rectangle covers the layer in a plain batch.
            base.GraphicsDevice.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, colorSwap);
            drawQueuedIgnoreDarkness(); //debug strings and message boxes and screen wipes so they ignore the ui darkness
            drawVideoPlayer(ref spriteBatch);
            if (Globals.PauseOnLossOfFocus && !IsActive)
            {
                spriteBatch.End();
                spriteBatch.Begin(); //begin without snazzy shader stuff -- make the screen darker
                spriteBatch.Draw(textures["pixel"], screenRectangle, new Color(0,0,0,0.5f));
            }
            spriteBatch.End();

            //draw to "screen"
            screenTextureUI2D = renderTargetUI2D;
            screenTexture2D = renderTarget2D;
            screenTextureBG2D = renderTargetBG2D;


            // Composite at back-buffer size: background colour (a separate colour in build mode),
            // then background and world stretched from the logical size and multiplied by
            // worldTint, all through screenShader; at screenScale 2 a 640 by 360 layer fills 1280
            // by 720.
            base.GraphicsDevice.SetRenderTarget(renderTargetScreenWithoutUI);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, screenShader); //screenShader - shader applied to entire screen, for wacky effects. No reason to apply it to anything else in spritebatch.begin().
            if (InputManager.I.currentMode==InputManager.gameMode.build) spriteBatch.Draw(textures["pixel"], scaledScreenRectangle, Globals.screenBGColor_build);
            else spriteBatch.Draw(textures["pixel"], scaledScreenRectangle, Globals.screenBGColor);
            spriteBatch.Draw(screenTextureBG2D, scaledScreenRectangle, worldTint);
            spriteBatch.Draw(screenTexture2D, scaledScreenRectangle, worldTint);
            spriteBatch.End();

            //end renderTarget screen sprite batch

            if (ZoneManager.I.z.dark) krypton.Draw(gameTime); //draw our lightmap to rendertarget2d

            //frame to screen - render EVERYTHING BUT the UI
            base.GraphicsDevice.SetRenderTarget(null);
            // Copies the composite to the back buffer with default batch settings.
            spriteBatch.Begin();
            spriteBatch.Draw(renderTargetScreenWithoutUI, Vector2.Zero, Color.White);
            spriteBatch.End();

            // In examine mode the composite is redrawn through the magnify shader into a second
            // target and copied over the back buffer; the glass position is floored to whole
            // logical pixels and scaled, so (100.7, 50.2) at screenScale 2 becomes (200, 100), and
            // the mask radius is 44 logical pixels.
            if (InputManager.I.examineMode) //magnify UI?
            {
                base.GraphicsDevice.SetRenderTarget(renderTargetScreenWithoutUI2);
                Vector2 examineCenter = InputManager.I.drawExamineGlassAt;
                examineCenter.X = (float)Math.Floor(examineCenter.X) * Globals.screenScale;
                examineCenter.Y = (float)Math.Floor(examineCenter.Y) * Globals.screenScale;
                magnifyShader.Parameters["MaskRadius"].SetValue(44f*Globals.screenScale);
                magnifyShader.Parameters["MaskLocationX"].SetValue(examineCenter.X);
                magnifyShader.Parameters["MaskLocationY"].SetValue(examineCenter.Y);
                magnifyShader.Parameters["MaskLocationXPercent"].SetValue(examineCenter.X / renderTargetScreenWithoutUI.Width);
                magnifyShader.Parameters["MaskLocationYPercent"].SetValue(examineCenter.Y / renderTargetScreenWithoutUI.Height); 
                magnifyShader.Parameters["BaseTextureWidth"].SetValue(renderTargetScreenWithoutUI.Width);
                magnifyShader.Parameters["BaseTextureHeight"].SetValue(renderTargetScreenWithoutUI.Height);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, magnifyShader);
                spriteBatch.Draw(renderTargetScreenWithoutUI, Vector2.Zero, null, Color.White, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);
                spriteBatch.End();
                base.GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw(renderTargetScreenWithoutUI2, Vector2.Zero, Color.White);
                spriteBatch.End();
            }

            //PALETTE LIGHTS
            {
                // One pass per palette: Krypton draws that palette's lights into
                // renderTarget2DKryptonPaletteLights over a black ambient, and paletteLight
                // combines it with the previous result (screenTexture) into a fresh target. Each
                // pass feeds the next, only the last target goes to the back buffer, and the
                // temporary targets are disposed afterwards.
                if (pLightsThisFrame.Count > 0)
                {
                    RenderTarget2D lastTarget = renderTargetScreenWithoutUI;
                    if (InputManager.I.examineMode) lastTarget = renderTargetScreenWithoutUI2; //magnify
                    paletteLight.Parameters["screenTexture"].SetValue(lastTarget);
                    List<string> allPaletteNames = new List<string>();
                    allPaletteNames.AddRange(pLightsThisFrame.Keys);
                    allPaletteNames = Data.removeDuplicatesFromList(allPaletteNames);
                    List<RenderTarget2D> tempTargets = new List<RenderTarget2D>();

                    foreach (string palette in allPaletteNames)
                    {
                        RenderTarget2D tempRT2D = new RenderTarget2D(
                        GraphicsDevice,
                        scaledScreenRectangle.Width,
                        scaledScreenRectangle.Height,
                        false,
                        GraphicsDevice.DisplayMode.Format,
                        DepthFormat.Depth24);
                        tempTargets.Add(tempRT2D);

                        //lights
                        if (pLightsThisFrame.ContainsKey(palette))
                        {
                            GraphicsDevice.SetRenderTarget(renderTarget2DKryptonPaletteLights);
                            GraphicsDevice.Clear(Color.White);
                            krypton.Lights.Clear();
                            krypton.AmbientColor = Color.Black; //this means black will arise in the areas SURROUNDED by lights, since lights not given light, are black
                            krypton.Lights.AddRange(pLightsThisFrame[palette]);
                            krypton.LightMapPrepare(screenRectangle);
                            krypton.Draw(gameTime);
                        }
                        // The palette name is turned into the tint for this pass, with the same
                        // name used for all three channels.
                        Color paletteColor = drawOrderTexture.calculateColor(palette, palette, palette);
                        GraphicsDevice.SetRenderTarget(tempRT2D);
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, paletteLight);
                        spriteBatch.Draw(renderTarget2DKryptonPaletteLights, scaledScreenRectangle, paletteColor);
                        spriteBatch.End();
                        GraphicsDevice.SetRenderTarget(null);
                        lastTarget = tempRT2D;
                        paletteLight.Parameters["screenTexture"].SetValue(lastTarget);
                    }

                    GraphicsDevice.SetRenderTarget(null);

                    spriteBatch.Begin();
                    spriteBatch.Draw(lastTarget, Vector2.Zero, Color.White);
                    spriteBatch.End();

                    foreach (RenderTarget2D rt in tempTargets)
                        rt.Dispose();
                }
                // Cleared every frame, so palette lights must be added again each frame to keep
                // showing.
                pLightsThisFrame.Clear();
                paletteLightsDrawQueue.Clear();
            }

            // The UI layer is skipped only when hideMenus is set in travel, overseer or combat
            // mode; it is drawn after all lighting and magnifying, on top.
            if (!hideMenus || (InputManager.I.currentMode != InputManager.gameMode.travel && InputManager.I.currentMode != InputManager.gameMode.overseer && InputManager.I.currentMode != InputManager.gameMode.combat))
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
                if (camera.applyTintToUI)
                {
                    spriteBatch.Draw(screenTextureUI2D, scaledScreenRectangle, worldTint);
                }
                else
                    spriteBatch.Draw(screenTextureUI2D, scaledScreenRectangle, Color.White); //the lights aren't drawn right onto the UI as to avoid "lightifying" text, which would definitely suck if our text color was black for outlining
                spriteBatch.End();
            }
            // Empties Krypton's light list before the next frame's lights are added.
            krypton.Lights.Clear();

            // For 0.2 seconds after loading and when loading_showIcon is set, an icon alternating
            // between loadingIcon0 and loadingIcon1 by item animation frame is drawn at 85% across
            // and 78% down, faded by loading_fadeAlpha and scaled to twice the camera scale (6 at
            // scale 3).
            if (timeSinceWasLoading > -0.2f && loading_showIcon)
            {
                int curFrame = ItemType.itemAnimFrame % 2;
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
                spriteBatch.Draw(textures["loadingIcon"+curFrame], new Vector2(scaledScreenRectangle.Width*0.85f,scaledScreenRectangle.Height*0.78f), null, Color.White * loading_fadeAlpha, 0f, Vector2.Zero, camera.scale * 2f, SpriteEffects.None, 0.0f); 
                spriteBatch.End();
            }
            //finish up

            base.Draw(gameTime);
        }
        /// <summary>
        /// Orders past the 30000th in a frame are dropped without notice.
        /// </summary>
        public static void addToDrawQueue(drawOrder d)
        {
            if (drawOrdersInQueue < 30000)
            {
                drawQueue[drawOrdersInQueue] = d;
                drawOrdersInQueue++;
            }
        }
        /// <summary>
        /// ignoreDarkness wins over reflective; with neither set the order joins the sorted world
        /// queue.
        /// </summary>
        public static void addToDrawQueue(drawOrder d, bool reflective, bool ignoreDarkness=false)
        {
            if (ignoreDarkness==true) drawQueueIgnoreDarkness.Add(d);
            else if (!reflective) addToDrawQueue(d);
            else drawQueueReflective.Add(d);
        }
        /// <summary>
        /// Flushes the world queue into the batch the caller began, applying the palette override
        /// first.
        /// </summary>
        public static void drawQueued()
        {
            if (paletteOverride != "" && (Globals.IntenseVisualEffectsEnabled || ZoneManager.I.z.paletteOverride == paletteOverride))
            {
                for (int i = 0; i < drawOrdersInQueue; i++)
                {
                    // GetType compares exact types, so only plain drawOrderTexture orders take the
                    // override, not subclasses.
                    if (drawQueue[i].GetType() == typeof(drawOrderTexture))
                    {
                        ((drawOrderTexture)drawQueue[i]).pR = paletteOverride;
                        ((drawOrderTexture)drawQueue[i]).pG = paletteOverride;
                        ((drawOrderTexture)drawQueue[i]).pB = paletteOverride;
                    }
                }
            }
            for (int i = 0; i < drawOrdersInQueue; i++)
            {
                // Drawn in queue order; the batch's BackToFront sorting does the layering.
                drawQueue[i].Draw();
            }
            drawOrdersInQueue_highestSoFar = Math.Max(drawOrdersInQueue_highestSoFar, drawOrdersInQueue);
            // Resetting the count is what empties the queue; old entries stay in the array and are
            // overwritten next frame.
            drawOrdersInQueue = 0;
        }
        public static void drawQueuedIgnoreDarkness()
        {
            // The indefinite debug orders are copied in on every flush, and only
            // drawQueueIgnoreDarkness is cleared, so they draw again each frame.
            drawQueueIgnoreDarkness.AddRange(debugDrawQueueIndefinite);
            foreach (drawOrder dO in drawQueueIgnoreDarkness)
            {
                dO.Draw();
            }
            drawQueueIgnoreDarkness.Clear();
        }
        /// <summary>
        /// The override is written into the orders themselves, so it stays on them if the same list
        /// is drawn again before being cleared.
        /// </summary>
        public static void drawQueueUnsorted(List<drawOrder> dQ, bool applyPaletteOverride = false)
        {
            if (applyPaletteOverride && paletteOverride != "" && (Globals.IntenseVisualEffectsEnabled || ZoneManager.I.z.paletteOverride == paletteOverride))
            {
                foreach (drawOrder d in dQ)
                {
                    if (d.GetType() == typeof(drawOrderTexture))
                    {
                        ((drawOrderTexture)d).pR = paletteOverride;
                        ((drawOrderTexture)d).pG = paletteOverride;
                        ((drawOrderTexture)d).pB = paletteOverride;
                    }
                    d.Draw();
                }
            }
            else
            {
                foreach (drawOrder d in dQ) d.Draw();
            }
        }
        public static void drawVideoPlayer(ref SpriteBatch spriteBatch)
        {
            // The frame is scaled to the screen width, keeping its aspect ratio, and anchored to
            // the bottom-right: a 1280 by 720 video on an 800 by 600 screen uses a factor of
            // 0.625, becomes 800 by 450 and is placed at (0, 150).
            if (videoPlayer != null && videoPlayer.State == MediaState.Playing)
            {
                Texture2D texture = videoPlayer.GetTexture();
                Rectangle videoDims = new Rectangle(0,0,texture.Bounds.Width,texture.Bounds.Height);
                float per = screenRectangle.Width / (float)videoDims.Width;

                videoDims.Width = (int)(videoDims.Width * per);
                videoDims.Height = (int)(videoDims.Height * per);
                videoDims.X = screenRectangle.Width - videoDims.Width;
                videoDims.Y = screenRectangle.Height - videoDims.Height;
                spriteBatch.Draw(texture, videoDims, Color.White);
            }
        }
        /// <summary>
        /// Composites four already-rendered layers into a new render target of the given size,
        /// which is returned to the caller. screenRectangle and Krypton's targets are switched to
        /// the screenshot size, lights from lightsDrawQueue go into the light map for dark zones,
        /// and Krypton's targets are reset and the shadow hulls rebuilt again before
        /// screenRectangle gets its old value back.
        /// </summary>
        public static Texture2D getScreenshot(RenderTarget2D reflect, RenderTarget2D bg, RenderTarget2D d2, RenderTarget2D ui, int width = -1, int height = -1, float cameraScale = -1f, bool ignoreWorldTint = true)
        {
            if (width == -1) width = screenRectangle.Width;
            if (height == -1) height = screenRectangle.Height;
            if (cameraScale == -1f) cameraScale = camera.scale;

            RenderTarget2D renderTargetScreen = new RenderTarget2D(graphics.GraphicsDevice, width, height);
            RenderTarget2D rt2D_dark = new RenderTarget2D(graphics.GraphicsDevice, width, height);
            graphics.GraphicsDevice.SetRenderTarget(renderTargetScreen);
            Rectangle tempRect = new Rectangle(0, 0, width, height);

            Rectangle oldRect = new Rectangle(screenRectangle.X, screenRectangle.Y, screenRectangle.Width, screenRectangle.Height);
            // Assigning the property also recomputes screenCenter and scaledScreenRectangle for
            // the screenshot size.
            screenRectangle = tempRect;
            Color tintUsed = Color.White;
            // worldTint is used only when ignoreWorldTint is false; otherwise the layers are drawn
            // in white.
            if (!ignoreWorldTint) tintUsed = Game1.worldTint;
            screenShader.Parameters["reflectTexture"].SetValue(reflect);

            krypton.RenderTargets_Reset(tempRect);
            ZoneManager.I.reconstructKryptonShadowHulls();


            rt2D_dark = krypton.mMap;
            Color ambientColor = camera.darknessColor;
            if (camera.darknessColorOverride != Color.Transparent) ambientColor = camera.darknessColorOverride;
            krypton.AmbientColor = ambientColor;
            Matrix viewMatrix = Matrix.Identity;
            Matrix matrixTranslationOffset = Matrix.CreateTranslation(new Vector3(0, 0, 0) * -1);
            Matrix matrixOrthographicOffCenter = Matrix.CreateOrthographic(tempRect.Width, tempRect.Height, 0f, 1f);
            krypton.Matrix = viewMatrix * matrixTranslationOffset * matrixOrthographicOffCenter;
            krypton.Bluriness = 0f;
            krypton.LightMapPrepare(tempRect);
            graphics.GraphicsDevice.Clear(Color.White);
            if (ZoneManager.I.z.dark)
            {
                graphics.GraphicsDevice.SetRenderTarget(rt2D_dark);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                drawQueueUnsorted(lightsDrawQueue);
                spriteBatch.End();
            }
            lightsDrawQueue.Clear();

            graphics.GraphicsDevice.SetRenderTarget(renderTargetScreen);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, screenShader); //screenShader - shader applied to entire screen, for wacky effects. No reason to apply it to anything else in spritebatch.begin().
            spriteBatch.Draw(textures["pixel"], tempRect, Globals.screenBGColor);//TINT OF SKY(or just black)
            spriteBatch.Draw(bg, tempRect, tintUsed);
            spriteBatch.Draw(d2, tempRect, tintUsed);
            spriteBatch.End();
            if (ZoneManager.I.z.dark) krypton.Draw(); //draw our lightmap to rendertarget2d

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
            spriteBatch.Draw(ui, tempRect, Color.White); //the lights aren't drawn right onto the UI as to avoid "lightifying" text, which would definitely suck if our text color was black for outlining
            spriteBatch.End();

            graphics.GraphicsDevice.SetRenderTarget(null);

            krypton.Lights.Clear();
            krypton.RenderTargets_Reset(screenRectangle);
            ZoneManager.I.reconstructKryptonShadowHulls();
            screenRectangle = oldRect;
            Texture2D result = renderTargetScreen;
            return result;
        }
        /// <summary>
        /// Renders the current zone, or the named special zone, at a tile position into four
        /// temporary targets and hands them to the other overload. It drains the shared background,
        /// world, reflective and ignore-darkness queues, so orders queued earlier in the frame end
        /// up in the screenshot too; camera scale, off-screen rectangle and location-flag drawing
        /// are set for the shot and restored after.
        /// </summary>
        public static Texture2D getScreenshot(Vector2 tilePosition, string specialZone = "", int width = -1, int height = -1, float cameraScale=-1f, bool drawLocationFlags= true)
        {
            graphics.GraphicsDevice.Clear(Color.Transparent);
            if (width == -1) width = screenRectangle.Width;
            if (height == -1) height = screenRectangle.Height;
            setSamplers();
            Rectangle oldRect = new Rectangle(screenRectangle.X, screenRectangle.Y, screenRectangle.Width, screenRectangle.Height);


            Rectangle tempRect = new Rectangle(0,0, width,height);
            screenRectangle = tempRect;
            if (cameraScale == -1f) cameraScale = camera.scale;

            //for non-scale, default scale
            bool prevDrawLocationFlags = camera.drawLocationFlags;
            camera.drawLocationFlags = drawLocationFlags;
            Rectangle prevOffscreenRectangle = camera.offscreenRectangle;
            camera.offscreenRectangle = new Rectangle(
                tempRect.X - offscreenExtraMargin,
                tempRect.Y - offscreenExtraMargin,
                tempRect.Width + offscreenExtraMargin * 2,
                tempRect.Height + offscreenExtraMargin * 2);

            // Shader constants use the screenshot size and scale; draw1 sets them again from the
            // live screen on the next frame.
            screenShader.Parameters["screenHeight"].SetValue(tempRect.Height);
            screenShader.Parameters["scale"].SetValue(cameraScale);
            screenShader.Parameters["scaleDivScreenHeight"].SetValue(cameraScale / tempRect.Height);
            screenShader.Parameters["scale2DivScreenHeight"].SetValue(2f * cameraScale / tempRect.Height);
            screenShader.Parameters["scale3DivScreenHeight"].SetValue(3f * cameraScale / tempRect.Height);
            screenShader.Parameters["scale4DivScreenHeight"].SetValue(4f * cameraScale / tempRect.Height);


            RenderTarget2D tempRenderTargetWorld = new RenderTarget2D(graphics.GraphicsDevice, tempRect.Width, tempRect.Height);
            RenderTarget2D tempRenderTargetUI = new RenderTarget2D(graphics.GraphicsDevice, tempRect.Width, tempRect.Height);
            RenderTarget2D tempRenderTargetBG = new RenderTarget2D(graphics.GraphicsDevice, tempRect.Width, tempRect.Height);
            RenderTarget2D tempRenderTargetReflect = new RenderTarget2D(graphics.GraphicsDevice, tempRect.Width, tempRect.Height);

            // Visible tiles at the requested size: 800 by 600 at camera scale 3 is 800 / 48 ≈ 16.7
            // by 12.5 tiles, and half of this centres a special zone's view.
            Vector2 tilesOnScreen = new Vector2(width/(Game1.tileSize*cameraScale), height / (Game1.tileSize * cameraScale));

            float prevScale = camera.scale;
            camera.scale = cameraScale;
            if (specialZone == "") camera.Draw(tempRect, -camera.position + tilePosition, ZoneManager.I.z, 0f, 1f, true, true, false, false); //if they type in the filename
            else
            {
                ZoneManager.SpecialZone sz = ZoneManager.I.getSpecialZone(specialZone); //if they provide the zone's unique name
                camera.Draw(tempRect, -camera.position + tilesOnScreen/2f - sz.position + tilePosition, sz.zone, -0.000001f * sz.depthMod, sz.scale, false, true, false, false);
            }

            graphics.GraphicsDevice.SetRenderTarget(tempRenderTargetBG);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap, null);
            drawQueueUnsorted(drawQueueBackground);
            drawQueueBackground.Clear();
            spriteBatch.End();

            graphics.GraphicsDevice.SetRenderTarget(tempRenderTargetWorld);
            graphics.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap, null);
            drawQueued(); //~3000 draworders per frame
            spriteBatch.End();

            graphics.GraphicsDevice.SetRenderTarget(tempRenderTargetReflect);
            graphics.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap, null);
            drawQueueUnsorted(drawQueueReflective, true);
            drawQueueReflective.Clear();
            spriteBatch.End();



            //set darkenTarget - ui screen
            graphics.GraphicsDevice.SetRenderTarget(tempRenderTargetUI);
            graphics.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, colorSwap);
            drawQueuedIgnoreDarkness(); //debug strings and message boxes and screen wipes so they ignore the ui darkness
            spriteBatch.End();


            // Composites the temporary layers into the returned target.
            Texture2D result = getScreenshot(tempRenderTargetReflect, tempRenderTargetBG, tempRenderTargetWorld, tempRenderTargetUI, width, height, cameraScale);
            screenRectangle = oldRect;

            krypton.Lights.Clear();
            krypton.RenderTargets_Reset(screenRectangle);
            ZoneManager.I.reconstructKryptonShadowHulls();

            camera.offscreenRectangle = prevOffscreenRectangle;
            camera.scale = prevScale;
            camera.drawLocationFlags = prevDrawLocationFlags;
            return result;
        }

        /// <summary>
        /// Draws tex through the colour-swap shader with the three given palettes into a new render
        /// target scaled by scale, so a 32 by 16 texture at 2 gives 64 by 32. The texture is
        /// registered under the fixed ID "colorSwapTexture", which each call overwrites in place,
        /// so repeated calls reuse one texture ID.
        /// </summary>
        public static Texture2D colorSwapTexture(Texture2D tex, string pR, string pG, string pB, float scale = 1f)
        {
            setSamplers();

            RenderTarget2D renderTargetCS = new RenderTarget2D(
            graphics.GraphicsDevice,
            (int)(tex.Width * scale),
            (int)(tex.Height * scale));

            Game1.graphics.GraphicsDevice.SetRenderTarget(renderTargetCS);

            addTexture("colorSwapTexture", tex);
            drawOrderTexture dO = new drawOrderTexture("colorSwapTexture", Vector2.Zero, Color.White, scale, 0f, pR, pG, pB);

            Game1.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap);
            dO.Draw();
            spriteBatch.End();

            Game1.graphics.GraphicsDevice.SetRenderTarget(null);
            return renderTargetCS;
        }
        /// <summary>
        /// Draws tex at the origin and tex2 at texPos2, both scaled, into a new target sized from
        /// tex or from newTexSizeOverride times scale: a 16 by 16 tex with tex2 at (4, 4) and scale
        /// 2 gives a 32 by 32 target with tex2 at (8, 8). Deferred mode draws in call order, so
        /// tex2 lands over tex whatever the depths.
        /// </summary>
        public static Texture2D combineTextures(Texture2D tex, Texture2D tex2, Vector2 texPos2, float scale = 1f, Vector2? newTexSizeOverride = null)
        {
            setSamplers();
            Vector2 newTexSize = new Vector2(tex.Width * scale, tex.Height * scale);
            if (newTexSizeOverride != null)
                newTexSize = newTexSizeOverride.Value * scale;

            RenderTarget2D renderTargetCombine = new RenderTarget2D(
            graphics.GraphicsDevice,
            (int)(newTexSize.X),
            (int)(newTexSize.Y));

            Game1.graphics.GraphicsDevice.SetRenderTarget(renderTargetCombine);

            addTexture("combineTexture1", tex);
            addTexture("combineTexture2", tex2);
            drawOrderTexture dO1 = new drawOrderTexture("combineTexture1", Vector2.Zero, Color.White, scale,0f); //sorted the opposite way here <--
            drawOrderTexture dO2 = new drawOrderTexture("combineTexture2", texPos2*scale, Color.White, scale,1f);

            Game1.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, colorSwap);
            dO1.Draw();
            dO2.Draw();
            spriteBatch.End();

            Game1.graphics.GraphicsDevice.SetRenderTarget(null);
            return renderTargetCombine;
        }
        public static void playVideo(string video = "", bool looping = false)
        {
            // An unknown name, including the default empty one, stops any playback; a known one
            // plays with the looping flag and a volume from SoundManager for a base of 1.
            if (!videos.ContainsKey(video))
            {
                videoPlayer?.Stop();
            }
            else
            {
                videoPlayer.Play(videos[video]);
                videoPlayer.IsLooped = looping;
                videoPlayer.Volume = SoundManager.I.getActualVolumeForSound(1f);
            }
        }

        public static void quit()
        {
            // Only switches mode; Update's Quitting branch calls Exit on the next tick.
            SoundManager.I.playSong("", 0f);
            currentGameMode = GameMode.Quitting;
        }

        /// <summary>
        /// A request wins when its priority is at least the current one, so equal priorities go to
        /// the later call: "sword" at 0, then "none" at 5, then "feet" at 0 leaves "none" for this
        /// tick.
        /// </summary>
        public static void setCursor(string newCursorID, int priority=0)
        {
            if (priority>=thisFramesCursorPriority)
            {
                thisFramesCursorPriority = priority;
                thisFramesCursor = newCursorID;
            }
        }
        public static void goToMainMenu()
        {
            // When not already on the main-menu save and that system save exists, returns through
            // the loading fade; otherwise switches straight to Menu with a short blacken effect.
            // The title animation is queued in both cases.
            if (currentGameState.saveName != "mainMenu" && DataManager.checkIfSaveExists("mainMenu", true)) beginLoadingNewSave("mainMenu", true);
            else
            {
                currentGameMode = GameMode.Menu;
                InputManager.I.changeMode(InputManager.gameMode.mainMenu);
                Camera.addFXtoQueue("BLACKEN_short", true);
                if (!SoundManager.I.isSongPlaying("")) SoundManager.I.playSong("");
            }
            playMainMenuTitleAnimation();
        }
        /// <summary>
        /// Picks the first-time or reload trigger and patches its effects before firing it: fx
        /// effects are centred on screenCenter, or placed at a quarter of the monitor size when the
        /// window will maximize at once (480, 270 on 1920 by 1080). It then marks the intro as
        /// played and fires the trigger after 0.03 seconds through a UI timer.
        /// </summary>
        public static void playMainMenuTitleAnimation(bool showLogo=true)
        {
            Camera.clearFXQueue("");
            string key = "tMainMenuFX";
            if (mainMenuIntroPlayed) key = "tMainMenuFXReload";
            // Immediate maximizing applies only on the first play and only when
            // Globals.windowShouldMaximizeASAP is set.
            bool immediatelyMaximize = !mainMenuIntroPlayed && Globals.windowShouldMaximizeASAP;
            for (int i = 0; i < Data.globalTriggers[key].triggerEffects.Count; i++)
            {
                if (Data.globalTriggers[key].triggerEffects[i].effectID == "fx")
                {
                    Data.globalTriggers[key].triggerEffects[i].xValue = (int)Game1.screenCenter.X;
                    Data.globalTriggers[key].triggerEffects[i].yValue = (int)Game1.screenCenter.Y;
                    if (immediatelyMaximize)
                    {
                        Data.globalTriggers[key].triggerEffects[i].xValue = Game1.monitorRectangle.Width / 4;
                        Data.globalTriggers[key].triggerEffects[i].yValue = Game1.monitorRectangle.Height / 4;
                    }
                }
                if (Data.globalTriggers[key].triggerEffects[i].effectID == "loadSpecialZone_precision") Data.globalTriggers[key].triggerEffects[i].sValue = "zScene1aDemo";
                if (Data.globalTriggers[key].triggerEffects[i].effectID == "spawn_actorPrefab_point_specialZone") Data.globalTriggers[key].triggerEffects[i].sValue = "";
                if (Data.globalTriggers[key].triggerEffects[i].effectID == "maximizeWindowIfTrue") Data.globalTriggers[key].triggerEffects[i].bValue1 = immediatelyMaximize;
            }
            mainMenuIntroPlayed = true;
            UIManager.I.timer(0.03f, "trigger", key, -1f, "", -1f);
        }

        /// <summary>
        /// Leaves any menu or loading state for unpaused Game mode with the travel input mode.
        /// </summary>
        public static void goToGameplayMode()
        {
            paused = false;
            currentGameMode = GameMode.Game;
            InputManager.I.changeMode(InputManager.gameMode.travel);
        }

        /// <summary>
        /// Starts a fade to black towards a zone change; loading_newSave is left alone, and
        /// executeLoad resets it after each load, so this leads to loadNewZone.
        /// </summary>
        public static void beginLoadingNewZone(string newZoneName, TileCoord newPlayerTC)
        {
            currentGameMode = GameMode.Loading;
            InputManager.I.loading = true;
            loading_nameToLoad = newZoneName;
            loading_newPlayerTC = newPlayerTC;
            loading_systemSave = false;
            loading_fadeAlpha = 0f;
            fadingToBlack = true;
        }

        /// <summary>
        /// Starts a fade to black towards loading a save; executeLoad passes systemSave on to
        /// DataManager.loadGame.
        /// </summary>
        public static void beginLoadingNewSave(string saveName, bool systemSave = false)
        {
            currentGameMode = GameMode.Loading;
            InputManager.I.loading = true;
            InputManager.I.askForConfirmation("", "", "", -1, "", true, false, "", "", true, null, null,true, false, 900);
            loading_newSave = true;
            loading_nameToLoad = saveName;
            loading_systemSave = systemSave;
            loading_fadeAlpha = 0f;
            fadingToBlack = true;
        }
        /// <summary>
        /// Runs once, on the tick the fade is fully black, and sets fadingToBlack false so the
        /// screen fades back in.
        /// </summary>
        private static void executeLoad()
        {
            drawUIManager = true;
            drawMainMenuBG = true;
            if (loading_newSave)
            {
                // A save that can't be loaded leaves the game in progress as it was; play goes on.
                if (!DataManager.loadGame(loading_nameToLoad, loading_systemSave))
                {
                    // On failure the loading flag is dropped and, unless the current state is the
                    // main-menu save, input returns to the mode it had before loading.
                    InputManager.I.loading = false;
                    if (currentGameState.saveName != "mainMenu")
                        InputManager.I.changeMode(InputManager.I.previousMode);
                }
                // Runs whether or not the load succeeded.
                InputManager.I.setup_onLoadGame();
                loading_showIcon = true;
            }
            else ZoneManager.I.loadNewZone(loading_nameToLoad, loading_newPlayerTC);
            // A custom fade speed lasts for one load only.
            loading_fadeSpeed = Globals.DEFAULT_LOADING_FADE_SPEED;
            loading_newSave = false;
            fadingToBlack = false;
        }

        public static void debug(string key, string str)
        {
            debug_drawString(key, str);
        }
        public static void debug(string key, object o)
        {
            debug_drawString(key, o);
        }
        public static void debug(object o)
        {
            debug_drawString("debug",o);
        }
        /// <summary>
        /// Every write resets the shared 10-second timer, so all messages stay while any keeps
        /// being written and then vanish together.
        /// </summary>
        public static void debug_drawString(string key, string str)
        {
            debugMessageTimer = 10f; //will reset debugMessages {} at the end of the game loop 10 seconds later
            if (debugMessages.ContainsKey(key)) debugMessages[key]=str;
            else debugMessages.Add(key, str);
        }
        /// <summary>
        /// o.ToString() throws NullReferenceException when o is null.
        /// </summary>
        public static void debug_drawString(string key, object o)
        {
            debugMessageTimer = 10f; //will reset debugMessages {} at the end of the game loop 10 seconds later
            if (debugMessages.ContainsKey(key)) debugMessages[key] = o.ToString();
            else debugMessages.Add(key, o.ToString());
        }
        /// <summary>
        /// Zeroing the timer makes Update clear every remaining message on the next tick, so
        /// removing one key soon removes the rest as well.
        /// </summary>
        public static void debug_clearDrawString(string key = "clearAll")
        {
            debugMessagePos = Vector2.Zero;
            debugMessageTimer = 0f;
            if (key=="clearAll") debugMessages.Clear();
            else debugMessages.Remove(key);
        }
        /// <summary>
        /// The first error goes under "Error"; later ones get "Error1", "Error2" and so on, and a
        /// message whose text already appears under any key is skipped. Logging "A", "B", "A"
        /// leaves Error = A and Error1 = B.
        /// </summary>
        public static void debug_error(string errorMessage)
        {
            debugMessageTimer = 10f; //will reset debugMessages {} at the end of the game loop 10 seconds later
            if (debugMessages.ContainsKey("Error"))
            {
                bool messageAlreadyExists = false;
                foreach (string s in debugMessages.Keys)
                    if (debugMessages[s] == errorMessage)
                        messageAlreadyExists = true;
                if (!messageAlreadyExists)
                {
                    int errorIter = 1;
                    string newError = "Error"+errorIter;
                    while (debugMessages.ContainsKey(newError))
                    {
                        errorIter +=1;
                        newError = "Error" + errorIter;
                    }
                    debugMessages.Add(newError, errorMessage);
                }
            }
            else debugMessages.Add("Error", errorMessage);
        }
        public static void debug_drawVector2String(string key, Vector2 v)
        {
            debugMessageTimer = 10f; //will reset debugMessages {} at the end of the game loop 10 seconds later
            // Floors each component to one decimal: (3.47, -1.21) becomes {3.4, -1.3}, since
            // flooring rounds negatives down.
            string vectorString = "{"+(Math.Floor(10f*v.X)/10d).ToString()+", "+(Math.Floor(10f * v.Y) / 10d).ToString()+"}";
            if (debugMessages.ContainsKey(key)) debugMessages[key] = vectorString;
            else debugMessages.Add(key, vectorString);
        }
        /// <summary>
        /// The position is in screen pixels and is the key, so a second point at the same spot only
        /// changes the colour; the default timer of 0.0001 seconds keeps it for about one tick, and
        /// a longer timer from any point keeps all of them.
        /// </summary>
        public static void debug_drawPoint(Vector2 v, Color? c = null, float timer = 0.0001f)
        {
            if (c == null) c = Color.Red;
            debugPoints[v] = c.Value;
            debugPointTimer = Math.Max(debugPointTimer, timer);
        }
        public static void debug_drawWorldPoint(Vector2 v, Color? c = null, float timer = 0.0001f)
        {
            // Converts a world tile position to screen pixels before storing it.
            v = camera.getScreenPositionAtTileVector2(v);
            if (c == null) c = Color.Red;
            debugPoints[v] = c.Value;
            debugPointTimer = Math.Max(debugPointTimer, timer);
        }
        public static float get_debug_string_height()
        {
            float debugStringsHeight = 0f;
            // Sums each message's height in the generic font plus 20% spacing.
            foreach (string str in debugMessages.Values)
                debugStringsHeight += fonts["generic"].MeasureString(str).Y * 1.2f;
            return debugStringsHeight;
        }
        public static string debug_getString(string key)
        {
            if (debugMessages.ContainsKey(key)) return debugMessages[key];
            else return "";
        }
        /// <summary>
        /// Concatenates the messages without separators, in dictionary order, skipping excluded
        /// keys.
        /// </summary>
        public static string getAllDebugMessages(List<string> excludeThese)
        {
            string result = "";
            foreach (string s in debugMessages.Keys)
                if (!excludeThese.Contains(s))
                    result += debugMessages[s];
            return result;
        }

        /// <summary>
        /// Draws debug strings. Debug strings stay in the debugMessages{} Dictionary for 10 seconds.
        /// </summary>
        private void draw_debugStrings()
        {
            // Each message is queued twice: a black copy one pixel right and down at a slightly
            // greater depth as a shadow, then the white text; lines are 20 pixels apart from
            // debugMessagePos plus 20 across, so the third message sits 40 pixels lower.
            if (!Globals.drawDebugMessages) return;
            Color fontColor = Color.White;
            int i = 0; //height of indiv strings
            foreach (string key in debugMessages.Keys)
            {
                drawQueueIgnoreDarkness.Add(new drawOrderString(key + ": " + debugMessages[key], debugMessagePos + new Vector2(21f, 20 * i + 1), Color.Black, 0.00000006f, "debug",1f));
                drawQueueIgnoreDarkness.Add(new drawOrderString(key + ": " + debugMessages[key], debugMessagePos + new Vector2(20f, 20 * i), fontColor, 0f, "debug",1f));
                i++;
            }
        }

        private void fpsCounter(GameTime gameTime)
        {
            // Subtracting one second keeps the remainder, so the counting window does not drift:
            // after 1.02 seconds the next count starts 0.02 in.
            elapsedTimeSpan += gameTime.ElapsedGameTime;
            if (elapsedTimeSpan > TimeSpan.FromSeconds(1))
            {
                elapsedTimeSpan -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
            
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            strb.Append("Kingsvein");
            strb.Append(" - ");
            strb.Append(frameRate);

            // The window title shows the frame rate only in debug mode.
            if (Globals.debugMode)
            {
                Window.Title = strb.ToString();
            }
        }
        /// <summary>
        /// A new ID takes the next slot; an existing ID keeps its number and has its texture
        /// swapped in place, so IDs already stored elsewhere stay valid.
        /// </summary>
        public static void addTexture(string ID, Texture2D tex)
        {
            if (!textures.ContainsKey(ID))
            {
                textures.Add(ID, tex);
                textures_IDs.Add(ID, texturesAdded);
                textures_IDs_reverse.Add(texturesAdded, ID);
                textures_array[texturesAdded] = tex;
                texturesAdded++;
            }
            else
            {
                textures[ID] = tex;
                textures_array[textures_IDs[ID]] = tex;
            }
        }
        /// <summary>
        /// Clears the slot and both lookups, and lowers texturesAdded by one when the removed ID
        /// was the last one added.
        /// </summary>
        public static void removeTexture(string ID)
        {
            // Example: with IDs up to 7 and texturesAdded 8, removing 6 leaves a null slot and the
            // counter at 8; removing 7 then lowers it to 7, and slot 6 stays empty.
            if (textures.ContainsKey(ID))
            {
                int key = Game1.textures_IDs[ID];
                textures.Remove(ID);
                textures_IDs.Remove(ID);
                textures_IDs_reverse.Remove(key);
                textures_array[key] = null;
                if (key == texturesAdded - 1) texturesAdded--;
            }
        }
        /// <summary>
        /// Loads a BMFont pair from Content/Fonts: the .png page and the .fnt description, parsed
        /// as XML by SpriteFontPlus, which gets the one texture for every page it asks for; the
        /// result replaces any font with the same ID.
        /// </summary>
        public static void loadFont(string fontID, string fontFilename)
        {
            Texture2D tex;
            string fontContent;

            using (var stream = TitleContainer.OpenStream(@"Content/Fonts/" + fontFilename + ".png"))
            {
                tex = Texture2D.FromStream(Game1.graphics.GraphicsDevice, stream);
            }

            using (var stream = TitleContainer.OpenStream(@"Content/Fonts/" + fontFilename + ".fnt"))
            using (var streamreader = new System.IO.StreamReader(stream))
            {
                fontContent = streamreader.ReadToEnd();
            }
            SpriteFontPlus.TextureWithOffset tWithO = new SpriteFontPlus.TextureWithOffset(tex);

            SpriteFont font = SpriteFontPlus.BMFontLoader.LoadXml(fontContent, name => tWithO);
            fonts[fontID] = font;
        }

        public void toggleFrameLimit()
        {
            // Fixed time step and vertical sync are flipped together and applied at once.
            this.IsFixedTimeStep = !this.IsFixedTimeStep;
            graphics.SynchronizeWithVerticalRetrace = this.IsFixedTimeStep;
            graphics.ApplyChanges();
            toggleFPSLimitASAP = false;
        }

        #region Screen Resolution
        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            // Fired for both client size and orientation changes.
            screenResolutionWasChanged(Window.ClientBounds);
        }

        /// <summary>
        /// Chooses screenScale from the window height unless a forced scale is set
        /// (forcedScreenScale of -1 means none), clamps the size, divides it by the scale to get
        /// the logical screen, then rebuilds the render targets, tells the UI and Krypton, widens
        /// the actor update range on wide monitors and writes the settings to config.ini.
        /// </summary>
        private void screenResolutionWasChanged(Rectangle newRect)
        {
            Globals.windowMaximized = isWindowMaximized();
            if (Globals.forcedScreenScale == -1f)
            {
                // Checked in this order: above the increase height gives 2, below the decrease
                // height 0.5, above the 50% height 1.5, else 1; the first match wins.
                if (newRect.Height > Globals.RESOLUTION_HEIGHT_TO_INCREASE_SCALE)
                {
                    Globals.screenScale = 2f;
                }
                else if (newRect.Height < Globals.RESOLUTION_HEIGHT_TO_DECREASE_SCALE)
                {
                    Globals.screenScale = 0.5f;
                }
                else if (newRect.Height > Globals.RESOLUTION_HEIGHT_TO_INCREASE_SCALE_BY_50PERCENT)
                {
                    Globals.screenScale = 1.5f;
                }
                else
                {
                    Globals.screenScale = 1f;
                }
            }
            else Globals.screenScale = Globals.forcedScreenScale;
            // Minimums apply before the scale division, and on Reach the size is also capped.
            if (newRect.Width < Globals.MIN_RESOLUTION_WIDTH) newRect.Width = Globals.MIN_RESOLUTION_WIDTH;
            if (newRect.Height < Globals.MIN_RESOLUTION_HEIGHT) newRect.Height = Globals.MIN_RESOLUTION_HEIGHT;
            if (!Globals.usingHiDefProfile) //if not using hidef, we can't use textures larger than 2048x2048 huh
            {
                if (newRect.Width > Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE) newRect.Width = Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE;
                if (newRect.Height > Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE) newRect.Height = Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE;
            }

            // Logical size is the window size over the scale: 1920 by 1080 at scale 2 gives 960 by
            // 540, and the int cast drops fractions, so 1366 at 1.5 gives 910.
            newRect.Width = (int)(newRect.Width / Globals.screenScale);
            newRect.Height = (int)(newRect.Height / Globals.screenScale);
            screenRectangle = new Rectangle(0, 0, newRect.Width, newRect.Height);
            // The setter has already refreshed scaledScreenRectangle, so the scaled targets below
            // get the new size.
            if (screenRectangle.Width > 0)
            {
                screenCenter = new Vector2(screenRectangle.Width / 2, screenRectangle.Height / 2);
                offscreenRectangle = new Rectangle(
                screenRectangle.X - offscreenExtraMargin,
                screenRectangle.Y - offscreenExtraMargin,
                screenRectangle.Width + offscreenExtraMargin * 2,
                screenRectangle.Height + offscreenExtraMargin * 2);
                // The camera gets the new off-screen rectangle; the targets after it are created
                // anew at the new sizes.
                camera.offscreenRectangle = offscreenRectangle;
                // Create our rendertarget
                renderTarget2D = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                renderTargetBG2D = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                renderTargetUI2D = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                shadowRenderTarget2D = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                reflectiveRenderTarget2D = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                renderTarget2DKryptonPaletteLights = new RenderTarget2D(GraphicsDevice, screenRectangle.Width, screenRectangle.Height);
                renderTarget2DTacticsPaletteLights = new RenderTarget2D(GraphicsDevice, scaledScreenRectangle.Width,scaledScreenRectangle.Height);
                renderTargetScreenWithoutUI = new RenderTarget2D(
                GraphicsDevice,
                scaledScreenRectangle.Width,
                scaledScreenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);
                renderTargetScreenWithoutUI2 = new RenderTarget2D(
                GraphicsDevice,
                scaledScreenRectangle.Width,
                scaledScreenRectangle.Height,
                false,
                GraphicsDevice.DisplayMode.Format,
                DepthFormat.Depth24);

                UIManager.I.Window_ClientSizeChanged();
                monitorRectangle = new Rectangle(0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);

                krypton.RenderTargets_Reset(screenRectangle);
                Globals.maxRangeActorUpdate = Globals.UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED;
                // On monitors wider than 3000 pixels the update range grows by the square of the
                // extra tiles across beyond 30: 3840 pixels at camera scale 3 and screenScale 2 is
                // 3840 / 96 = 40 tiles, 10 extra, so 100 is added.
                if (monitorRectangle.Width > 3000)
                {
                    int extraTilesAcross = ((int)((double)monitorRectangle.Width / (Game1.tileSize * camera.scale * Globals.screenScale))) - 30;
                    Globals.maxRangeActorUpdate = Globals.UPDATE_RANGE_IN_TILE_DISTANCE_SQUARED + (extraTilesAcross * extraTilesAcross);
                }

                //save screen settings
                DataManager.writeFile(Data.filepath_Ini + "config.ini", currentGameState.ToGameSettingsString());
            }


        }

        /// <summary>
        /// Changes the display resolution to the input, then schedules changeScreenResolution2 0.1 seconds later to apply the fullscreen settings.
        /// </summary>
        /// <param name="X">Display width</param>
        /// <param name="Y">Display height</param>
        private void changeScreenResolution(int X, int Y)
        {
            // Sizes under 100 are replaced separately, so (50, 700) becomes (800, 700).
            if (X < 100) X = 800;
            if (Y < 100) Y = 600;
            // A maximized window is maximized again first.
            if (Globals.windowMaximized) maximizeWindow();
            // When the fullscreen state must change, fullscreen is dropped and the border restored
            // before the new size; changeScreenResolution2 sets fullscreen again if wanted.
            if (isFullscreen != shouldBeFullscreen)//wants different fullscreen mode
            {
                SDL2.SDL.SDL_SetWindowFullscreen(gameWindow, 0); //removes all fullscreen options if applicable
                setBorderless(false);
            }
            graphics.PreferredBackBufferWidth = X;
            graphics.PreferredBackBufferHeight = Y;
            // isFullscreen takes the wanted state here, before changeScreenResolution2 applies it
            // 0.1 seconds later.
            isFullscreen = shouldBeFullscreen;

            // The timer is scheduled before ApplyChanges; Update checks for it by name and skips
            // new requests while it exists.
            UIManager.I.timer(.1f, new Task("changeScreenResolution2",0f));
            graphics.ApplyChanges();
            recenterWindow();
            // Recomputes the logical size from the window after the back buffer changed.
            screenResolutionWasChanged(Game1.myWindow.ClientBounds);
        }
        public static void changeScreenResolution2()
        {
            // Clearing the request stops Update from calling changeScreenResolution again for it.
            changeToDisplayWidth = 0;
            changeToDisplayHeight = 0;
            // Fullscreen uses useBorderlessFullscreen to pick its kind; a window that is not
            // fullscreen gets its border back.
            if (shouldBeFullscreen) setFullscreenOn(useBorderlessFullscreen);
            if (!isFullscreen) setBorderless(false);
        }

        public static void maximizeWindow()
        {
            SDL2.SDL.SDL_MaximizeWindow(gameWindow);
        }

        public static void unmaximizeWindow()
        {
            Globals.windowMaximized = false;
            SDL2.SDL.SDL_RestoreWindow(gameWindow);
        }

        public static bool isWindowMaximized()
        {
            //#define SDL_WINDOW_MAXIMIZED    0x00000080
            uint flags = SDL2.SDL.SDL_GetWindowFlags(gameWindow);
            uint focusMaximized = flags & 0x00000080;
            if (focusMaximized != 0)
            {
                return true;
            }
            return false;
        }
        public static bool isBorderlessWindowed()
        {
            //#define SDL_WINDOW_BORDERLESS    0x00000010
            uint flags = SDL2.SDL.SDL_GetWindowFlags(gameWindow);
            uint focusBorderless = flags & 0x00000010;
            if (focusBorderless !=0)
            {
                return true;
            }
            return false;
        }

        public static void setBorderless(bool wantsBorderless)
        {
            if (wantsBorderless) SDL2.SDL.SDL_SetWindowBordered(gameWindow, SDL2.SDL.SDL_bool.SDL_FALSE);
            else SDL2.SDL.SDL_SetWindowBordered(gameWindow, SDL2.SDL.SDL_bool.SDL_TRUE);
        }

        /// <summary>
        /// Leaves fullscreen both through the graphics manager, if it reports fullscreen, and
        /// through SDL, then restores the border; shouldBeFullscreen is left as it is.
        /// </summary>
        public static void setNonFullscreen()
        {
            isFullscreen = false;
            if (graphics.IsFullScreen)
            {
                graphics.ToggleFullScreen();
                graphics.ApplyChanges();
            }
            SDL2.SDL.SDL_SetWindowFullscreen(gameWindow, 0); //removes all fullscreen options if applicable
            setBorderless(false);
        }

        /// <summary>
        /// Clears maximization first, then sets the border and passes SDL one fullscreen flag value
        /// for borderless and another for exclusive.
        /// </summary>
        public static void setFullscreenOn(bool borderless)
        {
            shouldBeFullscreen = true;
            unmaximizeWindow();
            isFullscreen = true;
            setBorderless(borderless);
            if (borderless) SDL2.SDL.SDL_SetWindowFullscreen(gameWindow, 0x00001001);
            else SDL2.SDL.SDL_SetWindowFullscreen(gameWindow, 0x00000001);
        }

        public static void maximizeWindowSet(bool maximize)
        {
            if (maximize) maximizeWindow();
            else unmaximizeWindow();
        }

        public static void recenterWindow()
        {
            // Centres on the primary monitor: an 800 by 600 window on 1920 by 1080 goes to (560,
            // 240).
            Vector2 windowSize = getWindowSize();
            int pos_X = (int)((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Width / 2) - windowSize.X / 2f);
            int pos_Y = (int)((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Height / 2) - windowSize.Y / 2f);
            SDL2.SDL.SDL_SetWindowPosition(gameWindow, pos_X, pos_Y);
        }

        public static Vector2 getWindowSize()
        {
            int _w = 0;
            int _h = 0;
            SDL2.SDL.SDL_GetWindowSize(gameWindow, out _w, out _h);
            return new Vector2(_w, _h);
        }
        /// <summary>
        /// Starts a hidden shell that waits about a second and then launches this executable again,
        /// and exits this process at once with code 0; on Windows the wait comes from a two-echo
        /// ping to the local machine.
        /// </summary>
        public static void restartGame()
        {
            System.Diagnostics.ProcessStartInfo Info = new System.Diagnostics.ProcessStartInfo();
            Info.Arguments = "/C ping 127.0.0.1 -n 2 && \"" + Application.ExecutablePath + "\"";
            Info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            Info.CreateNoWindow = true;
            Info.FileName = "cmd.exe";
            // Where there is no cmd (Linux), the shell waits the same second.
            if (!OperatingSystem.IsWindows()) { Info.FileName = "/bin/sh"; Info.Arguments = "-c \"sleep 1 && exec '" + Application.ExecutablePath + "'\""; }
            System.Diagnostics.Process.Start(Info);
            Environment.Exit(0);
        }
        #endregion

        #region Window events
        /// <summary>
        /// Asks for confirmation unless Alt is held or the game is already quitting, with No as the
        /// default button; on Yes it ends the Windows Forms message loop if one runs, else exits
        /// the process with code 1.
        /// </summary>
        static void f_FormClosing()
        {
            if (ControlsManager.I.commandHeld["Alt"] <= 0f)
                if (currentGameMode != GameMode.Quitting)
                    if (MessageBox.Show("Are you sure you want to quit? Any unsaved progress will be lost!", "Are you sure?", MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (Application.MessageLoop) Application.Exit();
                        else Environment.Exit(1);
                    }
        }
        /// <summary>
        /// SDL event filter: returning 0 drops the event and 1 keeps it. A quit request without Alt
        /// held shows the confirmation and is dropped, so it never reaches the game's own event
        /// handling; with Alt held it passes through, as does every other event.
        /// </summary>
        private static unsafe int DoSDLEventCrap(IntPtr func, IntPtr evtPtr)
        {
            SDL2.SDL.SDL_Event* evt = (SDL2.SDL.SDL_Event*)evtPtr;
            switch (evt->type)
            {
                case SDL2.SDL.SDL_EventType.SDL_QUIT:
                    if (ControlsManager.I.commandHeld["Alt"] <= 0f)
                    {
                        f_FormClosing();
                        return 0;
                    }
                    return 1;
            }

            return 1;
        }
        #endregion
    }
}
