/*
 * Keeps two pieces of the game's interface in step with the world: the row of party portraits with
 * their HP and MP bars, and the stats panel for one chosen actor. reassign_targetStatsWindow
 * decides whether an actor's stats may be shown, places the panel for the current game mode,
 * colours it and fills either the normal layout or the boat layout with that actor's ID.
 * hide_targetStatsWindow and the highlight methods share highlightActorID, targetStatsWindow_actor
 * and lastClickWasActor_targetStats, so only one actor is highlighted and tied to the panel at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using UIPart = Tactics.UI.UIPart;
using UIActorContent = Tactics.UI.UIActorContent;
using UIButton = Tactics.UI.Button;
using UIManager = Tactics.UI.UIManager;


namespace Tactics
{
    public sealed partial class InputManager
    {
        public void refresh_party_charSelectWindow()
        {
            // In a boat zone the strip is hidden and nothing else is refreshed, not even the
            // slots.
            if(ZoneManager.I.z.boatZone)
            {
                party_charSelectWindow.visible = false;
                return;
            }
            
            UIManager.I.bringWindowToFront(travelCommandsWindow);
            UIManager.I.bringWindowToFront(combatCommandsWindow);

            // In overseer mode the character stats window's top edge is set to the screen height,
            // which puts it at the bottom edge of the screen.
            if(currentMode == gameMode.overseer || ZoneManager.I.z.overseerMode)
            {
                charStatsWindow.position.Y = Game1.screenRectangle.Height;
            }
            
            // Every slot is reset first. Actor parts are emptied and all other parts are hidden,
            // so slots left over from a larger party show nothing. The check is for the exact
            // type, so a subclass of UIActorContent would be hidden instead of emptied.
            foreach(UIPart part in charSelectGrid.uiParts)
            {
                if(part.GetType() == typeof(UIActorContent)) (part as UIActorContent).value = "";
                else part.visible = false; 
                
            }
            
            // Slot keys count from 1 ("p1", "HPBar1", "MPBar1"). Each party actor fills its three
            // parts with its ID.
            int i = 1;
            foreach(Actor partyActor in Game1.currentGameState.partyActors)
            {
                (charSelectGrid.uiPartsDict["p" + i.ToString()] as UIActorContent).value = partyActor.ID;
                (charSelectGrid.uiPartsDict["HPBar" + i.ToString()] as UIActorContent).value = partyActor.ID;
                (charSelectGrid.uiPartsDict["MPBar" + i.ToString()] as UIActorContent).value = partyActor.ID;
                
                i++;
                // At most seven actors are shown. After the loop, i is one more than the number of
                // filled slots.
                if(i > 7) break;
            }
            
            // Each slot is 26 wide plus a margin of 6. Three members give 6 + 26*3 = 84, so the
            // window stays at its minimum of 136. Seven members give 188. The grid itself always
            // takes the exact width.
            party_charSelectWindow.size.X = Math.Max(136, 6 + 26 * (i - 1));

            charSelectGrid.size.X = 6 + 26 * (i - 1);

            refreshUIKeybindingInfo();

            // The hide flag wins. If it is not set, only overseer mode forces the strip visible,
            // and other modes keep whatever visibility it had before.
            if(_hideCharstats)
            {
                party_charSelectWindow.visible = false;
            }
            else if(currentMode == gameMode.overseer || ZoneManager.I.z.overseerMode) party_charSelectWindow.visible = true;
        }
        
        
        
        
        
        
        
        public void reassign_targetStatsWindow(string newActorID = "")
        {
            Actor newActor = ZoneManager.I.getActor(newActorID);

            // The panel is hidden and the method stops if any of these hold: no actor is found,
            // the UI is hidden, the actor cannot see stats, or outside build mode it is
            // incapacitated and not controllable.
            if(newActor == null || Game1.currentGameState.hiddenUI || (newActor.incapacitated && !newActor.isControllable() && currentMode != gameMode.build) || !newActor.canSeeStats()) 
            {
                hide_targetStatsWindow(true);
                return;
            }

            // An invisible, uncontrolled actor outside build mode leaves the panel as it was,
            // without hiding it or refilling it.
            if(newActor.getActorValue(Data.avIndex_invisible) > 0 && !newActor.controllable && currentMode != gameMode.build)
                return;
            
            // These calls reset the highlight and click tracking, but the method does not return
            // here. Unless hide returns early in overseer or action mode, the panel is filled and
            // made visible again at the end.
            if(currentMode != gameMode.combat && newActorID == Game1.currentGameState.playerActorID) 
                hide_targetStatsWindow(true);
            
            if(currentMode == gameMode.combat && newActorID == ZoneManager.I.currentTurn)
                hide_targetStatsWindow(true);
            
            highlightAnActor(newActorID);

            // The click flag only survives when the same actor as the previous click is shown
            // again.
            if(newActorID != previousActorClicked) lastClickWasActor_targetStats = false;
            
            bool iAmABoat = Data.actorTypes_array[newActor.actorTypeIDnum].iAmABoat;

            // Boats use the shorter panel, 152 high instead of 200.
            if(!iAmABoat)targetStatsWindow.size.Y = 200;
            else targetStatsWindow.size.Y = 152;
            
            // By default the panel is right-aligned with an 8-pixel margin.
            targetStatsWindow.position.X = Game1.screenRectangle.Width - targetStatsWindow.size.X - 8;

            charManageWindow.visible = false;
            
            if(currentMode == gameMode.build)
                targetStatsWindow.position.X -= 160;
            else if(currentMode == gameMode.overseer)
            {
                // In overseer mode the panel is centred along the bottom edge of the screen.
                targetStatsWindow.position.X = (Game1.screenRectangle.Width - targetStatsWindow.size.X) / 2;
                targetStatsWindow.position.Y = Game1.screenRectangle.Height - targetStatsWindow.size.Y;
                
                // The actor's offset from the camera, in the same units as positionTC, decides
                // whether the centred panel would cover the actor.
                float targetStats_worldPos_x = newActor.positionTC.X - Game1.camera.position.X;
                float targetStats_worldPos_y = newActor.positionTC.Y - Game1.camera.position.Y;
                
                // Only actors at least 2 below the camera are moved. For example, x = -2 shifts
                // the panel 46 right, x = 1 shifts it 150 left, and x = 4 shifts it 50 left.
                // Values outside these bands, including fractional ones between bands, leave it
                // centred.
                if(targetStats_worldPos_y >= 2)
                {
                    if(targetStats_worldPos_x >= -4 && targetStats_worldPos_x <= -1)
                        targetStatsWindow.position.X += 46;
                    else if(targetStats_worldPos_x >= 0 && targetStats_worldPos_x <= 2)
                        targetStatsWindow.position.X -= 150;
                    else if(targetStats_worldPos_x >= 3 && targetStats_worldPos_x <= 5)
                        targetStatsWindow.position.X -= 50;    
                }
            }
            
            // The formation and inventory buttons start hidden on every call. The formation
            // buttons carry the actor ID as their value.
            targetStatsWindow.uiPartsDict["formationUp"].visible = false;
            targetStatsWindow.uiPartsDict["formationDown"].visible = false;
            targetStatsContent.uiPartsDict["inventoryButton"].visible = false;
            
            (targetStatsWindow.uiPartsDict["formationUp"] as UIButton).value = newActorID;
            (targetStatsWindow.uiPartsDict["formationDown"] as UIButton).value = newActorID;
            
            if(newActor.isControllable())
            {

                targetStatsWindow.bgColor = Globals.color_friendlyCharStatsBG;
                // Only a controllable actor in a zone whose ID contains "barracks", in overseer
                // mode, gets the management window, placed 160 right of and 20 below the panel.
                if(ZoneManager.I.z.ID.Contains("barracks"))
                    if(currentMode == gameMode.overseer)
                    {
                        charManageWindow.visible = true;
                        charManageWindow.position.X = targetStatsWindow.position.X + 160;
                        charManageWindow.position.Y = targetStatsWindow.position.Y + 20;
                        
                        buttonCursor_itemMode = false;
                        
                        charManageWindow.uiPartsDict["charAdd"].visible = false;
                        charManageWindow.uiPartsDict["charRemove"].visible = false;
                        
                        // A party member is offered removal and a barracks reserve member is
                        // offered addition. Each case points the button cursor at its button, so
                        // if both match, the cursor ends on add.
                        if(Game1.currentGameState.partyActors.Contains(ZoneManager.I.getActor(newActorID)))
                        {
                            charManageWindow.uiPartsDict["charRemove"].visible = true;
                            buttonCursor_disableUntilNextUseRelease = true;
                            pointButtonCursorAt(charManageWindow, "charRemove", true);
                        }
                        
                        if(Game1.currentGameState.partyActors_barracks.Contains(ZoneManager.I.getActor(newActorID)))
                        {
                            charManageWindow.uiPartsDict["charAdd"].visible = true;
                            buttonCursor_disableUntilNextUseRelease = true;
                            pointButtonCursorAt(charManageWindow, "charAdd", true);
                        }
                        
                        // A full party hides the add button.
                        if(Game1.currentGameState.partyActors.Count >= Game1.currentGameState.getMaxPartySize())
                            charManageWindow.uiPartsDict["charAdd"].visible = false;
                    }
            }
            else
            {
                // Uncontrolled actors get the enemy colour if hostile, otherwise the plain window
                // colour.
                if(newActor.isHostile()) targetStatsWindow.bgColor = Globals.color_enemyCharStatsBG;
                else targetStatsWindow.bgColor = Globals.UI_windowColor;
                
                targetStatsContent.uiPartsDict["follow"].visible = false;
                targetStatsContent.uiPartsDict["inventoryButton"].visible = false;
            }
            
            // The skillsets part can only be pointed at when the actor has a primary class other
            // than "none" or any secondary class.
            targetStatsContent.uiPartsDict["skillsets"].canBePointedAtByButtonCursor = (newActor.actorClass != "none" || newActor.secondaryClass != "");
            // The count check guards the index, so actors with fewer than three support abilities
            // leave the extra slots unpointable.
            targetStatsContent.uiPartsDict["support1"].canBePointedAtByButtonCursor = newActor.supportAbilities.Count > 0 && newActor.supportAbilities[0] != "";
            targetStatsContent.uiPartsDict["support2"].canBePointedAtByButtonCursor = newActor.supportAbilities.Count > 1 && newActor.supportAbilities[1] != "";
            targetStatsContent.uiPartsDict["support3"].canBePointedAtByButtonCursor = newActor.supportAbilities.Count > 2 && newActor.supportAbilities[2] != "";


            if(!iAmABoat)
            {
                targetStatsContent.visible = true;
                targetStatsContent_boat.visible = false;
                
                (targetStatsContent.uiPartsDict["portrait"] as UIActorContent).value = newActorID;
                
                // Collects, in the iteration order of Data.avs, each value flagged as an upgrade
                // icon that the actor holds above zero.
                List<string> upgradeIcons = new List<string>();
                foreach(ActorValue av in Data.avs.Values)
                    if(av.showAsUpgradeIcon)
                        if(newActor.getActorValue(av.ID) > 0)
                            upgradeIcons.Add(av.ID);
                
                // The parts are rebound only when the actor differs from the one already shown.
                // Showing the same actor again leaves the upgrade slots' pointability as it was.
                if((targetStatsContent.uiPartsDict["name"] as UIActorContent).value != newActorID)
                {
                    // The loop casts every part to UIActorContent, so any other part type in this
                    // container would throw.
                    foreach(UIActorContent statContent in targetStatsContent.uiParts)
                    {
                        statContent.value = newActorID;
                        // The upgrade slot with IDnum n can be pointed at only when more than n
                        // icons exist. For example, 2 icons enable slots 0 and 1.
                        if(statContent.stat == "upgrades")
                            statContent.canBePointedAtByButtonCursor = upgradeIcons.Count > statContent.IDnum;
                    }
                }

                targetStatsWindow.uiPartsDict["line2"].visible = true;
            }
            else
            {
                // The boat layout minimizes the panel through the same input handler, using the
                // minimize_charStats id.
                handleUIPartInput("minimize_charStats", "",-1,targetStatsWindow.name, -1);
                targetStatsWindow.uiPartsDict["viewChangeY"].visible = false;
                targetStatsContent.visible = false;
                targetStatsContent_boat.visible = true;
                
                (targetStatsContent_boat.uiPartsDict["portrait"] as UIActorContent).value = newActorID;
                
                if((targetStatsContent_boat.uiPartsDict["name"] as UIActorContent).value != newActorID)
                {
                    foreach(UIActorContent statContent in targetStatsContent_boat.uiParts)
                    {
                        statContent.value = newActorID;
                    }
                }
                
                targetStatsContent_boat.uiPartsDict["inventory_2"].visible = false;
                targetStatsContent_boat.uiPartsDict["inventory_3"].visible = false;
                targetStatsContent_boat.uiPartsDict["inventory_4"].visible = false;
                targetStatsContent_boat.uiPartsDict["inventory_5"].visible = false;
                // Slots 0 and 1 always show. Higher slots show up to the type's inventory size,
                // capped at six, so a size of 4 shows slots 0 to 3.
                int numSlots = Data.actorTypes_array[newActor.actorTypeIDnum].inventorySize;
                
                targetStatsContent_boat.uiPartsDict["inventory_0"].visible = true;
                targetStatsContent_boat.uiPartsDict["inventory_1"].visible = true;
                
                if(numSlots > 2) targetStatsContent_boat.uiPartsDict["inventory_2"].visible = true;
                if(numSlots > 3) targetStatsContent_boat.uiPartsDict["inventory_3"].visible = true;
                if(numSlots > 4) targetStatsContent_boat.uiPartsDict["inventory_4"].visible = true;
                if(numSlots > 5) targetStatsContent_boat.uiPartsDict["inventory_5"].visible = true;
                
                targetStatsContent_boat.uiPartsDict["support1"].visible = false;
                // A type with no minimum crew shows no inventory slots and shows the support1 part
                // instead.
                if(Data.actorTypes_array[newActor.actorTypeIDnum].minimumCrew == 0)
                {
                    targetStatsContent_boat.uiPartsDict["inventory_0"].visible = false;
                    targetStatsContent_boat.uiPartsDict["inventory_1"].visible = false;
                    targetStatsContent_boat.uiPartsDict["inventory_2"].visible = false;
                    targetStatsContent_boat.uiPartsDict["inventory_3"].visible = false;
                    targetStatsContent_boat.uiPartsDict["inventory_4"].visible = false;
                    targetStatsContent_boat.uiPartsDict["inventory_5"].visible = false;
                    
                    targetStatsContent_boat.uiPartsDict["support1"].visible = true;
                }
                
                targetStatsWindow.uiPartsDict["line2"].visible = false;
            }

            
            // Records which actor the panel now belongs to. hide_targetStatsWindow clears this.
            targetStatsWindow_actor = newActorID;
            
            targetStatsWindow.visible = true;
            
        }
        
        
        
        public void hide_targetStatsWindow(bool alsoHideCharStats = true)
        {
            // Nothing is cleared in action mode, or in overseer mode while the mouse is over a
            // window.
            if(currentMode == gameMode.overseer) if(UIManager.I.isMouseOverWindow(true)) return;
            if(currentMode == gameMode.action) return; //Don't close on action.
            
            // Only the tracked highlight is removed. highlightNoActors clears every actor.
            if(ZoneManager.I.getActor(highlightActorID) != null) ZoneManager.I.getActor(highlightActorID).highlight = false;
            highlightActorID = "";

            targetStatsWindow_actor = "";
            lastClickWasActor_targetStats = false;
            
            targetStatsWindow.visible = false;
            charManageWindow.visible = false;
        }
        
        
        
        public void highlightAnActor(string actorID = "")
        {
            // Removes the previous highlight first. If actorID matches no actor, highlightActorID
            // keeps the old ID even though that actor is no longer highlighted.
            if(ZoneManager.I.getActor(highlightActorID) != null) ZoneManager.I.getActor(highlightActorID).highlight = false;
            
            if(ZoneManager.I.getActor(actorID) != null) 
            {
                highlightActorID = actorID;
                ZoneManager.I.getActor(actorID).highlight = true;
            }
            
        }
        void highlightNoActors()
        {
            
            // Clears the tracked highlight, then every actor in the zone, so highlights not
            // tracked by highlightActorID are removed as well.
            highlightAnActor("");
            
            foreach(Actor a in ZoneManager.I.z.actors.Values)   a.highlight = false;
            
        }
        
        
        
        
    }
}
