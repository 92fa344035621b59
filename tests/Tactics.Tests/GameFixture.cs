using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// One real Game1 for the whole run (the game keeps its state in statics), started under
    /// Xvfb and stepped frame by frame on the test thread with RunOneFrame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public Game1 Game { get; }

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Program.mapSDL();
            Globals.PauseOnLossOfFocus = false; // an Xvfb window never gets the focus
            Game = new Game1();
            Frames(5);
            Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu, 600);
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Game.RunOneFrame();
        }

        /// <summary>Steps frames until the condition holds; false if it never did.</summary>
        public bool Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Game.RunOneFrame();
            }
            return condition();
        }

        /// <summary>
        /// Back to the main menu from a game in progress, the way the escape menu's "main menu"
        /// button does; false if the main menu never came up.
        /// </summary>
        public bool MainMenu()
        {
            Until(() => !InputManager.I.loading && Game1.currentGameMode != Game1.GameMode.Loading, 600);
            if (InputManager.I.currentMode != InputManager.gameMode.mainMenu)
            {
                InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu", -1, "");
                Frames(1);
            }
            return Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu && !InputManager.I.loading && Game1.currentGameMode != Game1.GameMode.Loading, 600);
        }

        /// <summary>
        /// Starts a new game as the main menu's New Game button does, completes character creation
        /// through the chargen Done buttons and steps frames until the party stands in the starting
        /// zone in travel mode. From a game in progress it first goes back to the main menu the way
        /// the escape menu's "main menu" button does.
        /// </summary>
        public void NewGame()
        {
            MainMenu();
            InputManager.I.handleUIPartInput("mainMenu_loadGame_lm", "mainMenu_newGame", -1, "newGame");
            if (!Until(() => InputManager.I.currentMode == InputManager.gameMode.chargen, 600))
                throw new InvalidOperationException("new game never reached character creation");
            Frames(2);
            InputManager.I.handleUIPartInput("chargenDone_lm", "chargenDone", -1, "chargenDone");
            Frames(2);
            if (InputManager.I.currentMode == InputManager.gameMode.chargen)
            {
                InputManager.I.handleUIPartInput("chargenDone2_lm", "chargenDone", -1, "chargenDone");
                Frames(2);
            }
            if (!Until(() => InputManager.I.currentMode == InputManager.gameMode.travel && !InputManager.I.loading
                && ZoneManager.I.z != null && ZoneManager.I.z.ID == "zTown1", 600))
                throw new InvalidOperationException("new game never reached zTown1 in travel mode");
        }

        /// <summary>The keys the game reads as held (MonoGame's keyboard list, which SDL fills).</summary>
        public static List<Keys> HeldKeys()
        {
            FieldInfo f = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
            List<Keys> keys = (List<Keys>)f.GetValue(null);
            if (keys == null)
            {
                keys = new List<Keys>();
                f.SetValue(null, keys);
            }
            return keys;
        }

        /// <summary>Each key held for a frame and let go for a frame, as a player presses it.</summary>
        public void Press(params Keys[] keys)
        {
            foreach (Keys k in keys)
            {
                HeldKeys().Add(k);
                Frames(1);
                HeldKeys().Remove(k);
                Frames(1);
            }
        }

        /// <summary>A private field of the game's own classes, for checks that need a window or part.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
