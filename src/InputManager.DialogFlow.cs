using Microsoft.Xna.Framework.Input;
using Tactics.UI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using Tactics.Dialog;
using System.Xml.Serialization;
using System.Linq;
using Steamworks;

namespace Tactics
{
	public sealed partial class InputManager
	{
		/// <summary>
		/// An empty itemID only hides the picker; otherwise the grid is rebuilt with one button per
		/// quantity, and quantityMax is stored for later use.
		/// </summary>
		void reassign_buildItem_quantitySelectWindow (string itemID = "")
		{
			if (itemID == "") {
				buildItem_quantitySelectWindow.visible = false;
				return;
			}
			
			int quantityMultiplier = 1;
			ItemType iT = Data.itemTypes [itemID];
			int quantityMax = 20;
			// Currency keeps 20 buttons but steps by 10. An item whose sprite changes with
			// quantity gets one button per sprite step plus one, so quantityChangesSpriteUpTo = 4
			// gives quantities 1..5. The palette flag is checked last and forces 8 buttons in
			// every case.
			if (iT.special.Contains (ItemType.specialProperty.currency))
				quantityMultiplier = 10;
			else if (iT.quantityChangesSpriteUpTo > 0)
				quantityMax = iT.quantityChangesSpriteUpTo + 1;
			if (iT.special.Contains (ItemType.specialProperty.quantityIncreasesPaletteRZoneMisc)) {
				quantityMax = 8;
			}
			
			buildItem_quantitySelectWindow.visible = true;
			// The corner sits 6 px up and left of the mouse, so the cursor opens inside the first
			// button.
			buildItem_quantitySelectWindow.position = ControlsManager.I.mousePos () - new Vector2 (6, 6);
			// The grid is at most 10 buttons wide, 33 px each, and rounds rows up.
			// 20 buttons give 330×66, 8 give 264×33, and 15 give 330×66, so a partial last row
			// still fits the window height.
			buildItem_quantitySelectWindow.size = new Vector2 (Math.Min (10, quantityMax) * 33, Math.Max (1, (quantityMax + 9) / 10) * 33);
			
			UIManager.I.bringWindowToFront (buildItem_quantitySelectWindow.name);
			// The grid object is reused across calls, so old buttons must be cleared before new
			// ones are added.
			buildItem_quantitySelectWindow_selectGrid.clearUIParts ();
			
			// One Item is reused, and its quantity is set on each pass so the palette values read
			// at 59–61 match that button's quantity.
			Item item = new Item (itemID, 1, -1);
			string textureFile = "items";
			if (!string.IsNullOrEmpty (iT.texture))
				textureFile = iT.texture;
			for (int i = 0; i < quantityMax; i++) {
				// Quantities run 1, 2, …, quantityMax; for currency they run 1, 11, 21, …, 191
				// across 20 buttons.
				int q = i * quantityMultiplier + 1;
				item.quantity = q;
				// Each button fires "assignItem_quantity" with the item ID and its quantity q as
				// arguments.
				Button b = new Button (textureFile, iT.getSourceRect (false, false, q), Vector2.Zero, new Vector2 (2, 2) * Game1.tileVector2, "assignItem_quantity", itemID, q, null, false, "", "", "");
				b.text = " " + q;
				b.textPosition = new Vector2 (0, 0);
				b.upColor_text = Color.White;
				b.font = "thickIcons";
				b.drawBGFillFontIfPossible = true;
				
				b.value = itemID;
				b.pR = item.getpR ();
				b.pG = item.getpG ();
				b.pB = item.getpB ();
				b.hoverOutlineThicknessMod = 2;
				buildItem_quantitySelectWindow_selectGrid.addUIPart (b);
			}
			
			buildItem_quantitySelectWindow_maxQuantity = quantityMax;
		}
		
