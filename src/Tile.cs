using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// One cell of a zone grid: its terrain type, its raw height in pixels, the sprite offset its
    /// terrain draws with, and the items lying on it (first in the list draws lowest). Zone saves
    /// the heights and items; the terrain comes from the zone image.
    /// </summary>
    public class Tile
    {
        public int X;
        public int Y;
        public int height;
        public int spriteOffset;
        /// <summary>
        /// The wall-set match of this tile's neighbours for terrain with a dynamic wall-set style,
        /// or -1.
        /// </summary>
        public int dynamicWallSetKey = -1;
        public List<Item> items;
        public int terrainTypeIDnum;

        private string _terrainTypeID;
        /// <summary>
        /// Setting the ID also sets terrainTypeIDnum when the type is loaded; with no terrain
        /// types loaded the number stays 0.
        /// </summary>
        public string terrainTypeID
        {
            get { return _terrainTypeID; }
            set
            {
                _terrainTypeID = value;
                if (Data.terrainTypes.ContainsKey(value))
                    terrainTypeIDnum = Data.terrainTypes[value].IDnum;
            }
        }

        public Tile(int x, int y, string terrainTypeID, int height)
        {
            X = x;
            Y = y;
            this.terrainTypeID = terrainTypeID;
            this.height = height;
            items = new List<Item>();
        }

        public TileCoord tc()
        {
            return new TileCoord(X, Y);
        }

        #region Items

        public void addItem(Item item)
        {
            items.Add(item);
        }

        public void addItems(List<Item> itemsToAdd)
        {
            // Copied first, since the list given may be this tile's own.
            foreach (Item i in new List<Item>(itemsToAdd))
            {
                if (i.hasSpecialProperty(ItemType.specialProperty.alwaysBelowOtherItems))
                    insertItemBelowOtherItems(i);
                else
                    addItem(i);
            }
        }

        public void insertItemBelowOtherItems(Item item)
        {
            items.Insert(0, item);
        }

        /// <summary>
        /// Takes the item off the tile. With removeTimer its countdown in the current zone ends
        /// too; a pushed item keeps it, as the timer moves with the item.
        /// </summary>
        public void removeItem(Item item, bool removeTimer = true, bool removeFromUpdateItems = false)
        {
            items.Remove(item);
            if (removeTimer)
            {
                ActTimer timer = ZoneManager.I.z.getActTimerOfItem(item);
                if (timer != null)
                    ZoneManager.I.z.removeActTimer(timer);
            }
            if (removeFromUpdateItems)
                ZoneManager.I.updateItems.Remove(item);
        }

        public void clearItems()
        {
            items.Clear();
        }

        public bool hasItem(string ID)
        {
            foreach (Item i in items)
                if (i.ID == ID)
                    return true;
            return false;
        }

        public List<Item> getItems(string ID)
        {
            List<Item> found = new List<Item>();
            foreach (Item i in items)
                if (i.ID == ID)
                    found.Add(i);
            return found;
        }

        /// <summary>
        /// Total quantity of the items with this ID; an endless stack (-2) counts as 999.
        /// </summary>
        public int numOfItem(string ID)
        {
            int num = 0;
            foreach (Item i in items)
                if (i.ID == ID)
                {
                    if (i.quantity == -2) num += 999;
                    else num += i.quantity;
                }
            return num;
        }

        /// <summary>
        /// Total quantity of the items with the property (a travel point's quantity is its number).
        /// </summary>
        public int numOfItem(ItemType.specialProperty property)
        {
            int num = 0;
            foreach (Item i in getAllItemsWithProperty(property))
                num += i.quantity;
            return num;
        }

        public float getTotalItemWeight()
        {
            float weight = 0;
            foreach (Item i in items)
                weight += Data.itemTypes_array[i.IDnum].weight * Math.Max(1, i.quantity);
            return weight;
        }

        /// <summary>
        /// specialProperty.none matches every item. exclude is never counted; with ignoreBuried
        /// buried items are not counted either.
        /// </summary>
        public bool hasAnyItemsWithProperty(ItemType.specialProperty property, Item exclude = null, bool ignoreBuried = false)
        {
            foreach (Item i in items)
            {
                if (i == exclude)
                    continue;
                if (ignoreBuried && i.buried)
                    continue;
                if (property == ItemType.specialProperty.none || i.hasSpecialProperty(property))
                    return true;
            }
            return false;
        }

        public List<Item> getAllItemsWithProperty(ItemType.specialProperty property, bool ignoreBuried = false)
        {
            List<Item> found = new List<Item>();
            foreach (Item i in items)
            {
                if (ignoreBuried && i.buried)
                    continue;
                if (property == ItemType.specialProperty.none || i.hasSpecialProperty(property))
                    found.Add(i);
            }
            return found;
        }

        public List<Item> getAllItemsWithoutProperty(ItemType.specialProperty property)
        {
            List<Item> found = new List<Item>();
            foreach (Item i in items)
                if (!i.hasSpecialProperty(property))
                    found.Add(i);
            return found;
        }

        /// <summary>
        /// Items that can be used, opened, pushed or turned; with includeItemsThatCanBePickedUp,
        /// also those that can be taken.
        /// </summary>
        public List<Item> getAllInteractiveItems(bool includeItemsThatCanBePickedUp = false)
        {
            List<Item> found = new List<Item>();
            foreach (Item i in items)
                if (i.isInteractive() || (includeItemsThatCanBePickedUp && i.canBePickedUp()))
                    found.Add(i);
            return found;
        }

        public bool hasAnyItems_roof()
        {
            foreach (Item i in items)
                if (!i.buried && Data.itemTypes_array[i.IDnum].roof)
                    return true;
            return false;
        }

        #endregion

        #region Terrain and height

        /// <summary>
        /// The tile's height in pixels, with its terrain's own height added unless asked not to.
        /// </summary>
        public int getEffectiveHeight(bool includeTerrainHeightMod = true)
        {
            if (includeTerrainHeightMod)
                return height + Data.terrainTypes_array[terrainTypeIDnum].heightMod;
            return height;
        }

        /// <summary>
        /// Vertical draw shift of things on this tile, in pixels times mult (negative is up).
        /// </summary>
        public float getHeightDrawPtMod(float mult)
        {
            return -getEffectiveHeight() * mult;
        }

        /// <summary>
        /// Vertical draw shift of an actor standing here, at the given scale: the tile's height,
        /// the terrain's actor offset (e.g. sinking into water) and any item that raises actors.
        /// A jumping actor is above the terrain and items, so only the height counts.
        /// </summary>
        public float getActorDrawPtMod(float scale, bool isJumping = false)
        {
            float mod = -getEffectiveHeight() * scale;
            if (isJumping)
                return mod;
            mod -= Data.terrainTypes_array[terrainTypeIDnum].heightMod_actor * scale;
            foreach (Item i in items)
                if (!i.buried && Data.itemTypes_array[i.IDnum].actorsOnSameTileAreRaised)
                    mod += getRaisedOffset(i).Y * scale;
            return mod;
        }

        /// <summary>
        /// Depth shift for things drawn on this tile: higher tiles and items that raise the tile
        /// bring them forward.
        /// </summary>
        public float getHeightDepthAdjust()
        {
            float raise = getEffectiveHeight();
            foreach (Item i in items)
                if (!i.buried)
                    raise += Data.itemTypes_array[i.IDnum].raiseTileDepth;
            return -raise * .000001f;
        }

        /// <summary>
        /// Depth shift for actors on this tile from items that raise actors.
        /// </summary>
        public float getActorDepthMod()
        {
            float raise = 0;
            foreach (Item i in items)
                if (!i.buried)
                    raise += Data.itemTypes_array[i.IDnum].raiseActorsDepth;
            return -raise * .000001f;
        }

        /// <summary>
        /// The cost of moving onto this tile: the terrain's, unless the area ignores costs or
        /// flies over the terrain, and replaced by the highest override of the items here.
        /// </summary>
        public float getMoveCost(AreaOfEffect aoe = null)
        {
            TerrainType tt = Data.terrainTypes_array[terrainTypeIDnum];
            if (aoe != null && aoe.ignoreMovementCost)
                return 1f;
            float cost = tt.moveCost;
            if (aoe != null && aoe.airborne && tt.canFlyOver)
                cost = 1f;
            float itemCost = -1f;
            foreach (Item i in items)
                if (!i.buried)
                    itemCost = Math.Max(itemCost, Data.itemTypes_array[i.IDnum].moveCostOverride);
            if (itemCost >= 0)
                cost = itemCost;
            return cost;
        }

        /// <summary>
        /// How much of the element is here: 1 for terrain of that element and .5 for each item of
        /// it.
        /// </summary>
        public float getElementalStrength(Element e)
        {
            float strength = 0;
            if (Data.terrainTypes_array[terrainTypeIDnum].terrainElement == e)
                strength += 1f;
            foreach (Item i in items)
                if (!i.buried && Data.itemTypes_array[i.IDnum].element == e)
                    strength += .5f;
            return strength;
        }

        #endregion

        #region Blocking

        /// <summary>
        /// Whether the terrain or the items block what is checked: sight, effects, walking,
        /// jumping or placing items. Items that override terrain collisions (bridges and the like)
        /// lift the terrain's blocking, and with ignoreFallTerrain a pit does not block. item, e.g.
        /// the one being placed, is not counted. A jump coming from another tile (origin) is also
        /// blocked by a ledge item on the side it enters through.
        /// </summary>
        public bool getBlockedBy(TileCoord origin, bool checkSight, bool checkEffect = false, bool checkWalking = false,
            bool checkJumping = false, bool checkItems = false, bool ignoreFallTerrain = false, Item item = null)
        {
            TerrainType tt = Data.terrainTypes_array[terrainTypeIDnum];
            bool terrainCounts = !hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions, item, true);
            if (terrainCounts && ignoreFallTerrain && isFallTerrain())
                terrainCounts = false;
            if (terrainCounts)
                if ((checkSight && tt.blockLoS) || (checkEffect && tt.blockLoE) || (checkWalking && tt.blockWalking)
                    || (checkJumping && tt.blockJumping) || (checkItems && tt.blockItems))
                    return true;
            if (checkJumping && origin != null && blocksJumpFrom(origin))
                return true;
            return itemsBlock(checkSight, checkEffect, checkWalking, checkJumping, checkItems, item);
        }

        /// <summary>
        /// Whether an unburied ledge item blocks a jump entering from origin: moving east enters
        /// through the west side, and so on. A rotated ledge at 0, 90, 180 or 270 blocks the west,
        /// north, east or south side.
        /// </summary>
        private bool blocksJumpFrom(TileCoord origin)
        {
            int dx = X - origin.X, dy = Y - origin.Y;
            if (dx == 0 && dy == 0)
                return false;
            bool west = false, east = false, north = false, south = false;
            foreach (Item i in items)
            {
                if (i.buried)
                    continue;
                if (i.hasSpecialProperty(ItemType.specialProperty.blockJumping_W)) west = true;
                if (i.hasSpecialProperty(ItemType.specialProperty.blockJumping_E)) east = true;
                if (i.hasSpecialProperty(ItemType.specialProperty.blockJumping_N)) north = true;
                if (i.hasSpecialProperty(ItemType.specialProperty.blockJumping_S)) south = true;
                if (i.hasSpecialProperty(ItemType.specialProperty.blockJumpingRot))
                {
                    float rot = i.getTrueRotation();
                    if (rot == 0f) west = true;
                    if (rot == 90f) north = true;
                    if (rot == 180f) east = true;
                    if (rot == 270f) south = true;
                }
            }
            return (dx > 0 && west) || (dx < 0 && east) || (dy > 0 && north) || (dy < 0 && south);
        }

        /// <summary>
        /// Blocked for an area restricted to terrain of one element: any other terrain blocks.
        /// </summary>
        public bool getBlockedBy(TileCoord origin, Element restrictedToTerrainElement)
        {
            if (restrictedToTerrainElement == Element.none)
                return false;
            return Data.terrainTypes_array[terrainTypeIDnum].terrainElement != restrictedToTerrainElement;
        }

        /// <summary>
        /// As getBlockedBy, counting the items only.
        /// </summary>
        public bool getBlockedBy_items(TileCoord origin, bool checkSight, bool checkEffect, bool checkWalking,
            bool checkJumping, bool checkItems, Item item)
        {
            return itemsBlock(checkSight, checkEffect, checkWalking, checkJumping, checkItems, item);
        }

        /// <summary>
        /// Blocking along a line: terrain not of elementRestriction (when set) blocks; terrain of
        /// elementBypass does not block; an airborne line passes over terrain that can be flown
        /// over for walking and jumping.
        /// </summary>
        public bool getBlockedBy_eR(TileCoord origin, bool checkSight, bool checkEffect, bool checkWalking, bool checkJumping,
            Element elementRestriction, Element elementBypass, bool airborne)
        {
            TerrainType tt = Data.terrainTypes_array[terrainTypeIDnum];
            if (elementRestriction != Element.none && tt.terrainElement != elementRestriction)
                return true;
            bool terrainCounts = !hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions, null, true);
            if (elementBypass != Element.none && tt.terrainElement == elementBypass)
                terrainCounts = false;
            if (terrainCounts)
            {
                bool overTerrain = airborne && tt.canFlyOver;
                if ((checkSight && tt.blockLoS) || (checkEffect && tt.blockLoE)
                    || (!overTerrain && ((checkWalking && tt.blockWalking) || (checkJumping && tt.blockJumping))))
                    return true;
            }
            return itemsBlock(checkSight, checkEffect, checkWalking, checkJumping, false, null);
        }

        private bool itemsBlock(bool checkSight, bool checkEffect, bool checkWalking, bool checkJumping, bool checkItems, Item exclude)
        {
            foreach (Item i in items)
            {
                if (i == exclude || i.buried)
                    continue;
                ItemType it = Data.itemTypes_array[i.IDnum];
                if ((checkSight && it.blockLoS) || (checkEffect && it.blockLoE) || (checkWalking && it.blockWalking)
                    || (checkJumping && it.blockJumping) || (checkItems && it.blockItems))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Terrain that actors or items fall from.
        /// </summary>
        private bool isFallTerrain()
        {
            foreach (ElementReaction r in Data.terrainTypes_array[terrainTypeIDnum].reactions)
                if (r.element.Contains(Element.actorFall) || r.element.Contains(Element.itemFall))
                    return true;
            return false;
        }

        #endregion

        #region Reactions

        /// <summary>
        /// The terrain's and the unburied items' reactions to the element.
        /// </summary>
        public List<ElementReaction> getAllReactions(Element e)
        {
            List<ElementReaction> reactions = new List<ElementReaction>();
            foreach (ElementReaction r in Data.terrainTypes_array[terrainTypeIDnum].reactions)
                if (r.checkMatch(e))
                    reactions.Add(r);
            foreach (Item i in items)
                if (!i.buried)
                    foreach (ElementReaction r in Data.itemTypes_array[i.IDnum].reactions)
                        if (r.checkMatch(e))
                            reactions.Add(r);
            return reactions;
        }

        /// <summary>
        /// Applies the element to every item here, then to the terrain: the first terrain
        /// reaction that matches plays its FX, runs its action on this tile, spawns its items and
        /// turns the terrain into its new type. With applyToTriggersToo, triggers covering this
        /// tile are checked for the element as well. actorValue is the value an affecter carrying
        /// the element changes; terrain reactions that list values match on it. Returns true if
        /// anything reacted.
        /// </summary>
        public bool react(Element e, bool tileIsOccupied = false, bool forceMakeReactableAgain = false, bool applyToTriggersToo = false, string actorValue = "")
        {
            bool reacted = false;
            // Reactions may remove or replace items, so a copy is walked and items already gone
            // are skipped.
            foreach (Item i in new List<Item>(items))
            {
                if (!items.Contains(i))
                    continue;
                if (i.react(e, X, Y, tileIsOccupied, "", forceMakeReactableAgain))
                    reacted = true;
            }

            TileCoord here = tc();
            foreach (ElementReaction r in Data.terrainTypes_array[terrainTypeIDnum].reactions)
            {
                if (!r.checkMatch(e, actorValue))
                    continue;
                reacted = true;
                foreach (string fx in r.fx)
                    Camera.addFXtoQueue(fx, ZoneManager.I.adjForHeight(here), "White");
                if (!string.IsNullOrEmpty(r.action))
                    ZoneManager.I.executeAction(here, r.action, here, true);
                foreach (string sI in r.spawnItem)
                {
                    Item spawned = new Item(sI);
                    if (ZoneManager.I.canItemFit(spawned, here, false, true))
                        ZoneManager.I.addItem(spawned, here);
                }
                if (!string.IsNullOrEmpty(r.newID) && r.newID != "X" && r.newID != terrainTypeID)
                    ZoneManager.I.changeTileToNewTerrainType(X, Y, ZoneManager.I.z, r.newID);
                break;
            }

            if (applyToTriggersToo)
                ZoneManager.I.checkForElementTriggers(new Vector2(X, Y), e);
            return reacted;
        }

        /// <summary>
        /// Applies each element of an affecter's list to this tile in turn. Returns true if any
        /// of them reacted.
        /// </summary>
        public bool react(ref List<Element> element, bool tileIsOccupied, string actorValue)
        {
            bool reacted = false;
            foreach (Element e in element)
                if (react(e, tileIsOccupied, false, false, actorValue))
                    reacted = true;
            return reacted;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Queues the terrain (with the terrain drawn under it, its raised side and its animation
        /// frame) and the items on it. drawPt is the tile's centre on screen; the tile is raised by
        /// its height times overrideHeightAdj (scaleY when that is -1), and drawPt is moved up with
        /// it unless forceIgnoreHeight is set. scaleY below scaleX squashes the row (rolling-pin
        /// view). Buried and invisible items draw only with drawBuriedItems, roofs only with
        /// drawRoofs.
        /// </summary>
        public void Draw(ref Zone zone, ref Vector2 drawPt, Color color, float scaleX, float scaleY, float depth, bool drawBuriedItems,
            bool forceIgnoreHeight = false, bool drawRoofs = true, float overrideHeightAdj = -1f, bool? forceIgnoreDarkness = null)
        {
            bool ignoreDarkness = forceIgnoreDarkness == true;
            TerrainType tt = Data.terrainTypes_array[terrainTypeIDnum];
            float heightAdj = overrideHeightAdj >= 0 ? overrideHeightAdj : scaleY;
            Vector2 pt = drawPt;
            pt.Y -= getEffectiveHeight() * heightAdj;
            if (!forceIgnoreHeight)
                drawPt = pt;
            if (scaleY <= 0)
                return;

            float tileDepth = depth - tt.depthMod * .000001f + getHeightDepthAdjust();

            // Terrain drawn under this one: the neighbour's at the draw offset, else the fixed
            // type.
            int underX = X + tt.drawOffsetTileUnderThisTileX, underY = Y + tt.drawOffsetTileUnderThisTileY;
            if ((tt.drawOffsetTileUnderThisTileX != 0 || tt.drawOffsetTileUnderThisTileY != 0)
                && underX >= 0 && underY >= 0 && underX < zone.sizeX && underY < zone.sizeY)
            {
                Tile under = zone.tiles[underX, underY];
                drawTerrain(under.terrainTypeIDnum, under.spriteOffset, pt, color, scaleX, scaleY,
                    tileDepth + .0000005f + tt.depthMod_typeUnder * .000001f, ignoreDarkness);
            }
            else if (tt.typeToDrawUnderThisTile != "" && Data.terrainTypes.ContainsKey(tt.typeToDrawUnderThisTile))
            {
                TerrainType underType = Data.terrainTypes[tt.typeToDrawUnderThisTile];
                drawTerrain(underType.IDnum, underType.defaultSpriteOffset, pt, color, scaleX, scaleY,
                    tileDepth + .0000005f + tt.depthMod_typeUnder * .000001f, ignoreDarkness);
            }

            drawTerrain(terrainTypeIDnum, spriteOffset, pt, color, scaleX, scaleY, tileDepth, ignoreDarkness);

            // The raised side shows down to the tile in front (the next row), or to the ground at
            // the zone's edge. It hangs over that row, so it is drawn in front of the row's
            // terrain while staying behind the actors of this row.
            int drop = getEffectiveHeight();
            if (Y + 1 < zone.sizeY)
                drop -= zone.tiles[X, Y + 1].getEffectiveHeight();
            if (drop > 0)
                drawSide(tt, pt, color, scaleX, scaleY, drop * heightAdj, depth - .00099f, ignoreDarkness);

            drawItems(pt, color, scaleX, scaleY, tileDepth - .00001f, drawBuriedItems, drawRoofs, ignoreDarkness, tt);
        }

        private void drawTerrain(int typeIDnum, int offset, Vector2 pt, Color color, float scaleX, float scaleY, float depth, bool forceIgnoreDarkness)
        {
            TerrainType tt = Data.terrainTypes_array[typeIDnum];
            Rectangle source = TerrainType.getSourceRect(tt.sprite + offset + getAnimationFrame(tt), X, Y, typeIDnum, tt.spriteType);
            Rectangle dest = new Rectangle((int)pt.X, (int)pt.Y, (int)Math.Ceiling(source.Width * scaleX), (int)Math.Ceiling(source.Height * scaleY));
            int textureIDnum;
            if (!Game1.textures_IDs.TryGetValue(tt.texture, out textureIDnum))
                textureIDnum = tt.textureIndex;
            drawOrderTexture d;
            if (tt.staticPalettes)
                d = new drawOrderTexture(textureIDnum, dest, source, color, tt.rotation, Game1.tileCenter, tt.flip, depth, tt.pRi, tt.pGi, tt.pBi);
            else
                d = new drawOrderTexture(textureIDnum, dest, source, color, tt.rotation, Game1.tileCenter, tt.flip, depth, tt.pR, tt.pG, tt.pB);
            Game1.addToDrawQueue(d, tt.reflective, forceIgnoreDarkness);
        }

        /// <summary>
        /// The side face under a raised tile: the terrain's side sprite (sideSprite frames after
        /// its sprite), repeated down over the drop.
        /// </summary>
        private void drawSide(TerrainType tt, Vector2 pt, Color color, float scaleX, float scaleY, float dropPixels, float depth, bool forceIgnoreDarkness)
        {
            Rectangle source = TerrainType.getSourceRect(tt.sprite + tt.sideSprite, X, Y, terrainTypeIDnum, TerrainType.SpriteType.single);
            int textureIDnum;
            if (!Game1.textures_IDs.TryGetValue(tt.texture, out textureIDnum))
                textureIDnum = tt.textureIndex;
            float top = pt.Y + Game1.tileCenter.Y * scaleY + tt.sideSpriteYMod * scaleY;
            float left = pt.X - Game1.tileCenter.X * scaleX;
            float pieceHeight = source.Height * scaleY;
            for (float done = 0; done < dropPixels; done += pieceHeight)
            {
                float thisPiece = Math.Min(pieceHeight, dropPixels - done);
                Rectangle src = new Rectangle(source.X, source.Y, source.Width, Math.Max(1, (int)(thisPiece / scaleY)));
                Rectangle dest = new Rectangle((int)left, (int)(top + done), (int)Math.Ceiling(source.Width * scaleX), (int)Math.Ceiling(thisPiece));
                drawOrderTexture d;
                if (tt.staticPalettes)
                    d = new drawOrderTexture(textureIDnum, dest, src, color, 0f, Vector2.Zero, tt.flip, depth, tt.pRi, tt.pGi, tt.pBi);
                else
                    d = new drawOrderTexture(textureIDnum, dest, src, color, 0f, Vector2.Zero, tt.flip, depth, tt.pR, tt.pG, tt.pB);
                Game1.addToDrawQueue(d, tt.reflective, forceIgnoreDarkness);
            }
        }

        /// <summary>
        /// Frame of an animated terrain, counted in sprites to the right of its first frame, from
        /// the shared terrain animation counters.
        /// </summary>
        private static int getAnimationFrame(TerrainType tt)
        {
            switch (tt.spriteType)
            {
                case TerrainType.SpriteType.animated2:
                    return TerrainType.terrainAnimFrame % 2;
                case TerrainType.SpriteType.animated4:
                    return TerrainType.terrainAnimFrame;
                case TerrainType.SpriteType.animated8:
                    return TerrainType.terrainAnimFrame * 2 + (TerrainType.terrainAnimTimer >= .5f ? 1 : 0);
                case TerrainType.SpriteType.animated8Med:
                    return TerrainType.terrainAnimFrameMed;
                case TerrainType.SpriteType.animated12:
                case TerrainType.SpriteType.animated12_irregular:
                case TerrainType.SpriteType.animated12_windBased:
                case TerrainType.SpriteType.animated12_windBased_irregular:
                    return TerrainType.terrainAnim12Frame;
                case TerrainType.SpriteType.animated2Slow:
                    return TerrainType.terrainAnimFrameSlow / 4;
                case TerrainType.SpriteType.animated4Slow:
                    return TerrainType.terrainAnimFrameSlow / 2;
                case TerrainType.SpriteType.animated8Slow:
                    return TerrainType.terrainAnimFrameSlow;
                case TerrainType.SpriteType.animated16Slow:
                    return TerrainType.terrainAnimFrameSlow * 2 + (TerrainType.terrainAnimTimerSlow >= .5f ? 1 : 0);
                case TerrainType.SpriteType.picture2x2_animated8:
                    return TerrainType.terrainAnimFrameMed * 2;
            }
            return 0;
        }

        /// <summary>
        /// Items in list order, each a little in front of the one before. An item that raises the
        /// items on its tile lifts the others by its sprite adjustment, brings them forward by its
        /// raiseItemsDepth and caps their own depth mods at its raiseItemsDepthMax.
        /// </summary>
        private void drawItems(Vector2 pt, Color color, float scaleX, float scaleY, float depth, bool drawBuriedItems, bool drawRoofs, bool forceIgnoreDarkness, TerrainType tt)
        {
            Item raiser = null;
            float raiseDepth = 0, depthModMax = 9999f;
            foreach (Item i in items)
            {
                if (i.buried)
                    continue;
                ItemType it = Data.itemTypes_array[i.IDnum];
                if (it.itemsOnSameTileAreRaised && raiser == null)
                    raiser = i;
                raiseDepth += it.raiseItemsDepth;
                if (it.raiseItemsDepth != 0)
                    depthModMax = Math.Min(depthModMax, it.raiseItemsDepthMax);
            }
            float tileScaleY = scaleY < scaleX ? scaleY : -1f;
            bool? ignoreDarkness = null;
            if (forceIgnoreDarkness)
                ignoreDarkness = true;
            for (int n = 0; n < items.Count; n++)
            {
                Item i = items[n];
                ItemType it = Data.itemTypes_array[i.IDnum];
                if (!drawRoofs && it.roof)
                    continue;
                Vector2 itemPt = pt;
                float itemDepth = depth - n * .0000001f;
                if (i != raiser && !it.ignoreBeingRaised)
                {
                    if (raiser != null)
                        itemPt += getRaisedOffset(raiser) * scaleX;
                    itemDepth -= (raiseDepth - it.raiseItemsDepth) * .000001f;
                }
                i.Draw(itemPt, X, Y, color, scaleX, scaleY, itemDepth, i != raiser ? depthModMax : 9999f, ignoreDarkness,
                    false, false, drawBuriedItems, false, false, tt.pR, tt.pG, tt.pB, tileScaleY);
            }
        }

        /// <summary>
        /// Where a raising item (a table, a cart) puts what stands on it, in unscaled pixels: its
        /// sprite adjustment, 4 pixels up.
        /// </summary>
        private static Vector2 getRaisedOffset(Item raiser)
        {
            return raiser.getDrawAdjustment(true) + new Vector2(0, -4);
        }

        /// <summary>
        /// Queues the lights of the unburied items here, raised with the tile and turned and
        /// flipped with their items. Roof lights are left out while roofs are hidden.
        /// </summary>
        public void DrawItemLights(Vector2 drawPt, float scale, bool drawRoofs)
        {
            drawPt.Y += getHeightDrawPtMod(scale);
            foreach (Item i in items)
            {
                if (i.buried)
                    continue;
                ItemType it = Data.itemTypes_array[i.IDnum];
                if (!drawRoofs && (it.roof || it.invisibleUnderRoofs))
                    continue;
                foreach (Light l in it.light)
                    l.Draw(drawPt + i.getDrawAdjustment() * scale, scale, i.rot);
            }
        }

        /// <summary>
        /// Draws a wire from this tile to the tile each item here is linked to (its special tile),
        /// as build mode shows them.
        /// </summary>
        public void DrawItemSpecialTC(Vector2 drawPos, float scale, float baseDepth)
        {
            foreach (Item i in items)
            {
                if (i.specialInfoTC == null || (i.specialInfoTC.X == X && i.specialInfoTC.Y == Y))
                    continue;
                Vector2 end = Game1.camera.getTileCoordScreenPosition(i.specialInfoTC);
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(drawPos, end, scale, Color.Yellow, baseDepth - .0001f));
            }
        }

        /// <summary>
        /// Adds a shadow hull for terrain that blocks light, sized by its edge adjustment. A tile
        /// whose four neighbours also block light is inside a wall and casts no shadow of its own.
        /// </summary>
        public void addShadowHull(ref Zone z)
        {
            TerrainType tt = Data.terrainTypes_array[terrainTypeIDnum];
            if (!tt.blockLight)
                return;
            if (blocksLight(ref z, X - 1, Y) && blocksLight(ref z, X + 1, Y) && blocksLight(ref z, X, Y - 1) && blocksLight(ref z, X, Y + 1))
                return;
            float cs = Game1.camera.scale;
            Krypton.ShadowHull hull = Krypton.ShadowHull.CreateRectangle(Vector2.One);
            hull.Opacity = 1;
            hull.Position.X = X;
            hull.Position.Y = Y;
            hull.Scale.X = Game1.tileSize * tt.blockLightEdgeAdjust * cs;
            hull.Scale.Y = Game1.tileSize * tt.blockLightEdgeAdjust * cs;
            hull.Size.X = tt.blockLightEdgeAdjust;
            hull.Size.Y = tt.blockLightEdgeAdjust;
            Game1.krypton.Hulls.Add(hull);
        }

        private static bool blocksLight(ref Zone z, int x, int y)
        {
            if (x < 0 || y < 0 || x >= z.sizeX || y >= z.sizeY)
                return false;
            return Data.terrainTypes_array[z.tiles[x, y].terrainTypeIDnum].blockLight;
        }

        #endregion
    }
}
