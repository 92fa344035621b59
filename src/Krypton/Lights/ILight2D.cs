using Krypton.Common;
using System.Collections.Generic;

namespace Krypton.Lights
{
    public interface ILight2D
    {
        #region Utility Methods

        /// <summary>
        /// Draws a light using the shadow hulls specified.
        /// </summary>
        /// <param name="hulls">Only the shadow hulls within the light bounds.</param>
        void Draw(KryptonRenderHelper renderHelper, List<ShadowHull> hulls);

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns a rectangle that containing the light.
        /// </summary>
        /// <remarks>
        /// Not all light go out to infinity and could be capped based on brightness.
        /// </remarks>
        BoundingRect Bounds { get; }

        #endregion
    }

    /// <summary>
    /// Starts at 1, so the default value 0 is not a named member.
    /// </summary>
    public enum ShadowType
    {
        /// <summary>
        /// Represents a solid casting (non-transparent) shadow.
        /// </summary>
        Solid = 1,

        /// <summary>
        /// Illuminates any shadows cast.
        /// </summary>
        Illuminated = 2,

        /// <summary>
        /// Represents a solid non-casting (occluded) shadow.
        /// </summary>
        /// <remarks>
        /// This occluded shadow should be rendered on white.
        /// </remarks>
        Occluded = 3
    }
}
