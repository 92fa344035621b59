using Steamworks;
using System.Collections.Generic;
using System;

namespace Tactics {
    // Used to set up the base for an AoE ability. Basically, it describes the shape of an ability. Additional effects to be placed on the tiles or the actors contained in the aoe
    // are in a [possibly-instanced] aoeFunction, which is specified in an action in action.csv that references this AreaOfEffect

    public class AreaOfEffect {
        // Shape and selection tile properties
        public AoEShapeType shape;
        /// <summary>
        /// A -360 value in maxTurningRadius, turnPerMove or a rotation argument means "no fixed
        /// direction" here and in ActorValueEffect.
        /// </summary>
        public int minRange;
        public float maxRange; // max range of the actual AoE of this ability (but targeting range is action.targetMaxRange)
        public Formula maxRangeBonus;
        public string faction = "";
        public bool needsLoS, needsLoE;
        public bool canBypassElementRestriction = false;
        public Element restrictedToTerrainElement = Element.none;
        public bool airborne = false; // can target certain empty cells (3 above a normal target)
        public bool arc = false; // forbids targeting of edge (impenetrably tall but passable) empty cells when needsLoS is true
        public bool canSwim = false; // can target water
        public bool swimOnly = false; // can ONLY target water tiles (use build + canSwim for ground)
        public bool canFloatMidair = false; // can target empty space 1 elevation up (from a 2-high wall or something)
        public bool darkOnly = false; // may only target tiles that are unlit
        public int horizMax = 1; // maximum elevation change (far up or down), defaults to 1. (unused for manual aoes)
        public Formula maxRangeAddDistanceFromCasterMult; // Range will be extended for distance between AoE/LoE target and caster based on this. (0.5 makes every 2 extra tiles of distance give you an extra tiles of range)
        public bool maxRangeAddDistanceFromCaster = false;
        public bool bypassAll = false; // can target anything at all with LoS (good for aoes with no effect or for always hitting things >1 away)
        public bool occupyAll = false; // can target anything at all, all along a line, but not basically through walls (bypass at 0, occupy at 1
        public float maxMoveCostOccupiable = 99; // can't target things more than a certain elevation+distance (e.g. manual aoe is 1E+2D automatically)
        public float maxTurningRadius = -360; // Used when shape is 'arc' only. -360 means normal yawReq. (same as in CharacterParticle for entities' own movement)
        public float turnPerMove = -360; // How much does the aoe turn per each step along its path? In degrees. -360 means it can turn freely per tile (relative to maxTurningRadius)
		public float forcedRot = -1; // -1 = not in use / no forcing; use float.MaxValue to calculate from the actor's actual rotation.  rot to use for actor-based directional aoes (Push action / ZoneManager.getDirectionToTC) 
		public float coneAngle = 360; // Full angle for tiles covered by the 'cone' shape (360 = full circle basically - in which case it's kinda like a donut centered on the caster)
		public float coneAngle_exclude1 = 0; // If less than coneAngle, part of the cone closer to the caster will be ignored. Numbers relative to actor rotation like coneAngle
		public float coneAngle_exclude2 = 0; // This can be positive or negative, and you can also use exclude1 and exclude2 together.
		public float coneAngle_exclude1_offset = 0;
		public float coneAngle_exclude2_offset = 0;
		public bool coneAngle_exclude_canExcludeOrigin=true;
		public bool usesDirectionRotReqForAoEShape=false;
		public bool ignoreMovementCost = false;
		public bool ignoreBlind = false; // means that when calculating whether you need at least wispySight (light level 2) to be able to target the tile, simply using normal hasLOS (not making sure that your LOE is fine too) will return true; it basically ignores valclusions, and focuses on whether the tile being targeted is colored in clearly (light level 2).
		public bool ignoreCannotTarget = false;
		public bool furthestPossibleOnly = false;
		public bool reverseTileOrder=false; // reverses the order for the first AoE tile the selector will select as your cursor (in AreaOfEffectManager). By default, the first tile in the sorted list will be the one closest to the caster, but the order will be reversed if this is set to true (this won't matter much in practice, with needsLoS you can't normally select past tiles beyond blocking walls, but it might matter for some combination of needsLoS false with a weird maxRange bonus)
		public bool sortTileOrderByDistanceToOrigin=false; // orders the affected tiles in order of how close each one is to the tile being targeted. Not implemented for shape=manual.
		public Formula fReq; // this formula, evaluated for every targetable tile (not target/caster specific currently, and strange combinations may be needed to get it right), must be true to include the tile
		public bool inheritActionAoEProperties = false; // this action takes AoE properties from another action (using shape=manualAoELike and a separate aoeManual in the child action)
		
