/*
 * Models one configurable effect that changes a named actor value on the actors it reaches, built
 * from three formulas: magnitude, duration and chance. An instance comes from a key/value
 * dictionary, from explicit arguments, by merging an overwrite onto an original, or by copying an
 * original with a new area of effect. execute passes each target to executeOnTileActor, which runs
 * the gating checks, rolls the chance, and calls calculateActorValueEffect for the final numbers
 * before applying them and queuing FX, damage numbers and combat start. Both execute methods write
 * the current and previous affecter, caster, target and hit flag into Globals. A later affecter
 * with requiresPreviousAVHit therefore depends on the order of calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public class ActorValueAffecter
    {
        /// <summary>
        /// Passed as the identifier of each ActorValueEffect built by calculateActorValueEffect.
        /// </summary>
        public String ID = "";
        /// <summary>
        /// Decides which targets are valid: executeOnTileActor rejects a target whose faction the
        /// AoE cannot select, and getPotentialFXDuration uses its range span.
        /// </summary>
        public AreaOfEffect aoe;
        /// <summary>
        /// The merge constructor takes this from the overwrite rather than the original, so each
        /// merged affecter keeps its own number.
        /// </summary>
        public int avAffecterNum = 0;
        /// <summary>
        /// Key into Data.avs. The names push, pushAt, push_rot, pull and push_safe are treated as
        /// movement, which invincible targets ignore whatever harmful says.
        /// </summary>
        public String actorValue = "";
        /// <summary>
        /// The dictionary constructor guarantees at least one entry (Element.none). The two
        /// argument constructors leave the list empty unless an element is given.
        /// </summary>
        public List<Element> element;
        public Formula magnitude;
        /// <summary>
        /// When the dictionary has no duration key the constructor sets the formula "-2". That is
        /// non-zero, so such effects still pass the duration check before being applied.
        /// </summary>
        public Formula duration;
        public bool durationIsWorldtimeDays = false;
        public bool durationIsInRealtime = false;
        /// <summary>
        /// Defaults to "100" when the dictionary omits it. The text "0", an empty text or null
        /// makes executeOnTileActor return before any roll.
        /// </summary>
        public Formula chance;
        /// <summary>
        /// Both copy constructors force this to false whatever the original held.
        /// </summary>
        public bool weaponAvAffecter = false;
        public bool weaponAvAffecter_useOffhand = false;
        public bool weaponAvAffecter_applyBuffs = true;
        public bool showWeaponAvAffecterFX = true;
        public bool addAsWeaponAvAffecter = true;
        /// <summary>
        /// In the merge constructor each listed element is removed once from the original's
        /// elements. Element.any clears them all before the overwrite's elements are appended.
        /// </summary>
        public List<Element> removeTheseElementsFromWeaponAvAffecter;
        public bool inheritAoEOfActionAddingMeAsWeaponAvAffecter = false;
        /// <summary>
        /// Gating formula: a result of 0 or less makes the affecter do nothing for that caster and
        /// target.
        /// </summary>
        public Formula fReq;
        public bool delayFurtherAvAffecters = true;
        public bool applyAsBuff = true;
        public bool harmful = true;
        public bool hideAllEffects = false;
        public bool visibleEvaluations = true;
        public bool visibleActEval = true;
        public bool visibleMiss = true;
        public String prefixIcon = "";
        /// <summary>
        /// When set, execute and executeOnTileActor still update the Globals bookkeeping but return
        /// false without applying anything.
        /// </summary>
        public bool forActEvalPurposesOnly = false;
        public bool stacksWithSelf = false;
        public bool useCasterAsOriginForDirectionalEffects = true;
        /// <summary>
        /// Forces a fresh roll even when the caller passes a shared chanceRandom into
        /// executeOnTileActor.
        /// </summary>
        public bool useSeparateChanceRoll = false;
        /// <summary>
        /// Reads Globals.previousAVAffecterHit, which holds the result recorded by the last
        /// affecter that reached the end of execute or executeOnTileActor.
        /// </summary>
        public bool requiresPreviousAVHit = false;
        /// <summary>
        /// -360 means unset. Any other value replaces the origin rotation before rotMod is added.
        /// </summary>
        public int rotOverride = -360;
        public int rotMod = 0;
        /// <summary>
        /// 0 disables the check. Otherwise a caster rank below this value makes every execution and
        /// magnitude query return nothing.
        /// </summary>
        public int rankRequired = 0;
        public bool affectIntangible = false;
        public bool applyElementToTile = true;
        public bool applyElementToWeaponInsteadOfActor = false;
        /// <summary>
        /// Skips both the wrong-sign nullifying and every element reaction in
        /// calculateActorValueEffect.
        /// </summary>
        public bool inflictsTrueDamage = false;
        /// <summary>
        /// The FX lists run in parallel sets of name, color and time, matched by index. A time of
        /// -1 keeps the running delay instead of setting a new one.
        /// </summary>
        public List<String> FXOnTarget;
        public List<String> FXOnTile;
        public List<String> FXOnHit;
        public List<String> FXOnMiss;
        public List<String> FXOnTargetColor;
        public List<String> FXOnTileColor;
        public List<String> FXOnHitColor;
        public List<String> FXOnMissColor;
        public List<Single> FXOnTargetTime;
        public List<Single> FXOnTileTime;
        public List<Single> FXOnHitTime;
        public List<Single> FXOnMissTime;

        /// <summary>
        /// Gives the affecter a fixed default AoE. It adds one element only when e is not
        /// Element.none, so the element list can be empty. All FX lists start empty.
        /// </summary>
        public ActorValueAffecter(String actorValue, String mag, String dur, String ch, Element e = Element.none) //creates first time
        {
            this.aoe = new AreaOfEffect(false, false, 0, 0, true, true, false, false, false, true, AoEShapeType.plus, 1); // The AOE type determines who the valid target entities are.
            this.actorValue = actorValue;
            this.magnitude = new Formula(mag);
            this.duration = new Formula(dur);
            this.chance = new Formula(ch);

            element = new List<Element>();
            removeTheseElementsFromWeaponAvAffecter = new List<Element>();
            if (e != Element.none) element.Add(e);

            FXOnHit = new List<String>();
            FXOnMiss = new List<String>();
            FXOnTarget = new List<String>();
            FXOnTile = new List<String>();
            FXOnHitColor = new List<String>();
            FXOnMissColor = new List<String>();
            FXOnTargetColor = new List<String>();
            FXOnTileColor = new List<String>();
            FXOnHitTime = new List<Single>();
            FXOnMissTime = new List<Single>();
            FXOnTargetTime = new List<Single>();
            FXOnTileTime = new List<Single>();
        }
        /// <summary>
        /// Same as the first constructor but uses the caller's AoE and always leaves the element
        /// list empty.
        /// </summary>
        public ActorValueAffecter(AreaOfEffect aoe, String actorValue, String mag, String dur, String ch)
        {
            this.aoe = aoe;

            this.actorValue = actorValue;
            this.magnitude = new Formula(mag);
            this.duration = new Formula(dur);
            this.chance = new Formula(ch);
            element = new List<Element>();
            removeTheseElementsFromWeaponAvAffecter = new List<Element>();
            FXOnHit = new List<String>();
            FXOnMiss = new List<String>();
            FXOnTarget = new List<String>();
            FXOnTile = new List<String>();
            FXOnHitColor = new List<String>();
            FXOnMissColor = new List<String>();
            FXOnTargetColor = new List<String>();
            FXOnTileColor = new List<String>();
            FXOnHitTime = new List<Single>();
            FXOnMissTime = new List<Single>();
            FXOnTargetTime = new List<Single>();
            FXOnTileTime = new List<Single>();
        }
        /// <summary>
        /// Builds the affecter from loaded data. The lists are created first so each one is
        /// non-null even when the dictionary has no entry for it.
        /// </summary>
        public ActorValueAffecter(Dictionary<String, String> v)
        {
            element = new List<Element>();
            removeTheseElementsFromWeaponAvAffecter = new List<Element>();
            FXOnHit = new List<String>();
            FXOnMiss = new List<String>();
            FXOnTarget = new List<String>();
            FXOnTile = new List<String>();
            FXOnHitColor = new List<String>();
            FXOnMissColor = new List<String>();
            FXOnTargetColor = new List<String>();
            FXOnTileColor = new List<String>();
            FXOnHitTime = new List<Single>();
            FXOnMissTime = new List<Single>();
            FXOnTargetTime = new List<Single>();
            FXOnTileTime = new List<Single>();

            // After loading, each color list is padded with "White" and each time list with -1
            // until it matches its FX name list. executeOnTileActor indexes these lists with the
            // same i as the names. For example, three FXOnHit names and one color gain two "White"
            // entries. Longer color or time lists are not trimmed.
            DataManager.createObjectFromDict(this, v);
            while (FXOnHit.Count > FXOnHitColor.Count) FXOnHitColor.Add("White");
            while (FXOnMiss.Count > FXOnMissColor.Count) FXOnMissColor.Add("White");
            while (FXOnTarget.Count > FXOnTargetColor.Count) FXOnTargetColor.Add("White");
            while (FXOnTile.Count > FXOnTileColor.Count) FXOnTileColor.Add("White");

            while (FXOnHit.Count > FXOnHitTime.Count) FXOnHitTime.Add(-1);
            while (FXOnMiss.Count > FXOnMissTime.Count) FXOnMissTime.Add(-1);
            while (FXOnTarget.Count > FXOnTargetTime.Count) FXOnTargetTime.Add(-1);
            while (FXOnTile.Count > FXOnTileTime.Count) FXOnTileTime.Add(-1);

            // The defaults apply only when the key is absent. An explicit empty chance text still
            // passes through.
            if (!v.ContainsKey("duration")) duration = new Formula("-2");
            if (!v.ContainsKey("chance")) chance = new Formula("100");
            // Keeps the element list non-empty so later element lookups always have at least one
            // entry.
            if (element.Count == 0) element.Add(Element.none);
        }

        /// <summary>
        /// Copies the original's values and lists into fresh objects, then layers the overwrite on
        /// top. Formulas are rebuilt from their text, so this instance never shares Formula objects
        /// or lists with the original, and appending the overwrite's entries leaves the original
        /// unchanged. The original's duration and chance must be non-null here, while its magnitude
        /// may be null. fReq is shared by reference.
        /// </summary>
        public ActorValueAffecter(ActorValueAffecter original, ActorValueAffecter overwrite) // this overwrites the original. The one being overwritten is the 'original'. Used heavily in equipment.
        {
            DataManager.clone(this, original);

            weaponAvAffecter = false;//shouldn't matter... weaponAvAffecters are never derived from other weaponAvAffecters. Same with any cloned avaffecters.
            showWeaponAvAffecterFX = overwrite.showWeaponAvAffecterFX; //it's safe for us to overwrite this since weaponAvAffecters don't derive from other weaponAvAffecters.

            actorValue = original.actorValue;
            if (original.magnitude != null) magnitude = new Formula(original.magnitude.ToString());
            duration = new Formula(original.duration.ToString());
            chance = new Formula(original.chance.ToString());
            harmful = original.harmful;
            visibleEvaluations = original.visibleEvaluations;
            visibleActEval = original.visibleActEval;
            visibleMiss = original.visibleMiss;
            useCasterAsOriginForDirectionalEffects = original.useCasterAsOriginForDirectionalEffects;
            applyElementToTile = original.applyElementToTile;
            applyElementToWeaponInsteadOfActor = original.applyElementToWeaponInsteadOfActor;

            element = new List<Element>(original.element);
            rankRequired = original.rankRequired;
            fReq = original.fReq;

            avAffecterNum = overwrite.avAffecterNum; //do NOT use the original's reference number. Otherwise, they will all display together.
            
            FXOnHit = new List<String>(original.FXOnHit);
            FXOnMiss = new List<String>(original.FXOnMiss);
            FXOnTarget = new List<String>(original.FXOnTarget);
            FXOnTile = new List<String>(original.FXOnTile);
            FXOnHitColor = new List<String>(original.FXOnHitColor);
            FXOnMissColor = new List<String>(original.FXOnMissColor);
            FXOnTargetColor = new List<String>(original.FXOnTargetColor);
            FXOnTileColor = new List<String>(original.FXOnTileColor);

            FXOnHitTime = new List<Single>(original.FXOnHitTime);
            FXOnMissTime = new List<Single>(original.FXOnMissTime);
            FXOnTargetTime = new List<Single>(original.FXOnTargetTime);
            FXOnTileTime = new List<Single>(original.FXOnTileTime);

            // From here the overwrite takes priority. The AoE, actor value and formulas are
            // replaced only when the overwrite supplies them. The flags below are taken
            // unconditionally.
            if (overwrite.aoe == null) aoe = original.aoe;
            else aoe = overwrite.aoe;
            if (!String.IsNullOrEmpty(overwrite.actorValue)) actorValue = overwrite.actorValue;
            if (overwrite.magnitude != null) magnitude = new Formula(overwrite.magnitude.ToString());
            if (overwrite.duration != null) duration = new Formula(overwrite.duration.ToString());
            if (overwrite.chance != null) chance = new Formula(overwrite.chance.ToString());
            harmful = overwrite.harmful;
            visibleEvaluations = overwrite.visibleEvaluations;
            visibleActEval = overwrite.visibleActEval;
            visibleMiss = overwrite.visibleMiss;
            useCasterAsOriginForDirectionalEffects = overwrite.useCasterAsOriginForDirectionalEffects;
            useSeparateChanceRoll = overwrite.useSeparateChanceRoll;
            delayFurtherAvAffecters = overwrite.delayFurtherAvAffecters;
            // rankRequired is replaced only by a positive value: original 2 with overwrite 0 stays
            // 2, and with overwrite 1 becomes 1.
            if (overwrite.rankRequired > 0) rankRequired = overwrite.rankRequired;
            // Taken even when null, so an overwrite without a requirement removes the original's.
            fReq = overwrite.fReq;

            foreach (Element e in overwrite.removeTheseElementsFromWeaponAvAffecter) element.Remove(e); //needed for removing "Fire" enchantments from a fire phys node, for example
            if (overwrite.removeTheseElementsFromWeaponAvAffecter.Contains(Element.any)) element.Clear();
            // Example: original [fire, physical] with removals [fire] and overwrite elements [ice]
            // gives [physical, ice]. If Element.any is among the removals, the result is [ice].
            element.AddRange(overwrite.element);

            // Uses the flag copied from the overwrite above. When it is false, the original's FX,
            // colors and times are dropped and only the overwrite's remain.
            if (!showWeaponAvAffecterFX)
            {
                FXOnHit.Clear();
                FXOnMiss.Clear();
                FXOnTarget.Clear();
                FXOnTile.Clear();
                FXOnHitColor.Clear();
                FXOnMissColor.Clear();
                FXOnTargetColor.Clear();
                FXOnTileColor.Clear();

                FXOnHitTime.Clear();
                FXOnMissTime.Clear();
                FXOnTargetTime.Clear();
                FXOnTileTime.Clear();
            }

            // When the original's FX are kept, the overwrite's entries come after them, so the
            // original's play first.
            FXOnHit.AddRange(overwrite.FXOnHit);
            FXOnMiss.AddRange(overwrite.FXOnMiss);
            FXOnTarget.AddRange(overwrite.FXOnTarget);
            FXOnTile.AddRange(overwrite.FXOnTile);
            FXOnHitColor.AddRange(overwrite.FXOnHitColor);
            FXOnMissColor.AddRange(overwrite.FXOnMissColor);
            FXOnTargetColor.AddRange(overwrite.FXOnTargetColor);
            FXOnTileColor.AddRange(overwrite.FXOnTileColor);

            FXOnHitTime.AddRange(overwrite.FXOnHitTime);
            FXOnMissTime.AddRange(overwrite.FXOnMissTime);
            FXOnTargetTime.AddRange(overwrite.FXOnTargetTime);
            FXOnTileTime.AddRange(overwrite.FXOnTileTime);
        }

        /// <summary>
        /// Performs the same copy of the original's values and lists as the merge constructor,
        /// without an overwrite, then swaps in the given AoE. avAffecterNum and the fields not
        /// listed here keep whatever the clone gave them.
        /// </summary>
        public ActorValueAffecter(ActorValueAffecter original, AreaOfEffect newAoE) // this copies the original with a new AoE. It's for weapon AvAffecter tile FXs.
        {
            DataManager.clone(this, original);
            weaponAvAffecter = false;//shouldn't matter... weaponAvAffecters are never derived from other weaponAvAffecters. Same with any cloned avaffecters.

            actorValue = original.actorValue;
            if (original.magnitude != null) magnitude = new Formula(original.magnitude.ToString());
            duration = new Formula(original.duration.ToString());
            chance = new Formula(original.chance.ToString());
            harmful = original.harmful;
            visibleEvaluations = original.visibleEvaluations;
            useCasterAsOriginForDirectionalEffects = original.useCasterAsOriginForDirectionalEffects;
            applyElementToTile = original.applyElementToTile;
            applyElementToWeaponInsteadOfActor = original.applyElementToWeaponInsteadOfActor;

            element = new List<Element>(original.element);
            rankRequired = original.rankRequired;
            fReq = original.fReq;

            FXOnHit = new List<String>(original.FXOnHit);
            FXOnMiss = new List<String>(original.FXOnMiss);
            FXOnTarget = new List<String>(original.FXOnTarget);
            FXOnTile = new List<String>(original.FXOnTile);
            FXOnHitColor = new List<String>(original.FXOnHitColor);
            FXOnMissColor = new List<String>(original.FXOnMissColor);
            FXOnTargetColor = new List<String>(original.FXOnTargetColor);
            FXOnTileColor = new List<String>(original.FXOnTileColor);

            FXOnHitTime = new List<Single>(original.FXOnHitTime);
            FXOnMissTime = new List<Single>(original.FXOnMissTime);
            FXOnTargetTime = new List<Single>(original.FXOnTargetTime);
            FXOnTileTime = new List<Single>(original.FXOnTileTime);

            aoe = newAoE;
        }

        /// <summary>
        /// Reads FX entries keyed vName, then vName1, vName2 and so on, stopping at the first
        /// missing number. Each color comes from vName + "Color" (+ number), or is an empty color
        /// string when that key is absent. Example: keys FXOnHit, FXOnHit1 and FXOnHitColor1 give
        /// two names with colors "" and the FXOnHitColor1 value. An FXOnHit3 key is never read when
        /// FXOnHit2 is missing.
        /// </summary>
        private void loadFX(ref List<String> l, ref List<String> lColor, String vName, Dictionary<String, String> v)
        {
            int i = 1;
            String fxName = vName;
            String fxColor = vName + "Color";
            if (v.ContainsKey(fxName))
            {
                if (v.ContainsKey(fxColor))
                {
                    l.Add(v[fxName]);
                    lColor.Add(v[fxColor]);
                }
                else
                {
                    l.Add(v[fxName]);
                    lColor.Add("");
                }
            }
            fxName += i.ToString();
            fxColor += i.ToString();

            while (v.ContainsKey(fxName))
            {
                if (v.ContainsKey(fxColor))
                {
                    l.Add(v[fxName]);
                    lColor.Add(v[fxColor]);
                }
                else
                {
                    l.Add(v[fxName]);
                    lColor.Add("");
                }
                i++;
                fxName = vName + i.ToString();
                fxColor = vName + "Color" + i.ToString();
            }
        }

        /// <summary>
        /// Runs the affecter on every target in the list and returns true if any target was hit. A
        /// null list or forActEvalPurposesOnly returns false before Globals.previousAVAffecterHit
        /// is written. An empty list records false.
        /// </summary>
        public bool execute(Actor caster = null, List<Actor> targets = null, bool applyVisuals = true, float delayFX = 0f, int rank = 0)
        {
            bool avHit = false;

            if (caster != null) Globals.previousAvAffecterCaster = caster.ID;

            if (targets != null && targets.Count > 0)
            {
                Globals.previousAvAffecterTarget = targets[0].ID; //we don't necessarily want the full list because this data is value-copied between affecters
            }

            // Each per-target call repeats this bookkeeping, so after the loop the Globals fields
            // name the last target processed.
            Globals.previousAvAffecter = Globals.currentAvAffecter;
            Globals.currentAvAffecter = this;

            if (forActEvalPurposesOnly || targets == null)
            {
                return false;
            }

            // Between targets, each executeOnTileActor call that runs to its end records its own
            // hit flag. A following target with requiresPreviousAVHit sees that flag before the
            // aggregate is written below.
            foreach (Actor targetActor in targets)
            {
                if (executeOnTileActor(caster, targetActor, applyVisuals, delayFX, rank))
                {
                    avHit = true;
                }
            }

            Globals.previousAVAffecterHit = avHit;
            return avHit;
        }

        /// <summary>
        /// Handles one target. The gating checks come first, then the origin rotation, the target
        /// FX, the chance and AoE checks, the roll, and finally the hit or miss handling. rank is a
        /// float here, while execute passes an int. targetTC and origin reach only the fReq and
        /// chance formulas and the applied effect. chanceRandom of -1 means roll here.
        /// </summary>
        public bool executeOnTileActor(Actor caster = null, Actor target = null, bool applyVisuals = true, float delayFX = 0f, float rank = 0, TileCoord targetTC = null, TileCoord origin = null, float chanceRandom = -1, float originRot = -360)
        {
            bool avHit = false;
            
            if (caster != null) Globals.previousAvAffecterCaster = caster.ID;
            if (target != null) Globals.previousAvAffecterTarget = target.ID;

            Globals.previousAvAffecter = Globals.currentAvAffecter;
            Globals.currentAvAffecter = this;

            // Every early return before the final assignment leaves Globals.previousAVAffecterHit
            // unchanged from the previous affecter.
            if (rankRequired > 0 && rank < rankRequired) //Is the caster efficient enough?
            {
                return false;
            }

            bool aVal_isMovement = (actorValue == "push" || actorValue == "pushAt" || actorValue == "push_rot" || actorValue == "pull" || actorValue == "push_safe");

            if (forActEvalPurposesOnly || target == null)
            {
                return false;
            }
            else if (aVal_isMovement && target.isInvincible())
            {
                return false;
            }
            else if (target.intangible && !affectIntangible)
            {
                return false;
            }
            else if (requiresPreviousAVHit && !Globals.previousAVAffecterHit)
            {
                return false;
            }
            else if (target.isInvincible() && harmful)
            {
                return false;
            }
            // This check sees targetTC and origin. calculateActorValueEffect checks fReq again
            // later without them.
            if (fReq != null) if (fReq.calculate(caster, target, rank, false, 0, targetTC, origin) <= 0) return false; //because we need to pass in the targeted TC

            // Caster facing replaces the passed rotation when enabled. A set rotOverride then
            // wins, and rotMod is added with wrap at 360. Example: facing 270 with rotMod 180
            // gives 450 % 360 = 90. If nothing sets it, originRot stays -360, the no-direction
            // value. This value is used only when an origin tile is passed in.
            if (useCasterAsOriginForDirectionalEffects)
                if(caster!=null)
                    originRot = caster.facingRot;
            if (rotOverride != -360)
                originRot = rotOverride;
            if (originRot != -360)
                originRot = (originRot + rotMod) % 360;
            
            if (applyVisuals)
            {
                // FX are chained: a time entry other than -1 sets the start delay outright, and
                // each queued FX pushes the delay forward by its duration. Example: start 0, FX A
                // lasts 0.5, FX B has time -1, so B starts at 0.5. If B's time is 0.2, B starts at
                // 0.2. These FX are queued before the chance check, so they play on misses too.
                int i = 0;
                foreach (String fx in FXOnTarget)//visual FX on target
                {
                    if (FXOnTargetTime.Count > i) if (FXOnTargetTime[i] != -1) delayFX = FXOnTargetTime[i];

                    if (caster != null) Camera.addFXtoQueue(fx, FXOnTargetColor[i], ZoneManager.I.adjForHeight(target.position),
                        ZoneManager.I.adjForHeight(caster.position), caster.facingRot, 0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);
                    else Camera.addFXtoQueue(fx, FXOnTargetColor[i], ZoneManager.I.adjForHeight(target.position),
                        0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);

                    if (caster != null)
                    {
                        delayFX += Data.getFXDuration(fx, true, caster.positionTC, target.positionTC);
                    }
                    else
                        delayFX += Data.getFXDuration(fx, true);

                    i++;
                }

            }

            // Only the formula text is compared, so a formula that merely evaluates to 0 still
            // goes on to the roll.
            if (chance == null || chance.formulaString == "0" || chance.formulaString == "")//no chance to hit
            {
                return false;
            }

            // The AoE must select actors. A target of a different faction needs canSelectEnemies
            // and one of the same faction needs canSelectAllies. Example: AoE faction 1, target
            // faction 2, canSelectEnemies false means rejected.
            if (!(aoe.canSelectActors && (aoe.canSelectAllies || aoe.faction != target.faction) && (aoe.canSelectEnemies || aoe.faction == target.faction)))//your AoE can't select people like this target!
            {
                return false;
            }

            // A caller-supplied roll lets several affecters be judged against the same number. -1
            // or useSeparateChanceRoll makes this affecter roll its own.
            float chanceRand = chanceRandom;

            if(chanceRandom== -1 || useSeparateChanceRoll)
                chanceRand = Data.rollRandomChance(false);

            float chanceActual = chance.calculate(caster, target, rank,false,0,targetTC, origin);

            // The tile passed as the effect's origin when no origin is given: the caster's tile if
            // there is a caster, otherwise the target's own tile.
            TileCoord TCForChanceToHit = target.positionTC;
            if (caster != null)
                TCForChanceToHit = caster.positionTC;

            // A hit needs the roll to be at or below the computed chance. With chance 75, a roll
            // of 60 hits and a roll of 80 misses.
            if (chanceRand <= chanceActual)//success
            {
                avHit = true;

                // Hit FX are skipped for invincible targets. Unlike the target FX they do not
                // advance delayFX, so each starts at the current delay unless its time entry sets
                // one.
                if (applyVisuals && !target.isInvincible())
                {
                    //on-hit visual FX
                    int i = 0;
                    foreach (String fx in FXOnHit)
                    {
                        if (FXOnHitTime.Count > i) if (FXOnHitTime[i] != -1) delayFX = FXOnHitTime[i];

                        if (caster != null) Camera.addFXtoQueue(fx, FXOnHitColor[i], ZoneManager.I.adjForHeight(target.position),
                            ZoneManager.I.adjForHeight(caster.position), caster.facingRot, 0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);
                        else Camera.addFXtoQueue(fx, FXOnHitColor[i], ZoneManager.I.adjForHeight(target.position),
                            0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);

                        i++;
                    }
                }

                float reactionAiRatingMod = 0;

                ActorValueEffect av = calculateActorValueEffect(caster, target, rank, ref reactionAiRatingMod);

                // calculateActorValueEffect returns null when the rank or fReq check fails. This
                // return skips recording the hit in Globals.
                if (av == null)//something went wrong...bad data or avaffecter, etc. OR the avValueAffecter's ranked efficency is above the caster's. Try again with a lower ranked affecter.
                {
                    return false;
                }

                // The effect's actor value must be a key of Data.avs here, unlike in
                // calculateActorValueEffect, which tolerates a missing key.
                ActorValue avActual = Data.avs[av.actorValue];

                // Element reactions run on every hit before the value change is applied, even when
                // the computed magnitude or duration is zero.
                if (!applyElementToWeaponInsteadOfActor)
                    target.react(element, actorValue, caster, harmful);
                else
                {
                    // The weapon route reacts one element at a time at the target's tile, instead
                    // of passing the whole list to the actor.
                    foreach (Element ele in element)
                        target.getWeapon(Element.none,false).react(ele, target.positionTC.X, target.positionTC.Y, true, target.ID);//this lets us apply effects like oil AFTER we tint the weapon blue
                }

                // Nothing is applied unless there is a magnitude (or formulaMod) and a non-zero
                // duration. Duration is floored first, so a computed 0.5 becomes 0 and skips this
                // block.
                if ((av.magnitude != 0 || av.formulaMod != null) && av.duration != 0)
                {
                    if (origin != null)
                    {
                        // originRot from the rotation step is used only on this branch. Without an
                        // origin, the caster's facing or -360 is passed directly.
                        target.applyAVEffect(av, origin, originRot);//with 'origin' specified
                    }
                    else
                    {
                        if (useCasterAsOriginForDirectionalEffects && caster != null) target.applyAVEffect(av, TCForChanceToHit, caster.facingRot);//without 'origin' specified,which is almost all effects since they originate from somewhere
                        else target.applyAVEffect(av, TCForChanceToHit, -360);//undirectional effects or ones for which the rotation has already been left unspecified
                    }
                    // Incapacitated targets get no damage number, palette change, hitlag or damage
                    // FX from this hit.
                    if (!target.incapacitated)
                    {
                        // A number is shown when evaluations are visible and the actor value shows
                        // numbers. It is hidden only when the value is HP, the affecter is harmful
                        // and the target's negate value is above zero.
                        if ((visibleEvaluations && Data.avs[actorValue].showDamageNumbers && (avActual.IDnum != Data.avIndex_HP || !harmful || target.getActorValue(Data.avIndex_negate,true) <= 0)))
                        {
                            Vector2 amtPosition = target.position;
                            // Mounted targets get their number drawn 0.6 higher, since negative Y
                            // is up here.
                            if (target.mountedOn != "")
                                amtPosition += new Vector2(0, -0.6f);

                            Tactics.UI.UIManager.I.addDamageNumber(actorValue, "", null, Data.getElementBGsHashSet(element), av.magnitude, amtPosition, av.critical, false, true);
                        }
                        // Damage branch: the magnitude's sign matches the value's harmful sign.
                        // For HP with harmfulMagnitude -1, a magnitude of -12 takes this branch.
                        if (Math.Sign(av.magnitude) == avActual.harmfulMagnitude && harmful)//we're damaging the target instead of healing/buffing it
                        {
                            // Read after applyAVEffect, so it is true when this hit left the
                            // target's HP at or below zero.
                            bool olHp = target.getActorValue(Data.avIndex_HP, true) <= 0;
                            if (!av.hideAllEffects)
                            {
                                // The damage animation plays only if the value defines one, the
                                // target is not drowning and its current animation can be
                                // interrupted by damage.
                                if (avActual.animationOnHarmful != "") if (target.getActorValue(Data.avIndex_drowning, true) <= 0) if (Data.animations[target.animator.animationName].interruptibleByDamage) target.animator.Animate(target.getAnim(avActual.animationOnHarmful), 1f, 0, true, false);
                            }

                            target.setPaletteOverride(avActual.onHitPaletteOverride, avActual.onHitPaletteOverrideDuration);

                            // Hitlag fires for magnitude 15 or more or when the target's HP is at
                            // or below zero. The lag is capped at 0.05 and forced to 0.05 in the
                            // HP case, and the shake lasts half the lag, capped at 0.025. These
                            // settings are written onto the shared hitlagFX definition before it
                            // is queued.
                            if (Globals.IntenseVisualEffectsEnabled)
                            {
                                if (((av.magnitude >= 15 || olHp) ))
                                {
                                    float lagDur = Math.Min(0.05f, -av.magnitude * 0.0022f);
                                    if (olHp)
                                    {
                                        lagDur = 0.05f;
                                    }
                                    Data.FXs["hitlagFX"].timeSpeedModDuration = lagDur;
                                    Data.FXs["hitlagFX"].shake.duration = Math.Min(0.025f, lagDur / 2);
                                    Data.FXs["hitlagFX"].shake.magnitude = 0;
                                    Data.FXs["hitlagFX"].shake.magnitude = 1;
                                    Camera.addFXtoQueue("hitlagFX", target.position, "White");
                                }
                            }

                            bool rtMode = Game1.currentGameState.isItRealtimeMode();
                            // Turn-based mode gives the target a 0.4 busy timer. Realtime mode
                            // leaves it alone.
                            if (!rtMode) target.state.busyTimer = 0.4f; //applies a 'cooldown' to turn-based enemies
                            if (av.actorValue == "HP")
                            {
                                //physical damage on hit. Includes non-elemental.
                                if (!olHp)
                                {
                                    // A physical hit uses the actor type's physical damage FX. Any
                                    // other hit, or a physical one whose physical list is empty,
                                    // falls through to the other list.
                                    if (element.Contains(Element.physical) && Data.actorTypes_array[target.actorTypeIDnum].fxOnPhysicalHPDmg.Count > 0)
                                    {
                                        foreach (String fx in Data.actorTypes_array[target.actorTypeIDnum].fxOnPhysicalHPDmg)
                                            Camera.addFXtoQueue(fx, target.position, "White");
                                    }
                                    else if (Data.actorTypes_array[target.actorTypeIDnum].fxOnOtherHPDmg.Count > 0)
                                    {
                                        foreach (String fx in Data.actorTypes_array[target.actorTypeIDnum].fxOnOtherHPDmg)//magic damage
                                            Camera.addFXtoQueue(fx, target.position, "White");
                                    }
                                }
                            }
                        }
                        else if (Math.Sign(av.magnitude) == -avActual.harmfulMagnitude && !harmful)
                        {
                            target.setPaletteOverride(avActual.onHitPaletteOverride_harmless, avActual.onHitPaletteOverrideDuration_harmless);
                        }
                    }
                }

                //Units that engage with sufferable damage or harmful shenanigans will be 'activated' and will proceed into combat.
                if (!ZoneManager.I.combatMode)
                {
                    if ((av.magnitude != 0 || av.formulaMod != null) && av.duration != 0)
                    {
                        if (harmful) target.initiateCombat(caster);
                        else if (!harmful && Math.Sign(av.magnitude) == avActual.harmfulMagnitude)
                        {
                            foreach (ElementReaction er in target.getAllReactionsToElement(element, av.actorValue))
                                if (er.healMultiplier < 0)//reversed damage to healing
                                {
                                    target.initiateCombat(caster);
                                    break;
                                }
                        }
                    }
                }
                
            }
            else //miss!
            {
                // All miss handling, including combat start, sits inside this check. With
                // applyVisuals false, or an invisible target, a miss does nothing further.
                if (applyVisuals && target.getActorValue(Data.avIndex_invisible, true) <= 0)
                {
                    //miss FX
                    if (target == null) return false; //no target...animations don't support untargeted, though physically can

                    int i = 0;
                    // Miss FX follow the same timing rule as hit FX and do not advance delayFX.
                    foreach (String fx in FXOnMiss)
                    {
                        if (FXOnMissTime.Count > i) if (FXOnMissTime[i] != -1) delayFX = FXOnMissTime[i];

                        if (caster != null) Camera.addFXtoQueue(fx, FXOnMissColor[i], ZoneManager.I.adjForHeight(target.position),
                            ZoneManager.I.adjForHeight(caster.position), caster.facingRot, 0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);
                        else Camera.addFXtoQueue(fx, FXOnMissColor[i], ZoneManager.I.adjForHeight(target.position),
                            0f, 1, Vector2.Zero, Vector2.Zero, 1, delayFX, 0, 0, 0, 0, 0, 1, 1, target.ID);

                        i++;
                    }


                    //Handle blocking, dodging, etc.
                    bool fullMiss = true;
                    // Blocking applies only to harmful physical or ranged hits on humanoids that
                    // have a block animation. Shields in slots 0 and 1 give their PhysEva
                    // magnitude, with slot 1 replacing slot 0's bonus, plus skill_Shield times 5.
                    if (harmful && (element.Contains(Element.physical) || element.Contains(Element.ranged)))
                    {
                        if (Data.actorTypes_array[target.actorTypeIDnum].humanoid && target.getAnim("block") != "")
                        {
                            float shieldDodgeBonus = 0;
                            int itmI = 0;
                            bool hasShield=false;

                            Item i1 = target.inventory.getItem(0);
                            if (i1 != null)
                                if (Data.itemTypes_array[i1.IDnum].element == Element.shield)
                                {
                                    hasShield = true;
                                    if (Data.itemTypes_array[i1.IDnum].getAVEffect("PhysEva") != null)
                                        if (Data.itemTypes_array[i1.IDnum].getAVEffect("PhysEva") != null)
                                        {
                                            itmI = 0;
                                            shieldDodgeBonus = Data.itemTypes_array[i1.IDnum].getAVEffect("PhysEva").magnitude;
                                        }
                                }
                            Item i2 = target.inventory.getItem(1);
                            if (i2 != null)
                                if (Data.itemTypes_array[i2.IDnum].element == Element.shield)
                                {
                                    hasShield = true;
                                    if (Data.itemTypes_array[i2.IDnum].getAVEffect("PhysEva") != null)
                                        if (Data.itemTypes_array[i2.IDnum].getAVEffect("PhysEva") != null)
                                        {
                                            itmI = 1;
                                            shieldDodgeBonus = Data.itemTypes_array[i2.IDnum].getAVEffect("PhysEva").magnitude;
                                        }
                                }

                            if (hasShield)
                                shieldDodgeBonus += target.getActorValue("skill_Shield", true) * 5;

                            // Example: chance 60, roll 70, shield PhysEva 10 and skill 1 gives a
                            // bonus of 15. 70 - 15 = 55 is below 60, so the hit is blocked. A roll
                            // of 80 gives 65, so it is dodged.
                            if (chanceRand - shieldDodgeBonus < chanceActual) fullMiss = false;

                            if(fullMiss) target.react(Element.dodged, "", caster);
                            else target.react(Element.blocked, "", caster);

                            if (visibleMiss)
                                if (!fullMiss)
                                {
                                    // The block animation name gets the slot index appended, so
                                    // the animation depends on which hand holds the shield.
                                    // Weapons stay unsheathed for at least the block animation's
                                    // duration.
                                    target.animator.Animate(target.getAnim("block") + itmI, 1f, 0, true, true);
                                    target.keepWeaponsUnsheathedTimer = Math.Max(target.keepWeaponsUnsheathedTimer, Data.animations[target.getAnim("block")].duration);
                                    Camera.addFXtoQueue("hitDust_shield", "White", target.position, (Vector2?)null, 0f, 0, 1, Vector2.Zero, Vector2.Zero, 1, 0, 0, 0, 0, 0, 0, 1, 1, "");
                                }
                        }
                        // Dodge plays for full misses of harmful physical or ranged hits,
                        // including on non-humanoids, where fullMiss stays true.
                        if (visibleMiss)
                            if (fullMiss) target.animator.Animate(target.getAnim("dodge"), 1f, 0, true, true);
                    }

                    //display miss text
                    if (Data.avs.ContainsKey(actorValue) && Data.avs[actorValue].showDamageNumbers && visibleEvaluations && visibleMiss && !target.incapacitated)//this will handle the Blocked! or Dodged! part...
                    {
                        if(fullMiss)
                            Tactics.UI.UIManager.I.addDamageNumber("Miss!", target.position, false, true, false, -1);
                        else
                            Tactics.UI.UIManager.I.addDamageNumber("Blocked!", target.position, false, true, false, -1);
                    }

                    //they engage the target
                    if (!ZoneManager.I.combatMode)
                        if (caster != null)
                            if (harmful && !target.isInvincible())
                                target.initiateCombat(caster);
                }
            }

            // After a hit, the next action waits at least twice the final running FX delay.
            // Example: delayFX 0.6 means at least 1.2.
            if (avHit) ZoneManager.I.delayUntilNextAction = Math.Max(ZoneManager.I.delayUntilNextAction, delayFX*2);

            // Recorded for the next affecter that has requiresPreviousAVHit.
            Globals.previousAVAffecterHit = avHit;

            return avHit;
        }

        /// <summary>
        /// Builds the effect to apply, or null when the rank or fReq check fails. The magnitude is
        /// 0 when the actor value is unknown, does not affect actors, or has no formula. Otherwise
        /// it is computed with rounding when decimals are not allowed. reactionAiRatingMod is
        /// increased by every element reaction considered.
        /// </summary>
        public ActorValueEffect calculateActorValueEffect(Actor caster, Actor target, float rank, ref float reactionAiRatingMod)
        {
            if (rankRequired > 0 && rank < rankRequired) //Is the caster efficient enough?
            {
                return null;
            }
            if (fReq != null) if (fReq.calculate(caster, target, rank, false) <= 0) return null;

            bool special = false;
            float magActual = 0;
            float durActual = duration.calculate(caster, target, rank, true);//certain things like HP changes aren't based off duration
            ActorValue avActual = null;
            if (Data.avs.ContainsKey(actorValue))
                avActual = Data.avs[actorValue];
            if (avActual == null || !avActual.affectsActors)
            {
                magActual = 0;
            }
            else
            {
                if (magnitude == null) magActual = 0;
                else
                {
                    magActual = magnitude.calculate(caster, target, rank, !avActual.allowDecimalValues);
                    
                    // Example: for HP (harmfulMagnitude -1), a harmful formula giving +5 is set to
                    // 0, so damage cannot turn into healing.
                    if (!inflictsTrueDamage) if (harmful && avActual.harmfulMagnitude != Math.Sign(magActual) && avActual.harmfulMagnitude != 0) magActual = 0;//can nullify damage/healing if formula comes to the wrong sign
                }
            }

            // avActual is non-null inside this block, because a non-zero magnitude needs it.
            // Reactions are skipped entirely for zero magnitude, including those that would change
            // duration.
            if (magActual != 0)
            {
                if (!inflictsTrueDamage)
                {
                    foreach (ElementReaction react in target.getAllReactionsToElement(element, actorValue))//damage and healing numbers modified here
                    {
                        // The sign is checked again for each reaction, so an earlier reaction that
                        // flips the sign changes which multiplier the later ones use.
                        bool useDamageMultiplier = false;
                        if (Math.Sign(magActual) == avActual.harmfulMagnitude)
                            useDamageMultiplier = true;

                        // Values flagged to let reactions change duration scale the duration and
                        // leave the magnitude alone. Only the damage path clamps the duration at
                        // 0.
                        if (avActual.elementReactionModifiesDuration)
                        {
                            if (!useDamageMultiplier)
                            {
                                durActual *= react.healMultiplier;
                                if (react.healMod != null) durActual += react.healMod.calculate(caster, target, rank, true);
                            }
                            else
                            {
                                durActual *= react.damageMultiplier;
                                if (react.damageMod != null) durActual = Math.Max(0, durActual + react.damageMod.calculate(caster, target, rank, true));
                            }
                        }
                        else
                        {
                            if (!useDamageMultiplier)
                            {
                                magActual *= react.healMultiplier;
                                if (react.healMod != null) magActual += react.healMod.calculate(caster, target, rank, true);

                            }
                            else
                            {
                                magActual *= react.damageMultiplier;
                                if (react.damageMod != null) magActual += react.damageMod.calculate(caster, target, rank, true);

                            }
                        }

                        float reactRat = react.aiRatingMod;
                        reactionAiRatingMod += reactRat;
                    }
                }
                // Multihit reduction applies to HP damage when the target was already damaged in
                // the same act timer. Example: -20 damage with lastHPDamageTaken_timer 2 and
                // multihitDefense 50 gives -20 + 1 = -19. Min(-1, ...) keeps at least 1 damage, so
                // -3 with a large offset becomes -1.
                if (target.showHPTimer > 0) //multihit penalty
                {
                    if (magActual < 0)
                        if (avActual.ID == "HP")
                            if (target.lastHPDamageTaken_actTimerNumber == (int)Game1.currentGameState.getGlobalVar("actTimerNumber"))
                            {
                                float multihitDefenseAV = target.getActorValue("multihitDefense", true);
                                if (multihitDefenseAV > 0)
                                    magActual = Math.Min(-1, magActual + target.lastHPDamageTaken_timer * (multihitDefenseAV / 100));
                            }
                }
            }

            // Floor rounds toward negative infinity, so a damage of -2.5 becomes -3. Duration is
            // always floored: 2.9 becomes 2.
            if (avActual == null || !avActual.allowDecimalValues) magActual = (float)Math.Floor(magActual);
            durActual = (float)Math.Floor(durActual);
            
            ActorValueEffect affecterElementEffect = new ActorValueEffect(ID, actorValue, magActual, durActual, special, false, "");
            affecterElementEffect.durationIsWorldtimeDays = durationIsWorldtimeDays;
            affecterElementEffect.durationIsInRealtime = durationIsInRealtime;
            affecterElementEffect.stacksWithSelf = stacksWithSelf;
            affecterElementEffect.hideAllEffects = hideAllEffects;
            return affecterElementEffect;
        }
        
        /// <summary>
        /// Raw magnitude for the same rank and fReq gates, without element reactions, multihit
        /// reduction or flooring. Here magnitude must be non-null and actorValue must be a key of
        /// Data.avs. The wrong-sign rule is the same as in calculateActorValueEffect.
        /// </summary>
        public float getElementlessMagnitude(Actor caster, Actor target, int rank = 0)
        {
            if (rankRequired > 0 && rank < rankRequired) //Is the caster efficient enough?
            {
                return 0;
            }
            if (fReq != null && fReq.calculate(caster, target, rank, false) <= 0) return 0;

            float res = magnitude.calculate(caster, target, rank,false);
            if (!inflictsTrueDamage) if (harmful && Data.avs[actorValue].harmfulMagnitude != Math.Sign(res) && Data.avs[actorValue].harmfulMagnitude != 0) res = 0;

            return res;
        }

        /// <summary>
        /// Target FX durations are summed, as they are chained one after another. Each tile FX
        /// duration is multiplied by the range span (maxRange - minRange), or by 1 when only the
        /// furthest tile is used. The larger total is returned. Example: target FX of 0.3 and 0.4
        /// give 0.7, and one 0.2 tile FX over range 1 to 4 gives 0.6, so 0.7 is returned. Equal min
        /// and max range gives tile FX no weight.
        /// </summary>
        public float getPotentialFXDuration()
        {
            float maxFXDur = 0;//used for recharge time

            float maxFXDuration_onTarget = 0;
            float totalFXOnTileDuration = 0;
            foreach (String fx in this.FXOnTarget)
            {
                maxFXDuration_onTarget += Data.getFXDuration(fx);
            }
            foreach (String fx in this.FXOnTile)
            {
                float rangeSpan = (aoe.maxRange - aoe.minRange);
                if (aoe.furthestPossibleOnly) rangeSpan = 1;
                totalFXOnTileDuration += Data.getFXDuration(fx) * rangeSpan;//this theoretically works for additive and distinct FX since all of the FX will fire regardless. This assumes an FX duration constant, but since it's for optimization it doesn't matter much
            }

            maxFXDur = (float)Math.Max(maxFXDuration_onTarget, totalFXOnTileDuration);

            return maxFXDur;
        }
    }
}
