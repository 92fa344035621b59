using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    public partial class Actor
    {
        public const int statusEffectAnimFrames = 6;
        public const int statusEffectSlowAnimFrames = 4;
        private const float setHPTimerTo = 1.8f;

        //SEE THE DATA FOR THIS IN "ActorType.cs"
        //This is just a list of definite actor values, not including any values listed "customActorValues" in an ActorType file. 
        private float[] baseValues;

        public Dictionary<string, float> numRanksBought;

        #region Identification Variables
        public string name;

        /// <summary>
        /// The battle ID is read from the actors folder to determine any filed-out parameters that would be relevant to battle
        /// Note that all "Battle ID"s must be unique, and cannot be duplicates of a zone file name or a skillset file name / location folder name.
        /// </summary>
        public string ID;

        public string actorTypeID;

        /// <summary>
        /// The salient or prominant property of this actor, that marks them as a member of a certain class with special abilities. Something that has literally been "called in" to the moment upon request. "Pilgrim,"
        /// "Labor Worker," "Spider," and "Skeleton" are examples. They are determined by the ActorClass file.
        /// </summary>
        public string actorClass = "none";

        /// <summary>
        /// Another class that this character can also function as.
        /// </summary>
        public string secondaryClass = "";

        /// <summary>
        /// Another class that this character can also function as.
        /// </summary>
        public string actorClass3 = "";

        /// <summary>
        /// Another class that this character can also function as.
        /// </summary>
        public string actorClass4 = "";

        /// <summary>
        /// This will make the sprite draw behind/in front/etc regardless of the sprite's class
        /// </summary>
        public List<string> partSpritesThatTakePriorityOverClass;
        #endregion

        #region Combat / Value Data Variables
		public string combatLabel = "";

		public Color combatLabel_color = Color.White;

		public float showHPTimer = 0f;

		//Statements and Flavor Messages
		public string statementPrefix = "";

		/// <summary>
		/// "data" for the lua
		/// </summary>
		public float aiVarX = 0f;

		public float aiVarY = 0f;

		public float aiVarX2 = 0f;

		public float aiVarY2 = 0f;

		/// <summary>
		/// represents that this has fallen unconcious or been knocked out and is injured, but has not actually died and is not "permanent dead".
		/// Many, but not all, functions in the game make sure to check for incapacitated status before and against outcomes.
		/// For example, a long range missle attack will discount any incapacitated actors: they will not respond, they will not get an interrupt, and they will not have their location scanned to see if they are in danger of the missle attack or not.
		/// Spellcasting does the opposite: any actors who are incapacitated get an interrupt for free and have their position scanned by upcoming aoes.
		/// You should be able to check for this on a case by case basis in the power and item functions, as it is quite unique.
		/// </summary>
		public bool incapacitated = false;

		/// <summary>
		/// An otherwise controlled character (like a player) can be controlled part-manually (when it's their turn) and part-automatically (behaving by their lua AI file) if this flag is true. If true, they are still being controlled by the player
		/// </summary>
		public bool controllable = false;

		/// <summary>
		/// can be in combat either against or for you
		/// </summary>
		public bool hostile
		{
			get
			{
				return _hostile;
			}

			set
			{
				// The "aggro" signal goes out only when hostile changes from false to true.
				// Because _hostile starts true, the constructors' hostile = true sends nothing
				// unless hostile was cleared first.
				if (!_hostile && value)
					LuaManager.I.sendSignal_toOneActor(this, "aggro", "");
				_hostile = value;
			}
		}
		private bool _hostile = true;

		public bool canAttractAttention = true;

		public bool playerCanOpenInv = false;

		public string sprite = "";

		public bool fearless = false;

		public bool unkillable = false;

		public bool canManipCorpse = true;

		/// <summary>
		/// Will check for difficulty mode. remove this if the actor isn't something that's going to behave apropriately when overbuffed.
		/// </summary>
		public bool canApplyDifficultyMods = true;

		public bool difficultyModeSupportAbilAdded = false;

		public bool male = false;

		public bool givesXP = true;

        public int turnsSpentUnableToMove = 0;

        #region HP and MP stuff
        public float damageTaken = 0;
        public float timesKOd = 0;
		public float totalXP = 0;
		public float HPBeforeLastHPDamageTaken = 0;
		public float lastHPDamageTaken = 0;
		public float lastHPDamageTaken_timer = 0;
		public int lastHPDamageTaken_actTimerNumber = 0;
		private float HPReducedFromMaxCap = 0;
		private float MPReducedFromMaxCap = 0;
#endregion

		/// <summary>
		/// can sometimes flag over and die when incapacitated -- make sure to double check with this flag
		/// </summary>
		public bool canDespawn = false;

		public bool alreadyKOdOnce = false;

		public bool alreadyLostMaxHPThisCombat = false;
#endregion
		#region Appearance Variables
		public Dictionary<string, BodyPart> bodyParts;

		public bool canEditAppearance = true;

		public bool canLootCorpse = true;

		Vector2 previousTrailPartDrawnOffset = Vector2.Zero;

		int moveInwardToTailPart = -1;

		public string skinPalette = "";
		public string clothPalette = "";
		public string armorPalette = "";
		public string unarmoredPalette = "pUnarmored";

		public string _skinPalette
		{
			get
			{
				// While paletteOverride is non-empty, all three palette getters return it. The
				// setters always write the underlying field, so the stored palettes come back once
				// the override is cleared.
				if (paletteOverride != "") return paletteOverride;
				else return skinPalette;
			}
			set
			{
				skinPalette = value;
			}
		}
		public string _clothPalette
		{
			get
			{
				if (paletteOverride != "") return paletteOverride;
				else return clothPalette;
			}
			set
			{
				clothPalette = value;
			}
		}
		public string _armorPalette
		{
			get
			{
				if (paletteOverride != "") return paletteOverride;
				else return armorPalette;
			}
			set
			{
				armorPalette = value;
			}
		}

		internal bool visible = true;
		public float invisibleTimer = 0f;
		private bool flickering = false;
		private float flickerTimer = 0f;
		internal float drawLightsEvenWhenInvisibleTimer = 0f;
#endregion
		#region Control Variables 
		public bool canControlFullyIfControllable = true;
        public float actualRot = 0;
        private float _facingRot;
        public float facingRot
        {
            get
            {
                return _facingRot;
            }
            set
            {
                // A type with lockFacingRotTo other than -1 ignores the value given. This reads
                // actorTypeIDnum, so it must be valid before facingRot is first assigned.
                if (Data.actorTypes_array[actorTypeIDnum].lockFacingRotTo != -1f)
                    _facingRot = Data.actorTypes_array[actorTypeIDnum].lockFacingRotTo;
                else
                    _facingRot = value;
            }
        }
        public int favoredHand = 0;
        public string dialogNodeID = "";
        public bool factionBoss = false;
        public string faction = "none";
        public string movementType = "";
        public string detectAoE = "";
		public string combatTeam = "";
		public string combatMusicOverride = "";
		public string idleAnimOverride = "";

		/// <summary>
		/// this stuff is used to encourage the ai to not keep switching weapons back and forth.
		/// Weapons only switch if there is a reason!
		/// This stuff also takes priority over the appearance overrides (which are only cosmetic).
		/// </summary>
		public float keepWeaponsUnsheathedTimer = 0f;

		public float keepWeaponsSheathedTimer = 0f;

		/// <summary>
		/// not sure why i coded it backwards for this one, but you basically set it to like 1 and then use this to guard agaisnt the = 0. needed to do this sort of causalyt layering
		/// bc wait for input was causing a crash if it was called right away fter another animation was done inside the same zero loop
		/// </summary>
		public float dontInterruptAnimationWithAnimateIdle_timer = 0f;

		#endregion
		#region Travel and Position Variables
		//movementandposition
		public Vector2 position;

        public Vector2 offset;

       //these are calculated in the draw class or else just duplicated from position tile.
       internal Rectangle sourceRect;

        public Vector2 movementInputs;

        public Vector2 movement;

        public float movementSpeed;

        private Vector2 excessMovement;

        public Vector2 destination;

        public ActorState state;

		public AreaOfEffect movementAoE;


		//CONTAINERS:
		public Container inventory;

		public Container gateItems;


		//SPECIAL PHYSICS HANDLING:
		internal bool intangible = false;

		internal float ignoreCollisionsTimer = -1;

		//MOUNTS:
		public string mountedOn = "";

		public string mountedBy
		{
			get
			{
				return _mountedBy;
			}
			set
			{
				// Losing a rider ends the mount: when an actor with possess >= 1 has a non-empty
				// mountedBy changed to "", it is dealt -9999 HP. Setting the same value again, or
				// setting it while it was already "", has no effect on HP.
				if (_mountedBy != "")
					if (getActorValue(Data.avIndex_possess, true, false) >= 1f)
						if (value != mountedBy)
							if (value == "")
								modifyAV("HP", -9999f);
				_mountedBy = value;
			}
		}
		private string _mountedBy = "";
		#endregion

		//ENGINE ONLY:
		internal float dontUpdateTimer = -1f;

		public bool enabled = true;

		#region Animatior Junk
		//END TURN CHANGING OF SPRITES DONE HERE
		public Animator animator;

        #endregion

        #region LuaRunner Junk
        public LuaRunner ai_lua; //if null, then there is no lua runner
        #endregion

        //STUFF FOR THE LUA TO WORK OFF OF:
        public bool debugging = false;

        /// <summary>
        /// Updated is here in case I want to update this actor to recieve anycommands once outside of the game (it's server-end lua being pushed in)? then this is the flag for whether I need to set it to its target position with no interpolation or anything.
        /// </summary>
        internal bool updated = false;

        internal bool updatedAI = false;

        internal float luaWaitTimer = 0;

        //Camera
        internal bool highlight = false;

		internal float highlightTimer = 0;

		private string paletteOverride = "";

		private float paletteOverrideTimer = -1;

		//important aitarget stuff: not just frequently used in lua to set aitarget, but I need to find a way to get a single, common action target that
		//I can open up outside of the action and item classes
		/// <summary>
		/// Should be init as "". If an AITarget is set, it will continue to not use autoactions and header back to that instead.
		/// This should be reset after an action has completed OR when the actor has moved to a destination.
		/// If it's an item ID, it should be viable to equip. 
		/// Right clicking while in combat or slay (set via lua) will also set this value. It will reset to "" when the actor has reached this destination (in case of an item, at least)
		/// </summary>
		public string aiTarget
		{
			get
			{
				return _aiTarget;
			}

			set
			{
				// Clearing a set target also clears the path and destination and zeroes movement
				// input. -Vector2.One is the "no destination" value used in the constructors.
				// state must already exist here, or Clear() will throw.
				if (value == "" && _aiTarget != "")
				{
					//skip testing of AI targets, go back to autoactions
					state.path.Clear();
					destination = -Vector2.One;
					movementInputs = Vector2.Zero;
				}
				else if (_aiTarget == "" && value != "")
				{
					//queue up AI automatic behavior
					_aiTarget = value;
				}
				_aiTarget = value;
			}
		}
		public string _aiTarget = "";

		public float aggressiveness = 0.5f;
		public float bravery = 0.5f;
		public float honor = 0.5f;
		public float intelligence = 0.5f;

        /// <summary>
        /// Boons help the ai. ONLY for code creating AI of various sorts. not available in lua
        /// </summary>
        public float aiRating_bonusToNotMoving = 0;
        public float aiRating_priorityMult = 1f;
        public float ai_extraTime = 0;

		//MUST use setters/getters for all these arrays!	
		public Dictionary<string, float> actions_timesUsed;

		public int actorTypeIDnum;
		public Dictionary<string, string> chosenAbilityOfEachClass;

		internal float depthMod = 0;
		public Vector2 pform_veloc = Vector2.Zero;
		internal float tempMovementSpeed = 0;
		internal float canTriggerAnotherPressureMoveActionTimer = 0;
		internal float doNotCheckForStuckInWallTimer = 0;
		internal float ignoreMoveCostSpeedChangeTimer = 0;
		internal bool reacting = false;
		public List<ActorValueEffect> activeEffects;
		public List<Actor> crew = null;
		public List<string> supportAbilities = null;
		public TileCoord positionTC
		{
			get
			{
				// Adding 0.5 before truncating rounds to the nearest tile for non-negative
				// coordinates, e.g. 2.6 gives 3 and 2.4 gives 2. Negative values truncate toward
				// zero, so the -1 "no destination" gives tile (0,0) through destinationTC.
				return new TileCoord((int)(position.X + 0.5f), (int)(position.Y + 0.5f));
			}
			set
			{
				position = new Vector2(value.X, value.Y);
			}
		}
		public TileCoord destinationTC
		{
			get
			{
				return new TileCoord((int)(destination.X + 0.5f), (int)(destination.Y + 0.5f));
			}
			set
			{
				destination = new Vector2(value.X, value.Y);
			}
		}

		#region LATER CREATION STUFF
        public Actor(string ID = "Mud", string actorTypeID = "man", string actorClass = "none", float positionX = 0, float positionY = 0, float facingRot = 90, bool controllable = false)
        {
            name = Data.actorTypes[actorTypeID].name;
            this.ID = ID;
            this.actorTypeID = actorTypeID;
			actorTypeIDnum = 0;
            this.facingRot = facingRot;
            this.controllable = controllable;

            //unique to this actor:
            sprite = Data.actorTypes[actorTypeID].defaultSprite;
            
            //START BY CREATING NEW BODY PARTS
            bodyParts = Data.bodyStructures[Data.actorTypes[actorTypeID].bodyStructure].makeNewBodyParts();

            //UNIQUE VALUES DEFINED HERE!
            activeEffects = new List<ActorValueEffect>();
			partSpritesThatTakePriorityOverClass = new List<string>();
			baseValues = new float[Data.avs.Count];
			foreach (string s in Data.actorTypes[actorTypeID].defaultValues.Keys)
				baseValues[Data.avs[s].IDnum] = Data.actorTypes[actorTypeID].defaultValues[s];

			bravery = Data.actorTypes[actorTypeID].bravery;
			honor = Data.actorTypes[actorTypeID].honor;
			intelligence = Data.actorTypes[actorTypeID].intelligence;
			aggressiveness = Data.actorTypes[actorTypeID].aggressiveness;

			if (Data.actorTypes[actorTypeID].iAmABoat)
				crew = new List<Actor>();

			numRanksBought = new Dictionary<string, float>();
			chosenAbilityOfEachClass = new Dictionary<string, string>();

			movementAoE = new AreaOfEffect(false, true, 3, 1, false, false, false, false, false, false, AoEShapeType.walkpath);

			int invSize = 9;
			if (Data.actorTypes[actorTypeID].humanoid) invSize = 9;
			if (Data.actorTypes[actorTypeID].inventorySize != -1) invSize = Data.actorTypes[actorTypeID].inventorySize;

			if (Data.actorTypes[actorTypeID].iAmABoat)
            {
                inventory = new Container(this.ID, invSize, 9999, false, false, false);
				inventory.canOnlyContainItemsWithThisProperty = ItemType.specialProperty.shipWeapon;
            }
            else
                inventory = new Container(ID, invSize);

			gateItems = new Container(ID + "_gate", 9, 100000f);
			
			//init default
			state = new ActorState(false);

			//void the actortype so the varsvargsystem doesn't think we need to create something new
			this.actorTypeID = "";
			actorTypeIDnum = 0;
			ActorType.changeType(this, actorTypeID, false, false);

            ActorClass.changeClass(this, actorClass);
			secondaryClass = "";

            // armorPalette starts as unarmoredPalette ("pUnarmored"). When the type names an armor
            // palette, that palette replaces both of them.
            armorPalette = unarmoredPalette;
            if(Data.actorTypes[actorTypeID].armorPalette != "")
            {
                armorPalette = Data.actorTypes[actorTypeID].armorPalette; unarmoredPalette = Data.actorTypes[actorTypeID].armorPalette;
            }

            position = new Vector2(positionX, positionY);
			
            movement = Vector2.Zero;
            movementInputs = Vector2.Zero;

            destination = -Vector2.One;

            movementSpeed = Data.actorTypes[actorTypeID].movementSpeed;

			actions_timesUsed = new Dictionary<string, float>();
			
			// These assignments override the controllable argument stored earlier, so an actor
			// made with this constructor always ends up with controllable false.
			hostile = true;
            controllable = false;

			animator = new Animator(bodyParts, Data.actorTypes[actorTypeID].idleAnim);
			animateIdle();
            ai_lua = new LuaRunner("idle");

            movementAoE.faction = faction;
            movementAoE.arc = false;
            setMovementType(movementType);

			supportAbilities = new List<string>();
			// Three empty support-ability slots are added. The loading constructor pads to the
			// same count of 3.
			supportAbilities.Add("");
			supportAbilities.Add("");
			supportAbilities.Add("");
			checkShieldBonus();

			assignRandomGender();

            extendTailBackward(false);

            refreshStatModifiers(true);
        }

        /// <summary>
        /// For grabbing actors from files during battle setup
        /// For new files, you should be calling cloneActor!
        /// </summary>
        /// <param name="v"></param>
        /// <param name="canLoadActionsQuickslotData"></param>
        public Actor(Dictionary<string, string> v, bool canLoadActionsQuickslotData = false)
        {
            // A missing "actorTypeID" key throws here. An unknown type falls back to "dummy", and
            // the later checks repeat that fallback because the dictionary load can change
            // actorTypeID again.
            actorTypeID = v["actorTypeID"];
			if (!Data.actorTypes.ContainsKey(actorTypeID))
			{
				actorTypeID = "dummy"; //TYPOSAVERULE
			}
			actorTypeIDnum = Data.actorTypes[actorTypeID].IDnum;


            if (v.ContainsKey("hostile"))
                hostile = bool.Parse(v["hostile"]);

			//For ALL actors, make sure this resets every time:
			alreadyLostMaxHPThisCombat = false;

			supportAbilities = new List<string>();
			activeEffects = new List<ActorValueEffect>();
			numRanksBought = new System.Collections.Generic.Dictionary<string, float>();
			actions_timesUsed = new Dictionary<string, float>();
			chosenAbilityOfEachClass = new Dictionary<string, string>();
			partSpritesThatTakePriorityOverClass = new System.Collections.Generic.List<string>();

            if (!Data.actorTypes.ContainsKey(actorTypeID))
            {
                actorTypeID = "dummy";
                actorTypeIDnum = 0;
            }
			//these are seen too late to be affected by initial inventory
			movementSpeed = Data.actorTypes_array[actorTypeIDnum].movementSpeed;
			sprite = Data.actorTypes_array[actorTypeIDnum].defaultSprite;
			bravery = Data.actorTypes_array[actorTypeIDnum].bravery;
			honor = Data.actorTypes_array[actorTypeIDnum].honor;
			intelligence = Data.actorTypes_array[actorTypeIDnum].intelligence;
			aggressiveness = Data.actorTypes_array[actorTypeIDnum].aggressiveness;

			if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
				crew = new List<Actor>();

			// A destination of -1 means none, so the AI sets its own. Without it, actors wait for
			// a signal that never comes.
			destination = -Vector2.One; //this is SUPER IMPORTANT TO MAKE SURE THIS IS HERE. otherwise your spiders will be waiting for some signal to tell them to set destinations, and since there's no destinations they'll just sit there


			// Fields are filled by name from the dictionary. Everything after this line corrects
			// or overrides what that load set.
			DataManager.createObjectFromDict<Actor>(this, v);

			//IMPORTANT STUFF HAPPENING
			if (!Data.actorTypes.ContainsKey(actorTypeID))
			{
				actorTypeID = "dummy"; //TYPOSAVERULE
				actorTypeIDnum = 0;
            }
			bodyParts = Data.bodyStructures[Data.actorTypes_array[actorTypeIDnum].bodyStructure].makeNewBodyParts();
			if (ZoneManager.I.combatMode)
			{
				// An act timer is added only in combat, when the data has a "timer" entry and the
				// zone has no timer for this ID yet, so reloading the same actor doesn't add a
				// second one.
				if (v.ContainsKey("timer"))
					if (ZoneManager.I.z.getActTimerWithID(this.ID) == null)
					{
						ActTimer t = new ActTimer(ID, getActorValue("actTime", true, false), ZoneManager.I.z.getUnusedActTimerIDNum());
						t.timer = float.Parse(v["timer"]);
						ZoneManager.I.z.actTimers.Add(t);
					}
			}

			//CORRECT THE BASE VALUES

			//grab the new base actor values THIS DOESN'T DO INVENTORY STUFF -> this gets the default values FIRST
			baseValues = new float[Data.avs.Count];
			foreach (string s in Data.actorTypes_array[actorTypeIDnum].defaultValues.Keys)
				baseValues[Data.avs[s].IDnum] = Data.actorTypes_array[actorTypeIDnum].defaultValues[s];

			//THEN overwrite them with what's on the save file (this includes all the skills, inventory, etc. stuff)
			foreach (string s in Data.avs.Keys)
				if (Data.avs[s].recordInActorData)
					if (v.ContainsKey(s))
                        baseValues[Data.avs[s].IDnum] = float.Parse(v[s]);

            //--------------class stuff now overwrites these
            //then overwrite them with what's on the save file (this includes all the skills, inventory, etc. stuff)
            foreach (string s in Data.actions.Keys)
            {
                if (v.ContainsKey(s))
					if (Data.avs.ContainsKey(s))
						baseValues[Data.avs[s].IDnum] = float.Parse(v[s]);
            }
            foreach (string s in Data.supportAbilities.Keys)
            {
                if (v.ContainsKey(s))
					if (Data.avs.ContainsKey(s))
						baseValues[Data.avs[s].IDnum] = float.Parse(v[s]);
            }
			// This assumes each class's XP value and its "_total" and "_stars" values are all
			// registered in Data.avs. If one of those keys is in the data but not registered, the
			// lookup throws.
			foreach (ActorClass ac in Data.actorClasses.Values)
			{
				if (v.ContainsKey(ac.actorValueXP))
					baseValues[Data.avs[ac.actorValueXP].IDnum] = float.Parse(v[ac.actorValueXP]);
				if (v.ContainsKey(ac.actorValueXP + "_total"))
					baseValues[Data.avs[ac.actorValueXP + "_total"].IDnum] = float.Parse(v[ac.actorValueXP + "_total"]);
				if (v.ContainsKey(ac.actorValueXP + "_stars"))
					baseValues[Data.avs[ac.actorValueXP + "_stars"].IDnum] = float.Parse(v[ac.actorValueXP + "_stars"]);
			}
			//--------------
			// THIS MUST BE REDONE EVERY TIME YOU CHANGE INVENTORY!!!!!
			movementAoE = new AreaOfEffect(false, true, 3, 1, false, false, false, false, false, false, AoEShapeType.walkpath);

			//I STILL NEED TO SET TYPE ONE MORE TIME BC ITEMS WEREN'T TAKEN INTO CONSIDERATION N FIRST TIME. BUT IT'S JUST THE RIGHT PLACE TO DO IT!!!
			ActorType.changeType(this, actorTypeID, false, false);

            ActorClass.changeClass(this, actorClass);
			//secondaryClass is set from the dictionary automatically and then changeClass overrides it to ""

			if (skinPalette != "" || armorPalette != "" || clothPalette != "")
			{
				if (armorPalette == "") armorPalette = "pR";
				if (clothPalette == "") clothPalette = "pB";
			}

			//some final corrections to make sure weird custom formats ("torso/jacket*leather") are always broke down and reformatted correctly
			if (v.ContainsKey("unarmoredPalette"))
				this.unarmoredPalette = v["unarmoredPalette"];

            if (v.ContainsKey("headSprite")) if (bodyParts.ContainsKey("head")) bodyParts["head"].sprite = (string)v["headSprite"];
            if (v.ContainsKey("faceSprite")) if (bodyParts.ContainsKey("face")) bodyParts["face"].sprite = (string)v["faceSprite"];
            if (v.ContainsKey("legsSprite")) if (bodyParts.ContainsKey("legs")) bodyParts["legs"].sprite = (string)v["legsSprite"];
            if (v.ContainsKey("armLSprite")) if (bodyParts.ContainsKey("armL")) bodyParts["armL"].sprite = (string)v["armLSprite"];
            if (v.ContainsKey("armRSprite")) if (bodyParts.ContainsKey("armR")) bodyParts["armR"].sprite = (string)v["armRSprite"];
            if (v.ContainsKey("torsoSprite")) if (bodyParts.ContainsKey("torso")) bodyParts["torso"].sprite = (string)v["torsoSprite"];
            if (v.ContainsKey("shoulderLSprite")) if (bodyParts.ContainsKey("shoulderL")) bodyParts["shoulderL"].sprite = (string)v["shoulderLSprite"];
            if (v.ContainsKey("shoulderRSprite")) if (bodyParts.ContainsKey("shoulderR")) bodyParts["shoulderR"].sprite = (string)v["shoulderRSprite"];
            if (v.ContainsKey("backSprite")) if (bodyParts.ContainsKey("back")) bodyParts["back"].sprite = (string)v["backSprite"];
            if (v.ContainsKey("frontSprite")) if (bodyParts.ContainsKey("front")) bodyParts["front"].sprite = (string)v["frontSprite"];
            if (v.ContainsKey("bodySprite")) if (bodyParts.ContainsKey("body")) bodyParts["body"].sprite = (string)v["bodySprite"];

			// When "x" is present, "y" must be present too, or the lookup throws.
			if (v.ContainsKey("x")) position = new Vector2(float.Parse(v["x"]), float.Parse(v["y"]));
			movement = Vector2.Zero;
			movementInputs = Vector2.Zero;

			if (v.ContainsKey("facingRot")) facingRot = float.Parse(v["facingRot"]);
			if (v.ContainsKey("detectAoE")) detectAoE = v["detectAoE"];
			if (v.ContainsKey("combatTeam")) combatTeam = v["combatTeam"];
			if (v.ContainsKey("mountedOn")) mountedOn = v["mountedOn"];
			// This goes through the mountedBy setter, so the possess/HP rule applies during
			// loading.
			if (v.ContainsKey("mountedBy")) mountedBy = v["mountedBy"];

            if (v.ContainsKey("canSwap")) state = new ActorState(bool.Parse(v["canSwap"]));
			else state = new ActorState(false);

            if (v.ContainsKey("aiScript")) ai_lua = new LuaRunner(v["aiScript"]);
			else ai_lua = new LuaRunner("");

			//set inventory
			int invSize = 9;
			if (Data.actorTypes[actorTypeID].humanoid) invSize = 9;
			if (Data.actorTypes[actorTypeID].inventorySize != -1) invSize = Data.actorTypes[actorTypeID].inventorySize;

			//MOST INVENTORIES SHOULD BE IN ACTOR TYPES NOT PLACED IN THESE INDIVIDUAL ACTOR FILES
			if (Data.actorTypes[actorTypeID].iAmABoat)
            {
                inventory = new Container(ID, invSize, 9999f, false, false, false);
				inventory.canOnlyContainItemsWithThisProperty = ItemType.specialProperty.cargo;
			}
            else
                inventory = new Container(ID, invSize);

            gateItems = new Container(this.ID + "_gate", 9, 100000f);

			// An actor loaded as incapacitated is marked as updated, knocked out again, and given
			// its "dead" animation. Otherwise it starts on idle.
			string _animation = getAnim("idle");
			if(incapacitated) _animation = getAnim("dead");
			animator = new Animator(bodyParts, _animation);
			if (incapacitated)
			{
				updated = true;
				updatedAI = true;
				becomeIncapped(true, true);
				animator.Animate(_animation, 99f);
            }
			else
				this.animateIdle();

			// Despawnable actors that give no XP are hidden when a save loads, unless this is the
			// first visit to the zone or a new save is loading.
			if (canDespawn && !givesXP) //give better names later - this is important bc when they check for removal it's checking on !isUserControllable()
			{
				if (InputManager.I.loading)
					if (!ZoneManager.I.firstTimeEnteringThisZone && !Game1.loading_newSave) // !GM.loading_newSave makes sure that when you reload your previous game hitting retry you keep this new data
                    {
						modifyAV("invisible", 1);
						visible = false;
					}
			}

			movementAoE.faction = this.faction;
            movementAoE.arc = false;
            setMovementType(movementType);

			while (this.supportAbilities.Count < 3) this.supportAbilities.Add("");

			// Class names that aren't registered are cleared to "" after changeClass has already
			// run with them.
			if (!Data.actorClasses.ContainsKey(actorClass)) actorClass = "";
			if (!Data.actorClasses.ContainsKey(secondaryClass)) secondaryClass = "";

            extendTailBackward(false);

			//FORMAT CORRECTRS
			if (!Data.palettes.ContainsKey(armorPalette)) armorPalette = "pR";
			if (!Data.palettes.ContainsKey(unarmoredPalette)) unarmoredPalette = "pR";
			if (!Data.palettes.ContainsKey(skinPalette)) skinPalette = "pG";
			if (!Data.palettes.ContainsKey(clothPalette)) clothPalette = "pB";

			//INTERRUPT DATA COPYING: if I need to copy actors around, this extra bit of data needs to go with it.
			if(canLoadActionsQuickslotData)
			if(Game1.currentGameState != null) 
			{
				bool containsAnyActionKey = false;
				// Quickslot actions are rebuilt only when there is a game state and at least one
				// key from "action0" to "action11" is present.
				for (int i = 0; i < 12; i += 1)
				{
					if (v.ContainsKey("action" + i.ToString()))
					{
						containsAnyActionKey = true;
						break;
					}
				}
				if (containsAnyActionKey)
					Game1.currentGameState.createActionsOfActorFromDict(ID, v); //don't waste time loading if there's no point
			}
		}
		#endregion
        #region INTERNAL
        public static Actor cloneActor(Actor cloneFrom, string uniqueID = "", bool refreshCloneFromStats = false)
        {
			#region REFRESH
			//I refresh this here bc otherwise it takes on all the appearance stuff of whatever was currently equipped
			if (refreshCloneFromStats)
			{
				cloneFrom.doneLoadingActorData();
			}
			#endregion
			#region RECREATE THE OTHER ACTOR FROM THE TO TXT SNAPSHOT
			// The clone is made by writing the source out as text and reading it back in through
			// DataManager. The new actor comes back in DataManager.mostRecentActor, which is
			// cleared afterwards so a later read doesn't hand out the same object again.
			string savedOldActor = cloneFrom.ToString("[ActorClone]");
			DataManager.readInTextFileData(savedOldActor, false);
			Actor newActor = DataManager.mostRecentActor;
			DataManager.mostRecentActor = null;
			#endregion
			// Only an empty name or "?" is replaced. A gender is always rolled for the clone, even
			// when the name is kept.
			if (newActor.name == "" || newActor.name == "?")
				newActor.assignRandomName();
			newActor.assignRandomGender();
			// With no uniqueID the clone gets the source ID plus "_Copy". Cloning the same source
			// twice without an ID gives two actors with the same ID, and battle IDs are documented
			// as unique.
			if (uniqueID == "")
				newActor.ID = cloneFrom.ID + "_Copy";
			else
				newActor.ID = uniqueID;

			//History
			newActor.lastHPDamageTaken = cloneFrom.lastHPDamageTaken;
			newActor.HPBeforeLastHPDamageTaken = cloneFrom.HPBeforeLastHPDamageTaken;

			//copy ActiveEffects:
			newActor.activeEffects.Clear();
			foreach (ActorValueEffect ave in cloneFrom.activeEffects)
				newActor.activeEffects.Add(new ActorValueEffect(ave));
			//Appearance Refresh
			newActor.requipGear(false);
			// A boat clone gets a new, empty crew list, so the source's crew members are never
			// shared with it.
			if (Data.actorTypes[cloneFrom.actorTypeID].iAmABoat) newActor.crew = new List<Actor>();
			//IMPORTANT - just in case resync didn't catch the stat refresh for the old actor
			newActor.refreshStatModifiers(true);
			newActor.refreshHPMPMoveActTimeAVs();
			// Facing is set after the refresh calls. The facingRot setter still replaces it with
			// the type's lockFacingRotTo when that value is not -1.
			newActor.facingRot = cloneFrom.facingRot;
			newActor.unkillable = cloneFrom.unkillable; //reinit bc it comes from a "noncombat boost increment incremental" stat
			//Extend tail:
			newActor.extendTailBackward(false);

			//FORMAT CORRECTRS
			if (!Data.palettes.ContainsKey(newActor.armorPalette)) newActor.armorPalette = "pR";
			if (!Data.palettes.ContainsKey(newActor.unarmoredPalette)) newActor.unarmoredPalette = "pR";
			if (!Data.palettes.ContainsKey(newActor.skinPalette)) newActor.skinPalette = "pG";
			if (!Data.palettes.ContainsKey(newActor.clothPalette)) newActor.clothPalette = "pB";
			// The max-cap reductions are private and are copied straight across before the final
			// refresh, so that refresh works out max HP and MP with the same reductions the source
			// had.
			newActor.HPReducedFromMaxCap = cloneFrom.HPReducedFromMaxCap;
			newActor.MPReducedFromMaxCap = cloneFrom.MPReducedFromMaxCap;
			newActor.doneLoadingActorData(); //refreshes

			//IMPORTANT STUFF:
			newActor.modifyAV("HP", (cloneFrom.getActorValue("HP") - newActor.getActorValue("HP")));
			// MP gets the same treatment as HP: the source's current MP minus the clone's
			// refreshed MP, applied as a single change.
			newActor.modifyAV("MP", (cloneFrom.getActorValue("MP") - newActor.getActorValue("MP")));

			return newActor;
		}
		#endregion
	}
}
