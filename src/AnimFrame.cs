namespace Tactics
{
    /// <summary>
    /// One frame of a Game2DAnimation.
    /// </summary>
    public class AnimFrame
    {
    }
}
