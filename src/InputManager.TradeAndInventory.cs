/*
 * Runs shop trades, item use from inventories, and the automatic opening of party inventory
 * panels. Buying and selling happen in two steps: tryToBuyAnItem and tryToSellAnItem store the
 * source container, the actor inventory ID and the quantity in shared fields, then open a confirm
 * window with a key and the slot. buyItem and sellItem read those fields back, so the fields must
 * still describe the same container when they run. tryUsingItem passes an item through mode, zone
 * and container checks before it picks a hand, prepares an action, fires a use reaction or toggles
 * a container window. inventoryView uses cursor position and held items to lay out party
 * inventories in a left-hand grid and slide in the side stash, and closeAutoInventories removes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    ///<summary>Decides when to look for input and whether or not to interpret it as user interface interaction or a combat command.</summary>
    public sealed partial class InputManager
    {
        /// <summary>
        /// Builds the buy prompt for the item in slot of c and records what buyItem needs. The
        /// requested quantity is replaced for non-stackables, and for stackables it becomes the
        /// starting value of a slider bounded by money, stock and cargo space. It fails early with
        /// a message when cargo or stash is full or money is short.
        /// </summary>
        public void tryToBuyAnItem(Container c, int slot, string actor, bool containerIsActorInventory, int quantity = 1)
        {
            // An empty ID tells buyItem to take the item from the container itself rather than
            // unequipping it from an actor.
            buySell_actorInventoryID = "";
            if (containerIsActorInventory) buySell_actorInventoryID = actor;
            buyItem_containerToRemoveFrom = c;
            Item i = c.items[slot];
            int numberOfItemAvailable = i.quantity;
            // Stackable items in infinite stock, or with quantity -2, are offered as if 99 were
            // available.
            if ((c.infiniteStock || numberOfItemAvailable == -2) && Data.itemTypes[i.ID].stackable) numberOfItemAvailable = 99;
            // Out of stock: returns with no message and no confirm window.
            if (numberOfItemAvailable == 0)
            {
                return;
            }
            // The single-unit price is the divisor for the affordable count and appears in the
            // slider's reference line.
            int pricePerSingleItem = c.items[slot].getBuyPrice(1, true);
            // Despite its name this holds the largest quantity the slider allows. It stays 1 for
            // non-stackables and single-unit stock, which selects the one-line layout below.
            int priceMax = 1;
            string confirmMessage = "Buy <adjX=2><item=" + i.ID + "><adjX=2>";
            string itemName = Game1.regexXMLTag.Replace(Data.itemTypes[i.ID].name, "");
            confirmMessage += itemName;
            string confirmSliderID = "";
            // Non-stackable items are bought as a whole stack of the type's starting quantity,
            // limited by stock unless stock is -2. Example: a starting quantity of 5 with 3 in
            // stock gives 3.
            if (!Data.itemTypes[i.ID].stackable)
            {
                if (numberOfItemAvailable == -2) quantity = Data.itemTypes[i.ID].getStartingQuantity();
                else quantity = Math.Min(Data.itemTypes[i.ID].getStartingQuantity(), numberOfItemAvailable);
            }
            else if (numberOfItemAvailable > 1)
            {
                // Only stackable items with more than one unit get a slider. The slider's IDnum
                // stores the slot.
                confirmSliderID = "buyItem_slider";
                if (numberOfItemAvailable > 1) confirmMessage += " (" + quantity + ")<n=>";
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).IDnum = slot;
                // Example: $250 with a unit price of 40 gives 6. Stock of 4 then lowers this to 4.
                priceMax = Game1.currentGameState.money / pricePerSingleItem;//amount party can afford
                priceMax = Math.Min(priceMax, numberOfItemAvailable);//amount available in store
                if (priceMax > 0)
                {
                    // Cargo items are further limited by free cargo space. This check only runs
                    // when money and stock allow at least one unit.
                    if (i.hasSpecialProperty(ItemType.specialProperty.cargo)) priceMax = Math.Min(priceMax, Game1.currentGameState.getCargoSpace());
                    if (priceMax <= 0)
                    {
                        askForConfirmation("Cargo is full!", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                        return;
                    }
                }
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).min = 1;
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).max = priceMax;
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).num = quantity;
            }
            // Single-quantity prompts get an extra line break and a left shift instead of the
            // slider line.
            if (priceMax == 1)
            {
                confirmMessage += "<n>";
                confirmMessage = confirmMessage.Insert(0, "<adjX=-4>");
            }
            // The shown total is for the current quantity, priced with the second argument false,
            // while the unit price above uses true.
            confirmMessage += "<adjX=2> for <color=Gold>$" + i.getBuyPrice(quantity, false) + "<color=><adjX=2>?";
            if (priceMax > 1)
            {
                // The width of a one-unit version of the first line, wrapped at the window width
                // minus 14, is put into the centerAll tag for the first line only.
                string testMessage = "Buy <adjX=2><item=" + i.ID + ">" + itemName + " (" + 1 + ")<n=> for <color=Gold>$" + c.items[slot].getBuyPrice(1, true) + "<color=><adjX=2>?";
                UIDynamicText udt = new UIDynamicText(Vector2.Zero, "", "generic");
                udt.assignText(testMessage, confirmWindow.size.X - 14, "", 1, -1f, "");
                float centerReplacementValueFirstLineOnly = udt.getWidth();
                confirmMessage += "<centerAll=2=" + centerReplacementValueFirstLineOnly + ">";
            }
            else confirmMessage += "<centerAll=2>";

            // Compares the cost of min(priceMax, the item's own quantity) with party money. On
            // failure only the message is shown and no confirm key is set.
            if (i.getBuyPrice(Math.Min(priceMax, i.quantity), true) > Game1.currentGameState.money)
            {
                askForConfirmation("Not enough $...", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
            }
            else
            {
                // When the crew stash/cargo page is open outside button-cursor modes, buyItem puts
                // purchases into held items. Stash space is then not required. Otherwise a
                // non-cargo item must fit in the stash.
                bool stashAndNotCargoShown = isCrewActorPage_stashCargoVersion_ContainerOpen() && !buttonCursorMode && !buttonCursor_itemMode;
                if (!stashAndNotCargoShown)
                    if (!i.hasSpecialProperty(ItemType.specialProperty.cargo))
                        if (!Game1.currentGameState.stashInventory.canItemFit(i, true))
                        {
                            askForConfirmation("Stash is full!", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                            return;
                        }


                // buyItem reads this value when the purchase is confirmed.
                buySellItem_quantity = quantity;
                // Opening the window fresh blocks button-cursor use until the current press is
                // released.
                if (!confirmWindow.visible) buttonCursor_disableUntilNextUseRelease = true;
                askForConfirmation(confirmMessage, "", "buyItem_confirmed", slot, actor, true, false, "", confirmSliderID, true, null, null, true, false, 900);
            }
        }
        /// <summary>
        /// Buys an item lying on a tile. The check requires money for the item's whole quantity,
        /// but stackables are priced and shown as one unit. It records the item and tile and clears
        /// the container and actor fields before asking.
        /// </summary>
        void tryToBuyAnItem(TileCoord tc, Item item)
        {
            if (item.getBuyPrice(item.quantity, true) <= Game1.currentGameState.money)
            {
                buySell_actorInventoryID = "";
                buyItem_containerToRemoveFrom = null;
                string message = "Buy ";
                string itemName = Game1.regexXMLTag.Replace(Data.itemTypes[item.ID].name, "");
                message += itemName;
                int qty = 1;
                // Non-stackable items are priced at their full quantity. Stackables are priced as
                // a single unit.
                if (!Data.itemTypes[item.ID].stackable) qty = item.quantity;
                message += " for $" + item.getBuyPrice(qty, true) + "?";
                buyItem_ground_ItemToRemove = item;
                buyItem_ground_TileToRemoveFrom = tc;
                if (!confirmWindow.visible) buttonCursor_disableUntilNextUseRelease = true;
                askForConfirmation(message, "", "buyItem_ground_confirmed", -1, "", true, false, "", "", true, null, null, true, false, 900);
            }
            else askForConfirmation("Not enough $...", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
        }
        /// <summary>
        /// Completes a confirmed container purchase from the fields set by tryToBuyAnItem. It
        /// repeats the non-stackable quantity rule, fixes the price before removing anything,
        /// places the item by mode, and only then takes the money.
        /// </summary>
        void buyItem(int slot)
        {
            Item i = buyItem_containerToRemoveFrom.getItem(slot);
            int qty = buySellItem_quantity;
            if (!Data.itemTypes[i.ID].stackable)
            {
                // -2 resolves to the type's starting quantity, the same rule as in tryToBuyAnItem.
                if (qty == -2) qty = Data.itemTypes[i.ID].getStartingQuantity();
                else qty = Math.Min(Data.itemTypes[i.ID].getStartingQuantity(), qty);
            }
            // The price is taken before removal so it reflects the item as it stood in the shop.
            int price = i.getBuyPrice(qty, false);
            // Held items must have room even when the item will end up in cargo or the stash. If
            // not, nothing is removed or charged.
            if (!heldItems.canItemFit(i, true)) return;

            // Actor inventories are emptied through unequipItem, and other containers through
            // removeItem.
            if (buySell_actorInventoryID == "") i = buyItem_containerToRemoveFrom.removeItem(slot, qty);
            else i = ZoneManager.I.getActor(buySell_actorInventoryID, false, false, false, false).unequipItem(slot, qty, true, false, true);
            // Whenever the returned item's quantity differs from the amount bought, a copy is made
            // with exactly qty. For example, a returned stack of 99 becomes a new item of 3 when 3
            // were bought.
            if (i.quantity != qty)
            {
                i = new Item(i);
                i.quantity = qty;
            }
            // In dialog mode the target is tried in this order: cargo for cargo items, held items
            // when the crew stash/cargo page is open, the stash if the item fits, then held items.
            if (currentMode == gameMode.dialog)
            {
                if (i.hasSpecialProperty(ItemType.specialProperty.cargo)) Game1.currentGameState.cargoInventory.addItem(i);
                else if (isCrewActorPage_stashCargoVersion_ContainerOpen() && !buttonCursorMode && !buttonCursor_itemMode) heldItems.addItem(i);
                else if (Game1.currentGameState.stashInventory.canItemFit(i, true)) Game1.currentGameState.stashInventory.addItem(i);
                else heldItems.addItem(i);
            }
            else if (currentMode == gameMode.dialog && Game1.currentGameState.partyActors.Count > 0)
            {
                // Items are equipped with the build-mode flag unless the zone is in overseer mode.
                bool actionInBuildMode = true;
                if (ZoneManager.I.z.overseerMode)
                    actionInBuildMode = false;
                // A non-null return from equipItem counts as failure. It shows INVENTORY FULL and
                // returns before any money is taken.
                if (ZoneManager.I.getPlayer().equipItem(i, -1, actionInBuildMode, false, true, true) != null)
                {
                    addDamageNumberAtCursor("INVENTORY FULL", true, true);
                    return;
                }
                // The throw effect runs from the player to the NPC being talked to, and only if
                // that actor still exists.
                if (ZoneManager.I.getActor(currentActorTalkingTo, false, false, false, false) != null)
                    Camera.addFXtoQueue("throw_" + i.ID, "White", ZoneManager.I.getPlayer(false, false).position, ZoneManager.I.getActor(currentActorTalkingTo, false, false, false, false).position, 0, 0, 1, Vector2.Zero, Vector2.Zero);
            }
            else
            {
                // In any other mode the item goes to held items, and a failed add returns before
                // the charge.
                if (!heldItems.addItem(i)) return;
            }
            // Money is taken last, so every early return above leaves the party's money unchanged.
            Game1.currentGameState.money -= price;
        }
        /// <summary>
        /// Builds the sell prompt for the item in slot of c. It finds the smallest quantity that
        /// sells for more than $0, raises the requested quantity to at least that, and stores the
        /// result for sellItem.
        /// </summary>
        void tryToSellAnItem(Container c, int slot, string actor, bool containerIsActorInventory, int quantity = 1)
        {
            buySell_actorInventoryID = "";
            if (containerIsActorInventory) buySell_actorInventoryID = actor;
            sellItem_containerToRemoveFrom = c;
            // The container and actor fields are already overwritten when an empty slot returns
            // here.
            if (c.items[slot] == null) return;
            string confirmMessage = "Sell <adjX=2><item=" + c.items[slot].ID + "><adjX=2>";
            string itemName = Game1.regexXMLTag.Replace(Data.itemTypes[c.items[slot].ID].name, "");
            confirmMessage += itemName;
            int minimumSellQuantityByContainer = 1;
            
            // Steps the minimum up until the sell price is positive or the whole stack is reached.
            // Example: if one unit sells for $0 and two sell for $1, the minimum becomes 2.
            while (minimumSellQuantityByContainer < c.items[slot].quantity &&
                c.items[slot].getSellPrice(minimumSellQuantityByContainer, false, false) <= 0) minimumSellQuantityByContainer++;

            // Non-stackable items must be sold as their whole quantity.
            if (!Data.itemTypes_array[c.items[slot].IDnum].stackable) minimumSellQuantityByContainer = c.items[slot].quantity;
            quantity = Math.Max(quantity, minimumSellQuantityByContainer);
            string showSliderWindowName = "";
            // The slider appears only for stackable items with more than one unit. It ranges from
            // the minimum to the full stack.
            if (c.items[slot].quantity > 1 && Data.itemTypes[c.items[slot].ID].stackable)
            {
                confirmMessage += " (" + quantity + ")<n=>";
                showSliderWindowName = "sellItem_slider";
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).IDnum = slot;
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).min = minimumSellQuantityByContainer;
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).max = c.items[slot].quantity;
                (confirmWindow.uiPartsDict["confirmSlider"] as UISlider).num = quantity;
            }
            // sellItem reads this value when the sale is confirmed.
            buySellItem_quantity = quantity;
            // A single unit uses the one-line layout with a left shift, as in the buy prompt.
            if (c.items[slot].quantity == 1)
            {
                confirmMessage += "<n>";
                confirmMessage = confirmMessage.Insert(0, "<adjX=-4>");
            }
            confirmMessage += " for <color=Gold>$" + c.items[slot].getSellPrice(quantity, false, false) + "<color=><adjX=2>?";
            // The reference line for centring is priced at the minimum sell quantity, which is the
            // slider's lowest value.
            if (c.items[slot].quantity > 1)
            {
                string testMessage = "Sell <adjX=2><item=" + c.items[slot].ID + ">" + itemName + " (" + minimumSellQuantityByContainer + ")<n=> for <color=Gold>$" + c.items[slot].getSellPrice(minimumSellQuantityByContainer, false, false) + "<color=><adjX=2>?";
                UIDynamicText udt = new UIDynamicText(Vector2.Zero, "", "generic");
                udt.assignText(testMessage, confirmWindow.size.X - 14, "", 1, -1f, "");
                float centerReplacementValueFirstLineOnly = udt.getWidth();
                confirmMessage += "<centerAll=2=" + centerReplacementValueFirstLineOnly + ">";
            }
            else confirmMessage += "<centerAll=2>";
            // An empty slider name opens the confirm window without a slider.
            askForConfirmation(confirmMessage, "", "sellItem_confirmed", slot, actor, true, false, "", showSliderWindowName, true, null, null, true, false, 900);
        }
        /// <summary>
        /// Completes a confirmed sale from the fields set by tryToSellAnItem. It pays the party,
        /// updates the earnings totals and trade fame, and adjusts the current location's market or
        /// cargo.
        /// </summary>
        void sellItem(int slot)
        {
            // A duplicate is taken before removal so the item can still be priced and added to
            // location cargo afterwards.
            Item i = sellItem_containerToRemoveFrom.getItem_duplicate(slot);
            i.quantity = buySellItem_quantity;
            // Payment is fixed before removal, using the stored quantity.
            int paymentReceived = (int)i.getSellPrice(buySellItem_quantity, false, false);
            if (buySell_actorInventoryID == "") sellItem_containerToRemoveFrom.removeItem(slot, buySellItem_quantity);
            else ZoneManager.I.getActor(buySell_actorInventoryID, false, false, false, false).unequipItem(slot, buySellItem_quantity, true, false, true);
            // earnedCashTotal is changed by the payment, with -9999999 and 9999999 passed as
            // bounds.
            Game1.currentGameState.money += paymentReceived;
            Game1.currentGameState.modGlobalVar("earnedCashTotal", paymentReceived, -9999999, 9999999);
            Location loc;

            int profit;
            // The sell price with the second argument true is the baseline. Only the amount by
            // which payment exceeds it counts as profit.
            if (i.getSellPrice(buySellItem_quantity, true, false) < paymentReceived)
            {
                profit = paymentReceived - (int)i.getSellPrice(buySellItem_quantity, true, false);
                Game1.currentGameState.modGlobalVar("tradeProfitTotal", profit, -9999999, 9999999);
                // Fame earned per unit of profit depends on which threshold band the current
                // fame_trade value falls in.
                if (Game1.currentGameState.getGlobalVar("fame_trade") < Globals.TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_EARLY_THRESHOLD) Game1.currentGameState.modFame("trade", profit * Globals.TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_EARLY);
                else if (Game1.currentGameState.getGlobalVar("fame_trade") < Globals.TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_MED_THRESHOLD) Game1.currentGameState.modFame("trade", profit * Globals.TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT_MED);
                else Game1.currentGameState.modFame("trade", profit * Globals.TRADE_FAME_PER_GOLD_EARNED_ON_TRADEGOOD_PROFIT);
            }
            // Market and cargo effects apply only when there is a current location.
            loc = Game1.currentGameState.getCurrentLocation();
            if (loc != null)
            {
                // Only items with the tradeGood property can move the market rate.
                bool specialTradeGood_locAffectableByPartyTrade = loc != null && i.hasSpecialProperty(ItemType.specialProperty.tradeGood);
                // The special trade good at its special location is exempt from the market effect.
                if (loc.ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_locID")
                    && i.ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_goodsID"))
                    specialTradeGood_locAffectableByPartyTrade = false;
                // Selling the location's own trade good never changes the market rate. That item
                // goes into the location's cargo instead.
                if (loc.tradeGood_itemTypeID != i.ID)//don't want to reduce the price of something up for sale
                {
                    if (specialTradeGood_locAffectableByPartyTrade)
                    {
                        // After the rate changes, the NPC dialog text is rebuilt and fully
                        // revealed at once.
                        loc.affectMarketRateBySelling(paymentReceived);
                        
                        (dialogWindowNPC.uiPartsDict["dialog"] as UIDynamicText).forceReassign();
                        (dialogWindowNPC.uiPartsDict["dialog"] as UIDynamicText).revealAll();
                    }
                }
                if (loc.tradeGood_itemTypeID == i.ID)
                    loc.cargo.addItem(i);
            }
        }
        /// <summary>
        /// Records where an item was picked up. X is -1 for an actor inventory and -2 for any other
        /// container, and Y is the slot.
        /// </summary>
        void assignPreviousItemLocation(bool containerIsActorInventory, Container c, int slot)
        {
            previousContainer = c;
            if (containerIsActorInventory) previousItemLocation = new TileCoord(-1, slot);
            else previousItemLocation = new TileCoord(-2, slot);
        }
        /// <summary>
        /// For ground items the tile coordinate is stored directly and no container is kept.
        /// </summary>
        void assignPreviousItemLocation(TileCoord tc)
        {
            previousContainer = null;//this is meant for ground items, so it will be null
            previousItemLocation = tc;
        }
        /// <summary>
        /// Tells whether a slot matches the recorded previous location. The exact same container
        /// and slot always match. Otherwise slots 0 and 1 of an actor inventory match each other,
        /// slots up to 4 on either side never match, and higher slots match. Example: previous
        /// actor slot 7 and current slot 9 in the same container match, but previous slot 3 and
        /// current slot 9 do not.
        /// </summary>
        bool comparePreviousItemLocation(bool containerIsActorInventory, Container c, int slot, bool requireExactSameSlot = false)
        {
            // Only the slot is compared with Y, so a ground coordinate whose Y equals the slot can
            // match when both containers are null.
            if (c == previousContainer && previousItemLocation.Y == slot) return true;
            else if (requireExactSameSlot) return false;
            else
            {
                if (containerIsActorInventory)
                {
                    // An actor-inventory slot only matches a previous actor-inventory location in
                    // the same container.
                    if (previousItemLocation.X != -1) return false;
                    if (previousContainer != c) return false;
                    if (previousItemLocation.Y <= 1 && slot <= 1 && previousContainer == c) return true;
                    if (slot <= 4) return false;
                }
                // For non-actor containers the container is not compared on this path. Only a
                // previous actor slot of 4 or less refuses the match.
                if (previousItemLocation.X == -1 && previousItemLocation.Y <= 4) return false;
                return true;
            }
        }
        /// <summary>
        /// Tries to use an item and returns whether anything happened. Checks run in this order:
        /// mode, boat and held-item limits, zone restrictions, container restrictions, weapon hand
        /// selection, action or use reaction, and finally opening or closing the item's own
        /// container.
        /// </summary>
        bool tryUsingItem(Item i, string actor, int slot, bool triggerUseReaction = true, bool isInActorInventory = false,
            bool canUseItemActions = true, bool isContainerUI = false)
        {
            //if triggerUseReaction is false, assume the reaction is going to be called elsewhere
            bool didSomething = false;
            string id = i.ID;
            ItemType iType = Data.itemTypes[id];
            if (currentMode == gameMode.overseer) return false;
            // With no actor for this ID, the actor is not treated as a boat.
            bool actorMustBeOnBoatToManipulateInventory = ZoneManager.I.getActor(actor,false,false,false,false) != null && Data.actorTypes_array[ZoneManager.I.getActor(actor,false,false,false,false).actorTypeIDnum].iAmABoat;
            // Items in an actor's inventory can't be used while anything is held. A boat actor's
            // inventory can only be handled in a boat zone.
            if (isInActorInventory)
            {
                    if (actorMustBeOnBoatToManipulateInventory && !ZoneManager.I.z.boatZone) return false;
                    if (heldItems.numOfItem("", false, false) != 0) return false;
            }
            
            bool itemItselfIsContainer = i.hasSpecialProperty(ItemType.specialProperty.container);
            bool itemTypeAllowsUseInStash = i.hasSpecialProperty(ItemType.specialProperty.canUseInStash);
            // && binds tighter than ||, so this reads as (cantAct, not a container, actions
            // allowed) or (overseer zone, not a container, not build mode). The warning appears
            // only for items that have an action.
            if ((ZoneManager.I.z.cantAct && !itemItselfIsContainer) && canUseItemActions || ZoneManager.I.z.overseerMode && !itemItselfIsContainer && !(currentMode == gameMode.build))
            {
                if (iType.action != "") addDamageNumberAtCursor("CAN'T USE HERE", true, false);
                return false;
            }

            // Blocks items marked cannotUseInContainer when actions are allowed, and interactive
            // non-container items without dontWarnForUseInContainer when actions are not allowed.
            // Items with canUseInStash skip the whole block.
            if ((i.hasSpecialProperty(ItemType.specialProperty.cannotUseInContainer) && canUseItemActions) ||
                (i.isInteractive() && !i.hasSpecialProperty(ItemType.specialProperty.container) &&
                !i.hasSpecialProperty(ItemType.specialProperty.dontWarnForUseInContainer) && !canUseItemActions))
            {
                if (!itemTypeAllowsUseInStash)
                {
                    // Exception: the item sits in the inventory of a controllable actor that can
                    // act, in travel mode, and is not marked cannotUseInContainer. Such items
                    // continue unless they are weapons outside slots 0 and 1 without
                    // weaponUsableInContainer, or belong to a boat outside combat.
                    if (isInActorInventory && !i.hasSpecialProperty(ItemType.specialProperty.cannotUseInContainer) && ZoneManager.I.getActor(actor, false, false, false, false) != null && ZoneManager.I.getActor(actor, false, false, false, false).isControllable() && ZoneManager.I.getActor(actor,false,false,false,false).isAbleToAct() && currentMode == gameMode.travel)
                    {
                        if (iType.itemCategory == ItemType.ItemCategory.weapon && slot != 0 && slot != 1 && !i.hasSpecialProperty(ItemType.specialProperty.weaponUsableInContainer))
                            return false;
                        if (actorMustBeOnBoatToManipulateInventory && !ZoneManager.I.combatMode) return false;

                    }
                    else
                    {
                        // Equipment categories fail silently, and all other categories show the
                        // warning.
                        if (iType.itemCategory != ItemType.ItemCategory.weapon &&
                            iType.itemCategory != ItemType.ItemCategory.armor &&
                            iType.itemCategory != ItemType.ItemCategory.accessory) addDamageNumberAtCursor("CAN'T USE IN\nCONTAINER", true, false);
                        return false;
                    }
                }
            }

            // A weapon in an actor inventory, with actions allowed, in slot 0 or 1 becomes the
            // favoured hand and clears any prepared action. In any other slot it returns false
            // before the action path.
            if (isInActorInventory)
                if ((iType.itemCategory == ItemType.ItemCategory.weapon) && canUseItemActions)
                {
                    if (slot == 0 || slot == 1)
                    {
                        assignFavoredHand(actor, slot, true, true);
                        clearPreparedAction();
                        didSomething = true;
                    }
                    else return false;
                }


            // The action or use path needs either actions allowed in an actor inventory, or an
            // item type allowed in the stash.
            if ((canUseItemActions && isInActorInventory) || itemTypeAllowsUseInStash)
            {
                if (iType.action != "")
                {
                    if (canActor(actor, true, false))
                    {
                        // Accessories only act from slots 2 to 5 and armour only from slot 2,
                        // while other categories act from any slot. Example: an accessory in slot
                        // 6 does nothing here.
                        if ((iType.itemCategory != ItemType.ItemCategory.accessory || (slot > 1 && slot < 6)) &&
                            (iType.itemCategory != ItemType.ItemCategory.armor || slot == 2))
                        {
                            prepareToCastAction(actor, iType.action, i, slot);
                            didSomething = true;
                        }
                    }
                    else
                    {
                        // The actor can't act. The message is shown only in combat mode.
                        if (ZoneManager.I.combatMode) UIManager.I.addDamageNumber("ALREADY ACTED", -Vector2.One);
                    }
                }
                else if (triggerUseReaction && canActor(actor, false, false, true))
                {
                    // Without an actor ID the reaction happens at (0, 0). Otherwise it happens at
                    // the actor's position.
                    int x = 0, y = 0;

                    if (actor != "")
                    {
                        x = (int)ZoneManager.I.getActor(actor, false, false, false, false).position.X;
                        y = (int)ZoneManager.I.getActor(actor, false, false, false, false).position.Y;
                    }
                    if (i.react(Element.use, x, y, true, actor))
                    {

                        didSomething = true;
                        // A successful use costs the actor an action unless the item has
                        // canUseWithoutConsumingAction.
                        if (!i.hasSpecialProperty(ItemType.specialProperty.canUseWithoutConsumingAction)) combat_itemManip(ZoneManager.I.getActor(actor, false, false, false, false).inventory);
                    }
                }
            }
            // Container items toggle their window, and didSomething is set even when a locked
            // container stays shut.
            if (iType.special.Contains(ItemType.specialProperty.container))
            {
                didSomething = true;
                // -100 from getContainerUIIndex means the container has no open window.
                if (getContainerUIIndex(i.container) != -100) closeContainerUI(i.container);
                else if (currentMode == gameMode.build ||
                    !i.hasSpecialProperty(ItemType.specialProperty.lockedContainer))
                {
                    // The window opens at the mouse, or at the button cursor in item mode.
                    Vector2 sliderWindowCoords = ControlsManager.I.mousePos();
                    if (buttonCursor_itemMode) sliderWindowCoords = buttonCursorAt;
                    // Outside build mode, a draw-random container moves one random item into held
                    // items instead of opening.
                    if (i.hasSpecialProperty(ItemType.specialProperty.container_drawRandomItem) && currentMode != gameMode.build)
                        heldItems.addItem(i.container.removeRandomItem(), -1, true);
                    else openContainerUI(i.container, "", null, sliderWindowCoords, false, false, false, true, true, false, true, true);
                }
            }
            return didSomething;
        }
        /// <summary>
        /// Each frame this decides whether to auto-open party inventories and the side stash. It
        /// shows them while the player carries an item that fits, or hovers or pins the quickslot
        /// edges, as long as the cursor is not over the left-hand panel area. When that reason ends
        /// it closes them.
        /// </summary>
        void inventoryView(Actor actor)
        {
            #region sanity check
            // There is nothing to manage without a fully controllable actor, and none of this runs
            // in combat.
            if (actor == null) return;
            if (!actor.canControlFullyIfControllable) return;

            if (currentMode == gameMode.combat) return;
            #endregion
            #region draw inventory window when holding item and visa versa

            #region mouse
            bool showInventoryWhileCarrying_locationMouse_doesNotOverStashOrCharacter = true;
            float inventory_autoMode_leftSideBuffer = 126;
            float inventory_autoMode_leftSideBuffer_2 = inventory_autoMode_leftSideBuffer;
            float inventory_autoMode_leftSideBuffer_height = Game1.screenRectangle.Height;
            // After the increment this counts party actors minus one, leaving out the main player.
            int numberOfInventoriesToDraw = Game1.currentGameState.partyActors.Count - 2;
            int inventoriesOpenTopScreenLimit = 3;

            numberOfInventoriesToDraw++;//uncount main player
            // Panels stack three per column. Extra panels form a second column, so the blocked
            // area widens to 256 px but only down to the extra rows. Example: 6 party actors give
            // 5 panels, 2 over the limit, so the height is 252 and the area between 126 and 256 px
            // is blocked only above Y 252.
            if (numberOfInventoriesToDraw > inventoriesOpenTopScreenLimit)
            {
                inventory_autoMode_leftSideBuffer_2 = 256;
                inventory_autoMode_leftSideBuffer_height = ((numberOfInventoriesToDraw - inventoriesOpenTopScreenLimit) * 126);
            }
            // With a mouse, a cursor inside the panel area stops the panels from opening while
            // carrying.
            if (!ControlsManager.I.lastInteractionWasPad)
                if (ControlsManager.I.mousePos().X < inventory_autoMode_leftSideBuffer_2)
                    if (ControlsManager.I.mousePos().X < inventory_autoMode_leftSideBuffer ||
                        ControlsManager.I.mousePos().Y < inventory_autoMode_leftSideBuffer_height)
                        showInventoryWhileCarrying_locationMouse_doesNotOverStashOrCharacter = false;
            // With a pad, the flag is also cleared when the button cursor is in the leftmost 126
            // px, or when any button is selected.
            if (ControlsManager.I.lastInteractionWasPad && buttonCursorAt.X < inventory_autoMode_leftSideBuffer && buttonCursorMode)
                showInventoryWhileCarrying_locationMouse_doesNotOverStashOrCharacter = false;
            if (ControlsManager.I.lastInteractionWasPad && buttonCursor_button != null)
                showInventoryWhileCarrying_locationMouse_doesNotOverStashOrCharacter = false;


            #endregion
            #region autoHide
            float hideQuickslots_leftRightbuffer = 8;
            bool autoHideQuickslots_locationMouse = false;
            // The mouse counts as hovering within 8 px of the left edge above the character stats
            // window, or of the right edge above the side stash's bottom plus 8.
            if (ControlsManager.I.mousePos().X < hideQuickslots_leftRightbuffer && ControlsManager.I.mousePos().Y < charStatsWindow.position.Y ||
                (ControlsManager.I.mousePos().X > Game1.screenRectangle.Width - hideQuickslots_leftRightbuffer && ControlsManager.I.mousePos().Y < sideStash.position.Y + sideStash.size.Y + 8))
                autoHideQuickslots_locationMouse = true;
            // Hovering is ignored with a pad or after a window interaction. Pinning forces the
            // flag on.
            autoHideQuickslots_locationMouse = !ControlsManager.I.lastInteractionWasPad && autoHideQuickslots_locationMouse && !windowInteracted;
            if (pinAutoInventoryOpen) autoHideQuickslots_locationMouse = true;
            #endregion
            #region touch version
            // In pad item mode, when not examining or already in auto mode, panels are kept open
            // while the player is more than 3 tiles from the zone's right edge.
            if (ControlsManager.I.lastInteractionWasPad && buttonCursor_itemMode && (!examineMode || inventory_autoMode))
                if (ZoneManager.I.getPlayer().position.X < ZoneManager.I.z.sizeX - 3) autoHideQuickslots_locationMouse = true;

            // An interaction delay cancels the hover flag, even when the panels are pinned.
            if (delay_preventInteraction > 0) autoHideQuickslots_locationMouse = false;
            #endregion
            #endregion
            #region open and close all
            // In cutscenes, or with no one but the player in the party, everything closes and the
            // pin is cleared.
            if (ZoneManager.I.cutsceneMode || Game1.currentGameState.partyActors.Count <= 1)
            {
                closeAutoInventories(true);
                
            }
            else
            if (showInventoryWhileCarrying_locationMouse_doesNotOverStashOrCharacter || autoHideQuickslots_locationMouse)
            {
                // Carrying means items are held outside button-cursor item mode. Edge hover is
                // also treated as carrying.
                bool actorCarryingItem = (heldItems.numOfItem("", false, false) > 0 && !buttonCursor_itemMode) || autoHideQuickslots_locationMouse;
                if (actorCarryingItem)
                {
                    // Panels open only if the first held item fits in this actor's inventory, or
                    // on hover.
                    if ((heldItems.getItem(0) != null &&
                        actor.inventory.canItemFit(heldItems.getItem(0))) ||
                        autoHideQuickslots_locationMouse)
                    {
                        // The layout runs only when the actor's inventory window is not already
                        // open.
                        if (!isContainerOpen(actor))
                        {
                            // The position walks down in steps of 132 px. After three panels it
                            // moves 132 px right and returns to the top.
                            Vector2 subcontainerUIDrawPos = Vector2.Zero;
                            int numberOfDrawnSubInCurrentRow = 0, totalNumberOfDrawnSubInCurrentRow = 0, inTotal = 0;
                            List<ContainerUI> leftSideInventories = new List<ContainerUI>();
                            foreach (Actor pa in Game1.currentGameState.partyActors)
                            {
                                // Party actors that can't carry items get no panel and take no
                                // grid position.
                                if (!Data.actorTypes_array[pa.actorTypeIDnum].canCarryItemsOrWeapons)
                                {
                                    continue;
                                }
                                    // Each panel opens 130 px to the left of its place and is
                                    // tweened in with a duration of 1200.
                                    int subUIindex = openContainerUI(pa.inventory, pa.ID, null, subcontainerUIDrawPos + new Vector2(-130, 0), true,
                                        false, true, false, false, false, false, false, true);
                                ContainerUI subUI = containerUIs[subUIindex];
                                UIManager.I.tween(subUI, 1200, subcontainerUIDrawPos);
                                subcontainerUIDrawPos.Y += 132;
                                // The links treat slots _0 to _8 as a 3x3 grid. Only the first
                                // panel ever drawn gets its top row pointing up to itself, because
                                // this counter is never reset.
                                if(totalNumberOfDrawnSubInCurrentRow==0)
                                {
                                    subUI.uiPartsDict[subUI.name + "_0"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)] = subUI.uiPartsDict[subUI.name + "_0"];
                                    subUI.uiPartsDict[subUI.name + "_1"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)] = subUI.uiPartsDict[subUI.name + "_1"];
                                    subUI.uiPartsDict[subUI.name + "_2"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)] = subUI.uiPartsDict[subUI.name + "_2"];
                                }
                                // Panels in the first column point left from their left-hand slots
                                // to themselves.
                                if(inTotal==0)
                                {
                                    subUI.uiPartsDict[subUI.name + "_0"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)] = subUI.uiPartsDict[subUI.name + "_0"];
                                    subUI.uiPartsDict[subUI.name + "_3"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)] = subUI.uiPartsDict[subUI.name + "_3"];
                                    subUI.uiPartsDict[subUI.name + "_6"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)] = subUI.uiPartsDict[subUI.name + "_6"];
                                }
                                numberOfDrawnSubInCurrentRow++;
                                totalNumberOfDrawnSubInCurrentRow++;
                                if (numberOfDrawnSubInCurrentRow >= inventoriesOpenTopScreenLimit)
                                {
                                    subcontainerUIDrawPos.X += 132;
                                    subcontainerUIDrawPos.Y = 0;
                                    numberOfDrawnSubInCurrentRow = 0;
                                    inTotal++;
                                }
                                // Each panel's top row links up to the previous panel's bottom row
                                // and back down. The first panel of a new column therefore links
                                // to the last panel of the previous column.
                                if (leftSideInventories.Count > 0)
                                {
                                    ContainerUI precedingInventoryToLinkTo = leftSideInventories[leftSideInventories.Count - 1];
                                    subUI.uiPartsDict[subUI.name + "_0"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)]
                                        = precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_6"];
                                    subUI.uiPartsDict[subUI.name + "_1"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)]
                                        = precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_7"];
                                    subUI.uiPartsDict[subUI.name + "_2"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)]
                                        = precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_8"];

                                    precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_6"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)]
                                        = subUI.uiPartsDict[subUI.name + "_0"];
                                    precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_7"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)]
                                        = subUI.uiPartsDict[subUI.name + "_1"];
                                    precedingInventoryToLinkTo.uiPartsDict[precedingInventoryToLinkTo.name + "_8"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)]
                                        = subUI.uiPartsDict[subUI.name + "_2"];

                                    // Panels from the fourth on link sideways to the panel three
                                    // places earlier, the same row one column left. Example: the
                                    // fifth panel links to the second.
                                    if (leftSideInventories.Count >= inventoriesOpenTopScreenLimit)
                                    {
                                        ContainerUI inventoryOverTopTarget = leftSideInventories[leftSideInventories.Count - inventoriesOpenTopScreenLimit];
                                        subUI.uiPartsDict[subUI.name + "_0"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)]
                                        = inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_2"];
                                        subUI.uiPartsDict[subUI.name + "_3"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)]
                                            = inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_5"];
                                        subUI.uiPartsDict[subUI.name + "_6"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(-1, 0)]
                                            = inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_8"];

                                        inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_2"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(1, 0)]
                                        = subUI.uiPartsDict[subUI.name + "_0"];
                                        inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_5"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(1, 0)]
                                            = subUI.uiPartsDict[subUI.name + "_3"];
                                        inventoryOverTopTarget.uiPartsDict[inventoryOverTopTarget.name + "_8"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(1, 0)]
                                            = subUI.uiPartsDict[subUI.name + "_6"];
                                    }
                                }

                                leftSideInventories.Add(subUI);
                            }
                            // The side stash slides in from the right edge unless a stash, cargo
                            // or actor page is open or the quickslots are hidden.
                            if (!isStashCargoOrActorPageContainerOpen() && !hideQuickslots)
                            {
                                subcontainerUIDrawPos = new Vector2(Game1.screenRectangle.Width - sideStash.size.X + 2, sideStash.position.Y);
                                // If the stash was not already auto-shown, it starts just off
                                // screen. A new tween starts only when none is running.
                                if (!stash_autoMode) sideStash.position.X = Game1.screenRectangle.Width;
                                if (!UIManager.I.doesTweenExist(sideStash))
                                    UIManager.I.tween(sideStash, 1400, subcontainerUIDrawPos);
                                sideStash.visible = true;
                                stash_autoMode = true;
                            }

                            inventory_autoMode = true;
                        }
                    }
                }

                // Auto-opened panels close once hover or pinning ends, the mouse is off the side
                // stash, and nothing is held. The pin is left as it is.
                if (inventory_autoMode && !autoHideQuickslots_locationMouse && !UIManager.I.isMouseOverWindow(sideStash))
                    if (!(heldItems.numOfItem("", false, false) > 0))
                    {
                        closeAutoInventories(false);
                    }
            }
            #endregion
        }
        /// <summary>
        /// Closes the inventory window of every party actor, including windows opened by other
        /// means, and clears auto mode. It also hides the auto-shown side stash off screen and
        /// stops its tween. Callers choose whether the pin is also cleared.
        /// </summary>
        void closeAutoInventories(bool set_pinAutoInventoryOpen_false = true)
        {
            foreach (Actor p in Game1.currentGameState.partyActors)
                closeContainerUI(p.inventory);
            inventory_autoMode = false;
            if (set_pinAutoInventoryOpen_false)
                pinAutoInventoryOpen = false;
            if (stash_autoMode)
            {
                sideStash.position.X = Game1.screenRectangle.Width;
                sideStash.visible = false;
                stash_autoMode = false;
                UIManager.I.cancelTween(sideStash);
            }


        }

    }
}
