/*
 * Builds the rows of the save/load menu and fills the tactical action evaluation popup.
 * addNewSaveSlot adds one row per save name to saveSelectGrid and starts loading that save's
 * preview file; loadSavePreviewData fills the row named by loadingSavePreview_temp, records its
 * last-played date, and sortSaves then reorders the grid newest first. canSave decides whether
 * saving is allowed and why not, and clearSaveStuff empties the grid and the cached save
 * portraits. reassign_actEvaluateWindow shows the evaluation popup, counts the rows its helpers
 * fill through a shared counter, sizes the window from that count, and then places the action name
 * window relative to it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Adds one 536x52 row for saveName to the save grid, with a name field, save/load/delete
        /// buttons in a column starting at x1, and, for an existing save, placeholder parts (last
        /// played, time played, portraits, world date, money) that loadSavePreviewData fills in
        /// later by their keys.
        /// </summary>
        public void addNewSaveSlot(string saveName, int slotnum)
        {
            UI.UIGroup newGroup = new UI.UIGroup(new Vector2(0, 0), new Vector2(536, 52), saveName, null, Color.White, 2, "");
            // ugY is the row's top; x1 is the left edge of the button column and saveName_x the
            // left edge of the text column, so the other parts are placed as offsets from these.
            float ugY = 0f, x1 = 422, saveName_x = 77;
            UI.UITextInput textInput = new UI.UITextInput(saveName, new Vector2(saveName_x, ugY + 1f), new Vector2(160, 13), saveName, "generic", false, "", "", "textInput_saveName_entered");
            textInput.allowBrackets = false;
            newGroup.addUIPart(textInput);
            // The buttons are 38 px apart (x1, x1+38, x1+76); each carries the save name in value,
            // so its handler knows which slot it belongs to.
            UI.Button saveButton = new UI.Button("nes_saveIcon", null, new Vector2(x1, ugY + 10), new Vector2(32, 32), "saveButton", "saveButton", -1, null, false, "", "Save game.");
            newGroup.addUIPart(saveButton);
            saveButton.downColor = Color.Red;
            saveButton.hoverColor = Color.Gold;
            saveButton.upColor = Color.White;
            saveButton.value = saveName;
            // The 32x32 button draws only a 16 px wide source rectangle of its icon texture.
            saveButton.sourceRect.Width = 16;
            saveButton.animateOnlyOnHover = true;
            saveButton.setAnimation(1.0f, 0.30f, true);
            saveButton.color = Color.White;
            UI.Button loadButton = new UI.Button("nes_loadIcon", null, new Vector2(x1 + 38, ugY + 10), new Vector2(32, 32), "loadButton", "loadButton", -1, null, false, "", "Load save. (You'll lose any unsaved progress in your current game.)");
            newGroup.addUIPart(loadButton);
            loadButton.hoverColor = Color.Gold;
            loadButton.downColor = Color.Red;
            loadButton.upColor = Color.White;
            loadButton.value = saveName;
            loadButton.sourceRect.Width = 16;
            loadButton.animateOnlyOnHover = true;
            loadButton.setAnimation(1.0f, 0.2f, true);
            loadButton.color = Color.White;
            UI.Button deleteSaveButton = new UI.Button("nes_trashIcon", null, new Vector2(x1 + 76, ugY + 10), new Vector2(32, 32), "deleteButton", "deleteButton", -1, null, false, "", "Delete file permanently.");
            newGroup.addUIPart(deleteSaveButton);
            deleteSaveButton.downColor = Color.Red;
            deleteSaveButton.hoverColor = Color.Gold;
            deleteSaveButton.upColor = Color.White;
            deleteSaveButton.value = saveName;
            deleteSaveButton.canBePointedAtByButtonCursor = true;
            deleteSaveButton.sourceRect.Width = 16;
            deleteSaveButton.animateOnlyOnHover = true;
            deleteSaveButton.setAnimation(1.0f, 0.14f, true);
            deleteSaveButton.color = Color.White;
            // The save button stays visible only in menu mode, outside combat, and when hardcore
            // mode allows saving; any other case hides it.
            if (!(currentMode == gameMode.menu && !ZoneManager.I.combatMode) || !Game1.currentGameState.isSavingAllowedByHardcoreMode(""))
                saveButton.visible = false;
            // Rows whose name contains "Quicksave" or starts with "Autosave" never show a save
            // button, so those slots can only be loaded or deleted.
            bool autosave = saveName.Contains("Quicksave") || saveName.StartsWith("Autosave");
            if (autosave) saveButton.visible = false;
            // The row is added before the existence check, so a slot with no save data still
            // appears, showing only its name field.
            saveSelectGrid.addUIPart(newGroup, -1);
            if (!DataManager.checkIfSaveExists(saveName))
            {
                loadButton.visible = false;
                deleteSaveButton.visible = false;
            }
            else
            {
                newGroup.outlineColor = Color.White;
                // Existing autosave rows get a dark grey outline instead of white, which sets them
                // apart from manual saves.
                if (autosave) newGroup.outlineColor = new Color(0.27f, 0.27f, 0.27f, 1f);
                newGroup.addUIPart(new UI.UIPart("factionIcon_jasce", null, new Vector2(saveName_x + 6, ugY + 26), new Vector2(16, 16), "factionIcon", Color.White));
                // The faction icon starts with no texture; loadSavePreviewData assigns one only
                // when the preview names a known faction with a loaded icon.
                newGroup.uiPartsDict["factionIcon"].texture = "";

                // Empty parts keyed "lastPlayed" and "gameTime" are placeholders whose text
                // loadSavePreviewData replaces.
                newGroup.addUIPart(new UI.UIPart("", null, new Vector2(saveName_x + 30, ugY + 19), "", "generic", Vector2.Zero, Color.White, null, "lastPlayed"));
                newGroup.addUIPart(new UI.UIPart("", null, new Vector2(saveName_x + 28, ugY + 34), "Time Played:", "generic", Vector2.Zero, Color.White, null));
                newGroup.addUIPart(new UI.UIPart("", null, new Vector2(saveName_x + 120, ugY + 34), "", "generic", Vector2.Zero, Color.White, null, "gameTime"));

                float actor_x = 218, width_of_actor_icon = 32, preview_x = 1f;
                // The preview image is optional; without it the row just has no thumbnail or image
                // tooltip.
                if (DataManager.checkIfFileExistsInSave(saveName, "savePreviewImage.png"))
                {
                    // The texture key includes slotnum, so each slot registers its own preview
                    // texture rather than sharing one key.
                    Game1.addTexture("savePreviewImage" + slotnum.ToString(), DataManager.loadTexture2D(Data.filepath_SaveData + saveName + "/savePreviewImage.png"));
                    newGroup.addUIPart(new UI.UIPart("savePreviewImage" + slotnum.ToString(), null, new Vector2(preview_x, ugY + 1), new Vector2(75, 50), "savePreviewImage", null, "", "<adjY=-19><thinnerIcon=savePreviewImage" + slotnum.ToString() + ">"));

                    newGroup.uiPartsDict["savePreviewImage"].tooltipOffset_sizeMult = new Vector2(-0.1f, 0f);
                    // The tooltip is made at least 10 px wider than the preview image so the
                    // enlarged image fits inside it.
                    newGroup.uiPartsDict["savePreviewImage"].tooltipMinWidth = Game1.textures["savePreviewImage" + slotnum.ToString()].Width + 10;
                }

                // Six portrait slots are laid 32 px apart from x = 218, giving x = 218, 250, 282,
                // 314, 346 and 378; their actor IDs stay empty until the preview data supplies
                // them.
                newGroup.addUIPart(new UI.UIActorContent("actor0", "", "prefabPortrait", new Vector2(actor_x, ugY + 6), null, null, 10, 10, 2f, 0f));
                newGroup.addUIPart(new UI.UIActorContent("actor1", "", "prefabPortrait", new Vector2(actor_x + width_of_actor_icon, ugY + 6), null, null, 10, 10, 2f, 0f));
                newGroup.addUIPart(new UI.UIActorContent("actor2", "", "prefabPortrait", new Vector2(actor_x + width_of_actor_icon * 2, ugY + 6), null, null, 10, 10, 2f, 0f));
                newGroup.addUIPart(new UI.UIActorContent("actor3", "", "prefabPortrait", new Vector2(actor_x + width_of_actor_icon * 3, ugY + 6), null, null, 10, 10, 2f, 0f));
                newGroup.addUIPart(new UI.UIActorContent("actor4", "", "prefabPortrait", new Vector2(actor_x + width_of_actor_icon * 4, ugY + 6), null, null, 10, 10, 2f, 0f));
                newGroup.addUIPart(new UI.UIActorContent("actor5", "", "prefabPortrait", new Vector2(actor_x + width_of_actor_icon * 5, ugY + 6), null, null, 10, 10, 2f, 0f));
                // depthMod falls from 100 for actor0 by 20 per slot down to 0 for actor5, so
                // overlapping portraits get a fixed depth order from left to right.
                newGroup.uiPartsDict["actor0"].depthMod = (5-0) * 20f;
                newGroup.uiPartsDict["actor1"].depthMod = (5-1) * 20f;
                newGroup.uiPartsDict["actor2"].depthMod = (5-2) * 20f;
                newGroup.uiPartsDict["actor3"].depthMod = (5-3) * 20f;
                newGroup.uiPartsDict["actor4"].depthMod = (5-4) * 20f;
                newGroup.uiPartsDict["actor5"].depthMod = (5-5) * 20f;

                newGroup.addUIPart(new UI.UIDynamicText(new Vector2(x1 - 64, ugY + 6), "worldTime", "thickIcons", new Vector2(120, 30)));
                // The world date is hidden until a value is assigned to it.
                newGroup.uiPartsDict["worldTime"].visible = false;
                // Money defaults to "$0" and is replaced when the preview data has a money entry.
                newGroup.addUIPart(new UI.UIPart("", null, new Vector2(x1 - 62, ugY + 29), "$0", "thickIcons", Vector2.Zero, Color.Black, null, "money", Color.White));

                // loadSavePreviewData finds the row to fill through this field, so it must name
                // this save while its preview file is being loaded.
                loadingSavePreview_temp = saveName;
                DataManager.loadTextFile(Data.filepath_SaveData + saveName + "/savePreviewData");

                // Sorting is skipped while the save menu is hidden; loadSavePreviewData also
                // records dates only while it is visible, so there would be nothing to sort by.
                if (!saveMenuWindow.visible) return;
                sortSaves();
            }
        }
        /// <summary>
        /// Fills the grid row named by loadingSavePreview_temp from a key/value map of preview
        /// data; each key is optional, and a missing key leaves that part at the default set by
        /// addNewSaveSlot.
        /// </summary>
        public void loadSavePreviewData(Dictionary<string, string> v)
        {
            // The row is looked up by save name in saveSelectGrid, so it must already have been
            // added there, or the lookup throws.
            string loadingSave = "";
            loadingSave = loadingSavePreview_temp;
            // Portrait IDs are stored as "save_" + save name + "_" + the saved ID, the same prefix
            // clearSaveStuff later uses to drop these cached entries.
            if (v.ContainsKey("actor0")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor0"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor0"];
            if (v.ContainsKey("actor1")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor1"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor1"];
            if (v.ContainsKey("actor2")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor2"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor2"];
            if (v.ContainsKey("actor3")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor3"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor3"];
            if (v.ContainsKey("actor4")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor4"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor4"];
            if (v.ContainsKey("actor5")) ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["actor5"]).value = "save_" + I.loadingSavePreview_temp + "_" + v["actor5"];
            // Portraits are assigned even when the menu is hidden; the text fields and the date
            // list used for sorting are updated only while the save menu is visible.
            if (!saveMenuWindow.visible) return;
            if (v.ContainsKey("lastPlayed"))
            {
                ((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["lastPlayed"].text = v["lastPlayed"];
                // Each recorded pair of save name and last-played text is what sortAllSavesByTime
                // orders and sortSaves then follows.
                saveIDsAndDates.Add(new KeyValuePair<string, string>(loadingSave, v["lastPlayed"]));
            }
            if (v.ContainsKey("money"))
                ((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["money"].text = "$" + v["money"];
            if (v.ContainsKey("gameTime"))
                ((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["gameTime"].text = GameState.convertGameTimeToString(int.Parse(v["gameTime"]));
            if (v.ContainsKey("worldTime"))
            {
                // worldTime is parsed as a float in the current culture and throws if malformed.
                float worldTime = float.Parse(v["worldTime"]);
                int month = Game1.currentGameState.whatMonthIsIt(worldTime);
                // Day of month is the whole part of worldTime modulo 30, plus one: worldTime 65.5
                // gives 5.5, truncated to 5, so day 6.
                int dayOfMonth = (int)(worldTime % 30) + 1;
                string text = "<icon=time><adjX=3>" + month.ToString() + "/";
                // Days below 10 get a leading zero, so the date reads like "3/06" after the time
                // icon.
                if (dayOfMonth < 10)
                    text += "0";
                text += dayOfMonth.ToString();
                ((UI.UIDynamicText)((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["worldTime"]).assignText(text);
            }
            if (v.ContainsKey("faction"))
            {
                string factionIcon = "factionIcon_" + v["faction"];
                // Both the faction and its icon texture must exist; otherwise the icon keeps the
                // empty texture set when the row was built.
                if (Data.factions.ContainsKey(v["faction"]))
                    if (Game1.textures.ContainsKey(factionIcon))
                        ((UI.UIGroup)saveSelectGrid.uiPartsDict[loadingSave]).uiPartsDict["factionIcon"].texture = factionIcon;
            }
        }
        /// <summary>
        /// Rebuilds the grid's order: rows whose saves have a recorded date come first in date
        /// order, and every other row is appended after them.
        /// </summary>
        private void sortSaves()
        {
            sortAllSavesByTime();

            // A copy of the dictionary keeps every row reachable after the grid's list and
            // dictionary are cleared.
            Dictionary<string, UI.UIPart> parts = new Dictionary<string, UI.UIPart>(saveSelectGrid.uiPartsDict);
            saveSelectGrid.uiParts.Clear();
            saveSelectGrid.uiPartsDict.Clear();
            foreach (KeyValuePair<string, string> pair in saveIDsAndDates)
            {
                // A recorded save that no longer has a row is skipped.
                if (parts.ContainsKey(pair.Key))
                    saveSelectGrid.addUIPart(parts[pair.Key], -1);
            }
            // Rows that have no recorded date, such as empty slots, are re-added after the dated
            // ones so that none are lost.
            foreach (KeyValuePair<string, UI.UIPart> part in parts)
            {
                if (!saveSelectGrid.uiPartsDict.ContainsKey(part.Key))
                    saveSelectGrid.addUIPart(part.Value, -1);
            }
        }
        /// <summary>
        /// Sorts saveIDsAndDates newest first by parsing each pair's date text.
        /// </summary>
        private void sortAllSavesByTime()
        {
            try
            {
                // The comparer returns next.CompareTo(first): if the second pair is later the
                // result is positive, so the first pair sorts after it, giving newest first. Both
                // dates are converted to UTC before the comparison.
                saveIDsAndDates.Sort(delegate (KeyValuePair<string, string> firstPair, KeyValuePair<string, string> nextPair)
                {
                    DateTime sampleParse;
                    // A pair whose date text doesn't parse compares as equal to anything, so its
                    // place in the list is unspecified.
                    if (!DateTime.TryParse(firstPair.Value, out sampleParse))
                        return 0;
                    if (!DateTime.TryParse(nextPair.Value, out sampleParse))
                        return 0;
                    DateTime nextDate = DateTime.Parse(nextPair.Value);
                    nextDate = nextDate.ToUniversalTime();
                    return nextDate.CompareTo(DateTime.Parse(firstPair.Value).ToUniversalTime());
                });
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Convenience overload for callers that don't need the reason.
        /// </summary>
        private bool canSave()
        {
            string s = "";
            return canSave(ref s);
        }
        /// <summary>
        /// Returns true only when the game state allows saving now; on false, reasonWhy may hold a
        /// message for the player, except when hardcore mode refuses, which leaves it untouched.
        /// </summary>
        private bool canSave(ref string reasonWhy)
        {
            bool can = true;
            if (!Game1.currentGameState.isSavingAllowedByHardcoreMode(""))
                return false;

            // Set when any running trigger timer's effect ID lacks "textOverlay"; timers for text
            // overlays alone don't block saving.
            bool textOverlay = false;
            if (ZoneManager.I.triggerTimers.Count > 0)
            {
                foreach (ZoneManager.TriggerEffectTimer t in ZoneManager.I.triggerTimers)
                {
                    if (!t.tE.effectID.Contains("textOverlay"))
                    {
                        textOverlay = true;
                        reasonWhy = "Something is happening that prevents saving right now.";
                    }
                }
            }
            // Pending tasks in the Tasker queue always block saving, whatever else holds.
            if (Tasker.tasksToExecute.Count > 0)
            {
                reasonWhy = "Something is happening that prevents saving right now.";
                return false;
            }

            // The nested checks require: no combat, character stats not hidden (unless in debug
            // mode), no blocking trigger timer, and nothing held, whether item or actor.
            if (!ZoneManager.I.combatMode)
                if (can)
                    if (!hideCharstats || Globals.debugMode)
                        if (!textOverlay)
                            if (this.heldItems.numOfItem() == 0 && this.heldActor == null)
                            {
                                // Saving normally also needs the player actor to be able to act
                                // and playerCanAct to be set.
                                if (this.canActor(Game1.currentGameState.playerActorID, true, true) && playerCanAct)
                                    return true;
                                else
                                {
                                    // The "moving" reason is set even in the overseer case below,
                                    // which still returns true.
                                    reasonWhy = "Can't save while moving.";
                                    // If the current or previous mode is overseer, saving is
                                    // allowed even though the player actor can't act.
                                    if (this.currentMode == InputManager.gameMode.overseer || this.previousMode == InputManager.gameMode.overseer)
                                        return true;
                                }
                            }
            return false;
        }
        /// <summary>
        /// Empties the save grid, forgets recorded dates and removes cached actor prefabs made for
        /// save previews.
        /// </summary>
        public void clearSaveStuff()
        {
            for (int i = 0; i < saveSelectGrid.uiParts.Count; i++)
            {
                saveSelectGrid.removeUIPart(saveSelectGrid.uiParts[i]);
                // Decrementing i cancels the loop's increment, so index 0 is removed each pass
                // until the list is empty.
                i--;
            }
            saveIDsAndDates = new List<KeyValuePair<string, string>>();
            // Keys are collected first because the dictionary can't be changed while its keys are
            // being enumerated.
            List<string> removeThese = new List<string>();
            foreach (string key in Data.actorPrefabs.Keys)
                if (key.StartsWith("save_"))
                    removeThese.Add(key);
            foreach (string key in removeThese)
                Data.actorPrefabs.Remove(key);
        }
        /// <summary>
        /// Returns the actor ID shown in portrait slot actorSlot of saveName's row; the slot must
        /// be 0 to 5 and the row must exist, or the lookup throws.
        /// </summary>
        public string getSaveSlotPreviewDataActorID(string saveName, int actorSlot)
        {
            string actorID = ((UI.UIActorContent)((UI.UIGroup)saveSelectGrid.uiPartsDict[saveName]).uiPartsDict["actor" + actorSlot.ToString()]).value;
            return actorID;
        }

        /// <summary>
        /// Shows and fills the evaluation popup for caster using an action on target at
        /// actionTargetTC, with one row per visible value change across the main target, the other
        /// selected targets, weapon and element buffs, and one queued follow-up action.
        /// </summary>
        public void reassign_actEvaluateWindow(Actor caster, Actor target, TileCoord actionTargetTC, string actionID = "", Item item = null)
        {
            // Empty actionID and null item fall back to the pending actionToCast and itemToUse.
            if (actionID == "")
                actionID = actionToCast;
            if (item == null)
                item = itemToUse;
            Action a = Data.actions[actionID];
            // Each early return below leaves the popup and the name window in whatever state they
            // were already in.
            if (a == null || actionID == "")
                return;
            // Incapacitated targets are evaluated only by actions that include a "revive" value
            // affecter.
            if (target.incapacitated && !a.ContainsActorValueAffecter("revive"))
                return;
            if (target.isInvincible())
                return;
            if (!target.controllable && target.getActorValue(Data.avIndex_invisible) > 0)
                return;
            if (!Data.actorTypes_array[target.actorTypeIDnum].canSeeActEval)
                return;
            if (Data.actorTypes_array[target.actorTypeIDnum].hideStatsWhileRiding)
                if (target.mountedOn != "")
                    return;
            if (!target.visible) return;
            if (a.special.Contains(Action.specialProperty.hideEvaluateWindow))
                return;
            // With onlyAffectFirstTarget, the popup isn't built once any targets are already
            // selected.
            if (a.special.Contains(Action.specialProperty.onlyAffectFirstTarget) && this.selectedTargets.Count > 0)
                return;

            actEvaluateWindow.visible = true;

            actEvaluateWindow.uiPartsDict["attackIcon_action"].visible = false;
            actEvaluateWindow.uiPartsDict["attackIcon"].visible = false;

            // When an item is used, the main icon shows the item: its type's texture if it has one
            // (else "items"), its source rectangle, and a 32x32 size at (10, 9).
            if (item != null)
            {
                actEvaluateWindow.uiPartsDict["attackIcon"].visible = true;
                actEvaluateWindow.uiPartsDict["attackIcon"].texture = "items";
                if (!String.IsNullOrEmpty(Data.itemTypes_array[item.IDnum].texture))
                    actEvaluateWindow.uiPartsDict["attackIcon"].texture = Data.itemTypes_array[item.IDnum].texture;
                actEvaluateWindow.uiPartsDict["attackIcon"].sourceRect = Data.itemTypes_array[item.IDnum].getSourceRect(false, true, 1);
                actEvaluateWindow.uiPartsDict["attackIcon"].pR = Data.itemTypes_array[item.IDnum].pR;
                actEvaluateWindow.uiPartsDict["attackIcon"].pG = Data.itemTypes_array[item.IDnum].pG;
                actEvaluateWindow.uiPartsDict["attackIcon"].pB = Data.itemTypes_array[item.IDnum].pB;

                actEvaluateWindow.uiPartsDict["attackIcon"].position = new Vector2(10, 9);
                actEvaluateWindow.uiPartsDict["attackIcon"].size = new Vector2(32, 32);

                // The item's own tint replaces the item type's tint set just above.
                actEvaluateWindow.uiPartsDict["attackIcon"].pR = item.getpR();
                actEvaluateWindow.uiPartsDict["attackIcon"].pG = item.getpG();
                actEvaluateWindow.uiPartsDict["attackIcon"].pB = item.getpB();
            }
            // The action icon is shown unless the action has no icon, or its icon is an "item_"
            // one while an item is already shown.
            if (a.icon != "" && (!a.icon.StartsWith("item_") || item == null))
            {
                actEvaluateWindow.uiPartsDict["attackIcon_action"].visible = true;
                ((UI.ActionUI)actEvaluateWindow.uiPartsDict["attackIcon_action"]).action = actionID;
                ((UI.ActionUI)actEvaluateWindow.uiPartsDict["attackIcon_action"]).actorID = caster.ID;
                // With both icons shown, the item icon shrinks to a 16x16 badge at (6, 6) over the
                // action icon; with no item, the item icon is hidden.
                if (item != null)
                {
                    actEvaluateWindow.uiPartsDict["attackIcon"].position = new Vector2(6, 6);
                    actEvaluateWindow.uiPartsDict["attackIcon"].size = new Vector2(16, 16);
                }
                else
                    actEvaluateWindow.uiPartsDict["attackIcon"].visible = false;
            }

            int rank = 0;
            
            // Rank is the caster's actor value keyed by the action ID, passed to every evaluation
            // below.
            rank = (int)caster.getActorValue(actionID);

            //Text evalutation portion.
            for (int i = 1; i <= 15; i++)
            {
                // All 15 rows are cleared first so rows from an earlier evaluation don't remain
                // when this one fills fewer.
                actEvaluateWindow.uiPartsDict["chanceToHit" + i.ToString()].text = "";
                ((UI.UIDynamicText)actEvaluateWindow.uiPartsDict["magnitude" + i.ToString()]).assignText();
                ((UI.UIDynamicText)actEvaluateWindow.uiPartsDict["duration" + i.ToString()]).assignText();
            }
            // avAffecterNum is the shared row counter; each helper takes it by ref and advances it
            // as it fills rows, and its final value sizes the window.
            int avAffecterNum = 0;

            // The action's applyWeaponBuffs flag is only a default; a weapon affecter evaluated
            // below can overwrite it through the ref argument.
            bool attemptWeaponApplyBuffs = a.applyWeaponBuffs;
            foreach (ActorValueAffecter avAffecter in a.avAffecters)
                actEval_evalAvAffecter(avAffecter, caster, target, actionTargetTC, actionID, rank, ref attemptWeaponApplyBuffs, ref avAffecterNum);
            // Other selected tiles are evaluated with the same target actor but their own tile,
            // skipping the main tile so it isn't counted twice.
            foreach (TileCoord evenTC in selectedTargets)
                if (evenTC != actionTargetTC)
                    foreach (ActorValueAffecter avAffecter in a.avAffecters)
                        actEval_evalAvAffecter(avAffecter, caster, target, evenTC, actionID, rank, ref attemptWeaponApplyBuffs, ref avAffecterNum);

            bool applyBuffs = true;
            // Buffs are skipped only when targets are selected, the main tile isn't among them,
            // and the action has onlyApplyBuffsToFirstTarget.
            if (selectedTargets.Count != 0 && !selectedTargets.Contains(actionTargetTC))
                if (Data.actions[actionID].special.Contains(Action.specialProperty.onlyApplyBuffsToFirstTarget))
                {
                    applyBuffs = false;
                }
            if (applyBuffs)
            {
                if (attemptWeaponApplyBuffs)
                    actEval_applyBuffs(Element.weaponBuff, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);
                foreach (Element elementType in Data.actions[actionID].applyElementBuff)
                    actEval_applyBuffs(elementType, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);
                foreach (Element elementType in Data.actions[actionID].applyElementBuff_offhandOnly)
                    actEval_applyBuffs_weaponOnly(true, elementType, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);
            }

            bool queuedActionAppliesWeaponBuffs = false;
            // Only the first queued action that passes tryAction and its matching requirement
            // formula is evaluated, because of the break below.
            foreach (string anotherActionID in a.queueAnotherAction)
            {
                if (anotherActionID != "")
                {
                    // When rows already exist, the counter moves forward by one before the queued
                    // action's rows are added.
                    if (avAffecterNum != 0)
                        avAffecterNum++;
                    // This flag is overwritten for each non-empty ID examined, so after the loop
                    // it holds the value of the last one examined.
                    queuedActionAppliesWeaponBuffs = Data.actions[anotherActionID].applyWeaponBuffs;
                    // IndexOf returns the first index of the ID, so a repeated ID is checked
                    // against the requirement at that first index.
                    int i = a.queueAnotherAction.IndexOf(anotherActionID);
                    if (ZoneManager.I.tryAction(caster, anotherActionID, item, false, false))
                        if (a.fReq_queueAnotherAction.Count <= i || a.fReq_queueAnotherAction[i].calculate(caster, target, rank, false, 0, actionTargetTC) > 0)
                        {
                            foreach (ActorValueAffecter avAffecter in Data.actions[anotherActionID].avAffecters)
                                actEval_evalAvAffecter(avAffecter, caster, target, actionTargetTC, anotherActionID, rank, ref queuedActionAppliesWeaponBuffs, ref avAffecterNum);
                            foreach (Element elementType in Data.actions[anotherActionID].applyElementBuff)
                                actEval_applyBuffs(elementType, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);
                            foreach (Element elementType in Data.actions[anotherActionID].applyElementBuff_offhandOnly)
                                actEval_applyBuffs_weaponOnly(true, elementType, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);
                            break;
                        }
                }
            }

            if (queuedActionAppliesWeaponBuffs)
                actEval_applyBuffs(Element.weaponBuff, caster, target, actionTargetTC, actionID, rank, ref avAffecterNum);

            // Height grows 10 px per row beyond three: 5 rows gives 20 + 10*5 = 70 px, with minY
            // and maxY at -110; three or fewer rows use the base height 50 and -120.
            if (avAffecterNum > 3)
            {
                actEvaluateWindow.size.Y = 40 + 10 * avAffecterNum - 20;
                actEvaluateWindow.minY = -100 - (2 * avAffecterNum);
                actEvaluateWindow.maxY = -100 - (2 * avAffecterNum);
            }
            else
            {
                actEvaluateWindow.size.Y = 50f;
                actEvaluateWindow.minY = -120;
                actEvaluateWindow.maxY = -120;
            }
            
            // Without the quickslot window, the popup sits 50 px lower.
            if (!quickslotWindow.visible)
            {
                actEvaluateWindow.minY += 50;
                actEvaluateWindow.maxY += 50;
            }
            actEvaluateWindow.alignWindow();

            // The name window is placed from the popup's position, so this call must follow
            // alignWindow.
            reassign_actionNameWindow(actionID, caster);

            // Confirm/cancel is offered only for a controllable caster and at most one red tile
            // highlight.
            if (Game1.camera.tileHighlightsRed.Count <= 1 && caster.controllable)
                actConfirmCancelWindow.visible = true;
        }

        /// <summary>
        /// Evaluates one value affecter only if it is visible in both evaluation flags. A weapon
        /// affecter is expanded into the caster's weapon action affecters that are flagged to be
        /// added this way, and sets the buff flag from its own setting.
        /// </summary>
        private void actEval_evalAvAffecter(ActorValueAffecter avAffecter, Actor caster, Actor target, TileCoord actionTargetTC, string action, int rank, ref bool applyWeaponBuffs, ref int avAffecterNum)
        {
            if (avAffecter.visibleEvaluations && avAffecter.visibleActEval)
            {
                if (avAffecter.weaponAvAffecter)
                {
                    applyWeaponBuffs = avAffecter.weaponAvAffecter_applyBuffs;
                    string weaponAction = caster.getWeaponAction(Element.none, avAffecter.weaponAvAffecter_useOffhand);
                    int j = 0;
                    // j counts every weapon affecter, including skipped ones, so it stays equal to
                    // the list index that primaryAvNum is compared against.
                    foreach (ActorValueAffecter wAffecter in Data.actions[weaponAction].avAffecters)
                    {
                        if (wAffecter.addAsWeaponAvAffecter)
                            if (wAffecter.visibleEvaluations)
                            {
                                // The weapon action's primary affecter is merged with the adding
                                // affecter through the two-argument constructor.
                                if (j == Data.actions[weaponAction].primaryAvNum)
                                    evaluateAvAffecter(new ActorValueAffecter(wAffecter, avAffecter), caster, target, actionTargetTC, rank, ref avAffecterNum, action);
                                else
                                {
                                    // Other weapon affecters take the area of effect of the
                                    // evaluated action's primary affecter unless they opt out and
                                    // keep their own.
                                    AreaOfEffect aoe = Data.actions[action].avAffecters[Data.actions[action].primaryAvNum].aoe;
                                    if (!wAffecter.inheritAoEOfActionAddingMeAsWeaponAvAffecter)
                                        aoe = wAffecter.aoe;
                                    evaluateAvAffecter(new ActorValueAffecter(wAffecter, aoe), caster, target, actionTargetTC, rank, ref avAffecterNum, action);
                                }
                            }
                        j++;
                    }
                }
                else
                    evaluateAvAffecter(avAffecter, caster, target, actionTargetTC, rank, ref avAffecterNum, action);
            }
        }
        /// <summary>
        /// Evaluates buffs from every reaction the caster has to buffType.
        /// </summary>
        private void actEval_applyBuffs(Element buffType, Actor caster, Actor target, TileCoord actionTargetTC, string action, int rank, ref int avAffecterNum)
        {
            foreach (ElementReaction eR in caster.getAllReactionsToElement(buffType))
                actEval_applyBuffsElementReaction(eR, buffType, caster, target, actionTargetTC, action, rank, ref avAffecterNum);
        }
        /// <summary>
        /// Adds rows for a reaction's action only if the caster's weapon meets its element
        /// requirement and actionTargetTC lies in that action's area as seen from the caster's
        /// position and facing. Only visible affecters marked applyAsBuff count.
        /// </summary>
        private void actEval_applyBuffsElementReaction(ElementReaction eR, Element buffType, Actor caster, Actor target, TileCoord actionTargetTC, string action, int rank, ref int avAffecterNum)
        {
            if (eR.action != "")
            {
                int favoredHand = caster.favoredHand;
                Action a = Data.actions[eR.action];
                if (caster.doesWeaponMeetElementRequirements(a.requiredWeaponElement, -1, a.checkOffhandRequirement))
                    if (ZoneManager.I.getTilesInAoE(caster.ID, a.aoe, caster.positionTC, caster.facingRot, eR.action).Contains(actionTargetTC))
                    {
                        for (int avAffecterNum2 = 0; avAffecterNum2 < a.avAffecters.Count; avAffecterNum2++)
                            if (a.avAffecters[avAffecterNum2].visibleEvaluations)
                                if (a.avAffecters[avAffecterNum2].applyAsBuff)
                                    evaluateAvAffecter(a.avAffecters[avAffecterNum2], caster, target, actionTargetTC, rank, ref avAffecterNum, action);
                    }
            }
        }

        /// <summary>
        /// Like actEval_applyBuffs, but takes reactions only from the caster's main or offhand
        /// weapon; with no weapon in that hand nothing is added.
        /// </summary>
        private void actEval_applyBuffs_weaponOnly(bool offhand, Element buffType, Actor caster, Actor target, TileCoord actionTargetTC, string action, int rank, ref int avAffecterNum)
        {
            int favoredHand = caster.favoredHand;
            List<ElementReaction> eRs = new List<ElementReaction>();
            Item weaponEquip = null;
            if (!offhand) weaponEquip = caster.getWeapon(Element.none);
            else weaponEquip = caster.getOffhandWeapon(Element.none);
            if (weaponEquip != null)
                eRs.AddRange(weaponEquip.getReactionsTo(buffType));
            foreach (ElementReaction eR in eRs)
                actEval_applyBuffsElementReaction(eR, buffType, caster, target, actionTargetTC, action, rank, ref avAffecterNum);
        }

        /// <summary>
        /// Shows the action's name above the evaluation popup, with its MP cost when that is
        /// positive; an empty action or name hides the window.
        /// </summary>
        public void reassign_actionNameWindow(string action, Actor caster)
        {
            //Assign actionName UI portion.
            if (action != "" && Data.actions[action].name != "")
            {
                // Placed 10 px right of and 20 px above the popup's current position.
                actionNameWindow.position = actEvaluateWindow.position + new Vector2(10, -20);
                actionNameWindow.visible = true;
                actionNameUIPart.text = Data.actions[action].name;

                // Centers the text: window width 200 and text width 80 give x = 100 - 40 = 60.
                actionNameUIPart.position.X = actionNameWindow.size.X / 2 - Game1.fonts[actionNameUIPart.font].MeasureString(actionNameUIPart.text).X / 2;

                // MP, Time and their icons are hidden first; only MP is shown again below, and
                // Time stays hidden.
                actionNameWindow.uiPartsDict["MP"].visible = false;
                actionNameWindow.uiPartsDict["MPIcon"].visible = false;
                actionNameWindow.uiPartsDict["Time"].visible = false;
                actionNameWindow.uiPartsDict["TimeIcon"].visible = false;
                // The MP formula has no target and uses the caster's actor value for the action as
                // rank, truncated to int.
                int MPCost = (int)Data.actions[action].mpCost.calculate(caster, null, caster.getActorValue(action));
                if (MPCost > 0)
                {
                    actionNameWindow.uiPartsDict["MP"].text = MPCost.ToString();
                    actionNameWindow.uiPartsDict["MP"].visible = true;
                    actionNameWindow.uiPartsDict["MPIcon"].visible = true;
                }
            }
            else
            {
                // With no action or an unnamed one, the name window is hidden so an earlier name
                // doesn't remain.
                actionNameWindow.visible = false;
            }
        }
    }
}
