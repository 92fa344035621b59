/*
 * Carries out one task. executeTask fills in a missing tile rectangle, looks up the task's actor,
 * and stops early when the requirement formula comes out at 0 or less. A task ID then hands
 * everything to the function registered in Data.taskTypeInfo, which the static constructor fills
 * before any task is made; otherwise a large switch on the task type does the work, reading inputs
 * through s, f, b and tc so that a missing entry falls back to a default. The cases change shared
 * state held by Game1.currentGameState, ZoneManager.I, InputManager.I and the camera, and report
 * false when an input names nothing they can find; some clear Tasker.tasksToExecute so that
 * nothing queued there runs. The debug console's own types go on to executeConsoleCommand, whose
 * answers are drawn as debug strings through consoleAnswer and consoleSwitch.
 */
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
            // A null list, an index past the end and an empty entry all give the fallback.
            // Example: with strings {"a",""}, s(1,"z") gives "z" and s(0,"z") gives "a". So a task
            // written with an empty field reads exactly as if the field were left off.
            return strings != null && strings.Count > i && !string.IsNullOrEmpty(strings[i]) ? strings[i] : fallback;
        }

        /// <summary>
        /// Unlike s, a float that is present is returned even when it is 0. A written 0 and a
        /// missing float can therefore only be told apart by floats.Count, which is why several
        /// cases below test the count before they change anything.
        /// </summary>
        private float f(int i, float fallback = 0f)
        {
            return floats != null && floats.Count > i ? floats[i] : fallback;
        }

        /// <summary>
        /// As with f, a bool that is present is kept even when false; the fallback only stands in
        /// for a bool that was not given. So b(0, true) makes "on" the default of switch-like
        /// tasks, and only an explicit false turns them off.
        /// </summary>
        private bool b(int i, bool fallback = false)
        {
            return bools != null && bools.Count > i ? bools[i] : fallback;
        }

        /// <summary>The i-th tile given; a missing one, or (-1,-1), is fallback.</summary>
        private TileCoord tc(int i, TileCoord fallback = null)
        {
            // Entries equal to TileCoord.NegativeOne count as absent too, so callers can treat it
            // as the unset marker. The test tc(0) != null is how many cases below ask whether a
            // tile was given at all.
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
            // Checked before the lookup, so an omitted actor string never reaches
            // getActorIDOfReplaceString. The task's own actor may itself be null, and every caller
            // here then treats the null as a failure.
            if (name == "") return taskActor;
            // The replace word (player, talker and the rest) is turned into an actor ID first,
            // then looked up. A name that matches nothing comes back as null to the caller, which
            // logs or fails as it chooses.
            return ZoneManager.I.getActor(getActorIDOfReplaceString(name, taskActor), true, true);
        }

        /// <summary>
        /// The task's place: its first tile, else its actor's tile, else the player's tile.
        /// </summary>
        private TileCoord place(Actor a)
        {
            // Example of the fallback chain: a task with no tiles, run by actor A, gives A's tile;
            // with no actor it gives the player's tile; with no player either it ends at getXY().
            TileCoord t = tc(0);
            if (t != null) return t;
            if (a != null) return a.positionTC;
            Actor p = ZoneManager.I.getPlayer(false, true);
            return p != null ? p.positionTC : getXY();
        }

        /// <summary>
        /// Used by every element case to turn the text into an Element value.
        /// </summary>
        private static Element parseElement(string name)
        {
            Element e;
            // The true argument makes the match case-insensitive, so "Fire" and "fire" parse
            // alike. An unknown name logs an error and returns Element.none, and the element cases
            // then carry on with that value rather than failing.
            if (Enum.TryParse(name, true, out e)) return e;
            Game1.debug_error("No element called '" + name + "'.");
            return Element.none;
        }

        private List<Actor> partyAndCurrent()
        {
            // A fresh list copied from partyActors, so a loop over it is not disturbed if the
            // party list changes while the loop body runs.
            return new List<Actor>(Game1.currentGameState.partyActors);
        }

        /// <summary>The actor found, or null with the game's error line naming what was asked for.</summary>
        private static Actor mustExist(Actor found, string asked)
        {
            // The lookup has already been done by the caller; asked is only used in the message,
            // so any text that identifies the request will do.
            if (found == null) Game1.debug_error("No actor '" + asked + "'.");
            return found;
        }

        private static bool isItemType(string itemID)
        {
            // Checked before an Item is built from the ID, so an unknown ID logs a line naming it
            // and the calling case returns false before anything changes.
            if (Data.itemTypes.ContainsKey(itemID)) return true;
            Game1.debug_error("No item called '" + itemID + "'.");
            return false;
        }

        /// <summary>The item type a global variable holds; null, with the game's error line, when it holds none.</summary>
        private static string itemOfGlobalVar(string var)
        {
            string itemID = Game1.currentGameState.getGlobalVar_string(var);
            // The variable's text has to be a key of Data.itemTypes; anything else, including a
            // variable that was never set, falls through to the error line and null.
            if (Data.itemTypes.ContainsKey(itemID)) return itemID;
            Game1.debug_error("The global variable '" + var + "' names no item.");
            return null;
        }

        /// <summary>
        /// The location the i-th string names, else the one the party is at; null, with the
        /// game's error line, when there is none.
        /// </summary>
        private Location locationNamed(int i)
        {
            // s(i) is read up to three times here. An empty string means the location the party is
            // at, so "refreshLocQuests" with no string refreshes the board of the current place.
            Location loc = s(i) != "" ? Game1.currentGameState.getLocation(s(i)) : Game1.currentGameState.getCurrentLocation();
            // The message depends on which lookup failed: a named location that does not exist, or
            // no current location at all.
            if (loc == null) Game1.debug_error(s(i) != "" ? "No location called '" + s(i) + "'." : "The party is at no location.");
            return loc;
        }

        /// <summary>
        /// Takes the price from the party's money; when it is short, says so as the trade screen
        /// does and takes nothing.
        /// </summary>
        private static bool pay(int price)
        {
            // Checked before subtracting, so a purchase never drives money below zero. A price of
            // 0 always succeeds and leaves money as it was.
            if (Game1.currentGameState.money < price)
            {
                // The same one-button prompt the other short messages in this file use; the caller
                // gets false and changes nothing.
                InputManager.I.askForConfirmation("Not enough $...", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return false;
            }
            // Only reached when money covers the price; for example 120 money and a price of 50
            // leaves 70.
            Game1.currentGameState.money -= price;
            return true;
        }

        /// <summary>
        /// Buys the quantity of a cargo good into the hold at its buy price, out of the seller's
        /// container when one is given; the hold must have the room, as in the trade screen.
        /// </summary>
        private static bool buyIntoCargo(string itemID, int quantity, Container seller = null)
        {
            GameState gs = Game1.currentGameState;
            if (!isItemType(itemID)) return false;
            // Room in the hold is checked against the quantity asked for, before it is cut down to
            // what the seller actually holds.
            if (gs.getCargoSpace() < quantity)
            {
                InputManager.I.askForConfirmation("Cargo is full!", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return false;
            }
            // Example: asking for 10 food from a seller holding 4 buys 4. A seller holding none
            // makes quantity 0, and the purchase stops just below.
            if (seller != null) quantity = Math.Min(quantity, seller.numOfItem(itemID));
            if (quantity <= 0)
            {
                Game1.debug_error("No '" + itemID + "' left to buy.");
                return false;
            }
            // The price is worked out for the quantity after the clamp. When money is short, pay
            // shows its prompt and returns false, so neither the seller nor the hold is touched.
            if (!pay(Data.itemTypes[itemID].getBuyPrice(quantity, false))) return false;
            // By slot, so an endless stack (a port's food) stays.
            if (seller != null) seller.removeItem(seller.getSlotOfItem(itemID), quantity);
            // The hold gets one new Item of the bought quantity. Without a seller the goods come
            // from no container, as buyFood does when the market holds no food.
            gs.cargoInventory.addItem(new Item(itemID, quantity));
            return true;
        }

        /// <summary>A job of the place's notice board in words, with its pay.</summary>
        private static string describeJob(Location loc, int n)
        {
            // The goal is shown by the name of whatever it matches first: a location, then an item
            // type, then an actor type; when it matches none the raw goal text stays.
            string goal = loc.questGoals[n];
            if (Game1.currentGameState.getLocation(goal) != null) goal = Game1.currentGameState.getLocation(goal).name;
            else if (Data.itemTypes.ContainsKey(goal)) goal = Data.itemTypes[goal].name;
            else if (Data.actorTypes.ContainsKey(goal)) goal = Data.actorTypes[goal].name;
            // Example: type "cargo", a goal naming an item type called Cloth, and a reward of 200
            // give "cargo: Cloth ($200)".
            return loc.questTypes[n] + ": " + goal + " ($" + loc.questRewards[n] + ")";
        }

        /// <summary>The dialog node the task is an effect of, else the one shown (for the console).</summary>
        private string dialogNodeHere()
        {
            // currentDialogNodeID is set when this task runs as an effect of a node; when it is
            // empty, the node InputManager is showing is used instead.
            return currentDialogNodeID != "" ? currentDialogNodeID : InputManager.I.currentDialogNode;
        }

        /// <summary>
        /// The current dialog node's options made by code (those whose first effect starts with
        /// effectPrefix) are replaced by the ones given, put before the node's own options.
        /// </summary>
        private bool setDialogOptions(string effectPrefix, List<Dialog.DialogOption> options)
        {
            Dialog.DialogNode node;
            if (!Data.dialogNodes.TryGetValue(dialogNodeHere(), out node))
            {
                Game1.debug_error("Task type '" + type + "' builds the options of a dialog node; there is none here.");
                return false;
            }
            // Generated options are recognized by their first special effect, for instance
            // "jobDialogOptions,2". Removing them first means that building the options again
            // replaces the old set instead of adding duplicates, while options without effects are
            // kept.
            node.dialogOptions.RemoveAll(o => o.specialEffect.Count > 0 && o.specialEffect[0].StartsWith(effectPrefix));
            // InsertRange at index 0 keeps the given order and puts the new options ahead of the
            // node's own. The node in Data.dialogNodes is changed in place, so the options stay on
            // it for later visits.
            node.dialogOptions.InsertRange(0, options);
            return true;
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
            // The help case reads the descriptions and input labels of these entries, so the texts
            // given here are what the console shows for them.
            TaskTypeInfo timeSpeed = new TaskTypeInfo("timeSpeed", "Changes how fast time runs for a while.", "", "", 0, 0, 2);
            timeSpeed.taskFunction = (topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s) =>
            {
                // floats[0] and floats[1] are indexed directly rather than through f, so this task
                // needs both floats: the speed factor and how long it applies.
                Game1.camera.timeSpeedMod = floats[0];
                Game1.camera.timeSpeedModDuration = floats[1];
                return true;
            };
            // Assignment by key rather than Add, so an entry of the same name already in the table
            // is replaced instead of causing an exception.
            Data.taskTypeInfo["timeSpeed"] = timeSpeed;

            TaskTypeInfo mountActor = new TaskTypeInfo("mountActor", "Puts the first actor on the second as its rider.", "rider ID", "mount ID", 0, 2);
            mountActor.taskFunction = (topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s) =>
            {
                // Looked up by plain ID through getActor, without the replace words (player,
                // talker...) that actorNamed understands.
                Actor rider = ZoneManager.I.getActor(strings[0]);
                Actor mount = ZoneManager.I.getActor(strings[1]);
                // Either actor missing makes the task fail before mount is called, so nothing is
                // left half done.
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
            // A null corner becomes 0,0, and a null bottom-right copies the top-left, so area
            // cases run on a task with no tiles cover just that one tile.
            if (topLeftTC == null) topLeftTC = TileCoord.Zero;
            if (btmRightTC == null) btmRightTC = topLeftTC;
            // The task's actor, which may be null; the cases below check it, fall back to the
            // player, or fail.
            Actor a = ZoneManager.I.getActor(actorID, true, true);

            // An empty formula or the literal "1" is taken as met without calculating it.
            // Otherwise the formula is calculated with the task's actor on both sides and the
            // task's place as the tile, and any result of 0 or less ends the task with false
            // before it does anything.
            if (fReq != null && fReq.formulaString != "" && fReq.formulaString != "1")
                if (fReq.calculate(a, a, 0, false, 0, place(a)) <= 0)
                    return false;

            // A task ID takes over completely: the registered function runs and the type switch
            // below is never reached.
            if (taskID != "")
            {
                TaskTypeInfo info;
                // The function receives the rectangle, the actor and all five input lists exactly
                // as they are, without the fallbacks s, f, b and tc apply.
                if (Data.taskTypeInfo.TryGetValue(taskID, out info) && info.taskFunction != null)
                    return info.taskFunction(topLeftTC, btmRightTC, a, strings, floats, bools, tileCoords, v2s);
                // An ID that is missing from the table, or present without a function, logs an
                // error and fails.
                Game1.debug_error("Task '" + taskID + "' has nothing to run.");
                return false;
            }

            GameState gs = Game1.currentGameState;
            ZoneManager zm = ZoneManager.I;
            Actor target;
            // Each case returns on its own; false tells the caller the task failed, and the cancel
            // cases return it after clearing the queue.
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
                    // Empties Tasker.tasksToExecute so that nothing queued there runs; unlike the
                    // cancel cases, this one reports success.
                    Tasker.tasksToExecute.Clear();
                    return true;
                case TaskType.debug_drawStrings:
                    // s(0) is the key the debug string is drawn under and s(1) its text.
                    Game1.debug_drawString(s(0), s(1));
                    return true;
                case TaskType.consolecommand:
                    // The strings are joined with spaces into one console line, so strings
                    // {"go","town"} reach the console as "go town". Floats and bools are not
                    // passed on.
                    return InputManager.I.handleConsoleCommand(string.Join(" ", strings));
                case TaskType.script:
                    // "script,name[,function]": a function (update by default) of one of the Lua
                    // scripts of the AI folder, run with the task's actor (else the player).
                    target = a ?? zm.getPlayer(false, true);
                    // Either check failing logs and fails before any script is loaded.
                    if (s(0) == "" || target == null)
                    {
                        Game1.debug_error("script needs a script name and an actor to run it with.");
                        return false;
                    }
                    // When the actor's own AI already runs that script, its existing LuaRunner is
                    // used; otherwise a new LuaRunner is built for this call only. The function
                    // defaults to "update".
                    LuaManager.I.runFunction(target, target.ai_lua != null && target.ai_lua.script == s(0) ? target.ai_lua : new LuaRunner(s(0)), s(1, "update"));
                    return true;
                case TaskType.crash:
                    // A debug task that stops the game on purpose, as its name says.
                    throw new InvalidOperationException("The task 'crash' stops the game on purpose.");
                case TaskType.togglePause:
                    Game1.paused = !Game1.paused;
                    return true;
                case TaskType.preventInteraction:
                    // Math.Max keeps a longer block already in force: with 1.2 left and a task
                    // asking 0.5, it stays 1.2. Without a float the block asked for is 0.5.
                    InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, f(0, 0.5f));
                    return true;
                case TaskType.delayActions:
                    // Same rule as preventInteraction, applied to zm.delayUntilNextAction: it only
                    // ever grows to the value given, never shrinks.
                    zm.delayUntilNextAction = Math.Max(zm.delayUntilNextAction, f(0, 0.5f));
                    return true;
                case TaskType.cutsceneMode:
                    // With b(0, true), the bare task turns cutscene mode on; only an explicit
                    // false turns it off.
                    zm.cutsceneMode = b(0, true);
                    return true;
                case TaskType.cancelIfEnemiesPresent:
                case TaskType.cancelIfEnemiesNotPresent:
                    {
                        // The tasks still waiting are dropped when the condition holds.
                        bool enemies = false;
                        // An actor counts as an enemy when it is hostile, not incapacitated and
                        // not controllable. One is enough; the loop goes on but cannot set the
                        // flag back.
                        foreach (Actor other in zm.z.actors.Values)
                            if (other.isHostile() && !other.incapacitated && !other.controllable) enemies = true;
                        // Example: cancelIfEnemiesPresent with one standing enemy compares true
                        // with true, so the queue is cleared and false returned; with no enemy it
                        // returns true and the queue goes on. The NotPresent type works the other
                        // way round.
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
                        // Counts the item across zm; any count above zero is present, and the same
                        // match as the enemy pair decides whether to cancel.
                        bool present = zm.numOfItems(s(0)) > 0;
                        if (present == (type == TaskType.cancelIfItemPresent))
                        {
                            Tasker.tasksToExecute.Clear();
                            return false;
                        }
                        return true;
                    }
                case TaskType.cancelIf:
                    // The formula comes from s(0) and uses the task's actor on both sides. A
                    // result above 0 cancels, the mirror of the requirement test, where 0 or less
                    // stops the task.
                    if (new Formula(s(0)).calculate(a, a) > 0)
                    {
                        Tasker.tasksToExecute.Clear();
                        return false;
                    }
                    return true;
                case TaskType.gc:
                    // Forces a full garbage collection; GC.Collect blocks the calling thread until
                    // it is done.
                    GC.Collect();
                    return true;
                case TaskType.errors:
                    // Called without a key, where consoleAnswer passes one to clear single lines.
                    Game1.debug_clearDrawString();
                    return true;
                #endregion

                #region actions and elements
                case TaskType.executeActionMovement:
                    // The action must be known in Data.actions, and there must be an actor to
                    // move.
                    if (a == null || !Data.actions.ContainsKey(s(0))) return false;
                    // The tiles are copied into a new list, so the movement gets a list of its own
                    // rather than the task's.
                    zm.executeActionMovement(a, Data.actions[s(0)], new List<TileCoord>(tileCoords));
                    return true;
                case TaskType.action:
                    {
                        if (!Data.actions.ContainsKey(s(0))) return false;
                        // The only target is the task's place: its first tile, else its actor's
                        // tile, else the player's.
                        List<TileCoord> targets = new List<TileCoord>() { place(a) };
                        // With an actor the action is cast by it; without one it goes off at the
                        // place itself through executeAction, which place(a) then resolves to the
                        // first tile or the player's tile.
                        if (a != null) zm.castAction(a, s(0), targets);
                        else zm.executeAction(place(a), s(0), targets);
                        return true;
                    }
                case TaskType.actionOnPartyNumActor:
                    {
                        // The float is truncated, so 1.9 picks party slot 1. A slot out of range
                        // fails before the list is indexed.
                        int num = (int)f(0);
                        if (!Data.actions.ContainsKey(s(0)) || num < 0 || num >= gs.partyActors.Count) return false;
                        Actor p = gs.partyActors[num];
                        // The member casts the action on its own tile.
                        zm.castAction(p, s(0), p.positionTC);
                        return true;
                    }
                case TaskType.applyElement:
                    // f(0) is the magnitude, 0 when not given, and the result of
                    // reactTileWithElement is the task's result.
                    return zm.reactTileWithElement(place(a), parseElement(s(0)), f(0));
                case TaskType.applyElementToArea:
                    {
                        Element e = parseElement(s(0));
                        // Every tile of the rectangle gets the same element and magnitude. The
                        // return values are ignored, so the area case succeeds even when no tile
                        // reacts.
                        foreach (TileCoord t in zm.getTCWithin(topLeftTC, btmRightTC))
                            zm.reactTileWithElement(t, e, f(0));
                        return true;
                    }
                case TaskType.applyElementToZone:
                    // Both bools default to false and are passed on as given.
                    zm.reactZoneWithElement_fast(parseElement(s(0)), b(0), b(1));
                    return true;
                case TaskType.attractAttention:
                    // The place is passed both as the source and as the spot; f(0) defaults to 10.
                    zm.attractAttention(place(a), place(a), f(0, 10f), b(0), true, b(1));
                    return true;
                case TaskType.attractAttentionToPlayer:
                    {
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        // The same call centered on the player's tile; without a player the task
                        // fails.
                        zm.attractAttention(p.positionTC, p.positionTC, f(0, 10f), b(0), true, b(1));
                        return true;
                    }
                #endregion

                #region factions and AI
                case TaskType.setFactionHostile:
                    // With b(0, true) the faction turns hostile unless false is written.
                    zm.setFactionHostile(s(0), b(0, true));
                    return true;
                case TaskType.hostile:
                    // The one being talked to (else the task's actor) turns hostile, or friendly with false.
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    if (target == null) return false;
                    // b(0, true): the bare task sets hostile to true.
                    target.hostile = b(0, true);
                    return true;
                case TaskType.setFactionAI:
                    zm.setFactionAI(s(0), s(1));
                    return true;
                case TaskType.changeFaction:
                    zm.changeFaction(s(0), s(1));
                    return true;
                case TaskType.killFaction:
                    // The actors are copied into a list first, so the loop does not walk the live
                    // collection while actors are struck down.
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.faction == s(0) && !other.incapacitated)
                        {
                            // HP is lowered by exactly its current value, bringing it to 0, before
                            // becomeIncapped; actors of the faction that are already incapacitated
                            // are skipped.
                            other.modifyAV("HP", -other.getActorValue("HP"));
                            other.becomeIncapped();
                        }
                    return true;
                case TaskType.removeFaction:
                    // A copy again, so removals made during the loop do not touch the sequence
                    // being enumerated. Every actor of the faction goes, incapacitated or not.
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
                        // Example: "setActorAI,guard1,patrol" has two strings, so guard1 gets
                        // patrol; "setActorAI,patrol" has one, so the task's actor gets it. The
                        // two idle types always use "idle" on the task's actor.
                        target = type == TaskType.setActorAI && strings.Count >= 2 ? actorNamed(0, a) : a;
                        // An actor without a LuaRunner cannot change script, so the task fails.
                        if (target == null || target.ai_lua == null) return false;
                        target.ai_lua.gotoScript(script);
                        // Only the _flag form also sets allowChangingFromBaseScript to false on
                        // the runner.
                        if (type == TaskType.setAI_idle_flag) target.ai_lua.allowChangingFromBaseScript = false;
                        return true;
                    }
                case TaskType.setActorAIActions:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // The queue is emptied first and then refilled from the second string on.
                    // Unknown action IDs are skipped without a message, so a task naming only the
                    // actor just clears its queue.
                    target.state.queuedAiActions.Clear();
                    for (int i = 1; i < strings.Count; i++)
                        if (Data.actions.ContainsKey(strings[i])) target.state.queuedAiActions.Add(strings[i]);
                    return true;
                case TaskType.sendAISignal:
                    // With no tile, an actor present and no positive float, the signal goes to
                    // that actor alone. Otherwise it is sent from the place with f(0) as the third
                    // argument, 14 when not given.
                    if (tc(0) == null && a != null && f(0) <= 0)
                        LuaManager.I.sendSignal_toOneActor(a, s(0), s(1));
                    else
                        LuaManager.I.sendSignal(place(a), s(0), (int)f(0, 14), s(1), s(2));
                    return true;
                case TaskType.initWaypoints:
                case TaskType.resetwp:
                case TaskType.resetwaypoint:
                case TaskType.resetwaypoints:
                    // All four names reinitialize the waypoints of zm.z with the same call.
                    AIManager.I.initializeWaypoints(ref zm.z, true);
                    return true;
                case TaskType.stopCombatAIActing:
                    // b(0, true): the bare task pauses AIManager, and an explicit false resumes
                    // it.
                    AIManager.I.paused = b(0, true);
                    return true;
                case TaskType.resetFleetAI:
                    // Only boats not under the player's control are reset. Their target, path and
                    // destination are cleared, the destination being set to -1,-1.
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
                    // A missing tile is passed as TileCoord.NegativeOne and a missing float as -1.
                    zm.moveToNewZone(s(0), tc(0, TileCoord.NegativeOne), f(0, -1));
                    return true;
                case TaskType.travel:
                case TaskType.travel_noSave:
                    // The third argument is true for travel and false for travel_noSave; it is the
                    // only difference between the two.
                    gs.travelToZone(s(0), tc(0, TileCoord.NegativeOne), type == TaskType.travel, f(0, -1));
                    return true;
                case TaskType.travel_point:
                    // The float is truncated to a travel point number; f(1) defaults to -1.
                    gs.travelToZone(s(0), (int)f(0), true, f(1, -1));
                    return true;
                case TaskType.travel_g:
                case TaskType.travel_point_g:
                    // Zone and travel point are read from the global variables named.
                    gs.travelToZone(gs.getGlobalVar_string(s(0)), (int)gs.getGlobalVar(s(1)));
                    return true;
                case TaskType.travel_gVars:
                    {
                        // "travel_gVars,zoneVar,xVar,yVar": the zone and tile kept in global
                        // variables, as enterFleetBattle keeps playerPrevZone, playerX and playerY.
                        string zoneID = gs.getGlobalVar_string(s(0, "playerPrevZone"));
                        // The zone must exist in the zone data or in the current game's data; the
                        // tile from the variables is not checked here.
                        if (!DataManager.checkIfZoneExistsInZoneData(zoneID) && !DataManager.checkIfZoneExistsInCurrentData(zoneID))
                        {
                            Game1.debug_error("No zone called '" + zoneID + "' (global variable '" + s(0, "playerPrevZone") + "').");
                            return false;
                        }
                        // The variables are read as numbers and truncated, so playerX 12.0 and
                        // playerY 7.0 give the tile 12,7.
                        gs.travelToZone(zoneID, new TileCoord((int)gs.getGlobalVar(s(1, "playerX")), (int)gs.getGlobalVar(s(2, "playerY"))), true, f(0, -1));
                        return true;
                    }
                case TaskType.travel_procedural:
                case TaskType.travel_procedural_point:
                    {
                        // "travel_procedural,levelData[,endZone]": a new procedural world is made
                        // and entered, its first zone leading back here; with _point the party
                        // starts on the travel point given instead.
                        Actor p = zm.getPlayer(false, true);
                        // Without a player the coordinates passed are -1,-1. The _point form
                        // passes the travel point as the last argument and false where the other
                        // passes true.
                        string startZone = type == TaskType.travel_procedural
                            ? zm.createProceduralWorld(s(0), s(1), true, true, p != null ? p.positionTC.X : -1, p != null ? p.positionTC.Y : -1)
                            : zm.createProceduralWorld(s(0), s(1), true, false, -1, -1, "", "", "", (int)f(0));
                        // An empty start zone ID is reported as failure.
                        return startZone != "";
                    }
                case TaskType.travel_leaveLocation:
                    // The tile defaults to 0,0, and the bool is inverted before it is passed, so
                    // the bare task passes true.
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
                    // Like moveToNewZone, with f(1) as a fourth argument that defaults to 0.
                    zm.moveToNewZone(s(0), tc(0, TileCoord.NegativeOne), f(0, -1), f(1, 0));
                    return true;
                case TaskType.loadSpecialZone:
                    // Succeeds when loadSpecialZone returns a zone.
                    return zm.loadSpecialZone(s(0)) != null;
                case TaskType.loadSpecialZone_precision:
                    {
                        // Set down exactly at the point given (an @X/@Y point, else the tile), where it stays.
                        ZoneManager.SpecialZone sz = zm.loadSpecialZone(s(0));
                        if (sz == null) return false;
                        // position and targetPosition are set together, so the zone starts at the
                        // point rather than sliding there from where it loaded.
                        if (v2s != null && v2s.Count > 0) sz.position = sz.targetPosition = v2s[0];
                        else if (tc(0) != null) sz.position = sz.targetPosition = tc(0).ToVector2();
                        return true;
                    }
                case TaskType.moveSpecialZone:
                case TaskType.moveSpecialZone_precision:
                case TaskType.scaleSpecialZone:
                    {
                        // "moveSpecialZone,zone,@X,@Y[,speed]" slides a loaded special zone to the
                        // tile (to the exact point with _precision) at speed tiles a second;
                        // "scaleSpecialZone,zone,scale[,speed]" grows or shrinks it.
                        ZoneManager.SpecialZone sz = zm.getSpecialZone(s(0));
                        if (sz == null)
                        {
                            Game1.debug_error("No special zone '" + s(0) + "' is loaded.");
                            return false;
                        }
                        if (type == TaskType.scaleSpecialZone)
                        {
                            // targetScale defaults to 1. scaleSpeed only changes when a second
                            // float is given, so without one the speed already set is kept.
                            sz.targetScale = f(0, 1f);
                            if (floats.Count > 1) sz.scaleSpeed = f(1);
                            return true;
                        }
                        // Only the _precision form reads the exact point from v2s; plain
                        // moveSpecialZone uses the tile even when a point was given.
                        if (type == TaskType.moveSpecialZone_precision && v2s != null && v2s.Count > 0) sz.targetPosition = v2s[0];
                        else if (tc(0) != null) sz.targetPosition = tc(0).ToVector2();
                        else
                        {
                            Game1.debug_error(type + " needs a point (@X,@Y).");
                            return false;
                        }
                        // The speed only changes when a float is given; otherwise the zone moves
                        // at the speed it already has.
                        if (floats.Count > 0) sz.speed = f(0);
                        return true;
                    }
                case TaskType.mergeSpecialZone:
                    {
                        // "mergeSpecialZone,zone[,destroyItems,includeTriggers]": the special zone
                        // becomes part of this zone where it lies, and is dropped as a special zone.
                        ZoneManager.SpecialZone sz = zm.getSpecialZone(s(0));
                        if (sz == null)
                        {
                            Game1.debug_error("No special zone '" + s(0) + "' is loaded.");
                            return false;
                        }
                        // The zone is merged with both tile arguments at 0,0; b(0) and b(1)
                        // default to false.
                        zm.mergeSpecialZone(sz, TileCoord.Zero, TileCoord.Zero, b(0), true, b(1));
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
                    // After the zone flag changes, each actor refreshes its own peaceful state, so
                    // the change reaches actors already in the zone.
                    foreach (Actor other in zm.z.actors.Values) other.refreshPeacefulInvincible();
                    return true;
                case TaskType.setZoneDarkness:
                    zm.z.dark = b(0, true);
                    return true;
                case TaskType.removeZoneFX:
                    zm.z.removeZoneFX(s(0), b(0, true));
                    return true;
                case TaskType.addZoneFX:
                    // "addZoneFX,fx[,every seconds][,@X,@Y]": an effect the zone plays over and
                    // over, at the tile given or following the camera; true adds it only once.
                    if (!Data.FXs.ContainsKey(s(0)))
                    {
                        Game1.debug_error("No FX called '" + s(0) + "'.");
                        return false;
                    }
                    // The interval defaults to the FX's own duration. Without a tile -1,-1 is
                    // passed, and the last argument is !b(0), so the bare task passes true.
                    zm.z.addZoneFX(s(0), f(0, Data.getFXDuration(s(0))), tc(0) != null ? tc(0).X : -1, tc(0) != null ? tc(0).Y : -1, !b(0));
                    return true;
                case TaskType.setZonePalettes:
                    // "setZonePalettes,Grass,p82,Water,p69,...": zone palette slots (Dirt,
                    // DirtDark, Rock, Grass, GrassDark, Stone, StoneDark, StoneLight, Water, Wood,
                    // WoodDark, Misc1..Misc8) and the palettes they take; the camera applies them.
                    for (int i = 0; i + 1 < strings.Count; i += 2)
                    {
                        // Strings are read in pairs, slot then palette, and an odd last string is
                        // ignored. The slot is found by reflection: "Grass" finds the public field
                        // zoneGrassPalette of Zone.
                        FieldInfo slot = typeof(Zone).GetField("zone" + s(i) + "Palette");
                        // Stops at the first bad pair; pairs before it have already been applied
                        // and stay.
                        if (slot == null || !Data.palettes.ContainsKey(s(i + 1)))
                        {
                            Game1.debug_error("No zone palette slot '" + s(i) + "' or palette '" + s(i + 1) + "'.");
                            return false;
                        }
                        // The field is set to the palette's name, the text from the task.
                        slot.SetValue(zm.z, s(i + 1));
                    }
                    return true;
                case TaskType.disableFog:
                    // Fog is turned off in three places, the zone's fog, its display and the
                    // camera's drawing, so none of them is left on.
                    zm.z.fogOfWar = false;
                    zm.z.showFogOfWar = false;
                    Game1.camera.drawFogOfWar = false;
                    return true;
                case TaskType.setZoneDarkColor:
                case TaskType.changeZoneDarkColor:
                    {
                        // "R,G,B" (as tSetZoneDarkness is handed it) or three numbers; set at once,
                        // or with change the view's darkness walks over to it.
                        Color dark = floats.Count >= 3 ? new Color((int)f(0), (int)f(1), (int)f(2)) : Data.getColor(s(0));
                        // Three floats win over a string; with fewer, s(0) goes through
                        // Data.getColor.
                        zm.z.darknessColor = dark;
                        // Only setZoneDarkColor also sets the camera's colour at once;
                        // changeZoneDarkColor leaves the camera's colour as it is.
                        if (type == TaskType.setZoneDarkColor) Game1.camera.darknessColor = dark;
                        return true;
                    }
                case TaskType.setZoneDarknessToWorldDarkness:
                    {
                        // The zone darkens with the time of day, as an outdoor place does.
                        Location loc = gs.getCurrentLocation();
                        zm.z.dark = true;
                        // loc.port is passed when the party is at a location, false when it is at
                        // none.
                        zm.z.darknessColor = gs.getOutdoorZoneDarknessColor(loc, loc != null && loc.port);
                        Game1.camera.darknessColor = zm.z.darknessColor;
                        return true;
                    }
                case TaskType.setZoneBG:
                    // "setZoneBG,terrainType[,scale]": the terrain drawn behind the zone ("" for none).
                    if (s(0) != "" && !Data.terrainTypes.ContainsKey(s(0)))
                    {
                        // An empty ID is allowed and sets no terrain; any other ID must be a known
                        // terrain type.
                        Game1.debug_error("No terrain type '" + s(0) + "'.");
                        return false;
                    }
                    zm.z.bgTerrainTypeID = s(0);
                    // bgScale only changes when a float is given.
                    if (floats.Count > 0) zm.z.bgScale = f(0);
                    return true;
                case TaskType.disableTrigger:
                case TaskType.enableTrigger:
                case TaskType.resetTrigger:
                case TaskType.trigger:
                    {
                        // The trigger is looked up by name in zm.z, then by number from f(0), then
                        // among the global triggers; the first one found is used.
                        Trigger trig = zm.z.getTrigger(s(0));
                        if (trig == null && floats.Count > 0) trig = zm.z.getTrigger((int)f(0));
                        if (trig == null && Data.globalTriggers.ContainsKey(s(0))) trig = Data.globalTriggers[s(0)];
                        if (trig == null) return false;
                        if (type == TaskType.trigger)
                        {
                            // Run with the task's actor, or the player when the task has none.
                            trig.executeTrigger(a != null ? a : zm.getPlayer());
                            return true;
                        }
                        // Done flags are kept per zone ID in triggersFlaggedAsDone, and the zone's
                        // list is made on first use.
                        if (!gs.triggersFlaggedAsDone.ContainsKey(zm.z.ID))
                            gs.triggersFlaggedAsDone.Add(zm.z.ID, new List<int>());
                        List<int> done = gs.triggersFlaggedAsDone[zm.z.ID];
                        // Removing first and adding back only for disable keeps at most one entry
                        // per trigger: enable and reset leave it unflagged, disable leaves it
                        // flagged once.
                        done.Remove(trig.numID);
                        if (type == TaskType.disableTrigger) done.Add(trig.numID);
                        return true;
                    }
                case TaskType.addTrigger:
                    {
                        // "addTrigger,globalTrigger[,@X,@Y[,@X,@Y]]": a copy of a global trigger
                        // joins the zone, over the tiles given (else where the global one lies).
                        if (!Data.globalTriggers.ContainsKey(s(0)))
                        {
                            Game1.debug_error("No global trigger '" + s(0) + "'.");
                            return false;
                        }
                        // Built with the Trigger constructor from the global trigger, then given a
                        // number that zm.z has not used yet.
                        Trigger added = new Trigger(Data.globalTriggers[s(0)]);
                        added.numID = zm.z.getUnusedTriggerNum();
                        if (tc(0) != null)
                        {
                            added.topLeft = new List<TileCoord>() { tc(0) };
                            // A single tile gives a one-tile area, since tc(1) falls back to
                            // tc(0).
                            added.btmRight = new List<TileCoord>() { tc(1, tc(0)) };
                        }
                        zm.z.triggers.Add(added);
                        return true;
                    }
                #endregion

                #region global variables
                case TaskType.setGlobalVar:
                case TaskType.setGlobalVarWithCommas:
                    // setGlobalVarWithCommas joins the strings from the second on with commas back
                    // into one value. Otherwise a float wins, then a second string, then a bool
                    // defaulting to true. Example: "setGlobalVar,x,5" stores 5,
                    // "setGlobalVar,x,abc" stores "abc", and "setGlobalVar,x" stores true.
                    if (type == TaskType.setGlobalVarWithCommas)
                        gs.setGlobalVar(s(0), string.Join(",", strings.GetRange(1, Math.Max(0, strings.Count - 1))));
                    else if (floats.Count > 0) gs.setGlobalVar(s(0), f(0));
                    else if (strings.Count > 1) gs.setGlobalVar(s(0), s(1));
                    else gs.setGlobalVar(s(0), b(0, true));
                    return true;
                case TaskType.setGlobalVar_math:
                    // The formula from s(1) is calculated with the task's actor on both sides, and
                    // its number is stored.
                    gs.setGlobalVar(s(0), new Formula(s(1)).calculate(a, a));
                    return true;
                case TaskType.setGlobalVar_toOtherGlobalVar:
                    // The other variable is copied in its string form.
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(1)));
                    return true;
                case TaskType.setGlobalVar_toPartyActorID:
                    {
                        int num = (int)f(0);
                        // A slot out of range stores an empty string rather than failing.
                        gs.setGlobalVar(s(0), num >= 0 && num < gs.partyActors.Count ? gs.partyActors[num].ID : "");
                        return true;
                    }
                case TaskType.setGlobalVarTo0:
                    gs.setGlobalVar(s(0), 0f);
                    return true;
                case TaskType.setGlobalVarToTalkerID:
                case TaskType.setGlobalVarWithTalkerID:
                    // An empty string stands in when no one is being talked to.
                    gs.setGlobalVar(s(0), InputManager.I.currentActorTalkingTo ?? "");
                    return true;
                case TaskType.setGlobalVarToPartyActorNum:
                    // Stores how many actors are in the party.
                    gs.setGlobalVar(s(0), gs.partyActors.Count);
                    return true;
                case TaskType.modGlobalVar:
                    // Adds f(0), 1 when not given, so the bare task counts up by one.
                    gs.modGlobalVar(s(0), f(0, 1f));
                    return true;
                case TaskType.modNodeIDGlobalVar_1:
                case TaskType.modNodeIDGlobalVar_999:
                case TaskType.setNodeIDGlobalVar_1:
                    {
                        // A dialog node's global variable is D_ and its ID, which counts the times
                        // the node was shown (changeToDialogNode); the node is the one showing,
                        // else the one named.
                        string node = s(0, currentDialogNodeID);
                        // A node named in the task wins; the node this task is an effect of is the
                        // fallback, and with neither the task fails.
                        if (node == "")
                        {
                            Game1.debug_error(type + " needs a dialog node.");
                            return false;
                        }
                        // modNodeIDGlobalVar_999 adds 999 in one step: a node variable at 1
                        // becomes 1000.
                        if (type == TaskType.setNodeIDGlobalVar_1) gs.setGlobalVar("D_" + node, 1f);
                        else gs.modGlobalVar("D_" + node, type == TaskType.modNodeIDGlobalVar_1 ? 1f : 999f);
                        return true;
                    }
                case TaskType.setGlobalVarToLocID:
                case TaskType.setGlobalVarPlusLocID:
                case TaskType.setGlobalVarPlusLocID_math:
                    {
                        // The place the party is at: its ID as the value, or (Plus) added to the
                        // variable's name, e.g. "setGlobalVarPlusLocID,visited_,1".
                        Location loc = gs.getCurrentLocation();
                        if (loc == null)
                        {
                            Game1.debug_error("The party is at no location.");
                            return false;
                        }
                        // Example: at location "port3", "setGlobalVarPlusLocID,visited_,1" sets
                        // visited_port3 to 1. The _math form stores the value of the formula in
                        // s(1), and with neither a float nor a second string the value is 1.
                        if (type == TaskType.setGlobalVarToLocID) gs.setGlobalVar(s(0), loc.ID);
                        else if (type == TaskType.setGlobalVarPlusLocID_math) gs.setGlobalVar(s(0) + loc.ID, new Formula(s(1)).calculate(a, a));
                        else if (floats.Count > 0) gs.setGlobalVar(s(0) + loc.ID, f(0));
                        else if (strings.Count > 1) gs.setGlobalVar(s(0) + loc.ID, s(1));
                        else gs.setGlobalVar(s(0) + loc.ID, 1f);
                        return true;
                    }
                case TaskType.appendToGlobalVar:
                    // The text is appended to the variable's string form: "ab" and "c" give "ab"
                    // followed by "c".
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(0)) + s(1));
                    return true;
                case TaskType.appendToGlobalVar_math:
                    // The formula's result is appended as text: a variable holding "path" and a
                    // result of 3 give "path3".
                    gs.setGlobalVar(s(0), gs.getGlobalVar_string(s(0)) + new Formula(s(1)).calculate(a, a).ToString());
                    return true;
                case TaskType.set:
                    // Stores f(0), or 1 when no float is given.
                    gs.setGlobalVar(s(0), floats.Count > 0 ? f(0) : 1f);
                    return true;
                case TaskType.get:
                    // Shows the variable under its own name as the debug key.
                    Game1.debug_drawString(s(0), gs.getGlobalVar_string(s(0)));
                    return true;
                case TaskType.calc:
                case TaskType.math:
                    // Floats come first, then strings, each joined by spaces, and the two joins
                    // are glued together with no space between; the result is calculated and shown
                    // under "calc".
                    Game1.debug_drawString("calc", new Formula(string.Join(" ", floats) + string.Join(" ", strings)).calculate(a, a).ToString());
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
                        // The favour change goes to the talker's faction.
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
                    // Autosave passes true here where quietsave passes false; that argument is the
                    // only difference between the two.
                    return DataManager.autosave(true);
                case TaskType.quietsave:
                    return DataManager.autosave(false);
                case TaskType.autosaveASAP:
                    // Only sets zm.autosaveASAP; this task saves nothing itself.
                    zm.autosaveASAP = true;
                    return true;
                #endregion

                #region health
                case TaskType.heal:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // The amount is f(0), 9999 when not given.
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
                    // rest passes 99; healparty passes the second float, f(1), truncated, and 0
                    // when it is missing.
                    zm.party_fullHeal(type == TaskType.rest ? 99 : (int)f(1, 0));
                    return true;
                case TaskType.healfaction:
                    // Every actor of the faction in zm.z is healed, incapacitated or not.
                    foreach (Actor other in zm.z.actors.Values)
                        if (other.faction == s(0)) other.heal(true, 0, f(0, 9999));
                    return true;
                case TaskType.revive:
                case TaskType.reviveall:
                    // reviveall walks a copy of the party list; revive walks a one-item list
                    // holding the named actor, which may be null and is then skipped.
                    foreach (Actor other in type == TaskType.reviveall ? partyAndCurrent() : new List<Actor>() { actorNamed(0, a) })
                        if (other != null && other.incapacitated) other.heal(true, 0, f(0, 1));
                    return true;
                case TaskType.returnMissingPartyMembers:
                    // f(0) defaults to 1 and is truncated; b(0) is passed as given.
                    gs.returnMissingPartyMembers((int)f(0, 1), b(0));
                    return true;
                case TaskType.refreshStatMods:
                case TaskType.refreshStatModifiers:
                    // Every actor in zm.z, party or not, recalculates its modifiers.
                    foreach (Actor other in zm.z.actors.Values) other.refreshStatModifiers(true, true);
                    return true;
                case TaskType.die:
                case TaskType.kill:
                case TaskType.k:
                    // From the console, an actor without a name is the one under the cursor.
                    target = type == TaskType.die || strings.Count > 0 ? actorNamed(0, a) : zm.getActor(InputManager.I.highlightActorID);
                    if (target == null) return false;
                    // HP drops by its current amount to exactly 0 before becomeIncapped;
                    // killFaction, killall and spawn_corpse use the same pair.
                    target.modifyAV("HP", -target.getActorValue("HP"));
                    target.becomeIncapped();
                    return true;
                case TaskType.killall:
                    // The same enemy test as cancelIfEnemiesPresent, over a copy of the actors.
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.isHostile() && !other.incapacitated && !other.controllable)
                        {
                            other.modifyAV("HP", -other.getActorValue("HP"));
                            other.becomeIncapped();
                        }
                    return true;
                #endregion

                #region effects, sound and camera
                // With a tile the effect plays there; a screen-position FX without one plays over
                // the view; otherwise it plays at the task's place, passed through
                // zm.adjForHeight. s(1) defaults to "White".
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
                    // Only while someone is being talked to; the effect is queued at the talker's
                    // position with its ID.
                    target = zm.getActor(InputManager.I.currentActorTalkingTo);
                    if (target == null) return false;
                    Camera.addFXtoQueue(s(0), target.position, target.ID, s(1, "White"));
                    return true;
                case TaskType.fxOnParty:
                    // One effect per party member, each at its own position with its ID.
                    foreach (Actor p in gs.partyActors)
                        Camera.addFXtoQueue(s(0), p.position, p.ID, s(1, "White"));
                    return true;
                case TaskType.speechFX:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    target.playSpeechSound();
                    return true;
                case TaskType.sfx:
                    // The volume argument is f(0), 1 when not given.
                    SoundManager.I.playSound(s(0), f(0, 1f));
                    return true;
                case TaskType.song:
                case TaskType.playSong:
                    SoundManager.I.playSong(s(0), f(0, 1f));
                    return true;
                case TaskType.damageNumber:
                case TaskType.damageNumber_worldTime:
                    // Both types make the same call, at the task's place.
                    UI.UIManager.I.addDamageNumber(s(0), place(a).ToVector2());
                    return true;
                case TaskType.animate:
                case TaskType.anim:
                    // With two strings the first names the actor and the second the animation;
                    // with one, the task's actor plays s(0).
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    target.animator.Animate(target.getAnim(strings.Count >= 2 ? s(1) : s(0)), f(0, 1f), 0, false, false);
                    return true;
                case TaskType.textOverlay:
                case TaskType.textOverlay_tween:
                case TaskType.textOverlay_dynamic:
                    // The tween and dynamic flags follow the type; f(0) and f(1) are passed as
                    // given, 0 when missing.
                    InputManager.I.assignOverlayText(s(0), 0, f(0), f(1), type == TaskType.textOverlay_tween, type == TaskType.textOverlay_dynamic);
                    return true;
                case TaskType.pointCameraAt:
                case TaskType.cameraAtPoint:
                    // The task's place; the lock types below pass true as well.
                    Game1.camera.pointCameraAt(place(a));
                    return true;
                case TaskType.lockCameraAt:
                case TaskType.cameraAtPointLock:
                    Game1.camera.pointCameraAt(place(a), true);
                    return true;
                case TaskType.cameraAtPlayer:
                    // b(0) defaults to false and is passed with the player's ID.
                    Game1.camera.pointCameraAt(gs.playerActorID, b(0));
                    return true;
                case TaskType.cameraAtTalker:
                    Game1.camera.pointCameraAt(InputManager.I.currentActorTalkingTo, b(0));
                    return true;
                case TaskType.moveCamXY:
                    {
                        // The view slides by the tiles given and stays there.
                        Vector2 at = Game1.camera.targetPosition - Game1.camera.tileOffset - new Vector2(0, .5f) + new Vector2(f(0), f(1));
                        // The camera's target less its tile offset and half a tile in Y, plus the
                        // tiles given, is passed as both positions with true. Example: floats 2
                        // and 0 aim two tiles further along X.
                        Game1.camera.pointCameraAt(at, at, true);
                        return true;
                    }
                case TaskType.scaleCameraTo:
                    // The zoom eases over to the scale given (at the speed given).
                    Game1.camera.targetScale = f(0, 1f);
                    // scaleSpeed only changes when a second float is given.
                    if (floats.Count > 1) Game1.camera.scaleSpeed = f(1);
                    return true;
                case TaskType.setRoofDrawNoMatterWhat:
                    Game1.camera.drawRoofsNoMatterWhat = b(0, true);
                    return true;
                case TaskType.screenWaveEffect:
                    {
                        // "screenWaveEffect,frequency,seconds[,amplitude,speed]": the screen wobbles
                        // for a while, then takes the zone's own wave back.
                        Screenwave wave = new Screenwave(f(0), f(1, 1f));
                        // f(1) defaults to 1; the amplitude and speed default to 0 when not given.
                        wave.screenWaveAmp = f(2);
                        wave.screenWaveSpeed = f(3);
                        Game1.camera.addScreenwave(wave);
                        return true;
                    }
                case TaskType.screenDarkWaveEffect:
                    // The wobble of the darkened screen behind menus and message boxes, for this zone.
                    zm.z.screenDarkWaveFreq = f(0);
                    // The frequency always comes from f(0), 0 when missing, but the amplitude
                    // keeps the zone's current value when no second float is given.
                    zm.z.screenDarkWaveAmp = f(1, zm.z.screenDarkWaveAmp);
                    // Both shader parameters are set at once from the zone's stored values.
                    Game1.screenDarkShader.Parameters["waveSinFrequency"].SetValue(zm.z.screenDarkWaveFreq);
                    Game1.screenDarkShader.Parameters["waveSinAmplitude"].SetValue(zm.z.screenDarkWaveAmp);
                    return true;
                case TaskType.playNearestLocationSong:
                    {
                        // The song of the nearest place that has one (within the tiles given).
                        Actor p = zm.getPlayer(false, true);
                        // Without a player there is no search and the task fails; f(0) is passed
                        // as the range, 9999 by default.
                        Location loc = p == null ? null : gs.getNearestLocation(zm.z.ID, false, p.positionTC, -1, (int)f(0, 9999), "", "", "", false, "", true);
                        if (loc == null)
                        {
                            Game1.debug_error("No place with a song near the party.");
                            return false;
                        }
                        // The nearest place's externalSong is played.
                        SoundManager.I.playSong(loc.externalSong);
                        return true;
                    }
                case TaskType.playerAnim:
                    target = zm.getPlayer(false, true);
                    if (target == null) return false;
                    // The same call as anim, always on the player's actor.
                    target.animator.Animate(target.getAnim(s(0)), f(0, 1f), 0, false, false);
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
                    // The four types map to 0, 90, 180 and 270.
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
                        // lookAtTalker turns the player to the talker; lookAtPlayer turns the
                        // talker to the player.
                        if (type == TaskType.lookAtTalker) player.lookAt(talker.position);
                        else talker.lookAt(player.position);
                        return true;
                    }
                case TaskType.facingRotPrev:
                case TaskType.setFacingRotToPrev:
                    // Back to the facing kept when the dialog began (the one talked to turns back
                    // to it as the dialog ends): the task's actor, or the one being talked to.
                    target = type == TaskType.facingRotPrev ? actorNamed(0, a) : zm.getActor(InputManager.I.currentActorTalkingTo);
                    if (target == null)
                    {
                        Game1.debug_error(type + ": no such actor '" + s(0, InputManager.I.currentActorTalkingTo) + "'.");
                        return false;
                    }
                    // Both types use the facing InputManager kept in talkerPreviousFacingRot.
                    target.facingRot = InputManager.I.talkerPreviousFacingRot;
                    return true;
                case TaskType.setPrevFacingRot:
                    // The facing the dialog's end turns the talker back to: the one given, else
                    // the talker's facing now.
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    // With a float given the target may be missing, since it is not read then.
                    if (target == null && floats.Count == 0) return false;
                    InputManager.I.talkerPreviousFacingRot = floats.Count > 0 ? f(0) : target.facingRot;
                    return true;
                #endregion

                #region items
                case TaskType.addItem:
                case TaskType.spawnItem:
                    // The quantity is f(0), -1 when not given; b(0) is passed on, and the result
                    // of zm.addItem is the task's.
                    return zm.addItem(new Item(s(0), (int)f(0, -1)), place(a), b(0));
                case TaskType.removeItem:
                    // Success means at least one item was taken off the tile.
                    return zm.removeItems(place(a), s(0), (int)f(0, -1)).Count > 0;
                case TaskType.removeActorItem:
                    // The same one-or-two-string rule as anim: with two strings they are actor and
                    // item.
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    return zm.removeItemFromInventory(target.ID, strings.Count >= 2 ? s(1) : s(0), (int)f(0, -1));
                case TaskType.removeAllItems:
                case TaskType.clearitems:
                case TaskType.removeitems:
                    // Without an item ID, every item on each tile of the rectangle is removed.
                    foreach (TileCoord t in zm.getTCWithin(topLeftTC, btmRightTC))
                        if (s(0) == "") zm.removeItems(t);
                        else zm.removeItems(t, s(0));
                    return true;
                case TaskType.giveItem:
                    {
                        // The actor is the second string, "giveItem,item,actor"; without it the
                        // player receives the item.
                        target = actorNamed(1, zm.getPlayer(false, true));
                        if (target == null) return false;
                        Item given = new Item(s(0), (int)f(0, -1));
                        // When the inventory refuses the item it is put down on the receiver's
                        // tile, and the task still succeeds.
                        if (!target.inventory.addItem(given)) zm.addItem(given, target.positionTC, true);
                        return true;
                    }
                case TaskType.removeItemFromParty:
                    // takeItemFromParty's result is the task's; the quantity defaults to 1.
                    return gs.takeItemFromParty(s(0), (int)f(0, 1));
                case TaskType.removeItemsNearPlayerActor:
                    {
                        // "removeItemsNearPlayerActor[,item],radius": on the tiles around the player (every item without a type).
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        // Example: a radius of 1 clears the 3 by 3 square around the player, and 2
                        // the 5 by 5.
                        int r = (int)f(0, 1);
                        // A true result from checkForZoneBounds skips the tile, the same test that
                        // guards getTile elsewhere in this file.
                        foreach (TileCoord t in zm.getTCWithin(p.positionTC - TileCoord.One * r, p.positionTC + TileCoord.One * r))
                            if (zm.z.checkForZoneBounds(t)) continue;
                            else if (s(0) == "") zm.removeItems(t);
                            else zm.removeItems(t, s(0));
                        return true;
                    }
                case TaskType.removeItemOfValue:
                    // One item worth at least the value, from the task's tile (ZoneManager.removeItems' minimum value).
                    return zm.removeItems(place(a), "", 1, f(0, 1)).Count > 0;
                case TaskType.removeAllItemsOfValue:
                    // Every item worth at least f(0), default 1, goes from each tile of the
                    // rectangle.
                    foreach (TileCoord t in zm.getTCWithin(topLeftTC, btmRightTC))
                        zm.removeItems(t, "", -1, f(0, 1));
                    return true;
                case TaskType.removeEmptyItem:
                    // Items left with a quantity of 0 (an unlucky spawn chance) go, on the ground and in hand.
                    zm.removeQuantity0Items();
                    return true;
                case TaskType.removeHeldItems:
                    // Each occupied slot is emptied by index, passing -1 as the quantity.
                    for (int i = 0; i < InputManager.I.heldItems.items.Length; i++)
                        if (InputManager.I.heldItems.items[i] != null)
                            InputManager.I.heldItems.removeItem(i, -1);
                    return true;
                case TaskType.addItemToContainer:
                    {
                        // "addItemToContainer,item[,container item],quantity,@X,@Y": into the first
                        // container on the tile (of that type when one is named).
                        if (!isItemType(s(0))) return false;
                        TileCoord at = place(a);
                        Item box = null;
                        // Tiles outside the zone are not searched, so box stays null and the task
                        // fails with the tile in the message.
                        if (!zm.z.checkForZoneBounds(at))
                            foreach (Item i in zm.getTile(at).items)
                                if (i.container != null && (s(1) == "" || i.ID == s(1)))
                                {
                                    // The first container on the tile that matches is used, and
                                    // the search stops there.
                                    box = i;
                                    break;
                                }
                        if (box == null)
                        {
                            Game1.debug_error("No container at " + at.X + "," + at.Y + ".");
                            return false;
                        }
                        // The container's addItem result is the task's, so a full container fails.
                        return box.container.addItem(new Item(s(0), (int)f(0, -1)));
                    }
                case TaskType.moveItems:
                    {
                        // "moveItems[,item],@X,@Y,@X,@Y": the items (of that type) on the first tile go to the second.
                        TileCoord from = tc(0), to = tc(1);
                        if (from == null || to == null || zm.z.checkForZoneBounds(from) || zm.z.checkForZoneBounds(to))
                        {
                            Game1.debug_error("moveItems needs two tiles of the zone.");
                            return false;
                        }
                        // The items removed from the first tile are the same list put down on the
                        // second.
                        List<Item> moved = s(0) == "" ? zm.removeItems(from) : zm.removeItems(from, s(0));
                        zm.addItems(moved, to, true);
                        // A tile with nothing to move is reported as failure.
                        return moved.Count > 0;
                    }
                case TaskType.moveItemsToActor:
                    {
                        // "moveItemsToActor[,actor][,item][,@X,@Y]": what can be picked up on the tile
                        // (the actor's own without one) goes into the actor's inventory; what does not fit stays.
                        target = strings.Count >= 2 ? mustExist(actorNamed(0, a), s(0)) : (a ?? zm.getPlayer(false, true));
                        // With two strings the first is the actor; otherwise the task's actor,
                        // else the player.
                        if (target == null) return false;
                        string itemID = strings.Count >= 2 ? s(1) : s(0);
                        // The tile defaults to the actor's own.
                        TileCoord at = tc(0, target.positionTC);
                        List<Item> taken = itemID == "" ? zm.removeItems(at, ItemType.specialProperty.none, ItemType.specialProperty.cannotBePickedUp) : zm.removeItems(at, itemID);
                        foreach (Item i in taken)
                            if (!target.inventory.addItem(i)) zm.addItem(i, at, true);
                        // What does not fit the inventory has been put back on the same tile;
                        // success means something was lifted.
                        return taken.Count > 0;
                    }
                case TaskType.replaceEquipment:
                    {
                        // "replaceEquipment,old item,new item[,actor]": the item the actor carries turns
                        // into the new one in its slot (Item.changeID).
                        target = mustExist(actorNamed(2, a ?? zm.getPlayer(false, true)), s(2));
                        // The actor is the third string, else the task's actor or the player; the
                        // new type must be known before anything changes.
                        if (target == null || !isItemType(s(1))) return false;
                        Item old = target.inventory.getItem(s(0));
                        if (old == null)
                        {
                            Game1.debug_error(target.name + " carries no '" + s(0) + "'.");
                            return false;
                        }
                        // changeID turns the item into the new type in its place, passing -1, -1
                        // and the carrier's ID.
                        old.changeID(s(1), -1, -1, target.ID);
                        return true;
                    }
                case TaskType.dropItem:
                    target = mustExist(actorNamed(0, a), s(0));
                    // Fails when the actor is missing or dropItem reports false.
                    return target != null && target.dropItem();
                case TaskType.buryAllItemsOfType:
                case TaskType.buryGlobalVarItems:
                    {
                        // Every item of the type (named by the global variable) in the zone is buried, or with false dug up.
                        string itemID = type == TaskType.buryGlobalVarItems ? itemOfGlobalVar(s(0)) : s(0);
                        // For the global-variable form, a null from itemOfGlobalVar fails here
                        // before isItemType is asked.
                        if (itemID == null || !isItemType(itemID)) return false;
                        // Every tile holding the item is visited, and every item of that type
                        // there gets buried = b(0, true).
                        foreach (TileCoord t in zm.getAllItem_tc(itemID))
                            foreach (Item i in zm.getTile(t).getItems(itemID))
                                i.buried = b(0, true);
                        return true;
                    }
                case TaskType.buryLocations:
                    // The markers of the zone's places not found yet are buried, as they are put down
                    // (GameState.addMissingLocations); discovering a place digs its marker up.
                    if (gs.locations.ContainsKey(zm.z.ID))
                        foreach (Location loc in gs.locations[zm.z.ID].Values)
                            if (!loc.discovered && !zm.z.checkForZoneBounds(loc.xy))
                                foreach (Item marker in zm.getTile(loc.xy).getAllItemsWithProperty(ItemType.specialProperty.location))
                                    marker.buried = true;
                    return true;
                case TaskType.reactOnMatchingItems:
                    {
                        // "reactOnMatchingItems,item,element,magnitude": every tile holding the item reacts.
                        if (!isItemType(s(0))) return false;
                        // The magnitude is f(0), the same for every tile.
                        Element e = parseElement(s(1));
                        foreach (TileCoord t in zm.getAllItem_tc(s(0)))
                            zm.reactTileWithElement(t, e, f(0));
                        return true;
                    }
                #endregion

                #region money
                case TaskType.setMoney:
                    // Money is set to the truncated float, 0 when missing.
                    gs.money = (int)f(0);
                    return true;
                case TaskType.addgp:
                case TaskType.add50gp:
                case TaskType.gp:
                    // add50gp ignores the float; the others add f(0), so the bare addgp adds 0.
                    gs.money += type == TaskType.add50gp ? 50 : (int)f(0);
                    return true;
                case TaskType.subtractgp:
                    // Clamped at 0: subtracting 80 from 50 leaves 0, not -30.
                    gs.money = Math.Max(0, gs.money - (int)f(0));
                    return true;
                // Fixed amounts, each clamped at 0 as subtractgp is.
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
                    // The variable is truncated when added, so 12.7 adds 12.
                    gs.money += (int)gs.getGlobalVar(s(0));
                    return true;
                case TaskType.getBribeAmount:
                case TaskType.subtractBribeAmount:
                    {
                        // What the one being talked to asks to be bought off (the bribeCost formula:
                        // its group's power as money), kept in a global variable for the dialog's
                        // text (<g=bribeAmount>), or paid.
                        Actor talker = mustExist(zm.getActor(InputManager.I.currentActorTalkingTo), "talker");
                        if (talker == null) return false;
                        // The m:bribeCost formula is calculated with the player as the first actor
                        // and the talker as the second, then truncated.
                        int bribe = (int)new Formula("m:bribeCost").calculate(zm.getPlayer(false, true), talker);
                        if (type == TaskType.getBribeAmount)
                        {
                            // Stored under s(0), bribeAmount by default, and nothing is paid.
                            gs.setGlobalVar(s(0, "bribeAmount"), bribe);
                            return true;
                        }
                        // The amount is worked out again rather than read from the variable, and
                        // pay leaves money alone when it is short.
                        return pay(bribe);
                    }
                case TaskType.stealloc:
                case TaskType.dominateworld:
                    {
                        // The place (every place) is made ever loyal to the player's faction.
                        string faction = gs.getGlobalVar_string("playerFaction");
                        // playerFaction falls back to "player" when it names no known faction.
                        if (!Data.factions.ContainsKey(faction)) faction = "player";
                        List<Location> taken = new List<Location>();
                        if (type == TaskType.stealloc) taken.Add(locationNamed(0));
                        else foreach (Dictionary<string, Location> inZone in gs.locations.Values) taken.AddRange(inZone.Values);
                        // A missing named location puts null in the list; this catches it before
                        // any location is changed.
                        if (taken.Contains(null)) return false;
                        foreach (Location loc in taken)
                        {
                            loc.setEverloyal(faction);
                            // The minimap entry is refreshed for each place changed.
                            InputManager.I.refresh_minimapLocation(loc, false);
                        }
                        return true;
                    }
                #endregion

                #region actors
                case TaskType.removeActor:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // b(0) and b(1, true) are passed on to removeActor.
                    zm.removeActor(target.ID, b(0), b(1, true));
                    return true;
                case TaskType.removeTalker:
                    // Checked first, so removeActor is only called for an actor that exists.
                    if (zm.getActor(InputManager.I.currentActorTalkingTo) == null) return false;
                    zm.removeActor(InputManager.I.currentActorTalkingTo);
                    return true;
                case TaskType.removeActorType:
                    // A copy is walked; party members are never removed.
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.actorTypeID == s(0) && !gs.partyActors.Contains(other))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.removeActors_despawnable:
                    // Only actors whose canDespawn is set and who are not in the party.
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.canDespawn && !gs.partyActors.Contains(other))
                            zm.removeActor(other.ID);
                    return true;
                case TaskType.clearactors:
                    // Every actor in zm.z except the party's goes.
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
                        // By reflection: s(1) must be the exact name of a public field of Actor; a
                        // name that matches none fails without a message.
                        FieldInfo field = typeof(Actor).GetField(s(1));
                        if (field == null) return false;
                        // Convert.ChangeType turns the float into the field's type; into an int
                        // field 2.5 becomes 2, since Convert rounds half to even.
                        if (type == TaskType.setActorFloat) field.SetValue(target, Convert.ChangeType(f(0), field.FieldType));
                        else field.SetValue(target, b(0));
                        return true;
                    }
                case TaskType.setActorDialogNodeID:
                case TaskType.setMyNode:
                case TaskType.setDefaultNode:
                case TaskType.setAsMyNode:
                case TaskType.setAsDialogNode:
                    // setActorDialogNodeID names its actor and node, or just a node for the task's
                    // actor; the other four always change the one being talked to.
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
                        // setAsMyNode and setAsDialogNode give the talker the node this task runs
                        // from; setMyNode and setDefaultNode give it s(0).
                        target.dialogNodeID = type == TaskType.setAsMyNode || type == TaskType.setAsDialogNode ? currentDialogNodeID : s(0);
                    }
                    return true;
                case TaskType.clearDialogNode:
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    if (target == null) return false;
                    // An empty node ID.
                    target.dialogNodeID = "";
                    return true;
                case TaskType.setActorIdleAnimOverride:
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null) return false;
                    target.idleAnimOverride = strings.Count >= 2 ? s(1) : s(0);
                    // animateIdle runs right after the override is set.
                    target.animateIdle();
                    return true;
                case TaskType.setActorPalettes:
                    // "setActorPalettes,actor,skin,cloth,armor"; an empty one stays as it is.
                    target = actorNamed(0, a);
                    if (target == null)
                    {
                        Game1.debug_error("No actor '" + s(0) + "' here.");
                        return false;
                    }
                    // All three are checked before any is set, so one bad palette leaves the actor
                    // unchanged.
                    for (int i = 1; i <= 3; i++)
                        if (s(i) != "" && !Data.palettes.ContainsKey(s(i)))
                        {
                            Game1.debug_error("No palette '" + s(i) + "'.");
                            return false;
                        }
                    if (s(1) != "") target._skinPalette = s(1);
                    if (s(2) != "") target._clothPalette = s(2);
                    if (s(3) != "") target._armorPalette = s(3);
                    return true;
                case TaskType.setFaceSprite:
                    // "setFaceSprite,actor,sprite" or, for the task's own actor, "setFaceSprite,sprite".
                    target = strings.Count >= 2 ? actorNamed(0, a) : a;
                    if (target == null || !target.bodyParts.ContainsKey("face"))
                    {
                        Game1.debug_error("No actor with a face '" + (strings.Count >= 2 ? s(0) : "") + "' here.");
                        return false;
                    }
                    // Only an actor whose bodyParts has a face entry can take it.
                    target.bodyParts["face"].sprite = strings.Count >= 2 ? s(1) : s(0);
                    return true;
                case TaskType.giveActorsBaseXP:
                    // Without a faction, every actor in zm.z gets base XP.
                    foreach (Actor other in zm.z.actors.Values)
                        if (s(0) == "" || other.faction == s(0)) other.awardBaseXP();
                    return true;
                case TaskType.moveActor:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    // The actor is placed on the tile through repositionActor.
                    zm.repositionActor(target, tc(0));
                    return true;
                case TaskType.moveActor_point:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // The travel point is found from two truncated floats, and a TileCoord is
                    // built from what getTravelPoint returns.
                    zm.repositionActor(target, new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))));
                    return true;
                case TaskType.movePartyTo:
                    if (tc(0) == null) return false;
                    zm.moveParty(tc(0));
                    return true;
                case TaskType.movePartyTo_point:
                    // The same travel point lookup for the party.
                    zm.moveParty(new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))));
                    return true;
                case TaskType.movePartyBy:
                    {
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        // Relative to the player's tile: a player at 10,4 with floats 2 and -1
                        // sends the party to 12,3.
                        zm.moveParty(p.positionTC + new TileCoord((int)f(0), (int)f(1)));
                        return true;
                    }
                case TaskType.moveXY:
                case TaskType.moveX1:
                case TaskType.moveY1:
                case TaskType.moveXNeg1:
                case TaskType.moveYNeg1:
                    {
                        // The task's actor (in a dialog the one talked to) steps by the tiles given,
                        // or by one tile; "moveXY,actor,x,y" moves the one named.
                        target = actorNamed(0, a);
                        if (target == null)
                        {
                            Game1.debug_error(type + ": no actor '" + s(0) + "' here.");
                            return false;
                        }
                        // moveXY reads two floats, and the four unit types step one tile; the last
                        // branch is moveYNeg1. Example: moveX1 from 5,5 lands on 6,5.
                        TileCoord by = type == TaskType.moveXY ? new TileCoord((int)f(0), (int)f(1))
                            : type == TaskType.moveX1 ? new TileCoord(1, 0) : type == TaskType.moveXNeg1 ? new TileCoord(-1, 0)
                            : type == TaskType.moveY1 ? new TileCoord(0, 1) : new TileCoord(0, -1);
                        // Moved through repositionActor, unlike moveAllActorsBy below.
                        zm.repositionActor(target, target.positionTC + by);
                        return true;
                    }
                case TaskType.moveAllActorsBy:
                    // Positions are set directly rather than through repositionActor, so every
                    // actor shifts by the same offset.
                    foreach (Actor other in zm.z.actors.Values)
                        other.positionTC = other.positionTC + new TileCoord((int)f(0), (int)f(1));
                    return true;
                case TaskType.path:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    // A path from the actor's tile with 99 as the range argument; an empty path
                    // fails the task.
                    target.state.path = zm.findPath(target.positionTC, tc(0), ref target.movementAoE, 99f, target.ID);
                    return target.state.path.Count > 0;
                case TaskType.pathParty:
                    if (tc(0) == null) return false;
                    // Each member finds its own path, and the task succeeds whatever paths come
                    // back.
                    foreach (Actor p in gs.partyActors)
                        p.state.path = zm.findPath(p.positionTC, tc(0), ref p.movementAoE, 99f, p.ID);
                    return true;
                case TaskType.destination:
                    target = actorNamed(0, a);
                    if (target == null || tc(0) == null) return false;
                    target.destinationTC = tc(0);
                    // destinationTC is set before move is called.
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
                        // Shows the player's tile under mpos; without a player the task fails.
                        if (p != null) Game1.debug_drawString("mpos", p.positionTC.X + "," + p.positionTC.Y);
                        return p != null;
                    }
                #endregion

                #region party
                case TaskType.addToParty:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // true, true and b(0) are passed to addToParty.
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
                    // Control moves to the named actor; b(0) is passed on.
                    InputManager.I.changePlayerActor(target.ID, b(0));
                    return true;
                case TaskType.hideParty:
                    // The party drops out of sight for the seconds given (for good without), or
                    // comes back into sight with false.
                    foreach (Actor p in gs.partyActors)
                        p.invisibleTimer = b(0, true) ? f(0, 999999f) : 0f;
                    return true;
                case TaskType.barracksLineup:
                    {
                        // The ones left in the barracks stand in a row from the spot, two tiles
                        // apart (room for the bed beside each, Globals.BED_OFFSET_FROM_DEFAULT_BARRACKS_POS),
                        // to be taken back into the party by hand.
                        TileCoord at = place(a);
                        foreach (Actor kept in gs.partyActors_barracks)
                        {
                            // Actors already in zm.z are skipped and take no spot, so the row
                            // closes up.
                            if (zm.z.actors.ContainsKey(kept.ID)) continue;
                            kept.positionTC = at;
                            zm.addActor(kept, true);
                            // Example: from 10,5, three members are placed at 10,5, 12,5 and 14,5.
                            at = at + new TileCoord(2, 0);
                        }
                        return true;
                    }
                case TaskType.grantXPShare_5percent:
                    // Every award shares 5% more with the rest (XPShare, up to 200%).
                    gs.modGlobalVar(Globals.GLOBALVAR_NAME_XP_SHARE, 5f, 0f, 200f);
                    return true;
                #endregion

                #region spawning
                case TaskType.spawn_actorPrefab:
                case TaskType.spawn_actorPrefab_point:
                    {
                        if (!Data.actorPrefabs.ContainsKey(s(0))) return false;
                        // A clone of the prefab under an ID zm has not used.
                        Actor spawned = Actor.cloneActor(Data.actorPrefabs[s(0)], zm.getUnusedActorID(s(0)), true);
                        // _point places it on a travel point read from two floats; the plain form
                        // uses the task's place.
                        TileCoord at = type == TaskType.spawn_actorPrefab_point ? new TileCoord(zm.getTravelPoint((int)f(0), (int)f(1))) : place(a);
                        spawned.positionTC = at;
                        zm.addActor(spawned, true);
                        return true;
                    }
                case TaskType.spawn:
                case TaskType.spawn_g:
                case TaskType.spawn_g_nearPlayer:
                case TaskType.spawn_location:
                case TaskType.spawn_onItem:
                    {
                        // The _g forms read the spawn ID from the named global variable.
                        string spawnID = type == TaskType.spawn_g || type == TaskType.spawn_g_nearPlayer ? gs.getGlobalVar_string(s(0)) : s(0);
                        if (!Data.spawnData.ContainsKey(spawnID)) return false;
                        TileCoord at = place(a);
                        // spawn_g_nearPlayer centers on the player's tile when there is a player.
                        if (type == TaskType.spawn_g_nearPlayer && zm.getPlayer(false, true) != null) at = zm.getPlayer(false, true).positionTC;
                        // "spawn_location,spawnID,location" at a place of this zone; "spawn_onItem,
                        // spawnID,item" at the nearest such item.
                        if (type == TaskType.spawn_location)
                        {
                            Location loc = gs.getLocation(s(1));
                            // The location must lie in zm.z, so a place in another zone fails.
                            if (loc == null || loc.zoneThisLocationIsIn != zm.z.ID)
                            {
                                Game1.debug_error("No location '" + s(1) + "' in this zone.");
                                return false;
                            }
                            at = loc.xy;
                        }
                        if (type == TaskType.spawn_onItem)
                        {
                            at = zm.getNearestItem_tc(at, 999, s(1));
                            // A negative X is taken as no item found.
                            if (at.X < 0)
                            {
                                Game1.debug_error("No item '" + s(1) + "' in this zone.");
                                return false;
                            }
                        }
                        // f(0), else the party's power level, is the second argument to
                        // createActors.
                        List<Actor> group = Data.spawnData[spawnID].createActors(zm.getUnusedActorID(spawnID), f(0, gs.getPartyPowerLevel()));
                        // Each one takes the nearest free tile around the spot, in growing squares.
                        List<TileCoord> taken = new List<TileCoord>();
                        foreach (Actor spawned in group)
                        {
                            spawned.positionTC = at;
                            // r = 0 tries only the spot itself, r = 1 the 3 by 3 around it, and so
                            // on up to 15 by 15; the first square with a free tile is used.
                            for (int r = 0; r < 8; r++)
                            {
                                List<TileCoord> free = zm.getOccupiableTCWithin(at - TileCoord.One * r, at + TileCoord.One * r, spawned);
                                // Tiles taken by earlier members of this group, or holding any
                                // actor, are dropped, since the group is only added after the
                                // loop.
                                free.RemoveAll(t => taken.Contains(t) || zm.getActorAt(t) != null);
                                if (free.Count == 0) continue;
                                // The free tile nearest the spot within that square.
                                spawned.positionTC = zm.getNearestTileCoord(free, at);
                                break;
                            }
                            // When all eight squares are full the actor keeps the spot, and the
                            // spot is marked as taken.
                            taken.Add(spawned.positionTC);
                        }
                        // All are added together, after every position is chosen.
                        zm.addActors(group, true);
                        return group.Count > 0;
                    }
                case TaskType.spawn_actorPrefab_point_specialZone:
                    {
                        // "prefab,zone,point[,set]": on a travel point of a special zone (the one
                        // loaded last when none is named).
                        ZoneManager.SpecialZone sz = s(1) != "" ? zm.getSpecialZone(s(1)) : (zm.specialZones.Count > 0 ? zm.specialZones[zm.specialZones.Count - 1] : null);
                        // With no zone named, the special zone loaded last, the end of
                        // zm.specialZones, is used.
                        if (sz == null || !Data.actorPrefabs.ContainsKey(s(0))) return false;
                        Actor spawned = Actor.cloneActor(Data.actorPrefabs[s(0)], zm.getUnusedActorID(s(0)), true);
                        List<TileCoord> at = new List<TileCoord>();
                        List<float> rot = new List<float>();
                        Zone inZone = sz.zone;
                        // The travel point is searched from TileCoord.One in the special zone's
                        // own Zone; the tiles and facings found come back through the ref lists.
                        zm.getNearestItem(TileCoord.One, ref at, ref rot, ref inZone, 999, "", ItemType.getTravelPoint((int)f(0), (int)f(1)), (int)f(0) + 1);
                        // When nothing is found, the clone keeps whatever position it already has.
                        if (at.Count > 0)
                        {
                            spawned.positionTC = at[0];
                            spawned.facingRot = rot[0];
                        }
                        // The special zone's ID is held in zm.settingUpSpecialZone only for the
                        // addActor call, then reset to empty.
                        zm.settingUpSpecialZone = sz.zone.ID;
                        zm.addActor(spawned, true);
                        zm.settingUpSpecialZone = "";
                        return true;
                    }
                case TaskType.spawn_fleet:
                    // The strings, bools and power go to spawnFleet in order; a null fleet fails
                    // the task.
                    return FleetManager.I.spawnFleet(s(0), b(0), b(1), s(1), s(2), s(3), f(0), place(a), true) != null;
                case TaskType.spawn_seamonster:
                case TaskType.spawn_sm:
                    // A sea monster is a fleet of the "sm" side, the monsters the quests send the
                    // party after: "spawn_sm,spawnID[,power]".
                    return FleetManager.I.spawnFleet(s(0), false, false, "sm", "", "", f(0), place(a), true) != null;
                case TaskType.specialSpawn:
                    // "specialSpawn,specialSpawnID[,levelData]": the special spawn's pattern over the zone.
                    if (!Data.specialSpawns.ContainsKey(s(0)))
                    {
                        Game1.debug_error("No special spawn '" + s(0) + "'.");
                        return false;
                    }
                    // s(1) is passed as the level data, empty when not given.
                    zm.z.applySpecialSpawn(s(0), s(1));
                    return true;
                case TaskType.spawn_corpse:
                    {
                        // A body to loot: the prefab laid down dead on the spot, worth no XP.
                        if (!Data.actorPrefabs.ContainsKey(s(0)))
                        {
                            Game1.debug_error("No actor prefab '" + s(0) + "'.");
                            return false;
                        }
                        Actor spawned = Actor.cloneActor(Data.actorPrefabs[s(0)], zm.getUnusedActorID(s(0)), true);
                        spawned.positionTC = place(a);
                        spawned.givesXP = false;
                        // Added to the zone first, then struck down; givesXP is cleared before
                        // either.
                        zm.addActor(spawned, true);
                        spawned.modifyAV("HP", -spawned.getActorValue("HP"));
                        spawned.becomeIncapped();
                        return true;
                    }
                #endregion

                #region dialog and interaction
                case TaskType.talk:
                case TaskType.tryDialog:
                case TaskType.talkToOtherActor:
                    target = actorNamed(0, a);
                    if (target == null) return false;
                    // talk passes an empty node; tryDialog and talkToOtherActor pass s(1).
                    return InputManager.I.talkToActor(target.ID, true, type == TaskType.talk ? "" : s(1));
                case TaskType.tryDialog_commodore:
                case TaskType.talkToCommodore:
                    {
                        // The fleet of the one being talked to; its commodore takes over the
                        // dialog at s(0).
                        Fleet fleet = FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo));
                        if (fleet == null || fleet.getCommodore(false) == null) return false;
                        return InputManager.I.talkToActor(fleet.getCommodore(false).ID, true, s(0));
                    }
                case TaskType.exitDialog:
                    // Back to combat mode if a fight is on, else to travel.
                    InputManager.I.changeMode(zm.combatMode ? InputManager.gameMode.combat : InputManager.gameMode.travel);
                    return true;
                case TaskType.setDialogWindowSizeY:
                case TaskType.setNPCDialogWindowSizeY:
                case TaskType.setOnlyNPCDialogWindowSizeY:
                    // Only setOnlyNPCDialogWindowSizeY passes true as the second argument.
                    InputManager.I.resizeNPCDialogWindow(f(0), type == TaskType.setOnlyNPCDialogWindowSizeY);
                    return true;
                case TaskType.setDialogWindowSizeYAuto:
                    InputManager.I.resizeNPCDialogWindowAuto();
                    return true;
                case TaskType.setPCDialogWindowSizeY:
                case TaskType.resetPCDialogWindowSizeY:
                    // The reset passes 0.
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
                    // Strings and floats are interleaved: s(0), s(1), f(0), s(2), f(1), each float
                    // -1 when missing.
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
                        // tradeMode is set before any window opens.
                        Globals.tradeMode = true;
                        // Only enterSellMode_cargo trades against the hold; the others use the
                        // stash.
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
                    // Defaults to 1.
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
                case TaskType.setDefaultNodeIf:
                    target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                    // The formula is calculated for the target itself; 0 or less leaves its node
                    // alone and fails.
                    if (target == null || new Formula(s(0)).calculate(target, target) <= 0) return false;
                    target.dialogNodeID = s(1);
                    return true;
                case TaskType.gotoNodeDelay:
                case TaskType.goToNodeID_plus_GlobalVar:
                    {
                        // "gotoNodeDelay,node,seconds": the dialog moves on to the node after a
                        // while; "goToNodeID_plus_GlobalVar,quest_,stage" to the node whose ID is
                        // the text and the variable's value ("quest_2").
                        string node = type == TaskType.gotoNodeDelay ? s(0) : s(0) + gs.getGlobalVar_string(s(1));
                        if (!Data.dialogNodes.ContainsKey(node))
                        {
                            Game1.debug_error("No dialog node '" + node + "'.");
                            return false;
                        }
                        if (type == TaskType.gotoNodeDelay)
                        {
                            // The delay is a gotoNodeIf task with the formula "1", so when the
                            // timer fires the formula holds and the dialog moves to the node.
                            Task go = new Task("gotoNodeIf");
                            go.strings.Add("1");
                            go.strings.Add(node);
                            // The timer waits f(0), 1 by default.
                            UI.UIManager.I.timer(f(0, 1f), go);
                        }
                        else InputManager.I.changeToDialogNode(node);
                        return true;
                    }
                case TaskType.delayDialog:
                    // The dialog goes on by itself after the seconds given (as <advanceDialog=> does).
                    UI.UIManager.I.timer(f(0, 1f), "advanceDialog");
                    return true;
                case TaskType.nextDialogNode_hideWindow:
                    InputManager.I.nextDialogNode_hideWindow = true;
                    return true;
                case TaskType.incDefaultNode:
                    {
                        // The one talked to opens with its next node from now on: the number its
                        // node ID ends in goes up by one ("guard_1" to "guard_2", "guard" to "guard2").
                        target = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                        if (target == null) return false;
                        string id = target.dialogNodeID;
                        // Example: "guard_9" splits into "guard_" and 9, giving "guard_10";
                        // "guard" ends in no digit, so 2 is appended.
                        int digits = id.Length;
                        while (digits > 0 && char.IsDigit(id[digits - 1])) digits--;
                        string next = id.Substring(0, digits) + (digits < id.Length ? int.Parse(id.Substring(digits)) + 1 : 2);
                        // The next node must exist, so the last node of a chain stays put.
                        if (!Data.dialogNodes.ContainsKey(next))
                        {
                            Game1.debug_error("No dialog node '" + next + "' after '" + id + "'.");
                            return false;
                        }
                        target.dialogNodeID = next;
                        return true;
                    }
                case TaskType.triggerEffect:
                    {
                        // "triggerEffect,effectID,sValue[,sValue2]" with its number and flags: one
                        // trigger effect run on its own, as the game sends achievements.
                        TaskType effect;
                        // An ID from the task table, or a TaskType other than none, is accepted;
                        // this TryParse is case-sensitive, unlike parseElement's.
                        if (!Data.taskTypeInfo.ContainsKey(s(0)) && (!Enum.TryParse(s(0), out effect) || effect == TaskType.none))
                        {
                            Game1.debug_error("No task type '" + s(0) + "' for a trigger effect.");
                            return false;
                        }
                        // Without a tile the effect gets -1,-1; it runs over this task's rectangle
                        // with its actor.
                        new TriggerEffect(s(0), s(1), s(2), f(0), tc(0) != null ? tc(0).X : -1, tc(0) != null ? tc(0).Y : -1, b(0), b(1))
                            .executeTriggerEffect(topLeftTC, btmRightTC, a);
                        return true;
                    }
                case TaskType.dialogEffect:
                    // A dialog node's special effect (a global or zone trigger, else a task) run now.
                    if (s(0) == "") return false;
                    // Run with the talker and the node InputManager shows, not with
                    // currentDialogNodeID.
                    Dialog.DialogNode.executeSpecialDialogEffect(s(0), InputManager.I.currentActorTalkingTo, InputManager.I.currentDialogNode);
                    return true;
                case TaskType.offerRest:
                    // Asks first; yes runs the rest task.
                    InputManager.I.askForConfirmation(s(0, "Rest here?"), "", "rest");
                    return true;
                case TaskType.getResponse_combat:
                case TaskType.getResponse_peace:
                case TaskType.getResponse_bribe:
                    {
                        // The one being talked to weighs its side against the party and answers.
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        Actor player = zm.getPlayer(false, true);
                        if (talker == null || player == null) return false;
                        // The intent word follows the type: combat, peace or bribe.
                        string intent = type == TaskType.getResponse_combat ? "combat" : type == TaskType.getResponse_peace ? "peace" : "bribe";
                        // The talker's group power, the party's power, 1 or 0 for its hostility
                        // and the player's actor type go into getNegotiationResponse, which
                        // returns the node the dialog moves to.
                        string node = talker.getNegotiationResponse(intent, zm.getPowerLevelOfActorCombatGroup(talker.ID), gs.getPartyPowerLevel(), talker.isHostile() ? 1f : 0f, player.actorTypeID);
                        InputManager.I.changeToDialogNode(node);
                        return true;
                    }
                case TaskType.peace:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null) return false;
                        // The talker's faction stops being hostile; the last false is passed as
                        // given.
                        zm.setFactionHostile(talker.faction, false, false);
                        return true;
                    }
                case TaskType.learnJournalEntry:
                    // b(0) is inverted, so the bare task passes true.
                    return gs.tryLearnNewJournalEntry(s(0), !b(0));
                case TaskType.openJournal:
                case TaskType.openJournal_interactive:
                    // Both journal types only refresh it.
                    InputManager.I.refreshJournal();
                    return true;
                #endregion

                #region combat
                case TaskType.enterCombat:
                case TaskType.playerInitiateCombat:
                    {
                        // playerInitiateCombat always centers on the player; enterCombat on the
                        // task's actor when it has one.
                        Actor at = type == TaskType.playerInitiateCombat ? zm.getPlayer(false, true) : (a ?? zm.getPlayer(false, true));
                        if (at == null) return false;
                        if (InputManager.I.currentMode == InputManager.gameMode.dialog && !zm.combatMode)
                        {
                            // Picked in a dialog: the fight starts once the dialog has closed, so
                            // closing it does not put dialog mode back over the combat.
                            zm.enterCombatASAP = true;
                            zm.enterCombatAt = at.position;
                            // The radius defaults to 14, the same as the immediate call below.
                            zm.enterCombatRadius = (int)f(0, 14);
                            zm.enterCombatActor = at.ID;
                            return true;
                        }
                        // Outside a dialog, or with a fight already on, combat starts now and its
                        // result is the task's.
                        return zm.enterCombatMode(at.position, (int)f(0, 14), at.ID);
                    }
                case TaskType.enterCombat_timer:
                    {
                        // Run from a timer once the scene is set (boarding): the fight starts now,
                        // around the player.
                        Actor p = zm.getPlayer(false, true);
                        if (p == null) return false;
                        // The boarding lasts f(0) (ZoneManager.moveToBoardingZone): then its
                        // endBoarding_act timer ends it. enterCombatMode keeps that timer.
                        if (zm.boardingMode) zm.z.actTimers.Add(new ActTimer(new ActionExecution(p, "endBoarding_act", p.positionTC), f(0), zm.z.getUnusedActTimerIDNum()));
                        // The radius defaults to 28 here, twice the 14 of enterCombat.
                        return zm.enterCombatMode(p.position, (int)f(1, 28), p.ID, true, true);
                    }
                case TaskType.enemyInitiateCombat:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo) ?? a;
                        if (talker == null) return false;
                        // The talker is made hostile before initiateCombat, whose result is
                        // returned.
                        talker.hostile = true;
                        return talker.initiateCombat();
                    }
                case TaskType.exitCombat:
                case TaskType.win:
                    // Fails when there is no fight to leave.
                    if (!zm.combatMode) return false;
                    // win always passes true; exitCombat passes b(0), true when not given.
                    zm.exitCombatMode(type == TaskType.win || b(0, true), false, true);
                    return true;
                case TaskType.flee:
                case TaskType.enemyFlee:
                    // enemyFlee always picks the talker; flee names its actor.
                    target = type == TaskType.enemyFlee ? zm.getActor(InputManager.I.currentActorTalkingTo) : actorNamed(0, a);
                    if (target == null) return false;
                    return zm.actorTryFlee(target.ID);
                case TaskType.enterFleetBattle:
                case TaskType.enterFleetBattle_player:
                    {
                        // The enemy defaults to the one being talked to.
                        string enemyID = s(0, InputManager.I.currentActorTalkingTo);
                        if (zm.getActor(enemyID, true) == null) return false;
                        // The _player form passes true as the third argument.
                        zm.enterFleetBattle(enemyID, s(1), type == TaskType.enterFleetBattle_player);
                        return true;
                    }
                case TaskType.setupPartyFromGVars:
                    {
                        // Back from the fleet battle: the flagship is the party again, at the zone
                        // and tile enterFleetBattle stored in the global variables.
                        string prevZone = gs.getGlobalVar_string("playerPrevZone");
                        // With no stored zone there is nothing to return to.
                        if (prevZone == "") return false;
                        // The swap happens before the move.
                        gs.swapToBoatOrCrew(true);
                        zm.moveToNewZone(prevZone, new TileCoord((int)gs.getGlobalVar("playerX"), (int)gs.getGlobalVar("playerY")));
                        return true;
                    }
                case TaskType.boardActor:
                    // The boarded actor is s(0), the boarder defaults to the player's actor ID,
                    // and the floats default to 80 and 9.
                    zm.moveToBoardingZone(s(0), s(1, gs.playerActorID), f(0, 80f), f(1, 9f));
                    return true;
                case TaskType.endBoarding:
                    // The boarding is over: back to the sea, the boarded ship's fate settled.
                    if (!zm.boardingMode)
                    {
                        Game1.debug_error("The party is not boarding a ship.");
                        return false;
                    }
                    zm.returnFromBoardingZone(s(0));
                    return true;
                // A ship counts as unscratched when HP is at least HPMax; the saved zone deleted
                // for it is named bz_ followed by the ship's ID.
                case TaskType.refreshUndamagedShipZones:
                    // Ships here without a scratch lose their saved boarding zones, so boarding one
                    // lays its deck out afresh.
                    foreach (Actor other in zm.z.actors.Values)
                        if (Data.actorTypes_array[other.actorTypeIDnum].iAmABoat && !other.controllable && other.getActorValue("HP") >= other.getActorValue("HPMax"))
                            DataManager.deleteSavedZoneData("current", "bz_" + other.ID);
                    return true;
                case TaskType.playerFlee:
                    // The party runs from the fight, as the flee button does.
                    if (!zm.combatMode) return false;
                    // exitCombatMode gets false and true here.
                    zm.exitCombatMode(false, true);
                    return true;
                case TaskType.peaceXPrewardOnly:
                    {
                        // The XP a peace pays (a share of what the fight would have paid, for the
                        // one talked to and its side nearby) without the peace; each pays it once.
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null)
                        {
                            Game1.debug_error("peaceXPrewardOnly: no one is being talked to.");
                            return false;
                        }
                        int xp = 0;
                        // Everyone of the talker's faction within 14 of it, the talker included.
                        foreach (Actor other in zm.getActorsFromTileCoords(talker.positionTC, 14, talker.faction))
                            if (other.givesXP && !other.controllable)
                            {
                                xp += other.getHowMuchXPIAmWorth();
                                // givesXP is cleared as each one is counted, so running this task
                                // again pays nothing for them.
                                other.givesXP = false;
                            }
                        float delay = 0f;
                        // Truncated: 200 XP counted with a multiplier of 0.5 would award 100. The
                        // delay is a local that is thrown away.
                        zm.party_awardXP((int)(xp * Globals.XP_MULTIPLIER_FOR_NEGOTIATING_PEACE), ref delay);
                        return true;
                    }
                case TaskType.gameOver:
                    zm.gameOver();
                    return true;
                case TaskType.enemyMoraleUp:
                case TaskType.enemyMoraleDown:
                    {
                        Actor talker = zm.getActor(InputManager.I.currentActorTalkingTo);
                        if (talker == null) return false;
                        // Each one of the talker's faction within 14 of it gets morale up or down
                        // by f(0), 1 by default.
                        foreach (Actor other in zm.getActorsFromTileCoords(talker.positionTC, 14, talker.faction))
                            other.applyAVEffect("morale", type == TaskType.enemyMoraleUp ? f(0, 1) : -f(0, 1), -1);
                        return true;
                    }
                case TaskType.playerMoraleUp:
                case TaskType.crewMorale:
                    // Crew morale changes by f(0), 10 by default.
                    gs.modCrewMorale(f(0, 10));
                    return true;
                #endregion

                #region interface
                case TaskType.enableUI:
                case TaskType.disableUI:
                    // The party's windows (quickslots, char stats, travel commands) go or come back together.
                    gs.hiddenUI = type == TaskType.disableUI;
                    // hiddenUI is stored on the game state and copied to both hide flags.
                    InputManager.I.hideQuickslots = gs.hiddenUI;
                    InputManager.I.hideCharstats = gs.hiddenUI;
                    // Only when the UI is shown again in travel mode is travel mode refreshed.
                    if (!gs.hiddenUI && InputManager.I.currentMode == InputManager.gameMode.travel) InputManager.I.refreshTravelMode();
                    return true;
                case TaskType.hideQuickslots:
                    InputManager.I.hideQuickslots = true;
                    // Also hides the combat commands window.
                    InputManager.I.combatCommandsWindow.visible = false;
                    return true;
                case TaskType.unlockHelpGem:
                case TaskType.unlockGem:
                case TaskType.enableHelpGem:
                case TaskType.disableHelpGem:
                    // The help gem beside the quickslots: unlocked it shows, disabled it dulls.
                    if (type == TaskType.unlockHelpGem || type == TaskType.unlockGem) gs.helpGemUnlocked = true;
                    else gs.helpGemEnabled = type == TaskType.enableHelpGem;
                    // The quickslots of the player's actor are reassigned after either flag
                    // changes.
                    InputManager.I.reassignQuickslotAbilities(gs.playerActorID);
                    return true;
                case TaskType.showEscFactionWindow:
                    // The escape menu with its factions panel.
                    if (InputManager.I.currentMode != InputManager.gameMode.menu) InputManager.I.handleUIPartInput("openEscMenu_lm");
                    // Outside menu mode the escape menu is first opened through its UI command.
                    InputManager.I.setEscMenuVisibility(true, false, true);
                    return true;
                case TaskType.hideEscWindows:
                    // In menu mode the same UI command is sent; otherwise the windows are hidden
                    // directly.
                    if (InputManager.I.currentMode == InputManager.gameMode.menu) InputManager.I.handleUIPartInput("openEscMenu_lm");
                    else InputManager.I.setEscMenuVisibility(false, false, false);
                    return true;
                case TaskType.closeCharEdit:
                    InputManager.I.charEditWindow.visible = false;
                    return true;
                case TaskType.setDialogSpeed:
                    // 1 is the usual speed, 0 shows each line at once.
                    Globals.dialogSpeedMult = f(0, 1f);
                    return true;
                case TaskType.unlockExtras:
                    // The extras (more races at character creation, more options) stay unlocked
                    // in the settings file.
                    Globals.extraRacesUnlocked = true;
                    Globals.extraOptionsUnlocked = true;
                    Globals.unlockedExtrasThisSession = true;
                    // The usable types are refreshed after the flags are set and before the
                    // settings are written.
                    Data.refreshPlayerUsableTypes();
                    DataManager.writeFile(Data.filepath_Ini + "config.ini", gs.ToGameSettingsString());
                    return true;
                #endregion

                #region end of game
                case TaskType.endGame:
                    // The story is over: the screen goes black and the main menu comes back, as
                    // after a game over but not counted as one.
                    InputManager.I.delay_preventInteraction = 8;
                    // Interaction is blocked for 8, the screen is blackened, the song is set to
                    // empty and the fade speed to 0.3, all before going to the main menu.
                    Camera.addFXtoQueue("blackenScreen", true, 0f);
                    SoundManager.I.playSong("");
                    Game1.loading_fadeSpeed = 0.3f;
                    Game1.goToMainMenu();
                    return true;
                #endregion

                #region world
                case TaskType.time:
                    // f(0) defaults to 1.
                    gs.advanceWorldTime(f(0, 1));
                    return true;
                case TaskType.weather:
                    {
                        WeatherType w;
                        // Case-insensitive; an unknown weather name fails.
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
                        // The named place, else the current one; the sum is truncated.
                        int gp = (int)f(0);
                        // Fails without a place or with too little money, and nothing is taken
                        // then.
                        if (loc == null || gs.money < gp) return false;
                        gs.money -= gp;
                        // Invested as "player", with true passed on.
                        loc.invest("player", gp, true);
                        return true;
                    }
                case TaskType.resetfog:
                case TaskType.fog:
                    // The fog of war of zm.z is rebuilt for its full size.
                    gs.initFogOfWar(zm.z.ID, zm.z.sizeX, zm.z.sizeY, true);
                    return true;
                case TaskType.setZoneSongs:
                    // Each song is kept when its string is not given.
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
                    // f(0) is used twice, as the first argument with default 9999 and as the
                    // second with default -1, so one float given sets both.
                    return zm.advanceToNextTimer(f(0, 9999), f(0, -1), b(0));
                case TaskType.changeScreenResolution2:
                    Game1.changeScreenResolution2();
                    return true;
                case TaskType.maximizeWindowSet:
                    // b(0, true): the bare task maximizes.
                    Game1.maximizeWindowSet(b(0, true));
                    return true;
                case TaskType.maximizeWindowIfTrue:
                    // The title sets the bool when the window is to open maximized.
                    if (b(0)) Game1.maximizeWindowSet(true);
                    return true;
                #endregion

                #region buying, food and cargo
                case TaskType.enterBuyMode_location:
                case TaskType.enterBuyMode_locationItems:
                case TaskType.enterBuyMode_fleet:
                    {
                        // The trade screen on the place's market (its goods, or its items) or on the
                        // hold of the fleet being talked to: that container sells, under the dialog
                        // window on the left, and the party's hold (stash for items) beside it.
                        Container seller;
                        if (type == TaskType.enterBuyMode_fleet)
                        {
                            Fleet fleet = FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo, true));
                            if (fleet == null)
                            {
                                Game1.debug_error("No fleet is being talked to.");
                                return false;
                            }
                            seller = fleet.cargo;
                        }
                        else
                        {
                            Location loc = locationNamed(0);
                            if (loc == null) return false;
                            // _locationItems sells from the place's stash, _location from its
                            // cargo.
                            seller = type == TaskType.enterBuyMode_locationItems ? loc.stash : loc.cargo;
                        }
                        Globals.tradeMode = true;
                        // openContainerUI returns an index into containerUIs; that window is then
                        // moved left by its own width plus 4.
                        UI.ContainerUI sellerUI = InputManager.I.containerUIs[InputManager.I.openContainerUI(seller, Vector2.Zero, true, false)];
                        sellerUI.position.X -= sellerUI.size.X + 4;
                        // The party's side opens at 4,0: the stash for items, else the hold.
                        InputManager.I.openContainerUI(type == TaskType.enterBuyMode_locationItems ? gs.stashInventory : gs.cargoInventory, new Vector2(4, 0));
                        return true;
                    }
                case TaskType.buyItem_confirmWindow:
                case TaskType.buyGoods_confirmWindow:
                    {
                        // The trade screen's buy prompt (with its quantity slider) for an item the one
                        // being talked to sells, else the place's market; for goods, the place's trade good.
                        Location loc = type == TaskType.buyGoods_confirmWindow ? locationNamed(0) : gs.getCurrentLocation();
                        // buyGoods needs the named place; buyItem uses the current one, which may
                        // be null.
                        if (type == TaskType.buyGoods_confirmWindow && loc == null) return false;
                        // For goods the item is the place's trade good; for an item, s(0).
                        string itemID = type == TaskType.buyGoods_confirmWindow ? loc.tradeGood_itemTypeID : s(0);
                        if (!isItemType(itemID)) return false;
                        Actor talker = type == TaskType.buyItem_confirmWindow ? zm.getActor(InputManager.I.currentActorTalkingTo) : null;
                        Container seller = null;
                        // Seller order: the talker when it holds the item, else the place's stash
                        // when it does, else the place's cargo.
                        if (talker != null && talker.inventory.getSlotOfItem(itemID) >= 0) seller = talker.inventory;
                        else if (loc != null) seller = loc.stash.getSlotOfItem(itemID) >= 0 ? loc.stash : loc.cargo;
                        // The cargo fallback is checked here too, so a place that sells none
                        // fails.
                        if (seller == null || seller.getSlotOfItem(itemID) < 0)
                        {
                            Game1.debug_error("No '" + itemID + "' for sale here.");
                            return false;
                        }
                        bool fromTalker = talker != null && seller == talker.inventory;
                        // The talker's ID and true are passed only when buying from the talker.
                        InputManager.I.tryToBuyAnItem(seller, seller.getSlotOfItem(itemID), fromTalker ? talker.ID : "", fromTalker);
                        return true;
                    }
                case TaskType.buyFood:
                case TaskType.buyFood_fillCargo:
                case TaskType.buyGoods:
                    {
                        // Food (for _fillCargo as much as the money and the hold allow: the
                        // maxFoodBuy formula), or the place's trade good, bought into the hold from
                        // the place's market.
                        Location loc = type == TaskType.buyGoods ? locationNamed(0) : gs.getCurrentLocation();
                        if (type == TaskType.buyGoods && loc == null) return false;
                        string itemID = type == TaskType.buyGoods ? loc.tradeGood_itemTypeID : "food";
                        // _fillCargo buys at least 1, as the m:maxFoodBuy formula truncated; the
                        // others buy f(0), 1 by default.
                        int quantity = type == TaskType.buyFood_fillCargo ? Math.Max(1, (int)new Formula("m:maxFoodBuy").calculate()) : (int)f(0, 1);
                        // buyGoods always buys from the place's cargo; food only when the cargo
                        // holds food, otherwise seller is null and buyIntoCargo adds food without
                        // taking it from any container.
                        Container seller = loc != null && (type == TaskType.buyGoods || loc.cargo.getSlotOfItem(itemID) >= 0) ? loc.cargo : null;
                        return buyIntoCargo(itemID, quantity, seller);
                    }
                case TaskType.buyLocationFood:
                    {
                        // A meal of the place's cafe food for the crew, at the price the dialog shows
                        // (locFoodPriceTotal): morale rises by the food's power and each one gets its effects.
                        Location loc = locationNamed(0);
                        if (loc == null || !isItemType(loc.cafeFood_itemTypeID)) return false;
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        // The fleet's crew, or the party when there is no fleet.
                        List<Actor> crew = fleet != null ? fleet.getAllCrew() : partyAndCurrent();
                        ItemType food = Data.itemTypes[loc.cafeFood_itemTypeID];
                        // The price is the food's buy price for one meal per crew member, so six
                        // crew pay for six.
                        if (!pay(food.getBuyPrice(crew.Count))) return false;
                        gs.modCrewMorale(food.power);
                        // Each effect goes to each member as a new ActorValueEffect built from the
                        // food's, so no two members share one object.
                        foreach (Actor c in crew)
                            foreach (ActorValueEffect eff in food.effects)
                                c.applyAVEffect(new ActorValueEffect(eff));
                        return true;
                    }
                case TaskType.giveFood:
                    // Food goes straight into the hold, f(0), 1 by default, without the room check
                    // buyIntoCargo makes.
                    gs.cargoInventory.addItem(new Item("food", (int)f(0, 1)));
                    return true;
                case TaskType.lose10Food:
                    gs.cargoInventory.removeItem("food", 10);
                    return true;
                case TaskType.removeCargo:
                case TaskType.removeCargo_g:
                case TaskType.removeItem_g:
                    {
                        // "removeCargo,item,quantity" from the hold (every one without a quantity);
                        // the _g forms read the item from the global variable named; removeItem_g
                        // takes it from anywhere in the party.
                        string itemID = type == TaskType.removeCargo ? s(0) : itemOfGlobalVar(s(0));
                        // removeCargo reads the ID directly; the two _g forms read it from the
                        // variable.
                        if (itemID == null || !isItemType(itemID)) return false;
                        // removeItem_g takes from anywhere in the party, 1 by default.
                        if (type == TaskType.removeItem_g) return gs.takeItemFromParty(itemID, (int)f(0, 1));
                        // The hold form removes f(0), -1 when not given; a null result is failure.
                        return gs.cargoInventory.removeItem(itemID, (int)f(0, -1)) != null;
                    }
                #endregion

                #region quests
                case TaskType.refreshLocQuests:
                    {
                        // The place's notice board is topped up, or with true drawn anew.
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        // b(0) true draws the board anew; false tops it up.
                        loc.refreshQuests(b(0));
                        return true;
                    }
                case TaskType.jobDialogOptions:
                    {
                        // "jobDialogOptions": the jobs on the place's board (topped up) become options
                        // of the dialog node. Picking one ("jobDialogOptions,n") takes job n off the
                        // board as the quest: questType, questGoal, questDest (a letter's port, else
                        // this place), questReward and questLog (the quest panel's text).
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        // With no float the options are built; with a float job n is taken.
                        if (floats.Count == 0)
                        {
                            // The board is topped up first, so the options built match its lists.
                            loc.refreshQuests(false);
                            List<Dialog.DialogOption> jobs = new List<Dialog.DialogOption>();
                            for (int i = 0; i < loc.questTypes.Count; i++)
                            {
                                // Each option leads back to this node and carries the effect
                                // "jobDialogOptions,i", which brings i back here as the float.
                                Dialog.DialogOption job = new Dialog.DialogOption(describeJob(loc, i), dialogNodeHere());
                                job.specialEffect.Add("jobDialogOptions," + i);
                                jobs.Add(job);
                            }
                            // Job options built earlier carry the same effect prefix, so they are
                            // replaced, not doubled.
                            return setDialogOptions("jobDialogOptions,", jobs);
                        }
                        int n = (int)f(0);
                        if (n < 0 || n >= loc.questTypes.Count)
                        {
                            Game1.debug_error("No job " + n + " on the board of " + loc.name + ".");
                            return false;
                        }
                        gs.setGlobalVar("questType", loc.questTypes[n]);
                        gs.setGlobalVar("questGoal", loc.questGoals[n]);
                        // A letter's goal is its destination port; other jobs lead back to this
                        // place.
                        gs.setGlobalVar("questDest", loc.questTypes[n] == "letter" ? loc.questGoals[n] : loc.ID);
                        gs.setGlobalVar("questReward", loc.questRewards[n]);
                        gs.setGlobalVar("questLog", describeJob(loc, n));
                        // The three lists are kept in step by removing the same index from each,
                        // so the jobs after n move down by one.
                        loc.questTypes.RemoveAt(n);
                        loc.questGoals.RemoveAt(n);
                        loc.questRewards.RemoveAt(n);
                        return true;
                    }
                case TaskType.cancelQuest:
                case TaskType.cleanUpQuest:
                    {
                        // The quest is dropped, or done with: then the time it was completed (of any
                        // kind and of its kind) is kept, which the boards read.
                        string questType = gs.getGlobalVar_string("questType");
                        // A questType of "0" marks no completion.
                        if (type == TaskType.cleanUpQuest && questType != "0")
                        {
                            gs.setGlobalVar("questCompleted", 1f);
                            gs.setGlobalVar("questComplete_" + questType, 1f);
                        }
                        // The quest variables are removed from gs.g by name.
                        foreach (string v in new string[] { "questType", "questGoal", "questDest", "questReward", "questLog", "questLogImage" })
                            gs.g.Remove(v);
                        return true;
                    }
                case TaskType.giveQuestItemReward:
                    {
                        // The quest's item (questGoal; ten of a cargo job's goods) is handed over for the quest's pay.
                        string itemID = gs.getGlobalVar_string("questGoal");
                        if (!Data.itemTypes.ContainsKey(itemID))
                        {
                            Game1.debug_error("The quest asks for no item.");
                            return false;
                        }
                        // Default quantity 10 for a cargo job, else 1; f(0) overrides it.
                        int quantity = (int)f(0, gs.getGlobalVar_string("questType") == "cargo" ? 10 : 1);
                        // Checked before taking, so a party that is short loses nothing and is not
                        // paid.
                        if (gs.numOfItemInParty(itemID) < quantity)
                        {
                            Game1.debug_error("The party carries fewer than " + quantity + " " + Data.itemTypes[itemID].name + ".");
                            return false;
                        }
                        gs.takeItemFromParty(itemID, quantity);
                        // The reward is truncated when added.
                        gs.money += (int)gs.getGlobalVar("questReward");
                        return true;
                    }
                case TaskType.cancelRoyalQuest:
                    gs.setGlobalVar("royalQuestType", "");
                    gs.setGlobalVar("royalQuestGoal", "");
                    gs.setGlobalVar("royalQuestFaction", "");
                    return true;
                case TaskType.refreshRoyalQuests:
                    gs.refreshRoyalQuest(true);
                    return true;
                #endregion

                #region locations
                case TaskType.modLocFavor:
                    {
                        // "modLocFavor,amount[,place]": the player's favour with the place's faction (favorWithLoc).
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        // A place with no faction has no favour to change.
                        if (loc.getFactionID() == "")
                        {
                            Game1.debug_error(loc.name + " belongs to no faction.");
                            return false;
                        }
                        gs.modFavor(loc.getFactionID(), f(0));
                        return true;
                    }
                case TaskType.modTalkerFavor:
                    {
                        Actor talker = mustExist(zm.getActor(InputManager.I.currentActorTalkingTo), "talker");
                        if (talker == null) return false;
                        gs.modFavor(talker.faction, f(0));
                        return true;
                    }
                case TaskType.modLocWealthLevel:
                    {
                        // Kept within 0 to 100, as investing does.
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        // Example: wealth 95 plus 10 is held at 100, and 3 minus 10 at 0.
                        loc.wealthLevel = Math.Max(0, Math.Min(loc.wealthLevel + f(0), 100));
                        InputManager.I.refresh_minimapLocation(loc, false);
                        return true;
                    }
                case TaskType.setLocDiscoverable:
                    {
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        loc.discoverable = b(0, true);
                        return true;
                    }
                case TaskType.createMonsterDenNearby:
                    {
                        // "createMonsterDenNearby[,level data]": a monster den (its zone made when it
                        // is first entered) on the den site of this zone nearest the party.
                        Actor p = zm.getPlayer(false, true);
                        // The nearest item with the monsterden property within 999 of the player;
                        // without a player site is null.
                        TileCoord site = p == null ? null : zm.getNearestItem_tc(p.positionTC, 999, "", ItemType.specialProperty.monsterden);
                        if (site == null || site.X < 0)
                        {
                            Game1.debug_error("No monster den site in this zone.");
                            return false;
                        }
                        int n = 0;
                        while (gs.getLocation("den" + n) != null) n++;
                        // The first free den number: with den0 and den1 taken, the new den is
                        // den2. s(0) defaults to "den1".
                        Location den = gs.createNewMonsterDen("den" + n, site, zm.z.ID, s(0, "den1"), false);
                        // The zone's location table is made when it has none yet.
                        if (!gs.locations.ContainsKey(zm.z.ID)) gs.locations.Add(zm.z.ID, new Dictionary<string, Location>());
                        gs.locations[zm.z.ID].Add(den.ID, den);
                        return true;
                    }
                #endregion

                #region fleets and ships
                case TaskType.openFleetWindow:
                case TaskType.openFleetWindow_talker:
                    {
                        // The fleet window on the party's fleet, or on the fleet being talked to.
                        Fleet fleet = type == TaskType.openFleetWindow ? FleetManager.I.getPlayerFleet() : FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo, true));
                        // A fleet with no boats counts as none.
                        if (fleet == null || fleet.boats.Count == 0)
                        {
                            Game1.debug_error("No fleet to show.");
                            return false;
                        }
                        InputManager.I.refresh_fleetWindow(fleet);
                        return true;
                    }
                case TaskType.openFleetWindow_delay:
                    // The timer runs an openFleetWindow task after f(0), 0.5 by default.
                    UI.UIManager.I.timer(f(0, 0.5f), new Task("openFleetWindow"));
                    return true;
                case TaskType.closeFleetWindow:
                    InputManager.I.close_fleetWindow();
                    return true;
                case TaskType.showFleetInfo:
                    {
                        // The fleet being talked to (else the party's) in words: faction, kind and ships.
                        Fleet fleet = FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo, true)) ?? FleetManager.I.getPlayerFleet();
                        if (fleet == null)
                        {
                            Game1.debug_error("No fleet to show.");
                            return false;
                        }
                        // The description shows in the same one-button prompt as the money and
                        // cargo messages.
                        InputManager.I.askForConfirmation(fleet.getFleetDescription(), "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                        return true;
                    }
                case TaskType.repairFleet_pay:
                case TaskType.repairFleet_free:
                    {
                        // Every boat of the party's fleet back to its whole hull, for the repair cost
                        // (less with favour at the port: GameState.getRepairCost).
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        if (fleet == null)
                        {
                            Game1.debug_error("The party has no fleet.");
                            return false;
                        }
                        // Only the _pay form charges, and pay leaves money alone when it is short,
                        // so nothing is repaired then.
                        if (type == TaskType.repairFleet_pay && !pay(gs.getRepairCost(true))) return false;
                        // Each boat gets HP raised by exactly what it lacks: 30 of 100 gets +70.
                        foreach (Actor boat in fleet.getBoats())
                            boat.applyAVEffect("HP", boat.getActorValue("HPMax") - boat.getActorValue("HP"));
                        return true;
                    }
                case TaskType.recoverOverboardPartyActors:
                    {
                        // Those who went overboard climb back aboard the first boat afloat, as on fleeing a fight.
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        if (fleet == null || fleet.getFlagship(true) == null) return false;
                        // The overboard list is handed over and then cleared, so no one is added
                        // twice.
                        fleet.getFlagship(true).addActorsToCrew(gs.partyActors_overboard);
                        gs.partyActors_overboard.Clear();
                        return true;
                    }
                case TaskType.talkToFirstMate:
                    {
                        string mate = gs.getGlobalVar_string("firstmate");
                        // The firstmate variable holds the mate's actor ID.
                        if (mustExist(zm.getActor(mate, true), "firstmate") == null) return false;
                        return InputManager.I.talkToActor(mate, true, s(0));
                    }
                case TaskType.talkToFlagship:
                    {
                        // The flagship of the fleet being talked to (else the party's) takes up the dialog.
                        Fleet fleet = FleetManager.I.getFleet(zm.getActor(InputManager.I.currentActorTalkingTo, true)) ?? FleetManager.I.getPlayerFleet();
                        if (fleet == null || fleet.getFlagship(true) == null) return false;
                        return InputManager.I.talkToActor(fleet.getFlagship(true).ID, true, s(0));
                    }
                case TaskType.setupFleetLooting:
                    // After a won fleet battle the beaten fleet's hold opens beside the party's, to take from.
                    if (zm.enemyFleet == null || !zm.defeatedEnemyFleet)
                    {
                        Game1.debug_error("No beaten fleet to loot.");
                        return false;
                    }
                    // The beaten fleet's hold opens first, then the party's hold.
                    InputManager.I.openContainerUI(zm.enemyFleet.cargo);
                    InputManager.I.openContainerUI(gs.cargoInventory);
                    return true;
                case TaskType.lootFleet_afterCombat:
                    // Everything in the beaten fleet's hold goes to the party (goods to the hold, the rest to the stash).
                    if (zm.enemyFleet == null || !zm.defeatedEnemyFleet)
                    {
                        Game1.debug_error("No beaten fleet to loot.");
                        return false;
                    }
                    // Each item goes through gs.acquireItem.
                    foreach (Item i in zm.enemyFleet.cargo.getAllItems(true))
                        gs.acquireItem(i);
                    return true;
                case TaskType.captureShips_afterCombat:
                case TaskType.captureShipNum:
                    {
                        // The beaten fleet's ships (or its ship number n) join the party's fleet
                        // without their crews, afloat again but weakened (CAPTURED_SHIPS_MAXHP_PENALTY).
                        Fleet beaten = zm.enemyFleet;
                        if (beaten == null || !zm.defeatedEnemyFleet)
                        {
                            Game1.debug_error("No beaten fleet to take ships from.");
                            return false;
                        }
                        // A copy of the boat list, since boats are removed from the beaten fleet
                        // inside the loop.
                        List<Actor> taken = new List<Actor>(beaten.getBoats());
                        if (type == TaskType.captureShipNum)
                        {
                            int n = (int)f(0);
                            if (n < 0 || n >= taken.Count)
                            {
                                Game1.debug_error("The beaten fleet has no ship " + n + ".");
                                return false;
                            }
                            // Narrowed to the one ship after the range check.
                            taken = new List<Actor>() { taken[n] };
                        }
                        foreach (Actor ship in taken)
                        {
                            // Each ship leaves the beaten fleet, loses its crew, is healed by 1,
                            // takes the captured HPMax effect, and then joins the party.
                            beaten.removeBoat(ship);
                            ship.crew.Clear();
                            ship.heal(true, 0, 1);
                            ship.applyAVEffect("captured", "HPMax", Globals.CAPTURED_SHIPS_MAXHP_PENALTY, -1);
                            gs.addToParty(ship.ID, true, false);
                        }
                        return taken.Count > 0;
                    }
                case TaskType.setupBuyShipDialog:
                    {
                        // The place's shipwright's ships become options of the dialog node, each with
                        // its price; picking one buys it.
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        List<Dialog.DialogOption> ships = new List<Dialog.DialogOption>();
                        foreach (string boatType in loc.shipwright_boatTypes)
                            if (Data.actorTypes.ContainsKey(boatType))
                            {
                                // Priced at the actor type's value, the same value buyShip
                                // charges.
                                Dialog.DialogOption ship = new Dialog.DialogOption("Buy " + Data.actorTypes[boatType].name + " for $" + Data.actorTypes[boatType].value, dialogNodeHere());
                                ship.specialEffect.Add("buyShip," + boatType);
                                ships.Add(ship);
                            }
                        // Replaces the shipwright options built earlier, found by their buyShip,
                        // prefix.
                        return setDialogOptions("buyShip,", ships);
                    }
                case TaskType.buyShip:
                case TaskType.giveShip:
                    {
                        // "buyShip,ship type[,name]": a new ship of the type joins the party's fleet,
                        // bought at its value (given free with giveShip).
                        if (!Data.actorTypes.ContainsKey(s(0)) || !Data.actorTypes[s(0)].iAmABoat)
                        {
                            Game1.debug_error("No ship type called '" + s(0) + "'.");
                            return false;
                        }
                        // Checked before the ship is made, so a short purse builds nothing.
                        if (type == TaskType.buyShip && !pay(Data.actorTypes[s(0)].value)) return false;
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        Actor ship = new Actor(zm.getUnusedActorID(s(0)), s(0), "none", 0, 0, 90, true);
                        // Placed on a new TileCoord made from the flagship's tile when there is
                        // one.
                        if (fleet != null && fleet.getFlagship() != null) ship.positionTC = new TileCoord(fleet.getFlagship().positionTC);
                        ship.faction = "player";
                        ship.combatTeam = "player";
                        if (s(1) != "") ship.name = s(1);
                        ship.refreshStatModifiers(true, true);
                        // With no fleet yet the ship starts one; otherwise it is added as a boat.
                        if (fleet == null) gs.initPlayerFleet(ship);
                        else fleet.addBoat(ship);
                        return true;
                    }
                case TaskType.renameShip:
                    {
                        // "renameShip,name[,ship]": the ship (without one the flagship of the party's fleet) takes the name.
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        // s(1) is looked up through FleetManager, not ZoneManager.
                        Actor ship = s(1) != "" ? FleetManager.I.getActor(s(1)) : (fleet != null ? fleet.getFlagship() : null);
                        if (ship == null || !Data.actorTypes_array[ship.actorTypeIDnum].iAmABoat)
                        {
                            Game1.debug_error("No ship '" + s(1, "flagship") + "'.");
                            return false;
                        }
                        if (s(0) == "")
                        {
                            Game1.debug_error("renameShip needs a name.");
                            return false;
                        }
                        ship.name = s(0);
                        return true;
                    }
                case TaskType.addToFleet:
                    {
                        // "addToFleet[,actor]": the actor (without one, the one being talked to) joins
                        // the party's fleet: a ship as a boat, anyone else as crew of the flagship.
                        target = mustExist(s(0) != "" ? actorNamed(0, a) : zm.getActor(InputManager.I.currentActorTalkingTo), s(0, "talker"));
                        if (target == null) return false;
                        // Someone who is not a ship needs a fleet to crew; a ship can join with
                        // none.
                        if (FleetManager.I.getPlayerFleet() == null && !Data.actorTypes_array[target.actorTypeIDnum].iAmABoat)
                        {
                            Game1.debug_error("The party has no fleet.");
                            return false;
                        }
                        gs.addToParty(target.ID, true, true, true);
                        return true;
                    }
                case TaskType.removeFromParty_slot:
                    {
                        // "removeFromParty_slot,n[,to barracks]": the party member in slot n leaves.
                        int n = (int)f(0);
                        if (n < 0 || n >= gs.partyActors.Count)
                        {
                            Game1.debug_error("No party member in slot " + n + ".");
                            return false;
                        }
                        gs.removeFromParty(gs.partyActors[n].ID, b(0));
                        return true;
                    }
                case TaskType.removeFromFleet_slot:
                    {
                        // "removeFromFleet_slot,boat[,crew][,to barracks]": the crew member in that
                        // cell of the fleet window leaves the party and the fleet; without one, the
                        // boat leaves the fleet, if it has no crew and is not the last (as scrapping it).
                        Fleet fleet = FleetManager.I.getPlayerFleet();
                        // A crew number of -1, the default, means the boat itself.
                        int boatNum = (int)f(0), crewNum = (int)f(1, -1);
                        if (fleet == null || boatNum < 0 || boatNum >= fleet.boats.Count)
                        {
                            Game1.debug_error("No boat in slot " + boatNum + " of the party's fleet.");
                            return false;
                        }
                        Actor boat = fleet.boats[boatNum];
                        if (crewNum >= 0)
                        {
                            if (crewNum >= boat.crew.Count)
                            {
                                Game1.debug_error("No crew in slot " + crewNum + " of " + boat.name + ".");
                                return false;
                            }
                            // b(0) and true go to removeFromParty.
                            gs.removeFromParty(boat.crew[crewNum].ID, b(0), true);
                        }
                        else
                        {
                            // A boat with crew, or the last boat, stays.
                            if (boat.crew.Count > 0 || fleet.boats.Count == 1)
                            {
                                Game1.debug_error(boat.name + " can't leave the fleet: it has crew or is the last boat.");
                                return false;
                            }
                            fleet.removeBoat(boat);
                            // Also removed from zm.z when it is there.
                            if (zm.z.actors.ContainsKey(boat.ID)) zm.removeActor(boat.ID, false, false);
                        }
                        // The fleet window is rebuilt only when it is open.
                        if (InputManager.I.fleetWindow.visible) InputManager.I.refresh_fleetWindow(fleet);
                        return true;
                    }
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
                    // The mod name and tags are stored on Tasker before the platform check, so
                    // they are set even when the upload is refused. The tags are the strings after
                    // the first.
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
                        // getmod opens the workshop page for the game's app ID; the other opens
                        // the page of Tasker.recentModID.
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
                case TaskType.screenshot:
                case TaskType.screenpic:
                case TaskType.screenscale:
                case TaskType.res:
                case TaskType.toggleFrameLimit:
                case TaskType.openroot:
                case TaskType.saveAnimsAsTxt:
                case TaskType.howmanyWorld:
                case TaskType.world:
                case TaskType.w:
                case TaskType.loads:
                case TaskType.z:
                case TaskType.sp:
                case TaskType.bz:
                case TaskType.deleteZone:
                case TaskType.forget:
                case TaskType.getItemsFromZone:
                case TaskType.kills:
                case TaskType.setk:
                case TaskType.killcrew:
                case TaskType.cfog:
                case TaskType.clearfog:
                case TaskType.setFog:
                case TaskType.hidemapicon:
                case TaskType.hidemapicons:
                case TaskType.clearroofs:
                case TaskType.clearroof:
                case TaskType.resize:
                case TaskType.resetAllTileReactTimers:
                case TaskType.relocateActors:
                case TaskType.applyTerrainReplacersAndItemRemovers:
                case TaskType.setTerrainType_spriteOffsetMult:
                case TaskType.setTerrainType_spriteOffsetModulo:
                case TaskType.setTerrainTypes_spriteOffsetModulo:
                case TaskType.build:
                case TaskType.b:
                case TaskType.overseer:
                case TaskType.toggleMenus:
                case TaskType.toggleQuickslots:
                case TaskType.toggleCombatUI:
                case TaskType.toggleRefresh:
                case TaskType.toggleWires:
                case TaskType.rankstyle:
                case TaskType.hideparty:
                case TaskType.hidep:
                case TaskType.abil:
                case TaskType.crewxp:
                case TaskType.xpcosts:
                case TaskType.xpcost:
                case TaskType.testskillcost:
                case TaskType.setBP:
                case TaskType.setBPC:
                case TaskType.clearjournal:
                case TaskType.clearj:
                case TaskType.filljournal:
                case TaskType.fillj:
                case TaskType.moveJournal:
                case TaskType.addJournalGoal:
                case TaskType.completeJournalGoal:
                case TaskType.wind:
                case TaskType.formulas:
                case TaskType.outputGlobalFormulaTable:
                case TaskType.task_gvar:
                case TaskType.removeExcessLandingPartyActors:
                case TaskType.location_tryUnlockItems:
                case TaskType.changeCafeFood:
                case TaskType.addIconToCurrentLocation:
                case TaskType.setupLocationAsPlayerPort:
                case TaskType.convertPlayerPortsToFaction:
                case TaskType.setPartyActorAsVendor:
                case TaskType.readdVendorToParty:
                case TaskType.giveMathXPToActorWithDialogNodeID:
                    // All of these go to executeConsoleCommand with the task's actor.
                    return executeConsoleCommand(a);
                #endregion

                default:
                    // A type in neither list logs and fails.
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
            // TaskType values compare by their number, so every type declared from retro on
            // counts.
            return Enum.TryParse(name, out t) && t >= TaskType.retro;
        }

        /// <summary>
        /// Shows words in the console as lines under key, key2, key3... in place of what the
        /// command showed before.
        /// </summary>
        static void consoleAnswer(string key, string heading, IEnumerable<string> words)
        {
            // Lines key2, key3 and on are cleared up to the first empty one, so a longer earlier
            // answer leaves no lines behind.
            for (int n = 2; Game1.debug_getString(key + n) != ""; n++)
                Game1.debug_clearDrawString(key + n);
            List<string> lines = new List<string>();
            // The heading starts the first line, and the words follow, separated by spaces.
            string line = heading;
            foreach (string w in words)
            {
                // A word that would push the line past 96 starts a new line; an empty line never
                // wraps, so a single word longer than 96 still goes on one line.
                if (line.Length > 0 && line.Length + 1 + w.Length > consoleLineLength)
                {
                    lines.Add(line);
                    line = "";
                }
                line += (line.Length > 0 ? " " : "") + w;
            }
            // The last line is always added, even when it is empty.
            lines.Add(line);
            for (int i = 0; i < lines.Count; i++)
                Game1.debug_drawString(i == 0 ? key : key + (i + 1), lines[i]);
        }

        static List<string> startingWith(IEnumerable<string> names, string prefix)
        {
            List<string> found = new List<string>();
            // Case-insensitive prefix match; an empty prefix matches every name.
            foreach (string n in names)
                if (n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) found.Add(n);
            return found;
        }

        /// <summary>Sets a debug switch to the bool given, else flips it, and shows it.</summary>
        bool consoleSwitch(ref bool setting)
        {
            // Example: a switch now false with no bool given becomes true, and "debug false" sets
            // false.
            setting = b(0, !setting);
            Game1.debug_drawString(type.ToString(), setting.ToString());
            return true;
        }

        /// <summary>The actor the i-th string names, else the task's own (the player's from the console).</summary>
        Actor consoleActor(int stringIndex, Actor a)
        {
            // The player stands in for a missing task actor, so these commands act on the player
            // by default.
            Actor found = actorNamed(stringIndex, a ?? ZoneManager.I.getPlayer(false, true));
            if (found == null) Game1.debug_error("No actor called '" + s(stringIndex, "player") + "'.");
            return found;
        }

        /// <summary>Travels to the zone (at the tile given) when the zone data or the game holds it.</summary>
        static bool consoleTravel(string zone, TileCoord at)
        {
            if (!DataManager.checkIfZoneExistsInZoneData(zone) && !DataManager.checkIfZoneExistsInCurrentData(zone))
            {
                Game1.debug_error("No zone called '" + zone + "'.");
                return false;
            }
            // The tile is not checked; TileCoord.NegativeOne passes through as the value for no
            // tile.
            Game1.currentGameState.travelToZone(zone, at, false);
            return true;
        }

        /// <summary>
        /// The zone named: the one the party is in, else the game's copy read the way a boarded
        /// ship's zone is read for its loot (as a special zone, dropped again at once).
        /// </summary>
        static Zone consoleZone(string zoneID)
        {
            ZoneManager zm = ZoneManager.I;
            // The zone the party is in is returned as it is, not read again.
            if (zoneID == zm.z.ID) return zm.z;
            // firstTimeEnteringThisZone is saved before loadSpecialZone and put back after it, so
            // reading a zone leaves that flag as it was.
            bool firstTime = zm.firstTimeEnteringThisZone;
            ZoneManager.SpecialZone sz = zoneID != "" ? zm.loadSpecialZone(zoneID, false) : null;
            zm.firstTimeEnteringThisZone = firstTime;
            if (sz == null)
            {
                Game1.debug_error("No zone called '" + zoneID + "'.");
                return null;
            }
            // Taken straight back off the special zone list, so only its Zone is kept.
            zm.specialZones.Remove(sz);
            return sz.zone;
        }

        static void consoleJournalShown()
        {
            // Refreshed only when the journal window is open.
            if (InputManager.I.journalWindow.visible) InputManager.I.refreshJournal(true, 0);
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
                        // An exact known command wins over a prefix list.
                        if (word != "" && Data.consoleCommandDescriptions.TryGetValue(word, out description))
                        {
                            TaskTypeInfo info;
                            if (Data.taskTypeInfo.TryGetValue(word, out info))
                            {
                                // For a task-table command the help adds its data1Text and
                                // data2Text in brackets after the description.
                                if (info.data1Text != "") description += " (" + info.data1Text + (info.data2Text != "" ? ", " + info.data2Text : "") + ")";
                            }
                            // An empty description shows "no description.".
                            consoleAnswer("help", word + ":", new string[] { description != "" ? description : "no description." });
                            return true;
                        }
                        List<string> names = new List<string>();
                        // Bare help lists only the console's own commands; with a word, every
                        // described name with that prefix, task types included.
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
                    // The count of the item across zm.
                    Game1.debug_drawString("howmany", s(0) + ": " + zm.numOfItems(s(0)));
                    return true;

                case TaskType.go:
                    // "go zone [x y]" loads the zone (at the tile given); "go x y" puts the party
                    // on that tile of this zone.
                    if (s(0) != "")
                        return consoleTravel(s(0), floats.Count >= 2 ? new TileCoord((int)f(0), (int)f(1)) : TileCoord.NegativeOne);
                    // Example: "go town 10 12" travels to zone town at 10,12; "go 10 12" has no
                    // string, so the party moves to 10,12 in this zone.
                    if (floats.Count < 2 || zm.getPlayer(false, true) == null) return false;
                    zm.moveParty(new TileCoord((int)f(0), (int)f(1)));
                    // The camera is pointed at the player with true.
                    Game1.camera.pointCameraAt(gs.playerActorID, true);
                    return true;

                case TaskType.xp:
                case TaskType.allxp:
                case TaskType.xpall:
                    {
                        // "xp amount [actor]" for the player (or the actor named), allxp for the
                        // whole party.
                        List<Actor> to = type == TaskType.xp ? new List<Actor>() { actorNamed(0, zm.getPlayer(false, true)) } : partyAndCurrent();
                        // xp wraps the named actor, the player by default, in a one-item list; the
                        // other two use the party copy.
                        bool any = false;
                        foreach (Actor p in to)
                            if (p != null)
                            {
                                // f(0) truncated, 100 by default.
                                p.awardXP((int)f(0, 100), "", true, false, false, true, true);
                                any = true;
                            }
                        // Fails only when no one got XP.
                        return any;
                    }
                case TaskType.godmode:
                case TaskType.gm:
                    {
                        // The party cannot be killed while it is on.
                        bool on = true;
                        // The default is on unless some member is already unkillable, so a bare
                        // godmode turns it on when nobody has it and off when anybody does.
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

                case TaskType.screenshot:
                case TaskType.screenpic:
                    {
                        // The view as it is, or at the width, height and camera scale given, into
                        // the Screenshots folder beside the saves.
                        string path = Data.filepath_Ini + "Screenshots/" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
                        // The file is named by the current date and time down to the second;
                        // width, height and scale default to -1.
                        Microsoft.Xna.Framework.Graphics.Texture2D shot = Game1.getScreenshot(Game1.camera.position, "", (int)f(0, -1), (int)f(1, -1), f(2, -1f));
                        DataManager.writeTexture(path, shot);
                        // The texture is disposed once written.
                        shot.Dispose();
                        Game1.debug_drawString(type.ToString(), path);
                        // Success is judged by the file being there.
                        return System.IO.File.Exists(path);
                    }
                case TaskType.screenscale:
                    // A scale above 0 is kept (and saved with the options); none goes back to the
                    // scale the window height picks. Game1 rebuilds the screen on the next frame.
                    Globals.forcedScreenScale = f(0, -1f) > 0 ? f(0) : -1f;
                    // screenScale becomes the forced scale, or 1 when none.
                    Globals.screenScale = Globals.forcedScreenScale > 0 ? Globals.forcedScreenScale : 1f;
                    Game1.debug_drawString("screenscale", Globals.forcedScreenScale > 0 ? Globals.forcedScreenScale.ToString() : "auto");
                    return true;
                case TaskType.res:
                    // "res width height [fullscreen]", as the options' resolution is applied.
                    if (floats.Count < 2)
                    {
                        Game1.debug_error("res takes a width and a height.");
                        return false;
                    }
                    // Fullscreen defaults to the current state.
                    InputManager.I.applyResolution(b(0, Game1.isFullscreen), (int)f(0), (int)f(1));
                    return true;
                case TaskType.toggleFrameLimit:
                    // Only raises Game1's flag; the switch happens there.
                    Game1.toggleFPSLimitASAP = true;
                    Game1.debug_drawString("toggleFrameLimit", "fixed time step and vsync switched");
                    return true;
                case TaskType.openroot:
                    InputManager.I.handleUIPartInput("openFolder_lm", "", -1, Data.filepath_Ini);
                    return true;
                case TaskType.saveAnimsAsTxt:
                    {
                        System.Text.StringBuilder text = new System.Text.StringBuilder();
                        foreach (KeyValuePair<string, Animation> anim in Data.animations)
                            if (anim.Key != "") text.Append(anim.Value.ToString(anim.Key)).Append("\n");
                        string path = Data.filepath_Ini + "animations.txt";
                        if (!DataManager.writeFile(path, text.ToString())) return false;
                        Game1.debug_drawString("saveAnimsAsTxt", (Data.animations.Count - 1) + " animations written to " + path);
                        return true;
                    }

                case TaskType.howmanyWorld:
                    {
                        // Every zone of the zone data and of the game.
                        if (!isItemType(s(0))) return false;
                        int total = 0;
                        List<string> perZone = new List<string>();
                        foreach (string zoneID in DataManager.getAllZoneIDs())
                        {
                            // Each zone other than the current one is read through consoleZone,
                            // which logs and gives null for one it cannot read, counted as 0.
                            Zone zone = consoleZone(zoneID);
                            int n = zone != null ? zone.numOfItems(s(0)) : 0;
                            // Only zones that hold some are listed, as zone:count, with the total
                            // in the heading.
                            if (n > 0) perZone.Add(zoneID + ":" + n);
                            total += n;
                        }
                        consoleAnswer("howmanyWorld", s(0) + ": " + total, perZone);
                        return true;
                    }
                case TaskType.world:
                case TaskType.w:
                    {
                        // Out of a location the way its exit leads, else straight to the world map.
                        Location loc = gs.getLocation_byItsZone(zm.z.ID);
                        // A location lying in the overworld is left through leaveLocation;
                        // anything else travels to the overworld directly.
                        if (loc != null && loc.zoneThisLocationIsIn == Globals.ZONE_NAME_OVERWORLD)
                        {
                            gs.leaveLocation(TileCoord.Zero, false);
                            return true;
                        }
                        return consoleTravel(Globals.ZONE_NAME_OVERWORLD, TileCoord.NegativeOne);
                    }
                case TaskType.loads:
                    {
                        // "loads name": a number in the name comes in as a float ("Quicksave 1").
                        string save = string.Join(" ", strings);
                        // Strings are joined first and floats appended after them, so a number
                        // inside a name ends up at its end.
                        foreach (float n in floats) save += " " + n;
                        save = save.Trim();
                        if (!DataManager.checkIfSaveExists(save))
                        {
                            Game1.debug_error("No save called '" + save + "'.");
                            return false;
                        }
                        Game1.beginLoadingNewSave(save, false);
                        return true;
                    }
                case TaskType.z:
                case TaskType.sp:
                case TaskType.bz:
                    {
                        // The zone families by their ID prefix: zones, set pieces, boarding zones.
                        string prefix = type == TaskType.z ? "z" : type == TaskType.sp ? "sp" : "bz_";
                        // The prefix is added only when missing: "sp tower" and "sp sptower" both
                        // reach sptower.
                        string zone = s(0).StartsWith(prefix) ? s(0) : prefix + s(0);
                        return consoleTravel(zone, floats.Count >= 2 ? new TileCoord((int)f(0), (int)f(1)) : TileCoord.NegativeOne);
                    }
                case TaskType.deleteZone:
                case TaskType.forget:
                    // The game's copy of the zone goes, so it is built again when next entered;
                    // forget also drops the party's memory of it (fog and last visit).
                    if (!DataManager.checkIfZoneExistsInCurrentData(s(0)) && !(type == TaskType.forget && gs.zoneFogOfWar.ContainsKey(s(0))))
                    {
                        // forget also accepts a zone the game's data lacks, as long as the party
                        // has fog of war for it.
                        Game1.debug_error("The game holds no zone called '" + s(0) + "'.");
                        return false;
                    }
                    // The last argument is true only for forget.
                    DataManager.deleteSavedZoneData("current", s(0), true, type == TaskType.forget);
                    // Forgetting the zone the party is in rebuilds its fog right away.
                    if (type == TaskType.forget && s(0) == zm.z.ID) gs.initFogOfWar(zm.z.ID, zm.z.sizeX, zm.z.sizeY, true);
                    return true;
                case TaskType.getItemsFromZone:
                    {
                        // Everything that can be picked up there goes to the stash (what does not
                        // fit, at the party's feet), and the zone is kept without it.
                        Zone from = consoleZone(s(0));
                        if (from == null) return false;
                        List<Item> taken = from.removeAllItems(true);
                        // A zone read from the game's data is saved back under current, so the
                        // removal lasts.
                        if (from != zm.z) zm.saveZone(ref from, "current", true);
                        // What the stash refuses is put down at the task's place.
                        foreach (Item item in taken)
                            if (!gs.stashInventory.addItem(item)) zm.addItem(item, place(a), true);
                        Game1.debug_drawString("getItemsFromZone", taken.Count + " items from " + s(0) + " put in the stash.");
                        return true;
                    }

                case TaskType.kills:
                    {
                        List<string> tally = new List<string>();
                        // Without a type, every tally is shown.
                        foreach (KeyValuePair<string, float> kill in gs.killsOfActorType)
                            if (s(0) == "" || kill.Key == s(0)) tally.Add(kill.Key + ":" + kill.Value);
                        consoleAnswer("kills", tally.Count == 0 ? "none" : "", tally);
                        return true;
                    }
                case TaskType.setk:
                    if (!Data.actorTypes.ContainsKey(s(0)))
                    {
                        Game1.debug_error("No actor type called '" + s(0) + "'.");
                        return false;
                    }
                    // Sets the kill count of the actor type to f(0), 0 when missing.
                    gs.killsOfActorType[s(0)] = f(0);
                    Game1.debug_drawString("kills", s(0) + ":" + f(0));
                    return true;
                case TaskType.killcrew:
                    {
                        // The crew of the ship named (else the one under the cursor) falls, as when
                        // every crew member is struck down, and a ship that needs crew is left crewless.
                        Actor ship = strings.Count > 0 ? actorNamed(0, a) : zm.getActor(InputManager.I.highlightActorID);
                        if (ship == null || ship.crew == null || ship.crew.Count == 0)
                        {
                            Game1.debug_error(ship == null ? "No actor called '" + s(0) + "'." : ship.ID + " has no crew.");
                            return false;
                        }
                        foreach (Actor c in ship.crew)
                        {
                            c.modifyAV("HP", -c.getActorValue("HP"));
                            // becomeIncapped gets two false arguments here, unlike the kill tasks'
                            // call without arguments.
                            c.becomeIncapped(false, false);
                        }
                        // Only ship types with a minimum crew, or that die without one, take the
                        // crewless effect, and only when getHowManyCrew counts none left.
                        if (Data.actorTypes_array[ship.actorTypeIDnum].minimumCrew > 0 || Data.actorTypes_array[ship.actorTypeIDnum].dieWhenCrewless)
                            if (ship.getHowManyCrew(true, true) <= 0)
                                ship.applyAVEffect("crewMod", "crewless", 1, -1);
                        return true;
                    }

                case TaskType.cfog:
                case TaskType.clearfog:
                    if (!gs.zoneFogOfWar.ContainsKey(zm.z.ID)) return false;
                    // Every remembered tile of zm.z's fog is marked known.
                    foreach (GameState.TileMemory tile in gs.zoneFogOfWar[zm.z.ID]) tile.known = true;
                    InputManager.I.newFogOfWarDiscovered = true;
                    if (InputManager.I.minimapWindow.visible) InputManager.I.refreshMinimap();
                    return true;
                case TaskType.setFog:
                    // The zone's fog of war on or off.
                    zm.z.fogOfWar = zm.z.showFogOfWar = b(0, !zm.z.showFogOfWar);
                    // Both zone flags were set together, the default flipping the display; the
                    // camera follows it.
                    Game1.camera.drawFogOfWar = zm.z.showFogOfWar;
                    Game1.debug_drawString("setFog", zm.z.showFogOfWar.ToString());
                    return true;
                case TaskType.hidemapicon:
                case TaskType.hidemapicons:
                    {
                        // The map's icon layer.
                        UI.UIPart icons = InputManager.I.minimapWindow.uiPartsDict["minimapIcons"];
                        // The bool says whether to hide: with none the icons flip, and
                        // "hidemapicon false" shows them.
                        icons.visible = !b(0, icons.visible);
                        Game1.debug_drawString(type.ToString(), (!icons.visible).ToString());
                        return true;
                    }
                case TaskType.clearroofs:
                case TaskType.clearroof:
                    {
                        int removed = 0;
                        // Roofs are found by the item type's roof flag; each tile's items are
                        // copied before any removal.
                        foreach (Tile tile in zm.z.tiles)
                            foreach (Item item in new List<Item>(tile.items))
                                if (Data.itemTypes_array[item.IDnum].roof)
                                {
                                    zm.removeItem(item, new TileCoord(tile.X, tile.Y));
                                    removed++;
                                }
                        Game1.debug_drawString(type.ToString(), removed + " roof items removed.");
                        return true;
                    }
                case TaskType.resize:
                    // "resize width height [x y]": as build mode's size buttons, x y the old tile
                    // that becomes 0,0.
                    if (floats.Count < 2 || f(0) < 1 || f(1) < 1)
                    {
                        Game1.debug_error("resize takes a width and a height.");
                        return false;
                    }
                    // The offset floats default to 0.
                    zm.z.setSize((int)f(0), (int)f(1), (int)f(2), (int)f(3));
                    return true;
                case TaskType.resetAllTileReactTimers:
                    // Every item's react timer is set to 0.
                    foreach (Tile tile in zm.z.tiles)
                        foreach (Item item in tile.items) item.cantReactAgainTimer = 0;
                    return true;
                // Mounted actors and party members are left alone; any other actor that cannot
                // stand where it is gets moved off.
                case TaskType.relocateActors:
                    // Those standing where they can't stand are moved off, as a changed tile moves them.
                    foreach (Actor other in new List<Actor>(zm.z.actors.Values))
                        if (other.mountedOn == "" && !gs.partyActors.Contains(other) && !zm.isTileOccupiable(other, other.positionTC, true))
                            zm.forceRelocateActor(other, false, true);
                    return true;
                case TaskType.applyTerrainReplacersAndItemRemovers:
                    // Over the whole zone, with the level data (or terrain type) as the floor.
                    if (s(0) == "")
                    {
                        Game1.debug_error("applyTerrainReplacersAndItemRemovers takes a level data or terrain type.");
                        return false;
                    }
                    // From 0,0 to sizeX,sizeY with s(0), then every tile's sprite is refreshed.
                    zm.z.applyTerrainReplacersAndItemRemovers(TileCoord.Zero, new TileCoord(zm.z.sizeX, zm.z.sizeY), s(0));
                    zm.refreshAllZoneTileSpriteIDs(ref zm.z, true);
                    return true;
                case TaskType.setTerrainType_spriteOffsetMult:
                case TaskType.setTerrainType_spriteOffsetModulo:
                case TaskType.setTerrainTypes_spriteOffsetModulo:
                    {
                        // "... [terrain] x [y]": the terrain type's sprite offset values of that name.
                        List<TerrainType> terrains = new List<TerrainType>();
                        // The plural form changes every terrain type; the others only the one
                        // named.
                        if (type == TaskType.setTerrainTypes_spriteOffsetModulo) terrains.AddRange(Data.terrainTypes.Values);
                        else if (Data.terrainTypes.ContainsKey(s(0))) terrains.Add(Data.terrainTypes[s(0)]);
                        if (terrains.Count == 0 || floats.Count == 0)
                        {
                            Game1.debug_error(floats.Count == 0 ? type + " takes an x (and a y) value." : "No terrain type called '" + s(0) + "'.");
                            return false;
                        }
                        foreach (TerrainType t in terrains)
                            if (type == TaskType.setTerrainType_spriteOffsetMult)
                            {
                                t.spriteXOffsetMult = f(0);
                                // y defaults to x, so a single value sets both.
                                t.spriteYOffsetMult = f(1, f(0));
                            }
                            else
                            {
                                t.spriteXOffsetModulo = (int)f(0);
                                t.spriteYOffsetModulo = (int)f(1, f(0));
                            }
                        return true;
                    }

                case TaskType.build:
                case TaskType.b:
                    {
                        // Build mode, as its key opens it from travel; typed in build mode (the
                        // console's own mode left aside), back to travel.
                        if (zm.getPlayer(false, true) == null)
                        {
                            Game1.debug_error("Build mode needs a game in play.");
                            return false;
                        }
                        // When typed in the console, the mode before it is judged, so that the
                        // console does not hide build mode.
                        InputManager.gameMode from = InputManager.I.currentMode == InputManager.gameMode.console ? InputManager.I.previousMode : InputManager.I.currentMode;
                        InputManager.I.changeMode(from == InputManager.gameMode.build ? InputManager.gameMode.travel : InputManager.gameMode.build);
                        return true;
                    }
                case TaskType.overseer:
                    // The zone's overseer mode, which travel then leads to.
                    zm.z.overseerMode = b(0, !zm.z.overseerMode);
                    // The bool defaults to flipping overseer mode; when it ends the game goes to
                    // travel.
                    InputManager.I.changeMode(zm.z.overseerMode ? InputManager.gameMode.overseer : InputManager.gameMode.travel);
                    return true;
                case TaskType.toggleMenus:
                    return consoleSwitch(ref Game1.hideMenus);
                case TaskType.toggleQuickslots:
                case TaskType.toggleCombatUI:
                    // Each flag is flipped or set through consoleSwitch, which shows its new
                    // state.
                    if (type == TaskType.toggleQuickslots) consoleSwitch(ref InputManager.I.ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL);
                    else consoleSwitch(ref InputManager.I.HIDECOMBATUIALLATIME);
                    // Switched off, the block is lifted and the mode's own refresh shows them again.
                    if (!InputManager.I.ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL && !InputManager.I.HIDECOMBATUIALLATIME)
                    {
                        // The hide flags go back to the game state's hiddenUI, and combat UI is
                        // shown when a fight is on.
                        InputManager.I.hideQuickslots = gs.hiddenUI;
                        InputManager.I.hideCharstats = gs.hiddenUI;
                        if (zm.combatMode) InputManager.I.setCombatUIVisible(true);
                    }
                    return true;
                case TaskType.toggleRefresh:
                    return consoleSwitch(ref Globals.refreshDataOnWindowFocus);
                case TaskType.toggleWires:
                    return consoleSwitch(ref Game1.camera.drawWires);
                case TaskType.rankstyle:
                    return consoleSwitch(ref Globals.USE_NOTCHES_FOR_RANKS);
                case TaskType.hideparty:
                case TaskType.hidep:
                    {
                        // The party is drawn no more (its invisibility timer held up), or again.
                        bool hide = b(0, !(gs.partyActors.Count > 0 && gs.partyActors[0].invisibleTimer > 0));
                        // Hidden means a timer of 99999, shown means 0; the default is taken from
                        // the first member.
                        foreach (Actor p in gs.partyActors) p.invisibleTimer = hide ? 99999f : 0f;
                        Game1.debug_drawString(type.ToString(), hide.ToString());
                        return true;
                    }

                case TaskType.abil:
                    {
                        // "abil action [ranks] [actor]": ranks in the action (its actor value).
                        if (!Data.actions.ContainsKey(s(0)))
                        {
                            Game1.debug_error("No action called '" + s(0) + "'.");
                            return false;
                        }
                        Actor learner = consoleActor(1, a);
                        if (learner == null) return false;
                        // Ranks are added to the actor value named after the action, 1 by default.
                        learner.modifyAV(s(0), f(0, 1));
                        // The member's actions and quickslots are rebuilt after the change.
                        gs.setup_actionsOfPartyActor(learner.ID, true);
                        InputManager.I.reassignQuickslotAbilities(learner.ID);
                        Game1.debug_drawString("abil", learner.ID + " " + s(0) + " rank " + learner.getActorValue(s(0)));
                        return true;
                    }
                case TaskType.crewxp:
                    {
                        float delay = 0;
                        // allCrew_awardXP with f(0), 100 by default.
                        zm.allCrew_awardXP((int)f(0, 100), ref delay);
                        return true;
                    }
                case TaskType.xpcosts:
                case TaskType.xpcost:
                    {
                        // The XP cost of an actor value's first ranks (every one with a cost, or the one named).
                        List<string> costs = new List<string>();
                        foreach (ActorValue av in Data.avs.Values)
                            if (s(0) == "" ? av.XPCostBase > 0 : av.ID == s(0))
                            {
                                List<string> ranks = new List<string>();
                                // Up to five ranks, fewer for an actor value with a lower maximum:
                                // a maximum of 3 lists ranks 0 to 2.
                                for (int r = 0; r < Math.Min(av.maximum, 5); r++) ranks.Add(av.getNextRankXPCost(r).ToString());
                                costs.Add(av.ID + ":" + string.Join(",", ranks));
                            }
                        if (costs.Count == 0)
                        {
                            Game1.debug_error("No actor value called '" + s(0) + "'.");
                            return false;
                        }
                        consoleAnswer(type.ToString(), "XP cost of ranks 0-4:", costs);
                        return true;
                    }
                case TaskType.testskillcost:
                    {
                        // "testskillcost action [rank] [actor]": the XP each rank of it costs the player.
                        Action skill;
                        if (!Data.actions.TryGetValue(s(0), out skill))
                        {
                            Game1.debug_error("No action called '" + s(0) + "'.");
                            return false;
                        }
                        Actor learner = consoleActor(1, a);
                        if (learner == null) return false;
                        List<string> costs = new List<string>();
                        // With a float only that rank is listed; otherwise ranks 0 through
                        // maxRank, at least up to 1.
                        for (int r = floats.Count > 0 ? (int)f(0) : 0; r <= (floats.Count > 0 ? (int)f(0) : Math.Max(skill.maxRank, 1)); r++)
                            costs.Add("rank " + r + ":" + skill.getNextRankXPCost(learner, r));
                        consoleAnswer("testskillcost", s(0) + ":", costs);
                        return true;
                    }
                case TaskType.setBP:
                    {
                        // "setBP part sprite [actor]": a body part's sprite.
                        Actor who = consoleActor(2, a);
                        if (who == null) return false;
                        // "sprite" is accepted as the part name even without a body part of that
                        // name.
                        if ((s(0) != "sprite" && !who.bodyParts.ContainsKey(s(0))) || !Game1.textures.ContainsKey(s(1)))
                        {
                            Game1.debug_error(!Game1.textures.ContainsKey(s(1)) ? "No texture called '" + s(1) + "'." : who.ID + " has no body part '" + s(0) + "'.");
                            return false;
                        }
                        who.setBodyPart(s(0), s(1));
                        return true;
                    }
                case TaskType.setBPC:
                    {
                        // "setBPC class part sprite": the sprite a class gives that body part, put on
                        // the party members of the class as a class change does.
                        ActorClass c;
                        if (!Data.actorClasses.TryGetValue(s(0), out c) || !Game1.textures.ContainsKey(s(2)))
                        {
                            // c is null when the class is missing, which picks the message.
                            Game1.debug_error(c == null ? "No class called '" + s(0) + "'." : "No texture called '" + s(2) + "'.");
                            return false;
                        }
                        c.bodyPartSprites[s(1)] = s(2);
                        // Members of the class go through changeClass to their own class.
                        foreach (Actor p in gs.partyActors)
                            if (p.actorClass == s(0)) ActorClass.changeClass(p, p.actorClass);
                        return true;
                    }

                case TaskType.clearjournal:
                case TaskType.clearj:
                    // Back to what every game knows.
                    gs.kj.Clear();
                    // gs.kj and the sold list are emptied, then each entry of Data.defaultkj is
                    // learned again with false.
                    gs.journalEntries_sold.Clear();
                    InputManager.I.newUnreadJournalEntries.Clear();
                    foreach (string entry in Data.defaultkj) gs.tryLearnNewJournalEntry(entry, false);
                    consoleJournalShown();
                    Game1.debug_drawString(type.ToString(), gs.kj.Count + " entries known.");
                    return true;
                case TaskType.filljournal:
                case TaskType.fillj:
                    // Learning an entry already known goes through tryLearnNewJournalEntry like
                    // any other.
                    foreach (string entry in Data.journalEntries.Keys) gs.tryLearnNewJournalEntry(entry, false);
                    consoleJournalShown();
                    Game1.debug_drawString(type.ToString(), gs.kj.Count + " entries known.");
                    return true;
                case TaskType.moveJournal:
                    {
                        // "moveJournal entry [places]": as the journal's arrange buttons move a page.
                        int from = gs.kj.IndexOf(s(0));
                        if (from < 0)
                        {
                            Game1.debug_error("No journal entry '" + s(0) + "' is known.");
                            return false;
                        }
                        // Moved by f(0) places, 1 by default, and held within the list: an entry
                        // at 2 of 5 moved by 10 ends at 4.
                        int to = Math.Max(0, Math.Min(gs.kj.Count - 1, from + (int)f(0, 1)));
                        gs.kj.RemoveAt(from);
                        gs.kj.Insert(to, s(0));
                        consoleJournalShown();
                        return true;
                    }
                case TaskType.addJournalGoal:
                case TaskType.completeJournalGoal:
                    {
                        // Goals are the global variables goal0..goal19 (the text) and goalNDone; a
                        // completed one is worth its XP to the party.
                        string goal = string.Join(" ", strings);
                        for (int n = 0; n < 20; n++)
                        {
                            string held = gs.getGlobalVar_string("goal" + n);
                            // For add, the first slot reading "0" is free. For complete, the slot
                            // must match the text (or the number given), hold a goal and not be
                            // done yet; the && parts belong to the complete branch only.
                            if (type == TaskType.addJournalGoal ? held == "0" : (goal != "" ? held == goal : n == (int)f(0, -1)) && held != "0" && gs.getGlobalVar_string("goal" + n + "Done") == "0")
                            {
                                if (type == TaskType.addJournalGoal)
                                {
                                    // An empty goal text stops at the first free slot and falls
                                    // through to the error.
                                    if (goal == "") break;
                                    gs.setGlobalVar("goal" + n, goal);
                                    gs.setGlobalVar("goal" + n + "Done", "0");
                                }
                                else
                                {
                                    float delay = 0;
                                    gs.setGlobalVar("goal" + n + "Done", "1");
                                    // Completion awards the fixed journal-goal XP to the party.
                                    zm.party_awardXP(Globals.XP_AWARDED_FOR_COMPLETING_JOURNAL_GOAL, ref delay);
                                }
                                Game1.debug_drawString(type.ToString(), "goal" + n + ": " + gs.getGlobalVar_string("goal" + n));
                                return true;
                            }
                        }
                        Game1.debug_error(type == TaskType.addJournalGoal ? (goal == "" ? "addJournalGoal takes the goal's text." : "The journal holds 20 goals already.") : "No open journal goal '" + (goal != "" ? goal : f(0, -1).ToString()) + "'.");
                        return false;
                    }

                case TaskType.wind:
                    // "wind [direction]": the wind's direction in 45 degree steps (-360: none).
                    if (floats.Count > 0) gs.windRot = Data.getNearestRot(f(0), 45, -360);
                    // Only changes with a float; otherwise shows the current wind.
                    Game1.debug_drawString("wind", gs.windRot == -360 ? "none" : gs.windRot.ToString());
                    return true;
                case TaskType.formulas:
                    {
                        List<string> found = new List<string>();
                        // Case-insensitive prefix; an empty prefix lists every formula.
                        foreach (KeyValuePair<string, Formula> formula in Data.formulaGlobals)
                            if (formula.Key.StartsWith(s(0), StringComparison.OrdinalIgnoreCase)) found.Add(formula.Key + "=" + formula.Value.formulaString);
                        consoleAnswer("formulas", found.Count + " global formulas", found);
                        return true;
                    }
                case TaskType.outputGlobalFormulaTable:
                    {
                        // Each global formula, its text and its value for the player, a line each.
                        Actor p = zm.getPlayer(false, true);
                        System.Text.StringBuilder table = new System.Text.StringBuilder();
                        // Tab-separated: name, text, and value for the player.
                        foreach (KeyValuePair<string, Formula> formula in Data.formulaGlobals)
                            table.Append(formula.Key + "\t" + formula.Value.formulaString + "\t" + formula.Value.calculate(p, p) + "\n");
                        string path = Data.filepath_Ini + "globalFormulas.txt";
                        if (!DataManager.writeFile(path, table.ToString())) return false;
                        Game1.debug_drawString("outputGlobalFormulaTable", Data.formulaGlobals.Count + " formulas written to " + path);
                        return true;
                    }
                case TaskType.task_gvar:
                    {
                        // Runs the task string a global variable holds.
                        string task = gs.getGlobalVar_string(s(0));
                        if (s(0) == "" || task == "0")
                        {
                            Game1.debug_error("Global variable '" + s(0) + "' holds no task.");
                            return false;
                        }
                        // The held string becomes a new Task with the task's actor and is run
                        // through Tasker with this task's actorID.
                        return Tasker.executeTask(new Task(task, a), actorID);
                    }
                // Works back from the end of the list while it is over the party size; the fixed
                // actor and the player's actor are skipped, so it can end still over size.
                case TaskType.removeExcessLandingPartyActors:
                    // The last to join leave the landing party until it is back within the party size.
                    for (int i = gs.landingParty.Count - 1; i >= 0 && gs.landingParty.Count > gs.getMaxPartySize(); i--)
                        if (gs.landingParty[i] != Globals.ALWAYS_ADD_THIS_ACTORID_TO_LANDING_PARTY && gs.landingParty[i] != gs.playerActorID)
                            gs.removeActorFromLandingParty(gs.landingParty[i]);
                    return true;

                case TaskType.location_tryUnlockItems:
                    {
                        Location loc = locationNamed(0);
                        if (loc == null) return false;
                        loc.tryUnlockItems();
                        return true;
                    }
                case TaskType.changeCafeFood:
                    {
                        // "changeCafeFood item [location]".
                        Location loc = locationNamed(1);
                        if (loc == null) return false;
                        if (!isItemType(s(0))) return false;
                        // The item type is checked before the cafe food changes.
                        loc.cafeFood_itemTypeID = s(0);
                        return true;
                    }
                case TaskType.addIconToCurrentLocation:
                    {
                        // A sign icon (sign_icon_book...) on the location's map tooltip.
                        Location loc = locationNamed(1);
                        if (loc == null) return false;
                        if (!Game1.textures.ContainsKey(s(0)))
                        {
                            Game1.debug_error("No icon called '" + s(0) + "'.");
                            return false;
                        }
                        // Each icon is added once.
                        if (!loc.tooltipIcons.Contains(s(0))) loc.tooltipIcons.Add(s(0));
                        InputManager.I.refresh_minimapLocation(loc);
                        return true;
                    }
                case TaskType.setupLocationAsPlayerPort:
                case TaskType.convertPlayerPortsToFaction:
                    {
                        // A player port is a port ever loyal to the player's faction; converted, it
                        // is ever loyal to the faction named.
                        string faction = type == TaskType.setupLocationAsPlayerPort ? "player" : s(0);
                        if (!Data.factions.ContainsKey(faction))
                        {
                            Game1.debug_error("No faction called '" + faction + "'.");
                            return false;
                        }
                        // Converting takes every port whose faction is player.
                        List<Location> ports = new List<Location>();
                        if (type == TaskType.setupLocationAsPlayerPort)
                        {
                            Location loc = locationNamed(0);
                            if (loc == null) return false;
                            ports.Add(loc);
                        }
                        else
                            foreach (Dictionary<string, Location> inZone in gs.locations.Values)
                                foreach (Location loc in inZone.Values)
                                    if (loc.port && loc.getFactionID() == "player") ports.Add(loc);
                        foreach (Location loc in ports)
                        {
                            // port is set to true even for a place that was not one.
                            loc.port = true;
                            loc.setEverloyal(faction);
                            InputManager.I.refresh_minimapLocation(loc);
                        }
                        Game1.debug_drawString(type.ToString(), ports.Count + " ports now " + faction + ".");
                        return true;
                    }

                case TaskType.setPartyActorAsVendor:
                    {
                        // "setPartyActorAsVendor actor node": the party member stays behind and
                        // answers with that dialog node; getVendorTotalXP finds vendors by it.
                        Actor vendor = actorNamed(0, null);
                        // actorNamed with null, so an empty name gives no actor.
                        if (vendor == null || !gs.partyActors.Contains(vendor) || !Data.dialogNodes.ContainsKey(s(1)))
                        {
                            Game1.debug_error(vendor == null || !gs.partyActors.Contains(vendor) ? "No party member called '" + s(0) + "'." : "No dialog node called '" + s(1) + "'.");
                            return false;
                        }
                        // Removed from the party first, then given the node it answers with.
                        gs.removeFromParty(vendor.ID);
                        vendor.dialogNodeID = s(1);
                        return true;
                    }
                case TaskType.readdVendorToParty:
                case TaskType.giveMathXPToActorWithDialogNodeID:
                    {
                        // The actor answering with the dialog node named: back into the party, or
                        // given the XP the formula works out for it.
                        Actor vendor = null;
                        // The last actor in zm.z with that node wins when several share it.
                        foreach (Actor other in zm.z.actors.Values)
                            if (s(0) != "" && other.dialogNodeID == s(0)) vendor = other;
                        if (vendor == null)
                        {
                            Game1.debug_error("No actor here answers with dialog node '" + s(0) + "'.");
                            return false;
                        }
                        if (type == TaskType.readdVendorToParty)
                        {
                            // The node is cleared when it rejoins.
                            vendor.dialogNodeID = "";
                            gs.addToParty(vendor.ID);
                            return true;
                        }
                        // The formula is the strings after the first joined with spaces, else f(0)
                        // as text.
                        string xpFormula = strings.Count > 1 ? string.Join(" ", strings.GetRange(1, strings.Count - 1)) : f(0).ToString();
                        vendor.awardXP((int)new Formula(xpFormula).calculate(vendor, vendor), "", true, false, false, true, true);
                        return true;
                    }
            }
            // A type reaching here with no case fails.
            return false;
        }
        #endregion
    }
}
