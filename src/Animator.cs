using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    /// <summary>
    /// Plays one Animation at a time for an actor, tracking a general keyframe index plus one index
    /// per body part, tweening offsets between keyframes and firing FX as keyframes are entered.
    /// </summary>
    public class Animator
    {
        //the animation currently being performed
        public string animationName = "";
        private Animation animation;
        
        //The animation to instantly play after the current one
        public string idleAnimName = "";
        private float time;
        private float speed;
        public Keyframe keyframe;
        private float prevKeyframeEndTime = 0;

        private int keyframeNum;
        private List<String> bodyPartNames;
        private Dictionary<String, int> bodyPartKeyframeNums;//the current keyframe number for each body part

        private bool loop;//go back to beginning of animation instead of stopping at end
        private bool resumeIdleOnFinish;
        private float loops;//number of times this animation should count out before returning to idle
        private float timesLooped;
        public bool tryStoppingAnimation;//the parent animation is called to interrupt when possible

        //Targeted changes
        public bool animationlessAttackKeyframeOverride = false;//Used for abilities that don't have their own animations, presumably because they are intended to be usable regardless of weapon, but still acted upon animated positions like the left hand
        public Vector2 targetOffset;//used to offset when there is a target

        //Current values so that offset can tween
        public Vector2 offset;
        public float facingRotOffset;
        public Vector2 directionalOffset;
        public Vector2 targetOffsetMult;
        private Vector2 prevOffset;
        private Vector2 prevDirectionalOffset;
        private Vector2 prevTargetOffsetMult;
        private float prevFacingRotOffset;

        public Animator(string idleAnimName)
        {
            //performs the 'idle' animation at random, subtle intervals
            speed = 1;
            time = 0;
            keyframeNum = 0;
            tryStoppingAnimation = false;
            offset = Vector2.Zero;
            directionalOffset = Vector2.Zero;
            facingRotOffset = 0;
            prevOffset = Vector2.Zero;
            prevDirectionalOffset = Vector2.Zero;
            targetOffset = Vector2.Zero;
            targetOffsetMult = Vector2.Zero;
            prevTargetOffsetMult = Vector2.Zero;
            prevFacingRotOffset = 0;
            loop = true;
            loops = -1;
            timesLooped = 0;
            resumeIdleOnFinish = false;
            this.idleAnimName = idleAnimName;
            
            bodyPartNames = new List<string>();
            bodyPartKeyframeNums = new Dictionary<string, int>();

            // Starts from the default animation so the reference comparison in Animate does not
            // see null and the idle animation is always applied.
            animation = Data.animations[""];
            Animate(idleAnimName, 1, 0, true, false, -1);
        }

        public Animator(Dictionary<string, BodyPart> bodyParts, string idleAnimName)
        {
            //the primary constructor (Most of the members will be changed if they are overridden in the constructor)
            speed = 0;
            time = 0;
            keyframeNum = 0;
            tryStoppingAnimation = false;
            offset = Vector2.Zero;
            directionalOffset = Vector2.Zero;
            facingRotOffset = 0;
            prevOffset = Vector2.Zero;
            prevDirectionalOffset = Vector2.Zero;
            targetOffset = Vector2.Zero;
            targetOffsetMult = Vector2.Zero;
            prevTargetOffsetMult = Vector2.Zero;
            prevFacingRotOffset = 0;
            loop = true;
            loops = -1;
            timesLooped = 0;
            resumeIdleOnFinish = false;
            this.idleAnimName = idleAnimName;

            //remember the body parts
            bodyPartNames = new List<string>();
            bodyPartKeyframeNums = new Dictionary<string, int>();

            foreach (string name in bodyParts.Keys)
            {
                bodyPartNames.Add(name);
                bodyPartKeyframeNums.Add(name, 0);
            }
            //default animation
            animation = Data.animations[""];
            // The idle is started at speed 0 as well; only the random speedMod_rand share of zero
            // is added, which is still zero.
            Animate(idleAnimName, 0, 0, true, false, -1);
        }

        /// <summary>
        /// Replays from the start only when the animation object differs or interruptIfSameA is
        /// set; otherwise the loop and speed settings are refreshed while playback continues.
        /// </summary>
        public void Animate(string animationName, float speed=1, int startKeyframe=0, bool interruptIfSameA = false, bool tweenFromPrev=false, int loops=-1, bool resumeIdleOnFinish=true, Vector2? targetOffset=null)
        {
            //if there is no such animation, do nothing
            if (!Data.animations.ContainsKey(animationName))
            {
                Game1.debug_error("No such animation as " + animationName);
                return;
            }
            if (targetOffset != null)
                this.targetOffset = targetOffset.Value;
            else
                this.targetOffset = Vector2.Zero;
            
            if (animation != Data.animations[animationName] || interruptIfSameA)
            {
                animation = Data.animations[animationName];
                this.animationName = animationName;
                time = 0;
                keyframeNum = startKeyframe;
                // startKeyframe must be a valid index into the general keyframes; an animation
                // with no general keyframes throws here.
                keyframe = animation.keyframes[keyframeNum];
                // With tweenFromPrev the current offsets are kept and the next keyframe is tweened
                // from them instead of snapping.
                if (!tweenFromPrev)
                {
                    prevOffset = Vector2.Zero;
                    prevDirectionalOffset = Vector2.Zero;
                    prevFacingRotOffset = 0;
                    offset = keyframe.offset;
                    directionalOffset = keyframe.directionalOffset;
                    facingRotOffset = keyframe.facingRotOffset;
                    targetOffsetMult = Vector2.Zero;
                    prevTargetOffsetMult = Vector2.Zero;
                }
                //for offset calcs
                if (keyframeNum > 0)
                    prevKeyframeEndTime = animation.keyframes[keyframeNum - 1].endTime;
                else
                    prevKeyframeEndTime = 0;
                // Body-part indices always restart at 0, even when startKeyframe is later.
                foreach (string partName in bodyPartNames)
                    bodyPartKeyframeNums[partName] = 0;
            }
            tryStoppingAnimation = false;
            // loop is set true just before the check, so the speed is always recomputed.
            loop = true;
            timesLooped = 0;
            this.loops = loops;
            //get rid of the speedmod for 'idle' animations so that they're not all doing things at exactly the same time
            if (keyframeNum < animation.keyframes.Count || loop)
                this.speed = speed + (float)(Game1.random.NextDouble() * animation.speedMod_rand * speed);
            this.resumeIdleOnFinish = resumeIdleOnFinish;
            // -1 is treated as effectively endless looping.
            if (loops == -1)
            {
                this.loops = 9999999;
            }
        }

        /// <summary>
        /// Elapsed time is scaled by speed, keyframes are stepped past once their endTime is
        /// exceeded, and offsets are tweened toward the current keyframe.
        /// </summary>
        public void Update(float elapsed, Vector2 pos, string actorID, bool showFX = true)
        {
            //assume time moves goes from 0 to keyframe.endTime
            if (speed == 0)
                return;
            if (keyframe.ignoreSpeed)
                time += elapsed;
            else
                time += elapsed * Math.Abs(speed);//abs because fleeeeeeeee

            //Make the move, FX handled on move
            if (time > keyframe.endTime)
            {
                prevOffset = keyframe.offset;
                prevDirectionalOffset = keyframe.directionalOffset;
                prevFacingRotOffset = keyframe.facingRotOffset;
                prevTargetOffsetMult = keyframe.targetOffsetMult;

                advanceKeyframe(pos, actorID, showFX);
                //skip oversized keyframes at the end of an animation
                if (!keyframe.holdForAtLeastOneFrame)
                    while (keyframe.endTime == 0 || time > keyframe.endTime)
                    {
                        prevOffset = keyframe.offset;
                        prevDirectionalOffset = keyframe.directionalOffset;
                        prevFacingRotOffset = keyframe.facingRotOffset;
                        prevTargetOffsetMult = keyframe.targetOffsetMult;
                        advanceKeyframe(pos, actorID, showFX);
                    }
            }

            //update any changing numerical values
            
            if (keyframe.endTime - prevKeyframeEndTime != 0)
            {//if endTime - prevEndTime == 0, we got rid of the oversized keyframe, and the offsets have already been applied
                // Each frame adds the fraction of the span covered. Example: offset moving from 0
                // to 10 over a 0.5 span with elapsed 0.1 and speed 1 adds 2. offset uses signed
                // speed while the others use its absolute value.
                offset += (keyframe.offset - prevOffset) * (elapsed * speed / (keyframe.endTime - prevKeyframeEndTime));
                facingRotOffset += (keyframe.facingRotOffset - prevFacingRotOffset) * (elapsed * Math.Abs(speed) / (keyframe.endTime - prevKeyframeEndTime));
                directionalOffset += (keyframe.directionalOffset - prevDirectionalOffset) * (elapsed * Math.Abs(speed) / (keyframe.endTime - prevKeyframeEndTime));
                targetOffsetMult += (keyframe.targetOffsetMult - prevTargetOffsetMult) * (elapsed * Math.Abs(speed) / (keyframe.endTime - prevKeyframeEndTime));
            }

            //finally, add the jostle
            offset += keyframe.jostleMult * (Game1.jostle - Game1.jostle_prev);

            //FX updated on advanceBodyPartKeyframes
            advanceBodyPartKeyframes(pos, actorID, showFX);
        }

        /// <summary>
        /// Requests a stop at the next keyframe marked canStopHere; an empty name applies to
        /// whatever is playing.
        /// </summary>
        public void stopAtNearestStoppableKeyframe(string animationName="", bool checkCurrentKeyframe=false)
        {
            //finds the next time animation can safely be interrupted by a poised parent animation, then does so
            if (animationName == "" || animation == Data.animations[animationName])
            {
                tryStoppingAnimation = true;
                // && binds tighter than ||, so an already stopped animator stops at once
                // regardless of checkCurrentKeyframe.
                if (checkCurrentKeyframe && animation.keyframes[keyframeNum].canStopHere || speed == 0)
                {
                    speed = 0;
                    if (resumeIdleOnFinish)
                        Animate(idleAnimName, 1, 0, false, false, -1);
                }
            }
        }

        /// <summary>
        /// Resets the count so the new limit counts from now.
        /// </summary>
        public void setRemainingLoops(float loops)
        {
            this.loops = loops;
            timesLooped = 0;
        }

        //end main methods



        private void advanceKeyframe(Vector2 pos, string actorID, bool showFX = true)
        {
            //handle manually-activated keyframes, but not for default animation where keyframeNum<0
            
            
            if (showFX)
                if (keyframeNum < animation.keyframes.Count && keyframeNum > 0 && animation.keyframes[keyframeNum].fx != "")
                {
                    Actor actor = ZoneManager.I.getActor(actorID, false, false, false, false);

                    if (actor != null)
                        Camera.addFXtoQueue(animation.keyframes[keyframeNum].fx, pos, pos, "White", actor.facingRot);
                    else
                        Camera.addFXtoQueue(animation.keyframes[keyframeNum].fx, pos, "White");
                } 
            prevKeyframeEndTime = keyframe.endTime;
            //assume any values set in the animation are final values and are non-cumulative - but body parts are cumulative of the base
            offset = keyframe.offset * (float)Math.Min(1, time / keyframe.endTime);//Math.Min to handle skipping oversized keyframes at the end of an animation
            facingRotOffset = keyframe.facingRotOffset * (float)Math.Min(1, time / keyframe.endTime);
            directionalOffset = keyframe.directionalOffset * (float)Math.Min(1, time / keyframe.endTime);
            targetOffsetMult = keyframe.targetOffsetMult * (float)Math.Min(1, time / keyframe.endTime);
            advanceBodyPartKeyframes(pos, actorID, showFX);


            //actually, try and do what the speed says
            if (speed > 0)
                keyframeNum++;
            else
                keyframeNum--;

            //Advance to next keyframe
            if (keyframeNum < animation.keyframes.Count && keyframeNum >= 0)
                keyframe = animation.keyframes[keyframeNum];
            else
            {//Loop back to keyframe 0 and remove any remaining time.  Continue until reaching end.  Going in reverse doesn't make sense, and so may not work as intended
                if (loop)
                {
                    // Leftover time carries into the next loop so looping does not drift.
                    time -= keyframe.endTime;
                    timesLooped++;
                    // loops counts extra plays after the first; with loops 0 the animation plays
                    // once, then idles or stops.
                    if (timesLooped <= loops)
                    {
                        keyframeNum = 0;
                        keyframe = animation.keyframes[keyframeNum];
                        foreach (string partName in bodyPartNames)
                        {
                            bodyPartKeyframeNums[partName] = 0;
                        }
                    }
                    else
                    {
                        if (resumeIdleOnFinish)
                            Animate(idleAnimName, 1, 0, false, false, -1);
                        else
                            speed = 0;
                    }
                }
                else
                    speed = 0;
            }
            

            // A pending stop request takes effect only on entering a keyframe marked canStopHere.
            if (tryStoppingAnimation && animation.keyframes.Count > keyframeNum && animation.keyframes[keyframeNum].canStopHere)
            {
                speed = 0;
                if (resumeIdleOnFinish)
                    Animate(idleAnimName, 1, 0, false, false, -1);
            }
        }

        /// <summary>
        /// Each part advances its own index once time passes its keyframe's endTime; parts absent
        /// from the animation keep their index.
        /// </summary>
        private void advanceBodyPartKeyframes(Vector2 pos, string actorID, bool showFX = true)
        {
            //advance the bodypart keyframes
            foreach (string partName in bodyPartNames)
            {
                if (!animation.bodyPartKeyframes.ContainsKey(partName))
                    continue;

                if (animation.bodyPartKeyframes[partName].Count > bodyPartKeyframeNums[partName] && bodyPartKeyframeNums[partName] > -1 && time > animation.bodyPartKeyframes[partName][bodyPartKeyframeNums[partName]].endTime)
                {
                    if (speed > 0)
                    {
                        if (animation.bodyPartKeyframes[partName].Count > bodyPartKeyframeNums[partName] + 1)
                        {
                            bodyPartKeyframeNums[partName]++;
                            if (showFX)
                                if (animation.bodyPartKeyframes[partName][bodyPartKeyframeNums[partName]].fx != "")
                                {
                                    Actor actor = ZoneManager.I.getActor(actorID, false, false, false, false);
                                    if (actor != null)
                                    {
                                        
                                        // The part's pixel position is converted to world units by
                                        // dividing by tile size and camera scale before adding the
                                        // actor's position.
                                        Vector2 fxStart = actor.position + (actor.bodyParts[partName].position + actor.bodyParts[partName].offset) / Game1.tileSize / Game1.camera.scale;
                                        Camera.addFXtoQueue(animation.bodyPartKeyframes[partName][bodyPartKeyframeNums[partName]].fx, fxStart, fxStart, "White", actor.facingRot);
                                    }
                                }
                        }
                    }
                    else if (bodyPartKeyframeNums[partName] - 1 >= 0)
                        bodyPartKeyframeNums[partName]--;
                }
            }

        }

        /// <summary>
        /// Adds this animator's offset and rotation to the caller's values and returns the frame of
        /// the current general keyframe, or 0 when there is none.
        /// </summary>
        public int getDrawData(ref Vector2 offset, ref float rotOffset, ref Vector2 absOffset)
        {
            //it's all relative so just overwrite whatever value
            absOffset = this.offset;
            offset = offset + this.offset;
            rotOffset = rotOffset + facingRotOffset;
            // Keeps the rotation in the range -179 to 180 degrees before it is used to rotate
            // directionalOffset.
            while (rotOffset > 180)
                rotOffset = rotOffset - 360;
            while (rotOffset < -179)
                rotOffset = rotOffset + 360;
            if (keyframe == null)
                return 0;
            if (keyframe.facingRotOverride)
                rotOffset = keyframe.facingRotOffset;
            // directionalOffset is rotated by the final facing, so it follows where the actor
            // faces.
            offset += Data.RotateVector2(directionalOffset, rotOffset, Vector2.Zero);
            if (targetOffset != null) //I think the default will be Vector2.Zero, but gonna check that before removing this null check
                offset += targetOffsetMult * targetOffset;
            if (keyframe == null)
                return 0;
            return keyframe.frame;
        }

        public int getDrawData(ref Vector2 offset, ref float rotOffset)
        {
            Vector2 absOffset = Vector2.Zero;
            return getDrawData(ref offset, ref rotOffset, ref absOffset);
        }

        /// <summary>
        /// Adds the part's keyframe offsets, rotation and depth to the caller's values and returns
        /// the frame to draw for the part.
        /// </summary>
        public int getBodyPartDrawData(String part, ref Vector2 offset, ref float facingOffset, ref float rotOffset, ref float depth, ref SpriteEffects flip, float scale)
        {
            //it's all relative so just overwrite whatever value
            if (animation.bodyPartKeyframes.ContainsKey(part) && bodyPartKeyframeNums[part] >= 0)
            {
                offset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].offset * scale;
                facingOffset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].facingRotOffset;
                if (animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].facingRotOverride)
                    facingOffset = animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].facingRotOffset;
                rotOffset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].rotOffset;
                // Larger depthMod gives a smaller depth value, shifting the part's draw order by a
                // tiny step per unit.
                depth += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].depthMod * -0.0000001f;
                offset += Data.RotateVector2(animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].directionalOffset, facingOffset, Vector2.Zero) * scale;
                offset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].jostleMult * (Game1.jostle - Game1.jostle_prev) * scale;
                if (targetOffset != null) //I think the default will be Vector2.Zero, but gonna check that before removing this null check
                    offset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].targetOffsetMult * targetOffset;
                // Toggles rather than sets, so a part keyframe flip reverses whatever flip the
                // caller passed in.
                if (animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].flip)
                    if (flip == SpriteEffects.None)
                        flip = SpriteEffects.FlipHorizontally;
                    else if (flip == SpriteEffects.FlipHorizontally)
                        flip = SpriteEffects.None;
            }
            else if (animation.applyFrameToAllParts) 
                return keyframe.frame;
            //here's a fun fact - if the body part doesn't have a keyframe, then it is drawn with the stock keyframe.
            //The idea behind this is that every other body part is drawn with the body frame, but you can override the frame with applyFrameToAllParts

            if (!animation.bodyPartKeyframes.ContainsKey(part))
                return 0;
            return animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].frame;
        }

        public int getBodyPartFrame(string part)
        {
            if (animation.applyFrameToAllParts)
                return keyframe.frame;
            {//I don't know why applyFrameToAllParts would be useful for this function...but it doesn't hurt to include it.

                if (!animation.bodyPartKeyframes.ContainsKey(part))
                    return 0;
                return animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].frame;
            }
        }

        /// <summary>
        /// Returns the part's keyframe facing rotation offset; 0 is returned when the part has no
        /// keyframes.
        /// </summary>
        public float getBodyPartFacingRot(string part)
        {
            if (!animation.bodyPartKeyframes.ContainsKey(part))
                return 0;//0 rotation indicates no override
            return animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].facingRotOffset;
        }

        /// <summary>
        /// Like getBodyPartDrawData for held items, but flip is overwritten instead of toggled and
        /// facingRotOverride is ignored.
        /// </summary>
        public void getItemDrawData(string part, ref Vector2 offset, ref float facingOffset, ref float rotOffset, ref float depth, ref bool flip, float scale)
        {
            if (!animation.bodyPartKeyframes.ContainsKey(part))
                return;
            //this function is only called once, so we go ahead and apply the getBodyPartDrawData enhancements
            //it's all relative so just overwrite whatever value
            offset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].offset * scale;
            facingOffset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].facingRotOffset;
            rotOffset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].rotOffset;
            depth += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].depthMod * -0.0000001f;
            offset += Data.RotateVector2(animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].directionalOffset, facingOffset, Vector2.Zero) * scale;
            if (targetOffset != null) //I think the default will be Vector2.Zero, but gonna check that before removing this null check
                offset += animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].targetOffsetMult * targetOffset;
            flip = animation.bodyPartKeyframes[part][bodyPartKeyframeNums[part]].flip;
        }

        /// <summary>
        /// The override is consumed on read, so it reports true only once per setting.
        /// </summary>
        public bool isItTimeToAttackYet(bool check_animationlessAttackKeyframeOverride = false)//Also enables standard functionality of animationlessAttackKeyframeOverride if it's enabled
        {
            if (check_animationlessAttackKeyframeOverride)
                if (animationlessAttackKeyframeOverride)
                {
                    animationlessAttackKeyframeOverride = false;
                    return true;
                }

            // -1 means the animation never signals an attack; otherwise it stays true for every
            // keyframe from attackKeyframe on.
            if (animation.attackKeyframe != -1)
                if (keyframeNum >= animation.attackKeyframe)
                    return true;

            return false;
        }

        public float timeInAnim()
        {
            return time;
        }
        public float numTimesLooped()
        {
            return timesLooped;
        }
    }
}
