using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Steamworks;

namespace Tactics
{
    /// <summary>
    /// Carrying a task out. A task ID from the task table runs the table's function; otherwise
    /// the task's type says what to do, with the task's lists as its inputs, in the order they
    /// were given: strings, floats, bools, tile coordinates.
    /// </summary>
    public partial class Task
    {
        #region inputs
        /// <summary>The i-th string given; a missing or empty one is fallback.</summary>
        private string s(int i, string fallback = "")
        {
            return strings != null && strings.Count > i && !string.IsNullOrEmpty(strings[i]) ? strings[i] : fallback;
        }

        private float f(int i, float fallback = 0f)
        {
            return floats != null && floats.Count > i ? floats[i] : fallback;
        }

        private bool b(int i, bool fallback = false)
        {
            return bools != null && bools.Count > i ? bools[i] : fallback;
        }

        /// <summary>The i-th tile given; a missing one, or (-1,-1), is fallback.</summary>
        private TileCoord tc(int i, TileCoord fallback = null)
        {
            if (tileCoords != null && tileCoords.Count > i && tileCoords[i] != null && tileCoords[i] != TileCoord.NegativeOne)
                return tileCoords[i];
            return fallback;
        }

        /// <summary>
        /// The actor a string names ("player", "talker", "current", "trigger" or an ID); an empty
        /// or missing string means the task's own actor.
        /// </summary>
        private Actor actorNamed(int stringIndex, Actor taskActor)
        {
            string name = s(stringIndex);
            if (name == "") return taskActor;
            return ZoneManager.I.getActor(getActorIDOfReplaceString(name, taskActor), true, true);
        }

        /// <summary>
        /// The task's place: its first tile, else its actor's tile, else the player's tile.
        /// </summary>
        private TileCoord place(Actor a)
        {
            TileCoord t = tc(0);
            if (t != null) return t;
            if (a != null) return a.positionTC;
            Actor p = ZoneManager.I.getPlayer(false, true);
            return p != null ? p.positionTC : getXY();
        }

        private static Element parseElement(string name)
        {
            Element e;
            if (Enum.TryParse(name, true, out e)) return e;
            Game1.debug_error("No element called '" + name + "'.");
            return Element.none;
        }

        private List<Actor> partyAndCurrent()
        {
            return new List<Actor>(Game1.currentGameState.partyActors);
        }
        #endregion

        #region task IDs
        /// <summary>
        /// The tasks known by ID rather than by type, with the help the trigger editor shows for
        /// them. They are in the table before the first task is made, because a task string is
        /// matched against the table as it is read.
        /// </summary>
        static Task()
        {
            TaskTypeInfo timeSpeed = new TaskTypeInfo("timeSpeed", "Changes how fast time runs for a while.", "", "", 0, 0, 2);
            timeSpeed.taskFunction = (topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s) =>
            {
                Game1.camera.timeSpeedMod = floats[0];
                Game1.camera.timeSpeedModDuration = floats[1];
                return true;
            };
            Data.taskTypeInfo["timeSpeed"] = timeSpeed;

            TaskTypeInfo mountActor = new TaskTypeInfo("mountActor", "Puts the first actor on the second as its rider.", "rider ID", "mount ID", 0, 2);
            mountActor.taskFunction = (topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s) =>
            {
                Actor rider = ZoneManager.I.getActor(strings[0]);
                Actor mount = ZoneManager.I.getActor(strings[1]);
                if (rider == null || mount == null) return false;
                rider.mount(mount);
                return true;
            };
            Data.taskTypeInfo["mountActor"] = mountActor;
        }
        #endregion

