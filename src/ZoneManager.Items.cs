/*
 * Places items on tiles, removes whole or partial stacks, pushes or pulls items along a direction,
 * and casts an item's action. addItem writes to the special zone named by settingUpSpecialZone
 * when that string is non-empty, and otherwise to the current zone z; every removal and push works
 * on z. pushItems asks getItemPushInfo how far each item on a tile can travel, then passes the
 * result to itemPush. itemPush re-adds the item at the landing tile through addItem with forceFit,
 * sets its movement, and then takes it off the origin through removeItem. Adding and removing both
 * re-check pressure-reacting items against a total tile weight of 10, and items linked through
 * specialInfoTC chains are checked first and then pushed recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Tactics.UI;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Returns true when the item was placed on the tile or merged into a stack already there.
        /// Placement happens if canItemFit agrees or forceFit is set. When the item merges, the
        /// existing stack object grows and the passed item object is not put on the tile. The
        /// follow-up work (tile pointer, timer, pressure plate, updateItems) runs only for the
        /// current zone, never while a special zone is being set up.
        /// </summary>
        public bool addItem(Item item, TileCoord tc, bool forceFit = false)
        {
            bool wasAdded = false;
            Zone z = this.z;
            bool isSpecialZone = false;
            // A non-empty settingUpSpecialZone sends the item to that special zone's tiles instead
            // of z, and isSpecialZone later skips all current-zone side effects.
            if (settingUpSpecialZone != "")
            {
                z = getSpecialZone(settingUpSpecialZone).zone;
                isSpecialZone = true;
            }

            if (canItemFit(item, tc) || forceFit)
            {
                // The replaceWith_toMake swap happens only outside build mode and only when the
                // zone is not being entered through the console.
                if (item.hasSpecialProperty(ItemType.specialProperty.replaceWith_toMake_list))
                    if (InputManager.I.currentMode != InputManager.gameMode.build)
                        if (!enteringZoneViaConsole)
                            item.replaceWith_toMake();

                // Merging needs both the type-level stackable flag and the instance's canStack().
                if (Data.itemTypes_array[item.IDnum].stackable && item.canStack())
                {
                    foreach (Item i in z.tiles[tc.X, tc.Y].items)
                    {
                        // Only the first unburied item with the same ID absorbs the quantity, and
                        // buried items never merge. Example: adding 3 of an ID onto a tile with an
                        // unburied stack of 5 leaves one item of quantity 8.
                        if (i.ID == item.ID && !i.buried)
                        {
                            i.quantity += item.quantity;
                            wasAdded = true;
                            break;
                        }
                    }
                }
                if (!wasAdded)
                {
                    // Items marked alwaysBelowOtherItems go under the rest of the tile's items
                    // instead of being appended.
                    if (item.hasSpecialProperty(ItemType.specialProperty.alwaysBelowOtherItems))
                        z.tiles[tc.X, tc.Y].insertItemBelowOtherItems(item);
                    else
                        z.tiles[tc.X, tc.Y].addItem(item);
                    wasAdded = true;
                }
            }

            // Uses the passed item even after a merge, so timers and updates follow that object
            // rather than the stack it joined.
            if (wasAdded && !isSpecialZone)
            {
                if (item.hasSpecialProperty(ItemType.specialProperty.autoAssignSpecialTC))
                    item.specialInfoTC = tc;

                // An item that already owns an ActTimer keeps it: the timer is re-pointed at the
                // new tile, unpaused and detached from any actor. Only a timer-type item with no
                // timer gets a fresh ActTimer with an unused ID.
                if (z.getActTimerOfItem(item) != null) //there is an existing timer for this item
                {
                    z.getActTimerOfItem(item).itemTC = tc;
                    z.getActTimerOfItem(item).itemTimed = item;
                    z.getActTimerOfItem(item).paused = false;
                    z.getActTimerOfItem(item).actorID = "";
                }
                else if (Data.itemTypes_array[item.IDnum].special.Contains(ItemType.specialProperty.timer))
                    z.actTimers.Add(new ActTimer(item, z.getUnusedActTimerIDNum(), tc.X, tc.Y, "", 0));

                // The plate goes down only when no actor stands on the tile and the summed item
                // weight reaches 10. Example: weights 4 and 7 give 11, so pressurePlateDown fires.
                if (z.tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.reactsToPressure)) //reactsToPressure items should always include a pressurePlateDown / pressurePlateUp reaction
                    if (!isTileOccupied(tc) && z.tiles[tc.X, tc.Y].getTotalItemWeight() >= 10)
                        reactTileWithElement(tc, Element.pressurePlateDown, 0, true);

                // Items that apply AV effects to their tile are queued in updateItems so they keep
                // being processed after placement.
                if (item.hasSpecialProperty(ItemType.specialProperty.applyAVEffectsToTile))
                    I.updateItems.Add(item);
            }
            return wasAdded;
        }

        /// <summary>
        /// Each item goes through addItem separately and the bool results are discarded, so an item
        /// that does not fit is dropped without any signal to the caller.
        /// </summary>
        public void addItems(List<Item> itemList, TileCoord tc, bool forceFit = false)
        {
            foreach (Item i in itemList)
                addItem(i, tc, forceFit);
        }

        /// <summary>
        /// With quantity -1, or any quantity not smaller than the stack, the whole item object
        /// leaves the tile and is returned. A smaller quantity splits the stack: the tile item
        /// shrinks and a new Item carrying the taken amount is returned. Example: a stack of 10
        /// with quantity 3 leaves 7 on the tile and returns a new item of 3, while quantity 10
        /// removes the item itself. This always acts on z.
        /// </summary>
        public Item removeItem(Item item, TileCoord tc, int quantity = -1, bool removeTimer = true)
        {
            Item removedItem = null;
            if (quantity != -1 && item.quantity > quantity)
            {
                item.quantity -= quantity;
                removedItem = new Item(item.ID, quantity, item.rot, item.specialInfoTC);
            }
            else
            {
                z.tiles[tc.X, tc.Y].removeItem(item, removeTimer);
                removedItem = item;
            }

            // Mirrors addItem: once the tile is unoccupied and its weight falls below 10, the
            // pressure-reacting items receive pressurePlateUp.
            if (z.tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.reactsToPressure)) //reactsToPressure items should always include a pressurePlateDown / pressurePlateUp reaction
                if (!isTileOccupied(tc) && z.tiles[tc.X, tc.Y].getTotalItemWeight() < 10)
                    reactTileWithElement(tc, Element.pressurePlateUp, 0, true);

            return removedItem;
        }

        /// <summary>
        /// Removes every whole item that passes all filters: buriedOnly keeps only buried items,
        /// excludeSpecial skips items having that property, and special requires it. A value of
        /// none switches the matching filter off, so calling with only tc clears the tile. The
        /// removed items are returned in tile order.
        /// </summary>
        public List<Item> removeItems(TileCoord tc, ItemType.specialProperty special = ItemType.specialProperty.none, ItemType.specialProperty excludeSpecial = ItemType.specialProperty.none, bool removeFromUpdateItemsAlso = false, bool buriedOnly = false)
        {
            List<Item> removedItems = new List<Item>();
            for (int i = 0; i < z.tiles[tc.X, tc.Y].items.Count; i++)
            {
                if (!buriedOnly || z.tiles[tc.X, tc.Y].items[i].buried)
                {
                    if (excludeSpecial == ItemType.specialProperty.none || !z.tiles[tc.X, tc.Y].items[i].hasSpecialProperty(excludeSpecial))
                    {
                        if (special == ItemType.specialProperty.none || z.tiles[tc.X, tc.Y].items[i].hasSpecialProperty(special))
                        {
                            // Taking the item out of updateItems is optional here, and must happen
                            // before removeItem while the index still points at it.
                            if (removeFromUpdateItemsAlso)
                                updateItems.Remove(z.tiles[tc.X, tc.Y].items[i]);
                            // The default quantity of -1 removes the whole item from the tile's
                            // list.
                            removedItems.Add(removeItem(z.tiles[tc.X, tc.Y].items[i], tc));
                            // The list has shrunk, so the index steps back and the item that moved
                            // into slot i is still examined.
                            i--;
                        }
                    }
                }
            }
            return removedItems;
        }

        /// <summary>
        /// Removes items matching removeID, or with a type value of at least minValue when minValue
        /// is positive (0 or -1 disables the value test). quantity -1 takes all matches, and
        /// otherwise it counts units across stacks. An empty ID together with minValue -1 first
        /// delegates to the property overload to clear the tile.
        /// </summary>
        public List<Item> removeItems(TileCoord tc, string removeID, int quantity = -1, float minValue = -1, bool buriedOnly = false)
        {
            List<Item> removedItems = new List<Item>();
            if (removeID == "" && minValue == -1)
                removedItems.AddRange(removeItems(tc, ItemType.specialProperty.none, ItemType.specialProperty.none, false, buriedOnly)); //easier to use the function above to remove whole all items on the tile

            // removeall keeps quantityToRemove at -1, which removeItem treats as taking the whole
            // item.
            bool removeall = (quantity == -1);
            int quantityToRemove = quantity;
            for (int i = 0; i < z.tiles[tc.X, tc.Y].items.Count; i++)
            {
                // Matches on the exact ID, or on the type's value threshold when that is enabled.
                if (z.tiles[tc.X, tc.Y].items[i].ID == removeID || (minValue > 0 && Data.itemTypes[z.tiles[tc.X, tc.Y].items[i].ID].value >= minValue))
                {
                    // The count from before the removal tells a whole-item removal apart from a
                    // split, which leaves the count unchanged.
                    int oldItemCountOnTile = z.tiles[tc.X, tc.Y].items.Count;
                    if (!buriedOnly || z.tiles[tc.X, tc.Y].items[i].buried)
                    {
                        Item removedItem = removeItem(z.tiles[tc.X, tc.Y].items[i], tc, quantityToRemove);
                        // Subtracts what was actually taken. Example: quantity 5 with stacks of 3
                        // and 4 removes the whole 3 (leaving 2 to take), then splits 2 off the 4,
                        // reaches 0 and stops.
                        if (!removeall)
                            quantityToRemove -= removedItem.quantity;
                        removedItems.Add(removedItem);
                        // Steps back only when the item really left the list, because after a
                        // split the shrunken stack stays in slot i.
                        if (oldItemCountOnTile > z.tiles[tc.X, tc.Y].items.Count)
                            i--; //because the item actually got removed, reset i so as not to skip any other items later on the tile's items list
                        if (!removeall && quantityToRemove <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            return removedItems;
        }

        /// <summary>
        /// Looks only at the first inventory slot holding itemID. If that slot has at least num
        /// units, unequipItem(i, num) runs and true is returned; if it has fewer, false is returned
        /// without checking later slots. With the default num of -1, any quantity passes.
        /// </summary>
        public bool removeItemFromInventory(string actorID, string itemID, int num = -1)
        {
            Actor a = I.getActor(actorID);
            for (int i = 0; i < a.inventory.items.Length; i++)
            {
                if (a.inventory.items[i] != null)
                {
                    if (a.inventory.items[i].ID == itemID)
                    {
                        if (a.inventory.items[i].quantity >= num)
                        {
                            a.unequipItem(i, num);
                            return true;
                        }
                        else
                            return false;
                    }
                }
            }
            return false; //didn't have focus item
        }

        /// <summary>
        /// Either cleanup step can be switched off independently; the timer is looked up by item in
        /// z.actTimers.
        /// </summary>
        public void removeItemTimersAndFromUpdateItems(Item item, bool removeTimer = true, bool removeUpdating = true)
        {
            if (removeUpdating)
                updateItems.Remove(item);

            if (removeTimer)
                z.actTimers.Remove(z.getActTimerOfItem(item));
        }

        /// <summary>
        /// Pushes the items on pushItemsAt away from pushOrigin, or pulls them when pushStrength is
        /// negative, and returns true if any item moved. Each item is checked by getItemPushInfo
        /// and moved by itemPush. Items linked through specialInfoTC chains are pre-checked to cap
        /// the strength and then pushed by recursive calls. After the loop, followers on the tile
        /// are moved and actors are tweened when flagged. If nothing moved, the tile gets
        /// itemPushed reactions instead.
        /// </summary>
        public bool pushItems(TileCoord pushOrigin, TileCoord pushItemsAt, int pushStrength = 1, float rotBias = -360, bool pushableOnly = true, bool ignoreAllRestrictions = false, bool pushingToSpecialInfoTC = false, bool canDealDamage = false, bool pushSpecialItemsOnly = false, bool canPushAttachedItems = true, bool attachedItemsOnly = false, string pushTypeTag = "", bool checkIfShouldFall = true)
        {
            // Stops when checkForZoneBounds reports true for the target tile.
            if (checkForZoneBounds(ref pushItemsAt))
                return false;

            bool itemPushed = false;
            bool tilePushed = false;
            TileCoord pushedItemOrigin = pushItemsAt;
            TileCoord pushedItemDestination = pushItemsAt;
            int tilesDistanceReduced = 0;
            bool ignoreItemPushExtendersFirstRun = false;
            bool pushAllItemsOnTile = false;
            bool moveAllActorsOnTile = false;

            Tile pushTile = z.tiles[pushItemsAt.X, pushItemsAt.Y];
            // A tile holding any cantGrabItemsFromThisTile item cannot have anything pushed off
            // it.
            if (pushTile.hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile))
                return false;

            // Maps each linked tile in a specialInfoTC chain to the first attached item found
            // there. These items are moved by the recursive pushItems calls below, not by this
            // loop's itemPush.
            Dictionary<TileCoord, Item> dontPushTheseItems = new Dictionary<TileCoord, Item>(); //key = specialInfoTC, value = want to smack this with pushableItem
            // Chain tiles are also passed to getItemPushInfo as tiles an item can always fit into,
            // because the chain members will vacate them.
            List<TileCoord> pushedSpecialInfoTCs = new List<TileCoord>();

            // Recomputed at the top of every iteration, because getItemPushInfo overwrites
            // actualPushDir by ref with the offset actually travelled.
            TileCoord actualPushDir = getDirectionToTC(pushOrigin, pushItemsAt, true, rotBias);

            for (int i = 0; i < pushTile.items.Count; i++) //this for loop is for iterating through items that will attempt to be pushed from this tile
            {
                actualPushDir = getDirectionToTC(pushOrigin, pushItemsAt, true, rotBias);
                Item pushableItem = pushTile.items[i];

                if (pushableItem.buried)
                    continue;

                // Items with cannotBePulled are skipped only for pulls; they can still be pushed.
                if (pushStrength < 0) //because negative push strength means a pull
                    if (pushableItem.hasSpecialProperty(ItemType.specialProperty.cannotBePulled))
                        continue;

                // In attachedItemsOnly mode only items attached to a pushable or to a special TC
                // are considered.
                if (attachedItemsOnly)
                    if (!pushableItem.hasSpecialProperty(ItemType.specialProperty.attachedToPushable)
                        && !pushableItem.hasSpecialProperty(ItemType.specialProperty.attachedToAttachableItemsAtSpecialTC))
                        continue;

                // A sliding item overrides pushStrength with 20, 10 for special-TC-attached items,
                // or 4 for slideWhenPushedMax4. The new value stays in effect for the later items
                // in this loop and for the recursive pushes.
                if (canPushAttachedItems)
                    if (pushableItem.hasSpecialProperty(ItemType.specialProperty.slideWhenPushed))
                    {
                        //it becomes really strong
                        pushStrength = 20;
                        if (pushableItem.hasSpecialProperty(ItemType.specialProperty.attachedToAttachableItemsAtSpecialTC))
                            pushStrength = 10; //except for sliding tables
                        if (pushableItem.hasSpecialProperty(ItemType.specialProperty.slideWhenPushedMax4))
                            pushStrength = 4; //except for minecart
                    }
                bool attachedToSpecialInfoTC = pushableItem.hasSpecialProperty(ItemType.specialProperty.attachedToAttachableItemsAtSpecialTC);
                // Push extender tiles do not lengthen pushes of special-TC-attached items, pushes
                // toward specialInfoTC, or pushes made without fall checks.
                bool ignorePushExtenders = (attachedToSpecialInfoTC || pushingToSpecialInfoTC || !checkIfShouldFall);
                // Records actors standing on chain tiles so they can be moved to -Vector2.One
                // during the checks (and not block them) and put back afterwards.
                Dictionary<string, Vector2> actorPositions = new Dictionary<string, Vector2>();
                if (canPushAttachedItems)
                {
                    // The chain walk runs only when the item links to a tile other than the one
                    // being pushed.
                    if (attachedToSpecialInfoTC)
                        if (pushableItem.specialInfoTC != pushItemsAt && pushableItem.specialInfoTC != null) 
                        {

                            List<Item> specialItemsOnTile = getTile(pushableItem.specialInfoTC).getAllItemsWithProperty(ItemType.specialProperty.attachedToAttachableItemsAtSpecialTC);
                            if (specialItemsOnTile.Count > 0)
                                if (!dontPushTheseItems.ContainsKey(pushableItem.specialInfoTC))
                                    dontPushTheseItems.Add(pushableItem.specialInfoTC, specialItemsOnTile[0]);

                            List<Item> queueItems = new List<Item>();
                            queueItems.Add(pushableItem);
                            
                            // The loop bound is re-read every pass, so newly appended tiles are
                            // followed until a tile links to nothing new. The ContainsKey test
                            // stops a circular chain from growing forever.
                            pushedSpecialInfoTCs.AddRange(dontPushTheseItems.Keys);
                            for (int j = 0; j < pushedSpecialInfoTCs.Count; j++)
                            {
                                if (dontPushTheseItems[pushedSpecialInfoTCs[j]].specialInfoTC != null)
                                {
                                    List<Item> specialItemsOnNextTile = getTile(dontPushTheseItems[pushedSpecialInfoTCs[j]].specialInfoTC).getAllItemsWithProperty(ItemType.specialProperty.attachedToAttachableItemsAtSpecialTC);
                                    if (specialItemsOnNextTile.Count > 0)
                                        if (!dontPushTheseItems.ContainsKey(dontPushTheseItems[pushedSpecialInfoTCs[j]].specialInfoTC)) //sometimes it breaks if i dont check for this
                                        {
                                            dontPushTheseItems.Add(dontPushTheseItems[pushedSpecialInfoTCs[j]].specialInfoTC, specialItemsOnNextTile[0]);
                                            pushedSpecialInfoTCs.Add(dontPushTheseItems[pushedSpecialInfoTCs[j]].specialInfoTC);
                                        }
                                }
                            }

                            // The queue holds the pushed item plus every chain item, with
                            // duplicates removed.
                            queueItems.AddRange(dontPushTheseItems.Values);
                            queueItems = Data.removeDuplicatesFromList(queueItems); 

                            foreach (TileCoord ptc in pushedSpecialInfoTCs)
                            {
                                foreach (string unblockedActorIDs in getActorIDsAt(ptc, "", "", true, false))
                                {
                                    if (!actorPositions.ContainsKey(unblockedActorIDs))
                                        actorPositions.Add(unblockedActorIDs, getActor(unblockedActorIDs).position);
                                }
                            }
                            //this effectively removes all actors from the pushableItem's sI TC, if any exist
                            foreach (string key in actorPositions.Keys)
                                getActor(key).position = -Vector2.One;
                            
                            //push these items first, because we don't want them accidentally tripping the floor when pushed out of the wall
                            while (queueItems.Count > 0)
                            {
                                // Each queued item is only checked here, not moved, and it is
                                // checked from its specialInfoTC rather than from its tile. The
                                // strength shrinks to the shortest distance reported back while
                                // keeping its sign. Example: strength 4 and a link that reports 2
                                // tiles gives 2, and a pull of -4 gives -2.
                                int itemOrigDist = 0;
                                TileCoord itemPushDist = new TileCoord(actualPushDir);
                                TileCoord itemPushDest = TileCoord.Zero;
                                TileCoord itemPushDir = TileCoord.Zero;
                                // pushSpecialItemsOnly is passed as true, so the full check runs
                                // only for specialPushable items.
                                getItemPushInfo(queueItems[0], queueItems[0].specialInfoTC, pushStrength, ref itemOrigDist, ref itemPushDist, ref itemPushDest, ref itemPushDir, pushableOnly, pushingToSpecialInfoTC, ignoreItemPushExtendersFirstRun, ignoreAllRestrictions, true, ignorePushExtenders, pushedSpecialInfoTCs, pushTypeTag);
                                int distTravelled = itemPushDist.LengthInTiles();
                                pushStrength = Math.Min(Math.Abs(pushStrength), distTravelled) * Math.Sign(pushStrength);
                                queueItems.RemoveAt(0);
                            }
                        }
                }
                //this effectively removes all actors, including pushedActor, from the pushItemsAt TC
                //This has to be done after the sI pushes because otherwise ntm
                foreach (string key in actorPositions.Keys)
                    getActor(key).position = -Vector2.One;

                //now we actually do the check for whether this item can be pushed from this tile
                int origDist = 0;
                // From here actualPushDir is the ref pushDist; on success it holds the offset the
                // item will travel, and origDist holds the maximum allowed, including any extender
                // bonus.
                TileCoord pushDest = TileCoord.Zero;
                TileCoord pushDir = TileCoord.Zero;
                itemPushed = getItemPushInfo(pushableItem, pushItemsAt, pushStrength, ref origDist, ref actualPushDir, ref pushDest, ref pushDir, pushableOnly, pushingToSpecialInfoTC, ignoreItemPushExtendersFirstRun, ignoreAllRestrictions, pushSpecialItemsOnly, ignorePushExtenders, pushedSpecialInfoTCs, pushTypeTag);
               
                
                // The number of tiles the push fell short. Example: strength 3 stopped after 1
                // tile gives 2, which drives push damage.
                tilesDistanceReduced = origDist - actualPushDir.LengthInTiles();
                // Actors hidden for the checks return to their recorded positions before anything
                // actually moves.
                foreach (string key in actorPositions.Keys)
                    getActor(key).position = actorPositions[key];

                // When the item could not move and fell short by the whole distance, the no-push
                // branch tries push damage with a fixed 0.02 delay.
                if (itemPushed)
                {
                    // These flags latch once any pushed item carries the property, and they shape
                    // the follow-up pass after the loop.
                    if (!pushAllItemsOnTile)
                        if (pushableItem.hasSpecialProperty(ItemType.specialProperty.pushAllItemsOnTileWhenPushed))
                            pushAllItemsOnTile = true;
                    if (!moveAllActorsOnTile)
                        if (pushableItem.hasSpecialProperty(ItemType.specialProperty.moveAllActorsOnTileWhenPushed))
                            moveAllActorsOnTile = true;
                    // specialInfoTC is captured before itemPush, because itemPush goes through
                    // addItem, which can reassign it for autoAssignSpecialTC items.
                    TileCoord sI = pushableItem.specialInfoTC;
                    itemPush(pushableItem, pushItemsAt, pushDest, actualPushDir, getDirectionToTC(pushOrigin, pushItemsAt, true, rotBias), tilesDistanceReduced, canDealDamage, !pushSpecialItemsOnly, !pushSpecialItemsOnly || !pushAllItemsOnTile, checkIfShouldFall);
                    // itemPush took the item off this tile's list, so the index steps back so the
                    // next item is not skipped.
                    if (actualPushDir != TileCoord.Zero)
                        i--;
                    // The follow-up pass moves the remaining items to this landing tile by this
                    // offset, taken from the last item pushed.
                    pushedItemOrigin = pushDest;
                    pushedItemDestination = actualPushDir;
                    tilePushed = true;

                    if (canPushAttachedItems)
                    if (attachedToSpecialInfoTC)
                    {
                        // Each chain link is shifted by the travelled offset, then the items on
                        // its tile are pushed by the same signed distance. The pusher origin is
                        // offset equally so the direction matches. The recursion ignores
                        // restrictions, moves only specialPushable items, does not walk chains
                        // again, and skips fall checks.
                        if (sI != pushItemsAt && sI != null) 
                        foreach (TileCoord tc in dontPushTheseItems.Keys)
                        {
                            //handle visuals, sI, and actorspositions for this extra push
                            Item dontpushit = dontPushTheseItems[tc];
                            TileCoord pushedTCOffset = tc - pushItemsAt;
                            dontpushit.specialInfoTC += actualPushDir;
                            pushItems(pushOrigin + pushedTCOffset, tc, actualPushDir.LengthInTiles() * Math.Sign(pushStrength), rotBias, false, true, false, canDealDamage, true, false, !pushAllItemsOnTile, "", false);
                        }
                    }
            
                    // Landing on the outermost row or column removes any removeWhenAtZoneEdge
                    // items on that tile.
                    foreach (Item itemR in z.tiles[pushDest.X, pushDest.Y].getAllItemsWithProperty(ItemType.specialProperty.removeWhenAtZoneEdge))
                        if (pushDest.X == 0 || pushDest.Y == 0 || pushDest.X == z.sizeX-1 || pushDest.Y == z.sizeY-1)
                            removeItem(itemR, pushDest);
                }
                else if (tilesDistanceReduced == origDist)
                    if (canDealDamage)
                        tryDealPushItemDamage(pushableItem, pushItemsAt, pushDest, actualPushDir, pushDir, tilesDistanceReduced, 0.02f);
                
            }

            // Follow-up pass: attachedToPushable items, or every item when pushAllItemsOnTile
            // latched, move with zero shortfall, no damage and no placed FX. Items already moving,
            // cannotEverBePushed items and the pushAllItemsOnTile sources themselves stay.
            if (tilePushed)
            {
                for (int i = 0; i < pushTile.items.Count; i++)
                {
                    if (pushAllItemsOnTile || pushTile.items[i].hasSpecialProperty(ItemType.specialProperty.attachedToPushable))
                    {
                        if (pushTile.items[i].movement == Vector2.Zero)
                            if (!pushTile.items[i].hasSpecialProperty(ItemType.specialProperty.cannotEverBePushed))
                                if (!pushTile.items[i].hasSpecialProperty(ItemType.specialProperty.pushAllItemsOnTileWhenPushed))//this is needed because the actor might still have a negative movement value even after specialpushing all items. Do not set up another spap in this case.
                                {
                                    // itemPush removes the item from this tile, so the index steps
                                    // back.
                                    itemPush(pushTile.items[i], pushItemsAt, pushedItemOrigin, pushedItemDestination, pushedItemDestination.direction(), 0, false, false, true, false);
                                    i--;
                                }
                    }
                }

                if (moveAllActorsOnTile) //we can't check this when the actor is pushed, because when pushing he is already not on the tile (moved before assetActionMovement)
                {
                    // The tween lasts 0.3 seconds, and newdur is the number of tiles travelled.
                    bool doBringPartyNear = false;
                    float duration = 0.3f;
                    float newdur = pushedItemDestination.LengthInTiles();
                    bool isLinear = true;
                    float pushfx = 10f;
                    AIManager.I.anItemReacted(); //reenable AI on every enemy in range
                    List<Actor> actorsOnTile = getActorsAt(pushItemsAt, "", "", true);
                    foreach (Actor a in actorsOnTile)
                    {
                        float timingDelay = duration + 0.01f; //so it's always a little more than the delay; avoids some tiny glitches
                        if (a.positionTC != pushItemsAt) //in case actor's pos is not alreayd on the tile, move the actor back on since we don't want any asynchronous gliding, this is the easier way than getting the actor in the list in the first place
                            if (new TileCoord(a.position + a.movement) == pushItemsAt)
                            {
                                a.position += a.movement;
                                a.movement = Vector2.Zero;
                            }
                        // Only actors actually on the tile after the snap-back are moved.
                        if (a.positionTC == pushItemsAt)
                        {
                            if (!doBringPartyNear)
                                if (Game1.currentGameState.partyContains(a.ID))
                                    doBringPartyNear = true;

                            // Outside combat, the player's busy and input delays are stretched to
                            // outlast the tween. Example: a mounted player pushed 2 tiles waits
                            // 0.31 + 0.05 + 0.1 = 0.46 seconds.
                            if (a.ID == Game1.currentGameState.playerActorID && !combatMode)
                            {
                                if (a.mountedBy != "")
                                    timingDelay += 0.05f + 0.05f * newdur;
                                a.state.busyTimer = Math.Max(a.state.busyTimer, timingDelay); //makes the player's move delay longer than the duration of the tween animation
                                InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, timingDelay);
                                InputManager.I.delay_preventWalking = Math.Max(InputManager.I.delay_preventWalking, timingDelay);
                                UIManager.I.timer(duration, "clearPartyPath");
                            }
                            else
                            {
                                a.ignoreCollisionsTimer = Math.Max(a.ignoreCollisionsTimer, 0.05f); //because he always must prevent walking while in space
                                a.doNotCheckForStuckInWallTimer = Math.Max(a.doNotCheckForStuckInWallTimer, 0.05f);
                            }
                            TileCoord playerPushDest = new TileCoord(pushedItemDestination);
                            // Clears pending movement and input so queued walking does not fight
                            // the tween.
                            Tasker.clearTask("executeActionMovement", a.ID);
                            a.movement = Vector2.Zero;
                            a.movementInputs = Vector2.Zero;
                            float length = 0;

                            // The tween receives a length of 1050 only for pushes longer than one
                            // tile, and 0 otherwise.
                            if (newdur > 1)
                                length = 1050;

                            // The tween target is the actor's current tile plus the push offset.
                            PuppetMaster.I.tween(a, pushfx, a.positionTC.ToVector2() + playerPushDest.ToVector2(), 0, false, isLinear, length);

                            // Delayed actions positioned relative to this actor are moved by the
                            // same offset.
                            repositionDelayedRelativePositionActions(a, pushedItemDestination);

                            // The tween is closed by a finishActorTween timer after the same
                            // duration.
                            UIManager.I.timer(duration, "finishActorTween", "", -1, a.ID);
                        }
                    }
                    // The party regroups after the tween only when a party member moved and
                    // neither combat nor a cutscene is active.
                    if (doBringPartyNear && !combatMode && !cutsceneMode)
                    {
                        UIManager.I.timer(duration, "bringPartyNear");
                        InputManager.I.clearPartyPath();
                    }
                }
            }
            // With nothing moved, a damaging push or any pull still sends itemPushed to the tile,
            // plus a direction-specific element.
            if (!tilePushed)
                if (canDealDamage || pushStrength < 0)
                {
                    reactTileWithElement(pushItemsAt, Element.itemPushed, 0.1f, true); //try tile pushings even if rot is wrong; this makes eex able to push actuator blocks
                    float dir = TileCoord.getFacingRotOfTileCoord(actualPushDir.negative(), false); //actualpushdir is reversed because that's how the actionMovement functions give it to the list
                    // The facing is flipped for pulls and lifted into 0–360, then snapped to a
                    // multiple of 90 to pick the element by name. Example: -90 becomes 270, which
                    // selects itemPushed270. Enum.Parse throws if the built name is not an
                    // Element.
                    if (pushStrength < 0) //so we can do pulls and have the quest giver get the damage
                        dir += 180;
                    if (dir < 0)
                        dir += 360;
                    dir = Data.getNearestRot(dir, 90);
                    Element did = (Element)Enum.Parse(typeof(Element), "itemPushed" + dir.ToString());
                    reactTileWithElement(pushItemsAt, did, 0.1f, true); //try tile pushings even if rot is wrong; this makes eex able to push actuator blocks (only against their facing direction, and not from a higher level)
                }
            
            // True if any item moved, either directly or through the tilePushed path.
            return (itemPushed || tilePushed);
        }

        /// <summary>
        /// Computes how far the item may slide from pushItemsAt without moving it. It writes
        /// origDist (the maximum, possibly extended), pushDist (the offset travelled), pushDest
        /// (the landing tile) and pushDir (the step direction), and returns true if at least one
        /// step succeeded. On an early false return, the ref values may be left partly updated.
        /// </summary>
        private bool getItemPushInfo(Item item, TileCoord pushItemsAt, int pushStrength, ref int origDist, ref TileCoord pushDist, ref TileCoord pushDest, ref TileCoord pushDir, bool pushableOnly, bool pushingToSpecialInfoTC, bool ignoreActors, bool ignoreAllRestrictions, bool pushSpecialItemsOnly, bool ignorePushExtenders = false, List<TileCoord> itemCanAlwaysFitInTheseTC = null, string pushTypeTag = "")
        {
            // cIF skips weight and fit checks; it comes from ignoreAllRestrictions or from a
            // pushable item with canAlwaysFitInTile.
            bool cIF = ignoreAllRestrictions;
            bool itemPushed = false;
            Tile pushTile = z.tiles[pushItemsAt.X, pushItemsAt.Y];

            // In special-only mode a non-specialPushable item is refused, and specialPushable
            // items skip the ordinary checks below.
            if (pushSpecialItemsOnly && !item.hasSpecialProperty(ItemType.specialProperty.specialPushable))
                return false;

            if (!pushSpecialItemsOnly)
            {
                bool pushable = item.hasSpecialProperty(ItemType.specialProperty.pushable);
                if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile) && pushable)
                    cIF = true;

                // Types heavier than 300 cannot be pushed unless cIF is set.
                if (!cIF)
                    if (Data.itemTypes_array[item.IDnum].weight > 300)
                        return false;

                if (Data.itemTypes_array[item.IDnum].pushTypeTagsToIgnore.Contains(pushTypeTag))
                    return false;

                if (pushableOnly)
                    if (!item.hasSpecialProperty(ItemType.specialProperty.pushable)
                        && !item.hasSpecialProperty(ItemType.specialProperty.attachedToPushable))
                        return false;

                // Axis locks zero one component; if both are zeroed, or the push lies only along
                // the locked axis, the zero test below refuses the push.
                if (item.hasSpecialProperty(ItemType.specialProperty.pushableXOnly)) //one way blocks and box pushables
                    pushDist.Y = 0;
                if (item.hasSpecialProperty(ItemType.specialProperty.pushableYOnly)) //one way blocks and box pushables
                    pushDist.X = 0;

                if (pushDist == TileCoord.Zero)
                    return false;

                if (item.hasSpecialProperty(ItemType.specialProperty.cannotEverBePushed))
                    return false;
            }

            // An item whose movement is still non-zero is mid-push and cannot be pushed again.
            if (item.movement != Vector2.Zero) //if already moving don't try to push it
                return false;

            // The major axis is scaled to pushStrength and the minor axis to the strength's sign.
            // Example: (2,1) at strength 3 becomes (3,1), (1,-1) at 2 becomes (2,-2), and (1,0) at
            // -2 becomes (-2,0).
            if (Math.Abs(pushDist.X) > Math.Abs(pushDist.Y)) //desiredPushDist is p.strength squares away from the pusher 
            {
                pushDist.X = Math.Sign(pushDist.X) * pushStrength;
                pushDist.Y = Math.Sign(pushDist.Y) * Math.Sign(pushStrength); //just generates the non-major distance so the bitwise comparison doesn't fail
            }
            else if (Math.Abs(pushDist.X) < Math.Abs(pushDist.Y)) //desiredPushDist is p.strength squares away from the pusher 
            {
                pushDist.X = Math.Sign(pushDist.X) * Math.Sign(pushStrength);
                pushDist.Y = Math.Sign(pushDist.Y) * pushStrength; //just generates the non-major distance so the bitwise comparison doesn't fail
            }
            else
            {
                pushDist.X = Math.Sign(pushDist.X) * pushStrength;
                pushDist.Y = Math.Sign(pushDist.Y) * pushStrength; //just generates the non-major distance so the bitwise comparison doesn't fail
            }

            // This provisional destination is only used for the specialInfoTC test, then reset to
            // the origin.
            pushDest = pushItemsAt + pushDist;

            if (pushingToSpecialInfoTC)
                if (item.specialInfoTC != null && item.specialInfoTC != pushDest) //prevent items like poles from being pushed somewhere they cannot attach to
                    return false;

            itemPushed = false;
            // The walk length is the absolute strength, and pushDir, taken from the scaled offset,
            // is the step taken on each pass.
            origDist = Math.Abs(pushStrength);
            pushDir = pushDist.direction();
            pushDist = TileCoord.Zero;
            pushDest = pushItemsAt;

            // itemChanFall is true when the item has cannotFall.
            bool itemChanFall = item.hasSpecialProperty(ItemType.specialProperty.cannotFall);
            bool itemCanEnterFall = !item.hasSpecialProperty(ItemType.specialProperty.cannotEnterFallTiles);
            // Steps outward one tile at a time. The bound is re-read each pass, so extender tiles
            // can lengthen the walk.
            for (int j = 1; j <= origDist; j++)
            {
                TileCoord jDist = pushDir * j;
                TileCoord projectedPushDest = pushItemsAt + jDist;
                bool canFit = true;
                // Leaving the zone ends the walk at the last good tile.
                if (checkForZoneBounds(ref projectedPushDest))
                    break;
                Tile pushDestTile = z.tiles[projectedPushDest.X, projectedPushDest.Y];
                // A push-blocking item stops the walk unless the same tile also has a
                // pushAllItemsOnTileWhenPushed item.
                if (pushDestTile.hasAnyItemsWithProperty(ItemType.specialProperty.blockItemPushes, null, true) && !pushDestTile.hasAnyItemsWithProperty(ItemType.specialProperty.pushAllItemsOnTileWhenPushed, null, true))
                {
                    break;
                }
                if (!cIF)
                {
                    // Without cIF, the tile must pass the line-of-effect check, must not be
                    // blocked, and must accept the item through canItemFit.
                    canFit &= checkLoE(projectedPushDest, pushItemsAt, ignoreActors);
                    canFit &= !pushDestTile.getBlockedBy(pushItemsAt, false, false, false, false, true, itemChanFall);

                    if (canFit)
                        canFit = canItemFit(item, projectedPushDest, ignoreActors, false);
                    // A pushOnlyCaresAboutLoE item gets a second chance that only checks a
                    // different getBlockedBy test.
                    if (!canFit)
                        if (item.hasSpecialProperty(ItemType.specialProperty.pushOnlyCaresAboutLoE))
                        {
                            canFit = true;
                            if (pushDestTile.getBlockedBy(pushItemsAt, false, true, false, false, false))
                                canFit = false;
                        }
                }

                // A tile with itemFall reactions accepts any item that may fall or enter fall
                // tiles, even if it would not fit, unless the tile has actorsAndItemsCannotFall.
                if (itemCanEnterFall)
                    if (!pushDestTile.hasAnyItemsWithProperty(ItemType.specialProperty.actorsAndItemsCannotFall))
                        if (pushDestTile.getAllReactions(Element.itemFall).Count > 0 && !itemChanFall)
                            canFit = true;
                // Chain tiles passed in from pushItems always accept the item.
                if (itemCanAlwaysFitInTheseTC != null)
                    if (itemCanAlwaysFitInTheseTC.Contains(projectedPushDest))
                        canFit = true;
                if (canFit)
                {
                    // Each extender tile reached adds one to origDist, capped below 100. Example:
                    // strength 2 whose first step lands on an extender walks up to 3 tiles.
                    if (!ignorePushExtenders)
                    if (pushDestTile.hasAnyItemsWithProperty(ItemType.specialProperty.increasePushesBy1)) //if the pushDest tile has pushItemExtenders, lengthen the max item push distance
                    {
                        if (origDist < 99) //safeguards
                            origDist = origDist + 1;
                    }
                    pushDest = projectedPushDest;
                    pushDist = jDist;
                    itemPushed = true;
                }
                else
                {
                    break; //because once something can't be pushed, the things behind it can't either
                }
            }
            return itemPushed;
        }

        /// <summary>
        /// Moves the item the computed offset. In order: damage, addItem at the destination with
        /// forceFit, movement set to the offset, and retargeting of its timer. Then come reactions
        /// and FX, and finally removal from the origin without removing its timer. Removing the
        /// timer would drop the one just re-pointed. amtFXToPlace is tiles/10 + 0.15, for example
        /// 0.35 for a 2-tile push.
        /// </summary>
        private void itemPush(Item item, TileCoord pushItemsAt, TileCoord pushDest, TileCoord pushDist, TileCoord pushDir, int tilesDistanceReduced = 0, bool canDealDamage = false, bool playPlacedFX = true, bool setupFirstSpap = true, bool checkIfShouldFall = true)
        {
            float amtFXToPlace = pushDist.LengthInTiles() / 10f + 0.15f;
            if (pushDest == pushItemsAt)
                return;
            if (canDealDamage)
                tryDealPushItemDamage(item, pushItemsAt, pushDest, pushDist, pushDir, tilesDistanceReduced, amtFXToPlace);
            addItem(item, pushDest, true);
            // A non-zero movement also makes getItemPushInfo refuse further pushes of this item
            // until it is cleared.
            item.movement = new Vector2(pushDist.X, pushDist.Y);
            updateItems.Add(item);
            if (z.getActTimerOfItem(item) != null)
                z.getActTimerOfItem(item).itemTC = pushDest;
            reactTileWithElement(pushDest, Element.itemPushed, amtFXToPlace, true); //allows pushItems when the item reaction is less than full on
            item.react(Element.iWasPushed, pushDest.X, pushDest.Y, isTileOccupied(pushDest), "", false);

            if (Data.itemTypes_array[item.IDnum].pushFX != "")
                Camera.addFXtoQueue(Data.itemTypes_array[item.IDnum].pushFX, pushDest, "White");
            removeItem(item, pushItemsAt, -1, false);

            // reactedToOldTile records whether the landing tile's fall reaction fired, which
            // suppresses the placed FX.
            bool reactedToOldTile = false;
            List<float> addCasterBonusesDelay = new List<float>();
            addCasterBonusesDelay.Add(99);

            if (checkIfShouldFall)
                if (!item.hasSpecialProperty(ItemType.specialProperty.cannotFall))
                {
                    Tile pushDestTile = getTile(pushDest);

                    // overrideTerrainCollisions items on the landing tile suppress all fall
                    // reactions.
                    if (!pushDestTile.hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions))
                        foreach (ElementReaction er in pushDestTile.getAllReactions(Element.itemFall))
                            if (er.action != "")
                            {
                                reactedToOldTile = true; 
                                // A fall action that removes the item takes it off the landing
                                // tile and out of updateItems, and plays a throw effect from the
                                // landing tile toward the origin.
                                if (Data.actions[er.action].special.Contains(Action.specialProperty.removeItem))
                                {
                                    removeItem(item, pushDest, -1, true);
                                    updateItems.Remove(item);
                                    Camera.addFXtoQueue("throw_" + item.ID, "White", pushDest.ToVector2(), pushItemsAt.ToVector2(), item.rot, 0, 1, Vector2.Zero, Vector2.Zero, 0.5f, 0, 0.3f);
                                }

                                // Every AV affecter of the fall action is cast on the landing
                                // tile.
                                foreach (ActorValueAffecter eravm in Data.actions[er.action].avAffecters)
                                    castAvAffecter(eravm, er.action, pushDest, pushDest, true, ref amtFXToPlace, addCasterBonusesDelay);
                            }
                }
            
            // The placed FX plays only without a fall reaction, and only for pushes longer than
            // one tile or types heavier than 50.
            if (playPlacedFX)
                if (!reactedToOldTile)
                    if (Data.itemTypes_array[item.IDnum].placedFX != "")
                        if (pushDist.LengthInTiles() > 1 || Data.itemTypes_array[item.IDnum].weight > 50)
                            Camera.addFXtoQueue(Data.itemTypes_array[item.IDnum].placedFX, "White", pushDest.ToVector2(), pushItemsAt.ToVector2(), 0, 0, 1, Vector2.Zero, Vector2.Zero, 1.0f, amtFXToPlace);
            

            // Follow-up pushes pass setupFirstSpap as false, which turns off
            // canRaiseDepthWhileMoving for the item.
            if (!setupFirstSpap)
                item.canRaiseDepthWhileMoving = false;


            //reposition delayed xtArms if item cantreactagain timer > 0
            if (item.cantReactAgainTimer > 0)
                foreach (ActionExecution ae in actionsToBeExecuted)
                    if (ae.caster == null)
                        if (ae.origin == pushItemsAt)
                        {
                            // A pending caster-less action that started on the old tile is shifted
                            // by the push offset, along with its targets, only if it is one of
                            // this item's reactions. Only the first match is moved.
                            bool itemCanCauseAction = false;
                            foreach (ElementReaction er in Data.itemTypes_array[item.IDnum].reactions)
                                if (ae.action == er.action)
                                {
                                    itemCanCauseAction = true;
                                    break;
                                }
                            if (itemCanCauseAction)
                            {
                                ae.origin += pushDist;
                                for (int i = 0; i < ae.target.Count; i++)
                                {
                                    ae.target[i] += pushDist; //there should really only be one target per item XAct
                                }
                                break; //there should only be one ae that matches
                            }
                        }
        }

        /// <summary>
        /// Deals damage only when the push fell short and the type blocks walking. It checks the
        /// tile one step past the landing tile, and if that tile is occupied or blocked,
        /// dealPushDamage receives the shortfall. Example: strength 3 stopped after 1 tile against
        /// an actor deals damage scaled by 2.
        /// </summary>
        private void tryDealPushItemDamage(Item i, TileCoord pushItemsAt, TileCoord pushDest, TileCoord pushDist, TileCoord pushDir, int tilesDistanceReduced, float timingDelay)
        {
            if (tilesDistanceReduced > 0)
                if (Data.itemTypes_array[i.IDnum].blockWalking)
                {
                    TileCoord iCB = pushDest + pushDir;
                    if (isTileOccupied(iCB) || getTile(iCB).getBlockedBy(pushDest, false, false, true, true, true))
                    {
                        dealPushDamage(pushDest, iCB, tilesDistanceReduced, timingDelay);
                    }
                }
        }

        /// <summary>
        /// Casts the item type's action from the actor with userActorID in z.actors, targeting the
        /// single tile given.
        /// </summary>
        public void useItem(Item item, string userActorID, TileCoord target)
        {
            List<TileCoord> tcs = new List<TileCoord>();
            tcs.Add(target);
            castAction(z.actors[userActorID], Data.itemTypes[item.ID].action, tcs, true, true);
        }
    }
}
