/*
 * Sets up how an actor moves, rides other actors and carries equipment, and handles the stat
 * effects that equipment grants. setMovementType builds the actor's movement area of effect,
 * starting from a default walk path sized by base move and jump distance and then changing fields
 * for each named movement type. Mounting keeps a two-way link through the mountedOn and mountedBy
 * ID strings, which mount, dismount and dismountRider set and clear as pairs. equipItem places
 * items into the slotted inventory array (hands 0 and 1, armor 2, accessories 3 to 5) and applies
 * their actor value effects, and unequipItem removes those effects again. requipGear, breakArmor
 * and breakWeapon build on those two methods, and updateActiveEffects_endDay counts down effects
 * whose duration is measured in world days.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    public partial class Actor
    {
        /// <summary>
        /// Builds movementAoE from the actor's base stats, then adjusts it for the given movement
        /// type name; names not handled by a case are looked up as templates in Data.AoE.
        /// </summary>
        public void setMovementType(string movementType)
        {
            this.movementType = movementType;
            // The default is a walk path limited by base moveDistance, truncated to a whole number
            // by the int cast (4.7 becomes 4f), with base jumpDistance as the jump limit and a
            // full 360 degree cone.
            movementAoE = new AreaOfEffect(false, true, (float)(int)getBaseActorValue("moveDistance", true, false),
                1, false, false, false, false, false, false, AoEShapeType.walkpath, (int)getBaseActorValue("jumpDistance", true, false), 360f);
            movementAoE.arc = false;
            movementAoE.faction = faction;
            if (movementAoE != null)
            {
                // Each case sets only the fields it lists. Every other field keeps the value from
                // the default walk path built above.
                switch (movementType)
                {
                    // Burrowers move in a plus shape through earth terrain only and ignore line of
                    // effect and line of sight.
                    case "burrowing":
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = true;
                        movementAoE.airborne = true;
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.restrictedToTerrainElement = Element.earth;
                        break;
                    // Earth movement teleports in a plus shape and bypasses everything, and it may
                    // bypass the earth restriction when canBypassElementRestriction allows it.
                    case "earth":
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.restrictedToTerrainElement = Element.earth;
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = false;
                        movementAoE.teleporting = true;
                        movementAoE.canBypassElementRestriction = true;
                        movementAoE.bypassAll = true;
                        break;
                    // Needs line of effect and caps the move cost of tiles it can end on at 1, so
                    // costlier terrain tiles are not valid destinations.
                    case "noRubble":
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.maxMoveCostOccupiable = 1f;
                        break;
                    // These two types keep all default flags and only swap the walk path for
                    // straight line shapes.
                    case "walk_straightPlus1":
                        movementAoE.shape = AoEShapeType.walkpathShape_straightLinesPlus1;
                        break;
                    case "walk_straightPlus2":
                        movementAoE.shape = AoEShapeType.walkpathShape_straightLinesPlus2;
                        break;
                    // Arc movement is the default walk path with arc turned back on.
                    case "arc":
                        movementAoE.arc = true;
                        break;
                    // Skiffs move in a plus shape and only on water (swimOnly), with nothing
                    // bypassed.
                    case "skiff":
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        break;
                    // Boats are water-only, are blocked by allies, and turn at most 45 degrees per
                    // move within a turning radius of 181.
                    case "boat":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        movementAoE.maxTurningRadius = 181f;
                        movementAoE.turnPerMove = 45f;
                        movementAoE.blockedByAllies = true;
                        break;
                    // Same as "boat" but with no turning limits, so the boat can head in any
                    // direction.
                    case "boat_anyDirection":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        movementAoE.blockedByAllies = true;
                        break;
                    // The "boat" settings plus a restriction to deep water terrain.
                    case "deepwater_boat":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        movementAoE.maxTurningRadius = 181f;
                        movementAoE.turnPerMove = 45f;
                        movementAoE.blockedByAllies = true;
                        movementAoE.restrictedToTerrainElement = Element.deepwater;
                        break;
                    // The "boat_anyDirection" settings plus a restriction to deep water terrain.
                    case "deepwater":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        movementAoE.blockedByAllies = true;
                        movementAoE.restrictedToTerrainElement = Element.deepwater;
                        break;
                    // Adds swimming to the plain walk path without making it water-only.
                    case "canSwim":
                        movementAoE.canSwim = true;
                        break;
                    // Divers teleport in a plus shape through water only, ignoring line of effect
                    // and line of sight.
                    case "diving":
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = false;
                        movementAoE.teleporting = true;
                        movementAoE.occupyAll = true;
                        movementAoE.bypassAll = true;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        break;
                    // Same as "diving", but forcedRot and the two excluded 160 degree cones (the
                    // second offset by 180) narrow the reachable directions.
                    case "diving_horizOnly":
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = false;
                        movementAoE.teleporting = true;
                        movementAoE.occupyAll = true;
                        movementAoE.bypassAll = true;
                        movementAoE.canSwim = true;
                        movementAoE.swimOnly = true;
                        movementAoE.forcedRot = 90f;
                        movementAoE.coneAngle_exclude1 = 160f;
                        movementAoE.coneAngle_exclude2 = 160f;
                        movementAoE.coneAngle_exclude2_offset = 180f;
                        break;
                    // Flying can stop in mid-air (canFloatMidair) but still needs line of effect.
                    case "flying":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canFloatMidair = true;
                        movementAoE.arc = false;
                        movementAoE.airborne = true;
                        break;
                    // Same as "flying" but with arc enabled.
                    case "flying_arc":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canFloatMidair = true;
                        movementAoE.arc = true;
                        movementAoE.airborne = true;
                        break;
                    // Airborne like "flying" but unable to end a move in mid-air.
                    case "flyjump":
                        movementAoE.needsLoE = true;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = false;
                        movementAoE.bypassAll = false;
                        movementAoE.canFloatMidair = false;
                        movementAoE.arc = false;
                        movementAoE.airborne = true;
                        break;
                    // Straight line movement with horizMax 0 and destinations limited to move cost
                    // 1.
                    case "linear":
                        movementAoE.shape = AoEShapeType.line;
                        movementAoE.horizMax = 0;
                        movementAoE.maxMoveCostOccupiable = 1f;
                        break;
                    // Incorporeal movement teleports in a plus shape, passes through and may share
                    // occupied tiles, and ignores line of effect and line of sight.
                    case "incorporeal":
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = false;
                        movementAoE.occupyAll = true;
                        movementAoE.bypassAll = true;
                        movementAoE.airborne = true;
                        movementAoE.teleporting = true;
                        movementAoE.shape = AoEShapeType.plus;
                        break;
                    // Rail carts move in a plus shape only on railway terrain tiles.
                    case "railcart":
                        movementAoE.needsLoE = true;
                        movementAoE.airborne = true;
                        movementAoE.occupyAll = true;
                        movementAoE.shape = AoEShapeType.plus;
                        movementAoE.restrictedToTerrainElement = Element.railway;
                        break;
                    // Teleport skips the closest tiles (minRange 2), reaches within a 200 degree
                    // cone, and is not blocked by enemies.
                    case "teleport":
                        movementAoE.needsLoE = false;
                        movementAoE.minRange = 2;
                        movementAoE.coneAngle = 200f;
                        movementAoE.teleporting = true;
                        movementAoE.airborne = true;
                        movementAoE.arc = true;
                        movementAoE.bypassAll = true;
                        movementAoE.blockedByEnemies = false;
                        break;
                    // Like "teleport" but needs line of sight and keeps the default minimum range
                    // and cone.
                    case "teleport2":
                        movementAoE.needsLoE = false;
                        movementAoE.needsLoS = true;
                        movementAoE.teleporting = true;
                        movementAoE.airborne = true;
                        movementAoE.arc = true;
                        movementAoE.bypassAll = true;
                        movementAoE.blockedByEnemies = false;
                        break;
                    // An empty movement type gives the default walk path with the actor's faction.
                    case "":
                        movementAoE = new AreaOfEffect(false, true, (float)(int)getBaseActorValue("moveDistance", true, false),
                1, false, false, false, false, false, false, AoEShapeType.walkpath, (int)getBaseActorValue("jumpDistance", true, false), 360f);
                        movementAoE.arc = false;
                        movementAoE.faction = faction;
                        break;
                    default:
                        // The faction is saved here so both branches below end with the faction
                        // the default AoE had.
                        string illF = movementAoE.faction;
                        // A type found in Data.AoE is used as a template. The copy keeps the
                        // template's shape and flags but takes its range and horizontal limit from
                        // the actor's own stats.
                        if (Data.AoE.ContainsKey(movementType))
                        {
                            // Keeps a copy of the stat-based default before movementAoE is
                            // replaced, so its faction, maxRange and horizMax can be carried
                            // across.
                            AreaOfEffect newAE = new AreaOfEffect(movementAoE);
                            movementAoE = new AreaOfEffect(Data.AoE[movementType]);
                            movementAoE.faction = newAE.faction;
                            movementAoE.maxRange = newAE.maxRange;
                            movementAoE.horizMax = newAE.horizMax;
                        } else {
                            // A type that is neither a case above nor a Data.AoE key falls back to
                            // the default walk path.
                            movementAoE = new AreaOfEffect(false, true, (float)(int)getBaseActorValue("moveDistance", true, false),
                    1, false, false, false, false, false, false, AoEShapeType.walkpath, (int)getBaseActorValue("jumpDistance", true, false), 360f);
                            movementAoE.arc = false;
                        }
                        // Sets the saved faction on whichever AoE was chosen.
                        movementAoE.faction = illF;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the speed from the actor type table by actorTypeIDnum, so modifiers on this actor
        /// do not change it.
        /// </summary>
        public float getBaseMovementSpeed()
        {
            return Data.actorTypes_array[this.actorTypeIDnum].movementSpeed;
        }
        
        /// <summary>
        /// Returns a bool representing whether this actor can be mounted at the moment by another.
        /// </summary>
        /// <returns></returns>
        public bool canBeMounted()
        {
            // Incapacitated or uncontrollable actors, and actor types not marked mountable, are
            // refused first.
            if (incapacitated) return false;
            if (!isControllable()) return false;
            if (!Data.actorTypes_array[actorTypeIDnum].canBeMounted) return false;
            // A non-empty mountedBy ID means a rider is already on this actor.
            if (this.mountedBy != "") return false;
            return true;
        }

        /// <summary>
        /// Clears this rider's link to its mount and the mount's link back. It also removes the
        /// mount's idle animation override, but only if that override is the mount type's
        /// mountedByAnim.
        /// </summary>
        public void dismount()
        {
            // The mount is looked up by the ID stored in mountedOn.
            Actor a = ZoneManager.I.getActor(mountedOn, false, false, false, false);
            mountedOn = "";
            // If no actor matches the stored ID, mountedOn is still cleared, but no override is
            // reset and no dismounted reaction fires.
            if (a != null)
            {
                a.mountedBy = "";
                string anim = Data.actorTypes_array[a.actorTypeIDnum].mountedByAnim;
                // Another idle override set on the mount for some other reason stays in place.
                if (a.idleAnimOverride == anim) a.idleAnimOverride = "";
                this.react(Element.dismounted, "", this);
            }
        }

        /// <summary>
        /// Dismounts whatever rides this actor and returns that rider, or null if no actor matches
        /// mountedBy.
        /// </summary>
        public Actor dismountRider()
        {
            Actor rider = ZoneManager.I.getActor(this.mountedBy, false, false, false, false);
            if (rider != null) rider.dismount();
            // mountedBy is cleared even when the rider lookup finds nothing, so a stale ID does
            // not block later mounting.
            this.mountedBy = "";
            return rider;
        }

        /// <summary>
        /// The calling actor becomes the rider and actorToMount becomes the mount. Links are set in
        /// both directions, the mount's mounted idle animation is applied, and the rider is moved
        /// onto the mount.
        /// </summary>
        public void mount(Actor actorToMount)
        {
            // Null or self targets are ignored, so an actor can never be linked as its own mount.
            if (actorToMount == null) return;
            if (actorToMount.ID == this.ID) return;
            
            //Dismount old mounts
            if (this.mountedBy == actorToMount.ID) this.mountedBy = "";
            // Clearing any reverse link first means the two actors never ride each other at the
            // same time.
            if (actorToMount.mountedOn == this.ID) actorToMount.mountedOn = "";
            this.mountedOn = actorToMount.ID;
            actorToMount.mountedBy = this.ID;
            // A rider that is idle-animating restarts its idle animation now that it is mounted.
            if (this.isIdleAnimating(false)) this.animateIdle();
            // An empty mountedByAnim leaves the mount's idle animation as it is.
            string anim = Data.actorTypes_array[actorToMount.actorTypeIDnum].mountedByAnim;
            if (anim != "")
            {
                actorToMount.idleAnimOverride = anim;
                actorToMount.animateIdle();
            }
            // Both actors receive the mounted reaction, each with the rider as the source.
            this.react(Element.mounted, "", this);
            actorToMount.react(Element.mounted, "", this);

            // The rider takes the mount's position and offset so both are drawn on the same spot.
            position = actorToMount.position;
            offset = actorToMount.offset;
        }


        /// <summary>
        /// Equips the given item to the next open spot in my inventory.
        /// Returns the item that was unequipped due to the add, if any.
        ///     **If there is no open spot and dropOnGroundIfCantFit is set, it lets the item fall to the ground.
        /// Slot refers to which positional slot in my inventory to use.
        ///     0: 1st hand
        ///     1: 2nd hand
        ///     2: armor
        ///     3: accessory1
        ///     4: accessory2
        ///     5: other unlimited accessories.
        /// </summary>
        public Item equipItem(Item item, int slot = -1, bool dropOnGroundIfCantFit = false, bool ignorePriorityContainers = false, bool doReplacement = true, 
            bool makeSound = true, bool changingIDinsteadOfEquipping = false, bool cancelZoneActTimersAsNeeded = true, bool healNewHPMPBonuses = false)
        {
            // Null input returns null, which callers read as nothing left over.
            if (item == null) return null;
            Item unequippedItem = null;
            ItemType.ItemCategory itemCategory = Data.itemTypes_array[item.IDnum].itemCategory;
            if (doReplacement) item.replaceWith_toMake();

            if (this.controllable && item.hasSpecialProperty(ItemType.specialProperty.currency))
            {
                int value = (int)((float)item.quantity * Data.itemTypes_array[item.IDnum].value);
                Game1.currentGameState.money += value;
                Tactics.UI.UIManager.I.addDamageNumber("+" + value.ToString() + "$", position, false, false, false, -1);
                return null;
            }
            else if (this.controllable && !this.inventory.canItemFit(item, false))
            {
                // A controllable actor whose inventory cannot take the item puts it in the held
                // items instead and reports null. Actors that are not controllable skip this check
                // and go on to slot placement.
                InputManager.I.heldItems.addItem(item, -1, true);
                Tactics.UI.UIManager.I.addDamageNumber("CAN'T FIT", this.position, false, 
                    false, true);
                return null;
            }
            else
            {

                // An armor or accessory piece aimed at slots 2 to 5 is refused when another
                // equipped item has the same exclusiveEquipmentCategory; the check leaves the
                // target slot itself out. The refused item goes to the held items with an error
                // sound and label.
                if (itemCategory == ItemType.ItemCategory.accessory || itemCategory == ItemType.ItemCategory.armor)
                    if (slot >= 2 && slot <= 5 && anyItemsOfEquipmentCategoryEquipped(false, slot, Data.itemTypes_array[item.IDnum].exclusiveEquipmentCategory))
                    {
                        InputManager.I.heldItems.addItem(item, -1, true);
                        SoundManager.I.playSound("sfx_error");
                        Tactics.UI.UIManager.I.addDamageNumber(Data.itemTypes_array[item.IDnum].exclusiveEquipmentCategory.ToUpper() 
                            + " ALREADY EQUIPPED",
                            this.position, false, false, true);
                        return null;
                    }

                // Max HP and MP are recorded before any effects change, so the increase can be
                // healed at the end.
                float HP_START = 0f;
                float MP_START = 0f;
                if (healNewHPMPBonuses)
                {
                    HP_START = getActorValue(Data.avIndex_HPMax);
                    MP_START = getActorValue(Data.avIndex_MPMax);
                }

                // Unless ignorePriorityContainers is set, the item first goes into a priority
                // container in a top-level slot, or one level deeper into a priority container
                // inside it. A successful add returns null at once, so no equip effects, sounds or
                // timers apply.
                if (!ignorePriorityContainers)
                {
                    for (int c = 0; c < inventory.items.Length; c++)
                    {
                        if (inventory.items[c] != null)
                            if (inventory.items[c].hasSpecialProperty(ItemType.specialProperty.priorityContainer))
                                if (inventory.items[c].container.canItemFit(item, false))
                                {
                                    for (int cc = 0; cc < inventory.items[c].container.items.Length; cc++)
                                    {
                                        if (inventory.items[c].container.items[cc] != null)
                                            if (inventory.items[c].container.items[cc].hasSpecialProperty(ItemType.specialProperty.priorityContainer))
                                                if (inventory.items[c].container.items[cc].container.canItemFit(item, false))
                                                    if (inventory.items[c].container.items[cc].container.addItem(item, -1, true))
                                                        return null;
                                    }
                                    // If nothing nested accepted the item, the outer priority
                                    // container itself is tried. If that add fails, the scan moves
                                    // on to the next slot.
                                    if (inventory.items[c].container.addItem(item, -1, true)) return null;
                                }
                    }
                }
                // The item's rotation and offset are reset to zero before it is stored.
                item.rot = 0f;
                item.offset = Vector2.Zero;
                // hyperSlot records the hand opposite a two-handed item in the other hand. It is
                // passed to getLastEmptySlot and is used as the forced slot when no empty slot is
                // found.
                int hyperSlot = -1;
                // Slot choice when none is given, in this order: armor to an empty slot 2;
                // accessories to an empty slot 3 or 4; then the two-handed checks; weapons to an
                // empty slot 0 then slot 1; finally the getLastEmptySlot search.
                if (slot == -1)
                {
                    int hintInventLength = inventory.items.Length - 1;
                    // Armor whose slot 2 is already taken does not stop here. It falls through to
                    // the two-handed and later checks like any other item.
                    if (itemCategory == ItemType.ItemCategory.armor && inventory.items[2] == null)
                    {
                        slot = 2;
                    }
                    else if (itemCategory == ItemType.ItemCategory.accessory)
                    {
                        // An accessory with slots 3 and 4 both full skips all the later else-if
                        // branches and goes straight to getLastEmptySlot.
                        if (inventory.items[3] == null) slot = 3;
                        else if (inventory.items[4] == null) slot = 4;
                    }
                    else if (inventory.items[0] != null && inventory.items[0].hasSpecialProperty(ItemType.specialProperty.twoHanded))
                    {
                        hintInventLength = inventory.items.Length - 1;
                        hyperSlot = 1;
                    }
                    else if (inventory.items[1] != null && inventory.items[1].hasSpecialProperty(ItemType.specialProperty.twoHanded))
                    {
                        hintInventLength = inventory.items.Length - 1;
                        hyperSlot = 0;
                    }
                    else if (itemCategory == ItemType.ItemCategory.weapon && inventory.items[0] == null) slot = 0;
                    else if (itemCategory == ItemType.ItemCategory.weapon && inventory.items[1] == null) slot = 1;
                    else if (Data.itemTypes_array[item.IDnum].light.Count > 0)
                    {
                        // Items whose type lists any light pass 0 as the hint to getLastEmptySlot
                        // instead of the last index.
                        hintInventLength = 0;
                    }

                    if (slot == -1)
                    {
                        // Any slot still unset is searched with the length hint and hyperSlot
                        // chosen above.
                        slot = inventory.getLastEmptySlot(item, hintInventLength, hyperSlot);
                    }
                }
                // When no slot was found, each top-level container item gets a chance to take the
                // item; the first that accepts it ends the call with null.
                if (slot == -1)
                {
                    for (int c = 0; c < inventory.items.Length; c++)
                    {
                        if (inventory.items[c] != null)
                            if (inventory.items[c].hasSpecialProperty(ItemType.specialProperty.container))
                                if (inventory.items[c].container != null)
                                    if (inventory.items[c].container.addItem(item, -1, true))
                                        return null;
                    }
                    // With a hyperSlot set, the item goes into the hand opposite the two-handed
                    // item, and the code below unequips whatever is there.
                    if (hyperSlot != -1)
                    {
                        slot = hyperSlot;
                    } else
                    {
                        // Otherwise the item is dropped at positionTC if the caller asked for
                        // that, going to the held items if the zone refuses it; without that
                        // option it is returned unplaced.
                        if (dropOnGroundIfCantFit)
                        {
                            if (!ZoneManager.I.addItem(item, positionTC, false))
                                InputManager.I.heldItems.addItem(item, -1, true);
                            return null;
                        }
                        else return item;
                    }
                }

                // A slot index past the end of the inventory returns the item unplaced.
                if (inventory.items.Length <= slot) return item;


                // A stackable item that can stack merges into a slot holding the same ID and
                // returns null. No effects are applied again, since the existing stack already
                // granted them.
                if (Data.itemTypes[item.ID].stackable && item.canStack())
                    if (inventory.items[slot] != null && inventory.items[slot].ID == item.ID)
                    {
                        inventory.items[slot].quantity += item.quantity;
                        return null;
                    }


                // Whatever occupies the slot is unequipped first, which strips its effects, and it
                // becomes the method's return value.
                if (inventory.items[slot] != null) unequippedItem = unequipItem(slot, -1, true);
                inventory.items[slot] = item;
                // Actor types that cannot use items or weapons still store the item, but get no
                // effects, sounds, reactions or timer changes.
                if (!Data.actorTypes_array[this.actorTypeIDnum].canUseItemsOrWeapons) return unequippedItem;
                else
                {
                    // Equipping onto a boat-type actor plays the heavy equip sound, but only for
                    // controllable actors during gameplay.
                    if (makeSound)
                        if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                            if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                SoundManager.I.playSound("sfx_heavyEquip");

                    // Hand slots fire the itemEquipped reaction for any item. Only weapons also
                    // apply their effects and the effects_inWeapon of items inside them.
                    if (slot == 0 || slot == 1)
                    {
                        item.react(Element.itemEquipped, this.positionTC.X, this.positionTC.Y, true, this.ID);
                        if (itemCategory == ItemType.ItemCategory.weapon)
                        {
                            foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                                this.applyAVEffect(avEff);
                            // Weapons receive the itemEquipped reaction a second time, after their
                            // effects are applied.
                            item.react(Element.itemEquipped, this.positionTC.X, this.positionTC.Y, true, this.ID);
                            // Items stored inside the weapon's container add their
                            // effects_inWeapon to the wielder.
                            if (item.container != null)
                            {
                                foreach (Item item2 in item.container.getAllItems(false))
                                    foreach (ActorValueEffect avEff in Data.itemTypes_array[item2.IDnum].effects_inWeapon)
                                        this.applyAVEffect(avEff);
                            }
                        }
                        
                        // Changing what is in hand clears this actor's charging act timers in the
                        // zone, and cancels charging or casting if any were cleared. This is
                        // skipped when changingIDinsteadOfEquipping is set.
                        if (cancelZoneActTimersAsNeeded)
                            if (ZoneManager.I.z != null)
                                if (!changingIDinsteadOfEquipping)
                                    if (ZoneManager.I.z.clearChargingActTimers(ID, false, true))
                                        cancelChargingAndCasting(true);
                    }

                    // In the armor slot, armor and accessories fire the reaction even when broken.
                    // Effects, contained items' effects_inArmor and the armor sound only apply to
                    // unbroken items.
                    if (slot == 2)
                    {
                        if ((itemCategory == ItemType.ItemCategory.armor ||
                            itemCategory == ItemType.ItemCategory.accessory))
                        {
                            item.react(Element.itemEquipped, this.positionTC.X, this.positionTC.Y, true, this.ID);
                            if (!item.broken)
                            {
                                foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                                    this.applyAVEffect(avEff);
                                if (item.container != null)
                                {
                                    foreach (Item item2 in item.container.getAllItems(false))
                                    {
                                        foreach (ActorValueEffect avEff in Data.itemTypes_array[item2.IDnum].effects_inArmor)
                                            this.applyAVEffect(avEff);
                                    }
                                }
                                if (itemCategory == ItemType.ItemCategory.armor)
                                {
                                    if (makeSound)
                                        if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                            SoundManager.I.playSound("sfx_equipArmor");
                                }
                            }
                        }
                    }

                    // Accessory slots apply effects only for unbroken accessories. If the same
                    // item ID already sits in another of slots 3 to 5, the method returns before
                    // applying effects, so duplicates do not stack. For example, a second
                    // identical ring in slot 4 while one is in slot 3 grants nothing more.
                    switch (slot)
                    {
                        case 3:
                        case 4:
                        case 5:
                            if (!item.broken)
                                if (itemCategory == ItemType.ItemCategory.accessory)
                                {
                                    item.react(Element.itemEquipped, this.positionTC.X, this.positionTC.Y, true, this.ID);
                                    // Each slot checks the other two accessory slots; unequipItem
                                    // makes the same check so that effects are removed only when
                                    // the last copy leaves.
                                    if (slot == 3 && ((inventory.items[4] != null && inventory.items[4].ID == item.ID) ||
                                        (inventory.items[5] != null && inventory.items[5].ID == item.ID)))
                                        return unequippedItem;
                                    if (slot == 4 && ((inventory.items[3] != null && inventory.items[3].ID == item.ID) ||
                                        (inventory.items[5] != null && inventory.items[5].ID == item.ID)))
                                        return unequippedItem;
                                    if (slot == 5 && ((inventory.items[3] != null && inventory.items[3].ID == item.ID) ||
                                        (inventory.items[4] != null && inventory.items[4].ID == item.ID)))
                                        return unequippedItem;
                                    foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                                        this.applyAVEffect(avEff);
                                    if (item.container != null)
                                    {
                                        foreach (Item item2 in item.container.getAllItems(false))
                                        {
                                            foreach (ActorValueEffect avEff in Data.itemTypes_array[item2.IDnum].effects_inArmor)
                                                this.applyAVEffect(avEff);
                                        }
                                    }
                                    if (makeSound)
                                        if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                            SoundManager.I.playSound("sfx_cloth2");
                                }
                            break;
                    }
                    // equipInAnySlot items apply their effects again here, whichever slot they
                    // landed in, on top of any slot-specific application above.
                    if (item.hasSpecialProperty(ItemType.specialProperty.equipInAnySlot))
                    {
                        foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                            this.applyAVEffect(avEff);
                    }

                    // Any rise in max HP or MP is added to current HP or MP. For example, HPMax
                    // going from 20 to 25 applies an HP effect of 5.
                    if (healNewHPMPBonuses)
                    {
                        float HP_NOW = getActorValue(Data.avIndex_HPMax);
                        if (HP_NOW > HP_START)
                            this.applyAVEffect("HP", HP_NOW - HP_START, -2f);

                        float MP_NOW = getActorValue(Data.avIndex_MPMax);
                        if (MP_NOW > MP_START)
                            this.applyAVEffect("MP", MP_NOW - MP_START, -2f);
                    }

                    // An act timer already tracking this item is moved off its tile (itemTC null)
                    // and bound to this actor. A timer item with no act timer yet gets a new one,
                    // unless it is marked dontIncrementTimerInInventory.
                    if (cancelZoneActTimersAsNeeded)
                        if (ZoneManager.I.z != null)
                        {
                            if (ZoneManager.I.z.getActTimerOfItem(item) != null)
                            {
                                ZoneManager.I.z.getActTimerOfItem(item).itemTC = null;
                                ZoneManager.I.z.getActTimerOfItem(item).actorID = this.ID;
                            }
                            else if (item.hasSpecialProperty(ItemType.specialProperty.timer) && !item.hasSpecialProperty(ItemType.specialProperty.dontIncrementTimerInInventory))
                            {
                                ZoneManager.I.z.actTimers.Add(new ActTimer(item, ZoneManager.I.z.getUnusedActTimerIDNum(), -1, -1, this.ID, 0f));
                            }
                        }

                    // The shield bonus is recalculated only on this path. The stack merge,
                    // duplicate accessory and cannot-use-items returns above end the call before
                    // it.
                    checkShieldBonus(0f);
                    return unequippedItem;
                }
            }
            
        }

        /// <summary>
        /// Moves each item from the given container into this actor's inventory through equipItem.
        /// When the inventory has no empty slot, it pours the container into this actor's unlocked
        /// container items.
        /// </summary>
        public void equipContents(Container container)
        {
            bool playEffect = false;
            // container.items is read by index each pass because the loop removes entries as it
            // goes.
            for (int c = 0; c < container.items.Length; c++)
            {
                if (container.items[c] != null)
                {
                    // An empty slot is looked for first, then canItemFit is checked; both must
                    // pass before the item is removed from the source.
                    if (inventory.getFirstEmptySlot(container.items[c], -1) != -1)
                    {
                        if (inventory.canItemFit(container.items[c], false))
                        {
                            equipItem(container.removeItem(c), -1, false, false, true, true, false, true, false);
                            // c is decremented so the index just emptied is examined again on the
                            // next pass.
                            c--;
                        } else
                        {
                            // The CAN'T FIT label is shown at most once per call, and only for
                            // controllable actors.
                            if (controllable)
                                if (!playEffect)
                                {
                                    UI.UIManager.I.addDamageNumber("CAN'T FIT", position, false, false, true);
                                    playEffect = true;
                                }
                    }
                    } else
                    {
                        // With no empty slot, the whole source container is dumped into every
                        // unlocked container item in the inventory, and this repeats for each
                        // later item still left in the source.
                        for (int cc = 0; cc < inventory.items.Length; cc++)
                        {
                            if (inventory.items[cc] != null)
                                if (inventory.items[cc].hasSpecialProperty(ItemType.specialProperty.container))
                                    if (!inventory.items[cc].hasSpecialProperty(ItemType.specialProperty.lockedContainer))
                                        if (inventory.items[cc].container != null)
                                        {
                                            inventory.items[cc].container.dumpContainerIntoMe(container);
                                        }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Unequips the given item from my inventory.
        /// Returns the item that was unequipped if it was found, otherwise returns null.
        /// 'slot' refers to which positional slot in my inventory to use.
        ///     0: 1st hand
        ///     1: 2nd hand
        ///     2: armor
        ///     3: accessory1
        ///     4: accessory2
        ///     5: other unlimited accessories.
        /// </summary>
        public Item unequipItem(int slot, int quantity = -1, bool makeSound = true, bool changingIDinsteadOfRemoving = false,
            bool cancelZoneActTimersAsNeeded = true)
        {
            Item item = null;
            // Indexes below zero or past the end return null without touching the inventory or the
            // shield bonus.
            if (inventory.items.Length <= slot || slot < 0) return null;
            if (inventory.items[slot] != null)
            {
                // quantity -1 is the default used for full removal. When a partial quantity leaves
                // part of the stack in the slot, the effect-removal block below is skipped.
                item = inventory.removeItem(slot, quantity);

                // An act timer tracking the item is unbound from this actor but stays in the zone.
                if (cancelZoneActTimersAsNeeded)
                    if (ZoneManager.I.z != null)
                        if (ZoneManager.I.z.getActTimerOfItem(item) != null)
                            ZoneManager.I.z.getActTimerOfItem(item).actorID = "";

                // Effects are removed only when the slot is now empty, so a partly removed stack
                // keeps granting its effects.
                if (inventory.items[slot] == null)
                {
                    // Actor types that cannot use items never received effects in equipItem, so
                    // there is nothing to remove.
                    if (!Data.actorTypes_array[this.actorTypeIDnum].canUseItemsOrWeapons) return item;

                    if (makeSound)
                        if (Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                            if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                SoundManager.I.playSound("sfx_heavyUnequip");

                    // Only weapons in hand slots had effects applied, so only they have them
                    // removed here: their own effects, then each contained item's
                    // effects_inWeapon. Removal is matched by sourceAVAffecter and actorValue.
                    if (slot == 0 || slot == 1)
                        if (Data.itemTypes_array[item.IDnum].itemCategory == ItemType.ItemCategory.weapon)
                        {
                            foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                                this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                            if (item.container != null)
                            {
                                foreach (Item item2 in item.container.getAllItems(false))
                                    foreach (ActorValueEffect avEff in Data.itemTypes_array[item2.IDnum].effects_inWeapon)
                                        this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                            }
                            // Taking a weapon out of hand clears charging timers and cancels
                            // charging or casting, as equipItem does, unless
                            // changingIDinsteadOfRemoving is set.
                            if (cancelZoneActTimersAsNeeded)
                                if (ZoneManager.I.z != null)
                                    if (!changingIDinsteadOfRemoving)
                                        if (ZoneManager.I.z.clearChargingActTimers(ID, false, true))
                                            cancelChargingAndCasting(true);
                        }

                    // Armor slot removal does not check broken. Removal is matched by source and
                    // actor value, so it works whether or not the effects were applied.
                    if (slot == 2)
                        if (Data.itemTypes_array[item.IDnum].itemCategory == ItemType.ItemCategory.armor ||
                        Data.itemTypes_array[item.IDnum].itemCategory == ItemType.ItemCategory.accessory)
                        {
                            foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                                this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                            if (item.container != null)
                            {
                                foreach (Item item2 in item.container.getAllItems(false))
                                {
                                    foreach (ActorValueEffect avEff in Data.itemTypes_array[item2.IDnum].effects_inArmor)
                                        this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                                }
                            }
                            if (makeSound)
                                if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                    if (Data.itemTypes[item.ID].itemCategory == ItemType.ItemCategory.armor)
                                        SoundManager.I.playSound("sfx_unequipArmor");
                        }

                    // If another accessory slot still holds the same ID, the method returns early
                    // so the remaining copy keeps its effects. This return also skips the shield
                    // bonus recalculation.
                    switch (slot)
                    {
                        case 3:
                        case 4:
                        case 5:
                            if (Data.itemTypes[item.ID].itemCategory == ItemType.ItemCategory.accessory)
                            {
                                if (slot == 3 && ((inventory.items[4] != null && inventory.items[4].ID == item.ID) ||
                                    (inventory.items[5] != null && inventory.items[5].ID == item.ID)))
                                    return item;
                                if (slot == 4 && ((inventory.items[3] != null && inventory.items[3].ID == item.ID) ||
                                    (inventory.items[5] != null && inventory.items[5].ID == item.ID)))
                                    return item;
                                if (slot == 5 && ((inventory.items[3] != null && inventory.items[3].ID == item.ID) ||
                                    (inventory.items[4] != null && inventory.items[4].ID == item.ID)))
                                    return item;
                                if (item.container != null)
                                {
                                    foreach (Item item2 in item.container.getAllItems(false))
                                    {
                                        foreach (ActorValueEffect avEff in Data.itemTypes[item2.ID].effects_inArmor)
                                            this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                                    }
                                }
                                if (makeSound)
                                    if (controllable && Game1.currentGameMode == Game1.GameMode.Game)
                                        SoundManager.I.playSound("sfx_cloth1");
                                // The accessory's own effects are removed after its contents'
                                // effects_inArmor, the reverse of the order used in equipItem.
                                foreach (ActorValueEffect avEff in Data.itemTypes[item.ID].effects)
                                    this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);

                            }
                            break;
                    }
                    // Mirrors the equipInAnySlot application in equipItem.
                    if (item.hasSpecialProperty(ItemType.specialProperty.equipInAnySlot))
                    {
                        foreach (ActorValueEffect avEff in Data.itemTypes_array[item.IDnum].effects)
                            this.removeAVEffect(avEff.sourceAVAffecter, true, avEff.actorValue);
                    }
                }

            }
            // Runs even when the slot was already empty, so a call on an empty slot still
            // refreshes the shield bonus.
            checkShieldBonus(0f);
            return item;
        }

        /// <summary>
        /// Finds the slot by the item's ID and removes item.quantity from it; act timers are
        /// cleared with the default setting.
        /// </summary>
        public Item unequipItem(Item item, bool makeSound = true, bool changingIDinsteadOfRemoving = false)
        {
            return unequipItem(inventory.getSlotOfItem(item.ID), item.quantity, makeSound, changingIDinsteadOfRemoving);
        }

        /// <summary>
        /// Unequips and re-equips every slot in place, so all item effects are removed and applied
        /// again against the current item states.
        /// </summary>
        public void requipGear(bool cancelZoneActTimersAsNeeded = true)
        {
            for (int c = 0; c < inventory.items.Length; c++)
            {
                // Sound is off for removal. Empty slots give null, which equipItem turns straight
                // back into null.
                Item item = unequipItem(c, -1, false, false, cancelZoneActTimersAsNeeded);
                // ignorePriorityContainers is true so each item returns to its own slot instead of
                // moving into a priority container. Sound is off here as well.
                equipItem(item, c, false, true, true, false, false, cancelZoneActTimersAsNeeded);
            }
        }

        /// <summary>
        /// Delegates to the inventory; see the exclusive category check in equipItem for how
        /// excludeSlot is used.
        /// </summary>
        public bool anyItemsOfEquipmentCategoryEquipped(bool checkHands, int excludeSlot, string exclusiveEquipmentCategory)
        {
            return inventory.anyItemsOfEquipmentCategoryEquipped(checkHands, excludeSlot, exclusiveEquipmentCategory);
        }

        /// <summary>
        /// Breaks the current weapon, or the other hand's weapon if none is in use (or both if bothWeapons is set),
        /// unless it has the 'unbreakable' special property. Returns whether a weapon breaks.
        /// </summary>
        /// <returns></returns>
        public bool breakWeapon(bool actuallyBreakIt = true, bool bothWeapons = false)
        {
            bool willBeBroken = false;
            int whichSlot = -1;
            // getWeapon reports through whichSlot which hand the current weapon came from.
            Item weapon = getWeapon(ref whichSlot, Element.none, false);
            Item weapon2;
            // The other hand is slot 1 only when the weapon came from slot 0. In every other case,
            // including whichSlot -1, slot 0 is checked.
            if (whichSlot == 0) weapon2 = inventory.getItem(1);
            else weapon2 = inventory.getItem(0);

            // equipped becomes true when the first item exists and is unbroken, even if it is not
            // a weapon. In that case the second hand is not tried unless bothWeapons is set.
            bool equipped = false;

            if (weapon != null && !weapon.broken)
            {
                equipped = true;
                if (weapon.isOfCategory(ItemType.ItemCategory.weapon))
                {
                    willBeBroken = !weapon.hasSpecialProperty(ItemType.specialProperty.unbreakable);
                    if (willBeBroken)
                        if (actuallyBreakIt)
                            weapon.broken = true;
                }
            }
            // With bothWeapons set, the second weapon's result replaces the first's in
            // willBeBroken. If the second hand holds no unbroken weapon, the first result stands.
            if (!equipped || bothWeapons)
                if (weapon2 != null && !weapon2.broken)

                    if (weapon2.isOfCategory(ItemType.ItemCategory.weapon))
                    {
                        // With actuallyBreakIt false the method only predicts the break and
                        // changes nothing.
                        willBeBroken = !weapon2.hasSpecialProperty(ItemType.specialProperty.unbreakable);
                        if (willBeBroken)
                            if (actuallyBreakIt)
                                weapon2.broken = true;
                    }
            checkShieldBonus(0f);
            return willBeBroken;
        }

        /// <summary>
        /// Breaks the unbroken armor in slot 2 and returns whether it could break; a dry run with
        /// actuallyBreakIt false returns the same result.
        /// </summary>
        public bool breakArmor(bool actuallyBreakIt = true)
        {
            bool willBeBroken = false;
            Item armor = inventory.getItem(2);
            if (armor == null) return false;
            // Only armor category items in slot 2 break. Accessories there, and armor that is
            // already broken, return false.
            if (armor.isOfCategory(ItemType.ItemCategory.armor))
            {
                if (!armor.broken)
                {
                    willBeBroken = true;
                    if (actuallyBreakIt)
                    {
                        // The armor is unequipped first so its effects are stripped while it still
                        // counts as unbroken.
                        unequipItem(2, -1, true);
                        armor.broken = true;
                        // When re-equipped, equipItem sees broken set and applies none of the
                        // armor's effects, while the item stays worn.
                        equipItem(armor, 2, false, false, true);
                    }
                }
            }
            return willBeBroken;
        }

        /// <summary>
        /// Drops the first droppable item from slot 5 onward.
        /// Returns whether such an item was found.
        /// If actuallyDropIt = false, doesn't remove the item from the inventory.
        /// </summary>
        public bool dropItem(bool actuallyDropIt = true)
        {
            // Scanning starts at slot 5, so hand, armor and the first two accessory slots are
            // never dropped.
            int c = 5;
            Item item = null;
            while (c < inventory.items.Length)
            {
                if (inventory.items[c] != null) {
                    Item invItem = inventory.getItem(c);
                    // Items that are containers, or marked disappearFromCorpse, are passed over.
                    if (invItem.container != null) { c++; continue; }
                    if (invItem.hasSpecialProperty(ItemType.specialProperty.disappearFromCorpse)) { c++; continue; }
                    if (invItem != null)
                    {
                        if (actuallyDropIt)
                        {
                            item = inventory.removeItem(c);
                            // The removed item is placed on this actor's tile; the zone's result
                            // is not checked.
                            ZoneManager.I.addItem(item, positionTC, false);
                        }
                        else item = inventory.getItem(c);
                        break;
                    }
                }
                c++;
            }
            if (item != null) return true;
            return false;
        }

        /// <summary>
        /// Removes the "gp" item and adds its raw quantity to the money total, without the per-unit
        /// value used for currency in equipItem. The gain is shown at the current actor's position,
        /// if there is one.
        /// </summary>
        private void stealGold()
        {
            Item item = inventory.removeItem("gp");
            if (item != null)
            {
                Game1.currentGameState.money += item.quantity;
                if (ZoneManager.I.getCurrentActor() != null)
                    UI.UIManager.I.addDamageNumber("+" + item.quantity.ToString() + "$", ZoneManager.I.getCurrentActor().position);
            }
        }

        /// <summary>
        /// Unequips every occupied slot, armor first, and returns the removed items without placing
        /// them anywhere.
        /// </summary>
        public List<Item> dropInventory()
        {
            List<Item> items = new List<Item>();
            // Slot 2 is removed before the loop. By the time the loop reaches it, the slot is
            // empty, so armor is added only once.
            if (inventory.items.Length > 2)
                if (inventory.items[2] != null)
                    items.Add(unequipItem(2, -1, true));
            for (int i = 0; i < inventory.items.Length; i++)
            {
                if (inventory.items[i] != null)
                    items.Add(unequipItem(i, -1, true));
            }
            return items;
        }

        /// <summary>
        /// Only recalculates the shield bonus; no item state is changed here.
        /// </summary>
        private void repairItems()
        {
            checkShieldBonus(0f);
        }

        /// <summary>
        /// Advances effects by daysPassed at the end of a day and drops effects whose magnitude is
        /// 0. Effects with a negative duration, or not counted in world days, are otherwise left
        /// alone.
        /// </summary>
        public void updateActiveEffects_endDay(float daysPassed = 1f)
        {
            for (int c = 0; c < activeEffects.Count; c++)
            {
                string avid = activeEffects[c].actorValue;
                // Zero-magnitude effects are removed whatever their duration. The c-- keeps the
                // loop from skipping the effect that moves into index c, and refreshAV recomputes
                // the affected value.
                if (activeEffects[c].magnitude == 0)
                {
                    activeEffects.RemoveAt(c);
                    c--;
                    refreshAV(avid);
                }
                else if (activeEffects[c].duration >= 0)
                {
                    // Only world-day durations that are not real-time count down here.
                    if (activeEffects[c].durationIsWorldtimeDays)
                        if (!activeEffects[c].durationIsInRealtime)
                        {
                            // For example, a duration of 2 with 1 day passed becomes 1, so the
                            // effect stays for one more day.
                            activeEffects[c].duration -= daysPassed;
                            // An effect is removed once its duration reaches zero or below. For
                            // example, 0.5 days with 1 day passed becomes -0.5 and is removed.
                            if (activeEffects[c].duration <= 0)
                            {
                                ActorValueEffect effectToRemove = activeEffects[c];
                                // Removal is by reference, after the Contains check, and the index
                                // step back mirrors the zero-magnitude branch.
                                if (activeEffects.Contains(effectToRemove)) activeEffects.Remove(effectToRemove);
                                c--;
                                refreshAV(avid);
                            }
                        }
                }
            }
        }
    }
}
