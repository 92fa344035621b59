using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Tactics.Dialog;

namespace Tactics
{
    /// <summary>
    /// The tables every other class reads, and the file paths. load() fills the tables that are
    /// built in code and leaves the others empty for the data files, which DataManager reads
    /// afterwards.
    /// </summary>
    public partial class Data
    {
        //Paths---------------------------------------------------------------------------------------
        public static string filepath_Ini;
        public static string filepath_SaveData;
        public static string filepath_ModData;
        // Kept without a trailing separator: mod listings cut this root and the one separator
        // after it from a workshop mod's path to get the mod's ID.
        public static string filepath_ModData_Steam;

        //Definitions, keyed by ID----------------------------------------------------------------------
        public static Dictionary<string, ActorType> actorTypes;
        public static Dictionary<string, ItemType> itemTypes;
        public static Dictionary<string, Color[]> itemTypes_colorData;
        public static Dictionary<string, TerrainType> terrainTypes;
        public static Dictionary<Color, TerrainType> terrainTypesByColor;
        public static Dictionary<string, Tactics.Action> actions;
        public static Dictionary<string, ActorClass> actorClasses;
        public static Dictionary<string, Actor> actorPrefabs;
        public static Dictionary<string, ActorValue> avs;
        public static Dictionary<string, ActorValueAffecter> avAffecters;
        public static Dictionary<string, ActorValueEffect> avEffects;
        public static Dictionary<string, DialogNode> dialogNodes;
        public static Dictionary<string, List<DialogNodeOverride>> dialogNodeOverrides;
        public static Dictionary<string, JournalEntry> journalEntries;
        public static Dictionary<string, Faction> factions;
        public static Dictionary<string, LevelData> levelData;
        public static Dictionary<string, Trigger> globalTriggers;
        public static Dictionary<string, Animation> animations;
        public static Dictionary<string, drawOrderFX> particles;
        public static Dictionary<string, FXData> FXs;
        public static Dictionary<string, AreaOfEffect> AoE;
        public static Dictionary<string, SupportAbility> supportAbilities;
        public static Dictionary<string, SetPiece> setPieces;
        public static Dictionary<string, BodyStructure> bodyStructures;
        public static Dictionary<string, SpawnData> spawnData;
        public static Dictionary<string, SpecialSpawn> specialSpawns;
        public static Dictionary<string, Formula> formulaGlobals;
        public static Dictionary<string, List<string>> incompatibleBodyPartSprites;
        public static Dictionary<WeatherType, Weather> weather;
        public static List<Day> days;

        // Task types register their editor help here; load() leaves this table alone.
        public static Dictionary<string, TaskTypeInfo> taskTypeInfo = new Dictionary<string, TaskTypeInfo>();
        public static Dictionary<string, string> consoleCommandDescriptions; //what the console offers to complete: every task, with its help text

        //Lists the data files fill---------------------------------------------------------------------
        public static List<string> questTypes;
        public static Dictionary<string, Formula> questTypes_chanceToKeep;
        public static List<string> quest_slayTargets;
        public static List<string> randomGossips_cafe;
        public static List<string> randomGossips_fleet;
        public static List<string> grove_randomNames_prefix;
        public static List<string> grove_randomNames_suffix;
        public static List<string> defaultkj; //journal entries every game knows

        //Arrays by ID number-----------------------------------------------------------------------------
        public static ActorType[] actorTypes_array;
        public static ItemType[] itemTypes_array;
        public static TerrainType[] terrainTypes_array;
        public static ActorValue[] avs_array;

