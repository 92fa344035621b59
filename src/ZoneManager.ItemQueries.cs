/*
 * Combines a held item with an item on the ground or in a container, and answers queries about
 * where items lie in the current zone. Both combine methods map each item to its combine ID and
 * look for a recipe on the held item first, then on the other item. The winning side's index into
 * its parallel recipe lists picks the product and whether an input is consumed. The nearest-item
 * searches scan a square clipped to the zone, drop tiles that fail a distance test, and use
 * anyItemsAt as the per-tile filter. The refresh methods walk tiles, actors, party lists, fleets,
 * stash and cargo, recursing into nested containers, and reassign every item's ID to itself.
 */
#region USINGS
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Forms;
#endregion
namespace Tactics {
	public sealed partial class ZoneManager{
		/// <summary>
		/// Returns true when a study tool learned something new or a recipe fired. A study tool
		/// never combines: it only tries to learn journal entries about the ground item. Otherwise
		/// the item requirements on the tile and the cantGrabItemsFromThisTile property can reject
		/// the combine before any recipe is checked.
		/// </summary>
		public bool tryToCombineItems(ref Item heldItem, ref Item groundItem, Container heldItems, TileCoord groundItemTC){
			string heldItemCombineID, groundItemCombineID;
			
			if(heldItem.hasSpecialProperty(ItemType.specialProperty.studyTool)){
				if(InputManager.I.journalWindow.visible)InputManager.I.refreshJournal(false, -1, true, true, false, false);
				bool addedEntry = false;
				// Both the type's journalID and the per-item "item_" entry are attempted
				// separately, so learning the first does not skip the second, and either one sets
				// addedEntry.
				if(Game1.currentGameState.tryLearnNewJournalEntry(Data.itemTypes[groundItem.ID].journalID, true, true))addedEntry = true;
				if(Data.journalEntries.ContainsKey("item_"+groundItem.ID)){
					if(Game1.currentGameState.tryLearnNewJournalEntry("item_"+groundItem.ID, true, true))addedEntry = true;
				}
				if(addedEntry){
					Camera.addFXtoQueue("studySuccessFX",groundItemTC.ToVector2(),"White");
				}
				// False here means nothing new was learned; no recipe lookup follows for a study
				// tool.
				return addedEntry;
			}else if(Data.itemTypes[heldItem.ID].requiredForCombining != "" && !z.getTileAt(groundItemTC).hasItem(Data.itemTypes[heldItem.ID].requiredForCombining))return false;
			else if(Data.itemTypes[groundItem.ID].requiredForCombining != "" && !z.getTileAt(groundItemTC).hasItem(Data.itemTypes[groundItem.ID].requiredForCombining))return false;
			else if(getTile(groundItemTC).hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile))return false;
			
			//make item of different levels and materials, but same ID, the same			
			heldItemCombineID = heldItem.ID;
			// Recipes are keyed by combine ID, so every item type that shares a combineID matches
			// the same combineWith entries.
			if(Data.itemTypes[heldItem.ID].combineID != "")heldItemCombineID = Data.itemTypes[heldItem.ID].combineID;
			groundItemCombineID = groundItem.ID;
			if(Data.itemTypes[groundItem.ID].combineID != "")groundItemCombineID = Data.itemTypes[groundItem.ID].combineID;
			
