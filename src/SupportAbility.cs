/*
 * Defines a data-driven support ability: its tooltip and icon text, the reactions, effects and
 * per-frame fx it carries, the abilities it replaces, and its XP costs. It is built from an ID,
 * from a dictionary through DataManager.createObjectFromDict, or as a clone of another ability
 * with dictionary overrides. getNextRankXPCost prices unlocking with a Formula and each later rank
 * with a linear formula.
 */
using System.Collections.Generic;

namespace Tactics
{
    public class SupportAbility
    {
        public string ID;
        public string name;
        public string tooltip = "";
        public string rankUpTooltip = "";

        public string tooltipIcons = "";
        public string tooltipTopRight = "";
        public string icon = "icon_default";

        public Formula XPCostUnlock;

        public int XPCostRankUp = 0, XPCostRankUpIncrement = 0;
        public float XPCostRankUpMultiplier = 1;
        public int maxRank = 1;

        public List<ElementReaction> reactions;
        public List<ActorValueEffect> effects;
        public List<string> fxEvery4Frames;

        public List<string> supportAbilsToReplace;
        public bool canBeGivenToAI = true;
        public bool emitFxWhileMoving = true;

        public SupportAbility(string ID)
        {
            this.ID = ID;

            XPCostUnlock = new Formula(0);
            reactions = new List<ElementReaction>();
            effects = new List<ActorValueEffect>();
            fxEvery4Frames = new List<string>();
            supportAbilsToReplace = new List<string>();
        }


        public SupportAbility(Dictionary<string, string> v)
        {
            XPCostUnlock = new Formula(0);
            reactions = new List<ElementReaction>();
            effects = new List<ActorValueEffect>();
            fxEvery4Frames = new List<string>();
            supportAbilsToReplace = new List<string>();

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// After DataManager.clone, reactions and effects are recreated as new lists, so changes to
        /// their membership on this ability leave cloneFrom's lists unchanged.
        /// </summary>
        public SupportAbility(SupportAbility cloneFrom, Dictionary<string, string> v)
        {
            XPCostUnlock = new Formula(0);
            reactions = new List<ElementReaction>(cloneFrom.reactions);
            effects = new List<ActorValueEffect>(cloneFrom.effects);
            fxEvery4Frames = new List<string>(cloneFrom.fxEvery4Frames);
            supportAbilsToReplace = new List<string>(cloneFrom.supportAbilsToReplace);

            DataManager.clone(this, cloneFrom);
            reactions = new List<ElementReaction>(cloneFrom.reactions); //rebuild references
            effects = new List<ActorValueEffect>(cloneFrom.effects); //rebuild references
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Rank 0 evaluates XPCostUnlock with the actor as both arguments. Later ranks cost
        /// XPCostRankUp + (rank - 1) * multiplier * increment, truncated. Example: 200, increment
        /// 100 and multiplier 1.5 cost 200 at rank 1 and 200 + 300 = 500 at rank 3.
        /// </summary>
        public int getNextRankXPCost(Actor actor, int currentRank)
        {
            if (currentRank == 0)
                return (int)XPCostUnlock.calculate(actor, actor, currentRank);
            else
                return XPCostRankUp + (int)((currentRank - 1) * XPCostRankUpMultiplier * XPCostRankUpIncrement);
        }
    }
}
