/*
 * Builds the character class window for one actor and keeps it in step with that actor's state.
 * reassign_classWindow validates the requested actor and class and stores them in
 * classWindow_actorID and classWindow_class. It then sets up the header, inventory and class
 * icons, and calls update_classInfo to refresh the grid of class buttons. Next it fills three
 * nine-slot grids (abilities, support abilities, stats) with costs, rank-up buttons and cursor
 * links, and can finally show the window. update_classInfo also grows the game state's
 * knownClasses list and checks the class achievement. switch_classWindow_group picks which grid is
 * shown, which in turn decides whether the next refresh shows the chosen-ability marker.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// An empty newActorID reuses the stored actor, and an empty classID reuses the stored
        /// class. makeWindowVisible adds the opening bump and sound, and shows the window once
        /// every part is filled. Any early return leaves the window's parts as they were, but the
        /// selection flags below may already have been reset.
        /// </summary>
        public void reassign_classWindow(string newActorID = "", string classID = "", bool makeWindowVisible = false)
        {
            Actor actor;
            // While character stats are hidden, the window is only hidden and none of its content
            // is rebuilt.
            if (this.hideCharstats)
            {
                this.classWindow.visible = false;
            }
            else
            {
                // Each refresh abandons any class-slot selection in progress and hides the confirm
                // window, so a pending choice never survives a change of actor or class.
                this.confirmWindow.visible = false;
                this.selectingNewClass = false;
                this.selectingNewSecondary = false;
                this.selectingNewClass3 = false;
                this.selectingNewClass4 = false;
                // && binds tighter than ||, so the bump and sound play when the window is opening,
                // or when a different non-empty actor is requested. A plain refresh of the same
                // actor stays silent.
                if (makeWindowVisible && (!this.classWindow.visible || newActorID != this.classWindow_actorID && newActorID != ""))
                {
                    this.classWindow.anim_scaleOffset = 0.03f;
                    SoundManager.I.playSound("sfx_quietThunk", 1f, 0.0f, 0.0f, false);
                }
                if (newActorID != "")
                {
                    // A missing actor ends the refresh before classWindow_actorID is overwritten,
                    // so the previous actor stays selected.
                    actor = ZoneManager.I.getActor(newActorID, false, false, false, false);
                    if (actor == null)
                        return;
                    // Boat actor types never get a class window. It is hidden and the stored actor
                    // is left unchanged.
                    if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                    {
                        this.classWindow.visible = false;
                        return;
                    }
                    // A held value of type actorClass belongs to the previously shown actor, so it
                    // is dropped when the window switches to someone else.
                    if (this.classWindow_actorID != newActorID && this.heldValueType == InputManager.heldType.actorClass)
                        this.clearHeldValue();
                    this.classWindow_actorID = newActorID;
                }
                else
                    actor = ZoneManager.I.getActor(this.classWindow_actorID, false, false, false, false);
                // The requested class and the stored class must each be empty (none chosen yet)
                // or a key of Data.actorClasses, or nothing is refreshed.
                if (classID != "" && !Data.actorClasses.ContainsKey(classID) || this.classWindow_class != "" && !Data.actorClasses.ContainsKey(this.classWindow_class))
                    return;
                // After this, the locals only mirror the fields, so the rest of the method works
                // on the stored actor and class.
                if (classID != "")
                    this.classWindow_class = classID;
                classID = this.classWindow_class;
                newActorID = this.classWindow_actorID;
                if (actor == null)
                    return;
                // When the window is closed and no class has been picked, the actor's primary
                // class becomes the selected class.
                if (!this.classWindow.visible && classID == "")
                {
                    classID = actor.actorClass;
                    this.classWindow_class = actor.actorClass;
                }
                // Actors that are not fully controllable can only be inspected in build mode.
                if (this.classWindow_actorID == "" || actor == null || !actor.canControlFullyIfControllable && this.currentMode != InputManager.gameMode.build)
                    return;
                // In combat the window opens only if the actor whose turn it is can reach the
                // target actor's tile under the check's given arguments.
                if (ZoneManager.I.combatMode && ZoneManager.I.getCurrentActor() != null && !this.checkIfCanReachTileCoordInCurrentMode(ZoneManager.I.getCurrentActor().positionTC, actor.positionTC, 0, false, true, "lm"))
                    return;
                this.classWindow.uiPartsDict["charNext"].visible = true;
                this.classWindow.uiPartsDict["charPrev"].visible = true;
                // Browsing to the next or previous character is disabled in combat, and also with
                // a single party member outside a boat zone.
                if (Game1.currentGameState.partyActors.Count == 1 && !ZoneManager.I.z.boatZone || ZoneManager.I.combatMode)
                {
                    this.classWindow.uiPartsDict["charNext"].visible = false;
                    this.classWindow.uiPartsDict["charPrev"].visible = false;
                }
                // On opening, the button cursor is placed on the primary-class button, unless it
                // is already in cursor mode and confined to this window.
                if (!this.classWindow.visible && (this.buttonCursor_restrictToWindow != this.classWindow || !this.buttonCursorMode))
                    this.pointButtonCursorAt(this.classWindow, "changeClass", true);
                this.classWindow.uiPartsDict["charEdit"].visible = false;
                // The appearance editor shows in build mode, or for a controllable actor that may
                // edit its appearance.
                if (this.currentMode == InputManager.gameMode.build || actor.controllable && actor.canEditAppearance)
                    this.classWindow.uiPartsDict["charEdit"].visible = true;
                UIManager.I.bringWindowToFront(this.classWindow);
                this.classWindow.actorIDToEncircle = this.classWindow_actorID;
                // The inventory sack and its background appear only for actor types that can carry
                // items or weapons, or in build mode. The same flag hides the inventory stat entry
                // below.
                bool canUseInventory = Data.actorTypes_array[actor.actorTypeIDnum].canCarryItemsOrWeapons || this.currentMode == InputManager.gameMode.build;
                this.classWindow.uiPartsDict["invSack"].visible = canUseInventory;
                this.classWindow.uiPartsDict["sackBG"].visible = canUseInventory;
                if (canUseInventory)
                {
                    // The sack takes the actor's cloth palette, except that the palette "pB" is
                    // replaced by "pInventory".
                    if (actor.clothPalette == "pB")
                        this.classWindow.uiPartsDict["invSack"].pR = "pInventory";
                    else
                        this.classWindow.uiPartsDict["invSack"].pR = actor.clothPalette;
                }
                // The rescan is forced, so knownClasses and every class button are refreshed on
                // each call, not only while the list is empty.
                this.update_classInfo(this.classWindow_actorID, true);
                List<string> heldUpgrades = new List<string>();
                // Only the count of held upgrades is used. An upgrade slot with IDnum n can be
                // reached by the cursor only when more than n upgrades are held. For example, with
                // 2 upgrades held, slots 0 and 1 are reachable and slot 2 is not.
                foreach (ActorValue actorValue in Data.avs.Values)
                {
                    if (actorValue.showAsUpgradeIcon && actor.getActorValue(actorValue.ID, true, false) > 0f)
                        heldUpgrades.Add(actorValue.ID);
                }
                // Every part of the charStats group is cast to UIActorContent, so a part of
                // another type there would throw InvalidCastException.
                foreach (UIActorContent uiPart in ((UIGroup) this.classWindow.uiPartsDict["charStats"]).uiParts)
                {
                    uiPart.value = this.classWindow_actorID;
                    if (uiPart.stat == "inventory")
                        uiPart.visible = canUseInventory;
                    if (uiPart.stat == "upgrades")
                        uiPart.canBePointedAtByButtonCursor = heldUpgrades.Count > uiPart.IDnum;
                }
                // Each selectable class has a button part keyed by its class ID. Bringing that
                // part forward keeps the selected class drawn above its neighbours.
                if (Data.actorClasses[this.classWindow_class].selectableClass)
                    this.classWindow.bringUIPartToFront(this.classWindow_class);
                UIManager.I.bringWindowToFront(this.classWindow);
                // The spendable XP, total XP and stars of the selected class each stay 0 when the
                // actor lacks the matching value.
                int classXP = 0;
                int classTotalXP = 0;
                int classStars = 0;
                // The stars spent are totalled over the whole actor, while classStars below counts
                // only the selected class.
                int starsSpent = actor.getTotalStarsSpent();
                // The value names are built from the class's actorValueXP, with the suffixes
                // "_total" and "_stars" for total XP and stars. Casting to int drops any fraction.
                if (actor.hasActorValue(Data.actorClasses[this.classWindow_class].actorValueXP))
                    classXP = (int) actor.getActorValue(Data.actorClasses[this.classWindow_class].actorValueXP, true, false);
                if (actor.hasActorValue(Data.actorClasses[this.classWindow_class].actorValueXP + "_total"))
                    classTotalXP = (int) actor.getActorValue(Data.actorClasses[this.classWindow_class].actorValueXP + "_total", true, false);
                if (actor.hasActorValue(Data.actorClasses[this.classWindow_class].actorValueXP + "_stars"))
                    classStars = (int) actor.getActorValue(Data.actorClasses[this.classWindow_class].actorValueXP + "_stars", true, false);
                this.classWindow.uiPartsDict["currentSelectedClass"].text = Data.actorClasses[this.classWindow_class].name;
                this.classWindow.uiPartsDict["currentSelectedClass"].tooltipTitle = Data.actorClasses[this.classWindow_class].name;
                this.classWindow.uiPartsDict["currentSelectedClass"].tooltip = Data.actorClasses[this.classWindow_class].description;
                this.classWindow.uiPartsDict["actorXP"].text = classXP + "xp";
                this.classWindow.uiPartsDict["actorTotalXP"].text = classTotalXP + "xp";
                this.classWindow.uiPartsDict["actorTotalStars"].text = starsSpent + "*";
                // This default form covers counts above three, for example 4 gives "*4". Counts 0
                // to 3 are replaced below by that many asterisks.
                this.classWindow.uiPartsDict["actorStars"].text = "*" + classStars;
                this.classWindow.uiPartsDict["actorStars"].visible = true;
                if (classStars == 0)
                    this.classWindow.uiPartsDict["actorStars"].visible = false;
                // The star text starts at X 159 and moves to 156 for "***" so the wider text fits.
                this.classWindow.uiPartsDict["actorStars"].position.X = 159f;
                if (classStars == 0)
                    this.classWindow.uiPartsDict["actorStars"].text = "";
                if (classStars == 1)
                    this.classWindow.uiPartsDict["actorStars"].text = "*";
                if (classStars == 2)
                    this.classWindow.uiPartsDict["actorStars"].text = "**";
                if (classStars == 3)
                {
                    this.classWindow.uiPartsDict["actorStars"].position.X = 156f;
                    this.classWindow.uiPartsDict["actorStars"].text = "***";
                }
                this.classWindow.uiPartsDict["actorTotalStars"].visible = true;
                if (starsSpent == 0)
                    this.classWindow.uiPartsDict["actorTotalStars"].visible = false;
                // The total stars text is left-padded with spaces to six characters. For example,
                // 4 stars spent gives "4*" and then "    4*".
                while (this.classWindow.uiPartsDict["actorTotalStars"].text.Length < 6)
                    this.classWindow.uiPartsDict["actorTotalStars"].text = " " + this.classWindow.uiPartsDict["actorTotalStars"].text;

                int xp1 = 0;
                int xp2 = 0;

                // An unknown primary class is reset through ActorClass.changeClass and an unknown
                // secondary class is cleared, because the lines below index Data.actorClasses
                // directly with these keys.
                if (!Data.actorClasses.TryGetValue(actor.actorClass, out ActorClass temp))
                    ActorClass.changeClass(actor, "");
                if (!Data.actorClasses.TryGetValue(actor.secondaryClass, out temp))
                    actor.secondaryClass = "";

                xp1 = (int) actor.getActorValue(Data.actorClasses[actor.actorClass].actorValueXP, false, false);
                xp2 = (int) actor.getActorValue(Data.actorClasses[actor.secondaryClass].actorValueXP, false, false);
                // Missing class slots show the "classIcon_none" icon. Slots with a known class
                // show that class's icon.
                if (Data.actorClasses.ContainsKey(actor.actorClass))
                {
                    this.classWindow.uiPartsDict["primaryClassIcon"].texture = Data.actorClasses[actor.actorClass].icon;
                }

                if (actor.secondaryClass == "" || !Data.actorClasses.ContainsKey(actor.secondaryClass))
                {
                    this.classWindow.uiPartsDict["secondaryClassIcon"].texture = "classIcon_none";
                }
                else
                {
                    this.classWindow.uiPartsDict["secondaryClassIcon"].texture = Data.actorClasses[actor.secondaryClass].icon;
                }

                if (actor.actorClass3 == "" || !Data.actorClasses.ContainsKey(actor.actorClass3))
                    this.classWindow.uiPartsDict["changeClass3"].texture = "classIcon_none";
                else
                    this.classWindow.uiPartsDict["changeClass3"].texture = Data.actorClasses[actor.actorClass3].icon;
                if (actor.actorClass4 == "" || !Data.actorClasses.ContainsKey(actor.actorClass4))
                    this.classWindow.uiPartsDict["changeClass4"].texture = "classIcon_none";
                else
                    this.classWindow.uiPartsDict["changeClass4"].texture = Data.actorClasses[actor.actorClass4].icon;

                // The reticle sits 3 pixels up and left of the selected class's button. For
                // example, a button at (40, 60) puts the reticle at (37, 57). Classes that are not
                // selectable have no button, so the reticle is hidden.
                if (Data.actorClasses[classID].selectableClass)
                {
                    this.classWindow.uiPartsDict["classReticle"].position = this.classWindow.uiPartsDict[classID].position - Vector2.One * 3;
                    this.classWindow.uiPartsDict["classReticle"].visible = true;
                    this.classWindow.bringUIPartToFront("classReticle");
                }
                else
                    this.classWindow.uiPartsDict["classReticle"].visible = false;
                // The third class slot shows with an extraClasses value above 0, and the fourth
                // with a value above 1. Build mode or a slot that is already filled also shows
                // each one. For example, extraClasses 1 with an empty fourth slot shows only slot
                // 3.
                this.classWindow.uiPartsDict["changeClass3"].visible = false;
                this.classWindow.uiPartsDict["changeClass4"].visible = false;
                if (actor.getActorValue("extraClasses", true, false) > 0.0 || this.currentMode == InputManager.gameMode.build || !(actor.actorClass3 == ""))
                    this.classWindow.uiPartsDict["changeClass3"].visible = true;
                if (actor.getActorValue("extraClasses", true, false) > 1.0 || this.currentMode == InputManager.gameMode.build || !(actor.actorClass4 == ""))
                    this.classWindow.uiPartsDict["changeClass4"].visible = true;
                ((UIActorContent) this.classWindow.uiPartsDict["portrait"]).value = this.classWindow_actorID;
                ((UIActorContent) this.classWindow.uiPartsDict["controllable"]).value = this.classWindow_actorID;
                ((UIActorContent) this.classWindow.uiPartsDict["name"]).value = this.classWindow_actorID;
                ((UIActorContent) this.classWindow.uiPartsDict["support1"]).value = this.classWindow_actorID;
                ((UIActorContent) this.classWindow.uiPartsDict["support2"]).value = this.classWindow_actorID;
                ((UIActorContent) this.classWindow.uiPartsDict["support3"]).value = this.classWindow_actorID;

                // The primary button reads "None" when there is no primary class or the class is
                // not selectable. The tooltip title is built from this text, so it becomes "Class:
                // None".
                if (actor.actorClass != "" && Data.actorClasses[actor.actorClass].selectableClass)
                    this.classWindow.uiPartsDict["changeClass"].text = Data.actorClasses[actor.actorClass].name;
                else
                    this.classWindow.uiPartsDict["changeClass"].text = "None";
                this.classWindow.uiPartsDict["changeClass"].tooltipTitle = "Class: " + this.classWindow.uiPartsDict["changeClass"].text;
                this.classWindow.uiPartsDict["changeClass"].tooltip = Data.actorClasses[actor.actorClass].description;

                if (actor.secondaryClass != "" && Data.actorClasses[actor.actorClass].selectableClass)
                    this.classWindow.uiPartsDict["changeSecondary"].text = Data.actorClasses[actor.secondaryClass].name;
                else
                    this.classWindow.uiPartsDict["changeSecondary"].text = "None";
                this.classWindow.uiPartsDict["changeSecondary"].tooltipTitle = "Secondary: " + this.classWindow.uiPartsDict["changeSecondary"].text;
                this.classWindow.uiPartsDict["changeSecondary"].tooltip = Data.actorClasses[actor.secondaryClass].description;

                // Outlines on the extra class slots are cleared on every refresh.
                this.classWindow.uiPartsDict["changeClass3"].outlineThickness = 0;
                this.classWindow.uiPartsDict["changeClass4"].outlineThickness = 0;

                // The ability grid has nine fixed slots. A class with more than nine actions shows
                // only its first nine, and unused slots are hidden.
                int abilityIndex = 0;
                for (; abilityIndex < 9; ++abilityIndex)
                {
                    if (Data.actorClasses[this.classWindow_class].actions.Count > abilityIndex)
                    {
                        // Every action listed for a class must be a key of Data.actions, or the
                        // lookup throws.
                        Action action = Data.actions[Data.actorClasses[this.classWindow_class].actions[abilityIndex]];
                        UIGroup uiPart = (UIGroup) this.classAbilityGrid.uiParts[abilityIndex];
                        uiPart.visible = true;
                        ((ActionUI) uiPart.uiPartsDict["icon"]).action = action.ID;
                        ((ActionUI) uiPart.uiPartsDict["icon"]).actorID = newActorID;
                        uiPart.uiPartsDict["actionName"].text = action.name;
                        // The button is hidden at max rank. It is also hidden when the cost of
                        // the next rank exceeds the class XP, except in build mode.
                        int rank = (int) actor.getBaseActorValue(action.ID, false, false);
                        // The rank is the action's base actor value, truncated to int, and it sets
                        // the XP price of the next rank.
                        int nextRankCost = action.getNextRankXPCost(actor, rank);
                        uiPart.uiPartsDict["rankCost"].text = nextRankCost.ToString() + "xp";
                        ((Button) uiPart.uiPartsDict["rankUp"]).value = action.ID;
                        ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "";
                        uiPart.uiPartsDict["rankUp"].interactive = true;
                        uiPart.uiPartsDict["rankUp"].visible = true;
                        if (nextRankCost > classXP && this.currentMode != InputManager.gameMode.build || rank >= action.maxRank)
                            uiPart.uiPartsDict["rankUp"].visible = false;
                        // Rank 0 offers "Learn" with the big button, while a learned action offers
                        // "Improve" with its rank-up tooltip.
                        if (rank == 0)
                        {
                            uiPart.uiPartsDict["rankUp"].tooltipTitle = "Learn " + action.name;
                            uiPart.uiPartsDict["rankUp"].tooltip = "";
                            uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBigBtn";
                            ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBigBtn_hover";
                        }
                        else
                        {
                            uiPart.uiPartsDict["rankUp"].tooltipTitle = "Improve " + action.name;
                            uiPart.uiPartsDict["rankUp"].tooltip = action.rankUpTooltip;
                            uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBtn";
                            ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBtn_hover";
                            // For a learned action the class XP cannot pay for, this shows again
                            // the button hidden above, now faded, non-interactive and without a
                            // title.
                            if (nextRankCost > classXP && this.currentMode != InputManager.gameMode.build)
                            {
                                uiPart.uiPartsDict["rankUp"].visible = true;
                                uiPart.uiPartsDict["rankUp"].interactive = false;
                                uiPart.uiPartsDict["rankUp"].tooltipTitle = "";
                                uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBtn_faded";
                            }
                        }
                        // At maximum rank the cost column shows "-".
                        if (rank >= action.maxRank)
                            uiPart.uiPartsDict["rankCost"].text = "-";
                        // Pressing down moves the cursor to the next slot's icon. The ninth slot
                        // has no slot after it.
                        if (abilityIndex < 8)
                            ((UIGroup) this.classAbilityGrid.uiParts[abilityIndex]).uiPartsDict["icon"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classAbilityGrid.uiParts[abilityIndex + 1]).uiPartsDict["icon"];
                    }
                    else
                    {
                        // When slot i is empty, slot i-1's down link points to itself, so the
                        // cursor stops on the last listed action. For example, with 5 actions slot
                        // 4 links to itself, and the later empty slots only rewrite hidden
                        // neighbours.
                        this.classAbilityGrid.uiParts[abilityIndex].visible = false;
                        if (abilityIndex > 0)
                            ((UIGroup) this.classAbilityGrid.uiParts[abilityIndex - 1]).uiPartsDict["icon"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classAbilityGrid.uiParts[abilityIndex - 1]).uiPartsDict["icon"];
                    }
                }
                // The support grid follows the ability grid but reads the rank from the actor's
                // current value, and only when that value exists. It also links both up and down,
                // and links the rank-up buttons as well.
                int supportIndex = 0;
                for (; supportIndex < 9; ++supportIndex)
                {
                    if (Data.actorClasses[this.classWindow_class].supportAbilities.Count > supportIndex)
                    { 
                        SupportAbility supportAbility = Data.supportAbilities[Data.actorClasses[this.classWindow_class].supportAbilities[supportIndex]];
                        UIGroup uiPart = (UIGroup) this.classSupportGrid.uiParts[supportIndex];
                        uiPart.visible = true;
                        uiPart.uiPartsDict["icon"].texture = supportAbility.icon;
                        uiPart.uiPartsDict["icon"].tooltipTitle = supportAbility.name;
                        uiPart.uiPartsDict["icon"].tooltip = supportAbility.tooltip;
                        uiPart.uiPartsDict["icon"].tooltipIcons = supportAbility.tooltipIcons;
                        uiPart.uiPartsDict["icon"].tooltipTopRight = supportAbility.tooltipTopRight;
                        uiPart.uiPartsDict["actionName"].text = supportAbility.name;
                        uiPart.uiPartsDict["actionName"].tooltipTitle = supportAbility.name;
                        uiPart.uiPartsDict["actionName"].tooltip = supportAbility.tooltip;
                        uiPart.uiPartsDict["actionName"].tooltipIcons = supportAbility.tooltipIcons;
                        uiPart.uiPartsDict["actionName"].tooltipTopRight = supportAbility.tooltipTopRight;
                        int rank = 0;
                        if (actor.hasActorValue(supportAbility.ID))
                            rank = (int) actor.getActorValue(supportAbility.ID, true, false);
                        int nextRankCost = supportAbility.getNextRankXPCost(actor, rank);
                        uiPart.uiPartsDict["rankCost"].text = nextRankCost.ToString() + "xp";
                        ((Button) uiPart.uiPartsDict["rankUp"]).value = supportAbility.ID;
                        ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBigBtn_hover";
                        uiPart.uiPartsDict["rankUp"].visible = true;
                        if (nextRankCost > classXP && this.currentMode != InputManager.gameMode.build || rank >= supportAbility.maxRank)
                            uiPart.uiPartsDict["rankUp"].visible = false;
                        // Rank-up buttons here always use the big hover texture, whether the
                        // ability is learned or not.
                        if (rank == 0)
                        {
                            uiPart.uiPartsDict["rankUp"].tooltipTitle = supportAbility.name;
                            uiPart.uiPartsDict["rankUp"].tooltip = supportAbility.tooltip;
                            uiPart.uiPartsDict["rankUp"].tooltipTopRight = supportAbility.tooltipTopRight;
                            uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBigBtn";
                            ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBigBtn_hover";
                        }
                        else
                        {
                            uiPart.uiPartsDict["rankUp"].tooltipTitle = supportAbility.name;
                            uiPart.uiPartsDict["rankUp"].tooltip = supportAbility.rankUpTooltip;
                            uiPart.uiPartsDict["rankUp"].tooltipTopRight = supportAbility.tooltipTopRight;
                            uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBtn";
                            ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBigBtn_hover";
                        }
                        // The ability icon stays disabled until at least one rank is owned.
                        if (rank <= 0)
                            ((Button) uiPart.uiPartsDict["icon"]).disabled = true;
                        else
                            ((Button) uiPart.uiPartsDict["icon"]).disabled = false;
                        ((Button) uiPart.uiPartsDict["icon"]).value = supportAbility.ID;
                        // At maximum rank the support cost text is blank, where the ability grid
                        // shows "-".
                        if (rank >= supportAbility.maxRank)
                            uiPart.uiPartsDict["rankCost"].text = "";
                        // Up links start at the second slot and down links stop before the ninth,
                        // which gives a vertical chain through icons and rank-up buttons.
                        if (supportIndex > 0)
                            uiPart.uiPartsDict["icon"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, -1f)] = ((UIGroup) this.classSupportGrid.uiParts[supportIndex - 1]).uiPartsDict["icon"];
                        if (supportIndex < 8)
                        {
                            uiPart.uiPartsDict["icon"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classSupportGrid.uiParts[supportIndex + 1]).uiPartsDict["icon"];
                            uiPart.uiPartsDict["rankUp"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classSupportGrid.uiParts[supportIndex + 1]).uiPartsDict["rankUp"];
                        }
                    }
                    else
                    {
                        // As with abilities, the last listed support slot links down to itself for
                        // both its icon and its rank-up button.
                        this.classSupportGrid.uiParts[supportIndex].visible = false;
                        if (supportIndex > 0)
                        {
                            ((UIGroup) this.classSupportGrid.uiParts[supportIndex - 1]).uiPartsDict["icon"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classSupportGrid.uiParts[supportIndex - 1]).uiPartsDict["icon"];
                            ((UIGroup) this.classSupportGrid.uiParts[supportIndex - 1]).uiPartsDict["rankUp"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0.0f, 1f)] = ((UIGroup) this.classSupportGrid.uiParts[supportIndex - 1]).uiPartsDict["rankUp"];
                        }
                    }
                }
                // The stats grid charges stars, not XP. The cost is compared with this class's
                // star count. Ranks bought for the stat set the next cost.
                int statIndex = 0;

                // Every listed stat must be a key of Data.avs. The lookups below index it
                // directly.
                for (; statIndex < 9; ++statIndex)
                {
                    if (Data.actorClasses[this.classWindow_class].relevantStats.Count > statIndex)
                    {
                        string relevantStat = Data.actorClasses[this.classWindow_class].relevantStats[statIndex];
                        UIGroup uiPart = (UIGroup) this.classStatsGrid.uiParts[statIndex];
                        uiPart.visible = true;
                        uiPart.uiPartsDict["statName"].text = Data.avs[relevantStat].name;
                        uiPart.uiPartsDict["statName"].tooltipTitle = Data.avs[relevantStat].name;
                        uiPart.uiPartsDict["statName"].tooltip = Data.avs[relevantStat].description;
                        uiPart.uiPartsDict["statName"].tooltipActorID = actor.ID;
                        ((UIActorContent) uiPart.uiPartsDict["stat"]).stat = relevantStat;
                        ((UIActorContent) uiPart.uiPartsDict["stat"]).value = newActorID;
                        // The stat image falls back from a texture named after the stat, to the
                        // stat's icon, to "pixel". The sizing below reads Game1.textures with the
                        // chosen key, so that key must exist there.
                        if (Game1.textures.ContainsKey(relevantStat))
                            uiPart.uiPartsDict["stat"].texture = relevantStat;
                        else if (Game1.textures.ContainsKey(Data.avs[relevantStat].icon))
                            uiPart.uiPartsDict["stat"].texture = Data.avs[relevantStat].icon;
                        else
                            uiPart.uiPartsDict["stat"].texture = "pixel";
                        uiPart.uiPartsDict["stat"].canBePointedAtByButtonCursor = true;
                        uiPart.uiPartsDict["stat"].tooltipActorID = actor.ID;
                        uiPart.uiPartsDict["stat"].sourceRect.Width = Game1.textures[uiPart.uiPartsDict["stat"].texture].Width;
                        uiPart.uiPartsDict["stat"].sourceRect.Height = Game1.textures[uiPart.uiPartsDict["stat"].texture].Height;
                        // The part's size is taken from the full texture, so each stat image is
                        // drawn at its own pixel size.
                        uiPart.uiPartsDict["stat"].size = new Vector2(uiPart.uiPartsDict["stat"].sourceRect.Width, uiPart.uiPartsDict["stat"].sourceRect.Height);
                        uiPart.uiPartsDict["ranksBought"].text = "";
                        // Ranks bought for this stat come from numRanksBought, with 0 when there
                        // is no entry. They set the star price of the next rank.
                        int ranksBought = 0;
                        if (actor.numRanksBought.ContainsKey(relevantStat))
                            ranksBought = (int) actor.numRanksBought[relevantStat];
                        int starCost = Data.avs[relevantStat].getNextRankXPCost(ranksBought);
                        bool statAllowed = true;
                        // A stat with a requirement formula can be raised only while the formula
                        // returns a value above 0 for this actor and its ranks bought. A stat
                        // without one is always allowed.
                        if (Data.avs[relevantStat].fReq != null)
                            statAllowed = Data.avs[relevantStat].fReq.calculate(actor, actor, ranksBought, false, 0.0f, null, null, false) > 0f;
                        uiPart.uiPartsDict["rankCost"].textColor = Color.White;
                        uiPart.uiPartsDict["rankCost"].color = Color.Black;
                        // Costs from 1 to 5 are drawn as that many asterisks. Other costs keep the
                        // "*" plus number form, for example 7 gives "*7".
                        uiPart.uiPartsDict["rankCost"].text = "*" + starCost.ToString();
                        if (starCost == 1)
                            uiPart.uiPartsDict["rankCost"].text = "*";
                        if (starCost == 2)
                            uiPart.uiPartsDict["rankCost"].text = "**";
                        if (starCost == 3)
                            uiPart.uiPartsDict["rankCost"].text = "***";
                        if (starCost == 4)
                            uiPart.uiPartsDict["rankCost"].text = "****";
                        if (starCost == 5)
                            uiPart.uiPartsDict["rankCost"].text = "*****";
                        ((Button) uiPart.uiPartsDict["rankUp"]).value = relevantStat;
                        uiPart.uiPartsDict["rankUp"].tooltipTitle = "Increase " + Data.avs[relevantStat].name;
                        if (ranksBought >= 1)
                            uiPart.uiPartsDict["rankUp"].tooltip = Data.avs[relevantStat].rankUpTooltip;
                        else
                            uiPart.uiPartsDict["rankUp"].tooltip = "";
                        uiPart.uiPartsDict["rankUp"].texture = "ui_rankUpBtn";
                        ((Button) uiPart.uiPartsDict["rankUp"]).hoverTexture = "ui_rankUpBtn_hover";
                        uiPart.uiPartsDict["rankUp"].visible = true;
                        // The stars compared here are those of the selected class, not the actor's
                        // total stars spent.
                        if (starCost > classStars && this.currentMode != InputManager.gameMode.build)
                        {
                            uiPart.uiPartsDict["rankUp"].visible = false;
                        }
                        // At the stat's maximum, or when its requirement fails, the button is
                        // hidden and the cost shows "-". This holds even in build mode.
                        if (ranksBought >= Data.avs[relevantStat].maximum || !statAllowed)
                        {
                            uiPart.uiPartsDict["rankUp"].visible = false;
                            uiPart.uiPartsDict["rankCost"].text = "-";
                        }
                    }
                    else
                        this.classStatsGrid.uiParts[statIndex].visible = false;
                }
                // The window is shown only after every part is filled. Opening it also clears
                // movement tiles and any prepared action, so nothing on the map waits for input
                // behind it.
                if (makeWindowVisible)
                {
                    this.classWindow.visible = true;
                    this.clearMovementTiles();
                    this.clearPreparedAction(true, true, false);
                }
                this.classWindow.uiPartsDict["chosenAbility"].visible = false;
                // The chosen-ability marker appears only while the ability grid alone is visible
                // and the selected class has at least one action.
                if (this.classAbilityGrid.visible && !this.classSupportGrid.visible && !this.classStatsGrid.visible && Data.actorClasses.ContainsKey(this.classWindow_class) && Data.actorClasses[this.classWindow_class].actions.Count > 0)
                {
                    this.classWindow.uiPartsDict["chosenAbility"].visible = true;
                    this.classWindow.uiPartsDict["chosenAbility"].position = this.classAbilityGrid.position + new Vector2(4f, 0f);
                    // A class without a chosen ability gets its first action recorded on the
                    // actor, so this refresh writes to actor state.
                    if (actor.chosenAbilityOfEachClass.ContainsKey(this.classWindow_class))
                    {
                        string chosenAbility = actor.chosenAbilityOfEachClass[this.classWindow_class];
                        int chosenIndex = Data.actorClasses[this.classWindow_class].actions.IndexOf(chosenAbility);
                        // An index of 0 or -1 (not found) keeps the default position next to the
                        // grid's first row.
                        if (chosenIndex > 0 && chosenIndex < classAbilityGrid.uiParts.Count)
                            this.classWindow.uiPartsDict["chosenAbility"].position = this.classAbilityGrid.position + this.classAbilityGrid.getPartPosition(this.classAbilityGrid.uiParts[chosenIndex].name, true) + new Vector2(4f, 0.0f);
                    }
                    else
                        actor.chosenAbilityOfEachClass.Add(this.classWindow_class, Data.actorClasses[this.classWindow_class].actions[0]);
                    // The marker is hidden while the actor has no rank in the chosen ability.
                    if (actor.getActorValue(actor.chosenAbilityOfEachClass[this.classWindow_class], true, false) <= 0f)
                        this.classWindow.uiPartsDict["chosenAbility"].visible = false;
                }
                // Alignment runs last, after visibility and text are final.
                this.alignClassWindowParts();
                this.classWindow.bgColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Rescans known classes when the list is empty or a rescan is forced. With an actor ID it
        /// also refreshes every selectable class button's icon, tooltip, XP bar and star marker for
        /// that actor.
        /// </summary>
        public void update_classInfo(string actorID = "", bool forceClassCheck = false)
        {
            // The non-short-circuit | evaluates both sides. Classes are only ever added to
            // knownClasses, never removed, and the Contains check prevents duplicates.
            if (Game1.currentGameState.knownClasses.Count == 0 | forceClassCheck)
            {
                foreach (string classID in Data.actorClasses.Keys)
                    if (Data.actorClasses[classID].selectableClass)
                        if (Data.actorClasses[classID].isClassKnown(Game1.currentGameState.partyActors))
                            if (!Game1.currentGameState.knownClasses.Contains(classID))
                                Game1.currentGameState.knownClasses.Add(classID);
            }
            // With an empty actor ID, only the known-class scan and the achievement check run.
            if (actorID != "")
            {
                Actor actor = ZoneManager.I.getActor(actorID, false, false, false, false);
                
                foreach (ActorClass aClass in Data.actorClasses.Values)
                {
                    string classID = aClass.ID;
                    // Classes whose ID starts with "dummy", and classes that are not selectable,
                    // have no button. Each remaining class must have parts keyed by its ID, ID
                    // plus "_xp" and ID plus "_*".
                    if (classID.StartsWith("dummy"))
                        continue;
                    if (!aClass.selectableClass)
                        continue;
                    this.classWindow.uiPartsDict[classID].visible = true;
                    // Every button starts as an unknown class that shows its requirements, with an
                    // empty XP bar and no star marker.
                    bool usable = false;
                    string icon = "classIcon_unknown";
                    string name = aClass.name;
                    string description = aClass.getClassRequirements(actor);
                    string avIcons = "";
                    this.classWindow.uiPartsDict[classID + "_xp"].visible = true;
                    this.classWindow.uiPartsDict[classID + "_xp"].size.Y = 0.0f;
                    this.classWindow.uiPartsDict[classID + "_*"].visible = false;
                    this.classWindow.uiPartsDict[classID].interactive = false;
                    // A class is revealed when it is known, in build mode, or when its requirement
                    // formula is above 0 for this actor.
                    if (Game1.currentGameState.knownClasses.Contains(classID) || this.currentMode == InputManager.gameMode.build || Data.actorClasses[classID].fReq.calculate(actor, actor, 0.0f, false, 0.0f, null, null, false) > 0f)
                    {
                        usable = true;
                        icon = aClass.icon;
                        description = aClass.description;
                        avIcons = aClass.getAvIcons();
                        // Revealed classes become clickable only in build mode, or when the actor
                        // can use the class. Otherwise they show as locked.
                        if (this.currentMode == InputManager.gameMode.build || actorID != "" && aClass.isClassUsable(actor))
                        {
                            this.classWindow.uiPartsDict[classID].interactive = true;
                            // The bar fills from the bottom, reaching full at 1000 XP. For
                            // example, 500 XP on a 40-pixel button gives a bar 20 high placed 20
                            // pixels down. Fills under 0.149, such as 100 XP giving 0.1, are drawn
                            // with zero height.
                            float xpFill = Math.Min(1f, actor.getActorValue(classID + "_XP", true, false) / 1000f);
                            this.classWindow.uiPartsDict[classID + "_xp"].position.Y = this.classWindow.uiPartsDict[classID].position.Y + this.classWindow.uiPartsDict[classID].size.Y - this.classWindow.uiPartsDict[classID].size.Y * xpFill;
                            this.classWindow.uiPartsDict[classID + "_xp"].size.Y = this.classWindow.uiPartsDict[classID].size.Y * xpFill;
                            if (xpFill < 0.149f)
                                this.classWindow.uiPartsDict[classID + "_xp"].size.Y = 0.0f;
                            if (actor.getActorValue(classID + "_XP_stars", true, false) > 0f)
                            {
                                this.classWindow.uiPartsDict[classID + "_*"].visible = true;
                                this.classWindow.bringUIPartToFront(classID + "_*");
                            }
                        }
                        else
                        {
                            // A locked class flagged hideWhenLocked hides its button, XP bar and
                            // star marker.
                            if (aClass.hideWhenLocked)
                            {
                                this.classWindow.uiPartsDict[classID].visible = false;
                                this.classWindow.uiPartsDict[classID + "_*"].visible = false;
                                this.classWindow.uiPartsDict[classID + "_xp"].visible = false;
                            }
                            usable = false;
                            icon = "classIcon_locked";
                            this.classWindow.uiPartsDict[classID].outlineThickness = 0;
                            this.classWindow.uiPartsDict[classID].interactive = false;
                            description = Data.actorClasses[classID].getClassRequirements(actor);
                            avIcons = "";
                        }
                    }
                    // A locked class, or one whose stat requirements are met, gets the book icon
                    // when its requirement formula, evaluated without a second actor, is 0 or
                    // below.
                    if (icon == "classIcon_locked" || aClass.meetStatsReq(actor))
                    {
                        if (aClass.fReq.calculate(actor, null, 0.0f, false, 0.0f, null, null, false) <= 0f)
                        {
                            if (Data.actorClasses[classID].hideWhenLocked)
                                this.classWindow.uiPartsDict[classID].visible = false;
                            icon = "classIcon_locked_book";
                        }
                    }
                    // Non-humanoid actor types show the unusable icon on every class they cannot
                    // use, overriding the icons chosen above.
                    if (!usable && !Data.actorTypes_array[actor.actorTypeIDnum].humanoid)
                        icon = "classIcon_unusable";
                    this.classWindow.uiPartsDict[classID].texture = icon;
                    this.classWindow.uiPartsDict[classID].tooltipTitle = name;
                    this.classWindow.uiPartsDict[classID].tooltip = description;
                    this.classWindow.uiPartsDict[classID].tooltipIcons = avIcons;
                }
            }
            // Once enough classes are known, every call asks for the achievement through the
            // generic UI part handler.
            if (Game1.currentGameState.knownClasses.Count >= Globals.NUMBER_OF_CLASSES_TO_GET_ACHIEVEMENT)
                this.handleUIPartInput("triggerEffect", "trySetAchievement", -1f, "CLASS_ALLUNLOCKED", -1f);
        }

        /// <summary>
        /// Only the window is hidden. The stored actor and class stay, so a later refresh with
        /// empty arguments shows the same actor and class again.
        /// </summary>
        public void closeClassWindow()
        {
            this.classWindow.visible = false;
        }

        /// <summary>
        /// Each flag shows one grid and swaps its tab between the selected and normal images. The
        /// flags are independent, so passing all false hides every grid.
        /// </summary>
        private void switch_classWindow_group(bool actions, bool stats = false, bool support = false)
        {
            this.classAbilityGrid.visible = actions;
            this.classWindow.uiPartsDict["actionsBtn_selected"].visible = actions;
            this.classWindow.uiPartsDict["actionsBtn"].visible = !actions;
            this.classStatsGrid.visible = stats;
            this.classWindow.uiPartsDict["statsBtn_selected"].visible = stats;
            this.classWindow.uiPartsDict["statsBtn"].visible = !stats;
            this.classSupportGrid.visible = support;
            this.classWindow.uiPartsDict["passivesBtn_selected"].visible = support;
            this.classWindow.uiPartsDict["passivesBtn"].visible = !support;
            // The marker follows the ability grid but hides when there is no actor, no chosen
            // ability for the class, or no rank in it. Unlike the full refresh, this neither moves
            // the marker nor records a default choice.
            this.classWindow.uiPartsDict["chosenAbility"].visible = actions;
            Actor actor = ZoneManager.I.getActor(this.classWindow_actorID, false, false, false, false);
            if (actor == null || !actor.chosenAbilityOfEachClass.ContainsKey(this.classWindow_class) || actor.getActorValue(actor.chosenAbilityOfEachClass[this.classWindow_class], true, false) <= 0f)
                this.classWindow.uiPartsDict["chosenAbility"].visible = false;
            this.alignClassWindowParts();
        }
    }
}
