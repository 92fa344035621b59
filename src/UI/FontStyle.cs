namespace Tactics.UI
{
    /// <summary>Names of the fonts in Game1.fonts, for the places that pick a font by style.</summary>
    public static class FontStyle
    {
        public const string smallStats = "smallStats";
    }
}
