using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// Runs the actors that the player does not control. In combat it plans the current NPC's
    /// turn (where to stand, which action, on which tile) and carries it out through the same
    /// calls the player's own turn uses: a path for the move, a queued ActionExecution for the
    /// action. Outside combat it walks NPCs toward their AI target or along their route. It also
    /// keeps the waypoint graphs that long routes (fleets) are found on.
    /// </summary>
    public sealed class AIManager
    {
        public static AIManager I { get; } = new AIManager();

        /// <summary>Seconds to wait before the AI makes its next move or action.</summary>
        public float delay = 0f;
        /// <summary>Set while a dialog runs in combat; no NPC plans or acts.</summary>
        public bool paused = false;
        /// <summary>Set by the zone when a moving actor triggered something, so the mover plans its action again.</summary>
        public bool somethingHappenedDuringMovement = false;
        /// <summary>
        /// The NPC whose turn is being thought out, or "" when the AI is not thinking. Look-ahead
        /// runs only while this is set, so the game draws no effects for what it merely weighs.
        /// </summary>
        public string currentlyWorkingOnActor = "";
        /// <summary>Seconds the current NPC has spent thinking this turn.</summary>
        public float timeSpentAnalyzingTimer = 0f;

        /// <summary>
        /// A node of a zone's route graph: a tile holding a waypoint item, with the waypoints
        /// reached from it over connector items and the number of steps to each.
        /// </summary>
        public class Waypoint
        {
            public TileCoord tc;
            public List<Waypoint> connectedWaypoints = new List<Waypoint>();
            public List<float> connectedWaypoints_distance = new List<float>();

            public Waypoint(TileCoord tc)
            {
                this.tc = tc;
            }
        }

        private Dictionary<string, List<Waypoint>> waypoints = new Dictionary<string, List<Waypoint>>();

        #region turn state
        private enum TurnStage { none, planning, moving, acting, afterAction, done }

        /// <summary>One way to spend a turn: stand at position and use action on targets ("" for no action).</summary>
        private class Plan
        {
            public TileCoord position;
            public string action = "";
            public List<TileCoord> targets = new List<TileCoord>();
            public float rating = float.MinValue;
        }

        private TurnStage stage = TurnStage.none;
        private string turnActorID = "";
        private int turnNumber = -1;
        private List<TileCoord> candidatePositions = new List<TileCoord>();
        private int candidateIndex = 0;
        private bool planIncludesAction = true;
        private Plan bestPlan = null;
        private bool replanRequested = false;
        private List<string> actionsOfActor = new List<string>();

        // Per actor: the last actor each NPC attacked, which it prefers to keep on.
        private Dictionary<string, string> lastTargetOfActor = new Dictionary<string, string>();
        // Per combat: the turns each NPC ended without acting.
        private Dictionary<string, int> idleTurnsThisCombat = new Dictionary<string, int>();

        /// <summary>Milliseconds of planning per frame before the rest waits for the next frame.</summary>
        private const double planningBudgetMs = 6.0;
        #endregion

        #region combat turns
        /// <summary>
        /// Drives the current NPC's turn in combat, a little each frame.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (delay > 0) delay -= elapsedTime;

            ZoneManager zm = ZoneManager.I;
            Actor a = zm.getActor(zm.currentTurn);
            if (!zm.combatMode || a == null || a.isControllable())
            {
                endWork();
                return;
            }

            // A new turn (another actor, or the same one again) starts a new plan.
            if (turnActorID != a.ID || turnNumber != zm.numberOfTurnsThisCombat)
            {
                endWork();
                turnActorID = a.ID;
                turnNumber = zm.numberOfTurnsThisCombat;
                stage = TurnStage.planning;
                startPlanning(a, !zm.currentTurnMoved);
            }
            if (stage == TurnStage.planning)
                timeSpentAnalyzingTimer += elapsedTime;

            if (paused || delay > 0) return;
            if (!isEverythingSettled()) return;

            switch (stage)
            {
                case TurnStage.planning:
                    if (replanRequested)
                    {
                        replanRequested = false;
                        startPlanning(a, planIncludesMove());
                    }
                    currentlyWorkingOnActor = a.ID;
                    bool planned = continuePlanning(a);
                    currentlyWorkingOnActor = "";
                    if (planned)
                        carryOutPlan(a);
                    break;

                case TurnStage.moving:
                    if (a.state.path.Count > 0 || a.movement != Vector2.Zero) return;
                    if (somethingHappenedDuringMovement || replanRequested)
                    {
                        // The move set something off: the action is chosen again from here.
                        somethingHappenedDuringMovement = false;
                        replanRequested = false;
                        if (!zm.currentTurnActed && planIncludesAction)
                        {
                            stage = TurnStage.planning;
                            startPlanning(a, false);
                            return;
                        }
                    }
                    stage = planIncludesAction ? TurnStage.acting : TurnStage.done;
                    break;

                case TurnStage.acting:
                    actOnPlan(a);
                    break;

                case TurnStage.afterAction:
                    // Whoever has not moved yet may still step somewhere better.
                    if (!zm.currentTurnMoved && a.isAbleToMove() && a.getActorValue("moveDistance") > 0)
                    {
                        stage = TurnStage.planning;
                        startPlanning(a, true, false);
                    }
                    else stage = TurnStage.done;
                    break;

                case TurnStage.done:
                    // Both flags set hand the turn back to the zone, which ends it once all is still.
                    zm.currentTurnMoved = true;
                    zm.currentTurnActed = true;
                    break;
            }
        }

        private bool planIncludesMove()
        {
            return !ZoneManager.I.currentTurnMoved;
        }

        /// <summary>
        /// True when no action, timer, move or dialog is still resolving.
        /// </summary>
        private bool isEverythingSettled()
        {
            ZoneManager zm = ZoneManager.I;
            if (InputManager.I.currentMode == InputManager.gameMode.dialog) return false;
            if (zm.delayUntilNextAction > 0) return false;
            if (zm.getNumOf_actionsToBeExecuted() > 0) return false;
            if (zm.getNumOf_tileAffecterTimers() > 0) return false;
            foreach (Actor other in zm.z.actors.Values)
            {
                if (other.state.nextAction != null) return false;
                if (other.movement != Vector2.Zero) return false;
                if (other.state.busyTimer > 0 && !other.incapacitated && other.ID == turnActorID) return false;
            }
            return true;
        }

        private void endWork()
        {
            turnActorID = "";
            currentlyWorkingOnActor = "";
            timeSpentAnalyzingTimer = 0f;
            stage = TurnStage.none;
            candidatePositions.Clear();
            candidateIndex = 0;
            bestPlan = null;
            replanRequested = false;
            somethingHappenedDuringMovement = false;
        }

        /// <summary>
        /// Lists where the actor could stand this turn (its own tile first) and which actions it
        /// may weigh.
        /// </summary>
        private void startPlanning(Actor a, bool mayMove, bool mayAct = true)
        {
            ZoneManager zm = ZoneManager.I;
            candidatePositions.Clear();
            candidateIndex = 0;
            bestPlan = null;
            planIncludesAction = mayAct && !zm.currentTurnActed && a.isAbleToAct();

            candidatePositions.Add(a.positionTC);
            if (mayMove && a.isAbleToMove() && (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat || a.getActorValue("moveDistance") > 0))
            {
                foreach (TileCoord tc in zm.getActorMovementTC(a))
                    if (!candidatePositions.Contains(tc) && zm.getActorAt(tc, true, a.ID) == null)
                        candidatePositions.Add(new TileCoord(tc));
            }

            actionsOfActor.Clear();
            if (planIncludesAction)
            {
                foreach (string action in a.getAllActions())
                    if (!actionsOfActor.Contains(action)) actionsOfActor.Add(action);
                string weaponAction = a.getWeaponAction();
                if (!string.IsNullOrEmpty(weaponAction) && !actionsOfActor.Contains(weaponAction)) actionsOfActor.Add(weaponAction);
                for (int i = actionsOfActor.Count - 1; i >= 0; i--)
                {
                    string action = actionsOfActor[i];
                    if (!Data.actions.ContainsKey(action) || !ZoneManager.I.tryAction(a, action, null, false, false))
                        actionsOfActor.RemoveAt(i);
                    else if (Data.actions[action].ignoredByDumbAI && a.intelligence < 0.5f)
                        actionsOfActor.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Weighs candidate positions until the frame's budget is used. Returns true once every
        /// candidate has been weighed.
        /// </summary>
        private bool continuePlanning(Actor a)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<Actor> enemies = getEnemiesOf(a);
            Vector2 originalPosition = a.position;
            try
            {
                while (candidateIndex < candidatePositions.Count)
                {
                    TileCoord pos = candidatePositions[candidateIndex];
                    candidateIndex++;
                    // Everything is weighed as if the actor already stood there.
                    a.position = pos.ToVector2();
                    Plan p = ratePosition(a, pos, enemies, originalPosition);
                    if (bestPlan == null || p.rating > bestPlan.rating)
                        bestPlan = p;
                    if (watch.Elapsed.TotalMilliseconds > planningBudgetMs) break;
                }
            }
            finally
            {
                a.position = originalPosition;
            }
            return candidateIndex >= candidatePositions.Count;
        }

        /// <summary>
        /// The best action from pos, plus how good the tile itself is: near enough to the enemy
        /// for a brave actor, far from it for a frightened one, and out of the way of attacks
        /// already being charged.
        /// </summary>
        private Plan ratePosition(Actor a, TileCoord pos, List<Actor> enemies, Vector2 originalPosition)
        {
            Plan p = new Plan();
            p.position = pos;
            p.rating = 0f;

            if (planIncludesAction)
            {
                foreach (string action in actionsOfActor)
                {
                    List<TileCoord> targets = ZoneManager.I.getTilesInAoE(a.ID, Data.actions[action].aoe, pos, a.facingRot, action);
                    foreach (TileCoord target in targets)
                    {
                        if (!isTargetWorthRating(a, action, target)) continue;
                        float r = rateAction(a, action, target);
                        if (r > 0 && (p.action == "" || r > p.rating))
                        {
                            p.action = action;
                            p.targets = new List<TileCoord>() { new TileCoord(target) };
                            p.rating = r;
                        }
                    }
                }
            }

            // Where to stand.
            float nearestEnemy = 999f;
            foreach (Actor e in enemies)
                nearestEnemy = Math.Min(nearestEnemy, pos.distanceInTiles(e.positionTC));
            bool frightened = a.isCritical() && a.bravery < 0.5f;
            if (nearestEnemy < 999f)
            {
                // Turns spent idle this combat make an actor close in harder.
                int idleTurns = idleTurnsThisCombat.ContainsKey(a.ID) ? idleTurnsThisCombat[a.ID] : 0;
                float keepAway = frightened ? 1f : -1f - 0.5f * idleTurns;
                p.rating += keepAway * nearestEnemy * (0.05f + 0.1f * a.aggressiveness);
            }
            if (pos == new TileCoord(originalPosition))
                p.rating += 0.01f + a.aiRating_bonusToNotMoving;
            if (isTileUnderPendingAttack(a, pos))
                p.rating -= 2f * a.intelligence;
            return p;
        }

        /// <summary>
        /// Skips target tiles with no actor within reach of any of the action's affecters.
        /// </summary>
        private bool isTargetWorthRating(Actor a, string action, TileCoord target)
        {
            float reach = 0;
            foreach (ActorValueAffecter av in Data.actions[action].avAffecters)
                reach = Math.Max(reach, av.aoe.maxRange);
            foreach (Actor other in ZoneManager.I.z.actors.Values)
            {
                if (other.incapacitated && other.getActorValue("HP") <= 0 && !Data.actions[action].ContainsActorValueAffecter("revive")) continue;
                if (other.positionTC.distanceInTiles(target) <= reach) return true;
            }
            return false;
        }

        private bool isTileUnderPendingAttack(Actor a, TileCoord tc)
        {
            foreach (ActTimer at in ZoneManager.I.z.actTimers)
            {
                if (at.actionToBeExecuted == null || at.actionToBeExecuted.caster == null) continue;
                if (at.actionToBeExecuted.caster.isHostile() == a.isHostile()) continue;
                if (!Data.actions.ContainsKey(at.actionToBeExecuted.action) || !Data.actions[at.actionToBeExecuted.action].harmful) continue;
                foreach (TileCoord t in at.actionToBeExecuted.target)
                    if (t == tc) return true;
            }
            return false;
        }

        /// <summary>
        /// How much good action does on target: the effect of every affecter on every actor it
        /// would reach, counted for harm done to enemies and help given to friends, each weighted
        /// by its chance to land and by the target's priority.
        /// </summary>
        private float rateAction(Actor a, string actionID, TileCoord target)
        {
            Action action = Data.actions[actionID];
            float rank = a.getActorValue(actionID, false);
            float total = 0f;
            bool affectsAnyone = false;

            List<ActorValueAffecter> affecters = new List<ActorValueAffecter>();
            foreach (ActorValueAffecter av in action.avAffecters)
            {
                if (av.weaponAvAffecter)
                {
                    string weaponAction = a.getWeaponAction(Element.none, av.weaponAvAffecter_useOffhand);
                    if (!Data.actions.ContainsKey(weaponAction)) continue;
                    int num = 0;
                    foreach (ActorValueAffecter weaponAv in Data.actions[weaponAction].avAffecters)
                    {
                        if (weaponAv.addAsWeaponAvAffecter)
                        {
                            if (num == Data.actions[weaponAction].primaryAvNum) affecters.Add(new ActorValueAffecter(weaponAv, av));
                            else affecters.Add(new ActorValueAffecter(weaponAv, weaponAv.inheritAoEOfActionAddingMeAsWeaponAvAffecter ? action.avAffecters[action.primaryAvNum].aoe : weaponAv.aoe));
                        }
                        num++;
                    }
                }
                else affecters.Add(av);
            }

            float rot = ZoneManager.I.getAngleBetweenVector2s(target.ToVector2(), a.positionTC.ToVector2());
            if (action.roundFacingTo90) rot = Data.getNearestRot(rot, 90);

            foreach (ActorValueAffecter av in affecters)
            {
                if (!Data.avs.ContainsKey(av.actorValue)) continue;
                ActorValue avDef = Data.avs[av.actorValue];
                List<Actor> reached = new List<Actor>();
                foreach (Actor t in ZoneManager.I.getActorsFromTileCoords(ZoneManager.I.getTilesInAoE(a.ID, av.aoe, target, rot, actionID)))
                    if (!reached.Contains(t)) reached.Add(t);

                foreach (Actor t in reached)
                {
                    if (!(av.aoe.canSelectActors && (av.aoe.canSelectAllies || a.faction != t.faction) && (av.aoe.canSelectEnemies || a.faction == t.faction)))
                        continue;
                    if (av.fReq != null && av.fReq.calculate(a, t, rank, false, 0f, target) <= 0) continue;

                    // Weighed the way the act-evaluate window previews an affecter; what the
                    // formulas read of the last affecter is put back afterwards.
                    float reactionMod = 0f;
                    string prevCaster = Globals.previousAvAffecterCaster, prevTarget = Globals.previousAvAffecterTarget;
                    ActorValueAffecter prevAv = Globals.previousAvAffecter, currentAv = Globals.currentAvAffecter;
                    Globals.previousAvAffecterCaster = a.ID;
                    Globals.previousAvAffecterTarget = t.ID;
                    Globals.previousAvAffecter = currentAv;
                    Globals.currentAvAffecter = av;
                    Globals.evaluatingAvAffecter = true;
                    ActorValueEffect effect;
                    try
                    {
                        effect = av.calculateActorValueEffect(a, t, rank, ref reactionMod);
                    }
                    finally
                    {
                        Globals.evaluatingAvAffecter = false;
                        Globals.previousAvAffecterCaster = prevCaster;
                        Globals.previousAvAffecterTarget = prevTarget;
                        Globals.previousAvAffecter = prevAv;
                        Globals.currentAvAffecter = currentAv;
                    }
                    if (effect == null || effect.magnitude == 0) continue;

                    float chance = 1f;
                    if (av.chance != null)
                        chance = MathHelper.Clamp(av.chance.calculate(a, t, rank, true, 0f), 0f, 100f) / 100f;
                    if (chance <= 0) continue;

                    bool enemy = t.isHostile() != a.isHostile();
                    bool harms = avDef.harmfulMagnitude != 0 && Math.Sign(effect.magnitude) == avDef.harmfulMagnitude;
                    float size = Math.Abs(effect.magnitude);
                    if (avDef.IDnum == Data.avIndex_HP)
                    {
                        // Damage that takes the target down counts for the whole of what is left.
                        float hp = t.getActorValue(Data.avIndex_HP);
                        if (harms && size >= hp && hp > 0) size = hp + 5f;
                        if (!harms) size = Math.Min(size, Math.Max(0, t.getActorValue(Data.avIndex_HPMax) - hp));
                    }
                    else size *= Math.Max(1f, effect.duration);

                    float sign = (harms == enemy) ? 1f : -1f;
                    if (t.incapacitated && harms) size *= 0.1f;
                    float weight = enemy ? t.getPriorityMult() : 1f;
                    if (enemy && lastTargetOfActor.ContainsKey(a.ID) && lastTargetOfActor[a.ID] == t.ID) weight *= 1.1f;
                    if (enemy && a.aiTarget == t.ID) weight *= 1.25f;
                    total += sign * size * chance * weight + (enemy ? -reactionMod : reactionMod);
                    affectsAnyone = true;
                }
            }
            if (!affectsAnyone) return float.MinValue;

            total *= action.AIRatingMult;
            total += action.AIRatingBias;
            if (action.AIRatingBias_rand != 0) total += (float)Game1.random.NextDouble() * action.AIRatingBias_rand;
            if (a.state.queuedAiActions.Count > 0 && a.state.queuedAiActions[0] == actionID) total += 100f;
            return total;
        }

        private List<Actor> getEnemiesOf(Actor a)
        {
            List<Actor> enemies = new List<Actor>();
            foreach (Actor other in ZoneManager.I.z.actors.Values)
            {
                if (other == a || other.incapacitated) continue;
                if (other.isHostile() == a.isHostile()) continue;
                if (ZoneManager.I.z.getActTimerWithID(other.ID) == null) continue;
                enemies.Add(other);
            }
            return enemies;
        }

        /// <summary>
        /// Starts the chosen plan: the walk there first, when the plan stands elsewhere.
        /// </summary>
        private void carryOutPlan(Actor a)
        {
            ZoneManager zm = ZoneManager.I;
            if (bestPlan == null)
            {
                stage = planIncludesAction ? TurnStage.acting : TurnStage.done;
                return;
            }

            if (!planIncludesAction)
                bestPlan.action = "";

            // A frightened actor with nothing to do tries to leave the fight.
            if (bestPlan.action == "" && a.isCritical() && a.bravery < 0.25f && zm.actorTryFlee(a.ID))
            {
                endWork();
                return;
            }

            if (bestPlan.position != a.positionTC && !zm.currentTurnMoved)
            {
                a.state.positionBeforeMoving = a.positionTC;
                a.state.mountedOnBeforeMoving = a.mountedOn;
                a.state.facingRotBeforeMoving = a.facingRot;
                zm.currentTurnMoved = true;
                a.destination = -Vector2.One;
                a.state.path = zm.findPath(a.positionTC, bestPlan.position, ref a.movementAoE, -1, a.ID);
                a.state.tilesMovedThisTurn = a.state.path.Count;
                if (a.state.path.Count > 0 && a.mountedOn != "") a.dismount();
                somethingHappenedDuringMovement = false;
                Game1.camera.trackActor(a.ID);
                stage = TurnStage.moving;
                return;
            }
            stage = planIncludesAction ? TurnStage.acting : TurnStage.done;
        }

        /// <summary>
        /// Queues the planned action the way the player's choice is queued, and marks the turn's
        /// action as used.
        /// </summary>
        private void actOnPlan(Actor a)
        {
            ZoneManager zm = ZoneManager.I;
            string action = bestPlan != null ? bestPlan.action : "";
            if (action != "" && !zm.currentTurnActed && zm.tryAction(a, action, null, false, false))
            {
                Action act = Data.actions[action];
                if (!act.special.Contains(Action.specialProperty.doesNotCancelOtherSpells))
                    a.cancelChargingAndCasting();
                a.facingRot = a.getDirectionToFace(bestPlan.targets[0].ToVector2() - a.position);
                zm.queueNextAction(a, action, bestPlan.targets);
                if (a.state.nextAction != null && act.checkForWeaponAvAffecter(true, true))
                {
                    int slot = a.favoredHand;
                    a.state.nextAction.assignItemToUse(a.getWeapon(ref slot, act.requiredWeaponElement));
                }
                if (!a.actions_timesUsed.ContainsKey(action)) a.actions_timesUsed.Add(action, 1);
                else a.actions_timesUsed[action]++;
                if (a.state.queuedAiActions.Count > 0 && a.state.queuedAiActions[0] == action)
                    a.state.queuedAiActions.RemoveAt(0);

                Actor victim = zm.getActorAt(bestPlan.targets[0], true, a.ID);
                if (victim != null && victim.isHostile() != a.isHostile())
                    lastTargetOfActor[a.ID] = victim.ID;
                if (!act.special.Contains(Action.specialProperty.doesNotConsumeCombatAction))
                    zm.currentTurnActed = true;
                delay = Math.Max(delay, 0.2f);
            }
            else
            {
                if (!idleTurnsThisCombat.ContainsKey(a.ID)) idleTurnsThisCombat.Add(a.ID, 0);
                idleTurnsThisCombat[a.ID]++;
                zm.currentTurnActed = true;
            }
            stage = TurnStage.afterAction;
        }
        #endregion

        #region reactions and resets
        /// <summary>
        /// An item reacted: the board changed, so NPCs think again. Outside combat every NPC may be
        /// readied again; in combat the turn being planned is planned again.
        /// </summary>
        public void anItemReacted()
        {
            if (ZoneManager.I.combatMode)
            {
                if (stage == TurnStage.planning || stage == TurnStage.moving) replanRequested = true;
                return;
            }
            foreach (Actor a in ZoneManager.I.z.actors.Values)
                if (!a.incapacitated && !Game1.currentGameState.partyActors.Contains(a))
                    a.updatedAI = false;
        }

        /// <summary>
        /// An actor cast a reaction: the AI waits for it to play out, and a plan under way is
        /// weighed again.
        /// </summary>
        public void anActorReacted(Actor a)
        {
            delay = Math.Max(delay, 0.3f);
            if (turnActorID != "" && (stage == TurnStage.planning || stage == TurnStage.moving))
                replanRequested = true;
        }

        public void actorWasRemoved(string actorID)
        {
            if (turnActorID == actorID) endWork();
            lastTargetOfActor.Remove(actorID);
            List<string> keys = new List<string>(lastTargetOfActor.Keys);
            foreach (string k in keys)
                if (lastTargetOfActor[k] == actorID) lastTargetOfActor.Remove(k);
        }

        /// <summary>
        /// Forgets what the AI remembers of each actor, as combat starts or ends.
        /// </summary>
        public void resetEverythingPerActor()
        {
            lastTargetOfActor.Clear();
            endWork();
            turnNumber = -1;
            delay = 0f;
            paused = false;
        }

        public void resetPerCombatInfo()
        {
            idleTurnsThisCombat.Clear();
        }
        #endregion

        #region outside combat
        /// <summary>
        /// Moves an NPC outside combat: toward its AI target (attacking it once in reach when it
        /// is an enemy, keeping near it when it is a friend), along its own route when its target
        /// is itself, or toward its destination.
        /// </summary>
        public void trackingAI(Actor actor)
        {
            ZoneManager zm = ZoneManager.I;
            if (actor.incapacitated || !actor.isAbleToMove()) return;
            // The AI waits while a dialog is shown, so a hail is not started again every frame.
            if (InputManager.I.currentMode == InputManager.gameMode.dialog) return;
            if (actor.movement != Vector2.Zero || actor.movementInputs != Vector2.Zero) return;
            if (actor.position == actor.destination) actor.destination = -Vector2.One;

            if (actor.aiTarget != "" && actor.aiTarget != actor.ID)
            {
                Actor target = zm.getActor(actor.aiTarget);
                if (target == null || target.incapacitated)
                {
                    actor.aiTarget = "";
                    return;
                }
                int dist = actor.positionTC.distanceInTiles(target.positionTC);
                bool enemy = target.isHostile() != actor.isHostile();
                if (enemy && actor.isHostile())
                {
                    if (dist <= 1 || actor.canWeaponActionReachTC(target.positionTC))
                    {
                        actor.lookAt(target.position);
                        actor.engageAiTarget();
                        return;
                    }
                }
                else if (dist <= 2)
                    return;

                if (actor.state.path.Count == 0 || actor.turnsSpentUnableToMove > 0)
                {
                    actor.state.path = zm.findPath(actor.positionTC, target.positionTC, ref actor.movementAoE, Math.Max(12, dist + 4), actor.ID);
                    // The target's own tile is taken; the walk stops next to it.
                    if (actor.state.path.Count > 0 && actor.state.path[0] == target.positionTC)
                        actor.state.path.RemoveAt(0);
                    actor.turnsSpentUnableToMove = 0;
                    if (actor.state.path.Count == 0)
                    {
                        actor.destinationTC = target.positionTC;
                        actor.move();
                        return;
                    }
                }
            }
            else if (actor.aiTarget == actor.ID && actor.state.path.Count == 0 && actor.destination == -Vector2.One)
                actor.aiTarget = "";

            if (actor.destination == -Vector2.One && actor.state.path.Count > 0)
                assignNextStepTowardPath(actor);
            if (actor.destination != -Vector2.One)
                actor.move();
        }

        /// <summary>
        /// Points the actor at the next node of its own path. Routes (aiTarget is the actor
        /// itself) run from the front of the list; tile paths from findPath run from the end.
        /// A node is taken off once the actor stands on it.
        /// </summary>
        public void assignNextStepTowardPath(Actor a)
        {
            List<TileCoord> path = a.state.path;
            bool fromFront = a.aiTarget == a.ID;
            while (path.Count > 0)
            {
                int index = fromFront ? 0 : path.Count - 1;
                if (path[index] != a.positionTC)
                {
                    setStepToward(a, path[index]);
                    return;
                }
                path.RemoveAt(index);
            }
        }

        /// <summary>
        /// Points the actor at the first node of path (the player's autopilot); nodes the actor
        /// stands on are dropped.
        /// </summary>
        public void assignNextStepTowardPath(Actor a, ref List<TileCoord> path)
        {
            while (path.Count > 0 && path[0] == a.positionTC)
                path.RemoveAt(0);
            if (path.Count > 0)
                setStepToward(a, path[0]);
        }

        private void setStepToward(Actor a, TileCoord node)
        {
            a.destinationTC = new TileCoord(node);
            if (a.movementAoE.turnPerMove != -360)
                if (node.GetType() == typeof(TileCoordAndRot) && a.positionTC.distanceInTiles(node) <= 1)
                    a.facingRot = ((TileCoordAndRot)node).rot;
        }
        #endregion

        #region waypoints
        /// <summary>
        /// Finds the zone's waypoint items and links each to the waypoints reached from it over a
        /// chain of connector items. A zone is read once unless reinitialize is set.
        /// </summary>
        public void initializeWaypoints(ref Zone zone, bool reinitialize)
        {
            if (zone == null) return;
            if (waypoints.ContainsKey(zone.ID) && !reinitialize) return;

            List<Waypoint> list = new List<Waypoint>();
            Dictionary<TileCoord, Waypoint> byTile = new Dictionary<TileCoord, Waypoint>();
            for (int x = 0; x < zone.sizeX; x++)
                for (int y = 0; y < zone.sizeY; y++)
                    if (zone.tiles[x, y].hasAnyItemsWithProperty(ItemType.specialProperty.waypoint))
                    {
                        Waypoint w = new Waypoint(new TileCoord(x, y));
                        list.Add(w);
                        byTile[w.tc] = w;
                    }

            foreach (Waypoint w in list)
            {
                // Breadth-first over connector tiles; a waypoint met on the way is linked and not
                // walked past.
                Dictionary<TileCoord, int> steps = new Dictionary<TileCoord, int>();
                Queue<TileCoord> open = new Queue<TileCoord>();
                steps[w.tc] = 0;
                open.Enqueue(w.tc);
                while (open.Count > 0)
                {
                    TileCoord tc = open.Dequeue();
                    foreach (TileCoord dir in new TileCoord[] { TileCoord.XOne, TileCoord.YOne, TileCoord.XOne.negative(), TileCoord.YOne.negative() })
                    {
                        TileCoord next = tc + dir;
                        if (next.X < 0 || next.Y < 0 || next.X >= zone.sizeX || next.Y >= zone.sizeY) continue;
                        if (steps.ContainsKey(next)) continue;
                        steps[next] = steps[tc] + 1;
                        Waypoint other;
                        if (byTile.TryGetValue(next, out other))
                        {
                            if (!w.connectedWaypoints.Contains(other))
                            {
                                w.connectedWaypoints.Add(other);
                                w.connectedWaypoints_distance.Add(steps[next]);
                            }
                            continue;
                        }
                        if (zone.tiles[next.X, next.Y].hasAnyItemsWithProperty(ItemType.specialProperty.waypointConnector))
                            open.Enqueue(next);
                    }
                }
            }
            waypoints[zone.ID] = list;
        }

        public int getNearestWaypointIndex(string zoneID, TileCoord tc)
        {
            List<Waypoint> list;
            if (!waypoints.TryGetValue(zoneID, out list)) return -1;
            int best = -1;
            float bestDist = float.MaxValue;
            for (int i = 0; i < list.Count; i++)
            {
                float d = list[i].tc.distanceSquared(tc);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = i;
                }
            }
            return best;
        }

        public Waypoint getWaypoint(string zoneID, int index)
        {
            List<Waypoint> list;
            if (!waypoints.TryGetValue(zoneID, out list)) return null;
            if (index < 0 || index >= list.Count) return null;
            return list[index];
        }

        /// <summary>
        /// The waypoint nearest tc; with no waypoint in the zone, a stand-in at tc itself.
        /// </summary>
        public Waypoint getNearestWaypoint(string zoneID, TileCoord tc)
        {
            Waypoint w = getWaypoint(zoneID, getNearestWaypointIndex(zoneID, tc));
            if (w == null) return new Waypoint(new TileCoord(tc));
            return w;
        }
        #endregion
    }
}
