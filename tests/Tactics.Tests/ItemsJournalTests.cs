using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Items taken from the ground with the mouse, a potion drunk from its quickslot key, and a
    /// journal entry gained by examining, in zTown1 and zField1.
    /// </summary>
    [Collection("game")]
    public class ItemsJournalTests
    {
        readonly GameFixture game;
        public ItemsJournalTests(GameFixture game) { this.game = game; }

        static InputManager IM => InputManager.I;

        static void Invoke(string method, params object[] args)
        {
            typeof(InputManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IM, args);
        }

        /// <summary>A short left click on a ground tile, as the travel mouse handler passes it on.</summary>
        static void ClickGround(TileCoord tc)
        {
            Vector2 pos = Game1.camera.getTileCoordScreenPosition(tc) + Game1.tileCenter;
            ControlsManager.I.positionOnMousePressed = pos;
            ControlsManager.I.commandPressed["lm"] = true;
            ControlsManager.I.commandLastPressed["lm"] = 0f;
            try { IM.mouse_itemDragAndDrop(ZoneManager.I.getPlayer().positionTC, pos); }
            finally { ControlsManager.I.commandPressed["lm"] = false; }
        }

        // Faults: gold clicked up was held like any item and put away into the stash as an item;
        // and a command never pressed (the stash key) read as released this instant, so every
        // item clicked up went straight to the stash instead of the hand.
        [Fact]
        public void ClickedUpGoldBecomesMoneyAndAnotherItemGoesToTheHand()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            ZoneManager.I.repositionActor(ZoneManager.I.getPlayer(), new TileCoord(16, 5), false);
            game.Frames(2);
            int money = gs.money;

            ClickGround(new TileCoord(17, 4));
            Assert.Equal(money + 15, gs.money);
            Assert.DoesNotContain(ZoneManager.I.getTile(new TileCoord(17, 4)).items, i => i.ID == "gp");
            Assert.Equal(0, IM.heldItems.numOfItem());
            Assert.Equal(0, gs.stashInventory.numOfItem("gp"));

            ClickGround(new TileCoord(14, 4));
            Assert.Equal("seaChart", IM.heldItems.getItem(true)?.ID);
            Assert.Equal(0, gs.stashInventory.numOfItem("seaChart"));
            ClickGround(new TileCoord(15, 4)); // and put down again
            Assert.Equal(0, IM.heldItems.numOfItem());
            Assert.Contains(ZoneManager.I.getTile(new TileCoord(15, 4)).items, i => i.ID == "seaChart");
        }

        // Fault: the item keys used a quickslot item as if it were not in the actor's inventory,
        // so a potion was taken into the hand instead of drunk.
        [Fact]
        public void APotionDrunkFromItsQuickslotKeyHealsItsHolder()
        {
            game.NewGame();
            Actor hero = ZoneManager.I.getPlayer();
            hero.equipItem(hero.unequipItem(3), 1); // the potions into the second hand: key "item2"
            hero.modifyAV("HP", -5);
            float hp = hero.getActorValue("HP");
            int potions = hero.inventory.numOfItem("potion");

            ControlsManager.I.commandReleased["item2"] = true;
            try { Invoke("keyboard_actionShortcuts", hero); }
            finally { ControlsManager.I.commandReleased["item2"] = false; }
            Assert.Equal("drinkPotion", IM.actionToCast);
            Assert.Equal(0, IM.heldItems.numOfItem());

            Game1.camera.tileSelectorPosition = hero.positionTC;
            Game1.camera.tileSelectorVisible = true;
            ControlsManager.I.commandPressed["use"] = true;
            try { Invoke("handleTileSelection_executeButton", ""); }
            finally { ControlsManager.I.commandPressed["use"] = false; }
            Assert.True(game.Until(() => hero.getActorValue("HP") > hp, 300));
            Assert.Equal(hp + 3, hero.getActorValue("HP"));
            Assert.Equal(potions - 1, hero.inventory.numOfItem("potion"));
        }

        [Fact]
        public void ExaminingABanditAddsItsCreatureEntryOnce()
        {
            game.NewGame();
            ZoneManager.I.moveToNewZone("zField1", new TileCoord(1, 8));
            Assert.True(game.Until(() => !IM.loading && Game1.currentGameMode == Game1.GameMode.Game && ZoneManager.I.z.ID == "zField1", 600));
            Actor bandit = ZoneManager.I.getActor("bandit1");
            Assert.DoesNotContain("creature_bandit", Game1.currentGameState.kj);

            for (int i = 0; i < 2; i++)
            {
                IM.handleUIPartInput("examineMode_toggle"); // the examine key
                Assert.True(IM.examineMode);
                ControlsManager.I.commandPressed["lm"] = true;
                try { Assert.True(IM.tryExamine(bandit, "lm")); }
                finally { ControlsManager.I.commandPressed["lm"] = false; }
                Assert.True(IM.journalWindow.visible);
                IM.handleUIPartInput("closeWindow_journal_lm");
            }
            Assert.Single(Game1.currentGameState.kj, "creature_bandit");
        }
    }
}
