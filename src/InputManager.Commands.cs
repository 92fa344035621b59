/*
 * Turns UI actions into game changes: one large switch in handleUIPartInput_command maps each
 * action string to the matching step. The strings come from buttons, checkboxes, sliders, text
 * boxes, grid drags, UIManager timers and the confirm window, and the steps cover menus, options,
 * mods, journal, class window, containers, fleets, character creation, build mode, editors and
 * scripted events; the private helpers below carry out the longer cases. A case that needs a yes
 * or no calls askForConfirmation with a follow-up action, and confirmYes_lm or confirmNo_lm later
 * sends that action back through handleUIPartInput, so a request and its "_confirmed" case take
 * two passes through this switch. Timers started here, such as the trigger test's reload, come
 * back the same way. An action no case names falls to the default, which runs it as a Tasker task
 * when it names a task type, or hands it to the procedural editor whose window name it carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.Dialog;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Carries out one UI action. Buttons send their action with "_lm", "_rm", "_mm" or
        /// "_hover" appended (and "held_" + action + "_lm", action + "_heldRelease",
        /// action + "_itemRelease"); checkboxes, sliders, text inputs and grid drags send their
        /// action as it is; UIManager timers and the confirm window send the action they were
        /// given. name, IDnum and value are the part's own; fValue is a slider's number or a
        /// timer's extra float. Returns true when the action did something.
        /// </summary>
        public bool handleUIPartInput_command(string action, string name = "", float IDnum = -1, string value = "", float fValue = -1)
        {
            // An empty action does nothing. A null name or value becomes an empty string, so every
            // case below can compare them with "" and build strings from them without further
            // checks.
            if (string.IsNullOrEmpty(action)) return false;
            if (name == null) name = "";
            if (value == null) value = "";

            // Declared once because all cases of a switch share one scope; each case that uses
            // them assigns them first, so nothing left from another case is ever read.
            Actor actor;
            ContainerUI cUI;

            switch (action)
            {
                #region main menu, esc menu, save menu

                case "openSaveMenu_lm":
                    // From the escape menu the menu itself steps aside for the save list; the
                    // main menu stays behind it.
                    if (currentMode == gameMode.menu)
                        escMenuWindow.visible = false;
                    refreshSaveWindow();
                    return true;

                case "closeSaveMenu_lm":
                    // The save state is cleared on every close, whichever menu opened the list,
                    // before the code decides which menu gets the cursor back.
                    saveMenuWindow.visible = false;
                    clearSaveStuff();
                    if (currentMode == gameMode.menu)
                    {
                        // Opened with the save shortcut: closing it returns straight to the game.
                        if (saveMenuShortcutUsed)
                        {
                            // The flag is reset before changeMode, so the next opening from the
                            // escape menu takes the other branch and returns to that menu instead
                            // of the game.
                            saveMenuShortcutUsed = false;
                            changeMode(previousMode);
                        }
                        else
                        {
                            escMenuWindow.visible = true;
                            pointButtonCursorAt(escMenuWindow, "openSaveMenu", true);
                        }
                    }
                    else if (currentMode == gameMode.mainMenu)
                        pointButtonCursorAt(mainMenu, "mainMenu_continue", true);
                    return true;

                case "mainMenu_loadGame_lm":
                    // The new game button loads the "newGame" system save and goes on to
                    // character creation once it is loaded.
                    Game1.startingANewGame = true;
                    // The flag is set before loading begins, so whatever runs when the load
                    // finishes can tell that a new game is being started; value names the save
                    // folder to load.
                    Game1.beginLoadingNewSave(value, true);
                    return true;

                case "openOptions_lm":
                    // Opening options always starts on the settings page with the keybind page
                    // hidden, refilled with true as the page switches below also do.
                    options_settings.visible = true;
                    options_keybinds.visible = false;
                    refreshOptionsWindow(true);
                    return true;

                case "closeOptions_lm":
                    // Refilling from the live settings drops unsaved edits and slider previews.
                    refreshOptionsWindow(false);
                    closeOptionsWindow();
                    return true;

                case "saveOptions_lm":
                    // Settings are written first; anyOptionChanged is then cleared so the page no
                    // longer counts as holding unsaved edits when it closes.
                    saveOptionsSettings();
                    anyOptionChanged = false;
                    closeOptionsWindow();
                    return true;

                case "defaultOptions_lm":
                    revertOptionsToDefault();
                    return true;

                case "defaultKeybinds_lm":
                    revertKeybindsToDefault();
                    return true;

                case "showSettings_lm":
                    options_settings.visible = true;
                    options_keybinds.visible = false;
                    refreshOptionsWindow(true);
                    return true;

                case "showKeybinds_lm":
                    options_settings.visible = false;
                    options_keybinds.visible = true;
                    refreshOptionsWindow(true);
                    return true;

                case "applyResolution_lm":
                    {
                        // The checkbox states are read straight from the settings page, so the
                        // applied mode is what the page shows even before Save is pressed; the
                        // borderless choice goes into Game1 at once.
                        bool fullscreen = ((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check;
                        Game1.useBorderlessFullscreen = ((UICheckbox)options_settings.uiPartsDict["borderless"]).check;
                        int resX = 0, resY = 0;
                        // A box that does not hold a number leaves its size at 0, and 0 is never
                        // stored, so the stored fullscreen size keeps its old value; for example
                        // typing 1920 and leaving the height empty stores only the width.
                        int.TryParse(options_settings.uiPartsDict["resolutionX"].text, out resX);
                        int.TryParse(options_settings.uiPartsDict["resolutionY"].text, out resY);
                        // Only exclusive fullscreen takes a typed resolution; windowed and
                        // borderless modes call applyResolution with the fullscreen flag alone.
                        if (fullscreen && !Game1.useBorderlessFullscreen)
                        {
                            if (resX > 0) Globals.fullscreenResolutionX = resX;
                            if (resY > 0) Globals.fullscreenResolutionY = resY;
                            applyResolution(true, resX, resY);
                        }
                        else applyResolution(fullscreen);
                    }
                    return true;

                case "resumeGame_lm":
                    changeMode(previousMode);
                    return true;

                case "openEscMenu_lm":
                    // The escape menu belongs to a game in progress, never to the main menu.
                    if (currentMode == gameMode.mainMenu) return false;
                    if (currentMode == gameMode.menu) changeMode(previousMode);
                    else changeMode(gameMode.menu);
                    return true;

                case "abortMission_lm":
                // Aborting a mission and quitting to the main menu take the same path here.
                case "quitToMainMenu_lm":
                    Game1.goToMainMenu();
                    return true;

                case "quitGame_lm":
                case "mainMenu_quitGame_lm":
                    Game1.quit();
                    return true;

                case "saveButton_lm":
                    {
                        string reasonWhy = "";
                        // canSave fills reasonWhy when it refuses; a refusal with no reason gets a
                        // general one, is shown in a message window, and the case still reports
                        // true because a window opened.
                        if (!canSave(ref reasonWhy))
                        {
                            if (reasonWhy == "") reasonWhy = "Can't save right now.";
                            askForConfirmation(reasonWhy, "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                            return true;
                        }
                        // The save runs as a Tasker "save" task with the slot name as its text,
                        // acting for the player actor, and the list is refreshed so the written
                        // save shows.
                        Tasker.executeTask(new Task("save", value, "", 0, -1, -1, false, false, 0), Game1.currentGameState.playerActorID);
                        refreshSaveWindow();
                    }
                    return true;

                case "loadButton_lm":
                    // The save menu closes and its state is cleared before loading starts, so it
                    // is not left open over the loaded game.
                    saveMenuWindow.visible = false;
                    clearSaveStuff();
                    Game1.beginLoadingNewSave(value, false);
                    return true;

                case "deleteButton_lm":
                    // The confirm window keeps "deleteButton_confirmed" and the save name; a yes
                    // then sends them back through handleUIPartInput, which reaches the case just
                    // below with the name as value.
                    askForConfirmation("Delete " + value + " permanently?", "", "deleteButton_confirmed", -1, value, true, false, "", "", true, null, null, true, false, 900);
                    return true;

                case "deleteButton_confirmed":
                    // The save folder and everything in it is deleted. With an empty name the path
                    // would be the save root itself, which the first test keeps from being
                    // deleted; a folder already gone is skipped and the list still refreshes.
                    if (value != "" && Directory.Exists(Data.filepath_SaveData + value))
                        Directory.Delete(Data.filepath_SaveData + value, true);
                    refreshSaveWindow();
                    return true;

                case "textInput_saveName_entered":
                    {
                        // name is the slot's save, value the typed name. An existing save folder
                        // is renamed; the empty slot simply takes the new name.
                        string newName = value.Trim();
                        // An empty name, or one the same as the slot's after trimming, changes
                        // nothing and reports false.
                        if (newName == "" || newName == name) return false;
                        // A name already used by another save is refused with a floating message
                        // at the cursor, and the list is redrawn, which puts the old name back in
                        // the slot.
                        if (DataManager.checkIfSaveExists(newName))
                        {
                            addDamageNumberAtCursor("NAME TAKEN", true, true);
                            refreshSaveWindow();
                            return true;
                        }
                        // Only an existing save folder is moved on disk; refreshSaveWindow is
                        // handed the new name, so the list shows it for the slot either way.
                        if (DataManager.checkIfSaveExists(name))
                            Directory.Move(Data.filepath_SaveData + name, Data.filepath_SaveData + newName);
                        refreshSaveWindow(newName);
                    }
                    return true;

                case "openSaveFolder_lm":
                    openFolderInFileBrowser(Data.filepath_SaveData);
                    return true;

                case "scrollSaveUp_lm":
                    // Scroll steps are +1 for up and -1 for down, the same signs the keybind and
                    // journal grids use below.
                    saveSelectGrid.scroll(1);
                    return true;

                case "scrollSaveDown_lm":
                    saveSelectGrid.scroll(-1);
                    return true;

                case "saveSelect_scroll":
                    // Eight rows fit; the arrows show only toward rows still out of view.
                    saveMenuWindow.uiPartsDict["scrollSaveUp"].visible = saveSelectGrid.uiParts.Count > 8 && (int)IDnum > 0;
                    saveMenuWindow.uiPartsDict["scrollSaveDown"].visible = saveSelectGrid.uiParts.Count > 8 && (int)IDnum < saveSelectGrid.uiParts.Count - 8;
                    return true;

                case "addNewSaveSlot":
                    addNewSaveSlot(name, (int)IDnum);
                    return true;

                case "finishSaveRefresh":
                    finishSaveRefresh(name);
                    return true;

                #endregion

                #region options

                case "checkboxToggled":
                    // Shared by the options, character creation and trigger editor boxes.
                    if (name == "fullscreen" || name == "borderless")
                    {
                        bool fullscreen = ((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check;
                        bool borderless = ((UICheckbox)options_settings.uiPartsDict["borderless"]).check;
                        options_settings.uiPartsDict["borderless"].visible = fullscreen;
                        options_settings.uiPartsDict["resolutionX"].visible = fullscreen && !borderless;
                        options_settings.uiPartsDict["resX"].visible = fullscreen && !borderless;
                        options_settings.uiPartsDict["resolutionY"].visible = fullscreen && !borderless;
                        options_settings.uiPartsDict["applyResolution"].position.X = (fullscreen && !borderless) ? 472 : 222;
                        anyOptionChanged = true;
                    }
                    else if (buildTriggerWindow.visible && currentTrigger != null)
                        saveTriggerChanges();
                    return true;

                case "options_UI":
                case "options_TimedHitsCheckbox":
                case "options_DoubleCursorSize":
                    // Applied with the rest of the page on Save.
                    anyOptionChanged = true;
                    return true;

                case "options_difficultyCheckbox":
                    // Each group of difficulty and AI boxes works as a single choice: name is the
                    // clicked box, and every other box of its group is unchecked.
                    checkOnlyOneOptionBox(name, "easiestMode", "easyMode", "normalMode", "hardMode", "hardestMode", "hardestMode2");
                    return true;

                case "options_AICheckbox":
                    checkOnlyOneOptionBox(name, "easiestAI", "easyAI", "normalAI", "hardAI", "hardestAI");
                    return true;

                case "options_difficultySCheckbox":
                    checkOnlyOneOptionBox(name, "easiestModeS", "easyModeS", "normalModeS", "hardModeS", "hardestModeS");
                    return true;

                case "options_SaveCheckbox":
                    checkOnlyOneOptionBox(name, "easiestSave", "easySave");
                    return true;

                case "options_volume_textEntered":
                    {
                        // The text box and its slider share the 0-200 range; the song is
                        // previewed at the new level until the page is saved or cancelled.
                        float num = 0;
                        // Text that is not a number gives 0, which is pushed to the slider as
                        // well.
                        float.TryParse(value, out num);
                        // name is the volume's field; its slider is found as "slider_" plus that
                        // name and is moved only when such a slider exists.
                        if (options_settings.uiPartsDict.ContainsKey("slider_" + name))
                            ((UISlider)options_settings.uiPartsDict["slider_" + name]).num = num;
                        previewOptionsSongVolume();
                        anyOptionChanged = true;
                    }
                    return true;

                case "sliderAdjusted_masterVolume":
                    // The slider's number fills the matching text box, which is what
                    // previewOptionsSongVolume and Save read; the sound volume case below has no
                    // song to preview.
                    options_settings.uiPartsDict["masterVolume"].text = fValue.ToString();
                    previewOptionsSongVolume();
                    anyOptionChanged = true;
                    return true;

                case "sliderAdjusted_soundVolume":
                    options_settings.uiPartsDict["soundVolume"].text = fValue.ToString();
                    anyOptionChanged = true;
                    return true;

                case "sliderAdjusted_musicVolume":
                    options_settings.uiPartsDict["musicVolume"].text = fValue.ToString();
                    previewOptionsSongVolume();
                    anyOptionChanged = true;
                    return true;

                case "sliderAdjusted":
                    // Sliders tied to a grid scroll it themselves.
                    return true;

                case "rebindKey_lm":
                    {
                        // The name button carries the command as its name, the binding text
                        // button carries it as its value. The next key pressed is bound to it.
                        string command = Data.keybindingNames.ContainsKey(name) ? name : value;
                        if (!Data.keybindingNames.ContainsKey(command)) return false;
                        // The prompt carries "rebindKey_confirmed" and the command, so the case
                        // below receives the command as its value when the prompt is answered.
                        askForConfirmation("Press a key for " + Data.keybindingNames[command].Trim() + "...", "", "rebindKey_confirmed", -1, command, false, true, "", "", true, null, null, true, false, 900);
                    }
                    return true;

                case "rebindKey_confirmed":
                    {
                        // The key held when the prompt is answered is read from the keyboard
                        // state; only the first held key is bound, Escape binds nothing, and the
                        // options page is redrawn in every case so the row shows the outcome.
                        Keys[] pressed = Keyboard.GetState().GetPressedKeys();
                        if (pressed.Length > 0 && pressed[0] != Keys.Escape)
                        {
                            ControlsManager.I.bindKey(pressed[0], value, 0);
                            anyOptionChanged = true;
                        }
                        refreshOptionsWindow(false);
                    }
                    return true;

                case "clearKeybind_lm":
                    // The command in value loses its binding, and the page is redrawn so its row
                    // shows it unbound.
                    ControlsManager.I.unbindCommand(value);
                    anyOptionChanged = true;
                    refreshOptionsWindow(false);
                    return true;

                case "scrollKeybindUp_lm":
                    keybindsGrid.scroll(1);
                    return true;

                case "scrollKeybindDown_lm":
                    keybindsGrid.scroll(-1);
                    return true;

                case "keybindsGrid_scroll":
                    {
                        // visibleRows is how many whole rows fit in the grid's height, rows the
                        // number of commands listed. For example a height of 400 with cells of 36
                        // and borders of 4 fits 10 rows; with 25 commands the down arrow shows
                        // until the offset reaches 15.
                        int visibleRows = (int)(keybindsGrid.size.Y / (keybindsGrid.cellSize.Y + keybindsGrid.cellBorderSize.Y));
                        int rows = keybindsGrid.uiParts.Count / keybindsGrid.UIPartsPerCell;
                        options_keybinds.uiPartsDict["scrollKeybindUp"].visible = (int)IDnum > 0;
                        options_keybinds.uiPartsDict["scrollKeybindDown"].visible = (int)IDnum < rows - visibleRows;
                    }
                    return true;

                #endregion

                #region mods

                case "mainMenu_mods_lm":
                    {
                        // The mod buttons under the main buttons fold out and in.
                        bool show = !mainMenu.uiPartsDict["mainMenu_mods_local"].visible;
                        foreach (string sub in new string[] { "mainMenu_mods_browse", "mainMenu_mods_local", "mainMenu_mods_create", "mainMenu_mods_help", "mainMenu_mods_upload", "mainMenu_mods_editContent", "mainMenu_mods_editTags" })
                            mainMenu.uiPartsDict[sub].visible = show;
                    }
                    return true;

                case "mainMenu_mods_local_lm":
                case "mainMenu_mods_upload_lm":
                case "mainMenu_mods_editContent_lm":
                    openModsWindow();
                    return true;

                case "mainMenu_mods_editTags_lm":
                    // The listing's button names its mod; the main menu one opens the list.
                    if (value == "") openModsWindow();
                    else runModTask("editmodtags," + value);
                    return true;

                case "mainMenu_mods_newMod_name_value_lm":
                    // The task string is the task name and the mod name joined by a comma, the
                    // form runModTask passes to Tasker.
                    runModTask("uploadmod," + value);
                    return true;

                case "mainMenu_mods_editContent_value_lm":
                    runModTask("editmod," + value);
                    return true;

                case "mainMenu_mods_browse_lm":
                    runModTask("getmod");
                    return true;

                case "loadModPageInBrowser":
                    runModTask("loadModPageInBrowser");
                    return true;

                case "mainMenu_mods_help_lm":
                    openInShell(Globals.STEAM_MODDING_GUIDE_URL);
                    return true;

                case "mainMenu_mods_create_lm":
                    {
                        // A fresh local mod folder, "NewMod", "NewMod2" and so on.
                        string modName = "NewMod";
                        // n starts at 1 and is raised before use, so the first numbered name is
                        // NewMod2; for example with NewMod and NewMod2 present the loop stops at
                        // NewMod3.
                        int n = 1;
                        while (Directory.Exists(Data.filepath_ModData + modName))
                        {
                            n++;
                            modName = "NewMod" + n;
                        }
                        DataManager.createFolder(Data.filepath_ModData + modName);
                        // The mods window is opened or refreshed, so the new folder appears in its
                        // list.
                        openModsWindow();
                    }
                    return true;

                case "closeModMenu_lm":
                    // The current mod list is written before the window hides, so changes made in
                    // it are kept.
                    saveModChanges();
                    modsWindow.visible = false;
                    if (currentMode == gameMode.mainMenu)
                        pointButtonCursorAt(mainMenu, "mainMenu_mods", true);
                    return true;

                case "openModsFolder_lm":
                    openFolderInFileBrowser(Data.filepath_ModData);
                    return true;

                case "openFolder_lm":
                    openFolderInFileBrowser(value);
                    return true;

                case "openURL_lm":
                    openInShell(value);
                    return true;

                case "restartGame_lm":
                    // Mod changes are written before the restart so the restarted game reads them.
                    saveModChanges();
                    Game1.restartGame();
                    return true;

                case "checkboxToggled_mod":
                case "modsSelect_drag":
                    // Load order and enabled mods take effect after a restart.
                    saveModChanges();
                    ((Button)modsWindow.uiPartsDict["restartGame"]).disabled = false;
                    return true;

                case "moveModUp_lm":
                case "moveModDown_lm":
                    {
                        // from is the last grid row whose name is the mod in value, -1 when none
                        // is. Moving the top row up or the bottom row down reports false;
                        // otherwise, for example, moving row 2 down removes it and inserts it at
                        // 3, the order is saved and the restart button is enabled.
                        int from = -1;
                        for (int i = 0; i < modsGrid.uiParts.Count; i++)
                            if (modsGrid.uiParts[i].name == value) from = i;
                        int to = from + (action == "moveModUp_lm" ? -1 : 1);
                        if (from < 0 || to < 0 || to >= modsGrid.uiParts.Count) return false;
                        UIPart moved = modsGrid.uiParts[from];
                        modsGrid.uiParts.RemoveAt(from);
                        modsGrid.uiParts.Insert(to, moved);
                        saveModChanges();
                        ((Button)modsWindow.uiPartsDict["restartGame"]).disabled = false;
                    }
                    return true;

                case "modsSelect_scroll":
                case "terrainGrid_scroll":
                case "quickslotsGrid_scroll":
                    // Their sliders follow the grid's offset on their own.
                    return true;

                #endregion

                #region confirm window

                case "confirmYes_lm":
                    {
                        // A prompt without a yes action falls back to its closing action, so a
                        // message window that only has a closing action runs it on either button.
                        string yesAction = actionToUseOnConfirmation;
                        if (yesAction == "") yesAction = actionToUseOnConfirmationWindowClosed;
                        // The window hides before the follow-up runs, so a follow-up that opens a
                        // new confirm window is not hidden straight after.
                        confirmWindow.visible = false;
                        if (yesAction != "")
                            handleUIPartInput(yesAction, nameToUseOnConfirmation, IDToUseOnConfirmation, valueToUseOnConfirmation);
                    }
                    return true;

                case "confirmNo_lm":
                    confirmWindow.visible = false;
                    if (actionToUseOnConfirmationWindowClosed != "")
                        handleUIPartInput(actionToUseOnConfirmationWindowClosed, nameToUseOnConfirmation, IDToUseOnConfirmation, valueToUseOnConfirmation);
                    return true;

                case "sliderPrev_lm":
                    ((UISlider)confirmWindow.uiPartsDict["confirmSlider"]).changeNumAndHandleAction(-1);
                    return true;

                case "sliderNext_lm":
                    ((UISlider)confirmWindow.uiPartsDict["confirmSlider"]).changeNumAndHandleAction(1);
                    return true;

                case "sliderPrevMax_lm":
                    {
                        UISlider slider = (UISlider)confirmWindow.uiPartsDict["confirmSlider"];
                        // The step is the distance to the low end: for example num 7 and min 1
                        // give -6, landing the slider on its minimum in one call.
                        slider.changeNumAndHandleAction(-(int)(slider.num - slider.min));
                    }
                    return true;

                case "sliderNextMax_lm":
                    {
                        UISlider slider = (UISlider)confirmWindow.uiPartsDict["confirmSlider"];
                        // Likewise num 3 and max 10 give a step of 7, landing on the maximum.
                        slider.changeNumAndHandleAction((int)(slider.max - slider.num));
                    }
                    return true;

                case "buyItem_slider":
                    // The prompt is rebuilt for the new quantity, with its price.
                    tryToBuyAnItem(buyItem_containerToRemoveFrom, (int)IDnum, value, buySell_actorInventoryID != "", (int)fValue);
                    return true;

                case "sellItem_slider":
                    tryToSellAnItem(sellItem_containerToRemoveFrom, (int)IDnum, value, buySell_actorInventoryID != "", (int)fValue);
                    return true;

                case "buyItem_confirmed":
                    // IDnum is the slot stored with the prompt when it was opened.
                    buyItem((int)IDnum);
                    return true;

                case "sellItem_confirmed":
                    sellItem((int)IDnum);
                    return true;

                case "buyItem_ground_confirmed":
                    buyGroundItem();
                    return true;

                case "confirm_destroyHeldItem":
                    // Every non-empty slot of the held items is emptied, not only the first,
                    // before the sound plays.
                    for (int i = 0; i < heldItems.items.Length; i++)
                        if (heldItems.items[i] != null)
                            heldItems.removeItem(i, -1);
                    SoundManager.I.playSound("sfx_step_rand");
                    return true;

                case "fleeCombat_confirmed":
                    ZoneManager.I.exitCombatMode(false, true);
                    return true;

                case "resumeCombat":
                    // Zeroing the delay lets the next combat action start at once.
                    ZoneManager.I.delayUntilNextAction = 0;
                    return true;

                case "executeSelectedAction":
                case "confirmAction_lm":
                    // The caster comes from getActingActorID, so the same button works in action
                    // mode, in combat and in travel.
                    executeSelectedAction(getActingActorID(), selectedTargets);
                    return true;

                case "clearPreparedAction":
                case "cancelAction_lm":
                    clearPreparedAction(true, true);
                    return true;

                #endregion

                #region travel and combat commands

                case "toggleMap_lm":
                    // The map toggles: an open map closes, a closed one is rebuilt before it shows
                    // and is brought above the other windows.
                    if (minimapWindow.visible) closeMinimap();
                    else
                    {
                        refreshMinimap();
                        minimapWindow.visible = true;
                        UIManager.I.bringWindowToFront(minimapWindow);
                    }
                    return true;

                case "minimap_zoomIn_lm":
                    // Each click changes the zoom by 0.25, positive to zoom in and negative to
                    // zoom out.
                    refreshMinimap(-1, 0.25f);
                    return true;

                case "minimap_zoomOut_lm":
                    refreshMinimap(-1, -0.25f);
                    return true;

                case "minimap_toggleWorldMap_lm":
                    // The override flips which map the minimap shows, and the map is redrawn at
                    // once for it.
                    displayMapContainer2Override = !displayMapContainer2Override;
                    refreshMinimap();
                    return true;

                case "locBtn_lm":
                    {
                        // Clicking a place on the local map walks the party there.
                        Location loc = Game1.currentGameState.getLocation(name);
                        Actor player = ZoneManager.I.getPlayer();
                        // Walking by map only works in travel mode toward a place in the current
                        // zone; anything else reports false.
                        if (loc == null || player == null) return false;
                        if (currentMode != gameMode.travel || loc.zoneThisLocationIsIn != ZoneManager.I.z.ID) return false;
                        // The waypoint path becomes the player's autopilot; when no path is found
                        // an empty list is stored, giving the autopilot no steps, and the map
                        // closes either way.
                        playerAutopilot = ZoneManager.I.findPath_byWaypoint(player.positionTC, loc.xy);
                        if (playerAutopilot == null) playerAutopilot = new List<TileCoord>();
                        closeMinimap();
                    }
                    return true;

                case "examineMode_lm":
                case "examineMode_toggle":
                    examineMode = !examineMode;
                    // Leaving examine mode also clears what it set: the journal return flag, the
                    // item cursor and both highlights.
                    if (!examineMode)
                    {
                        returnToExamineModeAfterClosingJournal = false;
                        buttonCursor_itemMode = false;
                        highlightAnActor("");
                        highlightAnItem(null, null);
                    }
                    return true;

                case "toggleJournal_lm":
                    if (journalWindow.visible) closeJournal();
                    else refreshJournal(true);
                    return true;

                case "stashContainerButton_lm":
                case "toggleStashContainer_lm":
                case "toggleStashContainer_invViewKey":
                    // The pinned party inventories and stash open and close together.
                    pinAutoInventoryOpen = !pinAutoInventoryOpen;
                    // Closing hands true to closeAutoInventories; opening shows the player's
                    // inventory view, and the stash button is redrawn for the new state in both
                    // cases.
                    if (!pinAutoInventoryOpen) closeAutoInventories(true);
                    else inventoryView(ZoneManager.I.getPlayer());
                    update_stashContainerButton();
                    return true;

                case "stashContainerButton_itemRelease":
                case "container_stashBtn_itemRelease":
                case "container_cargoBtn_itemRelease":
                    // A release with nothing held reports false; otherwise the held item is
                    // offered to the stash or cargo and the case reports whether it was taken.
                    if (heldItems.numOfItem() <= 0) return false;
                    return trySendingHeldItemToStashCargo(heldItems.getItem(true));

                case "toggleFleetWindow_lm":
                    // This button opens the player's fleet; the portrait cases below open the
                    // fleet of the boat clicked.
                    if (fleetWindow.visible) close_fleetWindow();
                    else refresh_fleetWindow(FleetManager.I.getPlayerFleet());
                    return true;

                case "helpGem_lm":
                    // The help gem opens the journal on the page of the help label.
                    refreshJournal(true, getJournalEntryIDNum("label_help"));
                    return true;

                case "wait_lm":
                case "held_wait_lm":
                    wait_travelMode();
                    return true;

                case "moveButton_lm":
                case "moveButton_auto":
                    {
                        // The automatic move press does nothing while a tile is being chosen, so
                        // it cannot cancel an aimed action or a move in progress.
                        if (action == "moveButton_auto" && (selectingActionTile || selectingMoveTile)) return false;
                        string turnActor = ZoneManager.I.currentTurn;
                        // A second press while move tiles show takes them away again.
                        if (selectingMoveTile)
                        {
                            clearMovementTiles();
                            return true;
                        }
                        // A turn whose actor has moved already, or that canActor refuses, gets no
                        // tiles; any prepared action is put away before the move tiles show.
                        if (ZoneManager.I.currentTurnMoved || !canActor(turnActor, false, true)) return false;
                        clearPreparedAction(false, false);
                        showMovementTiles(turnActor);
                    }
                    return true;

                case "undoMove_lm":
                    if (!canUndoMovement()) return false;
                    undoMovement(ZoneManager.I.currentTurn);
                    return true;

                case "endButton_lm":
                    // Ending a turn takes two steps: this press shows the facing arrows, and
                    // picking an arrow sends endTurn_lm.
                    manualToggle_showFacingArrows = true;
                    showFacingArrows(true);
                    return true;

                case "endTurn_lm":
                case "facingArrowBG_lm":
                    {
                        // The repeat timer keeps one press from ending two turns in a row.
                        if (endTurnPreventRepeat_timer > 0) return false;
                        actor = ZoneManager.I.getCurrentActor();
                        if (actor == null || !actor.isControllable()) return false;
                        // Only endTurn_lm with a rotation in IDnum turns the actor; -1, or a click
                        // on the arrow background, keeps its facing.
                        if (action == "endTurn_lm" && IDnum != -1) actor.facingRot = IDnum;
                        hideFacingArrows();
                        clearPreparedAction(true, true);
                        ZoneManager.I.endCurrentTurn();
                    }
                    return true;

                case "endTurn_hover":
                    // The hovered arrow previews the facing the turn would end with.
                    actor = ZoneManager.I.getCurrentActor();
                    if (actor == null || !actor.isControllable()) return false;
                    actor.facingRot = IDnum;
                    return false;

                case "endTurn":
                    // Unlike endTurn_lm, this form checks neither the repeat timer nor who the
                    // current actor is.
                    ZoneManager.I.endCurrentTurn();
                    return true;

                case "enterFormationMode":
                    {
                        // Formation mode is not entered again while action mode is already on.
                        if (currentMode == gameMode.action) return false;
                        // The formation is set by the dummy actor swapping party members around,
                        // through the action that swaps its caster and target after a delay.
                        foreach (Action formationAction in Data.actions.Values)
                            if (formationAction.special.Contains(Action.specialProperty.swapCasterWithTarget_delay))
                            {
                                // The first action found with the delayed swap property is used;
                                // when no action has it, the case reports false.
                                setActionMode(formationAction.ID);
                                return true;
                            }
                    }
                    return false;

                case "endActionMode_formationPhase":
                    if (currentMode != gameMode.action) return false;
                    clearPreparedAction(true, true);
                    actionMode_action = "";
                    changeMode(gameMode.combat);
                    return true;

                case "quickslot_classAbilities_lm":
                    // A second click on the ability being aimed puts it away again.
                    if (selectingActionTile && actionToCast == name)
                        clearPreparedAction(true, true);
                    else
                        prepareToCastAction(value, name);
                    return true;

                case "quickslot_classAbilities_hover":
                    // The ability's tiles are previewed only when no tile is being chosen; like
                    // the other hovers this reports false.
                    if (selectingActionTile || selectingMoveTile) return false;
                    hoverAction_showTiles(name, value);
                    return false;

                case "classAbilities_lm":
                    // In the class window an ability is put on the quickslot bar.
                    tryMoveAbilToEarliestSlot(value, name);
                    reassignQuickslotAbilities(Game1.currentGameState.playerActorID);
                    return true;

                case "abilStartDrag":
                    // Dragging an ability puts away any prepared action before the drag goes on.
                    clearPreparedAction(false, false);
                    return true;

                case "swapGridItem":
                    // After the quickslot bar is reordered by dragging, the player's action
                    // list follows the new order.
                    if (name == "abilities") storeQuickslotOrder();
                    return true;

                #endregion

                #region windows

                case "closeWindow_lm":
                    // value is the window's name as carried by its close button; closeWindowByName
                    // finds the window.
                    closeWindowByName(value);
                    return true;

                case "bringWindowToFront":
                    UIManager.I.bringWindowToFront(name);
                    return true;

                case "favoredHand_pulseAnim":
                    assignFavoredHand("", (int)IDnum, true);
                    return true;

                case "viewChangeY_lm":
                case "viewChangeY_charstats_lm":
                    {
                        // A window at its hidden height is maximized and any other minimized; both
                        // go through the cases below with value naming the window.
                        Window w = getStatsWindow(value);
                        if (w == null) return false;
                        if (w.maxY == charStatsWindowHiddenHeight) handleUIPartInput("maximize_charStats", "", -1f, value, -1f);
                        else handleUIPartInput("minimize_charStats", "", -1f, value, -1f);
                    }
                    return true;

                case "maximize_charStats":
                case "minimize_charStats":
                    {
                        // The stats window sits on the bottom edge; minimized, its lowest part is
                        // held below the screen, maximized it shows whole.
                        Window w = getStatsWindow(value);
                        if (w == null) return false;
                        bool maximize = action == "maximize_charStats";
                        // minY and maxY are set equal, fixing the window at one height before
                        // alignWindow places it; the tooltip names the opposite change.
                        w.minY = maximize ? 0 : charStatsWindowHiddenHeight;
                        w.maxY = w.minY;
                        w.uiPartsDict["viewChangeY"].tooltip = maximize ? "Minimize" : "Maximize";
                        w.alignWindow();
                    }
                    return true;

                case "formationUp_lm":
                case "formationDown_lm":
                    {
                        actor = ZoneManager.I.getActor(value);
                        if (actor == null) return false;
                        // A portrait not in the party gives -1 here, which moveInPartyOrder
                        // ignores; moving the first member up aims at -1, clamped to 0, which
                        // changes nothing.
                        int from = Game1.currentGameState.partyActors.IndexOf(actor);
                        int to = from + (action == "formationUp_lm" ? -1 : 1);
                        moveInPartyOrder(from, to);
                    }
                    return true;

                case "formation_drag":
                    {
                        // IDnum is the dragged row and value the row it was dropped on; text that
                        // is not a number drops it at row 0, the front.
                        int to = 0;
                        int.TryParse(value, out to);
                        moveInPartyOrder((int)IDnum, to);
                    }
                    return true;

                case "portrait_lm":
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null) return false;
                    // A party member's portrait selects them: in combat only when
                    // canCombatSwapToActor allows the swap, outside combat by becoming the player
                    // actor. Anyone else's opens their stats window and points the camera at them.
                    if (actor.isControllable())
                    {
                        if (currentMode == gameMode.combat)
                        {
                            if (canCombatSwapToActor(actor, true, true)) setControllableActorAsCurrentCombatActor(value);
                        }
                        else changePlayerActor(value, false);
                    }
                    else
                    {
                        reassign_targetStatsWindow(value);
                        Game1.camera.pointCameraAt(actor.positionTC);
                    }
                    return true;

                case "portrait_rm":
                case "portrait_noHighlight_lm":
                case "portrait_noHighlight_rm":
                case "smallPortrait_lm":
                    actor = ZoneManager.I.getActor(value, true);
                    if (actor == null) return false;
                    // A ship's sheet is its fleet's window, anyone else's the class window.
                    if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat) refresh_fleetWindow(FleetManager.I.getFleet(actor));
                    else if (actor.isControllable()) reassign_classWindow(value, actor.actorClass, true);
                    else reassign_targetStatsWindow(value);
                    return true;

                case "portrait_hover":
                case "portrait_noHighlight_hover":
                    if (ZoneManager.I.getActor(value) == null) return false;
                    // Hovering only highlights the actor and reports false.
                    highlightAnActor(value);
                    return false;

                case "inventory_lm":
                case "inventory_cont_lm":
                    {
                        // name is the key that was pressed, IDnum the slot, value the actor.
                        actor = ZoneManager.I.getActor(value);
                        if (actor == null) return false;
                        Container inv = actor.inventory;
                        // A copy of the inventory reference is passed by ref, so
                        // interactWithContainer can reassign inv without touching actor.inventory;
                        // an empty name counts as a left click.
                        return interactWithContainer(ref inv, value, (int)IDnum, true, false, name == "" ? "lm" : name);
                    }

                case "charAdd_lm":
                    if (ZoneManager.I.getActor(targetStatsWindow_actor) == null) return false;
                    // The actor shown in the target stats window joins the party; the party list
                    // and the stats window are redrawn so their buttons show the change.
                    Game1.currentGameState.addToParty(targetStatsWindow_actor);
                    refresh_party_charSelectWindow();
                    reassign_targetStatsWindow(targetStatsWindow_actor);
                    return true;

                case "charRemove_lm":
                    if (ZoneManager.I.getActor(targetStatsWindow_actor) == null) return false;
                    Game1.currentGameState.removeFromParty(targetStatsWindow_actor, true);
                    refresh_party_charSelectWindow();
                    reassign_targetStatsWindow(targetStatsWindow_actor);
                    return true;

                case "charDismiss_lm":
                    actor = ZoneManager.I.getActor(targetStatsWindow_actor);
                    if (actor == null) return false;
                    // The prompt carries the actor's ID as value for the confirmed case below.
                    askForConfirmation("Dismiss " + actor.name + "?", "", "charDismiss_confirmed", -1, actor.ID, true, false, "", "", true, null, null, true, false, 900);
                    return true;

                case "charDismiss_confirmed":
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null) return false;
                    // A dismissed actor leaves the party, the barracks and the zone, and the stats
                    // window that showed them is hidden.
                    Game1.currentGameState.removeFromParty(value, false, true);
                    Game1.currentGameState.partyActors_barracks.Remove(actor);
                    ZoneManager.I.removeActor(value, false, true);
                    hide_targetStatsWindow(true);
                    refresh_party_charSelectWindow();
                    return true;

                case "toggleClassWindow_lm":
                    actor = ZoneManager.I.getActor(targetStatsWindow_actor);
                    if (actor == null) return false;
                    // The button toggles the class window for the target: it closes only when it
                    // already shows this same actor, otherwise it opens on the target's class.
                    if (classWindow.visible && classWindow_actorID == actor.ID) closeClassWindow();
                    else reassign_classWindow(actor.ID, actor.actorClass, true);
                    return true;

                case "charEdit_target_lm":
                    if (ZoneManager.I.getActor(targetStatsWindow_actor) == null) return false;
                    reassignCharEdit(charEditWindow, targetStatsWindow_actor);
                    return true;

                case "charEdit_lm":
                    {
                        // The fleet rows name their boat; the class window edits its actor.
                        string editID = value != "" ? value : classWindow_actorID;
                        if (ZoneManager.I.getActor(editID) == null) return false;
                        reassignCharEdit(charEditWindow, editID);
                    }
                    return true;

                case "reassign_charStatsWindow":
                    reassign_charStatsWindow(value);
                    return true;

                case "refreshTravelMode":
                    refreshTravelMode();
                    return true;

                case "clearMovementTiles":
                    clearMovementTiles();
                    return true;

                case "changePlayerActor":
                    changePlayerActor(value, false);
                    return true;

                #endregion

                #region class window

                case "closeClassWindow_lm":
                    closeClassWindow();
                    return true;

                case "expandClassWindow_lm":
                    toggle_classWindow_size(true);
                    return true;

                case "foldClassWindow_lm":
                    toggle_classWindow_size(false);
                    return true;

                case "showClassAbilities_lm":
                    switch_classWindow_group(true);
                    return true;

                case "showClassStats_lm":
                    switch_classWindow_group(false, true);
                    return true;

                case "showClassSupports_lm":
                    switch_classWindow_group(false, false, true);
                    return true;

                case "openClassWindow_lm":
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null) return false;
                    // name, when given, picks which class page opens; otherwise the actor's own
                    // class shows.
                    reassign_classWindow(value, name != "" ? name : actor.actorClass, true);
                    return true;

                case "unlockedExtraClassSlot":
                    // fValue counts slots from 1; playNewClassSlotFX takes the slot counted from
                    // 0.
                    playNewClassSlotFX((int)fValue - 1);
                    return true;

                case "changeClass_lm":
                case "changeSecondary_lm":
                case "changeClass3_lm":
                case "changeClass4_lm":
                    {
                        // The slot button toggles picking a class for that slot; the class icons
                        // that can be picked light up while it is on.
                        bool wasOn = (action == "changeClass_lm" && selectingNewClass) || (action == "changeSecondary_lm" && selectingNewSecondary)
                            || (action == "changeClass3_lm" && selectingNewClass3) || (action == "changeClass4_lm" && selectingNewClass4);
                        selectingNewClass = !wasOn && action == "changeClass_lm";
                        selectingNewSecondary = !wasOn && action == "changeSecondary_lm";
                        selectingNewClass3 = !wasOn && action == "changeClass3_lm";
                        selectingNewClass4 = !wasOn && action == "changeClass4_lm";
                    }
                    return true;

                case "changeClassWindow_lm":
                    {
                        actor = ZoneManager.I.getActor(classWindow_actorID);
                        bool picking = selectingNewClass || selectingNewSecondary || selectingNewClass3 || selectingNewClass4;
                        // A click that is not on a known class cancels any pick and redraws the
                        // window; it reports true only when a pick was on.
                        if (name == "" || !Data.actorClasses.ContainsKey(name))
                        {
                            selectingNewClass = selectingNewSecondary = selectingNewClass3 = selectingNewClass4 = false;
                            reassign_classWindow();
                            return picking;
                        }
                        if (picking && actor != null)
                        {
                            // The slot is the first pick set, in the order main, skillset, third,
                            // fourth.
                            int slot = selectingNewClass ? 0 : selectingNewSecondary ? 1 : selectingNewClass3 ? 2 : 3;
                            // A class that cannot go in the slot keeps the pick on and reports
                            // false.
                            if (!assignClassToSlot(actor, name, slot)) return false;
                            selectingNewClass = selectingNewSecondary = selectingNewClass3 = selectingNewClass4 = false;
                        }
                        // The window then shows the clicked class, whether or not it was assigned.
                        reassign_classWindow("", name);
                    }
                    return true;

                case "held_changeClassWindow_lm":
                    // Holding a class icon picks the class up, to be dropped on a class slot.
                    if (!Data.actorClasses.ContainsKey(name)) return false;
                    // The class and its icon are held like a dragged item; dropping it on a slot
                    // sends one of the heldRelease actions below.
                    heldValue = name;
                    heldValueType = heldType.actorClass;
                    heldTexture = Data.actorClasses[name].icon;
                    return true;

                case "changeClass_heldRelease":
                case "changeSecondary_heldRelease":
                case "changeClass3_heldRelease":
                case "changeClass4_heldRelease":
                    {
                        if (heldValueType != heldType.actorClass) return false;
                        actor = ZoneManager.I.getActor(classWindow_actorID);
                        // The class ID is copied before clearHeldValue empties heldValue, so the
                        // release still knows it; the held class is dropped even when the
                        // assignment then fails.
                        int slot = action == "changeClass_heldRelease" ? 0 : action == "changeSecondary_heldRelease" ? 1 : action == "changeClass3_heldRelease" ? 2 : 3;
                        string classID = heldValue;
                        clearHeldValue();
                        if (actor == null || !assignClassToSlot(actor, classID, slot)) return false;
                        reassign_classWindow("", classID);
                    }
                    return true;

                case "showClassLines":
                    {
                        // Drawn each frame for a class icon: the lines to its prerequisite
                        // classes show while the class is still locked for the shown actor.
                        if (!Data.actorClasses.ContainsKey(name)) return false;
                        actor = ZoneManager.I.getActor(classWindow_actorID);
                        // With no actor shown, locked stays false and no lines show.
                        bool locked = actor != null && !Data.actorClasses[name].isClassUsable(actor);
                        foreach (string prereq in Data.actorClasses[name].requiredStat)
                            if (prereq.EndsWith("_XP_total"))
                            {
                                // For example a prerequisite "abc_XP_total" loses its last nine
                                // characters, "_XP_total", giving the line name + "_abc";
                                // prerequisites not ending that way have no lines.
                                string lineName = name + "_" + prereq.Remove(prereq.Length - 9);
                                if (classWindow.uiPartsDict.ContainsKey(lineName))
                                    classWindow.uiPartsDict[lineName].visible = locked;
                            }
                    }
                    return false;

                case "charNext_lm":
                case "charPrev_lm":
                    {
                        // getNextPlayerActor steps +1 or -1 from the shown actor; the window then
                        // opens on the new actor's own class.
                        string nextID = getNextPlayerActor(classWindow_actorID, action == "charNext_lm" ? 1 : -1);
                        actor = ZoneManager.I.getActor(nextID);
                        if (actor == null) return false;
                        reassign_classWindow(nextID, actor.actorClass, true);
                    }
                    return true;

                case "rankUp_lm":
                    return rankUpInClassWindow(value);

                case "equipSupport_lm":
                    {
                        actor = ZoneManager.I.getActor(classWindow_actorID);
                        if (actor == null || !Data.supportAbilities.ContainsKey(value)) return false;
                        // The button toggles: an equipped ability, found by its slot, is
                        // unequipped; otherwise it is equipped, and a refusal plays the error
                        // sound and reports false.
                        int slot = actor.supportAbilities.IndexOf(value);
                        if (slot >= 0) actor.unequipSupportAbility(slot);
                        else if (!actor.equipSupportAbility(value, -1, true, false))
                        {
                            SoundManager.I.playSound("sfx_error");
                            return false;
                        }
                        // In combat a support change uses up the turn's action, and the flag marks
                        // that action as a change of class passives.
                        if (currentMode == gameMode.combat)
                        {
                            ZoneManager.I.currentTurnActed = true;
                            currentActionIsClassPassivesManipulation = true;
                        }
                        reassign_classWindow();
                    }
                    return true;

                case "support_lm":
                    // A class window support slot unequips its ability.
                    actor = ZoneManager.I.getActor(value);
                    // IDnum is the slot; one outside the actor's support list reports false.
                    if (actor == null || (int)IDnum < 0 || (int)IDnum >= actor.supportAbilities.Count) return false;
                    actor.unequipSupportAbility((int)IDnum);
                    reassign_classWindow();
                    return true;

                #endregion

                #region journal

                case "closeWindow_journal_lm":
                    closeJournal();
                    return true;

                case "journal_goal_lm":
                    showJournalEntry("label_help");
                    return true;

                case "journal_help_lm":
                    // The first help entry in the order of the collected entries is opened; with
                    // none collected the case reports false.
                    foreach (string e in Game1.currentGameState.kj)
                        if (Data.journalEntries.ContainsKey(e) && Data.journalEntries[e].category == JournalEntry.JournalCategory.help)
                        {
                            showJournalEntry(e);
                            return true;
                        }
                    return false;

                case "journal_notes_lm":
                    showJournalEntry("notes");
                    return true;

                case "journal_item_lm":
                case "journal_equipment_lm":
                case "journal_creature_lm":
                case "journal_class_lm":
                case "journal_artifact_lm":
                    // "journal_item_lm" opens the "label_item" page, and so on.
                    showJournalEntry("label_" + action.Substring(8, action.Length - 11));
                    return true;

                case "journal_gotoEntry_lm":
                    showJournalEntry(name);
                    return true;

                case "journal_next_lm":
                case "journal_prev_lm":
                    {
                        List<string> kj = Game1.currentGameState.kj;
                        int idx = currentJournalEntryNum;
                        if (action == "journal_next_lm")
                        {
                            // A pair of half pages is shown together, so it is stepped over as one.
                            if (idx + 1 < kj.Count && isHalfPage(kj[idx]) && isHalfPage(kj[idx + 1])) idx += 2;
                            else idx += 1;
                            // Past the last entry, or before the first, the page does not turn and
                            // the case reports false.
                            if (idx >= kj.Count) return false;
                        }
                        else
                        {
                            idx -= 1;
                            if (idx < 0) return false;
                            if (idx > 0 && isHalfPage(kj[idx]) && isHalfPage(kj[idx - 1])) idx -= 1;
                        }
                        refreshJournal(true, idx);
                        animateJournal(action == "journal_next_lm");
                    }
                    return true;

                case "journal_moveEntry1_lm":
                case "journal_moveEntry2_lm":
                    {
                        List<string> kj = Game1.currentGameState.kj;
                        // The second move button belongs to the right half page, whose entry is
                        // the shown index plus one. IDnum below 0 moves the entry one place
                        // earlier, otherwise later, and the journal opens moved by the same step.
                        int from = currentJournalEntryNum + (action == "journal_moveEntry2_lm" ? 1 : 0);
                        int to = from + (IDnum < 0 ? -1 : 1);
                        if (from >= kj.Count || to < 0 || to >= kj.Count) return false;
                        string moved = kj[from];
                        kj.RemoveAt(from);
                        kj.Insert(to, moved);
                        refreshJournal(true, Math.Max(0, currentJournalEntryNum + (to - from)));
                    }
                    return true;

                case "journal_deleteEntry1_lm":
                case "journal_deleteEntry2_lm":
                    {
                        List<string> kj = Game1.currentGameState.kj;
                        // After a delete the shown index stays, pulled back to the last entry when
                        // the list grew too short, and never below 0.
                        int idx = currentJournalEntryNum + (action == "journal_deleteEntry2_lm" ? 1 : 0);
                        if (idx >= kj.Count) return false;
                        kj.RemoveAt(idx);
                        refreshJournal(true, Math.Max(0, Math.Min(currentJournalEntryNum, kj.Count - 1)));
                    }
                    return true;

                case "journal_ask_lm":
                    // Asking the one we talk to about an entry.
                    if (!tryDialog(value)) return false;
                    closeJournal();
                    return true;

                case "journal_reorder_entry":
                    reorderJournalFromGrid();
                    return true;

                case "scrollJournalUp_lm":
                    ((UIGrid)journalWindow.uiPartsDict["grid_journal"]).scroll(1);
                    return true;

                case "scrollJournalDown_lm":
                    ((UIGrid)journalWindow.uiPartsDict["grid_journal"]).scroll(-1);
                    return true;

                case "grid_journal_scroll":
                    {
                        UIGrid journalGrid = (UIGrid)journalWindow.uiPartsDict["grid_journal"];
                        // Five parts per listed entry, two entries per row.
                        int rows = journalGrid.uiParts.Count / 10;
                        journalWindow.uiPartsDict["scrollJournalUp"].visible = (int)IDnum > 0;
                        // For example 45 parts make 4 rows; the down arrow shows while the offset
                        // is below 4 minus the page's line count.
                        journalWindow.uiPartsDict["scrollJournalDown"].visible = (int)IDnum < rows - numLinesPerLabelPage;
                    }
                    return true;

                #endregion

                #region dialog

                case "chooseDialogOption_lm":
                    {
                        // IDnum is the option's index in the current node; a click after the node
                        // ended, or an index out of range, reports false.
                        if (currentDialogNode == "" || !Data.dialogNodes.ContainsKey(currentDialogNode)) return false;
                        List<DialogOption> options = Data.dialogNodes[currentDialogNode].dialogOptions;
                        if ((int)IDnum < 0 || (int)IDnum >= options.Count) return false;
                        DialogOption option = options[(int)IDnum];
                        pointButtonCursorAt();
                        // The option's effects run first, then the player animates with the
                        // option's animation or idles, and only then does the dialog move to the
                        // next node, so the effects run while the option's own node is still
                        // current.
                        foreach (string effect in option.specialEffect)
                            DialogNode.executeSpecialDialogEffect(effect, currentActorTalkingTo, currentDialogNode);
                        Actor player = ZoneManager.I.getPlayer();
                        if (player != null)
                        {
                            if (option.animation != "") player.animator.Animate(option.animation);
                            else player.animateIdle();
                        }
                        changeToDialogNode(option.nextNodeID);
                    }
                    return true;

                case "noDialogOption_lm":
                    advanceDialog();
                    return true;

                case "advanceDialog":
                    advanceDialog();
                    return true;

                #endregion

                #region containers

                case "closeContainer_lm":
                    cUI = getContainerUIByName(value);
                    if (cUI == null) return false;
                    // Actor page containers close through their own path; other windows close by
                    // the container they show.
                    if (cUI.actorPageContainer) closeActorPageContainerUI();
                    else closeContainerUI(cUI.container);
                    return true;

                case "lootAll_lm":
                    {
                        cUI = getContainerUIByName(name);
                        if (cUI == null || cUI.container == null) return false;
                        // The current turn's actor loots in combat and the player otherwise; a
                        // missing looter reports false.
                        Actor looter = ZoneManager.I.combatMode ? ZoneManager.I.getCurrentActor() : ZoneManager.I.getPlayer();
                        if (looter == null) return false;
                        looter.equipContents(cUI.container);
                        SoundManager.I.playSound("sfx_step_rand");
                    }
                    return true;

                case "listMode_lm":
                    cUI = getContainerUIByName(name);
                    if (cUI == null) return false;
                    cUI.toggleListMode();
                    return true;

                case "organize_lm":
                    cUI = getContainerUIByName(name);
                    if (cUI == null) return false;
                    cUI.organizeContents();
                    return true;

                case "organize_sideStash_lm":
                    Game1.currentGameState.stashInventory.organizeItems();
                    return true;

                case "container_stashBtn_lm":
                case "openStash":
                    cUI = getContainerUIByName(value);
                    if (cUI == null) return false;
                    // The same window switches to show the stash at its place; the last argument
                    // keeps its close button shown or hidden as it was.
                    cUI.assignContainer(Game1.currentGameState.stashInventory, "", cUI.position, null, false, false, true, true, true, cUI.uiPartsDict["closeWindow"].visible);
                    return true;

                case "container_cargoBtn_lm":
                case "openCargo":
                    cUI = getContainerUIByName(value);
                    if (cUI == null) return false;
                    cUI.assignContainer(Game1.currentGameState.cargoInventory, "", cUI.position, null, false, false, true, true, true, cUI.uiPartsDict["closeWindow"].visible);
                    return true;

                case "container_crewItemBtn_lm":
                    cUI = getContainerUIByName(value);
                    if (cUI == null) return false;
                    // The window switches to the actor pages of the party.
                    cUI.assignContainer_asActorPage(Game1.currentGameState.partyActors, true);
                    return true;

                case "invOpenNew_lm":
                    // Shown on the party page when it was reached from the cargo tab: the cargo
                    // opens in a window of its own.
                    openContainerUI(Game1.currentGameState.cargoInventory);
                    return true;

                case "scrollMyWindowUp":
                case "scrollMyWindowDown":
                    {
                        // name is the slot part, "<window>_<slot>".
                        int cut = name.LastIndexOf('_');
                        // For example a part named box_12 gives the window name box. A window
                        // without a shown scrollbar reports false, and the case reports true only
                        // when the bar moved, so a scroll at either end of the list reports false.
                        if (cut < 0) return false;
                        cUI = getContainerUIByName(name.Substring(0, cut));
                        if (cUI == null || !cUI.uiPartsDict.ContainsKey("scrollbar") || !cUI.uiPartsDict["scrollbar"].visible) return false;
                        UISlider bar = (UISlider)cUI.uiPartsDict["scrollbar"];
                        float before = bar.num;
                        bar.changeNumAndHandleAction(action == "scrollMyWindowUp" ? -1 : 1);
                        return bar.num != before;
                    }

                #endregion

                #region fleet

                case "toggleFleetWindow_hover":
                    return false;

                case "fleetGrid_drag":
                    {
                        // IDnum is the dragged boat's row and value its target row, clamped to the
                        // fleet's boats; the fleet's own boat list takes the new order and the
                        // window is redrawn from it.
                        Fleet fleet = getShownFleet();
                        if (fleet == null) return false;
                        int to = 0;
                        int.TryParse(value, out to);
                        int from = (int)IDnum;
                        if (from < 0 || from >= fleet.boats.Count) return false;
                        to = Math.Max(0, Math.Min(to, fleet.boats.Count - 1));
                        Actor boat = fleet.boats[from];
                        fleet.boats.RemoveAt(from);
                        fleet.boats.Insert(to, boat);
                        refresh_fleetWindow(fleet);
                    }
                    return true;

                case "nextCrewBoat_lm":
                case "prevCrewBoat_lm":
                    {
                        // The first crew cell of a row keeps the row's crew scroll offset.
                        string row = name.Substring(action == "nextCrewBoat_lm" ? "nextCrewBoat".Length : "prevCrewBoat".Length);
                        UIActorContent firstCell = (UIActorContent)fleetGrid.uiPartsDict["b" + row + "_c0"];
                        firstCell.IDnum = Math.Max(0, firstCell.IDnum + (action == "nextCrewBoat_lm" ? 1 : -1));
                        refresh_fleetWindow(getShownFleet());
                    }
                    return true;

                case "trashBoat_lm":
                    actor = ZoneManager.I.getActor(value, true);
                    if (actor == null) return false;
                    askForConfirmation("Scrap " + actor.name + "?", "", "trashBoat_confirmed", -1, value, true, false, "", "", true, null, null, true, false, 900);
                    return true;

                case "sellBoat_lm":
                    actor = ZoneManager.I.getActor(value, true);
                    if (actor == null) return false;
                    // The price is the boat type's value times BOAT_SELL_MULT, cut to a whole
                    // number; the confirmed case computes it the same way.
                    askForConfirmation("Sell " + actor.name + " for $" + (int)(Data.actorTypes_array[actor.actorTypeIDnum].value * Globals.BOAT_SELL_MULT) + "?", "", "sellBoat_confirmed", -1, value, true, false, "", "", true, null, null, true, false, 900);
                    return true;

                case "trashBoat_confirmed":
                case "sellBoat_confirmed":
                    {
                        actor = ZoneManager.I.getActor(value, true);
                        if (actor == null) return false;
                        Fleet fleet = FleetManager.I.getFleet(actor);
                        // The money is paid before the boat leaves its fleet and the zone. A fleet
                        // still holding boats is redrawn; otherwise, or when the boat had no
                        // fleet, the window closes.
                        if (action == "sellBoat_confirmed")
                            Game1.currentGameState.money += (int)(Data.actorTypes_array[actor.actorTypeIDnum].value * Globals.BOAT_SELL_MULT);
                        if (fleet != null) fleet.removeBoat(actor);
                        ZoneManager.I.removeActor(value, false, false);
                        if (fleet != null && fleet.boats.Count > 0) refresh_fleetWindow(fleet);
                        else close_fleetWindow();
                    }
                    return true;

                case "portrait_crew_moveActor":
                    actor = ZoneManager.I.getActor(name, true);
                    if (actor == null) return false;
                    // After a crew member is moved, the window shows the fleet they now sail in.
                    refresh_fleetWindow(FleetManager.I.getFleet(actor));
                    return true;

                #endregion

                #region character creation and appearance

                case "chargenDone_lm":
                    // With allies in the party, creation goes on to a second phase for them; a
                    // lone character finishes at once.
                    if (Game1.currentGameState.partyActors.Count > 1) enter_chargen_phase2();
                    else finishChargen();
                    return true;

                case "chargenDone2_lm":
                    finishChargen();
                    return true;

                case "chargenBack_lm":
                    // The done button's action tells the phase: chargenDone2 means the allies'
                    // phase, so back returns to the player character; in the first phase back
                    // leaves for the main menu.
                    if ((charGenBGWindow.uiPartsDict["chargenDone"] as Button).action == "chargenDone2")
                    {
                        // Back from the allies to the player character.
                        enter_chargen();
                        charEdit1.visible = true;
                        // The title is centred by setting its left edge to half the window width
                        // less half the text's measured width.
                        charGenBGWindow.uiPartsDict["createText"].position.X = charGenBGWindow.size.X / 2f - Game1.fonts[charGenBGWindow.uiPartsDict["createText"].font].MeasureString(charGenBGWindow.uiPartsDict["createText"].text).X / 2f;
                    }
                    else
                    {
                        charGenBGWindow.visible = false;
                        charEdit1.visible = false;
                        Game1.goToMainMenu();
                    }
                    return true;

                case "head_change_lm":
                case "face_change_lm":
                case "legs_change_lm":
                case "skin_change_lm":
                case "cloth_change_lm":
                case "armor_change_lm":
                case "race_change_lm":
                case "custom_change_lm":
                    // For example "skin_change_lm" gives "skin"; value is the actor, and IDnum
                    // below 0 steps back instead of forward.
                    return changeAppearance(action.Remove(action.Length - "_change_lm".Length), value, IDnum < 0 ? -1 : 1);

                case "charEdit_entered":
                    {
                        // name is the editor window, value the typed name.
                        Window editWindow = getCharEditWindowByName(name);
                        if (editWindow == null) return false;
                        actor = ZoneManager.I.getActor(((UIActorContent)editWindow.uiPartsDict["portrait"]).value, true);
                        // A blank name is refused; the stored name is trimmed.
                        if (actor == null || value.Trim() == "") return false;
                        actor.name = value.Trim();
                    }
                    return true;

                case "customPart_entered":
                    {
                        actor = ZoneManager.I.getActor(((UIActorContent)charEditWindow.uiPartsDict["portrait"]).value);
                        if (actor == null) return false;
                        // The body part typed in customPart gets the entered sprite, and the
                        // editor is redrawn for the actor.
                        actor.setBodyPart(charEditWindow.uiPartsDict["customPart"].text, value);
                        reassignCharEdit(charEditWindow, actor.ID, false, false);
                    }
                    return true;

                case "pointButtonCursorAt_charEdit":
                case "pointButtonCursorAt_charEdit_noRestrict":
                    // The cursor is only moved when the button cursor is on or a pad is used.
                    if (!buttonCursorMode && !ControlsManager.I.padInsteadOfKeyboard) return false;
                    pointButtonCursorAt(charEditWindow, "head_next", action == "pointButtonCursorAt_charEdit");
                    return true;

                #endregion

                #region build mode

                case "saveZone_lm":
                    {
                        Zone zone = ZoneManager.I.z;
                        // saveZone takes the zone by ref, so it is passed through a local.
                        ZoneManager.I.saveZone(ref zone);
                    }
                    return true;

                case "openZoneFolder_lm":
                    openFolderInFileBrowser("Content/Data/ZoneData");
                    return true;

                case "textInput_entered":
                    // The zone name box renames the zone; other text boxes only matter while the
                    // trigger editor shows a trigger, where they save it, and otherwise report
                    // false.
                    if (name == "zoneNameInput")
                    {
                        if (value.Trim() == "") return false;
                        ZoneManager.I.z.rename(value.Trim());
                        return true;
                    }
                    if (buildTriggerWindow.visible && currentTrigger != null)
                    {
                        saveTriggerChanges();
                        return true;
                    }
                    return false;

                case "modifyZoneSize_lm":
                    {
                        // name picks the edge: plusX adds one column, minusY removes one row, and
                        // so on; other names change nothing.
                        int addX = name == "plusX" ? 1 : name == "minusX" ? -1 : 0;
                        int addY = name == "plusY" ? 1 : name == "minusY" ? -1 : 0;
                        ZoneManager.I.z.changeSize(addX, addY);
                    }
                    return true;

                case "moveZoneContents_lm":
                    {
                        // The offset is the old tile that becomes 0,0: moving up drops row 0.
                        int offX = name == "left" ? 1 : name == "right" ? -1 : 0;
                        int offY = name == "up" ? 1 : name == "down" ? -1 : 0;
                        // The size stays; only the contents shift. For example "left" gives offX
                        // 1, so old column 1 becomes column 0 and the old column 0 is dropped.
                        ZoneManager.I.z.setSize(ZoneManager.I.z.sizeX, ZoneManager.I.z.sizeY, offX, offY);
                    }
                    return true;

                case "undoZoneChange_lm":
                    undoZoneTerrainChange();
                    return true;

                case "toggleLight_lm":
                    ZoneManager.I.z.dark = !ZoneManager.I.z.dark;
                    return true;

                case "zoneEditor_lm":
                    if (zoneEditor.visible) zoneEditor.visible = false;
                    else
                    {
                        zoneEditor.setupEditor(ZoneManager.I.z, ZoneManager.I.z.ID);
                        zoneEditor.visible = true;
                        UIManager.I.bringWindowToFront(zoneEditor);
                    }
                    return true;

                case "modifyBrushSize_lm":
                    // 0 to 9, as the brush size keys keep it.
                    build_brushSize = Math.Min(9, Math.Max(0, build_brushSize + (name == "plus1" ? 1 : -1)));
                    buildTerrain_selectWindow.uiPartsDict["brushSize"].text = build_brushSize.ToString();
                    return true;

                case "assignBuild_lm":
                case "assignBuild_rm":
                    if (!buildTerrain_selectGrid.uiPartsDict.ContainsKey(name)) return false;
                    // Left click sets the left brush, right click the right. All outlines are
                    // cleared first and both brushes drawn again; when both are the same terrain,
                    // orange is written last and shows.
                    if (action == "assignBuild_lm") buildModeID_lm = name;
                    else buildModeID_rm = name;
                    // Left brush outlined lime green, right brush orange.
                    foreach (UIPart terrainButton in buildTerrain_selectGrid.uiParts)
                        terrainButton.outlineThickness = 0;
                    buildTerrain_selectGrid.uiPartsDict[buildModeID_lm].outlineColor = Color.LimeGreen;
                    buildTerrain_selectGrid.uiPartsDict[buildModeID_lm].outlineThickness = 1;
                    buildTerrain_selectGrid.uiPartsDict[buildModeID_rm].outlineColor = Color.Orange;
                    buildTerrain_selectGrid.uiPartsDict[buildModeID_rm].outlineThickness = 1;
                    return true;

                case "buildItem_misc_lm":
                case "buildItem_land_lm":
                case "buildItem_plant_lm":
                case "buildItem_furn_lm":
                case "buildItem_build_lm":
                case "buildItem_mech_lm":
                case "buildItem_weapon_lm":
                case "buildItem_armor_lm":
                case "buildItem_tool_lm":
                case "buildItem_overworld_lm":
                case "buildItem_hazard_lm":
                case "buildItem_actor_lm":
                    {
                        // One tab per category grid; "misc" is the general item grid.
                        string category = action.Substring(10, action.Length - 13);
                        // The category sits between "buildItem_" (10 characters) and "_lm":
                        // "buildItem_overworld_lm" gives "overworld" and so "gridOverworld"; only
                        // that grid stays visible.
                        string gridName = category == "misc" ? "gridItem" : "grid" + char.ToUpper(category[0]) + category.Substring(1);
                        foreach (string g in new string[] { "gridItem", "gridLand", "gridPlant", "gridFurn", "gridBuild", "gridMech", "gridWeapon", "gridArmor", "gridTool", "gridOverworld", "gridHazard", "gridActor" })
                            buildItem_selectWindow.uiPartsDict[g].visible = g == gridName;
                    }
                    return true;

                case "assignItem_lm":
                    if (!Data.itemTypes.ContainsKey(name)) return false;
                    // setHeldBuildItem empties the held items first, so the build cursor holds
                    // only this item, at its type's starting quantity.
                    setHeldBuildItem(new Item(name, Data.itemTypes[name].getStartingQuantity(), -1));
                    return true;

                case "assignItem_rm":
                    if (!Data.itemTypes.ContainsKey(name)) return false;
                    // The quantity window opens for the type; the case below takes the chosen
                    // quantity from IDnum and closes it by passing an empty type.
                    reassign_buildItem_quantitySelectWindow(name);
                    return true;

                case "assignItem_quantity_lm":
                    if (!Data.itemTypes.ContainsKey(value)) return false;
                    setHeldBuildItem(new Item(value, (int)IDnum, -1));
                    reassign_buildItem_quantitySelectWindow("");
                    return true;

                case "assignActor_lm":
                    if (!Data.actorPrefabs.ContainsKey(name)) return false;
                    // An actor already held is put back first; the new one is a clone of the
                    // prefab with a fresh ID from the zone.
                    if (heldActor != null) returnHeldActor();
                    heldActor = Actor.cloneActor(Data.actorPrefabs[name], ZoneManager.I.getUnusedActorID(name));
                    return true;

                case "addNewTrigger_lm":
                    {
                        // Edits of the trigger shown so far are saved before the window switches
                        // to the new one.
                        saveTriggerChanges();
                        // The new trigger's area is the single tile at the centre of the view.
                        TileCoord at = new TileCoord(Game1.camera.position);
                        Trigger t = new Trigger(at, at, new TriggerEffect("", "", "", 0, -1, -1, false, false, 0, "1"), false);
                        // A new trigger starts with tasks; effects are only offered once it has one.
                        t.triggerEffects.Clear();
                        // It takes a trigger number no other trigger of the zone uses, and the
                        // area index is reset to 0 before the window shows it.
                        t.numID = ZoneManager.I.z.getUnusedTriggerNum();
                        ZoneManager.I.z.triggers.Add(t);
                        indexOfTriggerAreaBeingAssigned = 0;
                        assignTriggerToWindow(t);
                    }
                    return true;

                case "deleteTrigger_lm":
                    if (currentTrigger == null) return false;
                    // The trigger is removed by its number and the editor is emptied.
                    ZoneManager.I.z.removeTrigger(currentTrigger.numID);
                    assignTriggerToWindow(null);
                    return true;

                case "testTrigger_lm":
                    {
                        if (currentTrigger == null) return false;
                        // The trigger is saved and a quicksave made before it runs. lastTaskStart
                        // is the largest delay of its tasks and effects; five seconds later a
                        // UIManager timer sends loadButton_lm with "Quicksave 1", which comes back
                        // through this switch and loads the game as it was. For example delays of
                        // 0, 2 and 3.5 reload after 8.5 seconds.
                        saveTriggerChanges();
                        DataManager.quicksave();
                        float lastTaskStart = 0;
                        foreach (TriggerTask task in currentTrigger.triggerTasks) lastTaskStart = Math.Max(lastTaskStart, task.delay);
                        foreach (TriggerEffect effect in currentTrigger.triggerEffects) lastTaskStart = Math.Max(lastTaskStart, effect.delay);
                        currentTrigger.executeTrigger(ZoneManager.I.getPlayer());
                        UIManager.I.timer(lastTaskStart + 5f, "loadButton_lm", "", -1, "Quicksave 1");
                    }
                    return true;

                case "saveToClipboard_trigger_lm":
                    if (currentTrigger == null) return false;
                    saveTriggerChanges();
                    // The trigger's text form goes to the system clipboard through SDL.
                    SDL2.SDL.SDL_SetClipboardText(currentTrigger.ToString());
                    return true;

                case "addNewTriggerTask_lm":
                    if (currentTrigger == null) return false;
                    saveTriggerChanges();
                    // New tasks and effects start blank, and the window is rebuilt to show the
                    // added row.
                    currentTrigger.triggerTasks.Add(new TriggerTask("", "", "", 0, false, false, false, false, "1"));
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "addNewTriggerEffect_lm":
                    if (currentTrigger == null) return false;
                    saveTriggerChanges();
                    currentTrigger.triggerEffects.Add(new TriggerEffect("", "", "", 0, -1, -1, false, false, 0, "1"));
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "pasteNewTriggerTask_lm":
                    // A paste adds a further copy, so the stored task can be pasted again
                    // unchanged.
                    if (currentTrigger == null || triggerTaskCopied == null) return false;
                    saveTriggerChanges();
                    currentTrigger.triggerTasks.Add(copyOf(triggerTaskCopied));
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "copyTriggerTask_lm":
                    if (currentTrigger == null || (int)IDnum < 0 || (int)IDnum >= currentTrigger.triggerTasks.Count) return false;
                    saveTriggerChanges();
                    // The copy is made now, so later edits to the task do not change what is
                    // pasted.
                    triggerTaskCopied = copyOf(currentTrigger.triggerTasks[(int)IDnum]);
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "duplicateTriggerTask_lm":
                    if (currentTrigger == null || (int)IDnum < 0 || (int)IDnum >= currentTrigger.triggerTasks.Count) return false;
                    saveTriggerChanges();
                    // The duplicate goes right after its source; IDnum is the row's index in the
                    // task list.
                    currentTrigger.triggerTasks.Insert((int)IDnum + 1, copyOf(currentTrigger.triggerTasks[(int)IDnum]));
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "removeTriggerTask_lm":
                    if (currentTrigger == null || (int)IDnum < 0 || (int)IDnum >= currentTrigger.triggerTasks.Count) return false;
                    saveTriggerChanges();
                    currentTrigger.triggerTasks.RemoveAt((int)IDnum);
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "duplicateTriggerEffect_lm":
                    {
                        if (currentTrigger == null || (int)IDnum < 0 || (int)IDnum >= currentTrigger.triggerEffects.Count) return false;
                        saveTriggerChanges();
                        TriggerEffect e = currentTrigger.triggerEffects[(int)IDnum];
                        // The effect is copied field by field into a new effect placed after the
                        // original.
                        currentTrigger.triggerEffects.Insert((int)IDnum + 1, new TriggerEffect(e.effectID, e.sValue, e.sValue2, e.fValue, e.xValue, e.yValue, e.bValue1, e.bValue2, e.delay, e.fReq));
                        assignTriggerToWindow(currentTrigger);
                    }
                    return true;

                case "removeTriggerEffect_lm":
                    if (currentTrigger == null || (int)IDnum < 0 || (int)IDnum >= currentTrigger.triggerEffects.Count) return false;
                    saveTriggerChanges();
                    currentTrigger.triggerEffects.RemoveAt((int)IDnum);
                    assignTriggerToWindow(currentTrigger);
                    return true;

                case "setTriggerEffectXY_lm":
                    {
                        // The coordinate set is the tile at the centre of the view.
                        if ((int)IDnum < 0 || (int)IDnum >= buildTriggerEffectGrid.uiParts.Count) return false;
                        UIGroup row = (UIGroup)buildTriggerEffectGrid.uiParts[(int)IDnum];
                        TileCoord at = new TileCoord(Game1.camera.position);
                        // The row's x and y boxes get the centre tile, then the trigger is saved
                        // from the rows so the numbers reach the effect.
                        row.uiPartsDict["xValue"].text = at.X.ToString();
                        row.uiPartsDict["yValue"].text = at.Y.ToString();
                        saveTriggerChanges();
                    }
                    return true;

                case "setTriggerTaskXY_lm":
                    {
                        if ((int)IDnum < 0 || (int)IDnum >= buildTriggerTaskGrid.uiParts.Count) return false;
                        UIGroup row = (UIGroup)buildTriggerTaskGrid.uiParts[(int)IDnum];
                        TileCoord at = new TileCoord(Game1.camera.position);
                        // For example data1 "a" with the view on tile 12,7 becomes "a,@X12,@Y7".
                        row.uiPartsDict["data1"].text += ",@X" + at.X + ",@Y" + at.Y;
                        saveTriggerChanges();
                    }
                    return true;

                case "setTriggerTaskTP_lm":
                    {
                        if ((int)IDnum < 0 || (int)IDnum >= buildTriggerTaskGrid.uiParts.Count) return false;
                        // A zone without travel points reports false; otherwise a code such as
                        // ",@TA3" is added to the task's first field.
                        string travelPoint = getTravelPointNearestToView();
                        if (travelPoint == "") return false;
                        UIGroup row = (UIGroup)buildTriggerTaskGrid.uiParts[(int)IDnum];
                        row.uiPartsDict["data1"].text += ",@T" + travelPoint;
                        saveTriggerChanges();
                    }
                    return true;

                case "dragTriggerEffect":
                case "dragTriggerTask":
                    // The grid has already moved its rows; saving row by row stores the new order.
                    saveTriggerChanges();
                    assignTriggerToWindow(currentTrigger);
                    return true;

                #endregion

                #region editors

                case "editPalette":
                    if (!Data.palettes.ContainsKey(name)) return false;
                    // The editor works on a new Palette made from the named one and stored in
                    // Data.editedPalette; IDnum is passed to setupEditor as is.
                    Data.editedPalette = new Palette(name);
                    paletteEditor.setupEditor(Data.editedPalette, name, (int)IDnum);
                    paletteEditor.visible = true;
                    UIManager.I.bringWindowToFront(paletteEditor);
                    return true;

                case "editEReaction_terrain_lm":
                    {
                        if (!Data.terrainTypes.ContainsKey(value)) return false;
                        List<ElementReaction> reactions = Data.terrainTypes[value].reactions;
                        // A greyed button past the last reaction adds a new one.
                        if ((int)IDnum >= reactions.Count) reactions.Add(new ElementReaction("", "", 1, 1, "", 0));
                        int index = Math.Min((int)IDnum, reactions.Count - 1);
                        eReactionEditor.setupEditor(reactions[index], value, index);
                        eReactionEditor.visible = true;
                        UIManager.I.bringWindowToFront(eReactionEditor);
                    }
                    return true;

                case "saveEditorChanges_lm":
                    if (value == "terrainType")
                    {
                        string s = "";
                        // Every loaded terrain type is written to one definitions file, a line
                        // each, skipping null entries.
                        foreach (TerrainType t in Data.terrainTypes.Values) if (t != null) s += t.ToString(false) + "\n";
                        DataManager.writeFile("Content/Data/SystemData/Definitions/terrainTypes", s, true);
                    }
                    else if (value == "palette")
                        DataManager.writeTexture("Content/Images/" + Globals.paletteFile, Game1.textures[Globals.paletteFile]);
                    return true;

                case "saveToClipboard_lm":
                    if (!Data.terrainTypes.ContainsKey(terrainTypeEditor.IDToEdit)) return false;
                    SDL2.SDL.SDL_SetClipboardText(Data.terrainTypes[terrainTypeEditor.IDToEdit].ToString(false));
                    return true;

                case "saveToClipboard_actor_lm":
                    actor = ZoneManager.I.getActor(actorEditor.IDToEdit);
                    if (actor == null) return false;
                    // The actor being edited is copied in its text form.
                    SDL2.SDL.SDL_SetClipboardText(actor.ToString());
                    return true;

                case "duplicateEditedType_lm":
                    {
                        if (!Data.terrainTypes.ContainsKey(terrainTypeEditor.IDToEdit)) return false;
                        TerrainType original = Data.terrainTypes[terrainTypeEditor.IDToEdit];
                        string newID = original.ID + "_copy";
                        // For example "grass_copy" is tried first, then "grass_copy2",
                        // "grass_copy3" and on; the new number is one past the highest number in
                        // use.
                        int n = 2;
                        while (Data.terrainTypes.ContainsKey(newID)) newID = original.ID + "_copy" + n++;
                        int newIDnum = 0;
                        foreach (TerrainType t in Data.terrainTypes.Values) if (t != null) newIDnum = Math.Max(newIDnum, t.IDnum + 1);
                        // Terrain types are told apart by their map colour, so the copy takes the
                        // nearest colour no type uses yet.
                        Color newColor = original.color;
                        // The blue channel goes up by one until no type has the colour; the byte
                        // cast wraps 255 back to 0.
                        while (Data.terrainTypesByColor.ContainsKey(newColor))
                            newColor = new Color(newColor.R, newColor.G, (byte)(newColor.B + 1), newColor.A);
                        // The copy is entered in all three lookups, by ID, by number and by
                        // colour, opened in the editor, and the terrain buttons are rebuilt to
                        // include it.
                        TerrainType copy = new TerrainType(original, newID, newIDnum, newColor);
                        Data.terrainTypes.Add(newID, copy);
                        Data.terrainTypes_array[newIDnum] = copy;
                        Data.terrainTypesByColor[newColor] = copy;
                        terrainTypeEditor.setupEditor(copy, newID);
                        refreshBuildTerrainSelectWindow();
                    }
                    return true;

                case "deleteEditedType_lm":
                    {
                        if (!Data.terrainTypes.ContainsKey(terrainTypeEditor.IDToEdit)) return false;
                        string id = terrainTypeEditor.IDToEdit;
                        // The brushes and the zone's tiles must keep pointing at a terrain that
                        // still exists.
                        if (id == buildModeID_lm || id == buildModeID_rm) return false;
                        foreach (Tile tile in ZoneManager.I.z.tiles) if (tile.terrainTypeID == id) return false;
                        TerrainType removed = Data.terrainTypes[id];
                        Data.terrainTypes.Remove(id);
                        // The number's slot is left empty, and the colour entry is removed only
                        // when it points at this same type.
                        Data.terrainTypes_array[removed.IDnum] = null;
                        if (Data.terrainTypesByColor.ContainsKey(removed.color) && Data.terrainTypesByColor[removed.color] == removed)
                            Data.terrainTypesByColor.Remove(removed.color);
                        terrainTypeEditor.visible = false;
                        refreshBuildTerrainSelectWindow();
                    }
                    return true;

                #endregion

                #region timers and scripted actions

                case "triggerEffect":
                    // name is the task type, value its text and IDnum its number.
                    Tasker.executeTask(new Task(name, value, "", IDnum), Game1.currentGameState.playerActorID);
                    return true;

                case "trigger":
                    {
                        Actor player = ZoneManager.I.getPlayer();
                        // Global triggers are looked up first, then the current zone's, both by
                        // name; an unknown name reports false.
                        if (Data.globalTriggers.ContainsKey(name)) Data.globalTriggers[name].executeTrigger(player);
                        else if (ZoneManager.I.z.getTrigger(name) != null) ZoneManager.I.z.getTrigger(name).executeTrigger(player);
                        else return false;
                    }
                    return true;

                case "sfx":
                    SoundManager.I.playSound(name);
                    return true;

                case "fx":
                    Camera.addFXtoQueue(name);
                    return true;

                case "modFame":
                    // value and fValue are passed on to modFame unchanged.
                    Game1.currentGameState.modFame(value, fValue);
                    return true;

                case "facingRot":
                    actor = ZoneManager.I.getActor(name);
                    if (actor == null) return false;
                    actor.facingRot = fValue;
                    return true;

                case "animate":
                    actor = ZoneManager.I.getActor(name);
                    if (actor == null) return false;
                    actor.animator.Animate(value);
                    return true;

                case "invisibleTimer":
                    actor = ZoneManager.I.getActor(name);
                    if (actor == null) return false;
                    // IDnum becomes the actor's invisible timer.
                    actor.invisibleTimer = IDnum;
                    return true;

                case "addDamageNumber":
                    // A status effect's number, shown once its effect has landed.
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null || !Data.avs.ContainsKey(name)) return false;
                    // The number is shown at the actor's position; name must be a known actor
                    // value or the case reports false.
                    UIManager.I.addDamageNumber(name, "", new HashSet<string>(), new HashSet<string>(), IDnum, actor.position);
                    return true;

                case "removeQuantity0Items":
                    ZoneManager.I.removeQuantity0Items();
                    return true;

                case "set_actorsAndActions_paused_false":
                    ZoneManager.I.actorsAndActions_paused = false;
                    return true;

                case "enterCombat":
                    actor = ZoneManager.I.getActor(name);
                    if (actor == null) return false;
                    // Combat starts at the actor's position, with IDnum as the size argument and
                    // the actor's ID passed on.
                    ZoneManager.I.enterCombatMode(actor.position, (int)IDnum, name);
                    return true;

                case "swapActors":
                    {
                        // name stood on the tile the caster (value) swaps onto.
                        Actor target = ZoneManager.I.getActor(name);
                        Actor caster = ZoneManager.I.getActor(value);
                        if (target == null || caster == null) return false;
                        TileCoord casterTC = caster.positionTC;
                        TileCoord targetTC = target.positionTC;
                        // Both tiles are read before either actor moves; the target moves first,
                        // then the caster.
                        ZoneManager.I.repositionActor(target, casterTC, true);
                        ZoneManager.I.repositionActor(caster, targetTC, true);
                    }
                    return true;

                case "moveActor":
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null) return false;
                    // IDnum and fValue are the target tile's x and y, cut to whole numbers.
                    ZoneManager.I.repositionActor(actor, new TileCoord((int)IDnum, (int)fValue), true);
                    return true;

                case "clearPartyPath":
                    clearPartyPath();
                    return true;

                case "bringPartyNear":
                    if (ZoneManager.I.getPlayer() == null) return false;
                    ZoneManager.I.bringPartyNear(ZoneManager.I.getPlayer().positionTC);
                    return true;

                case "reactZone200":
                    {
                        // Staggered batches of 200 rows of the zone react to the element; IDnum keeps
                        // the tiles that close to the centre out.
                        Element e;
                        if (!Enum.TryParse(name, out e)) return false;
                        // For example fValue 400 makes this batch rows 400 to 600; an IDnum below
                        // 0 counts as 0.
                        ZoneManager.I.reactZoneWithElement(e, (int)Math.Max(0, IDnum), 0, (int)fValue, (int)fValue + 200);
                    }
                    return true;

                case "applySpecialSpawn":
                    if (!Data.specialSpawns.ContainsKey(name)) return false;
                    ZoneManager.I.z.applySpecialSpawn(name, "");
                    return true;

                case "waitForDropdownScroll":
                    // Only a lock that lets a dropdown list scroll one step per wait.
                    return true;

                case "spawnFactionFleets_merchant":
                case "spawnFactionFleets_battle":
                    if (!Data.factions.ContainsKey(name)) return false;
                    // The action's ending picks merchant or battle fleets for the faction named in
                    // name.
                    Data.factions[name].tryToSpawnFleets(action == "spawnFactionFleets_merchant", action == "spawnFactionFleets_battle");
                    return true;

                case "retryLoadFog":
                    // The fog of a zone whose file was not written yet is tried once more.
                    if (!DataManager.checkIfFileExistsInSave("current", name + "_fog.png")) return false;
                    Game1.currentGameState.loadFogOfWarFromTex2D(DataManager.loadTexture2D("Content/SystemSaves/current/" + name + "_fog.png"), name);
                    return true;

                case "enterFleetCombat_timer":
                    {
                        // Once the fleet battle zone is in place, the enemy (and assisting)
                        // fleet's boats sail in at its B travel points, each on the nearest free
                        // tile, and combat starts around the enemy flagship (name), taking in
                        // every ship of the battle.
                        ZoneManager zm = ZoneManager.I;
                        // Boats take the zone's B travel points in turn, counted over both fleets:
                        // with 3 points and 5 boats, the 4th and 5th reuse the 1st and 2nd points
                        // and their facing. Without B points every boat starts from the zone's
                        // centre.
                        List<TileCoordAndRot> points = zm.getTravelPointSet(ItemType.specialProperty.travel_pointB, zm.z);
                        int boatNum = 0;
                        foreach (Fleet fleet in new Fleet[] { zm.enemyFleet, zm.assistFleet })
                        {
                            if (fleet == null) continue;
                            foreach (Actor boat in fleet.getBoats())
                            {
                                // Boats already in the zone keep their place and take no point.
                                if (zm.z.actors.ContainsKey(boat.ID)) continue;
                                TileCoord at = zm.z.getCenter();
                                if (points.Count > 0)
                                {
                                    at = new TileCoord(points[boatNum % points.Count]);
                                    boat.facingRot = points[boatNum % points.Count].rot;
                                }
                                // The search widens one ring at a time, up to 7 tiles out, for
                                // tiles the boat can occupy that hold no actor, and takes the
                                // nearest to the point; when none is found the boat stays on the
                                // point itself.
                                for (int r = 0; r < 8; r++)
                                {
                                    List<TileCoord> free = zm.getOccupiableTCWithin(at - TileCoord.One * r, at + TileCoord.One * r, boat);
                                    free.RemoveAll(t => zm.getActorAt(t) != null);
                                    if (free.Count == 0) continue;
                                    at = zm.getNearestTileCoord(free, at);
                                    break;
                                }
                                boat.positionTC = at;
                                zm.addActor(boat, true);
                                boatNum++;
                            }
                        }
                        // Boats are placed before combat starts, so they are in the zone when it
                        // begins; the zone's larger side is passed as the size.
                        Actor target = ZoneManager.I.getActor(name);
                        if (target == null) return false;
                        ZoneManager.I.enterCombatMode(target.position, Math.Max(ZoneManager.I.z.sizeX, ZoneManager.I.z.sizeY), name, true, true);
                    }
                    return true;

                case "addBoarder":
                    {
                        // A boarding crew member jumps over into the boarding zone; the player's
                        // own boarders join the party (the first one is the player), as the
                        // controllable actors already aboard did (ZoneManager.setupBoardingZone).
                        actor = ZoneManager.I.getActor(name, true);
                        if (actor == null) return false;
                        // A boarder not yet in the zone is added first. A controllable one joins
                        // the party once, and becomes the player actor only when none is set.
                        if (!ZoneManager.I.z.actors.ContainsKey(actor.ID)) ZoneManager.I.addActor(actor, true);
                        if (actor.controllable)
                        {
                            if (!Game1.currentGameState.partyActors.Contains(actor)) Game1.currentGameState.partyActors.Add(actor);
                            if (Game1.currentGameState.playerActorID == "") Game1.currentGameState.playerActorID = actor.ID;
                        }
                    }
                    return true;

                case "specialZoneSpeed":
                    // Only the first special zone is changed, with IDnum as the new value; with no
                    // special zone the case reports false.
                    if (ZoneManager.I.specialZones.Count == 0) return false;
                    ZoneManager.I.specialZones[0].speed = IDnum;
                    return true;

                case "specialZoneTargetPosX":
                    if (ZoneManager.I.specialZones.Count == 0) return false;
                    ZoneManager.I.specialZones[0].targetPosition.X = IDnum;
                    return true;

                case "specialZoneTargetPosY":
                    if (ZoneManager.I.specialZones.Count == 0) return false;
                    ZoneManager.I.specialZones[0].targetPosition.Y = IDnum;
                    return true;

                case "finishActorTween":
                    // At the end of a push the actor is settled on its new tile, whose reactions
                    // and triggers then fire.
                    actor = ZoneManager.I.getActor(value);
                    if (actor == null) return false;
                    ZoneManager.I.repositionActor(actor, actor.positionTC, true);
                    return true;

                case "boostFx":
                    // The boost shows on the actor as long as auto-move goes on.
                    actor = ZoneManager.I.getActor(name);
                    // Nothing is drawn once auto-move has ended or the actor is gone.
                    if (actor == null || !playerActor_autoMoveMode) return false;
                    Camera.addFXtoQueue("boostStartEffect", "White", actor.position, actor.facingRot, 1f, Vector2.Zero, Vector2.Zero, 1f);
                    return true;

                #endregion

                default:
                    // A tool tip hover or a mouse button nobody listens for does nothing. An action
                    // that names a Tasker task type runs that task, with the part's name and
                    // value as its texts and IDnum and fValue as its numbers.
                    Task.TaskType taskType;
                    // Hover actions never run as tasks; the action must match a TaskType member by
                    // name, and the member none is excluded.
                    if (!action.Contains("_hover") && Enum.TryParse(action, out taskType) && taskType != Task.TaskType.none)
                    {
                        // The task's texts are name then value and its numbers IDnum then fValue,
                        // and the case reports what Tasker returns.
                        Task task = new Task(action);
                        task.strings.Add(name);
                        task.strings.Add(value);
                        task.floats.Add(IDnum);
                        task.floats.Add(fValue);
                        return Tasker.executeTask(task, Game1.currentGameState.playerActorID);
                    }
                    // The procedural editors send their own window's name as the action of
                    // every field, with the field as name and the new text as value.
                    ProceduralEditorUI editor = getProceduralEditor(action);
                    if (editor != null)
                    {
                        // The value passes through editorValue first, so a checkbox on a flip
                        // field is stored as a flip.
                        editor.applyChangeTo(name, editorValue(editor, name, value));
                        return true;
                    }
                    // Anything else, including unhandled hovers and mouse buttons, reports false.
                    return false;
            }
        }

        #region helpers of handleUIPartInput_command

        /// <summary>How far a minimized stats window reaches below the bottom of the screen, as its setup places it.</summary>
        const int charStatsWindowHiddenHeight = 48;

        /// <summary>
        /// The options and the menu it was opened from: the escape menu in game, the main menu
        /// before a game.
        /// </summary>
        private void closeOptionsWindow()
        {
            // Focus goes back to whichever menu opened the options: in the escape menu that menu
            // shows again with the cursor on its options button.
            optionsWindow.visible = false;
            if (currentMode == gameMode.menu)
            {
                escMenuWindow.visible = true;
                pointButtonCursorAt(escMenuWindow, "openOptions", true);
            }
            else if (currentMode == gameMode.mainMenu)
                pointButtonCursorAt(mainMenu, "mainMenu_options", true);
        }

        /// <summary>
        /// Checks the named box of a group of option boxes and unchecks the rest; clicking the
        /// checked box keeps it checked.
        /// </summary>
        private void checkOnlyOneOptionBox(string checkedName, params string[] group)
        {
            // For example a click on normalAI checks it and unchecks easiestAI, easyAI, hardAI and
            // hardestAI.
            foreach (string boxName in group)
                ((UICheckbox)options_settings.uiPartsDict[boxName]).check = boxName == checkedName;
            anyOptionChanged = true;
        }

        /// <summary>The music plays at the volumes typed in the options until they are saved or cancelled.</summary>
        private void previewOptionsSongVolume()
        {
            // Text that is not a number gives 0. Music is divided by 200 and master by 100, so
            // with both boxes at 100 the song gets 0.5 and 1.
            float master = 0, music = 0;
            float.TryParse(options_settings.uiPartsDict["masterVolume"].text, out master);
            float.TryParse(options_settings.uiPartsDict["musicVolume"].text, out music);
            SoundManager.I.changeSongVolume(music / 200, master / 100);
        }

        private void openModsWindow()
        {
            // The list is rebuilt before the window shows, and the cursor is put on its close
            // button.
            refreshModWindow();
            modsWindow.visible = true;
            pointButtonCursorAt(modsWindow, "closeModMenu", true);
        }

        /// <summary>The workshop tasks need Steam; without it the player is told so.</summary>
        private void runModTask(string taskString)
        {
            if (!Globals.steamAPIInit)
            {
                askForConfirmation("Steam is not running.", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return;
            }
            // The task runs for the player actor, as the other UI tasks do.
            Tasker.executeTask(new Task(taskString), Game1.currentGameState.playerActorID);
        }

        private void openFolderInFileBrowser(string path)
        {
            // A missing folder is created first so there is always something to open; the shell is
            // given the full path.
            if (!Directory.Exists(path)) DataManager.createFolder(path);
            openInShell(Path.GetFullPath(path));
        }

        /// <summary>Opens a folder or web address with the system's own program for it.</summary>
        private void openInShell(string target)
        {
            // UseShellExecute lets the system choose the program for a folder or address; a
            // failure is logged and not rethrown, so a click never ends in an exception.
            if (string.IsNullOrEmpty(target)) return;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(target) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not open " + target + ": " + e.Message);
            }
        }

        /// <summary>The actor an aimed action is cast by: the dummy in action mode, the turn actor in combat, else the player.</summary>
        private string getActingActorID()
        {
            if (currentMode == gameMode.action) return Data.dummyActor.ID;
            if (ZoneManager.I.combatMode) return ZoneManager.I.currentTurn;
            return Game1.currentGameState.playerActorID;
        }

        /// <summary>
        /// Buys the item stored by tryToBuyAnItem(tc, item) off its tile: one unit of a stack, a
        /// whole non-stackable item. Money is taken last, once the item is in hand.
        /// </summary>
        private void buyGroundItem()
        {
            // The item and tile come from the prompt; either missing means nothing was offered.
            Item item = buyItem_ground_ItemToRemove;
            TileCoord tc = buyItem_ground_TileToRemoveFrom;
            if (item == null || tc == null) return;
            // A stackable item sells one unit at the price for one; any other item sells whole, at
            // the price for its quantity.
            int qty = Data.itemTypes[item.ID].stackable ? 1 : item.quantity;
            int price = (int)item.getBuyPrice(qty, true);
            if (price > Game1.currentGameState.money)
            {
                askForConfirmation("Not enough $...", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return;
            }
            // Nothing changes when the held items cannot take it.
            if (!heldItems.canItemFit(item, true)) return;
            Item bought;
            // A stack is split: the bought copy has the units and the ground stack keeps the rest.
            // Otherwise the item itself is taken off the tile.
            if (qty < item.quantity)
            {
                bought = new Item(item);
                bought.quantity = qty;
                item.quantity -= qty;
            }
            else
            {
                ZoneManager.I.z.getTileAt(tc).removeItem(item);
                bought = item;
            }
            if (!heldItems.addItem(bought)) return;
            // The tile is remembered, the money taken and the offer cleared, so a second confirm
            // finds nothing to buy.
            assignPreviousItemLocation(tc);
            Game1.currentGameState.money -= price;
            buyItem_ground_ItemToRemove = null;
        }

        private Window getStatsWindow(string windowName)
        {
            // The two stats windows are matched by name; any other name gives null.
            if (charStatsWindow != null && charStatsWindow.name == windowName) return charStatsWindow;
            if (targetStatsWindow != null && targetStatsWindow.name == windowName) return targetStatsWindow;
            return null;
        }

        /// <summary>
        /// Moves a party member to another place in the marching order; the one in front leads.
        /// </summary>
        private void moveInPartyOrder(int from, int to)
        {
            List<Actor> party = Game1.currentGameState.partyActors;
            // An unknown from is ignored; to is clamped, so moving the last member down changes
            // nothing.
            if (from < 0 || from >= party.Count) return;
            to = Math.Max(0, Math.Min(to, party.Count - 1));
            if (from == to) return;
            Actor moved = party[from];
            party.RemoveAt(from);
            party.Insert(to, moved);
            // For example moving the third member to the front makes them the player actor, since
            // the one in front leads.
            if (party[0].ID != Game1.currentGameState.playerActorID)
                changePlayerActor(party[0].ID, false);
            refresh_party_charSelectWindow();
            SoundManager.I.playSound("sfx_cloth2");
        }

        /// <summary>The quickslot bar's abilities, in their dragged order, become the player's action list.</summary>
        private void storeQuickslotOrder()
        {
            string playerID = Game1.currentGameState.playerActorID;
            Actor player = ZoneManager.I.getActor(playerID);
            // No player, or a boat as player, leaves the stored order alone.
            if (player == null || Data.actorTypes_array[player.actorTypeIDnum].iAmABoat) return;
            List<string> order = new List<string>();
            // Only ability parts count, in grid order; empty slots at the end are dropped, while
            // empty slots between abilities stay as empty strings.
            foreach (UIPart ui in abilities.uiParts)
                if (ui is ActionUI)
                    order.Add(((ActionUI)ui).action);
            while (order.Count > 0 && order[order.Count - 1] == "") order.RemoveAt(order.Count - 1);
            // The order replaces the player's stored action list and the bar is rebuilt from it.
            Game1.currentGameState.actionsOfPartyActors[playerID] = order;
            reassignQuickslotAbilities(playerID);
        }

        /// <summary>Closes the window whose close button carries the window's name.</summary>
        private void closeWindowByName(string windowName)
        {
            // The minimap has its own close. Any other name is looked up among the appearance
            // editors, then the procedural editors, then UIManager's windows; an unknown name does
            // nothing.
            if (windowName == "minimap")
            {
                closeMinimap();
                return;
            }
            Window w = getCharEditWindowByName(windowName);
            if (w == null) w = getProceduralEditor(windowName);
            if (w == null && UIManager.I.windowsDict.ContainsKey(windowName)) w = UIManager.I.windowsDict[windowName];
            if (w != null) w.visible = false;
        }

        private Window getCharEditWindowByName(string windowName)
        {
            foreach (Window w in new Window[] { charEditWindow, charEdit1, charEdit2, charEdit3, charEdit4 })
                if (w != null && w.name == windowName) return w;
            return null;
        }

        private ProceduralEditorUI getProceduralEditor(string editorName)
        {
            foreach (ProceduralEditorUI editor in new ProceduralEditorUI[] { terrainTypeEditor, actorEditor, zoneEditor, bodyEditor, eReactionEditor, paletteEditor })
                if (editor != null && editor.name == editorName) return editor;
            return null;
        }

        /// <summary>
        /// A checkbox of a SpriteEffects field reports "True"/"False"; the field takes the flip
        /// it stands for.
        /// </summary>
        private string editorValue(ProceduralEditorUI editor, string field, string value)
        {
            // Anything but the two checkbox words passes through unchanged.
            if (value != "True" && value != "False") return value;
            // The editor decides whose fields are searched; an editor not listed here, such as the
            // palette editor, passes its values through.
            Type edited = null;
            if (editor == terrainTypeEditor) edited = typeof(TerrainType);
            else if (editor == actorEditor) edited = typeof(Actor);
            else if (editor == zoneEditor) edited = typeof(Zone);
            else if (editor == bodyEditor) edited = typeof(BodyStructure);
            else if (editor == eReactionEditor) edited = typeof(ElementReaction);
            if (edited == null) return value;
            // The field is found by name with reflection; a SpriteEffects field gets
            // FlipHorizontally for True and None for False, as text.
            System.Reflection.FieldInfo f = edited.GetField(field);
            if (f != null && f.FieldType == typeof(SpriteEffects))
                return value == "True" ? SpriteEffects.FlipHorizontally.ToString() : SpriteEffects.None.ToString();
            return value;
        }

        private ContainerUI getContainerUIByName(string uiName)
        {
            // The first container window with the name wins; none gives null.
            foreach (ContainerUI c in containerUIs)
                if (c.name == uiName) return c;
            return null;
        }

        /// <summary>The fleet the fleet window shows, found through its first boat.</summary>
        private Fleet getShownFleet()
        {
            // fleetWindow_fleetActorID names a boat; when it no longer leads to an actor, the
            // player's fleet is shown.
            Actor boat = ZoneManager.I.getActor(fleetWindow_fleetActorID, true);
            if (boat == null) return FleetManager.I.getPlayerFleet();
            return FleetManager.I.getFleet(boat);
        }

        /// <summary>
        /// Gives the actor a class in one of its four class slots: 0 main, 1 skillset, 2 and 3 the
        /// extra classes. The class must be known and usable by the actor.
        /// </summary>
        private bool assignClassToSlot(Actor a, string classID, int slot)
        {
            // A class must be known to the game data, usable by the actor, and collected, unless
            // unlockAllClasses is set; a refusal plays the error sound and reports false.
            if (!Data.actorClasses.ContainsKey(classID)) return false;
            if (!Data.actorClasses[classID].isClassUsable(a) || (!Game1.currentGameState.knownClasses.Contains(classID) && !Globals.unlockAllClasses))
            {
                SoundManager.I.playSound("sfx_error");
                return false;
            }
            switch (slot)
            {
                // The main class and the skillset slot refuse the actor's current main class.
                case 0:
                    if (a.actorClass == classID) return false;
                    ActorClass.changeClass(a, classID);
                    break;
                case 1:
                    if (a.actorClass == classID) return false;
                    changeActorSecondaryClass(a, classID);
                    break;
                case 2:
                case 3:
                    {
                        // The extra slots take neither the main nor the secondary class. The
                        // slot's old class goes to assignNewChosenAbilToPlayerActor with the new
                        // one, and the slot's effect plays at 0 or 1.
                        if (a.actorClass == classID || a.secondaryClass == classID) return false;
                        string old = slot == 2 ? a.actorClass3 : a.actorClass4;
                        if (slot == 2) a.actorClass3 = classID;
                        else a.actorClass4 = classID;
                        ActorClass.assignNewChosenAbilToPlayerActor(a, classID, old);
                        playNewClassSlotFX(slot - 2);
                    }
                    break;
            }
            // Every successful change rebuilds the quickslot bar and plays the switch sound.
            reassignQuickslotAbilities(Game1.currentGameState.playerActorID);
            SoundManager.I.playSound("sfx_switchOption");
            return true;
        }

        /// <summary>
        /// Buys the next rank of an action or support ability with the class's XP, or of a stat
        /// with the class's stars. Build mode ranks up for free.
        /// </summary>
        private bool rankUpInClassWindow(string id)
        {
            Actor a = ZoneManager.I.getActor(classWindow_actorID);
            if (a == null || !Data.actorClasses.ContainsKey(classWindow_class)) return false;
            // Actions and supports cost the class's XP value; stats cost that value's name with
            // "_stars" added. An action's rank is the actor value named by its ID, a support's
            // only when the actor has that value, a stat's the count of ranks bought.
            string xpAV = Data.actorClasses[classWindow_class].actorValueXP;
            int rank = 0, cost;
            string costAV = xpAV;
            bool isAction = Data.actions.ContainsKey(id);
            if (isAction)
            {
                rank = (int)a.getActorValue(id, true, false);
                cost = Data.actions[id].getNextRankXPCost(a, rank);
            }
            else if (Data.supportAbilities.ContainsKey(id))
            {
                if (a.hasActorValue(id)) rank = (int)a.getActorValue(id, true, false);
                cost = Data.supportAbilities[id].getNextRankXPCost(a, rank);
            }
            else if (Data.avs.ContainsKey(id))
            {
                if (a.numRanksBought.ContainsKey(id)) rank = (int)a.numRanksBought[id];
                cost = Data.avs[id].getNextRankXPCost(rank);
                costAV = xpAV + "_stars";
            }
            else return false;

            // Outside build mode an actor without the cost value owns 0. For example with 120
            // owned and a cost of 150 the error plays and nothing is bought; with 200 owned, 150
            // is taken.
            if (currentMode != gameMode.build)
            {
                float owned = a.hasActorValue(costAV) ? a.getActorValue(costAV, true, false) : 0;
                if (owned < cost)
                {
                    SoundManager.I.playSound("sfx_error");
                    return false;
                }
                a.modifyAV(costAV, -cost);
            }
            // The ID's own value rises by one and the bought ranks are counted, starting at 1 the
            // first time.
            a.modifyAV(id, 1);
            if (a.numRanksBought.ContainsKey(id)) a.numRanksBought[id] += 1;
            else a.numRanksBought.Add(id, 1);
            // A newly learned ability goes on the quickslot bar.
            if (isAction && rank == 0) tryMoveAbilToEarliestSlot(a.ID, id);
            reassignQuickslotAbilities(Game1.currentGameState.playerActorID);
            reassign_classWindow();
            SoundManager.I.playSound("sfx_switchOption");
            return true;
        }

        private bool isHalfPage(string entry)
        {
            // An unknown entry is never a half page.
            return Data.journalEntries.ContainsKey(entry) && Data.journalEntries[entry].halfPage;
        }

        private void showJournalEntry(string entry)
        {
            // An index at or past the end of the collected entries opens nothing.
            int idx = getJournalEntryIDNum(entry);
            if (idx >= Game1.currentGameState.kj.Count) return;
            refreshJournal(true, idx);
        }

        /// <summary>
        /// After an entry of a label page's list is dragged, the entries of that list take their
        /// new order within the collected entries.
        /// </summary>
        private void reorderJournalFromGrid()
        {
            // Only grid entries that are also collected count. The places those entries held are
            // sorted and refilled in the grid's order, so other entries keep theirs. For example
            // with a, b, c, d collected and the grid listing d then b, places 1 and 3 get d and b:
            // a, d, c, b.
            UIGrid journalGrid = (UIGrid)journalWindow.uiPartsDict["grid_journal"];
            List<string> newOrder = new List<string>();
            // Each listed entry is five parts; the first is its title button, named after it.
            for (int i = 0; i < journalGrid.uiParts.Count; i += journalGrid.UIPartsPerCell)
                if (Game1.currentGameState.kj.Contains(journalGrid.uiParts[i].name))
                    newOrder.Add(journalGrid.uiParts[i].name);
            List<int> places = new List<int>();
            foreach (string e in newOrder) places.Add(Game1.currentGameState.kj.IndexOf(e));
            places.Sort();
            for (int i = 0; i < places.Count; i++)
                Game1.currentGameState.kj[places[i]] = newOrder[i];
        }

        /// <summary>
        /// Ends character creation: the windows close and play begins. "Skip intro" is stored as a
        /// global variable for the game's own scripts.
        /// </summary>
        private void finishChargen()
        {
            // The flag is stored as 1 or 0, and ENABLE_INTRO_SKIP_ALWAYS forces it to 1.
            bool skipIntro = ((UICheckbox)charGenBGWindow.uiPartsDict["skipIntro"]).check || Globals.ENABLE_INTRO_SKIP_ALWAYS;
            Game1.currentGameState.setGlobalVar("skipIntro", skipIntro ? 1 : 0);
            charGenBGWindow.visible = false;
            charEdit1.visible = false;
            charEdit2.visible = false;
            charEdit3.visible = false;
            charEdit4.visible = false;
            // Fog drawing follows the zone's own setting before play starts.
            Game1.camera.drawFogOfWar = ZoneManager.I.z.showFogOfWar;
            Game1.goToGameplayMode();
        }

        /// <summary>
        /// Steps one appearance choice of an actor forwards or back and shows it in its editor.
        /// part is "head", "face", "legs", "skin", "cloth", "armor", "race" or "custom".
        /// </summary>
        private bool changeAppearance(string part, string actorID, int step)
        {
            Actor a = ZoneManager.I.getActor(actorID, true);
            if (a == null) return false;
            ActorType t = Data.actorTypes_array[a.actorTypeIDnum];
            Window editWindow = getCharEditWindow(actorID);
            switch (part)
            {
                case "head":
                case "face":
                case "legs":
                    // A part the type has no sprites for reports false; getNextInList steps from
                    // the current sprite, or from "" when the actor lacks the part.
                    if (!t.bodyPartSprites.ContainsKey(part) || t.bodyPartSprites[part].Count == 0) return false;
                    a.setBodyPart(part, Data.getNextInList(t.bodyPartSprites[part], a.bodyParts.ContainsKey(part) ? a.bodyParts[part].sprite : "", step));
                    break;
                case "custom":
                    {
                        // The custom part's name is read from the editor's text box, and the
                        // chosen sprite's name is written back into custom_name.
                        if (editWindow == null) return false;
                        string bodyPart = editWindow.uiPartsDict["customPart"].text;
                        if (!t.bodyPartSprites.ContainsKey(bodyPart) || t.bodyPartSprites[bodyPart].Count == 0) return false;
                        string sprite = Data.getNextInList(t.bodyPartSprites[bodyPart], a.bodyParts.ContainsKey(bodyPart) ? a.bodyParts[bodyPart].sprite : "", step);
                        a.setBodyPart(bodyPart, sprite);
                        editWindow.uiPartsDict["custom_name"].text = sprite;
                    }
                    break;
                case "skin":
                    if (t.skinPalettes.Count == 0) return false;
                    a.skinPalette = Data.getNextInList(t.skinPalettes, a.skinPalette, step);
                    break;
                case "cloth":
                    // Cloth and armour palettes come from the lists the player may use, not from
                    // the actor type.
                    a.clothPalette = Data.getNextInList(Data.playerUsable_clothPalettes, a.clothPalette, step);
                    break;
                case "armor":
                    a.armorPalette = Data.getNextInList(Data.playerUsable_armorPalettes, a.armorPalette, step);
                    break;
                case "race":
                    {
                        // The races a player may be are the actor types marked player-unlockable.
                        List<string> races = new List<string>();
                        foreach (ActorType type in Data.actorTypes.Values)
                            if (type != null && type.playerUnlockable) races.Add(type.ID);
                        if (races.Count == 0) return false;
                        ActorType.changeType(a, Data.getNextInList(races, a.actorTypeID, step), true, true);
                    }
                    break;
                default:
                    return false;
            }
            // The editor is redrawn; a race change, or any change during character creation,
            // passes true as the third argument, and the close button keeps its current
            // visibility.
            if (editWindow != null)
                reassignCharEdit(editWindow, actorID, part == "race" || currentMode == gameMode.chargen, false, editWindow.uiPartsDict["closeWindow"].visible);
            return true;
        }

        private void setHeldBuildItem(Item item)
        {
            // Every held item is cleared first, so the new item is the only one held.
            for (int i = 0; i < heldItems.items.Length; i++)
                if (heldItems.items[i] != null)
                    heldItems.removeItem(i, -1);
            heldItems.addItem(item);
        }

        private TriggerTask copyOf(TriggerTask t)
        {
            // The copy is a new TriggerTask made from the same fields.
            return new TriggerTask(t.effectID, t.data1, t.data2, t.delay, t.b1, t.b2, t.b3, t.b4, t.fReq);
        }

        /// <summary>
        /// The travel point nearest the centre of the view, as "A3" (set letter A to D, then its
        /// number), or "" when the zone has none.
        /// </summary>
        private string getTravelPointNearestToView()
        {
            // Each of the 4 sets A to D is checked for points 1 to 10, and points getNearestItem
            // does not find are skipped. For example when A3 and C7 exist and the view centre is
            // nearer C7, the result is "C7"; a tie keeps the point checked first.
            TileCoord center = new TileCoord(Game1.camera.position);
            string best = "";
            float bestDist = float.MaxValue;
            string sets = "ABCD";
            for (int set = 0; set < 4; set++)
                for (int point = 1; point <= 10; point++)
                {
                    ItemType.specialProperty spec = ItemType.getTravelPoint(point, set);
                    if (ZoneManager.I.getNearestItem(TileCoord.One, 999, "", spec, point + 1) == null) continue;
                    TileCoordAndRot tp = ZoneManager.I.getTravelPoint(point, set);
                    float dist = Vector2.Distance(new Vector2(tp.X, tp.Y), center.ToVector2());
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        best = sets[set].ToString() + point;
                    }
                }
            return best;
        }

        /// <summary>The build terrain window is built again, so a changed terrain list shows.</summary>
        private void refreshBuildTerrainSelectWindow()
        {
            // Visibility and position are taken before the window is removed and rebuilt, then set
            // on the new window so it stays where it was.
            bool visible = buildTerrain_selectWindow.visible;
            Vector2 position = buildTerrain_selectWindow.position;
            UIManager.I.removeWindow(buildTerrain_selectWindow);
            setup_buildTerrainSelectWindow();
            buildTerrain_selectWindow.visible = visible;
            buildTerrain_selectWindow.position = position;
        }

        #endregion
    }
}
