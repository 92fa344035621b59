/*
 * Runs the debug console's own commands through InputManager.handleConsoleCommand and checks what
 * each one changes: the journal, fog, kill tallies, UI switches, modes, zones, items, ports, party
 * members and ranks. handleConsoleCommand returns true when a command is taken and false when it
 * is refused, and the tests assert both outcomes. The tests read each answer back either by its
 * message key through Game1.debug_getString or as all messages together through Shown. Every test
 * in the "game" collection shares one running game, so a test that sets a global switch puts it
 * back in a finally block, and most tests start from game.NewGame().
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// The debug console's own commands, typed as the console hands them on
    /// (InputManager.handleConsoleCommand), a test for each family sharing code, and the console's
    /// answers clearing while it stays open.
    /// </summary>
    [Collection("game")]
    public class ConsoleCommandTests
    {
        readonly GameFixture game;
        public ConsoleCommandTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Hands the line over as if it had been typed and entered. The result is false for an
        /// unknown name, a wrong type or a repeated completion, and the refusal text then names the
        /// bad argument.
        /// </summary>
        static bool Run(string line) => InputManager.I.handleConsoleCommand(line);

        /// <summary>
        /// Gathers every debug message now shown into one string, so a refusal can be checked by
        /// the argument it names rather than by a message key.
        /// </summary>
        static string Shown => Game1.getAllDebugMessages(new List<string>());

        /// <summary>
        /// Reads the state anew on each use, so it always follows the state Game1 holds at that
        /// moment.
        /// </summary>
        static GameState Gs => Game1.currentGameState;

        [Fact]
        public void AnAnswerClearsWhileTheConsoleStaysOpen()
        {
            game.NewGame();
            // The console is opened first, so the mode check below shows that clearing the answer
            // leaves the console open.
            InputManager.I.changeMode(InputManager.gameMode.console);
            game.Frames(1);
            Assert.True(Run("help"));
            Assert.NotEqual("", Game1.debug_getString("help"));
            // With the timer this short, ten frames run it out. The "help" entry then empties,
            // while the "~" entry keeps the typed line.
            Game1.debugMessageTimer = 0.05f; // the answer's 10 seconds nearly over
            game.Frames(10);
            Assert.Equal(InputManager.gameMode.console, InputManager.I.currentMode);
            Assert.Equal("", Game1.debug_getString("help"));
            Assert.NotEqual("", Game1.debug_getString("~")); // the typed line is still shown
            // Leaves console mode before the test ends, because the game is shared with the other
            // tests.
            InputManager.I.changeMode(InputManager.gameMode.travel);
        }

        [Fact]
        public void JournalIsFilledClearedRearrangedAndGivenGoals()
        {
            game.NewGame();
            // filljournal adds one journal entry for each journal entry definition, so the two
            // counts match.
            Assert.True(Run("filljournal"));
            Assert.Equal(Data.journalEntries.Count, Gs.kj.Count);
            // clearj does not empty the journal. What is left holds only entries from the default
            // list.
            Assert.True(Run("clearj"));
            Assert.NotEmpty(Gs.kj);
            Assert.All(Gs.kj, e => Assert.Contains(e, Data.defaultkj));

            string first = Gs.kj[0];
            // The number is the target index, so the first entry moved "2" ends up third.
            Assert.True(Run("moveJournal " + first + " 2"));
            Assert.Equal(first, Gs.kj[2]);
            Assert.False(Run("moveJournal noSuchEntry"));
            Assert.Contains("noSuchEntry", Shown);

            // Everything after the command name, spaces included, is stored as the goal text. The
            // first goal goes into goal0, and completing it sets goal0Done to "1".
            Assert.True(Run("addJournalGoal find the isle"));
            Assert.Equal("find the isle", Gs.getGlobalVar_string("goal0"));
            Assert.True(Run("completeJournalGoal find the isle"));
            Assert.Equal("1", Gs.getGlobalVar_string("goal0Done"));
            Assert.False(Run("completeJournalGoal find the isle")); // done already
        }

        [Fact]
        public void FogIsSwitchedOnResetAndCleared()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            // The fog flags stay set on the zone and the camera, so the finally block switches fog
            // off again for the later tests.
            try
            {
                // setFog true turns on both the zone's fog and the camera's fog drawing.
                Assert.True(Run("setFog true"));
                Assert.True(zm.z.fogOfWar && Game1.camera.drawFogOfWar);
                Assert.True(Run("resetfog"));
                // Cast is needed because the stored fog memory enumerates untyped. After resetfog
                // at least one tile is unknown, and after clearfog every tile is known.
                Assert.Contains(Gs.zoneFogOfWar[zm.z.ID].Cast<GameState.TileMemory>(), t => !t.known);
                Assert.True(Run("clearfog"));
                Assert.All(Gs.zoneFogOfWar[zm.z.ID].Cast<GameState.TileMemory>(), t => Assert.True(t.known));
            }
            finally { Run("setFog false"); }
        }

        [Fact]
        public void CalcCountsANumberTypedAlone()
        {
            // No game is started here, because calc needs none. A lone number comes back as
            // itself.
            Assert.True(Run("calc 7"));
            Assert.Equal("7", Game1.debug_getString("calc"));
            // 3*4 is worked out before the addition (12 + 2), which gives "14".
            Assert.True(Run("calc 2+3*4"));
            Assert.Equal("14", Game1.debug_getString("calc"));
        }

        [Fact]
        public void KillTallyIsSetAndShownAndAWrongTypeIsAnswered()
        {
            game.NewGame();
            // setk sets the tally for the name, and kills then lists it as name:count.
            Assert.True(Run("setk bandit 3"));
            Assert.Equal(3, Gs.getNumberOfKills("bandit"));
            Assert.True(Run("kills"));
            Assert.Contains("bandit:3", Game1.debug_getString("kills"));
            // An unknown kill type is refused, and the message names it.
            Assert.False(Run("setk nosuch 2"));
            Assert.Contains("nosuch", Shown);
            Assert.False(Run("killcrew " + Gs.playerActorID)); // a man on foot has no crew
        }

        [Fact]
        public void SwitchesHideAndShowTheMenusQuickslotsAndParty()
        {
            game.NewGame();
            try
            {
                // The game starts with the menus shown, so a single toggle hides them.
                Assert.True(Run("toggleMenus"));
                Assert.True(Game1.hideMenus);
                // The forced hiding shows on InputManager only after a frame has run.
                Assert.True(Run("toggleQuickslots true"));
                game.Frames(1);
                Assert.True(InputManager.I.hideQuickslots);
                // With no argument the forced hiding is lifted, and the quickslots follow the
                // saved hiddenUI flag again.
                Assert.True(Run("toggleQuickslots"));
                Assert.Equal(Gs.hiddenUI, InputManager.I.hideQuickslots); // the block is lifted

                // hideparty makes each party member's invisibility timer positive, and hidep sets
                // every timer back to zero.
                Assert.True(Run("hideparty"));
                Assert.All(Gs.partyActors, p => Assert.True(p.invisibleTimer > 0));
                Assert.True(Run("hidep"));
                Assert.All(Gs.partyActors, p => Assert.Equal(0f, p.invisibleTimer));
            }
            finally { Game1.hideMenus = false; }
        }

        [Fact]
        public void BuildAndOverseerModesAreEnteredAndLeft()
        {
            game.NewGame();
            // Build mode is entered from the console, as it is when typed there.
            InputManager.I.changeMode(InputManager.gameMode.console);
            Assert.True(Run("build"));
            Assert.Equal(InputManager.gameMode.build, InputManager.I.currentMode);
            InputManager.I.changeMode(InputManager.gameMode.console);
            // "b" typed from the console leads back to travel mode, not into build mode again.
            Assert.True(Run("b"));
            Assert.Equal(InputManager.gameMode.travel, InputManager.I.currentMode);

            // The player ID is kept, so the test can show that leaving overseer mode gives control
            // back to the same actor.
            string player = Gs.playerActorID;
            Assert.True(Run("overseer"));
            Assert.Equal(InputManager.gameMode.overseer, InputManager.I.currentMode);
            // A second "overseer" leaves the mode, clears the zone's overseer flag and returns to
            // travel.
            Assert.True(Run("overseer"));
            Assert.False(ZoneManager.I.z.overseerMode);
            Assert.Equal(InputManager.gameMode.travel, InputManager.I.currentMode);
            Assert.Equal(player, Gs.playerActorID);
        }

        [Fact]
        public void WorldAndZonePrefixCommandsTravelAndAWrongZoneIsAnswered()
        {
            game.NewGame();
            // The "z" prefix is joined to the name, so the zone looked for is "znosuch". It is
            // refused, and the game stays in the town.
            Assert.False(Run("z nosuch"));
            Assert.Contains("znosuch", Shown);
            Assert.Equal("zTown1", ZoneManager.I.z.ID);

            Assert.True(Run("world")); // out of the port the way its exit leads
            // The zone change finishes over several frames, so the test steps up to 900 frames
            // until the overworld is loaded.
            Assert.True(game.Until(() => ZoneManager.I.z.ID == Globals.ZONE_NAME_OVERWORLD && !InputManager.I.loading, 900));
            Assert.True(Run("z Field1"));
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zField1" && !InputManager.I.loading, 900));
        }

        [Fact]
        public void ScreenshotIsWrittenBesideTheSaves()
        {
            game.NewGame();
            // The path of the written file is kept as the command's answer. It lies under the
            // settings folder and is deleted once checked.
            Assert.True(Run("screenshot"));
            string path = Game1.debug_getString("screenshot");
            Assert.StartsWith(Data.filepath_Ini, path);
            Assert.True(new FileInfo(path).Length > 0);
            File.Delete(path);
        }

        [Fact]
        public void ItemsOfAnotherZoneAreCountedAndTakenAndItsCopyDeleted()
        {
            game.NewGame();
            ZoneManager zm = ZoneManager.I;
            // The answer lists each other zone holding the item as "zoneID:".
            Assert.True(Run("howmanyWorld potion"));
            Assert.Contains("zField1:", Game1.debug_getString("howmanyWorld"));
            // Counts the potions reachable here: those in the stash plus those lying in the
            // current zone.
            int here = Gs.stashInventory.numOfItem("potion") + zm.z.numOfItems("potion");

            // The other zone's potions are brought over, so the count here rises and zField1 drops
            // out of the list.
            Assert.True(Run("getItemsFromZone zField1"));
            Assert.True(Gs.stashInventory.numOfItem("potion") + zm.z.numOfItems("potion") > here);
            Assert.True(Run("howmanyWorld potion"));
            Assert.DoesNotContain("zField1:", Game1.debug_getString("howmanyWorld"));
            Assert.False(Run("getItemsFromZone nosuch"));

            // A zone that has been deleted is gone from the current data, so a second deletion is
            // refused.
            Assert.True(Run("deleteZone zField1")); // built again, items and all, when next entered
            Assert.False(DataManager.checkIfZoneExistsInCurrentData("zField1"));
            Assert.False(Run("deleteZone zField1"));
        }

        [Fact]
        public void PortsChangeHandsAndCafeFood()
        {
            game.NewGame();
            Location town = Gs.getCurrentLocation();
            // The current location becomes a player port, and its faction is then locked against
            // ordinary changes.
            Assert.True(Run("setupLocationAsPlayerPort"));
            Assert.Equal("player", town.getFactionID());
            Assert.False(town.canChangeFaction());
            // The conversion still reaches a locked player port. An unknown faction is refused.
            Assert.True(Run("convertPlayerPortsToFaction pirates"));
            Assert.Equal("pirates", town.getFactionID());
            Assert.False(Run("convertPlayerPortsToFaction nobody"));

            // The cafe food takes any known item type ID, and an unknown ID is refused.
            Assert.True(Run("changeCafeFood cloth"));
            Assert.Equal("cloth", town.cafeFood_itemTypeID);
            Assert.False(Run("changeCafeFood nothing"));
        }

        [Fact]
        public void APartyMemberBecomesAVendorIsGivenXPAndRejoins()
        {
            game.NewGame();
            // Picks the first party member that is not the player.
            Actor ally = Gs.partyActors.First(p => p.ID != Gs.playerActorID);
            // Picks a dialog node that no actor in the zone uses yet, so every later lookup by
            // node finds only the ally.
            string node = Data.dialogNodes.Keys.First(n => !ZoneManager.I.z.actors.Values.Any(a => a.dialogNodeID == n));
            // The ally leaves the party and is given the node. Later commands find it through that
            // node.
            Assert.True(Run("setPartyActorAsVendor " + ally.ID + " " + node));
            Assert.DoesNotContain(ally, Gs.partyActors);
            Assert.Equal(node, ally.dialogNodeID);

            float xp = ally.getTotalXPEarned();
            // The amount is a formula, worked out before it is given ("10*2").
            Assert.True(Run("giveMathXPToActorWithDialogNodeID " + node + " 10*2"));
            Assert.True(ally.getTotalXPEarned() > xp);

            // Rejoining takes the ally back out of the node lookup, so a second call is refused.
            Assert.True(Run("readdVendorToParty " + node));
            Assert.Contains(ally, Gs.partyActors);
            Assert.False(Run("readdVendorToParty " + node)); // nobody answers with it now
        }

        [Fact]
        public void AbilityRanksAreGivenAndTheirCostsShown()
        {
            game.NewGame();
            Actor player = ZoneManager.I.getPlayer();
            // Uses the first action of the player's class that has an entry in the action data.
            string action = Data.actorClasses[player.actorClass].actions.First(a => Data.actions.ContainsKey(a));
            float rank = player.getActorValue(action);
            // abil raises the rank, which is the actor value named after the action, by one.
            Assert.True(Run("abil " + action));
            Assert.Equal(rank + 1, player.getActorValue(action));
            Assert.False(Run("abil nosuch"));

            // testskillcost lists a cost for each rank, starting from "rank 0:". xpcost lists
            // name:cost pairs for the value given.
            Assert.True(Run("testskillcost " + action));
            Assert.Contains("rank 0:", Game1.debug_getString("testskillcost"));
            Assert.True(Run("xpcost PhysAtk"));
            Assert.Contains("PhysAtk:150,", Game1.debug_getString("xpcost"));
        }
    }
}