			// The held side is checked first, so if both types list each other, the held item's
			// recipe wins and the ground item's recipe is never used.
			if(Data.itemTypes[heldItemCombineID].combineWith.Contains(groundItemCombineID)){//check if one item can combine with another
				// combineWith, toMake and consumeOnCombine are parallel lists read at the same
				// index; e.g. combineWith [A, B] with toMake [X, Y] and a ground combine ID of B
				// gives index 1 and product Y.
				int itemMade = Data.itemTypes[heldItemCombineID].combineWith.IndexOf(groundItemCombineID);
				string productID = Data.itemTypes[heldItemCombineID].toMake[itemMade];//the ID of the item we're going to make
				
				SoundManager.I.playSound(Data.itemTypes[heldItemCombineID].combineSound);
				
				
				// The held item's contents are moved into heldItems before it is removed, so they
				// stay in the held container after it is gone.
				if(heldItem.container != null && heldItem.container.items != null && heldItem.container.numOfItem("") > 0){
					heldItems.dumpContainerIntoMe(heldItem.container);
				}
				
				// In this branch the held item is always used up and the product goes to held
				// items with the ground item's rot and specialInfoTC; consumeOnCombine only
				// decides whether the ground item loses one unit.
				heldItems.removeItem(heldItem.ID,1);
				heldItems.addItem(new Item(productID,1,groundItem.rot,groundItem.specialInfoTC));
				
				if(Data.itemTypes[heldItemCombineID].consumeOnCombine[itemMade])removeItem(groundItem, groundItemTC, 1);
				
				
				
				// The achievement only fires when the Steam API is initialized and either item ID
				// contains "craft".
				if(Globals.steamAPIInit)if(groundItem.ID.Contains("craft") || heldItem.ID.Contains("craft"))InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1,"CRAFT_ANYTHING",-1);
				
