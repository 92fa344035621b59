using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Tactics
{
	public class Action
	{
        /// <summary>
        /// Friendly for mod authors.
        /// </summary>
        public enum specialProperty
        {
            requiresCasting,
            requiresCharging,
            cancelChargingOnMove, // Charging ends immediately after the caster moves or is moved.
            repositionOnMove, // Move with the caster if it moves. (Unless neverRepositionOnMove is true.)
            neverRepositionOnMove, // The action does not move with the caster.
            delayMovement01, // The movement visuals delay 0.1 seconds.
            delayMovement05, // The movement visuals delay 0.5 seconds.
            slowMovement,
            fastMovement,
            instantMovement,
            moveCasterTowardTarget, // Regardless of what the movement priorities say.
            swapCasterWithTarget,
            swapCasterWithTarget_delay,
            moveCasterNextToTarget, // Regardless of what the movement priorities say.
            moveCasterNextToTowardTarget, // Regardless of what the movement priorities say.
            moveCasterToTarget, // Regardless of what the movement priorities say.
            walkCasterToTarget,
            swapTargetWithTarget, // The two target tiles are swapped immediately, with no movement effects.
            moveCasterPastTarget, // Regardless of what the movement priorities say.
            moveCasterPastTargetOrTowards, // Regardless of what the movement priorities say.
            redoMovementAnalysis,
            swapTargetWithTarget_movement, // The two target tiles are swapped after the swapping actors have done movement as a result of the swap.
            movementIsNotIntangible,
            casterTurnAround,
            requiresAmmo,
            throwWeapon,
            usableEvenWhenCantAct,
            usableEvenWhenReacting,
            usableEvenWhenYourTurn,
            usableEvenUnderZoneActRestrictions,
            notUsableOnYourTurn,
            cantUseInTravel,
            cantUseInCombat,
            autocastInTravel,
            autocastInCombat,
            startBattleOnCooldown,
            dontLookAtTarget,
            treatOriginRotAsDirectionFromCasterToTarget,
            lookAtAttacker, // If reacting to an attack, this action causes the caster to look in the direction of the attacker.
            lookAwayFromAttacker, // If reacting to an attack, this action causes the caster to look in the opposite direction of the attacker.
            lookAtAttackerIfWithin1,
            attractEnemyAttentionInCombat, // Enemies will count this action as themselves doing a negative action (i.e. get angry at the caster). Do not put this on actions with negative effects, because those do it automatically.
            hideOnTurnOrder, // Do not show in turn order UI.
            cameraLookAtActionInCombat,
            limitRemoteBombsTo5InTravelMode,
            removeCaster,
            removeCaster_XP,
            whenRemovingCaster_dropEnemyLoot,
            whenRemovingCaster_dontPlayFX,
            removeItem,
            usableWithoutACaster, // This action can be used in combat if all crew are knocked out.
            cantUseWithoutCrew, // This action can't be used if there are no living crew members at all.
            moveEvenWhenNotExecuteAfterCast,
            doesNotCancelOtherSpells,
            doesNotConsumeCombatAction, // otherwise some other ability can't be used this turn
            endCombatTurn,
            dontDelayOtherActions,
            canReactMultipleTimesPerTurn,
            ignoreItemToUse,
            alwaysAssignItemToUse,
            hideEvaluateWindow,
            showConfirmOptionAlways,
            doNotShowConfirmOption,
            cantUseWithoutSelectingGreenTile,
            castWhenActorEntersTile,
            onlyCastWhenEnemyEntersTile,
            onlyCastWhenAllyEntersTile,
            onlyApplyBuffsToFirstTarget, // Debuffs still apply to all targets. The idea here is you can use AoEs to target two different things (first priority target and everything else in the AoE).
            redoAITCAnalysisAfterFirstTarget,
            onlyAffectFirstTarget, // Debuffs and buffs do not affect anything but the first target.
            useFirstTargetToSecondTargetAsOrigin, // Has two target tiles instead of 1. Origin is the first tile instead of the caster.
            applyBuffsAtDelay0, // Normally buffs are delayed a little longer.
            recalcActionAoEFromEachTarget, // Use with no caster AoE (default) to get a new AoE for each target (the action goes through the step sequence once for each target)
            targetRandomTileFromActionAoEWhenReacting,
            doNotApplyActionUsedToItemUsed,
            FXOnTargetUsesPreviousTargetAsOrigin,
            FXOnTargetDoesntShowIfOriginIsCaster
        }
        public string ID = "";// needed for indexing
        public string name = "";

        public string icon = "";
        public string tooltip = "";
        public string rankUpTooltip = "";
        /// <summary>
        /// Should be movement, some sort of number, <nMP> or <nTime>, and stuff like that. Can use macros, Deduction, and language codes.
        /// </summary>
        public string tooltipIcons = "";
        /// <summary>
        /// Attached to top-right of popup window as the window is being created.
        /// </summary>
        public string tooltipTopRight = "";
        public string icon_pR = "";
        public string icon_pG = "";
        public string icon_pB = "";

        public AreaOfEffect aoe;
        /// <summary>
        /// How long does the ability take to use?
        /// </summary>
        public Formula chargeTime = new Formula(0f);
        public Formula mpCost = new Formula(0f);
        public Formula cooldown = new Formula(0f);
        public List<ActorValueAffecter> avAffecters;
        public int primaryAvNum = 0; // an index usually
        public List<string> appendToCasterAnimation = null;
        public List<Formula> appendToCasterAnimation_fReq = null;
        /// <summary>
        /// An animation resource name. Use "weapon" for the favoredHand's weapon animation, or "weapon2" for the off hand's animation.
        /// </summary>
        public string casterAnimation = "";
        public bool casterAnimationDependsOnWeaponHand = false;
        public bool casterAnimationDependsOnFacingRot = false;
        public float casterAnimationSpeed = 1f;
        public int casterAnimationLoops = 0;
        public List<string> FXOnCaster;
        public List<string> FXOnTarget;
        public List<string> FXOnCasterColor;
        public List<string> FXOnTargetColor;
        public List<float> FXOnCasterTime;
        public List<float> FXOnTargetTime;
        public bool FXChangesWithWeaponHand = false;
        public int minDistanceBetweenTargets = 0;
        public int maxDistanceBetweenTargets = 0;

        public float AIRatingBias = 0f;
        public float AIRatingBias_rand = 0f;
        public float AIRatingMult = 1f;
        /// <summary>
        /// When stating this action's target tiles, the target AoE's rating is multiplied by this number based on whether enemies will be pushed or moved into this action's AoE.
        /// </summary>
        public float AICaresAboutMovingIntoMult = 1f;
        public bool ignoredByDumbAI = false;
        public bool autolearnedByAI = false;
        /// <summary>
        /// Used by "condition usableActionCount", "targetingType hasHarmfulAction", and predictions about how likely a reaction to "enemyMovedInto C" or similar that targets all possibilities will be to hit an Actor.
        /// </summary>
        public bool harmful = true;
        public bool attractAttention = true;
        /// <summary>
        /// Normally, this should be true. If you want to prevent rounding, set this to false.
        /// </summary>
        public bool roundFacingTo90 = true;
        public bool applyWeaponBuffs = false;
        public bool canBeEchoCast = false;
        public Element requiredWeaponElement = Element.none;
        public bool checkOffhandRequirement = false;
        public List<Element> applyElementBuff;
        public List<Element> applyElementBuff_offhandOnly;
        /// <summary>
        /// Friendly for mod authors.
        /// </summary>
        public List<specialProperty> special;

        public List<Formula> XPCost;
        public int XPCostUnlock = 0;
        public int XPCostRankUp = 0;
        public int XPCostRankUpIncrement = 0;
        public int maxRank = 0;
        public int canExceedMaxRankBy = 0;

        /// <summary>
        /// The requirement needed to use this ability and do the "usable" flash.
        /// </summary>
        public Formula fReq = new Formula("1");
        /// <summary>
        /// Displayed when the player tries to confirm instantEvaluate in target_select mode. Can use deduction, macros.
        /// </summary>
        public string fReq_failedText = "CAN'T USE";
        public Formula numTargets = new Formula("1"); // used for targeting type area_empty, area_inc/exculsive, and not for much else.
        public bool canHaveAbilityTablet = true;
        public List<string> queueAnotherAction;
        public List<Formula> fReq_queueAnotherAction;

        public Dictionary<string, string> setItemType_drawSprite;


		public Action (string ID, AreaOfEffect aoe, ActorValueAffecter avAffecter, string casterAnimation = "", float chargeTime = 0f, int XPCostUnlockInitial = -1, int XPCostRankUpInitial = -1, int XPCostRankUpIncrement = -1)
		{
			this.ID = ID;
            this.icon = "icon_default";

			this.aoe = aoe;

			avAffecters = new List<ActorValueAffecter> ();
			avAffecters.Add (avAffecter);

            this.casterAnimation = casterAnimation;

            this.chargeTime = new Formula(chargeTime);

            XPCostUnlock = XPCostUnlockInitial;
            XPCostRankUp = XPCostRankUpInitial;
            this.XPCostRankUpIncrement = XPCostRankUpIncrement;
            this.XPCost = new List<Formula>();

            this.FXOnCaster = new List<string>();
            this.FXOnTarget = new List<string>();
            this.FXOnCasterColor = new List<string>();
            this.FXOnTargetColor = new List<string>();
            this.FXOnCasterTime = new List<float>();
            this.FXOnTargetTime = new List<float>();

            this.special = new List<specialProperty>();
            this.setItemType_drawSprite = new Dictionary<string, string>();
            this.applyElementBuff = new List<Element>();
            this.applyElementBuff_offhandOnly = new List<Element>();
            this.queueAnotherAction = new List<string>();
            this.fReq_queueAnotherAction = new List<Formula>();
            this.appendToCasterAnimation = new List<string>();
            this.appendToCasterAnimation_fReq = new List<Formula>();

            // ctor2 must run last so the padding sees the final FX lists.
            ctor2();
		}

        public Action(string ID, AreaOfEffect aoe, List<ActorValueAffecter> avAffecters, string casterAnimation = "", float chargeTime = 0f, int XPCostUnlockInitial = -1, int XPCostRankUpInitial = -1, int XPCostRankUpIncrement = -1)
		{
			this.ID = ID;
            this.icon = "icon_default";

			this.aoe = aoe;

			// This list is stored by reference, so the caller's list and this action's list are
			// the same object.
			this.avAffecters = avAffecters;

            this.casterAnimation = casterAnimation;

            this.chargeTime = new Formula(chargeTime);

            XPCostUnlock = XPCostUnlockInitial;
            XPCostRankUp = XPCostRankUpInitial;
            this.XPCostRankUpIncrement = XPCostRankUpIncrement;
            this.XPCost = new List<Formula>();

            this.special = new List<specialProperty>();

            FXOnCaster = new List<string>();
            FXOnTarget = new List<string>();
            FXOnCasterColor = new List<string>();
            FXOnTargetColor = new List<string>();
            FXOnCasterTime = new List<float>();
            FXOnTargetTime = new List<float>();

            this.setItemType_drawSprite = new Dictionary<string, string>();
            this.applyElementBuff = new List<Element>();
            this.applyElementBuff_offhandOnly = new List<Element>();
            this.queueAnotherAction = new List<string>();
            this.fReq_queueAnotherAction = new List<Formula>();
            this.appendToCasterAnimation = new List<string>();
            this.appendToCasterAnimation_fReq = new List<Formula>();

            ctor2();
		}

        /// <summary>
        /// Gets initialized from data imported from CSV files.
        /// </summary>
        public Action(Dictionary<string, string> v)
        {
            avAffecters = new List<ActorValueAffecter>();
            FXOnCaster = new List<string>();
            FXOnTarget = new List<string>();
            FXOnCasterColor = new List<string>();
            FXOnTargetColor = new List<string>();
            FXOnCasterTime = new List<float>();
            FXOnTargetTime = new List<float>();
            this.applyElementBuff = new List<Element>();
            this.applyElementBuff_offhandOnly = new List<Element>();
            special = new List<specialProperty>();
            this.setItemType_drawSprite = new Dictionary<string, string>();
            XPCost = new List<Formula>();
            this.queueAnotherAction = new List<string>();
            this.fReq_queueAnotherAction = new List<Formula>();
            this.appendToCasterAnimation = new List<string>();
            this.appendToCasterAnimation_fReq = new List<Formula>();

            // The collections are created before createObjectFromDict so the table loader can fill
            // them. ctor2 then pads the FX lists to whatever the data supplied.
            DataManager.createObjectFromDict(this, v);
            ctor2();
        }

        public Action(Action cloneFrom, Dictionary<string, string> v)
        {
            // The lists are copied so that edits on the clone do not change the source Action. The
            // Formula objects inside are still shared, apart from the single formulas rebuilt from
            // formulaString below.
            this.avAffecters = new List<ActorValueAffecter>(cloneFrom.avAffecters);
            FXOnCaster = new List<string>(cloneFrom.FXOnCaster);
            FXOnTarget = new List<string>(cloneFrom.FXOnTarget);
            FXOnCasterColor = new List<string>(cloneFrom.FXOnCasterColor);
            FXOnTargetColor = new List<string>(cloneFrom.FXOnTargetColor);
            FXOnCasterTime = new List<float>(cloneFrom.FXOnCasterTime);
            FXOnTargetTime = new List<float>(cloneFrom.FXOnTargetTime);
            this.applyElementBuff = new List<Element>(cloneFrom.applyElementBuff);
            this.applyElementBuff_offhandOnly = new List<Element>(cloneFrom.applyElementBuff_offhandOnly);
            this.special = new List<specialProperty>(cloneFrom.special);
            this.setItemType_drawSprite = new Dictionary<string, string>(cloneFrom.setItemType_drawSprite);
            this.XPCost = new List<Formula>(cloneFrom.XPCost);

            ID = cloneFrom.ID;
            name = cloneFrom.name;
            icon = cloneFrom.icon;
            tooltip = cloneFrom.tooltip;
            rankUpTooltip = cloneFrom.rankUpTooltip;
            tooltipIcons = cloneFrom.tooltipIcons;
            tooltipTopRight = cloneFrom.tooltipTopRight;
            icon_pR = cloneFrom.icon_pR;
            icon_pG = cloneFrom.icon_pG;
            icon_pB = cloneFrom.icon_pB;
            XPCostUnlock = cloneFrom.XPCostUnlock;
            XPCostRankUp = cloneFrom.XPCostRankUp;
            XPCostRankUpIncrement = cloneFrom.XPCostRankUpIncrement;
            chargeTime = new Formula(cloneFrom.chargeTime.formulaString);
            mpCost = new Formula(cloneFrom.mpCost.formulaString);
            cooldown = new Formula(cloneFrom.cooldown.formulaString);
            primaryAvNum = cloneFrom.primaryAvNum;
            maxRank = cloneFrom.maxRank;
            canExceedMaxRankBy = cloneFrom.canExceedMaxRankBy;
            fReq = new Formula(cloneFrom.fReq.formulaString);
            fReq_queueAnotherAction = new List<Formula>(cloneFrom.fReq_queueAnotherAction);
            appendToCasterAnimation = new List<string>(cloneFrom.appendToCasterAnimation);
            appendToCasterAnimation_fReq = new List<Formula>(cloneFrom.appendToCasterAnimation_fReq);
            numTargets = new Formula(cloneFrom.numTargets.formulaString);
            minDistanceBetweenTargets = cloneFrom.minDistanceBetweenTargets;
            maxDistanceBetweenTargets = cloneFrom.maxDistanceBetweenTargets;
            FXChangesWithWeaponHand = cloneFrom.FXChangesWithWeaponHand;
            AIRatingBias = cloneFrom.AIRatingBias;
            AIRatingBias_rand = cloneFrom.AIRatingBias_rand;
            AIRatingMult = cloneFrom.AIRatingMult;
            AICaresAboutMovingIntoMult = cloneFrom.AICaresAboutMovingIntoMult;
            autolearnedByAI = cloneFrom.autolearnedByAI;
            harmful = cloneFrom.harmful;
            attractAttention = cloneFrom.attractAttention;
            roundFacingTo90 = cloneFrom.roundFacingTo90;
            applyWeaponBuffs = cloneFrom.applyWeaponBuffs;
            requiredWeaponElement = cloneFrom.requiredWeaponElement;
            checkOffhandRequirement = cloneFrom.checkOffhandRequirement;

            // The AoE is deep-copied because per-instance changes to it would otherwise reach the
            // source action.
            aoe = new AreaOfEffect(cloneFrom.aoe);
            queueAnotherAction = new List<string>(cloneFrom.queueAnotherAction);

            casterAnimation = cloneFrom.casterAnimation;
            casterAnimationDependsOnWeaponHand = cloneFrom.casterAnimationDependsOnWeaponHand;
            casterAnimationDependsOnFacingRot = cloneFrom.casterAnimationDependsOnFacingRot;
            casterAnimationSpeed = cloneFrom.casterAnimationSpeed;
            casterAnimationLoops = cloneFrom.casterAnimationLoops;

            // Values in v override the cloned fields. Fields not copied above, such as name-only
            // flags like canBeEchoCast or setItemType entries, keep their defaults unless v sets
            // them.
            DataManager.createObjectFromDict(this, v);
            ctor2();
        }

        void ctor2()
        {
            while (FXOnCaster.Count > FXOnCasterColor.Count) FXOnCasterColor.Add("White");
            while (FXOnTarget.Count > FXOnTargetColor.Count) FXOnTargetColor.Add("White");
            while (FXOnCaster.Count > FXOnCasterTime.Count) FXOnCasterTime.Add(-1);
            while (FXOnTarget.Count > FXOnTargetTime.Count) FXOnTargetTime.Add(-1);
            // Iterates a copy because the loop adds keys to setItemType_drawSprite, and changing a
            // Dictionary while enumerating its own Keys throws InvalidOperationException.
            Dictionary<string, string> clone = new Dictionary<string, string>(setItemType_drawSprite);
            foreach (string elementStr in clone.Keys)
            {
                Element e = Element.none;
                // A key that parses as an Element is spread to every item type that has a reaction
                // to that element. An item type ID already present keeps its own entry, and keys
                // that are not element names are left as they are.
                if (Enum.TryParse(elementStr, out e))
                {
                    foreach (ItemType itemType in Data.itemTypes.Values)
                    {
                        if (itemType.getReactionTo(e) != null)
                            if (!setItemType_drawSprite.ContainsKey(itemType.ID)) setItemType_drawSprite.Add(itemType.ID, setItemType_drawSprite[elementStr]);
                    }
                }
            }
        }

        void loadFX(ref List<string> l, ref List<string> lColor, string vName, Dictionary<string, string> v)
        {
            // The plain key vName is read first, then vName1, vName2 and so on until the first
            // missing index. A colour key that is missing adds "" so the two lists stay
            // index-aligned.
            int i = 1;
            string oldvName = vName;
            string oldvNameColor = vName + "Color";
            if (v.ContainsKey(oldvName))
            {
                if (v.ContainsKey(oldvNameColor))
                {
                    l.Add(v[oldvName]);
                    lColor.Add(v[oldvNameColor]);
                }
                else
                {
                    l.Add(v[oldvName]);
                    lColor.Add("");
                }
            }
            oldvName += i.ToString();
            oldvNameColor += i.ToString();
            while (v.ContainsKey(oldvName))
            {
                if (v.ContainsKey(oldvNameColor))
                {
                    l.Add(v[oldvName]);
                    lColor.Add(v[oldvNameColor]);
                }
                else
                {
                    l.Add(v[oldvName]);
                    lColor.Add("");
                }
                i++;
                oldvName = vName + i.ToString();
                oldvNameColor = vName + "Color" + i.ToString();
            }
        }

        public int getNextRankXPCost(Actor actor, int currentRank)
        {
            // An explicit per-rank XPCost entry wins. Otherwise rank 0 costs XPCostUnlock and rank
            // r ≥ 1 costs XPCostRankUp + (r − 1) × XPCostRankUpIncrement. Example: RankUp 100 and
            // Increment 50 give rank 1 → 100 and rank 3 → 200.
            if (XPCost.Count > currentRank)
                return (int)XPCost[currentRank].calculate(actor, actor, currentRank, false, 0);
            else
            {
                // The constructors that take IDs default these three values to -1, so with no
                // XPCost list the result can come out negative.
                if (currentRank == 0) return XPCostUnlock;
                else return XPCostRankUp + (currentRank - 1) * XPCostRankUpIncrement;
            }
        }

        public bool checkForWeaponAvAffecter(bool includePsuedoWeaponAvAffecters = false, bool includeAlwaysAssignItemToUse = false)
        {
            if (includeAlwaysAssignItemToUse)
                if (special.Contains(Action.specialProperty.alwaysAssignItemToUse))
                    return true;
            foreach (ActorValueAffecter avAffecter in avAffecters)
            {
                if (avAffecter.weaponAvAffecter) return true;
                if (includePsuedoWeaponAvAffecters)
                {
                    // An affecter counts as a pseudo-weapon affecter when applyWeaponBuffs is set
                    // or its magnitude, duration or chance formula refers to "w:". This is checked
                    // only when magnitude is non-null, and duration and chance are then read
                    // without a null check.
                    if (avAffecter.magnitude != null)
                        if (applyWeaponBuffs || avAffecter.magnitude.formulaString.Contains("w:") || avAffecter.duration.formulaString.Contains("w:") || avAffecter.chance.formulaString.Contains("w:"))
                            return true;
                }
            }
            return false;
        }

        public bool ContainsActorValueAffecter(string actorValue)
        {
            foreach (ActorValueAffecter avAffecter in avAffecters)
            {
                if (avAffecter.actorValue == actorValue) return true;
            }
            return false;
        }

        public bool ContainsElement(Element element)
        {
            foreach (ActorValueAffecter avAffecter in avAffecters)
            {
                if (avAffecter.element.Contains(element)) return true;
            }
            return false;
        }

        public float getMaxPossibleEffectRangeForAI(Actor actor)
        {
            // A blind caster's range is capped at 1 unless the AoE ignores blindness, and then the
            // affecters' ranges are not added at all.
            if (actor.getActorValue(Data.avIndex_blind) > 0)
                if (!aoe.ignoreBlind)
                    return 1f;
            float maxRange = aoe.calculateMaxRange(actor.ID, ID);
            // A fractional range is replaced by twice its fractional part, so 2.5 becomes 1 and
            // 3.25 becomes 0.5. A whole range such as 3 is kept unchanged.
            if (maxRange % 1 > 0) maxRange = (maxRange % 1) * 2;
            // for CPU, purposefully only considers the longest part of the action, always centers it on the surface
            float surfaceRange = 0f;
            foreach (ActorValueAffecter avAffecter in avAffecters)
            {
                float currentRange = avAffecter.aoe.calculateMaxRange(actor.ID, ID);
                if (currentRange % 1 > 0) currentRange = (currentRange % 1) * 2;
                if (currentRange > surfaceRange)
                    surfaceRange = currentRange;
            }
            // The result is the targeting range plus the widest single affecter AoE, not the sum
            // of all the affecter AoEs.
            return maxRange + surfaceRange;
        }

        public bool canBeRepositionedByPushes()
        {
            // neverRepositionOnMove takes priority over both repositionOnMove and weapon
            // affecters.
            if (special.Contains(specialProperty.neverRepositionOnMove))
                return false;
            else if (checkForWeaponAvAffecter(true) || special.Contains(specialProperty.repositionOnMove))
                return true;
            return false;
        }

        public string getCasterAnimation(Actor caster, TileCoord targetTC, int favoredHandOverride = -1)
        {
            string anim = casterAnimation;
            if (caster != null)
            {
                // Only the first suffix whose requirement passes is appended. A suffix with no
                // matching fReq entry always passes.
                for (int i = 0; i < appendToCasterAnimation.Count; i++)
                {
                    if (appendToCasterAnimation_fReq.Count <= i || appendToCasterAnimation_fReq[i].calculate(caster, caster, caster.getActorValue(ID), false, 0, targetTC) > 0)
                    {
                        anim += appendToCasterAnimation[i];
                        break;
                    }
                }
                if (casterAnimationDependsOnWeaponHand)
                {
                    // The weapon-hand digit comes before the facing suffix, joined with "_" as in
                    // "anim0_2". Without a weapon hand, the rotation is appended directly.
                    int whToAssign = favoredHandOverride;
                    if (whToAssign == -1)
                    {
                        if (caster.favoredHand != -1)
                            anim += caster.favoredHand.ToString();
                        else
                            anim += "0";
                    }
                    else anim += favoredHandOverride.ToString();
                    if (casterAnimationDependsOnFacingRot)
                        anim += "_" + Data.getNearestRot(caster.facingRot).ToString();
                }
                else if (casterAnimationDependsOnFacingRot)
                    anim += Data.getNearestRot(caster.facingRot).ToString();
                // The "weapon" and "weapon2" substitutions are made only when nothing was
                // appended, because any suffix changes the string so that it no longer matches.
                if (anim == "weapon")
                    anim = caster.getWeaponAnimationName(false, targetTC);
                else if (anim == "weapon2")
                    anim = caster.getWeaponAnimationName(true, targetTC);
            }
            return anim;
        }

        public string getTooltipIcons(Actor caster = null)
        {
            return tooltipIcons + getIconsText(caster);
        }

        /// <summary>
        /// MP/TIME/etc MUST be at the END OF THE STRING.
        /// </summary>
        private string getIconsText(Actor caster)
        {
            string text = "";
            // Three spaces separate the authored icons from the generated MP and time icons. When
            // there are no authored icons, no separator is added.
            if (tooltipIcons != "") text += "   ";
            int rank = 0;
            if (caster != null)
                rank = (int)Math.Max(1, caster.getActorValue(ID, false));
            int mpCostValue = (int)mpCost.calculate(caster, null, rank);
            int chargeTimeValue = (int)chargeTime.calculate(caster, null, rank);
            if (mpCostValue > 0) text += "<icon=MP>" + mpCostValue.ToString();
            if (chargeTimeValue > 0)
            {
                if (mpCostValue > 0) text += "  ";
                // The charge time shows as an icon only, with no number.
                text += "<icon=actTime>";
            }
            if (caster != null)
            {
                if (canBeEchoCast)
                    if (caster.getActorValue("echoCast") > 0)
                        text += " <icon=canEchoCast>";
                if (applyElementBuff.Contains(Element.spellstrike))
                    if (caster.getActorValue("spellstrike") > 0)
                        text += " <icon=canSpellstrike>";
                if (applyElementBuff.Contains(Element.spellswarm))
                    if (caster.supportAbilities.Contains("c_spellswarm"))
                        text += " <icon=canSpellswarm>";
            }
            return text;
        }

        public string getOwnerActorClass()
        {
            string str = "";
            // If several classes list this action, the last one enumerated wins. An empty string
            // means no class owns it.
            foreach (ActorClass actorClass in Data.actorClasses.Values)
            {
                if (actorClass.actions.Contains(ID))
                    str = actorClass.ID;
            }
            return str;
        }

        public float getPotentialFXDuration(bool includeAnimation = false)
        {
            float max = 0;
            foreach (ActorValueAffecter avAffecter in avAffecters)
            {
                // Affecter durations are added together as if they play one after another. The
                // animation length only raises the total when it is longer.
                max += avAffecter.getPotentialFXDuration();
            }
            if (includeAnimation && casterAnimation != "")
            {
                if (casterAnimation == "weapon" || casterAnimation == "weapon2")
                    // placeholder:
                    max = Math.Max(max, Data.animations["c_attack"].duration / casterAnimationSpeed);
                else max = Math.Max(max, Data.animations[casterAnimation].duration / casterAnimationSpeed);
            }
            return max;
        }
    }

    public class ActionExecution
    {
        public Actor caster;
        public TileCoord origin;
        public Item itemToUse;
        public string action;
        public List<TileCoord> target;
        public bool applyVisuals;
        public bool stillNeedsToBeCast;
        public bool executeAfterCast;
        public string animationOverride;
        /// <summary>
        /// The value -360 is the default used by the origin-based list constructor. The other
        /// constructors leave it at 0.
        /// </summary>
        public float originRotation;
        public float rank;


        #region different loads
        /// <summary>
        /// Hopefully don't use this.
        /// </summary>
        public ActionExecution(TileCoord origin, string action, TileCoord target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "", float rank = 0)
        {
            this.target = new List<TileCoord>();
            caster = null;
            this.origin = origin;
            this.action = action;
            this.target.Add(target);
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            this.rank = rank;
        }
        /// <summary>
        /// Hopefully don't use this.
        /// </summary>
        public ActionExecution(TileCoord origin, string action, List<TileCoord> target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "", float originRotation = -360, float rank = 0)
        {
            this.target = new List<TileCoord>(target);
            caster = null;
            this.origin = origin;
            this.action = action;
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            this.originRotation = originRotation;
            this.rank = rank;
        }

        /// <summary>
        /// Any overloadings with Actor don't set origin to caster tile coord, because actions may move or swap the caster even if the execution of the action started where the caster was.
        /// </summary>
        public ActionExecution(Actor caster, string action, TileCoord target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "")
        {
            this.target = new List<TileCoord>();
            origin = null;
            this.action = action;
            assignCaster(caster);
            this.target.Add(target);
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            // The rank is read from the original caster, since assignCaster may have replaced
            // this.caster with a clone.
            rank = caster.getActorValue(action, false);
        }
        public ActionExecution(Actor caster, string action, List<TileCoord> target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "")
        {
            this.target = new List<TileCoord>(target);
            origin = null;
            this.action = action;
            assignCaster(caster);
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            rank = caster.getActorValue(action, false);
        }
        public ActionExecution(ref Item itemToUse, Actor caster, string action, TileCoord target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "")
        {
            this.action = action;
            this.target = new List<TileCoord>();
            // The item is assigned before assignCaster, and action is set before it, because
            // assignCaster looks up Data.actions[action]. An unknown action ID throws there.
            assignItemToUse(itemToUse);
            origin = null;
            this.caster = caster;
            assignCaster(caster);
            this.target.Add(target);
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            rank = caster.getActorValue(action, false);
        }
        /// <summary>
        /// This one is used when using items.
        /// </summary>
        public ActionExecution(ref Item itemToUse, Actor caster, string action, List<TileCoord> target, bool applyVisuals = true, bool cast = true, bool executeAfterCast = true, string animationOverride = "")
        {
            this.action = action;
            this.target = new List<TileCoord>();
            assignItemToUse(itemToUse);
            origin = null;
            assignCaster(caster);
            // Unlike the other list overload, this stores the caller's list itself rather than a
            // copy.
            this.target = target;
            this.applyVisuals = applyVisuals;
            this.stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            this.animationOverride = animationOverride;
            rank = caster.getActorValue(action, false);
        }

        public ActionExecution(ActionExecution cloneFrom, bool cast = true, bool executeAfterCast = true)
        {
            // A null origin stays null, meaning the execution works from the caster.
            if (cloneFrom.origin != null)
                origin = new TileCoord(cloneFrom.origin);
            action = cloneFrom.action;
            // The clone rebuilds its caster through assignCaster, so a live caster may become a
            // snapshot, and a snapshot is cloned again.
            if (cloneFrom.caster != null)
                assignCaster(cloneFrom.caster);
            target = new List<TileCoord>(cloneFrom.target);
            assignItemToUse(cloneFrom.itemToUse);
            applyVisuals = cloneFrom.applyVisuals;
            stillNeedsToBeCast = cast;
            this.executeAfterCast = executeAfterCast;
            animationOverride = cloneFrom.animationOverride;
            originRotation = cloneFrom.originRotation;
            rank = cloneFrom.rank;
        }
        #endregion
        /// <summary>
        /// This may assign a clone of the caster to this.caster if the action won't need to look up the caster while it's being used, because the caster might be removed from the character data list during the action (use case is battles but no emulated battles).
        /// </summary>
        public void assignCaster(Actor caster)
        {
            this.caster = caster;
            // Abilities that are not cast or charged get a snapshot of the caster, keeping the
            // original ID so that lookups by ID still resolve. Cast or charged abilities keep the
            // live actor so they track its later state. Boats always keep the live actor.
            if (!Data.actorTypes_array[caster.actorTypeIDnum].iAmABoat) // when boats invade, it screws things up
            {
                if (!Data.actions[action].special.Contains(Action.specialProperty.requiresCasting) && !Data.actions[action].special.Contains(Action.specialProperty.requiresCharging))
                {
                    this.caster = Actor.cloneActor(caster, caster.ID, false);
                    this.caster.ID = caster.ID; // so that if the caster escapes and stuff it still works
                }
            }
        }
        public void assignItemToUse(Item itemToUse)
        {
            this.itemToUse = itemToUse;
        }
	}
}
