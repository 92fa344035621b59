using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// Moves actors along a straight path outside of their own movement, such as an actor carried
    /// along when the tile it stands on is pushed. While an actor is being moved here, party
    /// following leaves it alone.
    /// </summary>
    public sealed class PuppetMaster
    {
        public static PuppetMaster I { get; } = new PuppetMaster();

        private class ActorTween
        {
            public Actor actor;
            public Vector2 start;
            public Vector2 destination;
            /// <summary>Tiles per second.</summary>
            public float speed;
            public float delay;
            public bool yoyo;
            public bool linear;
            /// <summary>Seconds left when the tween runs on a fixed duration; below zero it runs on speed.</summary>
            public float timeLeft = -1f;
            public bool returning = false;
        }
        private List<ActorTween> tweens = new List<ActorTween>();

        /// <summary>
        /// Moves the actor to destination (in tiles) at speed tiles per second, after delay
        /// seconds. A non-linear tween eases out, covering a tenth of the way left per step of
        /// speed. length above zero makes the whole move take that many milliseconds instead.
        /// yoyo brings the actor back to where it started. A new tween of an actor replaces the
        /// one it had.
        /// </summary>
        public void tween(Actor actor, float speed, Vector2 destination, float delay = 0f, bool yoyo = false, bool linear = true, float length = 0f)
        {
            if (actor == null) return;
            tweens.RemoveAll(t => t.actor == actor);
            ActorTween tw = new ActorTween();
            tw.actor = actor;
            tw.start = actor.position;
            tw.destination = destination;
            tw.speed = speed;
            tw.delay = delay;
            tw.yoyo = yoyo;
            tw.linear = linear;
            if (length > 0) tw.timeLeft = length / 1000f;
            tweens.Add(tw);
        }

        public bool isTweening(Actor actor)
        {
            foreach (ActorTween t in tweens)
                if (t.actor == actor) return true;
            return false;
        }

        public void Update(float elapsedTime)
        {
            foreach (ActorTween t in tweens.ToArray())
            {
                if (t.delay > 0)
                {
                    t.delay -= elapsedTime;
                    continue;
                }
                Vector2 target = t.returning ? t.start : t.destination;
                if (step(t, target, elapsedTime))
                {
                    if (t.yoyo && !t.returning)
                    {
                        t.returning = true;
                        continue;
                    }
                    tweens.Remove(t);
                }
            }
        }

        /// <summary>Moves the actor one step toward target; true once it is there.</summary>
        private bool step(ActorTween t, Vector2 target, float elapsedTime)
        {
            Vector2 remaining = target - t.actor.position;
            float distance = remaining.Length();
            if (distance <= 0.0001f)
            {
                t.actor.position = target;
                return true;
            }
            float move;
            if (t.timeLeft >= 0)
            {
                if (t.timeLeft <= elapsedTime) move = distance;
                else move = distance * elapsedTime / t.timeLeft;
                t.timeLeft = Math.Max(0f, t.timeLeft - elapsedTime);
            }
            else if (t.linear) move = t.speed * elapsedTime;
            else move = distance / 10f * t.speed * elapsedTime;
            if (move >= distance || (!t.linear && t.timeLeft < 0 && distance < 0.01f))
            {
                t.actor.position = target;
                return true;
            }
            t.actor.position += remaining / distance * move;
            return false;
        }
    }
}
