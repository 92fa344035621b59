namespace Krypton
{
    /// <summary>
    /// Starts at 1, so an unset value 0 names no technique.
    /// </summary>
    public enum BlendTechnique
    {
        /// <summary>
        /// Additice blend, the result is source + destination colour.
        /// </summary>
        Add = 1,

        /// <summary>
        /// Multiply blend, the result is source * destination colour.
        /// </summary>
        Multiply = 2
    }
}
