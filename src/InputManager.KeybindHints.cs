/*
 * Rewrites the control hints and tooltips shown across the game's windows from the current key or
 * pad bindings in ControlsManager.I, prepares the interface after a save is loaded, and rebuilds
 * the save menu. refreshUIKeybindingInfo branches on padInsteadOfKeyboard: pad labels are written
 * onto travel, tooltip and container parts, while keyboard mode blanks them. The quickslot labels
 * are filled last and then de-duplicated against each other. The save menu is refreshed in two
 * phases: refreshSaveWindow schedules one addNewSaveSlot timer per save folder, then a later
 * finishSaveRefresh timer sorts and reorders the grid and sets scrolling and cursor links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Safe to call repeatedly: every label it touches is either reassigned or cleared on each
        /// run. Most parts are looked up by key in uiPartsDict, so each named part must already
        /// exist in its window.
        /// </summary>
        public void refreshUIKeybindingInfo()
        {
            string styledWaitCommand;
            string styledMoveCommand;
            string styledEndCommand;

            // Tooltips pair the bound key string of a command with a display label through
            // styleCommandAsUITooltip; they are set in both pad and keyboard modes.
            String styledChars = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("classWindow"), "Character Info");
            String styledInv = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("inventoryView"), "Inventory");
            String styledClearQueue = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("inventory"), "Inventory");
            String styledChange = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("examine"), "Look");
            String styledMap = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("map"), "Map");
            String styledQuest = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("journal"), "Journal");
            String styledFleet = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("fleetWindow"), "Fleet");

            String styledStash = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("inventoryView"), "Stash");
            String styledMenu = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("esc"), "Menu");
            styledWaitCommand = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("wait"), "Wait");
            styledMoveCommand = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("move"), "Move");
            styledEndCommand = styleCommandAsUITooltip(ControlsManager.I.getKeyStringOfCommand("endTurn"), "End");

            travelCommandsWindow.uiPartsDict["mapBtn"].tooltip = styledMap;
            travelCommandsWindow.uiPartsDict["lookBtn"].tooltip = styledChange;
            travelCommandsWindow.uiPartsDict["journalBtn"].tooltip = styledQuest;
            travelCommandsWindow.uiPartsDict["menuBtn"].tooltip = styledMenu;
            travelCommandsWindow.uiPartsDict["menuBtn"].tooltip = styledMenu;
            travelCommandsWindow.uiPartsDict["openStashBtn"].tooltip = styledClearQueue;


            combatCommandsWindow.uiPartsDict["moveButton"].tooltip = styledMoveCommand;
            combatCommandsWindow.uiPartsDict["endButton"].tooltip = styledEndCommand;

            // Stays empty unless the pad branch fills it; it is compared against the menu label
            // further down.
            string endTurnKey = "";
            if (ControlsManager.I.padInsteadOfKeyboard)
            {
                bool truncatedCommandSelect = currentMode != gameMode.combat || !ControlsManager.I.doCommandsShareKey("escMenu", "endTurn");

                //MAIN QUICKSLOTS
                string mapKey;
                mapKey = ControlsManager.I.getKeyStringOfCommand("map", -1, true, true, 9, true);

                endTurnKey = ControlsManager.I.getKeyStringOfCommand("endTurn", -1, true, true, 9, true);


                // The tooltip window is moved onto the action name window, and both target-cycling
                // hints start hidden each refresh; they are shown again only when the target
                // checks below pass.
                actEvaluateTooltipWindow.position = actionNameWindow.position;
                actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].visible = false;
                actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].visible = false;

                //CHECK IF CAN TARGET A NEW ACTOR
                if (currentMode == gameMode.combat && ControlsManager.I.padInsteadOfKeyboard)
                {
                    Actor currentActor = ZoneManager.I.getCurrentActor();
                    // Target hints are only offered while the current turn belongs to an actor
                    // that is controllable.
                    bool isCombatOfCurrentActor = currentActor != null && currentActor.isControllable();
                    if (isCombatOfCurrentActor)
                    {
                        //NUMBER OF TARGETS
                        List<string> actorIDsOnGreen = new List<string>();
                        // Counts actors standing on green-highlighted tiles, skipping invisible
                        // ones and mounted riders whose actor type hides stats while riding.
                        foreach (Actor a in ZoneManager.I.z.actors.Values)
                            if (Game1.camera.doTileHighlightsGreenContainTC(a.positionTC))
                                if (!a.isInvisible())
                                    if (a.mountedOn == "" || !Data.actorTypes_array[a.actorTypeIDnum].hideStatsWhileRiding)
                                    actorIDsOnGreen.Add(a.ID);

                        //HIGHLIGHTED TARGET
                        Actor highlightedActor = ZoneManager.I.getActor(highlightActorID, false, false, false, false);

                        // Hints appear when there are two or more targets, or when there is at
                        // least one target and nothing is highlighted. Example: one target with a
                        // highlighted actor hides them; one target with no highlight shows them.
                        if (actorIDsOnGreen.Count > 1 || (actorIDsOnGreen.Count > 0 && highlightedActor == null))
                        {
                            //text and key
                            string nextTargetKey;
                            string prevTargetKey;
                            nextTargetKey =  ControlsManager.I.getKeyStringOfCommand("nextTarget", -1, true, true, 9, true);
                            prevTargetKey = ControlsManager.I.getKeyStringOfCommand("prevTarget", -1, true, true, 9, true);
                            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].text = nextTargetKey + " View Next Target";
                            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].text = prevTargetKey + " View Prev Target";
                            // Each hint is shown only when its command returns a non-empty key
                            // string.
                            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].visible = nextTargetKey != "";
                            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].visible = prevTargetKey != "";
                        }
                    }
                }

                travelCommandsWindow.uiPartsDict["mapBtn"].text = mapKey;
                travelCommandsWindow.uiPartsDict["lookBtn"].text = ControlsManager.I.getKeyStringOfCommand("examine",-1,true,true,9,true);
                travelCommandsWindow.uiPartsDict["journalBtn"].text = ControlsManager.I.getKeyStringOfCommand("journal", -1, true, true, 9, true);
                travelCommandsWindow.uiPartsDict["openStashBtn"].text = ControlsManager.I.getKeyStringOfCommand("inventory", -1, true, true, 9, true);
                travelCommandsWindow.uiPartsDict["menuBtn"].text = ControlsManager.I.getKeyStringOfCommand("escMenu", -1, true, true, 9, true);
                // In combat the end-turn key and the escMenu key can be the same pad button; when
                // the strings match, the menu label is blanked so that button is not labelled
                // twice.
                if(currentMode == gameMode.combat && endTurnKey == travelCommandsWindow.uiPartsDict["menuBtn"].text)
                    travelCommandsWindow.uiPartsDict["menuBtn"].text = "";
            }
            else
            {
                // Keyboard mode clears the pad labels on both travel windows.
                travelInfoWindow.uiPartsDict["mapBtn"].text = "";
                travelInfoWindow.uiPartsDict["menuBtn"].text = "";
                travelInfoWindow.uiPartsDict["lookBtn"].text = "";
                travelInfoWindow.uiPartsDict["journalBtn"].text = "";
                travelInfoWindow.uiPartsDict["fleetBtn"].text = "";
                travelInfoWindow.uiPartsDict["stashBtn"].text = "";
                travelInfoWindow.uiPartsDict["dayIcon"].text = "";
                travelInfoWindow.uiPartsDict["pad_commandSelect"].text = "";

                travelCommandsWindow.uiPartsDict["mapBtn"].text = "";
                travelCommandsWindow.uiPartsDict["lookBtn"].text = "";
                travelCommandsWindow.uiPartsDict["journalBtn"].text = "";
                travelCommandsWindow.uiPartsDict["openStashBtn"].text = "";
                travelCommandsWindow.uiPartsDict["menuBtn"].text = "";
            }

            foreach (ContainerUI containerUI in containerUIs)
            {
                bool shouldBeVisible = true;
                // Stash and actor-page containers show the close button only when
                // shouldStashCargoCrewWindowHaveCloseWindowButtonVisible agrees; other containers
                // keep it only in build mode and hide it otherwise.
                if (containerUI.container == Game1.currentGameState.stashInventory || containerUI.actorPageContainer)
                {
                    if (!shouldStashCargoCrewWindowHaveCloseWindowButtonVisible())
                        shouldBeVisible = false;
                }
                else if (currentMode == InputManager.gameMode.build)
                {
                }
                else
                    shouldBeVisible = false;

                containerUI.uiPartsDict["closeWindow"].visible = shouldBeVisible;

                // Containers without a swapHotkey part skip the pad handling below.
                if (!containerUI.uiPartsDict.ContainsKey("swapHotkey"))
                    continue;

                // Cleared first so keyboard mode leaves the swap label empty.
                containerUI.uiPartsDict["swapHotkey"].text = "";

                // On pad the close button is hidden whatever was decided above. The swap label's X
                // depends on which container is open, and the crew actor page check comes first,
                // so it takes precedence over the stash check.
                if (ControlsManager.I.padInsteadOfKeyboard)
                {
                    containerUI.uiPartsDict["closeWindow"].visible = false;
                    string swapLowerTextKey;
                    swapLowerTextKey = ControlsManager.I.getKeyStringOfCommand("inventoryView", -1, true, true, 9, true);

                    containerUI.uiPartsDict["swapHotkey"].text = swapLowerTextKey;
                    if (isCrewActorPage_stashCargoVersion_ContainerOpen())
                        containerUI.uiPartsDict["swapHotkey"].position.X = 242;
                    else if (isContainerOpen(ref Game1.currentGameState.stashInventory))
                        containerUI.uiPartsDict["swapHotkey"].position.X = 346;
                    else
                        containerUI.uiPartsDict["swapHotkey"].position.X = 294;
                }
            }

            // Slots 11 to 14 are always filled here, then blanked again in the else branch when
            // showQuickslotKeys is false. Slot0 takes the abil10 binding.
            quickslotWindow.uiPartsDict["slot11"].text = ControlsManager.I.getKeyStringOfCommand("abil11");
            quickslotWindow.uiPartsDict["slot12"].text = ControlsManager.I.getKeyStringOfCommand("abil12");
            quickslotWindow.uiPartsDict["slot13"].text = ControlsManager.I.getKeyStringOfCommand("abil13");
            quickslotWindow.uiPartsDict["slot14"].text = ControlsManager.I.getKeyStringOfCommand("abil14");
            if (showQuickslotKeys)
            {
                quickslotWindow.uiPartsDict["slot1"].text = ControlsManager.I.getKeyStringOfCommand("abil1");
                quickslotWindow.uiPartsDict["slot2"].text = ControlsManager.I.getKeyStringOfCommand("abil2");
                quickslotWindow.uiPartsDict["slot3"].text = ControlsManager.I.getKeyStringOfCommand("abil3");
                quickslotWindow.uiPartsDict["slot4"].text = ControlsManager.I.getKeyStringOfCommand("abil4");
                quickslotWindow.uiPartsDict["slot5"].text = ControlsManager.I.getKeyStringOfCommand("abil5");
                quickslotWindow.uiPartsDict["slot6"].text = ControlsManager.I.getKeyStringOfCommand("abil6");
                quickslotWindow.uiPartsDict["slot7"].text = ControlsManager.I.getKeyStringOfCommand("abil7");
                quickslotWindow.uiPartsDict["slot8"].text = ControlsManager.I.getKeyStringOfCommand("abil8");
                quickslotWindow.uiPartsDict["slot9"].text = ControlsManager.I.getKeyStringOfCommand("abil9");
                quickslotWindow.uiPartsDict["slot0"].text = ControlsManager.I.getKeyStringOfCommand("abil10");
            }
            else
            {
                quickslotWindow.uiPartsDict["slot1"].text = "";
                quickslotWindow.uiPartsDict["slot2"].text = "";
                quickslotWindow.uiPartsDict["slot3"].text = "";
                quickslotWindow.uiPartsDict["slot4"].text = "";
                quickslotWindow.uiPartsDict["slot5"].text = "";
                quickslotWindow.uiPartsDict["slot6"].text = "";
                quickslotWindow.uiPartsDict["slot7"].text = "";
                quickslotWindow.uiPartsDict["slot8"].text = "";
                quickslotWindow.uiPartsDict["slot9"].text = "";
                quickslotWindow.uiPartsDict["slot0"].text = "";
                quickslotWindow.uiPartsDict["slot11"].text = "";
                quickslotWindow.uiPartsDict["slot12"].text = "";
                quickslotWindow.uiPartsDict["slot13"].text = "";
                quickslotWindow.uiPartsDict["slot14"].text = "";
            }

            // Both item labels start visible; the final block may hide them again.
            quickslotWindow.uiPartsDict["item1"].text = ControlsManager.I.getKeyStringOfCommand("item1");
            quickslotWindow.uiPartsDict["item1"].visible = true;
            quickslotWindow.uiPartsDict["item2"].text = ControlsManager.I.getKeyStringOfCommand("item2");
            quickslotWindow.uiPartsDict["item2"].visible = true;
            // item3 starts empty and may receive the abilSelect key further down.
            quickslotWindow.uiPartsDict["item3"].text = ""; 

            // The weapon-select hints are used only when item1 has no key string of its own.
            if (quickslotWindow.uiPartsDict["item1"].text == "")
            {
                string weaponSelectKey = ControlsManager.I.getKeyStringOfCommand("weaponSelect");
                string weaponSelect2Key = ControlsManager.I.getKeyStringOfCommand("use");
                quickslotWindow.uiPartsDict["weaponSelect"].text = weaponSelectKey;
                quickslotWindow.uiPartsDict["weaponSelect2"].text = "";

                // When the pending action is the player's weapon action, the use key appears as a
                // second hint and the two labels swap sides. weaponSelect takes 64 minus the
                // favoredHand X, and weaponSelect2 takes the favoredHand X. With an X of 10 that
                // gives 54 and 10; the else branch gives the reverse.
                if(ZoneManager.I.getPlayer() != null && actionToCast == ZoneManager.I.getPlayer().getWeaponAction(Element.none, false, false, true))
                {
                    quickslotWindow.uiPartsDict["weaponSelect"].position.X = 64 - quickslotWindow.uiPartsDict["favoredHand"].position.X;
                    quickslotWindow.uiPartsDict["weaponSelect2"].position.X = quickslotWindow.uiPartsDict["favoredHand"].position.X;
                    quickslotWindow.uiPartsDict["weaponSelect2"].text = weaponSelect2Key;
                }
                else
                {
                    quickslotWindow.uiPartsDict["weaponSelect"].position.X = quickslotWindow.uiPartsDict["favoredHand"].position.X;
                    quickslotWindow.uiPartsDict["weaponSelect2"].position.X = 64 - quickslotWindow.uiPartsDict["favoredHand"].position.X;
                }
            }
            else
                quickslotWindow.uiPartsDict["weaponSelect"].text = "";

            // abilSelect is placed only when slot1 is empty, either because the keys are hidden or
            // because abil1 has no key string. shouldAbilSelectGoToAbils picks whether the key
            // lands on item3 or on the abilSelect part.
            quickslotWindow.uiPartsDict["abilSelect"].text = "";
            if (quickslotWindow.uiPartsDict["slot1"].text == "")
            {
                bool goesToAbils = shouldAbilSelectGoToAbils();
                if (goesToAbils)
                    quickslotWindow.uiPartsDict["item3"].text = ControlsManager.I.getKeyStringOfCommand("abilSelect");
                else
                    quickslotWindow.uiPartsDict["abilSelect"].text = ControlsManager.I.getKeyStringOfCommand("abilSelect");
            }

            //LOWER TEXT
            if (ControlsManager.I.padInsteadOfKeyboard)
                travelCommandsWindow.uiPartsDict["commandSelect"].text = ControlsManager.I.getKeyStringOfCommand("commandSelect");
            else
                travelCommandsWindow.uiPartsDict["commandSelect"].text = "";

            if (ControlsManager.I.padInsteadOfKeyboard)
                travelCommandsWindow.uiPartsDict["pad_inventory"].text = ControlsManager.I.getKeyStringOfCommand("inventory");
            else
                travelCommandsWindow.uiPartsDict["pad_inventory"].text = "";

            if (ControlsManager.I.padInsteadOfKeyboard)
            {
                // When end turn has no pad key string, the wait key is shown in its place.
                combatCommandsWindow.uiPartsDict["pad_endTurn"].text = ControlsManager.I.getKeyStringOfCommand("endTurn");
                if (combatCommandsWindow.uiPartsDict["pad_endTurn"].text == "")
                    combatCommandsWindow.uiPartsDict["pad_endTurn"].text = ControlsManager.I.getKeyStringOfCommand("wait");
            }
            else
                combatCommandsWindow.uiPartsDict["pad_endTurn"].text = ""; 

            // Runs after all the texts are set. An item label is hidden when it repeats the key
            // already shown on slot1 or slot2.
            if (showQuickslotKeys)
            {
                if(quickslotWindow.uiPartsDict["item1"].text == quickslotWindow.uiPartsDict["slot1"].text)
                    quickslotWindow.uiPartsDict["item1"].visible = false;
                if (quickslotWindow.uiPartsDict["item2"].text == quickslotWindow.uiPartsDict["slot2"].text)
                    quickslotWindow.uiPartsDict["item2"].visible = false;
            }
        }

        /// <summary>
        /// refreshUIKeybindingInfo runs right after setupUI, so the hints are written onto the
        /// windows as they were just set up.
        /// </summary>
        public void setup_onLoadGame()
        {
            setupUI();
            refreshUIKeybindingInfo();

            // Blocks interaction for a short moment after the load.
            delay_preventInteraction = 0.1f;
            interaction_paused = false;

            hideCharstats = false;
            hideQuickslots = false;
            Game1.camera.cameraCantBeChangedTimer = 0;

            ControlsManager.I.textInputMode = false;
            refreshMinimap();
            refresh_party_charSelectWindow();
            reassign_charStatsWindow("");
            classWindow.visible = false;
            combatAndVictoryWindow.visible = false;
            // The walked path is reset and then seeded with each party member's tile. Insert(0)
            // leaves the last party actor's tile at the front of the list.
            playerActorPathWalked.Clear();
            foreach (Actor a in Game1.currentGameState.partyActors)
                playerActorPathWalked.Insert(0, a.positionTC);

            charEdit1.visible = false;
            charEditWindow.visible = false;

            // The favored hand is applied only when a player ID is set. The actors dictionary is
            // indexed directly, so that ID must exist in the current zone.
            if (!string.IsNullOrEmpty(Game1.currentGameState.playerActorID))
                assignFavoredHand(Game1.currentGameState.playerActorID, ZoneManager.I.z.actors[Game1.currentGameState.playerActorID].favoredHand, false, true);
            // Every actor content part in the inventory is pointed at the player.
            foreach (UIActorContent uiAct in inventory.uiParts)
                uiAct.value = Game1.currentGameState.playerActorID;
            reassignQuickslotAbilities(Game1.currentGameState.playerActorID);

            travelCommandsWindow.visible = true;
            update_classInfo(Game1.currentGameState.playerActorID);

            refreshMoneyIndicator();
            // Each default journal entry is offered to tryLearnNewJournalEntry on every load.
            foreach (string s in Data.defaultkj)
                Game1.currentGameState.tryLearnNewJournalEntry(s, false, true);
            refreshJournal(false, 0, false, true, false, false);
        }

        /// <summary>
        /// This is the first phase of the refresh. Each save folder gets its own addNewSaveSlot
        /// timer, staggered by 0.01 seconds, and finishSaveRefresh fires two steps after the last
        /// one. Example: five folders add slots at 0.01 to 0.05 seconds, and both the finish and
        /// the interaction block end at 0.07 seconds.
        /// </summary>
        void refreshSaveWindow(string emptySaveNameOverride = "") //call finish save refresh with the delay
        {
            Game1.setCursor("loading", 3);
            saveSelectGrid.scrollTo(0);
            optionsWindow.visible = false;
            // The scale offset is set only when the window was not already visible.
            if (!saveMenuWindow.visible)
                saveMenuWindow.anim_scaleOffset = 0.035f;
            saveMenuWindow.visible = true;
            UIManager.I.bringWindowToFront(saveMenuWindow.name);
            pointButtonCursorAt(saveMenuWindow, "closeSaveMenu");

            clearSaveStuff();
            int num = 0;
            int maxSaves = 900;
            float delay = 0.01f;
            foreach (string s in DataManager.getFoldersInPath(Data.filepath_SaveData, null))
            {
                num++;
                // num is incremented before the check, so with more than 900 folders the loop
                // stops with num at 901. The later timings then use 901 + 2 steps.
                if (num > maxSaves)
                    break;
                UIManager.I.timer(num * delay, "addNewSaveSlot", s, num);
            }
            delay_preventInteraction = (num + 2) * delay;
            UIManager.I.timer((num + 2) * delay, "finishSaveRefresh", emptySaveNameOverride);
        }

        /// <summary>
        /// This is the second phase. It copies the grid's parts, clears the grid, and optionally
        /// adds a blank save slot first. It then re-adds the parts in saveIDsAndDates order after
        /// sortAllSavesByTime, and appends any parts that list does not cover.
        /// </summary>
        void finishSaveRefresh(string emptySaveNameOverride)
        {
            sortAllSavesByTime();

            Dictionary<string, UIPart> oldDict = new Dictionary<string, UIPart>(saveSelectGrid.uiPartsDict);
            saveSelectGrid.uiParts.Clear();
            saveSelectGrid.uiPartsDict.Clear();

            if (currentMode == gameMode.menu && !ZoneManager.I.combatMode)
            {
                // A named override is used only when no save by that name exists. Otherwise the
                // first free "saveN" counting up from 1 is taken; with save1 and save2 present,
                // save3 is chosen. The override variable is updated so the cursor link at the end
                // can find that slot in the grid.
                if (emptySaveNameOverride != "" && !DataManager.checkIfSaveExists(emptySaveNameOverride))
                {
                    addNewSaveSlot(emptySaveNameOverride, 0);
                }
                else
                {
                    int blankFileNum = 1;
                    while (DataManager.checkIfSaveExists("save" + blankFileNum))
                        blankFileNum++;
                    emptySaveNameOverride = "save" + blankFileNum;
                    addNewSaveSlot("save" + blankFileNum, 0);
                }
            }

            // Every key in saveIDsAndDates must be present in the copied dictionary, or the lookup
            // throws.
            foreach (var pair in saveIDsAndDates)
            {
                saveSelectGrid.addUIPart(oldDict[pair.Key]);
            }
            // Parts not covered by the sorted list, including the blank slot already added, are
            // skipped if they are present and otherwise appended in dictionary order.
            foreach (var pair in oldDict)
            {
                if (!saveSelectGrid.uiPartsDict.ContainsKey(pair.Key))
                    saveSelectGrid.addUIPart(pair.Value);
            }

            saveMenuWindow.uiPartsDict["scrollSaveUp"].visible = false;
            saveMenuWindow.uiPartsDict["scrollSaveDown"].visible = false;
            // Scroll arrows appear only when there are more than eight parts. Up shows when the
            // offset row is not 0, and down shows when it is not Count - 8. Example: with 12
            // parts, offset 0 shows only down, and offset 4 shows only up.
            if (saveSelectGrid.uiParts.Count > 8)
            {
                if (saveSelectGrid.getRowOfScrollOffset() != 0)
                    saveMenuWindow.uiPartsDict["scrollSaveUp"].visible = true;
                if (saveSelectGrid.getRowOfScrollOffset() != saveSelectGrid.uiParts.Count - 8)
                    saveMenuWindow.uiPartsDict["scrollSaveDown"].visible = true;
            }
            (saveMenuWindow.uiPartsDict["saveScrollbar"] as UISlider).max = saveSelectGrid.uiParts.Count - 8;
            // The slider max of Count - 8 goes below zero for short lists, but the bar is hidden
            // whenever there are eight or fewer parts.
            saveMenuWindow.uiPartsDict["saveScrollbar"].visible = true;
            if (saveSelectGrid.uiParts.Count <= 8)
                saveMenuWindow.uiPartsDict["saveScrollbar"].visible = false;

            // Pressing down from the close button leads to the new blank slot's save button when
            // in menu mode outside combat. Otherwise it leads to the first slot's load button. In
            // menu mode emptySaveNameOverride was set above, so its key is in the grid.
            if (saveSelectGrid.uiParts.Count > 0)
            {
                if (currentMode == gameMode.menu && !ZoneManager.I.combatMode)
                    saveMenuWindow.uiPartsDict["closeSaveMenu"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = (saveSelectGrid.uiPartsDict[emptySaveNameOverride] as UIGroup).uiPartsDict["saveButton"];
                else
                    saveMenuWindow.uiPartsDict["closeSaveMenu"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = (saveSelectGrid.uiParts[0] as UIGroup).uiPartsDict["loadButton"];
            }
        }

    } 
}
