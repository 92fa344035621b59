/*
 * Builds and edits the zones a ZoneManager works on. It lays out a grid of linked procedural zones
 * and can move into the grid's entrance, rebuilds the current zone, keeps a list of special zones,
 * and clamps coordinates to zone bounds. It also changes tile terrain and refreshes neighbouring
 * sprites, spreads element reactions over tiles, actors and triggers, and switches into combat.
 * Most methods act on the shared current zone z, and terrain changes and single-tile reactions go
 * through the bounds check before touching the tile array. Entering combat resets per-combat
 * counters first, can store the request in the enterCombat fields and return early while an action
 * is still running, and sets combatMode only once hostile act timers are found.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics {
	/// <summary>
	///  Zone 管理器
	/// </summary>
	public sealed partial class ZoneManager {
		#region 方法
		// 创建程序化的世界
		public string createProceduralWorld(
			string levelData, 
			string endDestinationZone = "", 
			bool automaticallyTravelToIt = true, 
			bool includeBottomExit = true, 
			int returnX = -1, 
			int returnY = -1, 
			string bottomExitOverride = "", 
			string baseID = "", 
			string locIDOverride = "", 
			int travelPointAToStartOn = -1
		) {
			// Generates a sizeX by sizeY grid of zones with ids "<baseID><levelData>_x,y". Each
			// cell gets back, side and forward links, and mandatory pieces are placed on random
			// cells. Returns the entrance zone id in row 0, or "" when levelData is unknown.
			int[,] worldGrid;
			TileCoord pathCursor;
			int entranceColumn;
			List<string> centerPieces;
			List<TileCoord> centerPieceCoords;
			List<string> setPieces;
			List<TileCoord> setPieceCoords;
			float forwardPathChance;
			// An unknown key returns "" before any saved data is deleted or any zone is built.
			if (!Data.levelData.ContainsKey(levelData)) {
				Game1.debug_error("No such levelData as " + levelData + "!");
				return "";
			} else {
				int sizeX = Data.levelData[levelData].worldSizeX;
				int sizeY = Data.levelData[levelData].worldSizeY;
				// Cell value 1 means no forward exit. Value 2 means the cell links forward to the
				// same column in the next row, or to the end for the last row.
				worldGrid = new int[sizeX, sizeY];
				for (int i = 0; i < sizeX; i++) {
					for (int j = 0; j < sizeY; j++) {
						worldGrid[i, j] = 1;
						// Clears saved data under every cell id, so a regenerated world does not
						// load state saved for the same ids by an earlier one.
						DataManager.deleteSavedZoneData("current", baseID + levelData + "_" + i.ToString() + "," + j.ToString(), true, true);
					}
				}
				// Only Y is used, as the row counter of the path loop; that loop's for statement
				// resets X.
				pathCursor = new TileCoord(Game1.random.Next(0, sizeX), 0);
				// The entrance column is drawn separately from the path, so the entrance cell in
				// row 0 need not be a forward cell.
				entranceColumn = Game1.random.Next(0, sizeX);
				centerPieces = new List<string>();
				centerPieceCoords = new List<TileCoord>();
				setPieces = new List<string>();
				setPieceCoords = new List<TileCoord>();
				foreach (string centerPieceKey in Data.levelData[levelData].mandatoryCenterPieces.Keys) {
					string centerPieceID = Data.levelData[levelData].mandatoryCenterPieces[centerPieceKey][Game1.random.Next(0, Data.levelData[levelData].mandatoryCenterPieces[centerPieceKey].Count)];
					// When picks are not in order and there is more than one option, the pick is
					// redrawn until it differs from the one stored in the global variable for this
					// key. The new pick is then stored, so two runs in a row never get the same
					// piece.
					if (!Data.levelData[levelData].chooseCenterPiecesInOrder && Data.levelData[levelData].mandatoryCenterPieces[centerPieceKey].Count > 1) while (Game1.currentGameState.getGlobalVar_string(levelData + "_" + centerPieceKey) == centerPieceID) centerPieceID = Data.levelData[levelData].mandatoryCenterPieces[centerPieceKey][Game1.random.Next(0, Data.levelData[levelData].mandatoryCenterPieces[centerPieceKey].Count)];
					Game1.currentGameState.setGlobalVar(levelData + "_" + centerPieceKey, centerPieceID, true);
					centerPieces.Add(centerPieceID);
					TileCoord centerPieceCoord = new TileCoord(Game1.random.Next(0, sizeX), Game1.random.Next(0, sizeY));
					while (centerPieceCoords.Contains(centerPieceCoord)) centerPieceCoord = new TileCoord(Game1.random.Next(0, sizeX), Game1.random.Next(0, sizeY));
					centerPieceCoords.Add(centerPieceCoord);
				}
				foreach (string setPieceKey in Data.levelData[levelData].mandatorySetPieces.Keys) {
					string setPieceID = Data.levelData[levelData].mandatorySetPieces[setPieceKey][Game1.random.Next(0, Data.levelData[levelData].mandatorySetPieces[setPieceKey].Count)];
					// Same redraw-and-store rule as for center pieces, controlled by the same
					// chooseCenterPiecesInOrder flag.
					if (!Data.levelData[levelData].chooseCenterPiecesInOrder && Data.levelData[levelData].mandatorySetPieces[setPieceKey].Count > 1) while (Game1.currentGameState.getGlobalVar_string(levelData + "_" + setPieceKey) == setPieceID) setPieceID = Data.levelData[levelData].mandatorySetPieces[setPieceKey][Game1.random.Next(0, Data.levelData[levelData].mandatorySetPieces[setPieceKey].Count)];
					Game1.currentGameState.setGlobalVar(levelData + "_" + setPieceKey, setPieceID, true);
					setPieces.Add(setPieceID);
					TileCoord setPieceCoord = new TileCoord(Game1.random.Next(0, sizeX), Game1.random.Next(0, sizeY));
					while (setPieceCoords.Contains(setPieceCoord)) setPieceCoord = new TileCoord(Game1.random.Next(0, sizeX), Game1.random.Next(0, sizeY));
					setPieceCoords.Add(setPieceCoord);
				}
				forwardPathChance = Data.levelData[levelData].chanceOfForwardPath;
				// Each row marks every column as forward with probability forwardPathChance.
				while (pathCursor.Y != sizeY) {
					bool anyForwardPath = false;
					for (pathCursor.X = 0; pathCursor.X < sizeX; pathCursor.X++) {
						if (Game1.random.NextDouble() < forwardPathChance) {
							worldGrid[pathCursor.X, pathCursor.Y] = 2;
							anyForwardPath = true;
						}
					}
					// Guarantees at least one forward cell per row, so every row can be left
					// forward.
					if (!anyForwardPath) {
						worldGrid[Game1.random.Next(0, sizeX), pathCursor.Y] = 2;
					}
					pathCursor.Y++;
					// After row sizeY-2 the chance drops to 0, so the last row gets exactly one
					// forward cell, the forced one. With sizeY 4 that happens after row 2; with
					// sizeY 1 the check never matches.
					if (pathCursor.Y == sizeY - 1) {
						forwardPathChance = 0;
					}
				}
				string zoneIDPrefix = baseID + levelData + "_";
				for (int k = 0; k < sizeX; k++) {
					for (int l = 0; l < sizeY; l++) {
						string id = zoneIDPrefix + k.ToString() + "," + l.ToString();
						string travelDestinationZoneID_S = "";
						bool forceCenterPieceEntranceColumn = false;
						bool doNotForceNonCenterExit = false;
						// A cell links back to the cell above it only when that cell is a forward
						// cell, which mirrors the forward link that cell receives.
						if (l > 0) {
							if (worldGrid[k, l - 1] == 2) {
								travelDestinationZoneID_S = zoneIDPrefix + k.ToString() + "," + (l - 1).ToString();
							}
						}
						// The entrance cell takes its back link from the zone being left (z.ID)
						// when includeBottomExit is set. A non-empty bottomExitOverride replaces
						// that link.
						if ((automaticallyTravelToIt || !(bottomExitOverride == "")) && l == 0 && k == entranceColumn) {
							doNotForceNonCenterExit = true;
							if (includeBottomExit) travelDestinationZoneID_S = z.ID;
							if (bottomExitOverride != "") travelDestinationZoneID_S = bottomExitOverride;
							// forceCenterPieceEntranceColumn becomes true with probability 1 minus
							// centerPieceChance_1stRoom; a chance of 0.3 gives 70%.
							if (Game1.random.NextDouble() > Data.levelData[levelData].centerPieceChance_1stRoom) forceCenterPieceEntranceColumn = true;
						}
						string centerPieceOverride = "";
						string setPieceOverride = "";
						// The chosen center piece id is passed in the setPieceOverride slot, and
						// the set piece id in the setPieceOverride2 slot.
						if (centerPieceCoords.Contains(new TileCoord(k, l))) setPieceOverride = centerPieces[centerPieceCoords.IndexOf(new TileCoord(k, l))];
						string setPieceOverride2 = "";
						if (setPieceCoords.Contains(new TileCoord(k, l))) setPieceOverride2 = setPieces[setPieceCoords.IndexOf(new TileCoord(k, l))];
						// Both cases pass the column k+1 neighbour and then the column k-1
						// neighbour as side links. Edge columns leave out the missing side, and a
						// one-column grid passes neither.
						switch (worldGrid[k, l]) {
							case 1:
								if (sizeX == 1) {
									createProceduralZone(id, levelData, "", travelDestinationZoneID_S, "", "", forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else if (k == 0) {
									createProceduralZone(id, levelData, "", travelDestinationZoneID_S, zoneIDPrefix + (k + 1).ToString() + "," + l.ToString(), "", forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else if (k == sizeX - 1) {
									createProceduralZone(id, levelData, "", travelDestinationZoneID_S, "", zoneIDPrefix + (k - 1).ToString() + "," + l.ToString(), forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else {
									createProceduralZone(id, levelData, "", travelDestinationZoneID_S, zoneIDPrefix + (k + 1).ToString() + "," + l.ToString(), zoneIDPrefix + (k - 1).ToString() + "," + l.ToString(), forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								}
								break;
							case 2:
								// In a forward cell, centerPieceOverride holds the forward link:
								// the cell below for inner rows, or the final zone or
								// endDestinationZone for the last row.
								if (l < sizeY - 1) {
									centerPieceOverride = zoneIDPrefix + k.ToString() + "," + (l + 1).ToString();
								} else if (l == sizeY - 1) {
									// A separate final zone is built only when level data exists
									// under the key "<levelData>_final". The zone
									// itself is built from levelData + "_final", and its back link
									// points to this last-row cell.
									if (Data.levelData.ContainsKey(levelData + "_final")) {
										centerPieceOverride = zoneIDPrefix + "final";
										DataManager.deleteSavedZoneData("current", centerPieceOverride, true, true);
										createProceduralZone(centerPieceOverride, levelData + "_final", endDestinationZone, id, "", "", false, "", "", false, locIDOverride);
									} else centerPieceOverride = endDestinationZone;
								}
								if (sizeX == 1) {
									createProceduralZone(id, levelData, centerPieceOverride, travelDestinationZoneID_S, "", "", forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else if (k == 0) {
									createProceduralZone(id, levelData, centerPieceOverride, travelDestinationZoneID_S, zoneIDPrefix + (k + 1).ToString() + "," + l.ToString(), "", forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else if (k == sizeX - 1) {
									createProceduralZone(id, levelData, centerPieceOverride, travelDestinationZoneID_S, "", zoneIDPrefix + (k - 1).ToString() + "," + l.ToString(), forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								} else {
									createProceduralZone(id, levelData, centerPieceOverride, travelDestinationZoneID_S, zoneIDPrefix + (k + 1).ToString() + "," + l.ToString(), zoneIDPrefix + (k - 1).ToString() + "," + l.ToString(), forceCenterPieceEntranceColumn, setPieceOverride, setPieceOverride2, doNotForceNonCenterExit, locIDOverride);
								}
								break;
						}
					}
				}
				// The start id is built the same way as cell ids, at the entrance column in row 0.
				string startZoneID = baseID + levelData + "_" + entranceColumn.ToString() + ",0";
				if (automaticallyTravelToIt) {
					if (includeBottomExit) {
						// With a bottom exit the start call gets X -99, Y 0 and angle 270. Return
						// coordinates are forwarded only when returnX is not -1.
						moveToNewZone(startZoneID, new TileCoord(-99, 0), 270f, 0f, returnX != -1, returnX, returnY, true);
					} else if (travelPointAToStartOn != -1) {
						// Without a bottom exit, a given travelPointAToStartOn is passed as the Y
						// of a -99 X coordinate.
						moveToNewZone(startZoneID, new TileCoord(-99, travelPointAToStartOn), -1f, 0f, false, -1, -1, true);
					} else {
						// Otherwise the start tile is built from half of minZoneSizeX and half of
						// maxZoneSizeY; for example, 10 and 8 give (5,4).
						TileCoord t = new TileCoord(Data.levelData[levelData].minZoneSizeX / 2, Data.levelData[levelData].maxZoneSizeY / 2);
						moveToNewZone(startZoneID, t, 90f, 0f, false, -1, -1, true);
					}
				}
				// Keys are copied first so that setGlobalVar is not called while g's keys are
				// being enumerated. Every key ending in "_added_temp" is then set to 0.
				List<string> tempVarKeys = new List<string>();
				foreach (string item in Game1.currentGameState.g.Keys) {
					if (item.EndsWith("_added_temp")) {
						tempVarKeys.Add(item);
					}
				}
				foreach (string key in tempVarKeys) {
					Game1.currentGameState.setGlobalVar(key, 0f, true);
				}
				// The start id is returned whether or not the party was moved there.
				return startZoneID;
			}
		}

		// 根据方便的「关卡数据」去重构现有区域的瓦片贴图
		public void rebuildCurrentZone(string levelData) {
			// Replaces z with a zone that has the same ID built from levelData. Party actors are
			// re-added before sprite IDs are refreshed over the new tiles.
			z = new Zone(z.ID, levelData, "", "", "", "", false, "", "");
			foreach (Actor act in Game1.currentGameState.partyActors) addActor(act, true, false);
			refreshAllZoneTileSpriteIDs(ref z, false);
		}
		public SpecialZone addSpecialZone(Zone zone) {
			// Wraps the zone, appends it and returns the wrapper; adding the same zone twice
			// creates two entries.
			SpecialZone specialZone = new SpecialZone(zone);
			specialZones.Add(specialZone);
			return specialZone;
		}// addSpecialZone
		public SpecialZone getSpecialZone(string zoneID) {
			// Linear search that returns the first entry whose zone ID matches, or null.
			foreach (SpecialZone specialZone in specialZones)
				if (specialZone.zone.ID == zoneID) return specialZone;
			return null;
		}// getSpecialZone

		public void clearSpecialZone(string zoneID) {
			// Removes only the first entry with a matching ID.
			for (int i = 0; i < specialZones.Count; i++) {
				if (specialZones[i].zone.ID == zoneID) {
					specialZones.RemoveAt(i);
					return;
				}
			}
		}// clearSpecialZone
		public void clearSpecialZones(string excludeZoneID = "") {
			// Removes every entry whose ID differs from excludeZoneID. Stepping i back after a
			// removal keeps the next entry, which shifts into slot i, from being skipped.
			for (int i = 0; i < specialZones.Count; i++) {
				if (specialZones[i].zone.ID != excludeZoneID) {
					specialZones.RemoveAt(i);
					i--;
				}
			}
		}

		//检查坐标是否在瓦片内
		public bool checkForZoneBounds(ref TileCoord t, ref Zone zone) {
			// Returns true when t was outside the zone, and clamps it into 0..size-1 in place. For
			// example, (-3,12) on a 10x10 zone becomes (0,9) and returns true.
			bool result = false;
			// A null coordinate counts as out of bounds and is left unchanged.
			if (t == (TileCoord)null) return true;
			if (t.X < 0) { result = true; t.X = 0; }
			if (t.Y < 0) { result = true; t.Y = 0; }
			if (!(t.X < zone.sizeX)) { result = true; t.X = zone.sizeX - 1; }
			if (!(t.Y < zone.sizeY)) { result = true; t.Y = zone.sizeY - 1; }
			return result;
		}

		public bool checkForZoneBounds(ref TileCoord t) {
			return checkForZoneBounds(ref t, ref z);
		}

		public bool checkForZoneBounds(ref Vector2 v) {
			return checkForZoneBounds(ref v, ref z);
		}

		/// <summary>
		/// Float version of the same clamp. A value of 9.5 in a zone of size 10 is past sizeX-1 and
		/// is clamped to 9.
		/// </summary>
		public bool checkForZoneBounds(ref Vector2 v, ref Zone zone) {
			bool result = false;
			if (v.X < 0) { result = true; v.X = 0; }
			if (v.Y < 0) { result = true; v.Y = 0; }
			if (v.X > zone.sizeX - 1) { result = true; v.X = (zone.sizeX - 1); }
			if (v.Y > zone.sizeY - 1) { result = true; v.Y = (zone.sizeY - 1); }
			return result;
		}

		//检查坐标是否在瓦片内
		public bool checkForZoneBounds(TileCoord t) {
			// Works on a copy, so the caller's coordinate is never clamped; only the in/out answer
			// for the current zone z is returned.
			TileCoord t2 = new TileCoord(t);
			return checkForZoneBounds(ref t2);
		}

		// 更改瓦片的地形种类
		public void changeTileToNewTerrainType(int x, int y, Zone zone, string newTerrainTypeID = "", bool forceChange = false, bool showFX = true, bool dontAffectAdjacent = false) {
			TileCoord t = new TileCoord(x, y);
			// An out-of-bounds coordinate leaves the tile unchanged; the clamped t is not used.
			if (checkForZoneBounds(ref t, ref zone)) 
				return; // 超出界限

			// 如果没有指定新地形的话，用旧地形
			string prevTerrainTypeID = zone.tiles[x, y].terrainTypeID;
			// An empty newTerrainTypeID keeps the current type, which together with forceChange
			// re-runs the sprite and shadow updates for the tile.
			if (newTerrainTypeID == "") newTerrainTypeID = prevTerrainTypeID;

			if (!Data.terrainTypes.ContainsKey(newTerrainTypeID)) { 
				Game1.debug_error("No terrainType '" + newTerrainTypeID + "' found"); 
				return; 
			}
			// An unchanged type returns early unless forceChange is set.
			if (zone.tiles[x, y].terrainTypeID == newTerrainTypeID && !forceChange) return;

			// Whether FX appear depends on the previous terrain type, not the new one.
			if (showFX) if (Data.terrainTypes[prevTerrainTypeID].reactionsCauseTerrainFX) 
				Camera.addFXtoQueue("terrain", t.ToVector2(), "White");
			zone.tiles[x, y].terrainTypeID = newTerrainTypeID;

			// Returning here also skips recomputing this tile's own sprite offset and the
			// shadow-hull flag.
			if (dontAffectAdjacent) return;
			// Flags a shadow rebuild unless both the previous type is known and lets light through
			// and the new type lets light through. Going from open ground to a wall, or from a
			// wall to anything, sets the flag.
			if (!(Data.terrainTypes.ContainsKey(prevTerrainTypeID) && !Data.terrainTypes[prevTerrainTypeID].blockLight) || Data.terrainTypes[newTerrainTypeID].blockLight) reconstructShadowHulls_ASAP = true;
			// This tile's sprite is recomputed before its neighbours, so neighbour sprites see its
			// final state.
			zone.tiles[x, y].spriteOffset = getTileSpriteID(x, y, ref zone.tiles[x, y].dynamicWallSetKey, ref zone);

			updateAdjacentTileSpriteOffsets(x, y, ref zone);
		}

		// 更新相邻瓦片的精灵贴图偏移量
		private void updateAdjacentTileSpriteOffsets(int x, int y, ref Zone zone) {
			// Builds the eight surrounding coordinates. Clamping makes edge neighbours collapse
			// onto in-bounds tiles, which may be the tile itself or another neighbour, so no index
			// goes outside the array.
			TileCoord tNorth = new TileCoord(x, y - 1);
			TileCoord tSouth = new TileCoord(x, y + 1);
			TileCoord tEast = new TileCoord(x + 1, y);
			TileCoord tWest = new TileCoord(x - 1, y);
			TileCoord tNorthEast = new TileCoord(x + 1, y - 1);
			TileCoord tNorthWest = new TileCoord(x - 1, y - 1);
			TileCoord tSouthWest = new TileCoord(x - 1, y + 1);
			TileCoord tSouthEast = new TileCoord(x + 1, y + 1);

			checkForZoneBounds(ref tNorth, ref zone);
			checkForZoneBounds(ref tEast, ref zone);
			checkForZoneBounds(ref tWest, ref zone);
			checkForZoneBounds(ref tSouth, ref zone);
			checkForZoneBounds(ref tNorthEast, ref zone);
			checkForZoneBounds(ref tNorthWest, ref zone);
			checkForZoneBounds(ref tSouthWest, ref zone);
			checkForZoneBounds(ref tSouthEast, ref zone);

			// Only neighbours whose terrain type reports needsToChangeWhenAdjacentTileChanges get
			// a new sprite offset; the others keep theirs.
			if (Data.terrainTypes_array[zone.tiles[tNorth.X, tNorth.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tNorth.X, tNorth.Y].spriteOffset = getTileSpriteID(tNorth.X, tNorth.Y, ref zone.tiles[tNorth.X, tNorth.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tSouth.X, tSouth.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tSouth.X, tSouth.Y].spriteOffset = getTileSpriteID(tSouth.X, tSouth.Y, ref zone.tiles[tSouth.X, tSouth.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tEast.X, tEast.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tEast.X, tEast.Y].spriteOffset = getTileSpriteID(tEast.X, tEast.Y, ref zone.tiles[tEast.X, tEast.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tWest.X, tWest.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tWest.X, tWest.Y].spriteOffset = getTileSpriteID(tWest.X, tWest.Y, ref zone.tiles[tWest.X, tWest.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tNorthEast.X, tNorthEast.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tNorthEast.X, tNorthEast.Y].spriteOffset = getTileSpriteID(tNorthEast.X, tNorthEast.Y, ref zone.tiles[tNorthEast.X, tNorthEast.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tSouthEast.X, tSouthEast.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tSouthEast.X, tSouthEast.Y].spriteOffset = getTileSpriteID(tSouthEast.X, tSouthEast.Y, ref zone.tiles[tSouthEast.X, tSouthEast.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tSouthWest.X, tSouthWest.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tSouthWest.X, tSouthWest.Y].spriteOffset = getTileSpriteID(tSouthWest.X, tSouthWest.Y, ref zone.tiles[tSouthWest.X, tSouthEast.Y].dynamicWallSetKey, ref zone);
			if (Data.terrainTypes_array[zone.tiles[tNorthWest.X, tNorthWest.Y].terrainTypeIDnum].needsToChangeWhenAdjacentTileChanges())
				zone.tiles[tNorthWest.X, tNorthWest.Y].spriteOffset = getTileSpriteID(tNorthWest.X, tNorthWest.Y, ref zone.tiles[tNorthWest.X, tNorthWest.Y].dynamicWallSetKey, ref zone);
		}
		//移除 0 大小的物品
		public void removeQuantity0Items() {
			// Scans every tile of the current zone and then the held-item slots, removing items
			// whose quantity is 0.
			Tile[,] tileArray = z.tiles;
			int upperBound = tileArray.GetUpperBound(0);
			int upperBound2 = tileArray.GetUpperBound(1);
			for (int i = tileArray.GetLowerBound(0); i <= upperBound; i++) {
				for (int j = tileArray.GetLowerBound(1); j <= upperBound2; j++) {
					Tile tile = tileArray[i, j];
					for (int k = 0; k < tile.items.Count; k++) {
						if (tile.items[k].quantity == 0) {
							tile.removeItem(tile.items[k], true, true);
							// Stepping k back after removal keeps the item that shifted into slot
							// k from being skipped.
							k--;
						}
					}
				}
			}
			// Held items are removed by slot index, and only non-null slots with quantity 0 are
			// touched.
			for (int l = 0; l < InputManager.I.heldItems.items.Length; l++) {
				if (InputManager.I.heldItems.items[l] != null && InputManager.I.heldItems.items[l].quantity == 0) InputManager.I.heldItems.removeItem(l, -1);
			}
		}
		//用元素对区域进行反应
		public void reactZoneWithElement(Element e, int minDistFromCenter = 0, int maxDistFromCenter = 0, int startY = 0, int endY = -1, bool reactOnItemlessTiles = false, bool forceMakeReactableAgain = false) {
			// Uses the zone midpoint as center, with integer division; a 15x10 zone gives (7,5).
			reactZoneWithElement(e, new TileCoord(z.sizeX / 2, z.sizeY / 2), minDistFromCenter, maxDistFromCenter, startY, endY, reactOnItemlessTiles, forceMakeReactableAgain);
		}
		public void reactZoneWithElement(Element e, TileCoord center, int minDistFromCenter = 0, int maxDistFromCenter = 0, int startY = 0, int endY = -1, bool reactOnItemlessTiles = false, bool forceMakeReactableAgain = false) {
			// An endY of -1 or past the zone height means up to the last row; startY is used as
			// given.
			if (endY == -1 || endY > z.sizeY) endY = z.sizeY;
			for (int x = 0; x < z.sizeX; x++) {
				for (int y = startY; y < endY; y++) {
					// Tiles without items are skipped unless reactOnItemlessTiles is set.
					if (z.tiles[x, y].items.Count <= 0 && !reactOnItemlessTiles) continue; // 如果是空的并且不强制反应
					// Each distance limit applies only when it is above 0. With min 2 and max 5,
					// tiles at distance 2 to 5 from center react, forming a ring.
					if (minDistFromCenter > 0) if (center.distanceInTiles(new TileCoord(x, y)) < minDistFromCenter) continue; // 小于最小距离
					if (maxDistFromCenter > 0) if (center.distanceInTiles(new TileCoord(x, y)) > maxDistFromCenter) continue; // 超过最大距离
					z.tiles[x, y].react(e, false, forceMakeReactableAgain, true); // 反应
				}
			}
		}
		/// <summary>
		/// Reacts every tile with no filters. applyToTriggersToo is passed to each tile's react
		/// call, and actors react too only on request.
		/// </summary>
		public void reactZoneWithElement_fast(Element e, bool applyToActorsToo = false, bool applyToTriggersToo = false) {
			Tile[,] tileArray = z.tiles;

			int upperBound = tileArray.GetUpperBound(0);
			int upperBound2 = tileArray.GetUpperBound(1);
			for (int i = tileArray.GetLowerBound(0); i <= upperBound; i++) {
				for (int j = tileArray.GetLowerBound(1); j <= upperBound2; j++) {
					Tile tile = tileArray[i, j];
					tile.react(e, false, false, applyToTriggersToo);
				}
			}
			if (applyToActorsToo) foreach (Actor a in z.actors.Values) a.react(e, "", (Actor)null); 
		}

		public bool reactTileWithElement(TileCoord tc, Element e, float delay = 0f, bool reactActors = true) {
			// Works only when tc is inside the current zone; an out-of-bounds tile returns false
			// and nothing reacts.
			if (!checkForZoneBounds(ref tc)) {
				if (delay <= 0f) {
					// With no delay, actors on the tile react first, then triggers whose area
					// covers the tile, and finally the tile, whose react result is returned.
					if (reactActors) foreach (Actor a in getActorsAt(tc, "", "", false)) a.react(e, "", (Actor)null);
					checkForElementTriggers(tc.ToVector2(), e);
					return z.tiles[tc.X, tc.Y].react(e, false, false, true);
				} else {
					// A positive delay queues a timer that carries the element and returns false
					// at once.
					tileAffecterTimers.Add(
						new TileAffecterTimer(
							tc, 
							new ActorValueAffecter("", "0", "-2", "100", e), 
							delay
						)
					);
					return false;
				}
			} else return false;
		}

		//让区域中的所有触发器对特定元素进行反应，如果触发则返回 true
		public bool reactAllTriggersWithElement(Element e) {
			// Unlike checkForElementTriggers there is no position test. Every trigger that lists e
			// and can trigger is executed, and the result is true if at least one fired.
			bool result = false;
			foreach (Trigger trigger in z.triggers) {
				if (trigger.triggeredByElement.Contains(e)) {
					if (trigger.checkIfCanTrigger(null, false)) {
						result = true;
						trigger.executeTrigger(null);
					}
				}
			}
			return result;
		}
		//在区域内检查让任何具有该元素的触发器引爆的位置，"none" 不会执行任何操作
		public void checkForElementTriggers(Vector2 v, Element e) {
			if (e == Element.none) return;
			if (e == Element.pressureMove) return;
			if (e == Element.pressureMoveTo) return;
			if (e == Element.pressureMoveAcross) return;
			if (e == Element.pressurePlateDown) return;//prevents infinite loops
			// A trigger fires only if it lists e, its area contains v and checkIfCanTrigger allows
			// it.
			foreach (Trigger trigger in z.triggers) {
				if (trigger.triggeredByElement.Contains(e))
					if (trigger.isV2InTriggerArea(v))
						if (trigger.checkIfCanTrigger(null, false))
							trigger.executeTrigger(null);
			}
		}
		#endregion

		#region 进入/离开战斗

		/// <summary>
		/// Tries to start combat around center. Returns true when hostile act timers were found or
		/// when the start was deferred, and false when nothing started or combat was already
		/// running.
		/// </summary>
		public bool enterCombatMode(Vector2 center, int battlefieldRadius, string initiatingActor = "", bool actuallyEnterCombat = true, bool forceEnterCombatNOW = false) {
			// 不要在这里制造任何麻烦
			if (z.cantAct) return false;
			// While combat is already running, actors in the new radius are added to the existing
			// fight and the call reports false.
			if (combatMode) {
				string ignoredCombatSong = "";
				addActorsToCombat(center, battlefieldRadius, "", ref ignoredCombatSong, false);
				return false;
			}
			// A pending zone setup or autosave blocks combat entry.
			if (setupZoneASAP || autosaveASAP) return false;

			TileCoord centerTC = new TileCoord(center);

			// Per-combat counters, AI state and the camera's tile limits are reset before any
			// deferral check. A deferred call therefore has already cleared them.
			XPtoAward = 0;
			NPCactorsFledThisCombat = 0;

			AIManager.I.resetEverythingPerActor();
			AIManager.I.resetPerCombatInfo();
			z.clearAllNonItemActTimers(false);
			currentTurn = "";
			currentTurnActed = false;
			currentTurnMoved = false;
			previousTurnMoved = false;
			previousTurnActed = false;
			numberOfTurnsPassedWithoutAnAction = 0;
			numberOfTurnsThisCombat = 0;
			numberOfEnemyKOsThisTurn = 0;
			Game1.camera.zoneTileLimit_topLeft = TileCoord.NegativeOne;
			Game1.camera.zoneTileLimit_btmRight = TileCoord.NegativeOne;

			if (actuallyEnterCombat && !forceEnterCombatNOW) {
				// While an action delay is pending or the player is busy, the request is stored in
				// the enterCombat fields and true is returned.
				if (delayUntilNextAction > 0 || getPlayer(false, false).state.busyTimer > 0) {
					enterCombatASAP = true;
					enterCombatAt = center;
					enterCombatRadius = battlefieldRadius;
					enterCombatActor = initiatingActor;
					return true;
				}
			}

			// 需要从不同的乘坐位置中获取音乐吗？
			string mountCombatSong = "";
			// The first pass pulls actors within the radius in; if mountCombatSong comes back
			// non-empty, that song replaces the zone's combat song below.
			addActorsToCombat(center, battlefieldRadius, initiatingActor, ref mountCombatSong, true);

			combatMode = false;

			// If end-of-combat conditions already hold after adding actors, turn state is cleared
			// again and combat does not start.
			if (checkEndCombatConditions(false)) {
				z.clearAllNonItemActTimers(false);
				currentTurn = "";
				currentTurnActed = false;
				currentTurnMoved = false;
				previousTurnMoved = false;
				previousTurnActed = false;
				return false;
			}

			bool anyHostileActTimers = false;
			// Combat needs at least one act timer whose actor exists in the zone and is hostile.
			for (int i = 0; i < z.actTimers.Count; i++) {
				if (!string.IsNullOrEmpty(z.actTimers[i].actorID) &&
					z.actors.ContainsKey(z.actTimers[i].actorID) &&
					z.actors[z.actTimers[i].actorID].isHostile()) {
					anyHostileActTimers = true;
					break;
				}
			}
			if (!anyHostileActTimers && !actuallyEnterCombat) {
				z.clearAllNonItemActTimers(false);
				return false;
			}
			// 配置并触发战斗开始的东西
			if (anyHostileActTimers && actuallyEnterCombat) {
				actorReactionsThisTurn.Clear();
				InputManager.I.changeMode(InputManager.gameMode.combat);
				delayUntilNextAction = 0.8f;
				combatMode = true;
				if (mountCombatSong == "") {
					// The song is started only when it is not already playing, so music carried
					// over from exploration is not restarted.
					if (!SoundManager.I.isSongPlaying(z.combatSong, z.combatSongVolume, z.combatSongPitch))
						SoundManager.I.playSong(z.combatSong, z.combatSongVolume, z.combatSongPitch, true, true, z.combatSongDelay);
				} else {
					if (!SoundManager.I.isSongPlaying(mountCombatSong, -2, -2))
						SoundManager.I.playSong(mountCombatSong, 1, 0, true, true, -99);
				}

				// 触发区域级别的触发器
				foreach (Trigger trigger in z.triggers) {
					if (trigger.triggeredByElement.Contains(Element.combatStart)) {
						if (trigger.checkIfCanTrigger(null, false)) {
							trigger.executeTrigger(null);
						}
					}
				}
			} else z.clearAllNonItemActTimers(false);

			// 自动制造初始反应… 
			if (anyHostileActTimers && actuallyEnterCombat) {
				Actor player = getPlayer(false, false);

				// 将乘坐者分开
				if (player.mountedBy != "") {
					// If the player is being ridden, control passes to the rider and the party is
					// dismounted.
					Game1.currentGameState.playerActorID = player.mountedBy;
					dismountAndMoveParty(player, true);
				}

				foreach (string aID in z.actors.Keys) {
					Actor a = getActor(aID);
					// Only actors within battlefieldRadius, by straight-line distance from center,
					// are prepared.
					if ((a.position - center).Length() < battlefieldRadius) {
						// 将所有进入战斗的单位 [不] 标记为不属于任何一方
						if (!Game1.currentGameState.partyActors.Contains(a)) a.aiTarget = "";
						// start battle on cooldown
						foreach (string actionID in a.getAllActions(true)) {
							if (Data.actions[actionID].special.Contains(Action.specialProperty.startBattleOnCooldown))
								a.applyAVEffect(actionID, "cooldown", 1f, Data.actions[actionID].cooldown.calculate(a, null, a.getActorValue(actionID, false, false)), true);
						}
						// adjust position so that it's referenced correctly when creating the queue box
						a.position = a.positionTC.ToVector2();
						// terminate movement
						a.movement = Vector2.Zero;
						a.movementInputs = Vector2.Zero;
						a.destination = -Vector2.One;
						a.state.path.Clear();
						a.state.clearCombatState("");// 一些 actor 会带着战斗状态进入战斗。

						// 如果角色被压在一个骑手身下，把他放下来……
						Actor mount = getActorAt(a.positionTC, false, aID, true);
						// An actor sharing a tile with another actor that is neither its mount nor
						// its rider is moved off.
						if (mount != null && a.mountedOn != mount.ID && a.mountedBy != mount.ID) forceRelocateActor(a, false, true, false);
						// 进入战斗的反应
						float enterCombatActionDelay = 0;
						foreach (ElementReaction er in a.getAllReactionsToElement(Element.combatStart, "")) {
							if (!string.IsNullOrEmpty(er.action)) {
								List<TileCoord> actionOrigin = new List<TileCoord>();
								// Movement was zeroed above, so the origin is the actor's own
								// tile.
								actionOrigin.Add(a.positionTC + a.movement);
								executeAction(a, er.action, actionOrigin, true);
								// Each executed reaction raises the delay to at least 1 and then
								// adds 0.2; two reactions give 1.2 and then 1.4.
								enterCombatActionDelay = Math.Max(enterCombatActionDelay, 1);
								enterCombatActionDelay += 0.2f;
								delayUntilNextAction = Math.Max(delayBeforeTimerAdvance, 1);
							}
						}
						// 天气对战斗演员的影响
						if (!Data.actorTypes_array[a.actorTypeIDnum].iAmABoat) {
							if (Game1.currentGameState.executeWeatherActionOnTarget(a)) enterCombatActionDelay += 0.1f;
							// 崩溃士气
							if (a.controllable) if (Game1.currentGameState.crewMorale < 20) a.applyAVEffect("morale", -1, 100);
						}
						// delayBeforeTimerAdvance ends as the largest delay over all combatants,
						// so the timer waits for the slowest entry reaction.
						delayBeforeTimerAdvance = Math.Max(delayBeforeTimerAdvance, enterCombatActionDelay);
					}
				}

				// 区域或天气的战斗中反应
				if (Data.weather[Game1.currentGameState.currentWeather].combatActionOnZone != "")
					executeAction(z.getCenter(), Data.weather[Game1.currentGameState.currentWeather].combatActionOnZone, z.getCenter(), true, -360, 0);


				// 发送信号
				LuaManager.I.sendSignal(centerTC, "combatStart", battlefieldRadius);

				// 战斗限制 - 找出相机可以和不能看到的地方
				setupCombatLimits(centerTC, battlefieldRadius);

				// Combat replaces cutscene mode.
				cutsceneMode = false; // 进入战斗 -> 战斗模式，而不是镜头
			}

			// The second pass passes the final combatMode value as its last argument.
			if (combatMode) addActorsToCombat(center, battlefieldRadius, initiatingActor, ref mountCombatSong, true);
			else addActorsToCombat(center, battlefieldRadius, initiatingActor, ref mountCombatSong, false);

			// The AI waits at least 2 before acting.
			AIManager.I.delay = Math.Max(AIManager.I.delay, 2);
			InputManager.I.refreshTravelInfoWindow();

			// 进入战斗模式的触发
			if (Data.globalTriggers.ContainsKey("tEnterCombat"))
				if (Data.globalTriggers["tEnterCombat"].checkIfCanTrigger(getActor(initiatingActor), true))
					Data.globalTriggers["tEnterCombat"].executeTrigger(getActor(initiatingActor));

			// Can also be true when actuallyEnterCombat is false, because it reports only whether
			// hostile timers were found.
			return anyHostileActTimers;
		}// enterCombatMode

		//获取战斗界限 - 相机无法看到的地方
		private void getCombatLimits(TileCoord centerTC, int battlefieldRadius, ref TileCoord combatLimitMarker_topLeft, ref TileCoord combatLimitMarker_btmRight) {
			// The search corners are taken from the original radius, before any tripling below.
			// Radius 5 at (20,20) gives corners (15,15) and (25,25).
			TileCoord searchEdgeTopLeft = centerTC - TileCoord.One * battlefieldRadius;
			TileCoord searchEdgeBtmRight = centerTC + TileCoord.One * battlefieldRadius;
			// 如果有限制标记搜索扩展器，搜索距离增加到 *3
			if (getNearestItem_tc(centerTC, battlefieldRadius, "", ItemType.specialProperty.combatLimitMarker_searchExtender) != TileCoord.Negative999)
				battlefieldRadius *= 3;
			// When the extender is found, only the search distance triples (5 to 15); the corners
			// stay where they were. Negative999 is the value the code treats as no item found.
			combatLimitMarker_topLeft = getNearestItem_tc_AoEStyleDistance_withinArea(centerTC, searchEdgeTopLeft, battlefieldRadius, "", ItemType.specialProperty.combatLimitMarker_topLeft);
			combatLimitMarker_btmRight = getNearestItem_tc_AoEStyleDistance_withinArea(centerTC, searchEdgeBtmRight, battlefieldRadius, "", ItemType.specialProperty.combatLimitMarker_btmRight);
		}// getCombatLimits
		#endregion
	}// ZoneManager sp
}// Tactics NS
