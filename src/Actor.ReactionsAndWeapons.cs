/*
 * Handles three jobs for an actor in a tactics game: awarding experience, running elemental
 * reactions, and finding which hand holds a usable weapon. awardXP scales a raw amount by
 * tiredness and a global multiplier, then writes it to the class actor value and to global
 * counters. It turns every 300 points of class total into a star, passes a share to other party
 * members through recursive calls, and announces classes that have just become usable. react
 * collects matching ElementReactions through getAllReactionsToElement, which searches the actor
 * type, class, active actor values, support abilities and equipped slots, and then fires their
 * actions, item spawns, elements, effects and type changes. The weapon helpers resolve slot 0 or 1
 * relative to the shared favoredHand field and fall back to the actor type's unarmed action or
 * power. react can rewrite favoredHand while it tries each hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public partial class Actor
    {
        /// <summary>
        /// Applies XP in a fixed order: early exits, boat forwarding, tiredness and multiplier
        /// scaling, global counters, the class actor value, stars, sharing with the party, popups,
        /// and finally detection of newly unlocked classes. Shared and base awards call this again
        /// with awardingSharedXP true, which blocks the global counters and any further sharing.
        /// </summary>
        public void awardXP(int XP, string classOverride = "", bool displayNumbers = true, bool awardingSharedXP = false, bool affectedByPartySize = true, bool ignoreTired = false, bool ignorePlayerXPMult = false, bool canAwardNegativeXP = false)
        {
            // Holds the selectable classes that are usable before any XP is added. The unlock loop
            // at the end compares against it, so only classes that became usable during this call
            // are announced.
            List<string> previousClasses = new List<string>();

            // 2019-03-15: Enemies no longer give XP.
            if (XP <= 0 && !canAwardNegativeXP)
                return;

            // A shared award ends here for any actor type that isn't humanoid, before any state is
            // touched.
            if (awardingSharedXP)
            {
                if (!Data.actorTypes_array[actorTypeIDnum].humanoid) // 2019-03-15: XP share no longer distributes by any other means than humanoids.
                    return;
            }

            bool awardingMainXP = true;

            // A boat passes the award to each crew member and keeps none for itself, because
            // awardingMainXP goes false. The global counters below are still credited to the
            // boat's class.
            if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
            {
                float adjXP = 1f;

                if (affectedByPartySize)
                {
                    adjXP -= 0f * getHowManyCrew();
                    adjXP += 0f;
                }

                XP = (int)(XP * adjXP);

                // Crew receive the amount before the boat applies tiredness or the player
                // multiplier. Each crew member's own call applies the player multiplier, and
                // applies its own tiredness check unless ignoreTired was passed as true.
                // Party-size scaling and popups are off for the crew.
                foreach (Actor a in getCrew())
                    a.awardXP(XP, classOverride, false, awardingSharedXP, false, ignoreTired);

                awardingMainXP = false;
            }

            // In a boat zone, party-size scaling is switched off for every award.
            if (ZoneManager.I.z.boatZone)
                affectedByPartySize = false;
            
            // Don't display numbers if menus are hidden (meaning, likely the game is being recorded).
            if (Game1.hideMenus)
            {
                displayNumbers = false;
            }

            // Only controllable actors take the snapshot of usable classes, so only they can
            // announce unlocked classes later.
            if (controllable)
            {
                foreach (string cl in Data.actorClasses.Keys)
                    if (Data.actorClasses[cl].selectableClass)
                        if (Data.actorClasses[cl].isClassUsable(this))
                            previousClasses.Add(cl);
            }

            float XPAdjustment = 1f;

            if (!affectedByPartySize)
                XPAdjustment = 1f;
            
            if (affectedByPartySize)
            {
                XPAdjustment -= 0f * Game1.currentGameState.partyActors.Count;
                XPAdjustment += 0f;
            }

            // A tired value of 99 or more halves the gain. For example, 10 XP with a multiplier of
            // 1 becomes ceil(5) = 5, and 3 XP becomes ceil(1.5) = 2.
            if (!ignoreTired)
                // 2019-03-15: TIRED
                if (getActorValue("tired") >= 99f)
                    XPAdjustment *= .50f; // If tired, gain 50% TP rather than 100%.

            // Math.Ceiling rounds any positive fraction up, so a positive amount stays at least 1
            // as long as the combined factor is above zero.
            if (ignorePlayerXPMult)
                XP = (int)Math.Ceiling(XP * XPAdjustment);
            else
                XP = (int)Math.Ceiling(XP * XPAdjustment * Globals.playerXPMultiplier);

            // 2019-03-15: Don't display on non-XP-gaining actors.
            if (XP <= 0 && !canAwardNegativeXP)
                return;

            InputManager.I.update_classInfo();

            // XP goes to the actor's current class unless a non-empty override names a different
            // class.
            string usedClass = actorClass;

            if (!string.IsNullOrEmpty(classOverride))
                usedClass = classOverride;

            // Only direct awards update the per-class "_XP" counter and the earned totals. Shared
            // and base awards pass awardingSharedXP, so the same XP isn't counted twice.
            if (!awardingSharedXP)
            {
                Game1.currentGameState.modGlobalVar(usedClass + "_XP", XP);
                Game1.currentGameState.modGlobalVar("earnedXP", XP);
                Game1.currentGameState.modGlobalVar("earnedXPTotal", XP);
            }

            if (awardingMainXP)
            {
                // The class actor value and totalXP change only for non-boat awards, and negative
                // amounts also reduce them here.
                modifyAV(Data.actorClasses[usedClass].actorValueXP, XP);
                totalXP += XP;
            }

            // 2019-03-15: LEVELS are now 300 TP per instead of 50.
            if (awardingMainXP && XP > 0)
            {
                // Rounds the previous total down to a multiple of 300, so the loop counts how many
                // 300 boundaries the new total crossed. For example, a total of 550 becomes 300;
                // adding 400 gives 950, so two stars are earned as origTotal steps to 600 and then
                // 900.
                float origTotal = getActorValue(Data.actorClasses[usedClass].actorValueXP + "_total", false, false);
                origTotal -= origTotal % 300;

                modifyAV(Data.actorClasses[usedClass].actorValueXP + "_total", XP);

                float newTotal = getActorValue(Data.actorClasses[usedClass].actorValueXP + "_total", false, false);

                float starsEarned = 0f;

                // Adds one to the class "_stars" actor value for each boundary crossed, so a
                // single large award can grant several stars.
                while (newTotal - origTotal >= 300f)
                {
                    modifyAV(Data.actorClasses[usedClass].actorValueXP + "_stars", 1f);
                    origTotal += 300;
                    starsEarned++;
                }

                if (displayNumbers)
                {
                    if (starsEarned > 0)
                    {
                        // 2019-03-15: XP popups available.
                        string toDisplay = "";

                        // Builds the popup as one asterisk per star earned.
                        for (int i = 0; i < starsEarned; i++)
                        {
                            toDisplay += "*";
                        }

                        if (starsEarned > 0f)
                        {
                            // Shows the star popup and queues the star effect at the actor's
                            // position.
                            UI.UIManager.I.addDamageNumber(toDisplay, position);
                            Camera.addFXtoQueue("fx_starGet", position);
                        }
                    }
                }
            }

            if (awardingMainXP)
            {
                // Each other party member gets 3% of the final amount, truncated to an integer.
                // 100 XP gives each member 3, while 20 XP gives 0, which the recipient's first
                // check discards.
                float sharedXPpercentage = .03f; // 2019-03-27: Class XP share per level handled by ActorClasses now.
                if (sharedXPpercentage == 0)
                    // 2019-03-15: XPShare up to 200% via character sheets
                    sharedXPpercentage = Game1.currentGameState.getGlobalVar("XPShare") / 100f;

                // Sharing happens only for direct positive awards to actors who are in the party.
                // The recursive calls are marked shared, so they never share again.
                if (!awardingSharedXP)
                    if (XP > 0 && sharedXPpercentage > 0f)
                        if (Game1.currentGameState.partyActors.Contains(this))
                        {
                            // Recipients receive the award under the same class, without popups or
                            // party-size scaling, and ignore tiredness. Their own call still
                            // applies the player multiplier and the humanoid check.
                            foreach (Actor aa in Game1.currentGameState.partyActors)
                                if (aa.ID != this.ID)
                                    aa.awardXP((int)(XP * sharedXPpercentage), usedClass, false, true, false, true);
                        }
            }

            // Positive amounts show as "+Nxp!". Otherwise a purple number is shown, which can only
            // happen when canAwardNegativeXP let a zero or negative amount through.
            if (displayNumbers)
                if (XP > 0)
                    UI.UIManager.I.addDamageNumber("+" + XP.ToString() + "xp!", position);
                else
                {
                    UI.DamageNumber a = new UI.DamageNumber(XP.ToString() + "xp!", position, 1f, Color.Purple, true, 1f);
                    UI.UIManager.I.addDamageNumber(a);
                }

            bool anyNew = false;

            // Announces each selectable class that is usable now but wasn't in the earlier
            // snapshot. A class is added to knownClasses and its journal entry is tried only the
            // first time it is ever learned.
            if (controllable)
            {
                foreach (string cl in Data.actorClasses.Keys)
                {
                    if (Data.actorClasses[cl].selectableClass)
                        if (!previousClasses.Contains(cl))
                            if (Data.actorClasses[cl].isClassUsable(this))
                            {
                                if (!Game1.currentGameState.knownClasses.Contains(cl))
                                {
                                    Game1.currentGameState.tryLearnNewJournalEntry(Data.actorClasses[cl].journalID);
                                    Game1.currentGameState.knownClasses.Add(cl);
                                }

                                if (displayNumbers)
                                {
                                    UI.DamageNumber a = new UI.DamageNumber(Data.actorClasses[cl].name + " Unlocked!!", position, 6f, Color.Gold, true, 0f);
                                    a.durationOverride = 5f;
                                    UI.UIManager.I.addDamageNumber(a);

                                    // anyNew restricts the fanfare effect to the first unlocked
                                    // class in a call, while each unlocked class still gets its
                                    // own gold popup.
                                    if (!anyNew)
                                        Camera.addFXtoQueue("classUnlockFanfare", position);
                                }

                                anyNew = true;
                            }
                }
            }

            // Refreshes the class window after every award that got past the early exits.
            InputManager.I.reassign_classWindow();
        }

        /// <summary>
        /// Tops up every named class whose XP actor value is below 54 with a random 54 to 83 points
        /// (Random.Next excludes its upper bound). The award is flagged as shared, so no global
        /// counters change and it never spreads further. It also ignores tiredness and the player
        /// multiplier and shows no popups. When the global XPShare value is positive, each class
        /// also gets its global "_XP" counter scaled by XPShare divided by 100.
        /// </summary>
        public void awardBaseXP()
        {
            foreach (string cl in Data.actorClasses.Keys)
            {
                // The empty class key is skipped in the top-up loop.
                if (cl == "")
                    continue;

                float classXP = getActorValue(Data.actorClasses[cl].actorValueXP, false, false);

                if (classXP < 54)
                {
                    float award = Game1.random.Next(54, 84);
                    awardXP((int)award, cl, false, true, false, true, true);
                }
            }

            if (Game1.currentGameState.getGlobalVar("XPShare") > 0)
            {
                foreach (string cl in Data.actorClasses.Keys)
                {
                    float percentage = Game1.currentGameState.getGlobalVar("XPShare") / 100;
                    awardXP((int)(Game1.currentGameState.getGlobalVar(cl + "_XP") * percentage), cl, false, true, false, true, true);
                }
            }
        }

        #region Reactions

        /// <summary>
        /// Wraps a single element in a list for the main overload, which leaves harmful at its
        /// default.
        /// </summary>
        public bool react(Element element, string actorValue = "", Actor caster = null)
        {
            List<Element> temp = new List<Element>();
            temp.Add(element);
            return react(temp, actorValue, caster);
        }

        /// <summary>
        /// For each element, runs the actor-value reactions first, then each gathered reaction's
        /// action, spawns, elements, effects and type change, and then lets the held items react.
        /// Returns true if any reaction matched, even when every matched action was later skipped
        /// by a gate.
        /// </summary>
        public bool react(List<Element> element, string actorValue, Actor caster = null, bool harmful = false)
        {
            bool reacted = false;

            foreach (Element el in element)
            {
                // The list is gathered before the actor-value loop below removes or replaces
                // values. A reaction that comes from a value removed in this pass still fires in
                // the loop further down.
                List<ElementReaction> reactions = getAllReactionsToElement(el, actorValue);

                // 11/12/18 AV-based reactions
                foreach (int av in Data.avsWithReactions)
                {
                    // Actor values at zero are inactive and contribute no reactions.
                    if (getActorValue(av) == 0)
                        continue;

                    // We need to first cache the reactions to be used when we change ele av, and THEN check them.
                    // It really doesn't make sense to add the actorvalue after, since we're reacting to it!
                    // We can *then* modify the av, and the list of reactions we're using, using .newID to make sure we have the right one post/pre change.
                    foreach (ElementReaction er in Data.avs_array[av].reactions)
                    {
                        // A matching actor-value reaction with a newID transforms the value. If
                        // newID is a known actor value, it is applied with the old value's amount
                        // and remaining duration. The old value is removed in either case.
                        if (er.checkMatch(el, actorValue, caster, this))
                        {
                            reacted = true;

                            if (!string.IsNullOrEmpty(er.newID))
                            {
                                if (Data.avs.ContainsKey(er.newID))
                                    applyAVEffect(er.newID, getActorValue(av), getDurationOfActorValueEffect(Data.avs_array[av].ID));

                                removeAVEffect("", actorValue: Data.avs_array[av].ID);
                            }
                        }
                    }
                }

                // Any gate that reaches continue in the block below skips the whole reaction,
                // including its item spawns, applied elements, effects and type change.
                foreach (ElementReaction er in reactions)
                {
                    reacted = true;

                    if (!string.IsNullOrEmpty(er.action))
                    {
                        Action a = Data.actions[er.action];
                        TileCoord aoeCenter = positionTC;

                        // Facing changes happen only when a living caster exists.
                        // lookAwayFromAttacker turns toward the caster and then adds 180 degrees.
                        if (caster != null && !caster.incapacitated)
                        {
                            if (a.special.Contains(Action.specialProperty.lookAtAttacker))
                                lookAtActor(caster.ID);
                            else if (a.special.Contains(Action.specialProperty.lookAwayFromAttacker))
                            {
                                lookAtActor(caster.ID);
                                facingRot += 180;
                            }
                            else if (a.special.Contains(Action.specialProperty.lookAtAttackerIfWithin1))
                                if (caster.positionTC.distanceInTiles(positionTC) <= 1f)
                                    lookAtActor(caster.ID);
                        }

                        // Meet requirements?

                        if (!doesWeaponMeetElementRequirements(a.requiredWeaponElement, favoredHand, a.checkOffhandRequirement))
                        {
                            // When the favored hand can't satisfy the action's weapon element,
                            // hand 0 and then hand 1 are tried, and the first that passes becomes
                            // the favored hand and stays so. If neither passes, the reaction is
                            // skipped.
                            if (doesWeaponMeetElementRequirements(a.requiredWeaponElement, 0, a.checkOffhandRequirement))
                                favoredHand = 0;
                            else if (doesWeaponMeetElementRequirements(a.requiredWeaponElement, 1, a.checkOffhandRequirement))
                                favoredHand = 1;
                            else
                            {
                                continue;
                            }
                        }

                        // ZoneManager.tryAction must accept the action with the matching weapon,
                        // or the reaction is skipped.
                        if (!ZoneManager.I.tryAction(this, er.action, getWeapon(a.requiredWeaponElement)))
                        {
                            continue;
                        }

                        if (caster != null)
                        {
                            // Prefers the zone's live copy of the caster and falls back to the
                            // passed instance.
                            Actor casterLive = ZoneManager.I.getActor(caster.ID);
                            if (casterLive == null)
                                casterLive = caster;

                            // The target tile is the caster's position plus its current movement,
                            // so the reaction aims where the caster is heading.
                            TileCoord targetNewTC = new TileCoord(casterLive.position + casterLive.movement);

                            // If the caster is inside the action's area from the current facing,
                            // the reaction aims at it. Otherwise the hands are swapped and checked
                            // again. If tryAction then fails, or the caster is still out of range,
                            // the swap is undone. After a successful retry the other hand stays
                            // favored.
                            if (ZoneManager.I.isActorInTileCoords(ZoneManager.I.getTilesInAoE(ID, a.aoe, positionTC, facingRot, er.action), caster))
                                aoeCenter = targetNewTC;
                            else
                            {
                                // Does it work in the offhand?

                                favoredHand = getNonFavoredHand();

                                if (!ZoneManager.I.tryAction(this, er.action, getWeapon(a.requiredWeaponElement)))
                                {
                                    favoredHand = getNonFavoredHand();
                                    continue;
                                }

                                if (ZoneManager.I.isActorInTileCoords(ZoneManager.I.getTilesInAoE(ID, a.aoe, positionTC, facingRot, er.action), caster))
                                    aoeCenter = targetNewTC;
                                else
                                    favoredHand = getNonFavoredHand();
                            }
                        }
                        else
                        {
                            // Random targets

                            if (a.special.Contains(Action.specialProperty.targetRandomTileFromActionAoEWhenReacting))
                            {
                                // Without a caster, an action that has this property picks a
                                // random tile from its own area, and an empty area skips the
                                // reaction.
                                List<TileCoord> temp = (ZoneManager.I.getTilesInAoE(ID, a.aoe, positionTC, facingRot, er.action));
                                if (temp.Count == 0)
                                {
                                    continue;
                                }

                                aoeCenter = temp[Game1.random.Next(0, temp.Count)];
                            }
                        }

                        // A reaction centred on the actor's own tile is allowed only when the area
                        // can select allies and has a minimum range of 0. This also drops
                        // caster-triggered reactions that never found the caster in range.
                        if (aoeCenter == positionTC)
                            if (!a.aoe.canSelectAllies || a.aoe.minRange > 0)
                            {
                                continue;
                            }

                        // If we can't do a reaction multiple times per turn, and this actor has reacted before, don't bother!

                        if (ZoneManager.I.actorReactionsThisTurn.ContainsKey(ID) && ZoneManager.I.actorReactionsThisTurn[ID].Contains(er.action))
                        {
                            continue;
                        }

                        // Every reacting actor gets an entry, and the action is recorded unless it
                        // may repeat within a turn. The record is made before the animation gates
                        // below, so an action those gates block still counts as used this turn.
                        if (!ZoneManager.I.actorReactionsThisTurn.ContainsKey(ID))
                            ZoneManager.I.actorReactionsThisTurn.Add(ID, new List<string>());

                        if (!a.special.Contains(Action.specialProperty.canReactMultipleTimesPerTurn))
                            ZoneManager.I.actorReactionsThisTurn[ID].Add(er.action);

                        // Animation reaction!!

                        if (a.casterAnimation != "")
                        {
                            // Animated reactions must pass each of these gates: the actor can act,
                            // isn't already reacting, isn't moving or the player actor while in
                            // travel mode, isn't the current combat turn, and has no queued
                            // actions. The special properties waive some of the gates.
                            if (!isAbleToAct() && !a.special.Contains(Action.specialProperty.usableEvenWhenCantAct))
                                continue;

                            if (!a.special.Contains(Action.specialProperty.usableEvenWhenReacting))
                                if (reacting) // 3/23/18, ripped this from aiManager, it was added over a year ago.
                                    continue;

                            if (InputManager.I.currentMode == InputManager.gameMode.travel)
                                if (movement != Vector2.Zero || Game1.currentGameState.playerActorID == this.ID)
                                    continue;

                            if (!a.special.Contains(Action.specialProperty.usableEvenWhenYourTurn))
                                if (ZoneManager.I.combatMode && ZoneManager.I.currentTurn == ID)
                                    continue;

                            if (!a.special.Contains(Action.specialProperty.usableEvenWhenReacting))
                                if (ZoneManager.I.getNumOf_actionsToBeExecuted(ID) > 0)
                                    continue;

                            // Marks the actor as reacting and tells the AI manager before casting.
                            reacting = true;
                            AIManager.I.anActorReacted(this);

                            // The weapon is passed as the item to use only when the action has a
                            // weapon actor-value affecter.
                            if (a.checkForWeaponAvAffecter(true))
                                ZoneManager.I.castAction(this, er.action, aoeCenter, true, true, itemToUse: getWeapon(a.requiredWeaponElement));
                            else
                                ZoneManager.I.castAction(this, er.action, aoeCenter, true, true);
                        }
                        else
                        {
                            // Actions with a charge time are queued. Instant ones are executed at
                            // once.
                            if (a.chargeTime.calculate(this, null, getActorValue(er.action), false, 0f, aoeCenter, null, false) > 0)
                                ZoneManager.I.castAction(new ActionExecution(this, er.action, aoeCenter, true, true), false);
                            else
                                ZoneManager.I.executeAction(this, er.action, aoeCenter, true, forceExecuteNow: true);
                        }

                        // Raises the interaction lock to the largest of its current value, the
                        // zone's delay until the next action, and the action's potential effect
                        // duration. This step never lowers the lock.
                        InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, Math.Max(ZoneManager.I.delayUntilNextAction, a.getPotentialFXDuration(true)));
                    }

                    // Spawned items go on the actor's tile. Item types with
                    // canAlwaysFitInTileWhenSpawned are forced to fit.
                    foreach (string newIt in er.spawnItem)
                        ZoneManager.I.addItem(new Item(newIt), positionTC, Data.itemTypes[newIt].special.Contains(ItemType.specialProperty.canAlwaysFitInTileWhenSpawned));

                    // Each listed element reacts with the actor's tile.
                    foreach (Element el2 in er.applyElement)
                        ZoneManager.I.reactTileWithElement(positionTC, el2, .05f, true);

                    // Effects are placed at the tile position after ZoneManager.adjForHeight
                    // adjusts it.
                    foreach (string fx in er.fx)
                        Camera.addFXtoQueue(fx, ZoneManager.I.adjForHeight(positionTC));

                    // 11/17/17: new ID transformation upon reaction! This is how such a thing can occur.
                    // You need the type to have your ER defined though, which'll be neat due to how we do the garbage str -> stone one!

                    if (!string.IsNullOrEmpty(er.newID))
                        if (Data.actorTypes_array[actorTypeIDnum].reactions.Contains(er))
                            if (!incapacitated) // because when they are supposed to sit there for boss purposes, they shouldn't turn into stone
                                ActorType.changeType(this, er.newID, true, true);
                }

                // The main-hand and off-hand items also react to the element, with the actor's ID
                // passed along.
                if (inventory.getItem(0) != null)
                {
                    inventory.getItem(0).react(el, -1, -1, true, ID, false);
                }
                if (inventory.getItem(1) != null)
                {
                    inventory.getItem(1).react(el, -1, -1, true, ID, false);
                }

                // After the items react, any slot holding an item whose ID is "X" is unequipped.
                for (int i = 0; i < inventory.items.Length; i++)
                {
                    if (inventory.getItem(i) != null)
                        if (inventory.getItem(i).ID == "X")
                            unequipItem(i, -1, true, false, true);
                }
            }

            return reacted;
        }

        /// <summary>
        /// Collects every reaction matching the element, in this order: actor type, class, active
        /// actor values, support abilities, slots 0 to 5, then items that can be equipped in any
        /// slot. The actor is passed as both sides of checkMatch. Duplicates are kept, so one
        /// reaction can appear more than once.
        /// </summary>
        public List<ElementReaction> getAllReactionsToElement(Element el, string actorValue = "")
        {
            List<ElementReaction> reactions = new List<ElementReaction>();
            // Standard reactions from the actor type
            foreach (ElementReaction er in Data.actorTypes_array[actorTypeIDnum].reactions)
                if (er.checkMatch(el, actorValue, this, this))
                    reactions.Add(er);
            // Actor class-based reactions
            if (Data.actorClasses.ContainsKey(actorClass))
            {
                foreach (ElementReaction er in Data.actorClasses[actorClass].reactions)
                    if (er.checkMatch(el, actorValue, this, this))
                        reactions.Add(er);
            }
            // 11/12/18 AV-based reactions
            foreach (int av in Data.avsWithReactions)
                if (getActorValue(av) != 0)
                    foreach (ElementReaction er in Data.avs_array[av].reactions)
                        if (er.checkMatch(el, actorValue, this, this))
                            reactions.Add(er);
            // Support ability names that aren't in Data.supportAbilities are ignored.
            foreach (string sa in supportAbilities)
            {
                if (Data.supportAbilities.ContainsKey(sa))
                    foreach (ElementReaction er in Data.supportAbilities[sa].reactions)
                        if (er.checkMatch(el, actorValue, this, this))
                            reactions.Add(er);
            }

            // No need to search inventory reactions if none present!
            if (inventory.items.Length > 0 && inventory.items[0] != null)
            {
                // Slot 0 contributes only when it holds a weapon. Its container's items add their
                // reactions_inWeapon.
                if (inventory.items[0].isOfCategory(ItemType.ItemCategory.weapon))
                {
                    foreach (ElementReaction er in Data.itemTypes_array[inventory.items[0].IDnum].reactions)
                        if (er.checkMatch(el, actorValue, this, this))
                            reactions.Add(er);
                    // For the weaponBuff element, only the favored hand's container contributes,
                    // so a buff isn't picked up from both weapons.
                    if (inventory.items[0].container != null)
                        if (el != Element.weaponBuff || favoredHand == 0)
                        {
                            foreach (Item it in inventory.items[0].container.getAllItems())
                                foreach (ElementReaction er in Data.itemTypes_array[it.IDnum].reactions_inWeapon)
                                    if (er.checkMatch(el, actorValue, this, this))
                                        reactions.Add(er);
                        }
                }
            }
            if (inventory.items.Length > 1)
                if (inventory.items[1] != null)
                {
                    // Slot 1 follows the same rules as slot 0, but looks the item type up by
                    // string ID and accepts weapon buffs only when it is the favored hand.
                    if (inventory.items[1].isOfCategory(ItemType.ItemCategory.weapon))
                    {
                        foreach (ElementReaction er in Data.itemTypes[inventory.items[1].ID].reactions)
                            if (er.checkMatch(el, actorValue, this, this))
                                reactions.Add(er);
                        if (inventory.items[1].container != null)
                        {
                            if (el != Element.weaponBuff || favoredHand == 1)
                            {
                                foreach (Item it in inventory.items[1].container.getAllItems())
                                    foreach (ElementReaction er in Data.itemTypes[it.ID].reactions_inWeapon)
                                        if (er.checkMatch(el, actorValue, this, this))
                                            reactions.Add(er);
                            }
                        }
                    }
                }
            if (inventory.items.Length > 2)
                if (inventory.items[2] != null)
                {
                    // Slot 2 accepts armor or an accessory. Items socketed in it contribute
                    // reactions_inArmor.
                    if (inventory.items[2].isOfCategory(ItemType.ItemCategory.armor) || inventory.items[2].isOfCategory(ItemType.ItemCategory.accessory))
                    {
                        foreach (ElementReaction er in Data.itemTypes[inventory.items[2].ID].reactions)
                            if (er.checkMatch(el, actorValue, this, this))
                                reactions.Add(er);
                        if (inventory.items[2].container != null)
                        {
                            foreach (Item it in inventory.items[2].container.getAllItems())
                                foreach (ElementReaction er in Data.itemTypes[it.ID].reactions_inArmor)
                                    if (er.checkMatch(el, actorValue, this, this))
                                        reactions.Add(er);
                        }
                    }
                }
            if (inventory.items.Length > 3)
                if (inventory.items[3] != null)
                {
                    // Slots 3 to 5 count only when they hold accessories, and their containers
                    // also use reactions_inArmor.
                    if (inventory.items[3].isOfCategory(ItemType.ItemCategory.accessory))
                    {
                        foreach (ElementReaction er in Data.itemTypes[inventory.items[3].ID].reactions)
                            if (er.checkMatch(el, actorValue, this, this))
                                reactions.Add(er);
                        if (inventory.items[3].container != null)
                        {
                            foreach (Item it in inventory.items[3].container.getAllItems())
                                foreach (ElementReaction er in Data.itemTypes[it.ID].reactions_inArmor)
                                    if (er.checkMatch(el, actorValue, this, this))
                                        reactions.Add(er);
                        }
                    }
                }
            if (inventory.items.Length > 4)
                if (inventory.items[4] != null)
                {
                    if (inventory.items[4].isOfCategory(ItemType.ItemCategory.accessory))
                    {
                        foreach (ElementReaction er in Data.itemTypes[inventory.items[4].ID].reactions)
                            if (er.checkMatch(el, actorValue, this, this))
                                reactions.Add(er);
                        if (inventory.items[4].container != null)
                        {
                            foreach (Item it in inventory.items[4].container.getAllItems())
                                foreach (ElementReaction er in Data.itemTypes[it.ID].reactions_inArmor)
                                    if (er.checkMatch(el, actorValue, this, this))
                                        reactions.Add(er);
                        }
                    }
                }
            if (inventory.items.Length > 5)
                if (inventory.items[5] != null)
                {
                    if (inventory.items[5].isOfCategory(ItemType.ItemCategory.accessory))
                    {
                        foreach (ElementReaction er in Data.itemTypes[inventory.items[5].ID].reactions)
                            if (er.checkMatch(el, actorValue, this, this))
                                reactions.Add(er);
                        if (inventory.items[5].container != null)
                        {
                            foreach (Item it in inventory.items[5].container.getAllItems())
                                foreach (ElementReaction er in Data.itemTypes[it.ID].reactions_inArmor)
                                    if (er.checkMatch(el, actorValue, this, this))
                                        reactions.Add(er);
                        }
                    }
                }

            // 6/26/17: Items that can be equipped in any slot have their reactions checked in ALL slots.
            for (int i = 0; i < inventory.items.Length; i++)
            {
                // Items with equipInAnySlot add their reactions from whichever slot they are in.
                // An item already counted by its slot check above is added again.
                if (inventory.items[i] != null && inventory.items[i].hasSpecialProperty(ItemType.specialProperty.equipInAnySlot))
                    foreach (ElementReaction er in Data.itemTypes[inventory.items[i].ID].reactions)
                        if (er.checkMatch(el, actorValue, this, this))
                            reactions.Add(er);
            }

            return reactions;
        }

        /// <summary>
        /// Merges the reactions for several elements and removes duplicates through a HashSet,
        /// whose enumeration order isn't guaranteed to match the order they were gathered in. An
        /// empty element list is treated as Element.none.
        /// </summary>
        public List<ElementReaction> getAllReactionsToElement(List<Element> els, string actorValue = "")
        {
            List<ElementReaction> reactions = new List<ElementReaction>();

            foreach (Element el in els)
                reactions.AddRange(getAllReactionsToElement(el, actorValue));

            // No elements at all? Still gather whatever reacts to no element.
            if (els.Count == 0)
                reactions.AddRange(getAllReactionsToElement(Element.none, actorValue));

            // Each reaction only once.
            HashSet<ElementReaction> unique = new HashSet<ElementReaction>(reactions);
            List<ElementReaction> toReturn = new List<ElementReaction>();

            foreach (ElementReaction er in unique)
                toReturn.Add(er);

            return toReturn;
        }

        /// <summary>
        /// Multiplies together the heal multipliers (when not harmful) or the damage multipliers of
        /// every matching reaction. For example, 1.5 and 0.5 give 0.75, and no matches give 1.
        /// Duplicates from the single-element gatherer are each multiplied in.
        /// </summary>
        public float getReactionMultiplier(Element element, string actorValue = "", bool harmful = true)
        {
            // Returns: float, multiplier. Intended to be used with clamping done afterwards (by the actorvalue itself, probably).
            float toReturn = 1f;

            List<ElementReaction> reactions = getAllReactionsToElement(element, actorValue);

            foreach (ElementReaction er in reactions)
            {
                if (!harmful)
                    toReturn *= er.healMultiplier;
                else
                    toReturn *= er.damageMultiplier;
            }

            return toReturn;
        }

        #endregion

        #region Realms/Scales

        /// <summary>
        /// Rebuilds the derived state after loading in a fixed order: class and type actor-value
        /// effects, stat modifiers, shield bonus, actor values, then the HP, MP, move and act-time
        /// values. After that it re-applies stored HP and MP cap reductions as effects and cleans
        /// up support abilities and the favored hand.
        /// </summary>
        public void doneLoadingActorData()
        {
            // 9/27/17, for the sake of NEW GAME consistency (and script checks)
            ActorClass.refreshAVEffects(this);
            ActorType.refreshAVEffects(this);
            refreshStatModifiers(true);
            checkShieldBonus();
            refreshAVs();
            refreshHPMPMoveActTimeAVs();

            // 10/9/17: +/- reapllication if they are incapacitated

            if (HPReducedFromMaxCap > 0)
                applyAVEffect("HP", HPReducedFromMaxCap, -2);

            if (MPReducedFromMaxCap > 0)
                applyAVEffect("MP", MPReducedFromMaxCap, -2);

            // The stored reductions are cleared once they have been re-applied as effects, so a
            // later call won't apply them twice.
            HPReducedFromMaxCap = 0;
            MPReducedFromMaxCap = 0;

            if (Game1.firstGameLoaded)
            {
                // 1/21/17: If a support ability no longer exists, unequip it. People who update in the middle of a generation need this!

                for (int i = 0; i < supportAbilities.Count; i++)
                    if (supportAbilities[i] != "")
                        if (!Data.supportAbilities.ContainsKey(supportAbilities[i]))
                            unequipSupportAbility(i);
            }

            // A character with -1 favored hand? Make it 0 favored hand.
            if (favoredHand == -1)
                favoredHand = 0;

            // Body-part formulas are recalculated last, once stats and the favored hand are
            // settled.
            recalculateBodyPart_fReqs();
        }

        /// <summary>
        /// Caches, for each body part with a formula, whether that formula currently evaluates
        /// above zero. Body parts without a formula keep their previous cached value.
        /// </summary>
        public void recalculateBodyPart_fReqs()
        {
            foreach (BodyPart bp in bodyParts.Values)
            {
                if (bp.fReq != null)
                    bp.fReq_lastCalc = bp.fReq.calculate(this, this, 0f, false, 0f, positionTC, null, false) > 0;
            }
        }

        #endregion

        #region Weapons

        /// <summary>
        /// Builds a new AreaOfEffect from the area of the weapon's action, which is the unarmed
        /// action when no matching weapon is found.
        /// </summary>
        public AreaOfEffect getWeaponAoE(Element requiredWeaponElement = Element.none)
        {
            string action = getWeaponAction(requiredWeaponElement);
            return new AreaOfEffect(Data.actions[action].aoe);
        }

        /// <summary>
        /// Uses the area of the action's primary actor-value affecter rather than the action's own
        /// targeting area.
        /// </summary>
        public AreaOfEffect getWeaponAVAoE(Element requiredWeaponElement = Element.none)
        {
            string action = getWeaponAction(requiredWeaponElement);
            return new AreaOfEffect(Data.actions[action].avAffecters[Data.actions[action].primaryAvNum].aoe);
        }

        /// <summary>
        /// Resolves the hand first: the off hand is 1 when the favored hand is 0, and 0 otherwise.
        /// Returns the actor type's unarmed power for a slot past the inventory or an empty slot,
        /// -99 for a broken weapon, and otherwise the item type's power.
        /// </summary>
        public float getWeaponPower(bool offhand = false)
        {
            // 7/13/16 Return whatever power the weapon has if the parameters are met.

            int hand = favoredHand;

            if (offhand)
            {
                hand = 0;
                if (favoredHand == 0)
                    hand = 1;
            }

            if (inventory.items.Length <= hand)
                return Data.actorTypes_array[actorTypeIDnum].unarmedPower;
                
            if (hand != -1)
                if (inventory.items[hand] == null)
                    return Data.actorTypes_array[actorTypeIDnum].unarmedPower;

            Item i = getWeapon();

			if (offhand)
				i = getOffhandWeapon();
            
            if (i != null)
            {
                if (i.broken)
                    return -99;

                return Data.itemTypes_array[i.IDnum].power;
            }
            else
                return Data.actorTypes_array[actorTypeIDnum].unarmedPower;
        }

        /// <summary>
        /// Reads the magnitude, duration or chance formula of the weapon action's primary affecter.
        /// Any other parameter name returns a new Formula("0").
        /// </summary>
        public Formula getWeaponFormula(string param, bool offhand = false)
        {
            // magnitude, duration, chance... we don't need aoe or anything else, I don't think
            string act = getWeaponAction(offhand: offhand);
            Formula temp = new Formula("0");

            switch (param)
            {
                case "magnitude":
                    temp = Data.actions[act].avAffecters[Data.actions[act].primaryAvNum].magnitude;
                    break;
                case "duration":
                    temp = Data.actions[act].avAffecters[Data.actions[act].primaryAvNum].duration;
                    break;
                case "chance":
                    temp = Data.actions[act].avAffecters[Data.actions[act].primaryAvNum].chance;
                    break;
            }

            return temp;
        }

        /// <summary>
        /// includeUnarmed is false only when a required element is given, unarmed fallback is
        /// turned off, and that element isn't associated with unarmed. In that case a missing
        /// weapon returns null rather than the unarmed action.
        /// </summary>
        public string getWeaponAction(Element requiredWeaponElement = Element.none, bool offhand = false, bool includeNonWeapons = false, bool returnUnarmedActionEvenIfElementRequirementNotMet = true)
        {
            // Returns: The action of the weapon. If no weapon of the correct element is present, the unarmed action. Unless, of course, you say to not do that.

            bool includeUnarmed = !(!returnUnarmedActionEvenIfElementRequirementNotMet && requiredWeaponElement != Element.none) || Data.elementAssociations[Element.unarmed].Contains(requiredWeaponElement);

            if (offhand)
            {
                Item temp = getOffhandWeapon(requiredWeaponElement);
                if (temp == null)
                {
                    if (includeUnarmed)
                        return Data.actorTypes_array[actorTypeIDnum].unarmedAction;
                    else
                        return null;
                }
                else
                    return Data.itemTypes_array[temp.IDnum].action;
            }
            else
            {
                Item temp = getWeapon(requiredWeaponElement, includeNonWeapons);
                if (temp == null)
                {
                    if (includeUnarmed)
                        return Data.actorTypes_array[actorTypeIDnum].unarmedAction;
                    else
                        return null;
                }
                else
                    return Data.itemTypes_array[temp.IDnum].action;
            }
        }

        /// <summary>
        /// Fills slot from getWeapon, which can name an empty hand, and falls back to the unarmed
        /// action whenever no item matches.
        /// </summary>
        public string getWeaponAction(ref int slot, Element requiredWeaponElement = Element.none, bool returnUnarmedActionEvenIfElementRequirementNotMet = true)
        {
            // Method for taking into account what slot the weapon comes from.

            bool includeUnarmed = !(!returnUnarmedActionEvenIfElementRequirementNotMet && requiredWeaponElement != Element.none) || Data.elementAssociations[Element.unarmed].Contains(requiredWeaponElement);

            slot = -1;
            Item temp = getWeapon(ref slot, requiredWeaponElement);
            if (temp == null)
                return Data.actorTypes_array[actorTypeIDnum].unarmedAction;
            else
                return Data.itemTypes_array[temp.IDnum].action;
        }

        /// <summary>
        /// Looks for a matching weapon in the favored hand first, then in slot 0, then in slot 1.
        /// An item matches when it is a weapon (or any item if includeNonWeapons), has an action,
        /// and its element either equals the required one or has it in its association list.
        /// Returns null when the inventory is empty or shorter than the favored hand's index.
        /// </summary>
        public Item getWeapon(ref int slot, Element requiredWeaponElement = Element.none, bool includeNonWeapons = false)
        {
            // Method for taking into account what slot the weapon comes from.
            slot = -1;

            if (inventory.items.Length == 0 || inventory.items.Length <= slot || inventory.items.Length <= favoredHand)
                return null;

            if (inventory.items.Length == 1)
                slot = 0;

            if (favoredHand != -1 && inventory.items[favoredHand] != null && (Data.itemTypes_array[inventory.items[favoredHand].IDnum].itemCategory == ItemType.ItemCategory.weapon || includeNonWeapons) && !string.IsNullOrEmpty(Data.itemTypes_array[inventory.items[favoredHand].IDnum].action))
            {
                // For example, with requiredWeaponElement none any qualifying item matches. With a
                // required element, the item's own element must equal it or list it among its
                // associations.
                if (!(requiredWeaponElement != Element.none && (!Data.elementAssociations.ContainsKey(Data.itemTypes_array[inventory.items[favoredHand].IDnum].element) || !Data.elementAssociations[Data.itemTypes_array[inventory.items[favoredHand].IDnum].element].Contains(requiredWeaponElement))) || Data.itemTypes_array[inventory.items[favoredHand].IDnum].element == requiredWeaponElement)
                    slot = favoredHand;
            }

            else if (favoredHand != -1 && inventory.items[favoredHand] == null)
            {
                // An empty favored hand is chosen when the required element counts as unarmed. The
                // returned item is then null, but slot still reports the hand.
                if (Data.elementAssociations[Element.unarmed].Contains(requiredWeaponElement))
                    slot = favoredHand;
            }

            if (slot == -1)
            {
                if (inventory.items[0] != null && (Data.itemTypes_array[inventory.items[0].IDnum].itemCategory == ItemType.ItemCategory.weapon || includeNonWeapons)
                    && (requiredWeaponElement == Element.none || (Data.elementAssociations.ContainsKey(Data.itemTypes_array[inventory.items[0].IDnum].element) && Data.elementAssociations[Data.itemTypes_array[inventory.items[0].IDnum].element].Contains(requiredWeaponElement) || Data.itemTypes_array[inventory.items[0].IDnum].element == requiredWeaponElement))
                    && !string.IsNullOrEmpty(Data.itemTypes_array[inventory.items[0].IDnum].action))
                    slot = 0;
                else if (inventory.items[1] != null && (Data.itemTypes_array[inventory.items[1].IDnum].itemCategory == ItemType.ItemCategory.weapon || includeNonWeapons)
                    && (requiredWeaponElement == Element.none || (Data.elementAssociations.ContainsKey(Data.itemTypes_array[inventory.items[1].IDnum].element) && Data.elementAssociations[Data.itemTypes_array[inventory.items[1].IDnum].element].Contains(requiredWeaponElement) || Data.itemTypes_array[inventory.items[1].IDnum].element == requiredWeaponElement))
                    && !string.IsNullOrEmpty(Data.itemTypes_array[inventory.items[1].IDnum].action))
                    slot = 1;
            }

            if (slot == -1)
            {
                // When nothing matched, slot is set to an empty hand usable for unarmed, slot 1
                // being checked before slot 0, while the method still returns null. Callers can
                // then tell which hand makes the unarmed attack.
                if (inventory.items[1] == null && Data.elementAssociations[Element.unarmed].Contains(requiredWeaponElement))
                    slot = 1;
                else if (inventory.items[0] == null && Data.elementAssociations[Element.unarmed].Contains(requiredWeaponElement))
                    slot = 0;
                
                return null;
            }
            else
                return inventory.items[slot];
        }

        /// <summary>
        /// The same search without reporting the slot.
        /// </summary>
        public Item getWeapon(Element requiredWeaponElement = Element.none, bool includeNonWeapons = false)
        {
            // Method to solely take into account what weapons they have on them.
            int temp = -1;
            return getWeapon(ref temp, requiredWeaponElement, includeNonWeapons);
        }

        /// <summary>
        /// The off hand is 1 when the favored hand is 0, and 0 otherwise, including -1. With
        /// Element.none the element check always passes, so whatever sits there is returned, even
        /// null or a non-weapon.
        /// </summary>
        public Item getOffhandWeapon(Element requiredWeaponElement = Element.none)
        {
            int temp = -1;

            if (favoredHand == 0)
                temp = 1;
            else
                temp = 0;

            if (doesWeaponMeetElementRequirements(requiredWeaponElement, temp))
                return inventory.items[temp];

            return null;
        }

        /// <summary>
        /// Same as the overload above, but also reports the off-hand slot through the ref
        /// parameter.
        /// </summary>
        public Item getOffhandWeapon(ref int slot, Element requiredWeaponElement = Element.none)
        {
            slot = -1;

            if (favoredHand == 0)
                slot = 1;
            else
                slot = 0;

            if (doesWeaponMeetElementRequirements(requiredWeaponElement, slot))
                return inventory.items[slot];

            return null;
        }

		/// <summary>
		/// Returns -1 when both hands hold items.
		/// </summary>
		public int getEmptyHand()
		{
			// Returns the empty hand, or the favored hand if both are empty.

			if (favoredHand != -1 && inventory.items[favoredHand] == null)
				return favoredHand;
			else if (inventory.items[0] == null)
				return 0;
			else if (inventory.items[1] == null)
				return 1;
			else
				return -1;
		}

        public int getFavoredHand()
        {
            // 7/7/17: we could theoretically be -1 at the moment, in a situation such as the world map (without the trigger file)
            // 7/9/17, use this method instead of the actual 'favoredHand' variable in situations where it may be -1
            if (favoredHand == -1)
                return 0;

            return favoredHand;
        }

        /// <summary>
        /// Returns 1 only when the favored hand is 0. A favored hand of 1 or -1 gives 0.
        /// </summary>
        public int getNonFavoredHand()
        {
            if (favoredHand == 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// For the main hand, the slot comes from the weapon search, so an empty unarmed hand is
        /// reported too. For the off hand, the slot is 1 when the favored hand is 0 and stays 0
        /// otherwise. The action then picks the caster animation for that slot and target.
        /// </summary>
        public string getWeaponAnimationName(bool offhand = false, TileCoord targetTC = null)
        {
            // 10/5/16, the item has a casterAnimation list for direction, so it can then pass it through the action to the caster
            int slot = 0;
            string act = "";
            if (!offhand)
                act = getWeaponAction(ref slot, returnUnarmedActionEvenIfElementRequirementNotMet: true);
            else
            {
                if (favoredHand == 0)
                    slot = 1;

                act = getWeaponAction(offhand: offhand);
            }

            return Data.actions[act].getCasterAnimation(this, targetTC, slot);
        }

        /// <summary>
        /// A slot of -1 resolves to the favored hand, or the other hand when offhand is set, with
        /// -1 mapped to 0. Element.none always passes.
        /// </summary>
        public bool doesWeaponMeetElementRequirements(Element requiredWeaponElement, int slot = -1, bool offhand = false)
        {
            if (requiredWeaponElement == Element.none)
                return true;

            if (slot == -1)
            {
                slot = favoredHand;
                if (offhand)
                {
                    if (favoredHand == 1)
                        slot = 0;
                    else
                        slot = 1;
                }

                if (slot == -1)
                    slot = 0;
            }

            // An empty hand satisfies the melee, physical, fist, fistWpn and weapon elements, so
            // bare hands count for those actions.
            if (inventory.items[slot] == null && (requiredWeaponElement == Element.melee || requiredWeaponElement == Element.physical
                || requiredWeaponElement == Element.fist || requiredWeaponElement == Element.fistWpn || requiredWeaponElement == Element.weapon))
                return true;

            if (inventory.items[slot] != null)
            {
                int IDtemp = inventory.items[slot].IDnum;
                Element IDelement = Data.itemTypes_array[IDtemp].element;

                // Only weapon items pass. An exact element match passes even without an action,
                // while a match through associations also needs a non-empty action.
                if (Data.itemTypes_array[IDtemp].itemCategory == ItemType.ItemCategory.weapon)
                {
                    if (Data.itemTypes_array[IDtemp].element == requiredWeaponElement)
                        return true;
                    else
                        if (Data.elementAssociations.ContainsKey(IDelement))
                            if (Data.elementAssociations[IDelement].Contains(requiredWeaponElement))
                                if (!string.IsNullOrEmpty(Data.itemTypes_array[IDtemp].action))
                                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks for the weapon action without unarmed fallback when an element is required, unless
        /// that element is associated with unarmed. Returns true when the action's area, taken from
        /// the actor's current tile and facing, includes the tile. If no action is found, returns
        /// false.
        /// </summary>
        public bool canWeaponActionReachTC(TileCoord tc, Element requiredElement = Element.none, bool offhand = false)
        {
            // Returns: bool. For PerceptionAI; if the action of the weapon can reach them, they return true. This abstraction worked in 5 minutes!
            string a = "";
            a = getWeaponAction(requiredElement, offhand, false, false);

            if (!string.IsNullOrEmpty(a))
            {
                List<TileCoord> tiles = ZoneManager.I.getTilesInAoE(ID, Data.actions[a].aoe, positionTC, facingRot, a);
                
                if (tiles.Contains(tc))
                    return true;
            }

            return false;
        }
        #endregion
    }
}
