/*
 * Builds and refreshes several HUD pieces from game state: numbered rows of the action-evaluation
 * window, the quickslot ability bar and inventory strip, hotkey tooltip text, ability slot order,
 * the help gem, the money readout, the stash buttons, the side stash and the fleet grid. Most
 * methods read Game1.currentGameState and the ZoneManager actors, then write text, textures,
 * visibility and sizes into window parts looked up by string keys. evaluateAvAffecter shares a row
 * counter by reference across calls, so one counter must be threaded through every affecter of an
 * evaluation. tryMoveAbilToEarliestSlot falls back to rebuilding the actor's action list and
 * calling reassignQuickslotAbilities when the ability has no visible slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tactics.UI;
using Steamworks;

namespace Tactics {
	public sealed partial class InputManager {
		/// <summary>
		/// Fills one numbered row (keys "chanceToHit", "magnitude" and "duration" plus the row
		/// number) for one affecter against one target. The counter is incremented before use, so
		/// the first shown row is 1, and evaluation stops once 15 rows are used.
		/// </summary>
		private void evaluateAvAffecter(ActorValueAffecter avAffecter, Actor caster, Actor target, TileCoord actionTargetTC, int rank, ref int avAffecterNum, string action = "") {
			if (avAffecterNum >= 15)
				return;
			// This global-variable write happens before any display check, so it runs even when
			// the affecter produces no row.
			if (avAffecter.actorValue == "setgvar") {
				float durationEval = avAffecter.duration.calculate(caster, target, rank, false, 0, actionTargetTC);
				Game1.currentGameState.setGlobalVar(avAffecter.magnitude.formulaString, durationEval, true);
            }
			// The ContainsKey test precedes every Data.avs indexer below, so an actor value
			// missing from Data.avs is skipped rather than throwing.
			if (Data.avs.ContainsKey(avAffecter.actorValue) && avAffecter.actorValue != "" && Data.avs[avAffecter.actorValue].showEvaluationInfo) {
				// The area is laid out around the action's target tile, with an angle computed
				// from the target tile and the caster's tile.
				List<TileCoord> aoeTiles = ZoneManager.I.getTilesInAoE(caster.ID, avAffecter.aoe, actionTargetTC, ZoneManager.I.getAngleBetweenVector2s(actionTargetTC.ToVector2(), caster.positionTC.ToVector2()), action);
				Boolean inAoE = aoeTiles.Contains(target.positionTC);
				// When the target's body structure protects any body parts, the plain position
				// test is discarded, and only the multi-part check below can mark the target as
				// inside the area.
				if (Data.bodyStructures[Data.actorTypes_array[target.actorTypeIDnum].bodyStructure].bodyPartsProtectedFromAvs.Count > 0) inAoE = false;
				// Multi-part targets count as hit when any area tile overlaps a body part, as
				// reported by isBodyInTile for this affecter's ID.
				if (Data.actorTypes_array[target.actorTypeIDnum].multiPartCollisions) {
					foreach (TileCoord tc in aoeTiles) {
						if (target.isBodyInTile(tc, avAffecter.ID))
							inAoE = true;
					}
				}
				if (inAoE) {
					string chanceToHit = "";
					float eval_magnitude = 0;
					float eval_duration = 0;
					// The caster, target and current/previous affecter are stored in Globals, and
					// the evaluating flag is raised only around the calculation, so the
					// calculation sees this context.
					if (caster != null) Globals.previousAvAffecterCaster = caster.ID;
					if (target != null) Globals.previousAvAffecterTarget = target.ID;
					Globals.previousAvAffecter = Globals.currentAvAffecter;
					Globals.currentAvAffecter = avAffecter;
					float evalSin = 0f;
					Globals.evaluatingAvAffecter = true;
					ActorValueEffect avEffectEval = avAffecter.calculateActorValueEffect(caster, target, rank, ref evalSin);
					Globals.evaluatingAvAffecter = false;
					// A null effect leaves the counter unchanged and fills no row.
					if (avEffectEval == null) return;
					// A zero magnitude still gets a row when no row has been filled yet (counter
					// 0); later zero-magnitude affecters are dropped.
					if (avEffectEval.magnitude == 0 && avAffecterNum > 0) return;
					avAffecterNum++;
					string prevToHit = "";
					// The previous row's chance text is compared below; if that row's text is
					// empty, the row before it is used. Example: rows 1 and 2 both roll 80, so row
					// 2 stays empty, and row 3 then compares against row 1's "%80".
					if (avAffecterNum > 1)
						 prevToHit = actEvaluateWindow.uiPartsDict["chanceToHit" + (avAffecterNum - 1).ToString()].text;
					if (prevToHit == "" && avAffecterNum > 2)
						prevToHit = actEvaluateWindow.uiPartsDict["chanceToHit" + (avAffecterNum - 2).ToString()].text;
					// The chance comes from the affecter's own formula, or from the caster's
					// weapon "chance" formula when the affecter has none, and is clamped to 0..100
					// with a "%" prefix: 130 gives "%100", -5 gives "%0".
					if (avAffecter.chance == null)
						chanceToHit = "%" + Math.Min(100, Math.Max(0, caster.getWeaponFormula("chance").calculate(caster, target, rank, true, 0f))).ToString();
					else
						chanceToHit = "%" + Math.Min(100, Math.Max(0, avAffecter.chance.calculate(caster, target, rank, true, 0f))).ToString();
					// Reviving a target that is not incapacitated, or whose type is unrevivable,
					// shows zero chance.
					if (avAffecter.actorValue == "revive" && (target.incapacitated == false || Data.actorTypes_array[target.actorTypeIDnum].unrevivable))
						chanceToHit = "%0";
					// Zero magnitude forces "%0" unless the value's maximum is not 1 and its
					// magnitude is displayed; zero duration always forces "%0".
					if ((avEffectEval.magnitude == 0 && !(Data.avs[avEffectEval.actorValue].maximum != 1 && Data.avs[avEffectEval.actorValue].showDamageNumbersMagnitude)) || (avEffectEval.duration == 0)) {
						chanceToHit = "%0";
					}
					// Chance text is written only when it differs from the previous shown chance,
					// uses a separate roll, or is zero, so repeated chances appear once. Colour is
					// red for "%0", green for exactly "%100", white otherwise.
					if ((prevToHit != chanceToHit || avAffecter.useSeparateChanceRoll) || chanceToHit == "%0") {
						actEvaluateWindow.uiPartsDict["chanceToHit" + avAffecterNum.ToString()].text = chanceToHit;
						if (chanceToHit == "%0") actEvaluateWindow.uiPartsDict["chanceToHit" + avAffecterNum.ToString()].color = Color.Red;
						else if (chanceToHit == "%100") actEvaluateWindow.uiPartsDict["chanceToHit" + avAffecterNum.ToString()].color = Color.LawnGreen;
						else actEvaluateWindow.uiPartsDict["chanceToHit" + avAffecterNum.ToString()].color = Color.White;
					}
					// The magnitude cell is built as markup in this order: prefix icons, sign,
					// number, element background, value icon and thin element icons.
					string magEval = "";
					if (avAffecter.prefixIcon != "")
						magEval += avAffecter.prefixIcon;
					// When the value's prefixIcon is empty, Contains("") is true, so nothing is
					// appended.
					if (!magEval.Contains(Data.avs[avAffecter.actorValue].prefixIcon))
						magEval += Data.avs[avAffecter.actorValue].prefixIcon;
					eval_magnitude = avEffectEval.magnitude;
					if (Data.avs[avAffecter.actorValue].prefixIcon != "")
						magEval += " ";
					// The row's X position is reset each time, so each row starts at the same
					// position.
					actEvaluateWindow.uiPartsDict["magnitude" + avAffecterNum.ToString()].position.X = 50;
					// A "+" is shown only for positive values whose harmfulMagnitude is -1. A "-"
					// is shown only when the number itself is hidden, because a shown negative
					// number already carries its sign. Zero gets a space.
					if (Data.avs[avAffecter.actorValue].showDamageNumbersSign) {
						if (eval_magnitude > 0 && Data.avs[avAffecter.actorValue].harmfulMagnitude == -1)
							magEval += "+";
						else if (eval_magnitude < 0 && !Data.avs[avAffecter.actorValue].showDamageNumbersMagnitude)
							magEval += "-";
						else if (eval_magnitude == 0) {
							magEval += " ";
						}
					}
					if (Data.avs[avAffecter.actorValue].showDamageNumbersMagnitude)
						magEval += eval_magnitude.ToString();
                    bool assignedBG = false;
                    // For HP, each element that has both a text entry and a background entry adds
                    // a background tag. The tag is shifted left by the offset and then back.
                    // Example: magnitude 12 has text length 2, giving offset 9 and
                    // "<adjX=-9><iconBG=…><adjX=9>"; magnitude 0 has length 1, giving 5 + 4 = 9.
                    if (avAffecter.actorValue == "HP")
					foreach (Element element in avAffecter.element) {
						if (Data.elementIconText.ContainsKey(element)) {
							if (Data.elementIconBG.ContainsKey(element)) {
								int offset = 1 + 4 * eval_magnitude.ToString().Length;
								if (eval_magnitude == 0) offset += 4;
								magEval += "<adjX=" + (-offset).ToString() + "><iconBG=" + Data.elementIconBG[element] + "><adjX=" + offset.ToString() + ">";
								assignedBG = true;
							}
						}
					}
					// A space after any background keeps the following icon from touching it.
					if (assignedBG) {
						magEval += " ";
					}

					// A boat-specific texture wins when the target is a boat and the texture
					// exists. Next comes a texture named after the value, and otherwise the
					// value's text icon.
					if (Data.actorTypes_array[target.actorTypeIDnum].iAmABoat && Game1.textures.ContainsKey(avAffecter.actorValue + "_boat"))
						magEval += "<icon=" + avAffecter.actorValue + "_boat>";
					else if (Game1.textures.ContainsKey(avAffecter.actorValue))
						magEval += "<icon=" + avAffecter.actorValue + ">";
					else
						magEval += Data.avs[avAffecter.actorValue].icon;

					// Second element pass: elements with a background entry are skipped because
					// the first pass handled them. The others add a thin icon when their icon text
					// names a loaded texture that is not already in the string.
					if (avAffecter.actorValue == "HP") foreach (Element element in avAffecter.element) {
						if (Data.elementIconText.ContainsKey(element)) {
							if (Data.elementIconBG.ContainsKey(element)) {
							} else if (Game1.textures.ContainsKey(Data.elementIconText[element])) {
								if (!magEval.Contains(Data.elementIconText[element]))
									magEval += "<thinIcon=" + Data.elementIconText[element] + ">";
							}
						}
					}

					((UIDynamicText)actEvaluateWindow.uiPartsDict["magnitude" + avAffecterNum.ToString()]).assignText(magEval);
					// Duration is shown only when positive, as "@" plus floor(duration / 30).
					// Example: 95 gives 3.17, shown as "@3"; anything from 1 to 29 shows "@0".
					eval_duration = avEffectEval.duration;
					if (eval_duration > 0) {
						string durEval = "@" + Math.Floor(eval_duration / 30f).ToString();
						((UIDynamicText)actEvaluateWindow.uiPartsDict["duration" + avAffecterNum.ToString()]).assignText(durEval);
					}
				}
			}
		}
		/// <summary>
		/// Hides the evaluation window, the confirm/cancel window and the action-name window
		/// together.
		/// </summary>
		public void hide_actionInfo() {
			actEvaluateWindow.visible = false;
			actConfirmCancelWindow.visible = false;
			actionNameWindow.visible = false;
		}
		/// <summary>
		/// Rebuilds the quickslot bar for one actor. An empty ID or an unknown actor hides the bar
		/// and stops. Otherwise the stored action list is sanitized, and it is created afresh when
		/// it is missing or empty.
		/// </summary>
		public void reassignQuickslotAbilities(String actorID) {
			Actor caster = ZoneManager.I.getActor(actorID, false, false);
			Boolean displayFull = false;
			// With quickslots hidden the window is hidden here, but its slots are still filled
			// below.
			if (hideQuickslots) quickslotWindow.visible = false;
			if (actorID == "" || caster == null) {
				quickslotWindow.visible = false;
				return;
			} else {
				Game1.currentGameState.sanitizeActionsOfActor(actorID);
				if (!Game1.currentGameState.actionsOfPartyActors.ContainsKey(actorID) || Game1.currentGameState.actionsOfPartyActors[actorID].Count == 0)
					Game1.currentGameState.setup_actionsOfPartyActor(actorID, true);
				if (helpGemWindow != null) refreshHelpGem();
				quickslotWindow.uiPartsDict["BG"].pR = "pGreyD2";
				// The background turns red only outside travel mode while the caster is critical;
				// otherwise it uses the grey resource.
				if (currentMode != gameMode.travel) {
					if (caster.isCritical()) {
						quickslotWindow.uiPartsDict["BG"].pR = "pRed";
					}
				}

				bool iconsHaveBeenAssigned = true;
				List<String> invActions = new List<string>();
				// Boats skip the first two inventory items. Each later item whose type has an
				// action contributes that action, and these item actions take the first ability
				// slots.
				if (Data.actorTypes_array[caster.actorTypeIDnum].iAmABoat) {
					int counter2 = 0;
					foreach (var item in caster.inventory.items) {
						if (counter2 < 2) {
							counter2++;
						} else {
							if (item == null)
								continue;
							if (Data.itemTypes[item.ID].action != "") invActions.Add(Data.itemTypes[item.ID].action);
						}
					}

					// Two columns: 16*2 + 16*2 = 64 wide, with cells whose fValue2 is 2 or more
					// hidden. Non-boats get nine columns, 288 wide.
					inventory.size.X = 16 * 2 + 16 * 2;
					quickslotWindow.uiPartsDict["invBG2"].size.X = 16 * 2 + 16 * 2;
					foreach (UIActorContent content in inventory.uiParts) {
						content.visible = true;
						content.sourceRect.Width = 2;
						if (content.fValue2 >= 2) content.visible = false;
					}
					quickslotWindow.borderSetTexture = "ui_woodBorder";
				} else {
					inventory.size.X = 16 * 9 + 16 * 9;
					quickslotWindow.uiPartsDict["invBG2"].size.X = 16 * 9 + 16 * 9;
					foreach (UIActorContent content in inventory.uiParts) {
						content.visible = true;
						content.sourceRect.Width = 9;
					}
					quickslotWindow.borderSetTexture = "ui_playerBorder";
				}
				// Every ActionUI is cleared first, so slots left over from a previously shown
				// actor do not persist.
				foreach (UIPart ui in abilities.uiParts) {
					if (ui.GetType() == typeof(ActionUI)) {
						((ActionUI)ui).action = "";
						((ActionUI)ui).canBePointedAtByButtonCursor = false;
					}
				}
				int counter = 0;
				int invCount = 0;
				// Item actions fill slots first. The counter advances only on the remaining slots,
				// so party actions start from index 0 right after the item actions. Slots beyond
				// both lists get an empty action and stay unpointable.
				foreach (UIPart ui in abilities.uiParts) {
					if (ui.GetType() == typeof(ActionUI)) {
						if (invCount < invActions.Count) {
							((ActionUI)ui).action = invActions[invCount];
							((ActionUI)ui).canBePointedAtByButtonCursor = true;
							((ActionUI)ui).actorID = actorID;
							invCount++;
						} else {
							if (Game1.currentGameState.actionsOfPartyActors.ContainsKey(actorID) && counter < Game1.currentGameState.actionsOfPartyActors[actorID].Count) {
								((ActionUI)ui).action = Game1.currentGameState.actionsOfPartyActors[actorID][counter];
								((ActionUI)ui).canBePointedAtByButtonCursor = true;
							} else ((ActionUI)ui).action = "";
							((ActionUI)ui).actorID = actorID;
							counter++;
						}
					} else Game1.debug_drawString("", "");
				}
				Boolean displayItems = true;
				// This width block runs after the boat block, so its settings are the ones that
				// remain. Non-humanoids that cannot use items get the "claw" handstyle and two
				// columns; all others get nine.
				if (!Data.actorTypes_array[caster.actorTypeIDnum].humanoid && !Data.actorTypes_array[caster.actorTypeIDnum].canUseItemsOrWeapons) {
					caster.inventory.handstyle = "claw";
					inventory.size.X = 16 * 2 + 16 * 2;
					quickslotWindow.uiPartsDict["invBG2"].size.X = 16 * 2 + 16 * 2;
					foreach (UIActorContent content in inventory.uiParts) {
						content.visible = true;
						content.sourceRect.Width = 2;
						if (content.fValue2 >= 2) content.visible = false;
					}
				} else {
					inventory.size.X = 16 * 9 + 16 * 9;
					quickslotWindow.uiPartsDict["invBG2"].size.X = 16 * 9 + 16 * 9;
					foreach (UIActorContent content in inventory.uiParts) {
						content.visible = true;
						content.sourceRect.Width = 9;
					}
				}
			}
		}//---reassignQuickslotAbilities()
		/// <summary>
		/// Any hotkey containing "Shift" collapses to "Shift", and stick names are shortened. If
		/// the text already starts with the hotkey, that prefix is removed and no space is added.
		/// Example: "Q" with "Attack" gives
		/// "(&lt;adjX=2&gt;&lt;color=Gold&gt;Q&lt;adjX=2&gt;&lt;color=&gt;) Attack". An empty
		/// hotkey removes nothing, skips wrapping and returns the text unchanged.
		/// </summary>
		private String styleCommandAsUITooltip(String hotkey, String text) {
			if (hotkey.Contains("Shift")) hotkey = "Shift";
			if (hotkey == "LeftStick")
				hotkey = "LStick";
			if (hotkey == "RightStick")
				hotkey = "RStick";
			Boolean addedHotkey = text.StartsWith(hotkey);
			if (addedHotkey)
				text = text.Remove(0, hotkey.Length);
			if (hotkey != "" && !hotkey.StartsWith("("))
				hotkey = "(<adjX=2><color=Gold>" + hotkey + "<adjX=2><color=>)";
			if (!addedHotkey)
				hotkey = hotkey + " ";

			String result = hotkey + text;
			return result;
		}
		/// <summary>
		/// Only controllable actors are handled, and only for abilities from the primary class, the
		/// secondary class, or chosenAbilityOfEachClass.
		/// </summary>
		private void tryMoveAbilToEarliestSlot(String actorID, String abil) {
			Actor actor = ZoneManager.I.getActor(actorID, false, false);
			if (!actor.controllable)
				return;
			if (!Data.actorClasses[actor.actorClass].actions.Contains(abil) && !Data.actorClasses[actor.secondaryClass].actions.Contains(abil) && !actor.chosenAbilityOfEachClass.ContainsKey(abil))
				return;
			if (!Game1.currentGameState.actionsOfPartyActors.ContainsKey(actorID))
				Game1.currentGameState.setup_actionsOfPartyActor(actorID, false);
			// Overseer mode edits the stored list. The ability is removed, then placed at the
			// first index whose action value is 0 or less, and the displaced action moves to the
			// end. Example: [A,B,C] moving C with B at 0 gives [A,C,B]. If no index qualifies, the
			// ability is appended.
			if (currentMode == gameMode.overseer) {
				if (Game1.currentGameState.actionsOfPartyActors[actorID].Contains(abil)) {
					Game1.currentGameState.actionsOfPartyActors[actorID].Remove(abil);
					bool placed = false;
					for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actorID].Count; i++) {
						if (ZoneManager.I.getActor(actorID, false, false).getActorValue(Game1.currentGameState.actionsOfPartyActors[actorID][i]) <= 0) {
							String store = Game1.currentGameState.actionsOfPartyActors[actorID][i];
							Game1.currentGameState.actionsOfPartyActors[actorID].RemoveAt(i);
							Game1.currentGameState.actionsOfPartyActors[actorID].Insert(i, abil);
							Game1.currentGameState.actionsOfPartyActors[actorID].Add(store);
							placed = true;
							break;
						}
					}
					if (!placed) Game1.currentGameState.actionsOfPartyActors[actorID].Add(abil);
				}
			} else if (Game1.currentGameState.playerActorID == actorID) {
				// Outside overseer mode, only the player actor's visible slots are reordered.
				// sourceIndex is the ability's position in abilities.uiParts.
				int sourceIndex = -1;
				int destinationIndex;
				Boolean startWrappedAlready;
				foreach (UIPart ui in abilities.uiParts) {
					if (ui.GetType() == typeof(ActionUI))
						if (((ActionUI)ui).action == abil) {
							sourceIndex = abilities.uiParts.IndexOf(ui);
							break;
						}
				}
				// When no slot shows the ability, the stored list is rebuilt from scratch and the
				// bar is reassigned instead of swapping.
				if (sourceIndex == -1) {
					Game1.currentGameState.actionsOfPartyActors.Remove(actorID);
					Game1.currentGameState.setup_actionsOfPartyActor(actorID, false);
					reassignQuickslotAbilities(actorID);
				} else {
					//start attempting to place the ability at the earliest moment in the arr that makes sense
					destinationIndex = 0;
					if (sourceIndex == destinationIndex)
						return;
					startWrappedAlready = false;
					if (destinationIndex == 0)
						startWrappedAlready = true;
					// The scan starts at 0, so the wrap flag is already set and reaching the end
					// of the list ends the scan. The scan stops at the ability's own slot, or at
					// the first ActionUI that is empty, unknown, or valued 0 or less for the actor
					// named by classWindow_actorID.
					for (int i = destinationIndex; i < 111; i++) {
						if (i >= abilities.uiParts.Count) {
							i = 0;
							if (startWrappedAlready) {
								break;
							}
							startWrappedAlready = true;
						}
						if (abilities.uiParts[i].GetType() == typeof(ActionUI)) {
							String tempOtherAb = ((ActionUI)abilities.uiParts[i]).action;
							if (tempOtherAb == abil) {
								break;
							} else if (tempOtherAb == "" || !Data.actions.ContainsKey(tempOtherAb) || ZoneManager.I.getActor(classWindow_actorID, false, false).getActorValue(tempOtherAb) <= 0) {
								// A swap happens only when both indices are below 12.
								if (i >= 0 && i < 12 && sourceIndex >= 0 && sourceIndex < 12)
									abilities.swapCellUIParts(sourceIndex, i, true);
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The gem is shown only when quickslots are not hidden, the mode is travel and the gem is
		/// unlocked. Its texture is still updated in travel mode while locked. During cooldown the
		/// tooltip shows the remaining tics after a time icon.
		/// </summary>
		private void refreshHelpGem() {
			helpGemWindow.visible = false;
			if (!_hideQuickslots) {
				if (currentMode == gameMode.travel) {
					if (Game1.currentGameState.helpGemUnlocked)
						helpGemWindow.visible = true;
					if (Game1.currentGameState.ticsUntilHelpGemIsUsable > 0) {
						helpGemWindow.uiPartsDict["helpGem"].texture = "ui_helpGem_dull";
						((Button)helpGemWindow.uiPartsDict["helpGem"]).disabled = true;
						helpGemWindow.uiPartsDict["helpGem"].tooltip = "<icon=time>" + Game1.currentGameState.ticsUntilHelpGemIsUsable;
					} else if (Game1.currentGameState.helpGemEnabled) {
						helpGemWindow.uiPartsDict["helpGem"].texture = "ui_helpGem";
						((Button)helpGemWindow.uiPartsDict["helpGem"]).disabled = false;
						helpGemWindow.uiPartsDict["helpGem"].tooltip = "Help";
					} else {
						helpGemWindow.uiPartsDict["helpGem"].texture = "ui_helpGem_dull";
						((Button)helpGemWindow.uiPartsDict["helpGem"]).disabled = true;
						helpGemWindow.uiPartsDict["helpGem"].tooltip = "";
					}
				}
			}
		}
		public void refreshMoneyIndicator(int prevMoney = -1) {
			// During dialog outside trade, a change of more than 100 schedules one coin sound per
			// full 100. The sounds are spaced 0.06 apart, and their last argument starts at 0.68
			// and falls by 0.02 with a floor of 0.2. Example: a change of 350 gives 3 sounds at 0,
			// 0.06 and 0.12. A change of exactly 100 gives none, and the break after index 51 caps
			// the count at 52.
			if (currentMode == gameMode.dialog && !Globals.tradeMode) if (prevMoney != -1) {
				if (Math.Abs(prevMoney - Game1.currentGameState.money) > 100) {
					int numDings = Math.Abs(prevMoney - Game1.currentGameState.money) / 100;
					float initTime = 0.7f;
					for (int i = 0; i < numDings; i++) {
						float actualInitTime = 0.06f * i;
						initTime = initTime - 0.02f;
						initTime = Math.Max(0.2f, initTime);
						UIManager.I.timer(actualInitTime, "sfx", "sfx_coin", 0, "", initTime);
						if (i > 50)
							break;
					}
				}
			}
			String money = Game1.currentGameState.money.ToString();
			gpIndicator.text = money;
			dialogWindowPC.uiPartsDict["gp"].text = money;
			sideStash.uiPartsDict["gp"].text = money;
			// Right-aligns the readout: it moves left by the amount's width minus one digit's
			// width, so a single-digit amount sits at the original X.
			gpIndicator.position.X = gpIndicatorOrigPos.X - Game1.fonts["smallpix3x5Wide"].MeasureString(money).X + Game1.fonts["smallpix3x5Wide"].MeasureString("0").X;

			// This sound plays on every refresh in travel or dialog mode, in addition to any
			// scheduled sounds.
			if (Game1.currentGameMode == Game1.GameMode.Game)
				if (currentMode == gameMode.travel || currentMode == gameMode.dialog) SoundManager.I.playSound("sfx_coin");
		}
		private void update_stashContainerButton() {
			// The stash button looks open when a stash, cargo or actor-page container is open.
			// When it is closed, the hover texture looks open while items are held, which hints at
			// dropping them in.
			bool stashOpen = isStashCargoOrActorPageContainerOpen();
			if (stashOpen) {
				((Button)travelInfoWindow.uiPartsDict["stashBtn"]).texture = "ui_stashBtn_open";
				((Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverTexture = "ui_stashBtn_hover_open";
			} else {
				((Button)travelInfoWindow.uiPartsDict["stashBtn"]).texture = "ui_stashBtn";
				if (heldItems.numOfItem() > 0)
					((Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverTexture = "ui_stashBtn_hover_open";
				else
					((Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverTexture = "ui_stashBtn_hover";
			}
			// The open-stash command button follows only pinAutoInventoryOpen.
			if (pinAutoInventoryOpen) {
				((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).texture = "ui_stashBtn_open";
				((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).hoverTexture = "ui_stashBtn_hover_open";
			} else {
				((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).texture = "ui_stashBtn";
				((Button)travelCommandsWindow.uiPartsDict["openStashBtn"]).hoverTexture = "ui_stashBtn_hover";
			}
		}
		private void refreshSideStash() {
			// Centres the panel vertically in the screen height left above travelCommandsWindow,
			// and places it 8 pixels past the right screen edge.
			sideStash.position.Y = (Game1.screenRectangle.Height - sideStash.size.Y - travelCommandsWindow.size.Y) / 2;
			sideStash.position.X = Game1.screenRectangle.Width + 8;
			((ContainerUI)sideStash.uiPartsDict["stash"]).assignContainer_as_windowPart(Game1.currentGameState.stashInventory, "", Vector2.Zero, 2f, 6, 14, true, sideStash);
		}
		/// <summary>
		/// A null or boatless fleet changes nothing. posOverride applies unless
		/// overridePosOnlyIfNotAlreadyOpen is set and the window is already visible.
		/// </summary>
		public void refresh_fleetWindow(Fleet fleet = null, Vector2? posOverride = null, Boolean overridePosOnlyIfNotAlreadyOpen = false) {
			if (fleet == null)
				return;
			if (fleet.boats.Count == 0) return;
			if (posOverride.HasValue)
				if (!overridePosOnlyIfNotAlreadyOpen || !fleetWindow.visible)
					fleetWindow.position = posOverride.Value;
			fleetWindow_fleetActorID = fleet.boats[0].ID;
			// The pop-in scale and sound play only when the window goes from hidden to shown.
			if (!fleetWindow.visible) {
				fleetWindow.anim_scaleOffset = 0.05f;
				SoundManager.I.playSound("sfx_quietThunk");
			}
			int boatNum = fleet.getBoats().Count;
			int maxBoats = 9;
			int maxCrew = 9;

			// The clear pass resets all nine rows, so rows from a previously larger fleet become
			// empty.
			for (int i = 0; i < maxBoats; i++) {//clear
				((UIActorContent)fleetGrid.uiPartsDict["b" + i]).value = "";
				((Button)fleetGrid.uiPartsDict["charEdit" + i]).value = "";

				((Button)fleetGrid.uiPartsDict["trashBoat" + i]).value = "";
				fleetGrid.uiPartsDict["trashBoat" + i].visible = false;

				((Button)fleetGrid.uiPartsDict["sellBoat" + i]).value = "";
				fleetGrid.uiPartsDict["sellBoat" + i].visible = false;

				for (int j = 0; j < 9; j++) {
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).visible = false;
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).visible = false;
				}
			}
			for (int i = 0; i < fleet.getBoats().Count; i++) {//set
				Actor fp = fleet.getBoats()[i];
				String pos = fp.ID;
				((UIActorContent)fleetGrid.uiPartsDict["b" + i]).value = pos;
				((Button)fleetGrid.uiPartsDict["charEdit" + i]).value = pos;
				((Button)fleetGrid.uiPartsDict["trashBoat" + i]).value = pos;

				((Button)fleetGrid.uiPartsDict["sellBoat" + i]).value = pos;
				((Button)fleetGrid.uiPartsDict["sellBoat" + i]).tooltip = "Sell for <color=Gold>$" + (Data.actorTypes_array[fp.actorTypeIDnum].value * Globals.BOAT_SELL_MULT).ToString();

				// Crewless boats in a fleet of more than one show Sell at a port location and
				// Trash when there is no current location; at a non-port location they show
				// neither.
				if (fleet.getBoats()[i].getHowManyCrew() <= 0 && fleet.getBoats().Count > 1) {
					if (Game1.currentGameState.getCurrentLocation() != null) {
						if (Game1.currentGameState.getCurrentLocation().port)
							fleetGrid.uiPartsDict["sellBoat" + i].visible = true;
					} else fleetGrid.uiPartsDict["trashBoat" + i].visible = true;
				}

				// Width is 34 per required crew plus 6: a minimum crew of 3 gives 108.
				fleetGrid.uiPartsDict["minCrewBG" + i].size.X = 34 * Data.actorTypes_array[fp.actorTypeIDnum].minimumCrew + 6;

				fp.clearPaletteOverride();
				fp.DrawStatusEffects(new Vector2(-1, -1), 0f, 0f, false);
				for (int j = 0; j < maxCrew; j++) {
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j]).value2 = fp.ID;
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j]).value = "";
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).value = "";
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).value = "";
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_XP"]).value = "";
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).visible = false;
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).visible = false;
					((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_XP"]).visible = false;
					fleetGrid.uiPartsDict["b" + i + "_c" + j + "_*"].visible = false;
				}
				// Crew paging offset: it stays 0 unless the crew exceeds 9, then it is read from
				// the IDnum that the first crew cell received on an earlier refresh. Example: 12
				// crew at offset 0 shows the next arrow, because 12 is more than 8.
				int firstValidCrew = 0;
				if (fp.crew.Count > maxCrew) firstValidCrew = ((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + (0)]).IDnum;
				if (firstValidCrew == 0) fleetGrid.uiPartsDict["minCrewBG" + i].visible = true;
				fleetGrid.uiPartsDict["nextCrewBoat" + i].visible = false;
				fleetGrid.uiPartsDict["prevCrewBoat" + i].visible = false;
				((Button)fleetGrid.uiPartsDict["nextCrewBoat" + i]).value = pos;
				((Button)fleetGrid.uiPartsDict["prevCrewBoat" + i]).value = pos;

				if (fp.crew.Count - firstValidCrew > maxCrew - 1) fleetGrid.uiPartsDict["nextCrewBoat" + i].visible = true;
				if (firstValidCrew > 0) fleetGrid.uiPartsDict["prevCrewBoat" + i].visible = true;
				// Cell j shows crew[firstValidCrew + j] for cells that exist. HP and MP bars
				// appear only below their maximums, and XP is shown for every filled cell.
				for (int j = 0; j < fp.crew.Count; j++)
					if (fp.crew[j] != null) {
						if (fleetGrid.uiPartsDict.ContainsKey("b" + i + "_c" + j)) {
							((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j]).value2 = fp.ID;
							if (fp.crew.Count > firstValidCrew + j)
								((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j]).value = fp.crew[firstValidCrew + j].ID;
							((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j]).IDnum = firstValidCrew + j;

							if (fp.crew.Count > firstValidCrew + j)
								((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).value = fp.crew[firstValidCrew + j].ID;
							((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).visible = false;
							if (fp.crew.Count > firstValidCrew + j) {
								Actor crew = ZoneManager.I.getActor(fp.crew[firstValidCrew + j].ID, false, false);
								if (crew != null)
									if (crew.getActorValue("HP") < crew.getActorValue("HPMax"))
										((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_HP"]).visible = true;
								if (fp.crew.Count > firstValidCrew + j)
									((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).value = fp.crew[firstValidCrew + j].ID;
								((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).visible = false;

								if (crew != null)
									if (crew.getActorValue("MP") < crew.getActorValue("MPMax"))
										((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_MP"]).visible = true;

								((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_XP"]).visible = true;
								((UIActorContent)fleetGrid.uiPartsDict["b" + i + "_c" + j + "_XP"]).value = fp.crew[firstValidCrew + j].ID;
							}
						}
					}
				// Every stat part gets the boat ID. Inventory parts are pointable only while their
				// fValue2 is below the boat type's inventorySize.
				foreach (UIPart ui in ((UIGroup)fleetGrid.uiPartsDict["boatStats" + i]).uiParts) {
					((UIActorContent)ui).value = pos;
					if (((UIActorContent)ui).stat == "inventory") { 
						((UIActorContent)ui).canBePointedAtByButtonCursor = true;
						if (((UIActorContent)ui).fValue2 >= Data.actorTypes[fp.actorTypeID].inventorySize) ((UIActorContent)ui).canBePointedAtByButtonCursor = false;
					}
				}
			}
			// The window fits one more row than there are boats, capped at 9 rows, plus 20.
			// Example: 3 boats gives 20 + 4 rows. The grid height fits the boats exactly.
			fleetWindow.size.Y = 20 + (fleetGrid.cellSize.Y + fleetGrid.cellBorderSize.Y) * Math.Min(9, (boatNum + 1));
			fleetGrid.size.Y = (fleetGrid.cellSize.Y + fleetGrid.cellBorderSize.Y) * boatNum;
			UIManager.I.bringWindowToFront(fleetWindow);
			pointButtonCursorAt(fleetWindow, fleetGrid.uiPartsDict["b" + 0 + "_c" + 0], true);
			fleetWindow.visible = true;
		}
		/// <summary>
		/// In travel mode the window stays open while an actor is held.
		/// </summary>
		public void close_fleetWindow() {
			if (currentMode == gameMode.travel)
				if (heldActor != null)
					return;
			fleetWindow.visible = false;
		}
	}
}
