/*
 * Handles the keyboard and gamepad input for the debug console, the tile-selection cursor, the
 * quickslot and hand shortcuts, and switching between party members. The console keeps its own
 * text, cursor, history and autocomplete state. Enter passes a line to handleConsoleCommand, which
 * turns the words into a Task and runs it through Tasker; if that returns false, the raw line is
 * queued as a Task instead. The tile cursor moves only among the blue (move) and red (action)
 * highlighted tiles on the camera, and green highlights mark the current pick. Cancel, inventory,
 * ability, item and party-switch commands are each read as released-this-update flags from
 * ControlsManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
	public sealed partial class InputManager
	{
		#region combat input

		/// <summary>
		/// Runs once per update while the console is open. consoleStringIndex is the cursor
		/// position and stays within 0..consoleString.Length. consoleCommandIndex is -1 when no
		/// history entry is being browsed, and 0 means the newest entry.
		/// consoleString_preAutocomplete is null until Tab is used, and any edit resets it to null.
		/// </summary>
		private void handleKeyboardInput_console()
		{
			// Clears the line and returns to the previous mode, but does not return from the
			// method, so the checks below still run on the now empty line.
			if (ControlsManager.I.commandReleased["esc"] || ControlsManager.I.commandReleased["cancel"])
			{
				consoleString = "";
				consoleStringIndex = consoleString.Length;
				consoleCommandIndex = -1;
				consoleString_preAutocomplete = null;
				changeMode(previousMode);
			}
			if (ControlsManager.I.commandReleased["upArrow"]) //old command history
			{
				if (consoleCommandsExecuted.Count > 0)
				{
					// History is read from the end. With history [a, b, c], the first Up sets the
					// index to 0 and shows c, then b, then a. At index Count-1 = 2, further Up
					// presses do nothing.
					if (consoleCommandIndex < consoleCommandsExecuted.Count - 1)
					{
						consoleCommandIndex++;
						consoleString = consoleCommandsExecuted[consoleCommandsExecuted.Count - 1 - consoleCommandIndex];
						consoleStringIndex = consoleString.Length;
						consoleString_preAutocomplete = null;
					}
				}
			}
			if (ControlsManager.I.commandReleased["downArrow"]) //new command history
			{
				if (consoleCommandsExecuted.Count > 0)
				{
					// Down stops at the newest entry (index 0) and never goes back to an empty
					// line.
					if (consoleCommandIndex > 0)
					{
						consoleCommandIndex--;
						consoleString = consoleCommandsExecuted[consoleCommandsExecuted.Count - 1 - consoleCommandIndex];
						consoleStringIndex = consoleString.Length;
						consoleString_preAutocomplete = null;
					}
				}
			}
			// Moves one step on the first press, then one step every update while the key has been
			// held longer than 0.45 s. Backspace below uses a 0.65 s threshold instead.
			if (ControlsManager.I.commandPressed["leftArrow"] || ControlsManager.I.commandHeld["leftArrow"] > 0.45f)
			{
				consoleStringIndex--;
				if (consoleStringIndex < 0) consoleStringIndex = 0;
			}
			if (ControlsManager.I.commandPressed["rightArrow"] || ControlsManager.I.commandHeld["rightArrow"] > 0.45f)
			{
				consoleStringIndex++;
				if (consoleStringIndex > consoleString.Length) consoleStringIndex = consoleString.Length;
			}
			if (ControlsManager.I.commandPressed["backspace"] || ControlsManager.I.commandHeld["backspace"] > 0.65f)
			{
				// Deletes the character before the cursor, so nothing happens at position 0. For
				// "abc" with the cursor at 2, the 'b' is removed and the cursor moves to 1.
				if (consoleString.Length > 0 && consoleStringIndex > 0)
				{
					consoleString = consoleString.Remove(consoleStringIndex - 1, 1);
					consoleStringIndex--;
					consoleString_preAutocomplete = null;
				}
			}
			if (ControlsManager.I.commandReleased["tab"])
			{
				// Only the command word is completed, so Tab does nothing once the line contains a
				// space.
				if (!consoleString.Contains(" "))
				{
					// The first Tab saves the typed prefix. Later Tabs keep completing from that
					// saved prefix and increase tabThroughConsoleListNum to pick a later candidate
					// from the console command names.
					if (consoleString_preAutocomplete == null)
					{
						consoleString_preAutocomplete = consoleString;
						tabThroughConsoleListNum = 0;
					}
					List<string> consoleCommands = new List<string>();
					consoleCommands.AddRange(Data.consoleCommandDescriptions.Keys);
					consoleString = Data.autocompleteToShortestEntryInList(consoleCommands, consoleString_preAutocomplete, tabThroughConsoleListNum);
					tabThroughConsoleListNum++;
					consoleStringIndex = consoleString.Length;
				}
			}
			if (ControlsManager.I.commandReleased["enter"])
			{
				consoleCommandIndex = -1;
				// An empty Enter only resets the history index.
				if (consoleString == "") return;
				// Skips adding the line to history when it repeats the newest entry, so pressing
				// Enter on the same command again does not fill the history with copies.
				if (!(consoleCommandsExecuted.Count > 0 && consoleCommandsExecuted[consoleCommandsExecuted.Count - 1] == consoleString)) consoleCommandsExecuted.Add(consoleString);

				try
				{
					// A line that handleConsoleCommand does not execute successfully is queued
					// whole as a Task. Exceptions from either path are only logged, so a bad
					// command does not stop input handling.
					if (!handleConsoleCommand(consoleString)) Tasker.addTask(new Task(consoleString));
				}
				catch (Exception e)
				{
					Game1.debug_error(e.Message);
				}
				consoleString = "";
				consoleStringIndex = consoleString.Length;
				consoleString_preAutocomplete = null;

				// Builds a block from the newest entry backwards, covering up to three entries.
				// With history [a, b, c, d], it writes d, c, b.
				string s = "";
				for (int i = 1; i < 4; i++)
				{
					if (consoleCommandsExecuted.Count >= i)
					{
						string a = consoleCommandsExecuted[consoleCommandsExecuted.Count - i];
						s += "[ConsoleCommand] \n cc=" + a + ";\n";
					}
				}
				DataManager.writeFile("consoleCommands.txt", s, true);
			}
		}

		/// <summary>
		/// Moves the tile selector in response to directional input and updates highlights, facing
		/// and the stats windows to match the chosen tile. origin is where the selector reappears
		/// when it was hidden.
		/// </summary>
		private void keyboard_tileSelection(TileCoord origin)
		{
			// If the zone is not in combat and there is no player, the method returns without
			// doing anything.
			string ID = ZoneManager.I.currentTurn; //non-combat uses the player's ID
			if (!ZoneManager.I.combatMode)
			{
				if (ZoneManager.I.getPlayer() == null) return;
				ID = ZoneManager.I.getPlayer().ID;
			}

			// Each axis is read on its own, so diagonal steps are possible. Within an axis, right
			// wins over left and down over up. Subtracting controlRepeatTimePerAction from the
			// held time makes a held key repeat one step each time the held time climbs past that
			// value again.
			TileCoord changeSelector = new TileCoord(0, 0);
			if (!buttonCursorMode)
			{
				if (ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandHeld["right"] > controlRepeatTimePerAction)
				{
					ControlsManager.I.commandHeld["right"] -= controlRepeatTimePerAction;
					changeSelector.X = 1;
				}
				else if (ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandHeld["left"] > controlRepeatTimePerAction)
				{
					ControlsManager.I.commandHeld["left"] -= controlRepeatTimePerAction;
					changeSelector.X = -1;
				}
				if (ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandHeld["down"] > controlRepeatTimePerAction)
				{
					ControlsManager.I.commandHeld["down"] -= controlRepeatTimePerAction;
					changeSelector.Y = 1;
				}
				else if (ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandHeld["up"] > controlRepeatTimePerAction)
				{
					ControlsManager.I.commandHeld["up"] -= controlRepeatTimePerAction;
					changeSelector.Y = -1;
				}
			}

			TileCoord direction = changeSelector;
			if (changeSelector.X != 0 || changeSelector.Y != 0)
			{
				// On the first direction input in combat, before the actor has moved and while no
				// action is targeted, the camera centres on the actor and its movement tiles are
				// shown. If the facing-arrow window is open under pad or keyboard priority, the
				// input is left for that window instead.
				if (ZoneManager.I.combatMode && !ZoneManager.I.currentTurnMoved && !selectingActionTile && Game1.camera.tileHighlightsRed.Count <= 0 && !buttonCursorMode)
				{
					if (facingArrowWindow.visible && (ControlsManager.I.padInsteadOfKeyboard || Globals.prioritizeKeyboardControls)) return;
					facingArrowWindow.visible = false;
					Game1.camera.pointCameraAt(ID);
					if (!selectingMoveTile) Game1.camera.tileSelectorPosition = TileCoord.NegativeOne;
					showMovementTiles(ID);
				}
				// Collects every highlighted tile that lies strictly beyond the selector in each
				// pressed direction. A tile can be added twice on a diagonal press, which only
				// affects Contains checks and the closest-tile search.
				List<TileCoord> thingsContainingTC = new List<TileCoord>();
				if (direction.X > 0)
				{
					foreach (TileCoord c in Game1.camera.tileHighlightsBlue) if (c.X > Game1.camera.tileSelectorPosition.X) thingsContainingTC.Add(c);
					foreach (TileCoord c in Game1.camera.tileHighlightsRed) if (c.X > Game1.camera.tileSelectorPosition.X) thingsContainingTC.Add(c);
				}
				if (direction.X < 0)
				{
					foreach (TileCoord c in Game1.camera.tileHighlightsBlue) if (c.X < Game1.camera.tileSelectorPosition.X) thingsContainingTC.Add(c);
					foreach (TileCoord c in Game1.camera.tileHighlightsRed) if (c.X < Game1.camera.tileSelectorPosition.X) thingsContainingTC.Add(c);
				}
				if (direction.Y > 0)
				{
					foreach (TileCoord c in Game1.camera.tileHighlightsBlue) if (c.Y > Game1.camera.tileSelectorPosition.Y) thingsContainingTC.Add(c);
					foreach (TileCoord c in Game1.camera.tileHighlightsRed) if (c.Y > Game1.camera.tileSelectorPosition.Y) thingsContainingTC.Add(c);
				}
				if (direction.Y < 0)
				{
					foreach (TileCoord c in Game1.camera.tileHighlightsBlue) if (c.Y < Game1.camera.tileSelectorPosition.Y) thingsContainingTC.Add(c);
					foreach (TileCoord c in Game1.camera.tileHighlightsRed) if (c.Y < Game1.camera.tileSelectorPosition.Y) thingsContainingTC.Add(c);
				}

				// The selector moves only while a move or action tile is being chosen.
				if (!selectingMoveTile && !selectingActionTile) return;
				// A hidden selector first reappears at origin. The blip sound and scale pulse play
				// only if that is a jump from another tile.
				if (!Game1.camera.tileSelectorVisible)
				{
					Game1.camera.tileSelectorVisible = true;
					if (Game1.camera.tileSelectorPosition != origin)
					{
						Game1.camera.greenTileScaleOffset = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE;
						SoundManager.I.playSound("sfx_selectBlip_q");
					}
					Game1.camera.tileSelectorPosition = origin;
				}
				TileCoord desiredTC = Game1.camera.tileSelectorPosition + changeSelector;
				// Steps over the origin when it is not a candidate. Example: with the selector at
				// (4,5), origin at (5,5) and Right pressed, the target becomes (6,5).
				if (desiredTC == origin && !thingsContainingTC.Contains(origin)) desiredTC += changeSelector;
				// Fallbacks run in order: first the tile two steps ahead, then a sidestep, and
				// last the closest candidate.
				if (!thingsContainingTC.Contains(desiredTC))
				{
					if (thingsContainingTC.Contains(Game1.camera.tileSelectorPosition + changeSelector * 2)) desiredTC = Game1.camera.tileSelectorPosition + changeSelector * 2;
					else
					{
						if (changeSelector.Y != 0) //we were attempting to move vertically
						{
							// The sidestep keeps the original vertical step, so the tile tried is
							// diagonal. Example: from (3,4) pressing Up with origin at (5,5), it
							// tries (4,3) first and then (2,3).
							if (origin.X > desiredTC.X) changeSelector.X = 1; else changeSelector.X = -1; //try pushing us horizontally back to the action origin
							if (thingsContainingTC.Contains(Game1.camera.tileSelectorPosition + changeSelector)) desiredTC = Game1.camera.tileSelectorPosition + changeSelector;
							else
							{
								changeSelector.X *= -1; //didn't work, let's try the other horizontal direction
								if (thingsContainingTC.Contains(Game1.camera.tileSelectorPosition + changeSelector)) desiredTC = Game1.camera.tileSelectorPosition + changeSelector;
							}
						}
						else if (changeSelector.X != 0) //we were attempting to move horizontally
						{
							if (origin.Y > desiredTC.Y) changeSelector.Y = 1; else changeSelector.Y = -1; //try pushing us vertically back to the action origin
							if (thingsContainingTC.Contains(Game1.camera.tileSelectorPosition + changeSelector)) desiredTC = Game1.camera.tileSelectorPosition + changeSelector;
							else
							{
								changeSelector.Y *= -1; //didn't work, let's try the other vertical direction
								if (thingsContainingTC.Contains(Game1.camera.tileSelectorPosition + changeSelector)) desiredTC = Game1.camera.tileSelectorPosition + changeSelector;
							}
						}
					}
					// If no fallback reached a highlighted tile, getClosestTCtoGoal picks from the
					// candidates with the selector as the goal. With no candidates, the selector
					// stays where it is.
					if (!Game1.camera.tileHighlightsBlue.Contains(desiredTC) && !Game1.camera.tileHighlightsRed.Contains(desiredTC))
					{
						desiredTC = ZoneManager.getClosestTCtoGoal(thingsContainingTC, Game1.camera.tileSelectorPosition, Game1.camera.tileSelectorPosition, 0);
						if (!(thingsContainingTC.Count > 0)) desiredTC = Game1.camera.tileSelectorPosition;
					}
				}

				// On an action (red) tile, the chosen tile is stored in lastTargetTC.
				// highlightAvAffecters then rebuilds the green tiles and arrows for actionToCast
				// at that target.
				if (Game1.camera.tileHighlightsRed.Contains(desiredTC))
				{
					if (Game1.camera.tileSelectorPosition != desiredTC)
					{
						Game1.camera.greenTileScaleOffset = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE;
						SoundManager.I.playSound("sfx_selectBlip_q");
					}
					Game1.camera.tileSelectorPosition = desiredTC;
					lastTargetTC = desiredTC;
					highlightAvAffecters(ref Game1.camera.tileHighlightsGreen, ref Game1.camera.tileHighlightsGreenArrowBG, ref Game1.camera.tileHighlightsArrow,
						ID, actionToCast, desiredTC, true);
				}
				else if (Game1.camera.tileHighlightsBlue.Contains(desiredTC))
				{
					if (Game1.camera.tileSelectorPosition != desiredTC)
					{
						Game1.camera.greenTileScaleOffset = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE;
						SoundManager.I.playSound("sfx_selectBlip_q");
					}
					Game1.camera.tileSelectorPosition = desiredTC;
					// On a move (blue) tile, the old green tiles go back to blue and the chosen
					// tile becomes the only green tile. hoverMoveSelection then previews the move
					// to that tile.
					Game1.camera.tileHighlightsBlue.AddRange(Game1.camera.tileHighlightsGreen);
					Game1.camera.tileHighlightsGreen.Clear(); Game1.camera.tileHighlightsGreenArrowBG.Clear();
					Game1.camera.tileHighlightsGreen.Add(desiredTC);
					Game1.camera.tileHighlightsBlue.Remove(desiredTC);
					hoverMoveSelection(ZoneManager.I.getActor(ID), desiredTC);
				}
				else Game1.camera.tileSelectorVisible = false;

				// After an interaction this update, the actor turns to face the selector, unless
				// its actor type restricts turning in combat. The ID check guards against an empty
				// currentTurn.
				if (ID != "" && ControlsManager.I.anyInteractionThisUpdate && Game1.camera.tileSelectorVisible)
				{
					if (!Data.actorTypes_array[ZoneManager.I.z.actors[ID].actorTypeIDnum].restrictedTurningInCombat) ZoneManager.I.z.actors[ID].facingRot =
						ZoneManager.I.getAngleBetweenVector2s(new Vector2(Game1.camera.tileSelectorPosition.X, Game1.camera.tileSelectorPosition.Y), ZoneManager.I.z.actors[ID].position);
				}

				// Shows the stats and evaluation windows only for an occupied tile that is also
				// green. Any other tile hides both.
				if (ZoneManager.I.isTileOccupied(desiredTC) && Game1.camera.doTileHighlightsGreenContainTC(desiredTC)) //if there's an actor at the selector, show their details
				{
					Actor actor = ZoneManager.I.getActorAt(Game1.camera.tileSelectorPosition);
					if (actor.mountedOn != "") actor = ZoneManager.I.getActor(actor.mountedOn); //if we are highlighting an actor mounted on a mount, make sure our stats window is showing the mount instead of the rider
					reassign_targetStatsWindow(actor.ID);
					if (ID != "")
						reassign_actEvaluateWindow(ZoneManager.I.z.actors[ID], actor, Game1.camera.tileSelectorPosition, "");
				}
				else
				{
					hide_targetStatsWindow(true);
					actEvaluateWindow.visible = false;
				}
			}
		}

		/// <summary>
		/// Handles cancel, inventory view, target cycling and the quickslot, item and weapon keys
		/// for the given actor.
		/// </summary>
		private void keyboard_actionShortcuts(Actor actor)
		{
			#region remove previously prepared action, return held items and/or mount
			// Only one thing is undone per press, in this order: a prepared action or move
			// selection, then a held item, then a held actor.
			if (ControlsManager.I.commandReleased["esc"] || ControlsManager.I.commandReleased["cancel"]) //remove actions that you've previously selected
			{
				if (selectingActionTile || selectingMoveTile)
				{
					escPressAlreadyHandled = true;
					hide_targetStatsWindow(true);
					actEvaluateWindow.visible = false; 
					clearPreparedAction();
				}
				else if (heldItems.numOfItem() > 0)
				{
					returnHeldItem(actor);
				}
				else if (heldActor != null)
				{
					returnHeldActor();
				}
			}
			#endregion
			#region inventory-related
			// Runs before the early returns below, so inventory input still works when quickslots
			// are hidden or the actor cannot act.
			inventoryView(actor);
			#endregion

			#region actionShortcuts
			tryToUseInvViewButtonToOpenStashCargoCrew();
			if (hideQuickslots) return;
			if (!canActor(actor.ID)) return;
			if (heldActor != null) return;

			if (selectingActionTile)
			{
				int s = 0;
                // On a gamepad these keys cycle targets only in combat mode. If both are released
                // in the same update, prevTarget wins because it is assigned last.
                if ((!ControlsManager.I.padInsteadOfKeyboard || currentMode == gameMode.combat) && ControlsManager.I.commandReleased["nextTarget"]) s = 1;
                if ((!ControlsManager.I.padInsteadOfKeyboard || currentMode == gameMode.combat) && ControlsManager.I.commandReleased["prevTarget"]) s = -1;
				if (s != 0)
				{
					highlightAltActor_targetStats = true;
					List<string> colorSortedActorIDs = new List<string>();
					// Candidates are visible actors on green tiles. Riders are skipped when their
					// actor type hides stats while riding, so the mount is the one cycled to.
					foreach (Actor u in ZoneManager.I.z.actors.Values) if (Game1.camera.doTileHighlightsGreenContainTC(u.positionTC)) if (!u.isInvisible() && (u.mountedOn == "" || !Data.actorTypes_array[u.actorTypeIDnum].hideStatsWhileRiding)) colorSortedActorIDs.Add(u.ID);
					string greenActorID = "";
					if (colorSortedActorIDs.Count > 0) greenActorID = Data.getNextInList(colorSortedActorIDs, highlightActorID, s);
					if (ZoneManager.I.getActor(greenActorID) != null)
					{
						reassign_targetStatsWindow(greenActorID);
						reassign_actEvaluateWindow(actor, ZoneManager.I.getActor(greenActorID), lastTargetTC, actionToCast, itemToUse);
					}
				}
			}
			string action = "";
			bool itemMode = false;
			int actionNum = -1;

			// In a boat zone, quickslot commands are ignored outside combat.
			bool combatQuickslotCommand = (!ZoneManager.I.z.boatZone || currentMode == gameMode.combat);
			if (!combatQuickslotCommand) return;
			// abil1 to abil12 map to slots 0 to 11, and the lowest released key wins.
			for (int i = 0; i < 12; i++) if (ControlsManager.I.commandReleased["abil" + (i + 1).ToString()])
			{
				actionNum = i;
				break;
			}
			if (actionNum == -1)
			{
				if (ControlsManager.I.commandReleased["item1"])
				{
					actionNum = 0;
					itemMode = true;
					// Pressing a hand key makes that hand the favoured one when it is empty or
					// holds a weapon.
					if (actor.inventory.getItem(0) == null || actor.inventory.getItem(0).isOfCategory(ItemType.ItemCategory.weapon)) assignFavoredHand(actor.ID, 0, true);
				}
				else if (ControlsManager.I.commandReleased["item2"])
				{
					actionNum = 1;
					itemMode = true;
					if (actor.inventory.getItem(1) == null || actor.inventory.getItem(1).isOfCategory(ItemType.ItemCategory.weapon)) assignFavoredHand(actor.ID, 1, true);
				}
				else if (ControlsManager.I.commandReleased["weaponSelect"] && !buttonCursor_itemMode)
				{
					// Uses the favoured hand, or switches to the other hand when the weapon action
					// is already prepared. Example: favoredHand 0 with the weapon action prepared
					// gives actionNum 1, which also becomes the favoured hand.
					if (heldActor == null && !(heldItems.numOfItem() > 0))
					{
						actionNum = actor.favoredHand;
						itemMode = true;
						if (actionToCast == actor.getWeaponAction())
						{
							if (actionNum == 0) actionNum = 1;
							else actionNum = 0;
							assignFavoredHand(actor.ID, actionNum, true);
						}
					}
				}
			}
			if (actionNum != -1)
			{
				if (currentMode == gameMode.combat && ZoneManager.I.currentTurnActed) if (!itemMode || !currentActionIsItemManipulation)
				{
					if (ZoneManager.I.currentTurn != "") Tactics.UI.UIManager.I.addDamageNumber("ALREADY ACTED", ZoneManager.I.z.actors[ZoneManager.I.currentTurn].position + new Vector2(0, 0.7f));
					return;
				} //if we've already *acted* this turn (Moving doesn't count), we can only interact with our items (e.g. equip, swap items)

				if (!itemMode) //assign an action to be cast
				{
					if (!canActor(actor.ID, true) || heldItems.numOfItem() > 0) return;
					// The slot must exist in the ability bar. The action is prepared only if the
					// actor has a positive value for it, the action is innate to its type, or its
					// type is a boat.
					if (abilities.uiParts.Count > actionNum)
					{
						action = ((Tactics.UI.ActionUI)abilities.uiParts[actionNum]).action;
						if (actor.getActorValue(action) > 0 || Data.actorTypes_array[actor.actorTypeIDnum].innateActions.Contains(action) || Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat) prepareToCastAction(actor.ID, action, null, -1, true);
					}
				}
				else
				{
					// Puts the held item into the hand. An empty slot equips it directly; an open
					// container in the slot takes the held items; any other item swaps with the
					// held one. A target that cannot fit the held item shows "CAN'T FIT" and
					// stops.
					if (heldItems.numOfItem() > 0 && canActor(actor.ID, false, false, true) && Data.actorTypes_array[actor.actorTypeIDnum].canCarryItemsOrWeapons) //put an item back
					{
						if (actor.inventory.items[actionNum] == null)
						{
							actor.equipItem(heldItems.removeItem(), actionNum);
							// When comparePreviousItemLocation returns false, combat_itemManip is
							// called on the destination inventory or container.
							if (!comparePreviousItemLocation(true, actor.inventory, actionNum))
							{
								combat_itemManip(actor.inventory);
							}
						}
						else
						{
							if (!actor.inventory.canItemFit(heldItems.items[0], false))
							{
								Tactics.UI.UIManager.I.addDamageNumber("CAN'T FIT", actor.position);
								return;
							}
							if (actor.inventory.items[actionNum].hasSpecialProperty(ItemType.specialProperty.container) && !actor.inventory.items[actionNum].hasSpecialProperty(ItemType.specialProperty.lockedContainer))
							{
								actor.inventory.items[actionNum].container.dumpContainerIntoMe(heldItems);
								if (!comparePreviousItemLocation(false, actor.inventory.items[actionNum].container, -1))
								{
									combat_itemManip(actor.inventory.items[actionNum].container);
								}
							}
							else
							{
								Item temp = actor.unequipItem(actionNum);
								actor.equipItem(heldItems.removeItem(), actionNum);
								heldItems.addItem(temp);
								if (!comparePreviousItemLocation(true, actor.inventory, actionNum))
								{
									combat_itemManip(actor.inventory);
								}
							}
						}
					}
					else if (actor.inventory.items[actionNum] != null) //remove an item for examination
					{
						// The item is used first if possible. Otherwise it is picked up into the
						// empty hand and its source container and slot are recorded in
						// previousContainer and previousItemLocation.Y.
						if (!tryUsingItem(actor.inventory.items[actionNum], actor.ID, actionNum, true, true))
							if (canActor(actor.ID, false, false, true)) if (heldItems.numOfItem() == 0)
							{
								heldItems.addItem(actor.unequipItem(actionNum));
								previousContainer = actor.inventory; previousItemLocation.Y = actionNum;
							}
					}
					else if (actionNum == 0 || (actionNum == 1 && canActor(actor.ID, true)))
					{
						if (Data.actorTypes_array[actor.actorTypeIDnum].unarmedAction != "")
						{
							prepareToCastAction(actor.ID, Data.actorTypes_array[actor.actorTypeIDnum].unarmedAction, null, actionNum, true);
							assignFavoredHand(actor.ID, actionNum, true);
						}
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Picks a new controlled party member from the numbered, next and previous commands, then
		/// switches to it.
		/// </summary>
		private void keyboard_partyMemberShortcuts(Actor playerActor)
		{
			string newPlayerActorID = "";
            // player1 to player4 are ignored in an update where the matching abil key was also
            // released while quickslot keys are shown. player5 and player6 have no such check.
            // Later checks overwrite earlier ones, so the highest-numbered key wins.
            if (ControlsManager.I.commandReleased["player1"] && (!ControlsManager.I.commandReleased["abil1"] || !showQuickslotKeys))
            {
                if (Game1.currentGameState.partyActors.Count > 0) newPlayerActorID = Game1.currentGameState.partyActors[0].ID;
            }
            if (ControlsManager.I.commandReleased["player2"] && (!ControlsManager.I.commandReleased["abil2"] || !showQuickslotKeys))
			{
				if (Game1.currentGameState.partyActors.Count > 1) newPlayerActorID = Game1.currentGameState.partyActors[1].ID;
			}
			if (ControlsManager.I.commandReleased["player3"] && (!ControlsManager.I.commandReleased["abil3"] || !showQuickslotKeys))
			{
				if (Game1.currentGameState.partyActors.Count > 2) newPlayerActorID = Game1.currentGameState.partyActors[2].ID;
			}
			if (ControlsManager.I.commandReleased["player4"] && (!ControlsManager.I.commandReleased["abil4"] || !showQuickslotKeys))
			{
				if (Game1.currentGameState.partyActors.Count > 3) newPlayerActorID = Game1.currentGameState.partyActors[3].ID;
			}
			if (ControlsManager.I.commandReleased["player5"])
			{
				if (Game1.currentGameState.partyActors.Count > 4) newPlayerActorID = Game1.currentGameState.partyActors[4].ID;
			}
			if (ControlsManager.I.commandReleased["player6"])
			{
				if (Game1.currentGameState.partyActors.Count > 5) newPlayerActorID = Game1.currentGameState.partyActors[5].ID;
			}

			bool forward = true;
			if (ControlsManager.I.commandReleased["nextPlayer"])
			{
				// While the class window is visible, next and prev reroll the character instead of
				// switching actors.
				if (classWindow.visible) //reroll a character
				{
					handleUIPartInput_command("charNext_lm");
					return;
				}
				if (currentMode == gameMode.combat)
				{
					newPlayerActorID = getCombatChangeActorID(playerActor, 1);
				}
				else
				{
					// Outside combat, next always picks the second party member and prev always
					// picks the last one.
					if (Game1.currentGameState.partyActors.Count > 1) newPlayerActorID = Game1.currentGameState.partyActors[1].ID;
				}
				forward = true;
			}
			if (ControlsManager.I.commandReleased["prevPlayer"])
			{
				if (classWindow.visible) //reroll a character
				{
					handleUIPartInput_command("charPrev_lm");
					return;
				}
				if (currentMode == gameMode.combat)
				{
					newPlayerActorID = getCombatChangeActorID(playerActor, -1);
				}
				else newPlayerActorID = Game1.currentGameState.partyActors[Game1.currentGameState.partyActors.Count - 1].ID;
				forward = false;
			}

			if (newPlayerActorID != "")
			{
				// In combat the switch happens only if canCombatSwapToActor allows it. Outside
				// combat, choosing the current actor does nothing.
				if (currentMode == gameMode.combat) //once here, we know the party is allowed to swap to this actor
				{
					if (canCombatSwapToActor(ZoneManager.I.getActor(newPlayerActorID))) setControllableActorAsCurrentCombatActor(newPlayerActorID);
				}
				else if (newPlayerActorID != playerActor.ID) changePlayerActor(newPlayerActorID, forward, false, forward, true, false);
			}
		}

		/// <summary>
		/// Builds the candidate list from the party plus any controllable zone actor that has an
		/// act timer, without duplicates. It then steps through the list in the given direction
		/// until it finds a swappable actor or comes back to playerActor. On success it clears
		/// examineMode; if no candidate is swappable it returns playerActor's own ID.
		/// </summary>
		private string getCombatChangeActorID(Actor playerActor, int direction)
		{
			Actor potentialActor = null;

			List<Actor> actors = new List<Actor>(Game1.currentGameState.partyActors);
			foreach (Actor a in ZoneManager.I.z.actors.Values)
				if (ZoneManager.I.z.getActTimerWithID(a.ID) != null)
				{
					if (a.isControllable()) if (!actors.Contains(a)) actors.Add(a);
				}

			potentialActor = Data.getNextInList<Actor>(actors, playerActor, direction);
			while (!canCombatSwapToActor(potentialActor) && potentialActor != playerActor)
				potentialActor = Data.getNextInList<Actor>(actors, potentialActor, direction);

			if (canCombatSwapToActor(potentialActor))
			{
				examineMode = false;
				return potentialActor.ID;
			}
			else return playerActor.ID;
		}

		/// <summary>
		/// Acts when inventoryView is released. If sendToStash is released in the same update, the
		/// stash toggle is scheduled through a UI timer only when the button did not move an item,
		/// inventoryView's last-press value is below maxTimeInvViewButtonCanOpenStashCargoCrew, and
		/// lm's is more than 0.05 above it. Otherwise the stash is toggled at once through
		/// handleUIPartInput.
		/// </summary>
		private void tryToUseInvViewButtonToOpenStashCargoCrew()
		{
			if (ControlsManager.I.commandReleased["inventoryView"])
			{
				if (ControlsManager.I.commandReleased["sendToStash"])
				{
					if (!invViewButtonUsedToMoveItem
						&& ControlsManager.I.commandLastPressed["inventoryView"] < maxTimeInvViewButtonCanOpenStashCargoCrew
						&& ControlsManager.I.commandLastPressed["lm"] > ControlsManager.I.commandLastPressed["inventoryView"] + 0.05f)
					Tactics.UI.UIManager.I.timer(timeAfterReleasingInvViewButtonToOpenStashCargoCrew, "toggleStashContainer_invViewKey");
				}
				else handleUIPartInput("toggleStashContainer_lm");
			}
		}
		#endregion

		/// <summary>
		/// Splits on single spaces and uses the first word as the task name. Each later word
		/// becomes a bool if it parses as one, else a float, else a string, and order is kept
		/// within each list. Example: "spawn goblin 3 true" gives strings [goblin], floats [3],
		/// bools [true]. Repeated spaces give empty words that end up in strings.
		/// </summary>
		public bool handleConsoleCommand(string s)
		{
			string[] stringSplit = s.Split(' ');
			List<bool> bools = new List<bool>();
			List<float> floats = new List<float>();
			List<string> strings = new List<string>();
			for (int i = 1; i < stringSplit.Length; i++)
			{
				bool search_bool = false;
				float search_float = 0f;
				if (bool.TryParse(stringSplit[i], out search_bool)) bools.Add(search_bool);
				else if (float.TryParse(stringSplit[i], out search_float)) floats.Add(search_float);
				else strings.Add(stringSplit[i]);
			}

			Task t = new Task(stringSplit[0]);
			t.strings.AddRange(strings); t.floats.AddRange(floats); t.bools.AddRange(bools); 
			bool success = false;
			// Returns Tasker.executeTask's result. A FormatException is logged and gives false,
			// while any other exception reaches the caller.
			try
			{
				success = Tasker.executeTask(t, Game1.currentGameState.playerActorID);
			}
			catch (System.FormatException)
			{
				Game1.debug_error("Formatting error!");
				success = false;
			}
			return success;
		}
	}
}
