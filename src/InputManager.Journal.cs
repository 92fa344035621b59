/*
 * Fills two windows from game data. The journal window shows the entry keys listed in
 * Game1.currentGameState.kj, each looked up in Data.journalEntries. The trigger-editing window
 * shows the fields of one Trigger. refreshJournal checks the current index and opens, positions
 * and raises the window. It then hides every optional part and turns back on those that fit: the
 * first half-page's text, rarity, category tab and sold mark, dialog-mode ask markers, a grid of
 * titles for category label pages, and a second half-page when two half-page entries sit side by
 * side. getJournalEntryIDNum maps an entry key back to its index in kj. assignTriggerToWindow
 * copies a trigger's settings into the editor's checkboxes and text fields and shows either its
 * task rows or its effect rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace Tactics {
	public sealed partial class InputManager {
		/// <summary>
		/// Redraws the journal page at currentJournalEntryNum. The optional arguments control
		/// whether the window is opened, a jump to another index, whether the second half-page is
		/// drawn, whether the button cursor may rest on the window, and whether navigation and tab
		/// buttons are hidden. The entry key is checked at the top using the old index, and
		/// goToEntryNum is only applied further down, so the key is checked again before its text
		/// is used.
		/// </summary>
		public void refreshJournal( bool makeVisible=true, int goToEntryNum=-1, bool manuallyChangedEntries=true, bool displayBothEntries=true, bool disableButtonCursorOnJournal=false, bool hideAllBtns=false ) {
			// With no journal entries nothing is shown and the window state is left untouched.
			if( Game1.currentGameState.kj.Count == 0 )
				return;
			// An index past the end falls back to the first entry; for example, with 3 entries and
			// index 3 it becomes 0.
			if( Game1.currentGameState.kj.Count <= currentJournalEntryNum )
				currentJournalEntryNum = 0;

			I.journalWindow.interactive = true;
			// The key must exist in Data.journalEntries; otherwise a debug error is logged and the
			// method stops with only interactive already set.
			string entry = Game1.currentGameState.kj[currentJournalEntryNum];
			if( !Data.journalEntries.ContainsKey( entry ) ) {
				Game1.debug_error( "No such journal entry as "+entry );
				return;
			}

			// These steps run only when the call opens a hidden window, not on a refresh of an
			// open one.
			if( makeVisible && !journalWindow.visible) {
				SoundManager.I.playSound("sfx_cloth2", 1, 0, 0, false);
				journalWindow.visible = true;
				returnToExamineModeAfterClosingJournal = false;
				// The flag to return to examine mode is set only when the cursor is allowed on the
				// journal and the last input came from a gamepad.
				if( !disableButtonCursorOnJournal ) {
					pointButtonCursorAt( journalWindow, "itemBtn", true );
					if( ControlsManager.I.lastInteractionWasPad )
						returnToExamineModeAfterClosingJournal = true;
				}
				// A window that has drifted off screen is moved back to 0 on that axis; with a
				// screen width of 1280, X = 1270 exceeds 1260 and is reset.
				if( journalWindow.position.X < -150 || journalWindow.position.X > Game1.screenRectangle.Width-20 )
					journalWindow.position.X = 0;
				if( journalWindow.position.Y < -250 || journalWindow.position.Y > Game1.screenRectangle.Height-20 )
					journalWindow.position.Y = 0;
			}

			// Pointing is re-enabled on each refresh, and then withdrawn again when the caller
			// disables the button cursor for the journal.
			I.journalWindow.canBePointedAtByButtonCursor = true;
			if( disableButtonCursorOnJournal ) {
				I.journalWindow.canBePointedAtByButtonCursor = false;
				pointButtonCursorAt();
			}
			// Brought to the front whenever makeVisible is set, even if the window was already
			// open.
			if( makeVisible )
				UI.UIManager.I.bringWindowToFront( journalWindow );

			// -1 means keep the current index; any other value replaces it without a range check
			// here, and the guard further down skips the page content when it is out of range.
			if( goToEntryNum != -1 )
				currentJournalEntryNum = goToEntryNum;

			string otherEntryID = "";

			//set non-standard journal parts to invisible:
			journalWindow.uiPartsDict["moveEntryBtn1_L"].visible = false;
			journalWindow.uiPartsDict["moveEntryBtn1_R"].visible = false;
			journalWindow.uiPartsDict["deleteEntryBtn1"].visible = false;
			journalWindow.uiPartsDict["newEntryAlert_entry1"].visible = false;

			journalWindow.uiPartsDict["moveEntryBtn2_L"].visible = false;
			journalWindow.uiPartsDict["moveEntryBtn2_R"].visible = false;
			journalWindow.uiPartsDict["deleteEntryBtn2"].visible = false;
			journalWindow.uiPartsDict["newEntryAlert_entry2"].visible = false;

			//rarity:
			journalWindow.uiPartsDict["journal_rarity1"].visible = false;
			journalWindow.uiPartsDict["journal_rarity2"].visible = false;

			//sold:
			journalWindow.uiPartsDict["journal_sold1"].visible = false;
			journalWindow.uiPartsDict["journal_sold2"].visible = false;

			UI.UIDynamicText text1 = (UI.UIDynamicText)journalWindow.uiPartsDict["text1"];
			UI.UIDynamicText text2 = (UI.UIDynamicText)journalWindow.uiPartsDict["text2"];
			// Both text parts get assignText with no arguments here; text1 later receives the
			// entry text, and text2 does so only when a half-page pair is shown.
			text1.assignText();
			text2.assignText();

			journalWindow.uiPartsDict["nextBtn"].visible = true;
			journalWindow.uiPartsDict["prevBtn"].visible = true;

			journalWindow.uiPartsDict["closeX"].visible = true;

			journalWindow.uiPartsDict["journal_ask1"].visible = false;
			journalWindow.uiPartsDict["journal_asked1"].visible = false;
			journalWindow.uiPartsDict["journal_ask2"].visible = false;
			journalWindow.uiPartsDict["journal_asked2"].visible = false;

			// Next is hidden on the last entry and Prev on the first; with 5 entries and index 4,
			// 5 < 5 fails and Next is hidden.
			if( !(currentJournalEntryNum+1 < Game1.currentGameState.kj.Count) )
				journalWindow.uiPartsDict["nextBtn"].visible = false;
			if( !(currentJournalEntryNum > 0) )
				journalWindow.uiPartsDict["prevBtn"].visible = false;
			
			// Goal, help, class and artifact tabs are always hidden, and the other four tabs
			// follow hideAllBtns.
			journalWindow.uiPartsDict["goalBtn"].visible = false;
			journalWindow.uiPartsDict["helpBtn"].visible = false;
			journalWindow.uiPartsDict["notesBtn"].visible = !hideAllBtns;
			journalWindow.uiPartsDict["itemBtn"].visible = !hideAllBtns;
			journalWindow.uiPartsDict["equipmentBtn"].visible = !hideAllBtns;
			journalWindow.uiPartsDict["creatureBtn"].visible = !hideAllBtns;
			journalWindow.uiPartsDict["classBtn"].visible = false;
			journalWindow.uiPartsDict["artifactBtn"].visible = false;

			// hideAllBtns also removes paging and closing, leaving no navigation on the window.
			if( hideAllBtns ) {
				journalWindow.uiPartsDict["nextBtn"].visible = false;
				journalWindow.uiPartsDict["prevBtn"].visible = false;
				journalWindow.uiPartsDict["closeX"].visible = false;
			} else if( currentMode == gameMode.dialog ) {
				if( journalWindow.position.Y < 100 )
					journalWindow.position.Y = 100;

				journalWindow.uiPartsDict["closeX"].visible = false;
				if( Game1.currentGameState.kj.Count > currentJournalEntryNum ) {
				// anyLegitTryDialogs is asked twice for the entry's ID, with true and then with
				// false. The "asked" mark appears only when the first call finds something and the
				// second finds nothing. The ask button carries the entry ID as its value.
				bool foundLegitTryDialogs = anyLegitTryDialogs( Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum] ].ID, true );
				bool foundLegitTryDialogsAnsweredAlready = foundLegitTryDialogs && !anyLegitTryDialogs( Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum] ].ID, false );
				journalWindow.uiPartsDict["journal_ask1"].visible = foundLegitTryDialogs;
				((UI.Button)journalWindow.uiPartsDict["journal_ask1"]).value = Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum] ].ID;
				journalWindow.uiPartsDict["journal_asked1"].visible = foundLegitTryDialogsAnsweredAlready;

				// The second page's markers are set whenever the first entry is a half-page and a
				// following entry exists.
				if( Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum] ].halfPage && currentJournalEntryNum+1 < Game1.currentGameState.kj.Count ){//ask on second half-page:
					bool foundLegitTryDialogs2 = anyLegitTryDialogs( Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum+1] ].ID, true );
					bool foundLegitTryDialogsAnsweredAlready2 = foundLegitTryDialogs2 && !anyLegitTryDialogs( Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum+1] ].ID, false );
					journalWindow.uiPartsDict["journal_ask2"].visible = foundLegitTryDialogs2;
					((UI.Button)journalWindow.uiPartsDict["journal_ask2"]).value = Data.journalEntries[ Game1.currentGameState.kj[currentJournalEntryNum+1] ].ID;
					journalWindow.uiPartsDict["journal_asked2"].visible = foundLegitTryDialogsAnsweredAlready2;
				}
				}

				// With a gamepad the cursor stays on Prev if it was already there and otherwise
				// goes to Next, so repeated paging keeps the same direction.
				if( !hideAllBtns )
					if( ControlsManager.I.lastInteractionWasPad ) {
						if( buttonCursor_button != null && buttonCursor_button.name == "prevBtn" )
							pointButtonCursorAt( journalWindow, "prevBtn", true );
						else
							pointButtonCursorAt( journalWindow, "nextBtn", true );
					}
			}

			// Checks the index again, because goToEntryNum may have changed it after the first
			// check.
			if( Game1.currentGameState.kj.Count > currentJournalEntryNum ) {
				entry = Game1.currentGameState.kj[currentJournalEntryNum];
				if( !Data.journalEntries.ContainsKey( entry ) ) {
					Game1.debug_error( "No such journal entry as "+entry );
					return;
				}

				//set new text:
				text1.dynamicReveal = false;
				// The text reveals gradually only for entries still in newUnreadJournalEntries;
				// the same set is emptied for the shown entries at the end of this method.
				if( newUnreadJournalEntries.Contains(entry) ) {//don't show alerts if cheat/debug-enter a journal entry:
					text1.dynamicReveal = true;
				}

				// Text is wrapped to Globals.JOURNAL_MAX_ENTRY_WIDTH.
				text1.assignText( Data.journalEntries[entry].text, Globals.JOURNAL_MAX_ENTRY_WIDTH, "" );
				// The texture name is built from the rarity number; rarity 2 gives
				// "ui_journal_rarity2".
				journalWindow.uiPartsDict["journal_rarity1"].texture = "ui_journal_rarity"+Data.journalEntries[entry].rarity.ToString();
				if( Data.journalEntries[entry].rarity >= 0 && Data.journalEntries[entry].category != JournalEntry.JournalCategory.help && Data.journalEntries[entry].category != JournalEntry.JournalCategory.invisible && Data.journalEntries[entry].category != JournalEntry.JournalCategory.other )
					journalWindow.uiPartsDict["journal_rarity1"].visible = true;

				// Every tab is reset to its resting height, -14 for goal and help and -12 for the
				// others. Then the tab of the shown entry's category is raised: an item entry puts
				// itemBtn at -18.
				journalWindow.uiPartsDict["goalBtn"].position.Y = -14;
				journalWindow.uiPartsDict["helpBtn"].position.Y = -14;
				journalWindow.uiPartsDict["notesBtn"].position.Y = -12;
				journalWindow.uiPartsDict["itemBtn"].position.Y = -12;
				journalWindow.uiPartsDict["equipmentBtn"].position.Y = -12;
				journalWindow.uiPartsDict["creatureBtn"].position.Y = -12;
				journalWindow.uiPartsDict["classBtn"].position.Y = -12;
				journalWindow.uiPartsDict["artifactBtn"].position.Y = -12;
				// The "label_help" key is tested before the category, so it raises the goal tab
				// rather than the help tab.
				if( entry == "label_help" )
					journalWindow.uiPartsDict["goalBtn"].position.Y = -20;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.help )
					journalWindow.uiPartsDict["helpBtn"].position.Y = -20;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.notes )
					journalWindow.uiPartsDict["notesBtn"].position.Y = -18;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.item )
					journalWindow.uiPartsDict["itemBtn"].position.Y = -18;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.equipment )
					journalWindow.uiPartsDict["equipmentBtn"].position.Y = -18;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.creature )
					journalWindow.uiPartsDict["creatureBtn"].position.Y = -18;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.actorClass )
					journalWindow.uiPartsDict["classBtn"].position.Y = -18;
				else if( Data.journalEntries[entry].category == JournalEntry.JournalCategory.artifact )
					journalWindow.uiPartsDict["artifactBtn"].position.Y = -18;

				if( Game1.currentGameState.journalEntries_sold.Contains(entry) ) {
					journalWindow.uiPartsDict["journal_sold1"].visible = true;
					journalWindow.uiPartsDict["newEntryAlert_entry1"].visible = false;
				}

				// Grid, scroll arrows and alternating lines stay hidden unless a category label
				// page turns them on below.
				journalWindow.uiPartsDict["grid_journal"].visible = false;
				journalWindow.uiPartsDict["scrollJournalUp"].visible = false;
				journalWindow.uiPartsDict["scrollJournalDown"].visible = false;
				journalWindow.uiPartsDict["journal_altLines"].visible = false;

				journalWindow.uiPartsDict["notesInput"].visible = false;

				// The "notes" key shows the text input and skips the label and entry handling that
				// follows.
				if( entry == "notes" )
					journalWindow.uiPartsDict["notesInput"].visible = true;

				if( entry != "notes" ) {
					// Any key containing "label" counts as a label here, not only the five named
					// in the switch below.
					if( entry.Contains( "label" ) || Data.journalEntries[entry].category == JournalEntry.JournalCategory.help ) {//labels or help should never be deleted or moved or have 'new alert' display

						if( !Data.journalEntries[entry].category.Equals( JournalEntry.JournalCategory.help ) ) {//show labels:
							string gridLabelName = "grid_journal";
							JournalEntry.JournalCategory corT = JournalEntry.JournalCategory.other;
							// Maps a label key to the category whose entries it lists; any other
							// label, and help labels, keep JournalCategory.other.
							switch( entry ) {
							case "label_item":
								corT = JournalEntry.JournalCategory.item;
								break;
							case "label_class":
								corT = JournalEntry.JournalCategory.actorClass;
								break;
							case "label_equipment":
								corT = JournalEntry.JournalCategory.equipment;
								break;
							case "label_creature":
								corT = JournalEntry.JournalCategory.creature;
								break;
							case "label_artifact":
								corT = JournalEntry.JournalCategory.artifact;
								break;
							}

							// The grid is scrolled to the top and emptied before it is rebuilt, so
							// parts from an earlier category do not remain.
							journalWindow.uiPartsDict[gridLabelName].visible = true;
							journalWindow.uiPartsDict[gridLabelName].canBePointedAtByButtonCursor = true;
							((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).scrollTo( 0 );
							((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).clearUIParts();
							// Walks every known entry in journal order and keeps those of the
							// label's category, so the grid lists them in the same order as the
							// pages.
							foreach( string e in Game1.currentGameState.kj ) {
								//Add title:
								if( Data.journalEntries[e].category == corT ) {
									if( Data.journalEntries[e].title != "" ) {//skip untitled entries
										// The button carries the entry key e as its value,
										// together with the "journal_gotoEntry" string.
										UI.Button thisGridButton = new UI.Button( Vector2.Zero, Data.journalEntries[e].title, "thickIconsRevise", Microsoft.Xna.Framework.Color.Black, "journal_gotoEntry", e, -1, false, Microsoft.Xna.Framework.Color.Red );
										thisGridButton.size.Y -= 1;
										thisGridButton.drawBGFillFontIfPossible = false;
										thisGridButton.canBePointedAtByButtonCursor = true;
										thisGridButton.buttonCursor_extraLeewayY = 20;
										((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).addUIPart( thisGridButton );

										//Add rarity:
										UI.UIPart rarity = new UI.UIPart( "ui_journal_rarity"+Data.journalEntries[e].rarity.ToString(), null, new Vector2( 100, 2 ), new Vector2( 14, 14 ) );
										rarity.canBeMasked = true;
										rarity.interactive = false;
										rarity.canBePointedAtByButtonCursor = false;
										((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).addUIPart( rarity );

										//Add sold:
										UI.UIPart sold = new UI.UIPart( "ui_journal_soldCheckmark", null, new Vector2( 102, 2 ), new Vector2( 14, 14 ) );
										sold.canBeMasked = true;
										sold.interactive = false;
										sold.canBePointedAtByButtonCursor = false;
										((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).addUIPart( sold );

										rarity.visible = false;
										sold.visible = false;

										//ask alert:
										bool foundLegitTryDialogs = currentMode == gameMode.dialog && anyLegitTryDialogs( Data.journalEntries[e].ID, true );
										UI.UIPart scrollask = new UI.UIPart( "ui_journal_ask", null, new Vector2( 84, 0 ), new Vector2( 16, 16 ) );
										scrollask.canBeMasked = true;
										scrollask.interactive = false;
										scrollask.canBePointedAtByButtonCursor = false;
										scrollask.visible = foundLegitTryDialogs;
										((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).addUIPart( scrollask );

										//already answered:
										bool foundLegitTryDialogsAnsweredAlready = foundLegitTryDialogs && !anyLegitTryDialogs( Data.journalEntries[e].ID, false );
										UI.UIPart scrollaskAnswered = new UI.UIPart( "ui_journal_soldCheckmark", null, new Vector2( 86, 0 ), new Vector2( 14, 14 ) );
										scrollaskAnswered.canBeMasked = true;
										scrollaskAnswered.interactive = false;
										scrollaskAnswered.canBePointedAtByButtonCursor = false;
										scrollaskAnswered.visible = foundLegitTryDialogsAnsweredAlready;
										((UI.UIGrid)journalWindow.uiPartsDict[gridLabelName]).addUIPart( scrollaskAnswered );
										if( !Game1.currentGameState.journalEntries_sold.Contains(e) )
											sold.visible = false;

										// Rarity 0 hides both icons regardless of the sold state.
										if( Data.journalEntries[e].rarity == 0 ) {
											rarity.visible = false;
											sold.visible = false;
										}
									}
								}
							}
							journalWindow.uiPartsDict["journal_altLines"].visible = true;//journal_altLines translate happens in UIGrid's UpdateContent
							//scrolling buttons:
							journalWindow.uiPartsDict["scrollJournalUp"].visible = false;
							journalWindow.uiPartsDict["scrollJournalDown"].visible = false;
							// uiParts.Count is divided with integer division; with five parts per
							// entry, 30 titled entries give 150 parts, and 150/10 = 15 is compared
							// with numLinesPerLabelPage.
							if( ( (UI.UIGrid)journalWindow.uiPartsDict[gridLabelName] ).uiParts.Count/10 > numLinesPerLabelPage )
								journalWindow.uiPartsDict["scrollJournalDown"].visible = true;
						}
					} else {
						// Ordinary entries: the move and delete buttons are set hidden here
						// whatever the neighbouring keys are.
						if( currentJournalEntryNum > 0 && !Game1.currentGameState.kj[currentJournalEntryNum-1].Contains( "label" ) )
							journalWindow.uiPartsDict["moveEntryBtn1_L"].visible = false;
						if( currentJournalEntryNum+1 < Game1.currentGameState.kj.Count && !Game1.currentGameState.kj[currentJournalEntryNum+1].Contains( "label" ) )
							journalWindow.uiPartsDict["moveEntryBtn1_R"].visible = false;
						journalWindow.uiPartsDict["deleteEntryBtn1"].visible = false;
					}
				}

				//Set contents for half page 2:
				if( Data.journalEntries[entry].halfPage && displayBothEntries ) {
					if( Game1.currentGameState.kj.Count > currentJournalEntryNum+1 ) {
						otherEntryID = entry;
						// From here on, entry holds the second key and otherEntryID holds the
						// first, so both can be marked read at the end.
						entry = Game1.currentGameState.kj[currentJournalEntryNum+1];
						if( Data.journalEntries[entry].halfPage ) {
							//set new text:
							text2.dynamicReveal = false;
							if( newUnreadJournalEntries.Contains(entry) ) {
								text2.dynamicReveal = true;
							}
							text2.assignText( Data.journalEntries[entry].text, Globals.JOURNAL_MAX_ENTRY_WIDTH, "" );
							journalWindow.uiPartsDict["journal_rarity2"].texture = "ui_journal_rarity"+Data.journalEntries[entry].rarity.ToString();
							if( Data.journalEntries[entry].rarity >= 0 && Data.journalEntries[entry].category != JournalEntry.JournalCategory.help && Data.journalEntries[entry].category != JournalEntry.JournalCategory.invisible && Data.journalEntries[entry].category != JournalEntry.JournalCategory.other )
								journalWindow.uiPartsDict["journal_rarity2"].visible = true;

							if( !entry.Contains( "label" ) && Data.journalEntries[entry].category != JournalEntry.JournalCategory.help ) {
								journalWindow.uiPartsDict["moveEntryBtn2_L"].visible = false;
								journalWindow.uiPartsDict["moveEntryBtn2_R"].visible = false;
							}
							journalWindow.uiPartsDict["deleteEntryBtn2"].visible = false;

							//scroll buttons:
							if( !(currentJournalEntryNum+2 < Game1.currentGameState.kj.Count) ) {
								journalWindow.uiPartsDict["nextBtn"].visible = false;
								journalWindow.uiPartsDict["moveEntryBtn2_R"].visible = false;
							} else if( Game1.currentGameState.kj[currentJournalEntryNum+2].Contains( "label" ) )
								journalWindow.uiPartsDict["moveEntryBtn2_R"].visible = false;

							if( Game1.currentGameState.journalEntries_sold.Contains(entry) ) {
								journalWindow.uiPartsDict["journal_sold2"].visible = true;
								journalWindow.uiPartsDict["newEntryAlert_entry2"].visible = false;
							}
						}
					}
				}

				//Common context (both half-pages):
				journalAlert.visible = false;

				journalWindow.uiPartsDict["newEntryAlert_artifact"].visible = false;
				journalWindow.uiPartsDict["newEntryAlert_item"].visible = false;
				journalWindow.uiPartsDict["newEntryAlert_equipment"].visible = false;
				journalWindow.uiPartsDict["newEntryAlert_creature"].visible = false;
				journalWindow.uiPartsDict["newEntryAlert_class"].visible = false;

				journalWindow.uiPartsDict["journal_rarity1"].visible = false;
				journalWindow.uiPartsDict["journal_rarity2"].visible = false;

				// Entries are marked read only while the window is visible. When no pair is shown,
				// otherEntryID is "" and only the single entry is removed.
				if( journalWindow.visible ) {
					if( newUnreadJournalEntries.Contains(entry) )
						newUnreadJournalEntries.Remove(entry);

					if( newUnreadJournalEntries.Contains(otherEntryID) )
						newUnreadJournalEntries.Remove(otherEntryID);
				}
			}
		}
		/// <summary>
		/// Only hides the window; currentJournalEntryNum and the unread set are kept for the next
		/// refresh.
		/// </summary>
		public void closeJournal() {
			journalWindow.visible = false;
		}
		/// <summary>
		/// Returns the index of the first match in kj, or kj.Count when the key is absent; for
		/// ["a","b"], looking up "c" gives 2.
		/// </summary>
		public int getJournalEntryIDNum( string entryID ) {
			int journalEntryIDNum = 0;

			foreach( string pageEntry in Game1.currentGameState.kj ) {
				if( pageEntry == entryID )
					return journalEntryIDNum;

				journalEntryIDNum++;
			}
			return journalEntryIDNum;
		}
		/// <summary>
		/// Stores t as currentTrigger and fills the trigger editor from it. With null, every
		/// control is hidden and the window shrinks to a height of 110.
		/// </summary>
		void assignTriggerToWindow(Trigger t) {
			currentTrigger = t;
			buildTriggerWindow.uiPartsDict["downArrow"].visible = false;
			if(t == null) {
				buildTriggerWindow.uiPartsDict["addNewTriggerEffect"].visible = false;
				buildTriggerWindow.uiPartsDict["addNewTriggerTask"].visible = false;
				buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].visible = false;
				buildTriggerWindow.uiPartsDict["aliasID"].visible = false;
				buildTriggerWindow.uiPartsDict["triggerIDnum"].visible = false;
				buildTriggerWindow.uiPartsDict["deleteTrigger"].visible = false;
				buildTriggerWindow.uiPartsDict["testTrigger"].visible = false;
				buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].visible = false;
				buildTriggerWindow.uiPartsDict["happensOnce"].visible = false;
				buildTriggerWindow.uiPartsDict["triggerElement"].visible = false;
				buildTriggerWindow.uiPartsDict["playerOnly"].visible = false;
				buildTriggerWindow.uiPartsDict["happensOnZoneEntry"].visible = false;
				buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"].visible = false;
				buildTriggerWindow.uiPartsDict["disableOnZoneEntry"].visible = false;
				buildTriggerWindow.uiPartsDict["travelModeOnly"].visible = false;
				buildTriggerWindow.uiPartsDict["fReq"].visible = false;

				buildTriggerWindow.uiPartsDict["taskHelp"].visible = false;
				buildTriggerWindow.size.Y = 110;
				buildTriggerEffectGrid.visible = false;
				buildTriggerTaskGrid.visible = false;
			}
			else {
				buildTriggerWindow.uiPartsDict["taskHelp"].visible = true;
				buildTriggerEffectGrid.visible = true;
				buildTriggerTaskGrid.visible = true;

				// Add-effect is offered only when the trigger already has effects, which matches
				// the grid choice below.
				buildTriggerWindow.uiPartsDict["addNewTriggerEffect"].visible = t.triggerEffects.Count > 0;
				buildTriggerWindow.uiPartsDict["addNewTriggerTask"].visible = true;
				// Paste is shown only when a task has been copied, and its tooltip names the
				// copied task's effectID.
				if(triggerTaskCopied != null) {
					buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].visible = true;
					buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].tooltip =  "Paste  <color=Gold>'"+triggerTaskCopied.effectID+"'<color=>  Task";
				}
				buildTriggerWindow.uiPartsDict["aliasID"].visible = true;
				buildTriggerWindow.uiPartsDict["deleteTrigger"].visible = true;
				buildTriggerWindow.uiPartsDict["testTrigger"].visible = true;
				buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].visible = true;
				buildTriggerWindow.uiPartsDict["triggerIDnum"].visible = true;
				buildTriggerWindow.uiPartsDict["happensOnce"].visible = true;
				buildTriggerWindow.uiPartsDict["triggerElement"].visible = true;
				buildTriggerWindow.uiPartsDict["playerOnly"].visible = true;
				buildTriggerWindow.uiPartsDict["happensOnZoneEntry"].visible = true;
				buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"].visible = true;
				buildTriggerWindow.uiPartsDict["travelModeOnly"].visible = true;
				buildTriggerWindow.uiPartsDict["disableOnZoneEntry"].visible = true;
				buildTriggerWindow.uiPartsDict["fReq"].visible = true;

				buildTriggerWindow.uiPartsDict["triggerIDnum"].text = t.numID.ToString();
				// Height is 135 plus 65 per row of the longer list, capped at 460. Three tasks and
				// one effect give 135+195 = 330; six tasks give 525, which is capped to 460.
				buildTriggerWindow.size.Y = Math.Min( 460, Math.Max( 135+(t.triggerTasks.Count*65), 135+(t.triggerEffects.Count*65) ) );
				// Grids show at most 5 rows, each a cell plus its border, minus 2. With a cell of
				// 60 and a border of 5, 2 effects give 2*65-2 = 128.
				buildTriggerEffectGrid.size.Y = Math.Min(5, t.triggerEffects.Count) * (buildTriggerEffectGrid.cellSize.Y + buildTriggerEffectGrid.cellBorderSize.Y)-2;
				buildTriggerTaskGrid.size.Y = Math.Min(5, t.triggerTasks.Count) * (buildTriggerTaskGrid.cellSize.Y + buildTriggerTaskGrid.cellBorderSize.Y)-2;

				buildTriggerWindow.uiPartsDict["aliasID"].text = t.aliasID;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["happensOnce"]).check = t.onlyExecuteOnce;
				// Element values are joined with commas and no spaces; [1,3] becomes "1,3".
				string triggerElementStr = "";
				for( int i = 0; i < t.triggeredByElement.Count; i++) {
					if( i>0 )
						triggerElementStr += ",";
					triggerElementStr += t.triggeredByElement[i].ToString();
				}
				buildTriggerWindow.uiPartsDict["triggerElement"].text = triggerElementStr;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["playerOnly"]).check = t.triggerOnPlayerActorOnly;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["happensOnZoneEntry"]).check = t.triggerImmediatelyOnEnteringZone;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"]).check = t.triggerForEveryStepInArea;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["disableOnZoneEntry"]).check = t.disableOnZoneEntry;
				((UI.UICheckbox)buildTriggerWindow.uiPartsDict["travelModeOnly"]).check = t.travelModeOnly;
				buildTriggerWindow.uiPartsDict["fReq"].text = t.reqFormula.formulaString;

				// The down arrow marks lists longer than the 5 visible rows.
				if( t.triggerEffects.Count > 5 || t.triggerTasks.Count > 5 )
					buildTriggerWindow.uiPartsDict["downArrow"].visible = true;

				//show either task or effects grid:
				if(t.triggerEffects.Count<=0) {
					buildTriggerEffectGrid.visible = false;
					buildTriggerTaskGrid.visible = true;
					// The grid has 99 fixed row slots. Rows up to the task count are filled, and
					// the rest are hidden.
					for(int i = 0; i < 99; i++){
						if(i<t.triggerTasks.Count){
							var g = (UI.UIGroup)buildTriggerTaskGrid.uiParts[i];
							g.uiPartsDict["effectID"].text = t.triggerTasks[i].effectID;
							g.uiPartsDict["data1"].text = t.triggerTasks[i].data1;
							g.uiPartsDict["data2"].text = t.triggerTasks[i].data2;
							// refreshTaskTypeInfo is called with the row group and the task's
							// effectID after effectID, data1 and data2 are filled.
							refreshTaskTypeInfo( g, t.triggerTasks[i].effectID );
							g.uiPartsDict["delay"].text = t.triggerTasks[i].delay.ToString();
							g.uiPartsDict["fReq"].text = t.triggerTasks[i].fReq;
							((UI.UICheckbox)g.uiPartsDict["b1"]).check = t.triggerTasks[i].b1;
							((UI.UICheckbox)g.uiPartsDict["b2"]).check = t.triggerTasks[i].b2;
							((UI.UICheckbox)g.uiPartsDict["b3"]).check = t.triggerTasks[i].b3;
							((UI.UICheckbox)g.uiPartsDict["b4"]).check = t.triggerTasks[i].b4;
							((UI.Button)g.uiPartsDict["setTriggerTaskXY"]).IDnum = i;
							((UI.Button)g.uiPartsDict["setTriggerTaskTP"]).IDnum = i;
							((UI.Button)g.uiPartsDict["duplicateTriggerTask"]).IDnum = i;
							((UI.Button)g.uiPartsDict["removeTriggerTask"]).IDnum = i;
							((UI.Button)g.uiPartsDict["copyTriggerTask"]).IDnum = i;
							g.visible = true;
						}
						else {
							buildTriggerTaskGrid.uiParts[i].visible = false;
							// When the scroll offset sits at or past a hidden row, the grid is
							// scrolled back to the top. With 3 tasks and an offset row of 4, the
							// check at i = 3 passes and scrollTo(0) runs.
							if( buildTriggerTaskGrid.getRowOfScrollOffset() >= i )
								buildTriggerTaskGrid.scrollTo( 0 );
						}
					}
				}
				else {
					buildTriggerTaskGrid.visible = false;
					buildTriggerEffectGrid.visible = true;
					// The effect grid uses the same 99-slot scheme as the task grid above.
					for(int i = 0; i < 99; i++){
						if(i<t.triggerEffects.Count){
							var g = (UI.UIGroup)buildTriggerEffectGrid.uiParts[i];
							g.uiPartsDict["effectID"].text = t.triggerEffects[i].effectID;
							g.uiPartsDict["sValue"].text = t.triggerEffects[i].sValue;
							g.uiPartsDict["sValue2"].text = t.triggerEffects[i].sValue2;
							g.uiPartsDict["fValue"].text = t.triggerEffects[i].fValue.ToString();
							g.uiPartsDict["xValue"].text = t.triggerEffects[i].xValue.ToString();
							g.uiPartsDict["yValue"].text = t.triggerEffects[i].yValue.ToString();
							((UI.UICheckbox)g.uiPartsDict["bValue1"]).check = t.triggerEffects[i].bValue1;
							((UI.UICheckbox)g.uiPartsDict["bValue2"]).check = t.triggerEffects[i].bValue2;
							g.uiPartsDict["delay"].text = t.triggerEffects[i].delay.ToString();
							g.uiPartsDict["fReq"].text = t.triggerEffects[i].fReq;
							((UI.Button)g.uiPartsDict["setTriggerEffectXY"]).IDnum = i;
							((UI.Button)g.uiPartsDict["duplicateTriggerEffect"]).IDnum = i;
							((UI.Button)g.uiPartsDict["removeTriggerEffect"]).IDnum = i;
							g.visible = true;
						}
						else {
							buildTriggerEffectGrid.uiParts[i].visible = false;
							// Resets the scroll in the same way as the task grid when the offset
							// points into the hidden rows.
							if( buildTriggerEffectGrid.getRowOfScrollOffset() >= i )
								buildTriggerEffectGrid.scrollTo( 0 );
						}
					}
				}
			}
		}

	}
}
