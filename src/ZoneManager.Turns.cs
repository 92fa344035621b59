using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics {
public sealed partial class ZoneManager
{
	/// <summary>
	/// Begins the named actor's turn. Returns false only when combat ended during the start checks,
	/// and true otherwise, including when the turn was skipped or handed on.
	/// </summary>
	public bool startTurn(string actorName)
	{
		actorReactionsThisTurn.Clear();
		timeSpentThisTurn = 0;
		currentTurn = actorName;
		currentTurnMoved = false;
		currentTurnActed = false;

		// Clears the caster and target left from the last turn, and keeps the current affecter as
		// the previous one, so effects see a fresh turn.
		Globals.previousAvAffecterCaster = "";
		Globals.previousAvAffecterTarget = "";
		Globals.previousAvAffecter = Globals.currentAvAffecter;
		Globals.currentAvAffecter = null;

		// Looked up before the status check, because that check may end the turn and clear
		// currentTurn. Throws if actorName is not a key in z.actors.
		Actor thisActor = z.actors[currentTurn];

		combat_checkCurrentTurnActorStatus();
		// An empty currentTurn means the status check already ended this turn, so none of the
		// start-of-turn effects below may run.
		if (currentTurn == "") { return true; }

		if (!thisActor.isAbleToTakeTurn()) //don't take this actor's turn if they have no ability to act.
		{
			thisActor.react(Element.skipTurn, "", null);
			return true;
		}

		//overwrite regular stats while on board a boat with boarding values. Must be done here and not on any other update because of Scanning
		if (Data.actorTypes_array[thisActor.actorTypeIDnum].iAmABoat) { thisActor.refreshStatModifiers(); }

		// Ending combat here stops timer, value and start-turn reactions from firing for a fight
		// that is already over.
		if (checkEndCombatConditions(true)) { return false; }

		//preserve riders
		if (thisActor.getActorValue("preserve") >= 1)
		{
			// castAction takes a list of target tiles, so the actor's own tile is wrapped as the
			// only target.
			List<TileCoord> tcs = new List<TileCoord>();
			tcs.Add(thisActor.positionTC);
			castAction(thisActor.positionTC, "preserveRevive", tcs);
		}

		foreach (ElementReaction er in thisActor.getAllReactionsToElement(Element.timerUp))
		{
			// A requirement formula of exactly "1" is taken as always true, which skips evaluating
			// it.
			if (Data.actions[er.action].fReq.formulaString == "1" || Data.actions[er.action].fReq.calculate(thisActor, thisActor) > 0)
			{
				executeAction(thisActor, er.action, thisActor.positionTC, true);
				AIManager.I.delay = 0.4f;
			}
		}
		foreach (ActorValue av in Data.avs.Values)
		{
			// Skips values the actor lacks, or holds at zero, so conversion never turns an empty
			// value into a new one.
			if (!thisActor.hasActorValue(av.ID) || thisActor.getActorValue(av.ID) == 0) { continue; }
			foreach (ElementReaction er in av.reactions)
			{
				if (er.element.Contains(Element.timerUp)) //loses 1 point of actorvalue
				{
					if (!String.IsNullOrEmpty(er.newID))
					{
						// The new value keeps the old one's amount and remaining duration. If
						// newID is not a known value, the old value is still removed.
						if (Data.avs.ContainsKey(er.newID)) { thisActor.applyAVEffect(er.newID, thisActor.getActorValue(av.ID), thisActor.getDurationOfActorValueEffect(av.ID)); } //convert av into some other av effect
						thisActor.removeAVEffect("", false, av.ID); //then remove av that caller was jammed with
					}
				}
			}
		}
		// Start-turn reactions fire only after timed values have been converted, so they see the
		// converted state.
		thisActor.react(Element.startTurn, "", null);
		reactTileWithElement(thisActor.positionTC, Element.startTurn);
		reactAllTriggersWithElement(Element.startTurn);
		thisActor.updateActiveEffects(0);
		LuaManager.I.sendSignal_toOneActor(thisActor, "startTurn", "");

		if (thisActor.isControllable())
		{
			if (checkIfPartyCanFlee()) //if the parties are super far away, give player the option to flee
			{
				InputManager.I.askForConfirmation("The enemy is very far away. Would you like to end combat?", "", "fleeCombat_confirmed");
			}
			else
			{
				// This divides turns without an action by the number of act timers, which gives
				// full rotations. Throws on an empty timer list. When the party cannot end a
				// stalemate, subtracting 0.5 keeps the count near the limit so the check is tried
				// again soon.
				if (numberOfTurnsPassedWithoutAnAction / z.actTimers.Count > 8) //give the playerparty the option to end combat if neither side has taken actions for 8 full rotations
				{
					if (checkIfPartyCanEndStalemate())
					{
						InputManager.I.askForConfirmation("Neither side is taking any actions. Would you like to end combat?", "", "fleeCombat_confirmed");
					}
					else { numberOfTurnsPassedWithoutAnAction -= 0.5f; }
				}
			}
		}

		// The UI takes up the new turn (its member's stats, quickslots and commands).
		InputManager.I.nextTurnStarted();
		checkForGameOver();

		return true;
	}
	/// <summary>
	/// Closes the current turn. With applyEndTurnEffects false, only bookkeeping, snapping and fog
	/// are done, with no reactions, grace or effect decrement.
	/// </summary>
	public void endCurrentTurn(bool applyEndTurnEffects = true)
	{
		InputManager.I.currentTurnEnding(applyEndTurnEffects);
		actorReactionsThisTurn.Clear();
		timeSpentThisTurn = 0;
		// The previous-turn fields are copied before the current ones are reset further down.
		previousTurn = currentTurn;
		previousTurnMoved = currentTurnMoved;
		previousTurnActed = currentTurnActed;
		numberOfTurnsThisCombat++;
		numberOfEnemyKOsThisTurn = 0;

		InputManager.I.endTurnPreventRepeat_timer = InputManager.I.endTurnPreventRepeat_time;

		// An actor removed during its own turn returns here, leaving currentTurn set and skipping
		// the checks for new combatants and for the end of combat.
		Actor currentActor = getActor(currentTurn);
		if (currentActor == null) { return; }

		//remove movement from current Turn
		currentActor.position.X = (float)Math.Round(currentActor.position.X + currentActor.movement.X);
		// Folds any partial movement into the position and rounds it, so the actor ends the turn
		// on a whole tile. For example, 3.4 plus 0.4 becomes 4.
		currentActor.position.Y = (float)Math.Round(currentActor.position.Y + currentActor.movement.Y);
		currentActor.movement = Vector2.Zero;
		if (applyEndTurnEffects)
		{
			//apply post turn effects
			if (currentActor.getAllReactionsToElement(Element.overrideEndTurn).Count > 0)
			{
				currentActor.react(Element.overrideEndTurn, "", null);
			}
			else
			{
				currentActor.react(Element.endTurn, "", null);
				reactTileWithElement(currentActor.positionTC, Element.endTurn);
			}
			reactAllTriggersWithElement(Element.endTurn);
			// modGlobalVar clamps the counters to plus or minus 9999999.
			Game1.currentGameState.modGlobalVar("turnNumber", 1, -9999999, 9999999);
			Game1.currentGameState.modGlobalVar("actTimerNumber", 1, -9999999, 9999999);

			//if an actor did nothing this turn, give them more act timer points
			bool canUseGrace = !Data.actorTypes_array[currentActor.actorTypeIDnum].iAmABoat;
			if (!currentTurnMoved || !currentTurnActed)
			{
				for (int i = 0; i < z.actTimers.Count; i++)
				{
					{
						if (z.actTimers[i].actorID == currentTurn)
						{
							// Incapacitated actors get no grace, no no-move or no-action
							// reactions, and no stalemate count.
							if (currentActor.incapacitated) //you need to be able to act at all to get a grace move
							{
								break;
							}

							float grace = 0;
							if (!currentTurnMoved)
							{
								if (canUseGrace)
								if (currentActor.getBaseActorValue("moveDistance") > 0 && currentActor.getActorValue("immob") <= 0)
									if (z.actTimers[i].timeToAct > 3)
									{
										// The factor of zero makes grace always 0, so no increment
										// or number is shown. Only the reactions below have an
										// effect.
										grace = (float)Math.Ceiling(0 * z.actTimers[i].timeToAct);
										z.actTimers[i].increment(grace); //grace for not moving
										if (grace > 0) Tactics.UI.UIManager.I.addDamageNumber("@+" + grace.ToString(), currentActor.position, false, true);
									}
								if (reactTileWithElement(currentActor.positionTC, Element.noMoveTaken) || currentActor.react(Element.noMoveTaken, "", null)) AIManager.I.delay = 0.4f;
							}
							if (!currentTurnActed)
							{
								// The stalemate counter grows only when an actor did not act, and
								// it is reset by any actor who moved but acted.
								numberOfTurnsPassedWithoutAnAction++;
								if (canUseGrace)
								if (currentActor.getActorValue("disable") <= 0)
								if (currentActor.getActorValue("charging") <= 0)
								if (currentActor.getActorValue("casting") <= 0)
									if (z.actTimers[i].timeToAct > 3)
									{
										grace = (float)Math.Ceiling(0 * z.actTimers[i].timeToAct);
										z.actTimers[i].increment(grace); //grace for not acting
										if (grace > 0) Tactics.UI.UIManager.I.addDamageNumber("@+" + grace.ToString(), z.actors[currentTurn].position, false, true);
									}
								if (reactTileWithElement(currentActor.positionTC, Element.noActionTaken) || currentActor.react(Element.noActionTaken, "", null)) AIManager.I.delay = 0.4f;
							}
							else { numberOfTurnsPassedWithoutAnAction = 0; }
							// Only the first act timer that matches the actor is handled.
							break;
						}
					}
				}
			}
			currentActor.updateActiveEffects(0, true); //decrement active actorvalueeffects
		}
		// -Vector2.One marks the actor as having no destination.
		currentActor.destination = -Vector2.One;
		if (currentActor.isControllable()) { playerActor_discoverFogOfWar(currentActor); }
		currentTurn = "";
		currentTurnActed = false;
		currentTurnMoved = false;
		// Runs after currentTurn is cleared, so newcomers join the queue before the end of combat
		// is judged.
		checkForNewCombatants();
		checkEndCombatConditions();
	}
	/// <summary>
	/// Returns true when one side has no able combatant left. executeResults decides whether combat
	/// is actually exited.
	/// </summary>
	public bool checkEndCombatConditions(bool executeResults = true)
	{
		if (delayUntilNextAction > 0 || cannotEndCombatYet) { return false; }
		if (!checkIfAllCombatantsAreDoneMoving()) { return false; }
		if (Tactics.UI.UIManager.I.doesTimerExist("goToGameOverZone")) { return false; } //player died. If player doesn't come back to life, the game will be over
		if (getNearestItem(z.getCenter(), 999, "", ItemType.specialProperty.cantEndCombat) != null) { return false; } //if item with this special property on the map, do not end combat

		// These flags are inverted. They start true and become false when an able member of that
		// side is found. So hostileActorAlive true means every hostile is down.
		bool hostileActorAlive = true;
		bool pcActorAlive = true;
		for (int i = 0; i < z.actTimers.Count; i++) //check to see if all players or all npc are dead. if so, end combat
		{
			Actor a = getActor(z.actTimers[i].actorID);
			if (a != null)
			{
				if (a.hostile && !a.incapacitated && a.getActorValue(Data.avIndex_crewless) <= 0 && a.getActorValue(Data.avIndex_drowning) <= 0) { hostileActorAlive = false; } //someone who is capable of being a problem is still alive
				// An actor who is both hostile and controllable counts for both sides.
				if (a.isControllable() && !a.incapacitated && a.getActorValue(Data.avIndex_crewless) <= 0 && a.getActorValue(Data.avIndex_drowning) <= 0) { pcActorAlive = false; } //someoneo who could be the player character is alive
			}
		}
		// Defeat is checked first, so when both sides are down the player loses. Game over is
		// checked again after exitCombatMode, because leaving combat can change the result.
		if (pcActorAlive) //some NPC won, do all end game checks immediately
		{
			if (executeResults)
			{
				if (!checkForGameOver())
				{
					exitCombatMode(false);
					checkForGameOver();
				}
			}
			return true;
		}
		if (hostileActorAlive) //pc won
		{ 
			if (executeResults) exitCombatMode(true); 
			return true; 
		} 
		return false;
	}
	/// <summary>
	/// True only when nothing is still resolving: no dialog, no delays, no tile or item timers, and
	/// no actor with a pending action, a busy timer, movement or a path.
	/// </summary>
	bool checkIfAllCombatantsAreDoneMoving()
	{
		bool onlyWaitForFinalNonUserUI = false; //wait for an extra UI fade out period so that damage numbers, healthbars, etc, don't just pop in and out of existence
		if (InputManager.I.currentMode == InputManager.gameMode.dialog)
		{
			return false;
		}
		if (delayUntilNextAction > 0) return false; //some internal delay exists
		if (tileAffecterTimers.Count > 0) return false; //if terrain damage timers exist, don't finish combat yet
		if (itemReactTimers.Count > 0) return false; //if item reaction timers exist, don't finish combat yet
		foreach (ActTimer timer in z.actTimers)
		{
			if (timer.isAnActorTimer() && I.z.actors.ContainsKey(timer.actorID))
			{
				Actor actor = getActor(timer.actorID);
				if (actor.incapacitated)
				{
					// An incapacitated actor whose animation is still playing holds the end of
					// combat for one more short pause. Otherwise it is ignored.
					if (!actor.animator.isItTimeToAttackYet()) onlyWaitForFinalNonUserUI = true;
					else { continue; }
				}
				if (actor.state.nextAction != null) return false;
				if (actor.state.busyTimer > 0 && actor.isAbleToAct()) return false;
				if (actor.movement != Vector2.Zero) return false;
				if (actor.state.path.Count > 0) return false;
			}
		}
		
		if (onlyWaitForFinalNonUserUI)
		{
			// Blocks input for 0.1 seconds while the final fade-outs play.
			InputManager.I.delay_preventInteraction = 0.1f;
			return false;
		}
		return true;
	}
	bool checkIfPartyCanFlee()
	{
		return false;
	}
	bool checkIfPartyCanEndStalemate()
	{
		return false;
	}
	/// <summary>
	/// Adds every actor not yet queued that an able queued actor can see, or that is in the party.
	/// Invincible actors and actors waiting for removal are never added. Always returns false.
	/// </summary>
	bool checkForNewCombatants() //called on end turn. checks if an npc can "see" any npc. if so, add them to the queue
	{
		List<string> visibleActors = new List<string>();
		foreach (Actor actor in z.actors.Values)
		{
			if (actorsToRemove.Contains(actor.ID)) { continue; }
			if (actor.getActorValue(Data.avIndex_invincible) > 0) { continue; } //this actor cannot be targeted
			bool alreadyInQueue = false;
			foreach (ActTimer at in z.actTimers)
			{
				if (!at.isAnActorTimer()) { continue; }
				if (actor.ID == at.actorID) { alreadyInQueue = true; break; }
			}
			if (alreadyInQueue) continue;
			// A queued actor's own sight is not required. It only has to be visible from an able
			// combatant.
			foreach (ActTimer at in z.actTimers)
			{
				if (!at.isAnActorTimer()) { continue; }
				if (z.actors[at.actorID].incapacitated) { continue; }
				if (checkLineOfSightOrEffect(actor.positionTC, z.actors[at.actorID].positionTC, true, true) || Game1.currentGameState.partyActors.Contains(actor))
				{
					visibleActors.Add(actor.ID);
					break;
				}
			}
		}

		// Despite the names, these hold the timer of the last matching queued actor, not an
		// average. A non-player timer with no time left counts as 0.
		float averageInitiativePlayer = 0;
		float averageInitiativeNonplayer = 0;
		foreach (ActTimer at2 in z.actTimers)
		{
			if (!at2.isAnActorTimer()) { continue; }
			if (!getActor(at2.actorID).controllable)
			{
				averageInitiativeNonplayer = at2.timer;
				if (at2.getTimeLeft () == 0) { averageInitiativeNonplayer = 0; }
			}
			else { averageInitiativePlayer = at2.timer; }
		}
		foreach (string actorID in visibleActors)
		{
			addMatchingActTimer(getActor(actorID), false, averageInitiativeNonplayer, averageInitiativePlayer);
		}

		return false;
	}
	/// <summary>
	/// Queues the actor with an act timer started from the timer of the last queued actor on the
	/// same side, so newcomers fall in step with their side. When calculateTimers is false, the
	/// passed values are used as they are. No check is made for a timer that already exists.
	/// </summary>
	public void addMatchingActTimer(Actor actor, bool calculateTimers = true, float nonplayerTimer = 0, float playerTimer = 0)
	{
		if (calculateTimers)
		{
			foreach (ActTimer at2 in z.actTimers)
			{
				if (!at2.isAnActorTimer()) { continue; }
				if (at2.actorID == actor.ID) { continue; }
				if (!getActor(at2.actorID).controllable)
				{
					nonplayerTimer = at2.timer;
					if (at2.getTimeLeft () == 0) { nonplayerTimer = 0; }
				}
				else { playerTimer = at2.timer; }
			}
		}
		float timerAmount = 0;
		if (!actor.controllable) timerAmount = nonplayerTimer;
		if (actor.controllable) timerAmount = playerTimer;
		z.actTimers.Add(new ActTimer(actor.ID, actor.getActorValue("actTime"), z.getUnusedActTimerIDNum(), timerAmount));
	}
	/// <summary>
	/// Returns true when the player and every party member, along with every fleet boat if the
	/// player is missing or crewless, are down. In boarding mode this returns to the boarding zone
	/// instead, and returns false.
	/// </summary>
	public bool checkForGameOver()
	{
		if (z.overseerMode || InputManager.I.currentMode == InputManager.gameMode.overseer || z.peaceful) { return false; }
		if (cantGameOverUntilNewZoneLoaded) return false;
		if (delayUntilNextAction > 0 || cannotEndCombatYet) { return false; }
		if (!checkIfAllCombatantsAreDoneMoving()) { return false; }
		if (Tactics.UI.UIManager.I.doesTimerExist("goToGameOverZone")) { return false; } //player died. If player doesn't come back to life, the game will be over

		bool gameOver = false;

		
		Actor player = getPlayer();
		if (!gameOver)
		if (Game1.currentGameState.playerActorID == "" || player == null || player.incapacitated || player.getActorValue(Data.avIndex_crewless) > 0) //player is dead or not defined by state. if so, end game
		{
			bool allCharactersDead = true;
			foreach (Actor a in Game1.currentGameState.partyActors)
			{
				if (!a.incapacitated && a.getActorValue(Data.avIndex_crewless) <= 0) allCharactersDead = false;
			}
			if ( (player == null || player.getActorValue(Data.avIndex_crewless) > 0) && FleetManager.I.getPlayerFleet() != null)
			{
				foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
				{
					if (!a.incapacitated && a.getActorValue(Data.avIndex_crewless) <= 0) allCharactersDead = false;
				}
			}
			if (allCharactersDead)
			{
				if (boardingMode)
				{
					returnFromBoardingZone("");
					return false;
				}
				gameOver = true;
			}
		}

		// A delay between 0 and 99 reports the result without triggering game over. Earlier lines
		// already return for any positive delay.
		if (delayUntilNextAction > 0 && delayUntilNextAction < 99) return gameOver; //some internal delay exists

		if (gameOver) this.gameOver();
		return gameOver;
	}
	public void gameOver()
	{
		// In zones where the game cannot be over, only gameOver triggers fire, and nothing else
		// changes.
		if (z.cantGameOver)
		{
			reactAllTriggersWithElement(Element.gameOver);
			return;
		}

		Game1.currentGameState.modGlobalVar("gameOvers", 1, -9999999, 9999999);

		// Input stays blocked for 8 seconds while the screen blackens and the main menu loads.
		InputManager.I.delay_preventInteraction = 8;
		Tactics.UI.UIManager.clearTooltip();
		InputManager.I.setCombatUIVisible(false);
		InputManager.I.heldActor = null;
		InputManager.I.heldItems.getAllItems(true);
		Game1.paused = true;
		Camera.addFXtoQueue("blackenScreen_gameOver");
		SoundManager.I.playSound("sfx_thunder_quiet");
		SoundManager.I.playSound("sfx_gameOver");
		SoundManager.I.playSong("");
		Game1.loading_fadeSpeed = Globals.GAME_OVER_FADE_SPEED;
		Game1.loading_showIcon = false;
		Game1.goToMainMenu();
	}
	/// <summary>
	/// Runs while a turn is active and ends the turn when the actor can do nothing more. It may
	/// call endCurrentTurn, which clears currentTurn.
	/// </summary>
	public void combat_checkCurrentTurnActorStatus()
	{
		if (currentTurn == "") return;
		Actor a = getActor(currentTurn);
		if (a != null && !a.isControllable())
		if (timeSpentThisTurn > Globals.AI_FORCE_END_TURN_AFTER_THIS_LONG) //delays waiting for an npc to take a turn, skip their turn. This is to prevent an actor without actValue from ruining a combat
		{
			I.endCurrentTurn();
			return;
		}

		if (!checkIfAllCombatantsAreDoneMoving() || delayUntilNextAction > 0) return;
		if (tileAffecterTimers.Count > 0) return;

		if (InputManager.I.currentMode == InputManager.gameMode.dialog) return;
		if (a == null || a.movement != Vector2.Zero) return; //do nothing until current actor is done moving

		if (a.getActorValue(Data.avIndex_crewless) > 0)
		{
			endCurrentTurn();
			return;
		}

		// Mounted actors that cannot act while riding pass their turn straight away.
		if (!Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding) if (a.mountedOn != "") { endCurrentTurn(); return; }

		if (a.isControllable()) //mount in combatMode also
			if (a.mountedOn == "") {
				Actor mount = getActorAt(a.positionTC, true, a.ID, false);
				if (mount != null) if (mount.canBeMounted()) a.mount(mount);
			}
		// Boats keep their movement area as it is, because they have no moveDistance value.
		if (!Data.actorTypes_array[a.actorTypeIDnum].iAmABoat) a.movementAoE.maxRange = a.getActorValue("moveDistance"); //args boats start with blank movement aoe and they radiate from 0,0, there is no moveDistance for boats

		bool preservingRider = (a.getActorValue("preserve") > 0);

		// A preserving rider may still act while unable to, so its acted flag is left open.
		if (!a.isAbleToAct() && !preservingRider) //if character is incapacitated and not preserving a rider, they cannot act this turn
		{
			currentTurnActed = true;
		}

		if (!a.isAbleToMove() && !a.isAbleToAct()) //end turn if you can do nothing this turn
		{
			if (a.incapacitated)
				if (preservingRider) if (!currentTurnMoved) if (!currentTurnActed) return; //unless this actor has something to do, do not end turn
			// A stun with no duration left holds the turn open so the stun can be seen. The
			// per-NPC timeout above still ends the turn.
			if (a.getActorValue("stun") > 0 && a.getDurationOfActorValueEffect("stun") <= 0) return; //actors dont actually end turn when they are stunned so that the stun actvalue can actually have a visible effect

			a.react(Element.skipTurn, "", null);
			endCurrentTurn();
			return;
		}

		if (currentTurnActed && currentTurnMoved && !a.isControllable()) endCurrentTurn();
		// A player's turn stays open while handling items, or in the moment right after a move.
		if (currentTurnActed && currentTurnMoved && a.isControllable() && !InputManager.I.currentActionIsItemManipulation && !InputManager.I.combat_justMoved) endCurrentTurn();

		if (a.controllable) playerActor_discoverFogOfWar(a, null, 15f); //players can see a little ways ahead of them as they move, some chance of not seeing something that can be revealed later by scouting but it's a good experience
	}
	/// <summary>
	/// Returns true when behavior or grid movement ran this frame. Actors already updated, parked
	/// at X of -999, or out of range are skipped.
	/// </summary>
	bool updateActor(float elapsedTime, string actorID)
	{
		Actor actor = getActor(actorID);
		if (actor.updated) return false;
		if (actor.position.X == -999) return false; //if an actor has a negative X, they shouldn't be updated. This is how you disable an actor
		checkForZoneBounds(ref actor.position);

		bool hasMovedInGridMode = false;
		if (!isActorInUpdateRange(actorID, updatingAt)) return false;

		// An actor that is drowning but now stands on a tile it can occupy stops drowning.
		if (actor.ignoreCollisionsTimer <= 0 && !actor.intangible) //can actor stop drowning?
		if (actor.getActorValue(Data.avIndex_drowning) > 0)
		if (isTileOccupiable(actor, actor.positionTC, false))
		{
			actor.removeAVEffect("", false, "drowning");
			if (actor.animator.animationName == actor.getAnim("drown")) actor.animateIdle();
		}

		currentActorUpdating = actorID;
		TileCoord originTile = actor.positionTC;
		actor.Update(elapsedTime, z.tiles[originTile.X, originTile.Y].getMoveCost()); //make any base changes per frame
		// Actor.Update runs first, so timers and the enabled state it sets are seen by this check.
		if (actor.dontUpdateTimer > 0 || !actor.enabled) return false;

		if (combatMode || realTimeMode_readyToUpdate || NPCTurn_nonCombat || (PCTurn_nonCombat && actorID == Game1.currentGameState.playerActorID))
		{
			updateActor_Behavior(actor);
			hasMovedInGridMode = true;
		}

		if (delayUntilNextAction <= 0)
		{
			if (updateActor_MoveGrid(actor, originTile, elapsedTime))
			{
				hasMovedInGridMode = true;
				if (actor.mountedOn != "")
				{
					Actor mount = getActor(actor.mountedOn);
					if (mount != null)
					{
						// If the mount cannot follow the rider's move, the rider dismounts.
						// Otherwise the rider is pinned to the mount and its own movement is
						// dropped.
						if (actor.movement != Vector2.Zero && !mount.canMove(actor.movement)) { mount.mountedBy = ""; actor.dismount(); }
						else
						{
							actor.position = mount.position;
							actor.movement = Vector2.Zero;
						}
					} else actor.mountedOn = "";
				}
			}
			else
			{
				if (actor.mountedOn != "") { if (z.actors.ContainsKey(actor.mountedOn)) actor.position = getActor(actor.mountedOn).position; else actor.mountedOn = ""; }// match the position of what you are mounted on.
			}
		}
		if (actor.isBeingPushed())
		{
			actor_onTile(actor);
		}

		actor.animateMovement();

		if (Globals.platformerMode)
		{
			if (!getTile(actor.positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.climbAnim))
			{
				if (!actor.isOnGround())
				{
					// Gravity of 26 tiles per second squared. A move that would land in a blocked
					// tile snaps the actor to its tile and clears horizontal speed.
					actor.pform_veloc.Y += 26f * elapsedTime;
					if (isTileOccupiable(actor, new TileCoord(actor.position + elapsedTime * actor.pform_veloc))) actor.position += elapsedTime * actor.pform_veloc; else {actor.position = actor.positionTC.ToVector2(); actor.pform_veloc.X = 0; } //done in pixels not tiles. X is still tile-based
				}
				else
				{
					actor.position.Y = actor.positionTC.Y;
					actor.pform_veloc = Vector2.Zero; //if an actor is on the ground, they're not moving
				}
			}
		}

		return hasMovedInGridMode;
	}
	/// <summary>
	/// Grid movement for one frame. Returns true when the actor started or continued moving.
	/// </summary>
	bool updateActor_MoveGrid(Actor actor, TileCoord originTile, float elapsedTime)
	{
		bool movement = false;
		if (checkIfActorShouldFall(actor, false)) return false;
		bool playerOnly = shouldIUseSpecialPlayerOnlyMovementSystem(actor);
		if (playerOnly)	return specialPlayerOnly_MoveGrid(actor, originTile, elapsedTime);
		bool realtime = Game1.currentGameState.isItRealtimeMode();
		#region "movement"
		//player inputs
		if (actor.movementInputs != Vector2.Zero && actor.state.busyTimer <= 0) //can't input directions when busy
		{
			if (actor.movement == Vector2.Zero)
			{
				movement = true;
				if (!combatMode)
				{
					string actorFaction = actor.faction == "player" ? "player" : "";
					bool cannotMoveToOccupiedTile = true;
					if (z.boatZone && z.overworld) { cannotMoveToOccupiedTile = false; }
					
					if (cannotMoveToOccupiedTile) //collision check. Add movement direction if present and then remove extra movement if still freely entering
					{
						// Both the current and the predicted occupant block the move, so two
						// actors cannot claim one tile. On the overworld boat zone, moving onto
						// occupied tiles is allowed.
						if (isTileOccupied(new TileCoord(actor.position + actor.movementInputs), actor.ID, true, actorFaction))
							actor.movementInputs = Vector2.Zero;
						if (isTileOccupiedPredictive(new TileCoord(actor.position + actor.movementInputs), actor.ID, true, false, actorFaction))
							actor.movementInputs = Vector2.Zero;
					}
				}
				if (actor.movementInputs.X != 0 && actor.movementInputs.Y != 0) //if diagonal, make sure diagonaLs are possible. If not, convert movement to only the best possible horizontal or vertical direction possible
				{
					TileCoord diagonalCheckX = new TileCoord(actor.position + new Vector2(actor.movementInputs.X, 0));
					TileCoord diagonalCheckY = new TileCoord(actor.position + new Vector2(0, actor.movementInputs.Y)); //ignore airwalk effects here
					// When the X side is blocked, X is dropped. Otherwise, when the Y side is
					// blocked, Y is dropped. Only one axis is removed here.
					if (!isTileOccupiable(ref actor.movementAoE, actor.positionTC, diagonalCheckX, true)) actor.movementInputs.X = 0;
					else if (!isTileOccupiable(ref actor.movementAoE, actor.positionTC, diagonalCheckY, true)) actor.movementInputs.Y = 0;

					TileCoord total = new TileCoord(actor.position + actor.movementInputs);
					if (!isTileOccupiable(ref actor.movementAoE, actor.positionTC, total, true)) //facing is handled in actor.getMovementInputs. Only run in gridmode. If final tile is not occupiable, cancel movement, in case an actor is jammed in against a corner
					{
						// Keeps the axis the actor is not facing along, so a diagonal into a
						// corner becomes a straight step.
						if (actor.getFacingDirection_Vector2(0, 1).Y != 0) actor.movementInputs.Y = 0;
						else actor.movementInputs.X = 0;
					}
				}
				TileCoord tile = new TileCoord(actor.position + actor.movementInputs); //figure out if the movement input is keeping the actor in the map, or is pushing them towards out of the map. If they are going out of the map, check if the map is scrolling. If yes, scroll
				checkForZoneBounds(ref tile); //this is so new actors don't spawn in bounds
				if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, tile, true, 10f, actor.ID))
				{
					actor.movement += actor.movementInputs;
				}
				else if (!actorMove_tryJumping(actor, tile))
				{
					// A blocked move that cannot be jumped snaps the actor back to the origin tile
					// and tries entering whatever is there instead.
					actor.position = new Vector2(originTile.X, originTile.Y);
					actor.movement = Vector2.Zero;
					actorMove_tryEnteringLocation(actor, tile);
				}
			}
			else if (actor == getPlayer() && !combatMode) //non gridmode movement
			{
				// Free movement outside combat, for the player with straight inputs only. Each
				// axis is clamped to between -1 and 1.
				if (actor.movementInputs.X == 0 || actor.movementInputs.Y == 0)
				{
					Vector2 m = Vector2.Zero;
					m.X = Math.Max(-1, Math.Min(1, actor.movement.X + actor.movementInputs.X));
					m.Y = Math.Max(-1, Math.Min(1, actor.movement.Y + actor.movementInputs.Y));
					//cancel any movement if moving in one direction would make you occupy the space in the other direction
					if (m.X > 0) { if (actor.position.X % 1 + m.X > 1) m.X = 1 - actor.position.X % 1; }
					else { if (actor.position.X % 1 + Math.Abs(m.X) > 1) m.X = -(actor.position.X % 1); }
					if (m.Y > 0) { if (actor.position.Y % 1 + m.Y > 1) m.Y = 1 - actor.position.Y % 1; }
					else { if (actor.position.Y % 1 + Math.Abs(m.Y) > 1) m.Y = -(actor.position.Y % 1); }
				
					bool outOfMapBounds = false;
					TileCoord tileNew = new TileCoord(actor.position + m);
					if (checkForZoneBounds(ref tileNew)) outOfMapBounds = true;
					TileCoord tile = new TileCoord(actor.position + new Vector2(m.X, 0));
					if (checkForZoneBounds(ref tile)) outOfMapBounds = true;
					TileCoord tile2 = new TileCoord(actor.position + new Vector2(0, m.Y));
					if (checkForZoneBounds(ref tile2)) outOfMapBounds = true;
					// The rounded-up corner catches the far tile that a partial diagonal step
					// would overlap.
					TileCoord tile3 = new TileCoord((float)Math.Ceiling(actor.position.X + m.X), (float)Math.Ceiling(actor.position.Y + m.Y));
					if (checkForZoneBounds(ref tile3)) outOfMapBounds = true;
					if (!outOfMapBounds)
					if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, tileNew, true))
					if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, tile, true))
					if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, tile2, true))
					if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, tile3, true)) //make sure all diagonals approaching are valid
						actor.movement = m;
				}
				actor.movementInputs = Vector2.Zero;
			}
		}
		else if (actor.movement == Vector2.Zero)
		if (!combatMode) //ride the boat, chained sharks, etc. Redo this code sometime for more flexibility
		if (!realtime && isTileOccupied(actor.positionTC, actor.ID, false) && actor.mountedOn == "" && actor.mountedBy == "" && !Data.actorTypes_array[actor.actorTypeIDnum].canBeMounted)
		{
			Actor mountableTo = getActorAt(actor.positionTC, false, actor.ID, true);
			if (mountableTo != null && !Data.actorTypes_array[mountableTo.actorTypeIDnum].canBeMounted) //finding another actor on top of you. Verify after, don't just look for canBeMounted
			if (actor.ID != Game1.currentGameState.playerActorID) //if player, don't do this. It's too annoying. To control the boat while sailing, use Activation Ops
			{
				// An actor is not carried while unable to move, or while the carrier is already
				// moving.
				if ((actor.incapacitated || actor.intangible || !actor.visible) || (mountableTo != null && !Data.actorTypes_array[mountableTo.actorTypeIDnum].canBeMounted && mountableTo.movement != Vector2.Zero)) return movement; //don't move if unable move or whatever
				// Tries ahead first, then the right, the left and the back, and keeps the first
				// free tile. If every side is blocked, the actor does not move.
				Vector2 randomFacing = actor.getFacingDirection_Vector2(0, 1); //pick non-occupied directions. Otherwise don't change anything;
				TileCoord t = new TileCoord(actor.position + randomFacing);
				if (!isTileOccupiable(actor, t) || isTileOccupied(t, actor.ID, false) || isTileOccupiedPredictive(t, actor.ID, false))
				{
					randomFacing = actor.getFacingDirection_Vector2(90, 1); //1 means use exactly 90 degrees. no matter what, facing won't change in 90 degree increments
					t = new TileCoord(actor.position + randomFacing);
					if (!isTileOccupiable(actor, t) || isTileOccupied(t, actor.ID, false) || isTileOccupiedPredictive(t, actor.ID, false))
					{
						randomFacing = actor.getFacingDirection_Vector2(-90, 1);
						t = new TileCoord(actor.position + randomFacing);
						if (!isTileOccupiable(actor, t) || isTileOccupied(t, actor.ID, false) || isTileOccupiedPredictive(t, actor.ID, false))
						{
							randomFacing = actor.getFacingDirection_Vector2(180, 1);
							t = new TileCoord(actor.position + randomFacing);
							if (!isTileOccupiable(actor, t) || isTileOccupied(t, actor.ID, false) || isTileOccupiedPredictive(t, actor.ID, false))
							{
								randomFacing = Vector2.Zero;
							}
						}
					}
				}
				// An input is only given when the carrier is not already heading that way, to
				// avoid a double step.
				if (mountableTo != null && mountableTo.movement != randomFacing && mountableTo.movementInputs != randomFacing) actor.movementInputs = randomFacing;
			}
		}
		if (actor.movement != Vector2.Zero)
		{
			movement = true;
			if (actor.state.busyTimer <= 0) //can't movegrid while it's busy. Busy actors should take the full tile they are on. Don't screw up animations
			{
				TileCoord total = new TileCoord(actor.position + actor.movement);
				// positionTC is only updated from the moved position while checkForZoneBounds
				// returns true.
				if (checkForZoneBounds(ref total)) actor.positionTC = total; //facing IS decided here. It's decided in terms of pixels so you don't rely on a tile being full
				// The busy timer of 0.5 keeps a relocated actor from moving again straight away.
				if (actor.doNotCheckForStuckInWallTimer <= 0 && actor.ignoreCollisionsTimer <= 0) if (!isTileOccupiable(actor, total)) { forceRelocateActor(actor, false, false, false); actor.state.busyTimer = 0.5f; } //teleport if stuck in unpassable terrain. Don't do this if invulnerable and invisible because that's cheesey. Maybe replace with something graceful later
			}
		}
		actor_updateTile(actor, elapsedTime);
		if (!realtime)
		if (!actor.controllable)
		if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat) { actor.movementInputs = Vector2.Zero; } //AI controlled boats should not have any movement inputs, because they are moved passively by the sea
		#endregion
		return movement;
	}
}
}