		/// <summary>
		/// Rebuilds the whole window through setup_buildItemSelectWindow, keeping the window's
		/// visibility and which of the eleven category grids were shown. The flags must be read
		/// before the clear at 85, because the parts they come from are discarded.
		/// </summary>
		public void refreshBuildItemSelectWindow ( )
		{
			bool visible = buildItem_selectWindow.visible;
			
			bool gridItem_visible = buildItem_selectWindow.uiPartsDict ["gridItem"].visible;
			bool gridWeapon_visible = buildItem_selectWindow.uiPartsDict ["gridWeapon"].visible;
			bool gridArmor_visible = buildItem_selectWindow.uiPartsDict ["gridArmor"].visible;
			bool gridFurn_visible = buildItem_selectWindow.uiPartsDict ["gridFurn"].visible;
			bool gridBuild_visible = buildItem_selectWindow.uiPartsDict ["gridBuild"].visible;
			bool gridLand_visible = buildItem_selectWindow.uiPartsDict ["gridLand"].visible;
			bool gridPlant_visible = buildItem_selectWindow.uiPartsDict ["gridPlant"].visible;
			bool gridOverworld_visible = buildItem_selectWindow.uiPartsDict ["gridOverworld"].visible;
			bool gridHazard_visible = buildItem_selectWindow.uiPartsDict ["gridHazard"].visible;
			bool gridTool_visible = buildItem_selectWindow.uiPartsDict ["gridTool"].visible;
			bool gridActor_visible = buildItem_selectWindow.uiPartsDict ["gridActor"].visible;
			
			buildItem_selectWindow.uiParts.Clear ();
			buildItem_selectWindow.uiPartsDict.Clear ();
			UIManager.I.removeWindow (buildItem_selectWindow);
			setup_buildItemSelectWindow ();
			// The window is shown while the grid flags are restored, then reset to its saved
			// visibility at the end.
			buildItem_selectWindow.visible = true;
			buildItem_selectWindow.uiPartsDict ["gridItem"].visible = gridItem_visible;
			buildItem_selectWindow.uiPartsDict ["gridWeapon"].visible = gridWeapon_visible;
			buildItem_selectWindow.uiPartsDict ["gridArmor"].visible = gridArmor_visible;
			buildItem_selectWindow.uiPartsDict ["gridFurn"].visible = gridFurn_visible;
			buildItem_selectWindow.uiPartsDict ["gridBuild"].visible = gridBuild_visible;
			buildItem_selectWindow.uiPartsDict ["gridLand"].visible = gridLand_visible;
			buildItem_selectWindow.uiPartsDict ["gridPlant"].visible = gridPlant_visible;
			buildItem_selectWindow.uiPartsDict ["gridOverworld"].visible = gridOverworld_visible;
			buildItem_selectWindow.uiPartsDict ["gridHazard"].visible = gridHazard_visible;
			buildItem_selectWindow.uiPartsDict ["gridTool"].visible = gridTool_visible;
			buildItem_selectWindow.uiPartsDict ["gridActor"].visible = gridActor_visible;
			buildItem_selectWindow.visible = visible;
		}
		
		/// <summary>
		/// Reorders modsGrid so its parts follow DataManager's mod order. Parts are matched by mod
		/// ID; any part with no matching mod is appended afterwards in dictionary order.
		/// </summary>
		void sortMods ()
		{
			List<KeyValuePair<string, int>> keys_order = new List<KeyValuePair<string, int>> ();
			foreach (ModInfo mI in DataManager.modInfos.Values)
				keys_order.Add (new KeyValuePair<string, int> (mI.ID, mI.order));
			DataManager.sortAllModsByOrder (ref keys_order);
			// A copy is needed because the grid's own dictionary is cleared before parts are
			// re-added.
			Dictionary<string, UIPart> dict = new Dictionary<string, UIPart> (modsGrid.uiPartsDict);
			modsGrid.uiParts.Clear ();
			modsGrid.uiPartsDict.Clear ();
			foreach (KeyValuePair<string, int> kvp in keys_order) {
				if (dict.ContainsKey (kvp.Key)) {
					modsGrid.addUIPart (dict [kvp.Key]);
					dict.Remove (kvp.Key);
				}
			}
			foreach (UIPart p in dict.Values)
				modsGrid.addUIPart (p);
		}
		
		/// <summary>
		/// Looks for an override of dialogID whose requirement passes with the player as subject;
		/// only the first match acts. Returns true if one fired. If the target node has statements,
		/// the override starts a new talk with that node's speaker. If it does not, the override's
		/// effects run directly.
		/// </summary>
		public bool tryDialog (string dialogID)
		{
			bool tryDialogTriggered = false;
			
			if (Data.dialogNodeOverrides.ContainsKey (dialogID)) {
				foreach (DialogNodeOverride dNO in Data.dialogNodeOverrides[dialogID]) {
					if (dNO.fReq == null || dNO.fReq.calculate (ZoneManager.I.getPlayer (), null) > 0) {
						tryDialogTriggered = true;
						
						// Marks the override node as seen through its "D_" global var.
						// anyLegitTryDialogs treats 0 as unseen.
						if (dNO.ID != I.currentDialogNode)
							Game1.currentGameState.modGlobalVar ("D_" + dNO.ID, 1);
						
						// make sure to override speaker not just NPC (who we are talking to) because dialogNodeOverride may be y=tryalled from a different node
						if (Data.dialogNodes.ContainsKey (dNO.ID) && Data.dialogNodes [dNO.ID].statements.Count > 0) {
							I.overriddenDialogNode = dialogID;
							I.overriddenDialogSpeaker = "";
							// The node's effect list is replaced in place with the override's
							// effects, and this persists in Data.dialogNodes.
							Data.dialogNodes [dNO.ID].specialEffect.Clear ();
							Data.dialogNodes [dNO.ID].specialEffect.AddRange (dNO.specialEffect);
							I.talkToActor (Data.dialogNodes [dNO.ID].speakerOverride, false, dNO.ID, false);
						}
						else {
							foreach (string effect in dNO.specialEffect)
								DialogNode.executeSpecialDialogEffect (effect, I.currentActorTalkingTo, dNO.ID);
						}
						
						break;
					}
				}
			}
			
			return tryDialogTriggered;
		}

