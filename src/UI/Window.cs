/*
 * Provides a screen-space UI container that owns an ordered list of child parts and draws a tinted
 * background behind them. It can also mark an actor with a circle and connector lines, be dragged,
 * and be aligned to screen edges. Children are drawn in list order with slowly decreasing depth
 * and receive input in reverse order, so the last part is treated as topmost. Reorder requests are
 * queued and applied in Update, which also moves a window that handleInput has started dragging.
 * alignWindow clamps and aligns the position and records the relative position that
 * Window_ClientSizeChanged uses to restore the layout after a resize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics.UI
{
    public class Window : UIPart
    {
        /// <summary>
        /// Draw order: later entries get smaller depths when drawn and are tested first for input.
        /// </summary>
        public List<UIPart> uiParts = new List<UIPart>();
        /// <summary>
        /// Lookup by name; addUIPart keeps names unique, so each part has exactly one key here.
        /// </summary>
        public Dictionary<string, UIPart> uiPartsDict = new Dictionary<string, UIPart>();
        /// <summary>
        /// Names queued for reordering; Update applies them, so uiParts is not changed while Draw
        /// or handleInput is looping over it.
        /// </summary>
        private List<string> partsToMoveFront = new List<string>();
        private List<string> partsToMoveBack = new List<string>();
        public Color bgColor;
        private bool _alignRight, _alignBottom, _alignCenterX, _alignCenterY, _scaleToScreenSize;
        /// <summary>
        /// Position bounds; used as absolute limits when no alignment is set, otherwise as offsets
        /// from the aligned position (see alignWindow).
        /// </summary>
        public int? minX, minY, maxX, maxY;
        /// <summary>
        /// Window position minus mouse position at the moment the drag began; null while not
        /// dragging.
        /// </summary>
        private Vector2? dragOffset = null;
        public bool draggableX = false, draggableY = false;
        public bool bringToFrontOnClick = true;
        /// <summary>
        /// When set, Window_ClientSizeChanged uses these fixed coordinates instead of the stored
        /// percentages.
        /// </summary>
        public float? defaultResizePosX, defaultResizePosY;
        /// <summary>
        /// Position as a fraction of the screen size, refreshed by alignWindow and used to rebuild
        /// the position after a resize.
        /// </summary>
        public float percentPosX = 0, percentPosY = 0;
        /// <summary>
        /// Parallel lists indexed by hitbox number; setExtraHitbox keeps them the same length.
        /// </summary>
        public List<Vector2> extraCollisionSize = new List<Vector2>();
        public List<Vector2> extraCollisionOffset = new List<Vector2>();

        public Window()
        {
            position = Vector2.Zero;
            size = Vector2.Zero;
            dragOffset = null;
            interactive = true;
            texture = "";
            bgColor = new Color(0f, 0f, 0f, 0.5f);
        }
        /// <summary>
        /// Alignment is assigned last through the property setters, each of which runs alignWindow,
        /// so size must already be set for centring and edge alignment to use it.
        /// </summary>
        public Window(Vector2 position, Vector2 size, Color bg, bool alignRight=false, bool alignBottom=false, bool alignCenter=false)
        {
            interactive = true;
            this.position = position;
            percentPosX = this.position.X / Game1.screenRectangle.Width;
            percentPosY = this.position.Y / Game1.screenRectangle.Height;
            this.size = size;
            dragOffset = null;
            visible = true;
            texture = "";
            bgColor = bg;
            this.alignRight = alignRight;
            this.alignBottom = alignBottom;
            this.alignCenterX = alignCenter;
            this.alignCenterY = alignCenter;
        }
        public Window(Vector2 position, Vector2 size, Color bg, Color outline, int outlineThickness, bool draggableX = false, bool draggableY = false)
        {
            interactive = true;
            this.position = position;
            percentPosX = this.position.X / Game1.screenRectangle.Width;
            percentPosY = this.position.Y / Game1.screenRectangle.Height;
            this.size = size;
            this.outlineThickness = outlineThickness;
            this.draggableX = draggableX;
            this.draggableY = draggableY;
            dragOffset = null;
            visible = true;
            texture = "";
            bgColor = bg;
            outlineColor = outline;
        }

        /// <summary>
        /// Front moves are applied before back moves, so a name queued for both ends up at the
        /// back. Each queued name must still be in uiPartsDict or the lookup throws; removeUIPart
        /// drops pending names for that reason.
        /// </summary>
        public void Update(float elapsedTime)
        {
            //Bring to front or back
            if (partsToMoveFront.Count > 0)
            {
                foreach (string s in partsToMoveFront)
                {
                    // Removing and then re-adding places the part last, which is the topmost
                    // position.
                    uiParts.Remove(uiPartsDict[s]);
                    uiParts.Add(uiPartsDict[s]);
                }
                partsToMoveFront.Clear();
            }
            if (partsToMoveBack.Count > 0)
            {
                foreach (string s in partsToMoveBack)
                {
                    uiParts.Remove(uiPartsDict[s]);
                    uiParts.Insert(0, uiPartsDict[s]);
                }
                partsToMoveBack.Clear();
            }

            //Dragging
            if (dragOffset != null && ControlsManager.I.commandHeld["lm"] > 0.001f)
            {
                if (draggableX) position.X = ControlsManager.I.mousePos().X + dragOffset.Value.X;
                if (draggableY) position.Y = ControlsManager.I.mousePos().Y + dragOffset.Value.Y;
                // Re-applying alignment clamps the dragged position to the min/max bounds and
                // updates percentPosX/Y.
                alignWindow();
            }
            else dragOffset = null;
        }

        /// <summary>
        /// Positive or negative scale offset that decays linearly to zero; Draw grows or shrinks
        /// the window by this fraction around its centre.
        /// </summary>
        public float anim_scaleOffset = 0f, anim_scaleOffset_speed = 0.5f;
        public bool drawLinesToActorID = true;
        /// <summary>
        /// Empty means no actor link is drawn.
        /// </summary>
        public string actorIDToEncircle = "";
        /// <summary>
        /// Draws the background, the optional actor link, each child at a depth just below the
        /// window's, and finally the base part; size is temporarily scaled for the animation.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth)
        {
            //Potential animation:
            if (anim_scaleOffset > 0f)
                anim_scaleOffset = Math.Max(0f, anim_scaleOffset - Game1.elapsedTime * anim_scaleOffset_speed);
            // Mirror of the decay above for negative offsets. Example: offset 0.2, speed 0.5 and
            // 0.1 seconds elapsed gives 0.15; the Max/Min stop the offset from overshooting past
            // zero.
            if (anim_scaleOffset < 0f)
                anim_scaleOffset = Math.Min(0f, anim_scaleOffset + Game1.elapsedTime * anim_scaleOffset_speed);
            //Scale on all sides
            Vector2 animScaleChange = -(size * anim_scaleOffset / 2);
            // animScaleChange is computed from the unscaled size: with size 100 and offset 0.2 the
            // size becomes 120 and the draw shifts by -10 on each axis, keeping the centre in
            // place.
            Vector2 realSize = size;
            if (anim_scaleOffset != 0f)
                size = size * (1 + anim_scaleOffset);
            // An offset below -1 makes the size negative, and nothing is drawn then.
            if (size.X < 0f || size.Y < 0f) return;
            Rectangle drawRect = new Rectangle((int)(position.X + parentPosition.X + animScaleChange.X), (int)(position.Y + parentPosition.Y + animScaleChange.Y), (int)size.X, (int)size.Y);
            // The background rectangle is widened and heightened by outlineThickness, so the
            // tinted fill also covers the outline band.
            Rectangle drawRect_outline = new Rectangle(drawRect.X, drawRect.Y, (int)(drawRect.Width + (float)outlineThickness), (int)(drawRect.Height + (float)outlineThickness));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureIDnum, drawRect_outline, null, bgColor, 0f, Vector2.Zero, SpriteEffects.None, depth));
            if (actorIDToEncircle != "")
            {
                // Window corners in screen space, used as anchors for the connector lines; the top
                // corners sit outlineThickness above the window and the right corners
                // outlineThickness past its width.
                Vector2 topLeft = new Vector2(position.X + parentPosition.X, position.Y + parentPosition.Y - (float)outlineThickness);
                Vector2 bottomLeft = new Vector2(position.X + parentPosition.X, position.Y + parentPosition.Y + size.Y);
                Vector2 topRight = new Vector2(position.X + parentPosition.X + (float)outlineThickness + size.X, position.Y + parentPosition.Y - (float)outlineThickness);
                Vector2 bottomRight = new Vector2(position.X + parentPosition.X + (float)outlineThickness + size.X, position.Y + parentPosition.Y + size.Y);
                Actor act = ZoneManager.I.getActor(actorIDToEncircle);
                if (act != null)
                {
                    Vector2 actorScreenPos = Game1.camera.getActorScreenPosition(act, 1f) - new Vector2(10, -3) * Game1.camera.scale;
                    // depth is passed by reference, so if this call changes it, the change also
                    // applies to the child depths and base.Draw below.
                    act.getDrawPtMountAdjust(ref actorScreenPos, ref depth, Game1.camera.scale);
                    //encircle actor if he's close enough
                    if ((actorScreenPos - (position + size / 2)).LengthSquared() < Globals.UI_MAX_SCREEN_DISTANCE_TO_DRAW_WINDOW_SOURCE_SQUARED)
                    {
                        // Reached only when the actor lies within the squared distance limit of
                        // the window centre (position plus half size, without parentPosition).
                        // Controllable actors stay white; other actors are red if hostile and
                        // green otherwise.
                        Color circleColor = Color.White;
                        if (!act.isControllable())
                        {
                            if (act.isHostile()) circleColor = Color.Red * 0.9f;
                            else circleColor = Color.Green * 0.9f;
                        }
                        // The actor whose turn it is gets the thick circle in the
                        // darkness-ignoring queue regardless of hideMenus; other actors get a thin
                        // circle only while menus are shown.
                        if (ZoneManager.I.getCurrentActor() != null && ZoneManager.I.getCurrentActor().ID == actorIDToEncircle)
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("act_Circle", actorScreenPos, circleColor, Game1.camera.scale, Game1.camera.getActorDepth(act)));
                        else if (!Game1.hideMenus)
                            Game1.addToDrawQueue(new drawOrderTexture("act_Circle_thin", actorScreenPos, circleColor, Game1.camera.scale, Game1.camera.getActorDepth(act)));
                        if (drawLinesToActorID)
                        {
                            Vector2 centerPoint = actorScreenPos + new Vector2(2 * Game1.camera.scale, 2);
                            Vector2 lineEndPoint = actorScreenPos + new Vector2(18 * Game1.camera.scale, 2);
                            Color lineColor = outlineColor * 0.3f;
                            // rightLines is true when the top-left corner is farther from the
                            // actor than the top-right corner is, meaning the actor lies nearer
                            // the right side. Lines are skipped when their actor-side point falls
                            // inside the window rectangle.
                            bool rightLines = (topLeft - centerPoint).LengthSquared() > (topRight - lineEndPoint).LengthSquared();
                            if (!drawRect.Contains((int)centerPoint.X, (int)centerPoint.Y) && rightLines)                                        //right side
                            {
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(topRight, centerPoint, 1, lineColor, 0.09f, -1));
                                // The lower line ends 4 scaled pixels below the upper one, forming
                                // a narrow wedge toward the actor.
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(bottomRight, centerPoint + new Vector2(0, 4) * Game1.camera.scale, 1, lineColor, 0.09f, -1));
                            }
                            else if (!drawRect.Contains((int)lineEndPoint.X, (int)lineEndPoint.Y) && !rightLines)                 //left side
                            {
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(topLeft, lineEndPoint, 1, lineColor, 0.09f, -1));
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(bottomLeft, lineEndPoint + new Vector2(0, 4) * Game1.camera.scale, 1, lineColor, 0.09f, -1));
                            }
                        }
                    }
                }
            }
            // Each child gets a depth one millionth below the previous one, starting just below
            // the window, so the children stack in uiParts order.
            float newDepth = depth + -0.000001f;

            // The mask is shifted by the window position (not parentPosition) before being passed
            // down; a zero-width mask means children are drawn unclipped.
            Rectangle newMask = mask;
            newMask.X += (int)position.X;
            newMask.Y += (int)position.Y;
            foreach (UIPart u in uiParts)
            {
                if (mask.Width > 0) u.Draw(parentPosition + position, newDepth, newMask);
                else u.Draw(parentPosition + position, newDepth);
                newDepth += -0.000001f;
            }

            //Un-animation:
            base.Draw(parentPosition + animScaleChange, depth);
            // base.Draw above received the shifted position and the still-scaled size; the size
            // saved before scaling is put back here.
            size = realSize;
        }

        /// <summary>
        /// Name clashes are resolved by appending _1, _2 and so on until a free key is found, and
        /// the part's own name is rewritten: if "btn" and "btn_1" exist, a new "btn" becomes
        /// "btn_2". The part is appended last, so it is topmost.
        /// </summary>
        public void addUIPart(UIPart uiPart)
        {
            uiParts.Add(uiPart);
            string newname = uiPart.name;
            if (uiPartsDict.ContainsKey(newname))
            {
                int z = 1;
                while (uiPartsDict.ContainsKey(newname))
                {
                    newname = uiPart.name + "_" + z;
                    z++;
                }
                uiPart.name = newname;
            }
            uiPartsDict.Add(uiPart.name, uiPart);
        }
        public void addUIPart(UIPart uiPart, bool sendToBack)
        {
            addUIPart(uiPart);
            // The move is only queued; the part stays at the end of uiParts until the next Update.
            if (sendToBack) bringUIPartToBack(uiPart.name);
        }
        /// <summary>
        /// Also drops pending reorders for the name, so Update does not look up a removed key.
        /// </summary>
        public void removeUIPart(UIPart uiPart)
        {
            uiParts.Remove(uiPart);
            uiPartsDict.Remove(uiPart.name);
            partsToMoveFront.Remove(uiPart.name);
            partsToMoveBack.Remove(uiPart.name);
            uiPart = null;
        }

        /// <summary>
        /// Duplicate requests for the same name are ignored.
        /// </summary>
        public void bringUIPartToBack(string uiPartName)
        {
            if (!partsToMoveBack.Contains(uiPartName)) partsToMoveBack.Add(uiPartName);
        }
        public void bringUIPartToFront(string uiPartName)
        {
            if (!partsToMoveFront.Contains(uiPartName)) partsToMoveFront.Add(uiPartName);
        }

        /// <summary>
        /// Each alignment setter re-runs alignWindow immediately, so changing a flag moves the
        /// window at once.
        /// </summary>
        public bool alignRight { get { return _alignRight; } set { _alignRight = value; alignWindow(); } }
        public bool alignBottom { get { return _alignBottom; } set { _alignBottom = value; alignWindow(); } }
        public bool alignCenterX { get { return _alignCenterX; } set { _alignCenterX = value; alignWindow(); } }
        public bool alignCenterY { get { return _alignCenterY; } set { _alignCenterY = value; alignWindow(); } }
        /// <summary>
        /// Turning this on rebuilds the position from the stored percentages and re-aligns; turning
        /// it off leaves the current size as it is.
        /// </summary>
        public bool scaleToScreenSize { get { return _scaleToScreenSize; } set { _scaleToScreenSize = value; if (_scaleToScreenSize) Window_ClientSizeChanged(); } }
        public bool canButtonCursorOntoFromOtherWindows = true;
        /// <summary>
        /// Order matters: the cascade nudge runs first, then centring, then right/bottom alignment,
        /// which overrides centring on the same axis, then absolute clamping, but only when no
        /// alignment is set. The fraction is recorded before the position is floored to whole
        /// pixels, and scaleToScreenSize finally stretches the window to the bottom-right screen
        /// edge.
        /// </summary>
        public void alignWindow()
        {
            // Any other visible window at exactly the same position pushes this one by (10,10),
            // cascading windows that open at the same spot.
            foreach (Window w in UIManager.I.windows)
                if (w != this && w.visible)
                    if (w.position == position)
                        position += new Vector2(10, 10);

            if (alignCenterX)
            {
                // For a 1280-wide screen and a 200-wide window the centred X is 540; minX, or else
                // maxX, is then added as an offset.
                position.X = (float)Math.Round(((float)Game1.screenRectangle.Width - size.X) / 2);
                if (minX != null) position.X += minX.Value;
                else if (maxX != null) position.X += maxX.Value;
            }
            if (alignCenterY)
            {
                position.Y = (float)Math.Round(((float)Game1.screenRectangle.Height - size.Y) / 2);
                if (minY != null) position.Y += minY.Value;
                else if (maxY != null) position.Y += maxY.Value;
            }
            if (alignRight)
            {
                // Without bounds the window sits flush right; with bounds, they clamp relative to
                // that flush position. Example: width 1280, size 200 and minX -50 give a lower
                // limit of 1030.
                if (minX == null && maxX == null) position.X = Game1.screenRectangle.Width - size.X;
                else
                {
                    if (minX != null) position.X = Math.Max(minX.Value + Game1.screenRectangle.Width - size.X, position.X);
                    if (maxX != null) position.X = Math.Min(maxX.Value + Game1.screenRectangle.Width - size.X, position.X);
                }
            }
            if (alignBottom)
            {
                if (minY == null && maxY == null) position.Y = Game1.screenRectangle.Height - size.Y;
                else
                {
                    if (minY != null) position.Y = Math.Max(minY.Value + Game1.screenRectangle.Height - size.Y, position.Y);
                    if (maxY != null) position.Y = Math.Min(maxY.Value + Game1.screenRectangle.Height - size.Y, position.Y);
                }
            }
            // Only unaligned windows treat min/max as absolute screen coordinates.
            if (!alignBottom && !alignRight && !alignCenterX && !alignCenterY)
            {
                if (minX != null) position.X = Math.Max(minX.Value, position.X);
                if (maxX != null) position.X = Math.Min(maxX.Value, position.X);
                if (minY != null) position.Y = Math.Max(minY.Value, position.Y);
                if (maxY != null) position.Y = Math.Min(maxY.Value, position.Y);
            }

            percentPosX = position.X / Game1.screenRectangle.Width;
            percentPosY = position.Y / Game1.screenRectangle.Height;
            position.X = (float)Math.Floor(position.X);
            position.Y = (float)Math.Floor(position.Y);

            if (scaleToScreenSize)
            {
                size.X = Game1.screenRectangle.Width - position.X;
                size.Y = Game1.screenRectangle.Height - position.Y;
            }
        }
        /// <summary>
        /// Unlike alignWindow, this does not round, clamp or update percentPosX/Y, so a later
        /// resize restores the earlier relative position.
        /// </summary>
        public void centerWindow()
        {
            position.X = (Game1.screenRectangle.Width - size.X) / 2;
            position.Y = (Game1.screenRectangle.Height - size.Y) / 2;
        }

        /// <summary>
        /// Clip rectangle relative to the window, passed to the children in Draw; zero width
        /// disables clipping.
        /// </summary>
        public Rectangle mask = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Sets the collision area on the window
        /// </summary>
        /// <param name="offset">The distance the hitbox/collision should be offset from the top left corner of the window. Null means no change to the current hitbox offset</param>
        /// <param name="size">The size of the collision. Null means no change to the current hitbox size.</param>
        public void setExtraHitbox(Vector2? offset, Vector2? size, int hitboxNum = 0)
        {
            // An existing slot is updated in place, and null arguments keep the stored value.
            if (extraCollisionSize.Count > hitboxNum)
            { //We already have a hitbox set!
                if (offset != null) extraCollisionOffset[hitboxNum] = offset.Value;
                if (size != null) extraCollisionSize[hitboxNum] = size.Value;
            }
            else
            {
                //We need to fill in the extra spots with blanks:
                while (extraCollisionSize.Count < hitboxNum)
                {
                    // Slots below hitboxNum are filled with zero offsets and sizes, and the new
                    // hitbox is then inserted at index hitboxNum, which equals the list length.
                    // Example: with none set, hitboxNum 2 adds two blank slots and places the new
                    // hitbox third.
                    extraCollisionOffset.Add(Vector2.Zero);
                    extraCollisionSize.Add(Vector2.Zero);
                }
                if (offset != null) extraCollisionOffset.Insert(hitboxNum, offset.Value);
                else extraCollisionOffset.Insert(hitboxNum, Vector2.Zero);
                if (size != null) extraCollisionSize.Insert(hitboxNum, size.Value);
                else extraCollisionSize.Insert(hitboxNum, Vector2.Zero);
            }
        }

        /// <summary>
        /// Rebuilds the position after a screen resize: percentPosX 0.5 on a 1920-wide screen gives
        /// X 960, unless defaultResizePosX/Y overrides it. alignWindow then re-applies alignment
        /// and clamping.
        /// </summary>
        public void Window_ClientSizeChanged()
        {
            position.X = percentPosX * Game1.screenRectangle.Width;
            position.Y = percentPosY * Game1.screenRectangle.Height;
            if (defaultResizePosX != null) position.X = (float)defaultResizePosX;
            if (defaultResizePosY != null) position.Y = (float)defaultResizePosY;
            alignWindow();
        }

        /// <summary>
        /// Returns true when the input was consumed. Children are checked topmost first, and the
        /// first one that consumes the input ends the search; each child under the mouse is
        /// recorded as the hovered part before it handles input.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition)
        {
            Game1.setCursor("main");
            Vector2 screenMousePos = ControlsManager.I.mousePos();
            Vector2 localMousePos = ControlsManager.I.mousePos() - (parentPosition + position);
            //Go in reverse order, so the topmost part gets the input first
            for (int i = uiParts.Count - 1; i >= 0; i--)
            {
                if (isPositionWithinUIPart(localMousePos, uiParts[i].position, uiParts[i]))
                {
                    ControlsManager.I.UIPartMouseHover = uiParts[i];
                    if (uiParts[i].handleInput(parentPosition + position))
                    {
                        return true;
                    }
                }
            }
            // A draggable window consumes the input the whole time the left button is held, even
            // when the press started elsewhere; only the press frame records dragOffset, which
            // Update then applies.
            if ((draggableX || draggableY) && ControlsManager.I.commandHeld["lm"] > 0)
            {
                if (dragOffset == null)
                {
                    if (ControlsManager.I.commandPressed["lm"]) //hold the left mouse button and then drag the window
                    {
                        // Storing window minus mouse keeps the grab point under the cursor: the
                        // mouse at (300,200) on a window at (250,180) gives (-50,-20).
                        dragOffset = position - screenMousePos;
                    }
                }
                Game1.setCursor("handClosed", 1);
                return true;
            }
            else
            {
                if (ControlsManager.I.commandReleased["lm"])
                {
                    // A release over the window that no child or drag took is reported as an input
                    // event named after the window plus "_lm_release".
                    InputManager.I.handleUIPartInput(name + "_lm_release", "");
                }
                return false;
            }
        }
    }
}
