/*
 * Builds the static lookup tables for terrain and item types, seeds the item tables with four
 * built-in entries, and caches the pixel colors of item textures. Each built-in item is reachable
 * both by its string key and by a fixed slot in itemTypes_array. loadItemTypes replaces
 * itemTypes_colorData with an empty dictionary, so texture colors cached before it runs are
 * dropped.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public partial class Data
    {

        private static void loadTerrainTypes()
        {
            terrainTypes = new Dictionary<string, TerrainType>();
            terrainTypesByColor = new Dictionary<Microsoft.Xna.Framework.Color, TerrainType>();
            // Fixed capacity of 10000 slots, so any ID at or above that index is out of range.
            terrainTypes_array = new TerrainType[10000];
        }

        //ItemTypes.cs

        public static void loadItemTypes()
        {


            //Initialization------------------------------------------------------------------------------
            #region used to be here
            itemTypes = new Dictionary<string, ItemType>();
            itemTypes_colorData = new Dictionary<string, Microsoft.Xna.Framework.Color[]>();
            itemTypes_array = new ItemType[10000];

            //Add the empty item
            itemTypes.Add("", new ItemType("", 0, ""));
            //Add the itemNotFound
            itemTypes.Add("itemNotFound", new ItemType("Junk", 4, "itemNotFound"));
            itemTypes["itemNotFound"].name = "Junk";
            itemTypes["itemNotFound"].description = "A completely useless item.";
            itemTypes["itemNotFound"].pR = "p1";

            itemTypes.Add("dummy", new ItemType("dummy", 0, "dummy"));
            itemTypes.Add("X", new ItemType("X", 0, "X"));
            itemTypes["X"].special.Add(ItemType.specialProperty.invisible);
            itemTypes["X"].special.Add(ItemType.specialProperty.cannotBePickedUp);

            itemTypes_array[0] = itemTypes[""];
            itemTypes_array[1] = itemTypes["itemNotFound"];
            // IDnum is set here only for this entry, matching its array slot 1.
            itemTypes["itemNotFound"].IDnum = 1;
            itemTypes_array[2] = itemTypes["dummy"];
            itemTypes_array[3] = itemTypes["X"];
            // The count of four equals the next free array index.
            DataManager.itemTypesDefined = 4;
            //------------------------------------------------------------------------------Initialization

            #endregion
        }

        public static void loadItemTypeColorData(string texture)
        {

            // Repeat calls for an already cached texture return at once and keep the first array.
            if (itemTypes_colorData.ContainsKey(texture)) return;
            // One Color per pixel: a 16x16 texture gives 256 entries, which GetData then fills.
            itemTypes_colorData.Add(texture, new Microsoft.Xna.Framework.Color[Game1.textures[texture].Width * Game1.textures[texture].Height]);
            Game1.textures[texture].GetData(itemTypes_colorData[texture]);
        }

    }
}
