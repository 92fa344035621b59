/*
 * Holds items in a fixed-length slot array, where a null entry is an empty slot, and handles
 * adding, stacking, removing, counting, sorting and drawing them. Adding goes through canItemFit
 * (property filter, game-mode bypasses, weight and volume limits), then getFirstEmptySlot to pick
 * a slot, which either stores the item or merges its quantity into a matching stack. Removal
 * methods split or move stacks, treating a quantity of -2 as "half" when requested and an item
 * quantity of -2 as endless supply. Several methods recurse into items that carry their own
 * container, so counts, values and item lists include nested contents.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteFontPlus;
using Tactics;
using Steamworks;

namespace Tactics
{
    /// <summary>
    /// Slot-based inventory that is itself an Item, so a container can sit inside another
    /// container's slot.
    /// </summary>
    public class Container : Item
    {
        /// <summary>
        /// Fixed-length slot array; its length is the capacity and is never resized here, and null
        /// marks an empty slot.
        /// </summary>
        public Item[] items;
        /// <summary>
        /// Limit checked in canItemFit with &gt;=, so an item whose weight would bring the total
        /// exactly to this value is rejected.
        /// </summary>
        public float maxWeight = 100000;
        public float maxVolume = 100000;
        /// <summary>
        /// When true, canItemFit accepts any item that passed the property filter and slot check,
        /// skipping the weight and volume limits.
        /// </summary>
        bool canContainAnything = false;
        /// <summary>
        /// In an endless-stock container addItem refuses an ID already present, and the int
        /// removeItem overload hands out copies without lowering the stored quantity.
        /// </summary>
        public bool infiniteStock = false;
        /// <summary>
        /// Forces trade-mode drawing in DrawContents and makes dumpContainerIntoMe do nothing
        /// outside build mode.
        /// </summary>
        public bool shopContainer = false;
        public bool buyContainer = false;

        /// <summary>
        /// Running totals compared against maxWeight and maxVolume in canItemFit; the clone
        /// constructor carries them over.
        /// </summary>
        float currentWeight = 0;
        float currentVolume = 0;

        public string style = "";
        public string bgColor = "";

        /// <summary>
        /// Suffix of the background texture drawn behind the first two slots when inventory icons
        /// are on.
        /// </summary>
        public string handstyle = "hand";

        /// <summary>
        /// A value other than none restricts the container to items carrying that special property.
        /// </summary>
        public ItemType.specialProperty canOnlyContainItemsWithThisProperty = ItemType.specialProperty.none;
        
        /// <summary>
        /// Builds an empty container with the given number of slots; maxWeight keeps its field
        /// default.
        /// </summary>
        public Container(string ID = "", int capacity = 9, float maxVolume = 100000, bool canContainAnything = false, bool infiniteStock = false, bool shopContainer = false):base("gp",-1,-1,null)
        {
            this.ID = ID;
            // A container always counts as a single item and starts unburied.
            quantity = 1;
            buried = false;
            this.maxVolume = maxVolume;
            this.canContainAnything = canContainAnything;
            this.infiniteStock = infiniteStock;
            this.shopContainer = shopContainer;
            items = new Item[capacity];
        }
        /// <summary>
        /// The new slot array is a fresh array, but Array.CopyTo copies element references, so both
        /// containers share the same Item objects.
        /// </summary>
        public Container(Container cloneFrom) : base("gp", -1, -1, null)
        {
            this.ID =cloneFrom.ID;
            this.style = cloneFrom.style;
            this.quantity = 1;
            this.buried = false;
            this.canContainAnything = cloneFrom.canContainAnything;
            this.shopContainer = cloneFrom.shopContainer;
            this.infiniteStock = cloneFrom.infiniteStock;
            this.maxWeight = cloneFrom.maxWeight;
            this.maxVolume = cloneFrom.maxVolume;
            this.currentWeight = cloneFrom.currentWeight;
            this.currentVolume = cloneFrom.currentVolume;
            this.items = new Item[cloneFrom.items.Length];
            cloneFrom.items.CopyTo(items, 0);
        }
        /// <summary>
        /// Builds a container from key/value data, such as the pairs ToString writes.
        /// </summary>
        public Container(Dictionary<string, string> v):base("gp", -1, -1, null)
        {
            // Filling happens first, so the enum and slot handling that follow overwrite whatever
            // it set for those members.
            DataManager.createObjectFromDict(this, v);
            quantity = 1;
            buried = false;

            // Enum.Parse throws if the stored text is not a name of the special-property enum.
            if (v.ContainsKey("canOnlyContainItemsWithThisProperty")) canOnlyContainItemsWithThisProperty = (ItemType.specialProperty)Enum.Parse(typeof(ItemType.specialProperty), v["canOnlyContainItemsWithThisProperty"]);

            // "capacity" is required; a missing key or non-numeric value throws before any slot is
            // filled.
            int ItemLength = int.Parse(v["capacity"]);
            items = new Item[ItemLength];
            //run through Keys and convert them into items
            string itemKey, quantityKey;
            // Slot j is filled only when an "item{j}" key exists, for example "item3" with
            // quantity "q3"; a present item key without its "q" key throws.
            for (int j = 0; j < ItemLength; j++)
            {
                itemKey = "item" + j.ToString();
                quantityKey = "q" + j.ToString();
                if (v.ContainsKey(itemKey)) items[j] = new Item(v[itemKey], int.Parse(v[quantityKey]), -1f, null);
            }
        }


        /// <summary>
        /// Queues draw commands for each slot in a grid starting at drawPt, optionally centered,
        /// with optional background icons, grid tiles, highlight lines to open container windows,
        /// and a list layout. Slots before startAtItemNum are skipped without moving the draw
        /// position.
        /// </summary>
        public void DrawContents(Vector2 drawPt, Color color, float scale, float depth, int itemsPerRow, Vector2 spacing, bool centerAroundDrawPt = false, bool drawInventoryBgIcons = false, bool drawQuantityNumbers = true, int slotOffsetOnFirstRow = 0, bool drawGrid = false, int maxItemsToDraw = -1, string drawTextureBehindItems = "",int startAtItemNum = 0, bool drawListMode = false)
        {
            int ItemDrawnCounter = 0;
            Vector2 screenPt;
            // Centering counts only occupied slots, then shifts the origin by half the grid
            // extent.
            if (centerAroundDrawPt)
            {
                foreach (Item i in items)
                    if (i != null)
                        ItemDrawnCounter++;
                // With 5 items and 3 per row, the width term is (3 - 1) tile widths times scale
                // plus one spacing.X, and the height term uses (5 - 1) / 3 = 1 row step.
                float t1 = (Math.Min(ItemDrawnCounter, itemsPerRow) - 1) * Game1.tileVector2.X * scale + spacing.X;
                float t2 = ((ItemDrawnCounter - 1) / itemsPerRow) * Game1.tileVector2.Y * scale + spacing.Y;
                drawPt.X -= t1 / 2;
                drawPt.Y -= t2 / 2;
            }

            screenPt = drawPt;
            // The first row can start several slots in; the offset is cleared after the first
            // wrap.
            screenPt.X+= (Game1.tileVector2.X * scale + spacing.X) * slotOffsetOnFirstRow;

            // The counter restarts and from here advances once per slot, occupied or not, so
            // inside the loop it equals the slot index.
            ItemDrawnCounter = 0;
            int slotcounter = 0;

            // Shop containers always draw as in trade mode, whatever the global flag says.
            bool draw_tradeMode = Globals.tradeMode;
            if(shopContainer) draw_tradeMode = true;
            foreach (Item i in items)
            {
                // Skipped slots advance only the counter, not the draw position, so drawing begins
                // at slot startAtItemNum in the first grid cell.
                if (ItemDrawnCounter < startAtItemNum)
                {
                    ItemDrawnCounter++;
                }
                else
                {
                    if (i != null)
                    {
                        if(drawListMode) i.Draw_listMode(screenPt, Color.White, scale, depth, buyContainer, true);
                        else
                          i.Draw(screenPt,-1,-1,Color.White, scale, scale, depth, 9999, true, drawQuantityNumbers,true,true, draw_tradeMode,buyContainer);
                        // For an item holding a container whose window is open, the slot gets a
                        // highlight and two faint lines link it to that window's bottom corners.
                        if (i.hasSpecialProperty(ItemType.specialProperty.container))
                        {
                            // A result of -1 means no window is open for this item's container.
                            int containerIndex = InputManager.I.getContainerUIIndex(i.container);
                            if (containerIndex > -1)
                            { 
                                // Small depth offsets from the item's depth layer the highlight,
                                // background icons, grid, row highlight and the optional texture
                                // relative to each other.
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_itemSlotHighlight", screenPt, null, color, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth - 0.00000006f, "", "", "", false));
                                Vector2 corner1 = new Vector2(InputManager.I.containerUIs[containerIndex].position.X, InputManager.I.containerUIs[containerIndex].position.Y + InputManager.I.containerUIs[containerIndex].size.Y);
                                Vector2 corner2 = new Vector2(InputManager.I.containerUIs[containerIndex].position.X + InputManager.I.containerUIs[containerIndex].size.X, InputManager.I.containerUIs[containerIndex].position.Y + InputManager.I.containerUIs[containerIndex].size.Y);
                                Color edgeHighlightColor = Color.White*0.3f;
                                // The lines are skipped for slots whose y position is at or below
                                // the screen's bottom edge.
                                if (screenPt.Y < Game1.screenRectangle.Height)
                                {
                                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(corner1, screenPt - Game1.tileVector2, 1, edgeHighlightColor, 0.090f, -1));
                                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(corner2, screenPt + new Vector2(Game1.tileSize,-Game1.tileSize), 1, edgeHighlightColor, 0.090f, -1));
                                }
                            }
                        }
                    }

                    // Background icons mark equipment slots: 0 and 1 hands (slot 1 mirrored), 2
                    // armor, 3 to 5 accessories; other slots get none.
                    if (drawInventoryBgIcons)
                    { 
                        string bgIconTexture = "bg_invIcon_";
                        // Hand slots use a texture named after handstyle, for example
                        // "bg_invIcon_hand" with the default value.
                        string bgIconTextureHand = "bg_invIcon_" + handstyle;
                        Color bgColor = color * .5f;
                        if (ItemDrawnCounter == 0) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(bgIconTextureHand, screenPt, null, bgColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                        else
                        {
                            if (ItemDrawnCounter == 1) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(bgIconTextureHand, screenPt, null, bgColor, 0f, Game1.tileCenter, scale, SpriteEffects.FlipHorizontally, depth + 0.00000006f, "", "", "", false));
                            else if (ItemDrawnCounter == 2) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(bgIconTexture + "armor", screenPt, null, bgColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                            else if (ItemDrawnCounter == 3 || ItemDrawnCounter == 4 || ItemDrawnCounter == 5) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(bgIconTexture + "accessory", screenPt, null, bgColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                        }
                    }
                    // The grid tile is faint by default and brighter when the slot holds an item
                    // of the category that slot is meant for.
                    if (drawGrid)
                    {
                        Color gridColor = new Color(0.05f, 0.05f, 0.05f, 0.1f);
                        if (drawInventoryBgIcons && i != null)
                        {
                            if ((ItemDrawnCounter == 0 || ItemDrawnCounter == 1) && i.isOfCategory(ItemType.ItemCategory.weapon)) gridColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                            if (ItemDrawnCounter == 2 && (i.isOfCategory(ItemType.ItemCategory.armor) || i.isOfCategory(ItemType.ItemCategory.accessory))) gridColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                            if (ItemDrawnCounter == 3 && i.isOfCategory(ItemType.ItemCategory.accessory)) gridColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                            // Slot 4 is brightened only when slot 3 is empty or holds a different
                            // ID, so a duplicate accessory stays faint; slot 5 checks both slots 3
                            // and 4 the same way.
                            if (ItemDrawnCounter == 4 && i.isOfCategory(ItemType.ItemCategory.accessory)) if (items[3] == null || items[3].ID != items[4].ID) gridColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                            if (ItemDrawnCounter == 5 && i.isOfCategory(ItemType.ItemCategory.accessory)) if ((items[3] == null || items[3].ID != items[5].ID) && (items[4] == null || items[4].ID != items[5].ID)) gridColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                        }
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_containerGrid", screenPt, null, gridColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                        // List mode adds one horizontal divider and two vertical ones, with the
                        // second position depending on whether value is shown first.
                        if (drawListMode)
                        {
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_containerGrid_divider_horiz", screenPt + new Vector2(Game1.tileSize * scale, 0), null, gridColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_containerGrid_divider", screenPt + new Vector2(121*scale, 0), null, gridColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                            if (Globals.CONTAINER_LIST_DRAW_VALUE_FIRST) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_containerGrid_divider", screenPt + new Vector2(163 * scale, 0), null, gridColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                            else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_containerGrid_divider", screenPt + new Vector2(146 * scale, 0), null, gridColor, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
                        }
                        // A highlighted item gets a dark rectangle over its slot, widened to cover
                        // the list columns in list mode.
                        if (i != null)
                            if (i.highlight)
                            {
                                Rectangle slotRect = new Rectangle((int)(screenPt.X - Game1.tileSize*scale/2), (int)(screenPt.Y - Game1.tileSize * scale/2), (int)(Game1.tileSize * scale), (int)(Game1.tileSize * scale));
                                if (drawListMode) slotRect.Width += (int)(176 * scale);
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", slotRect, null, Globals.UI_parchmentDarkest, 0f, Vector2.Zero, SpriteEffects.None, depth + 0.00000012f, "", "", "", false));
                            }
                    }
                    if (drawTextureBehindItems != "")
                    {
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(drawTextureBehindItems, screenPt, null, Color.White, 0f, Game1.tileCenter, scale, SpriteEffects.None, depth + 0.0000006f, "", "", "", false));
                    }
                    // Position advances one cell per slot, occupied or not, so empty slots leave
                    // gaps.
                    slotcounter++;
                    ItemDrawnCounter++;

                    screenPt.X += (Game1.tileVector2.X * scale + spacing.X);
                    // With itemsPerRow 4 and offset 1, after 3 slots 3 + 1 is no longer under 4,
                    // so the row wraps, slotcounter drops to 0 and later rows use the full width.
                    if (!(slotcounter + slotOffsetOnFirstRow < itemsPerRow))
                    {
                        slotcounter -= itemsPerRow - slotOffsetOnFirstRow;
                        slotOffsetOnFirstRow = 0;
                        screenPt.X = drawPt.X;
                        screenPt.Y += (Game1.tileVector2.Y * scale + spacing.Y);
                    }
                    // Because the counter includes skipped slots, this stops at slot index
                    // maxItemsToDraw rather than after that many drawn slots.
                    if (maxItemsToDraw != -1 && !(ItemDrawnCounter < maxItemsToDraw)) return;
                }
            }
            
        }

        ////
        /// Modifying Items in container
        ////
        public bool addItem(Item item, int tryThisSlotFirst = -1, bool checkResetRotAndOffset = true)
        {
            //check if i can contain it
            if (!canItemFit(item)) return false;

            //if i have an infinite stock, and already have an instance of it, return
            if (infiniteStock) if (getItem(item.ID) != null) return false;

            //find index of empty slot
            int index = getFirstEmptySlot(item, tryThisSlotFirst);

            //couldn't find one? return false
            if (index == -1) return false;

            //reset
            if (checkResetRotAndOffset) if (InputManager.I.currentMode != InputManager.gameMode.build || this != InputManager.I.heldItems)
            {
                // Offset and rotation are kept only when in build mode and this container is the
                // held-items container.
                item.offset = Vector2.Zero;
                item.rot = 0;
            }

            //if the item is stackable, but not our slot
            if (Data.itemTypes[item.ID].stackable && item.canStack())
                if (items[index] != null && items[index].ID == item.ID)
                {
                    // Merging into an existing stack adds the quantity; the passed item object
                    // itself is not stored.
                    items[index].quantity += item.quantity;
                    return true;
                }

            //if we have a slot & can't stack it:
            if (index < items.Length)
            {
                // Otherwise the item object itself occupies the empty slot.
                items[index] = item;
                return true;
            }
            return false;
        }

        /// <summary>
        /// continues trying to add items even if an item fails to be added    
        /// </summary>
        public bool addItems(List<Item> items, bool checkResetRotAndOffset = true)
        {
            // Every item is tried even after a failure, so some may be added while the result is
            // false.
            bool success = true;
            //run through each item, if it fails to be added to a slot, keep going, result in false at end
            foreach (Item i in items)
                if (!addItem(i, -1, checkResetRotAndOffset)) success = false;
            return success;

        }

        /// <summary>
        /// Check if i can contain this item //volume & container compatibility //if empty acceptable slot
        /// (given an empty slot when i'm being taken from anywhere, volume isn't a factor)
        /// </summary>
        /// <returns></returns>
        public bool canItemFit(Item item, bool checkForUsableSlot = false)
        {
            //returns true if we want to add it, but doesn't result in a quantity check somewhere
            if (item == null) return false;
            // While loading after the first game load, any non-null item fits, skipping the
            // property filter, slot check and limits.
            if (Game1.firstGameLoaded && InputManager.I.loading) return true;

            //cant handle this item&
            if (canOnlyContainItemsWithThisProperty != ItemType.specialProperty.none && !item.hasSpecialProperty(canOnlyContainItemsWithThisProperty)) return false;

            //no empty or stackable slots
            if (checkForUsableSlot) if (getFirstEmptySlot(item) == -1) return false;

            // In build mode the limits are skipped, but only after the property filter and
            // optional slot check have passed.
            if (Game1.firstGameLoaded && InputManager.I.currentMode == InputManager.gameMode.build) return true;
            if (canContainAnything) return true;

            //if we're a shopping bagpack&
            if (item.hasSpecialProperty(ItemType.specialProperty.shopContainer)) return true;

            //if the weight/volume exceed max
            if (Data.itemTypes[item.ID].weight + currentWeight >= maxWeight) return false;
            // Example: with maxVolume 100 and current volume 95, an item of volume 5 gives 100 >=
            // 100 and is rejected.
            if (Data.itemTypes[item.ID].volume + currentVolume >= maxVolume) return false;
            return true;
        }

        /// <summary>
        /// If i have another item of this category in my equipment categories ("armor","accessories"),
        /// </summary>
        /// <returns></returns>
        public bool anyItemsOfEquipmentCategoryEquipped(bool checkHands, int excludeSlot, string exclusiveEquipmentCategory)
        {
            // An empty category never counts as equipped.
            if (exclusiveEquipmentCategory == "") return false;
            // Scans only the first six slots, the hand, armor and accessory positions, so the
            // container needs at least six slots.
            for (int i = 0; i < 6; i++)
            {
                // Slots 0 and 1 are the hand slots and are skipped unless checkHands is set.
                if (!checkHands && i < 2)
                {
                    continue;
                }
                // excludeSlot lets a caller ignore the slot being replaced, so an item does not
                // block itself.
                if (i == excludeSlot)
                {
                    continue;
                }
                if (items[i] != null)
                {
                    if (Data.itemTypes_array[items[i].IDnum].exclusiveEquipmentCategory == exclusiveEquipmentCategory)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        ////
        /// Getting index for slots in this container
        /// closest to an anchor slot
        ////
        public int getFirstEmptySlot(Item item, int tryThisSlotFirst = -1)
        {
            //index on which to start search, default to 0
            int i = tryThisSlotFirst;
            // Without a preferred slot the search starts at slot 0.
            if (tryThisSlotFirst == -1) i = 0;

            //if the item is stackable, and can0t stack, 
            if (tryThisSlotFirst == -1)
                if (Data.itemTypes[item.ID].stackable && item.canStack())
                {
                    //check to see if any matching items are stored already
                    for (int inc = 0; inc < items.Length; inc++)
                    {
                        if (items[i] != null)
                        {
                            if (items[i].ID == item.ID)
                            {
                                return i;
                            }
                        }
                        // Index wraps around so the loop visits each slot exactly once.
                        i++;
                        if (i >= items.Length) i = 0;
                    }
                }

            // Second pass starts at the preferred slot and wraps; with 9 slots and a start of 7 it
            // visits 7, 8, 0 through 6, returning the first empty slot or matching stack.
            i = tryThisSlotFirst;
            if (tryThisSlotFirst == -1) i = 0;
            //if we can0t stack it, first we look for an empty slot
            for (int inc = 0; inc < items.Length; inc++)
            {
                if (items[i] == null || 
                    (Data.itemTypes[item.ID].stackable && item.canStack() && items[i].ID == item.ID))
                {
                    return i;
                }
                i++;
                if (i >= items.Length) i = 0;
            }
            // -1 means every slot is occupied by something this item cannot stack onto.
            return -1;
        }

        /// <summary>
        /// used in buri/buy menus, where we show the smaller menus near bottom of screen
        /// first it wants to stack an item, if it can 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="tryThisSlotFirst"></param>
        /// <returns></returns>
        public int getLastEmptySlot(Item item, int tryThisSlotFirst = -1, int ignoreThisSlot = -1)
        {
            // The stacking pass is the same forward search as getFirstEmptySlot and ignores
            // ignoreThisSlot.
            int i = tryThisSlotFirst;
            if (tryThisSlotFirst == -1) i = 0;

            if (tryThisSlotFirst == -1)
                if (Data.itemTypes[item.ID].stackable && item.canStack())
                {
                    for (int inc = 0; inc < items.Length; inc++)
                    {
                        if (items[i] != null)
                        {
                            if (items[i].ID == item.ID)
                            {
                                return i;
                            }
                        }
                        i++;
                        if (i >= items.Length) i = 0;
                    }
                }

            i = tryThisSlotFirst;
            // Without a preferred slot the empty-slot search starts from the last slot and walks
            // backward; with 9 slots it checks 8, 7 down to 0.
            if (tryThisSlotFirst == -1) i = items.Length-1;
            //if we can0t stack it, first we look for an empty slot
            for (int inc = 0; inc < items.Length; inc++)
            {
                // ignoreThisSlot is skipped only in this backward pass, letting a caller leave out
                // the slot an item is leaving.
                if (i != ignoreThisSlot)
                if (items[i] == null ||
                    (Data.itemTypes[item.ID].stackable && item.canStack() && items[i].ID == item.ID))
                {
                    return i;
                }
                i--;
                // Wraps from slot 0 back to the last slot so each slot is checked once.
                if (i <= -1) i = items.Length - 1;
            }
            return -1;
        }

        /// <summary>
        /// Moves items from another container into this one until one fails to fit.
        /// </summary>
        public void dumpContainerIntoMe(Container container)
        {
            // Shop containers refuse dumped items outside build mode.
            if (shopContainer && InputManager.I.currentMode != InputManager.gameMode.build) return;


            for (int i = 0; i < container.items.Length; i++)
            {
                if (container.items[i] != null)
                    if (addItem(container.items[i]))
                    {
                        // removeItem with default quantity takes the whole stack out of the
                        // source, whether addItem stored it or merged its quantity into a stack
                        // here.
                        container.removeItem(i);
                        //if we removed an item, we should continue at this index again
                        i--;
                    }
                    else
                    {
                        //check for inner containers inside ours, recursively
                        for (int j = 0; j < items.Length; j++)
                        {
                            // When an item does not fit, each unlocked nested container here gets
                            // a chance to take the rest of the source's items.
                            if (items[j] != null)
                                if (items[j].container != null)
                                    if (items[j].hasSpecialProperty(ItemType.specialProperty.container) && !items[j].hasSpecialProperty(ItemType.specialProperty.lockedContainer))
                                        items[j].container.dumpContainerIntoMe(container);
                        }
                        //no room!
                        break;
                    }
            }
        }

        /// <summary>
        /// pass in & - will check containers inside containers as well
        /// </summary>
        public int numOfItem(string ID = "", bool searchInContainers = false, bool add1PerSlotInsteadOfAddingQuantity = false)
        {
            // A quantity of -2 adds 999, and add1PerSlotInsteadOfAddingQuantity counts slots
            // instead of units.
            int num = 0;
            // An empty ID counts every item; for example a stack of 3 plus a bag holding two items
            // of quantity 1 gives 3 + 1 + 2 = 6.
            if (ID == "")
            {
                foreach (Item i in items)
                    if (i != null)
                    {
                        if (add1PerSlotInsteadOfAddingQuantity)
                            num += 1;
                        else
                        if (i.quantity <= -2) num += 999;
                        else num += i.quantity;
                        // Nested containers are counted whenever present, using the same ID
                        // filter.
                        if (i.container != null) num += i.container.numOfItem(ID, searchInContainers, add1PerSlotInsteadOfAddingQuantity);
                    }

            } else
            foreach (Item i in items)
                if (i != null)
                    if (i.ID == ID)
                {
                        // Only items matching the ID are counted, and only their own nested
                        // contents are searched.
                        if (add1PerSlotInsteadOfAddingQuantity)
                            num += 1;
                        else
                        if (i.quantity == -2) num += 999;
                        else num += i.quantity;
                        if (i.container != null) num += i.container.numOfItem(ID, searchInContainers, add1PerSlotInsteadOfAddingQuantity);
                    }
            return num;
        }
        /// <summary>
        /// Same counting rules as the ID overload, matching by special property instead.
        /// </summary>
        public int numOfItem(ItemType.specialProperty property, bool searchInContainers = false, bool add1PerSlotInsteadOfAddingQuantity = false)
        {
            int num = 0;
            foreach (Item i in items)
                if (i != null)
                    if (i.hasSpecialProperty(property))
                    {
                        if (add1PerSlotInsteadOfAddingQuantity)
                            num += 1;
                        else
                        if (i.quantity == -2) num += 999;
                        else num += i.quantity;
                        // The nested count uses the same property, so nested contents are matched
                        // by property.
                        if (i.container != null) num += i.container.numOfItem(property, searchInContainers, add1PerSlotInsteadOfAddingQuantity);
                    }
            return num;
        }

        /// <summary>
        /// Compares by reference, so an equal but separate Item object is not found.
        /// </summary>
        public bool hasItem(Item item)
        {
            for (int i = 0; i < items.Length; i++)
                    if (items[i] == item) return true;
            return false;
        }

        /// <summary>
        /// Returns the first item with this ID in slot order, or null.
        /// </summary>
        public Item getItem(string ID)
        {
            foreach (Item i in items)
                if (i != null)
                    if (i.ID == ID)
                        return i;
            return null;
        }

        /// <summary>
        /// Returns the last occupied slot's item when getLast is true, otherwise the first, or null
        /// if the container is empty.
        /// </summary>
        public Item getItem(bool getLast = true)
        {
            if (getLast)
            {
                for (int i = items.Length - 1; i >= 0; i--)
                    if (items[i] != null)
                    {
                        return items[i];
                    }
            }
            else
            {
                for (int i = 0; i < items.Length;i++)
                    if (items[i] != null)
                    {
                        return items[i];
                    }
            }
            return null;
        }
        /// <summary>
        /// Copies the slot's item through Item's copy constructor.
        /// </summary>
        public Item getItem_duplicate(int slot)
        {
            return new Item(getItem(slot));
        }

        public Item getItem(int slot)
        {
            // An index at or beyond capacity yields null; a negative index is not guarded.
            if (items.Length <= slot) return null;
            if (items[slot] != null)
            {
                return items[slot];
            }
            return null;
        }

        /// <summary>
        /// Returns the first slot holding this ID, or -1.
        /// </summary>
        public int getSlotOfItem(string ID)
        {
            int slot = -1;
            for (int i = 0; i < items.Length; i++)        
            {
                if (items[i] != null)
                    if (items[i].ID == ID)
                    {
                        slot = i;
                        break;
                    }
            }
            return slot;
        }
        /// <summary>
        /// Returns the slot holding this exact object, or -1.
        /// </summary>
        public int getSlotOfItem(Item item)
        {
            int slot = -1;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i]!= null)
                    if (items[i] == item)
                    {
                        slot = i;
                        break;
                    }
            }
            return slot;
        }
        /// <summary>
        /// Removes a quantity of an ID, drawing from several stacks in slot order when needed; -1
        /// takes every matching stack and -2 takes half of the first splittable stack.
        /// </summary>
        public Item removeItem(string ID, int quantity = -1)
        {
            Item itemReturned = null;
            for (int i = 0; i < items.Length; i++)
                if (items[i] != null)
                    if (items[i].ID == ID)
                    {
                        //if we want half and the stack can be split, remove half
                        if (quantity == -2 && !items[i].hasSpecialProperty(ItemType.specialProperty.stackCannotBeSplit))
                        {
                            //remove half
                            int negativeQuantityHalves = (int)Math.Ceiling((float)(items[i].quantity / 2f));
                            // Half is rounded up: a stack of 5 gives 3 and keeps 2, while a stack
                            // of 1 gives ceiling(0.5) = 1, so the whole item leaves the slot.
                            if (items[i].quantity == negativeQuantityHalves) { itemReturned = items[i]; items[i] = null; return itemReturned; }
                            items[i].quantity -= negativeQuantityHalves;
                            return new Item(items[i].ID, negativeQuantityHalves, -1, null);
                        }

                        //partially remove:
                        if (items[i].quantity > quantity && quantity > 0)
                        {
                            // Example: a request for 4 with stacks of 2 and 5; the first stack is
                            // taken whole, leaving 2 wanted, then the second drops to 3 and the
                            // returned item reaches 4.
                            items[i].quantity -= quantity;
                            if (itemReturned != null) { itemReturned.quantity += quantity; return itemReturned; }
                            return new Item(items[i].ID, quantity, -1, null);
                        }

                        //if i have an item stored & ths is a second, stack it
                        if (itemReturned == null) itemReturned = items[i];
                        else itemReturned.quantity += items[i].quantity;
                        // With quantity -1 the count never reaches zero, so every matching stack
                        // is collected.
                        if (quantity > -1) quantity -= items[i].quantity;

                        //empty our slot
                        items[i] = null;
                        if (quantity == 0) return itemReturned;
                    }
            return itemReturned;
        }

        /// <summary>
        /// returns an Item that contains the requested quantity, or returns an Item when -2 is specified.
        /// returns the first item with ths ID requested. should check to see quantity?
        /// removes an item from inventory
        /// </summary>
        /// <param name="itemNum"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public Item removeItem(int itemNum = -1, int quantity = -1)
        {
            // Removes from one slot: -1 picks the last occupied slot, quantity -1 takes the whole
            // stack, -2 takes half, and a positive value splits that many off.
            Item itemReturned = null;
            if (itemNum == -1)
            {
                //last slot first!
                for (int i = items.Length - 1; i >= 0; i--)
                    if (items[i] != null)
                    {
                        itemNum = i;
                        break;
                    }
                // An empty container gives null.
                if (itemNum == -1) return null;
            }
            // An index outside the array throws; an empty slot gives null.
            if (items[itemNum] != null)
            {
                //if we are removing an infinite quantity item, weapons and armor in a loot container, we want to copy & leave this alone
                if (items[itemNum].quantity == -2)
                {
                    // In build mode the endless item itself is taken out; otherwise a new single
                    // unit is returned and the slot is left untouched.
                    if (InputManager.I.currentMode == InputManager.gameMode.build) //we want to move out the entirety of the item
                    {
                        itemReturned = items[itemNum];
                        items[itemNum] = null;
                        return itemReturned;
                    }
                    else return new Item(items[itemNum].ID, 1, items[itemNum].rot, null);
                }
                else //we dont have infinite stock
                {
                    //if we want to remove half:
                    if (quantity == -2)
                    {
                        // Halving needs more than one unit and a splittable stack; otherwise the
                        // whole stack is moved as if -1 had been passed.
                        if (items[itemNum].quantity > 1 && !items[itemNum].hasSpecialProperty(ItemType.specialProperty.stackCannotBeSplit))
                        {
                            //remove half
                            int negativeQuantityHalves = (int)Math.Ceiling((float)(items[itemNum].quantity / 2f));
                            if(!infiniteStock)items[itemNum].quantity -= negativeQuantityHalves;
                            return new Item(items[itemNum].ID, negativeQuantityHalves, items[itemNum].rot, null);
                        }
                        else quantity = -1;
                    }

                    //split current stack,
                    if (items[itemNum].quantity > quantity && quantity != -1)
                    {
                        if (!infiniteStock) items[itemNum].quantity -= quantity;
                        return new Item(items[itemNum].ID, quantity, items[itemNum].rot, null);
                    }
                    //move stack
                    else
                    {
                        if (itemReturned == null)
                        {
                            itemReturned = items[itemNum];
                            // A request at or above the stack size returns the stack object with
                            // its quantity set to the requested amount.
                            if (quantity != -1) itemReturned.quantity = quantity;//happens when there are multiple stacks of an item
                        }
                        else itemReturned.quantity += items[itemNum].quantity;

                        items[itemNum] = null;

                        //if this is an infinite stock shop
                        if (infiniteStock) items[itemNum] = new Item(itemReturned.ID, -1, itemReturned.rot, null);

                        return itemReturned;
                    }
                }
            }
            else return null;
        }

        /// <summary>
        /// or returns null
        /// </summary>
        /// <returns></returns>
        public Item removeRandomItem()
        {
            // The default of -1 makes the fallback remove from the last occupied slot, or return
            // null when empty.
            int itemIndexToRemove=-1;
            //try 90 times only, and then fall back to the last item
            for (int i = 0; i < 90; i++)
            {
                            // Each of up to 90 tries picks a random slot and removes the first
                            // occupied one it hits.
                            int t = Game1.random.Next(0, items.Length);
                            if (items[t] != null) return removeItem(t);    
            }
            return removeItem(itemIndexToRemove);
        }

        ////actions
        public List<Item> getAllItems(bool removeAllItems = false, ItemType.specialProperty excludeProperty = ItemType.specialProperty.none,
            ItemType.specialProperty onlyThisProperty = ItemType.specialProperty.none, bool searchInContainers = true)
        {
            // Collects items that lack excludeProperty and, when onlyThisProperty is not none,
            // have it, optionally removing them.
            List<Item> returnList = new List<Item>();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    // The exclusion only keeps this item out of the list; its nested contents are
                    // still searched below.
                    if (!items[i].hasSpecialProperty(excludeProperty))
                    {
                        if (onlyThisProperty == ItemType.specialProperty.none || items[i].hasSpecialProperty(onlyThisProperty))
                        {
                        returnList.Add(items[i]);
                        if (removeAllItems) items[i] = null;
                        }
                    }
                    // When removal took a container item out, its slot is null here, so its
                    // contents stay inside it and are not listed.
                    if (searchInContainers)
                        if (items[i] != null) if (items[i].hasSpecialProperty(ItemType.specialProperty.container)) if (items[i].container != null)
                            returnList.AddRange(items[i].container.getAllItems(removeAllItems, excludeProperty, onlyThisProperty, true));
                }
            }
            return returnList;

        }
        ////changes this containers items
        public void organizeItems()
        {
            //run through each item, removing holes
            for (int i = 0; i < items.Length; i++)
            {
                // Compacts occupied slots toward the front while keeping their order, for example
                // [A, null, B, null, C] becomes [A, B, C, null, null].
                if (items[i] != null)
                    for (int j = 0; j < i; j++)
                    {
                        if (items[j] == null)
                        {
                            items[j] = items[i];
                            items[i] = null;
                            break;
                        }
                    }
            }
        }

        /// <summary>
        /// Sorts in place: empty slots last, then category descending, value descending, name
        /// descending, ID descending, then original order.
        /// </summary>
        public void sortItems()
        {
            int counter = 0;
            
            // index_temp records each item's position among occupied slots, as the last tie-break,
            // because Array.Sort does not keep the order of equal elements.
            foreach (Item t in items)
            {
                if (t == null)
                {
                    continue;
                }
                t.index_temp = counter;
                counter++;
            }
            Array.Sort(items, delegate (Item a, Item b)
            {
                if (a == null && b == null)
                {
                    return 0;
                }
                else if (a == null)
                {
                    return 1;
                }
                else if (b == null)
                {
                    return -1;
                }
                else
                {
                    // b is compared to a, so larger categories come first; the same reversal
                    // applies to value, name and ID.
                    int returnVal = Data.itemTypes[b.ID].itemCategory.CompareTo(Data.itemTypes[a.ID].itemCategory);
                    if (returnVal == 0) returnVal = Data.itemTypes[b.ID].value.CompareTo(Data.itemTypes[a.ID].value);
                    if (returnVal == 0)
                    {

                        returnVal = Data.itemTypes[b.ID].name.CompareTo(Data.itemTypes[a.ID].name);
                    }
                    if (returnVal == 0)
                    {
                        returnVal = b.ID.CompareTo(a.ID);
                    }
                    if (returnVal == 0)
                    {
                        returnVal = a.index_temp.CompareTo(b.index_temp);
                    }
                    return returnVal;
                }
            });
        }

        /// <summary>
        /// Adds each slot's type value once regardless of stack quantity, plus the value of nested
        /// contents.
        /// </summary>
        public float getTotalValue()
        {
            float total = 0;
            for(int i =0;i<items.Length;i++)
                if (items[i] != null)
                    {
                    total += Data.itemTypes[items[i].ID].value;
                    if (items[i].container != null) total += items[i].container.getTotalValue();
                }
            return total;
        }

        public override string ToString()
        {
            return ToString("[Container]");
        }
        /// <summary>
        /// Writes a header line and the container's settings as "key=value" pairs joined by "; ",
        /// including capacity as the slot count; slot contents are not written.
        /// </summary>
        public string ToString(string containerDataType = "[Container]")
        {
            StringBuilder toString = new StringBuilder();
            toString.Append(containerDataType);
            toString.Append("\n");

            toString.Append("style="); toString.Append(style);
            if (bgColor != "")
            {
                toString.Append("; bgColor="); toString.Append(bgColor);
            }
            toString.Append("; maxWeight="); toString.Append(maxWeight);
            toString.Append("; maxVolume="); toString.Append(maxVolume);
            toString.Append("; canContainAnything="); toString.Append(canContainAnything);
            toString.Append("; infiniteStock="); toString.Append(infiniteStock);
            toString.Append("; shopContainer="); toString.Append(shopContainer);
            toString.Append("; canOnlyContainItemsWithThisProperty="); toString.Append(canOnlyContainItemsWithThisProperty.ToString());
            // "capacity" and "canOnlyContainItemsWithThisProperty" are the keys the dictionary
            // constructor reads itself.
            toString.Append("; capacity="); toString.Append(items.Length.ToString()); toString.Append("; ");
            toString.Append("\n");
            toString.Append(" \n");
            return toString.ToString();
        }
    }
}
