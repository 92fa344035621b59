/*
 * Shows, hides and lays out the in-game overlay windows, and builds the mod list screen.
 * setEscMenuVisibility shows or hides the escape menu and slides its background info panels on or
 * off screen with tweens. The two *_everyFrame methods reset button states and window visibility
 * from zone, fleet, combat and global-variable state. refreshTravelMode and
 * refreshTravelInfoWindow re-point the player's panels and then call those per-frame refreshes.
 * refreshModWindow clears the mods grid and calls addNewModListing once per local mod folder.
 * saveModChanges later reads each row's hidden modID text and checkbox back in grid order,
 * rebuilds DataManager.modInfos from them and writes mods.ini.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;
using Steamworks;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Shows or hides the escape menu and, when alsoAffectBG is true, its background window and
        /// panels. Panels being shown are tweened to on-screen targets and have their dynamic texts
        /// forced to reassign. Panels being hidden are moved straight to just past a screen edge,
        /// so the next show tweens them back in from outside. The menu is always hidden while in
        /// main-menu mode.
        /// </summary>
        public void setEscMenuVisibility(
            bool visible,
            bool leftInfoVisible,
            bool rightInfoVisible = false,
            bool alsoAffectBG = true
        )
        {
            // Both info-panel flags are overwritten here whatever the caller passed, so below this
            // point the left and right panels always take their hidden branch.
            leftInfoVisible = false;
            rightInfoVisible = false;

            // Achievements are tried only on a hidden-to-shown change of the menu, and only once a
            // game has been loaded and a game state exists.
            if (escMenuWindow.visible == false && visible == true)
                if (Game1.firstGameLoaded)
                    if (Game1.currentGameState != null)
                        Game1.currentGameState.tryAllAchievements();

            // In main-menu mode the request is overridden, so the escape menu and (with
            // alsoAffectBG) the bottom panel end up hidden even when visible is true.
            if (currentMode == Tactics.InputManager.gameMode.mainMenu)
                visible = false;

            escMenuWindow.visible = visible;

            if (alsoAffectBG)
            {
                // The background stays up while the menu or either side panel is shown.
                escMenuBGWindow.visible = visible || leftInfoVisible || rightInfoVisible;
                // The bottom panel is only marked visible when the game state reports a current
                // location.
                escMenuBGWindow.uiPartsDict[
                    "bottomInfoPanel"
                ].visible = Game1.currentGameState.getCurrentLocation() != null;
                // The left panel's visibility follows the flag, and its position is handled just
                // below.
                escMenuBGWindow.uiPartsDict["leftInfoPanel"].visible = leftInfoVisible;
                if (leftInfoVisible)
                {
                    // Slides the left panel in to x = 0, keeping its current Y.
                    UIManager.I.tween(
                        escMenuBGWindow.uiPartsDict["leftInfoPanel"],
                        950,
                        new Vector2(
                            0,
                            escMenuBGWindow.uiPartsDict["leftInfoPanel"].position.Y
                        ),
                        null,
                        0,
                        false,
                        -1,
                        false
                    );
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "leftInfoPanel"
                    ]).uiPartsDict["f1"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "leftInfoPanel"
                    ]).uiPartsDict["f2"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "leftInfoPanel"
                    ]).uiPartsDict["f3"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "leftInfoPanel"
                    ]).uiPartsDict["f4"]).forceReassign();
                }
                else
                {
                    // Parks the panel exactly its own width left of the screen edge; for example,
                    // a width of 300 gives x = -300, which is the start point of the next
                    // slide-in.
                    escMenuBGWindow.uiPartsDict["leftInfoPanel"].position.X =
                        -escMenuBGWindow.uiPartsDict["leftInfoPanel"].size.X;
                }
                // The right panel mirrors the left one, but also reassigns the extra "frank" text
                // when shown.
                escMenuBGWindow.uiPartsDict["rightInfoPanel"].visible = rightInfoVisible;
                if (rightInfoVisible)
                {
                    // The target X puts the panel flush with the right edge; for example, a
                    // 1920-wide screen and a 400-wide panel give x = 1520.
                    UIManager.I.tween(
                        escMenuBGWindow.uiPartsDict["rightInfoPanel"],
                        950,
                        new Vector2(
                            Game1.screenRectangle.Width
                                - escMenuBGWindow.uiPartsDict["rightInfoPanel"].size.X,
                            escMenuBGWindow.uiPartsDict["rightInfoPanel"].position.Y
                        ),
                        null,
                        0,
                        false,
                        -1,
                        false
                    );
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "rightInfoPanel"
                    ]).uiPartsDict["f1"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "rightInfoPanel"
                    ]).uiPartsDict["f2"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "rightInfoPanel"
                    ]).uiPartsDict["f3"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "rightInfoPanel"
                    ]).uiPartsDict["f4"]).forceReassign();
                    ((UIDynamicText)((UIGroup)escMenuBGWindow.uiPartsDict[
                        "rightInfoPanel"
                    ]).uiPartsDict["frank"]).forceReassign();
                }
                else
                {
                    // Parks the panel at x = screen width, just past the right edge.
                    escMenuBGWindow.uiPartsDict["rightInfoPanel"].position.X =
                        Game1.screenRectangle.Width;
                }
                // The top and bottom panels follow the menu's own visibility, not the side-panel
                // flags.
                if (visible)
                {
                    // The target Y leaves a 46-pixel gap under the panel; for example, a 1080-high
                    // screen and a 200-high panel give y = 1080 - 200 - 46 = 834.
                    UIManager.I.tween(
                        escMenuBGWindow.uiPartsDict["bottomInfoPanel"],
                        850,
                        new Vector2(
                            escMenuBGWindow.uiPartsDict["bottomInfoPanel"].position.X,
                            Game1.screenRectangle.Height
                                - escMenuBGWindow.uiPartsDict["bottomInfoPanel"].size.Y
                                - 46
                        ),
                        null,
                        0,
                        false,
                        -1,
                        false
                    );
                    // The top panel slides in only when either quest-log global string is set to
                    // something other than "0". When neither is set it is not moved and keeps
                    // whatever position it last had.
                    if (
                        Game1.currentGameState.getGlobalVar_string("questLog") != "0"
                        || Game1.currentGameState.getGlobalVar_string("questLogImage") != "0"
                    )
                    {
                        // The height is reset to 110 on every show. It grows to 184 when a
                        // quest-log image is present, so the hidden position computed below
                        // depends on the last height used.
                        escMenuBGWindow.uiPartsDict["topInfoPanel"].size.Y = 110;
                        if (Game1.currentGameState.getGlobalVar_string("questLogImage") != "0")
                            escMenuBGWindow.uiPartsDict["topInfoPanel"].size.Y = 110 + 74;
                        // Slides the top panel down to y = 0, keeping its X.
                        UIManager.I.tween(
                            escMenuBGWindow.uiPartsDict["topInfoPanel"],
                            850,
                            new Vector2(
                                escMenuBGWindow.uiPartsDict["topInfoPanel"].position.X,
                                0
                            ),
                            null,
                            0,
                            false,
                            -1,
                            false
                        );
                    }
                }
                else
                {
                    // Parks the bottom panel at the screen height, just below the visible area.
                    escMenuBGWindow.uiPartsDict["bottomInfoPanel"].position.Y =
                        Game1.screenRectangle.Height;
                    // Parks the top panel its full height plus 14 above the screen; for example, a
                    // height of 110 gives y = -124, and a height of 184 gives y = -198.
                    escMenuBGWindow.uiPartsDict["topInfoPanel"].position.Y =
                        -escMenuBGWindow.uiPartsDict["topInfoPanel"].size.Y - 14;
                }
            }
        }

        /// <summary>
        /// Recomputes the travel info window's button states on every call. Each button is
        /// re-enabled first and then disabled again by the rules below, so a disabled state lasts
        /// only as long as its cause. This method only ever sets the window hidden, never visible.
        /// </summary>
        public void refreshTravelUI_everyFrame()
        {
            // The window is hidden before any early return, so the hideTravelUI variable and the
            // loading state both leave it hidden and skip the button updates.
            travelInfoWindow.visible = false;
            if (Game1.currentGameState.getGlobalVar("hideTravelUI") > 0)
                return;
            if (Game1.currentGameMode == Game1.GameMode.Loading)
                return;

            if (ZoneManager.I.getPlayer(false, false) != null)
            {
                // While a player exists and neither quickslots nor char stats are hidden, the
                // window is set hidden again, which leaves it as it already was.
                if (hideQuickslots == false && hideCharstats == false)
                    travelInfoWindow.visible = false;
            }
            ((Button)travelInfoWindow.uiPartsDict["fleetBtn"]).disabled = false;
            ((Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabled = false;
            ((Button)travelInfoWindow.uiPartsDict["lookBtn"]).disabled = false;
            ((UIDynamicText)travelInfoWindow.uiPartsDict["food"]).visible = true;

            // With no player fleet, or a fleet with zero boats, the fleet button is disabled and
            // the food text is hidden.
            Fleet f = FleetManager.I.getPlayerFleet();
            if (f == null || f.boats.Count == 0)
            {
                ((Button)travelInfoWindow.uiPartsDict["fleetBtn"]).disabled = true;
                ((UIDynamicText)travelInfoWindow.uiPartsDict["food"]).visible = false;
            }
            // The look button is disabled in action mode.
            if (currentMode == Tactics.InputManager.gameMode.action)
            {
                ((Button)travelInfoWindow.uiPartsDict["lookBtn"]).disabled = true;
            }

            // The stash is blocked by the disableStash global variable or by combat mode. The same
            // flag is written to the stash buttons in both the info window and the commands
            // window, so they stay in step.
            bool stashBtnDisabled = false;
            if (Game1.currentGameState.getGlobalVar("disableStash") > 0)
                stashBtnDisabled = true;
            if (ZoneManager.I.combatMode)
                stashBtnDisabled = true;

            ((Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabled = stashBtnDisabled;
            ((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).disabled =
                stashBtnDisabled;
        }

        /// <summary>
        /// Per-frame visibility of the character, quickslot and party panels. It returns early
        /// under the same hideTravelUI and loading conditions as the travel refresh, and does
        /// nothing when there is no player.
        /// </summary>
        public void refreshMiscUI_everyFrame()
        {
            if (Game1.currentGameState.getGlobalVar("hideTravelUI") > 0)
                return;
            if (Game1.currentGameMode == Game1.GameMode.Loading)
                return;

            if (ZoneManager.I.getPlayer(false, false) != null)
            {
                // In boat zones every character panel is hidden and the char stats window is
                // reassigned to an empty ID.
                bool boatZone = ZoneManager.I.z.boatZone;
                if (boatZone)
                {
                    charStatsWindow.visible = false;
                    quickslotWindow.visible = false;
                    blackBar.visible = false;
                    party_charSelectWindow.visible = false;
                    this.reassign_charStatsWindow("");
                }
                else if (this._hideQuickslots == false)
                {
                    // Outside boat zones, the panels are shown unless the _hideQuickslots field is
                    // set; in that case they are left as they are. The black bar is hidden in both
                    // branches.
                    charStatsWindow.visible = true;
                    quickslotWindow.visible = true;
                    blackBar.visible = false;
                    party_charSelectWindow.visible = true;
                }
            }

        }

        /// <summary>
        /// Re-points the player-facing panels at the current game state's playerActorID and shows
        /// the travel command windows. It finishes by refreshing the info window through
        /// refreshTravelInfoWindow, which also runs both per-frame refreshes, and then hiding the
        /// info window.
        /// </summary>
        public void refreshTravelMode()
        {
            // When char stats are hidden the window is reassigned to an empty ID; its visibility
            // is not changed in that case.
            if (this.hideCharstats)
                this.reassign_charStatsWindow("");
            else
            {
                this.reassign_charStatsWindow(Game1.currentGameState.playerActorID);
                charStatsWindow.visible = true;
            }

            // Every part of the inventory is cast to UIActorContent and given the player actor ID.
            foreach (UIActorContent a in this.inventory.uiParts)
                a.value = Game1.currentGameState.playerActorID;

            this.reassignQuickslotAbilities(Game1.currentGameState.playerActorID);

            // The quickslot and travel command windows are only shown here, never hidden. The help
            // gem is refreshed only once it is unlocked.
            if (this.hideQuickslots == false)
            {
                quickslotWindow.visible = true;
                if (Game1.currentGameState.helpGemUnlocked)
                    this.refreshHelpGem();

                travelCommandsWindow.visible = true;
            }

            if (this.hideCharstats == false)
            {
                party_charSelectWindow.visible = true;
            }

            // These three buttons are reset to visible on each call, so hiding the map button
            // below does not persist into a zone where its condition is false.
            travelCommandsWindow.uiPartsDict["menuBtn"].visible = true;
            travelCommandsWindow.uiPartsDict["mapBtn"].visible = true;
            travelCommandsWindow.uiPartsDict["openStashBtn"].visible = true;
            // In zones that cannot end in game over and have the minimap disabled, the map button
            // is hidden.
            if (ZoneManager.I.z.cantGameOver && !ZoneManager.I.z.minimapEnabled)
            {
                travelCommandsWindow.uiPartsDict["mapBtn"].visible = false;
                travelCommandsWindow.uiPartsDict["openStashBtn"].visible = true;
            }

            // The info window's content is refreshed first and the window is then hidden, so its
            // contents are current when it is next shown.
            refreshTravelInfoWindow();
            travelInfoWindow.visible = false;
            hide_targetStatsWindow(true);
        }

        /// <summary>
        /// Forces the day, food, speed and morale texts to reassign, then applies the
        /// zone-dependent layout. It ends by running both per-frame refreshes so the button states
        /// and panel visibility match the new zone.
        /// </summary>
        public void refreshTravelInfoWindow()
        {
            ((UIDynamicText)travelInfoWindow.uiPartsDict["day"]).forceReassign();
            ((UIDynamicText)travelInfoWindow.uiPartsDict["food"]).forceReassign();
            ((UIDynamicText)travelInfoWindow.uiPartsDict["speed"]).forceReassign();
            ((UIDynamicText)travelInfoWindow.uiPartsDict["morale"]).forceReassign();
            // Speed and its background show only in a boat zone that has wind and is not in combat
            // mode.
            bool windActive =
                ZoneManager.I.z.boatZone
                && ZoneManager.I.z.wind
                && !ZoneManager.I.combatMode;
            travelInfoWindow.uiPartsDict["speed"].visible = windActive;
            travelInfoWindow.uiPartsDict["bg_speed"].visible = windActive;

            // Boat zones give the window an extra 32 by 28 hitbox, and other zones set a
            // zero-sized one, so the setting is always overwritten.
            if (ZoneManager.I.z.boatZone)
                travelInfoWindow.setExtraHitbox(
                    null,
                    new Vector2(32, 28),
                    1
                );
            else
                travelInfoWindow.setExtraHitbox(null, new Vector2(0, 0), 1);

            refreshTravelUI_everyFrame();
            refreshMiscUI_everyFrame();
        }

        /// <summary>
        /// Combat commands and turn order follow the flag directly. Quickslots and char stats are
        /// driven through the inverse hide flags. The facing arrow is only ever hidden here, never
        /// shown.
        /// </summary>
        public void setCombatUIVisible(bool visible)
        {
            this.hideQuickslots = !visible;
            turnOrderWindow.visible = visible;
            combatCommandsWindow.visible = visible;
            this.hideCharstats = !visible;
            if (visible == false)
                facingArrowWindow.visible = false;
        }

        public void setMainMenuVisible(bool visible)
        {
            mainMenu.visible = visible;
        }

        /// <summary>
        /// With hideIfOtherMenuVisible set, this reports the main menu as not visible while the
        /// options, save or mods window is open, even though the main menu itself is still visible.
        /// </summary>
        public bool getMainMenuVisible(bool hideIfOtherMenuVisible = false)
        {
            if (hideIfOtherMenuVisible)
                return (
                    mainMenu.visible
                    && !optionsWindow.visible
                    && !saveMenuWindow.visible
                    && !modsWindow.visible
                );
            else
                return mainMenu.visible;
        }

        /// <summary>
        /// Rebuilds the mod list from scratch. It clears the grid, adds one row per folder under
        /// the mod data path, and then passes the name-to-path map by reference to the DataManager
        /// call that adds workshop listings.
        /// </summary>
        void refreshModWindow()
        {
            UIManager.I.bringWindowToFront(modsWindow);

            modsGrid.clearUIParts();

            // Sets delay_preventInteraction to 0.7 each time the list is rebuilt.
            this.delay_preventInteraction = 0.7f;
            modsWindow.uiPartsDict["openWorkshop"].visible = true;

            Dictionary<string, string> namesAndPaths = new Dictionary<string, string>();
            // The path is formed by plain concatenation with no separator added, so
            // Data.filepath_ModData must already end with one. Dictionary.Add would throw if the
            // folder query returned the same name twice.
            foreach (string folder in DataManager.getFoldersInPath(Data.filepath_ModData))
                namesAndPaths.Add(folder, Data.filepath_ModData + folder);

            foreach (string folder in namesAndPaths.Keys)
                this.addNewModListing(folder, namesAndPaths[folder]);

            DataManager.addNewModListingsOfWorkshopMods(ref namesAndPaths);
        }

        /// <summary>
        /// Adds one 536 by 52 row to the mods grid for a mod folder. The row holds an icon, name,
        /// path, folder button, enable checkbox and up/down buttons. Local mods also get upload,
        /// edit and tag buttons when the Steam API is initialised, and workshop mods get a URL
        /// button. The row ends up keyed by the mod ID that saveModChanges reads back. Each call
        /// also resizes the scrollbar and re-sorts the grid.
        /// </summary>
        public void addNewModListing(string modname, string filepath, string moddetails = "", string description = "")
        {
            bool steamMod = false;
            string filepathToShow = "";
            // The displayed path is shortened to the part from the game's user folder name on; a
            // path under the workshop root is a workshop mod, and any other local path is shown whole.
            if (filepath.Contains("Kingsvein"))
                filepathToShow = "...Kingsvein" + filepath.Split(new string[] { "Kingsvein" }, 2, StringSplitOptions.None)[1];
            else if (!filepath.StartsWith(Data.filepath_ModData_Steam))
                filepathToShow = filepath;
            else
            {
                // Split with a count of 2 cuts at the first "workshop" only and keeps everything
                // after it, so later occurrences stay in the shown path.
                filepathToShow = "...workshop" + filepath.Split(new string[] { "workshop" }, 2, StringSplitOptions.None)[1];
                steamMod = true;
            }
            string cleanmodname = modname;
            if (steamMod)
                cleanmodname = filepath.Remove(0, Data.filepath_ModData_Steam.Length + 1);
            UIGroup uiGroup = new UIGroup(
                new Vector2(0, 0),
                new Vector2(536, 52),
                cleanmodname,
                Color.Black,
                Color.White,
                2,
                ""
            );
            // These offsets are the row's layout columns: the name block starts at x = 77, and the
            // right-hand icon buttons are placed relative to x = 422.
            float verticalOffset = 0;
            float contentOffset = 422;
            float nameBlockOffset = 77;
            modsGrid.addUIPart(uiGroup);
            // A mod with no saved entry in modInfos counts as enabled, so newly found mods start
            // checked with a white outline.
            bool isEnabled =
                !DataManager.modInfos.ContainsKey(cleanmodname)
                || DataManager.modInfos[cleanmodname].enabled;
            if (isEnabled)
                uiGroup.outlineColor = Color.White;
            else
                uiGroup.outlineColor = Color.Gray;

            uiGroup.addUIPart(
                new UIPart(
                    "pixel",
                    null,
                    Vector2.Zero,
                    new Vector2(536, 52),
                    "",
                    new Color?(Color.Black)
                )
            );

            // The visible name adds " (details)" when moddetails is non-empty. This makes it
            // differ from the ID, which saveModChanges records as the edited flag.
            string modnameToShow = modname;
            if (moddetails != "")
                modnameToShow = modname + " (" + moddetails + ")";
            uiGroup.addUIPart(
                new UIPart(
                    "",
                    null,
                    new Vector2(nameBlockOffset + 2, verticalOffset + 2),
                    modnameToShow,
                    "generic",
                    Vector2.Zero,
                    new Color?(Color.White),
                    null,
                    "modname",
                    null
                )
            );
            // A hidden text part holding the mod ID. saveModChanges reads it to find the row's
            // checkbox and its key in modInfos.
            uiGroup.addUIPart(
                new UIPart(
                    "",
                    null,
                    new Vector2(nameBlockOffset + 2, verticalOffset + 2),
                    cleanmodname,
                    "generic",
                    Vector2.Zero,
                    new Color?(Color.White),
                    null,
                    "modID",
                    null
                )
            );
            uiGroup.uiPartsDict["modID"].visible = false;

            uiGroup.addUIPart(
                new UIPart(
                    "ui_modIconSample",
                    null,
                    new Vector2(20, verticalOffset + 1),
                    new Vector2(48, 48),
                    "modIcon",
                    new Color?(Color.White)
                )
            );
            // The icon samples a 512 by 512 source area drawn at 48 by 48.
            uiGroup.uiPartsDict["modIcon"].sourceRect = new Rectangle(0, 0, 512, 512);
            // The icon is chosen in order: the mod ID's own .png when doesFileExist reports it;
            // then an already-loaded texture named after a local mod; then a scan of the folder's
            // .png files, starting from the sample icon.
            if (DataManager.doesFileExist(cleanmodname))
            {
                Game1.addTexture(cleanmodname, DataManager.loadTexture2D(filepath + "/" + cleanmodname + ".png"));
                uiGroup.uiPartsDict["modIcon"].texture = cleanmodname;
            }
            else if (!steamMod && Game1.textures.ContainsKey(modname))
            {
                uiGroup.uiPartsDict["modIcon"].texture = modname;
            }
            else
            {
                uiGroup.uiPartsDict["modIcon"].texture = "ui_modIconSample";
                // Each .png in the folder is loaded into the texture cache if not already there.
                // With exactly one file it becomes the icon. Otherwise the last 512 by 512 file in
                // list order wins, and if there is none the sample icon stays.
                List<string> fileNames = DataManager.getFilesInPath(filepath, ".png");
                foreach (string fileName in fileNames)
                {
                    if (!Game1.textures.ContainsKey(fileName))
                        Game1.addTexture(fileName, DataManager.loadTexture2D(filepath + "/" + fileName + ".png"));
                    if (fileNames.Count == 1)
                        uiGroup.uiPartsDict["modIcon"].texture = fileName;
                    else if (Game1.textures[fileName].Width == 512 && Game1.textures[fileName].Height == 512)
                        uiGroup.uiPartsDict["modIcon"].texture = fileName;
                }
            }
            // The tooltip shows the chosen icon in its tiny form. Its minimum width is half the
            // texture width plus 4; for example, a 512-wide texture gives 260.
            uiGroup.uiPartsDict["modIcon"].tooltip = "<adjY=-19><icon_tiny=" + uiGroup.uiPartsDict["modIcon"].texture + ">";
            uiGroup.uiPartsDict["modIcon"].tooltipOffset_sizeMult = new Vector2(-.1f, 0);
            uiGroup.uiPartsDict["modIcon"].tooltipMinWidth = (Game1.textures[uiGroup.uiPartsDict["modIcon"].texture].Width / 2) + 4;
            // The folder button carries the mod's full path as its value.
            uiGroup.addUIPart(
                new Button(
                    "ui_folderBtn",
                    null,
                    new Vector2(nameBlockOffset + 0, verticalOffset + 32),
                    null,
                    "openFolder",
                    "openFolder",
                    -1,
                    null,
                    false,
                    "",
                    "Open Folder",
                    null
                )
            );
            ((Button)uiGroup.uiPartsDict["openFolder"]).canBePointedAtByButtonCursor = false;
            ((Button)uiGroup.uiPartsDict["openFolder"]).value = filepath;

            // Upload, edit content and edit tags are offered only for non-workshop mods, and only
            // when the Steam API is initialised. They sit at x = 384, 422 and 460, and each
            // carries the mod ID as its value.
            if (!steamMod && Globals.steamAPIInit)
            {
                uiGroup.addUIPart(
                    new Button(
                        "nes_uploadIcon",
                        null,
                        new Vector2(contentOffset - 38, verticalOffset + 10),
                        new Vector2(32, 32),
                        "mainMenu_mods_newMod_name_value",
                        "uploadMod",
                        -1,
                        null,
                        false,
                        "",
                        "",
                        null
                        )
                    );
                ((Button)uiGroup.uiPartsDict["uploadMod"]).canBePointedAtByButtonCursor = false;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).value = cleanmodname;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).downColor = Color.Red;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).hoverColor = Color.Gold;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).upColor = Color.White;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).sourceRect.Width = 16;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).animateOnlyOnHover = true;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).setAnimation(1, 0.3f, true);
                ((Button)uiGroup.uiPartsDict["uploadMod"]).color = Color.White;
                ((Button)uiGroup.uiPartsDict["uploadMod"]).tooltip = "Upload";

                uiGroup.addUIPart(
                    new Button(
                        "nes_editModIcon",
                        null,
                        new Vector2(contentOffset + 0, verticalOffset + 10),
                        new Vector2(32, 32),
                        "mainMenu_mods_editContent_value",
                        "editMod",
                        -1,
                        null,
                        false,
                        "",
                        "",
                        null
                        )
                    );
                ((Button)uiGroup.uiPartsDict["editMod"]).canBePointedAtByButtonCursor = false;
                ((Button)uiGroup.uiPartsDict["editMod"]).value = cleanmodname;
                ((Button)uiGroup.uiPartsDict["editMod"]).downColor = Color.Red;
                ((Button)uiGroup.uiPartsDict["editMod"]).hoverColor = Color.Gold;
                ((Button)uiGroup.uiPartsDict["editMod"]).upColor = Color.White;
                ((Button)uiGroup.uiPartsDict["editMod"]).sourceRect.Width = 16;
                ((Button)uiGroup.uiPartsDict["editMod"]).animateOnlyOnHover = true;
                ((Button)uiGroup.uiPartsDict["editMod"]).setAnimation(1, 0.3f, true);
                ((Button)uiGroup.uiPartsDict["editMod"]).color = Color.White;
                ((Button)uiGroup.uiPartsDict["editMod"]).tooltip = "Edit Content";

                uiGroup.addUIPart(
                    new Button(
                        "nes_editTagsIcon",
                        null,
                        new Vector2(contentOffset + 38, verticalOffset + 10),
                        new Vector2(32, 32),
                        "mainMenu_mods_editTags",
                        "editTags",
                        -1,
                        null,
                        false,
                        "",
                        "",
                        null
                        )
                    );
                ((Button)uiGroup.uiPartsDict["editTags"]).canBePointedAtByButtonCursor = false;
                ((Button)uiGroup.uiPartsDict["editTags"]).value = cleanmodname;
                ((Button)uiGroup.uiPartsDict["editTags"]).downColor = Color.Red;
                ((Button)uiGroup.uiPartsDict["editTags"]).hoverColor = Color.Gold;
                ((Button)uiGroup.uiPartsDict["editTags"]).upColor = Color.White;
                ((Button)uiGroup.uiPartsDict["editTags"]).sourceRect.Width = 16;
                ((Button)uiGroup.uiPartsDict["editTags"]).animateOnlyOnHover = true;
                ((Button)uiGroup.uiPartsDict["editTags"]).setAnimation(1, 0.3f, true);
                ((Button)uiGroup.uiPartsDict["editTags"]).color = Color.White;
                ((Button)uiGroup.uiPartsDict["editTags"]).tooltip = "Edit Tags";


            }

            // The shortened path is drawn 20 pixels right of the folder button.
            uiGroup.addUIPart(
                new UIPart(
                    "",
                    null,
                    new Vector2(nameBlockOffset + 20, verticalOffset + 34),
                    filepathToShow,
                    "generic",
                    Vector2.Zero,
                    new Color?(Color.White),
                    null,
                    "filepathToShow",
                    null
                )
            );
            // Workshop rows shift the folder button and path 20 pixels right to make room for the
            // URL button. That button sits at the folder button's original position.
            if (steamMod)
            {
                uiGroup.uiPartsDict["openFolder"].position.X += 20;
                uiGroup.uiPartsDict["filepathToShow"].position.X += 20;
                uiGroup.addUIPart(
                    new Button(
                        "ui_buildSettingsBtn",
                        null,
                        new Vector2(nameBlockOffset + 0, verticalOffset + 32),
                        null,
                        "openURL",
                        "openURL",
                        -1,
                        null,
                        false,
                        "",
                        "Open URL",
                        null
                    )
                );
                ((Button)uiGroup.uiPartsDict["openURL"]).canBePointedAtByButtonCursor = false;
                ((Button)uiGroup.uiPartsDict["openURL"]).value =
                    "https://steamcommunity.com/sharedfiles/filedetails/?id=" + cleanmodname;
            }

            // The checkbox's name is the mod ID, which is the key saveModChanges uses to look it
            // up, so the two must stay equal.
            uiGroup.addUIPart(
                new UICheckbox(
                    cleanmodname,
                    new Vector2(1, verticalOffset + 16),
                    isEnabled,
                    "",
                    "",
                    null,
                    null,
                    "checkboxToggled_mod"
                )
            );
            ((UICheckbox)uiGroup.uiPartsDict[cleanmodname]).canBePointedAtByButtonCursor = true;

            // Up and down buttons share the x = 498 column at y = 8 and y = 28. Holding either
            // repeats its action after 0.36 and then every 0.2, and both carry the mod ID as their
            // value.
            uiGroup.addUIPart(
                new Button(
                    "nes_upIcon",
                    null,
                    new Vector2(contentOffset + 76, verticalOffset + 8),
                    new Vector2(32, 16),
                    "moveModUp",
                    "moveModUp",
                    -1,
                    null,
                    false,
                    "",
                    "",
                    null
                )
            );
            ((Button)uiGroup.uiPartsDict["moveModUp"]).canBePointedAtByButtonCursor = true;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).heldAction = true;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).heldActionInitialInterval = 0.36f;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).heldActionInterval = 0.2f;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).downColor = Color.Red;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).hoverColor = Color.Gold;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).upColor = Color.White;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).color = Color.White;
            ((Button)uiGroup.uiPartsDict["moveModUp"]).value = cleanmodname;
            uiGroup.addUIPart(
                new Button(
                    "nes_downIcon",
                    null,
                    new Vector2(contentOffset + 76, verticalOffset + 28),
                    new Vector2(32, 16),
                    "moveModDown",
                    "moveModDown",
                    -1,
                    null,
                    false,
                    "",
                    "",
                    null
                )
            );
            ((Button)uiGroup.uiPartsDict["moveModDown"]).canBePointedAtByButtonCursor = true;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).heldAction = true;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).heldActionInitialInterval = 0.36f;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).heldActionInterval = 0.2f;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).downColor = Color.Red;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).hoverColor = Color.Gold;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).upColor = Color.White;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).color = Color.White;
            ((Button)uiGroup.uiPartsDict["moveModDown"]).value = cleanmodname;

            //7 shown at a time.
            ((UISlider)modsWindow.uiPartsDict["modsScrollbar"]).max =
                modsGrid.uiParts.Count - 7;

            //hide scrollbar if it will have no effect
            modsWindow.uiPartsDict["modsScrollbar"].visible = true;
            // With seven rows or fewer the scrollbar is hidden. Its max is then zero or negative;
            // for example, 3 rows give a max of -4, while 10 rows give 3.
            if (modsGrid.uiParts.Count <= 7)
                modsWindow.uiPartsDict["modsScrollbar"].visible = false;

            // The grid is re-sorted after every added row, not once at the end.
            sortMods();
        }

        /// <summary>
        /// Rebuilds one modInfos entry per row in the grid's current order, numbering them from 0,
        /// and then writes all of modInfos to mods.ini. Entries whose mods have no row are kept and
        /// written too.
        /// </summary>
        public void saveModChanges()
        {
            int order = 0;
            foreach (UIGroup uiGroup in modsGrid.uiParts)
            {
                // The ID comes from the hidden modID text and the name from the visible text. Both
                // keys of the row therefore have to exist, and a checkbox must be stored under the
                // ID.
                string modID = uiGroup.uiPartsDict["modID"].text;
                string nameIfI = uiGroup.uiPartsDict["modname"].text;
                bool enabled = ((UICheckbox)uiGroup.uiPartsDict[modID]).check;
                // The edited flag is true whenever the shown name differs from the ID, such as for
                // workshop mods or names with a details suffix.
                bool editted = modID != nameIfI;
                // Any existing entry is removed before adding, because Dictionary.Add throws on a
                // duplicate key.
                if (DataManager.modInfos.ContainsKey(modID))
                    DataManager.modInfos.Remove(modID);
                DataManager.modInfos.Add(
                    modID,
                    new ModInfo(
                        modID,
                        nameIfI,
                        enabled,
                        order,
                        editted
                    )
                );
                // The order follows the grid's position, so it reflects the result of sortMods and
                // any up/down moves.
                order++;
            }
            DataManager.writeFile(
                Data.filepath_Ini + "mods.ini",
                DataManager.convertModInfosToString(),
                true
            );
        }
    }
}
