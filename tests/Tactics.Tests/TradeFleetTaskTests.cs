/*
 * Runs scripting tasks through Tasker.executeTask, with the player's actor as subject, and through
 * the console's commands, each test starting a new game in the harbour town. The tests then check
 * containers, inventories, money, locations, quests and fleets. A task that fails returns false
 * and leaves a message in Game1.debugMessages, which errorShown searches. The tests rely on the
 * new game's layout: the shop counter at 11,6, planks at 5,12, gold at 17,4, the merchant and
 * harbour master, the "toSea" trigger and the sea zone "eral".
 */
using System.Linq;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// The scripting task types of items and containers, money, buying and cargo, quests,
    /// locations and fleets, as Tasker and the console run them in a new game in the harbour town.
    /// </summary>
    [Collection("game")]
    public class TradeFleetTaskTests
    {
        readonly GameFixture game;
        public TradeFleetTaskTests(GameFixture game) { this.game = game; }

        static bool run(string task) { return Tasker.executeTask(new Task(task), Game1.currentGameState.playerActorID); }

        /// <summary>
        /// True when any debug message so far contains the text, not only the newest one.
        /// </summary>
        static bool errorShown(string text) { return Game1.debugMessages.Values.Any(m => m.Contains(text)); }

        [Fact]
        public void ItemTasksFillAContainerMoveItemsToAnActorChangeAndBuryThem()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            // Single requires exactly one shop counter on that tile and throws otherwise.
            Item counter = zm.getTile(new TileCoord(11, 6)).items.Single(i => i.ID == "shopCounter");
            // As a trigger made in the trigger editor runs it when the party steps on it.
            Actor hero = zm.getActor("player");
            // Adds 2 planks to the container at 11,6; the hero's own position is passed as both
            // trigger positions.
            new TriggerEffect("addItemToContainer", "woodPlank", "", 2, 11, 6).executeTriggerEffect(hero.positionTC, hero.positionTC, hero);
            Assert.Equal(2, counter.container.numOfItem("woodPlank"));
            // Wrong input answers with the game's error line.
            Assert.False(run("addItemToContainer,noSuchThing,@X11,@Y6"));
            Assert.True(errorShown("No item called 'noSuchThing'"));
            // Tile 5,12 holds loose planks but no container, so adding there fails.
            Assert.False(run("addItemToContainer,potion,@X5,@Y12"));
            Assert.True(errorShown("No container at 5,12"));

            // The planks on the ground go one tile over, then into the hero's pack.
            Assert.True(run("moveItems,woodPlank,@X5,@Y12,@X6,@Y12"));
            // The three planks from 5,12 are now on 6,12.
            Assert.Equal(3, zm.getTile(new TileCoord(6, 12)).numOfItem("woodPlank"));
            Assert.True(run("moveItemsToActor,player,woodPlank,@X6,@Y12"));
            Assert.Equal(3, hero.inventory.numOfItem("woodPlank"));
            Assert.Equal(0, zm.getTile(new TileCoord(6, 12)).numOfItem("woodPlank"));

            // The hero's sword turns into a shield in its own slot.
            int slot = hero.inventory.getSlotOfItem("sword_iron");
            Assert.True(run("replaceEquipment,sword_iron,shield_wood,player"));
            Assert.Equal("shield_wood", hero.inventory.items[slot].ID);

            // The gold at 17,4 is buried and dug up, then taken as an item of value 1 or more.
            Item gold = zm.getTile(new TileCoord(17, 4)).getItems("gp").Single();
            Assert.True(run("buryAllItemsOfType,gp"));
            Assert.True(gold.buried);
            // The "false" argument digs the gold up again.
            Assert.True(run("buryAllItemsOfType,gp,false"));
            Assert.False(gold.buried);
            Assert.True(run("removeItemOfValue,1,@X17,@Y4"));
            // After one item worth 1 or more is taken, the tile is expected to hold 14 gp.
            Assert.Equal(14, zm.getTile(new TileCoord(17, 4)).numOfItem("gp"));

            // Three potions taken from the party come out of the stash's stacks of 2 and 5 alone.
            GameState gs = Game1.currentGameState;
            // The stash's potions are cleared, then stacks of 2 and 5 go into the first empty slot
            // and, once that is filled, the next one.
            gs.stashInventory.removeItem("potion");
            gs.stashInventory.items[System.Array.IndexOf(gs.stashInventory.items, null)] = new Item("potion", 2, -1, null);
            gs.stashInventory.items[System.Array.IndexOf(gs.stashInventory.items, null)] = new Item("potion", 5, -1, null);
            // The party count is taken after the stash is set, so it includes potions held
            // elsewhere in the party.
            int potions = gs.numOfItemInParty("potion");
            gs.setGlobalVar("wanted", "potion");
            // removeItem_g reads the item ID from global var "wanted" and takes 3.
            Assert.True(run("removeItem_g,wanted,3"));
            // 2 + 5 - 3 leaves 4 in the stash, and the party total drops by exactly 3, so all
            // three came from the stash.
            Assert.Equal(4, gs.stashInventory.numOfItem("potion"));
            Assert.Equal(potions - 3, gs.numOfItemInParty("potion"));
        }

        [Fact]
        public void MoneyAndPlacesBribesAreTakenAndPortsFavourWealthAndLoyaltyChange()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            Location town = gs.getLocation("portTown");
            Assert.True(InputManager.I.talkToActor("merchant1"));
            // getBribeAmount needs a conversation partner and stores its result in global var
            // "bribeAmount".
            Assert.True(run("getBribeAmount"));
            int bribe = (int)gs.getGlobalVar("bribeAmount");
            Assert.True(bribe > 0);
            gs.money = bribe - 1;
            // One short of the bribe makes the task fail without taking any money.
            Assert.False(run("subtractBribeAmount"));
            Assert.Equal(bribe - 1, gs.money);
            gs.money = bribe + 5;
            Assert.True(run("subtractBribeAmount"));
            // With bribe + 5 the bribe is taken and 5 is left.
            Assert.Equal(5, gs.money);

            // Favour with the port's faction, its wealth (kept within 0..100), and taking it over.
            Assert.Equal("townsfolk", town.getFactionID());
            float favour = gs.getGlobalVar("favor_townsfolk");
            Assert.True(run("modLocFavor,5"));
            Assert.Equal(favour + 5, gs.getGlobalVar("favor_townsfolk"));
            Assert.True(run("modLocWealthLevel,80"));
            // Adding 80 to the wealth level lands on the cap of 100.
            Assert.Equal(100, town.wealthLevel);
            // With no argument stealloc takes the location the party is in, here portTown.
            Assert.True(run("stealloc"));
            Assert.Equal("player", town.getFactionID());
            Assert.False(run("stealloc,nowhere"));
            Assert.True(errorShown("No location called 'nowhere'"));
            // dominateworld also hands the other port to the player.
            Assert.True(run("dominateworld"));
            Assert.Equal("player", gs.getLocation("portIsle").getFactionID());
        }

        [Fact]
        public void BuyingFoodAndGoodsFillsTheHoldFromThePortsMarketForMoney()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            gs.money = 100;
            int food = gs.cargoInventory.numOfItem("food");
            Assert.True(InputManager.I.handleConsoleCommand("buyFood 4"));
            Assert.Equal(food + 4, gs.cargoInventory.numOfItem("food"));
            // Money falls by four times the unit buy price; at a price of 3 that is 100 - 12 = 88.
            Assert.Equal(100 - 4 * Data.itemTypes["food"].getBuyPrice(1), gs.money);

            // As much as the hold takes, then nothing more: the trade screen's "Cargo is full!".
            Assert.True(run("buyFood_fillCargo"));
            Assert.Equal(gs.getCargoMax(), gs.getCargoCurrent());
            int money = gs.money;
            // With the hold full, buying goods fails and no money is spent.
            Assert.False(run("buyGoods,1"));
            Assert.Equal(money, gs.money);

            Assert.True(run("removeCargo,food,5"));
            Assert.True(run("lose10Food"));
            // 5 food and then 10 more leave the hold 15 below its maximum.
            Assert.Equal(gs.getCargoMax() - 15, gs.getCargoCurrent());
            gs.setGlobalVar("wanted", "food");
            // removeCargo_g reads the item ID from global var "wanted", as removeItem_g does.
            Assert.True(run("removeCargo_g,wanted,1"));
            Assert.False(run("removeCargo,noSuchThing"));
            Assert.True(errorShown("No item called 'noSuchThing'"));

            // The port's market in the trade screen: its goods sell, the hold buys and sells.
            Assert.True(InputManager.I.talkToActor("merchant1"));
            // The buy mode opens two visible container views: the town's cargo, flagged as a buy
            // container, and the party's hold.
            Assert.True(run("enterBuyMode_location"));
            Location town = gs.getLocation("portTown");
            Assert.Contains(InputManager.I.containerUIs, c => c.visible && c.container == town.cargo && town.cargo.buyContainer);
            Assert.Contains(InputManager.I.containerUIs, c => c.visible && c.container == gs.cargoInventory);
        }

        /// <summary>Talks to the harbour master and picks the option with that text.</summary>
        static void askHarbourMaster(string option)
        {
            Assert.True(InputManager.I.talkToActor("harbourMaster"));
            // The option's index in the node's list also names its UI part, "dialogOption_" +
            // index.
            int i = Data.dialogNodes[InputManager.I.currentDialogNode].dialogOptions.FindIndex(o => o.text == option);
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_" + i, i, "");
        }

        [Fact]
        public void AJobTakenFromTheBoardBecomesTheQuestAndIsPaidAndCleanedUp()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            Location town = gs.getLocation("portTown");

            // The board's job is an option of the harbour master's board node; picking it takes it.
            askHarbourMaster("Any work going?");
            // Asking for work moves the talk to the board node "harbour_jobs", whose first option
            // is the job.
            Assert.Equal("harbour_jobs", InputManager.I.currentDialogNode);
            Assert.Equal("letter: Isle Port ($120)", Data.dialogNodes["harbour_jobs"].dialogOptions[0].text);
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_0", 0, "");
            Assert.Equal("letter", gs.getGlobalVar_string("questType"));
            Assert.Equal("portIsle", gs.getGlobalVar_string("questDest"));
            Assert.Equal("letter: Isle Port ($120)", gs.getGlobalVar_string("questLog"));
            // Taking the job sets the quest globals, empties the town's list of quest types and
            // leaves only "That's all." on the board.
            Assert.Empty(town.questTypes);
            Assert.Equal(new[] { "That's all." }, Data.dialogNodes["harbour_jobs"].dialogOptions.Select(o => o.text).ToArray());
            // A letter quest has no item goal, so the item reward task fails with its error line.
            Assert.False(run("giveQuestItemReward"));
            Assert.True(errorShown("The quest asks for no item"));
            // Cleaning up sets questType and questLog back to "0".
            Assert.True(run("cleanUpQuest"));
            Assert.Equal("0", gs.getGlobalVar_string("questType"));
            Assert.Equal("0", gs.getGlobalVar_string("questLog"));
            // The test expects questComplete_letter's time since assignment to be zero or less
            // after the clean-up.
            Assert.True(gs.getGlobalVarWorldTimeSinceAssigned("questComplete_letter") <= 0);

            // A cargo job's ten bolts of cloth earn its pay.
            gs.setGlobalVar("questType", "cargo");
            gs.setGlobalVar("questGoal", "cloth");
            gs.setGlobalVar("questReward", 300);
            gs.cargoInventory.addItem(new Item("cloth", 9));
            // Nine bolts of cloth are not enough; the tenth makes the reward task pass.
            Assert.False(run("giveQuestItemReward"));
            gs.cargoInventory.addItem(new Item("cloth", 1));
            int money = gs.money;
            Assert.True(run("giveQuestItemReward"));
            Assert.Equal(money + 300, gs.money);
            // The reward pays the 300 and removes all of the party's cloth.
            Assert.Equal(0, gs.numOfItemInParty("cloth"));
        }

        [Fact]
        public void ShipsAreBoughtRenamedJoinTheFleetAndTheFleetWindowOpensAndRepairs()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            Fleet fleet = FleetManager.I.getPlayerFleet();
            gs.money = 500;
            askHarbourMaster("Any ships for sale?");
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_0", 0, "");
            // Buying the first ship on offer takes 400 of the 500, leaving 100.
            Assert.Equal(100, gs.money);
            Assert.Equal(2, fleet.boats.Count);
            // The bought skiff is the second boat, after the flagship.
            Actor bought = fleet.boats[1];
            Assert.Equal("skiff", bought.actorTypeID);
            // A second skiff cannot be bought, and the fleet stays at two boats.
            Assert.False(InputManager.I.handleConsoleCommand("buyShip skiff"));
            Assert.Equal(2, fleet.boats.Count);
            Assert.False(InputManager.I.handleConsoleCommand("buyShip man"));
            Assert.True(errorShown("No ship type called 'man'"));
            // renameShip takes the new name first and then the ship's ID.
            Assert.True(InputManager.I.handleConsoleCommand("renameShip Tern " + bought.ID));
            Assert.Equal("Tern", bought.name);

            // The merchant signs on as crew of the flagship; the crew member in that cell leaves again.
            Assert.True(InputManager.I.handleConsoleCommand("addToFleet merchant1"));
            Assert.Contains(fleet.getFlagship().crew, c => c.ID == "merchant1");
            // The arguments name boat 0 and crew cell 1, the cell the merchant was put in.
            Assert.True(run("removeFromFleet_slot,0,1"));
            Assert.DoesNotContain(fleet.getFlagship().crew, c => c.ID == "merchant1");
            // With only a boat index, the whole boat at index 1 leaves the fleet.
            Assert.True(run("removeFromFleet_slot,1"));
            Assert.Single(fleet.boats);

            // The fleet window, and repairs paid at the port.
            Assert.True(run("openFleetWindow"));
            Assert.True(InputManager.I.fleetWindow.visible);
            Assert.True(run("closeFleetWindow"));
            Assert.False(InputManager.I.fleetWindow.visible);
            Actor flagship = fleet.getFlagship();
            // The flagship loses 5 HP so the repair has a cost to pay.
            flagship.applyAVEffect("HP", -5f);
            int cost = gs.getRepairCost(true);
            Assert.True(cost > 0);
            int money = gs.money;
            Assert.True(run("repairFleet_pay"));
            Assert.Equal(flagship.getActorValue("HPMax"), flagship.getActorValue("HP"));
            // Repairing restores HP to HPMax and takes exactly the quoted cost.
            Assert.Equal(gs.money, money - cost);
        }
        [Fact]
        public void AfterAWonFleetBattleTheBeatenShipIsCapturedAndItsHoldLooted()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            // The "toSea" trigger moves the party to the sea zone "eral"; the wait allows up to
            // 600 for the load to finish.
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            Actor pirate = ZoneManager.I.getActor("pirateShip");
            // Cloth is put in the pirate fleet's hold so the loot step has something to take.
            FleetManager.I.getFleet(pirate).cargo.addItem(new Item("cloth", 8));
            // Before any battle there is no beaten fleet, so capture fails with its error line.
            Assert.False(run("captureShips_afterCombat"));
            Assert.True(errorShown("No beaten fleet"));
            // Placing the pirate at 10,20 is expected to bring up a dialog.
            pirate.positionTC = new TileCoord(10, 20);
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.dialog, 600));
            // The first option leads into the "zFleetBattle" zone in combat mode.
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_0", 0, "");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zFleetBattle" && ZoneManager.I.combatMode, 600));
            // The pirate's HP is driven far below zero and the ship incapacitated, which should
            // end combat.
            pirate.applyAVEffect("HP", -9999f, -2f);
            pirate.becomeIncapped(false, true);
            Assert.True(game.Until(() => !ZoneManager.I.combatMode, 300));

            int cloth = gs.cargoInventory.numOfItem("cloth");
            Assert.True(run("lootFleet_afterCombat"));
            Assert.True(gs.cargoInventory.numOfItem("cloth") > cloth);
            // Capture moves the pirate into the player's fleet, empties its crew, clears its
            // incapacitation and sets its faction to "player".
            Assert.True(run("captureShips_afterCombat"));
            Fleet fleet = FleetManager.I.getPlayerFleet();
            Assert.Contains(pirate, fleet.boats);
            Assert.Empty(pirate.crew);
            Assert.False(pirate.incapacitated);
            Assert.Equal("player", pirate.faction);

            // Back at sea the captured ship sails with the party's fleet, not as a pirate.
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && !InputManager.I.loading && Game1.currentGameMode == Game1.GameMode.Game, 900));
            game.Frames(5);
            Assert.Contains(FleetManager.I.getActor("pirateShip"), fleet.boats);
            // No hostile "pirateShip" actor remains in the zone.
            Assert.DoesNotContain(ZoneManager.I.z.actors.Values, a => a.ID == "pirateShip" && a.hostile);
        }
    }
}

