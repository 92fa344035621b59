/*
 * Describes one kind of weather. It holds its type, the string settings tied to it, and lists of
 * spawn entries and effects.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics 
{
    public class Weather
    {
        public WeatherType wType = WeatherType.none;
        public string combatActionOnActors = "", combatActionOnZone = "", song = "", tryDialog = "", startFX = "";
        public List<string> specialSpawnOnZoneEntry, specialSpawnOnBoatZoneEntry, specialSpawnOnOverworld, fx;

        /// <summary>
        /// The four lists are created here and not declared with initialisers. Callers can add to
        /// them at once without a null check.
        /// </summary>
        public Weather(WeatherType wType)
        {
            this.wType = wType;
            this.fx = new List<string>();
            this.specialSpawnOnZoneEntry = new List<string>();
            this.specialSpawnOnBoatZoneEntry = new List<string>();
            this.specialSpawnOnOverworld = new List<string>();
        }
    }
}
