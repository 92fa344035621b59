/*
 * Builds and lays out the two dialog windows and turns raw key and pad commands into game actions
 * each frame. When the NPC reaches the last statement of a node, refreshDialogOptions fills the
 * player's option buttons and flows them into rows. It also sets the portrait and the text reveal
 * effect for the current line through refreshNPCPortrait and refreshDialogRevealFX. The resize and
 * position methods keep both windows anchored to the screen edges, and they retarget any running
 * tween instead of moving the window directly. handleKeyboardInput_All routes the console, debug,
 * quickload, escape, map, fullscreen, confirm, examine, journal and highlight commands, while
 * handleKeyboardInput_whileCantInteract keeps only the debug shortcuts.
 * tryToDisplayStealthSenseHighlights paints hostile detection areas onto the camera's red tile
 * highlights.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using Steamworks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO.Compression;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
		#region PARTSLORD

		#region PARTSLORD - dialog
		#region PARTSLORD - dialog - refreshDialogOptions
		/// <summary>
		/// Lays out the player's reply buttons for the current node. It does nothing until the NPC
		/// is on the node's final statement. Buttons are reused from dialogOptionButtons, so each
		/// option that passes its requirement needs a button of its own in that list.
		/// </summary>
		private void refreshDialogOptions()
		{
			if (currentDialogNode == "") return;
			// statements.Count - 1 is the index of the last statement. For a node with 3
			// statements, options only appear once currentDialogLine is 2.
			if (currentDialogLine != Data.dialogNodes[currentDialogNode].statements.Count - 1) return;

			refreshNPCPortrait();
			dialogWindowNPC.uiPartsDict["dialog"].textColor = Globals.UI_textColor;
			((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).upColor_text = Globals.UI_textColor;
			// The click-to-continue prompt stays visible when the node has no usable options, so
			// the player can still leave a node that has nothing to choose.
			if (Data.dialogNodes[currentDialogNode].anyUsableDialogOptions())
				dialogWindowNPC.uiPartsDict["clickContinue"].visible = false;

			dialogWindowPC.bringUIPartToBack("noDialogOption");

			// x is the left margin shared by every row. The right wrap limit is taken from the NPC
			// window's width minus 4.
			float x = 66;
			float dialogWindowPC_maxX = dialogWindowNPC.size.X - 4;
			float buttonInterval = 5;
			float buttonHeight = Game1.fonts[dialogOptionButtons[0].font].MeasureString("*").Y;
			Vector2 buttonNextSpawnPos = new Vector2(x, 4);
			// The bottom row sits one button height plus the interval and 12 more above the PC
			// window's lower edge. For a 200 high window and 30 high text, that is 200 - 5 - 30 -
			// 12 = 153.
			Vector2 bottomButtonNextSpawnPos = new Vector2(x, dialogWindowPC.size.Y - buttonInterval - buttonHeight - 12);

			//buttoncursor update: set entry point and direction
			//entry point
			if (!dialogWindowPC.visible) pointButtonCursorAt(); //if the PC dialog window isn't already visible, start at the leftmost node
			//direction
			if ((Globals.tradeMode || dialogUseItemModeButtonCursor))
				dialogOptionButtons[0].buttonCursor_changeToItemModeOnThisDirection = new Vector2(0, -1);
			else
				dialogOptionButtons[0].buttonCursor_changeToItemModeOnThisDirection = new Vector2(0, 0);


			// Every button is first reset to the current font setting, cleared and hidden, so
			// buttons left over from a longer previous option list do not stay on screen.
			for (int i = 0; i < dialogOptionButtons.Count; i++)
			{
				if (Globals.DyslexicFontMode)
					dialogOptionButtons[i].font = "dyslexic";
				else dialogOptionButtons[i].font = "bigDPComic";
				dialogOptionButtons[i].assignText();
				dialogOptionButtons[i].visible = false;
			}
			int showingBtnCount = 0;
			// overallIndex counts every option in the node, including hidden ones, while
			// showingBtnCount counts only the buttons used. With options A (hidden), B and C, B
			// goes to button 0 with IDnum 1 and C goes to button 1 with IDnum 2.
			int overallIndex = 0;
			foreach (Dialog.DialogOption o in Data.dialogNodes[currentDialogNode].dialogOptions)
			{
				bool showOption = true;
				// A requirement formula evaluated between the player talker and the NPC hides the
				// option when it yields 0 or less. The index still advances, so later options keep
				// their true position.
				if (o.fReq != null)
					if (o.fReq.calculate(ZoneManager.I.getActor(playerTalker), ZoneManager.I.getActor(currentActorTalkingTo), 0, false, 0, null, null) <= 0)
					{
						showOption = false;
						overallIndex++;
						continue; //go to next dialog option
					}

				if (showOption)
				{
					//set text
					String text = "";
					if (o.includeSymbol) text = "*";
					text += o.text + " ";

					// The text is measured against the PC window width and receives the NPC being
					// talked to. Cursor links are cleared so that only the link added below for
					// the character edit window can exist.
					dialogOptionButtons[showingBtnCount].assignText(text, dialogWindowPC.size.X, currentActorTalkingTo);
					dialogOptionButtons[showingBtnCount].buttonCursor_changeToUIPartOnThisDirection.Clear();

					//set misc. values
					dialogOptionButtons[showingBtnCount].tooltip = o.tooltip;

					// A named color from the option overrides the default for both the normal and
					// the "up" text color, so hovering does not revert it.
					if (o.color != "")
					{
						dialogOptionButtons[showingBtnCount].textColor = Data.getColor(o.color);
						dialogOptionButtons[showingBtnCount].upColor_text = Data.getColor(o.color);
					}
					else
					{
						dialogOptionButtons[showingBtnCount].textColor = Globals.DIALOG_OPTIONS_COLOR;
						dialogOptionButtons[showingBtnCount].upColor_text = Globals.DIALOG_OPTIONS_COLOR;
					}
					// value carries the node to jump to when the button is used, and IDnum carries
					// the option's index in the full list.
					dialogOptionButtons[showingBtnCount].value = o.nextNodeID;
					dialogOptionButtons[showingBtnCount].IDnum = overallIndex; //used to identify which option was chosen from the true dialog node
					dialogOptionButtons[showingBtnCount].visible = true;
					// Width comes from the rendered text, and height from the height of a single
					// "*" in the same font, so every row is one text line tall.
					dialogOptionButtons[showingBtnCount].size.X = dialogOptionButtons[showingBtnCount].getWidth(true);
					dialogOptionButtons[showingBtnCount].size.Y = Game1.fonts[dialogOptionButtons[showingBtnCount].font].MeasureString("*").Y;

					//set position
					if (o.bottomOption) dialogOptionButtons[showingBtnCount].position = bottomButtonNextSpawnPos;
					else
						if (o.newLineOfOptions && showingBtnCount != 0)
					{
						buttonNextSpawnPos.X = x;
						buttonNextSpawnPos.Y += dialogOptionButtons[showingBtnCount].size.Y;
						dialogOptionButtons[showingBtnCount].position = buttonNextSpawnPos;
					}
					else
					{
						//modifies buttonNextSpawnPos
						if (buttonNextSpawnPos.X + dialogOptionButtons[showingBtnCount].size.X > dialogWindowPC_maxX)
						{
							buttonNextSpawnPos.X = x;
							buttonNextSpawnPos.Y += dialogOptionButtons[showingBtnCount].size.Y;
						}
						dialogOptionButtons[showingBtnCount].position = buttonNextSpawnPos;
					}

					//modifying position for the next button
					if (o.bottomOption) bottomButtonNextSpawnPos.X += dialogOptionButtons[showingBtnCount].size.X + buttonInterval;
					else
					{
						// Advances by the button's width plus the 5 pixel gap. If that already
						// passes the limit, the next row is started now, so the next button begins
						// at the margin.
						buttonNextSpawnPos.X += dialogOptionButtons[showingBtnCount].size.X + buttonInterval;
						if (buttonNextSpawnPos.X > dialogWindowPC_maxX)
						{
							//modifies buttonNextSpawnPos for next time
							buttonNextSpawnPos.X = x;
							buttonNextSpawnPos.Y += dialogOptionButtons[showingBtnCount].size.Y;
						}
					}
					overallIndex++;
					showingBtnCount++;
				}
			}
			// While the character edit window is open, moving the cursor up from the first option
			// jumps into it.
			if (charEditWindow.visible)
				dialogOptionButtons[0].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, -1)] = charEditWindow.uiPartsDict["charEdit"];

			// With no options shown, the PC window is hidden entirely rather than left empty.
			if (showingBtnCount == 0) dialogWindowPC.visible = false;
			else dialogWindowPC.visible = true;

			// Enters button cursor mode on the first option only when it is not already active, no
			// trade or item-use mode is running, and the journal is not showing its next button.
			if (!buttonCursorMode)
				if (!Globals.tradeMode && !dialogUseItemModeButtonCursor)
					if (dialogWindowPC.visible)
						if (dialogOptionButtons[0].visible)
						{
							bool skipPoint = false;
							if (journalWindow.visible && journalWindow.uiPartsDict["nextBtn"].visible) skipPoint = true;
							if (!skipPoint)
							{
								// The disable flag is set before entering cursor mode and pointing
								// at the first option.
								buttonCursor_disableUntilNextUseRelease = true;
								buttonCursorMode = true;
								pointButtonCursorAt(dialogWindowPC, dialogOptionButtons[0], true);
							}
						}
		}

		/// <summary>
		/// Drops the NPC window in from above the screen. The call is skipped if a tween already
		/// exists for it, so repeated calls do not restart the animation.
		/// </summary>
		private void dialogWindowTweens()
		{
			//Y, NPC dialog window
			float speed = 150;

			if (UIManager.I.doesTweenExist(dialogWindowNPC)) return;
			Vector2 origPos = dialogWindowNPC.position;
			// Starting 100 pixels beyond the window's own height above the top edge keeps it fully
			// off screen before it tweens back to its original position at speed 150.
			dialogWindowNPC.position = new Vector2(origPos.X, -dialogWindowNPC.size.Y - 100);
			UIManager.I.tween(dialogWindowNPC, speed, origPos, hasDelay: true);

			//Y, PC dialog window
			PCdialogWindowTween(dialogWindowPC.position);
		}

		/// <summary>
		/// Only reapplies the given position to the PC window; forceAnim has no effect here.
		/// </summary>
		private void PCdialogWindowTween(Vector2 dialogWindowPCposition, bool forceAnim = false)
		{
			dialogWindowPC.position = dialogWindowPCposition;
		}

		#endregion

		#region PARTSLORD - dialog - remaining methods
		/// <summary>
		/// Picks either a static icon or the live actor portrait for the current line, then always
		/// refreshes the reveal effect, even when the node is not found.
		/// </summary>
		public void refreshNPCPortrait()
		{
			if (Data.dialogNodes.ContainsKey(currentDialogNode))
			{
				// An icon sheet is laid out 10 frames per row with cells of DIALOG_ICON_SIZE. The
				// pR, pG and pB fields are blanked and the cell is reset to the top left before
				// the per-line frame is applied.
				if (Data.dialogNodes[currentDialogNode].portraitIcon != "")
				{
					dialogWindowNPC.uiPartsDict["portrait"].visible = false;
					dialogWindowNPC.uiPartsDict["portraitIcon"].texture = Data.dialogNodes[currentDialogNode].portraitIcon;
					dialogWindowNPC.uiPartsDict["portraitIcon"].pR = "";
					dialogWindowNPC.uiPartsDict["portraitIcon"].pG = "";
					dialogWindowNPC.uiPartsDict["portraitIcon"].pB = "";
					dialogWindowNPC.uiPartsDict["portraitIcon"].sourceRect.X = 0;
					dialogWindowNPC.uiPartsDict["portraitIcon"].sourceRect.Y = 0;
					// Frame f maps to column f % 10 and row f / 10. For example, frame 23 uses X =
					// 3 × size and Y = 2 × size. Lines beyond the frame list keep frame 0.
					if (Data.dialogNodes[currentDialogNode].portraitIconFrames.Count > currentDialogLine)
					{
						dialogWindowNPC.uiPartsDict["portraitIcon"].sourceRect.X = Globals.DIALOG_ICON_SIZE * (Data.dialogNodes[currentDialogNode].portraitIconFrames[currentDialogLine] % 10);
						dialogWindowNPC.uiPartsDict["portraitIcon"].sourceRect.Y = Globals.DIALOG_ICON_SIZE * (Data.dialogNodes[currentDialogNode].portraitIconFrames[currentDialogLine] / 10);
					}
				}
				else
				{
					((UIActorContent)dialogWindowNPC.uiPartsDict["portrait"]).value = currentActorTalkingTo;
					dialogWindowNPC.uiPartsDict["portrait"].visible = true;
					dialogWindowNPC.uiPartsDict["portraitIcon"].texture = "";
				}
			}
			refreshDialogRevealFX(); //PARTSLORD - dialog
		}
		/// <summary>
		/// Chooses the sound or voice played while text reveals. A per-line dialogFX entry wins.
		/// Otherwise a default is used only if the text carries no inline revealFX, rfx or vfx tag.
		/// Humanoid NPCs get a male or female voice, and everything else gets a UI click.
		/// </summary>
		private void refreshDialogRevealFX(bool delayFinished=false)
		{
			if (Data.dialogNodes.ContainsKey(currentDialogNode))
			{
				((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).playRevealFX = true;
				if (currentDialogLine != -1 && Data.dialogNodes[currentDialogNode].dialogFX.Count > currentDialogLine && Data.dialogNodes[currentDialogNode].dialogFX[currentDialogLine] != "")
				{
					((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).revealFX = Data.dialogNodes[currentDialogNode].dialogFX[currentDialogLine];
				}
				else
				{
					String text = (((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).text);
					if (!text.Contains("<revealFX=") && !text.Contains("<rfx=") && !text.Contains("<vfx="))
					{
						((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).revealFX = "sfx_ui_click";
						if (ZoneManager.I.getActor(currentActorTalkingTo) != null)
						{
							if (Data.actorTypes_array[ZoneManager.I.getActor(currentActorTalkingTo).actorTypeIDnum].humanoid)
							{
								if (ZoneManager.I.getActor(currentActorTalkingTo).male)
									((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).revealFX = "vfx1m";
								else ((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).revealFX = "vfx1f";
							}
						}
					}
				}
				if (!delayFinished)
					if (Data.dialogNodes[currentDialogNode].specialEffect.Contains("noSpeechFXLookOrAnim") && currentDialogLine <= 0)
					{
						((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).playRevealFX = false;
					}
			}
		}
		/// <summary>
		/// Returns false for boat actor types, for the "rasmen" type, and for actors whose current
		/// animation has FX; every other actor returns true.
		/// </summary>
		private bool shouldActorLookAtTalker(Actor a)
		{
			if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat) return false;
			else if (a.actorTypeID == "rasmen") return false;
			else if (Data.animations[a.animator.animationName].hasFX()) return false;

			return true;
		}

		/// <summary>
		/// Fits the NPC window to its text with 46 pixels of padding and a floor of 200. Text 120
		/// high gives 166, which is raised to 200.
		/// </summary>
		public void resizeNPCDialogWindowAuto()
		{
			float sizeY = ((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).getHeight() + 46;
			sizeY = Math.Max(sizeY, 200);
			resizeNPCDialogWindow(sizeY); //PARTSLORD - dialog
		}
		/// <summary>
		/// A size of 0 means the default 200. Positions are recomputed only when the height
		/// actually changes, and NPCOnly leaves the PC window where it is.
		/// </summary>
		public void resizeNPCDialogWindow(float sizeY = 0, bool NPCOnly = false)
		{
			if (sizeY == 0) sizeY = 200;

			if (dialogWindowNPC.size.Y != sizeY)
			{
				refreshDialogWindowPositions(NPCdialog: true, PCdialog: !NPCOnly); //PARTSLORD - dialog
			}

			float dialog_height = ((UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).getHeight();
			// Short text trims the window: under 100 high removes 68, and from 100 up to under 200
			// removes 34. For a request of 200 with 80 high text, the result is 132.
			if (dialog_height < 100) sizeY -= 34;
			if (dialog_height < 200) sizeY -= 34;
			// During an open tween, the height is zeroed and the tween's target height is set, so
			// the window grows into its size instead of jumping.
			if (UIManager.I.doesTweenExist(dialogWindowNPC))
			{
				UITween t = UIManager.I.getTween(dialogWindowNPC);
				dialogWindowNPC.size.Y = 0;
				t.sizeDest.Y = sizeY;
			}
			else dialogWindowNPC.size.Y = sizeY;

			// The continue prompt follows the new bottom edge, 26 pixels above it.
			dialogWindowNPC.uiPartsDict["clickContinue"].position.Y = sizeY - 26;
		}
		/// <summary>
		/// Sets the PC window height, 200 by default. Without a tween, it anchors the window to the
		/// screen bottom and lifts it by a quarter of the height beyond 600. On a 1080 high screen
		/// with height 200 that gives 880 - 120 = 760.
		/// </summary>
		public void resizePCDialogWindow(float sizeY = 0)
		{
			if (sizeY == 0) sizeY = 200;
			refreshDialogWindowPositions(NPCdialog: true, PCdialog: true); //PARTSLORD - dialog

			if (UIManager.I.doesTweenExist(dialogWindowPC))
			{
				UITween t = UIManager.I.getTween(dialogWindowPC);
				dialogWindowPC.size.Y = 0;
				t.sizeDest.Y = sizeY;
			}
			else
			{
				dialogWindowPC.position.Y = Game1.screenRectangle.Height - sizeY;
				dialogWindowPC.position.Y -= (Game1.screenRectangle.Height - 600) / 4;
				dialogWindowPC.size.Y = sizeY;
			}
			// The gp indicator is kept 50 pixels above the window's bottom edge. It uses the size
			// just set, or 0 while a tween is growing the window.
			gpIndicatorPCDialogOrigPos.Y = dialogWindowPC.size.Y - 50;
			dialogWindowPC.uiPartsDict["gp"].position = gpIndicatorPCDialogOrigPos;
		}
		public void forceShowCharstats()
		{
			charStatsWindow.visible = true;
		}
		public void forceShowQuickslots()
		{
			quickslotWindow.visible = true;
			combatCommandsWindow.visible = true;
		}

		/// <summary>
		/// Pins the NPC window to the top and the PC window to the bottom. On screens taller than
		/// 600 it pulls both toward the middle by a quarter of the extra height. For a 1080 high
		/// screen (center 540), that offset is (1080 - 600) / 4 = 120.
		/// </summary>
		private void refreshDialogWindowPositions(bool NPCdialog = true, bool PCdialog = true)
		{
			if (NPCdialog)
			{
				dialogWindowNPC.position.Y = 0;
				dialogWindowNPC.alignWindow();
			}
			if (PCdialog)
			{
				dialogWindowPC.alignWindow();
				// When the PC window is tweening, only the tween's destination is shifted. The
				// early return then also skips the NPC offset further down.
				if (UIManager.I.doesTweenExist(dialogWindowPC))
				{
					UITween t = UIManager.I.getTween(dialogWindowPC);
					t.posDest.Y -= (Game1.screenRectangle.Height - 600) / 4;
					if (Game1.screenCenter.Y > 300) t.posDest.Y -= (Game1.screenCenter.Y * 2 - 600) / 4; //go up one more quarter
					return;
				}
				else dialogWindowPC.position.Y = Game1.screenRectangle.Height - dialogWindowPC.size.Y + 14;
			}

			if (Game1.screenCenter.Y > 300)
			{
				if (NPCdialog) dialogWindowNPC.position.Y = (Game1.screenCenter.Y * 2 - 600) / 4; //go up one more quarter
				if (PCdialog) dialogWindowPC.position.Y -= (Game1.screenCenter.Y * 2 - 600) / 4; //go up one more quarter
			}
		}
		#endregion
		#endregion








		#region PARTSLORD - input management

		

		/// <summary>
		/// Per-frame dispatcher for keyboard and pad commands while the player can interact. Order
		/// matters: escape handling runs before the menu escape check, and everything below the
		/// text input check is ignored while typing.
		/// </summary>
		void handleKeyboardInput_All()
		{
			if ((ControlsManager.I.textInputMode == false || currentMode == gameMode.console))
			{
				// The console key only works in debug mode or with Shift held. It opens or closes
				// the console from any mode except menu, travel, dialog and chargen, and closing
				// returns to previousMode.
				if (Globals.debugMode || ControlsManager.I.commandHeld["Shift"] > 0)
				{
					if (ControlsManager.I.commandReleased["console"])
					{
						consoleString = "";
						consoleStringIndex = consoleString.Length;

						if (currentMode != gameMode.menu && currentMode != gameMode.travel && currentMode != gameMode.dialog && currentMode != gameMode.chargen) //PARTSLORD - INPUT
						{
							if (currentMode != gameMode.console)
							{
								changeMode(gameMode.console);
							}
							else
							{
								changeMode(previousMode);
							}
						}
					}
				}
			}

			#region buttoncursor
			if (Globals.enableButtonCursor) handleInput_buttonCursor();
			#endregion

			#region debug time stuff
			if (Globals.debugMode)
			{
				if (ControlsManager.I.commandHeld["Ctrl"] > 0)
				{
					if (ControlsManager.I.commandPressed["F7"])
					{
						// Ctrl+F7 doubles the speed up to 4 and then adds 2 per press, so speed
						// goes 1, 2, 4, 6, 8. Ctrl+F6 resets it to 1, and Ctrl+F5 halves it.
						if (Game1.timeSpeed >= 4) Game1.timeSpeed += 2f;
						else Game1.timeSpeed *= 2f;
						Game1.debug_drawString("timeSpeed", Game1.timeSpeed);
						Game1.debug_drawString("F6", "1x Speed");
					}
					if (ControlsManager.I.commandPressed["F6"])
					{
						Game1.timeSpeed = 1;
						Game1.debug_clearDrawString("timeSpeed");
						Game1.debug_clearDrawString("F6");
					}
					if (ControlsManager.I.commandPressed["F5"])
					{
						Game1.timeSpeed /= 2f;
						Game1.debug_drawString("timeSpeed", Game1.timeSpeed);
						Game1.debug_drawString("F6", "1x Speed");
					}
				}
				// Shift with F5, F6 or F7 flips the AI rating overlays. F5 flips plan ratings and
				// the thresholds-met flag together.
				if (ControlsManager.I.commandHeld["Shift"] > 0)
				{
					if (ControlsManager.I.commandPressed["F5"])
					{
						Globals.DEBUG_SHOW_PLAN_AIRATINGS = !Globals.DEBUG_SHOW_PLAN_AIRATINGS;
						Globals.DEBUG_SHOW_AI_THRESHOLDS_MET = !Globals.DEBUG_SHOW_AI_THRESHOLDS_MET;
						Game1.debug_drawString("AI plan ratings & threshold", Globals.DEBUG_SHOW_PLAN_AIRATINGS);
					}
					if (ControlsManager.I.commandPressed["F6"])
					{
						Globals.DEBUG_SHOW_POSITION_AIRATINGS = !Globals.DEBUG_SHOW_POSITION_AIRATINGS;
						Game1.debug_drawString("AI position ratings", Globals.DEBUG_SHOW_POSITION_AIRATINGS);
					}
					if (ControlsManager.I.commandPressed["F7"])
					{
						Globals.DEBUG_SHOW_ACTION_AIRATINGS = !Globals.DEBUG_SHOW_ACTION_AIRATINGS;
						Game1.debug_drawString("AI action ratings", Globals.DEBUG_SHOW_ACTION_AIRATINGS);
					}
				}
			}
			#endregion

			#region invViewButtonUsedToMoveItem
			if (ControlsManager.I.commandPressed["inventoryView"]) invViewButtonUsedToMoveItem = false;
			#endregion

			#region quickload
			// Quickload needs no held items or actor, no options window, a game outside chargen,
			// and an existing "Quicksave 1". A release while debugMessageTimer is above zero loads
			// it; otherwise a prompt asks for a second press.
			if (ControlsManager.I.commandReleased["quickload"])
			{
				if (currentMode != gameMode.chargen && heldItems.numOfItem() <= 0 && heldActor == null && !optionsWindow.visible)
				{
					if (DataManager.checkIfSaveExists("Quicksave 1"))
					{
						if (Game1.debugMessageTimer > 0) //if enough time has passed to indicate that the first quickload button press is no longer active
						{
							Game1.debug_clearDrawString("clearAll");
							Game1.beginLoadingNewSave("Quicksave 1");
						}
						else
						{
							Game1.debug_clearDrawString("clearAll");
							Game1.debug_drawString("Quick Load?", "Press " + ControlsManager.I.getKeyStringOfCommand("quickload") + " again to confirm.");
						}
					}
				}
			}
			#endregion

			// Runs before the escMenu check so that escPressAlreadyHandled is up to date.
			handleEscPress(); //PARTSLORD - INPUT

			//all-purpose esc button
			// Skipped when the same release was already handled above (escape and menu share a key).
			if (ControlsManager.I.commandReleased["escMenu"] && !escPressAlreadyHandled)
			{
				if (currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat || currentMode == InputManager.gameMode.menu)
				{
					// In combat, when escMenu and endTurn share a key, the key is left to end the
					// turn. That exception is dropped while the options window is open with
					// changed options.
					bool coexistenceException = (currentMode == InputManager.gameMode.combat && ControlsManager.I.doCommandsShareKey("escMenu", "endTurn"));
					if (anyOptionChanged && optionsWindow.visible) coexistenceException = false;
					if (!coexistenceException)
					{
						if (currentMode != InputManager.gameMode.menu) handleUIPartInput("openEscMenu_lm");
						else changeMode(previousMode);
					}
				}
			}

			//if any kind of text input is active, don't trigger doing anything else bound to WASD
			if (ControlsManager.I.textInputMode) return;

			//map buttons
			bool mapCanBeOpened = (currentMode == gameMode.travel || currentMode == gameMode.build || currentMode == gameMode.combat);
			// The map opens only in travel, build and combat. With a pad, holding the map command
			// beyond 0.5 also points the cursor at the zoom-in button.
			if (mapCanBeOpened)
			{
				if (ControlsManager.I.commandPressed["map"])
				{
					handleUIPartInput("toggleMap_lm");
				}
				if (ControlsManager.I.commandHeld["map"] > 0.5f)
				{
					if (ControlsManager.I.padInsteadOfKeyboard) pointButtonCursorAt(minimapWindow, "mapZoomIn");
				}
			}

			//fullscreen toggle
			if (ControlsManager.I.commandHeld["Alt"] > 0)
			{
				// Alt+Enter flips fullscreen. Going fullscreen targets the monitor's resolution,
				// and an open options window has its checkbox flipped to match.
				if (ControlsManager.I.commandReleased["enter"])
				{
					Game1.shouldBeFullscreen = !Game1.shouldBeFullscreen;
					if (Game1.shouldBeFullscreen)
					{
						Game1.changeToDisplayWidth = Game1.monitorRectangle.Width;
						Game1.changeToDisplayHeight = Game1.monitorRectangle.Height;
					}
					if (optionsWindow.visible) ((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check = !((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check;
				}
			}

			#region PARTSLORD - cutsceneMode
			handleKeyboardInput_cutsceneMode();
			#endregion

			#region confirm stuff
			// Confirm shortcuts are ignored while a UI part is held under the mouse.
			if (confirmWindow.visible && ControlsManager.I.UIPartMouseDown == null)
			{
				// In any-key mode, any keyboard input or either extra mouse button confirms, as
				// long as escape is not being held. Any pad input confirms regardless of escape.
				if (confirmWindow_anykeyShortcutEnabled)
				{
					if (
						(ControlsManager.I.commandHeld["esc"] <= 0
						|| ControlsManager.I.commandReleased["esc"])
						&&
						(ControlsManager.I.anyKeyboardInteractionThisUpdate
						|| ControlsManager.I.commandPressed["x1m"] || ControlsManager.I.commandPressed["x2m"])
						|| ControlsManager.I.anyPadInteractionThisUpdate
						)
					{

						handleUIPartInput("confirmYes_lm");
					}
				}
				else
				{
					if (confirmWindow_keyShortcutEnabled && ControlsManager.I.commandPressed["enter"]) handleUIPartInput("confirmYes_lm");
					else if (ControlsManager.I.commandPressed["Y"] && confirmWindow_keyShortcutEnabled) handleUIPartInput("confirmYes_lm");
					else if (ControlsManager.I.commandPressed["N"] && confirmWindow_keyShortcutEnabled) handleUIPartInput("confirmNo_lm");
					else if (selectingMoveTile || selectingActionTile)
					{
						// During move or action tile selection, the window closes only once
						// canCloseConfirmWindow allows it. It then replays the stored action with
						// its stored name, ID and value.
						if (confirmWindow_keyShortcutEnabled)
						{
							//can only close like this once you have split off selection tiles/selectingActionTile/move tile from confirm window
							//without it, the confirm window for selecting tiles would usually close on the same frame it's opened
							//which is caused by the commandreleased not being updated in time by the game.
							if (canCloseConfirmWindow)
							{
								//PARTSLORD - INPUT
								confirmWindow.visible = false;
								handleUIPartInput(actionToUseOnConfirmationWindowClosed, nameToUseOnConfirmation, IDToUseOnConfirmation, valueToUseOnConfirmation);
							}
						}
					}
				}
			}
			#endregion

			#region examine stuff
			// Examine toggles only in travel or combat while the character stats are not hidden.
			// The stored movement input is cleared first.
			if (ControlsManager.I.commandReleased["examine"] && !hideCharstats && (currentMode == gameMode.travel || currentMode == gameMode.combat))
			{
				lastPlayerMovementInput = Vector2.Zero;
				handleUIPartInput("examineMode_toggle");
			}
			#endregion

			#region journal stuff
			// Journal toggling works in travel, build and combat. Opening it this way never
			// returns to examine mode afterwards.
			if (ControlsManager.I.commandReleased["journal"] && !hideCharstats && (currentMode == gameMode.travel || currentMode == gameMode.build || currentMode == gameMode.combat))
			{
				lastPlayerMovementInput = Vector2.Zero;
				returnToExamineModeAfterClosingJournal = false;
				if (!journalWindow.visible) refreshJournal(makeVisible: true);
				else handleUIPartInput("closeWindow_journal_lm");
			}
			#endregion

			#region other
			// On keyboard, holding highlightAll always shows the tab windows and stealth
			// highlights. On pad, they show only when cancel reads below zero, or when no cursor,
			// item mode, tile selection or undoable movement is active.
			if (ControlsManager.I.commandHeld["highlightAll"] > 0)
			{

				bool showTabWindows = !ControlsManager.I.padInsteadOfKeyboard;
				if (!showTabWindows)
					if (ControlsManager.I.commandHeld["highlightAll"] > 0)
						if (ControlsManager.I.commandHeld["cancel"] < 0 || (
							!buttonCursorMode && !buttonCursor_itemMode
							&& !selectingActionTile && !selectingMoveTile
							&& !canUndoMovement()

						))
							showTabWindows = true;
				if (showTabWindows)
				{
					showSmallTabWindows();
					tryToDisplayStealthSenseHighlights(); //PARTSLORD - stealth
				}
			}
			else
			{
				// On release, a specific actor's tab view only clears its flag that frame.
				// Otherwise the windows hide, unless the cursor is in item mode.
				if (viewingTabWindowOfSpecificActor) viewingTabWindowOfSpecificActor = false;
				else if (!buttonCursor_itemMode) hideSmallTabWindows();
			}
			#endregion
		}

		/// <summary>
		/// While interaction is blocked, only the debug shortcuts respond, and quickload is limited
		/// to debug mode here.
		/// </summary>
		void handleKeyboardInput_whileCantInteract()
		{
			#region debug time stuff
			if (Globals.debugMode)
			{
				#region quickload
				if (ControlsManager.I.commandReleased["quickload"])
				{
					if (currentMode != gameMode.chargen && heldItems.numOfItem() <= 0 && heldActor == null && !optionsWindow.visible)
					{
						if (DataManager.checkIfSaveExists("Quicksave 1"))
						{
							if (Game1.debugMessageTimer > 0) //if enough time has passed to indicate that the first quickload button press is no longer active
							{
								Game1.debug_clearDrawString("clearAll");
								Game1.beginLoadingNewSave("Quicksave 1");
							}
							else
							{
								Game1.debug_clearDrawString("clearAll");
								Game1.debug_drawString("Quick Load?", "Press " + ControlsManager.I.getKeyStringOfCommand("quickload") + " again to confirm.");
							}
						}
					}
				}
				#endregion

				if (ControlsManager.I.commandHeld["Ctrl"] > 0)
				{
					if (ControlsManager.I.commandPressed["F7"])
					{
						if (Game1.timeSpeed >= 4) Game1.timeSpeed += 2f;
						else Game1.timeSpeed *= 2f;
						Game1.debug_drawString("timeSpeed", Game1.timeSpeed);
						Game1.debug_drawString("F6", "1x Speed");
					}
					if (ControlsManager.I.commandPressed["F6"])
					{
						Game1.timeSpeed = 1;
						Game1.debug_clearDrawString("timeSpeed");
						Game1.debug_clearDrawString("F6");
					}
					if (ControlsManager.I.commandPressed["F5"])
					{
						Game1.timeSpeed /= 2f;
						Game1.debug_drawString("timeSpeed", Game1.timeSpeed);
						Game1.debug_drawString("F6", "1x Speed");
					}
				}
				if (ControlsManager.I.commandHeld["Shift"] > 0)
				{
					if (ControlsManager.I.commandPressed["F5"])
					{
						Globals.DEBUG_SHOW_PLAN_AIRATINGS = !Globals.DEBUG_SHOW_PLAN_AIRATINGS;
						Globals.DEBUG_SHOW_AI_THRESHOLDS_MET = !Globals.DEBUG_SHOW_AI_THRESHOLDS_MET;
						Game1.debug_drawString("AI plan ratings & threshold", Globals.DEBUG_SHOW_PLAN_AIRATINGS);
					}
					if (ControlsManager.I.commandPressed["F6"])
					{
						Globals.DEBUG_SHOW_POSITION_AIRATINGS = !Globals.DEBUG_SHOW_POSITION_AIRATINGS;
						Game1.debug_drawString("AI position ratings", Globals.DEBUG_SHOW_POSITION_AIRATINGS);
					}
					if (ControlsManager.I.commandPressed["F7"])
					{
						Globals.DEBUG_SHOW_ACTION_AIRATINGS = !Globals.DEBUG_SHOW_ACTION_AIRATINGS;
						Game1.debug_drawString("AI action ratings", Globals.DEBUG_SHOW_ACTION_AIRATINGS);
					}
				}
			}
			#endregion
		}

		#region PARTSLORD - stealth
		/// <summary>
		/// Marks the tiles watched by nearby hostiles in light red. It runs in travel with party
		/// stealthsense above zero, or in build regardless of it. With a keyboard it only adds when
		/// no red highlights exist yet, while a pad clears and rebuilds them every call.
		/// </summary>
		void tryToDisplayStealthSenseHighlights()
		{
			float stealthsense = Game1.currentGameState.partyTotalActorValue("u_stealthsense");
			if (Game1.camera.tileHighlightsLightRed.Count <= 0 || ControlsManager.I.padInsteadOfKeyboard)
				if (currentMode == gameMode.travel || currentMode == gameMode.build)
					if (stealthsense > 0 || currentMode == gameMode.build)
					{
						if (ControlsManager.I.padInsteadOfKeyboard) Game1.camera.tileHighlightsLightRed.Clear();
						// Range grows by 2 tiles per point of stealthsense. A total of 1 covers
						// actors within 6 tiles of the camera position.
						float range = 4 + stealthsense * 2;
						List<TileCoord> tileHighlightsLightRed_thisFrame = new List<TileCoord>();
						foreach (Actor a in ZoneManager.I.z.actors.Values)
							if (!a.controllable && !a.incapacitated && (a.isAbleToAct() || a.isAbleToMove()) && a.getActorValue(Data.avIndex_invisible) <= 0 && a.hostile
								&& a.positionTC.distanceInTiles(new TileCoord(Game1.camera.position)) <= range)
							{
								// Each qualifying actor must be hostile, non-controllable, not
								// incapacitated, able to act or move, and not invisible. Its
								// detect area is placed at its tile and turned to its facing, and
								// actors with an unknown AoE key add nothing.
								if (Data.AoE.ContainsKey(a.detectAoE))
									tileHighlightsLightRed_thisFrame.AddRange(ZoneManager.I.getTilesInAoE(Data.AoE[a.detectAoE], a.positionTC, a.facingRot));
							}
						Game1.camera.tileHighlightsLightRed.AddRange(tileHighlightsLightRed_thisFrame);
						// Overlapping areas from several actors are merged by removing duplicate
						// tiles after appending.
						Game1.camera.tileHighlightsLightRed = Data.removeDuplicateTileCoords(Game1.camera.tileHighlightsLightRed);
					}
		}
		#endregion
		#endregion

		#endregion
	}
}
