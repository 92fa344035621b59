/*
 * Fills the static animations dictionary with every named Animation the game can play, each a list
 * of timed Keyframe objects plus per-animation settings such as attackKeyframe, speedMod_rand and
 * swapItems0And1. Some entries are written out keyframe by keyframe. Others pass an earlier entry
 * to the three-argument Animation constructor and then edit the result, so each source must
 * already be registered under its key before a copy looks it up. The reused locals anim_temp,
 * tempAnim, tempAnim0, tempAnim1 and tempAnim2 point at whichever animation was built last, and
 * that is how a following copy or edit picks its target. Loops at the end generate numbered pose
 * entries.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Tactics
{
    public partial class Data
    {
        /// <summary>
        /// These animations should be used by ground-based actors.
        /// </summary>
        private static void loadAnimations()
        {
            // A new dictionary replaces whatever the field held, so calling this method again
            // rebuilds the table instead of failing on the first repeated key. Every Add below
            // throws ArgumentException when the key is already present, so each hand-written or
            // generated name must be distinct.
            animations = new Dictionary<string, Animation>();
            
            // Registers the entry keyed by the empty string. Like pain, pain_die and the unsheathe
            // entries, it is built with false as the constructor flag. Its single keyframe shows
            // frame 0, and its time value of 1000 makes one long hold.
            animations.Add("", new Animation(false)); animations[""].addKeyframe(new Keyframe(0, 1000, 0,0));

            Animation anim_temp = new Animation(true);
            // The hide entry is registered before its keyframes are added. The dictionary stores
            // the reference, so later addKeyframe calls through anim_temp change the registered
            // entry; this add-then-fill order is used throughout the method.
            animations.Add("hide", anim_temp);
            // Both keyframes sit at the (0, 9999) offset, a value that later entries reuse on
            // single parts such as item0 and item1. In the long Keyframe form, the fourth number
            // is the one later code rewrites through endTime, and it rises keyframe by keyframe
            // throughout this file. Here it is 0.0001 and then 1000.
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 0.0001f, 0, 0, true));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1000, 0, 0, true));
            // attackKeyframe is an index into keyframes. Setting it to 0 marks the first keyframe,
            // the one ending at 0.0001, so the mark is reached almost at once.
            anim_temp.attackKeyframe = 0;

            //These are used when a unit is placed into the battle through the battle script.
            anim_temp = new Animation(true);
            // emerge starts at (0, 0), rises to (0, -3) by 0.05 and settles back to (0, 0),
            // holding there until 100.
            animations.Add("emerge", anim_temp);
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.0001f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,-3), Vector2.Zero, 0.05f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,0), Vector2.Zero, 100, 0, 0, true));
            // Index 1 is the raised keyframe at (0, -3), so the mark falls on the top of the hop
            // rather than on the long settling hold.
            anim_temp.attackKeyframe = 1;

            anim_temp = new Animation(true);
            // fallIn traces a drop and one rebound: (0, -99) at 0.0001, (0, -50) by 0.07, (0, 0)
            // by 0.32, back up to (0, -3) by 0.37, down to (0, 0) by 0.45, then a hold until 100.
            animations.Add("fallIn", anim_temp);
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,-99), Vector2.Zero, 0.0001f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, -50), Vector2.Zero,    0.07f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,     0), Vector2.Zero,   0.32f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,   - 3), Vector2.Zero,   0.37f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero,       0.45f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 100, 0, 0, true));
            // Index 4 is the keyframe that returns to (0, 0) at 0.45 after the -3 rebound. The
            // jump_impact effect is therefore attached to the second touchdown, not to the first
            // one at 0.32.
            anim_temp.keyframes[4].fx = "jump_impact";
            // speedMod_rand is 0.2 here, the same as the wisp mount and unsheathe entries. Both
            // the marked keyframe (index 5) and the keyframe that carries the effect come after
            // the fall.
            anim_temp.speedMod_rand = 0.2f;
            anim_temp.attackKeyframe = 5;


            /* |||...THESE ANIMATIONS ARE MAINLY USED BY THE PROTAGONIST...||| */
            
            //Knight charging idle
                anim_temp = new Animation(true);
                // Two frame-5 keyframes share the offset (-3, -1) and the eighth argument 20. The
                // first ends at 0.001 and the second at 1110.01, so the pose never changes during
                // the hold.
                animations.Add("c_stab_hold", anim_temp);
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(-3, -1),         new Vector2(0, 0),    0.001f, 0, 0, false, 20));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(-3,-1),         new Vector2(0, 0),       1110.01f, 0, 0, false, 20));

            anim_temp = new Animation(true);
            // With the numbers read as end times, c_idle shows frame 0 up to 16, frame 1 from 16
            // to 17, and frame 0 again up to 18.5. Frame 1 therefore appears for one unit out of
            // 18.5, and the last keyframe carries the trailing true flag.
            animations.Add("c_idle", anim_temp);
            
                anim_temp.addKeyframe(new Keyframe(0, 14, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 16, 0,  0));
                anim_temp.addKeyframe(new Keyframe(1, 17, 0,  0));
                anim_temp.addKeyframe(new Keyframe(0, 18.3f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 18.5f, true));

                // ignoreSpeed is set on indices 2, 3 and 4: the frame-1 keyframe and the two short
                // frame-0 keyframes after it. The two long frame-0 holds that end at 14 and 16 are
                // left without it.
                anim_temp.keyframes[2].ignoreSpeed = true;
                anim_temp.keyframes[3].ignoreSpeed = true;
                anim_temp.keyframes[4].ignoreSpeed = true;
                // At 2, this is the largest speedMod_rand set in this file; the bob entries use
                // 0.4, and fallIn, the wisp mounts and the unsheathe entries use 0.2.
                anim_temp.speedMod_rand = 2f;

            anim_temp = new Animation(true);
            // c_idle2 and c_idle3 each hold frame 0 to 1000 in one keyframe, like the empty-string
            // entry, but they are built with true as the constructor flag.
            animations.Add("c_idle2", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 1000, 0, 0));

            anim_temp = new Animation(true);
            animations.Add("c_idle3", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 1000, 0, 0));
                
            anim_temp = new Animation(true);
            // c_idle_bob holds frame 0 at (0, 0) until 0.999, drops by 1 to (0, 1) through 1 and
            // 2, and returns to (0, 0) at 2.001. The final keyframe is built with a trailing true.
            animations.Add("c_idle_bob", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 0.999f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 1), new Vector2(0, 0), 1, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 1), new Vector2(0, 0), 2, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(0, 0), 2.001f, true));
                anim_temp.speedMod_rand = 0.4f;

             // The copy passes 0.8 as its third constructor argument. It then sets speedMod_rand
             // to 0, overriding the 0.4 set on c_idle_bob whatever the constructor carries over.
             anim_temp = new Animation(animations["c_idle_bob"], false, 0.8f);
             animations.Add("c_idle_bob_slow", anim_temp);
             anim_temp.speedMod_rand = 0;

             // Same source as the line above but with 0.7 as the third argument. The frame and
             // flag edits below index positions 0 to 3, which are the four keyframes that
             // c_idle_bob adds.
             anim_temp = new Animation(animations["c_idle_bob"], false, 0.7f);
             animations.Add("c_pose11_bob_slow", anim_temp);
             anim_temp.speedMod_rand = 0;
             // Every one of those four keyframes is switched from frame 0 to frame 11, so the bob
             // motion is kept but played on a different pose.
             anim_temp.keyframes[0].frame = 11;
             anim_temp.keyframes[1].frame = 11;
             anim_temp.keyframes[2].frame = 11;
             anim_temp.keyframes[3].frame = 11;
             // Index 3 is the keyframe that c_idle_bob built with a trailing true; this variant
             // turns canStopHere off on it.
             anim_temp.keyframes[3].canStopHere = false;

             anim_temp = new Animation(true);
             // c_idle_twitchy shows frame 1 until 0.299, frame 0 until 0.999, then the one-pixel
             // bob at (0, 1). During the bob, frame 1 appears between 1 and 1.2 before frame 0
             // resumes until 2. It returns to (0, 0) at 2.001.
             animations.Add("c_idle_twitchy", anim_temp);
              anim_temp.addKeyframe(new Keyframe(1, 0.299f, 0, 0));
              anim_temp.addKeyframe(new Keyframe(0, 0.999f, 0, 0));
              anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,1), new Vector2(0,0), 1f, 0, 0));
              anim_temp.addKeyframe(new Keyframe(1, new Vector2(0,1), new Vector2(0,0), 1.2f,   0, 0));
              anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,1), new Vector2(0,0), 2, 0, 0));
              anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,0), new Vector2(0,0), 2.001f, true));
              anim_temp.speedMod_rand = 0.4f;
              // jostleMult is set to 1 on each of the six keyframes, indices 0 to 5. The wisp
              // mount entries set it to 0 on every keyframe, and the attack swings raise one
              // keyframe to 2.
              anim_temp.keyframes[0].jostleMult = 1f;
              anim_temp.keyframes[1].jostleMult = 1f;
              anim_temp.keyframes[2].jostleMult = 1f;
              anim_temp.keyframes[3].jostleMult = 1f;
              anim_temp.keyframes[4].jostleMult = 1f;
              anim_temp.keyframes[5].jostleMult = 1f;

            anim_temp = new Animation(true);
            // A single frame-0 keyframe ending at 0.01, far shorter than the 1000-long holds of
            // the other single-keyframe idles.
            animations.Add("c_idle_instant", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 0.01f, 0, 0));

            anim_temp = new Animation(true);
            // Apart from the flicker flag, c_idle_flicker matches c_idle2: one frame-0 keyframe
            // held to 1000.
            animations.Add("c_idle_flicker", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 1000, 0, 0));
                anim_temp.flicker = true;

            anim_temp = new Animation(true);
            // c_idle01 shows frame 0 until 1 and frame 1 until 2.
            animations.Add("c_idle01", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(0, 1, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(1, 2, 0,  0));


            anim_temp = new Animation(true);
            // c_critical is one frame-13 keyframe with time 1 and a trailing true.
            animations.Add("c_critical", anim_temp);
            anim_temp.addKeyframe(new Keyframe(13, 1, true));

            anim_temp = new Animation(true);
            // c_drowning starts like c_critical. It then places item0 and item1 at the (0, 9999)
            // offset used by hide, through the string-keyed addKeyframe overload.
            animations.Add("c_drowning", anim_temp);
            anim_temp.addKeyframe(new Keyframe(13, 1, true));
            anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

            anim_temp = new Animation(true);
            // Two frame-11 keyframes, ending at 0.7 and 1.0. attackKeyframe 1 marks the second
            // one.
            animations.Add("c_charge", anim_temp);
                anim_temp.addKeyframe(new Keyframe(11, 0.7f, true));
                anim_temp.addKeyframe(new Keyframe(11, 1.0f, true));
                anim_temp.attackKeyframe = 1;
                
            anim_temp = new Animation(true);
            // c_walk cycles through frames 2, 3, 2, 4 and 2, ending at 0.01, 0.2, 0.3, 0.5 and
            // 0.6. Frames 3 and 4 are lowered by 0.8 and carry the dust_tinyL and dust_tinyR
            // effects. Those two keyframes are indices 1 and 3, the ones the noDust copies clear.
            animations.Add("c_walk", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.01f, 0, 0));
                // The string argument at the end is the value that later code reads and writes as
                // fx, as the noDust variants below show.
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0.8f),    Vector2.Zero, 0.2f,   0, 0, true, 0, false, "dust_tinyL"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),       Vector2.Zero, 0.3f,   0, 0, true, 0, false));
                anim_temp.addKeyframe(new Keyframe(4, new Vector2(0, 0.8f),    Vector2.Zero, 0.5f,   0, 0, true, 0, false, "dust_tinyR"));
                anim_temp.addKeyframe(new Keyframe(2, 0.6f,                    true));

            // The third argument, 1.2, is the number spelled in the key suffix _x1_2; nothing else
            // is changed on this copy.
            anim_temp = new Animation(animations["c_walk"], false, 1.2f);
            animations.Add("c_walk_x1_2", anim_temp);

            anim_temp = new Animation(animations["c_walk"], false, 1.0f);
            // c_walk_noDust overwrites fx on indices 1 and 3, which are exactly the two keyframes
            // that carried dust_tinyL and dust_tinyR. The other three keyframes had no effect
            // string.
            animations.Add("c_walk_noDust", anim_temp);
            anim_temp.keyframes[1].fx = "";
            anim_temp.keyframes[3].fx = "";

            anim_temp = new Animation(animations["c_walk"], false, 0.3f);
            // Same fx clearing as c_walk_noDust, but the third argument is 0.3, matching the _x0_3
            // suffix.
            animations.Add("c_walk_noDust_x0_3", anim_temp);
            anim_temp.keyframes[1].fx = "";
            anim_temp.keyframes[3].fx = "";

            anim_temp = new Animation(true);
            // c_walk_half repeats only the first three keyframes of c_walk, ending on frame 2 at
            // 0.3. It keeps the left dust effect and drops the right one, and it has no closing
            // keyframe with the trailing true.
            animations.Add("c_walk_half", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.01f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0.8f),    Vector2.Zero, 0.2f,   0, 0, true, 0, false, "dust_tinyL"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),       Vector2.Zero, 0.3f,   0, 0, true, 0, false));
                
            anim_temp = new Animation(true);
            // The main track runs frames 2, 3, 3, 1, 4, 4 and 2 up to 0.7, with dust effects using
            // the _adjY2 names. A separate mount track is added through the string-keyed overload.
            animations.Add("c_mount_run_windup", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(2, 0.01f, 0f, 0f));
                    anim_temp.addKeyframe(new Keyframe(3,    new Vector2(0f, 0.25f), Vector2.Zero, 0.02f, 0f, 0f, false));
                    // Only this keyframe adds a directional offset, (2, 0), and it is the one that
                    // carries the left dust effect at 0.2.
                    anim_temp.addKeyframe(new Keyframe(3,    new Vector2(0f, 0.25f), new Vector2(2f, 0f), 0.2f, 0f, 0f, true, 0, false, "dust_tinyL_adjY2"));
                    anim_temp.addKeyframe(new Keyframe(1,    new Vector2(0f, 0f), Vector2.Zero,   0.4f, 0f, 0f, true, 0, false));
                    anim_temp.addKeyframe(new Keyframe(4,    new Vector2(0f, 0.25f), Vector2.Zero,   0.41f, 0f, 0f, true, 0, false));
                    anim_temp.addKeyframe(new Keyframe(4,    new Vector2(0f, 0.25f), Vector2.Zero,   0.6f, 0f, 0f, true, 0, false, "dust_tinyR_adjY2"));
                    anim_temp.addKeyframe(new Keyframe(2,    0.7f,                    true));
                    // The mount track alternates between (0, 0) and (0, -0.25) at 0.01, 0.2, 0.4,
                    // 0.6 and 0.7. Its raised points at 0.2 and 0.6 fall on the same times as the
                    // two dust keyframes of the main track.
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.01f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, -0.25f),      Vector2.Zero,   0.2f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.4f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, -0.25f),      Vector2.Zero,   0.6f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.7f, 0f, 0f, false));

            anim_temp = new Animation(true);
            // c_mount_walk has c_walk's frame order and times, but with zero offsets and the
            // _adjY2 dust effects. Its mount track is raised to -0.25 at 0.2 and 0.5, the same
            // times as the two dust keyframes.
            animations.Add("c_mount_walk", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.01f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),    Vector2.Zero, 0.2f,   0, 0, true, 0, false, "dust_tinyL_adjY2"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),       Vector2.Zero, 0.3f,   0, 0, true, 0, false));
                anim_temp.addKeyframe(new Keyframe(4, new Vector2(0, 0),    Vector2.Zero, 0.5f,   0, 0, true, 0, false, "dust_tinyR_adjY2"));
                anim_temp.addKeyframe(new Keyframe(2, 0.6f,                    true));
                    // Here the mount track's last point is at 0.6, matching the main track's final
                    // time, so the two tracks end together.
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.01f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, -0.25f),      Vector2.Zero,   0.2f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.3f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, -0.25f),      Vector2.Zero,   0.5f, 0f, 0f, false));
                    anim_temp.addKeyframe("mount", new Keyframe(0, new Vector2(0, 0),      Vector2.Zero,   0.6f, 0f, 0f, false));

            // This mirrors c_walk_x1_2: a copy with 1.2 as the third argument and no further
            // edits.
            anim_temp = new Animation(animations["c_mount_walk"], false, 1.2f);
            animations.Add("c_mount_walk_x1_2", anim_temp);
                
            anim_temp = new Animation(true);
            // c_mount_scarper's directional offset climbs on Y over seven keyframes, 0.06 apart:
            // -14, -28, -32, -46, -50, -64 and -78 by 0.42. The offset stays at (0, 0) throughout,
            // and the frames alternate between 2, 3 and 4.
            animations.Add("c_mount_scarper", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.01f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0), new Vector2(0, -14), 0.06f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),    new Vector2(0, -28), 0.12f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(4, new Vector2(0, 0),    new Vector2(0, -32), 0.18f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),    new Vector2(0, -46), 0.24f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),    new Vector2(0, -50), 0.3f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(4, new Vector2(0, 0),    new Vector2(0, -64), 0.36f, 0f, 0f, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),    new Vector2(0, -78), 0.42f, 0f, 0f, false, 0, false));
                // Index 7 is the last keyframe, at -78, so the mark comes only when the full climb
                // is done.
                anim_temp.attackKeyframe = 7;
                anim_temp.flicker = true;


            anim_temp = new Animation(true);
            // c_jump starts with directional offsets of -1 and -3 on X. It peaks at (0, -6) by
            // 0.2, dips to (0, 1) by 0.3, and lands on frame 11 at 0.35 with jump_impact_soft
            // before frame 2 ends at 0.4. Set this table against the med and high jumps below.
            animations.Add("c_jump", anim_temp);
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),       new Vector2(-1, 0),  0.05f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),       new Vector2(-3, 0),  0.1f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -6),       new Vector2(0, 0),    0.2f,     0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 1),       new Vector2(0, 0),    0.3f,     0, 0));
                // This landing keyframe is index 4, the index that the heavy copies point at when
                // they swap the effect name.
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),       new Vector2(0, 0),  0.35f,    0, 0, false, 0, false, "jump_impact_soft"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 1),       new Vector2(0, 0),   0.4f,   0, 0));
            // c_jump_x0_8 is a copy with 0.8 as the third argument and no other change.
            anim_temp = new Animation(animations["c_jump"], false, 0.8f);
            animations.Add("c_jump_x0_8", anim_temp);

            anim_temp = new Animation(animations["c_jump"], false, 1.0f);
            // c_jump_instantAttack is made with exactly the same arguments as c_jump_heavy, and no
            // edits follow the copy.
            animations.Add("c_jump_instantAttack", anim_temp);
            anim_temp = new Animation(animations["c_jump"], false, 1.0f);
            // Index 4 is the frame-11 landing keyframe. The heavy variant replaces
            // jump_impact_soft with jump_impact, the effect fallIn uses.
            animations.Add("c_jump_heavy", anim_temp);
            anim_temp.keyframes[4].fx = "jump_impact";

            anim_temp = new Animation(true);
            // c_jump_med rises to -6 by 0.1 and holds at -8 until 0.4. It lands at 0.6 and ends at
            // 0.75, giving a longer airborne stretch than c_jump's single peak at 0.2.
            animations.Add("c_jump_med", anim_temp);
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),        new Vector2(-1, 0),  0.05f,  0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -6),        new Vector2(0, 0),   0.1f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -8),        new Vector2(0, 0),   0.4f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 1),        new Vector2(0, 0),   0.55f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),        new Vector2(0, 0),  0.6f,   0, 0, false, 0, false, "jump_impact_soft"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 1),        new Vector2(0, 0),  0.75f,   0, 0));
            anim_temp = new Animation(animations["c_jump_med"], false, 1.0f);
            // As with c_jump_heavy, index 4 is the frame-11 landing keyframe, so only the landing
            // effect changes.
            animations.Add("c_jump_med_heavy", anim_temp);
            anim_temp.keyframes[4].fx = "jump_impact";

            anim_temp = new Animation(true);
            // c_jump_high keeps c_jump_med's timing (landing at 0.6, end at 0.75) but peaks
            // higher: -16 by 0.1 and -20 by 0.4.
            animations.Add("c_jump_high", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),       new Vector2(-1, 0),  0.05f,   0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -16),       new Vector2(0, 0),    0.1f,   0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -20),       new Vector2(0, 0),    0.4f,   0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 1),       new Vector2(0, 0),    0.55f,    0, 0));
                    anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),       new Vector2(0, 0),  0.6f,   0, 0, false, 0, false, "jump_impact_soft"));
                    anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 1),       new Vector2(0, 0),   0.75f,    0, 0));

            anim_temp = new Animation(true);
            // c_jump_high_lowerArc uses c_jump's shorter timing (landing at 0.35, end at 0.4). It
            // reaches -16 at 0.2 and adds a directional pull of -4 at 0.1.
            animations.Add("c_jump_high_lowerArc", anim_temp);
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0),       new Vector2(-1, 0),  0.05f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -2),       new Vector2(-4, 0), 0.1f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -16),       new Vector2(0, 0),    0.2f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 1),       new Vector2(0, 0),    0.3f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),       new Vector2(0, 0),  0.35f,   0, 0, false, 0, false, "jump_impact_soft"));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 1),       new Vector2(0, 0),   0.4f,    0, 0));

            /*
             * this animation doesn't use a combination of other animations.
             * instead, a call to tags is used.
             */
            anim_temp = new Animation(true);
            // Frames 14 to 17 play at 0.15 steps up to 0.6, and the last keyframe carries the
            // trailing true.
            animations.Add("c_wispMountAnim", anim_temp);
                anim_temp.addKeyframe(new Keyframe(14, 0.15f, 0,0));
                anim_temp.addKeyframe(new Keyframe(15, 0.3f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(16, 0.45f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(17, 0.6f, 0, 0, true));
                // jostleMult is 0 on each of the four keyframes, indices 0 to 3. flicker is set to
                // false explicitly, and drawShadow is turned off for this entry.
                anim_temp.keyframes[0].jostleMult = 0;
                anim_temp.keyframes[1].jostleMult = 0;
                anim_temp.keyframes[2].jostleMult = 0;
                anim_temp.keyframes[3].jostleMult = 0;
                anim_temp.flicker = false;
                anim_temp.speedMod_rand = 0.2f;
                // drawShadow is turned off here and on the tentaknight variant below.
                anim_temp.drawShadow = false;

            /*
             * this animation doesn't use a combination of other animations.
             * instead, a call to tags is used.
             */
            anim_temp = new Animation(true);
            // c_wispMountAnim_tentaknight has the same frames, times and settings as
            // c_wispMountAnim, except that each keyframe carries the offset (2, 0).
            animations.Add("c_wispMountAnim_tentaknight", anim_temp);
            anim_temp.addKeyframe(new Keyframe(14, new Vector2(2, 0), Vector2.Zero, 0.15f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(15, new Vector2(2, 0), Vector2.Zero, 0.3f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(16, new Vector2(2, 0), Vector2.Zero, 0.45f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(17, new Vector2(2, 0), Vector2.Zero, 0.6f, 0, 0, true));
            anim_temp.keyframes[0].jostleMult = 0;
            anim_temp.keyframes[1].jostleMult = 0;
            anim_temp.keyframes[2].jostleMult = 0;
            anim_temp.keyframes[3].jostleMult = 0;
            anim_temp.flicker = false;
            anim_temp.speedMod_rand = 0.2f;
            anim_temp.drawShadow = false;

            anim_temp = new Animation(true);
            // mount plays frame 11 at offsets (-3, 9), (-2, 7) and (-1, -4) by 0.2. It then
            // switches to frame 3 at (0, -1), lands at (0, 1) and finishes on frame 2 at 0.4.
            animations.Add("mount", anim_temp);
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(-3, 9), Vector2.Zero, 0.05f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(-2, 7), Vector2.Zero, 0.1f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(-1, -4), Vector2.Zero, 0.2f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -1), Vector2.Zero, 0.3f, 0, 0));
            // The landing at 0.35 with jump_impact_soft, followed by the end at 0.4, matches
            // c_jump's landing time and effect.
            anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 1), Vector2.Zero, 0.35f, 0, 0, false, 0, false, "jump_impact_soft"));
            anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0));

            anim_temp = new Animation(true);
            // getMounted holds frame 1 lowered by 1 from 0.05 through 0.29, then returns to frame
            // 0 at (0, 0) at 0.3, the keyframe that carries the trailing true.
            animations.Add("getMounted", anim_temp);
            anim_temp.addKeyframe(new Keyframe(1, new Vector2(0, 1), Vector2.Zero, 0.05f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(1, new Vector2(0, 1), Vector2.Zero, 0.29f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.3f, 0, 0, true));

            anim_temp = new Animation(true);
            // c_dodge shows frame 0 briefly, then frame 11 with directional offset (-8, 6) and a
            // fifth argument of 90 until 0.15. It returns to zero offsets by 0.4 and ends on frame
            // 0 at 0.6.
            animations.Add("c_dodge", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 0.01f, 0,0));
                // The fifth argument of 90 is set on this keyframe alone within c_dodge; the
                // keyframe after it returns it to 0.
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0),    new Vector2(-8, 6), 0.15f, 90f,0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0),    Vector2.Zero, 0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 0.6f, true));

            anim_temp = new Animation(true);
            // c_block holds frame 9 from 0.15 to 0.8, between frame-0 keyframes at 0.01 and 1.0.
            // Only the first frame-9 keyframe carries the directional offset (-2, 0).
            animations.Add("c_block", anim_temp);
                anim_temp.addKeyframe(new Keyframe(0, 0.01f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),    new Vector2(-2, 0), 0.15f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),    Vector2.Zero, 0.2f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(9, 0.4f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, 0.8f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, 1f, true));
                // The item0 track is raised by 1 until 0.6, then returns to (0, 0) with a
                // directional offset of (0, -1) by 1, matching the main track's end.
                anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, -1), Vector2.Zero, 0.6f,   0, 0));
                anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), new Vector2(0, -1), 1f,   0, 0));
                // In the block, use, aim and push families, the item swap goes on the unsuffixed
                // or 0 entry. In the bash, attack and spear families it goes on the 1 entry.
                anim_temp.swapItems0And1 = true;
                anim_temp.applyFrameToAllParts = true;
            // c_block0 is the same object as c_block, not a copy, so any later change made through
            // either key shows through both.
            animations.Add("c_block0", anim_temp);
            // This is the only copy in the file that passes true as the constructor's second
            // argument. Its swap flag is forced to false so that, whatever the copy carries over,
            // c_block1 differs from c_block0 on this flag.
            animations.Add("c_block1", new Animation(anim_temp, true, 1f));
            animations["c_block1"].swapItems0And1 = false;

            anim_temp = new Animation(true);
            // c_interact is frame 9 until 0.2 followed by frame 0 until 0.25. attackKeyframe 0
            // marks the frame-9 keyframe.
            animations.Add("c_interact", anim_temp);
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      Vector2.Zero, 0.2f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),      Vector2.Zero, 0.25f, 0,0));
            anim_temp.attackKeyframe = 0;

            anim_temp = new Animation(true);
            // The lean variant lowers the actor by 1 and shifts it by a directional (2, 0) on both
            // frame-9 keyframes, ending at 0.3.
            animations.Add("c_interact_lean", anim_temp);
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 1),      new Vector2(2, 0), 0.05f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 1),      new Vector2(2, 0), 0.2f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),      Vector2.Zero, 0.3f, 0,0));
                anim_temp.attackKeyframe = 0;

            anim_temp = new Animation(true);
            // Three frame-9 keyframes, each with directional offset (3, 0), end at 0.9, 4 and 4.1,
            // so the lean is held for about three units.
            animations.Add("c_interact_lean_hold", anim_temp);
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      new Vector2(3, 0), 0.9f, 0,0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      new Vector2(3, 0), 4f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      new Vector2(3, 0), 4.1f, 0, 0));
            // Index 2 is the last keyframe, at 4.1, so the mark comes only after the long hold.
            anim_temp.attackKeyframe = 2;

            anim_temp = new Animation(true);
            // c_interact_noItem1 has c_interact's shape with a short 0.02 lead-in keyframe. It
            // puts item1 at the (0, 9999) offset used by hide for the whole run.
            animations.Add("c_interact_noItem1", anim_temp);
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      Vector2.Zero, 0.02f, 0,0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),      Vector2.Zero, 0.2f, 0,0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),       Vector2.Zero, 0.25f, 0,0));
            anim_temp.attackKeyframe = 0;
            // This is the pattern every _noItem1 entry below follows: one item1 keyframe at (0,
            // 9999) through the string-keyed overload, with the main track left as it is.
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

            anim_temp = new Animation(true);
            // c_use shows frame 8 with a directional offset of -1 until 0.35, switches to frame 9
            // at +2 from 0.45 to 0.8, and ends on frame 0 at 1.
            animations.Add("c_use", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, 0),        new Vector2(-1, 0), 0.08f, 0,0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, 0),        new Vector2(-1, 0), 0.35f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(2, 0), 0.45f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(2, 0), 0.8f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 1f, 0,0));
                anim_temp.attackKeyframe = 2;
            // c_use0 and c_use1 are separate copies, so setting the swap flag on c_use0 leaves
            // c_use1 and c_use itself unchanged.
            animations.Add("c_use0", new Animation(anim_temp, false, 1f));
            animations.Add("c_use1", new Animation(anim_temp, false, 1f));
            // In this family the 0 entry is the one that swaps items.
            animations["c_use0"].swapItems0And1 = true;

        anim_temp = new Animation(true);
        // c_use_attack is a stronger c_use: frame 8 is also raised by 1 with a directional offset
        // of -2, and the frame-9 push reaches +3. attackKeyframe 2 again marks the first frame-9
        // keyframe, at 0.45.
        animations.Add("c_use_attack", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-2, 0), 0.08f, 0,0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-2, 0), 0.35f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(3, 0), 0.45f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(3, 0), 0.8f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 1f, 0,0));
                anim_temp.attackKeyframe = 2;

        // The 0 and 1 copies repeat c_use's arrangement, with the swap on the 0 entry.
        animations.Add("c_use_attack0", new Animation(anim_temp, false, 1f));
        animations.Add("c_use_attack1", new Animation(anim_temp, false, 1f));
        animations["c_use_attack0"].swapItems0And1 = true;

                // anim_temp still refers to c_use_attack at this point, so this noItem1 copy is
                // taken from it directly, not from one of the numbered copies.
                anim_temp = new Animation(anim_temp, false, 1f);
                animations.Add("c_use_attack_noItem1", anim_temp);
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

                anim_temp = new Animation(animations["c_use_attack"], false, 1f);
                // The source is looked up by key here because anim_temp now points at
                // c_use_attack_noItem1.
                animations.Add("c_use_attack_noItem_wait5s", anim_temp);
                    // This appends a frame-0 keyframe with end time 6, five units after
                    // c_use_attack's own last keyframe at 1. It is the only timing change on this
                    // copy.
                    anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 6f, 0,0));
                    anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

                anim_temp = new Animation(animations["c_use_attack"], false, 1f);
                // attackKeyframe 1 moves the mark from the first frame-9 keyframe at 0.45 to the
                // second frame-8 keyframe at 0.35.
                animations.Add("c_use_attack_noItem_earlyAtkFrame", anim_temp);
                anim_temp.attackKeyframe = 1;
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

            // Index 0 and index 1 lose both offsets, and index 2 and index 3 lose only the
            // directional one. Their plain offsets and all of index 4's values were already (0, 0)
            // in c_use_attack, so all five keyframes end up with zero offsets.
            anim_temp = new Animation(animations["c_use_attack"], false, 1f);
            animations.Add("c_use_attack_noOffset", anim_temp);
                    // These first two keyframes are the only ones in c_use_attack with a non-zero
                    // plain offset, (0, -1).
                    anim_temp.keyframes[0].offset = Vector2.Zero;
                    anim_temp.keyframes[0].directionalOffset = Vector2.Zero;
                    anim_temp.keyframes[1].offset = Vector2.Zero;
                    anim_temp.keyframes[1].directionalOffset = Vector2.Zero;
                    // Index 2 and index 3 are the frame-9 keyframes with the +3 push; only their
                    // directional offset needed clearing.
                    anim_temp.keyframes[2].directionalOffset = Vector2.Zero;
                    anim_temp.keyframes[3].directionalOffset = Vector2.Zero;

        anim_temp = new Animation(true);
        // c_use_push matches c_use_attack except that the frame-9 push goes to +5 and starts at
        // 0.4 instead of 0.45.
        animations.Add("c_use_push", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-1, 0), 0.08f, 0,0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-1, 0), 0.35f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(5, 0), 0.4f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(5, 0), 0.8f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 1f, 0,0));
                anim_temp.attackKeyframe = 2;

        // The 0 copy swaps items, as in the other use variants.
        animations.Add("c_use_push0", new Animation(anim_temp, false, 1f));
        animations.Add("c_use_push1", new Animation(anim_temp, false, 1f));
        animations["c_use_push0"].swapItems0And1 = true;

                // anim_temp is still c_use_push here, so noItem1 is copied from the unsuffixed
                // entry.
                anim_temp = new Animation(anim_temp, false, 1f);
                animations.Add("c_use_push_noItem1", anim_temp);
                    anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

                anim_temp = new Animation(animations["c_use_push"], false, 1f);
                // This hold variant copies c_use_push by key and stretches its ending. In the
                // source, index 3 ends at 0.8 and index 4 at 1.
                animations.Add("c_use_push_hold_noItem1", anim_temp);
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0,9999), Vector2.Zero, 1.6f, 0, 0));
                    // The frame-9 hold at index 3 is extended from 0.8 to 1.4, and the final
                    // frame-0 keyframe at index 4 from 1 to 1.6.
                    anim_temp.keyframes[3].endTime = 1.4f;
                    anim_temp.keyframes[4].endTime = 1.6f;
                    // duration is set to 1.6, the new last end time and the same value as the
                    // item1 keyframe above, so when end times are stretched the duration must be
                    // raised with them.
                    anim_temp.duration = 1.6f;


        anim_temp = new Animation(true);
        // c_use_pushback mirrors c_use_push: it first leans by a directional +1, then moves to -6
        // on the frame-9 keyframes.
        animations.Add("c_use_pushback", anim_temp);
            anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1), new Vector2(1, 0), 0.08f, 0,0));
            anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1), new Vector2(1, 0), 0.35f, 0,0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-6, 0), 0.4f, 0,0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-6, 0), 0.8f, 0,0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(0, 0), 1f, 0,0));
            anim_temp.attackKeyframe = 2;

            // The 0 copy swaps items, as with c_use_push0.
            animations.Add("c_use_pushback0", new Animation(anim_temp, false, 1f));
            animations.Add("c_use_pushback1", new Animation(anim_temp, false, 1f));
            animations["c_use_pushback0"].swapItems0And1 = true;

                // anim_temp is still c_use_pushback here, so this copy inherits its pushback
                // offsets.
                anim_temp = new Animation(anim_temp, false, 1f);
                animations.Add("c_use_pushback_noItem1", anim_temp);
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

            anim_temp = new Animation(true);
            // c_use_pose_holdItem holds frame 8 until 9999. item1 is placed at (1, -5) with a
            // sixth argument of -90 for the same span.
            animations.Add("c_use_pose_holdItem", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0,0), Vector2.Zero, 9999, 0, 0));
                // Both tracks end at 9999, so the held item stays in place for as long as the pose
                // does.
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(1, -5), Vector2.Zero, 9999, 0, -90, false));
                animations.Add("c_use_pose_holdItem0", new Animation(anim_temp, false, 1f));
                    animations.Add("c_use_pose_holdItem1", new Animation(anim_temp, false, 1f));
                    // Here too the swap goes on the 0 entry.
                    animations["c_use_pose_holdItem0"].swapItems0And1 = true;

        anim_temp = new Animation(true);
        // c_use_attack_reelback stretches c_use_attack's pattern: frame 8 lasts until 0.65 and the
        // frame-9 keyframes shift to a directional -8 until 1.7, with the end at 1.9. No 0 or 1
        // copies are made of it.
        animations.Add("c_use_attack_reelback", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-2, 0), 0.18f, 0,0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1),       new Vector2(-2, 0), 0.65f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(-8, 0), 0.75f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(-8, 0), 1.7f, 0,0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 1.9f, 0,0));
                anim_temp.attackKeyframe = 2;

        anim_temp = new Animation(true);
        // c_crouch_up_cast lowers frame 11 by 1 until 0.35, then raises frame 8 by 1 from 0.4 to
        // 0.8, and ends on frame 0 at 1. attackKeyframe 2 marks the first raised frame-8 keyframe.
        animations.Add("c_crouch_up_cast", anim_temp);
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0,1),        new Vector2(0, 0), 0.08f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0,1),         new Vector2(0, 0), 0.35f,  0, 0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0,-1),       new Vector2(0, 0),  0.4f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0,-1),        new Vector2(0, 0), 0.8f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0,0),       new Vector2(0, 0),   1f,     0, 0));
                anim_temp.attackKeyframe = 2;

            anim_temp = new Animation(animations["c_crouch_up_cast"], false, 1f);
            // The noItem1 copy keeps the cast's timing; item1 is held at (0, 9999) until 1, the
            // same end time as the main track.
            animations.Add("c_crouch_up_cast_noItem1", anim_temp);
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0,9999), Vector2.Zero, 1f, 0, 0));


        anim_temp = new Animation(true);
        // c_crouch_forward_cast holds frame 11 at a directional -1, pushes frame 9 to +5 from 0.4
        // to 0.9, and ends at 1.1. attackKeyframe 2 marks the first push keyframe.
        animations.Add("c_crouch_forward_cast", anim_temp);
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1), new Vector2(-1, 0), 0.08f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1), new Vector2(-1, 0), 0.35f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(5, 0), 0.4f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(5, 0), 0.9f, 0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(0, 0), 1.1f, 0, 0));
            anim_temp.attackKeyframe = 2;

            anim_temp = new Animation(animations["c_crouch_forward_cast"], false, 1f);
            animations.Add("c_crouch_forward_cast_noItem1", anim_temp);
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0,9999), Vector2.Zero, 1f, 0, 0));


        // c_stomp_pose is built inline through the dictionary rather than through anim_temp. It is
        // a single frame-11 keyframe ending at 0.1, and that keyframe is marked.
        animations.Add("c_stomp_pose", new Animation(true));
        animations["c_stomp_pose"].addKeyframe(new Keyframe(11, new Vector2(0, 0),    Vector2.Zero, 0.1f, 0, 0));
        animations["c_stomp_pose"].attackKeyframe = 0;

        anim_temp = new Animation(true);
        // c_stomp rises by 1 on frame 3 until 0.35, drops to (0, 1) on frame 11 at 0.4, and
        // settles before frame 0 at 0.9. attackKeyframe 2 marks the drop.
        animations.Add("c_stomp", anim_temp);
            anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -1),        new Vector2(0, 0), 0.08f,   0, 0));
            anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, -1),        new Vector2(0, 0), 0.35f,   0, 0));
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),        new Vector2(0, 0), 0.4f,   0, 0));
            anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0),        new Vector2(0, 0), 0.7f,   0, 0));
            anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),         new Vector2(0, 0), 0.9f,   0, 0));
            anim_temp.attackKeyframe = 2;

            anim_temp = new Animation(animations["c_stomp"], false, 1f);
            // As with the other noItem1 entries, item1 sits at (0, 9999), here until 1.
            animations.Add("c_stomp_noItem1", anim_temp);
                anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0,9999), Vector2.Zero, 1f, 0, 0));

            anim_temp = new Animation(animations["c_stomp"], false, 1f);
            // The early variant moves the mark from the drop at 0.4 to the first keyframe, which
            // ends at 0.08.
            animations.Add("c_stomp_earlyAtkFrame", anim_temp);
                anim_temp.attackKeyframe = 0;

         anim_temp = new Animation(true);
         // c_stomp_onto_target pushes a directional (15, 0) on frame 3 until 0.35, then snaps back
         // to zero at 0.3501 on frame 11. The gap of 0.0001 makes the return effectively instant.
         animations.Add("c_stomp_onto_target", anim_temp);
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0), Vector2.Zero, 0.08f, 0, 0));
                // attackKeyframe 1 marks this keyframe, the end of the forward push, rather than
                // the landing.
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 0), new Vector2(15, 0), 0.35f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0), Vector2.Zero, 0.3501f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0), Vector2.Zero, 0.7f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.9f, 0, 0));
                anim_temp.attackKeyframe = 1;

         anim_temp = new Animation(true);
         // c_stomp_high climbs to -11 by 0.08 and -14 by 0.35, then lands on frame 11 at (0, 1) at
         // 0.4. attackKeyframe 3 marks that landing.
         animations.Add("c_stomp_high", anim_temp);
                anim_temp.addKeyframe(new Keyframe(3,  new Vector2(0, -1),      Vector2.Zero, 0.02f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3,  new Vector2(0, -11),     Vector2.Zero, 0.08f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3,  new Vector2(0, -14),     Vector2.Zero, 0.35f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 1),       Vector2.Zero, 0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(11, new Vector2(0, 0),       Vector2.Zero, 0.7f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),        Vector2.Zero, 0.9f, 0, 0));
                anim_temp.attackKeyframe = 3;

        anim_temp = new Animation(true);
        // c_aim holds frame 9 throughout while the directional offset goes 1, 1, -1 and 0 by 0.65.
        // attackKeyframe 2 marks the -1 recoil at 0.45.
        animations.Add("c_aim", anim_temp);
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(1, 0), 0.08f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(1, 0), 0.35f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(-1, 0), 0.45f, 0,0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0),        new Vector2(0, 0), 0.65f, 0,0));
                anim_temp.attackKeyframe = 2;
            // The item1 track ends at 0.55, before the main track's 0.65. It dips to (0, -2) at
            // 0.5, straddling the marked recoil keyframe.
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 0.35f, 0,0));
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, -2),        new Vector2(0, 0), 0.5f, 0,0));
            anim_temp.addKeyframe("item1", new Keyframe(0, new Vector2(0, 0),        new Vector2(0, 0), 0.55f, 0,0));

        // The swap goes on the 0 entry, as in the use family.
        animations.Add("c_aim0", new Animation(anim_temp, false, 1f));
        animations.Add("c_aim1", new Animation(anim_temp, false, 1f));
        animations["c_aim0"].swapItems0And1 = true;

            anim_temp = new Animation(true);
            // c_bash shows frame 6 and then frame 7, reaching about (6, 0.8) by 0.15. It holds
            // until 0.4 and returns to frame 0 at 0.6.
            animations.Add("c_bash", anim_temp);
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 0),    new Vector2(5.5f, 0.6f), 0.07f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0),    new Vector2(6f, 0.8f), 0.15f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0),    new Vector2(6f, 0.7f), 0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),    Vector2.Zero, 0.6f, 0, 0));
                // Index 1 is both the keyframe with jostleMult 2 and the marked keyframe set just
                // below.
                anim_temp.keyframes[1].jostleMult = 2;
                anim_temp.attackKeyframe = 1;

            // In the bash family, the 1 entry is the one that swaps items.
            animations.Add("c_bash0", new Animation(anim_temp, false, 1f));
            animations.Add("c_bash1", new Animation(anim_temp, false, 1f));
            animations["c_bash1"].swapItems0And1 = true;

            // c_bash_lunge is copied from the unsuffixed c_bash and pushes the first three
            // directional offsets out to about 14 or 15. c_bash reaches only 5.5 and 6.
            animations.Add("c_bash_lunge", new Animation(anim_temp, false, 1f));
            animations["c_bash_lunge"].keyframes[0].directionalOffset = new Vector2(14, 1);
            animations["c_bash_lunge"].keyframes[1].directionalOffset = new Vector2(15, 1);
            animations["c_bash_lunge"].keyframes[2].directionalOffset = new Vector2(15, 1);
            // These numbered copies take the already-edited c_bash_lunge, so both keep the larger
            // offsets, and the 1 entry swaps.
            animations.Add("c_bash_lunge0", new Animation(animations["c_bash_lunge"], false, 1f));
            animations.Add("c_bash_lunge1", new Animation(animations["c_bash_lunge"], false, 1f));
            animations["c_bash_lunge1"].swapItems0And1 = true;

            // c_bash_further sits between the two: it changes only the X parts, to 7.5, 8 and 8,
            // and leaves c_bash's Y values of 0.6, 0.8 and 0.7.
            animations.Add("c_bash_further", new Animation(anim_temp, false, 1f));
            // Only the X component is assigned, so the Y component that the copy brings stays as
            // it was.
            animations["c_bash_further"].keyframes[0].directionalOffset.X = 7.5f;
            animations["c_bash_further"].keyframes[1].directionalOffset.X = 8;
            animations["c_bash_further"].keyframes[2].directionalOffset.X = 8;

            //c_attack

                anim_temp = new Animation(true);
                // c_attack in order: frame 2 with jump_launch by 0.05, a wind-up on frame 5 raised
                // and pulled back to -6 until 0.32, then a thrust on frame 6 at (7, 1) by 0.4.
                // Frame 7 is held until 0.75, followed by recovery on frame 3 at 0.85 and frame 0
                // at 1.15.
                animations.Add("c_attack", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                // The launch keyframe is index 1; the noSound variants below rewrite fx at this
                // index.
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0),  Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.8f),   new Vector2(-6, 0),  0.15f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1f),   new Vector2(-6, 0),  0.32f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f),     new Vector2(7, 1),    0.4f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f),     new Vector2(7, 1),    0.45f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f),     new Vector2(7, 1),    0.75f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f),     new Vector2(6.5f, 0.55f),    0.85f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 1.15f, 0,0));
                // Index 5 is the frame-7 keyframe ending at 0.45, which is also the marked
                // keyframe. jostleMult 2 falls on the hit, and index 6, the held frame 7, gets 0.
                anim_temp.keyframes[5].jostleMult = 2;
                anim_temp.keyframes[6].jostleMult = 0;
                anim_temp.attackKeyframe = 5;

            // In this family the 1 entry is the one that swaps items.
            animations.Add("c_attack0", new Animation(anim_temp, false, 1f));
            animations.Add("c_attack1", new Animation(anim_temp, false, 1f));
            animations["c_attack1"].swapItems0And1 = true;

            // The two copies are edited in the same loop, with tempAnim1 indexed by tempAnim0's
            // count. This relies on both copies coming from the same source, c_attack.
            Animation tempAnim0 = new Animation(anim_temp, false, 1f);
            Animation tempAnim1 = new Animation(anim_temp, false, 1f);
            animations.Add("c_attack_faceE", tempAnim0);
            animations.Add("c_attack_faceW", tempAnim1);
            // Every keyframe gets facingRotOverride together with an offset of 0 for faceE or 180
            // for faceW.
            for (int i = 0; i < tempAnim0.keyframes.Count; i++)
            {
                tempAnim0.keyframes[i].facingRotOffset = 0;
                tempAnim0.keyframes[i].facingRotOverride = true;
                tempAnim1.keyframes[i].facingRotOffset = 180;
                tempAnim1.keyframes[i].facingRotOverride = true;
            }
            // The numbered facing entries copy the already-edited faceE and faceW animations, with
            // the swap on the 1 entry.
            animations.Add("c_attack_faceE0", new Animation(tempAnim0, false, 1f));
            animations.Add("c_attack_faceE1", new Animation(tempAnim0, false, 1f));
            animations["c_attack_faceE1"].swapItems0And1 = true;
            animations.Add("c_attack_faceW0", new Animation(tempAnim1, false, 1f));
            animations.Add("c_attack_faceW1", new Animation(tempAnim1, false, 1f));
            animations["c_attack_faceW1"].swapItems0And1 = true;


                // c_attack_noOffset keeps c_attack's frame sequence, but with every offset set to
                // zero. It has eight keyframes ending at 0.95 and no frame-3 recovery step.
                anim_temp = new Animation(true);
                animations.Add("c_attack_noOffset", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(2, Vector2.Zero,  Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                anim_temp.addKeyframe(new Keyframe(5, Vector2.Zero,   Vector2.Zero,  0.15f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(5, Vector2.Zero,   Vector2.Zero,  0.32f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(6, Vector2.Zero,     Vector2.Zero,    0.4f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(7, Vector2.Zero,     Vector2.Zero,    0.45f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(7, Vector2.Zero,     Vector2.Zero,    0.75f,   0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 0.95f, 0, 0));
                // mount frames
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0.25f), 0.15f, 0f, 0f, false));
                // The mount track is raised by a directional -0.25 at 0.15 and 0.4, then back to
                // zero at 0.75, when the held frame 7 ends in the main track.
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0.25f), 0.4f, 0f, 0f, false));
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0f), 0.75f, 0f, 0f, false));

                anim_temp.keyframes[5].jostleMult = 2;
                anim_temp.keyframes[6].jostleMult = 0;
                anim_temp.attackKeyframe = 5;

            animations.Add("c_attack_noOffset0", new Animation(anim_temp, false, 1f));
            animations.Add("c_attack_noOffset1", new Animation(anim_temp, false, 1f));
            animations["c_attack_noOffset1"].swapItems0And1 = true;

            // The noItem1 and noItem0 copies are taken from c_attack by key. Each hides one part
            // at (0, 9999) until 1 and leaves the swing unchanged.
            animations.Add("c_attack_noItem1", new Animation(animations["c_attack"], false, 1f));
                animations["c_attack_noItem1"].addKeyframe("item1", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));
            animations.Add("c_attack_noItem0", new Animation(animations["c_attack"], false, 1f));
                animations["c_attack_noItem0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 9999), Vector2.Zero, 1, 0, 0, false));

                // anim_temp still refers to c_attack_noOffset here, so the noSound copy comes from
                // it. Index 1 is its launch keyframe, previously carrying jump_launch.
                Animation tempAnim = new Animation(anim_temp, false, 1f);
                animations.Add("c_attack_noOffset_noSound", tempAnim);
                    tempAnim.keyframes[1].fx = "jump_launch_noSound";

                // These copy the already-built numbered noOffset entries rather than
                // c_attack_noOffset_noSound, so each applies the same fx rewrite to its own copy.
                animations.Add("c_attack_noOffset_noSound0", new Animation(animations["c_attack_noOffset0"], false, 1f));
                    animations["c_attack_noOffset_noSound0"].keyframes[1].fx = "jump_launch_noSound";
                animations.Add("c_attack_noOffset_noSound1", new Animation(animations["c_attack_noOffset1"], false, 1f));
                    animations["c_attack_noOffset_noSound1"].keyframes[1].fx = "jump_launch_noSound";

                    anim_temp = new Animation(true);
                    // c_attack_abruptEnd follows c_attack up to the thrust, but its frame-7 hold
                    // ends at 0.65 instead of 0.75. There is no final frame-0 keyframe.
                    animations.Add("c_attack_abruptEnd", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.8f), new Vector2(-6, 0), 0.15f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1f), new Vector2(-6, 0), 0.32f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(7, 1), 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(7, 1), 0.45f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(7, 1), 0.65f, 0, 0));
                    // The frame-3 recovery at 0.7 is the last of eight keyframes, so the animation
                    // stops there.
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(6.5f, 0.55f), 0.7f, 0, 0));
                    anim_temp.keyframes[5].jostleMult = 2;
                    anim_temp.keyframes[6].jostleMult = 0;
                    anim_temp.attackKeyframe = 5;

                // The 1 copy swaps, matching c_attack's numbering.
                animations.Add("c_attack_abruptEnd0", new Animation(anim_temp, false, 1f));
                animations.Add("c_attack_abruptEnd1", new Animation(anim_temp, false, 1f));
                animations["c_attack_abruptEnd1"].swapItems0And1 = true;

                // Same facing loop as for c_attack. Both copies come from c_attack_abruptEnd, so
                // tempAnim0's count is also valid for tempAnim1.
                tempAnim0 = new Animation(anim_temp, false, 1f);
                tempAnim1 = new Animation(anim_temp, false, 1f); 
                animations.Add("c_attack_abruptEnd_faceE", tempAnim0);
                animations.Add("c_attack_abruptEnd_faceW", tempAnim1);
                for (int i = 0; i < tempAnim0.keyframes.Count; i++)
                {
                    tempAnim0.keyframes[i].facingRotOffset = 0;
                    tempAnim0.keyframes[i].facingRotOverride = true;
                    tempAnim1.keyframes[i].facingRotOffset = 180;
                    tempAnim1.keyframes[i].facingRotOverride = true;
                }
                animations.Add("c_attack_abruptEnd_faceE0", new Animation(tempAnim0, false, 1f));
                animations.Add("c_attack_abruptEnd_faceE1", new Animation(tempAnim0, false, 1f));
                animations["c_attack_abruptEnd_faceE1"].swapItems0And1 = true;
                animations.Add("c_attack_abruptEnd_faceW0", new Animation(tempAnim1, false, 1f));
                animations.Add("c_attack_abruptEnd_faceW1", new Animation(tempAnim1, false, 1f));
                animations["c_attack_abruptEnd_faceW1"].swapItems0And1 = true;

            // c_attack_twice copies c_attack_noOffset with 2 as the third argument. It then
            // appends a second swing whose times continue from 0.465 to 1.4.
            tempAnim = new Animation(animations["c_attack_noOffset"], false, 2f);
            animations.Add("c_attack_twice", tempAnim);
            // c_attack_noOffset's eight main keyframes occupy indices 0 to 7, so the appended
            // keyframes start at index 8. The indices 12 and 13 below, and the loop start of 8 in
            // the flip variant, depend on this.
            tempAnim.addKeyframe(new Keyframe(2, 0.465f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(2, Vector2.Zero, Vector2.Zero, 0.5f, 0, 0, false, 0, false, "jump_launch"));
            tempAnim.addKeyframe(new Keyframe(5, Vector2.Zero, Vector2.Zero, 0.6f, 0, 0, false, 0, false));
            tempAnim.addKeyframe(new Keyframe(5, Vector2.Zero, Vector2.Zero, 0.77f, 0, 0, false, 0, false));
            tempAnim.addKeyframe(new Keyframe(6, Vector2.Zero, Vector2.Zero, 0.85f, 0, 0, false, 0, false));
            tempAnim.addKeyframe(new Keyframe(7, Vector2.Zero, Vector2.Zero, 0.9f, 0, 0, false, 0, false));
            tempAnim.addKeyframe(new Keyframe(7, Vector2.Zero, Vector2.Zero, 1.2f, 0, 0, false, 0, false));
            tempAnim.addKeyframe(new Keyframe(0, 1.4f, 0, 0));
            // Index 12 is the appended frame-6 keyframe ending at 0.85, and index 13 is the
            // frame-7 keyframe ending at 0.9.
            tempAnim.keyframes[12].jostleMult = 2;
            tempAnim.keyframes[13].jostleMult = 0;
            // attackKeyframe stays at 5, which marks the first swing's frame-7 keyframe at 0.45.
            tempAnim.attackKeyframe = 5;

            // The 1 copy swaps, as in the other attack entries.
            animations.Add("c_attack_twice0", new Animation(tempAnim, false, 1f));
            animations.Add("c_attack_twice1", new Animation(tempAnim, false, 1f));
            animations["c_attack_twice1"].swapItems0And1 = true;

            // The flip variant copies c_attack_twice and adds a facing offset of 180 from index 8
            // onward. Only the second swing and anything after it is turned; facingRotOverride is
            // not set here.
            Animation tempAnim2 = new Animation(tempAnim, false, 1f);
            animations.Add("c_attack_twice_flip", tempAnim2);
            for (int i = 8; i < tempAnim2.keyframes.Count; i++)
                tempAnim2.keyframes[i].facingRotOffset = 180;




            //c_attack_walk_windup
            tempAnim = new Animation(true);
            // c_attack_walk_windup winds up on frame 3 instead of frame 5, with only a directional
            // -1. It sits lower through the thrust, at offsets of 3.5 to 4. The hit at index 5
            // gets jostleMult 1, not 2.
            animations.Add("c_attack_walk_windup", tempAnim);
            tempAnim.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
            tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, -1.8f), new Vector2(-1, 0), 0.15f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, -2f), new Vector2(-1, 0), 0.28f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 3.5f), new Vector2(7, 1), 0.35f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 3.5f), new Vector2(7, 1), 0.4f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 4f), new Vector2(7, 1), 0.7f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, 3.5f), new Vector2(6.5f, 0.5f), 0.85f, 0, 0));
            tempAnim.addKeyframe(new Keyframe(0, 1.15f, 0, 0));
            // Both jostle settings and the mark still refer to indices 5 and 6, the same positions
            // as in c_attack.
            tempAnim.keyframes[5].jostleMult = 1;
            tempAnim.keyframes[6].jostleMult = 0;
            tempAnim.attackKeyframe = 5;

            animations.Add("c_attack_walk_windup0", new Animation(tempAnim, false, 1f));
            animations.Add("c_attack_walk_windup1", new Animation(tempAnim, false, 1f));
                animations["c_attack_walk_windup1"].swapItems0And1 = true;


                tempAnim = new Animation(true);
                // c_attack_low scales c_attack down: the wind-up pulls back to -4 and is raised
                // less, and the thrust reaches (5, 1) instead of (7, 1). The timing is unchanged.
                animations.Add("c_attack_low", tempAnim);
                tempAnim.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -0.8f), new Vector2(-4, 0), 0.15f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -0.2f), new Vector2(-4, 0), 0.32f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(5, 1), 0.4f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(5, 1), 0.45f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(5, 1), 0.75f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(4.5f, 0.55f), 0.85f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(0, 1.15f, 0, 0));
                tempAnim.keyframes[5].jostleMult = 2;
                tempAnim.keyframes[6].jostleMult = 0;
                tempAnim.attackKeyframe = 5;

            animations.Add("c_attack_low0", new Animation(tempAnim, false, 1f));
            animations.Add("c_attack_low1", new Animation(tempAnim, false, 1f));
            animations["c_attack_low1"].swapItems0And1 = true;
            // c_attack_low_noItem0 is a copy of c_attack_low.
            animations.Add("c_attack_low_noItem0", new Animation(tempAnim, false, 1f));
                // This hide keyframe uses (0, 99999) and ends at 0.9, where the other noItem
                // entries use (0, 9999) and 1.
                animations["c_attack_low_noItem0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 99999), Vector2.Zero, 0.9f, 0, 0, false));


                tempAnim = new Animation(true);
                // c_attack_high has no directional offsets. It rises to -16.8 and then -17.5
                // through the wind-up until 0.42, then comes down to (0, 0.5) on frame 6 at 0.54.
                // It ends on frame 0 at 1.25.
                animations.Add("c_attack_high", tempAnim);
                tempAnim.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -16.8f), new Vector2(0, 0), 0.15f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -17.5f), new Vector2(0, 0), 0.42f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 0.5f), new Vector2(0, 0), 0.54f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 0.5f), new Vector2(0, 0), 0.55f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 1), new Vector2(0, 0), 0.85f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, 0.5f), new Vector2(0, 0), 0.95f, 0, 0));
                tempAnim.addKeyframe(new Keyframe(0, 1.25f, 0, 0));
                tempAnim.keyframes[5].jostleMult = 2;
                tempAnim.keyframes[6].jostleMult = 0;
                tempAnim.attackKeyframe = 5;

        tempAnim = new Animation(true);
        // c_attack_high_lunge repeats every keyframe of c_attack_high in full rather than copying
        // it, then adds the edits below.
        animations.Add("c_attack_high_lunge", tempAnim);
        tempAnim.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
        tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -16.8f), new Vector2(0, 0), 0.15f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, -17.5f), new Vector2(0, 0), 0.42f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 0.5f), new Vector2(0, 0), 0.54f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 0.5f), new Vector2(0, 0), 0.55f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 1), new Vector2(0, 0), 0.85f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(3, new Vector2(0, 0.5f), new Vector2(0, 0), 0.95f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(0, 1.25f, 0, 0));
        tempAnim.keyframes[5].jostleMult = 2;
        tempAnim.keyframes[6].jostleMult = 0;
        tempAnim.attackKeyframe = 5;
        // interruptibleByDamage is set to false on this entry alone in this file.
        tempAnim.interruptibleByDamage = false;
        // Indices 4 to 7 are the frame-6, frame-7, frame-7 and frame-3 keyframes from the thrust
        // to the recovery. They get (15, 1), with (13, 0.5) on the recovery.
        tempAnim.keyframes[4].directionalOffset = new Vector2(15, 1);
        tempAnim.keyframes[5].directionalOffset = new Vector2(15, 1);
        tempAnim.keyframes[6].directionalOffset = new Vector2(15, 1);
        tempAnim.keyframes[7].directionalOffset = new Vector2(13, 0.5f);
        animations.Add("c_attack_high_lunge0", new Animation(tempAnim, false, 1f));
        animations.Add("c_attack_high_lunge1", new Animation(tempAnim, false, 1f));
        animations["c_attack_high_lunge1"].swapItems0And1 = true;

        // c_attack_lunge applies the same four directional overrides to a copy of c_attack. In
        // c_attack, indices 4 to 7 are likewise the thrust, the hit, the hold and the recovery.
        animations.Add("c_attack_lunge", new Animation(animations["c_attack"], false, 1f));
        // These replace (7, 1) and (6.5, 0.55), roughly doubling the reach on the thrust, hit,
        // hold and recovery.
        animations["c_attack_lunge"].keyframes[4].directionalOffset = new Vector2(15, 1);
        animations["c_attack_lunge"].keyframes[5].directionalOffset = new Vector2(15, 1);
        animations["c_attack_lunge"].keyframes[6].directionalOffset = new Vector2(15, 1);
        animations["c_attack_lunge"].keyframes[7].directionalOffset = new Vector2(13, 0.5f);
        animations.Add("c_attack_lunge0", new Animation(animations["c_attack_lunge"], false, 1f));
        animations.Add("c_attack_lunge1", new Animation(animations["c_attack_lunge"], false, 1f));
        animations["c_attack_lunge1"].swapItems0And1 = true;


                anim_temp = new Animation(true);
                // c_attack_warp follows c_attack up to the thrust at (7, 1) by 0.4, then adds a
                // stretch with very large directional X values before returning. It ends at 1.25.
                animations.Add("c_attack_warp", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0,false, "jump_launch"));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.8f), new Vector2(-6, 0), 0.15f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1f), new Vector2(-6, 0), 0.32f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(7, 1), 0.4f, 0, 0));
                // Index 5, the marked keyframe, and index 6 use a directional X of 9197 until
                // 0.75. Index 7 flips it to -9197 until 0.9. From index 8 the offset is back at
                // (7, 1).
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(9197, 1), 0.45f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(9197, 1), 0.75f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(-9197, 1), 0.9f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(7, 1), 1f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(7, 1), 1.05f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(6.5f, 0.55f), 1.15f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 1.25f, 0, 0));
                anim_temp.keyframes[5].jostleMult = 2;
                anim_temp.keyframes[6].jostleMult = 0;
                // Index 5 ends at 0.45 and carries jostleMult 2, as in c_attack.
                anim_temp.attackKeyframe = 5;

            // This copies c_attack_warp, still held in anim_temp, and adds one more keyframe.
            anim_temp = new Animation(anim_temp, false, 1f);
            animations.Add("c_attack_warp_delay", anim_temp);
            // The appended frame-0 keyframe ends at 2.4, after the source's last keyframe at 1.25.
            anim_temp.addKeyframe(new Keyframe(0, 2.4f, 0, 0));

                anim_temp = new Animation(true);
                // c_attack_backToIdle keeps c_attack's frames up to frame 7 at 0.45, but with zero
                // offsets. It then returns to frame 0 at 0.5 and holds frame 0 until 0.95.
                animations.Add("c_attack_backToIdle", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0), Vector2.Zero, 0.15f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0), Vector2.Zero, 0.32f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0), Vector2.Zero, 0.45f, 0, 0));
                // Index 6 is already a frame-0 keyframe, so the jostleMult of 0 set below falls on
                // the return to idle rather than on a held attack frame.
                anim_temp.addKeyframe(new Keyframe(0, Vector2.Zero,    Vector2.Zero, 0.5f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, 0.95f, 0, 0));
                // mount frames
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0.25f), 0.15f, 0f, 0f, false));
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0.25f), 0.4f, 0f, 0f, false));
                anim_temp.addKeyframe("mount", new Keyframe(0, Vector2.Zero, new Vector2(0, -0f), 0.75f, 0f, 0f, false));

                // As in c_attack_noOffset, the mount track rises to -0.25 until 0.4 and returns to
                // zero at 0.75.
                anim_temp.keyframes[5].jostleMult = 2;
                anim_temp.keyframes[6].jostleMult = 0;
                anim_temp.attackKeyframe = 5;

                anim_temp = new Animation(true);
                // c_attack_part1 and c_attack_part2 split a swing into two entries. Every keyframe
                // in both has 90000 as its eighth argument.
                animations.Add("c_attack_part1", anim_temp);
                anim_temp.addKeyframe(new Keyframe(2, Vector2.Zero, Vector2.Zero, 0.015f, 0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 90000, false, "jump_launch"));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -0.8f), new Vector2(0, 0), 0.15f, 0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.5f), new Vector2(0, 0), 0.42f, 0, 0, false, 90000));
                // The last keyframe holds frame 5 until 999.9, so part1 ends in the wind-up pose.
                // It sets no attackKeyframe.
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0), new Vector2(0, 0), 999.9f, 0, 0, false, 90000));
                
                anim_temp = new Animation(true);
                // part2 starts directly on the frame-6 thrust at 0.08 and holds frame 7 until 0.8.
                animations.Add("c_attack_part2", anim_temp);
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 0.5f),    new Vector2(0, 0), 0.08f,    0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0.5f),    new Vector2(0, 0), 0.09f,   0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 1),    new Vector2(0, 0), 0.4f,    0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0.5f),    new Vector2(0, 0), 0.5f,    0, 0, false, 90000));
                anim_temp.addKeyframe(new Keyframe(7, Vector2.Zero,    Vector2.Zero, 0.8f,    0, 0, false, 90000));
                anim_temp.keyframes[0].jostleMult = 2;
                anim_temp.keyframes[1].jostleMult = 0;
                // Index 0 is the frame-6 keyframe, which also gets jostleMult 2, so in this entry
                // the mark and the hit fall on the first keyframe.
                anim_temp.attackKeyframe = 0;


                //c_spear
                anim_temp = new Animation(true);
                // c_spear is c_attack's swing with a pullback of -4 and a thrust of (8, 1). The
                // base adds item0 keyframes only up to 0.32; each direction copy below appends the
                // rest of the item0 track.
                animations.Add("c_spear", anim_temp);

                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.8f), new Vector2(-4, 0), 0.15f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1f), new Vector2(-4, 0), 0.32f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(8, 1), 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(8, 1), 0.45f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(8, 1), 0.75f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(7.5f, 0.55f), 0.85f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(0, 1.15f, 0, 0));
                    anim_temp.keyframes[5].jostleMult = 2;
                    anim_temp.keyframes[6].jostleMult = 0;
                    anim_temp.attackKeyframe = 5;
                    // item0 stays at (0, 0) until 0.05, then moves to (0, 6) with a sixth argument
                    // of 180 until 0.32, the end of the wind-up.
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false));
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 6), Vector2.Zero, 0.32f, 0, 180, false));
                // The direction suffix and the item0 sixth argument differ by 90: c_spear0 uses
                // 90, 90 uses 180, 180 uses 270, and 270 wraps to 0. Each ends with a reset
                // keyframe at 0.8.
                animations.Add("c_spear0", new Animation(anim_temp, false, 1f));
                animations["c_spear0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.4f, 0, 90, false));
                // The (2, 0) nudge on item0 ends at 0.45, the same end time as the marked main
                // keyframe at index 5.
                animations["c_spear0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), new Vector2(2, 0), 0.45f, 0, 90, false));
                animations["c_spear0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.75f, 0, 90, false));
                animations["c_spear0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                // The name c_spearA_B means item swap A and direction B. The 1_ copy is the one
                // that swaps.
                animations.Add("c_spear0_0", new Animation(animations["c_spear0"], false, 1f));
                animations.Add("c_spear1_0", new Animation(animations["c_spear0"], false, 1f));
                animations["c_spear1_0"].swapItems0And1 = true;
                // c_spear90 holds item0 at (0, 1) and passes three extra arguments (false, 0,
                // true) on its first three item0 keyframes. The other directions do not pass them.
                animations.Add("c_spear90", new Animation(anim_temp, false, 1f));
                // These item0 keyframes end at 0.4, 0.45 and 0.75, the same times as the main
                // track's thrust, hit and hold.
                animations["c_spear90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), Vector2.Zero, 0.4f, 0, 180, false, 0, true));
                animations["c_spear90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), new Vector2(2, 0), 0.45f, 0, 180, false, 0, true));
                animations["c_spear90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), Vector2.Zero, 0.75f, 0, 180, false, 0, true));
                animations["c_spear90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear0_90", new Animation(animations["c_spear90"], false, 1f));
                animations.Add("c_spear1_90", new Animation(animations["c_spear90"], false, 1f));
                animations["c_spear1_90"].swapItems0And1 = true;

                // For 180, item0 goes to (0, -3) with a sixth argument of 270.
                animations.Add("c_spear180", new Animation(anim_temp, false, 1f));
                animations["c_spear180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.4f, 0, 270, false));
                animations["c_spear180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), new Vector2(2, 0), 0.45f, 0, 270, false));
                animations["c_spear180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.75f, 0, 270, false));
                animations["c_spear180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear0_180", new Animation(animations["c_spear180"], false, 1f));
                animations.Add("c_spear1_180", new Animation(animations["c_spear180"], false, 1f));
                animations["c_spear1_180"].swapItems0And1 = true;

                // For 270, item0 goes to (0, -6) with a sixth argument of 0.
                animations.Add("c_spear270", new Animation(anim_temp, false, 1f));
                animations["c_spear270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.4f, 0, 0, false));
                animations["c_spear270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), new Vector2(2, 0), 0.45f, 0, 0, false));
                animations["c_spear270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.75f, 0, 0, false));
                animations["c_spear270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                // The _0 and _1 copies again swap on the 1 entry.
                animations.Add("c_spear0_270", new Animation(animations["c_spear270"], false, 1f));
                animations.Add("c_spear1_270", new Animation(animations["c_spear270"], false, 1f));
                animations["c_spear1_270"].swapItems0And1 = true;


                //c_spear_short
                anim_temp = new Animation(true);
                // c_spear_short has exactly the same main track and base item0 keyframes as
                // c_spear. Only the direction tracks below differ.
                animations.Add("c_spear_short", anim_temp);

                anim_temp.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1.8f), new Vector2(-4, 0), 0.15f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, -1f), new Vector2(-4, 0), 0.32f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(8, 1), 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(8, 1), 0.45f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(8, 1), 0.75f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(7.5f, 0.55f), 0.85f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(0, 1.15f, 0, 0));
                    anim_temp.keyframes[5].jostleMult = 2;
                    anim_temp.keyframes[6].jostleMult = 0;
                    anim_temp.attackKeyframe = 5;
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false));
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 6), Vector2.Zero, 0.32f, 0, 180, false));
                // Direction 0 moves item0 to (-4, -3), 4 further left than c_spear0's (0, -3).
                animations.Add("c_spear_short0", new Animation(anim_temp, false, 1f));
                animations["c_spear_short0"].addKeyframe("item0", new Keyframe(0, new Vector2(-4, -3), Vector2.Zero, 0.4f, 0, 90, false));
                animations["c_spear_short0"].addKeyframe("item0", new Keyframe(0, new Vector2(-4, -3), new Vector2(2, 0), 0.45f, 0, 90, false));
                animations["c_spear_short0"].addKeyframe("item0", new Keyframe(0, new Vector2(-4, -3), Vector2.Zero, 0.75f, 0, 90, false));
                animations["c_spear_short0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear_short0_0", new Animation(animations["c_spear_short0"], false, 1f));
                animations.Add("c_spear_short1_0", new Animation(animations["c_spear_short0"], false, 1f));
                animations["c_spear_short1_0"].swapItems0And1 = true;
                // Direction 90 holds item0 at (0, -6) with the extra true arguments, where
                // c_spear90 uses (0, 1).
                animations.Add("c_spear_short90", new Animation(anim_temp, false, 1f));
                animations["c_spear_short90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.4f, 0, 180, false, 0, true));
                animations["c_spear_short90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), new Vector2(2, 0), 0.45f, 0, 180, false, 0, true));
                animations["c_spear_short90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.75f, 0, 180, false, 0, true));
                animations["c_spear_short90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear_short0_90", new Animation(animations["c_spear_short90"], false, 1f));
                animations.Add("c_spear_short1_90", new Animation(animations["c_spear_short90"], false, 1f));
                animations["c_spear_short1_90"].swapItems0And1 = true;

                // Direction 180 moves item0 to (4, -3), mirroring direction 0's X shift of -4.
                animations.Add("c_spear_short180", new Animation(anim_temp, false, 1f));
                animations["c_spear_short180"].addKeyframe("item0", new Keyframe(0, new Vector2(4, -3), Vector2.Zero, 0.4f, 0, 270, false));
                animations["c_spear_short180"].addKeyframe("item0", new Keyframe(0, new Vector2(4, -3), new Vector2(2, 0), 0.45f, 0, 270, false));
                animations["c_spear_short180"].addKeyframe("item0", new Keyframe(0, new Vector2(4, -3), Vector2.Zero, 0.75f, 0, 270, false));
                animations["c_spear_short180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear_short0_180", new Animation(animations["c_spear_short180"], false, 1f));
                animations.Add("c_spear_short1_180", new Animation(animations["c_spear_short180"], false, 1f));
                animations["c_spear_short1_180"].swapItems0And1 = true;

                // Direction 270 holds item0 at (0, -1), where c_spear270 uses (0, -6).
                animations.Add("c_spear_short270", new Animation(anim_temp, false, 1f));
                animations["c_spear_short270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -1), Vector2.Zero, 0.4f, 0, 0, false));
                animations["c_spear_short270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -1), new Vector2(2, 0), 0.45f, 0, 0, false));
                animations["c_spear_short270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -1), Vector2.Zero, 0.75f, 0, 0, false));
                animations["c_spear_short270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.8f, 0, 0, false));
                animations.Add("c_spear_short0_270", new Animation(animations["c_spear_short270"], false, 1f));
                animations.Add("c_spear_short1_270", new Animation(animations["c_spear_short270"], false, 1f));
                animations["c_spear_short1_270"].swapItems0And1 = true;

                
                //c_spear_instantStab
                anim_temp = new Animation(true);
                // c_spear_instantStab skips the wind-up and starts on the frame-6 thrust at 0.01.
                // The hit on frame 7 ends at 0.05, the hold at 0.35 and the recovery at 0.45,
                // followed by a long frame-0 keyframe until 1.15.
                animations.Add("c_spear_instantStab", anim_temp);
                
                    // These are c_spear's thrust-to-idle keyframes, with the thrust moved from 0.4
                    // to 0.01.
                    anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 2.5f), new Vector2(8, 1), 0.01f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 2.5f), new Vector2(8, 1), 0.05f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 3f), new Vector2(8, 1), 0.35f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, new Vector2(0, 2.5f), new Vector2(7.5f, 0.55f), 0.45f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(0, 1.15f, 0, 0));
                    anim_temp.keyframes[1].jostleMult = 2;
                    anim_temp.keyframes[2].jostleMult = 0;
                    // Index 1 is the frame-7 hit ending at 0.05, the keyframe that also gets
                    // jostleMult 2.
                    anim_temp.attackKeyframe = 1;
                    // The base item0 keyframes are compressed to 0.01 and 0.02, so the item
                    // reaches its 180 position almost immediately.
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.01f, 0, 0, false));
                    anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 6), Vector2.Zero, 0.02f, 0, 180, false));
                // The direction tracks reuse c_spear's offsets and sixth arguments (90, 180, 270,
                // 0), with times moved to 0.01, 0.05, 0.35 and 0.4.
                animations.Add("c_spear_instantStab0", new Animation(anim_temp, false, 1f));
                    animations["c_spear_instantStab0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.01f, 0, 90, false));
                    animations["c_spear_instantStab0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), new Vector2(2, 0), 0.05f, 0, 90, false));
                    animations["c_spear_instantStab0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.35f, 0, 90, false));
                    animations["c_spear_instantStab0"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0, false));
                animations.Add("c_spear_instantStab0_0", new Animation(animations["c_spear_instantStab0"], false, 1f));
                animations.Add("c_spear_instantStab1_0", new Animation(animations["c_spear_instantStab0"], false, 1f));
                animations["c_spear_instantStab1_0"].swapItems0And1 = true;
                
                // As with c_spear90, only the 90 track passes the extra (false, 0, true)
                // arguments.
                animations.Add("c_spear_instantStab90", new Animation(anim_temp, false, 1f));
                    animations["c_spear_instantStab90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), Vector2.Zero, 0.01f, 0, 180, false, 0, true));
                    animations["c_spear_instantStab90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), new Vector2(2, 0), 0.05f, 0, 180, false, 0, true));
                    animations["c_spear_instantStab90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 1), Vector2.Zero, 0.35f, 0, 180, false, 0, true));
                    animations["c_spear_instantStab90"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0, false));
                animations.Add("c_spear_instantStab0_90", new Animation(animations["c_spear_instantStab90"], false, 1f));
                animations.Add("c_spear_instantStab1_90", new Animation(animations["c_spear_instantStab90"], false, 1f));
                animations["c_spear_instantStab1_90"].swapItems0And1 = true;
                
                    animations.Add("c_spear_instantStab180", new Animation(anim_temp, false, 1f));
                    animations["c_spear_instantStab180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.01f, 0, 270, false));
                    animations["c_spear_instantStab180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), new Vector2(2, 0), 0.05f, 0, 270, false));
                    animations["c_spear_instantStab180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -3), Vector2.Zero, 0.35f, 0, 270, false));
                    animations["c_spear_instantStab180"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0, false));
                    animations.Add("c_spear_instantStab0_180", new Animation(animations["c_spear_instantStab180"], false, 1f));
                    animations.Add("c_spear_instantStab1_180", new Animation(animations["c_spear_instantStab180"], false, 1f));
                    animations["c_spear_instantStab1_180"].swapItems0And1 = true;
                
                    animations.Add("c_spear_instantStab270", new Animation(anim_temp, false, 1f));
                    animations["c_spear_instantStab270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.01f, 0, 0, false));
                    animations["c_spear_instantStab270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), new Vector2(2, 0), 0.05f, 0, 0, false));
                    animations["c_spear_instantStab270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, -6), Vector2.Zero, 0.35f, 0, 0, false));
                    animations["c_spear_instantStab270"].addKeyframe("item0", new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0, false));
                    animations.Add("c_spear_instantStab0_270", new Animation(animations["c_spear_instantStab270"], false, 1f));
                    animations.Add("c_spear_instantStab1_270", new Animation(animations["c_spear_instantStab270"], false, 1f));
                    animations["c_spear_instantStab1_270"].swapItems0And1 = true;

        tempAnim = new Animation(true);
        // c_attack_noOffset_anmyra has zero offsets throughout and two strikes. The first is frame
        // 6 then frame 7 at 0.4 to 0.45; frames 14 and 15 follow until 0.6; the second strike on
        // frames 6 and 7 lasts from 0.65 to 0.7.
        animations.Add("c_attack_noOffset_anmyra", tempAnim);
        tempAnim.addKeyframe(new Keyframe(2, 0.015f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(2, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, 0), Vector2.Zero, 0.15f, 0, 0));
        // Here jump_launch sits on index 3 at the end of the wind-up at 0.32, not on index 1 as in
        // c_attack.
        tempAnim.addKeyframe(new Keyframe(5, new Vector2(0, 0), Vector2.Zero, 0.32f, 0, 0, false, 0, false, "jump_launch"));
        tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0, false, 0, false, "tinyShakeHoriz"));
        tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 0), Vector2.Zero, 0.45f, 0, 0));
        // Frames 14 and 15 fill the gap between the two strikes.
        tempAnim.addKeyframe(new Keyframe(14, new Vector2(0, 0), Vector2.Zero, 0.55f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(15, new Vector2(0, 0), Vector2.Zero, 0.6f, 0, 0));
        // The second strike repeats the launch and tinyShakeHoriz effects on frames 6 and 7.
        tempAnim.addKeyframe(new Keyframe(6, new Vector2(0, 0), Vector2.Zero, 0.65f, 0, 0, false, 0, false, "jump_launch"));
        tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 0), Vector2.Zero, 0.7f, 0, 0, false, 0, false, "tinyShakeHoriz"));
        tempAnim.addKeyframe(new Keyframe(7, new Vector2(0, 0), Vector2.Zero, 1f, 0, 0));
        tempAnim.addKeyframe(new Keyframe(0, 1.05f, 0, 0));
        // Each strike gets jostleMult 2 on its frame-7 keyframe (indices 5 and 8) and 0 on the
        // keyframe after it (indices 6 and 9).
        tempAnim.keyframes[5].jostleMult = 2;
        tempAnim.keyframes[6].jostleMult = 0;
        tempAnim.keyframes[8].jostleMult = 2;
        tempAnim.keyframes[9].jostleMult = 0;
        // Only the first strike's frame-7 keyframe is marked.
        tempAnim.attackKeyframe = 5;

                    //c_jump_anmyra
        anim_temp = new Animation(true);
        // c_jump_anmyra crouches on frame 5 at (0, 2) until 0.2, launches on frame 16 at 0.3, and
        // holds frame 25 from 0.35 to 1.0. It then passes through frame 17 and lands on frame 5 at
        // (0, 2) at 1.1, holding until 1.4.
        animations.Add("c_jump_anmyra", anim_temp);
        anim_temp.addKeyframe(new Keyframe(5, 0.015f, 0, 0));
        anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 2), Vector2.Zero, 0.2f, 0, 0));
        anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0), Vector2.Zero, 0.25f, 0, 0));
        // No keyframe raises the Y offset, so the whole jump is shown through frames 16, 25 and 17
        // alone.
        anim_temp.addKeyframe(new Keyframe(16, new Vector2(0, 0), Vector2.Zero, 0.3f, 0, 0, false, 0, false, "jump_launch"));
        anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 0.35f, 0, 0));
        anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 1f, 0, 0));
        anim_temp.addKeyframe(new Keyframe(17, new Vector2(0, 0), Vector2.Zero, 1.05f, 0, 0));
        anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 2), Vector2.Zero, 1.1f, 0, 0, false, 0, false, "jump_impact_soft"));
        anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 2), Vector2.Zero, 1.4f, 0, 0, false, 0, false));
        // Index 6 is the frame-17 keyframe ending at 1.05, just before the landing.
        anim_temp.attackKeyframe = 6;

                    anim_temp = new Animation(true);
                    // The quick version drops the crouch. It launches at 0.05, holds frame 25
                    // until 0.35, and lands at 0.45. attackKeyframe 4 again marks the frame-17
                    // keyframe.
                    animations.Add("c_jump_anmyra_quick", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(5, 0.01f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(16, new Vector2(0, 0), Vector2.Zero, 0.05f, 0, 0, false, 0, false, "jump_launch"));
                    anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 0.1f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 0.35f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(17, new Vector2(0, 0), Vector2.Zero, 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 2), Vector2.Zero, 0.45f, 0, 0, false, 0, false, "jump_impact_soft"));
                    anim_temp.attackKeyframe = 4;





                //c_spell_anmyra
                anim_temp = new Animation(true);
                // c_spell_anmyra leans on frame 5 at a directional -2 until 0.5, passes through
                // frame 8, and pushes frame 9 to +2 from 0.65 to 0.8. attackKeyframe 3 marks the
                // first frame-9 keyframe.
                animations.Add("c_spell_anmyra", anim_temp);
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 1), new Vector2(-2, 0), 0.08f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 1), new Vector2(-2, 0), 0.5f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, 1), new Vector2(-2, 0), 0.55f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(2, 0), 0.65f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(2, 0), 0.8f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(0, 0), 1f, 0, 0));
                anim_temp.attackKeyframe = 3;

                anim_temp = new Animation(true);
                // c_die_anmyra holds frame 18 until 0.6 with jostleMult 3 on the first keyframe.
                // It falls through frames 19 and 20 and lands on frame 12 at 1.0, which it holds
                // until 2.9.
                animations.Add("c_die_anmyra", anim_temp);
                anim_temp.addKeyframe(new Keyframe(18, new Vector2(0, 0), Vector2.Zero, 0.15f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(18, new Vector2(0, 0), Vector2.Zero, 0.6f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(19, new Vector2(0, 0), Vector2.Zero, 0.7f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(20, new Vector2(0, 0), Vector2.Zero, 0.9f, 0, 0, false, 0, false));
                // The landing keyframe carries the jump_impact_cloth2 effect.
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 1f, 0, 0, false, 0, false, "jump_impact_cloth2"));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 2.89f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 2.9f, 0, 0, false, 0, false));
                // From 2.9 the frame alternates between 25 and 12 every 0.03 until 3.23.
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 2.93f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 2.96f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 2.99f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.02f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.05f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.08f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.11f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.14f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.17f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.2f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.23f, 0, 0));
                // After 3.23 the spacing narrows to 0.02, so the alternation speeds up until it
                // ends on frame 12 at 3.33.
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.25f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.27f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.29f, 0, 0, false, 0, false));
                anim_temp.addKeyframe(new Keyframe(25, new Vector2(0, 0), Vector2.Zero, 3.31f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 3.33f, 0, 0, false, 0, false));
                anim_temp.keyframes[0].jostleMult = 3;
                // Index 22 is the last of the 23 keyframes, the final frame 12 at 3.33.
                anim_temp.attackKeyframe = 22;

                anim_temp = new Animation(true);
                // c_margol_firebreath holds frame 8 until 0.65, moves to a directional -8, and
                // then alternates frames 9 and 23 every 0.05 from 0.75 to 1.5. It holds frame 9
                // until 1.7 and ends on frame 0 at 1.9.
                animations.Add("c_margol_firebreath", anim_temp);
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1), new Vector2(-2, 0), 0.18f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(8, new Vector2(0, -1), new Vector2(-2, 0), 0.65f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 0.75f, 0, 0));
                // Frame 23 appears every other keyframe from 0.8 to 1.5, always at the same -8
                // offset as the frame-9 keyframes around it.
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 0.8f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 0.85f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 0.9f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 0.95f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.05f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1.1f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.15f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1.2f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.25f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1.3f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.35f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.45f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(23, new Vector2(0, 0), new Vector2(-8, 0), 1.5f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.55f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.6f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.65f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(9, new Vector2(0, 0), new Vector2(-8, 0), 1.7f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(0, 0), 1.9f, 0, 0));
                // Index 2 is the first frame-9 keyframe, at 0.75, so the mark comes before the
                // frame alternation starts.
                anim_temp.attackKeyframe = 2;



                anim_temp = new Animation(true);
                // c_yank reaches out on frames 6 and 7 to about (5, 0.8) until 0.35, then pulls
                // back on frame 5 to -3 at 0.4 and -1 at 0.7. It ends on frame 0 at 0.75.
                animations.Add("c_yank", anim_temp);
                anim_temp.addKeyframe(new Keyframe(6, new Vector2(0, 0),    new Vector2(4.5f, 0.6f), 0.07f,  0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0),    new Vector2(5f, 0.8f),   0.15f,    0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0),    new Vector2(5f, 0.8f),   0.25f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(7, new Vector2(0, 0),    new Vector2(5f, 0.7f),   0.35f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0),    new Vector2(-3, -0.5f),   0.4f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(5, new Vector2(0, 0),    new Vector2(-1, 0f),   0.7f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(0, new Vector2(0, 0),    Vector2.Zero, 0.75f, 0, 0));
                anim_temp.attackKeyframe = 0;
                // item0 is hidden at (0, 99999) until 0.9, beyond the main track's end at 0.75.
                anim_temp.addKeyframe("item0", new Keyframe(0, new Vector2(0, 99999),  Vector2.Zero, 0.9f, 0, 0));

                    // This copies c_yank from anim_temp and moves the mark from index 0, the first
                    // reach, to index 4, the frame-5 pull-back ending at 0.4.
                    anim_temp = new Animation(anim_temp, false, 1f);
                    animations.Add("c_yank_laterAtkFrame", anim_temp);
                    anim_temp.attackKeyframe = 4;

            anim_temp = new Animation(true);
            // c_pain holds frame 10 with a knock of directional -1 until 0.1, settles by 0.15, and
            // holds until 0.8 with the trailing true.
            animations.Add("c_pain", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(10, 0.01f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(10, new Vector2(0, 0), new Vector2(-1, 0), 0.1f, 0, 0, false, 0, false));
                    anim_temp.addKeyframe(new Keyframe(10, new Vector2(0, 0), Vector2.Zero, 0.15f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(10, 0.8f, true));
                    
                    // The knock keyframe gets the larger jostleMult of 4, and the settling
                    // keyframe gets 2.
                    anim_temp.keyframes[1].jostleMult = 4;
                    anim_temp.keyframes[2].jostleMult = 2;

                // c_pain2 is a copy of c_pain with no further edits.
                animations.Add("c_pain2", new Animation(anim_temp, false, 1f));

                    //c_die
                    anim_temp = new Animation(true);
                    // c_die is three frame-12 keyframes ending at 0.001, 0.5 and 0.501.
                    // attackKeyframe 2 marks the last one, reached at 0.501. c_sleep below is an
                    // unedited copy of it.
                    animations.Add("c_die", anim_temp);
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.001f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.5f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.501f, 0, 0, false, 0, false));
                    anim_temp.attackKeyframe = 2;

                    //c_sleep
                    animations.Add("c_sleep", new Animation(animations["c_die"], false, 1f));

                    //c_die_delay05
                    anim_temp = new Animation(true);
                    // c_die_delay05 keeps c_die's shape, but its middle keyframe ends at 0.501 and
                    // carries the actor_flee effect. The final keyframe ends at 0.502.
                    animations.Add("c_die_delay05", anim_temp);
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.001f, 0, 0, false, 0, false));
                        // The actor_flee effect is on index 1, just before the marked last
                        // keyframe at index 2.
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.501f, 0, 0, false, 0, false, "actor_flee"));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.502f, 0, 0, false, 0, false));
                    anim_temp.attackKeyframe = 2;

                    //c_die_jostle
                    anim_temp = new Animation(true);
                    // c_die_jostle sinks frame 12 by 0.5 every 0.5 units, to (0, 1.5) at 1.5. It
                    // then snaps back to (0, 0) at 1.501 on the marked last keyframe.
                    animations.Add("c_die_jostle", anim_temp);
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 0.001f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0.5f), Vector2.Zero,0.5f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 1f), Vector2.Zero, 1f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 1.5f), Vector2.Zero, 1.5f, 0, 0, false, 0, false));
                        anim_temp.addKeyframe(new Keyframe(12, new Vector2(0, 0), Vector2.Zero, 1.501f, 0, 0, false, 0, false));
                    
                        // jostleMult rises from 1 to 3 on indices 0 to 3, so the shaking grows as
                        // the sinking deepens.
                        anim_temp.keyframes[0].jostleMult = 1;
                        anim_temp.keyframes[1].jostleMult = 1;
                        anim_temp.keyframes[2].jostleMult = 2;
                        anim_temp.keyframes[3].jostleMult = 3;
                    anim_temp.attackKeyframe = 4;

                    anim_temp = new Animation(true);
                    // c_clow_walk steps through frames 2, 3 and 4 at 0.05 intervals, for a 0.15
                    // cycle with the trailing true at the end.
                    animations.Add("c_clow_walk", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(2, 0.05f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(3, 0.1f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(4, 0.15f, true));

                    // c_clow_jump is a copy of c_clow_walk with 1.5 as the third argument.
                    animations.Add("c_clow_jump", new Animation(anim_temp, false, 1.5f));

                    anim_temp = new Animation(true);
                    // c_clow_atk holds frame 5 until 0.3, then flashes through frames 6 and 7 by
                    // 0.36 and rests on frame 1 until 0.7. attackKeyframe 2 marks the frame-7
                    // keyframe.
                    animations.Add("c_clow_atk", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(5, 0.3f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(6, 0.32f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(7, 0.36f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(1, 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(1, 0.7f, true));
                    anim_temp.attackKeyframe = 2;

                    anim_temp = new Animation(true);
                    // c_clow_spellcast winds up on frames 6 and 5, then alternates frames 8 and 9
                    // every 0.03 from 0.5 to 0.65. It holds frame 9 until 0.8 and ends on frame 1
                    // at 0.85.
                    animations.Add("c_clow_spellcast", anim_temp);
                    anim_temp.addKeyframe(new Keyframe(6, 0.1f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, 0.15f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(5, 0.4f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(8, 0.5f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(9, 0.53f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(8, 0.56f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(9, 0.59f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(8, 0.62f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(9, 0.65f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(9, 0.8f, 0, 0));
                    anim_temp.addKeyframe(new Keyframe(1, 0.85f, true));
                    // Index 5 is the second frame-8 keyframe, ending at 0.56, in the middle of the
                    // alternation.
                    anim_temp.attackKeyframe = 5;



                // pain is built with false as the constructor flag and animates the main track on
                // frame 0 only: a knock of directional -1 until 0.1, then holds to 0.7.
                animations.Add("pain", new Animation(false));
                    animations["pain"].addKeyframe(new Keyframe(0, 0.01f, 0, 0));
                    animations["pain"].addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(-1, 0), 0.1f, 0, 0, false, 0, false));
                    animations["pain"].addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.15f, 0, 0));
                    animations["pain"].addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 0.35f, 0, 0));
                    animations["pain"].addKeyframe(new Keyframe(0, 0.7f, true));

                    // Each named part (legs, armR, armL, head, face) gets one keyframe with its
                    // own frame number, ending at 0.7 to match the main track.
                    animations["pain"].addKeyframe("legs", new Keyframe(3, 0.7f, 0, 0, false));
                    animations["pain"].addKeyframe("armR", new Keyframe(1, 0.7f, 0, 0, false));
                    animations["pain"].addKeyframe("armL", new Keyframe(1, 0.7f, 0, 0, false));
                    animations["pain"].addKeyframe("head", new Keyframe(0, 0.7f, 0, 0, false));
                    animations["pain"].addKeyframe("face", new Keyframe(3, 0.7f, 0, 0, false));

                // -1 matches no index in keyframes, which for this entry runs from 0 to 4.
                animations["pain"].attackKeyframe = -1;

                // pain_shake widens the knock to a directional -2 at index 1 and adds a rebound of
                // +1 at index 2.
                animations.Add("pain_shake", new Animation(animations["pain"], false, 1f));
                animations["pain_shake"].keyframes[1].directionalOffset = new Vector2(-2, 0);
                animations["pain_shake"].keyframes[2].directionalOffset = new Vector2(1, 0);
                // Setting index 3 replaces the -1 used on pain, so this copy gets a marked
                // keyframe: the hold ending at 0.35.
                animations["pain_shake"].attackKeyframe = 3;

                    animations.Add("stunned", new Animation(animations["pain"], false, 1f));
                    animations["pain"].keyframes[3].jostleMult = 0.25f;

                // pain_die stretches pain's shape: the knock settles by 0.1 and is held until 1.5,
                // and every part keyframe ends at 1.8 with the main track.
                animations.Add("pain_die", new Animation(false));
                animations["pain_die"].addKeyframe(new Keyframe(0, 0.01f, 0, 0));
                animations["pain_die"].addKeyframe(new Keyframe(0, new Vector2(0, 0), new Vector2(-1, 0), 0.1f, 0, 0));
                animations["pain_die"].addKeyframe(new Keyframe(0, new Vector2(0, 0), Vector2.Zero, 1.5f, 0, 0));
                animations["pain_die"].addKeyframe(new Keyframe(0, 1.8f, 0, 0));
                animations["pain_die"].addKeyframe("legs", new Keyframe(3, 1.8f, 0, 0, false));
                animations["pain_die"].addKeyframe("armR", new Keyframe(1, 1.8f, 0, 0, false));
                animations["pain_die"].addKeyframe("armL", new Keyframe(1, 1.8f, 0, 0, false));
                animations["pain_die"].addKeyframe("head", new Keyframe(0, 1.8f, 0, 0, false));
                animations["pain_die"].addKeyframe("face", new Keyframe(3, 1.8f, 0, 0, false));
                // Index 3 is the last main keyframe, ending at 1.8.
                animations["pain_die"].attackKeyframe = 3;


        // Runs for iSPose 0 to 98 and registers four entries for each value, 396 in all. For 7
        // these are s_pose7, s_pose7_angry, s_pose7_hop and s_pose1s7. The s_pose1s prefix and the
        // _angry and _hop suffixes keep the generated keys from colliding with each other or with
        // s_pose0_depth1050.
        for (int iSPose = 0; iSPose < 99; iSPose++)
        {
            anim_temp = new Animation(true);
            // The static pose shows frame iSPose for 9000 units in one keyframe.
            animations.Add("s_pose" + iSPose.ToString(), anim_temp);
            anim_temp.addKeyframe(new Keyframe(iSPose, 9000, 0,0));

                // The key looked up here is the one just added, so the angry variant is a copy of
                // this iteration's static pose, with the head part overridden.
                Animation angryStaticAnim = new Animation(animations["s_pose" + iSPose.ToString()], false, 1);
                animations.Add("s_pose" + iSPose.ToString() + "_angry", angryStaticAnim);
                angryStaticAnim.addKeyframe("head",new Keyframe(18, new Vector2(0,2), Vector2.Zero, 9000, 0, 0, false)); //frame 18 is angry face

                anim_temp = new Animation(true);

                // The hop entry is built in a new Animation but only registered here; the
                // keyframes below fill it through anim_temp.
                animations.Add("s_pose" + iSPose.ToString() + "_hop", anim_temp);
                // The hop traces (0, 1) until 0.05, (0, -4) until 0.25, (0, -3) until 0.3 and (0,
                // 0) until 0.45, then holds until 0.7. Every keyframe uses frame iSPose.
                anim_temp.addKeyframe(new Keyframe(iSPose, new Vector2(0, 1),  Vector2.Zero,   0.05f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(iSPose, new Vector2(0, -4), Vector2.Zero, 0.25f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(iSPose, new Vector2(0, -3), Vector2.Zero, 0.3f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(iSPose, new Vector2(0, 0),  Vector2.Zero,  0.45f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(iSPose, 0.7f, 0, 0));

                anim_temp = new Animation(true);
                // The s_pose1s entry holds frame iSPose until 0.9, ends at 1 with the trailing
                // true, and marks that last keyframe.
                animations.Add("s_pose1s" + iSPose.ToString(), anim_temp);
                anim_temp.addKeyframe(new Keyframe(iSPose, 0.9f, 0, 0));
                anim_temp.addKeyframe(new Keyframe(iSPose, 1, true));
                anim_temp.attackKeyframe = 1;
        }

            //s_pose0_depth1050
            anim_temp = new Animation(true);
            // The eighth argument is 1050, the number spelled in the key. The keyframe holds frame
            // 0 for 9000 units.
            animations.Add("s_pose0_depth1050", anim_temp);
            anim_temp.addKeyframe(new Keyframe(0, Vector2.Zero, Vector2.Zero, 9000, 0, 0, false, 1050));

            // unsheathe01, unsheathe0 and unsheathe1 are built separately with identical settings.
            // Frame 11 is held until 0.7, the marked keyframe ends at 0.71 with the trailing true,
            // applyFrameToAllParts is on, and speedMod_rand is 0.2.
            Animation anim_unsheathe = new Animation(false);
            animations.Add("unsheathe01", anim_unsheathe);
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.7f, 0, 0));
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.71f, 0, 0, true));
            anim_unsheathe.attackKeyframe = 1;
            anim_unsheathe.applyFrameToAllParts = true;
            anim_unsheathe.speedMod_rand = 0.2f;
            
            // This is a distinct object from unsheathe01, so editing one of the three unsheathe
            // entries leaves the others unchanged.
            anim_unsheathe = new Animation(false);
            animations.Add("unsheathe0", anim_unsheathe);
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.7f, 0, 0));
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.71f, 0, 0, true));
            anim_unsheathe.attackKeyframe = 1;
            anim_unsheathe.applyFrameToAllParts = true;
            anim_unsheathe.speedMod_rand = 0.2f;

            // The third unsheathe copy has the same keyframes and flags as the two above.
            anim_unsheathe = new Animation(false);
            animations.Add("unsheathe1", anim_unsheathe);
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.7f, 0, 0));
            anim_unsheathe.addKeyframe(new Keyframe(11, 0.71f, 0, 0, true));
            anim_unsheathe.attackKeyframe = 1;
            anim_unsheathe.applyFrameToAllParts = true;
            anim_unsheathe.speedMod_rand = 0.2f;

                anim_temp = new Animation(true);
                // The test entry gets fourteen keyframes, one for each i from 0 to 13.
                animations.Add("test", anim_temp);
                for (int i = 0; i < 14; i++)
                {
                    // Keyframe i shows frame i with a time value of i, so the first keyframe's
                    // value is 0 and each later one adds 1, reaching 13 at frame 13.
                    anim_temp.addKeyframe(new Keyframe(i, i, 0, 0, false));
                }

        }
    }
}
