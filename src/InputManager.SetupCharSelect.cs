/*
 * Builds the character select strip for the party screen: a black bordered window pinned near the
 * bottom of the screen, holding a grid of eight character slots. Each slot gets four parts added
 * in a fixed order: an HP banner, an MP banner, a portrait and a label part keyed by slot number.
 * The window is registered with the UI manager first, then the grid is attached to it, then the
 * slot parts are added to the grid. A final pass looks up the portrait and label parts by their
 * string keys to adjust depth and interactivity, so those keys must match the names used when the
 * parts were created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tactics 
{
	public sealed partial class InputManager
	{
        #region Screen Level Window
        /// <summary>
        /// Stores the window and grid in the party_charSelectWindow and charSelectGrid fields,
        /// replacing whatever they held; each call also registers a new window with the UI manager.
        /// </summary>
        private void setup_charSelectWindow()
        {
            party_charSelectWindow = new UI.Window(new Vector2(0, 0), new Vector2(136, 34), Color.Black, false, false, false);
            party_charSelectWindow.alignBottom = true;
            party_charSelectWindow.bringToFrontOnClick = false;
            // With minY and maxY both at -4, the window's vertical offset is fixed at -4 from the
            // bottom edge set by alignBottom.
            party_charSelectWindow.minY = -4;
            party_charSelectWindow.maxY = -4;
            // The same X of 6 is set for the current position and for defaultResizePosX, so the
            // window keeps its left margin after a resize.
            party_charSelectWindow.position.X = 6;
            party_charSelectWindow.defaultResizePosX = 6;
            party_charSelectWindow.outlineThickness = 2;
            party_charSelectWindow.borderSetTexture = "ui_playerBorder";
            UI.UIManager.I.addWindow(party_charSelectWindow);

            // The grid is 136 wide, matching the window's width, and 26 tall, which is also the
            // size of one cell.
            charSelectGrid = new UI.UIGrid(new Vector2(4, 6), new Vector2(26, 26), new Vector2(0, 0), 4, 7, true, new Vector2(136, 26), "charSelectGrid", Color.Black, Color.White);
            charSelectGrid.applyMask = false;
            charSelectGrid.canDragCells = true;
            charSelectGrid.dragAction = "formation_drag";
            // Cells can be dragged, and dragging is tied to the "formation_drag" action. This flag
            // is set together with that action.
            charSelectGrid.dragActionOnlyInsteadOfActuallyReordering = true;
            party_charSelectWindow.addUIPart(charSelectGrid);

            Vector2 l_baseOffset = new Vector2(0, 0);
            // Every per-slot offset is built from l_baseOffset, so changing it moves the portrait,
            // number and both bars of every slot together. The portrait sits 12 above the base and
            // the number 6 above it.
            Vector2 l_portraitOffset = l_baseOffset + new Vector2(-4, -12);

            Vector2 l_portraitNumOffset = l_baseOffset + new Vector2(-2, -6);
            Vector2 l_HPBarOffset = l_baseOffset + new Vector2(0, -2);
            // The MP banner sits 12 to the right of the HP banner on the same row (both at Y -2).
            Vector2 l_MPBarOffset = l_baseOffset + new Vector2(12, -2);

            float l_portraitDepth = 1f;
            string l_portraitTexture = "portrait";


            // 1
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar1", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar1", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            // The portrait takes l_portraitDepth (1) as an extra argument that the two bar parts
            // do not get.
            charSelectGrid.addUIPart(new UI.UIActorContent("p1", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            // This label part is not an actor content part and is given the key "F1". The loop
            // below makes it non-interactive.
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F1", "thickIcons", l_portraitNumOffset, Color.White, null, "F1", Color.Black, "", "", "", ""));

            //2
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar2", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar2", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p2", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F2", "thickIcons", l_portraitNumOffset, Color.White, null, "F2", Color.Black, "", "", "", ""));


            //3
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar3", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar3", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p3", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F3", "thickIcons", l_portraitNumOffset, Color.White, null, "F3", Color.Black, "", "", "", ""));

            //4
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar4", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar4", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p4", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F4", "thickIcons", l_portraitNumOffset, Color.White, null, "F4", Color.Black, "", "", "", ""));


            //5
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar5", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar5", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p5", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "F5", "thickIcons", l_portraitNumOffset, Color.White, null, "F5", Color.Black, "", "", "", ""));


            //6
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar6", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar6", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p6", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            // Slots 6 to 8 repeat the same four-part pattern, with "" in the fourth argument
            // instead of the slot key.
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "", "thickIcons", l_portraitNumOffset, Color.White, null, "F6", Color.Black, "", "", "", ""));


            //7
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar7", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar7", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p7", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "", "thickIcons", l_portraitNumOffset, Color.White, null, "F7", Color.Black, "", "", "", ""));


            //8
            charSelectGrid.addUIPart(new UI.UIActorContent("HPBar8", "", "HPBanner", l_HPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("MPBar8", "", "MPBanner", l_MPBarOffset, Color.White, null, 10, 10));
            charSelectGrid.addUIPart(new UI.UIActorContent("p8", "", l_portraitTexture, l_portraitOffset, null, null, 10, 10, l_portraitDepth));
            charSelectGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "", "thickIcons", l_portraitNumOffset, Color.White, null, "F8", Color.Black, "", "", "", ""));


            // The range 1 to 8 matches the eight slots built above. Adding or removing a slot
            // means changing this bound and the key names together. The loop runs after all parts
            // are added, because it finds them by key in uiPartsDict.
            for (int i=1; i <= 8; ++i)
            {
                // Sets depthMod to 1 on each portrait, on top of the depth it was created with.
                charSelectGrid.uiPartsDict["p" + i].depthMod = 1;
                // Labels are switched off for interaction, so they do not take input meant for the
                // slot beneath them.
                charSelectGrid.uiPartsDict["F" + i].interactive = false;
            }
        }
        #endregion
	}
 }