		// SELECTABILITY of tiles and actors related properties:
		public bool canSelectActors=true; // should be able to select even things that selecting neither allies nor enemies
		public bool canSelectAllies=true;
		public bool canSelectEnemies=true;
		public bool blockedByAllies=false;
		public bool blockedByEnemies=false;
		public bool canSelectStackedActors = true;
		public bool teleporting = false; // true if this is blinking (false if throwing)
		
        
        // special targeting method ("manual" aoe, defined in an aoeFunction)
        public bool aoeCasterAsOrigin = false;
        public TileCoord originOffset = TileCoord.Zero;


        public AreaOfEffect(bool needsLoS, bool needsLoE, float maxRange, int minRange = 0, 
            bool occupyAll = false, bool bypassAll = false, 
            bool canSwim = false, bool airborne = false, bool teleporting = false, bool canSelectActors = true,
            AoEShapeType shape = AoEShapeType.plus, int horizMax = 1, float coneAngle = 360) {
            this.shape = shape;
            this.needsLoS = needsLoS;
            this.needsLoE = needsLoE;
            this.minRange = minRange;
            this.maxRange = maxRange;
            this.bypassAll = bypassAll;
            this.occupyAll = occupyAll;
            this.canSelectActors = canSelectActors;
            this.canSwim = canSwim;
            this.airborne = airborne;
            this.teleporting = teleporting;
            this.coneAngle = coneAngle;
            this.horizMax = Math.Max(1, horizMax);
        }

        /// <summary>
        /// shape is read before the reflective fill; a missing or non-numeric shape falls back to
        /// plus.
        /// </summary>
        public AreaOfEffect(Dictionary<string, string> v) {
            int shapeInt = 0;
            if (v.ContainsKey("shape")) {
                if (int.TryParse(v["shape"], out shapeInt)) shape = (AoEShapeType)shapeInt;
                else shape = AoEShapeType.plus;
            } else shape = AoEShapeType.plus;
            DataManager.createObjectFromDict(this, v);
        }
		
