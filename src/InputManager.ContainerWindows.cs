/*
 * Manages a fixed pool of container windows (containerUIs) that show actor inventories, the stash,
 * cargo, shops, actor pages and tile containers. Opening a container reuses a hidden slot, or
 * returns the slot that already shows that container, and then places the window according to the
 * game mode and screen size. Every lookup scans the same list in order and returns -100 when
 * nothing matches, and callers test for that value. Most open and close paths end in
 * checkCurrentPlayerContainerOpen, which records the last positions of the player's window and the
 * stash/cargo window. The rest covers party-inventory toggling, floating text, favored-hand
 * selection, item highlighting, waiting, and running or previewing actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Returns the slot index of the window showing the container, or -100 when nothing was
        /// opened: a null container, a looted corpse, or an actor inventory blocked by the current
        /// mode. If every slot is visible and none holds this container, index stays at 0, so slot
        /// 0 is reassigned. The defaults open a plain positioned window with sound, cursor
        /// repositioning, a close button and dragging.
        /// </summary>
        public int openContainerUI(Container container, string actor, TileCoord tc, Vector2? screenPos, 
            bool actorInventory = false, bool encircleActor = false, bool useExactScreenPos = false,
            bool repositionButtonCursor = true, bool playSound = true, bool buyContainer = false,
            bool closeWindowButton = true, bool canBeDragged = true, bool ignoreUIRestrictions = false)
        {
            // A null container returns before any sound, window or flag changes.
            if (container == null)
                return -100;

            // condition for looting corpses
            Actor actorObj = ZoneManager.I.getActor(actor);
            // Outside build mode and dialog (where the trade screen lays them out below),
            // actor inventories are not opened here unless ignoreUIRestrictions is set. In
            // travel mode, a lootable corpse is emptied onto its tile instead.
            if (actorInventory && (currentMode != gameMode.build))
            {
                // A corpse is lootable here only when it is incapacitated, not controllable and
                // marked canLootCorpse. Its inventory is dropped onto its tile and a removal
                // effect plays a quarter tile up and left. The actor's removal is queued 0.1
                // seconds later, and -100 tells callers that no window was opened.
                if (currentMode == gameMode.travel)
                    if (actorObj != null)
                        if (actorObj.incapacitated && !actorObj.controllable && actorObj.canLootCorpse)
                        {
                            List<Item> itemsFromCorpse = actorObj.dropInventory();
                            ZoneManager.I.addItems(itemsFromCorpse, actorObj.positionTC);
                            Camera.addFXtoQueue("actor_removed", actorObj.position - Vector2.One * 0.25f, actorObj.ID, "White");
                            Tasker.addTask(new Task("removeActor,False,False," + actorObj.ID, 0.1f));
                            return -100;
                        }

                // Every other actor-inventory request outside build mode and dialog stops here
                // unless the caller overrides UI restrictions.
                if (!ignoreUIRestrictions && currentMode != gameMode.dialog)
                    return -100;
            }
            // Shop containers always open as buy containers, whatever the caller passed. The flag
            // is written back onto the container at the assignment further down.
            if (container.shopContainer)
                buyContainer = true;

            // find index of unopen container
            int index = 0;
            // The loop keeps the last hidden slot it passes. Reaching a visible slot that already
            // shows this container returns at once, which skips the sound, the raising and the
            // placement below.
            for (int i = 0; i < containerUIs.Count; i++)
            {
                if (!containerUIs[i].visible)
                {
                    index = i;
                }
                else if (containerUIs[i].container == container)
                {
                    // The cursor moves only when there is something to pick or drop: items in
                    // hand, or items in the container.
                    if (repositionButtonCursor) 
                        if (heldItems.numOfItem() > 0 || (containerUIs[i].container != null && containerUIs[i].container.numOfItem() > 0))
                            pointButtonCursorAtContainerUI(containerUIs[i]);
                    return i;
                }
            }

            // if the container's actor has a corpse version, remove it from the list since it's now available
            if (actor != "")
                if (actorObj != null) if (Game1.currentGameState.partyActors_corpse.Contains(actorObj))
                    Game1.currentGameState.partyActors_corpse.Remove(actorObj);

            // Sound plays only when a slot is newly assigned, never when an already-open window is
            // returned.
            if (playSound) SoundManager.I.playSound("sfx_cloth1");

            // The window is raised now and again through a 0.01 second timer, so it is raised a
            // second time after the current update.
            UIManager.I.bringWindowToFront(containerUIs[index].name);
            UIManager.I.timer(0.01f, "bringWindowToFront", containerUIs[index].name);


            // In dialog, opening an actor inventory with more than four party actors sets this
            // flag. It is passed in the same argument as useExactScreenPos, so with five party
            // members that argument is true even when the caller asked for free placement.
            bool actorContainerUIsAlreadyMax = false;
            if (currentMode == gameMode.dialog)
                if (actorInventory)
                    if (Game1.currentGameState.partyActors.Count > 4)
                        actorContainerUIsAlreadyMax = true;

            // Marks the stash or cargo inventory. It feeds assignContainer, the mirrored placement
            // under the NPC window in dialog and the quickslot-overlap check below.
            bool stashCargoCrewContainer = false;
            if (container == Game1.currentGameState.stashInventory || container == Game1.currentGameState.cargoInventory)
            {
                stashCargoCrewContainer = true; // used to determine window position because it's centered around party inventories NPC gives
            }

            // The window is assigned first and then adjusted, so every position change below
            // overrides what assignContainer chose.
            containerUIs[index].assignContainer(container, actor, screenPos, tc, actorInventory, encircleActor, 
                useExactScreenPos, useExactScreenPos || actorContainerUIsAlreadyMax, stashCargoCrewContainer, closeWindowButton);

            containerUIs[index].draggableX = canBeDragged;
            containerUIs[index].draggableY = canBeDragged;
            // Stored on the Container itself, so the buy flag follows the container to any window
            // that shows it later, until the next open overwrites it.
            container.buyContainer = buyContainer;

            if (currentMode == gameMode.dialog)
            {
                if (actorInventory)
                {
                    // Counts visible windows that have an actor ID and are actor inventories. The
                    // count drives the fixed column layout. With six or more party actors X =
                    // (count - 1) * 135, so a count of 3 gives 270. With exactly five, X = (count
                    // - 1) * 160 + 10, so a count of 3 gives 330.
                    int containerCount = numberOfActorContainersOpen();
                    // Y is clamped between the bottom of the NPC dialog window and the top of the
                    // PC dialog window. Because Min runs after Max, the PC bound wins when the two
                    // conflict.
                    containerUIs[index].position.Y = Math.Max(containerUIs[index].position.Y, dialogWindowNPC.size.Y);
                    containerUIs[index].position.Y = Math.Min(containerUIs[index].position.Y, Game1.screenRectangle.Height - dialogWindowPC.size.Y);
                    // Only on screens narrower than 1000 scaled pixels, and only for party
                    // members' windows: they are kept at least 50 pixels from the left edge, and
                    // with more than four party actors they are placed in fixed columns.
                    if (!useExactScreenPos)
                        if (Game1.scaledScreenRectangle.Width < 1000)
                            if (Game1.currentGameState.isActorInParty(actor))
                            {
                                containerUIs[index].position.X = Math.Max(containerUIs[index].position.X, 50f);
                                if (Game1.currentGameState.partyActors.Count > 4)
                                {
                                    // these position Xs are custom tailored
                                    if (Game1.currentGameState.partyActors.Count > 5)
                                        containerUIs[index].position.X = (containerCount - 1) * 135;
                                    else
                                        containerUIs[index].position.X = ((containerCount - 1) * 160) + 10;
                                }
                            }

                    // mirror window in NPC's perspective for party inventories NPC gives player
                    if (!useExactScreenPos)
                        if (stashCargoCrewContainer)
                            containerUIs[index].position = dialogWindowNPC.position
                                + new Vector2((dialogWindowNPC.size.X - containerUIs[index].size.X) / 2, dialogWindowNPC.size.Y);
                }
                else // is the stash or cargo containers we do below
                {
                    // Non-actor containers in dialog are forced into list mode and centered unless
                    // an exact screen position was requested.
                    containerUIs[index].setListMode(true);
                    if (!useExactScreenPos)
                        containerUIs[index].centerWindow();
                }
            }
            else if (currentMode == gameMode.overseer)
            {
                // In overseer mode, a container on a tile with X or Y below 4 is reassigned next
                // to the mouse, 80 pixels right and 140 up. It has no tile to encircle, no actor
                // encircling and no stash flag.
                if (tc != null)
                    if (tc.X < 4 || tc.Y < 4)
                    {
                        screenPos = ControlsManager.I.mousePos() + new Vector2(80, -140);
                        containerUIs[index].assignContainer(container, actor, screenPos, null, actorInventory, false, useExactScreenPos, useExactScreenPos || actorContainerUIsAlreadyMax, false, true);
                    }
            }

            // The button cursor is repositioned only for gamepad or keyboard-first play, and under
            // the same non-empty condition as for an already-open window.
            if (ControlsManager.I.padInsteadOfKeyboard || Globals.prioritizeKeyboardControls)
                if (repositionButtonCursor) 
                    if (heldItems.numOfItem() > 0 || (containerUIs[index].container != null && containerUIs[index].container.numOfItem() > 0))
                        pointButtonCursorAtContainerUI(containerUIs[index]);
            // Keeps a 40 pixel gap above a visible quickslot window. For example, with the
            // quickslot at Y 600, a 300-pixel-tall window at Y 320 reaches 660, which exceeds 600,
            // so it moves to 600 - 300 - 40 = 260.
            if (stashCargoCrewContainer)
                if (quickslotWindow.visible)
                    if (containerUIs[index].position.Y + containerUIs[index].size.Y + 40 > quickslotWindow.position.Y) // so, if this container would intersect the quickslot window, move it up
                    {
                        containerUIs[index].position.Y = quickslotWindow.position.Y - containerUIs[index].size.Y - 40;
                    }

            // Set last so the caller's choice overrides whatever either assignContainer call did
            // to the close button, including the overseer reassignment that passes true.
            containerUIs[index].uiPartsDict["closeWindow"].visible = closeWindowButton;
            checkCurrentPlayerContainerOpen();
            return index;
        }
        /// <summary>
        /// Opens with no actor, TileCoord.NegativeOne as the tile, no screen position and every
        /// default flag.
        /// </summary>
        public int openContainerUI(Container container)
        {
            return openContainerUI(container, "", TileCoord.NegativeOne, null);
        }
        
        /// <summary>
        /// Anchors the window at the bottom-center of the NPC dialog window plus the offset. For
        /// example, an NPC window at (100,50) of size (400,200) with offset (-150,10) gives
        /// (150,260). Exact positioning skips the dialog clamping and centering, and
        /// ignoreUIRestrictions lets it open outside build mode.
        /// </summary>
        public int openContainerUI(Container container, Vector2 offsetFromNPCDialogWindowCenter, bool buyContainer = false, bool closeWindowButton = true)
        {
            // mirror window in NPC's perspective for party inventories NPC gives player
            Vector2 windowPos = dialogWindowNPC.position + new Vector2(dialogWindowNPC.size.X / 2, dialogWindowNPC.size.Y) + offsetFromNPCDialogWindowCenter;
            return openContainerUI(container, "", TileCoord.NegativeOne, windowPos, false, false, true, true, true, buyContainer, closeWindowButton, true);
        }

        /// <summary>
        /// Only visible windows are switched; hidden slots keep their mode until they are
        /// reassigned.
        /// </summary>
        public void setAllOpenContainersToListMode()
        {
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.visible)
                    cUI.setListMode(true);
            }
        }
        /// <summary>
        /// Centers only visible windows, each on its own.
        /// </summary>
        public void centerOpenContainers()
        {
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.visible)
                    cUI.centerWindow();
            }
        }

        /// <summary>
        /// With nonPartyContainersFirst, if any visible window is not a party actor's inventory,
        /// only those windows are hidden and party inventories stay open. A second call then closes
        /// the rest. Otherwise, or when every open window belongs to the party, all visible windows
        /// are hidden. Returns whether anything was hidden and plays the closing sound in that
        /// case.
        /// </summary>
        private bool clearAllContainerUIs(bool nonPartyContainersFirst = false)
        {
            // checking if any open that aren't actor
            bool notOpenOrderMatters_anyNonPartyActorContainersOpen = false;
            if (nonPartyContainersFirst)
            {
                foreach (ContainerUI cUI in containerUIs)
                {
                    if (cUI.visible)
                    {
                        // A window counts as non-party when it is not an actor inventory or has an
                        // empty actor ID.
                        if (!cUI.actorInventory || cUI.actorID == "")
                            notOpenOrderMatters_anyNonPartyActorContainersOpen = true;
                        else
                        {
                            // just because the CUI has an actorID, doesn't mean it's a valid CUI. gotta look for it in the roster
                            bool rosterIDsContainsActorID = true;
                            // The flag stays true only when no current party actor has this
                            // window's actor ID, so inventories of actors who left the party count
                            // as non-party.
                            foreach (Actor a in Game1.currentGameState.partyActors)
                                if (a.ID == cUI.actorID)
                                    rosterIDsContainsActorID = false;
                            if (rosterIDsContainsActorID) notOpenOrderMatters_anyNonPartyActorContainersOpen = true;
                        }
                    }
                    // One non-party window is enough to switch the second loop into selective
                    // mode.
                    if (notOpenOrderMatters_anyNonPartyActorContainersOpen)
                        break;
                }
            }

            bool anyContainerUIOpen = false;
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.visible)
                    if (nonPartyContainersFirst & notOpenOrderMatters_anyNonPartyActorContainersOpen)
                    {
                        // Applies the same non-party test as the first loop, window by window, and
                        // hides only windows that fail it.
                        if (!cUI.actorInventory || cUI.actorID == "")
                        {
                            anyContainerUIOpen = true;
                            cUI.visible = false;
                        }
                        else
                        {
                            bool rosterIDsContainsActorID = true;
                            foreach (Actor a in Game1.currentGameState.partyActors)
                                if (a.ID == cUI.actorID)
                                    rosterIDsContainsActorID = false;

                            if (rosterIDsContainsActorID)
                            {
                                anyContainerUIOpen = true;
                                cUI.visible = false;
                            }
                        }
                    }
                    else
                    {
                        // Without selective mode, every visible window is hidden.
                        anyContainerUIOpen = true;
                        cUI.visible = false;
                    }
            }
            if (anyContainerUIOpen) SoundManager.I.playSound("sfx_cloth2");
            checkCurrentPlayerContainerOpen();
            return anyContainerUIOpen;
        }
        /// <summary>
        /// Keeps the stash, cargo and actor-page windows. Actor inventories stay open only while
        /// their actor is in the party, tile containers are always closed, and windows with no
        /// actor ID are closed. A window that has an actor ID, is not an actor inventory and has no
        /// tile stays open.
        /// </summary>
        private void clearUnreachableContainerUIs()
        {
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.visible)
                {
                    if (cUI.container == Game1.currentGameState.cargoInventory ||
                        cUI.container == Game1.currentGameState.stashInventory || cUI.actorPageContainer)
                        continue;

                    if (!String.IsNullOrEmpty(cUI.actorID) && cUI.actorInventory)
                    {
                        // getActor's result is compared directly with the party list, so any actor
                        // not found in the party closes the window.
                        if (!Game1.currentGameState.partyActors.Contains(ZoneManager.I.getActor(cUI.actorID)))
                            cUI.visible = false;
                    }
                    else if (cUI.tcToEncircle != null)
                        cUI.visible = false;
                    else if (String.IsNullOrEmpty(cUI.actorID))
                        cUI.visible = false;
                }
            }
            checkCurrentPlayerContainerOpen();
        }
        /// <summary>
        /// Hides only the first visible window in list order whose container differs from
        /// excludeThisCont, and returns whether one was hidden. With the default null, slots whose
        /// container is null are skipped as well.
        /// </summary>
        private bool clearOneContainerUI(Container excludeThisCont = null)
        {
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.container == excludeThisCont)
                    continue;

                if (cUI.visible)
                {
                    // Runs before the window is hidden. Its lookups ignore visibility, so the
                    // recorded positions are the same either way.
                    checkCurrentPlayerContainerOpen();
                    cUI.visible = false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves the slot to its container and closes by container. The first visible slot
        /// holding that container is the one closed, so a hidden slot at this index leads to
        /// nothing being hidden.
        /// </summary>
        public void closeContainerUI(int index)
        {
            closeContainerUI(containerUIs[index].container);
        }
        private void closeContainerUI(Container container)
        {
            // Captured before hiding, so the comparison below refers to the window the cursor was
            // on while it was still open.
            ContainerUI buttonCursorCUI = getButtonCursorContainerUI();
            bool wasVisible = false;

            int i = getContainerUIIndex(container);
            if (i != -100)
            {
                // Only plain tile containers, with no actor ID and no actor to encircle, make
                // their tile react to being closed.
                if (containerUIs[i].actorIDToEncircle == "" && containerUIs[i].actorID == "" && containerUIs[i].tcToEncircle != null)
                    ZoneManager.I.z.getTileAt(containerUIs[i].tcToEncircle).react(Element.closeContainer);
                wasVisible = containerUIs[i].visible;
                containerUIs[i].visible = false;
                containerUIs[i].stopEncirclingActor();
            }
            checkCurrentPlayerContainerOpen();

            // Item-mode cursor control ends only when the closed window was the cursor's window
            // and no other window remains open.
            if (wasVisible)
                if (buttonCursor_itemMode)
                    if (i == -100 || (containerUIs[i] == buttonCursorCUI && !anyContainerUIsOpen()))
                    {
                        buttonCursor_itemMode = false;
                    }
        }
        private bool anyContainerUIsOpen()
        {
            foreach (ContainerUI cUI in containerUIs)
                if (cUI.visible) return true;
            return false;
        }

        /// <summary>
        /// Hides every actor-page window without checking whether it was visible.
        /// </summary>
        private void closeActorPageContainerUI()
        {
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.actorPageContainer)
                    cUI.visible = false;
            }
            checkCurrentPlayerContainerOpen();
        }
        
        /// <summary>
        /// Returns the first slot holding the container, considering hidden slots only when
        /// ignoreVisibility is set. Returns -100 when there is none, and that sentinel is what
        /// every caller here tests. A null container matches the first slot whose container is
        /// null.
        /// </summary>
        public int getContainerUIIndex(Container container, bool ignoreVisibility = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisibility)
                    if (containerUIs[i].container == container) return i;
            return -100;
        }
        /// <summary>
        /// The stash/cargo window is recognised by its visible cargoBtn part, not by the container
        /// it holds.
        /// </summary>
        public int getContainerStashCargoCrewUIIndex(bool ignoreVisibility = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisibility)
                    if (containerUIs[i].uiPartsDict["cargoBtn"].visible)
                        return i;
            return -100;
        }
        /// <summary>
        /// Actor-page windows come in two kinds, told apart by whether the cargoBtn part is
        /// visible.
        /// </summary>
        public int getContainerCrewActorPage_stashCargoVersion_UIIndex(bool ignoreVisibility = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisibility)
                    if (containerUIs[i].actorPageContainer)
                        if (containerUIs[i].uiPartsDict["cargoBtn"].visible)
                            return i;
            return -100;
        }
        /// <summary>
        /// Returns the first actor-page window whose cargoBtn part is hidden.
        /// </summary>
        public int getContainerCrewActorPage_NONstashCargoVersion_UIIndex(bool ignoreVisibility = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisibility)
                    if (containerUIs[i].actorPageContainer)
                        if (!containerUIs[i].uiPartsDict["cargoBtn"].visible)
                            return i;
            return -100;
        }

        /// <summary>
        /// A null actor counts as not open. With ignoreVisible, a hidden slot that still holds the
        /// actor's inventory counts as open.
        /// </summary>
        public bool isContainerOpen(Actor a, bool ignoreVisible = false)
        {
            if (a == null) return false;
            if (getContainerUIIndex(a.inventory, ignoreVisible) == -100)
                return false;
            return true;
        }
        /// <summary>
        /// Counts only visible windows that have an actor ID and are flagged as actor inventories.
        /// Tile and shop windows are never counted.
        /// </summary>
        private int numberOfActorContainersOpen()
        {
            int count = 0;
            foreach (ContainerUI cUI in containerUIs)
            {
                if (cUI.visible)
                {
                    if (!String.IsNullOrEmpty(cUI.actorID) && cUI.actorInventory)
                        count++;
                }
            }
            return count;
        }
        /// <summary>
        /// True when a visible slot holds this container.
        /// </summary>
        private bool isContainerOpen(ref Container c)
        {
            int i = getContainerUIIndex(c);
            if (i != -100)
                if (containerUIs[i].visible) return true;
            return false;
        }
        /// <summary>
        /// A visible window with either its cargo or its stash button showing counts as the
        /// stash/cargo window.
        /// </summary>
        private bool isStashCargoOrActorPageContainerOpen()
        {
            foreach (ContainerUI cUI in containerUIs)
                if (cUI.uiPartsDict["cargoBtn"].visible || cUI.uiPartsDict["stashBtn"].visible)
                    if (cUI.visible)
                        return true;
            return false;
        }
        /// <summary>
        /// The stash/cargo test widened to include actor-page windows, returning the first such
        /// slot or -100.
        /// </summary>
        private int getStashCargoOrActorPageContainerIndex(bool ignoreVisible = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisible)
                    if (containerUIs[i].uiPartsDict["cargoBtn"].visible || containerUIs[i].uiPartsDict["stashBtn"].visible || containerUIs[i].actorPageContainer)
                        return i;
            return -100;
        }
        /// <summary>
        /// Slots with a null container are skipped before the shop flag is read.
        /// </summary>
        private int getShopContainerIndex(bool ignoreVisible = false)
        {
            for (int i = 0; i < containerUIs.Count; i++)
                if (containerUIs[i].visible | ignoreVisible)
                    if (containerUIs[i].container != null)
                        if (containerUIs[i].container.shopContainer)
                            return i;
            return -100;
        }
        /// <summary>
        /// Requires the cargo or stash button, visibility and the actor-page flag together.
        /// </summary>
        private bool isCrewActorPage_stashCargoVersion_ContainerOpen()
        {
            foreach (ContainerUI cUI in containerUIs)
                if (cUI.uiPartsDict["cargoBtn"].visible || cUI.uiPartsDict["stashBtn"].visible)
                    if (cUI.visible)
                        if (cUI.actorPageContainer)
                            return true;
            return false;
        }
        /// <summary>
        /// This variant tests the stashBtn and playerCargo parts, not the cargoBtn part used by
        /// getContainerCrewActorPage_NONstashCargoVersion_UIIndex.
        /// </summary>
        private bool isCrewActorPage_NONstashCargoVersion_ContainerOpen()
        {
            foreach (ContainerUI cUI in containerUIs)
                if (cUI.actorPageContainer)
                    if (cUI.visible)
                        if (!cUI.uiPartsDict["stashBtn"].visible && !cUI.uiPartsDict["playerCargo"].visible)
                            return true;
            return false;
        }
        private void checkCurrentPlayerContainerOpen()
        {
            // With no current actor, the keybinding refresh below is also skipped.
            if (ZoneManager.I.getCurrentActor() == null) return;

            // Lookups here ignore visibility, so a hidden slot still holding the inventory
            // supplies its last position. The position is recorded only when the window is not
            // encircling an actor.
            int i = getContainerUIIndex(ZoneManager.I.getCurrentActor().inventory, true);
            if (i != -100)
                if (containerUIs[i].actorIDToEncircle == "")
                    openPlayerInventoryPos = containerUIs[i].position;

            // The stash/cargo position is searched in order: the cargo container, then the stash
            // container, then any slot whose cargoBtn is visible.
            int ii = getContainerUIIndex(Game1.currentGameState.cargoInventory, true);
            if (ii == -100)
                ii = getContainerUIIndex(Game1.currentGameState.stashInventory, true);
            if (ii == -100)
                ii = getContainerStashCargoCrewUIIndex(true);
            if (ii != -100)
                openStashCargoPos = containerUIs[ii].position;

            showQuickslotKeys = true; //for refreshUIKeybindingInfo()
            refreshUIKeybindingInfo();
        }

        /// <summary>
        /// Snaps a point to the center of the grid cell under it. The cell size is tileVector2 * 2
        /// + 1, with one more pixel of height in list mode. For a cell width of 33 and a point 50
        /// pixels right of the grid origin, floor(50/33) = 1, so X becomes origin + 33 + 16.5.
        /// Floor keeps negative offsets in the cell to the left or above.
        /// </summary>
        private Vector2 alignVector2WithContainerGrid(ContainerUI onContainer, Vector2 v)
        {
            Vector2 gridOrigin = onContainer.position + Globals.POSITION_CONTAINERUI_ITEMS_GRID_OFFSET;
            Vector2 snapTo = Game1.tileVector2 * 2 + Vector2.One;
            if (onContainer.listMode) snapTo.Y += 1;
            Vector2 offsetFromGridOrigin = v - gridOrigin;
            Vector2 cell = new Vector2((float)Math.Floor(offsetFromGridOrigin.X / snapTo.X), (float)Math.Floor(offsetFromGridOrigin.Y / snapTo.Y));
            v.X = gridOrigin.X + (cell.X * snapTo.X);
            v.Y = gridOrigin.Y + (cell.Y * snapTo.Y);
            v += new Vector2(snapTo.X/2, snapTo.Y/2);
            return v;
        }
        /// <summary>
        /// Returns the visible window with a container that lies nearest to the position, or null
        /// when there is none. Distance is measured between top-left corners. A non-zero direction
        /// keeps only windows whose sign of offset matches the direction on at least one axis. A
        /// zero component therefore matches windows aligned exactly on that axis.
        /// </summary>
        private ContainerUI getNearestContainerUI(Vector2 position, Vector2 direction = default(Vector2), ContainerUI excludeContainer = null)
        {
            List<ContainerUI> availCUIs = new List<ContainerUI>();
            foreach (ContainerUI cUI in containerUIs)
                if (cUI != excludeContainer)
                {
                    if (!cUI.visible || cUI.container == null) continue;
                    if (direction == Vector2.Zero)
                    {
                        availCUIs.Add(cUI);
                        continue;
                    }
                    Vector2 cUIDirection = cUI.position - position;
                    cUIDirection.X = Math.Sign(cUIDirection.X);
                    cUIDirection.Y = Math.Sign(cUIDirection.Y);

                    if (cUIDirection.X == direction.X || cUIDirection.Y == direction.Y)
                        availCUIs.Add(cUI);
                }

            ContainerUI nearestCUI = null;
            if (availCUIs.Count > 0) nearestCUI = availCUIs[0];
            // The 999999 start is used only when there are no candidates. Otherwise the first
            // candidate's distance is the starting value, and ties keep the earlier window.
            float nearest = 999999f;
            if (nearestCUI != null) nearest = (nearestCUI.position - position).LengthSquared();
            foreach (ContainerUI cUI in availCUIs)
            {
                if (cUI == nearestCUI) continue;
                float lengthSquared = (cUI.position - position).LengthSquared();
                if (lengthSquared < nearest)
                {
                    nearestCUI = cUI;
                    nearest = lengthSquared;
                }
            }
            return nearestCUI;
        }
        /// <summary>
        /// The stash/cargo/crew window has no close button in trade mode.
        /// </summary>
        private bool shouldStashCargoCrewWindowHaveCloseWindowButtonVisible()
        {
            if (Globals.tradeMode)
                return false;
            return true;
        }

        /// <summary>
        /// The error sound plays only when no floating numbers are already showing, so a burst of
        /// errors sounds once. The text goes at the item-mode cursor tile when there is one, at the
        /// screen center after gamepad input, and otherwise at the tile under the mouse.
        /// </summary>
        public void addDamageNumberAtCursor(string text, bool errorStyle = true, bool playErrorSound = false, int scaleMultOverride = -1)
        {
            if (!(UIManager.I.damageNumbers.Count > 0))
                if (playErrorSound) SoundManager.I.playSound("sfx_error");
            if (buttonCursor_itemMode && buttonCursorAt_itemMode != null)
                UIManager.I.addDamageNumber(text, buttonCursorAt_itemMode.ToVector2(), false, false, errorStyle, scaleMultOverride);
            else if (ControlsManager.I.lastInteractionWasPad)
                UIManager.I.addDamageNumber(text, Game1.screenCenter, false, false, errorStyle, scaleMultOverride);
            else
                UIManager.I.addDamageNumber(text, Game1.camera.getTileCoordAtScreenPosition(ControlsManager.I.mousePos()).ToVector2(), false, false, errorStyle, scaleMultOverride);
        }
        public void addDamageNumberAtTC(String text, TileCoord tc, bool errorStyle = true, bool playErrorSound = false)
        {
            // All four scale fields are 1, so the text keeps a fixed size. Error style adds dark
            // red text and a duration override.
            DamageNumber dn = new DamageNumber(text, tc.ToVector2(), 0f, Color.White, !errorStyle, 0f);
            dn.scale = 1f;
            dn.scaleMult = 1f;
            dn.scaleMax = 1f;
            dn.scaleMin = 1f;
            if (errorStyle)
            {
                dn.durationOverride = Globals.DAMAGE_NUMBER_ERROR_DURATION_OVERRIDE;
                dn.color = new Color(.7f, 0, 0);
            }
            UIManager.I.addDamageNumber(dn);
            if (!(UIManager.I.damageNumbers.Count > 0))
                if (playErrorSound) SoundManager.I.playSound("sfx_error");
        }

        // inventory
        public void togglePartyInventories(bool openInGridShape = true, Vector2? offset = null)
        {
            // Blocked during combat and while an actor is being held.
            if (ZoneManager.I.combatMode)
                return;
            if (heldActor != null)
                return;

            // A disabled stash button leads to a grid of the party's own inventories. Otherwise
            // the request becomes the stash toggle command.
            if (((Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabled)
            {
                float spaceBetweenColumns = 132;
                float spaceBetweenRows = 138;
                // Integer division, so 5 party actors give 2 per row and 3 give 1. Narrow screens
                // with more than four actors force 2. With 3 actors each window therefore starts
                // its own row.
                int maxPerRow = Game1.currentGameState.partyActors.Count / 2;
                float maxWidthFromHalfOfScreen = Game1.screenRectangle.Width;
                if (maxWidthFromHalfOfScreen < 1000)
                    if (Game1.currentGameState.partyActors.Count > 4)
                    {
                        maxPerRow = 2;
                    }
                // The row spacing, 138, is also used to shift X left. For example, 1280 wide with
                // 4 actors gives maxPerRow 2 and X = 640 - 276 = 364. Y starts at mid-screen.
                Vector2 origin = new Vector2(maxWidthFromHalfOfScreen / 2 - (maxPerRow * spaceBetweenRows), Game1.screenRectangle.Height / 2);
                Vector2 offsetPer = Vector2.Zero;

                // emergency repositioning, don't like this
                if (offset != null) origin += (Vector2)offset;
                if (Game1.screenRectangle.Height < 700 && Game1.currentGameState.partyActors.Count > 4)
                {
                    origin.Y -= 70;
                }

                // The toggle closes when every eligible party window was already open. It then
                // clears every container window, not just party ones. Boats, actors that can't
                // carry items, and non-controllable actors are skipped.
                bool allPartyWindowsAreOpen = true;
                int rowNumber = 0;
                foreach (Actor a in Game1.currentGameState.partyActors)
                {
                    if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                        continue;
                    if (!Data.actorTypes_array[a.actorTypeIDnum].canCarryItemsOrWeapons)
                        continue;
                    if (!a.isControllable()) continue;
                    if (getContainerUIIndex(a.inventory) == -100)
                    {
                        allPartyWindowsAreOpen = false;
                        // Party inventories open encircling their actor at the grid position. Only
                        // the player actor's window moves the button cursor.
                        openContainerUI(a.inventory, a.ID, null, origin + offsetPer, 
                            true, true, false, a.ID == Game1.currentGameState.playerActorID);
                        rowNumber++;
                        offsetPer.X += spaceBetweenColumns;
                        if (openInGridShape)
                            if (rowNumber >= maxPerRow)
                            {
                                rowNumber = 0;
                                offsetPer.X = 0;
                                offsetPer.Y += spaceBetweenRows;
                            }
                    }
                }
                if (allPartyWindowsAreOpen) clearAllContainerUIs();
            }
            else
            {
                handleUIPartInput_command("toggleStashContainer_lm", "", -1f, "", -1f);
            }
        }

        private void assignFavoredHand(string actor = "", int slot = -1, bool animatePulse = false, bool tween = true)
        {
            // An empty actor means the current turn's actor in combat, otherwise the player. If
            // that is empty too, nothing happens.
            if (actor == "")
            {
                if (currentMode == gameMode.combat)
                    actor = ZoneManager.I.currentTurn;
                else
                    actor = Game1.currentGameState.playerActorID;
                if (actor == "")
                    return;
            }
            // In combat, an explicit slot is ignored once the acting actor has already acted and
            // has a charging timer.
            if (currentMode == gameMode.combat)
                if (ZoneManager.I.currentTurn == actor && ZoneManager.I.currentTurnActed && 
                    (ZoneManager.I.z.checkForChargingActTimer(actor)) && slot != -1)
                return;
            if (canActor(actor, false, false, false, true))
            {
                // Only slots 0 and 1 are accepted. Any other value, including -1, keeps the
                // actor's current favored hand and only repositions the highlight.
                if (slot == -1 || slot >= 2)
                    slot = ZoneManager.I.getActor(actor).favoredHand;

                // The highlight sits 32 pixels per slot along the inventory row, offset 2 pixels
                // up and left. Slot 1 gives inventory.position + (30, -2).
                if (tween) UIManager.I.tween(
                    quickslotWindow.uiPartsDict["favoredHand"],
                    620f, inventory.position
                    + new Vector2((slot * 32) - 2, -2),
                    new Vector2(34, 34));
                else
                    quickslotWindow.uiPartsDict["favoredHand"].position = inventory.position + new Vector2((slot * 32) - 2, -2);
                if (animatePulse)
                {
                    UIManager.I.timer(0.01f, "favoredHand_pulseAnim", "", (float)slot);
                }
                // The fade overlay shows only in combat after the turn's action is spent.
                quickslotWindow.uiPartsDict["invZXFade"].visible = false;
                if (currentMode == gameMode.combat && ZoneManager.I.currentTurnActed)
                {
                    quickslotWindow.uiPartsDict["invZXFade"].visible = true;
                    quickslotWindow.bringUIPartToFront("invZXFade");
                }
                // Brought forward in this order so both item icons end up above the highlight
                // frame.
                quickslotWindow.bringUIPartToFront("favoredHand");
                quickslotWindow.bringUIPartToFront("item1");
                quickslotWindow.bringUIPartToFront("item2");
                // The actor's favored hand is written only after the UI update, and only when
                // canActor allowed it.
                ZoneManager.I.getActor(actor).favoredHand = slot;
            }
        }
        public void highlightAnItem(Item item = null, TileCoord itemIsAt = null)
        {
            // A pending itemToUse always overrides the argument, so the item being used stays
            // highlighted.
            if (itemToUse != null) item = itemToUse;

            if (highlightItem != null)
            {
                highlightItem.highlight = false;
            }
            // The sound plays for a non-null item that differs from highlightItem_previous, tested
            // before that field is updated.
            if (highlightItem_previous != item)
                if (item != null)
                    SoundManager.I.playSound("sfx_quieterThunk");
            
            // Remembers the item highlighted before this call; null clears the highlight without
            // changing it.
            if (highlightItem != null)
                highlightItem_previous = highlightItem;
            
            highlightItem = item;
            
            if (item != null)
            {
                highlightItem.highlight = true;
            }
        }
        public void clearHighlightAll()
        {
            Globals.highlightAllActors = false;
            Globals.highlightAllItems = false;
        }
        // end inventory

        // action
        private void wait_travelMode()
        {
            // Waiting does nothing in realtime mode. The movement input is cleared so held
            // movement doesn't continue after the wait.
            if (Globals.realtimeMode) return;
            lastPlayerMovementInput = Vector2.Zero;
            if (canActor(Game1.currentGameState.playerActorID, true))
            {
                // Counts as the player acting. playerCanAct stays false until other code resets
                // it. In a boat zone, world time also advances by 0.3.
                ZoneManager.I.nonCombat_playerActedOrMoved();
                playerCanAct = false;
                if (ZoneManager.I.z.boatZone)
                    Game1.currentGameState.advanceWorldTime(.3f);
                UIManager.I.addDamageNumber(new DamageNumber("...",
                    ZoneManager.I.getActor(Game1.currentGameState.playerActorID).position));
            }
        }
        private void executeSelectedAction(String actorID, List<TileCoord> selected)
        {
            // Tests the selectedTargets field, not the passed list. An empty selection only clears
            // the prepared action.
            if (selectedTargets.Count == 0) // just in case?
                clearPreparedAction();
            else
            {
                Actor a = ZoneManager.I.getActor(actorID);
                if (!ZoneManager.I.combatMode) ZoneManager.I.nonCombat_playerActedOrMoved();
                Action action = Data.actions[actionToCast];

                // Casting cancels the caster's charging or casting unless the action is flagged
                // not to.
                if (!action.special.Contains(Action.specialProperty.doesNotCancelOtherSpells))
                    if (a != null) a.cancelChargingAndCasting();

                // Only the first selected tile must be highlighted green. Otherwise "NO TARGET"
                // appears there and nothing is queued.
                if (action.special.Contains(Action.specialProperty.cantUseWithoutSelectingGreenTile))
                    if (!Game1.camera.doTileHighlightsGreenContainTC(selected[0]))
                    {
                        UIManager.I.addDamageNumber("NO TARGET", selected[0].ToVector2());
                        clearPreparedAction();
                        return;
                    }

                // The tile list is copied, so later changes to the caller's list don't alter the
                // queued action.
                ZoneManager.I.queueNextAction(itemToUse, itemSlotToUse, a, actionToCast, new List<TileCoord>(selected));

                if (a != null)
                {
                    // Counts uses per action ID, adding the entry on first use.
                    if (!a.actions_timesUsed.ContainsKey(actionToCast)) a.actions_timesUsed.Add(actionToCast, 1);
                    else a.actions_timesUsed[actionToCast]++;

                    // The turn is spent unless the action is flagged as free.
                    if (!action.special.Contains(Action.specialProperty.doesNotConsumeCombatAction))
                        ZoneManager.I.currentTurnActed = true;

                    combat_justMoved = false;

                    // SWAPACTOR TUTORIAL
                    if (Game1.currentGameState.partyActors.Count >= 5)
                        if (Game1.currentGameState.getGlobalVar("swapActorTutorial") < 2)
                            if (ZoneManager.I.combatMode)
                                assignOverlayText();
                }

                // Windows are cleared and the prepared action is dropped only after queueing,
                // because queueNextAction reads itemToUse, itemSlotToUse and actionToCast.
                clearAllContainerUIs();
                clearPreparedAction();
            }
        }
        private void executeSelectedAction(String actorID, TileCoord selected)
        {
            // Wraps a single tile into a list for the main overload.
            List<TileCoord> tcList = new List<TileCoord>();
            tcList.Add(selected);
            executeSelectedAction(actorID, tcList);
        }
        private void hoverAction_showTiles(String actionID, string actorID, TileCoord originTC = null)
        {
            if (actionID == "") return;
            // The three preview lists are cleared before the actor and action checks, so an
            // unknown actor or action leaves no highlights.
            Game1.camera.tileHighlightsLightRed.Clear();
            Game1.camera.tileHighlightsRedArrowBG.Clear();
            Game1.camera.tileHighlightsArrowFaint.Clear();
            Actor getWeaponHandToo = ZoneManager.I.getActor(actorID);
            if (getWeaponHandToo == null) return;
            Action actionInstance;
            Data.actions.TryGetValue(actionID, out actionInstance);
            if (actionInstance == null) return;
            bool boardingMode = false;
            // Boarding mode applies when the current actor is mounted by this actor. It is treated
            // as being in turn even outside this actor's combat turn.
            if (ZoneManager.I.getCurrentActor() != null)
                boardingMode = ZoneManager.I.getCurrentActor().mountedBy == actorID;
            bool actionInCombatTurnOrTravelMode = currentMode != gameMode.combat || ZoneManager.I.currentTurn == actorID;
            if (boardingMode) actionInCombatTurnOrTravelMode = true;


            // Preview runs only for a controllable actor that is in turn, boarding or outside
            // combat, and has not used its combat action on its own turn.
            if (actionInCombatTurnOrTravelMode && getWeaponHandToo != null
                && getWeaponHandToo.isControllable() &&
                (!ZoneManager.I.currentTurnActed || ZoneManager.I.currentTurn != actorID))
            {
                if (currentMode == gameMode.combat)
                    if (!selectingActionTile)
                        turnOrder_assignPointer(actionID);
                if (!String.IsNullOrEmpty(actorID))
                    if (!selectingActionTile)
                    {
                        // While not picking a tile, favoredHand is set to the weapon hand for the
                        // required element, or -1 when none is required, so the AoE is computed
                        // with that hand. It is restored at the end. A missing matching weapon
                        // returns before the change.
                        int originalFavoredHand = getWeaponHandToo.favoredHand;
                        int newHand = -1;


                        if (actionInstance.requiredWeaponElement != Element.none)
                        {
                            getWeaponHandToo.getWeapon(ref newHand, actionInstance.requiredWeaponElement, false);
                            if (newHand == -1) return;
                        }

                        if (originTC == null) originTC = getWeaponHandToo.positionTC;
                        getWeaponHandToo.favoredHand = newHand;
                        float actorFacing = getWeaponHandToo.facingRot;
                        // With a planned path, the facing comes from the first path step.
                        if (selectedPath.Count > 0) actorFacing = ((TileCoordAndRot)selectedPath[0]).rot;
                        // Fixed-shape actions with zero range and no range bonus fill all three
                        // highlight lists through highlightAvAffecters. All others add their AoE
                        // tiles to the light red list only.
                        if (actionInstance.aoe.shape != AoEShapeType.useWeaponAoE
                            && actionInstance.aoe.maxRange == 0 && actionInstance.aoe.maxRangeBonus == null)
                            highlightAvAffecters(ref Game1.camera.tileHighlightsLightRed,
                                ref Game1.camera.tileHighlightsRedArrowBG,
                                ref Game1.camera.tileHighlightsArrowFaint,
                                actorID, actionID, originTC, true);
                        else
                            Game1.camera.tileHighlightsLightRed.AddRange(ZoneManager.I.getTilesInAoE(actorID, actionInstance.aoe, originTC, actorFacing, actionID));
                        // Restores the hand swapped in above so the preview never changes the
                        // actor's real favored hand.
                        getWeaponHandToo.favoredHand = originalFavoredHand;
                    }
            }
        }
        // end action
    }
}
