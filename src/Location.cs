/*
 * Models one map location as a bag of public fields: position, faction favor, wealth, market rate,
 * shops and town board quests. Its constructors fill in defaults and then overwrite them from a
 * key/value dictionary. setupLocationForFirstVisit stocks the cargo and stash containers on the
 * first visit. updateLocationForTimeSinceLastVisit restocks on later visits, and both then call
 * tryUnlockItems and refreshQuests. invest, setEverloyal and affectMarketRateBySelling change
 * favor, wealth and market rate, which the faction and minimap text getters read to build tagged
 * UI strings. ToString writes every persisted field as "name=value;" text, followed by the
 * container and item records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tactics
{
    public class Location
    {
        //init string vars with dummy values.
        public string zoneID = "";
        /// <summary>
        /// Display name; getMinimapTooltipIcons also uses its length to decide when to split the
        /// icon row.
        /// </summary>
        public string name = "";
        public string description = "";
        public string zoneDescTitle = "";
        public string locationItem = "";
        public string externalSong = "";
        public string dialogNodeID = "";
        //end init string vars with dummy values.

        //all default settings for bool and such should go here.
        public bool enterable = true;
        /// <summary>
        /// Only ports show a neutral faction icon or description, display the market rate icon and
        /// run refreshQuests.
        /// </summary>
        public bool port = false;
        public bool discovered = false;
        public bool discoverable = true;
        public float discoveryFameMod = 0;
        public int enterOnTravelPointNum = 0;
        public bool showNameAsAPopupOnEntering = false;
        public string namePopup_texture = "tbg_port";
        public string minimapIcon = "";
        public string minimapIcon_override = "";
        public bool useWorldtimeZoneDarkness = false;
        public int adjustDarknessR = 0;
        public int adjustDarknessG = 0;
        public int adjustDarknessB = 0;
        //end bools

        //all the MEAT goes here.
        public float wealthLevel = 50;
        /// <summary>
        /// Market rate as a percentage, where 100 is neutral. getMinimapTooltip rounds it and shows
        /// it only when the result falls outside 99 to 101.
        /// </summary>
        public float marketRate = 100;
        /// <summary>
        /// Builds up from affectMarketRateBySelling calls. Nothing in this class reads it except
        /// ToString.
        /// </summary>
        public float marketRate_newDay_change = 0;
        /// <summary>
        /// Item type ID of this location's trade good. An empty string means there is none, so
        /// stocking, restocking and the tooltip skip it.
        /// </summary>
        public string tradeGood_itemTypeID = "";
        public string cafeFood_itemTypeID = "";

        /// <summary>
        /// Public backing field. Writing to it directly skips the copy that the xy setter makes.
        /// </summary>
        public TileCoord _xy;
        /// <summary>
        /// Both accessors make a new TileCoord. Changing the value the getter returns leaves the
        /// location unchanged, so assign xy to move it.
        /// </summary>
        public TileCoord xy
        {
            get
            {
                return new TileCoord(_xy);
            }
            set
            {
                _xy = new TileCoord(value.X, value.Y);
            }
        }
        public string ID;
        public string zoneThisLocationIsIn;

        /// <summary>
        /// Sign icon IDs shown on the minimap. "sign_icon_letter" also turns the quest board on in
        /// refreshQuests.
        /// </summary>
        public List<string> tooltipIcons;
        public List<string> tags;
        public Formula fReq;
        public Container cargo;
        public Container stash;
        /// <summary>
        /// Starting stock for the first visit, keyed by item type. Types with the cargo special
        /// property go to cargo and all others go to stash.
        /// </summary>
        public Dictionary<string, float> itemType_quantity;
        /// <summary>
        /// Items or ship types waiting to unlock, keyed by ID, with quantities. An entry leaves
        /// this dictionary and itemType_formula_unlockable once its formula passes.
        /// </summary>
        public Dictionary<string, float> itemType_quantity_unlockable;
        /// <summary>
        /// Unlock formula for each key in itemType_quantity_unlockable. tryUnlockItems fills in
        /// "m:locWealth(100)" for a key that has no formula.
        /// </summary>
        public Dictionary<string, string> itemType_formula_unlockable;
        public List<string> auto_spawnDataID;
        public List<string> shipwright_boatTypes;
        /// <summary>
        /// Favor per faction ID. invest keeps values within ±50, and setEverloyal uses 9999 and
        /// -9999. canChangeFaction and the description getters treat values beyond those bounds as
        /// locked loyalty.
        /// </summary>
        public Dictionary<string, float> faction_favor;
        /// <summary>
        /// questTypes, questGoals and questRewards are parallel lists that share an index.
        /// refreshQuests clears all three together whenever their lengths would differ.
        /// </summary>
        public List<string> questTypes;
        public List<string> questGoals;
        public List<int> questRewards;


        /// <summary>
        /// New, clean way of declaring a location.
        /// </summary>
        public Location()
        {
            // Every collection is created here so that later code and ToString never find a null
            // list. This constructor sets no ID or position.
            tooltipIcons = new List<string>();
            itemType_quantity = new Dictionary<string, float>();
            itemType_quantity_unlockable = new Dictionary<string, float>();
            itemType_formula_unlockable = new Dictionary<string, string>();
            auto_spawnDataID = new List<string>();
            shipwright_boatTypes = new List<string>();
            faction_favor = new Dictionary<string, float>();
            tags = new List<string>();

            // Trade shelf with 16 slots; stash below has 36. Both start empty in every constructor
            // and are filled by setupLocationForFirstVisit.
            cargo = new Container("", 16, 100000, false, false, false);
            cargo.style = "ui_woodBorder";
            stash = new Container("", 36, 100000, false, false, false);
            stash.style = "ui_woodBorder";
            questTypes = new List<string>();
            questGoals = new List<string>();
            questRewards = new List<int>();

            // Formula "1" is the default requirement. The clone constructor copies its
            // formulaString instead.
            fReq = new Formula("1");
        }

        /// <summary>
        /// Legacy way of declaring a location.
        /// </summary>
        public Location(string ID, int X, int Y, string zoneIAmIn)
        {
            itemType_quantity = new Dictionary<string, float>();
            itemType_quantity_unlockable = new Dictionary<string, float>();
            itemType_formula_unlockable = new Dictionary<string, string>();
            tooltipIcons = new List<string>();
            tags = new List<string>();

            // This legacy constructor does not call setup_minimap_location, unlike the two
            // dictionary-based constructors.
            this.ID = ID;

            xy = new TileCoord(X, Y);

            zoneThisLocationIsIn = zoneIAmIn;

            auto_spawnDataID = new List<string>();
            shipwright_boatTypes = new List<string>();
            faction_favor = new Dictionary<string, float>();

            cargo = new Container("", 16, 100000, false, false, false);
            cargo.style = "ui_woodBorder";
            stash = new Container("", 36, 100000, false, false, false);
            stash.style = "ui_woodBorder";
            questTypes = new List<string>();
            questGoals = new List<string>();
            questRewards = new List<int>();

            fReq = new Formula("1");
        }

        /// <summary>
        /// Iterates through a Dictionary<string,string> of <variable name, value> and searches for a matching variable name to set in the class.
        /// Used for reading locatiosn from Data/Locations.xml
        /// </summary>
        /// <param name="v"></param>
        public Location(Dictionary<string, string> v)
        {
            itemType_quantity = new Dictionary<string, float>();
            itemType_quantity_unlockable = new Dictionary<string, float>();
            itemType_formula_unlockable = new Dictionary<string, string>();
            tooltipIcons = new List<string>();
            tags = new List<string>();

            // Keys "x" and "y" are required. The Dictionary indexer throws KeyNotFoundException if
            // one is missing, and Int32.Parse throws on text that is not a number.
            xy = new TileCoord(Int32.Parse(v["x"]), Int32.Parse(v["y"]));

            auto_spawnDataID = new List<string>();
            shipwright_boatTypes = new List<string>();
            faction_favor = new Dictionary<string, float>();

            cargo = new Container("", 16, 100000, false, false, false);
            cargo.style = "ui_woodBorder";
            stash = new Container("", 36, 100000, false, false, false);
            stash.style = "ui_woodBorder";
            questTypes = new List<string>();
            questGoals = new List<string>();
            questRewards = new List<int>();

            fReq = new Formula("1");

            // Runs after every collection exists, so values from v overwrite these defaults rather
            // than landing on null fields.
            DataManager.createObjectFromDict<Location>(this, v);
            // Registers the finished location with the minimap, so it must stay the last step,
            // after all fields are set.
            InputManager.I.setup_minimap_location(this);
        }

        /// <summary>
        /// Clone a clean instance of a Location. Used for making dungeons from pregenerated templates.
        /// </summary>
        /// <param name="cloneFrom"></param>
        /// <param name="v"></param>
        public Location(Location cloneFrom, Dictionary<string, string> v)
        {
            // Each collection is copied into a new instance, so changing the clone's lists or
            // favor leaves the template unchanged.
            itemType_quantity = new Dictionary<string, float>(cloneFrom.itemType_quantity);
            itemType_quantity_unlockable = new Dictionary<string, float>(cloneFrom.itemType_quantity_unlockable);
            itemType_formula_unlockable = new Dictionary<string, string>(cloneFrom.itemType_formula_unlockable);
            tooltipIcons = new List<string>(cloneFrom.tooltipIcons);
            tags = new List<string>(cloneFrom.tags);

            xy = new TileCoord(cloneFrom.xy.X, cloneFrom.xy.Y);

            auto_spawnDataID = new List<string>(cloneFrom.auto_spawnDataID);
            shipwright_boatTypes = new List<string>(cloneFrom.shipwright_boatTypes);
            faction_favor = new Dictionary<string, float>(cloneFrom.faction_favor);

            // Containers are not copied. Each clone starts with empty cargo and stash, like a new
            // location.
            cargo = new Container("", 16, 100000, false, false, false);
            cargo.style = "ui_woodBorder";
            stash = new Container("", 36, 100000, false, false, false);
            stash.style = "ui_woodBorder";

            dialogNodeID = cloneFrom.dialogNodeID;
            questTypes = new List<string>(cloneFrom.questTypes);
            questGoals = new List<string>(cloneFrom.questGoals);
            questRewards = new List<int>(cloneFrom.questRewards);

            // Builds a new Formula from the template's string instead of sharing the template's
            // Formula object.
            fReq = new Formula(cloneFrom.fReq.formulaString);

            // clone runs before createObjectFromDict, so any field that both of them set ends up
            // with the value from v.
            DataManager.clone<Location>(this, cloneFrom);
            DataManager.createObjectFromDict<Location>(this, v);
            InputManager.I.setup_minimap_location(this);
        }


        /// <summary>
        /// Must run once, on the first visit. It adds stock to containers that start empty and sets
        /// the "firstVisit_" + ID flag.
        /// </summary>
        public void setupLocationForFirstVisit()
        {
            // Infinite-quantity food goes into cargo on every first visit, whether or not the
            // location has a trade good.
            cargo.addItem(new Item("food", (Int32)Item.itemQuantityTypes.infinity, -1, null), -1, true);
            if (tradeGood_itemTypeID != "")
            {
                // Stock scales with wealth and inversely with unit value. For wealth 50 and value
                // 55: 5500 × 0.5 / 55 = 50 units. updateLocationForTimeSinceLastVisit uses the
                // same formula as its cap.
                int quantity = (int)(5500 * (wealthLevel / 100) / Data.itemTypes[tradeGood_itemTypeID].value);
                cargo.addItem(new Item(tradeGood_itemTypeID, quantity), -1, true);
            }

            // Each entry is looked up in Data.itemTypes. A key that is not a known item type makes
            // the indexer throw.
            foreach (string iType in itemType_quantity.Keys)
            {
                if (Data.itemTypes[iType].special.Contains(ItemType.specialProperty.cargo))
                    cargo.addItem(new Item(iType, (int)itemType_quantity[iType]), -1, true);
                else
                {
                    stash.addItem(new Item(iType, (int)itemType_quantity[iType]), -1, true);
                }

            }

            // Sets a flag for this particular location, and also the shared firstVisit_newLoc flag
            // on the next line.
            Game1.currentGameState.setGlobalVar("firstVisit_" + ID, 1);

            Game1.currentGameState.setGlobalVar("firstVisit_newLoc", 1f);

            // Unlocks come before quests, so wealth-gated goods appear on the same visit.
            tryUnlockItems();

            refreshQuests(false);

        }

        /// <summary>
        /// timeSinceLastVisit is in world-time units. It is divided by WORLDTIME_DAY_LENGTH to get
        /// whole days, and compared with 36 to decide whether to force a quest refresh.
        /// </summary>
        public void updateLocationForTimeSinceLastVisit(float timeSinceLastVisit)
        {

            int quantity = 0;

            // Whole days elapsed, truncated. This is the minimum restock, one unit per day.
            int minAmt = (int)(timeSinceLastVisit / Globals.WORLDTIME_DAY_LENGTH);

            if (tradeGood_itemTypeID != "")
            {
                // Restock grows with elapsed time and wealth. For time 110, wealth 50 and value
                // 55: 5 × 110 × 0.5 / 55 = 5 units.
                quantity += (int)(5 * (timeSinceLastVisit * (wealthLevel / 100) / Data.itemTypes[tradeGood_itemTypeID].value));
                quantity = Math.Max(quantity, minAmt); //the amount of rations people buy is constant regardless of wealth.
                // Locations at full wealth (above 99) restock at least two units per elapsed day.
                if (wealthLevel > 99)
                    quantity = Math.Max(quantity, minAmt * 2);
                // Same amount as the first-visit stock. Continuing the example, 5500 × 0.5 / 55 =
                // 50, so the quantity is limited to 50.
                int maxAmt = (int)(5500 * (wealthLevel / 100) / Data.itemTypes[tradeGood_itemTypeID].value);
                quantity = Math.Min(quantity, maxAmt);
                // The check only compares current stock with the cap. If stock is already at or
                // above 50, nothing is added.
                if (cargo.numOfItem(tradeGood_itemTypeID) < maxAmt)
                    cargo.addItem(new Item(tradeGood_itemTypeID, quantity), -1, true);
            }

            // Unlock formulas are checked again on each return, since wealth or player state may
            // have changed since the last visit.
            tryUnlockItems();

            refreshQuests(false);

            //force refresh if this is an old port.
            if (timeSinceLastVisit > 36f)
            {
                // After a long absence (more than 36), a second call with clear set throws away
                // the quests kept by the first call and draws new ones.
                refreshQuests(true);
            }

            // Skipped when canChangeFaction is false, which covers locations locked by
            // setEverloyal.
            if (canChangeFaction())
                if (wealthLevel > 40)
                    wealthLevel = Math.Max(0, wealthLevel - (0f * timeSinceLastVisit));
        }

        /// <summary>
        /// Checks each pending unlock formula against the player. Items that pass go to cargo or
        /// stash, ship types that pass go to the shipwright, and one popup is shown for all of
        /// them.
        /// </summary>
        public void tryUnlockItems()
        {
            string message = "New goods available!";
            bool cargoAdd = false;
            bool itemsAdd = false;
            bool shipsAdd = false;
            List<string> toRemove = new List<string>();
            foreach (string s in itemType_quantity_unlockable.Keys)
            {
                // A missing formula is added to the other dictionary, not the one being
                // enumerated, so this does not break the foreach.
                if (!itemType_formula_unlockable.ContainsKey(s))
                {
                    Game1.debug_error("No formula found for port unlock " + s + ". Will now unlock at 100 wealth.");
                    itemType_formula_unlockable.Add(s, "m:locWealth(100)");
                }

                Formula f = new Formula(itemType_formula_unlockable[s]);

                // Any result above zero counts as unlocked. The formula gets the player from
                // ZoneManager.
                if (f.calculate(ZoneManager.I.getPlayer()) > 0)
                {
                    if (Data.itemTypes.ContainsKey(s))
                    {
                        if (Data.itemTypes[s].special.Contains(ItemType.specialProperty.cargo))
                        {
                            cargoAdd = true;
                            // For an infinite-quantity unlock, the existing stack of that type is
                            // removed first and then replaced by the infinite one.
                            if (itemType_quantity_unlockable[s] == (int)Item.itemQuantityTypes.infinity)
                                cargo.removeItem(s);
                            cargo.addItem(new Item(s, (int)itemType_quantity_unlockable[s]));
                        }
                        else
                        {
                            itemsAdd = true;
                            if (itemType_quantity_unlockable[s] == (int)Item.itemQuantityTypes.infinity)
                                stash.removeItem(s);
                            stash.addItem(new Item(s, (int)itemType_quantity_unlockable[s]));
                        }
                    }
                    else if (Data.actorTypes.ContainsKey(s))
                    {
                        // Actor types are not stocked. They are added to the shipwright list that
                        // getMinimapTooltip draws.
                        shipsAdd = true;
                        shipwright_boatTypes.Add(s);
                    }

                    // Every key whose formula passes is queued for removal, even one that is
                    // neither an item type nor an actor type.
                    toRemove.Add(s);
                }
            }

            // The message is rebuilt from scratch. For cargo and ships it reads "New cargo / ship
            // /", and the last two characters are then cut.
            if (toRemove.Count > 0)
            {
                message = "New";
                if (cargoAdd)
                    message += " cargo /";

                if (itemsAdd)
                    message += " items /";
                if (shipsAdd)
                    message += " ship /";

                // Removes the trailing " /", so "New cargo / items /" becomes "New cargo / items"
                // before " available!" is added.
                message = message.Remove(message.Length - 2, 2);
                message += " available!<bg=fbg>";
                Data.globalTriggers["tTextOverlayPopup_locationItemsUnlocked"].triggerEffects[0].sValue = message;
                SoundManager.I.playSound("longGoodAuraSound");
                Data.globalTriggers["tTextOverlayPopup_locationItemsUnlocked"].executeTrigger();
            }

            // Removal waits until after the loop, because removing from a Dictionary while
            // enumerating its Keys throws InvalidOperationException.
            foreach (string s in toRemove)
            {
                itemType_quantity_unlockable.Remove(s);
                itemType_formula_unlockable.Remove(s);
            }
        }

        /// <summary>
        /// Writes the name popup text into the shared port trigger. Passing false stages the text
        /// without firing the trigger.
        /// </summary>
        public void showTextOverlay(bool actuallyDisplayNow = true)
        {
            // Clears the text first, so a location without a popup leaves no text behind from the
            // previous location.
            Data.globalTriggers["tTextOverlayPopup_port"].triggerEffects[0].sValue = "";

            if (showNameAsAPopupOnEntering)
            {
                Data.globalTriggers["tTextOverlayPopup_port"].triggerEffects[0].sValue = "<iconBig=" + this.getFactionIcon(false) + "> " + name + "<bg=" + namePopup_texture + ">";

                // With false, the prepared text waits in the trigger until something else executes
                // it.
                if (actuallyDisplayNow)
                    Data.globalTriggers["tTextOverlayPopup_port"].executeTrigger();
            }
        }

        /// <summary>
        /// Keeps between two and four quests on the board, depending on wealth. Each quest is a
        /// type, a goal string and a reward, stored at the same index in the three parallel lists.
        /// </summary>
        public void refreshQuests(bool clearExistingQuests = false)
        {
            // Only ports that show the letter sign icon have a quest board. Every other location
            // leaves its lists untouched.
            if (!port)
                return;

            if (!tooltipIcons.Contains("sign_icon_letter"))
                return;

            if (clearExistingQuests)
            {
                questTypes.Clear();
                questGoals.Clear();
                questRewards.Clear();
            }

            List<string> discouragedLocations = new List<string>();
            discouragedLocations.Add("hidden");
            discouragedLocations.Add("sport");

            // Starts from all quest types and drops any whose keep-chance formula is zero or less.
            // i-- re-examines the entry that moves into the removed slot.
            List<string> possibleQuestTypes = new List<string>(Data.questTypes);
            for (int i = 0; i < possibleQuestTypes.Count; i++)
                if (Data.questTypes_chanceToKeep[possibleQuestTypes[i]].calculate() <= 0)
                {
                    possibleQuestTypes.RemoveAt(i);
                    i--;
                }

            //calc target number of quests.
            int questCount = 2;
            // Wealth up to 60 gives 2 quests, above 60 gives 3, and above 90 gives 4.
            if (wealthLevel > 60)
                questCount = 3;
            if (wealthLevel > 90)
                questCount = 4;

            // This counts only the missing quests. At wealth 70 with one quest kept, questsToGet
            // is 3 - 1 = 2.
            int questsToGet = questCount - questTypes.Count;
            // When the time since questCompleted was assigned is zero or less, one fewer quest is
            // requested, never below zero.
            if (Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("questCompleted") <= 0)
                questsToGet = Math.Max(0, questsToGet - 1);

            // If fewer quests exist than are needed, all of them are discarded and questsToGet new
            // ones are drawn. In the example, one existing quest is discarded and two new ones are
            // drawn.
            if (questTypes.Count < questsToGet)
            {
                questTypes.Clear();
                questGoals.Clear();
                questRewards.Clear();
            }

            // If enough quests already exist, the board is left as it is.
            if (questTypes.Count >= questsToGet)
                return;

            bool getAllQuestsFailure = false;
            // The lists are empty here, so questTypes[i] in the switch below always refers to the
            // entry added in this pass.
            for (int i = 0; i < questsToGet; i++)
            {
                int index = 0;
                int count = 0;
                // Rejection sampling with up to 999 draws. Setting count to 999 marks success, and
                // if all draws fail, the last type drawn is still added.
                while (count < 999)
                {
                    count++;

                    // At most one defeat, slay, clearden or salvage quest is allowed per board.
                    // Letter and cargo quests can repeat.
                    index = Game1.random.Next(0, possibleQuestTypes.Count);

                    if (questTypes.Contains("defeat")
                        && possibleQuestTypes[index] == "defeat")
                        continue;
                    if (questTypes.Contains("slay")
                        && possibleQuestTypes[index] == "slay")
                        continue;
                    // Monster dens are also blocked if one was completed too recently, or if the
                    // player's active quest type is clearden.
                    if (possibleQuestTypes[index] == "clearden"
                        && (questTypes.Contains("clearden")
                        || Globals.WORLDTIME_DELAY_BEFORE_ALLOWING_ANOTHER_MONSTERDEN_QUEST > Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("questComplete_clearden")
                        || Game1.currentGameState.getGlobalVar_string("questType") == "clearden"))
                        continue;
                    if (questTypes.Contains("salvage")
                        && possibleQuestTypes[index] == "salvage")
                        continue;
                    // Salvage also needs enough exploration fame and must be outside its cooldown.
                    if (possibleQuestTypes[index] == "salvage"
                        && (Globals.WORLDTIME_DELAY_BEFORE_ALLOWING_ANOTHER_SALVAGE_QUEST > Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("questComplete_salvage")
                        || Game1.currentGameState.getGlobalVar_string("questType") == "salvage"
                        || Game1.currentGameState.getGlobalVar("fame_explore") < Globals.EXPLORE_FAME_REQUIRED_BEFORE_ALLOWING_SALVAGE_QUEST
                        ))
                        continue;

                    // A second roll against the type's keep chance. For a chance of 0.4, about 60%
                    // of these draws are rejected.
                    if (Game1.random.NextDouble() > Data.questTypes_chanceToKeep[possibleQuestTypes[index]].calculate())
                        continue;

                    //you made it! congrats! you are valid.
                    count = 999;
                }

                // This is reached even when every draw was rejected, because index still holds the
                // last draw.
                questTypes.Add(possibleQuestTypes[index]);

                // Starting search range for destinations: 350, or 175 when exploration fame is
                // below 70.
                int disco_used = 350;
                if (Game1.currentGameState.getGlobalVar("fame_explore") < 70f)
                    disco_used /= 2;
                // In this switch, the name cargo refers to the local Item declared in the cargo
                // case, because switch sections share one scope. Use this.cargo to reach the
                // container inside the switch.
                switch (questTypes[i])
                {
                    case "letter":
                        // Picks a random other location with a letter sign, excluding hidden and
                        // sport locations.
                        Location dest = Game1.currentGameState.getRandomLocation("eral", true, xy, 1, disco_used, ID, "sign_icon_letter", "", false, discouragedLocations);
                        // Up to 99 more tries, widening the range by 20 each time. A destination
                        // is accepted when it is not already a goal and is not the player's
                        // current quest destination.
                        for (int j = 0; j < 99; j++)
                        {
                            if (dest != null
                                && !questGoals.Contains(dest.ID)
                                && Game1.currentGameState.getGlobalVar_string("questDest") != dest.ID)
                                break;
                            dest = Game1.currentGameState.getRandomLocation("eral", true, xy, 1, disco_used + j * 20, ID, "sign_icon_letter", "", false, discouragedLocations);
                        }

                        // This break leaves only the switch. The flag then ends the outer loop,
                        // and the final check clears all three lists.
                        if (dest == null)
                        {
                            getAllQuestsFailure = true;
                            break;
                        }

                        // Reward is 50, plus distance times the per-distance rate, plus a random 0
                        // to 4.
                        float dist = Game1.currentGameState.getOverworldDistance(dest.xy, xy);
                        int rew = 50 + (int)(dist * Globals.MONEY_PAID_PER_DISTANCE_LETTER_DELIVERY);
                        rew += Game1.random.Next(0, 5);
                        questGoals.Add(dest.ID);
                        questRewards.Add(rew);

                        break;
                    case "cargo":
                        // Cargo destinations need a balance sign and a trade good that differs
                        // from this port's good and is not already a goal.
                        Location cargoDest = Game1.currentGameState.getRandomLocation("eral", true, xy, 1, disco_used, ID, "sign_icon_balance", "", false, discouragedLocations);
                        for (int j = 0; j < 99; j++)
                        {
                            if (cargoDest != null
                                && cargoDest.tradeGood_itemTypeID != "" && cargoDest.tradeGood_itemTypeID != tradeGood_itemTypeID
                                && !questGoals.Contains(cargoDest.tradeGood_itemTypeID)
                                && Game1.currentGameState.getGlobalVar_string("questDest") != cargoDest.ID)
                                break;
                            cargoDest = Game1.currentGameState.getRandomLocation("eral", true, xy, 1, disco_used + j * 20, ID, "sign_icon_balance", "", false, discouragedLocations);
                        }

                        if (cargoDest == null)
                        {
                            getAllQuestsFailure = true;
                            break;
                        }

                        // Prices ten units of the destination's trade good. The goal stored is the
                        // item type, not the location.
                        Item cargo = new Item(cargoDest.tradeGood_itemTypeID, 10);
                        // Reward is 600, plus the sell price of 10 units times a base rate plus a
                        // random share of an extra rate, plus a random 0 to 20.
                        int cargoRew = 600 + (int)(cargo.getSellPrice(10) * (Globals.MONEY_PAID_PER_DELIVERY_CARGO_VALUE + (Game1.random.NextDouble() * Globals.MONEY_PAID_PER_DELIVERY_CARGO_VALUE_RAND)));
                        cargoRew += Game1.random.Next(0, 21);
                        questGoals.Add(cargoDest.tradeGood_itemTypeID);
                        questRewards.Add(cargoRew);
                        break;
                    case "defeat":
                        // Pirates are chosen 70% of the time. Below 200 combat fame, the target is
                        // always "sm", although the random roll still happens.
                        string enemy = "pirate";
                        if (Game1.random.NextDouble() < 0.3f)
                            enemy = "sm";
                        if (Game1.currentGameState.getGlobalVar("fame_combat") < 200f)
                            enemy = "sm";
                        int enemyRew = 0;
                        switch (enemy)
                        {
                            case "sm":
                                enemyRew = Globals.MONEY_PAID_DEFEAT_SM_BASE;
                                break;
                            case "pirate":
                                enemyRew = Globals.MONEY_PAID_DEFEAT_PIRATES_BASE;
                                break;
                        }
                        questGoals.Add(enemy);
                        questRewards.Add(enemyRew);
                        break;
                    case "slay":
                        // Picks a target from Data.quest_slayTargets. The reward adds the actor's
                        // value and a multiple of its prefab power level to the base amount.
                        string enemyType = Data.quest_slayTargets[Game1.random.Next(0, Data.quest_slayTargets.Count)];
                        int enemyReward = Globals.MONEY_PAID_SLAY_BASE;
                        enemyReward += Data.actorTypes[enemyType].value;
                        enemyReward += (int)(Globals.MONEY_PAID_SLAY_POWERLEVEL_MULT * Data.actorPrefabs[enemyType].getPowerLevel());
                        enemyReward = (int)Data.getNearest(enemyReward, 5);
                        questGoals.Add(enemyType);
                        questRewards.Add(enemyReward);
                        break;
                    case "clearden":
                        // Next(1, 5) returns 1 to 4, and the cap makes 4 count as 3. Size 3
                        // therefore comes up half the time before the fame gates.
                        int denSize = Game1.random.Next(1, 5);
                        denSize = Math.Min(denSize, 3);
                        // Without enough combat fame, dens are limited to size 1, or to size 2
                        // below the level-3 requirement.
                        if (Game1.currentGameState.getGlobalVar("fame_combat") < Globals.COMBAT_FAME_REQ_FOR_LEVEL_2_MONSTERDENS)
                            denSize = 1;
                        if (Game1.currentGameState.getGlobalVar("fame_combat") < Globals.COMBAT_FAME_REQ_FOR_LEVEL_3_MONSTERDENS)
                            denSize = Math.Min(denSize, 2);
                        questGoals.Add("den" + denSize.ToString());
                        // Base plus per-level pay. Size 3 replaces this with its own fixed reward.
                        int clearDenRwd = Globals.MONEY_PAID_CLEAR_MONSTERDEN_BASE + (Globals.MONEY_PAID_CLEAR_MONSTERDEN_PER_DEN_LEVEL * denSize);
                        if (denSize == 3)
                            clearDenRwd = Globals.MONEY_PAID_CLEAR_MONSTERDEN_FOR_LEVEL3_DEN;
                        questRewards.Add(clearDenRwd);
                        break;
                    case "salvage":
                        // Loads and scans the whole overworld, which makes this the most expensive
                        // quest type to generate.
                        TileCoord salvTC = pickSalvageTC();
                        float salvDist = Game1.currentGameState.getOverworldDistance(salvTC, xy);
                        // The goal is stored as "X,Y" text, and the reward is based on distance
                        // from this location.
                        questGoals.Add(salvTC.X.ToString() + "," + salvTC.Y.ToString());
                        questRewards.Add((int)Data.getNearest(Globals.MONEY_PAID_CLEAR_SALVAGE_BASE + (Globals.MONEY_PAID_CLEAR_SALVAGE_PER_DISTANCE_TILES * salvDist), 5));
                        break;
                    default:
                        break;
                }

                // Stops drawing more quests as soon as one destination search fails.
                if (getAllQuestsFailure)
                {
                    break;
                }
            }

            // Any failure, or a type such as one from the default case that added no goal or
            // reward, leaves the lists unequal. All three are then cleared so the indexes stay
            // aligned.
            if (getAllQuestsFailure
                || (questTypes.Count != questGoals.Count)
                || (questTypes.Count != questRewards.Count))
            {
                questTypes.Clear();
                questGoals.Clear();
                questRewards.Clear();
            }
        }

        /// <summary>
        /// Finds a deep-water tile next to land that lies within the overworld bounds, away from
        /// the central point and from this location, and that has no lake marker item within the
        /// search range.
        /// </summary>
        private TileCoord pickSalvageTC()
        {
            TileCoord salvTC = TileCoord.Zero;

            // Loads the "eral" zone into specialZones[0]. Both this method and
            // getAdjacentWaterTiles read from that slot until it is cleared at the end.
            ZoneManager.I.loadSpecialZone("eral");

            HashSet<TileCoord> allDeepWaterTiles = new HashSet<TileCoord>();

            // Every tile in the zone is visited, so cost grows with map size.
            Tile[,] overworldTiles = ZoneManager.I.specialZones[0].zone.tiles;

            //hypno-code that queries every single tile.
            #region tile gen.
            int xUpper = overworldTiles.GetUpperBound(0);
            // Bounds are checked on each tile's own X and Y. Only tiles with X from 40 to 760 and
            // Y from 40 to 460 are kept.
            int yUpper = overworldTiles.GetUpperBound(1);
            for (int x = overworldTiles.GetLowerBound(0); x <= xUpper; ++x)
            {
                for (int y = overworldTiles.GetLowerBound(1); y <= yUpper; ++y)
                {
                    // The four bound checks discard border tiles before any distance is
                    // calculated.
                    if (overworldTiles[x, y].X < 40)
                        continue;
                    if (overworldTiles[x, y].Y < 40)
                        continue;
                    if (overworldTiles[x, y].X > 760)
                        continue;
                    if (overworldTiles[x, y].Y > 460)
                        continue;

                    #region remove tiles that are too close.
                    Tile t0 = overworldTiles[x, y];
                    TileCoord tc = new TileCoord(t0.X, t0.Y);

                    // Tiles within 60 tiles of SALVAGE_TC_CENTRAL_POINT, or within 40 tiles of
                    // this location, are skipped.
                    float distToCenter = tc.distanceInTiles(Globals.SALVAGE_TC_CENTRAL_POINT);
                    if (distToCenter < 60)
                        continue;

                    float distToPort = tc.distanceInTiles(xy);
                    if (distToPort < 40)
                        continue;
                    #endregion

                    // Starts only from land tiles and collects the swimmable tiles directly next
                    // to them. The candidates are therefore coastal water tiles.
                    if (!Data.terrainTypes_array[t0.terrainTypeIDnum].canSwimIn)
                    {//if the searched tile was not deep water.
                        getAdjacentWaterTiles(tc, ref allDeepWaterTiles, 1);
                    }
                }//tile gen
            }//tile gen
            #endregion

            bool foundSafeRock = false;
            // Candidates go into a list so one can be picked by random index. The HashSet has
            // already removed duplicates.
            List<TileCoord> popList = new List<TileCoord>(allDeepWaterTiles);
            int popListIndex = 0;
            while (!foundSafeRock)
            {
                // Before each pick, the entry at popListIndex is removed. On a retry, that is the
                // tile just rejected, so it is not picked again.
                popList.RemoveAt(popListIndex);
                popListIndex = Game1.random.Next(0, popList.Count);
                salvTC = popList[popListIndex];

                // Moves the pick up to three tiles along open water, so the result is not always a
                // tile right at the shore.
                HashSet<TileCoord> shufflableSurroundingTCs = new HashSet<TileCoord>();
                getAdjacentWaterTiles(salvTC, ref shufflableSurroundingTCs, 3);
                List<TileCoord> locRiskArea = new List<TileCoord>(shufflableSurroundingTCs);
                if (locRiskArea.Count > 0)
                    salvTC = locRiskArea[Game1.random.Next(0, locRiskArea.Count)];

                // A lakeMarker item found within 12 of the tile rejects it, and the loop tries
                // another candidate.
                Item rock = ZoneManager.I.getNearestItem(salvTC, ZoneManager.I.specialZones[0].zone, 12, "", ItemType.specialProperty.lakeMarker);
                if (rock != null)
                {
                    continue;
                }
                else
                    foundSafeRock = true;
            }

            // Clears the loaded zone once the search is done. Every read of specialZones[0] has to
            // happen before this line.
            ZoneManager.I.specialZones[0].zone = null;

            return salvTC;
        }

        /// <summary>
        /// Walks up to range tiles along each of the four straight directions and adds every
        /// swimmable tile to tcWater, skipping land tiles without stopping. Returns true if any
        /// tile was added.
        /// </summary>
        private bool getAdjacentWaterTiles(TileCoord tc, ref HashSet<TileCoord> tcWater, int range)
        {
            bool gotAll = false;

            // With range 1, this checks only the four direct neighbors. With range 3, it checks up
            // to twelve tiles in a plus shape.
            for (int i = 1; i <= range; i++)
            {
                TileCoord tcA = new TileCoord(tc.X + i, tc.Y);
                Tile t1 = ZoneManager.I.specialZones[0].zone.getTileAt(tcA);
                if (Data.terrainTypes_array[t1.terrainTypeIDnum].canSwimIn)
                {
                    gotAll = true;
                    tcWater.Add(tcA);
                }
            }
            for (int i = 1; i <= range; i++)
            {
                TileCoord tcA = new TileCoord(tc.X - i, tc.Y);
                Tile t1 = ZoneManager.I.specialZones[0].zone.getTileAt(tcA);
                if (Data.terrainTypes_array[t1.terrainTypeIDnum].canSwimIn)
                {
                    gotAll = true;
                    tcWater.Add(tcA);
                }
            }
            for (int i = 1; i <= range; i++)
            {
                TileCoord tcA = new TileCoord(tc.X, tc.Y + i);
                Tile t1 = ZoneManager.I.specialZones[0].zone.getTileAt(tcA);
                if (Data.terrainTypes_array[t1.terrainTypeIDnum].canSwimIn)
                {
                    gotAll = true;
                    tcWater.Add(tcA);
                }
            }
            for (int i = 1; i <= range; i++)
            {
                TileCoord tcA = new TileCoord(tc.X, tc.Y - i);
                Tile t1 = ZoneManager.I.specialZones[0].zone.getTileAt(tcA);
                if (Data.terrainTypes_array[t1.terrainTypeIDnum].canSwimIn)
                {
                    gotAll = true;
                    tcWater.Add(tcA);
                }
            }

            // True as soon as any direction found water. The callers shown here do not use the
            // result.
            return gotAll;
        }


        /// <summary>
        /// False as soon as any favor is below -100 or above 999. Only values set by setEverloyal
        /// reach those levels, so ever-loyal locations stay locked.
        /// </summary>
        public bool canChangeFaction()
        {
            foreach (string faction in faction_favor.Keys)
            {
                if (faction_favor[faction] < -100f)
                    return false;
                if (faction_favor[faction] > 999f)
                    return false;
            }

            return true;
        }



        /// <summary>
        /// Pass in "" for faction when you just want to boost level without reputation.
        /// </summary>
        public void invest(string faction, int gp, bool affectWealthLevel)
        {
            // 1000 gp gives 4 favor and 2 wealth before the tiers below are applied.
            float reputation = gp * 0.004f;
            float wealth = gp * 0.002f;

            float wealth1 = 0, wealth2 = 0;
            // Wealth gained above 70 counts at half, and gained above 90 counts at half again.
            // From 60 with +20: 10 counts in full up to 70, the other 10 is halved to 5, so wealth
            // rises by 15.
            if (wealthLevel + wealth > 70)
            {
                // Below 70, min(0, wealthLevel - 70) subtracts the room left under 70, leaving
                // only the part above 70. At 70 or higher, the whole gain counts as above 70.
                wealth1 = wealth + Math.Min(0, wealthLevel - 70);
                float remaining = wealth - wealth1;
                wealth1 *= 0.5f;
                // From 85 with +20: wealth1 = 20, halved to 10. Since 95 > 90, wealth2 = 10 - 5 =
                // 5 and wealth1 = 5. wealth2 is halved to 2.5, for a total gain of 7.5.
                if (wealthLevel + wealth1 > 90)
                {
                    wealth2 = wealth1 + Math.Min(0, wealthLevel - 90);
                    wealth1 -= wealth2;
                    wealth2 *= 0.5f;
                }

                wealth = remaining + wealth1 + wealth2;
            }

            // With wealth disabled, the gp goes into marketRate further down instead.
            if (!affectWealthLevel)
                wealth = 0;

            // An empty faction skips all favor changes.
            if (faction != "")
            {
                if (!faction_favor.ContainsKey(faction))
                    faction_favor.Add(faction, 0);

                // Keys are copied to a list because the loop below writes to faction_favor, and
                // writing to a Dictionary invalidates a live Keys enumeration.
                List<string> factions = new List<string>(faction_favor.Keys);
                bool nobodyEverLoyal = true;
                foreach (string f in factions)
                {
                    if (faction_favor[f] >= 999f)
                    {
                        nobodyEverLoyal = false;
                        break;
                    }
                }

                // Once any faction is at 999 or more, favor is frozen. For 1000 gp, the investing
                // faction gains 4 and every other faction loses 2, all within ±50.
                if (nobodyEverLoyal)
                {
                    foreach (string f in factions)
                    {
                        float cap = 50f;

                        if (f == faction)
                            faction_favor[f] = Math.Max(-cap, Math.Min(faction_favor[f] + reputation, cap));
                        else
                            faction_favor[f] = Math.Max(-cap, Math.Min(faction_favor[f] - (reputation * 0.5f), cap));
                    }
                }
            }

            // Wealth always stays between 0 and 100 after an investment.
            wealthLevel = Math.Max(0, Math.Min(wealthLevel + wealth, 100));

            // Only investments that skip wealth raise the market rate, capped at
            // MARKET_RATE_MAXIMUM.
            if (!affectWealthLevel)
            {
                this.marketRate += (gp * Globals.MARKET_RATE_CHANGE_PER_INVESTED_GP);
                this.marketRate = Math.Min(marketRate, Globals.MARKET_RATE_MAXIMUM);
            }

            // Redraws this location's minimap entry, since faction and wealth shown there may have
            // changed.
            InputManager.I.refresh_minimapLocation(this, false);
        }

        /// <summary>
        /// Adds a per-value amount of selling to marketRate_newDay_change. marketRate itself is not
        /// changed here.
        /// </summary>
        public void affectMarketRateBySelling(float value)
        {
            this.marketRate_newDay_change += (Globals.MARKET_RATE_CHANGE_PER_VALUE_SOLD * value);
        }

        /// <summary>
        /// Sets every known faction to -9999 and the chosen faction to 9999. This blocks further
        /// changes through invest and canChangeFaction.
        /// </summary>
        public void setEverloyal(string faction)
        {
            foreach (string f in Data.factions.Keys)
                faction_favor[f] = -9999f;

            faction_favor[faction] = 9999f;
        }

        /// <summary>
        /// Falls back to the location ID when zoneID is empty.
        /// </summary>
        public string getZoneID()
        {
            if (zoneID == "")
                return ID;
            else
                return zoneID;
        }

        /// <summary>
        /// Returns the faction with the highest favor above zero. A tie at the top gives "", as
        /// does no positive favor, as does a winner that is not in Data.factions. For {A:10, B:10},
        /// the result is "".
        /// </summary>
        public string getFactionID()
        {
            string fID = "";
            float max = 0;
            foreach (string f in faction_favor.Keys)
            {
                if (faction_favor[f] > max)
                {
                    fID = f;
                    max = faction_favor[f];
                }
                else if (faction_favor[f] == max)
                    fID = "";
            }

            if (!Data.factions.ContainsKey(fID))
                fID = "";

            return fID;
        }

        /// <summary>
        /// Unknown factions count as 0 favor instead of throwing.
        /// </summary>
        public float getFactionFavor(string factionID)
        {
            if (faction_favor.ContainsKey(factionID))
                return faction_favor[factionID];
            else
                return 0;
        }

        /// <summary>
        /// Returns "factionIcon_" plus the faction ID, "factionIcon_neutral" for a port with no
        /// faction, or "" otherwise. With includeDynamicText, the result is wrapped in "&lt;icon="
        /// and "&gt;".
        /// </summary>
        public string getFactionIcon(bool includeDynamicText)
        {
            string s = "";
            if (includeDynamicText)
                s = "<icon=";
            string f = getFactionID();
            if (Data.factions.ContainsKey(f))
                s += "factionIcon_" + getFactionID();
            else if (port)
                s += "factionIcon_neutral";
            if (includeDynamicText)
                s += ">";
            return s;
        }

        /// <summary>
        /// Ever-loyal locations show the faction's possessive name plus "Capital" when the
        /// faction's capital_locationID matches ID, or "Port" otherwise. Other favored locations
        /// show "Allied with" plus the faction name, and ports with no faction show "Neutral".
        /// </summary>
        public string getFactionDescription()
        {

            string s = "";
            string f = getFactionID();
            if (Data.factions.ContainsKey(f))
            {
                if (faction_favor[f] >= 9999f)
                {
                    s = Data.factions[f].name_possessive;
                    if (Data.factions[f].capital_locationID == ID)
                        s += " Capital";
                    else
                        s += " Port";
                }
                else
                    s = "Allied with " + Data.factions[f].name;
            }
            else if (port)
                s = "Neutral";
            return s;
        }

        /// <summary>
        /// Finds the runner-up faction with positive favor and describes the leader's margin. With
        /// a leader at 30 and a runner-up at 22, the gap of 8 gives the "close contender" line.
        /// </summary>
        public string getFactionComparisonText()
        {

            string s = "";
            string f = getFactionID();
            string fComp = "";
            float maxComp = -999;
            foreach (string faction in Data.factions.Keys)
            {
                if (faction == f)
                    continue;
                float q = getFactionFavor(faction);
                if (q > maxComp && q > 0)
                {
                    fComp = faction;
                    maxComp = q;
                }
            }

            if (Data.factions.ContainsKey(f))
            {
                if (faction_favor[f] >= 9999f)
                {
                    s = "This port is ever loyal to " + Data.factions[f].name + ".";
                }
                else
                    if (faction_favor.ContainsKey(fComp))
                {
                    float diff = faction_favor[f] - maxComp;

                    if (diff <= 5f)
                        s = Data.factions[f].name + " and " + Data.factions[fComp].name + " are closely vying for favor.";
                    else if (diff <= 10f)
                        s = "This port favors " + Data.factions[f].name + ", but " + Data.factions[fComp].name + " is a close contender.";
                    else if (diff <= 15f)
                        s = "This port favors " + Data.factions[f].name + ", but " + Data.factions[fComp].name + " isn't far behind.";
                    else if (diff <= 25f)
                        s = "This port currently favors " + Data.factions[f].name + ".";
                    else if (diff <= 35f)
                        s = "This port heavily favors " + Data.factions[f].name + ".";
                    else if (diff <= 50f)
                        s = "This port vastly favors " + Data.factions[f].name + ".";
                    else
                        s = "Support for " + Data.factions[f].name + " is at an all-time high.";
                }
                else
                {
                    if (faction_favor[f] < 15f)
                        s = "This port currently favors " + Data.factions[f].name + ".";
                    else if (faction_favor[f] <= 25f)
                        s = "This port heavily favors " + Data.factions[f].name + ".";
                    else if (faction_favor[f] <= 40f)
                        s = "This port vastly favors " + Data.factions[f].name + ".";
                    else
                        s = "Support for " + Data.factions[f].name + " is at an all-time high.";
                }
            }
            else
                s = "This port is currently neutral.";

            return s;
        }

        /// <summary>
        /// Returns the favored faction's name, or "Neutral", then a space and zoneDescTitle.
        /// </summary>
        public string getLocationMinimapDescription()
        {
            //Faction Favored
            //ExplorationAndLocationType
            string s = "";
            string f = "Neutral";
            if (Data.factions.ContainsKey(getFactionID()))
                f = Data.factions[getFactionID()].name;
            s += f;
            s += " ";
            s += zoneDescTitle;
            return s;
        }

        /// <summary>
        /// Starts from the minimap description, then adds a trade good line with an optional market
        /// rate icon, then a row of shipwright boat icons.
        /// </summary>
        public string getMinimapTooltip()
        {
            string s = this.getLocationMinimapDescription();

            if (tradeGood_itemTypeID != "")
                if (Data.itemTypes.ContainsKey(tradeGood_itemTypeID))
                {

                    bool marketIconVisible = false;
                    float value = Data.getNearest(marketRate, 1);
                    if (port)
                        if (value < 99 || value > 101)
                            marketIconVisible = true;
                    s += "\n";
                    if (!marketIconVisible)
                        s += "     ";
                    else
                        s += " ";
                    s += "<item=" + tradeGood_itemTypeID + "> " + Data.itemTypes[tradeGood_itemTypeID].name;

                    if (marketIconVisible)
                        s += "  <font=thickIcons><icon=marketRate><adjX=2>" + value.ToString() + "%<font=>";
                }

            if (shipwright_boatTypes.Count > 0)
            {
                s += "<n=><adjY=6>";
                int offset = 0;
                switch (shipwright_boatTypes.Count)
                {
                    case 1:
                        offset += 54;
                        break;
                    case 2:
                        offset += 44;
                        break;
                    case 3:
                        offset += 34;
                        break;
                    case 4:
                        offset += 26;
                        break;
                    case 5:
                        offset += 16;
                        break;
                    case 6:
                        offset += 8;
                        break;
                    default:
                        break;
                }

                s += "<adjX=" + offset.ToString() + ">";

                foreach(string at in shipwright_boatTypes)
                {
                    s += "<actor=" + at + "=" + 3 + ">";
                }
                s += "<adjY=-2><br=>";
            }

            return s;

        }

        /// <summary>
        /// Builds the row of sign icons, splitting it into two lines once there are at least hybrid
        /// icons. Contract locations show outline versions of the compass and eyeglass icons.
        /// </summary>
        public string getMinimapTooltipIcons()
        {
            string s = "";
            string S = "<adjX=" + 10 + ">";
            string s2 = "<adjX=" + 2 + ">";
            s += S;
            float count = 0f;
            float size = (float)tooltipIcons.Count;
            int hybrid = 8;
            // The threshold is normally 8 icons, 6 when the name and title are short, and 4 when
            // there are exactly 7. With 8 icons, the break comes after the fourth.
            if (name.Length < 8 && zoneDescTitle.Length < 5 && size < 8)
                hybrid = 6;
            if (size == 7)
                hybrid = 4;
            foreach (string i in tooltipIcons)
            {
                string actualTooltipIcon = i;
                if (i == "sign_icon_compass")
                    if (Game1.currentGameState.getGlobalVar_string("cartographerContractLoc") == ID)
                        actualTooltipIcon = "sign_icon_compass_outline";
                if (i == "sign_icon_eyeglass")
                    if (Game1.currentGameState.getGlobalVar_string("researcherContractLoc") == ID)
                        actualTooltipIcon = "sign_icon_eyeglass_outline";
                s += "<item=" + actualTooltipIcon + "> ";
                s += s2;
                count = count + 1;
                // The break is placed once half the icons are written. Setting size to 999 then
                // stops any further breaks.
                if (size >= hybrid)
                    if (count >= size / 2)
                    {
                        s += "<n=>";
                        s += S;
                        size = 999;
                    }
            }
            if (tooltipIcons.Count > 1)
                s = s.Remove(s.Length - 1, 1);

            return s;
        }

        /// <summary>
        /// Writes the save record as "name=value;" pairs. Any new field that must survive a save
        /// has to be added here. dialogNodeID is written only when it is not empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[Location]");
            builder.Append(" ID=");
            builder.Append(ID);
            builder.Append("; ");
            builder.Append("name=");
            builder.Append(name);
            builder.Append(";\n");

            builder.Append("description=");
            builder.Append(description);
            builder.Append(";\n");

            builder.Append("zoneID=");
            builder.Append(zoneID);
            builder.Append("; ");

            builder.Append("x=");
            builder.Append(xy.X.ToString());
            builder.Append("; y=");
            builder.Append(xy.Y.ToString());
            builder.Append(";\n");

            builder.Append("locationItem=");
            builder.Append(locationItem.ToString());
            builder.Append("; ");

            builder.Append("port=");
            builder.Append(port.ToString());
            builder.Append("; ");

            builder.Append("discovered=");
            builder.Append(discovered.ToString());
            builder.Append(";\n");

            builder.Append("discoveryFameMod=");
            builder.Append(discoveryFameMod.ToString());
            builder.Append(";\n");

            builder.Append("discoverable=");
            builder.Append(discoverable.ToString());
            builder.Append(";\n");

            builder.Append("fReq=");
            builder.Append(fReq.formulaString);
            builder.Append(";\n");

            builder.Append("enterOnTravelPointNum=");
            builder.Append(enterOnTravelPointNum.ToString());
            builder.Append(";\n");

            builder.Append("useWorldtimeZoneDarkness=");
            builder.Append(useWorldtimeZoneDarkness.ToString());
            builder.Append(";\n");

            builder.Append("adjustDarknessR=");
            builder.Append(adjustDarknessR.ToString());
            builder.Append(";");
            builder.Append("adjustDarknessG=");
            builder.Append(adjustDarknessG.ToString());
            builder.Append(";");
            builder.Append("adjustDarknessB=");
            builder.Append(adjustDarknessB.ToString());
            builder.Append(";\n");

            builder.Append("namePopup_texture=");
            builder.Append(namePopup_texture.ToString());
            builder.Append(";\n");

            builder.Append("minimapIcon=");
            builder.Append(minimapIcon.ToString());
            builder.Append(";\n");

            builder.Append("minimapIcon_override=");
            builder.Append(minimapIcon_override.ToString());
            builder.Append(";\n");

            builder.Append("showNameAsAPopupOnEntering=");
            builder.Append(showNameAsAPopupOnEntering.ToString());
            builder.Append(";\n");

            builder.Append("zoneThisLocationIsIn=");
            builder.Append(zoneThisLocationIsIn);
            builder.Append(";\n");

            builder.Append("zoneDescTitle=");
            builder.Append(zoneDescTitle);
            builder.Append(";\n");

            builder.Append("externalSong=");
            builder.Append(externalSong);
            builder.Append(";\n");

            if (dialogNodeID != "")
            {
                builder.Append("dialogNodeID=");
                builder.Append(dialogNodeID);
                builder.Append(";\n");
            }

            //all noteworthy variable saves go in this block.


            builder.Append("wealthLevel=");
            builder.Append(wealthLevel);
            builder.Append(";\n");

            builder.Append("marketRate=");
            builder.Append(marketRate);
            builder.Append("; ");

            builder.Append("marketRate_newDay_change=");
            builder.Append(marketRate_newDay_change);
            builder.Append(";\n");

            // Lists and dictionaries are written by DataManager's converters using the field name
            // as the key, matching the names that createObjectFromDict reads.
            builder.Append(DataManager.convert_List_toSaveString("tooltipIcons", tooltipIcons));
            builder.Append(DataManager.convert_List_toSaveString("tags", tags));

            builder.Append("\n");
            builder.Append("tradeGood_itemTypeID=");
            builder.Append(tradeGood_itemTypeID);
            builder.Append(";\n");

            builder.Append("cafeFood_itemTypeID=");
            builder.Append(cafeFood_itemTypeID);
            builder.Append(";\n");

            builder.Append(DataManager.convert_DictionaryStringFloat_toSaveString("itemType_quantity", itemType_quantity));
            builder.Append(DataManager.convert_DictionaryStringFloat_toSaveString("itemType_quantity_unlockable", itemType_quantity_unlockable));
            builder.Append(DataManager.convert_Dictionary_toSaveString("itemType_formula_unlockable", itemType_formula_unlockable));

            builder.Append(DataManager.convert_List_toSaveString("shipwright_boatTypes", shipwright_boatTypes));
            builder.Append(DataManager.convert_List_toSaveString("auto_spawnDataID", auto_spawnDataID));
            builder.Append(DataManager.convert_DictionaryStringFloat_toSaveString("faction_favor", faction_favor));

            builder.Append(DataManager.convert_List_toSaveString("questGoals", questGoals));
            builder.Append(DataManager.convert_List_toSaveString("questRewards", questRewards));
            builder.Append(DataManager.convert_List_toSaveString("questTypes", questTypes));

            builder.Append("\n");

            if (cargo != null)
            {
                // Each container header is followed by one "[LocationItem]" record per filled
                // slot. Each record is given its slot index i, and empty slots are skipped.
                builder.Append(cargo.ToString("[LocationContainer]"));

                List<int> containerSizes = new List<int>();
                for (int i = 0; i < cargo.items.Length; i++)
                {
                    if (cargo.items[i] != null)
                    {
                        builder.Append("\n");
                        builder.Append(cargo.items[i].ToString(ref containerSizes, i, "[LocationItem]"));
                    }
                }
                builder.Append("\n");
            }

            if (stash != null)
            {
                builder.Append(stash.ToString("[LocationContainer]"));

                List<int> containerSizes = new List<int>();
                for (int i = 0; i < stash.items.Length; i++)
                {
                    if (stash.items[i] != null)
                    {
                        builder.Append("\n");
                        builder.Append(stash.items[i].ToString(ref containerSizes, i, "[LocationItem]"));
                    }
                }
                builder.Append("\n");
            }

            return builder.ToString();
        }
    }
}
