/*
 * Describes one modifier to a named actor value: how much it adds, how long it lasts, what
 * produced it, and how it is shown. Data-driven instances come from a dictionary, and entries
 * whose source is an item or class are refreshed from the current type tables; a source that
 * cannot be matched has its duration set to 0. The copy constructor builds its own Formula, so a
 * copy can be changed without affecting the original. generateDescription builds the tagged text
 * shown in the UI, and ToString writes a key=value dump. getPushDirection uses duration and
 * actorValue in a different way, for push effects.
 */
using Steamworks;
using System.Collections.Generic;
using System.Text; // for StringBuilder

using System.Linq;
using System;


namespace Tactics {
    public class ActorValueEffect {
        public string sourceAVAffecter = ""; // the object (item, class) that actorValueEffect came from or the ID of an affecter
        public string actorValue; // the actorValue (e.g. pdef, hpmax) that is affected by this actorValueEffect
        public string sourceType = ""; // item, class, skill etc., practically need not always be specified
        public float magnitude; // the amount to add or remove to the actorValue
        public float duration; // a negative number is infinite
        public bool critical;
		public string iconText;
		/// <summary>
		/// getMagnitudePlusFormulaMod adds this formula's result to magnitude.
		/// </summary>
		public Formula formulaMod = null;
		public bool durationIsWorldtimeDays=false;
		public bool durationIsInRealtime=false;
		public bool showNoDescription=false;
		public bool hideAllEffects=false;
		public bool stacksWithSelf=false;
		public bool canBeRemovedByNonspecificAVEffectRemoval = true;


        
        public ActorValueEffect(string sourceAVAffecter, string actorValue, float magnitude, float duration = -1, bool critical = false, bool showNoDescription=false, string formulaModString="") {
			this.sourceAVAffecter = sourceAVAffecter;
            this.actorValue = actorValue;
            this.magnitude = magnitude;
            this.duration = duration;
            this.critical = critical;
			this.showNoDescription=showNoDescription;

			iconText = "";
            // With no formula string, formulaMod stays null and the magnitude alone is used.
            if (formulaModString != "") formulaMod = new Formula (formulaModString);
        }

