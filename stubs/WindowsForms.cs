// STAND-IN for System.Windows.Forms, which does not exist for .NET on Linux. Only the members
// that src/ calls are declared. The screen size comes from SDL's current display mode and the
// message box is shown by SDL (SDL2-CS), the same SDL that drives the game window.
using System;
using System.Drawing;
using SDL2;

namespace System.Windows.Forms
{
    public enum DialogResult
    {
        None = 0,
        Yes = 6,
        No = 7,
    }

    public enum MessageBoxButtons
    {
        YesNo = 4,
    }

    public enum MessageBoxIcon
    {
        None = 0,
    }

    public enum MessageBoxDefaultButton
    {
        Button2 = 256,
    }

    public class Screen
    {
        private Screen(Rectangle bounds)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; }

        /// <summary>
        /// The first display, sized by its current display mode.
        /// </summary>
        public static Screen PrimaryScreen
        {
            get
            {
                if (SDL.SDL_GetCurrentDisplayMode(0, out SDL.SDL_DisplayMode mode) != 0)
                    throw new InvalidOperationException("SDL_GetCurrentDisplayMode failed: " + SDL.SDL_GetError());
                return new Screen(new Rectangle(0, 0, mode.w, mode.h));
            }
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Shows a modal box with the buttons asked for and returns the result of the pressed
        /// one, or DialogResult.None when the box is closed without a button.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results;
            string[] labels;
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                    results = new[] { DialogResult.Yes, DialogResult.No };
                    labels = new[] { "Yes", "No" };
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(buttons));
            }
            // MessageBoxDefaultButton counts in steps of 256: Button1 is 0, Button2 is 256.
            int defaultIndex = (int)defaultButton / 256;

            SDL.SDL_MessageBoxButtonData[] buttonData = new SDL.SDL_MessageBoxButtonData[results.Length];
            for (int i = 0; i < results.Length; i++)
            {
                buttonData[i].buttonid = i;
                buttonData[i].text = labels[i];
                if (i == defaultIndex)
                    buttonData[i].flags = SDL.SDL_MessageBoxButtonFlags.SDL_MESSAGEBOX_BUTTON_RETURNKEY_DEFAULT;
            }
            // SDL has icons only for error, warning and information; MessageBoxIcon.None shows none.
            SDL.SDL_MessageBoxData data = new SDL.SDL_MessageBoxData
            {
                flags = 0,
                window = IntPtr.Zero,
                title = caption,
                message = text,
                numbuttons = buttonData.Length,
                buttons = buttonData,
                colorScheme = null
            };
            if (SDL.SDL_ShowMessageBox(ref data, out int pressed) != 0 || pressed < 0 || pressed >= results.Length)
                return DialogResult.None;
            return results[pressed];
        }
    }

    public static class Application
    {
        /// <summary>
        /// The path of the running game's executable.
        /// </summary>
        public static string ExecutablePath
        {
            get { return Environment.ProcessPath; }
        }

        /// <summary>
        /// No Windows Forms message loop ever runs here: the game loop is MonoGame's.
        /// </summary>
        public static bool MessageLoop
        {
            get { return false; }
        }

        /// <summary>
        /// Ends the application. With no message loop to close, the process exits.
        /// </summary>
        public static void Exit()
        {
            Environment.Exit(0);
        }
    }
}
