namespace Tactics
{
    /// <summary>
    /// One day of the week in Data.days, with the name and icons the clock shows for it.
    /// </summary>
    public class Day
    {
        public string name;
        public string icon_big;
        public string icon_small;

        public Day(string name, string icon_big, string icon_small)
        {
            this.name = name;
            this.icon_big = icon_big;
            this.icon_small = icon_small;
        }
    }
}
