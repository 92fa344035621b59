namespace Krypton
{
    /// <summary>
    /// A full blur needs both passes, one for each direction.
    /// </summary>
    public enum BlurTechnique
    {
        /// <summary>
        /// Represents a horizontal blur pass.
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Represents a vertical blur pass.
        /// </summary>
        Vertical = 2
    }
}
