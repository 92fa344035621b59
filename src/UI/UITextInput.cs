/*
 * A one-line input box for the UI that takes typed text, steps numbers with the wheel or arrow
 * keys, steps through named dropdown lists by right-dragging, and picks colours from a wheel. A
 * click in handleInput gives the box focus by setting ControlsManager.I.UIPartMouseDown and
 * textInputMode. From then on, handleInput_MouselessFocus handles keys, tab completion and
 * right-drags each frame, and handleInput_LoseFocus either commits or reverts. Text goes through
 * sanitizeText before it is committed to InputManager.I.handleUIPartInput with action, name and
 * text, and prevText keeps the last committed value for reverts. Draw adds the title, underline,
 * placeholder, cursor and colour swatch to Game1.drawQueueIgnoreDarkness.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Collections.Generic;
using Steamworks;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tactics.UI
{
    class UITextInput : UIPart
    {
        /// <summary>
        /// Shared by every instance and keyed by dropdownListToUse. The order of each list sets
        /// which entry comes next when stepping with Data.getNextInList.
        /// </summary>
        public static Dictionary<string, List<string>> dropdownLists;
        /// <summary>
        /// Runs parallel to dropdownLists: entry i describes item i of the list with the same key,
        /// as the IndexOf lookup in handleInput shows.
        /// </summary>
        public static Dictionary<string, List<string>> dropdownListsTooltips;



        /// <summary>
        /// The up and down arrow keys move focus to these neighbours, and the cursor column is
        /// clamped to the neighbour's length.
        /// </summary>
        public UITextInput textAbove;
        public UITextInput textBelow;

        /// <summary>
        /// The last committed value. Esc, cancel and losing focus without a commit put it back.
        /// </summary>
        public string prevText = "";
        public string title = "";
        public string action = "textInput_entered";
        public bool numbersOnly = false;
        public bool allowPeriods = true;
        /// <summary>
        /// sanitizeText turns input that exactly equals this string into an empty string.
        /// </summary>
        public string clearIfText = "?";
        public bool representsColor = false;
        public bool revertTextIfCancel = true;
        public bool allowBrackets = true;

        /// <summary>
        /// When true, losing focus reverts to prevText instead of committing what was typed.
        /// </summary>
        bool requireEnterPressToModify = false;

        bool filenameSafeCharsOnly = false;

        /// <summary>
        /// A value of zero or less turns the check off. widthLimit is measured in font pixels of
        /// the current font.
        /// </summary>
        public int charLimit = 0;
        public float widthLimit = 0;

        /// <summary>
        /// -1 means no bound, so -1 itself can't serve as a bound. The clamp applies only to text
        /// that parses as an int.
        /// </summary>
        public int numbersOnly_maximum = -1;
        public int numbersOnly_minimum = -1;

        public bool drawCursorLine = false;
        /// <summary>
        /// Texture key for the bobbing cursor drawn while typing. An empty string disables it.
        /// </summary>
        public string extraCursor = "journalCursor";

        public string FXOnTextInput = "";
        public string FXOnTextDelete = "";

        /// <summary>
        /// Insertion point in text, from 0 to text.Length. Inserting, deleting and
        /// getCursorPosition all depend on it never going past the end.
        /// </summary>
        int cursorIndex = 0;

        public string dropdownListToUse = "";
        /// <summary>
        /// Number of 16-pixel rows the mouse has been dragged from the press point. It is
        /// highlighted in the dropdown tooltip and applied when the button is released.
        /// </summary>
        int dropdownIndexOffset = 0;

        public float scale = 1f;

        /// <summary>
        /// Shared by all colour fields and clamped to 0.05–1. It tints both the drawn wheel and the
        /// colour sampled from it.
        /// </summary>
        public static float colorPickerBrightness = 1;


        /// <summary>
        /// numbersOnly, the limits and the bounds are set before sanitizeText runs on the starting
        /// text, because sanitizeText reads all of them. prevText takes the argument as passed.
        /// </summary>
        public UITextInput(string name, Microsoft.Xna.Framework.Vector2 position,
           Microsoft.Xna.Framework.Vector2 size, string text,
           string font="smallStats", 
           bool requireEnterPressToModify=false, string title = "", string textWhenBlank = "", string action="textInput_entered",
           bool numbersOnly = false, bool allowPeriods = true, 
           bool filenameSafeCharsOnly = false, int charLimit = 0, float widthLimit = 0,
           int numbersOnly_minimum = -1, int numbersOnly_maximum = -1, float scale =1f
           )
        {
            this.name = name;
            this.position = position;
            this.size = size;
            this.scale = scale;

            texture="";

            this.numbersOnly = numbersOnly;
            this.allowPeriods = allowPeriods;
            this.filenameSafeCharsOnly = filenameSafeCharsOnly;
            this.charLimit = charLimit;
            this.widthLimit = widthLimit;
            this.numbersOnly_minimum = numbersOnly_minimum;
            this.numbersOnly_maximum = numbersOnly_maximum;
            // sanitizeText also resets tabThroughDropdownNum to 0.
            this.text = sanitizeText(text);
            this.prevText = text;
            // The two trailing spaces leave a gap between the title and where the typed text
            // starts.
            this.title = title+"  ";

            this.font = font;
            // The text starts after the measured title width, and size grows by that width so the
            // underline and hit area cover both. For example, a title measuring 40 px puts the
            // text at x+40 and adds 40 to size.X.
            textPosition = new Vector2(Game1.fonts[font].MeasureString(this.title).X, 0f);
            this.size += textPosition;

            color = Color.White;
            textColor = Color.White;

            // tooltipTitle also serves as the grey placeholder that Draw shows while text is
            // empty.
            this.tooltipTitle = textWhenBlank;

            this.action = action;
            this.requireEnterPressToModify = requireEnterPressToModify;
            interactive = true;
        }

        public override void Draw(Vector2 parentPosition, float depth)
        {
            if (visible == false)
                return;

            // The cursor is drawn only while this box was the last mouse-down target and typing
            // mode is on.
            if (
                ControlsManager.I.UIPartMouseDownLast == this &&
                ControlsManager.I.textInputMode
                )
            {
                Vector2 positionOfCursor = getCursorPosition(parentPosition);
                // Game1.slowBobAnim_mod makes the cursor bob, and subtracting half the texture
                // height centres it on the baseline.
                if (extraCursor!="")
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(extraCursor, positionOfCursor + new Vector2(-4, Game1.slowBobAnim_mod * scale -Game1.textures[extraCursor].Height/2 + 2),
                        Color.White, scale, .000010f, "", "", "", false));//draws a cursor
                if (drawCursorLine)
                     Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(positionOfCursor, positionOfCursor + new Vector2(0, 12 * scale), (2*scale), color, depth, -1));
                    
            }

            // The underline runs from where the text starts (after the title) to the right edge,
            // along the bottom at size.Y.
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(position + textPosition + new Vector2(0, size.Y) + parentPosition, position + size + parentPosition, scale, color, depth + .00000006f, -1));//draws a light wide line at bottom
            

            if (!string.IsNullOrEmpty(title))
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString
                    (font, title, position + parentPosition, textColor, 0, default(Vector2), 1, 
                    default(SpriteEffects), depth, null));//draws the title
            
            // The hint appears only when the box is empty and a placeholder exists, drawn where
            // typed text would start.
            if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(tooltipTitle))//if the text is empty
            {
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString
                    (font, tooltipTitle, position + parentPosition + textPosition, Color.Gray, 0, default(Vector2), 1,
                    default(SpriteEffects), depth, null));//draw a light gray version of the tooltip to hint at the purpose of this text box
            }

            // Draws a scaled pixel as a white square, then an inset square in the parsed colour on
            // top of it, giving a 1-pixel border just left of the text.
            if (representsColor)
            {
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", position + parentPosition + textPosition + new Vector2(-11, 1),
                    Color.White, 10, depth,
                    "", "", "", false));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", position + parentPosition + textPosition + new Vector2(-10, 2),
                    Data.getColor(text), 8, depth - .0000001f,
                    "", "", "", false));
            }

            base.Draw(parentPosition, depth);
        }
        /// <summary>
        /// The masked overload ignores the mask and draws only the base part, without title,
        /// underline, cursor or swatch.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            if (visible == false)
                return;

            base.Draw(parentPosition, depth);
        }
        //mousedetection
        public override bool handleInput(Vector2 parentPosition)
        {

            // The left mouse button ("lm") is the default command that focuses the box.
            return handleInput(parentPosition, "lm");
        }

        public override bool handleInput(Vector2 parentPosition, string inputKey)
        {
            if (visible == false)
                return false;

            // Releasing the button starts an edit. The text is normalised, made the revert point
            // and focused, and the cursor goes to its end.
            if (ControlsManager.I.commandReleased[inputKey])
            {
                text = sanitizeText(text);
                prevText = text;

                //mouse clicks
                ControlsManager.I.UIPartMouseDown = this;
                ControlsManager.I.textInputMode = true;
                ControlsManager.I.showGamepadOSKIfApplicable(this, 99, text);//the '99' means the keyboard popup is not requested in the expected way
                cursorIndex = text.Length;//set from beginning to go at text end
                return true; 
            }
            else if (ControlsManager.I.commandPressed["rm"])
            {
                ControlsManager.I.UIPartMouseDown = this;
                
                if (dropdownListToUse != "")
                    if (dropdownLists[dropdownListToUse].IndexOf(text) == -1)
                    {
                        text = dropdownLists[dropdownListToUse][0];//if the right click number is outside list size, just set it to the first one
                        return true; 
                    }
                return true;
            }
            else
            {

                // On hover, the tooltip reads "item:<n>description", with the description found by
                // the item's index in the list.
                if (dropdownListsTooltips.ContainsKey(dropdownListToUse)
                    && dropdownLists[dropdownListToUse].Contains(text))
                {
                    tooltip = text + ":<n>" + dropdownListsTooltips[dropdownListToUse][dropdownLists[dropdownListToUse].IndexOf(text)];
                    tooltipMinWidth = 280;
                }


                //This is the thing that should make it so it's difficult to accidentally just do this without holding. 
                if (ControlsManager.I.commandHeld["rm"] > 0 || ControlsManager.I.commandReleased["rm"])
                    if (ControlsManager.I.UIPartMouseDown == this) //only when they're still holding the button with cursor still on box
                    {
                        if (numbersOnly)
                        {
                            //if it's a number, right clicking
                            float wheelVal = 0;
                            // A failed parse leaves 0, so stepping starts from zero. Each wheel
                            // notch adds its sign: "10" with the wheel up becomes "11". With Shift
                            // held, 31 more is added to that, so "10" becomes "42".
                            float.TryParse(text, out wheelVal);
                            text = (wheelVal + Math.Sign(ControlsManager.I.scrollWheelChange)).ToString();

                            if (ControlsManager.I.commandHeld["Shift"] > 0)
                                text = (float.Parse(text) + 31 * Math.Sign(ControlsManager.I.scrollWheelChange)).ToString();
                            return true;
                        }
                        else
                        {//everything else showing dropdownlist shit
                            // Shows the dropdown preview and also steps the text by the wheel.
                            // Releasing the right button commits the result.
                            showDropdownListTooltip();
                            if (ControlsManager.I.commandReleased["rm"])
                            {
                                text = sanitizeText(text);
                                prevText = text;
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                                return true;
                            }
                            return true;
                            
                        }
                    }

                //middle mouse up
                if(ControlsManager.I.commandReleased["mm"])
                {
                    //if we're in the dropdown for palettes, and there's a palette there, middle click edits the palette, for convenience
                    if (dropdownListToUse == "palette")
                    {
                        InputManager.I.handleUIPartInput("editPalette", text, Data.palettes[text], text, -1);
                        return true;
                    }
                }

                //says "onChangeEvent" whenever you release the mouse . . . on this mouse part after holding it last time.
                return base.handleInput();
            }
        }

        //keyboard input is handled here . . . while this piece has mouse focus.
        public override bool handleInput_MouselessFocus()
        {

            if (visible == false)
                return false;

            // All typing, caret and tab handling below runs only in typing mode.
            if (ControlsManager.I.textInputMode)
            {
                float textWidth = Game1.fonts[font].MeasureString(text).X;

                // Holding tab shows the whole text in a tooltip under the box at lastScreenPos,
                // with the cursor icon inserted at cursorIndex. This lets text wider than the box
                // be read.
                if (ControlsManager.I.commandHeld["tab"] > 0)
                {//when you're typing and text is scrolling, display the full text as a tooltip.
                    if (textWidth > size.X  || ControlsManager.I.commandHeld["tab"] > 0)
                    {
                        string fullTextWithCursor = text.Insert(cursorIndex, "<icon=" + extraCursor + ">");

                        UIManager.doTooltip(Vector2.Zero, tooltipTitle, fullTextWithCursor, "", "", 1f, 500, "", 1, lastScreenPos.X, lastScreenPos.Y + size.Y);
                    }
                }

                // With button cursor navigation on, up and down step a numeric field by 1 on a
                // press, or every frame once held past 0.3. Returning early skips the rest of the
                // key handling for that frame.
                if (Globals.enableButtonCursor)
                    if (numbersOnly)
                {
                    if (ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandHeld["up"] > 0.3f)
                    {
                        float upVal = 0;
                        float.TryParse(text, out upVal);
                        text = (upVal + Math.Sign(1)).ToString();//increase by one
                        return true;
                    }
                    if (ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandHeld["down"] > 0.3f)
                    {
                        float downVal = 0;
                        float.TryParse(text, out downVal);
                        text = (downVal - Math.Sign(1)).ToString();//decrease by one
                        return true;
                    }
                }
                

                // Each typed string must pass every filter in turn. It must be numeric, "-" or an
                // allowed "." when numbersOnly is set. Then come the period and bracket bans, the
                // char limit, and the width limit measured on the text plus the new input. For
                // example, with numbersOnly and allowPeriods, "5", "-" and "." get through but "a"
                // is rejected.
                if (ControlsManager.I.textInput != "")//if a key's been pressed
                {
                    float numString = 0;//if we're modifying a number, and the letter is not a (-) sign, and trying to parse it into
                    
                    //it has to pass SEVERAL tests to successfully write this letter into the text box
                    if(!(numbersOnly && !float.TryParse(ControlsManager.I.textInput, out numString) && !(ControlsManager.I.textInput == "-"))
                        || (allowPeriods && ControlsManager.I.textInput=="."))//a period always passes both tests
                        //if it's not a number
                        if(allowPeriods || !ControlsManager.I.textInput.Contains("."))
                            if(allowBrackets || !ControlsManager.I.textInput.Contains("["))
                            if(allowBrackets || !ControlsManager.I.textInput.Contains("]"))
                        if(charLimit <=0 || text.Length < charLimit)
                           if(widthLimit <=0 || Game1.fonts[font].MeasureString(text + ControlsManager.I.textInput).X < widthLimit)
                    {
                        if (!(cursorIndex > text.Length))//this should always be true, but just to make sure
                        {
                            // The input is inserted at the cursor, and the cursor moves past all
                            // of it because textInput can hold more than one character.
                            text = text.Insert(cursorIndex, ControlsManager.I.textInput);
                            cursorIndex += ControlsManager.I.textInput.Length;
                            Camera.addFXtoQueue("vfx_write", true);//sound on text input
                            // Spaces get the generic write sound but not the extra effect, which
                            // plays at the cursor's screen position.
                            if (FXOnTextInput != "" && ControlsManager.I.textInput != " ")
                                Camera.addFXtoQueue(FXOnTextInput, "White", getCursorPosition_lastScreenPos(lastScreenPos));
                        }
                    }
                }

                // Text pushed in from outside replaces the field. It is sanitised, cut to
                // charLimit, then cut to widthLimit one character at a time, committed, and focus
                // is dropped. For example, characters are kept while the measured prefix stays
                // under widthLimit, and the first one that would reach it ends the loop.
                if (ControlsManager.I.setTextInput != "")//TEXT SPECIFIED IN EXTERNAL TEXT INPUT (from consoleScripts directly switching the text, TEXT ENTERED through textdialog, or text sent from any other external agency)
                {
                    text = sanitizeText(ControlsManager.I.setTextInput);
                    if (charLimit > 0 && text.Length > charLimit)
                    {
                        text = text.Remove(charLimit);
                    }
                    if (widthLimit > 0)
                    {
                        string newString = "";
                        for(int i = 0; i < text.Length; i ++)
                        {
                            if(Game1.fonts[font].MeasureString(newString + text[i]).X < widthLimit)
                                newString += text[i];
                            else
                            {
                                break;
                            }
                        }
                        text = newString;
                    }
                    prevText = text;
                    cursorIndex = text.Length;
                    // Clearing the pushed text means it is applied only once.
                    ControlsManager.I.setTextInput = "";//make sure this only ever happens one time per clicking on the box
                    ControlsManager.I.textInputMode = false;
                    ControlsManager.I.UIPartMouseDown = null;
                    InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                }

                // Enter commits the sanitised text, leaves typing mode and gives up the mouse-down
                // claim.
                if (ControlsManager.I.commandReleased["enter"])
                {
                    ControlsManager.I.textInputMode = false;
                    ControlsManager.I.UIPartMouseDown = null;
                    text = sanitizeText(text);
                    prevText = text;
                    InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                }

                // A press moves the cursor one place. Holding past 0.45 repeats every frame, and
                // the cursor stays between 0 and text.Length.
                if (ControlsManager.I.commandPressed["leftArrow"] || ControlsManager.I.commandHeld["leftArrow"] > 0.45f)
                    if (cursorIndex > 0)
                        cursorIndex--;

                if (ControlsManager.I.commandPressed["rightArrow"] || ControlsManager.I.commandHeld["rightArrow"] > 0.45f)
                    if (cursorIndex < text.Length)
                        cursorIndex++;

                // Both boxes are sanitised and their revert points reset, but no action fires.
                // Focus moves to textAbove, and the cursor column is kept but clamped: column 8
                // moving to "abc" lands at 3.
                if (ControlsManager.I.commandPressed["upArrow"])
                {
                    if(textAbove!=null)
                    {

                        text = sanitizeText(text);
                        prevText = text;
                        textAbove.text = sanitizeText(textAbove.text);
                        textAbove.prevText = textAbove.text;
                        ControlsManager.I.UIPartMouseDown = textAbove;
                        ControlsManager.I.textInputMode = true;
                        textAbove.cursorIndex = Math.Min(cursorIndex, textAbove.text.Length);
                    }
                }

                // The same as the up-arrow case, moving down to textBelow.
                if (ControlsManager.I.commandPressed["downArrow"])
                {
                    if (textBelow != null)
                    {

                        text = sanitizeText(text);
                        prevText = text;
                        textBelow.text = sanitizeText(textBelow.text);
                        textBelow.prevText = textBelow.text;
                        ControlsManager.I.UIPartMouseDown = textBelow;
                        ControlsManager.I.textInputMode = true;
                        textBelow.cursorIndex = Math.Min(cursorIndex, textBelow.text.Length);
                    }
                }


                // Delete and backspace both remove the character before the cursor. Holding either
                // past 0.65 repeats every frame. Nothing happens at cursor 0.
                if (ControlsManager.I.commandPressed["delete"]
                    || ControlsManager.I.commandPressed["backspace"]
                    || ControlsManager.I.commandHeld["delete"] > 0.65f
                    || ControlsManager.I.commandHeld["backspace"] > 0.65f)
                    if (text.Length > 0)
                    {
                        if (cursorIndex > 0)
                        {
                            cursorIndex = Math.Min(cursorIndex, text.Length);//in case it's out of synch, just shift the text over and dump the key forward if you get asked to delete something that isn'thereactually
                            // The removed character is kept so the delete effect can be skipped
                            // for spaces.
                            string tmp = text.Substring(cursorIndex - 1, 1);

                            text = text.Remove(cursorIndex-1, 1);
                            cursorIndex--;
                            Camera.addFXtoQueue("vfx_write_low", true);
                            if(FXOnTextDelete!="" && tmp != " ")
                                Camera.addFXtoQueue(FXOnTextDelete, "White", getCursorPosition_lastScreenPos(lastScreenPos));
                        }
                    }

                //Real easy here, because it's always the same thing.
                if (ControlsManager.I.commandReleased["esc"] || ControlsManager.I.commandReleased["cancel"])
                {
                    if (revertTextIfCancel)
                        text = prevText;
                    else
                        prevText = text;
                }

                // Tab cycles completions of the text before the cursor: Shift counts back, plain
                // tab counts forward. cursorIndex doesn't move, so repeated tabs keep completing
                // the same typed prefix. The counter starts at 0 after any sanitise, so the first
                // tab skips 0 entries.
                if (ControlsManager.I.commandPressed["tab"])
                    if (dropdownListToUse != "")
                    {
                        if (ControlsManager.I.commandHeld["Shift"] > 0)
                            tabThroughDropdownNum--;
                        else
                            tabThroughDropdownNum++;
                            text = autocompleteToShortestEntryInDropdownList(text.Substring(0, cursorIndex), tabThroughDropdownNum-1);
                        

                        
                    }

                
            }

            
            //only return one of these, but the code goes through them still, and only returns at the end. A mouse release in here anywhere returns "new this name parent"
            if (!ControlsManager.I.textInputMode)
                if (ControlsManager.I.commandHeld["rm"] > 0 || ControlsManager.I.commandReleased["rm"])
                    if (ControlsManager.I.UIPartMouseDown == this) //only when they're still holding the button with cursor still on box
                    {

                        if (representsColor)
                        {
                            Game1.setCursor("eyedrop", 4);
                            Color textColor = Data.getColor(text);
                            Color colColor = Color.White * colorPickerBrightness; colColor.A = 255;
                            // This local size is the wheel's top-left corner, 40 px up and left of
                            // where the button was pressed.
                            Vector2 size = ControlsManager.I.positionOnMousePressed - new Vector2(40, 40);
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("color_wheel_730", size
                                , colColor, .5f, .05f, "", "", "", false));
                            // The wheel is drawn at half scale, so the mouse offset is doubled to
                            // index its texture. For example, 20 px right and 30 px down samples
                            // pixel (40, 60).
                            Color pixelColor = DataManager.getPixelColor("color_wheel_730", (int)(
                                ControlsManager.I.mousePos().X - size.X) * 2, (int)(ControlsManager.I.mousePos().Y - size.Y) * 2);
                            pixelColor *= colorPickerBrightness;
                            // A pixel on the wheel sets the text to "R, G, B" and commits every
                            // frame. The wheel moves brightness 0.02 per notch, clamped to 0.05–1.
                            if (pixelColor != Color.Transparent)
                            {
                                text = pixelColor.R + ", " + pixelColor.G + ", " + pixelColor.B;
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                                colorPickerBrightness += Math.Sign(ControlsManager.I.scrollWheelChange) * .02f;
                                colorPickerBrightness = Math.Max(.05f, colorPickerBrightness);
                                colorPickerBrightness = Math.Min(1f, colorPickerBrightness);

                            }
                            else if(ControlsManager.I.scrollWheelChange != 0)//colormodification
                            {
                                Color tmpString = textColor * (1 + (Math.Sign(ControlsManager.I.scrollWheelChange) * .02f));
                                if (tmpString.R == textColor.R || tmpString.G == textColor.G || tmpString.B == textColor.B)
                                    tmpString = textColor * (1 + (Math.Sign(ControlsManager.I.scrollWheelChange) * .04f));
                                text = tmpString.R + ", " + tmpString.G + ", " + tmpString.B;
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                            }

                            // Esc restores and commits prevText, releases the box, and marks the
                            // press handled so other esc handling skips it.
                            if (ControlsManager.I.commandPressed["esc"])
                            {
                                //revert changes
                                text = prevText;
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                                ControlsManager.I.UIPartMouseDown = null;
                                InputManager.I.escPressAlreadyHandled = true;
                                return true;
                            }

                            // Releasing keeps the picked colour as the new revert point and
                            // commits it.
                            if (ControlsManager.I.commandReleased["rm"])
                            {
                                prevText = text;
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                            }
                            return true;
                        }
                    }


            // Dropdown dragging is for non-colour boxes that hold the press while not typing.
            if (!ControlsManager.I.textInputMode)
                if (!representsColor)
                    if (ControlsManager.I.UIPartMouseDown == this) //only when they're still holding the button with cursor still on box
                    {
                        if (ControlsManager.I.commandHeld["rm"] > 0 )
                            if (dropdownLists.ContainsKey(dropdownListToUse))//put me first for visual clarity
                            {
                                Game1.setCursor("handPoint", 4);
                                // The drag distance becomes whole 16-pixel rows, truncated toward
                                // zero: 40 px down gives 2, and 20 px up gives -1.
                                dropdownIndexOffset = (int)((ControlsManager.I.mousePos().Y - ControlsManager.I.positionOnMousePressed.Y) / 16);
                                showDropdownListTooltip();

                                // Past 96 px of drag the list auto-scrolls, with shorter delays
                                // the further out the mouse is: 0.1 s past 96, 0.05 s past 110,
                                // 0.025 s past 126. The "waitForDropdownScroll" timer allows one
                                // step per delay.
                                float tmp = 0;
                                if (Math.Abs(ControlsManager.I.mousePos().Y - ControlsManager.I.positionOnMousePressed.Y) > 96)
                                    tmp = .1f;
                                if (Math.Abs(ControlsManager.I.mousePos().Y - ControlsManager.I.positionOnMousePressed.Y) > 110)
                                    tmp = .05f;
                                if (Math.Abs(ControlsManager.I.mousePos().Y - ControlsManager.I.positionOnMousePressed.Y) > 126)
                                    tmp = .025f;
                                if (ControlsManager.I.mousePos().Y > ControlsManager.I.positionOnMousePressed.Y + 10 && tmp > 0)
                                {
                                    if (!UIManager.I.doesTimerExist("waitForDropdownScroll"))
                                    {
                                        text = Data.getNextInList(dropdownLists[dropdownListToUse], text, 1);
                                        UIManager.I.timer(tmp, "waitForDropdownScroll", "", -1, "", -1);
                                    }
                                }
                                else if (ControlsManager.I.mousePos().Y < ControlsManager.I.positionOnMousePressed.Y - 10 && tmp > 0)
                                {
                                    if (dropdownLists.ContainsKey(dropdownListToUse))
                                        if (!UIManager.I.doesTimerExist("waitForDropdownScroll"))
                                    {
                                        text = Data.getNextInList(dropdownLists[dropdownListToUse], text, -1);
                                        UIManager.I.timer(tmp, "waitForDropdownScroll", "", -1, "", -1);
                                    }
                                }

                                return true;
                            }
                        // On release, prevText takes the text from before the row offset is
                        // applied. The offset is then applied, the result committed and the box
                        // released.
                        if (ControlsManager.I.commandReleased["rm"])
                            {
                                prevText = text;

                                //from very drop down, move it manually the remaining distance from the drop down move (centralized)
                                if (dropdownIndexOffset != 0)
                                {
                                    text = Data.getNextInList(dropdownLists[dropdownListToUse], text, dropdownIndexOffset);
                                    dropdownIndexOffset = 0;
                                }

                                //queue action
                                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
                                ControlsManager.I.UIPartMouseDown = null;
                                return true;
                            }
                    }

                // Returns false when nothing was done with the input in this frame.
                return false;
        }

        public override void handleInput_LoseFocus()
        {
            // Leaving the box while typing commits the text unless an Enter press is required. In
            // every other case the text goes back to prevText, dropping any uncommitted change.
            if (ControlsManager.I.textInputMode && !requireEnterPressToModify)
            {
                text = sanitizeText(text);
                prevText = text;
                InputManager.I.handleUIPartInput(action, name, -1, text, -1);
            }
            else
            {
                text = prevText;
            }

            // Typing mode is cleared only when no other box owns the press. After an arrow-key
            // jump to textAbove or textBelow, typing continues in the neighbour.
            if (ControlsManager.I.UIPartMouseDown == null || ControlsManager.I.UIPartMouseDown == this) 
                ControlsManager.I.textInputMode = false;
        }



        /// <summary>
        /// Steps run in order: an empty numeric field becomes "0", the clearIfText match, filename
        /// characters, brackets, the char limit, then the numeric clamp. For example, with bounds
        /// 1–99, "150" becomes "99", "0" becomes "1", "2.5" stays unclamped, and "abc" becomes "0".
        /// </summary>
        string sanitizeText(string textIn)
        {
            tabThroughDropdownNum = 0;
            string tmpString = textIn;

            if (textIn == "" && numbersOnly)
                tmpString = "0";

            // The match is tested against the raw input, so it also applies to numeric fields.
            // There the resulting empty string fails both parses and ends as "0".
            if (clearIfText == textIn)
                tmpString = "";

            if (filenameSafeCharsOnly)
            {
                tmpString = tmpString.Replace("?", "");
                tmpString = tmpString.Replace("/", "");
                tmpString = tmpString.Replace("\\", "");
                tmpString = tmpString.Replace("%", "");
                tmpString = tmpString.Replace("*", "");
                tmpString = tmpString.Replace(":", "");
                tmpString = tmpString.Replace("|", "");
                if(!allowPeriods)
                    tmpString = tmpString.Replace(".", "");
                tmpString = tmpString.Replace("<", "");
                tmpString = tmpString.Replace(">", "");
                tmpString = tmpString.Replace("\"", "");
                tmpString = tmpString.Replace(";", "");
                tmpString = tmpString.Replace("`", "");
                tmpString = tmpString.Replace("~", "");
                tmpString = tmpString.Replace("=", "");
            }

            if (!allowBrackets)
            {
                tmpString = tmpString.Replace("[", "");
                tmpString = tmpString.Replace("]", "");
            }

            if (charLimit > 0)
            {
                if (tmpString.Length > charLimit)
                    tmpString = tmpString.Remove(charLimit);
            }

            //preserve a number from dripping by
            if (numbersOnly)
            {
                int val = 0;

                if (int.TryParse(tmpString, out val))
                {
                    val = int.Parse(tmpString);
                    if (!(numbersOnly_minimum == -1))
                        val = Math.Max(numbersOnly_minimum, val);
                    if (!(numbersOnly_maximum == -1))
                        val = Math.Min(numbersOnly_maximum, val);
                    tmpString = val.ToString();
                }
                else
                {
                    float valFl = 0;
                    if(!float.TryParse(tmpString, out valFl))
                    tmpString = "0";
                }
                

            }
            return tmpString;
        }

        /// <summary>
        /// Builds a preview of the 11 entries from -5 to +5 around the current text. The entry at
        /// dropdownIndexOffset is shown in gold with a leading dash.
        /// </summary>
        void showDropdownListTooltip()
        {
            if (dropdownListToUse != "")
            {
                if (dropdownLists[dropdownListToUse].Contains(text)) //if you're showing one, it has to be in the list, or it'll get converted into the next one in the yyou're changing, which doesn't exist
                {
                    bool showPalettes = false;
                    if (dropdownListToUse == "palette")
                        showPalettes = true;

                    string tooltipString = "...";
                    int longestLength = 0;
                    
                    for (int i = -5; i < 6; i++)
                    {
                        string tmpTxt = Data.getNextInList(dropdownLists[dropdownListToUse], text, i);
                        string outTxt = tmpTxt;
                        if (tmpTxt.Length > longestLength)
                            longestLength = tmpTxt.Length;

                        // Palette names are cut to 10 characters plus "..", and the swatch tag
                        // still uses the full name.
                        if (showPalettes)
                            if (tmpTxt.Length > 10)
                                outTxt = tmpTxt.Remove(10) + "..";


                        if (i == dropdownIndexOffset)
                            tooltipString += "<n=><color=Gold>-" + outTxt + "<color=White>";
                        else
                            tooltipString += "<n=>" + outTxt;

                        if (showPalettes)
                            tooltipString += " <palette=" + tmpTxt + ">";
                    }
                    
                    tooltipString += "<n=>...";
                    // Width grows 6 per character of the longest entry, and the preview sits below
                    // and left of where the button was pressed.
                    UIManager.doTooltip(Vector2.Zero, "", tooltipString, "", "", 1, 80 + longestLength * 6, "", 1, ControlsManager.I.positionOnMousePressed.X - 30, ControlsManager.I.positionOnMousePressed.Y + 112);
                }

                // Runs every frame even when the current text isn't in the list. Scrolling up
                // moves to the previous entry, because the wheel sign is negated.
                text = Data.getNextInList(dropdownLists[dropdownListToUse], text, -Math.Sign(ControlsManager.I.scrollWheelChange));
            }
        }


        //cursor index must be <= text.Length()
        Vector2 getCursorPosition(Vector2 parentPosition)
        {
            string space = text;
            if (cursorIndex < text.Length)
                space = text.Remove(cursorIndex);

            float textLength = Game1.fonts[font].MeasureString(space).X;
            Vector2 positionOfCursor = position + textPosition + new Vector2(textLength, size.Y)
                + new Vector2(3, -12*scale) + parentPosition; //this is add to the top to draw it
            return positionOfCursor;
        }

        /// <summary>
        /// The same calculation from lastScreenPos, giving screen coordinates for effects queued
        /// during input handling.
        /// </summary>
        Vector2 getCursorPosition_lastScreenPos(Vector2 lastScreenPos)
        {
            string space = text;
            if (cursorIndex < text.Length)
                space = text.Remove(cursorIndex);

            float textLength = Game1.fonts[font].MeasureString(space).X;
            Vector2 positionOfCursor = lastScreenPos + textPosition + new Vector2(textLength, size.Y)
                + new Vector2(3, -12 * scale); //this is add to the top to draw it
            return positionOfCursor;
        }

        /// <summary>
        /// Count of tab presses used to pick which completion to show. sanitizeText resets it.
        /// </summary>
        int tabThroughDropdownNum = 0;
        /// <summary>
        /// Completes the prefix against the current dropdown list. The text parameter hides the
        /// field of the same name.
        /// </summary>
        string autocompleteToShortestEntryInDropdownList(string text, int skipNumEntries=0)
        {
            return Data.autocompleteToShortestEntryInList(dropdownLists[dropdownListToUse], text, skipNumEntries);
        }

    }

}