		/// <summary>
		/// Copies the base AoE, then lays the dictionary on top, so only keys given in v change the
		/// inherited values. A non-numeric shape keeps the inherited shape.
		/// </summary>
		public AreaOfEffect(Dictionary<string, string> v, AreaOfEffect cloneFrom) {
			shape = cloneFrom.shape;
			needsLoS = cloneFrom.needsLoS;
			needsLoE = cloneFrom.needsLoE;
			minRange = cloneFrom.minRange;
			maxRange = cloneFrom.maxRange;
			// Formulas are rebuilt from their strings so clones never share a Formula instance.
			if (cloneFrom.maxRangeBonus != null) maxRangeBonus = new Formula(cloneFrom.maxRangeBonus.formulaString);
			bypassAll = cloneFrom.bypassAll;
			occupyAll = cloneFrom.occupyAll;
			forcedRot = cloneFrom.forcedRot;
			coneAngle = cloneFrom.coneAngle; coneAngle_exclude1 = cloneFrom.coneAngle_exclude1;
			coneAngle_exclude2 = cloneFrom.coneAngle_exclude2; coneAngle_exclude1_offset = cloneFrom.coneAngle_exclude1_offset; coneAngle_exclude2_offset = cloneFrom.coneAngle_exclude2_offset;
			arc = cloneFrom.arc; canSelectActors = cloneFrom.canSelectActors;
			canSelectAllies = cloneFrom.canSelectAllies; canSelectEnemies = cloneFrom.canSelectEnemies;
			canFloatMidair = cloneFrom.canFloatMidair; canSwim = cloneFrom.canSwim; swimOnly = cloneFrom.swimOnly;
			airborne = cloneFrom.airborne; teleporting = cloneFrom.teleporting; darkOnly = cloneFrom.darkOnly;
			maxMoveCostOccupiable = cloneFrom.maxMoveCostOccupiable; canBypassElementRestriction = cloneFrom.canBypassElementRestriction;
			// horizMax is kept at 1 or more by every constructor and merge.
			horizMax = Math.Max(1, cloneFrom.horizMax);  canSelectStackedActors = cloneFrom.canSelectStackedActors;
			maxTurningRadius = cloneFrom.maxTurningRadius; turnPerMove = cloneFrom.turnPerMove;
			ignoreCannotTarget = cloneFrom.ignoreCannotTarget;
			ignoreMovementCost = cloneFrom.ignoreMovementCost;
			ignoreBlind = cloneFrom.ignoreBlind;
			reverseTileOrder = cloneFrom.reverseTileOrder;
			faction = cloneFrom.faction;
			originOffset = new TileCoord(cloneFrom.originOffset);
			if (cloneFrom.fReq != null) fReq = new Formula(cloneFrom.fReq.formulaString);
			
			int shapeInt = 0;
            if (v.ContainsKey("shape")) {
                if (int.TryParse(v["shape"], out shapeInt)) shape = (AoEShapeType)shapeInt;
            }
            DataManager.createObjectFromDict(this, v);
		}
		/// <summary>
		/// The general clone runs first; the explicit copies after it give Formula fields their own
		/// instances.
		/// </summary>
		public AreaOfEffect(AreaOfEffect cloneFrom) {
			DataManager.clone<AreaOfEffect>(this,cloneFrom);
			
			shape = cloneFrom.shape;
			needsLoS = cloneFrom.needsLoS;
			needsLoE = cloneFrom.needsLoE;
			minRange = cloneFrom.minRange;
			maxRange = cloneFrom.maxRange;
			if (cloneFrom.maxRangeBonus != null) maxRangeBonus = new Formula(cloneFrom.maxRangeBonus.formulaString);
			bypassAll = cloneFrom.bypassAll;
			occupyAll = cloneFrom.occupyAll;
			forcedRot = cloneFrom.forcedRot;
			coneAngle = cloneFrom.coneAngle; coneAngle_exclude1 = cloneFrom.coneAngle_exclude1;
			coneAngle_exclude2 = cloneFrom.coneAngle_exclude2; coneAngle_exclude1_offset = cloneFrom.coneAngle_exclude1_offset; coneAngle_exclude2_offset = cloneFrom.coneAngle_exclude2_offset;
			arc = cloneFrom.arc; canSelectActors = cloneFrom.canSelectActors;
			canSelectAllies = cloneFrom.canSelectAllies; canSelectEnemies = cloneFrom.canSelectEnemies;
			canFloatMidair = cloneFrom.canFloatMidair; canSwim = cloneFrom.canSwim; swimOnly = cloneFrom.swimOnly;
			airborne = cloneFrom.airborne; teleporting = cloneFrom.teleporting; darkOnly = cloneFrom.darkOnly;
			maxMoveCostOccupiable = cloneFrom.maxMoveCostOccupiable; canBypassElementRestriction = cloneFrom.canBypassElementRestriction;
			horizMax = Math.Max(1, cloneFrom.horizMax);  canSelectStackedActors = cloneFrom.canSelectStackedActors;
			maxTurningRadius = cloneFrom.maxTurningRadius; turnPerMove = cloneFrom.turnPerMove;
			ignoreCannotTarget = cloneFrom.ignoreCannotTarget;
			ignoreMovementCost = cloneFrom.ignoreMovementCost;
			ignoreBlind = cloneFrom.ignoreBlind;
			reverseTileOrder = cloneFrom.reverseTileOrder;
			faction = cloneFrom.faction;
			if (cloneFrom.fReq != null) fReq = new Formula(cloneFrom.fReq.formulaString);
		}
		
