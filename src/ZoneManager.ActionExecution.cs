/*
 * Runs actions in the zone. It checks the caster, then either runs the action now or queues it in
 * actionsToBeExecuted until earlier animations finish. It queues the visual effects, handles the
 * swap, removal and echo-cast properties, and turns every affected tile into a TileAffecterTimer
 * that starts after a computed delay. In turn-based mode the shared field delayUntilNextAction
 * paces actions: effect durations and the caster's busy time raise it, and a later request waits
 * while it is above zero unless forced. tryAction checks whether an action can be used before it
 * runs and, when asked, pays its MP, item, ammo and charge costs. The file also has counters over
 * the queues, and helpers that make nearby actors turn toward a tile or noise.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Execute an action targeting a list of tiles.
        /// </summary>
        /// <param name="caster">Caster actor. Orientation is where caster is facing.</param>
        /// <param name="actionID">ID of action to execute.</param>
        /// <param name="target">List of tileCoords to target.</param>
        /// <param name="applyVisuals">Show action's visual effects, e.g animations, movement, particle effects.</param>
        /// <param name="itemToUse">The item that contains this action if the action is used by an item (i.e. Weapons).</param>
        /// <param name="forceExecuteNow">Execute immediately, or delay to sync with other actions?</param>
        /// <param name="rank">Manually set the action's rank (level) rather than using the caster's level, i.e. When the Caster is dead.</param>
        public void executeAction(Actor caster, string actionID, List<TileCoord> target, bool applyVisuals = true,
            Item itemToUse = null, bool forceExecuteNow = false, float rank = 0)
        {
            // The mode is read once at the start, so every later realtime check in this call sees
            // the same answer even if a step below changes the mode.
            bool realtimeBefore = Game1.currentGameState.isItRealtimeMode();

            // An empty action ID does nothing and returns before the action table is read.
            if (actionID == "")
                return;

            // Data.actions is indexed directly with the ID; only the empty ID is screened out
            // above.
            Action action = Data.actions[actionID];

            // The caster must still be registered in the zone under its ID. State changes below go
            // through getActor(caster.ID), not through the passed reference.
            if (caster == null || getActor(caster.ID) == null)
                return;

            // The charge time uses the caster's actor value stored under the action ID as its
            // rank. It decides the incapacitated check below and whether the caster reacts with
            // actionTaken.
            int chargeTime = (int)action.chargeTime.calculate(caster, null, caster.getActorValue(actionID),
                false, 0, null, null, false);

            //don't even bother executing the ability if actor is incapacitated and ability requires being able to act and action isn't instant
            if (!getActor(caster.ID).isAbleToAct() && !action.special.Contains(Action.specialProperty.usableEvenWhenCantAct) && (chargeTime <= 0 ||
                action.special.Contains(Action.specialProperty.requiresCharging) && action.special.Contains(Action.specialProperty.requiresCasting)))
                return;

            // The action's formula requirement is checked against the first target, so target must
            // hold at least one tile. Any result at or below zero cancels the action silently.
            if (action.fReq.calculate(caster, caster, rank, false, 0, target[0], null, false) <= 0)
                return;

            if (action.casterAnimation == "") //InstaActions like knockback shouldn't bother delaying between other actions
                forceExecuteNow = true;

            if (!realtimeBefore && delayUntilNextAction > 0 && !forceExecuteNow) //delay until next action so that actions can happen in sync with other's movements/FX
            {
                // Deferred path: the request is saved as an ActionExecution and later replayed
                // through executeAction(ActionExecution), which always passes forceExecuteNow as
                // false.
                actionsToBeExecuted.Add(new ActionExecution(ref itemToUse, caster, actionID, target,
                    applyVisuals, false, true));
            }
            else
            {
                // When this flag is true, this action's effect durations and the caster's busy
                // time push back delayUntilNextAction, so later actions wait for this one.
                bool delayFurtherActions = true;

                if (action.special.Contains(Action.specialProperty.dontDelayOtherActions))
                    delayFurtherActions = false;

                // Actions with no caster animation are already forced to run now above, and here
                // they also stop pacing the actions after them.
                if (action.casterAnimation == "")
                    delayFurtherActions = false;

                // Any negative leftover is clamped to zero so the Math.Max updates below start
                // from a value of at least zero.
                delayUntilNextAction = Math.Max(delayUntilNextAction, 0);

                float delayFX = 0;

                // A cooldown formula written exactly as "0" is not evaluated at all. Any other
                // formula uses the same rank source as the charge time.
                if (action.cooldown.formulaString != "0")
                {
                    int cooldownTime = (int)action.cooldown.calculate(caster, null, caster.getActorValue(actionID),
                        false, 0, null, null, false);

                    // The cooldown effect is stored under the action ID. tryAction rejects the
                    // action while getActorValueFromSource("cooldown", actionID) is above zero.
                    if (cooldownTime > 0)
                        getActor(caster.ID).applyAVEffect(actionID, "cooldown", 1, cooldownTime, true);
                }

                //-------------------------- JUICE --------------------------

                if (!actorReactionsThisTurn.ContainsKey(caster.ID) || !actorReactionsThisTurn[caster.ID].Contains(actionID))
                    if (getCurrentActor() != null && (getCurrentActor().ID == caster.ID || chargeTime > 0))
                        if (!action.special.Contains(Action.specialProperty.usableEvenWhenCantAct))
                            getActor(caster.ID).react(Element.actionTaken, "", getActor(caster.ID));

                //FX on target trigger
                if (applyVisuals)
                {
                    // These two flags control how the effect chain is drawn across several
                    // targets. They are read once, before the loops.
                    bool previousTargetIsOriginOfFX = action.special.Contains(Action.specialProperty.FXOnTargetUsesPreviousTargetAsOrigin);
                    bool dontShowFXOnTargetIfOriginIsCaster = action.special.Contains(Action.specialProperty.FXOnTargetDoesntShowIfOriginIsCaster);

                    // The effect origin starts at the caster's height-adjusted position. With the
                    // previous-target flag it is moved to the prior target for every target after
                    // the first.
                    Vector2 origin = adjForHeight(caster.position);
                    // colorNum indexes FXOnTargetTime and FXOnTargetColor in step with FXOnTarget,
                    // so both lists need an entry for each effect name.
                    int colorNum = 0;
                    foreach (string effect in action.FXOnTarget)
                    {
                        float effectTime = 0;

                        // A time of -1 means no fixed start, so the effect starts at 0.
                        if (action.FXOnTargetTime[colorNum] != -1)
                            effectTime = action.FXOnTargetTime[colorNum];

                        string fxName = effect;

                        // Both weapon action IDs are fetched for the placeholder names below;
                        // passing true selects the offhand weapon's action.
                        string weaponAction = caster.getWeaponAction();
                        string weaponAction2 = caster.getWeaponAction(Element.none, true);

                        // The placeholders "weaponFX" and "weaponFX2" become the first on-target
                        // effect of the main or offhand weapon action, and "weaponThrowFX" becomes
                        // "throw_" plus the weapon's ID. For a weapon whose ID is "spear", the
                        // name is "throw_spear". If the weapon action lists no effects, the
                        // placeholder name is queued unchanged.
                        if (effect == "weaponFX" && Data.actions[weaponAction].FXOnTarget.Count > 0)
                            fxName = Data.actions[weaponAction].FXOnTarget[0];
                        else if (effect == "weaponFX2" && Data.actions[weaponAction2].FXOnTarget.Count > 0)
                            fxName = Data.actions[weaponAction2].FXOnTarget[0];
                        else if (effect == "weaponThrowFX" && caster.getWeapon(Element.none) != null)
                            fxName = "throw_" + caster.getWeapon(Element.none).ID;

                        // When the item in use sits in inventory slot 1, "1" is appended, so an
                        // effect "slash" is queued as "slash1".
                        if (action.FXChangesWithWeaponHand)
                            if (caster.inventory.getItem(1) == itemToUse)
                                fxName += "1";

                        // targetNum restarts at zero for each effect name, so the chain and skip
                        // rules below apply again to every effect.
                        int targetNum = 0;
                        foreach (TileCoord trgt in target)
                        {
                            // The rotation defaults to the caster's facing. With
                            // treatOriginRotAsDirectionFromCasterToTarget it becomes the rotation
                            // of the offset from the caster to this target.
                            float directionRot = caster.facingRot;

                            if (action.special.Contains(Action.specialProperty.treatOriginRotAsDirectionFromCasterToTarget))
                                directionRot = TileCoord.getFacingRotOfTileCoord(trgt - caster.positionTC, !action.roundFacingTo90);

                            // Chained effects: with targets A, B and C, the effects are drawn from
                            // the caster to A, from A to B, and from B to C.
                            if (previousTargetIsOriginOfFX)
                                if (targetNum > 0)
                                    origin = adjForHeight(target[targetNum - 1].ToVector2());

                            // The first target is skipped entirely, so the same A, B, C chain
                            // shows only A to B and B to C. The counter still rises before
                            // continue so that target[targetNum - 1] keeps pointing at the right
                            // tile.
                            if (dontShowFXOnTargetIfOriginIsCaster)
                                if (targetNum == 0)
                                {
                                    targetNum++;
                                    continue;
                                }

                            // effectTime is the start delay, so all targets of one effect name
                            // start together.
                            Camera.addFXtoQueue(fxName, action.FXOnTargetColor[colorNum], adjForHeight(trgt),
                                origin, directionRot, 0, 1, Vector2.Zero, Vector2.Zero, 1, effectTime);

                            targetNum++;
                        }

                        // Colors and times are chosen per effect name, not per target.
                        colorNum++;

                        //-------------------------- GAMEPLAY --------------------------

                        delayFX += Data.getFXDuration(fxName, true, caster.positionTC, target[0]);

                        // In turn-based mode, delayUntilNextAction is raised to at least this
                        // effect's duration, measured from the caster to the first target, plus
                        // 0.1 s. A 0.6 s effect gives at least 0.7.
                        if (!realtimeBefore)
                            if (delayFurtherActions)
                                delayUntilNextAction = Math.Max(delayUntilNextAction,
                                    Data.getFXDuration(fxName, false, caster.positionTC, target[0]) + 0.1f);
                    }
                }

                //FX on target ends

                //-------------------------- AV AFFECTERS --------------------------

                //roll dice
                List<float> chanceRandom = new List<float>();

                // Fifty random rolls are drawn once and shared by every affected tile. Each
                // castAvAffecter call hands them out in order from index 0 and wraps after 50, so
                // the 51st tile reuses the first roll, and different affecters on the same tile
                // index get the same roll.
                for (int i = 0; i < 50; i++)
                    chanceRandom.Add(Data.rollRandomChance());

                //swap caster with target
                if (action.special.Contains(Action.specialProperty.swapCasterWithTarget))
                {
                    // Moving abilities make the caster react with moveAbilUsed before any
                    // repositioning.
                    caster.react(Element.moveAbilUsed);

                    // Every actor on the target tile is moved to the caster's tile, one at a time,
                    // until getActorAt finds nobody left there.
                    while (getActorAt(target[0]) != null)
                    {
                        repositionActor(getActorAt(target[0]), getActor(caster.ID).positionTC, true);
                    }

                    // The caster moves last, so it is not caught by the loop above.
                    repositionActor(getActor(caster.ID), target[0], true);
                }

                // The delayed variant moves nothing now. It starts a 0.1 s UI timer instead:
                // "swapActors" if the tile is occupied, or "moveActor" with the target's X and Y
                // if it is empty.
                if (action.special.Contains(Action.specialProperty.swapCasterWithTarget_delay))
                {
                    caster.react(Element.moveAbilUsed);

                    if (getActorAt(target[0]) != null)
                        UI.UIManager.I.timer(0.1f, "swapActors", getActorAt(target[0]).ID, -1, caster.ID);
                    else
                        UI.UIManager.I.timer(0.1f, "moveActor", "", target[0].X, caster.ID, target[0].Y);
                }

                // Both actor lists are read before anyone moves. Without that, the actors just
                // placed on target[0] would be moved straight back. With fewer than two targets
                // nothing happens.
                if (action.special.Contains(Action.specialProperty.swapTargetWithTarget))
                {
                    if (target.Count > 1)
                    {
                        List<Actor> actors0 = getActorsAt(target[0], "");
                        List<Actor> actors1 = getActorsAt(target[1], "");

                        foreach (Actor a in actors1)
                            repositionActor(a, target[0], true);

                        foreach (Actor a in actors0)
                            repositionActor(a, target[1], true);
                    }
                }

                // Instead of teleporting, each occupant gets a movement vector toward the other
                // tile and ignores collisions for that vector's length. Tiles three apart give a
                // movement of length 3 and a timer of 3.
                if (action.special.Contains(Action.specialProperty.swapTargetWithTarget_movement))
                {
                    Actor trg = getActorAt(target[0]);

                    if (target.Count > 1)
                    {
                        Actor trg2 = getActorAt(target[1]);

                        if (trg != null)
                        {
                            trg.movement = target[1].ToVector2() - trg.position;
                            trg.ignoreCollisionsTimer = trg.movement.Length();
                        }

                        if (trg2 != null)
                        {
                            trg2.movement = target[0].ToVector2() - trg2.position;
                            trg2.ignoreCollisionsTimer = trg2.movement.Length();
                        }
                    }
                }

                // Both removal properties share the steps below; only removeCaster_XP also grants
                // experience.
                if (action.special.Contains(Action.specialProperty.removeCaster) || action.special.Contains(Action.specialProperty.removeCaster_XP))
                {
                    if (action.special.Contains(Action.specialProperty.removeCaster_XP))
                    {

                        // XP is granted only for a hostile, non-controllable actor that still
                        // gives XP. givesXP is then cleared, so a second removal cannot pay again.
                        if (caster.givesXP && caster.hostile && !caster.controllable)
                        {
                            // party_awardXP can raise delayXP through ref from its 0.2 start. The
                            // result holds back the next action, so it waits for the XP display.
                            float delayXP = 0.2f;

                            party_awardXP(caster.getHowMuchXPIAmWorth(), ref delayXP);

                            //UI
                            delayUntilNextAction = Math.Max(delayUntilNextAction, delayXP);
                            caster.givesXP = false;
                        }
                    }

                    // A party member that is removed is recorded in partyActors_missing rather
                    // than simply dropped.
                    if (Game1.currentGameState.partyActors.Contains(caster))
                        Game1.currentGameState.partyActors_missing.Add(caster);

                    // Loot drops on the caster's tile only for a non-controllable, lootable
                    // caster, and only when the action asks for it.
                    if (action.special.Contains(Action.specialProperty.whenRemovingCaster_dropEnemyLoot))
                        if (!caster.controllable && caster.canLootCorpse)
                            addItems(caster.dropInventory(), caster.positionTC);

                    // The removal effect is drawn a quarter tile up and left of the caster's
                    // position, unless the action turns it off.
                    if (!action.special.Contains(Action.specialProperty.whenRemovingCaster_dontPlayFX))
                        Camera.addFXtoQueue("actor_removed", caster.position - (Vector2.One * 0.25f), caster.ID, "White");

                    //remove caster after a bit to compensate for enemy spells removing the caster before the effect being drawn
                    Tasker.addTask(new Task("removeActor,False,False," + caster.ID, 0.1f));
                }

                //echo cast system
                bool applyWeaponBuffs = action.applyWeaponBuffs;

                // Echo cast: while the caster holds echoCast, the action is scheduled to run again
                // on the same targets. With echoCast 3, one stack is used here and 2 carry over as
                // echoCast_focus.
                if (caster != null)
                    if (action.canBeEchoCast)
                        if (caster.getActorValue("echoCast", true) > 0)
                        {
                            // The effects are applied to the zone's registered actor, not to the
                            // caller's reference.
                            Actor casterEC = getActor(caster.ID);

                            casterEC.applyAVEffect("casting", 1, 20);

                            if (casterEC.getActorValue("echoCast", true) > 1)
                                casterEC.applyAVEffect("echoCast_focus", caster.getActorValue("echoCast", true) - 1, 21);

                            casterEC.react(Element.any, "echoCast_focus", casterEC);
                            casterEC.react(Element.any, "casting", casterEC);

                            // echoCast is removed right after the effect is scheduled. The
                            // remaining count lives only in echoCast_focus.
                            casterEC.removeAVEffect("", true, "echoCast");

                            // The repeat is built with the caster, the action ID and the same
                            // targets but no item, and is queued on the zone's actTimers rather
                            // than in actionsToBeExecuted.
                            ActionExecution exe = new ActionExecution(casterEC, action.ID, target,
                                applyVisuals, true, true);
                            z.actTimers.Add(new ActTimer(exe, 20, z.getUnusedActTimerIDNum()));
                        }

                //FX on tile starts

                //setup fx origin first
                TileCoord fxOrigin = null;

                // The origin is set one step back from the first target, away from the second.
                // With target[0] at (5,5), target[1] at (7,5) and directionTo giving (1,0), the
                // origin is (4,5). With a single target, the target itself is used.
                if (action.special.Contains(Action.specialProperty.useFirstTargetToSecondTargetAsOrigin))
                {
                    if (target.Count > 1)
                        fxOrigin = target[0] - target[0].directionTo(target[1]);
                    else
                        fxOrigin = target[0];
                }

                // This counter backs the rules that treat the first target differently from the
                // rest.
                int targetNumTot = 0;
                //apply avAffecters to target tiles
                foreach (TileCoord trgt in target)
                {
                    foreach (ActorValueAffecter avAffecter in action.avAffecters)
                    {
                        // Affecters marked for evaluation only are skipped here and have no effect
                        // when the action runs.
                        if (avAffecter.forActEvalPurposesOnly)
                        {

                        }
                        else if (avAffecter.weaponAvAffecter)
                        {
                            // A weapon affecter replaces the action's own applyWeaponBuffs
                            // setting. The last one met wins, for this target and all later ones.
                            applyWeaponBuffs = avAffecter.weaponAvAffecter_applyBuffs;

                            //get 2nd part of weapon's action if we're monster moves, as per weaponAvAffecter_useOffhand
                            string weaponAction = caster.getWeaponAction(Element.none, avAffecter.weaponAvAffecter_useOffhand);

                            //do weapon action's avAffecters instead
                            int weaponAvAffecterNum = 0;
                            // Only the weapon action's affecters marked addAsWeaponAvAffecter are
                            // cast. Each one's index is compared with that action's primaryAvNum.
                            foreach (ActorValueAffecter av in Data.actions[weaponAction].avAffecters)
                            {
                                if (av.addAsWeaponAvAffecter)
                                {
                                    // The weapon's primary affecter is merged with the placeholder
                                    // affecter. The others keep their own settings but take this
                                    // action's primary AoE, unless inheritance is turned off.
                                    if (weaponAvAffecterNum == Data.actions[weaponAction].primaryAvNum)
                                        castAvAffecter(new ActorValueAffecter(av, avAffecter), actionID, caster, trgt, applyVisuals, ref delayFX,
                                        chanceRandom, rank, fxOrigin);
                                    else
                                    {
                                        // The AoE is copied through the constructor before it is
                                        // handed to the new affecter.
                                        AreaOfEffect aoe = new AreaOfEffect(action.avAffecters[action.primaryAvNum].aoe);

                                        if (!av.inheritAoEOfActionAddingMeAsWeaponAvAffecter)
                                            aoe = av.aoe;

                                        castAvAffecter(new ActorValueAffecter(av, aoe), actionID,
                                            caster, trgt, applyVisuals, ref delayFX, chanceRandom, rank, fxOrigin);
                                    }
                                }
                                    
                                // The index counts every affecter, skipped ones too, so it stays
                                // aligned with primaryAvNum.
                                weaponAvAffecterNum++;
                            }
                        }
                        else
                            castAvAffecter(avAffecter, actionID, caster, trgt, applyVisuals, ref delayFX, chanceRandom, rank, fxOrigin);
                    }

                    //multiple targets, only do buffs on the first..
                    if (targetNumTot == 0 || !action.special.Contains(Action.specialProperty.onlyApplyBuffsToFirstTarget))
                    {
                        // Weapon buffs are applied for every target that passes the check above.
                        // The first target always passes.
                        if (applyWeaponBuffs)
                            applyBuffsToAction(Element.weaponBuff, caster, trgt, actionID, applyVisuals, ref delayFX, chanceRandom);

                        // onlyAffectFirstTarget leaves the loop after the first target's affecters
                        // and weapon buffs. That target's element buffs are skipped, and no later
                        // target is processed.
                        if (action.special.Contains(Action.specialProperty.onlyAffectFirstTarget))
                            break;

                        // With applyBuffsAtDelay0, element buffs start at delay zero. The
                        // accumulated delay is then restored, so later targets keep their place in
                        // the sequence.
                        float originalDelayFX = delayFX;

                        if (action.special.Contains(Action.specialProperty.applyBuffsAtDelay0))
                            delayFX = 0;

                        // Each listed element applies the caster's buff reactions to that element
                        // on this target.
                        foreach (Element e in action.applyElementBuff)
                            applyBuffsToAction(e, caster, trgt, actionID, applyVisuals, ref delayFX, chanceRandom);

                        // Offhand-only buffs read the reactions of the offhand weapon alone.
                        foreach (Element e in action.applyElementBuff_offhandOnly)
                            applyBuffsToAction_weaponOnly(true, e, caster, trgt, actionID, applyVisuals, ref delayFX, chanceRandom);

                        if (action.special.Contains(Action.specialProperty.applyBuffsAtDelay0))
                            delayFX = originalDelayFX;
                    }
                    //multiple ends

                    targetNumTot++;
                }

                // In turn-based mode, an animated action from an active caster keeps the next
                // action waiting at least until the caster's busyTimer runs out.
                if (!realtimeBefore)
                    if (action.casterAnimation != "" && !caster.incapacitated)
                        if (delayFurtherActions)
                            if (delayUntilNextAction < caster.state.busyTimer)
                                delayUntilNextAction = caster.state.busyTimer;
            }
        }

        /// <summary>
        /// Actor-less overload: the single target is wrapped in a one-element list and passed, with
        /// its origin and rotation, to the list-taking origin overload.
        /// </summary>
        public void executeAction(TileCoord origin, string action, TileCoord target, bool applyVisuals = true, 
            float originRotation = -360,
            float rank = 0)
        {
            // The list exists only to fit the list-based overload's signature.
            List<TileCoord> list = new List<TileCoord>();
            list.Add(target);
            executeAction(origin, action, list, applyVisuals, originRotation, rank);
        }

        /// <summary>
        /// Execute an action targeting 1 tile.
        /// </summary>
        /// <param name="caster">Caster actor. Orientation is where caster is facing.</param>
        /// <param name="target">TileCoord to target.</param>
        /// <param name="applyVisuals">Show action's visual effects, e.g animations, movement, particle effects.</param>
        /// <param name="itemToUse">The item that contains this action if the action is used by an item (i.e. Weapons).</param>
        /// <param name="forceExecuteNow">Execute immediately, or delay to sync with other actions?</param>
        /// <param name="rank">Manually set the action's rank (level) rather than using the caster's level, i.e. When the Caster is dead.</param>
        public void executeAction(Actor caster, string action, TileCoord target, bool applyVisuals = true,
            Item itemToUse = null, bool forceExecuteNow = false, float rank = 0)
        {
            // The single target is wrapped in a list so every actor-based call runs through the
            // one full implementation above.
            List<TileCoord> list = new List<TileCoord>();
            list.Add(target);
            executeAction(caster, action, list, applyVisuals, itemToUse, forceExecuteNow, rank);
        }

        /// <summary>
        /// Applies buffs like weapon, spell combats to the action.
        /// </summary>
        /// <param name="buffType">Values can be weapon or spell?</param>
        void applyBuffsToAction (Element buffType, Actor caster, TileCoord actionTargetTC, string action, 
            bool applyVisuals, 
            ref float delayFX,
            List<float> chanceRandom)
        {
            int casterHand = caster.favoredHand;

            // Every reaction the caster has to buffType is applied. The reactions may come from
            // any of the caster's sources, not only the weapon.
            List<ElementReaction> eReactions = caster.getAllReactionsToElement(buffType);

            foreach (ElementReaction eR in eReactions)
                applyBuffsElementReaction(eR, buffType, caster, actionTargetTC, action, applyVisuals, ref delayFX, chanceRandom); 
        }

        void applyBuffsElementReaction (ElementReaction eR, Element buffType, 
            Actor caster, TileCoord actionTargetTC, string action, bool applyVisuals, 
            ref float delayFX, List<float> chanceRandom)
        {
            // The buff action is looked up from the reaction's action ID. Its AoE, weapon
            // requirement and affecters decide whether and how the buff fires.
            Action buffAction = Data.actions[eR.action];

            // The buff fires only if the attacked tile lies inside the buff action's AoE, measured
            // from the caster's position and facing.
            if (ZoneManager.I.getTilesInAoE(caster.ID, Data.actions[eR.action].aoe, caster.positionTC,
            caster.facingRot, eR.action).Contains(actionTargetTC)) //check if caster is in the weapon's AoE
            {
                //requirement check, so that i.e. laevis bow's inferno still only affects targets if the weapon is in the right hand
                if (caster.doesWeaponMeetElementRequirements(Data.actions[eR.action].requiredWeaponElement,
                -1, Data.actions[eR.action].checkOffhandRequirement))
                {
                    // The class and ID of the action receiving buffs are stored as global
                    // variables before the buff affecters are cast; they are not cleared here.
                    Game1.currentGameState.setGlobalVar("actorClassOfActionApplyingElementBuffs", ActorClass.getActorClassOfAction(action));
                    Game1.currentGameState.setGlobalVar("actionApplyingElementBuffs", action);

                    // Only the affecters marked applyAsBuff are cast. Each is cast at the caster's
                    // current rank in the buff action, since no rank is passed.
                    for (int i = 0; i < buffAction.avAffecters.Count; i++)
                        if (buffAction.avAffecters[i].applyAsBuff)
                            castAvAffecter(Data.actions[eR.action].avAffecters[i], eR.action, caster, actionTargetTC, applyVisuals, 
                                ref delayFX, chanceRandom);

                    // After the buff fires, the caster reacts to the first element associated with
                    // buffType. This happens once per reaction that passed the checks.
                    if (Data.elementAssociations.ContainsKey(buffType))
                        getActor(caster.ID).react(Data.elementAssociations[buffType][0], "");
                }
            }
        }

        /// <summary>
        /// Unlike applyBuffsToAction, only the reactions of one held weapon are used: the main
        /// weapon when offhand is false, the offhand weapon when it is true.
        /// </summary>
        void applyBuffsToAction_weaponOnly(bool offhand, Element buffType, Actor caster, TileCoord actionTargetTC, string action, bool applyVisuals,
            ref float delayFX, List<float> chanceRandom)
        {
            int casterHand = caster.favoredHand;

            List<ElementReaction> reactions = new List<ElementReaction>();

            Item offhandWeapon = null;

            if (!offhand)
                offhandWeapon = caster.getWeapon();
            else
                offhandWeapon = caster.getOffhandWeapon();

            // With no weapon in the chosen hand, the list stays empty and no buff fires.
            if (offhandWeapon != null)
                reactions.AddRange(offhandWeapon.getReactionsTo(buffType));

            foreach (ElementReaction eR in reactions)
                applyBuffsElementReaction(eR, buffType, caster, actionTargetTC, action, applyVisuals, ref delayFX, chanceRandom);
        }

        /// <summary>
        /// Applies an avAffecter to every tile in its AoE around the target.
        /// </summary>
        /// <param name="originOverride">If set, used as origin for directional effects instead of the target.</param>
        void castAvAffecter(ActorValueAffecter avAffecter, string actionID, Actor caster, TileCoord target, bool applyVisuals,
            ref float delayFX,
            List<float> chanceRandom,
            float rank = 0, TileCoord originOverride = null)
        {
            // Both calls inside executeAction already checked the caster; this check also covers
            // the buff path and other callers.
            if (caster == null || getActor(caster.ID) == null)
                return;

            // The incoming delay is saved so it can be restored at the end for affecters that must
            // not push back later ones.
            float delayX = delayFX;

            Action action = Data.actions[actionID];

            // A rank of 0 means "use the caster's actor value for this action", cut to a whole
            // number, so 2.7 becomes 2. A rank of zero therefore cannot be forced through this
            // parameter.
            if (rank == 0)
                rank = (int)caster.getActorValue(action.ID);

            // Affecters above the current rank are skipped; with rank 2, an affecter that needs
            // rank 3 does nothing.
            if (rank < avAffecter.rankRequired)
                return;

            // The affecter's own requirement is checked against the actor on the target tile,
            // which may be null.
            if (avAffecter.fReq != null)
                if (avAffecter.fReq.calculate(caster, getActorAt(target), rank, false, 0, target, null, false) <= 0)
                   return;

            bool realtimeBefore = Game1.currentGameState.isItRealtimeMode();

            Actor casterA = getActor(caster.ID);

            //Affect multiple targets in AOE loop
            int i = 0;
            
            // The caster's facing is the default direction. With the caster-to-target property it
            // becomes that offset's rotation, brought into 0 to 360, so -90 becomes 270.
            float directionRot = casterA.facingRot;
            bool delayFurtherActions = true;

            if (action.special.Contains(Action.specialProperty.dontDelayOtherActions))
                delayFurtherActions = false;

            if (action.special.Contains(Action.specialProperty.treatOriginRotAsDirectionFromCasterToTarget))
                directionRot = (TileCoord.getFacingRotOfTileCoord(target - caster.positionTC, !action.roundFacingTo90) + 360) % 360;

            // The AoE is built around the target tile with this rotation, which decides the shape
            // of directional areas.
            List<TileCoord> tiles = getTilesInAoE(caster.ID, avAffecter.aoe, target, directionRot, actionID);
            
            foreach (TileCoord t in tiles)
            {
                TileCoord targetOrigin = target;

                // For directional effects from the caster, the rotation is recomputed for each
                // tile as the direction from the caster to that tile.
                if (avAffecter.useCasterAsOriginForDirectionalEffects)
                {
                    targetOrigin = casterA.positionTC;
                    directionRot = Data.getFacingRot((t - targetOrigin).ToVector2(), casterA.facingRot);
                }

                // The override is applied after the caster-origin rule, so it wins. Its rotation
                // points from the override to the target and is the same for every tile.
                if (originOverride != null)
                {
                    targetOrigin = originOverride;
                    directionRot = TileCoord.getFacingRotOfTileCoord(originOverride.directionTo(target));
                }

                //FX
                if (applyVisuals)
                {
                    int num = 0;
                    foreach (string a in avAffecter.FXOnTile)
                    {
                        // The effect origin is the target, or the caster when that flag is set,
                        // adjusted for height. The originOverride changes only the timer's origin,
                        // not this one.
                        Vector2 origin = target.ToVector2();

                        if (avAffecter.useCasterAsOriginForDirectionalEffects)
                            origin = casterA.position;

                        origin = adjForHeight(origin);

                        
                        // FXOnTileTime may be shorter than FXOnTile; a missing entry or -1 keeps
                        // the running delay. An explicit time replaces delayFX rather than adding
                        // to it.
                        if (avAffecter.FXOnTileTime.Count > num)
                            if (avAffecter.FXOnTileTime[num] != -1)
                                delayFX = avAffecter.FXOnTileTime[num];


                        // FXOnTileColor has no length check, so it needs an entry for every effect
                        // name.
                        Camera.addFXtoQueue(a, avAffecter.FXOnTileColor[num], adjForHeight(t),
                            origin, directionRot, 0, 1, Vector2.Zero, Vector2.Zero, 1, delayFX);

                        num++;

                        // Each effect's duration is added, so later effects and the tile's timer
                        // start after it. Effects of 0.3 and 0.5 starting at 0 start at 0 and 0.3,
                        // and the timer fires at 0.8. The delay also keeps growing from tile to
                        // tile, so tiles go off one after another.
                        delayFX += Data.getFXDuration(a, true, casterA.positionTC, t);

                        if (!realtimeBefore)
                            if (delayFurtherActions)
                                delayUntilNextAction += Data.getFXDuration(a, true, casterA.positionTC, t);
                    }
                }

                //Actual effect is applied here in AvAffecter Apply:
                tileAffecterTimers.Add(new TileAffecterTimer(t, avAffecter, delayFX, caster,
                    rank, targetOrigin, chanceRandom[i], directionRot));

                // The next tile takes the next pre-rolled value, wrapping to the start after the
                // last.
                i++;

                if (i >= chanceRandom.Count)
                    i = 0;
            }

            // Affecters that do not delay further ones restore the saved delay, so the next
            // affecter starts where this one started.
            if (!avAffecter.delayFurtherAvAffecters)
                delayFX = delayX; //these avAffecters act as skill FX that we don't want to sync with other actions like movement
        }

        /// <summary>
        /// Caster-less variant: there is no rank lookup and no requirement check, the timers get a
        /// null caster, and every tile uses the fixed originRotation.
        /// </summary>
        void castAvAffecter(ActorValueAffecter avAffecter, string action, TileCoord origin, TileCoord target, bool applyVisuals,
            ref float delayFX,
            List<float> chanceRandom,
            float rank = 0, float originRotation = -360)
        {
            List<TileCoord> tiles;

            float delayX = delayFX;

            // aoeCasterAsOrigin centers the area on the origin tile; otherwise it is centered on
            // the target.
            if (avAffecter.aoe.aoeCasterAsOrigin)
                tiles = getTilesInAoE(ref avAffecter.aoe, origin, originRotation);
            else
                tiles = getTilesInAoE(ref avAffecter.aoe, target, originRotation);

            int i = 0;
            bool realtimeBefore = Game1.currentGameState.isItRealtimeMode();

            bool delayFurtherActions = true;

            if (Data.actions[action].special.Contains(Action.specialProperty.dontDelayOtherActions))
                delayFurtherActions = false;

            //Affect multiple targets in AOE loop
            foreach (TileCoord t in tiles)
            {
                //FX on target starts
                if (applyVisuals)
                {
                    int num = 0;
                    foreach (string a in avAffecter.FXOnTile)
                    {
                        // The effect origin is the target, or the origin tile for directional
                        // effects from the caster.
                        Vector2 origin_ = target.ToVector2();

                        if (avAffecter.useCasterAsOriginForDirectionalEffects)
                            origin_ = origin.ToVector2();

                        origin_ = adjForHeight(origin_);

                        if (avAffecter.FXOnTileTime.Count > num) //if true then fxOnTileTime was set in action's .xml
                            if (avAffecter.FXOnTileTime[num] != -1)
                                delayFX = avAffecter.FXOnTileTime[num];

                        // Every effect here is queued with rotation 0, whatever originRotation is.
                        Camera.addFXtoQueue(a, avAffecter.FXOnTileColor[num], adjForHeight(t),
                            origin_, 0, 0, 1, Vector2.Zero, Vector2.Zero, 1, delayFX);

                        num++;

                        // Durations are measured from the origin tile to each affected tile, and
                        // they stack across effects and tiles as in the caster variant.
                        delayFX += Data.getFXDuration(a, true, origin, t);

                        if (!realtimeBefore)
                            if (delayFurtherActions)
                                delayUntilNextAction += Data.getFXDuration(a, true, origin, t);
                    }
                }

                //FX on target ends

                //-------------------------- GAMEPLAY --------------------------

                tileAffecterTimers.Add(new TileAffecterTimer(t, avAffecter, delayFX, null,
                    rank, origin, chanceRandom[i], originRotation));

                // Rolls are handed out in order and wrap to the first after the last.
                i++;

                if (i >= chanceRandom.Count)
                    i = 0;
            }

            // As in the caster variant, these affecters do not push back the affecters cast after
            // them.
            if (!avAffecter.delayFurtherAvAffecters)
                delayFX = delayX; //these avAffecters act as skill FX that we don't want to sync with other actions like movement
        }

        /// <summary>
        /// Replays a saved ActionExecution. One with an origin tile goes to the actor-less
        /// overload; any other goes to the caster overload, never forced and with the stored item
        /// and rank.
        /// </summary>
        public void executeAction(ActionExecution a)
        {
            if (a.origin != null)
                executeAction(a.origin, a.action, a.target, a.applyVisuals, a.originRotation, a.rank);
            else
                executeAction(a.caster, a.action, a.target, a.applyVisuals, a.itemToUse, false, a.rank);
        }

        /// <summary>
        /// Returns whether action can be cast, optionally fulfills the action's requirements if it can be cast,
        /// i.e. removes any consumable items or charging/casting effects.
        /// </summary>
        public bool tryAction(Actor casterA, string actionID, Item itemToUse = null, bool fulfillRequirements = false, bool displayMessages = true)
        {
            // A null caster or one no longer in the zone makes the action unusable.
            if (casterA == null)
                return false;

            Actor a = getActor(casterA.ID); //a is a reference

            Action action = Data.actions[actionID];

            if (a == null)
                return false;

            // This null check comes after the lookup above, so it only covers lookups that return
            // null.
            if (action == null)
                return false;

            //cant use consumables, weapons when stunned
            if (itemToUse != null)
                if (!Data.actorTypes_array[a.actorTypeIDnum].canUseItemsOrWeapons)
                    return false;

            // An actor that cannot act may still use actions marked usableEvenWhenCantAct.
            if (!action.special.Contains(Action.specialProperty.usableEvenWhenCantAct) && !a.isAbleToAct())
            {
                return false;
            }

            // Crew-only actions need a boat-type actor with at least one crew member.
            if (action.special.Contains(Action.specialProperty.cantUseWithoutCrew))
                if (!Data.actorTypes_array[a.actorTypeIDnum].iAmABoat || a.getHowManyCrew() == 0)
                    return false;

            //can't use if affecter effects are already on the actor
            if (a.getActorValueFromSource("cooldown", actionID) > 0)
                return false;

            // With ignoreItemToUse, the item checks and item consumption below are skipped
            // entirely.
            if (action.special.Contains(Action.specialProperty.ignoreItemToUse))
                itemToUse = null;

            //formula requirement that has FAILED text set up
            if (action.fReq.formulaString != "1")
                if (action.fReq.calculate(a) <= 0)
                {
                    if (action.fReq.calculate(a) <= 0)
                    {
                        // Only this rejection shows the action's own fReq_failedText.
                        if (displayMessages)
                            UI.UIManager.I.addDamageNumber(action.fReq_failedText, a.position, false, false, true);

                        return false;
                    }
                }

            // The travel and combat restrictions show their messages even when displayMessages is
            // false.
            if (!combatMode)
            {
                if (action.special.Contains(Action.specialProperty.cantUseInTravel))
                {
                    UI.UIManager.I.addDamageNumber("Usable in Combat Only", a.position, false, false, true);
                    return false;
                }
            }
            else
            {
                //not usable on your current turn..
                if (currentTurn == a.ID)
                {
                    // In combat, notUsableOnYourTurn blocks the action only when the current turn
                    // belongs to this actor.
                    if (action.special.Contains(Action.specialProperty.notUsableOnYourTurn))
                        return false;
                }

                if (action.special.Contains(Action.specialProperty.cantUseInCombat))
                {
                    UI.UIManager.I.addDamageNumber("Not Usable in Combat", a.position, false, false, true);
                    return false;
                }
            }

            //put this behind dynamic if statements so that i.e. casting speed sphere is still possible
            int mpCost = (int)action.mpCost.calculate(a, null, a.getActorValue(actionID), false, 0, null, null, false);
            
            // MP and silence are checked only when the cost is not zero, so a free action can be
            // used while silenced. A negative cost passes the MP check and adds MP when paid.
            if (mpCost != 0)
            {
                if (a.getActorValue(Data.avIndex_MP, true) < mpCost)
                {
                    if (displayMessages)
                        UI.UIManager.I.addDamageNumber("No MP!", a.position, false, false, true);
                    return false;
                }

                if (a.getActorValue("silence", true) > 0)
                {
                    if (displayMessages)
                        UI.UIManager.I.addDamageNumber("SILENCED!", a.position, false, false, true);
                    return false;
                }
            }

            //-------------------------- requirements --------------------------
            int idx = -1;
            // For weapon-type actions, the item in use must be the weapon returned for the
            // required element, and getWeapon must have set idx.
            if (action.requiredWeaponElement != Element.none)
                if (itemToUse != a.getWeapon(ref idx, action.requiredWeaponElement) || idx == -1)
                {
                    if (displayMessages)
                        UI.UIManager.I.addDamageNumber("Wrong Weapon Type", a.position, false, false, true);
                    return false;
                }

            // Throwing needs some main weapon equipped.
            if (action.special.Contains(Action.specialProperty.throwWeapon))
                if (a.getWeapon() == null)
                {
                    if (displayMessages)
                        UI.UIManager.I.addDamageNumber("No Weapon!", a.position, false, false, true);
                    return false;
                }

            //check if actor has ammo
            if (action.special.Contains(Action.specialProperty.requiresAmmo))
            {
                // Ammo is an inventory item named after the action plus "_ammo", so "crossbow"
                // needs "crossbow_ammo". One is removed only when fulfillRequirements is true.
                if (a.inventory.getItem(actionID + "_ammo") != null)
                {
                    if (fulfillRequirements)
                        removeItemFromInventory(a.ID, actionID + "_ammo", 1);
                }
                else
                {
                    if (displayMessages)
                        UI.UIManager.I.addDamageNumber("No Ammo!", a.position, false, false, true);

                    return false;
                }
            }

            //check if actor has item to use and item isn't on cooldown
            if (itemToUse != null)
            {
                // Weapons work only from inventory slots 0 or 1, unless the item has
                // weaponUsableInContainer.
                if (Data.itemTypes_array[itemToUse.IDnum].itemCategory == ItemType.ItemCategory.weapon)
                    if (a.inventory.items[0] != itemToUse && a.inventory.items[1] != itemToUse)
                    {
                        //basically a heavy vision cloak check
                        if (!itemToUse.hasSpecialProperty(ItemType.specialProperty.weaponUsableInContainer))
                        {
                            if (displayMessages)
                                UI.UIManager.I.addDamageNumber("Usable in Hand Only", a.position, false, false, true);

                            return false;
                        }
                    }

                // A two-handed weapon used through a weapon affecter needs the other hand slot
                // empty or holding an item marked usableWithTwoHanded.
                if (itemToUse.hasSpecialProperty(ItemType.specialProperty.twoHanded))
                    if (action.checkForWeaponAvAffecter(true, false))
                        if (a.inventory.items[0] != itemToUse && a.inventory.items[0] != null && !a.inventory.items[0].hasSpecialProperty(ItemType.specialProperty.usableWithTwoHanded)
                            || a.inventory.items[1] != itemToUse && a.inventory.items[1] != null && !a.inventory.items[1].hasSpecialProperty(ItemType.specialProperty.usableWithTwoHanded))
                        {
                            if (displayMessages)
                                UI.UIManager.I.addDamageNumber("Need 2 Hands", a.position, false, false, true);

                            return false;
                        }

                // Consumables are taken from the actor's inventory first, then from the stash if
                // allowed; with neither, the action fails. Thrown weapons are not consumed here.
                if (!action.special.Contains(Action.specialProperty.throwWeapon))
                    if (itemToUse.hasSpecialProperty(ItemType.specialProperty.consumeOnUse))
                    {
                        if (a.inventory.numOfItem(itemToUse.ID) > 0)
                        {
                            if (fulfillRequirements)
                                removeItemFromInventory(a.ID, itemToUse.ID, 1);
                        }
                        else //if the actor has none, the item can still be used from the stash
                            if (itemToUse.hasSpecialProperty(ItemType.specialProperty.canUseInStash))
                        {
                            // An empty stash rejects the action without a message.
                            if (Game1.currentGameState.stashInventory.numOfItem(itemToUse.ID) == 0)
                                return false;

                            if (fulfillRequirements)
                                Game1.currentGameState.stashInventory.removeItem(itemToUse.ID, 1);
                        }
                        else
                            return false;
                    }
            }

            // Costs are paid only after every check has passed. A charging effect takes priority
            // over a casting effect, so only one of the two is removed.
            if (fulfillRequirements)
            {
                if (action.special.Contains(Action.specialProperty.requiresCharging))
                    a.removeAVEffect("", false, "charging");
                else if (action.special.Contains(Action.specialProperty.requiresCasting))
                    a.removeAVEffect("", false, "casting");

                if (mpCost != 0)
                {
                    // MP is reduced by the evaluated cost, and the actor then reacts to the MP
                    // change.
                    a.modifyAV("MP", -mpCost);
                    a.react(Element.any, "MP", a);
                }
            }

            return true;
        }

        /// <summary>
        /// Basic variant of tryAction that checks that all target TCs are within aoe (for visual purposes).
        /// </summary>
        public bool tryAction(ActionExecution a, bool fulfillRequirements = true, bool checkAoE = false)
        {
            // The charge time is computed with the stored rank, not the caster's current actor
            // value.
            int chargeTime = (int)Data.actions[a.action].chargeTime.calculate(a.caster, null, a.rank,
                false, 0, null, null, false);
            
            // Charged actions that need neither charging nor casting pass at once when they no
            // longer need to be cast, skipping every cost check.
            if (chargeTime > 0) //instantaneous actions will be executed even if they're not stillNeedsToBeCast anymore, i.e. death spell, melee
                if (!Data.actions[a.action].special.Contains(Action.specialProperty.requiresCharging)
                    && !Data.actions[a.action].special.Contains(Action.specialProperty.requiresCasting))
                    if (!a.stillNeedsToBeCast)
                        return true;

            // With checkAoE, every target must lie in the action's AoE from the caster's current
            // position and facing.
            if (checkAoE && a.caster != null)
            {
                Actor q = getActor(a.caster.ID);

                //first check targets are inside aoe
                foreach (TileCoord t_ in a.target)
                {
                    if (!getTilesInAoE(q.ID, Data.actions[a.action].aoe, q.positionTC, q.facingRot, a.action).Contains(t_))
                        return false;
                }
            }

            // Actions marked usableWithoutACaster pass with no caster. Any other action with a
            // null caster goes to tryAction, which rejects it.
            if (a.caster == null && Data.actions[a.action].special.Contains(Action.specialProperty.usableWithoutACaster))
                return true;
            else
                return tryAction(a.caster, a.action, a.itemToUse, fulfillRequirements);
        }

        /// <summary>
        /// An empty filter matches everything. Both empty returns the queue length directly, and
        /// otherwise a pending execution is counted only if it matches both filters.
        /// </summary>
        public int getNumOf_actionsToBeExecuted(string byActor = "", string ofAction = "")
        {
            if (byActor == "" && ofAction == "")
                return actionsToBeExecuted.Count;
            else
            {
                int num = 0;

                foreach (ActionExecution e in actionsToBeExecuted)
                {
                    // A caster filter never matches executions with no caster.
                    if (byActor == "" || e.caster != null && e.caster.ID == byActor)
                        if (ofAction == "" || e.action == ofAction)
                            num++;
                }

                return num;
            }
        }

        /// <summary>
        /// Counts every scheduled tile effect, including ones whose delay has not run out yet.
        /// </summary>
        public int getNumOf_tileAffecterTimers()
        {
            return tileAffecterTimers.Count;
        }

        /// <summary>
        /// An empty ID matches any affecter and a null tile matches any tile. Tiles are compared
        /// with ==.
        /// </summary>
        public int getNumOf_tileAffecterTimers(string ofID, TileCoord atTC = null)
        {
            int num = 0;

            foreach (TileAffecterTimer a in tileAffecterTimers)
                if (ofID == "" ||  a.avAffecter.ID == ofID)
                    if (atTC == null || a.t == atTC)
                        num++;

            return num;
        }

        /// <summary>
        /// Drops every pending tile effect, so none of their effects will apply.
        /// </summary>
        public void clear_tileAffecterTimers()
        {
            tileAffecterTimers.Clear();
        }

        /// <summary>
        /// Makes eligible actors in range turn toward a noise: toward losOrigin if they can see it,
        /// otherwise toward origin.
        /// </summary>
        public void attractAttention(TileCoord losOrigin, TileCoord origin, float dist, 
            bool enemyOnly = false, bool enemyIsHostile = true, bool affectActorsAlways = false)
        {
            // Scripts get the signal with the distance cut to a whole number, so 4.8 is sent as 4.
            LuaManager.I.sendSignal(origin, "attractAttention", (int)dist);

            // Only actors whose tile has the same roof state as the origin react, so noise does
            // not cross between indoors and outdoors unless affectActorsAlways is set.
            bool originUnderRoof = getTile(origin).hasAnyItems_roof();

            foreach (Actor a in z.actors.Values)
            {
                if (!a.canAttractAttention)
                    continue;

                // Actors standing on either source tile are skipped.
                if (a.positionTC == origin || a.positionTC == losOrigin)
                    continue;

                // With enemyOnly, only actors whose hostility matches enemyIsHostile react.
                if (!affectActorsAlways)
                    if (enemyOnly)
                        if (a.isHostile() != enemyIsHostile)
                            continue;

                if (!affectActorsAlways)
                    if (getTile(a.positionTC).hasAnyItems_roof() != originUnderRoof)
                        continue;

                // An actor is in range if it is within dist of either tile; with dist 3, an actor
                // 2 tiles from losOrigin reacts even if it is 5 from origin.
                if (a.positionTC.distanceInTiles(origin) <= dist ||
                    a.positionTC.distanceInTiles(losOrigin) <= dist)
                {
                    bool b = true;

                    // Actors whose script may not be changed, or whose intelligence is zero or
                    // less, ignore the noise unless affectActorsAlways is set.
                    if (!a.ai_lua.allowChangingFromBaseScript || a.intelligence <= 0)
                        b = false;

                    if (b || affectActorsAlways)
                    if (a.isAbleToAct() || affectActorsAlways)
                    {
                        // The line-of-sight check runs from the actor to losOrigin.
                        if (checkLineOfSightOrEffect(a.positionTC, losOrigin, true, false))
                            a.lookAt(losOrigin.ToVector2(), true);
                        else
                            a.lookAt(origin.ToVector2(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Every actor within dist of the tile turns to face it; a non-empty fReq filters the
        /// actors first.
        /// </summary>
        public void makeActorsLookAtTC(TileCoord tc, float dist, string fReq = "")
        {
            bool usefReq = fReq != "";

            foreach (Actor a in z.actors.Values)
            {
                if (a.positionTC.distanceInTiles(tc) <= dist)
                {
                    if (usefReq)
                    {
                        // The formula is rebuilt for each actor in range and evaluated with that
                        // actor as both subject and target.
                        Formula f = new Formula(fReq);

                        if (f.calculate(a, a, 0, false, 0, a.positionTC) <= 0)
                        {
                            continue;
                        }
                    }

                    // Facing is reset to 0 before lookAt sets the new facing.
                    a.facingRot = 0;
                    a.lookAt(tc.ToVector2());
                }
            }
        }

        /// <summary>
        /// The ref overload forwards its arguments unchanged to the by-value overload.
        /// </summary>
        public bool isTileOccupiable(ref AreaOfEffect aoe, TileCoord origin, TileCoord pos, 
            bool checkAsIfAdjacent = true, float remainingMovement = 10, string actorID = "")
        {
            return isTileOccupiable(aoe, origin, pos, checkAsIfAdjacent, remainingMovement, actorID);
        }

    }

}
