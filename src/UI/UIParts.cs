/*
 * Provides two interface parts used for action bars and ability panels. ActionUI shows one
 * action's icon for one actor and tints or repalettes it according to whether the actor has
 * learned the action and can use it now. It also draws rank notches or gems and a cooldown
 * counter, and turns clicks, key presses and hovering into InputManager commands, sounds and
 * tooltips. Its handleInput records hover during a frame and Draw consumes and resets it, so input
 * handling must run before drawing for the hover highlight and hover sound to work. UIPointer is a
 * proxy part that forwards input to another part, adjusting the parent position for its window and
 * for the button cursor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics.UI
{
    /// <summary>
    /// Icon slot for one action of one actor. quickslotMode decides whether it behaves as a
    /// quickslot on the bottom bar or as an entry in the class abilities view.
    /// </summary>
    public class ActionUI : UIPart
    {
        private string _action = "";
        /// <summary>
        /// Setting the action refreshes icon and tooltip data from Data.actions, blanks them for
        /// unknown IDs, and picks the rank palette.
        /// </summary>
        public string action
        {
            get { return _action; }
            set
            {
                _action = value;
                if (Data.actions.ContainsKey(_action))
                {
                    actionIcon = Data.actions[_action].icon;
                    tooltipTitle = Data.actions[_action].name;
                    tooltip = Data.actions[_action].tooltip;
                    tooltipIcons = Data.actions[_action].tooltipIcons;
                }
                else
                {
                    actionIcon = "";
                    tooltipTitle = "";
                    tooltip = "";
                    tooltipIcons = "";
                }
                // This is the default palette when no class lists the action. Otherwise the first
                // class in Data.actorClasses enumeration order that contains the action supplies
                // its UI palette. Rank notches and gems read this field.
                pR = "pR";
                //this is the main stuff for customizing color of ranks for allies abilities
                foreach (string s in Data.actorClasses.Keys)
                {
                    if (Data.actorClasses[s].actions.Contains(_action))
                    {
                        pR = Data.actorClasses[s].paletteUI;
                        break;
                    }
                }
            }
        }
        private string actionIcon = "";
        public bool disabled = false;
        /// <summary>
        /// When true, usability (MP, silence, turn and cooldown) is checked and shown. When false,
        /// only the learned state is shown.
        /// </summary>
        private bool quickslotMode;
        /// <summary>
        /// handleInput sets hover during a frame. Draw copies it here and clears it, so handleInput
        /// can tell whether the hover has just begun.
        /// </summary>
        private bool previousHover = false;
        private bool hover = false;

        private string _actorID = "";
        /// <summary>
        /// Any ID that ZoneManager cannot resolve to an actor is stored as an empty string, so
        /// later lookups find no actor.
        /// </summary>
        public string actorID
        {
            get { return _actorID; }
            set
            {
                _actorID = value;
                if (ZoneManager.I.getActor(_actorID) == null) _actorID = "";
            }
        }

        public ActionUI(string name, string action = "", string actorID = "", bool quickslotMode = true)
        {
            this.name = name;
            // The action is assigned before actorID, and both go through their setters.
            this.action = action;
            this.actorID = actorID;
            font = "generic";
            this.quickslotMode = quickslotMode;
            size = new Vector2(32, 32);
            blockButtonCursorWhileHoldingActor = true;
            blockButtonCursorWhileHoldingItem = true;
        }

        /// <summary>
        /// Decides tint, interactivity and icon palette from the actor's knowledge and current
        /// state. It then queues the icon, a highlight, rank marks, and either the slot text or a
        /// cooldown counter. Nothing is drawn unless the action exists in Data.actions.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth)
        {
            if (!visible) return;
            if (action == "") return;
            if (!Data.actions.ContainsKey(_action)) return;
            Actor a = ZoneManager.I.getActor(_actorID);
            int abilityKnowsMaxRank = 1;
            int actorKnowsRank = 0; //this is to compare if the unit knows the rank
            int baseActorKnowsRank = 0;
            Action actionAccessed = Data.actions[_action];
            abilityKnowsMaxRank = actionAccessed.maxRank;
            // These locals shadow the field pR. They palette the icon itself, while the rank marks
            // keep using the field set by the action setter.
            string pR = actionAccessed.icon_pR;
            string pG = actionAccessed.icon_pG;
            string pB = actionAccessed.icon_pB;
            if (a != null)
            {
                color = Color.White;
                interactive = true;
                canBePointedAtByButtonCursor = true;
                actorKnowsRank = (int)a.getActorValue(_action, false, false);
                baseActorKnowsRank = (int)a.getBaseActorValue(_action, false, false);
                // An action counts as learned if the actor has a rank in it, the action has no
                // ranks (maxRank 0), it is innate to the actor's type, or the actor's type has
                // iAmABoat set.
                bool learnedAction = (actorKnowsRank > 0 || abilityKnowsMaxRank == 0 || Data.actorTypes_array[a.actorTypeIDnum].innateActions.Contains(_action)) || Data.actorTypes_array[a.actorTypeIDnum].iAmABoat;
                if (!learnedAction)
                {
                    // Transparent makes the rest of Draw skip the icon, the highlight and the rank
                    // marks.
                    color = Color.Transparent; //mostly because the action UI we're using doesn't have a darkened effect if you can't learn it right now
                    if (!quickslotMode) //we don't use the special icons if it's a quickslot (bottom bar)
                    {
                        color = Globals.ability_notLearned;
                        // Actions with an icon palette are shown untinted in the unusableAction
                        // palette instead of being tinted.
                        if (pR != "")
                        {
                            color = Color.White;
                            pR = "unusableAction";
                            pG = "unusableAction";
                            pB = "unusableAction";
                        }
                    }
                    // Unlearned quickslots are also skipped by the button cursor.
                    if (quickslotMode) canBePointedAtByButtonCursor = false;
                    interactive = false;
                }
                else if (quickslotMode) //if you have, check if you can use
                {
                    // MP cost is computed at the actor's current rank.
                    int mpCost = (int)actionAccessed.mpCost.calculate(a, null, actorKnowsRank);
                    // Usable requires all three: being outside combat, or in combat on this
                    // actor's turn before it has acted; not being silenced, unless the action
                    // costs no MP; and a cost no higher than the current MP.
                    bool enoughMpToCastIt = (!ZoneManager.I.combatMode || (!ZoneManager.I.currentTurnActed && ZoneManager.I.currentTurn == _actorID)) && (mpCost <= 0 || a.getActorValue("silence", true, false) <= 0) && (mpCost <= a.getActorValue(Data.avIndex_MP, true, false));
                    // True when no cooldown from this action remains.
                    bool cooldown = a.getActorValueFromSource("cooldown", _action, true) <= 0;

                    if (!enoughMpToCastIt || !cooldown)
                    {
                        if (pR != "")
                        {
                            pR = "unusableAction";
                            pG = "unusableAction";
                            pB = "unusableAction";
                        }
                        color = Globals.ability_notUsable;
                    }
                    interactive = false;
                }
            }
            else
            {
                // Without an actor the icon is dimmed, cannot be used, and in quickslot mode is
                // skipped by the button cursor.
                color = Globals.ability_notLearned;
                interactive = false;
                if (quickslotMode) canBePointedAtByButtonCursor = false;
            }
            if (color != Color.Transparent)
            {
                if (actionIcon.StartsWith("item_")) //it's an ability for an item
                {
                    // Item-backed actions draw the item named by the icon ID after its
                    // five-character prefix, offset by Game1.tileVector2.
                    Item dummyItem = new Item(actionIcon.Remove(0, 5));
                    dummyItem.Draw(position + parentPosition + Game1.tileVector2, -1, -1, new Color(255, 255, 255, 255), 2f, 2f, depth, 9999, new bool?(true));
                }
                else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(actionIcon, position + parentPosition, color, 2f, depth, pR, pG, pB));
            }
            if (_action != "" && color != Color.Transparent)
            {
                if (!disabled)
                {
                    // The action currently chosen for casting gets a yellow frame, and a hovered
                    // quickslot gets a white one, each at a depth just off the icon's.
                    if (InputManager.I.actionToCast == _action) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("icon_highlight", position + parentPosition, Color.Yellow, 2f, depth - 0.0000006f));
                    else if (quickslotMode && hover) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("icon_highlight", position + parentPosition, Color.White, 2f, depth - 0.0000006f));
                }
                // Rank marks use the base rank, not the current rank read earlier.
                if (Globals.USE_NOTCHES_FOR_RANKS) drawRankNotches(parentPosition, depth, abilityKnowsMaxRank, baseActorKnowsRank);
                else drawRankGems(parentPosition, depth, abilityKnowsMaxRank, baseActorKnowsRank);
            }
            // Slot text takes priority. Without text, an action still cooling down shows its
            // remaining time instead.
            if (text != "") drawText(text, textPosition, font, parentPosition, depth);
            else if (a != null && a.getActorValueFromSource("cooldown", _action, true) > 0f)
            {
                //Drawing the time remaining for actions on cooldown
                float xOff = 5;
                float abilityTimeLeft = a.getDurationOfActorValueEffect("cooldown", _action);
                // The remaining duration is divided by 30 and rounded up, so 95 becomes 4. A count
                // below 10 is drawn at x 9 instead of 5.
                abilityTimeLeft = (float)Math.Ceiling((float)abilityTimeLeft / 30f);
                if (abilityTimeLeft < 10) xOff = 9;
                drawText("@" + abilityTimeLeft.ToString(), position + new Vector2(xOff, 6), "thickIcons", parentPosition, depth - 0.00000012f, null, 1f, "Black");
            }
            // Records where and at what depth the slot was last drawn, then hands the hover flag
            // over to the next frame.
            lastScreenPos = position + parentPosition;
            lastDepth = depth;
            previousHover = hover;
            hover = false;
        }
        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            // Only the parent position is tested against the mask, not the icon's full area.
            if (mask.Contains(new Point((int)parentPosition.X, (int)parentPosition.Y)))
                Draw(parentPosition, depth);
        }

        /// <summary>
        /// Places small notches, plus one big main notch for even rank counts, around an anchor of
        /// (14, 26). Rank 1 has no mark, so marks cover ranks 2 to maxRanks. Counts below 2, or of
        /// 8 or more, draw nothing. With maxRanks 3 the notches sit at x 12 and 18.
        /// </summary>
        private void drawRankNotches(Vector2 parentPosition, float depth, int maxRanks, int ranksKnown)
        {
            if (maxRanks < 2) return;
            Vector2 parentOffset = new Vector2(7, 13)*2;
            Vector2 offsetMod = new Vector2(2, 0);
            Vector2 offsetMod2 = new Vector2(4, 0);
            switch (maxRanks)
            {
                case 2: //1 main
                    drawRankNotch(true, parentPosition, parentOffset, depth, 2, ranksKnown);
                    break;
                case 3:
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod, depth, 2, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2, depth, 3, ranksKnown);
                    break;
                case 4: //1 main
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2, depth, 2, ranksKnown);
                    drawRankNotch(true, parentPosition, parentOffset, depth, 4, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod, depth, 3, ranksKnown);
                    break;
                case 5:
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2 - offsetMod, depth, 2, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod, depth, 3, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2, depth, 4, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod2, depth, 5, ranksKnown);
                    break;
                case 6: //1 main
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2 - offsetMod2, depth, 2, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2, depth, 4, ranksKnown);
                    drawRankNotch(true, parentPosition, parentOffset, depth, 6, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod, depth, 5, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod2 + offsetMod, depth, 3, ranksKnown);
                    break;
                case 7:
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2 - offsetMod2 - offsetMod, depth, 2, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod2 - offsetMod, depth, 3, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset - offsetMod, depth, 4, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2, depth, 5, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod2, depth, 6, ranksKnown);
                    drawRankNotch(false, parentPosition, parentOffset + offsetMod2 + offsetMod2 + offsetMod2, depth, 7, ranksKnown);
                    break;
                case 8: //1 main
                    break;
                case 9:
                    break;
            }
        }

        /// <summary>
        /// A notch is filled and takes the class palette once ranksKnown reaches its rank.
        /// mainNotch only picks between the big and small textures, and the slot tint is halved.
        /// </summary>
        private void drawRankNotch(bool mainNotch, Vector2 parentPosition, Vector2 offset, float depth, int rank, int ranksKnown)
        {
            string palette = "";
            string fill = "rank_bigNotch_empty";
            if (ranksKnown >= rank)
            {
                fill = "rank_bigNotch_filled";
                palette = pR;
            }
            if (!mainNotch)
            {
                fill = "rank_notch_empty";
                if (ranksKnown >= rank) fill = "rank_notch_filled";
            }
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(fill, position + parentPosition + offset, null, color*0.5f, 0, Vector2.Zero, 2, SpriteEffects.None, depth - 0.00000006f, palette));

        }

        /// <summary>
        /// Uses the same scheme as the notches, but with fixed x offsets along y 26. The five-rank
        /// layout uses two main gems.
        /// </summary>
        private void drawRankGems(Vector2 parentPosition, float depth, int maxRanks, int ranksKnown)
        {
            if (maxRanks < 2) return;
            float yOffset = 26;
            switch (maxRanks)
            {
                case 2: //1 main
                    drawRankGem(true, parentPosition, new Vector2(12, yOffset), depth, 2, ranksKnown);
                    break;
                case 3:
                    drawRankGem(false, parentPosition, new Vector2(10, yOffset), depth, 2, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(16, yOffset), depth, 3, ranksKnown);
                    break;
                case 4: //1 main
                    drawRankGem(false, parentPosition, new Vector2(6, yOffset), depth, 2, ranksKnown);
                    drawRankGem(true, parentPosition, new Vector2(12, yOffset), depth, 4, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(20, yOffset), depth, 3, ranksKnown);
                    break;
                case 5:
                    drawRankGem(false, parentPosition, new Vector2(4, yOffset), depth, 2, ranksKnown);
                    drawRankGem(true, parentPosition, new Vector2(8, yOffset), depth, 3, ranksKnown);
                    drawRankGem(true, parentPosition, new Vector2(16, yOffset), depth, 4, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(22, yOffset), depth, 5, ranksKnown);
                    break;
                case 6: //1 main
                    drawRankGem(false, parentPosition, new Vector2(4, yOffset), depth, 2, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(8, yOffset), depth, 3, ranksKnown);
                    drawRankGem(true, parentPosition, new Vector2(12, yOffset), depth, 4, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(18, yOffset), depth, 5, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(22, yOffset), depth, 6, ranksKnown);
                    break;
                case 7:
                    drawRankGem(false, parentPosition, new Vector2(2, yOffset), depth, 2, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(6, yOffset), depth, 4, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(10, yOffset), depth, 3, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(16, yOffset), depth, 5, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(20, yOffset), depth, 6, ranksKnown);
                    drawRankGem(false, parentPosition, new Vector2(24, yOffset), depth, 7, ranksKnown);
                    break;
                case 8: //1 main
                    break;
                case 9:
                    break;
            }
        }
        /// <summary>
        /// Works like drawRankNotch with gem textures at 0.6 of the tint. Depth steps down by rank,
        /// so each gem in a slot gets its own depth.
        /// </summary>
        private void drawRankGem(bool mainGem, Vector2 parentPosition, Vector2 offset, float depth, int rank, int ranksKnown)
        {
            string palette = "";
            string fill = "rank_mainGem_empty";
            if (ranksKnown >= rank)
            {
                fill = "rank_mainGem_filled";
                palette = pR;
            }
            if (!mainGem)
            {
                fill = "rank_gem_empty";
                if (ranksKnown >= rank) fill = "rank_gem_filled";
            }
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(fill, position + parentPosition + offset, null, color*0.6f, 0, Vector2.Zero, 2, SpriteEffects.None, depth - 0.00000006f * rank, palette));
        }

        /// <summary>
        /// Mouse path. Releasing the left button on a learned action sends the quickslot or
        /// class-abilities command for this actor, plays a sound and returns true; otherwise a
        /// learned action reports hover. Returns false for unknown, disabled or masked actions, and
        /// after hover or tooltip handling.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition)
        {
            if (disabled) return false;
            if (hiddenByMask) return false;
            Action a;
            Data.actions.TryGetValue(action, out a);
            if (a == null) return false;
            bool playerKnowsAction = false;
            Actor ownerActor = ZoneManager.I.getActor(_actorID);
            // Uses the same learned rule as Draw.
            if (ownerActor != null && action != "") playerKnowsAction = (ownerActor.getActorValue(_action, false, false) > 0 || a.maxRank == 0 || Data.actorTypes_array[ownerActor.actorTypeIDnum].innateActions.Contains(_action)) || Data.actorTypes_array[ownerActor.actorTypeIDnum].iAmABoat;

            // When the left button is released on an unlearned action, the hover branch is skipped
            // as well.
            if (ControlsManager.I.commandReleased["lm"])
            {
                color = Color.White;
                if (playerKnowsAction)
                {
                    if (quickslotMode) InputManager.I.handleUIPartInput("quickslot_classAbilities_lm", action, -1, actorID); //this is the quickslot
                    else InputManager.I.handleUIPartInput("classAbilities_lm", action, -1, actorID); //this is the class abilities
                    SoundManager.I.playSound("sfx_switchOption", pitchChange: 0.0f);
                    return true;
                }
            }
            else if (playerKnowsAction)
            {
                if (quickslotMode) InputManager.I.handleUIPartInput("quickslot_classAbilities_hover", action, -1, actorID);
                else InputManager.I.handleUIPartInput("classAbilities_hover", action, -1, actorID);
                // The click sound plays only on the first frame of a quickslot hover, using the
                // flag Draw saved.
                if (quickslotMode) if (!previousHover) SoundManager.I.playSound("sfx_ui_click", pitchChange: 0.0f);
                hover = true;
            }
            // On ability lists in debug mode, a right press captures this part as UIPartMouseDown.
            // While it is captured, the sign of the scroll wheel change adds or removes one rank,
            // updates numRanksBought when the action is tracked there, and shows the new value in
            // a tooltip.
            if (Globals.debugMode && !quickslotMode)
            {
                if (ControlsManager.I.commandPressed["rm"])
                {
                    ControlsManager.I.UIPartMouseDown = this;
                    return true;
                }
                if (ControlsManager.I.UIPartMouseDown == this)
                {
                    //character creation mode!
                    ZoneManager.I.getActor(actorID).modifyAV(action, Math.Sign(ControlsManager.I.scrollWheelChange));
                    if (ZoneManager.I.getActor(actorID).numRanksBought.ContainsKey(action)) ZoneManager.I.getActor(actorID).numRanksBought[action] += Math.Sign(ControlsManager.I.scrollWheelChange);
                    UIManager.doTooltip(Vector2.Zero, "", action, ZoneManager.I.getActor(actorID).getActorValue(action, true, false).ToString());
                    return true;

                }

            }
            if (playerKnowsAction) Game1.setCursor("handPoint");
            // For item actions whose own tooltip is empty, the name, description, icons and corner
            // text come from the item instead. A tooltip appears only when there is an owner
            // actor, and in quickslot mode only for learned actions. The rank passed is at least
            // 1.
            if (UIManager.tryTooltip(quickslotMode) && action != "")
            {
                string nameMod = a.name;
                string tT = a.tooltip;
                string tI = a.getTooltipIcons(ZoneManager.I.getActor(actorID));
                string tTR = a.tooltipTopRight;
                if (actionIcon.StartsWith("item_")) //it's an ability for an item
                {
                    if (a.tooltip == "")
                    {
                        Item dummyItem = new Item(actionIcon.Remove(0, 5));
                        nameMod = dummyItem.getNameString();
                        tT = dummyItem.getDescription(false);
                        tI = dummyItem.getIconsString(false);
                        tTR = dummyItem.getTopRightTooltipString();
                    }
                    
                }
                if (ownerActor != null)
                    if (!quickslotMode || playerKnowsAction)
                    {
                        UIManager.doTooltip(Vector2.Zero, nameMod, tT, tI, tTR, 1, -1, actorID, (int)Math.Max(1, ownerActor.getActorValue(_action, false, false)));
                    }
            }
            return false;
        }
        /// <summary>
        /// Key path: dispatches like a mouse click, but on release of the named command, and it
        /// also checks visibility. Falls through to the mouse handler when the key did not fire or
        /// the action is unlearned, so hover and tooltips still update.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition, string pushKeyNameOverride)
        {
            if (!visible) return false;
            if (disabled) return false;
            if (hiddenByMask) return false;
            Actor ownerActor = ZoneManager.I.getActor(_actorID);
            bool playerKnowsAction = false;
            if (ownerActor != null && action != "") playerKnowsAction = (ownerActor.getActorValue(_action, false, false) > 0 || (Data.actions.ContainsKey(_action) && Data.actions[_action].maxRank == 0) || Data.actorTypes_array[ownerActor.actorTypeIDnum].innateActions.Contains(_action)) || Data.actorTypes_array[ownerActor.actorTypeIDnum].iAmABoat;

            string key = pushKeyNameOverride;
            if (ControlsManager.I.commandReleased[key])
            {
                if (playerKnowsAction)
                {
                    if (quickslotMode) InputManager.I.handleUIPartInput("quickslot_classAbilities_lm", action, -1, actorID); //this is the quickslot
                    else InputManager.I.handleUIPartInput("classAbilities_lm", action, -1, actorID); //this is the class abilities
                    SoundManager.I.playSound("sfx_switchOption");
                    return true;
                }
            }
            return handleInput(parentPosition);
        }
    }

    //UI parent object that lets you pass mouse inputs to a specific UI part
    public class UIPointer : UIPart
    {
        /// <summary>
        /// The part that receives every forwarded input.
        /// </summary>
        public UIPart partToPassInputsTo;
        /// <summary>
        /// When set, its position is added to the parent position before keyed input is forwarded.
        /// </summary>
        Window windowToDeriveParentPositionFrom;
        /// <summary>
        /// Toggles between calls of the mouse handler, so only every other call is forwarded.
        /// </summary>
        bool passedInputsInThisFrame = false;
        public bool enableForMouseInputs = false;

        /// <summary>
        /// Creates a pointer with no target; partToPassInputsTo must be assigned before any input
        /// reaches it.
        /// </summary>
        public UIPointer()
        {
            position = Vector2.Zero;
            size = Vector2.Zero;
            tooltip = "";
            texture = "";
        }

        public UIPointer(UIPart partToPassInputsTo, Vector2 position, Vector2 size, Window windowToDeriveParentPositionFrom = null)
        {
            this.partToPassInputsTo = partToPassInputsTo;
            this.position = position;
            this.size = size;
            this.windowToDeriveParentPositionFrom = windowToDeriveParentPositionFrom;
        }

        public override bool Update(float elapsedTime)
        {
            return base.Update(elapsedTime);
        }

        public override void Draw(Vector2 parentPosition, float depth)
        {
            base.Draw(parentPosition, depth);
        }

        /// <summary>
        /// Forwards the parameterless input call unchanged.
        /// </summary>
        public override bool handleInput()
        {
            return partToPassInputsTo.handleInput();
        }

        /// <summary>
        /// Mouse input is forwarded only when enableForMouseInputs is set, and it is sent as a
        /// left-button keyed call. Calls alternate: the first forwards and returns the target's
        /// result, and the next forwards nothing, resets the toggle and returns true.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition)
        {
            //double usage to let the mouse do something
            if (!enableForMouseInputs) return false;
            if (!passedInputsInThisFrame)
            {
                passedInputsInThisFrame = true;
                return partToPassInputsTo.handleInput(parentPosition, "lm");
                
            }
            else
            {
                passedInputsInThisFrame = false;
                return true;
                
            }
        }

        /// <summary>
        /// In button cursor mode the position is shifted back by buttonCursorOffset_input before
        /// forwarding.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition, string inputKey)
        {
            if (windowToDeriveParentPositionFrom != null) parentPosition += windowToDeriveParentPositionFrom.position;
            if (InputManager.I.buttonCursorMode) return partToPassInputsTo.handleInput(parentPosition - buttonCursorOffset_input, inputKey);
            else return partToPassInputsTo.handleInput(parentPosition, inputKey);
        }
    }

}
