using System;
using System.IO;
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