		/// <summary>
		/// Overrides only the fields where cloneFrom differs from a default AoE built from empty
		/// data, so a value set back to its default can never overwrite this one. Formulas are
		/// copied whenever present. shape is not merged.
		/// </summary>
		public void cloneOverNonDefaultProperties(AreaOfEffect cloneFrom) { // in-place
			// The comparison base comes from the dictionary constructor, so its defaults include
			// shape plus, maxRange 0 and originOffset TileCoord.Zero.
			AreaOfEffect defaultAoE = new AreaOfEffect(new Dictionary<string,string>());
			if (cloneFrom.needsLoS != defaultAoE.needsLoS) needsLoS = cloneFrom.needsLoS;
			if (cloneFrom.needsLoE != defaultAoE.needsLoE) needsLoE = cloneFrom.needsLoE;
			if (cloneFrom.minRange != defaultAoE.minRange) minRange = cloneFrom.minRange;
			if (cloneFrom.maxRange != defaultAoE.maxRange) maxRange = cloneFrom.maxRange;
			if (cloneFrom.maxRangeBonus != null) maxRangeBonus = new Formula(cloneFrom.maxRangeBonus.formulaString);
			
			if (cloneFrom.aoeCasterAsOrigin != defaultAoE.aoeCasterAsOrigin) aoeCasterAsOrigin = cloneFrom.aoeCasterAsOrigin;
			// originOffset is copied into a new TileCoord so the two AoEs do not share one.
			if (cloneFrom.originOffset != defaultAoE.originOffset) originOffset = new TileCoord(cloneFrom.originOffset);
			if (cloneFrom.bypassAll != defaultAoE.bypassAll) bypassAll = cloneFrom.bypassAll;
			if (cloneFrom.occupyAll != defaultAoE.occupyAll) occupyAll = cloneFrom.occupyAll;
			
			if (cloneFrom.forcedRot != defaultAoE.forcedRot) forcedRot = cloneFrom.forcedRot;
			if (cloneFrom.coneAngle != defaultAoE.coneAngle) coneAngle = cloneFrom.coneAngle;
			if (cloneFrom.coneAngle_exclude1 != defaultAoE.coneAngle_exclude1) coneAngle_exclude1 = cloneFrom.coneAngle_exclude1;
			if (cloneFrom.coneAngle_exclude2 != defaultAoE.coneAngle_exclude2) coneAngle_exclude2 = cloneFrom.coneAngle_exclude2;
			if (cloneFrom.coneAngle_exclude1_offset != defaultAoE.coneAngle_exclude1_offset) coneAngle_exclude1_offset = cloneFrom.coneAngle_exclude1_offset;
			if (cloneFrom.coneAngle_exclude2_offset != defaultAoE.coneAngle_exclude2_offset) coneAngle_exclude2_offset = cloneFrom.coneAngle_exclude2_offset;
			if (cloneFrom.arc != defaultAoE.arc) arc = cloneFrom.arc; 
			if (cloneFrom.canSelectActors != defaultAoE.canSelectActors) canSelectActors = cloneFrom.canSelectActors;
			if (cloneFrom.canSelectAllies != defaultAoE.canSelectAllies) canSelectAllies = cloneFrom.canSelectAllies; 
			if (cloneFrom.canSelectEnemies != defaultAoE.canSelectEnemies) canSelectEnemies = cloneFrom.canSelectEnemies;
			if (cloneFrom.canFloatMidair != defaultAoE.canFloatMidair) canFloatMidair = cloneFrom.canFloatMidair; 
			if (cloneFrom.canSwim != defaultAoE.canSwim) canSwim = cloneFrom.canSwim;
			if (cloneFrom.swimOnly != defaultAoE.swimOnly) swimOnly = cloneFrom.swimOnly;
			if (cloneFrom.airborne != defaultAoE.airborne) airborne = cloneFrom.airborne; 
			if (cloneFrom.teleporting != defaultAoE.teleporting) teleporting = cloneFrom.teleporting; 
			if (cloneFrom.darkOnly != defaultAoE.darkOnly) darkOnly = cloneFrom.darkOnly;
			if (cloneFrom.maxMoveCostOccupiable != defaultAoE.maxMoveCostOccupiable) maxMoveCostOccupiable = cloneFrom.maxMoveCostOccupiable;
			if (cloneFrom.canBypassElementRestriction != defaultAoE.canBypassElementRestriction) canBypassElementRestriction = cloneFrom.canBypassElementRestriction;
			if (cloneFrom.horizMax != defaultAoE.horizMax) horizMax = Math.Max(1, cloneFrom.horizMax);
			if (cloneFrom.canSelectStackedActors != defaultAoE.canSelectStackedActors) canSelectStackedActors = cloneFrom.canSelectStackedActors;
			if (cloneFrom.maxTurningRadius != defaultAoE.maxTurningRadius) maxTurningRadius = cloneFrom.maxTurningRadius; 
			if (cloneFrom.turnPerMove != defaultAoE.turnPerMove) turnPerMove = cloneFrom.turnPerMove;
			if (cloneFrom.ignoreCannotTarget != defaultAoE.ignoreCannotTarget) ignoreCannotTarget = cloneFrom.ignoreCannotTarget;
			if (cloneFrom.ignoreMovementCost != defaultAoE.ignoreMovementCost) ignoreMovementCost = cloneFrom.ignoreMovementCost;
			if (cloneFrom.ignoreBlind != defaultAoE.ignoreBlind) ignoreBlind = cloneFrom.ignoreBlind;
			if (cloneFrom.reverseTileOrder != defaultAoE.reverseTileOrder) reverseTileOrder = cloneFrom.reverseTileOrder;
			if (cloneFrom.faction != defaultAoE.faction) faction = cloneFrom.faction;
			if (cloneFrom.fReq != null) fReq = new Formula(cloneFrom.fReq.formulaString);
		}
        
