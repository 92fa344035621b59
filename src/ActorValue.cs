/*
 * Describes one data-defined actor value: how it is labelled and drawn, its numeric limits and
 * default, the element reactions and effects tied to it, and the XP cost of ranking it up. An
 * instance is built in one of three ways: from explicit arguments, from a string dictionary
 * applied through DataManager.createObjectFromDict, or by cloning another value and then applying
 * dictionary overrides on top. getNextRankXPCost turns the XP fields into the cost of the next
 * rank, and getUpgradeTitleString builds the rank header shown for upgrades.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Tactics
{
    public class ActorValue
    {
        public string ID;
        public int IDnum = 0;

        public string name;
        public string icon; //This takes form {*spriteSheetID}{**frame}. For example, "19" would be spritesheet 1, frame 9.
        public string prefixIcon = "";
        public string description = "";

        public Color damageNumberColor_Positive;
        public Color damageNumberColor_Negative;

        public string tooltipTopRight = "";
        public string rankUpTooltip = "";
        public string bubbleIcon = ""; //This is the name of a bubble icon (see bubbleIcons.txt).  If left blank, no icon will display.  This usually is the same as 'icon', but can be different.
        public bool bubbleIconRank2 = false;
        public bool drawBubbleIconWhileMounted = true;
        public bool drawBubbleIconWhileIncapped = false;
        public bool drawBubbleIconWhileCurrentTurn = true;
        public bool drawDurationRemaining = false;
        public Color drawDurationRemainingTextColor = Color.White;

        public string paletteOverride = "";
        public string fxEvery4Frames = "";

        public List<ActorValueEffect> activeEffects;
        public List<ElementReaction> reactions;

        public int minimum = 0;
        public int maximum = 9999;
        public float defaultValue = 0;
        public int harmfulMagnitude = -1; //If the ActorValueEffect magnitude is this specific magnitude, it's considered harmful.  If it is any other magnitude, it's considered helpful.
        public bool magnitudeIsFormula = true;
        public bool skipActorTurn = false;

        public Formula fReq;

        public string animationOnHarmful = "pain";

        //Options
        public bool affectsActors = true;
        public bool canAffectIncapped = false;
        public bool showDamageNumbers = true;
        public bool showDamageNumbersMagnitude = true;
        public bool showDamageNumbersSign = false;
        public bool showDamageNumbersIcon = true;
        public bool showDamageNumbersElements = false;
        public bool showDamageNumbersIconInTooltips = true;
        public string onHitPaletteOverride = "";
        public float onHitPaletteOverrideDuration = 0.27f;
        public string onHitPaletteOverride_harmless = "";
        public float onHitPaletteOverrideDuration_harmless = 0.27f;
        public bool elementReactionModifiesDuration = false;
        public bool canBeRemovedByNonspecificAVEffectRemoval = true;
        public bool removedByNegativeMagnitude = false;
        public bool recordInActorData = true;
        public bool showEvaluationInfo = true;
        public bool allowDecimalValues = false;
        public bool percentage = false;
        public bool showAsUpgradeIcon = false;

        /// <summary>
        /// Inputs to getNextRankXPCost. An XPCostFloorToNearest of 0 turns off rounding down, and a
        /// maxXPCost of 0 or less turns off the cap.
        /// </summary>
        public float XPCostBase = 0, XPCostIncrement = 0, XPCostMultiplier = 1, XPCostFloorToNearest = 0, maxXPCost = 0;
        public float AIValue = 1, AIValueMod = 0;
        public bool AIAlwaysEvaluates = false;
        public string castActionOnDurationEnd = "";
        public string executeActionOnDurationEnd = "";

        public bool rankOrXPAV = false; //if true, this AV grows automatically, and displays as an XP bar.  When at max, it will rank up.  When all its XP-AVs are maxed, it's eligible to be upgraded.
        public bool AICanRankUp = true;

        public ActorValue(string ID, string name, string icon, string description = "", float defaultValue = 0, string prefixIcon = "")
        {
            this.ID = ID;
            this.name = name;
            this.icon = icon;
            this.prefixIcon = prefixIcon;
            this.description = description;

            this.defaultValue = defaultValue;
            damageNumberColor_Positive = Color.Black;
            damageNumberColor_Negative = Color.Black;
            reactions = new List<ElementReaction>();
            activeEffects = new List<ActorValueEffect>();
        }

        /// <summary>
        /// Every field gets a non-null default before the dictionary is applied, so keys missing
        /// from the data leave empty strings, black colors and empty lists rather than nulls.
        /// </summary>
        public ActorValue(Dictionary<string, string> v)
        {
            ID = "";
            name = "";
            icon = "";
            prefixIcon = "";
            description = "";

            damageNumberColor_Positive = Color.Black;
            damageNumberColor_Negative = Color.Black;
            reactions = new List<ElementReaction>();
            activeEffects = new List<ActorValueEffect>();

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// The two lists are recreated after cloning so that adding to or removing from this
        /// value's lists leaves cloneFrom's lists unchanged. The list copies still hold the same
        /// element objects as cloneFrom.
        /// </summary>
        public ActorValue(ActorValue cloneFrom, Dictionary<string, string> v)
        {
            DataManager.clone(this, cloneFrom);

            reactions = new List<ElementReaction>(cloneFrom.reactions); //rebuild references
            activeEffects = new List<ActorValueEffect>(cloneFrom.activeEffects); //rebuild references
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Rank 0 costs only the truncated base. A later rank costs (base + rank * increment) *
        /// multiplier^rank, which is then rounded down and capped. Example: base 100, increment 50,
        /// multiplier 1.5, floor 100, cap 300 at rank 2 gives 200 * 2.25 = 450, which rounds down
        /// to 400 and is then capped to 300.
        /// </summary>
        public int getNextRankXPCost(float currentRank)
        {
            if (currentRank == 0)
                return (int)XPCostBase;

            // The product is computed in double and truncated toward zero when it is cast to int.
            int cost = (int)((XPCostBase + currentRank * XPCostIncrement) * Math.Pow(XPCostMultiplier, currentRank));
            // The remainder is removed so the cost lands on a multiple of the floor step, for
            // example 450 % 100 = 50, which leaves 400.
            if (XPCostFloorToNearest != 0)
                cost -= (int)(cost % XPCostFloorToNearest);

            if (maxXPCost > 0)
                cost = (int)Math.Min(cost, maxXPCost);

            return cost;
        }

        /// <summary>
        /// The icon tag comes before the name. A rank numeral from Data.getRomanNumeral is added
        /// only when maximum exceeds 1, so single-rank values show just the icon and name.
        /// </summary>
        public string getUpgradeTitleString(int currentRank)
        {
            string containerHeader = "<icon_low=" + icon + ">" + name;
            if (maximum > 1)
                containerHeader += " " + Data.getRomanNumeral(currentRank);
            return containerHeader;
        }
    }
}
