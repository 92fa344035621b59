/*
 * Holds the settings that drive level generation for a zone: world and zone sizes, set and center
 * pieces with reroll chances, wall shapes and types, exits, item spawns, borders and carved paths.
 * The parameterless constructor only builds empty collections. The dictionary constructor builds
 * the collections and then passes the object and v to DataManager.createObjectFromDict. The clone
 * constructor copies most scalar settings from a parent LevelData, applies v on top, and then
 * takes the wall lists and border tiles from the parent wherever v left them empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Tactics
{
    public class LevelData
    {
        public Zone zoneData;

        public int worldSizeX = 3;
        public int worldSizeY = 3;
        public float chanceOfForwardPath = 0.5f;
        public float pathSize_inner = 1f;

        public int minZoneSizeX = 30;
        public int maxZoneSizeX = 30;
        public int minZoneSizeY = 30;
        public int maxZoneSizeY = 30;

        public int minSetPiecesPerRoom = 1;
        public int maxSetPiecesPerRoom = 1;
        public List<string> setPieces;
        public List<Formula> setPiecesChanceToReroll;

        public List<string> centerPieces;
        public List<Formula> centerPiecesChanceToReroll;

        public bool chooseCenterPiecesInOrder = false;

        public float centerPieceChance_normal = 0.2f;
        public float centerPieceChance_deadEnd = 0.95f;
        public float centerPieceChance_1stRoom = 0.25f;

        public List<string> guaranteedSetPieces;
        /// <summary>
        /// addGuaranteedSetPiecesFirst, cannotHaveMandatorySetOrCenterPieces,
        /// intialExitIsAReturnPath and extraSetPieceTries, like chooseCenterPiecesInOrder above,
        /// are not copied by the clone constructor, so a clone keeps these initializers unless v
        /// sets them.
        /// </summary>
        public bool addGuaranteedSetPiecesFirst = false;
        /// <summary>
        /// The two mandatory-piece dictionaries never fall back to a parent: a clone starts them
        /// empty and has only what v supplies.
        /// </summary>
        public Dictionary<string, List<string>> mandatorySetPieces;
        public Dictionary<string, List<string>> mandatoryCenterPieces;
        public bool cannotHaveMandatorySetOrCenterPieces = false;
        public List<string> triggers;
        public bool intialExitIsAReturnPath = false;
        public int extraSetPieceTries = 0;

        /// <summary>
        /// In the clone constructor each of these wall lists, and wallTypeBottom, falls back to the
        /// parent on its own when v leaves it empty. So v can replace wallType alone while
        /// thicknesses, flat stretches and zig and zag chances still come from the parent.
        /// </summary>
        public List<int> minWallThickness;
        public List<int> maxWallThickness;
        public List<int> minWallFlatStretch;
        public List<float> wallChanceToZig;
        public List<float> wallChanceToZag;
        public List<string> wallType;
        public string defaultTile = "c_dirt1";

        public List<string> wallTypeBottom;
        
        public string wallType_exit = "";
        public string wallTypeBottom_exit = "";
        public string defaultTile_exit = "";
        public int minExitWidth = 1;
        public int maxExitWidth = 1;
        public int exitCurveAverageDepth = 3;
        public int exitCurveVariation = 1;

        public int exitExtendInwardDistMod = 0;

        /// <summary>
        /// extraPureBlackBorder and its terrain type override are not copied by the clone
        /// constructor.
        /// </summary>
        public int extraPureBlackBorder = 0;
        public string extraPureBlackBorder_terrainTypeOverride = "pureBlack";

        public List<string> spawnItems_onWall;
        public List<float> spawnItems_onWall_chanceToReroll;
        public float spawnItems_onWall_chance = 0f;

        public List<string> spawnItems_nearWall;
        public List<float> spawnItems_nearWall_chanceToReroll;
        public float spawnItems_nearWall_chance = 0f;

        public List<string> spawnItems_nearCenter;
        public List<float> spawnItems_nearCenter_chanceToReroll;
        public float spawnItems_nearCenter_chance = 0f;

        /// <summary>
        /// canSpawnItemsWithinSetPieces is another flag the clone constructor does not copy.
        /// </summary>
        public bool canSpawnItemsWithinSetPieces = false;

        /// <summary>
        /// otherLevelData and its two chance lists are built empty in every constructor, and a
        /// clone does not inherit them from its parent.
        /// </summary>
        public List<string> otherLevelData;
        public List<float> otherLevelData_chance;
        public List<float> otherLevelData_chance_deadEnd;

        public List<string> specialSpawns;//eg a proper respawn point, eg Bonfire
        
        public Dictionary<string, string> borderTheseTiles;//will draw a border (ABOVE the pureblack one) around tiles of the specified types

        //extra variables for cloning to some tile type ==============
        public string carvePath_betweenExits_terrainTypeID = "";
        public int carvePath_betweenExits_straight_minLength = 1;//set higher to increase size for predictable direction
        public int carvePath_betweenExits_turn_minLength = 1;//set higher to increase size for predictable direction
        /// <summary>
        /// Unlike the other betweenExits settings, the width is not copied by the clone
        /// constructor, and neither is any fromExitToCenterPiece setting; a clone keeps these
        /// initializers unless v sets them.
        /// </summary>
        public int carvePath_betweenExits_width = 1;
        public float carvePath_betweenExits_chanceToTurn = 0f;
        public string carvePath_fromExitToCenterPiece_terrainTypeID = "";
        public int carvePath_fromExitToCenterPiece_straight_minLength = 1;//set higher to increase size for predictable direction
        public int carvePath_fromExitToCenterPiece_turn_minLength = 1;//set higher to increase size for predictable direction
        public int carvePath_fromExitToCenterPiece_width = 1;
        public float carvePath_fromExitToCenterPiece_chanceToTurn = 0f;
        public bool centeredExits = false;

        //================

        public LevelData()
        {
            // Only creates empty collections; every scalar keeps its initializer and nothing is
            // read from a dictionary.
            setPieces = new List<string>();
            setPiecesChanceToReroll = new List<Formula>();
            centerPieces = new List<string>();
            centerPiecesChanceToReroll = new List<Formula>();

            spawnItems_onWall = new List<string>();
            spawnItems_nearWall = new List<string>();
            spawnItems_nearCenter = new List<string>();
            spawnItems_onWall_chanceToReroll = new List<float>();
            spawnItems_nearWall_chanceToReroll = new List<float>();
            spawnItems_nearCenter_chanceToReroll = new List<float>();
            otherLevelData = new List<string>();
            otherLevelData_chance = new List<float>();
            otherLevelData_chance_deadEnd = new List<float>();
            minWallThickness = new List<int>();
            maxWallThickness = new List<int>();
            minWallFlatStretch = new List<int>();
            wallChanceToZag = new List<float>();
            wallChanceToZig = new List<float>();
            wallType = new List<string>();
            wallTypeBottom = new List<string>();
            specialSpawns = new List<string>();
            borderTheseTiles = new Dictionary<string, string>();
            triggers = new List<string>();
            mandatoryCenterPieces = new Dictionary<string, List<string>>();
            mandatorySetPieces = new Dictionary<string, List<string>>();
        }

        public LevelData(Dictionary<string, string> v)
        {
            // Collections are created before v is applied, so createObjectFromDict works on empty
            // lists and dictionaries rather than null ones.
            setPieces = new List<string>();
            setPiecesChanceToReroll = new List<Formula>();
            
            centerPieces = new List<string>();
            centerPiecesChanceToReroll = new List<Formula>();
            guaranteedSetPieces = new List<string>();

            spawnItems_onWall = new List<string>();
            spawnItems_nearWall = new List<string>();
            spawnItems_nearCenter = new List<string>();
            spawnItems_onWall_chanceToReroll = new List<float>();
            spawnItems_nearWall_chanceToReroll = new List<float>();
            spawnItems_nearCenter_chanceToReroll = new List<float>();
            otherLevelData = new List<string>();
            otherLevelData_chance = new List<float>();
            otherLevelData_chance_deadEnd = new List<float>();
            minWallThickness = new List<int>();
            maxWallThickness = new List<int>();
            minWallFlatStretch = new List<int>();
            wallChanceToZag = new List<float>();
            wallChanceToZig = new List<float>();
            wallType = new List<string>();
            wallTypeBottom = new List<string>();
            specialSpawns = new List<string>();
            borderTheseTiles = new Dictionary<string, string>();
            triggers = new List<string>();
            mandatoryCenterPieces = new Dictionary<string, List<string>>();
            mandatorySetPieces = new Dictionary<string, List<string>>();

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Builds a variant of cloneFrom in three steps: scalars copied first, v applied over them,
        /// then empty wall and border settings filled from cloneFrom. Example: if cloneFrom has
        /// worldSizeX 4 and v sets worldSizeX to 6, the clone ends with 6, because the dictionary
        /// is applied after the copy.
        /// </summary>
        public LevelData(LevelData cloneFrom, Dictionary<string, string> v)
        {
            // Piece lists, spawn-item lists, other level data, special spawns and triggers start
            // empty and are never taken from cloneFrom.
            setPieces = new List<string>();
            setPiecesChanceToReroll = new List<Formula>();
            centerPieces = new List<string>();
            centerPiecesChanceToReroll = new List<Formula>();
            guaranteedSetPieces = new List<string>();

            spawnItems_onWall = new List<string>();
            spawnItems_nearWall = new List<string>();
            spawnItems_nearCenter = new List<string>();
            spawnItems_onWall_chanceToReroll = new List<float>();
            spawnItems_nearWall_chanceToReroll = new List<float>();
            spawnItems_nearCenter_chanceToReroll = new List<float>();
            otherLevelData = new List<string>();
            otherLevelData_chance = new List<float>();
            otherLevelData_chance_deadEnd = new List<float>();
            specialSpawns = new List<string>();
            triggers = new List<string>();

            // Copies world size, zone size ranges, set pieces per room, center-piece chances,
            // default and exit tiles, exit shape, item spawn chances, centeredExits and three of
            // the betweenExits path settings.
            worldSizeX = cloneFrom.worldSizeX;
            worldSizeY = cloneFrom.worldSizeY;
            chanceOfForwardPath = cloneFrom.chanceOfForwardPath;
            pathSize_inner = cloneFrom.pathSize_inner;
            minZoneSizeX = cloneFrom.minZoneSizeX;
            maxZoneSizeX = cloneFrom.maxZoneSizeX;
            minZoneSizeY = cloneFrom.minZoneSizeY;
            maxZoneSizeY = cloneFrom.maxZoneSizeY;
            minSetPiecesPerRoom = cloneFrom.minSetPiecesPerRoom;
            maxSetPiecesPerRoom = cloneFrom.maxSetPiecesPerRoom;
            centerPieceChance_normal = cloneFrom.centerPieceChance_normal;
            centerPieceChance_deadEnd = cloneFrom.centerPieceChance_deadEnd;
            centerPieceChance_1stRoom = cloneFrom.centerPieceChance_1stRoom;
            defaultTile = cloneFrom.defaultTile;
            wallType_exit = cloneFrom.wallType_exit;
            wallTypeBottom_exit = cloneFrom.wallTypeBottom_exit;
            defaultTile_exit = cloneFrom.defaultTile_exit;
            minExitWidth = cloneFrom.minExitWidth;
            maxExitWidth = cloneFrom.maxExitWidth;
            exitCurveAverageDepth = cloneFrom.exitCurveAverageDepth;
            exitCurveVariation = cloneFrom.exitCurveVariation;
            exitExtendInwardDistMod = cloneFrom.exitExtendInwardDistMod;
            spawnItems_onWall_chance = cloneFrom.spawnItems_onWall_chance;
            spawnItems_nearWall_chance = cloneFrom.spawnItems_nearWall_chance;
            spawnItems_nearCenter_chance = cloneFrom.spawnItems_nearCenter_chance;
            centeredExits = cloneFrom.centeredExits;

            carvePath_betweenExits_terrainTypeID = cloneFrom.carvePath_betweenExits_terrainTypeID;
            carvePath_betweenExits_straight_minLength = cloneFrom.carvePath_betweenExits_straight_minLength;
            carvePath_betweenExits_turn_minLength = cloneFrom.carvePath_betweenExits_turn_minLength;
            carvePath_betweenExits_chanceToTurn = cloneFrom.carvePath_betweenExits_chanceToTurn;

            // These start empty so the Count checks after v is applied can tell whether v supplied
            // them; an empty collection means fall back to cloneFrom.
            minWallThickness = new List<int>();
            maxWallThickness = new List<int>();
            minWallFlatStretch = new List<int>();
            wallChanceToZag = new List<float>();
            wallChanceToZig = new List<float>();
            wallType = new List<string>();
            wallTypeBottom = new List<string>();//just incase in special circumstance that this is unneeded
            borderTheseTiles = new Dictionary<string, string>();
            mandatoryCenterPieces = new Dictionary<string, List<string>>();
            mandatorySetPieces = new Dictionary<string, List<string>>();

            // Runs after the scalar copy, so anything v sets replaces the copied value.
            DataManager.createObjectFromDict(this, v);

            // These assignments share cloneFrom's list objects rather than copying them, so adding
            // to a fallen-back list on the clone also changes it on cloneFrom, and the reverse.
            if (wallType.Count == 0) wallType = cloneFrom.wallType;
            if (wallTypeBottom.Count == 0) wallTypeBottom = cloneFrom.wallTypeBottom;
            if (minWallThickness.Count == 0) minWallThickness = cloneFrom.minWallThickness;
            if (maxWallThickness.Count == 0) maxWallThickness = cloneFrom.maxWallThickness;
            if (minWallFlatStretch.Count == 0) minWallFlatStretch = cloneFrom.minWallFlatStretch;
            if (wallChanceToZig.Count == 0) wallChanceToZig = cloneFrom.wallChanceToZig;
            if (wallChanceToZag.Count == 0) wallChanceToZag = cloneFrom.wallChanceToZag;
            // Unlike the lists above, borderTheseTiles gets a new Dictionary holding the parent's
            // entries, so later edits to either object's map stay separate.
            if (borderTheseTiles.Keys.Count == 0) borderTheseTiles = new Dictionary<string, string>(cloneFrom.borderTheseTiles);
            
        }
    }
}
