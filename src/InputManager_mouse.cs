/*
 * Drives the mouse and the "button cursor", a virtual pointer that moves between UI parts by
 * direction and snaps into container item grids, and gives one mouse handler per game state:
 * travel, combat, dialog, console and overseer. The handlers share InputManager fields:
 * buttonCursorAt, buttonCursor_button, buttonCursorMode and buttonCursor_itemMode for the cursor,
 * and tcMouse, heldItems, heldActor and examineMode for the world. tcMouse, the tile under the
 * mouse, is set by handleMouseInput_All and handleMouseInput_console. The travel, combat and
 * overseer handlers read it without setting it. The pointButtonCursorAt overloads are the single
 * place where the cursor is placed, switched to item mode, or switched off.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region Methods

        /// <summary>
        /// Looks in three places, in order: the part's explicit neighbour map for this direction,
        /// then its per-direction action map, then a nearest-button search. Directions are matched
        /// by exact equality, so a caller must pass unit vectors such as (0,1) for down.
        /// </summary>
        private UI.UIPart buttonCursor_getButtonToPointAt(Vector2 direction, bool executeActionsAlso = true)
        {
            foreach (Vector2 dir in buttonCursor_button.buttonCursor_changeToUIPartOnThisDirection.Keys)
                if (dir == direction)
                {
                    // A direction that is mapped to null or to a hidden part blocks movement. It
                    // returns null and does not fall back to the nearest-button search.
                    if (buttonCursor_button.buttonCursor_changeToUIPartOnThisDirection[dir] == null || !buttonCursor_button.buttonCursor_changeToUIPartOnThisDirection[dir].visible)
                        return null;
                    return buttonCursor_button.buttonCursor_changeToUIPartOnThisDirection[dir];
                }
            foreach (Vector2 dir in buttonCursor_button.buttonCursor_actionOnThisDirection.Keys)
                if (dir == direction)
                {
                    // A direction whose action command is handled keeps the cursor on the current
                    // button. If the command is not handled, the search goes on to the
                    // nearest-button fallback.
                    if (handleUIPartInput_command(buttonCursor_button.buttonCursor_actionOnThisDirection[dir], buttonCursor_button.name, -1f, "", -1f))
                        return buttonCursor_button;
                }
            // buttonCursorAt is passed by ref, so the search can move the cursor position as well
            // as returning the part. The search is limited to buttonCursor_restrictToWindow when
            // that is set.
            UI.UIPart nearestButton = UI.UIManager.I.getNearestButton(ref buttonCursorAt, direction, true, false, buttonCursor_restrictToWindow, 99999f);
            return nearestButton;
        }

        /// <summary>
        /// True when the cursor sits on a part whose name starts with "abil", or when any items are
        /// held; false otherwise.
        /// </summary>
        private bool shouldAbilSelectGoToAbils()
        {
            if (buttonCursor_button != null && buttonCursor_button.name.StartsWith("abil"))
                return true;
            else if (heldItems.numOfItem() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the first visible container whose bounds strictly contain buttonCursorAt. A
        /// point exactly on an edge does not count. When containers overlap, their order in
        /// containerUIs decides which one wins. Returns null when none matches.
        /// </summary>
        private UI.ContainerUI getButtonCursorContainerUI()
        {
            foreach (UI.ContainerUI cont in containerUIs)
            {
                if (!cont.visible)
                    continue;
                if (buttonCursorAt.X > cont.position.X && buttonCursorAt.X < cont.position.X + cont.size.X)
                    if (buttonCursorAt.Y > cont.position.Y && buttonCursorAt.Y < cont.position.Y + cont.size.Y)
                        return cont;
            }
            return null;
        }

        /// <summary>
        /// A direction of -1 means up. Any other value is treated as down for the held-command
        /// bookkeeping, but the raw value is still used for the scroll and for the move vector.
        /// </summary>
        private void tryButtonCursorUpOrDownGridCrap(int direction, UI.UIGrid withinThisGrid, ref UI.UIPart pointNewButton)
        {
            string command = "down";
            if (direction == -1)
                command = "up";
            // Removes one repeat interval from the command's held time for this step. A successful
            // scroll below adds two back, so the net change after a scroll is one interval added.
            ControlsManager.I.commandHeld[command] -= controlRepeatTimePerAction;
            bool moveToNextButton = true;
            if (withinThisGrid != null)
            {
                if (withinThisGrid.canScrollWithButtonCursor)
                {
                    // Both rows negate getRowOfPos. For example, if getRowOfPos(size.Y) is -3,
                    // lastRow is 2, and the cursor row is compared against 0 and 2.
                    int row = -withinThisGrid.getRowOfPos(buttonCursorAt.Y - withinThisGrid.lastScreenPos.Y);
                    int firstRow = 0;
                    int lastRow = -withinThisGrid.getRowOfPos(withinThisGrid.size.Y) - 1;
                    // The grid scrolls only when the cursor is on the first row moving up or on
                    // the last row moving down. If scroll returns false, moveToNextButton stays
                    // true and the cursor moves normally instead.
                    if ((row <= firstRow && direction == -1) || (row >= lastRow && direction == 1))
                        if (withinThisGrid.scroll(-direction * withinThisGrid.scrollWithButtonCursorRowsPerScroll))
                        {
                            ControlsManager.I.commandHeld[command] += controlRepeatTimePerAction * 2;
                            if (getButtonCursorContainerUI() != null)
                            {
                                // After the content has scrolled, the cursor is shifted one cell
                                // height, plus the border, plus 32 pixels against the move
                                // direction. The item-mode tile is then re-synced, and the cursor
                                // snaps to the nearest slot rather than to slot 0.
                                buttonCursorAt += -direction * new Vector2(0, withinThisGrid.cellSize.Y + withinThisGrid.cellBorderSize.Y + 32);
                                buttonCursorAt_itemMode = Game1.camera.getTileCoordAtScreenPosition(buttonCursorAt, false);
                                pointButtonCursorAtContainerUI(getButtonCursorContainerUI(), true, false);
                            }
                            moveToNextButton = false;
                        }
                }
            }
            // Reached when no grid scroll happened, including when withinThisGrid is null. This is
            // a plain directional move.
            if (moveToNextButton)
                pointNewButton = buttonCursor_getButtonToPointAt(new Vector2(0, direction), true);
        }

        /// <summary>
        /// Places the cursor on a named part of a window, or on the part nearest the window's
        /// corner when buttonName is empty. It does nothing if the button cursor is disabled or the
        /// window is null.
        /// </summary>
        private void pointButtonCursorAt(UI.Window w, string buttonName = "", bool restrictToWindow = true)
        {
            if (!Globals.enableButtonCursor)
                return;
            if (w == null)
                return;
            buttonCursor_restrictToWindow = null;
            if (restrictToWindow)
                buttonCursor_restrictToWindow = w;
            // Stores the button that was active before this call, before buttonCursor_button is
            // replaced.
            buttonCursor_button_lastRestrictedWindow = buttonCursor_button;
            if (buttonName == "")
            {
                // The position is copied into a local because getNearestButton takes it by ref and
                // may change it.
                Vector2 windowPos = w.position;
                buttonCursor_button = UI.UIManager.I.getNearestButton(ref windowPos, Vector2.One, true, false, null, 99999f);
            }
            else
                buttonCursor_button = UI.UIManager.I.getUIPart(w.uiPartsDict, buttonName);
            buttonCursorMode = true;
            buttonCursor_itemMode = false;
            // The cursor is placed at the window position plus the named part's offset, and the
            // part's own cursor offset is added only when a part was found.
            buttonCursorAt = w.position + UI.UIManager.I.getUIPartPosition(w.uiPartsDict, buttonName);
            if (buttonCursor_button != null)
                buttonCursorAt += buttonCursor_button.buttonCursorOffset;
            // Marks the button as hovered, so the UI treats it as under the mouse.
            ControlsManager.I.UIPartMouseHover = buttonCursor_button;
            buttonCursor_button_onUsePressed = null;
        }

        /// <summary>
        /// Overload for a known part. The button must be non-null, because it is dereferenced.
        /// Unlike the name overload, this one does not record
        /// buttonCursor_button_lastRestrictedWindow.
        /// </summary>
        private void pointButtonCursorAt(UI.Window w, UI.UIPart button, bool restrictToWindow = true)
        {
            if (!Globals.enableButtonCursor)
                return;
            buttonCursor_restrictToWindow = null;
            if (restrictToWindow)
                buttonCursor_restrictToWindow = w;
            buttonCursorMode = true;
            buttonCursor_itemMode = false;
            buttonCursor_button = button;
            // The position comes from where the part was last drawn. A result of exactly (0,0) is
            // replaced by (-999,-999), which lies off screen.
            buttonCursorAt = button.lastScreenPos + button.buttonCursorOffset;
            if (buttonCursorAt == Vector2.Zero)
                buttonCursorAt = -Vector2.One * 999;
            ControlsManager.I.UIPartMouseHover = buttonCursor_button;
            buttonCursor_button_onUsePressed = null;
        }

        /// <summary>
        /// Turns button-cursor mode off and clears the selected button, the pending use button and
        /// the window restriction. buttonCursorAt and buttonCursor_itemMode are left as they were.
        /// </summary>
        private void pointButtonCursorAt()
        {
            drawButtonCursor_prevFrame = false;
            buttonCursorMode = false;
            buttonCursor_button = null;
            buttonCursor_button_onUsePressed = null;
            buttonCursor_restrictToWindow = null;
        }

        private void pointButtonCursorAt(TileCoord tc)
        {
            // Clears the button state first, then switches into item mode on the tile.
            // buttonCursorAt becomes that tile's screen position.
            pointButtonCursorAt();
            buttonCursor_itemMode = true;
            buttonCursorAt_itemMode = tc;
            buttonCursorAt = Game1.camera.getScreenPositionAtTileCoord(buttonCursorAt_itemMode, true, true);
        }

        /// <summary>
        /// Snaps a screen position to the top-left of the container slot it falls in. The first
        /// slot lies at the container position, plus the items-grid offset, plus one tile. X is
        /// first clamped to no less than the container's left edge.
        /// </summary>
        private Vector2 getButtonCursorNearestScreenPosForContainerUI(UI.ContainerUI cont, Vector2 bCAt, bool itemSlot1)
        {
            Vector2 firstSlotPos = cont.position + Globals.POSITION_CONTAINERUI_ITEMS_GRID_OFFSET + Game1.tileVector2;
            if (itemSlot1)
                return firstSlotPos;
            bCAt.X = Math.Max(bCAt.X, cont.position.X);
            Vector2 offset = bCAt - firstSlotPos;
            float cellSize = Game1.tileVector2.Y;
            // With a cell size of 32 and an offset of (70,40), grid mode snaps to (64,32) and list
            // mode to (0,32). The int cast truncates toward zero, so an offset of -10 snaps to 0.
            if (cont.listMode)
            {
                offset.X = 0;
                int row = (int)(offset.Y / cellSize);
                offset.Y = row * cellSize;
            }
            else
            {
                int column = (int)(offset.X / cellSize);
                offset.X = column * cellSize;
                int row = (int)(offset.Y / cellSize);
                offset.Y = row * cellSize;
            }
            return firstSlotPos + offset;
        }

        /// <summary>
        /// Acts only when the button cursor is enabled and either cursor mode is off or the caller
        /// forces it. It first points at the slot named container name + "_0".
        /// </summary>
        private void pointButtonCursorAtContainerUI(UI.ContainerUI cont, bool actuallyDoITRegardlessOfButtonCursorMode = false, bool pointAtSlot1 = true)
        {
            if (cont == null)
                return;
            if (Globals.enableButtonCursor)
            {
                if (!buttonCursorMode || actuallyDoITRegardlessOfButtonCursorMode)
                {
                    Vector2 prevButtonCursorAt = buttonCursorAt;
                    // Each accepted part moves buttonCursorAt, so every later candidate must be
                    // closer than the best found so far. The loop therefore ends on the visible
                    // pointer nearest the old position.
                    pointButtonCursorAt(cont, cont.name + "_0", true);
                    // Without pointAtSlot1 the cursor goes on to the slot nearest where it was.
                    if (!pointAtSlot1)
                        foreach (UI.UIPart p in cont.uiParts)
                            if (p is UI.UIPointer && p.visible && Vector2.Distance(p.lastScreenPos, prevButtonCursorAt) < Vector2.Distance(buttonCursorAt, prevButtonCursorAt))
                                pointButtonCursorAt(cont, p, true);
                    // When "use" is still held at the moment of pointing,
                    // buttonCursor_disableUntilNextUseRelease is set.
                    if (ControlsManager.I.commandHeld["use"] > 0)
                        buttonCursor_disableUntilNextUseRelease = true;
                }
            }
        }

        /// <summary>
        /// Runs the mouse work shared by every state. It returns false, before tcMouse is
        /// refreshed, when the mouse is outside the game screen, so tcMouse keeps its previous
        /// tile. Otherwise it returns true.
        /// </summary>
        private bool handleMouseInput_All()
        {
            if (!Game1.screenRectangle.Contains((int)ControlsManager.I.mousePos().X, (int)ControlsManager.I.mousePos().Y))
                return false; // break if the mouse is outside the game's screen
            tcMouse = Game1.camera.getTileCoordAtScreenPosition(ControlsManager.I.mousePos(),false);
            // The closed-hand cursor is shown whenever items, an actor or a texture are held. The
            // main cursor is restored only when no window is being interacted with.
            if (heldItems.numOfItem() > 0 || heldActor != null || heldTexture != "")
                Game1.setCursor("handClosed", 2);
            else if (!windowInteracted)
                Game1.setCursor("main", 0);
            // A click outside the confirm window closes it only when all of the following hold:
            // the click is outside, closing is allowed, the key shortcut is enabled, and no close
            // action is pending.
            if (confirmWindow.visible)
                if (windowInteracted && !UI.UIManager.I.isMouseOverWindow(confirmWindow))
                    if (ControlsManager.I.commandPressed["lm"] || ControlsManager.I.commandPressed["rm"])
                        if (canCloseConfirmWindow)
                            if (confirmWindow_keyShortcutEnabled && actionToUseOnConfirmationWindowClosed=="")
                                confirmWindow.visible = false;
            if (minimapWindow.visible)
                if (UI.UIManager.I.isMouseOverWindow(minimapWindow))
                {
                    if (ControlsManager.I.scrollWheelChange > 0)
                    {
                        // Zooming keeps the point under the mouse fixed: position = mouse -
                        // (newSize / oldSize) * (mouse - oldPosition). For example, a window at
                        // (100,100) with the mouse at (200,200) that grows from 200 to 250 ends at
                        // 200 - 1.25*100 = 75.
                        Vector2 mouseMinusMinimapWindowPos = ControlsManager.I.mousePos() - minimapWindow.position;
                        Vector2 prevSize = minimapWindow.size;
                        refreshMinimap(-1, 0.25f);
                        SoundManager.I.playSound("sfx_ui_click", 1f, 0.3f, 0, false);
                        Vector2 fractionOfAfterMinusBeforeSizes = minimapWindow.size / prevSize;
                        minimapWindow.position = ControlsManager.I.mousePos()-fractionOfAfterMinusBeforeSizes*mouseMinusMinimapWindowPos;
                    }
                    else if (ControlsManager.I.scrollWheelChange < 0)
                    {
                        Vector2 mouseMinusMinimapWindowPos = ControlsManager.I.mousePos() - minimapWindow.position;
                        Vector2 prevSize = minimapWindow.size;
                        refreshMinimap(-1, -0.25f);
                        SoundManager.I.playSound("sfx_ui_click", 1f,-0.3f, 0,false);
                        Vector2 fractionOfAfterMinusBeforeSizes = minimapWindow.size / prevSize;
                        minimapWindow.position = ControlsManager.I.mousePos() - fractionOfAfterMinusBeforeSizes*mouseMinusMinimapWindowPos;
                    }
                }
            // Releasing the left button drops a held texture.
            if (heldTexture != "")
                if (ControlsManager.I.commandReleased["lm"])
                {
                    clearHeldValue();
                }
            
            return true;
        }

        /// <summary>
        /// Console-state mouse handling. It refreshes tcMouse and shows it in the debug messages.
        /// </summary>
        private void handleMouseInput_console()
        {
            tcMouse = Game1.camera.getTileCoordAtScreenPosition(ControlsManager.I.mousePos(),false);
            // Redrawn every frame, so it is written without holding the shared 10 s timer: the
            // console's answers still clear.
            Game1.debugMessages["mouseTC"] = tcMouse.ToString();
            Actor actor= ZoneManager.I.getActor(Game1.currentGameState.playerActorID,false,false,false,false);
            if (ControlsManager.I.scrollWheelChange != 0)
            {
                // The wheel scrolls the debug text, and Y is capped at 0, so it can only be
                // scrolled back up to the start. For example, Y = -10 with a wheel change of 30
                // gives 20, which is then capped to 0.
                Game1.debugMessagePos.Y += ControlsManager.I.scrollWheelChange * 1f;
                Game1.debugMessagePos.Y = Math.Min(Game1.debugMessagePos.Y, 0);
            }
        }

        /// <summary>
        /// Travel-state mouse handling, in this order: the examine magnifier, left-button clicks
        /// and drags, then right-button walking. Right-button walking turns the mouse direction
        /// into one of eight movement inputs.
        /// </summary>
        private void handleMouseInput_travel(float elapsedTime, Actor playerActor)
        {
            #region get tc
            if (examineMode)
            {
                bool drawGlassEvenIfOutside = true;
                // In item mode the cursor follows a tile instead of the mouse, so the magnifier is
                // not drawn and the system cursor is not hidden.
                if (!buttonCursor_itemMode)
                {
                    drawExamineGlassAt = ControlsManager.I.mousePos();

                    drawOrderTexture doBigGlass = new drawOrderTexture("ui_magnify", drawExamineGlassAt,
                        null, Color.White, 0, new Vector2(25, 25), 2f, SpriteEffects.None, 0.00001f);
                    // The magnifier is queued for the no-darkness draw list every frame while
                    // examineMode is on. It is then hidden behind cursor "none".
                    Game1.drawQueueIgnoreDarkness.Add(doBigGlass);

                    Game1.setCursor("none", 5);
                }
            }
            #endregion get tc
            #region player input clicks toolbelt and action mode manipulation
            if (!windowInteracted)
            {
                // When an action is selected, the whole handler returns, including mouse walking.
                if (mouse_actionSelect(playerActor)) return;
                #region left mouse stuff
                bool shouldReturn = false;
                // An actor drag is tried before an item drag. When either handles the input,
                // shouldReturn only clears examineMode, and the method goes on to mouse walking.
                if (!buttonCursor_itemMode)
                    if (!mouse_actorDragAndDrop(playerActor.positionTC, false, ControlsManager.I.mousePos()))
                        if (!mouse_itemDragAndDrop(playerActor.positionTC, ControlsManager.I.mousePos()))
                        {
                            if (heldItems.numOfItem() == 0)
                            {
                                if (ControlsManager.I.commandHeld["lm"] > 0)
                                {
                                    foreach (Actor a in Game1.currentGameState.partyActors)
                                    {
                                        // Only idle party members turn to face the held mouse: no
                                        // movement, no movement input, not busy, and no pending
                                        // click mode. A member standing on the mouse tile is
                                        // skipped.
                                        if (a.movement == Vector2.Zero && a.movementInputs == Vector2.Zero && a.state.busyTimer <= 0 && lastClickMode == "")
                                        {
                                            if (tcMouse != null && a.positionTC != tcMouse)
                                            {
                                                double rot = ZoneManager.I.getAngleBetweenVector2s(new Vector2(tcMouse.X, tcMouse.Y), a.position);
                                                a.facingRot = (float)rot;
                                            }
                                        }
                                    }
                                    lastPlayerMovementInput = Vector2.Zero;
                                }
                            }
                        }
                        else shouldReturn = true;
                    else shouldReturn = true;
                if (shouldReturn)
                {
                    examineMode = false;
                }
                #endregion left mouse stuff
            }
            #region mouse walking
            // While an actor is held, walking is skipped, and so is the examine reset at the end.
            if (heldActor != null)
                return;
            // Mouse walking starts only on a right press made outside any window. Once started, it
            // keeps going while the right button is held, and it stops on release.
            if (!windowInteracted && ControlsManager.I.commandPressed["rm"])
                usingMouseToMove = true;
            if (ControlsManager.I.commandPressed["rm"])
            {
                // A right press on the player's own tile waits instead of moving.
                if (tcMouse == playerActor.positionTC)
                    wait_travelMode();
            }
            if (usingMouseToMove)
                if (ControlsManager.I.commandHeld["rm"] > 0)
                {
                    // Bail early
                    if (playerActor.state.busyTimer > 0)
                    {
                        return;
                    }
                    string cursorName = "move_";
                    bool proceedWithOneTileMove = true;
                    // No step is taken toward the player's own tile. A boat also takes no step
                    // toward a tile within 1.5 AoE-style tiles; it tries to enter the location
                    // there instead.
                    if (tcMouse == playerActor.positionTC)
                        proceedWithOneTileMove = false;
                    if (Data.actorTypes_array[playerActor.actorTypeIDnum].iAmABoat)
                        if (tcMouse.distanceInTilesAoEStyle(playerActor.positionTC) <= 1.5f)
                            proceedWithOneTileMove = false;
                    if (proceedWithOneTileMove)
                    {
                        float prevFacingRot = playerActor.facingRot;
                        // The angle is measured from the player's tile centre (position plus half
                        // a tile) to the tile position under the mouse.
                        float rot = (float)ZoneManager.I.getAngleBetweenVector2s(Game1.camera.getTileVector2AtScreenPosition(ControlsManager.I.mousePos()), playerActor.position + Game1.Vector2half);
                        // The angle is truncated to a multiple of 5, then shifted into [0,360).
                        // For example, -47 becomes -45, then 315; and 123.4 becomes 120.
                        rot -= rot % 5;
                        rot += 360;
                        rot = rot % 360;
                        int obstacleSlideDegrees = 30;
                        // The sectors overlap by 30 degrees: E is 300-60, S is 30-150, W is
                        // 120-240 and N is 210-330. The overlaps give diagonals. Because this is
                        // an else-if chain, only the first matching sector's neighbour is tested
                        // for blocking.
                        if (rot >= 300 || rot <= 60)
                        {
                            if (!ZoneManager.I.isTileOccupiable(playerActor, playerActor.positionTC + TileCoord.XOne))
                            {
                                // If the east tile is blocked, the angle is pushed 30 degrees away
                                // from east. For example, 40 becomes 70, which lies only in S, so
                                // the move becomes straight south. Angles of 350 and above are
                                // left unchanged.
                                if (rot > 10 && rot <= 60)
                                    rot += obstacleSlideDegrees;
                                else if (rot < 350)
                                    rot -= obstacleSlideDegrees;
                            }
                        }
                        else if (rot >= 120 && rot <= 240)
                        {
                            // Blocked west: angles above 190 gain 30 and angles below 170 lose 30.
                            // Angles from 170 to 190 are left pointing into the wall.
                            if (!ZoneManager.I.isTileOccupiable(playerActor, playerActor.positionTC - TileCoord.XOne))
                                if (rot > 190)
                                    rot += obstacleSlideDegrees;
                                else if (rot < 170)
                                    rot -= obstacleSlideDegrees;
                        }
                        else if (rot >= 30 && rot <= 150)
                        {
                            // Blocked south (Y+1): the same 30 degree slide applies, with 80 to
                            // 100 left unchanged.
                            if (!ZoneManager.I.isTileOccupiable(playerActor, playerActor.positionTC + TileCoord.YOne))
                                if (rot > 100)
                                    rot += obstacleSlideDegrees;
                                else if (rot < 80)
                                    rot -= obstacleSlideDegrees;
                        }
                        else if (rot >= 210 && rot <= 330)
                        {
                            // Blocked north (Y-1): the same slide applies, with 260 to 280 left
                            // unchanged.
                            if (!ZoneManager.I.isTileOccupiable(playerActor, playerActor.positionTC - TileCoord.YOne))
                                if (rot > 280)
                                    rot += obstacleSlideDegrees;
                                else if (rot < 260)
                                    rot -= obstacleSlideDegrees;
                        }
                    // The four sectors together cover the whole circle. Each one sets one axis of
                    // movementInputs, so an angle in an overlap sets both axes.
                    if (rot >= 300 || rot <= 60) playerActor.movementInputs.X = 1;
                    if (rot >= 120 && rot <= 240) playerActor.movementInputs.X = -1;
                    if (rot >= 30 && rot <= 150) playerActor.movementInputs.Y = 1;
                    if (rot >= 210 && rot <= 330) playerActor.movementInputs.Y = -1;
                        if (playerActor.movementInputs != Vector2.Zero)
                            lastPlayerMovementInput = playerActor.movementInputs;
                        // In auto-move mode, a right press or release within one tile of the
                        // player ends auto-move. It also resets the moving time and removes the
                        // boost effect and its timer.
                        if (playerActor_autoMoveMode)
                            if (ControlsManager.I.commandPressed["rm"] || ControlsManager.I.commandReleased["rm"])
                                if (tcMouse.distanceInTiles(playerActor.positionTC) <= 1)
                                {
                                    playerTimeMoving = 0;
                                    playerActor_autoMoveMode = false;
                                    
                                    UI.UIManager.I.cancelTimer("boostFx");
                                    playerActor.removeAVEffect("boost");
                                }
                        // Facing is not changed while the player's tile holds an item with the
                        // climb animation property.
                        if (!ZoneManager.I.z.getTileAt(playerActor.ID).hasAnyItemsWithProperty(ItemType.specialProperty.climbAnim))
                            playerActor.facingRot = (float)rot;
                            
                        // The cursor name gets N or S first, then E or W. For example, 45 degrees
                        // gives "move_SE".
                        if (rot >= 30 && rot <= 150) cursorName += "S";
                        if (rot >= 210 && rot <= 330) cursorName += "N";
                        if (rot >= 300 || rot <= 60) cursorName += "E";
                        if (rot >= 120 && rot <= 240) cursorName += "W";
                    }
                    else
                    {
                        // With no directional step, an adjacent mouse tile (within 1.5 AoE-style
                        // tiles) is tried as a location to enter.
                        if (tcMouse.distanceInTilesAoEStyle(playerActor.positionTC) <= 1.5f)
                            ZoneManager.I.actorMove_tryEnteringLocation(playerActor, tcMouse);
                    }
                    // When no direction was added, "move_" stays bare, and the last movement input
                    // is cleared.
                    Game1.setCursor(cursorName, 1);
                    if (cursorName == "move_")
                        lastPlayerMovementInput = Vector2.Zero;
                }
                else
                    usingMouseToMove = false;
            // Releasing the left button ends examine mode, unless the last part pressed was
            // "lookBtn".
            if (ControlsManager.I.commandReleased["lm"])
                if (ControlsManager.I.UIPartMouseDownLast == null || ControlsManager.I.UIPartMouseDownLast.name != "lookBtn")
                    examineMode = false;
            #endregion mouse walking
            #endregion player input clicks toolbelt and action mode manipulation
        }

        /// <summary>
        /// Combat-state mouse handling. It does anything only when no window is in use and the
        /// current-turn actor passes canActor. Drags come first, then facing, then action and move
        /// selection, then the aim line; camera control runs last.
        /// </summary>
        private void handleMouseInput_combat(float elapsedTime)
        {
            #region player controlling actors
            if (!windowInteracted)
            {
                mouse_hoverActor_combat();
                if (ZoneManager.I.currentTurn != "")
                    if (canActor(ZoneManager.I.currentTurn, false, false, false, true))
                    {
                        Actor currentActor = ZoneManager.I.getCurrentActor();
                        if (currentActor == null)
                            return;

                        // The result of the actor drag is ignored here. Item handling runs whether
                        // or not the actor drag took the input.
                        mouse_actorDragAndDrop(currentActor.positionTC, false, ControlsManager.I.mousePos());
                        if (canActor(ZoneManager.I.currentTurn, false, false, true, true))
                        {
                            bool examineModeBeforeItemDragAndDrop = examineMode;
                            // When a drag handled the input and examine mode was off beforehand,
                            // the item manipulation step runs before returning.
                            if (mouse_itemDragAndDrop(currentActor.positionTC, ControlsManager.I.mousePos())) {
                                if (!examineModeBeforeItemDragAndDrop)
                                    combat_itemManip(null);
                                return;
                            }
                        }
                        else mouse_itemDragAndDrop(currentActor.positionTC, ControlsManager.I.mousePos(), true);

                        if (heldItems.numOfItem() == 0)
                        {
                            mouse_lookAtMouse(ZoneManager.I.getCurrentActor());

                            // A selected action or a selected move ends this handler's frame,
                            // which also skips camera control.
                            if (mouse_actionSelect(currentActor)) return;
                            if (mouse_moveSelect(currentActor)) return;
                            if (actionToCast != "")
                            {
                                // The aim target is the mouse tile unless the last input came from
                                // a pad or the mouse tile is null. In either of those cases the
                                // tile selector is used.
                                TileCoord aoETarget = null;
                                if (!ControlsManager.I.lastInteractionWasPad)
                                    aoETarget = tcMouse;
                                if (aoETarget == null)
                                    aoETarget = Game1.camera.tileSelectorPosition;
                                float totalRange = Data.actions[actionToCast].aoe.calculateMaxRange(ZoneManager.I.currentTurn, actionToCast, 0);
                                float tileTargetDistToActor = aoETarget.distanceInTiles(currentActor.positionTC);
                                // An aim line is drawn only for whole-number ranges above 3 that
                                // are airborne and not arced. For example, with range 5 and
                                // minRange 1, a target 3 tiles away that is not red-highlighted
                                // and differs from the selector gets the red pair of lines.
                                // Otherwise a white line is drawn to the selector.
                                if (totalRange > 3 && totalRange % 1 == 0 && Data.actions[actionToCast].aoe.airborne == true && Data.actions[actionToCast].aoe.arc == false)
                                {
                                    if (aoETarget != Game1.camera.tileSelectorPosition
                                        && !Game1.camera.tileHighlightsRed.Contains(aoETarget)
                                        && tileTargetDistToActor > Data.actions[actionToCast].aoe.minRange && tileTargetDistToActor <= totalRange)
                                    {
                                        Vector2 drawActorScreenPos = Game1.camera.getActorScreenPosition(currentActor);
                                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(drawActorScreenPos,
                                            Game1.camera.getTileCoordScreenPosition(aoETarget), 1, Color.Red, 0.05f));
                                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(drawActorScreenPos,
                                            Game1.camera.getTileCoordScreenPosition(aoETarget), 2, Color.DarkRed, 0.05f + 0.00000006f));
                                    }
                                    else
                                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(Game1.camera.getActorScreenPosition(currentActor),
                                            Game1.camera.getTileCoordScreenPosition(Game1.camera.tileSelectorPosition), 2, Color.White, 1));
                                }
                            }
                        }
                        // Camera control runs even while items are held. Inside it, the drag is
                        // skipped in that case.
                        mouse_cameraControls(elapsedTime);
                    }
            }
            #endregion player controlling actors
        }

        /// <summary>
        /// Dialog-state mouse handling: an optional sale of held items in trade mode, then a right
        /// click to go back and a left click to advance. The windowInteracted parameter hides the
        /// field of the same name.
        /// </summary>
        private void handleMouseInput_dialog(float elapsedTime, bool windowInteracted)
        {
            if (heldItems.numOfItem() > 0)
                if (Globals.tradeMode)
                    if (heldItems.items[0] != null)
                        if (ControlsManager.I.commandReleased["lm"])
                            if (dialogWindowNPC.uiParts.Contains(ControlsManager.I.UIPartMouseHover))
                            {
                                // Only items with a positive sell price are offered. For example,
                                // 3 items at a total of 12 give the prompt "Sell <name> (3) for
                                // $12?", with "sellItem_confirmed" as the confirmed action.
                                float goldAmount = heldItems.items[0].getSellPrice(heldItems.items[0].quantity);
                                if (goldAmount > 0)
                                {
                                    buySell_actorInventoryID = "";
                                    sellItem_containerToRemoveFrom = heldItems;
                                    string askStr = "Sell ";
                                    askStr += Data.itemTypes[heldItems.items[0].ID].name;
                                    if (heldItems.items[0].quantity > 1)
                                        askStr += " (" + heldItems.items[0].quantity + ")";
                                    askStr += " for $" + goldAmount;
                                    askStr += "?";
                                    askForConfirmation(askStr, "", "sellItem_confirmed",0, "", true, false, "", "", true, null, null, true, false, 900);
                                }
                            }
            if (ControlsManager.I.commandPressed["rm"])
                backtrackDialog();
            else if (ControlsManager.I.commandPressed["lm"])
            {
                // On the first dialog line, the second and third presses of a multi-click are
                // ignored and do not advance the dialog.
                if (currentDialogLine == 0 && ControlsManager.I.commandNumPresses["lm"] > 1 && ControlsManager.I.commandNumPresses["lm"] < 4)
                    return;
                lastClickMode = "dialog";
                advanceDialog();
            }
            // Any mouse use outside a window while the player dialog is visible plays the player's
            // idle animation.
            if (!windowInteracted&&ControlsManager.I.anyMouseInteractionThisUpdate)
                if (dialogWindowPC.visible)
                    if (ZoneManager.I.getPlayer(false, false) != null)
                        ZoneManager.I.getPlayer(false, false).animateIdle();
        }

        /// <summary>
        /// Overseer-state handling. In a zone whose ID contains "zTown_barracks1", right-releasing
        /// on a controllable actor moves it between the party and the barracks. Left-releasing on
        /// one retargets the class window while that window is visible.
        /// </summary>
        private void handleMouseInput_overseer(float elapsedTime)
        {
            if (!windowInteracted)
            {
                if (ControlsManager.I.commandReleased["rm"])
                {
                    examineMode = false;
                    if (ZoneManager.I.z.ID.Contains("zTown_barracks1"))
                    {
                        Actor a = ZoneManager.I.getActorAt(tcMouse);
                        if (a != null)
                            if (a.controllable)
                            {
                                if (Game1.currentGameState.partyActors.Contains(a))
                                {
                                    // The stats window is retargeted to the clicked actor before
                                    // the add or remove command is issued.
                                    reassign_targetStatsWindow(a.ID);
                                    handleUIPartInput("charRemove_lm");
                                }
                                else if (Game1.currentGameState.partyActors_barracks.Contains(a))
                                {
                                    reassign_targetStatsWindow(a.ID);
                                    // An actor is added only while the party is below its maximum
                                    // size; otherwise the error sound plays.
                                    if (Game1.currentGameState.partyActors.Count < Game1.currentGameState.getMaxPartySize())
                                        handleUIPartInput("charAdd_lm");
                                    else
                                        SoundManager.I.playSound("sfx_error");
                                }
                            }
                    }
                }
                else if (ControlsManager.I.commandReleased["lm"])
                {
                    Actor a = ZoneManager.I.getActorAt(tcMouse);
                    if (a != null)
                        if (a.controllable)
                            if (classWindow.visible)
                                reassign_classWindow(a.ID);
                }
            }
        }

        /// <summary>
        /// Moves the camera by screen-edge scrolling and by left-button dragging, then clamps it to
        /// within 10 units of a boundary point. In action mode the boundary is where action mode
        /// began. Otherwise it is the current actor's position plus (1,1). If no controllable, idle
        /// current actor exists, the method returns without any camera change.
        /// </summary>
        private void mouse_cameraControls(float elapsedTime)
        {
            Vector2 boundaryPos = Game1.camera.position;
            float camDragFactor = 10;
            if (currentMode == gameMode.action)
                boundaryPos = initiatedActionModeAt;
            else
            {
                if (ZoneManager.I.currentTurn != ""
                    && ZoneManager.I.z.actors.ContainsKey(ZoneManager.I.currentTurn) 
                    && ZoneManager.I.z.actors[ZoneManager.I.currentTurn].isControllable() 
                    && ZoneManager.I.z.actors[ZoneManager.I.currentTurn].state.busyTimer <= 0)
                    boundaryPos = ZoneManager.I.z.actors[ZoneManager.I.currentTurn].position + Vector2.One; 
                else return;
            }
            // The speed is divided by the camera scale, so edge scrolling covers more ground the
            // further the camera is zoomed out.
            float cursorSpeed = Globals.cameraSpeed_combat * 2 / Game1.camera.scale;
            bool manualCamMove = false;
            if (!Globals.enableButtonCursor && !ControlsManager.I.padInsteadOfKeyboard)
            {
                // Edge scrolling triggers within 2 pixels of any screen edge. The screen size is
                // taken as twice screenCenter. It works only without the button cursor and without
                // a pad.
                if (ControlsManager.I.mousePos().Y < 2)
                {
                    Game1.camera.targetPosition += new Vector2(0, -cursorSpeed) * elapsedTime;
                    manualCamMove = true;
                }
                else if (ControlsManager.I.mousePos().Y > Game1.screenCenter.Y * 2 - 2)
                {
                    Game1.camera.targetPosition += new Vector2(0, cursorSpeed) * elapsedTime;
                    manualCamMove = true;
                }
                if (ControlsManager.I.mousePos().X < 2)
                {
                    Game1.camera.targetPosition += new Vector2(-cursorSpeed, 0) * elapsedTime;
                    manualCamMove = true;
                }
                else if (ControlsManager.I.mousePos().X > Game1.screenCenter.X * 2 - 2)
                {
                    Game1.camera.targetPosition += new Vector2(cursorSpeed, 0) * elapsedTime;
                    manualCamMove = true;
                }
            }
            //check camera drag
            if (ControlsManager.I.commandHeld["lm"] > 0)
                if (heldActor == null)
                if (heldItems.numOfItem() == 0)
                {
                    Game1.setCursor("handClosed", 0);
                    // The pixel change is divided by scale times tileSize. For example, at scale 2
                    // with 32-pixel tiles, a 128-pixel drag moves the target by 2, opposite to the
                    // mouse, so the view follows the hand.
                    Vector2 camDragMove = ControlsManager.I.mouseChange / (Game1.camera.scale*Game1.tileSize);

                    Game1.camera.targetPosition -= camDragMove;
                    manualCamMove = true;
                }
            // Any manual move stops actor tracking. The clamp keeps the target inside boundary
            // ±10; for example, with a boundary X of 20, the target X stays between 10 and 30.
            if (manualCamMove)
            {
                Game1.camera.trackActor("");
                Game1.camera.targetPosition.X = Math.Min(Game1.camera.targetPosition.X, boundaryPos.X + camDragFactor);
                Game1.camera.targetPosition.X = Math.Max(Game1.camera.targetPosition.X, boundaryPos.X - camDragFactor);
                Game1.camera.targetPosition.Y = Math.Min(Game1.camera.targetPosition.Y, boundaryPos.Y + camDragFactor);
                Game1.camera.targetPosition.Y = Math.Max(Game1.camera.targetPosition.Y, boundaryPos.Y - camDragFactor);
            }
        }

        /// <summary>
        /// Turns the actor toward the mouse while the left button is held over a tile that is not
        /// the actor's own and not green- or red-highlighted. It returns true whenever those checks
        /// pass, and false otherwise or when the actor is null.
        /// </summary>
        private bool mouse_lookAtMouse(Actor a)
        {
            if (a == null)
                return false;
            if (ControlsManager.I.commandHeld["lm"] > 0)
                if (a.positionTC != tcMouse)
                    if (!Game1.camera.doTileHighlightsGreenContainTC(tcMouse))
                    if (!Game1.camera.tileHighlightsRed.Contains(tcMouse))
                    {
                        if (!Data.actorTypes_array[a.actorTypeIDnum].restrictedTurningInCombat)
                        {
                            a.lookAt(tcMouse.ToVector2());
                        }
                        else {
                            if (ZoneManager.I.getCurrentActor() == null)
                                return true;
                            // The turn is measured from the facing after this turn's move, or from
                            // the facing before moving if the actor has not moved yet. Each step
                            // is limited by the current turn actor's turnPerMove.
                            float prevAng = facingRotAfterMoving;
                            if (!ZoneManager.I.currentTurnMoved)
                                prevAng = a.state.facingRotBeforeMoving;
                            float ang = ZoneManager.I.getCurrentActor().movementAoE.turnPerMove;
                            // The wanted angle is snapped to 45 degrees. When it differs from the
                            // start angle, it is replaced by one step of turnPerMove in whichever
                            // direction lands closer. A tie keeps the snapped angle. For example,
                            // with a start of 0, a step of 45 and a target of 135, if
                            // AngleDifference gives the shortest gap, the clockwise gap is 90 and
                            // the other is 180, so the result is 45.
                            float newAng = Data.getNearestRot(Data.Vector2ToAngle(tcMouse.ToVector2() - a.position),45, -360);
                            if (newAng != prevAng) {
                                float distClockwise = Math.Abs(Data.AngleDifference(prevAng + ang, newAng));
                                float distCounterClockwise = Math.Abs(Data.AngleDifference(prevAng - ang, newAng));
                                if (distClockwise < distCounterClockwise)
                                    newAng = prevAng + ang;
                                else if (distClockwise > distCounterClockwise)
                                    newAng = prevAng - ang;
                            }
                            // A result within one step of the start angle is kept, and the facing
                            // arrows are shown if it changed. Anything further is reverted to the
                            // start angle, and the arrows are hidden.
                            if (Math.Abs(Data.AngleDifference(prevAng, newAng)) <= ang) {
                                a.facingRot = newAng;
                                if (newAng != prevAng)
                                {
                                    showFacingArrows();
                                    manualToggle_showFacingArrows = true;
                                }
                            } else {
                                a.facingRot = prevAng;
                                facingArrowWindow.visible = false;
                                manualToggle_showFacingArrows = false;
                            }
                        }

                        return true;
                    }
            return false;
        }

        /// <summary>
        /// Applies the single-actor version to every actor in the list, without stopping early. It
        /// returns true if any of them turned.
        /// </summary>
        private bool mouse_lookAtMouse(List<Actor> actors)
        {
            bool shouldReturn = false;
            foreach (Actor a in actors)
                if (mouse_lookAtMouse(a))
                    shouldReturn = true;
            return shouldReturn;
        }

        /// <summary>
        /// The first actor decides the facing and every actor copies it. The list must not be
        /// empty.
        /// </summary>
        private bool mouse_lookAtMouse_oneDirection(List<Actor> actors)
        {
            if (mouse_lookAtMouse(actors[0]))
            {
                foreach (Actor a in actors)
                    a.facingRot = actors[0].facingRot;
                return true;
            }
            return false;
        }
        #endregion Methods 
    }
}