        /// <summary>
        /// Runs the task over the tile rectangle from topLeftTC to btmRightTC. Returns false when
        /// its requirement (@R) fails or it could not be carried out.
        /// </summary>
        public bool executeTask(TileCoord topLeftTC, TileCoord btmRightTC)
        {
            if (topLeftTC == null) topLeftTC = TileCoord.Zero;
            if (btmRightTC == null) btmRightTC = topLeftTC;
            Actor a = ZoneManager.I.getActor(actorID, true, true);

            if (fReq != null && fReq.formulaString != "" && fReq.formulaString != "1")
                if (fReq.calculate(a, a, 0, false, 0, place(a)) <= 0)
                    return false;

            if (taskID != "")
            {
                TaskTypeInfo info;
                if (Data.taskTypeInfo.TryGetValue(taskID, out info) && info.taskFunction != null)
                    return info.taskFunction(topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s);
                Game1.debug_error("Task '" + taskID + "' has nothing to run.");
                return false;
            }

            GameState gs = Game1.currentGameState;
            ZoneManager zm = ZoneManager.I;
            Actor target;
            switch (type)
            {
                #region flow and debugging
                case TaskType.none:
                case TaskType.doNothing:
                case TaskType.noSpeechFXLookOrAnim:
                    // noSpeechFXLookOrAnim marks a dialog node (read where the node is shown); as
                    // one of the node's effects it does nothing itself.
                    return true;
                case TaskType.clear:
                    Tasker.tasksToExecute.Clear();
                    return true;
                case TaskType.debug_drawStrings:
                    Game1.debug_drawString(s(0), s(1));
                    return true;
                case TaskType.consolecommand:
                    return InputManager.I.handleConsoleCommand(string.Join(" ", strings));
                case TaskType.togglePause:
                    Game1.paused = !Game1.paused;
                    return true;
                case TaskType.preventInteraction:
                    InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, f(0, 0.5f));
                    return true;
                case TaskType.delayActions:
                    zm.delayUntilNextAction = Math.Max(zm.delayUntilNextAction, f(0, 0.5f));
                    return true;
                case TaskType.cutsceneMode:
                    zm.cutsceneMode = b(0, true);
                    return true;
                case TaskType.cancelIfEnemiesPresent:
                case TaskType.cancelIfEnemiesNotPresent:
                    {
                        // The tasks still waiting are dropped when the condition holds.
                        bool enemies = false;
                        foreach (Actor other in zm.z.actors.Values)
                            if (other.isHostile() && !other.incapacitated && !other.controllable) enemies = true;
                        if (enemies == (type == TaskType.cancelIfEnemiesPresent))
                        {
                            Tasker.tasksToExecute.Clear();
                            return false;
                        }
                        return true;
                    }
                case TaskType.cancelIfItemPresent:
                case TaskType.cancelIfItemNotPresent:
                    {
                        bool present = zm.numOfItems(s(0)) > 0;
                        if (present == (type == TaskType.cancelIfItemPresent))
                        {
                            Tasker.tasksToExecute.Clear();
                            return false;
                        }
                        return true;
                    }
                case TaskType.cancelIf:
                    if (new Formula(s(0)).calculate(a, a) > 0)
                    {
                        Tasker.tasksToExecute.Clear();
                        return false;
                    }
                    return true;
                case TaskType.gc:
                    GC.Collect();
                    return true;
                case TaskType.errors:
                    Game1.debug_clearDrawString();
                    return true;
                #endregion

                #region actions and elements
                case TaskType.executeActionMovement:
                    if (a == null || !Data.actions.ContainsKey(s(0))) return false;
                    zm.executeActionMovement(a, Data.actions[s(0)], new List<TileCoord>(tileCoords));
                    return true;
                case TaskType.action:
                    {
                        if (!Data.actions.ContainsKey(s(0))) return false;
                        List<TileCoord> targets = new List<TileCoord>() { place(a) };
                        if (a != null) zm.castAction(a, s(0), targets);
                        else zm.executeAction(place(a), s(0), targets);
                        return true;
                    }
                case TaskType.actionOnPartyNumActor:
                    {
                        int num = (int)f(0);
                        if (!Data.actions.ContainsKey(s(0)) || num < 0 || num >= gs.partyActors.Count) return false;
                        Actor p = gs.partyActors[num];
                        zm.castAction(p, s(0), p.positionTC);
                        return true;
                    }
                case TaskType.applyElement:
                    return zm.reactTileWithElement(place(a), parseElement(s(0)), f(0));
                case TaskType.applyElementToArea:
                    {
                        Element e = parseElement(s(0));
                        foreach (TileCoord t in zm.getTCWithin(topLeftTC, btmRightTC))
                            zm.reactTileWithElement(t, e, f(0));
                        return true;
                    }
                case TaskType.applyElementToZone:
                    zm.reactZoneWithElement_fast(parseElement(s(0)), b(0), b(1));
                    return true;
                case TaskType.attractAttention:
                    zm.attractAttention(place(a), place(a), f(0, 10f), b(0), true, b(1));
                    return true;
                case TaskType.attractAttentionToPlayer:
                    {
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        zm.attractAttention(p.positionTC, p.positionTC, f(0, 10f), b(0), true, b(1));
                        return true;
                    }
                #endregion

                #region factions and AI
                case TaskType.setFactionHostile:
                    zm.setFactionHostile(s(0), b(0, true));
                    return true;
                case TaskType.hostile:
                    // The one being talked to (else the task's actor) turns hostile, or friendly with false.
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    if (target == null) return false;
                    target.hostile = b(0, true);
                    return true;
                case TaskType.setFactionAI:
                    zm.setFactionAI(s(0), s(1));
                    return true;
                case TaskType.changeFaction:
                    zm.changeFaction(s(0), s(1));
                    return true;
                case TaskType.killFaction:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.faction == s(0) && !other.incapacitated)
                        {
                            other.modifyAV("HP", -other.getActorValue("HP"));
                            other.becomeIncapped();
                        }
                    return true;
                case TaskType.removeFaction:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.faction == s(0))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.setActorAI:
                case TaskType.setAI_idle:
                case TaskType.setAI_idle_flag:
                    {
                        // "setActorAI,actor,script" or, for the task's own actor, "setActorAI,script".
                        string script = type == TaskType.setActorAI ? (strings.Count >= 2 ? s(1) : s(0)) : "idle";
                        target = type == TaskType.setActorAI && strings.Count >= 2 ? actorNamed(0, a) : a;
                        if (target == null || target.ai_lua == null) return false;
                        target.ai_lua.gotoScript(script);
                        if (type == TaskType.setAI_idle_flag) target.ai_lua.allowChangingFromBaseScript = false;
                        return true;
                    }
                case TaskType.setActorAIActions:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.state.queuedAiActions.Clear();
                    for (int i = 1; i < strings.Count; i++)
                        if (Data.actions.ContainsKey(strings[i])) target.state.queuedAiActions.Add(strings[i]);
                    return true;
                case TaskType.sendAISignal:
                    if (tc(0) == null && a != null && f(0) <= 0)
                        LuaManager.I.sendSignal_toOneActor(a, s(0), s(1));
                    else
                        LuaManager.I.sendSignal(place(a), s(0), (int)f(0, 14), s(1), s(2));
                    return true;
                case TaskType.initWaypoints:
                case TaskType.resetwp:
                case TaskType.resetwaypoint:
                case TaskType.resetwaypoints:
                    AIManager.I.initializeWaypoints(ref zm.z, true);
                    return true;
                case TaskType.stopCombatAIActing:
                    AIManager.I.paused = b(0, true);
                    return true;
                case TaskType.resetFleetAI:
                    foreach (Actor other in zm.z.actors.Values)
                        if (Data.actorTypes_array[other.actorTypeIDnum].iAmABoat && !other.controllable)
                        {
                            other.aiTarget = "";
                            other.state.path.Clear();
                            other.destination = -Vector2.One;
                        }
                    return true;
                #endregion

                #region zones and travel
                case TaskType.moveToNewZone:
                    zm.moveToNewZone(s(0), tc(0, TileCoord.NegativeOne), f(0, -1));
                    return true;
                case TaskType.travel:
                case TaskType.travel_noSave:
                    gs.travelToZone(s(0), tc(0, TileCoord.NegativeOne), type == TaskType.travel, f(0, -1));
                    return true;
                case TaskType.travel_point:
                    gs.travelToZone(s(0), (int)f(0), true, f(1, -1));
                    return true;
                case TaskType.travel_g:
                case TaskType.travel_point_g:
                    // Zone and travel point are read from the global variables named.
                    gs.travelToZone(gs.getGlobalVar_string(s(0)), (int)gs.getGlobalVar(s(1)));
                    return true;
                case TaskType.travel_leaveLocation:
                    gs.leaveLocation(tc(0, TileCoord.Zero), !b(0));
                    return true;
                case TaskType.travel_setReturnPath:
                    // An exit back the way the party came (Zone): the zone entered gets a returnPath
                    // exit leading here.
                    zm.moveToNewZone(s(0), new TileCoord(-99, (int)f(0)), -1f, 2.5f, true);
                    return true;
                case TaskType.returnPath:
                    // Arriving fills in the zone left, its tile (or -99,point) and the facing
                    // (ZoneManager); an exit not filled in leads to its zone's travel point.
                    if (tc(0) != null && tc(0).X != -1 && tc(0).Y != -1) gs.travelToZone(s(0), tc(0), true, f(0, -1));
                    else gs.travelToZone(s(0), (int)f(0));
                    return true;
                case TaskType.loadItOnUpYo:
                    zm.moveToNewZone(s(0), tc(0, TileCoord.NegativeOne), f(0, -1), f(1, 0));
                    return true;
                case TaskType.loadSpecialZone:
                    return zm.loadSpecialZone(s(0)) != null;
                case TaskType.loadSpecialZone_precision:
                    {
                        // Set down exactly at the point given (an @X/@Y point, else the tile), where it stays.
                        ZoneManager.SpecialZone sz = zm.loadSpecialZone(s(0));
                        if (sz == null) return false;
                        if (v2s != null && v2s.Count > 0) sz.position = sz.targetPosition = v2s[0];
                        else if (tc(0) != null) sz.position = sz.targetPosition = tc(0).ToVector2();
                        return true;
                    }
                case TaskType.enterPort:
                    {
                        // The port named, else the one the ship is putting in at (ZoneManager keeps
                        // it as tryEnterLoc for the entry dialog): the landing party goes ashore.
                        Location loc = gs.getLocation(s(0, gs.getGlobalVar_string("tryEnterLoc")));
                        if (loc == null) return false;
                        zm.enterLocation(loc);
                        return true;
                    }
                case TaskType.setZonePeaceful:
                    zm.z.peaceful = b(0, true);
                    foreach (Actor other in zm.z.actors.Values) other.refreshPeacefulInvincible();
                    return true;
                case TaskType.setZoneDarkness:
                    zm.z.dark = b(0, true);
                    return true;
                case TaskType.removeZoneFX:
                    zm.z.removeZoneFX(s(0), b(0, true));
                    return true;
                case TaskType.disableTrigger:
                case TaskType.enableTrigger:
                case TaskType.resetTrigger:
                case TaskType.trigger:
                    {
                        Trigger trig = zm.z.getTrigger(s(0));
                        if (trig == null && floats.Count > 0) trig = zm.z.getTrigger((int)f(0));
                        if (trig == null && Data.globalTriggers.ContainsKey(s(0))) trig = Data.globalTriggers[s(0)];
                        if (trig == null) return false;
                        if (type == TaskType.trigger)
                        {
                            trig.executeTrigger(a != null ? a : zm.getPlayer());
                            return true;
                        }
                        if (!gs.triggersFlaggedAsDone.ContainsKey(zm.z.ID))
                            gs.triggersFlaggedAsDone.Add(zm.z.ID, new List<int>());
                        List<int> done = gs.triggersFlaggedAsDone[zm.z.ID];
                        done.Remove(trig.numID);
                        if (type == TaskType.disableTrigger) done.Add(trig.numID);
                        return true;
                    }
                #endregion

