using System;
using System.Collections.Generic;
using System.IO;
using Tactics.Dialog;

namespace Tactics
{
    /// <summary>
    /// The game's file layer. Text data is written as blocks: a "[Header]" followed by
    /// "key=value;" pairs. A key that appears more than once in a block is stored as key, key1,
    /// key2 ... in the order read, which is how lists are written (see convert_List_toSaveString).
    /// Each block is handed to the class named by its header (handleBlock):
    /// Definitions, added to their Data table under ID ("cloneFrom=otherID;" starts from another
    /// entry): [ActorType] [ActorClass] [Action] [ActorValue] [ActorValueAffecter]
    /// [ActorValueEffect]/[Effect] [ItemType] [TerrainType] [Animation] [FXData] [Particle]
    /// [AreaOfEffect] [SupportAbility] [JournalEntry] [Faction] [LevelData] [SetPiece]
    /// [SpawnData] [SpecialSpawn] [DialogNode] [ActorPrefab] [GlobalTrigger] ([Trigger] outside
    /// zone files).
    /// Parts of a definition, whose ID names the owner: [Keyframe] (animation, bodyPart=),
    /// [TerrainReaction] [ItemReaction] [ActorTypeReaction] [ActorValueReaction] [ClassReaction]
    /// [SupportAbilityReaction] [ElementReaction], [ItemEffect] [ClassEffect]
    /// [SupportAbilityEffect] (list= picks another list of the owner), [ActionAvAffecter], [Light],
    /// [Screenshake] [ScreenTint] [Screenwave] (FX); [DialogOption] (the node above or ID),
    /// [DialogNodeOverride], [TriggerEffect] (the trigger above).
    /// Zones: [Zone] [HeightMap] [Item] [Actor] [Trigger] [actTimer]; actors take the
    /// [ActorState] [ActorEffect] [ActorInventory] [ActorItem] [ActorCrew] blocks below them.
    /// Saves: [GameState] [TriggerFlags] [Location] [LocationContainer] [LocationItem]
    /// [PlayerActor] [PlayerActorMissing/Barracks/Dead/Corpse] [StashItem] [CargoItem],
    /// [SavePreview] [ActorSavePrefab], [ActorClone] (cloneActor).
    /// Settings: [GameSettings] [Keybinding] [ModInfo] [ConsoleCommand]; [Task] runs a task.
    /// </summary>
    public sealed partial class DataManager
    {
        public static DataManager I { get; } = new DataManager();

        /// <summary>
        /// True when any enabled mod holds [Location] blocks. Set by refreshModData.
        /// </summary>
        public bool modsAddLocations = false;
        /// <summary>
        /// While true, a [Location] whose ID is already known is skipped.
        /// </summary>
        public bool addingMissingLocationsOnly = false;
        /// <summary>
        /// While true, only [Location] blocks (and their containers and items) are read.
        /// </summary>
        public bool addingLocationModsOnly = false;

        /// <summary>
        /// The actor made by the last [Actor...] block read. cloneActor takes its copy from here.
        /// </summary>
        public static Actor mostRecentActor = null;

        /// <summary>
        /// Index of the next free slot in Data.itemTypes_array. Data.loadItemTypes fills the
        /// built-in slots and sets this.
        /// </summary>
        public static int itemTypesDefined = 0;

        /// <summary>
        /// Definition blocks that name a cloneFrom source which is not loaded yet. They are made
        /// as soon as the source exists (Update, loadLastData).
        /// </summary>
        public static List<PendingObject> objectsToCreate = new List<PendingObject>();

        public class PendingObject
        {
            public string header;
            public Dictionary<string, string> values;
            public bool modData;

            public PendingObject(string header, Dictionary<string, string> values, bool modData)
            {
                this.header = header;
                this.values = values;
                this.modData = modData;
            }
        }

        /// <summary>
        /// Makes the pending definitions whose source has been loaded since.
        /// </summary>
        public void Update(float elapsedTime)
        {
            createPendingObjects(false);
        }

        #region Reading text data

        /// <summary>
        /// Reads a text file of blocks. A path without the file (for example a zone path without
        /// ".txt") is tried with ".txt" added. Returns false if no file was found.
        /// </summary>
        public static bool loadTextFile(string filepath)
        {
            string path = resolveTextFilePath(filepath);
            if (path == null)
                return false;

            string text;
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not read " + path + ": " + e.Message);
                return false;
            }

            // A mod zone that merges into another zone is set up as a special zone (which the
            // merge then takes from the end of specialZones). The special zone's own load comes
            // back here while it is being set up and reads the blocks.
            string fileName = Path.GetFileNameWithoutExtension(path);
            if (string.IsNullOrEmpty(ZoneManager.I.settingUpSpecialZone) && isZoneMergeFile(fileName))
            {
                ZoneManager.I.loadSpecialZone(fileName);
                return true;
            }

            readInTextFileData(text, loadingModData, path);
            fileLoadTimes[path] = File.GetLastWriteTimeUtc(path);
            return true;
        }

