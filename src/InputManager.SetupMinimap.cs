/*
 * Builds two hidden UI windows: a facing-arrow picker with eight rotated arrow buttons over a
 * background, and a minimap window with two map layers. Each layer is a group holding a map
 * texture, a fog texture and an animated player icon. Only the first layer is visible at start;
 * the second is the one the code calls overworld. setup_minimapWindow must run before
 * setup_minimap_location, which adds location buttons into one of the two layer groups.
 * setLocBtnTexture then picks each button's texture, sizes the button to it, and centres it on the
 * location's scaled map position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region setup UI (temp)

        #region facing arrow window

        /// <summary>
        /// Every arrow button uses the "endTurn" command and a 14x14 size, and differs only in id
        /// (a1 to a8) and rotation. All parts start at Vector2.Zero; nothing here places them.
        /// </summary>
        private void setup_facingArrowWindow()
        {
            // Half-grey at 0.2 alpha, passed to every arrow so they look faint until hovered.
            Color darkArrow = new Color(0.5f, 0.5f, 0.5f, 0.2f);
            this.facingArrowWindow = new UI.Window(Vector2.Zero, new Vector2(90f, 90f), Color.Transparent, false, false, false);
            this.facingArrowWindow.addUIPart(new UI.Button("", null, Vector2.Zero, new Vector2(90f, 90f), "facingArrowBG", "facingArrowBG"));
            // Rotations step by 45 and follow the names if positive angles turn clockwise on
            // screen: right 0, down-right 45, down 90, down-left 135, left 180, up-left 225, up
            // 270, up-right 315.
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowUp", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a1", 270, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowDown", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a2", 90, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowRight", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a3", 0, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowLeft", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a4", 180, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowUpLeft", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a5", 225, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowUpRight", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a6", 315, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowDownRight", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a7", 45, darkArrow, true));
            this.facingArrowWindow.addUIPart(new UI.Button("facingArrowDownLeft", null, Vector2.Zero, new Vector2(14f, 14f), "endTurn", "a8", 135, darkArrow, true));
            (this.facingArrowWindow.uiPartsDict["a1"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a2"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a3"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a4"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a5"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a6"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a7"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            (this.facingArrowWindow.uiPartsDict["a8"] as UI.Button).hoverColor = Globals.color_facingArrows_hover;
            // The window is registered first and then hidden, so another part of the program must
            // set visible to show it.
            UI.UIManager.I.addWindow(this.facingArrowWindow);
            this.facingArrowWindow.visible = false;
        }

        #endregion

        #region minimap

        private void setup_minimapWindow()
        {
            // The 100x100 size is a placeholder; the window is resized to the local map's scaled
            // size further down.
            this.minimapWindow = new UI.Window(new Vector2(50f, 50f), new Vector2(100f, 100f), Globals.UI_stoneLight, Color.White, 2, true, true);
            minimapWindow.borderSetTexture = "ui_stoneBorder";
            minimapWindow.outlineThickness = 2;
            minimapWindow.backgroundTexture = "ui_stoneFill";
            minimapWindow.backgroundScale = 2f;
            minimapWindow.name = "minimap";
            UI.UIManager.I.addWindow(this.minimapWindow);
            this.minimapWindow.visible = false;
            Vector2 minimapZoomButtonSize = new Vector2(16f, 16f);
            // The three top buttons share one 16x16 size and sit at y=4, with zoom-out at x=20,
            // zoom-in at 50 and the world toggle at 70. The toggle gets no disabled colour.
            this.minimapWindow.addUIPart(new UI.Button("ui_mapZoomIn", null, new Vector2(50f, 4f), minimapZoomButtonSize, "minimap_zoomIn", "mapZoomIn"));
            (this.minimapWindow.uiPartsDict["mapZoomIn"] as UI.Button).upColor = Color.White;
            (this.minimapWindow.uiPartsDict["mapZoomIn"] as UI.Button).hoverColor = Color.Gold;
            (this.minimapWindow.uiPartsDict["mapZoomIn"] as UI.Button).disabledColor = Color.Gray;
            this.minimapWindow.addUIPart(new UI.Button("ui_mapZoomOut", null, new Vector2(20f, 4f), minimapZoomButtonSize, "minimap_zoomOut", "mapZoomOut"));
            (this.minimapWindow.uiPartsDict["mapZoomOut"] as UI.Button).upColor = Color.White;
            (this.minimapWindow.uiPartsDict["mapZoomOut"] as UI.Button).hoverColor = Color.Gold;
            (this.minimapWindow.uiPartsDict["mapZoomOut"] as UI.Button).disabledColor = Color.Gray;
            this.minimapWindow.addUIPart(new UI.Button("ui_mapWorldToggle", null, new Vector2(70f, 4f), minimapZoomButtonSize, "minimap_toggleWorldMap", "worldmapToggle"));
            (this.minimapWindow.uiPartsDict["worldmapToggle"] as UI.Button).upColor = Color.White;
            (this.minimapWindow.uiPartsDict["worldmapToggle"] as UI.Button).hoverColor = Color.Gold;
            this.minimapWindow.uiPartsDict["worldmapToggle"].tooltipTitle = "World Map";
            // The close button's value is set to the same string as the window's name.
            this.minimapWindow.addUIPart(new UI.Button("ui_closeWindow_med", null, new Vector2(46, 1), null, "closeWindow", "closeX"));
            (this.minimapWindow.uiPartsDict["closeX"] as UI.Button).hoverColor = Color.Gold;
            (this.minimapWindow.uiPartsDict["closeX"] as UI.Button).value = "minimap";
            // Registers four textures: a map and a fog image for each layer. Both map textures
            // come from ZoneManager.I.z, and both fog images come from the current zone name. So
            // right after setup the two layers show the same zone. Fog is tinted with the window's
            // background colour.
            Game1.addTexture("minimap", ZoneManager.I.z.ToTexture2D());
            Game1.addTexture("minimap_fog", Game1.currentGameState.createTex2DFromFogOfWar(Game1.currentGameState.currentZoneName, Globals.UI_stoneLight));
            Game1.addTexture("minimap2", ZoneManager.I.z.ToTexture2D());
            Game1.addTexture("minimap_fog2", Game1.currentGameState.createTex2DFromFogOfWar(Game1.currentGameState.currentZoneName, Globals.UI_stoneLight));
            // Both layers are sized here with the local scale. Location buttons on the overworld
            // layer are instead positioned with minimap_scale_overworld.
            float scale = minimap_scale_local;

            //local minimap
            this.minimapContainer = new UI.UIGroup(new Vector2(0f, 0f), new Vector2(100f, 100f), "");
            // The part size is the texture size times scale. For example, a 200x150 texture at
            // scale 2 gives 400x300, and the container and window below take that size.
            this.minimap = new UI.UIPart("minimap", null, Vector2.Zero, new Vector2(Game1.textures["minimap"].Width*scale, Game1.textures["minimap"].Height*scale), "minimap");
            this.minimapWindow.addUIPart(this.minimapContainer);
            minimapContainer.addUIPart(this.minimap);
            // The fog is sized from the same "minimap" texture as the map, so it covers the map
            // exactly. It is added after the map.
            this.minimap_fog = new UI.UIPart("minimap_fog", null, Vector2.Zero, new Vector2(Game1.textures["minimap"].Width * scale, Game1.textures["minimap"].Height * scale), "minimap_fog");
            this.minimapContainer.addUIPart(this.minimap_fog);
            // Only the window is resized to this layer; later location buttons are positioned in
            // this scaled space.
            this.minimapContainer.size = this.minimap.size;
            this.minimapWindow.size = this.minimap.size;
            // A 9x9 icon whose source rectangle is one 9x9 cell of the texture, animated by
            // setAnimation.
            this.minimapContainer.addUIPart(new UI.UIPart("ui_playerMapIcon", null, Vector2.Zero, Vector2.One * 9f, "playerIcon", Color.White));
            this.minimapContainer.uiPartsDict["playerIcon"].sourceRect = new Rectangle(0, 0, 9, 9);
            this.minimapContainer.uiPartsDict["playerIcon"].setAnimation(1f, 0.15f, true, false);

            //overworld minimap
            this.minimapContainer2 = new UI.UIGroup(new Vector2(0f, 0f), new Vector2(100f, 100f), "");
            // Uses id "minimap" like the first layer, which works because the ids live in separate
            // group dictionaries.
            this.minimap2 = new UI.UIPart("minimap2", null, Vector2.Zero, new Vector2(Game1.textures["minimap2"].Width * scale, Game1.textures["minimap2"].Height * scale), "minimap");
            this.minimapWindow.addUIPart(this.minimapContainer2);
            minimapContainer2.addUIPart(this.minimap2);
            this.minimap_fog2 = new UI.UIPart("minimap_fog2", null, Vector2.Zero, new Vector2(Game1.textures["minimap2"].Width * scale, Game1.textures["minimap2"].Height * scale), "minimap_fog");
            this.minimapContainer2.addUIPart(this.minimap_fog2);
            this.minimapContainer2.size = this.minimap2.size;
            // The size and source rectangle are copied from the first layer's icon, so that icon
            // must be set up first.
            this.minimapContainer2.addUIPart(new UI.UIPart("ui_playerMapIcon", null, Vector2.Zero, this.minimapContainer.uiPartsDict["playerIcon"].size, "playerIcon", Color.White));
            this.minimapContainer2.uiPartsDict["playerIcon"].sourceRect = this.minimapContainer.uiPartsDict["playerIcon"].sourceRect;
            this.minimapContainer2.uiPartsDict["playerIcon"].setAnimation(1f, 0.15f, true, false);
            // Hidden at start, so the local layer is the one shown by default.
            this.minimapContainer2.visible = false;

            //minimap icons (for fading)
            UI.UIGroup minimapIconsGroup = new UI.UIGroup(new Vector2(0f, 0f), new Vector2(100f, 100f), "minimapIcons");
            minimapIconsGroup.mask = false;
            this.minimapWindow.addUIPart(minimapIconsGroup);

        }

        /// <summary>
        /// Needs setup_minimapWindow to have run first, or both container fields are still unset.
        /// Locations in zone "eral" go to the second (overworld) layer and all others to the local
        /// layer.
        /// </summary>
        public void setup_minimap_location(Location loc)
        {
            bool overworld = false;
            if (loc.zoneThisLocationIsIn == "eral") overworld = true;

            // The 12x12 size is temporary; setLocBtnTexture replaces it with the chosen texture's
            // size. The button id is loc.ID, and the tooltip and its icons come from the location.
            UI.Button tempLocBtn = new UI.Button("ui_map_nonport", null, Vector2.Zero, new Vector2(12f, 12f), "locBtn", loc.ID, -1, null, false, "", loc.getMinimapTooltip(), loc.getMinimapTooltipIcons());
            if (overworld) (this.minimapContainer2 as UI.UIGroup).addUIPart(tempLocBtn);
            else (this.minimapContainer as UI.UIGroup).addUIPart(tempLocBtn);
            // The white outline has zero thickness at rest; the hover modifier of 1 adds thickness
            // when the pointer is over the button.
            tempLocBtn.outlineColor = Color.White;
            tempLocBtn.outlineThickness = 0;
            tempLocBtn.hoverOutlineThicknessMod = 1;
            tempLocBtn.visible = false;
            this.setLocBtnTexture(tempLocBtn, loc);
        }

        /// <summary>
        /// Texture choice runs in order, with later steps overriding earlier ones. A port gets its
        /// faction icon plus "_small", or the plain faction icon if it is a faction capital; a
        /// non-port gets "ui_map_nonport". Then minimapIcon_override, if non-empty, replaces the
        /// choice; otherwise minimapIcon does if non-empty. Finally, any name not in Game1.textures
        /// falls back to "ui_map_nonport".
        /// </summary>
        private void setLocBtnTexture(UI.Button locationButton, Location loc)
        {
            string buttonTexture = "";
            int txWidth, txHeight;

            if (loc.port)
            {
                buttonTexture = loc.getFactionIcon(false) + "_small"; //no border
                //allow capitals to have their own border icon
                foreach (Faction faction in Data.factions.Values)
                    if (faction.capital_locationID == loc.ID)
                    {
                        buttonTexture = loc.getFactionIcon(false);
                        break;
                    }

            }
            else
            {
                buttonTexture = "ui_map_nonport";
            }
            if (loc.minimapIcon_override != "") buttonTexture = loc.minimapIcon_override;
            else if (loc.minimapIcon != "") buttonTexture = loc.minimapIcon;
            // This fallback ensures the texture lookups below always find a key.
            if (!Game1.textures.ContainsKey(buttonTexture)) buttonTexture = "ui_map_nonport";

            locationButton.texture = buttonTexture;
            txWidth = Game1.textures[locationButton.texture].Width;
            txHeight = Game1.textures[locationButton.texture].Height;
            locationButton.size = new Vector2(txWidth, txHeight);
            locationButton.sourceRect.Width = txWidth;
            locationButton.sourceRect.Height = txHeight;
            // Centres the button on the scaled location. For example, xy (10,4) at scale 3 with a
            // 12x12 texture gives (30,12) minus (6,6), which is (24,6).
            if (loc.zoneThisLocationIsIn == "eral")
                locationButton.position = (loc.xy * minimap_scale_overworld).ToVector2() - locationButton.size / 2f;
            else
                locationButton.position = (loc.xy * minimap_scale_local).ToVector2() - locationButton.size / 2f;

        }
        #endregion
        #endregion
    }
}