        //Actor values looked up by number on hot paths (refreshAvIndices)--------------------------------
        public static int avIndex_HP, avIndex_HPMax, avIndex_TrueHPMax, avIndex_MP, avIndex_MPMax, avIndex_TrueMPMax;
        public static int avIndex_dead, avIndex_crewless, avIndex_drowning, avIndex_invisible, avIndex_invincible, avIndex_undying;
        public static int avIndex_sleep, avIndex_possess, avIndex_charging, avIndex_casting, avIndex_blind, avIndex_bleed;
        public static int avIndex_negate, avIndex_morale, avIndex_priority, avIndex_moveDistance, avIndex_jumpDistance;
        public static int avIndex_PhysEva, avIndex_PhysEvaFlank;
        public static List<int> avsWithReactions;
        public static List<int> avsThatSkipTurns;
        public static List<int> avsWithPaletteOverrides;
        public static List<int> avsWithFX;
        public static List<int> avsWithBubbleIcons;

        //Elements----------------------------------------------------------------------------------------
        public static Dictionary<Element, List<Element>> elementAssociations; //what else an element counts as
        public static Dictionary<Element, string> elementIconText; //the skill value (and its icon) of an element
        public static Dictionary<Element, string> elementIconBG; //the background icon drawn behind a damage number of this element

        //Terrain sheet-----------------------------------------------------------------------------------
        public static int terrainTextureIndex;
        public static int terrainTextureColumns;
        // Wall sets map a wallSetKey (the bordering neighbours) to a sprite offset on the terrain
        // sheet, where an offset counts cells left to right and then row by row.
        public static Dictionary<int, int> wallSet48SpriteOffset, wallSet16SpriteOffset, wallSet20SpriteOffset;
        public static Dictionary<int, int> wallSet3SpriteOffset, wallSet3NSSpriteOffset;
        public static Dictionary<int, int> ledgeSet_North_SpriteOffset, ledgeSet_South_SpriteOffset, ledgeSet_East_SpriteOffset, ledgeSet_West_SpriteOffset;

        //Palettes----------------------------------------------------------------------------------------
        public static Dictionary<string, int> palettes; //name to palette code (its column in the palette texture)
        public static int[] palettes_array; //palette ID (order of registration) to palette code
        // The untouched colours of each animated palette, as RGBA bytes, one palette column of four
        // pixels each. updatePalettes rebuilds the live column from these.
        public static Dictionary<string, byte[]> animatedPalettes_originalBytes;
        public static Dictionary<string, byte[]> animatedPalettes_reqGlobalVar_originalBytes;
        public static Dictionary<string, byte[]> fastAnimatedPalettes_originalBytes;
        public static Dictionary<string, byte[]> slowAnimatedPalettes_originalBytes;
        public static Palette editedPalette = new Palette(); //the colours the palette editor writes
        private static List<string> _playerUsable_clothPalettes, _playerUsable_armorPalettes;
        public static List<string> playerUsable_clothPalettes { get { if (_playerUsable_clothPalettes == null) refreshPlayerUsableTypes(); return _playerUsable_clothPalettes; } }
        public static List<string> playerUsable_armorPalettes { get { if (_playerUsable_armorPalettes == null) refreshPlayerUsableTypes(); return _playerUsable_armorPalettes; } }

        //Misc--------------------------------------------------------------------------------------------
        public static List<Animator> constantAnimators; //animators that run all the time, shared by every item and tile that names their animation
        private static int constantAnimators_typesIndexed; //item and terrain types counted when they were last given their animators
        public static Dictionary<string, string> keybindingNames; //rebindable command to the label the options menu shows
        public static int[] journalEntryRewardValues; //credits for a journal entry, by its rarity
        private static Actor _dummyActor;
        /// <summary>
        /// The stand-in caster for actions cast by no one (e.g. from the action menu of the party).
        /// Built on first use, since an actor needs the actor types from the data files.
        /// </summary>
        public static Actor dummyActor
        {
            get
            {
                if (_dummyActor == null)
                    _dummyActor = new Actor("dummyActor");
                return _dummyActor;
            }
        }

