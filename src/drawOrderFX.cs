/*
 * Runs a timed visual effect that holds its own simulation state and builds fresh draw orders from
 * that state. It can be built from explicit arguments, from an item type, from a key/value
 * dictionary, or by cloning a template with dictionary or colour overrides. Update advances an
 * internal timer scaled by speed and waits out initialDelay. It then steps sprite-sheet frames and
 * integrates position, rotation, scale and alpha, and returns true once the effect should be
 * removed. Between updates, the getDrawOrderTexture overloads turn the current state into a
 * drawOrderTexture or drawOrderLine, hiding it outside its active window and snapping it to the
 * camera's pixel grid; drawLight draws the attached light with the same snapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Tactics
{
    public class drawOrderFX : drawOrder
    {
        public string ID;

        public string texture;
        public Rectangle sourceRect;

        /// <summary>
        /// Setting the delay shifts duration by the same change, so duration stays an end time on
        /// the same timer; e.g. duration 2 with the delay changed from 0 to 0.5 gives 2.5.
        /// Constructors that assign duration after this property replace the shifted value.
        /// </summary>
        private float InitialDelay; public float initialDelay { get { return InitialDelay; } set { duration += (value - InitialDelay); InitialDelay = value; } }
        public float speed;
        public float timePerFrame;

        /// <summary>
        /// End time, compared against timer, which starts at zero and also counts the delay; Update
        /// reports the effect finished once timer reaches it.
        /// </summary>
        public float duration;

        /// <summary>
        /// When stopAtDestination is set, Update zeroes velocity and acceleration on each axis
        /// separately as the position crosses this value on that axis; the position itself is not
        /// clamped to it.
        /// </summary>
        public Vector2? destinationPosition; //walks to it
        /// <summary>
        /// Update measures the distance from this value plus Game1.screenCenter, so in practice it
        /// acts as an offset from the screen centre.
        /// </summary>
        public Vector2? alphaZero_screenPos; //alpha falls off toward 0 based on distance from this position, if it isn't null. Position is in screen pixels.
        public Vector2 veloc; //velocity for position += veloc
        public Vector2 accel; //acceleration, for veloc += accel
        public float rotVeloc;
        public float rotAccel;
        public float scaleVeloc;
        public float scaleAccel;
        public float alphaVeloc;
        public float alphaAccel;

        /// <summary>
        /// These three strings are passed unchanged into every drawOrderTexture built here; the
        /// item constructor and setupDrawOrderItemTexture fill them from the item type.
        /// </summary>
        public string pR = ""; //overrides color with a multiply in the code for performance reason, for shader
        public string pG = "";
        public string pB = "";
        public Light light;
        /// <summary>
        /// The cloning constructors copy these lists into new lists, so a clone can change its
        /// lists without touching the template's.
        /// </summary>
        public List<string> spawnFXatEnd;
        public List<string> spawnFXatEndAoEID;
        public List<string> spawnFXatEnd_fReq;
        public List<bool> spawnFXatEndInheritRot;
        public List<float> spawnFXatEndInheritVeloc;
        /// <summary>
        /// When set, setupDrawOrderItemTexture overwrites rotVeloc and the throw entry in Data.FXs
        /// with the item's values on every draw of a throw_ texture.
        /// </summary>
        public bool useItemSpeedIfItemFX = true; //For throws/item fxs

        public bool actorSpriteFX = false;
        public string actorID = "";
        /// <summary>
        /// Applies only while actorID is set and the position is in world units; Update then
        /// replaces the integrated position with the actor's position on each step.
        /// </summary>
        public bool trackActorPosition = false;
        public Vector2 offsetFromActorPosition = Vector2.Zero;

        /// <summary>
        /// Effect time since creation (elapsed time times the absolute speed), delay included;
        /// frameTimer counts only time after the delay, minus whole frames already consumed.
        /// </summary>
        float timer = 0;
        float frameTimer = 0;
        public bool positionIsScreenPosition = false;
        public float alphaZero_dropoffScreenDist = 0; //the distance in pixels away from alphaZero_screenPos should dropoff from 100% alpha to 0% alpha. Higher numbers = long slope, small numbers = short slope

        public bool removeAtDestination = false;
        public bool stopAtDestination = true;

        public bool flickerEveryFrame = false;
        /// <summary>
        /// Toggled on each draw-order request while flickerEveryFrame is set, so the effect is
        /// hidden on every other request.
        /// </summary>
        bool flickering = false;

        //Rotations
        public bool addRotToTextureID = false;//appends the current rotation to the texture name, for pre-rendering
        /// <summary>
        /// Rotation becomes the template particle's rotation plus the velocity angle, so this needs
        /// ID to be a key in Data.particles.
        /// </summary>
        public bool rotateBasedOnVelocity = false;
        public float roundRotToNearest = 0;

        /// <summary>
        /// Grid step in multiples of camera scale; 0 turns snapping off in getPositionSnapResults.
        /// </summary>
        public int snapTexToNearestPixel = 1;
        public bool addTileHeightDepth = true; //add tileHeight/terrainHeight as depth
        public bool useTerrainDepth = false;
        public bool useActorDepth = false;
        /// <summary>
        /// Used only with useTerrainDepth: each unit subtracts 0.000001 from the terrain depth.
        /// </summary>
        public float depthMod = 0;

        public bool loop = true;

        public bool ignoreDarkness = false;
        public bool highlight = false;
        public bool scaleLightSizeWithScale = false;
        public bool scaleLightAlphaWithAlpha = false;

        /// <summary>
        /// Wraps the position back past the far X or Y edge of the zone and draws a second copy
        /// behind that edge; needs the template in Data.particles.
        /// </summary>
        public bool loopAroundZoneEdge = false;

        public bool drawOnlyIfRoofsAreDrawn = false;

        /// <summary>
        /// A nonzero value replaces the drawn X with position.X times camera tileScale plus the
        /// camera's parallax offset for this width.
        /// </summary>
        public float zoneParallaxWidth = 0;
        public bool useTileTerrainData = false;

        /// <summary>
        /// Update does nothing during a pause unless this is set; the non-dictionary constructors
        /// set it when the effect is created during a pause.
        /// </summary>
        public bool playWhileGameIsPaused = false;

        /// <summary>
        /// A null sourceRect selects the whole texture, so texture must already be a key in
        /// Game1.textures; depth is clamped to 0..1.
        /// </summary>
        public drawOrderFX(string ID, string texture, Vector2 worldPos, Rectangle? sourceRect, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth, 
            Vector2 veloc, Vector2 accel, float speed = 1, float timePerFrame = 0, float initialDelay = 0, float duration = 1, float rotVeloc = 0, float rotAccel = 0, float scaleVeloc = 0, float scaleAccel = 0, float alphaVeloc = 0, float alphaAccel = 0)
        {
            spawnFXatEnd = new();
            spawnFXatEndAoEID = new();
            spawnFXatEnd_fReq = new();
            spawnFXatEndInheritRot = new();
            spawnFXatEndInheritVeloc = new();

            this.ID = ID;
            this.texture = texture;
            this.position = worldPos;
            if (sourceRect is Rectangle rect)
                this.sourceRect = rect;
            else
                this.sourceRect = Game1.textures[texture].Bounds;

            // alpha holds the float value that Update integrates; color.A is rebuilt from it on
            // each step.
            this.color = color; alpha = color.A;
            this.rotation = rotation;
            this.origin = origin;
            this.scale = scale;
            this.sprEffect = sprEffect;
            this.depth = Math.Max(0, Math.Min(1f, depth));

            this.speed = speed;
            this.timePerFrame = timePerFrame;
            // initialDelay goes through the property, but duration is assigned afterwards, so
            // duration ends up exactly as passed; e.g. delay 0.5 and duration 1 leave the effect
            // active from timer 0.5 to 1.
            this.initialDelay = initialDelay;
            this.duration = duration;
            this.veloc = veloc;
            this.accel = accel;
            this.rotVeloc = rotVeloc;
            this.rotAccel = rotAccel;
            this.scaleVeloc = scaleVeloc;
            this.scaleAccel = scaleAccel;
            this.alphaVeloc = alphaVeloc;
            this.alphaAccel = alphaAccel;

            if (useTerrainDepth)
                depth = Game1.camera.getDepthAtScreenPosition(Game1.camera.getScreenPositionAtTileCoord(new TileCoord(position)));
            if (rotateBasedOnVelocity)
                if (veloc != Vector2.Zero)
                    rotation = Data.particles[ID].rotation+Data.Vector2ToAngle(veloc);

            light = new Light();

            // An effect created while the game is paused keeps animating through that pause.
            if (Game1.paused)
                playWhileGameIsPaused = true;
        }

        /// <summary>
        /// Starts from the shared items sheet, then takes the item type's source rectangle, its own
        /// texture if one is named, and its shader strings; itemTypeID must be a key in
        /// Data.itemTypes.
        /// </summary>
        public drawOrderFX(string ID, string itemTypeID, Vector2 worldPos, Color color, float rotation, Vector2 origin, float scale, SpriteEffects sprEffect, float depth,
            Vector2 veloc, Vector2 accel, float speed = 1, float timePerFrame = 0, float initialDelay = 0, float duration = 1, float rotVeloc = 0, float rotAccel = 0, float scaleVeloc = 0, float scaleAccel = 0, float alphaVeloc = 0, float alphaAccel = 0) :
            this(ID, "items", worldPos, null, color, rotation, origin, scale, sprEffect, depth, veloc, accel, speed, timePerFrame, initialDelay, duration, rotVeloc, rotAccel, scaleVeloc, scaleAccel, alphaVeloc, alphaAccel)
        {
            sourceRect = Data.itemTypes[itemTypeID].getSourceRect();
            if (!string.IsNullOrEmpty(Data.itemTypes[itemTypeID].texture))
                texture = Data.itemTypes[itemTypeID].texture;
            pR = Data.itemTypes[itemTypeID].pR;
            pG = Data.itemTypes[itemTypeID].pG;
            pB = Data.itemTypes[itemTypeID].pB;
        }
        /// <summary>
        /// Sets every default first, so createObjectFromDict only has to supply the keys present in
        /// v; texture defaults to pixel and the light to Light.None.
        /// </summary>
        public drawOrderFX(Dictionary<string, string> v)
        {
            spawnFXatEnd = new();
            spawnFXatEndAoEID = new();
            spawnFXatEnd_fReq = new();
            spawnFXatEndInheritRot = new();
            spawnFXatEndInheritVeloc = new();

            texture = "pixel";
            position = Vector2.Zero;
            color = Color.White; alpha = color.A;
            rotation = 0;
            origin = Vector2.Zero;
            scale = 1;
            sprEffect = SpriteEffects.None;
            depth = 0;
            speed = 1;
            timePerFrame = 1;
            initialDelay = 0;
            duration = 1;
            veloc = Vector2.Zero;
            accel = Vector2.Zero;
            rotVeloc = 0;
            rotAccel = 0;
            scaleVeloc = 0;
            scaleAccel = 0;
            alphaVeloc = 0;
            alphaAccel = 0;
            light = Light.None;

            DataManager.createObjectFromDict<drawOrderFX>(this, v);
        }

        /// <summary>
        /// Copies the template's appearance, motion and most flags, then lets v override them.
        /// Fields not copied here stay at their initializers unless v sets them, for example
        /// destinationPosition, alphaZero_screenPos, flickerEveryFrame, actorID, depthMod,
        /// loopAroundZoneEdge and the timers.
        /// </summary>
        public drawOrderFX(Dictionary<string, string> v, drawOrderFX cloneFrom)
        {
            ID = cloneFrom.ID;

            spawnFXatEnd = new(cloneFrom.spawnFXatEnd);
            spawnFXatEndAoEID = new(cloneFrom.spawnFXatEndAoEID);
            spawnFXatEnd_fReq = new(cloneFrom.spawnFXatEnd_fReq);
            spawnFXatEndInheritRot = new(cloneFrom.spawnFXatEndInheritRot);
            spawnFXatEndInheritVeloc = new(cloneFrom.spawnFXatEndInheritVeloc);

            texture = cloneFrom.texture;
            position = cloneFrom.position;
            sourceRect = new Rectangle(cloneFrom.sourceRect.X, cloneFrom.sourceRect.Y, cloneFrom.sourceRect.Width, cloneFrom.sourceRect.Height);

            color = cloneFrom.color; alpha = color.A;
            rotation = cloneFrom.rotation;
            origin = cloneFrom.origin;
            scale = cloneFrom.scale;
            sprEffect = cloneFrom.sprEffect;
            depth = cloneFrom.depth;

            actorSpriteFX = cloneFrom.actorSpriteFX;
            trackActorPosition = cloneFrom.trackActorPosition;
            offsetFromActorPosition = cloneFrom.offsetFromActorPosition;

            addTileHeightDepth = cloneFrom.addTileHeightDepth;
            rotateBasedOnVelocity = cloneFrom.rotateBasedOnVelocity;
            useTerrainDepth = cloneFrom.useTerrainDepth;
            useActorDepth = cloneFrom.useActorDepth;
            snapTexToNearestPixel = cloneFrom.snapTexToNearestPixel;
            loop = cloneFrom.loop;
            useTileTerrainData = cloneFrom.useTileTerrainData;
            scaleLightSizeWithScale = cloneFrom.scaleLightSizeWithScale;
            scaleLightAlphaWithAlpha = cloneFrom.scaleLightAlphaWithAlpha;

            speed = cloneFrom.speed;
            timePerFrame = cloneFrom.timePerFrame;
            initialDelay = cloneFrom.initialDelay;
            // The property set above makes duration equal to the delay, and this line replaces it
            // with the template's duration plus its delay; e.g. template delay 0.5 and duration 1
            // give the clone an end time of 1.5.
            duration = cloneFrom.duration + cloneFrom.initialDelay;
            veloc = cloneFrom.veloc;
            accel = cloneFrom.accel;
            rotVeloc = cloneFrom.rotVeloc;
            rotAccel = cloneFrom.rotAccel;
            scaleVeloc = cloneFrom.scaleVeloc;
            scaleAccel = cloneFrom.scaleAccel;
            alphaVeloc = cloneFrom.alphaVeloc;
            alphaAccel = cloneFrom.alphaAccel;
            pR = cloneFrom.pR;
            pG = cloneFrom.pG;
            pB = cloneFrom.pB;
            ignoreDarkness = cloneFrom.ignoreDarkness;

            // These read the flags copied above, so they must come after them; rotation by
            // velocity needs ID in Data.particles.
            if (useTerrainDepth)
                depth = Game1.camera.getDepthAtScreenPosition(Game1.camera.getScreenPositionAtTileCoord(new TileCoord(position)));
            if (rotateBasedOnVelocity)
                if (veloc != Vector2.Zero)
                    rotation = Data.particles[ID].rotation + Data.Vector2ToAngle(veloc);

            light = new Light(ref cloneFrom.light);

            // Dictionary values are applied last, so they win over everything copied from the
            // template, but the depth and rotation computed above are not recomputed.
            DataManager.createObjectFromDict<drawOrderFX>(this, v);
        }

        /// <summary>
        /// Copies the template the same way as the dictionary clone, but with no overrides. Passing
        /// Color.White keeps the template's colour; any other colour replaces it, alpha included.
        /// </summary>
        public drawOrderFX(drawOrderFX cloneFrom, Color color)
        {
            ID = cloneFrom.ID;

            spawnFXatEnd = new(cloneFrom.spawnFXatEnd);
            spawnFXatEndAoEID = new(cloneFrom.spawnFXatEndAoEID);
            spawnFXatEnd_fReq = new(cloneFrom.spawnFXatEnd_fReq);
            spawnFXatEndInheritRot = new(cloneFrom.spawnFXatEndInheritRot);
            spawnFXatEndInheritVeloc = new(cloneFrom.spawnFXatEndInheritVeloc);

            texture = cloneFrom.texture;
            position = cloneFrom.position;
            sourceRect = cloneFrom.sourceRect;

            if (color != Color.White) { this.color = color; alpha = color.A; } else { this.color = cloneFrom.color; alpha = this.color.A; }
            rotation = cloneFrom.rotation;
            origin = cloneFrom.origin;
            scale = cloneFrom.scale;
            sprEffect = cloneFrom.sprEffect;
            depth = cloneFrom.depth;

            actorSpriteFX = cloneFrom.actorSpriteFX;
            trackActorPosition = cloneFrom.trackActorPosition;
            offsetFromActorPosition = cloneFrom.offsetFromActorPosition;

            addTileHeightDepth = cloneFrom.addTileHeightDepth;
            rotateBasedOnVelocity = cloneFrom.rotateBasedOnVelocity;
            useTerrainDepth = cloneFrom.useTerrainDepth;
            useActorDepth = cloneFrom.useActorDepth;
            snapTexToNearestPixel = cloneFrom.snapTexToNearestPixel;
            loop = cloneFrom.loop;
            useTileTerrainData = cloneFrom.useTileTerrainData;
            scaleLightSizeWithScale = cloneFrom.scaleLightSizeWithScale;
            scaleLightAlphaWithAlpha = cloneFrom.scaleLightAlphaWithAlpha;

            speed = cloneFrom.speed;
            timePerFrame = cloneFrom.timePerFrame;
            initialDelay = cloneFrom.initialDelay;
            // Same end-time rule as the dictionary clone: the template's duration plus its delay.
            duration = cloneFrom.duration + cloneFrom.initialDelay;
            veloc = cloneFrom.veloc;
            accel = cloneFrom.accel;
            rotVeloc = cloneFrom.rotVeloc;
            rotAccel = cloneFrom.rotAccel;
            scaleVeloc = cloneFrom.scaleVeloc;
            scaleAccel = cloneFrom.scaleAccel;
            alphaVeloc = cloneFrom.alphaVeloc;
            alphaAccel = cloneFrom.alphaAccel;
            pR = cloneFrom.pR;
            pG = cloneFrom.pG;
            pB = cloneFrom.pB;
            ignoreDarkness = cloneFrom.ignoreDarkness;

            if (useTerrainDepth)
                depth = Game1.camera.getDepthAtScreenPosition(Game1.camera.getScreenPositionAtTileCoord(new TileCoord(position)));
            if (rotateBasedOnVelocity)
                if (veloc != Vector2.Zero)
                    rotation = Data.particles[ID].rotation + Data.Vector2ToAngle(veloc);

            light = new Light(ref cloneFrom.light);

            if (Game1.paused)
                playWhileGameIsPaused = true;
        }

        /// <summary>
        /// Advances the effect by elapsedTime and returns true when it should be removed. That
        /// happens at the end time, when scale or alpha reaches zero, or on arrival when
        /// removeAtDestination is set. While paused, it returns false without changing anything
        /// unless playWhileGameIsPaused is set.
        /// </summary>
        public bool Update(float elapsedTime)
        {
            if (Game1.paused && playWhileGameIsPaused == false)
                return false;

            bool result = false;

            //Internal elapsedTime
            float addTime = elapsedTime * (float)Math.Abs(speed);
            float oldTimer = timer;
            // Time runs forward whatever the sign of speed, and a negative speed only reverses
            // frame order; a speed of 0 freezes timer, frames and motion.
            timer += addTime;
            // On the step that crosses the delay, frameTimer is seeded with the negative
            // remainder, so after the += below it holds only the time past the delay; e.g. delay
            // 1, old timer 0.9 and a step of 0.3 give -0.1, then 0.2.
            if (timer >= initialDelay && timer - addTime < initialDelay)
            {
                frameTimer = (timer - addTime) - initialDelay;
            }

            if (timer >= initialDelay)
            {
                // Once the end time is reached nothing else is updated; the effect only reports
                // that it is finished.
                if (timer >= duration)
                {
                    result = true;
                }
                else
                {
                    // Runs on the step that crosses the delay, or on the first step of an
                    // undelayed effect, to bind it to its actor; with speed 0 and no delay, timer
                    // stays 0, so this repeats on every step.
                    if (oldTimer < initialDelay || (initialDelay == 0 && oldTimer == 0))
                        initialDelayEnded();

                    //Animation
                    frameTimer += addTime;
                    // Consumes whole frames, so one long step can advance several. Frames run left
                    // to right, then top to bottom, in sourceRect-sized cells; e.g. a 64-wide
                    // sheet with 16-wide frames steps X through 0, 16, 32, 48 and then moves to
                    // the next row. With loop off, the last cell stays.
                    while (timePerFrame > 0 && frameTimer > timePerFrame)
                    {
                        frameTimer -= timePerFrame;
                        Texture2D tex;
                        // A texture missing from Game1.textures still uses up the frame time but
                        // leaves sourceRect unchanged.
                        if (Game1.textures.TryGetValue(texture,out tex))
                        {
                            if (speed > 0)
                            {
                                if (sourceRect.X + sourceRect.Width < tex.Width) { sourceRect.X += sourceRect.Width; }
                                else if (sourceRect.Y + sourceRect.Height < tex.Height) { sourceRect.X = 0; sourceRect.Y += sourceRect.Height; }
                                else if (loop) { sourceRect.X = 0; sourceRect.Y = 0; }
                            }
                            else
                            {
                                // Reverse order: one cell left, then the last cell of the previous
                                // row, then with loop the bottom-right cell.
                                if (sourceRect.X > 0) { sourceRect.X -= sourceRect.Width; }
                                else if (sourceRect.Y > 0) { sourceRect.X = tex.Width - sourceRect.Width; sourceRect.Y -= sourceRect.Height; }
                                else if (loop) { sourceRect.X = tex.Width - sourceRect.Width; sourceRect.Y = tex.Height - sourceRect.Height; }
                            }
                        }
                    }

                    //Movement
                    Vector2 oldPosition = position;
                    // Explicit Euler: the position moves with the velocity from before this step's
                    // acceleration, and rotation works the same way.
                    position += veloc * addTime;
                    veloc += accel * addTime;
                    rotation += rotVeloc * addTime;
                    rotVeloc += rotAccel * addTime;
                    // Actor tracking overrides the integrated position, with the actor's offset
                    // divided by tile size to match world units; if the actor is not found, the
                    // integrated position stays.
                    if (trackActorPosition)
                        if (!positionIsScreenPosition)
                        {
                            if (actorID != "")
                            {
                                Actor a;
                                a = ZoneManager.I.getActor(actorID);
                                if (a != null) { position = a.position + a.offset / Game1.tileSize + offsetFromActorPosition; }
                            }
                        }
                    if (useTerrainDepth)
                    {
                        depth = Game1.camera.getDepthAtScreenPosition(Game1.camera.getScreenPositionAtTileCoord(new TileCoord(position)));
                        // Each unit of depthMod lowers the terrain depth by one millionth.
                        depth += depthMod * -0.000001f;
                    }

                    drawOrderFX defaultParticle;
                    // Template for this ID; it stays null for an unknown ID and is read only by
                    // the velocity-rotation and zone-wrap branches below.
                    Data.particles.TryGetValue(ID, out defaultParticle);
                    if (rotateBasedOnVelocity)
                        if (veloc != Vector2.Zero)
                        {
                            rotation = defaultParticle.rotation + Data.Vector2ToAngle(veloc);
                        }
                    // A nonzero step snaps rotation through Data.getNearestRot.
                    if (roundRotToNearest != 0)
                        rotation = Data.getNearestRot(rotation, roundRotToNearest, -360);

                    if (loopAroundZoneEdge)
                    {
                        // Wraps only past the far edge. It subtracts the larger of the effect's
                        // width in tiles and the zone width, which is normally one zone width;
                        // e.g. sizeX 20 and X 20.5 give 0.5.
                        if (position.X >= ZoneManager.I.z.sizeX)
                        {
                            float fxWidth = Math.Max(defaultParticle.scale * sourceRect.Width / Game1.tileSize, ZoneManager.I.z.sizeX);
                            position.X -= fxWidth;
                        }
                        if (position.Y >= ZoneManager.I.z.sizeY)
                        {
                            float fxHeight = Math.Max(defaultParticle.scale * sourceRect.Height / Game1.tileSize, ZoneManager.I.z.sizeY);
                            position.Y -= fxHeight;
                        }
                    }


                    scale += scaleVeloc * addTime;
                    scaleVeloc += scaleAccel * addTime;
                    if (destinationPosition is Vector2 vector)
                    {
                        // A crossing on X is a strict sign change of the offset to the
                        // destination, so landing exactly on it does not count. Removal also needs
                        // the new position to be within one unit of the destination.
                        if (((oldPosition - destinationPosition.Value).X > 0) && ((position - destinationPosition.Value).X < 0)
                            || ((oldPosition - destinationPosition.Value).X < 0 && (position - destinationPosition.Value).X > 0))
                        {
                            if (stopAtDestination == true)
                            {
                                veloc.X = 0;
                                accel.X = 0;
                            }
                            if (removeAtDestination)
                                if ((position - destinationPosition.Value).LengthSquared() < 1)
                                {
                                    color.A = 0;
                                    alpha = 0;
                                    return true;
                                }
                        }
                        // The Y test rebuilds the previous Y as position minus the current
                        // velocity step, rather than using oldPosition.
                        if (((position - veloc*addTime - destinationPosition.Value).Y > 0) && ((position - destinationPosition.Value).Y < 0)
                            || ((position - veloc * addTime - destinationPosition.Value).Y < 0 && (position - destinationPosition.Value).Y > 0))
                        {
                            if (stopAtDestination == true)
                            {
                                veloc.Y = 0;
                                accel.Y = 0;
                            }
                            if (removeAtDestination)
                                if ((position - destinationPosition.Value).LengthSquared() < 1)
                                {
                                    color.A = 0;  
                                    return true;
                                }
                        }
                    }

                    // alpha accumulates the fractional changes; color.A is rebuilt from it on each
                    // step, so the distance fade below lasts only one step.
                    alpha = Math.Min(255, Math.Max(0, alpha + alphaVeloc * addTime));
                    color.A = (byte)(alpha);
                    alphaVeloc += alphaAccel * addTime;

                    if (alphaZero_screenPos is Vector2 basePos)
                    {
                        Vector2 loc = position;
                        if (positionIsScreenPosition == false)
                            loc = Game1.camera.getScreenPositionAtTileVector2(position);
                        // Distance in screen pixels from screenCenter plus alphaZero_screenPos.
                        // Inside the dropoff radius, alpha rises linearly from 0 at the point,
                        // capped at 254; e.g. dropoff 100 and distance 50 give 127.
                        float dist = ((basePos + Game1.screenCenter - loc)).Length();
                        if (dist < alphaZero_dropoffScreenDist)
                            color.A = (byte)Math.Min((byte)254, (byte)(dist / alphaZero_dropoffScreenDist * 255));
                    }

                    // A fully faded or shrunk effect finishes, including one sitting on the
                    // alphaZero point, where the fade above gives alpha 0.
                    if (scale <= 0 || color.A <= 0)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new drawOrderTexture from the current state for the caller to queue; position
        /// and depth come from the caller, and zone wrapping may queue an extra copy here. Each
        /// call also toggles flicker and, for throw_ textures, reloads item data.
        /// </summary>
        public drawOrder getDrawOrderTexture(Vector2 position, float depth)
        {
            float finalScale = scale;
            float finalRotation = rotation;
            string finalTexture = texture;
            //Early flickering
            {
                // Scale 0 hides the effect before its delay ends and after its end time, whether
                // or not Update has run.
                if (timer < initialDelay)
                    finalScale = 0;
                if (timer > duration)
                    finalScale = 0;
            }
            // A nonzero depth on the effect wins over the caller's depth; 0 means the caller's
            // depth is used.
            if (this.depth != 0)
                depth = this.depth;
            // Throw effects draw the item's sheet (items, unless the item type names a texture),
            // with sourceRect and shader strings reloaded by setupDrawOrderItemTexture.
            if (texture.StartsWith("throw_"))
            {
                var itemType = setupDrawOrderItemTexture();
                string itemTexture = "items";
                if (!string.IsNullOrEmpty(Data.itemTypes[itemType].texture))
                    itemTexture = Data.itemTypes[itemType].texture;
                finalTexture = itemTexture;
            }
            // Picks a texture pre-rendered for the current angle and draws it unrotated; e.g.
            // rotation -90 looks up name_270 and 450 looks up name_90.
            if (addRotToTextureID) { finalTexture = finalTexture + "_" + ((rotation + 360) % 360).ToString(); finalRotation = 0; }
            // A texture name missing from Game1.textures draws nothing, through scale 0.
            if (!Game1.textures.ContainsKey(finalTexture)) finalScale = 0;
            // The stored colour goes through FromNonPremultiplied, so it is treated as straight
            // alpha.
            drawOrder drawTexture = new drawOrderTexture(finalTexture, position, sourceRect, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), finalRotation, origin, finalScale, sprEffect, depth, pR, pG, pB, highlight);
            if (flickerEveryFrame) flickering = !flickering;
            if (flickering)
            {
                drawTexture.color = Color.Transparent;
                drawTexture.scale = 0;
            }
            // Hidden before the delay ends, at zero alpha or scale, or when roofs are required but
            // not being drawn.
            if (!shouldThisFXBeDrawn()) drawTexture.scale = 0;
            // When the effect overlaps the far edge, a second copy is queued here, shifted back by
            // the larger of its drawn width plus 1 and the zone width in pixels at this scale. X
            // is checked first and only one axis gets a copy, which goes to the no-darkness queue
            // or the normal queue.
            if (drawTexture.scale != 0)
                if (loopAroundZoneEdge)
                {
                    //Coordinate has already been looped back around, now we place another image behind to give the illusion of it visually crossing the edge.
                    if (this.position.X + sourceRect.Width / Game1.tileSize >= ZoneManager.I.z.sizeX)
                    {
                        float width = Math.Max(sourceRect.Width*(float)finalScale + 1, ZoneManager.I.z.sizeX * Game1.tileSize *(float)finalScale);
                        drawOrderTexture newDrawOrder = new(finalTexture, position - new Vector2(width, 0), sourceRect, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), finalRotation, origin, finalScale, sprEffect, depth, pR, pG, pB, highlight);
                        if (ignoreDarkness)
                            Game1.drawQueueIgnoreDarkness.Add(newDrawOrder);
                        else
                            Game1.addToDrawQueue(newDrawOrder);
                    }
                    else if (this.position.Y + sourceRect.Height / Game1.tileSize >= ZoneManager.I.z.sizeY)
                    {
                        float height = Math.Max(sourceRect.Height * (float)finalScale+1, ZoneManager.I.z.sizeY * Game1.tileSize *(float)finalScale);
                        drawOrderTexture newDrawOrder = new(finalTexture, position - new Vector2(0, height), sourceRect, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), finalRotation, origin, finalScale, sprEffect, depth, pR, pG, pB, highlight);
                        if (ignoreDarkness)
                            Game1.drawQueueIgnoreDarkness.Add(newDrawOrder);
                        else
                            Game1.addToDrawQueue(newDrawOrder);
                    }
                }

            if(zoneParallaxWidth != 0)
            {
                // Replaces only X, and computes it from this effect's own position rather than the
                // caller's.
                float offset = Game1.camera.getParallaxOffset(ZoneManager.I.z, Game1.screenRectangle, zoneParallaxWidth);
                drawTexture.position.X = this.position.X * Game1.camera.tileScale + offset;
            }

            // Snapping comes last, after any wrap copy was queued, so that copy keeps its
            // unsnapped position.
            drawTexture.position = getPositionSnapResults(drawTexture.position, Game1.camera.scale);
            return drawTexture;
        }
        /// <summary>
        /// Necessary to pass in different information for certain color and line sources.
        /// </summary>
        public drawOrder getDrawOrderTexture(Vector2 position, Vector2 position2, float depth)
        {
            // For the texture named line, draws a segment from position to position2 with
            // finalScale as its thickness. Other textures follow the single-position path, but
            // without the depth override, missing-texture check, zone wrap or parallax.
            float finalScale = scale;
            //Early flickering
            {
                if (timer < initialDelay)
                    finalScale = 0;
                if (timer > duration)
                    finalScale = 0;
            }
            drawOrder drawTexture;
            if (texture == "line")
                drawTexture = new drawOrderLine(position, position2, finalScale, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), depth);
            else if (texture.StartsWith("throw_"))
            {
                var itemType = setupDrawOrderItemTexture();
                string itemTexture = "items";
                if (!string.IsNullOrEmpty(Data.itemTypes[itemType].texture))
                    itemTexture = Data.itemTypes[itemType].texture;
                drawTexture = new drawOrderTexture(itemTexture, position, sourceRect, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), rotation, origin, finalScale, sprEffect, depth, pR,pG,pB,highlight);
            }
            else
                drawTexture = new drawOrderTexture(texture, position, sourceRect, Color.FromNonPremultiplied(color.R, color.G, color.B, color.A), rotation, origin, finalScale, sprEffect, depth, pR, pG, pB, highlight);
            if (addRotToTextureID) { drawOrderTexture drawTextureTmp = (drawOrderTexture)drawTexture; drawTextureTmp.texture = drawTextureTmp.texture + "_" + ((rotation + 360) % 360).ToString(); drawTexture.rotation = 0; }
            if (flickerEveryFrame) flickering = !flickering;
            if (flickering)
            {
                drawTexture.color = Color.Transparent;
                drawTexture.scale = 0;
            }
            if (!shouldThisFXBeDrawn()) drawTexture.scale = 0;
            drawTexture.position = getPositionSnapResults(drawTexture.position, Game1.camera.scale);
            return drawTexture;
        }
        /// <summary>
        /// The scale here adjusts the radius of the light, whereas (in the case of a screen-covering rectangle) the position adjusts it
        /// </summary>
        public void drawLight(Vector2 drawPt, float scale, float alpha)
        {
            // Snaps using the passed scale as the grid factor, then hands the effect's rotation to
            // the light.
            drawPt = getPositionSnapResults(drawPt, scale);
            light.Draw(drawPt, scale, rotation, alpha);
        }

        private Vector2 getPositionSnapResults(Vector2 position, float scale)
        {
            // Rounds, then floors the position to a grid of ratio screen pixels aligned to the
            // camera's offset from the top-left tile, then adds 1. The screen-sized bias keeps
            // nearby negative values positive before %. E.g. ratio 2, offset 0, width 800: X 6
            // gives 1606 % 2 = 0, back to 6, then 7; X 5 gives 4, then 5.
            if (snapTexToNearestPixel != 0)
            {
                position.X = (float)Math.Round(position.X);
                position.Y = (float)Math.Round(position.Y);
                float ratio = scale * snapTexToNearestPixel;
                float offsetX = Game1.camera.screenEdgeToTopLeftTileX % ratio;
                float offsetY = Game1.camera.screenEdgeToTopLeftTileY % ratio;
                position.X += Game1.screenRectangle.Width * ratio;
                position.Y += Game1.screenRectangle.Height * ratio;
                position.X -= ((Math.Abs(position.X) + offsetX) % ratio);
                position.Y -= ((Math.Abs(position.Y) + offsetY) % ratio);
                position.X -= Game1.screenRectangle.Width * ratio;
                position.Y -= Game1.screenRectangle.Height * ratio;
                position.X++;
                position.Y++;
            }
            return position;
        }

        #region FX updates

        /// <summary>
        /// Strips the six-character throw_ prefix to get the item type ID, which must be in
        /// Data.itemTypes, and loads that type's source rectangle and shader strings into this
        /// effect. Weapons and armour copy pR into pG. When useItemSpeedIfItemFX is set, it also
        /// writes the item's throw speed into the shared Data.FXs throw entry and replaces
        /// rotVeloc.
        /// </summary>
        public string setupDrawOrderItemTexture()
        {
            string itemType = texture.Remove(0, 6); //remove "throw_"
            ItemType i = Data.itemTypes[itemType];
            sourceRect = i.getSourceRect(false);
            pR = i.pR;
            pG = i.pG;
            pB = i.pB;
            if (i.itemCategory == ItemType.ItemCategory.weapon || i.itemCategory == ItemType.ItemCategory.armor) pG = pR;
            if (useItemSpeedIfItemFX)
            {
                Data.FXs["throw"].travelToTargetSpeed = i.getThrowSpeed();
                rotVeloc = i.getThrowRotVeloc();
            }
            return itemType;
        }

        #endregion

        /// <summary>
        /// Hidden before the delay ends, at zero alpha, at non-positive scale, or when
        /// drawOnlyIfRoofsAreDrawn is set and the camera is not drawing roofs; the callers check
        /// the end time themselves.
        /// </summary>
        public bool shouldThisFXBeDrawn()
        {
            if (timer < initialDelay || color.A == 0 || scale <= 0) return false;
            else if (drawOnlyIfRoofsAreDrawn && !Game1.camera.drawRoofs) return false;
            return true;
        }

        /// <summary>
        /// Binds an actor-linked effect to its actor; it does nothing without actorID or if the
        /// actor is not found. A texture equal to the actor's sprite copies the actor's current
        /// frame, rotation and position; otherwise the body part using that texture supplies frame,
        /// flip, rotation, depth and position.
        /// </summary>
        public void initialDelayEnded()
        {
            if (actorID != "")
            {
                Actor a;
                a = ZoneManager.I.getActor(actorID);
                if (a == null) return;
                if (texture == a.sprite)
                {
                    sourceRect = a.sourceRect;
                    rotation = a.actualRot;
                    // With no delay the effect keeps its spawn position and only gains the
                    // offsets; with a delay it starts from the actor's current position.
                    if (initialDelay > 0) position = a.position;
                    position += offsetFromActorPosition;
                    // Here the animator offset is divided by tile size only, while the body-part
                    // branch below also divides by camera scale.
                    position += a.animator.offset / Game1.tileSize;
                    // The directional offset is rotated by the actor's facing before conversion to
                    // tiles.
                    position += Data.RotateVector2(a.animator.directionalOffset, a.facingRot) / Game1.tileSize;
                    if (useActorDepth)
                        depth = Game1.camera.getActorDepth(a) + 0.0009999f;
                }
                else
                {
                    BodyPart b = a.getBodyPartByTexture(texture);
                    if (b != null)
                    {
                        // Frame size is 16 pixels plus the actor type's extra sprite width and
                        // height.
                        Vector2 dimensions = new(16 + Data.actorTypes_array[a.actorTypeIDnum].baseSpriteExtraWidth, 16 + Data.actorTypes_array[a.actorTypeIDnum].baseSpriteExtraHeight);
                        sprEffect = b.sprEffect;
                        sourceRect = b.getSourceRect((int)dimensions.X, (int)dimensions.Y, a.animator.getBodyPartFrame(b.partID), b.facingRot);
                        rotation = b.rotation + a.actualRot;
                        // Sits 0.0000099 above the body part's depth.
                        depth = b.depth + 0.0000099f;
                        sprEffect = b.sprEffect;
                        position = a.position;
                        position += offsetFromActorPosition;
                        position += a.animator.offset / (Game1.tileSize * Game1.camera.scale);
                        position += b.position / (Game1.tileSize * Game1.camera.scale);
                        position += b.offset / (Game1.tileSize * Game1.camera.scale);
                    }
                }
            }
        }
    }
}
