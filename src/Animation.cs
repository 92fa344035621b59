using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tactics
{
    /// <summary>
    /// Holds the keyframes of one animation: a general list that drives timing, offsets and FX,
    /// plus per-part lists keyed by part name. Keyframes in both are kept sorted by endTime so the
    /// animator can step through them by index.
    /// </summary>
    public class Animation
    {
        //A Dictionary of keyframes for each limb.  I.e. bodyPartKeyframes["armL"] is a list of keyframes for the left arm.  Body should always have keyframes of course.
        public Dictionary<string, List<Keyframe>> bodyPartKeyframes;
        //A list of keyframes which don't involve changing body parts.  Any item which has no phase or more than phases than items is assumed to have an item in here.
        public List<Keyframe> keyframes;
        public float duration;
        //at this point the attack should take place
        private int _attackKeyframe;
        public int attackKeyframe
        {
            get { return _attackKeyframe; }
            set
            {
                // The backing field is stored even when the index is out of range;
                // durationUntilAttackKeyframe then keeps its previous value, so a -1 "no attack"
                // index leaves the old time in place.
                _attackKeyframe = value;
                // Only the general keyframes list is consulted, so the attack time is the endTime
                // of that keyframe, never a body-part keyframe. Example: endTimes 0.2, 0.5, 0.9
                // with attackKeyframe 1 give 0.5.
                if (keyframes.Count > value && value >= 0)
                    durationUntilAttackKeyframe = keyframes[value].endTime;
            }
        }
        public float durationUntilAttackKeyframe;

        public float speedMod_rand = 0;//when an animation is played, the final value of the speed is the given speed * 1+(R*rand()), where R=speedMod_rand for this animation, and R=0 and rand=1 if no speedMod_rand exists.

        public bool swapItems0And1 = false;
        public bool applyFrameToAllParts = false;
        public bool flicker = false;//as in the eyes twitching, not as in the animated missiles used by mages.
        public bool drawShadow = true;
        public bool interruptibleByDamage = true;
        public string spriteOverride = "";//if bodypart has non-standard spritesheet, gives its name
        public string paletteOverride = "";//if bodypart has non-standard palette, gives its name
        public int spriteWidthOverride = 0;//overridden sprites might not follow the standard dimensions for sprites
        public int spriteHeightOverride = 0;//overridden sprites might not follow the standard dimensions for sprites

        public Vector2 spriteOffset = Vector2.Zero;
        
        public Animation(bool applyFrameToAllParts = false)
        {
            this.applyFrameToAllParts = applyFrameToAllParts;
            keyframes = new List<Keyframe>();
            bodyPartKeyframes = new Dictionary<string, List<Keyframe>>();
            duration = 0;
            attackKeyframe = 0;
        }

        /// <summary>
        /// Deep-copies every keyframe so the speed scaling below can divide endTime in place
        /// without altering the source animation. spriteOverride, palette and size overrides are
        /// not copied by this overload.
        /// </summary>
        public Animation(Animation cloneFrom, bool flipArms = false, float speedMult = 1)
        {
            //This constructor clones an existing animation and modifies it to fit certain circumstances
            keyframes = new List<Keyframe>();
            bodyPartKeyframes = new Dictionary<string, List<Keyframe>>();
            // Dividing by speedMult makes a faster animation shorter; speedMult 2 turns a duration
            // of 1.0 into 0.5. A speedMult of 0 gives an infinite duration.
            duration = cloneFrom.duration / speedMult;
            // Assigned after keyframes is created, so the setter can read keyframes.Count; the
            // endTime it caches is from the empty list, so it is assigned again after scaling.
            attackKeyframe = cloneFrom.attackKeyframe;
            applyFrameToAllParts = cloneFrom.applyFrameToAllParts;
            flicker = cloneFrom.flicker;
            drawShadow = cloneFrom.drawShadow;
            interruptibleByDamage = cloneFrom.interruptibleByDamage;
            swapItems0And1 = cloneFrom.swapItems0And1;
            spriteOffset = new Vector2(cloneFrom.spriteOffset.X, cloneFrom.spriteOffset.Y);

            //get all the general keyframes
            foreach (Keyframe k2 in cloneFrom.keyframes)
                keyframes.Add(new Keyframe(k2));

            //get all the keyframes for this particular body part
            foreach (string partName in cloneFrom.bodyPartKeyframes.Keys)
            {
                if (!bodyPartKeyframes.ContainsKey(partName))
                    bodyPartKeyframes.Add(partName, new List<Keyframe>());
                
                foreach (Keyframe k2 in cloneFrom.bodyPartKeyframes[partName])
                    bodyPartKeyframes[partName].Add(new Keyframe(k2));
            }

            // Lists are swapped by rebuilding the entries rather than renaming keys, so flipping a
            // flipped clone swaps them back.
            if (flipArms)
            {
                //reverse armL and armR as well as item0 and item1
                List<Keyframe> L = new List<Keyframe>();
                List<Keyframe> R = new List<Keyframe>();
                List<Keyframe> item1 = new List<Keyframe>();
                List<Keyframe> item0 = new List<Keyframe>();

                //We want to be able to flip it multiple times in a row (creating a reversed sword animation) without returning to the first(normal) sword animation
                if (bodyPartKeyframes.ContainsKey("armL"))
                {
                    L = new List<Keyframe>(bodyPartKeyframes["armL"]);
                    bodyPartKeyframes.Remove("armL");
                }
                if (bodyPartKeyframes.ContainsKey("armR"))
                {
                    R = new List<Keyframe>(bodyPartKeyframes["armR"]);
                    bodyPartKeyframes.Remove("armR");
                }

                // A side with no keyframes is simply left absent, so an animation with only armL
                // ends up with only armR.
                if (L.Count > 0)
                    bodyPartKeyframes.Add("armR", L);
                if (R.Count > 0)
                    bodyPartKeyframes.Add("armL", R);

                if (bodyPartKeyframes.ContainsKey("item0"))
                {
                    item1 = new List<Keyframe>(bodyPartKeyframes["item0"]);
                    bodyPartKeyframes.Remove("item0");
                }
                if (bodyPartKeyframes.ContainsKey("item1"))
                {
                    item0 = new List<Keyframe>(bodyPartKeyframes["item1"]);
                    bodyPartKeyframes.Remove("item1");
                }

                if (item1.Count > 0)
                    bodyPartKeyframes.Add("item1", item1);
                if (item0.Count > 0)
                    bodyPartKeyframes.Add("item0", item0);
            }

            //modify the keyframes by the speed modifier
            if (speedMult != 1)
            {
                // The clones from above are owned by this animation, so dividing endTime in place
                // touches only this copy.
                foreach (Keyframe kf in keyframes)
                    kf.endTime /= speedMult;

                foreach (string key in bodyPartKeyframes.Keys)
                {
                    foreach (Keyframe kf in bodyPartKeyframes[key])
                        kf.endTime /= speedMult;
                }
            }
            attackKeyframe = cloneFrom.attackKeyframe;
        }

        /// <summary>
        /// Fields are filled from the string dictionary; attackKeyframe is parsed again afterward
        /// so its setter runs and refreshes durationUntilAttackKeyframe.
        /// </summary>
        public Animation(Dictionary<string, string> v )
        {
            //A more general-use constructor, no body-part flipping or duration modifying.
            keyframes = new List<Keyframe>();
            bodyPartKeyframes = new Dictionary<string, List<Keyframe>>();
            duration = 0;
            attackKeyframe = 0;
            DataManager.createObjectFromDict<Animation>(this, v);
            if (v.ContainsKey("attackKeyframe"))
                attackKeyframe = int.Parse(v["attackKeyframe"]);
        }

        /// <summary>
        /// Same clone, flip and scale as the other copy constructor, then the dictionary values are
        /// applied last so they override anything inherited from cloneFrom. spriteOffset is not
        /// copied here.
        /// </summary>
        public Animation(Animation cloneFrom, Dictionary<string, string> v, bool flipArms = false, float speedMult = 1)
        {
            //get the keyframes from a previous animation
            keyframes = new List<Keyframe>();
            bodyPartKeyframes = new Dictionary<string, List<Keyframe>>();
            duration = cloneFrom.duration / speedMult;
            attackKeyframe = cloneFrom.attackKeyframe;
            applyFrameToAllParts = cloneFrom.applyFrameToAllParts;
            flicker = cloneFrom.flicker;
            drawShadow = cloneFrom.drawShadow;
            interruptibleByDamage = cloneFrom.interruptibleByDamage;
            swapItems0And1 = cloneFrom.swapItems0And1;
            spriteOverride = cloneFrom.spriteOverride;
            spriteWidthOverride = cloneFrom.spriteWidthOverride;
            spriteHeightOverride = cloneFrom.spriteHeightOverride;
            paletteOverride = cloneFrom.paletteOverride;

            //get all the general keyframes
            foreach (Keyframe k2 in cloneFrom.keyframes)
                keyframes.Add(new Keyframe(k2));
            

            //get all the keyframes for this particular body part
            foreach (string partName in cloneFrom.bodyPartKeyframes.Keys)
            {
                if (!bodyPartKeyframes.ContainsKey(partName))
                    bodyPartKeyframes.Add(partName, new List<Keyframe>());

                foreach (Keyframe k2 in cloneFrom.bodyPartKeyframes[partName])
                    bodyPartKeyframes[partName].Add(new Keyframe(k2));
                
            }

            if (flipArms)
            {
                //reverse armL and armR as well as item0 and item1
                List<Keyframe> L = new List<Keyframe>();
                List<Keyframe> R = new List<Keyframe>();
                List<Keyframe> item1 = new List<Keyframe>();
                List<Keyframe> item0 = new List<Keyframe>();

                //We want to be able to flip it multiple times in a row (creating a reversed sword animation) without returning to the first(normal) sword animation
                if (bodyPartKeyframes.ContainsKey("armL"))
                {
                    L = new List<Keyframe>(bodyPartKeyframes["armL"]);
                    bodyPartKeyframes.Remove("armL");
                }
                if (bodyPartKeyframes.ContainsKey("armR"))
                {
                    R = new List<Keyframe>(bodyPartKeyframes["armR"]);
                    bodyPartKeyframes.Remove("armR");
                }

                if (L.Count > 0)
                    bodyPartKeyframes.Add("armR", L);
                if (R.Count > 0)
                    bodyPartKeyframes.Add("armL", R);

                if (bodyPartKeyframes.ContainsKey("item0"))
                {
                    item1 = new List<Keyframe>(bodyPartKeyframes["item0"]);
                    bodyPartKeyframes.Remove("item0");
                }
                if (bodyPartKeyframes.ContainsKey("item1"))
                {
                    item0 = new List<Keyframe>(bodyPartKeyframes["item1"]);
                    bodyPartKeyframes.Remove("item1");
                }

                if (item1.Count > 0)
                    bodyPartKeyframes.Add("item1", item1);
                if (item0.Count > 0)
                    bodyPartKeyframes.Add("item0", item0);
            }

            //modify the keyframes by the speed modifier
            if (speedMult != 1)
            {
                foreach (Keyframe kf in keyframes)
                    kf.endTime /= speedMult;

                foreach (string key in bodyPartKeyframes.Keys)
                {
                    foreach (Keyframe kf in bodyPartKeyframes[key])
                        kf.endTime /= speedMult;
                }
            }

            attackKeyframe = cloneFrom.attackKeyframe;

            //finally, set the new properties
            DataManager.createObjectFromDict<Animation>(this, v);
            if (v.ContainsKey("attackKeyframe"))
                attackKeyframe = int.Parse(v["attackKeyframe"]);
        }

        /// <summary>
        /// Only the general keyframes are checked; FX on body-part keyframes do not make this
        /// return true.
        /// </summary>
        public bool hasFX()
        {
            foreach (Keyframe k in keyframes)
                if (!String.IsNullOrEmpty(k.fx))
                    return true;

            return false;
        }

        /// <summary>
        /// Keeps keyframes sorted by endTime. A keyframe ending before the current duration is
        /// inserted before the first later one; otherwise it is appended and becomes the new
        /// duration.
        /// </summary>
        public void addKeyframe(Keyframe k)
        {
            //insert the keyframe in order
            if (k.endTime < duration)
            {
                for (int i = 0; i < keyframes.Count; i++)
                {
                    // Strict less-than places a keyframe after existing ones with an equal
                    // endTime, so insertion order is kept among ties.
                    if (k.endTime < keyframes[i].endTime)
                    {
                        keyframes.Insert(i, k);
                        return;
                    }
                }
            }

            keyframes.Add(k);
            // Only reached by the append path, so duration can also shrink if a keyframe with
            // endTime equal to duration is appended.
            duration = k.endTime;//typically the last keyframe added is the last one anyway
        }

        /// <summary>
        /// Part lists are sorted the same way, but duration is never changed by part keyframes.
        /// </summary>
        public void addKeyframe(string partName, Keyframe k)
        {
            //if there are no keyframes timed for this part, create a list
            if (!bodyPartKeyframes.ContainsKey(partName))
                bodyPartKeyframes.Add(partName, new List<Keyframe>());

            //insert the keyframe in order
            for (int i = 0; i < bodyPartKeyframes[partName].Count; i++)
            {
                if (k.endTime < bodyPartKeyframes[partName][i].endTime)
                {
                    bodyPartKeyframes[partName].Insert(i, k);
                    return;
                }
            }

            bodyPartKeyframes[partName].Add(k);
        }

        /// <summary>
        /// Writes the animation back as key=value lines; fields still at their defaults are skipped
        /// so the text stays minimal.
        /// </summary>
        public string ToString(string ID)
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Animation] ");
            s.Append("ID=");
            s.Append(ID);
            s.Append(";\n");
            s.Append("duration=");
            s.Append(duration);
            s.Append(";\n");

            if (speedMod_rand != 0)
            {
                s.Append("speedMod_rand=");
                s.Append(speedMod_rand);
                s.Append(";\n");
            }
            if (swapItems0And1)
            {
                s.Append("swapItems0And1=");
                s.Append(swapItems0And1);
                s.Append(";\n");
            }
            if (applyFrameToAllParts)
            {
                s.Append("applyFrameToAllParts=");
                s.Append(applyFrameToAllParts);
                s.Append(";\n");
            }
            if (flicker)
            {
                s.Append("flicker=");
                s.Append(flicker);
                s.Append(";\n");
            }
            if (!drawShadow)
            {
                s.Append("drawShadow=");
                s.Append(drawShadow);
                s.Append(";\n");
            }
            if (!interruptibleByDamage)
            {
                s.Append("interruptibleByDamage=");
                s.Append(interruptibleByDamage);
                s.Append(";\n");
            }
            if (spriteOverride != "")
            {
                s.Append("spriteOverride=");
                s.Append(spriteOverride);
                s.Append(";\n");
            }
            if (paletteOverride != "")
            {
                s.Append("paletteOverride=");
                s.Append(paletteOverride);
                s.Append(";\n");
            }
            if (spriteWidthOverride != 0)
            {
                s.Append("spriteWidthOverride=");
                s.Append(spriteWidthOverride);
                s.Append(";\n");
            }
            if (spriteHeightOverride != 0)
            {
                s.Append("spriteHeightOverride=");
                s.Append(spriteHeightOverride);
                s.Append(";\n");
            }
            if (spriteOffset != Vector2.Zero)
            {
                s.Append("spriteOffset=");
                s.Append(spriteOffset.X);
                s.Append(",");
                s.Append(spriteOffset.Y);
                s.Append(";\n");
            }
            if (attackKeyframe != 0)
            {
                s.Append("attackKeyframe=");
                s.Append(attackKeyframe);
                s.Append(";\n");
            }
                
            // General keyframes are written with an empty part name, then each part's keyframes
            // under its key.
            foreach (Keyframe kf in keyframes)
                s.Append(kf.ToString(ID, ""));

            foreach (string key in bodyPartKeyframes.Keys)
            {
                foreach (Keyframe kf in bodyPartKeyframes[key])
                    s.Append(kf.ToString(ID, key));
            }

            return s.ToString();
        }
    }
}