        /// <summary>
        /// The whole text of a file, or "" if there is none. ".txt" is added when needed.
        /// </summary>
        public static string loadTextFileAsString(string filepath)
        {
            string path = resolveTextFilePath(filepath);
            if (path == null)
                return "";
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads every .txt file in the folder in name order. Subfolders are read too when
        /// includeSubfolders is set, except folders named in excludeFolders. Zone files (files
        /// whose first block is [Zone]) are skipped: zones are read when they are entered.
        /// </summary>
        public static void loadTextFilesInFolder(string folder, List<string> excludeFolders, bool includeSubfolders)
        {
            if (!Directory.Exists(folder))
                return;

            foreach (string file in getFilePathsInFolder(folder, new string[] { ".txt" }, includeSubfolders, excludeFolders))
            {
                List<KeyValuePair<string, Dictionary<string, string>>> blocks = parseBlocks(loadTextFileAsString(file));
                if (blocks.Count > 0 && blocks[0].Key.Equals("Zone", StringComparison.OrdinalIgnoreCase))
                    continue;
                readBlocks(blocks, loadingModData, file);
                fileLoadTimes[file] = File.GetLastWriteTimeUtc(file);
            }
        }

        /// <summary>
        /// Parses the text into blocks and hands each block to its reader. modData marks text from
        /// a mod folder: a definition whose ID already exists is then made from the existing one
        /// with the new values laid over it, instead of replacing it.
        /// </summary>
        public static void readInTextFileData(string text, bool modData, string sourcePath = "")
        {
            readBlocks(parseBlocks(text), modData, sourcePath);
        }

        static void readBlocks(List<KeyValuePair<string, Dictionary<string, string>>> blocks, bool modData, string sourcePath)
        {
            ensureDataTables();

            ReadContext context = new ReadContext();
            context.modData = modData;
            context.sourcePath = sourcePath;

            foreach (KeyValuePair<string, Dictionary<string, string>> block in blocks)
            {
                try
                {
                    handleBlock(block.Key, block.Value, context);
                }
                catch (Exception e)
                {
                    string id = block.Value.ContainsKey("ID") ? " " + block.Value["ID"] : "";
                    Game1.debug_error("Could not read [" + block.Key + "]" + id + (sourcePath != "" ? " in " + sourcePath : "") + ": " + e.Message);
                }
            }
            context.finishActor();
        }

        /// <summary>
        /// Splits text into (header, values) pairs. A header is "[Name]" where a key could start.
        /// A value runs to the next ';'. A line starting with "//" or "--" is a comment.
        /// </summary>
        public static List<KeyValuePair<string, Dictionary<string, string>>> parseBlocks(string text)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> blocks = new List<KeyValuePair<string, Dictionary<string, string>>>();
            if (string.IsNullOrEmpty(text))
                return blocks;

            string header = null;
            Dictionary<string, string> values = null;
            int pos = 0;
            int len = text.Length;

            while (pos < len)
            {
                char c = text[pos];
                if (char.IsWhiteSpace(c) || c == ';' || c == '\uFEFF')
                {
                    pos++;
                    continue;
                }

                // comment line
                if ((c == '/' || c == '-') && pos + 1 < len && text[pos + 1] == c)
                {
                    while (pos < len && text[pos] != '\n') pos++;
                    continue;
                }

                int headerEnd;
                string newHeader = readHeaderAt(text, pos, out headerEnd);
                if (newHeader != null)
                {
                    if (header != null)
                        blocks.Add(new KeyValuePair<string, Dictionary<string, string>>(header, values));
                    header = newHeader;
                    values = new Dictionary<string, string>();
                    pos = headerEnd;
                    continue;
                }

                // key
                int keyStart = pos;
                while (pos < len && text[pos] != '=' && text[pos] != ';')
                {
                    if (text[pos] == '\n' && headerFollowsLineBreak(text, pos))
                        break;
                    pos++;
                }
                if (pos >= len || text[pos] != '=')
                {
                    // A word without '=' carries no value and is skipped.
                    continue;
                }
                string key = text.Substring(keyStart, pos - keyStart).Trim();
                pos++;

                // value
                int valueStart = pos;
                while (pos < len && text[pos] != ';')
                {
                    if (text[pos] == '\n' && headerFollowsLineBreak(text, pos))
                        break;
                    pos++;
                }
                string value = text.Substring(valueStart, pos - valueStart).Trim();
                if (pos < len && text[pos] == ';')
                    pos++;

                if (key == "")
                    continue;
                if (header == null)
                {
                    // Pairs before any header have no reader.
                    continue;
                }
                addValue(values, key, value);
            }

            if (header != null)
                blocks.Add(new KeyValuePair<string, Dictionary<string, string>>(header, values));
            return blocks;
        }

        /// <summary>
        /// A repeated key is stored as key1, key2 ... so every value is kept in order.
        /// </summary>
        static void addValue(Dictionary<string, string> values, string key, string value)
        {
            if (!values.ContainsKey(key))
            {
                values.Add(key, value);
                return;
            }
            int n = 1;
            while (values.ContainsKey(key + n.ToString()))
                n++;
            values.Add(key + n.ToString(), value);
        }

        static string readHeaderAt(string text, int pos, out int end)
        {
            end = pos;
            if (text[pos] != '[')
                return null;
            int i = pos + 1;
            while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                i++;
            if (i >= text.Length || text[i] != ']' || i == pos + 1)
                return null;
            end = i + 1;
            return text.Substring(pos + 1, i - pos - 1);
        }

        /// <summary>
        /// True when the line after the break at pos starts with a header. A value that lost its
        /// ';' then ends at the line break instead of running into the next block.
        /// </summary>
        static bool headerFollowsLineBreak(string text, int pos)
        {
            int i = pos + 1;
            while (i < text.Length && (text[i] == ' ' || text[i] == '\t' || text[i] == '\r'))
                i++;
            int end;
            return i < text.Length && readHeaderAt(text, i, out end) != null;
        }

        static string resolveTextFilePath(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
                return null;
            if (File.Exists(filepath))
                return filepath;
            if (File.Exists(filepath + ".txt"))
                return filepath + ".txt";
            return null;
        }