        /// <summary>
        /// Weapon-based shapes take the weapon AoE's own range and bonus first; this AoE's
        /// maxRangeBonus is then added on top using the actor's rank in the action.
        /// </summary>
        public float calculateMaxRange(string actorName, string action, int minRankOverride = 0) { // not static because it can depend on an action (indirectly)
			// this can be called when StateManager.I.actorInfo not yet assigned based on what is selected (e.g. StateManager.selectMove i think; SM.actorInfo will be set to player actor later in the method)
			// for what actor to use for formula calculation of aoe range.
		
			float thisMaxRange = maxRange;
			// The weapon branches use caster without a null check, so those shapes need an actor
			// that exists.
			Actor caster = ZoneManager.I.getActor(actorName, false, false, false, false);

			if (shape==AoEShapeType.useWeaponAoE) {
				AreaOfEffect aoe = caster.getWeaponAoE(Data.actions[action].requiredWeaponElement);
				thisMaxRange = aoe.maxRange;
				if (aoe.maxRangeBonus != null) thisMaxRange += aoe.maxRangeBonus.calculate(caster,caster,caster.getActorValue(action, true, false));
			} else if (shape==AoEShapeType.useWeaponAVAoE) {
				AreaOfEffect aoeAV = caster.getWeaponAVAoE(Data.actions[action].requiredWeaponElement);
				thisMaxRange = aoeAV.maxRange;
				if (aoeAV.maxRangeBonus != null) thisMaxRange += aoeAV.maxRangeBonus.calculate(caster,caster,caster.getActorValue(action, true, false));
			}
			
			if (maxRangeBonus != null && maxRangeBonus.formulaString != "") {
				int rank = 0;
				if (action != "" && caster != null) rank = (int)caster.getActorValue(action, false, false); // may not be usable for all actors, actually? e.g., a spell action that only picks out one somewhere in rank 0-8 for a wandering caster that hasn't learned the spell won't yet have access to the action used to calculate possible ranges when deciding on where to wander to cast in the first place 
				// Rank is never below minRankOverride, so an actor who has not learned the action
				// can still be given a range; for example rank 0 with override 3 uses 3.
				rank = Math.Max(rank, minRankOverride);
				return thisMaxRange + maxRangeBonus.calculate(caster, null, rank);
			}
			return thisMaxRange;
        }
        
    }
}
