/*
 * Builds the character stats window and its two alternative content groups, one filled for a
 * character and one for a boat, and hands all three back to the caller through ref parameters. The
 * window is created and registered with UIManager first, then both groups and the window-level
 * controls are attached, so every part is added to a container that already exists. Almost every
 * part is a UIActorContent bound to the current player actor ID, and each is looked up again by
 * name through uiPartsDict to adjust font, size, visibility, position or button-cursor
 * reachability. Many parts are created at one spot and then hidden or moved further down, so the
 * last assignment to a property is the one that takes effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;
using Steamworks;

namespace Tactics {
    public sealed partial class InputManager {
        /// <summary>
        /// The three ref arguments are overwritten with new objects, so after the call the caller's
        /// window and group variables point at the instances built here rather than at whatever
        /// they held before.
        /// </summary>
        private void setup_charStatsWindow(ref Window window, ref UIGroup content, ref UIGroup content_boat, bool targetStats = false) {
			// Set up the window.
			window = new Window(new Vector2(0, Game1.screenRectangle.Height-60), new Vector2(130, 200), Globals.UI_windowColor, Color.White, 3, false, false);
			// minY and maxY get the same value, and alignBottom is set together with a start
			// position 60 px above the bottom of the screen rectangle.
			window.minY = 48;
			window.maxY = 48;
			window.alignBottom = true;
			window.bringToFrontOnClick = false;
			window.outlineThickness = 2;
			window.borderSetTexture = "ui_stoneBorder";
			window.backgroundTexture = "ui_stoneFill";
			window.backgroundScale = 3;
			window.defaultResizePosY = 999f;
			// The window is registered with the UI manager before any parts are attached, so
			// everything added below goes onto an instance that is already registered.
			UIManager.I.addWindow(window);

			// Both groups start at the window origin with the same 150 by 200 size, so they cover
			// the same area; character parts go into content and boat parts into content_boat.
			content = new UIGroup(Vector2.Zero, new Vector2(150, 200), "content");
			content_boat = new UIGroup(Vector2.Zero, new Vector2(150, 200), "content_boat");
			window.addUIPart(content);
			window.addUIPart(content_boat);
			

			// The maximize button sits at x 133, past the 130 px width the window is created with,
			// and is hidden a few lines down; its value and action are set by looking it up under
			// the name viewChangeY.
			window.addUIPart(new Button("ui_maximizeBtn", null, new Vector2(133, 3), null,
				"viewChangeY", "viewChangeY", -1, null, true, "", "Maximize", ""));
			((Button)window.uiPartsDict["viewChangeY"]).value = window.name;
			((Button)window.uiPartsDict["viewChangeY"]).canBePointedAtByButtonCursor = false;
			// This is a reference comparison, and it can match only when the caller
			// passed the charStatsWindow field itself as the ref argument. The window was just
			// replaced by a new instance, so the field already points to it at this point. For any
			// other window passed in, the button keeps the plain "viewChangeY" action.
			if (window == charStatsWindow)
				((Button)window.uiPartsDict["viewChangeY"]).action = "viewChangeY_charstats";
			window.uiPartsDict["viewChangeY"].visible = false;

			// The formation arrows are created at x 91 with the up arrow at y 3 and the down arrow
			// 5 px lower at y 8; both are hidden at once, and the header section below moves them
			// to x 103.
			window.addUIPart(new Button("ui_upArrow", null, new Vector2(91, 03), null,
				"formationUp", "formationUp", -1, null, false, "", "Move up in formation.", ""));
			window.addUIPart(new Button("ui_downArrow", null, new Vector2(91, 08), null,
				"formationDown", "formationDown", -1, null, false, "", "Move back in formation.", ""));
			window.uiPartsDict["formationUp"].visible = false;
			window.uiPartsDict["formationDown"].visible = false;

			//Header.
			content.addUIPart(new UIActorContent("inventoryButton", Game1.currentGameState.playerActorID, "inventoryButton", new Vector2(102, 3)));
			// inventoryButton is hidden right after it is added, and follow at x 118 is hidden as
			// well, so controllable at the group origin is the only header part left without a
			// visibility change.
			content.uiPartsDict["inventoryButton"].visible = false;
			content.addUIPart(new UIActorContent("follow", Game1.currentGameState.playerActorID, "follow", new Vector2(118, 3)));
			content.addUIPart(new UIActorContent("controllable", Game1.currentGameState.playerActorID, "controllable", new Vector2(0, 0)));
			content.uiPartsDict["follow"].visible = false;
			// These overrides replace the x positions given at creation: inventoryButton moves
			// from 102 to 116, and both formation arrows from 91 to 103.
			content.uiPartsDict["inventoryButton"].position.X = 116;
			window.uiPartsDict["formationUp"].position.X = 103;
			window.uiPartsDict["formationDown"].position.X = 103;

			//First part of char screen. Basics.
			content.addUIPart(new UIActorContent("portrait", Game1.currentGameState.playerActorID, "portrait_noHighlight", new Vector2(6, 12)));
			// The portrait is created at y 12 but moved to y 4 near the end of the method; the
			// name label at x 42 uses the DPComic font with a stone-dark drop shadow, while the
			// boat group's name uses a parchment-dark shadow instead.
			content.addUIPart(new UIActorContent("name", Game1.currentGameState.playerActorID, "name", new Vector2(42, 1), Globals.UI_textColor));
			content.uiPartsDict["name"].font = "DPComic";
			content.uiPartsDict["name"].textDropShadow = true;
			content.uiPartsDict["name"].textDropShadowColor = Globals.UI_stoneDark;

			//Health bar.
			float yOffset = -2;
			// yOffset shifts the bar graphics and yOffset2 the number labels; with -2 and -1,
			// border1 lands at y 17 and HPBar at 20, border2 at 31 and MPBar at 34, while the HP
			// numbers sit at y 15 and the MP numbers at 29.
			float yOffset2 = -1;
			// The bar borders are added to the window itself rather than to either content group,
			// and each gets its own depthMod, -80 and -90.
			window.addUIPart(new UIPart("ui_barBorder", null, new Vector2(47, 19+yOffset), null, "border1", Color.White));
			window.uiPartsDict["border1"].depthMod =-80;
			window.addUIPart(new UIPart("ui_barBorder", null, new Vector2(47, 33+yOffset), null, "border2", Color.White));
			window.uiPartsDict["border2"].depthMod =-90;
			// Both bars get an explicit 74 by 6 size after creation; the TimeBar below keeps
			// whatever size its constructor gives it and is hidden later.
			content.addUIPart(new UIActorContent("HPBar", Game1.currentGameState.playerActorID, "HPBar", new Vector2(48, 22 + yOffset), Color.White));
			content.uiPartsDict["HPBar"].size = new Vector2(74, 6);
			content.addUIPart(new UIActorContent("MPBar", Game1.currentGameState.playerActorID, "MPBar", new Vector2(48, 36 + yOffset), Color.White));
			content.uiPartsDict["MPBar"].size = new Vector2(74, 6);
			content.addUIPart(new UIActorContent("TimeBar", Game1.currentGameState.playerActorID, "TimeBar", new Vector2(48, 48 + yOffset), Color.White));
			// The true-max labels sit at x 100 on the same lines as the HP and MP numbers, which
			// are laid out with the current value at x 40 and the maximum at x 79.
			content.addUIPart(new UIActorContent("TrueHPMax", Game1.currentGameState.playerActorID, "HiddenTrueHPMax", new Vector2(100, 16 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("TrueMPMax", Game1.currentGameState.playerActorID, "HiddenTrueMPMax", new Vector2(100, 30 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("MP", Game1.currentGameState.playerActorID, "MP", new Vector2(40, 30 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("MPMax", Game1.currentGameState.playerActorID, "MPMax", new Vector2(79, 30 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("HP", Game1.currentGameState.playerActorID, "HP", new Vector2(40, 16 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("HPMax", Game1.currentGameState.playerActorID, "HPMax", new Vector2(79, 16 + yOffset2), Color.Black));
			content.addUIPart(new UIActorContent("time", Game1.currentGameState.playerActorID, "time", new Vector2(40, 44 + yOffset2), Color.Black));
			// skillsets starts at y 62 here and is moved to y 46 later, level with the support
			// slots.
			content.addUIPart(new UIActorContent("skillsets", Game1.currentGameState.playerActorID, "skillsets", new Vector2(5, 62), Color.White));
			// Three support slots are spaced 20 px apart from x 68, giving x 68, 88 and 108, each
			// sized 16 by 16 with IDnum 0, 1 and 2; the constructor receives an empty actor string
			// and value is set to the player actor ID afterwards.
			Vector2 supPos = new Vector2(68, 62);
			content.addUIPart(new UIActorContent("support1", "", "support", supPos));
			((UIActorContent)content.uiPartsDict["support1"]).IDnum = 0;
			((UIActorContent)content.uiPartsDict["support1"]).value = Game1.currentGameState.playerActorID;
			((UIActorContent)content.uiPartsDict["support1"]).canBePointedAtByButtonCursor = false;
			content.uiPartsDict["support1"].size = new Vector2(16, 16);
			content.addUIPart(new UIActorContent("support2", "", "support", supPos+new Vector2(20,0)));
			((UIActorContent)content.uiPartsDict["support2"]).IDnum = 1;
			((UIActorContent)content.uiPartsDict["support2"]).value = Game1.currentGameState.playerActorID;
			((UIActorContent)content.uiPartsDict["support2"]).canBePointedAtByButtonCursor = false;
			content.uiPartsDict["support2"].size = new Vector2(16, 16);
			content.addUIPart(new UIActorContent("support3", "", "support", supPos+new Vector2(40,0)));
			((UIActorContent)content.uiPartsDict["support3"]).IDnum = 2;
			((UIActorContent)content.uiPartsDict["support3"]).value = Game1.currentGameState.playerActorID;
			((UIActorContent)content.uiPartsDict["support3"]).canBePointedAtByButtonCursor = false;
			content.uiPartsDict["support3"].size = new Vector2(16, 16);

			//Divider
			window.addUIPart(new UIPart("pixel", null, new Vector2(-4, 82), new Vector2(window.size.X + 8, 2), "line1", Globals.UI_stoneDark));

			//Stats
			float col1 = 2;
			// row1 to row3 place the initial stat grid at y 87, 102 and 117, and col4 - 18 puts
			// moveDistance and jumpDistance at x 98.
			float col4 = 116;
			float row1 = 87;
			float row2 = 102;
			float row3 = 117;

			// Stats are first laid out in two columns at x 2 and x 50; the four that stay visible
			// are later moved into a single row at y 64, and the other four are hidden.
			content.addUIPart(new UIActorContent("PhysAtk", Game1.currentGameState.playerActorID, "PhysAtk", new Vector2(col1, row1), Color.Black));
			content.addUIPart(new UIActorContent("MagAtk", Game1.currentGameState.playerActorID, "MagAtk", new Vector2(50, row1), Color.Black));

			content.addUIPart(new UIActorContent("PhysDef", Game1.currentGameState.playerActorID, "PhysDef", new Vector2(col1, row2), Color.Black));
			content.addUIPart(new UIActorContent("MagDef", Game1.currentGameState.playerActorID, "MagDef", new Vector2(50, row2), Color.Black));

			content.addUIPart(new UIActorContent("PhysEva", Game1.currentGameState.playerActorID, "PhysEva", new Vector2(col1, row3), Color.Black));
			content.addUIPart(new UIActorContent("MagEva", Game1.currentGameState.playerActorID, "MagEva", new Vector2(50, row3), Color.Black));

			// moveDistance starts at (98, 93) here and is moved to (102, 64) further down;
			// jumpDistance stays at (98, 111) but is hidden.
			content.addUIPart(new UIActorContent("moveDistance", Game1.currentGameState.playerActorID, "moveDistance", new Vector2(col4 - 18, 93), Color.Black));
			content.addUIPart(new UIActorContent("jumpDistance", Game1.currentGameState.playerActorID, "jumpDistance", new Vector2(col4 - 18, 111), Color.Black));

			//Upgrades
			int upgOffsetX = 0;
			int upgOffsetY = 0;
			// Fifteen upgrade parts are all added under the name upgrades and differ only by the
			// last argument i; x grows by 8 from col1 each step, so i = 0 is at (2, 86), i = 1 at
			// (10, 94) and i = 14 at (114, 86).
			for (int i = 0; i < 15; i++) {
				content.addUIPart(new UIActorContent("upgrades", Game1.currentGameState.playerActorID, "upgrades",
					new Vector2(col1 + upgOffsetX, 86 + upgOffsetY), Color.Black, null, 10, 10, 2, i));
				upgOffsetX += 8;
				// Toggling the y offset between 0 and 8 gives the zigzag: even i stay on y 86 and
				// odd i drop to y 94.
				if (upgOffsetY == 0)
					upgOffsetY = 8;
				else
					upgOffsetY = 0;
			}

			//Skills
			float col1x = 34;
			float col2x = 66;
			float col3x = 98;
			// row1y starts at 900 and grows by 14 per row, so the four skill rows sit at y 900,
			// 914, 928 and 942 with line2 at 896; the columns are x 2, 34, 66 and 98, each 32 px
			// apart.
			float row1y = 900;

			window.addUIPart(new UIPart("pixel", null, new Vector2(-4, row1y - 4), new Vector2(window.size.X + 8, 2), "line2", Globals.UI_stoneDark));
			content.addUIPart(new UIActorContent("skill_Sword", Game1.currentGameState.playerActorID, "skill_Sword", new Vector2(col1, row1y), Color.Black));
			// Only the four skills in the first row get the thickIconsDense font; the other twelve
			// keep whatever font the part uses by default.
			content.uiPartsDict["skill_Sword"].font = "thickIconsDense";
			content.addUIPart(new UIActorContent("skill_Dagger", Game1.currentGameState.playerActorID, "skill_Dagger", new Vector2(col1x, row1y), Color.Black));
			content.uiPartsDict["skill_Dagger"].font = "thickIconsDense";
			content.addUIPart(new UIActorContent("skill_Hammer", Game1.currentGameState.playerActorID, "skill_Hammer", new Vector2(col2x, row1y), Color.Black));
			content.uiPartsDict["skill_Hammer"].font = "thickIconsDense";
			content.addUIPart(new UIActorContent("skill_Fist", Game1.currentGameState.playerActorID, "skill_Fist", new Vector2(col3x, row1y), Color.Black));
			content.uiPartsDict["skill_Fist"].font = "thickIconsDense";
			row1y += 14;
			content.addUIPart(new UIActorContent("skill_Axe", Game1.currentGameState.playerActorID, "skill_Axe", new Vector2(col1, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Spear", Game1.currentGameState.playerActorID, "skill_Spear", new Vector2(col1x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Flail", Game1.currentGameState.playerActorID, "skill_Flail", new Vector2(col2x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Shield", Game1.currentGameState.playerActorID, "skill_Shield", new Vector2(col3x, row1y), Color.Black));
			row1y += 14;
			content.addUIPart(new UIActorContent("skill_Bow", Game1.currentGameState.playerActorID, "skill_Bow", new Vector2(col1, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Fire", Game1.currentGameState.playerActorID, "skill_Fire", new Vector2(col1x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Ice", Game1.currentGameState.playerActorID, "skill_Ice", new Vector2(col2x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Life", Game1.currentGameState.playerActorID, "skill_Life", new Vector2(col3x, row1y), Color.Black));
			row1y += 14;
			content.addUIPart(new UIActorContent("skill_Aim", Game1.currentGameState.playerActorID, "skill_Aim", new Vector2(col1, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Elec", Game1.currentGameState.playerActorID, "skill_Elec", new Vector2(col1x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Wind", Game1.currentGameState.playerActorID, "skill_Wind", new Vector2(col2x, row1y), Color.Black));
			content.addUIPart(new UIActorContent("skill_Ruin", Game1.currentGameState.playerActorID, "skill_Ruin", new Vector2(col3x, row1y), Color.Black));

			// In the character group the portrait, skillsets, the four stats left visible and the
			// three support slots are reachable by the button cursor, while HP, MP, time and the
			// four hidden stats are not.
			content.uiPartsDict["portrait"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["HP"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["MP"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["time"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["skillsets"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["PhysAtk"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["PhysDef"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["PhysEva"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["MagAtk"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["MagDef"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["moveDistance"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["MagEva"].canBePointedAtByButtonCursor = false;
			content.uiPartsDict["jumpDistance"].canBePointedAtByButtonCursor = false;
			// These assignments replace the false values set when the support slots were created,
			// so all three slots end up reachable by the button cursor.
			content.uiPartsDict["support1"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["support2"].canBePointedAtByButtonCursor = true;
			content.uiPartsDict["support3"].canBePointedAtByButtonCursor = true;
			// All sixteen skill parts read this single flag, so changing it switches cursor
			// reachability for the whole skill grid at once.
			bool skillsCanBePointedAtByButtonCursor = false;
			content.uiPartsDict["skill_Sword"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Dagger"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Hammer"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Fist"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Axe"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Spear"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Flail"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Shield"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Bow"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Fire"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Ice"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Life"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Aim"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Elec"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Wind"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;
			content.uiPartsDict["skill_Ruin"].canBePointedAtByButtonCursor = skillsCanBePointedAtByButtonCursor;

			// time, TimeBar and the four stats left out of the compact row are hidden here, so
			// among the stat parts only the four moved to y 64 below remain visible.
			content.uiPartsDict["time"].visible = false;
			content.uiPartsDict["TimeBar"].visible = false;
			content.uiPartsDict["PhysDef"].visible = false;
			content.uiPartsDict["MagDef"].visible = false;
			content.uiPartsDict["MagEva"].visible = false;
			content.uiPartsDict["jumpDistance"].visible = false;

			// Final layout: portrait up to y 4, skillsets and support slots up to y 46, and the
			// four visible stats in one row at y 64 at x 1, 32, 62 and 102, each given a
			// textPosition.X of 16.
			content.uiPartsDict["portrait"].position.Y = 4;
			content.uiPartsDict["skillsets"].position.Y = 46;
			content.uiPartsDict["support1"].position.Y = 46;
			content.uiPartsDict["support2"].position.Y = 46;
			content.uiPartsDict["support3"].position.Y = 46;
			content.uiPartsDict["PhysAtk"].position.X = col1 - 1;
			content.uiPartsDict["PhysAtk"].position.Y = 64;
			content.uiPartsDict["PhysAtk"].textPosition.X = 16;
			content.uiPartsDict["MagAtk"].position.X = col1x - 2;
			content.uiPartsDict["MagAtk"].position.Y = 64;
			content.uiPartsDict["MagAtk"].textPosition.X = 16;
			content.uiPartsDict["PhysEva"].position.X = col2x - 4;
			content.uiPartsDict["PhysEva"].position.Y = 64;
			content.uiPartsDict["PhysEva"].textPosition.X = 16;
			content.uiPartsDict["moveDistance"].position.X = col3x + 4;
			content.uiPartsDict["moveDistance"].position.Y = 64;
			content.uiPartsDict["moveDistance"].textPosition.X = 16;


			// The boat group repeats the controllable, portrait and name parts under the same
			// names as content; each group is looked up through its own uiPartsDict, and the boat
			// portrait stays at y 12 because no move follows for it.
			content_boat.addUIPart(new UIActorContent("controllable", Game1.currentGameState.playerActorID, "controllable", new Vector2(0, 0)));

			//First part of char screen. Basics.
			content_boat.addUIPart(new UIActorContent("portrait", Game1.currentGameState.playerActorID, "portrait_noHighlight", new Vector2(6, 12)));
			content_boat.addUIPart(new UIActorContent("name", Game1.currentGameState.playerActorID, "name", new Vector2(42, 01), Globals.UI_textColor));
			content_boat.uiPartsDict["name"].font = "DPComic";
			content_boat.uiPartsDict["name"].textDropShadow = true;
			content_boat.uiPartsDict["name"].textDropShadowColor = Globals.UI_parchmentDark;


			//Health bar.
			content_boat.addUIPart(new UIActorContent("HPBar", Game1.currentGameState.playerActorID, "HPBar", new Vector2(48, 20), Color.White));
			// No yOffset is applied in the boat group: HPBar is at y 20 and CrewBar at 34, with HP
			// numbers at y 16 and crew numbers at y 30, in the same x 40 and x 79 columns as the
			// character group.
			content_boat.addUIPart(new UIActorContent("CrewBar", Game1.currentGameState.playerActorID, "CrewBar", new Vector2(48, 34), Color.White));
			content_boat.addUIPart(new UIActorContent("TrueHPMax", Game1.currentGameState.playerActorID, "HiddenTrueHPMax", new Vector2(100, 16), Color.Black));
			content_boat.addUIPart(new UIActorContent("HP", Game1.currentGameState.playerActorID, "HP", new Vector2(40, 16), Color.Black));
			content_boat.addUIPart(new UIActorContent("HPMax", Game1.currentGameState.playerActorID, "HPMax", new Vector2(79, 16), Color.Black));
			content_boat.addUIPart(new UIActorContent("CrewHP", Game1.currentGameState.playerActorID, "CrewHP", new Vector2(40, 30), Color.Black));
			content_boat.addUIPart(new UIActorContent("CrewHPMax", Game1.currentGameState.playerActorID, "CrewHPMax", new Vector2(79, 30), Color.Black));
			// moveDistance, downwind and upwind share y 62 at x 2, 33 and 64, while cargo and
			// crewCurrentAndMin sit above them at y 44.
			content_boat.addUIPart(new UIActorContent("moveDistance", Game1.currentGameState.playerActorID, "moveDistance", new Vector2(2, 62), Color.Black));
			content_boat.addUIPart(new UIActorContent("downwind", Game1.currentGameState.playerActorID, "downwind", new Vector2(33, 62), Color.Black));
			content_boat.addUIPart(new UIActorContent("upwind", Game1.currentGameState.playerActorID, "upwind", new Vector2(64, 62), Color.Black));
			content_boat.addUIPart(new UIActorContent("cargo", Game1.currentGameState.playerActorID, "cargo", new Vector2(40, 44), Color.Black));
			content_boat.addUIPart(new UIActorContent("crewCurrentAndMin", Game1.currentGameState.playerActorID, "crewCurrentAndMin", new Vector2(85, 44), Color.Black));
			// The settings below look up inventory_0 through inventory_5 by name, so this helper
			// has to add content_boat parts under those names before those lookups run.
			setup_UIActorContent_inventory(ref content_boat, "inventory", Game1.currentGameState.playerActorID, new Vector2(14, 86), 2, "invSlotIcon_cannon", 6, true, 1);

			//Support.
			content_boat.addUIPart(new UIActorContent("support1", "", "support", new Vector2(10, 90)));
			((UIActorContent)content_boat.uiPartsDict["support1"]).IDnum = 0;
			((UIActorContent)content_boat.uiPartsDict["support1"]).value = Game1.currentGameState.playerActorID;
			((UIActorContent)content_boat.uiPartsDict["support1"]).canBePointedAtByButtonCursor = false;
			// The boat has a single support slot at (10, 90) with IDnum 0, drawn at 32 by 32,
			// twice the size of each character support slot; its cursor flag is set false here and
			// true again below.
			content_boat.uiPartsDict["support1"].size = new Vector2(32, 32);

			// In the boat group every part that gets a cursor flag is made reachable, including HP
			// and CrewHP, unlike the HP label in the character group.
			content_boat.uiPartsDict["portrait"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["HP"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["CrewHP"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["cargo"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["crewCurrentAndMin"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["moveDistance"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["downwind"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["upwind"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["support1"].canBePointedAtByButtonCursor = true;
			// Each of the six inventory slots can be reached by the button cursor in normal mode,
			// but not from item mode, and none lets the cursor switch into item mode in any
			// direction.
			content_boat.uiPartsDict["inventory_0"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_0"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_0"].canButtonCursorToItemMode_anyDirection = false;
			content_boat.uiPartsDict["inventory_1"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_1"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_1"].canButtonCursorToItemMode_anyDirection = false;
			content_boat.uiPartsDict["inventory_2"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_2"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_2"].canButtonCursorToItemMode_anyDirection = false;
			content_boat.uiPartsDict["inventory_3"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_3"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_3"].canButtonCursorToItemMode_anyDirection = false;
			content_boat.uiPartsDict["inventory_4"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_4"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_4"].canButtonCursorToItemMode_anyDirection = false;
			content_boat.uiPartsDict["inventory_5"].canBePointedAtByButtonCursor = true;
			content_boat.uiPartsDict["inventory_5"].canBePointedAtByButtonCursorFromItemMode = false;
			content_boat.uiPartsDict["inventory_5"].canButtonCursorToItemMode_anyDirection = false;
		}
    }
}
