/*
 * Holds one item stack in the world or in an inventory, and looks up all of its type data through
 * IDnum in Data.itemTypes_array, so assigning ID is what switches an item's type and behaviour.
 * Items are built fresh, copied, or rebuilt from the key/value pairs that the ToString overloads
 * write, and each constructor settles unknown IDs, creates any container and resolves the encoded
 * quantity. Elements arrive through react, which runs matching reactions (actions, FX, spawns,
 * quantity changes) and may call changeID to turn the same object into another type. react and
 * changeID add items to ZoneManager.I.updateItems, and Update returns false once movement and
 * cooldowns have run out. Draw and Draw_listMode queue textures and strings, and the price,
 * palette and text helpers feed shops and tooltips from the type data plus any contained items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tactics.UI;
using static Tactics.InputManager;

namespace Tactics
{
    public class Item
    {
        /// <summary>
        /// Special quantities: an infinity stack (-2) is never used up.
        /// </summary>
        public enum itemQuantityTypes
        {
            infinity = -2,
        }

        private string _ID;
        /// <summary>
        /// Setting ID re-resolves IDnum, which every type lookup in this class reads; an ID missing
        /// from Data.itemTypes leaves IDnum at its previous value, which is why the constructors
        /// replace unknown IDs with "itemNotFound".
        /// </summary>
        public string ID 
        { 
            get { return _ID; }
            set {
                _ID = value;
                if (Data.itemTypes.ContainsKey(value))
                    IDnum = Data.itemTypes[value].IDnum;
            }
        }
        /// <summary>
        /// Index into Data.itemTypes_array, kept in step with ID only through the ID setter, so
        /// code should assign ID rather than this field.
        /// </summary>
        public int IDnum;
        /// <summary>
        /// Encoded stack size: -1 asks init_quantity for the type's starting quantity, -2 is an
        /// infinity stack, -11 to -19 is a spawn chance resolved by init_quantity, and any value
        /// below -10 is drawn as a fraction, e.g. -13 shows "3/10".
        /// </summary>
        public int quantity = -1;
        /// <summary>
        /// Remaining visual displacement in tiles; Draw subtracts movement * tileSize * scale from
        /// the draw point and Update shrinks it toward zero, so the sprite slides back into its
        /// tile.
        /// </summary>
        public Vector2 movement;
        /// <summary>
        /// When false, getDepthAdjustment leaves out the moving-item depth shift; Update sets it
        /// back to true each time the item leaves the update list.
        /// </summary>
        public bool canRaiseDepthWhileMoving = true;
        /// <summary>
        /// Per-instance draw offset added by getDrawAdjustment and saved as oX/oY; a non-zero
        /// offset on a type that blocks both walking and jumping also shifts depth.
        /// </summary>
        public Vector2 offset;
        public bool buried = false;
        public bool broken = false;
        public float rot;
        /// <summary>
        /// Either a storage container (container special property) or a small enhancement-slot
        /// container for weapons and armour, both made in init_container; stays null when the type
        /// needs neither.
        /// </summary>
        public Container container = null;
        /// <summary>
        /// Extra tile tied to this item: react can redirect its action here and measures pushes
        /// from it, and location items use it to find their Location record.
        /// </summary>
        public TileCoord specialInfoTC;
        /// <summary>
        /// Set by react after an action fires, so Update holds the cooldown while tile-affecter
        /// timers, queued actions or an action delay are still pending.
        /// </summary>
        private bool cantReactAgainUntilNoActionsExecuting = false;
        /// <summary>
        /// Reaction cooldown in seconds; while positive, react ignores every element except
        /// timerUp.
        /// </summary>
        public float cantReactAgainTimer = 0;
        /// <summary>
        /// Per-item outline request; Draw also outlines items when highlightAllItems is on, but the
        /// gold name in Draw_listMode follows only this flag.
        /// </summary>
        public bool highlight = false;
        public int index_temp = 0;

        /// <summary>
        /// Rewritten on every Draw call; they carry no state from one call to the next.
        /// </summary>
        private Rectangle sourceRect, destRect;
        SpriteEffects flip;

        /// <summary>
        /// Builds a fresh item: spawn adjustments may randomise rotation, offset and flip, and an
        /// explicit rot (any value but -1) then overrides them; quantity -1 becomes the type's
        /// starting quantity through init_quantity.
        /// </summary>
        public Item(string ID = "gp", int quantity = -1, float rot = -1, TileCoord specialInfoTC = null)
        {
            this.ID = ID;
            this.quantity = quantity;
            this.specialInfoTC = specialInfoTC;
            buried = false;
            offset = Vector2.Zero;
            handleSpawnAdjustments();
            if (rot != -1)
                this.rot = rot;
            // The fallback to "itemNotFound" happens before container and quantity setup, so those
            // read an existing type entry.
            if (!Data.itemTypes.ContainsKey(this.ID))
                this.ID = "itemNotFound";
            init_container();
            init_quantity();
            movement = Vector2.Zero;
            // getDrawAdjustment(true) counts the type's adjustSprite even before the flag is set;
            // if that or the offset is non-zero, drawPtAdjusted turns on so later plain
            // getDrawAdjustment() calls include the sprite adjustment.
            if (getDrawAdjustment(true) != Vector2.Zero)
                drawPtAdjusted = true;
        }
        /// <summary>
        /// Copy constructor: copies type, quantity, flags and offset, and assigns specialInfoTC by
        /// reference, while contained items are rebuilt one by one instead of being shared with the
        /// source.
        /// </summary>
        public Item(Item cloneFrom)
        {
            ID = cloneFrom.ID;
            quantity = cloneFrom.quantity;
            specialInfoTC = cloneFrom.specialInfoTC;
            buried = cloneFrom.buried;
            broken = cloneFrom.broken;
            offset = cloneFrom.offset;
            handleSpawnAdjustments();
            if (rot != -1)
                rot = cloneFrom.rot;
            if (!Data.itemTypes.ContainsKey(ID))
                ID = "itemNotFound";
            init_container();
            init_quantity();
            if (container != null)
            {
                // Each source item is recreated with this same constructor, which recurses into
                // any nested containers.
                foreach (Item i in cloneFrom.container.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.none, false))
                    container.addItem(new Item(i), -1, true);
            }
            movement = Vector2.Zero;
            if (getDrawAdjustment(true) != Vector2.Zero)
                drawPtAdjusted = true;
        }
        /// <summary>
        /// Rebuilds an item from a parsed save line. Both the short keys that ToString writes (q,
        /// r, bu, br, oX/oY, specialX/specialY) and the long forms are accepted, and a missing
        /// quantity means 1, which matches the overload that omits q when it equals 1. Spawn
        /// adjustments are not run here, so saved rotation and offset are kept unless
        /// replaceWith_toMake swaps the type.
        /// </summary>
        public Item(Dictionary<string, string> v)
        {
            ID = v["ID"];
            if (!Data.itemTypes.ContainsKey(ID))
                ID = "itemNotFound";
            if (v.ContainsKey("q"))
                quantity = int.Parse(v["q"]);
            else if (v.ContainsKey("quantity"))
                quantity = int.Parse(v["quantity"]);
            else
                quantity = 1;
            if (v.ContainsKey("r"))
                rot = float.Parse(v["r"]);
            else if (v.ContainsKey("rot"))
                rot = float.Parse(v["rot"]);
            else
                rot = 0;
            offset = Vector2.Zero;
            // oY is read whenever oX is present; both ToString overloads that write offsets always
            // write the pair together.
            if (v.ContainsKey("oX"))
                offset = new Vector2(float.Parse(v["oX"]), float.Parse(v["oY"]));
            init_container();
            // Saved quantities still pass through init_quantity, so a saved -1 or chance value is
            // resolved on load.
            init_quantity();
            if (v.ContainsKey("bu"))
                buried = bool.Parse(v["bu"]);
            else if (v.ContainsKey("buried"))
                buried = bool.Parse(v["buried"]);
            if (v.ContainsKey("br"))
                broken = bool.Parse(v["br"]);
            // alwaysBuried overrides whatever bu value was saved.
            if (hasSpecialProperty(ItemType.specialProperty.alwaysBuried))
                buried = true;
            if (hasSpecialProperty(ItemType.specialProperty.timer))
            {
                // A saved timer is restored as a paused ActTimer holding the remaining time; a
                // value of zero or less is not added to the zone's timers.
                if (v.ContainsKey("timer"))
                {
                    ActTimer at = new ActTimer(this, ZoneManager.I.z.getUnusedActTimerIDNum(), -1, -1, "", 0);
                    at.timer = float.Parse(v["timer"]);
                    at.paused = true;
                    if (at.timer > 0)
                        ZoneManager.I.z.actTimers.Add(at);
                }
            }
            if (v.ContainsKey("specialX"))
                specialInfoTC = new TileCoord(int.Parse(v["specialX"]), int.Parse(v["specialY"]));
            // Random replacement from toMake lists is skipped when the zone is entered through the
            // console, so the list item itself is kept.
            if (!ZoneManager.I.enteringZoneViaConsole)
                replaceWith_toMake();
            if (getDrawAdjustment(true) != Vector2.Zero)
                drawPtAdjusted = true;
        }

        /// <summary>
        /// Per-frame step for items in the update list; the return value says whether the item
        /// still needs updating. It does three independent jobs: decaying movement, counting down
        /// the reaction cooldown, and, for applyAVEffectsToTile types, reapplying the type's
        /// effects to actors on specialInfoTC.
        /// </summary>
        public bool Update(float elapsedTime)
        {
            bool stayInUpdateList = true;
            if (movement != Vector2.Zero)
            {
                Vector2 dir = movement;
                // Movement decays exponentially: movement (0,1) with elapsedTime 0.016 gives
                // moveAmt 0.16 and leaves 0.84; wiggleWhenMoved types decay at half that rate.
                Vector2 moveAmt = dir * elapsedTime * 10;
                if (hasSpecialProperty(ItemType.specialProperty.wiggleWhenMoved))
                    moveAmt *= .5f;
                movement -= moveAmt;
                // Components under about 0.1 snap to zero so the decay ends instead of approaching
                // zero forever.
                if (Math.Abs(movement.X) < 0.099999994f)
                    movement.X = 0;
                if (Math.Abs(movement.Y) < 0.099999994f)
                    movement.Y = 0;
                // Once settled, the cooldown is cleared as well, so a pushed item can react again
                // as soon as it stops.
                if (movement == Vector2.Zero)
                {
                    stayInUpdateList = false;
                    cantReactAgainTimer = 0;
                }
            }
            else if (cantReactAgainTimer >= 0)
            {
                // nonbattle holds only when no tile-affecter timers, no queued actions and no
                // pending action delay remain.
                bool nonbattle = (ZoneManager.I.getNumOf_tileAffecterTimers() <= 0 &&
                    ZoneManager.I.getNumOf_actionsToBeExecuted() <= 0 &&
                    ZoneManager.I.delayUntilNextAction <= 0);
                // Cooldowns set by an action only count down while nonbattle holds; any other
                // cooldown ticks every frame.
                if (!cantReactAgainUntilNoActionsExecuting || nonbattle)
                    cantReactAgainTimer -= elapsedTime;
                // If an action cooldown expires while actions are still running, it is re-armed at
                // 0.1 s and checked again, so the item cannot react in the middle of a sequence.
                if (cantReactAgainTimer <= 0)
                {
                    if (!cantReactAgainUntilNoActionsExecuting || nonbattle)
                        stayInUpdateList = false;
                    else
                        cantReactAgainTimer = .1f;
                }
            }
            // Effect items apply every effect of their type to each actor standing on
            // specialInfoTC on every frame, and stayInUpdateList is forced true so this method
            // never drops them from the list.
            if (hasSpecialProperty(ItemType.specialProperty.applyAVEffectsToTile))
            {
                List<Actor> oa = ZoneManager.I.getActorsAt(specialInfoTC, "", ID, false);
                foreach (Actor a in oa)
                {
                    foreach (ActorValueEffect ave in Data.itemTypes_array[IDnum].effects)
                    {
                        ActorValueEffect aveClone = new ActorValueEffect(ave);
                        ActorValue av = Data.avs[aveClone.actorValue];
                        // Each of the actor's reactions to the effect's actor value scales the
                        // clone: healing values use healMultiplier and healMod, harmful ones
                        // damageMultiplier and damageMod, and the field changed is duration when
                        // the actor value says reactions modify duration, magnitude otherwise.
                        foreach (ElementReaction er in a.getAllReactionsToElement(Element.none, aveClone.actorValue))
                        {
                            bool magnitudeIsHarm = false;
                            // A magnitude counts as harmful when its sign equals
                            // av.harmfulMagnitude, e.g. -5 against a harmfulMagnitude of -1.
                            if (Math.Sign(aveClone.magnitude) == av.harmfulMagnitude)
                                magnitudeIsHarm = true;
                            if (av.elementReactionModifiesDuration)
                            {
                                if (!magnitudeIsHarm)
                                {
                                    aveClone.duration *= er.healMultiplier;
                                    if (er.healMod != null)
                                        aveClone.duration += er.healMod.calculate(a, a, 1, true, 0, null, null, false);
                                }
                                else
                                {
                                    aveClone.duration *= er.damageMultiplier;
                                    if (er.damageMod != null)
                                        aveClone.duration += er.damageMod.calculate(a, a, 1, true, 0, null, null, false);
                                }
                            }
                            else
                            {
                                if (!magnitudeIsHarm)
                                {
                                    aveClone.magnitude *= er.healMultiplier;
                                    if (er.healMod != null)
                                        aveClone.magnitude += er.healMod.calculate(a, a, 1, true, 0, null, null, false);
                                }
                                else
                                {
                                    aveClone.magnitude *= er.damageMultiplier;
                                    if (er.damageMod != null)
                                        aveClone.magnitude += er.damageMod.calculate(a, a, 1, true, 0, null, null, false);
                                }
                            }
                        }
                        // The clone is applied in realtime, as non-stacking, with a duration of
                        // 100, each frame the item stays in the list.
                        aveClone.durationIsInRealtime = true;
                        aveClone.stacksWithSelf = false;
                        aveClone.duration = 100;
                        a.applyAVEffect(aveClone);
                    }
                }
                stayInUpdateList = true;
            }
            // Leaving the list restores canRaiseDepthWhileMoving for the next move.
            if (!stayInUpdateList)
                canRaiseDepthWhileMoving = true;
            return stayInUpdateList;
        }

        /// <summary>
        /// Queues the item's sprite for the world or icon view. drawPt is adjusted in stages:
        /// rolling-pin curvature when tileScaleY (-1 for none) differs from scaleX, raised-item and
        /// sprite adjustments, movement, then centring of oversized sprites. Depth is nudged by
        /// tiny constants so outlines, overlays and split halves sort consistently around the
        /// sprite. Buried and invisible items are drawn only when drawBuried is set, and
        /// drawQuantityNumbers switches to the icon look with count text.
        /// </summary>
        public void Draw(Vector2 drawPt, int X, int Y, Color color, float scaleX, float scaleY, float depth, float depthModMax,
            bool? forceIgnoreDarkness = null,
            bool drawQuantityNumbers = false, bool scale2xItemsDown = false, bool drawBuried = false,
            bool drawPrice = false, bool buyPrice = false,
            string pR = "", string pG = "", string pB = "",
            float tileScaleY = -1)
        {
            // Offsets below are scaled by scaleFix, which starts as the horizontal scale and is
            // halved only for scale2xItemsDown, while scaleX and scaleY may be swapped or adjusted
            // independently.
            float scaleFix = scaleX;
            Vector2 rollingPinAdj = Vector2.Zero;
            bool ignoreDarkness = false;
            bool drawLower = false;
            // When the tile row is squashed (tileScaleY at or below scaleFix), the item is shifted
            // to follow the curved ground unless it draws flat.
            if (!drawQuantityNumbers)
                if (tileScaleY <= scaleFix && tileScaleY != -1 && !hasSpecialProperty(ItemType.specialProperty.rollingPin_drawFlat))
                {
                    rollingPinAdj = get_rollingPinAdjustment(scaleFix, scaleY, tileScaleY);
                    drawPt += rollingPinAdj;
                }
            if (tileScaleY != -1)
            {
                // Flat-drawn types take the tile's vertical scale; at 90 or 270 degrees the two
                // scales swap so the rotated sprite is squashed along the right axis.
                if (hasSpecialProperty(ItemType.specialProperty.rollingPin_drawFlat))
                {
                    scaleY = tileScaleY;
                    if (rot == 90 || rot == 270)
                    {
                        float swap = scaleX;
                        scaleX = scaleY;
                        scaleY = swap;
                    }
                }
                // Near the horizon (scaleY at or below 0.5) these types are squashed by a further
                // half and moved down 2 units.
                if (hasSpecialProperty(ItemType.specialProperty.rollingPin_squishOnHorizon))
                    if (scaleY <= .5f)
                    {
                        scaleY /= 2;
                        drawPt.Y += 2;
                    }
            }
            if (hasSpecialProperty(ItemType.specialProperty.itemsOnSameTileAreRaised))
                drawPt -= getDrawAdjustment() * scaleFix;
            // Buried items appear only in buried views, greyed out, with a down-arrow marker
            // queued at a slightly smaller depth than the sprite.
            if (buried)
            {
                if (!drawBuried)
                    return;
                color = Color.DarkGray;
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_downArrow", drawPt, Color.White, scaleFix / 2, depth - .000009f));
            }
            // Invisible types are likewise shown only with drawBuried, and then in icon style with
            // count text.
            if (Data.itemTypes_array[IDnum].invisible)
            {
                if (!drawBuried)
                    return;
                drawQuantityNumbers = true;
            }
            if (Data.itemTypes_array[IDnum].ignoreDarkness)
                ignoreDarkness = true;
            // An explicit forceIgnoreDarkness, true or false, overrides the type's ignoreDarkness
            // setting.
            if (forceIgnoreDarkness.HasValue)
                ignoreDarkness = forceIgnoreDarkness.Value;
            // The adjustment is multiplied by scaleY / scaleX before scaleFix, so with scaleY 1
            // and scaleX 2 it is halved.
            Vector2 drawAdjustment = getDrawAdjustment() * (scaleY / scaleX) * scaleFix;
            getScaleAdjustment(ref scaleFix);
            if (drawAdjustment != Vector2.Zero)
                drawPt += drawAdjustment;
            // drawLower decides whether the type's depthMod is added: icon drawing never adds it,
            // and world drawing adds it unless the type has rollingPin_dontApplyDepthMod and the
            // tile is not stretched to at least scaleY.
            drawLower = !drawQuantityNumbers && (tileScaleY != -1 && tileScaleY >= scaleY ||
                !hasSpecialProperty(ItemType.specialProperty.rollingPin_dontApplyDepthMod));
            depth += getDepthAdjustment(drawLower, true, depthModMax);
            // Where depthMod was left out, rollingPin_scaleDepthMod types still get a share of it
            // in proportion to tileScaleY / scaleFix.
            if (!drawLower)
                if (tileScaleY != scaleFix)
                    if (hasSpecialProperty(ItemType.specialProperty.rollingPin_scaleDepthMod))
                        depth += getDepthAdjustment(true, true, depthModMax) * (tileScaleY / scaleFix);
            // drawPtBACKUP keeps the position before movement and oversize shifts; price tags, the
            // quest marker and extra sprites anchor to it.
            Vector2 drawPtBACKUP = drawPt;
            drawPt -= movement * Game1.tileSize * scaleFix;
            if (!drawQuantityNumbers)
                if (Data.itemTypes_array[IDnum].itemsOnSameTileAreRaised)
                {
                    // Subtracting -4 adds 4 * scaleFix to Y for types flagged
                    // itemsOnSameTileAreRaised, in world view only.
                    drawPt.Y -= -4 * scaleFix;
                }
            // Sprites larger than a tile shift left by half their extra width and up by their full
            // extra height, so they extend upward from the tile; e.g. spriteScaleMult (1,2) at
            // scaleFix 1 moves up one tileSize. With scale2xItemsDown every scale is halved first
            // and only half the extra height is removed.
            if (Data.itemTypes_array[IDnum].spriteScaleMult != Vector2.One)
            {
                if (scale2xItemsDown)
                {
                    scaleFix /= 2;
                    scaleX /= 2;
                    scaleY /= 2;
                    drawPt.X -= Game1.tileSize * (Data.itemTypes_array[IDnum].spriteScaleMult.X - 1) * scaleFix / 2;
                    drawPt.Y -= Game1.tileSize * (Data.itemTypes_array[IDnum].spriteScaleMult.Y - 1) * scaleFix / 2;
                }
                else
                {
                    drawPt.X -= Game1.tileSize * (Data.itemTypes_array[IDnum].spriteScaleMult.X - 1) * scaleFix / 2;
                    drawPt.Y -= Game1.tileSize * (Data.itemTypes_array[IDnum].spriteScaleMult.Y - 1) * scaleFix;
                }
            }
            bool highlight = this.highlight;
            // With highlightAllItems on, anything that can be picked up (no cannotBePickedUp,
            // weight 99 or less) or is interactive gets outlined.
            if (Globals.highlightAllItems)
                if (!hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp) && Data.itemTypes_array[IDnum].weight <= 99 || isInteractive())
                    highlight = true;
            // Semi-transparent types never highlight; drawFullAlphaIfForceIgnoreDarkness makes
            // them opaque when forceIgnoreDarkness is passed outside build mode.
            if (Data.itemTypes_array[IDnum].alpha != 255)
            {
                highlight = false;
                color.A = Data.itemTypes_array[IDnum].alpha;
                if (forceIgnoreDarkness != null)
                    if (InputManager.I.currentMode != gameMode.build)
                        if (hasSpecialProperty(ItemType.specialProperty.drawFullAlphaIfForceIgnoreDarkness))
                            color.A = 255;
            }
            flip = SpriteEffects.None;
            // A negative rot marks a horizontally flipped item; the same negative value is still
            // passed as the rotation.
            if (rot < 0)
                flip = SpriteEffects.FlipHorizontally;
            sourceRect = Data.itemTypes_array[IDnum].getSourceRect(X, Y, false, false, quantity);
            destRect = new Rectangle((int)drawPt.X, (int)drawPt.Y, (int)(sourceRect.Width * scaleX), (int)(sourceRect.Height * scaleY));
            // Squashed rows drop the top source row, and rollingPin_scaleHalf or
            // rollingPin_scaleMore stretch or shrink the destination. With scaleX 2, scaleY 1 and
            // scaleHalf, ratio is 0.5, so a destination 32 high grows by 16 and moves up 15.
            if (scaleY < scaleX)
            {
                sourceRect.Y++;
                sourceRect.Height--;
                if (hasSpecialProperty(ItemType.specialProperty.rollingPin_scaleHalf))
                {
                    float ratio = (scaleX - scaleY) * .5f;
                    int diff = (int)(destRect.Height * ratio);
                    destRect.Height += diff;
                    scaleY += ratio;
                    destRect.Y -= diff - 1;
                }
                else if (hasSpecialProperty(ItemType.specialProperty.rollingPin_scaleMore))
                {
                    float ratio = -(scaleX - scaleY) * .35f;
                    int diff = (int)(destRect.Height * ratio);
                    destRect.Height += diff;
                    scaleY += ratio;
                    destRect.Y += diff;
                }
                // Non-flat sprites are lowered by up to 20% of the source height; scaleX 2 and
                // scaleY 1.8 give min(0.2, 0.1) of a 32-high source, which is 3.
                if (!hasSpecialProperty(ItemType.specialProperty.rollingPin_drawFlat))
                {
                    int diff = (int)(sourceRect.Height * Math.Min(.2f, (scaleX - scaleY) * .5f));
                    destRect.Y += diff;
                }
            }
            // Split drawing first queues only the lower half of the source in the curved position;
            // the upper half is queued after the main sprite.
            if (tileScaleY < scaleX && tileScaleY != -1 && !drawQuantityNumbers)
                if (hasSpecialProperty(ItemType.specialProperty.rollingPin_drawSplit))
                {
                    //Update source rectangle and destination rectangle to match draw pt of bottom part
                    sourceRect.Height /= 2;
                    sourceRect.Y += sourceRect.Height;
                    destRect.Y += (int)(sourceRect.Height * scaleY);
                    destRect.Height = (int)(sourceRect.Height * scaleY);
                }
            // funmode makes every item use texture index 0.
            int tIDnum = Data.itemTypes_array[IDnum].textureIDnum;
            if (Globals.funmode)
                tIDnum = 0;
            string _pR = getpR();
            string _pG = getpG();
            string _pB = getpB();
            // Types that inherit terrain palettes take each palette channel the caller supplies in
            // place of their own.
            if (Data.itemTypes_array[IDnum].inheritTerrainPaletteR)
                if (pR != "")
                    _pR = pR;
            if (Data.itemTypes_array[IDnum].inheritTerrainPaletteG)
                if (pG != "")
                    _pG = pG;
            if (Data.itemTypes_array[IDnum].inheritTerrainPaletteB)
                if (pB != "")
                    _pB = pB;
            // With roofs hidden, roof-faded types switch each supplied palette channel to "pFade".
            if (!Game1.camera.drawRoofs)
                if (Data.itemTypes_array[IDnum].roofFaded)
                {
                    if (pR != "")
                        _pR = "pFade";
                    if (pG != "")
                        _pG = "pFade";
                    if (pB != "")
                        _pB = "pFade";
                }
            // With roofs hidden, invisibleUnderRoofs types stop here, after any buried marker has
            // already been queued.
            if (!Game1.camera.drawRoofs)
                if (Data.itemTypes_array[IDnum].invisibleUnderRoofs)
                    return;
            // The darkness-free path queues a new drawOrderTexture and stores it in dT; the normal
            // path rewrites the cached dT in place and queues it through Game1.addToDrawQueue.
            if (ignoreDarkness)
            {
                dT = new drawOrderTexture(tIDnum, destRect, sourceRect, color, rot, Game1.tileCenter, flip, depth,
                    _pR, _pG, _pB, highlight);
                Game1.drawQueueIgnoreDarkness.Add(dT);
            }
            else
            {
                dT.change_drawOrderTexture(tIDnum, destRect, sourceRect, color, rot, Game1.tileCenter, flip, depth,
                    _pR, _pG, _pB, highlight);
                Game1.addToDrawQueue(dT);
            }
            // Upper half of a split sprite: moved up one half-height, its original rolling-pin
            // shift replaced by one recomputed with drawLowerOverride, and queued at a depth just
            // past the lower half.
            if (hasSpecialProperty(ItemType.specialProperty.rollingPin_drawSplit))
                if (tileScaleY < scaleX && tileScaleY != -1 && scaleY > 0 && !drawQuantityNumbers)
                {
                    //Update source rectangle and destination rectangle to match draw pt of top part
                    sourceRect.Y -= sourceRect.Height;
                    destRect.Y -= (int)(sourceRect.Height * scaleY);
                    destRect.Y -= (int)rollingPinAdj.Y;
                    destRect.Y += (int)get_rollingPinAdjustment(scaleFix, scaleY, tileScaleY, true).Y;
                    drawOrderTexture dOtop = new drawOrderTexture(tIDnum, destRect, sourceRect, color, rot, Game1.tileCenter, flip, depth + .00000006f,
                        _pR, _pG, _pB, highlight);
                    Game1.addToDrawQueue(dOtop);
                }
            if (drawQuantityNumbers)
            {
                // Count text moves left as digits grow: (9,2) for 2 to 9, (4,2) from 10 and (-1,2)
                // from 100; a quantity of 1 shows no number. A black copy 2 units to the left at a
                // different depth forms the outline.
                Vector2 anotherOffset = new Vector2(9, 2);
                if (quantity > 1)
                {
                    if (quantity >= 10)
                        anotherOffset = new Vector2(4, 2);
                    if (quantity >= 100)
                        anotherOffset = new Vector2(-1, 2);
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", quantity.ToString(), drawPt + anotherOffset + new Vector2(-2, 0), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000012f));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", quantity.ToString(), drawPt + anotherOffset, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000006f));
                }
                if (quantity == -2)
                {
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", "~", drawPt + anotherOffset + new Vector2(-2, 0), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000012f));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", "~", drawPt + anotherOffset, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000006f));
                }
                // Spawn-chance quantities show their odds, e.g. -14 shows "4/10".
                if (quantity < -10)
                {
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", (Math.Abs(quantity) - 10).ToString() + "/10", drawPt + anotherOffset + new Vector2(-2, 0), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000012f));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", (Math.Abs(quantity) - 10).ToString() + "/10", drawPt + anotherOffset, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .00000006f));
                }
                if (broken)
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("brokenItemIcon", drawPt, Color.White, 1, depth - .00000006f));
            }
            // Price tags are drawn only for tradeable types with positive value whose computed
            // price is also positive.
            if (drawPrice)
            {
                if (Data.itemTypes_array[IDnum].value > 0)
                    if (!hasSpecialProperty(ItemType.specialProperty.cannotBeTraded))
                    {
                        string str = "";
                        if (!buyPrice)
                            str = getSellPrice(quantity, false, false).ToString();
                        else
                            str = getBuyPrice(quantity, true).ToString();
                        if (float.Parse(str) > 0)
                        {
                            Vector2 imgOffset = new Vector2(-16, -16);
                            Vector2 txtOffset = new Vector2(-10, -16-3);
                            // Short prices get a "$": "45" becomes "$45" and "120" becomes "$120"
                            // moved one unit left, while four or more digits drop the sign and
                            // move two units left.
                            if (str.Length < 3)
                                str = str.Insert(0, "$");
                            else if (str.Length == 3)
                            {
                                str = str.Insert(0, "$");
                                txtOffset.X--;
                            }
                            else//4
                                txtOffset.X -= 2;
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_priceTag", drawPtBACKUP + imgOffset, Color.White, 2, depth - .0000089f));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", str, drawPtBACKUP + txtOffset, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth - .000009f));
                            // The current quest goal item also gets a marker on its price tag.
                            if (Game1.currentGameState.getGlobalVar_string("questGoal") == ID)
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_questItemMarker", drawPtBACKUP + new Vector2(scaleFix, -scaleFix * 3), Color.White, 2, depth - .0000099f, "pLaser"));
                        }
                    }
            }

            // Extra sprites listed on the type follow movement like the main sprite and are
            // centred on the tile by half of how much they exceed tileSize, each with its own
            // optional palette flag and depthMod.
            Vector2 drawPtBack = drawPtBACKUP - movement * Game1.tileSize * scaleFix;
            for (int i = 0; i < Data.itemTypes_array[IDnum].drawSprite.Count; i++)
            {
                string sprite = Data.itemTypes_array[IDnum].drawSprite[i];
                // The palette and depthMod lists may be shorter than the sprite list; later
                // sprites then draw unpaletted at the base depth.
                string pR2 = "", pG2 = "", pB2 = "";
                if (Data.itemTypes_array[IDnum].drawSprite_usesPalettes.Count > i)
                    if (Data.itemTypes_array[IDnum].drawSprite_usesPalettes[i])
                    {
                        pR2 = Data.itemTypes_array[IDnum].pR;
                        pG2 = Data.itemTypes_array[IDnum].pG;
                        pB2 = Data.itemTypes_array[IDnum].pB;
                    }
                float depth2 = depth;
                if (Data.itemTypes_array[IDnum].drawSprite_depthMod.Count > i)
                    depth2 -= Data.itemTypes_array[IDnum].drawSprite_depthMod[i] * .000001f;
                drawOrderTexture extraDO = new drawOrderTexture(sprite,
                    drawPtBack - new Vector2(Game1.textures[sprite].Width - Game1.tileSize, Game1.textures[sprite].Height - Game1.tileSize) * .5f * scaleFix,
                    null, Color.White, 0, Game1.tileCenter, scaleFix, SpriteEffects.None, depth2 - .00000006f, pR2, pG2, pB2, this.highlight);
                if (ignoreDarkness)
                    Game1.drawQueueIgnoreDarkness.Add(extraDO);
                else
                    Game1.addToDrawQueue(extraDO);
            }
            //Draw inv item if buried
            if (drawBuried)
                if (!drawQuantityNumbers)
                {
                    // Buried-view world drawing also shows the container's contents, shifted back
                    // by half a tile and at depth minus 0.0008.
                    if (container != null)
                        container.DrawContents(drawPt - Game1.tileCenter * scaleFix, color, scaleFix,
                            depth + -.0008f, 3, -Game1.tileVector2 * scaleFix);
                }
        }
        /// <summary>
        /// Draws one row of a container list: icon, shortened name with shadow, and optionally
        /// price and quantity columns, all into the darkness-free queue. Oversized sprites are
        /// shrunk by spriteScaleMult.Y so they fit the row.
        /// </summary>
        public void Draw_listMode(Vector2 drawPt, Color color, float scale, float depth, bool buyPrice = false, bool drawQuantityAndPrice = true)
        {
            Vector2 drawPtAdj = drawPt;
            float scaleAdj = scale;
            // E.g. spriteScaleMult.Y 2 at scale 4 gives scaleAdj 2 and lifts the icon by tileSize
            // * 2 / 2, one tileSize.
            if (Data.itemTypes_array[IDnum].spriteScaleMult.Y != 1)
            {
                scaleAdj /= Data.itemTypes_array[IDnum].spriteScaleMult.Y;
                drawPtAdj.Y -= Game1.tileSize * scaleAdj / Data.itemTypes_array[IDnum].spriteScaleMult.Y;
            }
            if (Data.itemTypes_array[IDnum].spriteScaleMult.X != 1)
                drawPtAdj.X -= Game1.tileSize * scale / Data.itemTypes_array[IDnum].spriteScaleMult.X;
            bool highlight = this.highlight;
            if (Globals.highlightAllItems)
                if (!hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp) && Data.itemTypes_array[IDnum].weight <= 99 || isInteractive())
                    highlight = true;
            Rectangle sourceRect = Data.itemTypes_array[IDnum].getSourceRect(false, false, quantity);
            Rectangle destRect = new Rectangle((int)drawPtAdj.X, (int)drawPtAdj.Y, (int)(sourceRect.Width * scaleAdj), (int)(sourceRect.Height * scaleAdj));
            string texID = Data.itemTypes_array[IDnum].texture;
            drawOrderTexture dro = new drawOrderTexture(texID, destRect, sourceRect, color, rot, Game1.tileCenter, SpriteEffects.None, depth,
                Data.itemTypes_array[IDnum].pR, Data.itemTypes_array[IDnum].pG, Data.itemTypes_array[IDnum].pB, highlight);
            // The palettes given to the constructor are replaced by the instance palettes, so
            // enhancement and quantity-based colours show in lists too.
            dro.pR = getpR();
            dro.pG = getpG();
            dro.pB = getpB();
            Game1.drawQueueIgnoreDarkness.Add(dro);
            if (broken)
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("brokenItemIcon", drawPt, Color.White, 1, depth - .00000006f));
            Vector2 uiScale = new Vector2(scale, scale);
            Vector2 textPos = new Vector2(12, -8) * scale;
            string name = Data.stripCodeFromString(Data.itemTypes_array[IDnum].name);
            // Names are stripped of markup codes and cut to fit 100 * scale in the bigDPComic
            // font.
            name = Data.shortenStringToFit(name, "bigDPComic", 100 * scale);
            Color goldTxt = Color.White;
            if (this.highlight)
                goldTxt = Color.Gold;
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(name, drawPt + textPos, goldTxt, depth - .00000006f, "bigDPComic", 1));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(name, drawPt + textPos + uiScale, Color.Black, depth + .00000006f, "bigDPComic", 1));
            if (drawQuantityAndPrice)
            {
                // The base price is the type's value; in tradeMode it becomes the sell or buy
                // price for imQuantity, where stackable types price a single unit and
                // non-stackable ones price their quantity (or starting quantity when buying).
                string priceStr = "$" + Data.itemTypes_array[IDnum].value.ToString();
                int imQuantity = 1;
                if (!Data.itemTypes_array[IDnum].stackable)
                    if (buyPrice)
                        imQuantity = Data.itemTypes_array[IDnum].getStartingQuantity();
                    else
                        imQuantity = quantity;
                if (Globals.tradeMode)
                {
                    if (!buyPrice)
                        priceStr = "$" + getSellPrice(imQuantity, false, true).ToString();
                    else
                        priceStr = "$" + getBuyPrice(imQuantity).ToString();
                }
                // Prices longer than five characters lose the "$" to fit the column, e.g. "$12345"
                // becomes "12345".
                if (priceStr.Length > 5)
                    priceStr = priceStr.Remove(0, 1);
                Vector2 txtPriceOffset = new Vector2(116, -7) * scale;
                // With CONTAINER_LIST_DRAW_VALUE_FIRST off, price moves 50 right and quantity 88
                // left, which swaps the order of the two columns.
                if (!Globals.CONTAINER_LIST_DRAW_VALUE_FIRST)
                    txtPriceOffset.X += 50;
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(priceStr, drawPt + txtPriceOffset, Color.Yellow, depth - .00000006f, "thickIcons2", 1));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(priceStr, drawPt + txtPriceOffset + uiScale, Color.Black, depth + .00000006f, "thickIcons2", 1));
                string quantityStr = quantity.ToString();
                // Quantity text is right-aligned by moving 3 units left per extra digit: "7" sits
                // at 167 and "42" at 164; an infinity stack (-2) shows "-" nudged right.
                Vector2 txtQuantityOffset = new Vector2(167 - (quantityStr.Length - 1) * 3, -7) * scale;
                if (!Globals.CONTAINER_LIST_DRAW_VALUE_FIRST)
                    txtQuantityOffset.X -= 88;
                if (quantity == -2)
                {
                    quantityStr = "-";
                    txtQuantityOffset.X += scale * 4;
                }
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(quantityStr, drawPt + txtQuantityOffset, Color.White, depth - .00000006f, "thickIcons2", 1));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(quantityStr, drawPt + txtQuantityOffset + uiScale, Color.Black, depth + .00000006f, "thickIcons2", 1));

                if (Game1.currentGameState.getGlobalVar_string("questGoal") == ID)
                {
                    // The quest marker uses palette "pGold" normally and "pLaser" in tradeMode.
                    string color2 = "pGold";
                    if (Globals.tradeMode)
                        color2 = "pLaser";
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_questItemMarker", drawPt + new Vector2(scale, -Game1.tileCenter.Y * scale), Color.White, 2, depth - .0000089f, color2));
                }
            }
            // List-mode extra sprites are centred on the unadjusted drawPt and always go to the
            // darkness-free queue.
            for (int i = 0; i < Data.itemTypes_array[IDnum].drawSprite.Count; i++)
            {
                string sprite = Data.itemTypes_array[IDnum].drawSprite[i];
                string pR2 = "", pG2 = "", pB2 = "";
                if (Data.itemTypes_array[IDnum].drawSprite_usesPalettes.Count > i)
                    if (Data.itemTypes_array[IDnum].drawSprite_usesPalettes[i])
                    {
                        pR2 = Data.itemTypes_array[IDnum].pR;
                        pG2 = Data.itemTypes_array[IDnum].pG;
                        pB2 = Data.itemTypes_array[IDnum].pB;
                    }
                float depth2 = depth;
                if (Data.itemTypes_array[IDnum].drawSprite_depthMod.Count > i)
                    depth2 -= Data.itemTypes_array[IDnum].drawSprite_depthMod[i] * .000001f;
                drawOrderTexture extraDO = new drawOrderTexture(sprite,
                    drawPt - new Vector2(Game1.textures[sprite].Width - Game1.tileSize, Game1.textures[sprite].Height - Game1.tileSize) * .5f * scale,
                    null, Color.White, 0, Game1.tileCenter, scale, SpriteEffects.None, depth2 - .00000006f, pR2, pG2, pB2, this.highlight);
                Game1.drawQueueIgnoreDarkness.Add(extraDO);
            }
            
        }

        /// <summary>
        /// Turns on once the offset or the type's adjustSprite is non-zero; until then
        /// getDrawAdjustment() returns only the offset.
        /// </summary>
        private bool drawPtAdjusted = false;

        /// <summary>
        /// Applies an element to this item and returns whether it counted as a reaction. X/Y give
        /// the item's tile (-1 blocks actions), tileIsOccupied makes type changes check the actor
        /// standing there, carriedByActor names a holder whose tile and facing are used for
        /// actions, and forceMakeReactableAgain skips the cooldown bookkeeping. Reactions are tried
        /// in type order, and the first one that names a newID ends the loop.
        /// </summary>
        public bool react(Element element, int X = -1, int Y = -1, bool tileIsOccupied = false, string carriedByActor = "", bool forceMakeReactableAgain = false)
        {
            // Buried items ignore elements unless the type is always buried, and moving items
            // ignore them unless canReactWhileMoving; timerUp bypasses the cooldown check so
            // timers always fire.
            if (buried && !hasSpecialProperty(ItemType.specialProperty.alwaysBuried))
                return false;
            if (!hasSpecialProperty(ItemType.specialProperty.canReactWhileMoving))
                if (movement != Vector2.Zero)
                    return false;
            if (element != Element.timerUp)
                if (cantReactAgainTimer > 0)
                    return false;
            bool reacted = false;
            // use on a rotateWhenUsed type adds 90 to rot, and that counts as a reaction even when
            // no reaction entry matches.
            if (element == Element.use)
                if (hasSpecialProperty(ItemType.specialProperty.rotateWhenUsed))
                {
                    rot += 90;
                    reacted = true;
                }
            TileCoord tC = new TileCoord(X, Y);
            foreach (ElementReaction r in Data.itemTypes_array[IDnum].reactions)
                if (r.checkMatch(element))
                {
                    // If the new type would block walking, or would change
                    // overrideTerrainCollisions, the ID is swapped in for a moment to test whether
                    // the actor on the tile (or the actor it is mounted on) can stay there; if not
                    // and it cannot be relocated, the reaction is refused. The old ID is always
                    // restored because changeID does the real switch later.
                    if (tileIsOccupied)
                        if (r.newID != null)
                            if ((r.newID != "X" && Data.itemTypes[r.newID].blockWalking) ||
                                hasSpecialProperty(ItemType.specialProperty.overrideTerrainCollisions) != Data.itemTypes[r.newID].special.Contains(ItemType.specialProperty.overrideTerrainCollisions))
                            {
                                // An occupied tile where no actor is found also refuses the
                                // change.
                                if (ZoneManager.I.getActorAt(tC, true) == null)
                                {
                                    reacted = false;
                                    break;
                                }
                                string oldID = ID;
                                ID = r.newID;
                                Actor a = ZoneManager.I.getActorAt(tC, true);
                                if (a.mountedOn != "")
                                    a = ZoneManager.I.getActor(a.mountedOn);
                                if (!ZoneManager.I.isTileOccupiable(a, tC, false))
                                    if (!ZoneManager.I.forceRelocateActor(a))
                                    {
                                        ID = oldID;
                                        reacted = false;
                                        break;
                                    }
                                ID = oldID;
                            }
                    if (!string.IsNullOrEmpty(r.action))
                    {
                        Action ac = Data.actions[r.action];
                        // Actions need a tile, so a reaction with X or Y of -1 is refused here.
                        if (X == -1 || Y == -1)//Can't be used outside the zone.
                        {
                            reacted = false;
                            break;
                        }
                        if (ZoneManager.I.combatMode)
                            if (ac.special.Contains(Action.specialProperty.cantUseInCombat))
                            {
                                reacted = false;
                                break;
                            }
                        bool delayPushTime = false;
                        // toMove is the step from specialInfoTC to this tile: this tile (5,5) with
                        // specialInfoTC (3,5) gives (2,0), so pushItems is called with (7,5),
                        // (5,5) and length 2.
                        if (ac.special.Contains(Action.specialProperty.moveCasterTowardTarget))
                        {
                            //Push caster backwards
                            if (specialInfoTC != null)
                            {
                                TileCoord toMove = new TileCoord(X - specialInfoTC.X, Y - specialInfoTC.Y);
                                TileCoord newSpecialTC = tC;
                                // A failed push sets delayPushTime, which keeps specialInfoTC
                                // unchanged; on overrideTerrainCollisions types, relocating an
                                // actor standing on the tile clears it again.
                                if (!ZoneManager.I.pushItems(tC + toMove, tC, (int)toMove.Length(), -360, false, true, true, false, false, true, false, "", true))
                                    delayPushTime = true;
                                if (hasSpecialProperty(ItemType.specialProperty.overrideTerrainCollisions))
                                    if (tileIsOccupied)
                                        if (ZoneManager.I.getActorAt(tC, true) != null)
                                        {
                                            if (ZoneManager.I.forceRelocateActor(ZoneManager.I.getActorAt(tC, true)))
                                                delayPushTime = false;
                                        }
                                ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, .9f);
                                // After a successful push specialInfoTC becomes this tile, so the
                                // next push is measured from here, unless
                                // dontChangeSpecialTCOnPush is set.
                                if (!delayPushTime)
                                    if (!hasSpecialProperty(ItemType.specialProperty.dontChangeSpecialTCOnPush))
                                        specialInfoTC = newSpecialTC;
                                if (!hasSpecialProperty(ItemType.specialProperty.canReactIndefinitely))
                                    reacted = true;
                            }
                            if (hasSpecialProperty(ItemType.specialProperty.wiggleWhenMoved))
                            {
                                // wiggleWhenMoved types get a movement of (0, -0.125) tiles, which
                                // Update then decays.
                                movement += new Vector2(0, -.125f);
                            }
                        }
                        // The reaction's elements hit this tile at once with delay 0; the same
                        // list is applied again after FX and spawns at tC with a 0.05 delay.
                        foreach (Element e in r.applyElement)
                        {
                            if (X != -1 && Y != -1)
                            {
                                ZoneManager.I.reactTileWithElement(new TileCoord(X, Y), e, 0, true);
                            }
                        }
                        
                        // canAssignSpecialTC moves the action's origin and target to
                        // specialInfoTC; without one, needsSpecialTCtoReact types refuse to react.
                        if (hasSpecialProperty(ItemType.specialProperty.canAssignSpecialTC))
                        {
                            if (specialInfoTC != null)
                            {
                                X = specialInfoTC.X;
                                Y = specialInfoTC.Y;
                                tC = new TileCoord(X, Y);
                            }
                            else
                            {
                                if (hasSpecialProperty(ItemType.specialProperty.needsSpecialTCtoReact))
                                {
                                    reacted = false;
                                    break;
                                }
                            }
                        }
                        // Carried items fire the action from the holder's tile and facing;
                        // targetRandomTileFromActionAoEWhenReacting picks one random tile of the
                        // action's area instead, and an empty area cancels the action.
                        if (!string.IsNullOrEmpty(carriedByActor))
                        {
                            Actor carriedByActorRef = ZoneManager.I.getActor(carriedByActor);
                            if (carriedByActorRef != null)
                            {
                                TileCoord posToUseActionAt = carriedByActorRef.positionTC;
                                if (ac.special.Contains(Action.specialProperty.targetRandomTileFromActionAoEWhenReacting))
                                {
                                    List<TileCoord> tcs = ZoneManager.I.getTilesInAoE(ID, ac.aoe, posToUseActionAt, carriedByActorRef.facingRot, ac.ID);
                                    if (tcs.Count != 0)
                                        posToUseActionAt = tcs[Game1.random.Next(0, tcs.Count)];
                                    else
                                        posToUseActionAt = null;
                                }
                                if (posToUseActionAt != null)
                                    ZoneManager.I.executeAction(carriedByActorRef.positionTC, r.action, posToUseActionAt, true, carriedByActorRef.facingRot);
                            }
                        }
                        else
                        {
                            // Placed items use their true rotation as facing, or -360 with
                            // reactionDoesntApplyItemRot, and pass their quantity along with the
                            // action.
                            float rot = getTrueRotation();
                            if (hasSpecialProperty(ItemType.specialProperty.reactionDoesntApplyItemRot))
                                rot = -360;
                            TileCoord posToUseActionAt = tC;
                            if (ac.special.Contains(Action.specialProperty.targetRandomTileFromActionAoEWhenReacting))
                            {
                                List<TileCoord> tcs = ZoneManager.I.getTilesInAoE(ID, ac.aoe, posToUseActionAt, rot, ac.ID);
                                if (tcs.Count != 0)
                                    posToUseActionAt = tcs[Game1.random.Next(0, tcs.Count)];
                                else
                                    posToUseActionAt = null;
                            }
                            if (posToUseActionAt != null)
                                ZoneManager.I.executeAction(tC, r.action, posToUseActionAt, true, rot, quantity);
                        }
                        // After an action, the cooldown becomes the action's potential FX duration
                        // plus 0.02 s and Update holds it until no actions are executing; timerUp
                        // and forced reactions skip this.
                        if (element != Element.timerUp && !forceMakeReactableAgain)
                        {
                            if (!hasSpecialProperty(ItemType.specialProperty.canReactIndefinitely))
                            {
                                reacted = true;
                                cantReactAgainTimer = ac.getPotentialFXDuration() + .02f;
                                cantReactAgainUntilNoActionsExecuting = true;
                            }
                        }
                        // A real reaction clears combat_justMoved unless the type has
                        // reactionsDontPreventMoveUndo.
                        if (reacted)
                            if (!hasSpecialProperty(ItemType.specialProperty.reactionsDontPreventMoveUndo))
                                InputManager.I.combat_justMoved = false;
                    }
                    foreach (string fx in r.fx)
                    {
                        // FX take the item's rotation only for addCastersRotationOnSpawn types;
                        // without a tile, an FX is queued at the camera position only when its
                        // name is in neither Data.FXs nor Data.particles.
                        float rot = 0;
                        if (hasSpecialProperty(ItemType.specialProperty.addCastersRotationOnSpawn))
                            rot = getTrueRotation();
                        if (X != -1)
                            Camera.addFXtoQueue(fx, "White", ZoneManager.I.adjForHeight(new Vector2(X, Y)), rot, 1f, Vector2.Zero, Vector2.Zero);
                        else if (!Data.FXs.ContainsKey(fx) && !Data.particles.ContainsKey(fx))
                            Camera.addFXtoQueue(fx, Game1.camera.position, "White");
                    }
                    // Each matching reaction adds its own delayUntilCanReactAgain on top of any
                    // action cooldown.
                    if (!forceMakeReactableAgain)
                        cantReactAgainTimer += r.delayUntilCanReactAgain;
                    bool changedIDOrDeleted = true;
                    // quantitySetTo of -1 leaves quantity alone.
                    if (r.quantitySetTo != -1)
                    {
                        quantity = r.quantitySetTo;
                        reacted = true;
                    }
                    // quantityMod can use up the stack: quantity 1 with quantityMod -1 reaches 0,
                    // the item becomes "X", and this reaction's newID is then not applied.
                    if (r.quantityMod != 0)
                    {
                        quantity += r.quantityMod;
                        if (quantity <= 0)
                        {
                            changeID("X", X, Y, carriedByActor, element != Element.timerUp);
                            changedIDOrDeleted = false;
                        }
                        reacted = true;
                    }
                    // Carried items change only into types with volume 99 or less.
                    if (changedIDOrDeleted)
                        if (r.newID != null)
                            if (r.newID != "")
                                if (string.IsNullOrEmpty(carriedByActor) || Data.itemTypes[r.newID].volume <= 99)
                                {
                                    reacted = true;
                                    changeID(r.newID, X, Y, carriedByActor, element != Element.timerUp);
                                }
                    // Spawned items go on tC only if they fit, unless the spawned type has
                    // canAlwaysFitInTileWhenSpawned.
                    foreach (string sI in r.spawnItem)
                    {
                        Item i = new Item(sI);
                        bool alwaysFit = Data.itemTypes[sI].special.Contains(ItemType.specialProperty.canAlwaysFitInTileWhenSpawned);
                        if (ZoneManager.I.canItemFit(i, tC, false, true) || alwaysFit)
                            ZoneManager.I.addItem(i, tC, alwaysFit);

                    }
                    foreach (Element e in r.applyElement)
                        ZoneManager.I.reactTileWithElement(tC, e, .05f, true);
                    // Once a reaction names a new type, later reactions of the old type are not
                    // tried.
                    if (!string.IsNullOrEmpty(r.newID))
                    {
                        break;
                    }
                }
            // Any real reaction leaves at least 0.1 s of cooldown, and a positive cooldown puts
            // the item in updateItems so Update counts it down.
            if (!forceMakeReactableAgain)
            {
                if (reacted)//Furthermore, it must be a valid reaction
                    if (!hasSpecialProperty(ItemType.specialProperty.canReactIndefinitely))
                        cantReactAgainTimer = Math.Max(cantReactAgainTimer, .1f);
                if (cantReactAgainTimer > 0)
                    ZoneManager.I.updateItems.Add(this);
            }
            if (reacted)
                AIManager.I.anItemReacted();
            return reacted;
        }
        /// <summary>
        /// Turns this same object into another type. Carried items are unequipped first and
        /// re-equipped into the same slot afterwards; a placed item that would not fit on its tile
        /// gets its old ID back and the method returns early. The rest follows the new type: fog of
        /// war is redone when line-of-sight blocking changes, timers are replaced, spawn
        /// adjustments re-run, and the container may be dumped or the item re-registered for
        /// updates.
        /// </summary>
        public void changeID(string newID, int X, int Y, string carriedByActor = "", bool removeTimer = true)
        {
            string oldID = ID;
            int oldIDnum = IDnum;
            Item i = null;
            Actor cba = ZoneManager.I.getActor(carriedByActor);
            int cbaSlot = -1;
            if (ID != newID)//Unequip old item then reequip new item later
                if (cba != null)
                {
                    cbaSlot = cba.inventory.getSlotOfItem(this);
                    i = cba.unequipItem(cbaSlot, -1, false, true, true);
                }
            ID = newID;
            bool alwaysFit = Data.itemTypes_array[IDnum].special.Contains(ItemType.specialProperty.canAlwaysFitInTileWhenSpawned);
            // Removed from updateItems up front; applyAVEffectsToTile types are added back at the
            // end.
            ZoneManager.I.updateItems.Remove(this);
            // The fit check applies only to a placed item (no holder, real coordinates) without
            // specialInfoTC, and is skipped for "X" and for canAlwaysFitInTileWhenSpawned types;
            // resetting ID also restores IDnum.
            if (ID != "X" && carriedByActor == "" && X != -1 && Y != -1)
                if (specialInfoTC == null && !ZoneManager.I.canItemFit(this, new TileCoord(X, Y), false, true) && !alwaysFit)
                {
                    ID = oldID;
                    return;
                }
            bool oldIDLoS = Data.itemTypes_array[oldIDnum].blockLoS;
            bool newIDLoS = Data.itemTypes_array[IDnum].blockLoS;
            if (oldIDLoS != newIDLoS)
                ZoneManager.I.playerActor_discoverFogOfWar(ZoneManager.I.getPlayer());
            // react passes removeTimer false for timerUp, so the timer that just fired is left in
            // place.
            if (removeTimer)
                if (ZoneManager.I.z.getActTimerOfItem(this) != null)
                    ZoneManager.I.z.actTimers.Remove(ZoneManager.I.z.getActTimerOfItem(this));
            // New timer types get a fresh ActTimer tied to the holder, or to the tile when nothing
            // carries the item.
            if (ID != "X")
                if (Data.itemTypes_array[IDnum].special.Contains(ItemType.specialProperty.timer))
                {
                    if (carriedByActor != "")
                        ZoneManager.I.z.actTimers.Add(new ActTimer(this, ZoneManager.I.z.getUnusedActTimerIDNum(), -1, -1, carriedByActor));
                    else
                        ZoneManager.I.z.actTimers.Add(new ActTimer(this, ZoneManager.I.z.getUnusedActTimerIDNum(), X, Y, ""));
                }
            // An existing container is kept, so contents survive the type change; only a missing
            // one is created.
            if (container == null)
                init_container();
            // Spawn adjustments run again, so outside build mode a random rotation or flip can be
            // re-rolled on every change.
            handleSpawnAdjustments();
            if (getDrawAdjustment(true) != Vector2.Zero)
                drawPtAdjusted = true;
            if (cba != null)//Reequip the new item
                if (i != null)
                    cba.equipItem(this, cbaSlot, false, false, false, false, true, true);
            // Only items with no holder auto-assign specialInfoTC to their own tile or dump their
            // contents onto it.
            if (cba == null)
            {
                if (specialInfoTC == null)
                    if (hasSpecialProperty(ItemType.specialProperty.autoAssignSpecialTC))
                        specialInfoTC = new TileCoord(X, Y);
                if (container != null)
                    if (Data.itemTypes_array[IDnum].special.Contains(ItemType.specialProperty.dumpContainerWhenReacted))
                    {
                        ZoneManager.I.addItems(container.getAllItems(true, ItemType.specialProperty.none, ItemType.specialProperty.none, true), new TileCoord(X, Y), true);
                        container = null;
                    }
            }
            if (hasSpecialProperty(ItemType.specialProperty.applyAVEffectsToTile))
                ZoneManager.I.updateItems.Add(this);
        }

        /// <summary>
        /// Storage types get a container with 9 slots, or 4, 6, 16 or 25 from the size properties,
        /// capacity from the type's volume and a border style from the material property; some are
        /// pre-stocked with fixed item lists. Weapons and armour then get an enhancement container
        /// unless enhanceSlots_0 is set: 1 to 4 slots from a property, otherwise 1 for weapons and
        /// 2 for armour.
        /// </summary>
        private void init_container()
        {
            if (hasSpecialProperty(ItemType.specialProperty.container))
            {
                int containerSlots = 9;
                if (hasSpecialProperty(ItemType.specialProperty.container2x2))
                    containerSlots = 4;
                else if (hasSpecialProperty(ItemType.specialProperty.container2x3))
                    containerSlots = 6;
                else if (hasSpecialProperty(ItemType.specialProperty.container4x4))
                    containerSlots = 16;
                else if (hasSpecialProperty(ItemType.specialProperty.container5x5))
                    containerSlots = 25;
                string style = "";
                if (hasSpecialProperty(ItemType.specialProperty.containerWood))
                    style = "ui_woodBorder";
                else if (hasSpecialProperty(ItemType.specialProperty.containerSkull))
                    style = "ui_skullBorder";
                else if (hasSpecialProperty(ItemType.specialProperty.containerMetal))
                    style = "ui_pipeBorder";
                container = new Container("", containerSlots, Data.itemTypes_array[IDnum].volume, false);
                container.style = style;
                container.infiniteStock = false;
                if (hasSpecialProperty(ItemType.specialProperty.infiniteStockContainer))
                    container.infiniteStock = true;
                if (hasSpecialProperty(ItemType.specialProperty.shopContainer))
                    container.shopContainer = true;
                // Stock items are full Item instances, so each gets its own starting quantity and,
                // for weapons and armour, its own enhancement container.
                if (hasSpecialProperty(ItemType.specialProperty.defaultContainsWoodEquipment))
                {
                    //weapons
                    container.addItem(new Item("sword_wood"));
                    container.addItem(new Item("dagger_wood"));
                    container.addItem(new Item("hammer_wood"));
                    container.addItem(new Item("spear_wood"));
                    container.addItem(new Item("bow_wood"));
                    container.addItem(new Item("xbow_wood"));
                    //armor
                    container.addItem(new Item("shield_wood"));
                    //craft materials
                    container.addItem(new Item("woodPlank"));
                }
                else if (hasSpecialProperty(ItemType.specialProperty.defaultContainsIronEquipment))
                {
                    //weapons
                    container.addItem(new Item("sword_iron"));
                    container.addItem(new Item("dagger_iron"));
                    container.addItem(new Item("hammer_iron"));
                    container.addItem(new Item("axe_iron"));
                    container.addItem(new Item("spear_iron"));
                    container.addItem(new Item("flail_iron"));
                    container.addItem(new Item("whip_iron"));
                    container.addItem(new Item("knuckle_iron"));
                    container.addItem(new Item("rapier_iron"));
                    container.addItem(new Item("greatsword_iron"));
                    container.addItem(new Item("bow_iron"));
                    container.addItem(new Item("xbow_iron"));
                    //armor
                    container.addItem(new Item("shield_iron"));
                    container.addItem(new Item("armor_iron"));
                    //craft materials
                    container.addItem(new Item("iron_chunk"));
                }
                else if (hasSpecialProperty(ItemType.specialProperty.defaultContainsSteelEquipment))
                {
                    //weapons
                    container.addItem(new Item("sword_steel"));
                    container.addItem(new Item("dagger_steel"));
                    container.addItem(new Item("hammer_steel"));
                    container.addItem(new Item("axe_steel"));
                    container.addItem(new Item("spear_steel"));
                    container.addItem(new Item("flail_steel"));
                    container.addItem(new Item("whip_steel"));
                    container.addItem(new Item("knuckle_steel"));
                    container.addItem(new Item("rapier_steel"));
                    container.addItem(new Item("greatsword_steel"));
                    container.addItem(new Item("bow_steel"));
                    container.addItem(new Item("xbow_steel"));
                    //armor
                    container.addItem(new Item("shield_steel"));
                    container.addItem(new Item("armor_steel"));
                    //craft materials
                    container.addItem(new Item("steel_bar"));
                }
                else if (hasSpecialProperty(ItemType.specialProperty.defaultContainsMythrilEquipment))
                {
                    //weapons
                    container.addItem(new Item("sword_mythril"));
                    container.addItem(new Item("dagger_mythril"));
                    container.addItem(new Item("hammer_mythril"));
                    container.addItem(new Item("axe_mythril"));
                    container.addItem(new Item("spear_mythril"));
                    container.addItem(new Item("flail_mythril"));
                    container.addItem(new Item("whip_mythril"));
                    container.addItem(new Item("knuckle_mythril"));
                    container.addItem(new Item("rapier_mythril"));
                    container.addItem(new Item("greatsword_mythril"));
                    container.addItem(new Item("bow_mythril"));
                    container.addItem(new Item("xbow_mythril"));
                    //armor
                    container.addItem(new Item("shield_mythril"));
                    container.addItem(new Item("armor_mythril"));
                    //craft materials
                    container.addItem(new Item("mythril_chunk"));
                }
                else if (hasSpecialProperty(ItemType.specialProperty.defaultContainsToolEquipment))
                {
                    container.addItem(new Item("repairTool"));
                    container.addItem(new Item("dart"));
                    container.addItem(new Item("lamp"));
                    container.addItem(new Item("bandage"));
                    container.addItem(new Item("shears"));
                    container.addItem(new Item("bottle"));
                    container.addItem(new Item("bottle_beer"));
                    container.addItem(new Item("woodPlank"));
                    container.addItem(new Item("oilCan"));
                }
            }
            // This runs even when a storage container was just made, so a weapon or armour type
            // with the container property ends up with the enhancement container instead.
            if (!hasSpecialProperty(ItemType.specialProperty.enhanceSlots_0))
                if (isOfCategory(ItemType.ItemCategory.weapon) || isOfCategory(ItemType.ItemCategory.armor))
                {
                    if (hasSpecialProperty(ItemType.specialProperty.enhanceSlots_1))
                        container = new Container("", 1, 1);
                    else if (hasSpecialProperty(ItemType.specialProperty.enhanceSlots_2))
                        container = new Container("", 2, 1);
                    else if (hasSpecialProperty(ItemType.specialProperty.enhanceSlots_3))
                        container = new Container("", 3, 1);
                    else if (hasSpecialProperty(ItemType.specialProperty.enhanceSlots_4))
                        container = new Container("", 4, 1);
                    else
                    {
                        if (isOfCategory(ItemType.ItemCategory.weapon))
                            container = new Container("", 1, 1);
                        else if (isOfCategory(ItemType.ItemCategory.armor))
                            container = new Container("", 2, 1);
                    }
                    container.style = "ui_pipeBorder";
                }
        }
        /// <summary>
        /// Resolves encoded quantities. -1 becomes the type's starting quantity. -11 to -19 is a
        /// chance: -13 gives t_quantity 3, so with probability 0.3 the stack becomes 1, otherwise
        /// it becomes 0, is buried, and a 0.05 s "removeQuantity0Items" timer is started. Console
        /// zone entry leaves the encoded value untouched.
        /// </summary>
        private void init_quantity()
        {
            if (quantity == -1)
            {
                quantity = 1;
                quantity = Data.itemTypes_array[IDnum].getStartingQuantity();
            }
            if (quantity < -10 && quantity > -20)
            {
                if (!ZoneManager.I.enteringZoneViaConsole)
                {
                    float t_quantity = Math.Abs(quantity) - 10;
                    if (Game1.random.NextDouble() < t_quantity / 10)
                        quantity = 1;
                    else
                    {
                        quantity = 0;
                        buried = true;
                        UIManager.I.timer(.05f, "removeQuantity0Items");
                    }
                }
            }
        }

        public bool isOfCategory(ItemType.ItemCategory category)
        {
            if (this == null)
                return false;
            if (Data.itemTypes_array[IDnum].itemCategory == category)
                return true;
            return false;
        }
        /// <summary>
        /// Reads the type's special list, so every instance of a type answers the same.
        /// </summary>
        public bool hasSpecialProperty(ItemType.specialProperty prop)
        {
            if (Data.itemTypes_array[IDnum].special.Contains(prop))
                return true;
            return false;
        }
        /// <summary>
        /// True only when the type has both properties.
        /// </summary>
        public bool hasSpecialProperty(ItemType.specialProperty prop, ItemType.specialProperty prop2)
        {
            if (this == null)
                return false;
            if (Data.itemTypes_array[IDnum].special.Contains(prop))
                if (Data.itemTypes_array[IDnum].special.Contains(prop2))
                    return true;
            return false;
        }
        /// <summary>
        /// Unlocked containers, types with an action or a use reaction, and pushable, rotatable or
        /// currency types count as interactive; buried or broken items never do.
        /// </summary>
        public bool isInteractive()
        {
            if (buried || broken)
                return false;
            if (container != null && !hasSpecialProperty(ItemType.specialProperty.lockedContainer))
                return true;
            if (!string.IsNullOrEmpty(Data.itemTypes_array[IDnum].action) || containsReactionTo(Element.use))
                return true;
            if (hasSpecialProperty(ItemType.specialProperty.pushable))
                return true;
            if (hasSpecialProperty(ItemType.specialProperty.rotateWhenUsed))
                return true;
            if (hasSpecialProperty(ItemType.specialProperty.currency))
                return true;
            return false;
        }
        /// <summary>
        /// Interactive items are highlightable, and so are armour or accessory types with a
        /// reaction that turns them into "sword_fire" or "hammer_lightning"; buried items never
        /// are.
        /// </summary>
        public bool isHighlightable()
        {
            if (buried)
                return false;
            if (isInteractive())
                return true;
            bool swordInArmor = false;
            foreach (ElementReaction er in Data.itemTypes_array[IDnum].reactions)
                if (er.newID != null)
                    if (er.newID != "X")
                    {
                        if (Data.itemTypes_array[IDnum].itemCategory == ItemType.ItemCategory.armor ||
                            Data.itemTypes_array[IDnum].itemCategory == ItemType.ItemCategory.accessory)
                            if (er.newID == "sword_fire" || er.newID == "hammer_lightning")
                                swordInArmor = true;
                    }
            if (swordInArmor)
                return true;
            return false;
        }
        /// <summary>
        /// Items heavier than 99, invisible, buried or flagged cannotBePickedUp stay on the ground.
        /// </summary>
        public bool canBePickedUp()
        {
            if (buried)
                return false;
            if (hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp))
                return false;
            if (hasSpecialProperty(ItemType.specialProperty.invisible))
                return false;
            if (buried)
                return false;
            if (Data.itemTypes_array[IDnum].weight > 99)
                return false;
            return true;
        }
        /// <summary>
        /// In build mode after the first game has loaded every item stacks; otherwise only
        /// stackCannotBeJoined blocks joining.
        /// </summary>
        public bool canStack()
        {
            if (Game1.firstGameLoaded)
                if (InputManager.I.currentMode == gameMode.build)
                    return true;
            if (hasSpecialProperty(ItemType.specialProperty.stackCannotBeJoined))
                return false;
            return true;
        }
        /// <summary>
        /// Returns zero, one or two keys: the type's journalID and "item_" + ID, each only if
        /// Data.journalEntries has it.
        /// </summary>
        public List<string> getJournalEntries()
        {
            List<string> entries = new List<string>();
            if (Data.journalEntries.ContainsKey(Data.itemTypes_array[IDnum].journalID))
                entries.Add(Data.itemTypes_array[IDnum].journalID);
            if (Data.journalEntries.ContainsKey("item_" + ID))
                entries.Add("item_" + ID);
            return entries;
        }
        public bool containsReactionTo(Element element)
        {
            foreach (ElementReaction r in Data.itemTypes_array[IDnum].reactions)
                if (r.checkMatch(element))
                    return true;
            return false;
        }
        /// <summary>
        /// Returns the first matching reaction in type order, or null when none matches.
        /// </summary>
        public ElementReaction getReactionTo(Element element)
        {
            foreach (ElementReaction r in Data.itemTypes_array[IDnum].reactions)
                if (r.checkMatch(element))
                    return r;
            return null;
        }
        /// <summary>
        /// Collects the type's own matching reactions, then for weapons and armour adds the
        /// matching reactions_inWeapon or reactions_inArmor entries of each item in an enhancement
        /// slot.
        /// </summary>
        public List<ElementReaction> getReactionsTo(Element element)
        {
            List<ElementReaction> r = new List<ElementReaction>();
            foreach (ElementReaction ra in Data.itemTypes_array[IDnum].reactions)
                if (ra.checkMatch(element))
                    r.Add(ra);
            bool weapon = isOfCategory(ItemType.ItemCategory.weapon);
            bool armor = isOfCategory(ItemType.ItemCategory.armor);
            if (weapon || armor)
                if (container != null)
                {
                    for (int i = 0; i < container.items.Length; i++)
                        if (container.items[i] != null)
                        {
                            if (armor)
                            {
                                foreach (ElementReaction ra in Data.itemTypes_array[container.items[i].IDnum].reactions_inArmor)
                                    if (ra.checkMatch(element))
                                        r.Add(ra);
                            }
                            if (weapon)
                            {
                                foreach (ElementReaction ra in Data.itemTypes_array[container.items[i].IDnum].reactions_inWeapon)
                                    if (ra.checkMatch(element))
                                        r.Add(ra);
                            }
                        }
                }
            return r;
        }

        /// <summary>
        /// Replaces list types with a random pick from their toMake list, repeating while the pick
        /// is itself a list type. With replaceWith_globalVarMatch, picks whose global var is
        /// already above 0 are rerolled, and "gp" is used when none is found. With
        /// replaceWith_assign_globalVar the chosen ID's var is raised by 1, and a "gp" result on a
        /// type with replaceWith_resetGlobalVarWhenAllSpawned clears the list's vars and tries
        /// again.
        /// </summary>
        public void replaceWith_toMake()
        {
            bool changedID = false;
            bool assign = hasSpecialProperty(ItemType.specialProperty.replaceWith_assign_globalVar);
            string baseID = ID;
            while (hasSpecialProperty(ItemType.specialProperty.replaceWith_toMake_list))
            {
                baseID = ID;
                changedID = true;
                // Picks from the current type's list; baseID keeps the list type the pick came
                // from.
                ID = Data.itemTypes_array[IDnum].toMake[Game1.random.Next(0, Data.itemTypes_array[IDnum].toMake.Count)];
                if (Data.itemTypes[baseID].special.Contains(ItemType.specialProperty.replaceWith_globalVarMatch))
                {
                    int loopCount = 0;
                    int loopCountMax = 100;
                    // Rerolls are drawn from baseID's list and stop after about 100 tries; ending
                    // with loopCount at 100 or more gives "gp".
                    while (Game1.currentGameState.getGlobalVar(ID) > 0 &&
                        loopCount <= loopCountMax)
                    {
                        ID = Data.itemTypes[baseID].toMake[Game1.random.Next(0, Data.itemTypes[baseID].toMake.Count)];
                        loopCount++;
                    }
                    if (loopCount >= loopCountMax)
                        ID = "gp";
                }
            }
            // A directly placed (non-list) type with globalVarMatch also becomes "gp" when its var
            // is already above 0.
            if (Data.itemTypes_array[IDnum].special.Contains(ItemType.specialProperty.replaceWith_globalVarMatch))
                if (Game1.currentGameState.getGlobalVar(ID) > 0)
                {
                    ID = "gp";
                    changedID = true;
                }
            if (changedID)
            {
                if (assign)
                {
                    Game1.currentGameState.modGlobalVar(ID, 1);
                    if (ID == "gp")
                        if (Data.itemTypes[baseID].special.Contains(ItemType.specialProperty.replaceWith_resetGlobalVarWhenAllSpawned))
                        {
                            // Going back to baseID before clearing makes clearAllToMakeGlobalVars
                            // reset that list's IDs, and the recursive call then picks again from
                            // a clean slate.
                            ID = baseID;
                            clearAllToMakeGlobalVars();
                            replaceWith_toMake();
                            return;
                        }
                }
                if (ID == "gp")
                {
                    // Replacement "gp" scales quantity by a random value from 40% up to, but not
                    // including, 62.5% of the base type's value: base value 100 gives Next(40,
                    // 62), so a quantity of 1 becomes 40 to 61. The Max keeps at least 1 when the
                    // value is tiny.
                    quantity *= Game1.random.Next((int)(Data.itemTypes[baseID].value * .5f * .8f), (int)(Data.itemTypes[baseID].value * .5f * 1.25f));
                    quantity = Math.Max(quantity, 1);
                }
                init_container();
                handleSpawnAdjustments();
            }
        }
        
        /// <summary>
        /// Sets the global var of every ID in the current type's toMake list back to 0.
        /// </summary>
        private void clearAllToMakeGlobalVars()
        {
            foreach (string str in Data.itemTypes_array[IDnum].toMake)
                Game1.currentGameState.setGlobalVar(str, 0);
        }

        /// <summary>
        /// Maps the signed rot to 0-359: a negative (flipped) value is negated and turned 180
        /// degrees, so -90 gives 270 and -360 gives 180, while 450 gives 90.
        /// </summary>
        public float getTrueRotation()
        {
            float rot = this.rot;
            if (rot < 0)
                rot = rot * -1 + 180;
            rot = rot % 360;
            return rot;
        }
        /// <summary>
        /// Applies placement randomness: alwaysBuried types are buried, and outside build mode (or
        /// before the first game has loaded) the offset, rotation and flip may be randomised or set
        /// from the type.
        /// </summary>
        public void handleSpawnAdjustments()
{
            if (hasSpecialProperty(ItemType.specialProperty.alwaysBuried))
                buried = true;
            if (!Game1.firstGameLoaded || InputManager.I.currentMode != gameMode.build)
            {
                // Next(4) moves the offset up by 0 to 3.
                if (hasSpecialProperty(ItemType.specialProperty.randomOffsetYUp4WhenPlaced))
                    offset.Y -= Game1.random.Next(4);
                if (hasSpecialProperty(ItemType.specialProperty.randomRotateWhenPlaced))
                    rot = Game1.random.Next(0, 4) * 90;
                else if (Data.itemTypes_array[IDnum].setRotWhenPlaced != -1)
                    rot = Data.itemTypes_array[IDnum].setRotWhenPlaced;
                // The flip is stored as the sign of rot, so 0 first becomes 360, because -0 would
                // equal 0 and lose the flip.
                if (hasSpecialProperty(ItemType.specialProperty.randomFlipWhenPlaced))
                {
                    if (rot == 0)
                        rot = 360;
                    rot *= Game1.random.Next(0, 2) * 2 - 1;
                }
            }
        }
        /// <summary>
        /// Returns the offset, plus the type's adjustSprite once drawPtAdjusted is set or
        /// ignore_drawPtAdjusted is passed; the X part is mirrored for flipped items, so
        /// adjustSprite (3,-2) on rot -90 adds (-3,-2).
        /// </summary>
        public Vector2 getDrawAdjustment(bool ignore_drawPtAdjusted = false)
        {
            Vector2 v = Vector2.Zero;
            if (offset != Vector2.Zero)
                v += offset;
            if (!drawPtAdjusted && !ignore_drawPtAdjusted)
                return v;
            v.Y += Data.itemTypes_array[IDnum].adjustSprite.Y;
            if (rot >= 0)
                v.X += Data.itemTypes_array[IDnum].adjustSprite.X;
            else
                v.X -= Data.itemTypes_array[IDnum].adjustSprite.X;
            return v;
        }
        public void getScaleAdjustment(ref float scale)
        {
        }
        /// <summary>
        /// Vertical shift that keeps an item on a curved, squashed tile row. The default path lifts
        /// it by yAdj: scale 2 with tileScaleY 1 gives diff 0.5 and min(0.85, 0.9) = 0.85 tileSize,
        /// while tileScaleY 1.5 gives 0.45 tileSize. Flags or drawLowerOverride replace that with
        /// smaller threshold-based shifts.
        /// </summary>
        public Vector2 get_rollingPinAdjustment(float scale, float scaleY, float tileScaleY, bool drawLowerOverride = false)
        {
            float diff = 1 - tileScaleY / scale;
            float yAdj = Math.Min(.85f * Game1.tileSize, 1.8f * diff * Game1.tileSize);
            Vector2 v = Vector2.Zero;
            // Adds or removes single units at fixed thresholds; tileScaleY and scaleY both 0.6 at
            // scale 1 give +1, +1, -1, so a net +1.
            if (hasSpecialProperty(ItemType.specialProperty.rollingPin_drawY3Lower))
            {
                if (tileScaleY < scale)
                    v.Y += 1;
                if (tileScaleY < scale * .5f)
                    v.Y += 1;
                if (scaleY < scale)
                    v.Y += 1;
                if (scaleY < scale * .65f)
                    v.Y -= 1;
                if (scaleY < scale * .55f)
                    v.Y -= 1;
                if (scaleY < scale * .25f)
                    v.Y -= 1;
                if (scaleY < scale * .15f)
                    v.Y -= 1;
            }
            // The lower path moves down by at most a quarter tile for a squashed tile, adds more
            // below half scale, and moves up as scaleY shrinks; it takes the place of the yAdj
            // lift.
            if (hasSpecialProperty(ItemType.specialProperty.rollingPin_drawLower) || drawLowerOverride)
            {
                if (tileScaleY < scale)
                    v.Y -= Math.Max(-Game1.tileSize * .25f, -(tileScaleY - scale) * Game1.tileSize * .25f);
                if (tileScaleY < scale * .5f)
                    v.Y += (scale * .5f - tileScaleY) * Game1.tileSize * .5f;
                if (scaleY < scale)
                    v.Y -= (scale - scaleY) * Game1.tileSize * .35f;
                if (scaleY > 0 && scaleY < scale * .12f)
                    v.Y -= (scale * .12f - scaleY) * Game1.tileSize * .35f;
            }
            else
            {
                v.Y -= yAdj;
                // Very flat sprites (scaleY under 22% of scale) are eased back down so they do not
                // float above the horizon.
                if (scaleY > 0)
                    if (scaleY < scale * .22f)
                        v.Y += (scale * .22f - scaleY) * Game1.tileSize * .35f;
            }
            return v;
        }
        /// <summary>
        /// Returns a small depth offset: the type's depthMod capped at depthModMax times 0.000001
        /// (depthMod 50 gives -0.00005), plus -0.001 for a moving item unless the type wiggles or
        /// opts out, and -0.001 for an offset item that blocks both walking and jumping.
        /// </summary>
        public float getDepthAdjustment(bool includeItemDepthMod = true, bool includeRaiseTileDepthMod = true, float depthModMax = 9999)
        {
            float toRet = 0;
            if (includeItemDepthMod)
                toRet -= Math.Min(depthModMax, Data.itemTypes_array[IDnum].depthMod) * .000001f;
            if (canRaiseDepthWhileMoving)
                if (movement != Vector2.Zero)
                    if (!hasSpecialProperty(ItemType.specialProperty.wiggleWhenMoved))
                        if (!hasSpecialProperty(ItemType.specialProperty.dontRaiseDepthWhenMoving))
                            toRet -= .001f;
            if (offset != Vector2.Zero)
                if (Data.itemTypes_array[IDnum].blockWalking && Data.itemTypes_array[IDnum].blockJumping)
                    toRet -= .001f;
            return toRet;
        }

        /// <summary>
        /// Trade goods use the distance- and market-adjusted trade price, multiplied by quantity at
        /// the end; other items use the type's own sell price for that quantity. Enhancement and
        /// container contents add their own sell prices, but only after a worthless item has
        /// already returned 0.
        /// </summary>
        public float getSellPrice(int quantity = 1, bool ignoreTradeGoodModifiers = false, bool dontRoundIfLessThan1 = false)
        {
            float price = 0;
            bool tradeGood = false;
            if (hasSpecialProperty(ItemType.specialProperty.tradeGood))
            {
                price = Data.itemTypes_array[IDnum].value;
                if (ignoreTradeGoodModifiers)
                    return price * quantity;
                price = getTradeGoodPrice(price, true);
                tradeGood = true;
            }
            else
                price = Data.itemTypes_array[IDnum].getSellPrice(quantity, false, true);
            // Prices are truncated (2.7 becomes 2) except that dontRoundIfLessThan1 keeps a price
            // under 1, such as 0.5, as it is.
            if (dontRoundIfLessThan1 && price < 1)
            { }
            else
                price = (int)price;
            if (price <= 0)
                return 0;
            if (container != null)
            {
                foreach (Item i in container.getAllItems())
                    price += Data.itemTypes[i.ID].getSellPrice(quantity, true, true);
            }
            if (tradeGood)
                price *= quantity;
            return price;
        }
        /// <summary>
        /// Infinity stacks price as one unit. Trade goods apply only half of the difficulty
        /// multiplier: buyPriceMult 1.5 gives 1.25, so a price of 40 becomes 50; other items take
        /// the full multiplier. Contents are added only for non-storage items, i.e. enhancement
        /// slots.
        /// </summary>
        public int getBuyPrice(int quantity = 1, bool onlyBuy1IfPossible = true)
        {
            if (quantity == -2)
                quantity = 1;
            float price = Data.itemTypes_array[IDnum].getBuyPrice(quantity, onlyBuy1IfPossible);
            if (hasSpecialProperty(ItemType.specialProperty.tradeGood))
            {
                price = Data.itemTypes_array[IDnum].getBuyPrice(1, onlyBuy1IfPossible);
                if (onlyBuy1IfPossible)
                    price = (int)getTradeGoodPrice(price, false);
                else
                    price = (int)getTradeGoodPrice(price, false) * quantity;
                //Apply game difficulty buy cost multiplier (50%)
                float difficultyMod = 1 + (Globals.buyPriceMult - 1) * .5f;
                price = (int)(price * difficultyMod);
            }
            else
                price = (int)(price * Globals.buyPriceMult);
            if (!hasSpecialProperty(ItemType.specialProperty.container))
                if (container != null)
                {
                    foreach (Item i in container.getAllItems())
                        price += Data.itemTypes[i.ID].getBuyPrice(quantity, true);
                }
            return (int)price;
        }
        /// <summary>
        /// Trade price steps: distance from the nearest origin raises the price, the month's
        /// special location and good doubles it, a missing or non-port location removes half
        /// rounded up, and when selling anything but the special the market-rate difference on the
        /// base price is added.
        /// </summary>
        public float getTradeGoodPrice(float price, bool selling)
        {
            //Add price changes based on distance from source.
            string zoneID = "";
            Location cL = Game1.currentGameState.getCurrentLocation();
            float baseP = price;
            price = getPriceChangeFromLocationDistance(price);
            bool doesntMatchMonthlySpecial = selling;
            if (cL != null)
                if (cL.ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_locID") &&
                    ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_goodsID"))
                {
                    price *= 2;
                    doesntMatchMonthlySpecial = false;
                }
            // Half rounded up is removed: 25 becomes 25 - 13 = 12.
            if (cL == null || !cL.port)
                price += -(float)Math.Ceiling(price * .5f);
            //Add/subtract price changes based on location's market rate if not the same as the source.
            if (doesntMatchMonthlySpecial)
            {
                // The market change is measured on the base price and added as a difference, e.g.
                // base 50 at rate 110 adds 5.
                price = price + getPriceChangeFromLocationMarketRate(baseP) - baseP;
            }
            return price;
        }
        

        /// <summary>
        /// quantityIncreasesPaletteRZoneMisc types pick "zoneMisc" plus the quantity, e.g. quantity
        /// 3 gives "zoneMisc3", falling back to the type's pR when that palette is not in
        /// Data.palettes.
        /// </summary>
        public string getpR()
        {
            string toRet = Data.itemTypes_array[IDnum].pR;
            if (hasSpecialProperty(ItemType.specialProperty.quantityIncreasesPaletteRZoneMisc))
            {
                if (quantity >= 0)
                    toRet = "zoneMisc" + quantity.ToString();
                if (!Data.palettes.ContainsKey(toRet))
                    toRet = Data.itemTypes_array[IDnum].pR;
            }
            return toRet;
        }
        /// <summary>
        /// Enhanced weapons and armour recolour their green channel with the first slot item's red
        /// palette, use their own pR when that slot is empty, and keep their own pG when the
        /// slotted type has no red palette.
        /// </summary>
        public string getpG()
        {
            string toRet = Data.itemTypes_array[IDnum].pG;
            if (container != null)
                if (isOfCategory(ItemType.ItemCategory.weapon) || isOfCategory(ItemType.ItemCategory.armor))
                    if (!hasSpecialProperty(ItemType.specialProperty.enhanceDoesntAlterPalettes))
                    {
                        toRet = Data.itemTypes_array[IDnum].pR;
                        if (container.items[0] != null)
                        {
                            toRet = Data.itemTypes[container.items[0].ID].pR;
                            if (Data.itemTypes[container.items[0].ID].pR == "")
                                toRet = Data.itemTypes_array[IDnum].pG;
                        }
                    }
            return toRet;
        }
        public string getpB()
        {
            string toRet = Data.itemTypes_array[IDnum].pB;
            return toRet;
        }

        /// <summary>
        /// Builds tooltip markup: an optional item icon, "Broken ", the type name, a "(n)" count
        /// for joinable stacks above 1, icons of enhancement items, and the value of trade goods.
        /// </summary>
        public string getNameString(bool withIcon = true)
        {
            string toRet = "";
            if (withIcon)
                if (Data.itemTypes_array[IDnum].showIconInTooltip)
                    toRet += "<item=" + ID + "> ";
            if (hasSpecialProperty(ItemType.specialProperty.location))
            {
                Location cL = Game1.currentGameState.getLocation(ZoneManager.I.z.ID, specialInfoTC);
                if (cL != null)
                    if (!String.IsNullOrEmpty(cL.name))
                        return cL.name;
            }
            if (broken)
                toRet += "Broken ";
            toRet += Data.itemTypes_array[IDnum].name;
            if (quantity > 1 && Data.itemTypes_array[IDnum].stackable && canStack() &&
                !hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp))
                    toRet += " (" + quantity.ToString() + ")";
            if (container != null)
                if (!hasSpecialProperty(ItemType.specialProperty.container))
                    if (container.getItem() != null)
                    {
                        toRet += " ";
                        foreach (Item i in container.getAllItems())
                            toRet += "<item=" + i.ID + ">";
                    }
            if (hasSpecialProperty(ItemType.specialProperty.tradeGood))
                toRet += "     <color=Yellow>$" + Data.itemTypes_array[IDnum].value.ToString() + "<color=White>";
            return toRet;
        }
        /// <summary>
        /// Builds description markup: for trade goods the origin locations and, in tradeMode when
        /// selling, a breakdown of how the trade price differs from the base value; then build-mode
        /// ID and quest notes. A described Location replaces everything built before it.
        /// </summary>
        public string getDescription(bool buying = false)
        {
            string toRet = Data.itemTypes_array[IDnum].description;
            if (hasSpecialProperty(ItemType.specialProperty.tradeGood))
            {
                toRet += "<n=>";
                bool addedOriginToInfo = false;
                string originInfo = "   Origins: ";
                // Every location in every zone whose trade good is this ID is listed as an origin.
                foreach (string z in Game1.currentGameState.locations.Keys)
                {
                    foreach (Location lo in Game1.currentGameState.locations[z].Values)
                        if (lo.tradeGood_itemTypeID == ID)
                        {
                            originInfo += "<n=>";
                            originInfo += lo.name;
                            addedOriginToInfo = true;
                        }
                }

                if (addedOriginToInfo)
                    toRet += originInfo;


                if (Globals.tradeMode && !buying)
                {
                    float baseP = Data.itemTypes_array[IDnum].value;
                    float price = getTradeGoodPrice(baseP, true);
                    if (price != baseP)
                    {
                        Location cL = Game1.currentGameState.getCurrentLocation();
                        bool specialGoods = false;
                        if (cL != null)
                        {
                            if (cL.ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_locID") &&
                            ID == Game1.currentGameState.getGlobalVar_string("tradeSpecial_goodsID"))
                                specialGoods = true;
                        }
                        // Each bonus is shown as its difference from the base value, computed with
                        // the same helpers getTradeGoodPrice uses.
                        float distanceBonus = getPriceChangeFromLocationDistance(baseP) - baseP;
                        float demandBonus = getPriceChangeFromLocationMarketRate(baseP) - baseP;
                        if (distanceBonus != 0)
                            toRet += "<n=>      <color=DarkGray>Distance Bonus: <color=Gold><adjX=4>+$" + distanceBonus.ToString();
                        bool nonSpecMarketRate = true;
                        // Market rate is listed only away from the special and away from an origin
                        // of this good, matching when getPriceChangeFromLocationMarketRate changes
                        // nothing at an origin.
                        if (!specialGoods)
                            if (cL != null)
                                if (cL.tradeGood_itemTypeID != ID)
                                {
                                    if (demandBonus > 0)
                                    {
                                        toRet += "<n=>      <color=DarkGray>Market Rate: <color=Gold><adjX=21>+$" + demandBonus.ToString();
                                    }
                                    else if (demandBonus < 0)
                                        toRet += "<n=>      <color=DarkGray>Market Rate: <color=Red><adjX=22>-<adjX=5>$" + (Math.Abs(demandBonus)).ToString();
                                }
                        // The non-port line shows half of base plus both bonuses, rounded up.
                        if (cL == null || !cL.port)
                            toRet += "<n=>      <adjX=-1><color=DarkGray>Non-port: <color=Red><adjX=40>-<adjX=5>$" + Math.Ceiling((baseP + distanceBonus + demandBonus) * .5f);
                        if (specialGoods)
                            toRet += "<n=>      <color=DarkGray>Monthly Special: <color=Gold>+$" + (price / 2).ToString();
                    }
                }
            }
            if (hasSpecialProperty(ItemType.specialProperty.location))
            {
                Location cL = Game1.currentGameState.getLocation(ZoneManager.I.z.ID, specialInfoTC);
                if (cL != null)
                    if (!String.IsNullOrEmpty(cL.description))
                        return cL.description;
            }
            if (InputManager.I.currentMode == gameMode.build)
                toRet += "\n " + ID;
            if (Game1.currentGameState.getGlobalVar_string("questGoal") == ID)
                toRet += "<n=><color=Red>        Quest Item!<color=>";
            return toRet;
        }
        /// <summary>
        /// Uses the nearest origin of this good in the current location's zone, or in the active
        /// zone from the player's tile. At distance 100, price 50 becomes 60, then 64.2, plus 12
        /// gives 76.2, truncated to 76; with no origin the price returns unchanged.
        /// </summary>
        private float getPriceChangeFromLocationDistance(float price)
        {
            string zoneID = "";
            Location cL = Game1.currentGameState.getCurrentLocation();
            TileCoord pos;
            if (cL != null)
            {
                zoneID = cL.zoneThisLocationIsIn;
                pos = new TileCoord(cL.xy);
            }
            else
            {
                zoneID = ZoneManager.I.z.ID;
                if (ZoneManager.I.getPlayer() == null)
                    return price;
                pos = ZoneManager.I.getPlayer().positionTC;
            }
            // 9999999 means no origin was found; only a distance under 99999 changes the price.
            float shortestDistance = 9999999;
            foreach (Location lo in Game1.currentGameState.locations[zoneID].Values)
            {
                if (lo.tradeGood_itemTypeID == ID)
                {
                    float distance = Game1.currentGameState.getOverworldDistance(lo.xy, pos);
                    if (distance < shortestDistance)
                        shortestDistance = distance;
                }
            }
            if (shortestDistance < 99999)
            {
                price *= 1 + (.002f * shortestDistance);
                float expDiff = 1 + (.000007f * shortestDistance * shortestDistance);
                price *= expDiff;
                price += .12f * shortestDistance;
                price = (int)price;
            }
            return price;
        }
        /// <summary>
        /// Treats the location's marketRate as a percentage, rounded up: price 50 at rate 110 gains
        /// 5, at rate 95 the change is -2.5 floored to -3, giving 47. At an origin of the good, or
        /// with no current location, the price is unchanged.
        /// </summary>
        private float getPriceChangeFromLocationMarketRate(float price)
        {
            Location cL = Game1.currentGameState.getCurrentLocation();
            if (cL == null)
                return price;
            if (cL.tradeGood_itemTypeID == ID)
                return price;
            float baseP = (float)Math.Ceiling(cL.marketRate);
            float amt = price * (baseP / 100) - price;
            if (Math.Floor(amt) != 0)
                price += (float)Math.Floor(amt);
            return price;
        }
        /// <summary>
        /// Builds an icon string: with showStats, the slot icon, the type's stat icons and those of
        /// enhancement items; then a timer readout when the item has an ActTimer.
        /// </summary>
        public string getIconsString(bool showStats = false)
        {
            string toRet = "";
            if (showStats)
            {
                if (isOfCategory(ItemType.ItemCategory.armor))
                    toRet += "<icon=invIcon_armor> ";
                else if (isOfCategory(ItemType.ItemCategory.accessory))
                    toRet += "<icon=invIcon_accessory> ";
            }
            if (showStats)
                toRet += Data.itemTypes_array[IDnum].getAvIcons();
            if (showStats)
                if (container != null)
                {
                    if (toRet != "")
                        toRet += " ";
                    if (isOfCategory(ItemType.ItemCategory.weapon))
                    {
                        foreach (Item i in container.getAllItems())
                            toRet += Data.itemTypes[i.ID].getAvIcons(true, true);
                    }
                    if (isOfCategory(ItemType.ItemCategory.armor) || isOfCategory(ItemType.ItemCategory.accessory))
                    {
                        foreach (Item i in container.getAllItems())
                            toRet += Data.itemTypes[i.ID].getAvIcons(true, false, true);
                    }
                }
            if (toRet != "")
                toRet += " ";
            // The timer shows outside build mode only when hideTimer is off and timeToAct is below
            // 200.
            if (!hasSpecialProperty(ItemType.specialProperty.hideTimer) || InputManager.I.currentMode == gameMode.build)
                if (ZoneManager.I.z.getActTimerOfItem(this) != null)
                {
                    if (ZoneManager.I.z.getActTimerOfItem(this).timeToAct < 200 || InputManager.I.currentMode == gameMode.build)
                    {
                        // turnsSpent is timeToAct minus the timer's current value; with
                        // timerTooltipAddsTimerUpReactionNewIDs, the timers of the types it will
                        // turn into through timerUp are added while under 200. The value shows
                        // divided by 30 and rounded up, e.g. 45 gives "@2".
                        float turnsSpent = ZoneManager.I.z.getActTimerOfItem(this).timeToAct - ZoneManager.I.z.getActTimerOfItem(this).timer;
                        if (hasSpecialProperty(ItemType.specialProperty.timerTooltipAddsTimerUpReactionNewIDs))
                        {
                            ElementReaction r = getReactionTo(Element.timerUp);
                            while (r != null && r.newID != "" && r.newID != "X" && turnsSpent < 200)
                            {
                                turnsSpent += Data.itemTypes[r.newID].timer;
                                r = Data.itemTypes[r.newID].getReactionTo(Element.timerUp);
                            }
                        }
                        toRet += "@" + Math.Ceiling((double)(turnsSpent / 30f));
                    }
                }
            return toRet;
        }
        public string getTopRightTooltipString()
        {
            return Data.itemTypes_array[IDnum].tooltipTopRight;
        }

        public override string ToString()
        {
            List<int> containerIDNums = new List<int>();
            return ToString(ref containerIDNums, "");
        }
        /// <summary>
        /// Writes the save line read by the Dictionary constructor, "[Item] ID=...; q=...;" plus
        /// optional keys, then one line per contained item carrying containedIn and cSlot. Items
        /// with ID "X" write nothing. appendToThis is inserted before the container keys.
        /// </summary>
        public string ToString(ref List<int> containerIDNums, string appendToThis, int containedIn = -1, int cSlot = -1)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (ID == "X")
                return "";
            sb.Append("[Item] ID=");
            sb.Append(ID);
            sb.Append("; q=");
            sb.Append(quantity.ToString());
            sb.Append(";");
            if (rot != 0)
            {
                sb.Append(" r=");
                sb.Append(rot.ToString());
                sb.Append(";");
            }
            if(buried)
            {
                sb.Append(" bu=");
                sb.Append(buried.ToString());
                sb.Append(";");
            }
            if (broken)
            {
                sb.Append(" br=");
                sb.Append(broken.ToString());
                sb.Append(";");
            }
            if (hasSpecialProperty(ItemType.specialProperty.timer))
                if (ZoneManager.I.z.getActTimerOfItem(this) != null)
                {
                    sb.Append(" timer=");
                    sb.Append(ZoneManager.I.z.getActTimerOfItem(this).timer.ToString());
                    sb.Append(";");
                }
            if (specialInfoTC != null)
            {
                sb.Append(" specialX=");
                sb.Append(specialInfoTC.X.ToString());
                sb.Append(";");
                sb.Append(" specialY=");
                sb.Append(specialInfoTC.Y.ToString());
                sb.Append(";");
            }
            if (offset != Vector2.Zero)
            {
                sb.Append(" oX=");
                sb.Append(offset.X.ToString());
                sb.Append(";");
                sb.Append(" oY=");
                sb.Append(offset.Y.ToString());
                sb.Append(";");
            }
            if (containedIn != -1)
            {
                sb.Append(" containedIn=");
                sb.Append(containedIn.ToString());
                sb.Append(";");
            }
            if (cSlot != -1)
            {
                sb.Append(" cSlot=");
                sb.Append(cSlot.ToString());
                sb.Append(";");
            }
            
            sb.Append(appendToThis);
            
            if(container != null)
            {
                // Container numbers are the smallest integer not yet in the shared containerIDNums
                // list, so within one save the first container gets 0 and a nested one 1, and
                // children point back with containedIn.
                int containerIDNum = 0;
                while (containerIDNums.Contains(containerIDNum))
                    containerIDNum++;
                containerIDNums.Add(containerIDNum);
                sb.Append(" containerID=");
                sb.Append(containerIDNum.ToString());
                sb.Append(";");
                for (int i = 0; i < container.items.Length; i++)
                    if (container.items[i] != null)
                    {
                        sb.Append("\n");
                        sb.Append(container.items[i].ToString(ref containerIDNums, "", containerIDNum, i));
                    }
            }

            return sb.ToString();
        }
        /// <summary>
        /// Shorter variant with a custom prefix: q is written only when it is not 1, and timer,
        /// offset and containedIn are left out, though contained items are still written through
        /// the full overload.
        /// </summary>
        public string ToString(ref List<int> containerIDNums, int cSlot = -1, string prefix = "[Item]")
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(prefix);
            sb.Append(" ID=");
            sb.Append(ID);
            sb.Append(";");
            if(quantity != 1)
            {
                sb.Append(" q=");
                sb.Append(quantity.ToString());
                sb.Append(";");
            }
            if (rot != 0)
            {
                sb.Append(" r=");
                sb.Append(rot.ToString());
                sb.Append(";");
            }
            if (buried)
            {
                sb.Append(" bu=");
                sb.Append(buried.ToString());
                sb.Append(";");
            }
            if (broken)
            {
                sb.Append(" br=");
                sb.Append(broken.ToString());
                sb.Append(";");
            }
            if (specialInfoTC != null)
            {
                sb.Append(" specialX=");
                sb.Append(specialInfoTC.X.ToString());
                sb.Append(";");
                sb.Append(" specialY=");
                sb.Append(specialInfoTC.Y.ToString());
                sb.Append(";");
            }
            
            if (cSlot != -1)
            {
                sb.Append(" cSlot=");
                sb.Append(cSlot.ToString());
                sb.Append(";");
            }
            if (container != null)
            {
                int containerIDNum = 0;
                while (containerIDNums.Contains(containerIDNum))
                    containerIDNum++;
                containerIDNums.Add(containerIDNum);
                sb.Append(" containerID=");
                sb.Append(containerIDNum.ToString());
                sb.Append(";");
                for (int i = 0; i < container.items.Length; i++)
                    if (container.items[i] != null)
                    {
                        sb.Append("\n");
                        sb.Append(container.items[i].ToString(ref containerIDNums, "", containerIDNum, i));
                    }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Cached draw entry that Draw rewrites for darkness-affected drawing and replaces for
        /// darkness-free drawing.
        /// </summary>
        private drawOrderTexture dT = new drawOrderTexture("", Vector2.Zero, Color.White, 0f, 0, "", "", "", false);
    }
}
