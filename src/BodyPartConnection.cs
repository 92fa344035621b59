/*
 * Records how one body part sits on the part it connects to: its offset, facing-rotation offset,
 * flip and depth modifier. Each is stored first by the connected part's frame number and then by
 * that part's facing rotation. addData fills the four parallel per-frame lists together. Every
 * getter resolves the asked-for rotation through findExistingRot and falls back to a zero or None
 * default when no stored rotation fits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Tactics
{
    public class BodyPartConnection
    {
        string sourcePart;

        public string connectedTo;

        /// <summary>
        /// Four lists indexed by the connected part's frame. addData grows all four together, so
        /// they always have the same count.
        /// </summary>
        private List<Dictionary<float, Vector2>> connectionOffsets;
        private List<Dictionary<float, float>> connectionFacingRotOffsets;
        private List<Dictionary<float, SpriteEffects>> connectionFlips;
        private List<Dictionary<float, float>> connectionDepthMod;

        public BodyPartConnection()
        {
            sourcePart = "";
            connectedTo = "";
            connectionOffsets = new List<Dictionary<float, Vector2>>();
            connectionFacingRotOffsets = new List<Dictionary<float, float>>();
            connectionDepthMod = new List<Dictionary<float, float>>();
            connectionFlips = new List<Dictionary<float, SpriteEffects>>();
        }

        public BodyPartConnection(string sourcePart, string connectedTo)
        {
            this.sourcePart = sourcePart;
            this.connectedTo = connectedTo;
            connectionOffsets = new List<Dictionary<float, Vector2>>();
            connectionFacingRotOffsets = new List<Dictionary<float, float>>();
            connectionDepthMod = new List<Dictionary<float, float>>();
            connectionFlips = new List<Dictionary<float, SpriteEffects>>();
        }
        /// <summary>
        /// Each per-frame dictionary is copied, so editing the clone's data never changes the
        /// source connection.
        /// </summary>
        public BodyPartConnection(BodyPartConnection cloneFrom)
        {
            sourcePart = cloneFrom.sourcePart;
            connectedTo = cloneFrom.connectedTo;
            connectionOffsets = cloneFrom.connectionOffsets.ConvertAll(d => new Dictionary<float, Vector2>(d));
            connectionFacingRotOffsets = cloneFrom.connectionFacingRotOffsets.ConvertAll(d => new Dictionary<float, float>(d));
            connectionDepthMod = cloneFrom.connectionDepthMod.ConvertAll(d => new Dictionary<float, float>(d));
            connectionFlips = cloneFrom.connectionFlips.ConvertAll(d => new Dictionary<float, SpriteEffects>(d));
        }

        /// <summary>
        /// The lists are padded up to the requested frame first. For example, frame 3 on empty
        /// lists adds four empty dictionaries to each list, which leaves gaps for frames 0 to 2
        /// that hold no rotations.
        /// </summary>
        public void addData(int frameOfConnectedTo, float facingRotation, Vector2 offset, float depthMod, SpriteEffects flip, float facingRotOffset = 0)
        {
            while (connectionOffsets.Count <= frameOfConnectedTo)
            {
                connectionOffsets.Add(new Dictionary<float, Vector2>());
                connectionFacingRotOffsets.Add(new Dictionary<float, float>());
                connectionDepthMod.Add(new Dictionary<float, float>());
                connectionFlips.Add(new Dictionary<float, SpriteEffects>());
            }

            // When the rotation is already stored, only the offset and the facing-rotation offset
            // are replaced. The depth modifier and flip keep their first values, because
            // Dictionary.Add would throw on the duplicate key.
            bool alreadyBuilt = false;
            if(connectionOffsets[frameOfConnectedTo].ContainsKey(facingRotation))
            {
                alreadyBuilt = true;
                connectionOffsets[frameOfConnectedTo].Remove(facingRotation);
                connectionFacingRotOffsets[frameOfConnectedTo].Remove(facingRotation);
            }

            connectionOffsets[frameOfConnectedTo].Add(facingRotation, offset);
            connectionFacingRotOffsets[frameOfConnectedTo].Add(facingRotation, facingRotOffset);

            if (!alreadyBuilt)
            {
                connectionDepthMod[frameOfConnectedTo].Add(facingRotation, depthMod);
                connectionFlips[frameOfConnectedTo].Add(facingRotation, flip);
            }
        }

        /// <summary>
        /// Returns the rotation key to read, or -1 as a "not found" marker. It gives -1 both when
        /// the frame is past the stored lists and when no fallback rotation exists.
        /// </summary>
        private float findExistingRot(int frameOfConnectedTo, float facingRotOfConnectedTo)
        {
            //some rotations (e.g. spriteRot or wpnRot) can be reported outside the expected normal range.  Adjust the report to handle this.
            if (connectionOffsets.Count > frameOfConnectedTo)
            {
                if (facingRotOfConnectedTo < 0) //wraps negative numbers back into expected ranges. We don't want -90 being interpreted, we want 270.
                    facingRotOfConnectedTo += 360;
                facingRotOfConnectedTo %= 360; //and 450 becomes 90.

                //We can find 0, 90, 180, or 270 easily - they should all exist outright in the connectionOffsets dictionary.
                if (connectionOffsets[frameOfConnectedTo].ContainsKey(facingRotOfConnectedTo))
                    return facingRotOfConnectedTo;

                //but if the facingRot doesn't exist outright, round to the nearest 45 and try again.
                float nearestFacingRot = Data.getNearestRot(facingRotOfConnectedTo, 45, -360);
                if (connectionOffsets[frameOfConnectedTo].ContainsKey(nearestFacingRot))
                    return nearestFacingRot;

                //and if there still aren't any, round to the nearest 90 and try again.
                nearestFacingRot = Data.getNearestRot(facingRotOfConnectedTo, 90, -360);
                if (connectionOffsets[frameOfConnectedTo].ContainsKey(nearestFacingRot))
                    return nearestFacingRot;

                //then round to the nearest 180; if there STILL aren't any, default to 0.
                nearestFacingRot = Data.getNearestRot(facingRotOfConnectedTo, 180, -360);
                if (connectionOffsets[frameOfConnectedTo].ContainsKey(nearestFacingRot))
                    return nearestFacingRot;

                // This returns 0 only when a key of 0 was actually stored, and -1 otherwise.
                return connectionOffsets[frameOfConnectedTo].ContainsKey(0) ? 0 : -1;
            }

            return -1;
        }

        /// <summary>
        /// Without a stored rotation the part gets no offset and sits at the connection point.
        /// </summary>
        public Vector2 getOffset(int frameOfConnectedTo, float rotOfConnectedTo)
        {
            float connRot = findExistingRot(frameOfConnectedTo, rotOfConnectedTo);

            if (connRot != -1)
                return connectionOffsets[frameOfConnectedTo][connRot];

            return Vector2.Zero;
        }
        /// <summary>
        /// Falls back to no flip when no stored rotation fits.
        /// </summary>
        public SpriteEffects getFlip(int frameOfConnectedTo, float rotOfConnectedTo)
        {
            float connRot = findExistingRot(frameOfConnectedTo, rotOfConnectedTo);

            if (connRot != -1)
                return connectionFlips[frameOfConnectedTo][connRot];

            return SpriteEffects.None;
        }
        /// <summary>
        /// Falls back to a depth change of 0 when no stored rotation fits.
        /// </summary>
        public float getDepthMod(int frameOfConnectedTo, float rotOfConnectedTo)
        {
            float connRot = findExistingRot(frameOfConnectedTo, rotOfConnectedTo);

            if(connRot != -1)
                return connectionDepthMod[frameOfConnectedTo][connRot];

            return 0;
        }
        /// <summary>
        /// Falls back to 0 when no stored rotation fits.
        /// </summary>
        public float getFacingRotOffset(int frameOfConnectedTo, float rotOfConnectedTo)
        {
            float connRot = findExistingRot(frameOfConnectedTo, rotOfConnectedTo);

            if (connRot != -1)
                return connectionFacingRotOffsets[frameOfConnectedTo][connRot];

            return 0;
        }

        /// <summary>
        /// Reads the same facing-rotation offset dictionary as getFacingRotOffset, so the two
        /// methods return the same value for the same arguments.
        /// </summary>
        public float getRotOffset(int frameOfConnectedTo, float rotOfConnectedTo)
        {
            float connRot = findExistingRot(frameOfConnectedTo, rotOfConnectedTo);

            if (connRot != -1)
                return connectionFacingRotOffsets[frameOfConnectedTo][connRot];

            return 0;
        }
    }
}
