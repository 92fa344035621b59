/*
 * Builds and runs the character-creation screen: a full-screen black background window holding a
 * heading, a skip-intro checkbox and done/back buttons, plus four character edit windows.
 * setup_chargen builds these once and registers the background window with the UI manager. Each
 * later visit starts with enter_chargen, which refreshes the screen and binds the editors to the
 * party, then enter_chargen_phase2 switches to choosing allies. The methods share the
 * charGenBGWindow and charEdit1 to charEdit4 fields, and setup must run first because the other
 * two look parts up by key in uiPartsDict.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Steamworks;
using Microsoft.Xna.Framework.Input.Touch;

namespace Tactics
{
	/// <summary>
	/// Handles any input specifically designed to be valid on a turn in the gamestate StateMachine.CurrentState.Tactics == CombatStates.PlayerTurn.
	/// </summary>
	public sealed partial class InputManager
	{
		void setup_chargen()
		{
			Vector2 WindowSize = new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height);
			// The background covers the whole screen rectangle and is set to follow later
			// screen-size changes.
			charGenBGWindow = new UI.Window(new Vector2((0), (0)), WindowSize, Color.Black, Color.Black, 12, false, false);
			charGenBGWindow.scaleToScreenSize = true;
			charGenBGWindow.visible = false;
			charGenBGWindow.alignWindow();
			charGenBGWindow.bringToFrontOnClick = false;

			charGenBGWindow.addUIPart(new UI.UIPart(new Vector2(0, 40), "Create your characters:", "bigDPComic", Color.White, null, "createText"));

			//Adds a checkbox for skipping the intro.
			charGenBGWindow.addUIPart(new UI.UICheckbox("skipIntro", new Vector2(0, 0), false, "SKIP INTRO", "thickIcons", null, null, "checkboxToggled"));
			charGenBGWindow.uiPartsDict["skipIntro"].visible = false;
			// The checkbox shows only when extra options are unlocked or debug mode is on;
			// enter_chargen checks this again on every visit.
			charGenBGWindow.uiPartsDict["skipIntro"].visible = Globals.extraOptionsUnlocked || Globals.debugMode;
			charGenBGWindow.uiPartsDict["skipIntro"].textPosition.Y -= 1;

			UI.Button uiPart;

			charGenBGWindow.uiPartsDict["createText"].text = "Who are you?";
			// Centers the heading: half the window width minus half the part width. For a
			// 1280-wide window and a 300-wide part, X = 640 - 150 = 490.
			charGenBGWindow.uiPartsDict["createText"].position.X = charGenBGWindow.size.X / 2f - charGenBGWindow.uiPartsDict["createText"].size.X / 2f;

			// On a 1280x720 screen, the done button sits at (852, 620), which is 640 + 212 across
			// and 720 - 100 down. The back button below sits at (430, 620), which is 640 - 90 -
			// 120 across.
			charGenBGWindow.addUIPart(uiPart = new UI.Button("ui_chargen_done", null, new Vector2(WindowSize.X / 2 + (92f + 120), (WindowSize.Y - 100)), new Vector2(92, 32), "chargenDone", "chargenDone", -1, Color.White, false, "", "", ""));
			uiPart.hoverTexture = "ui_chargen_done_hover";
			uiPart.downColor = Color.Gold;
			uiPart.disabledColor = Color.Gray;
			uiPart.actionFX = "sfx_quietThunk_low";

			charGenBGWindow.addUIPart(uiPart = new UI.Button("ui_chargen_back", null, new Vector2(WindowSize.X / 2 - 90 - 120, (WindowSize.Y - 100)), new Vector2(90, 32), "chargenBack", "chargenBack", -1, Color.White, false, "", "", ""));
			uiPart.hoverTexture = "ui_chargen_back_hover";
			uiPart.downColor = Color.Gold;
			uiPart.disabledColor = Color.Gray;
			uiPart.actionFX = "sfx_quietThunk_low";

			// The window is registered before the edit windows are built.
			UI.UIManager.I.addWindow(charGenBGWindow);

			//Character edit windows.
			setup_charEditWindow(ref charEdit1, "charEdit1");
			setup_charEditWindow(ref charEdit2, "charEdit2");
			setup_charEditWindow(ref charEdit3, "charEdit3");
			setup_charEditWindow(ref charEdit4, "charEdit4");
		}

		void enter_chargen()
		{
			Vector2 WindowSize = new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height);
			charGenBGWindow.uiPartsDict["skipIntro"].visible = Globals.extraOptionsUnlocked || Globals.debugMode;

			charGenBGWindow.uiPartsDict["createText"].text = "Who are you?";
			// Done and back are placed for the screen of this visit, as setup_chargen places them:
			// the screen may have been resized since setup, which left them under the editors.
			charGenBGWindow.uiPartsDict["chargenDone"].position = new Vector2(WindowSize.X / 2 + (92f + 120), (WindowSize.Y - 100));
			charGenBGWindow.uiPartsDict["chargenBack"].position = new Vector2(WindowSize.X / 2 - 90 - 120, (WindowSize.Y - 100));

			// partyActors[0] is read without a check, so the party needs at least one actor.
			// Editors for party slots that do not exist are not rebound.
			reassignCharEdit(charEdit1, Game1.currentGameState.partyActors[0].ID, true, true, true);
			if (Game1.currentGameState.partyActors.Count > 1)
				reassignCharEdit(charEdit2, Game1.currentGameState.partyActors[1].ID, true, true, true);
			if (Game1.currentGameState.partyActors.Count > 2)
				reassignCharEdit(charEdit3, Game1.currentGameState.partyActors[2].ID, true, true, true);
			if (Game1.currentGameState.partyActors.Count > 3)
				reassignCharEdit(charEdit4, Game1.currentGameState.partyActors[3].ID, true, true, true);

			// Each editor is locked in place and its close button is hidden, so the player cannot
			// drag or close it during creation.
			charEdit1.draggableX = false;
			charEdit1.draggableY = false;
			charEdit1.uiPartsDict["closeWindow"].visible = false;
			charEdit2.draggableX = false;
			charEdit2.draggableY = false;
			charEdit2.uiPartsDict["closeWindow"].visible = false;
			charEdit3.draggableX = false;
			charEdit3.draggableY = false;
			charEdit3.uiPartsDict["closeWindow"].visible = false;
			charEdit4.draggableX = false;
			charEdit4.draggableY = false;
			charEdit4.uiPartsDict["closeWindow"].visible = false;

			charEdit1.position = WindowSize / 2 - charEdit1.size / 2 + new Vector2(-80, -80);
			// Centers the first editor: half the screen size minus half its own size.
			charEdit1.position = WindowSize / 2 - charEdit1.size / 2;
			// All four editors start hidden; phase 2 shows editors 2 to 4.
			charEdit1.visible = false;
			charEdit2.visible = false;
			charEdit3.visible = false;
			charEdit4.visible = false;

			(charGenBGWindow.uiPartsDict["chargenDone"] as UI.Button).action = "chargenDone";
		}

		void enter_chargen_phase2()
		{
			charGenBGWindow.uiPartsDict["createText"].text = "Who are your allies?";

			// On a gamepad, the cursor jumps to the middle editor's head_prev button so the player
			// can navigate at once.
			if (ControlsManager.I.padInsteadOfKeyboard)
				pointButtonCursorAt(charEdit3, "head_prev", false);

			Camera.addFXtoQueue("blackenScreen_applyTintToUI", Vector2.Zero, "White");
			charEdit1.visible = false;
			charEdit2.visible = true;
			charEdit3.visible = true;
			charEdit4.visible = true;

			Vector2 WindowSize = new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height);
			// The three editors sit 280 px apart around the center. With a 1280-wide screen and
			// 260-wide editors, the X positions are 230, 510 and 790.
			charEdit2.position = WindowSize / 2 - charEdit2.size / 2 + new Vector2(-280, 0);
			charEdit3.position = WindowSize / 2 - charEdit3.size / 2 + new Vector2(0, 0);
			charEdit4.position = WindowSize / 2 - charEdit4.size / 2 + new Vector2(280, 0);

			// The new heading text is measured with its own font, so the centering matches the
			// text that was just set.
			float textWidth = Game1.fonts[charGenBGWindow.uiPartsDict["createText"].font].MeasureString(charGenBGWindow.uiPartsDict["createText"].text).X;
			charGenBGWindow.uiPartsDict["createText"].position.X = WindowSize.X / 2f - textWidth / 2f;

			(charGenBGWindow.uiPartsDict["chargenDone"] as UI.Button).action = "chargenDone2";
		}
	}
}
