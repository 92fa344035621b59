/*
 * Switches the game between modes and sets up the shared UI windows for each one. changeMode is
 * the hub. It first resets button-cursor and text-input state, then returns early if the mode is
 * unchanged. Otherwise it clears shared windows and per-mode state, runs the exit branch for the
 * old currentMode, records previousMode, and runs the entry branch for the new mode. setActionMode
 * captures the player's position, facing and an optional tile set, calls changeMode, and only
 * afterwards stores the action. askForConfirmation lays out confirmWindow and stores the values
 * for the player's answer, assignOverlayText shows, slides or hides the full-screen textOverlay,
 * and reassign_charStatsWindow points charStatsWindow at one actor using either the regular or the
 * boat layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// The exit and entry branches read and write the same windows, so their order matters. The
        /// exit switch is keyed on the old currentMode and runs before currentMode is overwritten.
        /// The entry switch is keyed on g and runs after. For example, going from combat to menu:
        /// the combat exit hides turnOrderWindow and clears actorReactionsThisTurn, then the menu
        /// entry opens the Esc menu, saves the minimap state and sets Game1.paused.
        /// </summary>
        public void changeMode(gameMode g)
        {
            // These cursor and text-input resets run before the early return. Calling changeMode
            // with the mode already active still clears the button cursor flags and the window
            // restriction, and changes nothing else.
            ControlsManager.I.textInputMode = false;
            buttonCursorMode = false;
            buttonCursor_itemMode = false;
            pointButtonCursorAt();
            buttonCursor_restrictToWindow = null;

            // Early return: the autopilot clearing, window hiding and both switches below run only
            // on an actual change of mode.
            if (currentMode == g) return;

            // Queued autopilot steps and open container UIs belong to the old mode, so they are
            // dropped before any window is reconfigured for the new one.
            playerAutopilot.Clear();
            clearAllContainerUIs(false);

            //reset info
            I.hideQuickslots = Game1.currentGameState.hiddenUI;
            // Both hide flags start from the saved game state's hiddenUI on every switch. Build
            // entry later clears hiddenUI along with _hideQuickslots and _hideCharstats, while
            // chargen entry sets hideQuickslots and hideCharstats to true.
            I.hideCharstats = Game1.currentGameState.hiddenUI;
            refreshTimer = 0;
            // The windows hidden here are hidden on every real mode change. Each entry branch
            // re-shows only what its mode needs: combat shows combatCommandsWindow only on a
            // controllable actor's turn, and no entry below re-shows journalWindow, fleetWindow or
            // saveMenuWindow.
            targetStatsWindow.visible = false;
            combatCommandsWindow.visible = false;
            travelCommandsWindow.visible = false;
            fleetWindow.visible = false;
            saveMenuWindow.visible = false;
            helpGemWindow.visible = false;
            journalWindow.visible = false;
            // Examine mode, and the flag that would return to it after the journal closes, are
            // cleared together because journalWindow was just hidden above.
            examineMode = false;
            returnToExamineModeAfterClosingJournal = false;

            refreshTravelInfoWindow();

            Camera.clearFXQueue("exclaim_red"); //since the player is exiting a mode

            //if the zone's in overseering mode, all other modes lead to overseer mode, unless you're in certain modes
            if(ZoneManager.I.z.overseerMode)
                if (g == gameMode.travel)
                    g = gameMode.overseer;

            // hideQuickslots was just reloaded from hiddenUI, so with hidden UI the quickslot
            // window goes away before the exit branch runs. An entry branch can still show it
            // again, as combat does on a controllable actor's turn.
            if (hideQuickslots)
                quickslotWindow.visible = false;

            // Zeroing the last movement input keeps no stored direction from the old mode.
            lastPlayerMovementInput = Vector2.Zero;
            clearPreparedAction(true, true, false);
			closeAutoInventories(true);

            //exit old mode
            switch (currentMode)
            {
                // Leaving build mode puts camera rendering back to normal. Wires and buried items
                // are turned off, fog of war returns to the zone's own showFogOfWar setting, and
                // line of sight is required again. These are the opposite of the values build
                // entry assigns. All build editor windows are hidden, so none stay open over
                // gameplay.
                case gameMode.build:
                    buildTerrain_selectWindow.visible = false;
                    buildItem_selectWindow.visible = false;
                    buildTriggerWindow.visible = false;
                    zoneEditor.visible = false;
                    actorEditor.visible = false;
                    terrainTypeEditor.visible = false;
                    eReactionEditor.visible = false;
                    paletteEditor.visible = false;
                    Game1.camera.drawWires = false;
                    Game1.camera.drawBuriedItems = false;
                    Game1.camera.drawFogOfWar = ZoneManager.I.z.showFogOfWar;
                    Game1.camera.requireLoS = true;
                    assignTriggerToWindow(null);
                    
                    // Build entry sets Game1.paused, but this zone-level pause flag is cleared
                    // here on build exit, so actors and actions run again after leaving build
                    // mode.
                    ZoneManager.I.actorsAndActions_paused = false;
                    blackBar.visible = false;
                    classWindow.visible = false;
                    Game1.debug_clearDrawString("clearAll");
                    break;
                // The character stats window is detached from any actor by passing an empty ID.
                // Every inventory part is pointed back at playerActorID, so panels that were
                // showing another actor revert to the player.
                case gameMode.travel:
                    reassign_charStatsWindow("");
                    foreach (UIActorContent u in inventory.uiParts)
                        u.value = Game1.currentGameState.playerActorID; //reset back to the player actor, for instance when we switch from build mode back to travel mode
                    break;
                case gameMode.overseer:
                    // With an empty party, playerActorID is left unchanged. Overseer entry set it
                    // to an empty string, so it would stay empty. Otherwise the first party actor
                    // becomes the player actor. The map, stash and look buttons that overseer
                    // entry disabled are enabled again here.
                    if (Game1.currentGameState.partyActors.Count > 0)
                        Game1.currentGameState.playerActorID = Game1.currentGameState.partyActors[0].ID; //in case the player was busy dragging the player-controlled char around
                    travelCommandsWindow.uiPartsDict["mapBtn"].visible = true;
                    travelCommandsWindow.uiPartsDict["openStashBtn"].visible = true;
                    ((Button)travelCommandsWindow.uiPartsDict["mapBtn"]).disabled = false; //in case they were busy walking along the road
                    ((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).disabled = false;
                    ((Button)travelCommandsWindow.uiPartsDict["lookBtn"]).disabled = false;
                    break;
                // Only a switch into action mode keeps the combat title window up. For any other
                // target it is hidden, but only when its COMBAT part is showing. The window
                // borders, dayIcon interactivity and the turn order window go back to their
                // non-combat state, and the per-turn records (path walked, actor reactions) are
                // emptied.
                case gameMode.combat:
                    if (g != gameMode.action)
                        if (combatAndVictoryWindow.uiPartsDict["COMBAT"].visible)
                            combatAndVictoryWindow.visible = false; //certain modes can be painted over the combat title, but most can't
                    quickslotWindow.uiPartsDict["invZXFade"].visible = false;
                    quickslotWindow.borderSetTexture = "ui_playerBorder";
                    inventory.borderSetTexture = "ui_itemQslotBorder";
                    travelInfoWindow.uiPartsDict["dayIcon"].interactive = true;
                    combatCommandsWindow.visible = false;
                    turnOrderWindow.visible = false;
                    clearPreparedAction(true, true, false); //don't reset the prepared action here as this will happen AFTER ending a turn
                    playerActorPathWalked.Clear();
                    ZoneManager.I.actorReactionsThisTurn.Clear();
                    break;
                // Both menu exits close the Esc menu and mainMenu, then rebuild the keybinding
                // text shown in the UI.
                case gameMode.mainMenu:
                    setEscMenuVisibility(false, false);
                    mainMenu.visible = false;
                    refreshUIKeybindingInfo();
                    break;
                case gameMode.menu:
                    setEscMenuVisibility(false, false);
                    mainMenu.visible = false;
                    optionsWindow.visible = false;
                    refreshUIKeybindingInfo();
                    break;
                // Trade state is reset: tradeMode goes off and buyPriceMult goes back to 1, so
                // prices from a trade dialog do not persist. The node and line trackers are
                // emptied so the next dialog starts from nothing. The AI is unpaused only while
                // combat is active.
                case gameMode.dialog:
                    combatAndVictoryWindow.visible = false; //certain modes can be painted over the combat title, but most can't
                    Globals.tradeMode = false;
                    Globals.buyPriceMult = 1;
                    dialogWindowNPC.visible = false;
                    dialogWindowPC.visible = false;
                    // Setting Y to the screen height places dialogWindowPC at the bottom edge of
                    // the screen area.
                    dialogWindowPC.position.Y = Game1.screenRectangle.Height;
                    currentDialogLine = 0;
                    previousDialogNode = "";
                    currentDialogNode = "";
                    ((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).revealAll(); //reset it in case you close it out before it's fully revealed (for sliders)
                    if(ZoneManager.I.combatMode)
                        AIManager.I.paused = false;
                    break;
                // Leaving action mode changes no windows here. The actionMode_ fields keep their
                // values until the next setActionMode call overwrites them.
                case gameMode.action:
                    break;
                case gameMode.console:
                    ControlsManager.I.textInputMode = false;
                    Game1.debug_clearDrawString("clearAll");
                    break;
            }
            // previousMode is recorded between the exit and entry branches, so code run during
            // entry already sees currentMode equal to g.
            previousMode = currentMode;
            currentMode = g;

            //move into new mode
            switch (g)
            {
                // Build entry shows the terrain and item pickers and hides the gameplay HUD
                // windows. It turns on camera debug rendering (wires, buried items) and removes
                // the fog-of-war and line-of-sight limits. It clears hiddenUI and both hide
                // fields, and sets Game1.paused.
                case gameMode.build:
                    buildTerrain_selectWindow.visible = true;
                    buildItem_selectWindow.visible = true;
                    setEscMenuVisibility(false, false); //and maybe the gem window too but idunno
                    quickslotWindow.visible = false;
                    charStatsWindow.visible = false;
                    targetStatsWindow.visible = false;
                    travelInfoWindow.visible = false;
                    party_charSelectWindow.visible = false;
                    Game1.camera.drawWires = true;
                    Game1.camera.drawBuriedItems = true;
                    Game1.camera.drawFogOfWar = false;
                    Game1.camera.requireLoS = false;
                    // With all default arguments (empty text, alpha 0, no tween),
                    // assignOverlayText takes its else branch and simply hides textOverlay.
                    assignOverlayText();
                    blackBar.visible = false;
                    Game1.currentGameState.hiddenUI = false;
                    _hideQuickslots = false;
                    _hideCharstats = false;
                    buildTerrain_selectWindow.uiPartsDict["zoneNameInput"].text = ZoneManager.I.z.ID; //if you just loaded or created a new zone
                    ((UITextInput)buildTerrain_selectWindow.uiPartsDict["zoneNameInput"]).prevText = ZoneManager.I.z.ID;
                    Camera.clearFXQueue("fx_darkenedTileFade");
                    Camera.clearFXQueue("fx_darkTile_fade");
                    Game1.camera.trackActor(""); //in case the player's previously moved the camera off the player
                    Game1.paused = true;
                    classWindow.visible = false;
                    break;
                // The minimap reopens only if three things hold: it is currently hidden, the zone
                // is not in boarding mode, and wasMinimapOpenBeforeModeChange is true. That flag
                // is recorded by the menu, combat and dialog entries.
                case gameMode.travel:
                    if (!minimapWindow.visible)
                        if (!ZoneManager.I.boardingMode)
                            minimapWindow.visible = wasMinimapOpenBeforeModeChange;
                    turnOrderWindow.visible = false;
                    refreshTravelMode();
                    Game1.paused = false;
                    // The camera follows the player actor again. Build entry had called trackActor
                    // with an empty string.
                    Game1.camera.trackActor(Game1.currentGameState.playerActorID);
                    break;
                // In overseer mode no single actor is controlled. playerActorID is emptied, and
                // the camera is centred on the zone's middle tile using integer halves, so a 51 by
                // 40 zone gives tile 25, 20. The map, stash and look buttons stay visible but are
                // disabled.
                case gameMode.overseer:
                    charStatsWindow.visible = false;
                    quickslotWindow.visible = false;
                    closeMinimap();                    
                    travelCommandsWindow.uiPartsDict["mapBtn"].visible = true;
                    travelCommandsWindow.uiPartsDict["openStashBtn"].visible = true;
                    travelCommandsWindow.uiPartsDict["menuBtn"].visible = true;
                    ((Button)travelCommandsWindow.uiPartsDict["mapBtn"]).disabled = true; //in case they were busy walking along the road
                    ((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).disabled = true;
                    ((Button)travelCommandsWindow.uiPartsDict["lookBtn"]).disabled = true;

                    Game1.paused = false;
                    hide_targetStatsWindow(true);
                    refresh_party_charSelectWindow();
                    party_charSelectWindow.visible = false;
                    Game1.currentGameState.playerActorID = "";
                    Game1.camera.pointCameraAt(new TileCoord(ZoneManager.I.z.sizeX / 2, ZoneManager.I.z.sizeY / 2), true);
                    break;
                // Menu entry plays a sound, opens the Esc menu, hides the HUD windows and pauses.
                // When button cursor support is on, the cursor starts on openSaveMenu. The
                // minimap's visibility is saved before it closes so that travel entry can restore
                // it later.
                case gameMode.menu:
                    quickslotWindow.visible = false;
                    SoundManager.I.playSound("sfx_quietThunk");
                    setEscMenuVisibility(true, true, true, true);
                    charStatsWindow.visible = false;
                    classWindow.visible = false;
                    party_charSelectWindow.visible = false;
                    travelInfoWindow.visible = false;
                    charEditWindow.visible = false;
                    combatAndVictoryWindow.visible = false;

                    if (Globals.enableButtonCursor)
                    {
                        buttonCursorMode = true;
                        pointButtonCursorAt(escMenuWindow, "openSaveMenu", true);
                    }
                    wasMinimapOpenBeforeModeChange = minimapWindow.visible;
                    I.closeMinimap();
                    Game1.debug_clearDrawString("clearAll");
                    Game1.paused = true;
                    break;
                // The cursor first goes to Continue. If the save folder has no subfolders,
                // Continue is hidden and the cursor moves to New Game instead. This entry does not
                // change Game1.paused.
                case gameMode.mainMenu:
                    Tactics.UI.UIManager.I.bringWindowToFront(mainMenu);
                    mainMenu.visible = true;
                    quickslotWindow.visible = false;
                    setEscMenuVisibility(false, false);
                    charStatsWindow.visible = false;
                    party_charSelectWindow.visible = false;
                    travelInfoWindow.visible = false;
                    charEditWindow.visible = false;
                    I.closeMinimap();
                    pointButtonCursorAt(mainMenu, "mainMenu_continue", true);

                    // Only a count of zero matters here: any number of folders above zero keeps
                    // Continue visible.
                    int savesFoundCount = DataManager.getFoldersInPath(Data.filepath_SaveData, null).Count;
                    if (savesFoundCount == 0)
                    {
                        mainMenu.uiPartsDict["mainMenu_continue"].visible = false;
                        pointButtonCursorAt(mainMenu, "mainMenu_newGame", true);
                    }
                    else
                        mainMenu.uiPartsDict["mainMenu_continue"].visible = true;
                    break;
                // Whose turn it is decides which command windows appear. Combat commands,
                // quickslots and the party selector show only when currentTurn names an actor that
                // exists and is controllable. Otherwise commands and quickslots are hidden.
                case gameMode.combat:
                    turnOrderWindow.visible = true;
                    charStatsWindow.visible = true;
                    travelInfoWindow.visible = false;
                    travelCommandsWindow.visible = true;
                    charEditWindow.visible = false;
                    ZoneManager.I.actorReactionsThisTurn.Clear();
                    blackBar.visible = false;
                    travelInfoWindow.uiPartsDict["dayIcon"].interactive = false;
                    // The empty-string check skips the lookup when no turn is set. The null check
                    // comes before isControllable, so an ID for a missing actor falls to the else
                    // branch instead of failing.
                    if (ZoneManager.I.currentTurn != "" && ZoneManager.I.getActor(ZoneManager.I.currentTurn, false, false, false, false) != null && ZoneManager.I.getActor(ZoneManager.I.currentTurn, false, false, false, false).isControllable()) //if it's the player's turn, and the player's gotten right to combat
                    {
                        combatCommandsWindow.visible = true;
                        quickslotWindow.visible = true;
                        party_charSelectWindow.visible = true;
                        travelInfoWindow.visible = false;
                    }
                    else
                    {
                        combatCommandsWindow.visible = false;
                        quickslotWindow.visible = false;
                    }
                    playerActorPathWalked.Clear();
                    // The combat intro runs only while the zone is not yet in combatMode. The turn
                    // order grids shift 742 units left. The combat title is placed one window
                    // width left of x 0 with COMBAT showing and VICTORY hidden. Three enter-combat
                    // effects are queued with third arguments 0.1, 0.635 and 0.9. Held items are
                    // put away and the side stash is refreshed before this.
                    if (!ZoneManager.I.combatMode)
                    {
                        putAwayHeldItems();
                        refreshSideStash();
                        turnOrder_selectGrid.position.X -= 742f;
                        turnOrder_timeGrid.position.X -= 742f;
                        turnOrder_bgGrid.position.X -= 742f;
                        combatAndVictoryWindow.position.X = -combatAndVictoryWindow.size.X;
                        combatAndVictoryWindow.visible = true;
                        combatAndVictoryWindow.uiPartsDict["COMBAT"].visible = true;
                        combatAndVictoryWindow.uiPartsDict["VICTORY"].visible = false;
                        combatAndVictoryWindow.uiPartsDict["COMBAT"].setAnimation(1, .055f, false);
                        Camera.addFXtoQueue("fx_enterCombat", true, 0.1f);
                        Camera.addFXtoQueue("fx_enterCombat2", true, 0.635f);
                        Camera.addFXtoQueue("fx_enterCombat3", true, 0.9f);
                    }
                    // All eight function-key labels, F1 to F8, on the character select grid are
                    // hidden for combat.
                    charSelectGrid.uiPartsDict["F1"].visible = false;
                    charSelectGrid.uiPartsDict["F2"].visible = false;
                    charSelectGrid.uiPartsDict["F3"].visible = false;
                    charSelectGrid.uiPartsDict["F4"].visible = false;
                    charSelectGrid.uiPartsDict["F5"].visible = false;
                    charSelectGrid.uiPartsDict["F6"].visible = false;
                    charSelectGrid.uiPartsDict["F7"].visible = false;
                    charSelectGrid.uiPartsDict["F8"].visible = false;
                    wasMinimapOpenBeforeModeChange = minimapWindow.visible;
                    I.closeMinimap();
                    // The boost effect is removed from every party actor on entering combat, even
                    // when the intro block above was skipped.
                    foreach (Actor a in Game1.currentGameState.partyActors)
                    {
                        a.removeAVEffect("boost");
                    }
                    Game1.paused = false;
                    clearPreparedAction(true, true, false); //don't reset the prepared action here as this will happen AFTER ending a turn
                    turnOrder_matchActTimers();
                    break;
                // Dialog entry hides the HUD windows and the side stash, puts away held items, and
                // clears item highlighting and the target stats. It records the minimap state and
                // hides the minimap, then shows dialogWindowNPC and positions, fills and tweens
                // the dialog windows. dialogWindowPC is not made visible here.
                case gameMode.dialog:
                    quickslotWindow.visible = false;
                    charStatsWindow.visible = false;
                    party_charSelectWindow.visible = false;
                    travelInfoWindow.visible = false;
                    charEditWindow.visible = false;
                    classWindow.visible = false;
                    facingArrowWindow.visible = false;
                    sideStash.visible = false;

                    putAwayHeldItems();

                    highlightAnItem(null, null);
                    reassign_targetStatsWindow("");
                    wasMinimapOpenBeforeModeChange = minimapWindow.visible;
                    minimapWindow.visible = false;
                    Game1.debug_clearDrawString("clearAll");
                    dialogWindowNPC.visible = true;
                    refreshDialogWindowPositions(true, true);
                    refreshDialogOptions();
                    dialogWindowTweens();
                    break;
                // enter_chargen runs first, then the HUD is hidden through hideQuickslots and
                // hideCharstats. The camera position is set directly to 96, 1520 and the camera is
                // then pointed at tile 96, 30. Fog of war is turned off, the creation intro song
                // starts, and charGenBGWindow and charEdit1 are shown.
                case gameMode.chargen:
                    enter_chargen();
                    quickslotWindow.visible = false;
                    hideQuickslots = true;
                    hideCharstats = true;
                    classWindow.visible = false;
                    party_charSelectWindow.visible = false;
                    travelInfoWindow.visible = false;
                    charEditWindow.visible = false;
                    charStatsWindow.visible = false;
                    minimapWindow.visible = false;
                    Game1.camera.position = new Vector2(96, 1520);
                    Game1.camera.pointCameraAt(new TileCoord(96, 30), true);
                    Game1.camera.drawFogOfWar = false;
                    SoundManager.I.playSong("KP-CreationIntro", 1f, 0f, true, true);
                    charGenBGWindow.visible = true;
                    charEdit1.visible = true;
                    Game1.debug_clearDrawString("clearAll");
                    break;
                // Action entry unpauses and hides quickslots and combat commands. The turn order
                // window is shown only while combat is active, so action mode outside combat keeps
                // it hidden as reset earlier.
                case gameMode.action:
                    Game1.paused = false;
                    quickslotWindow.visible = false;
                    combatCommandsWindow.visible = false;
                    if (ZoneManager.I.combatMode)
                        turnOrderWindow.visible = true;
                    break;
                // Text input is enabled here. Both the reset at the top of changeMode and the
                // console exit turn it off again. consoleCommandIndex starts at -1 each time the
                // console opens, and the game is paused.
                case gameMode.console:
                    turnOrderWindow.visible = false;
                    travelInfoWindow.visible = false;
                    ControlsManager.I.textInputMode = true;
                    ControlsManager.I.showGamepadOSKIfApplicable(null, 99u);
                    consoleCommandIndex = -1;
                    Game1.paused = true;
                    break;
            }
        }
        /// <summary>
        /// Order matters. The player's position and facing are captured, and the override set
        /// rebuilt, before changeMode runs. actionMode_action is assigned after it. A null
        /// tcOverride leaves an empty set, and duplicate tiles collapse into one entry because the
        /// set is a HashSet. The camera is centred on the starting tile and then held for 3 via
        /// cameraCantBeChangedTimer.
        /// </summary>
        private void setActionMode(string action, List<TileCoord> tcOverride = null)
        {
            initiatedActionModeAt = ZoneManager.I.getPlayer().position;
            actionMode_facingRot = ZoneManager.I.getPlayer().facingRot;
            Game1.camera.pointCameraAt(new TileCoord(initiatedActionModeAt), true);
            Game1.camera.cameraCantBeChangedTimer = 3f;
            actionMode_tcOverride = new HashSet<TileCoord>();
            if (tcOverride != null)
            {
                foreach (TileCoord tc in tcOverride)
                    actionMode_tcOverride.Add(tc);
            }
            // If the game is already in action mode, changeMode only resets cursor state and
            // returns. The new action, starting tile and override set still take effect, but the
            // action entry steps do not run again.
            changeMode(gameMode.action);
            actionMode_action = action;
        }

        /// <summary>
        /// Empty text together with an empty action hides the window, and the stored confirmation
        /// fields keep their previous values. Any other call sizes the window, lays out its text,
        /// places the Yes/No buttons, slider and text input, and stores the name, action, ID, value
        /// and close action.
        /// </summary>
        public void askForConfirmation(string text = "", string name = "", string action = "", int IDnum = -1, string value = "", bool enableKeyShortcut = true, bool noButtonsAtAll = false, string actionOnDialogClosed = "", string sliderAction = "", bool canBeClosedByPlayer = true, Vector2? positionOverride = null, Vector2? sizeOverride = null, bool clearWithTurnStart = true, bool enableTextInput = false, int maxInputWidth = 900)
        {
            if (text == "" && action == "")
                confirmWindow.visible = false;
            else
            {
                // The size override wins. Otherwise the global default is used, 40 wider when a
                // slider action is given.
                if (sizeOverride.HasValue)
                    confirmWindow.size = sizeOverride.Value;
                else
                {
                    confirmWindow.size = Globals.confirmWindowSize;
                    if (sliderAction != "")
                        confirmWindow.size.X = Globals.confirmWindowSize.X + 40f;
                }
                canCloseConfirmWindow = canBeClosedByPlayer;
                confirmWindow_clearWithTurnStart = clearWithTurnStart;
                confirmWindow.uiPartsDict["confirmYes"].text = "";
                UIManager.I.bringWindowToFront("confirmWindow");
                // The pop-in scale and sound only happen when the window was hidden. Asking again
                // while it is open just replaces its contents silently.
                if (!confirmWindow.visible)
                {
                    confirmWindow.anim_scaleOffset = .065f;
                    SoundManager.I.playSound("sfx_quietThunk");
                }
                // The any-key shortcut is reset on every call and turned back on only by
                // noButtonsAtAll below.
                confirmWindow_anykeyShortcutEnabled = false;
                confirmWindow.visible = true;
                // Text containing a '<' goes straight to assignText at width size.X - 14, with
                // textPosition reset to zero. Other text is first wrapped to size.X - 16, then
                // centred in a box of that width and 45 high, and moved up to Y -14 when the
                // window is under 70 tall.
                if (text.Contains("<"))
                {
                    confirmWindow.uiPartsDict["confirmText"].textPosition = Vector2.Zero;
                    ((UIDynamicText)confirmWindow.uiPartsDict["confirmText"]).assignText(text, confirmWindow.size.X - 14, "");
                }
                else
                {
                    ((UIDynamicText)confirmWindow.uiPartsDict["confirmText"]).assignText(UIManager.WrapText(confirmWindow.uiPartsDict["confirmText"].font, text, confirmWindow.size.X - 16), 0, "");
                    confirmWindow.uiPartsDict["confirmText"].centerText(new Vector2(confirmWindow.size.X - 16, 45));
                    if (confirmWindow.size.Y < 70)
                        confirmWindow.uiPartsDict["confirmText"].textPosition.Y = -14;
                }
                confirmWindow.uiPartsDict["confirmYes"].visible = true;
                // One-button case: either there is no action, or the action equals the close
                // action. Yes is centred: with a window 300 wide, X = (300 - 32) / 2 = 134. No is
                // hidden, and the key shortcut is forced on whatever the argument said.
                if (action == "" || action == actionOnDialogClosed)
                {
                    confirmWindow.uiPartsDict["confirmYes"].position.X = (confirmWindow.size.X - 32) / 2;

                    confirmWindow.uiPartsDict["confirmYes"].position.Y = confirmWindow.size.Y - 38;
                    // Only in action mode with a gamepad does the Yes label become the key strings
                    // of wait and endTurn joined together. Otherwise it stays empty.
                    if (currentMode == gameMode.action)
                        if (ControlsManager.I.padInsteadOfKeyboard)
                            confirmWindow.uiPartsDict["confirmYes"].text = ControlsManager.I.getKeyStringOfCommand("wait") + ControlsManager.I.getKeyStringOfCommand("endTurn");
                    confirmWindow.uiPartsDict["confirmNo"].position.Y = confirmWindow.size.Y - 38;
                    confirmWindow.uiPartsDict["confirmNo"].visible = false;
                    enableKeyShortcut = true; //"if you don't respond then you're waiting!" "waiting" I say!
                }
                else
                {
                    // Two-button case: Yes and No sit at one third and two thirds of size.X - 32,
                    // moved 4 apart each way. With a window 300 wide: Yes at 268 / 3 - 4 ≈ 85.3,
                    // No at 268 / 3 * 2 + 4 ≈ 182.7. If they end up less than 40 apart, each moves
                    // a further 6 outward.
                    confirmWindow.uiPartsDict["confirmYes"].position.X = ((confirmWindow.size.X - 32) / 3) - 4;
                    confirmWindow.uiPartsDict["confirmYes"].position.Y = confirmWindow.size.Y - 38;
                    confirmWindow.uiPartsDict["confirmNo"].position.X = ((confirmWindow.size.X - 32) / 3 * 2) + 4;
                    confirmWindow.uiPartsDict["confirmNo"].position.Y = confirmWindow.size.Y - 38;
                    confirmWindow.uiPartsDict["confirmNo"].visible = true;
                    if (confirmWindow.uiPartsDict["confirmNo"].position.X - confirmWindow.uiPartsDict["confirmYes"].position.X < 40)
                    {
                        confirmWindow.uiPartsDict["confirmYes"].position.X -= 6;
                        confirmWindow.uiPartsDict["confirmNo"].position.X += 6;
                    }
                }
                // noButtonsAtAll overrides both cases. Both buttons are hidden, the key shortcut
                // goes off, and the any-key shortcut goes on instead.
                if (noButtonsAtAll)
                {
                    enableKeyShortcut = false;
                    confirmWindow_anykeyShortcutEnabled = true;
                    confirmWindow.uiPartsDict["confirmYes"].visible = false;
                    confirmWindow.uiPartsDict["confirmNo"].visible = false;
                }
                // The slider is centred horizontally. The single-step buttons sit 28 to its left
                // and 8 past its right edge, and the max-step buttons 48 left and 28 past. value
                // and IDnum are copied onto the slider. The cursor moves to Yes if it was on a
                // max-step button, stays put on a single-step button, and otherwise goes to the
                // slider.
                if (sliderAction != "")
                {
                    UISlider slider = (UISlider)confirmWindow.uiPartsDict["confirmSlider"];
                    confirmWindow.uiPartsDict["confirmText"].position.Y = 10;
                    slider.position.X = confirmWindow.size.X / 2 - slider.size.X / 2;
                    confirmWindow.uiPartsDict["sliderPrev"].position.X = slider.position.X - 28;
                    confirmWindow.uiPartsDict["sliderNext"].position.X = slider.position.X + slider.size.X + 8;
                    confirmWindow.uiPartsDict["sliderPrevMax"].position.X = slider.position.X - 48;
                    confirmWindow.uiPartsDict["sliderNextMax"].position.X = slider.position.X + slider.size.X + 28;
                    slider.visible = true;
                    slider.action = sliderAction;
                    slider.value = value;
                    slider.IDnum = IDnum;
                    confirmWindow.uiPartsDict["sliderPrev"].visible = true;
                    confirmWindow.uiPartsDict["sliderNext"].visible = true;
                    confirmWindow.uiPartsDict["sliderPrevMax"].visible = true;
                    confirmWindow.uiPartsDict["sliderNextMax"].visible = true;
                    if (buttonCursor_button == confirmWindow.uiPartsDict["sliderPrevMax"] || buttonCursor_button == confirmWindow.uiPartsDict["sliderNextMax"])
                        pointButtonCursorAt(confirmWindow, "confirmYes", true);
                    else if (buttonCursor_button != confirmWindow.uiPartsDict["sliderPrev"] && buttonCursor_button != confirmWindow.uiPartsDict["sliderNext"])
                        pointButtonCursorAt(confirmWindow, "confirmSlider", true);
                }
                else
                {
                    // The text's Y is 18 without a slider and 10 with one. The text-input block
                    // below then overrides either value with 2.
                    confirmWindow.uiPartsDict["confirmText"].position.Y = 18;
                    confirmWindow.uiPartsDict["confirmSlider"].visible = false;
                    confirmWindow.uiPartsDict["sliderPrev"].visible = false;
                    confirmWindow.uiPartsDict["sliderNext"].visible = false;
                    confirmWindow.uiPartsDict["sliderPrevMax"].visible = false;
                    confirmWindow.uiPartsDict["sliderNextMax"].visible = false;
                }
                // The input text is cleared on every call, whether or not the input is shown.
                confirmWindow.uiPartsDict["confirmInput"].text = "";
                if (enableTextInput)
                {
                    confirmWindow.uiPartsDict["confirmText"].position.Y = 2;
                    confirmWindow.uiPartsDict["confirmInput"].position.Y = 48;
                    // The input is centred and then shifted 6 left. Its widthLimit is
                    // maxInputWidth, which is 900 by default.
                    confirmWindow.uiPartsDict["confirmInput"].position.X = confirmWindow.size.X / 2 - confirmWindow.uiPartsDict["confirmInput"].size.X / 2 - 6;
                    ((UITextInput)confirmWindow.uiPartsDict["confirmInput"]).widthLimit = maxInputWidth;
                    confirmWindow.uiPartsDict["confirmInput"].visible = true;
                }
                else
                    confirmWindow.uiPartsDict["confirmInput"].visible = false;
                // This check runs after the slider block, so a cursor placed on a slider part is
                // kept. A cursor on any part outside this window is moved to Yes.
                if (!confirmWindow.uiParts.Contains(buttonCursor_button))
                    pointButtonCursorAt(confirmWindow, "confirmYes", true);
                // Each call overwrites these stored fields. A second request made before the
                // player answers replaces the first one entirely.
                nameToUseOnConfirmation = name;
                actionToUseOnConfirmation = action;
                IDToUseOnConfirmation = IDnum;
                valueToUseOnConfirmation = value;
                actionToUseOnConfirmationWindowClosed = actionOnDialogClosed;
                confirmWindow_keyShortcutEnabled = enableKeyShortcut;
                // Without positionOverride the window is centred. This happens last, after size
                // and contents are set.
                if (positionOverride.HasValue)
                    confirmWindow.position = positionOverride.Value;
                else
                    confirmWindow.centerWindow();
            }
        }

        /// <summary>
        /// Non-empty text or a non-zero alpha shows the full-screen overlay. Empty text with alpha
        /// 0 hides it, either instantly or with a downward tween when tween is true. The offsets
        /// and centring flags are stored so that the layout can be redone later.
        /// </summary>
        public void assignOverlayText(string text = "", byte alphaColor = 0, float posOffsetX = 0, float posOffsetY = 0, bool tween = false, bool dynamicReveal = false, bool centerTextX = true, bool centerTextY = true)
        {
            ((UIDynamicText)textOverlay.uiPartsDict["text"]).dynamicReveal = dynamicReveal;
            ((UIDynamicText)textOverlay.uiPartsDict["text"]).revealFX = "sfx_ui_click";
            if (text != "" || alphaColor != 0)
            {
                UIManager.I.bringWindowToFront(textOverlay.name);
                // In dialog mode the dialog windows are brought forward again after the overlay,
                // so they stay above it.
                if (currentMode == gameMode.dialog)
                {
                    UIManager.I.bringWindowToFront(dialogWindowNPC.name);
                    UIManager.I.bringWindowToFront(dialogWindowPC.name);
                }
                hideTextOverlayWhenResizing = false;
                textOverlay.position = Vector2.Zero;
                textOverlay.size = new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height);
                textOverlay.bgColor.A = alphaColor;
                // posOffsetY is capped at half of the screen height minus seven quickslot-window
                // heights. With a 1080-high screen and a 40-high quickslot window, the cap is
                // (1080 - 280) / 2 = 400, so an offset of 500 becomes 400.
                posOffsetY = Math.Min(posOffsetY, (Game1.screenRectangle.Height - quickslotWindow.size.Y * 7) / 2); //so we can fit all the text
                posOffsetX /= Globals.screenScale; //"I'm not sure why it needs this but it does"

                // The width passed to assignText is the screen width minus twice the X offset,
                // leaving equal margins. A 1920-wide screen with an offset of 100 gives 1720.
                float widthLimit = 0;
                widthLimit -= posOffsetX * 2;
                ((UIDynamicText)textOverlay.uiPartsDict["text"]).assignText(text, Game1.screenRectangle.Width + widthLimit, Game1.currentGameState.playerActorID, 1, -1f, "");
                textOverlay.uiPartsDict["text"].position.X = 0;
                textOverlayTextIsCenteredX = centerTextX;
                textOverlayTextIsCenteredY = centerTextY;
                if (text != "")
                {
                    // Centred X = (screen width - text width) / 2, and the offset is added
                    // afterwards. For example, with a 1920-wide screen, 600-wide text and offset
                    // 100: 660 + 100 = 760. Without centring, X starts from 0 plus the offset.
                    if (centerTextX)
                    {
                        ((UIDynamicText)textOverlay.uiPartsDict["text"]).setMinXPosToZero(); //no minimum 20 width
                        textOverlay.uiPartsDict["text"].position.X = (Game1.screenRectangle.Width - ((UIDynamicText)textOverlay.uiPartsDict["text"]).getWidth(true)) / 2;
                    }
                    if (centerTextY)
                        textOverlay.uiPartsDict["text"].position.Y = (Game1.screenRectangle.Height - ((UIDynamicText)textOverlay.uiPartsDict["text"]).getHeight()) / 2;
                }
                textOverlayPosOffsetX = posOffsetX; //in case the player changes resolutions and so this needs to be refreshed
                textOverlayPosOffsetY = posOffsetY;
                textOverlay.uiPartsDict["text"].position.X += posOffsetX;
                textOverlay.uiPartsDict["text"].position.Y += posOffsetY;
                // The slide-in runs only when all three hold: the text is non-empty, the
                // background alpha is 0, and the Y offset is positive. The overlay starts one
                // screen height down and tweens to zero.
                if (tween)
                {
                    if (text != "")
                    {
                        if (alphaColor == 0)
                        {
                            if (posOffsetY > 0)
                            {
                                textOverlay.position = new Vector2(0, Game1.screenRectangle.Height);
                                UIManager.I.tween((UIPart)textOverlay, 90f, Vector2.Zero, null, 0f, false, -1f, true);
                            }
                        }
                    }
                }
                textOverlay.visible = true;
            }
            else
            {
                // The hide tween slides the overlay down one screen height without setting visible
                // to false. hideTextOverlayWhenResizing is set true only on this path, and the
                // show path clears it.
                if (tween)
                {
                    hideTextOverlayWhenResizing = true;
                    UIManager.I.tween((UIPart)textOverlay, 1000f, new Vector2(0, Game1.screenRectangle.Height), null, 0f, false, -1f, false);
                }
                else
                    textOverlay.visible = false;
            }
        }

        /// <summary>
        /// An empty or unknown ID gives null from getActor and hides the window. In combat it also
        /// hides the party selector and rematches the turn order timers. Overseer mode or
        /// hideCharstats hide the window whatever the actor. Otherwise the height is 200 for
        /// regular actors and 152 for boats, and the matching content panel is pointed at the
        /// actor.
        /// </summary>
        public void reassign_charStatsWindow(string newActorID = "")
        {
            // The party selector is refreshed first, on every call, before any visibility is
            // decided.
            refresh_party_charSelectWindow();
            Actor a = ZoneManager.I.getActor(newActorID);
            if (currentMode == gameMode.overseer || hideCharstats)
            {
                charStatsWindow.visible = false;
            }
            else
            {
                if (a == null)
                {
                    charStatsWindow.visible = false;
                    if (currentMode == gameMode.combat)
                    {
                        party_charSelectWindow.visible = false;
                        turnOrder_matchActTimers(); //in case party members have been removed via death
                    }
                }
                else
                {
                    // Whether the actor is a boat comes from the actor type table, indexed by
                    // actorTypeIDnum.
                    bool boatMode = Data.actorTypes_array[a.actorTypeIDnum].iAmABoat;
                    if (!boatMode)
                        charStatsWindow.size.Y = 200;
                    else
                        charStatsWindow.size.Y = 152;
                    // Only controllable actors show the party selector and get the friendly
                    // background. For other actors the selector and the follow part are hidden.
                    // Even a controllable actor's window is hidden afterwards if canSeeStats() is
                    // false.
                    if (a.isControllable())
                    {
                        if (!hideCharstats)
                        {
                            party_charSelectWindow.visible = true;
                            charStatsWindow.visible = true;
                            charStatsWindow.alignWindow();
                            if (currentMode != gameMode.combat)
                            {
                                hide_targetStatsWindow(false);
                            }
                        }
                        charStatsWindow.bgColor = Globals.color_friendlyCharStatsBG;
                    }
                    else
                    {
                        party_charSelectWindow.visible = false;
                        charStatsWindow.bgColor = Globals.UI_windowColor;
                        charStatsContent.uiPartsDict["follow"].visible = false;
                    }
                    if (!a.canSeeStats())
                        charStatsWindow.visible = false;

                    // The inventory button and the formation arrows are hidden for every actor,
                    // controllable or not.
                    charStatsContent.uiPartsDict["inventoryButton"].visible = false;
                    charStatsWindow.uiPartsDict["formationUp"].visible = false;
                    charStatsWindow.uiPartsDict["formationDown"].visible = false;
                    if (!boatMode)
                    {
                        charStatsContent.visible = true;
                        charStatsContent_boat.visible = false;
                        ((UIActorContent)charStatsContent.uiPartsDict["portrait"]).value = newActorID;
                        // The portrait is always set first. The whole panel is re-pointed only
                        // when the name part shows a different actor, so reassigning the same
                        // actor skips the loop.
                        if (((UIActorContent)charStatsContent.uiPartsDict["name"]).value != newActorID)
                        {
                            foreach (UIActorContent u in charStatsContent.uiParts)
                            {
                                u.value = newActorID;
                            }
                        }
                        charStatsWindow.uiPartsDict["line2"].visible = true;
                    }
                    else
                    {
                        // The boat layout minimizes the stats through handleUIPartInput, hides
                        // viewChangeY and swaps in charStatsContent_boat.
                        handleUIPartInput("minimize_charStats", "", -1f, charStatsWindow.name);
                        charStatsWindow.uiPartsDict["viewChangeY"].visible = false;
                        charStatsContent.visible = false;
                        charStatsContent_boat.visible = true;
                        ((UIActorContent)charStatsContent_boat.uiPartsDict["portrait"]).value = newActorID;
                        if (((UIActorContent)charStatsContent_boat.uiPartsDict["name"]).value != newActorID)
                        {
                            foreach (UIActorContent u in charStatsContent_boat.uiParts)
                            {
                                u.value = newActorID;
                            }
                        }
                        charStatsContent_boat.uiPartsDict["inventory_0"].visible = true;
                        charStatsContent_boat.uiPartsDict["inventory_1"].visible = true;
                        charStatsContent_boat.uiPartsDict["inventory_2"].visible = true;
                        charStatsContent_boat.uiPartsDict["inventory_3"].visible = true;
                        charStatsContent_boat.uiPartsDict["inventory_4"].visible = true;
                        charStatsContent_boat.uiPartsDict["inventory_5"].visible = true;
                        charStatsContent_boat.uiPartsDict["support1"].visible = false;
                        // Boats with minimumCrew 0 hide all six inventory slots and show support1.
                        // Any other boat shows the six slots and hides support1.
                        if (Data.actorTypes_array[a.actorTypeIDnum].minimumCrew == 0)
                        {
                            charStatsContent_boat.uiPartsDict["inventory_0"].visible = false;
                            charStatsContent_boat.uiPartsDict["inventory_1"].visible = false;
                            charStatsContent_boat.uiPartsDict["inventory_2"].visible = false;
                            charStatsContent_boat.uiPartsDict["inventory_3"].visible = false;
                            charStatsContent_boat.uiPartsDict["inventory_4"].visible = false;
                            charStatsContent_boat.uiPartsDict["inventory_5"].visible = false;
                            charStatsContent_boat.uiPartsDict["support1"].visible = true;
                        }
                        charStatsWindow.uiPartsDict["line2"].visible = false;
                        // Outside combat the boat stats window is hidden, even after all the setup
                        // above.
                        if (!ZoneManager.I.combatMode)
                            charStatsWindow.visible = false;
                    }
                }
            }
        }
    }
}
