using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// Keeps every fleet of the game: the player's, and those the factions sail on the
    /// overworld. It spawns faction fleets, keeps the fleets' actors the same objects as the
    /// zone's, steers the fleets that use the standard fleet AI, and writes the fleets into the
    /// save.
    /// </summary>
    public sealed class FleetManager
    {
        public static FleetManager I { get; } = new FleetManager();

        private List<Fleet> fleets = new List<Fleet>();

        /// <summary>Seconds until the standard fleet AI looks for new orders again.</summary>
        private float fleetAITimer = 0f;
        private const float fleetAIInterval = 1f;
        /// <summary>Tiles within which a battle fleet notices the player.</summary>
        private const int fleetSightRange = 10;

        /// <summary>The fleet whose [Fleet] block was read last; its [FleetBoat] and [FleetCargoItem] blocks follow it.</summary>
        private Fleet fleetBeingRead = null;

        #region queries
        public Fleet getPlayerFleet()
        {
            foreach (Fleet f in fleets)
                if (f.controllable) return f;
            return null;
        }

        /// <summary>
        /// The fleet the actor sails in, as a boat or as crew of one of its boats; null when none.
        /// </summary>
        public Fleet getFleet(Actor a)
        {
            if (a == null) return null;
            foreach (Fleet f in fleets)
            {
                foreach (Actor boat in f.boats)
                    if (boat.ID == a.ID) return f;
            }
            foreach (Fleet f in fleets)
            {
                foreach (Actor crew in f.getAllCrew())
                    if (crew.ID == a.ID) return f;
            }
            return null;
        }

        /// <summary>
        /// The faction's merchant fleets (merchant), battle fleets (battle) or both; with eliteOnly
        /// only elite ones.
        /// </summary>
        public List<Fleet> getFleets(string factionID, bool merchant = true, bool battle = true, bool eliteOnly = false)
        {
            List<Fleet> result = new List<Fleet>();
            foreach (Fleet f in fleets)
            {
                if (f.faction != factionID) continue;
                if (f.merchant && !merchant) continue;
                if (!f.merchant && !battle) continue;
                if (eliteOnly && !f.elite) continue;
                result.Add(f);
            }
            return result;
        }

        /// <summary>
        /// A boat or crew member of any fleet with this ID; null when none has it.
        /// </summary>
        public Actor getActor(string actorID)
        {
            if (string.IsNullOrEmpty(actorID)) return null;
            foreach (Fleet f in fleets)
            {
                foreach (Actor boat in f.boats)
                {
                    if (boat.ID == actorID) return boat;
                    if (boat.crew != null)
                        foreach (Actor crew in boat.crew)
                            if (crew.ID == actorID) return crew;
                }
            }
            return null;
        }

        /// <summary>
        /// Every boat of every fleet, each followed by its crew.
        /// </summary>
        public List<Actor> getAllActors()
        {
            List<Actor> result = new List<Actor>();
            foreach (Fleet f in fleets)
                foreach (Actor boat in f.boats)
                {
                    result.Add(boat);
                    if (boat.crew != null) result.AddRange(boat.crew);
                }
            return result;
        }
        #endregion

        #region adding and removing
        public void addFleet(Fleet f)
        {
            if (f != null && !fleets.Contains(f))
                fleets.Add(f);
        }

        /// <summary>
        /// Drops the fleet; with removeActorsFromZone its boats leave the current zone too.
        /// </summary>
        public void removeFleet(Fleet f, bool removeActorsFromZone = false)
        {
            if (f == null) return;
            fleets.Remove(f);
            if (removeActorsFromZone)
                foreach (Actor boat in new List<Actor>(f.boats))
                    if (ZoneManager.I.z.actors.ContainsKey(boat.ID) && !Game1.currentGameState.partyActors.Contains(boat))
                        ZoneManager.I.removeActor(boat.ID, false, false);
        }

        /// <summary>
        /// Takes the actor out of every fleet, as a boat or as crew. A fleet left without boats
        /// is dropped, unless it is the player's.
        /// </summary>
        public void removeActor(string actorID)
        {
            foreach (Fleet f in new List<Fleet>(fleets))
            {
                f.removeActor(actorID);
                if (f.boats.Count == 0 && !f.controllable)
                    fleets.Remove(f);
            }
        }

        public void clearFleets()
        {
            fleets.Clear();
            fleetBeingRead = null;
        }

        /// <summary>
        /// Builds a faction fleet: the boats and crew from the spawn data named fleetID, scaled to
        /// the power level, with the commodore prefab at the head of the flagship's crew and the
        /// spawn data's cargo in the hold. The fleet is placed at xy (the spawn location's tile),
        /// and with addToZone its flagship enters the current zone.
        /// </summary>
        public Fleet spawnFleet(string fleetID, bool merchant, bool elite, string factionID, string commodoreID, string spawnLocID, float fleetPowerLevelMod, TileCoord xy, bool addToZone = true)
        {
            if (!Data.spawnData.ContainsKey(fleetID))
            {
                Game1.debug_error("No spawn data '" + fleetID + "' for a fleet.");
                return null;
            }
            SpawnData sd = Data.spawnData[fleetID];
            // Fleets are measured against the player's: the modifier raises or lowers them from there.
            Fleet playerFleet = getPlayerFleet();
            float desiredPower = Math.Max(0, (playerFleet != null ? playerFleet.getPowerLevel() : 0) + fleetPowerLevelMod);
            List<Actor> spawned = sd.createActors(ZoneManager.I.getUnusedActorID(fleetID), desiredPower, -1, false);

            Fleet fleet = new Fleet();
            fleet.faction = factionID;
            fleet.merchant = merchant;
            fleet.elite = elite;
            List<Actor> crew = new List<Actor>();
            foreach (Actor a in spawned)
            {
                a.faction = factionID;
                a.controllable = false;
                if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat) fleet.boats.Add(a);
                else crew.Add(a);
            }
            if (fleet.boats.Count == 0)
            {
                Game1.debug_error("Spawn data '" + fleetID + "' made no boats for a fleet.");
                return null;
            }

            // Crew are shared out over the boats in turn.
            for (int i = 0; i < crew.Count; i++)
                fleet.boats[i % fleet.boats.Count].addActorToCrew(crew[i]);
            if (Data.actorPrefabs.ContainsKey(commodoreID))
            {
                Actor commodore = Actor.cloneActor(Data.actorPrefabs[commodoreID], commodoreID, true);
                commodore.faction = factionID;
                commodore.controllable = false;
                fleet.boats[0].addActorToCrew(commodore, 0);
            }

            for (int i = 0; i < sd.fleetCargo.Count; i++)
            {
                float chance = i < sd.fleetCargo_chanceToAdd.Count ? sd.fleetCargo_chanceToAdd[i] : 100f;
                if (chance >= Data.rollRandomChance())
                    fleet.cargo.addItem(new Item(sd.fleetCargo[i]));
            }

            // Without a tile, the fleet starts at its spawn location.
            if (xy == null && Game1.currentGameState.getLocation(spawnLocID) != null)
                xy = Game1.currentGameState.getLocation(spawnLocID).xy;
            if (xy == null) xy = ZoneManager.I.z.getCenter();
            foreach (Actor boat in fleet.boats)
            {
                boat.positionTC = new TileCoord(xy);
                boat.refreshStatModifiers(true, true);
            }
            fleet.boats[0].aiVarX = xy.X;
            fleet.boats[0].aiVarY = xy.Y;

            // The fleet is known before its flagship enters the zone, so the zone does not give
            // the flagship a fleet of its own.
            addFleet(fleet);
            if (addToZone)
                ZoneManager.I.addActor(fleet.boats[0]);
            return fleet;
        }
        #endregion

        #region keeping actors in step with the zone
        /// <summary>
        /// Where the zone holds an actor with the ID of a fleet's boat or crew member, the fleet
        /// takes the zone's object.
        /// </summary>
        public void refreshActors_zonePriority()
        {
            Dictionary<string, Actor> zoneActors = ZoneManager.I.z.actors;
            foreach (Fleet f in fleets)
            {
                for (int i = 0; i < f.boats.Count; i++)
                {
                    Actor inZone;
                    if (zoneActors.TryGetValue(f.boats[i].ID, out inZone) && inZone != f.boats[i])
                        f.boats[i] = inZone;
                    Actor boat = f.boats[i];
                    if (boat.crew == null) continue;
                    for (int c = 0; c < boat.crew.Count; c++)
                        if (zoneActors.TryGetValue(boat.crew[c].ID, out inZone) && inZone != boat.crew[c])
                            boat.crew[c] = inZone;
                }
            }
        }

        /// <summary>
        /// Where the zone holds an actor with the ID of a fleet's boat, the zone takes the fleet's
        /// object, kept where the zone's one stood.
        /// </summary>
        public void refreshActors_fleetPriority()
        {
            Dictionary<string, Actor> zoneActors = ZoneManager.I.z.actors;
            foreach (Fleet f in fleets)
                foreach (Actor boat in f.boats)
                {
                    Actor inZone;
                    if (zoneActors.TryGetValue(boat.ID, out inZone) && inZone != boat)
                    {
                        boat.position = inZone.position;
                        boat.facingRot = inZone.facingRot;
                        boat.movement = Vector2.Zero;
                        boat.state.path.Clear();
                        zoneActors[boat.ID] = boat;
                    }
                }
        }

        /// <summary>
        /// Readies a fleet for battle: its boats are the zone's current objects where the zone has
        /// them, stand still with no orders, and have their stats (and crew's) refreshed.
        /// </summary>
        public void loadTrueFleet(Fleet f)
        {
            if (f == null) return;
            Dictionary<string, Actor> zoneActors = ZoneManager.I.z.actors;
            for (int i = 0; i < f.boats.Count; i++)
            {
                Actor inZone;
                if (zoneActors.TryGetValue(f.boats[i].ID, out inZone))
                    f.boats[i] = inZone;
                Actor boat = f.boats[i];
                boat.movement = Vector2.Zero;
                boat.movementInputs = Vector2.Zero;
                boat.destination = -Vector2.One;
                boat.state.path.Clear();
                boat.aiTarget = "";
                boat.refreshStatModifiers(true, true);
            }
        }
        #endregion

        #region fleet AI
        /// <summary>
        /// In a boat zone, keeps the fleets' actors in step with the zone and, about once a second outside combat,
        /// gives orders to the fleets on the standard fleet AI whose flagship is in this zone:
        /// a battle fleet that sees the player and dares to fight gives chase, every other fleet
        /// sails its waypoint route to another port. The flagship's own movement carries the
        /// order out; the fleet's other boats keep to the flagship's tile.
        /// </summary>
        public void Update(float elapsedTime)
        {
            ZoneManager zm = ZoneManager.I;
            if (zm.z == null || !zm.z.boatZone) return;
            refreshActors_zonePriority();

            foreach (Fleet f in fleets)
            {
                Actor flagship = f.getFlagship();
                if (flagship == null || !zm.z.actors.ContainsKey(flagship.ID)) continue;
                foreach (Actor boat in f.boats)
                    if (boat != flagship && !zm.z.actors.ContainsKey(boat.ID))
                        boat.position = flagship.position;
            }

            fleetAITimer -= elapsedTime;
            if (fleetAITimer > 0) return;
            fleetAITimer = fleetAIInterval;
            if (zm.combatMode || Game1.currentGameState == null) return;

            Actor player = zm.getPlayer(false, true);
            Fleet playerFleet = getPlayerFleet();
            foreach (Fleet f in fleets)
            {
                if (f.controllable || !f.useStandardFleetAI) continue;
                Actor flagship = f.getFlagship(true);
                if (flagship == null || !zm.z.actors.ContainsKey(flagship.ID)) continue;
                if (flagship.state.nextAction != null) continue;

                bool chasing = flagship.aiTarget != "" && flagship.aiTarget != flagship.ID;
                if (!f.merchant && flagship.isHostile() && player != null && playerFleet != null
                    && player.getActorValue(Data.avIndex_invisible) <= 0
                    && flagship.positionTC.distanceInTiles(player.positionTC) <= fleetSightRange
                    && f.getPowerLevel() * 3 * flagship.bravery >= playerFleet.getPowerLevel())
                {
                    if (!chasing)
                    {
                        flagship.state.path.Clear();
                        flagship.destination = -Vector2.One;
                        flagship.aiTarget = player.ID;
                    }
                    continue;
                }
                if (chasing)
                {
                    // The player got away, or the fleet lost its nerve.
                    flagship.aiTarget = "";
                    flagship.state.path.Clear();
                }

                // A step under way is finished before a new route is taken.
                if (flagship.movement == Vector2.Zero && flagship.state.path.Count == 0 && flagship.destination == -Vector2.One)
                {
                    // Merchants trade between ports; battle fleets patrol any place.
                    Location port = Game1.currentGameState.getRandomLocation(zm.z.ID, f.merchant, flagship.positionTC, 4, 9999);
                    if (port != null)
                        flagship.pathByWaypoint(port.xy);
                }
            }
        }
        #endregion

        #region saving and loading
        /// <summary>
        /// Every fleet as a [Fleet] block, followed by its boats (each with its crew) as
        /// [FleetBoat] actors and its hold as [FleetCargoItem] items.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Fleet f in fleets)
            {
                sb.Append("[Fleet] faction=");
                sb.Append(f.faction);
                sb.Append("; controllable=");
                sb.Append(f.controllable.ToString());
                sb.Append("; merchant=");
                sb.Append(f.merchant.ToString());
                sb.Append("; elite=");
                sb.Append(f.elite.ToString());
                sb.Append("; useStandardFleetAI=");
                sb.Append(f.useStandardFleetAI.ToString());
                sb.Append(";\n\n");
                foreach (Actor boat in f.boats)
                {
                    Actor live = ZoneManager.I.getActor(boat.ID);
                    sb.Append((live != null ? live : boat).ToString("[FleetBoat]"));
                    sb.Append("\n\n");
                }
                List<int> containerIDs = new List<int>();
                for (int i = 0; i < f.cargo.items.Length; i++)
                    if (f.cargo.items[i] != null)
                    {
                        sb.Append(f.cargo.items[i].ToString(ref containerIDs, i, "[FleetCargoItem]"));
                        sb.Append("\n");
                    }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads a [Fleet] block: a new fleet, which the [FleetBoat] and [FleetCargoItem] blocks
        /// after it fill.
        /// </summary>
        public void readFleet(Dictionary<string, string> v)
        {
            Fleet f = new Fleet();
            if (v.ContainsKey("faction")) f.faction = v["faction"];
            if (v.ContainsKey("controllable")) f.controllable = bool.Parse(v["controllable"]);
            if (v.ContainsKey("merchant")) f.merchant = bool.Parse(v["merchant"]);
            if (v.ContainsKey("elite")) f.elite = bool.Parse(v["elite"]);
            if (v.ContainsKey("useStandardFleetAI")) f.useStandardFleetAI = bool.Parse(v["useStandardFleetAI"]);
            // A loaded game has one player fleet.
            if (f.controllable && getPlayerFleet() != null)
                fleets.Remove(getPlayerFleet());
            addFleet(f);
            fleetBeingRead = f;
        }

        /// <summary>
        /// A [FleetBoat] actor (its crew read with it) joins the fleet read last. A party actor
        /// with the same ID stands for it, so the party and the fleet share one object.
        /// </summary>
        public void readFleetBoat(Actor boat)
        {
            if (fleetBeingRead == null || boat == null) return;
            if (Game1.currentGameState != null)
                foreach (Actor a in Game1.currentGameState.partyActors)
                    if (a.ID == boat.ID)
                        boat = a;
            fleetBeingRead.addBoat(boat);
        }

        /// <summary>The hold of the fleet read last, where [FleetCargoItem] blocks go; null before any [Fleet] block.</summary>
        public Container getCargoOfFleetBeingRead()
        {
            return fleetBeingRead != null ? fleetBeingRead.cargo : null;
        }
        #endregion
    }
}