        /// <summary>
        /// Builds every table in code. The order matters: the wall sets need the terrain sheet's
        /// width, item types check their palette names, the actor-value numbers need the values,
        /// and animators need the animations.
        /// </summary>
        public static void load()
        {
            // The sheet steps tileSize + 1 pixels per cell (one pixel gap), see
            // TerrainType.getSourceRect.
            terrainTextureColumns = (Game1.textures_array[terrainTextureIndex].Width + 1) / ((int)Game1.tileSize + 1);
            loadWallSets();
            loadPalettes();
            // The lists the editors' text fields offer (UITextInput.dropdownListToUse), each made
            // from the data it lists as that data is built; tooltips run beside their list.
            UI.UITextInput.dropdownLists = new Dictionary<string, List<string>>();
            UI.UITextInput.dropdownListsTooltips = new Dictionary<string, List<string>>();
            UI.UITextInput.dropdownLists["palette"] = new List<string>(palettes.Keys);
            UI.UITextInput.dropdownLists["terrainSpriteType"] = new List<string>(System.Enum.GetNames(typeof(TerrainType.SpriteType)));
            UI.UITextInput.dropdownLists["terrainWallSetStyle"] = new List<string>(System.Enum.GetNames(typeof(TerrainType.wallSetStyle)));
            UI.UITextInput.dropdownLists["element"] = new List<string>(System.Enum.GetNames(typeof(Element)));

            loadTerrainTypes();
            actorTypes = new Dictionary<string, ActorType>();
            actorTypes_array = new ActorType[10000];
            loadItemTypes();
            loadAvAffectersAndEffects();
            loadAvs();
            refreshAvIndices();
            loadParticles();
            loadAnimations();

            actions = new Dictionary<string, Tactics.Action>();
            actorClasses = new Dictionary<string, ActorClass>();
            actorPrefabs = new Dictionary<string, Actor>();
            dialogNodes = new Dictionary<string, DialogNode>();
            dialogNodeOverrides = new Dictionary<string, List<DialogNodeOverride>>();
            journalEntries = new Dictionary<string, JournalEntry>();
            factions = new Dictionary<string, Faction>();
            levelData = new Dictionary<string, LevelData>();
            globalTriggers = new Dictionary<string, Trigger>();
            FXs = new Dictionary<string, FXData>();
            AoE = new Dictionary<string, AreaOfEffect>();
            supportAbilities = new Dictionary<string, SupportAbility>();
            setPieces = new Dictionary<string, SetPiece>();
            bodyStructures = new Dictionary<string, BodyStructure>();
            loadBodyStructures();
            // Refilled with one actor type's parts when the character editor shows it.
            UI.UITextInput.dropdownLists["bodyPart"] = new List<string>();
            foreach (BodyStructure b in bodyStructures.Values)
                foreach (string part in b.bodyParts)
                    if (!UI.UITextInput.dropdownLists["bodyPart"].Contains(part))
                        UI.UITextInput.dropdownLists["bodyPart"].Add(part);
            spawnData = new Dictionary<string, SpawnData>();
            specialSpawns = new Dictionary<string, SpecialSpawn>();
            formulaGlobals = new Dictionary<string, Formula>();
            incompatibleBodyPartSprites = new Dictionary<string, List<string>>();
            questTypes = new List<string>();
            questTypes_chanceToKeep = new Dictionary<string, Formula>();
            quest_slayTargets = new List<string>();
            randomGossips_cafe = new List<string>();
            randomGossips_fleet = new List<string>();
            grove_randomNames_prefix = new List<string>();
            grove_randomNames_suffix = new List<string>();
            // Every game knows its notes page and the category pages the journal tabs open.
            defaultkj = new List<string> { "notes", "label_item", "label_equipment", "label_creature", "label_class", "label_artifact" };

            loadElements();
            loadWeather();
            loadDays();
            loadKeybindingNames();
            // Console input runs as a task, so the commands are the task types and the task IDs.
            consoleCommandDescriptions = new Dictionary<string, string>();
            foreach (Task.TaskType t in System.Enum.GetValues(typeof(Task.TaskType)))
                if (t != Task.TaskType.none)
                    consoleCommandDescriptions[t.ToString()] = "";
            // Task's static constructor fills the task ID table; it has not run yet when no task was made.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Task).TypeHandle);
            foreach (KeyValuePair<string, TaskTypeInfo> info in taskTypeInfo)
                consoleCommandDescriptions[info.Key] = info.Value.description;
            // A trigger's effects and tasks name the same task types and IDs, with the same help.
            UI.UITextInput.dropdownLists["trigger"] = new List<string>(consoleCommandDescriptions.Keys);
            UI.UITextInput.dropdownListsTooltips["trigger"] = new List<string>(consoleCommandDescriptions.Values);
            // Basic, uncommon and rare entries.
            journalEntryRewardValues = new int[] { 10, 25, 50 };

            constantAnimators = new List<Animator>();
            // Slot 0 always runs the plain idle loop; small sprites that just need a steady frame
            // cycle read it.
            constantAnimators.Add(new Animator("c_idle"));
            refreshConstantAnimators();
            _dummyActor = null;
            _playerUsable_clothPalettes = null;
            _playerUsable_armorPalettes = null;
        }

