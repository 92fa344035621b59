/*
 * Turns one spawn-group definition (actor counts, per-type and per-class limits, reroll chances,
 * items, gold and per-actor overrides) into a list of new Actor objects. createActors builds a
 * base set through createActor, then calls addMorePower in a loop, which adds actors or buffs
 * existing ones until their summed power nears the requested level. It then recurses into the
 * extra spawn data entries and applies the barracks and forbidden-ability passes. createActor
 * picks a type and a class from the min/max dictionaries, equips items and loot, applies the
 * overrides, and may spawn a crew, a rider or a mount. The static
 * Globals.currentlySpawningPowerLevel is shared with nested calls, so only a call with parentSpawn
 * set resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    /// <summary>
    /// Several lists are parallel and must stay index-aligned: extraSpawnData IDs, mins, maxes and
    /// chances; mandatory item types and items; optional item types, items and chances; and
    /// fleetCargo with its chances. Each add method appends to every list of its group at once.
    /// </summary>
    public class SpawnData
    {
        //row based

        //primary data
        public String ID = "";
        /// <summary>
        /// minActors and maxActors are floats but are compared with whole actor counts. maxActors
        /// caps the base set and the actors that addMorePower adds, and it bounds how many IDs
        /// canSpawn probes.
        /// </summary>
        public float minActors = 1;
        public float maxActors = 10;
        /// <summary>
        /// Keys of actorTypesMins are types that createActor must produce first, in dictionary
        /// order, until each reaches its count. createActors also adds the values together to raise
        /// the minimum group size.
        /// </summary>
        public Dictionary<String, int> actorTypesMins;
        /// <summary>
        /// Once every minimum is met, createActor draws random types from the keys of
        /// actorTypesMaxes, skipping any type already at its cap.
        /// </summary>
        public Dictionary<String, int> actorTypesMaxes;
        public Dictionary<String, int> actorClassesMins;
        public Dictionary<String, int> actorClassesMaxes;
        /// <summary>
        /// Each value is compared with Random.NextDouble after a type is drawn at random. 0 never
        /// discards the draw, 0.25 discards about a quarter of the draws, and 1 discards all of
        /// them. The class dictionary below works the same way.
        /// </summary>
        public Dictionary<String, float> actorTypesChanceToReroll;
        public Dictionary<String, float> actorClassesChanceToReroll;
        /// <summary>
        /// Maps an actor type to a prefab ID. createMount clones that prefab and queues a task that
        /// puts the spawned actor on it. actorTypesRiders does the reverse: the prefab rides the
        /// spawned actor.
        /// </summary>
        public Dictionary<String, String> actorTypesMounts;
        public Dictionary<String, String> actorTypesRiders;
        /// <summary>
        /// When the group already holds this many distinct types, a random draw of a type not yet
        /// present is thrown away. Types already in the group can still be drawn.
        /// </summary>
        public float maxDifferentTypes = 99;
        /// <summary>
        /// An ID may list several options split by Game1.regexBar, and createActors picks one at
        /// random. The chances are Formula strings, evaluated with no context each time
        /// createActors runs.
        /// </summary>
        public List<String> extraSpawnDataIDs;
        public List<int> extraSpawnDataMins;
        public List<int> extraSpawnDataMaxes;
        public List<String> extraSpawnDataChances;
        /// <summary>
        /// When this is false, createActors shuffles the extra spawn entries before processing
        /// them.
        /// </summary>
        public bool spawnExtraSpawnDataInOrder = false;
        /// <summary>
        /// createActor sets the optional loot target to max minus 1, plus 0 or 1 at random, then
        /// raises it to the min. For example, min 0 and max 3 gives a target of 2 or 3.
        /// </summary>
        public int minOptionalLootPerActor = 0;
        public int maxOptionalLootPerActor = 0;
        /// <summary>
        /// Gold is drawn from this inclusive range, and only humanoid or boat actors get it. A draw
        /// of 0 or less adds no gold.
        /// </summary>
        public int minGoldPerActor = 0;
        public int maxGoldPerActor = 0;
        /// <summary>
        /// An empty string means no override. The skin override is applied after any random skin
        /// palette, so the override takes effect.
        /// </summary>
        public String clothPaletteOverride = "";
        public String skinPaletteOverride = "";
        /// <summary>
        /// After spawning, each forbidden ID has its actor value reduced to zero where it is
        /// positive, and is unequipped if it is held as a support ability.
        /// </summary>
        public List<String> forbiddenAbilities;
        public List<String> forcedSupportAbilities;
        /// <summary>
        /// Applied to each new actor through DataManager.createObjectFromDict after its flags and
        /// bravery are set, and before the facing, AI, faction and dialog overrides.
        /// </summary>
        public Dictionary<String, String> valuesDictOverrides;
        /// <summary>
        /// Each entry becomes an actor value effect of the given amount on every actor that
        /// createActor builds.
        /// </summary>
        public Dictionary<String, float> bonusAVs;

        //additional data
        public String factionOverride = "";
        public String aiOverride = "";
        public String dialogOverride = "";
        public String statementPrefixOverride = "";
        /// <summary>
        /// -1 leaves dialogOverride as it is. A larger value makes createActor append a number to
        /// dialogOverride, chosen among the numbered IDs that no other actor is using.
        /// </summary>
        public int dialogOverride_appendNum_max = -1;
        public String musicOverride = "";
        /// <summary>
        /// Mandatory items pair by index with an actor type ID. An empty type ID matches every
        /// actor.
        /// </summary>
        public List<String> mandatoryItemsPerActor_actorTypeID;
        public List<String> mandatoryItemsPerActor_itemID;
        public List<String> optionalItemsPerActor_actorTypeID;
        public List<String> optionalItemsPerActor_itemID;
        /// <summary>
        /// For each optional item, the chance that a loot pick gives nothing. A pick below
        /// minOptionalLootPerActor still gives the item.
        /// </summary>
        public List<float> optionalItemsChanceToBeNothing;
        /// <summary>
        /// When several weapons are listed, createActor prefers those whose element matches the
        /// actor's strongest element value.
        /// </summary>
        public List<String> availableWeapons;
        public List<String> availableArmors;
        public Dictionary<String, String> bodyPartSpriteOverride;
        /// <summary>
        /// -1 keeps the facing rotation that the actor got at construction.
        /// </summary>
        public float facingRotOverride = -1;
        public float braveryMult = 1;
        public bool hostile = true;
        public bool canDespawn = true;
        public bool canManipCorpse = true;
        public bool noPassives = false;
        /// <summary>
        /// Percent of the current maxima, used as the random upper bound. For example, 20 with a
        /// TrueHPMax of 50 gives a bound of (int)(10)+1 = 11, so 0 to 10 points are added.
        /// </summary>
        public float randomHPMPBoostPercent = 0;
        /// <summary>
        /// When set, every spawned actor, extras included, becomes non-hostile and controllable,
        /// gets a new "recruit" ID, and joins the barracks party list.
        /// </summary>
        public bool spawnAsBarracksRecruit = false;
        public String spawnFX = "";
        /// <summary>
        /// Item IDs paired by index with a chance to add. addFleetCargo keeps the two lists
        /// aligned.
        /// </summary>
        public List<String> fleetCargo;
        public List<float> fleetCargo_chanceToAdd;

        /// <summary>
        /// Creates every collection empty, so the add methods and the spawn code can use them
        /// directly. All other fields keep their declared defaults.
        /// </summary>
        public SpawnData (float minActors, float maxActors)
        {
            this.actorTypesMins = new Dictionary<String, int>();
            this.actorClassesMins = new Dictionary<String, int>();
            this.actorTypesMaxes = new Dictionary<String, int>();
            this.actorClassesMaxes = new Dictionary<String, int>();
            this.actorTypesChanceToReroll = new Dictionary<String, float>();
            this.actorClassesChanceToReroll = new Dictionary<String, float>();
            this.actorTypesMounts = new Dictionary<String, String>();
            this.actorTypesRiders = new Dictionary<String, String>();
            this.valuesDictOverrides = new Dictionary<String, String>();
            this.bodyPartSpriteOverride = new Dictionary<String, String>();
            this.forbiddenAbilities = new List<String>();
            this.forcedSupportAbilities = new List<String>();
            this.extraSpawnDataIDs = new List<String>();
            this.extraSpawnDataMins = new List<int>();
            this.extraSpawnDataMaxes = new List<int>();
            this.extraSpawnDataChances = new List<String>();
            this.bonusAVs = new Dictionary<string, float>();
            this.mandatoryItemsPerActor_actorTypeID = new List<String>();
            this.mandatoryItemsPerActor_itemID = new List<String>();
            this.optionalItemsPerActor_actorTypeID = new List<String>();
            this.optionalItemsPerActor_itemID = new List<String>();
            this.optionalItemsChanceToBeNothing = new List<float>();
            this.availableWeapons = new List<String>();
            this.availableArmors = new List<String>();
            this.fleetCargo = new List<String>();
            this.fleetCargo_chanceToAdd = new List<float>();
            this.minActors = minActors;
            this.maxActors = maxActors;
        }

        /// <summary>
        /// The collections are built before the row dictionary v is applied, so any collection
        /// field that v does not set still holds an empty instance.
        /// </summary>
        public SpawnData(Dictionary<String, String> v)
        {
            this.actorTypesMins = new Dictionary<String, int>();
            this.actorClassesMins = new Dictionary<String, int>();
            this.actorTypesMaxes = new Dictionary<String, int>();
            this.actorClassesMaxes = new Dictionary<String, int>();
            this.actorTypesChanceToReroll = new Dictionary<String, float>();
            this.actorClassesChanceToReroll = new Dictionary<String, float>();
            this.actorTypesMounts = new Dictionary<String, String>();
            this.actorTypesRiders = new Dictionary<String, String>();
            this.bodyPartSpriteOverride = new Dictionary<String, String>();
            this.extraSpawnDataIDs = new List<String>();
            this.extraSpawnDataMins = new List<int>();
            this.extraSpawnDataMaxes = new List<int>();
            this.extraSpawnDataChances = new List<String>();
            this.forbiddenAbilities = new List<String>();
            this.forcedSupportAbilities = new List<String>();
            this.valuesDictOverrides = new Dictionary<String, String>();
            this.bonusAVs = new Dictionary<string, float>();
            this.mandatoryItemsPerActor_actorTypeID = new List<String>();
            this.mandatoryItemsPerActor_itemID = new List<String>();
            this.optionalItemsPerActor_actorTypeID = new List<String>();
            this.optionalItemsPerActor_itemID = new List<String>();
            this.optionalItemsChanceToBeNothing = new List<float>();
            this.availableWeapons = new List<String>();
            this.availableArmors = new List<String>();
            this.fleetCargo = new List<String>();
            this.fleetCargo_chanceToAdd = new List<float>();
            DataManager.createObjectFromDict<SpawnData>(this, v);
        }

        /// <summary>
        /// Each collection is first rebuilt from cloneFrom's contents. DataManager.clone is then
        /// called with cloneFrom, and the row v is applied last.
        /// </summary>
        public SpawnData(SpawnData cloneFrom, Dictionary<String, String> v)
        {
            this.actorTypesMins = new Dictionary<String, int>(cloneFrom.actorTypesMins);
            this.actorClassesMins = new Dictionary<String, int>(cloneFrom.actorClassesMins);
            this.actorTypesMaxes = new Dictionary<String, int>(cloneFrom.actorTypesMaxes);
            this.actorClassesMaxes = new Dictionary<String, int>(cloneFrom.actorClassesMaxes);
            this.actorTypesChanceToReroll = new Dictionary<String, float>(cloneFrom.actorTypesChanceToReroll);
            this.actorClassesChanceToReroll = new Dictionary<String, float>(cloneFrom.actorClassesChanceToReroll);
            this.valuesDictOverrides = new Dictionary<String, String>(cloneFrom.valuesDictOverrides);
            this.actorTypesMounts = new Dictionary<String, String>(cloneFrom.actorTypesMounts);
            this.actorTypesRiders = new Dictionary<String, String>(cloneFrom.actorTypesRiders);
            this.bodyPartSpriteOverride = new Dictionary<string, string>(cloneFrom.bodyPartSpriteOverride);
            this.forbiddenAbilities = new List<String>(cloneFrom.forbiddenAbilities);
            this.forcedSupportAbilities = new List<String>(cloneFrom.forcedSupportAbilities);
            this.extraSpawnDataIDs = new List<String>(cloneFrom.extraSpawnDataIDs);
            this.extraSpawnDataMins = new List<int>(cloneFrom.extraSpawnDataMins);
            this.extraSpawnDataMaxes = new List<int>(cloneFrom.extraSpawnDataMaxes);
            this.extraSpawnDataChances = new List<String>(cloneFrom.extraSpawnDataChances);
            this.bonusAVs = new Dictionary<String, float>(cloneFrom.bonusAVs);
            this.mandatoryItemsPerActor_actorTypeID = new List<String>(cloneFrom.mandatoryItemsPerActor_actorTypeID);
            this.mandatoryItemsPerActor_itemID = new List<String>(cloneFrom.mandatoryItemsPerActor_itemID);
            this.optionalItemsPerActor_actorTypeID = new List<String>(cloneFrom.optionalItemsPerActor_actorTypeID);
            this.optionalItemsPerActor_itemID = new List<String>(cloneFrom.optionalItemsPerActor_itemID);
            this.optionalItemsChanceToBeNothing = new List<float>(cloneFrom.optionalItemsChanceToBeNothing);
            this.availableWeapons = new List<String>(cloneFrom.availableWeapons);
            this.availableArmors = new List<String>(cloneFrom.availableArmors);
            this.fleetCargo = new List<String>(cloneFrom.fleetCargo);
            this.fleetCargo_chanceToAdd = new List<float>(cloneFrom.fleetCargo_chanceToAdd);
            DataManager.clone<SpawnData>(this, cloneFrom);
            DataManager.createObjectFromDict<SpawnData>(this, v);
        }

        /// <summary>
        /// Dictionary.Add throws if the type was already added. The min, max and reroll entries are
        /// registered together so that every lookup in createActor finds all three.
        /// </summary>
        public void addType(String actorType, int min, int max, float chanceToReroll = 0)
        {
            this.actorTypesMins.Add(actorType, min);
            this.actorTypesMaxes.Add(actorType, max);
            this.actorTypesChanceToReroll.Add(actorType, chanceToReroll);
        }

        /// <summary>
        /// Works like addType for classes. Adding the same class twice throws from Dictionary.Add.
        /// </summary>
        public void addClass(String actorClass, int min, int max, float chanceToReroll = 0)
        {
            this.actorClassesMins.Add(actorClass, min);
            this.actorClassesMaxes.Add(actorClass, max);
            this.actorClassesChanceToReroll.Add(actorClass, chanceToReroll);
        }

        /// <summary>
        /// Appends to the four parallel extra-spawn lists in one step so that their indices stay
        /// matched.
        /// </summary>
        public void addExtraSpawnData(String spawnDataID, int min, int max, String chanceFormulaString = "100")
        {
            this.extraSpawnDataIDs.Add(spawnDataID);
            this.extraSpawnDataMins.Add(min);
            this.extraSpawnDataMaxes.Add(max);
            this.extraSpawnDataChances.Add(chanceFormulaString);
        }

        /// <summary>
        /// Mandatory items go to two parallel lists. Optional items go to three, because only
        /// optional items carry a chance to be nothing.
        /// </summary>
        public void addItemToActorType(String actorType, String itemID, bool mandatory, float chanceToBeNothing = 0)
        {
            if (mandatory)
            {
                this.mandatoryItemsPerActor_actorTypeID.Add(actorType);
                this.mandatoryItemsPerActor_itemID.Add(itemID);
            }
            else
            {
                this.optionalItemsPerActor_actorTypeID.Add(actorType);
                this.optionalItemsPerActor_itemID.Add(itemID);
                this.optionalItemsChanceToBeNothing.Add(chanceToBeNothing);
            }
        }

        public void addFleetCargo(String itemID, float chance)
        {
            this.fleetCargo.Add(itemID);
            this.fleetCargo_chanceToAdd.Add(chance);
        }

        /// <summary>
        /// Returns true at once for an empty group ID. Otherwise it probes groupID plus each index
        /// below maxActors, both bare and with "_" + zone ID + "_" added. For example, for
        /// "bandits" with maxActors 2 in zone "forest" it checks bandits0, bandits0_forest_,
        /// bandits1 and bandits1_forest_. Any match means the group is already present.
        /// </summary>
        bool canSpawn(String groupID)
        {
            if (groupID == "")
                return true;
            for (int i = 0; i < this.maxActors; ++i)
            {
                // Make sure one with this ID and group ID doesn't already exist in this zone or in main
                if (ZoneManager.I.getActor(groupID + i, false, false, false, false) != null)
                    return false;
                if (ZoneManager.I.getActor(groupID + i + "_" + ZoneManager.I.z.ID + "_", false, false, false, false) != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the spawned actors, or an empty list when the group already exists and
        /// dontSpawnIfGroupAlreadyExists is set. A minActorsOverride of -1 means no override.
        /// Nested calls pass parentSpawn false so that the shared power total is not reset.
        /// </summary>
        public List<Actor> createActors(String groupID, float desiredPowerLevel, int minActorsOverride = -1, bool dontSpawnIfGroupAlreadyExists = true, bool parentSpawn = true)
        {
            List<Actor> actors = new List<Actor>();

            //we keep data on spawning power level in a static variable for scaling the parent event, so this event needs to know about parent nature
            if (parentSpawn)
                Globals.currentlySpawningPowerLevel = 0;

            if (dontSpawnIfGroupAlreadyExists)
                if (!this.canSpawn(groupID))
                    return actors;

            // A flat 80 is added to every target, so a call with 0, such as a crew spawn, still
            // aims at 80.
            desiredPowerLevel += 80;

            // Minimum count example: type mins of 2 and 1 sum to 3. This is raised to minActors
            // (1), giving 3, and then capped at maxActors (10), so it stays 3.
            float minActorsCount = 0;
            foreach (int i in actorTypesMins.Values)
                minActorsCount += i;
            minActorsCount = Math.Max(this.minActors, minActorsCount);
            minActorsCount = Math.Min(minActorsCount, this.maxActors);

            if (minActorsOverride != -1)
            {
                // The override can only raise the count, and never above maxActors. For example, a
                // count of 3, an override of 5 and a max of 4 give 4.
                minActorsCount = Math.Max(minActorsCount, Math.Min(minActorsOverride, this.maxActors));
            }

            //get base actor set
            float powerLevel = 0;
            float averagePowerLevel = 0;
            // createActor can return without adding an actor. The loop then stops, because
            // actors[i] would not exist.
            for (int i = 0; i < minActorsCount; ++i)
            {
                this.createActor(ref actors, groupID);
                if (actors.Count <= i)
                {
                    break;
                }
                // averagePowerLevel holds the running sum here and becomes the mean only after the
                // loop.
                float actorPowerLevel = actors[i].getPowerLevel(true);
                averagePowerLevel += actorPowerLevel; 
                powerLevel += actorPowerLevel;
            }
            if (actors.Count > 0)
                averagePowerLevel /= actors.Count;
            // A group bonus of 10% per actor. For example, 3 actors with a total of 100 give 100 ×
            // 1.3 = 130.
            powerLevel *= (1 + (actors.Count * 0.1f));

            //add more power to each actor, but don't go above max actor count
            int fail = 0;
            while(this.addMorePower(ref actors, groupID, ref powerLevel, averagePowerLevel, ref desiredPowerLevel) == true)
            {
                ++fail;
                if (fail > 100) break; //safety catch
            }

            //we keep data on spawning power level in a static variable for scaling the parent event, so keep track as we go
            Globals.currentlySpawningPowerLevel = powerLevel;

            //get extra spawn data to add now
            List<int> extraSpawnOrder = new List<int>();
            for (int i = 0; i < extraSpawnDataIDs.Count; ++i)
                extraSpawnOrder.Add(i);

            if (!this.spawnExtraSpawnDataInOrder)
                ListHelper.shuffleList(extraSpawnOrder);

            foreach(int i in extraSpawnOrder)
            {
                // When the entry lists several IDs, one is chosen at random.
                string[] randomOptions = Game1.regexBar.Split(this.extraSpawnDataIDs[i]);
                string id = randomOptions[Game1.random.Next(0, randomOptions.Length)];
                Formula extraChanceToSpawn = new Formula(extraSpawnDataChances[i]);
                // The entry is skipped when the formula value is below the roll from
                // Data.rollRandomChance.
                float spawnChance = extraChanceToSpawn.calculate(null);
                float rollChance = Data.rollRandomChance();
                if (spawnChance < rollChance)
                {
                    continue;
                }
                // The number of copies is drawn from an inclusive range. Each copy gets its own
                // group ID built from the entry index i and the copy index j, so the IDs of
                // different copies do not collide. Nested calls skip the exists check and keep the
                // shared power total.
                int rand = Game1.random.Next(extraSpawnDataMins[i], extraSpawnDataMaxes[i] + 1);
                for (int j = 0; j < rand; ++j)
                {
                    List<Actor> extraActors = Data.spawnData[id].createActors(groupID + "_" + id + i + "_" + j, desiredPowerLevel, -1, false, false);
                    foreach (Actor a in extraActors)
                        Globals.currentlySpawningPowerLevel += a.getPowerLevel(true);
                    actors.AddRange(extraActors);
                }
            }

            //barracks events recruits
            if (this.spawnAsBarracksRecruit)
            {
                // Barracks recruits: hostility, control, ID, facing and party membership are reset
                // for every actor in the list, extras included.
                foreach(Actor actor in actors)
                {
                    actor.hostile = false;
                    actor.controllable = true;
                    actor.ID = ZoneManager.I.getUnusedActorID("recruit");
                    actor.facingRot = 90;
                    Game1.currentGameState.partyActors_barracks.Add(actor);
                    actor.awardBaseXP();
                }
            }

            //post-processing
            foreach(Actor actor in actors)
            {
                // Runs over every actor after the extras are added, so forbidden abilities are
                // stripped from the nested groups too.
                foreach(String avID in this.forbiddenAbilities)
                {
                    // The effect amount is the negative of the current value, which brings the
                    // value to zero.
                    if(actor.getActorValue(avID, true, false) > 0)
                        actor.applyAVEffect(avID, -actor.getActorValue(avID, true, false), -2);
                    if (actor.supportAbilities.Contains(avID))
                        actor.unequipSupportAbility(actor.supportAbilities.IndexOf(avID));
                }
            }

            // The total is cleared only by the top-level call. Nested calls leave it for their
            // parent.
            if (parentSpawn)
                Globals.currentlySpawningPowerLevel = 0;

            return actors;
        }


        /// <summary>
        /// Returns false once the power total exceeds the target minus 5. While the gap is at least
        /// one average actor and there is room, it adds one actor and returns true without buffing
        /// anything. Otherwise it buffs every actor once, and each successful buff (or each boat)
        /// lowers the target by 1, so the target closes in as the loop repeats. Example: target
        /// 500, power 300, average 100: 300 &lt; 400, so an actor is added.
        /// </summary>
        bool addMorePower(ref List<Actor> actors, String groupID, ref float powerLevel, float averagePowerLevel, ref float desiredPowerLevel)
        {
            if (powerLevel > desiredPowerLevel - 5)
                return false;

            //spawn another actor
            if (powerLevel < desiredPowerLevel - averagePowerLevel)
            {
                if (actors.Count < this.maxActors)
                {
                    int countBefore = actors.Count;
                    this.createActor(ref actors, groupID);
                    if (actors.Count > countBefore)
                        powerLevel += actors[actors.Count - 1].getPowerLevel(true);
                    return true;
                }
                else
                {
                    //allow the spawner to extend the desired power if this particular fleet didn't hit it, because of actors missing out on heavy boosts
                    if (desiredPowerLevel - 200 > powerLevel)
                        desiredPowerLevel = powerLevel + 200;
                }
            }

            //buff the existing actor
            int maxRanks = (int)Math.Max(1, desiredPowerLevel / 400);

            foreach (Actor a in actors)
            {
                // Boats are not buffed, but each boat still lowers the target by 1 per pass so
                // that the loop keeps moving toward its end.
                if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                {
                    desiredPowerLevel--;
                }
                else if (a.actorClass != "")
                {
                    bool ret = false;
                    // The order of tries is: a support ability, if passives are allowed and the
                    // first slot is empty; then an action rank; then a class stat. A later step
                    // runs only when the earlier one fails.
                    if (!this.noPassives)
                        if (a.supportAbilities.Count == 0 || a.supportAbilities[0] == "")
                            ret = this.equipRandomSupportAbility(a);
                    
                    if (!ret)
                        ret = this.addRandomAbilityToActor(a, maxRanks);
                    if (!ret)
                        ret = this.increaseRandomActorClassStat(a);
                    if (ret)
                        desiredPowerLevel--;
                }
                else
                {
                    // Classless actors get random HP and MP bumps. Both are sized from TrueHPMax
                    // divided by 20 and floored. For example, 60 gives a bound of 3, so 0 to 2
                    // points are added.
                    this.increaseStatRandomAmount(a, "HP", (int)Math.Floor(a.getActorValue("TrueHPMax", true, false)/20.0f));
                    this.increaseStatRandomAmount(a, "MP", (int)Math.Floor(a.getActorValue("TrueHPMax", true, false) / 20.0f));
                }
            }

            // Power is recomputed from scratch with the same 10%-per-actor group multiplier that
            // createActors uses.
            powerLevel = 0;
            foreach (Actor a in actors)
                powerLevel += a.getPowerLevel(true);
            powerLevel *= (1 + (actors.Count * 0.1f));
            return true;
        }

        /// <summary>
        /// Picks a random class action. If the actor's rank is below the limit and the action is
        /// eligible (AIRatingBias above -30 and not autolearned), it adds one rank, records it in
        /// numRanksBought and returns true. Otherwise it recurses with one fewer reroll, up to 20
        /// by default. It returns false when the class has no actions or the rerolls run out.
        /// </summary>
        private bool addRandomAbilityToActor(Actor a, int maxRank = 1, int rerollsIfActionAlreadyMaxed = 20)
        {
            ActorClass ac = Data.actorClasses[a.actorClass];
            if (ac.actions.Count > 0)
            {
                int rand = Game1.random.Next(ac.actions.Count);
                String actionID = ac.actions[rand];
                // The limit is the larger of the action's own maxRank and the argument. This
                // raised value is passed on to any reroll.
                maxRank = Math.Max(Data.actions[actionID].maxRank, maxRank);
                if (a.getActorValue(actionID, true, false) < maxRank)
                {
                    if (Data.actions[actionID].AIRatingBias > -30 && Data.actions[actionID].autolearnedByAI == false)
                    {
                        a.modifyAV(actionID, 1);
                        if (a.numRanksBought.ContainsKey(actionID))
                            a.numRanksBought[actionID] += 1;
                        else
                            a.numRanksBought.Add(actionID, 1);
                        return true;
                    }
                    else if (rerollsIfActionAlreadyMaxed > 0)
                        return addRandomAbilityToActor(a, maxRank, rerollsIfActionAlreadyMaxed - 1);
                }
                else if (rerollsIfActionAlreadyMaxed > 0)
                    return addRandomAbilityToActor(a, maxRank, rerollsIfActionAlreadyMaxed - 1);
            }
            return false;
        }

        /// <summary>
        /// Makes a single attempt: one random class support ability, used only if the actor lacks
        /// it and canBeGivenToAI is set. On success it is equipped and its actor value gets one
        /// rank.
        /// </summary>
        bool equipRandomSupportAbility(Actor a)
        {
            if (!this.noPassives)
                if (Data.actorClasses[a.actorClass].supportAbilities.Count > 0)
                {
                    String support = Data.actorClasses[a.actorClass].supportAbilities[Game1.random.Next(Data.actorClasses[a.actorClass].supportAbilities.Count)];
                    if (!a.supportAbilities.Contains(support))
                    {
                        if (Data.supportAbilities[support].canBeGivenToAI)
                        {
                            a.equipSupportAbility(support, -1, false, false);
                            a.modifyAV(support, 1);
                            return true;
                        }
                    }
                }
            return false;
        }

        void increaseStatRandomAmount(Actor a, String stat, int maxAmt)
        {
            // Random.Next excludes its upper bound, so maxAmt 0 or 1 always adds 0. The amount is
            // also logged in numRanksBought.
            float amt = Game1.random.Next(0, maxAmt);
            a.modifyAV(stat, amt);
            if (a.numRanksBought.ContainsKey(stat))
                a.numRanksBought[stat] += amt;
            else
                a.numRanksBought.Add(stat, amt);
        }

        /// <summary>
        /// Picks a random relevant class stat and adds one rank. A stat that the AI cannot rank up
        /// is replaced with "u_endurance". Returns false only when the class lists no stats.
        /// </summary>
        bool increaseRandomActorClassStat(Actor a)
        {
            if (Data.actorClasses[a.actorClass].relevantStats.Count > 0)
            {
                int rand = Game1.random.Next(Data.actorClasses[a.actorClass].relevantStats.Count);
                String classStat = Data.actorClasses[a.actorClass].relevantStats[rand];
                if (!Data.avs[classStat].AICanRankUp)
                    classStat = "u_endurance";
                a.modifyAV(classStat, 1);
                if (a.numRanksBought.ContainsKey(classStat))
                    a.numRanksBought[classStat]++;
                else
                    a.numRanksBought.Add(classStat, 1);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds at most one actor and appends it to actors as the last step. It returns without
        /// adding one when no type can be found. Callers detect this by comparing the list count
        /// before and after.
        /// </summary>
        private void createActor(ref List<Actor> actors, String groupID)
        {
            String type = "";
            String cClass = "";

            // The first type in key order that is still below its minimum is taken, without any
            // randomness.
            foreach (String aType in this.actorTypesMins.Keys)
            {
                int curCount = 0;
                foreach (Actor existing in actors)
                    if (existing.actorTypeID == aType)
                        ++curCount;
                if (curCount < this.actorTypesMins[aType])
                {
                    type = aType;
                    break;
                }
            }
            // uniqueTypes collects the types already present in the group, for the
            // maxDifferentTypes check below.
            HashSet<String> uniqueTypes = new HashSet<string>();
            int rollTries = 0;
            // The random phase gives up after 999 rounds. Type stays empty in that case, and no
            // actor is made.
            while (type == "" && rollTries < 999)
            {
                ++rollTries;
                foreach (String aType in this.actorTypesMaxes.Keys)
                {
                    //wow this is horribly expensive :(
                    int curCount = 0;
                    foreach (Actor existing in actors)
                    {
                        if (existing.actorTypeID == aType)
                            ++curCount;
                        uniqueTypes.Add(existing.actorTypeID);
                    }
                    if (curCount < this.actorTypesMaxes[aType])
                    {
                        // Each type under its cap is taken with a chance of 1 in the number of max
                        // keys. For example, with 4 types each has a 25% chance as the loop
                        // reaches it, and a round where none is taken rolls again.
                        if (Game1.random.Next(0, this.actorTypesMaxes.Count) < 1)
                        {
                            type = aType;
                            break;
                        }
                    }
                }
                if (type != "")
                    if(Game1.random.NextDouble() < actorTypesChanceToReroll[type])
                        type = "";
                // A type already in the group is always accepted here. A new type is dropped when
                // the distinct-type limit is already reached.
                if (type != "")
                    if (!uniqueTypes.Contains(type))
                        if (maxDifferentTypes <= uniqueTypes.Count)
                            type = "";
            }

            if (type == "") //bail on this actor
                return;

            // A class is chosen only when class maxes exist and the type either allows classes or
            // is not in Data.actorTypes.
            if(this.actorClassesMaxes.Count > 0)
            if (!Data.actorTypes.ContainsKey(type) || Data.actorTypes[type].canSpawnWithClass)
            {
                foreach (String aClass in this.actorClassesMins.Keys)
                {
                    int curCount = 0;
                    foreach (Actor existing in actors)
                        if (existing.actorClass == aClass)
                            ++curCount;
                    if (curCount < this.actorClassesMins[aClass])
                    {
                        cClass = aClass;
                        break;
                    }
                }

                int classRollTries = 0;
                while (cClass == "" && classRollTries < 999)
                {
                    ++classRollTries;
                    foreach (String aClass in this.actorClassesMaxes.Keys)
                    {
                        int curCount = 0;
                        foreach (Actor existing in actors)
                            if (existing.actorClass == aClass)
                                ++curCount;
                        // Unlike the type loop, any class under its cap is recorded even if its
                        // 1-in-count roll fails. When no roll breaks the loop, the last eligible
                        // class in key order is kept. For example, with A and B both under their
                        // caps and no break, B is chosen.
                        if (curCount < this.actorClassesMaxes[aClass])
                        {
                            cClass = aClass;
                            if (Game1.random.Next(0, this.actorClassesMaxes.Count) < 1)
                            {
                                break;
                            }
                        }
                    }
                    if (cClass != "")
                        if (Game1.random.NextDouble() < actorClassesChanceToReroll[cClass])
                            cClass = "";
                }
            }

            // The ID starts from the group ID plus the current count, and getUnusedActorID gets an
            // unused ID from it. An actor given no class (a boat) takes the class "none".
            Actor a = new Actor(ZoneManager.I.getUnusedActorID(groupID + actors.Count), type, cClass == "" ? "none" : cClass, 0, 0, 90, false);

            // The type's default support abilities are equipped first. forcedSupportAbilities are
            // equipped later with the third argument set to true.
            foreach(String ability in Data.actorTypes_array[a.actorTypeIDnum].defaultSupportAbilities)
                a.equipSupportAbility(ability, -1, false, true);

            if (Data.actorTypes_array[a.actorTypeIDnum].randomSkinPaletteOnSpawn)
                if (Data.actorTypes_array[a.actorTypeIDnum].skinPalettes.Count > 0)
                    a.skinPalette = Data.actorTypes_array[a.actorTypeIDnum].skinPalettes[Game1.random.Next(0, Data.actorTypes_array[a.actorTypeIDnum].skinPalettes.Count)];

            foreach (String bodypart in Data.actorTypes_array[a.actorTypeIDnum].bodyPartSprites.Keys)
                a.setRandomBodyPartSprite(bodypart);

            // Palette order: the cloth override; otherwise, for types usable by a player, a random
            // palette from the shared player-usable list.
            if (this.clothPaletteOverride != "")
                a.clothPalette = this.clothPaletteOverride;
            else if (Data.actorTypes_array[a.actorTypeIDnum].usableByPlayerOfID.Count > 0 && Data.actorTypes_array[a.actorTypeIDnum].usableByPlayerOfID[0] != "")
                a.clothPalette = Data.playerUsable_clothPalettes[Game1.random.Next(0, Data.playerUsable_clothPalettes.Count)];
            if (this.skinPaletteOverride != "")
                a.skinPalette = this.skinPaletteOverride;
            foreach(String key in bodyPartSpriteOverride.Keys)
            {
                a.setBodyPart(key, this.bodyPartSpriteOverride[key]);
            }

            a.assignRandomGender();

            // A class actor gets every autolearned class action, then one random action rank and
            // one class stat. The HP and MP effects of 9999 are applied after those rank changes.
            if (a.actorClass != "")
            {
                foreach (String action in Data.actorClasses[a.actorClass].actions)
                    if (Data.actions[action].autolearnedByAI)
                        a.modifyAV(action, 1);

                this.addRandomAbilityToActor(a);
                this.increaseRandomActorClassStat(a);

                a.applyAVEffect(new ActorValueEffect("", "HP", 9999, -2), null, -360);
                a.applyAVEffect(new ActorValueEffect("", "MP", 9999, -2), null, -360);
            }


            foreach (String avID in bonusAVs.Keys)
            {                
                // Each bonus is applied as an effect with the same -2 and -360 arguments as the HP
                // and MP effects above.
                a.applyAVEffect(new ActorValueEffect("", avID, this.bonusAVs[avID], -2), null, -360);
            }

            foreach (String forcedSupp in forcedSupportAbilities)
                a.equipSupportAbility(forcedSupp, -1, true, true);

            // After the random maxima bump, the HP and MP effects of 9999 are applied again, so
            // they come after the raised maxima. Boats are skipped.
            if (this.randomHPMPBoostPercent > 0)
                if (!Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                {
                    this.increaseStatRandomAmount(a, "TrueHPMax", (int)(a.getActorValue("TrueHPMax", true, false) * (this.randomHPMPBoostPercent / 100f)) + 1);
                    this.increaseStatRandomAmount(a, "TrueMPMax", (int)(a.getActorValue("TrueMPMax", true, false) * (this.randomHPMPBoostPercent / 100f)) + 1);
                    a.applyAVEffect(new ActorValueEffect("", "HP", 9999, -2), null, -360);
                    a.applyAVEffect(new ActorValueEffect("", "MP", 9999, -2), null, -360);
                }

            //mandatory items
            for (int i = 0; i < this.mandatoryItemsPerActor_itemID.Count; ++i)
                if (this.mandatoryItemsPerActor_actorTypeID[i] == a.actorTypeID || this.mandatoryItemsPerActor_actorTypeID[i] == "")
                    a.equipItem(new Item(this.mandatoryItemsPerActor_itemID[i], -1, -1, null), -1, false, false, true, false, false, false, true);

            int optionalLootCount = this.maxOptionalLootPerActor - 1 + Game1.random.Next(0, 2);
            optionalLootCount = Math.Max(optionalLootCount, this.minOptionalLootPerActor);
            int optionalLootGiven = 0;

            //armor, weapons and gold
            if (Data.actorTypes_array[a.actorTypeIDnum].humanoid || Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
            {
                if (this.availableArmors.Count > 0)
                {
                    // Armor is equipped into slot 2. An empty entry in availableArmors means no
                    // armor, so for example ["leather", ""] gives leather half the time.
                    int rand = Game1.random.Next(0, this.availableArmors.Count);
                    if (this.availableArmors[rand] != "")
                        a.equipItem(new Item(this.availableArmors[rand], -1, -1, null), 2, false, true, true, false, false, false, true);
                }

                if (this.availableWeapons.Count > 0)
                {
                    //prefer weapons of the element the actor is strongest in
                    float bestElementValue = 0;
                    List<String> bestWeapons = new List<String>();
                    foreach (String weaponID in this.availableWeapons)
                    {
                        if (Data.elementIconText.ContainsKey(Data.itemTypes[weaponID].element))
                        {
                            float elementValue = a.getActorValue(Data.elementIconText[Data.itemTypes[weaponID].element], false, false);
                            if (elementValue >= bestElementValue)
                            {
                                if (bestElementValue < elementValue)
                                {
                                    bestElementValue = elementValue;
                                    bestWeapons.Clear();
                                }
                                bestWeapons.Add(weaponID);
                            }
                        }
                    }
                    if (bestWeapons.Count > 0)
                        a.equipItem(new Item(bestWeapons[Game1.random.Next(0, bestWeapons.Count)], -1, -1, null), -1, false, false, true, false, false, false, true);
                    else
                        a.equipItem(new Item(this.availableWeapons[Game1.random.Next(0, this.availableWeapons.Count)], -1, -1, null), -1, false, false, true, false, false, false, true);
                }

                // Gold is equipped as a "gp" item of the drawn amount into slot 8.
                int gold = Game1.random.Next(this.minGoldPerActor, this.maxGoldPerActor + 1);
                if (gold > 0)
                    a.equipItem(new Item("gp", gold, -1, null), 8, false, false, true, true, false, true, false);
            }

            //optional loot
            bool foundOptionalItem = true;
            // Each pass walks every optional entry that matches the actor's type. Next(n) >= n-1
            // holds only for n-1, so each entry counts as a pick with a chance of 1 in the number
            // of entries. A pick raises the count even when its chance to be nothing leaves the
            // actor empty-handed. The loop ends when the target is reached or no entry matches
            // this type.
            while (foundOptionalItem && optionalLootGiven < optionalLootCount)
            {
                foundOptionalItem = false;
                for (int i = 0; i < this.optionalItemsPerActor_actorTypeID.Count; ++i)
                    if (this.optionalItemsPerActor_actorTypeID[i] == a.actorTypeID || this.optionalItemsPerActor_actorTypeID[i] == "")
                    {
                        if (Game1.random.Next(this.optionalItemsPerActor_itemID.Count) >= this.optionalItemsPerActor_itemID.Count - 1)
                        {
                            ++optionalLootGiven;
                            if (Game1.random.NextDouble() > this.optionalItemsChanceToBeNothing[i] || optionalLootGiven < this.minOptionalLootPerActor)
                                a.equipItem(new Item(this.optionalItemsPerActor_itemID[i], -1, -1, null), -1, false, false, true, false, false, false, true);
                        }
                        foundOptionalItem = true;
                    }
            }

            //two-handed weapons leave no room for an off-hand item
            if (a.inventory.items[0] != null)
            {
                if (a.inventory.items[0].hasSpecialProperty(ItemType.specialProperty.twoHanded))
                {
                    if (a.inventory.items[1] != null)
                        a.equipItem(a.unequipItem(1, -1, true, false, true), a.inventory.items.Length - 1, false, false, true, true, false, true, false);
                }
                else if (a.inventory.items[1] != null && a.inventory.items[1].hasSpecialProperty(ItemType.specialProperty.twoHanded))
                    a.equipItem(a.unequipItem(0, -1, true, false, true), a.inventory.items.Length - 1, false, false, true, true, false, true, false);
            }

            // A boat gets a crew from the spawn data keyed groupID + "_crew", aiming at power 0
            // (80 after the offset) with at least the type's minimumCrew. That call keeps the
            // default parentSpawn, so it sets Globals.currentlySpawningPowerLevel to 0 on entry
            // and on exit.
            if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                if(Data.spawnData.ContainsKey(groupID + "_crew"))
                    a.addActorsToCrew(Data.spawnData[groupID + "_crew"].createActors(groupID + "_" + a.ID + "_crew", 0, Data.actorTypes[a.actorTypeID].minimumCrew));

            // Flags are copied from this spawn data. Bravery is multiplied rather than replaced.
            a.canDespawn = this.canDespawn;
            a.canManipCorpse = this.canManipCorpse;
            a.hostile = this.hostile;
            a.bravery *= this.braveryMult;
            // Applied here so that dictionary values can override the flags just set, while the
            // facing, AI, faction and dialog settings below come after it.
            DataManager.createObjectFromDict<Actor>(a, this.valuesDictOverrides);
            if (this.facingRotOverride != -1)
                a.facingRot = this.facingRotOverride;
            if (this.aiOverride != "")
                a.ai_lua.gotoScript(this.aiOverride);
            else
                a.ai_lua.gotoScript(Data.actorTypes_array[a.actorTypeIDnum].defaultAI);
            // The faction is also written to movementAoE, so the area of movement uses the same
            // faction as the actor.
            if (this.factionOverride != "")
            {
                a.faction = this.factionOverride;
                a.movementAoE.faction = this.factionOverride;
            }
            if (this.dialogOverride != "")
            {
                a.dialogNodeID = this.dialogOverride;
                // Used IDs are collected from zone actors, pending zone additions, this batch and
                // the player fleet's crew. The options run from 1 up to max minus 1. For example,
                // "guard" with max 4 offers guard1, guard2 and guard3.
                if (this.dialogOverride_appendNum_max > -1)
                {
                    //pick a numbered dialog that no other actor is using yet
                    List<String> usedDialogIDs = new List<String>();
                    foreach (Actor other in ZoneManager.I.z.actors.Values)
                        usedDialogIDs.Add(other.dialogNodeID);
                    foreach (Actor other in ZoneManager.I.actorsToAdd)
                        usedDialogIDs.Add(other.dialogNodeID);
                    foreach (Actor other in actors)
                        usedDialogIDs.Add(other.dialogNodeID);
                    foreach (Actor other in FleetManager.I.getPlayerFleet().getAllCrew(false))
                        usedDialogIDs.Add(other.dialogNodeID);
                    List<String> dialogOptions = new List<String>();
                    for (int i = 1; i < this.dialogOverride_appendNum_max; ++i)
                        dialogOptions.Add(this.dialogOverride + i);
                    a.dialogNodeID = Data.getRandomUnusedFromList<String>(ref usedDialogIDs, dialogOptions);
                }
            }
            if (this.musicOverride != "")
                a.combatMusicOverride = this.musicOverride;
            if (this.statementPrefixOverride != "")
                a.statementPrefix = this.statementPrefixOverride;
            // Riders and mounts are added to the zone directly and are not part of the returned
            // list.
            if (this.actorTypesRiders.ContainsKey(a.actorTypeID))
                this.createRider(a, this.actorTypesRiders[a.actorTypeID]);
            if (this.actorTypesMounts.ContainsKey(a.actorTypeID))
                this.createMount(a, this.actorTypesMounts[a.actorTypeID]);
            // The actor is added last, so the list count used in createActor's ID and the per-type
            // counts do not include it until it is finished.
            a.assignRandomName();
            a.recalculateBodyPart_fReqs();
            actors.Add(a);
        }

        /// <summary>
        /// Clones the rider prefab under an unused ID at the actor's position and facing. It is
        /// added to the zone only if that ID is not already there. A task queued with a 0.05 value
        /// then runs "mountActor,rider,actor", with the rider named first.
        /// </summary>
        private void createRider(Actor actor, String riderID)
        {
            if (Data.actorPrefabs.ContainsKey(riderID))
            {
                String riderActorID = ZoneManager.I.getUnusedActorID(riderID);
                Actor rider = Actor.cloneActor(Data.actorPrefabs[riderID], riderActorID, true);
                rider.positionTC = actor.positionTC;
                rider.facingRot = actor.facingRot;
                rider.refreshStatModifiers(true, true);
                if (!ZoneManager.I.z.actors.ContainsKey(riderActorID))
                {
                    ZoneManager.I.addActor(rider, false, false);
                    Task mountTask = new Task("mountActor," + rider.ID + "," + actor.ID, null, 0.05f);
                    Tasker.addTask(mountTask);
                }
            }
        }

        /// <summary>
        /// Mirrors createRider, but the task string names the spawned actor first and the cloned
        /// mount second, so the spawned actor is the one that mounts.
        /// </summary>
        private void createMount(Actor actor, String mountID)
        {
            if (Data.actorPrefabs.ContainsKey(mountID))
            {
                String mountActorID = ZoneManager.I.getUnusedActorID(mountID);
                Actor mount = Actor.cloneActor(Data.actorPrefabs[mountID], mountActorID, true);
                mount.positionTC = actor.positionTC;
                mount.facingRot = actor.facingRot;
                mount.refreshStatModifiers(true, true);
                if (!ZoneManager.I.z.actors.ContainsKey(mountActorID))
                {
                    ZoneManager.I.addActor(mount, false, false);
                    Task mountTask = new Task("mountActor," + actor.ID + "," + mount.ID, null, 0.05f);
                    Tasker.addTask(mountTask);
                }
            }
        }
    }
}
