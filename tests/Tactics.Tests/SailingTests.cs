using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;
using Xunit.Abstractions;

namespace Tactics.Tests
{
    [Collection("game")]
    public class SailingTests
    {
        readonly GameFixture game;
        readonly ITestOutputHelper o;
        public SailingTests(GameFixture game, ITestOutputHelper o) { this.game = game; this.o = o; }

        static List<Keys> Held() => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        void P(string s) { var gs = Game1.currentGameState; o.WriteLine(s + ": zone " + ZoneManager.I.z.ID + " player " + gs.playerActorID + " at " + ZoneManager.I.getPlayer().positionTC + " party " + string.Join(",", gs.partyActors.Select(a => a.ID + "@" + a.positionTC)) + " time " + gs.worldTime + " mode " + InputManager.I.currentMode + " tiles " + gs.getGlobalVar("tilesSailed")); }
        void Hold(Keys k, int n) { Held().Add(k); try { game.Frames(n); } finally { Held().Remove(k); } }

        [Fact]
        public void Explore2()
        {
            game.NewGame();
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            Actor pirate = ZoneManager.I.getActor("pirateShip");
            pirate.positionTC = new TileCoord(10, 20);
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.dialog, 600));
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "dialogOption_0", 0, "");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zFleetBattle" && ZoneManager.I.combatMode, 600));
            Tasker.executeTask(new Task("boardActor,pirateShip,playerShip"), "playerShip");
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "bz_pirateShip" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            for (int f = 0; f < 8; f++)
            {
                o.WriteLine(f + ": " + string.Join(" ", ZoneManager.I.z.actors.Values.Select(a => a.ID + "@" + a.positionTC)) + " sz " + string.Join(" ", ZoneManager.I.specialZones.SelectMany(z => z.zone.actors.Values).Select(a => a.ID + "@" + a.positionTC)));
                game.Frames(1);
            }
            game.Frames(120);
            o.WriteLine("later: " + string.Join(" ", ZoneManager.I.z.actors.Values.Select(a => a.ID + "@" + a.positionTC)) + " player " + Game1.currentGameState.playerActorID + " combat " + ZoneManager.I.combatMode);
        }

        [Fact]
        public void Explore()
        {
            game.NewGame();
            P("start");
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            game.Frames(30);
            P("sea");
            o.WriteLine("crew " + string.Join(",", ZoneManager.I.getPlayer().crew.Select(c => c.ID)));
            foreach (Actor a in FleetManager.I.getAllActors()) o.WriteLine(a.ID + " power " + a.getPowerLevel(false) + " brav " + a.bravery);
            Actor pf = ZoneManager.I.getActor("pirateShip");
            o.WriteLine("fleets " + FleetManager.I.getFleet(pf).getPowerLevel() + " vs " + FleetManager.I.getPlayerFleet().getPowerLevel() + " brav " + pf.bravery);
            Hold(Keys.Up, 20);
            game.Frames(30);
            P("up");
            game.Until(() => ZoneManager.I.z.ID == "zTown1" && !InputManager.I.loading && InputManager.I.currentMode == InputManager.gameMode.travel, 600);
            game.Frames(30);
            P("land");
            o.WriteLine("inv " + string.Join(",", ZoneManager.I.getPlayer().inventory.getAllItems(false).Select(i => i.ID + "x" + i.quantity)));
            // back to sea
            ZoneManager.I.z.getTrigger("toSea").executeTrigger(ZoneManager.I.getPlayer());
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "eral" && Game1.currentGameMode == Game1.GameMode.Game && !InputManager.I.loading, 600));
            game.Frames(30);
            P("sea2");
            o.WriteLine("crew " + string.Join(",", ZoneManager.I.getPlayer().crew.Select(c => c.ID)));
        }
    }
}