        /// <summary>
        /// Resets the paths to the defaults. Settings, saves and local mods live in the user's data
        /// folder (created here if missing); workshop mods in the workshop folder beside the
        /// game's install folder.
        /// </summary>
        public static void reassignPaths()
        {
            string userData = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Tactics") + "/";
            filepath_Ini = userData;
            filepath_SaveData = userData + "SaveData/";
            filepath_ModData = userData + "Mods/";
            filepath_ModData_Steam = "../../workshop/content";
            Directory.CreateDirectory(filepath_Ini);
            Directory.CreateDirectory(filepath_SaveData);
            Directory.CreateDirectory(filepath_ModData);
        }

        /// <summary>
        /// Numbers the actor values in table order (IDnum, avs_array) and rebuilds the lookups
        /// that depend on them. Run again whenever values were added to avs, e.g. from the data
        /// files, since actors size and index their values by these numbers.
        /// </summary>
        public static void refreshAvIndices()
        {
            avs_array = new ActorValue[avs.Count];
            if (avsWithReactions == null) avsWithReactions = new List<int>();
            avsWithReactions.Clear();
            avsThatSkipTurns = new List<int>();
            avsWithPaletteOverrides = new List<int>();
            avsWithFX = new List<int>();
            avsWithBubbleIcons = new List<int>();

            int i = 0;
            foreach (ActorValue av in avs.Values)
            {
                av.IDnum = i;
                avs_array[i] = av;
                i++;
            }

            avIndex_HP = getAvIndex("HP");
            avIndex_HPMax = getAvIndex("HPMax");
            avIndex_TrueHPMax = getAvIndex("TrueHPMax");
            avIndex_MP = getAvIndex("MP");
            avIndex_MPMax = getAvIndex("MPMax");
            avIndex_TrueMPMax = getAvIndex("TrueMPMax");
            avIndex_dead = getAvIndex("dead");
            avIndex_crewless = getAvIndex("crewless");
            avIndex_drowning = getAvIndex("drowning");
            avIndex_invisible = getAvIndex("invisible");
            avIndex_invincible = getAvIndex("invincible");
            avIndex_undying = getAvIndex("undying");
            avIndex_sleep = getAvIndex("sleep");
            avIndex_possess = getAvIndex("possess");
            avIndex_charging = getAvIndex("charging");
            avIndex_casting = getAvIndex("casting");
            avIndex_blind = getAvIndex("blind");
            avIndex_bleed = getAvIndex("bleed");
            avIndex_negate = getAvIndex("negate");
            avIndex_morale = getAvIndex("morale");
            avIndex_priority = getAvIndex("priority");
            avIndex_moveDistance = getAvIndex("moveDistance");
            avIndex_jumpDistance = getAvIndex("jumpDistance");
            avIndex_PhysEva = getAvIndex("PhysEva");
            avIndex_PhysEvaFlank = getAvIndex("PhysEvaFlank");

            for (i = 0; i < avs_array.Length; i++)
            {
                ActorValue av = avs_array[i];
                if (av.reactions.Count > 0) avsWithReactions.Add(i);
                if (av.skipActorTurn) avsThatSkipTurns.Add(i);
                if (av.paletteOverride != "") avsWithPaletteOverrides.Add(i);
                if (av.fxEvery4Frames != "") avsWithFX.Add(i);
                // Sleep's bubble is drawn on its own, ahead of the others and even while moving.
                if (av.bubbleIcon != "" && i != avIndex_sleep) avsWithBubbleIcons.Add(i);
            }
        }

