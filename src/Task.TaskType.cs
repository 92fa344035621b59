/*
 * Handles the Steam Workshop results of a mod upload, and gives Task its constructor, a
 * tile-resolving helper and its list of task kinds. When Steam answers an item-creation request,
 * OnCreateItemResult either reports the failure or fills in an item update from shared Tasker
 * upload fields and submits it, registering SubmitItemUpdateResult_t to receive that outcome. The
 * second handler sets a short interaction delay, then reports failure or success, and clears
 * Tasker.editingModTagsOnly only on success. getXY resolves a position from the task's first tile
 * coordinate, an actor or the camera. TaskType enumerates the task kinds with implicit sequential
 * values.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Steamworks;

namespace Tactics
{
    public partial class Task
    {
        /// <summary>
        /// App id passed to SteamUGC.StartItemUpdate when a newly created item is filled in; every
        /// upload uses this same constant.
        /// </summary>
        private const uint steamAppID = 0u; // Steam app id placeholder

        /// <summary>
        /// Steam call-result handler for item creation. Exactly one of three branches runs: I/O
        /// failure, a non-OK EResult, or the update path. Only the update path touches Tasker, so a
        /// failed creation leaves recentModID unchanged and never registers the submit handler.
        /// </summary>
        private void OnCreateItemResult(CreateItemResult_t pCallback, bool bIOFailed)
        {
            // The I/O flag is checked first; the second failure message carries the EResult name,
            // so a result such as k_EResultTimeout is shown by its enum name.
            if(bIOFailed)
                InputManager.I.askForConfirmation("Mod upload failed: I/O failed!","","",-1,"",true, false, "", "", true, null, null, true, false, 900);
            else
                if (pCallback.m_eResult != EResult.k_EResultOK)
                InputManager.I.askForConfirmation("Mod upload failed: " + pCallback.m_eResult.ToString(), "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
            else //no issues, set the item info and update!
                {
                // The handle from StartItemUpdate gathers every Set call below; Steam only
                // receives them when SubmitItemUpdate is called with this handle.
                var itemUpdate = SteamUGC.StartItemUpdate(new AppId_t(steamAppID), pCallback.m_nPublishedFileId);
                // Stored before submission, so recentModID holds the new file id even if the later
                // submit fails.
                Tasker.recentModID = pCallback.m_nPublishedFileId;

                // Title and tags are read from Tasker only when Steam answers, so modToUploadName
                // and modToUploadTags must still hold this upload's values at that point.
                SteamUGC.SetItemTitle(itemUpdate, Tasker.modToUploadName);
                SteamUGC.SetItemTags(itemUpdate, Tasker.modToUploadTags);
                // New items go up as private; the success message later asks the user to change
                // visibility themselves.
                SteamUGC.SetItemVisibility(itemUpdate, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate);
                // Both paths derive from the mod name: for a name Foo the preview is
                // Data.filepath_ModData + "Foo/Foo.png" and the content folder is
                // Data.filepath_ModData + "Foo", so the image must sit inside the folder under the
                // folder's own name.
                SteamUGC.SetItemPreview(itemUpdate, Data.filepath_ModData + Tasker.modToUploadName+"/" + Tasker.modToUploadName + ".png");
                SteamUGC.SetItemContent(itemUpdate, Data.filepath_ModData+Tasker.modToUploadName);

                // The CallResult is created and stored in a Tasker field before the submit, and
                // Set then binds it to the returned API call handle so SubmitItemUpdateResult_t
                // runs when Steam finishes.
                Tasker.SubmitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(SubmitItemUpdateResult_t);

                // "Initial upload" is the change note attached to this update.
                var sbmt = SteamUGC.SubmitItemUpdate(itemUpdate, "Initial upload");
                Tasker.SubmitItemUpdateResult.Set(sbmt);
            }
            
        }

        /// <summary>
        /// Handler for the submit step, shared by full uploads and tag-only edits, which it tells
        /// apart by Tasker.editingModTagsOnly.
        /// </summary>
        private void SubmitItemUpdateResult_t(SubmitItemUpdateResult_t t, bool bIOFailed)
        {
            // Set before any branch, so every outcome, failures included, gets the half-second
            // interaction delay.
            InputManager.I.delay_preventInteraction = 0.5f;

            // Both failure branches return early, which skips the reset of editingModTagsOnly at
            // the end.
            if (bIOFailed)
            {
                InputManager.I.askForConfirmation("Mod upload failed:I/O failed!", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return;
            }
            if (t.m_eResult != EResult.k_EResultOK)
            {
                InputManager.I.askForConfirmation("Mod upload failed: " + t.m_eResult.ToString(), "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                return;
            }
            // The two success messages differ only in text. Compared with the failure calls, both
            // pass "loadModPageInBrowser" where failures pass an empty string, and pass false for
            // the two boolean arguments that failures pass as true.
            if (Tasker.editingModTagsOnly)
                InputManager.I.askForConfirmation("Mod tag change successful!", "", "", -1, "", false, false, "loadModPageInBrowser", "", false, null, null, true, false, 900);
            else
                InputManager.I.askForConfirmation("Mod upload successful! Now go edit its description and visibility!", "", "", -1, "", false,false, "loadModPageInBrowser", "", false, null, null, true, false, 900);

            // Reached only on success, so the flag is cleared once a submit has gone through.
            Tasker.editingModTagsOnly = false;
        }

        /// <summary>
        /// Returns the task's target tile, using only the first entry of tileCoords. Example:
        /// tileCoords holding only (5, -1) gives tx 5 and ty -1, so the result is the actor's
        /// positionTC, or the camera tile when a is null; an empty list takes the same fallback.
        /// </summary>
        private TileCoord getXY(Actor a = null)
        {
            // -1 marks an unset axis, so a stored tile with -1 on either axis can never be
            // returned as given.
            int tx = -1, ty = -1;
            if (tileCoords.Count > 0)
            {
                tx = tileCoords[0].X;
                ty = tileCoords[0].Y;
            }
            TileCoord tc = new TileCoord(tx, ty);
            // Either coordinate at -1 triggers the fallback, so a partly set tile is replaced as a
            // whole.
            if (tx == -1 || ty == -1)
            {
                // The actor's position takes priority; the camera position is used only when no
                // actor is passed.
                if (a != null)
                    tc = a.positionTC;
                else
                    tc = new TileCoord(Game1.camera.position);
            }
            return tc;
        }

        /// <summary>
        /// Creates the four argument lists empty, so getXY's Count check works on a fresh task and
        /// returns the fallback position.
        /// </summary>
        public Task()
        {
            floats = new List<float>();
            strings = new List<string>();
            bools = new List<bool>();
            tileCoords = new List<TileCoord>();
        }

        /// <summary>
        /// Task kinds. Only none has an explicit value, -1; every later member takes the previous
        /// value plus one, starting from doNothing at 0. The blank lines between groups do not
        /// affect numbering.
        /// </summary>
        public enum TaskType
        {
            /// <summary>
            /// Because doNothing rather than none holds 0, default(TaskType) and an unassigned
            /// TaskType field read as doNothing.
            /// </summary>
            none=-1,
            doNothing,
            executeActionMovement,
            clear,

            /// <summary>
            /// Values run on without gaps: clear is 2, debug_drawStrings 3 and action 4.
            /// </summary>
            debug_drawStrings,

            action,
            actionOnPartyNumActor,
            applyElement,
            applyElementToArea,
            applyElementToZone,
            script,
            consolecommand,

            togglePause,
            preventInteraction,
            delayActions,
            cutsceneMode,
            setFactionHostile,
            setFactionAI,
            killFaction,
            removeFaction,
            changeFaction,

            /// <summary>
            /// Inserting, removing or reordering a member shifts the integer value of every member
            /// after it. As written, moveToNewZone is 20 and travel_g is 31.
            /// </summary>
            moveToNewZone,
            travel,
            travel_point,
            travel_point_g,
            travel_leaveLocation,
            travel_gVars,
            travel_noSave,
            travel_procedural,
            travel_procedural_point,
            travel_setReturnPath,
            returnPath,
            travel_g,

            /// <summary>
            /// setGlobalVar directly follows travel_g, so its value is 32.
            /// </summary>
            setGlobalVar,
            setGlobalVar_math,
            setGlobalVar_toOtherGlobalVar,
            setGlobalVar_toPartyActorID,
            setGlobalVarWithCommas,

            enableUI,
            disableUI,
            unlockHelpGem,
            enableHelpGem,
            disableHelpGem,
            save,
            quietsave,

            heal,
            healparty,
            healfaction,
            fullrestore,
            revive,

            fx,
            sfx,
            fxOnTalker,
            fxOnParty,

            damageNumber,
            damageNumber_worldTime,
            animate,

            textOverlay,
            textOverlay_tween,
            textOverlay_dynamic,

            pointCameraAt,
            lockCameraAt,
            scaleCameraTo,

            setRoofDrawNoMatterWhat,

            cancelIfEnemiesPresent,
            cancelIfEnemiesNotPresent,
            cancelIfItemPresent,
            cancelIfItemNotPresent,
            cancelIf,

            facingRot,
            facingRotPrev,
            facingRotParty,
            song,
            playSong,
            playNearestLocationSong,
            setZoneSongs,
            removeItem,
            removeActorItem,
            removeItemsNearPlayerActor,
            removeItemOfValue,
            removeEmptyItem,
            removeAllItems,
            removeAllItemsOfValue,
            removeHeldItems,
            addItem,
            addItemToContainer,
            spawnItem,
            moveItems,
            moveItemsToActor,
            replaceEquipment,
            dropItem,
            buryAllItemsOfType,
            buryGlobalVarItems,
            buryLocations,

            reactOnMatchingItems,
            specialKeyStatusUpdate,
            removeActor,
            removeActorType,
            removeActors_despawnable,
            setActorFloat,
            setActorBool,
            setActorAI,
            setActorIdleAnimOverride,
            setActorDialogNodeID,
            setActorAIActions,
            setActorPalettes,
            setFaceSprite,
            giveActorsBaseXP,
            moveActor,
            moveActor_point,

            movePartyTo,
            movePartyTo_point,
            movePartyBy,
            moveAllActorsBy,
            addToParty,
            addTalkerToParty,
            addTalkerToParty_temp,
            removeFromParty,
            handleTiredStates,
            /// <summary>
            /// hideParty here and hideparty further down are distinct members with different
            /// values, since C# identifiers are case-sensitive.
            /// </summary>
            hideParty,
            path,
            pathParty,
            destination,
            movement,

            addZoneFX,
            createZoneSpecialFX,
            removeZoneFX,

            setZonePalettes,
            setZonePeaceful,
            disableFog,

            screenDarkWaveEffect,
            changeZoneDarkColor,
            setZoneDarkColor,
            setZoneDarkness,
            setZoneDarknessToWorldDarkness,
            screenWaveEffect,
            setZoneBG,
            initWaypoints,
            safe,
            sendAISignal,

            disableTrigger,
            resetTrigger,
            enableTrigger,
            trigger,
            addTrigger,
            specialSpawn,
            spawn,
            spawn_g,
            spawn_g_nearPlayer,
            spawn_actorPrefab,
            spawn_actorPrefab_point,
            spawn_actorPrefab_point_specialZone,
            spawn_location,
            spawn_onItem,
            spawn_seamonster,
            spawn_sm,
            spawn_fleet,
            spawn_corpse,

            talk,
            tryDialog,
            tryDialog_commodore,
            exitDialog,
            attractAttention,
            attractAttentionToPlayer,

            loadSpecialZone,
            loadSpecialZone_precision,
            moveSpecialZone,
            moveSpecialZone_precision,
            scaleSpecialZone,
            mergeSpecialZone,

            barracksLineup,
            unlockExtras,
            trySetAchievement,
            trySetStat,
            getSteamStat,
            resetLocations,
            refreshUndamagedShipZones,
            boardActor,
            endBoarding,
            enterFleetBattle,
            setDialogSpeed,
            setMoney,
            enterCombat,
            enterCombat_timer,
            exitCombat,
            offerRest,
            advanceTimers,
            scoreScreen,
            endGame,
            handleDeaths,
            getResponse_combat,
            getResponse_peace,
            getResponse_bribe,
            getBribeAmount,
            subtractBribeAmount,

            stealloc,
            add50gp,
            addgp,
            subtractgp,
            /// <summary>
            /// The amounts exist only in the member names. The values stay sequential, so
            /// subtract10gp's integer value is unrelated to 10.
            /// </summary>
            subtract10gp,
            subtract20gp,
            subtract30gp,
            subtract40gp,
            subtract50gp,
            subtract60gp,
            subtract75gp,
            subtract100gp,
            subtract130gp,
            subtract150gp,
            subtract200gp,
            subtract250gp,
            subtract300gp,
            subtract350gp,
            subtract400gp,
            subtract500gp,
            subtract800gp,
            subtract1000gp,
            subtract5000gp,
            subtract10000gp,
            subtractAllgp,

            dominateworld,
            giveGlobalVarGP,
            enterSellMode,
            openCargo,
            autobuy_food,
            enterSellMode_cargo,
            enterSellMode_stash,
            enterBuyMode,
            enterBuyMode_location,
            enterBuyMode_locationItems,
            enterBuyMode_fleet,
            setBuyPriceMult,
            buyItem_confirmWindow,
            buyGoods_confirmWindow,
            buyFood_fillCargo,
            buyFood,
            buyGoods,
            giveFood,
            lose10Food,
            removeCargo,
            removeCargo_g,
            removeItem_g,
            removeItemFromParty,

            refreshStatMods,
            grantXPShare_5percent,
            hostile,
            playerInitiateCombat,
            enemyInitiateCombat,
            enterFleetBattle_player,
            giveQuestItemReward,
            reassignQuestItem,
            gotoNodeIf,
            gotoIf,
            gotoNodeDelay,
            delayDialog,
            incOnNewDay,
            incDefaultNode,
            setMyNode,
            setDefaultNode,
            setAsDialogNode,
            setAsMyNode,
            setMyNodeIf,
            setDefaultNodeIf,
            clearDialogNode,
            flee,
            enemyFlee,
            playerFlee,
            enemyMoraleUp,
            enemyMoraleDown,
            playerMoraleUp,

            crewMorale,

            peace,
            peaceXPrewardOnly,
            moveCamXY,
            moveXY,
            moveX1,
            moveY1,
            moveXNeg1,
            moveYNeg1,
            playerFacingRot,

            playerAnim,
            facingRot90,
            facingRot180,
            facingRot0,
            facingRot270,
            setFacingRotToPrev,
            setPrevFacingRot,
            lookAtTalker,
            lookAtPlayer,
            setAI_idle,
            setAI_idle_flag,

            die,
            crash,
            escapeGate,
            removeTalker,

            setDialogWindowSizeY,
            setNPCDialogWindowSizeY,
            setOnlyNPCDialogWindowSizeY,
            setDialogWindowSizeYAuto,
            setPCDialogWindowSizeY,
            resetPCDialogWindowSizeY,

            showCharstats,
            showQuickslots,
            hideQuickslots,
            setCombatUIVisible,
            showEscFactionWindow,
            hideEscWindows,

            unlockGem,

            modGlobalVar,
            modNodeIDGlobalVar_1,
            modNodeIDGlobalVar_999,
            setNodeIDGlobalVar_1,
            appendToGlobalVar,
            appendToGlobalVar_math,
            setGlobalVarTo0,
            setGlobalVarToTalkerID,
            setGlobalVarWithTalkerID,

            setGlobalVarToLocID,
            setGlobalVarToPartyActorNum,
            setGlobalVarPlusLocID,
            setGlobalVarPlusLocID_math,
            modFame,
            goToNodeID_plus_GlobalVar,
            scoreScreenResponse,
            research_report,
            cartographer_report,

            donate,
            jobDialogOptions,
            refreshLocQuests,
            cancelQuest,
            cancelRoyalQuest,
            cleanUpQuest,
            royalJobDialogOptions,
            refreshRoyalQuests,
            refreshRoyalTitle,

            setupBuyShipDialog,
            buyShip,
            giveShip,
            renameShip,
            addToFleet,
            removeFromParty_slot,
            removeFromFleet_slot,

            enterPort,
            enterLocation,
            buyLocationFood,
            invest,
            modTalkerFavor,
            modLocFavor,
            modLocWealthLevel,
            setLocDiscoverable,

            createMonsterDenNearby,
            cameraAtPlayer,
            cameraAtTalker,
            cameraAtPoint,
            cameraAtPointLock,

            talkToOtherActor,
            giveItem,
            triggerEffect,
            dialogEffect,
            nextDialogNode_hideWindow,
            closeCharEdit,

            gameOver,
            autosaveASAP,
            noSpeechFXLookOrAnim,
            speechFX,
            fxOnPlayerRank,
            returnMissingPartyMembers,
            modPlayerFactionFavor,
            modTalkerFactionFavor,
            /// <summary>
            /// refreshStatModifiers is a separate member from refreshStatMods above and has its own
            /// value.
            /// </summary>
            refreshStatModifiers,
            storeBoost,
            recoverOverboardPartyActors,
            talkToCommodore,
            talkToFirstMate,
            talkToFlagship,
            setupFleetLooting,
            captureShips_afterCombat,
            captureShipNum,
            lootFleet_afterCombat,

            openFleetWindow,
            openFleetWindow_delay,
            openFleetWindow_talker,
            closeFleetWindow,
            showFleetInfo,
            repairFleet_pay,
            repairFleet_free,

            retro,
            help,
            h,
            csave,
            testitemload,
            howmany,
            howmanyWorld,
            convertRGB,
            convertTileset,
            openroot,
            saveAnimsAsTxt,
            saveGifAsAnimAndTex,
            saveAllGifsAsAnimAndTex,
            screenshot,
            screenpic,
            anim,
            fullheal,
            rest,
            testboatanim,
            bighead,
            screenscale,
            res,
            go,
            gob,
            gobcompare,
            gof,
            p,
            world,
            w,
            loads,
            z,
            sp,
            bz,
            k,
            kills,
            kill,
            killall,
            killcrew,
            reviveall,
            win,
            setk,
            set,
            get,
            calc,
            math,
            resetfog,
            fog,
            cfog,
            clearfog,
            hidemapicon,
            hidemapicons,
            clearitems,
            clearactors,
            removeitems,
            clearroofs,
            clearroof,
            deleteZone,
            forget,
            resetloc,
            resetlocation,
            resetlocations,
            refreshloc,
            resetprocgen,
            resetwp,
            resetwaypoint,
            resetwaypoints,
            build,
            b,
            overseer,
            gm,
            godmode,
            abil,
            crewxp,
            xp,
            allxp,
            xpall,
            xpcosts,
            xpcost,
            testskillcost,
            allc,
            allclass,
            gp,
            toggleFrameLimit,
            toggleMenus,
            toggleTooltips,
            toggleDamageNumbers,
            toggleDebugMessages,
            toggleQuickslots,
            toggleCombat,
            toggleCombatUI,
            toggleRefresh,
            toggleWires,
            realtime,
            /// <summary>
            /// hideparty and hidep are separate members from hideParty above.
            /// </summary>
            hideparty,
            hidep,
            mpos,
            rankstyle,
            clearjournal,
            clearj,
            filljournal,
            fillj,
            dm,
            debug,
            errors,
            resize,
            setBPC,
            setBP,
            time,
            wind,
            weather,
            resetachievements,
            formulas,
            markTrainerLocDone,
            markDojoLocDone,
            createTreasureMap,
            addTreasuresToZone,
            setupPartyFromGVars,
            removeTempPartyActors,
            removeExcessLandingPartyActors,
            replaceTriggerWithZoneSeries,
            applyTerrainReplacersAndItemRemovers,
            location_tryUnlockItems,
            getItemsFromZone,
            resetFleetAI,
            openJournal,
            openJournal_interactive,
            addJournalGoal,
            completeJournalGoal,
            learnJournalEntry,
            moveJournal,
            setTerrainType_spriteOffsetMult,
            setTerrainType_spriteOffsetModulo,
            setTerrainTypes_spriteOffsetModulo,
            testzones,
            gc,
            listfx,
            listav,
            loadItOnUpYo,

            /// <summary>
            /// uploadmod, editmod and editmodtags are three separate members. The Steam handlers at
            /// the top of this file read Tasker state and use none of these values.
            /// </summary>
            uploadmod,
            getmod,
            editmod,
            editmodtags,
            /// <summary>
            /// This member's name is the exact string that the upload success messages pass to
            /// askForConfirmation. Renaming the member does not change those string literals.
            /// </summary>
            loadModPageInBrowser,

            setMainMenuUIVisible,
            outputGlobalFormulaTable,
            discoverFog,
            setFog,
            resetAllTileReactTimers,
            changePlayerActor,
            stopCombatAIActing,
            relocateActors,

            task_gvar,
            investigator_nearestLoc,
            investigator_tradespecial,
            investigator_slainenemy,
            investigator_fleetpos,
            investigator_setupportselect,
            setupLocationAsPlayerPort,
            addIconToCurrentLocation,
            placeActorFromBoardedShip,
            setPartyActorAsVendor,
            readdVendorToParty,
            giveMathXPToActorWithDialogNodeID,
            askForNewPortName,
            setupCafeFoodDialogOptionsWealth100,
            changeCafeFood,
            convertPlayerPortsToFaction,
            UIPartInputCommand,
            maximizeWindowSet,
            maximizeWindowIfTrue,

            changeScreenResolution2,
            loadtxt,

            /// <summary>
            /// test2 is the last member and holds the highest value. Adding members after it leaves
            /// every existing value unchanged, unlike insertions earlier in the list.
            /// </summary>
            test,
            test2
        }
    }
}
