/*
 * Holds one faction's names, fleet limits, spawn-chance formulas and commodore prefab lists, and
 * spawns its fleets. Instances come from an ID and name, from a key/value dictionary, or from
 * another faction with a dictionary applied over the copy. tryToSpawnFleets picks a spawn location
 * and derives a power modifier from wealth, defeats and combat fame. It then rolls each fleet type
 * against its min or max formula and calls spawnFactionFleet. That method asks
 * getAvailableCommodore for an unused prefab and hands the fleet to FleetManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
	public class Faction
	{
		//properties and fields
		public string ID = "";
		public string name = "";
		public string name_possessive = "";
		public string name_long = "";
		public string capital_locationID = "";
		public int minimumFleets_merchant = 1;
		public int minimumFleets_battle = 0;
		public int maximumFleets_merchant = 1;
		public int maximumFleets_battle = 0;
		public Color minimapColor = Color.White;

		public float powerMod = 0;
		/// <summary>
		/// -1 means no override; any other value is returned by getFactionWealth as is.
		/// </summary>
		public float factionWealthOverride = -1;

		public Formula spawnChance_merchant_min;
		public Formula spawnChance_merchant_max;
		public Formula spawnChance_battle_min;
		public Formula spawnChance_battle_max;

		public bool canInvest = true;
		public bool humanoidManned = true;
		public bool trackFavor = true;

		public List<string> rankTitles;
		public List<string> rankIcons;

		//list
		public List<string> commodore_actorPrefabs_merchant;
		public List<string> commodore_actorPrefabs_battle;
		public List<string> commodore_actorPrefabs_battle_elite;

		//constructors
		public Faction(string ID, string name)
		{
			this.ID = ID;
			this.name = name;

			commodore_actorPrefabs_merchant = new List<string>();
			commodore_actorPrefabs_battle = new List<string>();
			commodore_actorPrefabs_battle_elite = new List<string>();
			rankTitles = new List<string>();
			rankIcons = new List<string>();

			// Defaults: chance 100 while below the minimum fleet count, 0 between minimum and
			// maximum.
			spawnChance_merchant_min = new Formula(100f);
			spawnChance_merchant_max = new Formula(0f);
			spawnChance_battle_min = new Formula(100f);
			spawnChance_battle_max = new Formula(0f);
		}

		public Faction(Dictionary<string, string> v)
		{
			commodore_actorPrefabs_merchant = new List<string>();
			commodore_actorPrefabs_battle = new List<string>();
			commodore_actorPrefabs_battle_elite = new List<string>();
			rankTitles = new List<string>();
			rankIcons = new List<string>();

			spawnChance_merchant_min = new Formula(100f);
			spawnChance_merchant_max = new Formula(0f);
			spawnChance_battle_min = new Formula(100f);
			spawnChance_battle_max = new Formula(0f);

			// Runs after the defaults, so dictionary entries replace them.
			DataManager.createObjectFromDict(this, v);
		}

		public Faction(Faction cloneFrom, Dictionary<string, string> v)
		{
			// New lists, so later changes to this faction's lists leave cloneFrom's lists
			// untouched.
			commodore_actorPrefabs_merchant = new List<string>(cloneFrom.commodore_actorPrefabs_merchant);
			commodore_actorPrefabs_battle = new List<string>(cloneFrom.commodore_actorPrefabs_battle);
			commodore_actorPrefabs_battle_elite = new List<string>(cloneFrom.commodore_actorPrefabs_battle_elite);
			rankTitles = new List<string>(cloneFrom.rankTitles);
			rankIcons = new List<string>(cloneFrom.rankIcons);

			DataManager.clone(this, cloneFrom);

			// Built after DataManager.clone, so these new Formula instances replace whatever clone
			// set for these fields.
			spawnChance_merchant_min = new Formula(cloneFrom.spawnChance_merchant_min.formulaString);
			spawnChance_merchant_max = new Formula(cloneFrom.spawnChance_merchant_max.formulaString);
			spawnChance_battle_min = new Formula(cloneFrom.spawnChance_battle_min.formulaString);
			spawnChance_battle_max = new Formula(cloneFrom.spawnChance_battle_max.formulaString);

			// Applied last, so dictionary entries win over the cloned values.
			DataManager.createObjectFromDict(this, v);
		}

		//text functions
		public override string ToString()
		{
			string txt = "[Faction] ID=" + ID + "; ";
			txt += "name=" + name + ";\n";
			txt += "name_possessive=" + name_possessive + ";\n";
			txt += "name_long=" + name_long + ";\n";
			txt += "capital_locationID=" + capital_locationID + ";\n";
			txt += "\n\n";
			return txt;
		}

		//functional
		public void tryToSpawnFleets(bool merchant, bool battle)
		{
			string spawnLocID = capital_locationID;
			// Factions that are not humanoid-manned never spawn fleets.
			if (!humanoidManned) return;

			if (spawnLocID != "")
			{
				// With a capital set, spawning needs that capital to exist among the current
				// zone's locations.
				if (!Game1.currentGameState.locations.ContainsKey(ZoneManager.I.z.ID) || !Game1.currentGameState.locations[ZoneManager.I.z.ID].ContainsKey(spawnLocID)) return;
			}
            else
			{
				// Without a capital, spawning happens only in overworld zones, at a random
				// location with the boat sign icon, excluding "hidden".
				if (!ZoneManager.I.z.overworld) return;

				List<string> exc = new List<string>();
				exc.Add("hidden");
				spawnLocID = Game1.currentGameState.getRandomLocation(ZoneManager.I.z.ID, true, ZoneManager.I.z.getCenter(), 0, 9999, "", "sign_icon_boat", "", true, exc).ID;
			}

			// Continues only when NextDouble() is at most 0.7, so about 70% of calls go on to roll
			// for fleets.
			if (Game1.random.NextDouble() > 0.7f) return;

			bool elite = false;
			// Never set to true, so merchant fleets are never spawned as elite.
			bool faction_elite = false;

			float wealth = getFactionWealth();
			float defeated = Game1.currentGameState.getGlobalVar("fleetsDefeated_" + ID);
			// Example: powerMod 0, 2 fleets defeated, wealth 400 and fame_combat 1000 give -55 + 6
			// + 14 + 7.5 = -27.5.
			float fleetPowerLevelMod = -55 + powerMod;

			fleetPowerLevelMod += defeated * 3f;

			fleetPowerLevelMod += wealth * .035f;
			fleetPowerLevelMod += Game1.currentGameState.getGlobalVar("fame_combat") * .0075f;

			// An elite battle fleet needs an empty result from this getFleets query and the
			// modifier plus world days above 80. With -27.5 that means day 108 or later. The
			// faction registered in Data.factions must also list elite prefabs.
			if (FleetManager.I.getFleets(ID, false, true, true).Count < 1 && fleetPowerLevelMod + Game1.currentGameState.worldTime_days > 80)
			{
				if (Data.factions[ID].commodore_actorPrefabs_battle_elite.Count > 0) elite = true;
			}

			int min = minimumFleets_merchant;
			int max = maximumFleets_merchant;

			if (merchant)
			{
				int curr = FleetManager.I.getFleets(ID, true, false, false).Count;
				// Below the minimum the min formula is rolled; from the minimum up to the maximum
				// the max formula is rolled; at or above the maximum nothing spawns.
				if (curr < min)
				{
					float val = spawnChance_merchant_min.calculate();
					if (val > Data.rollRandomChance()) spawnFactionFleet(true, faction_elite, spawnLocID, fleetPowerLevelMod);
				}
				else if (curr < max)
				{
					float val = spawnChance_merchant_max.calculate();
					if (val > Data.rollRandomChance()) spawnFactionFleet(true, faction_elite, spawnLocID, fleetPowerLevelMod);
				}
			}

			if (battle)
			{
				int curr = FleetManager.I.getFleets(ID, false, true, false).Count;
				if (curr < minimumFleets_battle)
				{
					float val = spawnChance_battle_min.calculate();
					if (val > Data.rollRandomChance()) spawnFactionFleet(false, elite, spawnLocID, fleetPowerLevelMod);
				}
				else if (curr < maximumFleets_battle)
				{
					float val = spawnChance_battle_max.calculate();
					if (val > Data.rollRandomChance()) spawnFactionFleet(false, elite, spawnLocID, fleetPowerLevelMod);
				}
			}
		}

		void spawnFactionFleet(bool merchant, bool elite, string spawnLocID, float fleetPowerLevelMod)
		{
			// Counted before a commodore is found, so it also counts attempts that end with no
			// spawn.
			if (merchant) Game1.currentGameState.modGlobalVar(ID + "_merchantFleetsSpawned", 1);
			else Game1.currentGameState.modGlobalVar(ID + "_battleFleetsSpawned", 1);

			Actor commodore = getAvailableCommodore(merchant, elite);
			if (commodore == null) return;

			string fleetID = "";
			if (merchant) fleetID = ID + "_merchant";
			else fleetID = ID + "_battle";
			// For example, ID "x" with a battle elite fleet gives "x_battle_elite".
			if (elite) fleetID += "_elite";

			// The fleet starts at the xy of the chosen location in the current zone.
			FleetManager.I.spawnFleet(fleetID, merchant, elite, this.ID, commodore.ID, spawnLocID, fleetPowerLevelMod, Game1.currentGameState.locations[ZoneManager.I.z.ID][spawnLocID].xy, true);
		}

		Actor getAvailableCommodore(bool merchant, bool elite)
		{
			// The pool is the merchant list for merchants, otherwise the battle list or the elite
			// battle list; elite is ignored for merchants.
			List<Actor> availableCommodores = new List<Actor>();

			if (merchant)
			{
				foreach (string s in commodore_actorPrefabs_merchant) availableCommodores.Add(Data.actorPrefabs[s]);
			}

			if (!merchant && !elite)
			{
				foreach (string s in commodore_actorPrefabs_battle) availableCommodores.Add(Data.actorPrefabs[s]);
			}

			if (!merchant && elite)
			{
				foreach (string s in commodore_actorPrefabs_battle_elite) availableCommodores.Add(Data.actorPrefabs[s]);
			}

			string lastKilled = Game1.currentGameState.getGlobalVar_string("lastCommodoreDefeated");

			// Drops every prefab whose ID or name matches a commodore already leading one of these
			// fleets, and also the last defeated commodore. The a-- after RemoveAt keeps the index
			// on the element that shifted into place.
			foreach (Fleet f in FleetManager.I.getFleets(this.ID, merchant, !merchant))
			{
				Actor comm = f.getCommodore(true);
				for (int a = 0; a < availableCommodores.Count; ++a)
				{
					if (comm.ID == availableCommodores[a].ID || comm.name == availableCommodores[a].name || availableCommodores[a].ID == lastKilled)
					{
						availableCommodores.RemoveAt(a);
						a--;
					}
				}
			}

			// Picks one at random; null when every prefab was excluded, and spawnFactionFleet then
			// does nothing.
			if (availableCommodores.Count > 0) return availableCommodores[Game1.random.Next(0, availableCommodores.Count)];
			return null;
		}

		public int getNumberOfAlliedPorts()
		{
			int count = 0;
			// Counts the locations in the "eral" zone whose faction ID equals this faction's ID.
			foreach (Location loc in Game1.currentGameState.locations["eral"].Values)
			{
				if (loc.getFactionID() == this.ID) count++;
			}
			return count;
		}

		public float getFactionWealth()
		{
			// Otherwise sums wealthLevel over the faction's locations in "eral". For example, two
			// ports at 150 and 250 give 400; without an "eral" zone the result is 0.
			if (factionWealthOverride != -1) return factionWealthOverride;
			float w = 0;
			if (Game1.currentGameState.locations.ContainsKey("eral"))
			{
				foreach (Location loc in Game1.currentGameState.locations["eral"].Values)
				{
					if (loc.getFactionID() == this.ID) w += loc.wealthLevel;
				}
			}
			return w;
		}
	}
}
