namespace Tactics
{
    public partial class Game1
    {
        /// <summary>
        /// The one ZoneManager, handed out by ZoneManager.I.
        /// </summary>
        public static ZoneManager zoneManager = new ZoneManager();
    }
}
