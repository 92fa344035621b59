namespace Tactics
{
    /// <summary>
    /// A tile coordinate that also carries a facing in degrees, e.g. a path step or a travel
    /// point. It stands wherever a TileCoord does and compares equal to a TileCoord on the same
    /// tile, whatever its rotation.
    /// </summary>
    public class TileCoordAndRot : TileCoord
    {
        public float rot;

        public TileCoordAndRot(TileCoord tc, float rot) : base(tc)
        {
            this.rot = rot;
        }

        public TileCoordAndRot(int x, int y, float rot) : base(x, y)
        {
            this.rot = rot;
        }
    }
}
