/*
 * Handles pointer and button input over container slots, map tiles, items and actors. It covers
 * picking up, dropping, stacking, splitting and swapping items, buying and selling, using items,
 * and examining things to learn and open journal entries. interactWithContainer is the main entry
 * point; in examine mode it hands off to tryExamine, and it may forward a picked-up item to
 * trySendingHeldItemToStashCargo. All paths share the partial class's state: heldItems (what the
 * cursor carries), heldActor, examineMode and previousItemLocation, which records where the held
 * item came from so that swaps, free put-backs and returnHeldItem can use it. The examine paths
 * all end in the journal through tryToLearnOrShowJournalEntry or the same learn, index and refresh
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Processes one frame of input over slot `slot` of container c, which may be a world
        /// container, a shop or buy list, or an actor's inventory. It returns true when the input
        /// caused an action: a sale, a purchase, opening a nested container, a use, a stack, a
        /// drop, a swap or a pick-up. It returns false when nothing was consumed or the move was
        /// refused. Many branches charge the acting character an item action through
        /// combat_itemManip.
        /// </summary>
        public bool interactWithContainer(ref Container c, string actor, int slot,
            bool containerIsActorInventory = false, bool isContainerUI = false, string inputKeyOverride = "lm")
        {

            // While an actor is being dragged, no container interaction happens at all.
            if (heldActor != null) return false;

            // Names the command used for split and single pick-ups. With the default "lm" key this
            // is the right mouse button; any other driving key uses "splitStack" instead.
            string rightMouse = "rm";
            if (inputKeyOverride != "lm")
                rightMouse = "splitStack";

            // boatAttempt is set only for a click on the current actor's own inventory. It later
            // allows an empty hand slot to prepare an unarmed action. It is cleared here in a boat
            // zone outside combat when the actor is missing or is a boat, and cleared again
            // further down for boats outside combat.
            bool boatAttempt = false;
            if (containerIsActorInventory)
                if (actor == ZoneManager.I.getCurrentActor().ID)
                    boatAttempt = true;

            if (ZoneManager.I.z.boatZone && !ZoneManager.I.combatMode)
                if (ZoneManager.I.getActor(actor) == null || Data.actorTypes_array[ZoneManager.I.getActor(actor).actorTypeIDnum].iAmABoat)
                    boatAttempt = false;

            // Any pending prepared action is dropped first, so a click in a container never leaves
            // an action queued alongside an item move.
            clearPreparedAction(false, false, false);

            string checkCharID = "";
            // In combat the checking character is whoever holds the turn. If that actor can no
            // longer act, is not a boat, and examine mode is off, "ALREADY ACTED" floats above
            // them and the click is ignored. Outside combat the player actor is checked instead.
            if (currentMode == gameMode.combat)
            {
                if (ZoneManager.I.currentTurn != "")
                    if (!canActor(ZoneManager.I.currentTurn, false, false, true, true))
                        if (!Data.actorTypes_array[ZoneManager.I.z.actors[ZoneManager.I.currentTurn].actorTypeIDnum].iAmABoat && !examineMode)
                        {
                            UIManager.I.addDamageNumber("ALREADY ACTED", ZoneManager.I.z.actors[ZoneManager.I.currentTurn].position + new Vector2(0f, 0.7f), false, false, true, -1);
                            return false;
                        }
                checkCharID = ZoneManager.I.currentTurn;
            }
            else
                checkCharID = Game1.currentGameState.playerActorID;

            // actualActorID stays empty unless c is an actor's inventory. It is only passed to
            // item.react as the acting owner.
            string actualActorID = "";
            if (containerIsActorInventory)
                actualActorID = actor;

            // An empty actor falls back to the checking character, so the later getActor lookups
            // resolve to the turn holder or the player.
            if (string.IsNullOrEmpty(actor))
                actor = checkCharID;

            // Sets the default open-hand cursor; later branches overwrite it with "handPoint" or
            // return.
            Game1.setCursor("handOpen", 0);

            // Releasing a held stack over a shop or buy container sells the whole first held stack
            // if its total sell price is positive. There is no return here, so the rest of the
            // method still runs in the same frame.
            if ((c.shopContainer || c.buyContainer) && heldActor == null)
                if (heldItems.numOfItem() > 0)
                    if (ControlsManager.I.commandReleased[inputKeyOverride])
                    {
                        float f = heldItems.items[0].getSellPrice(heldItems.items[0].quantity);
                        if (f > 0f)
                            tryToSellAnItem(heldItems, 0, actor, false, heldItems.items[0].quantity);
                    }

            // Examine mode short-circuits everything: the slot's item is only examined and nothing
            // moves.
            if (examineMode)
            {
                return tryExamine(c.items[slot], inputKeyOverride);
            }
            else
            {
                // Holding "sendToStash" over any container except the cargo or stash inventory
                // makes a quick click skip using the item. The picked-up item is then forwarded to
                // stash or cargo.
                bool toCargoMode = false;
                if (ControlsManager.I.commandHeld["sendToStash"] > 0f)
                    if (c != Game1.currentGameState.cargoInventory && c != Game1.currentGameState.stashInventory)
                        toCargoMode = true;

                Actor manipActor = ZoneManager.I.getActor(actor);

                // Trade branch, reached only with empty hands and a tradeable item. Outside buy
                // containers, a positive sell price for the full quantity sells the item on
                // release. Otherwise, in a buy or shop container, a positive price for one unit
                // buys it. Either way the cursor shows "handPoint" while hovering.
                if ((Globals.tradeMode || c.shopContainer) && heldActor == null)
                {
                    if (heldItems.numOfItem() == 0)
                    {
                        if (c.items[slot] != null && !c.items[slot].hasSpecialProperty(ItemType.specialProperty.cannotBeTraded))
                        {
                            if (!c.buyContainer && c.items[slot].getSellPrice(c.items[slot].quantity) > 0f)
                            {
                                Game1.setCursor("handPoint", 2);

                                if (ControlsManager.I.commandReleased[inputKeyOverride])
                                {
                                    tryToSellAnItem(c, slot, actor, containerIsActorInventory);
                                    // Only the sell path sets
                                    // buttonCursor_disableUntilNextUseRelease; the buy path
                                    // returns without it.
                                    buttonCursor_disableUntilNextUseRelease = true;
                                    return true;
                                }
                            }
                            else if (c.buyContainer || c.shopContainer)
                            {
                                if (c.items[slot].getBuyPrice(1, true) > 0)
                                {
                                    Game1.setCursor("handPoint", 2);

                                    if (ControlsManager.I.commandReleased[inputKeyOverride])
                                    {
                                        tryToBuyAnItem(c, slot, actor, containerIsActorInventory);
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                // Outside build mode, shop and buy containers allow no rearranging. The only
                // further action is opening a container item in its own window and bringing that
                // window to the front. Every other case returns false.
                if ((c.buyContainer || c.shopContainer) && currentMode != gameMode.build)
                {
                    if (ControlsManager.I.commandReleased[inputKeyOverride])
                        if (c.items[slot] != null)
                            if (c.items[slot].hasSpecialProperty(ItemType.specialProperty.container))
                            {
                                openContainerUI(c.items[slot].container);
                                UIManager.I.bringWindowToFront(containerUIs[getContainerUIIndex(c.items[slot].container)].name);
                                return true;
                            }
                    return false;
                }
                else
                {
                    // Use on press only fires when the press count is even, for example on a
                    // second press and not on the first. It requires empty hands and, in zones
                    // where acting is blocked, a container item. The item reacts to Element.use at
                    // the actor's tile. A successful reaction costs an item action unless the item
                    // has canUseWithoutConsumingAction.
                    if (ControlsManager.I.commandPressed[inputKeyOverride] && ControlsManager.I.commandNumPresses[inputKeyOverride] % 2 == 0)
                        if (canActor(actor))
                        {
                            if (c.items[slot] != null)
                                if ((!ZoneManager.I.z.cantAct || c.items[slot].hasSpecialProperty(ItemType.specialProperty.container)) && actor != "")
                                    if (!(heldItems.numOfItem() > 0))
                                        if (c.items[slot].react(Element.use, (int)manipActor.position.X, (int)manipActor.position.Y, true, actualActorID))
                                        {
                                            if (!c.items[slot].hasSpecialProperty(ItemType.specialProperty.canUseWithoutConsumingAction))
                                                combat_itemManip(c);
                                            return true;
                                        }
                        }

                    // Decides whether slots may be rearranged at all. An actor inventory is
                    // refused when the actor cannot be fully controlled, when it is incapacitated
                    // without canLootCorpse (&& binds before ||), or when its type cannot carry
                    // items or weapons. The combat boat check applies to manipActor for any
                    // container. Build mode overrides every refusal.
                    bool canUseActorInventory = true;
                    if (containerIsActorInventory)
                        if (!manipActor.canControlFullyIfControllable || manipActor.incapacitated && !manipActor.canLootCorpse)
                            canUseActorInventory = false;

                    if (canUseActorInventory)
                        if (ZoneManager.I.combatMode)
                            if (Data.actorTypes_array[manipActor.actorTypeIDnum].iAmABoat)
                                canUseActorInventory = false;

                    if (containerIsActorInventory)
                        if (!Data.actorTypes_array[manipActor.actorTypeIDnum].canCarryItemsOrWeapons)
                            canUseActorInventory = false;

                    if (currentMode == gameMode.build)
                        canUseActorInventory = true;

                    // Releasing either the main key or the split key covers stacking, dropping,
                    // swapping and single-unit pick-up.
                    if (ControlsManager.I.commandReleased[inputKeyOverride] || ControlsManager.I.commandReleased[rightMouse])
                    {
                        // splitQ stays -1 unless the split key or Ctrl is used on a splittable
                        // held stack. In that case 1 is passed to removeItem so a single unit
                        // moves.
                        int splitQ = -1;
                        if (ControlsManager.I.commandReleased[rightMouse] || ControlsManager.I.commandHeld["Ctrl"] > 0f)
                            if (heldItems.numOfItem() > 0)
                                if (!heldItems.getItem(true).hasSpecialProperty(ItemType.specialProperty.stackCannotBeSplit))
                                    splitQ = 1;

                        if (canUseActorInventory)
                        {
                            // Stacking onto a matching item. The target must be stackable, able to
                            // stack, and share its ID with something held. If the held item fits,
                            // it is added into the slot; otherwise "CAN'T FIT" appears. Either way
                            // the click is consumed. The action charge runs only when
                            // comparePreviousItemLocation returns false for this container and
                            // slot, and it runs before the add.
                            if (c.items.Length > slot && c.items[slot] != null)
                                if (heldItems.numOfItem() > 0)
                                    if (Data.itemTypes[c.items[slot].ID].stackable && c.items[slot].canStack())
                                        if (heldItems.getItem(c.items[slot].ID) != null)
                                        {
                                            if (c.canItemFit(heldItems.getItem(true)))
                                            {
                                                if (!comparePreviousItemLocation(containerIsActorInventory, c, slot))
                                                    combat_itemManip(c);
                                                c.addItem(heldItems.removeItem(c.items[slot].ID, splitQ), slot);
                                                SoundManager.I.playSound("sfx_step_rand");
                                            }
                                            else
                                                UIManager.I.addDamageNumber("CAN'T FIT", ZoneManager.I.getActor(actor).position);
                                            return true;
                                        }
                        }

                        if (canUseActorInventory)
                        {
                            // Dropping into an empty slot or an index past the end. The item must
                            // have been held longer than minTimeHoldingItemBeforeCanDrop, so the
                            // click that picked it up cannot also drop it. Actor inventories equip
                            // the item into the slot. Other containers add it only if it fits, and
                            // otherwise report "CAN'T FIT" at the actor or, without one, at the
                            // cursor.
                            if (c.items.Length <= slot || c.items[slot] == null)
                            {
                                if (heldItems.numOfItem() > 0 && timeHoldingItem > minTimeHoldingItemBeforeCanDrop)
                                    if (canActor(checkCharID) || currentMode == gameMode.build)
                                    {
                                        if (containerIsActorInventory)
                                            manipActor.equipItem(heldItems.removeItem(-1, splitQ), slot, false, false, currentMode != gameMode.build, true);
                                        else
                                        {
                                            if (c.canItemFit(heldItems.getItem()))
                                                c.addItem(heldItems.removeItem(-1, splitQ), slot);
                                            else
                                            {
                                                if (!string.IsNullOrEmpty(actor))
                                                {
                                                    SoundManager.I.playSound("sfx_error");
                                                    UIManager.I.addDamageNumber("CAN'T FIT", ZoneManager.I.getActor(actor).position);
                                                }
                                                else
                                                    addDamageNumberAtCursor("CAN'T FIT", true, true);
                                            }

                                        }
                                        SoundManager.I.playSound("sfx_step_rand");
                                        if (!comparePreviousItemLocation(containerIsActorInventory, c, slot))
                                        {
                                            combat_itemManip(c);
                                        }
                                        return true;
                                    }
                            }
                            else
                            {
                                // Dropping onto an occupied slot, after the same hold-time gate.
                                // There are three outcomes: pour the held items into a container
                                // item, swap or combine within an actor inventory, or swap or
                                // combine within a plain container.
                                if (heldItems.numOfItem() > 0 && timeHoldingItem > minTimeHoldingItemBeforeCanDrop)
                                    if (canActor(checkCharID))
                                    {
                                        // A locked container item only accepts items in build
                                        // mode, and only when everything held fits inside it.
                                        if (c.items[slot] != null
                                            && c.items[slot].hasSpecialProperty(ItemType.specialProperty.container)
                                            && (!c.items[slot].hasSpecialProperty(ItemType.specialProperty.lockedContainer) || currentMode == gameMode.build)
                                            && c.items[slot].container.canItemFit(heldItems.getItem(true)))
                                        {
                                            c.items[slot].container.dumpContainerIntoMe(heldItems);
                                            SoundManager.I.playSound("sfx_step_rand");
                                        }
                                        else if (containerIsActorInventory)
                                        {
                                            // tryToCombineItems gets the first chance. If nothing
                                            // combines, the first held item must fit in the
                                            // actor's inventory or the drop is refused with false.
                                            // equipItem hands back whatever it displaced, and that
                                            // goes onto the cursor.
                                            Item i1 = heldItems.getItem();
                                            Item i2 = c.getItem(slot);

                                            if (!ZoneManager.I.tryToCombineItems(ref i1, ref i2, heldItems, c, actor, slot))
                                            {
                                                if (!manipActor.inventory.canItemFit(heldItems.items[0]))
                                                {
                                                    UIManager.I.addDamageNumber("CAN'T FIT", manipActor.position);
                                                    return false;
                                                }
                                                Item returnedItem = manipActor.equipItem(heldItems.removeItem(), slot, false, false, true);
                                                if (returnedItem != null)
                                                    heldItems.addItem(returnedItem);
                                                SoundManager.I.playSound("sfx_step_rand");
                                                // Completes a two-slot swap. If something was
                                                // displaced and the target differs from the origin,
                                                // and the origin (X of -1, Y a slot index) is now
                                                // empty in this inventory, the displaced item is
                                                // equipped straight into the origin slot.
                                                if (returnedItem != null)
                                                    if (!comparePreviousItemLocation(containerIsActorInventory, c, slot, true))
                                                        if (previousItemLocation.X == -1 && c.items.Length > previousItemLocation.Y)
                                                            if (c.items[previousItemLocation.Y] == null)
                                                                manipActor.equipItem(heldItems.removeItem(), previousItemLocation.Y, false, false, true);
                                            }
                                        }
                                        else
                                        {
                                            Item i1 = heldItems.getItem();
                                            Item i2 = c.getItem(slot);

                                            if (!ZoneManager.I.tryToCombineItems(ref i1, ref i2, heldItems, c, "", slot))
                                            {
                                                // The slot's item is taken out before the fit test,
                                                // so canItemFit measures space without it. If the
                                                // held item then fits, it takes the slot and the
                                                // removed item moves to the cursor.
                                                Item removedItem = c.removeItem(slot);
                                                if (c.canItemFit(heldItems.getItem(true)))
                                                {
                                                    c.addItem(heldItems.removeItem(0, -1), slot);
                                                    heldItems.addItem(removedItem);
                                                    SoundManager.I.playSound("sfx_step_rand");

                                                    // If the origin index lies inside this container and
                                                    // is now empty, the displaced item is put there,
                                                    // turning the drop into a swap.
                                                    if (!comparePreviousItemLocation(containerIsActorInventory, c, slot, true))
                                                        if (previousItemLocation.Y < c.items.Length && previousItemLocation.Y >= 0)
                                                            if (c.items[previousItemLocation.Y] == null)
                                                                c.addItem(heldItems.removeItem(), previousItemLocation.Y);
                                                }
                                                else
                                                {
                                                    // If the held item does not fit, the removed item is
                                                    // put back with addItem without a slot index, and
                                                    // the held item stays on the cursor.
                                                    if (ZoneManager.I.getActor(actor) != null)
                                                        UIManager.I.addDamageNumber("CAN'T FIT", ZoneManager.I.getActor(actor).position);
                                                    c.addItem(removedItem);
                                                    SoundManager.I.playSound("sfx_step_rand");
                                                }
                                            }
                                        }

                                        // Whatever branch ran, the item action is charged unless
                                        // this slot matches the recorded origin. The slot then
                                        // becomes the new origin for the next swap or put-back.
                                        if (!comparePreviousItemLocation(containerIsActorInventory, c, slot))
                                        {
                                            combat_itemManip(c);
                                        }

                                        assignPreviousItemLocation(containerIsActorInventory, c, slot);
                                        return true;
                                    }

                                // Reached with an occupied slot when nothing was dropped, for
                                // instance when the hold time is still too short. A split-key
                                // release picks up from the slot with -2 as the quantity argument,
                                // where the other pick-ups pass -1. If the item on the cursor is a
                                // container, its window is closed.
                                if (ControlsManager.I.commandReleased[rightMouse])
                                    if (canUseActorInventory)
                                    {
                                        assignPreviousItemLocation(containerIsActorInventory, c, slot);

                                        if (containerIsActorInventory)
                                            heldItems.addItem(manipActor.unequipItem(slot, -2, true, false, true));
                                        else
                                            heldItems.addItem(c.removeItem(slot, -2));

                                        SoundManager.I.playSound("sfx_step");
                                        if (heldItems.getItem(true).hasSpecialProperty(ItemType.specialProperty.container))
                                            closeContainerUI(heldItems.getItem(true).container);
                                        return true;
                                    }
                            }
                        }

                        // Boats outside combat never trigger the unarmed hand action below.
                        if (actor != "" && Data.actorTypes_array[manipActor.actorTypeIDnum].iAmABoat && currentMode != gameMode.combat)
                            boatAttempt = false;

                        // A quick click means release within maxTimeToCountSingleClickAsUse of the
                        // press. On an item it first tries to use it, unless toCargoMode is set.
                        // If the item is not used, the current actor can act, hands are empty and
                        // the inventory is usable, the item is picked up instead.
                        if (ControlsManager.I.commandReleased[inputKeyOverride] && ControlsManager.I.commandLastPressed[inputKeyOverride] < maxTimeToCountSingleClickAsUse)
                        {
                            if (c.items.Length > slot && c.items[slot] != null)
                            {
                                if (toCargoMode || !tryUsingItem(c.items[slot], actor, slot, true, containerIsActorInventory, boatAttempt, isContainerUI))
                                    if (canActor(ZoneManager.I.getCurrentActor().ID))
                                        if (heldItems.numOfItem() == 0 & canUseActorInventory)
                                        {
                                            Item pickedUpItem = null;

                                            if (containerIsActorInventory)
                                                pickedUpItem = manipActor.unequipItem(slot, -1, true, false, true);
                                            else
                                                pickedUpItem = c.removeItem(slot, -1);

                                            // Outside build mode, autoEquipOnPickup items skip the
                                            // cursor and go straight into the player's equipment,
                                            // so no origin is recorded for them.
                                            if (currentMode != gameMode.build && pickedUpItem.hasSpecialProperty(ItemType.specialProperty.autoEquipOnPickup))
                                                ZoneManager.I.getPlayer().equipItem(pickedUpItem);
                                            else
                                            {
                                                heldItems.addItem(pickedUpItem);
                                                assignPreviousItemLocation(containerIsActorInventory, c, slot);
                                                if (toCargoMode)
                                                    trySendingHeldItemToStashCargo(pickedUpItem);
                                                SoundManager.I.playSound("sfx_step_rand");
                                            }
                                        }
                            }
                            else if (boatAttempt && containerIsActorInventory)
                                if (canActor(actor, true, false, false, true))
                                    if (heldItems.numOfItem() == 0 && c.items[slot] == null)
                                        if (slot == 0 || slot == 1)
                                        {
                                            prepareToCastAction(actor, Data.actorTypes_array[manipActor.actorTypeIDnum].unarmedAction, null, slot, true, true);
                                            assignFavoredHand(actor, slot, false, true);
                                        }
                        }
                    }
                    // Drag pick-up while the key is held. Hand slots 0 and 1 of an actor inventory
                    // outside a container window pass only if the mouse moved past
                    // treatAsDragItemLengthSquared_container, or if the hold outlasts both
                    // treatAsDragItemTime_ZX and treatAsDragItemTime. All other slots need the
                    // move or a hold past treatAsDragItemTime. Squared lengths are compared, so a
                    // threshold of 4 means a move longer than 2.
                    if (canUseActorInventory)
                    {
                        if (ControlsManager.I.commandHeld[inputKeyOverride] > 0f)
                            if (isContainerUI || containerIsActorInventory == false || ControlsManager.I.commandHeld[inputKeyOverride] > treatAsDragItemTime_ZX || slot > 1 || ControlsManager.I.mouseChange.LengthSquared() > treatAsDragItemLengthSquared_container)
                                if (ControlsManager.I.mouseChange.LengthSquared() > treatAsDragItemLengthSquared_container || ControlsManager.I.commandHeld[inputKeyOverride] > treatAsDragItemTime)
                                    if (c.items[slot] != null)
                                    {
                                        if (heldItems.numOfItem() <= 0)
                                            if (canActor(checkCharID))
                                            {
                                                assignPreviousItemLocation(containerIsActorInventory, c, slot);

                                                Item pickedUpItem = null;

                                                if (containerIsActorInventory)
                                                    pickedUpItem = manipActor.unequipItem(slot, -1, true, false, true);
                                                else
                                                    pickedUpItem = c.removeItem(slot, -1);

                                                // Auto-equip items follow the same rule as on a
                                                // click. Holding "inventoryView" forwards the
                                                // dragged item to stash or cargo, except when it
                                                // came from those two inventories.
                                                if (currentMode != gameMode.build && pickedUpItem.hasSpecialProperty(ItemType.specialProperty.autoEquipOnPickup))
                                                    ZoneManager.I.getPlayer().equipItem(pickedUpItem);
                                                else
                                                {
                                                    heldItems.addItem(pickedUpItem);
                                                    if (ControlsManager.I.commandHeld["inventoryView"] > 0f)
                                                        if (c != Game1.currentGameState.cargoInventory && c != Game1.currentGameState.stashInventory)
                                                            trySendingHeldItemToStashCargo(pickedUpItem);
                                                }
                                                SoundManager.I.playSound("sfx_step");
                                                if (pickedUpItem.hasSpecialProperty(ItemType.specialProperty.container))
                                                    closeContainerUI(pickedUpItem.container);
                                                return true;
                                            }
                                    }
                    }
                    // Nothing was consumed this frame.
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs tryExamineTile in probe mode. The result is true only when nothing is held, the
        /// tile passes the fog and blackening checks, and it holds a still-buried item that
        /// unburies when looked at.
        /// </summary>
        public bool anythingNewToExamineAtTile(TileCoord tc)
        {
            if (tryExamineTile(tc, "", false))
                return true;
            return false;
        }
        /// <summary>
        /// Handles examining one tile: guards, then uncovering buried items, then the terrain's
        /// journal entry. It returns true only on a release over terrain whose journal ID exists in
        /// Data.journalEntries. The probe mode returns early, before anything reacts or changes.
        /// </summary>
        public bool tryExamineTile(TileCoord tc, string inputKey, bool actuallyExamine = true)
        {

            // Holding an item or an actor cancels examine mode outright.
            if (heldItems.numOfItem() > 0 || heldActor != null)
            {
                examineMode = false;
                return false;
            }


            // Under fog of war, tiles not yet known cannot be examined.
            if (Game1.camera.drawFogOfWar)
                if (!Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][tc.X, tc.Y].known)
                    return false;


            // Outside build mode, while the blackening row is active, only tiles listed in
            // tilesToNotBlacken can be examined.
            if (currentMode != gameMode.build)
                if (Game1.camera.tilesToNotBlacken.Count > 0 && Game1.camera.blackenTilesRowY > 0f && !Game1.camera.tilesToNotBlacken.Contains(tc))
                    return false;

            bool unburyAnyFoundItems = false;

            Tile t = ZoneManager.I.getTile(tc);

            List<Item> itemsToUnbury = t.getAllItemsWithProperty(ItemType.specialProperty.unburyWhenLookedAt);
            foreach (Item i in itemsToUnbury)
                if (i.buried)
                    unburyAnyFoundItems = true;

            if (!actuallyExamine)
                return unburyAnyFoundItems;

            if (actuallyExamine)
                if (ControlsManager.I.commandReleased[inputKey])
                    ZoneManager.I.reactTileWithElement(tc, Element.examine, 0f);

            // While buried items are present, the hover shows a burst effect and the "examine!"
            // cursor. A release unburies each of them, with one sound per item.
            if (unburyAnyFoundItems)
            {
                if (!buttonCursor_itemMode)
                    Camera.addFXtoQueue("pixelBurst_examine", "White", ControlsManager.I.mousePos());
                else
                    Camera.addFXtoQueue("pixelBurst_examine", "White", buttonCursorAt);
                Game1.setCursor("examine!", 3);

                if (ControlsManager.I.commandReleased[inputKey])
                {
                    foreach (Item i in itemsToUnbury)
                        if (i.buried)
                        {
                            i.buried = false;
                            SoundManager.I.playSound("sfx_bating");
                        }
                }
            }

            // Terrain with a journal ID bursts while that ID is absent from
            // Game1.currentGameState.kj. A release opens the entry and returns before examineMode
            // is cleared below.
            string checkDisplayID = Data.terrainTypes_array[ZoneManager.I.getTile(tc).terrainTypeIDnum].journalID;
            if (checkDisplayID != "")
            {
                if (!Game1.currentGameState.kj.Contains(checkDisplayID))
                {
                    if (!buttonCursor_itemMode)
                        Camera.addFXtoQueue("pixelBurst_examine", "White", ControlsManager.I.mousePos());
                    else
                        Camera.addFXtoQueue("pixelBurst_examine", "White", buttonCursorAt);
                }
                if (ControlsManager.I.commandReleased[inputKey])
                    return tryToLearnOrShowJournalEntry(checkDisplayID);
            }

            // A release with no terrain journal entry ends examine mode.
            if (ControlsManager.I.commandReleased[inputKey])
                examineMode = false;

            return false;
        }
        /// <summary>
        /// Examines an item, or the tile it lies on when XY is given. On release it learns and
        /// shows every matching journal entry: the item type's journalID and "item_" plus the item
        /// ID. It returns true if at least one exists, which per the existing comments cancels
        /// further examining. Hovering only highlights the item and adds effects.
        /// </summary>
        public bool tryExamine(Item item, string inputKey, TileCoord XY = null)
        {

            // Holding anything turns examine mode off, so the rest does nothing and the method
            // returns false.
            if (heldItems.numOfItem() > 0 || heldActor != null)
                examineMode = false;

            // A visible actor standing on the given tile blocks item examination there.
            if (XY != null)
                foreach (Actor a in ZoneManager.I.getActorsAt(XY))
                    if (!a.isInvisible())
                        return false;

            if (examineMode)
            {
                if (item != null)
                {
                    Game1.setCursor("examine", 3);

                    if (ControlsManager.I.commandReleased[inputKey])
                    {
                        examineMode = false;

                        bool returnValue = false;

                        // Both journal lookups run on their own, so one click can learn two
                        // entries. The item dialog node starts a conversation but does not change
                        // the return value.
                        if (Data.journalEntries.ContainsKey(Data.itemTypes[item.ID].journalID))
                        {
                            tryToLearnOrShowJournalEntry(Data.itemTypes[item.ID].journalID);
                            returnValue = true;
                        }

                        if (Data.journalEntries.ContainsKey("item_" + item.ID))
                        {
                            tryToLearnOrShowJournalEntry("item_" + item.ID);
                            returnValue = true;
                        }

                        if (Data.dialogNodes.ContainsKey("itemDialog_" + item.ID))
                            talkToNoOne("itemDialog_" + item.ID);


                        // With a tile given, the whole tile reacts to examine; otherwise only the
                        // item reacts.
                        if (XY != null)
                            ZoneManager.I.reactTileWithElement(XY, Element.examine, 0f);
                        else
                            item.react(Element.examine);

                        highlightAnItem(null);
                        return returnValue; // return true to cancel further examining.
                    }

                    // The highlight is cleared, then set again only when the item has a journal
                    // entry or is buried and unburies when looked at.
                    bool checkIfBuried = item.buried && item.hasSpecialProperty(ItemType.specialProperty.unburyWhenLookedAt);
                    highlightAnItem(null);

                    bool relevantItemID = Data.journalEntries.ContainsKey("item_" + item.ID);
                    bool relevantItemTypeID = Data.journalEntries.ContainsKey(Data.itemTypes[item.ID].journalID);

                    if (relevantItemID || relevantItemTypeID || checkIfBuried)
                    {
                        highlightAnItem(item);

                        // Effects play only for something new: a journal entry not yet in kj, or a
                        // buried item. The burst sits at the button cursor offset by (16, 16) in
                        // button-cursor mode, at the button cursor in item mode, and otherwise at
                        // the mouse.
                        if (((relevantItemID && !Game1.currentGameState.kj.Contains("item_" + item.ID)) ||
                            (relevantItemTypeID && !Game1.currentGameState.kj.Contains(Data.itemTypes[item.ID].journalID)))
                            || checkIfBuried)
                        {
                            if (buttonCursorMode)
                                Camera.addFXtoQueue("pixelBurst_examine", "White", buttonCursorAt + new Vector2(16f, 16f));
                            else if (buttonCursor_itemMode)
                                Camera.addFXtoQueue("pixelBurst_examine", "White", buttonCursorAt);
                            else
                                Camera.addFXtoQueue("pixelBurst_examine", "White", ControlsManager.I.mousePos());
                            Camera.addFXtoQueue("sfx_quickHumVeryQuiet", true, 0f);
                            Game1.setCursor("examine!", 3);
                        }
                    }

                }
            }
            return false; // return true to cancel further examining.

        }
        /// <summary>
        /// Examines a visible actor that is not incapacitated, or whose type allows examining while
        /// incapacitated. Unlike the item and tile paths, this one acts on press rather than
        /// release. It returns true only when a journal ID was chosen; otherwise the hover
        /// highlight logic runs and it returns false.
        /// </summary>
        public bool tryExamine(Actor mouseA, string inputKey)
        {
            if (mouseA != null)
                if (!mouseA.isInvisible())
                    if (Data.actorTypes_array[mouseA.actorTypeIDnum].canExamineWhileIncapped || !mouseA.incapacitated)
                    {

                        if (ControlsManager.I.commandPressed[inputKey])
                        {
                            examineMode = false;

                            string checkJournalID = "";

                            // The type entry wins unless it was already known. With the type entry
                            // already learned and the class entry newly learned, the class entry
                            // is shown. With the type entry newly learned, the type entry is shown
                            // even if the class entry is also new. If the type has no entry, the
                            // class entry is learned and shown.
                            if (Data.journalEntries.ContainsKey(Data.actorTypes_array[mouseA.actorTypeIDnum].journalID))
                            {
                                bool skipTopMul = false;
                                checkJournalID = Data.actorTypes_array[mouseA.actorTypeIDnum].journalID;
                                if (Game1.currentGameState.tryLearnNewJournalEntry(Data.actorTypes_array[mouseA.actorTypeIDnum].journalID))
                                    skipTopMul = true;
                                if (Game1.currentGameState.tryLearnNewJournalEntry(Data.actorClasses[mouseA.actorClass].journalID))
                                    if (!skipTopMul)
                                        checkJournalID = Data.actorClasses[mouseA.actorClass].journalID;
                            }
                            else if (Data.journalEntries.ContainsKey(Data.actorClasses[mouseA.actorClass].journalID))
                            {
                                checkJournalID = Data.actorClasses[mouseA.actorClass].journalID;
                                Game1.currentGameState.tryLearnNewJournalEntry(Data.actorClasses[mouseA.actorClass].journalID);
                            }

                            if (checkJournalID != "")
                            {
                                // this needs to return true always getting here, otherwise clicking on a monster to view journal and also cancel other inputs later in the loop.
                                int journalToShow = Game1.currentGameState.kj.IndexOf(checkJournalID);
                                if (journalToShow != -1)
                                {
                                    Game1.currentGameState.adjustForHalfPagesPrior(ref journalToShow);
                                    refreshJournal(true, journalToShow, true);
                                    if (ControlsManager.I.lastInteractionWasPad)
                                        buttonCursor_disableUntilNextUseRelease = true;
                                }
                                // The tile reacts to examine even when the chosen entry is not
                                // found in kj and no journal page opens.
                                ZoneManager.I.reactTileWithElement(mouseA.positionTC, Element.examine, 0f);
                                return true;
                            }
                        }

                        // Highlighting needs a type journal entry. The effects and the "examine!"
                        // cursor show while that entry is unknown, or while a known class has a
                        // non-empty entry still absent from kj.
                        highlightAnActor("");

                        if (Data.journalEntries.ContainsKey(Data.actorTypes_array[mouseA.actorTypeIDnum].journalID))
                        {
                            highlightAnActor(mouseA.ID);

                            if (!Game1.currentGameState.kj.Contains(Data.actorTypes_array[mouseA.actorTypeIDnum].journalID) ||
                                (Data.actorClasses.ContainsKey(mouseA.actorClass) && Data.actorClasses[mouseA.actorClass].journalID != "" &&
                                !Game1.currentGameState.kj.Contains(Data.actorClasses[mouseA.actorClass].journalID)))
                            {
                                if (!buttonCursor_itemMode)
                                    Camera.addFXtoQueue("pixelBurst_examine", "White", ControlsManager.I.mousePos());
                                else
                                    Camera.addFXtoQueue("pixelBurst_examine", "White", buttonCursorAt);
                                Game1.setCursor("examine!", 2);
                            }
                        }
                    }
            return false;
        }
        /// <summary>
        /// Learns the entry, finds its position in kj, adjusts it for half pages, flips to it and
        /// refreshes the journal. It returns true for any ID present in Data.journalEntries, even
        /// if no page could be found.
        /// </summary>
        public bool tryToLearnOrShowJournalEntry(string journalID)
        {
            if (Data.journalEntries.ContainsKey(journalID))
            {
                Game1.currentGameState.tryLearnNewJournalEntry(journalID);
                int journalToShow = Game1.currentGameState.kj.IndexOf(journalID);
                if (journalToShow != -1)
                {
                    Game1.currentGameState.adjustForHalfPagesPrior(ref journalToShow);
                    Camera.addFXtoQueue("sfx_pageFlip", true, 0f);
                    refreshJournal(true, journalToShow, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts held items back at previousItemLocation. A location with X above -1 takes all held
        /// items back only if they all fit there. Otherwise, a Y above -999 with X of -1 re-equips
        /// the first held item into that slot of the actor's inventory, but only if the slot is
        /// still empty. escPressAlreadyHandled is set whenever a return is attempted.
        /// </summary>
        private void returnHeldItem(Actor actor)
        {
            if (previousItemLocation.X > -1)
            {
                if (ZoneManager.I.canItemsFit(heldItems.getAllItems(), previousItemLocation, true))
                {
                    escPressAlreadyHandled = true;
                    ZoneManager.I.addItems(heldItems.getAllItems(true), previousItemLocation, true);
                }
            }
            else if (previousItemLocation.Y > -999)
            {
                escPressAlreadyHandled = true;
                if (previousItemLocation.X == -1)
                    if (actor != null)
                        if (actor.inventory.items[previousItemLocation.Y] == null)
                            actor.equipItem(heldItems.removeItem(-1, -1), previousItemLocation.Y);
            }
        }

        /// <summary>
        /// Moves an item from a tile into the cargo or stash inventory. It refuses while the stash
        /// button is disabled or during combat. Cargo items go to the cargo inventory with no fit
        /// check; others need room in the stash. The item is added only if it was actually removed
        /// from the tile, and it returns true only then.
        /// </summary>
        private bool trySendingGroundItemToStashCargo(TileCoord tc, Item item)
        {
            bool done = false;

            if (((Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabled)
                return false;

            if (ZoneManager.I.combatMode)
                return false;

            if (item.hasSpecialProperty(ItemType.specialProperty.cargo))
            {
                if (ZoneManager.I.removeItem(item, tc) != null)
                {
                    addDamageNumberAtTC("Sent to Stash!", tc);
                    Game1.currentGameState.cargoInventory.addItem(item);
                    done = true;
                }
            }
            else
            {
                if (Game1.currentGameState.stashInventory.canItemFit(item, true))
                {
                    if (ZoneManager.I.removeItem(item, tc) != null)
                    {
                        addDamageNumberAtTC("Sent to Stash!", tc);
                        Game1.currentGameState.stashInventory.addItem(item);
                        done = true;
                    }
                }
            }

            // On success an item action is charged, invViewButtonUsedToMoveItem is set, and
            // effects and a sound with a random third argument between 0 and 0.5 play at the tile.
            if (done)
            {
                combat_itemManip();
                invViewButtonUsedToMoveItem = true;
                Camera.addFXtoQueue("popSilent", tc, "White");
                Camera.addFXtoQueue("item_impact_small", tc, "White");
                SoundManager.I.playSound("sfx_cloth1", 1f, (float)Game1.random.NextDouble() * 0.5f);
            }
            return done;
        }
        /// <summary>
        /// Like the ground version, but the item is taken out of heldItems by its ID and full
        /// quantity, and messages appear at the cursor. The "STASH IS FULL!" message and error
        /// sound appear only when a non-cargo item does not fit; the early refusals stay silent.
        /// </summary>
        private bool trySendingHeldItemToStashCargo(Item item)
        {
            bool done = false;

            if (((Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabled)
                return false;

            if (ZoneManager.I.combatMode)
                return false;

            if (item.hasSpecialProperty(ItemType.specialProperty.cargo))
            {
                heldItems.removeItem(item.ID, item.quantity);
                addDamageNumberAtCursor("Sent to Cargo!", false, false, 1);
                Game1.currentGameState.cargoInventory.addItem(item);
                done = true;
            }
            else
            {
                if (Game1.currentGameState.stashInventory.canItemFit(item, true))
                {
                    heldItems.removeItem(item.ID, item.quantity);
                    addDamageNumberAtCursor("Sent to Stash!", false, false, 1);
                    Game1.currentGameState.stashInventory.addItem(item);
                    done = true;
                }
            }

            if (done)
            {
                combat_itemManip();
                invViewButtonUsedToMoveItem = true;
                Camera.addFXtoQueue("popSilent", "White", ControlsManager.I.mousePos() - Game1.tileVector2);
                Camera.addFXtoQueue("item_impact_small", "White", ControlsManager.I.mousePos() - Game1.tileVector2);
                SoundManager.I.playSound("sfx_cloth1", 1f, (float)Game1.random.NextDouble() * 0.5f);
            }
            else
            {
                UIManager.I.addDamageNumber(ControlsManager.I.mousePos(), "STASH IS FULL!", true);
                SoundManager.I.playSound("sfx_error", 0.35f);
            }
            return done;
        }

        /// <summary>
        /// Tries to send each held item to stash or cargo. After a success the same index is
        /// checked again, so whatever now occupies it is also tried; a failure leaves the item held
        /// and moves on. The loop stops before the last index.
        /// </summary>
        private void putAwayHeldItems()
        {
            for (int i = 0; i < heldItems.items.Length - 1; i++)
                if (heldItems.items[i] != null)
                    if (trySendingHeldItemToStashCargo(heldItems.items[i]))
                        i--;
        }
    }
}
