/*
 * Declares, with their starting values, the fields that InputManager's methods share from one
 * frame to the next, grouped by what they serve. setupUI fills most window, grid and group fields
 * once, in a fixed order; until it runs they are null. That is why the hideQuickslots and
 * hideCharstats setters check a window for null before hiding anything. Methods such as
 * showFacingArrows read and rewrite these fields on every call, so a value set here only lasts
 * until the next such call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    /// <summary>
    /// The state InputManager keeps between frames: its mode, the windows and grids built by the
    /// setup_ methods, the held items and cursors, and the timers and selections of each mode.
    /// </summary>
    public sealed partial class InputManager
    {
        /// <summary>
        /// The interface mode. none is the state before the first changeMode call.
        /// </summary>
        public enum gameMode
        {
            none,
            start,
            mainMenu,
            menu,
            chargen,
            travel,
            combat,
            action,
            dialog,
            build,
            overseer,
            console,
            book
        }

        /// <summary>
        /// What heldValue holds while something other than items or an actor is dragged.
        /// </summary>
        public enum heldType
        {
            none,
            actorClass
        }

        #region mode

        public gameMode currentMode = gameMode.none;
        public gameMode previousMode = gameMode.none;
        /// <summary>
        /// True while a zone or save is being loaded through Game1's loading fade.
        /// </summary>
        public bool loading = false;
        public bool examineMode = false;
        bool returnToExamineModeAfterClosingJournal = false;
        public Vector2 drawExamineGlassAt = Vector2.Zero;
        public bool escPressAlreadyHandled = false;
        bool interaction_paused = false;
        public float delay_preventInteraction = 0f;
        public float delay_preventWalking = 0f;
        public float endTurnPreventRepeat_timer = 0f;
        public float endTurnPreventRepeat_time = 0.5f;
        float refreshTimer = 0f;
        float slowRefreshTimer = 0f;
        bool debug_showMousePos = false;
        public bool saveMenuShortcutUsed = false;
        bool anyOptionChanged = false;
        Vector2 previousResolution = Vector2.Zero;
        bool previousMaximize = false;
        bool previousFullscreen = false;

        #endregion

        #region windows and grids

        /// <summary>
        /// The first window setupUI registers, so it starts behind every window added after it.
        /// </summary>
        Window mainMenu;
        Vector2 mainMenuPos;
        /// <summary>
        /// setupUI builds the Esc menu, save menu and options window in that order, right after
        /// mainMenu. helpGemWindow is built just after quickslotWindow because it sits on the
        /// quickslots, and hideQuickslots hides the two together.
        /// </summary>
        Window escMenuWindow, escMenuBGWindow, optionsWindow, saveMenuWindow, helpGemWindow;
        UIGroup options_settings, options_keybinds;
        UIGrid keybindsGrid, saveSelectGrid;
        List<KeyValuePair<string, string>> saveIDsAndDates = new List<KeyValuePair<string, string>>();
        public string loadingSavePreview_temp = "";

        /// <summary>
        /// Built by setup_journal, which setupUI runs right after the minimap.
        /// </summary>
        public Window journalWindow;
        public UIPart journalAlert;
        public List<string> newUnreadJournalEntries = new List<string>();
        int currentJournalEntryNum = 0;
        int numLinesPerLabelPage = 20;

        /// <summary>
        /// setupUI first builds this for the player actor ID of the current game state, so a game
        /// state must exist before setupUI is called.
        /// </summary>
        public Window classWindow;
        public UIGrid classAbilityGrid, classStatsGrid, classSupportGrid;
        public string classWindow_actorID = "";
        public string classWindow_class = "";
        public bool selectingNewClass = false, selectingNewSecondary = false, selectingNewClass3 = false, selectingNewClass4 = false;

        /// <summary>
        /// Built before the help gem and the combat commands, which are placed on it.
        /// </summary>
        Window quickslotWindow;
        UIGrid quickslotGrid, abilities;
        public UIGroup inventory;
        bool showQuickslotKeys = false;
        bool _hideQuickslots = false;
        bool _hideCharstats = false;
        /// <summary>
        /// Hides the quickslots and the help gem that sits on them. Setting it back to false only
        /// lifts the block; the mode refreshes show the windows again.
        /// </summary>
        public bool hideQuickslots
        {
            get { return _hideQuickslots; }
            set
            {
                // The value is stored even before setupUI has run. Windows are touched only when
                // hiding, and only once quickslotWindow exists; by then setupUI has also built
                // helpGemWindow, which comes right after it.
                _hideQuickslots = value;
                if (value && quickslotWindow != null)
                {
                    quickslotWindow.visible = false;
                    helpGemWindow.visible = false;
                }
            }
        }
        /// <summary>
        /// Hides the char stats window and the party bar under it; like hideQuickslots, false only
        /// lifts the block.
        /// </summary>
        public bool hideCharstats
        {
            get { return _hideCharstats; }
            set
            {
                // As with hideQuickslots, the value is kept even if the windows are not built yet;
                // the null check on charStatsWindow skips the hiding until setupUI has created it.
                _hideCharstats = value;
                if (value && charStatsWindow != null)
                {
                    charStatsWindow.visible = false;
                    party_charSelectWindow.visible = false;
                }
            }
        }
        /// <summary>
        /// Debug switches that hide the quickslots, char stats and combat windows whatever else
        /// asks for them.
        /// </summary>
        public bool ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL = false;
        public bool HIDECOMBATUIALLATIME = false;

        /// <summary>
        /// setupUI builds travelCommandsWindow and then travelInfoWindow, right after
        /// combatCommandsWindow.
        /// </summary>
        Window travelInfoWindow, travelCommandsWindow;
        /// <summary>
        /// Sits on the quickslots, so setupUI builds it after them.
        /// </summary>
        public Window combatCommandsWindow;
        Button combatCommands_moveButton, combatCommands_endButton;
        public Window combatAndVictoryWindow;
        /// <summary>
        /// showFacingArrows centres this window on the current actor and places its buttons a1 to
        /// a8 on a ring of radius 30, each at the angle in its IDnum. An arrow with IDnum 0 goes 30
        /// pixels right of centre; one with 90 goes 30 pixels below, because screen y grows
        /// downward. Only the arrow within 1 degree of the actor's snapped facing is drawn white;
        /// the others are grey at 0.2 alpha. With no current actor, the window is hidden instead.
        /// </summary>
        public Window facingArrowWindow;
        public bool manualToggle_showFacingArrows = false;

        public Window turnOrderWindow;
        /// <summary>
        /// Three grids, each with its own X position in the fields below.
        /// </summary>
        public UIGrid turnOrder_selectGrid, turnOrder_timeGrid, turnOrder_bgGrid;
        // The portraits rest 280 into the bar, which itself starts 278 off the left edge, so the
        // first portrait sits at the screen edge; the backgrounds are one wider than a portrait.
        public float turnOrder_select_Xpos = 280f;
        public float turnOrder_time_Xpos = 280f;
        public float turnOrder_bg_Xpos = 279f;
        float turnOrder_moveSpeed = 5f;

        public Window dialogWindowPC;
        Window dialogWindowNPC;
        public List<UIDynamicText> dialogOptionButtons = new List<UIDynamicText>();
        Vector2 gpIndicatorPCDialogOrigPos;
        public UIPart gpIndicator;
        public Vector2 gpIndicatorOrigPos;

        /// <summary>
        /// Registered last by setupUI, so it starts in front of all other windows. Its parts are
        /// found by name in uiPartsDict: confirmText, confirmYes, confirmNo, confirmSlider, the
        /// four slider arrows (sliderPrev, sliderNext, sliderPrevMax, sliderNextMax) and
        /// confirmInput. Only confirmText and confirmYes start visible.
        /// </summary>
        public Window confirmWindow;
        bool canCloseConfirmWindow = true;
        bool confirmWindow_clearWithTurnStart = true;
        bool confirmWindow_keyShortcutEnabled = true;
        bool confirmWindow_anykeyShortcutEnabled = false;
        string nameToUseOnConfirmation = "";
        string actionToUseOnConfirmation = "";
        int IDToUseOnConfirmation = -1;
        string valueToUseOnConfirmation = "";
        string actionToUseOnConfirmationWindowClosed = "";

        /// <summary>
        /// Sized to the whole screen at setup with a fully transparent background. Its single text
        /// part, named "text", is drawn in white. It is non-interactive and does not come to the
        /// front when clicked.
        /// </summary>
        Window textOverlay;
        bool textOverlayTextIsCenteredX = true, textOverlayTextIsCenteredY = true;
        float textOverlayPosOffsetX = 0f, textOverlayPosOffsetY = 0f;
        bool hideTextOverlayWhenResizing = false;
        /// <summary>
        /// A screen-wide black band 40 pixels high. It is non-interactive and hidden from the
        /// start.
        /// </summary>
        Window blackBar;

        /// <summary>
        /// Built by setup_fleetWindow, one of the last windows before the dialog windows.
        /// </summary>
        public Window fleetWindow;
        UIGrid fleetGrid;
        string fleetWindow_fleetActorID = "";
        /// <summary>
        /// Built by setup_modsWindow, right after the options window.
        /// </summary>
        Window modsWindow;
        UIGrid modsGrid;
        Window sideStash;
        bool stash_autoMode = false, inventory_autoMode = false, pinAutoInventoryOpen = false;
        public bool stash_listModeLast = false, cargo_listModeLast = false;
        public Vector2 openStashCargoPos = Vector2.Zero, openPlayerInventoryPos = Vector2.Zero, openCrewInventoryPos = Vector2.Zero;
        /// <summary>
        /// setup_smallTabWindows fills this list, so it holds more than one window rather than a
        /// single field.
        /// </summary>
        List<Window> smallTabWindows = new List<Window>();
        bool viewingTabWindowOfSpecificActor = false;

        /// <summary>
        /// setup_minimapWindow runs only after setupUI has made sure the current zone has
        /// fog-of-war data. If createTex2DFromFogOfWar returns null, a blank fog the size of the
        /// zone is created first.
        /// </summary>
        public Window minimapWindow;
        public UIGroup minimapContainer, minimapContainer2;
        public UIPart minimap, minimap2, minimap_fog, minimap_fog2;
        float minimap_scale_local = 2f;
        float minimap_scale_overworld = 1f;
        bool displayMapContainer2Override = false;
        bool wasMinimapOpenBeforeModeChange = false;
        public bool newFogOfWarDiscovered = false;

        /// <summary>
        /// setup_charStatsWindow runs twice, writing a window and its two content groups through
        /// ref each time. The second call passes true and fills the target fields. Each stats
        /// window therefore owns a plain content group and a _boat one.
        /// </summary>
        Window charStatsWindow, targetStatsWindow;
        UIGroup charStatsContent, charStatsContent_boat, targetStatsContent, targetStatsContent_boat;
        public string targetStatsWindow_actor = "";
        bool lastClickWasActor_targetStats = false;
        bool highlightAltActor_targetStats = false;
        string previousActorClicked = "";
        /// <summary>
        /// hideCharstats hides this window together with charStatsWindow.
        /// </summary>
        Window party_charSelectWindow;
        UIGrid charSelectGrid;
        Window charManageWindow;

        Window charGenBGWindow;
        Window charEdit1, charEdit2, charEdit3, charEdit4;
        /// <summary>
        /// setup_charEditWindow fills this field through ref, just before chargen is set up.
        /// </summary>
        public Window charEditWindow;

        Window actEvaluateWindow, actEvaluateTooltipWindow, actConfirmCancelWindow, actionNameWindow;
        UIPart actionNameUIPart;
        public List<ContainerUI> containerUIs = new List<ContainerUI>();

        #endregion

        #region button cursor

        public bool buttonCursorMode = false;
        public bool buttonCursor_itemMode = false;
        public UIPart buttonCursor_button;
        UIPart buttonCursor_button_prev, buttonCursor_button_onUsePressed, buttonCursor_button_lastRestrictedWindow;
        public Window buttonCursor_restrictToWindow;
        Window buttonCursor_restrictToWindow_prev;
        /// <summary>
        /// Screen position of the button cursor; -1,-1 while it points nowhere.
        /// </summary>
        public Vector2 buttonCursorAt = -Vector2.One;
        public TileCoord buttonCursorAt_itemMode;
        public bool buttonCursor_disableUntilNextUseRelease = false;
        bool buttonCursor_ignoreNextUseRelease = false;
        bool drawButtonCursor = false, drawButtonCursor_prevFrame = false;
        bool dialogUseItemModeButtonCursor = false;
        bool windowInteracted = false;

        #endregion

        #region held things and item handling

        /// <summary>
        /// The items on the cursor, one slot per hand.
        /// </summary>
        public Container heldItems = new Container("heldItems", 2);
        public Actor heldActor;
        public string heldTexture = "";
        string heldValue = "";
        public heldType heldValueType = heldType.none;
        float timeHoldingItem = 0f;
        float timeSinceDroppedItem = 0f;
        public float halveHighlightColorTimer = 0f;
        public Item highlightItem;
        Item highlightItem_previous;
        Item itemToAssignSpecialTC;
        TileCoord previousItemLocation = new TileCoord(9999, 9999);
        Container previousContainer;
        public bool currentActionIsItemManipulation = false;
        bool currentActionIsClassPassivesManipulation = false;
        bool invViewButtonUsedToMoveItem = false;

        // Timings in seconds of the mouse, use and inventory view buttons.
        float maxTimeToCountSingleClickAsUse = 0.25f;
        float minTimeHoldingItemBeforeCanDrop = 0.1f;
        float treatAsDragItemTime = 0.2f;
        float treatAsDragItemTime_ZX = 0.3f;
        float timeAfterReleasingInvViewButtonThatItemsCanStillBeSent = 0.15f;
        float timeAfterReleasingInvViewButtonToOpenStashCargoCrew = 0.2f;
        float maxTimeInvViewButtonCanOpenStashCargoCrew = 0.7f;
        float controlRepeatTimePerAction = 0.15f;

        // Grab ranges in tiles and carry weights.
        int travel_maxItemGrabRange = 8;
        float build_maxItemGrabRange = 999f;
        public float build_maxItemCarryWeight = 99999f;
        float other_maxItemCarryWeight = 50f;

        // Shop dialog: what is being bought or sold, and from where.
        Container buyItem_containerToRemoveFrom, sellItem_containerToRemoveFrom;
        Item buyItem_ground_ItemToRemove;
        TileCoord buyItem_ground_TileToRemoveFrom;
        string buySell_actorInventoryID = "";
        int buySellItem_quantity = 1;

        #endregion

        #region actions and combat

        public string actionToCast = "";
        public Item itemToUse;
        public int itemSlotToUse = -1;
        public string actionMode_action = "";
        float actionMode_facingRot = 0f;
        HashSet<TileCoord> actionMode_tcOverride = new HashSet<TileCoord>();
        Vector2 initiatedActionModeAt = Vector2.Zero;
        public List<TileCoord> selectedTargets = new List<TileCoord>();
        public int targetsToSelect = 1;
        public bool selectingActionTile = false;
        public bool selectingMoveTile = false;
        /// <summary>
        /// getTileDistanceOfPath measures a TileCoord path from its last entry back to index 0,
        /// adding the start's distance to the last entry first. For start S and path [C, B, A] it
        /// returns S to A plus A to B plus B to C. A null or empty path gives 0, and a null start
        /// adds nothing.
        /// </summary>
        List<TileCoord> selectedPath = new List<TileCoord>();
        float selectedPath_moveConsumed = 0f;
        public float tilesMovedThisTurn = 0f;
        public bool combat_justMoved = false;
        public float facingRotAfterMoving = 0f;
        TileCoord lastTargetTC;
        List<string> actionIconsToDraw = new List<string>();
        List<TileCoord> actionIconsToDraw_tc = new List<TileCoord>();
        List<TileCoord> movementToLightBlueHighlight = new List<TileCoord>();
        bool clearMovementToLightBlueHighlight = true;
        bool speedUpEnemyTurnToggle = false;
        Dictionary<string, string> overrideItemTypes_drawSprite_toRemove = new Dictionary<string, string>();
        public string highlightActorID = "";

        #endregion

        #region player movement

        public bool playerCanAct = true;
        public TileCoord tcMouse;
        public Vector2 lastPlayerMovementInput = Vector2.Zero;
        Vector2 playerActorMoveInputsBuffer = Vector2.Zero;
        List<TileCoord> playerActorPathWalked = new List<TileCoord>();
        List<TileCoord> playerAutopilot = new List<TileCoord>();
        bool playerActor_autoMoveMode = false;
        bool playerActor_storedBoost = false;
        float playerTimeMoving = 0f;
        float playerTimeMovingAgainstWall = 0f;
        float timeSincePlayerMovementInput = 0f;
        float playerActor_walkSpeed = 6f;
        float playerActor_runSpeed = 20f;
        TileCoord playerPreviousPosition;
        Dictionary<string, TileCoord> partyPositionsBeforeMounting = new Dictionary<string, TileCoord>();
        bool usingMouseToMove = false;
        public bool checkedFor_additionalCameraRangePassive = false;
        public bool using_additionalCameraRangePassive = false;

        #endregion

        #region dialog

        public string currentDialogNode = "";
        public int currentDialogLine = 0;
        string previousDialogNode = "";
        public string currentActorTalkingTo = "";
        public string playerTalker = "";
        public string overriddenDialogNode = "";
        public string overriddenDialogSpeaker = "";
        public bool nextDialogNode_hideWindow = false;
        public float talkerPreviousFacingRot = 0f;

        #endregion

        #region console

        string consoleString = "";
        int consoleStringIndex = 0;
        string consoleString_preAutocomplete = null;
        List<string> consoleCommandsExecuted = new List<string>();
        int consoleCommandIndex = -1;
        int tabThroughConsoleListNum = 0;

        #endregion

        #region build mode

        /// <summary>
        /// The editing tool of the last build click: "", "stamp", "eyedropper", "fill", "grab" or
        /// "deleteActor".
        /// </summary>
        public string lastClickMode = "";
        /// <summary>
        /// setupUI builds this after the terrain and item select windows, and before the procedural
        /// editors.
        /// </summary>
        Window buildTriggerWindow;
        UIGrid buildTriggerEffectGrid, buildTriggerTaskGrid;
        Trigger currentTrigger;
        TriggerTask triggerTaskCopied;
        int indexOfTriggerAreaBeingAssigned = -1;
        /// <summary>
        /// The first of the build-mode windows that setupUI creates.
        /// </summary>
        public Window buildTerrain_selectWindow;
        public UIGrid buildTerrain_selectGrid;
        string buildModeID_lm = "c_dirt1", buildModeID_rm = "c_dirt1";
        public int build_brushSize = 0;
        int buildMode_height = 0;
        int buildItem_quantitySelectWindow_maxQuantity = 1;
        public string build_specialZone_setPieceID = "";
        public bool carryingGrabSpecialZone = false;
        TileCoord tc_grabDrag;
        // Camera speeds of build mode, plain and with Shift.
        public float build_CamSpeed_slow = 24f;
        public float build_CamSpeed_fast = 60f;
        List<TileCoord> recentlyChangedTiles = new List<TileCoord>();
        List<string> recentlyChangedTileIDs = new List<string>();
        List<int> recentlyChangedTileHeights = new List<int>();

        #endregion
    }
}
