/*
 * Turns an Actor into sectioned text made of "key=value;" pairs under bracketed headers. It also
 * holds class definitions (ActorClass) and per-actor turn state (ActorState). Actor.ToString
 * writes scalar fields, optional timers, body-part sprites and support abilities, then only the
 * actor values that differ from their defaults. It then hands off to ActorState.ToString, each
 * active effect, the inventory and, outside prefabs, each crew member. ActorClass.changeClass
 * applies class sprites, reassigns action slots for party actors, sets the new class, and then
 * swaps class effects. The action-slot helpers share Game1.currentGameState.actionsOfPartyActors,
 * a list per actor ID in which "" marks an empty slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tactics
{
    public partial class Actor 
    {
        /// <summary>
        /// Being static, these timers and frame counters hold one value shared by every Actor
        /// instance, not one per actor.
        /// </summary>
        public static float statusEffectDisplaySpeed = 1f;                                       //Used in Game1.drawStatusEffectIconsOnActor() for when a KO'd or slowed actor has its icon displayed on it; higher number will make each 0.01 alpha change happen faster.
        public static float statusEffectDisplayTimer = 0f;                                       //Used in Game1.drawStatusEffectIconsOnActor() for when a KO'd or slowed actor has its icon displayed on it.
        public static float statusEffectDisplayTimerReset = 20f;                                 //Used in Game1.drawStatusEffectIconsOnActor() for when a KO'd or slowed actor has its icon displayed on it.

        public static float statusEffectAnimSpeed = 6f;                                          //Used in Game1.drawStatusEffectIconsOnActor() for KO'd actors; higher number will make animation frames change faster.
        public static float statusEffectAnimFrameTimer = 0f;                                     //Used in Game1.drawStatusEffectIconsOnActor() for KO'd actors.
        public static int statusEffectAnimFrame = 0;                                             //Used in Game1.drawStatusEffectIconsOnActor() for KO'd actors.
        public static float statusEffectSlowAnimSpeed = 4f;                                      //Used in Game1.drawStatusEffectIconsOnActor() for Slowed actors; higher number will make animation frames change faster.
        public static float statusEffectSlowAnimFrameTimer = 0f;                                 //Used in Game1.drawStatusEffectIconsOnActor() for Slowed actors.
        public static int statusEffectSlowAnimFrame = 0;                                         //Used in Game1.drawStatusEffectIconsOnActor() for Slowed actors.


        /// <summary>
        /// Builds the actor's save text. actorDataType is the header written in front of the first
        /// field (values used here include "[Actor]", "[ActorCrew]", "[ActorSavePrefab]" and
        /// "[ActorPrefab]"), and it also decides whether crew is written. addBeforeActorEffects,
        /// when not empty, is placed between blank lines just before the actor-value section.
        /// </summary>
        public string ToString(string actorDataType = "[Actor]", string addBeforeActorEffects = "")
        {
            StringBuilder sb = new StringBuilder();

            // The header is followed directly by "ID=" with no newline, giving for example
            // "[Actor]ID=...; name=...;".
            sb.Append(actorDataType);
            sb.Append("ID=");
            sb.Append(ID);
            sb.Append("; name=");
            sb.Append(name);
            sb.Append(";");
            // Newlines split the output into groups; each group is a run of "key=value;" pairs.
            sb.Append("\n");
            sb.Append("actorTypeID=");
            sb.Append(actorTypeID);
            sb.Append("; sprite=");
            sb.Append(sprite);
            sb.Append("; actorClass=");
            sb.Append(actorClass);
            sb.Append("; secondaryClass=");
            sb.Append(secondaryClass);
            sb.Append("; actorClass3=");
            sb.Append(actorClass3);
            sb.Append("; actorClass4=");
            sb.Append(actorClass4);
            sb.Append("; movementSpeed=");
            sb.Append(movementSpeed.ToString());
            sb.Append("; position=");
            // Tile coordinates are written as one "X,Y" value under a single key, for example
            // "position=3,7".
            sb.Append(positionTC.X.ToString());
            sb.Append(",");
            sb.Append(positionTC.Y.ToString());
            sb.Append("; destination=" + destination.X.ToString());
            sb.Append(",");
            sb.Append(destination.Y.ToString());
            sb.Append("; facingRot=");
            sb.Append(facingRot.ToString());
            sb.Append("; actualRot=");
            sb.Append(actualRot.ToString());
            sb.Append("; incapacitated=");
            sb.Append(incapacitated.ToString());
            sb.Append("; canSwap=");
            // canSwap comes from the ActorState object; ActorState.ToString writes it again in its
            // own section.
            sb.Append(state.canSwap.ToString());
            sb.Append("; canAttractAttention=");
            sb.Append(canAttractAttention.ToString());
            sb.Append("; givesXP=");
            sb.Append(givesXP.ToString());
            sb.Append("; canDespawn=");
            sb.Append(canDespawn.ToString());
            sb.Append("; canEditAppearance=");
            sb.Append(canEditAppearance.ToString());
            sb.Append("; canLootCorpse=");
            sb.Append(canLootCorpse.ToString());
            sb.Append("; canControlFullyIfControllable=");
            sb.Append(canControlFullyIfControllable.ToString());
            sb.Append("; controllable=");
            sb.Append(controllable.ToString());
            sb.Append("; playerCanOpenInv=");
            sb.Append(playerCanOpenInv.ToString());
            sb.Append("; alreadyKOdOnce=");
            sb.Append(alreadyKOdOnce.ToString());
            sb.Append("; canManipCorpse=");
            sb.Append(canManipCorpse.ToString());
            sb.Append("; idleAnimOverride=");
            sb.Append(idleAnimOverride.ToString());
            sb.Append("; combatMusicOverride=");
            sb.Append(combatMusicOverride.ToString());
            sb.Append("; statementPrefix=");
            sb.Append(statementPrefix);
            sb.Append("; hostile=");
            sb.Append(hostile.ToString());
            sb.Append("; fearless=");
            sb.Append(fearless.ToString());
            sb.Append("; unkillable=");
            sb.Append(unkillable.ToString());
            sb.Append("; factionBoss=");
            sb.Append(factionBoss.ToString());
            sb.Append("; faction=");
            sb.Append(faction);
            sb.Append("; combatTeam=");
            sb.Append(combatTeam);
            sb.Append("; detectAoE=");
            sb.Append(detectAoE);
            sb.Append("; clothPalette=");
            sb.Append(clothPalette);
            sb.Append("; skinPalette=");
            sb.Append(skinPalette);
            sb.Append("; armorPalette=");
            sb.Append(armorPalette);
            sb.Append("; unarmoredPalette=");
            sb.Append(unarmoredPalette);
            sb.Append("; aiScript=");
            // Reads the script through ai_lua, so ai_lua must be set when this runs.
            sb.Append(ai_lua.script);
            sb.Append("; aiTarget=");
            sb.Append(aiTarget);
            sb.Append("; aiVarX=");
            sb.Append(aiVarX);
            sb.Append("; aiVarY=");
            sb.Append(aiVarY);
            sb.Append("; aiVarX2=");
            sb.Append(aiVarX2);
            sb.Append("; aiVarY2=");
            sb.Append(aiVarY2);
            sb.Append("; canApplyDifficultyMods=");
            sb.Append(canApplyDifficultyMods);
            sb.Append("; difficultyModeSupportAbilAdded=");
            sb.Append(difficultyModeSupportAbilAdded);
            sb.Append("; favoredHand=");
            sb.Append(favoredHand);
            sb.Append("; incapacitated=");
            sb.Append(incapacitated);
            sb.Append("; dialogNodeID=");
            sb.Append(dialogNodeID);
            sb.Append("; aggressiveness=");
            sb.Append(aggressiveness);
            sb.Append("; bravery=");
            sb.Append(bravery);
            sb.Append("; intelligence=");
            sb.Append(intelligence);
            sb.Append("; honor=");
            sb.Append(honor);
            sb.Append("; aiRating_bonusToNotMoving=");
            sb.Append(aiRating_bonusToNotMoving);
            sb.Append("; aiRating_priorityMult=");
            sb.Append(aiRating_priorityMult);
            sb.Append("; ai_extraTime=");
            sb.Append(ai_extraTime);

            // Each of these three timers is written only while it is positive, so a zero or
            // negative timer leaves no key in the text.
            if (keepWeaponsUnsheathedTimer > 0)
            {
                sb.Append("; keepWeaponsUnsheathedTimer=");
                sb.Append(keepWeaponsUnsheathedTimer);
            }
            if (keepWeaponsSheathedTimer > 0)
            {
                sb.Append("; keepWeaponsSheathedTimer=");
                sb.Append(keepWeaponsSheathedTimer);
            }
            if (invisibleTimer > 0)
            {
                sb.Append("; invisibleTimer=");
                sb.Append(invisibleTimer);
            }

            sb.Append("; totalXP=");
            sb.Append(totalXP);
            sb.Append("; damageTaken=");
            sb.Append(damageTaken);
            sb.Append("; timesKOd=");
            sb.Append(timesKOd);
            sb.Append("; mountedOn=");
            sb.Append(mountedOn);
            sb.Append("; mountedBy=");
            sb.Append(mountedBy);
            sb.Append("; male=");
            sb.Append(male.ToString());
            sb.Append("; movementType=");
            // The trailing semicolon closes the last pair of this group before the newline.
            sb.Append(movementType + ";");            
            sb.Append("\n");

            // The action timer is looked up only in combat mode and only if the zone has a timer
            // for this ID; otherwise no "timer=" key is written.
            if (ZoneManager.I.combatMode) 
            { 
                var at = ZoneManager.I.z.getActTimerWithID(this.ID); 
                if (at != null) 
                {
                    sb.Append(" timer="); 
                    sb.Append(at.timer.ToString());
                    sb.Append(";"); 
                } 
            }



            // Each body-part sprite is written only when the actor has that part, so missing parts
            // simply leave out their key.
            if (getBodyPart("head") != null)
            {
                sb.Append(" headSprite=");
                sb.Append(getBodyPart("head").sprite);
                sb.Append(";");
            }

            if (getBodyPart("face") != null)
            {
                sb.Append(" faceSprite=");
                sb.Append(getBodyPart("face").sprite);
                sb.Append(";");
            }

            if (getBodyPart("legs") != null)
            {
                sb.Append(" legsSprite=");
                sb.Append(getBodyPart("legs").sprite);
                sb.Append(";");
            }

            if (getBodyPart("armL") != null)
            {
                sb.Append(" armLSprite=");
                sb.Append(getBodyPart("armL").sprite);
                sb.Append(";");
            }

            if (getBodyPart("armR") != null)
            {
                sb.Append(" armRSprite=");
                sb.Append(getBodyPart("armR").sprite);
                sb.Append(";");
            }

            if (getBodyPart("torso") != null)
            {
                sb.Append(" torsoSprite=");
                sb.Append(getBodyPart("torso").sprite);
                sb.Append(";");
            }

            if (getBodyPart("shoulderL") != null)
            {
                sb.Append(" shoulderLSprite=");
                sb.Append(getBodyPart("shoulderL").sprite);
                sb.Append(";");
            }

            if (getBodyPart("shoulderR") != null)
            {
                sb.Append(" shoulderRSprite=");
                sb.Append(getBodyPart("shoulderR").sprite);
                sb.Append(";");
            }

            if (getBodyPart("back") != null)
            {
                sb.Append(" backSprite=");
                sb.Append(getBodyPart("back").sprite);
                sb.Append(";");
            }

            if (getBodyPart("front") != null)
            {
                sb.Append(" frontSprite=");
                sb.Append(getBodyPart("front").sprite);
                sb.Append(";");
            }

            if (getBodyPart("body") != null)
            {
                sb.Append(" bodySprite=");
                sb.Append(getBodyPart("body").sprite);
                sb.Append(";");
            }
            

            // Body parts listed here keep their sprite when changeClass applies class sprites. The
            // list gets its own line only when it is not empty.
            if (partSpritesThatTakePriorityOverClass.Count > 0)
            {
                sb.Append("\n");
                sb.Append(DataManager.convert_List_toSaveString<string>("partSpritesThatTakePriorityOverClass", partSpritesThatTakePriorityOverClass));
            }
            
            sb.Append("\n");            

            // Every support ability repeats the same key, so two abilities a and b give
            // "supportAbilities=a; supportAbilities=b; ".
            foreach (string s in supportAbilities)
            {
                sb.Append(" supportAbilities=");
                sb.Append(s);
                sb.Append("; ");
            }


            // Only controllable actors get their action list from the current game state appended.
            if (this.controllable) sb.Append(Game1.currentGameState.getActorActionsString(this));

            if (addBeforeActorEffects != "") 
            {
                sb.Append("\n\n");
                sb.Append(addBeforeActorEffects);
                sb.Append("\n\n");
            }
            else { sb.Append(""); }

            // baseValues[i] is paired with Data.avs_array[i], so the two arrays must share index
            // order, and avs_array must be at least as long as baseValues. Values whose
            // recordInActorData is false are never written.
            for (int i = 0; i < baseValues.Length; i++)
            {
                ActorValue av = Data.avs_array[i];
                if (av.recordInActorData)
                {
                    // Despite its name, this flag is true when the actor type has no type-specific
                    // default for this value.
                    bool defaultValueExists = !Data.actorTypes_array[actorTypeIDnum].defaultValues.ContainsKey(av.ID);
                    bool avNotEqualDefaultValues = false;
                    // The comparison with the type default is made only when such a default
                    // exists.
                    if (!defaultValueExists) avNotEqualDefaultValues = baseValues[i] != Data.actorTypes_array[actorTypeIDnum].defaultValues[av.ID];
                    bool avNotEqualAvDefaults = baseValues[i] != av.defaultValue;

                    // A value is written when it differs from the type default, or, when the type
                    // has no default, from the ActorValue's own default. Example: with av default
                    // 10 and type default 12, a base of 12 is omitted and a base of 10 is written.
                    if ((defaultValueExists && avNotEqualAvDefaults) || avNotEqualDefaultValues)
                    {
                        sb.Append(av.ID);
                        sb.Append("=");
                        sb.Append(baseValues[i].ToString());
                        sb.Append("; ");
                    }
                }
            }


            sb.Append("\n");

            // The three dictionaries are turned into save text by DataManager helpers, each under
            // the key name passed as the first argument.
            sb.Append(DataManager.convert_DictionaryStringFloat_toSaveString("numRanksBought", numRanksBought));
            sb.Append(DataManager.convert_DictionaryStringFloat_toSaveString("actions_timesUsed", actions_timesUsed));            
            sb.Append(DataManager.convert_Dictionary_toSaveString<string>("chosenAbilityOfEachClass", chosenAbilityOfEachClass));
            sb.Append("");


            // The state section begins with its own "[ActorState]" header on a fresh line.
            sb.Append(state.ToString());

            
            // Each active effect writes its own "[ActorEffect]" section, in list order.
            foreach (ActorValueEffect effect in activeEffects)
            {
                sb.Append(effect.ToString("[ActorEffect]"));
            }
            sb.Append("\n");

            // An actor without an inventory writes no inventory section at all.
            if (inventory != null)
            {
                sb.Append(inventory.ToString("[ActorInventory]"));
                // The same list is passed by ref to every item's ToString, together with the
                // item's slot index.
                List<int> list = new List<int>();
                for (int i = 0; i < inventory.items.Length; i++)
                {
                    // Empty (null) slots are skipped.
                    if (inventory.items[i] != null)
                    {
                        sb.Append("\n");
                        sb.Append(inventory.items[i].ToString(ref list, i, "[ActorItem]"));
                    }
                }
                sb.Append("\n");
            }

            // Prefab headers leave crew out. Every other header, including "[ActorCrew]", writes
            // crew.
            if (actorDataType != "[ActorSavePrefab]" && actorDataType != "[ActorPrefab]")
            {
                if (crew != null)
                {
                    foreach (Actor crewMember in crew) 
                    {
                        // When the zone holds a live actor with the crew member's ID, that actor
                        // is written instead of the stored reference. Either way the member is
                        // written recursively as "[ActorCrew]", which writes that member's own
                        // crew too.
                        if (ZoneManager.I.getActor(crewMember.ID, false, false, false, false) != null)
                            sb.Append(ZoneManager.I.getActor(crewMember.ID, false, false, false, false).ToString("[ActorCrew]"));
                        else
                            sb.Append(crewMember.ToString("[ActorCrew]"));
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two Actor objects are equal when their IDs match, even if they are different instances.
        /// Lookups such as List.Contains in ActorClass rely on this ID match.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Actor return false.
            Actor a = obj as Actor;
            // The cast to object makes this a plain reference null check on the result of the "as"
            // cast.
            if ((System.Object)a == null)
            {
                return false;
            }

            // Return true if the fields match:
            if (a.ID == ID) return true;
            return false;
        }
    }

    /// <summary>
    /// A class definition loaded from data: its actions, stat effects, sprites, palettes and unlock
    /// requirements, plus static helpers that move actors between classes and keep their action
    /// slots in order.
    /// </summary>
    public class ActorClass
    {
        public string ID;
        public string description = "";
        public string icon = "classIcon_none";
        public string name;

        public string actorValueXP;                                           //The ID of the ActorValue that gains XP for leveling up this class. 
        public bool selectableClass = false;                                 //Whether or not this class is playable as a main class in the current game. 
        public List<string> actions;                                          //List of IDs of Action objects that can be performed while this is this actor's class. 
        public List<string> relevantStats;                                    //List of IDs of ActorValue objects that are relevant to this particular class.  
        public List<ActorValueEffect> avEffects;                              //List of effects to apply to the actor when you switch to this class. 
        private List<string> skillsetAvEffects;                               //The same as this.avEffects, but only applied when used as a skillset. 

        //The rest of the variables below ONLY apply when an actor is set to use this as its main class. 
        public List<string> supportAbilities;
        public Dictionary<string, string> bodyPartSprites;                    //Key is body part, value is corresponding sprite to use. 
        public string journalID = "";                                          //ID of the corresponding JournalEntry to be added to our collection of JournalEntry for what a class does when the player chooses to promote an actor into this class. 
        public string paletteActionR = "";                                     //The palette color of the open input selection circle for this class's action when action is the R shortcut. 
        public string paletteActionG = "";                                     //The palette color of the open input selection circle for this class's action when action is the G shortcut. 
        public string paletteActionB = "";                                     //The palette color of the open input selection circle for this class's action when action is the B shortcut. 
        public string paletteUI = "pR";                                        //The palette color of the UI information for this class. 
        /// <summary>
        /// requiredStat and requiredAmt are parallel lists: entry i of one goes with entry i of the
        /// other, so requiredAmt must be at least as long as requiredStat.
        /// </summary>
        public List<string> requiredStat;
        public List<float> requiredAmt;
        /// <summary>
        /// The special unlock formula. An empty formula string means no special requirement, and
        /// isClassUsable counts any result above 0 as met.
        /// </summary>
        public Formula fReq;
        public List<ElementReaction> reactions;                               //Reactions that should be evaluated when an action from this class is performed. 
        public bool hideWhenLocked = false;
        public string ruinModeSupportAbility = "";                            //A support ability added to the bottom of the skills list when the actor is wearing cursed mods and such.

        /// <summary>
        /// actorValueXP is derived from the ID, so "knight" gives "knight_XP". Every collection
        /// starts out empty and fReq holds an empty formula, meaning no special requirement.
        /// </summary>
        public ActorClass(string ID, string name)
        {
            this.name = name;
            this.ID = ID;
            this.actorValueXP = ID + "_XP";

            actions = new List<string>();
            relevantStats = new List<string>();
            avEffects = new List<ActorValueEffect>();
            skillsetAvEffects = new List<string>();
            bodyPartSprites = new Dictionary<string, string>();
            supportAbilities = new List<string>();
            requiredStat = new List<string>();
            requiredAmt = new List<float>();
            this.fReq = new Formula("");
            reactions = new List<ElementReaction>();
        }

        /// <summary>
        /// The collections are allocated before the dictionary is applied, so no collection is null
        /// when the dictionary leaves it out.
        /// </summary>
        public ActorClass(Dictionary<string, string> v)
        {
            actions = new List<string>();
            relevantStats = new List<string>();
            avEffects = new List<ActorValueEffect>();
            skillsetAvEffects = new List<string>();
            bodyPartSprites = new Dictionary<string, string>();
            supportAbilities = new List<string>();
            requiredStat = new List<string>();
            requiredAmt = new List<float>();
            this.fReq = new Formula("");
            reactions = new List<ElementReaction>();


            DataManager.createObjectFromDict<ActorClass>(this, v);
            // Recomputed after loading so it follows the ID that was loaded, replacing any
            // actorValueXP the dictionary set.
            this.actorValueXP = ID + "_XP";

            // Any known action of this class whose icon palette is still empty takes this class's
            // palette. This changes the shared action definition, so the first class loaded that
            // lists an action decides its colours, and later classes leave them alone.
            foreach (string act in this.actions)
            {
                if (Data.actions.ContainsKey(act))
                {
                    if (Data.actions[act].icon_pR == "") Data.actions[act].icon_pR = paletteActionR;
                    if (Data.actions[act].icon_pB == "") Data.actions[act].icon_pB = paletteActionB;
                    if (Data.actions[act].icon_pG == "") Data.actions[act].icon_pG = paletteActionG;
                }
            }

            // Body parts come from numbered key pairs bodyPart1/bodyPartSprite1,
            // bodyPart2/bodyPartSprite2 and so on. Reading stops at the first missing number or at
            // a part that is already mapped. Each bodyPartN needs a matching bodyPartSpriteN, or
            // the dictionary indexer throws.
            int i = 1;
            string bodyPart = "bodyPart" + i.ToString();
            string bodyPartSprite = "bodyPartSprite" + i.ToString();
            while (v.ContainsKey(bodyPart) && !bodyPartSprites.ContainsKey(v[bodyPart]))
            {
                bodyPartSprites.Add(v[bodyPart], v[bodyPartSprite]);

                i++;
                bodyPart = "bodyPart" + i.ToString();
                bodyPartSprite = "bodyPartSprite" + i.ToString();
            }
        }

        /// <summary>
        /// Builds a variant of an existing class. Every collection is copied into a new container,
        /// but the ActorValueEffect and ElementReaction objects inside are shared with the source.
        /// The formula is rebuilt from its string. ID is not copied, so it must come from v.
        /// </summary>
        public ActorClass(ActorClass cloneFrom, Dictionary<string, string> v)
        {
            this.actions = new List<string>(cloneFrom.actions);
            this.relevantStats = new List<string>(cloneFrom.relevantStats);
            this.avEffects = new List<ActorValueEffect>(cloneFrom.avEffects);
            this.skillsetAvEffects = new List<string>(cloneFrom.skillsetAvEffects);
            this.bodyPartSprites = new Dictionary<string, string>(cloneFrom.bodyPartSprites);
            this.supportAbilities = new List<string>(cloneFrom.supportAbilities);
            this.requiredStat = new List<string>(cloneFrom.requiredStat);
            this.requiredAmt = new List<float>(cloneFrom.requiredAmt);
            this.fReq = new Formula(cloneFrom.fReq.formulaString);
            this.reactions = new List<ElementReaction>(cloneFrom.reactions);


            this.name = cloneFrom.name;
            this.description = cloneFrom.description;
            this.icon = cloneFrom.icon;
            this.selectableClass = cloneFrom.selectableClass;
            this.hideWhenLocked = cloneFrom.hideWhenLocked;
            this.journalID = cloneFrom.journalID;
            this.paletteActionR = cloneFrom.paletteActionR;
            this.paletteActionG = cloneFrom.paletteActionG;
            this.paletteActionB = cloneFrom.paletteActionB;
            this.paletteUI = cloneFrom.paletteUI;
            this.ruinModeSupportAbility = cloneFrom.ruinModeSupportAbility;


            // Values in v override the fields just copied from cloneFrom.
            DataManager.createObjectFromDict<ActorClass>(this, v);
            this.actorValueXP = ID + "_XP";

            foreach (string act in this.actions)
            {
                if (Data.actions.ContainsKey(act))
                {
                    if (Data.actions[act].icon_pR == "") Data.actions[act].icon_pR = paletteActionR;
                    if (Data.actions[act].icon_pB == "") Data.actions[act].icon_pB = paletteActionB;
                    if (Data.actions[act].icon_pG == "") Data.actions[act].icon_pG = paletteActionG;
                }
            }

            // bodyPartSprites already holds the source's parts here. A bodyPartN that names one of
            // those parts stops the loop, so it can't override an inherited sprite, and no
            // later-numbered parts are read either.
            int i = 1;
            string bodyPart = "bodyPart" + i.ToString();
            string bodyPartSprite = "bodyPartSprite" + i.ToString();
            while (v.ContainsKey(bodyPart) && !bodyPartSprites.ContainsKey(v[bodyPart]))
            {
                bodyPartSprites.Add(v[bodyPart], v[bodyPartSprite]);

                i++;
                bodyPart = "bodyPart" + i.ToString();
                bodyPartSprite = "bodyPartSprite" + i.ToString();
            }
        }

        /// <summary>
        /// Returns true exactly when newClass exists in Data.actorClasses, and logs a debug error
        /// otherwise. It does not look at the actor's stats or formula; isClassUsable does that.
        /// </summary>
        public static bool qualifyForClass(Actor actor, string newClass)
        {
            if (!Data.actorClasses.ContainsKey(newClass))
            {
                Game1.debug_error("No ActorClass " + newClass + " found.");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Switches an actor's main class. Order matters: sprites first, then action slots (which
        /// read the old actorClass), then the class fields, then effects and values, which read the
        /// new actorClass. An unknown class only logs an error and changes nothing.
        /// </summary>
        public static void changeClass(Actor actor, string newClass)
        {
            if (!Data.actorClasses.ContainsKey(newClass))
            {
                Game1.debug_error("No ActorClass " + newClass + " found.");
            }
            else
            {
                // Class sprites are applied before the same-class check, so calling this with the
                // current class still reapplies them. Parts that the actor type or the actor
                // itself marks as taking priority keep their sprite.
                foreach (string bodyPart in Data.actorClasses[newClass].bodyPartSprites.Keys)
                {
                    if (!Data.actorTypes[actor.actorTypeID].partSpritesThatTakePriorityOverClass.Contains(bodyPart))
                        if (!actor.partSpritesThatTakePriorityOverClass.Contains(bodyPart))
                            actor.setBodyPart(bodyPart, Data.actorClasses[newClass].bodyPartSprites[bodyPart]);
                }

                // For an unchanged class, nothing past the sprites runs: slots, effects and values
                // stay as they are.
                if (actor.actorClass == newClass) return;



                // A party actor is one in the active party, in the barracks, or among the player
                // fleet's crew. Contains matches by ID through Actor.Equals.
                bool actorIsPartyActor = Game1.currentGameState.partyActors.Contains(actor) || Game1.currentGameState.partyActors_barracks.Contains(actor);
                if (!actorIsPartyActor) if (FleetManager.I.getPlayerFleet() != null) if (FleetManager.I.getPlayerFleet().getAllCrew(false).Contains(actor)) actorIsPartyActor = true;
                // Slots are reassigned with the old main class as the skillset being replaced,
                // except when the new class was the secondary class.
                if (actorIsPartyActor && actor.secondaryClass != newClass) assignNewSkillsetToActor(actor, newClass, actor.actorClass);
                // Promoting the secondary class swaps the two, so the old main class becomes the
                // secondary class.
                if (actor.secondaryClass == newClass) actor.secondaryClass = actor.actorClass;

                // The third and fourth class slots are cleared if they hold the new class, so one
                // class never fills two slots.
                if (actor.actorClass3 == newClass)
                {
                    actor.actorClass3 = "";
                }
                if (actor.actorClass4 == newClass)
                {
                    actor.actorClass4 = "";
                }


                actor.actorClass = newClass;
                

                // refreshAVEffects reads actor.actorClass, so it has to run after the assignment
                // above.
                refreshAVEffects(actor);
                actor.refreshAVs();
                actor.checkShieldBonus(0f);
            }
        }

        /// <summary>
        /// Removes the effects tied to every non-empty class ID, then applies only the current main
        /// class's avEffects. Effects of secondary or other classes are not reapplied here.
        /// </summary>
        public static void refreshAVEffects(Actor actor)
        {
            //Remove all ActorClass effects. 
            foreach (string ac in Data.actorClasses.Keys)
            {
                if (ac != "")
                    actor.removeAVEffect(ac, false, "", false, false, "");
            }

            //Apply actor class effects. 
            if (Data.actorClasses.ContainsKey(actor.actorClass))
            {
                foreach (ActorValueEffect aVE in Data.actorClasses[actor.actorClass].avEffects)
                    actor.applyAVEffect(aVE, null, -360f);
            }
        }

        /// <summary>
        /// Fills a party actor's action slots with the actions of a new skillset, reusing slots
        /// held by the old skillset. Actors outside the party, barracks and fleet crew are left
        /// untouched.
        /// </summary>
        public static void assignNewSkillsetToActor(Actor actor, string skillset, string oldSkillset)
        {

            bool actorIsPartyActor = Game1.currentGameState.partyActors.Contains(actor) || Game1.currentGameState.partyActors_barracks.Contains(actor);
            if (!actorIsPartyActor) if (FleetManager.I.getPlayerFleet() != null) if (FleetManager.I.getPlayerFleet().getAllCrew(false).Contains(actor)) actorIsPartyActor = true;            
            if (actorIsPartyActor)
            {

                // Creates the slot list on first use, and otherwise removes duplicate entries
                // before any slot is changed.
                if (!Game1.currentGameState.actionsOfPartyActors.ContainsKey(actor.ID))
                    Game1.currentGameState.actionsOfPartyActors[actor.ID] = new List<string>();
                else
                    Game1.currentGameState.actionsOfPartyActors[actor.ID] = Data.removeDuplicatesFromList<string>(Game1.currentGameState.actionsOfPartyActors[actor.ID]);

                // Works on a copy, so the reordering below leaves the class definition unchanged.
                List<string> orderedActions = new List<string>(Data.actorClasses[skillset].actions);
                //Put acquired actions at top, unacquired at bottom.
                int cLimit = 0;
                int cLimitLimit = orderedActions.Count;
                for (int i = 0; cLimit < cLimitLimit; i++)
                {
                    if (actor.getActorValue(orderedActions[i], true, false) <= 0)
                    {
                        orderedActions.Add(orderedActions[i]);
                        orderedActions.RemoveAt(i);
                        i--;
                    }

                    cLimit++;
                }

                // An action not yet slotted goes, in this order, into the first slot holding an
                // old-skillset action, then the first empty "" slot, and otherwise onto the end.
                foreach (string act in orderedActions)
                {
                    bool exchangedActionFromPreviousSkillsetForCurrentAction = false;
                    if (!Game1.currentGameState.actionsOfPartyActors[actor.ID].Contains(act))
                    {
                        // With an empty oldSkillset no slot is replaced, and the action goes into
                        // an empty slot or onto the end.
                        if (oldSkillset != "")
                        {
                            for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++)
                            {
                                if (Data.actorClasses[oldSkillset].actions.Contains(Game1.currentGameState.actionsOfPartyActors[actor.ID][i]))
                                {
                                    Game1.currentGameState.actionsOfPartyActors[actor.ID][i] = act;
                                    exchangedActionFromPreviousSkillsetForCurrentAction = true;
                                    break;
                                }
                            }
                        }

                        if (!exchangedActionFromPreviousSkillsetForCurrentAction)
                        {
                            for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++)
                            {
                                if (Game1.currentGameState.actionsOfPartyActors[actor.ID][i] == "")
                                {
                                    Game1.currentGameState.actionsOfPartyActors[actor.ID][i] = act;
                                    exchangedActionFromPreviousSkillsetForCurrentAction = true;
                                    break;
                                }
                            }
                        }

                        if (!exchangedActionFromPreviousSkillsetForCurrentAction) Game1.currentGameState.actionsOfPartyActors[actor.ID].Add(act);
                    }
                }



                // An actor type with innate actions gets its slot list replaced entirely by those
                // actions, throwing away what was just assigned.
                if (Data.actorTypes[actor.actorTypeID].innateActions.Count > 0)
                {
                    Game1.currentGameState.actionsOfPartyActors[actor.ID].Clear();
                    foreach (string act in Data.actorTypes[actor.actorTypeID].innateActions)
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].Add(act);
                }


                // Any slot still holding an old-skillset action is blanked to "", which keeps slot
                // positions. Here oldSkillset is looked up without the empty check used above, so
                // it must be a key of Data.actorClasses.
                for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++) if (Data.actorClasses[oldSkillset].actions.Contains(Game1.currentGameState.actionsOfPartyActors[actor.ID][i])) Game1.currentGameState.actionsOfPartyActors[actor.ID][i] = "";
            }
        }

        /// <summary>
        /// Puts the chosen ability of newAbilClass into the actor's slots. chosenAbilityOfEachClass
        /// stores one chosen action per class, and a class seen for the first time starts with its
        /// first action, so that class needs at least one action. Party membership is not checked.
        /// </summary>
        public static void assignNewChosenAbilToPlayerActor(Actor actor, string newAbilClass, string oldAbilClass = "")
        {
            if (!Game1.currentGameState.actionsOfPartyActors.ContainsKey(actor.ID))
                Game1.currentGameState.actionsOfPartyActors[actor.ID] = new List<string>();
            else
                Game1.currentGameState.actionsOfPartyActors[actor.ID] = Data.removeDuplicatesFromList<string>(Game1.currentGameState.actionsOfPartyActors[actor.ID]);

            // oldAbil stays empty when no ability has been recorded for oldAbilClass, which
            // includes the default "".
            string oldAbil = "";
            if (actor.chosenAbilityOfEachClass.ContainsKey(oldAbilClass))
                oldAbil = actor.chosenAbilityOfEachClass[oldAbilClass];

            string newAbil = null;
            if (actor.chosenAbilityOfEachClass.ContainsKey(newAbilClass))
                newAbil = actor.chosenAbilityOfEachClass[newAbilClass];
            if (newAbil == null)
                actor.chosenAbilityOfEachClass.Add(newAbilClass, Data.actorClasses[newAbilClass].actions[0]);
            newAbil = actor.chosenAbilityOfEachClass[newAbilClass];

            bool exchangedActionFromPreviousSkillsetForCurrentAction = false;
            // When re-choosing within the same class, every slot holding any of that class's
            // actions is removed, so the list shrinks instead of being blanked. The new ability
            // then goes into the first empty slot or onto the end.
            if (newAbilClass == oldAbilClass)
            {
                for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++)
                {
                    if (Data.actorClasses[newAbilClass].actions.Contains(Game1.currentGameState.actionsOfPartyActors[actor.ID][i]))
                    {
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].RemoveAt(i);
                        i--;
                    }
                }
            }


            else if (oldAbil != "")
            {
                // The first slot holding the old ability is replaced in place, so the new ability
                // keeps its position.
                for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++)
                {
                    if (Game1.currentGameState.actionsOfPartyActors[actor.ID][i] == oldAbil)
                    {
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].RemoveAt(i);
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].Insert(i, newAbil);
                        exchangedActionFromPreviousSkillsetForCurrentAction = true;
                        break;
                    }
                }
            }

            // If nothing was swapped, the first empty "" slot is used, and if there is none the
            // ability is appended below.
            if (!exchangedActionFromPreviousSkillsetForCurrentAction)
            {
                for (int i = 0; i < Game1.currentGameState.actionsOfPartyActors[actor.ID].Count; i++)
                {
                    if (Game1.currentGameState.actionsOfPartyActors[actor.ID][i] == "")
                    {
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].RemoveAt(i);
                        Game1.currentGameState.actionsOfPartyActors[actor.ID].Insert(i, newAbil);
                        exchangedActionFromPreviousSkillsetForCurrentAction = true;
                        break;
                    }
                }
            }
            if (!exchangedActionFromPreviousSkillsetForCurrentAction) Game1.currentGameState.actionsOfPartyActors[actor.ID].Add(newAbil);

        }

        /// <summary>
        /// True when all classes are unlocked or when any of the given actors can use this class.
        /// An empty list gives false unless everything is unlocked.
        /// </summary>
        public bool isClassKnown(List<Actor> partyActors)
        {
            if (Globals.unlockAllClasses) return true;
            foreach (Actor a in partyActors)
            {
                if (isClassUsable(a)) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the ID of the first class whose action list contains actionID, or "" if none
        /// does. If several classes share the action, the result depends on the dictionary's
        /// enumeration order.
        /// </summary>
        public static string getActorClassOfAction(string actionID)
        {
            string sClassOfAction = "";
            foreach (ActorClass ac in Data.actorClasses.Values)
            {
                if (ac.actions.Contains(actionID))
                {
                    sClassOfAction = ac.ID;
                    break;
                }
            }
            return sClassOfAction;
        }

        /// <summary>
        /// Every base value must reach its paired amount. Example: requirements str 5 and dex 3
        /// against base str 6 and dex 2 give false. A null actor gives false even when all classes
        /// are unlocked.
        /// </summary>
        public bool meetStatsReq(Actor a)
        {
            if (a == null) return false;
            if (Globals.unlockAllClasses) return true;
            bool meetsReq = true;
            for (int i = 0; i < requiredStat.Count; i++)
            {
                if (a.getBaseActorValue(requiredStat[i]) < requiredAmt[i]) meetsReq = false;
            }
            return meetsReq;
        }

        /// <summary>
        /// Usable only when both the stat requirements and the special formula are met. A formula
        /// result of 0 or less fails, and an empty formula always passes.
        /// </summary>
        public bool isClassUsable(Actor a)
        {
            if (a == null) return false;
            if (Globals.unlockAllClasses) return true;

            bool meetsStatReq = meetStatsReq(a);            

            bool meetsSpecialReq = false;
            if (fReq.formulaString != "")
            {
                float result = fReq.calculate(a, a);

                if (result <= 0)
                {
                    meetsSpecialReq = false;
                }
                else meetsSpecialReq = true;
            }
            else meetsSpecialReq = true;

            if (!meetsStatReq || !meetsSpecialReq) return false;
            else return true;
        }

        /// <summary>
        /// Builds the requirement text: a "Special Req." line when the formula calculates to 0 or
        /// less, then one line per stat with the amount and the value's display name. With no
        /// required stats, the whole text is replaced by the description, "Special Req." line
        /// included.
        /// </summary>
        public string getClassRequirements(Actor actor)
        {
            string avText = "Requirements:         ";
            if (fReq.calculate(actor) <= 0) avText += "\n     Special Req.";
            for (int i = 0; i < requiredStat.Count; i++)
            {
                avText += "\n   " + requiredAmt[i].ToString() + " " + Data.avs[requiredStat[i]].name;
            }
            if (requiredStat.Count == 0)
                avText = description;
            return avText;
        }

        /// <summary>
        /// Lists each effect as its icon, then a signed magnitude and a space; 2 gives "+2" and -1
        /// gives "-1". The first effect whose value ID contains "skill" gets a line break before it
        /// if it is the third or later effect and not the last. Example: with four effects whose
        /// third is a skill, the break comes before the third. No effects returns "".
        /// </summary>
        public string getAvIcons()
        {
            string avs = "<linebreak=>";
            bool reachedSkillsetBonuses = false;
            int avEffectsCount = 0;
            foreach (ActorValueEffect avE in avEffects)
            {
                avEffectsCount++;

                if (!reachedSkillsetBonuses && avs != "")
                    if (avE.actorValue.Contains("skill"))
                    {
                        if (avEffectsCount != avEffects.Count && avEffectsCount > 2)
                            avs += "<linebreak=>";
                        reachedSkillsetBonuses = true;
                    }

                avs += Data.avs[avE.actorValue].icon;
                if (avE.magnitude < 0) avs += avE.magnitude.ToString();
                else avs = avs + "+" + avE.magnitude.ToString();
                avs += " ";
            }
            if (avEffectsCount == 0) return "";
            return avs;
        }
    }

    /// <summary>
    /// Per-actor turn and movement state plus AI queues. Only part of it is written by ToString;
    /// the rest starts from its defaults after loading.
    /// </summary>
    public class ActorState
    {
        public bool canSwap = false;                          //Whether this state prevents swapping with another actor. 
        /// <summary>
        /// Both constructors set this to -9, and the dictionary constructor forces it back after
        /// loading, so a saved value never survives.
        /// </summary>
        public float busyTimer = -9;
        public List<TileCoord> path;
        public float facingRotAfterFinishedMoving = -360f;
        public TileCoord positionBeforeMoving = TileCoord.NegativeOne;
        public float tilesMovedThisTurn = 0f;
        public float facingRotBeforeMoving = -360f;
        public string mountedOnBeforeMoving = "";
        public List<string> childActors;                      //IDs of actors spawned by this actor's abilities. 
        public ActionExecution nextAction;
        public List<string> queuedAiActions;                  //Names of actions in order to be performed before BUPphase. 
        public Dictionary<string, string> actionAIRatingBias; //Used in calculateBestAction ... Key is ID of affected actor, ID is bias, value is ratingBias eg: "ranger_longrange_shortrange;high,heal;low,charm;med,..."


        public ActorState(bool canSwap)
        {
            this.canSwap = canSwap;
            this.busyTimer = -9;
            path = new List<TileCoord>();
            childActors = new List<string>();
            queuedAiActions = new List<string>();
            actionAIRatingBias = new Dictionary<string, string>();
        }

        public ActorState(Dictionary<string, string> v)
        {
            path = new List<TileCoord>();
            childActors = new List<string>();
            queuedAiActions = new List<string>();
            actionAIRatingBias = new Dictionary<string, string>();



            DataManager.createObjectFromDict<ActorState>(this, v);
            this.busyTimer = -9;
        }

        /// <summary>
        /// Resets the movement bookkeeping for a turn to the same defaults the field initialisers
        /// use. mountedOnBeforeMoving takes the argument, "" by default. path, childActors, the AI
        /// queues and nextAction are left untouched.
        /// </summary>
        public void clearCombatState(string mountedOn = "")
        {
            this.facingRotAfterFinishedMoving = -360f;
            this.positionBeforeMoving = TileCoord.NegativeOne;
            this.tilesMovedThisTurn = 0f;
            this.facingRotBeforeMoving = -360f;
            this.mountedOnBeforeMoving = mountedOn;
        }

        /// <summary>
        /// Writes only canSwap, path, queuedAiActions and actionAIRatingBias. busyTimer, the
        /// movement bookkeeping, childActors and nextAction are not saved.
        /// </summary>
        public override string ToString() 
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("\n[ActorState]\n");
            sb.Append("canSwap=");
            sb.Append(canSwap.ToString());
            sb.Append(";");
            sb.Append("\n");

            // Every path tile repeats the "path=" key as "path=X,Y; ", in path order.
            foreach (TileCoord tc in path)
            {
                sb.Append("path=");
                sb.Append(tc.X.ToString());
                sb.Append(",");
                sb.Append(tc.Y.ToString());
                sb.Append("; ");
            }

            sb.Append("\n");

            // The AI queue and the bias dictionary are written only when they are not empty.
            if (queuedAiActions.Count > 0) sb.Append(DataManager.convert_List_toSaveString<string>("queuedAiActions", queuedAiActions));
            if (actionAIRatingBias.Count > 0) sb.Append(DataManager.convert_Dictionary_toSaveString<string>("actionAIRatingBias", actionAIRatingBias));

            sb.Append("\n");

            return sb.ToString();
        }

    }


}
