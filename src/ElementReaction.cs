using Steamworks;
using System.Collections.Generic;
using System;

namespace Tactics {
    /// <summary>
    /// How an item or tile reacts to an element or an actor value: changing ID, running an action,
    /// spawning items, scaling damage or heal, or changing quantity.
    /// </summary>
    public class ElementReaction {
		public List<Element> applyElement; // the element of the element on the ground if this reaction deals damage somehow
		public List<Element> element; // element reacted to
		public List<string> actorValues; // an alternative: actorValue reacted to (add instead of multiply, e.g. pdef, for if every +heat applies +pdef)
		public List<string> fx; // clientside-only
		public List<string> spawnItem;
		public Formula fReq;
		public string newID = "";
        public string action = ""; // action to take based on this reaction: heal (will instead just change new item) or damage
        public float damageMultiplier = 1;
        public float healMultiplier = 1;
        public Formula damageMod =null;
        public Formula healMod = null;
        public int quantityMod = 0; // say you step on an item with .charge: you could do something like "delete one end it's quantityMod+", say you had two items but ate one and wanted one left, or ate all but 1
		public int quantitySetTo = -1;// as above, but sets it to a value instead, so in the above case you could say "this is quantitySetTo 1, and delete it if "
		public float aiRatingMod = 0; // used for if an actor with .banana tries to run from its target who is a dog using a goggles item to detect it, or thinks "my score is 5000 at this tile, but if I sit here taking fire from a dog for a few turns, my rating will drop by 10000, i better move away"
		public bool aiRatingModForHostilesOnly = false;
		public float delayUntilCanReactAgain = 0; // for instance on reaction for use near a ground item with charges,which would need to skip forward time somehow, whereas for a damage reaction, you'd only being able to take the damage every m turns
		public ElementReaction(Element element, string newID="", float damageMultiplier=1, float healMultiplier=1, string action = "", float aiRatingMod = 0) {
            this.element = new List<Element>();
			applyElement = new List<Element>();
			actorValues = new List<string>();
			fx = new List<string>();
			this.element.Add(element);
            this.damageMultiplier = damageMultiplier;
            this.healMultiplier = healMultiplier;
            this.newID = newID;
			spawnItem = new List<string>();
            this.action = action;
			this.aiRatingMod = aiRatingMod;
        }
       
        /// <summary>
        /// Reacting to an actor value matches any element; the value name is the real filter in
        /// checkMatch.
        /// </summary>
        public ElementReaction(string actorValue, string newID="", float damageMultiplier=1, float healMultiplier=1, string action = "", float aiRatingMod = 0) {
			element = new List<Element>();
			applyElement = new List<Element>();
			actorValues = new List<string>();
			fx = new List<string>();
			
			element.Add(Element.any);
			actorValues.Add(actorValue);
			
			this.damageMultiplier = damageMultiplier;
			this.healMultiplier = healMultiplier;
			this.newID = newID;
			spawnItem = new List<string>();
			this.action = action;
			this.aiRatingMod = aiRatingMod;
		}
		
		public ElementReaction(List<Element> elements,string newID=null, int damageMultiplier=1, int healMultiplier=1, string action = "")
        {
            element = elements;
			applyElement = new List<Element>();
			actorValues = new List<string>();
			fx = new List<string>();
            this.damageMultiplier = damageMultiplier;
            this.healMultiplier = healMultiplier;
            this.newID = newID;
			spawnItem = new List<string>();
			this.action = action;
        }

        /// <summary>
        /// The "actorValue" key is taken as an alias for actorValues. With no element given the
        /// reaction matches every element.
        /// </summary>
        public ElementReaction(Dictionary<string, string> v) {
            element = new List<Element>();
			applyElement = new List<Element>();
			actorValues = new List<string>();
			fx = new List<string>();
			spawnItem = new List<string>();
			DataManager.createObjectFromDict(this, v);
			DataManager.assignAliasFromDict(this,v,"actorValues","actorValue");
            if (element.Count == 0) element.Add(Element.any);
        }

        /// <summary>
        /// An empty element list counts as a match for any element.
        /// </summary>
        public bool checkMatch(Element el, string actorValue="", Actor caster=null, Actor target=null) {
			if (element.Contains(el) || element.Contains(Element.any) || element.Count==0) {
				// With no actorValues any value matches; an exact element match with an empty
				// actorValue also passes, so a bare element test is not blocked by value filters.
				if (actorValues.Count == 0 || actorValues.Contains(actorValue) || (element.Contains(el) && actorValue == "")) // if you step on a puddle, but we are testing for element and actorvalues that are the same as a goo tile, the matching will come out true since there are no actorvalues for the targetTile
					if (fReq == null || fReq.calculate(caster,target) > 0) // if this exists and is not passing for the relationship between those actors (or terrainType to caster), the reaction shouldn't happen
                        return true;
			}
			return false;
		}

        public string ToString(string typeName="[ElementReaction]", string ID="") {
			// Returns nothing when both filter lists are empty.
			if (actorValues.Count == 0 && element.Count==0) return "";
			string returnString = typeName + "\n ID=" + ID + "; ";
			returnString += "newID=" + newID + "; ";
			if (action != "") returnString += "action=" + action + "; ";
			if (fx.Count > 0)
				returnString += DataManager.convert_List_toSaveString<string>("fx",fx);
			returnString += "\n";
			foreach(string spawnStr in spawnItem) returnString += "spawnItem=" + spawnStr.ToString() + "; ";
			if (spawnItem.Count > 0) returnString += "\n";
			foreach(Element el in applyElement) returnString += "applyElement=" + el.ToString() + "; ";
			if (applyElement.Count > 0) returnString += "\n";
			
			foreach(string avName in actorValues) returnString += "actorValues=" + avName.ToString() + "; ";
			if (actorValues.Count > 0) returnString += "\n";
			// The two multipliers are written together, or not at all while both are 1.
			if (damageMultiplier != 1 || healMultiplier != 1) returnString += "damageMultiplier=" + damageMultiplier.ToString() + "; " +
				"healMultiplier=" + healMultiplier.ToString() + "; \n";
			if (damageMod != null) returnString += "damageMod=" + damageMod.formulaString + "; \n";
			if (healMod != null) returnString += "healMod=" + healMod.formulaString + "; \n";
			
			foreach(Element el in element) returnString += "element=" + el.ToString() + "; ";
			returnString += "delayUntilCanReactAgain=" + delayUntilCanReactAgain.ToString() + ";";
			returnString += "aiRatingMod=" + aiRatingMod.ToString() + ";";
			if (aiRatingModForHostilesOnly) returnString += "aiRatingModForHostilesOnly=" + aiRatingModForHostilesOnly.ToString() + "; ";
			// quantityMod 0 and quantitySetTo -1 mean unused and are left out of the saved text.
			if (quantityMod != 0) returnString += "quantityMod=" + quantityMod.ToString() + "; ";
			if (quantitySetTo != -1) returnString += "quantitySetTo=" + quantitySetTo.ToString() + "; ";
			if (fReq != null) returnString += "fReq=" + fReq.formulaString + "; ";
			returnString += "\n";
			return returnString;
		}
    }
}
