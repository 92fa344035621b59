using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    [Collection("game")]
    public class FleetTests
    {
        readonly GameFixture game;
        public FleetTests(GameFixture game) { this.game = game; }

        /// <summary>Each fleet's boats as faction, boat, crew and the fleet's cargo, for comparing.</summary>
        static List<string> describeFleets()
        {
            var result = new List<string>();
            foreach (Actor a in FleetManager.I.getAllActors())
            {
                Fleet f = FleetManager.I.getFleet(a);
                if (f.boats.Contains(a))
                    result.Add(f.faction + "/" + f.controllable + ": " + a.ID + "(" + a.actorTypeID + ") crew " + string.Join(",", a.crew.Select(c => c.ID))
                        + " cargo " + string.Join(",", f.cargo.getAllItems(false).Select(i => i.ID + "x" + i.quantity)));
            }
            return result;
        }

        [Fact]
        public void TheFleetWindowListsThePartysBoatAndAFleetReadsBackFromTheSave()
        {
            game.NewGame();
            Fleet fleet = FleetManager.I.getPlayerFleet();
            Assert.NotNull(fleet);
            Assert.Equal("playerShip", fleet.getFlagship().ID);

            // The travel window's fleet button opens the window on the party's fleet; its crew
            // is at sea, not in the town.
            InputManager.I.handleUIPartInput("toggleFleetWindow_lm", "fleetBtn", -1, "");
            game.Frames(2);
            Window window = GameFixture.Field<Window>(InputManager.I, "fleetWindow");
            UIGrid grid = GameFixture.Field<UIGrid>(InputManager.I, "fleetGrid");
            Assert.True(window.visible);
            Assert.Equal("playerShip", ((UIActorContent)grid.uiPartsDict["b0"]).value);
            Assert.Equal("deckhand1", ((UIActorContent)grid.uiPartsDict["b0_c0"]).value);
            Assert.Equal("", ((UIActorContent)grid.uiPartsDict["b1"]).value);
            InputManager.I.handleUIPartInput("toggleFleetWindow_lm", "closeX", -1, "fleetWindow");
            Assert.False(window.visible);

            // What the save holds of the fleets reads back into the same fleets.
            List<string> before = describeFleets();
            string saved = FleetManager.I.ToString();
            FleetManager.I.clearFleets();
            DataManager.readInTextFileData(saved, false);
            Assert.Equal(before, describeFleets());
            Assert.Contains("player/True: playerShip(skiff) crew deckhand1 cargo foodx10", before);
            Assert.Contains("pirates/False: pirateShip(skiff) crew pirateCaptain,pirateMate cargo ", before);
        }

        /// <summary>A new game, out to sea by the town's pier.</summary>
        void sailOut()
        {
            game.NewGame();
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
        }

        /// <summary>
        /// Out to sea by the town's pier, the party sails as its ship (its flagship is the player), a
        /// pirate fleet in sight gives chase and hails it, and "To arms!" starts the fleet battle.
        /// </summary>
        void sailIntoAFleetBattle(bool quicksaveAtSea = false)
        {
            sailOut();
            Assert.Equal("playerShip", Game1.currentGameState.playerActorID);
            Assert.Equal(new[] { "playerShip" }, Game1.currentGameState.partyActors.Select(a => a.ID).ToArray());
            if (quicksaveAtSea) press(Keys.F5);
            hailedToArms(ZoneManager.I.getActor("pirateShip"), new TileCoord(10, 20));
        }

        /// <summary>
        /// The pirate ship, put in sight at a tile, chases the party's ship and hails it, and "To
        /// arms!" starts the fleet battle.
        /// </summary>
        void hailedToArms(Actor pirate, TileCoord at)
        {
            pirate.positionTC = at;
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.dialog, 600));
            Assert.Equal(pirate.ID, InputManager.I.currentActorTalkingTo);
            Assert.Equal("dialog_fleet_aggressive_attack", InputManager.I.currentDialogNode);
            Assert.True(pirate.positionTC.distanceInTiles(ZoneManager.I.getActor("playerShip").positionTC) <= 1);

            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_0", 0, "");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zFleetBattle" && ZoneManager.I.combatMode, 600));
        }

        void press(Keys key)
        {
            game.Until(() => InputManager.I.delay_preventInteraction <= 0 && ZoneManager.I.delayUntilNextAction <= 0, 900);
            game.Press(key);
        }

        [Fact]
        public void QuickloadDuringABoardingBringsBackTheCrewAsQuicksavedAtSea()
        {
            sailIntoAFleetBattle(true);
            Tasker.executeTask(new Task("boardActor,playerShip,pirateShip"), "pirateShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_playerShip" && ZoneManager.I.combatMode, 900));
            ZoneManager.I.getActor("player").modifyAV("HP", -4);
            Assert.True(InputManager.I.handleConsoleCommand("godmode"));
            Assert.True(ZoneManager.I.getActor("player").unkillable);

            // F9 twice: the quicksave is loaded into the running game, the boarding's crew left behind.
            press(Keys.F9); press(Keys.F9);
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && !InputManager.I.loading && Game1.currentGameMode == Game1.GameMode.Game, 900));
            Actor hero = ZoneManager.I.getActor("playerShip").crew.Single(a => a.ID == "player");
            Assert.Equal(10f, hero.getActorValue("HP"));
            Assert.False(hero.unkillable);
        }

        [Fact]
        public void AtSeaAPirateFleetChasesThePlayersShipAndMeetingItStartsAFleetBattle()
        {
            sailIntoAFleetBattle();
            // The party is the fleet; each side comes in at its travel points (A1, B1).
            Actor pirate = ZoneManager.I.getActor("pirateShip");
            Assert.Same(FleetManager.I.getFleet(pirate), ZoneManager.I.enemyFleet);
            Assert.Equal(new[] { "playerShip" }, Game1.currentGameState.partyActors.Select(a => a.ID).ToArray());
            Assert.Equal(new TileCoord(6, 8), ZoneManager.I.getActor("playerShip").positionTC);
            Assert.Equal(new TileCoord(17, 8), pirate.positionTC);
        }

        [Fact]
        public void SinkingThePirateShipWinsTheBattleAndTheShipSailsOnWhereItWas()
        {
            sailIntoAFleetBattle();
            TileCoord left = new TileCoord((int)Game1.currentGameState.getGlobalVar("playerX"), (int)Game1.currentGameState.getGlobalVar("playerY"));
            Actor pirate = ZoneManager.I.getActor("pirateShip");
            pirate.applyAVEffect("HP", -9999f, -2f);
            pirate.becomeIncapped(false, true);
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && !ZoneManager.I.combatMode && !InputManager.I.loading, 900));
            Assert.Equal("playerShip", Game1.currentGameState.playerActorID);
            Assert.Equal(left, ZoneManager.I.getActor("playerShip").positionTC);
            // The beaten pirate fleet is gone from the sea.
            Assert.Null(FleetManager.I.getActor("pirateShip"));
            Assert.True(game.Until(() => !ZoneManager.I.z.actors.ContainsKey("pirateShip"), 300));
        }

        [Fact]
        public void ANewDayAtSeaWithTheBlackGullGoneSpawnsANewPirateBattleFleet()
        {
            sailOut();
            // The Black Gull's fleet is gone, as when beaten: the pirates are below their minimum.
            FleetManager.I.removeFleet(FleetManager.I.getFleet(ZoneManager.I.getActor("pirateShip")), true);
            Game1.debugMessages.Clear();
            Actor flagship = aNewPirateFleetSpawns();
            Assert.DoesNotContain(Game1.debugMessages.Keys, k => k.StartsWith("Error"));
            Assert.Equal("skiff", flagship.actorTypeID);
            Assert.Contains(flagship.crew, c => c.ID == "piratePrefab");
        }

        [Fact]
        public void AnEffectLastingTwoDaysOnACrewMemberAtSeaEndsAfterTheSecondDay()
        {
            sailOut();
            Actor deckhand = ZoneManager.I.getActor("playerShip").crew.Single(c => c.ID == "deckhand1");
            float hpMax = deckhand.getActorValue("HPMax");
            deckhand.applyAVEffect(new ActorValueEffect("blessing", "HPMax", 5, 2) { durationIsWorldtimeDays = true });
            Assert.Equal(hpMax + 5, deckhand.getActorValue("HPMax"));

            // Each "time,24" task is a day at sea; the effect holds through the first.
            Tasker.executeTask(new Task("time,24"), "playerShip");
            Assert.Equal(hpMax + 5, deckhand.getActorValue("HPMax"));
            Tasker.executeTask(new Task("time,24"), "playerShip");
            Assert.Equal(hpMax, deckhand.getActorValue("HPMax"));
        }

        /// <summary>
        /// Days pass (the "time" task) until the pirates, with no fleet at sea, spawn a new one; the
        /// faction tries its spawn 7 days in 10. Its flagship, once at sea.
        /// </summary>
        Actor aNewPirateFleetSpawns()
        {
            for (int day = 0; day < 10 && FleetManager.I.getFleets("pirates", false, true).Count == 0; day++)
            {
                Tasker.executeTask(new Task("time,24"), "playerShip");
                game.Until(() => FleetManager.I.getFleets("pirates", false, true).Count > 0, 60);
            }
            Actor flagship = Assert.Single(FleetManager.I.getFleets("pirates", false, true)).getFlagship();
            Assert.True(game.Until(() => ZoneManager.I.getActor(flagship.ID) == flagship, 10));
            return flagship;
        }

        [Fact]
        public void BoardingTheEnemyFlagshipTakesTheCrewsAboard()
        {
            sailIntoAFleetBattle();
            Tasker.executeTask(new Task("boardActor,pirateShip,playerShip"), "playerShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_pirateShip" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            game.Frames(1);
            // The pirates hold their deck at the A points (from the next frames on, their idle AI
            // may walk them off); the ship's crew (the deckhand and the party aboard) jumps across.
            Assert.Equal(new TileCoord(10, 4), ZoneManager.I.getActor("pirateCaptain").positionTC);
            Assert.Equal(new TileCoord(10, 5), ZoneManager.I.getActor("pirateMate").positionTC);
            Assert.True(game.Until(() => ZoneManager.I.combatMode, 600));
            string[] crew = { "deckhand1", "player", "ally1", "ally2", "ally3" };
            Assert.Contains(Game1.currentGameState.playerActorID, crew);
            // They land on the boarded ship's B points, one each.
            var landed = crew.Select(id => ZoneManager.I.getActor(id).positionTC.ToString()).OrderBy(t => t);
            Assert.Equal(new[] { "3,4", "4,4", "4,5", "5,3", "5,6" }, landed);
        }

        [Fact]
        public void WinningABoardingBringsTheBoardersBackAndThePartySailsOnAsTheFlagship()
        {
            sailIntoAFleetBattle();
            Tasker.executeTask(new Task("boardActor,pirateShip,playerShip"), "playerShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_pirateShip" && ZoneManager.I.combatMode, 900));
            // The boarding's time (the board action's) is queued in the turn order as its end.
            Assert.Contains(ZoneManager.I.z.actTimers, t => t.getID() == "endBoarding_act" && t.timeToAct == 80f);

            // Every defender falls: the boarders go back to their ship, and the fleet battle goes
            // on with the boarded ship crewless, which wins it.
            foreach (string id in new[] { "pirateCaptain", "pirateMate" })
            {
                Actor pirate = ZoneManager.I.getActor(id);
                pirate.applyAVEffect("HP", -9999f, -2f);
                pirate.becomeIncapped(false, true);
            }
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zFleetBattle" && !InputManager.I.loading, 900));
            Assert.False(ZoneManager.I.boardingMode);
            Assert.Equal(new TileCoord(6, 8), ZoneManager.I.getActor("playerShip").positionTC);
            Assert.True(FleetManager.I.getActor("pirateShip").getActorValue("crewless") > 0);
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && !ZoneManager.I.combatMode && !InputManager.I.loading, 900));
            Assert.Equal(new[] { "playerShip" }, Game1.currentGameState.partyActors.Select(a => a.ID).ToArray());
            Assert.Equal("playerShip", Game1.currentGameState.playerActorID);
            Assert.Equal(new[] { "ally1", "ally2", "ally3", "deckhand1", "player" }, ZoneManager.I.getActor("playerShip").crew.Select(a => a.ID).OrderBy(id => id));
            Assert.Null(FleetManager.I.getActor("pirateShip"));
        }

        [Fact]
        public void TheBoardKeyUsedOnTheAdjacentPirateShipStartsTheBoarding()
        {
            sailIntoAFleetBattle();
            ZoneManager.I.getActor("pirateShip").positionTC = new TileCoord(7, 8);
            Assert.True(game.Until(() => ZoneManager.I.currentTurn == "playerShip" && ZoneManager.I.delayUntilNextAction <= 0 && InputManager.I.delay_preventInteraction <= 0, 900));
            // Key 1 (the ship's first action, Board) picks the adjacent sea tiles; "use" on the
            // pirate ship's tile, as the window does, lays alongside and the crew jumps across.
            List<Keys> held = GameFixture.HeldKeys();
            held.Add(Keys.D1); game.Frames(1); held.Remove(Keys.D1); game.Frames(1);
            Assert.Equal("board", GameFixture.Field<string>(InputManager.I, "actionToCast"));
            Assert.Contains(new TileCoord(7, 8), Game1.camera.tileHighlightsRed);
            Game1.camera.tileSelectorPosition = new TileCoord(7, 8);
            Game1.camera.tileSelectorVisible = true;
            ControlsManager.I.commandPressed["use"] = true;
            try { typeof(InputManager).GetMethod("handleTileSelection_executeButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(InputManager.I, new object[] { "playerShip" }); }
            finally { ControlsManager.I.commandPressed["use"] = false; }
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_pirateShip" && ZoneManager.I.combatMode, 900));
        }

        [Fact]
        public void WhenThePiratesBoardTheShipItsCrewDefendsItAsTheParty()
        {
            sailIntoAFleetBattle();
            Tasker.executeTask(new Task("boardActor,playerShip,pirateShip"), "pirateShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_playerShip" && ZoneManager.I.combatMode, 900));
            Assert.Equal(new[] { "ally1", "ally2", "ally3", "deckhand1", "player" }, Game1.currentGameState.partyActors.Select(a => a.ID).OrderBy(id => id));
        }

        /// <summary>The pirates' crew on the deck of the party's ship falls.</summary>
        void winTheDefence()
        {
            foreach (Actor pirate in ZoneManager.I.z.actors.Values.Where(a => a.hostile).ToList())
            {
                pirate.applyAVEffect("HP", -9999f, -2f);
                pirate.becomeIncapped(false, true);
            }
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && !ZoneManager.I.combatMode && !InputManager.I.loading, 1500));
        }

        [Fact]
        public void ASecondPirateFleetBoardingThePartysShipMeetsItsCrewOnDeck()
        {
            sailIntoAFleetBattle();
            Tasker.executeTask(new Task("boardActor,playerShip,pirateShip"), "pirateShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_playerShip" && ZoneManager.I.combatMode, 900));
            winTheDefence();

            // The deck kept from the first boarding holds the crew's old copies; the crew at sea
            // takes their place, on the A points.
            Actor skiff = aNewPirateFleetSpawns();
            hailedToArms(skiff, ZoneManager.I.getActor("playerShip").positionTC + new TileCoord(1, 0));
            Tasker.executeTask(new Task("boardActor,playerShip," + skiff.ID), skiff.ID);
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_playerShip" && ZoneManager.I.combatMode, 900));
            foreach (Actor a in FleetManager.I.getActor("playerShip").crew)
                Assert.Same(a, ZoneManager.I.getActor(a.ID, false));
            Assert.Equal(new TileCoord(10, 4), ZoneManager.I.getActor("deckhand1").positionTC);
            Assert.Contains(ZoneManager.I.getActor(Game1.currentGameState.playerActorID, false), FleetManager.I.getActor("playerShip").crew);
            game.Frames(2);
            winTheDefence();
        }
    }
}
