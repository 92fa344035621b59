using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public class ActorType
    {
        //main stuff
        public string ID;
        public string defaultSprite = "";
        public float spriteDepthOffset = 0f;
        public bool spriteIgnoreDarkness = false;
        public string previewSprite = "";
        public int baseSpriteExtraHeight = 0;
        public int baseSpriteExtraWidth = 0;
        public int adjustSpriteX = 0;
        public int adjustSpriteY = 0;
        public int adjustStatusEffectsX = 0;
        public int adjustStatusEffectsY = 0;
        public Vector2 statusEffectAdjust = Vector2.Zero;
        public Vector2 statusEffectAboveAdjust = Vector2.Zero;
        public float offsetFromRollpinYLimit = 0f; //if used, stuff below rollpin will be moved down, so e.g. wheels can end up below the rollpin
        public bool ignoreRollpinScaling = false;
        public bool alwaysDrawActor = false;
        public float lockFacingRotTo = -1f; //if not -1, non-directionless actors will always draw with this rotation
        public bool noFacingRotRows = false; //if true, facingRot will behave differently, skipping any logic related to changing rows
        public bool doNotFlipBasedOnFacingRot = false; //if true, facing rot will always be "left" (draw without flipping)
        public bool facingRotIsActualRot = false; //used for e.g. mimics, where they can end up facing any direction, and we don't want to round to 90 degrees
        public bool include45DegStance = false; //includes 45-degree stance for basically all 45-degree effect adjustments
        public bool alwaysRoundFacingTo90 = false; // if true, when getting actual angle facing to another tile, round to 0, 90, 180, 270 degrees
        public bool restrictedTurningInCombat = false;
        public bool showAlertIcon = true;
        public float depthMod = 0f; //higher = shows over higher layers, lower = shows beneath
        public int IDnum = 0;
        public string name = "";
        public string description = "";
        public bool playerUnlockable = false;
        public float weight = 50f; //armor score will be compared to weight * 2, to determine penalty
        public float powerLevelMod = 0f; //value toward final powerlevel calculation
        public float powerLevelMult = 1f; //multiplier toward final powerlevel calculation
        public float XPMult = 1f; //multiplier toward XP gained on kill
        public float XPDecayPerKillMult = 1f;
        public string bodyStructure;
        public bool multiPartCollisions = false;
        public bool disappearOnDeath = false; //If true, unit won't drop items/open to bypass.
        public bool disappearOnDeath_dropItems = true; //if above is true, item drops are based on this boolean
        public bool unrevivable = false;
        public bool rotatedCorpse = true;
        public bool unbypassableCorpse = false;
        public bool directionless = false; //if true, skip all facingDir checks for sprite
        public bool drawShadow = false; //used for e.g. Firewall Tome, where we don't want to show actor.sprite, but still want to show the shadow
        public Vector2 drawShadowOffset = Vector2.Zero;
        public bool cannotStartCombat = false; //e.g. for Snapdragon, who can never be seen at all outside of combat, no chance of bypassing or coming into combat randomly
        public bool canCarryItemsOrWeapons = true; //If this actor spawns, these booleans are true/false
        public bool canUseItemsOrWeapons = true;
        public bool AIcanUseItems = true; //Both these types of bools are to override based on this type of actor, not character class or personal flags.
        public bool fearless = false;
        public bool canSeeStats = true; //If this actor spawns, this boolean is true/false
        public bool canSeeStatsTravelMode = true; //used for allies you can stat in combat but not in travel mode
        public bool canSeeNameTravelMode = true; //used for allies whose name isn't seen in travel mode
        public bool canSeeActEval = true; //if you don't see an actor's stats, you can't see their act eval either
        public bool canExamineWhileIncapped = true; //used for e.g. Snapdragon, who shouldn't tell you its stats when incapped
        public bool hideStatsWhileRiding = false; //e.g. mimic, who should show riders instead of themselves
        public bool canActWhileRiding = true;
        public bool canBoostInTravelMode = false;
        public bool doesNotBlockLoE = false; //e.g. Stuffed Cat (exception to the "nothing blocks LoE" rule!)
        public bool intangibleWhileMoving = false; //e.g. Stuffed Cat again, or any other similar unit in the future
        public bool canSpawnWithClass = false;
        public bool randomSkinPaletteOnSpawn = false;
        public bool tailPartsRespectGrid = true;
        public bool dieWhenCrewless = false; //e.g. boats dying when resolve is 0
        public bool bigCollisions = false;
        public bool humanoid = false;
        public bool tameable = false;

        //movement & combat stuff
        public string movementType = "";
        public float movementSpeed = 6f;

        //animation stuff
        public string idleAnim = "";
        public string mountedByAnim = "";
        public string walkAnim = "";
        public string runAnim = "";
        public string jumpAnim = "";
        public string climbAnim = "";
        public string painAnim = "";
        public string dodgeAnim = "";
        public string blockAnim = "block"; //this is the ONLY one that doesn't default to blank!
        public string chargeAnim = "";
        public string castAnim = "";
        public string spellcastAnim = "";
        public string swingAnim = "";
        public string sleepAnim = "";
        public string stunAnim = "";
        public string frozenAnim = "";
        public string drownAnim = "";
        public string criticalAnim = "";
        public string deadAnim = "";
        public string specialAnim_prefix = "";

        //fx stuff
        public string fxSpeech = "";

        //actions
        public string unarmedAction = "";
        public int unarmedPower = 1;

        //sprite stuff
        public string skinPalette = "";
        public string clothPalette = "";
        public string armorPalette = "pUnarmored";

        //faction, combat team & AI stuff
        public string defaultFaction = "none";
        public string defaultCombatTeam = "";
        public bool defaultHostile = true;
        public float aggressiveness = 0.5f;
        public float bravery = 0.5f; //How far e.g. confidence can drop on bravery spot
        public float honor = 0.5f; //if e.g. 0, they don't ever use unique abilities that require a target to be in range
        public float intelligence = 0.5f; //How likely it is that they'll use a ranged ability instead of charging/standing and acting
        public string defaultAI = "idle";

        //mounting stuff
        public bool canBeMounted = false;
        public string mountedForceAnim = "";
        public bool mountedAlwaysShareFacingRot = false;
        public string mountedAdjustBodyPartPos = ""; //bodypart to check, will adjust based on bodystructure
        public int mountedAdjustYMod = 0;
        public int mountedAdjustDepthMod = 0;
        public int mountedAdjustDepthMod_fRot90 = 0;
        public int mountedAdjustDepthMod_fRot_0_180 = 0;
        public float distBetweenTailParts = 1f;

        public string journalID = "";
        public int inventorySize = -1;

        //overworld stuff
        public string ruinModeSupportAbility = "";

        //detect
        public string detectAoE = ""; //How likely actor is to find a ruins etc. Certain actor classes can override this.

        //speech node
        public string defaultDialogNode = "";

        //if left as "", it will default to the actorNameFont, or if that's "", the dialogFont.
        public string dialog_speechFont = "";

        public string dialog_tryCombat_overconfident_fight = "[The enemy, feeling cocky, attacks without hesitation!]";
        public string dialog_tryCombat_overconfident_peace = "[The enemy seems unphased, and tries to express it is uninterested in fighting.]";
        public string dialog_tryCombat_confident_fight = "[The enemy hesitates for a moment, then charges!]";
        public string dialog_tryCombat_confident_peace = "[The enemy pauses a moment, then tries to suggest a peaceful solution.]";
        public string dialog_tryCombat_uneasy_fight = "[The enemy is clearly frightened, but still willing to fight.]";
        public string dialog_tryCombat_uneasy_flee = "[The enemy is stricken with fear, and tries to run! Let them escape?]";
        public string dialog_tryCombat_scared_flee = "[The enemy is absolutely terrified! Let them escape?]";

        public string dialog_tryPeace_overconfident_fight = "[The enemy scorns your peace offering and attacks!";
        public string dialog_tryPeace_overconfident_peace = "[The enemy seems unconcerned with your presence, and accepts your peace offer without deliberation.]";
        public string dialog_tryPeace_confident_fight = "[The enemy ponders a moment, then refuses and attacks!]";
        public string dialog_tryPeace_confident_peace = "[The enemy weighs its options, and accepts your offer.]";
        public string dialog_tryPeace_uneasy_fight = "[The enemy is clearly making a hard choice... then decides that attacking you is its best option.]";
        public string dialog_tryPeace_uneasy_peace = "[The enemy gratefully accepts your peace offer.]";
        public string dialog_tryPeace_scared_peace = "[The enemy cowers and submits, knowing it has no other choice.]";
        public string dialog_tryPeace_scared_flee = "[Too terrified to negotiate, the enemy flees! Let them escape?]";

        public string dialog_tryBribe_overconfident_fight = "[The enemy is insulted, and would rather take everything you have!]";
        public string dialog_tryBribe_overconfident_peace = "[The enemy, feeling unthreatened, magnanimously turns down your gift.]";
        public string dialog_tryBribe_overconfident_bribe = "[The enemy calmly accepts your bribe.]";
        public string dialog_tryBribe_confident_peace = "[The enemy is delighted by the friendly gesture, and refuses to take it.]";
        public string dialog_tryBribe_confident_bribe = "[The enemy ponders your offer, then accepts.]";
        public string dialog_tryBribe_uneasy_bribe = "[The enemy is surprised and relieved by the offer, and accepts.]";
        public string dialog_tryBribe_scared_bribe = "[The enemy is frightened and shocked, but meekly accepts your gift.]";

        //anims
        //usually, you won't have to use these. The ZoneManager animates speeches based on type, eval and confidence.
        //In the debug console, you can force this, using the <animation> FX.
        public string anim_tryCombat_overconfident_fight = "";
        public string anim_tryCombat_overconfident_peace = "";
        public string anim_tryCombat_confident_fight = "";
        public string anim_tryCombat_confident_peace = "";
        public string anim_tryCombat_uneasy_fight = "";
        public string anim_tryCombat_uneasy_flee = "";
        public string anim_tryCombat_scared_flee = "";

        public string anim_tryPeace_overconfident_fight = "";
        public string anim_tryPeace_overconfident_peace = "";
        public string anim_tryPeace_confident_fight = "";
        public string anim_tryPeace_confident_peace = "";
        public string anim_tryPeace_uneasy_fight = "";
        public string anim_tryPeace_uneasy_peace = "";
        public string anim_tryPeace_scared_peace = "";
        public string anim_tryPeace_scared_flee = "";

        public string anim_tryBribe_overconfident_fight = "";
        public string anim_tryBribe_overconfident_peace = "";
        public string anim_tryBribe_overconfident_bribe = "";
        public string anim_tryBribe_confident_peace = "";
        public string anim_tryBribe_confident_bribe = "";
        public string anim_tryBribe_uneasy_bribe = "";
        public string anim_tryBribe_scared_bribe = "";

        //Used for boats etc, but can also be used for non-humanoid actors -- basically suppress bags/inventory/journal buttons (and functionality)
        //Also suppres sprite overworldSpriteMode 3 (won't use Lua script etc in MakeSprite)
        //And doesn't show corpse in combat
        public bool iAmABoat = false;
        public int minimumCrew = 1;
        public int value = 0; //used for e.g. trading
        public float shipTileWidth = 8f;
        public float shipOffsetYMainMenu = 0f;
        public bool boardingAnimationShake = true;

        public List<string> randomNames;
        public Dictionary<string, string> defaultBodyPartSprites;
        public Dictionary<string, List<string>> bodyPartSprites; //e.g. if there are different sprites for the rider head created at random
        public List<string> skinPalettes;
        public Dictionary<string, float> defaultValues;
        public Dictionary<string, string> valuesDictOverrides; //e.g. bonusMoveTileCost, journal = "", etc, booleans. Same as classes etc
        public List<string> defaultSupportAbilities; //simple support abilities, the main and avOnly support abilityspot comes from defaultAbilityIDs in avData
        public List<Vector2> extraBodyHurtboxes; //e.g. for having a rider on a snug horse base, choose vector2(0f, 8f), to cover both the horse body and the rider body
        public List<bool> extraBodyHurtboxes_protected; //if true, the extra body hurtbox will block even line of effect
        public List<string> partSpritesThatTakePriorityOverClass; //e.g. for mounts, make sure we use their boots even if it says a person should wear something else
        public List<string> fxOnPhysicalHPDmg; //FX scripts played on the target when that damage is dealt, can be instant or input
        public List<string> fxOnOtherHPDmg; //FX scripts played on the target when that damage is dealt, can be instant or input
        public List<string> fxOnDeath;
        public List<string> spawnFX_frame4;
        public List<string> spawnFX_frame100;
        public List<string> constantAvEffects;
        public List<string> ruinAvEffects;
        public List<ElementReaction> reactions; //e.g. wraiths takes no damage from slash, half damage from sword, and double damage from light
        public List<string> innateActions; //action ID, there to give overend effects or any other effects that their normal class should not get
        public List<string> usableByPlayerOfID;

        public Light light;

        //new ctor that doesn't do anything except scrap all the crap used for initializing new actortypes
        public ActorType(string defaultSprite, string typeName, string bodyStructure)
        {
            this.defaultSprite = defaultSprite;
            this.name = typeName;
            this.bodyStructure = bodyStructure;

            this.defaultBodyPartSprites = new Dictionary<string, string>();
            this.bodyPartSprites = new Dictionary<string, List<string>>();
            this.skinPalettes = new List<string>();
            this.valuesDictOverrides = new Dictionary<string, string>();
            this.usableByPlayerOfID = new List<string>();
            this.defaultSupportAbilities = new List<string>();
            this.extraBodyHurtboxes = new List<Vector2>();
            this.extraBodyHurtboxes_protected = new List<bool>();
            this.partSpritesThatTakePriorityOverClass = new List<string>();
            this.fxOnPhysicalHPDmg = new List<string>();
            this.fxOnOtherHPDmg = new List<string>();
            this.fxOnDeath = new List<string>();
            this.spawnFX_frame4 = new List<string>();
            this.spawnFX_frame100 = new List<string>();
            this.randomNames = new List<string>();
            this.unarmedAction = "punch";
            this.movementSpeed = 4f;
            this.innateActions = new List<string>();
            this.defaultValues = new Dictionary<string, float>();
            this.constantAvEffects = new List<string>();
            this.ruinAvEffects = new List<string>();
            this.reactions = new List<ElementReaction>();

            this.detectAoE = "detect";

            //All the defaultvalues gets set to AV default for that value
            foreach (string AV in Data.avs.Keys)
            {
                // Every AV gets its global default first, so a type only needs to list the values
                // it changes; keys not in Data.avs are not seeded here.
                defaultValues[AV] = Data.avs[AV].defaultValue;
            }

            this.light = new Light();
        }

        //This ctor is used in DataManager, and takes the fields from the xml file. Each field in the xml file is added to the dictionary, these fields get copied
        public ActorType(Dictionary<string, string> v)
        {
            this.randomNames = new List<string>();
            this.defaultBodyPartSprites = new Dictionary<string, string>();
            this.bodyPartSprites = new Dictionary<string, List<string>>();
            this.valuesDictOverrides = new Dictionary<string, string>();
            this.partSpritesThatTakePriorityOverClass = new List<string>();
            this.extraBodyHurtboxes = new List<Vector2>();
            this.extraBodyHurtboxes_protected = new List<bool>();
            this.skinPalettes = new List<string>();
            this.defaultValues = new Dictionary<string, float>();
            this.constantAvEffects = new List<string>();
            this.ruinAvEffects = new List<string>();
            this.reactions = new List<ElementReaction>();
            innateActions = new List<string>();
            defaultSupportAbilities = new List<string>();
            fxOnPhysicalHPDmg = new List<string>();
            fxOnOtherHPDmg = new List<string>();
            fxOnDeath = new List<string>();
            spawnFX_frame4 = new List<string>();
            spawnFX_frame100 = new List<string>();
            this.usableByPlayerOfID = new List<string>();
            light = new Light();
            this.detectAoE = "detect";

            //All the defaultvalues gets set to AV default for that value
            foreach (string AV in Data.avs.Keys)
            {
                defaultValues[AV] = Data.avs[AV].defaultValue;
            }

            // Runs after every collection and default value is built, so fields from the file
            // overwrite those defaults and list or dictionary fields are filled into the empty
            // ones created above.
            DataManager.createObjectFromDict<ActorType>(this, v);

            //Default body part sprites are also body part sprites, so they're added to that dictionary. It's still needed as the value
            foreach (string bpName in this.defaultBodyPartSprites.Keys)
            {
                if (!this.bodyPartSprites.ContainsKey(bpName))
                    this.bodyPartSprites.Add(bpName, new List<string>());
                // Skips a sprite already listed, so a default that the file also names in
                // bodyPartSprites is not added twice.
                if (this.bodyPartSprites[bpName].Contains(this.defaultBodyPartSprites[bpName]))
                    continue;
                this.bodyPartSprites[bpName].Add(this.defaultBodyPartSprites[bpName]);
            }

            //Default skin palette is also a skin palette, so you can base the array on actor types keys
            if (!this.skinPalettes.Contains(this.skinPalette))
                this.skinPalettes.Add(this.skinPalette);

            //Check for invalid palettes, to default back (in case the mod wants a blank one)
            if (!Data.palettes.ContainsKey(this.armorPalette))
                this.armorPalette = "pR";
            if (!Data.palettes.ContainsKey(this.skinPalette))
                this.skinPalette = "pG";
            if (!Data.palettes.ContainsKey(this.clothPalette))
                this.clothPalette = "pB";

            // The status-effect anchor starts at the tile center shifted back by half the sprite's
            // X adjustment, so a sprite pushed right by 8 moves its icons left by 4; integer
            // division drops the half for odd values (5 / 2 = 2).
            statusEffectAdjust = -Game1.tileCenter + new Vector2(-adjustSpriteX / 2 + adjustStatusEffectsX, adjustStatusEffectsY);
            // The above-head anchor sits one and a half tiles up plus the sprite's own Y
            // adjustment, so with a tile size of 16 and adjustSpriteY 4 the Y offset is -28 before
            // adjustStatusEffectsY is added.
            statusEffectAboveAdjust = new Vector2(adjustStatusEffectsX, -adjustSpriteY - Game1.tileSize * 1.5f + adjustStatusEffectsY);
        }


        //This ctor is used from the mod library, and it works just like the one above, except it copies all the lists and dictionaries and stuff from the clonee,
        //so the count array doesn't contain the object, only the pointer
        public ActorType(ActorType cloneFrom, Dictionary<string, string> v) //copies actorclass
        {
            this.randomNames = new List<string>(cloneFrom.randomNames);
            this.defaultBodyPartSprites = new Dictionary<string, string>(cloneFrom.defaultBodyPartSprites);
            // Each body part's sprite list is copied too, so the loop after createObjectFromDict
            // that adds default sprites only changes this type's lists.
            this.bodyPartSprites = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, List<string>> bp in cloneFrom.bodyPartSprites)
                this.bodyPartSprites[bp.Key] = new List<string>(bp.Value);
            this.valuesDictOverrides = new Dictionary<string, string>(cloneFrom.valuesDictOverrides);
            this.partSpritesThatTakePriorityOverClass = new List<string>(cloneFrom.partSpritesThatTakePriorityOverClass);
            this.extraBodyHurtboxes = new List<Vector2>(cloneFrom.extraBodyHurtboxes);
            this.extraBodyHurtboxes_protected = new List<bool>(cloneFrom.extraBodyHurtboxes_protected);
            this.skinPalettes = new List<string>(cloneFrom.skinPalettes);
            this.defaultValues = new Dictionary<string, float>(cloneFrom.defaultValues);
            this.constantAvEffects = new List<string>(cloneFrom.constantAvEffects);
            this.ruinAvEffects = new List<string>(cloneFrom.ruinAvEffects);
            // The list is new but the ElementReaction objects inside are the clonee's, so changing
            // a reaction in place changes it for both types.
            this.reactions = new List<ElementReaction>(cloneFrom.reactions);
            innateActions = new List<string>(cloneFrom.innateActions);
            defaultSupportAbilities = new List<string>(cloneFrom.defaultSupportAbilities);

            fxOnPhysicalHPDmg = new List<string>(cloneFrom.fxOnPhysicalHPDmg);
            fxOnOtherHPDmg = new List<string>(cloneFrom.fxOnOtherHPDmg);
            fxOnDeath = new List<string>(cloneFrom.fxOnDeath);
            spawnFX_frame4 = new List<string>(cloneFrom.spawnFX_frame4);
            spawnFX_frame100 = new List<string>(cloneFrom.spawnFX_frame100);

            light = new Light(cloneFrom.light);
            detectAoE = cloneFrom.detectAoE;

            this.defaultSprite = cloneFrom.defaultSprite;
            this.spriteDepthOffset = cloneFrom.spriteDepthOffset;
            this.previewSprite = cloneFrom.previewSprite;
            this.baseSpriteExtraHeight = cloneFrom.baseSpriteExtraHeight;
            this.baseSpriteExtraWidth = cloneFrom.baseSpriteExtraWidth;
            this.adjustSpriteX = cloneFrom.adjustSpriteX;
            this.adjustSpriteY = cloneFrom.adjustSpriteY;
            this.adjustStatusEffectsX = cloneFrom.adjustStatusEffectsX;
            this.offsetFromRollpinYLimit = cloneFrom.offsetFromRollpinYLimit;
            this.ignoreRollpinScaling = cloneFrom.ignoreRollpinScaling;
            this.alwaysDrawActor = cloneFrom.alwaysDrawActor;
            this.lockFacingRotTo = cloneFrom.lockFacingRotTo;
            this.noFacingRotRows = cloneFrom.noFacingRotRows;
            this.doNotFlipBasedOnFacingRot = cloneFrom.doNotFlipBasedOnFacingRot;
            this.facingRotIsActualRot = cloneFrom.facingRotIsActualRot;
            this.include45DegStance = cloneFrom.include45DegStance;
            this.alwaysRoundFacingTo90 = cloneFrom.alwaysRoundFacingTo90;
            this.restrictedTurningInCombat = cloneFrom.restrictedTurningInCombat;
            this.showAlertIcon = cloneFrom.showAlertIcon;
            this.depthMod = cloneFrom.depthMod;
            this.name = cloneFrom.name;
            this.description = cloneFrom.description;
            this.usableByPlayerOfID = new List<string>(cloneFrom.usableByPlayerOfID);
            this.playerUnlockable = cloneFrom.playerUnlockable;
            this.weight = cloneFrom.weight;
            this.powerLevelMod = cloneFrom.powerLevelMod;
            this.powerLevelMult = cloneFrom.powerLevelMult;
            this.XPMult = cloneFrom.XPMult;
            this.bodyStructure = cloneFrom.bodyStructure;
            this.multiPartCollisions = cloneFrom.multiPartCollisions;
            this.disappearOnDeath = cloneFrom.disappearOnDeath;
            this.unrevivable = cloneFrom.unrevivable;
            this.rotatedCorpse = cloneFrom.rotatedCorpse;
            this.directionless = cloneFrom.directionless;
            this.drawShadow = cloneFrom.drawShadow;
            this.drawShadowOffset = cloneFrom.drawShadowOffset;
            this.cannotStartCombat = cloneFrom.cannotStartCombat;
            this.canUseItemsOrWeapons = cloneFrom.canUseItemsOrWeapons;
            this.canCarryItemsOrWeapons = cloneFrom.canCarryItemsOrWeapons;
            this.AIcanUseItems = cloneFrom.AIcanUseItems;
            this.fearless = cloneFrom.fearless;
            this.canSeeStats = cloneFrom.canSeeStats;
            this.canSeeStatsTravelMode = cloneFrom.canSeeStatsTravelMode;
            this.canSeeNameTravelMode = cloneFrom.canSeeNameTravelMode;
            this.canSeeActEval = cloneFrom.canSeeActEval;
            this.canActWhileRiding = cloneFrom.canActWhileRiding;
            this.canBoostInTravelMode = cloneFrom.canBoostInTravelMode;
            this.doesNotBlockLoE = cloneFrom.doesNotBlockLoE;
            this.intangibleWhileMoving = cloneFrom.intangibleWhileMoving;
            this.hideStatsWhileRiding = cloneFrom.hideStatsWhileRiding;
            this.canSpawnWithClass = cloneFrom.canSpawnWithClass;
            this.randomSkinPaletteOnSpawn = cloneFrom.randomSkinPaletteOnSpawn;
            this.tailPartsRespectGrid = cloneFrom.tailPartsRespectGrid;
            this.dieWhenCrewless = cloneFrom.dieWhenCrewless;
            this.bigCollisions = cloneFrom.bigCollisions;
            this.humanoid = cloneFrom.humanoid;
            this.tameable = cloneFrom.tameable;
            this.movementType = cloneFrom.movementType;
            this.movementSpeed = cloneFrom.movementSpeed;
            this.idleAnim = cloneFrom.idleAnim;
            this.mountedByAnim = cloneFrom.mountedByAnim;
            this.walkAnim = cloneFrom.walkAnim;
            this.runAnim = cloneFrom.runAnim;
            this.jumpAnim = cloneFrom.jumpAnim;
            this.climbAnim = cloneFrom.climbAnim;
            this.painAnim = cloneFrom.painAnim;
            this.dodgeAnim = cloneFrom.dodgeAnim;
            this.blockAnim = cloneFrom.blockAnim;
            this.chargeAnim = cloneFrom.chargeAnim;
            this.castAnim = cloneFrom.castAnim;
            this.spellcastAnim = cloneFrom.spellcastAnim;
            this.swingAnim = cloneFrom.swingAnim;
            this.sleepAnim = cloneFrom.sleepAnim;
            this.stunAnim = cloneFrom.stunAnim;
            this.frozenAnim = cloneFrom.frozenAnim;
            this.drownAnim = cloneFrom.drownAnim;
            this.criticalAnim = cloneFrom.criticalAnim;
            this.deadAnim = cloneFrom.deadAnim;
            this.specialAnim_prefix = cloneFrom.specialAnim_prefix;
            this.fxSpeech = cloneFrom.fxSpeech;
            this.unarmedAction = cloneFrom.unarmedAction;
            this.unarmedPower = cloneFrom.unarmedPower;
            this.skinPalette = cloneFrom.skinPalette;
            this.clothPalette = cloneFrom.clothPalette;
            this.armorPalette = cloneFrom.armorPalette;
            this.defaultFaction = cloneFrom.defaultFaction;
            this.defaultCombatTeam = cloneFrom.defaultCombatTeam;
            this.defaultHostile = cloneFrom.defaultHostile;
            this.aggressiveness = cloneFrom.aggressiveness;
            this.bravery = cloneFrom.bravery;
            this.honor = cloneFrom.honor;
            this.intelligence = cloneFrom.intelligence;
            this.defaultAI = cloneFrom.defaultAI;
            this.canBeMounted = cloneFrom.canBeMounted;
            this.mountedForceAnim = cloneFrom.mountedForceAnim;
            this.mountedAlwaysShareFacingRot = cloneFrom.mountedAlwaysShareFacingRot;
            this.mountedAdjustBodyPartPos = cloneFrom.mountedAdjustBodyPartPos;
            this.mountedAdjustYMod = cloneFrom.mountedAdjustYMod;
            this.mountedAdjustDepthMod = cloneFrom.mountedAdjustDepthMod;
            this.mountedAdjustDepthMod_fRot90 = cloneFrom.mountedAdjustDepthMod_fRot90;
            this.mountedAdjustDepthMod_fRot_0_180 = cloneFrom.mountedAdjustDepthMod_fRot_0_180;
            this.distBetweenTailParts = cloneFrom.distBetweenTailParts;
            this.journalID = cloneFrom.journalID;
            this.inventorySize = cloneFrom.inventorySize;
            this.defaultDialogNode = cloneFrom.defaultDialogNode;
            this.dialog_speechFont = cloneFrom.dialog_speechFont;
            this.dialog_tryCombat_overconfident_fight = cloneFrom.dialog_tryCombat_overconfident_fight;
            this.dialog_tryCombat_overconfident_peace = cloneFrom.dialog_tryCombat_overconfident_peace;
            this.dialog_tryCombat_confident_fight = cloneFrom.dialog_tryCombat_confident_fight;
            this.dialog_tryCombat_confident_peace = cloneFrom.dialog_tryCombat_confident_peace;
            this.dialog_tryCombat_uneasy_fight = cloneFrom.dialog_tryCombat_uneasy_fight;
            this.dialog_tryCombat_uneasy_flee = cloneFrom.dialog_tryCombat_uneasy_flee;
            this.dialog_tryCombat_scared_flee = cloneFrom.dialog_tryCombat_scared_flee;
            this.dialog_tryPeace_overconfident_fight = cloneFrom.dialog_tryPeace_overconfident_fight;
            this.dialog_tryPeace_overconfident_peace = cloneFrom.dialog_tryPeace_overconfident_peace;
            this.dialog_tryPeace_confident_fight = cloneFrom.dialog_tryPeace_confident_fight;
            this.dialog_tryPeace_confident_peace = cloneFrom.dialog_tryPeace_confident_peace;
            this.dialog_tryPeace_uneasy_fight = cloneFrom.dialog_tryPeace_uneasy_fight;
            this.dialog_tryPeace_uneasy_peace = cloneFrom.dialog_tryPeace_uneasy_peace;
            this.dialog_tryPeace_scared_peace = cloneFrom.dialog_tryPeace_scared_peace;
            this.dialog_tryPeace_scared_flee = cloneFrom.dialog_tryPeace_scared_flee;
            this.dialog_tryBribe_overconfident_fight = cloneFrom.dialog_tryBribe_overconfident_fight;
            this.dialog_tryBribe_overconfident_peace = cloneFrom.dialog_tryBribe_overconfident_peace;
            this.dialog_tryBribe_overconfident_bribe = cloneFrom.dialog_tryBribe_overconfident_bribe;
            this.dialog_tryBribe_confident_peace = cloneFrom.dialog_tryBribe_confident_peace;
            this.dialog_tryBribe_confident_bribe = cloneFrom.dialog_tryBribe_confident_bribe;
            this.dialog_tryBribe_uneasy_bribe = cloneFrom.dialog_tryBribe_uneasy_bribe;
            this.dialog_tryBribe_scared_bribe = cloneFrom.dialog_tryBribe_scared_bribe;
            this.anim_tryCombat_overconfident_fight = cloneFrom.anim_tryCombat_overconfident_fight;
            this.anim_tryCombat_overconfident_peace = cloneFrom.anim_tryCombat_overconfident_peace;
            this.anim_tryCombat_confident_fight = cloneFrom.anim_tryCombat_confident_fight;
            this.anim_tryCombat_confident_peace = cloneFrom.anim_tryCombat_confident_peace;
            this.anim_tryCombat_uneasy_fight = cloneFrom.anim_tryCombat_uneasy_fight;
            this.anim_tryCombat_uneasy_flee = cloneFrom.anim_tryCombat_uneasy_flee;
            this.anim_tryCombat_scared_flee = cloneFrom.anim_tryCombat_scared_flee;
            this.anim_tryPeace_overconfident_fight = cloneFrom.anim_tryPeace_overconfident_fight;
            this.anim_tryPeace_overconfident_peace = cloneFrom.anim_tryPeace_overconfident_peace;
            this.anim_tryPeace_confident_fight = cloneFrom.anim_tryPeace_confident_fight;
            this.anim_tryPeace_confident_peace = cloneFrom.anim_tryPeace_confident_peace;
            this.anim_tryPeace_uneasy_fight = cloneFrom.anim_tryPeace_uneasy_fight;
            this.anim_tryPeace_uneasy_peace = cloneFrom.anim_tryPeace_uneasy_peace;
            this.anim_tryPeace_scared_peace = cloneFrom.anim_tryPeace_scared_peace;
            this.anim_tryPeace_scared_flee = cloneFrom.anim_tryPeace_scared_flee;
            this.anim_tryBribe_overconfident_fight = cloneFrom.anim_tryBribe_overconfident_fight;
            this.anim_tryBribe_overconfident_peace = cloneFrom.anim_tryBribe_overconfident_peace;
            this.anim_tryBribe_overconfident_bribe = cloneFrom.anim_tryBribe_overconfident_bribe;
            this.anim_tryBribe_confident_peace = cloneFrom.anim_tryBribe_confident_peace;
            this.anim_tryBribe_confident_bribe = cloneFrom.anim_tryBribe_confident_bribe;
            this.anim_tryBribe_uneasy_bribe = cloneFrom.anim_tryBribe_uneasy_bribe;
            this.anim_tryBribe_scared_bribe = cloneFrom.anim_tryBribe_scared_bribe;
            this.iAmABoat = cloneFrom.iAmABoat;
            this.minimumCrew = cloneFrom.minimumCrew;
            this.value = cloneFrom.value;
            this.shipTileWidth = cloneFrom.shipTileWidth;
            this.boardingAnimationShake = cloneFrom.boardingAnimationShake;

            //Same as above
            DataManager.createObjectFromDict<ActorType>(this, v);
            foreach (string bpName in this.defaultBodyPartSprites.Keys)
            {
                if (!this.bodyPartSprites.ContainsKey(bpName))
                    this.bodyPartSprites.Add(bpName, new List<string>());
                if (this.bodyPartSprites[bpName].Contains(this.defaultBodyPartSprites[bpName]))
                    continue;
                this.bodyPartSprites[bpName].Add(this.defaultBodyPartSprites[bpName]);
            }
            if (!this.skinPalettes.Contains(this.skinPalette))
                this.skinPalettes.Add(this.skinPalette);
            if (!Data.palettes.ContainsKey(this.armorPalette))
                this.armorPalette = "pR";
            if (!Data.palettes.ContainsKey(this.skinPalette))
                this.skinPalette = "pG";
            if (!Data.palettes.ContainsKey(this.clothPalette))
                this.clothPalette = "pB";

            // This anchor ignores adjustStatusEffectsY, unlike the data-file constructor;
            // adjustStatusEffectsY is also not among the copied fields, so a value in v still
            // reaches adjustStatusEffectsX only.
            statusEffectAdjust = -Game1.tileCenter + new Vector2(-adjustSpriteX / 2 + adjustStatusEffectsX, 0);
            // As above, only the X status-effect adjustment and the sprite Y adjustment feed this
            // anchor; the Y status-effect adjustment is not added here.
            statusEffectAboveAdjust = new Vector2(adjustStatusEffectsX, -adjustSpriteY - Game1.tileSize * 1.5f);
        }

        /// <summary>
        /// This fetches new ActorValueEffects for the boat and does the copying of relevant variables to the actor
        /// </summary>
        public static void changeType(Actor actor, string newTypeID, bool changingFromOtherType = false, bool forceChangePalettes = false)
        {
            if (!Data.actorTypes.ContainsKey(newTypeID))
            {
                Game1.debug_error("No ActorType " + newTypeID + " found.");
                return;
            }
            ActorType actorType = Data.actorTypes[newTypeID];

            if (changingFromOtherType)
            {
                // Uses the actor's current type, read before actorTypeIDnum is overwritten further
                // down, to strip that type's constant and ruin effects before the new type's
                // effects are applied.
                foreach (string AvEffID in Data.actorTypes_array[actor.actorTypeIDnum].constantAvEffects)
                {
                    actor.removeAVEffect(AvEffID);
                }
                foreach (string AvEffID in Data.actorTypes_array[actor.actorTypeIDnum].ruinAvEffects)
                {
                    actor.removeAVEffect(AvEffID);
                }

                //reset the sprite to the default one. if the actor has a custom picture, having a default sprite makes it easy to go back. also prevents situations where custom worldmap sprites don't work
                actor.sprite = actorType.defaultSprite;
            }

            if (!actor.fearless)
                actor.fearless = actorType.fearless;

            actor.unarmoredPalette = actorType.armorPalette;

            // The skin palette is only replaced when switching types or when the actor has none,
            // and then only if the current skin is not one of the new type's skins, is blank, or a
            // change is forced.
            if (changingFromOtherType || actor.skinPalette == "")
                if (!actorType.skinPalettes.Contains(actor.skinPalette) || actor.skinPalette == "" || forceChangePalettes)
                    actor.skinPalette = actorType.skinPalette;

            //since the player character does not store it's own real palette needs, we simply never reset these two when the player changes actor class
            if ((actorType.armorPalette != "" && actor.armorPalette == "") || forceChangePalettes)
                actor.armorPalette = actorType.armorPalette;
            else if (actor.armorPalette == "" || forceChangePalettes)
                actor.armorPalette = actor.unarmoredPalette;

            if (actor.clothPalette == "" || forceChangePalettes)
                actor.clothPalette = actorType.clothPalette;

            if (actor.faction == "")
                actor.faction = actorType.defaultFaction;

            if (actor.combatTeam == "")
                actor.combatTeam = actorType.defaultCombatTeam;

            // On a first setup the type's detect AoE is always taken; when switching, it is only
            // replaced if the actor still has the old type's value, so an actor-specific detect
            // AoE survives the switch.
            if (!(changingFromOtherType) || actor.detectAoE == Data.actorTypes[actor.actorTypeID].detectAoE)
                actor.detectAoE = actorType.detectAoE;

            actor.setMovementType(actorType.movementType);

            foreach (string bpName in actorType.defaultBodyPartSprites.Keys)
            {
                // Body parts are only handled when the actor's class is known; otherwise no part
                // sprite of the type is applied at all.
                if (!Data.actorClasses.ContainsKey(actor.actorClass))
                    continue;
                // A class sprite for this part wins unless the type lists the part as taking
                // priority over the class.
                if (Data.actorClasses[actor.actorClass].bodyPartSprites.ContainsKey(bpName) && !actorType.partSpritesThatTakePriorityOverClass.Contains(bpName))
                    continue;
                // Keeps the actor's current part sprite when it is already one of the type's
                // allowed variants, so a random variant is not reset to the default.
                if (actorType.bodyPartSprites.ContainsKey(bpName))
                    if (actor.getBodyPart(bpName) != null)
                        if (actorType.bodyPartSprites[bpName].Contains(actor.getBodyPart(bpName).sprite))
                            continue;
                actor.setBodyPart(bpName, actorType.defaultBodyPartSprites[bpName]);
            }

            // Parts the old type forced over the class go back to the class sprite, unless the new
            // type also forces them; this runs before actorTypeID is updated so it still names the
            // old type.
            if (Data.actorTypes.ContainsKey(actor.actorTypeID))
            {
                foreach (string bpName in Data.actorTypes[actor.actorTypeID].partSpritesThatTakePriorityOverClass)
                {
                    if (actorType.partSpritesThatTakePriorityOverClass.Contains(bpName))
                        continue;
                    if (!Data.actorClasses.ContainsKey(actor.actorClass))
                        continue;
                    if (!Data.actorClasses[actor.actorClass].bodyPartSprites.ContainsKey(bpName))
                        continue;
                    actor.setBodyPart(bpName, Data.actorClasses[actor.actorClass].bodyPartSprites[bpName]);
                }
            }

            //worried that this will display where it shouldn't when used in combat
            if (!(actor.skinPalette == "" && actor.armorPalette == "") || actor.clothPalette != "")
            {
                if (actor.armorPalette == "")
                    actor.armorPalette = "pR";
                if (actor.clothPalette == "")
                    actor.clothPalette = "pB";
            }
            if (actor.animator != null)
                actor.animator.idleAnimName = actorType.idleAnim;

            // The type ID and number are only updated here, after all lookups of the old type
            // above are done.
            actor.actorTypeID = newTypeID;
            actor.actorTypeIDnum = actorType.IDnum;

            foreach (string avEffectID in actorType.constantAvEffects)
            {
                // These flags are set on the shared effect definition in Data.avEffects, so they
                // hold for every actor using that effect, not only this one.
                Data.avEffects[avEffectID].hideAllEffects = true;
                Data.avEffects[avEffectID].showNoDescription = true;
                // Removing first keeps the effect from being stacked when the same type is applied
                // again.
                actor.removeAVEffect(avEffectID);
                actor.applyAVEffect(Data.avEffects[avEffectID]);
            }

            // Party actions and quickslots are only rebuilt once a game has loaded and only when
            // switching types, not during first setup.
            if (Game1.firstGameLoaded)
            {
                if (changingFromOtherType)
                {
                    if (actor.controllable)
                        Game1.currentGameState.setup_actionsOfPartyActor(actor.ID, true);

                    if (ZoneManager.I.getCurrentActor() == actor)
                        InputManager.I.reassignQuickslotAbilities(actor.ID);
                }
            }

            // Runs last, so the type's value overrides beat anything set earlier in this method.
            DataManager.createObjectFromDict<Actor>(actor, actorType.valuesDictOverrides);
        }

        /// <summary>
        /// Strips the constant effects of every known type, then applies only those of the actor's
        /// current type, so stale effects from any earlier type are cleared.
        /// </summary>
        public static void refreshAVEffects(Actor actor)
        {
            foreach (ActorType type in Data.actorTypes.Values)
            {
                foreach (string avEffectID in type.constantAvEffects)
                {
                    actor.removeAVEffect(avEffectID);
                }
            }

            foreach (string avEffectID in Data.actorTypes_array[actor.actorTypeIDnum].constantAvEffects)
            {
                ActorValueEffect avEffect = Data.avEffects[avEffectID];
                avEffect.hideAllEffects = true;
                avEffect.showNoDescription = true;
                actor.applyAVEffect(avEffect);
            }
        }

        /// <summary>
        /// Boat funcs
        /// </summary>
        public string getBoatStatsDescription()
        {
            // Builds markup text for the boat panel: name and price, then HP and cargo, crew and
            // cannon slots, then move distance with downwind and upwind values.
            string text = "";
            text += name + "      <color=Gold>$" + value.ToString();
            text += "<n=><color=><font=thickIcons><br=>";
            // Throws KeyNotFoundException if TrueHPMax, cargo, moveDistance, downwind or upwind is
            // missing from defaultValues, that is if the AV is not defined in Data.avs and not set
            // by the type.
            text += "<icon=HP_boat>" + defaultValues["TrueHPMax"].ToString();
            text += "<setX=44>";
            text += "<icon=cargo>" + defaultValues["cargo"].ToString();
            text += "<n=>";
            text += "<icon=crewMod>" + minimumCrew.ToString();
            text += "<setX=44>";
            // The inventory size is shown as the cannon count; the default of -1 would display as
            // -1.
            text += "<icon=cannon>" + inventorySize.ToString();
            text += "<n=>";
            text += "<icon=moveDistance_boat>" + defaultValues["moveDistance"].ToString();
            text += " <icon=downwind><adjX=1>" + defaultValues["downwind"].ToString();
            text += " <icon=upwind><adjX=1>" + defaultValues["upwind"].ToString();

            return text;
        }
    }
}
