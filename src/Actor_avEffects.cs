/*
 * Manages the timed and permanent modifiers that change an actor's values, and the value names
 * that trigger immediate game actions instead. Incoming effects go through applyAVEffect, which
 * copies the effect and first offers it to handleSpecialAVs; if that does not consume it, the
 * effect either changes baseValues directly (duration -2) or joins activeEffects under replacement
 * rules for single-valued and non-stacking effects. updateActiveEffects_realtime and
 * updateActiveEffects count durations down, the latter also retiring effects tied to turn events
 * through negative duration codes. On expiry an actor value can cast or execute a configured
 * action. Every add, removal or base change is followed by refreshAV so derived values stay
 * current.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Tactics.UI;

namespace Tactics
{
    public partial class Actor
	{
		/// <summary>
		/// Counts down only effects flagged as realtime and not measured in world days; the turn
		/// and tick based ones are left to updateActiveEffects.
		/// </summary>
		public void updateActiveEffects_realtime(float elapsedTime)
		{
			for (int i = 0; i < activeEffects.Count; i++)
			{
				string key = activeEffects[i].actorValue;
				if (!activeEffects[i].durationIsInRealtime)
					continue;
				bool durationIsDays = activeEffects[i].durationIsWorldtimeDays;
				if (durationIsDays)
					continue;
				// Duration is reduced by elapsedTime times 1000, so a 0.016 step takes 16 off the
				// remaining duration.
				activeEffects[i].duration -= elapsedTime * 1000f;

				// end of duration?
				if (activeEffects[i].duration <= 0f)
				{
					ActorValueEffect effect = activeEffects[i];
					// An empty string means the actor value has no action on expiry. The effect is
					// copied to a local first because the cast below may change activeEffects.
					if (Data.avs[activeEffects[i].actorValue].castActionOnDurationEnd != "")
					{
						string a = Data.avs[activeEffects[i].actorValue].castActionOnDurationEnd;
						// Marks the actor as reacting before the expiry action runs. The weapon is
						// passed only when the action needs a weapon affecter.
						reacting = true;

						if (Data.actions[a].checkForWeaponAvAffecter(true, false))
							ZoneManager.I.castAction(this, a, positionTC, true, true,"", getWeapon(Data.actions[a].requiredWeaponElement, false));
						else
							ZoneManager.I.castAction(this, a, positionTC, true, true,"", (Item)null);
					}
					if (Data.avs[effect.actorValue].executeActionOnDurationEnd != "")
					{
						string a = Data.avs[effect.actorValue].executeActionOnDurationEnd;
						reacting = true;
						if (Data.actions[a].checkForWeaponAvAffecter(true, false))
							ZoneManager.I.executeAction(this, a, positionTC, true, getWeapon(Data.actions[a].requiredWeaponElement, false), false, 0f);
						else
							ZoneManager.I.executeAction(this, a, positionTC, true, (Item)null,true,0f);
					}
					// The effect is removed by reference, not at index i, since the expiry actions
					// may already have removed or shifted it.
					if (activeEffects.Contains(effect))
						activeEffects.Remove(effect);

					// Stepping i back revisits the slot that the next effect now occupies.
					i--;
					refreshAV(key);
				}
			}
		}
		/// <summary>
		/// Advances tick-based durations and retires effects tied to turn events. Positive
		/// durations count down. The codes -3, -4 and below -4 stand for turn-bound lifetimes.
		/// Other negative values, such as -1, are never touched here.
		/// </summary>
		public void updateActiveEffects(float ticks, bool endTurn = false)
		{
			for (int i = 0; i < activeEffects.Count; i++)
			{
				string key = activeEffects[i].actorValue;
				// An effect with zero magnitude and no formula does nothing, so it is dropped on
				// sight.
				if (activeEffects[i].magnitude == 0 && activeEffects[i].formulaMod == null)
				{
					activeEffects.RemoveAt(i);
					i--;
					refreshAV(key);
				}
				else if (activeEffects[i].duration >= 0)
				{
					bool durationIsDays = activeEffects[i].durationIsWorldtimeDays;
					if (durationIsDays)
						continue;
					if (activeEffects[i].durationIsInRealtime)
						continue;
					activeEffects[i].duration -= ticks;

					//ran outta ticks?
					if (activeEffects[i].duration <= 0)
					{
						ActorValueEffect effect = activeEffects[i];
						// The value is read while the expiring effect still applies. That
						// pre-expiry amount is what the executed action receives.
						float amount = getActorValue(activeEffects[i].actorValue);
						if (Data.avs[activeEffects[i].actorValue].castActionOnDurationEnd != "")
						{
							string a = Data.avs[activeEffects[i].actorValue].castActionOnDurationEnd;
							reacting = true;
							if (Data.actions[a].checkForWeaponAvAffecter(true, false))
								ZoneManager.I.castAction(this, a, positionTC, true, true, "", getWeapon(Data.actions[a].requiredWeaponElement, false));
							else
								ZoneManager.I.castAction(this, a, positionTC, true, true, "", (Item)null);
						}
						if (Data.avs[effect.actorValue].executeActionOnDurationEnd != "")
						{
							string a = Data.avs[effect.actorValue].executeActionOnDurationEnd;
							reacting = true;
							if (Data.actions[a].checkForWeaponAvAffecter(true, false))
								ZoneManager.I.executeAction(this, a, positionTC, true, getWeapon(Data.actions[a].requiredWeaponElement, false),false,amount);
							else
								ZoneManager.I.executeAction(this, a, positionTC, true, (Item)null, true, amount);
						}
						if (activeEffects.Contains(effect))
							activeEffects.Remove(effect);

						i--;
						refreshAV(key);
					}
				}
				else if (activeEffects[i].duration == -3 && (((ZoneManager.I.currentTurn == ID && !ZoneManager.I.currentTurnActed) || !ZoneManager.I.combatMode) || incapacitated))
				{
					activeEffects.RemoveAt(i);
					i--;
					refreshAV(key);
				}
				else if (activeEffects[i].duration == -4 && (endTurn || incapacitated || !ZoneManager.I.combatMode))
				{
					activeEffects.RemoveAt(i);
					i--;
					refreshAV(key);
				}
				else if (activeEffects[i].duration < -4 && (endTurn || !ZoneManager.I.combatMode))
                {
                    activeEffects[i].duration++;
                }
			}
		}
		/// <summary>
		/// Adds one effect to this actor. The work is done on a new ActorValueEffect built from the
		/// argument, so the adjustments handleSpecialAVs makes to magnitude or duration land on
		/// that object. Zero duration, an inert magnitude, an empty name or an unknown actor value
		/// make the call do nothing.
		/// </summary>
		public void applyAVEffect(ActorValueEffect AVEffect1, TileCoord AVEffectOrigin=null, float originRot = -360f)
        {
            #region Null checks
            if (AVEffect1.duration == 0
             || (AVEffect1.magnitude == 0 && AVEffect1.formulaMod == null)
             || AVEffect1.actorValue == "")
                return;

			if (!Data.avs.TryGetValue(AVEffect1.actorValue, out ActorValue actorValue))
				return;
			#endregion

			ActorValueEffect AVObject = new ActorValueEffect(AVEffect1);

			// A true result means the special handler fully dealt with the effect. It is then
			// neither stored nor added to base values, and only a refresh follows.
			if (handleSpecialAVs(AVObject, AVEffectOrigin, originRot))
            {
                refreshAV(actorValue);
                return;
            }
			// For values flagged this way, a negative magnitude works as a cleanse. Every effect
			// on that value is removed, and removeAVEffect does the refreshing.
			if (actorValue.removedByNegativeMagnitude && AVObject.magnitude < 0)
            {
                removeAVEffect("", false, AVObject.actorValue);
                return;
            }

			// An incapacitated actor ignores the effect unless the value allows it, but the
			// refresh at the end still runs.
			if (!incapacitated || actorValue.canAffectIncapped)
			{
				#region Check for permanent
				// Duration -2 is permanent. It changes the base value, clamped to the definition's
				// range. For example, base 5 plus 10 with a maximum of 12 ends at 12.
				if (AVObject.duration == -2)
				{
					baseValues[actorValue.IDnum] += AVObject.magnitude;
                    baseValues[actorValue.IDnum] = Math.Min(baseValues[actorValue.IDnum], actorValue.maximum);
                    baseValues[actorValue.IDnum] = Math.Max(baseValues[actorValue.IDnum], actorValue.minimum);
				}
				else if (AVObject.duration != 0)
				{
					if (AVObject.actorValue != "cooldown")
					{
						// Values with a maximum of 1 behave as on/off flags. An existing
						// positive-duration effect with the same timing kind is replaced only if
						// the new one lasts longer; otherwise the new one is discarded.
						if (actorValue.maximum == 1)
						for (int i = 0; i < activeEffects.Count; i++)
						{
							if (activeEffects[i].actorValue == AVObject.actorValue
                             && activeEffects[i].durationIsInRealtime == AVObject.durationIsInRealtime)
								if (activeEffects[i].duration > 0)
								{
									if (activeEffects[i].duration < AVObject.duration)
									{
										activeEffects.RemoveAt(i);
										i--;
									}
									else
										return;
								}
						}
					}
					// A non-stacking effect from the same source on the same value keeps whichever
					// lasts longer. For positive durations that is the larger number. For turn
					// codes below -2 it is the more negative one, so an existing -5 gives way to a
					// new -6.
					if (!AVObject.stacksWithSelf)
					{
						for (int i = 0; i < activeEffects.Count; i++)
						{
							if (activeEffects[i].sourceAVAffecter == AVObject.sourceAVAffecter)
                            {
								if (activeEffects[i].actorValue == AVObject.actorValue)
								{
									if (activeEffects[i].duration > 0)
									{
										if (activeEffects[i].duration < AVObject.duration)
										{
											activeEffects.RemoveAt(i);
											i--;
										}
										else
											return;
									}
									else if (activeEffects[i].duration < -2)
									{
										if (activeEffects[i].duration > AVObject.duration)
										{
											activeEffects.RemoveAt(i);
											i--;
										}
										else
											return;
									}
                                }
							}
						}
					}
					activeEffects.Add(AVObject); // Add the effect to the activeEffects list.
				}
				#endregion
			}

			// Runs after every path that reaches the end, including ignored incapacitated cases
			// and permanent changes.
			refreshAV(actorValue, true, true);
		}
		/// <summary>
		/// Builds an effect from raw numbers. With bypassReactions false, it goes through an
		/// ActorValueAffecter so calculateActorValueEffect shapes the result. In that case the
		/// affecter is marked harmful when the magnitude's sign equals the value's
		/// harmfulMagnitude.
		/// </summary>
		public void applyAVEffect(string sourceName,string actorValue, float magnitude, float duration = -1, bool bypassReactions = true)
		{
			if (bypassReactions)
			{
				ActorValueEffect AVEffect1 = new ActorValueEffect(
					sourceName, actorValue, magnitude, duration);

				applyAVEffect(AVEffect1);
			}
			else
			{
				ActorValueAffecter aa = new ActorValueAffecter(actorValue, magnitude+"", duration + "", "100", Element.none);
                float f = 0f;
				aa.ID = sourceName;
                aa.harmful = Data.avs[actorValue].harmfulMagnitude == Math.Sign(magnitude);
                applyAVEffect(aa.calculateActorValueEffect(null,this,0,ref f));
			}
		}
		/// <summary>
		/// Unlike the overload above, which defaults to -1, this one defaults to duration -2, a
		/// permanent base-value change.
		/// </summary>
		public void applyAVEffect(string actorValue, float magnitude, float duration = -2)
		{
			applyAVEffect("",actorValue, magnitude, duration);
		}
        /// <summary>
        /// Removes matching effects. An empty sourceName or actorValue matches anything. When both
        /// are empty the removal is nonspecific: it skips cooldowns, values or effects that forbid
        /// nonspecific removal, and any effect with a negative duration.
        /// </summary>
        public void removeAVEffect(string sourceName, bool removeOnlyOne = false, string actorValue = "", bool harmfulOnly = false, bool harmlessOnly = false, string excludeAV="")
		{
			for (int i = 0; i < activeEffects.Count; i++)
			{
				if (actorValue == "" && activeEffects[i].actorValue == "cooldown")
					continue;
				if (actorValue == "" && sourceName == ""
				 && Data.avs.ContainsKey(activeEffects[i].actorValue) && !Data.avs[activeEffects[i].actorValue].canBeRemovedByNonspecificAVEffectRemoval)
					continue;
				if (actorValue == "" && sourceName == "" && !activeEffects[i].canBeRemovedByNonspecificAVEffectRemoval)
					continue;
				if (sourceName ==  "" || activeEffects[i].sourceAVAffecter ==  sourceName)
					if (actorValue ==  "" || activeEffects[i].actorValue ==  actorValue)
					{
						string effect = activeEffects[i].actorValue;

						if (effect == excludeAV)
							continue;

						if (actorValue == "" && sourceName == ""
						 && activeEffects[i].duration < 0)
							continue;

						// harmfulOnly keeps to effects whose magnitude sign equals the value's
						// harmfulMagnitude; harmlessOnly keeps to the rest.
						if (harmfulOnly && Math.Sign(activeEffects[i].magnitude) != Data.avs[effect].harmfulMagnitude)
							continue;

						if (harmlessOnly && Math.Sign(activeEffects[i].magnitude) == Data.avs[effect].harmfulMagnitude)
							continue;

						activeEffects.Remove(activeEffects[i]);

						refreshAV(effect);

						// With removeOnlyOne, the method returns after the first removal and the
						// HP/MP/move/act-time refresh at the end is skipped.
						if (removeOnlyOne)
							return;
						i--;
					}
			}
			refreshHPMPMoveActTimeAVs();
		}
		/// <summary>
		/// Changes the base value directly, clamped to the value's minimum and maximum. No effect
		/// entry is created, and unknown names are ignored.
		/// </summary>
		public void modifyAV(string actorValue, float amount)
		{
			if (!Data.avs.TryGetValue(actorValue, out ActorValue actorValueObj))
				return;

			baseValues[actorValueObj.IDnum] += amount;
			baseValues[actorValueObj.IDnum] = Math.Min(baseValues[actorValueObj.IDnum], actorValueObj.maximum);
			baseValues[actorValueObj.IDnum] = Math.Max(baseValues[actorValueObj.IDnum], actorValueObj.minimum);
			// A shield skill change also recalculates the shield bonus, called here with a zero
			// argument.
			if (actorValue == "skill_Shield")
				checkShieldBonus(0);
			refreshAV(actorValue);
			
		}
		/// <summary>
		/// Applies side effects for value names that mean actions or need custom rules. It returns
		/// true when the effect has been consumed and applyAVEffect must not store it. On a break
		/// or an exception it returns false, and normal application continues with a possibly
		/// modified AVEffect.
		/// </summary>
		bool handleSpecialAVs(ActorValueEffect AVEffect, TileCoord AVEffectOrigin, float originRot = -360)
        {
            if (AVEffect == null || AVEffect.actorValue == null)
                return false;

            try
            {
                switch (AVEffect.actorValue)
                {
                    case "HP":
                        // Records the HP before this change and the damage as a positive number. A
                        // magnitude of -7 gives 7. While the HP display timer runs, repeated hits
                        // add into the timer total.
                        HPBeforeLastHPDamageTaken = getActorValue(Data.avIndex_HP);
                        lastHPDamageTaken = -AVEffect.magnitude;
                        if (Game1.currentGameState != null)
                            lastHPDamageTaken_actTimerNumber = (int)Game1.currentGameState.getGlobalVar("actTimerNumber");
                        if (showHPTimer > 0)
                            lastHPDamageTaken_timer += lastHPDamageTaken;
                        else
                            lastHPDamageTaken_timer = lastHPDamageTaken;
                        if (AVEffect.magnitude < 0)
                        {
                            damageTaken += lastHPDamageTaken;
							LuaManager.I.sendSignal_toOneActor(this, "damaged");
							// "critical" is signalled when the hit leaves HP below 2 on an actor
							// whose max HP exceeds 1. For example, HP 5 and magnitude -4 leaves 1.
							if (getActorValue(Data.avIndex_HP) + AVEffect.magnitude < 2f
							 && getActorValue(Data.avIndex_HPMax) > 1f)
								LuaManager.I.sendSignal_toOneActor(this, "critical");


							showHPTimer = setHPTimerTo;
                        }
                        break;
                    case "HPMax":
                        if (AVEffect.magnitude < 0)
                        {
                            // A max-HP loss is cut back so HPMax stays at least half of TrueHPMax.
                            // With TrueHPMax 40, HPMax 30 and magnitude -15, maxDiff is -10, so
                            // the magnitude becomes -10 and HPMax ends at 20.
                            float maxDiff = 0.5f * getActorValue(Data.avIndex_TrueHPMax) - getActorValue(Data.avIndex_HPMax);
                            if (maxDiff > AVEffect.magnitude)
                                AVEffect.magnitude = maxDiff;
                        }
                        break;
					case "TrueHPMax":
                        break;
					case "superpush":
					case "push_safe":
                    case "push":
					case "push_rot":
						{
							TileCoord direction = AVEffect.getPushDirection(AVEffectOrigin, positionTC, originRot);
							// superpush deals critical damage, and push_safe does not damage
							// tiles. Motion is halted, but ongoing movement is kept while a push
							// is already running. In combat the path and destination are also
							// cleared.
							bool criticalDamage = AVEffect.actorValue == "superpush";
							bool damageTiles = AVEffect.actorValue != "push_safe";

							movementInputs = Vector2.Zero;
							if (!isBeingPushed())
								movement = Vector2.Zero;
							if (ZoneManager.I.combatMode)
							{
								destination = -Vector2.One;
								state.path.Clear();
							}
							ZoneManager.I.pushActor(this, direction * (int)AVEffect.magnitude,
								criticalDamage, true, damageTiles, damageTiles, true);
						}
						return true;
					case "pushAt":
						{
							// Without an origin the push cannot be aimed. Returning false lets the
							// effect be stored as an ordinary one.
							if (AVEffectOrigin == null)
								return false;
							TileCoord direction = ZoneManager.getDirectionToTC(AVEffectOrigin, positionTC,true);
							movementInputs = Vector2.Zero;
							movement = Vector2.Zero;
							if (ZoneManager.I.combatMode)
							{
								destination = -Vector2.One;
								state.path.Clear();
							}
							ZoneManager.I.pushActor(this, direction * (int)AVEffect.magnitude,
								false, true, true, true, true);
						}
						return true;
					case "pull":
					case "superpull":
						{
							if (AVEffectOrigin == null)
								return false;

							// Pull points from the actor toward the origin. Its length is capped
							// at the distance to the origin, so a magnitude of 5 with an origin 3
							// tiles away moves 3.
							TileCoord direction = ZoneManager.getDirectionToTC(positionTC, AVEffectOrigin,true, originRot);
							bool criticalDamage = AVEffect.actorValue == "superpull";

							movementInputs = Vector2.Zero;
							movement = Vector2.Zero;
							if (ZoneManager.I.combatMode)
							{
								destination = -Vector2.One;
								state.path.Clear();
							}
							ZoneManager.I.pushActor(this, direction
								* (int)Math.Min(AVEffectOrigin.distance(positionTC), (int)AVEffect.magnitude),
							 	criticalDamage, true, false, true, true);
						}
						return true;
					case "moveX":
						movement += new Vector2(AVEffect.magnitude, 0);
						break;
					case "moveY":
						movement += new Vector2(0, AVEffect.magnitude);
						break;
					case "walkForward":
						walkNow(getFacingDirection_Vector2(0, 1), AVEffect.magnitude);
						break;
					case "walkBackward":
						// Schedules a "facingRot" timer carrying the current facing. Its delay is
						// the walk distance divided by the move speed on this tile, plus 0.6, and
						// it is set before the actor turns to walk backward.
						UIManager.I.timer(AVEffect.magnitude / getCurrentMoveSpeed(ZoneManager.I.getTile(positionTC).getMoveCost(movementAoE)) + 0.6f,"facingRot",ID, -1f, ID, facingRot);
                        walkNow(getFacingDirection_Vector2(180, 1), AVEffect.magnitude);
						break;
					case "relocate":
						// If relocation fails, it is tried once more after turning 90 degrees, and
						// the facing is then restored.
						if (!ZoneManager.I.forceRelocateActor(this))
						{
							facingRot += 90;
							ZoneManager.I.forceRelocateActor(this);
							facingRot -= 90;
						}
						return true;
					case "reposition":
						// Searches squares of growing radius from 1 up to magnitude minus 1 and
						// moves to the first free tile other than the current one. A magnitude of
						// 3 checks radii 1 and 2.
						for (int i = 1; i < AVEffect.magnitude; i++)
						{
							List<TileCoord> tcs = ZoneManager.I.getOccupiableTCWithin(positionTC - TileCoord.One * i, positionTC + TileCoord.One * i, this);
							tcs.Remove(this.positionTC);
							if (tcs.Count > 0)
							{
								positionTC = tcs[0];
								break;
							}
						}
						break;
					case "actable":
						// Only on this actor's own turn. A magnitude of -1 or below marks the turn
						// as used and 1 or above restores it; values in between do nothing.
						// movable works the same way.
						if (ZoneManager.I.currentTurn == ID)
						{
							if (AVEffect.magnitude <= -1)
								ZoneManager.I.currentTurnActed = true;
							else if (AVEffect.magnitude >= 1)
								ZoneManager.I.currentTurnActed = false;
						}
						break;
					case "movable":
						if (ZoneManager.I.currentTurn == ID)
						{
							if (AVEffect.magnitude <= -1)
								ZoneManager.I.currentTurnMoved = true;
							else if (AVEffect.magnitude >= 1)
								ZoneManager.I.currentTurnMoved = false;
						}
						break;
					case "removeActor":
					case "removeActorAndRider":
					case "removeActor_XP":
					case "removeActorAndRider_XP":
					case "removeActor_dropItems":
						// A party member being removed is listed as overboard in boarding mode,
						// and as missing otherwise.
						if (Game1.currentGameState.partyActors.Contains(this))
						{
							if (ZoneManager.I.boardingMode)
								Game1.currentGameState.partyActors_overboard.Add(this);
							else
								Game1.currentGameState.partyActors_missing.Add(this);
						}

						// The _XP variants pay out XP once, only for a hostile, non-controllable
						// actor that still gives XP. givesXP is cleared to prevent a second award.
						// The delay is extended to cover the award, and the kill tally counts only
						// a first knockout.
						if (AVEffect.actorValue.EndsWith("_XP"))
							if (givesXP && hostile && !controllable)
							{
								float delay = 0.2f;
								ZoneManager.I.party_awardXP(getHowMuchXPIAmWorth(), ref delay, true, false);
								ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, delay);
								givesXP = false;

								if (!alreadyKOdOnce)
									Game1.currentGameState.incrementKillTally(actorTypeID, ID);
							}

						// The rider variants also remove whichever actor is mounted on this one,
						// recording it as missing if it is in the party.
						if (AVEffect.actorValue.StartsWith("removeActorAndRider"))
						{
							if (Game1.currentGameState.partyContains(mountedBy))
								Game1.currentGameState.partyActors_missing.Add(ZoneManager.I.getActor(mountedBy));
							if (mountedBy != "")
								ZoneManager.I.removeActor(mountedBy);
						}
						if (AVEffect.actorValue == "removeActor_dropItems")
							ZoneManager.I.addItems(dropInventory(), positionTC, false);
						ZoneManager.I.removeActor(ID);
						break;
					case "rotate":
						facingRot += AVEffect.magnitude;
						return true;
					case "skill_Shield":
						checkShieldBonus(AVEffect.magnitude);
						break;
					case "sleep":
						{
							float duration = getDurationOfActorValueEffect("sleep");
							if (duration < AVEffect.duration)
							{
								if (AVEffect.magnitude > 0)
								{
									cancelChargingAndCasting();
								}
							}
						}
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "sleep");
						break;
					case "morale":
						float originalMorale = getActorValue(Data.avIndex_morale);
						float moraleDuration = getDurationOfActorValueEffect("morale");
						// The new morale is the current morale plus the magnitude, clamped to [-2,
						// 2]. For example, 1.5 + 1 gives 2. Old morale effects and those sourced
						// from "morale" are cleared first, and the combined effect is added
						// directly.
						AVEffect.magnitude += originalMorale;
						AVEffect.magnitude = Math.Min(2, Math.Max(-2, AVEffect.magnitude));
						removeAVEffect("morale", false);
						removeAVEffect("", false, "morale");
						activeEffects.Add(AVEffect);
						float newMorale = AVEffect.magnitude;
						if (newMorale != 0)
						{
							float duration = AVEffect.duration;
							// When the sign is unchanged, the longer of the old and new durations
							// is kept.
							if ((originalMorale < 0 && newMorale < 0)
							 || (originalMorale > 0 && newMorale > 0))
								if (moraleDuration > duration)
									duration = moraleDuration;
							AVEffect.duration = duration;
							// The linked stat effects carry source "morale", so the source-based
							// removal above clears them on the next morale change.
							applyAVEffect(new ActorValueEffect("morale", "PhysAtk", 0f * newMorale, duration, false, true));
							applyAVEffect(new ActorValueEffect("morale", "MagAtk", 0f * newMorale, duration, false, true));
							applyAVEffect(new ActorValueEffect("morale", "PhysDef", 0f * newMorale, duration, false, true));
							applyAVEffect(new ActorValueEffect("morale", "MagDef", 0f * newMorale, duration, false, true));
						}
						return true;
					case "disable":
						if (AVEffect.magnitude > 0)
						{
							cancelChargingAndCasting();
						}
						else if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "disable");
						break;
					case "immob":
                        if (AVEffect.magnitude < 0)
                            removeAVEffect("", false, "immob");
                        break;
					case "blind":
                        if (AVEffect.magnitude < 0)
                            removeAVEffect("", false, "blind");
                        break;
					case "stun":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "stun");
						Game1.camera.clearTileHighlightsOfID(ID);
						break;
					case "burn":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "burn");
						break;
					case "oil":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "oil");
						break;
					case "poison":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "poison");
						else
						{
							// Poison stacks into a single effect: magnitudes add within [-2, 2]
							// and the longer duration wins. Poison 1 with 5 remaining plus 1.5 for
							// 3 gives 2 for 5. Bleed below follows the same rule.
							float originalPoison = getActorValue("poison");
							float poisonDuration = getDurationOfActorValueEffect("poison");
							AVEffect.magnitude += originalPoison;
							AVEffect.magnitude = Math.Min(2, Math.Max(-2, AVEffect.magnitude));
							if (poisonDuration > AVEffect.duration)
								AVEffect.duration = poisonDuration;
							removeAVEffect("poison", false);
							removeAVEffect("", false, "poison");
							activeEffects.Add(AVEffect);
							return true;
						}
						break;
					case "bleed":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "bleed");
						else
						{
							float originalPoison = getActorValue("bleed");
							float poisonDuration = getDurationOfActorValueEffect("bleed");
							AVEffect.magnitude += originalPoison;
							AVEffect.magnitude = Math.Min(2, Math.Max(-2, AVEffect.magnitude));
							if (poisonDuration > AVEffect.duration)
								AVEffect.duration = poisonDuration;
							removeAVEffect("bleed", false);
							removeAVEffect("", false, "bleed");
							activeEffects.Add(AVEffect);
							return true;
						}
						break;
					case "aegis":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "aegis");
						break;
					case "negate":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "negate");
						break;
					case "drowning":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "drowning");
						else if (AVEffect.magnitude > 0)
							cancelChargingAndCasting();
						break;
					case "XP":
					case "XP_ignoreTired":
						// XP is awarded only while the actor is not dead, and the effect is never
						// stored.
						if (getActorValue("dead") <= 0)
							awardXP((int)AVEffect.magnitude);
						return true;
					case "star":
						// Permanently adds to the "_stars" value of the actor's class XP value and
						// shows a star marker and effect.
						applyAVEffect(Data.actorClasses[actorClass].actorValueXP + "_stars", AVEffect.magnitude, -2);
						UIManager.I.addDamageNumber("*", position, false);
						Camera.addFXtoQueue("fx_starGet",position, "White");
						break;
					case "revive":
						// For unrevivable types the revive is swallowed. Otherwise an
						// incapacitated, not-dead actor gets up healed by the magnitude, loses
						// burn, poison and dying, and has its act timer driven to its floor.
						if (Data.actorTypes_array[actorTypeIDnum].unrevivable)
							return true;
						if (incapacitated && AVEffect.magnitude > 0 && getActorValue("dead") <= 0)
						{
							state.busyTimer = 0;
							incapacitated = false;
							actualRot = 0;
							modifyAV("HP", AVEffect.magnitude);
							removeAVEffect("", false, "burn");
							removeAVEffect("", false, "poison");
							removeAVEffect("", false, "dying");
							applyAVEffect("actTimer", -999, -2);
							idleAnimOverride = "";
							animateIdle();
							return true;
						}
						break;
					case "cure":
						// Cure is nonspecific, so it removes harmful effects with positive
						// durations only, and then every decay effect. cure_exceptBurn does the
						// same but skips burn.
						removeAVEffect("", false, "", true);
						removeAVEffect("", false, "decay");
						break;
					case "cure_exceptBurn":
						removeAVEffect("", false, "", true, false, "burn");
						removeAVEffect("", false, "decay", false, false, "burn");
						break;
					case "dispel":
						// Nonspecific removal of every eligible effect, whatever its harm sign.
						removeAVEffect("");
						break;
					case "viral":
						bool refreshedViralShroud = false;
						{
							List<Actor> actorsW = new List<Actor>();

							float timeOfEffect = 0.25f;
							// Copies each of this actor's harmful, positive-duration effects to
							// every actor returned by getActors_viral that lacks that exact
							// object. Effects and delays are staggered by 0.25 per actor.
							foreach (Actor actor in ZoneManager.I.getActors_viral(positionTC, ref actorsW))
							{
								foreach (ActorValueEffect AVEObject in activeEffects)
								{
									if (AVEObject.duration > 0)
										if (Data.avs[AVEObject.actorValue].harmfulMagnitude == Math.Sign(AVEObject.magnitude))
										{
											if (!actor.activeEffects.Contains(AVEObject))
											{
												actor.applyAVEffect(AVEObject, positionTC);
												actor.react(Element.none, AVEObject.actorValue, null);
												UIManager.I.timer(timeOfEffect + 0.44f, "addDamageNumber",AVEObject.actorValue,
													  (int)AVEObject.magnitude, actor.ID, -1);
												refreshedViralShroud = true;
											}
										}
								}
								if (refreshedViralShroud)
								{
									Camera.addFXtoQueue("viralShroud_quiet", "DarkGreen",actor.position, 0, 1, Vector2.Zero, Vector2.Zero,1,
										timeOfEffect / 2);
									Camera.addFXtoQueue("viralShroud", "DarkGreen", actor.position, 0, 1, Vector2.Zero, Vector2.Zero, 1,
										timeOfEffect);
									timeOfEffect += 0.25f;
                                    ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, timeOfEffect + 0.4f);
                                }
							}
						}
						break;
					case "dead":
                        // Only controllable actors are handled here. They leave the party, become
                        // uncontrollable and non-despawning, are incapacitated, and are added once
                        // each to the dead and corpse lists.
                        if (controllable)
						{
							removeAVEffect("", false, "decay");
							Game1.currentGameState.removeFromParty(ID);
							controllable = false;
							canDespawn = false;
							becomeIncapped(incapacitated, true);

							if (!Game1.currentGameState.partyActors_dead.Contains(this))
								Game1.currentGameState.partyActors_dead.Add(this);
							if (!Game1.currentGameState.partyActors_corpse.Contains(this))
								Game1.currentGameState.partyActors_corpse.Add(this);
						}
						break;
					case "actTimer":
						if (ZoneManager.I.combatMode)
						{
							// In combat the act timer moves by the magnitude, clamped to [0,
							// actTime]. Timer 30 with magnitude -999 ends at 0. The effect is then
							// consumed; outside combat it is stored normally.
							ActTimer at = ZoneManager.I.z.getActTimerWithID(ID);
							if (at != null)
								at.timer = Math.Min(Math.Max(0, ZoneManager.I.z.getActTimerWithID(ID).timer
									+ AVEffect.magnitude)
									, getActorValue("actTime"));
							return true;
						}
						break;
					case "actTime":
						if (ZoneManager.I.combatMode)
						{
							ActTimer at = ZoneManager.I.z.getActTimerWithID(ID);
							// In combat, the timer's time-to-act becomes the current actTime plus
							// the magnitude, floored at 0.
							if (at != null)
							at.timeToAct = Math.Max(0, getActorValue("actTime") + AVEffect.magnitude);
						}
						break;
					case "preserve":
						// Types that disappear on death or cannot be revived swallow preserve
						// without storing it.
						if (Data.actorTypes[actorTypeID].disappearOnDeath)
							return true;
						if (Data.actorTypes[actorTypeID].unrevivable)
							return true;
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "preserve");
						break;
					case "fireWpn":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "fireWpn");
						else
						{
							// A positive weapon element removes the other three, so the new
							// element replaces any previous one. The other element cases do the
							// same.
							removeAVEffect("", false, "elecWpn");
							removeAVEffect("", false, "iceWpn");
							removeAVEffect("", false, "windWpn");
						}
						break;
					case "iceWpn":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "iceWpn");
						else
						{
							removeAVEffect("", false, "fireWpn");
							removeAVEffect("", false, "elecWpn");
							removeAVEffect("", false, "windWpn");
						}
						break;
					case "elecWpn":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "elecWpn");
						else
						{
							removeAVEffect("", false, "fireWpn");
							removeAVEffect("", false, "iceWpn");
							removeAVEffect("", false, "windWpn");
						}
						break;
					case "windWpn":
						if (AVEffect.magnitude < 0)
							removeAVEffect("", false, "windWpn");
						else
						{
							removeAVEffect("", false, "fireWpn");
							removeAVEffect("", false, "iceWpn");
							removeAVEffect("", false, "elecWpn");
						}
						break;
					case "dropItem":
						{
                            stealGold();
                            // The loop drops one item per whole unit, rounding up. A magnitude of
                            // 2.5 drops 3.
                            for (int i = 0; i < AVEffect.magnitude; i++)
                                dropItem();
                        }
                        break;
                    case "breakWeapon":
                        breakWeapon();
                        break;
                    case "breakArmor":
                        breakArmor();
                        break;
                    case "bonusSpeed":
						// When this boat is the player fleet's flagship in a boat zone, the same
						// effect is also applied to every other boat in the fleet.
						if (Data.actorTypes[actorTypeID].iAmABoat && ZoneManager.I.z.boatZone && controllable && FleetManager.I.getPlayerFleet() != null && FleetManager.I.getPlayerFleet().getFlagship(true).ID == ID)
						{
							foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats()){
								if (a.ID != ID)
									a.applyAVEffect(AVEffect);
							}
						}
						break;
					case "charging":
						if (AVEffect.magnitude < 0)
							return cancelChargingAndCasting();
						break;
					case "casting":
						if (AVEffect.magnitude < 0)
							return cancelChargingAndCasting();
						break;
					case "cancel":
						if (AVEffect.magnitude > 0)
							return cancelChargingAndCasting();
						break;
					case "allowReuseThisTurn":
						// These names only need the refresh that applyAVEffect performs after a
						// true result. They are never stored or added to base values.
						return true;
					case "board":
						return true;
					case "aggro":
						return true;
					case "extraClasses":
						// Closes the class window and blocks interaction for at least 1.6. The
						// window reopens after 1, and the unlock notice follows at 1.6 with the
						// current extraClasses value.
						InputManager.I.closeClassWindow();
						InputManager.I.delay_preventInteraction = Math.Max(1.6f, InputManager.I.delay_preventInteraction);
						UIManager.I.timer(1,"openClassWindow_lm","",-1, ID, -1);
						UIManager.I.timer(1.6f, "unlockedExtraClassSlot", "", -1, ID, getActorValue("extraClasses"));
						break;
				}
            }
            catch (Exception)
            {
				// The failure is logged and false is returned, so applyAVEffect still applies the
				// effect normally.
				Game1.debug_error("Error in handleSpecialAVs() with AV " + AVEffect.actorValue + " on actor " + ID);
            }
			return false;
        }
	}
}
