using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        bool uiSetUp = false;

        /// <summary>
        /// Builds every window of the interface once. The windows read the game state and the
        /// player actor, so this runs after a game state exists; later calls do nothing. Windows
        /// are registered with UIManager in this order, so the confirmation window, added last,
        /// starts in front.
        /// </summary>
        public void setupUI()
        {
            if (uiSetUp) return;
            uiSetUp = true;

            setup_mainMenu();
            setup_escMenuWindow();
            setup_saveMenuWindow();
            setup_optionsWindow();
            setup_modsWindow();

            // The quickslots come before the help gem and combat commands, which sit on them.
            setup_quickslotWindow();
            setup_helpGemWindow();
            setup_combatCommandsWindow();
            setup_travelCommandsWindow();
            setup_travelInfoWindow();
            setup_turnOrderWindow();
            setup_startCombatAndVictoryWindow();
            setup_facingArrowWindow();

            setup_charStatsWindow(ref charStatsWindow, ref charStatsContent, ref charStatsContent_boat);
            setup_charStatsWindow(ref targetStatsWindow, ref targetStatsContent, ref targetStatsContent_boat, true);
            setup_charSelectWindow();
            setup_charManageWindow();
            setup_classWindow(Game1.currentGameState.playerActorID);
            // The minimap is built from the current zone's fog of war. A game state made without a
            // save has none yet (and no saved fog image), so it gets a blank one first.
            string zoneName = Game1.currentGameState.currentZoneName;
            if (Game1.currentGameState.createTex2DFromFogOfWar(zoneName, Globals.UI_stoneLight) == null)
                Game1.currentGameState.initFogOfWar(zoneName, ZoneManager.I.z.sizeX, ZoneManager.I.z.sizeY);
            setup_minimapWindow();
            setup_journal();

            setup_actEvaluateWindow();
            setup_containerUI();
            setup_smallTabWindows();
            setup_sideStash();
            setup_fleetWindow();
            setup_dialogWindows();

            setup_charEditWindow(ref charEditWindow);
            setup_chargen();

            setup_buildTerrainSelectWindow();
            setup_buildItemSelectWindow();
            setup_buildTriggerWindow();
            setup_prodecuralEditors();

            setup_blackBar();
            setup_textOverlay();
            setup_confirmWindow();
        }

        /// <summary>
        /// The shared yes/no prompt that askForConfirmation fills: a text, Yes and No buttons, a
        /// quantity slider with step and jump arrows, and a text input. askForConfirmation places
        /// and shows the parts it needs, so all of them start hidden here.
        /// </summary>
        private void setup_confirmWindow()
        {
            confirmWindow = new Window(Vector2.Zero, Globals.confirmWindowSize, Globals.UI_windowColor, Color.White, 2, false, false);
            confirmWindow.name = "confirmWindow";
            confirmWindow.borderSetTexture = "ui_stoneBorder";
            UIManager.I.addWindow(confirmWindow);
            confirmWindow.visible = false;

            confirmWindow.addUIPart(new UIDynamicText(new Vector2(8, 18), "confirmText", "generic"));

            // Both buttons are 32 wide, which is what askForConfirmation centres them by.
            confirmWindow.addUIPart(new Button("ui_confirmButton", null, Vector2.Zero, new Vector2(32, 32), "confirmYes", "confirmYes"));
            confirmWindow.addUIPart(new Button("ui_cancelButton", null, Vector2.Zero, new Vector2(32, 32), "confirmNo", "confirmNo"));
            confirmWindow.uiPartsDict["confirmYes"].font = "thickIcons";
            confirmWindow.uiPartsDict["confirmNo"].visible = false;

            // The slider's action, value and ID are set by each prompt that uses it.
            confirmWindow.addUIPart(new UISlider("confirmSlider", new Vector2(0, 46), true, 92f, 1, 1, 1, "smallStats", "sliderAdjusted"));
            confirmWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(0, 47), new Vector2(16, 16), "sliderPrev", "sliderPrev"));
            confirmWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(0, 47), new Vector2(16, 16), "sliderNext", "sliderNext"));
            confirmWindow.addUIPart(new Button("ui_chargenBigArrowBtn_prev", null, new Vector2(0, 47), new Vector2(16, 16), "sliderPrevMax", "sliderPrevMax"));
            confirmWindow.addUIPart(new Button("ui_chargenBigArrowBtn_next", null, new Vector2(0, 47), new Vector2(16, 16), "sliderNextMax", "sliderNextMax"));
            confirmWindow.uiPartsDict["confirmSlider"].visible = false;
            confirmWindow.uiPartsDict["sliderPrev"].visible = false;
            confirmWindow.uiPartsDict["sliderNext"].visible = false;
            confirmWindow.uiPartsDict["sliderPrevMax"].visible = false;
            confirmWindow.uiPartsDict["sliderNextMax"].visible = false;

            confirmWindow.addUIPart(new UITextInput("confirmInput", new Vector2(0, 48), new Vector2(120, 12), "", "generic"));
            confirmWindow.uiPartsDict["confirmInput"].visible = false;
        }

        /// <summary>
        /// Full-screen layer for story text. assignOverlayText sizes it, sets its background alpha
        /// and fills the "text" part; it takes no clicks so the game underneath stays usable.
        /// </summary>
        private void setup_textOverlay()
        {
            textOverlay = new Window(Vector2.Zero, new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height), new Color(0, 0, 0, 0));
            textOverlay.name = "textOverlay";
            textOverlay.interactive = false;
            textOverlay.bringToFrontOnClick = false;
            UIManager.I.addWindow(textOverlay);
            textOverlay.visible = false;

            UIDynamicText text = new UIDynamicText(Vector2.Zero, "text", "DPComic");
            text.textColor = Color.White;
            textOverlay.addUIPart(text);
        }

        /// <summary>
        /// Black band along the bottom of the screen; the mode changes hide it.
        /// </summary>
        private void setup_blackBar()
        {
            blackBar = new Window(Vector2.Zero, new Vector2(Game1.screenRectangle.Width, 40), Color.Black, false, true);
            blackBar.name = "blackBar";
            blackBar.interactive = false;
            blackBar.bringToFrontOnClick = false;
            UIManager.I.addWindow(blackBar);
            blackBar.visible = false;
        }

        /// <summary>
        /// Shows the eight facing arrows around the actor whose turn it is, the arrow of its
        /// current facing lit. With refreshIfAlreadyVisible false an already shown window is left
        /// as it is, so a per-frame call does not undo a facing the player has just picked.
        /// </summary>
        private void showFacingArrows(bool refreshIfAlreadyVisible = true)
        {
            if (facingArrowWindow.visible && !refreshIfAlreadyVisible) return;
            Actor a = ZoneManager.I.getCurrentActor();
            if (a == null)
            {
                facingArrowWindow.visible = false;
                return;
            }

            // The window is centred on the actor; each arrow sits 30 pixels out from the centre in
            // its own direction (0 = right, clockwise).
            Vector2 center = facingArrowWindow.size / 2f;
            facingArrowWindow.position = Game1.camera.getActorScreenPosition(a) - center;
            float facing = Data.getNearestRot(a.facingRot, 45, -360);
            Color darkArrow = new Color(0.5f, 0.5f, 0.5f, 0.2f);
            for (int i = 1; i <= 8; i++)
            {
                Button arrow = (Button)facingArrowWindow.uiPartsDict["a" + i];
                float rad = MathHelper.ToRadians(arrow.IDnum);
                arrow.position = center + new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad)) * 30f - arrow.size / 2f;
                bool current = Math.Abs(Data.AngleDifference(arrow.IDnum, facing)) < 1f;
                arrow.upColor = current ? Color.White : darkArrow;
                arrow.color = arrow.upColor;
            }
            facingArrowWindow.visible = true;
        }

        /// <summary>
        /// Tiles walked along a path from start. Paths are stored destination first and walked
        /// from the last entry, so start joins the last entry.
        /// </summary>
        private float getTileDistanceOfPath(TileCoord start, List<TileCoord> path)
        {
            if (path == null || path.Count == 0) return 0f;
            float distance = 0f;
            if (start != null) distance += start.distanceInTiles(path[path.Count - 1]);
            for (int i = path.Count - 1; i > 0; i--)
                distance += path[i].distanceInTiles(path[i - 1]);
            return distance;
        }
    }
}
