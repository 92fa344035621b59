/*
 * Runs one update of pointer interaction with map items: hover highlighting, tooltips, examining,
 * picking up, dropping, handing items to actors, opening containers and build-mode editing. The
 * single method first finds the pointer tile and the item under the cursor. It then works through
 * early-exit guards (screen bounds, held actor, fog, blackened tiles, roofs, reachability) before
 * reaching the branches driven by button presses and releases. It reads and writes state shared
 * with the rest of InputManager, such as heldItems, itemToAssignSpecialTC, timeSinceDroppedItem
 * and previousItemLocation, so the order of the checks decides which action wins. It returns true
 * in most branches where an action took place and false when a guard stops it or nothing happened.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Media;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO.Compression;

namespace Tactics {
	public sealed partial class InputManager {
		/// <summary>
		/// inputKeyOverride names the command checked in ControlsManager; any key other than "lm"
		/// turns on mightBlockingItemBeUnderCursor and makes the examined object the hovered item.
		/// When tooltipsOnly is true, the method stops after the tooltip stage unless examineMode
		/// is on.
		/// </summary>
		public bool mouse_itemDragAndDrop(TileCoord tcOrigin, Vector2 mousePos, bool tooltipsOnly = false, string inputKeyOverride = "lm") {
			if (!Game1.screenRectangle.Contains((int)mousePos.X, (int)mousePos.Y))
				return false;

			// While an actor is held or a grab is in progress, items are not touched at all.
			if (heldActor != null)
				return false;

			if (lastClickMode == "grab")
				return false;

			var inputKey = inputKeyOverride;

			// getItemAtScreenPosition fills this with the offset from the pointer tile to the tile
			// that owns the picked item, so tc + containerIndex is where the item actually lies.
			var containerIndex = TileCoord.Zero;
			var tc = Game1.camera.getTileCoordAtScreenPosition(mousePos);
			var tile = ZoneManager.I.getTile(tc);
			// When set, taking from the tile is refused outside build mode; the item's owning tile
			// can also set it below.
			var boxThisUpdate = tile.hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile);
			bool mightBlockingItemBeUnderCursor = false;


			if (inputKeyOverride != "lm") {
				mightBlockingItemBeUnderCursor = true;
				if (ZoneManager.I.getTile(tc).hasAnyItemsWithProperty(ItemType.specialProperty.itemsOnSameTileAreRaised)) {
					tc = Game1.camera.getTileCoordAtScreenPosition(mousePos);
				}
			}
			var itemUnderCursor = Game1.camera.getItemAtScreenPosition(mousePos, ref containerIndex, mightBlockingItemBeUnderCursor);
			var examinedObject_itemCoord = TileCoord.Zero;
			// This is the item that was under the pointer when the button went down; comparing it
			// with itemUnderCursor tells a click released on the same item from a drag that ended
			// elsewhere.
			var examinedObject = Game1.camera.getItemAtScreenPosition(ControlsManager.I.positionOnMousePressed, ref examinedObject_itemCoord, false);

			if (containerIndex != TileCoord.Zero)
				if (ZoneManager.I.getTile(tc + containerIndex).hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile))
					boxThisUpdate = true;

			if (inputKeyOverride != "lm")
				examinedObject = itemUnderCursor;
			if (!selectingActionTile && !selectingMoveTile) //hold cursor in place while selecting a tile to act upon
				tc += containerIndex;
			// From here tc is the item's own tile unless a tile selection is running. Clearing the
			// highlight when nothing is hovered keeps the previous item from staying lit.
			if (itemUnderCursor == null)
				highlightAnItem(null);

			// With the button cursor, a hovered item that can be neither used nor picked up is
			// swapped for the first item on the pointer tile that can; with nothing hovered, the
			// first such item is taken. This uses tile from the unshifted pointer position.
			if (buttonCursor_itemMode) {
				if (itemUnderCursor != null) {
					if (!itemUnderCursor.isInteractive() && !itemUnderCursor.canBePickedUp())
						foreach (var i in tile.items) {
							if (i == itemUnderCursor)
								continue;
							if (i.isInteractive() || i.canBePickedUp()) {
								itemUnderCursor = i;
								break;
							}
						}
				}
				else
					foreach (var i in tile.items)
						if (i.isInteractive() || i.canBePickedUp()) {
							itemUnderCursor = i;
							break;
						}
			}

			#region examine mode
			// With the mouse, examine mode draws a magnifier at the pointer, centred by its 25,25
			// origin, and hides the normal cursor.
			if (examineMode) {
				var getExamineObject = true;
				if (!buttonCursor_itemMode) {
					drawExamineGlassAt = ControlsManager.I.mousePos();
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_magnify", drawExamineGlassAt, null, Color.White, 0f,
						new Vector2(25, 25), 2f, SpriteEffects.None, 1e-05f));
					Game1.setCursor("none", 5);
				}
			}
			#endregion
			#region stash/cargo hotkey
			// This only changes the cursor; the send to stash happens after a pickup, further
			// down.
			if (ControlsManager.I.commandHeld["sendToStash"] > 0 && currentMode != gameMode.build && currentMode != gameMode.combat &&
				currentMode != gameMode.action)
				Game1.setCursor("stash", 1);
			#endregion

			// A hovered actor suppresses item highlighting below.
			var hoveringActor = ZoneManager.I.isTileOccupied(tc, false, "player") && ZoneManager.I.getActorAt(tc, true) != null;

			#region build mode inspection
			// In build mode, holding Tab over a spot with no hovered item lists every item on the
			// tile under the pointer, 24 pixels apart, and treats the first as hovered; for three
			// items, the rows sit at offsets 0, 24 and 48.
			if (currentMode == gameMode.build)
				if (itemUnderCursor == null && !hoveringActor)
					if (ControlsManager.I.commandHeld["tab"] > 0) {
						var n = 0;
						foreach (var i in ZoneManager.I.getTile(tc).items)
							if (i != null) {
								if (n == 0) {
									itemUnderCursor = i;
									Game1.setCursor("handOpen", 1);
								}
								i.Draw_listMode(mousePos + new Vector2(0f, n * 24), Color.White, 2f, 0f);
								n += 1;
							}
					}
			#endregion

			// Empty hands, no hovered item and no pending special-tile assignment leave only a
			// bare-tile examine.
			if (heldItems.numOfItem() == 0 && itemUnderCursor == null && itemToAssignSpecialTC == null) {
				if (examineMode)
					return tryExamineTile(tc, inputKey, true);
				return false;
			}

			var retVal = true;
			// Unknown fogged tiles are ignored. The fog grid is indexed by tc.X and tc.Y, so tc
			// must lie inside the zone.
			if (Game1.camera.drawFogOfWar && !Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][tc.X, tc.Y].known)
				return false;
			// Outside build mode, tiles left out of the blacken exception list cannot be
			// interacted with while blackening is active.
			if (currentMode != gameMode.build)
				if (Game1.camera.tilesToNotBlacken.Count > 0 && Game1.camera.blackenTilesRowY > 0 && !Game1.camera.tilesToNotBlacken.Contains(tc))
					return false;
			// In travel mode, holding the right button with empty hands while the player has
			// nonzero movement is left alone here.
			if (currentMode == gameMode.travel && ControlsManager.I.commandHeld["rm"] > 0 && heldItems.numOfItem() <= 0 && ZoneManager.I.getPlayer().movement != Vector2.Zero)
				return false;

			// Invisible actors that aren't controllable don't count as hovered, so items beneath
			// them can still be highlighted.
			if (hoveringActor)
				if (ZoneManager.I.getActorAt(tc, true).getActorValue(Data.avIndex_invisible) > 0 && !ZoneManager.I.getActorAt(tc, true).controllable)
					hoveringActor = false;

			//tooltips that give info about item
			if (itemUnderCursor != null) {
				// Outside build mode, non-roof items under a drawn roof that lacks notBlackened
				// get no tooltip and no interaction.
				if (currentMode != InputManager.gameMode.build)
					if (!itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.roof))
						if (Game1.camera.drawRoofs && ZoneManager.I.getTile(tc).hasAnyItemsWithProperty(ItemType.specialProperty.roof) && !ZoneManager.I.getTile(tc).hasAnyItemsWithProperty(ItemType.specialProperty.notBlackened))
							return false;
				// Stays -1 unless in examine mode, where the tooltip is pinned 56 pixels above the
				// magnifier.
				var specialY = -1f;
				if (examineMode)
					specialY = drawExamineGlassAt.Y - 56f;
				// Build mode shows a tooltip even for items marked noTooltip.
				if (currentMode == gameMode.build || !itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.noTooltip))
					Tactics.UI.UIManager.doTooltip(Vector2.Zero, itemUnderCursor.getNameString(true), itemUnderCursor.getDescription(false), itemUnderCursor.getIconsString(true), itemUnderCursor.getTopRightTooltipString(),
												   0.7f, -1f, "", itemUnderCursor.quantity, -1f, specialY, false, true);
			}
			// Outside examine mode, this returns when tooltipsOnly, selectingActionTile or
			// selectingMoveTile is set, so tooltip-only calls end here.
			if (!examineMode)
				if (!(!tooltipsOnly && !selectingActionTile) || selectingMoveTile)
					return false;


			#region organize items

			heldItems.organizeItems();
			#endregion

			// Examine mode hands everything to tryExamine; no pickup or drop happens while
			// examining.
			if ((examineMode))
				return tryExamine(itemUnderCursor, inputKey, tc);

			#region can do anything?
			// Permission checks run only when there was mouse input this update, or any input for
			// a non-mouse key. In combat the actor whose turn it is must be able to act; in travel
			// the player must, unless the zone has cantGameOver.
			if (ControlsManager.I.anyMouseInteractionThisUpdate || (inputKey != "lm" && ControlsManager.I.anyInteractionThisUpdate)) {



				if (currentMode != gameMode.build) {
					if (currentMode == gameMode.combat)
						if (!canActor(ZoneManager.I.currentTurn, false, false, true, true))
							return false;
					if (currentMode == gameMode.travel)
						if (!canActor(Game1.currentGameState.playerActorID, false, false, false, true) && !ZoneManager.I.z.cantGameOver)
							return false;
				}

				// In boat zones, held items without canBeDroppedInOverworld can't be put down.
				// With exactly one held item (items[1] is null), a press asks whether to destroy
				// it; either way the method stops here.
				if (heldItems.numOfItem() > 0) {
					if (ZoneManager.I.z.boatZone)
						if (currentMode != gameMode.build)
							if (!heldItems.getItem().hasSpecialProperty(ItemType.specialProperty.canBeDroppedInOverworld)) {
								if (heldItems.items[1] == null)
									if (ControlsManager.I.commandPressed[inputKey])
										askForConfirmation("Destroy " + heldItems.getItem().getNameString(true) + "?", action: "confirm_destroyHeldItem", maxInputWidth: 900);
								return false;
							}
				}
				else if (itemUnderCursor != null) {
					// The fifth argument is true only for items that show a tooltip and can be
					// picked up or used.
					if (!checkIfCanReachTileCoordInCurrentMode(tcOrigin, tc, 0, false, (!itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.noTooltip) && (itemUnderCursor.canBePickedUp() || itemUnderCursor.isInteractive())), inputKey))
						return false;
				}
			}
			#endregion

			#region actions that do not require a mouse press
			#region placing items / clearing item highlight
			// Hover feedback needs empty hands, no actor on the tile, and a tile that allows
			// taking, unless examining.
			if (itemUnderCursor != null && heldItems.numOfItem() == 0 && !hoveringActor)
				if (!boxThisUpdate || examineMode) {
					highlightAnItem(null);
					// The weight test is the mirror of the pickup test further down: with a limit
					// of 10, weight 10 can be lifted and weight 11 cannot. Items too heavy or
					// marked cannotBePickedUp show a pointing hand only when interactive and
					// reachable, and are lit only if highlightable.
					if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp) || Data.itemTypes[itemUnderCursor.ID].weight > other_maxItemCarryWeight) {
						if (checkIfCanReachTileCoordInCurrentMode(tcOrigin, tc, showMessages: true)) {

							if (itemUnderCursor.isInteractive()) {
								Game1.setCursor("handPoint", 0);

							}
						}
						if (itemUnderCursor.isHighlightable()) {
							var highlightedAnItem_invalid = true;
							highlightAnItem(itemUnderCursor, tc);
						}
					}
					else {
						// Liftable items are always highlighted; the open hand shows only when the
						// tile is reachable.
						if (checkIfCanReachTileCoordInCurrentMode(tcOrigin, tc, showMessages: true))
							Game1.setCursor("handOpen", 0);
						var highlightedAnItem_valid = true;
						highlightAnItem(itemUnderCursor, tc);
					}
				}
			#endregion
			#endregion
			#region actions that require a mouse press

			// A press counts at once. A release counts as a drop only after the item has been held
			// past minTimeHoldingItemBeforeCanDrop and either the press lasted past
			// treatAsDragItemTime or the pointer moved far enough; squared length avoids a square
			// root. Holding Ctrl blocks both.
			if ((ControlsManager.I.commandPressed[inputKey] && ControlsManager.I.commandHeld["Ctrl"] <= 0) ||
				(ControlsManager.I.commandReleased[inputKey] && ControlsManager.I.commandHeld["Ctrl"] <= 0 &&
				 timeHoldingItem > minTimeHoldingItemBeforeCanDrop && (ControlsManager.I.commandLastPressed[inputKey] > treatAsDragItemTime || ControlsManager.I.mouseChange.LengthSquared() > treatAsDragItemLengthSquared_ground))) {
				halveHighlightColorTimer = 0.05f;
				#region putting down held items or handing them over
				if (heldItems.numOfItem() > 0) {
					if (ZoneManager.I.getCurrentActor() == null)
						return false;

					// Reach is measured from the current actor's position, not from tcOrigin.
					if (!checkIfCanReachTileCoordInCurrentMode(ZoneManager.I.getCurrentActor().positionTC, tc))
						return false;

					var actorUnderCursorID = Game1.camera.getActorIDAtScreenPosition(mousePos);
					var actorUnderCursor = ZoneManager.I.getActor(actorUnderCursorID);

					#region giving items to a controllable Actor
					if (actorUnderCursor != null) {
						// && binds tighter than ||, so in build mode any actor under the cursor
						// receives items.
						if (actorUnderCursor.isControllable() && actorUnderCursor.canControlFullyIfControllable || currentMode == gameMode.build) {
							lastClickMode = "giveItem";

							// Boats and actors that can't carry items make the held items get put
							// away instead of being transferred.
							if (Data.actorTypes_array[actorUnderCursor.actorTypeIDnum].iAmABoat || !Data.actorTypes_array[actorUnderCursor.actorTypeIDnum].canCarryItemsOrWeapons) {
								if (ControlsManager.I.commandReleased[inputKey] || ControlsManager.I.commandPressed[inputKey]) {
									putAwayHeldItems();
								}
							}
							else {
								actorUnderCursor.equipContents(heldItems);

								SoundManager.I.playSound("sfx_step_rand");
							}

							return true;
						}
					}
					#endregion
					#region combining held items and item under cursor
					// Held items are emptied into an unlocked container; locked containers and
					// no-grab tiles refuse outside build mode.
					if (itemUnderCursor != null)
						if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.container) && (!boxThisUpdate || currentMode == gameMode.build) && (!itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.lockedContainer) || currentMode == gameMode.build)) {
							itemUnderCursor.container.dumpContainerIntoMe(heldItems);
							SoundManager.I.playSound("sfx_step_rand");
							return true;
						}
						else if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.openEnhanceUI)) {
							var heldItem = heldItems.getItem(false);
							// Weapons and armor without enhanceSlots_0 open their own container as
							// the enhancement screen.
							if (heldItem.isOfCategory(ItemType.ItemCategory.weapon) || heldItem.isOfCategory(ItemType.ItemCategory.armor))
								if (!heldItem.hasSpecialProperty(ItemType.specialProperty.enhanceSlots_0)) {
									var enhanceUI = true;
									if (Globals.steamAPIInit)
										I.handleUIPartInput("triggerEffect", "trySetAchievement", value: "ITEM_AUGMENT");
									openContainerUI(heldItem.container, "", tc, null);
								}
						}
						else {
							var heldItem = heldItems.getItem(false);
							// Both items are passed by ref, so the combine call may replace either
							// one.
							if (ZoneManager.I.tryToCombineItems(ref heldItem, ref itemUnderCursor, heldItems, tc))
								return true;
						}
					#endregion
					#region dropping held items onto ground
					// All held items are tested together before any are placed on the tile.
					if (ZoneManager.I.z.canDropItems || currentMode == gameMode.build)
						if (ZoneManager.I.canItemsFit(heldItems.getAllItems(false), tc, ignoreActors: true)) {
							// Resetting this timer stops the pickup branch from grabbing the item
							// straight back, see the timing check below.
							timeSinceDroppedItem = 0f;
							ZoneManager.I.addItems(heldItems.getAllItems(true), tc);
							Camera.addFXtoQueue("item_impact_small", tc.ToVector2());
							SoundManager.I.playSound("sfx_step_rand");
							// Dropping on the tile the items were taken from returns false, so the
							// drop doesn't count as a new action.
							if (tc != previousItemLocation)
								return true;
							return false;
						}
					#endregion
				}
				#endregion
			}

			#region item under cursor
			#region single click to use
			// Single-click use needs a release over the same item that was pressed, with an even
			// press count.
			if (ControlsManager.I.commandReleased[inputKey])
				if (itemUnderCursor == examinedObject)
					if (ControlsManager.I.commandNumPresses[inputKey] % 2 == 0) {
						if (ZoneManager.I.isTileOccupied(tc))
							return false;

						if (boxThisUpdate)
							return false;
						// An adjacent, non-container, pushable item with no use reaction is pushed
						// one tile. This counts as a player action and plays a lean; in travel
						// mode weapons stay sheathed for at least 1.3 seconds.
						if (tcOrigin != null && tcOrigin.distanceInTiles(tc) <= 1)
							if (itemUnderCursor != null)
								if (!itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.container))
									if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.pushable)) {
										if (!itemUnderCursor.containsReactionTo(Element.use))
											if (ZoneManager.I.pushItems(tcOrigin, tc, 1)) {
												var actor_push = ZoneManager.I.getCurrentActor();
												ZoneManager.I.nonCombat_playerActedOrMoved();
												if (actor_push != null) {
													if (currentMode == gameMode.travel)
														actor_push.keepWeaponsSheathedTimer = Math.Max(actor_push.keepWeaponsSheathedTimer, 1.3f);
													actor_push.animator.Animate("c_interact_lean", 1f, 0, false, false, 0, true);
												}
												return true;
											}
									}
						if (itemUnderCursor != null)
							if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.container) && (!itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.lockedContainer) || currentMode == gameMode.build)) {
								// A result of -100 means no UI is open for the container, so the
								// click toggles it. Draw-random containers instead put one random
								// item in hand outside build mode.
								if (getContainerUIIndex(itemUnderCursor.container, false) != -100)
									closeContainerUI(itemUnderCursor.container);
								else if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.container_drawRandomItem) && currentMode != gameMode.build)
									heldItems.addItem(itemUnderCursor.container.removeRandomItem());
								else
									openContainerUI(itemUnderCursor.container, "", tc, null);


								// Opening a container also fires use triggers on the tile and the
								// tile's use reaction.
								foreach (var trigger in ZoneManager.I.z.triggers)
									if (trigger.checkIfUseTriggers(tc)) {
										trigger.executeTrigger(ZoneManager.I.getCurrentActor());
									}
								ZoneManager.I.z.getTileAt(tc).react(Element.use);

								ZoneManager.I.nonCombat_playerActedOrMoved();
								return true;
							}
						// The fallback is a generic use at the tile; the third argument is true
						// when the tile is adjacent to tcOrigin.
						if (checkIfCanReachTileCoordInCurrentMode(ZoneManager.I.getCurrentActor().positionTC, tc))
							if (tryUsingAtTileCoord(tc, ZoneManager.I.getCurrentActor(), (tc.distanceInTiles(tcOrigin) <= 1), false))
								return true;
					}
			#endregion
			#region pickup
			#region start loading Inventory
			// Pickup starts on a press, or on a hold over the pressed item once the pointer moves
			// or the hold passes treatAsDragItemTime. It then needs the last drop to be older than
			// the current press: dropped 0.2 s ago with the button pressed 0.5 s ago gives 0.2 >
			// 0.5, false, so nothing is picked up.
			if (ControlsManager.I.commandPressed[inputKey] || (ControlsManager.I.commandHeld[inputKey] > 0 && itemUnderCursor == examinedObject && (ControlsManager.I.mouseChange != Vector2.Zero || ControlsManager.I.commandHeld[inputKey] > treatAsDragItemTime)))
				if (timeSinceDroppedItem > ControlsManager.I.commandLastPressed[inputKey])
					{
						// For non-mouse keys, an item not found on tc is taken to be one row down.
						if (inputKey != "lm")
							if (itemUnderCursor != null && !ZoneManager.I.getTile(tc).items.Contains(itemUnderCursor)) {
								tc.Y += 1;
							}
						if (itemUnderCursor != null && heldItems.numOfItem() <= 0) {

							if (!ZoneManager.I.isTileOccupied(tc, false, "player")) {
								#region grab the found item (build mode only)
								// Build mode with Ctrl copies the item into the hand and leaves
								// the original in place. Quantities below -9 are set on the held
								// copy after it is made; others go through the constructor.
								if (currentMode == gameMode.build && ControlsManager.I.commandHeld["Ctrl"] > 0) {
									if (itemUnderCursor.quantity < -9) {
										heldItems.addItem(new Item(itemUnderCursor.ID, 1, itemUnderCursor.rot, itemUnderCursor.specialInfoTC));
										heldItems.getItem(itemUnderCursor.ID).quantity = itemUnderCursor.quantity;
									}
									else
										heldItems.addItem(new Item(itemUnderCursor.ID, itemUnderCursor.quantity, itemUnderCursor.rot, itemUnderCursor.specialInfoTC));
									return true;
								}
								#endregion

								if (currentMode != gameMode.build && boxThisUpdate) {
									addDamageNumberAtCursor("CAN'T TAKE");
									return false;
								}

								#region buy item
								// On shop tiles, taking means buying. Items priced at zero still
								// return true, so nothing leaves the shop unpaid.
								if (currentMode != gameMode.build && currentMode != gameMode.combat)
									if (ZoneManager.I.getTile(tc).hasAnyItemsWithProperty(ItemType.specialProperty.shopTile)) {
										if (Data.itemTypes[itemUnderCursor.ID].value > 0)
											tryToBuyAnItem(tc, itemUnderCursor);
										return true;
									}
								#endregion

								if ((Data.itemTypes[itemUnderCursor.ID].weight <= other_maxItemCarryWeight && !itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp)) || (currentMode == gameMode.build)) {
									// An item with overrideTerrainCollisions can't be lifted from
									// an occupied tile.
									if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.overrideTerrainCollisions) && ZoneManager.I.isTileOccupied(tc))
										return false;
									// Auto-equip items go straight onto the player and are removed
									// from tc, or else from the tile one row up.
									if (currentMode != gameMode.build && itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.autoEquipOnPickup)) {
										ZoneManager.I.getPlayer().equipItem(itemUnderCursor);
										if (ZoneManager.I.getTile(tc).items.Contains(itemUnderCursor))
											ZoneManager.I.removeItem(itemUnderCursor, tc);
										else if (ZoneManager.I.getTile(tc - new TileCoord(0, 1)).items.Contains(itemUnderCursor))
											ZoneManager.I.removeItem(itemUnderCursor, tc - new TileCoord(0, 1));
									}
									else if (heldItems.addItem(itemUnderCursor)) {
										Tactics.UI.UIManager.clearTooltip(1);
										if (ZoneManager.I.getTile(tc).items.Contains(itemUnderCursor))
											ZoneManager.I.removeItem(itemUnderCursor, tc);
										else if (ZoneManager.I.getTile(tc - new TileCoord(0, 1)).items.Contains(itemUnderCursor))
											ZoneManager.I.removeItem(itemUnderCursor, tc - new TileCoord(0, 1));
										SoundManager.I.playSound("sfx_step");
										if (itemUnderCursor.container != null)
											closeContainerUI(itemUnderCursor.container);
										// Recording the source tile lets a later drop back onto it
										// return false.
										assignPreviousItemLocation(tc);

										// Holding the stash key, or releasing it only moments ago,
										// sends the new pickup on at once.
										if (ControlsManager.I.commandHeld["sendToStash"] > 0 || ControlsManager.I.commandLastReleased["sendToStash"] < timeAfterReleasingInvViewButtonThatItemsCanStillBeSent)
											trySendingHeldItemToStashCargo(itemUnderCursor);
									}
								}
							}
						}
					}
			#endregion
			#endregion
			#region immediate use item on mouse release
			// oneClickToUse items act on release over the pressed item, always as the player and
			// as adjacent.
			if (ControlsManager.I.commandReleased[inputKey])
				if (itemUnderCursor != null)
					if (itemUnderCursor == examinedObject)
						if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.oneClickToUse)) {
							tryUsingAtTileCoord(tc, ZoneManager.I.getPlayer(), true, false);
						}
			#endregion
			#region build mode: rotate item
			// In build mode each scroll tick nudges the held item's offset by 1, X with Shift and
			// Y otherwise, clamped to -8..8; scrolling down from Y 8 gives 9, which is clamped
			// back to 8.
			if (currentMode == gameMode.build)
				if (ControlsManager.I.scrollWheelChange != 0)
					if (heldItems.numOfItem() != 0) {
						if (ControlsManager.I.commandHeld["Shift"] > 0) {
							if (ControlsManager.I.scrollWheelChange > 0)
								heldItems.getItem().offset.X -= 1;
							else
								heldItems.getItem().offset.X += 1;
							heldItems.getItem().offset.X = Math.Min(heldItems.getItem().offset.X, 8);
							heldItems.getItem().offset.X = Math.Max(heldItems.getItem().offset.X, -8);
						}
						else {
							if (ControlsManager.I.scrollWheelChange > 0)
								heldItems.getItem().offset.Y -= 1;
							else
								heldItems.getItem().offset.Y += 1;
							heldItems.getItem().offset.Y = Math.Min(heldItems.getItem().offset.Y, 8);
							heldItems.getItem().offset.Y = Math.Max(heldItems.getItem().offset.Y, -8);
						}
					}
			#endregion
			#region build mode: place held item immediately
			// Build mode with Ctrl and the button held paints copies of the first held item onto
			// each tile that lacks that ID. The copies are new Items, so the held stack is
			// unchanged.
			if (currentMode == gameMode.build)
				if (ControlsManager.I.commandHeld[inputKey] > 0 && ControlsManager.I.commandHeld["Ctrl"] > 0) {
					var item = heldItems.getItem(0);
					if (item != null) {
						if (ZoneManager.I.z.getTileAt(tc).getItems(item.ID).Count == 0)
							if (ZoneManager.I.canItemFit(item, tc)) {
								if (currentMode == gameMode.build && ControlsManager.I.commandHeld["Ctrl"] > 0) {
									var newItem = new Item(item.ID, item.quantity, item.rot);
									newItem.offset = new Vector2(item.offset.X, item.offset.Y);
									ZoneManager.I.addItem(newItem, tc);
								}
								Camera.addFXtoQueue("item_impact_small", tc.ToVector2());
								SoundManager.I.playSound("sfx_step_rand");
								return true;
							}
					}
				}
			#endregion


			if ((ControlsManager.I.commandPressed["rm"] && currentMode == gameMode.build) || (ControlsManager.I.commandPressed[inputKey] && ControlsManager.I.commandHeld["Ctrl"] > 0)) {
				#region build mode: item quantity
				if (heldItems.numOfItem() > 0) {
					if (ZoneManager.I.z.canDropItems || currentMode == gameMode.build)
						if (ZoneManager.I.canItemFit(heldItems.getItem(), tc, ignoreActors: false)) {
							// A held quantity of -2 places a fresh single copy and keeps the held
							// one; otherwise the held item is moved to the tile.
							if (heldItems.getItem(0).quantity == -2)
								ZoneManager.I.addItem(new Item(heldItems.getItem(0).ID, 1, heldItems.getItem(0).rot), tc);
							else
								ZoneManager.I.addItem(heldItems.removeItem(), tc);
							Camera.addFXtoQueue("item_impact_small", tc.ToVector2());
							SoundManager.I.playSound("sfx_step_rand");
							if (tc != previousItemLocation)
								return true;
						}
				}
				else if (itemUnderCursor != null && ControlsManager.I.commandNumPresses["rm"] % 2 == 0) {
					if (ControlsManager.I.commandHeld["Ctrl"] > 0)
						itemUnderCursor.broken = !itemUnderCursor.broken;
					else
						itemUnderCursor.buried = !itemUnderCursor.buried;
				}
				else if (itemUnderCursor != null && itemToAssignSpecialTC == null) {
					// The item becomes the pending target; holding the right button then writes
					// the hovered tile into its specialInfoTC.
					if (itemUnderCursor.hasSpecialProperty(ItemType.specialProperty.canAssignSpecialTC)) {
						itemToAssignSpecialTC = itemUnderCursor;
						return true;
					}
				}
			#endregion
			}
			else if (ControlsManager.I.commandHeld["rm"] > treatAsDragItemTime) {
				#region build mode: item quantity
				// Holding the right button past the drag time in build mode paints held items onto
				// tiles lacking that ID, but only when more than one item is held.
				if (currentMode == gameMode.build)
					if (heldItems.numOfItem() > 1) {
						if (ZoneManager.I.z.getTileAt(tc).getItems(heldItems.items[0].ID).Count == 0)
							if (ZoneManager.I.canItemFit(heldItems.getItem(), tc)) {
								if (heldItems.getItem(0).quantity == -2)
									ZoneManager.I.addItem(new Item(heldItems.getItem(0).ID, 1, heldItems.getItem(0).rot), tc);
								else
									ZoneManager.I.addItem(heldItems.removeItem(), tc);
							}
					}
					else if (itemToAssignSpecialTC != null) {
						itemToAssignSpecialTC.specialInfoTC = tc;
						return true;
					}
				#endregion
			}
			else if (ControlsManager.I.commandReleased["rm"]) {
				// Release writes the final tile and clears the pending target, ending the
				// assignment.
				if (currentMode == gameMode.build)
					if (itemToAssignSpecialTC != null) {
						itemToAssignSpecialTC.specialInfoTC = tc;
						itemToAssignSpecialTC = null;
						return true;
					}
			}

			#endregion
			#endregion

			// No branch consumed the input.
			return false;
		}
	}
}
