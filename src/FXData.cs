/*
 * Describes one effect: a particle template looked up by ID, how many copies to spawn, offsets and
 * random ranges for each copy's motion, look and timing, plus screen tint, shake, screenwave,
 * time-speed change and a sound. Constructors fill it from arguments, from a string dictionary
 * through DataManager.createObjectFromDict, or by cloning another FXData. Each constructor gives
 * the object its own spawn-at-end lists and a Screenshake and ScreenTint; screenwave stays null
 * unless cloned or set from data. createFromFX copies a base drawOrderFX once per particle, or
 * once per visible body part plus once for the actor sprite, then applies every offset. After the
 * particle loop it triggers the screen effects and sound, unless it returned early. getDuration
 * reports the timing from the particle's base duration.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Tactics.FXData;

namespace Tactics
{
    public class FXData
    {

        /// <summary>
        /// Key into Data.particles; createFromFX reads that entry's actorSpriteFX flag and
        /// getDuration reads its duration.
        /// </summary>
        public string particleID;
        /// <summary>
        /// Loop count in createFromFX. Zero spawns nothing, but screen effects and sound still run.
        /// The argument constructors then also set percentDurationBeforeOverlapWithOtherFX to 0,
        /// which makes getDuration return 0.
        /// </summary>
        public int numParticles;
        public Vector2 posOffset = Vector2.Zero;
        /// <summary>
        /// Each axis is scaled by a fresh value in [0,1). With (2,-1), a particle lands 0 to under
        /// 2 tiles right and 0 to -1 down from posOffset.
        /// </summary>
        public Vector2 randPos = Vector2.Zero;
        /// <summary>
        /// Zero on both axes disables the rounding. Otherwise each axis of the final position goes
        /// through Data.getNearest after every random offset is added.
        /// </summary>
        public Vector2 roundPosToNearest = Vector2.Zero;
        /// <summary>
        /// Multiplied by the particle index: with (0.5,0), particle 3 is shifted 1.5 on X.
        /// </summary>
        public Vector2 posOffsetPerParticle = Vector2.Zero;
        public bool positionIsScreenPosition = false;
        public Vector2 targetPosOffset;
        public Vector2 targetRandPosOffset;
        public Vector2 velocOffset = Vector2.Zero;
        /// <summary>
        /// Scaled per axis by a value in [0,1), the same way as randPos, and added on top of
        /// velocOffset.
        /// </summary>
        public Vector2 randVeloc = Vector2.Zero;
        public Vector2 accelOffset = Vector2.Zero;
        public Vector2 randAccel = Vector2.Zero;
        public Vector2 originOffset = Vector2.Zero;
        public Vector2 originOffsetPerParticle = Vector2.Zero;
        /// <summary>
        /// When above zero and randVeloc is non-zero, the random velocity part is redrawn while the
        /// speed is below this value. The loop gives up after 11 redraws, so the minimum is not
        /// guaranteed.
        /// </summary>
        public float minimumVeloc = 0;
        /// <summary>
        /// Compared against the length of posOffset plus the random offset only.
        /// posOffsetPerParticle and the base position are not part of the check.
        /// </summary>
        public float minimumPosDist = 0;
        public float rotOffset = 0;
        public float rotVelocOffset = 0;
        public float rotOffsetPerParticle = 0;
        public float randRot;
        public float randRotVeloc;
        public float scaleOffset = 0;
        public float scaleVelocOffset = 0;
        public float scaleOffsetPerParticle = 0;
        public float scaleAccelOffset = 0;
        /// <summary>
        /// Added to each particle's speed. A negative result moves the source rectangle to the
        /// bottom-right corner of its texture. getDuration also divides the overlap time by 1 plus
        /// this value.
        /// </summary>
        public float speedOffset = 0;
        public float randScale;
        public float randScaleVeloc;
        /// <summary>
        /// Added to the colour's alpha and then cast to byte, which wraps in the default unchecked
        /// context: alpha 250 plus 10 gives 4.
        /// </summary>
        public int alphaOffset;
        public float alphaVelocOffset = 0;
        public float randAlphaVeloc;
        public float alphaAccelOffset = 0;
        /// <summary>
        /// When true, timeSpeedMod replaces any time-speed change the camera already has. When
        /// false, it applies only while the camera's timeSpeedMod is 0.
        /// </summary>
        public bool timeSpeedModOverride = true;
        public float timeSpeedMod = 0;
        public float timeSpeedModDuration = 0;
        /// <summary>
        /// Used only for actor-sprite particles, as the speed along the actor's facing direction.
        /// </summary>
        public float travelToTargetSpeed = 0;
        public bool removeAtDestination = false;
        public bool stopAtDestination = true;
        public bool flicker = false;
        public bool hideLight = false;
        public bool intenseVisual = false;
        /// <summary>
        /// Splits the source rectangle into a grid of sqrt(numParticles) cells per side and gives
        /// particle i one cell.
        /// </summary>
        public bool divideSourceRectBetweenParticles = false;
        public bool addRotToTextureID = false;
        public bool addCasterRotation = false;
        public float roundRotToNearest = 0;
        public bool rotateBasedOnVelocity = false;
        public bool rotateStartingVelocAccel = false;
        public bool useTerrainDepth = false;
        public bool useActorDepth = false;
        public bool addTileHeightDepth = true;
        public bool useItemSpeedIfItemFX = true;
        public float initialDelayIncreasePerParticle;
        public float randInitialDelay = 0;
        public float initialDelayMod = 0;
        public float durationMod = 0;
        public float rand_durationMod = 0;
        /// <summary>
        /// Lowers each particle's depth by depthMod times 0.000001 and is also copied to the
        /// particle.
        /// </summary>
        public float depthMod;
        public bool ignoreDarkness = false;
        public bool highlight = false;
        public int snapTexToNearestPixel = 1;
        public bool loopAroundZoneEdge = false;
        public bool drawOnlyIfRoofsAreDrawn = false;
        public float zoneParallaxWidth = 0;
        public bool useTileTerrainData = false;
        /// <summary>
        /// Share of the duration after which getDuration(true) lets another effect overlap this
        /// one.
        /// </summary>
        public float percentDurationBeforeOverlapWithOtherFX = 0.3f;
        public Screenshake shake;
        public ScreenTint tint;
        public Screenwave screenwave;
        /// <summary>
        /// Copied to particles, together with alphaZero_dropoffScreenDist, only when not null.
        /// </summary>
        public Vector2? alphaZero_screenPos = null;
        public float alphaZero_dropoffScreenDist = 0;
        /// <summary>
        /// These lists are copied into new lists for every particle, so a particle changing its
        /// lists never touches the template.
        /// </summary>
        public List<string> spawnFXatEnd;
        public List<string> spawnFXatEndAoEID;
        public List<string> spawnFXatEnd_fReq;
        public List<bool> spawnFXatEndInheritRot;
        public List<float> spawnFXatEndInheritVeloc;
        //sound
        public string soundName = "";
        /// <summary>
        /// -1 leaves soundName unchanged; any other value has its digits appended, so a name "hit"
        /// with 3 plays "hit3".
        /// </summary>
        public int soundNameRand = -1;
        public float soundVolume = 1;
        public float soundPitch = 0;
        /// <summary>
        /// The pitch is soundPitch plus a value in [0,1) times this range.
        /// </summary>
        public float soundPitchRand = 0;
        public float soundDistanceMult = 1;
        public float soundDropoffDist = 11;
        /// <summary>
        /// A non-empty value overrides the particle's palette. For actor-sprite particles it also
        /// overrides the palettes taken from the actor.
        /// </summary>
        public string pR = "";
        public string pG = "";
        public string pB = "";
        public SpriteEffects flip = SpriteEffects.None;

        /// <summary>
        /// Sets the timing and travel values. numParticles 0 sets the overlap share to 0, so
        /// getDuration returns 0. Creates empty spawn lists and a default shake and tint.
        /// </summary>
        public FXData(string particleID, int numParticles=1, float travelToTargetSpeed=0, bool removeAtDestination=false, float randInitialDelay=0, float initialDelayIncreasePerParticle=0)
        {
            this.particleID = particleID;
            this.numParticles = numParticles;
            this.travelToTargetSpeed = travelToTargetSpeed;
            this.removeAtDestination = removeAtDestination;
            this.randInitialDelay = randInitialDelay;
            this.initialDelayIncreasePerParticle = initialDelayIncreasePerParticle;
            if (numParticles == 0) percentDurationBeforeOverlapWithOtherFX = 0;

            spawnFXatEnd = new List<string>();
            spawnFXatEndAoEID = new List<string>();
            spawnFXatEnd_fReq = new List<string>();
            spawnFXatEndInheritRot = new List<bool>();
            spawnFXatEndInheritVeloc = new List<float>();
            shake = new Screenshake(0, 0, true, false, 0);
            tint = new ScreenTint();
            
            
        }

        /// <summary>
        /// Fills the random ranges for velocity, rotation, scale, alpha and delay. The position
        /// offsets keep their field defaults.
        /// </summary>
        public FXData(string particleID, int numParticles, Vector2 velocOffset, Vector2 randVeloc, 
            float randRot=0, float randRotVeloc=0, float randScale=0, float randScaleVeloc=0, float randAlphaVeloc=0, 
            float randInitialDelay=0, float initialDelayIncreasePerParticle=0, bool divideSourceRectBetweenParticles = false)
        {
            this.particleID = particleID;
            this.numParticles = numParticles;
            this.velocOffset = velocOffset;
            this.randVeloc = randVeloc;
            accelOffset = Vector2.Zero;
            this.randRot = randRot;
            this.randRotVeloc = randRotVeloc;
            this.randScale = randScale;
            this.randScaleVeloc = randScaleVeloc;
            this.randAlphaVeloc = randAlphaVeloc;
            this.randInitialDelay = randInitialDelay;
            this.initialDelayIncreasePerParticle = initialDelayIncreasePerParticle;
            this.divideSourceRectBetweenParticles = divideSourceRectBetweenParticles;
            if (numParticles == 0) percentDurationBeforeOverlapWithOtherFX = 0;

            shake = new Screenshake(0, 0, true, false, 0);
            tint = new ScreenTint();

            spawnFXatEnd = new List<string>();
            spawnFXatEndAoEID = new List<string>();
            spawnFXatEnd_fReq = new List<string>();
            spawnFXatEndInheritRot = new List<bool>();
            spawnFXatEndInheritVeloc = new List<float>();
        }

        /// <summary>
        /// Runs the velocity constructor first, then adds the fixed and random position offsets.
        /// </summary>
        public FXData(string particleID, int numParticles, Vector2 posOffset, Vector2 randPos, Vector2 velocOffset, Vector2 randVeloc, 
            float randRot=0, float randRotVeloc=0, float randScale=0, float randScaleVeloc=0, float randAlphaVeloc=0, 
            float randInitialDelay=0, float initialDelayIncreasePerParticle=0, bool divideSourceRectBetweenParticles = false )
            :this(particleID,numParticles,velocOffset, randVeloc,randRot,randRotVeloc,randScale,randScaleVeloc,randAlphaVeloc,randInitialDelay,initialDelayIncreasePerParticle,divideSourceRectBetweenParticles)
        {
            this.posOffset = posOffset;
            this.randPos = randPos;
            if (numParticles == 0) percentDurationBeforeOverlapWithOtherFX = 0;
        }
        /// <summary>
        /// Defaults and collections are set first, then DataManager.createObjectFromDict applies
        /// the dictionary to this object. The numParticles-zero rule is not applied here, so a
        /// dictionary without numParticles leaves it 0 with the 0.3 overlap share, and getDuration
        /// returns 0.
        /// </summary>
        public FXData(Dictionary<string, string> v)
        {
            spawnFXatEnd = new List<string>();
            spawnFXatEndAoEID = new List<string>();
            spawnFXatEnd_fReq = new List<string>();
            spawnFXatEndInheritRot = new List<bool>();
            spawnFXatEndInheritVeloc = new List<float>();
            shake = new Screenshake(0, 0, true, false, 0);
            tint = new ScreenTint();

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Copies cloneFrom through DataManager.clone, then rebuilds shake, tint and screenwave
        /// with their copy constructors so this object has its own instances. The dictionary is
        /// applied last, so its keys override the cloned values.
        /// </summary>
        public FXData(Dictionary<string, string> v, FXData cloneFrom)
        {
            spawnFXatEnd = new List<string>();
            spawnFXatEndAoEID = new List<string>();
            spawnFXatEnd_fReq = new List<string>();
            spawnFXatEndInheritRot = new List<bool>();
            spawnFXatEndInheritVeloc = new List<float>();

            DataManager.clone(this, cloneFrom);
            shake = new Screenshake(cloneFrom.shake);
            tint = new ScreenTint(cloneFrom.tint, 0);
            if (cloneFrom.screenwave != null) screenwave = new Screenwave(cloneFrom.screenwave);

            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Same cloning as the constructor above, without dictionary overrides.
        /// </summary>
        public FXData(FXData cloneFrom)
        {
            spawnFXatEnd = new List<string>();
            spawnFXatEndAoEID = new List<string>();
            spawnFXatEnd_fReq = new List<string>();
            spawnFXatEndInheritRot = new List<bool>();
            spawnFXatEndInheritVeloc = new List<float>();

            DataManager.clone(this, cloneFrom);
            shake = new Screenshake(cloneFrom.shake);
            tint = new ScreenTint(cloneFrom.tint, 0);
            if (cloneFrom.screenwave != null) screenwave = new Screenwave(cloneFrom.screenwave);
        }

        /// <summary>
        /// Returns the new particles, with their positions, velocities, delays and colours already
        /// set. c replaces each particle's colour. worldPos places positional sound.
        /// initialDelayMod delays tint, shake, time-speed and sound. actor enables actor-sprite
        /// copies, and ignoreSoundFade forces non-positional sound.
        /// </summary>
        public List<drawOrderFX> createFromFX(drawOrderFX fx, Color c, Vector2 worldPos, float initialDelayMod = 0,float casterRotation=0, Actor actor=null, bool ignoreSoundFade=false)
        {
            List<drawOrderFX> fxcreated = new List<drawOrderFX>();
            // When intense visuals are disabled this returns an empty list before any screen
            // effect or sound runs.
            if (intenseVisual && Globals.IntenseVisualEffectsEnabled == false)return fxcreated;
                for (int i = 0; i < numParticles; i++)
                {

                    List<drawOrderFX> fxcreated1 = new List<drawOrderFX>();

                    // Without an actor, actor-sprite particles fall through to the plain copy of
                    // fx.
                    if (Data.particles[particleID].actorSpriteFX && actor != null)
                    {
                        // Frame size is 16 plus the actor type's extra size, so an extra width of
                        // 8 gives 24-wide frames for getSourceRect.
                        Vector2 spriteDim = new Vector2(16 + Data.actorTypes_array[actor.actorTypeIDnum].baseSpriteExtraWidth, 16 + Data.actorTypes_array[actor.actorTypeIDnum].baseSpriteExtraHeight);
                        Vector2 posAdjust = Vector2.Zero;
                        float rotAdjust = 0;
                        actor.getDrawPtMountAdjust(ref posAdjust, ref rotAdjust, Game1.camera.scale);

                        // One particle is made for each body part that passes the filters below,
                        // so a single loop pass can add several particles.
                        foreach (BodyPart part in actor.bodyParts.Values)
                        {
                            // Skips parts with no sprite and parts whose sprite name starts with
                            // "items".
                            if ((part.sprite == "items" || part.sprite.StartsWith("items")) || part.sprite == "") continue;
                            // Uses the cached fReq_lastCalc result. An avIndexReq other than -1
                            // requires that actor value to be above 0.
                            if (part.fReq != null)
                                if (part.fReq_lastCalc == false) continue;
                            if (part.avIndexReq != -1)
                                if (actor.getActorValue(part.avIndexReq, true) <= 0) continue;

                            drawOrderFX fx2 = new drawOrderFX(fx, fx.color);
                            fxcreated1.Add(fx2);
                            fx2.ID = particleID;
                            fx2.texture = part.sprite;
                            if (flip != SpriteEffects.None) fx2.sprEffect = flip;
                            fx2.actorID = actor.ID;
                            // The source rectangle comes from the animator's current frame for
                            // this part and the part's facing rotation.
                            fx2.sourceRect = part.getSourceRect((int)spriteDim.X, (int)spriteDim.Y, actor.animator.getBodyPartFrame(part.partID), part.facingRot);
                            fx2.rotation = part.rotation + actor.actualRot;
                            fx2.depth = part.depth;
                            fx2.sprEffect = part.sprEffect;
                            // Offsets are divided by tileSize times camera scale to get tile
                            // units: with 16 and 2, an offset of 32 becomes 1.
                            fx2.position += (part.position) / (Game1.tileSize * Game1.camera.scale);
                            fx2.position += (part.offset) / (Game1.tileSize * Game1.camera.scale);
                            fx2.positionIsScreenPosition = positionIsScreenPosition;
                            fx2.offsetFromActorPosition = posOffset;
                            fx2.offsetFromActorPosition += posOffsetPerParticle * (float)i;
                            fx2.offsetFromActorPosition += -part.origin / (Game1.tileSize * Game1.camera.scale);
                            fx2.offsetFromActorPosition += posAdjust / (Game1.tileSize * Game1.camera.scale);

                            // This random offset goes into offsetFromActorPosition. The shared
                            // randPos draw further down is added to position as well, so these
                            // particles receive both.
                            float randPosX = (float)Game1.random.NextDouble();
                            float randPosY = (float)Game1.random.NextDouble();
                            Vector2 randPos2 = new Vector2(randPos.X * randPosX, randPos.Y * randPosY);
                            fx2.offsetFromActorPosition.X += randPos2.X;
                            fx2.offsetFromActorPosition.Y += randPos2.Y;

                            fx2.spawnFXatEnd = new List<string>(spawnFXatEnd);
                            fx2.spawnFXatEndAoEID = new List<string>(spawnFXatEndAoEID);
                            fx2.spawnFXatEnd_fReq = new List<string>(spawnFXatEnd_fReq);
                            fx2.spawnFXatEndInheritRot = new List<bool>(spawnFXatEndInheritRot);
                            fx2.spawnFXatEndInheritVeloc = new List<float>(spawnFXatEndInheritVeloc);
                            fx2.loopAroundZoneEdge = loopAroundZoneEdge;
                            fx2.zoneParallaxWidth = zoneParallaxWidth;
                            fx2.drawOnlyIfRoofsAreDrawn = drawOnlyIfRoofsAreDrawn;
                            fx2.useTileTerrainData = useTileTerrainData;
                            fx2.addRotToTextureID = addRotToTextureID;
                            fx2.highlight = highlight;
                            // Palettes are copied from the actor here; non-empty pR, pG or pB
                            // fields replace them later in the loop.
                            fx2.pR = actor.armorPalette;
                            fx2.pG = actor.skinPalette;
                            fx2.pB = actor.clothPalette;
                            if (travelToTargetSpeed > 0) fx2.veloc = actor.getFacingDirection_Vector2(0, 1, false) * travelToTargetSpeed;
                            // Keeps the delay positive, so the immediate initialDelayEnded call
                            // further down is skipped unless later delay terms are negative.
                            fx2.initialDelay = Math.Max(fx2.initialDelay,0.0001f);

                    }
                        // The actor's whole sprite is added as well, alongside any body-part
                        // particles.
                        if (actor.sprite != "")
                        {
                            drawOrderFX fx3 = new drawOrderFX(fx, fx.color);
                            fxcreated1.Add(fx3);
                            fx3.ID = particleID;
                            fx3.texture = actor.sprite;
                            if (flip != SpriteEffects.None) fx3.sprEffect = flip;
                            // The origin shifts by half the extra sprite size, using integer
                            // division, minus the type's sprite adjustment. Extra width 7 with
                            // adjustSpriteX 2 gives 3 - 2 = +1.
                            fx3.origin += new Vector2(Data.actorTypes_array[actor.actorTypeIDnum].baseSpriteExtraWidth / 2, Data.actorTypes_array[actor.actorTypeIDnum].baseSpriteExtraHeight / 2);
                            fx3.origin -= new Vector2(Data.actorTypes_array[actor.actorTypeIDnum].adjustSpriteX, Data.actorTypes_array[actor.actorTypeIDnum].adjustSpriteY);
                            fx3.actorID = actor.ID;
                            fx3.positionIsScreenPosition = positionIsScreenPosition;
                        // Only for types that allow flipping and have no facing-rotation rows: a
                        // facing that Data.getNearestRot maps to 135 or more flips the sprite
                        // horizontally.
                        if (Data.actorTypes_array[actor.actorTypeIDnum].doNotFlipBasedOnFacingRot == false)
                            if (Data.actorTypes_array[actor.actorTypeIDnum].noFacingRotRows)
                                if (Data.getNearestRot(actor.facingRot, 180, -360) >= 135)
                                    fx3.sprEffect = SpriteEffects.FlipHorizontally;
                        fx3.offsetFromActorPosition = posOffset;
                            fx3.offsetFromActorPosition += posOffsetPerParticle * (float)i;
                            // As for the body parts, posAdjust is converted to tile units.
                            fx3.offsetFromActorPosition += posAdjust / (Game1.tileSize * Game1.camera.scale);

                            float randPosX = (float)Game1.random.NextDouble();
                            float randPosY = (float)Game1.random.NextDouble();
                            Vector2 randPos2 = new Vector2(randPos.X * randPosX, randPos.Y * randPosY);
                            fx3.offsetFromActorPosition.X += randPos2.X;
                            fx3.offsetFromActorPosition.Y += randPos2.Y;

                            fx3.spawnFXatEnd = new List<string>(spawnFXatEnd);
                            fx3.spawnFXatEndAoEID = new List<string>(spawnFXatEndAoEID);
                            fx3.spawnFXatEnd_fReq = new List<string>(spawnFXatEnd_fReq);
                            fx3.spawnFXatEndInheritRot = new List<bool>(spawnFXatEndInheritRot);
                            fx3.spawnFXatEndInheritVeloc = new List<float>(spawnFXatEndInheritVeloc);
                            fx3.loopAroundZoneEdge = loopAroundZoneEdge;
                            fx3.zoneParallaxWidth = zoneParallaxWidth;
                            fx3.useTileTerrainData = useTileTerrainData;
                            fx3.drawOnlyIfRoofsAreDrawn = drawOnlyIfRoofsAreDrawn;
                            fx3.addRotToTextureID = addRotToTextureID;
                            fx3.highlight = highlight;
                            fx3.pR = actor.armorPalette;
                            fx3.pG = actor.skinPalette;
                            fx3.pB = actor.clothPalette;
                            if (travelToTargetSpeed > 0) fx3.veloc = actor.getFacingDirection_Vector2(0, 1, false) * travelToTargetSpeed;
                            fx3.initialDelay = Math.Max(fx3.initialDelay, 0.0001f);
                    }


                    } else
                    {
                        // An empty base texture returns what was built so far, which skips the
                        // remaining particles and every screen effect and sound.
                        if (fx.texture == "")
                            return fxcreated;
                        drawOrderFX fx2 = new drawOrderFX(fx, fx.color);
                        fxcreated1.Add(fx2);
                    }

                    // drawOrderFX is a reference type (its members are assigned inside foreach),
                    // so the changes below still reach the objects already in the result list.
                    fxcreated.AddRange(fxcreated1);

                    // One set of random samples is drawn per particle and shared by every object
                    // created for it, so body parts and sprite move together.
                    float randPosX2 = (float)Game1.random.NextDouble();
                    float randPosY2 = (float)Game1.random.NextDouble();
                    float randVelocX2 = (float)Game1.random.NextDouble();
                    float randVelocY2 = (float)Game1.random.NextDouble();
                    float randAccelX2 = (float)Game1.random.NextDouble();
                    float randAccelY2 = (float)Game1.random.NextDouble();
                    float randRot2 = (float)Game1.random.NextDouble();
                    float randRotVeloc2 = (float)Game1.random.NextDouble();
                    float randScale2 = (float)Game1.random.NextDouble();
                    float randScaleVeloc2 = (float)Game1.random.NextDouble();
                    float randAlphaVeloc2 = (float)Game1.random.NextDouble();
                    float randInitialDelay2 = (float)Game1.random.NextDouble();
                    
                    foreach (drawOrderFX newFX in fxcreated1)
                    {
                        if (actor != null) newFX.actorID = actor.ID;
                        newFX.spawnFXatEnd = new List<string>(spawnFXatEnd);
                        newFX.spawnFXatEndAoEID = new List<string>(spawnFXatEndAoEID);
                        newFX.spawnFXatEnd_fReq = new List<string>(spawnFXatEnd_fReq);
                        newFX.spawnFXatEndInheritRot = new List<bool>(spawnFXatEndInheritRot);
                        newFX.spawnFXatEndInheritVeloc = new List<float>(spawnFXatEndInheritVeloc);
                        if (flip != SpriteEffects.None) newFX.sprEffect = flip;
                        Vector2 randPos2 = new Vector2(randPos.X * randPosX2, randPos.Y * randPosY2);
                        // posOffset goes into position here even for actor-sprite objects, which
                        // already received it in offsetFromActorPosition.
                        newFX.position += posOffset;
                        newFX.position += posOffsetPerParticle * (float)i;
                        newFX.position.X += randPos2.X;
                        newFX.position.Y += randPos2.Y;
                        newFX.positionIsScreenPosition = positionIsScreenPosition;
                        newFX.ignoreDarkness = ignoreDarkness;
                        newFX.veloc += velocOffset;
                        newFX.veloc.X += randVeloc.X * randVelocX2;
                        newFX.veloc.Y += randVeloc.Y * randVelocY2;
                        newFX.accel += accelOffset;
                        newFX.accel.X += randAccel.X * randAccelX2;
                        newFX.accel.Y += randAccel.Y * randAccelY2;
                        newFX.origin += originOffset;
                        newFX.origin += originOffsetPerParticle * (float)i;
                        newFX.addRotToTextureID = addRotToTextureID;
                        if (rotateBasedOnVelocity) newFX.rotateBasedOnVelocity = rotateBasedOnVelocity;
                        if (useTerrainDepth) newFX.useTerrainDepth = useTerrainDepth;
                        if (useActorDepth) newFX.useActorDepth = useActorDepth;
                        newFX.addTileHeightDepth = addTileHeightDepth;
                        newFX.snapTexToNearestPixel = snapTexToNearestPixel;
                        newFX.useItemSpeedIfItemFX = useItemSpeedIfItemFX;
                    if (alphaZero_screenPos != null)
                        {
                            newFX.alphaZero_screenPos = alphaZero_screenPos;
                            newFX.alphaZero_dropoffScreenDist = alphaZero_dropoffScreenDist;
                        }

                        int loopNum2 = 0;
                        // Rerolling removes only the random part and adds a new one, so
                        // velocOffset and the base velocity stay fixed.
                        if (minimumVeloc > 0 && randVeloc != Vector2.Zero) while (newFX.veloc.Length() < minimumVeloc)
                            {
                                newFX.veloc.X -= randVeloc.X * randVelocX2;
                                newFX.veloc.Y -= randVeloc.Y * randVelocY2;
                                randVelocX2 = (float)Game1.random.NextDouble();
                                randVelocY2 = (float)Game1.random.NextDouble();
                                newFX.veloc.X += randVeloc.X * randVelocX2;
                                newFX.veloc.Y += randVeloc.Y * randVelocY2;
                                loopNum2++;
                                if (loopNum2 > 10)
                                {
                                    break;
                                }

                            }

                        loopNum2 = 0;
                        // Example: posOffset zero, randPos (2,2), minimum 1. A sample of (0.3,0.4)
                        // has length 0.5 and is redrawn, for at most 11 tries.
                        if (minimumPosDist > 0 && randPos != Vector2.Zero) while ((posOffset + randPos2).Length() < minimumPosDist)
                            {


                                newFX.position.X -= randPos2.X;
                                newFX.position.Y -= randPos2.Y;
                                randPosX2 = (float)Game1.random.NextDouble();
                                randPosY2 = (float)Game1.random.NextDouble();
                                randPos2 = new Vector2(randPos.X * randPosX2, randPos.Y * randPosY2);
                                newFX.position.X += randPos2.X;
                                newFX.position.Y += randPos2.Y;

                                loopNum2++;
                                if (loopNum2 > 10)
                                {
                                    break;
                                }
                            }
                        if (roundPosToNearest != Vector2.Zero)
                        {
                            newFX.position.X = Data.getNearest(newFX.position.X, roundPosToNearest.X);
                            newFX.position.Y = Data.getNearest(newFX.position.Y, roundPosToNearest.Y);
                        }
                        newFX.rotation += randRot * randRot2;
                        newFX.rotVeloc += randRotVeloc * randRotVeloc2;

                        newFX.rotation += rotOffset;
                        newFX.rotation += rotOffsetPerParticle * i;

                        newFX.rotVeloc += rotVelocOffset;
                        newFX.scale += scaleOffset;
                        newFX.scale += scaleOffsetPerParticle * i;
                        newFX.scaleVeloc += scaleVelocOffset;
                        newFX.scaleAccel += scaleAccelOffset;
                        newFX.alphaVeloc += alphaVelocOffset;
                        newFX.alphaAccel += alphaAccelOffset;
                        // A positive depthMod lowers the depth slightly, for example 5 gives
                        // -0.000005.
                        newFX.depth += depthMod * -0.000001f;
                        newFX.depthMod = depthMod;
                        newFX.speed += speedOffset;
                        // The texture is looked up by name in Game1.textures to find its size for
                        // the corner placement.
                        if (newFX.speed < 0) {
                            Rectangle r = newFX.sourceRect;
                            r.X = Game1.textures[newFX.texture].Bounds.Width - r.Width;
                            r.Y = Game1.textures[newFX.texture].Bounds.Height - r.Height;
                            newFX.sourceRect = r;
                            
                        }
                            
                        newFX.scale += randScale * randScale2;
                        newFX.scaleVeloc += randScaleVeloc * randScaleVeloc2;
                        newFX.alphaVeloc += randAlphaVeloc * randAlphaVeloc2;
                        newFX.initialDelay += this.initialDelayMod;
                        // Delay = base + field initialDelayMod + random share of randInitialDelay
                        // + initialDelayIncreasePerParticle × i. Particle 2 with increase 0.1
                        // starts 0.2 later.
                        newFX.initialDelay += randInitialDelay * randInitialDelay2 + initialDelayIncreasePerParticle * i;
                        // A particle tied to an actor and with no remaining delay has
                        // initialDelayEnded called immediately.
                        if (newFX.initialDelay <= 0 && newFX.actorID != "") newFX.initialDelayEnded();
                        newFX.duration += this.durationMod;
                        // Adds a value in [0, rand_durationMod) to the duration.
                        newFX.duration += (float)(Game1.random.NextDouble() * rand_durationMod);

                        newFX.color = c;
                        newFX.color.A = (byte)(newFX.color.A + alphaOffset);
                        // alpha is taken from the colour's alpha after the offset, so the byte
                        // wrap carries over into it.
                        newFX.alpha = newFX.color.A;
                        if (pR != "") newFX.pR = pR;
                        if (pG != "") newFX.pG = pG;
                        if (pB != "") newFX.pB = pB;
                        newFX.removeAtDestination = removeAtDestination;
                        newFX.stopAtDestination = stopAtDestination;
                        newFX.flickerEveryFrame = flicker;
                        newFX.loopAroundZoneEdge = loopAroundZoneEdge;
                        newFX.drawOnlyIfRoofsAreDrawn = drawOnlyIfRoofsAreDrawn;
                        newFX.zoneParallaxWidth = zoneParallaxWidth;
                        newFX.useTileTerrainData = useTileTerrainData;
                        newFX.highlight = highlight;

                        if (hideLight) newFX.light = Light.None;
                        // numParticles 4 gives a 2x2 grid: a 32x32 rectangle becomes 16x16, and
                        // particle 3 moves by 16 × (3 % 2) on X and 16 × floor(3 / 2) on Y. Other
                        // counts use a fractional side length, and the results are truncated.
                        if (divideSourceRectBetweenParticles)
                        {
                            float numParticles2 = (float)Math.Sqrt(numParticles);
                            newFX.sourceRect.Width = (int)(newFX.sourceRect.Width / numParticles2);
                            newFX.sourceRect.Height = (int)(newFX.sourceRect.Height / numParticles2);
                            newFX.sourceRect.X += (int)(newFX.sourceRect.Width * (i % numParticles2));
                            newFX.sourceRect.Y += (int)(newFX.sourceRect.Height * Math.Floor(i / numParticles2));
                        }
                        newFX.roundRotToNearest = roundRotToNearest;
                    }

                }


            // The tint runs once per call, delayed only by the initialDelayMod argument.
            if (tint.color != Color.White)
            {
                Game1.camera.tintScreen(tint,initialDelayMod);
            }

            if (shake.duration != 0 && shake.magnitude != 0)
            {
                // Unlike the tint, the shake is delayed by the base fx delay plus the argument.
                Game1.camera.screenshake(shake, fx.initialDelay+initialDelayMod);
            }

            if (screenwave != null) Game1.camera.addScreenwave(screenwave);
            if (timeSpeedMod != 0)
            {

                if (timeSpeedModOverride || Game1.camera.timeSpeedMod == 0)
                {

                    // A positive delay queues a Tasker task whose string carries the mod and its
                    // duration. Otherwise the camera values are set immediately.
                    if (fx.initialDelay + initialDelayMod > 0)
                    {
                        Tasker.addTask(new Task("timeSpeed," + timeSpeedMod
                       + "," + timeSpeedModDuration, null, fx.initialDelay + initialDelayMod));
                    }
                    else
                    {
                        Game1.camera.timeSpeedMod = timeSpeedMod;
                        Game1.camera.timeSpeedModDuration = timeSpeedModDuration;
                    }
                }
            }

            //sound
            if(soundName != "")
            {
                string soundName2 = soundName;
                if (soundNameRand != -1) soundName2 += soundNameRand.ToString();
                float pitch = soundPitch + (float)Game1.random.NextDouble() * soundPitchRand;
                // This test uses only fx.initialDelay plus the argument. The initialDelayMod field
                // is added only when the sound is queued.
                if (fx.initialDelay + initialDelayMod <= 0)
                {
                    // Screen-position effects and ignoreSoundFade use non-positional sound. When
                    // queued, they pass a distance multiplier of 0 and a drop-off of 9999.
                    if (fx.positionIsScreenPosition || ignoreSoundFade) SoundManager.I.playSound(soundName2, soundVolume, pitch, 0, false);
                    else SoundManager.I.playSound(soundName2, soundVolume, pitch, new TileCoord(worldPos), soundDistanceMult, soundDropoffDist);
                }
                else
                {
                    if (fx.positionIsScreenPosition || ignoreSoundFade) SoundManager.I.queueSound(soundName2, soundVolume, pitch, fx.initialDelay+this.initialDelayMod+initialDelayMod, new TileCoord(worldPos), 0, 9999);
                    else SoundManager.I.queueSound(soundName2, soundVolume, pitch, fx.initialDelay+this.initialDelayMod+initialDelayMod, new TileCoord(worldPos), soundDistanceMult, soundDropoffDist);
                }
            }
            
            return fxcreated;
        }


        /// <summary>
        /// Example: base duration 2, durationMod 0.5, overlap share 0.3, speedOffset 1. The full
        /// duration is 2.5 and the overlap duration is 2.5 × 0.3 / 2 = 0.375.
        /// </summary>
        public float getDuration(bool getOverlapDuration=false)
        {
            // Zero particles report 0 unless the overlap share is 1 or more, which lets a sound-
            // or screen-only effect still claim time.
            if (numParticles == 0 && percentDurationBeforeOverlapWithOtherFX < 1) return 0;
            if (getOverlapDuration) return (Data.particles[particleID].duration + durationMod)*percentDurationBeforeOverlapWithOtherFX / (1 + speedOffset);
            return Data.particles[particleID].duration + durationMod;
        }
    }
}
