/*
 * Drives the player's movement, party following and combat move selection. `handlePlayerMovements`
 * runs each frame and works through a fixed order: early returns for delays, save triggers and
 * boat cargo, then a hand-off when incapacitated, then boost (auto-move) bookkeeping, then
 * wall-push timing and mount routing, and last `handlePartyMovement`. `handlePartyMovement` keeps
 * `playerActorPathWalked`, a short recency-ordered trail of tiles that followers step into. In
 * combat, `showMovementTiles` fills the camera highlight lists and `executeSelectedMovement`
 * records pre-move state in `actor.state`, which `undoMovement` later restores. `clearInputs` and
 * `newZoneLoaded` reset the shared fields between zones.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using System.Windows.Forms;
using static Tactics.Data;
using static Tactics.Camera;
using static Tactics.Element;
using static Tactics.Game1;
using static Tactics.UI.UIManager;
using Tactics.UI;

namespace Tactics
{
	public sealed partial class InputManager
	{
		/// <summary>
		/// `playerActor.movement` is what the actor actually moves this frame after collision,
		/// while `movementInputs` is what was requested. Most checks below compare the two to tell
		/// walking, blocked and idle apart.
		/// </summary>
		void handlePlayerMovements(Actor playerActor, float elapsedTime)
		{
			// A pending zone action returns without touching the inputs, so they carry over. The
			// walking delay below zeroes them instead.
			if (ZoneManager.I.delayUntilNextAction > 0) return;
			// Zeroing here means the actor stops for the whole walking delay rather than drifting
			// on the last input.
			if (delay_preventWalking > 0) { playerActor.movementInputs = Vector2.Zero; return; }
			// Looked up once and reused for the cargo gate, auto-move persistence, boost exit and
			// idle timeout.
			bool playerIsBoat = Data.actorTypes_array[playerActor.actorTypeIDnum].iAmABoat;


            // Any running trigger whose effect ID contains "save" freezes the player for that
            // frame.
            if (ZoneManager.I.triggerTimers.Count > 0) foreach (ZoneManager.TriggerEffectTimer tET in ZoneManager.I.triggerTimers) if (tET.tE.effectID.Contains("save"))
                { playerActor.movementInputs = Vector2.Zero; return; }

            // A boat holding any item returned by the cargo-property query cannot sail, and the
            // frame ends either way. The warning only appears when no other damage numbers are on
            // screen, so holding the input does not stack copies.
            if (playerIsBoat) if (heldItems.numOfItem() > 0) if (heldItems.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.cargo, true).Count > 0)
			{
				if (playerActor.movementInputs != Vector2.Zero)
				{
					if (UIManager.I.damageNumbers.Count == 0)
					{
						addDamageNumberAtCursor("PUT CARGO AWAY FIRST!");
					}
					playerActor.movementInputs = Vector2.Zero;
				}
				return;
			}


            // Check incapacitation
            if (playerActor.incapacitated)
			{
				// Hands control to the first party actor that is neither mountable nor
				// incapacitated, then returns, so the rest of this frame never runs for the downed
				// actor.
				foreach (Actor a in Game1.currentGameState.partyActors) if (!a.canBeMounted() && !a.incapacitated)
				{
					changePlayerActor(a.ID, true, false, true, true, true);
					return;
				}
			}

			// Outside boat zones an actor that cannot move still counts as having acted, and the
			// 0.2 s delay throttles how often that is reported.
			if (!ZoneManager.I.z.boatZone && !playerActor.isAbleToMove())
			{
				ZoneManager.I.nonCombat_playerActedOrMoved(false);
				ZoneManager.I.delayUntilNextAction = 0.2f;
			}
			else
			{
				// Show boost effect if in auto mode
				if (playerActor_autoMoveMode) if (!UIManager.I.doesTimerExist("boostFx")) UIManager.I.timer(0.5f, "boostFx", playerActor.ID);

				// If the actor has no current movement, then keep the current movementInputs as
				// they were. This will cause the actor to keep walking forward if they enter
				// AutoMove.
				if (playerActor.movement == Vector2.Zero && playerActor.movementInputs == Vector2.Zero) if (playerActor_autoMoveMode && playerIsBoat) playerActor.movementInputs = lastPlayerMovementInput;

				// Actual movement resets both the wall timer and the idle timer, and cancels any
				// prepared action.
				if (playerActor.movement != Vector2.Zero)
				{
					// Increment time moving
					playerTimeMoving += elapsedTime;
					playerTimeMovingAgainstWall = 0;
					timeSincePlayerMovementInput = 0;

					clearPreparedAction();

					// Enter automove mode if character has been moving for more than 1 second.
					if (playerIsBoat || Data.actorTypes_array[playerActor.actorTypeIDnum].canBoostInTravelMode) if (playerTimeMoving >= Globals.PLAYER_TIME_MOVING_UNTIL_BOOST_MODE || playerActor_storedBoost)
						{
							// A stored boost adds 0.5 s to the moving time and is consumed in the
							// same frame.
							if (playerActor_storedBoost)
							{
								playerTimeMoving += 0.5f;    // makes time elapse faster, so start boosting sooner. 
								playerActor_storedBoost = false;
							}

							// Both speed bonuses are applied under the name "boost", which is the
							// name every exit path passes to `removeAVEffect`. The second bonus
							// scales with the actor's move distance.
							if (!playerActor_autoMoveMode)
							{
								playerActor_autoMoveMode = true;

								addFXtoQueue("boostStartEffect", "White", playerActor.position, playerActor.facingRot, 1f, Vector2.Zero, Vector2.Zero, 1f);
								playerActor.applyAVEffect("boost", "bonusSpeed", Globals.PLAYER_BOOST_MODE_BONUS_MOD);
								playerActor.applyAVEffect("boost", "bonusSpeed", (Globals.PLAYER_BOOST_MODE_BONUS_MULT * playerActor.getActorValue(Data.avIndex_moveDistance)));
							}
							// Exit automove mode if player presses a movement input in a direction opposite to the actor's current movement.
							else if (playerIsBoat) if (Math.Sign(playerActor.movement.X) == -Math.Sign(playerActor.movementInputs.X) && Math.Sign(playerActor.movement.Y) == -Math.Sign(playerActor.movementInputs.Y))
								{
									// Boats leave boost only when the input opposes the movement
									// on both axes. For movement (1,0) and input (-1,0), X gives 1
									// == 1 and Y gives 0 == 0, so it exits. For movement (1,1) and
									// input (-1,0), Y gives 1 vs 0, so boost continues.
									playerTimeMoving = 0;
									playerActor_autoMoveMode = false;
									UIManager.I.cancelTimer("boostFx");
									playerActor.removeAVEffect("boost");
								}
						}
				}
				// No movement inputs? Exit automove mode.
				else if (lastPlayerMovementInput == Vector2.Zero)
				{
					// With no remembered input at all, boost ends immediately instead of waiting
					// for the idle timeout.
					timeSincePlayerMovementInput += elapsedTime;
					playerActor_autoMoveMode = false;
					UIManager.I.cancelTimer("boostFx");
					playerActor.removeAVEffect("boost");
				}
				else // ignore time spent jumping
				{
					// This branch means input is remembered but the actor did not move this frame.
					// Airborne frames are not counted toward the idle timeout.
					if (!playerActor.isJumping())
						timeSincePlayerMovementInput += elapsedTime;

					// Player is able to be paused here without it exiting automove
					if (!playerIsBoat && Globals.PLAYER_TIME_NOT_MOVING_UNTIL_BOOST_MODE_ENDS < timeSincePlayerMovementInput)
					{
						// Only non-boats time out here, so a boat in boost keeps auto-moving
						// through pauses.
						playerActor_autoMoveMode = false;
						UIManager.I.cancelTimer("boostFx");
						playerActor.removeAVEffect("boost");
					}
					// The moving time restarts on every frame without movement, so boost has to be
					// earned again from zero.
					playerTimeMoving = 0;
				}

				// Taking damage, detected by the pain animation playing, always cancels boost.
				if (playerActor.animator.animationName == playerActor.getAnim("pain"))
				{
					playerTimeMoving = 0;
					playerActor_autoMoveMode = false;
					UIManager.I.cancelTimer("boostFx");
					playerActor.removeAVEffect("boost");
				}

				// If the actor is trying to walk into a wall but ends up not moving as a result,
				if (playerActor.movement == Vector2.Zero && playerActor.movementInputs != Vector2.Zero && playerActor.mountedOn == "")
				{
					// Increment playerTimeMovingAgainstWall
					playerTimeMovingAgainstWall += elapsedTime;
				}
				// Otherwise, set playerTimeMovingAgainstWall to 0.
				else
				{
					// Holding the "rm" command keeps the accumulated wall time. The -999
					// coordinates reset the remembered item location.
					if (ControlsManager.I.commandHeld["rm"] <= 0) playerTimeMovingAgainstWall = 0;
					previousItemLocation.X = -999; previousItemLocation.Y = -999;
				}

				// If player is moving, clear the mouse-related UI.
				if (playerActor.movement != Vector2.Zero)
				{
					// If player is mounted, move the mount.
					if (playerActor.mountedOn != "") 
						if (ZoneManager.I.getActor(playerActor.mountedOn) != null) 
							if (ZoneManager.I.isTileOccupiable(ZoneManager.I.getActor(playerActor.mountedOn), new TileCoord(playerActor.position + playerActor.movement)))
						{
							// When the mount can occupy the next tile, the rider's movement is
							// handed to the mount and the rider's own movement is cleared, so the
							// pair travels as one.
							ZoneManager.I.getActor(playerActor.mountedOn).movement = playerActor.movement;
							playerActor.movement = Vector2.Zero;
						}

					confirmWindow.visible = false;
					// Comparing tiles makes the acted/moved notice and the clearing of saved
					// mounting positions happen once per new tile, not once per frame.
					if (playerActor.positionTC != playerPreviousPosition)
					{
						playerPreviousPosition = playerActor.positionTC;
						ZoneManager.I.nonCombat_playerActedOrMoved(false);

						partyPositionsBeforeMounting.Clear();
					}
					clearUnreachableContainerUIs();
				}

				// Now do the same thing except for if the player is mounted on something.
				if (playerActor.mountedOn != "")
				{
					// The mount is assumed to exist whenever `mountedOn` is non-empty; no null
					// check follows.
					Actor mountActor = ZoneManager.I.getActor(playerActor.mountedOn);
					if (playerActor.movementInputs != Vector2.Zero)
					{
						// If the mount can step both along its current movement and along the new
						// input, the rider's input is dropped so only the mount moves. Otherwise a
						// diagonal input keeps only its X part.
						mountActor.movementInputs = playerActor.movementInputs;

						// If player is inputting a movement along one axis, block the mount mov in the other axis.
						if (
							ZoneManager.I.isTileOccupiable(mountActor, new TileCoord(mountActor.position + mountActor.movement))
							&& ZoneManager.I.isTileOccupiable(mountActor, new TileCoord(mountActor.position + mountActor.movementInputs))
							)
							playerActor.movementInputs = Vector2.Zero;
						// Try to block the "in-between" invisible tiles that the player is actually on.
						else if (playerActor.movementInputs.X != 0 && playerActor.movementInputs.Y != 0)
							playerActor.movementInputs.Y = 0;
					}

					if (mountActor.movement != Vector2.Zero)
					{
						// The check reads the mount's tile, but the rider's tile is what gets
						// stored.
						if (mountActor.positionTC != playerPreviousPosition)
						{
							playerPreviousPosition = playerActor.positionTC;
							ZoneManager.I.nonCombat_playerActedOrMoved(false);
						}

						clearUnreachableContainerUIs();
					}
				}
				else
				{
					// "in-between" invisible tiles (for diagonals)
					if (playerActor.movementInputs != Vector2.Zero)
					{
						// A diagonal input keeps only its Y part when choosing the bumped tile, so
						// input (1,1) bumps the tile at offset (0,1).
						Vector2 movementInputsTemp = playerActor.movementInputs;
						if (movementInputsTemp.X != 0 && movementInputsTemp.Y != 0)
							movementInputsTemp.X = 0;

						// If bumping into another actor of the party, charge into it to force it to move.
						TileCoord tileBumped = new TileCoord(playerActor.positionTC + movementInputsTemp);

						// Fires once the player has pushed against a blocker longer than the
						// threshold. Resetting the timer first limits this to one push per
						// interval.
						if (playerActor.movement == Vector2.Zero && playerTimeMovingAgainstWall > Globals.PLAYER_TIME_TO_DO_SOMETHING_AGAINST_WALL)
						{
							playerTimeMovingAgainstWall = 0;

							if (!ZoneManager.I.isTileOccupied(tileBumped))
							{
								// First, check if the zone itself is supposed to react to this (nsEffect stuff)
								// Check for a general reaction
								if (ZoneManager.I.reactTileWithElement(tileBumped, playerPushingInto))
								{
									if (currentMode == gameMode.travel) playerActor.keepWeaponsSheathedTimer = Math.Max(playerActor.keepWeaponsSheathedTimer, 1.3f);
									playerActor.animator.Animate("c_interact_lean", 1f, 0, false, false);
									addFXtoQueue("tileSelector_select", tileBumped);
								}

								// Check for a directional reaction
								float rot = TileCoord.getFacingRotOfTileCoord(new TileCoord(movementInputsTemp).negative());
								// The angle is snapped to a multiple of 90 and appended to
								// "playerPushingInto". `Enum.Parse` throws if no `Element` member
								// has that name.
								rot = getNearestRot(rot, 90);
								Element rotationCorrectedE = (Element)Enum.Parse(typeof(Element), "playerPushingInto" + rot);
								if (ZoneManager.I.reactTileWithElement(tileBumped, rotationCorrectedE))
								{
									if (currentMode == gameMode.travel) playerActor.keepWeaponsSheathedTimer = Math.Max(playerActor.keepWeaponsSheathedTimer, 1.3f);
									playerActor.animator.Animate("c_interact_lean", 1f, 0, false, false);
									addFXtoQueue("tileSelector_select", tileBumped);
								}

								// Then, the script may have prevented the push, so check if the player can push yet.
								if (ZoneManager.I.pushItems(playerActor.positionTC, tileBumped, 1))
								{
									if (playerActor != null)
									{
										if (currentMode == gameMode.travel) playerActor.keepWeaponsSheathedTimer = Math.Max(playerActor.keepWeaponsSheathedTimer, 1.3f);
										playerActor.animator.Animate("c_interact_lean", 1f, 0, false, false);
									}

									ZoneManager.I.nonCombat_playerActedOrMoved(false);
								}
							}

							// An adjacent actor that is not incapacitated and not the player's
							// mount, and that can neither act nor move and is standing still, is
							// shoved one step in the push direction.
							Actor actorBumped = ZoneManager.I.getActorAt(tileBumped, prioritizeNonIncapped: true);

							// Haul actors around
							if (actorBumped != null) if (!actorBumped.incapacitated && actorBumped.ID != playerActor.mountedOn)
									if (!actorBumped.isAbleToAct() && !actorBumped.isAbleToMove() && actorBumped.movement == Vector2.Zero)
										ZoneManager.I.pushActor(actorBumped, tileBumped - playerActor.positionTC, false, true);
						}

						// Runs every frame with input, not only after the wall timer. An idle,
						// non-hostile, conscious party member in the way is relocated, provided
						// both collision-ignore timers have run out. `Contains(null)` is false, so
						// an empty tile skips this.
						Actor actorBumped2 = ZoneManager.I.getActorAt(tileBumped, prioritizeNonIncapped: true);
						if (playerActor.ignoreCollisionsTimer <= 0) if (Game1.currentGameState.partyActors.Contains(actorBumped2) && actorBumped2 != playerActor && !actorBumped2.isHostile() && !actorBumped2.incapacitated && actorBumped2.ignoreCollisionsTimer <= 0)
						{
							// Bump the actor out of the way instead of leaving them in a blocking position
							if (actorBumped2.movement == Vector2.Zero)
							{
								ZoneManager.I.forceRelocateActor_playerTravel(actorBumped2);
							}
						}
					}
				}

				// Signal that party actors should follow the player.
				handlePartyMovement(playerActor);
			}
		}

		/// <summary>
		/// Only the current player actor drives the party. Any other caller returns at once.
		/// </summary>
		private void handlePartyMovement(Actor playerActor)
		{
			if (playerActor == null) return;
			if (playerActor.ID != Game1.currentGameState.playerActorID) return;


			// While mounted or carrying a rider outside combat, the trail is dropped. Every other
			// free party member is parked on the player, hidden, and kept invisible for at least
			// 0.02 s while still drawing its lights.
			if ((playerActor.mountedOn != "" || playerActor.mountedBy != "") && !ZoneManager.I.combatMode)
			{
				playerActorPathWalked.Clear();


				foreach (Actor a in Game1.currentGameState.partyActors)
				{
					if (a == playerActor) continue;
					if (a.mountedBy != "") continue;
					if (a.mountedOn != "") continue;

					a.position = playerActor.position;
					a.visible = false;
					a.invisibleTimer = Math.Max(0.02f, a.invisibleTimer);
					a.drawLightsEvenWhenInvisibleTimer = 0.1f;
				}

                return;
			}

			// Followers freeze during the walking delay.
			if (delay_preventWalking > 0) return;

			// Adding positions for party members to copy from
			TileCoord newPoint = new TileCoord(playerActor.position + playerActor.movement * 0.48f, true);


			// The trail stays ordered by recency. A new tile is appended only if the player could
			// occupy it, and a revisited tile is moved to the end.
			if (!playerActorPathWalked.Contains(newPoint))
			{
				if (ZoneManager.I.isTileOccupiable(playerActor, newPoint))
				{
					playerActorPathWalked.Add(newPoint);
				}
			}
			else
			{
				playerActorPathWalked.Remove(newPoint);
				playerActorPathWalked.Add(newPoint);
			}

			int offsetMod = 0;
			// Removes one oldest entry when the trail exceeds the party size. Since at most one
			// tile is added per call, a party of 4 keeps at most 4 tiles.
			if (playerActorPathWalked.Count > Game1.currentGameState.partyActors.Count + offsetMod) playerActorPathWalked.RemoveAt(0);
			// Followers consume tiles from a copy, so tiles taken in this call do not shorten the
			// saved trail.
			List<TileCoord> temp = new List<TileCoord>(playerActorPathWalked);

			foreach (Actor at in Game1.currentGameState.partyActors)
			{
				if (at.mountedBy != "") continue;

				// Boat cantAct
				if (at != playerActor) if (ZoneManager.I.z.cantAct) if (Data.actorTypes_array[playerActor.actorTypeIDnum].iAmABoat)
							{ at.positionTC = TileCoord.Negative999; continue; }

				// Check if being tweened.
				if (PuppetMaster.I.isTweening(at)) continue;

				// Set target
				if (!ZoneManager.I.cutsceneMode)
				{
					// Outside cutscenes every party member targets the player, so the check below
					// only filters members during cutscenes.
					at.aiTarget = playerActor.ID;
				}

				// Blocking conditions
				if (at.incapacitated) continue;
				if (at.getActorValue("stun") > 0) continue;
				if (at.getActorValue("frozen") > 0) continue;
				if (at.getActorValue("sleep") > 0) continue;
				if (at.getActorValue("immob") > 0) continue;
				if (at.getActorValue(Data.avIndex_drowning) > 0) continue;
				if (at.aiTarget != playerActor.ID) continue;
				// The player is skipped before consuming any trail tile.
				if (at.ID == playerActor.ID) continue;


				// Clear the movement in case the NPC has some movement from AI.
				at.movementInputs = Vector2.Zero;

				// Each follower takes the second-newest remaining tile, which is then removed, so
				// party order decides who walks closest. With trail [A,B,C,D], D newest, followers
				// get C, then B, then A.
				if (temp.Count > 1 + offsetMod)
				{
					TileCoord atposTC = at.positionTC;
					TileCoord atmovetoTC = temp[temp.Count - (2 + offsetMod)];

					// Do the moving.
					if (ZoneManager.I.isTileOccupiable(ref playerActor.movementAoE, atmovetoTC, atmovetoTC, true, 10, playerActor.ID)
						&& (ZoneManager.I.getActorAt(atmovetoTC, false, at.ID) == null || ZoneManager.I.getActorAt(atmovetoTC, false, at.ID).isAbleToMove()))
					{
						// AI will use pathing if there's a wall in the way.
						if (ZoneManager.I.checkLineOfSightOrEffect(atposTC, atmovetoTC, false, false, true))
						{
							// Followers more than 3 tiles away are teleported. Nearer ones walk
							// there at the player's speed.
							if (atposTC.distanceInTiles(atmovetoTC) > 3) ZoneManager.I.repositionActor(at, atmovetoTC);
							else
							{
								at.movementSpeed = playerActor.movementSpeed;
								at.movement = atmovetoTC.ToVector2() - at.position;
							}
						}
						else
						{
							// Without line of sight, only distant followers are teleported. Nearer
							// ones keep their cleared input and do not move this frame.
							if (atposTC.distanceInTiles(atmovetoTC) > 3) ZoneManager.I.repositionActor(at, atmovetoTC);
						}
					}
					else
					{
						playerActorPathWalked.Remove(atmovetoTC);
					}

					temp.Remove(atmovetoTC);
				}
			}
		}

		public void clearPartyPath(bool assignPartyPathToCurrentPositions = false)
		{
			playerActorPathWalked.Clear();
			// Seeding with current positions lets followers start from where they stand.
			if (assignPartyPathToCurrentPositions) foreach (Actor a in Game1.currentGameState.partyActors) playerActorPathWalked.Add(a.positionTC);
		}

		private void executeSelectedMovement(string actorID, TileCoord selected)
		{
			// On the first turn, keyboard/mouse users get the attack hint.
			if (Game1.currentGameState.getGlobalVar("turnsTaken") <= 1) if (!ControlsManager.I.lastInteractionWasPad) assignOverlayText("Press <keybind=item1> or <keybind=item2>, then select a tile to attack.<bg=fbg>", 0, 0f, 300f, true, false, true, true);

			Actor a = ZoneManager.I.z.actors[actorID];
			// These three values are what `undoMovement` restores.
			a.state.positionBeforeMoving = a.positionTC;
			a.state.mountedOnBeforeMoving = a.mountedOn;
			a.state.facingRotBeforeMoving = a.facingRot;
			Game1.camera.trackActor(actorID);
			ZoneManager.I.currentTurnMoved = true;

			combatCommands_moveButton.disabled = true;
			// -Vector2.One marks "no destination"; `undoMovement` sets the same value.
			a.destination = -Vector2.One;

			// There was an active path? Use that.
			if (selectedPath.Count > 0)
			{
				a.state.path.Clear();
				// A preview path wins over re-pathing. For actors with restricted turning, its
				// first entry must be a `TileCoordAndRot`, because the facing after the move is
				// read from its rotation.
				a.state.path.AddRange(selectedPath);
				// Check for rotation stuff
				if (Data.actorTypes_array[a.actorTypeIDnum].restrictedTurningInCombat)
					a.state.facingRotAfterFinishedMoving = ((TileCoordAndRot)selectedPath[0]).rot;
				if (a.mountedOn != "") a.dismount();
			}
			// Otherwise re-path
			else a.state.path = ZoneManager.I.findPath(a.positionTC, selected, ref a.movementAoE, -1, actorID);

			facingRotAfterMoving = a.state.facingRotAfterFinishedMoving;
			// The distance is measured along the path the actor will actually take.
			tilesMovedThisTurn = getTileDistanceOfPath(a.state.positionBeforeMoving, a.state.path);
			a.state.tilesMovedThisTurn = tilesMovedThisTurn;
			selectingMoveTile = false;
			combat_justMoved = true;
			clearAllContainerUIs(false);
			clearPreparedAction();
		}
		private void showMovementTiles(string actorID)
		{
			Actor a = ZoneManager.I.getActor(actorID);
			if (a == null) return;
			// The tile selector jumps to the actor only when selection begins, not on repeat
			// calls.
			if (!selectingMoveTile) Game1.camera.tileSelectorPosition = a.positionTC;
			if (ZoneManager.I.combatMode)
			{
				if (Game1.currentGameState.getGlobalVar("turnsTaken") <= 1) if (!ControlsManager.I.lastInteractionWasPad) if (!selectingMoveTile) assignOverlayText("Left-click to select a tile.<bg=fbg>", 0, 0f, 300f, true, false, true, true);

				// The overlay is cleared and the variable advanced once the right-click tutorial
				// value equals 1.
				if (Game1.currentGameState.getGlobalVar("rightClickTutorial") == 1)
				{
					Game1.currentGameState.modGlobalVar("rightClickTutorial", 1);
					assignOverlayText("", 0, 0f, 0f, false, false, true, true);
				}

				revertToOriginalFacingIfNeeded(a);
				facingArrowWindow.visible = false;
			}

			selectingMoveTile = true;
			// Facing is snapped to the nearest allowed rotation before highlighting.
			a.facingRot = getNearestRot(a.facingRot);
			turnOrder_assignPointer("");
            Game1.camera.tileHighlightsGreen.Clear();
            Game1.camera.tileHighlightsGreenArrowBG.Clear();
            Game1.camera.tileHighlightsRed.Clear();
            Game1.camera.tileHighlightsRedArrowBG.Clear();
            Game1.camera.tileHighlightsWhite.Clear();
            Game1.camera.tileHighlightsWhiteArrowBG.Clear();
			actionIconsToDraw.Clear();
			actionIconsToDraw_tc.Clear();
			Game1.camera.tileHighlightsBlue.Clear();
			// Blue marks reachable tiles. The arrow highlight lists are not cleared here, unlike
			// in `clearMovementTiles`.
			Game1.camera.tileHighlightsBlue.AddRange(ZoneManager.I.getActorMovementTC(a));
			facingArrowWindow.visible = false;

			// Action AoE visualization as well.
			if (ZoneManager.I.combatMode)
			{
				if (a.isControllable())
				{
					// Mounting
					if (a.movementAoE.maxRange > 0 && Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding)
					{
						// A copy of the movement area is reduced to range 1, ignores cost and
						// allows selecting actors. Adjacent mountable actors are added to blue so
						// mounting counts as a move.
						AreaOfEffect temp = new AreaOfEffect(a.movementAoE);
						temp.canSelectActors = true;
						temp.maxRange = 1;
						temp.ignoreMovementCost = true;
						List<TileCoord> ableMount = ZoneManager.I.getTilesInAoE(actorID, temp, a.positionTC, a.facingRot);

						foreach (TileCoord tc in ableMount) if (!Game1.camera.tileHighlightsBlue.Contains(tc))
						{
							Actor tcTest = ZoneManager.I.getActorAt(tc);
							if (tcTest != null) if (tcTest.canBeMounted()) Game1.camera.tileHighlightsBlue.Add(tc);
						}
					}

					// Actions
					foreach (ActTimer actTmr in ZoneManager.I.z.actTimers)
					{
						// For each pending action with a caster, white highlights are added per
						// target tile. An icon is recorded only for targets that produced at least
						// one highlight.
						if (actTmr.actionToBeExecuted != null && actTmr.actionToBeExecuted.caster != null)
						{
							string selectedActor = "";
							if (selectedActor != null) selectedActor = actTmr.actionToBeExecuted.caster.ID;


							// Get the Actions' effected tiles' AvAffecters
							foreach (TileCoord tc in actTmr.actionToBeExecuted.target)
							{
								List<TileCoord> highlightsWhite = new List<TileCoord>();
								List<TileCoordAndRot> highlightsWhite_arrowBG = new List<TileCoordAndRot>();
								highlightAvAffecters(ref highlightsWhite, ref highlightsWhite_arrowBG, ref Game1.camera.tileHighlightsArrow, selectedActor, actTmr.actionToBeExecuted.action, tc);

								Game1.camera.tileHighlightsWhite.AddRange(highlightsWhite);
								Game1.camera.tileHighlightsWhiteArrowBG.AddRange(highlightsWhite_arrowBG);

								if (highlightsWhite.Count > 0)
								{
									actionIconsToDraw.Add(actTmr.actionToBeExecuted.action);
									actionIconsToDraw_tc.Add(tc);
								}
							}
						}
						// Item time ups
						else if (actTmr.itemTimed != null)
						{
							// Only item timers that expire within this actor's action time are
							// shown.
							if (actTmr.getTimeLeft() > a.getActorValue("actTime")) continue;

							ElementReaction elRec = Data.itemTypes_array[actTmr.itemTimed.IDnum].getReactionTo(Element.timerUp);
							if (elRec != null)
							{
								string action = elRec.action;
								if (action != "")
								{
									// Get the Items' effected tiles' AvAffecters
									List<TileCoord> highlightsWhite = new List<TileCoord>();
									List<TileCoordAndRot> highlightsWhite_arrowBG = new List<TileCoordAndRot>();
									highlightAvAffecters(ref highlightsWhite, ref highlightsWhite_arrowBG, ref Game1.camera.tileHighlightsArrow, "", action, actTmr.itemTC);

									Game1.camera.tileHighlightsWhite.AddRange(highlightsWhite);
									Game1.camera.tileHighlightsWhiteArrowBG.AddRange(highlightsWhite_arrowBG);

									// Items also need an action icon before one is drawn.
									if (highlightsWhite.Count > 0) if (Data.actions[action].icon != "")
										{
											actionIconsToDraw.Add(action);
											actionIconsToDraw_tc.Add(actTmr.itemTC);
										}
								}
							}
						}
					}
				}
			}
		}
		void clearMovementTiles()
		{
			// Unlike `showMovementTiles`, this also clears arrows and the selected path, and it
			// ends tile selection.
			Game1.camera.tileSelectorVisible = false;
			turnOrder_assignPointer("");
			Game1.camera.tileHighlightsGreen.Clear();
			Game1.camera.tileHighlightsGreenArrowBG.Clear();
			Game1.camera.tileHighlightsRed.Clear();
			Game1.camera.tileHighlightsRedArrowBG.Clear();
			Game1.camera.tileHighlightsWhite.Clear();
			Game1.camera.tileHighlightsWhiteArrowBG.Clear();
			actionIconsToDraw.Clear();
			actionIconsToDraw_tc.Clear();
			Game1.camera.tileHighlightsBlue.Clear();
            Game1.camera.tileHighlightsArrow.Clear();
            Game1.camera.tileHighlightsArrowFaint.Clear();
			selectedPath.Clear();
			selectingMoveTile = false;
		}
		private void undoMovement(string actorID)
		{
			// Undo is refused while an actor or items are held.
			if (heldActor != null || heldItems.numOfItem() > 0) return;

			Actor a = ZoneManager.I.getActor(actorID);
			if (a == null) return;
			// `NegativeOne` means no move was recorded this turn. Being back on the start tile
			// also means there is nothing to undo.
			if (a.state.positionBeforeMoving == TileCoord.NegativeOne) return;
			if (a.state.positionBeforeMoving == a.positionTC) return;

			// Undo mounting change.
			a.dismount();
			// After dismounting, the actor remounts a mountable actor that stands on the start
			// tile, rather than ending up beside it.
			Actor ob = ZoneManager.I.getActorAt(a.state.positionBeforeMoving);

			// Try not to move out from under an actor when undoing a move.
			if (ob != null) if (ob.ID != a.ID) if (Data.actorTypes_array[ob.actorTypeIDnum].canBeMounted)
			a.mount(ob);
			clearPreparedAction();

			ZoneManager.I.currentTurnMoved = false;
			TileCoord previous = a.positionTC;
			a.positionTC = a.state.positionBeforeMoving;
			a.movement = Vector2.Zero;
			a.movementInputs = Vector2.Zero;
			a.destination = -Vector2.One;
			a.state.path.Clear();
			// -360 marks an unset facing, and `NegativeOne` clears the undo record, so a second
			// undo does nothing.
			a.state.facingRotAfterFinishedMoving = -360;
			a.facingRot = a.state.facingRotBeforeMoving;
			a.state.facingRotBeforeMoving = -360;
			a.state.positionBeforeMoving = TileCoord.NegativeOne;
			a.state.mountedOnBeforeMoving = a.mountedOn;
			// `previous` was captured before the position was overwritten, so the tile left behind
			// is the one notified.
			ZoneManager.I.actor_leaveTile(a, previous);

			if (a.mountedBy != "")
			{
				Actor m = ZoneManager.I.getActor(a.mountedBy);
				// A rider goes back with its mount.
				m.position = a.position;
			}

			combatCommands_moveButton.disabled = false;
			combat_justMoved = false;
			tilesMovedThisTurn = 0;
			clearMovementTiles();
			a.react(undoMove, "", a);
			// The short timer is scheduled under the move button's name after the button is
			// re-enabled.
			UIManager.I.timer(0.15f, "moveButton_lm");
			combatCommandsWindow.uiPartsDict["undoMoveButton"].visible = false;
		}
		private void undoZoneTerrainChange()
		{
			// Pops the newest entry from three parallel lists, which must stay the same length.
			// Height is restored before the terrain type.
			if (recentlyChangedTiles.Count > 0)
			{
				TileCoord tc = new TileCoord(recentlyChangedTiles[recentlyChangedTiles.Count - 1].X, recentlyChangedTiles[recentlyChangedTiles.Count - 1].Y);
				ZoneManager.I.getTile(tc).height = recentlyChangedTileHeights[recentlyChangedTileHeights.Count - 1];
				ZoneManager.I.changeTileToNewTerrainType(tc.X, tc.Y, ZoneManager.I.z, recentlyChangedTileIDs[recentlyChangedTileIDs.Count - 1], true, true, false);
				recentlyChangedTiles.RemoveAt(recentlyChangedTiles.Count - 1);
				recentlyChangedTileIDs.RemoveAt(recentlyChangedTileIDs.Count - 1);
				recentlyChangedTileHeights.RemoveAt(recentlyChangedTileHeights.Count - 1);
			}

			// Update the minimap
			refreshMinimap(-1, 0, false);
		}
		public void clearInputs()
		{
			lastPlayerMovementInput = Vector2.Zero;
			// Drops the buffered, remembered and autopilot input, ends boost, and clears the
			// follow trail.
			playerActorMoveInputsBuffer = Vector2.Zero;
			playerActor_autoMoveMode = false;
			playerAutopilot.Clear();
			UIManager.I.cancelTimer("changePlayerActor");
			playerActorPathWalked.Clear();
		}
		public void newZoneLoaded(bool loadingASave)
		{
			// UI is rebuilt first, and interaction is blocked for at least 0.1 s.
			setupUI();
			delay_preventInteraction = Math.Max(delay_preventInteraction, 0.1f);
			recentlyChangedTiles.Clear();
			recentlyChangedTileIDs.Clear();
            refreshUIKeybindingInfo();
			Game1.camera.clearTileHighlightsOfID("");
			clearAllContainerUIs(false);
			clearPreparedAction();
            pointButtonCursorAt();
			hideSmallTabWindows();
			refreshTravelInfoWindow();
			refreshSideStash();
			playerAutopilot.Clear();
			currentActorTalkingTo = "";

            if (ZoneManager.I.getPlayer() != null)
            {
            // The player's tile is recorded so the first step in the zone counts as a new tile,
            // and any leftover boost is removed.
            playerPreviousPosition = ZoneManager.I.getPlayer().positionTC;
            ZoneManager.I.getPlayer().removeAVEffect("boost");
            }
			// Runs after the player's position is read, and also clears the follow trail.
			clearInputs();
			if (loadingASave) close_fleetWindow();

			if (!currentGameState.isActorInParty(classWindow_actorID)) reassign_classWindow("", "");

            if (currentMode != InputManager.gameMode.chargen)
            {
                charEdit1.visible = false;
                // `charEdit2` is the only one checked for null; the other two are hidden with it.
                if (charEdit2 != null)
                {charEdit2.visible = false; charEdit3.visible = false; charEdit4.visible = false;}
                charEditWindow.visible = false;
            }

			if (!_hideQuickslots) if (currentMode == InputManager.gameMode.overseer) { travelCommandsWindow.visible = true; }

			assignOverlayText("", 0, 0f, 0f, false, false, true, true);
			assignFavoredHand("");
			refreshTravelUI_everyFrame();
			refreshMiscUI_everyFrame();

			// The two refreshes are staggered 0.01 s apart so the travel-mode refresh runs first.
			UIManager.I.timer(0.15f, "refreshTravelMode");
			UIManager.I.timer(0.16f, "reassign_charStatsWindow", "", -1, currentGameState.playerActorID);

			buildTerrain_selectWindow.uiPartsDict["sizeX"].text = ZoneManager.I.z.sizeX.ToString();
			buildTerrain_selectWindow.uiPartsDict["sizeY"].text = ZoneManager.I.z.sizeY.ToString();
			UIManager.I.damageNumbers.Clear();
			refreshMinimap(-1, 0, true);
			// Set last, after every reset above.
			loading = false;
		}
	}
}
