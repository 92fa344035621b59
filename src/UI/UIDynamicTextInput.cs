/*
 * Edits a single-line text value, keeping a live buffer (storedText) and a last committed copy
 * (prevText) to revert to. Releasing the input key snapshots the sanitized text and switches
 * ControlsManager into text input mode. While that mode is on, handleInput_MouselessFocus appends
 * typed input, applies set-text requests, deletes and reverts. Each commit runs sanitizeText,
 * copies the result into prevText and reports it through InputManager.handleUIPartInput with the
 * action string. Draw rebuilds the shown text from the buffer every frame, and losing focus
 * commits or reverts depending on requireEnterPressToModify.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
	class UIDynamicTextInput : UIDynamicText
	{
		public string prevText = "";
		public string title = "";
		/// <summary>
		/// Live edit buffer shown by Draw; between commits it can hold text that sanitizeText has
		/// not yet processed.
		/// </summary>
		public string storedText = "";
		public string action = "textInput_entered";
		public string cursorTexture = "pixel";
		/// <summary>
		/// When true, losing focus reverts rather than commits, so only an explicit commit such as
		/// Enter saves the edit.
		/// </summary>
		private bool requireEnterPressToModify = false;

		public bool numbersOnly = false;
		/// <summary>
		/// A bound of -1 means no bound, so -1 itself cannot be used as a limit; both bounds apply
		/// only to integer text.
		/// </summary>
		public int numbersOnly_maximum = -1;
		public int numbersOnly_minimum = -1;

		public bool allowPeriods = true;

		private bool filenameSafeCharsOnly = false;
		public string clearIfText = "?";

		public float scale = 1;

		// Determines character limits and width limits.
		private int charLimit = 0; // Valid values: any positive integer. If left blank, functions as though set to 0 (no limit). Limits the number of characters input.
		public Color textLineColors = Color.White;
		private float widthLimit = 0; // Valid values: any positive integer. If left blank, functions as though set to 0 (no limit). Limits how long pixel-wise the displayed string should end up.

		public string textPrefix = "";

		public UIDynamicTextInput(string name, Vector2 position, Vector2 size, string text, string font = "smallStats", bool requireEnterPressToModify = false, string title = "", string textWhenBlank = "", string action = "textInput_entered", bool numbersOnly = false, bool allowPeriods = true, bool filenameSafeCharsOnly = false, int charLimit = 0, float widthLimit = 0, int numbersOnly_minimum = -1, int numbersOnly_maximum = -1, float scale = 1)
		{
			this.name = name;
			this.position = position;
			this.size = size;
			this.scale = scale;
			texture = "";
			this.numbersOnly = numbersOnly;
			this.allowPeriods = allowPeriods;
			this.filenameSafeCharsOnly = filenameSafeCharsOnly;
			this.charLimit = charLimit;
			this.widthLimit = widthLimit;
			this.numbersOnly_minimum = numbersOnly_minimum;
			this.numbersOnly_maximum = numbersOnly_maximum;

			// Sanitize before storing so the first display already has clamps, char limit and
			// filename rules applied; prevText keeps the same sanitized text to fall back to.
			storedText = sanitizeText(text);
			prevText = storedText;

			// The two spaces separate the title from the input; textPosition is the padded title's
			// measured width, so typed text starts right after it and the part's size grows by
			// that width.
			this.title = title + "  ";
			this.font = font;
			textPosition = new Vector2(Game1.fonts[font].MeasureString(this.title).X, 0);
			this.size += textPosition;

			color = Color.White;
			textColor = Color.White;
			tooltipTitle = textWhenBlank;

			this.action = action;

			this.requireEnterPressToModify = requireEnterPressToModify;

			interactive = true;
		}

		public static float colorPickerBrightness = 1;
		public override void Draw(Vector2 parentPosition, float depth)
		{
			if (!visible)
				return;

			// Rebuilt every frame from textPrefix, the buffer and an inline icon tag naming
			// cursorTexture, so edits show without any other call.
			assignText(textPrefix + storedText + "<iconNoWrap=" + cursorTexture + ">", 0, "", 1); // Sets the text equal to the current status of the text input

			if (!string.IsNullOrEmpty(title))
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(font, title, position + parentPosition, textColor, 0, Vector2.Zero, 1, SpriteEffects.None, depth));

			if ((string.IsNullOrEmpty(text)) && (!string.IsNullOrEmpty(tooltipTitle)))
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(font, tooltipTitle, position + parentPosition + textPosition, Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, depth));

			base.Draw(parentPosition, depth);
		}

		public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
		{
			if (!visible)
				return;

			base.Draw(parentPosition, depth);
		}


		public override bool handleInput(Vector2 parentPosition)
		{
			return handleInput(parentPosition, "lm");
		}
		public override bool handleInput(Vector2 parentPosition, string inputKey)
		{
			if (!visible)
				return false;

			// Opening an edit sanitizes the buffer and snapshots it into prevText before text
			// input mode starts, so escape later returns to this point.
			if (ControlsManager.I.commandReleased[inputKey])
			{
				storedText = sanitizeText(storedText);
				prevText = storedText;

				ControlsManager.I.UIPartMouseDown = this;
				ControlsManager.I.textInputMode = true;
				ControlsManager.I.showGamepadOSKIfApplicable(this, 99, text);
				return true;
			}

			// The right-button press only claims the mouse; the branch below acts on later frames
			// while this part still holds that claim.
			if (ControlsManager.I.commandPressed["rm"])
			{
				ControlsManager.I.UIPartMouseDown = this;
				return true;
			}

			if (ControlsManager.I.commandHeld["rm"] > 0 || ControlsManager.I.commandReleased["rm"])
			{
				if (ControlsManager.I.UIPartMouseDown == this)
				{
					// Numeric inputs step by the sign of the wheel change each frame, so any wheel
					// movement changes the value by exactly 1; the result is clamped only at the
					// next sanitize.
					if (numbersOnly)
					{
						storedText = (parseOrZero(storedText) + Math.Sign(ControlsManager.I.scrollWheelChange)).ToString();
						return true;
					}

					if (ControlsManager.I.commandReleased["rm"])
					{
						storedText = sanitizeText(storedText);
						prevText = storedText;

						InputManager.I.handleUIPartInput(action, name, -1, storedText);

						return true;
					}

					return true;
				}
			}

			return base.handleInput();
		}
		public override bool handleInput_MouselessFocus()
		{
			if (!visible)
				return false;

			if (ControlsManager.I.textInputMode)
			{
				// Up and down step the value by 1 on the press frame and again on every frame the
				// key has been held past 0.3 seconds.
				if (Globals.enableButtonCursor)
					if (numbersOnly)
					{
						if (
							ControlsManager.I.commandPressed["up"] || 
							(ControlsManager.I.commandHeld["up"] > 0.3f))
						{
							storedText = (parseOrZero(storedText) + Math.Sign(1)).ToString();
							return true;
						}

						if (
							ControlsManager.I.commandPressed["down"] ||
							(ControlsManager.I.commandHeld["down"] > 0.3f))
						{
							storedText = (parseOrZero(storedText) - Math.Sign(1)).ToString();
							return true;
						}
					}

				if (ControlsManager.I.textInput != "")
				{
					float throwaway = 0.0f;

					// Input is appended only if every check passes: in numeric mode it parses as a
					// float or is "-" (or "." when periods are allowed); periods are refused when
					// not allowed; the buffer is under charLimit; and the measured width with the
					// input stays below widthLimit. A limit of 0 or less disables its check.
					if ((!numbersOnly || float.TryParse(ControlsManager.I.textInput, out throwaway) || ControlsManager.I.textInput == "-") ||
						(allowPeriods && ControlsManager.I.textInput == "."))
						if ((allowPeriods) || (!ControlsManager.I.textInput.Contains(".")))
							if ((charLimit <= 0) || (storedText.Length < charLimit))
								if ((widthLimit <= 0) || (Game1.fonts[font].MeasureString(storedText + ControlsManager.I.textInput).X < widthLimit))
									 storedText += ControlsManager.I.textInput;
				}

				if (ControlsManager.I.setTextInput != "")
				{
					// A set-text request replaces the whole buffer, then keeps characters from the
					// start only while the measured width stays below widthLimit. For example,
					// with a limit of 50 and characters 20 wide, two are kept. It then commits and
					// ends editing.
					storedText = sanitizeText(ControlsManager.I.setTextInput);

					if (charLimit > 0)
						if (storedText.Length > charLimit)
							storedText = storedText.Remove(charLimit);

					if (widthLimit > 0)
					{
						string result = "";
						for (int loopCounter = 0; loopCounter < storedText.Length; loopCounter++)
						{
							if (Game1.fonts[font].MeasureString(result + storedText[loopCounter]).X < widthLimit)
								result += storedText[loopCounter];
							else
								break;
						}
						storedText = result;
					}
					prevText = storedText;

					ControlsManager.I.setTextInput = "";
					ControlsManager.I.textInputMode = false;
					ControlsManager.I.UIPartMouseDown = null;

					InputManager.I.handleUIPartInput(action, name, -1, storedText);
				}

				if (ControlsManager.I.commandReleased["enter"])
				{
					ControlsManager.I.textInputMode = false;
					ControlsManager.I.UIPartMouseDown = null;

					storedText = sanitizeText(storedText);
					prevText = storedText;

					InputManager.I.handleUIPartInput(action, name, -1, storedText);
				}

				// Removes the last character on the press frame and on every frame the key has
				// been held past 0.65 seconds.
				if (ControlsManager.I.commandPressed["delete"] ||
					ControlsManager.I.commandPressed["backspace"] ||
					ControlsManager.I.commandHeld["delete"] > 0.65f ||
					ControlsManager.I.commandHeld["backspace"] > 0.65f)
				{
					if (storedText.Length > 0)
						storedText = storedText.Remove(storedText.Length - 1);
				}

				// Restores the last committed text but leaves text input mode on.
				if (ControlsManager.I.commandReleased["esc"] || ControlsManager.I.commandReleased["cancel"])
				{
					storedText = prevText;
				}

			}

			return false;
		}

		public override void handleInput_LoseFocus()
		{
			// In every case other than editing without requireEnterPressToModify, the buffer
			// reverts to prevText.
			if (ControlsManager.I.textInputMode && !requireEnterPressToModify)
			{
				storedText = sanitizeText(storedText);
				prevText = storedText;

				InputManager.I.handleUIPartInput(action, name, -1, storedText);
			}
			else
			{
				storedText = prevText;
			}

			// Text input mode stays on when another part holds the mouse claim.
			if (ControlsManager.I.UIPartMouseDown == null || ControlsManager.I.UIPartMouseDown == this)
				ControlsManager.I.textInputMode = false;
		}

		/// <summary>
		/// Text that is not a float counts as 0, so stepping up from "abc" gives "1".
		/// </summary>
		private static float parseOrZero(string textIn)
		{
			float value;
			return float.TryParse(textIn, out value) ? value : 0;
		}

		/// <summary>
		/// Rules apply in order: empty numeric text becomes "0", text equal to clearIfText becomes
		/// empty, filename-unsafe characters are stripped, the length is cut to charLimit, and
		/// numeric text is clamped or reset.
		/// </summary>
		private string sanitizeText(string textIn)
		{
			string result = textIn;

			if (textIn == "" && numbersOnly)
				result = "0";

			if (clearIfText == textIn)
				result = "";

			if (filenameSafeCharsOnly)
			{
				result = result.Replace(@"?", @"");
				result = result.Replace(@"/", @"");
				result = result.Replace(@"\", @"");
				result = result.Replace(@"%", @"");
				result = result.Replace(@"*", @"");
				result = result.Replace(@":", @"");
				result = result.Replace(@"|", @"");
				if (!allowPeriods)
					result = result.Replace(@".", @"");
				result = result.Replace(@"<", @"");
				result = result.Replace(@">", @"");
				result = result.Replace("\"", @"");
				result = result.Replace(@";", @"");
			}

			if (charLimit > 0)
			{
				if (result.Length > charLimit)
				{
					result = result.Remove(charLimit);
				}
			}


			// With minimum 1 and maximum 10, "25" becomes "10"; decimal text such as "2.5" is kept
			// unclamped, and anything else becomes "0".
			if (numbersOnly)
			{
				int result2 = 0;
				if (int.TryParse(result, out result2)) // If result is an integer, clamp it to be between the maximum and minimum numbers.
				{
					result2 = int.Parse(result);
					if (numbersOnly_minimum != -1)
						result2 = Math.Max(numbersOnly_minimum, result2);
					if (numbersOnly_maximum != -1)
						result2 = Math.Min(numbersOnly_maximum, result2);
					result = result2.ToString();
				}
				else
				{
					float result3 = 0;
					if (!float.TryParse(result, out result3)) // If the string doesn't parse to a valid int or float, display as zero. This prevents issues like ".:;_."
						result = "0";
				}
			}

			return result;
		}
	}
}