                #region global variables
                case TaskType.setGlobalVar:
                case TaskType.setGlobalVarWithCommas:
                    if (type == TaskType.setGlobalVarWithCommas)
                        gs.setGlobalVar(s(0), string.Join(",", strings.GetRange(1, Math.Max(0, strings.Count - 1))));
                    else if (floats.Count > 0) gs.setGlobalVar(s(0), f(0));
                    else if (strings.Count > 1) gs.setGlobalVar(s(0), s(1));
                    else gs.setGlobalVar(s(0), b(0, true));
                    return true;
                case TaskType.setGlobalVar_math:
                    gs.setGlobalVar(s(0), new Formula(s(1)).calculate(a, a));
                    return true;
                case TaskType.setGlobalVar_toOtherGlobalVar:
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(1)));
                    return true;
                case TaskType.setGlobalVar_toPartyActorID:
                    {
                        int num = (int)f(0);
                        gs.setGlobalVar(s(0), num >= 0 && num < gs.partyActors.Count ? gs.partyActors[num].ID : "");
                        return true;
                    }
                case TaskType.setGlobalVarTo0:
                    gs.setGlobalVar(s(0), 0f);
                    return true;
                case TaskType.setGlobalVarToTalkerID:
                case TaskType.setGlobalVarWithTalkerID:
                    gs.setGlobalVar(s(0), InputManager.I.currentActorTalkingTo ?? "");
                    return true;
                case TaskType.setGlobalVarToPartyActorNum:
                    gs.setGlobalVar(s(0), gs.partyActors.Count);
                    return true;
                case TaskType.modGlobalVar:
                    gs.modGlobalVar(s(0), f(0, 1f));
                    return true;
                case TaskType.appendToGlobalVar:
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(0)) + s(1));
                    return true;
                case TaskType.appendToGlobalVar_math:
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(0)) + new Formula(s(1)).calculate(a, a).ToString());
                    return true;
                case TaskType.set:
                    gs.setGlobalVar(s(0), floats.Count > 0 ? f(0) : 1f);
                    return true;
                case TaskType.get:
                    Game1.debug_drawString(s(0), gs.getGlobalVar_string(s(0)));
                    return true;
                case TaskType.calc:
                case TaskType.math:
                    Game1.debug_drawString("calc", new Formula(string.Join(" ", strings)).calculate(a, a).ToString());
                    return true;
                case TaskType.modFame:
                    gs.modFame(s(0), f(0));
                    return true;
                case TaskType.modPlayerFactionFavor:
                    gs.modFavor(s(0), f(0));
                    return true;
                case TaskType.modTalkerFactionFavor:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null) return false;
                        gs.modFavor(talker.faction, f(0));
                        return true;
                    }
                #endregion

                #region saving
                case TaskType.save:
                case TaskType.csave:
                    // A save menu slot (or the console) names the save; without a name it is the autosave.
                    if (s(0) != "")
                        return DataManager.saveGame(s(0));
                    return DataManager.autosave(true);
                case TaskType.quietsave:
                    return DataManager.autosave(false);
                case TaskType.autosaveASAP:
                    zm.autosaveASAP = true;
                    return true;
                #endregion

                #region health
                case TaskType.heal:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.heal(true, 0, f(0, 9999));
                    return true;
                case TaskType.fullrestore:
                case TaskType.fullheal:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.heal(true, 99);
                    return true;
                case TaskType.healparty:
                case TaskType.rest:
                    zm.party_fullHeal(type == TaskType.rest ? 99 : (int)f(1, 0));
                    return true;
                case TaskType.healfaction:
                    foreach (Actor other in zm.z.actors.Values)
                        if (other.faction == s(0)) other.heal(true, 0, f(0, 9999));
                    return true;
                case TaskType.revive:
                case TaskType.reviveall:
                    foreach (Actor other in type == TaskType.reviveall ? partyAndCurrent() : new List<Actor>() { actorNamed(0, a) })
                        if (other != null && other.incapacitated) other.heal(true, 0, f(0, 1));
                    return true;
                case TaskType.returnMissingPartyMembers:
                    gs.returnMissingPartyMembers((int)f(0, 1), b(0));
                    return true;
                case TaskType.refreshStatMods:
                case TaskType.refreshStatModifiers:
                    foreach (Actor other in zm.z.actors.Values) other.refreshStatModifiers(true, true);
                    return true;
                case TaskType.die:
                case TaskType.kill:
                case TaskType.k:
                    // From the console, an actor without a name is the one under the cursor.
                    target = type == TaskType.die || strings.Count > 0 ? actorNamed(0, a) : zm.getActor(InputManager.I.highlightActorID);
                    if (target == null) return false;
                    target.modifyAV("HP", -target.getActorValue("HP"));
                    target.becomeIncapped();
                    return true;
                case TaskType.killall:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.isHostile() && !other.incapacitated && !other.controllable)
                        {
                            other.modifyAV("HP", -other.getActorValue("HP"));
                            other.becomeIncapped();
                        }
                    return true;
                #endregion

                #region effects, sound and camera
                case TaskType.fx:
                    // A given point is a tile, or a screen point for an effect drawn on the screen;
                    // a screen effect without one plays over the view.
                    if (tc(0) != null)
                        Camera.addFXtoQueue(s(0), tc(0).ToVector2(), s(1, "White"));
                    else if (Data.FXs.ContainsKey(s(0)) && Data.FXs[s(0)].positionIsScreenPosition)
                        Camera.addFXtoQueue(s(0), true);
                    else
                        Camera.addFXtoQueue(s(0), zm.adjForHeight(place(a)), s(1, "White"));
                    return true;
                case TaskType.fxOnTalker:
                    target = zm.getActor(InputManager.I.currentActorTalkingTo);
                    if (target == null) return false;
                    Camera.addFXtoQueue(s(0), target.position, target.ID, s(1, "White"));
                    return true;
                case TaskType.fxOnParty:
                    foreach (Actor p in gs.partyActors)
                        Camera.addFXtoQueue(s(0), p.position, p.ID, s(1, "White"));
                    return true;
                case TaskType.speechFX:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.playSpeechSound();
                    return true;
                case TaskType.sfx:
                    SoundManager.I.playSound(s(0), f(0, 1f));
                    return true;
                case TaskType.song:
                case TaskType.playSong:
                    SoundManager.I.playSong(s(0), f(0, 1f));
                    return true;
                case TaskType.damageNumber:
                case TaskType.damageNumber_worldTime:
                    UI.UIManager.I.addDamageNumber(s(0), place(a).ToVector2());
                    return true;
                case TaskType.animate:
                case TaskType.anim:
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    target.animator.Animate(target.getAnim(strings.Count >= 2 ? s(1) : s(0)), f(0, 1f), 0, false, false);
                    return true;
                case TaskType.textOverlay:
                case TaskType.textOverlay_tween:
                case TaskType.textOverlay_dynamic:
                    InputManager.I.assignOverlayText(s(0), 0, f(0), f(1), type == TaskType.textOverlay_tween, type == TaskType.textOverlay_dynamic);
                    return true;
                case TaskType.pointCameraAt:
                case TaskType.cameraAtPoint:
                    Game1.camera.pointCameraAt(place(a));
                    return true;
                case TaskType.lockCameraAt:
                case TaskType.cameraAtPointLock:
                    Game1.camera.pointCameraAt(place(a), true);
                    return true;
                case TaskType.cameraAtPlayer:
                    Game1.camera.pointCameraAt(gs.playerActorID, b(0));
                    return true;
                case TaskType.cameraAtTalker:
                    Game1.camera.pointCameraAt(InputManager.I.currentActorTalkingTo, b(0));
                    return true;
                #endregion

                #region facing
                case TaskType.facingRot:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.facingRot = f(0);
                    return true;
                case TaskType.facingRot0:
                case TaskType.facingRot90:
                case TaskType.facingRot180:
                case TaskType.facingRot270:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.facingRot = type == TaskType.facingRot0 ? 0 : type == TaskType.facingRot90 ? 90 : type == TaskType.facingRot180 ? 180 : 270;
                    return true;
                case TaskType.facingRotParty:
                    zm.setPartyFacingRot(f(0));
                    return true;
                case TaskType.playerFacingRot:
                    target = zm.getPlayer(false, true);
                    if (target == null) return false;
                    target.facingRot = f(0);
                    return true;
                case TaskType.lookAtTalker:
                case TaskType.lookAtPlayer:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        Actor player = zm.getPlayer(false, true);
                        if (talker == null || player == null) return false;
                        if (type == TaskType.lookAtTalker) player.lookAt(talker.position);
                        else talker.lookAt(player.position);
                        return true;
                    }
                #endregion

                #region items
                case TaskType.addItem:
                case TaskType.spawnItem:
                    return zm.addItem(new Item(s(0), (int)f(0, -1)), place(a), b(0));
                case TaskType.removeItem:
                    return zm.removeItems(place(a), s(0), (int)f(0, -1)).Count > 0;
                case TaskType.removeActorItem:
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    return zm.removeItemFromInventory(target.ID, strings.Count >= 2 ? s(1) : s(0), (int)f(0, -1));
                case TaskType.removeAllItems:
                case TaskType.clearitems:
                case TaskType.removeitems:
                    foreach (TileCoord t in zm.getTCWithin(topLeftTC, btmRightTC))
                        if (s(0) == "") zm.removeItems(t);
                        else zm.removeItems(t, s(0));
                    return true;
                case TaskType.giveItem:
                    {
                        target = actorNamed(1, zm.getPlayer(false, true));
                        if (target == null) return false;
                        Item given = new Item(s(0), (int)f(0, -1));
                        if (!target.inventory.addItem(given)) zm.addItem(given, target.positionTC, true);
                        return true;
                    }
                case TaskType.removeItemFromParty:
                    return gs.takeItemFromParty(s(0), (int)f(0, 1));
                #endregion

                #region money
                case TaskType.setMoney:
                    gs.money = (int)f(0);
                    return true;
                case TaskType.addgp:
                case TaskType.add50gp:
                case TaskType.gp:
                    gs.money += type == TaskType.add50gp ? 50 : (int)f(0);
                    return true;
                case TaskType.subtractgp:
                    gs.money = Math.Max(0, gs.money - (int)f(0));
                    return true;
                case TaskType.subtract10gp: gs.money = Math.Max(0, gs.money - 10); return true;
                case TaskType.subtract20gp: gs.money = Math.Max(0, gs.money - 20); return true;
                case TaskType.subtract30gp: gs.money = Math.Max(0, gs.money - 30); return true;
                case TaskType.subtract40gp: gs.money = Math.Max(0, gs.money - 40); return true;
                case TaskType.subtract50gp: gs.money = Math.Max(0, gs.money - 50); return true;
                case TaskType.subtract60gp: gs.money = Math.Max(0, gs.money - 60); return true;
                case TaskType.subtract75gp: gs.money = Math.Max(0, gs.money - 75); return true;
                case TaskType.subtract100gp: gs.money = Math.Max(0, gs.money - 100); return true;
                case TaskType.subtract130gp: gs.money = Math.Max(0, gs.money - 130); return true;
                case TaskType.subtract150gp: gs.money = Math.Max(0, gs.money - 150); return true;
                case TaskType.subtract200gp: gs.money = Math.Max(0, gs.money - 200); return true;
                case TaskType.subtract250gp: gs.money = Math.Max(0, gs.money - 250); return true;
                case TaskType.subtract300gp: gs.money = Math.Max(0, gs.money - 300); return true;
                case TaskType.subtract350gp: gs.money = Math.Max(0, gs.money - 350); return true;
                case TaskType.subtract400gp: gs.money = Math.Max(0, gs.money - 400); return true;
                case TaskType.subtract500gp: gs.money = Math.Max(0, gs.money - 500); return true;
                case TaskType.subtract800gp: gs.money = Math.Max(0, gs.money - 800); return true;
                case TaskType.subtract1000gp: gs.money = Math.Max(0, gs.money - 1000); return true;
                case TaskType.subtract5000gp: gs.money = Math.Max(0, gs.money - 5000); return true;
                case TaskType.subtract10000gp: gs.money = Math.Max(0, gs.money - 10000); return true;
                case TaskType.subtractAllgp:
                    gs.money = 0;
                    return true;
                case TaskType.giveGlobalVarGP:
                    gs.money += (int)gs.getGlobalVar(s(0));
                    return true;
                #endregion

                #region actors
                case TaskType.removeActor:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    zm.removeActor(target.ID, b(0), b(1, true));
                    return true;
                case TaskType.removeTalker:
                    if (zm.getActor(InputManager.I.currentActorTalkingTo) == null) return false;
                    zm.removeActor(InputManager.I.currentActorTalkingTo);
                    return true;
                case TaskType.removeActorType:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.actorTypeID == s(0) && !gs.partyActors.Contains(other))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.removeActors_despawnable:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.canDespawn && !gs.partyActors.Contains(other))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.clearactors:
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (!gs.partyActors.Contains(other))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.setActorFloat:
                case TaskType.setActorBool:
                    {
                        // "setActorFloat,actor,field,value": a public field of the actor.
                        target = actorNamed(0, a);
                        if (target == null) return false;
                        FieldInfo field = typeof(Actor).GetField(s(1));
                        if (field == null) return false;
                        if (type == TaskType.setActorFloat) field.SetValue(target, Convert.ChangeType(f(0), field.FieldType));
                        else field.SetValue(target, b(0));
                        return true;
                    }
                case TaskType.setActorDialogNodeID:
                case TaskType.setMyNode:
                case TaskType.setAsMyNode:
                    if (type == TaskType.setActorDialogNodeID)
                    {
                        target = strings.Count >= 2 ? actorNamed(0, a) : a;
                        if (target == null) return false;
                        target.dialogNodeID = strings.Count >= 2 ? s(1) : s(0);
                    }
                    else
                    {
                        target = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (target == null) return false;
                        target.dialogNodeID = type == TaskType.setAsMyNode ? currentDialogNodeID : s(0);
                    }
                    return true;
                case TaskType.clearDialogNode:
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    if (target == null) return false;
                    target.dialogNodeID = "";
                    return true;
                case TaskType.setActorIdleAnimOverride:
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    target.idleAnimOverride = strings.Count >= 2 ? s(1) : s(0);
                    target.animateIdle();
                    return true;
                case TaskType.giveActorsBaseXP:
                    foreach (Actor other in zm.z.actors.Values)
                        if (s(0) == "" || other.faction == s(0)) other.awardBaseXP();
                    return true;
                case TaskType.moveActor:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    zm.repositionActor(target, tc(0));
                    return true;
                case TaskType.moveActor_point:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    zm.repositionActor(target, new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))));
                    return true;
                case TaskType.movePartyTo:
                    if (tc(0) == null) return false;
                    zm.moveParty(tc(0));
                    return true;
                case TaskType.movePartyTo_point:
                    zm.moveParty(new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))));
                    return true;
                case TaskType.movePartyBy:
                    {
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        zm.moveParty(p.positionTC + new TileCoord((int)f(0), (int)f(1)));
                        return true;
                    }
                case TaskType.moveAllActorsBy:
                    foreach (Actor other in zm.z.actors.Values)
                        other.positionTC = other.positionTC + new TileCoord((int)f(0), (int)f(1));
                    return true;
                case TaskType.path:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    target.state.path = zm.findPath(target.positionTC, tc(0), ref target.movementAoE, 99f, target.ID);
                    return target.state.path.Count > 0;
                case TaskType.pathParty:
                    if (tc(0) == null) return false;
                    foreach (Actor p in gs.partyActors)
                        p.state.path = zm.findPath(p.positionTC, tc(0), ref p.movementAoE, 99f, p.ID);
                    return true;
                case TaskType.destination:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    target.destinationTC = tc(0);
                    target.move();
                    return true;
                case TaskType.movement:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.movement = new Vector2(f(0), f(1));
                    return true;
                case TaskType.mpos:
                    {
                        Actor p = zm.getPlayer(false, true);
                        if (p != null) Game1.debug_drawString("mpos", p.positionTC.X + "," + p.positionTC.Y);
                        return p != null;
                    }
                #endregion

                #region party
                case TaskType.addToParty:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    gs.addToParty(target.ID, true, true, b(0));
                    return true;
                case TaskType.addTalkerToParty:
                case TaskType.addTalkerToParty_temp:
                    if (zm.getActor(InputManager.I.currentActorTalkingTo) == null) return false;
                    gs.addToParty(InputManager.I.currentActorTalkingTo);
                    return true;
                case TaskType.removeFromParty:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    gs.removeFromParty(target.ID, b(0), b(1));
                    return true;
                case TaskType.changePlayerActor:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    InputManager.I.changePlayerActor(target.ID, b(0));
                    return true;
                #endregion

                #region spawning
                case TaskType.spawn_actorPrefab:
                case TaskType.spawn_actorPrefab_point:
                    {
                        if (!Data.actorPrefabs.ContainsKey(s(0))) return false;
                        Actor spawned = Actor.cloneActor(Data.actorPrefabs[s(0)], zm.getUnusedActorID(s(0)), true);
                        TileCoord at = type == TaskType.spawn_actorPrefab_point ? new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))) : place(a);
                        spawned.positionTC = at;
                        zm.addActor(spawned, true);
                        return true;
                    }
                case TaskType.spawn:
                case TaskType.spawn_g:
                case TaskType.spawn_g_nearPlayer:
                    {
                        string spawnID = type == TaskType.spawn ? s(0) : gs.getGlobalVar_string(s(0));
                        if (!Data.spawnData.ContainsKey(spawnID)) return false;
                        TileCoord at = place(a);
                        if (type == TaskType.spawn_g_nearPlayer && zm.getPlayer(false, true) != null) at = zm.getPlayer(false, true).positionTC;
                        List<Actor> group = Data.spawnData[spawnID].createActors(zm.getUnusedActorID(spawnID), f(0, gs.getPartyPowerLevel()));
                        // Each one takes the nearest free tile around the spot, in growing squares.
                        List<TileCoord> taken = new List<TileCoord>();
                        foreach (Actor spawned in group)
                        {
                            spawned.positionTC = at;
                            for (int r = 0; r < 8; r++)
                            {
                                List<TileCoord> free = zm.getOccupiableTCWithin(at - TileCoord.One * r, at + TileCoord.One * r, spawned);
                                free.RemoveAll(t => taken.Contains(t) || zm.getActorAt(t) != null);
                                if (free.Count == 0) continue;
                                spawned.positionTC = zm.getNearestTileCoord(free, at);
                                break;
                            }
                            taken.Add(spawned.positionTC);
                        }
                        zm.addActors(group, true);
                        return group.Count > 0;
                    }
                case TaskType.spawn_actorPrefab_point_specialZone:
                    {
                        // "prefab,zone,point[,set]": on a travel point of a special zone (the one
                        // loaded last when none is named).
                        ZoneManager.SpecialZone sz = s(1) != "" ? zm.getSpecialZone(s(1)) : (zm.specialZones.Count > 0 ? zm.specialZones[zm.specialZones.Count - 1] : null);
                        if (sz == null || !Data.actorPrefabs.ContainsKey(s(0))) return false;
                        Actor spawned = Actor.cloneActor(Data.actorPrefabs[s(0)], zm.getUnusedActorID(s(0)), true);
                        List<TileCoord> at = new List<TileCoord>();
                        List<float> rot = new List<float>();
                        Zone inZone = sz.zone;
                        zm.getNearestItem(TileCoord.One, ref at, ref rot, ref inZone, 999, "", ItemType.getTravelPoint((int)f(0), (int)f(1)), (int)f(0) + 1);
                        if (at.Count > 0)
                        {
                            spawned.positionTC = at[0];
                            spawned.facingRot = rot[0];
                        }
                        zm.settingUpSpecialZone = sz.zone.ID;
                        zm.addActor(spawned, true);
                        zm.settingUpSpecialZone = "";
                        return true;
                    }
                case TaskType.spawn_fleet:
                    return FleetManager.I.spawnFleet(s(0), b(0), b(1), s(1), s(2), s(3), f(0), place(a), true) != null;
                #endregion

                #region dialog and interaction
                case TaskType.talk:
                case TaskType.tryDialog:
                case TaskType.talkToOtherActor:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    return InputManager.I.talkToActor(target.ID, true, type == TaskType.talk ? "" : s(1));
                case TaskType.tryDialog_commodore:
                case TaskType.talkToCommodore:
                    {
                        Fleet fleet = FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo));
                        if (fleet == null || fleet.getCommodore(false) == null) return false;
                        return InputManager.I.talkToActor(fleet.getCommodore(false).ID, true, s(0));
                    }
                case TaskType.exitDialog:
                    InputManager.I.changeMode(zm.combatMode ? InputManager.gameMode.combat : InputManager.gameMode.travel);
                    return true;
                case TaskType.setDialogWindowSizeY:
                case TaskType.setNPCDialogWindowSizeY:
                case TaskType.setOnlyNPCDialogWindowSizeY:
                    InputManager.I.resizeNPCDialogWindow(f(0), type == TaskType.setOnlyNPCDialogWindowSizeY);
                    return true;
                case TaskType.setDialogWindowSizeYAuto:
                    InputManager.I.resizeNPCDialogWindowAuto();
                    return true;
                case TaskType.setPCDialogWindowSizeY:
                case TaskType.resetPCDialogWindowSizeY:
                    InputManager.I.resizePCDialogWindow(type == TaskType.setPCDialogWindowSizeY ? f(0) : 0);
                    return true;
                case TaskType.showCharstats:
                    InputManager.I.forceShowCharstats();
                    return true;
                case TaskType.showQuickslots:
                    InputManager.I.forceShowQuickslots();
                    return true;
                case TaskType.setCombatUIVisible:
                    InputManager.I.setCombatUIVisible(b(0, true));
                    return true;
                case TaskType.setMainMenuUIVisible:
                    InputManager.I.setMainMenuVisible(b(0, true));
                    return true;
                case TaskType.UIPartInputCommand:
                    InputManager.I.handleUIPartInput(s(0), s(1), f(0, -1), s(2), f(1, -1));
                    return true;
                case TaskType.enterBuyMode:
                case TaskType.enterSellMode:
                case TaskType.enterSellMode_stash:
                case TaskType.enterSellMode_cargo:
                    {
                        // The trade screen: the trader's goods beside the party's stash (or cargo).
                        // The window traded from opens last, so it lies on top where they overlap.
                        Actor trader = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (trader == null) return false;
                        Globals.tradeMode = true;
                        Container partyGoods = type == TaskType.enterSellMode_cargo ? gs.cargoInventory : gs.stashInventory;
                        if (type == TaskType.enterBuyMode)
                            InputManager.I.openContainerUI(partyGoods, "", null, null, false, true, false, true, true, false, false, true, false);
                        InputManager.I.openContainerUI(trader.inventory, trader.ID, null, null, true, true, false, true, true, true, false, true, false);
                        if (type != TaskType.enterBuyMode)
                            InputManager.I.openContainerUI(partyGoods, "", null, null, false, true, false, true, true, false, false, true, false);
                        return true;
                    }
                case TaskType.openCargo:
                    InputManager.I.openContainerUI(gs.cargoInventory);
                    return true;
                case TaskType.setBuyPriceMult:
                    Globals.buyPriceMult = f(0, 1f);
                    return true;
                case TaskType.gotoNodeIf:
                case TaskType.gotoIf:
                    // "gotoNodeIf,formula,node[,otherwise]": the dialog moves on when the formula holds.
                    if (new Formula(s(0)).calculate(a, a) > 0)
                        InputManager.I.changeToDialogNode(s(1));
                    else if (s(2) != "")
                        InputManager.I.changeToDialogNode(s(2));
                    else return false;
                    return true;
                case TaskType.setMyNodeIf:
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    if (target == null || new Formula(s(0)).calculate(target, target) <= 0) return false;
                    target.dialogNodeID = s(1);
                    return true;
                case TaskType.getResponse_combat:
                case TaskType.getResponse_peace:
                case TaskType.getResponse_bribe:
                    {
                        // The one being talked to weighs its side against the party and answers.
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        Actor player = zm.getPlayer(false, true);
                        if (talker == null || player == null) return false;
                        string intent = type == TaskType.getResponse_combat ? "combat" : type == TaskType.getResponse_peace ? "peace" : "bribe";
                        string node = talker.getNegotiationResponse(intent, zm.getPowerLevelOfActorCombatGroup(talker.ID), gs.getPartyPowerLevel(), talker.isHostile() ? 1f : 0f, player.actorTypeID);
                        InputManager.I.changeToDialogNode(node);
                        return true;
                    }
                case TaskType.peace:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null) return false;
                        zm.setFactionHostile(talker.faction, false, false);
                        return true;
                    }
                case TaskType.learnJournalEntry:
                    return gs.tryLearnNewJournalEntry(s(0), !b(0));
                case TaskType.openJournal:
                case TaskType.openJournal_interactive:
                    InputManager.I.refreshJournal();
                    return true;
                #endregion

                #region combat
                case TaskType.enterCombat:
                case TaskType.playerInitiateCombat:
                    {
                        Actor at = type == TaskType.playerInitiateCombat ? zm.getPlayer(false, true) : (a ?? zm.getPlayer(false, true));
                        if (at == null) return false;
                        if (InputManager.I.currentMode == InputManager.gameMode.dialog && !zm.combatMode)
                        {
                            // Picked in a dialog: the fight starts once the dialog has closed, so
                            // closing it does not put dialog mode back over the combat.
                            zm.enterCombatASAP = true;
                            zm.enterCombatAt = at.position;
                            zm.enterCombatRadius = (int)f(0, 14);
                            zm.enterCombatActor = at.ID;
                            return true;
                        }
                        return zm.enterCombatMode(at.position, (int)f(0, 14), at.ID);
                    }
                case TaskType.enterCombat_timer:
                    {
                        // Run from a timer once the scene is set (boarding): the fight starts now,
                        // around the player.
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        return zm.enterCombatMode(p.position, (int)f(1, 28), p.ID, true, true);
                    }
                case TaskType.enemyInitiateCombat:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                        if (talker == null) return false;
                        talker.hostile = true;
                        return talker.initiateCombat();
                    }
                case TaskType.exitCombat:
                case TaskType.win:
                    if (!zm.combatMode) return false;
                    zm.exitCombatMode(type == TaskType.win || b(0, true), false, true);
                    return true;
                case TaskType.flee:
                case TaskType.enemyFlee:
                    target = type == TaskType.enemyFlee ? zm.getActor(InputManager.I.currentActorTalkingTo) : actorNamed(0, a);
                    if (target == null) return false;
                    return zm.actorTryFlee(target.ID);
                case TaskType.enterFleetBattle:
                case TaskType.enterFleetBattle_player:
                    {
                        string enemyID = s(0, InputManager.I.currentActorTalkingTo);
                        if (zm.getActor(enemyID, true) == null) return false;
                        zm.enterFleetBattle(enemyID, s(1), type == TaskType.enterFleetBattle_player);
                        return true;
                    }
                case TaskType.setupPartyFromGVars:
                    {
                        // Back from the fleet battle: the flagship is the party again, at the zone
                        // and tile enterFleetBattle stored in the global variables.
                        string prevZone = gs.getGlobalVar_string("playerPrevZone");
                        if (prevZone == "") return false;
                        gs.swapToBoatOrCrew(true);
                        zm.moveToNewZone(prevZone, new TileCoord((int)gs.getGlobalVar("playerX"), (int)gs.getGlobalVar("playerY")));
                        return true;
                    }
                case TaskType.boardActor:
                    zm.moveToBoardingZone(s(0), s(1, gs.playerActorID), f(0, 80f), f(1, 9f));
                    return true;
                case TaskType.gameOver:
                    zm.gameOver();
                    return true;
                case TaskType.enemyMoraleUp:
                case TaskType.enemyMoraleDown:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null) return false;
                        foreach (Actor other in zm.getActorsFromTileCoords(talker.positionTC, 14, talker.faction))
                            other.applyAVEffect("morale", type == TaskType.enemyMoraleUp ? f(0, 1) : -f(0, 1), -1);
                        return true;
                    }
                case TaskType.playerMoraleUp:
                case TaskType.crewMorale:
                    gs.modCrewMorale(f(0, 10));
                    return true;
                #endregion

                #region world
                case TaskType.time:
                    gs.advanceWorldTime(f(0, 1));
                    return true;
                case TaskType.weather:
                    {
                        WeatherType w;
                        if (!Enum.TryParse(s(0), true, out w)) return false;
                        gs.setWeather(w);
                        return true;
                    }
                case TaskType.resetLocations:
                case TaskType.resetlocations:
                    gs.resetLocation();
                    return true;
                case TaskType.resetloc:
                case TaskType.resetlocation:
                case TaskType.refreshloc:
                    gs.resetLocation(s(0));
                    return true;
                case TaskType.resetprocgen:
                    gs.resetProcgenLocations();
                    return true;
                case TaskType.enterLocation:
                    {
                        Location loc = gs.getLocation(s(0));
                        if (loc == null) return false;
                        zm.enterLocation(loc);
                        return true;
                    }
                case TaskType.invest:
                    {
                        // The player pays the sum into the place, for its wealth and the player's favour there.
                        Location loc = gs.getLocation(s(0)) ?? gs.getCurrentLocation();
                        int gp = (int)f(0);
                        if (loc == null || gs.money < gp) return false;
                        gs.money -= gp;
                        loc.invest("player", gp, true);
                        return true;
                    }
                case TaskType.resetfog:
                case TaskType.fog:
                    gs.initFogOfWar(zm.z.ID, zm.z.sizeX, zm.z.sizeY, true);
                    return true;
                case TaskType.setZoneSongs:
                    zm.z.travelSong = s(0, zm.z.travelSong);
                    zm.z.combatSong = s(1, zm.z.combatSong);
                    return true;
                case TaskType.discoverFog:
                    zm.playerActor_discoverFogOfWar(zm.getPlayer(false, true), tc(0), 0f, f(0));
                    return true;
                case TaskType.safe:
                    zm.safe = b(0, true);
                    return true;
                case TaskType.advanceTimers:
                    return zm.advanceToNextTimer(f(0, 9999), f(0, -1), b(0));
                case TaskType.changeScreenResolution2:
                    Game1.changeScreenResolution2();
                    return true;
                case TaskType.maximizeWindowSet:
                    Game1.maximizeWindowSet(b(0, true));
                    return true;
                case TaskType.maximizeWindowIfTrue:
                    // The title sets the bool when the window is to open maximized.
                    if (b(0)) Game1.maximizeWindowSet(true);
                    return true;
                #endregion

                #region platform
                case TaskType.trySetAchievement:
                case TaskType.trySetStat:
                case TaskType.getSteamStat:
                case TaskType.resetachievements:
                    // Achievements and stats live on the platform service, which is not running.
                    return SteamAPI.IsSteamRunning();
                case TaskType.uploadmod:
                case TaskType.editmod:
                case TaskType.editmodtags:
                    Tasker.modToUploadName = s(0);
                    Tasker.modToUploadTags = strings.Count > 1 ? strings.GetRange(1, strings.Count - 1) : new List<string>();
                    Tasker.editingModTagsOnly = type == TaskType.editmodtags;
                    if (!SteamAPI.IsSteamRunning())
                    {
                        InputManager.I.askForConfirmation("Mod upload failed: Steam is not running!", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                        return false;
                    }
                    return true;
                case TaskType.getmod:
                case TaskType.loadModPageInBrowser:
                    {
                        // The workshop, or the page of the mod uploaded last, opens through Steam.
                        if (!SteamAPI.IsSteamRunning()) return false;
                        string page = type == TaskType.getmod ? "steam://url/SteamWorkshopPage/" + Globals.STEAM_APPID : "steam://url/CommunityFilePage/" + Tasker.recentModID.m_PublishedFileId;
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(page) { UseShellExecute = true });
                        return true;
                    }
                #endregion

                #region console
                case TaskType.help:
                case TaskType.h:
                case TaskType.listfx:
                case TaskType.listav:
                case TaskType.howmany:
                case TaskType.go:
                case TaskType.xp:
                case TaskType.allxp:
                case TaskType.xpall:
                case TaskType.godmode:
                case TaskType.gm:
                case TaskType.debug:
                case TaskType.dm:
                case TaskType.realtime:
                case TaskType.toggleTooltips:
                case TaskType.toggleDamageNumbers:
                case TaskType.toggleDebugMessages:
                case TaskType.toggleCombat:
                case TaskType.allc:
                case TaskType.allclass:
                case TaskType.retro:
                case TaskType.bighead:
                case TaskType.loadtxt:
                    return executeConsoleCommand(a);
                #endregion

                default:
                    Game1.debug_error("Task type '" + type + "' is not carried out here.");
                    return false;
            }
        }

        #region console
        // The debug console's own commands (the task types from retro on): help and lists, going
        // to a zone or tile, debug switches, XP, and reading a data file. They answer in the
        // console's text lines (the debug strings drawn over the console backdrop).

        /// <summary>Longest line the console answers in before it wraps.</summary>
        const int consoleLineLength = 96;

        /// <summary>
        /// Whether a console entry is one of the console's own commands: a task ID from the table,
        /// or a task type from the console part of the list on.
        /// </summary>
        static bool isConsoleCommand(string name)
        {
            if (Data.taskTypeInfo.ContainsKey(name)) return true;
            TaskType t;
            return Enum.TryParse(name, out t) && t >= TaskType.retro;
        }

        /// <summary>
        /// Shows words in the console as lines under key, key2, key3... in place of what the
        /// command showed before.
        /// </summary>
        static void consoleAnswer(string key, string heading, IEnumerable<string> words)
        {
            for (int n = 2; Game1.debug_getString(key + n) != ""; n++)
                Game1.debug_clearDrawString(key + n);
            List<string> lines = new List<string>();
            string line = heading;
            foreach (string w in words)
            {
                if (line.Length > 0 && line.Length + 1 + w.Length > consoleLineLength)
                {
                    lines.Add(line);
                    line = "";
                }
                line += (line.Length > 0 ? " " : "") + w;
            }
            lines.Add(line);
            for (int i = 0; i < lines.Count; i++)
                Game1.debug_drawString(i == 0 ? key : key + (i + 1), lines[i]);
        }

        static List<string> startingWith(IEnumerable<string> names, string prefix)
        {
            List<string> found = new List<string>();
            foreach (string n in names)
                if (n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) found.Add(n);
            return found;
        }

        /// <summary>Sets a debug switch to the bool given, else flips it, and shows it.</summary>
        bool consoleSwitch(ref bool setting)
        {
            setting = b(0, !setting);
            Game1.debug_drawString(type.ToString(), setting.ToString());
            return true;
        }

        private bool executeConsoleCommand(Actor a)
        {
            GameState gs = Game1.currentGameState;
            ZoneManager zm = ZoneManager.I;
            switch (type)
            {
                case TaskType.help:
                case TaskType.h:
                    {
                        // "help" lists the console's commands; "help word" tells what the command
                        // does, or lists every command (task types included) starting with word.
                        string word = s(0);
                        string description;
                        if (word != "" && Data.consoleCommandDescriptions.TryGetValue(word, out description))
                        {
                            TaskTypeInfo info;
                            if (Data.taskTypeInfo.TryGetValue(word, out info))
                            {
                                if (info.data1Text != "") description += " (" + info.data1Text + (info.data2Text != "" ? ", " + info.data2Text : "") + ")";
                            }
                            consoleAnswer("help", word + ":", new string[] { description != "" ? description : "no description." });
                            return true;
                        }
                        List<string> names = new List<string>();
                        foreach (string name in Data.consoleCommandDescriptions.Keys)
                            if (word == "" ? isConsoleCommand(name) : name.StartsWith(word, StringComparison.OrdinalIgnoreCase))
                                names.Add(name);
                        if (names.Count == 0)
                        {
                            Game1.debug_error("No command starts with '" + word + "'.");
                            return false;
                        }
                        consoleAnswer("help", word == "" ? "Commands (help word, Tab completes):" : "", names);
                        return true;
                    }
                case TaskType.listfx:
                    consoleAnswer("listfx", "", startingWith(Data.FXs.Keys, s(0)));
                    return true;
                case TaskType.listav:
                    consoleAnswer("listav", "", startingWith(Data.avs.Keys, s(0)));
                    return true;
                case TaskType.howmany:
                    Game1.debug_drawString("howmany", s(0) + ": " + zm.numOfItems(s(0)));
                    return true;

                case TaskType.go:
                    // "go zone [x y]" loads the zone (at the tile given); "go x y" puts the party
                    // on that tile of this zone.
                    if (s(0) != "")
                    {
                        if (!DataManager.checkIfZoneExistsInZoneData(s(0)) && !DataManager.checkIfZoneExistsInCurrentData(s(0)))
                        {
                            Game1.debug_error("No zone called '" + s(0) + "'.");
                            return false;
                        }
                        gs.travelToZone(s(0), floats.Count >= 2 ? new TileCoord((int)f(0), (int)f(1)) : TileCoord.NegativeOne, false);
                        return true;
                    }
                    if (floats.Count < 2 || zm.getPlayer(false, true) == null) return false;
                    zm.moveParty(new TileCoord((int)f(0), (int)f(1)));
                    Game1.camera.pointCameraAt(gs.playerActorID, true);
                    return true;

                case TaskType.xp:
                case TaskType.allxp:
                case TaskType.xpall:
                    {
                        // "xp amount [actor]" for the player (or the actor named), allxp for the
                        // whole party.
                        List<Actor> to = type == TaskType.xp ? new List<Actor>() { actorNamed(0, zm.getPlayer(false, true)) } : partyAndCurrent();
                        bool any = false;
                        foreach (Actor p in to)
                            if (p != null)
                            {
                                p.awardXP((int)f(0, 100), "", true, false, false, true, true);
                                any = true;
                            }
                        return any;
                    }
                case TaskType.godmode:
                case TaskType.gm:
                    {
                        // The party cannot be killed while it is on.
                        bool on = true;
                        foreach (Actor p in gs.partyActors) if (p.unkillable) on = false;
                        on = b(0, on);
                        foreach (Actor p in gs.partyActors) p.unkillable = on;
                        Game1.debug_drawString(type.ToString(), on.ToString());
                        return true;
                    }

                case TaskType.debug:
                case TaskType.dm:
                    return consoleSwitch(ref Globals.debugMode);
                case TaskType.realtime:
                    return consoleSwitch(ref Globals.realtimeMode);
                case TaskType.toggleTooltips:
                    return consoleSwitch(ref Globals.drawTooltips);
                case TaskType.toggleDamageNumbers:
                    return consoleSwitch(ref Globals.drawDamageNumbers);
                case TaskType.toggleDebugMessages:
                    return consoleSwitch(ref Globals.drawDebugMessages);
                case TaskType.toggleCombat:
                    return consoleSwitch(ref Globals.enableCombatMode);
                case TaskType.allc:
                case TaskType.allclass:
                    return consoleSwitch(ref Globals.unlockAllClasses);
                case TaskType.retro:
                    return consoleSwitch(ref Globals.RetroVisualsMode);
                case TaskType.bighead:
                    return consoleSwitch(ref Globals.bigHeadMode);

                case TaskType.loadtxt:
                    // Reads a data file (a path, or a name the data folders hold) over the data.
                    if (DataManager.loadTextFile(s(0))) return true;
                    Game1.debug_error("No data file '" + s(0) + "'.");
                    return false;
            }
            return false;
        }
        #endregion
    }
}
