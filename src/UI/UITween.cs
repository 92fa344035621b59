/*
 * Animates a UIPart's position and size toward targets, one frame at a time; a part whose type is
 * exactly Window also has its mask rectangle animated. A tween captures the part's starting values
 * when it is built. The owner then calls Update each frame with the elapsed seconds until it
 * returns true. Update waits out the delay, then moves each vector through updateVector2, which
 * uses a fixed speed, an eased fraction of the remaining distance, or a speed fitted to the
 * remaining timer. With yoyo set, reaching the targets turns the tween back toward the captured
 * start values before it finishes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Tactics.UI
{
    public class UITween
    {
        public UIPart part;
        public Task task;
        public Vector2 maskDest;
        /// <summary>
        /// Units per second along the normalized direction when easing is off; with easing it
        /// multiplies a tenth of the remaining offset instead.
        /// </summary>
        public float speed = 100;
        public float sizeSpeed = 100;
        /// <summary>
        /// Stays negative unless set from outside; while it is zero or more, updateVector2 ignores
        /// both speeds and fits each step so the target is reached as the timer runs out.
        /// </summary>
        public float timer = -1;
        public float delay = 0;
        public Vector2 posDest = Vector2.Zero;
        public Vector2 sizeDest = Vector2.Zero;
        public bool yoyo = false;
        bool currentlyReverse = false;
        public bool easing = false;
        public string action = "";
        public string name = "";
        public float IDnum = -1;
        public string value = "";
        public float fValue = -1;
        /// <summary>
        /// Start values captured at construction, which the yoyo return leg drives back to.
        /// </summary>
        public Vector2 prevPos = Vector2.Zero;
        public Vector2 prevSize = Vector2.Zero;
        public Vector2 prevMask = Vector2.Zero;

        public UITween(UIPart part, float speed, Vector2 posDest, Vector2? sizeDest = null, float delay = 0, bool yoyo = false, float sizeSpeed = -1, bool easing = false)
        {
            this.part = part;
            this.speed = speed;
            // Size follows the position speed unless a separate sizeSpeed is given, with -1
            // marking it absent.
            this.sizeSpeed = speed;
            if (sizeSpeed != -1)
                this.sizeSpeed = sizeSpeed;
            this.posDest = posDest;
            this.delay = delay;
            this.yoyo = yoyo;
            this.easing = easing;
            if (sizeDest.HasValue)
                this.sizeDest = sizeDest.Value;
            else
            {
                // With no size target the current size becomes the target, so the size stays put.
                if (part != null)
                    this.sizeDest = part.size;
                else
                    this.sizeDest = Vector2.Zero;
            }

            if (part != null)
            {
                prevPos = part.position;
                prevSize = part.size;
                if (part.GetType() == typeof(Window))
                    prevMask = new Vector2(((Window)part).mask.Width, ((Window)part).mask.Height);
                // The mask target equals the current mask, so this constructor never resizes the
                // mask.
                maskDest = prevMask;
            }
        }

        public UITween(UIPart part, float speed, Vector2 posDest, Vector2? sizeDest, Vector2? maskDest, float delay = 0, bool yoyo = false, float sizeSpeed = -1, bool easing = false)
        {
            this.part = part;
            this.speed = speed;
            this.sizeSpeed = speed;
            if (sizeSpeed != -1)
                this.sizeSpeed = sizeSpeed;
            this.posDest = posDest;
            this.delay = delay;
            this.yoyo = yoyo;
            this.easing = easing;
            if (sizeDest.HasValue)
                this.sizeDest = sizeDest.Value;
            // Without a mask target or a size target, sizeDest is set to the part's current size.
            if (maskDest.HasValue)
                this.maskDest = maskDest.Value;
            else if (!sizeDest.HasValue)
            {
                if (part != null)
                    this.sizeDest = part.size;
                else
                    this.sizeDest = Vector2.Zero;
            }
            if (part != null)
            {
                prevPos = part.position;
                prevSize = part.size;
                if (part.GetType() == typeof(Window))
                    prevMask = new Vector2(((Window)part).mask.Width, ((Window)part).mask.Height);
                if (!maskDest.HasValue)
                    this.maskDest = prevMask;
            }
        }

        public bool Update(float elapsedTime)
        {
            bool remove = false;
            // The frame that brings delay to zero or below still returns without moving anything.
            if (delay > 0)
            {
                delay -= elapsedTime;
                return false;
            }

            timer -= elapsedTime;

            // Without a part the tween is only a timer; with the default timer of -1 it finishes
            // on the first frame after the delay.
            if (part == null)
                return timer <= 0;

            if (currentlyReverse)
            {
                bool b1 = updateVector2(elapsedTime, ref part.position, prevPos, speed);
                bool b2 = updateVector2(elapsedTime, ref part.size, prevSize, sizeSpeed);
                bool b3 = true;
                if (part.GetType() == typeof(Window))
                {
                    Vector2 v = new Vector2(((Window)part).mask.Width, ((Window)part).mask.Height);
                    // Mask dimensions are integers, so each step is rounded toward the target,
                    // moving at least one pixel per frame.
                    b3 = updateVector2(elapsedTime, ref v, prevMask, sizeSpeed);
                    ((Window)part).mask.Width = (int)(v.X < prevMask.X ? Math.Ceiling(v.X) : Math.Floor(v.X));
                    ((Window)part).mask.Height = (int)(v.Y < prevMask.Y ? Math.Ceiling(v.Y) : Math.Floor(v.Y));
                }
                // The return leg ends the tween once all three vectors are back, whatever yoyo
                // says.
                if (b1 && b2 && b3)
                    remove = true;
            }
            else
            {
                bool b1 = updateVector2(elapsedTime, ref part.position, posDest, speed);
                bool b2 = updateVector2(elapsedTime, ref part.size, sizeDest, sizeSpeed);
                bool b3 = true;
                if (part.GetType() == typeof(Window))
                {
                    Vector2 v = new Vector2(((Window)part).mask.Width, ((Window)part).mask.Height);
                    b3 = updateVector2(elapsedTime, ref v, maskDest, sizeSpeed);
                    ((Window)part).mask.Width = (int)(v.X < maskDest.X ? Math.Ceiling(v.X) : Math.Floor(v.X));
                    ((Window)part).mask.Height = (int)(v.Y < maskDest.Y ? Math.Ceiling(v.Y) : Math.Floor(v.Y));
                }
                if (b1 && b2 && b3)
                    remove = true;

                // Instead of finishing, the forward leg hands over to the return leg, so a yoyo
                // tween ends only on its way back.
                if (remove && yoyo)
                {
                    remove = false;
                    currentlyReverse = true;
                }
            }
            return remove;
        }

        private bool updateVector2(float elapsedTime, ref Vector2 v, Vector2 dest, float speed)
        {
            if (v == dest)
                return true;
            bool positiveX = v.X < dest.X;
            bool positiveY = v.Y < dest.Y;

            Vector2 dir = dest - v;
            // Normalizing gives a constant speed. Dividing by ten makes each step proportional to
            // the remaining distance, so motion slows near the end: with speed 100, a 0.016 s
            // frame and 50 units left, the step is 50/10*100*0.016 = 8 units.
            if (!easing)
                dir.Normalize();
            else
                dir /= 10f;

            // Update has already reduced timer for this frame; 200 units left with 2 seconds gives
            // speed 100. Only the local copy of speed changes.
            if (timer >= 0)
            {
                if (dest != v)
                    speed = (dest - v).Length() / timer;
            }

            v += dir * speed * elapsedTime;

            // The sides were taken before the step, so this clamp stops any overshoot past the
            // target on each axis.
            if (positiveX)
                v.X = Math.Min(v.X, dest.X);
            else
                v.X = Math.Max(v.X, dest.X);
            if (positiveY)
                v.Y = Math.Min(v.Y, dest.Y);
            else
                v.Y = Math.Max(v.Y, dest.Y);

            // An axis within half a unit of its target snaps onto it, so slow eased steps still
            // finish.
            if ((float)Math.Round(v.X) == dest.X)
                v.X = dest.X;
            if ((float)Math.Round(v.Y) == dest.Y)
                v.Y = dest.Y;
            if (v == dest)
                return true;
            return false;
        }
    }
}