        /// <summary>
        /// The actorValue key is required; Dictionary indexing throws if it is missing.
        /// </summary>
        public ActorValueEffect(Dictionary<string, string> v) {
            sourceAVAffecter = "";
            critical = false;
            actorValue = v["actorValue"];
            DataManager.createObjectFromDict(this, v);


			// An ID sets the source and, for item and class IDs, the sourceType; a later
			// sourceAVAffecter key replaces the source.
			if (v.ContainsKey("ID")) { // used to be sourceAVAffecter, but ID is better to be familiar with the actiontype
				sourceAVAffecter = v["ID"];
				if (Data.itemTypes.ContainsKey(v["ID"])) { // applies to items, that display the icon of their element
					sourceType = "item"; if (Data.elementIconText.ContainsKey(Data.itemTypes[v["ID"]].element)) iconText = Data.elementIconText[Data.itemTypes[v["ID"]].element];
				} else if (Data.actorClasses.ContainsKey(v["ID"])) {
					sourceType="class";
				}
			}
			
            // magnitude and duration are parsed after createObjectFromDict, so these values
            // replace whatever it assigned; with no duration key the effect is infinite (-1).
            magnitude = float.Parse(v["magnitude"]);

			if (v.ContainsKey("duration"))
				duration = float.Parse(v["duration"]);
			else
				duration = -1;

			// Saved effects are checked against the current item or class data; only recognised
			// sourceType values are checked.
			if (v.ContainsKey("sourceAVAffecter")) {
				// apply given source
				sourceAVAffecter = v["sourceAVAffecter"];
				if (v.ContainsKey("sourceType")) {
					sourceType = v["sourceType"];
					if (sourceType == "item") {
						// An unknown item source keeps its saved magnitude, but its duration is
						// set to 0.
						if (!Data.itemTypes.ContainsKey(sourceAVAffecter)) { duration = 0; return; }
						// if this effect comes from an inventory item, overwrite in case the save has an older version of the magnitude values
						foreach (ActorValueEffect sourceEffect in Data.itemTypes[sourceAVAffecter].effects) if (sourceEffect.actorValue == actorValue) {
							magnitude = sourceEffect.magnitude;
							duration = sourceEffect.duration;
							return;
						}
						// A match among armor or weapon effects keeps the saved magnitude and
						// duration unchanged.
						foreach (ActorValueEffect sourceEffect in Data.itemTypes[sourceAVAffecter].effects_inArmor) if (sourceEffect.actorValue == actorValue) {
							return;
						}
						foreach (ActorValueEffect sourceEffect in Data.itemTypes[sourceAVAffecter].effects_inWeapon) if (sourceEffect.actorValue == actorValue) {
							return;
						}
						// The item is known, but no effect on it matches this actorValue, so
						// duration is set to 0.
						duration = 0; return;
					} else if (sourceType == "class") {
						// Class sources follow the same rules as items, using the class's
						// avEffects list.
						if (!Data.actorClasses.ContainsKey(sourceAVAffecter)) { duration = 0; return; }
						foreach (ActorValueEffect sourceEffect in Data.actorClasses[sourceAVAffecter].avEffects) if (sourceEffect.actorValue == actorValue) {
							magnitude = sourceEffect.magnitude;
							duration = sourceEffect.duration;
							return;
						}
						duration = 0; return;
					}
				}
			}
        }
		public ActorValueEffect(ActorValueEffect cloneFrom) {
			sourceAVAffecter = cloneFrom.sourceAVAffecter;
			actorValue = cloneFrom.actorValue;
			sourceType = cloneFrom.sourceType;
			magnitude = cloneFrom.magnitude;
			duration = cloneFrom.duration;
			// The formula is rebuilt from its string, so the clone does not share the original's
			// Formula object.
			if (cloneFrom.formulaMod != null) formulaMod = new Formula(cloneFrom.formulaMod.formulaString);
			critical = cloneFrom.critical;
			showNoDescription=cloneFrom.showNoDescription;
			hideAllEffects=cloneFrom.hideAllEffects;
			iconText = cloneFrom.iconText;
			stacksWithSelf=cloneFrom.stacksWithSelf;
			canBeRemovedByNonspecificAVEffectRemoval = cloneFrom.canBeRemovedByNonspecificAVEffectRemoval;
			durationIsWorldtimeDays = cloneFrom.durationIsWorldtimeDays;
			durationIsInRealtime = cloneFrom.durationIsInRealtime;
		}

		public float getMagnitudePlusFormulaMod(Actor actor) {
			float newMag = magnitude;
			// The same actor is passed as both formula arguments.
			if (formulaMod != null) newMag += formulaMod.calculate(actor,actor);
			return newMag;
		}
        
        /// <summary>
        /// Returns a unit direction. A null origin, or the same origin and target tile with no
        /// rotation, gives Zero. On the same tile with a rotation, the facing of that rotation is
        /// used. Later checks can override the result: a positive duration is read as a rotation,
        /// and push_rot always uses originRot, so push_rot wins over duration.
        /// </summary>
        public TileCoord getPushDirection(TileCoord origin, TileCoord target, float originRot=-360) {
			// originRot -360 means no direction (in that case, pushing away from the origin instead)
			if (origin == null) return TileCoord.Zero;
			
            TileCoord pushDirection = ZoneManager.getDirectionToTC(origin, target, true, originRot);
            if (origin == target) {
				if (originRot == -360) return TileCoord.Zero;
				else pushDirection = TileCoord.getFacingDirectionOfRot(originRot);
			}
            // Example: with duration 90, the result is the facing of 90 degrees, whatever the
            // origin and target positions are.
            if (duration > 0) pushDirection = TileCoord.getFacingDirectionOfRot(duration);
			if  (actorValue == "push_rot") pushDirection = TileCoord.getFacingDirectionOfRot(originRot);
            return pushDirection;
        }

