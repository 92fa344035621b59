namespace Krypton
{
    /// <summary>
    /// The values are not the divisors: Eighth is 4.
    /// </summary>
    public enum LightMapSize
    {
        /// <summary>
        /// Full size light map.
        /// </summary>
        Full = 1,

        /// <summary>
        /// Light map rendered at one fourth the size of the back buffer.
        /// </summary>
        Fourth = 2,

        /// <summary>
        /// Light map rendered at one eighth the size of the back buffer.
        /// </summary>
        Eighth = 4,
    }
}
