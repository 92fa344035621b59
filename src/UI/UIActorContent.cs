/*
 * Shows one piece of an actor's data, chosen by the `stat` string, as a UI element, and turns
 * clicks and hovers on it into game actions. The constructor sizes the part and picks its font and
 * icon for the chosen stat. Draw finds the actor by the ID in `value` and queues textures and
 * strings onto Game1.drawQueueIgnoreDarkness. handleInput converts the cursor to local coordinates
 * and, per stat, sends events to InputManager.handleUIPartInput, shows tooltips or, in debug mode,
 * edits actor values. Several fields (sourceRect, IDnum, fValue, fValue2, value2, bValue1) mean
 * different things for different stats. Some input branches read the actor that Draw cached and
 * the `hover` or outline state that Draw consumes, so input depends on the draws before it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
    /// <summary>
    /// One instance shows a single stat, so a stat row, a portrait, an inventory grid and a bar are
    /// each separate parts that share this class and pick their behaviour by comparing `stat` in
    /// switch statements.
    /// </summary>
    public class UIActorContent : UIPart
    {
        /// <summary>
        /// Selects the behaviour in the constructor, Draw and handleInput by exact string match.
        /// Any string not listed falls to the default branches, which treat it as a key into
        /// Data.avs. Draw's default indexes Data.avs[stat] directly, so it expects a known key
        /// there. An empty stat makes Draw skip all stat drawing.
        /// </summary>
        public string stat;
        /// <summary>
        /// Actor cached by Draw. It is refreshed from `value` on every draw unless
        /// accessesActorEveryDraw is false. prefabPortrait overwrites it with the prefab it draws.
        /// Several input branches read this cache rather than looking the actor up again.
        /// </summary>
        private Actor value_actor;
        /// <summary>
        /// Usually the ID of the shown actor. Portrait stats may also hold an item type or action
        /// ID, which Draw and the tooltip test against Data.itemTypes and Data.actions. For
        /// prefabPortrait it is a key into Data.actorPrefabs. portrait_crew rewrites it as actors
        /// are dropped into or dragged out of the slot.
        /// </summary>
        public string value = "";
        /// <summary>
        /// Stat-specific extra string. For inventory it is passed to DrawContents as the palette
        /// argument when non-empty. For portrait_crew it is the ID of the actor whose crew list
        /// this slot edits.
        /// </summary>
        public string value2 = "";
        /// <summary>
        /// Integer whose meaning depends on stat. Inventory: how many slots react to input.
        /// Upgrades and support: which entry of the actor's list this slot shows. prefabPortrait:
        /// rotation in degrees added to 90. portrait_crew: crew slot index. portrait: an act timer
        /// number for action tooltips.
        /// </summary>
        public int IDnum = -1;
        /// <summary>
        /// Last displayed number for a default stat. The start value of -1 makes the first draw
        /// count as a change, but no arrow appears because prev_value and prev_stat still do not
        /// match.
        /// </summary>
        private float prevStatNum = -1;
        /// <summary>
        /// Actor ID and stat seen on the previous draw. Arrows appear only when both match, so
        /// rebinding the part to another actor or stat does not count as a stat change.
        /// </summary>
        private string prev_value = "";
        private string prev_stat = "";
        private bool hover = false;       // Used for Class Icons
        /// <summary>
        /// Default stats only: when true, the shown number is the same reading as the comparison
        /// number, so no buff or debuff colour appears.
        /// </summary>
        public bool baseValue = false;
        /// <summary>
        /// Stat-specific flag. For default stats it compares against getBaseActorValue. For
        /// portraits its negation is the last argument to Actor.Draw. For inventory it adds "_cont"
        /// to the event name. For smallPortrait it enables click events.
        /// </summary>
        public bool bValue1 = false;
        /// <summary>
        /// Inventory: item draw scale, also used to size slots. Set from the constructor's scale
        /// argument.
        /// </summary>
        public float fValue = 0;
        /// <summary>
        /// Inventory: index of the first item shown, added to every computed slot index. Portraits:
        /// extra rotation added to the 90 degree facing.
        /// </summary>
        public float fValue2 = 0;
        /// <summary>
        /// When false, Draw keeps value_actor instead of calling ZoneManager.I.getActor(value) each
        /// frame. Portrait stats set this because they look their actor up separately with extra
        /// getActor arguments.
        /// </summary>
        bool accessesActorEveryDraw = true;

        /// <summary>
        /// Builds an empty part with blank strings, zero position and size, and white tint. `stat`
        /// is left unassigned here.
        /// </summary>
        public UIActorContent()
        {
            name = "";
            position = Vector2.Zero;
            size = Vector2.Zero;
            tooltip = "";
            texture = "";
            pR = "";
            pG = "";
            pB = "";
            text = "";
            texture = "";
            textPosition = Vector2.Zero;
            color = Color.White;
        }
        /// <summary>
        /// The optional arguments are read only by some stats. itemSpacing, itemsPerRow and
        /// maxItems lay out the inventory and ability grids. scale sets the inventory draw scale
        /// and the portrait scale. itemStartNum is the inventory first index or the upgrade slot
        /// index. textColor is replaced for stats handled by the default case.
        /// </summary>
        public UIActorContent(string name, string actorID, string stat, Vector2 position, Color? textColor = null, Vector2? itemSpacing = null, int itemsPerRow = 10, int maxItems = 10, float scale = 2, float itemStartNum = 0) {
            font = "generic";
            interactive = false;
            this.name = name;
            value = actorID;
            this.stat = stat;
            // Cleared before the switch, so each case that wants an icon must assign its own
            // texture.
            texture = "";
            this.position = position;
            textPosition = Vector2.Zero;
            canBePointedAtByButtonCursor = false;

            // Sets size, hitbox, font and texture per stat. These values decide the area used for
            // mask tests in the masked Draw and are read again in handleInput.
            switch (stat)
            {
                // Inventory grid. sourceRect is reused as packed data: X and Y hold the gap
                // between slots and Width holds the column count. handleInput rebuilds the slot
                // size from these as tileVector2*fValue plus the gap.
                case "inventory":
                    canBePointedAtByButtonCursor = true;
                    canBePointedAtByButtonCursorFromItemMode = true;
                    canButtonCursorToItemMode_anyDirection = true;
                    buttonCursorOffset_visual = new Vector2(10, 0);
                    blockButtonCursorWhileHoldingActor = true;
                    fValue = scale;
                    fValue2 = itemStartNum;
                    Vector2 itemSpacingIsZero;
                    if (itemSpacing != null){
                        // With a spacing argument, one slot is the gap plus a tile scaled by
                        // fValue. Without one, both the gap and the slot are taken as 1x1.
                        size = (Vector2)itemSpacing + Game1.tileVector2 * fValue;
                        itemSpacingIsZero = (Vector2)itemSpacing;
                    }
                    else {
                        itemSpacingIsZero = Vector2.One;
                        size = Vector2.One;
                    }
                    sourceRect = new Rectangle((int)itemSpacingIsZero.X, (int)itemSpacingIsZero.Y, itemsPerRow, 0);
                    // Rows come from integer division. For example, maxItems 10 with itemsPerRow 4
                    // gives 10/4 = 2 rows in the height, so a partial third row is not counted.
                    size = new Vector2(itemsPerRow * size.X, maxItems / itemsPerRow * (1 + size.Y));
                    // Slots at or beyond this many items past fValue2 do not react in handleInput.
                    IDnum = maxItems;
                    break;
                // Ability grids use the same packing: sourceRect X and Y hold the spacing and
                // Width holds the columns. handleInput divides by twice the spacing per cell. For
                // spacing (16,16), 4 columns and 8 actions, the size is 2*4*17 = 136 by 2*2*17 =
                // 68.
                case "classAbilities":
                case "secondaryAbilities":
                    if (itemSpacing != null){
                        size = (Vector2)itemSpacing;
                    }
                    else{
                        size = Vector2.One;
                    }
                    sourceRect = new Rectangle((int)size.X, (int)size.Y, itemsPerRow, 0);
                    size = new Vector2(2 * itemsPerRow * (1 + size.X), 2 * (maxItems / itemsPerRow) * (1 + size.Y));
                    break;
                case "primarySkillset":
                case "secondarySkillset":
                    font = "thickIcons";
                    // texture was cleared above, so this test passes and the size is the width of
                    // a placeholder string in the icon font.
                    if (string.IsNullOrEmpty(texture)){
                        size = Game1.fonts[font].MeasureString("LongestSkillsetNames");
                    }
                    else{
                        size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
                    }
                    break;
                case "skillsets":
                    size = new Vector2(34, 16);
                    break;
                case "upgrades":
                    // The visible icon is 14x14, but the hitbox is a 9x9 area inset by one pixel.
                    size = new Vector2(14, 14);
                    hitbox = new Vector2(9, 9);
                    hitboxOffset = new Vector2(1, 1);
                    // itemStartNum selects which owned upgrade this slot shows, counted in
                    // Data.avs order.
                    IDnum = (int)itemStartNum;
                    break;
                case "support":
                    texture = "emptyPassiveSlot";
                    size = new Vector2(32, 32);
                    canBePointedAtByButtonCursor = true;
                    break;
                // The scale argument is stored as an integer in sourceRect.Width, where Draw reads
                // it back as the portrait scale. A scale of 2.5 therefore becomes 2.
                case "portrait":
                case "portrait_noHighlight":
                    accessesActorEveryDraw = false;
                    size = new Vector2(32, 44); // Default.
                    sourceRect.Width = (int)scale;
                    break;
                case "portraitBig":
                    accessesActorEveryDraw = false;
                    size = new Vector2(64, 88); // Default.
                    sourceRect.Width = (int)scale;
                    break;
                case "portrait_crew":
                    accessesActorEveryDraw = false;
                    size = new Vector2(32, 44); // Default.
                    sourceRect.Width = (int)scale;
                    canBePointedAtByButtonCursor = true;
                    break;
                case "smallPortrait":
                    accessesActorEveryDraw = false;
                    size = new Vector2(16, 22); // Default.
                    sourceRect.Width = (int)scale;
                    break;
                // Uses a fixed scale of 2 and ignores the scale argument. IDnum starts at 0 as the
                // rotation offset that right and left clicks step by 180 degrees.
                case "prefabPortrait":
                    accessesActorEveryDraw = false;
                    interactive = true;
                    IDnum = 0;
                    size = new Vector2(32, 44); // Default.
                    sourceRect.Width = 2;
                    break;
                case "facePortrait":
                    accessesActorEveryDraw = false;
                    size = new Vector2(16, 22);
                    interactive = true;
                    break;
                case "name":
                    break;
                // The size comes from the blue orb texture. Draw later swaps between same-purpose
                // orb textures without resizing.
                case "controllable":
                    texture = "ui_orbBlue";
                    size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
                    break;
                case "follow":
                    interactive = true;
                    // The icon chosen here only sizes the part. Draw picks the real icon every
                    // frame from the actor's aiTarget.
                    if (ZoneManager.I.getActor(value) != null && ZoneManager.I.getActor(value).aiTarget != "") {
                        texture = "ui_moveIcon";
                    }
                    else {
                        texture = "ui_stopIcon";
                    }
                    size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
                    break;
                case "inventoryButton":
                    accessesActorEveryDraw = false;
                    interactive = true;
                    texture = "ui_invBtn";
                    size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
                    break;
                // Icon tile with the numbers shifted 18 px right so they sit after it.
                case "time":
                    font = "thickIcons";
                    texture = "actTime";
                    textPosition.X += 18;
                    color = Color.White;
                    sourceRect = Game1.tileRectangle;
                    size = Game1.tileVector2;
                    break;
                // Bars are 76x8 by default. handleInput shows bar tooltips only when the height
                // exceeds 6, so a caller that shrinks a bar to 6 px or less removes its tooltip.
                case "HPBar":
                case "MPBar":
                case "TimeBar":
                case "CrewBar":
                    size = new Vector2(76, 8);
                    break;
                case "HPBanner":
                case "MPBanner":
                    size = new Vector2(12, 26);
                    break;
                case "HiddenTrueHPMax":
                case "HiddenTrueMPMax":
                    accessesActorEveryDraw = false;
                    font = "thickIcons";
                    // Both hidden stats measure the HP icon plus three digits, so they get the
                    // same size.
                    size = Game1.fonts[font].MeasureString(Data.avs["HP"].icon + "888");
                    break;
                case "CrewHP":
                    texture = "HP";
                    textPosition.X += 18;
                    color = Color.White;
                    sourceRect = Game1.tileRectangle;
                    size = Game1.tileVector2;
                    break;
                case "crewCurrentAndMin":
                    font = "thickIcons";
                    // Only the hitbox is set here. Draw places the crew icon and two numbers
                    // within about 80 px.
                    hitbox = new Vector2(80, 16);
                    break;
                case "playerCargo":
                    accessesActorEveryDraw = false;
                    break;
                default:
                    font = "thickIcons";
                    // Overwrites the caller's colour argument, so every stat that falls to this
                    // case uses the bright blue text colour.
                    textColor = new Color?(Globals.color_brighterBlue);
                    if (String.IsNullOrEmpty(texture))
                    {
                        // Size rules for unlisted stats: an actor value with its own texture gets
                        // that icon tile plus room for two digits in the hitbox; an actor value
                        // without one is sized to its icon text plus three digits; an action ID to
                        // three digits; anything else to 20x8.
                        if (Data.avs.ContainsKey(stat))
                        {
                            if (Game1.textures.ContainsKey(stat)) {
                                texture = stat;
                                textPosition.X += 18;
                                color = Color.White;
                                sourceRect = Game1.tileRectangle;
                                size = Game1.tileVector2;
                                hitbox = new Vector2(size.X + Game1.fonts[font].MeasureString("88").X, size.Y);
                            }
                            else size = Game1.fonts[font].MeasureString(Data.avs[stat].icon + "888");
                        }
                        else if (Data.actions.ContainsKey(stat)) size = Game1.fonts[font].MeasureString("888");
                        else size = new Vector2(20, 8);
                    }
                    else
                    {
                        size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
                    }
                    break;
            }
            // A null colour, whether omitted or passed, gives white text.
            if (textColor != null) this.textColor = (Color)textColor;
            else this.textColor = Color.White;

            // Reset after the switch, so colours set in the cases above do not survive. For
            // default stats, Draw later uses `color` as a short red or green flash that fades back
            // to white.
            color = Color.White;
            tooltip = "";

        }

        #region doDraw
        /// <summary>
        /// Draws the part and then calls base.Draw, except in the support branch, which returns
        /// early after recording its screen position. lastScreenPos and lastDepth are kept for
        /// effects spawned later from input.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth)
        {
            if (!visible) return;
            // Cleared on every unmasked draw. handleInput ignores the part while this flag is set.
            hiddenByMask = false;

            // depthMod moves the whole part in steps of 0.00000006, the same step used below to
            // separate the layers of a bar or string.
            float finalDepth = depth + depthMod * -0.00000006f;

            if (stat != "")
            {
                Vector2 textMod = Vector2.Zero;
                // Width of the part's own label. Stat strings that add textMod start after the
                // label instead of overlapping it.
                if (text != "") textMod.X += Game1.fonts[font].MeasureString(text).X;
                if (accessesActorEveryDraw) value_actor = ZoneManager.I.getActor(value);
                // Stop here if no actor and these aren't special cases
                if (value_actor == null && !stat.Contains("portrait") && !stat.Contains("Portrait") && stat != "playerCargo" && stat != "playerCargoMax" && stat != "inventoryButton") return;
                // The actor check just above lets only portrait stats, cargo stats and
                // inventoryButton continue without an actor, so every other branch can use
                // value_actor freely.
                switch (stat)
                {
                    // Actors that are boats, or that cannot use items but have the "hand"
                    // handstyle, are treated the same way. The negated flag goes to DrawContents,
                    // and the origin is moved half a scaled tile so items are centred in their
                    // slots.
                    case "inventory":
                        bool iAmABoat = false;
                        if (Data.actorTypes_array[value_actor.actorTypeIDnum].iAmABoat) iAmABoat = true;
                        if (!Data.actorTypes_array[value_actor.actorTypeIDnum].canUseItemsOrWeapons && value_actor.inventory.handstyle == "hand") iAmABoat = true;

                        string pR = "";
                        if (value2 != "") pR = value2;
                        // The grid values packed by the constructor are unpacked here:
                        // sourceRect.Width columns, sourceRect X/Y spacing, IDnum item limit and
                        // fValue2 start index.
                        value_actor.inventory.DrawContents(position + parentPosition + Game1.tileVector2 * fValue * 0.5f, Color.White, fValue, finalDepth - 0.00000006f, sourceRect.Width, new Vector2(sourceRect.X, sourceRect.Y), false, !iAmABoat, true, 0, true, IDnum, pR, (int)fValue2);
                        break;
                    // Icons are drawn only for actions where the actor's value is above zero. The
                    // pen still moves 32 px for every action, so gaps stay where unlearned actions
                    // are. This keeps screen position and list index aligned for handleInput.
                    case "classAbilities":
                    case "secondaryAbilities":
                        string classToUse = "";
                        if (stat == "classAbilities") classToUse = value_actor.actorClass;
                        else classToUse = value_actor.secondaryClass;

                        Vector2 renderPos = position + parentPosition;
                        foreach (string u in Data.actorClasses[classToUse].actions)
                        {
                            if (value_actor.getActorValue(u, false) > 0)
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actions[u].icon, renderPos, null, color, 0, Vector2.Zero, 2, SpriteEffects.None, finalDepth, "", "", "", false));
                            renderPos.X += 32;
                        }
                        break;
                    // Draws a template actor from Data.actorPrefabs. It sets visible and clears
                    // mountedOn on the stored prefab object itself before drawing it.
                    case "prefabPortrait":
                        if (value == "") { break; }
                        Vector2 offset_prefabPortrait = new Vector2(16, 26) + textPosition;
                        if (Data.actorPrefabs.ContainsKey(value)) {
                            float scale = (float)sourceRect.Width;
                            value_actor = Data.actorPrefabs[value];
                            value_actor.visible = true;
                            value_actor.mountedOn = "";
                            // Humanoids face 90 plus IDnum degrees. Types with a preview sprite
                            // use that image. Others have their scale halved when their sprite
                            // extends more than 8 px beyond a tile, and boats turn 45 degrees
                            // instead of 90.
                            if (Data.actorTypes_array[value_actor.actorTypeIDnum].humanoid)
                                value_actor.Draw(position + parentPosition + offset_prefabPortrait, color, scale, finalDepth, null, 90 + IDnum, false, true, true);
                            else if (Data.actorTypes_array[value_actor.actorTypeIDnum].previewSprite != "")
                                drawPreviewSprite(parentPosition, offset_prefabPortrait, scale, finalDepth, Data.actorPrefabs[value]);
                            else {
                                if (Data.actorTypes_array[value_actor.actorTypeIDnum].baseSpriteExtraHeight > 8 || Data.actorTypes_array[value_actor.actorTypeIDnum].baseSpriteExtraWidth > 8) scale /= 2;
                                float additionalRot = 90;
                                if (Data.actorTypes_array[value_actor.actorTypeIDnum].iAmABoat) additionalRot = 45;
                                value_actor.Draw(position + parentPosition + offset_prefabPortrait, color, scale, finalDepth, null, additionalRot + IDnum, false, true, false);
                            }
                        }

                        break;
                    case "smallPortrait":
                    case "portrait_crew":
                    case "portrait":
                    case "portraitBig":
                    case "portrait_noHighlight":
                        // The outline and landing-party frame are drawn before the empty check, so
                        // an empty crew slot still shows its frame.
                        if (stat == "portrait_crew")
                        {
                            drawOutline(position, parentPosition, depth + 0.000003f, 2, Globals.UI_parchmentFaint);
                            // A member of the landing party gets a frame, with a different texture
                            // for the main player.
                            if (Game1.currentGameState.landingParty.Contains(value))
                            {
                                if (Game1.currentGameState.mainPlayerActorID == value) drawTexture("fleetW_landingParty_mainPlayer", position + new Vector2(-8, -10), new Vector2(36, 48), null, 0, "", "", "", parentPosition, depth + -0.000001f);
                                else drawTexture("fleetW_landingParty", position + new Vector2(-8, -10), new Vector2(36, 48), null, 0, "", "", "", parentPosition, depth + -0.000001f);
                            }
                        }

                        if (value == "") { break; }
                        // Skips portraits scrolled more than 60 px off the left edge.
                        if (position.X + parentPosition.X < -60) break;
                        Vector2 offset_portrait = new Vector2(16, 26);
                        float scaleOfPortrait = (float)sourceRect.Width;

                        // With the usual stored scale of 2, smallPortrait draws at 1 with offset
                        // (8,13), and portraitBig at 4 with offset (32,52).
                        if (stat == "smallPortrait")
                        {
                            scaleOfPortrait /= 2;
                            offset_portrait /= 2;
                        }

                        if (stat == "portraitBig")
                        {
                            scaleOfPortrait *= 2;
                            offset_portrait *= 2;
                        }

                        // The portrait looks its actor up itself with extra getActor arguments
                        // instead of using value_actor. This is why these stats set
                        // accessesActorEveryDraw to false.
                        Actor portraitActor = ZoneManager.I.getActor(value, true, false, true);

                        if (portraitActor != null) {
                            finalDepth += -0.000002f;
                            // The actor's highlight flag is saved, forced off for
                            // portrait_noHighlight during this one draw, and restored afterwards,
                            // so the world view keeps its own highlight state.
                            bool actorHighlighted = portraitActor.highlight;
                            bool drawWithHighlight = portraitActor.highlight;
                            if (stat == "portrait_noHighlight") actorHighlighted = false;
                            else if (stat == "portrait") {
                                // Plain portraits repeat the green tile highlight when the actor's
                                // tile is in the green highlight set, so the portrait matches the
                                // map.
                                if (Game1.camera.doTileHighlightsGreenContainTC(portraitActor.positionTC))
                                    Game1.camera.drawHighlight(position + parentPosition + new Vector2(Game1.tileSize, Game1.tileSize * 1.5f), ref Game1.camera.tileHighlightGreen, finalDepth + -0.0001f, 1, .75f);
                            }

                            // A mounted actor is shifted and re-depthed by its mount adjustment at
                            // portrait scale, but only if the mount still exists in the zone.
                            if (portraitActor.mountedOn != "") {
                                if (ZoneManager.I.getActor(portraitActor.mountedOn) != null) {
                                    Vector2 additionalOffset = Vector2.Zero;
                                    float additionalDepth = 0;
                                    portraitActor.getDrawPtMountAdjust(ref additionalOffset, ref additionalDepth, scaleOfPortrait);
                                    offset_portrait -= additionalOffset;
                                    finalDepth -= additionalDepth;
                                }
                            }
                            if (Data.actorTypes_array[portraitActor.actorTypeIDnum].previewSprite == "") {
                                portraitActor.highlight = actorHighlighted;
                                portraitActor.Draw(position + parentPosition + offset_portrait, color, scaleOfPortrait, finalDepth, null, 90 + IDnum + fValue2, false, true, !bValue1);
                                portraitActor.highlight = drawWithHighlight;
                            }
                            else {
                                // Preview sprites are lifted by twice the scale before being
                                // centred in drawPreviewSprite.
                                offset_portrait.Y += -scaleOfPortrait * 2;
                                drawPreviewSprite(parentPosition, offset_portrait, scaleOfPortrait, finalDepth, portraitActor);
                            }
                        }
                        else if (Data.itemTypes.ContainsKey(value))
                        {
                            float scaleLocal = scaleOfPortrait;
                            if (Data.itemTypes[value].spriteScaleMult.X == 2 || Data.itemTypes[value].spriteScaleMult.Y == 2) scaleLocal /= 2;
                            string textureUsed = "items";
                            if (!string.IsNullOrEmpty(Data.itemTypes[value].texture)) textureUsed = Data.itemTypes[value].texture;
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureUsed, position + parentPosition + new Vector2(0, 10), new Rectangle?(Data.itemTypes[value].getSourceRect(false, true, 1)), color, 0, Vector2.Zero, scaleLocal, SpriteEffects.None, finalDepth, Data.itemTypes[value].pR, Data.itemTypes[value].pG, Data.itemTypes[value].pB, false));
                        }
                        else if (Data.actions.ContainsKey(value))
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actions[value].icon, position + parentPosition + new Vector2(0, 10), null, color, 0, Vector2.Zero, scaleOfPortrait, SpriteEffects.None, finalDepth, Data.actions[value].icon_pR, Data.actions[value].icon_pG, Data.actions[value].icon_pB, false));
                        break;
                    case "largeFacePortrait":
                    case "facePortrait":
                        // The size is reset on every draw, and doubled for largeFacePortrait.
                        size = new Vector2(24, 26);
                        Vector2 offset = new Vector2(12, 25);
                        Vector2 offset_2 = -new Vector2(0, 12);
                        float faceScale = 2;
                        Actor facePortraitActor = ZoneManager.I.getActor(value, true, false, true);
                        if (facePortraitActor == null) return;
                        // updny only receives outputs that are not needed here.
                        float updny = 0;
                        SpriteEffects mEffect = SpriteEffects.None;
                        Vector2 localOffset_3 = Vector2.Zero;
                        bool hideClothes = true;
                        if (stat == "largeFacePortrait") {
                            faceScale = 4;
                            size *= 2;
                            offset *= 2;
                            offset_2 *= 2;
                            hideClothes = false;
                        }
                        // When the actor has a head sprite, only the head and face are drawn.
                        // Their offsets come from the animator's draw data. The face offset is
                        // lowered by 6 times the scale and then divided by 3 to place it on the
                        // head.
                        if (facePortraitActor.bodyParts.ContainsKey("head") && facePortraitActor.getBodyPart("head").sprite != "") {
                            facePortraitActor.animator.getBodyPartDrawData("head", ref localOffset_3, ref updny, ref updny, ref updny, ref mEffect, 8);
                            facePortraitActor.animator.getBodyPartDrawData("face", ref offset_2, ref updny, ref updny, ref updny, ref mEffect, 8);

                            offset_2 += new Vector2(0f, faceScale * 6);
                            facePortraitActor.DrawBodyPart("head", 90, 0, position + parentPosition + offset - localOffset_3, color, faceScale, finalDepth, true, facePortraitActor.highlight);
                            facePortraitActor.DrawBodyPart("face", 90, 0, position + parentPosition + offset - offset_2 / 3, color, faceScale, finalDepth + -0.0000001f, true, facePortraitActor.highlight);
                        }
                        else {
                            // Without a head sprite, the whole body is drawn. Highlight and its
                            // timer are cleared for the draw and restored afterwards so the
                            // world's highlight animation continues.
                            bool lh = facePortraitActor.highlight; facePortraitActor.highlight = false;
                            float lhT = facePortraitActor.highlightTimer; facePortraitActor.highlightTimer = 0;
                            if (Data.actorTypes_array[facePortraitActor.actorTypeIDnum].previewSprite == "") {
                                facePortraitActor.Draw(position + parentPosition + offset, color, faceScale, finalDepth, null, 90 + IDnum + fValue2, false, true, !bValue1);
                            }
                            else {
                                Vector2 scaledOffset = new Vector2(62, 80);
                                // Preview sprites use a fixed offset, double the face scale and
                                // the raw depth instead of finalDepth.
                                drawPreviewSprite(parentPosition, scaledOffset, faceScale * 2, depth, facePortraitActor);
                            }
                            facePortraitActor.highlight = lh;
                            facePortraitActor.highlightTimer = lhT;
                        }
                        break;
                    case "name":
                        // Copies the actor's name into the label text each frame. A DPComic family
                        // font switches to its dense variant when the name is wider than 90 px,
                        // and back otherwise.
                        text = value_actor.name;
                        if (font.StartsWith("DPComic")){
                            if(Game1.fonts["DPComic"].MeasureString(text).X > 90)
                                font = "DPComicDense"; 
                            else font = "DPComic";
                        }
                        base.Draw(parentPosition, depth);
                        break;
                    case "primarySkillset":
                        // Sets only the label text. The base.Draw call at the end of the method
                        // renders it.
                        text = Data.actorClasses[value_actor.actorClass].name;
                        break;
                    case "secondarySkillset":
                        text = Data.actorClasses[value_actor.secondaryClass].name;
                        break;
                    // The primary class icon goes at x 0 and the secondary at x 18, with a "none"
                    // icon when there is no secondary. Third and fourth classes go at half scale
                    // in a stack at x 36, y 0 and y 8.
                    case "skillsets":
                        if (Data.actorClasses.ContainsKey(value_actor.actorClass)) {
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actorClasses[value_actor.actorClass].icon, parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth, "", "", "", false));
                        }

                        if (!String.IsNullOrEmpty(value_actor.secondaryClass) && Data.actorClasses.ContainsKey(value_actor.secondaryClass)){
                            if (Data.actorClasses.ContainsKey(value_actor.secondaryClass))
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actorClasses[value_actor.secondaryClass].icon, parentPosition + position + new Vector2(18, 0), null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth, "", "", "", false));
                        }
                        else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("classIcon_none", parentPosition + position + new Vector2(18, 0), null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth, "", "", "", false)); //"no mixed class"...

                        if (!String.IsNullOrEmpty(value_actor.actorClass3) && Data.actorClasses.ContainsKey(value_actor.actorClass3)){
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actorClasses[value_actor.actorClass3].icon, parentPosition + position + new Vector2(36, 0), null, color, 0, Vector2.Zero, 0.5f, SpriteEffects.None, finalDepth, "", "", "", false));
                        }

                        if (!String.IsNullOrEmpty(value_actor.actorClass4) && Data.actorClasses.ContainsKey(value_actor.actorClass4)){
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.actorClasses[value_actor.actorClass4].icon, parentPosition + position + new Vector2(36, 8), null, color, 0, Vector2.Zero, 0.5f, SpriteEffects.None, finalDepth, "", "", "", false));
                        }
                        

                        // handleInput sets `hover` when a controllable actor is pointed at. It is
                        // shown once here and cleared, so the outline lasts only while input keeps
                        // setting it.
                        if (hover)
                            drawOutline(position, parentPosition, depth, 2, Color.White);
                        hover = false;
                        break;
                    case "upgrades":
                        // The owned-upgrade list is built in Data.avs order. handleInput builds
                        // the same list for tooltips, so the two must use the same rules to agree
                        // on which upgrade slot IDnum shows. Slots past the list end show an empty
                        // frame.
                        List<string> listOfOurUpgrades = new List<string>();
                        foreach (ActorValue upgradeAV in Data.avs.Values)
                            if (upgradeAV.showAsUpgradeIcon)
                                if (value_actor.getActorValue(upgradeAV.ID) > 0)
                                    listOfOurUpgrades.Add(upgradeAV.ID);
                        if (listOfOurUpgrades.Count > IDnum)
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(Data.avs[listOfOurUpgrades[IDnum]].icon, parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth, "", "", "", false));
                        else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("icon_upgrade_slot", parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth, "", "", "", false));
                        break;
                    case "controllable":
                        // Blue means controllable, red hostile, green otherwise. The texture is
                        // updated even outside build mode, so the tooltip phrase stays correct,
                        // but the orb is drawn only in build mode.
                        if (value_actor.controllable) texture = "ui_orbBlue";
                        else
                        {
                            if (value_actor.hostile) texture = "ui_orbRed";
                            else texture = "ui_orbGreen";
                        }
                        if (InputManager.I.currentMode == InputManager.gameMode.build)
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, depth));
                        break;
                    case "follow":
                        // A follower shows the move icon when it targets someone other than
                        // itself. The player's own button summarises the party: no other member
                        // with a target gives the stop icon, a mix gives moveStop, and all with
                        // targets give the move icon. A party of only the player gives stop.
                        // handleInput reads the chosen texture to decide what a click does.
                        if (value != Game1.currentGameState.playerActorID) {
                            if (value_actor.aiTarget != "" && value_actor.aiTarget != value)
                                texture = "ui_moveIcon";
                            else
                                texture = "ui_stopIcon";
                        }
                        else {
                            texture = "ui_moveIcon";
                            bool allFollowing = true;
                            foreach (Actor a in Game1.currentGameState.partyActors) {
                                if (a.ID != value) {
                                    if (a.aiTarget == "") texture = "ui_moveStopIcon";
                                    else allFollowing = false;
                                }
                            }
                            if (allFollowing) texture = "ui_stopIcon";
                        }

                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));

                        break;
                    case "inventoryButton":
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, parentPosition + position, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));

                        break;
                    case "crewCurrentAndMin":
                        drawTexture("icon_crew", position, new Vector2(16, 16), null, 0, "", "", "", parentPosition, depth);
                        // For example, 3 crew against a minimum of 5 draws "3 " in red followed by
                        // "/5". The trailing space keeps the slash in place for one-digit counts.
                        float d_howMuch = value_actor.getHowManyCrew();
                        float d_allowed = Data.actorTypes_array[value_actor.actorTypeIDnum].minimumCrew;

                        string out_d_howMuch = d_howMuch.ToString();
                        string out_d_allowed = "/" + d_allowed.ToString();
                        if (d_howMuch < 10) out_d_howMuch += " ";

                        string colorToText = "";
                        if (d_howMuch < d_allowed) colorToText = "Red";
                        drawText(out_d_howMuch, new Vector2(20, 0) + textPosition + position, font, parentPosition, depth, null, 1, "", colorToText);
                        drawText(out_d_allowed, new Vector2(27, 0) + textPosition + position, font, parentPosition, depth);
                       
                        break;
                    // In combat, the current turn's actor shows its full actTime, others show
                    // their remaining act timer, and actors without a timer show 0. Outside combat
                    // the first number is "--". A non-positive actTime replaces both strings with
                    // dashes.
                    case "time":
                        string out_string = "";
                        float tot_time = value_actor.getActorValue("actTime");
                        if (ZoneManager.I.combatMode)
                        {
                            if (ZoneManager.I.currentTurn == value)
                                out_string += tot_time.ToString();
                            else if (ZoneManager.I.z.getActTimerWithID(value) != null)
                                out_string += ZoneManager.I.z.getActTimerWithID(value).timer.ToString();
                            else
                                out_string += "0";
                        }
                        else
                        {
                            out_string += "--";
                        }

                        string tot_time_string = "/ " + tot_time.ToString();
                        if (tot_time <= 0) {
                            out_string = "--  / --";
                            tot_time_string = "/ --";
                        }
                        // Each string is queued twice: the text in the icon font offset 2 px, and
                        // a background-fill version at a slightly different depth behind it.
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", out_string, textMod + position + parentPosition + textPosition + new Vector2(2, 0), textColor, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", out_string, textMod + position + parentPosition + textPosition, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000001f));

                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", tot_time_string, textMod + position + parentPosition + textPosition + new Vector2(22, 0), textColor, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", tot_time_string, textMod + position + parentPosition + textPosition + new Vector2(20, 0), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000001f));
                        break;
                    case "HPBarNums":
                    case "HPBar":
                        // The bar scale is the larger of TrueHPMax and HPMax minus the HPMax
                        // coming from the "KO" source. For HP 30, HPMax 40, TrueHPMax 50 and no KO
                        // part, total is 50, so on a 76 px bar the fill is 45 px, the dark segment
                        // 60 px and the background 76 px.
                        float statNum = (float)Math.Floor(value_actor.getActorValue(Data.avIndex_HP)); // Current
                        float hpmax = value_actor.getActorValue(Data.avIndex_HPMax);                   // Max
                        float truehpmax = value_actor.getActorValue("TrueHPMax");           // True Max
                        float hpNextGemDamage = value_actor.getActorValueFromSource("HPMax", "KO");
                        float hpmaxWithoutCrystals = hpmax - hpNextGemDamage;
                        float total = Math.Max(hpmaxWithoutCrystals, truehpmax);
                        if (stat == "HPBarNums") truehpmax = hpmax;

                        Rectangle hpBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)(size.X * (statNum / total)), (int)(size.Y));
                        // Above 999 HP only the background is drawn, and the method skips the fill
                        // layers.
                        if (statNum > 999)
                        {
                            hpBar.Width = (int)(size.X);
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", hpBar, null, Globals.color_HPBar_BG, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                            break;
                        }

                        Color colorToUse = Globals.color_HP;
                        if (Data.actorTypes_array[value_actor.actorTypeIDnum].iAmABoat) colorToUse = Globals.color_HP_boat;

                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", hpBar, null, colorToUse, 0, Vector2.Zero, SpriteEffects.None, finalDepth));
                        hpBar.Width = (int)(size.X * (hpmax / total));
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", hpBar, null, Globals.color_HP_dark, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000006f));
                        hpBar.Width = (int)(size.X);
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", hpBar, null, Globals.color_HPBar_BG, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                        // Numbers are drawn only when the floored HP is above zero, in the bar's
                        // colour, 6 px left and 9 px above the bar.
                        if (stat == "HPBarNums")
                        {
                            textColor = colorToUse;
                            statNum = (float)Math.Floor(statNum);
                            if (statNum > 0)
                                drawText(statNum.ToString(), position + new Vector2(-6, -9), "thickIcons", parentPosition, depth + -0.00000018f);
                        }
                        break;
                    case "MPBarNums":
                    case "MPBar":
                        // statNum and total are the variables declared in the HP case above. C#
                        // switch sections share one scope.
                        statNum = (float)Math.Floor(value_actor.getActorValue(Data.avIndex_MP)); // Current
                        float mpmax = value_actor.getActorValue(Data.avIndex_MPMax);                   // Max
                        float truempmax = value_actor.getActorValue("TrueMPMax");           // True Max   
                        total = Math.Max(mpmax, truempmax);

                        Rectangle mpBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)(size.X * (statNum / total)), (int)(size.Y));
                        // Fill and dark segment are drawn only when TrueMPMax is positive. The
                        // grey background is always drawn, but the method stops before the numbers
                        // when there is no MP at all.
                        if (truempmax > 0) {
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", mpBar, null, Globals.color_MP, 0, Vector2.Zero, SpriteEffects.None, finalDepth));
                            mpBar.Width = (int)(size.X * (mpmax / total));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", mpBar, null, Globals.color_MP_dark, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000006f));

                        }
                        mpBar.Width = (int)(size.X);
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", mpBar, null, Globals.color_HPBar_BG, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                        if (truempmax <= 0) break;

                        if (stat == "MPBarNums")
                        {
                            textColor = Globals.color_MP;
                            statNum = (float)Math.Floor(statNum);
                            if (mpmax > 0)
                                drawText(statNum.ToString(), position + new Vector2(-6, -4), "thickIcons", parentPosition, depth + -0.00000018f);

                        }
                        break;
                    case "CrewBarNums":
                    case "CrewBar":
                        // Crew bars scale against the crew's TrueHPMax. The fill and dark segment
                        // are skipped when the crew HPMax is zero, leaving just the grey
                        // background.
                        statNum = value_actor.getCrewActorValue("HP");
                        float crewHPmax = value_actor.getCrewActorValue("HPMax");                   // Max
                        float crewTrueHPMax = value_actor.getCrewActorValue("TrueHPMax");           // True Max   
                        if (stat == "CrewBarNums") truehpmax = crewHPmax;

                        Rectangle crewBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)(size.X * (statNum / crewTrueHPMax)), (int)(size.Y));
                        Color crewHPBarColor = Color.Red;
                        if (crewHPmax != 0) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", crewBar, null, crewHPBarColor, 0, Vector2.Zero, SpriteEffects.None, finalDepth));
                        if (crewHPmax != 0)
                        {
                            crewBar.Width = (int)(size.X * (crewHPmax / crewTrueHPMax));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", crewBar, null, new Color(.3f, .0f, .0f), 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000006f));

                        }
                        crewBar.Width = (int)(size.X);
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", crewBar, null, new Color(.2f, .2f, .2f), 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));

                        if (stat == "CrewBarNums")
                        {
                            textColor = Color.Red;
                            statNum = (float)Math.Floor(statNum);
                            if (statNum > 0)
                                drawText(statNum.ToString(), position + new Vector2(-6, -4), "thickIcons", parentPosition, depth + -0.00000018f);

                        }
                        break;
                    // Vertical banner that fills from the bottom. For height 26, HP 10 and max 40,
                    // yAmount = ceil(26*0.75) = 20 and the height is (int)(26*0.25) = 6, so the
                    // fill covers the bottom 6 px.
                    case "HPBanner":
                        float hpOurValue = (float)Math.Floor(value_actor.getActorValue(Data.avIndex_HP));
                        float hpOurBarValue = (float)Math.Floor(value_actor.getActorValue(Data.avIndex_HPMax));
                        float hpOurTrueHPMax = (float)Math.Floor(value_actor.getActorValue("TrueHPMax"));
                        float hpMaxValue = Math.Max(hpOurBarValue, hpOurTrueHPMax);
                        float prctDmg = hpOurBarValue / hpMaxValue;
                        float yAmount = (float)Math.Ceiling(size.Y * (1 - (hpOurValue / hpMaxValue)));
                        Rectangle hpBannerBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y + yAmount), (int)size.X, (int)(size.Y * (hpOurValue / hpMaxValue)));

                        // With at least 1 HP the fill is kept at least 1 px tall and no lower than
                        // the bottom row, so a nearly empty banner still shows a sliver.
                        if (hpOurValue >= 1)
                        {
                            hpBannerBar.Y = (int)Math.Min(position.Y + parentPosition.Y + size.Y - 1, hpBannerBar.Y);
                            hpBannerBar.Height = Math.Max(1, hpBannerBar.Height);
                        }

                        // The red channel is HPMax/HP * 0.3, so the banner reddens as HP falls:
                        // 0.3 at full, 0.6 at half. Critical actors flash white on the frames
                        // flagged by emitParticleFrame4Now.
                        Color bannerBarColor = new Color(hpOurBarValue/hpOurValue * 0.3f, 0, 0);
                        if (value_actor.isCritical() && ItemType.emitParticleFrame4Now) bannerBarColor = Color.White;
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", hpBannerBar, null, bannerBarColor, 0, Vector2.Zero, SpriteEffects.None, finalDepth));

                        // When HPMax is below the larger cap, the unreachable top part,
                        // ceil(height * (1 - HPMax/cap)) px tall, is drawn grey.
                        if (prctDmg != 1){
                            float yAmount_2 = (float)Math.Ceiling(size.Y * (1 - (prctDmg)));
                            bannerBarColor = new Color(.2f, .2f, .2f);
                            hpBannerBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)size.X, (int)yAmount_2);
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", hpBannerBar, null, bannerBarColor, 0, Vector2.Zero, SpriteEffects.None, finalDepth - 0.00000006f));
                        }
                        break;
                    // Same bottom-up fill as HPBanner, tinted purple with the same ratio. It has
                    // no minimum-height clamp and no grey cap segment.
                    case "MPBanner":
                        float mpOurValue = (float)Math.Floor(value_actor.getActorValue(Data.avIndex_MP));
                        float mpOurBarValue = value_actor.getActorValue(Data.avIndex_MPMax);
                        float mpOurTrueMPMax = value_actor.getActorValue("TrueMPMax");
                        float mpMaxValue = Math.Max(mpOurBarValue, mpOurTrueMPMax);
                        yAmount = (float)Math.Ceiling(size.Y * (1 - (mpOurValue / mpMaxValue)));
                        Rectangle mpBannerBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y + yAmount), (int)size.X, (int)(size.Y * (mpOurValue / mpMaxValue)));

                        float hue = mpOurBarValue / mpOurValue * 0.3f;
                        Color mpbannerBarColor = new Color((float)hue * 0.85f, 0, hue);
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", mpBannerBar, null, mpbannerBarColor, 0, Vector2.Zero, SpriteEffects.None, finalDepth));
                        break;
                    case "TimeBar":
                        float timeBarVal = value_actor.getActorValue("actTime");
                        // Outside combat, or with no actTime, only the grey background is drawn.
                        // In combat the fill is remaining timer over actTime, shown full for the
                        // actor whose turn it is.
                        if(!ZoneManager.I.combatMode || timeBarVal <= 0)
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)size.X, (int)size.Y), null, new Color(.2f, .2f, .2f), 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                        else{
                            float timer = 0;
                            if (ZoneManager.I.z.getActTimerWithID(value) != null)
                                timer = ZoneManager.I.z.getActTimerWithID(value).timer;
                            Rectangle timeBar = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)(size.X * (timer / timeBarVal)), (int)(size.Y));
                            if (ZoneManager.I.currentTurn == value)
                                timeBar.Width = (int)size.X;
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", timeBar, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, finalDepth));
                            timeBar.Width = (int)(size.X);
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", timeBar, null, new Color(.2f, .2f, .2f), 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                        }
                        break;
                    case "XPBar":
                        if (value_actor == null) break;
                        if (!Data.actorClasses.ContainsKey(value_actor.actorClass)) break;
                        float xpToDraw = value_actor.getActorValue(Data.actorClasses[value_actor.actorClass].actorValueXP, false);
                        // Vertical fill where 1000 XP is full, capped at full. For 250 XP on an 8
                        // px tall bar, a 2 px strip is drawn at the bottom.
                        float percent = size.Y * Math.Min(1, (xpToDraw / (float)1000));
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y + (size.Y - percent)), (int)size.X, (int)percent), null, Color.SkyBlue, 0, Vector2.Zero, SpriteEffects.None, finalDepth + 0.00000012f));
                        break;
                    // Nothing is drawn. These stats exist for the debug editing in handleInput.
                    case "HiddenTrueHPMax":
                    case "HiddenTrueMPMax":
                        break;
                    case "support":
                        // Only in-range slots draw. The icon scale is size.X/16, 2 for the default
                        // 32 px size. The outline thickness set by handleInput is used once and
                        // reset to 0. The early return records the screen position but skips
                        // base.Draw.
                        if (value_actor.supportAbilities.Count > IDnum && IDnum >= 0) {
                            if (value_actor.supportAbilities[IDnum] != "" && Data.supportAbilities.ContainsKey(value_actor.supportAbilities[IDnum]))
                            {
                                texture = Data.supportAbilities[value_actor.supportAbilities[IDnum]].icon;
                            }
                            else texture = "emptyPassiveSlot";
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, parentPosition + position, null, color, 0, Vector2.Zero, size.X / 16, SpriteEffects.None, finalDepth, "", "", "", false));
                            drawOutline(position, parentPosition, depth, outlineThickness, outlineColor);
                            outlineThickness = 0;
                            lastScreenPos = position + parentPosition;
                            lastDepth = depth;
                            return;
                        }
                        break;
                    case "CrewHP":
                    case "CrewHPMax":
                        // Remove(0, 4) strips the "Crew" prefix, so CrewHP reads the crew's "HP"
                        // and CrewHPMax reads "HPMax".
                        string crewAV = stat.Remove(0, 4);
                        if (stat == "CrewHP") texture = "HP";
                        float crewAVValue = value_actor.getCrewActorValue(crewAV);
                        if (!Data.avs[crewAV].allowDecimalValues) {
                            crewAVValue = (float)Math.Floor(crewAVValue);
                        }

                        string combinedCrewString = "";
                        // CrewHP uses the HP texture, so only CrewHPMax prefixes the icon text. A
                        // space follows the icon only below 100.
                        if (texture == "") // Don't include AVIcon for icon'd textures
                           combinedCrewString += Data.avs[crewAV].icon;
                        if (crewAVValue < 100 && combinedCrewString != "")
                            combinedCrewString += " ";
                        combinedCrewString += crewAVValue.ToString();
                        if (Data.avs[crewAV].percentage) combinedCrewString += "%";
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", combinedCrewString, textMod + position + parentPosition + textPosition + new Vector2(2, 0), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", combinedCrewString, textMod + position + parentPosition + textPosition, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000001f));
                        break;
                    case "playerCargo":
                        if (FleetManager.I.getPlayerFleet() != null) {
                            // The count turns red when cargo exceeds capacity. When it is more
                            // than 2 over, it alternates with dark orange on even item animation
                            // frames.
                            string cargoTextColor = "Black";
                            float curCargoFloat = Game1.currentGameState.getCargoCurrent();
                            string curCargo = curCargoFloat.ToString();
                            float maxCargo = 0;
                            maxCargo = Game1.currentGameState.getCargoMax();
                            if (curCargoFloat > maxCargo) cargoTextColor = "Red";
                            if (curCargoFloat > maxCargo + 2 && ItemType.itemAnimFrame % 2 == 0) cargoTextColor = "DarkOrange";

                            float xMod = 0;
                            // Counts below 10 shift right by one digit width so they right-align.
                            // The " / max" part starts after three digit widths, or five once
                            // either number is above 99.
                            if (curCargoFloat < 10)
                                xMod = Game1.fonts[font].MeasureString("8").X;

                            drawText(curCargo, position + textPosition + new Vector2(xMod, 0), "thickIcons2", parentPosition, depth, null, 1, "", cargoTextColor);

                            float xMod2 = Game1.fonts[font].MeasureString("888").X;

                            if (maxCargo > 99 || curCargoFloat > 99)
                                xMod2 = Game1.fonts[font].MeasureString("88888").X;

                            drawText(" / " + maxCargo.ToString(), position + textPosition + new Vector2(xMod2, 0), "thickIcons2", parentPosition, depth, null, 1, "", "Black");
                        }
                        break;
                    default:
                        // Generic actor-value row. An actor without this value shows the icon and
                        // the value's default.
                        ActorValue av = Data.avs[stat];

                        if (!value_actor.hasActorValue(stat))
                        {

                            string combinedString = "";
                            if (texture == "") // Don't include AVIcon for icon'd textures
                                combinedString += av.icon;
                            if (combinedString != "") combinedString += " ";
                            combinedString += av.defaultValue.ToString();
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", combinedString, textMod + position + parentPosition + textPosition + new Vector2(2, 0), textColor, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", combinedString, textMod + position + parentPosition + textPosition, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000001f));
                        
                        }
                        else
                        {
                            // The displayed number is ourStat_b; ourStat is the comparison
                            // reading. baseValue makes them equal, and bValue1 compares against
                            // the base value instead.
                            float ourStat = value_actor.getActorValue(av.IDnum, false, true);
                            float ourStat_b = value_actor.getActorValue(av.IDnum, true);
                            if (baseValue) ourStat_b = ourStat;
                            if (bValue1) ourStat = value_actor.getBaseActorValue(stat);

                            if (!av.allowDecimalValues)
                            {
                                ourStat = (float)Math.Floor(ourStat);
                                ourStat_b = (float)Math.Floor(ourStat_b);
                            }


                            Color col = Globals.color_darkGreen;
                            Color col2 = Globals.color_darkRed;
                            // Text colour: bright red when the change from ourStat to ourStat_b
                            // has the sign listed as harmful, bright green for any other
                            // difference, dark green when equal. Critical HP overrides with hot
                            // pink.
                            if (Math.Sign(ourStat_b - ourStat) == av.harmfulMagnitude) col = Globals.color_brightRed;
                            else if (ourStat_b != ourStat) col = Globals.color_brightGreen;
                            if (stat == "HP" && value_actor.isCritical())
                                col = Color.HotPink;

                            string combinedString = "";
                            if (texture == "") // Don't include AVIcon for icon'd textures
                            {
                                // HPMax and MPMax get "/" in place of an icon so they read as the
                                // second half of a current/max pair.
                                if (av.ID == "HPMax" || av.ID == "MPMax")
                                {
                                    combinedString += "/";
                                }
                                else
                                {
                                    combinedString += av.icon;
                                }
                            }
                            if (ourStat_b < 100 && combinedString != "")
                                combinedString += " ";

                            combinedString += ourStat_b.ToString();
                            if (av.percentage) combinedString += "%";

                            // Boats use a "_boat" variant of the stat texture when one is loaded.
                            // The texture field keeps that suffix once it is added.
                            if (Data.actorTypes_array[value_actor.actorTypeIDnum].iAmABoat)
                                if (Game1.textures.ContainsKey(texture + "_boat"))
                                    texture += "_boat";

                            if (texture != "")
                                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, textMod + position + parentPosition + Vector2.One, Globals.color_darkRed, 1, finalDepth + 0.0000001f));
                            // Three string layers: text, a fill in the buff or debuff colour, and
                            // a second fill offset 1 px in dark red.
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", combinedString, textMod + position + parentPosition + textPosition + new Vector2(2, 0), textColor, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", combinedString, textMod + position + parentPosition + textPosition, col, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000001f));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", combinedString, textMod + position + parentPosition + textPosition + Vector2.One, col2, 0, Vector2.Zero, 1, SpriteEffects.None, finalDepth + 0.0000002f));

                            // Fades the flash tint 6 percent toward white per draw and snaps to
                            // white once red and green are both within 20 of 255.
                            if (color != Color.White)
                            {
                                color = Color.Lerp(color, Color.White, 0.06f);
                                if (255 - color.R < 20 && 255 - color.G < 20) color = Color.White;
                            }
                            // A change between draws of the same actor and stat flashes red or
                            // green. Stats other than HP and MP also spawn a down or up arrow
                            // effect just left of the text.
                            if (prevStatNum != ourStat_b)
                            {
                                if (prev_value == value && prev_stat == stat)
                                {
                                    if (prevStatNum > ourStat_b) {
                                        if (stat != "HP" && stat != "MP")
                                            Camera.addFXtoQueue("statDownArrow", "White", position + parentPosition + textPosition + new Vector2(-3, 0), true, finalDepth + -0.0000002f, 0);
                                        color = Color.Red;
                                    }
                                    else if (prevStatNum < ourStat_b)
                                    {
                                        if (stat != "HP" && stat != "MP")
                                            Camera.addFXtoQueue("statUpArrow", "White", position + parentPosition + textPosition + new Vector2(-3, 0), true, finalDepth + -0.0000002f, 0);
                                        color = Color.Green;
                                    }
                                }
                            }

                            prev_value = value;
                           prev_stat = stat;
                            prevStatNum = ourStat_b;
                        }
                        break;
                }
            }
            lastScreenPos = position + parentPosition;
            lastDepth = depth;
            base.Draw(parentPosition, depth);
        }

        /// <summary>
        /// Draws normally only when the whole part lies inside the mask rectangle. Otherwise it
        /// leaves drawing to the base class's masked overload.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            Rectangle maskRect = new Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)(size.X), (int)(size.Y));
            if (mask.Contains(maskRect))
                Draw(parentPosition, depth);
            else base.Draw(parentPosition, depth, mask);
        }
        #endregion

        #region doInput
        /// <summary>
        /// Mouse input defaults to the left-button key "lm".
        /// </summary>
        public override bool handleInput(Vector2 parentPosition)
        {
            return handleInput(parentPosition, "lm");
        }

        /// <summary>
        /// In button-cursor mode the pointer is a virtual point at the part's position plus
        /// buttonCursorOffset, so the part reacts as if the mouse were there.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition, string inputKey)
        {
            if (InputManager.I.buttonCursorMode) return handleInput(parentPosition, position + parentPosition + buttonCursorOffset, inputKey);
            else return handleInput(parentPosition, ControlsManager.I.mousePos(), inputKey);
        }

        /// <summary>
        /// Returns true only when the input is consumed. Several hover paths act but still return
        /// false so other parts can react.
        /// </summary>
        public bool handleInput(Vector2 parentPosition, Vector2 mousePos, string inputKey)
        {
            if (!visible || hiddenByMask) return false;

            // h is the secondary command checked alongside inputKey: right mouse for left clicks,
            // splitStack for any other key.
            string h = "rm";
            if (inputKey != "lm")
                h = "splitStack";

            // draw_pos is the current point and click_pos the point where the press began, both
            // relative to the part's top left.
            Vector2 draw_pos = mousePos - position - parentPosition;
            Vector2 click_pos = ControlsManager.I.positionOnMousePressed - position - parentPosition;

            switch (stat)
            {
                case "inventory":
                    if (value == "") break;
                    Actor actorWeGotInventoryFrom = ZoneManager.I.getActor(value);
                    if (actorWeGotInventoryFrom == null) break;
                    // Slot index from position. With 34 px slots and 5 columns, the point (80,40)
                    // gives column 2 and row 1, so slot 2 + 1*5 = 7, then fValue2 is added.
                    Vector2 slotSize = Game1.tileVector2 * fValue + new Vector2(sourceRect.X, sourceRect.Y);

                    int indexOfX = (int)(draw_pos.X / slotSize.X);
                    int indexOfY = (int)(draw_pos.Y / slotSize.Y);
                    // Returns false when the column index exceeds the column count stored in
                    // sourceRect.Width.
                    if (sourceRect.Width < indexOfX) return false;

                    int indexOfGrid = indexOfX + indexOfY * sourceRect.Width;

                    int indexOfPressedGrid = -1;
                    // A press that began left of or above the part leaves the pressed slot at -1
                    // before the start offset is added.
                    if (click_pos.X >= 0 && click_pos.Y >= 0)
                    {
                        indexOfX = (int)(click_pos.X / slotSize.X);
                        indexOfY = (int)(click_pos.Y / slotSize.Y);
                        indexOfPressedGrid = indexOfX + indexOfY * sourceRect.Width;
                    }

                    indexOfGrid += (int)fValue2;
                    indexOfPressedGrid += (int)fValue2;
                    if (indexOfGrid < 0) break;
                    if (indexOfGrid >= actorWeGotInventoryFrom.inventory.items.Length) break;
                    string stateToSend = stat;
                    if (bValue1) stateToSend += "_cont";
                    // Only slots within the item limit react here. Later slots return false.
                    if (indexOfGrid < IDnum + (int)fValue2) {
                        // The primary key fires while held if the press began on this slot, or for
                        // any non-lm key, and on release. The event name gains "_cont" when
                        // bValue1 is set.
                        if (ControlsManager.I.commandHeld[inputKey] > 0 && (indexOfPressedGrid == indexOfGrid || inputKey != "lm") || ControlsManager.I.commandReleased[inputKey]) {
                            InputManager.I.handleUIPartInput(stateToSend + "_lm", inputKey, indexOfGrid, value);
                            return true;
                        }
                        // The secondary command (right mouse or splitStack) fires only when the
                        // press began on this slot, or on release.
                        if (ControlsManager.I.commandHeld[h] > 0 && indexOfPressedGrid == indexOfGrid || ControlsManager.I.commandReleased[h]) {
                            InputManager.I.handleUIPartInput(stateToSend + "_lm", inputKey, indexOfGrid, value);
                            return true;
                        }
                        // When Hovering
                        else if (indexOfGrid < actorWeGotInventoryFrom.inventory.items.Length && actorWeGotInventoryFrom.inventory.items[indexOfGrid] != null) {
                            InputManager.I.handleUIPartInput(stat + "_hover", name, indexOfGrid, value);
                            InputManager.I.tryExamine(actorWeGotInventoryFrom.inventory.items[indexOfGrid], inputKey);
                            string item_ID = actorWeGotInventoryFrom.inventory.items[indexOfGrid].ID;
                            if (ZoneManager.I.getActor(value).isControllable() || InputManager.I.currentMode == InputManager.gameMode.build) Game1.setCursor("handOpen");
                            if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, actorWeGotInventoryFrom.inventory.items[indexOfGrid].getNameString(true), actorWeGotInventoryFrom.inventory.items[indexOfGrid].getDescription(), actorWeGotInventoryFrom.inventory.items[indexOfGrid].getIconsString(true), actorWeGotInventoryFrom.inventory.items[indexOfGrid].getTopRightTooltipString());
                        }
                        else {
                            InputManager.I.handleUIPartInput(stat + "_noItem_hover", name, indexOfGrid, value);
                            // For actors that can hold items and are not boats, empty slots
                            // explain their role by absolute index: 0 and 1 hands, 2 armour, 3 to
                            // 5 accessories.
                            if (!Data.actorTypes_array[actorWeGotInventoryFrom.actorTypeIDnum].iAmABoat &&
                            Data.actorTypes_array[actorWeGotInventoryFrom.actorTypeIDnum].canUseItemsOrWeapons) {
                                if (indexOfGrid == 0 || indexOfGrid == 1) {
                                    if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, "HAND SLOT", "Place a weapon here, or click to punch.");
                                    Game1.setCursor("handPoint");
                                }
                                else if (indexOfGrid == 2) {
                                    if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, "ARMOR SLOT", "Place armor here to equip it.");
                                }
                                else if(indexOfGrid == 3 || indexOfGrid == 4 || indexOfGrid == 5) {
                                    if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, "ACCESSORY SLOT", "Place an accessory here to equip it.");
                                }
                            }
                        }
                    }
                    return false;
                case "classAbilities":
                case "secondaryAbilities":
                    string classToUse = "";
                    if (stat == "classAbilities") classToUse = ZoneManager.I.getActor(value).actorClass;
                    else classToUse = ZoneManager.I.getActor(value).secondaryClass;
                    // Each ability cell is twice the stored spacing. Indexes past the class's
                    // action list, or for actions the actor has not learned, return false,
                    // matching the gaps left in Draw.
                    int axisX = (int)(draw_pos.X / (sourceRect.X * 2));
                    int axisY = (int)(draw_pos.Y / (sourceRect.Y * 2));

                    if (sourceRect.Width < axisX) return false;
                    int index = axisX + axisY * sourceRect.Width;
                    if (!(index < Data.actorClasses[classToUse].actions.Count)) return false;

                    string action_ID = Data.actorClasses[classToUse].actions[index];
                    if (ZoneManager.I.getActor(value).getActorValue(action_ID, false) <= 0) return false;

                    Game1.setCursor("handPoint");
                    // A press sends "_lm" with the action ID. Otherwise the part shows the action
                    // tooltip and sends a hover event.
                    if (ControlsManager.I.commandPressed[inputKey])
                        InputManager.I.handleUIPartInput(stat + "_lm", action_ID, index, value);
                    else {
                        if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, Data.actions[action_ID].name, Data.actions[action_ID].tooltip, Data.actions[action_ID].getTooltipIcons(ZoneManager.I.getActor(value)));
                        InputManager.I.handleUIPartInput(stat + "_hover", action_ID, index, value);
                    }
                    

                    break;
                case "portrait_crew":
                    // Dropping a held actor onto a crew slot. It is refused if the crew owner
                    // (value2) is incapacitated or the slot's occupant is. When allowed, the held
                    // actor joins the crew at index IDnum, the previous occupant is removed and
                    // becomes the held actor (a swap), and a held actor that is not controllable
                    // is taken out of the zone.
                    if (InputManager.I.heldActor != null) {
                        if (ZoneManager.I.getActor(value2) != null) {
                            if (ZoneManager.I.getActor(value2).incapacitated) break;
                            if (ControlsManager.I.commandReleased[inputKey]) {
                                if (InputManager.I.heldActor.controllable || InputManager.I.currentMode == InputManager.gameMode.build) {
                                    Actor toHold = ZoneManager.I.getActor(value);
                                    if (toHold != null && toHold.incapacitated) break; // Don't replace a good crew member with a broken one
                                    if (!ZoneManager.I.getActor(value2).crew.Contains(InputManager.I.heldActor)) {
                                        ZoneManager.I.getActor(value2).addActorToCrew(InputManager.I.heldActor, IDnum);
                                        value = InputManager.I.heldActor.ID;
                                        SoundManager.I.playSound("sfx_step");
                                    }
                                    if (toHold != null) {
                                        ZoneManager.I.getActor(value2).removeActorFromCrew(toHold);
                                        toHold.facingRot = 90;
                                    }
                                    if (!InputManager.I.heldActor.controllable)
                                        if (ZoneManager.I.getActor(InputManager.I.heldActor.ID) != null) ZoneManager.I.removeActor(InputManager.I.heldActor.ID, true, true);
                                    InputManager.I.heldActor = toHold;
                                }
                                // The move event is sent on any release while holding an actor,
                                // even when the swap did not happen.
                                InputManager.I.handleUIPartInput(stat + "_moveActor", value2, -1, value);
                                return true;
                            }
                        }
                    }
                    if (value == "") break;
                    if (ZoneManager.I.getActor(value) == null) break;
                    if (InputManager.I.heldActor != null) break;
                    if (ZoneManager.I.getActor(value).incapacitated) break;
                    // Holding items over a crew portrait equips them onto that actor on release
                    // and consumes the input.
                    if (InputManager.I.heldItems.numOfItem() > 0) {
                        if (ControlsManager.I.commandReleased[inputKey]) {
                            ZoneManager.I.getActor(value).equipContents(InputManager.I.heldItems);
                        }
                        return true;
                    }
                    if (ControlsManager.I.commandReleased[inputKey]) {
                        InputManager.I.reassign_targetStatsWindow(value);
                        // Release retargets the stats window. An even press count, as on a double
                        // click, also opens the class window.
                        if (ControlsManager.I.commandNumPresses[inputKey] % 2 == 0) {
                            InputManager.I.reassign_classWindow(value, ZoneManager.I.getActor(value).actorClass, true);
                        }
                    }
                    // Right click or abilSelect toggles landing-party membership. The main player
                    // cannot be toggled, the last member cannot be removed, and the party cannot
                    // grow past getMaxPartySize. Refusals play the error sound.
                    if (ControlsManager.I.commandPressed["rm"] || ControlsManager.I.commandPressed["abilSelect"]) {
                        if (Game1.currentGameState.mainPlayerActorID != value) {
                            if (Game1.currentGameState.landingParty.Contains(value) && Game1.currentGameState.landingParty.Count > 1) {
                                Game1.currentGameState.removeActorFromLandingParty(value);
                                Camera.addFXtoQueue("popBip", "White", lastScreenPos + new Vector2(-7, -9), true, -1, 0);
                            }
                            else if (Game1.currentGameState.landingParty.Count < Game1.currentGameState.getMaxPartySize())
                            {
                                Game1.currentGameState.addActorToLandingParty(value);
                                Camera.addFXtoQueue("popBip", "White", lastScreenPos + new Vector2(-7, -9), true, -1, 0);
                            }
                            else SoundManager.I.playSound("sfx_error");
                        }
                        else SoundManager.I.playSound("sfx_error");
                    }
                    // Drag starts after holding 0.2 s, or 0.06 s with more than 2 px of mouse
                    // movement (squared length above 4), and only if this part received the mouse
                    // down. Outside combat the actor is picked up, removed from the crew, and the
                    // slot cleared. The held input is consumed either way.
                    if (ControlsManager.I.commandHeld[inputKey] > 0) {
                        if (ControlsManager.I.UIPartMouseDownLast == this)
                        if (ControlsManager.I.commandHeld[inputKey] > 0.2f || (ControlsManager.I.commandHeld[inputKey] > 0.06f && ControlsManager.I.mouseChange.LengthSquared() > 4)) {
                            if (!ZoneManager.I.combatMode && InputManager.I.delay_preventInteraction <= 0) {
                                InputManager.I.heldActor = ZoneManager.I.getActor(value);
                                InputManager.I.heldActor.facingRot = 90;
                                if (ZoneManager.I.getActor(value2) != null) ZoneManager.I.getActor(value2).removeActorFromCrew(value);
                                SoundManager.I.playSound("sfx_step");
                                value = "";
                            }
                        }
                        ControlsManager.I.UIPartMouseDownLast = this;
                        return true;
                    }
                    InputManager.I.handleUIPartInput("portrait_hover", name, IDnum, value);
                    if (UIManager.tryTooltip()) {
                        if (ZoneManager.I.getActor(value) != null) {
                            UIManager.doTooltip(Vector2.Zero, ZoneManager.I.getActor(value).name, ZoneManager.I.getActor(value).getDescription(false), ZoneManager.I.getActor(value).getStatusEffectDescription(), "", 1, 140f);
                        }
                    }
                    break;
                case "smallPortrait":
                    // Clicks send events only when bValue1 is set. Tooltips use the cached
                    // value_actor.
                    if (bValue1) {
                        if (ControlsManager.I.commandReleased[inputKey])
                            InputManager.I.handleUIPartInput(stat + "_lm", name, IDnum, value);
                        if (value_actor != null) if (value_actor.controllable) Game1.setCursor("handPoint");
                    }
                    if (UIManager.tryTooltip())
                        if (value_actor != null) {
                            UIManager.doTooltip(Vector2.Zero, value_actor.name, value_actor.getDescription(false), value_actor.getStatusEffectDescription(), "", 1, 140f);
                        }
                    break;
                case "portrait":
                case "portrait_noHighlight":
                    if (value == "") break;
                    // A release of the primary key sends "_lm", a right release sends "_rm", and
                    // otherwise a hover event plus a tooltip chosen by what `value` names: an
                    // actor, an action or an item type.
                    if (ControlsManager.I.commandReleased[inputKey]) {
                        InputManager.I.handleUIPartInput(stat + "_lm", name, IDnum, value);
                    }
                    else if (ControlsManager.I.commandReleased["rm"]) {
                        InputManager.I.handleUIPartInput(stat + "_rm", name, IDnum, value);
                    }
                    else {
                        InputManager.I.handleUIPartInput(stat + "_hover", name, IDnum, value);
                        if (UIManager.tryTooltip()) {
                            if (ZoneManager.I.getActor(value) != null) {
                                UIManager.doTooltip(Vector2.Zero, ZoneManager.I.getActor(value).name, ZoneManager.I.getActor(value).getDescription(false), ZoneManager.I.getActor(value).getStatusEffectDescription(), "", 1, 140f);
                            }
                            else if (Data.actions.ContainsKey(value))
                            {
                                // For an action, a non-negative IDnum finds an act timer. Its
                                // caster supplies the actor-specific tooltip icons and rank.
                                // Without a caster a generic tooltip is shown. A missing timer
                                // leaves the tooltip out.
                                if (IDnum > -1) {
                                    ActTimer atB = ZoneManager.I.z.getActTimerOfIDnum(IDnum);
                                    if (atB == null) break;
                                    Actor actorB = atB.actionToBeExecuted.caster;
                                    if (actorB != null) UIManager.doTooltip(Vector2.Zero, Data.actions[value].name, Data.actions[value].tooltip, Data.actions[value].getTooltipIcons(actorB), Data.actions[value].tooltipTopRight, 1, -1, actorB.ID, (int)actorB.getActorValue(value, false));
                                    else UIManager.doTooltip(Vector2.Zero, Data.actions[value].name, Data.actions[value].tooltip, Data.actions[value].getTooltipIcons(), Data.actions[value].tooltipTopRight);
                                }
                                else UIManager.doTooltip(Vector2.Zero, Data.actions[value].name, Data.actions[value].tooltip, Data.actions[value].getTooltipIcons(), Data.actions[value].tooltipTopRight);
                            }
                            else if (Data.itemTypes.ContainsKey(value))
                            {
                                UIManager.doTooltip(Vector2.Zero, Data.itemTypes[value].name, Data.itemTypes[value].description);
                            }
                        }
                    }
                    break;
                case "facePortrait":
                    if (ControlsManager.I.commandReleased[inputKey]) {
                        InputManager.I.handleUIPartInput(stat + "_lm", name, IDnum, value);
                    }
                    else if (ControlsManager.I.commandReleased["rm"]) {
                        InputManager.I.handleUIPartInput(stat + "_rm", name, IDnum, value);
                    }
                    else {
                        InputManager.I.handleUIPartInput(stat + "_hover", name, IDnum, value);
                        if (UIManager.tryTooltip())
                            if (ZoneManager.I.getActor(value) != null) {
                                UIManager.doTooltip(Vector2.Zero, ZoneManager.I.getActor(value).name, ZoneManager.I.getActor(value).getDescription(false), ZoneManager.I.getActor(value).getStatusEffectDescription(), "", 1, 140f);
                            }
                    }
                    break;
                case "primarySkillset":
                case "secondarySkillset":
                        // Relies on `text` having been set to the class name by Draw.
                        if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, "", text + " - " + Data.actorClasses[stat == "primarySkillset" ? ZoneManager.I.getActor(value).actorClass : ZoneManager.I.getActor(value).secondaryClass].description);
                    break;
                case "skillsets":
                    // Sets `hover` so the next Draw outlines the icons. Releasing over it opens
                    // the class window for a controllable actor.
                    if (value_actor.isControllable()) {
                        hover = true;
                        Game1.setCursor("handPoint");
                    }
                    if (ControlsManager.I.commandReleased[inputKey]) {
                        if (value_actor.isControllable()) {
                            InputManager.I.handleUIPartInput("openClassWindow_lm", ZoneManager.I.getActor(value).actorClass, 0, value); 
                            SoundManager.I.playSound("sfx_switchOption");
                        }
                    }

                    if (UIManager.tryTooltip())
                        if (!String.IsNullOrEmpty(ZoneManager.I.getActor(value).secondaryClass))
                            UIManager.doTooltip(Vector2.Zero, "", Data.actorClasses[ZoneManager.I.getActor(value).actorClass].name + " / " + Data.actorClasses[ZoneManager.I.getActor(value).secondaryClass].name);
                        else UIManager.doTooltip(Vector2.Zero, "", Data.actorClasses[ZoneManager.I.getActor(value).actorClass].name);
                    break;
                case "upgrades":
                    if (UIManager.tryTooltip()) {
                        // Rebuilds the owned-upgrade list exactly as Draw does, so IDnum selects
                        // the same upgrade. Its rank is the actor's value for it.
                        List<string> listOfOurUpgrades = new List<string>();
                        foreach (ActorValue av in Data.avs.Values)
                            if (av.showAsUpgradeIcon)
                                if (value_actor.getActorValue(av.ID) > 0)
                                    listOfOurUpgrades.Add(av.ID);
                        if (listOfOurUpgrades.Count > IDnum) {
                            int rank = (int)value_actor.getActorValue(listOfOurUpgrades[IDnum]);
                            string name = Data.avs[listOfOurUpgrades[IDnum]].getUpgradeTitleString(rank);
                            UIManager.doTooltip(Vector2.Zero, name, Data.avs[listOfOurUpgrades[IDnum]].description, "", Data.avs[listOfOurUpgrades[IDnum]].tooltipTopRight, 1, -1, value, rank);
                        }
                    }
                    break;
                case "controllable":
                    if (InputManager.I.currentMode == InputManager.gameMode.build)
                    if (UIManager.tryTooltip()) {
                        string phrase = "";
                        // The phrase is chosen from the orb texture Draw last picked.
                        if (texture == "ui_orbBlue") phrase = "You control this character.";
                        else if (texture == "ui_orbRed") phrase = "This character appears hostile.";
                        else if (texture == "ui_orbGreen") phrase = "This character appears friendly.";
                        UIManager.doTooltip(Vector2.Zero, "", phrase);
                    }
                    // Debug build mode only. A right press toggles controllable and moves the
                    // actor out of or into the party. A primary press flips hostility of
                    // non-controllable actors, and any non-hostile actor's AI script is reset to
                    // "".
                    if (Globals.debugMode) {
                        if (InputManager.I.currentMode == InputManager.gameMode.build) {
                            if (ControlsManager.I.commandPressed["rm"]) {
                                if (value_actor.controllable) Game1.currentGameState.removeFromParty(value);
                                value_actor.controllable = !value_actor.controllable;
                                if (value_actor.controllable) Game1.currentGameState.addToParty(value);
                            }
                            if (ControlsManager.I.commandPressed[inputKey]) {
                                if (!value_actor.controllable) value_actor.hostile = !value_actor.hostile;
                                if (!value_actor.hostile) value_actor.ai_lua.gotoScript("");
                            }
                        }
                    }
                    break;
                case "follow":
                    // A follower's button toggles its aiTarget between the player and empty. This
                    // applies only to controllable actors.
                    if (value != Game1.currentGameState.playerActorID) {
                        if (UIManager.tryTooltip()){
                            if (texture == "ui_moveIcon")
                                UIManager.doTooltip(Vector2.Zero, "Following", "Click to standby.");
                            else
                                UIManager.doTooltip(Vector2.Zero, "Standby", "Click to follow.");
                        }

                        if (ControlsManager.I.commandPressed[inputKey])
                            if(ZoneManager.I.getActor(value).controllable){
                                if (ZoneManager.I.getActor(value).aiTarget != "") ZoneManager.I.getActor(value).aiTarget = "";
                                else ZoneManager.I.getActor(value).aiTarget = Game1.currentGameState.playerActorID;
                            }
                    }
                    else {
                        if (UIManager.tryTooltip()) {
                            if(texture == "ui_stopIcon")
                                UIManager.doTooltip(Vector2.Zero, "All Standby", "Click to set all to follow.");
                            else if (texture == "ui_moveStopIcon")
                                UIManager.doTooltip(Vector2.Zero, "Some Following", "Click to set all to follow.");
                            else
                                UIManager.doTooltip(Vector2.Zero, "All Following", "Click to set all to standby.");
                        }

                        // The player's button reads the summary icon chosen in Draw: from stop or
                        // moveStop it sets every party actor to follow the player; from the move
                        // icon it sets all to standby.
                        if (ControlsManager.I.commandPressed[inputKey]) {
                            foreach (Actor a in Game1.currentGameState.partyActors) {
                                if (texture == "ui_stopIcon" || texture == "ui_moveStopIcon")
                                    a.aiTarget = Game1.currentGameState.playerActorID;
                                else
                                    a.aiTarget = "";
                            }
                        }
                    }

                    break;
                case "inventoryButton":
                    // The player's own button does nothing. Other actors open their inventory in a
                    // container window.
                    if (value != Game1.currentGameState.playerActorID)
                    {
                        if (UIManager.tryTooltip()){
                            UIManager.doTooltip(Vector2.Zero, "Inventory", "");
                        }

                        if (ControlsManager.I.commandPressed[inputKey])
                            InputManager.I.openContainerUI(ZoneManager.I.getActor(value).inventory, value, ZoneManager.I.getActor(value).positionTC, null, true, true);
                    }

                    break;
                case "crewCurrentAndMin":
                    if (UIManager.tryTooltip())
                    {
                        float howManyCrew = ZoneManager.I.getActor(value).getHowManyCrew();
                        // Reads the minimum through Data.actorTypes by type ID, while Draw reads
                        // the same field through the type array.
                        float allowed = Data.actorTypes[ZoneManager.I.getActor(value).actorTypeID].minimumCrew;
                        UIManager.doTooltip(Vector2.Zero, "<icon=icon_crew>Crew", "Active Crew: " + howManyCrew.ToString() + "<n=>Minimum Crew: " + allowed.ToString());
                    }

                    break;
                case "time":
                    if (UIManager.tryTooltip())
                        UIManager.doTooltip(Vector2.Zero, getIcon("actTime") + "Time to Act", Data.avs["actTime"].description);

                    // Debug: a right press latches this part as UIPartMouseDown. While latched,
                    // each scroll changes actTime by the scroll's sign (±1) and shows the new
                    // value.
                    if (Globals.debugMode) {
                        if (ControlsManager.I.commandPressed["rm"]) {
                            ControlsManager.I.UIPartMouseDown = this;
                            return true;
                        }
                        else if (ControlsManager.I.UIPartMouseDown == this) {
                            ZoneManager.I.getActor(value).modifyAV("actTime", Math.Sign(ControlsManager.I.scrollWheelChange));
                            UIManager.doTooltip(Vector2.Zero, "", stat, ZoneManager.I.getActor(value).getActorValue("actTime").ToString());
                            return true;
                        }
                    }
                    break;
                case "prefabPortrait":
                    if (!Data.actorPrefabs.ContainsKey(value)) interactive = false;
                    else interactive = true;
                    if (UIManager.tryTooltip())
                        if (Data.actorPrefabs.ContainsKey(value)) {
                            UIManager.doTooltip(Vector2.Zero, Data.actorPrefabs[value].name, Data.actorPrefabs[value].getDescription(false), "", "", 1, 140f);
                        }
                    // C# % keeps the sign, so the primary key takes 0 to -180 and then to -360 %
                    // 360 = 0, and the right key takes 0 to 180 and then back to 0.
                    if (ControlsManager.I.commandPressed[inputKey]) IDnum = (IDnum - 180) % 360;
                    else if (ControlsManager.I.commandPressed["rm"]) IDnum = (IDnum + 180) % 360;
                    break;

                case "support":
                    if (ZoneManager.I.getActor(value) == null) break;
                    // Empty slots ignore input. Pointing at a filled, interactive slot sets a 2 px
                    // outline that the next Draw uses once.
                    if (texture == "emptyPassiveSlot") break;
                    if (interactive)
                        if (ZoneManager.I.getActor(value).supportAbilities[IDnum] != "") {
                            Game1.setCursor("handPoint");
                            outlineThickness = 2;
                        }
                            else Game1.setCursor("main");
                    if (ControlsManager.I.commandReleased[inputKey]) {
                        if (value_actor.supportAbilities[IDnum] == "") return false;
                        // Interactive slots send support_lm. Otherwise a controllable actor's
                        // class window opens and switches to its support list.
                        if (interactive) {
                            InputManager.I.handleUIPartInput("support_lm", name, IDnum, value);
                            return true;
                        }
                        else if (value_actor.isControllable()) {
                            SoundManager.I.playSound("sfx_switchOption");
                            InputManager.I.handleUIPartInput("openClassWindow_lm", ZoneManager.I.getActor(value).actorClass, 0, value);
                            InputManager.I.handleUIPartInput("showClassSupports_lm", "", -1, "");
                        }
                    }

                    if(UIManager.tryTooltip())
                    if (value_actor.supportAbilities[IDnum] != "") UIManager.doTooltip(Vector2.Zero, Data.supportAbilities[value_actor.supportAbilities[IDnum]].name, Data.supportAbilities[value_actor.supportAbilities[IDnum]].tooltip, Data.supportAbilities[value_actor.supportAbilities[IDnum]].tooltipIcons, Data.supportAbilities[value_actor.supportAbilities[IDnum]].tooltipTopRight);
                    break;
                case "XPBar":
                    break;
                case "CrewBar":
                    // Bar tooltips appear only when the part is taller than 6 px.
                    if (size.Y > 6) if (UIManager.tryTooltip())
                            UIManager.doTooltip(Vector2.Zero, "Crew HP", "Combined remaining HP of your crew.");
                    break;
                case "CrewHP":
                    if (size.Y > 6) if (UIManager.tryTooltip())
                            UIManager.doTooltip(Vector2.Zero, "Crew HP", "Combined remaining HP of your crew.");
                    break;
                case "HPBar":
                    // Boats get the hull wording for HP regardless of bar height.
                    if (value != "" && ZoneManager.I.getActor(value) != null)
                        if (Data.actorTypes_array[ZoneManager.I.getActor(value).actorTypeIDnum].iAmABoat) {
                            if (UIManager.tryTooltip()) UIManager.doTooltip(Vector2.Zero, getIcon("HP") + "Hull", "How much damage you can take before the ship is destroyed.", getIconText("HP"));
                            break;
                        }
                    if (size.Y > 6) if (UIManager.tryTooltip())
                            UIManager.doTooltip(Vector2.Zero, getIcon("HP") + Data.avs["HP"].name, Data.avs["HP"].description, getIconText("HP"));
                    break;
                case "MPBar":
                    if (size.Y > 6) if (UIManager.tryTooltip())
                            UIManager.doTooltip(Vector2.Zero, getIcon("MP") + Data.avs["MP"].name, Data.avs["MP"].description, getIconText("MP"));
                    break;
                case "TimeBar":
                    if (size.Y > 6) if (UIManager.tryTooltip())
                            UIManager.doTooltip(Vector2.Zero, getIcon("actTime") + Data.avs["actTime"].name, Data.avs["actTime"].description);
                    break;
                case "HiddenTrueHPMax":
                case "HiddenTrueMPMax":
                    if (Globals.debugMode) {
                        // Remove(0, 6) strips the "Hidden" prefix, giving TrueHPMax or TrueMPMax
                        // to edit by scroll while latched.
                        string avToFix = stat.Remove(0, 6);
                        if (ControlsManager.I.commandPressed["rm"]) {
                            ControlsManager.I.UIPartMouseDown = this;
                            return true;
                        }
                        else if (ControlsManager.I.UIPartMouseDown == this) {
                            ZoneManager.I.getActor(value).modifyAV(avToFix, Math.Sign(ControlsManager.I.scrollWheelChange));
                            UIManager.doTooltip(Vector2.Zero, "", stat, ZoneManager.I.getActor(value).getActorValue(avToFix).ToString());
                            return true;
                        }
                    }
                    break;
                // Every row with an AV
                default:
                    // Debug: same right-press latch as the time stat. Holding Ctrl makes each
                    // scroll step 10. numRanksBought, when tracked for the stat, moves by the
                    // scroll sign only.
                    if (Globals.debugMode) {
                        if (value == "" || value_actor == null) return false;
                        if (ControlsManager.I.commandPressed["rm"]) {
                            ControlsManager.I.UIPartMouseDown = this;
                            return true;
                        }
                        else if (ControlsManager.I.UIPartMouseDown == this) {
                            float amountMod = 1;
                            if (ControlsManager.I.commandHeld["Ctrl"] > 0) amountMod = 10;
                            value_actor.modifyAV(stat, Math.Sign(ControlsManager.I.scrollWheelChange) * amountMod);
                            if (value_actor.numRanksBought.ContainsKey(stat))
                                value_actor.numRanksBought[stat] += Math.Sign(ControlsManager.I.scrollWheelChange);
                            UIManager.doTooltip(Vector2.Zero, "", stat, value_actor.getActorValue(stat).ToString());
                            return true;
                        }
                    }
                    if (UIManager.tryTooltip() && Data.avs.ContainsKey(stat) && Data.avs[stat].description != "")
                    {
                        // On boats, the HP stats use the hull tooltip. Stats that are also support
                        // ability IDs get no tooltip here.
                        if (ZoneManager.I.getActor(value) != null)
                            if (Data.actorTypes_array[ZoneManager.I.getActor(value).actorTypeIDnum].iAmABoat)
                                if (stat == "HP" || stat == "HPMax" || stat == "TrueHPMax")
                                {
                                    UIManager.doTooltip(Vector2.Zero, getIcon("HP") + "Hull", "How much damage you can take before the ship is destroyed.", getIconText("HP"));
                                    break;
                                }
                        string iconText = getIconText(stat);
                        if(Data.supportAbilities.ContainsKey(stat)) {
                            break;
                        }
                        string statName = getIcon(stat) + Data.avs[stat].name;
                        UIManager.doTooltip(Vector2.Zero, getIcon(stat) + Data.avs[stat].name, Data.avs[stat].description, iconText, "", 1, -1, value);
                    }
                    break;
            }
            // Reached by hovers that did not consume input. Interactive parts show the pointing
            // hand and return false.
            if (interactive) Game1.setCursor("handPoint", 0);
            return false;
        }

        /// <summary>
        /// Builds inline icon markup for a stat, trying in order: a "_boat" texture for boats, a
        /// texture named after the stat, a texture named by the value's icon, then the raw icon
        /// text. Returns empty when the actor is missing.
        /// </summary>
        string getIcon(string stat) {
            if (ZoneManager.I.getActor(value) == null) return "";
            string statPopIn = "";
            if (Data.actorTypes_array[ZoneManager.I.getActor(value).actorTypeIDnum].iAmABoat && Game1.textures.ContainsKey(stat + "_boat"))
                statPopIn += "<icon=" + stat + "_boat>";
            else if (Game1.textures.ContainsKey(stat))
                statPopIn += "<icon=" + stat + ">";
            else if (Game1.textures.ContainsKey(Data.avs[stat].icon))
                statPopIn += "<icon=" + Data.avs[stat].icon + ">";
            else statPopIn = Data.avs[stat].icon;
            return statPopIn;
        }

        /// <summary>
        /// Builds the tooltip breakdown: an optional icon, the base value, then one segment per
        /// active effect on this stat. For base 5 and an item adding 2, it reads "5 +
        /// &lt;item=X&gt;2", where X is the item type ID. Upgrade icons and action IDs get an empty
        /// breakdown.
        /// </summary>
        string getIconText(string stat) {
            Actor actorGiven = ZoneManager.I.getActor(value);
            ActorValue AV = Data.avs[stat];
            if (actorGiven == null) return "";
            if (AV.showAsUpgradeIcon) return "";
            float base_ourStat = actorGiven.getBaseActorValue(stat, true, true);
            float ourStat = actorGiven.getActorValue(AV.IDnum, true);
            if (!Data.avs[stat].allowDecimalValues) {
                base_ourStat = (float)Math.Floor(base_ourStat);
                ourStat = (float)Math.Floor(ourStat);
            }
            string statPopIn = "";
            float statPopIn_num = 0;
            if (AV.showDamageNumbersIconInTooltips) {
                if (Data.actorTypes_array[actorGiven.actorTypeIDnum].iAmABoat && Game1.textures.ContainsKey(stat + "_boat"))
                    statPopIn += "<icon=" + stat + "_boat>";
                else if (Game1.textures.ContainsKey(stat))
                    statPopIn += "<icon=" + stat + ">";
                else if (Game1.textures.ContainsKey(AV.icon))
                    statPopIn += "<icon=" + AV.icon + ">";
                else statPopIn = AV.icon;
            }
            statPopIn += base_ourStat.ToString();
            foreach (ActorValueEffect u in actorGiven.activeEffects)
                statPopIn += getAVText(u, stat);
            if (Data.actions.ContainsKey(stat)) statPopIn = "";
            return statPopIn;
        }

        /// <summary>
        /// One breakdown segment. Effects on other stats, hidden effects and zero magnitudes add
        /// nothing. Otherwise it adds " + ", a marker for the source tried in order (item, status
        /// texture, morale level, class, action, support ability, other value, shield bonus, the
        /// stat's own texture, then the effect's iconText), and the magnitude.
        /// </summary>
        string getAVText(ActorValueEffect u, string stat) {
            string statPopIn = "";
            if (u.actorValue == stat && !u.hideAllEffects) {
                Actor actorGiven = ZoneManager.I.getActor(value);
                float addedStat = u.getMagnitudePlusFormulaMod(actorGiven);
                if (addedStat == 0) return "";
                statPopIn += " + ";
                if (Data.itemTypes.ContainsKey(u.sourceAVAffecter))
                    statPopIn += "<item=" + u.sourceAVAffecter + ">";
                else if (Game1.textures.ContainsKey(u.sourceAVAffecter + "Status"))
                    statPopIn += "<icon_low=" + u.sourceAVAffecter + "Status>";
                else if (u.sourceAVAffecter == "morale") {
                    // Morale 2, 1, -1 and -2 map to the confident, determined, fear and terror
                    // status icons. Any other level adds no icon.
                    float moraleAmt = ZoneManager.I.getActor(value).getActorValue("morale");
                    if (moraleAmt == 2) statPopIn += "<icon_low=confidentStatus>";
                    else if (moraleAmt == 1) statPopIn += "<icon_low=determinedStatus>";
                    else if (moraleAmt == -1) statPopIn += "<icon_low=fearStatus>";
                    else if (moraleAmt == -2) statPopIn += "<icon_low=terrorStatus>";
                }
                else if (Data.actorClasses.ContainsKey(u.sourceAVAffecter))
                    statPopIn += "<icon=" + Data.actorClasses[u.sourceAVAffecter].icon + ">";
                else if (Data.actions.ContainsKey(u.sourceAVAffecter)) {
                    // Action icons with the "item_" prefix are shown as item markup after
                    // stripping those 5 characters.
                    if (Data.actions[u.sourceAVAffecter].icon.StartsWith("item_"))
                        statPopIn += "<item=" + Data.actions[u.sourceAVAffecter].icon.Remove(0, 5) + ">";
                    else statPopIn += "<icon_action=" + u.sourceAVAffecter + ">";
                }
                else if (Data.supportAbilities.ContainsKey(u.sourceAVAffecter))
                    statPopIn += "<icon_support=" + u.sourceAVAffecter + ">";
                else if (Data.avs.ContainsKey(u.sourceAVAffecter) && u.sourceAVAffecter != u.actorValue)
                    statPopIn += "<icon=" + Data.avs[u.sourceAVAffecter].icon + ">";
                else if (u.sourceAVAffecter == "shieldBonus") // Status Effect  Shield / toggle
                    statPopIn += "<icon=skill_Shield>";
                else if (Data.actorTypes_array[ZoneManager.I.getActor(value).actorTypeIDnum].iAmABoat && Game1.textures.ContainsKey(stat + "_boat"))
                    statPopIn += "<icon=" + stat + "_boat>";
                else if (Game1.textures.ContainsKey(stat))
                    statPopIn += "<icon=" + stat + ">";
                else statPopIn += u.iconText;
                statPopIn += addedStat.ToString();
            }
            return statPopIn;
        }

        /// <summary>
        /// Draws an actor type's preview image centred on offset_image. A texture ID of 0 falls
        /// back to the default sprite. Images larger than two tiles are cropped to one tile plus
        /// the type's extra width and height.
        /// </summary>
        private void drawPreviewSprite(Vector2 parentPosition, Vector2 offset_image, float scale, float depth, Actor actor) {
            bool isLarge = false;
            ActorType u = Data.actorTypes_array[actor.actorTypeIDnum];
            int texSourceID = Game1.textures_IDs[u.previewSprite];
            if (texSourceID == 0) texSourceID = Game1.textures_IDs[u.defaultSprite];
            Rectangle sDr = new Rectangle(0, 0, Game1.textures_array[texSourceID].Bounds.Width, Game1.textures_array[texSourceID].Bounds.Height);
            Vector2 szDefault = new Vector2(Game1.tileSize + u.baseSpriteExtraWidth, Game1.tileSize + u.baseSpriteExtraHeight);
            if (sDr.Width > Game1.tileSize * 2 || sDr.Height > Game1.tileSize * 2) {
                sDr = new Rectangle(0, 0, (int)szDefault.X, (int)szDefault.Y);
                isLarge = true;
            }
            // Both branches centre using the scale before halving it for images wider than a tile.
            // Large images whose extra width is at least a tile are then shifted by the extra size
            // at the halved scale.
            if (isLarge) {
                offset_image.X -= sDr.Width * scale / 2;
                offset_image.Y -= sDr.Height * scale / 2;
                if (sDr.Width > Game1.tileSize) scale /= 2;
            }
            else {
                offset_image.X -= sDr.Width * scale / 2;
                offset_image.Y -= sDr.Height * scale / 2;
                if (sDr.Width > Game1.tileSize) scale /= 2;
            }
            if (isLarge) {
                if (u.baseSpriteExtraWidth >= Game1.tileSize) {
                    offset_image.X += u.baseSpriteExtraWidth * scale;
                    offset_image.Y += u.baseSpriteExtraHeight * scale;
                }
            }
            Vector2 drawOutPos = position + parentPosition + offset_image;
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texSourceID, drawOutPos, new Rectangle?(sDr), color, 0, Vector2.Zero, scale,
                SpriteEffects.None, depth, actor.armorPalette, actor.skinPalette, actor.clothPalette, actor.highlight));
            // In combat the label is drawn on a white fill, outlined in black by four copies
            // offset 1 px in each direction, and topped with the label in its own colour.
            if (actor.combatLabel != "")
            if (ZoneManager.I.combatMode) {
                Vector2 rmOff = new Vector2(0, -5);
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", actor.combatLabel, drawOutPos + new Vector2(-2, 0) + rmOff, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth + 0.00000012f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", actor.combatLabel, drawOutPos + new Vector2(-3, 0) + rmOff, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth + 0.00000018f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", actor.combatLabel, drawOutPos + new Vector2(-1, 0) + rmOff, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth + 0.00000018f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", actor.combatLabel, drawOutPos + new Vector2(-2, -1) + rmOff, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth + 0.00000018f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDenseBGFill", actor.combatLabel, drawOutPos + new Vector2(-2, 1) + rmOff, Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, depth + 0.00000018f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", actor.combatLabel, drawOutPos + rmOff, actor.combatLabel_color, 0, Vector2.Zero, 1, SpriteEffects.None, depth - 0.00000006f));
            }
        }
    }
    #endregion
}
