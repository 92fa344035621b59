/*
 * Lays out and drives the class help window, the character editor windows, the turn order strip
 * and the small stat tabs that float over actors. Each method writes straight into UI parts held
 * as fields (classWindow, the charEdit windows, the three turnOrder grids, smallTabWindows) and
 * branches on currentMode. turnOrder_assignPointer reads the time labels that
 * turnOrder_matchActTimers writes into turnOrder_timeGrid, so it places the pointer against
 * whatever order was last matched. getCharEditWindow finds an editor by the portrait value that
 * reassignCharEdit stores. showSmallTabWindows calls hideSmallTabWindows itself when one actor is
 * asked for.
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
        // alternate name display and such methods to help with character building scene

        // align UI elements to the class stat adjust or class tooltip windows
        private void alignClassWindowParts()
        {
            // Both grids share a fixed 200 pixel column that is split evenly among the rows the
            // selected class lists.
            int height = 200;

            // This is an else-if, so when both grids are visible only the stats grid is laid out.
            if (classStatsGrid.visible)
            {
                int partCount = Data.actorClasses[classWindow_class].relevantStats.Count;
                // Returning here keeps the divisions below from dividing by zero for a class with
                // no listed stats.
                if (partCount == 0)
                    return;

                // This is integer division: 3 stats give cells of 200 / 3 = 66, and 4 give 50.
                classStatsGrid.cellSize.Y = height / partCount;
                foreach (UIPart part in classStatsGrid.uiParts)
                {
                    // Each part is 5 pixels shorter than its cell, which leaves a gap between
                    // rows: 4 stats give (200 - 20) / 4 = 45 inside a 50 cell, and 3 give (200 -
                    // 15) / 3 = 61 inside 66.
                    part.size.Y = (height - (partCount * 5)) / partCount;

                    // This is an exact type match, so only plain UIGroup parts have their children
                    // centred and subclasses are skipped; each child sits at (part height - child
                    // height) / 2.
                    if (part.GetType() == typeof(UIGroup))
                    {
                        foreach (UIPart ipart in ((UIGroup)part).uiParts)
                            ipart.position.Y = (part.size.Y - ipart.size.Y) / 2;
                    }
                }
            }
            else if (classSupportGrid.visible)
            {
                // Same layout as the stats branch, counted over the class's support abilities
                // instead.
                int partCount = Data.actorClasses[classWindow_class].supportAbilities.Count;
                if (partCount == 0)
                    return;

                classSupportGrid.cellSize.Y = height / partCount;
                foreach (UIPart part in classSupportGrid.uiParts)
                {
                    part.size.Y = (height - (partCount * 5)) / partCount;

                    if (part.GetType() == typeof(UIGroup))
                    {
                        foreach (UIPart ipart in ((UIGroup)part).uiParts)
                            ipart.position.Y = (part.size.Y - ipart.size.Y) / 2;
                    }
                }
            }
        }

        // (un)fold the class help window
        private void toggle_classWindow_size(bool expand, bool playSound = true)
        {
            // Expanding sets the wide width, hides the parchment and both fold buttons and moves
            // the close button to the new right edge.
            if (expand)
            {
                // The page flip sound plays only when the width actually changes, so repeated
                // calls in the same state stay silent.
                if (classWindow.size.X != Globals.SIZE_X_CLASSWINDOW_EXPANDED)
                    SoundManager.I.playSound("sfx_pageFlip");
                classWindow.size.X = Globals.SIZE_X_CLASSWINDOW_EXPANDED;
                classWindow.mask.Width = 0;
                classWindow.uiPartsDict["foldedParchment"].visible = false;
                classWindow.uiPartsDict["expandWindow"].visible = false;
                classWindow.uiPartsDict["foldWindow"].visible = false;
                // The first extra collision area follows the new window size plus an 18 by 16
                // margin, and the second is zeroed completely.
                classWindow.extraCollisionSize[0] = classWindow.size + new Vector2(18f, 16f);
                classWindow.extraCollisionSize[1] = new Vector2(0f, 0f);

                // Right-aligns the close button: its X is the window width minus its own width.
                classWindow.uiPartsDict["closeClassWindow"].position.X = Globals.SIZE_X_CLASSWINDOW_EXPANDED - classWindow.uiPartsDict["closeClassWindow"].size.X;
                classWindow.borderSetTexture = "ui_stoneBorder";
                
            }
            else
            {
                // Folding restores the narrow width, sets the mask width to 158 and shows the
                // expand button again.
                if (classWindow.size.X != Globals.SIZE_X_CLASSWINDOW_FOLDED)
                    SoundManager.I.playSound("sfx_pageFlip");
                classWindow.size.X = Globals.SIZE_X_CLASSWINDOW_FOLDED;
                classWindow.mask.Width = 158;
                classWindow.uiPartsDict["expandWindow"].visible = true;
                classWindow.uiPartsDict["foldWindow"].visible = false;
                // The folded margin is 30 wide instead of 18; the second collision area keeps its
                // Y and only its X is zeroed.
                classWindow.extraCollisionSize[0] = classWindow.size + new Vector2(30f, 16f);
                classWindow.extraCollisionSize[1] = new Vector2(0f, classWindow.extraCollisionSize[1].Y);

                // The folded close button sits 8 pixels further right than a plain right-align
                // would put it.
                classWindow.uiPartsDict["closeClassWindow"].position.X = Globals.SIZE_X_CLASSWINDOW_FOLDED - classWindow.uiPartsDict["closeClassWindow"].size.X + 8;
                classWindow.borderSetTexture = "ui_stoneBorder";
            }
        }

        // play the shine effect over the class slot that was just changed
        private void playNewClassSlotFX(int classSlot = 0)
        {
            string partName = "changeClass";
            // Slot 0 maps to the part "changeClass3" and slot 1 to "changeClass4"; any other slot
            // looks up the part named just "changeClass".
            switch (classSlot)
            {
                case 0:
                    partName += "3";
                    break;
                case 1:
                    partName += "4";
                    break;
            }
            // Part positions are relative to their window, so the window position is added to get
            // the screen spot for the effect.
            Camera.addFXtoQueue("classChange_shine", "White", classWindow.position + classWindow.uiPartsDict[partName].position, true, -1f, 0f);
        }

        // set character edit onscreen
        private void reassignCharEdit(Window charEditWindow, string actorID, bool enableRaceChange = false, bool repositionWindow = true, bool enableCloseWindow = true)
        {
            // The window is made visible before the actor lookup, so it stays shown even when the
            // early return below fires.
            charEditWindow.visible = true;
            if (repositionWindow)
            {
                UIManager.I.bringWindowToFront(charEditWindow.name);
                // The editor is placed one pixel down and right of the class window, not at a spot
                // of its own.
                charEditWindow.position = classWindow.position + new Vector2(1, 1);
            }
            
            Actor a = ZoneManager.I.getActor(actorID);
            // An unknown actor ID stops setup here, and every part keeps the values from the last
            // actor shown.
            if (a == null)
                return;
            ActorType t = Data.actorTypes_array[a.actorTypeIDnum];

            // Ties the editor to the actor so the window can mark that actor in the scene.
            charEditWindow.actorIDToEncircle = actorID;

            charEditWindow.uiPartsDict["closeWindow"].visible = enableCloseWindow;
            // The name label is the part whose key equals the window's own name.
            charEditWindow.uiPartsDict[charEditWindow.name].text = a.name;
            // Cursor links are cleared each call so a link to a dialog button from an earlier call
            // cannot linger.
            charEditWindow.uiPartsDict[charEditWindow.name].buttonCursor_changeToUIPartOnThisDirection.Clear();

            // Only in dialog mode with at least one option button does pressing down, direction
            // (0, 1), leave the name label for the first option.
            if (currentMode == gameMode.dialog)
                if (dialogOptionButtons.Count > 0)
                    charEditWindow.uiPartsDict[charEditWindow.name].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = dialogOptionButtons[0]; // make it so the cursor moves on to the first dialog option button!

            ((UIActorContent)charEditWindow.uiPartsDict["portrait"]).value = actorID;
            ((UIActorContent)charEditWindow.uiPartsDict["portrait2"]).value = actorID;

            // hide some parts depending on actor type
            bool humanoid = Data.actorTypes_array[a.actorTypeIDnum].humanoid;
            // Face and head rows depend on whether the actor type defines sprites for those body
            // parts.
            bool face = Data.actorTypes_array[a.actorTypeIDnum].bodyPartSprites.ContainsKey("face");
            bool head = Data.actorTypes_array[a.actorTypeIDnum].bodyPartSprites.ContainsKey("head");
            // The skin row shows only when there is more than one palette to cycle through; with
            // one it is hidden.
            bool skin = Data.actorTypes_array[a.actorTypeIDnum].skinPalettes.Count>1;
            // Armor uses the same humanoid flag as cloth, so the two rows always show or hide
            // together.
            bool armor = Data.actorTypes_array[a.actorTypeIDnum].humanoid;
            // Boats hide every appearance row; the portrait and window height are adjusted for
            // this further down.
            bool not_a_boat = !t.iAmABoat;

            // Each row's prev button, next button, name and number label take the same flag, so a
            // row shows or hides as one unit.
            charEditWindow.uiPartsDict["head_prev"].visible = (not_a_boat && head);
            charEditWindow.uiPartsDict["face_prev"].visible = (not_a_boat && face);
            charEditWindow.uiPartsDict["skin_prev"].visible = (not_a_boat && skin);
            charEditWindow.uiPartsDict["cloth_prev"].visible = (not_a_boat && humanoid);
            // The legs row is hidden for every actor type, though its number is still computed
            // below.
            charEditWindow.uiPartsDict["legs_prev"].visible = false;
            charEditWindow.uiPartsDict["armor_prev"].visible = (not_a_boat && armor);

            charEditWindow.uiPartsDict["head_next"].visible = (not_a_boat && head);
            charEditWindow.uiPartsDict["face_next"].visible = (not_a_boat && face);
            charEditWindow.uiPartsDict["skin_next"].visible = (not_a_boat && skin);
            charEditWindow.uiPartsDict["cloth_next"].visible = (not_a_boat && humanoid);
            charEditWindow.uiPartsDict["legs_next"].visible = false;
            charEditWindow.uiPartsDict["armor_next"].visible = (not_a_boat && armor);

            charEditWindow.uiPartsDict["headName"].visible = (not_a_boat && head);
            charEditWindow.uiPartsDict["faceName"].visible = (not_a_boat && face);
            charEditWindow.uiPartsDict["skinName"].visible = (not_a_boat && skin);
            charEditWindow.uiPartsDict["clothName"].visible = (not_a_boat && humanoid);
            charEditWindow.uiPartsDict["legsName"].visible = false;
            charEditWindow.uiPartsDict["armorName"].visible = (not_a_boat && armor);

            charEditWindow.uiPartsDict["num_head"].visible = (not_a_boat && head);
            charEditWindow.uiPartsDict["num_face"].visible = (not_a_boat && face);
            charEditWindow.uiPartsDict["num_skin"].visible = (not_a_boat && skin);
            charEditWindow.uiPartsDict["num_cloth"].visible = (not_a_boat && humanoid);
            charEditWindow.uiPartsDict["num_legs"].visible = false;
            charEditWindow.uiPartsDict["num_armor"].visible = (not_a_boat && armor);
            
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["head_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["face_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["skin_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["cloth_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["legs_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["armor_prev"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["custom_prev"]).value = actorID;

            ((Tactics.UI.Button)charEditWindow.uiPartsDict["head_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["face_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["skin_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["cloth_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["legs_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["armor_next"]).value = actorID;
            ((Tactics.UI.Button)charEditWindow.uiPartsDict["custom_next"]).value = actorID;

            // update numbers of all parts to match ids
            charEditWindow.uiPartsDict["num_head"].text = "";
            charEditWindow.uiPartsDict["num_face"].text = "";
            charEditWindow.uiPartsDict["num_skin"].text = "";
            charEditWindow.uiPartsDict["num_cloth"].text = "";
            charEditWindow.uiPartsDict["num_legs"].text = "";
            charEditWindow.uiPartsDict["num_armor"].text = "";

            // The number is the position of the actor's current sprite in its type's list for that
            // part; it stays empty when the type or actor lacks the part or the sprite is not in
            // the list.
            if (t.bodyPartSprites.ContainsKey("head") && a.bodyParts.ContainsKey("head"))
                if (t.bodyPartSprites["head"].Contains(a.bodyParts["head"].sprite))
                    charEditWindow.uiPartsDict["num_head"].text = t.bodyPartSprites["head"].IndexOf(a.bodyParts["head"].sprite).ToString();
            if (t.bodyPartSprites.ContainsKey("face") && a.bodyParts.ContainsKey("face"))
                if (t.bodyPartSprites["face"].Contains(a.bodyParts["face"].sprite))
                    charEditWindow.uiPartsDict["num_face"].text = t.bodyPartSprites["face"].IndexOf(a.bodyParts["face"].sprite).ToString();
            if (t.bodyPartSprites.ContainsKey("legs") && a.bodyParts.ContainsKey("legs"))
                if (t.bodyPartSprites["legs"].Contains(a.bodyParts["legs"].sprite))
                    charEditWindow.uiPartsDict["num_legs"].text = t.bodyPartSprites["legs"].IndexOf(a.bodyParts["legs"].sprite).ToString();

            // The skin index is read from Data.actorTypes by the actor's type ID, while the check
            // above uses the array entry by type number.
            if (t.skinPalettes.Contains(a.skinPalette))
                charEditWindow.uiPartsDict["num_skin"].text = Data.actorTypes[a.actorTypeID].skinPalettes.IndexOf(a.skinPalette).ToString();
            else
            {

            }
            // Cloth and armor numbers index into lists of palettes the player may use, shared by
            // all types; other palettes leave the label empty.
            if (Data.playerUsable_clothPalettes.Contains(a.clothPalette))
                charEditWindow.uiPartsDict["num_cloth"].text = Data.playerUsable_clothPalettes.IndexOf(a.clothPalette).ToString();
            else
            {

            }
            if (Data.playerUsable_armorPalettes.Contains(a.armorPalette))
                charEditWindow.uiPartsDict["num_armor"].text = Data.playerUsable_armorPalettes.IndexOf(a.armorPalette).ToString();
            else
            {

            }
            // Single-digit numbers get a leading zero (3 becomes "03"); two-digit and empty labels
            // are left as they are.
            if (charEditWindow.uiPartsDict["num_head"].text.Length == 1)
                charEditWindow.uiPartsDict["num_head"].text = "0" + charEditWindow.uiPartsDict["num_head"].text;
            if (charEditWindow.uiPartsDict["num_face"].text.Length == 1)
                charEditWindow.uiPartsDict["num_face"].text = "0" + charEditWindow.uiPartsDict["num_face"].text;
            if (charEditWindow.uiPartsDict["num_skin"].text.Length == 1)
                charEditWindow.uiPartsDict["num_skin"].text = "0" + charEditWindow.uiPartsDict["num_skin"].text;
            if (charEditWindow.uiPartsDict["num_cloth"].text.Length == 1)
                charEditWindow.uiPartsDict["num_cloth"].text = "0" + charEditWindow.uiPartsDict["num_cloth"].text;
            if (charEditWindow.uiPartsDict["num_legs"].text.Length == 1)
                charEditWindow.uiPartsDict["num_legs"].text = "0" + charEditWindow.uiPartsDict["num_legs"].text;
            if (charEditWindow.uiPartsDict["num_armor"].text.Length == 1)
                charEditWindow.uiPartsDict["num_armor"].text = "0" + charEditWindow.uiPartsDict["num_armor"].text;

            // move visual of actor down to compensate for lesser amount of buttons shown!
            if (!not_a_boat)
            {
                // Boats show fewer rows, so the portrait moves up to (144, 68) and the window
                // shrinks to 160 high.
                charEditWindow.uiPartsDict["portrait2"].position = new Vector2(16 * 9, 4 * 17);
                charEditWindow.size.Y = 160;
            }
            else
            {
                // Other actors get the portrait at (32, 168) under the rows and a window 240 high.
                charEditWindow.uiPartsDict["portrait2"].position = new Vector2(16 * 2, 168);
                charEditWindow.size.Y = 240;
            }

            // show race ui stuff if entering chargen window, hide it if not
            charEditWindow.uiPartsDict["raceName"].visible = false;
            // The race controls are hidden first so that a window reused outside character
            // creation does not keep them.
            charEditWindow.uiPartsDict["race_next"].visible = false;
            charEditWindow.uiPartsDict["race_prev"].visible = false;
            // The actor is fetched again here by the same ID; a was already checked for null
            // above.
            string actorType = ZoneManager.I.getActor(actorID).actorTypeID;
            if (enableRaceChange || currentMode == gameMode.chargen)
            {
                // This sets the height outright and replaces the 160 or 240 chosen above, so with
                // race change on a boat's editor is 280 high too.
                charEditWindow.size.Y = 280;

                charEditWindow.uiPartsDict["raceName"].text = Data.actorTypes[actorType].name;

                ((Tactics.UI.Button)charEditWindow.uiPartsDict["race_next"]).value = actorID;
                ((Tactics.UI.Button)charEditWindow.uiPartsDict["race_prev"]).value = actorID;

                charEditWindow.uiPartsDict["raceName"].visible = true;
                charEditWindow.uiPartsDict["race_next"].visible = true;
                charEditWindow.uiPartsDict["race_prev"].visible = true;

                charEditWindow.uiPartsDict["raceName"].tooltipTitle = Data.actorTypes[actorType].name;
                charEditWindow.uiPartsDict["raceName"].tooltip = Data.actorTypes[actorType].description;

                // Centres the race name on x = 120 using the font's measured width: a name 60
                // pixels wide starts at 90.
                charEditWindow.uiPartsDict["raceName"].position.X = 120 - Game1.fonts[charEditWindow.uiPartsDict["raceName"].font].MeasureString(charEditWindow.uiPartsDict["raceName"].text).X / 2f;

                charEditWindow.uiPartsDict["race_prev"].tooltipTitle = Data.actorTypes[actorType].name;
                charEditWindow.uiPartsDict["race_next"].tooltipTitle = Data.actorTypes[actorType].name;

                charEditWindow.uiPartsDict["race_prev"].tooltip = Data.actorTypes[actorType].description;
                charEditWindow.uiPartsDict["race_next"].tooltip = Data.actorTypes[actorType].description;

                // Outside button-cursor mode the cursor is put on head_next now and a timer is
                // also started; otherwise only the shorter timer is started.
                if (!buttonCursorMode)
                {
                    UIManager.I.timer(0.3f, "pointButtonCursorAt_charEdit_noRestrict");
                    pointButtonCursorAt(charEditWindow, "head_next", false);
                }
            }
            else
                UIManager.I.timer(0.1f, "pointButtonCursorAt_charEdit");

            // custom body parts
            charEditWindow.uiPartsDict["customPart"].visible = false;
            charEditWindow.uiPartsDict["custom_prev"].visible = false;
            charEditWindow.uiPartsDict["custom_next"].visible = false;
            charEditWindow.uiPartsDict["custom_name"].visible = false;

            // Custom body part controls appear only in build mode and are hidden again in every
            // other mode.
            if (currentMode == gameMode.build)
            {
                charEditWindow.uiPartsDict["customPart"].visible = true;
                charEditWindow.uiPartsDict["custom_prev"].visible = true;
                charEditWindow.uiPartsDict["custom_next"].visible = true;
                charEditWindow.uiPartsDict["custom_name"].visible = true;

                // The shared "bodyPart" dropdown is refilled with the parts of this actor type's
                // body structure, so it lists only valid parts for the last editor set up.
                Tactics.UI.UITextInput.dropdownLists["bodyPart"].Clear();
                Tactics.UI.UITextInput.dropdownLists["bodyPart"].AddRange(Data.bodyStructures[Data.actorTypes[actorType].bodyStructure].bodyParts);

                // The height is added to whatever was set above, so a build-mode editor with race
                // change comes to 280 + 40 = 320.
                charEditWindow.size.Y += 40;
            }
            
        }
        // find a character editor by actor ID tied to it
        private Window getCharEditWindow(string actorID)
        {
            // Editors are matched by the actor ID stored in their portrait part, and the first
            // match in this order wins.
            if (((UIActorContent)charEdit1.uiPartsDict["portrait"]).value == actorID)
                return charEdit1;
            // Only charEdit2 is null-checked; when it is present, charEdit3 and charEdit4 are read
            // as well.
            if (charEdit2 != null) // character building mode uses multiple char edits
            {
                if (((UIActorContent)charEdit2.uiPartsDict["portrait"]).value == actorID)
                    return charEdit2;
                else if (((UIActorContent)charEdit3.uiPartsDict["portrait"]).value == actorID)
                    return charEdit3;
                else if (((UIActorContent)charEdit4.uiPartsDict["portrait"]).value == actorID)
                    return charEdit4;
            }

            // charEditWindow is tried last, after all numbered editors.
            if (((UIActorContent)charEditWindow.uiPartsDict["portrait"]).value == actorID)
                return charEditWindow;
            // Null means no editor currently shows this actor.
            return null;
        }

        // update turn order window to match ABS AI act timers
        private void turnOrder_matchActTimers()
        {
            // Three parallel lists filled by the zone: the IDs, the timers and the facing of each
            // upcoming entry, at the same index in each.
            List<string> actorIDs = new List<string>();
            List<float> actorTimers = new List<float>();
            List<int> actorDirections = new List<int>();

            // One fewer entry than there are slots is asked for, leaving the last slot for the
            // actor acting now.
            ZoneManager.I.z.getOrderOfActTimers(turnOrder_selectGrid.uiParts.Count - 1, ref actorIDs, ref actorTimers, ref actorDirections);

            // Slots are filled from the last index downward, so the acting actor and the soonest
            // entries sit at the end of the grid.
            int ourIndex = turnOrder_selectGrid.uiParts.Count - 1;
            // the actor whose turn it is right now takes the last slot
            Actor currentActor = ZoneManager.I.getCurrentActor();

            // When no one is acting, ourIndex stays at the last slot and the first upcoming entry
            // takes it.
            if (ZoneManager.I.currentTurn != "" && currentActor != null)
            {
                ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex]).value = ZoneManager.I.currentTurn;
                turnOrder_timeGrid.uiParts[ourIndex].text = "Now";

                turnOrder_timeGrid.uiParts[ourIndex].text = "";

                // The glow colour follows the same blue, red, green order as the upcoming slots:
                // controllable first, then hostile, then others.
                if (currentActor.isControllable())
                    turnOrder_bgGrid.uiParts[ourIndex].texture = "ui_turnOrderBlueGlow";
                else if (ZoneManager.I.getCurrentActor() != null && ZoneManager.I.getCurrentActor().isHostile())
                    turnOrder_bgGrid.uiParts[ourIndex].texture = "ui_turnOrderRedGlow";
                else
                    turnOrder_bgGrid.uiParts[ourIndex].texture = "ui_turnOrderGreenGlow";

                // dont show charge time on boat actors only! give the boat puppet time to get settled while someone's riding them
                if (Data.actorTypes_array[currentActor.actorTypeIDnum].iAmABoat)
                    turnOrder_timeGrid.uiParts[ourIndex].text = "";

                // The current slot draws black text on a fill, unlike the upcoming slots, whose
                // text is set transparent below.
                turnOrder_timeGrid.uiParts[ourIndex].textColor = Color.Black;
                turnOrder_timeGrid.uiParts[ourIndex].drawBGFillFontIfPossible = true;
                // With 8 slots, the acting actor takes slot 7 and the 7 entries go into slots 6
                // down to 0.
                ourIndex--;
            }

            // Set once the "endBoarding_act" entry is reached; every entry after it is drawn as an
            // empty grey slot.
            bool doneWithRealAIs = false;

            for (int i=0;i<actorIDs.Count;i++)
            {
                Actor actor = ZoneManager.I.getActor(actorIDs[i]);
                
                // The time text is drawn transparent but still written, because
                // turnOrder_assignPointer parses these labels to place its pointer.
                turnOrder_timeGrid.uiParts[ourIndex-i].textColor = Color.Transparent;
                turnOrder_timeGrid.uiParts[ourIndex - i].drawBGFillFontIfPossible = false;
                // The check runs before the marker is found, so the "endBoarding_act" entry itself
                // still gets its time text.
                if (doneWithRealAIs)
                    turnOrder_timeGrid.uiParts[ourIndex - i].text = "";
                else
                    turnOrder_timeGrid.uiParts[ourIndex-i].text = Data.avs["actTime"].icon + actorTimers[i];
                ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex-i]).value = actorIDs[i];
                // Hostile portraits use the negated direction and others use 180 minus it, so the
                // two sides face opposite ways in the strip; the raw direction is kept in IDnum.
                if (actor != null && actor.hostile)
                    ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex - i]).fValue2 = -actorDirections[i];
                else
                    ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex - i]).fValue2 = 180 - actorDirections[i];
                ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex-i]).IDnum = actorDirections[i];

                if (actor != null)
                {
                    ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex-i]).tooltipIcons = Data.avs["HP"].icon + actor.getActorValue("HP", true) + "  " + Data.avs["MP"].icon + actor.getActorValue("MP", true);
                    
                    // Background priority: dying while incapacitated or drowning gives black, then
                    // controllable blue, hostile red, and green for all others.
                    if (actor.incapacitated && actor.getActorValue("dying", true) > 0)
                        turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderBlack";
                    else if (actor.getActorValue(Data.avIndex_drowning, true)>0)
                        turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderBlack";
                    else if (actor.isControllable())
                        turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderBlue";
                    else if (actor.isHostile())
                        turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderRed";
                    else
                        turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderGreen";

                    // After the boarding marker, even real actors are greyed out and their ID and
                    // time are cleared.
                    if (doneWithRealAIs)
                    {
                        turnOrder_bgGrid.uiParts[ourIndex - i].texture = "ui_turnOrderGrey";
                        ((UIActorContent)turnOrder_selectGrid.uiParts[ourIndex - i]).value = "";
                        turnOrder_timeGrid.uiParts[ourIndex - i].text = "";
                    }

                }
                else
                {
                    // Entries with no matching actor are timer entries of other kinds and get a
                    // white background.
                    turnOrder_bgGrid.uiParts[ourIndex-i].texture = "ui_turnOrderWhite";
                    if (actorIDs[i] == "endBoarding_act")
                        doneWithRealAIs = true;
                }
                
                // As with the current slot, boats never show a time.
                if (actor != null)
                    if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                        turnOrder_timeGrid.uiParts[ourIndex - i].text = "";
            }
        }

        // place the pointer to show the player when they'll get an action
        private void turnOrder_assignPointer(string action="")
        {
            // An empty action hides the pointer and its icon.
            if (action == "")
            {
                turnOrderWindow.uiPartsDict["pointer"].visible = false;
                turnOrderWindow.uiPartsDict["pointer_action"].visible = false;
            }
            else
            {
                // Outside combat mode a named action leaves the pointer as it was.
                if (currentMode == gameMode.combat)
                {
                    turnOrderWindow.uiPartsDict["pointer"].visible = false;
                    turnOrderWindow.uiPartsDict["pointer_action"].visible = false;

                    // The action's charge formula is run for the current actor and that actor's
                    // value for the action, then cut to an int (12.9 becomes 12).
                    int chargeTime = (int)Data.actions[action].chargeTime.calculate(ZoneManager.I.getCurrentActor(), null, ZoneManager.I.getCurrentActor().getActorValue(action));

                    // A charge time of zero leaves the pointer hidden.
                    if (chargeTime!=0)
                    {
                        turnOrderWindow.uiPartsDict["pointer"].visible = true;
                        turnOrderWindow.uiPartsDict["pointer_action"].visible = true;

                        // The pointer starts 96 pixels in from the right edge, where the acting
                        // actor's slot is.
                        float pos = turnOrderWindow.size.X - 96;

                        int otherTime = 0;
                        foreach (UIPart timePart in turnOrder_timeGrid.uiParts)
                        {
                            // Only labels whose text after the first character parses as an
                            // integer count, so "Now", empty labels and timers with a fraction are
                            // ignored.
                            if (timePart.text != "Now" && timePart.text != "" && int.TryParse(timePart.text.Remove(0, 1), out otherTime))
                            {
                                int time = int.Parse(timePart.text.Remove(0, 1)); // skip act symbol

                                // Each listed time at or below the charge time moves the pointer
                                // one 40 pixel slot left: with width 400, times 5, 10 and 20 and
                                // charge 12, pos goes 304, 264, 224.
                                if (chargeTime >= time)
                                    pos -= 40;
                            }
                        }

                        // Rounds down to an even pixel and adds 4: 224 becomes 228, and 305
                        // becomes 308.
                        pos = pos - pos % 2 + 4; // it is done, arrow will be pixel perfect!! we have solved the issue!

                        turnOrderWindow.uiPartsDict["pointer"].position.X = pos;
                        turnOrderWindow.uiPartsDict["pointer_action"].position.X = pos;

                        // The icon takes the action's texture and palette colours so it matches
                        // the action chosen.
                        turnOrderWindow.uiPartsDict["pointer_action"].texture = Data.actions[action].icon;
                        turnOrderWindow.uiPartsDict["pointer_action"].pR = Data.actions[action].icon_pR;
                        turnOrderWindow.uiPartsDict["pointer_action"].pG = Data.actions[action].icon_pG;
                        turnOrderWindow.uiPartsDict["pointer_action"].pB = Data.actions[action].icon_pB;
                    }
                }
            }
        }


        // visual actor status effects

        // show HP/Healing, MP/Perilous turn twirl, and KP/Counter twirl bars on small tab windows over each party member, using party as the list of people to show
        public void showSmallTabWindows(string actorID="")
        {
            // Nothing is shown while the UI is hidden, and the specific-actor flag is not touched.
            if (Game1.currentGameState.hiddenUI)
                return;
            Vector2 extraPos;
            int i;
            // Tabs sit half a tile left and one tile above the actor's screen position, then shift
            // by this offset: tile 16 at scale 2 gives (-16, -32) + (8, 7) = (-8, -25).
            extraPos = new Vector2(8, 7);
            if (actorID != "")
            {
                // hide all the other ones first!
                hideSmallTabWindows();
                // The flag is set even when a check below returns without showing anything.
                viewingTabWindowOfSpecificActor = true;

                Actor actor = ZoneManager.I.getActor(actorID);
                if (actor != null)
                {
                    // Each of these checks returns with every tab hidden: invisible actors not
                    // controlled by the player, a running HP timer, stats the viewer cannot see,
                    // or riding on a type that hides stats while mounted.
                    if (!actor.controllable && actor.getActorValue(Data.avIndex_invisible) > 0)
                        return;
                    if (actor.showHPTimer > 0)
                        return;
                    if (!actor.canSeeStats())
                        return;
                    if (Data.actorTypes_array[actor.actorTypeIDnum].hideStatsWhileRiding && actor.mountedOn != "")
                        return;
                    if (!actor.incapacitated && actor.visible)
                    {
                        // A single actor always uses the first tab window.
                        smallTabWindows[0].position = Game1.camera.getActorScreenPosition(actor) - new Vector2(Game1.tileSize * Game1.camera.scale / 2f, Game1.tileSize * Game1.camera.scale) + extraPos;
                        smallTabWindows[0].visible = true;

                        ((UIActorContent)smallTabWindows[0].uiPartsDict["HPBar"]).value = actorID;
                        ((UIActorContent)smallTabWindows[0].uiPartsDict["MPBar"]).value = actorID;
                        ((UIActorContent)smallTabWindows[0].uiPartsDict["CrewBar"]).value = actorID;
                        // Boats show the crew bar in place of the MP bar; both bars get the actor
                        // ID so either can draw.
                        if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                        {
                            smallTabWindows[0].uiPartsDict["MPBar"].visible = false;
                            smallTabWindows[0].uiPartsDict["CrewBar"].visible = true;
                        }
                        else
                        {
                            smallTabWindows[0].uiPartsDict["MPBar"].visible = true;
                            smallTabWindows[0].uiPartsDict["CrewBar"].visible = false;
                        }
                        smallTabWindows[0].actorIDToEncircle = actorID;
                    }
                }
            }
            else
            {
                i = 0;
                // In travel and overseer modes one tab is given to each party member, in party
                // order.
                if (currentMode == gameMode.travel || currentMode == gameMode.overseer)
                {
                    foreach (Actor actor in Game1.currentGameState.partyActors)
                    {
                        if (actor.showHPTimer > 0)
                            continue;
                        smallTabWindows[i].position = Game1.camera.getActorScreenPosition(actor) - new Vector2(Game1.tileSize * Game1.camera.scale / 2f, Game1.tileSize * Game1.camera.scale) + extraPos;
                        // Incapacitated members get a tab placed and bound but left unshown.
                        if (!actor.incapacitated)
                            smallTabWindows[i].visible = true;

                        ((UIActorContent)smallTabWindows[i].uiPartsDict["HPBar"]).value = actor.ID;
                        ((UIActorContent)smallTabWindows[i].uiPartsDict["MPBar"]).value = actor.ID;
                        if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                        {
                            smallTabWindows[i].uiPartsDict["MPBar"].visible = false;
                            smallTabWindows[i].uiPartsDict["CrewBar"].visible = true;
                        }
                        else
                        {
                            smallTabWindows[i].uiPartsDict["MPBar"].visible = true;
                            smallTabWindows[i].uiPartsDict["CrewBar"].visible = false;
                        }
                        i++;
                    }
                }
                else if (currentMode == gameMode.combat || currentMode == gameMode.action)
                {
                    // In combat and action modes tabs follow the act timer order, not the party
                    // order.
                    foreach (ActTimer act in ZoneManager.I.z.actTimers)
                    {
                        Actor actor = ZoneManager.I.getActor(act.actorID);

                        // Timers that are not actor timers, and actors that are missing,
                        // incapacitated or hidden, are skipped without using a tab.
                        if (act.isAnActorTimer() && actor!=null && !actor.incapacitated && actor.visible)
                        {
                            // When the tabs run out the rest of the timers get none.
                            if (i >= smallTabWindows.Count)
                                break;
                            if (!actor.controllable && actor.getActorValue(Data.avIndex_invisible) > 0)
                                continue;
                            if (actor.showHPTimer > 0)
                                continue;
                            if (Data.actorTypes_array[actor.actorTypeIDnum].hideStatsWhileRiding && actor.mountedOn != "")
                                continue;
                            // The Y offset multiplies by 1f, which gives the same position as the
                            // other branches.
                            smallTabWindows[i].position = Game1.camera.getActorScreenPosition(actor) - new Vector2(Game1.tileSize * Game1.camera.scale / 2f, Game1.tileSize * 1f * Game1.camera.scale) + extraPos;
                            smallTabWindows[i].visible = true;

                            ((UIActorContent)smallTabWindows[i].uiPartsDict["HPBar"]).value = act.actorID;
                            ((UIActorContent)smallTabWindows[i].uiPartsDict["MPBar"]).value = act.actorID;
                            ((UIActorContent)smallTabWindows[i].uiPartsDict["CrewBar"]).value = act.actorID;
                            if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                            {
                                smallTabWindows[i].uiPartsDict["MPBar"].visible = false;
                                smallTabWindows[i].uiPartsDict["CrewBar"].visible = true;
                            }
                            else
                            {
                                smallTabWindows[i].uiPartsDict["MPBar"].visible = true;
                                smallTabWindows[i].uiPartsDict["CrewBar"].visible = false;
                            }

                            smallTabWindows[i].actorIDToEncircle = act.actorID;
                            // i only advances for a shown actor, so skipped entries leave no empty
                            // tab.
                            i++;
                        }
                    }
                }
                // finally, do the mount/player check and remove them if they're ridden and the player isn't riding them
                foreach (Window smallTab in smallTabWindows)
                {
                    // This pass covers every tab, including ones not set this call, and reads
                    // whichever actor ID the HP bar still holds.
                    string tab_actorID = ((UIActorContent)smallTab.uiPartsDict["HPBar"]).value;
                    Actor a = ZoneManager.I.getActor(tab_actorID);

                    // A missing actor or one at zero or less HP hides its tab, whatever the
                    // branches above set.
                    if (a == null || a.getActorValue(Data.avIndex_HP, true) <= 0)
                        smallTab.visible = false;

                    // A tab over an actor that is being ridden moves down half a tile: 16 × 2 ×
                    // 0.5 = 16 pixels at tile 16 and scale 2.
                    if (a!=null)
                        if (a.mountedBy != "")
                            smallTab.position += new Vector2(0, Game1.tileSize * Game1.camera.scale * 0.5f);
                }
            }
        }

        /// <summary>
        /// Hides every tab and clears its ring target; the bar actor IDs are left as they are.
        /// </summary>
        public void hideSmallTabWindows()
        {
            foreach (Window smallTab in smallTabWindows)
            {
                smallTab.visible = false;
                // Clearing the ring target stops a hidden tab from still marking its last actor.
                smallTab.actorIDToEncircle = "";
            }
        }

        
    }
}
