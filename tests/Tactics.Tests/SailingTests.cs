using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Out to sea from zTown1's south pier, where the party is its ship, and back to land at the
    /// town's harbour with the same party on foot.
    /// </summary>
    [Collection("game")]
    public class SailingTests
    {
        readonly GameFixture game;
        public SailingTests(GameFixture game) { this.game = game; }

        static List<Keys> Held() => GameFixture.HeldKeys();

        bool Arrived(string zoneID) => game.Until(() => ZoneManager.I.z.ID == zoneID && !InputManager.I.loading
            && Game1.currentGameMode == Game1.GameMode.Game && InputManager.I.currentMode == InputManager.gameMode.travel, 900);

        /// <summary>The party on foot: each member with its items.</summary>
        static List<string> describeParty() => Game1.currentGameState.partyActors
            .Select(a => a.ID + ":" + string.Join(",", a.inventory.getAllItems(false).Select(i => i.ID + "x" + i.quantity))).ToList();

        /// <summary>Holds the key until the ship sets off (or for a while if it can't), then lets go: one tile.</summary>
        TileCoord sail(Keys key)
        {
            Actor ship = ZoneManager.I.getPlayer();
            game.Until(() => InputManager.I.delay_preventInteraction <= 0 && ZoneManager.I.delayUntilNextAction <= 0, 120);
            Held().Add(key);
            try { game.Until(() => ZoneManager.I.z.ID != "eral" || ship.movement != Microsoft.Xna.Framework.Vector2.Zero, 30); }
            finally { Held().Remove(key); }
            game.Until(() => ZoneManager.I.z.ID != "eral" || ship.movement == Microsoft.Xna.Framework.Vector2.Zero, 120);
            return ship.positionTC;
        }

        /// <summary>From the pier to sea as the pier's exit takes the party.</summary>
        void goToSea()
        {
            game.NewGame();
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(Arrived("eral"));
        }

        [Fact]
        public void FromThePierThePartySailsAndLandsAtTheHarbourWithTheSamePartyOnFoot()
        {
            game.NewGame();
            Actor hero = ZoneManager.I.getActor("player");
            hero.inventory.addItem(new Item("woodPlank", 2));
            List<string> onFoot = describeParty();
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(hero);
            Assert.True(Arrived("eral"));

            // At sea the party is its ship; those on foot are aboard as the flagship's crew.
            Actor ship = ZoneManager.I.getPlayer();
            Assert.Equal("playerShip", ship.ID);
            Assert.Equal(new[] { "deckhand1", "player", "ally1", "ally2", "ally3" }, ship.crew.Select(c => c.ID).ToArray());
            Assert.Same(hero, ship.crew[1]);
            Assert.Same(hero, ZoneManager.I.getPlayer(true));

            // A step west: the ship moves, the overworld trigger counts the tile and time passes.
            float time = Game1.currentGameState.worldTime;
            Assert.Equal(new TileCoord(9, 13), sail(Keys.Left));
            Assert.Equal(1, Game1.currentGameState.getGlobalVar("tilesSailed"));
            Assert.True(Game1.currentGameState.worldTime > time);
            // North is the island's beach: the ship can't sail onto it.
            Assert.Equal(new TileCoord(9, 13), sail(Keys.Up));
            Assert.Equal("eral", ZoneManager.I.z.ID);
            // Back east and north against the harbour: the ship puts in and the party lands.
            Assert.Equal(new TileCoord(10, 13), sail(Keys.Right));
            sail(Keys.Up);
            Assert.True(Arrived("zTown1"));
            Assert.Equal(onFoot, describeParty());
            Assert.Same(hero, ZoneManager.I.getPlayer());
            Assert.Equal(new TileCoord(12, 14), hero.positionTC);
            foreach (Actor a in Game1.currentGameState.partyActors)
                Assert.Same(a, ZoneManager.I.getActor(a.ID));
            Assert.Null(ZoneManager.I.getActor("playerShip"));
        }

        [Fact]
        public void EnterPortPutsInAtThePortNamedOrTheOneBeingTried()
        {
            goToSea();
            Assert.False(InputManager.I.handleConsoleCommand("enterPort nowhere"));
            Game1.currentGameState.setGlobalVar("tryEnterLoc", "portTown");
            Assert.True(InputManager.I.handleConsoleCommand("enterPort"));
            Assert.True(Arrived("zTown1"));
            Assert.Equal(new[] { "player", "ally1", "ally2", "ally3" }, Game1.currentGameState.partyActors.Select(a => a.ID).ToArray());
        }
    }
}
