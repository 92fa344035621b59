using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
    /// <summary>
    /// Owns the windows: keeps them in draw order (the last window is in front), sends the mouse
    /// to the front-most window under it, draws them, and shows the one tooltip of the frame. It
    /// also runs the UI's timed work: parts that animate, tweens, delayed actions and the floating
    /// damage numbers that the camera draws.
    /// </summary>
    public sealed class UIManager
    {
        public static UIManager I { get; } = new UIManager();

        /// <summary>Back to front: the last window draws on top and gets the mouse first.</summary>
        public List<Window> windows = new List<Window>();
        /// <summary>Windows by name, kept in step with the names the windows carry.</summary>
        public Dictionary<string, Window> windowsDict = new Dictionary<string, Window>();
        /// <summary>Parts that need an Update each frame; a part leaves once its Update returns true.</summary>
        public List<UIPart> updatingUI = new List<UIPart>();
        /// <summary>Floating numbers and words over the world; Camera draws them.</summary>
        public List<DamageNumber> damageNumbers = new List<DamageNumber>();

        private Tooltip _tooltip;
        /// <summary>The single tooltip box; setting its alpha below zero hides it for the frame.</summary>
        public Tooltip tooltip
        {
            get
            {
                if (_tooltip == null) _tooltip = new Tooltip();
                return _tooltip;
            }
        }

        private List<UITween> tweens = new List<UITween>();

        /// <summary>A delayed action: an InputManager UI action, or a task for the Tasker.</summary>
        private class UITimer
        {
            public string action;
            public string name;
            public float IDnum;
            public string value;
            public float fValue;
            public Task task;
            public float timeLeft;
        }
        private List<UITimer> timers = new List<UITimer>();

        /// <summary>The part that has keyboard focus (a text field, a slider or grid being dragged).</summary>
        private UIPart focusedUIPart = null;

        // Depth of the back-most window, and the step toward the front for each window after it.
        const float windowBaseDepth = 0.08f;
        const float windowDepthStep = 0.001f;
        const float windowMinDepth = 0.0005f;
        const float tooltipDepth = 0.0002f;

        // Tooltip timing: seconds the pointer must rest before a tooltip, and before a long one.
        const float tooltipDelay = 0.25f;
        const float tooltipLongDelay = 0.8f;
        /// <summary>Width a tooltip wraps its text at when the caller gives no minimum width.</summary>
        const float tooltipDefaultWidth = 220f;
        /// <summary>A tween given hasDelay waits this long before it starts moving.</summary>
        const float tweenDefaultDelay = 0.1f;

        private int frameCount = 0;
        private bool tooltipSetThisFrame = false;
        private bool tooltipDrawnLastFrame = false;
        private int tooltipBlockedUntilFrame = -1;
        private string tooltipKey = "";
        private Vector2 tooltipAnchor = Vector2.Zero;
        /// <summary>The window the mouse was over during this frame's handleInput, if any.</summary>
        private Window windowUnderMouse = null;

        #region Windows

        /// <summary>Adds a window in front of the others. A window already added is only moved to the front.</summary>
        public void addWindow(Window w)
        {
            if (w == null) return;
            windows.Remove(w);
            windows.Add(w);
            refreshWindowsDict();
        }

        public void removeWindow(Window w)
        {
            if (w == null) return;
            windows.Remove(w);
            if (focusedUIPart != null && doesWindowContainUIPart(w, focusedUIPart)) setFocus(null);
            refreshWindowsDict();
        }

        public void bringWindowToFront(Window w)
        {
            if (w == null || !windows.Contains(w)) return;
            if (windows[windows.Count - 1] == w) return;
            windows.Remove(w);
            windows.Add(w);
        }

        public void bringWindowToFront(string windowName)
        {
            bringWindowToFront(getWindow(windowName));
        }

        private Window getWindow(string windowName)
        {
            foreach (Window w in windows)
                if (w.name == windowName) return w;
            return null;
        }

        /// <summary>
        /// Windows are often named after they are added, so the name table is rebuilt from the
        /// windows' current names. With two windows of one name, the first added keeps it.
        /// </summary>
        private void refreshWindowsDict()
        {
            windowsDict.Clear();
            foreach (Window w in windows)
                if (w.name != null && !windowsDict.ContainsKey(w.name))
                    windowsDict.Add(w.name, w);
        }

        /// <summary>Re-places every window after the screen size changed.</summary>
        public void Window_ClientSizeChanged()
        {
            foreach (Window w in windows)
                w.Window_ClientSizeChanged();
        }

        /// <summary>True when the point lies on the window or one of its extra hitboxes.</summary>
        private bool isPositionOverWindow(Window w, Vector2 pos)
        {
            Vector2 size = w.size;
            Vector2 topLeft = w.position;
            if (w.hitbox != Vector2.Zero)
            {
                size = w.hitbox;
                topLeft += w.hitboxOffset;
            }
            if (pos.X >= topLeft.X && pos.X < topLeft.X + size.X && pos.Y >= topLeft.Y && pos.Y < topLeft.Y + size.Y)
                return true;
            for (int i = 0; i < w.extraCollisionSize.Count && i < w.extraCollisionOffset.Count; i++)
            {
                Vector2 tl = w.position + w.extraCollisionOffset[i];
                Vector2 s = w.extraCollisionSize[i];
                if (pos.X >= tl.X && pos.X < tl.X + s.X && pos.Y >= tl.Y && pos.Y < tl.Y + s.Y)
                    return true;
            }
            return false;
        }

        /// <summary>True when the window is shown and the mouse is over it.</summary>
        public bool isMouseOverWindow(Window w)
        {
            if (w == null || !w.visible) return false;
            return isPositionOverWindow(w, ControlsManager.I.mousePos());
        }

        /// <summary>True when the mouse is over any window; with visibleOnly, only shown windows count.</summary>
        public bool isMouseOverWindow(bool visibleOnly)
        {
            Vector2 mouse = ControlsManager.I.mousePos();
            foreach (Window w in windows)
            {
                if (visibleOnly && !w.visible) continue;
                if (isPositionOverWindow(w, mouse)) return true;
            }
            return false;
        }

        /// <summary>
        /// Moves a window off the shown windows of its own kind that it overlaps: below the other
        /// window when it fits on screen, else above it, else beside it.
        /// </summary>
        public void adjustForOverlap(Window w)
        {
            if (w == null) return;
            Rectangle screen = Game1.screenRectangle;
            const float gap = 4f;
            for (int tries = 0; tries < 20; tries++)
            {
                Window overlapped = null;
                foreach (Window other in windows)
                {
                    if (other == w || !other.visible || other.GetType() != w.GetType()) continue;
                    if (w.position.X < other.position.X + other.size.X && w.position.X + w.size.X > other.position.X
                        && w.position.Y < other.position.Y + other.size.Y && w.position.Y + w.size.Y > other.position.Y)
                    {
                        overlapped = other;
                        break;
                    }
                }
                if (overlapped == null) return;

                float below = overlapped.position.Y + overlapped.size.Y + gap;
                float above = overlapped.position.Y - w.size.Y - gap;
                if (below + w.size.Y <= screen.Height) w.position.Y = below;
                else if (above >= 0) w.position.Y = above;
                else
                {
                    float right = overlapped.position.X + overlapped.size.X + gap;
                    if (right + w.size.X <= screen.Width) w.position.X = right;
                    else w.position.X = Math.Max(0, overlapped.position.X - w.size.X - gap);
                }
            }
        }

        #endregion

        #region Finding parts

        /// <summary>The named parts directly inside a window, group or grid, or null for other parts.</summary>
        private static Dictionary<string, UIPart> getChildDict(UIPart part)
        {
            if (part is Window) return ((Window)part).uiPartsDict;
            if (part is UIGroup) return ((UIGroup)part).uiPartsDict;
            if (part is UIGrid) return ((UIGrid)part).uiPartsDict;
            return null;
        }

        private static List<UIPart> getChildList(UIPart part)
        {
            if (part is Window) return ((Window)part).uiParts;
            if (part is UIGroup) return ((UIGroup)part).uiParts;
            if (part is UIGrid) return ((UIGrid)part).uiParts;
            return null;
        }

        /// <summary>A part by name, looked for in the given parts and then inside their groups and grids.</summary>
        public UIPart getUIPart(Dictionary<string, UIPart> uiPartsDict, string name)
        {
            if (uiPartsDict == null || name == null) return null;
            UIPart found;
            if (uiPartsDict.TryGetValue(name, out found)) return found;
            foreach (UIPart child in uiPartsDict.Values)
            {
                Dictionary<string, UIPart> inner = getChildDict(child);
                if (inner == null) continue;
                found = getUIPart(inner, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Where a named part sits relative to the owner of the given parts, adding the positions
        /// of the groups and grids it is nested in. An unknown name gives zero.
        /// </summary>
        public Vector2 getUIPartPosition(Dictionary<string, UIPart> uiPartsDict, string name)
        {
            Vector2 result;
            if (tryGetUIPartPosition(uiPartsDict, name, out result)) return result;
            return Vector2.Zero;
        }

        private bool tryGetUIPartPosition(Dictionary<string, UIPart> uiPartsDict, string name, out Vector2 position)
        {
            position = Vector2.Zero;
            if (uiPartsDict == null || string.IsNullOrEmpty(name)) return false;
            UIPart found;
            if (uiPartsDict.TryGetValue(name, out found))
            {
                position = found.position;
                return true;
            }
            foreach (UIPart child in uiPartsDict.Values)
            {
                if (child is UIGrid)
                {
                    UIGrid grid = (UIGrid)child;
                    if (grid.uiPartsDict.ContainsKey(name))
                    {
                        position = grid.position + grid.getPartPosition(name);
                        return true;
                    }
                    Vector2 inner;
                    if (tryGetUIPartPosition(grid.uiPartsDict, name, out inner))
                    {
                        position = grid.position + inner;
                        return true;
                    }
                }
                else if (child is UIGroup)
                {
                    Vector2 inner;
                    if (tryGetUIPartPosition(((UIGroup)child).uiPartsDict, name, out inner))
                    {
                        position = child.position + inner;
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool containsUIPart(UIPart container, UIPart part)
        {
            List<UIPart> children = getChildList(container);
            if (children == null) return false;
            foreach (UIPart child in children)
            {
                if (child == part) return true;
                if (containsUIPart(child, part)) return true;
            }
            return false;
        }

        private static bool containsUIPart(UIPart container, string name)
        {
            Dictionary<string, UIPart> dict = getChildDict(container);
            if (dict == null) return false;
            if (dict.ContainsKey(name)) return true;
            foreach (UIPart child in dict.Values)
                if (containsUIPart(child, name)) return true;
            return false;
        }

        private bool doesWindowContainUIPart(Window w, UIPart part)
        {
            return w == part || containsUIPart(w, part);
        }

        /// <summary>True when a part of that name is in the window, directly or inside its groups and grids.</summary>
        public bool doesWindowContainUIPart(Window w, string name)
        {
            if (w == null || name == null) return false;
            return containsUIPart(w, name);
        }

        /// <summary>The front-most window that holds the part, directly or nested; null when none does.</summary>
        public Window getWindowContainingUIPart(UIPart part)
        {
            if (part == null) return null;
            for (int i = windows.Count - 1; i >= 0; i--)
                if (doesWindowContainUIPart(windows[i], part)) return windows[i];
            return null;
        }

        /// <summary>
        /// The innermost grid of the window that holds the named part, or null when the part is
        /// not in a grid. With no window given, every window is searched, front-most first.
        /// </summary>
        public UIGrid getLowestUIGridContainingUIPartInWindow(Window w, string name)
        {
            if (name == null) return null;
            if (w != null) return getLowestUIGridContainingUIPart(w, name);
            for (int i = windows.Count - 1; i >= 0; i--)
            {
                UIGrid grid = getLowestUIGridContainingUIPart(windows[i], name);
                if (grid != null) return grid;
            }
            return null;
        }

        private static UIGrid getLowestUIGridContainingUIPart(UIPart container, string name)
        {
            List<UIPart> children = getChildList(container);
            if (children == null) return null;
            foreach (UIPart child in children)
            {
                UIGrid deeper = getLowestUIGridContainingUIPart(child, name);
                if (deeper != null) return deeper;
            }
            if (container is UIGrid && ((UIGrid)container).uiPartsDict.ContainsKey(name)) return (UIGrid)container;
            return null;
        }

        /// <summary>
        /// The button the button cursor should go to from position. direction is the way it moves:
        /// zero takes the nearest button, an axis direction takes the nearest button lying that
        /// way (distance across the move counts double), and a diagonal takes the nearest button
        /// in that quarter. Only parts the cursor may point at count: shown, interactive, and not
        /// blocked while an item or actor is held. With mustContainPosition the position has to
        /// lie on the button. Without restrictToWindow every window is searched except those
        /// that may not be entered from other windows. position is moved onto the button found.
        /// </summary>
        public UIPart getNearestButton(ref Vector2 position, Vector2 direction, bool visibleOnly = true, bool mustContainPosition = false, Window restrictToWindow = null, float maxDistance = 99999f)
        {
            List<UIPart> candidates = new List<UIPart>();
            if (restrictToWindow != null)
            {
                if (!visibleOnly || restrictToWindow.visible) collectPointableParts(restrictToWindow, visibleOnly, candidates);
            }
            else
            {
                for (int i = windows.Count - 1; i >= 0; i--)
                {
                    Window w = windows[i];
                    if (visibleOnly && !w.visible) continue;
                    if (!w.canButtonCursorOntoFromOtherWindows) continue;
                    collectPointableParts(w, visibleOnly, candidates);
                }
            }

            bool holdingItem = InputManager.I.heldItems.numOfItem("", false, false) > 0;
            bool holdingActor = InputManager.I.heldActor != null;
            Vector2 dirN = direction;
            if (dirN != Vector2.Zero) dirN.Normalize();
            bool diagonal = direction.X != 0 && direction.Y != 0;

            UIPart best = null;
            float bestScore = float.MaxValue;
            Vector2 bestPos = position;
            foreach (UIPart part in candidates)
            {
                if (holdingItem && part.blockButtonCursorWhileHoldingItem) continue;
                if (holdingActor && part.blockButtonCursorWhileHoldingActor) continue;

                Vector2 partPos = part.lastScreenPos + part.buttonCursorOffset + part.buttonCursorOffset_input;
                if (mustContainPosition && !isPositionOverPart(part, position)) continue;

                Vector2 delta = partPos - position;
                if (delta.Length() > maxDistance) continue;
                // The extra leeway makes a part count as that much taller.
                if (part.buttonCursor_extraLeewayY > 0)
                    delta.Y = Math.Sign(delta.Y) * Math.Max(0, Math.Abs(delta.Y) - part.buttonCursor_extraLeewayY);

                float score;
                if (direction == Vector2.Zero) score = delta.Length();
                else if (diagonal)
                {
                    if (delta.X * Math.Sign(direction.X) < -1 || delta.Y * Math.Sign(direction.Y) < -1) continue;
                    score = delta.Length();
                }
                else
                {
                    float along = Vector2.Dot(partPos - position, dirN);
                    if (along <= 0.5f) continue;
                    float across = (delta - dirN * Vector2.Dot(delta, dirN)).Length();
                    bool onlyAlong = (direction.Y != 0 && part.buttonCursor_prioritizeOneDirectionMovementY)
                        || (direction.X != 0 && part.buttonCursor_prioritizeOneDirectionMovementX);
                    score = onlyAlong ? along : along + across * 2f;
                }
                if (score < bestScore)
                {
                    bestScore = score;
                    best = part;
                    bestPos = part.lastScreenPos + part.buttonCursorOffset;
                }
            }
            if (best != null) position = bestPos;
            return best;
        }

        private static void collectPointableParts(UIPart container, bool visibleOnly, List<UIPart> result)
        {
            List<UIPart> children = getChildList(container);
            if (children == null) return;
            foreach (UIPart child in children)
            {
                if (visibleOnly && (!child.visible || child.hiddenByMask)) continue;
                if (child.canBePointedAtByButtonCursor && child.interactive && !(child is Window)) result.Add(child);
                collectPointableParts(child, visibleOnly, result);
            }
        }

        #endregion

        #region Update, input, draw

        public void Update(float elapsedTime)
        {
            frameCount++;
            windowUnderMouse = null;
            refreshWindowsDict();

            foreach (Window w in windows.ToArray())
                w.Update(elapsedTime);

            foreach (UIPart part in updatingUI.ToArray())
                if (updatingUI.Contains(part))
                    if (part.Update(elapsedTime))
                        updatingUI.Remove(part);

            foreach (UITween t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                if (t.Update(elapsedTime))
                {
                    tweens.Remove(t);
                    if (t.action != "") InputManager.I.handleUIPartInput(t.action, t.name, t.IDnum, t.value, t.fValue);
                    if (t.task != null) Tasker.executeTask(t.task);
                }
            }

            updateTimers(elapsedTime);

            for (int i = damageNumbers.Count - 1; i >= 0; i--)
                if (damageNumbers[i].Update(elapsedTime))
                    damageNumbers.RemoveAt(i);
        }

        /// <summary>
        /// Sends the mouse to the UI. The part with focus goes first; then the front-most shown
        /// window under the mouse gets it, and is brought to the front on a click if it allows
        /// that. Returns true when the UI took the mouse, so the world beneath should not.
        /// </summary>
        public bool handleInput()
        {
            ControlsManager cm = ControlsManager.I;
            Vector2 mouse = cm.mousePos();
            bool mousePressed = cm.commandPressed["lm"] || cm.commandPressed["rm"] || cm.commandPressed["mm"];

            // Focus handed on outside this method (the button cursor, a text field's arrow keys).
            if (cm.UIPartMouseDownLast != null && cm.UIPartMouseDownLast != focusedUIPart)
                setFocus(cm.UIPartMouseDownLast);

            // A click anywhere else takes the focus away.
            if (focusedUIPart != null && mousePressed && !isPositionOverPart(focusedUIPart, mouse))
            {
                setFocus(null);
                cm.UIPartMouseDownLast = null;
            }

            if (focusedUIPart != null && focusedUIPart.handleInput_MouselessFocus())
            {
                takeFocusFromMouseDown();
                return true;
            }

            bool taken = false;
            Window[] ordered = windows.ToArray();
            for (int i = ordered.Length - 1; i >= 0; i--)
            {
                Window w = ordered[i];
                if (!w.visible || !w.interactive) continue;
                if (!isPositionOverWindow(w, mouse)) continue;
                windowUnderMouse = w;
                if (w.bringToFrontOnClick && mousePressed) bringWindowToFront(w);
                w.handleInput(Vector2.Zero);
                taken = true;
                break;
            }

            takeFocusFromMouseDown();
            return taken;
        }

        /// <summary>A part that took the mouse this frame takes the focus too.</summary>
        private void takeFocusFromMouseDown()
        {
            UIPart down = ControlsManager.I.UIPartMouseDown;
            if (down != null && down != focusedUIPart) setFocus(down);
        }

        /// <summary>
        /// Moves the focus. The part losing it is told so first; a text field commits or drops its
        /// edit there, so only one being typed in is told (one pressed but never typed in keeps the
        /// text it shows, not the last one it was edited to). When the focus goes straight from one
        /// text field to another, typing stays on.
        /// </summary>
        private void setFocus(UIPart part)
        {
            if (part == focusedUIPart) return;
            bool wasTyping = ControlsManager.I.textInputMode;
            UIPart old = focusedUIPart;
            focusedUIPart = part;
            if (old != null && (wasTyping || !(old is UITextInput || old is UIDynamicTextInput))) old.handleInput_LoseFocus();
            if (wasTyping && (part is UITextInput || part is UIDynamicTextInput))
                ControlsManager.I.textInputMode = true;
        }

        private static bool isPositionOverPart(UIPart part, Vector2 pos)
        {
            Vector2 size = part.hitbox != Vector2.Zero ? part.hitbox : part.size;
            Vector2 tl = part.lastScreenPos + (part.hitbox != Vector2.Zero ? part.hitboxOffset : Vector2.Zero);
            return pos.X >= tl.X && pos.X <= tl.X + size.X && pos.Y >= tl.Y && pos.Y <= tl.Y + size.Y;
        }

        /// <summary>Queues the shown windows back to front, then the frame's tooltip in front of all of them.</summary>
        public void Draw()
        {
            float depth = windowBaseDepth;
            foreach (Window w in windows.ToArray())
            {
                if (!w.visible) continue;
                w.Draw(Vector2.Zero, depth);
                depth = Math.Max(windowMinDepth, depth - windowDepthStep);
            }

            tooltipDrawnLastFrame = tooltipSetThisFrame && _tooltip != null && _tooltip.alpha >= 0;
            if (tooltipDrawnLastFrame)
                _tooltip.Draw(Vector2.Zero, tooltipDepth);
            // A tooltip lasts one drawn frame; the next one has to be asked for again.
            tooltipSetThisFrame = false;
        }

        #endregion

        #region Tooltips

        /// <summary>
        /// Whether a tooltip may be shown now. Only one tooltip is shown per frame, none while
        /// tooltips are held back by clearTooltip, and none while an item or actor is carried
        /// unless allowWhileHolding. useDelay waits until the pointer (mouse or pad cursor) has
        /// rested a moment, unless a tooltip was shown the frame before; useLongDelay always waits
        /// longer, for the full tooltip of a thing in the world.
        /// </summary>
        public static bool tryTooltip(bool useDelay = true, bool useLongDelay = false, bool allowWhileHolding = false)
        {
            UIManager m = I;
            if (m.frameCount <= m.tooltipBlockedUntilFrame) return false;
            if (m.tooltipSetThisFrame) return false;
            if (!allowWhileHolding)
            {
                if (InputManager.I.heldItems.numOfItem("", false, false) > 0) return false;
                if (InputManager.I.heldActor != null) return false;
            }
            float restTime = ControlsManager.I.lastInteractionWasPad ? ControlsManager.I.timeSinceLastPadChange : ControlsManager.I.timeSinceLastMouseChange;
            // Once a tooltip is up, moving on to the next thing shows its tooltip without waiting again.
            if (useDelay && restTime < tooltipDelay && !m.tooltipDrawnLastFrame) return false;
            if (useLongDelay && restTime < tooltipLongDelay) return false;
            return true;
        }

        /// <summary>
        /// Sets this frame's tooltip. It is placed beside the part under the mouse or the button
        /// cursor (right of it, flipping to its left when there is no room), or else at the mouse.
        /// offset_sizeMult moves it by that many times the part's size, or by that many tiles when
        /// placed at the mouse. posX and posY, when not -1, put its bottom-left corner there
        /// instead. minWidth above zero keeps it at least that wide; otherwise it wraps at a default
        /// width and shrinks to its text. A weak tooltip does not replace one already set this
        /// frame. tooltipTail draws the small tail under it.
        /// </summary>
        public static void doTooltip(Vector2 offset_sizeMult, string title, string text, string icons = "", string topRight = "", float alpha = 1f, float minWidth = -1f, string actorID = "", int rank = 1, float posX = -1f, float posY = -1f, bool weak = false, bool tooltipTail = true)
        {
            UIManager m = I;
            if (m.frameCount <= m.tooltipBlockedUntilFrame) return;
            if (weak && m.tooltipSetThisFrame) return;
            if (title == null) title = "";
            if (text == null) text = "";
            if (icons == null) icons = "";
            if (topRight == null) topRight = "";
            if (actorID == null) actorID = "";

            ControlsManager cm = ControlsManager.I;
            UIPart anchorPart = null;
            if (cm.UIPartMouseHover != null)
            {
                if (Globals.enableButtonCursor) anchorPart = cm.UIPartMouseHover;
                else if (m.windowUnderMouse != null) anchorPart = findDeepestPartAt(cm.UIPartMouseHover, cm.mousePos());
            }

            Vector2 anchor;
            if (anchorPart != null)
                anchor = anchorPart.lastScreenPos + anchorPart.size + offset_sizeMult * anchorPart.size;
            else
            {
                float tilePixels = Game1.tileSize * (Game1.camera != null ? Game1.camera.scale : 1f);
                anchor = cm.mousePos() + new Vector2(12, -4) + offset_sizeMult * tilePixels;
            }
            if (posX != -1f) anchor.X = posX;
            if (posY != -1f) anchor.Y = posY;

            bool enforceMinWidth = minWidth > 0;
            float width = enforceMinWidth ? minWidth : tooltipDefaultWidth;
            string key = title + "\u0001" + text + "\u0001" + icons + "\u0001" + topRight + "\u0001" + width + "\u0001" + enforceMinWidth + "\u0001" + actorID + "\u0001" + rank + "\u0001" + tooltipTail;

            Tooltip t = m.tooltip;
            // An unchanged tooltip at an unchanged spot is kept as laid out; only its alpha is reset.
            if (key != m.tooltipKey || anchor != m.tooltipAnchor || t.alpha < 0)
            {
                t.setTooltip(anchor, width, title, text, icons, topRight, alpha, enforceMinWidth, actorID, rank, tooltipTail);
                // Beside a part, a box that had to flip goes to the part's left side instead of over it.
                if (anchorPart != null && posX == -1f && t.drawTail_right)
                {
                    t.position.X = Math.Max(0, anchorPart.lastScreenPos.X - t.size.X);
                    t.drawTail_right = false;
                }
                m.tooltipKey = key;
                m.tooltipAnchor = anchor;
            }
            t.alpha = alpha;
            m.tooltipSetThisFrame = true;
        }

        /// <summary>The innermost shown part of a group or grid that lies under the position.</summary>
        private static UIPart findDeepestPartAt(UIPart part, Vector2 pos)
        {
            if (part is UIGroup || part is UIGrid)
            {
                List<UIPart> children = getChildList(part);
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    UIPart child = children[i];
                    if (!child.visible || child.hiddenByMask) continue;
                    if (isPositionOverPart(child, pos)) return findDeepestPartAt(child, pos);
                }
            }
            return part;
        }

        /// <summary>
        /// Hides the tooltip and holds tooltips back for the rest of this frame and the given
        /// number of frames after it.
        /// </summary>
        public static void clearTooltip(int extraFrames = 0)
        {
            UIManager m = I;
            m.tooltipSetThisFrame = false;
            m.tooltipKey = "";
            if (m._tooltip != null) m._tooltip.alpha = -1f;
            m.tooltipBlockedUntilFrame = Math.Max(m.tooltipBlockedUntilFrame, m.frameCount + Math.Max(0, extraFrames));
        }

        /// <summary>
        /// Breaks text into lines no wider than maxWidth in the given font, at spaces. startX is
        /// how much of the first line is already used; when not even the first word fits after it,
        /// the result starts with a newline. Existing newlines are kept, and a word wider than a
        /// whole line gets a line of its own.
        /// </summary>
        public static string WrapText(string font, string text, float maxWidth, float startX = 0)
        {
            if (string.IsNullOrEmpty(text) || maxWidth <= 0) return text;
            SpriteFont f = Game1.fonts[font];
            float spaceWidth = f.MeasureString(" ").X;
            StringBuilder result = new StringBuilder();
            string[] paragraphs = text.Replace("\r", "").Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0) result.Append('\n');
                float lineWidth = p == 0 ? startX : 0;
                bool lineStart = true;
                string[] words = paragraphs[p].Split(' ');
                foreach (string word in words)
                {
                    float wordWidth = word.Length > 0 ? f.MeasureString(word).X : 0;
                    if (lineStart)
                    {
                        if (lineWidth > 0 && lineWidth + wordWidth > maxWidth)
                        {
                            result.Append('\n');
                            lineWidth = 0;
                        }
                        result.Append(word);
                        lineWidth += wordWidth;
                        lineStart = false;
                    }
                    else if (lineWidth + spaceWidth + wordWidth > maxWidth)
                    {
                        result.Append('\n');
                        result.Append(word);
                        lineWidth = wordWidth;
                    }
                    else
                    {
                        result.Append(' ');
                        result.Append(word);
                        lineWidth += spaceWidth + wordWidth;
                    }
                }
            }
            return result.ToString();
        }

        #endregion

        #region Timers and tweens

        /// <summary>
        /// After time seconds, runs the UI action with these values, as a button would
        /// (InputManager.handleUIPartInput).
        /// </summary>
        public void timer(float time, string action, string name = "", float IDnum = -1, string value = "", float fValue = -1)
        {
            UITimer t = new UITimer();
            t.timeLeft = time;
            t.action = action;
            t.name = name;
            t.IDnum = IDnum;
            t.value = value;
            t.fValue = fValue;
            timers.Add(t);
        }

        /// <summary>After time seconds, hands the task to the Tasker. The timer is known by the task's name.</summary>
        public void timer(float time, Task task)
        {
            UITimer t = new UITimer();
            t.timeLeft = time;
            t.task = task;
            t.action = task.taskID != "" ? task.taskID : task.type.ToString();
            timers.Add(t);
        }

        public bool doesTimerExist(string action)
        {
            foreach (UITimer t in timers)
                if (t.action == action) return true;
            return false;
        }

        /// <summary>Drops every waiting timer of that action.</summary>
        public void cancelTimer(string action)
        {
            timers.RemoveAll(t => t.action == action);
        }

        /// <summary>Timers run in the order they were set; one that is cancelled by an earlier one does not run.</summary>
        private void updateTimers(float elapsedTime)
        {
            foreach (UITimer t in timers)
                t.timeLeft -= elapsedTime;
            foreach (UITimer t in timers.ToArray())
            {
                if (t.timeLeft > 0) continue;
                if (!timers.Remove(t)) continue;
                if (t.task != null) Tasker.executeTask(t.task);
                else InputManager.I.handleUIPartInput(t.action, t.name, t.IDnum, t.value, t.fValue);
            }
        }

        /// <summary>
        /// Moves a part to posDest (and sizeDest) at speed pixels per second; see UITween. A new
        /// tween of a part replaces the one it had. hasDelay holds it back a moment before it starts.
        /// </summary>
        public void tween(UIPart part, float speed, Vector2 posDest, Vector2? sizeDest = null, float delay = 0, bool yoyo = false, float sizeSpeed = -1, bool easing = false, bool hasDelay = false)
        {
            if (part == null) return;
            cancelTween(part);
            if (hasDelay) delay = Math.Max(delay, tweenDefaultDelay);
            tweens.Add(new UITween(part, speed, posDest, sizeDest, delay, yoyo, sizeSpeed, easing));
        }

        public bool doesTweenExist(UIPart part)
        {
            return getTween(part) != null;
        }

        public UITween getTween(UIPart part)
        {
            foreach (UITween t in tweens)
                if (t.part == part) return t;
            return null;
        }

        /// <summary>Stops a part's tween where it is.</summary>
        public void cancelTween(UIPart part)
        {
            tweens.RemoveAll(t => t.part == part);
        }

        #endregion

        #region Damage numbers

        public void addDamageNumber(DamageNumber dn)
        {
            if (dn == null) return;
            damageNumbers.Add(dn);
        }

        /// <summary>
        /// Floats text at a world position (in tiles); (-1,-1) follows the mouse. critical makes it
        /// bigger; stack lifts it above numbers already at that spot; errorStyle shows it red and
        /// still; scaleMultOverride above zero sets its size.
        /// </summary>
        public void addDamageNumber(string text, Vector2 worldPos, bool critical = false, bool stack = false, bool errorStyle = false, float scaleMultOverride = -1)
        {
            float scaleMult = critical ? 2f : 1f;
            if (scaleMultOverride > 0) scaleMult = scaleMultOverride;
            Color? color = null;
            if (errorStyle) color = Color.Red;
            else if (critical) color = Color.Gold;
            DamageNumber dn = new DamageNumber(text, worldPos, scaleMult, color, !errorStyle);
            if (stack) stackDamageNumber(dn);
            damageNumbers.Add(dn);
        }

        /// <summary>
        /// Floats the change of an actor value over a world position, with its element icons; see
        /// DamageNumber. critical makes it bigger; stack lifts it above numbers already there.
        /// </summary>
        public void addDamageNumber(string actorValue, string prefixText, HashSet<string> prefixIcons, HashSet<string> BGIcons, float value, Vector2 worldPos, bool critical = false, bool stack = false, bool move = true)
        {
            DamageNumber dn = new DamageNumber(actorValue, prefixText, prefixIcons, BGIcons, value, "", worldPos, critical ? 2f : 1f, move);
            if (stack) stackDamageNumber(dn);
            damageNumbers.Add(dn);
        }

        /// <summary>Floats text at a screen position, such as over a window; errorStyle shows it red and still.</summary>
        public void addDamageNumber(Vector2 screenPos, string text, bool errorStyle = false)
        {
            Color? color = null;
            if (errorStyle) color = Color.Red;
            DamageNumber dn = new DamageNumber(text, screenPos, 1f, color, !errorStyle);
            dn.useWorldPos = false;
            damageNumbers.Add(dn);
        }

        private void stackDamageNumber(DamageNumber dn)
        {
            // World numbers step up by part of a tile, screen numbers by pixels.
            float step = dn.useWorldPos ? 0.4f : 30f;
            bool moved = true;
            for (int tries = 0; moved && tries < 50; tries++)
            {
                moved = false;
                foreach (DamageNumber d in damageNumbers)
                    if (Vector2.DistanceSquared(d.position, dn.position) < step * step * 0.25f)
                    {
                        dn.position.Y -= step;
                        moved = true;
                        break;
                    }
            }
        }

        #endregion
    }
}
