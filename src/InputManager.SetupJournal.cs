/*
 * Builds the journal window and its parts, then leaves the window hidden. It creates the
 * unread-entry list, a draggable window registered with UIManager, the tab strip, the background,
 * the new-entry badges, the page arrows, two entry slots with their controls, a close button, two
 * entry texts, a scrollable label grid whose cells can be dragged to reorder, and a notes page of
 * 24 linked text lines. Each part is reached again by its key string through uiPartsDict, so every
 * cast or setting must come after the addUIPart that adds that key. The extra hitbox over the tab
 * strip is narrowed as tabs are hidden, and it is applied last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;
using Steamworks;

namespace Tactics
{
	public sealed partial class InputManager
	{
		/// <summary>
		/// Other journal code reads journalWindow, newUnreadJournalEntries and
		/// numLinesPerLabelPage, so this must run before any of it.
		/// </summary>
		private void setup_journal()
		{
			// Assigns a new empty list, so any unread entry names held by an earlier list are
			// dropped.
			newUnreadJournalEntries = new List<string>();
			// The window is 328x414, the same size as the two background parts added below, and
			// its own fill is transparent, so the parchment texture is what shows.
			journalWindow = new Window(new Vector2(250f, 50f), new Vector2(328f, 414f), Color.Transparent, false, false, false);
			journalWindow.name = "journal";
			journalWindow.draggableX = true;
			journalWindow.draggableY = true;
			UIManager.I.addWindow(journalWindow);
			// The window is registered with UIManager while visible is still true, and is hidden
			// only after that; it stays hidden until other code shows it.
			journalWindow.visible = false;

			// Starts the tab strip hitbox above the window: the tabs run from x 22 to 166 + 20 =
			// 186, which is 164 wide, and they sit at negative Y above the window's top edge.
			Vector2 extraHitboxPos = new Vector2(21f, -16f);
			Vector2 extraHitboxSize = new Vector2(164f, 17f);

			//tabs
			journalWindow.addUIPart(new Button("ui_jBtn_goal", null, new Vector2(22f, -14f), new Vector2(16f, 24f), "journal_goal", "goalBtn", -1, null, false, "", "Goals", ""));
			// Each tab starts 2 pixels after the end of the previous one, for example 22 + 16 + 2
			// = 40; the others follow the same rule up to 144 + 20 + 2 = 166.
			journalWindow.addUIPart(new Button("ui_jBtn_help", null, new Vector2(40f, -14f), new Vector2(16f, 24f), "journal_help", "helpBtn", -1, null, false, "", "Help", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_notes", null, new Vector2(58f, -12f), new Vector2(18f, 24f), "journal_notes", "notesBtn", -1, null, false, "", "Notes", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_item", null, new Vector2(78f, -12f), new Vector2(20f, 24f), "journal_item", "itemBtn", -1, null, false, "", "Objects", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_equipment", null, new Vector2(100f, -12f), new Vector2(20f, 24f), "journal_equipment", "equipmentBtn", -1, null, false, "", "Equipment", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_creature", null, new Vector2(122f, -11f), new Vector2(20f, 24f), "journal_creature", "creatureBtn", -1, null, false, "", "Creatures", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_class", null, new Vector2(144f, -11f), new Vector2(20f, 24f), "journal_class", "classBtn", -1, null, false, "", "Classes", ""));
			journalWindow.addUIPart(new Button("ui_jBtn_artifact", null, new Vector2(166f, -11f), new Vector2(20f, 24f), "journal_artifact", "artifactBtn", -1, null, false, "", "Artifacts", ""));

			//background
			journalWindow.addUIPart(new UIPart("ui_journal", null, new Vector2(-2f, -2f), new Vector2(328f, 414f), "", null, "", "", "", ""));
			// Lays an alternate line overlay over the same rectangle as the background. Its key
			// lets other code switch it on, and it starts hidden.
			journalWindow.addUIPart(new UIPart("ui_journal_altLines", null, new Vector2(-2f, -2f), new Vector2(328f, 414f), "journal_altLines", null, "", "", "", ""));
			journalWindow.uiPartsDict["journal_altLines"].visible = false;

			//new entry alerts
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry", null, new Vector2(38f, -24f), null, "newEntryAlert_artifact", null, "", "", "", ""));
			// The badges share one texture and differ only in position and key, one key per tab
			// category.
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry", null, new Vector2(58f, -23f), null, "newEntryAlert_item", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry", null, new Vector2(78f, -23f), null, "newEntryAlert_equipment", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry", null, new Vector2(98f, -22f), null, "newEntryAlert_creature", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry", null, new Vector2(118f, -22f), null, "newEntryAlert_class", null, "", "", "", ""));

			//page arrows
			journalWindow.addUIPart(new Button("ui_journalArrowBtn_prev", null, new Vector2(4f, 188f), new Vector2(32f, 32f), "journal_prev", "prevBtn", -1, null, false, "", "", ""));
			((Button)journalWindow.uiPartsDict["prevBtn"]).playFX = false;
			((Button)journalWindow.uiPartsDict["prevBtn"]).hoverTexture = "ui_journalArrowBtn_prev_hover";
			// The arrow is 32 wide at x 290, so it ends at 322, inside the 328-wide window.
			journalWindow.addUIPart(new Button("ui_journalArrowBtn_next", null, new Vector2(290f, 188f), new Vector2(32f, 32f), "journal_next", "nextBtn", -1, null, false, "", "", ""));
			((Button)journalWindow.uiPartsDict["nextBtn"]).playFX = false;
			((Button)journalWindow.uiPartsDict["nextBtn"]).hoverTexture = "ui_journalArrowBtn_next_hover";

			//first entry
			journalWindow.addUIPart(new Button("ui_journal_moveEntry_arrow_L", null, new Vector2(304f, 52f), null, "journal_moveEntry1", "moveEntryBtn1_L", -1, null, false, "", "Move Entry", ""));
			// Both arrows of a slot share the action "journal_moveEntry1"; the int argument, -1
			// for L and 1 for R, is the only thing that tells them apart.
			journalWindow.addUIPart(new Button("ui_journal_moveEntry_arrow_R", null, new Vector2(304f, 70f), null, "journal_moveEntry1", "moveEntryBtn1_R", 1, null, false, "", "Move Entry", ""));
			journalWindow.addUIPart(new Button("ui_journal_delEntry_X", null, new Vector2(304f, 88f), null, "journal_deleteEntry1", "deleteEntryBtn1", -1, null, false, "", "<color=Red>Delete Entry", ""));
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry_words", null, new Vector2(304f, 24f), null, "newEntryAlert_entry1", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_rarity0", null, new Vector2(276f, 24f), null, "journal_rarity1", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_soldCheckmark", null, new Vector2(280f, 22f), null, "journal_sold1", null, "", "", "", ""));

			// This offset is added on top of each second-slot base position, so the second slot's
			// move arrow ends up at y 192 + 88 = 280.
			Vector2 secondEntryOffset = new Vector2(0f, 88f);

			// The ask button has a checkmark overlay placed a few pixels up and right of it, and
			// both start hidden.
			journalWindow.addUIPart(new Button("ui_journal_askBtn", null, new Vector2(4f, 52f), new Vector2(32f, 32f), "journal_ask", "journal_ask1", -1, null, false, "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_soldCheckmark", null, new Vector2(8f, 48f), new Vector2(28f, 28f), "journal_asked1", null, "", "", "", ""));
			((Button)journalWindow.uiPartsDict["journal_ask1"]).hoverColor = Color.Gold;
			((Button)journalWindow.uiPartsDict["journal_ask1"]).downColor = Color.Red;
			journalWindow.uiPartsDict["journal_ask1"].visible = false;
			journalWindow.uiPartsDict["journal_asked1"].visible = false;

			// Both ask buttons raise the same action "journal_ask"; only their keys, journal_ask1
			// and journal_ask2, show which slot was used.
			journalWindow.addUIPart(new Button("ui_journal_askBtn", null, secondEntryOffset + new Vector2(4f, 192f), new Vector2(32f, 32f), "journal_ask", "journal_ask2", -1, null, false, "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_soldCheckmark", null, secondEntryOffset + new Vector2(8f, 188f), new Vector2(28f, 28f), "journal_asked2", null, "", "", "", ""));
			((Button)journalWindow.uiPartsDict["journal_ask2"]).hoverColor = Color.Gold;
			((Button)journalWindow.uiPartsDict["journal_ask2"]).downColor = Color.Red;
			journalWindow.uiPartsDict["journal_ask2"].visible = false;
			journalWindow.uiPartsDict["journal_asked2"].visible = false;

			((Button)journalWindow.uiPartsDict["moveEntryBtn1_L"]).canBePointedAtByButtonCursor = false;
			((Button)journalWindow.uiPartsDict["moveEntryBtn1_R"]).canBePointedAtByButtonCursor = false;
			((Button)journalWindow.uiPartsDict["deleteEntryBtn1"]).canBePointedAtByButtonCursor = false;

			//second entry
			journalWindow.addUIPart(new Button("ui_journal_moveEntry_arrow_L", null, secondEntryOffset + new Vector2(304f, 192f), null, "journal_moveEntry2", "moveEntryBtn2_L", -1, null, false, "", "Move Entry", ""));
			// Like the first slot, L and R share "journal_moveEntry2" and differ by direction -1
			// and 1.
			journalWindow.addUIPart(new Button("ui_journal_moveEntry_arrow_R", null, secondEntryOffset + new Vector2(304f, 210f), null, "journal_moveEntry2", "moveEntryBtn2_R", 1, null, false, "", "Move Entry", ""));
			journalWindow.addUIPart(new Button("ui_journal_delEntry_X", null, secondEntryOffset + new Vector2(304f, 228f), null, "journal_deleteEntry2", "deleteEntryBtn2", -1, null, false, "", "<color=Red>Delete Entry", ""));
			journalWindow.addUIPart(new UIPart("ui_newJournalEntry_words", null, secondEntryOffset + new Vector2(304f, 164f), null, "newEntryAlert_entry2", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_rarity0", null, secondEntryOffset + new Vector2(276f, 114f), null, "journal_rarity2", null, "", "", "", ""));
			journalWindow.addUIPart(new UIPart("ui_journal_soldCheckmark", null, secondEntryOffset + new Vector2(280f, 112f), null, "journal_sold2", null, "", "", "", ""));
			((Button)journalWindow.uiPartsDict["moveEntryBtn2_L"]).canBePointedAtByButtonCursor = false;
			((Button)journalWindow.uiPartsDict["moveEntryBtn2_R"]).canBePointedAtByButtonCursor = false;
			((Button)journalWindow.uiPartsDict["deleteEntryBtn2"]).canBePointedAtByButtonCursor = false;

			//close button
			journalWindow.addUIPart(new Button("ui_closeWindow_big", null, new Vector2(298f, 6f), null, "closeWindow_journal", "closeX", -1, Color.White, false, "", "", ""));
			((Button)journalWindow.uiPartsDict["closeX"]).hoverColor = Color.Gold;
			((Button)journalWindow.uiPartsDict["closeX"]).value = "journal";

			//entry texts
			journalWindow.addUIPart(new UIDynamicText(new Vector2(40f, 18f), "text1", "thickIconsRevise"));
			// Black is set both as the text color and as the up-state text color of the dynamic
			// text.
			journalWindow.uiPartsDict["text1"].textColor = Color.Black;
			((UIDynamicText)journalWindow.uiPartsDict["text1"]).upColor_text = Color.Black;
			((UIDynamicText)journalWindow.uiPartsDict["text1"]).revealFX = "vfx_write";
			((UIDynamicText)journalWindow.uiPartsDict["text1"]).revealTime = 0.35f;
			// Turns off the background fill font for this text, which is drawn on parchment.
			journalWindow.uiPartsDict["text1"].drawBGFillFontIfPossible = false;

			// The second entry text gets the same settings as text1, and in addition its base
			// color is set to black.
			journalWindow.addUIPart(new UIDynamicText(secondEntryOffset + new Vector2(40f, 108f), "text2", "thickIconsRevise"));
			journalWindow.uiPartsDict["text2"].textColor = Color.Black;
			journalWindow.uiPartsDict["text2"].color = Color.Black;
			((UIDynamicText)journalWindow.uiPartsDict["text2"]).upColor_text = Color.Black;
			((UIDynamicText)journalWindow.uiPartsDict["text2"]).revealFX = "vfx_write";
			((UIDynamicText)journalWindow.uiPartsDict["text2"]).revealTime = 0.35f;
			journalWindow.uiPartsDict["text2"].drawBGFillFontIfPossible = false;

			//label grid
			numLinesPerLabelPage = 20;
			// Cells are 14 high with 2 spacing, so each row uses 16 pixels; with 20 lines a page,
			// the view and mask are 16 * 20 = 320 pixels tall.
			journalWindow.addUIPart(new UIGrid(new Vector2(46f, 60f), new Vector2(120f, 14f), new Vector2(14f, 2f), 5, 2, true, new Vector2(280f, 16 * numLinesPerLabelPage), "grid_journal", null, null));
			UIGrid journalGrid = (UIGrid)journalWindow.uiPartsDict["grid_journal"];
			// A scroll speed of 48 moves three 16-pixel rows per step.
			journalGrid.scrollSpeed = 48f;
			journalGrid.scrollAction = true;
			journalGrid.canDragCells = true;
			journalGrid.drawDragHighlightTargetRectangle = false;
			journalGrid.drawDragHighlightSelfRectangle = true;
			// Dropping a dragged cell raises this action so the entry order can be changed. Only
			// the dragged cell is highlighted, not the drop target.
			journalGrid.dragAction = "journal_reorder_entry";
			journalGrid.maskOverride = new Vector2(280f, 16 * numLinesPerLabelPage);
			journalGrid.canScrollWithButtonCursor = true;
			// The grid starts hidden along with its scroll buttons.
			journalGrid.visible = false;

			// The up button spans y 44 to 60, just above the grid's top at 60.
			journalWindow.addUIPart(new Button("ui_journal_scrollUp", null, new Vector2(156f, 44f), new Vector2(32f, 16f), "scrollJournalUp", "scrollJournalUp", -1, Color.White, false, "", "", ""));
			// The down button sits at y 60 + 320 = 380, just below the grid's masked bottom.
			journalWindow.addUIPart(new Button("ui_journal_scrollDown", null, new Vector2(156f, 60 + 16 * numLinesPerLabelPage), new Vector2(32f, 16f), "scrollJournalDown", "scrollJournalDown", -1, Color.White, false, "", "", ""));
			((Button)journalWindow.uiPartsDict["scrollJournalUp"]).hoverColor = Color.Red;
			((Button)journalWindow.uiPartsDict["scrollJournalDown"]).hoverColor = Color.Red;
			((Button)journalWindow.uiPartsDict["scrollJournalUp"]).value = "grid_journal";
			((Button)journalWindow.uiPartsDict["scrollJournalDown"]).value = "grid_journal";
			// The scroll buttons start hidden and are skipped by the button cursor, which scrolls
			// the grid directly instead.
			journalWindow.uiPartsDict["scrollJournalUp"].visible = false;
			journalWindow.uiPartsDict["scrollJournalDown"].visible = false;
			journalWindow.uiPartsDict["scrollJournalUp"].canBePointedAtByButtonCursor = false;
			journalWindow.uiPartsDict["scrollJournalDown"].canBePointedAtByButtonCursor = false;

			// The arrows were added before the texts and the grid, so they are raised here to draw
			// over the parts that overlap them.
			journalWindow.bringUIPartToFront("prevBtn");
			journalWindow.bringUIPartToFront("nextBtn");

			//hidden tabs shrink the extra hitbox
			extraHitboxPos.X = journalWindow.uiPartsDict["helpBtn"].position.X - 1f;
			// With the goal tab hidden, the hitbox starts at the help tab, x 40 - 1 = 39, and its
			// width drops from 164 to 146.
			extraHitboxSize.X -= 18f;
			journalWindow.uiPartsDict["goalBtn"].visible = false;

			// Hiding the help tab as well moves the start to the notes tab, x 58 - 1 = 57, and the
			// width to 128.
			extraHitboxPos.X = journalWindow.uiPartsDict["notesBtn"].position.X - 1f;
			extraHitboxSize.X -= 18f;
			journalWindow.uiPartsDict["helpBtn"].visible = false;

			// The class tab comes off the width in steps of 21, its 20 width plus gap, leaving
			// 107.
			extraHitboxSize.X -= 21f;
			journalWindow.uiPartsDict["classBtn"].visible = false;

			// The width is now 86, so the hitbox spans x 57 to 143 and covers only the visible
			// notes, item, equipment and creature tabs, from 58 to 142.
			extraHitboxSize.X -= 21f;
			journalWindow.uiPartsDict["artifactBtn"].visible = false;

			//notes page
			UIGroup notesGroup = new UIGroup(new Vector2(40f, 46f), new Vector2(240f, 400f), "notesInput", null, null, 0, "");
			journalWindow.addUIPart(notesGroup);
			notesGroup.visible = false;

			// Each line sits 14 pixels below the previous one, and each gets references to its
			// neighbours so the cursor can move between lines.
			Vector2 notePos = Vector2.Zero;
			UITextInput previousNote = null;
			for (int i = 0; i < 24; i++)
			{
				// Lines are named note0 to note23 and are as wide as the group, 240.
				UITextInput note = new UITextInput("note" + i.ToString(), notePos, new Vector2(notesGroup.size.X, 14f), "", "thickIconsRevise", false, "", "", "", false, true, false, 0, notesGroup.size.X, -1, -1, 1f);
				note.color = Globals.UI_parchmentInk;
				note.textColor = Globals.UI_parchmentInk;
				note.extraCursor = "journalCursor";
				note.FXOnTextInput = "";
				note.allowBrackets = false;
				note.drawCursorLine = false;
				note.revertTextIfCancel = false;
				// The first line has no line above it, and the last line's textBelow is never set.
				if (previousNote != null)
				{
					note.textAbove = previousNote;
					previousNote.textBelow = note;
				}
				notesGroup.addUIPart(note);
				notePos.Y += 14f;
				previousNote = note;
			}

			// Applied last, after all the tabs have been hidden, with the final position (57, -16)
			// and size (86, 17).
			journalWindow.setExtraHitbox(extraHitboxPos, extraHitboxSize, 0);
		}
	}
}
