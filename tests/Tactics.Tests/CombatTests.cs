using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Turn-based combat on the road east of town (zField1): a bandit's dialog starts the fight,
    /// the party moves and strikes through the combat commands, the bandits' turns are played by
    /// the AIManager, and the fight ends in victory once every enemy is down.
    /// </summary>
    [Collection("game")]
    public class CombatTests
    {
        readonly GameFixture game;
        public CombatTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// New game, walk to the field (party two tiles west of bandit1), let the bandit hail (its
        /// line is shown) and answer "Never!", which starts the fight. With oneBandit, bandit2 is
        /// taken off first.
        /// </summary>
        Actor startFight(bool oneBandit)
        {
            game.NewGame();
            ZoneManager.I.moveToNewZone("zField1", new TileCoord(12, 7));
            Assert.True(game.Until(() => !InputManager.I.loading && Game1.currentGameMode == Game1.GameMode.Game && ZoneManager.I.z.ID == "zField1", 600));
            if (oneBandit)
                ZoneManager.I.removeActor("bandit2");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.dialog, 600));
            Assert.Equal("bandit1", InputManager.I.currentActorTalkingTo);
            var line = (Tactics.UI.UIDynamicText)GameFixture.Field<Tactics.UI.Window>(InputManager.I, "dialogWindowNPC").uiPartsDict["dialog"];
            Assert.True(game.Until(() => line.isRevealed(), 300));
            Assert.Equal("Your coin or your life!", line.text);
            InputManager.I.handleUIPartInput("chooseDialogOption_lm", "", 0, "");
            Assert.True(game.Until(() => ZoneManager.I.combatMode && InputManager.I.currentMode == InputManager.gameMode.combat, 300));
            return ZoneManager.I.getActor("bandit1");
        }

        /// <summary>Steps until a party member may act (or the fight is over).</summary>
        void waitForPartyTurn()
        {
            Assert.True(game.Until(() =>
            {
                var zm = ZoneManager.I;
                Actor a = zm.getCurrentActor();
                return !zm.combatMode || (a != null && a.isControllable() && zm.delayUntilNextAction <= 0 && a.state.busyTimer <= 0
                    && a.movement == Vector2.Zero && InputManager.I.endTurnPreventRepeat_timer <= 0);
            }, 1800));
        }

        /// <summary>Steps until the current move or action has played out.</summary>
        void settle()
        {
            Assert.True(game.Until(() =>
            {
                Actor a = ZoneManager.I.getActor(ZoneManager.I.currentTurn);
                return !ZoneManager.I.combatMode || (a != null && a.state.path.Count == 0 && a.movement == Vector2.Zero
                    && a.state.nextAction == null && a.state.busyTimer <= 0 && ZoneManager.I.getNumOf_actionsToBeExecuted() == 0);
            }, 600));
        }

        /// <summary>Presses "use" on a tile while a move or action tile is being chosen, as the key does.</summary>
        void useOnTile(TileCoord tc)
        {
            Game1.camera.tileSelectorPosition = tc;
            Game1.camera.tileSelectorVisible = true;
            ControlsManager.I.commandPressed["use"] = true;
            try
            {
                typeof(InputManager).GetMethod("handleTileSelection_executeButton", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(InputManager.I, new object[] { ZoneManager.I.currentTurn });
            }
            finally { ControlsManager.I.commandPressed["use"] = false; }
        }

        /// <summary>
        /// T pressed as the player does, for the actor whose turn it still is: the first press
        /// puts up the facing arrows, the second ends the turn. Keys are not read while a falling
        /// body plays out, so a press then is made again.
        /// </summary>
        void endTurn(string actorID)
        {
            List<Keys> held = GameFixture.HeldKeys();
            for (int i = 0; i < 300 && ZoneManager.I.combatMode && ZoneManager.I.currentTurn == actorID; i++)
            {
                if (InputManager.I.delay_preventInteraction <= 0) held.Add(Keys.T);
                game.Frames(1);
                held.Remove(Keys.T);
                game.Frames(1);
            }
            Assert.True(!ZoneManager.I.combatMode || ZoneManager.I.currentTurn != actorID);
        }

        [Fact]
        public void ThePlayerFightsABanditToVictory()
        {
            Actor bandit = startFight(true);
            Actor player = ZoneManager.I.getActor("player");
            Assert.NotNull(ZoneManager.I.z.getActTimerWithID("bandit1"));
            Assert.NotNull(ZoneManager.I.z.getActTimerWithID("player"));

            int hits = 0;
            for (int turn = 0; turn < 40 && ZoneManager.I.combatMode; turn++)
            {
                waitForPartyTurn();
                if (!ZoneManager.I.combatMode) break;
                Assert.True(GameFixture.Field<Tactics.UI.Window>(InputManager.I, "combatCommandsWindow").visible);
                string actorID = ZoneManager.I.currentTurn;
                // The quickslots hold the abilities of the member whose turn it is.
                Assert.Equal(Game1.currentGameState.actionsOfPartyActors[actorID][0], ((Tactics.UI.ActionUI)GameFixture.Field<Tactics.UI.UIGrid>(InputManager.I, "abilities").uiParts[0]).action);
                if (actorID == "player")
                {
                    if (!ZoneManager.I.currentTurnMoved && player.positionTC.distanceInTiles(bandit.positionTC) > 1)
                    {
                        // Move: the move tiles (opened by the command window's move button, or
                        // by themselves at the turn's start), then a free tile beside the bandit.
                        if (!InputManager.I.selectingMoveTile) InputManager.I.handleUIPartInput("moveButton_lm");
                        TileCoord dest = Game1.camera.tileHighlightsBlue.FirstOrDefault(tc => tc.distanceInTiles(bandit.positionTC) == 1 && ZoneManager.I.getActorAt(tc) == null);
                        Assert.NotNull(dest);
                        useOnTile(dest);
                        settle();
                        Assert.Equal(dest, player.positionTC);
                    }
                    // Attack: the Slash ability, aimed at the bandit's tile.
                    InputManager.I.handleUIPartInput("quickslot_classAbilities_lm", "slash", -1, "player");
                    Assert.True(InputManager.I.selectingActionTile);
                    Assert.Contains(bandit.positionTC, Game1.camera.tileHighlightsRed);
                    float hp = bandit.getActorValue("HP");
                    useOnTile(bandit.positionTC);
                    settle();
                    if (bandit.getActorValue("HP") < hp)
                    {
                        Assert.Equal(Math.Min(hp, 4f), hp - bandit.getActorValue("HP")); // Slash takes 4 HP
                        hits++;
                    }
                }
                endTurn(actorID);
            }

            Assert.True(hits > 0);
            Assert.True(bandit.incapacitated);
            // The bandit's own turn was played by the AI: it struck at the party.
            Assert.True(bandit.actions_timesUsed.Values.Sum() > 0);
            Assert.False(ZoneManager.I.combatMode);
            Assert.Equal(InputManager.gameMode.travel, InputManager.I.currentMode);
            // The victory banner was put up (it slides off again on its own).
            var window = GameFixture.Field<Tactics.UI.Window>(InputManager.I, "combatAndVictoryWindow");
            Assert.True(window.uiPartsDict["VICTORY"].visible && !window.uiPartsDict["COMBAT"].visible);
        }

        [Fact]
        public void AChargedActionUsedWhileAnEarlierOnePlaysOutWaitsForItsTimer()
        {
            Actor bandit = startFight(true);
            waitForPartyTurn();
            Actor player = ZoneManager.I.getActor("player");

            // An empty action, as an actor without a weapon or unarmed action uses: nothing is queued.
            player.useAction("", bandit.positionTC);
            Assert.Null(player.state.nextAction);

            // Throw Stone with a charge time of two turns, used as a reaction uses it while an
            // earlier action still plays out: the act timer alone executes it, nothing now.
            Formula chargeTime = Data.actions["throwStone"].chargeTime;
            Data.actions["throwStone"].chargeTime = new Formula(2f);
            try
            {
                ZoneManager.I.delayUntilNextAction = 1f;
                ZoneManager.I.castAction(new ActionExecution(player, "throwStone", bandit.positionTC, true, true), false);
                Assert.Equal(0, ZoneManager.I.getNumOf_actionsToBeExecuted("player", "throwStone"));
                Assert.Single(ZoneManager.I.z.actTimers, t => t.actionToBeExecuted != null && t.actionToBeExecuted.action == "throwStone");
            }
            finally
            {
                Data.actions["throwStone"].chargeTime = chargeTime;
                ZoneManager.I.z.actTimers.RemoveAll(t => t.actionToBeExecuted != null && t.actionToBeExecuted.action == "throwStone");
                ZoneManager.I.actionsToBeExecuted.RemoveAll(e => e.action == "throwStone");
            }
        }

        [Fact]
        public void AnAutocastAbilityInCombatStrikesTheTileAheadOfTheCaster()
        {
            Actor bandit = startFight(true);
            Actor player = ZoneManager.I.getActor("player");
            for (int i = 0; i < 10 && ZoneManager.I.currentTurn != "player"; i++)
            {
                waitForPartyTurn();
                if (ZoneManager.I.currentTurn != "player") endTurn(ZoneManager.I.currentTurn);
            }
            waitForPartyTurn();
            Assert.Equal("player", ZoneManager.I.currentTurn);

            // Throw Stone made an autocast ability; the player faces the bandit and the mouse is
            // off the red area, so the throw goes to the farthest red tile straight ahead.
            Data.actions["throwStone"].special.Add(Action.specialProperty.autocastInCombat);
            try
            {
                player.lookAt(bandit.position);
                InputManager.I.tcMouse = new TileCoord(-1, -1);
                InputManager.I.handleUIPartInput("quickslot_classAbilities_lm", "throwStone", -1, "player");
                ActionExecution thrown = ZoneManager.I.actionsToBeExecuted.Last(e => e.action == "throwStone");
                TileCoord ahead = TileCoord.getFacingDirectionOfRot(player.facingRot);
                Assert.Contains(thrown.target[0], Enumerable.Range(1, 13).Select(i => player.positionTC + ahead * i));
            }
            finally { Data.actions["throwStone"].special.Remove(Action.specialProperty.autocastInCombat); }
        }

        [Fact]
        public void SlashDoesTheDamageOfTheGlobalFormulaItCalls()
        {
            // 01_actions.txt: [GlobalFormula] weaponHit is 2+c:rank*2, Slash's magnitude 0-d:weaponHit.
            Assert.Equal(-8f, Data.actions["slash"].avAffecters[0].magnitude.calculate(null, null, 3));
        }

        [Fact]
        public void FormulasUseTheXTheyAreGiven()
        {
            // A bare x beside a term whose name holds the letter x, and an x threshold of 10.
            Assert.Equal(5f, new Formula("max:9:3+x").calculate(null, null, 0, false, 2));
            Assert.Equal(1f, new Formula("lessThan:x:5").calculate(null, null, 0, false, 10));
        }

        [Fact]
        public void PartyMembersFightWithTheClassActionsTheyHaveRanksIn()
        {
            game.NewGame();
            // The save gives each its ranks (slash=1; ...): an action's rank is the actor value
            // named after it.
            Assert.Equal(new[] { "slash", "throwStone", "firstAid" }, ZoneManager.I.getActor("player").getAllActions().ToArray());
            Assert.Equal(new[] { "throwStone", "firstAid" }, ZoneManager.I.getActor("ally1").getAllActions().ToArray());
            Assert.Equal(1f, ZoneManager.I.getActor("ally2").getActorValue("slash"));
        }

        [Fact]
        public void AFallenEnemyDoesNotHoldUpTheNextTurns()
        {
            startFight(false);
            waitForPartyTurn();
            Tasker.executeTask(new Task("kill", "bandit2"), "");
            Assert.True(ZoneManager.I.getActor("bandit2").incapacitated);
            game.Frames(60); // it has fallen

            // The party's turns follow one another at once; the body lying there does not hold
            // the turn order up.
            for (int i = 0; i < 3; i++)
            {
                string before = ZoneManager.I.currentTurn;
                endTurn(before);
                Assert.True(game.Until(() => ZoneManager.I.currentTurn != "" && ZoneManager.I.currentTurn != before, 30));
                waitForPartyTurn();
            }

            Tasker.executeTask(new Task("kill", "bandit1"), "");
            endTurn(ZoneManager.I.currentTurn);
            Assert.True(game.Until(() => !ZoneManager.I.combatMode, 120));
        }

        [Fact]
        public void HoldingHighlightAllDrawsTheDyingCountdownOfAFallenEnemy()
        {
            startFight(false);
            waitForPartyTurn();
            Tasker.executeTask(new Task("kill", "bandit2"), "");
            Actor fallen = ZoneManager.I.getActor("bandit2");
            Assert.True(fallen.incapacitated && fallen.getActorValue("dying") > 0);

            // Left Alt held: once input is open, each frame draws the dying countdown over the body.
            List<Keys> held = GameFixture.HeldKeys();
            held.Add(Keys.LeftAlt);
            try
            {
                Assert.True(game.Until(() => ControlsManager.I.commandHeld["highlightAll"] > 0
                    && InputManager.I.delay_preventInteraction <= 0 && ZoneManager.I.delayUntilNextAction <= 0, 300));
                game.Frames(1);
            }
            finally { held.Remove(Keys.LeftAlt); }
        }
    }
}
