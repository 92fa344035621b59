/*
 * Gives each actor its action list and the calls that start those actions, plus negotiation
 * choices, tooltip text, path setup, crew bookkeeping, a lighting hull and a ground check. Actions
 * are looked up in the shared Data tables and handed to ZoneManager, either queued or run at once,
 * and animation-only variants set state.busyTimer directly. getNegotiationResponse combines
 * getConfidenceLevel with honor, aggressiveness and carried wealth to pick a dialog key. It also
 * rewrites slot 0 of that global dialog node with this actor type's line. Every crew change ends
 * in refreshStatModifiers, so stats follow the current crew list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteFontPlus;
using Steamworks;
using Microsoft.Xna.Framework.Audio;
using Tactics.Dialog;
namespace Tactics
{
    public partial class Actor
    {
        #region instance methods
            #region actions
        /// <summary>
        /// Builds the list in a fixed order: innate actions first, then primary-class and
        /// secondary-class actions with a positive actor value, then at most one chosen ability
        /// each for the third and fourth classes. Nothing is de-duplicated, so an action found in
        /// two class lists appears twice.
        /// </summary>
        public List<string> getAllActions(bool includeInnate = true)
        {
            List<string> result = new List<string>();

            // Passing false leaves out innate actions; the scanner tooltip below uses this to show
            // only learned abilities.
            if (includeInnate)
                result.AddRange(Data.actorTypes_array[actorTypeIDnum].innateActions);
            
            // Class entries missing from Data.actorClasses are skipped quietly, so "" or "none"
            // adds nothing.
            if(Data.actorClasses.ContainsKey(actorClass))
                foreach (string s in Data.actorClasses[actorClass].actions)
                    if(getActorValue(s) > 0)
                        result.Add(s);
            if(Data.actorClasses.ContainsKey(secondaryClass))
                foreach (string s in Data.actorClasses[secondaryClass].actions)
                    if(getActorValue(s) > 0)
                        result.Add(s);
            // The third and fourth classes add only the single ability stored for them in
            // chosenAbilityOfEachClass, not their full action list, and only while its actor value
            // is positive.
            if (Data.actorClasses.ContainsKey(actorClass3))
                if (chosenAbilityOfEachClass.ContainsKey(actorClass3))
                {
                    string ability = chosenAbilityOfEachClass[actorClass3];
                    if (getActorValue(ability) > 0)
                        result.Add(ability);
                }
            if (Data.actorClasses.ContainsKey(actorClass4))
                if (chosenAbilityOfEachClass.ContainsKey(actorClass4))
                {
                    string ability = chosenAbilityOfEachClass[actorClass4];
                    if (getActorValue(ability) > 0)
                        result.Add(ability);
                }

            return result;
        }
        /// <summary>
        /// Only queues the action with ZoneManager; any timing or resolution happens there, not
        /// here.
        /// </summary>
        public void useAction(string action, TileCoord target)
        {
            ZoneManager.I.queueNextAction(this, action, target);
        }
        /// <summary>
        /// Offsets are in tiles relative to the actor's current tile, so (0,0) targets the actor's
        /// own tile.
        /// </summary>
        public void useAction(string action, int offsetX = 0, int offsetY = 0)
        {
            useAction(action, positionTC + new TileCoord(offsetX, offsetY));
        }
        /// <summary>
        /// Uses the actor type's unarmed action, not the equipped weapon.
        /// </summary>
        public void useUnarmedAttack(bool animationOnly = false)
        {
            Action a = Data.actions[Data.actorTypes_array[actorTypeIDnum].unarmedAction];

            // The default target is the tile one step in the facing direction from the actor's
            // position.
            TileCoord target = new TileCoord(getFacingDirection_Vector2(0, 1, false) + position);
            // A maximum AoE range of 0 marks a self-centred action, so the target becomes the
            // actor's own tile.
            if (a.aoe.maxRange == 0)
                target = positionTC;

            if (animationOnly)
            {
                string animationName = a.getCasterAnimation(this, target);
                float animationSpeed = a.casterAnimationSpeed;

                animator.Animate(animationName, animationSpeed);
                // The busy time is the animation length divided by playback speed; for example, a
                // 0.6 duration at speed 2 blocks the actor for 0.3.
                state.busyTimer = (Data.animations[animationName].duration) / animationSpeed;
            }
            else
                useAction(a.ID, target);
        }
        /// <summary>
        /// Reports whether the weapon action's AoE, cast from where the actor is heading (position
        /// plus movement) with its current facing rotation, includes the tile directly ahead of
        /// that point.
        /// </summary>
        public bool attackCanHitForwardTile()
        {
            TileCoord origin = new TileCoord(position + movement);
            TileCoord forwardTile = new TileCoord(getFacingDirection_Vector2(0, 1, false)) + origin;

            return ZoneManager.I.getTilesInAoE(Data.actions[getWeaponAction()].aoe, origin, facingRot, -1f, null, "").Contains(forwardTile);
        }
        /// <summary>
        /// Animation-only mode plays the weapon animation and sets busyTimer without queueing any
        /// effect; otherwise the weapon action is queued at the forward tile.
        /// </summary>
        public void useAttack(bool animationOnly = false)
        {
            if (animationOnly)
            {
                animator.Animate(getWeaponAnimationName(), Data.actions[getWeaponAction()].casterAnimationSpeed);
                // The duration comes from the action's casterAnimation entry, while the animation
                // played comes from getWeaponAnimationName.
                state.busyTimer = (Data.animations[Data.actions[getWeaponAction()].casterAnimation].duration) / Data.actions[getWeaponAction()].casterAnimationSpeed;
            }
            else
            {
                // Adding movement aims at the tile ahead of where the actor is heading, not where
                // it stands now.
                useAction(getWeaponAction(), new TileCoord(getFacingDirection_Vector2(0, 1, false) + position + movement));

                // Outside combat, input interaction is held off for at least the current
                // busyTimer; Math.Max keeps any longer delay already set.
                if(!ZoneManager.I.combatMode)
                    InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, state.busyTimer);
            }
        }

        /// <summary>
        /// Runs an action at once through ZoneManager.executeAction instead of queueing it. An
        /// empty action means the weapon action, and a null offset means one tile in the facing
        /// direction.
        /// </summary>
        public void executeActionInstantly(string action = "", Vector2? offset = null)
        {
            if (offset == null)
                offset = getFacingDirection_Vector2(0, 1, false);
            if (action == "")
                action = getWeaponAction();

            // Unlike useAttack, the target is measured from position alone, without movement; the
            // weapon is passed along with the true flag.
            ZoneManager.I.executeAction(this, action, new TileCoord(position + offset.Value) , true,  getWeapon());
        }

        /// <summary>
        /// highlights the tiles affected by attack
        /// </summary>
        public void highlightAttack()
        {
            TileCoord attackTC = new TileCoord(getFacingDirection_Vector2(0, 1, false) + position + movement);

            InputManager.I.highlightAvAffecters(ref Game1.camera.tileHighlightsRed, ref Game1.camera.tileHighlightsRedArrowBG,
                ref Game1.camera.tileHighlightsArrowFaint, ID, getWeaponAction(), attackTC);
        }
        /// <summary>
        /// An empty slot does nothing. Otherwise the item's type action is queued with the item and
        /// slot, aimed at an offset from the actor's tile.
        /// </summary>
        public void useItem(int slot, int offsetX, int offsetY)
        {
            Item i = this.inventory.getItem(slot);
            if(i != null)
                ZoneManager.I.queueNextAction(i, slot, this, Data.itemTypes[i.ID].action,
                    positionTC + new TileCoord(offsetX, offsetY));
        }

        /// <summary>
        /// Either override switches to a direct positional sound. With both left at 0, the speech
        /// effect is queued through the camera at the actor's position instead.
        /// </summary>
        public void playSpeechSound(float pitchOverride = 0, float volOverride = 0)
        {
            if (pitchOverride != 0 || volOverride != 0)
            {
                // The override volume is scaled by the effect's own soundVolume when that FX is
                // defined. Because this multiplies, an override that gives only a pitch leaves the
                // volume at 0.
                if (Data.FXs.ContainsKey(Data.actorTypes_array[actorTypeIDnum].fxSpeech))
                    volOverride *= Data.FXs[Data.actorTypes_array[actorTypeIDnum].fxSpeech].soundVolume;
                SoundManager.I.playSound(Data.actorTypes_array[actorTypeIDnum].fxSpeech, volOverride, pitchOverride, positionTC, 1f, 11f);
            }
            else
                Camera.addFXtoQueue(Data.actorTypes_array[actorTypeIDnum].fxSpeech, position, "White");
        }
        #endregion
        #region utility methods
        #region combat
        /// <summary>
        /// gets the "confidence" number of an actor, compared to the power level of a threat. 
        /// that is, does this actor think it can win?
        /// </summary>
        public float getConfidenceLevel(float myPartyPowerLevel, float threatPowerLevel, float threatMultiplier = 1)
        {
            // Worked example: bravery 0.5, morale 1, my power 10, threat 10, intelligence 0.5,
            // multiplier 1. Then sum is 0.75, myForce is 17.25, enemyForce is 15, and the result
            // is 1.15 × 1.5 = 1.725.
            float result = 0;

            float sum = bravery + bravery * getActorValue("morale")*0.5f;
            float myForce = myPartyPowerLevel * (sum * 2.3f);
            // Lower intelligence inflates the perceived threat: at intelligence 0 it counts
            // double, and at 1 it counts at face value.
            float enemyForce = threatPowerLevel + threatPowerLevel * (1-intelligence);
            enemyForce *= threatMultiplier;//enemies are always multiplied by 1-2x. 
            result = myForce / enemyForce;

            result *= 1.5f;//everyone is a little confident by default.

            return result;
        }
        #endregion
        #region negotiation and dialog
        /// <summary>
        /// looks up an appropriate dialog tree key string for a negotiation, given an actor, the player party, 
        /// the attempted tactic (be it peace, combat, or a bribe). 
        /// </summary>
        public string getNegotiationResponse(string intent, float myPartyPowerLevel, float threatPowerLevel, float hostility,
            string speakerActorType)
        {

            string result = "";

            // Hostility raises the threat multiplier by a quarter per point, so hostility 1 gives
            // 1.25 and lowers confidence.
            float confidence = getConfidenceLevel(myPartyPowerLevel, threatPowerLevel, 1 + hostility/4);

            //calculate hostility change from bribes
            float sum = honor * hostility + aggressiveness;
            if (speakerActorType == this.actorTypeID)//speaker being the same actor type as me
            {//in the event that a bribe is taken but the boss is the judge, I want the boss to accept the bribe but not feel bad.
                // The tendency to fight is scaled down and confidence nudged up by 5%, which
                // shifts results toward accepting offers.
                sum *= 0.8f;
                confidence *= 1.05f;
            }
            //calculate bribe desire
            float giveMoney = inventory.getTotalValue();//I am more likely to bribe if i have more money.
            float bribeDesire = intelligence + aggressiveness;
            // Carried inventory value stands in for money; below 5, the small bump to sum pushes
            // borderline cases toward the fight branches.
            if (giveMoney < 5)//at least 5 gold
            {
                bribeDesire = 0;//unless the actor has less than 5 gold
                sum += 0.1f;//and in this case, actors never improve
            }

            //pick appropriate response
            bool morale_overconfident = confidence > 1.5f;
            bool morale_confident = confidence > 1f;
            bool morale_uneasy = confidence > 0.5f;
            bool morale_scared = confidence <= 0.5f;

            //add dialog to dialog nodes, if dialog doesn't exist already //"anims1", "anims2" are anims1 is facial expression, anims2 is gesture.
            foreach (string key in new string[] { "enemyInitiateCombat_moraleUp", "enemyInitiateCombat_moraleUnchanged",
                "enemyInitiateCombat_moraleDown", "enemyOfferPeace", "enemyAcceptPeace", "enemyFlee", "enemyAcceptBribe" })
            if (Data.dialogNodes.ContainsKey(key))
            {
                // Existing nodes get at least one animation entry, so the writes to animations[0]
                // below have a slot.
                if (Data.dialogNodes[key].animations.Count <= 0)
                    Data.dialogNodes[key].animations.Add("");
            }
            else
            {
                // A missing node is created with one empty statement and one empty animation, so
                // every index-0 write below has a target.
                Data.dialogNodes.Add(key, new DialogNode(key, ""));
                Data.dialogNodes[key].statements.Add("");
                Data.dialogNodes[key].animations.Add("");
            }

            // Each branch returns a shared node key and overwrites that node's first statement and
            // animation with this actor type's text. The node therefore holds whatever the most
            // recent call wrote.
            switch (intent)
            {
                case "combat":
                    // With sum above 0 the actor fights, otherwise it offers peace. For example,
                    // honor 0.5, hostility 1 and aggressiveness -0.6 give a sum of -0.1, which
                    // leads to peace.
                    if (morale_overconfident)
                        if (sum > 0)
                        {
                            result = "enemyInitiateCombat_moraleUp";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_overconfident_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_overconfident_fight;
                        }
                        else
                        {
                            result = "enemyOfferPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_overconfident_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_overconfident_peace;
                        }
                    else if (morale_confident)
                    {
                        if (sum > 0)
                        {
                            result = "enemyInitiateCombat_moraleUnchanged";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_confident_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_confident_fight;
                        }
                        else
                        {
                            result = "enemyOfferPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_confident_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_confident_peace;
                        }
                    }
                    else if (morale_uneasy)
                    {
                        // Uneasy actors need a sum above 0.5 rather than 0 to fight; below that
                        // they flee.
                        if (sum > 0.5f)
                        {
                            result = "enemyInitiateCombat_moraleDown";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_uneasy_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_uneasy_fight;
                        }
                        else
                        {
                            result = "enemyFlee";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_uneasy_flee;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_uneasy_flee;
                        }
                    }
                    else
                    {
                        result = "enemyFlee";
                        Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_scared_flee;
                        Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_scared_flee;
                    }

                    break;
                case "peace":
                    if (morale_overconfident)
                        if (sum > 0)
                        {
                            result = "enemyInitiateCombat_moraleUp";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_overconfident_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_overconfident_fight;
                        }
                        else
                        {
                            result = "enemyAcceptPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_overconfident_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_overconfident_peace;
                        }
                    else if (morale_confident)
                    {
                        if (sum > 0)
                        {
                            result = "enemyInitiateCombat_moraleUnchanged";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_confident_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_confident_fight;
                        }
                        else
                        {
                            result = "enemyAcceptPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_confident_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_confident_peace;
                        }
                    }
                    else if (morale_uneasy)
                    {
                        // Uneasy actors answering a peace offer still report the unchanged-morale
                        // combat key when they fight, not the morale-down one.
                        if (sum > 0.5f)
                        {
                            result = "enemyInitiateCombat_moraleUnchanged";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_uneasy_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_uneasy_fight;
                        }
                        else
                        {
                            result = "enemyAcceptPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_uneasy_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_uneasy_peace;
                        }
                    }
                    else
                    {
                        // Scared actors with a positive sum flee instead of fighting; otherwise
                        // they accept peace.
                        if (sum > 0)
                        {
                            result = "enemyFlee";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_scared_flee;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_scared_flee;
                        }
                        else
                        {
                            result = "enemyAcceptPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryPeace_scared_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryPeace_scared_peace;
                        }
                    }

                    break;
                case "bribe":
                    // Overconfident actors fight when sum is above 0.7. Otherwise they accept
                    // plain peace only with no hostility, more than 10 in value, and honor above
                    // aggressiveness by more than 0.5; every other case takes the bribe.
                    if (morale_overconfident)
                        if (sum > 0.7f)
                        {
                            result = "enemyInitiateCombat_moraleUnchanged";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_overconfident_fight;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_overconfident_fight;
                        }
                        else
                        {
                            if (hostility <= 0 && giveMoney > 10 && honor - aggressiveness > 0.5f)
                            {
                                result = "enemyAcceptPeace";
                                Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_overconfident_peace;
                                Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_overconfident_peace;
                            }
                            else
                            {
                                result = "enemyAcceptBribe";
                                Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_overconfident_bribe;
                                Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_overconfident_bribe;
                            }
                        }
                    else if (morale_confident)
                    {
                        // Confident actors never fight a bribe. They choose peace under the same
                        // conditions as overconfident ones but need an honor margin above 0.75.
                        if (hostility <= 0 && giveMoney > 10 && honor - aggressiveness > 0.75f)
                        {
                            result = "enemyAcceptPeace";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_confident_peace;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_confident_peace;
                        }
                        else
                        {
                            result = "enemyAcceptBribe";
                            Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_confident_bribe;
                            Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_confident_bribe;
                        }
                    }
                    else if (morale_uneasy)
                    {
                        // Uneasy and scared actors always accept the bribe.
                        result = "enemyAcceptBribe";
                        Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_uneasy_bribe;
                        Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_uneasy_bribe;
                    }
                    else
                    {
                        result = "enemyAcceptBribe";
                        Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryBribe_scared_bribe;
                        Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryBribe_scared_bribe;
                    }
                    break;
                // Any unrecognised intent is treated as a confident combat response.
                default:
                    result = "enemyInitiateCombat_moraleUnchanged";
                    Data.dialogNodes[result].statements[0] = Data.actorTypes[actorTypeID].dialog_tryCombat_confident_fight;
                    Data.dialogNodes[result].animations[0] = Data.actorTypes[actorTypeID].anim_tryCombat_confident_fight;
                    break;
            }

            return result;
        }
        #endregion
        /// <summary>
        /// name prefix in header in inspect window.
        /// </summary>
        public string getNameTooltip(bool alsoShowingDescription)
        {
            // Returns markup, not plain text: a bold font tag, red when hostile, an optional class
            // icon, then the name. Tags are left open for the caller's text that follows.
            string result = "<font=boldGeneric>";
            if (this.isHostile())
                result += "<color=Red>";

            // The class icon appears only when no description is shown alongside, the class is set
            // and not "none", and the class defines a non-empty icon.
            if(!alsoShowingDescription)
                if (actorClass != "none" && actorClass != "")
                    if (Data.actorClasses.ContainsKey(actorClass))
                        if (Data.actorClasses[actorClass].icon != "")
                            result += "<icon=" + Data.actorClasses[actorClass].icon + "><adjX=2>";


            result += (name);
            return result;
        }

        public string getDescription(bool technical = true)
        {
            // Technical form example: name "Bo", type "goblin", class "rogue", no secondary class
            // gives "'Bo': goblin, rogue".
            string result = "'" + name + "': " + actorTypeID + ", " + actorClass;

            if (secondaryClass != "")
                result += "/" + secondaryClass;

            // The non-technical form replaces the technical string entirely. It uses the type name
            // when there is no class, or icon-prefixed class names, with the secondary class on a
            // second line.
            if (!technical)
            {
                if (actorClass == "" || actorClass == "none")
                    result = Data.actorTypes[actorTypeID].name;
                else
                {
                    result = "<icon=" + Data.actorClasses[actorClass].icon + ">" + Data.actorClasses[actorClass].name;
                    if (Data.actorClasses[secondaryClass].name != "")
                        result += "\n<icon=" + Data.actorClasses[secondaryClass].icon + ">" + Data.actorClasses[secondaryClass].name;
                }
            }
            return result;
        }

        public string getTrivia()
        {
            // Builds a multi-line summary. Each line break is preceded by spaces, and XP and
            // damage are cut to whole numbers by the int cast, so 12.9 shows as 12.
            string result = name + ", " + Data.actorClasses[actorClass].name;

            result += "   \n";
            result += "Total XP Earned: " + ((int)totalXP).ToString();

            result += "   \n";
            result += "Damage Taken: " + ((int)damageTaken).ToString();

            result += "   \n";
            result += "KO'd: " + (timesKOd).ToString();

            result += "    \n";

            if (result == null)
                result = "";
            return result;
        }

        /// <summary>
        /// ct counts appended pieces. It drives the separators, and if nothing was appended the
        /// method returns "".
        /// </summary>
        public string getStatusEffectDescription()
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            int ct = 0;
            // Only effects with time left whose actor value is flagged for tooltip icons
            // contribute; an effect whose generated description is empty is skipped and not
            // counted.
            foreach (ActorValueEffect ae in activeEffects)
                if (ae.duration > 0 && Data.avs[ae.actorValue].showDamageNumbersIconInTooltips)
                {
                    string description = ae.generateDescription();
                    if (description != "")
                    {
                        if (ct != 0)
                            result.Append("\n");
                        result.Append(description);
                        ct++;
                    }
                }

            // Ability icons are revealed only for hostile, uncontrollable actors, and only when
            // the party has the scanner support ability or the game is in build mode.
            if (!this.controllable && hostile)
                if (Game1.currentGameState.partyHasSupportAbility("abilityScanner") || InputManager.I.currentMode == InputManager.gameMode.build)
                {
                    // "<br>" separates the icon row from effect text only when some effect text
                    // already came before it.
                    if (ct > 0)
                        result.Append("<br>");   
                    // Innate actions are excluded, and actions without an icon add nothing.
                    foreach (string action in getAllActions(false))
                        if (Data.actions[action].icon != "")
                        {
                            result.Append("<icon=" + Data.actions[action].icon + ">");
                            ct++;
                        }
                }

            if (ct > 0)
                return result.ToString();
            else
                return "";
        }

        public void clearPaletteOverride()
        {
            paletteOverride = "";
            paletteOverrideTimer = 0;
        }
        /// <summary>
        /// An empty palette is ignored, so resetting has to go through clearPaletteOverride.
        /// </summary>
        public void setPaletteOverride(string palette, float duration)
        {
            if (palette != "")
            {
                paletteOverride = palette;
                paletteOverrideTimer = duration;
            }
        }

        /// <summary>
        /// Builds the path through the waypoint network and puts the nearest waypoint at the front
        /// when it is occupiable. It then drops the actor's own tile and moves the goal to the end,
        /// shifted to a neighbour if needed. A null goal leaves the current path untouched.
        /// </summary>
        public void pathByWaypoint(TileCoord goalPosition)
        {
            if (goalPosition != null)
            {
                this.state.path = ZoneManager.I.findPath_byWaypoint(this.positionTC, goalPosition);
                TileCoord tc = AIManager.I.getNearestWaypoint(ZoneManager.I.z.ID, this.positionTC).tc;
                if (ZoneManager.I.isTileOccupiable(this, tc))
                    this.state.path.Add(tc);
                // The nearest waypoint is appended before the reversal, so it ends up first in the
                // path.
                this.state.path.Reverse();
                // The actor's own ID is used as its AI target while it follows this path.
                this.aiTarget = this.ID;

                if (this.state.path.Contains(this.positionTC))
                    this.state.path.Remove(this.positionTC);

                // The goal is reinserted last after adjustment. If the waypoint path never reached
                // it, the path is replaced by a plain path to the nearest waypoint.
                if (this.state.path.Contains(goalPosition))
                {
                    state.path.Remove(goalPosition);

                    // A goal that the boat AoE cannot occupy is moved to the first free neighbour,
                    // in the order +X, −X, +Y, −Y. If none is free, the original goal stays.
                    if (!ZoneManager.I.isTileOccupiable(Data.AoE["boat"], goalPosition, goalPosition, true, 10f, ""))
                    {
                        if (ZoneManager.I.isTileOccupiable(Data.AoE["boat"], goalPosition + TileCoord.XOne, goalPosition + TileCoord.XOne, true, 10f, ""))
                            goalPosition = goalPosition + TileCoord.XOne;
                        else if (ZoneManager.I.isTileOccupiable(Data.AoE["boat"], goalPosition - TileCoord.XOne, goalPosition - TileCoord.XOne, true, 10f, ""))
                            goalPosition = goalPosition - TileCoord.XOne;
                        else if (ZoneManager.I.isTileOccupiable(Data.AoE["boat"], goalPosition + TileCoord.YOne, goalPosition + TileCoord.YOne, true, 10f, ""))
                            goalPosition = goalPosition + TileCoord.YOne;
                        else if (ZoneManager.I.isTileOccupiable(Data.AoE["boat"], goalPosition - TileCoord.YOne, goalPosition - TileCoord.YOne, true, 10f, ""))
                            goalPosition = goalPosition - TileCoord.YOne;

                    }
                    this.state.path.Add(goalPosition);
                }
                else
                    state.path = ZoneManager.I.findPath(this.positionTC, AIManager.I.getNearestWaypoint(ZoneManager.I.z.ID, this.positionTC).tc, ref this.movementAoE);
            }
        }
        #region crewing/party methods
        /// <summary>
        /// Duplicates are ignored. A slot of -1, or one beyond Count, appends. Other negative slots
        /// reach List.Insert, which throws ArgumentOutOfRangeException. Stat modifiers are
        /// refreshed even when nothing changed.
        /// </summary>
        public void addActorToCrew(Actor a, int slot = -1)
        {
            if (!this.crew.Contains(a))
            {
                if (slot == -1 || slot > crew.Count)
                    this.crew.Add(a);
                else
                    this.crew.Insert(slot,a);
            }
            refreshStatModifiers();
        }

        /// <summary>
        /// Each actor goes through addActorToCrew, so stat modifiers are refreshed once per actor.
        /// </summary>
        public void addActorsToCrew(List<Actor> a)
        {
            foreach (Actor actor in a)
                addActorToCrew(actor);
        }
        /// <summary>
        /// List.Remove takes out only the first matching reference.
        /// </summary>
        public void removeActorFromCrew(Actor a)
        {
            if (this.crew.Contains(a))
                this.crew.Remove(a);
            refreshStatModifiers();
        }
        /// <summary>
        /// Removes every crew member with the ID. The i-- keeps the loop from skipping the element
        /// that shifts into the freed index.
        /// </summary>
        public void removeActorFromCrew(string aID)
        {
            for(int i = 0; i < this.crew.Count; i++)
            {
                if(this.crew[i].ID == aID)
                {
                    this.crew.RemoveAt(i);
                    i--;
                }
            }

            refreshStatModifiers();
        }
        /// <summary>
        /// With prioritizeZoneVersion, each crew member is swapped for the zone's live actor with
        /// the same ID, and members not present in the zone are left out. Otherwise a new list
        /// holding the stored crew references is returned.
        /// </summary>
        public List<Actor> getCrew(bool prioritizeZoneVersion = true)
        {
            List<Actor> result = new List<Actor>();

            if (prioritizeZoneVersion)
            {
                foreach(Actor a in crew)
                    if (ZoneManager.I.getActor(a.ID, false) != null)
                        result.Add(ZoneManager.I.getActor(a.ID, false));
            }
            else
                result.AddRange(crew);

            return result;
        }
        /// <summary>
        /// Drowning members never count, and incapacitated ones are skipped unless
        /// dontCountIncapped is false. Critical members count as half. Example: three crew, one
        /// incapacitated and one critical, gives 1.5.
        /// </summary>
        public float getHowManyCrew(bool dontCountIncapped = true, bool lowHPCrewCountForLessThan1 = true)
        {
            float result = 0f;

            if (crew == null)
                return 0;
            foreach (Actor a in crew)
            {
                if (a.incapacitated && dontCountIncapped)
                {
                }
                else if (a.getActorValue(Data.avIndex_drowning) > 0)
                {
                }
                else
                {
                    if (!lowHPCrewCountForLessThan1 || !a.isCritical())
                        result += 1;
                    else
                        result += 0.5f;
                }
            }
            return result;
        }
        /// <summary>
        /// Sums each member's value for the given ID with the false flag passed to getActorValue;
        /// an empty or null crew gives 0.
        /// </summary>
        public float getCrewActorValue(string avID)
        {
            float result = 0f;

            if (crew == null)
                return 0;
            foreach (Actor a in this.crew)
            {
                result += a.getActorValue(avID, false);
            }
            return result;
        }

        /// <summary>
        /// Members under 750 total XP move to the dead list. The rest move to the missing list only
        /// when otherCrewGoesMissing is true, and stay otherwise. Each removal refreshes stat
        /// modifiers and is followed by i-- because the list shifts.
        /// </summary>
        private void killWeakCrew(bool otherCrewGoesMissing = true)
        {
            for (int i = 0; i < crew.Count; i++)
                if (this.crew[i].getTotalXPEarned() < 750)//twe kill crew members that hav enot participated in a fight to the death of the ship.
                {
                    Game1.currentGameState.partyActors_dead.Add(crew[i]);
                    this.removeActorFromCrew(crew[i]);
                    i--;
                }
                else if(otherCrewGoesMissing)
                {
                    Game1.currentGameState.partyActors_missing.Add(crew[i]);
                    this.removeActorFromCrew(crew[i]);
                    i--;
                }
        }
        #endregion
        #region lighting
        public void addShadowHull()
        {
            // The hull covers the lower middle of the tile. Example: tileSize 32 and camera scale
            // 2 give a scale of 32 by 16 and a size of 0.5 by 0.25, offset a quarter tile down on
            // screen.
            float cs = Game1.camera.scale;

            Vector2 hullOffset = Vector2.Zero;
            Vector2 screenOffset = Vector2.Zero;
            hullOffset = new Vector2(-Game1.tileSize * 0.5f, -Game1.tileSize * 0.75f);
            screenOffset = new Vector2(0, Game1.tileSize * 0.25f);

            Krypton.ShadowHull hull_prop = Krypton.ShadowHull.CreateRectangle(Vector2.One);
            hull_prop.Opacity = 1;
            hull_prop.Position.X = position.X;
            hull_prop.Position.Y = position.Y;
            hull_prop.screenOffset = screenOffset;

            // Scale is in screen pixels (half a tile wide, a quarter tall, times camera scale).
            // Size divides the camera scale back out to give tile fractions.
            hull_prop.Scale.X = (Game1.tileSize + hullOffset.X) * cs;
            hull_prop.Scale.Y = (Game1.tileSize + hullOffset.Y) * cs;

            hull_prop.Size.X = hull_prop.Scale.X / (Game1.tileSize * cs);
            hull_prop.Size.Y = hull_prop.Scale.Y / (Game1.tileSize * cs);

            Game1.krypton.Hulls.Add(hull_prop);
        }
        #endregion
        /// <summary>
        /// Samples the row below at two points near the actor's left and right edges. The actor
        /// counts as on the ground if either of those tiles cannot be occupied.
        /// </summary>
        public bool isOnGround()
        {
            bool left = !ZoneManager.I.isTileOccupiable(this, new TileCoord(position.X + 0.1f, position.Y + 1));
            bool right = !ZoneManager.I.isTileOccupiable(this, new TileCoord(position.X + 0.9f, position.Y + 1));

            return (left || right);
        }
        #endregion
        #region overrides
        /// <summary>
        /// Delegates to the two-argument overload with the "[Actor]" label and an empty second
        /// argument.
        /// </summary>
        public override string ToString()
        {
            return ToString("[Actor]", "");
        }
        #endregion
        #endregion
    }
}