		/// <summary>
		/// Used by changeToDialogNode. The requirement is checked with the talking party member as
		/// subject and the NPC as second actor, and the first passing override wins. Returns null
		/// when none matches, leaving dialogID unchanged.
		/// </summary>
		public DialogNodeOverride tryDialog (ref string dialogID)
		{
			if (Data.dialogNodeOverrides.ContainsKey (dialogID)) {
				foreach (DialogNodeOverride dNO in Data.dialogNodeOverrides[dialogID]) {
					if (dNO.fReq == null || dNO.fReq.calculate (ZoneManager.I.getActor (playerTalker, false, false, false), ZoneManager.I.getActor (currentActorTalkingTo, true)) > 0) {
						if (Data.dialogNodes [dNO.ID].statements.Count > 0) {
							// overriddenDialogNode keeps the original ID, so "overridden" and
							// "overrideNext" can later reach it.
							overriddenDialogNode = dialogID; // hax so last special DialogNode XP give doesn't crash
							overriddenDialogSpeaker = currentActorTalkingTo;
							// The caller now goes to the override node instead of the requested
							// one.
							dialogID = dNO.ID; 
							// Unless completeOverride is set, the override node takes over the
							// original's next node and options. Unless overrideSpecialEffects is
							// set, it also takes over the original's effects.
							if (!dNO.completeOverride)
								Data.dialogNodes [dNO.ID].useNextNodeAndOptions (Data.dialogNodes [overriddenDialogNode]);
							if (!dNO.overrideSpecialEffects)
								Data.dialogNodes [dNO.ID].useSpecialEffects (Data.dialogNodes [overriddenDialogNode]);
							if (dNO.specialEffect.Count > 0) {
								// The override's effects are appended to the shared node, skipping
								// any the node already holds.
								foreach (string effect in dNO.specialEffect)
									if (!Data.dialogNodes [dNO.ID].specialEffect.Contains (effect))
										Data.dialogNodes [dNO.ID].specialEffect.Add (effect);
								// When overrideSpecialEffects is set, the effects run here,
								// because changeToDialogNode skips node effects in that case.
								if (dNO.overrideSpecialEffects) {
									// This loops over a copy, so an effect that edits the list
									// cannot break the enumeration.
									foreach (string effect in dNO.specialEffect.ToArray())
										DialogNode.executeSpecialDialogEffect (effect, currentActorTalkingTo, dialogID);
								}
							}
							
							return dNO; // if we're changing the DialogNode, don't do any more special effects. Allows default behavior with first non-redirect DialogNode
						}
						else {
							// With no statements, dialogID stays the original. The caller then
							// runs the original node's effects, unless overrideSpecialEffects is
							// set.
							overriddenDialogNode = dialogID; // hax so last special DialogNode XP give doesn't crash
							overriddenDialogSpeaker = currentActorTalkingTo;
							foreach (string effect in dNO.specialEffect)
								DialogNode.executeSpecialDialogEffect (effect, currentActorTalkingTo, dNO.ID);
							if (!dNO.overrideSpecialEffects)
								Data.dialogNodes [dNO.ID].useSpecialEffects (Data.dialogNodes [overriddenDialogNode]);
							return dNO;
						}
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Only tests overrides and never runs them. With includeDialogsWeHaveSeenAlready false, a
		/// passing override counts only if its "D_" var is still 0.
		/// </summary>
		public bool anyLegitTryDialogs (string dialogID, bool includeDialogsWeHaveSeenAlready = true)
		{
			if (Data.dialogNodeOverrides.ContainsKey (dialogID)) {
				foreach (DialogNodeOverride dNO in Data.dialogNodeOverrides[dialogID]) {
					if (dNO.fReq == null || dNO.fReq.calculate (ZoneManager.I.getPlayer (), null) > 0) {
						if (includeDialogsWeHaveSeenAlready || Game1.currentGameState.getGlobalVar ("D_" + dNO.ID) == 0)
							return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Starts a conversation and returns true only when a dialog node ends up on screen. The
		/// node comes from dialogNodeIDOverride, or else from the actor's own dialogNodeID. The
		/// node's speakerOverride then replaces the actor to talk to.
		/// </summary>
		public bool talkToActor (string actor, bool pointCameraBetweenUs = true, string dialogNodeIDOverride = "", bool talkerMustBeAbleToActToTalk = true)
		{
			Actor a = ZoneManager.I.getActor (actor, true);
			if (a == null)
				return false;
			
			nextDialogNode_hideWindow = false;
			
			resizePCDialogWindow (0);
			
			string useDialogNode = a.dialogNodeID;
			if (dialogNodeIDOverride != "")
				useDialogNode = dialogNodeIDOverride;
			if (useDialogNode == "" || !Data.dialogNodes.ContainsKey (useDialogNode))
				return false;

			if (Data.dialogNodes [useDialogNode].speakerOverride != "") {
				actor = Data.dialogNodes [useDialogNode].speakerOverride;
				a = ZoneManager.I.getActor (actor, true);
				if (a == null)
					return false;
			}

			// Actors whose type is a boat skip the isAbleToAct check.
			if (talkerMustBeAbleToActToTalk)
				if (!Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
					if (!ZoneManager.I.getActor (actor, true).isAbleToAct ())
						return false;
			facingArrowWindow.visible = false;
			
			UIManager.I.bringWindowToFront (dialogWindowNPC.name);
			UIManager.I.bringWindowToFront (dialogWindowPC.name);
			
			refreshNPCPortrait ();
			
			currentActorTalkingTo = actor;
			Actor player = ZoneManager.I.getPlayer (true);
			// If the player is incapacitated, the first party member who is not takes over. If all
			// are incapacitated, the method returns false.
			if (player != null)
			if (player.incapacitated) {
				foreach (Actor a2 in Game1.currentGameState.partyActors)
				if (!a2.incapacitated) {
					player = a2;
					break;
				}
			}
			if (player != null) {
				// break if no play available
				if (player.incapacitated)
					return false;
				
				playerTalker = player.ID;
			} else
				playerTalker = "";
			// This facing is restored by changeToDialogNode when the dialog ends.
			talkerPreviousFacingRot = ZoneManager.I.getActor (actor, true).facingRot;
			if (ZoneManager.I.combatMode)
				AIManager.I.paused = true;
			
			// "auto_text" rewrites statement 0 and animation 0 of the shared node. It uses the
			// power of the speaker's combat group and the party's power.
			if (Data.dialogNodes [useDialogNode].specialEffect.Contains ("auto_text")) { // weird. we need some power-level logic to choose what to say
				float PCPowerLevel = ZoneManager.I.getPowerLevelOfActorCombatGroup (actor);
				float myPowerLevel = Game1.currentGameState.getPartyPowerLevel (false);
				Data.dialogNodes [useDialogNode].statements [0] = DialogNode.createDialogString (PCPowerLevel, myPowerLevel, a, 1, 5);

				float conf = a.getConfidenceLevel (PCPowerLevel, myPowerLevel, 1);
				Data.dialogNodes [useDialogNode].animations [0] = "";
				// If confidence is above 1, the actor looks angry only when aggressiveness is
				// above .5. From .5 to 1, it is angry when aggressiveness is above .3, otherwise
				// scared. At .5 or below, it is always scared. For example, conf .8 with
				// aggressiveness .2 gives "scared".
				if (conf > 1) {
					if (a.aggressiveness > .5f)
						Data.dialogNodes [useDialogNode].animations [0] = "angry";
				}
				else if (conf > .5f) {
					if (a.aggressiveness > .3f)
						Data.dialogNodes [useDialogNode].animations [0] = "angry";
					else
						Data.dialogNodes [useDialogNode].animations [0] = "scared";
				} else {
					Data.dialogNodes [useDialogNode].animations [0] = "scared";
				}
			}
			
			// changeToDialogNode may apply an override, re-enter talkToActor for a new speaker, or
			// end the dialog. The check below handles the case where it ended.
			changeToDialogNode (useDialogNode);
#region validate talkable on the first dialog node
			// An unknown or statement-less node leaves dialog mode for combat or travel. Otherwise
			// the player would be stuck in a dialog with nothing to show.
			if (!Data.dialogNodes.ContainsKey (currentDialogNode) || Data.dialogNodes [currentDialogNode].statements.Count == 0) { // played has no dialog, end it so we aren't stuck
				if (currentMode == gameMode.dialog) {
					if (ZoneManager.I.combatMode)
						changeMode (gameMode.combat);
					else
						changeMode (gameMode.travel);
				}
				return false;
			}
#endregion
			changeMode (gameMode.dialog);
			// The second argument to playSpeechSound is .1f normally, and 1 only when
			// currentActorTalkingTo was cleared along the way.
			if (currentDialogNode != "" && !Data.dialogNodes [currentDialogNode].specialEffect.Contains ("noSpeechFXLookOrAnim")) {
				if (currentActorTalkingTo != "")
					a.playSpeechSound (0, .1f);
				else
					a.playSpeechSound (0, 1);
			}

			((UIActorContent)dialogWindowNPC.uiPartsDict ["portrait"]).value = actor;
			dialogWindowNPC.uiPartsDict ["dialog"].textColor = Globals.UI_textColor;
			((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).upColor_text = Globals.UI_textColor;
			if (ZoneManager.I.getActor (currentActorTalkingTo) != null)
				((UIDynamicText)dialogWindowNPC.uiPartsDict ["NPCname"]).assignText ("<dropShadow=" + a.name + "=" + Globals.UI_stone.R + "," + Globals.UI_stone.G + "," + Globals.UI_stone.B + ">");
			string statementDialogString = "";
			if (Data.dialogNodes [currentDialogNode].statements.Count > 0)
				statementDialogString = a.statementPrefix + Data.dialogNodes [currentDialogNode].statements [currentDialogLine];
			((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).assignText (statementDialogString, dialogWindowNPC.size.X - 32 * 3, currentActorTalkingTo);

			((UIActorContent)dialogWindowPC.uiPartsDict ["portrait"]).value = playerTalker;
			// Player options appear only on the node's last statement. Otherwise the player window
			// is hidden and moved to the screen's bottom edge.
			if (currentDialogLine == Data.dialogNodes [currentDialogNode].statements.Count - 1)
				refreshDialogOptions();
			else {
				dialogWindowPC.visible = false;
				dialogWindowPC.position.Y = Game1.screenRectangle.Height;
			}
			TileCoord pCTC = TileCoord.Zero;
			float maxHeight = 200;
			// somewhat arbitrary. possibly variable by player size? but not really headroom necessary. ima smash it
			resizeNPCDialogWindow (maxHeight);

			if (player != null) {
				pCTC = player.positionTC;

				// For the main player, the position comes from getPlayer() instead of the talker
				// object.
				if (player.ID == Game1.currentGameState.mainPlayerActorID)
					pCTC = ZoneManager.I.getPlayer ().positionTC;

				if (ZoneManager.I.getActor (currentActorTalkingTo, false, false, false) != null) {
					// The camera is moved only when the node has no pointCamera or cameraAtPoint
					// effect, since those effects place the camera themselves. In overseer mode,
					// only the point-between-us case moves it.
					bool cameraAtPointSpecEffectInDialog = true;
					foreach (string se in Data.dialogNodes [currentDialogNode].specialEffect) {
						if (se.StartsWith ("pointCamera") || se.StartsWith ("cameraAtPoint")) {
							cameraAtPointSpecEffectInDialog = false;
							break;
						}
					}
					if (cameraAtPointSpecEffectInDialog) {
						if (pointCameraBetweenUs) {
								Game1.camera.pointCameraAt (ZoneManager.I.getPlayer ().position, ZoneManager.I.getActor (actor, false, false, false).position, false);
						} else if (!ZoneManager.I.z.overseerMode)
							Game1.camera.pointCameraAt (currentActorTalkingTo, false);
					}
				}
			} 
			
			if (!ZoneManager.I.z.overseerMode) {
				if (player != null && ZoneManager.I.getActor (actor, false, false, false) != null) {
					// actors play speech sounds now
					bool look = !Data.dialogNodes [currentDialogNode].specialEffect.Contains ("noSpeechFXLookOrAnim");
					bool playerLook = look;
					foreach (string sE in Data.dialogNodes [currentDialogNode].specialEffect) {
						if (sE.StartsWith ("facingRot"))
							look = false;
						if (sE.StartsWith ("playerFacingRot"))
							playerLook = false;
					}
					if (playerLook)
						if (shouldActorLookAtTalker (player))
							player.lookAtActor (actor);
					if (look)
						if (shouldActorLookAtTalker (ZoneManager.I.getActor (actor, false, false, false)))
							ZoneManager.I.getActor (actor, false, false, false).lookAt (pCTC.ToVector2 ());
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Used for START! screen to show pre-game dialog
		/// </summary>
		public void talkToNoOne (string dialogNode, string NPCName = "", float sizeY = -1)
		{
			// Shows a node with no actor as speaker. If the node's speakerOverride or NPCName
			// names an existing actor, it hands off to talkToActor instead. A sizeY of zero or
			// less becomes 200, and the continue marker sits 26 px above the bottom (174 for 200).
			if (dialogNode == "" || !Data.dialogNodes.ContainsKey (dialogNode))
				return;
			
			if (sizeY <= 0)
				sizeY = 200;
			
			nextDialogNode_hideWindow = false;
			
			dialogWindowNPC.size.Y = sizeY;
			dialogWindowNPC.uiPartsDict ["clickContinue"].position.Y = sizeY - 26;
			
			string dialogSpeakerOverride = Data.dialogNodes [dialogNode].speakerOverride;
			// A speakerOverride that names no actor becomes the displayed name, replacing NPCName.
			if (dialogSpeakerOverride != "") {
				if (ZoneManager.I.getActor (dialogSpeakerOverride, true) != null) {
					talkToActor (dialogSpeakerOverride, false, dialogNode, false);
					return;
				} else
					NPCName = dialogSpeakerOverride;
			}
			
			facingArrowWindow.visible = false;

			if (NPCName != "") {
				if (ZoneManager.I.getActor (NPCName, true) != null) {
					// Unlike the call at 396, this one keeps the default that the speaker must be
					// able to act.
					talkToActor (NPCName, false, dialogNode);
					return;
				} else if (dialogSpeakerOverride != "")
					NPCName = dialogSpeakerOverride;
			}
			
			currentActorTalkingTo = "";

			// In combat, the party member whose turn it is does the talking; otherwise the player
			// does. The incapacitated fallback then applies as in talkToActor.
			Actor player = ZoneManager.I.getPlayer ();
			if (ZoneManager.I.combatMode)
			if (Game1.currentGameState.partyActors.Contains (ZoneManager.I.getCurrentActor ()))
				player = ZoneManager.I.getCurrentActor ();
			if (player != null)
			if (player.incapacitated) {
				foreach (Actor a2 in Game1.currentGameState.partyActors)
				if (!a2.incapacitated) {
					player = a2;
					break;
				}
			}
			if (player != null) {
				// break if no play available
				if (player.incapacitated)
					return;

				playerTalker = player.ID;
			} else
				playerTalker = "";
			if (ZoneManager.I.combatMode)
				AIManager.I.paused = true;
			
			changeToDialogNode (dialogNode);
			changeMode (gameMode.dialog);

			((UIActorContent)dialogWindowNPC.uiPartsDict ["portrait"]).value = "";
			// With no actor portrait, the node's portraitIcon is shown instead.
			dialogWindowNPC.uiPartsDict ["portraitIcon"].texture = Data.dialogNodes[currentDialogNode].portraitIcon;
			dialogWindowNPC.uiPartsDict ["dialog"].textColor = Globals.UI_textColor;
			((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).upColor_text = Globals.UI_textColor;
			((UIDynamicText)dialogWindowNPC.uiPartsDict ["NPCname"]).assignText ("<dropShadow=" + NPCName + "=" + Globals.UI_stone.R + "," + Globals.UI_stone.G + "," + Globals.UI_stone.B + ">");
			// This guard skips nodes whose current line index has no statement, for example empty
			// nodes.
			if (currentDialogLine < Data.dialogNodes [currentDialogNode].statements.Count) {
				string seg = Data.dialogNodes [currentDialogNode].statements [currentDialogLine];
				((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).assignText (seg, dialogWindowNPC.uiPartsDict ["dialog"].size.X - 32 * 3, currentActorTalkingTo);
			}

			((UIActorContent)dialogWindowPC.uiPartsDict ["portrait"]).value = playerTalker;
			if (currentDialogLine == Data.dialogNodes [currentDialogNode].statements.Count - 1)
				refreshDialogOptions();
			else {
				dialogWindowPC.visible = false;
				dialogWindowPC.position.Y = Game1.screenRectangle.Height;
			}
			refreshNPCPortrait ();
		}
		
		/// <summary>
		/// Moves the dialog to a node ID, or ends it when the ID is empty or unknown. Trade mode,
		/// the buy price multiplier and container UIs are reset on every call.
		/// </summary>
		public void changeToDialogNode (string dialogNodeID)
		{
			dialogUseItemModeButtonCursor = false; // shouldn't be high... but "using quest item" dialog doesn't use it anymore and breaks when always high
			Globals.tradeMode = false;
			Globals.buyPriceMult = 1;
			clearAllContainerUIs ();
			
			bool overrideWasInputted = false;
			
			if (dialogNodeID == "previous")
				dialogNodeID = previousDialogNode;

			if (dialogNodeID == "overridden") {
				dialogNodeID = overriddenDialogNode;
				overrideWasInputted = true;
			}
			
			if (dialogNodeID == "overrideNext") {
				// "overrideNext" follows the next node of the original node that the last override
				// replaced.
				dialogNodeID = Data.dialogNodes [overriddenDialogNode].getNextNodeID ();
				overrideWasInputted = true;
			}
			
			// Ending the dialog restores the NPC's idle pose and its facing from before the talk,
			// then returns to the mode that preceded dialog. Dialog can't be returned to, so it is
			// not left as that mode's previous mode (the console's close would re-enter it).
			if (dialogNodeID == "" || !Data.dialogNodes.ContainsKey (dialogNodeID)) { // dialog has ended... leave dialog mode, incl. for pre-game dialog (START screen).
				if (ZoneManager.I.getActor (currentActorTalkingTo, true) != null) {
					ZoneManager.I.getActor (currentActorTalkingTo, true).animateIdle ();
					ZoneManager.I.getActor (currentActorTalkingTo, true).facingRot = talkerPreviousFacingRot;
				}
				currentActorTalkingTo = "";
				dialogNodeID = "";
				previousDialogNode = "";
				currentDialogLine = 0;
				changeMode (previousMode);
				if (previousMode == gameMode.dialog)
					previousMode = ZoneManager.I.combatMode ? gameMode.combat : gameMode.travel;
				// On a gamepad, a held use button is ignored until released, so the press that
				// closed the dialog is not taken again.
				if (ControlsManager.I.padInsteadOfKeyboard && ControlsManager.I.commandHeld ["use"] > 0)
					buttonCursor_disableUntilNextUseRelease = true;
			} else {
				facingArrowWindow.visible = false;
				if (ZoneManager.I.getActor (currentActorTalkingTo, true) == null)
					currentActorTalkingTo = "";
				
				// tryDialog may replace dialogNodeID with an override node, or run override
				// effects directly.
				DialogNodeOverride dNO = tryDialog (ref dialogNodeID);
				
				// previousDialogNode is recorded before currentDialogNode changes, and it is what
				// "previous" resolves to.
				previousDialogNode = currentDialogNode;
				
				if (dialogNodeID != "") {
					string newTalkSpeaker = Data.dialogNodes [dialogNodeID].speakerOverride;
					// After "overridden" or "overrideNext", a node with no speakerOverride of its
					// own keeps the speaker saved when the override fired.
					if (overrideWasInputted)
						if (newTalkSpeaker == "")
							newTalkSpeaker = overriddenDialogSpeaker;

					if (newTalkSpeaker != "")
					if (newTalkSpeaker != currentActorTalkingTo) {
						// If the new speaker is an existing actor, talkToActor restarts the talk
						// with this same node. Otherwise only the name label changes.
						if (ZoneManager.I.getActor (newTalkSpeaker, true) != null) {
							if (currentActorTalkingTo != "")
								ZoneManager.I.getActor (currentActorTalkingTo, true).animateIdle ();
							currentActorTalkingTo = newTalkSpeaker;
							talkToActor (currentActorTalkingTo, false, dialogNodeID, false);
							return; // will execute this method again with changeToDialogNode("");
						} else { // save new speaker so tryDialogs don't keep setting it over and over, and it can be accessed with "%N"
							((UIDynamicText)dialogWindowNPC.uiPartsDict ["NPCname"]).assignText ("<dropShadow=" + newTalkSpeaker + "=" + Globals.UI_stone.R + "," + Globals.UI_stone.G + "," + Globals.UI_stone.B + ">");
						}
					}
				}
				
				Game1.currentGameState.modGlobalVar ("D_" + dialogNodeID, 1);
				currentDialogNode = dialogNodeID;
				// The NPC returns to idle unless the line index left from the previous node points
				// at a non-empty animation in the new node.
				if (currentActorTalkingTo != "")
					if (!(currentDialogLine != -1 && Data.dialogNodes [currentDialogNode].animations.Count > currentDialogLine) || Data.dialogNodes [currentDialogNode].animations [currentDialogLine] == "")
						ZoneManager.I.getActor (currentActorTalkingTo, true).animateIdle ();
				// -1 means no statement is shown yet, so the next advanceDialog reveals statement
				// 0.
				currentDialogLine = -1;

				// Node effects are skipped when the override ran its own effects in their place.
				if (dNO == null || !dNO.overrideSpecialEffects)
				foreach (string str in Data.dialogNodes[dialogNodeID].specialEffect)
					DialogNode.executeSpecialDialogEffect (str, currentActorTalkingTo, currentDialogNode);
				if (currentDialogNode == "")
					return; // with support for multiple dialogs we might call sD.eCA.endTalkingTo and change dialog without wanting

				if (Globals.DyslexicFontMode) {
					((UIDynamicText)dialogWindowNPC.uiPartsDict ["NPCname"]).font = "dyslexic";
					((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).font = "dyslexic";
				} else {
					((UIDynamicText)dialogWindowNPC.uiPartsDict ["NPCname"]).font = "bigDPComic";
					((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).font = "bigDPComic";
				}
				string nextNodeID = Data.dialogNodes [currentDialogNode].getNextNodeID ();
				// An empty node with no usable options is passed over to its next node. This
				// recursion reaches the end branch when the next ID is empty or unknown.
				if (Data.dialogNodes [currentDialogNode].statements.Count == 0 && !Data.dialogNodes [currentDialogNode].anyUsableDialogOptions ()) // in case the node hasn't been visited and was empty. keep advanceD inside (and DM constantly calling DialogNode.hasUsableDo...
					changeToDialogNode (nextNodeID);
				else if (currentDialogLine == -1)
					advanceDialog ();
				if (currentDialogNode == "")
					return; // with support for multiple dialogs we might call sD.eCA.endTalkingTo and change dialog without wanting

				if (currentActorTalkingTo != "")
					if (!Data.dialogNodes [currentDialogNode].specialEffect.Contains ("noSpeechFXLookOrAnim") || currentDialogLine > 0)
						if (currentDialogLine >= 0 && Data.dialogNodes[currentDialogNode].animations.Count > currentDialogLine && Data.dialogNodes[currentDialogNode].animations[currentDialogLine] != "")
							ZoneManager.I.getActor (currentActorTalkingTo, true).animator.Animate (Data.dialogNodes[currentDialogNode].animations[currentDialogLine]);
				refreshNPCPortrait ();
			}
		}
		
		/// <summary>
		/// Advances one statement. While the text is still revealing, a press (unless forced or at
		/// line -1) reveals it all instead, and does not even do that while
		/// delay_preventInteraction is positive.
		/// </summary>
		void advanceDialog (bool forceAdvanceText = false)
		{
			if (currentDialogNode == "" || !Data.dialogNodes.ContainsKey (currentDialogNode))
				return;
			
			if (!forceAdvanceText) // overriden so windows that don't want dialog to slow can tell text to update quickly
				if (currentDialogLine != -1)
					if (UIManager.I.updatingUI.Contains (dialogWindowNPC.uiPartsDict ["dialog"])) {
						if (delay_preventInteraction <= 0)
							((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).revealAll ();
						return;
					}
			
			DialogNode useDialog = Data.dialogNodes [currentDialogNode];
			
			facingArrowWindow.visible = false;
			UIManager.I.cancelTimer ("advanceDialog");
			dialogWindowNPC.uiPartsDict ["dialog"].textColor = Globals.UI_textColor;
			((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).upColor_text = Globals.UI_textColor;
			dialogWindowNPC.uiPartsDict ["clickContinue"].position.X = dialogWindowNPC.size.X - 40;
			// The continue marker is hidden in cutscene mode or while an "advanceDialog" timer
			// exists.
			if (!ZoneManager.I.cutsceneMode && !UIManager.I.doesTimerExist ("advanceDialog"))
				dialogWindowNPC.uiPartsDict ["clickContinue"].visible = true;
			else
				dialogWindowNPC.uiPartsDict ["clickContinue"].visible = false;

			Actor talker = ZoneManager.I.getActor (currentActorTalkingTo);
			if (currentDialogLine < useDialog.statements.Count - 1) {
				currentDialogLine++;
				string seg2 = "";
				if (talker != null)
					seg2 += talker.statementPrefix;
				seg2 += useDialog.statements [currentDialogLine];
				((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).assignText (seg2, dialogWindowNPC.size.X - 32 * 3, currentActorTalkingTo);
				if (currentActorTalkingTo != "" && ZoneManager.I.getActor (currentActorTalkingTo, true) != null) {
					if (!useDialog.specialEffect.Contains ("noSpeechFXLookOrAnim") || currentDialogLine > 0)
						if (currentDialogLine >= 0 && useDialog.animations.Count > currentDialogLine) {
							if (useDialog.animations [currentDialogLine] != "")
								ZoneManager.I.getActor (currentActorTalkingTo, true).animator.Animate (useDialog.animations [currentDialogLine]);
							else
								ZoneManager.I.getActor (currentActorTalkingTo, true).animateIdle ();
						}
				}
				
				refreshNPCPortrait ();
				resizeNPCDialogWindow ();
				dialogWindowNPC.visible = true;
				// The hide flag hides the NPC window for this one statement, then resets.
				// talkToActor and talkToNoOne also clear it.
				if (nextDialogNode_hideWindow) {
					dialogWindowNPC.visible = false;
				}
				nextDialogNode_hideWindow = false; // if this node sets it, the NEXT one hides... infinite checkpoint saving mechanic potential!
				dialogWindowPC.visible = false; // this doesn't seem to block input, that's fine
			} else if (!useDialog.anyUsableDialogOptions ()) { // perhaps there was no response, we are done with this full dialog.
				string newNodeID = useDialog.getNextNodeID ();
				changeToDialogNode (newNodeID);
			}
			// Options appear once the last statement of a node that has usable options is on
			// screen.
			if (currentDialogNode != "" && useDialog.anyUsableDialogOptions () && currentDialogLine == useDialog.statements.Count - 1) {
				refreshDialogOptions();
			}
		}
		
		/// <summary>
		/// Steps back one statement, but stays put if the current or previous statement contains a
		/// "&lt;cmd=" tag. So a line carrying a command is never shown again by stepping back.
		/// </summary>
		void backtrackDialog ()
		{
			refreshDialogRevealFX (false);
			if (currentDialogLine > 0) {
				if (Data.dialogNodes [currentDialogNode].statements [currentDialogLine].Contains ("<cmd="))
					return;
				if (Data.dialogNodes [currentDialogNode].statements [currentDialogLine - 1].Contains ("<cmd="))
					return;

				currentDialogLine--;

				Actor talker = ZoneManager.I.getActor (currentActorTalkingTo, true);
				
				dialogWindowNPC.uiPartsDict ["dialog"].textColor = Globals.UI_textColor;
				((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).upColor_text = Globals.UI_textColor;
				string seg2 = "";
				if (talker != null)
					seg2 += talker.statementPrefix;
				seg2 += Data.dialogNodes [currentDialogNode].statements [currentDialogLine];
				((UIDynamicText)dialogWindowNPC.uiPartsDict ["dialog"]).assignText (seg2, dialogWindowNPC.size.X - 32 * 3, currentActorTalkingTo);

				dialogWindowPC.visible = false;
			}
			refreshNPCPortrait ();
			// Stepping back onto the last statement, or staying there, shows the options again.
			if (currentDialogLine == Data.dialogNodes[currentDialogNode].statements.Count - 1)
				refreshDialogOptions ();
		}
	}
}
