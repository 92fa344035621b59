using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// The class window (K): it opens on the party member's own class, follows the member
    /// switched to, and sells ability ranks and support abilities for the class's XP.
    /// </summary>
    [Collection("game")]
    public class ClassWindowTests
    {
        readonly GameFixture game;
        public ClassWindowTests(GameFixture game) { this.game = game; }

        /// <summary>A key pressed and let go as the player does (MonoGame's list of held keys).</summary>
        void Press(Keys key)
        {
            List<Keys> held = GameFixture.HeldKeys();
            held.Add(key);
            game.Frames(1);
            held.Remove(key);
            game.Frames(2);
        }

        [Fact]
        public void KOpensTheWindowOnTheMembersOwnClass()
        {
            game.NewGame();
            Press(Keys.K);
            Assert.True(InputManager.I.classWindow.visible);
            Assert.Equal("player", InputManager.I.classWindow_actorID);
            Assert.Equal("fighter", InputManager.I.classWindow_class);

            Press(Keys.F2); // the next party member, Nell, a sailor
            Assert.Equal("ally1", InputManager.I.classWindow_actorID);
            Assert.Equal("sailor", InputManager.I.classWindow_class);

            Press(Keys.K);
            Assert.False(InputManager.I.classWindow.visible);
        }

        [Fact]
        public void RanksAndSupportsAreBoughtWithTheClassXPOnly()
        {
            game.NewGame();
            Press(Keys.K);
            Actor hero = ZoneManager.I.getActor("player");
            InputManager.I.handleUIPartInput("rankUp_lm", "rankUp", -1, "throwStone");
            Assert.Equal(1f, hero.getActorValue("throwStone")); // no fighter XP yet: refused

            hero.modifyAV("fighter_XP", 15);
            InputManager.I.handleUIPartInput("rankUp_lm", "rankUp", -1, "throwStone");
            Assert.Equal(2f, hero.getActorValue("throwStone"));
            InputManager.I.handleUIPartInput("rankUp_lm", "rankUp", -1, "sturdy");
            Assert.Equal(0f, hero.getActorValue("fighter_XP")); // 10 + 5

            float def = hero.getActorValue("PhysDef");
            InputManager.I.handleUIPartInput("equipSupport_lm", "", -1, "sturdy");
            Assert.Contains("sturdy", hero.supportAbilities);
            Assert.Equal(def + 1, hero.getActorValue("PhysDef"));
        }
    }
}
