/*
 * Builds the player's bottom-of-screen HUD: a quickslot window holding the inventory strip, a
 * quickslot grid, an ability bar and key-label overlays, plus a small combat-command window with
 * move, undo and end-turn buttons. setup_quickslotWindow registers the window with UIManager and
 * then adds parts in order. It fills the inventory cells through setup_UIActorContent_inventory
 * and ends by calling assignFavoredHand and reassignQuickslotAbilities for the current player
 * actor. setup_combatCommandsWindow reads quickslotWindow's position and size, so quickslotWindow
 * must already exist. Other code reaches parts through the string keys given here in uiPartsDict,
 * so renaming a key means changing every lookup.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tactics {
    public sealed partial class InputManager {
		#region Quickslots
		/// <summary>
		/// The window itself is only 384x32, but many parts use negative Y offsets so they draw
		/// above it; the extra hitbox and the tall background below make that area part of the
		/// window.
		/// </summary>
		void setup_quickslotWindow() {
			quickslotWindow = new UI.Window(new Vector2(0, 0), new Vector2(384, 32), Color.Black, Color.White, 0);
			quickslotWindow.name = "quickslotWindow";
			quickslotWindow.borderSetTexture = "ui_playerBorder";
			quickslotWindow.canButtonCursorOntoFromOtherWindows = false;
			quickslotWindow.alignBottom = true;
			quickslotWindow.alignCenterX = true;
			// minY and maxY get the same value, which leaves the window no vertical range.
			quickslotWindow.minY = Globals.QUICKSLOT_WINDOW_OFFSET_Y;
			quickslotWindow.maxY = Globals.QUICKSLOT_WINDOW_OFFSET_Y;
			quickslotWindow.bringToFrontOnClick = false;
			quickslotWindow.draggableX = false;
			UI.UIManager.I.addWindow(quickslotWindow); //Keep on screen.
			
			// Spans x 14 to 306 and y -35 to 0, covering the inventory strip at (16,-34) that sits
			// above the window's own rect.
			quickslotWindow.setExtraHitbox(new Vector2(14, -35), new Vector2(292, 35));

			// At 400x76 from (-8,-44), it runs from x -8 to 392 and y -44 to 32, overhanging the
			// 384-wide window by 8px on each side.
			quickslotWindow.addUIPart(new UI.UIPart("", null, new Vector2(-8, -44), new Vector2(400, 76), "BG"));
			quickslotWindow.uiPartsDict["BG"].pR = "pGreyD2";

			quickslotGrid = new UI.UIGrid(new Vector2(0, 0), new Vector2(32, 32), new Vector2(0, 2), 1, 1, false, new Vector2(1210, 104), "quickslotsGrid");
			quickslotGrid.scrollAction = true;

			// A half-transparent black cover over the same 288x32 rect as the inventory strip; it
			// starts hidden and is shown by its key.
			quickslotWindow.addUIPart(new UI.UIPart("pixel", null, new Vector2(16, -34), new Vector2(288, 32), "invZXFade", new Color(0, 0, 0, 0.5f)));
			quickslotWindow.uiPartsDict["invZXFade"].visible = false;

			// At 34x34 with a -2 offset, it is 2px larger than a 32px cell, so it can frame a
			// slot.
			UI.UIPart favoredHand = new UI.UIPart("ui_slotSelect", null, new Vector2(-2, -2), new Vector2(34, 34), "favoredHand");
			favoredHand.color = Color.White * 0.75f;
			quickslotWindow.addUIPart(favoredHand);
			//left border is 2px and has 2px of space between it and the first item slot (as well as between all other item slots, with space having the background color.)
			//right border is 2px and has 6px of space between it and the last item slot

			quickslotWindow.addUIPart(new UI.UIPart("pixel", null, new Vector2(16, -34), new Vector2(288, 32), "invBG2", Globals.color_friendlyInventoryBG));
			// Placed at x 78, just before the end of the first two 32px slots (16 + 2×32 = 80).
			quickslotWindow.addUIPart(new UI.UIPart("ui_itemQslotBorder_right", null, new Vector2(78, -34), new Vector2(10, 32), "", Color.White));
			// Covers seven slots, from x 64 to 288, and starts hidden.
			quickslotWindow.addUIPart(new UI.UIPart("pixel", null, new Vector2(32*2, 0), new Vector2(32*7, 32), "invBG1", Globals.color_friendlyInventoryBG));
			quickslotWindow.uiPartsDict["invBG1"].visible = false;

			// The strip is 288 wide, room for nine 32px slots. Size, outline and colour are set
			// again after construction, and the group is passed by ref, so the setup call may
			// replace the field.
			inventory = new UI.UIGroup(new Vector2(16, -34), new Vector2(288, 33), "inventory", Globals.color_friendlyInventoryBG, null, outlineThickness:2);
			inventory.size = new Vector2(288, 33);
			inventory.outlineThickness = 2;
			inventory.color = Globals.color_friendlyInventoryBG;
			inventory.borderSetTexture = "ui_itemQslotBorder";
			var quickslotList = setup_UIActorContent_inventory(ref inventory, "inventory", Game1.currentGameState.playerActorID, new Vector2(0,0), scale: 2, bgTex:"");
			// Every returned cell has its source rect reset to the origin and only enters item
			// mode when the button cursor moves upward (0,-1).
			foreach(UI.UIActorContent UI_I_Item in quickslotList) {
				UI_I_Item.sourceRect.X = 0;
				UI_I_Item.sourceRect.Y = 0;
				UI_I_Item.canButtonCursorToItemMode_anyDirection = false;
				UI_I_Item.buttonCursor_changeToItemModeOnThisDirection = new Vector2(0, -1);
			}
			// Runs after the inventory cells exist.
			assignFavoredHand(Game1.currentGameState.playerActorID);

			// Twelve ActionUI parts named abil0 to abil11 are added below, each bound to the
			// player actor and appended with index -1.
			abilities = new UI.UIGrid(new Vector2(0, 0), new Vector2(32, 32), new Vector2(0, 0), 1, 14, true, new Vector2(384, 66), "abilities", Color.White, Color.White);
			abilities.startDragAction = "abilStartDrag";
			abilities.canDragCells = true;
			// A key must be held 0.142 seconds before a cell drag starts; the start of a drag
			// raises the "abilStartDrag" action.
			abilities.timeHoldKeyBeforeCanDrag = 0.142f;
			for(int i = 0; i < 12; ++i) {
				abilities.addUIPart(new UI.ActionUI("abil"+i.ToString(), "", Game1.currentGameState.playerActorID), -1);
				abilities.uiPartsDict["abil"+i.ToString()].blockButtonCursorWhileHoldingItem = true;
			}
			abilities.canScrollWithScrollWheel = false;
			abilities.scrollSpeed = 32;
			
			// A 254x48 sack texture at (48,-16) that starts hidden.
			quickslotWindow.addUIPart(new UI.UIPart("ui_playerInvSack", null, new Vector2(32*1+16, -16), new Vector2(254, 48), "invBGTexture", Color.White));
			quickslotWindow.uiPartsDict["invBGTexture"].visible = false;

			// The inventory group, quickslot grid and ability bar are added after the backing
			// strips above.
			quickslotWindow.addUIPart(inventory);
			quickslotWindow.addUIPart(quickslotGrid);
			quickslotWindow.addUIPart(abilities);

			// The weaponSelect labels sit over the first two inventory slots at x 16 and 48. Their
			// text is empty here, and depthMod 999 is set on both.
			quickslotWindow.addUIPart(new UI.UIPart(new Vector2(16, -35), "", "thickIcons", Color.White, Color.Black, "weaponSelect"));
			quickslotWindow.uiPartsDict["weaponSelect"].textDropShadow = true;
			quickslotWindow.uiPartsDict["weaponSelect"].textDropShadowColor = Color.Black;
			quickslotWindow.uiPartsDict["weaponSelect"].textDropShadowOffset = new Vector2(1, 1);
			quickslotWindow.uiPartsDict["weaponSelect"].depthMod = 999f;
			quickslotWindow.addUIPart(new UI.UIPart(new Vector2(48, -35), "", "thickIcons", Color.White, Color.Black, "weaponSelect2"));
			quickslotWindow.uiPartsDict["weaponSelect2"].textDropShadow = true;
			quickslotWindow.uiPartsDict["weaponSelect2"].textDropShadowColor = Color.Black;
			quickslotWindow.uiPartsDict["weaponSelect2"].textDropShadowOffset = new Vector2(1, 1);
			quickslotWindow.uiPartsDict["weaponSelect2"].depthMod = 999f;

			// Shares the (0,-3) spot used by the "1" key label.
			quickslotWindow.addUIPart(new UI.UIPart(new Vector2(0, -3), "", "thickIcons", Color.White, Color.Black, "abilSelect"));
			quickslotWindow.uiPartsDict["abilSelect"].textDropShadow = true;
			quickslotWindow.uiPartsDict["abilSelect"].textDropShadowColor = Color.Black;
			quickslotWindow.uiPartsDict["abilSelect"].textDropShadowOffset = new Vector2(1, 1);

			// The Z and X labels sit over the same two slots as the weaponSelect parts, 2px
			// higher.
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "Z", "thickIcons", new Vector2(16, -35-2), Color.Black, null, "item1")); //doesn't need to be in the actual item window
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "X", "thickIcons", new Vector2(32+16, -35-2), Color.Black, null, "item2"));

			// Sits over the third inventory slot at x 80 (16 + 2×32). Its text starts empty and
			// gets a black drop shadow.
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "", "thickIcons", new Vector2(16*5, -35-2), Color.White, null, "item3"));
			quickslotWindow.uiPartsDict["item3"].color = Color.Black;
			quickslotWindow.uiPartsDict["item3"].textDropShadow = true;
			quickslotWindow.uiPartsDict["item3"].textDropShadowColor = Color.Black;
			quickslotWindow.uiPartsDict["item3"].textDropShadowOffset = new Vector2(1, 1);

			// Key labels step 32px per slot, so slotN sits at (N-1)×32: keys 1 to 9 span x 0 to
			// 256, "0" is keyed slot0 at 288, and F1 to F4 are slot11 to slot14 at 320 to 416.
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "1", "thickIcons", new Vector2(0, -3), Color.Black, null, "slot1"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "2", "thickIcons", new Vector2(32, -3), Color.Black, null, "slot2"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "3", "thickIcons", new Vector2(64, -3), Color.Black, null, "slot3"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "4", "thickIcons", new Vector2(96, -3), Color.Black, null, "slot4"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "5", "thickIcons", new Vector2(128, -3), Color.Black, null, "slot5"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "6", "thickIcons", new Vector2(160, -3), Color.Black, null, "slot6"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "7", "thickIcons", new Vector2(192, -3), Color.Black, null, "slot7"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "8", "thickIcons", new Vector2(224, -3), Color.Black, null, "slot8"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "9", "thickIcons", new Vector2(256, -3), Color.Black, null, "slot9"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "0", "thickIcons", new Vector2(288, -3), Color.Black, null, "slot0"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F1", "thickIcons", new Vector2(320, -3), Color.Black, null, "slot11"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F2", "thickIcons", new Vector2(352, -3), Color.Black, null, "slot12"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F3", "thickIcons", new Vector2(384, -3), Color.Black, null, "slot13"));
			quickslotWindow.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F4", "thickIcons", new Vector2(416, -3), Color.Black, null, "slot14"));
			
			// Runs last, once the abil parts exist.
			reassignQuickslotAbilities(Game1.currentGameState.playerActorID);//Assign abilities to quickslots
		}
		#endregion

		/// <summary>
		/// The 64x32 transparent window is hidden at creation. Its constructor position is then
		/// replaced with one based on quickslotWindow: X = quickslot X + width - 72, so with X 448
		/// and width 384 it lands at 760, and Y sits 38px above the quickslot window.
		/// </summary>
		void setup_combatCommandsWindow() {
			combatCommandsWindow = new UI.Window(new Vector2(600, 32*6+12), new Vector2(32*2, 32), Color.Transparent, Color.White, 0);
			UI.UIManager.I.addWindow(combatCommandsWindow);
			combatCommandsWindow.visible = false;
			combatCommandsWindow.position.X = quickslotWindow.position.X + quickslotWindow.size.X - 72;
			combatCommandsWindow.position.Y = quickslotWindow.position.Y - 38;
			combatCommandsWindow.drawLinesToActorID = false;
			combatCommandsWindow.bringToFrontOnClick = false;
			combatCommandsWindow.alignRight = false;
			combatCommandsWindow.alignBottom = false;

			combatCommandsWindow.addUIPart(new UI.UIPart("pixel", null, new Vector2(2, 0), new Vector2(62, 32), "", Color.Black));

			// YY evaluates to 0. Every button row uses it as its Y offset, so changing it moves
			// the whole row.
			float YY = -6  +6;

			// Only a 16px-wide source rect is shown, and the animation plays only while the button
			// is hovered.
			combatCommands_moveButton = new UI.Button("nes_moveIcon", null, new Vector2(0, YY), new Vector2(32, 32), "moveButton", "moveButton");
			combatCommands_moveButton.hoverColor = Color.Gold;
			combatCommands_moveButton.disabledColor = new Color(0.1f, 0.1f, 0.1f, 0.2f);
			combatCommands_moveButton.animateOnlyOnHover = true;
			combatCommands_moveButton.sourceRect.Width = 16;
			combatCommands_moveButton.setAnimation(1, 0.10f, true);
			combatCommandsWindow.addUIPart(combatCommands_moveButton);

			// The disabled image and the undo button share the move button's 32x32 spot at (0,YY);
			// both start hidden.
			var undoDisabled32 = new UI.UIPart("ui_moveBtn_disabled", null, new Vector2(0, YY), new Vector2(32, 32), "moveBtn_disabled");
			undoDisabled32.visible = false;
			combatCommandsWindow.addUIPart(undoDisabled32);

			combatCommandsWindow.addUIPart(new UI.Button("ui_undoMoveBtn", null, new Vector2(0, YY), new Vector2(32, 32), "undoMove", "undoMoveButton"));
			combatCommandsWindow.uiPartsDict["undoMoveButton"].visible = false;
			combatCommandsWindow.uiPartsDict["undoMoveButton"].interactive = true;
			((UI.Button)combatCommandsWindow.uiPartsDict["undoMoveButton"]).hoverColor = Color.Gold;
			((UI.Button)combatCommandsWindow.uiPartsDict["undoMoveButton"]).downColor = Color.Red;
			combatCommandsWindow.uiPartsDict["undoMoveButton"].tooltip = "Undo";
			
			// The pad_endTurn label sits 14px above the end-turn button at x 34.
			combatCommandsWindow.addUIPart(new UI.UIPart(new Vector2(32+2, YY-14), "", "thickIcons", Color.White, Color.Black, "pad_endTurn"));

			// At x 34 it leaves a 2px gap after the 32px move column, which lines up with the
			// black backing that spans x 2 to 64.
			combatCommands_endButton = new UI.Button("nes_timeIcon", null, new Vector2(32+2, YY), new Vector2(32, 32), "endButton", "endButton");
			combatCommands_endButton.animateOnlyOnHover = true;
			combatCommands_endButton.sourceRect.Width = 16;
			combatCommands_endButton.setAnimation(1, 0.10f, true);
			combatCommands_endButton.hoverColor = Color.Gold;
			combatCommandsWindow.addUIPart(combatCommands_endButton);
		}
    }
}
