using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    /// <summary>
    /// Reads the keyboard, mouse and first game pad once per Update and turns them into the game's
    /// named commands. A command is down when any key, mouse button or pad input bound to it is
    /// down. Besides the bound commands ([Keybinding] blocks, see GameState.loadKeybinding), every
    /// keyboard key is a command under its Keys name ("F5", "Y"), and a fixed set of raw names
    /// always follows its device: mouse buttons "lm", "rm", "mm", "x1m", "x2m", modifier and editing
    /// keys ("Ctrl", "Shift", "Alt", "enter", "backspace", "delete", "tab", the arrow keys as
    /// "upArrow" and so on) and the pad's own buttons ("pad_A", "pad_LT", "pad_Dup", ...).
    /// </summary>
    public sealed class ControlsManager
    {
        public static ControlsManager I { get; } = new ControlsManager();

        /// <summary>
        /// A name-keyed table that answers default(T) for a name it has never seen, so every
        /// command can be asked about without registering it first.
        /// </summary>
        public class CommandTable<T> : Dictionary<string, T>
        {
            public new T this[string command]
            {
                get
                {
                    T value;
                    if (command != null && TryGetValue(command, out value)) return value;
                    return default(T);
                }
                set { base[command] = value; }
            }
        }

        /// <summary>
        /// Seconds the command has been down; 0 while it is up. Callers may subtract from it to
        /// build their own repeat timing, so it can dip below zero while still held.
        /// </summary>
        public CommandTable<float> commandHeld = new CommandTable<float>();
        /// <summary>True only on the update the command went down.</summary>
        public CommandTable<bool> commandPressed = new CommandTable<bool>();
        /// <summary>True only on the update the command came back up.</summary>
        public CommandTable<bool> commandReleased = new CommandTable<bool>();
        /// <summary>
        /// Presses in a row, each within Globals.controls_multiPressMaximumTime of the one before:
        /// 1 for a single press, 2 for a double press.
        /// </summary>
        public CommandTable<int> commandNumPresses = new CommandTable<int>();
        /// <summary>Seconds since the command last went down (0 on that update).</summary>
        public CommandTable<float> commandLastPressed = new CommandTable<float>();
        /// <summary>Seconds since the command last came up (0 on that update).</summary>
        public CommandTable<float> commandLastReleased = new CommandTable<float>();
        private CommandTable<bool> commandDown = new CommandTable<bool>();

        /// <summary>
        /// Keyboard bindings: each command with its keys in binding order. The first key is the
        /// one shown in hints.
        /// </summary>
        public Dictionary<string, List<Keys>> controllerMappings_keyboard = new Dictionary<string, List<Keys>>();

        // Commands bound to the extra mouse buttons and to each pad input. The face buttons,
        // triggers, Start and Select have two slots each.
        public string commandMouseX1 = "", commandMouseX2 = "";
        public string commandPadA1 = "", commandPadA2 = "";
        public string commandPadB1 = "", commandPadB2 = "";
        public string commandPadX1 = "", commandPadX2 = "";
        public string commandPadY1 = "", commandPadY2 = "";
        public string commandPadStart1 = "", commandPadStart2 = "";
        public string commandPadSelect1 = "", commandPadSelect2 = "";
        public string commandPadLT1 = "", commandPadLT2 = "";
        public string commandPadRT1 = "", commandPadRT2 = "";
        public string commandPadLB = "", commandPadRB = "";
        public string commandPadLeftStick = "", commandPadRightStick = "";
        public string commandPadLJoyUp = "", commandPadLJoyDown = "", commandPadLJoyLeft = "", commandPadLJoyRight = "";
        public string commandPadDUp = "", commandPadDDown = "", commandPadDLeft = "", commandPadDRight = "";
        public string commandPadRJoyUp = "", commandPadRJoyDown = "", commandPadRJoyLeft = "", commandPadRJoyRight = "";

        /// <summary>The part the mouse (or the use command) is holding down right now.</summary>
        public UIPart UIPartMouseDown = null;
        /// <summary>
        /// The last part that was held down. It stays set after the release, so it marks the part
        /// that has focus (a text box being typed in, a slider being dragged).
        /// </summary>
        public UIPart UIPartMouseDownLast = null;
        /// <summary>The part under the mouse or the button cursor this update.</summary>
        public UIPart UIPartMouseHover = null;

        /// <summary>Mouse movement this update, in screen (UI) pixels.</summary>
        public Vector2 mouseChange = Vector2.Zero;
        /// <summary>Wheel movement this update; one notch is 120.</summary>
        public int scrollWheelChange = 0;
        /// <summary>Where the mouse was when a mouse button last went down.</summary>
        public Vector2 positionOnMousePressed = Vector2.Zero;
        public float rightThumbstickX = 0f, rightThumbstickY = 0f;

        public bool anyMouseInteractionThisUpdate = false;
        public bool anyKeyboardInteractionThisUpdate = false;
        public bool anyPadInteractionThisUpdate = false;
        public bool anyInteractionThisUpdate = false;
        /// <summary>The most recent input of any device came from the pad.</summary>
        public bool lastInteractionWasPad = false;
        /// <summary>
        /// The pad, not the keyboard, is the device in use. Only keys and mouse clicks switch this
        /// back; moving the mouse alone does not.
        /// </summary>
        public bool padInsteadOfKeyboard = false;
        public float timeSinceLastMouseChange = 0f;
        public float timeSinceLastPadChange = 999f;

        /// <summary>While set, typed characters go to the focused text field.</summary>
        public bool textInputMode = false;
        /// <summary>The characters typed this update.</summary>
        public string textInput = "";
        /// <summary>
        /// A whole text handed in from outside (a console script, a text dialog); the focused text
        /// field takes it and clears it.
        /// </summary>
        public string setTextInput = "";

        /// <summary>Counts down; the button cursor is not drawn while above zero.</summary>
        public float hideButtonCursor_timer = 0f;
        /// <summary>Counts down; the button cursor may not move to other buttons while above zero.</summary>
        public float preventMovingButtonCursorToOtherButtons_timer = 0f;
        /// <summary>Cleared once none of the four direction commands is held.</summary>
        public bool preventMovingButtonCursorUntilMoveNeutral = false;

        /// <summary>Stick deflection that counts as a direction press.</summary>
        const float stickPressThreshold = 0.5f;
        /// <summary>Stick deflection that counts as pad activity.</summary>
        const float stickActivityThreshold = 0.25f;
        /// <summary>Trigger travel that counts as a press.</summary>
        const float triggerPressThreshold = 0.5f;
        /// <summary>A held character key starts repeating after this long, then every repeat interval.</summary>
        const float textRepeatDelay = 0.5f, textRepeatInterval = 0.04f;

        private KeyboardState keyboardState, keyboardStatePrev;
        private MouseState mouseState, mouseStatePrev;
        private GamePadState padState, padStatePrev;
        private Vector2 mousePosition = Vector2.Zero, mousePositionPrev = Vector2.Zero;
        private bool firstUpdate = true;
        private Keys textRepeatKey = Keys.None;
        private float textRepeatTimer = 0f;

        // Raw names of fixed keys; each is down while any of its keys is down.
        private static readonly Dictionary<string, Keys[]> rawKeyCommands = new Dictionary<string, Keys[]>
        {
            { "Ctrl", new Keys[] { Keys.LeftControl, Keys.RightControl } },
            { "Shift", new Keys[] { Keys.LeftShift, Keys.RightShift } },
            { "Alt", new Keys[] { Keys.LeftAlt, Keys.RightAlt } },
            { "enter", new Keys[] { Keys.Enter } },
            { "backspace", new Keys[] { Keys.Back } },
            { "delete", new Keys[] { Keys.Delete } },
            { "tab", new Keys[] { Keys.Tab } },
            { "space", new Keys[] { Keys.Space } },
            { "upArrow", new Keys[] { Keys.Up } },
            { "downArrow", new Keys[] { Keys.Down } },
            { "leftArrow", new Keys[] { Keys.Left } },
            { "rightArrow", new Keys[] { Keys.Right } },
        };

        // Pad inputs in a fixed order: the name a keybinds file uses, and the raw command name.
        private static readonly string[] padKeyNames = {
            "(A)", "(B)", "(X)", "(Y)", "Start", "Select", "(LT)", "(RT)", "(LB)", "(RB)",
            "LeftStick", "RightStick",
            "LJoyUp", "LJoyDown", "LJoyLeft", "LJoyRight",
            "DpadUp", "DpadDown", "DpadLeft", "DpadRight",
            "RJoyUp", "RJoyDown", "RJoyLeft", "RJoyRight" };
        private static readonly string[] padRawCommands = {
            "pad_A", "pad_B", "pad_X", "pad_Y", "pad_Start", "pad_Select", "pad_LT", "pad_RT", "pad_LB", "pad_RB",
            "pad_LStick", "pad_RStick",
            "pad_LJoyUp", "pad_LJoyDown", "pad_LJoyLeft", "pad_LJoyRight",
            "pad_Dup", "pad_Ddown", "pad_Dleft", "pad_Dright",
            "pad_RJoyUp", "pad_RJoyDown", "pad_RJoyLeft", "pad_RJoyRight" };

        /// <summary>Mouse position in screen (UI) pixels: the window position divided by the screen scale.</summary>
        public Vector2 mousePos()
        {
            return mousePosition;
        }

        #region Update

        public void Update(float elapsedTime)
        {
            keyboardStatePrev = keyboardState;
            mouseStatePrev = mouseState;
            padStatePrev = padState;
            mousePositionPrev = mousePosition;

            keyboardState = Keyboard.GetState();
            mouseState = Mouse.GetState();
            padState = GamePad.GetState(PlayerIndex.One);
            mousePosition = new Vector2(mouseState.X, mouseState.Y) / Globals.screenScale;

            if (firstUpdate)
            {
                // The first read has nothing before it, so it counts as no movement or change.
                keyboardStatePrev = keyboardState;
                mouseStatePrev = mouseState;
                padStatePrev = padState;
                mousePositionPrev = mousePosition;
                firstUpdate = false;
            }

            mouseChange = mousePosition - mousePositionPrev;
            scrollWheelChange = mouseState.ScrollWheelValue - mouseStatePrev.ScrollWheelValue;
            rightThumbstickX = padState.ThumbSticks.Right.X;
            rightThumbstickY = padState.ThumbSticks.Right.Y;

            // Every command that is down this update.
            HashSet<string> down = new HashSet<string>();
            readKeyboard(down);
            readMouse(down);
            readPad(down);

            updateCommands(down, elapsedTime);

            if (commandPressed["lm"] || commandPressed["rm"] || commandPressed["mm"])
                positionOnMousePressed = mousePosition;

            updateInteractionFlags(elapsedTime);
            updateTextInput(elapsedTime);
            updateUIPartTracking();

            hideButtonCursor_timer = Math.Max(0f, hideButtonCursor_timer - elapsedTime);
            preventMovingButtonCursorToOtherButtons_timer = Math.Max(0f, preventMovingButtonCursorToOtherButtons_timer - elapsedTime);
            if (preventMovingButtonCursorUntilMoveNeutral)
                if (commandHeld["up"] <= 0 && commandHeld["down"] <= 0 && commandHeld["left"] <= 0 && commandHeld["right"] <= 0
                    && !commandPressed["up"] && !commandPressed["down"] && !commandPressed["left"] && !commandPressed["right"])
                    preventMovingButtonCursorUntilMoveNeutral = false;
        }

        private void readKeyboard(HashSet<string> down)
        {
            foreach (Keys k in keyboardState.GetPressedKeys())
                down.Add(k.ToString());
            foreach (KeyValuePair<string, Keys[]> raw in rawKeyCommands)
                foreach (Keys k in raw.Value)
                    if (keyboardState.IsKeyDown(k)) { down.Add(raw.Key); break; }
            foreach (KeyValuePair<string, List<Keys>> binding in controllerMappings_keyboard)
                foreach (Keys k in binding.Value)
                    if (keyboardState.IsKeyDown(k)) { down.Add(binding.Key); break; }
        }

        private void readMouse(HashSet<string> down)
        {
            if (mouseState.LeftButton == ButtonState.Pressed) down.Add("lm");
            if (mouseState.RightButton == ButtonState.Pressed) down.Add("rm");
            if (mouseState.MiddleButton == ButtonState.Pressed) down.Add("mm");
            if (mouseState.XButton1 == ButtonState.Pressed)
            {
                down.Add("x1m");
                if (commandMouseX1 != "") down.Add(commandMouseX1);
            }
            if (mouseState.XButton2 == ButtonState.Pressed)
            {
                down.Add("x2m");
                if (commandMouseX2 != "") down.Add(commandMouseX2);
            }
        }

        private void readPad(HashSet<string> down)
        {
            bool[] padDown = getPadInputsDown(padState);
            for (int i = 0; i < padDown.Length; i++)
            {
                if (!padDown[i]) continue;
                down.Add(padRawCommands[i]);
                foreach (string command in getPadCommands(i))
                    if (command != "") down.Add(command);
            }
        }

        /// <summary>Which pad inputs are down, in padKeyNames order.</summary>
        private bool[] getPadInputsDown(GamePadState state)
        {
            bool[] result = new bool[padKeyNames.Length];
            if (!state.IsConnected) return result;
            Vector2 left = state.ThumbSticks.Left, right = state.ThumbSticks.Right;
            result[0] = state.Buttons.A == ButtonState.Pressed;
            result[1] = state.Buttons.B == ButtonState.Pressed;
            result[2] = state.Buttons.X == ButtonState.Pressed;
            result[3] = state.Buttons.Y == ButtonState.Pressed;
            result[4] = state.Buttons.Start == ButtonState.Pressed;
            result[5] = state.Buttons.Back == ButtonState.Pressed;
            result[6] = state.Triggers.Left > triggerPressThreshold;
            result[7] = state.Triggers.Right > triggerPressThreshold;
            result[8] = state.Buttons.LeftShoulder == ButtonState.Pressed;
            result[9] = state.Buttons.RightShoulder == ButtonState.Pressed;
            result[10] = state.Buttons.LeftStick == ButtonState.Pressed;
            result[11] = state.Buttons.RightStick == ButtonState.Pressed;
            // XNA sticks point up with positive Y.
            result[12] = left.Y > stickPressThreshold;
            result[13] = left.Y < -stickPressThreshold;
            result[14] = left.X < -stickPressThreshold;
            result[15] = left.X > stickPressThreshold;
            result[16] = state.DPad.Up == ButtonState.Pressed;
            result[17] = state.DPad.Down == ButtonState.Pressed;
            result[18] = state.DPad.Left == ButtonState.Pressed;
            result[19] = state.DPad.Right == ButtonState.Pressed;
            result[20] = right.Y > stickPressThreshold;
            result[21] = right.Y < -stickPressThreshold;
            result[22] = right.X < -stickPressThreshold;
            result[23] = right.X > stickPressThreshold;
            return result;
        }

        /// <summary>The commands bound to the pad input at index i (padKeyNames order).</summary>
        private string[] getPadCommands(int i)
        {
            switch (i)
            {
                case 0: return new string[] { commandPadA1, commandPadA2 };
                case 1: return new string[] { commandPadB1, commandPadB2 };
                case 2: return new string[] { commandPadX1, commandPadX2 };
                case 3: return new string[] { commandPadY1, commandPadY2 };
                case 4: return new string[] { commandPadStart1, commandPadStart2 };
                case 5: return new string[] { commandPadSelect1, commandPadSelect2 };
                case 6: return new string[] { commandPadLT1, commandPadLT2 };
                case 7: return new string[] { commandPadRT1, commandPadRT2 };
                case 8: return new string[] { commandPadLB };
                case 9: return new string[] { commandPadRB };
                case 10: return new string[] { commandPadLeftStick };
                case 11: return new string[] { commandPadRightStick };
                case 12: return new string[] { commandPadLJoyUp };
                case 13: return new string[] { commandPadLJoyDown };
                case 14: return new string[] { commandPadLJoyLeft };
                case 15: return new string[] { commandPadLJoyRight };
                case 16: return new string[] { commandPadDUp };
                case 17: return new string[] { commandPadDDown };
                case 18: return new string[] { commandPadDLeft };
                case 19: return new string[] { commandPadDRight };
                case 20: return new string[] { commandPadRJoyUp };
                case 21: return new string[] { commandPadRJoyDown };
                case 22: return new string[] { commandPadRJoyLeft };
                case 23: return new string[] { commandPadRJoyRight };
            }
            return new string[0];
        }

        /// <summary>Clears every pad slot that holds the command.</summary>
        private void clearPadCommand(string command)
        {
            if (commandPadA1 == command) commandPadA1 = ""; if (commandPadA2 == command) commandPadA2 = "";
            if (commandPadB1 == command) commandPadB1 = ""; if (commandPadB2 == command) commandPadB2 = "";
            if (commandPadX1 == command) commandPadX1 = ""; if (commandPadX2 == command) commandPadX2 = "";
            if (commandPadY1 == command) commandPadY1 = ""; if (commandPadY2 == command) commandPadY2 = "";
            if (commandPadStart1 == command) commandPadStart1 = ""; if (commandPadStart2 == command) commandPadStart2 = "";
            if (commandPadSelect1 == command) commandPadSelect1 = ""; if (commandPadSelect2 == command) commandPadSelect2 = "";
            if (commandPadLT1 == command) commandPadLT1 = ""; if (commandPadLT2 == command) commandPadLT2 = "";
            if (commandPadRT1 == command) commandPadRT1 = ""; if (commandPadRT2 == command) commandPadRT2 = "";
            if (commandPadLB == command) commandPadLB = ""; if (commandPadRB == command) commandPadRB = "";
            if (commandPadLeftStick == command) commandPadLeftStick = ""; if (commandPadRightStick == command) commandPadRightStick = "";
            if (commandPadLJoyUp == command) commandPadLJoyUp = ""; if (commandPadLJoyDown == command) commandPadLJoyDown = "";
            if (commandPadLJoyLeft == command) commandPadLJoyLeft = ""; if (commandPadLJoyRight == command) commandPadLJoyRight = "";
            if (commandPadDUp == command) commandPadDUp = ""; if (commandPadDDown == command) commandPadDDown = "";
            if (commandPadDLeft == command) commandPadDLeft = ""; if (commandPadDRight == command) commandPadDRight = "";
            if (commandPadRJoyUp == command) commandPadRJoyUp = ""; if (commandPadRJoyDown == command) commandPadRJoyDown = "";
            if (commandPadRJoyLeft == command) commandPadRJoyLeft = ""; if (commandPadRJoyRight == command) commandPadRJoyRight = "";
        }

        /// <summary>
        /// Moves every known command one update on: pressed and released edges, held time, press
        /// counts and the times since the last press and release.
        /// </summary>
        private void updateCommands(HashSet<string> down, float elapsedTime)
        {
            List<string> commands = new List<string>(commandDown.Keys);
            foreach (string command in down)
                if (!commandDown.ContainsKey(command)) commands.Add(command);
            // Bound commands are known before their first press, so one never pressed reads as
            // released long ago (999), not as released this update.
            foreach (string command in controllerMappings_keyboard.Keys)
                if (!commandDown.ContainsKey(command) && !down.Contains(command)) commands.Add(command);

            foreach (string command in commands)
            {
                bool isDown = down.Contains(command);
                bool wasDown = commandDown[command];
                commandDown[command] = isDown;
                commandPressed[command] = isDown && !wasDown;
                commandReleased[command] = !isDown && wasDown;

                if (commandLastPressed.ContainsKey(command)) commandLastPressed[command] += elapsedTime;
                else commandLastPressed[command] = 999f;
                if (commandLastReleased.ContainsKey(command)) commandLastReleased[command] += elapsedTime;
                else commandLastReleased[command] = 999f;

                if (isDown && !wasDown)
                {
                    if (commandLastPressed[command] <= Globals.controls_multiPressMaximumTime) commandNumPresses[command] += 1;
                    else commandNumPresses[command] = 1;
                    commandLastPressed[command] = 0f;
                    // Held is above zero from the first update, even with no time passing.
                    commandHeld[command] = Math.Max(elapsedTime, 0.0001f);
                }
                else if (isDown) commandHeld[command] += elapsedTime;
                else
                {
                    if (wasDown) commandLastReleased[command] = 0f;
                    commandHeld[command] = 0f;
                }
            }
        }

        private void updateInteractionFlags(float elapsedTime)
        {
            bool mouseButtonsChanged = mouseState.LeftButton != mouseStatePrev.LeftButton || mouseState.RightButton != mouseStatePrev.RightButton
                || mouseState.MiddleButton != mouseStatePrev.MiddleButton || mouseState.XButton1 != mouseStatePrev.XButton1 || mouseState.XButton2 != mouseStatePrev.XButton2;
            bool mouseButtonPressed = (mouseState.LeftButton == ButtonState.Pressed && mouseStatePrev.LeftButton == ButtonState.Released)
                || (mouseState.RightButton == ButtonState.Pressed && mouseStatePrev.RightButton == ButtonState.Released)
                || (mouseState.MiddleButton == ButtonState.Pressed && mouseStatePrev.MiddleButton == ButtonState.Released);
            anyMouseInteractionThisUpdate = mouseChange != Vector2.Zero || scrollWheelChange != 0 || mouseButtonsChanged;

            anyKeyboardInteractionThisUpdate = false;
            foreach (Keys k in keyboardState.GetPressedKeys())
                if (!keyboardStatePrev.IsKeyDown(k)) { anyKeyboardInteractionThisUpdate = true; break; }

            anyPadInteractionThisUpdate = false;
            bool[] padNow = getPadInputsDown(padState), padBefore = getPadInputsDown(padStatePrev);
            for (int i = 0; i < padNow.Length; i++)
                if (padNow[i] && !padBefore[i]) { anyPadInteractionThisUpdate = true; break; }
            if (padState.IsConnected && padState.ThumbSticks.Right.Length() > stickActivityThreshold) anyPadInteractionThisUpdate = true;

            anyInteractionThisUpdate = anyMouseInteractionThisUpdate || anyKeyboardInteractionThisUpdate || anyPadInteractionThisUpdate;

            if (anyPadInteractionThisUpdate)
            {
                lastInteractionWasPad = true;
                padInsteadOfKeyboard = true;
            }
            else
            {
                if (anyMouseInteractionThisUpdate || anyKeyboardInteractionThisUpdate) lastInteractionWasPad = false;
                if (anyKeyboardInteractionThisUpdate || mouseButtonPressed) padInsteadOfKeyboard = false;
            }

            if (anyMouseInteractionThisUpdate) timeSinceLastMouseChange = 0f;
            else timeSinceLastMouseChange += elapsedTime;
            if (anyPadInteractionThisUpdate) timeSinceLastPadChange = 0f;
            else timeSinceLastPadChange += elapsedTime;
        }

        /// <summary>
        /// The pressed part is remembered as the last pressed part, and is let go one update after
        /// every mouse button is up, so a release is still seen by the part that took the press.
        /// </summary>
        private void updateUIPartTracking()
        {
            UIPartMouseHover = null;
            if (UIPartMouseDown != null) UIPartMouseDownLast = UIPartMouseDown;
            bool mouseHeld = commandHeld["lm"] > 0 || commandHeld["rm"] > 0 || commandHeld["mm"] > 0;
            bool mouseReleased = commandReleased["lm"] || commandReleased["rm"] || commandReleased["mm"];
            if (!mouseHeld && !mouseReleased) UIPartMouseDown = null;
        }

        #endregion

        #region Text input

        /// <summary>
        /// Turns the character keys pressed this update into text, following Shift and Caps Lock.
        /// A character key held down repeats. Keys pressed together with Ctrl or Alt type nothing.
        /// </summary>
        private void updateTextInput(float elapsedTime)
        {
            StringBuilder typed = new StringBuilder();
            bool shift = keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift);
            bool ctrlOrAlt = keyboardState.IsKeyDown(Keys.LeftControl) || keyboardState.IsKeyDown(Keys.RightControl)
                || keyboardState.IsKeyDown(Keys.LeftAlt) || keyboardState.IsKeyDown(Keys.RightAlt);
            bool capsLock = keyboardState.CapsLock;

            if (!ctrlOrAlt)
            {
                foreach (Keys k in keyboardState.GetPressedKeys())
                {
                    if (keyboardStatePrev.IsKeyDown(k)) continue;
                    string c = getCharOfKey(k, shift, capsLock);
                    if (c == "") continue;
                    typed.Append(c);
                    textRepeatKey = k;
                    textRepeatTimer = -textRepeatDelay;
                }
            }

            if (textRepeatKey != Keys.None)
            {
                if (!keyboardState.IsKeyDown(textRepeatKey) || ctrlOrAlt) textRepeatKey = Keys.None;
                else if (keyboardStatePrev.IsKeyDown(textRepeatKey))
                {
                    textRepeatTimer += elapsedTime;
                    while (textRepeatTimer >= textRepeatInterval)
                    {
                        textRepeatTimer -= textRepeatInterval;
                        typed.Append(getCharOfKey(textRepeatKey, shift, capsLock));
                    }
                }
            }

            textInput = typed.ToString();
        }

        /// <summary>The character a key types on a US layout, or "" for keys that type nothing.</summary>
        private static string getCharOfKey(Keys k, bool shift, bool capsLock)
        {
            if (k >= Keys.A && k <= Keys.Z)
            {
                char c = (char)('a' + (k - Keys.A));
                if (shift != capsLock) c = char.ToUpperInvariant(c);
                return c.ToString();
            }
            if (k >= Keys.D0 && k <= Keys.D9)
            {
                int n = k - Keys.D0;
                if (shift) return ")!@#$%^&*(".Substring(n, 1);
                return n.ToString();
            }
            if (k >= Keys.NumPad0 && k <= Keys.NumPad9) return (k - Keys.NumPad0).ToString();
            switch (k)
            {
                case Keys.Space: return " ";
                case Keys.OemMinus: return shift ? "_" : "-";
                case Keys.OemPlus: return shift ? "+" : "=";
                case Keys.OemOpenBrackets: return shift ? "{" : "[";
                case Keys.OemCloseBrackets: return shift ? "}" : "]";
                case Keys.OemPipe: return shift ? "|" : "\\";
                case Keys.OemBackslash: return shift ? "|" : "\\";
                case Keys.OemSemicolon: return shift ? ":" : ";";
                case Keys.OemQuotes: return shift ? "\"" : "'";
                case Keys.OemComma: return shift ? "<" : ",";
                case Keys.OemPeriod: return shift ? ">" : ".";
                case Keys.OemQuestion: return shift ? "?" : "/";
                case Keys.OemTilde: return shift ? "~" : "`";
                case Keys.Decimal: return ".";
                case Keys.Add: return "+";
                case Keys.Subtract: return "-";
                case Keys.Multiply: return "*";
                case Keys.Divide: return "/";
            }
            return "";
        }

        /// <summary>
        /// Opens the system's on-screen keyboard beside a text field when the pad is the device in
        /// use and the platform has one. What is typed there arrives as ordinary text input, and
        /// the field applies its own character limit to it; SDL's keyboard takes no limit or
        /// starting text of its own.
        /// </summary>
        public void showGamepadOSKIfApplicable(UIPart textField, uint charLimit, string existingText = "")
        {
            if (!padInsteadOfKeyboard && !lastInteractionWasPad) return;
            if (SDL2.SDL.SDL_HasScreenKeyboardSupport() != SDL2.SDL.SDL_bool.SDL_TRUE) return;
            if (textField != null)
            {
                float scale = Globals.screenScale;
                SDL2.SDL.SDL_Rect rect = new SDL2.SDL.SDL_Rect();
                rect.x = (int)(textField.lastScreenPos.X * scale);
                rect.y = (int)(textField.lastScreenPos.Y * scale);
                rect.w = (int)(textField.size.X * scale);
                rect.h = (int)(textField.size.Y * scale);
                SDL2.SDL.SDL_SetTextInputRect(ref rect);
            }
            SDL2.SDL.SDL_StartTextInput();
        }

        #endregion

        #region Bindings

        /// <summary>
        /// Binds a keyboard key to a command, after the keys it already has. index is the slot the
        /// caller asks for; the keybinds loader asks for slot 0 for every key it reads, and a taken
        /// slot never pushes out the key in it, so every key read from a file stays, in file order.
        /// A key already bound to the command stays where it is.
        /// </summary>
        public void bindKey(Keys key, string command, int index)
        {
            List<Keys> keys;
            if (!controllerMappings_keyboard.TryGetValue(command, out keys))
            {
                keys = new List<Keys>();
                controllerMappings_keyboard.Add(command, keys);
            }
            if (keys.Contains(key)) return;
            keys.Add(key);
        }

        /// <summary>Removes every keyboard key, mouse button and pad input bound to the command.</summary>
        public void unbindCommand(string command)
        {
            controllerMappings_keyboard.Remove(command);
            if (commandMouseX1 == command) commandMouseX1 = "";
            if (commandMouseX2 == command) commandMouseX2 = "";
            clearPadCommand(command);
        }

        public bool isCommmandBound(string command)
        {
            return getRawKeyStringsOfCommand(command, -1).Count > 0;
        }

        /// <summary>
        /// The names of the inputs bound to a command, as a keybinds file writes them: keyboard keys
        /// by their Keys name, then "MouseX1"/"MouseX2", then the pad names ("(A)", "Start",
        /// "DpadUp", ...). index -1 gives all of them, otherwise only the one at that place.
        /// </summary>
        public List<string> getRawKeyStringsOfCommand(string command, int index = -1)
        {
            List<string> result = new List<string>();
            List<Keys> keys;
            if (controllerMappings_keyboard.TryGetValue(command, out keys))
                foreach (Keys k in keys) result.Add(k.ToString());
            if (commandMouseX1 == command) result.Add("MouseX1");
            if (commandMouseX2 == command) result.Add("MouseX2");
            for (int i = 0; i < padKeyNames.Length; i++)
                foreach (string c in getPadCommands(i))
                    if (c == command) { result.Add(padKeyNames[i]); break; }

            if (index < 0) return result;
            List<string> one = new List<string>();
            if (index < result.Count) one.Add(result[index]);
            return one;
        }

        private static bool isPadKeyName(string keyName)
        {
            return Array.IndexOf(padKeyNames, keyName) >= 0;
        }

        /// <summary>
        /// The name of a key bound to a command, for hints and the keybinds list. With
        /// matchDevice only the inputs of the device in use count (pad names while the pad is in
        /// use, keyboard and mouse otherwise). index -1 takes the first of them. shorten gives the
        /// short display form ("D1" as "1", "LeftShift" as "LShift"); keepBrackets false drops the
        /// brackets of pad names ("(A)" as "A"). The result is cut to maxLength characters. A
        /// command with no such input gives "".
        /// </summary>
        public string getKeyStringOfCommand(string command, int index = -1, bool matchDevice = true, bool shorten = true, int maxLength = 99, bool keepBrackets = true)
        {
            List<string> keys = getRawKeyStringsOfCommand(command, -1);
            if (matchDevice)
            {
                bool pad = padInsteadOfKeyboard;
                keys = keys.FindAll(k => isPadKeyName(k) == pad);
            }
            if (keys.Count == 0) return "";
            string key = index >= 0 && index < keys.Count ? keys[index] : keys[0];
            if (shorten) key = getShortKeyName(key);
            if (!keepBrackets) key = key.Replace("(", "").Replace(")", "");
            if (maxLength >= 0 && key.Length > maxLength) key = key.Substring(0, maxLength);
            return key;
        }

        private static string getShortKeyName(string key)
        {
            if (key.Length == 2 && key[0] == 'D' && char.IsDigit(key[1])) return key.Substring(1);
            if (key.StartsWith("NumPad")) return "Num" + key.Substring(6);
            switch (key)
            {
                case "LeftShift": return "LShift";
                case "RightShift": return "RShift";
                case "LeftControl": return "LCtrl";
                case "RightControl": return "RCtrl";
                case "LeftAlt": return "LAlt";
                case "RightAlt": return "RAlt";
                case "Escape": return "Esc";
                case "Back": return "Backspace";
                case "PageUp": return "PgUp";
                case "PageDown": return "PgDn";
                case "OemTilde": return "~";
                case "OemMinus": return "-";
                case "OemPlus": return "=";
                case "OemComma": return ",";
                case "OemPeriod": return ".";
                case "OemQuestion": return "/";
                case "OemSemicolon": return ";";
                case "OemQuotes": return "'";
                case "OemOpenBrackets": return "[";
                case "OemCloseBrackets": return "]";
                case "OemPipe": return "\\";
                case "OemBackslash": return "\\";
                case "MouseX1": return "Mouse4";
                case "MouseX2": return "Mouse5";
            }
            return key;
        }

        /// <summary>True when any one input is bound to both commands.</summary>
        public bool doCommandsShareKey(string commandA, string commandB)
        {
            List<string> keysB = getRawKeyStringsOfCommand(commandB, -1);
            foreach (string k in getRawKeyStringsOfCommand(commandA, -1))
                if (keysB.Contains(k)) return true;
            return false;
        }

        #endregion
    }
}
