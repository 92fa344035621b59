/*
 * Covers support-ability slots, what happens when an Actor is knocked out or healed, random names,
 * gender and body parts, animation-name lookup, tile hit tests, AI readiness, starting combat, XP
 * worth and facing. A knockout runs through becomeIncapped, which does one-time work only when
 * wasAlreadyIncapped is false and calls loseHPFromBeingKOd for the max-HP penalty. heal later
 * removes that penalty and restores HP and MP. The AI path goes from engageAiTarget either to a
 * queued realtime weapon action or to dialog or initiateCombat, which turns nearby factions
 * hostile and asks ZoneManager to enter combat mode. The supportAbilities list marks an empty slot
 * with "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public partial class Actor
    {
        /// <summary>
        /// Returns true only when the ability is newly written into a slot. Moving an ability that
        /// is already equipped, or refusing one, returns false. With slot -1 the first "" entry is
        /// used. If there is none, slot becomes Count and the list is extended further down. For
        /// example, ["a","","b"] picks slot 1, and ["a","b"] picks slot 2.
        /// </summary>
        public bool equipSupportAbility(string abil, int slot=-1, bool playSound=true, bool addNewSlotIfNecessary=true)
        {
            // Slot is index (number), so 0 = slot 1. -1 = "The next available slot"

            if (slot == -1)
            {
                slot = 0;
                while (slot < supportAbilities.Count && supportAbilities[slot] != "")
                    slot++;
            }

            // Check for slots that will be replaced by this. (E.g. unleash will replace ambition)
            bool doneFirst = false;
            // Only an abil present in Data.supportAbilities can replace others; an unknown one is
            // left to the ContainsKey check further down.
            if (Data.supportAbilities.ContainsKey(abil))
            foreach (string toReplace in Data.supportAbilities[abil].supportAbilsToReplace)
            {
                // Every listed ability that is currently equipped is unequipped, which clears its
                // slot to "". The first one found also overrides the caller's slot, so the new
                // ability takes over that position. IndexOf returns the first matching slot.
                if (supportAbilities.Contains(toReplace))
                {
                    int slotFull = supportAbilities.IndexOf(toReplace);
                    unequipSupportAbility(slotFull);
                    if (!doneFirst)
                    {
                        slot = slotFull;
                        doneFirst = true;
                    }
                }
            }

            // This branch only reorders the list. It applies no effects, plays no sound, refreshes
            // nothing and returns false.
            if (supportAbilities.Contains(abil))
            {
                // Already equipped. Just move it to the first slot and you're done.
                supportAbilities.Remove(abil);
                // The removed entry shifts later slots left, so a slot index computed before the
                // removal can now point one past where it meant; Insert also lengthens the list if
                // slot equals Count, and throws if slot is beyond Count, so slot is capped at Count.
                supportAbilities.Insert(Math.Min(slot, supportAbilities.Count), abil);

                return false;
            }
            else if ( (supportAbilities.Count <= slot) && !addNewSlotIfNecessary)
            {
                // Can't equip because it's full
                return false;
            }
            else
            {
                // Pads the list with empty slots until slot is a valid index. For example, with
                // Count 2 and slot 4, three "" entries are added, giving Count 5.
                while ( !(supportAbilities.Count > slot) )
                {
                    supportAbilities.Add("");
                }
                // The effects of the previous occupant are removed before it is overwritten, so
                // two abilities never both contribute from one slot.
                if (supportAbilities[slot] != "")
                    unequipSupportAbility(slot);

                // An ability missing from Data.supportAbilities is still stored in the slot,
                // without effects, while Game1.firstGameLoaded is false. After that flag is set it
                // is refused. By then the list may already have been padded and the old occupant
                // unequipped.
                if (Data.supportAbilities.ContainsKey(abil))
                {
                    // Apply its effects
                    foreach (ActorValueEffect avEffect in Data.supportAbilities[abil].effects)
                        applyAVEffect(avEffect, null);
                }
                else if (Game1.firstGameLoaded)
                {
                    return false;
                }

                // Finally equip it
                supportAbilities[slot] = abil;

                // The sound plays only on a successful new equip, never on the reorder or refusal
                // paths.
                if (playSound)
                    SoundManager.I.playSound("sfx_unequipArmor");

                // Actor values and the shield bonus are recomputed after the list changes, the
                // same pair unequipSupportAbility calls.
                refreshAVs();
                checkShieldBonus();

                return true;
            }
        }

        /// <summary>
        /// Any negative slot is ignored. A slot at or past Count would fail at the indexer, so
        /// callers pass an index that already exists. The slot is cleared and values refreshed even
        /// when it was already empty.
        /// </summary>
        public void unequipSupportAbility(int slot)
        {
            if (slot <= -1)
                return;

            if (supportAbilities[slot] != "")
            {
                // Remove its effects
                if (Data.supportAbilities.ContainsKey(supportAbilities[slot]))
                {
                    // Known abilities have each effect removed by its source affecter and actor
                    // value. An unknown name is removed as an effect source by the name itself.
                    foreach (ActorValueEffect avEffect in Data.supportAbilities[supportAbilities[slot]].effects)
                        removeAVEffect(avEffect.sourceAVAffecter, true, avEffect.actorValue);
                }
                else
                    removeAVEffect(supportAbilities[slot]);
            }

            supportAbilities[slot] = "";

            refreshAVs();
            checkShieldBonus();
        }

        /// <summary>
        /// Work under the !wasAlreadyIncapped branch happens once per knockout. The busy timer, the
        /// status clearing and the dismounting below run on every call. The removal check for
        /// actors that disappear on death also runs on every call, so calling again with
        /// wasAlreadyIncapped true lets it remove the actor once the dead animation reaches its
        /// keyframe. Unkillable actors return before anything changes.
        /// </summary>
        public void becomeIncapped(bool wasAlreadyIncapped=false, bool playFX=true)
        {
            if (isUnkillable())
                return;

            // Stuff that only happens the first time
            if (!wasAlreadyIncapped)
            {
                // Mark that this Actor shouldn't be revived when everyone's healed at once (e.g. after battle)
                timesKOd++;

                // Any pending charge or cast is dropped so it cannot resolve after the knockout.
                cancelChargingAndCasting(true);

                Game1.camera.clearTileHighlightsOfID(ID);
                
                react(Element.incapped, "", this);
                ZoneManager.I.reactAllTriggersWithElement(Element.incapped);

                #region Give XP to the party
                // XP goes into a separate boat pool for boat types. givesXP is then cleared, so a
                // later knockout, or the dead-actor path of initiateCombat, cannot award this
                // actor's XP again.
                if ( hostile && givesXP)
                {
                    if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                        ZoneManager.I.XPtoAward_boats += getHowMuchXPIAmWorth();
                    else
                        ZoneManager.I.XPtoAward += getHowMuchXPIAmWorth();

                    givesXP = false;
                }
                #endregion
                // Only corpses that stay are rotated. Humanoids get 90 or 270, because Next(0,2)
                // yields 0 or 1. Other types get 90, 180 or 270, because Next(1,4) yields 1 to 3.
                // A rotated corpse therefore never keeps rotation 0.
                if (!Data.actorTypes_array[actorTypeIDnum].disappearOnDeath)
                    if (Data.actorTypes_array[actorTypeIDnum].rotatedCorpse)
                    {
                        if (Data.actorTypes_array[actorTypeIDnum].humanoid)
                            actualRot = 90 + Game1.random.Next(0, 2) * 180;
                        else
                            actualRot = Game1.random.Next(1, 4) * 90;
                    }

                if (ZoneManager.I.combatMode)
                {
                    #region Play more animations
                    // The actor whose turn it is reacts only when its hostility differs from this
                    // actor's, which counts the knockout as an enemy KO for that turn.
                    if ( ZoneManager.I.getCurrentActor() != null )
                        if (!(ZoneManager.I.getCurrentActor().isHostile() == isHostile()))
                        {
                            ZoneManager.I.getCurrentActor().react(Element.enemyKOd, "", this);
                            ZoneManager.I.numberOfEnemyKOsThisTurn++;

                            // The achievement request is sent only when Globals.steamAPIInit is
                            // set and this turn's enemy KO count has reached 4 or more.
                            if (Globals.steamAPIInit)
                            if (ZoneManager.I.numberOfEnemyKOsThisTurn >= 4)
                                InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1, "4KOS_1TURN");
                        }

                    // The next combat action waits at least until the death animation reaches its
                    // attack keyframe. Math.Max keeps any longer delay already pending.
                    if (Data.actorTypes_array[actorTypeIDnum].disappearOnDeath)
                    {
                        float deathAnimLength = Data.animations[Data.actorTypes_array[actorTypeIDnum].deadAnim].durationUntilAttackKeyframe;
                        ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, deathAnimLength);
                    }
                    #endregion
                }

                #region Drop his items
                // Only types that disappear, have the drop flag set and are not boats drop their
                // inventory at their tile. Corpses that stay keep their items.
                if (Data.actorTypes_array[actorTypeIDnum].disappearOnDeath && Data.actorTypes_array[actorTypeIDnum].disappearOnDeath_dropItems
                    && !Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                    ZoneManager.I.addItems(dropInventory(), positionTC);
                #endregion

                #region FX
                // The KOsplash effect is queued only when the type lists at least one fxOnDeath
                // entry. Each listed effect then follows it at the same position.
                if (playFX)
                    if (Data.actorTypes_array[actorTypeIDnum].fxOnDeath.Count > 0)
                    {
                        Camera.addFXtoQueue("KOsplash", position, true);

                        foreach (string curFX in Data.actorTypes_array[actorTypeIDnum].fxOnDeath)
                        {
                            Camera.addFXtoQueue(curFX, position, true);
                        }
                    }
                #endregion

                // alreadyKOdOnce is only set inside loseHPFromBeingKOd and cleared by heal when
                // fatigue is cured.
                if (!controllable && !alreadyKOdOnce)
                    Game1.currentGameState.incrementKillTally(actorTypeID, ID);

                // This runs after the kill-tally check. That order matters because this call can
                // set alreadyKOdOnce.
                loseHPFromBeingKOd();

                if (!controllable)
                    if (highlight)
                        InputManager.I.hide_targetStatsWindow(true);

                // A possessed actor turns hostile when knocked out. If it was in the player
                // faction it drops to "none", and the allyKilled alert below is suppressed for it.
                // The possess effects themselves are removed a few steps later.
                bool showMoraleUpOnControllables = true;
                if (getActorValue("possess") > 0)
                {
                    hostile = true;
                    if (faction == "player")
                    {
                        faction = "none";
                        showMoraleUpOnControllables = false;
                    }
                }
                
                inventory.getAllItems(true, ItemType.specialProperty.none,
                    ItemType.specialProperty.disappearFromCorpse, true);

                removeAVEffect("", false, "morale");
                removeAVEffect("", false, "possess");

                // Lua scripts attached to this actor get the incapped signal. The signal goes out
                // after the possess and faction changes above, so scripts see the updated faction.
                LuaManager.I.sendSignal_toOneActor(this, "incapped", "");

                // If not in combat, alert other actors within a certain # of tiles to help me
                if (showMoraleUpOnControllables)
                    if (!ZoneManager.I.combatMode)
                        LuaManager.I.sendSignal(positionTC, "allyKilled", 7, faction, "");

                #region Start dying timer?
                // A dying effect is applied only when death timers are enabled, combat mode is on,
                // the corpse stays, the type is revivable and immuneToDying is below 1.
                if (Globals.enableDeathTimers)
                    if (ZoneManager.I.combatMode)
                        if (!Data.actorTypes_array[actorTypeIDnum].disappearOnDeath && !Data.actorTypes_array[actorTypeIDnum].unrevivable
                            && getActorValue("immuneToDying") < 1)
                            applyAVEffect("dying", 1, 91);
                #endregion
            }

            // Removal waits until the dead animation is playing and has reached its attack
            // keyframe. Earlier calls do nothing here, and a later call performs the removal.
            if (Data.actorTypes_array[actorTypeIDnum].disappearOnDeath)
                if (animator.animationName == getAnim("dead"))
                    if (animator.isItTimeToAttackYet())
                    {
                        // Check enemy fleet for loot
                        if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                        {
                            // A controllable boat puts its crew into the overboard list and moves
                            // its inventory into the enemy fleet's cargo. It is also taken out of
                            // the player fleet when one exists.
                            if (controllable)
                            {
                                Game1.currentGameState.partyActors_overboard.AddRange(crew);

                                // Transfer all boat's items over to enemy fleet
                                ZoneManager.I.enemyFleet.cargo.dumpContainerIntoMe(this.inventory);

                                if (FleetManager.I.getPlayerFleet() != null)
                                    FleetManager.I.getPlayerFleet().removeBoat(this);
                            }
                        }

                        // Party members that vanish are recorded as missing before ZoneManager
                        // removes them from the zone.
                        if (Game1.currentGameState.partyActors.Contains(this))
                            Game1.currentGameState.partyActors_missing.Add(this);

                        ZoneManager.I.removeActor(ID);
                    }

            // The busy timer is set so large that it never counts down in practice. Together with
            // the cleared path, this keeps the knocked-out actor from acting or walking.
            state.busyTimer = 1e+11f; // No long stories. He's dead.
            state.path.Clear();

            // Each status below is removed twice. The first call uses the status name as the
            // effect source. The second passes an empty source with the status name as the actor
            // value, the same form heal uses for morale.
            incapacitated = true;
            reacting = false;
            removeAVEffect("poison", false);
            removeAVEffect("", false, "poison");
            removeAVEffect("bleed", false);
            removeAVEffect("", false, "bleed");
            removeAVEffect("fragile", false);
            removeAVEffect("", false, "fragile");
            removeAVEffect("regen", false);
            removeAVEffect("", false, "regen");
            removeAVEffect("itchy", false);
            removeAVEffect("", false, "itchy");
            removeAVEffect("blind", false);
            removeAVEffect("", false, "blind");
            removeAVEffect("sleep", false);
            removeAVEffect("", false, "sleep");
            removeAVEffect("morale", false);
            removeAVEffect("", false, "morale");
            removeAVEffect("stun", false);
            removeAVEffect("", false, "stun");
            removeAVEffect("wet", false);
            removeAVEffect("", false, "wet");
            removeAVEffect("chilled", false);
            removeAVEffect("", false, "chilled");
            removeAVEffect("silence", false);
            removeAVEffect("", false, "silence");
            removeAVEffect("immob", false);
            removeAVEffect("", false, "immob");
            removeAVEffect("disable", false);
            removeAVEffect("", false, "disable");
            removeAVEffect("decay", false);
            removeAVEffect("", false, "decay");
            removeAVEffect("invisible", false);
            removeAVEffect("", false, "invisible");
            removeAVEffect("possess", false);
            removeAVEffect("", false, "possess");

            // Mounted actors
            if (mountedOn != "")
            {
                // A rider clears its mount's mountedBy link before dismounting, so the mount no
                // longer refers to it. It is then relocated off the mount's position.
                ZoneManager.I.z.actors[mountedOn].mountedBy = "";
                dismount();
                ZoneManager.I.forceRelocateActor(this, true, false);
            }

            if (mountedBy != "")
            {
                // A knocked-out mount throws its rider through dismountRider.
                dismountRider();
            }
        }

        /// <summary>
        /// Applies the max-HP penalty for a knockout. The reject conditions are checked in order
        /// and any one of them skips both the penalty and alreadyKOdOnce.
        /// </summary>
        public void loseHPFromBeingKOd()
        {
            #region Reject conditions
            // Don't lose HP from not being revived
            if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                return;
            if (Data.actorTypes_array[actorTypeIDnum].disappearOnDeath)
                return;
            if (Data.actorTypes_array[actorTypeIDnum].unrevivable)
                return;
            if (InputManager.I.currentMode == InputManager.gameMode.build)
                return;
            if (getActorValue("preserve") >= 1)
                return;
            #endregion


            // Only controllable actors lose HP
            if (!controllable)
            {
                return;
            }

            // Within one combat the penalty applies at most once, and only while current HPMax is
            // at least half the base. The amount is base*0 - 3, so always -3 under source "KO".
            // For example, with base 40 and current 22, 22 >= 20 so the penalty applies. With
            // current 19, 19 < 20 so it is skipped.
            if (!alreadyLostMaxHPThisCombat)
                if (getActorValue("HPMax") >= getBaseActorValue("HPMax") * 0.5f)
                    applyAVEffect("KO", "HPMax", -getBaseActorValue("HPMax") * 0f
                        - 3f);

            // Outside combat the flag is not set, so each knockout there can apply the penalty
            // again.
            if (ZoneManager.I.combatMode)
                alreadyLostMaxHPThisCombat = true;

            alreadyKOdOnce = true;
        }
        
        /// <summary>
        /// Used when casting revive on an Actor, or resting at the bar, or inn, etc.
        /// </summary>
        public void heal(bool restoreMaxHP=true, int cureFatigue=0, float healAmount=9999)
        {
            // The revive effect is applied first, and incapacitated is cleared before HP and MP
            // are restored.
            applyAVEffect("revive", healAmount);
            incapacitated = false;

            removeAVEffect("");
            removeAVEffect("", false, "morale");

            // Get everything back
            if (restoreMaxHP)
                removeAVEffect("KO", false, "HPMax");
            // By default healAmount is 9999, which refills HP and MP unless they are capped
            // elsewhere.
            applyAVEffect("HP", healAmount);
            applyAVEffect("MP", healAmount);
            cancelChargingAndCasting(true);

            // Cure fatigue!
            if (cureFatigue > 0)
            {
                // Curing fatigue also resets alreadyKOdOnce, so the next knockout again counts
                // toward the kill tally and penalty bookkeeping. The tired value drops by
                // cureFatigue.
                alreadyKOdOnce = false;
                applyAVEffect("tired", -cureFatigue);
            }
        }

        public void assignRandomGender()
        {
            // A 50/50 random pick comes first. Any body part whose sprite contains either marker
            // then overrides it, in the order the checks run.
            male = (Game1.random.Next(0, 2) == 1);

            // Check body parts for gender-locked parts
            foreach (string partName in bodyParts.Keys)
            {
                if (bodyParts[partName].sprite.Contains("_female"))
                    male = false;
                if (bodyParts[partName].sprite.Contains("_male"))
                    male = true;
            }
        }

        public void assignRandomName()
        {
            // What type of actor?
            string finalType = actorTypeID;
            #region Names
            // With no random names the actor is called "?". A boat type uses its type name
            // instead.
            if (Data.actorTypes[finalType].randomNames.Count == 0)
            {
                name = "?";
                if (Data.actorTypes[finalType].iAmABoat)
                    name = Data.actorTypes[finalType].name;
            }
            else
            {
                // If this is a list of prefixes, use that one instead!
                if (Data.actorTypes[finalType].randomNames.Count == 1)
                    if (Data.actorTypes[finalType].randomNames[0] == Data.actorTypes[actorTypeID].name)
                    {
                        name = Data.actorTypes[actorTypeID].name;
                        return;
                    }

                // If this is a list of prefixes, use that one instead!
                if (Data.actorTypes[finalType].randomNames.Count == 1)
                    finalType = Data.actorTypes[finalType].randomNames[0];

                // Generate a name not recently used (i.e. not used in previous zones)
                name = Data.actorTypes[finalType].randomNames[Game1.random.Next(Data.actorTypes[finalType].randomNames.Count)];
                // Names from recentlyUsedRandomNames are rerolled up to 500 times. After that the
                // last pick is kept even if it was used recently.
                int tries = 0;
                while (Game1.currentGameState.recentlyUsedRandomNames.Contains(name))
                {
                    tries++;
                    if (tries > 500)
                    {
                        break;
                    }
                    name = Data.actorTypes[finalType].randomNames[Game1.random.Next(Data.actorTypes[finalType].randomNames.Count)];
                }

                // Make sure we don't have duplicate names
                tries = 0;
                // The zone is rescanned after each reroll until no other actor has the same name.
                // The tries counter carries over from the loop above, so this phase gets whatever
                // is left of the 500 attempts. Running out stops the search with the current name.
                bool duplicateFound = true;
                while (duplicateFound)
                {
                    duplicateFound = false;
                    foreach (Actor av in ZoneManager.I.z.actors.Values)
                        if (av.ID != ID && av.name == name)
                        {
                            duplicateFound = true;
                            
                            name = Data.actorTypes[finalType].randomNames[Game1.random.Next(Data.actorTypes[finalType].randomNames.Count)];
                            while (Game1.currentGameState.recentlyUsedRandomNames.Contains(name))
                            {
                                tries++;
                                name = Data.actorTypes[finalType].randomNames[Game1.random.Next(Data.actorTypes[finalType].randomNames.Count)];
                                if (tries > 500)
                                {
                                    duplicateFound = false;
                                    break;
                                }
                            }
                            break;
                        }
                }

                // Write down that it's been used
                Game1.currentGameState.recentlyUsedRandomNames.Add(name); // Saved
            }
            #endregion
        }

        public void animateIdle()
        {
            // While the no-interrupt timer is running, the current animation is left alone.
            if (dontInterruptAnimationWithAnimateIdle_timer > 0)
                return;

            if (!incapacitated)
            {
                string idleAnim = Data.actorTypes_array[actorTypeIDnum].mountedByAnim;
                // When something is mounted on this actor and the type has a mountedBy animation,
                // that animation becomes idleAnimOverride. The override then takes precedence over
                // getAnim("idle").
                if (mountedBy != "" && idleAnim != "")
                    idleAnimOverride = idleAnim;
                idleAnim = getAnim("idle");
                if (idleAnimOverride == "")
                    animator.Animate(idleAnim, 1f);
                else
                {
                    idleAnim = idleAnimOverride;
                    animator.Animate(idleAnimOverride, 1f);
                }
                
                // The animator records which idle animation is playing, whichever branch chose it.
                animator.idleAnimName = idleAnim;
            }            
        }
        /// <summary>
        /// Get the name of one of the Actor's animations.
        /// This is so other animations can be overridden, and to unify the otherwise separate ActorType and
        /// effect animations into one simpler system.
        /// </summary>
        /// <param name="anim"></param>
        /// <returns></returns>
        public string getAnim(string anim)
        {
            // Keys not handled by a case fall back to the type's special prefix plus "_" plus the
            // key, if that animation exists. Otherwise the key itself is returned. For example,
            // prefix "crab" and key "wave" give "crab_wave" when Data.animations has it, else
            // "wave".
            string text = anim;
            switch (anim)
            {
                // The precedence is the type's idle animation, then the mounted-by animation while
                // a rider is present, then idleAnimOverride, which wins over both.
                case "idle":
                    text = Data.actorTypes_array[actorTypeIDnum].idleAnim;
                    if (mountedBy != "")
                        text = Data.actorTypes_array[actorTypeIDnum].mountedByAnim;

                    if (idleAnimOverride != "")
                        text = idleAnimOverride;
                    break;
                case "mountedBy":
                    text = Data.actorTypes_array[actorTypeIDnum].mountedByAnim;
                    break;
                case "walk":
                case "move":
                    text = Data.actorTypes_array[actorTypeIDnum].walkAnim;
                    // The run animation replaces walking only when the type has one and at least
                    // one of these holds: bonusSpeed above 0, combat mode, or a controllable actor
                    // that is not the player's own actor.
                    if (Data.actorTypes_array[actorTypeIDnum].runAnim != "")
                        if ((getActorValue("bonusSpeed") > 0 || ZoneManager.I.combatMode)
                            || (controllable && Game1.currentGameState.playerActorID != ID))
                            text = Data.actorTypes_array[actorTypeIDnum].runAnim;
                    break;
                case "run":
                    text = Data.actorTypes_array[actorTypeIDnum].runAnim;
                    break;
                case "jump":
                    text = Data.actorTypes_array[actorTypeIDnum].jumpAnim;

                    // The gateleap support ability swaps in "jump_gate" whatever the type's jump
                    // animation is.
                    if (supportAbilities.Contains("gateleap"))
                        text = "jump_gate";

                    break;
                case "climb":
                    text = Data.actorTypes_array[actorTypeIDnum].climbAnim;
                    break;

                case "pain":
                    text = Data.actorTypes_array[actorTypeIDnum].painAnim;
                    break;
                case "dodge":
                    text = Data.actorTypes_array[actorTypeIDnum].dodgeAnim;
                    break;
                case "block":
                    text = Data.actorTypes_array[actorTypeIDnum].blockAnim;
                    break;
                case "critical":
                    text = Data.actorTypes_array[actorTypeIDnum].criticalAnim;
                    break;
                case "dead": case "die":
                    text = Data.actorTypes_array[actorTypeIDnum].deadAnim;
                    break;
                case "sleep":
                    text = Data.actorTypes_array[actorTypeIDnum].sleepAnim;
                    break;

                case "cast": case "casting":
                    text = Data.actorTypes_array[actorTypeIDnum].castAnim;
                    break;
                case "swing": case "swing0": case "swing1":
                    // When the type has no swing or spellcast animation, the requested key, such
                    // as "swing1", is returned unchanged.
                    if (Data.actorTypes_array[actorTypeIDnum].swingAnim != "")
                        text = Data.actorTypes_array[actorTypeIDnum].swingAnim;
                    break;
                case "spellcast": case "spellcast0": case "spellcast1":
                    if (Data.actorTypes_array[actorTypeIDnum].spellcastAnim != "")
                        text = Data.actorTypes_array[actorTypeIDnum].spellcastAnim;
                    break;
                case "charge": case "charging":
                    text = Data.actorTypes_array[actorTypeIDnum].chargeAnim;
                    break;
                case "stun":
                    // A type without its own stun animation uses its pain animation.
                    if (Data.actorTypes_array[actorTypeIDnum].stunAnim == "")
                        // If doesn't have a separate stun animation, just play the pain one
                        text = Data.actorTypes_array[actorTypeIDnum].painAnim;
                    else
                        text = Data.actorTypes_array[actorTypeIDnum].stunAnim;
                    break;

                case "frozen":
                    text = Data.actorTypes_array[actorTypeIDnum].frozenAnim;
                    break;

                case "drown": case "drowning":
                    text = Data.actorTypes_array[actorTypeIDnum].drownAnim;
                    break;

                default:
                    if (Data.animations.ContainsKey(Data.actorTypes_array[actorTypeIDnum].specialAnim_prefix + "_" + anim))
                        text = Data.actorTypes_array[actorTypeIDnum].specialAnim_prefix + "_" + anim;
                    break;
            }
            return text;
        }
        public bool isIdleAnimating(bool includeStatusAnims=false)
        {
            // Counts as idle when the animator plays the idle, override or mounted-by animation.
            // With includeStatusAnims it also counts cast, charge, critical, frozen, sleep and
            // dead.
            if (animator.animationName == getAnim("idle"))
                return true;
            else if (idleAnimOverride != "" && animator.animationName == idleAnimOverride)
                return true;
            else if (animator.animationName == getAnim("mountedBy"))
                return true;
            else
            {
                if (includeStatusAnims)
                    if (animator.animationName == getAnim("cast") || animator.animationName == getAnim("charge")
                        || animator.animationName == getAnim("critical") || animator.animationName == getAnim("frozen")
                        || animator.animationName == getAnim("sleep") || animator.animationName == getAnim("dead"))
                        return true;
                return false;
            }
        }
        public bool isItTimeToAttackYet()
        {
            // Delegates to the animator's attack-keyframe check. becomeIncapped uses the same
            // check to time removal.
            bool result = animator.isItTimeToAttackYet();
            return result;
        }

        public BodyPart getBodyPart(string partName)
        {
            BodyPart bodyPart;
            // Returns null when no part has that name, because TryGetValue leaves the out value at
            // its default.
            bodyParts.TryGetValue(partName, out bodyPart);

            return bodyPart;
        }
        public BodyPart getBodyPartByTexture(string texture)
        {
            // Returns the first part found whose sprite matches exactly, or null.
            foreach (string partName in bodyParts.Keys)
            {
                if (bodyParts[partName].sprite == texture)
                    return bodyParts[partName];
            }

            return null;
        }
        public void setBodyPart(string partName, string newSprite)
        {
            // The key "sprite" sets the actor's main sprite. If a body part is also named
            // "sprite", it changes as well.
            if (partName == "sprite")
                sprite = newSprite;

            if (bodyParts.ContainsKey(partName))
                bodyParts[partName].sprite = newSprite;
        }
        public void setRandomBodyPartSprite(string partName)
        {
            if (bodyParts.ContainsKey(partName))
            {
                // A new sprite is picked only when the type offers more than one. The count comes
                // from actorTypes_array while the pick comes from the actorTypes dictionary.
                if (Data.actorTypes_array[actorTypeIDnum].bodyPartSprites[partName].Count > 1)
                    setBodyPart(partName, Data.actorTypes[actorTypeID].bodyPartSprites[partName][Game1.random.Next(0, Data.actorTypes[actorTypeID].bodyPartSprites[partName].Count)]);

                // Some parts are incompatible with each other (i.e. hair styles and headgear)
                if (Data.incompatibleBodyPartSprites.ContainsKey(bodyParts[partName].sprite))
                {
                    // If any part already wears a sprite listed as incompatible with the chosen
                    // one, this part is rerolled by calling the method again. anyPartsWithSprite
                    // scans every part, including this one.
                    foreach (string incompatiblePart in Data.incompatibleBodyPartSprites[bodyParts[partName].sprite])
                        if (anyPartsWithSprite(incompatiblePart))
                            setRandomBodyPartSprite(partName);
                }
            }
        }
        private bool anyPartsWithSprite(string sprite)
        {
            foreach (BodyPart part in bodyParts.Values)
                if (part.sprite == sprite)
                    return true;
            return false;
        }
        public bool isBodyInTile(TileCoord tc, string avAffecterSource = "")
        {
            // Body
            foreach (BodyPart bodyPart in bodyParts.Values)
            {
                // When avAffecterSource is non-empty, parts marked protectedFromAvs do not count
                // as hits. A part with a requirement counts only when its fReq calculation is
                // positive.
                if (bodyPart.solidCollision && (avAffecterSource == "" || !bodyPart.protectedFromAvs))
                    if (new TileCoord(bodyPart.offset + position) == tc)
                        if (bodyPart.fReq == null || bodyPart.fReq.calculate(this, this, 0f, false, 0f, tc, tc) > 0)
                            return true;
            }

            // Extra body hurtbox? (e.g. Violet's extremely long head, Hammerer's hammers, Civilian Leader's arms?)
            for (int i = 0; i < Data.actorTypes_array[actorTypeIDnum].extraBodyHurtboxes.Count; i++)
                if (!(avAffecterSource != "" && Data.actorTypes_array[actorTypeIDnum].extraBodyHurtboxes_protected.Count > i
                    && Data.actorTypes_array[actorTypeIDnum].extraBodyHurtboxes_protected[i]))
                {
                    Vector2 workOn = Data.actorTypes_array[actorTypeIDnum].extraBodyHurtboxes[i];
                    // The offset is rotated by facingRot only for types whose facing rotation is
                    // their actual rotation. Others keep the fixed offset.
                    if (Data.actorTypes_array[actorTypeIDnum].facingRotIsActualRot)
                        workOn = Data.RotateVector2(workOn, facingRot);

                    TileCoord loc = new TileCoord(workOn + position);
                    if (loc == tc)
                        return true;
                }

            return false;
        }
        public void setAIToReady()
        {
            // Stops it from updating multiple times in one frame. Actors have definitely been placed back in the queue
            // occurring before the one they're next to, acting twice in a row, without this.
            if (updatedAI)
                return;
            // updatedAI blocks repeated calls until something resets it.
            updatedAI = true;

            // Decide when to run my AI
            if (ai_lua.waitTime == -1)
            {
                ai_lua.waitTime = 0;
            }
            if (ai_lua.waitTime == -2)
            {
                if (aiTarget != "" || ZoneManager.I.seekNearestEnemyActorUsingAoE(ID))
                    ai_lua.waitTime = 0;
            }

            // Chained lua functions (which are run after a delay)
            foreach (LuaDelayedCommand ldc in ai_lua.delayedCommands)
            {
                // Delayed Lua commands parked at -1 are released the same way, by setting their
                // delay to 0.
                if (ldc.delay == -1)
                    ldc.delay = 0;
            }
        }
        /// <summary>
        /// Starts combat mode around this actor. When the party is involved, nearby actors turn hostile.
        /// </summary>
        /// <param name="aggressor"></param>
        /// <returns></returns>
        public bool initiateCombat(Actor aggressor = null, bool initiateFromAvAffecter = false)
        {
            if (!Globals.enableCombatMode) return false;

            if (ZoneManager.I.cutsceneMode) return false;
            
            if (ZoneManager.I.boardingMode) return false;

            // A dead or knocked-out actor never starts combat. If a party member struck it and it
            // still gives XP, the party is awarded that XP. The next action is delayed by at least
            // the delay party_awardXP reports, and givesXP is cleared so it is awarded once.
            if (incapacitated || getActorValue("HP") <= 0)
            {
                if (givesXP && !controllable && aggressor != null && Game1.currentGameState.partyContains(aggressor.ID))
                {
                    float intendedDelay = 0.2f;
                    ZoneManager.I.party_awardXP(getHowMuchXPIAmWorth(), ref intendedDelay, true);
                    ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, intendedDelay);
                    givesXP = false;
                }

                return false;
            }
            if (ZoneManager.I.combatMode)
                return false;

            if (ZoneManager.I.aboutToChangeZones)
                return false;

            if (initiateFromAvAffecter && controllable)
                return false;

            if (isInvincible())
                return false;

            if (Data.actorTypes_array[actorTypeIDnum].cannotStartCombat)
                return false;
            if (initiateFromAvAffecter && faction == "player")
                return false;

            bool realtime = Game1.currentGameState.isItRealtimeMode();
            // Neighbours are converted when the aggressor is in the party, or when an area effect
            // hits a non-hostile actor.
            bool convertAttackedNeighbors = (aggressor != null && Game1.currentGameState.partyContains(aggressor.ID))
                || (initiateFromAvAffecter && !hostile);

            // If anyone attacks the party, enemies nearby go hostile
            if (aggressor != null)
            {
                // No infighting among party members
                if (Game1.currentGameState.partyContains(ID))
                    if (Game1.currentGameState.partyContains(aggressor.ID))
                        return false;

                // When a party member is attacked, the aggressor's nearby faction-mates go hostile
                if (Game1.currentGameState.partyContains(ID))
                {
                    List<Actor> aisInRadius = ZoneManager.I.getActorsFromTileCoords(positionTC, 14,
                        aggressor.faction);
                    foreach (Actor neighbor in aisInRadius)
                    {
                        neighbor.hostile = true;
                    }
                }

            }

            // Also, if I'm participating in combat, convert nearby enemies to hostile
            if (convertAttackedNeighbors)
            {
                // Converted neighbours are this actor's own faction within 28 tiles, twice the
                // radius used for the aggressor's faction.
                List<Actor> aisInRadius = ZoneManager.I.getActorsFromTileCoords(positionTC, 28,
                    faction);
                foreach (Actor neighbor in aisInRadius)
                {
                    neighbor.hostile = true;
                }
            }

            // Real-time combat only starts when I was, in fact, hostile from the start
            if (realtime && !Globals.realtimeAIEngageStartsCombatMode)
                return false;

            if (initiateFromAvAffecter)
            {
                hostile = true;
            }
            
            if (ZoneManager.I.enterCombatMode(position, 14, ID))
            {
                // Entering combat makes this actor busy for 1.2 and sets destination to
                // -Vector2.One with zero movement inputs, so it stops walking.
                state.busyTimer = 1.2f;
                destination = -Vector2.One;
                movementInputs = Vector2.Zero;

                // Without an aggressor, an enterCombat timer is scheduled. Its delay is at least
                // 0.5 and at least any pending action or interaction delay, and the interaction
                // delay is raised to match. For example, pending 0.8 and 0.3 give 0.8.
                if (aggressor == null)
                {
                    // You lose your chance to act if enemies get to act twice before you can do anything once. Not fair!
                    // delayUntilNextAction is guarunteed to not be negative, even directly after leaving combat mode.
                    float delayTime = 0.5f;
                    delayTime = Math.Max(delayTime, ZoneManager.I.delayUntilNextAction);
                    delayTime = Math.Max(delayTime, InputManager.I.delay_preventInteraction);
                    InputManager.I.delay_preventInteraction = delayTime;

                    UIManager.I.timer(delayTime, "enterCombat", ID, 14, "", -1);
                }
                else
                    ZoneManager.I.enterCombatMode(position, 14, ID, true);

                // Attention goes to the aggressor's tile, else the AI target's tile, else this
                // actor's own tile.
                TileCoord backupLastFocus = positionTC;
                if (aggressor != null)
                    backupLastFocus = aggressor.positionTC;
                else if (ZoneManager.I.getActor(aiTarget) != null)
                    backupLastFocus = ZoneManager.I.getActor(aiTarget).positionTC;

                ZoneManager.I.attractAttention(backupLastFocus, backupLastFocus, 14, false, true);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// If I have a target already, this function will make me
        /// attack them, usually entering turn-based combat mode, sometimes acting realtime.
        /// </summary>
        /// <returns></returns>
        public bool engageAiTarget()
        {
            // Nothing happens without a target, while combat mode is already on, or when knocked
            // out. Invincibility blocks engagement only outside boat zones, and crewless actors
            // never engage.
            if (aiTarget == "")
                return false;

            if (ZoneManager.I.combatMode)
                return false;
            
            if (incapacitated)
                return false;

            #region Reject conditions
            if (!ZoneManager.I.z.boatZone)
                if (getActorValue(Data.avIndex_invincible) > 0)
                    return false;
            if (getActorValue(Data.avIndex_crewless) > 0)
                return false;
            #endregion

            bool realtime = Game1.currentGameState.isItRealtimeMode();

            if (hostile)
            {
                // In realtime mode the actor attacks directly instead of starting combat. A
                // missing or knocked-out target clears aiTarget and returns false.
                if (realtime && !Globals.realtimeAIEngageStartsCombatMode)
                {
                    // Make sure the target is a valid target
                    if (ZoneManager.I.getActor(aiTarget) == null || ZoneManager.I.getActor(aiTarget).incapacitated)
                    {
                        aiTarget = "";
                        return false;
                    }

                    // Attack!
                    if (movement == Vector2.Zero && state.busyTimer <= 0)
                    {
                        // what attack do I have?
                        string weaponName = "";

                        if (!string.IsNullOrEmpty(getWeaponAction(Element.none, false, false, true)))
                            weaponName = getWeaponAction(Element.none, false, false, true);
                        else
                            weaponName = Data.actorTypes_array[actorTypeIDnum].unarmedAction;

                        if (!string.IsNullOrEmpty(weaponName))
                        {
                            // The target looked up here exists; a missing or incapacitated target
                            // was ruled out above.
                            if ( canWeaponActionReachTC(ZoneManager.I.getActor(aiTarget).positionTC, Element.none, false) )
                            {
                                TileCoord focus = ZoneManager.I.getActor(aiTarget).positionTC;
                                ZoneManager.I.queueNextAction(this, weaponName, focus);

                                List<TileCoord> attackPositions = new List<TileCoord>();
                                foreach (ActorValueAffecter av in Data.actions[weaponName].avAffecters)
                                {
                                    if (av.aoe.aoeCasterAsOrigin)
                                        focus = positionTC;

                                    if (av.weaponAvAffecter)
                                    {
                                        string weaponAction = getWeaponAction(Element.none, av.weaponAvAffecter_useOffhand, false, true);
                                        int packetIndex = 0;
                                        foreach (ActorValueAffecter weaponAv in Data.actions[weaponAction].avAffecters)
                                        {
                                            if (weaponAv.addAsWeaponAvAffecter)
                                            {
                                                if (packetIndex == Data.actions[weaponAction].primaryAvNum)
                                                    attackPositions.AddRange(ZoneManager.I.getTilesInAoE(new ActorValueAffecter(weaponAv, av).aoe,
                                                        focus, facingRot));
                                                else
                                                    attackPositions.AddRange(ZoneManager.I.getTilesInAoE(weaponAv.aoe, focus, facingRot));
                                            }
                                            packetIndex++;
                                        }
                                    }
                                    else
                                        attackPositions.AddRange(ZoneManager.I.getTilesInAoE(av.aoe, focus, facingRot));
                                }

                                return true;
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    // On the turn-based path, boats in a merchant fleet never engage.
                    bool isBoat = Data.actorTypes_array[actorTypeIDnum].iAmABoat;
                    if (isBoat)
                    {
                        Fleet fleet = FleetManager.I.getFleet(this);
                        if (fleet != null)
                        {
                            if (fleet.merchant)
                                return false;
                            // Boats won't attack some enemy/hostile AI if they're too weak
                            if (!Data.factions.ContainsKey(fleet.faction) || Data.factions[fleet.faction].humanoidManned)
                                if ((fleet.getPowerLevel() * 3 * bravery) < FleetManager.I.getPlayerFleet().getPowerLevel())
                                    return false;
                        }

                        if (positionTC.distanceInTiles(ZoneManager.I.getActor(aiTarget).positionTC) > 1)
                            return false;
                    }

                    // The speech sound and the alert icon play only while no combat mode or
                    // enterCombat timer is already pending.
                    if (!ZoneManager.I.combatMode && !UIManager.I.doesTimerExist("enterCombat"))
                    {
                        playSpeechSound();
                        
                        if (Data.actorTypes_array[actorTypeIDnum].showAlertIcon)
                            Camera.addFXtoQueue("exclamation", position, "White");
                    }

                    // Before starting, my fellow faction-mates get a chance to react
                    if (!factionBoss && !isBoat)
                    {
                        List<Actor> aisInRadius = ZoneManager.I.getActorsFromTileCoords(positionTC, 14,
                            faction);
                        foreach (Actor actor in aisInRadius)
                        {
                            if (actor.faction == faction)
                                if (actor.factionBoss)
                                {
                                    // The raid boss calls for his men to start fighting!
                                    if (actor.dialogNodeID != "")
                                    {
                                        InputManager.I.talkToActor(actor.ID);
                                        return true;
                                    }
                                }
                        }
                    }

                    // A boat outside faction "sm" opens the fleet attack dialog and then falls
                    // through to return false.
                    if (isBoat && faction != "sm")
                    {
                        InputManager.I.talkToActor(ID, true, "dialog_fleet_aggressive_attack");
                    }
                    else
                    {
                        // ENTER COMBAT MODE -OR- TALK TO THEM AS A DIALOG RESPONSE
                        if (dialogNodeID != "" && Data.dialogNodes.ContainsKey(dialogNodeID))
                        {
                            InputManager.I.talkToActor(ID, true);
                            return true;
                        }
                        else
                            initiateCombat();
                        return true;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Stats are hidden in this order: when the type never shows them, in travel mode unless
        /// allowed, while riding for types that hide them, and on fogged tiles.
        /// </summary>
        public bool canSeeStats()
        {
            // Never
            if (!Data.actorTypes_array[actorTypeIDnum].canSeeStats)
                return false;
            if (!Data.actorTypes_array[actorTypeIDnum].canSeeStatsTravelMode && InputManager.I.currentMode == InputManager.gameMode.travel)
                return false;

            // Depending on circumstances
            if (Data.actorTypes_array[actorTypeIDnum].hideStatsWhileRiding)
                if (mountedOn != "")
                    return false;
            if (Game1.currentGameState.isTileFog(positionTC))
                return false;

            return true;
        }

        public float getXPOfCurrentClass()
        {
            float xp = 0;
            // Returns 0 when the actor's class is not in Data.actorClasses.
            if (Data.actorClasses.ContainsKey(actorClass))
                xp += getActorValue(Data.actorClasses[actorClass].actorValueXP, false, false);
            return xp;
        }
        public float getTotalXPEarned()
        {
            float totalXP = 0;
            // Sums the "_total" XP values across every defined class, not just the current one.
            foreach (string xpKey in Data.actorClasses.Keys)
            {
                totalXP += getActorValue(Data.actorClasses[xpKey].actorValueXP + "_total", false, false);
            }
            return totalXP;
        }
        public int getHowMuchXPIAmWorth()
        {
            int xp;

            // The base worth is the power level times the type's XPMult, truncated to int.
            xp = (int)(getPowerLevel(true) * 1f
                * Data.actorTypes_array[actorTypeIDnum].XPMult);

            // Each previous kill of this type lowers the worth, but never below half of the base.
            // Boats that do not die when crewless lose 0.75 per kill, others 0.01, both scaled by
            // XPDecayPerKillMult. For example, a base of 200 with 50 non-boat kills gives 199.5,
            // which truncates to 199.
            if (Game1.currentGameState.killsOfActorType.ContainsKey(actorTypeID))
            {
                int xpMinimum = (int)(xp * 0.5f);

                if (Data.actorTypes[actorTypeID].iAmABoat && !Data.actorTypes[actorTypeID].dieWhenCrewless)
                    xp = (int)(xp - Game1.currentGameState.killsOfActorType[actorTypeID] * 0.75f
                        * Data.actorTypes[actorTypeID].XPDecayPerKillMult);
                else
                    xp = (int)(xp - Game1.currentGameState.killsOfActorType[actorTypeID] * 0.01f
                        * Data.actorTypes[actorTypeID].XPDecayPerKillMult);

                xp = Math.Max(xpMinimum, xp);
            }
            // Crewless actors are worth 90%, applied after the floor, so the result can fall below
            // the half-base minimum. For example, 199 becomes 179.
            if (getActorValue("crewless") > 0)
                xp = (int)(xp * 0.9f);

            // The worth is clamped so it is never negative.
            xp = Math.Max(xp, 0);

            return xp;
        }

        public void lookAtActor(string lookAt)
        {
            // Passing on temporary NPC simplicity. NPCs sitting on Actors that they magically 'occupy' technically look at them there, but doesn't
            // make sense for them to look at their own spot. Realistically, it'd make more sense for them to turn to step off by some rot 90 or 180
            if (lookAt == mountedBy || lookAt == mountedOn)
                return;

            // Self-referential
            if (lookAt == ID)
                facingRot = 90;
            // If anyone else is trying to look at a nonexistent Actor, ignore it
            else if (!string.IsNullOrEmpty(lookAt) && ZoneManager.I.getActor(lookAt) != null)
                facingRot = Data.getNearestRot(getDirectionToFace(ZoneManager.I.getActor(lookAt).position - position));
        }
        public void lookAt(Vector2 v, bool roundToNearest90=true)
        {
            // A zero offset has no direction, so facing falls back to 90 instead of calling
            // getDirectionToFace.
            if (v == position)
            {
                facingRot = 90;
                return;
            }

            // By default the direction snaps to the nearest rotation from Data.getNearestRot.
            // Passing false keeps the raw angle.
            if (roundToNearest90)
                facingRot = Data.getNearestRot(getDirectionToFace(v - position));
            else
                facingRot = getDirectionToFace(v - position);
        }
    }
}
