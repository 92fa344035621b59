using System;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// A whole-tile position or step on a zone grid. X grows to the right and Y grows downward,
    /// as on screen. Facings follow the same axes: 0 is +X, 90 is +Y, 180 is -X, 270 is -Y.
    /// Equality is by value, so coordinates can be found in lists, dictionaries and hash sets;
    /// a TileCoordAndRot equals a TileCoord on the same tile whatever its rotation.
    /// </summary>
    public class TileCoord
    {
        public int X;
        public int Y;

        // The shared values are fresh objects on every read, because callers change X and Y of
        // the coordinates they hold.
        public static TileCoord Zero { get { return new TileCoord(0, 0); } }
        public static TileCoord One { get { return new TileCoord(1, 1); } }
        public static TileCoord NegativeOne { get { return new TileCoord(-1, -1); } }
        public static TileCoord XOne { get { return new TileCoord(1, 0); } }
        public static TileCoord YOne { get { return new TileCoord(0, 1); } }
        public static TileCoord Negative999 { get { return new TileCoord(-999, -999); } }

        public TileCoord()
        {
        }

        public TileCoord(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Fractional positions are truncated, so a point anywhere inside a tile gives that tile.
        /// </summary>
        public TileCoord(float x, float y)
        {
            X = (int)x;
            Y = (int)y;
        }

        /// <summary>
        /// The vector is truncated to the tile it lies in, or rounded to the nearest tile when
        /// round is set (for sums of positions and movements that land near a tile corner), or
        /// raised to the next whole tile when ceiling is set.
        /// </summary>
        public TileCoord(Vector2 v, bool round = false, bool ceiling = false)
        {
            if (round)
            {
                X = (int)Math.Round(v.X, MidpointRounding.AwayFromZero);
                Y = (int)Math.Round(v.Y, MidpointRounding.AwayFromZero);
            }
            else if (ceiling)
            {
                X = (int)Math.Ceiling(v.X);
                Y = (int)Math.Ceiling(v.Y);
            }
            else
            {
                X = (int)v.X;
                Y = (int)v.Y;
            }
        }

        public TileCoord(TileCoord tc)
        {
            X = tc.X;
            Y = tc.Y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(X, Y);
        }

        /// <summary>
        /// Steps counted along the grid axes (Manhattan distance): (3,4) away is 7.
        /// </summary>
        public int distanceInTiles(TileCoord tc)
        {
            return Math.Abs(X - tc.X) + Math.Abs(Y - tc.Y);
        }

        /// <summary>
        /// Distance as square areas count it: diagonal neighbours are 1 away, so a range of n.5
        /// takes in the whole (2n+1) square around the origin.
        /// </summary>
        public float distanceInTilesAoEStyle(TileCoord tc)
        {
            return Math.Max(Math.Abs(X - tc.X), Math.Abs(Y - tc.Y));
        }

        /// <summary>
        /// Straight-line distance.
        /// </summary>
        public float distance(TileCoord tc)
        {
            return (float)Math.Sqrt(distanceSquared(tc));
        }

        public float distanceSquared(TileCoord tc)
        {
            float dx = X - tc.X;
            float dy = Y - tc.Y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Straight-line length of this coordinate taken as a step.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Length of this coordinate taken as a straight or diagonal step: (3,0) and (2,2) are 3
        /// and 2 tiles long.
        /// </summary>
        public int LengthInTiles()
        {
            return Math.Max(Math.Abs(X), Math.Abs(Y));
        }

        /// <summary>
        /// Lengthens (or, with a negative amount, shortens) the step by whole tiles along each
        /// axis it moves on, keeping its direction.
        /// </summary>
        public void changeLengthBy(int amount)
        {
            X += Math.Sign(X) * amount;
            Y += Math.Sign(Y) * amount;
        }

        /// <summary>
        /// The one-tile step in the same direction, e.g. (3,-2) gives (1,-1).
        /// </summary>
        public TileCoord direction()
        {
            return new TileCoord(Math.Sign(X), Math.Sign(Y));
        }

        /// <summary>
        /// The one-tile step from this coordinate toward tc. With onlyXorYNotBoth a diagonal step
        /// keeps only the axis of the larger gap (X on a tie), as ZoneManager.getDirectionToTC does.
        /// </summary>
        public TileCoord directionTo(TileCoord tc, bool onlyXorYNotBoth = false)
        {
            int dx = tc.X - X, dy = tc.Y - Y;
            if (onlyXorYNotBoth && dx != 0 && dy != 0)
            {
                if (Math.Abs(dx) < Math.Abs(dy)) dx = 0;
                else dy = 0;
            }
            return new TileCoord(Math.Sign(dx), Math.Sign(dy));
        }

        /// <summary>
        /// The tile halfway between this coordinate and tc, rounded down to whole tiles.
        /// </summary>
        public TileCoord getMidpointTo(TileCoord tc)
        {
            return new TileCoord((int)Math.Floor((X + tc.X) / 2f), (int)Math.Floor((Y + tc.Y) / 2f));
        }

        public TileCoord negative()
        {
            return new TileCoord(-X, -Y);
        }

        /// <summary>
        /// X and Y swapped, which turns a straight step a quarter turn.
        /// </summary>
        public TileCoord flipXY()
        {
            return new TileCoord(Y, X);
        }

        /// <summary>
        /// True when the coordinate lies between the two corners; with inclusive the corner rows
        /// and columns count as inside, otherwise only the tiles strictly between them do.
        /// </summary>
        public bool isWithin(TileCoord topLeft, TileCoord btmRight, bool inclusive = false)
        {
            if (inclusive)
                return X >= topLeft.X && X <= btmRight.X && Y >= topLeft.Y && Y <= btmRight.Y;
            return X > topLeft.X && X < btmRight.X && Y > topLeft.Y && Y < btmRight.Y;
        }

        /// <summary>
        /// Clamps the coordinate into a sizeX by sizeY grid. Returns true when it was outside.
        /// </summary>
        public bool checkForBounds(int sizeX, int sizeY)
        {
            bool off = false;
            if (X < 0) { off = true; X = 0; }
            if (Y < 0) { off = true; Y = 0; }
            if (X > sizeX - 1) { off = true; X = sizeX - 1; }
            if (Y > sizeY - 1) { off = true; Y = sizeY - 1; }
            return off;
        }

        /// <summary>
        /// The facing of a step in degrees, from 0 up to 360: (0,-1) gives 270. With anyAngle off
        /// it is snapped to the nearest 90 degrees.
        /// </summary>
        public static float getFacingRotOfTileCoord(TileCoord tc, bool anyAngle = true)
        {
            float rot = (float)(Math.Atan2(tc.Y, tc.X) * 180.0 / Math.PI);
            if (!anyAngle)
                rot = (float)Math.Round(rot / 90f) * 90f;
            return (rot % 360f + 360f) % 360f;
        }

        /// <summary>
        /// The one-tile step a facing points along, snapped to the nearest 45 degrees, so 90
        /// gives (0,1) and 45 gives (1,1).
        /// </summary>
        public static TileCoord getFacingDirectionOfRot(float rot)
        {
            double rad = MathHelper.ToRadians((float)Math.Round(rot / 45f) * 45f);
            return new TileCoord((int)Math.Round(Math.Cos(rad)), (int)Math.Round(Math.Sin(rad)));
        }

        public override bool Equals(object obj)
        {
            TileCoord tc = obj as TileCoord;
            return tc is not null && tc.X == X && tc.Y == Y;
        }

        public override int GetHashCode()
        {
            return X * 7919 + Y;
        }

        /// <summary>"X,Y", as the data files write a tile (the console shows the tile under the mouse so).</summary>
        public override string ToString()
        {
            return X + "," + Y;
        }

        public static bool operator ==(TileCoord a, TileCoord b)
        {
            if (a is null)
                return b is null;
            return a.Equals(b);
        }

        public static bool operator !=(TileCoord a, TileCoord b)
        {
            return !(a == b);
        }

        public static TileCoord operator +(TileCoord a, TileCoord b)
        {
            return new TileCoord(a.X + b.X, a.Y + b.Y);
        }

        public static TileCoord operator -(TileCoord a, TileCoord b)
        {
            return new TileCoord(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// A position vector added to a tile lands on the nearest tile.
        /// </summary>
        public static TileCoord operator +(TileCoord a, Vector2 v)
        {
            return new TileCoord(new Vector2(a.X + v.X, a.Y + v.Y), true);
        }

        public static TileCoord operator -(TileCoord a, Vector2 v)
        {
            return new TileCoord(new Vector2(a.X - v.X, a.Y - v.Y), true);
        }

        public static TileCoord operator *(TileCoord a, int m)
        {
            return new TileCoord(a.X * m, a.Y * m);
        }

        public static TileCoord operator *(TileCoord a, float m)
        {
            return new TileCoord(a.X * m, a.Y * m);
        }

        public static TileCoord operator /(TileCoord a, int d)
        {
            return new TileCoord(a.X / d, a.Y / d);
        }
    }
}