        #endregion

        #region Block readers

        /// <summary>
        /// What a file read has made so far, so that blocks that belong to an earlier block
        /// ([ActorItem], [LocationItem], [Keyframe], ...) find their owner.
        /// </summary>
        class ReadContext
        {
            public bool modData;
            public string sourcePath;

            public Actor actor;                   // receives effects, state, inventory and items
            public Actor crewOwner;               // the last top-level actor, owner of [ActorCrew]
            public string actorHeader = "";       // header of the actor being read
            public List<Actor> actorsMade = new List<Actor>();

            public Location location;
            public bool skippingLocation = false;
            public int locationContainersRead = 0;
            public Container locationContainer;

            public Dictionary<int, Container> containersByID = new Dictionary<int, Container>();
            public DialogNode dialogNode;
            public Trigger trigger;
            public bool zoneRead = false;         // a [Zone] block was read: this is a zone file

            /// <summary>
            /// Puts the actors read since the last top-level actor where their header says.
            /// Runs when the next top-level block starts, so effects and items are on the actor
            /// before it enters a zone.
            /// </summary>
            public void finishActor()
            {
                if (crewOwner == null)
                    return;
                Actor a = crewOwner;
                string header = actorHeader;
                crewOwner = null;
                actor = null;
                actorHeader = "";
                placeActor(a, header);
            }
        }

