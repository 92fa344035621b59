/*
 * Holds the settings for timed screen effects and for single animation keyframes. Screenwave is
 * the only class here with per-frame logic: its Update drives the screen shader's sine-wave
 * parameters and Game1.screenShaderTimeModSpeed. It first sets them to the current zone's wave
 * values in ZoneManager.I.z, then overrides them with its own values while running, and writes the
 * zone values back when it ends. Screenshake and ScreenTint only carry values. Keyframe describes
 * one step of an animation and can write itself out as key=value text. Each class can be built
 * from arguments, copied from another instance, or filled from a string dictionary through
 * DataManager.createObjectFromDict.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// A one-shot wave that temporarily replaces the zone's screen wave. The caller runs Update
    /// once per frame until it returns true, then drops the instance.
    /// </summary>
    public class Screenwave
    {
        public float screenWaveFreq = 0;
        /// <summary>
        /// Rate of change of screenWaveFreq per second. Update adds it to the frequency each frame.
        /// </summary>
        public float screenWaveFreqVeloc = 0;
        /// <summary>
        /// Rate of change of screenWaveFreqVeloc per second, so the frequency can speed up or slow
        /// down over the wave's life.
        /// </summary>
        public float screenWaveFreqAccel = 0;
        public float screenWaveAmp = 0;
        public float screenWaveSpeed = 0;
        public float duration = 0;
        /// <summary>
        /// Seconds accumulated by Update, where zero means the wave has not started. Nothing resets
        /// it, so an instance runs only once. The copy constructor leaves the copy's timer at zero,
        /// so a copy starts fresh.
        /// </summary>
        float timer = 0;

        /// <summary>
        /// Sets only frequency and duration. Amplitude and speed stay zero, and Update leaves
        /// zero-valued fields at the zone's values, so this wave changes only the frequency.
        /// </summary>
        public Screenwave(
            float screenWaveFreq = 0,
            float duration = 0)
        {
            this.screenWaveFreq = screenWaveFreq;
            this.duration = duration;
        }

        /// <summary>
        /// Copies every public setting but not timer, so the new wave starts from the beginning
        /// even if cloneFrom is partway through.
        /// </summary>
        public Screenwave(Screenwave cloneFrom)
        {
            this.screenWaveFreq = cloneFrom.screenWaveFreq;
            this.screenWaveFreqVeloc = cloneFrom.screenWaveFreqVeloc;
            this.screenWaveFreqAccel = cloneFrom.screenWaveFreqAccel;
            this.screenWaveAmp = cloneFrom.screenWaveAmp;
            this.screenWaveSpeed = cloneFrom.screenWaveSpeed;
            this.duration = cloneFrom.duration;
        }

        public Screenwave(Dictionary<string, string> v)
        {
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Returns true when the wave is finished or intense effects are off, and false while it is
        /// still running. Example: with duration 1 and elapsedTime 0.016, the timer reaches 1.008
        /// on the 63rd call, which returns true.
        /// </summary>
        public bool Update(float elapsedTime)
        {
            // With intense effects disabled, it reports done at once and never touches the shader,
            // so the zone's wave stays as it was.
            if (!Globals.IntenseVisualEffectsEnabled)
                return true;

            // On the first call only, it loads the zone's values as a baseline. Any field this
            // wave leaves at zero then keeps the zone's setting instead of a stale one.
            if (this.timer == 0)
            {
                Game1.screenShader.Parameters["waveSinFrequency"].SetValue(ZoneManager.I.z.screenWaveFreq);
                Game1.screenShader.Parameters["waveSinAmplitude"].SetValue(ZoneManager.I.z.screenWaveAmp);
                Game1.screenShaderTimeModSpeed = ZoneManager.I.z.screenWaveSpeed;
            }

            this.timer += elapsedTime;
            // The duration check runs before the frequency step, so on the finishing frame the
            // zone values are written back and none of this wave's values are applied afterwards.
            if (this.timer >= this.duration)
            {
                Game1.screenShader.Parameters["waveSinFrequency"].SetValue(ZoneManager.I.z.screenWaveFreq);
                Game1.screenShader.Parameters["waveSinAmplitude"].SetValue(ZoneManager.I.z.screenWaveAmp);
                Game1.screenShaderTimeModSpeed = ZoneManager.I.z.screenWaveSpeed;
                return true;
            }

            // The frequency moves by the old velocity before the velocity is advanced, and it is
            // clamped so it never goes below zero. Example: freq 2, veloc -4, accel 0 and
            // elapsedTime 0.5 give max(0, 2 - 2) = 0.
            this.screenWaveFreq = System.Math.Max(0, this.screenWaveFreq + this.screenWaveFreqVeloc * elapsedTime);
            this.screenWaveFreqVeloc += this.screenWaveFreqAccel * elapsedTime;
            // A zero field is skipped rather than written. The shader then keeps its current
            // value, which is the zone baseline or the last value written in an earlier frame, so
            // a wave cannot force any of these to zero.
            if (this.screenWaveFreq != 0)
                Game1.screenShader.Parameters["waveSinFrequency"].SetValue(this.screenWaveFreq);
            if (this.screenWaveAmp != 0)
                Game1.screenShader.Parameters["waveSinAmplitude"].SetValue(this.screenWaveAmp);
            if (this.screenWaveSpeed != 0)
                Game1.screenShaderTimeModSpeed = screenWaveSpeed;
            return false;
        }
    }

    /// <summary>
    /// Plain settings for a screen shake. The code here only stores and copies the values.
    /// </summary>
    public class Screenshake
    {
        public float magnitude = 0;
        public float duration = 0;
        /// <summary>
        /// Defaults give a horizontal-only shake.
        /// </summary>
        public bool xShake = true;
        public bool yShake = false;
        public float delay = 0;

        public Screenshake(
            float magnitude = 0,
            float duration = 0,
            bool xShake = true,
            bool yShake = false,
            float delay = 0)
        {
            this.magnitude = magnitude;
            this.duration = duration;
            this.xShake = xShake;
            this.yShake = yShake;
            this.delay = delay;
        }

        /// <summary>
        /// Copies all five settings.
        /// </summary>
        public Screenshake(Screenshake cloneFrom)
        {
            this.magnitude = cloneFrom.magnitude;
            this.duration = cloneFrom.duration;
            this.xShake = cloneFrom.xShake;
            this.yShake = cloneFrom.yShake;
            this.delay = cloneFrom.delay;
        }

        public Screenshake(Dictionary<string, string> v)
        {
            DataManager.createObjectFromDict(this, v);
        }
    }

    /// <summary>
    /// Plain settings for a screen tint. The field initializers, such as duration 0.2 and fadeSpeed
    /// 10, apply to the parameterless and dictionary constructors. The argument constructor's own
    /// defaults, duration 0 and fadeSpeed 1, replace those values whenever it is used.
    /// </summary>
    public class ScreenTint
    {
        public Color color = Color.White;
        public bool whiteTint = false;
        public float fadeInTime = 0;
        public float duration = 0.2f;
        public float fadeSpeed = 10;
        public float delay = 0;
        public string paletteOverride = "";
        public Color darknessColor = Color.Transparent;
        public bool applyTintToUI = false;
        public bool preventOtherTints = false;

        /// <summary>
        /// Leaves every field at its initializer value.
        /// </summary>
        public ScreenTint()
        {
        }

        /// <summary>
        /// Sets only the five given values. whiteTint, paletteOverride, darknessColor and the two
        /// flags keep their initializers.
        /// </summary>
        public ScreenTint(
            Color color,
            float fadeInTime = 0,
            float duration = 0,
            float fadeSpeed = 1,
            float delay = 0)
        {
            this.color = color;
            this.fadeInTime = fadeInTime;
            this.duration = duration;
            this.fadeSpeed = fadeSpeed;
            this.delay = delay;
        }

        /// <summary>
        /// The delay argument is not used; delay comes from cloneFrom. applyTintToUI is not copied
        /// and stays false.
        /// </summary>
        public ScreenTint(ScreenTint cloneFrom, float delay = 0)
        {
            this.color = cloneFrom.color;
            this.whiteTint = cloneFrom.whiteTint;
            this.fadeInTime = cloneFrom.fadeInTime;
            this.duration = cloneFrom.duration;
            this.fadeSpeed = cloneFrom.fadeSpeed;
            this.delay = cloneFrom.delay;
            this.paletteOverride = cloneFrom.paletteOverride;
            this.darknessColor = cloneFrom.darknessColor;
            this.preventOtherTints = cloneFrom.preventOtherTints;
        }

        /// <summary>
        /// Field initializers run before the body, so any key missing from v keeps defaults such as
        /// duration 0.2 and fadeSpeed 10.
        /// </summary>
        public ScreenTint(Dictionary<string, string> v)
        {
            DataManager.createObjectFromDict(this, v);
        }
    }

    /// <summary>
    /// One step of an animation: the sprite frame to show, until when (endTime), with which
    /// position and rotation offsets, plus flags for effects, flipping, depth and the weapon or
    /// tail.
    /// </summary>
    public class Keyframe
    {
        public int frame;
        public Vector2 offset;
        public Vector2 directionalOffset;
        public Vector2 targetOffsetMult;
        public float facingRotOffset;
        public float rotOffset;
        public float endTime;
        /// <summary>
        /// Like the other numeric fields, zero means unset. ToString omits it at zero.
        /// </summary>
        public float jostleMult = 0;

        public bool facingRotOverride = false;
        public bool canStopHere = false;
        public int depthMod = 0;
        public string fx = "";
        public bool flip = false;
        public bool retractIntoTail = false;
        public bool retractTail = false;
        public bool sheatheWeapon = false;
        public bool holdForAtLeastOneFrame = false;
        public bool ignoreSpeed = false;

        /// <summary>
        /// The full argument constructor. targetOffsetMult is always zero here. jostleMult,
        /// facingRotOverride and the tail, weapon and speed flags keep their defaults.
        /// </summary>
        public Keyframe(
            int frame,
            Vector2 offset,
            Vector2 directionalOffset,
            float endTime,
            float facingRotOffset = 0,
            float rotOffset = 0,
            bool canStopHere = false,
            int depthMod = 0,
            bool flip = false,
            string fx = "")
        {
            this.frame = frame;
            this.offset = offset;
            this.directionalOffset = directionalOffset;
            this.facingRotOffset = facingRotOffset;
            this.targetOffsetMult = Vector2.Zero;
            this.rotOffset = rotOffset;
            this.endTime = endTime;
            this.canStopHere = canStopHere;
            this.depthMod = depthMod;
            this.flip = flip;
            this.fx = fx;
        }

        /// <summary>
        /// Short form for a moving pose. Rotation offsets, depthMod, flip and fx stay at their
        /// defaults.
        /// </summary>
        public Keyframe(
            int frame,
            Vector2 offset,
            Vector2 directionalOffset,
            float endTime,
            bool canStopHere)
        {
            this.frame = frame;
            this.offset = offset;
            this.directionalOffset = directionalOffset;
            this.targetOffsetMult = Vector2.Zero;
            this.endTime = endTime;
            this.canStopHere = canStopHere;
        }

        /// <summary>
        /// Rotation-only form with zero position offsets. A call such as Keyframe(3, 0.5f, true)
        /// does not bind here, because bool does not convert to float; it resolves to the overload
        /// below.
        /// </summary>
        public Keyframe(
            int frame,
            float endTime,
            float facingRotOffset = 0,
            float rotOffset = 0,
            bool canStopHere = false)
        {
            this.frame = frame;
            this.offset = Vector2.Zero;
            this.directionalOffset = Vector2.Zero;
            this.facingRotOffset = facingRotOffset;
            this.targetOffsetMult = Vector2.Zero;
            this.rotOffset = rotOffset;
            this.endTime = endTime;
            this.canStopHere = canStopHere;
        }

        /// <summary>
        /// Form for a pose that sets only canStopHere and an optional fx, with every offset and
        /// rotation at zero.
        /// </summary>
        public Keyframe(
            int frame,
            float endTime,
            bool canStopHere,
            string fx = "")
        {
            this.frame = frame;
            this.offset = Vector2.Zero;
            this.directionalOffset = Vector2.Zero;
            this.targetOffsetMult = Vector2.Zero;
            this.facingRotOffset = 0;
            this.rotOffset = 0;
            this.endTime = endTime;
            this.canStopHere = canStopHere;
            this.fx = fx;
        }

        /// <summary>
        /// Copies most fields, but not jostleMult, facingRotOverride or ignoreSpeed. The copy has
        /// those at 0 or false whatever cloneFrom holds.
        /// </summary>
        public Keyframe(Keyframe cloneFrom)
        {
            this.frame = cloneFrom.frame;
            this.offset = cloneFrom.offset;
            this.directionalOffset = cloneFrom.directionalOffset;
            this.facingRotOffset = cloneFrom.facingRotOffset;
            this.targetOffsetMult = cloneFrom.targetOffsetMult;
            this.rotOffset = cloneFrom.rotOffset;
            this.endTime = cloneFrom.endTime;
            this.canStopHere = cloneFrom.canStopHere;
            this.depthMod = cloneFrom.depthMod;
            this.flip = cloneFrom.flip;
            this.fx = cloneFrom.fx;
            this.sheatheWeapon = cloneFrom.sheatheWeapon;
            this.retractIntoTail = cloneFrom.retractIntoTail;
            this.retractTail = cloneFrom.retractTail;
            this.holdForAtLeastOneFrame = cloneFrom.holdForAtLeastOneFrame;
        }

        /// <summary>
        /// Copies cloneFrom first and then applies v, so dictionary entries override the copied
        /// values. Reversing the order would throw the dictionary values away. The same three
        /// fields as the plain copy are left out of the copy step unless v sets them.
        /// </summary>
        public Keyframe(Keyframe cloneFrom, Dictionary<string, string> v)
        {
            this.frame = cloneFrom.frame;
            this.offset = cloneFrom.offset;
            this.directionalOffset = cloneFrom.directionalOffset;
            this.facingRotOffset = cloneFrom.facingRotOffset;
            this.targetOffsetMult = cloneFrom.targetOffsetMult;
            this.rotOffset = cloneFrom.rotOffset;
            this.endTime = cloneFrom.endTime;
            this.canStopHere = cloneFrom.canStopHere;
            this.depthMod = cloneFrom.depthMod;
            this.flip = cloneFrom.flip;
            this.fx = cloneFrom.fx;
            this.sheatheWeapon = cloneFrom.sheatheWeapon;
            this.retractIntoTail = cloneFrom.retractIntoTail;
            this.retractTail = cloneFrom.retractTail;
            this.holdForAtLeastOneFrame = cloneFrom.holdForAtLeastOneFrame;
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Sets the numeric and vector fields to zero before reading v, so keys missing from v stay
        /// zero.
        /// </summary>
        public Keyframe(Dictionary<string, string> v)
        {
            this.offset = Vector2.Zero;
            this.directionalOffset = Vector2.Zero;
            this.targetOffsetMult = Vector2.Zero;
            this.endTime = 0;
            this.frame = 0;
            this.facingRotOffset = 0;
            this.rotOffset = 0;
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Builds a text record that always holds ID, frame and endTime, followed by one
        /// "name=value;" line for each field that differs from its zero, false or empty default.
        /// Example: ID "a", frame 3, endTime 0.25 and flip true give "[Keyframe] ID=a;\nframe=3;
        /// endTime=0.25;\nflip=True;\n". Booleans print as True, and floats use the current
        /// culture's number format.
        /// </summary>
        public string ToString(string ID, string bodyPart = "")
        {
            var str = new StringBuilder();
            str.Append("[Keyframe] ");
            str.Append("ID=");
            str.Append(ID);
            str.Append(";\n");
            // The bodyPart line is written only when a non-empty name is passed.
            if (bodyPart != "")
            {
                str.Append("bodyPart=");
                str.Append(bodyPart);
                str.Append(";\n");
            }
            str.Append("frame=");
            str.Append(this.frame);
            str.Append("; ");
            str.Append("endTime=");
            str.Append(this.endTime);
            str.Append(";\n");
            // Vectors are written as "X,Y". A vector is left out only when both parts are zero.
            if (this.offset != Vector2.Zero)
            {
                str.Append("offset=");
                str.Append(this.offset.X);
                str.Append(",");
                str.Append(this.offset.Y);
                str.Append(";\n");
            }
            if (this.directionalOffset != Vector2.Zero)
            {
                str.Append("directionalOffset=");
                str.Append(this.directionalOffset.X);
                str.Append(",");
                str.Append(this.directionalOffset.Y);
                str.Append(";\n");
            }
            if (this.targetOffsetMult != Vector2.Zero)
            {
                str.Append("targetOffsetMult=");
                str.Append(this.targetOffsetMult.X);
                str.Append(",");
                str.Append(this.targetOffsetMult.Y);
                str.Append(";\n");
            }
            if (this.jostleMult != 0)
            {
                str.Append("jostleMult=");
                str.Append(this.jostleMult);
                str.Append(";\n");
            }
            if (this.facingRotOffset != 0)
            {
                str.Append("facingRotOffset=");
                str.Append(this.facingRotOffset);
                str.Append(";\n");
            }
            if (this.facingRotOverride)
            {
                str.Append("facingRotOverride=");
                str.Append(this.facingRotOverride);
                str.Append(";\n");
            }
            if (this.rotOffset != 0)
            {
                str.Append("rotOffset=");
                str.Append(this.rotOffset);
                str.Append(";\n");
            }
            if (this.canStopHere)
            {
                str.Append("canStopHere=");
                str.Append(this.canStopHere);
                str.Append(";\n");
            }
            if (this.depthMod != 0)
            {
                str.Append("depthMod=");
                str.Append(this.depthMod);
                str.Append(";\n");
            }
            // An empty fx is left out, matching the "" default set by the constructors.
            if (this.fx != "")
            {
                str.Append("fx=");
                str.Append(this.fx);
                str.Append(";\n");
            }
            if (this.flip)
            {
                str.Append("flip=");
                str.Append(this.flip);
                str.Append(";\n");
            }
            if (this.retractIntoTail)
            {
                str.Append("retractIntoTail=");
                str.Append(this.retractIntoTail);
                str.Append(";\n");
            }
            if (this.retractTail)
            {
                str.Append("retractTail=");
                str.Append(this.retractTail);
                str.Append(";\n");
            }
            if (this.sheatheWeapon)
            {
                str.Append("sheatheWeapon=");
                str.Append(this.sheatheWeapon);
                str.Append(";\n");
            }
            if (this.holdForAtLeastOneFrame)
            {
                str.Append("holdForAtLeastOneFrame=");
                str.Append(this.holdForAtLeastOneFrame);
                str.Append(";\n");
            }
            // ignoreSpeed is printed here, but neither copy constructor carries it over.
            if (this.ignoreSpeed)
            {
                str.Append("ignoreSpeed=");
                str.Append(this.ignoreSpeed);
                str.Append(";\n");
            }
            return str.ToString();
        }
    }
}