        /// <summary>
        /// A value missing from the table gives the number of the empty value "", which always
        /// reads 0.
        /// </summary>
        private static int getAvIndex(string ID)
        {
            ActorValue av;
            if (avs.TryGetValue(ID, out av)) return av.IDnum;
            return avs[""].IDnum;
        }

        /// <summary>
        /// Gives every item and terrain type that names an animation the index of a constant
        /// animator playing it, making one animator per animation.
        /// </summary>
        private static void refreshConstantAnimators()
        {
            constantAnimators_typesIndexed = itemTypes.Count + terrainTypes.Count;
            Dictionary<string, int> indexOfAnimation = new Dictionary<string, int>();
            // Slot 0 is the shared idle loop; the rest are rebuilt.
            constantAnimators.RemoveRange(1, constantAnimators.Count - 1);
            foreach (ItemType t in itemTypes.Values)
                t.constantAnimatorIndex = getConstantAnimatorIndex(t.animation, indexOfAnimation);
            foreach (TerrainType t in terrainTypes.Values)
                t.constantAnimatorIndex = getConstantAnimatorIndex(t.animation, indexOfAnimation);
        }

        private static int getConstantAnimatorIndex(string animation, Dictionary<string, int> indexOfAnimation)
        {
            if (animation == "" || !animations.ContainsKey(animation)) return -1;
            int index;
            if (!indexOfAnimation.TryGetValue(animation, out index))
            {
                index = constantAnimators.Count;
                constantAnimators.Add(new Animator(animation));
                indexOfAnimation.Add(animation, index);
            }
            return index;
        }

        /// <summary>
        /// Runs the constant animators. The types are indexed again whenever their number changed,
        /// i.e. after the data files (or mods) added types.
        /// </summary>
        public static void updateAnimators(float elapsedTime)
        {
            if (itemTypes.Count + terrainTypes.Count != constantAnimators_typesIndexed)
                refreshConstantAnimators();
            foreach (Animator a in constantAnimators)
                a.Update(elapsedTime, Vector2.Zero, "", false);
        }

        /// <summary>
        /// Rebuilds the palettes offered to the player for cloth and armor: those of the actor
        /// types the player may use, and of the unlockable ones once extra races are unlocked.
        /// </summary>
        public static void refreshPlayerUsableTypes()
        {
            _playerUsable_clothPalettes = new List<string>();
            _playerUsable_armorPalettes = new List<string>();
            foreach (ActorType t in actorTypes.Values)
            {
                bool usable = t.usableByPlayerOfID.Count > 0 && t.usableByPlayerOfID[0] != "";
                if (Globals.extraRacesUnlocked && t.playerUnlockable) usable = true;
                if (!usable) continue;
                if (palettes.ContainsKey(t.clothPalette) && !_playerUsable_clothPalettes.Contains(t.clothPalette))
                    _playerUsable_clothPalettes.Add(t.clothPalette);
                if (palettes.ContainsKey(t.armorPalette) && !_playerUsable_armorPalettes.Contains(t.armorPalette))
                    _playerUsable_armorPalettes.Add(t.armorPalette);
            }
            // The channel defaults, so a random pick always finds one.
            if (_playerUsable_clothPalettes.Count == 0) _playerUsable_clothPalettes.Add("pB");
            if (_playerUsable_armorPalettes.Count == 0) _playerUsable_armorPalettes.Add("pR");
        }
    }
}
