/*
 * Moves values between the game's editor and options windows and the live game state.
 * saveTriggerChanges copies the trigger-builder fields into currentTrigger, updating its effects
 * and tasks by row index or appending new ones, and uses refreshTaskTypeInfo to relabel each task
 * row from Data.taskTypeInfo. refreshOptionsWindow fills the options page from Globals,
 * SoundManager, Game1 and ControlsManager. saveOptionsSettings does the reverse and then writes
 * config.ini and keybinds.ini. The two revert methods delete an ini file, load the shipped
 * default, refresh the window and save again, and applyResolution only queues a display change on
 * Game1 fields.
 */
#define USE65LIMITCSVS //see ControlsManager.cs

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Tactics.UI;
using System.Linq.Expressions;


namespace Tactics
{
	#region Input Manager
	public sealed partial class InputManager
	{
		#region trigger stuff
		/// <summary>
		/// Looks up the task type for effectID; TryGetValue leaves r null when the ID is unknown.
		/// Known types relabel both data tooltips and the four boolean buttons, then show the first
		/// showThisManyBoolButtons of them: 2 shows b1 and b2 and keeps b3 and b4 hidden, any value
		/// below 1 shows none, and any value above 4 shows all four. Unknown IDs hide all four,
		/// reset the data tooltip titles to generic text and leave the button text and tooltips as
		/// they were.
		/// </summary>
		private void refreshTaskTypeInfo(UIGroup g, string effectID)
		{
			TaskTypeInfo r = null;
			Data.taskTypeInfo.TryGetValue(effectID, out r);

			// All four are hidden first, so a row that switches to a type with fewer buttons does
			// not keep extra ones visible from its previous type.
			g.uiPartsDict["b1"].visible = false;
			g.uiPartsDict["b2"].visible = false;
			g.uiPartsDict["b3"].visible = false;
			g.uiPartsDict["b4"].visible = false;
			if (r != null)
			{
				g.uiPartsDict["data1"].tooltipTitle = r.data1Text;
				g.uiPartsDict["data2"].tooltipTitle = r.data2Text;
				g.uiPartsDict["b1"].text = r.b1Name;
				g.uiPartsDict["b2"].text = r.b2Name;
				g.uiPartsDict["b3"].text = r.b3Name;
				g.uiPartsDict["b4"].text = r.b4Name;
				g.uiPartsDict["b1"].tooltip = r.b1Description;
				g.uiPartsDict["b2"].tooltip = r.b2Description;
				g.uiPartsDict["b3"].tooltip = r.b3Description;
				g.uiPartsDict["b4"].tooltip = r.b4Description;
				if (r.showThisManyBoolButtons >= 1) g.uiPartsDict["b1"].visible = true;
				if (r.showThisManyBoolButtons >= 2) g.uiPartsDict["b2"].visible = true;
				if (r.showThisManyBoolButtons >= 3) g.uiPartsDict["b3"].visible = true;
				if (r.showThisManyBoolButtons >= 4) g.uiPartsDict["b4"].visible = true;
			}
			else
			{
				g.uiPartsDict["data1"].tooltipTitle = "data1";
				g.uiPartsDict["data2"].tooltipTitle = "data2";
			}
		}
		/// <summary>
		/// Does nothing when no trigger is being edited. Numeric fields go through int.Parse and
		/// float.Parse with no catch here, so non-numeric text throws partway through, after the
		/// earlier fields have already been written to currentTrigger.
		/// </summary>
		public void saveTriggerChanges()
		{
			if (currentTrigger == null) return;
			//save everything to currentTrigger
			currentTrigger.numID = int.Parse(buildTriggerWindow.uiPartsDict["triggerIDnum"].text);
			currentTrigger.aliasID = buildTriggerWindow.uiPartsDict["aliasID"].text;
			currentTrigger.onlyExecuteOnce = ((UICheckbox)buildTriggerWindow.uiPartsDict["happensOnce"]).check;

			// The element list is rebuilt from scratch on every save from a comma-separated list
			// of Element names.
			currentTrigger.triggeredByElement.Clear();
			string s = buildTriggerWindow.uiPartsDict["triggerElement"].text;
			Game1.regexSpace.Replace(s, "");
			string[] ss = s.Split(',');
			foreach (string x in ss) {
				Element e = Element.none;
				// On the first name that does not parse, the text box is reset to "none" and the
				// list is cleared. For example, "fire,foo" ends up as an empty list, not as a list
				// holding only the valid name.
				if (!Enum.TryParse(x, out e))
				{
					buildTriggerWindow.uiPartsDict["triggerElement"].text = "none";
					currentTrigger.triggeredByElement.Clear();
					break;
				}
				currentTrigger.triggeredByElement.Add((Element)Enum.Parse(typeof(Element), x));
			}

			currentTrigger.triggerOnPlayerActorOnly = ((UICheckbox)buildTriggerWindow.uiPartsDict["playerOnly"]).check;
			currentTrigger.triggerImmediatelyOnEnteringZone = ((UICheckbox)buildTriggerWindow.uiPartsDict["happensOnZoneEntry"]).check;
			currentTrigger.travelModeOnly = ((UICheckbox)buildTriggerWindow.uiPartsDict["travelModeOnly"]).check;
			currentTrigger.triggerForEveryStepInArea = ((UICheckbox)buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"]).check;
			currentTrigger.disableOnZoneEntry = ((UICheckbox)buildTriggerWindow.uiPartsDict["disableOnZoneEntry"]).check;

			currentTrigger.reqFormula.formulaString = buildTriggerWindow.uiPartsDict["fReq"].text;


			// Walks row slots 0 to 98 of both grids in one pass, so each grid must hold at least
			// 99 parts whenever it is visible. Rows are read only while both the grid and the row
			// are visible, and nothing here removes list entries, so effects or tasks beyond the
			// visible rows stay on the trigger.
			for (int i = 0; i < 99; i++)
			{
				//========== TriggerEffects ========
				if (buildTriggerEffectGrid.visible) if (buildTriggerEffectGrid.uiParts[i].visible)
					{
						UIGroup g = (UIGroup)buildTriggerEffectGrid.uiParts[i];
						string effectID = g.uiPartsDict["effectID"].text;

						string sValue = g.uiPartsDict["sValue"].text;
						string sValue2 = g.uiPartsDict["sValue2"].text;

						float fValue = float.Parse(g.uiPartsDict["fValue"].text);

						int xValue = int.Parse(g.uiPartsDict["xValue"].text);
						int yValue = int.Parse(g.uiPartsDict["yValue"].text);

						float delay = float.Parse(g.uiPartsDict["delay"].text);

						bool bValue1 = ((UICheckbox)g.uiPartsDict["bValue1"]).check;
						bool bValue2 = ((UICheckbox)g.uiPartsDict["bValue2"]).check;

						string fReq = g.uiPartsDict["fReq"].text;

						// Row i updates list entry i in place when it exists and appends
						// otherwise. With two existing effects, a hidden row 2 and a visible row
						// 3, row 3 is appended at list index 2.
						if (i < currentTrigger.triggerEffects.Count)
						{
							currentTrigger.triggerEffects[i].effectID = effectID;
							currentTrigger.triggerEffects[i].sValue = sValue;
							currentTrigger.triggerEffects[i].sValue2 = sValue2;
							currentTrigger.triggerEffects[i].fValue = fValue;
							currentTrigger.triggerEffects[i].xValue = xValue;
							currentTrigger.triggerEffects[i].yValue = yValue;
							currentTrigger.triggerEffects[i].bValue1 = bValue1;
							currentTrigger.triggerEffects[i].bValue2 = bValue2;
							currentTrigger.triggerEffects[i].delay = delay;
							currentTrigger.triggerEffects[i].fReq = fReq;
						}
						else currentTrigger.triggerEffects.Add(new TriggerEffect(effectID, sValue, sValue2, fValue, xValue, yValue, bValue1, bValue2, delay, fReq));
					}

				//=========== TriggerTasks ==========
				if (buildTriggerTaskGrid.visible) if (buildTriggerTaskGrid.uiParts[i].visible)
					{
						// Task rows follow the same update-or-append rule as effect rows, but with
						// two text data fields and four flags.
						UIGroup g = (UIGroup)buildTriggerTaskGrid.uiParts[i];
						string effectID = g.uiPartsDict["effectID"].text;
						string data1 = g.uiPartsDict["data1"].text;
						string data2 = g.uiPartsDict["data2"].text;


						//automatically refresh the tooltip the user sees for the 4 booleans
						refreshTaskTypeInfo(g, effectID);



						// The checkbox values are read whether or not refreshTaskTypeInfo just
						// made them visible, so hidden flags still save their last checked state.
						bool b1 = ((UICheckbox)g.uiPartsDict["b1"]).check;
						bool b2 = ((UICheckbox)g.uiPartsDict["b2"]).check;
						bool b3 = ((UICheckbox)g.uiPartsDict["b3"]).check;
						bool b4 = ((UICheckbox)g.uiPartsDict["b4"]).check;
						float delay = float.Parse(g.uiPartsDict["delay"].text);

						string fReq = g.uiPartsDict["fReq"].text;




						// As with effects, index i is the row slot and not a position in
						// triggerTasks, so gaps left by hidden rows shift appended tasks forward.
						if (i < currentTrigger.triggerTasks.Count)
						{
							currentTrigger.triggerTasks[i].effectID = effectID;
							currentTrigger.triggerTasks[i].data1 = data1;
							currentTrigger.triggerTasks[i].data2 = data2;
							currentTrigger.triggerTasks[i].delay = delay;
							currentTrigger.triggerTasks[i].fReq = fReq;
							currentTrigger.triggerTasks[i].b1 = b1;
							currentTrigger.triggerTasks[i].b2 = b2;
							currentTrigger.triggerTasks[i].b3 = b3;
							currentTrigger.triggerTasks[i].b4 = b4;
						}
						else currentTrigger.triggerTasks.Add(new TriggerTask(effectID, data1, data2, delay, b1, b2, b3, b4, fReq));
					}
			}
		}

		#endregion trigger stuff

		/// <summary>
		/// Queues the page-turn effect at a fixed offset of (-94, -38) from the journal window,
		/// forward or reversed, plus an arrow effect placed at the prevBtn part's offset inside the
		/// window. Visual effects only run with intense visual effects enabled. The sound depends
		/// only on playSound.
		/// </summary>
		public void animateJournal(bool pageForward = true, bool playSound = true, bool showArrows = true)
		{
			if (Globals.IntenseVisualEffectsEnabled)
			{
				if (pageForward) {
					Camera.addFXtoQueue("journalTurnPage", "White", journalWindow.position + new Vector2(-94, -38), true, -1, 0f);
					if (showArrows) Camera.addFXtoQueue("journalArrowBtn_prev", "White", journalWindow.position + journalWindow.uiPartsDict["prevBtn"].position, true, -1, 0f);
				}
				else {
					Camera.addFXtoQueue("journalTurnPage_reverse", "White", journalWindow.position + new Vector2(-94, -38), true, -1, 0f);
					if (showArrows) Camera.addFXtoQueue("journalArrowBtn_prev", "White", journalWindow.position + journalWindow.uiPartsDict["prevBtn"].position, true, -1, 0f);
				}
			}
			// The sound plays even when visual effects are disabled, so page turns still give
			// feedback.
			if (playSound) SoundManager.I.playSound("sfx_pageFlip");
		}


		/// <summary>
		/// Resets anyOptionChanged, optionally opens the options window in place of the save and
		/// Esc menus, styles the two tab buttons, and then copies every current setting into its
		/// control. Called with false, it only refreshes the contents of a window that may already
		/// be open.
		/// </summary>
		private void refreshOptionsWindow(bool makeVisible = true)
		{
			anyOptionChanged = false;

			if (makeVisible)
			{
				// The cursor is moved to the settings tab only when the window was closed, so
				// refreshing an open window keeps the player's cursor where it is.
				if (!optionsWindow.visible)
				{
					pointButtonCursorAt(optionsWindow, "showSettings");
					keybindsGrid.scrollTo(0); //without this, returning to page 1 would keep page 2's scroll position, which could leave the grid with AnchorPoint.Center covering up all the buttons that fit with AnchorPoint.TopLeft
				}
				saveMenuWindow.visible = false;
				setEscMenuVisibility(true, false);
				optionsWindow.visible = true;
				escMenuWindow.visible = false;
				UIManager.I.bringWindowToFront("options");
			}


			// Both tab buttons are first reset to their clickable look. The branch below then
			// greys out the tab of the page already shown and points the (0, 1) direction of both
			// tabs at the first control of that page.
			optionsWindow.uiPartsDict["showSettings"].textDropShadow = true;
			optionsWindow.uiPartsDict["showKeybinds"].textDropShadow = true;
			optionsWindow.uiPartsDict["showSettings"].interactive = true;
			optionsWindow.uiPartsDict["showKeybinds"].interactive = true;
			((Button)optionsWindow.uiPartsDict["showSettings"]).upColor_text = Globals.UI_textColor;
			((Button)optionsWindow.uiPartsDict["showKeybinds"]).upColor_text = Globals.UI_textColor;


			if (options_settings.visible)
			{
				optionsWindow.uiPartsDict["showSettings"].textDropShadow = false; //deactivate it if we're already on the page
				optionsWindow.uiPartsDict["showSettings"].interactive = false;
				((Button)optionsWindow.uiPartsDict["showSettings"]).upColor_text = Color.White;
				optionsWindow.uiPartsDict["showSettings"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = options_settings.uiPartsDict["fullscreen"];
				optionsWindow.uiPartsDict["showKeybinds"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = options_settings.uiPartsDict["fullscreen"];
			}
			else
			{
				optionsWindow.uiPartsDict["showSettings"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = keybindsGrid.uiParts[0];
				optionsWindow.uiPartsDict["showKeybinds"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0, 1)] = keybindsGrid.uiParts[0];
				optionsWindow.uiPartsDict["showKeybinds"].textDropShadow = false; //deactivate it if we're already on the page
				optionsWindow.uiPartsDict["showKeybinds"].interactive = false;
				((Button)optionsWindow.uiPartsDict["showKeybinds"]).upColor_text = Color.White;
			}



			//fill options menu with current values
			if (Game1.isFullscreen)
			{
				// Fullscreen shows the back-buffer size. Windowed mode shows the monitor
				// rectangle's size instead.
				options_settings.uiPartsDict["resolutionX"].text = Game1.graphics.PreferredBackBufferWidth.ToString();
				options_settings.uiPartsDict["resolutionY"].text = Game1.graphics.PreferredBackBufferHeight.ToString();
			}
			else
			{
				options_settings.uiPartsDict["resolutionX"].text = Game1.monitorRectangle.Width.ToString();
				options_settings.uiPartsDict["resolutionY"].text = Game1.monitorRectangle.Height.ToString();
			}

			((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check = Game1.isFullscreen;
			// i means fullscreen and b means borderless. The borderless box only appears in
			// fullscreen, and the resolution fields only appear in fullscreen that is not
			// borderless. The apply button moves from X 222 to 472 to sit beside those fields when
			// they are shown.
			bool i = ((UICheckbox)options_settings.uiPartsDict["fullscreen"]).check;
			((UICheckbox)options_settings.uiPartsDict["borderless"]).visible = i;
			((UICheckbox)options_settings.uiPartsDict["borderless"]).check = Game1.useBorderlessFullscreen;
			bool b = ((UICheckbox)options_settings.uiPartsDict["borderless"]).check;
			options_settings.uiPartsDict["resolutionX"].visible = i && !b;
			options_settings.uiPartsDict["resX"].visible = i && !b;
			options_settings.uiPartsDict["resolutionY"].visible = i && !b;
			if (i && !b) {
				options_settings.uiPartsDict["applyResolution"].position.X = 472;
			}
			else options_settings.uiPartsDict["applyResolution"].position.X = 222;

			((UICheckbox)options_settings.uiPartsDict["intenseVisuals"]).check = Globals.IntenseVisualEffectsEnabled;
			((UICheckbox)options_settings.uiPartsDict["dyslexicFont"]).check = Globals.DyslexicFontMode;
			((UICheckbox)options_settings.uiPartsDict["retroVisuals"]).check = Globals.RetroVisualsMode;
			((UICheckbox)options_settings.uiPartsDict["colorblind"]).check = Globals.ColorblindAdjustments;
			((UICheckbox)options_settings.uiPartsDict["PauseOnLossOfFocus"]).check = Globals.PauseOnLossOfFocus;
			((UICheckbox)options_settings.uiPartsDict["DoubleCursorSize"]).check = Globals.cursorScale == 2;
			((UICheckbox)options_settings.uiPartsDict["prioritizeKeyboardControls"]).check = Globals.prioritizeKeyboardControls;
			((UICheckbox)options_settings.uiPartsDict["timedHitsMode"]).check = Globals.timedHitsMode;

			// Master volume is shown times 100, and sound and music volume times 200. A
			// musicVolume of 0.5 shows as "100". saveOptionsSettings divides by the same factors,
			// so the text round-trips.
			options_settings.uiPartsDict["masterVolume"].text = (SoundManager.I.masterVolume * 100).ToString();
			options_settings.uiPartsDict["soundVolume"].text = (SoundManager.I.soundVolume * 200).ToString();
			options_settings.uiPartsDict["musicVolume"].text = (SoundManager.I.musicVolume * 200).ToString();
			((UISlider)options_settings.uiPartsDict["slider_masterVolume"]).num = SoundManager.I.masterVolume * 100;
			((UISlider)options_settings.uiPartsDict["slider_soundVolume"]).num = SoundManager.I.soundVolume * 200;
			((UISlider)options_settings.uiPartsDict["slider_musicVolume"]).num = SoundManager.I.musicVolume * 200;
			// Reapplies the song volume from the texts just written, converting them back with the
			// same 200 and 100 divisors.
			SoundManager.I.changeSongVolume(float.Parse(options_settings.uiPartsDict["musicVolume"].text) / 200, float.Parse(options_settings.uiPartsDict["masterVolume"].text) / 100);

			((UICheckbox)options_settings.uiPartsDict["easiestMode"]).check = Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_EASIEST_MODE;
			((UICheckbox)options_settings.uiPartsDict["easyMode"]).check = Globals.enemyStatsMultiplier == 0.7f;
			((UICheckbox)options_settings.uiPartsDict["normalMode"]).check = Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_NORMAL_MODE;
			((UICheckbox)options_settings.uiPartsDict["hardMode"]).check = Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_HARD_MODE;
			((UICheckbox)options_settings.uiPartsDict["hardestMode"]).check = Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_HARDER_MODE;
			((UICheckbox)options_settings.uiPartsDict["hardestMode2"]).check = Globals.enemyStatsMultiplier == Globals.ENEMY_STATS_MULTIPLIER_HARDEST_MODE;

			((UICheckbox)options_settings.uiPartsDict["easiestAI"]).check = Globals.AIMaxTimePerTurnSpeedupMod == Globals.AI_MAX_TIME_PER_TURN_MOD_EASIEST_AI;
			((UICheckbox)options_settings.uiPartsDict["easyAI"]).check = Globals.AIMaxTimePerTurnSpeedupMod == Globals.AI_MAX_TIME_PER_TURN_MOD_EASY_AI;
			((UICheckbox)options_settings.uiPartsDict["normalAI"]).check = Globals.AIMaxTimePerTurnSpeedupMod == Globals.AI_MAX_TIME_PER_TURN_MOD_NORMAL_AI;
			((UICheckbox)options_settings.uiPartsDict["hardAI"]).check = Globals.AIMaxTimePerTurnSpeedupMod == Globals.AI_MAX_TIME_PER_TURN_MOD_HARD_AI;
			((UICheckbox)options_settings.uiPartsDict["hardestAI"]).check = Globals.AIMaxTimePerTurnSpeedupMod == Globals.AI_MAX_TIME_PER_TURN_MOD_HARDEST_AI;

			((UICheckbox)options_settings.uiPartsDict["easiestModeS"]).check = Globals.travelDifficulty == 0;
			((UICheckbox)options_settings.uiPartsDict["easyModeS"]).check = Globals.travelDifficulty == 1;
			((UICheckbox)options_settings.uiPartsDict["normalModeS"]).check = Globals.travelDifficulty == 2;
			((UICheckbox)options_settings.uiPartsDict["hardModeS"]).check = Globals.travelDifficulty == 3;
			((UICheckbox)options_settings.uiPartsDict["hardestModeS"]).check = Globals.travelDifficulty == 4;

			((UICheckbox)options_settings.uiPartsDict["easiestSave"]).check = Globals.canSaveOutsidePort;
			((UICheckbox)options_settings.uiPartsDict["easySave"]).check = !Globals.canSaveOutsidePort;

			// These extra options are shown only after extraOptionsUnlocked is set.
			options_settings.uiPartsDict["hardestMode2"].visible = Globals.extraOptionsUnlocked;
			options_settings.uiPartsDict["retroVisuals"].visible = false; //retro visuals mode is broken
			options_settings.uiPartsDict["timedHitsMode"].visible = Globals.extraOptionsUnlocked;
			// The XP multiplier is shown as a percent: 1.5 displays as "150".
			options_settings.uiPartsDict["XPmult"].text = (Globals.playerXPMultiplier * 100).ToString();
			options_settings.uiPartsDict["XPmult"].visible = Globals.extraOptionsUnlocked;
			options_settings.uiPartsDict["XPmultP"].visible = Globals.extraOptionsUnlocked;
			// The multi-press time is stored in seconds and shown in milliseconds: 0.25 displays
			// as "250". Dialog speed below is a percent like XP.
			options_settings.uiPartsDict["doubleClickSpeed"].text = (Globals.controls_multiPressMaximumTime * 1000).ToString();
			options_settings.uiPartsDict["combatCameraSpeed"].text = Globals.cameraSpeed_combat.ToString();
			options_settings.uiPartsDict["dialogSpeed"].text = (Globals.dialogSpeedMult * 100).ToString();


			// For each named command, writes its current key string into the grid label whose key
			// is the command's display name plus "_kb".
			foreach (string s in Data.keybindingNames.Keys)
			{
				string str = ControlsManager.I.getKeyStringOfCommand(s);
				keybindsGrid.uiPartsDict[Data.keybindingNames[s] + "_kb"].text = str;
			}
		}


		/// <summary>
		/// Copies every control back into Globals, SoundManager and Game1, then refreshes actor
		/// stats, writes both ini files and refreshes the keybinding info. It throws if any volume
		/// field is not numeric.
		/// </summary>
		private void saveOptionsSettings()
		{
			Globals.IntenseVisualEffectsEnabled = ((UICheckbox)options_settings.uiPartsDict["intenseVisuals"]).check;
			Globals.RetroVisualsMode = ((UICheckbox)options_settings.uiPartsDict["retroVisuals"]).check;
			Globals.DyslexicFontMode = ((UICheckbox)options_settings.uiPartsDict["dyslexicFont"]).check;
			Game1.useBorderlessFullscreen = ((UICheckbox)options_settings.uiPartsDict["borderless"]).check;

			Globals.ColorblindAdjustments = ((UICheckbox)options_settings.uiPartsDict["colorblind"]).check;
			Globals.PauseOnLossOfFocus = ((UICheckbox)options_settings.uiPartsDict["PauseOnLossOfFocus"]).check;
			Globals.prioritizeKeyboardControls = ((UICheckbox)options_settings.uiPartsDict["prioritizeKeyboardControls"]).check;
			Globals.timedHitsMode = ((UICheckbox)options_settings.uiPartsDict["timedHitsMode"]).check;
			// The cursor scale is set to 1, or to 2 when the checkbox is ticked.
			// refreshOptionsWindow ticks the box only for an exact 2.
			bool DoubleCursorSize = ((UICheckbox)options_settings.uiPartsDict["DoubleCursorSize"]).check;
			Globals.cursorScale = 1f;
			if (DoubleCursorSize) Globals.cursorScale = 2;


			// These divisors undo the 100 and 200 display factors: "100" in soundVolume becomes
			// 0.5.
			SoundManager.I.masterVolume = float.Parse(options_settings.uiPartsDict["masterVolume"].text) / 100;
			SoundManager.I.soundVolume = float.Parse(options_settings.uiPartsDict["soundVolume"].text) / 200;
			SoundManager.I.musicVolume = float.Parse(options_settings.uiPartsDict["musicVolume"].text) / 200;
			SoundManager.I.changeSongVolume(SoundManager.I.musicVolume, SoundManager.I.masterVolume);


			// The difficulty boxes are tested in order and each overwrites the same globals, so if
			// several were ticked the last one wins. If none is ticked, the previous values stay.
			// Only hardestMode2 turns ruin mode on. Every other choice turns it off.
			if (((UICheckbox)options_settings.uiPartsDict["easiestMode"]).check)
			{
				Globals.enemyStatsMultiplier = Globals.ENEMY_STATS_MULTIPLIER_EASIEST_MODE;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_EASIEST_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_EASIEST_MODE;
				Globals.ruinModeOn = false;
			}
			if (((UICheckbox)options_settings.uiPartsDict["easyMode"]).check)
			{
				Globals.enemyStatsMultiplier = 0.7f;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_EASY_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_EASY_MODE;
				Globals.ruinModeOn = false;
			}
			if (((UICheckbox)options_settings.uiPartsDict["normalMode"]).check)
			{
				Globals.enemyStatsMultiplier = Globals.ENEMY_STATS_MULTIPLIER_NORMAL_MODE;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_NORMAL_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_NORMAL_MODE;
				Globals.ruinModeOn = false;
			}
			if (((UICheckbox)options_settings.uiPartsDict["hardMode"]).check)
			{
				Globals.enemyStatsMultiplier = Globals.ENEMY_STATS_MULTIPLIER_HARD_MODE;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_HARD_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_HARD_MODE;
				Globals.ruinModeOn = false;
			}
			if (((UICheckbox)options_settings.uiPartsDict["hardestMode"]).check)
			{
				Globals.enemyStatsMultiplier = Globals.ENEMY_STATS_MULTIPLIER_HARDER_MODE;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_HARDER_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_HARDER_MODE;
				Globals.ruinModeOn = false;
			}
			if (((UICheckbox)options_settings.uiPartsDict["hardestMode2"]).check)
			{
				Globals.enemyStatsMultiplier = Globals.ENEMY_STATS_MULTIPLIER_HARDEST_MODE;
				Globals.enemySpawnPowerMod = Globals.ENEMY_SPAWNMOD_HARDEST_MODE;
				Globals.playerBonusMove = Globals.PLAYER_MOVE_BONUS_HARDEST_MODE;
				Globals.ruinModeOn = true;				
			}

			// The AI boxes use the same last-one-wins pattern, setting both the per-turn time
			// modifier and the plan rating threshold.
			if (((UICheckbox)options_settings.uiPartsDict["easiestAI"]).check)
			{
				Globals.AIMaxTimePerTurnSpeedupMod = Globals.AI_MAX_TIME_PER_TURN_MOD_EASIEST_AI;
				Globals.AIPlan_ratingThresholdMod = Globals.AI_PLAN_RATING_THRESHOLD_MOD_EASIEST_AI;
			}
			if (((UICheckbox)options_settings.uiPartsDict["easyAI"]).check)
			{
				Globals.AIMaxTimePerTurnSpeedupMod = Globals.AI_MAX_TIME_PER_TURN_MOD_EASY_AI;
				Globals.AIPlan_ratingThresholdMod = Globals.AI_PLAN_RATING_THRESHOLD_MOD_EASY_AI;
			}
			if (((UICheckbox)options_settings.uiPartsDict["normalAI"]).check)
			{
				Globals.AIMaxTimePerTurnSpeedupMod = Globals.AI_MAX_TIME_PER_TURN_MOD_NORMAL_AI;
				Globals.AIPlan_ratingThresholdMod = Globals.AI_PLAN_RATING_THRESHOLD_MOD_NORMAL_AI;
			}
			if (((UICheckbox)options_settings.uiPartsDict["hardAI"]).check)
			{
				Globals.AIMaxTimePerTurnSpeedupMod = Globals.AI_MAX_TIME_PER_TURN_MOD_HARD_AI;
				Globals.AIPlan_ratingThresholdMod = Globals.AI_PLAN_RATING_THRESHOLD_MOD_HARD_AI;
			}
			if (((UICheckbox)options_settings.uiPartsDict["hardestAI"]).check)
			{
				Globals.AIMaxTimePerTurnSpeedupMod = Globals.AI_MAX_TIME_PER_TURN_MOD_HARDEST_AI;
				Globals.AIPlan_ratingThresholdMod = Globals.AI_PLAN_RATING_THRESHOLD_MOD_HARDEST_AI;
			}


			// Travel difficulty runs from 0 (easiest) to 4 (hardest), with the same last-wins
			// order and no change when nothing is ticked.
			if (((UICheckbox)options_settings.uiPartsDict["easiestModeS"]).check) Globals.travelDifficulty = 0;
			if (((UICheckbox)options_settings.uiPartsDict["easyModeS"]).check) Globals.travelDifficulty = 1;
			if (((UICheckbox)options_settings.uiPartsDict["normalModeS"]).check) Globals.travelDifficulty = 2;
			if (((UICheckbox)options_settings.uiPartsDict["hardModeS"]).check) Globals.travelDifficulty = 3;
			if (((UICheckbox)options_settings.uiPartsDict["hardestModeS"]).check) Globals.travelDifficulty = 4;


			// The two save boxes map to one flag, and if both are ticked the second leaves it
			// false.
			if (((UICheckbox)options_settings.uiPartsDict["easiestSave"]).check)
			{
				Globals.canSaveOutsidePort = true;
			}
			if (((UICheckbox)options_settings.uiPartsDict["easySave"]).check)
			{
				Globals.canSaveOutsidePort = false;
			}



			// An empty field keeps the current value. Otherwise the percent is divided by 100, so
			// "150" becomes 1.5.
			if (options_settings.uiPartsDict["XPmult"].text != "") Globals.playerXPMultiplier = (float.Parse(options_settings.uiPartsDict["XPmult"].text)) / 100; 

			// Milliseconds are converted back to seconds: "250" becomes 0.25.
			if (options_settings.uiPartsDict["doubleClickSpeed"].text != "") Globals.controls_multiPressMaximumTime = (float.Parse(options_settings.uiPartsDict["doubleClickSpeed"].text)) / 1000; 
			if (options_settings.uiPartsDict["combatCameraSpeed"].text != "") Globals.cameraSpeed_combat = float.Parse(options_settings.uiPartsDict["combatCameraSpeed"].text);
			if (options_settings.uiPartsDict["dialogSpeed"].text != "") Globals.dialogSpeedMult = (float.Parse(options_settings.uiPartsDict["dialogSpeed"].text)) / 100;

			// Every actor in the current zone recomputes its stat modifiers, so a new difficulty
			// takes effect right away rather than on the next refresh.
			foreach (Actor a in ZoneManager.I.z.actors.Values)
			{
				a.refreshStatModifiers(true, true);
			}



			// Both files are rewritten on every save from the current game state's serializers, so
			// the keybinds file is updated even when only a setting changed.
			DataManager.writeFile(Data.filepath_Ini + "config.ini", Game1.currentGameState.ToGameSettingsString());
			DataManager.writeFile(Data.filepath_Ini + "keybinds.ini", Game1.currentGameState.ToKeybindsString());

			refreshUIKeybindingInfo();
		}

		/// <summary>
		/// Does not switch the display here. It records the current maximize state, fullscreen flag
		/// and window size, then stores the target on Game1 fields for later use. A resX or resY of
		/// 0 keeps that dimension of the current window, so applyResolution(true) goes fullscreen
		/// at the present window size.
		/// </summary>
		public void applyResolution(bool fullscreen, int resX = 0, int resY = 0)
		{
			//for the fullscreen removal crash only
			previousMaximize = Game1.isWindowMaximized();
			previousFullscreen = Game1.isFullscreen;
			previousResolution = Game1.getWindowSize();

			if (resX == 0) resX = (int)previousResolution.X;
			if (resY == 0) resY = (int)previousResolution.Y;

			if (fullscreen)
			{
				// Going fullscreen first unmaximizes and recenters the window before the target is
				// queued.
				Game1.unmaximizeWindow();
				Game1.recenterWindow();
			}

			Game1.shouldBeFullscreen = fullscreen;
			Game1.changeToDisplayWidth = resX;
			Game1.changeToDisplayHeight = resY;
		}

		/// <summary>
		/// Deletes the user config, loads the shipped default config and refreshes the window from
		/// it. debugMode is captured before and restored after, so the reset leaves it unchanged.
		/// The difficulty, AI, travel, save and XP controls are then forced to their normal
		/// choices, and saveOptionsSettings turns them into globals and a new config.ini.
		/// </summary>
		private void revertOptionsToDefault() 
		{
			bool prevDebugMode = Globals.debugMode;

			DataManager.deleteFile(Data.filepath_Ini + "config.ini");
			DataManager.loadTextFile("Content/default.config.ini");
			// The refresh has to come before the forced checkbox values below, since it would
			// overwrite them with the loaded settings.
			refreshOptionsWindow(true);

			Globals.debugMode = prevDebugMode;

			((UICheckbox)options_settings.uiPartsDict["easiestMode"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easyMode"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["normalMode"]).check = true;
			((UICheckbox)options_settings.uiPartsDict["hardMode"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["hardestMode"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["hardestMode2"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easiestAI"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easyAI"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["normalAI"]).check = true;
			((UICheckbox)options_settings.uiPartsDict["hardAI"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["hardestAI"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easiestSave"]).check = true;
			((UICheckbox)options_settings.uiPartsDict["easySave"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easiestModeS"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["easyModeS"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["normalModeS"]).check = true;
			((UICheckbox)options_settings.uiPartsDict["hardModeS"]).check = false;
			((UICheckbox)options_settings.uiPartsDict["hardestModeS"]).check = false;
			// "100" becomes an XP multiplier of 1.0 after saveOptionsSettings divides it by 100.
			options_settings.uiPartsDict["XPmult"].text = "100";

			saveOptionsSettings();
		}

		/// <summary>
		/// Every named command is unbound first, so the defaults are applied to an empty set of
		/// bindings rather than merged with the player's current ones. The default file is then
		/// loaded, shown and saved back to keybinds.ini.
		/// </summary>
		private void revertKeybindsToDefault()
		{
			foreach (string s in Data.keybindingNames.Keys) ControlsManager.I.unbindCommand(s);

			DataManager.deleteFile(Data.filepath_Ini + "keybinds.ini");
			DataManager.loadTextFile("Content/default.keybinds.ini"); //this must be the final version of the file, that you want to ship with!
			refreshOptionsWindow(true); //regenerates all the strings from Data.Keybinding class that are in ControlsManager.controllerMappings_keyboard and _pad
			saveOptionsSettings(); //saves keybinds.ini based on those strings
			// With a gamepad, the player moves by cursor, so the grid scrolls back to the top and
			// the cursor goes to the keybinds tab.
			if (ControlsManager.I.padInsteadOfKeyboard)
			{
				keybindsGrid.scrollTo(0);
				pointButtonCursorAt(optionsWindow, "showKeybinds");
			}
		}
	}
	#endregion InputManager
}