				return true;
			}else if(Data.itemTypes[groundItemCombineID].combineWith.Contains(heldItemCombineID)){
				int itemMade = Data.itemTypes[groundItemCombineID].combineWith.IndexOf(heldItemCombineID);
				string productID = Data.itemTypes[groundItemCombineID].toMake[itemMade];//get index in list of what to make
				
				SoundManager.I.playSound(Data.itemTypes[groundItemCombineID].combineSound);
				if(Data.itemTypes[groundItemCombineID].consumeOnCombine[itemMade])heldItems.removeItem(heldItem.ID,1);
				
				// The ground item reacts before it is removed or changed, so the reaction runs
				// while it still has its original ID.
				groundItem.react(Element.itemCombined, groundItemTC.X, groundItemTC.Y, isTileOccupied(groundItemTC,false), "");//when you complete a recipe at a campfire, for example
				
				
				
				Item addedItem;
				// With a stack of more than one, a single unit is split off and the product is
				// added as a new item on the tile, so the rest of the stack keeps its ID; a single
				// item is changed in place instead.
				if(groundItem.quantity > 1){
					removeItem(groundItem, groundItemTC, 1);
					addedItem = new Item(productID, 1, groundItem.rot, groundItem.specialInfoTC);
					addItem(addedItem, groundItemTC);
					addedItem.react(Element.createdByItemCombined, groundItemTC.X, groundItemTC.Y, isTileOccupied(groundItemTC,false), "");//in the above case, it would be the table that reacts
				}else{
					groundItem.changeID(productID, groundItemTC.X, groundItemTC.Y, "");
					// This test runs after changeID, and contents go to heldItems only when the
					// changed item lacks the container property.
					if(groundItem.container != null && groundItem.container.items != null && groundItem.container.numOfItem("") > 0 && !groundItem.hasSpecialProperty(ItemType.specialProperty.container))heldItems.dumpContainerIntoMe(groundItem.container);
					
					//this produces the item in the fire, so the fire does react
					groundItem.react(Element.createdByItemCombined, groundItemTC.X, groundItemTC.Y, isTileOccupied(groundItemTC,false), "");//when you complete a recipe at a campfire, for example
				}
				
				
				
				// In the single-item case groundItem.ID is already the product ID, so the "craft"
				// test sees the product rather than the original ground item.
				if(Globals.steamAPIInit)if(groundItem.ID.Contains("craft") || heldItem.ID.Contains("craft"))InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1,"CRAFT_ANYTHING",-1);
				return true;
			}else{
				return false;
			}
		}
		/// <summary>
		/// Combines with an item inside container c, or inside an actor's inventory when
		/// actorIDofContainerInventory is set. It adds a repair path that the ground version lacks.
		/// tryThisSlotFirst is the slot where the product should go when the container item is the
		/// one transformed.
		/// </summary>
		public bool tryToCombineItems(ref Item heldItem, ref Item containerItem, Container heldItems, Container c, string actorIDofContainerInventory = "", int tryThisSlotFirst = -1){
			string heldItemCombineID, containerItemCombineID;
			
			if(heldItem.hasSpecialProperty(ItemType.specialProperty.studyTool)){ //the held item can read books
				bool addedEntry = false;
				if(Game1.currentGameState.tryLearnNewJournalEntry(Data.itemTypes[containerItem.ID].journalID, true, true))addedEntry = true;
				if(Data.journalEntries.ContainsKey("item_"+containerItem.ID)){
					if(Game1.currentGameState.tryLearnNewJournalEntry("item_"+containerItem.ID, true, true))addedEntry = true;
				}
				// No tile is involved here, so the study effect plays at the player's position.
				if(addedEntry)Camera.addFXtoQueue("studySuccessFX",getPlayer(false).position, "White");
				return addedEntry;
			}else{
				
				// Repair only acts on a broken item; an unbroken target falls through to the
				// normal recipe lookup below.
				if(heldItem.hasSpecialProperty(ItemType.specialProperty.repairTool)){//it repairs
					if(containerItem.broken){
						// The repair tool is used up only when it also has consumeOnUse.
						if(heldItem.hasSpecialProperty(ItemType.specialProperty.consumeOnUse))heldItems.removeItem(heldItem.ID,1);
						containerItem.broken = false;
						
						if(containerItem.isOfCategory(ItemType.ItemCategory.armor)){
							if(getActor(actorIDofContainerInventory,false) != null){
								// Only armor sitting in slot 2 as this exact object is unequipped
								// and equipped again once broken is cleared; checking both the
								// slot of the ID and the object itself keeps another copy with the
								// same ID from matching.
								if(getActor(actorIDofContainerInventory,false).inventory.getSlotOfItem(containerItem.ID) == 2 && getActor(actorIDofContainerInventory,false).inventory.getItem(2) == containerItem){
									getActor(actorIDofContainerInventory,false).unequipItem(containerItem,true);
									getActor(actorIDofContainerInventory,false).equipItem(containerItem);
								}
							}
						}
						
						SoundManager.I.playSound("sfx_hitMetal");
						
						return true;
					}
				}
				
				
				// With no tile to search, any item requirement at all rejects the combine, unlike
				// the ground version, which checks the tile.
				if(Data.itemTypes[heldItem.ID].requiredForCombining != "")return false;
				else if(Data.itemTypes[containerItem.ID].requiredForCombining != "")return false;
				
				//make item of different levels and materials, but same ID, the same
				heldItemCombineID = heldItem.ID;
				if(Data.itemTypes[heldItem.ID].combineID != "")heldItemCombineID = Data.itemTypes[heldItem.ID].combineID;
				containerItemCombineID = containerItem.ID;
				if(Data.itemTypes[containerItem.ID].combineID != "")containerItemCombineID = Data.itemTypes[containerItem.ID].combineID;
				
				if(Data.itemTypes[heldItemCombineID].combineWith.Contains(containerItemCombineID)){//check if one item can combine with another
					int itemMade = Data.itemTypes[heldItemCombineID].combineWith.IndexOf(containerItemCombineID);
					string productID = Data.itemTypes[heldItemCombineID].toMake[itemMade];//the ID of the item we're going to make
					
					if(heldItem.container != null && heldItem.container.items != null && heldItem.container.numOfItem("") > 0){
						heldItems.dumpContainerIntoMe(heldItem.container);
					}
					
					heldItems.removeItem(heldItem.ID,1);
					// The product is created with -1, -1 and null instead of copying rot and
					// special info from the other item.
					heldItems.addItem(new Item(productID,-1,-1,null));
					if(Data.itemTypes[heldItemCombineID].consumeOnCombine[itemMade]){
						// Loose containers are edited directly, while an actor's inventory goes
						// through removeItemFromInventory.
						if(actorIDofContainerInventory == "")c.removeItem(containerItem.ID,1);
						else removeItemFromInventory(actorIDofContainerInventory, containerItem.ID,1);
					}
					
					// Held items are reorganized after the add and removes so the new product is
					// placed among them.
					heldItems.organizeItems();
					
					SoundManager.I.playSound(Data.itemTypes[heldItemCombineID].combineSound);
					
					if(Globals.steamAPIInit)if(containerItem.ID.Contains("craft") || heldItem.ID.Contains("craft"))InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1,"CRAFT_ANYTHING",-1);
					return true;
				}else if(Data.itemTypes[containerItemCombineID].combineWith.Contains(heldItemCombineID)){
					int itemMade = Data.itemTypes[containerItemCombineID].combineWith.IndexOf(heldItemCombineID);
					string productID = Data.itemTypes[containerItemCombineID].toMake[itemMade];//get index in list of what to make
					
					// The container item is removed first, which frees its slot so the product can
					// try to land there; if addItem fails, the product goes to held items instead.
					if(actorIDofContainerInventory == ""){
						c.removeItem(containerItem.ID,1);
						if(!c.addItem(new Item(productID,-1,-1,null),tryThisSlotFirst))heldItems.addItem(new Item(productID,-1,-1,null));
						// The removed container item's contents move into held items rather than
						// into c.
						if(containerItem.container != null && containerItem.container.items != null && containerItem.container.numOfItem("") > 0)heldItems.dumpContainerIntoMe(containerItem.container);
					}else{
						removeItemFromInventory(actorIDofContainerInventory, containerItem.ID,1);
						// After removal, an empty slot tryThisSlotFirst gets the product equipped
						// directly on the actor; otherwise it joins held items.
						if(c.items[tryThisSlotFirst] == null)getActor(actorIDofContainerInventory,false).equipItem(new Item(productID,-1,-1,null),tryThisSlotFirst);
						else heldItems.addItem(new Item(productID,-1,-1,null));
					}
					
					// The held item is consumed only if the container-side recipe says so.
					if(Data.itemTypes[containerItemCombineID].consumeOnCombine[itemMade])heldItems.removeItem(heldItem.ID,1);
					
					heldItems.organizeItems();
					
					SoundManager.I.playSound(Data.itemTypes[containerItemCombineID].combineSound);
					
					if(Globals.steamAPIInit)if(containerItem.ID.Contains("craft") || heldItem.ID.Contains("craft"))InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1,"CRAFT_ANYTHING",-1);
					
					return true;
				}else{
					return false;
				}
			}
		}
		
		/// <summary>
		/// All items on the tile are counted when no property is excluded and roofs do not need
		/// hiding (roofs not excluded, roofs drawn, or tile not in tilesToNotBlacken). Otherwise
		/// either roof items or items with excludeProperty are left out of the count.
		/// </summary>
		public int numItemsAt(TileCoord tc, bool excludeDrawnRoofs = false, ItemType.specialProperty excludeProperty = ItemType.specialProperty.none){
			if((!excludeDrawnRoofs || Game1.camera.drawRoofs || !Game1.camera.tilesToNotBlacken.Contains(tc)) && excludeProperty == ItemType.specialProperty.none)return z.getTileAt(tc).items.Count;
			else if(excludeDrawnRoofs){
				return z.getTileAt(tc).getAllItemsWithoutProperty(ItemType.specialProperty.roof).Count;
			}
			return z.getTileAt(tc).getAllItemsWithoutProperty(excludeProperty).Count;
		}
		/// <summary>
		/// Delegates to the current zone z.
		/// </summary>
		public int numOfItems(string ID){
			return z.numOfItems(ID);
		}
		/// <summary>
		/// A tile matches only if it is non-empty and has an item with property special. A positive
		/// quantity also requires exactly that many items with the property. A non-empty itemID
		/// also requires an item with that ID. The ID and property tests are separate, so they need
		/// not be met by the same item.
		/// </summary>
		public bool anyItemsAt(ref Zone zone, TileCoord tc, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			Tile t = zone.getTileAt(tc);
			if(t.items.Count > 0){
				if(t.hasAnyItemsWithProperty(special)){
					if(onlyOfThisSpecificQuantity <= 0 || t.numOfItem(special) == onlyOfThisSpecificQuantity){
						if(itemID == "" || t.hasItem(itemID))return true;
					}
				}
			}
			
			return false;
		}
		/// <summary>
		/// Scans a square that is clipped to the zone; maxX and maxY are exclusive bounds one past
		/// the square, so its last row and column are scanned. Returns TileCoord.Negative999 when nothing is found, and
		/// callers test X &gt;= 0. On a tie, the first tile in scan order (lowest X, then Y) wins.
		/// </summary>
		public TileCoord getNearestItem_tc(TileCoord origin, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			TileCoord nearestTC = TileCoord.Negative999;
			// The 999 start value never decides the first match, because nearestTC.X < 0 accepts
			// the first hit outright.
			float distToNearest = 999;
			int minX = System.Math.Max(0, origin.X-maxDist);
			int maxX = System.Math.Min(z.sizeX, origin.X+maxDist+1);
			int minY = System.Math.Max(0, origin.Y-maxDist);
			int maxY = System.Math.Min(z.sizeY, origin.Y+maxDist+1);
			
			for(int i = minX; i < maxX; i++){
				for(int j = minY; j < maxY; j++){
					TileCoord ttc = new TileCoord(i,j);
					// The clipped square is filtered again by distanceInTiles, so tiles in its
					// corners beyond maxDist are skipped.
					if(ttc.distanceInTiles(origin) <= maxDist){
						if(anyItemsAt(ref z,ttc,itemID, special, onlyOfThisSpecificQuantity)){
							if(nearestTC.X < 0 || ttc.distanceInTiles(origin) < distToNearest){
								nearestTC = ttc;
								distToNearest = nearestTC.distanceInTiles(origin);
							}
						}
					}
				}
			}
			return nearestTC;
		}
		/// <summary>
		/// The search area is centered on searchOrigin, but candidates are ranked by distance to
		/// nearestTo. E.g. searchOrigin (10,10), maxDist 3 and nearestTo (20,10) scan X 7 to 13;
		/// with matches at X 8 and 13, the one at 13 is returned.
		/// </summary>
		public TileCoord getNearestItem_tc_withinArea(TileCoord nearestTo, TileCoord searchOrigin, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			TileCoord nearestTC = TileCoord.Negative999;
			float distToNearest = 999;
			int minX = System.Math.Max(0, searchOrigin.X-maxDist);
			int maxX = System.Math.Min(z.sizeX, searchOrigin.X+maxDist+1);
			int minY = System.Math.Max(0, searchOrigin.Y-maxDist);
			int maxY = System.Math.Min(z.sizeY, searchOrigin.Y+maxDist+1);
			
			for(int i = minX; i < maxX; i++){
				for(int j = minY; j < maxY; j++){
					TileCoord ttc = new TileCoord(i,j);
					if(ttc.distanceInTiles(searchOrigin) <= maxDist){
						if(anyItemsAt(ref z,ttc,itemID, special, onlyOfThisSpecificQuantity)){
							if(nearestTC.X < 0 || ttc.distanceInTiles(nearestTo) < distToNearest){
								nearestTC = ttc;
								distToNearest = nearestTC.distanceInTiles(nearestTo);
							}
						}
					}
				}
			}
			return nearestTC;
		}
		/// <summary>
		/// Same as getNearestItem_tc_withinArea, but both the area filter and the ranking use
		/// distanceInTilesAoEStyle.
		/// </summary>
		public TileCoord getNearestItem_tc_AoEStyleDistance_withinArea(TileCoord nearestTo, TileCoord searchOrigin, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			TileCoord nearestTC = TileCoord.Negative999;
			float distToNearest = 999;
			int minX = System.Math.Max(0, searchOrigin.X-maxDist);
			int maxX = System.Math.Min(z.sizeX, searchOrigin.X+maxDist+1);
			int minY = System.Math.Max(0, searchOrigin.Y-maxDist);
			int maxY = System.Math.Min(z.sizeY, searchOrigin.Y+maxDist+1);
			
			for(int i = minX; i < maxX; i++){
				for(int j = minY; j < maxY; j++){
					TileCoord ttc = new TileCoord(i,j);
					if(ttc.distanceInTilesAoEStyle(searchOrigin) <= maxDist){
						if(anyItemsAt(ref z,ttc,itemID, special, onlyOfThisSpecificQuantity)){
							if(nearestTC.X < 0 || ttc.distanceInTilesAoEStyle(nearestTo) < distToNearest){
								nearestTC = ttc;
								distToNearest = nearestTC.distanceInTilesAoEStyle(nearestTo);
							}
						}
					}
				}
			}
			return nearestTC;
		}
		public Item getNearestItem(TileCoord origin, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			// The origin is passed on as a new TileCoord, and the result lists are thrown away, so
			// only the item is returned.
			TileCoord o = new TileCoord(origin);
			List<TileCoord> itemTC = new List<TileCoord>();
			List<float> itemRot = new List<float>();
			return getNearestItem(o, ref itemTC, ref itemRot, maxDist, itemID, special, onlyOfThisSpecificQuantity);
		}
		public Item getNearestItem(TileCoord origin, Zone zone, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			TileCoord o = new TileCoord(origin);
			List<TileCoord> itemTC = new List<TileCoord>();
			List<float> itemRot = new List<float>();
			return getNearestItem(o, ref itemTC, ref itemRot, ref zone, maxDist, itemID, special, onlyOfThisSpecificQuantity);
		}
		public Item getNearestItem(TileCoord origin, ref List<TileCoord> itemTC, ref List<float> itemRot, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			return getNearestItem(origin, ref itemTC, ref itemRot, ref z, maxDist, itemID, special, onlyOfThisSpecificQuantity);
		}
		/// <summary>
		/// On a hit, the tile coordinate and the item's rot are appended to the caller's lists, so
		/// lists reused across calls build up one entry per successful call. Null is returned and
		/// the lists are left unchanged when nothing matches.
		/// </summary>
		public Item getNearestItem(TileCoord origin, ref List<TileCoord> itemTC, ref List<float> itemRot, ref Zone zone, int maxDist = 999, string itemID = "", ItemType.specialProperty special = ItemType.specialProperty.none, int onlyOfThisSpecificQuantity = -1){
			TileCoord nearestTC = TileCoord.Negative999;
			Item nearestItem = null;
			float distToNearest = 99;
			int minX = System.Math.Max(0, origin.X-maxDist);
			int maxX = System.Math.Min(zone.sizeX, origin.X+maxDist+1);
			int minY = System.Math.Max(0, origin.Y-maxDist);
			int maxY = System.Math.Min(zone.sizeY, origin.Y+maxDist+1);
			
			for(int i = minX; i < maxX; i++){
				for(int j = minY; j < maxY; j++){
					TileCoord ttc = new TileCoord(i,j);
					if(ttc.distanceInTiles(origin) <= maxDist){
						if(anyItemsAt(ref zone,ttc,"", special, onlyOfThisSpecificQuantity)){
							if(nearestTC.X < 0 || ttc.distanceInTiles(origin) < distToNearest){
								nearestTC = ttc;
								// The item returned is the first item on that tile with property
								// special.
								nearestItem = zone.getTileAt(ttc).getAllItemsWithProperty(special)[0];
								distToNearest = ttc.distanceInTiles(origin);
							}
						}
					}
				}
			}
			if(nearestItem != null){
				itemTC.Add(nearestTC);
				itemRot.Add(nearestItem.rot);
			}
			return nearestItem;
		}
		/// <summary>
		/// Returns every tile holding an item with property special, scanned along the first array
		/// index, then the second.
		/// </summary>
		public List<TileCoord> getAllItem_tc(ItemType.specialProperty special){
			List<TileCoord> itemTC = new List<TileCoord>();
			
			Tile[,] tile2d = z.tiles;
			int maxRangeFirst = tile2d.GetUpperBound(0);
            int maxRangeSecond = tile2d.GetUpperBound(1);
            for (int i = tile2d.GetLowerBound(0); i <= maxRangeFirst; i++) {
                for (int j = tile2d.GetLowerBound(1); j <= maxRangeSecond; j++) {
                    Tile t = tile2d[i, j];
                    if (t.hasAnyItemsWithProperty(special)) itemTC.Add(t.tc());
                }
            }
			
			return itemTC;
		}
		/// <summary>
		/// With the default empty ID, no tile is added and an empty list is returned.
		/// </summary>
		public List<TileCoord> getAllItem_tc(string ID = ""){
			List<TileCoord> itemTC = new List<TileCoord>();
			
			Tile[,] tile2d = z.tiles;
			int maxRangeFirst = tile2d.GetUpperBound(0);
            int maxRangeSecond = tile2d.GetUpperBound(1);
            for (int i = tile2d.GetLowerBound(0); i <= maxRangeFirst; i++) {
                for (int j = tile2d.GetLowerBound(1); j <= maxRangeSecond; j++) {
                    Tile t = tile2d[i, j];
                    if(ID != ""){
						if(t.hasItem(ID)){
							itemTC.Add(t.tc());
						}
					}
                }
            }
			
			return itemTC;
		}
		public bool anyItemsNearby(TileCoord origin, int maxDist, ItemType.specialProperty special = ItemType.specialProperty.none){
			// getNearestItem_tc returns Negative999 on a miss, so a non-negative X means a match
			// within maxDist.
			if(getNearestItem_tc(origin, maxDist, "", special).X >= 0)return true;
			return false;
		}
		
		public void refreshAllItemIDNums(Zone zone, bool alsoRefreshPartyAndFleets = true, bool checkIfIDExists = false){
			// A null zone is ignored and nothing is refreshed, not even the party or fleets.
			if(zone == null)return;
			Tile[,] tile2d = zone.tiles;
			int maxRangeFirst = tile2d.GetUpperBound(0);
            int maxRangeSecond = tile2d.GetUpperBound(1);
            for (int i = tile2d.GetLowerBound(0); i <= maxRangeFirst; i++) {
                for (int j = tile2d.GetLowerBound(1); j <= maxRangeSecond; j++) {
                    Tile t = tile2d[i, j];
                    foreach(Item item in t.items){
						item.ID = item.ID;
						// checkIfIDExists only applies to items lying on tiles; items in
						// containers and actor inventories are refreshed without it.
						if(checkIfIDExists)if(!Data.itemTypes.ContainsKey(item.ID))item.ID = "itemNotFound";
						if(item.container != null)refreshAllItemIDNumsInContainer(item.container);
					}
                }
            }
            foreach(Actor a in zone.actors.Values){
				refreshAllItemIDNumsInActor(a);
			}
			// Party lists, fleet actors, stash and cargo are shared outside the zone, so callers
			// can skip them with alsoRefreshPartyAndFleets.
			if(alsoRefreshPartyAndFleets){
				foreach(Actor a in Game1.currentGameState.partyActors)refreshAllItemIDNumsInActor(a);
				foreach(Actor a in Game1.currentGameState.partyActors_missing)refreshAllItemIDNumsInActor(a);
				foreach(Actor a in Game1.currentGameState.partyActors_barracks)refreshAllItemIDNumsInActor(a);
				foreach(Actor a in Game1.currentGameState.partyActors_corpse)refreshAllItemIDNumsInActor(a);
				foreach(Actor a in Game1.currentGameState.partyActors_overboard)refreshAllItemIDNumsInActor(a);
				foreach(Actor a in FleetManager.I.getAllActors())refreshAllItemIDNumsInActor(a);
				refreshAllItemIDNumsInContainer(Game1.currentGameState.stashInventory);
				refreshAllItemIDNumsInContainer(Game1.currentGameState.cargoInventory);
			}
		}
		/// <summary>
		/// Empty inventory slots are null and skipped; crew actors are refreshed recursively,
		/// including their own crew.
		/// </summary>
		private void refreshAllItemIDNumsInActor(Actor a){
			foreach(Item item in a.inventory.items){
				if(item == null){
					continue;
				}
				item.ID = item.ID;
				if(item.container != null)refreshAllItemIDNumsInContainer(item.container);
			}
			if(a.crew != null){
				foreach(Actor crew in a.crew)refreshAllItemIDNumsInActor(crew);
			}
		}
		/// <summary>
		/// Recurses into each item's container, so nesting of any depth is covered.
		/// </summary>
		private void refreshAllItemIDNumsInContainer(Container c){
			foreach(Item item in c.items){
				if(item == null){
					continue;
				}
				item.ID = item.ID;
				if(item.container != null)refreshAllItemIDNumsInContainer(item.container);
			}
		}
	}
}
