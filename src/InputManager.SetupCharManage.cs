/*
 * Builds the character-management window, a narrow vertical strip of icon buttons with gold hover
 * and orange pressed tints, registers it with the UI manager and keeps it in the charManageWindow
 * field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
		private void setup_charManageWindow()
		{
			// Width 36 fits a 32-pixel button with a 2-pixel margin on each side; height 138 fits
			// four rows starting at y 2, 36, 70 and 104 (32 plus a 2-pixel gap each), so the last
			// row ends at 136.
			charManageWindow = new Window(Vector2.Zero, new Vector2(36, 138), Globals.UI_windowColor, Color.White, 2);
			UIManager.I.addWindow(charManageWindow);
			charManageWindow.borderSetTexture = "ui_NESBorder";
			Button button =  new Button("nes_addIcon", null, new Vector2(2, 2), new Vector2(32, 32), "charAdd", "charAdd");
			button.hoverColor = Color.Gold;
			button.downColor = Color.Orange;
			button.tooltip = "Add";
			charManageWindow.addUIPart((UIPart)button);
			// Sits in the same (2,2) slot as the Add button.
			Button button2 = new Button("nes_removeIcon", null, new Vector2(2, 2), new Vector2(32, 32), "charRemove", "charRemove");
			button2.hoverColor = Color.Gold;
			button2.downColor = Color.Orange;
			button2.tooltip = "Remove";
			charManageWindow.addUIPart((UIPart)button2);
			Button button3 = new Button("nes_classIcon", null, new Vector2(2, 36), new Vector2(32, 32), "toggleClassWindow", "toggleClassWindow");
			button3.hoverColor = Color.Gold;
			button3.downColor = Color.Orange;
			button3.tooltip = "Character Info";
			charManageWindow.addUIPart((UIPart)button3);
			Button button4 = new Button("nes_appearanceIcon", null, new Vector2(2, 70), new Vector2(32, 32), "charEdit_target", "charEdit_target");
			button4.hoverColor = Color.Gold;
			button4.downColor = Color.Orange;
			button4.tooltip = "Edit Appearance";
			charManageWindow.addUIPart((UIPart)button4);
			// The bottom row, leaving a 2-pixel margin below it.
			Button button5 = new Button("nes_trashIcon", null, new Vector2(2, 104), new Vector2(32, 32), "charDismiss", "charDismiss");
			button5.hoverColor = Color.Gold;
			button5.downColor = Color.Orange;
			button5.tooltip = "Dismiss";
			charManageWindow.addUIPart((UIPart)button5);
		}
    }
}
