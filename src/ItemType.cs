/*
 * Defines one kind of item: how it is drawn and animated, what it blocks, how it combines, how it
 * is priced, how it reacts to elements and what its tooltip icons show. There are three
 * constructors: one from a name and sprite, one from a data dictionary, and one that copies
 * another ItemType and then applies a dictionary on top. All three end in ctor2, which turns
 * entries of the special set into cached bool fields and looks up the texture index.
 * UpdateAnimations advances static counters shared by every item type, and getSourceRect reads
 * them to pick the spritesheet cell, so it must run each frame for animations to move.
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
    /// <summary>
    /// Instances are per kind of item, not per placed item; the static animation counters further
    /// down are shared by all of them.
    /// </summary>
    public class ItemType
    {
        public string exclusiveEquipmentCategory = "", pushFX = "sfx_rockDrag", combineSound = "sfx_sandPuff"; //prevent actor from equipping other items of the same exclusiveEquipmentCategory (e.g. anklets).
        public ItemCategory itemCategory;
        /// <summary>
        /// Flags are read from this set throughout the class. ctor2 copies several of them into
        /// bool fields once, so entries added after construction do not update those bools.
        /// </summary>
        public HashSet<specialProperty> special;
        public bool showIconInTooltip = true;
        public string name = "";
        /// <summary>
        /// texture names the spritesheet. ctor2 looks it up in Game1.textures_IDs to set
        /// textureIDnum, and getSourceRect measures that sheet's width to work out its columns.
        /// </summary>
        public string description, tooltipTopRight = "", texture = "items";
        /// <summary>
        /// sprite is a cell index on the sheet, counted left to right and then top to bottom.
        /// getSourceRect adds frame and quantity offsets to it.
        /// </summary>
        public int sprite, textureIDnum = 0;
        public List<ActorValueEffect> effects;
        public List<ActorValueEffect> effects_inWeapon;
        public List<ActorValueEffect> effects_inArmor;
        public List<string> combineWith, toMake;
        /// <summary>
        /// The dictionary and clone constructors pad this list with false until it is as long as
        /// toMake, so it can be indexed alongside toMake.
        /// </summary>
        public List<bool> consumeOnCombine; //whether the entire stack is consumed when combined without consuming a particular item in that stack.
        public List<string> cantFitInTileWith, pushTypeTagsToIgnore;
        public string animation = ""; //Any single animation can be attached to every tile of this terrain type.
        /// <summary>
        /// -1 means no constant animator. Any other value indexes Data.constantAnimators and takes
        /// precedence over every other animation flag in getSourceRect.
        /// </summary>
        internal int constantAnimatorIndex = -1;
        /// <summary>
        /// Cached by ctor2 from getIfAnimatesOrQuantityChanges. When false, getSourceRect skips all
        /// frame and quantity offsets.
        /// </summary>
        private bool animatesOrQuantityChanges = false;
        public bool useIrregularAnim = false;
        public int irregularAnim_offsetX = 0;
        public string ID;
        public string combineID = "";
        /// <summary>
        /// getSourceRect reads the scale from Data.itemTypes_array at this index rather than from
        /// this instance, so the value must point at this type's own entry.
        /// </summary>
        public int IDnum;
        public string journalID = "";
        /// <summary>
        /// quantityChangesSpriteUpTo caps how many cells a stack's quantity can shift the sprite.
        /// With 3, stacks of 4 or more all show sprite + 3.
        /// </summary>
        public int power = 0, timer = 0, quantityChangesSpriteUpTo = 0;
        public float depthMod = 0f;
        public string action = "", requiredForCombining = "";
        /// <summary>
        /// Palette names per colour channel. The dictionary and clone constructors fill blank
        /// channels with "pR", "pG" or "pB" when any channel is set, and replace names missing from
        /// Data.palettes with the same defaults.
        /// </summary>
        public string pR = "", pG = "", pB = "";
        public string spawnFX = "", spawnFXColor = ""; //If provided, spawns the FX when the item is spawned in through an event.
        public string placedFX = "item_impact_small"; //FX when an item is placed by an actor, e.g. stepping stones or magic crystals. 
        public float maxVolumeCanFitInTileWith = -1f; //Useful only for items with volume >= 1. If set to -1, only other items with volume = 0 can be placed on the same tile as this. If set to some value greater than 0, the two items must have their combined volume less than that value.
        public byte alpha = 255;
        /// <summary>
        /// getStartingQuantity adds a random 0 to defaultQuantity_rand on top of defaultQuantity.
        /// </summary>
        public int defaultQuantity = 1, defaultQuantity_rand = 0;
        /// <summary>
        /// weight drives getThrowSpeed and getThrowRotVeloc. value is the base for both prices and
        /// is capped at 9999 by the dictionary constructor.
        /// </summary>
        public float weight = 1f, volume = 1f, value = 0f, throwDamageMod = 0f;
        public bool stackable = false, blockLoE = false, blockLoS = false, blockWalking = false, blockJumping = false, blockItems = false;
        public Microsoft.Xna.Framework.Vector2 adjustSprite = Vector2.Zero, spriteScaleMult = Vector2.One;
        /// <summary>
        /// drawSprite, drawSprite_usesPalettes and drawSprite_depthMod are parallel lists. ctor2
        /// pads the last two with 0 and false to match drawSprite's length.
        /// </summary>
        public List<string> drawSprite;
        public List<bool> drawSprite_usesPalettes;
        public List<float> drawSprite_depthMod;
        public int setRotWhenPlaced = -1;
        public Element element;
        public List<ElementReaction> reactions;
        public List<ElementReaction> reactions_inWeapon;
        public List<ElementReaction> reactions_inArmor;
        /// <summary>
        /// raiseItemsDepthMax starts at 9999 and moveCostOverride at -1. The clone constructor
        /// copies the item and tile values but not raiseActorsDepth.
        /// </summary>
        public float raiseItemsDepth = 0f, raiseItemsDepthMax = 9999f, raiseTileDepth = 0f, raiseActorsDepth = 0f, moveCostOverride = -1f;
        public bool drawTileWhenOffscreen = false, invisible = false, ignoreDarkness = false; //invisible does not make the item invisible when hovering over it, because that would freak out the player and waste time.
        public bool inheritTerrainPaletteR = false, inheritTerrainPaletteG = false, inheritTerrainPaletteB = false;
        public bool roof = false, roofFaded = false, invisibleUnderRoofs = false, fullTileRoof = false;
        public bool itemsOnSameTileAreRaised = false, actorsOnSameTileAreRaised = false, ignoreBeingRaised = false, ignoreHeight = false;
        public bool shopTile = false;
        public List<Light> light;
        /// <summary>
        /// The name-based and dictionary constructors replace -1 with sprite, so getSourceRect uses
        /// this field directly when held is true.
        /// </summary>
        public int spriteWhenHeld = -1; //If -1, use this.sprite, so it's only when the value is >= 0 that this can differ.

        /// <summary>
        /// Builds a type from code: every list and the special set start empty, the category is
        /// thing and the element none. Unlike the other constructors, it does not normalize palette
        /// names or call Data.loadItemTypeColorData.
        /// </summary>
        public ItemType(string name, int sprite, string typeID)
        {
            // name, sprite and ID are taken as given; IDnum and textureIDnum are not set from them
            // here.
            this.name = name;
            this.sprite = sprite;
            // Copied here so a held item uses the same cell unless spriteWhenHeld is changed
            // later.
            this.spriteWhenHeld = this.sprite;
            this.ID = typeID;
            this.light = new List<Light>();
            this.itemCategory = ItemCategory.thing;
            this.special = new HashSet<specialProperty>();
            this.element = Element.none;
            this.effects = new List<ActorValueEffect>();
            this.effects_inWeapon = new List<ActorValueEffect>();
            this.effects_inArmor = new List<ActorValueEffect>();
            this.action = "";
            this.combineWith = new List<string>();
            this.toMake = new List<string>();
            this.consumeOnCombine = new List<bool>();
            this.cantFitInTileWith = new List<string>();
            this.pushTypeTagsToIgnore = new List<string>();
            this.reactions = new List<ElementReaction>();
            this.reactions_inWeapon = new List<ElementReaction>();
            this.reactions_inArmor = new List<ElementReaction>();
            this.drawSprite = new List<string>();
            this.drawSprite_depthMod = new List<float>();
            this.drawSprite_usesPalettes = new List<bool>();
            // ctor2 runs last so the cached flags reflect the final special set and texture.
            ctor2();
        }
        /// <summary>
        /// Builds a type from a data dictionary. Every collection is created before v is applied,
        /// so each list field is non-null whether or not v mentions it.
        /// </summary>
        public ItemType(Dictionary<string, string> v)
        {
            this.combineWith = new List<string>();
            this.toMake = new List<string>();
            this.consumeOnCombine = new List<bool>();
            this.cantFitInTileWith = new List<string>();
            this.pushTypeTagsToIgnore = new List<string>();
            this.drawSprite = new List<string>();
            this.drawSprite_depthMod = new List<float>();
            this.drawSprite_usesPalettes = new List<bool>();
            this.special = new HashSet<specialProperty>();
            this.light = new List<Light>();
            // Enum.Parse is case-sensitive by default and throws ArgumentException for a name that
            // is not an ItemCategory member.
            if (v.ContainsKey("itemCategory"))
                this.itemCategory = (ItemCategory)Enum.Parse(typeof(ItemCategory), v["itemCategory"]);
            else this.itemCategory = ItemType.ItemCategory.thing;
            this.reactions = new List<ElementReaction>();
            this.reactions_inWeapon = new List<ElementReaction>();
            this.reactions_inArmor = new List<ElementReaction>();
            this.effects = new List<ActorValueEffect>();
            this.effects_inWeapon = new List<ActorValueEffect>();
            this.effects_inArmor = new List<ActorValueEffect>();

            // Everything after this call normalizes fields that v may have set.
            DataManager.createObjectFromDict<ItemType>(this, v);

            // A dictionary without spriteWhenHeld leaves the field at -1, which is turned into
            // sprite here.
            if (this.spriteWhenHeld == -1) this.spriteWhenHeld = this.sprite;
            // Fills blank channels only when at least one channel was named. For example, pR =
            // "ember" with the other two blank becomes "ember", "pG", "pB", and then drops to "pR"
            // if Data.palettes has no "ember".
            if (this.pR != "" || this.pG != "" || this.pB != "") {
                if (this.pR == "") this.pR = "pR";
                if (this.pG == "") this.pG = "pG";
                if (this.pB == "") this.pB = "pB";
            }
            if (!Data.palettes.ContainsKey(this.pR)) this.pR = "pR";
            if (!Data.palettes.ContainsKey(this.pG)) this.pG = "pG";
            if (!Data.palettes.ContainsKey(this.pB)) this.pB = "pB";
            // Prices are computed from value, so no item is worth more than 9999 per unit.
            value = Math.Min(9999, value);
            
            while (this.consumeOnCombine.Count < this.toMake.Count) this.consumeOnCombine.Add(false);
            // Called with the final texture name, after v may have changed it.
            Data.loadItemTypeColorData(texture);
            // ctor2 runs after all overrides because it reads special, texture, animation and
            // quantityChangesSpriteUpTo.
            ctor2();
        }
        /// <summary>
        /// Builds a variant of an existing type. Fields are copied from cloneFrom, then v is
        /// applied on top, then reactions, effects and palettes are settled. v must contain "ID",
        /// or the indexer throws KeyNotFoundException.
        /// </summary>
        public ItemType(ItemType cloneFrom, Dictionary<string, string> v)
        {
            DataManager.clone<ItemType>(this, cloneFrom);
            
            this.name = cloneFrom.name;
            this.showIconInTooltip = cloneFrom.showIconInTooltip;
            this.tooltipTopRight = cloneFrom.tooltipTopRight;
            // Each collection is rebuilt with new List, so later changes to this type's lists do
            // not alter cloneFrom's lists.
            this.combineWith = new List<string>(cloneFrom.combineWith);
            this.toMake = new List<string>(cloneFrom.toMake);
            this.consumeOnCombine = new List<bool>(cloneFrom.consumeOnCombine);
            this.cantFitInTileWith = new List<string>(cloneFrom.cantFitInTileWith);
            this.pushTypeTagsToIgnore = new List<string>(cloneFrom.pushTypeTagsToIgnore);
            this.drawSprite = new List<string>(cloneFrom.drawSprite);
            this.drawSprite_usesPalettes = new List<bool>(cloneFrom.drawSprite_usesPalettes);
            this.drawSprite_depthMod = new List<float>(cloneFrom.drawSprite_depthMod);
            
            this.combineSound = cloneFrom.combineSound;
            this.requiredForCombining = cloneFrom.requiredForCombining;
            this.maxVolumeCanFitInTileWith = cloneFrom.maxVolumeCanFitInTileWith;
            this.description = cloneFrom.description;
            this.journalID = cloneFrom.journalID;
            // The ID always comes from v, never from cloneFrom, so the clone is registered under
            // its own name.
            this.ID = v["ID"];
            this.sprite = cloneFrom.sprite;
            this.spriteWhenHeld = cloneFrom.spriteWhenHeld;
            this.power = cloneFrom.power;
            this.timer = cloneFrom.timer;
            this.weight = cloneFrom.weight;
            this.volume = cloneFrom.volume;
            this.value = cloneFrom.value;
            this.stackable = cloneFrom.stackable;
            this.blockLoE = cloneFrom.blockLoE;
            this.blockLoS = cloneFrom.blockLoS;
            this.blockWalking = cloneFrom.blockWalking;
            this.blockJumping = cloneFrom.blockJumping;
            this.blockItems = cloneFrom.blockItems;
            this.depthMod = cloneFrom.depthMod;
            this.moveCostOverride = cloneFrom.moveCostOverride;
            this.pR = cloneFrom.pR;
            this.pG = cloneFrom.pG;
            this.pB = cloneFrom.pB;
            this.quantityChangesSpriteUpTo = cloneFrom.quantityChangesSpriteUpTo;
            this.alpha = cloneFrom.alpha;
            this.defaultQuantity = cloneFrom.defaultQuantity;
            this.defaultQuantity_rand = cloneFrom.defaultQuantity_rand;
            this.pushFX = cloneFrom.pushFX;
            this.placedFX = cloneFrom.placedFX;
            this.animation = cloneFrom.animation;
            this.constantAnimatorIndex = cloneFrom.constantAnimatorIndex;
            this.useIrregularAnim = cloneFrom.useIrregularAnim;
            this.irregularAnim_offsetX = cloneFrom.irregularAnim_offsetX;
            this.texture = cloneFrom.texture;
            this.element = cloneFrom.element;
            this.light = new List<Light>();
            // Each Light is passed to new Light(...), so this list holds new Light instances
            // instead of cloneFrom's objects.
            for (int a = 0; a < cloneFrom.light.Count; a++) {
                light.Add(new Light(cloneFrom.light[a]));
            }
            this.itemCategory = cloneFrom.itemCategory;
            // The category from v replaces the inherited one before v's other fields are applied.
            if (v.ContainsKey("itemCategory"))
                this.itemCategory = (ItemCategory)Enum.Parse(typeof(ItemCategory), v["itemCategory"]);
            this.exclusiveEquipmentCategory = cloneFrom.exclusiveEquipmentCategory;
            this.spawnFX = cloneFrom.spawnFX;
            this.adjustSprite = cloneFrom.adjustSprite;
            this.setRotWhenPlaced = cloneFrom.setRotWhenPlaced;
            this.spriteScaleMult = cloneFrom.spriteScaleMult;
            this.raiseItemsDepth = cloneFrom.raiseItemsDepth;
            this.raiseTileDepth = cloneFrom.raiseTileDepth;
            this.raiseItemsDepthMax = cloneFrom.raiseItemsDepthMax;

            // special is copied before v is applied, so dontCloneReactions can come either from
            // cloneFrom or from v.
            this.special = new HashSet<specialProperty>(cloneFrom.special);            
            this.action = cloneFrom.action;
            // These start empty so that, after v is applied, an empty list shows that v supplied
            // no effects of that kind.
            this.effects = new List<ActorValueEffect>();
            this.effects_inWeapon = new List<ActorValueEffect>();
            this.effects_inArmor = new List<ActorValueEffect>();
            
            DataManager.createObjectFromDict<ItemType>(this, v);

            // These assignments come after v is applied, so the reaction lists end up either as
            // copies of cloneFrom's lists or empty, whatever v held for them.
            if (!this.special.Contains(specialProperty.dontCloneReactions)) {
                this.reactions = new List<ElementReaction>(cloneFrom.reactions);
                this.reactions_inWeapon = new List<ElementReaction>(cloneFrom.reactions_inWeapon);
                this.reactions_inArmor = new List<ElementReaction>(cloneFrom.reactions_inArmor);
            } else {
                this.reactions = new List<ElementReaction>();
                this.reactions_inWeapon = new List<ElementReaction>();
                this.reactions_inArmor = new List<ElementReaction>();
            }
            // These lists are copied from cloneFrom after v is applied, only where v left them
            // empty, so effects that v set are kept.
            if (this.effects.Count == 0) this.effects = new List<ActorValueEffect>(cloneFrom.effects);
            if (this.effects_inWeapon.Count == 0) this.effects_inWeapon = new List<ActorValueEffect>(cloneFrom.effects_inWeapon);
            if (this.effects_inArmor.Count == 0) this.effects_inArmor = new List<ActorValueEffect>(cloneFrom.effects_inArmor);

            // Same channel filling and palette fallback as the dictionary constructor, applied
            // after v may have renamed a palette.
            if (this.pR != "" || this.pG != "" || this.pB != "") {
                if (this.pR == "") this.pR = "pR";
                if (this.pG == "") this.pG = "pG";
                if (this.pB == "") this.pB = "pB";
            }
            if (!Data.palettes.ContainsKey(this.pR)) this.pR = "pR";
            if (!Data.palettes.ContainsKey(this.pG)) this.pG = "pG";
            if (!Data.palettes.ContainsKey(this.pB)) this.pB = "pB";
            
            while (this.consumeOnCombine.Count < this.toMake.Count) this.consumeOnCombine.Add(false);
            // Called with the final texture name, after v may have changed it.
            Data.loadItemTypeColorData(texture);
            ctor2();
        }
        /// <summary>
        /// Shared tail of every constructor. It only ever sets these bools to true, so a field that
        /// is already true stays true even when the matching special entry is absent.
        /// </summary>
        private void ctor2()
        {
            // Computed once here. Changes to special, animation, constantAnimatorIndex or
            // quantityChangesSpriteUpTo after construction do not reach getSourceRect.
            this.animatesOrQuantityChanges = getIfAnimatesOrQuantityChanges();
            textureIDnum = Game1.textures_IDs[texture];
            while (drawSprite_depthMod.Count < drawSprite.Count) drawSprite_depthMod.Add(0);
            while (drawSprite_usesPalettes.Count < drawSprite.Count) drawSprite_usesPalettes.Add(false);
            if (special.Contains(specialProperty.invisible)) this.invisible = true;
            if (special.Contains(specialProperty.ignoreDarkness)) this.ignoreDarkness = true;
            // The combined flag sets all three channels; the single-channel flags below can only
            // add to this.
            if (special.Contains(specialProperty.inheritTerrainPalettes)) {inheritTerrainPaletteR = true; inheritTerrainPaletteG = true; inheritTerrainPaletteB = true; }
            if (special.Contains(specialProperty.inheritTerrainPaletteR)) inheritTerrainPaletteR = true;
            if (special.Contains(specialProperty.inheritTerrainPaletteG)) inheritTerrainPaletteG = true;
            if (special.Contains(specialProperty.inheritTerrainPaletteB)) inheritTerrainPaletteB = true;
            if (special.Contains(specialProperty.roof)) roof = true;
            if (special.Contains(specialProperty.roofFaded)) roofFaded = true;
            if (special.Contains(specialProperty.fullTileRoof)) fullTileRoof = true;
            if (special.Contains(specialProperty.invisibleUnderRoofs)) invisibleUnderRoofs = true;
            if (special.Contains(specialProperty.itemsOnSameTileAreRaised)) itemsOnSameTileAreRaised = true;
            if (special.Contains(specialProperty.actorsOnSameTileAreRaised)) actorsOnSameTileAreRaised = true;
            if (roof) ignoreBeingRaised = true; //all roofs are ignored for the purposes of being raised.
            // Three separate flags all collapse into ignoreBeingRaised, so the bool alone does not
            // tell whether ignoreBeingRaised_offsetOnly was the cause.
            if (special.Contains(specialProperty.alwaysBelowOtherItems)) ignoreBeingRaised = true;
            if (special.Contains(specialProperty.ignoreBeingRaised)) ignoreBeingRaised = true;
            if (special.Contains(specialProperty.ignoreBeingRaised_offsetOnly)) ignoreBeingRaised = true;
            if (special.Contains(specialProperty.ignoreHeight)) ignoreHeight = true;
            if (special.Contains(specialProperty.shopTile)) shopTile = true;
        }

        /// <summary>
        /// Returns the first entry in reactions, in list order, whose checkMatch accepts the
        /// element and actor value. It searches only the general list, not reactions_inWeapon or
        /// reactions_inArmor.
        /// </summary>
        public ElementReaction getReactionTo(Element element, string actorValue = "")
        {
            foreach (ElementReaction a in reactions)
                if (a.checkMatch(element, actorValue)) return a;
            return null; //nothing found
        }
        /// <summary>
        /// Values run thing=0 through accessory=4, tool=6, other=7, natural=8, furnishing=9,
        /// mech=10, hazard=11, plant=12, building=13, overworld=14 and hide=99. No name has value
        /// 5, and hidden is another name for 99, so parsing "hidden" gives hide.
        /// </summary>
        public enum ItemCategory
        {
            thing, consumable, weapon, armor, accessory, tool = 6, other, natural, furnishing,
            building = 13, mech = 10, hazard, plant, overworld = 14,
            hide = 99, hidden = hide
        }
        /// <summary>
        /// Flags kept in each type's special set. Values are assigned in declaration order, so
        /// inserting a member shifts the numbers of every member after it. getTravelPoint builds
        /// names like travel_pointA as strings, so renaming those members breaks it.
        /// </summary>
        public enum specialProperty
        {
            none, //does nothing.
            /*Special behaviors*/
            shipWeapon, //only weapons with this can be used when using a ship's weapons.
            cargo, //counted in cargo total.
            tradeGood, foodPrice,
            location, grove, monsterden, grove_guaranteed, 
            waypoint, waypointConnector,
            showOnMinimap, //For items that don't show on the level but do on a minimap.
            playerPickup, //player can pickup like a consumable or item. Stored in inventory.
            animated, animatedFast,
            animatedPauseOnFrame1and3, //Does not always change to the next frame. Shows two frames, then pauses on those frames.
            animated2, //Item only shifts at 0.5 speed, double duration.
            animated2Fast, //Item only shifts at 0.5 speed, double duration.
            animatedSlow,
            animated2Slow,
            animated8,
            animated8Med, animated8Fast,
            /*Push behaviors*/
            pushable, pushableXOnly, pushableYOnly, specialPushable, //This flag allows an item to be pushed.
            increasePushesBy1, blockItemPushes,
            /*Size*/
            big, huge,
            /*Misc interactions*/
            consumeOnUse, //Consumes when an actor interacts, e.g. with their equipped weapon in their main hand, or a Use action.
            canAssignSpecialTC, autoAssignSpecialTC, needsSpecialTCtoReact, dontChangeSpecialTCOnPush,
            reactsToPressure, cannotBePickedUp, cannotUseInContainer,
            dontWarnForUseInContainer,
            canUseInStash,
            weaponUsableInContainer, applyAVEffectsToTile, twoHanded, usableWithTwoHanded, unbreakable, cannotEverBePushed,
            cannotBePulled,
            /*Draw behaviors*/
            drawSpecialTC, drawSpecialTCTopLayer,
            sprite2xHeightWhenHeld,
            elementUsableForRestrictedAoEs,
            preventTileReactions, //An AoE reaction will be ignored if an item on the tile has this special property.
            overrideTerrainCollisions,
            overrideMostCollisions,
            blockLight, dontBlockLight, pushOnlyCaresAboutLoE, 
            inheritTerrainPalettes, inheritTerrainPaletteR, inheritTerrainPaletteG, inheritTerrainPaletteB,
            canHangOnWalls, canBeInsideWalls, 
            actorsAndItemsCannotFall, cannotFall, cannotEnterFallTiles, //note the first and last can be different things, e.g. for items that will push actors off them when flung, but not fall off.
            canFloatOnWater, canOnlyBeOnWater, canOnlyBeOnBlockWalking, canBePlacedOnBlockedEarthTiles,
            alwaysBuried, invisible, itemsOnSameTileAreRaised, ignoreBeingRaised, ignoreBeingRaised_offsetOnly, ignoreHeight, actorsOnSameTileAreRaised,
            bottomPriorityItemClickSearchOrder,
            canBeDroppedInOverworld, canOnlyBeDroppedInOverworld, unburyWhenLookedAt, alwaysBelowOtherItems,
            canAlwaysFitInTile, canAlwaysFitInTileWhenSpawned, canAlwaysFitInTile_build, ignoreDarkness, quantityIncreasesPaletteRZoneMisc,
            /*Container behaviors*/
            container_drawRandomItem, disappearFromCorpse,
            shopContainer, infiniteStockContainer, //infiniteStockContainer is hidden - not buildable or showing in build mode item list. shopContainer can show and can be built.
            priorityContainer, //priority determines which container's contents are seen when clicked on

            lockedContainer, container, container2x2, container2x3, container4x4, container5x5, dumpContainerWhenReacted,
            containerWood, containerSkull, containerMetal, //no functional difference, only for checking what can open it.

            defaultContainsWoodEquipment, defaultContainsIronEquipment, defaultContainsSteelEquipment, defaultContainsMythrilEquipment, defaultContainsToolEquipment,
            stackCannotBeSplit, stackCannotBeJoined,
            animateEvery100Frames, emitParticleEvery100Frames,
            /*Timer*/
            hideTimer, timer, 
            timer_advanceOnScreenOnly, timer_advanceOffScreenOnly,
            timerTooltipAddsTimerUpReactionNewIDs,
            /*Misc tooltip behaviors*/
            noTooltip, noTooltips = noTooltip, noTooltipIcons,
            /*Slot property behaviors*/
            autoEquipOnPickup, equipInAnySlot, currency, cannotBeTraded, cannotBeBuried,
            climbAnim, studyTool, repairTool, cannotBeSheathed,
            rotate90WhenSheathed, rotate180WhenSheathed, rotate270WhenSheathed, cannotBeRotated, rotateWhenUsed,
            canUseWithoutConsumingAction, addCastersRotationOnSpawn, reactionsDontPreventMoveUndo,
            canReactWhileMoving, canReactIndefinitely,
            dontCloneReactions,
            dontIncrementTimerInInventory,
            noPlayerPlacedItems, cantGrabItemsFromThisTile,
            roof, roofFaded, invisibleUnderRoofs,
            buildModeDivider, combatLimitMarker_topLeft, combatLimitMarker_btmRight, combatLimitMarker_searchExtender,
            blackenOtherTiles, notBlackened, drawLightOnTopOfRoofs,
            cannotTarget, cannotTargetInPeacefulZones, cannotAct, cannotActInPeacefulZones,
            noTileHitbox, fullTileHitbox, fullTileRoof, drawFullAlphaIfForceIgnoreDarkness,
            /*Burying behaviors*/
            replaceTerrainWithDefault1PercentChance, replaceTerrainWithDefault1PercentChance_GroupA,
            removeItems1PercentChance, removeItemsIfNoOtherItemsRemoved, removeItems1PercentChance_B, removeItemsIfNoOtherItemsRemoved_B,
            replaceWith_toMake_list, //Whenever any of the following things happen, item spawns the next items in toMake list:
            replaceWith_globalVarMatch, //if global var has a match with its ID, or,
            replaceWith_assign_globalVar, //if assignToGlobalVar_x matches its ID with x value. I.e. the same ID of an item sets global var x automatically to its toMake index. Then needs to be initialized with replaceWith_toMake index up to that value.
            replaceWith_resetGlobalVarWhenAllSpawned, //When met, causes the global var to be reset when the final index is reached.
            /*Misc properties*/
            randomRotateWhenPlaced, randomFlipWhenPlaced, randomOffsetYUp4WhenPlaced, canRot45deg, reactionDoesntApplyItemRot,
            slideWhenPushed, slideWhenPushedMax4,
            oneClickToUse, shopTile,
            wiggleWhenMoved, dontRaiseDepthWhenMoving,
            convertIntoCashAtEnd, //This needs to be set to both the location and the item. 
            setGlobalVarWhenConverted, //Same as above. The conversion from one to the other needs to occur in the location terrainStop event.
            sellForFullValue, cantEndCombat,
            /*enhancement settings*/
            openEnhanceUI, enhanceSlots_0, enhanceSlots_1, enhanceSlots_2, enhanceSlots_3, enhanceSlots_4, enhanceDoesntAlterPalettes,
            /*four-way blockJumping. Note the counter-intuitive naming conventions!*/
            blockLoE_exceptFromN, blockLoE_exceptFromS, blockLoE_exceptFromE, blockLoE_exceptFromW,
            blockJumpingRot, blockJumping_N, blockJumping_S, blockJumping_E, blockJumping_W,
            slopeRot, slopeN, slopeS, slopeE, slopeW, //For creating inclines, so that when actors step onto them they can move up a level of height.
            canBePushedWhileUnderAnActor,
            attachedToPushable,
            pushAllItemsOnTileWhenPushed, moveAllActorsOnTileWhenPushed,
            attachedToAttachableItemsAtSpecialTC,
            platformPusher, removeWhenAtZoneEdge, 
            reduceItemGrabRangeWhenStoodUpon,
            canAlwaysReachThisTile, canOnlyReachThisTileFromWithin5, canOnlyReachThisTileFromWithin5_overrideGateHand,
            rollingPin_drawLower, rollingPin_drawY3Lower, rollingPin_drawSplit, rollingPin_drawFlat, rollingPin_scaleHalf, rollingPin_scaleMore, rollingPin_dontApplyDepthMod, rollingPin_scaleDepthMod, rollingPin_squishOnHorizon,
            waterFXTile, windBeacon, weatherBeacon, monsterBeacon, lakeMarker,
            forestOverworldItem, 
            /// <summary>
            /// getTravelPoint chooses among these four by set number 0 to 3.
            /// </summary>
            travel_pointA, travel_pointB, travel_pointC, travel_pointD, //debug tiles to quickly travel between.
            spawnpoint,
        }
        /// <summary>
        /// Heavier items are thrown slower, down to a minimum of 10. Weight 10 gives 18 - 2 = 16;
        /// any weight of 40 or more gives 10.
        /// </summary>
        public float getThrowSpeed() {
            float speed = 18;
            speed -= weight / 5;
            speed = Math.Max(10, speed);
            return speed;
        }
        /// <summary>
        /// Falls by one per unit of weight from 1222 and never goes below 0. Weight 22 gives 1200;
        /// weight 1222 or more gives 0.
        /// </summary>
        public float getThrowRotVeloc() {
            float velocity = 1222;
            velocity -= weight;
            velocity = Math.Max(0, velocity);
            return velocity;
        }
        /// <summary>
        /// Random.Next excludes its upper bound, hence the +1. Default 2 with rand 3 gives 2 to 5.
        /// The random part is skipped when the game has loaded and build mode is active, so build
        /// mode places exactly defaultQuantity.
        /// </summary>
        public int getStartingQuantity()
        {
            int b = defaultQuantity;
            if (defaultQuantity_rand != 0)
                if (!Game1.firstGameLoaded || !(InputManager.I.currentMode == InputManager.gameMode.build))
                    b += Game1.random.Next(0, defaultQuantity_rand + 1);
            return b;
        }
        /// <summary>
        /// When stackable and onlyBuy1IfPossible are both true, the price is always for one unit,
        /// whatever quantity is passed. The total is value × quantity, then floored.
        /// </summary>
        public int getBuyPrice(int quantity = 1, bool onlyBuy1IfPossible = true)
        {
            if (stackable) if (onlyBuy1IfPossible) quantity = 1;
            float final = 1f * value * quantity;
            if (special.Contains(specialProperty.foodPrice))
            {
                // Food prices change only when there is a current location. Each rule below moves
                // the total by one per unit.
                Location locTile = Game1.currentGameState.getCurrentLocation();
                if (locTile != null)
                {
                    string faction = locTile.getFactionID();
                    float favor = Game1.currentGameState.getGlobalVar("favor_" + faction);
                    string friendFaction = Game1.currentGameState.getGlobalVar_string("playerFaction");
                    float rank = Game1.currentGameState.getGlobalVar("playerRank");

                    // Example: value 5 and quantity 3 give 15. Favor of 999 or more takes 3, and
                    // belonging to the same faction at rank 4 or higher takes another 3, giving 9.
                    // Favor of -10 or less adds 3 instead.
                    if (favor >= 999) final -= quantity;
                    if (friendFaction == faction && rank >= 4) final -= quantity;
                    if (favor <= -10) final += quantity;
                }
            }
            return (int)Math.Floor(final);
        }
        /// <summary>
        /// The unit price is ITEM_SELL_PRICE_MULTIPLIER × value, or the full value with
        /// sellForFullValue. Unit prices above 1 are floored, and a unit price ending in 9 is
        /// raised by one, so 19 becomes 20 and 9 becomes 10.
        /// </summary>
        public float getSellPrice(int quantity = 1, bool floorPrice = true, bool roundToNearest10If9 = true)
        {
            float val = Globals.ITEM_SELL_PRICE_MULTIPLIER * value;
            if (special.Contains(specialProperty.sellForFullValue)) val = value;
            if (val > 1f) val = (int)Math.Floor(val);
            if (roundToNearest10If9) {
                if (val % 10f == 9) val += 1;
            }
            float final = val * quantity;
            // The unit price has already been rounded above, so for trade goods this only skips
            // flooring the total. A unit price of 0.5 for 3 items gives 1.5 instead of 1.
            if (special.Contains(specialProperty.tradeGood)) { floorPrice = false; roundToNearest10If9 = false; }
            if (floorPrice) final = (int)Math.Floor(final);
            return final;
            
        }
        /// <summary>
        /// Maps setNum 0 to 3 onto travel_pointA to travel_pointD. Any other setNum leaves the bare
        /// prefix, which is not a member name, so Enum.Parse throws ArgumentException.
        /// </summary>
        public static specialProperty getTravelPoint(int pointNum, int setNum) {
            string toGet = "travel_point";
            switch (setNum) { case 0: toGet += "A"; break; case 1: toGet += "B"; break; case 2: toGet += "C"; break; case 3: toGet += "D"; break; }
            return (specialProperty)Enum.Parse(typeof(specialProperty), toGet);
        }
        /// <summary>
        /// True if any source can change the drawn cell: a constant animator, an animation name,
        /// one of the animation flags, or a quantity-dependent sprite. ctor2 stores the result.
        /// Calling this later does not update the stored field.
        /// </summary>
        public bool getIfAnimatesOrQuantityChanges()
        {
            if (constantAnimatorIndex != -1) return true;
            else if (animation != "") return true;
            else if (special.Contains(specialProperty.animated)) return true;
            else if (special.Contains(specialProperty.animated8)) return true;
            else if (special.Contains(specialProperty.animated8Med)) return true;
            else if (special.Contains(specialProperty.animated8Fast)) return true;
            else if (special.Contains(specialProperty.animatedFast)) return true;
            else if (special.Contains(specialProperty.animated2)) return true;
            else if (special.Contains(specialProperty.animated2Fast)) return true;
            else if (special.Contains(specialProperty.animatedSlow)) return true;
            else if (special.Contains(specialProperty.animated2Slow)) return true;
            else if (special.Contains(specialProperty.animateEvery100Frames)) return true;
            else if (special.Contains(specialProperty.animatedPauseOnFrame1and3)) return true;
            else if (quantityChangesSpriteUpTo > 0) return true;
            else return false;
        }

        /// <summary>
        /// Shared clocks for every item type, so all animated items stay in step. The speeds are
        /// steps per unit of elapsedTime: 8 for the main clock, 30 for the fast clock and 2 for the
        /// slow clock.
        /// </summary>
        public static float itemAnimSpeed = 8, itemAnimTimer = 0, itemAnimSpeedSlow = 2, itemAnimTimerSlow = 0, itemAnimFastSpeed = 30, itemAnimFastTimer = 0;
        public static int itemAnimFrame = 0, itemAnimFrame16 = 0, itemAnimFrameTimer = 0, itemAnimFastFrame = 0, itemAnimFastFrameTimer = 0, itemAnimFrameSlow = 0;
        public static bool emitParticleFrame4Now = false, emitParticleSlowFrame4Now = false, emitParticleSlowFrame8Now = false, emitParticleFrame100Now = false;
        /// <summary>
        /// Advances three independent clocks. The emit flags are cleared on every call, so each
        /// flag is true only for the call in which its clock wraps.
        /// </summary>
        public static void UpdateAnimations(float elapsedTime)
        {
            // With elapsedTime 0.3, the timer gains 2.4. The modulo below keeps 0.4 and advances
            // one step, so at most one main step is taken per call.
            itemAnimTimer += elapsedTime * itemAnimSpeed;
            emitParticleFrame4Now = false;
            emitParticleSlowFrame4Now = false;
            emitParticleSlowFrame8Now = false;
            emitParticleFrame100Now = false;
            if (itemAnimTimer >= 1f)
            {
                itemAnimTimer %= 1f;
                // itemAnimFrame cycles 0 to 3, itemAnimFrame16 cycles 0 to 15, and
                // itemAnimFrameTimer cycles 0 to 103. All three advance together on each main
                // step.
                itemAnimFrame++;
                itemAnimFrame16++;
                itemAnimFrameTimer++;
                if (!(itemAnimFrame < 4))
                {
                    itemAnimFrame = 0;
                    emitParticleFrame4Now = true;
                }
                if (!(itemAnimFrame16 < 16))
                    itemAnimFrame16 = 0;
                // The cycle is 104 steps, so only 101 to 103 are over 100. getSourceRect uses
                // those three steps for animateEvery100Frames.
                if (!(itemAnimFrameTimer < 14 + 90)) //to keep two special frames
                {
                    itemAnimFrameTimer = 0;
                    emitParticleFrame100Now = true;
                }
            }

            // itemAnimFastFrameTimer keeps counting and is never reset here.
            itemAnimFastTimer += elapsedTime * itemAnimFastSpeed;
            if (itemAnimFastTimer >= 1f)
            {
                itemAnimFastTimer %= 1f;
                itemAnimFastFrame++;
                itemAnimFastFrameTimer++;
                if (!(itemAnimFastFrame < 4))
                {
                    itemAnimFastFrame = 0;
                }
            }

            // Unlike the other clocks, this one subtracts 1 instead of taking the modulo, so any
            // excess above 1 carries over to later calls.
            itemAnimTimerSlow += elapsedTime * itemAnimSpeedSlow;
            if (itemAnimTimerSlow >= 1f)
            {
                itemAnimTimerSlow--;
                itemAnimFrameSlow++;
                // This is true on every slow step that lands on frame 4 through 8, not only on
                // frame 4. Frame 8 then wraps to 0.
                if (!(itemAnimFrameSlow < 4)) emitParticleSlowFrame4Now = true;
                if (!(itemAnimFrameSlow < 8))
                {
                    itemAnimFrameSlow = 0;
                    emitParticleSlowFrame8Now = true;
                }
            }
        }
        /// <summary>
        /// Passes X = -1, which turns off the irregular-animation offset in the overload below.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle getSourceRect(bool held = false, bool scale2xItemsDown = false, int quantity = 1)
        {
            return getSourceRect(-1, -1, held, scale2xItemsDown, quantity);
        }
        /// <summary>
        /// Finds the sheet cell by adding offsets to sprite (or to spriteWhenHeld when held), then
        /// converts the cell number to pixel coordinates. Only the first matching animation branch
        /// applies. Most offsets are multiplied by scaleX, so wide sprites step a whole sprite
        /// width per frame.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle getSourceRect(int X, int Y, bool held = false, bool scale2xItemsDown = false, int quantity = 1)
        {
            int adjustedSprite = sprite;
            if (held) adjustedSprite = spriteWhenHeld;
            // Scale factors are truncated to int for these frame offsets; the width below uses the
            // unrounded X scale.
            int scaleX = (int)Data.itemTypes_array[IDnum].spriteScaleMult.X;
            int scaleY = (int)Data.itemTypes_array[IDnum].spriteScaleMult.Y;
            if (held && special.Contains(specialProperty.sprite2xHeightWhenHeld)) scaleY *= 2;
            if (animatesOrQuantityChanges)
            {
                if (constantAnimatorIndex != -1)
                {
                    // The keyframe's frame, times scaleX, is added, and no other animation branch
                    // applies.
                    adjustedSprite += Data.constantAnimators[constantAnimatorIndex].keyframe.frame * scaleX;
                }
                else if (itemAnimFrameTimer > 100 && special.Contains(specialProperty.animated) && special.Contains(specialProperty.animateEvery100Frames))
                {
                    // Applies only at timer steps 101 to 103, adding cells 5, 6 and 7 without
                    // scaling. At other times animated items fall to the next branch.
                    adjustedSprite += (itemAnimFrameTimer - 100 + 4);
                }
                else if (special.Contains(specialProperty.animated))
                {
                    adjustedSprite += itemAnimFrame * scaleX;
                }
                else if (special.Contains(specialProperty.animatedFast))
                {
                    adjustedSprite += itemAnimFastFrame * scaleX;
                }
                else if (special.Contains(specialProperty.animated2))
                {
                    // itemAnimFrame 0 to 3 halved gives 0, 0, 1, 1, so each cell shows twice as
                    // long. animated2Fast does the same with the fast clock.
                    adjustedSprite += (itemAnimFrame / 2) * scaleX;
                }
                else if (special.Contains(specialProperty.animated2Fast))
                {
                    adjustedSprite += (itemAnimFastFrame / 2) * scaleX;
                }
                else if (special.Contains(specialProperty.animatedSlow))
                {
                    // The slow frame runs 0 to 7, so animatedSlow steps 0 to 3 and animated2Slow
                    // steps 0 to 1.
                    adjustedSprite += (itemAnimFrameSlow / 2) * scaleX;
                }
                else if (special.Contains(specialProperty.animated2Slow))
                {
                    adjustedSprite += (itemAnimFrameSlow / 4) * scaleX;
                }
                else if (itemAnimFrameTimer > 100 && special.Contains(specialProperty.animateEvery100Frames))
                {
                    // Without animated, the sprite stays on its base cell until steps 101 to 103,
                    // which add 1 to 3.
                    adjustedSprite += (itemAnimFrameTimer - 100);
                }
                else if (special.Contains(specialProperty.animatedPauseOnFrame1and3))
                {
                    // Over 16 steps: step 0 shows cell 3, steps 1 to 7 show cell 0, step 8 shows
                    // cell 1, and steps 9 to 15 show cell 2.
                    int toMod = itemAnimFrame16;
                    if (itemAnimFrame16 > 0 && itemAnimFrame16 <= 7) toMod = 0;
                    else if (itemAnimFrame16 == 8) toMod = 1;
                    else if (itemAnimFrame16 > 8 && itemAnimFrame16 <= 15) toMod = 2;
                    else toMod = 3;
                    adjustedSprite += toMod * scaleX;
                }
                else if (special.Contains(specialProperty.animated8))
                {
                    // itemAnimFrame16 halved gives cells 0 to 7 without scaling.
                    adjustedSprite += (int)Math.Floor((double)(itemAnimFrame16 / 2));
                }
                else if (special.Contains(specialProperty.animated8Med))
                {
                    // Follows the terrain's medium clock. With scaleX 1, terrain frame 2 and timer
                    // 0.6, this gives 4 % 8 = 4, plus 1 for the second half of the frame, so 5.
                    adjustedSprite += ((TerrainType.terrainAnimFrameMed * 2) * scaleX) % 8;
                    if (TerrainType.terrainAnimTimerMed >= 0.5f)
                        adjustedSprite += scaleX;
                }
                else if (special.Contains(specialProperty.animated8Fast))
                {
                    adjustedSprite += (TerrainType.terrainAnimFrameFast * 2 * scaleX) % 8;
                    if (TerrainType.terrainAnimTimerFast >= 0.5f) 
                        adjustedSprite += scaleX;
                }
                // Quantity offsets apply only on the ground, and only when
                // animatesOrQuantityChanges is true. With quantityChangesSpriteUpTo 3, a stack of
                // 2 adds 1 and a stack of 10 adds 3.
                if (!held) {
                    if (quantity > 1) {
                        if (quantityChangesSpriteUpTo > 0)
                            adjustedSprite += Math.Min(quantity - 1, quantityChangesSpriteUpTo) * scaleX;
                    }
                }
                // Skipped when X is negative, which is how the overload without coordinates turns
                // it off.
                if (X >= 0 && useIrregularAnim) {
                    TerrainType.getSprOffsetBasedOnXY(X + irregularAnim_offsetX, Y, ref adjustedSprite, 1, sprite, 12, 0, 1, 1, 0, true);
                }
            }
            float numColumnsOnSpritesheet = Game1.textures_array[textureIDnum].Width / Game1.tileSize; // Just in case different tileSets have a certain amount of tiles per row.
            int width = (int)(Game1.tileSize * Data.itemTypes_array[IDnum].spriteScaleMult.X);
            int height = (int)(Game1.tileSize * scaleY);
            // With a 256-pixel-wide sheet and a 16-pixel tileSize there are 16 columns. Cell 37 is
            // column 5, row 2, which gives a rectangle at (80, 32) sized 16 × scale X by 16 ×
            // scaleY.
            Microsoft.Xna.Framework.Rectangle drawRect = new Microsoft.Xna.Framework.Rectangle((int)((adjustedSprite % numColumnsOnSpritesheet) * Game1.tileSize), (int)(Math.Floor((double)(adjustedSprite / numColumnsOnSpritesheet)) * Game1.tileSize), width, height);

            return drawRect;
        } //The sprite numbers for the same sprite change depending on whether the item is held or not.
        /// <summary>
        /// Builds tooltip markup as icon tags and text. The general effects list is used when
        /// neither inWeapon nor inArmor is set; otherwise the weapon list, the armor list, or both
        /// are used. effectsOnly skips the two-handed and element prefix.
        /// </summary>
        public string getAvIcons(bool effectsOnly = false, bool inWeapon = false, bool inArmor = false)
        {
            string final = "";
            // noTooltipIcons makes every call return the empty string.
            if (special.Contains(specialProperty.noTooltipIcons)) return final;
            if (!effectsOnly)
            {
                if (special.Contains(specialProperty.twoHanded)) final += "<icon=twoHanded> ";
                // Weapons and armour show their element first. A texture named after the element
                // text is shown as an icon tag; otherwise the text is shown as it is, followed by
                // power when positive.
                if (itemCategory == ItemCategory.weapon || itemCategory == ItemCategory.armor) if (Data.elementIconText.ContainsKey(element))
                    {
                        if (element == Element.shield) final += "<icon=icon_shieldDmg>";
                        else if (Game1.textures.ContainsKey(Data.elementIconText[element])) final += "<icon=" + Data.elementIconText[element] + ">";
                        else final += Data.elementIconText[element];
                        if (power > 0) final += (power).ToString();
                        // Two spaces separate the element part from the effect icons that follow.
                        if (effects.Count > 0) final += "  ";
                    }
            }
            if (!inWeapon && !inArmor)
            {
                // Entries whose actor value is not in Data.avs, or whose magnitude is 0, are
                // skipped. Only this general list also requires showDamageNumbersIconInTooltips.
                foreach (ActorValueEffect a in effects)
                {
                    ActorValue av;
                    if (!Data.avs.TryGetValue(a.actorValue, out av)) continue;
                    if (!av.showDamageNumbersIconInTooltips) continue;
                    if (a.magnitude == 0) continue;
                    if (Game1.textures.ContainsKey(a.actorValue)) final += "<icon=" + a.actorValue + ">";
                    else final += av.icon;
                    if (av.showDamageNumbersMagnitude)
                    {
                        // A negative magnitude already carries its minus sign, so only positive
                        // ones get a "+". Effect "hp" with magnitude 3 and an "hp" texture gives
                        // "<icon=hp>+3 ".
                        if (a.magnitude < 0) final += a.magnitude.ToString();
                        else final += "+" + a.magnitude.ToString();
                    }

                    final += " ";
                }
            }
            if (inWeapon)
            {

                // Unlike the general list, weapon effects ignore showDamageNumbersIconInTooltips.
                foreach (ActorValueEffect a in effects_inWeapon)
                {
                    ActorValue av;
                    if (!Data.avs.TryGetValue(a.actorValue, out av)) continue;
                    if (a.magnitude == 0) continue;
                    if (Game1.textures.ContainsKey(a.actorValue)) final += "<icon=" + a.actorValue + ">";
                    else final += av.icon;
                    if (av.showDamageNumbersMagnitude)
                    {
                        if (a.magnitude < 0) final += a.magnitude.ToString();
                        else final += "+" + a.magnitude.ToString();
                    }

                    final += " ";
                }
            }
            if (inArmor)
            {
                // Unlike the general list, armour effects ignore showDamageNumbersIconInTooltips.
                foreach (ActorValueEffect a in effects_inArmor)
                {
                    ActorValue av;
                    if (!Data.avs.TryGetValue(a.actorValue, out av)) continue;
                    if (a.magnitude == 0) continue;
                    if (Game1.textures.ContainsKey(a.actorValue)) final += "<icon=" + a.actorValue + ">";
                    else final += av.icon;
                    if (av.showDamageNumbersMagnitude)
                    {
                        if (a.magnitude < 0) final += a.magnitude.ToString();
                        else final += "+" + a.magnitude.ToString();
                    }

                    final += " ";
                }
            }
            return final;
        }

        /// <summary>
        /// Returns the first general effect whose actorValue matches exactly, or null.
        /// effects_inWeapon and effects_inArmor are not searched.
        /// </summary>
        public ActorValueEffect getAVEffect(string actorValue)
        {
            foreach (ActorValueEffect a in effects)
            {
                if (a.actorValue == actorValue) return a;
            }
            return null;
        }
    }
}
