/*
 * Each stat is a base value stored per index plus a list of active effects. Each effect carries a
 * target stat, a magnitude, an optional formula, a source and a duration. getActorValue adds the
 * matching effects onto the base and clamps the total to the stat's minimum and maximum; the other
 * getters filter the same list by source, duration or hidden flag. When a stat turns positive,
 * refreshAV copies in the effects that stat grants and then refreshes their targets; when it drops
 * to zero or below, refreshAV removes them. Changes to HP, MP, move or jump finish in
 * refreshHPMPMoveActTimeAVs, which syncs the maximums, caps the current values and updates the
 * movement area and act timer. refreshStatModifiers rebuilds difficulty, player-bonus and ship
 * crew or cargo effects by removing each source before applying it again, and the ability checks
 * read their answers from these values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    public partial class Actor
    {
        /// <summary>
        /// Only item slots 0 and 1 are checked. A slot counts as a shield if its item type's
        /// element is shield, or if Data.elementAssociations lists shield for that element. The
        /// bonus is (skill_Shield + skillMod) * 5 PhysEva, added as a "shieldBonus" effect with
        /// duration -1. For example, skill 2 with skillMod 1 gives +15 PhysEva.
        /// </summary>
        public void checkShieldBonus(float skillMod = 0f)
        {
            bool hasShield = false;
            // With no inventory the method returns before removing the old bonus, so any existing
            // shieldBonus stays in place.
            if(inventory == null) { return; }
            // The previous bonus is always removed first. Repeated calls therefore never stack,
            // and unequipping the shield drops the bonus.
            removeAVEffect("shieldBonus");
            // The else-if chain stops at the first match, so a shield in both slots still gives a
            // single bonus.
            if (inventory.getItem(0) != null && Data.itemTypes_array[inventory.getItem(0).IDnum].element == Element.shield)
            { hasShield = true; }
            else if (inventory.getItem(1) != null && Data.itemTypes_array[inventory.getItem(1).IDnum].element == Element.shield)
            { hasShield = true; }
            else if (inventory.getItem(0) != null && Data.elementAssociations.ContainsKey(Data.itemTypes_array[inventory.getItem(0).IDnum].element)
                && Data.elementAssociations[Data.itemTypes_array[inventory.getItem(0).IDnum].element].Contains(Element.shield))
            { hasShield = true; }
            else if (inventory.getItem(1) != null && Data.elementAssociations.ContainsKey(Data.itemTypes_array[inventory.getItem(1).IDnum].element)
              && Data.elementAssociations[Data.itemTypes_array[inventory.getItem(1).IDnum].element].Contains(Element.shield))
            { hasShield = true; }
            if (hasShield)
            {
                float shieldLevel = this.getActorValue("skill_Shield") + skillMod;
                applyAVEffect(new ActorValueEffect("shieldBonus", "PhysEva", shieldLevel * 5, -1, false, false, ""));
            }


        }
        /// <summary>
        /// Runs only after the first game has loaded. Current HP and MP are read as raw base
        /// values, without hidden effects.
        /// </summary>
        private void refreshHPMPMoveActTimeAVs()
        {
            if (!Game1.firstGameLoaded) { return; }
            //HP and MP
            float oldHP = getBaseActorValue("HP", true, false);
            float newHPMax = getActorValue(Data.avIndex_HPMax);
            float oldHPMax = getBaseActorValue("HPMax");
            float trueHPMax = getActorValue(Data.avIndex_TrueHPMax);

            // This brings the stored HPMax base in line with the effective TrueHPMax by adding the
            // difference. For example, base 30 with TrueHPMax 35 gives modifyAV("HPMax", +5).
            if (oldHPMax != trueHPMax) { modifyAV("HPMax", trueHPMax - oldHPMax); }

            // If stored HP is above the effective maximum, it is cut down to the cap and the
            // amount cut is added to HPReducedFromMaxCap. For example, HP 50 with a maximum of 40
            // adds 10 to the counter and applies modifyAV("HP", -10).
            if (oldHP > newHPMax)
            {
                HPReducedFromMaxCap += -(newHPMax - oldHP);
                modifyAV("HP", newHPMax - oldHP);
            }
            if (this.isUnkillable())
            {
                // An unkillable actor whose base HP is exactly 0 is put back to 1.
                if (oldHP == 0) { modifyAV("HP", 1); }
            }
            float oldMP = getBaseActorValue("MP", true, false);
            float newMPMax = getActorValue(Data.avIndex_MPMax);
            float oldMPMax = getBaseActorValue("MPMax");
            float trueMPMax = getActorValue(Data.avIndex_TrueMPMax);

            // Same sync as for HP: the MPMax base is moved by the difference to TrueMPMax.
            if (oldMPMax != trueMPMax) { modifyAV("MPMax", trueMPMax - oldMPMax); }

            // MP above the effective maximum is trimmed the same way, and the excess is added to
            // MPReducedFromMaxCap.
            if (oldMP > newMPMax)
            {
                MPReducedFromMaxCap += -(newMPMax - oldMP);
                modifyAV("MP", newMPMax - oldMP);
            }

            // The movement area uses the truncated move distance as its range. Its horizontal
            // limit is the jump distance plus 1, so jump 2 allows 3.
            movementAoE.maxRange = (int)getActorValue(Data.avIndex_moveDistance);
            movementAoE.horizMax = (int)getActorValue(Data.avIndex_jumpDistance) + 1;
            if (Game1.firstGameLoaded)
            {
                if (ZoneManager.I.combatMode)
                {
                    // Act timers are only looked up in combat mode. An actor with no timer in the
                    // zone is skipped, and a negative actTime is stored as 0.
                    ActTimer t = ZoneManager.I.z.getActTimerWithID(ID);

                    if (t != null)
                    {
                        t.timeToAct = Math.Max(0, getActorValue("actTime"));
                    }
                }
            }
        }
        private void refreshAV(string avChanged, bool checkHPMPEtc = true, bool refreshEvenIfLoadingNewSave = false)
        {
            // An empty or unknown stat ID returns without any effect. Known IDs go to the
            // ActorValue overload.
            if (avChanged == "") { return; }
            ActorValue av;
            if (!Data.avs.TryGetValue(avChanged, out av))
            {
                return;
            }
            refreshAV(av, checkHPMPEtc, refreshEvenIfLoadingNewSave);
        }
        /// <summary>
        /// This affects derivative AVs - for example, when 'PhysAtk' changes (the parameter 'av' would be 'PhysAtk'), the AVs gained from
        /// that 'PhysAtk' (i.e. the effects it has) will also be changed - for example, the chance of causing a bleeding status when using physical attacks.
        /// This runs for a number of AVs it could possibly affect, which could probably be optimised, but is still quite fast.
        /// </summary>
        private void refreshAV(ActorValue av, bool checkHPMPEtc = true, bool refreshEvenIfLoadingNewSave = false)
        {
            // Does nothing until the first game has loaded.
            if (!Game1.firstGameLoaded) { return; }
            // The stat's effective value decides the direction. If it is positive, the effects it
            // grants are added; otherwise the effects it granted are removed.
            if (getActorValue(av.IDnum) > 0)
            {
                // The non-short-circuit | evaluates both operands. Granting is skipped while a new
                // save is loading unless refreshEvenIfLoadingNewSave is set.
                if (!Game1.loading_newSave | refreshEvenIfLoadingNewSave)
                {
                    foreach (ActorValueEffect aVE in av.activeEffects)
                    {
                        // An effect is added only if that exact instance is missing and no effect
                        // with the same source and target stat exists. This keeps repeated
                        // refreshes from adding a granted effect twice.
                        if (!activeEffects.Contains(aVE))
                        {
                            if (!checkForActorValueEffectsOfSourceAndAV(av.ID, aVE.actorValue))
                            {

                                activeEffects.Add(aVE);
                                // The target stat is refreshed in turn, so chains of granted
                                // effects spread through every level. This call uses the default
                                // checkHPMPEtc of true.
                                refreshAV(aVE.actorValue);
                            }
                        }

                    }
                }
            }
            else
            {
                // Only stats that grant effects need a scan. Every active effect whose source is
                // this stat is removed.
                if (av.activeEffects.Count > 0)
                {
                    for (int av2 = 0; av2 < activeEffects.Count; av2++)
                    {
                        if (activeEffects[av2].sourceAVAffecter == av.ID)
                        {
                            string avChanged = activeEffects[av2].actorValue;
                            activeEffects.RemoveAt(av2);
                            // The index steps back after RemoveAt so the element that moved into
                            // this slot is not skipped. The affected stat is then refreshed so its
                            // own granted effects also drop.
                            av2--;
                            refreshAV(avChanged);

                        }
                    }
                }
            }
            if (checkHPMPEtc)
            {
                // This is a substring test, so HPMax, TrueHPMax, MPMax and similar IDs also
                // trigger the HP/MP refresh, along with moveDistance and jumpDistance.
                if (av.ID.Contains("HP") || av.ID.Contains("MP") || av.ID == "moveDistance" || av.ID == "jumpDistance")
                {
                    refreshHPMPMoveActTimeAVs();
                }
            }
        }

        /// <summary>
        /// Refreshes every stat flagged recordInActorData with the HP/MP step turned off, then runs
        /// that step once at the end instead of once per stat.
        /// </summary>
        public void refreshAVs()
        {
            foreach (ActorValue av in Data.avs.Values)
            {
                if (av.recordInActorData)
                {
                    refreshAV(av, false);
                }
            }
            refreshHPMPMoveActTimeAVs();
        }
        public void refreshPeacefulInvincible()
        {
            // The peaceful effect is always removed first, then added back only if the zone is
            // peaceful, the actor is neither hostile nor controllable, removeTimer is negative and
            // the faction is not "dummy". The effect it adds targets "invincible" with source
            // "peaceful".
            removeAVEffect("peaceful");
            if (ZoneManager.I.z.peaceful && !hostile && !controllable)
            {
                if (getActorValue("removeTimer") < 0)
                {
                    if (faction != "dummy")//prevent them from moving etc in the title scene
                    { applyAVEffect("peaceful", "invincible", 1, -1, true); }
                }
            }
        }
        public bool cancelChargingAndCasting(bool cancelUntilNextTurnEffects = true)
        {
            // Returns true if the actor was charging or casting. In that case the zone's charging
            // act timers for this actor are cleared and the charging or casting effects are
            // removed, along with "battleCaster_act".
            bool success = false;
            if (getActorValue("charging") > 0)
            {
                ZoneManager.I.z.clearChargingActTimers(this.ID);
                removeAVEffect("", false, "charging");
                removeAVEffect("battleCaster_act");
                success = true;
            }
            if (getActorValue("casting") > 0)
            {
                ZoneManager.I.z.clearChargingActTimers(this.ID);
                removeAVEffect("", false, "casting");
                removeAVEffect("battleCaster_act");
                success = true;
            }
            // Effects with duration -3, which the parameter name calls until-next-turn effects,
            // are removed whether or not anything was charging. Each removal refreshes its target
            // stat.
            if (cancelUntilNextTurnEffects)
            {
                for (int aVEIndex = 0; aVEIndex < activeEffects.Count; aVEIndex++)
                {
                    string avChanged = activeEffects[aVEIndex].actorValue;
                    if (activeEffects[aVEIndex].duration == -3)
                    {
                        activeEffects.RemoveAt(aVEIndex);
                        // Steps back after RemoveAt so the next effect is not skipped.
                        aVEIndex--;
                        refreshAV(avChanged);
                    }

                }


            }
            if (success)
            {
                // Timers are cleared once more after the -3 removals, but only if a charge or cast
                // was cancelled.
                ZoneManager.I.z.clearChargingActTimers(this.ID);
            }
            return success;

        }

        /// <summary>
        /// Only checks whether the ID exists in the global Data.avs table, not anything particular
        /// to this actor.
        /// </summary>
        public bool hasActorValue(string avID)
        {
            ActorValue av;
            if (!Data.avs.TryGetValue(avID, out av))
            {
                return false;
            }
            return true;
        }
        public float getActorValue(string avID, bool errorIfNoAV = true, bool dontAddTemporaryEffects = false)
        {
            float aV = 0;
            ActorValue av;
            // Any ID missing from Data.avs yields 0, whether or not it names an action.
            // errorIfNoAV has no effect in this overload.
            if (!Data.avs.TryGetValue(avID, out av))
            {
                if (Data.actions.ContainsKey(avID)) { aV = 0; }
                return aV;
            }
            else { return getActorValue(av, errorIfNoAV, dontAddTemporaryEffects); }



        }
        public float getActorValue(int avIDnum, bool errorIfNoAV = true, bool dontAddTemporaryEffects = false)
        {
            // Looks the stat up by index in Data.avs_array and defers to the main overload.
            return getActorValue(Data.avs_array[avIDnum], errorIfNoAV, dontAddTemporaryEffects);
        }
        public float getActorValue(ActorValue av, bool errorIfNoAV = true, bool dontAddTemporaryEffects = false)
        {
            float aV = 0;
            // Starts from the base value. Each effect that targets this stat adds its magnitude
            // plus its formulaMod result, which is worked out with this actor as both arguments.
            aV = baseValues[av.IDnum];
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (aVE.actorValue == av.ID)
                {
                    // When dontAddTemporaryEffects is false, every matching effect counts. When it
                    // is true, only effects with duration -1 or -2 count. For example, base 10
                    // with +3 at duration 5 and +2 at duration -1 gives 15 normally and 12 with
                    // the flag set.
                    if (!(dontAddTemporaryEffects && aVE.duration != -2) || aVE.duration == -1)
                    {
                        aV += aVE.magnitude;
                        if (aVE.formulaMod != null)
                        {
                            aV += aVE.formulaMod.calculate(this, this);
                        }
                    }
                }
            }
            //make sure it's within the minimum and maximum, if they have a maximum and minimum:
            aV = Math.Min(aV, av.maximum);
            // The minimum is applied after the maximum, so it wins if the two cross.
            aV = Math.Max(aV, av.minimum);
            return aV;
        }

        public float getBaseActorValue(string avID, bool errorIfNoAV = true, bool applyHiddenAVs = false)
        {
            ActorValue av;
            if (!Data.avs.TryGetValue(avID, out av))
            {
                // -1 is the result for an unknown ID.
                return -1;//actorValues can never be -1 otherwise, as they have to be set to an AT LEAST value
            }
            else
            {
                float aV = -1;
                // This is the raw base value. By default no effect of any kind is added.
                aV = baseValues[av.IDnum];

                // With applyHiddenAVs, only effects flagged hideAllEffects are added, without
                // their formula mods, and the result is clamped.
                if (applyHiddenAVs)
                {
                    foreach (ActorValueEffect aVE in activeEffects)
                    {
                        if (aVE.actorValue == avID)
                        {
                            if (aVE.hideAllEffects)
                            {
                                aV += aVE.magnitude;
                            }
                        }
                    }
                    //make sure it's within the minimum and maximum, if they have a maximum and minimum:
                    if (Data.avs.ContainsKey(avID))
                    {
                        aV = Math.Min(aV, av.maximum);
                        aV = Math.Max(aV, av.minimum);
                    }
                }

                return aV;
            }
        }

        /// <summary>
        /// Used if you just want the first active effect of a given AV.
        /// </summary>
        public ActorValueEffect getActiveEffect(string avID, string source = "")
        {
            // Returns the first match in list order. An empty source matches any source, and the
            // result is null if nothing matches.
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (aVE.actorValue == avID)
                {
                    if (source == "" || aVE.sourceAVAffecter == source)
                    {
                        return aVE;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Used if the actuall active effect itself matters to you, not just the numbers
        /// </summary>
        public List<ActorValueEffect> getActiveEffects(string avID, string source = "")
        {
            // The list is new, but it holds the same effect instances as activeEffects.
            List<ActorValueEffect> aVEs = new List<ActorValueEffect>();
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (aVE.actorValue == avID)
                {
                    if (source == "" || aVE.sourceAVAffecter == source)
                    {
                        aVEs.Add(aVE);
                    }
                }
            }
            return aVEs;
        }
        /// <summary>
        /// Is used for curing.
        /// </summary>
        public List<ActorValueEffect> getAllCurableActiveEffects(bool cloneAVEs)
        {
            // Every effect's target is looked up with Data.avs[...], so each one must be a key
            // there. Stats that cannot be removed by general removal are skipped.
            List<ActorValueEffect> effects = new List<ActorValueEffect>();
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (!Data.avs[aVE.actorValue].canBeRemovedByNonspecificAVEffectRemoval)
                {
                    continue;
                }
                // "wet" is never listed as curable while the actor is drowning.
                if (aVE.actorValue == "wet" && getActorValue("drowning") > 0)
                {
                    continue;
                }
                // Only harmful effects qualify, meaning those whose magnitude sign equals the
                // stat's harmfulMagnitude. Of these, only durations of 0 or more, or -3 or less,
                // are kept, so -1 and -2 are left out.
                if (Math.Sign(aVE.magnitude) == Data.avs[aVE.actorValue].harmfulMagnitude)
                {
                    if (aVE.duration >= 0 || aVE.duration <= -3)
                    {
                        // Clones let the caller change or remove the returned effects without
                        // touching this actor's list.
                        if (cloneAVEs) { effects.Add(new ActorValueEffect(aVE)); }
                        else { effects.Add(aVE); }
                        
                    }
                }
            }

            return effects;

        }
        /// <summary>
        /// Finds the duration with the HIGHEST amount, if there are multiple active effects of the same AV
        /// </summary>
        public float getDurationOfActorValueEffect(string avID, string source = "")
        {
            // Returns -999 when no effect matches. Because the highest duration wins, a duration
            // of 3 beats the -1 of a second effect on the same stat.
            float result = -999;
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (aVE.actorValue == avID)
                {
                    if (source == "" || aVE.sourceAVAffecter == source)
                    {
                        if (aVE.duration > result)
                        {
                            result = aVE.duration;
                        }
                    }
                }
            }
            return result;
        }
        public float getDurationOfActorValueEffect(int avIDnum, string source = "")
        {
            // Turns the index into an ID through Data.avs_array.
            return getDurationOfActorValueEffect(Data.avs_array[avIDnum].ID, source);
        }
        /// <summary>
        /// Will check if any AV effects from the source exist at all, returns true if there are any
        /// </summary>
        public bool checkForActorValueEffectsOfSource(string source)
        {
            foreach (ActorValueEffect aVE in activeEffects)
            {
                // Matches when the string equals either the effect's source or its target stat.
                if (aVE.sourceAVAffecter == source)
                {
                    return true;
                }
                if (aVE.actorValue == source)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Will check if any AV effects from the source INCLUDING the AV exist at all, returns true if there are any
        /// </summary>
        public bool checkForActorValueEffectsOfSourceAndAV(string source, string av)
        {
            // Both the source and the target stat must match. refreshAV uses this to avoid adding
            // a granted effect twice.
            foreach (ActorValueEffect aVE in activeEffects)
            {
                if (aVE.sourceAVAffecter == source)
                {
                    if (aVE.actorValue == av)
                    {
                        return true;
                    }
                }


            }

            return false;
        }
        /// <summary>
        /// used to find the value of an actor modifier from a specific source. Unlike getActorValue, doesn't include the AVE sourced from the actor itself.
        /// </summary>
        public float getActorValueFromSource(string avID, string source, bool errorIfNoAV = true)
        {
            // Sums only effect magnitudes, with no base value, formula mods or clamping. An
            // unknown stat gives -1, and a known stat with no match gives 0.
            float result = -1;
            ActorValue av;
            if (!Data.avs.TryGetValue(avID, out av))
            {
                return -1;
            }
            else
            {
                result = 0;
                foreach (ActorValueEffect aVE in activeEffects)
                {
                    if (aVE.actorValue == avID && aVE.sourceAVAffecter == source)
                    {
                        result += aVE.magnitude;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// used to find the value of an actor modifier EXCLUDING a specific source. Last parameter is usually "" (no source).
        /// </summary>
        public float getActorValueExceptFromSource(string avID, string excludeSource, bool errorIfNoAV = true)
        {
            // Adds every matching effect's magnitude, except those from excludeSource, to the raw
            // base, with no formula mods or clamping. For example, base 4 with +2 from "x" and +1
            // from "" gives 6 when "" is excluded.
            float result = -1;
            ActorValue av;
            if (!Data.avs.TryGetValue(avID, out av))
            {
                return -1;
            }
            else
            {
                result = getBaseActorValue(avID, errorIfNoAV);
                foreach (ActorValueEffect aVE in activeEffects)
                {
                    if (aVE.actorValue == avID)
                    {
                        if (aVE.sourceAVAffecter != excludeSource)
                        {
                            result += aVE.magnitude;
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Gets the total number of stars spent: does NOT discriminate between actions and stats though.
        /// </summary>
        public int getTotalStarsSpent()
        {
            // IDs that are actions or missing from Data.avs are skipped. For each remaining stat
            // with n ranks bought, the costs getNextRankXPCost(0) through getNextRankXPCost(n-1)
            // are added. The float total is truncated to int at the end.
            float total = 0;
            foreach (string avID in numRanksBought.Keys)
            {
                if (Data.actions.ContainsKey(avID)) { continue; }
                if (!Data.avs.ContainsKey(avID)) { continue; }
                for (int i = 0; i < numRanksBought[avID]; i++)
                {

                    total += Data.avs[avID].getNextRankXPCost(i);
                }
            }

            return (int)total;
        }

        public float getPowerLevel(bool getBasePower = true)
        {
            // With getBasePower false, the result is the current power: a crewless or
            // incapacitated actor is worth 0, and live HP, MP and weapon power replace the true
            // maximums.
            float totalPowerLevel = 0;
            if (!getBasePower)
            {
                if (getActorValue("crewless") > 0) { return 0; }
                if (incapacitated) { return 0; }
            }
            //stat HPs are 1:5 and contribute heavily.
            if (getBasePower)
            {
                // Every 5 points of HP or MP count as 1 point of power.
                totalPowerLevel += getBaseActorValue("TrueHPMax") / 5;
                totalPowerLevel += getBaseActorValue("TrueMPMax") / 5;
            }
            else
            {
                totalPowerLevel += getBaseActorValue("HP") / 5;
                totalPowerLevel += getBaseActorValue("MP") / 5;
                totalPowerLevel += getWeaponPower(false);
                totalPowerLevel += getWeaponPower(true);

            }
            // Boat actor types get a flat +30.
            if (Data.actorTypes_array[actorTypeIDnum].iAmABoat) { totalPowerLevel += 30; }

            //PhysAtk, PhysDef etc have a base increase equal to the number of points, plus an exponential increase.
            float physAtkLevel = getBaseActorValue("PhysAtk");
            float physDefLevel = getBaseActorValue("PhysDef");
            float magAtkLevel = getBaseActorValue("MagAtk");
            float magDefLevel = getBaseActorValue("MagDef");

            // Each attack and defence stat adds its level plus a quadratic term. For example,
            // PhysAtk 5 gives 5 + 25 * 0.2 = 10, and MagAtk 5 gives 5 + 25 * 0.15 = 8.75.
            totalPowerLevel += physAtkLevel + (physAtkLevel * physAtkLevel * 0.2f);
            totalPowerLevel += physDefLevel + (physDefLevel * physDefLevel * 0.2f);
            totalPowerLevel += magAtkLevel + (magAtkLevel * magAtkLevel * 0.15f);
            totalPowerLevel += magDefLevel + (magDefLevel * magDefLevel * 0.15f);
            totalPowerLevel += getBaseActorValue("PhysEva") / 5;
            totalPowerLevel += getBaseActorValue("MagEva") / 5;
            totalPowerLevel += getBaseActorValue("moveDistance");//it is *5 then divided by 5, so keep value as is
            totalPowerLevel += getBaseActorValue("jumpDistance") / 2;
            //adjust for the fact that the actTime will be lower for faster units, but higher for slower ones.
            totalPowerLevel += 10;//10 for when actTime is 0
            // For example, actTime 30 cancels the +10 exactly, and a smaller actTime adds power.
            totalPowerLevel -= getBaseActorValue("actTime") / 3;
            // Having a primary class adds 5, plus the rank of each class action. Through the
            // string overload of getActorValue, only action IDs that are also in Data.avs add
            // anything; the rest add 0.
            if (actorClass != "")
            {
                totalPowerLevel += 5;
                foreach (string actionID in Data.actorClasses[actorClass].actions)
                {
                    totalPowerLevel += getActorValue(actionID, false);
                }
            }
            // The secondary class adds its action ranks but no flat bonus.
            if (secondaryClass != "")
            {
                foreach (string actionID in Data.actorClasses[secondaryClass].actions)
                {
                    totalPowerLevel += getActorValue(actionID, false);
                }
            }
            foreach (string skillName in supportAbilities)
            {
                // Each non-empty support ability slot adds 2.
                if (skillName != "") { totalPowerLevel += 2; }
            }
            // The actor type's flat modifier is added before its multiplier is applied.
            totalPowerLevel += Data.actorTypes_array[actorTypeIDnum].powerLevelMod;
            totalPowerLevel *= Data.actorTypes_array[actorTypeIDnum].powerLevelMult;
            if (!getBasePower)
            {
                // In current-power mode, a critical actor counts for half.
                if (isCritical()) { totalPowerLevel /= 2; }
            }
            return totalPowerLevel;
        }

        public float getPriorityMult()
        {
            // Adds the priority stat onto the actor's base AI priority multiplier.
            return aiRating_priorityMult + getActorValue(Data.avIndex_priority);
        }

        public void refreshStatModifiers(bool applyDifficultyStats = true, bool alsoRefreshCrew = true)
        {

            
            // These two ifs have no braces, so the crew loop runs only when alsoRefreshCrew is set
            // and crew is not null. Each crew member is refreshed with its own default of also
            // refreshing crew.
            if (alsoRefreshCrew)
            if (crew != null)
            {
                foreach (Actor a in crew)
                {
                    a.refreshStatModifiers(applyDifficultyStats);
                }
            }

            bool ship = Data.actorTypes_array[actorTypeIDnum].iAmABoat;
            // When difficulty mods are not allowed, their effects are removed and any ruin-mode
            // support abilities added earlier are unequipped. This happens even before the game
            // has loaded.
            if (!canApplyDifficultyMods)
            {
                removeAVEffect("difficultyMod");
                if (difficultyModeSupportAbilAdded)
                {
                    if (Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility != "")
                    {
                        unequipSupportAbility(supportAbilities.IndexOf(Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility));
                        difficultyModeSupportAbilAdded = false;
                    }
                    if (Data.actorClasses.ContainsKey(this.actorClass) && Data.actorClasses[actorClass].ruinModeSupportAbility != "")
                    {
                        unequipSupportAbility(supportAbilities.IndexOf(Data.actorClasses[actorClass].ruinModeSupportAbility));
                        difficultyModeSupportAbilAdded = false;
                    }
                }
            }
            // Everything below needs the first game to be loaded.
            if (!Game1.firstGameLoaded) { return; }
            
            // The non-short-circuit & evaluates all three operands. This branch covers
            // uncontrolled actors when difficulty stats apply.
            if (!controllable & applyDifficultyStats & canApplyDifficultyMods)
            {
                //difficulty modifier:

                //backup current HP and MP
                float oldHP = getActorValue(Data.avIndex_HP);
                float oldMP = getActorValue(Data.avIndex_MP);
                // Records whether HP and MP were full before the difficulty effects are removed
                // and rebuilt, so a full actor can be kept full afterwards.
                bool oldHPWasMax = oldHP >= getActorValue(Data.avIndex_HPMax);
                bool oldMPWasMax = oldMP >= getActorValue(Data.avIndex_MPMax);
                //remove current difficulty mods, get full-recovery
                removeAVEffect("difficultyMod");
                //add new difficulty mods

                if (!ship)
                {
                    // A multiplier of exactly 1 adds no stat effects.
                    if (Globals.enemyStatsMultiplier != 1f)//since saving and loading is taken care of now
                    {
                        float totalHPBoost = getBaseActorValue("TrueHPMax") + getActorValue("u_endurance");
                        float totalMPBoost = getBaseActorValue("TrueMPMax") + getActorValue("u_focus");


                        //id, avid, magnitude, duration, isPerm
                        float resultHPBoost = (float)Math.Round(totalHPBoost * ((Globals.enemyStatsMultiplier - 1.0f) / 2));
                        float resultMPBoost = (float)Math.Round(totalMPBoost * ((Globals.enemyStatsMultiplier - 1.0f) / 2));
                        ActorValueEffect HPBoost = new ActorValueEffect("difficultyMod", "TrueHPMax", resultHPBoost, -1, false, false, "");
                        ActorValueEffect MPBoost = new ActorValueEffect("difficultyMod", "TrueMPMax", resultMPBoost, -1, false, false, "");
                        HPBoost.hideAllEffects = true;
                        MPBoost.hideAllEffects = true;
                        applyAVEffect(HPBoost);
                        applyAVEffect(MPBoost);

                        // Attack gets the full excess multiplier, so PhysAtk 6 at 1.5 gains 3.
                        // Only PhysAtk and MagAtk get effects here. Using the raw base keeps
                        // earlier difficulty effects from compounding.
                        ActorValueEffect NewAtkAndDef = new ActorValueEffect("difficultyMod", "PhysAtk",
                            (float)Math.Round((getBaseActorValue("PhysAtk") * ((Globals.enemyStatsMultiplier - 1.0f)))), -1, false, false, "");
                        ActorValueEffect NewMagAtkAndDef = new ActorValueEffect("difficultyMod", "MagAtk",
                            (float)Math.Round((getBaseActorValue("MagAtk") * ((Globals.enemyStatsMultiplier - 1.0f)))), -1, false, false, "");
                        NewAtkAndDef.hideAllEffects = true;
                        NewMagAtkAndDef.hideAllEffects = true;
                        applyAVEffect(NewAtkAndDef);
                        applyAVEffect(NewMagAtkAndDef);

                        // If HP was full, a large HP effect with duration -2 is added so the
                        // raised pool reads as full again.
                        if (oldHPWasMax)
                        {
                            ActorValueEffect HPBoost2 = new ActorValueEffect("difficultyMod", "HP", 999, -2, false, false, "");
                            applyAVEffect(HPBoost2);
                        }
                        if (oldMPWasMax)
                        {
                            ActorValueEffect MPBoost2 = new ActorValueEffect("difficultyMod", "MP", 999, -2, false, false, "");
                            applyAVEffect(MPBoost2);
                        }
                    }
                }
                //do the ruinMode changes
                if (Globals.ruinModeOn)
                {
                    if (Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility != "")
                    {
                        if (!supportAbilities.Contains(Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility))
                        {
                            if (equipSupportAbility(Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility)) { }
                            difficultyModeSupportAbilAdded = true;
                        }
                    }
                    if (Data.actorClasses.ContainsKey(actorClass) && Data.actorClasses[actorClass].ruinModeSupportAbility != "")
                    {
                        if (!supportAbilities.Contains(Data.actorClasses[actorClass].ruinModeSupportAbility))
                        {
                            if (equipSupportAbility(Data.actorClasses[actorClass].ruinModeSupportAbility)) { }
                            difficultyModeSupportAbilAdded = true;
                        }
                    }
                    if (Data.actorClasses.ContainsKey(this.actorClass))
                    {
                        foreach (string action in Data.actorClasses[this.actorClass].actions)
                        {
                            // Each class action with a rank of at least 1 and below its maximum
                            // gains one hidden rank. For example, with maxRank 3, rank 2 becomes
                            // 3, while ranks 0 and 3 get nothing.
                            if (getActorValue(action) > 0 && getActorValue(action) < Data.actions[action].maxRank)
                            {
                                ActorValueEffect AVE = new ActorValueEffect("difficultyMod", action, 1, -1, false, false, "");
                                AVE.hideAllEffects = true;
                                
                                applyAVEffect(AVE);
                            }
                        }
                    }

                    foreach (string AVEID in Data.actorTypes_array[actorTypeIDnum].ruinAvEffects)
                    {
                        // Source and display flags are set on the Data.avEffects entry itself
                        // before it is applied.
                        ActorValueEffect AVE = Data.avEffects[AVEID];
                        AVE.sourceAVAffecter = "difficultyMod";
                        AVE.hideAllEffects = true;
                        AVE.showNoDescription = true;
                        applyAVEffect(AVE);
                        if (oldHPWasMax)
                        {
                            // If the actor was full, raising TrueHPMax or TrueMPMax also raises
                            // current HP or MP by the same magnitude.
                            if (AVE.actorValue == "TrueHPMax") { modifyAV("HP", AVE.magnitude); }
                        }
                        if (oldMPWasMax)
                        {
                            if (AVE.actorValue == "TrueMPMax") { modifyAV("MP", AVE.magnitude); }
                        }
                    }
                }
                else if (difficultyModeSupportAbilAdded)
                {
                    // With ruin mode off, the support abilities it added are unequipped and the
                    // flag is cleared.
                    if (Data.actorTypes_array[actorTypeIDnum].ruinModeSupportAbility != "")
                    {
                        unequipSupportAbility(supportAbilities.IndexOf(Data.actorTypes[this.actorTypeID].ruinModeSupportAbility));
                        difficultyModeSupportAbilAdded = false;
                    }
                    if (Data.actorClasses.ContainsKey(actorClass) && Data.actorClasses[actorClass].ruinModeSupportAbility != "")
                    {
                        unequipSupportAbility(supportAbilities.IndexOf(Data.actorClasses[actorClass].ruinModeSupportAbility));
                        difficultyModeSupportAbilAdded = false;
                    }
                }

            }
            //if this actor is a player controlled one
            else if (controllable)
            {
                //--shouldn't receive enemy stat buffs

                removeAVEffect("difficultyMod");
                //add a movement boost based on the bonus moves set in the menu
                ActorValueEffect playerBonusMove = new ActorValueEffect("difficultyMod", "moveDistance", Globals.playerBonusMove, -1, false, false, "");
                // Controllable actors get no difficulty scaling. Instead, their "difficultyMod"
                // source carries a hidden moveDistance bonus equal to Globals.playerBonusMove.
                playerBonusMove.hideAllEffects = true;
              
                applyAVEffect(playerBonusMove);

                applyAVEffect("invincible", -99, -2);
                removeAVEffect("peaceful");
                removeAVEffect("statMod");
                if (Game1.firstGameLoaded)
                {
                    if (!ship)
                    {
                        foreach (ActorValue av in Data.avs.Values)
                        {

                            // Non-ship player actors get a hidden "statMod" effect for each
                            // recorded stat with harmfulMagnitude -1 whose global var "<ID>_bonus"
                            // is nonzero. For example, PhysAtk_bonus = 2 gives +2 PhysAtk.
                            if (av.recordInActorData)//don't store some which aren't relevant to player data
                            {
                                if (av.harmfulMagnitude == -1)//don't increase harm
                                {
                                    if (Game1.currentGameState.getGlobalVar(av.ID + "_bonus") != 0)
                                    {

                                        applyGVarStatMod("statMod", av.ID, av.ID + "_bonus");
                                    }
                                }
                            }
                        }
                    }
                }
                // The timed-hits effect is removed first, then added back only while
                // Globals.timedHitsMode is on.
                removeAVEffect("timedHitsMode");
                if (Globals.timedHitsMode)
                {
                    applyAVEffect("timedHitsMode", "timedHitPowerMult", 25, -1, true);
                }
            }
            if (ship)
            {

                // Ships rebuild their crew and cargo effects from scratch on every call.
                removeAVEffect("crewMod");
                //moveDistance is crucial; this needs to apply
                removeAVEffect("cargoMod");
                float currentCrew = getHowManyCrew(true, true);
                float unmodifiedMaxMove = getBaseActorValue("moveDistance");
                // Crew rules apply only to types with a minimum crew or that die when crewless,
                // and only if the dialog node is not "boat_unmoor" or the zone is a boat zone.
                if ((Data.actorTypes_array[actorTypeIDnum].minimumCrew > 0 || Data.actorTypes_array[actorTypeIDnum].dieWhenCrewless) && (dialogNodeID != "boat_unmoor" || ZoneManager.I.z.boatZone))
                {
                    if (currentCrew == 0)
                    {
                        applyAVEffect("crewMod", "crewless", 1, -1, false);
                    }
                    else if (currentCrew < Data.actorTypes_array[actorTypeIDnum].minimumCrew)
                    {
                        // In this branch the crew is below the minimum, so the move penalty is
                        // ceil(base move * (1 - crew / minimum)), clamped to between 1 and base
                        // move minus 1. For example, base 6 with crew 2 of 4 loses 3. Crew 1 of 4
                        // works out to 5, which the clamp also leaves at 5, so 1 move remains.
                        float proportion = currentCrew / Data.actorTypes_array[actorTypeIDnum].minimumCrew;
                        float toSubtract = 0;
                        if (proportion < 1)
                        {
                            toSubtract = (float)Math.Ceiling(unmodifiedMaxMove * (1f - proportion));

                        }
                        if (toSubtract > 0)
                        {
                            toSubtract = Math.Min(unmodifiedMaxMove - 1, Math.Max(1, toSubtract));
                            applyAVEffect("crewMod", "moveDistance", -toSubtract, -1, true);
                        }
                    }

                }
                if (this.controllable)
                {
                    // A controlled ship carrying more than its cargo maximum gets -1 to both
                    // upwind and downwind.
                    if (Game1.currentGameState.getCargoCurrent() > Game1.currentGameState.getCargoMax())
                    {
                        applyAVEffect("cargoMod", "upwind", -1, -1, true);
                        applyAVEffect("cargoMod", "downwind", -1, -1, true);
                    }
                }
                // Refreshing "crewless" adds or drops the effects it grants to match the crew
                // check above.
                refreshAV("crewless");
            }
        }

        private void applyGVarStatMod(string source, string av, string globalVar)
        {
            // Applies the global var's current value as a hidden, duration -1 effect on the given
            // stat under the given source.
            ActorValueEffect a = new ActorValueEffect(source, av, Game1.currentGameState.getGlobalVar(globalVar), -1, false, false, "");
            a.hideAllEffects = true;
            applyAVEffect(a);
        }
        public bool isCritical()
        {
            // HP of 0 or below, or being incapacitated, is never critical. Otherwise HP below 2 is
            // critical, but only when HPMax is above 1. For example, HP 1 with HPMax 20 is
            // critical, while HP 1 with HPMax 1 is not.
            if (getActorValue(Data.avIndex_HP) <= 0 || incapacitated) { return false; }
            else
            {
                if (getActorValue(Data.avIndex_HP) < 2 && getActorValue(Data.avIndex_HPMax) > 1)
                { return true; }
                else
                { return false; }
              
            }
        }
        public bool isAbleToAct()
        {
            // Disable, stun, sleep, drowning or crewless blocks acting. So does riding a mount
            // when the actor type cannot act while riding, and so does any positive value among
            // the turn-skipping stats.
            if (incapacitated
                || getActorValue("disable") > 0
                || getActorValue("stun") > 0
                || getActorValue(Data.avIndex_sleep) > 0
                || getActorValue(Data.avIndex_drowning) > 0
                || getActorValue(Data.avIndex_crewless) > 0)
            {
                return false;
            }
            if (mountedOn != "")
            {
                if (!Data.actorTypes_array[actorTypeIDnum].canActWhileRiding)
                {
                    return false;
                }
            }
            foreach (int avIndex in Data.avsThatSkipTurns)
            {
                if (getActorValue(avIndex) > 0)
                {
                    return false;
                }
            }
            return true;
        }
        public bool isAbleToMove()
        {
            // Same as isAbleToAct, except that immob replaces disable and riding is not checked.
            if (incapacitated
              || getActorValue("immob") > 0
              || getActorValue("stun") > 0
              || getActorValue(Data.avIndex_sleep) > 0
              || getActorValue(Data.avIndex_drowning) > 0
                || getActorValue(Data.avIndex_crewless) > 0)
            {
                return false;
            }
            foreach (int avIndex in Data.avsThatSkipTurns)
            {
                if (getActorValue(avIndex) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool isAbleToMoveBy(float duration)
        {
            // Immob, stun and sleep block only if their longest duration is greater than the given
            // duration. For example, stun lasting 2 does not block a request for 3. Crewless and
            // drowning always block.
            if (incapacitated
              || (getActorValue("immob") > 0 && getDurationOfActorValueEffect("immob") > duration)
              || (getActorValue("stun") > 0 && getDurationOfActorValueEffect("stun") > duration)
              || (getActorValue(Data.avIndex_sleep) > 0 && getDurationOfActorValueEffect("sleep") > duration)
                || getActorValue(Data.avIndex_crewless) > 0
                || getActorValue(Data.avIndex_drowning) > 0)
            {
                return false;
            }
            foreach (int avIndex in Data.avsThatSkipTurns)
            {
                // Turn-skipping stats are judged by duration here. A missing effect (-999) or one
                // with a negative duration does not block.
                if (getDurationOfActorValueEffect(Data.avs_array[avIndex].ID) > 0)
                {
                    return false;
                }
            }
            return true;
        }
        public bool isAbleToTakeTurn()
        {
            // An incapacitated actor can still take its turn while "preserve" is positive.
            // Turn-skipping stats block regardless.
            if (incapacitated && getActorValue("preserve") <= 0) { return false; }
            foreach (int avIndex in Data.avsThatSkipTurns)
            {
                if (getActorValue(avIndex) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool isUnkillable()
        {
            // True if the unkillable field is set or the undying stat is positive.
            if (unkillable) { return true; }
            if (getActorValue(Data.avIndex_undying) > 0) { return true; }
            return false;
        }

        public bool isInvincible()
        {
            // An actor riding a mount is always invincible. In travel mode, a controllable actor
            // that is not visible and not riding is also invincible while the player rides or is
            // ridden.
            if (getActorValue(Data.avIndex_invincible) > 0) { return true; }
            if (mountedOn != "")
            { return true; }
            if (InputManager.I.currentMode == InputManager.gameMode.travel)
            {
                if (controllable)
                {
                    if (!visible)
                    {
                        if (mountedOn == "")
                        {
                            Actor p = ZoneManager.I.getPlayer(false);
                            if(p != null)
                            {
                                if (p.mountedOn != "" || p.mountedBy != "")
                                { return true; }
                            }
                        }
                    }
                }
            }
            //this will make any enemies that mount you not attack you, so that they don't bother sieging your boat. Any followers that are not riding you, but go onto battlemode with you, will attack you (this is not a problem though, they just target the boat)
            return false;
        }

        public bool isInvisible()
        {
            if (getActorValue(Data.avIndex_invisible) > 0) { return true; }
            return false;
        }
        public bool isControllable()
        {
            // A possessed actor, meaning one that is mounted by someone with possess of at least
            // 1, takes its rider's answer, checked through the same method on the rider. If the
            // rider cannot be found, its own field decides.
            if (mountedBy != "")
            {
                if (getActorValue(Data.avIndex_possess) >= 1)
                {
                    Actor a = ZoneManager.I.getActor(mountedBy, false);
                    if(a != null)
                    { return a.isControllable(); }
                    
                }
            }
            return controllable;
        }
        public bool isHostile()
        {
            // Works like isControllable, but for hostility.
            if (mountedBy != "")
            {
                if (getActorValue(Data.avIndex_possess) >= 1)
                {
                    Actor a = ZoneManager.I.getActor(mountedBy, false);
                    if(a != null)
                    { return a.isHostile(); }
                   
                }
            }
            return hostile;
        }
        public bool isClimbing()
        {
            // Always false in combat. Outside combat, the actor is climbing if the tile at its
            // position holds an item with the climbAnim property.
            if (!ZoneManager.I.combatMode)
                return ZoneManager.I.z.getTileAt(positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.climbAnim);

            return false;
        }
        public bool isJumping()
        {
            // In action mode, any movement counts as jumping. So does playing the jump animation,
            // or riding a mount that is jumping, which is checked down the whole chain of mounts.
            if (InputManager.I.currentMode == InputManager.gameMode.action)
            {
                if (movement != Vector2.Zero) { return true; }
            }
            if (animator.animationName == getAnim("jump"))
            {
                return true;
            }
            if(mountedOn != "")
            {
                Actor a = ZoneManager.I.getActor(mountedOn, false);
                if(a != null)
                {
                    if (a.isJumping()) { return true; }
                }
            }
            return false;
        }
        /// <summary>
        /// Only for things that aren't the player
        /// </summary>
        public bool canCausePressureReactions()
        {
            // Intangible actors never cause pressure reactions, and others do not while jumping.
            if (intangible) { return false; }
            return !isJumping();
        }
        public bool isBeingPushed()
        {
            // During this actor's own combat turn the result is always false. At other times, the
            // actor counts as pushed if it is moving while playing its pain animation.
            bool executeEvenIfInBattleMode = ZoneManager.I.combatMode && ZoneManager.I.currentTurn == ID;
            if (!executeEvenIfInBattleMode)
            {
                if (movement != Vector2.Zero)
                {
                    if (animator.animationName == getAnim("pain"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
