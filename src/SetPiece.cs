/*
 * Describes a placeable piece and the rules for placing it: its size, whether it may overlap or
 * overwrite walls, distance ranges from walls, spawn increments, rotation and flipping, fixed
 * position percentages and a requirement formula fReq. It can be built in code with a zone name
 * and size, from a dictionary through DataManager.createObjectFromDict, or as a copy of another
 * SetPiece with a dictionary applied over it. ToString lists the settings as multi-line text.
 */
using System.Collections.Generic;

namespace Tactics
{
    public class SetPiece
    {
        public string ID;
        public string zoneName;

        /// <summary>
        /// Every constructor gives fReq a Formula before any dictionary is applied: "1" by default,
        /// or a new Formula built from the parent's formula string when cloning.
        /// </summary>
        public Formula fReq;

        public bool canOverlapWalls = false;
        public bool canOverwriteWallBtms = true;
        public bool canOverwriteWalls = false;

        public bool alwaysPlaceNoMatterWhat = false;

        public bool replaceItems = true;

        public int minDistFromXWalls = -99;
        public int maxDistFromXWalls = 99;
        public int minDistFromYWalls = -99;
        public int maxDistFromYWalls = 99;
        public int onlySpawnOnIncrementsX = -1;
        public int onlySpawnOnIncrementsY = -1;
        public bool onlyAssessMaxYDistFromTopWall = false;

        public bool canBeRotated = false;
        public bool canBeFlippedX = false;
        public bool canBeFlippedY = false;

        public int sizeX = 5;
        public int sizeY = 5;

        public bool useLevelDataTerrainTypes = false;

        public float setXPosPercent = -1;
        public float setYPosPercent = -1;

        public bool addSPAfterCarvingPaths = false;
        public bool usableInBuildMode = false;

        /// <summary>
        /// Sets only the zone name, the size and the default requirement; ID stays unset and every
        /// other field keeps its initializer.
        /// </summary>
        public SetPiece(string zoneName, int sizeX = 5, int sizeY = 5)
        {
            this.zoneName = zoneName;
            fReq = new Formula("1");
            this.sizeX = sizeX;
            this.sizeY = sizeY;
        }

        /// <summary>
        /// fReq is set before the dictionary call, so any fReq that call writes replaces the "1"
        /// default rather than being overwritten by it.
        /// </summary>
        public SetPiece(Dictionary<string, string> v)
        {
            fReq = new Formula("1");

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Copies every field, including ID and zoneName, and then applies v on top, so v only
        /// needs to hold the settings that differ from cloneFrom.
        /// </summary>
        public SetPiece(SetPiece cloneFrom, Dictionary<string, string> v)
        {
            ID = cloneFrom.ID;
            zoneName = cloneFrom.zoneName;
            canOverlapWalls = cloneFrom.canOverlapWalls;
            canOverwriteWallBtms = cloneFrom.canOverwriteWallBtms;
            canOverwriteWalls = cloneFrom.canOverwriteWalls;
            alwaysPlaceNoMatterWhat = cloneFrom.alwaysPlaceNoMatterWhat;
            replaceItems = cloneFrom.replaceItems;
            minDistFromXWalls = cloneFrom.minDistFromXWalls;
            maxDistFromXWalls = cloneFrom.maxDistFromXWalls;
            minDistFromYWalls = cloneFrom.minDistFromYWalls;
            maxDistFromYWalls = cloneFrom.maxDistFromYWalls;
            onlySpawnOnIncrementsX = cloneFrom.onlySpawnOnIncrementsX;
            onlySpawnOnIncrementsY = cloneFrom.onlySpawnOnIncrementsY;
            onlyAssessMaxYDistFromTopWall = cloneFrom.onlyAssessMaxYDistFromTopWall;
            canBeRotated = cloneFrom.canBeRotated;
            canBeFlippedX = cloneFrom.canBeFlippedX;
            canBeFlippedY = cloneFrom.canBeFlippedY;
            sizeX = cloneFrom.sizeX;
            sizeY = cloneFrom.sizeY;
            useLevelDataTerrainTypes = cloneFrom.useLevelDataTerrainTypes;
            setXPosPercent = cloneFrom.setXPosPercent;
            setYPosPercent = cloneFrom.setYPosPercent;
            addSPAfterCarvingPaths = cloneFrom.addSPAfterCarvingPaths;
            usableInBuildMode = cloneFrom.usableInBuildMode;

            // Builds a new Formula from the parent's string instead of assigning the parent's
            // object, so the clone and cloneFrom do not share one Formula instance.
            fReq = new Formula(cloneFrom.fReq.formulaString);

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Builds the text with repeated concatenation; each setting ends in "; " and paired values
        /// such as sizeX and sizeY share one line before the newline.
        /// </summary>
        public override string ToString()
        {
            string s = "[SetPiece] ";

            s += "ID=" + ID + "; \n";

            s += "zoneName=" + zoneName + "; \n";

            s += "sizeX=" + sizeX.ToString() + "; "; 
            s += "sizeY=" + sizeY.ToString() + "; \n";
            s += "canOverlapWalls=" + canOverlapWalls.ToString() + "; \n";
            s += "canOverwriteWallBtms=" + canOverwriteWallBtms.ToString() + "; \n";
            s += "canOverwriteWalls=" + canOverwriteWalls.ToString() + "; \n";
            s += "replaceItems=" + replaceItems.ToString() + "; \n";

            s += "minDistFromXWalls=" + minDistFromXWalls.ToString() + "; "; 
            s += "maxDistFromXWalls=" + maxDistFromXWalls.ToString() + "; \n";
            s += "minDistFromYWalls=" + minDistFromYWalls.ToString() + "; "; 
            s += "maxDistFromYWalls=" + maxDistFromYWalls.ToString() + "; \n";

            s += "onlySpawnOnIncrementsX=" + onlySpawnOnIncrementsX.ToString() + "; "; 
            s += "onlySpawnOnIncrementsY=" + onlySpawnOnIncrementsY.ToString() + "; \n";

            s += "onlyAssessMaxYDistFromTopWall=" + onlyAssessMaxYDistFromTopWall.ToString() + "; \n";
            s += "useLevelDataTerrainTypes=" + useLevelDataTerrainTypes.ToString() + "; \n";
            s += "alwaysPlaceNoMatterWhat=" + alwaysPlaceNoMatterWhat.ToString() + "; \n";
            s += "usableInBuildMode=" + usableInBuildMode.ToString() + "; \n";
            
            s += "setXPosPercent=" + setXPosPercent.ToString() + "; "; 
            s += "setYPosPercent=" + setYPosPercent.ToString() + "; \n";
            
            s += "fReq=" + fReq.formulaString + "; \n";
            s += "addSPAfterCarvingPaths=" + addSPAfterCarvingPaths.ToString() + "; \n";

            // The two extra newlines leave a blank line between successive dumps when several are
            // printed together.
            s += "\n";
            s += "\n";

            return s;
        }
    }
}
