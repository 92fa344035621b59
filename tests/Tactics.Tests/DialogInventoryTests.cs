using System.Linq;
using System.Reflection;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Talking to the merchant Mira in zTown1 (dialog merchant_hello), trading with her and the
    /// party's inventories, driven through the handlers that clicks and keys reach.
    /// </summary>
    [Collection("game")]
    public class DialogInventoryTests
    {
        readonly GameFixture game;
        public DialogInventoryTests(GameFixture game) { this.game = game; }

        static InputManager IM => InputManager.I;
        static GameState GS => Game1.currentGameState;

        /// <summary>A click on a button: the call Button.handleInput makes on release.</summary>
        static void Press(Button b) { IM.handleUIPartInput(b.action + "_lm", b.name, b.IDnum, b.value); }

        static Button[] Options() { return IM.dialogOptionButtons.Where(b => b.visible).ToArray(); }

        /// <summary>Clicks the dialog (as a left click in dialog mode does) until the replies show.</summary>
        void ClickThroughLines()
        {
            for (int i = 0; i < 6 && !IM.dialogWindowPC.visible; i++)
            {
                IM.handleUIPartInput("advanceDialog");
                game.Frames(2);
            }
            Assert.True(IM.dialogWindowPC.visible, "the replies never showed");
        }

        void Choose(string text)
        {
            Press(Options().Single(b => b.text.Contains(text)));
            game.Frames(2);
        }

        /// <summary>New game, then a click on Mira (InputManager.ActorDragAndSwap: talkToActor) and through her lines.</summary>
        void TalkToMerchant()
        {
            game.NewGame();
            Assert.True(IM.talkToActor("merchant1", true));
            game.Frames(2);
            ClickThroughLines();
        }

        static ContainerUI WindowOf(Container c) { return IM.containerUIs.FirstOrDefault(w => w.visible && w.container == c); }

        /// <summary>A mouse release on a slot of an open container window, as ContainerUI.handleInput passes it on.</summary>
        static void ClickSlot(ContainerUI w, int slot)
        {
            Container c = w.container;
            ControlsManager.I.commandReleased["lm"] = true;
            ControlsManager.I.commandLastPressed["lm"] = 0.05f;
            IM.interactWithContainer(ref c, w.actorID, slot, w.actorInventory, true, "lm");
            ControlsManager.I.commandReleased["lm"] = false;
        }

        /// <summary>Holding the button down on a slot long enough to drag the item out of it.</summary>
        static void DragFromSlot(ContainerUI w, int slot)
        {
            Container c = w.container;
            ControlsManager.I.commandHeld["lm"] = 0.5f;
            IM.interactWithContainer(ref c, w.actorID, slot, w.actorInventory, true, "lm");
            ControlsManager.I.commandHeld["lm"] = 0f;
        }

        static Button ConfirmYes() { return (Button)IM.confirmWindow.uiPartsDict["confirmYes"]; }

        static void PrivateCall(string method, params object[] args)
        {
            typeof(InputManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IM, args);
        }

        [Fact]
        public void TalkingShowsTheRepliesAndChoosingOneMovesOnOrEndsTheDialog()
        {
            TalkToMerchant();
            Assert.Equal(InputManager.gameMode.dialog, IM.currentMode);
            Assert.Equal("merchant_hello", IM.currentDialogNode);
            Assert.Equal(new[] { "Let me see your wares.", "I have things to sell.", "Any news?", "Goodbye." },
                Options().Select(b => b.text.Trim().TrimStart('*')).ToArray());

            Choose("Any news?");
            Assert.Equal("merchant_news", IM.currentDialogNode);
            ClickThroughLines();
            Choose("I'll be careful.");
            Assert.Equal("merchant_hello", IM.currentDialogNode);

            ClickThroughLines();
            Choose("Goodbye.");
            Assert.Equal(InputManager.gameMode.travel, IM.currentMode);
            Assert.Equal("", IM.currentActorTalkingTo);
            Assert.False(IM.dialogWindowPC.visible);
        }

        [Fact]
        public void BuyingTakesThePriceAndPutsTheItemInThePartyStash()
        {
            TalkToMerchant();
            Choose("Let me see your wares.");
            Assert.True(Globals.tradeMode);
            Container wares = ZoneManager.I.getActor("merchant1").inventory;
            ContainerUI shop = WindowOf(wares);
            Assert.NotNull(shop);
            Assert.NotNull(WindowOf(GS.stashInventory));
            int gp = GS.money, price = wares.items[3].getBuyPrice(1, true);
            Assert.Equal("sword_iron", wares.items[3].ID);
            Assert.Equal(40, price);

            ClickSlot(shop, 3);
            Assert.True(IM.confirmWindow.visible);
            Press(ConfirmYes());
            game.Frames(2);

            Assert.Equal(gp - price, GS.money);
            Assert.Equal(1, GS.stashInventory.numOfItem("sword_iron"));
            Assert.Equal(0, IM.heldItems.numOfItem());
        }

        [Fact]
        public void ThePartyInventoryOpensAndAWeaponMovesIntoAnotherMembersHand()
        {
            game.NewGame();
            Actor hero = ZoneManager.I.getPlayer(), oren = ZoneManager.I.getActor("ally2");
            IM.togglePartyInventories(true); // the "inventory" key
            game.Frames(2);
            ContainerUI heroInv = WindowOf(hero.inventory), orenInv = WindowOf(oren.inventory);
            Assert.NotNull(heroInv);
            Assert.NotNull(orenInv);
            Assert.Equal("sword_iron", hero.getWeapon()?.ID);
            Assert.Null(oren.getWeapon());

            // The potion moves from slot 3 to slot 5 of the hero's pack.
            DragFromSlot(heroInv, 3);
            Assert.Equal("potion", IM.heldItems.getItem(true)?.ID);
            game.Frames(10);
            ClickSlot(heroInv, 5);
            Assert.Null(hero.inventory.items[3]);
            Assert.Equal("potion", hero.inventory.items[5]?.ID);

            // The sword leaves the hero's hand and is put into Oren's hand.
            DragFromSlot(heroInv, 0);
            game.Frames(10);
            ClickSlot(orenInv, 0);
            Assert.Equal(0, IM.heldItems.numOfItem());
            Assert.Null(hero.getWeapon());
            Assert.Equal("sword_iron", oren.getWeapon()?.ID);
        }

        // Faults found on the way: the stash window of the trade screen was opened as an actor
        // inventory (a sale took the hero's own sword), the trade windows did not open in dialog
        // at all, and a purchase the party cannot pay for must change nothing.
        [Fact]
        public void TradeSellsFromTheStashItselfAndRefusesWhatThePartyCannotPay()
        {
            TalkToMerchant();
            GS.stashInventory.addItem(new Item("sword_iron", 1));
            Choose("I have things to sell.");
            ContainerUI stash = WindowOf(GS.stashInventory);
            Assert.NotNull(stash);
            Assert.NotNull(WindowOf(ZoneManager.I.getActor("merchant1").inventory));
            int slot = GS.stashInventory.getSlotOfItem("sword_iron");
            int gp = GS.money, pay = (int)GS.stashInventory.items[slot].getSellPrice(1, false, false);
            Assert.True(pay > 0);

            ClickSlot(stash, slot);
            Press(ConfirmYes());
            game.Frames(2);
            Assert.Equal(gp + pay, GS.money);
            Assert.Equal(0, GS.stashInventory.numOfItem("sword_iron"));
            Assert.Equal("sword_iron", ZoneManager.I.getPlayer().inventory.items[0]?.ID);

            ClickThroughLines();
            Choose("Thanks.");
            Assert.Null(WindowOf(GS.stashInventory));
            ClickThroughLines();
            Choose("Let me see your wares.");
            GS.money = 10;
            ClickSlot(WindowOf(ZoneManager.I.getActor("merchant1").inventory), 3);
            Assert.Contains("Not enough", IM.confirmWindow.uiPartsDict["confirmText"].text);
            Press(ConfirmYes());
            game.Frames(2);
            Assert.Equal(10, GS.money);
            Assert.Equal(0, GS.stashInventory.numOfItem("sword_iron"));
        }

        // Fault: the sale's slider took the quantity before its bounds for this sale were set, so
        // it was clamped to the last slider's bounds and did not show the 40 being sold.
        [Fact]
        public void SellingAHeldStackStartsTheSliderAtTheWholeStack()
        {
            TalkToMerchant();
            Choose("I have things to sell.");
            IM.heldItems.addItem(new Item("cloth", 40));
            int gp = GS.money, pay = (int)IM.heldItems.items[0].getSellPrice(40, false, false);
            ClickSlot(WindowOf(ZoneManager.I.getActor("merchant1").inventory), 0); // released over the merchant
            UIPart slider = IM.confirmWindow.uiPartsDict["confirmSlider"];
            Assert.True(slider.visible);
            Assert.Equal(40f, (float)slider.GetType().GetProperty("num").GetValue(slider));

            Press(ConfirmYes());
            game.Frames(2);
            Assert.Equal(gp + pay, GS.money);
            Assert.Equal(0, IM.heldItems.numOfItem());
        }

        // Fault: Esc in a dialog threw on a reply without a requirement (fReq null) instead of
        // taking the Goodbye reply.
        [Fact]
        public void EscInADialogTakesTheGoodbyeReply()
        {
            TalkToMerchant();
            ControlsManager.I.commandReleased["esc"] = true;
            try { PrivateCall("handleEscPress"); }
            finally { ControlsManager.I.commandReleased["esc"] = false; }
            game.Frames(2);
            Assert.Equal(InputManager.gameMode.travel, IM.currentMode);
            Assert.Equal("", IM.currentDialogNode);
        }

        // Fault: asking the one talked to for peace threw, as the answer's dialog node was never
        // made (it was made for the empty key instead).
        [Fact]
        public void AskingForPeaceMovesToTheAnswer()
        {
            TalkToMerchant();
            Assert.True(Tasker.executeTask(new Task("getResponse_peace")));
            game.Frames(2);
            Assert.StartsWith("enemy", IM.currentDialogNode);
        }

        // Faults: an item dropped on the ground stayed in the hand as well (getAllItems without
        // removing), every container window was named "" so a close button closed another window,
        // and the gold on the ground went into the stash as an item instead of becoming money.
        [Fact]
        public void DroppingClosingAndPickingUpGoldLeaveNothingBehind()
        {
            game.NewGame();
            Actor hero = ZoneManager.I.getPlayer();
            IM.togglePartyInventories(true);
            game.Frames(2);
            DragFromSlot(WindowOf(hero.inventory), 3);
            game.Frames(10);
            TileCoord tc = hero.positionTC + new TileCoord(1, 0);
            ControlsManager.I.commandReleased["lm"] = true;
            ControlsManager.I.commandLastPressed["lm"] = 0.5f;
            IM.mouse_itemDragAndDrop(hero.positionTC, Game1.camera.getTileCoordScreenPosition(tc) + new Microsoft.Xna.Framework.Vector2(8, 8));
            ControlsManager.I.commandReleased["lm"] = false;
            Assert.Equal(0, IM.heldItems.numOfItem());
            Assert.Contains(ZoneManager.I.getTile(tc).items, i => i.ID == "potion");
            IM.togglePartyInventories(true);
            game.Frames(2);

            Item counter = ZoneManager.I.getTile(new TileCoord(11, 6)).items.First(i => i.ID == "shopCounter");
            IM.openContainerUI(counter.container); // as a click on the counter opens it
            ContainerUI w = WindowOf(counter.container);
            Press((Button)w.uiPartsDict["closeWindow"]);
            Assert.False(w.visible);

            int gp = GS.money;
            PrivateCall("tryGetting", new TileCoord(17, 4), hero);
            Assert.Equal(gp + 15, GS.money);
            Assert.Equal(0, GS.stashInventory.numOfItem("gp"));
            Assert.DoesNotContain(ZoneManager.I.getTile(new TileCoord(17, 4)).items, i => i.ID == "gp");
        }
    }
}
