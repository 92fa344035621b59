using System.Collections.Generic;

namespace Tactics
{
    /// <summary>
    /// A group of boats sailing together under one faction, with a shared cargo hold. The first
    /// boat is the flagship and its first crew member the commodore.
    /// </summary>
    public class Fleet
    {
        public List<Actor> boats = new List<Actor>();
        public Container cargo = new Container("", Globals.CARGO_INVENTORY_SIZE, 100000);
        public string faction = "";
        public bool controllable = false;
        public bool merchant = false;
        public bool elite = false;
        public bool useStandardFleetAI = true;

        public Fleet()
        {
        }

        /// <summary>
        /// A fleet of one boat, taking its faction and control from it.
        /// </summary>
        public Fleet(Actor flagship)
        {
            boats.Add(flagship);
            faction = flagship.faction;
            controllable = flagship.controllable;
        }

        public List<Actor> getBoats()
        {
            return boats;
        }

        public void addBoat(Actor boat)
        {
            if (!boats.Contains(boat))
                boats.Add(boat);
        }

        public void removeBoat(Actor boat)
        {
            boats.Remove(boat);
        }

        /// <summary>
        /// Takes the actor out of the fleet, as a boat or as crew of any boat.
        /// </summary>
        public void removeActor(string actorID)
        {
            boats.RemoveAll(b => b.ID == actorID);
            foreach (Actor boat in boats)
                boat.removeActorFromCrew(actorID);
        }

        /// <summary>
        /// The first boat, or with skipIncapacitated the first boat still afloat; null when none.
        /// </summary>
        public Actor getFlagship(bool skipIncapacitated = false)
        {
            foreach (Actor boat in boats)
                if (!skipIncapacitated || !boat.incapacitated)
                    return boat;
            return null;
        }

        /// <summary>
        /// The flagship's first crew member, or without includeIncapacitated its first one still
        /// standing; null when there is none.
        /// </summary>
        public Actor getCommodore(bool includeIncapacitated = true)
        {
            Actor flagship = getFlagship();
            if (flagship == null || flagship.crew == null) return null;
            foreach (Actor a in flagship.crew)
                if (includeIncapacitated || !a.incapacitated)
                    return a;
            return null;
        }

        /// <summary>
        /// Every crew member of every boat; without includeIncapacitated only those standing.
        /// </summary>
        public List<Actor> getAllCrew(bool includeIncapacitated = true)
        {
            List<Actor> result = new List<Actor>();
            foreach (Actor boat in boats)
                if (boat.crew != null)
                    foreach (Actor a in boat.crew)
                        if (includeIncapacitated || !a.incapacitated)
                            result.Add(a);
            return result;
        }

        public float getNumCrew()
        {
            return getAllCrew().Count;
        }

        /// <summary>
        /// Current strength of the boats and their crews together.
        /// </summary>
        public float getPowerLevel(bool getBasePower = false)
        {
            float power = 0f;
            foreach (Actor boat in boats)
                power += boat.getPowerLevel(getBasePower);
            foreach (Actor a in getAllCrew())
                power += a.getPowerLevel(getBasePower);
            return power;
        }

        /// <summary>
        /// Combat fame for defeating the fleet: 5% of its full strength.
        /// </summary>
        public float getFameValue()
        {
            return getPowerLevel(true) * .05f;
        }

        /// <summary>
        /// Hull points missing over all boats.
        /// </summary>
        public int getRepairsNeeded()
        {
            int repairs = 0;
            foreach (Actor boat in boats)
                repairs += (int)(boat.getActorValue("HPMax") - boat.getActorValue("HP"));
            return repairs;
        }

        /// <summary>
        /// The fleet's faction, kind and boats in words.
        /// </summary>
        public string getFleetDescription()
        {
            string kind = merchant ? "merchant fleet" : "battle fleet";
            if (elite) kind = "elite " + kind;
            string factionName = Data.factions.ContainsKey(faction) ? Data.factions[faction].name : faction;
            List<string> names = new List<string>();
            foreach (Actor boat in boats)
                names.Add(boat.name);
            return factionName + " " + kind + " of " + boats.Count + (boats.Count == 1 ? " ship: " : " ships: ") + string.Join(", ", names);
        }
    }
}