        /// <summary>
        /// Headers that belong to the actor above them.
        /// </summary>
        static readonly HashSet<string> actorPartHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ActorEffect", "ActorState", "ActorInventory", "ActorItem", "ActorCrew", "Item"
        };

        static readonly HashSet<string> locationHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Location", "LocationContainer", "LocationItem"
        };

        static void handleBlock(string header, Dictionary<string, string> v, ReadContext context)
        {
            // A bare container is the inventory of the actor being read, or else the next
            // container of the location being read.
            if (header.Equals("Container", StringComparison.OrdinalIgnoreCase))
            {
                if (context.actor != null) header = "ActorInventory";
                else if (context.location != null) header = "LocationContainer";
            }

            // [Item] blocks with containedIn belong to the container above, whatever its owner.
            bool nestedItem = header.Equals("Item", StringComparison.OrdinalIgnoreCase) && v.ContainsKey("containedIn");

            if (I.addingLocationModsOnly && !locationHeaders.Contains(header) && !(nestedItem && context.location != null))
                return;

            if (!actorPartHeaders.Contains(header) || (header.Equals("Item", StringComparison.OrdinalIgnoreCase) && !nestedItem))
                context.finishActor();

            if (context.skippingLocation && (header.Equals("LocationContainer", StringComparison.OrdinalIgnoreCase) || header.Equals("LocationItem", StringComparison.OrdinalIgnoreCase) || nestedItem))
                return;
            if (!locationHeaders.Contains(header) && !nestedItem)
            {
                context.location = null;
                context.skippingLocation = false;
            }

            switch (header.ToLowerInvariant())
            {
                // ---------- definitions ----------
                case "actortype":
                    defineActorType(v, context.modData);
                    break;
                case "actorclass":
                case "class":
                    define<ActorClass>(Data.actorClasses, header, v, context.modData, d => new ActorClass(d), (s, d) => new ActorClass(s, d), registerActorClass);
                    break;
                case "action":
                    define<Action>(Data.actions, header, v, context.modData, d => new Action(d), (s, d) => new Action(s, d), registerActionRank);
                    break;
                case "actorvalue":
                case "av":
                    define<ActorValue>(Data.avs, header, v, context.modData, d => new ActorValue(d), (s, d) => new ActorValue(s, d), (id, av) => Data.refreshAvIndices());
                    break;
                case "actorvalueaffecter":
                case "avaffecter":
                    define<ActorValueAffecter>(Data.avAffecters, header, v, context.modData, d => new ActorValueAffecter(d), null, null);
                    break;
                case "actionavaffecter":
                    attachAvAffecterToAction(v);
                    break;
                case "actorvalueeffect":
                case "aveffect":
                case "effect":
                    define<ActorValueEffect>(Data.avEffects, header, v, context.modData, d => new ActorValueEffect(d), null, null);
                    break;
                case "itemeffect":
                case "itemtypeeffect":
                    attachToOwnerList(v, "effects", new ActorValueEffect(v), Data.itemTypes);
                    break;
                case "classeffect":
                case "actorclasseffect":
                    attachToOwnerList(v, "avEffects", new ActorValueEffect(v), Data.actorClasses);
                    break;
                case "supportabilityeffect":
                    attachToOwnerList(v, "effects", new ActorValueEffect(v), Data.supportAbilities);
                    break;
                case "itemtype":
                case "item_type":
                    defineItemType(v, context.modData);
                    break;
                case "terraintype":
                    defineTerrainType(v, context.modData);
                    break;
                case "terrainreaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.terrainTypes);
                    break;
                case "itemreaction":
                case "itemtypereaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.itemTypes);
                    break;
                case "actortypereaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.actorTypes);
                    break;
                case "actorvaluereaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.avs);
                    break;
                case "classreaction":
                case "actorclassreaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.actorClasses);
                    break;
                case "supportabilityreaction":
                    attachToOwnerList(v, "reactions", new ElementReaction(v), Data.supportAbilities);
                    break;
                case "elementreaction":
                    attachReactionToAnyOwner(v);
                    break;
                case "light":
                    attachLight(v);
                    break;
                case "animation":
                    define<Animation>(Data.animations, header, v, context.modData, d => new Animation(d), (s, d) => new Animation(s, d), null);
                    break;
                case "keyframe":
                    attachKeyframe(v);
                    break;
                case "fxdata":
                case "fx":
                    define<FXData>(Data.FXs, header, v, context.modData, d => new FXData(d), (s, d) => new FXData(d, s), null);
                    break;
                case "screenshake":
                    if (ownerByID(Data.FXs, v) is FXData fxShake) fxShake.shake = new Screenshake(v);
                    break;
                case "screentint":
                    if (ownerByID(Data.FXs, v) is FXData fxTint) fxTint.tint = new ScreenTint(v);
                    break;
                case "screenwave":
                    if (ownerByID(Data.FXs, v) is FXData fxWave) fxWave.screenwave = new Screenwave(v);
                    break;
                case "particle":
                case "draworderfx":
                    define<drawOrderFX>(Data.particles, header, v, context.modData, d => new drawOrderFX(d), (s, d) => new drawOrderFX(d, s), null);
                    break;
                case "areaofeffect":
                case "aoe":
                    define<AreaOfEffect>(Data.AoE, header, v, context.modData, d => new AreaOfEffect(d), (s, d) => new AreaOfEffect(d, s), null);
                    break;
                case "supportability":
                    define<SupportAbility>(Data.supportAbilities, header, v, context.modData, d => new SupportAbility(d), (s, d) => new SupportAbility(s, d), registerSupportRank);
                    break;
                case "journalentry":
                case "journal":
                    define<JournalEntry>(Data.journalEntries, header, v, context.modData, d => new JournalEntry(d), null, null);
                    break;
                case "faction":
                    define<Faction>(Data.factions, header, v, context.modData, d => new Faction(d), (s, d) => new Faction(s, d), null);
                    break;
                case "leveldata":
                    define<LevelData>(Data.levelData, header, v, context.modData, d => new LevelData(d), (s, d) => new LevelData(s, d), null);
                    break;
                case "setpiece":
                    define<SetPiece>(Data.setPieces, header, v, context.modData, d => new SetPiece(d), (s, d) => new SetPiece(s, d), null);
                    break;
                case "spawndata":
                    define<SpawnData>(Data.spawnData, header, v, context.modData, d => new SpawnData(d), (s, d) => new SpawnData(s, d), null);
                    break;
                case "specialspawn":
                    define<SpecialSpawn>(Data.specialSpawns, header, v, context.modData, d => new SpecialSpawn(d), (s, d) => new SpecialSpawn(s, d), null);
                    break;
                case "dialognode":
                case "dialog":
                    context.dialogNode = define<DialogNode>(Data.dialogNodes, header, v, context.modData, d => new DialogNode(d), null, null);
                    break;
                case "dialogoption":
                    {
                        DialogNode node = context.dialogNode;
                        if (v.ContainsKey("ID") && Data.dialogNodes.ContainsKey(v["ID"]))
                            node = Data.dialogNodes[v["ID"]];
                        if (node == null)
                            throw new InvalidDataException("no [DialogNode] above it");
                        node.dialogOptions.Add(new DialogOption(v));
                    }
                    break;
                case "dialognodeoverride":
                    {
                        DialogNodeOverride dNO = new DialogNodeOverride(v);
                        if (!Data.dialogNodeOverrides.ContainsKey(dNO.dialogNodeID_toOverride))
                            Data.dialogNodeOverrides.Add(dNO.dialogNodeID_toOverride, new List<DialogNodeOverride>());
                        List<DialogNodeOverride> list = Data.dialogNodeOverrides[dNO.dialogNodeID_toOverride];
                        list.RemoveAll(o => o.ID == dNO.ID && o.priority == dNO.priority);
                        list.Add(dNO);
                        list.Sort(new DialogNodeOverrideComparer());
                    }
                    break;
                case "globalformula":
                    define<Formula>(Data.formulaGlobals, header, v, context.modData, d => new Formula(d["formula"]), null, null);
                    break;
                case "actorprefab":
                    readActor(v, "ActorPrefab", context);
                    break;
                case "globaltrigger":
                    addGlobalTrigger(v, context);
                    break;

                // ---------- zones ----------
                case "zone":
                    getZoneBeingLoaded().setupZone(v);
                    context.zoneRead = true;
                    break;
                case "heightmap":
                    getZoneBeingLoaded().applyHeightmap(v);
                    break;
                case "trigger":
                    // In a zone file a trigger belongs to the zone; elsewhere it is a global
                    // trigger, known by its aliasID.
                    if (context.zoneRead)
                    {
                        Trigger t = new Trigger(v);
                        getZoneBeingLoaded().triggers.Add(t);
                        context.trigger = t;
                    }
                    else
                        addGlobalTrigger(v, context);
                    break;
                case "triggereffect":
                    if (context.trigger == null)
                        throw new InvalidDataException("no [Trigger] above it");
                    context.trigger.triggerEffects.Add(new TriggerEffect(v));
                    break;
                case "acttimer":
                    {
                        ActTimer at = new ActTimer(v);
                        Zone zone = getZoneBeingLoaded();
                        if (string.IsNullOrEmpty(at.actorID) || zone.getActTimerWithID(at.actorID) == null)
                            zone.actTimers.Add(at);
                    }
                    break;
                case "item":
                    readItem(v, null, context);
                    break;
                case "fleet":
                    FleetManager.I.readFleet(v);
                    break;
                case "fleetcargoitem":
                    readItem(v, FleetManager.I.getCargoOfFleetBeingRead(), context);
                    break;

                // ---------- actors ----------
                case "actor":
                case "actorclone":
                case "actorsaveprefab":
                case "playeractor":
                case "playeractormissing":
                case "playeractorbarracks":
                case "playeractordead":
                case "playeractorcorpse":
                case "fleetboat":
                    readActor(v, header, context);
                    break;
                case "actorcrew":
                    {
                        if (context.crewOwner == null)
                            throw new InvalidDataException("no actor above it");
                        Actor crewMember = new Actor(v, true);
                        if (context.crewOwner.crew == null)
                            context.crewOwner.crew = new List<Actor>();
                        context.crewOwner.crew.Add(crewMember);
                        context.actor = crewMember;
                    }
                    break;
                case "actoreffect":
                    requireActor(context).activeEffects.Add(new ActorValueEffect(v));
                    break;
                case "actorstate":
                    requireActor(context).state = new ActorState(v);
                    break;
                case "actorinventory":
                    {
                        Actor a = requireActor(context);
                        Container inventory = new Container(v);
                        inventory.ID = a.ID;
                        a.inventory = inventory;
                    }
                    break;
                case "actoritem":
                    readItem(v, requireActor(context).inventory, context);
                    break;
                case "container":
                    throw new InvalidDataException("no actor or location above it");

                // ---------- game state ----------
                case "gamestate":
                    Game1.currentGameState = new GameState(v);
                    break;
                case "triggerflags":
                    requireGameState().loadTriggerFlags(v);
                    break;
                case "stashitem":
                    readItem(v, requireGameState().stashInventory, context);
                    break;
                case "cargoitem":
                    readItem(v, requireGameState().cargoInventory, context);
                    break;
                case "location":
                    readLocation(v, context);
                    break;
                case "locationcontainer":
                    {
                        if (context.location == null)
                            throw new InvalidDataException("no [Location] above it");
                        // The first container written is the cargo, the second the stash.
                        bool cargo = context.locationContainersRead == 0;
                        Container old = cargo ? context.location.cargo : context.location.stash;
                        Container c = new Container(v);
                        c.ID = old.ID;
                        if (!v.ContainsKey("style")) c.style = old.style;
                        if (cargo) context.location.cargo = c;
                        else context.location.stash = c;
                        context.locationContainer = c;
                        context.locationContainersRead++;
                    }
                    break;
                case "locationitem":
                    if (context.locationContainer == null)
                        throw new InvalidDataException("no [LocationContainer] above it");
                    readItem(v, context.locationContainer, context);
                    break;
                case "task":
                    Tasker.addTask(new Task(v));
                    break;
                case "savepreview":
                    InputManager.I.loadSavePreviewData(v);
                    break;

                // ---------- settings ----------
                case "gamesettings":
                    requireGameState().loadGameSettings(v);
                    break;
                case "keybinding":
                    requireGameState().loadKeybinding(v);
                    break;
                case "modinfo":
                    {
                        ModInfo mI = new ModInfo(v);
                        modInfos[mI.ID] = mI;
                    }
                    break;
                case "consolecommand":
                    // The file lists the newest command first; the history keeps it last.
                    if (v.ContainsKey("cc") && getValueFromString(InputManager.I, "consoleCommandsExecuted") is System.Collections.IList history)
                        history.Insert(0, v["cc"]);
                    break;

                default:
                    Game1.debug_error("No reader for [" + header + "]" + (context.sourcePath != "" ? " in " + context.sourcePath : ""));
                    break;
            }
        }

        static Actor requireActor(ReadContext context)
        {
            if (context.actor == null)
                throw new InvalidDataException("no actor above it");
            return context.actor;
        }

        static GameState requireGameState()
        {
            if (Game1.currentGameState == null)
                throw new InvalidDataException("no game state is loaded");
            return Game1.currentGameState;
        }

        /// <summary>
        /// The zone that zone blocks go into: the special zone being set up, else the current zone.
        /// </summary>
        static Zone getZoneBeingLoaded()
        {
            string special = ZoneManager.I.settingUpSpecialZone;
            if (!string.IsNullOrEmpty(special))
            {
                ZoneManager.SpecialZone sZone = ZoneManager.I.getSpecialZone(special);
                if (sZone != null)
                    return sZone.zone;
            }
            if (ZoneManager.I.z == null)
                throw new InvalidDataException("no zone is being loaded");
            return ZoneManager.I.z;
        }

        static void readActor(Dictionary<string, string> v, string header, ReadContext context)
        {
            // Party actors bring their action slots (action0..11) with them.
            bool partyActor = header.StartsWith("PlayerActor", StringComparison.OrdinalIgnoreCase);
            Actor a = new Actor(v, partyActor);
            context.actor = a;
            context.crewOwner = a;
            context.actorHeader = header;
            context.actorsMade.Add(a);
            mostRecentActor = a;
        }

        /// <summary>
        /// Puts a finished actor where its header says: a zone actor into the zone being loaded,
        /// party actors into the game state's groups, prefabs into Data.actorPrefabs.
        /// </summary>
        static void placeActor(Actor a, string header)
        {
            switch (header.ToLowerInvariant())
            {
                case "actor":
                    ZoneManager.I.addActor(a, true);
                    break;
                case "fleetboat":
                    FleetManager.I.readFleetBoat(a);
                    break;
                case "playeractor":
                    if (!requireGameState().partyActors.Contains(a))
                        Game1.currentGameState.partyActors.Add(a);
                    break;
                case "playeractormissing":
                    requireGameState().partyActors_missing.Add(a);
                    break;
                case "playeractorbarracks":
                    requireGameState().partyActors_barracks.Add(a);
                    break;
                case "playeractordead":
                    requireGameState().partyActors_dead.Add(a);
                    break;
                case "playeractorcorpse":
                    requireGameState().partyActors_corpse.Add(a);
                    break;
                case "actorprefab":
                    Data.actorPrefabs[a.ID] = a;
                    break;
                case "actorsaveprefab":
                    // The save list shows these under "save_<saveName>_<ID>".
                    Data.actorPrefabs["save_" + InputManager.I.loadingSavePreview_temp + "_" + a.ID] = a;
                    break;
                default:
                    // [ActorClone]: the caller takes it from mostRecentActor.
                    break;
            }
        }

        /// <summary>
        /// Reads an item block. Items with containedIn go into the container of the item that
        /// wrote that containerID, at slot cSlot. Otherwise they go into the given container (at
        /// cSlot) or, with x and y, onto that tile of the zone being loaded.
        /// </summary>
        static void readItem(Dictionary<string, string> v, Container container, ReadContext context)
        {
            Item item = new Item(v);

            int slot = v.ContainsKey("cSlot") ? int.Parse(v["cSlot"]) : -1;

            if (v.ContainsKey("containedIn"))
            {
                int containedIn = int.Parse(v["containedIn"]);
                if (!context.containersByID.ContainsKey(containedIn))
                    throw new InvalidDataException("no container " + containedIn + " above it");
                putItemInContainer(item, context.containersByID[containedIn], slot);
            }
            else if (container != null)
            {
                putItemInContainer(item, container, slot);
            }
            else if (v.ContainsKey("x") && v.ContainsKey("y"))
            {
                ZoneManager.I.addItem(item, new TileCoord(int.Parse(v["x"]), int.Parse(v["y"])), true);
            }
            else
                throw new InvalidDataException("item " + item.ID + " has no place");

            if (v.ContainsKey("containerID"))
            {
                if (item.container != null)
                {
                    // The saved contents replace whatever the item type starts with.
                    for (int i = 0; i < item.container.items.Length; i++)
                        item.container.items[i] = null;
                    context.containersByID[int.Parse(v["containerID"])] = item.container;
                }
            }
        }

        static void putItemInContainer(Item item, Container container, int slot)
        {
            if (slot >= 0 && slot < container.items.Length && container.items[slot] == null)
                container.items[slot] = item;
            else if (!container.addItem(item, slot, false))
                Game1.debug_error("Item " + item.ID + " does not fit in its saved container.");
        }

        static void readLocation(Dictionary<string, string> v, ReadContext context)
        {
            context.location = null;
            context.skippingLocation = true;
            context.locationContainersRead = 0;
            context.locationContainer = null;

            // Mod locations are added by GameState (resetLocation, addMissingLocations), which
            // reads the mod folders with addingLocationModsOnly set.
            if (context.modData && !I.addingLocationModsOnly)
            {
                I.modsAddLocations = true;
                return;
            }
            if (Game1.currentGameState == null)
                return;

            GameState gs = Game1.currentGameState;
            string id = v["ID"];
            if (I.addingMissingLocationsOnly && gs.getLocation(id) != null)
                return;

            Location loc;
            if (v.ContainsKey("cloneFrom") && gs.getLocation(v["cloneFrom"]) != null)
                loc = new Location(gs.getLocation(v["cloneFrom"]), v);
            else
                loc = new Location(v);

            string zone = loc.zoneThisLocationIsIn ?? "";
            // A location listed under another zone before is moved, so each ID is held once.
            foreach (Dictionary<string, Location> zoneLocations in gs.locations.Values)
                if (zoneLocations.ContainsKey(id) && zoneLocations[id] != loc)
                    zoneLocations.Remove(id);
            if (!gs.locations.ContainsKey(zone))
                gs.locations.Add(zone, new Dictionary<string, Location>());
            gs.locations[zone][id] = loc;

            context.location = loc;
            context.skippingLocation = false;
        }

        #endregion

        #region Definitions

        /// <summary>
        /// Adds a definition to its table under v["ID"]. With "cloneFrom" it is made from that
        /// entry; if the source is not loaded yet the block waits in objectsToCreate. Mod data
        /// that names an existing ID is laid over the existing entry when the class can clone.
        /// </summary>
        static T define<T>(Dictionary<string, T> table, string header, Dictionary<string, string> v, bool modData,
            Func<Dictionary<string, string>, T> create, Func<T, Dictionary<string, string>, T> createFrom, Action<string, T> afterAdd) where T : class
        {
            if (!v.ContainsKey("ID") || v["ID"] == "")
                throw new InvalidDataException("no ID");
            string id = v["ID"];

            T source = null;
            if (v.ContainsKey("cloneFrom") && v["cloneFrom"] != "")
            {
                if (!table.ContainsKey(v["cloneFrom"]))
                {
                    objectsToCreate.Add(new PendingObject(header, v, modData));
                    return null;
                }
                source = table[v["cloneFrom"]];
            }
            else if (modData && table.ContainsKey(id))
                source = table[id];

            T obj = (source != null && createFrom != null) ? createFrom(source, v) : create(v);
            table[id] = obj;
            if (afterAdd != null)
                afterAdd(id, obj);
            return obj;
        }

        static void defineItemType(Dictionary<string, string> v, bool modData)
        {
            ItemType old = v.ContainsKey("ID") && Data.itemTypes.ContainsKey(v["ID"]) ? Data.itemTypes[v["ID"]] : null;
            define<ItemType>(Data.itemTypes, "ItemType", v, modData, d => new ItemType(d), (s, d) => new ItemType(s, d), (id, it) =>
            {
                if (old != null)
                    it.IDnum = old.IDnum;
                else
                {
                    while (itemTypesDefined < Data.itemTypes_array.Length && Data.itemTypes_array[itemTypesDefined] != null)
                        itemTypesDefined++;
                    it.IDnum = itemTypesDefined;
                    itemTypesDefined++;
                }
                Data.itemTypes_array[it.IDnum] = it;
            });
        }

        static void defineActorType(Dictionary<string, string> v, bool modData)
        {
            ActorType old = v.ContainsKey("ID") && Data.actorTypes.ContainsKey(v["ID"]) ? Data.actorTypes[v["ID"]] : null;
            define<ActorType>(Data.actorTypes, "ActorType", v, modData, d => new ActorType(d), (s, d) => new ActorType(s, d), (id, at) =>
            {
                if (Data.actorTypes_array == null)
                    Data.actorTypes_array = new ActorType[10000];
                if (at.ID == null || at.ID == "") at.ID = id;
                at.IDnum = old != null ? old.IDnum : firstFreeSlot(Data.actorTypes_array, Data.actorTypes.Count - 1);
                Data.actorTypes_array[at.IDnum] = at;
            });
        }

        static void defineTerrainType(Dictionary<string, string> v, bool modData)
        {
            if (!v.ContainsKey("ID") || v["ID"] == "")
                throw new InvalidDataException("no ID");
            string id = v["ID"];
            TerrainType old = Data.terrainTypes.ContainsKey(id) ? Data.terrainTypes[id] : null;

            TerrainType tt = new TerrainType(v);
            tt.ID = id;
            if (Data.terrainTypes_array == null)
                Data.terrainTypes_array = new TerrainType[10000];
            tt.IDnum = old != null ? old.IDnum : firstFreeSlot(Data.terrainTypes_array, Data.terrainTypes.Count);
            // A redefinition keeps the reactions that were attached to the old type.
            if (old != null && modData && tt.reactions.Count == 0)
                tt.reactions.AddRange(old.reactions);

            if (old != null && Data.terrainTypesByColor.ContainsKey(old.color) && Data.terrainTypesByColor[old.color] == old)
                Data.terrainTypesByColor.Remove(old.color);
            if (Data.terrainTypesByColor.ContainsKey(tt.color) && Data.terrainTypesByColor[tt.color].ID != id)
                Game1.debug_error("Terrain types " + Data.terrainTypesByColor[tt.color].ID + " and " + id + " share the colour " + tt.color.ToString() + ".");
            else
                Data.terrainTypesByColor[tt.color] = tt;

            Data.terrainTypes[id] = tt;
            Data.terrainTypes_array[tt.IDnum] = tt;
        }

        static int firstFreeSlot<T>(T[] array, int start) where T : class
        {
            int i = Math.Max(0, start);
            while (i < array.Length && array[i] != null)
                i++;
            return i;
        }

        /// <summary>
        /// A class needs its XP values: ID_XP, ID_XP_total and ID_XP_stars.
        /// </summary>
        static void registerActorClass(string id, ActorClass ac)
        {
            bool added = false;
            foreach (string avID in new string[] { ac.actorValueXP, ac.actorValueXP + "_total", ac.actorValueXP + "_stars" })
            {
                if (Data.avs.ContainsKey(avID))
                    continue;
                Data.avs.Add(avID, new ActorValue(avID, ac.name, ac.icon, "", 0));
                added = true;
            }
            if (added)
                Data.refreshAvIndices();
        }

        /// <summary>
        /// An actor's rank in an action is the actor value named after the action. It is made
        /// when the action is defined, before the prefabs and saves that size actors' values.
        /// </summary>
        static void registerActionRank(string id, Action action)
        {
            if (Data.avs.ContainsKey(action.ID))
                return;
            Data.avs.Add(action.ID, new ActorValue(action.ID, action.name, action.icon, action.tooltip, 0));
            Data.refreshAvIndices();
        }

        /// <summary>
        /// An actor's rank in a support ability is likewise the actor value named after it.
        /// </summary>
        static void registerSupportRank(string id, SupportAbility support)
        {
            if (Data.avs.ContainsKey(support.ID))
                return;
            Data.avs.Add(support.ID, new ActorValue(support.ID, support.name, support.icon, support.tooltip, 0));
            Data.refreshAvIndices();
        }

        static void attachAvAffecterToAction(Dictionary<string, string> v)
        {
            Action action = ownerByID(Data.actions, v) as Action;
            if (action == null)
                throw new InvalidDataException("no action " + (v.ContainsKey("ID") ? v["ID"] : ""));
            ActorValueAffecter ava = new ActorValueAffecter(v);
            if (!v.ContainsKey("avAffecterNum"))
                ava.avAffecterNum = action.avAffecters.Count;
            action.avAffecters.Add(ava);
        }

        static object ownerByID<T>(Dictionary<string, T> table, Dictionary<string, string> v)
        {
            if (!v.ContainsKey("ID") || !table.ContainsKey(v["ID"]))
                throw new InvalidDataException("no owner " + (v.ContainsKey("ID") ? v["ID"] : "(no ID)"));
            return table[v["ID"]];
        }

        /// <summary>
        /// Adds an element to a list field of the table entry named by v["ID"]. v["list"] may
        /// name another list of the owner, for example reactions_inWeapon or effects_inArmor.
        /// </summary>
        static void attachToOwnerList<T>(Dictionary<string, string> v, string listField, object element, Dictionary<string, T> owners)
        {
            object owner = ownerByID(owners, v);
            if (v.ContainsKey("list") && v["list"] != "")
                listField = v["list"];
            System.Collections.IList list = getValueFromString(owner, listField) as System.Collections.IList;
            if (list == null)
                throw new InvalidDataException(owner.GetType().Name + " has no list " + listField);
            list.Add(element);
        }

        static void attachReactionToAnyOwner(Dictionary<string, string> v)
        {
            string id = v.ContainsKey("ID") ? v["ID"] : "";
            ElementReaction reaction = new ElementReaction(v);
            if (Data.terrainTypes.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.terrainTypes);
            else if (Data.itemTypes.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.itemTypes);
            else if (Data.actorTypes.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.actorTypes);
            else if (Data.actorClasses.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.actorClasses);
            else if (Data.supportAbilities.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.supportAbilities);
            else if (Data.avs.ContainsKey(id)) attachToOwnerList(v, "reactions", reaction, Data.avs);
            else throw new InvalidDataException("no owner " + id);
        }

        /// <summary>
        /// A [Light] belongs to the item type, actor type or terrain type named by its ID.
        /// </summary>
        static void attachLight(Dictionary<string, string> v)
        {
            string id = v.ContainsKey("ID") ? v["ID"] : "";
            Light light = new Light(v);
            if (Data.itemTypes.ContainsKey(id))
                Data.itemTypes[id].light.Add(light);
            else if (Data.actorTypes.ContainsKey(id))
                Data.actorTypes[id].light = light;
            else if (Data.terrainTypes.ContainsKey(id))
                Data.terrainTypes[id].light = light;
            else
                throw new InvalidDataException("no owner " + id);
        }

        /// <summary>
        /// A [Keyframe] belongs to the animation named by its ID, and to one body part of it when
        /// bodyPart is given.
        /// </summary>
        static void attachKeyframe(Dictionary<string, string> v)
        {
            Animation anim = ownerByID(Data.animations, v) as Animation;
            Keyframe k = new Keyframe(v);
            if (v.ContainsKey("bodyPart") && v["bodyPart"] != "")
                anim.addKeyframe(v["bodyPart"], k);
            else
                anim.addKeyframe(k);
            // The setter works out the time until the attack keyframe from the keyframes.
            anim.attackKeyframe = anim.attackKeyframe;
        }

        /// <summary>
        /// Makes the pending definitions whose cloneFrom source now exists. With reportRest, the
        /// ones that still cannot be made are reported and dropped.
        /// </summary>
        static void createPendingObjects(bool reportRest)
        {
            bool madeAny = true;
            while (madeAny && objectsToCreate.Count > 0)
            {
                madeAny = false;
                List<PendingObject> pending = new List<PendingObject>(objectsToCreate);
                objectsToCreate.Clear();
                foreach (PendingObject p in pending)
                {
                    int before = objectsToCreate.Count;
                    ReadContext context = new ReadContext();
                    context.modData = p.modData;
                    try
                    {
                        handleBlock(p.header, p.values, context);
                    }
                    catch (Exception e)
                    {
                        Game1.debug_error("Could not read [" + p.header + "] " + (p.values.ContainsKey("ID") ? p.values["ID"] : "") + ": " + e.Message);
                        continue;
                    }
                    context.finishActor();
                    if (objectsToCreate.Count == before)
                        madeAny = true;
                }
            }

            if (reportRest)
            {
                foreach (PendingObject p in objectsToCreate)
                    Game1.debug_error("[" + p.header + "] " + (p.values.ContainsKey("ID") ? p.values["ID"] : "") + " clones " + p.values["cloneFrom"] + ", which does not exist.");
                objectsToCreate.Clear();
            }
        }

        static void addGlobalTrigger(Dictionary<string, string> v, ReadContext context)
        {
            Trigger t = new Trigger(v);
            string id = v.ContainsKey("ID") ? v["ID"] : t.aliasID;
            if (string.IsNullOrEmpty(id))
                throw new InvalidDataException("no ID or aliasID");
            Data.globalTriggers[id] = t;
            context.trigger = t;
        }

        /// <summary>
        /// Creates every missing Data table (a static Dictionary field that is still null), so
        /// the readers never meet a null table.
        /// </summary>
        static void ensureDataTables()
        {
            foreach (System.Reflection.FieldInfo f in typeof(Data).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (f.IsLiteral || f.IsInitOnly || !f.FieldType.IsGenericType)
                    continue;
                if (f.FieldType.GetGenericTypeDefinition() != typeof(Dictionary<,>))
                    continue;
                if (f.GetValue(null) == null)
                    f.SetValue(null, Activator.CreateInstance(f.FieldType));
            }
            if (Data.itemTypes_array == null)
                Data.itemTypes_array = new ItemType[10000];
            if (Data.terrainTypes_array == null)
                Data.terrainTypes_array = new TerrainType[10000];
            if (Data.actorTypes_array == null)
                Data.actorTypes_array = new ActorType[10000];
        }

        /// <summary>
        /// Runs after all data (core, mods and instances) is read: makes the definitions that
        /// waited for their source, numbers the actor values and orders the dialog overrides.
        /// </summary>
        public static void loadLastData()
        {
            ensureDataTables();
            createPendingObjects(true);

            // Every class has its XP values, also classes made before their values existed.
            foreach (KeyValuePair<string, ActorClass> kvp in Data.actorClasses)
                registerActorClass(kvp.Key, kvp.Value);
            Data.refreshAvIndices();

            foreach (List<DialogNodeOverride> overrides in Data.dialogNodeOverrides.Values)
                overrides.Sort(new DialogNodeOverrideComparer());
        }

        #endregion
    }
}
