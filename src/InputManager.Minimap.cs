/*
 * Rebuilds the minimap window by choosing between a local container (the current zone) and a world
 * container (the "eral" zone), regenerating the map and fog-of-war textures held in
 * Game1.textures, applying and clamping zoom, sizing the window, and refilling its icons.
 * refreshMinimap drives the process and calls refresh_minimapLocation for every location of the
 * chosen zone. refresh_minimapLocation creates each location icon the first time it is needed and
 * positions it. refresh_playerLocation places the player marker in whichever container is active.
 * All three read the shared displayMapContainer2Override flag and the minimap_scale_local and
 * minimap_scale_overworld fields, which refreshMinimap clamps.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Tactics.UI;
using System.Drawing.Drawing2D;

namespace Tactics
{
  public sealed partial class InputManager
  {
    /// <summary>
    /// A scaleMult of -1 means the zoom is not multiplied, scaleMod is added to the active zoom on
    /// every call, and forceFullMapUpdate turns off the partial refresh used for large zones.
    /// </summary>
    public void refreshMinimap(float scaleMult = -1, float scaleMod = 0, bool forceFullMapUpdate = false)
    {
      if (!minimapWindow.visible)
        minimapWindow.anim_scaleOffset = 0.03f;

      // The toggle offers the other map: while the world container is forced on it offers the
      // local map, and otherwise it offers the world map.
      if (displayMapContainer2Override)
      {
        minimapWindow.uiPartsDict["worldmapToggle"].tooltipTitle = "Local Map";
        minimapWindow.uiPartsDict["worldmapToggle"].texture = "ui_mapLocalToggle";
      }
      else
      {
        minimapWindow.uiPartsDict["worldmapToggle"].tooltipTitle = "World Map";
        minimapWindow.uiPartsDict["worldmapToggle"].texture = "ui_mapWorldToggle";
      }

      // This flag is never set to false here, so the fog branches below always either rebuild the
      // fog or update it in part.
      bool recreateFogTexture = true;
      bool partialFogUpdate = false;
      // Despite its name, this flag only decides whether the base map texture is rebuilt from the
      // zone further down, and it is cleared only for large zones.
      bool displayMapContainerOverride = true;
      TileCoord partialFogUpdate_topLeft = TileCoord.Zero;
      TileCoord partialFogUpdate_bottomRight = TileCoord.Zero;

      // Half-width, in tiles, of the square around the player that a partial refresh redraws. With
      // the player at (40,600), the square runs from (10,570) to (70,630), and checkForZoneBounds
      // then clamps each corner.
      int pixelBorderForFogOfWarRefresh = 30;

      // Partial mode is used only when no full update is forced and the zone is wider than 500
      // tiles.
      if (!forceFullMapUpdate)
        if (ZoneManager.I.z.sizeX>500)
      {
          //Not fast enough to do the full zone, unless we want to look at *blank tiles* forever
          displayMapContainerOverride = false;
          partialFogUpdate = true;
          partialFogUpdate_topLeft = ZoneManager.I.getPlayer().positionTC - (new TileCoord(pixelBorderForFogOfWarRefresh, pixelBorderForFogOfWarRefresh));
          ZoneManager.I.checkForZoneBounds(ref partialFogUpdate_topLeft);
          partialFogUpdate_bottomRight = ZoneManager.I.getPlayer().positionTC + (new TileCoord(pixelBorderForFogOfWarRefresh, pixelBorderForFogOfWarRefresh));
          ZoneManager.I.checkForZoneBounds(ref partialFogUpdate_bottomRight);          
        }

      string textureName = "minimap";
      string textureName_fog = "minimap_fog";
      UIGroup containerToUse = minimapContainer;
      // The overworld is recognised only by the zone ID "eral".
      bool overworldMap = ZoneManager.I.z.ID == "eral";
      minimapWindow.uiPartsDict["worldmapToggle"].visible = !overworldMap;
      if(!overworldMap)
        minimapWindow.uiPartsDict["worldmapToggle"].visible = DataManager.checkIfFileExistsInSave("current", "eral_fog.png", true) || Game1.currentGameState.zoneFogOfWar.ContainsKey("eral");

      minimapWindow.uiPartsDict["worldmapToggle"].visible = false;// Currently Disable the world map returning from locations, because overworld fog of war is the exact same as zone fog of war and would be erased
      if (overworldMap || displayMapContainer2Override )
        containerToUse = minimapContainer2;
      
      if (overworldMap)
      {
        textureName = "minimap2";
        textureName_fog = "minimap_fog2";
      }

      // World view: the fog texture is always keyed "minimap_fog2" and always built from the
      // "eral" fog, whichever zone is loaded.
      if (overworldMap || displayMapContainer2Override)
      {
        // Creates the texture if it is missing, so that the partial update below has an existing
        // texture to read from Game1.textures.
        if (!Game1.textures.ContainsKey("minimap_fog2"))
        {
          Game1.addTexture("minimap_fog2", Game1.currentGameState.createTex2DFromFogOfWar("eral", Globals.UI_minimapFog));
        }

        if (recreateFogTexture)
        {
          // This is recreateFogTexture of zone itself
          if (partialFogUpdate)
          {
            // In partial mode while viewing the world from a local zone, this runs only when the
            // texture is missing, so the cached world fog is otherwise kept as it is.
            if (!Game1.textures.ContainsKey("minimap_fog2") || overworldMap)
              Game1.addTexture("minimap_fog2", Game1.currentGameState.updateTex2DFromFogOfWar("eral", Game1.textures["minimap_fog2"], Globals.UI_minimapFog, partialFogUpdate_topLeft, partialFogUpdate_bottomRight));
          }
          else
          {
            Game1.addTexture("minimap_fog2", Game1.currentGameState.createTex2DFromFogOfWar("eral", Globals.UI_minimapFog));
          }
        }
      }
      else if (!displayMapContainer2Override)
      {
        if (!Game1.textures.ContainsKey(textureName_fog))
        {
          Game1.addTexture(textureName_fog, Game1.currentGameState.createTex2DFromFogOfWar(Game1.currentGameState.currentZoneName, Globals.UI_minimapFog));
        }

        if (recreateFogTexture)
        {
          // This is recreateFogTexture of zone itself
          if (partialFogUpdate)
          {
            // The existing texture and the clamped corner pair are passed in so that only the
            // square around the player is redrawn.
            Game1.addTexture(textureName_fog, Game1.currentGameState.updateTex2DFromFogOfWar(Game1.currentGameState.currentZoneName, Game1.textures[textureName_fog], Globals.UI_minimapFog, partialFogUpdate_topLeft, partialFogUpdate_bottomRight));
          }
          else
          {
            Game1.addTexture(textureName_fog, Game1.currentGameState.createTex2DFromFogOfWar(Game1.currentGameState.currentZoneName, Globals.UI_minimapFog));
          }
        }
      }

      // Large zones in partial mode keep the base map texture from an earlier refresh, because
      // rebuilding it from every tile is skipped.
      if (displayMapContainerOverride)
      {
          Game1.addTexture(textureName, ZoneManager.I.z.ToTexture2D());
      }

      ((Button)minimapWindow.uiPartsDict["mapZoomIn"]).disabled = false;
      ((Button)minimapWindow.uiPartsDict["mapZoomOut"]).disabled = false;

      // The multiplier is applied before scaleMod. For example, an overworld zoom of 1 with a
      // multiplier of 2 and a mod of 0.5 gives 2.5, which the clamp below lowers to 2.
      if (scaleMult != -1)
      {
        if (overworldMap || displayMapContainer2Override)
        { 
          minimap_scale_overworld = minimap_scale_overworld * scaleMult; 
        }
        else
          minimap_scale_local = minimap_scale_local * scaleMult;
      }

      if (overworldMap || displayMapContainer2Override)
        minimap_scale_overworld += scaleMod;
      else
        minimap_scale_local += scaleMod;



      float minScale_overworld = 0.25f, maxScale_overworld = 2f;
      float minScale_local = 0.5f, maxScale_local = 3f;
      // Both zooms are clamped on every call, even though only the active one changed. For
      // example, a local zoom of 0.4 becomes 0.5.
      minimap_scale_overworld = Math.Min(Math.Max((float)minScale_overworld, (float)minimap_scale_overworld), (float)maxScale_overworld);
      minimap_scale_local = Math.Min(Math.Max((float)minScale_local, (float)minimap_scale_local), (float)maxScale_local);

      // Both buttons were enabled above, and one is disabled only when the zoom sits exactly on a
      // bound. Exact equality holds because the clamp assigns the bound value itself.
      if (overworldMap || displayMapContainer2Override)
      {
        if (minimap_scale_overworld == minScale_overworld) ((Button)minimapWindow.uiPartsDict["mapZoomOut"]).disabled = true;
        if (minimap_scale_overworld == maxScale_overworld) ((Button)minimapWindow.uiPartsDict["mapZoomIn" ]).disabled = true;
      }
      else
      {
        if (minimap_scale_local == minScale_local) ((Button)minimapWindow.uiPartsDict["mapZoomOut"]).disabled = true;
        if (minimap_scale_local == maxScale_local) ((Button)minimapWindow.uiPartsDict["mapZoomIn" ]).disabled = true;
      }

      minimap.color = Color.White;
      minimap2.color = Color.White;

      // A zone with the minimap turned off shows the local map tinted black, while the world map
      // keeps its colour.
      if (!ZoneManager.I.z.minimapEnabled)
      {
        minimap.color = Color.Black;
      }

      // Both containers are hidden first, so that only the chosen one is shown.
      minimapContainer.visible = false;
      minimapContainer2.visible = false;
      containerToUse.visible = true;

      // These minimums keep the window large enough for the button strip. The extra 20 pixels of
      // height match the container's vertical offset of 20 set below.
      float minimapWindow_minSizeX = 74;
      float minimapWindow_minSizeY = 70;
      float minimapScaleToUse = minimap_scale_local;
      if (overworldMap || displayMapContainer2Override)
        minimapScaleToUse = minimap_scale_overworld;

      if (overworldMap || displayMapContainer2Override)
      {
        // When the world is viewed from a local zone, the world map is reloaded from the saved
        // image on every refresh. In "eral" itself, "minimap2" came from the zone texture built
        // above.
        if (ZoneManager.I.z.ID != "eral")
          Game1.addTexture("minimap2", DataManager.loadTexture2D("Content/SystemSaves/current/eral.png", true));

        // If no world fog exists, the saved fog image is loaded instead, and its black is
        // recoloured to the window colour.
        if (!Game1.textures.ContainsKey("minimap_fog2") ||Game1.textures["minimap_fog2"] == null)
        {
          Texture2D worldFogTexture = DataManager.loadTexture2D("Content/SystemSaves/current/eral_fog.png", true);
          DataManager.replaceColorTexture2D(ref worldFogTexture, Color.Black, Globals.UI_windowColor);
          Game1.addTexture("minimap_fog2", worldFogTexture);
        }

        // The drawn size is the texture size times the zoom, and dividing back gives the full
        // source rectangle. A 300x200 texture at zoom 1.5 is drawn at 450x300 with a 300x200
        // source rectangle, where the int cast drops any fraction.
        minimap2.size = new Vector2(Game1.textures["minimap2"].Width * minimapScaleToUse, Game1.textures["minimap2"].Height * minimapScaleToUse);
        minimap2.sourceRect = new Rectangle(0, 0, (int)(minimap2.size.X / minimapScaleToUse), (int)(minimap2.size.Y / minimapScaleToUse));

        minimap_fog2.size = new Vector2(Game1.textures["minimap_fog2"].Width * minimapScaleToUse, Game1.textures["minimap_fog2"].Height * minimapScaleToUse);
        minimap_fog2.sourceRect = new Rectangle(0, 0, (int)(minimap_fog2.size.X / minimapScaleToUse), (int)(minimap_fog2.size.Y / minimapScaleToUse));

        containerToUse.size = minimap2.size;
        // The window is at least 74x70. A 450x300 map gives a 450x320 window.
        minimapWindow.size = new Vector2(Math.Max(minimap2.size.X, minimapWindow_minSizeX), Math.Max(minimap2.size.Y + 20, minimapWindow_minSizeY));
      }
      else
      {
        minimap.size = new Vector2(Game1.textures["minimap"].Width * minimapScaleToUse, Game1.textures["minimap"].Height * minimapScaleToUse);
        minimap.sourceRect = new Rectangle(0, 0, (int)(minimap.size.X / minimapScaleToUse), (int)(minimap.size.Y / minimapScaleToUse));

        minimap_fog.size = new Vector2(Game1.textures["minimap_fog"].Width * minimapScaleToUse, Game1.textures["minimap_fog"].Height * minimapScaleToUse);
        minimap_fog.sourceRect = new Rectangle(0, 0, (int)(minimap_fog.size.X / minimapScaleToUse), (int)(minimap_fog.size.Y / minimapScaleToUse));

        containerToUse.size = minimap.size;
        minimapWindow.size = new Vector2(Math.Max(minimap.size.X, minimapWindow_minSizeX), Math.Max(minimap.size.Y + 20, minimapWindow_minSizeY));
      }

      containerToUse.position = new Vector2(0, 20);

      minimapWindow.uiPartsDict["mapZoomIn"].position = new Vector2(2f, 2f);
      minimapWindow.uiPartsDict["mapZoomOut"].position = new Vector2(20f, 2f);
      minimapWindow.uiPartsDict["worldmapToggle"].position = new Vector2(38f, 2f);
      // Keeps the close button 18 pixels in from the right edge, whatever the width.
      minimapWindow.uiPartsDict["closeX"].position = new Vector2 (minimapWindow.size.X - 18, 0);

      // Every child of the container, including the location icons, is hidden here.
      // refresh_minimapLocation shows the location icons again below, and refresh_playerLocation
      // shows the player icon.
      foreach (UIPart u in containerToUse.uiParts) u.visible = false;
      containerToUse.uiPartsDict["minimap"].visible = true;

      containerToUse.uiPartsDict["minimap_fog"].visible = true;
      // Build mode hides the fog, so the whole map is visible.
      if (currentMode == gameMode.build)
        containerToUse.uiPartsDict["minimap_fog"].visible = false;

      newFogOfWarDiscovered = false;

      // Item markers are cleared and rebuilt on every refresh, so none are left over from an
      // earlier zone.
      UIGroup iconContainer = (UIGroup)minimapWindow.uiPartsDict["minimapIcons"];
      iconContainer.clearUIParts();

      string zoneNameToUse = ZoneManager.I.z.ID;
      if (displayMapContainer2Override)
        zoneNameToUse = "eral";

      // Zones that have location entries get location icons, and the item markers are built only
      // when there are no such entries.
      if (Game1.currentGameState.locations.ContainsKey(zoneNameToUse))
      {
        foreach (Location loc2 in Game1.currentGameState.locations[zoneNameToUse].Values)
          refresh_minimapLocation(loc2, displayMapContainer2Override);
      }
      else if (zoneNameToUse == ZoneManager.I.z.ID) //otherwise it's a town map, not handled by this locations stuff, but drawn with the zone
      {
        // Item markers appear only at a zoom of 1 or more.
        if (minimapScaleToUse >= 1f)
        {
          Tile[,] t = ZoneManager.I.z.tiles;
          int upperBoundX = t.GetUpperBound(0);
          int upperBoundY = t.GetUpperBound(1);
          for (int x = t.GetLowerBound(0); x <= upperBoundX; x++)
            for (int y = t.GetLowerBound(1); y <= upperBoundY; y++)
            {
              Tile tile = t[x, y];
              // Only tiles already known in the fog of war can show items.
              if (Game1.currentGameState.zoneFogOfWar[zoneNameToUse][tile.X, tile.Y].known)
              {
                foreach (Item i in tile.getAllItemsWithProperty(ItemType.specialProperty.showOnMinimap, true))
                {
                  // Each icon is one tile scaled by its sprite multiplier. If either axis is above
                  // 1, the icon is shrunk so that its larger side fits one tile. A multiplier of
                  // (2,1) gives (2T,T) divided by 2, which is (T,T/2).
                  Vector2 size = new Vector2(Game1.tileSize, Game1.tileSize) * Data.itemTypes_array[i.IDnum].spriteScaleMult;
                  float maxAxis = Math.Max(Data.itemTypes_array[i.IDnum].spriteScaleMult.X, Data.itemTypes_array[i.IDnum].spriteScaleMult.Y);
                  if (maxAxis > 1)
                    size = size / maxAxis;

                  // Tile (10,4) at zoom 2 with no item offset lands at (13,21). The item offset is
                  // divided by the zoom rather than multiplied by it.
                  Vector2 spritePosition = minimapScaleToUse * new Vector2(tile.X, tile.Y) + new Vector2(-7, 13) + (i.offset / minimapScaleToUse);

                  UIPart iconMain = new UIPart(Data.itemTypes_array[i.IDnum].texture, Data.itemTypes_array[i.IDnum].getSourceRect(), spritePosition, size);
                  iconMain.pR = i.getpR();
                  iconMain.pG = i.getpG();
                  iconMain.pB = i.getpB();
                  iconMain.rotation = i.rot;

                  // Four darker copies, each shifted one pixel, form an outline. The main icon is
                  // added after all four copies.
                  string fadeDarkerColour = "pFadeDarker";
                  UIPart iconExtraDepthDown = new UIPart(iconMain.texture, iconMain.sourceRect, spritePosition + new Vector2(0, 1), size);
                  iconExtraDepthDown.pR = fadeDarkerColour;
                  iconExtraDepthDown.pG = fadeDarkerColour;
                  iconExtraDepthDown.pB = fadeDarkerColour;
                  iconExtraDepthDown.rotation = i.rot;

                  UIPart iconExtraDepthUp = new UIPart(iconMain.texture, iconMain.sourceRect, spritePosition + new Vector2(0, -1), size);
                  iconExtraDepthUp.pR = fadeDarkerColour;
                  iconExtraDepthUp.pG = fadeDarkerColour;
                  iconExtraDepthUp.pB = fadeDarkerColour;
                  iconExtraDepthUp.rotation = i.rot;

                  UIPart iconExtraDepthRight = new UIPart(iconMain.texture, iconMain.sourceRect, spritePosition + new Vector2(1, 0), size);
                  iconExtraDepthRight.pR = fadeDarkerColour;
                  iconExtraDepthRight.pG = fadeDarkerColour;
                  iconExtraDepthRight.pB = fadeDarkerColour;
                  iconExtraDepthRight.rotation = i.rot;

                  UIPart iconExtraDepthLeft = new UIPart(iconMain.texture, iconMain.sourceRect, spritePosition + new Vector2(-1, 0), size);
                  iconExtraDepthLeft.pR = fadeDarkerColour;
                  iconExtraDepthLeft.pG = fadeDarkerColour;
                  iconExtraDepthLeft.pB = fadeDarkerColour;
                  iconExtraDepthLeft.rotation = i.rot;

                  iconContainer.addUIPart(iconExtraDepthDown);
                  iconContainer.addUIPart(iconExtraDepthUp);
                  iconContainer.addUIPart(iconExtraDepthRight);
                  iconContainer.addUIPart(iconExtraDepthLeft);

                  iconContainer.addUIPart(iconMain);
                }
              }
            }
        }
      }
    }

    /// <summary>
    /// Only hides the window; the textures, the zoom and the icons remain.
    /// </summary>
    public void closeMinimap()
    {
      minimapWindow.visible = false;
    }

    /// <summary>
    /// Places the player marker in the active container, scaled by the same zoom as the map it sits
    /// on.
    /// </summary>
    void refresh_playerLocation ()
    {
      UIGroup containerToUse = minimapContainer;
      bool isOverworldMap = ZoneManager.I.z.ID == "eral";

      if (isOverworldMap || displayMapContainer2Override)
        containerToUse = minimapContainer2;

      containerToUse.uiPartsDict["playerIcon"].visible = true;

      float minimapScaleToUse = minimap_scale_local;
      if (isOverworldMap || displayMapContainer2Override)
        minimapScaleToUse = minimap_scale_overworld;

      // The actor's tile is used for the local map or when in "eral". Otherwise, for the world
      // view from a local zone, the current location's world position is used.
      if (!displayMapContainer2Override || Game1.currentGameState.currentZoneName == "eral")
      {
        if (!string.IsNullOrEmpty (Game1.currentGameState.playerActorID))
          containerToUse.uiPartsDict["playerIcon"].position = (ZoneManager.I.getActor(Game1.currentGameState.playerActorID).positionTC.ToVector2() * minimapScaleToUse) - (containerToUse.uiPartsDict["playerIcon"].size / 2);
      }
      else
      {
        Location loc = Game1.currentGameState.getCurrentLocation();
        if (loc != null)
          containerToUse.uiPartsDict ["playerIcon"].position = (loc.xy.ToVector2() * minimapScaleToUse) - (containerToUse.uiPartsDict ["playerIcon"].size / 2);
        else
          containerToUse.uiPartsDict ["playerIcon"].visible = false;
      }

      // In "eral", a travelDifficulty of 4 or more hides the marker.
      if (Game1.currentGameState.currentZoneName == "eral")
        if (Globals.travelDifficulty >= 4)
          containerToUse.uiPartsDict["playerIcon"].visible = false;//It should be moving now...

      // always on top
      containerToUse.uiPartsDict ["playerIcon"].depthMod = 999;

    }

    /// <summary>
    /// Positions one location icon and fills its tooltip. refreshMinimap calls this for every
    /// location of the zone on display.
    /// </summary>
    public void refresh_minimapLocation(Location loc, bool displayMapContainer2Override = false)
    {
      // The non-short-circuit | gives the same result as || here, because both operands are plain
      // bools.
      bool overworldMap = loc.zoneThisLocationIsIn == "eral" | displayMapContainer2Override;

      if (overworldMap)
      {
        // setup_minimap_location is called only when this location's ID is not yet in the matching
        // container.
        if (!minimapContainer2.uiPartsDict.ContainsKey(loc.ID))
          setup_minimap_location(loc);
      }
      else
      {
        if (!minimapContainer.uiPartsDict.ContainsKey(loc.ID))
          setup_minimap_location(loc);
      }

      float minimapScaleToUse = minimap_scale_local;
      // This is the same as overworldMap, which already includes the override.
      if (overworldMap | displayMapContainer2Override)
        minimapScaleToUse = minimap_scale_overworld;

      // Below zoom 0.5 the method returns before the icon is positioned or shown. This can only
      // happen on the world map, because the local zoom never goes below 0.5.
      if (minimapScaleToUse < 0.5f)
        return;





      UIPart icon = null;
      if (overworldMap)
        icon = minimapContainer2.uiPartsDict[loc.ID];
      else
        icon = minimapContainer.uiPartsDict[loc.ID];

      // The texture of a port with a small icon is rebuilt from its current faction icon.
      if (loc.port)
        if (icon.texture.EndsWith("_small"))
          icon.texture = loc.getFactionIcon(false) + "_small";

      // The icon is drawn at its texture's own pixel size and does not scale with the zoom,
      // although its position does.
      int iWidth = Game1.textures [icon.texture].Width;
      int iHeight = Game1.textures [icon.texture].Height;
      icon.size = new Vector2 (iWidth, iHeight);
      icon.sourceRect.Width = iWidth;
      icon.sourceRect.Height = iHeight;
      icon.visible = false;
      // The icon is centred on the location's scaled world position, in the same way as the player
      // marker.
      icon.position = (loc.xy * minimapScaleToUse).ToVector2() - icon.size / 2;

      // Because & binds tighter than ||, the location must either be in the current zone, or be in
      // "eral" with the override on. In both cases it must also have been discovered.
      if (Game1.currentGameState.currentZoneName == loc.zoneThisLocationIsIn || loc.zoneThisLocationIsIn == "eral" & displayMapContainer2Override)
          if (loc.discovered)
              icon.visible = true;//because on the overworld you can reach places, and you press M in a zone and the locations show up that you have already visited, oops


      // The title puts the faction icon text in front of the location's name.
      string loc_title = "";
      loc_title += loc.getFactionIcon(true);
      loc_title += loc.name;
      icon.tooltipTitle = loc_title;
      icon.tooltip = loc.getMinimapTooltip();
      icon.tooltipIcons = loc.getMinimapTooltipIcons();
      setLocBtnTexture((Button)icon, loc);
    }
  }
}