		public string generateDescription() {
			string returnString="";
			// Effects that are infinite, are zero-length, or are hidden by their flags have no
			// description.
			if (duration <= 0 || showNoDescription || hideAllEffects) return ""; // triggerable effect (like force next action aoe) or one that won't be visible even if everything else is correct
			if (Data.avs[actorValue].icon == "" && Data.avs[actorValue].prefixIcon == "") return ""; // off-switch
			// A source that is itself an actor value name, with no texture or action of its own,
			// produces no text; morale is the exception.
			if (!Game1.textures.ContainsKey(sourceAVAffecter) && !Game1.textures.ContainsKey(sourceAVAffecter+"Status") && !Data.actions.ContainsKey(sourceAVAffecter) && Data.avs.ContainsKey(sourceAVAffecter)
				&& sourceAVAffecter != "morale")
				return "";
			
			float mag = magnitude;
			
			// The source icon is picked in this order: a texture named after the source, then the
			// action's icon, then an item tag.
			if (Game1.textures.ContainsKey(sourceAVAffecter)) returnString += "<icon="+sourceAVAffecter+">";
			else if (Data.actions.ContainsKey(sourceAVAffecter) && Game1.textures.ContainsKey(Data.actions[sourceAVAffecter].icon) && Data.actions[sourceAVAffecter].icon != "")
				returnString += "<icon_action="+sourceAVAffecter+">";
			else if (Data.itemTypes.ContainsKey(sourceAVAffecter)) returnString += "<adjX=8>"+"<item="+sourceAVAffecter+">"+"<adjX=4>";
			
			// need to show the magnitude, then the icon of the affected AV
			if (Data.avs[actorValue].showDamageNumbersSign) {
				// Only positive values get a "+"; a negative value keeps its own sign when the
				// magnitude is written.
				if (mag > 0) returnString += "+";
			}
			if (Data.avs[actorValue].showDamageNumbersMagnitude) {
				returnString += mag.ToString();
			}
			if (Game1.textures.ContainsKey(actorValue)) returnString += "<icon="+actorValue+">";
            else if (Data.avs[actorValue].icon != "") returnString += Data.avs[actorValue].icon;
			else returnString += Data.avs[actorValue].prefixIcon;
			
			// Example: duration 95 shows Math.Floor(95/30) = 3 next to the time icon; real-time
			// effects show no count.
			if (!durationIsInRealtime) 
				returnString += " <icon=time>"+Math.Floor(duration/30).ToString();

			return returnString;
		}
        public override string ToString() {
			return ToString("[Effect]");
		}
        /// <summary>
        /// Optional fields are written only when set; canBeRemovedByNonspecificAVEffectRemoval
        /// appears only when it is false, and formulaMod is written through its own ToString.
        /// </summary>
        public string ToString(string effectType = "[Effect]") {
			StringBuilder returnString = new StringBuilder();
			returnString.Append(effectType);
			returnString.Append("\n");
			
            returnString.Append(" actorValue=");
			returnString.Append(actorValue);
            if (sourceAVAffecter != "") { returnString.Append("; sourceAVAffecter="); returnString.Append(sourceAVAffecter); }
            if (sourceType != "") { returnString.Append("; sourceType="); returnString.Append(sourceType); }
            returnString.Append("; hideAllEffects=");
			returnString.Append(hideAllEffects);
            returnString.Append("; showNoDescription=");
			returnString.Append(showNoDescription);
            returnString.Append("; durationIsWorldtimeDays=");
			returnString.Append(durationIsWorldtimeDays);
            returnString.Append("; durationIsInRealtime=");
			returnString.Append(durationIsInRealtime);
			if (!canBeRemovedByNonspecificAVEffectRemoval) {returnString.Append("; canBeRemovedByNonspecificAVEffectRemoval="); returnString.Append(canBeRemovedByNonspecificAVEffectRemoval);}
		
			returnString.Append("; magnitude=");
			returnString.Append(magnitude);
			if (formulaMod != null) {returnString.Append("; formulaMod="); returnString.Append(formulaMod);}
			
			returnString.Append("; duration=");
			returnString.Append(duration);
			returnString.Append(";");
			returnString.Append("\n");
			
			
			return returnString.ToString();
        }
        
    }
}
