using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    // allow for special item spawn interactions. e.g. if a Dollar Tree has no dollar items, that will become one on new hours
    public class SpecialSpawn
    {
        /// <summary>
        /// Offsets are relative to the spawn tile; index i here pairs with index i in
        /// IDsToCheckFor, elementToCheckFor and itemTypeSpecialPropertyToCheckFor.
        /// </summary>
        public List<TileCoord> offsetsToCheck; // example: 0, -1 refers to the item one tile up from the tile we should spawn on
        public List<string> IDsToCheckFor; // should have an entry for every offset listed above in offsetsToCheck (use allowMismatchedLists for an option to change)
        public List<Element> elementToCheckFor; // useful in a pinch if we want to do some customized style stuff like wanting a dollar item that must have the CASH element
        public List<ItemType.specialProperty> itemTypeSpecialPropertyToCheckFor;

        public string spawnID = ""; // if set, we're saying, hey, try to spawn in this item before doing the other stuff we were otherwise going to do below
        public string terrainID = ""; // also useful to overrule standard terrain spawn selection!

        public int minQuantity = 1; // to possibly adjust existing spawn behavior
        public int maxQuantity = 1; // can turn off normal spawns entirely by making minQ/maxQ 0 and more specifically attempt to spawn exactly the item you want!

        public int minDistFromZoneBounds = 0; // useful if staging a bush and merely don't want it to be "unfair" in the sense where there's no path around it. this matters a lot for bushes/rocks/w/e
        public int minDistFromPlayer = 0; // useful if we don't want something right on top of the player's spawn
        public int quantityInfluenceMod = 0; // can influence the amount of something spawns, e.g. if only a rabbit is adjacent to the tree, +1 carrot
        /// <summary>
        /// -1 is the default and stands apart from any real rotation value.
        /// </summary>
        public float applyRot = -1; // maybe for us to specifically spawn an item rotated in a certain way (useful for 4-sided tiles)
        /// <summary>
        /// Defaults to 1; the range this value is read in is not fixed by this class.
        /// </summary>
        public float percentChance = 1; // percent likelihood that this special spawn takes place

        public bool adjustWallTypesAccordingly = true; // will allow for things like tents that adjust wall types and tiles accordingly when they spawn.
        // it becomes useful to turn this off if want to like spawn a bunch of tent tiles under a giant tree or w/e
        public bool removeItems = false; // either attempts to remove a spawn (so the presence of item x means we want no spawns) or 
        // uses the specific spawnID provided to be in charge of removal. the latter is useful to like convert an item into another item 
        // (target offset can be 0/0). if it's not found it'll try a normal Spawn.

        public bool itemMustFit = false; // means, if set gives the engine power to validate whether the item being placed can fit properly
        // e.g. can fit based on spawnTile, terrainTile, numTiles w/h

        public bool quickSpawnMode = false; // will cause the engine to attempt to force the spawn and will ignore the terrainTile -- just try to ALWAYS spawn something instantly
        // if the targetSpawn can't be found, it'll try a terrainTile fall back if given
        public SpecialSpawn()
        {
            // Each list starts empty rather than null, so callers can add checks without testing
            // for null.
            this.offsetsToCheck = new List<TileCoord>();
            this.IDsToCheckFor = new List<string>();
            this.elementToCheckFor = new List<Element>();
            this.itemTypeSpecialPropertyToCheckFor = new List<ItemType.specialProperty>();
        }

        /// <summary>
        /// The lists are created before createObjectFromDict runs, so a dictionary that names no
        /// checks still leaves four empty, non-null lists.
        /// </summary>
        public SpecialSpawn(Dictionary<string, string> v)
        {
            this.offsetsToCheck = new List<TileCoord>();
            this.IDsToCheckFor = new List<string>();
            this.elementToCheckFor = new List<Element>();
            this.itemTypeSpecialPropertyToCheckFor = new List<ItemType.specialProperty>();

            DataManager.createObjectFromDict<SpecialSpawn>(this, v);
        }

        public SpecialSpawn(SpecialSpawn cloneFrom)
        {
            // The check lists are copied into new lists, so adding checks to the clone never
            // changes the source spawn, and the reverse.
            this.offsetsToCheck = new List<TileCoord>(cloneFrom.offsetsToCheck);
            this.IDsToCheckFor = new List<string>(cloneFrom.IDsToCheckFor);
            this.elementToCheckFor = new List<Element>(cloneFrom.elementToCheckFor);
            this.itemTypeSpecialPropertyToCheckFor = new List<ItemType.specialProperty>(cloneFrom.itemTypeSpecialPropertyToCheckFor);

            this.spawnID = cloneFrom.spawnID;
            this.terrainID = cloneFrom.terrainID;

            this.minQuantity = cloneFrom.minQuantity;
            this.maxQuantity = cloneFrom.maxQuantity;
            this.minDistFromZoneBounds = cloneFrom.minDistFromZoneBounds;
            this.minDistFromPlayer = cloneFrom.minDistFromPlayer;
            this.quantityInfluenceMod = cloneFrom.quantityInfluenceMod;
            this.applyRot = cloneFrom.applyRot;
            this.percentChance = cloneFrom.percentChance;
            this.adjustWallTypesAccordingly = cloneFrom.adjustWallTypesAccordingly;
            this.removeItems = cloneFrom.removeItems;
            this.itemMustFit = cloneFrom.itemMustFit;
            this.quickSpawnMode = cloneFrom.quickSpawnMode;
            // removeItems is assigned twice here; the second assignment has no further effect.
            this.removeItems = cloneFrom.removeItems;
        }

        /// <summary>
        /// Copies every field from cloneFrom first, then lets the dictionary overwrite only the
        /// keys it names, so a data entry can start from a template and change a few values.
        /// </summary>
        public SpecialSpawn(SpecialSpawn cloneFrom, Dictionary<string, string> v)
        {
            this.offsetsToCheck = new List<TileCoord>(cloneFrom.offsetsToCheck);
            this.IDsToCheckFor = new List<string>(cloneFrom.IDsToCheckFor);
            this.elementToCheckFor = new List<Element>(cloneFrom.elementToCheckFor);
            this.itemTypeSpecialPropertyToCheckFor = new List<ItemType.specialProperty>(cloneFrom.itemTypeSpecialPropertyToCheckFor);

            this.spawnID = cloneFrom.spawnID;
            this.terrainID = cloneFrom.terrainID;

            this.minQuantity = cloneFrom.minQuantity;
            this.maxQuantity = cloneFrom.maxQuantity;
            this.minDistFromZoneBounds = cloneFrom.minDistFromZoneBounds;
            this.minDistFromPlayer = cloneFrom.minDistFromPlayer;
            this.quantityInfluenceMod = cloneFrom.quantityInfluenceMod;
            this.applyRot = cloneFrom.applyRot;
            this.percentChance = cloneFrom.percentChance;
            this.adjustWallTypesAccordingly = cloneFrom.adjustWallTypesAccordingly;
            this.removeItems = cloneFrom.removeItems;
            this.itemMustFit = cloneFrom.itemMustFit;
            this.quickSpawnMode = cloneFrom.quickSpawnMode;
            this.removeItems = cloneFrom.removeItems;

            DataManager.createObjectFromDict<SpecialSpawn>(this, v);
        }

        /// <summary>
        /// Appends to all four check lists together so they stay the same length; entry i in each
        /// list describes the same neighbouring tile.
        /// </summary>
        public void addCheck(TileCoord offset, string IDsToCheck, Element elementToCheck = Element.none, ItemType.specialProperty itemTypeSpecialPropertyToCheck = ItemType.specialProperty.none)
        {
            this.offsetsToCheck.Add(offset);
            this.IDsToCheckFor.Add(IDsToCheck);
            this.elementToCheckFor.Add(elementToCheck);
            this.itemTypeSpecialPropertyToCheckFor.Add(itemTypeSpecialPropertyToCheck);
        }

        /// <summary>
        /// Convenience overload; builds the TileCoord from the two offsets and defers to the other
        /// addCheck, so both keep the lists aligned.
        /// </summary>
        public void addCheck(int offsetX, int offsetY, string IDsToCheck, Element elementToCheck = Element.none, ItemType.specialProperty itemTypeSpecialPropertyToCheck = ItemType.specialProperty.none)
        {
            this.addCheck(new TileCoord(offsetX, offsetY), IDsToCheck, elementToCheck, itemTypeSpecialPropertyToCheck);
        }
    }
}
