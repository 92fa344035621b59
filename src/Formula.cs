/*
 * Evaluates the text formulas that game data uses and returns a float. Assigning a formula's text
 * strips its spaces and splits it into operands with Game1.regexOperators. calculate then walks
 * the operands from last to first. It resolves each colon-separated keyword operand against the
 * caster, the target, tiles, the zone, the party or global game state, and writes the number back
 * into a copy of the text. The all-numeric text then goes to an XPath evaluator for the
 * arithmetic. Many keywords nest: the text after their arguments becomes a new Formula, a name is
 * looked up in Data.formulaGlobals, or an m/Math term dispatches into evaluateMath. initFormula
 * must run once before any calculate, because Evaluate uses the static navigator and regex that it
 * builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// Holds one formula's text together with its operands. calculate builds further Formula
    /// instances for nested terms while it runs, so one top-level call can create several of these.
    /// </summary>
    public class Formula
    {
        /// <summary>
        /// Stored with its spaces already removed; formulaString and ToString both read it back as
        /// it is.
        /// </summary>
        private string _formulaString; //The formula expressed as a string e.g. caster_at;sub;target_at;mul;0.5
        /// <summary>
        /// Setting the text also splits it again, so operands always matches the current string.
        /// calculate depends on this pairing, because it looks for each operand's exact characters
        /// inside a copy of this text.
        /// </summary>
        public string formulaString
        {
            get
            {
                return _formulaString;
            }
            set
            {
                // Spaces are removed before splitting, so an operand written as 'c : HP' becomes
                // 'c:HP'. That lets it match its keyword in calculate, and the operand text stays
                // identical to the characters in the stored string.
                _formulaString = Game1.regexSpace.Replace(value, ""); //Removes all spaces in the formula's string
                // The pieces returned by Game1.regexOperators.Split become the operands. Any piece
                // that no keyword in calculate matches, such as a plain number, is left in the
                // text for Evaluate.
                operands = Game1.regexOperators.Split(_formulaString);
            }
        }
        /// <summary>
        /// Written only by the formulaString setter. calculate reads it but never changes it, so
        /// one Formula can be calculated many times with different actors and arguments.
        /// </summary>
        private string[] operands; //Breaks up the formulaString into operands which can be combined differently to change the formula's result 

        /// <summary>
        /// Static and shared by every Formula. initFormula creates it, and Evaluate reaches it only
        /// through pathNavigator.
        /// </summary>
        private static XPathDocument pathDocument;
        private static XPathNavigator pathNavigator;
        /// <summary>
        /// Remains null until initFormula runs. Any calculate that reaches Evaluate before then has
        /// no regex or navigator to work with.
        /// </summary>
        private static Regex mathRegex = null;

        /// <summary>
        /// Builds the static XPath machinery once for the whole program. A navigator over a
        /// one-element document can evaluate any XPath expression, including plain arithmetic with
        /// no node references, and that is all Evaluate uses it for.
        /// </summary>
        public static void initFormula()
        {
            //http://stackoverflow.com/questions/4204198/how-to-mimic-javascript-eval-in-c
            pathDocument = new XPathDocument(new StringReader("<r/>"));
            pathNavigator = pathDocument.CreateNavigator();
            // The capture group lets Evaluate put the matched +, - or * back as ${1} with a space
            // on each side.
            mathRegex = new Regex(@"([\+\-\*])");
        }
        /// <summary>
        /// Wraps a constant: 0.5 becomes the one-operand formula '0.5'. calculate leaves that
        /// operand as a number, so the formula always evaluates to 0.5.
        /// </summary>
        public Formula(float formulaFloat)
        {
            formulaString = formulaFloat.ToString();
        }
        /// <summary>
        /// Assigns through the property so the text is stripped of spaces and split into operands
        /// at once.
        /// </summary>
        public Formula(string formulaString)
        {
            this.formulaString = formulaString;
        }

        /// <summary>
        /// Rewrites a purely numeric expression into XPath 1.0 syntax and evaluates it as a double.
        /// XPath writes division and remainder as div and mod and reads a bare / as a path step, so
        /// both are rewritten; +, - and * get spaces so they read as operators. Example: '6/2-1'
        /// becomes 'number(6 div 2 - 1)', which yields 2.
        /// </summary>
        private static double Evaluate(string expression)
        {
            return (double)pathNavigator.Evaluate(string.Format("number({0})", mathRegex.Replace(expression, " ${1} ").Replace("/", " div ").Replace("%", " mod ")));
        }

        /// <summary>
        /// Turns every keyword operand into a number, then evaluates the arithmetic. rank answers
        /// c:rank. x replaces bare x operands and any x argument inside a keyword. targetTC and
        /// originTC fall back to the target's and the caster's tile. floorResult floors only the
        /// final value. usingOffhandParams chooses the hand that w terms read. If any letter is
        /// left after substitution, the method logs an error and returns 0.
        /// </summary>
        public float calculate(Actor caster = null, Actor target = null, float rank = 0, bool floorResult = false, float x = 0, TileCoord targetTC = null, TileCoord originTC = null, bool usingOffhandParams = false) //Assigns values to the operators in the formulaString
        {
            // All substitution happens on this copy. formulaString itself is never changed, so the
            // same formula can be calculated again with other actors.
            string outputString = formulaString; //Stores the processed formula as a string

            // Tile-based keywords read targetTC, so an actor target supplies its own tile when the
            // caller gave none; a targetTC passed in explicitly always wins.
            if (target != null && targetTC == null)
                targetTC = target.positionTC;

            // originTC falls back to the caster's tile in the same way. It is passed on to
            // evaluateMath, where the origin-related cases such as canTargetMeleeAttackOrigin read
            // it.
            if (caster != null && originTC == null)
                originTC = caster.positionTC;

            // Walks from the last operand to the first. Each replacement uses LastIndexOf on
            // outputString. By the time operand i is handled, every keyword operand to its right
            // already reads as a number, so the rightmost match of its text is normally its own
            // place. Example: in 'c:HP+c:HP' the right copy is replaced first, and the left copy
            // is then the only match.
            for (int i = operands.Length - 1; i >= 0; i--) //Goes through each operand in the formula
            {
                string o = operands[i];
                // Each operand starts from 0. A keyword whose actor or data is missing therefore
                // usually adds a 0 to the arithmetic rather than failing.
                float f = 0;

                // A bare x replaces only its own copy, the same way as every other term below.
                if (o == "x") //Handles the "x" operators specifically 
                {
                    f = x; //Replaces the x operator with whatever was passed as x into this calculate method
                    // The right-to-left walk has already turned the operands to the right into
                    // numbers, so the rightmost x still in the text is normally this operand's own
                    // copy.
                    int xNum = outputString.LastIndexOf(operands[i]);
                    // Replacing by position, rather than with string.Replace, leaves other x
                    // characters alone, such as the x inside a 'max' keyword further left.
                    outputString = outputString.Remove(xNum, operands[i].Length).Insert(xNum, f.ToString()); //Edits the outputString to reflect the changed value
                }
                else //If this is not an "x" operator then 
                {
                    // Only the default branch sets this to false. That branch leaves unknown text,
                    // such as plain numbers, in the string unchanged.
                    bool replacingOperand = true;

                    // Arguments are separated by colons: 'cIs:stun:1' gives things = ['cIs',
                    // 'stun', '1'], and things[0] picks the branch below.
                    string[] things = o.Split(':');
                    // Any argument that is exactly x takes the passed x value, so
                    // 'moreThan:x:c:HP' compares with x. The raw operand o keeps the written text,
                    // which the nesting branches need for their length arithmetic.
                    for (int ii = 0; ii < things.Length; ii++)
                    {
                        if (things[ii] == "x")
                            things[ii] = x.ToString();
                    }

                    //Compare Operators which Compare 2 other operands
                    switch (things[0]) //Checks the sequence to find out what to do with the two following numbers
                    {
                        // The compare group takes a number, then a nested term: 'lessThan:5:c:HP'
                        // gives y = 5 and the nested formula 'c:HP', whose value is tested against
                        // y.
                        case "lessThan":
                        case "moreThan":
                        case "is":
                        case "isNot":
                        case "min":
                        case "max":
                            // things[1] is parsed after the x substitution, so a bound written as
                            // x uses the passed x value.
                            float y = float.Parse(things[1]);
                            // Cuts the keyword, the first argument and both colons from the raw
                            // text. For 'lessThan:5:c:HP' that is 8 + 1 + 2 = 11 characters,
                            // leaving 'c:HP'. The length comes from o.Split rather than things[1],
                            // because things[1] may already hold x's value and differ in length
                            // from the written text.
                            Formula z = new Formula(o.Remove(0, things[0].Length + o.Split(':')[1].Length + 2));
                            bool floorZ = false;
                            // The nested term is computed unfloored. originTC and the offhand flag
                            // are not forwarded, so the nested call derives originTC from the
                            // caster again and reads the main hand.
                            float zz = z.calculate(caster, target, rank, floorZ, x, targetTC);
                            // Rounding to four places lets a computed 2.99999 match an 'is' bound
                            // of 3 and keeps float noise out of the strict comparisons below.
                            zz = (float)Math.Round(zz, 4);

                            switch (things[0])
                            {
                                case "lessThan":
                                    if (zz < y)
                                        f = 1;
                                    break;
                                case "moreThan":
                                    if (zz > y)
                                        f = 1;
                                    break;
                                case "is":
                                    if (zz == y)
                                        f = 1;
                                    break;
                                case "isNot":
                                    if (zz != y)
                                        f = 1;
                                    break;
                                // min returns the larger of y and the nested value, so y acts as a
                                // floor: 'min:1:c:HP' gives 1 when HP is 0.4 and 7 when HP is 7.
                                case "min":
                                    f = Math.Max(y, zz);
                                    break;
                                // max is the mirror case with Math.Min, so y acts as a ceiling:
                                // 'max:5:c:HP' gives 5 when HP is 9.
                                case "max":
                                    f = Math.Min(y, zz);
                                    break;
                            }
                            break;
                        // between takes two bounds before its nested term: 'between:10:2:c:HP'
                        // gives hi = 10, lo = 2 and the nested formula 'c:HP'.
                        case "between": 
                            float hi = float.Parse(things[1]);
                            float lo = float.Parse(things[2]);
                            // Removes the keyword, both raw bound texts and three colons. For
                            // 'between:10:2:' that is 7 + 2 + 1 + 3 = 13 characters, leaving
                            // 'c:HP'.
                            Formula tz = new Formula(o.Remove(0, things[0].Length + o.Split(':')[1].Length + o.Split(':')[2].Length + 3));
                            bool floorTZ = false;
                            // Unlike the compare group, this value is tested as computed, without
                            // rounding to four places first.
                            float betweenValue = tz.calculate(caster, target, rank, floorTZ, x, targetTC);

                            switch (things[0])
                            {
                                case "between":
                                    // Both bounds are exclusive, and their order does not matter.
                                    // With bounds 10 and 2, an HP of 5 gives 1, while an HP of
                                    // exactly 2 or 10 gives 0. Equal bounds can never be met, so
                                    // they always give 0.
                                    if (lo < hi)
                                    {
                                        if (betweenValue > lo && betweenValue < hi)
                                            f = 1;
                                    }
                                    else //swapped so highest limit is first
                                    {
                                        if (betweenValue > hi && betweenValue < lo)
                                            f = 1;
                                    }
                                    break;
                            }
                            break;
                        //One Operand Mutator Operators
                        case "abs": //Absolute number
                        case "floor"://Math.floor
                        case "ceiling": //Math.ceiling
                        case "round":
                        case "not": //Negation
                        case "debug":
                            // The one-argument mutators take everything after 'keyword:' as the
                            // nested term: 'abs:c:HP' drops 3 + 1 characters and nests 'c:HP'. The
                            // nested value is unfloored and rounded to four places before the
                            // operation.
                            Formula y1 = new Formula(o.Remove(0, things[0].Length + 1));
                            float y1y = y1.calculate(caster, target, rank, false, x, targetTC);
                            y1y = (float)Math.Round(y1y, 4);

                            switch (things[0])
                            {
                                case "abs":
                                    f = Math.Abs(y1y);
                                    break;
                                case "ceiling":
                                    f = (float)Math.Ceiling(y1y);
                                    break;
                                case "floor":
                                    f = (float)Math.Floor(y1y);
                                    break;
                                case "round":
                                    f = (float)Math.Round(y1y);
                                    break;
                                case "not": //Will only execute the following operands if the evaluation is 0; does not work with concatenated operators under it
                                        // not gives 1 for a nested value of zero or below and 0
                                        // for anything positive. So 'not:g:flag' is 1 while the
                                        // global is missing or 0.
                                        if (y1y <= 0)
                                            f = 1;
                                    break;
                                case "debug":
                                    // debug passes the value through unchanged and also sends the
                                    // nested text and its value to Game1.debug.
                                    f = y1y;
                                    Game1.debug(y1.formulaString, f);
                                    break;

                            }
                            break;
                        // targetXY points the nested term at a fixed tile.
                        // 'targetXY:4:7:itemsAtTargetTC:rock' drops 8 + 1 + 1 + 3 = 13 characters
                        // and evaluates the rest at tile 4,7. targetTC is this method's own
                        // variable, so the new tile also stays in force for every operand to the
                        // left, which is handled afterwards.
                        case "targetXY":
                            targetTC = new TileCoord(int.Parse(things[1]), int.Parse(things[2]));
                            Formula tc1 = new Formula(o.Remove(0, things[0].Length + o.Split(':')[1].Length + o.Split(':')[2].Length + 3));
                            f = tc1.calculate(caster, target, rank, false, x, targetTC);
                            break;
                        // casterAsCurrent evaluates the rest with the zone's current actor in the
                        // caster slot. With no current actor, f stays 0.
                        case "casterAsCurrent":
                            Actor cast = ZoneManager.I.getCurrentActor();
                            if (cast == null)
                                break;
                            Formula casterAsCurrentFormula = new Formula(o.Remove(0, things[0].Length + 1));
                            f = casterAsCurrentFormula.calculate(cast, target, rank, floorResult, x, targetTC);
                            break;
                        // targetAsCurrent does the same for the target slot and keeps the original
                        // caster.
                        case "targetAsCurrent":
                            Actor tar = ZoneManager.I.getCurrentActor();
                            if (tar == null)
                                break;
                            Formula targetAsCurrentFormula = new Formula(o.Remove(0, things[0].Length + 1));
                            f = targetAsCurrentFormula.calculate(caster, tar, rank, floorResult, x, targetTC);
                            break;
                        // swapCasterTarget evaluates the rest with caster and target exchanged, so
                        // 'swapCasterTarget:c:HP' reads the target's HP.
                        case "swapCasterTarget":
                            Formula sw = new Formula(o.Remove(0, things[0].Length + 1));
                            f = sw.calculate(target, caster, rank, floorResult, x, targetTC);
                            break;
                        // swapCasterMount looks up the actor named by the caster's mountedOn and
                        // evaluates the rest with it as caster. If that actor isn't found in the
                        // zone, f stays 0.
                        case "swapCasterMount":
                            Actor mount = ZoneManager.I.getActor(caster.mountedOn);
                            if (mount == null)
                                break;
                            Formula sm = new Formula(o.Remove(0, things[0].Length + 1));
                            f = sm.calculate(mount, target, rank, floorResult, x, targetTC);
                            break;
                        // swapCasterActor takes an actor ID as its first argument.
                        // 'swapCasterActor:guard1:c:HP' removes 15 + 6 + 2 = 23 characters and
                        // evaluates 'c:HP' with that actor as caster.
                        case "swapCasterActor":
                            Formula sa = new Formula(o.Remove(0, things[0].Length + things[1].Length + 2));
                            f = sa.calculate(ZoneManager.I.getActor(things[1]), target, rank, floorResult, x, targetTC);
                            break;
                        //Effect Values of Actors
                        case "c":
                        case "C": //Caster Values
                            // c:rank returns the rank argument even when there is no caster.
                            // Otherwise the actor value is read, and a result of -1 is treated as
                            // possibly missing. A member lookup by name runs only when the caster
                            // really lacks that actor value.
                            if (things[1] == "rank")
                                f = rank;
                            else if (caster != null)
                            {
                                f = caster.getActorValue(things[1], false);
                                if (f == -1 && !caster.hasActorValue(things[1])) //Provides an opportunity to find data that isn't an actorValue in the caster
                                {
                                    // DataManager.getValueFromString reads a member of the caster
                                    // by name. A float or int result is used as the number, and a
                                    // true bool gives 1. A null result, or any other type, leaves
                                    // f at the -1 from getActorValue.
                                    object obj1 = DataManager.getValueFromString<Actor>(caster, things[1]);
                                    if (obj1 == null)
                                        break;
                                    if (obj1.GetType() == typeof(float))
                                        f = (float)obj1;
                                    else if (obj1.GetType() == typeof(int))
                                        f = (int)obj1;
                                    else if (obj1.GetType() == typeof(bool))
                                        if ((bool)obj1)
                                            f = 1;
                                }
                            }
                            break;
                        case "cb":
                        // Reads base values through getBaseActorValue. Here cb:rank returns rank
                        // only when a caster exists.
                        case "CB": //Caster Values only bases
                            if (caster != null)
                            {
                                if (things[1] == "rank")
                                    f = rank;
                                else
                                    f = caster.getBaseActorValue(things[1], true);
                            }
                            break;
                        case "t":
                        // Target values use the same -1 fallback to a member lookup as the c
                        // branch, but there is no rank shortcut.
                        case "T": //Target Values
                            if (target != null)
                            {
                                f = target.getActorValue(things[1], false);
                                if (f == -1 && !target.hasActorValue(things[1]))
                                {
                                    object obj1 = DataManager.getValueFromString<Actor>(target, things[1]);
                                    if (obj1 == null)
                                        break;
                                    if (obj1.GetType() == typeof(float))
                                        f = (float)obj1;
                                    else if (obj1.GetType() == typeof(int))
                                        f = (int)obj1;
                                    else if (obj1.GetType() == typeof(bool))
                                        if ((bool)obj1)
                                            f = 1;
                                }
                            }
                            break;
                        case "tb":
                        case "TB": //Target Values base values
                            if (target != null)
                                f = target.getBaseActorValue(things[1], true);
                            break;
                            //Comparison operators which return 1 or 0
                        case "cIs1": //If Caster has effects of behavior return 1, otherwise 0
                            if (caster != null)
                                if (caster.getActorValue(things[1], true) == 1)
                                    f = 1;
                            break;
                        case "cIs": //If Caster has effects of behavior return 1, otherwise 0
                            if (caster != null)
                                if (caster.getActorValue(things[1], true) == float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "tIs": //If target has effects of behavior return 1, otherwise 0
                            if (target != null)
                                if (target.getActorValue(things[1], true) == float.Parse(things[2]))
                                    f = 1;
                            break;
                        // The More and Greater aliases share one branch. These and the LessThan
                        // forms use strict comparisons with the number in things[2].
                        case "cIsMoreThan": //If Caster has effects of behavior return 1, otherwise 0
                        case "cIsGreaterThan":
                            if (caster != null)
                                if (caster.getActorValue(things[1], true) > float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "tIsMoreThan": //If target has effects of behavior return 1, otherwise 0
                        case "tIsGreaterThan":
                            if (target != null)
                                if (target.getActorValue(things[1], true) > float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "cIsLessThan": //If caster has effects of behavior return 1, otherwise 0
                            if (caster != null)
                                if (caster.getActorValue(things[1], true) < float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "tIsLessThan": //If target has effects of behavior return 1, otherwise 0
                            if (target != null)
                                if (target.getActorValue(things[1], true) < float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "tIs1": //If target has effects of behavior return 1, otherwise 0
                            if (target != null)
                                if (target.getActorValue(things[1], true) == 1)
                                    f = 1;
                            break;
                        case "tIs99": //If target has effects of behavior return 1, otherwise 0
                            if (target != null)
                                if (target.getActorValue(things[1], true) == 99)
                                    f = 1;
                            break;
                        case "cDur": //The remaining time in the caster's behavior effects; returns negative if not a positive countdown effect
                            if (caster != null)
                                f = caster.getDurationOfActorValueEffect(things[1]);
                            break;
                        case "tDur": //The remaining time in the target's behavior effects; returns negative if not a positive countdown effect
                            if (target != null)
                                f = target.getDurationOfActorValueEffect(things[1]);
                            break;
                        case "cFromSource": //The magnitude of specific behavior effects from the specified sources the caster has
                            if (caster != null)
                                f = caster.getActorValueFromSource(things[1], things[2]);
                            break;
                        case "tFromSource": //The magnitude of specific behavior effects from the specified sources the target has
                            if (target != null)
                                f = target.getActorValueFromSource(things[1], things[2]);
                            break;
                        case "cExceptFromSource": //The magnitude of specific behavior effects from all but the specified sources the caster has
                            if (caster != null)
                                f = caster.getActorValueExceptFromSource(things[1], things[2]);
                            break;
                        case "tExceptFromSource": //The magnitude of specific behavior effects from all but the specified sources the target has
                            if (target != null)
                                f = target.getActorValueExceptFromSource(things[1], things[2]);
                            break;
                        case "cReduced": //If the caster has any reduced effects of the target behavior return 1, otherwise 0
                            if (caster != null)
                                foreach (ActorValueEffect aVE in caster.getActiveEffects(things[1]))
                                    if (aVE.magnitude <= 0)
                                        if (aVE.duration != -1 && aVE.duration != -2 && aVE.duration != 0)
                                        {
                                            f = 1;
                                            // This break leaves only the foreach loop; the case
                                            // itself still ends at the break after the loop.
                                            break;
                                        }
                            break;
                        case "max_tc": //Returns the higher value of the target and the caster's effect values with the specified behavior
                            if (caster != null && target != null)
                                f = Math.Max(target.getActorValue(things[1], true), caster.getActorValue(things[1], true));
                            break;
                        case "cWeaponAugmentElement":
                            if (caster != null)
                            {
                                // The element name must parse as an Element. The result is 1 when
                                // the favored-hand item holds a container whose first item's type
                                // has that element.
                                Element elem = (Element)Enum.Parse(typeof(Element), things[1]);
                                if (caster.inventory.getItem(caster.favoredHand) != null)
                                    if (caster.inventory.getItem(caster.favoredHand).container != null)
                                        if (caster.inventory.getItem(caster.favoredHand).container.items[0] != null)
                                            if (Data.itemTypes_array[caster.inventory.getItem(caster.favoredHand).container.items[0].IDnum].element == elem)
                                                f = 1;
                            }
                            break;
                        // The NoEnchant variant makes the same container check and also needs the
                        // caster's '<element>Wpn' actor value, such as the name in things[1] plus
                        // 'Wpn', to be 0 or below.
                        case "cWeaponAugmentElementNoEnchant":
                            if (caster != null)
                            {
                                Element elem = (Element)Enum.Parse(typeof(Element), things[1]);
                                if (caster.inventory.getItem(caster.favoredHand) != null)
                                    if (caster.inventory.getItem(caster.favoredHand).container != null)
                                        if (caster.inventory.getItem(caster.favoredHand).container.items[0] != null)
                                            if (Data.itemTypes_array[caster.inventory.getItem(caster.favoredHand).container.items[0].IDnum].element == elem)
                                                if (caster.getActorValue(things[1] + "Wpn", true) <= 0)
                                                    f = 1;
                            }
                            break;
                        // things[1] is a position in partyActors. An index at or past the end of
                        // the list leaves f at 0.
                        case "currentXPOfPartyActorNum":
                            if (Game1.currentGameState.partyActors.Count > int.Parse(things[1]))
                                f = Game1.currentGameState.partyActors[int.Parse(things[1])].getXPOfCurrentClass();
                            break;
                        // Every actor with the matching dialog node ID is visited, so when several
                        // match, the last one in enumeration order supplies the value.
                        case "getVendorTotalXP":
                            foreach (Actor ac in ZoneManager.I.z.actors.Values)
                            {
                                if (ac.dialogNodeID == things[1])
                                    f = ac.getTotalXPEarned();
                            }
                            break;
                        // Both sprite cases read the caster's named body part. The first gives 1
                        // when its sprite string is set, the second when it is empty.
                        case "cBodyPartSprite":
                            if (caster.getBodyPart(things[1]).sprite != "")
                                f = 1;
                            break;
                        case "cBodyPartSpriteNone":
                            if (caster.getBodyPart(things[1]).sprite == "")
                                f = 1;
                            break;
                        // Seeding Random with the target's hash code gives the same roll whenever
                        // that hash is the same. 'randIDIs:3:2' rolls 0 to 3 inclusive and gives 1
                        // only if that fixed roll is 2. The range bound is written into x, so x
                        // also changes for operands to the left that are handled later.
                        case "randIDIs":
                            if (target != null)
                            {
                                Random idRandom = new Random(target.GetHashCode());
                                x = Math.Max( int.Parse(things[1]), 1);
                                int intResult = idRandom.Next(0, (int)x+1);
                                if (intResult == int.Parse(things[2]))
                                    f = 1;
                            }
                            break;
                        //Weapon Values
                        case "weapon":
                        case "w":
                        case "W":
                            if (caster != null)
                            {
                                f = getWeaponParameter(things[1], caster, target, rank, usingOffhandParams);
                            }
                            break;
                        case "weapon2":
                        case "w2":
                        case "W2":
                            if (caster != null)
                            {
                                f = getWeaponParameter(things[1], caster, target, rank, !usingOffhandParams);
                            }
                            break;
                        //Items
                        case "item": //The target acquires a number related to the quantity of items of a certain type it might have (may count important items)
                            // An actor target has its inventory counted. With only a tile, the
                            // items lying on targetTC are counted. With neither, f stays 0.
                            if (target != null)
                            {
                                f = getNumberOfItem(things[1], target);
                            }
                            else if (targetTC != null)
                            {
                                f = ZoneManager.I.getTile(targetTC).numOfItem(things[1]);
                            }
                            break;
                        case "itemsMoreThan": //The target acquires 1 if it has more than the number of items in its inventory
                            if (target != null)
                            {
                                f = getNumberOfItem(things[1], target);
                            }
                            else if (targetTC != null)
                            {
                                f = ZoneManager.I.getTile(targetTC).numOfItem(things[1]);
                            }
                            // The count becomes 1 or 0 against the strict threshold in things[2],
                            // so 'itemsMoreThan:key:0' asks for at least one.
                            if (f > float.Parse(things[2]))
                                f = 1;
                            else
                                f = 0;
                            break;
                        case "itemsZoneMoreThan": //The target acquires 1 if there is more than the given number of the given item in the zone
                            f = ZoneManager.I.numOfItems(things[1]);
                            if (f > float.Parse(things[2]))
                                f = 1;
                            else
                                f = 0;
                            break;
                        // itemAt takes x, y and then the item ID, as in 'itemAt:3:5:rope', and
                        // counts that item on the tile.
                        case "itemAt": //The number of a certain item at a tile coordinate
                            TileCoord itemTC = new TileCoord(int.Parse(things[1]), int.Parse(things[2]));
                            f = ZoneManager.I.getTile(itemTC).numOfItem(things[3]);
                            break;
                        case "itemsZone": //Number of an item in the area
                            f = ZoneManager.I.numOfItems(things[1]);
                            break;
                        // Builds and runs a two-term formula with no actors. The setter strips the
                        // space after '+', so the result is itemsZone plus partyItem for the same
                        // item ID.
                        case "itemsZoneOrParty":
                            f = new Formula("itemsZone:" + things[1] + "+ partyItem:" + things[1]).calculate();
                            break;
                        case "itemsAtTargetTC": //Number of items at the TC
                            if (targetTC != null)
                                f = ZoneManager.I.getTile(targetTC).numOfItem(things[1]);
                            break;
                        case "itemsAtTargetTCSpecialProp": //Number of items at the TC with the prop
                            if (targetTC != null)
                                f = ZoneManager.I.getTile(targetTC).getAllItemsWithProperty((ItemType.specialProperty)Enum.Parse(typeof(ItemType.specialProperty), things[1]), true).Count;
                            break;
                        // Each reaction of an item's type whose action matches adds that item's
                        // full quantity. A stack is therefore counted once per matching reaction.
                        case "itemsAtTargetTCWithRxnAction": //Number of items at the TC with the prop
                            if (targetTC != null)
                            {
                                foreach (Item it in ZoneManager.I.getTile(targetTC).items)
                                    foreach (ElementReaction eR in Data.itemTypes_array[it.IDnum].reactions)
                                        if (eR.action == things[1])
                                            f += it.quantity;
                            }
                            break;
                        case "itemsAtTarget": //The acquired item in the current cutscene; used in dialog conditions
                            // The target is looked up again by ID in the zone, and its current
                            // tile is counted rather than the tile carried in targetTC.
                            if (target != null)
                                f = ZoneManager.I.getTile(ZoneManager.I.getActor(target.ID).positionTC).numOfItem(things[1]);
                            else if (targetTC != null)
                                f = ZoneManager.I.getTile(targetTC).numOfItem(things[1]);
                            break;
                        case "itemsAtCaster": //The acquired item in the current cutscene; used in dialog conditions
                            if (caster != null)
                                f = ZoneManager.I.getTile(ZoneManager.I.getActor(caster.ID).positionTC).numOfItem(things[1]);
                            break;
                        case "itemsNearTargetWithin":
                            // Sums the item counts over every tile that getTCWithin returns for
                            // the radius in things[2] around targetTC. Only positive counts are
                            // added.
                            float radius = float.Parse(things[2]);
                            List<TileCoord> tcsInArea = ZoneManager.I.getTCWithin(targetTC, radius);
                            foreach (TileCoord tc in tcsInArea)
                            {
                                float n = ZoneManager.I.getTile(tc).numOfItem(things[1]);
                                if (n > 0)
                                    f += n;
                            }
                            break;
                        // A new Item of the given type is built only to ask canItemFit whether it
                        // could be placed on targetTC.
                        case "canItemFit": //Can the number of given items fit at the target TC
                            if (ZoneManager.I.canItemFit(new Item(things[1], -1, -1, null), targetTC))
                                f = 1;
                            break;
                        case "terrainAtTarget": //The target acquires 1 if its TC is the terrain
                            bool terrainAtTarget = false;
                            // An actor target uses its live tile. Otherwise targetTC is used.
                            // Terrain is matched by its type ID string.
                            if (target != null)
                                terrainAtTarget = ZoneManager.I.getTile(ZoneManager.I.getActor(target.ID).positionTC).terrainTypeID == things[1];
                            else if (targetTC != null)
                                terrainAtTarget = ZoneManager.I.getTile(targetTC).terrainTypeID == things[1];
                            if (terrainAtTarget)
                                f = 1;
                            break;
                        // Looks up the tile's terrain type by its numeric index and compares that
                        // type's element with the parsed name.
                        case "terrainElement":
                            if (targetTC != null)
                                if (Data.terrainTypes_array[ZoneManager.I.getTile(targetTC).terrainTypeIDnum].terrainElement == (Element)Enum.Parse(typeof(Element), things[1]))
                                    f = 1;
                            break;
                        //Item Type
                        case "itemValue":
                            // Reads the item type's table entry directly by ID: its value here,
                            // and buyPrice for a single unit below.
                            f = Data.itemTypes[things[1]].value;
                            break;
                        case "buyPrice":
                            f = Data.itemTypes[things[1]].getBuyPrice(1);
                            break;
                        case "partyItem": //Acquires number of the item in whole party's Inventory
                            // Sums the item over the party's inventories, then the player fleet's
                            // crew who aren't in the party, then the stash, then InputManager's
                            // held items.
                            foreach (Actor a in Game1.currentGameState.partyActors)
                                f += a.inventory.numOfItem(things[1]);

                            Fleet pf = FleetManager.I.getPlayerFleet();
                            if (pf != null)
                            {
                                foreach (Actor a in pf.getAllCrew())
                                    if (!Game1.currentGameState.partyActors.Contains(a)) //Don't count the Party's crew twice
                                        f += a.inventory.numOfItem(things[1]);
                            }

                            f += Game1.currentGameState.stashInventory.numOfItem(things[1]);

                            f += InputManager.I.heldItems.numOfItem(things[1]);
                            break;
                        case "partyItem_g": //Acquires number of the item in whole party's Inventory, where the item id is saved in global things[1]
                            string gItemID = Game1.currentGameState.getGlobalVar_string(things[1]);
                            foreach (Actor a in Game1.currentGameState.partyActors)
                                f += a.inventory.numOfItem(gItemID);

                            Fleet playerFleet = FleetManager.I.getPlayerFleet();
                            if (playerFleet != null)
                            {
                                foreach (Actor a in playerFleet.getAllCrew())
                                    if (!Game1.currentGameState.partyActors.Contains(a)) //Don't count the Party's crew twice
                                        f += a.inventory.numOfItem(gItemID);
                            }

                            f += Game1.currentGameState.stashInventory.numOfItem(gItemID);

                            f += InputManager.I.heldItems.numOfItem(gItemID);
                            // With a third part the total becomes a test:
                            // 'partyItem_g:wantedItem:3' gives 1 when at least 3 are owned across
                            // all those places.
                            if (things.Length > 2)
                            {
                                if (f >= float.Parse(things[2]))
                                    f = 1;
                                else
                                    f = 0;
                            }
                            break;
                        case "cargoItem":
                            // With a threshold, the result is 1 when cargo holds at least that
                            // many and 0 otherwise. Without one it is the raw cargo count. The _g
                            // form reads the item ID from a global.
                            if (things.Length > 2)
                            {
                                if (Game1.currentGameState.cargoInventory.numOfItem(things[1]) >= float.Parse(things[2]))
                                    f = 1;
                            }
                            else
                                f += Game1.currentGameState.cargoInventory.numOfItem(things[1]);
                            break;
                        case "cargoItem_g":
                            string gCargoItemID = Game1.currentGameState.getGlobalVar_string(things[1]);
                            if (things.Length > 2)
                            {
                                if (Game1.currentGameState.cargoInventory.numOfItem(gCargoItemID) >= float.Parse(things[2]))
                                    f = 1;
                            }
                            else
                                f += Game1.currentGameState.cargoInventory.numOfItem(gCargoItemID);
                            break;
                        // Counts how often 'id;' appears in each zone's saved text file. The count
                        // comes from how much length is lost when every match is removed:
                        // 'sword;gold;sword;' has 17 characters, removing 'sword;' leaves 'gold;'
                        // with 5, and (17 - 5) / 6 = 2. An empty file adds 0.
                        case "itemsWorld":
                            List<string> zoneIDs = DataManager.getAllZoneIDs();
                            string stringToSearch = things[1] + ";";
                            foreach (string s1 in zoneIDs)
                            {
                                int numOfZoneItems = 0;
                                string zoneString = DataManager.loadTextFileAsString("Content/SystemSaves/current/" + s1);
                                if (zoneString != "")
                                    numOfZoneItems = (zoneString.Length - zoneString.Replace(stringToSearch, "").Length) / stringToSearch.Length;
                                f += numOfZoneItems;
                            }
                            break;
                        // Same counting over the zone files under Content/Data/ZoneData, limited
                        // to zone IDs that are keys of zV_wT.
                        case "itemsWorldOriginalFiles":
                            List<string> zoneIDsA = DataManager.getAllZoneIDs();
                            string stringToSearchA = things[1] + ";";
                            foreach (string s1 in zoneIDsA)
                            {
                                if (!Game1.currentGameState.zV_wT.ContainsKey(s1))
                                    continue; //This is the case if the zone is not from the list in the mod
                                int numOfZoneItems = 0;
                                string zoneString = DataManager.loadTextFileAsString("Content/Data/ZoneData/" + s1);
                                if (zoneString != "")
                                    numOfZoneItems = (zoneString.Length - zoneString.Replace(stringToSearchA, "").Length) / stringToSearchA.Length;
                                f += numOfZoneItems;
                            }
                            break;
                        case "allItemsSpawned":
                            // Starts at 1 and drops to 0 as soon as any global listed in the item
                            // type's toMake is below 1.
                            f = 1;
                            foreach (string gID in Data.itemTypes[things[1]].toMake)
                                if (Game1.currentGameState.getGlobalVar(gID) < 1) //if a var is 0 or -1, it has not respawned or generated yet
                                    f = 0;
                            break;
                        //Actors In The Zone
                        case "actor":
                            f = 0;
                            if (ZoneManager.I.getActor(things[1]) != null)
                                f = 1;
                            break;
                        case "alive":
                            f = 0;
                            if (ZoneManager.I.getActor(things[1]) != null)
                                if (!ZoneManager.I.getActor(things[1]).incapacitated)
                                    f = 1;
                            break;
                        case "combatant":
                            f = 0;
                            if (ZoneManager.I.getActor(things[1]) != null)
                                if (ZoneManager.I.z.getActTimerWithID(things[1]) != null)
                                    f = 1;
                            break;
                        // Counts actors of the type in the zone and also in
                        // ZoneManager.actorsToAdd, so actors queued for adding already count.
                        case "actorsOfType":
                            f = 0;
                            foreach (Actor a1 in ZoneManager.I.z.actors.Values)
                                if (a1.actorTypeID == things[1])
                                    f += 1;
                            foreach (Actor a1 in ZoneManager.I.actorsToAdd)
                                if (a1.actorTypeID == things[1])
                                    f += 1;
                            break;
                        // Only zone actors that have an act timer count here; queued actors are
                        // not included.
                        case "combatantsOfType":
                            f = 0;
                            foreach (Actor a1 in ZoneManager.I.z.actors.Values)
                                if (a1.actorTypeID == things[1])
                                    if (ZoneManager.I.z.getActTimerWithID(a1.ID) != null)
                                        f += 1;
                            break;
                        case "target": //The id of the actor who is being done this
                        case "ID":
                            f = 0;
                            // Compares the named actor with the target by reference. If the ID is
                            // not in the zone and there is no target, null equals null and f is 1.
                            if (ZoneManager.I.getActor(things[1]) == target)
                                f = 1;
                            break;
                        case "faction": //Target's faction id; default is enemy
                            if (target != null)
                                if (target.faction == things[1])
                                    f = 1;
                            break;
                        // currentActor reads the value from whichever actor ZoneManager reports as
                        // current; currentActorBase reads its base value.
                        case "currentActor":
                            if (ZoneManager.I.getCurrentActor() != null)
                                f = ZoneManager.I.getCurrentActor().getActorValue(things[1], false);
                            break;
                        case "currentActorBase":
                            if (ZoneManager.I.getCurrentActor() != null)
                                f = ZoneManager.I.getCurrentActor().getBaseActorValue(things[1], false);
                            break;
                        // Sums the actor value over every non-null party member. allActors does
                        // the same over the whole zone, and allCombatActors only over actors with
                        // act timers, and only in combat mode.
                        case "allParty":
                            foreach (Actor a in Game1.currentGameState.partyActors)
                            {
                                if (a != null)
                                    f += a.getActorValue(things[1], true);
                            }
                            break;
                        case "allActors":
                            foreach (Actor a in ZoneManager.I.z.actors.Values)
                            {
                                if (a != null)
                                    f += a.getActorValue(things[1], true);
                            }
                            break;
                        case "allCombatActors":
                            if (ZoneManager.I.combatMode)
                            {
                                foreach (ActTimer aT in ZoneManager.I.z.actTimers)
                                {
                                    Actor a = ZoneManager.I.getActor(aT.actorID);
                                    if (a != null)
                                        f += a.getActorValue(things[1], true);
                                }
                            }
                            break;
                        case "party": //TargetActor is in party
                            f = 0;
                            if (Game1.currentGameState.partyActors.Contains(ZoneManager.I.getActor(things[1])))
                                f = 1;
                            break;
                        // The landing party holds IDs and is checked with Contains. The barracks
                        // list is searched through Data.getActorFromList.
                        case "landingParty": //TargetActor is in landing Party
                            f = 0;
                            if (Game1.currentGameState.landingParty.Contains(things[1]))
                                f = 1;
                            break;
                        case "barracksParty": //TargetActor is in barracks
                            f = 0;
                            if (Data.getActorFromList(Game1.currentGameState.partyActors_barracks, things[1]) != null)
                                f = 1;
                            break;
                        case "fleet": //Target Actor is in player fleet
                            f = 0;
                            if (FleetManager.I.getActor(things[1]) != null)
                                f = 1;
                            break;
                        // Checks the party first, then the player fleet's crew. The crew lookup
                        // passes true as getActor's second argument.
                        case "partyOrCrew":
                            f = 0;
                            if (Game1.currentGameState.partyActors.Contains(ZoneManager.I.getActor(things[1])))
                                f = 1;
                            if (FleetManager.I.getPlayerFleet() != null)
                                if (FleetManager.I.getPlayerFleet().getAllCrew().Contains(ZoneManager.I.getActor(things[1], true)))
                                    f = 1;
                            break;
                        // Gives 1 if any boat in the player fleet has the given actor type ID.
                        case "shipTypeInPlayerFleet":
                            f = 0;
                            Fleet playerFleet1 = FleetManager.I.getPlayerFleet();
                            if (playerFleet1 != null)
                            {
                                foreach (Actor a in playerFleet1.getBoats())
                                {
                                    if (a.actorTypeID == things[1])
                                        f = 1;
                                }
                            }
                            break;
                        case "talker":
                            if (InputManager.I.currentActorTalkingTo == things[1])
                                f = 1;
                            break;
                        // Gives 1 if any actor in the zone has the given dialog node ID.
                        case "actorWithDialogNodeID":
                            foreach (Actor ac in ZoneManager.I.z.actors.Values)
                            {
                                if (ac.dialogNodeID == things[1])
                                    f = 1;
                            }
                            break;
                        // sa, csa and support are aliases. notsa negates the test, and tsa and
                        // nottsa check the target instead. All four give 0 when their actor is
                        // missing, including the negated forms.
                        case "sa": //Caster Has SupportAbility
                        case "csa":
                        case "support":
                            if (caster != null)
                            {
                                if (caster.supportAbilities.Contains(things[1]))
                                    f = 1;
                            }
                            break;
                        case "notsa": //caster doesnt have support ability
                            if (caster != null)
                                if (!caster.supportAbilities.Contains(things[1]))
                                    f = 1;
                            break;
                        case "tsa": //Target Has SupportAbility
                            if (target != null)
                            {
                                if (target.supportAbilities.Contains(things[1]))
                                    f = 1;
                            }
                            break;
                        case "nottsa": //target doesnt have support ability
                            if (target != null)
                                if (!target.supportAbilities.Contains(things[1]))
                                    f = 1;
                            break;
                        case "currentTurn_sa": //The value of a support ability boolean in the current actor
                            if (ZoneManager.I.getCurrentActor() != null)
                            {
                                if (ZoneManager.I.getCurrentActor().supportAbilities.Contains(things[1]))
                                    f = 1;
                            }
                            break;
                        case "currentTurn_notsa": //The value of a support ability boolean in the current actor
                            if (ZoneManager.I.getCurrentActor() != null)
                            {
                                if (!ZoneManager.I.getCurrentActor().supportAbilities.Contains(things[1]))
                                    f = 1;
                            }
                            break;
                        //Recursive Operators which run a global formula
                        case "Data": case "data": case "d": case "D":
                            // d:name evaluates the global formula called name with the same
                            // actors, and an optional third part sets x first, as in 'd:bonus:2'.
                            // x is this method's variable, so that value also stays for operands
                            // to the left handled later.
                            if (things.Length > 2)
                                x = float.Parse(things[2]);
                            f = evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            break;
                        // The clamped variants limit the global result: dMin0 never goes below 0,
                        // dMax0 never above 0, dMax1 never above 1 and dMaxNeg1 never above -1.
                        case "dMin0":
                        case "DMin0":
                            if (things.Length > 2)
                                x = float.Parse(things[2]);
                            f = Math.Max(0, evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams));
                            break;
                        case "dMax0":
                        case "DMax0":
                            if (things.Length > 2)
                                x = float.Parse(things[2]);
                            f = Math.Min(0, evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams));
                            break;
                        case "dMax1":
                        case "DMax1":
                            if (things.Length > 2)
                                x = float.Parse(things[2]);
                            f = Math.Min(1, evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams));
                            break;
                        case "dMaxNeg1":
                        case "DMaxNeg1":
                            if (things.Length > 2)
                                x = float.Parse(things[2]);
                            f = Math.Min(-1, evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams));
                            break;
                        case "dMax":
                            // dMax and dMin take their bound as the third part, so the optional x
                            // moves to the fourth: 'dMax:bonus:5:2' sets x to 2 and caps the
                            // result at 5.
                            if (things.Length > 3)
                                x = float.Parse(things[3]);
                            f = Math.Min(float.Parse(things[2]), evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams)); //The result will not be higher than things[2]
                            break;
                        case "dMin":
                            if (things.Length > 3)
                                x = float.Parse(things[3]);
                            f = Math.Max(float.Parse(things[2]), evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams)); //The result will not be lower than things[2]
                            break;
                        case "dAbs":
                            f = Math.Abs(evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams));
                            break;
                        case "dsa": //If the supportAbility boolean is true return the value of the global formula
                            if (caster != null)
                            {
                                // Here things[1] is the support ability and things[2] the formula
                                // name, so x moves to the fourth part.
                                if (things.Length > 3)
                                    x = float.Parse(things[3]);
                                if (caster.supportAbilities.Contains(things[1]))
                                    f = evaluateGlobalFormula(things[2], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            }
                            break;
                        // Both global formulas are always evaluated. This case keeps the larger
                        // result and the next case keeps the smaller.
                        case "dWhichIsHigher":
                            float dOne = evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            float dTwo = evaluateGlobalFormula(things[2], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            f = Math.Max(dOne, dTwo);
                            break;
                        case "dWhichIsLower":
                            float dIThree = evaluateGlobalFormula(things[1], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            float dIFour = evaluateGlobalFormula(things[2], caster, target, rank, x, targetTC, originTC, usingOffhandParams);
                            f = Math.Min(dIThree, dIFour);
                            break;
                        //Recursive Operators which partially run and partially convert formulas
                        case "Math":
                        case "math":
                        case "m":
                        case "M":
                            // m:name dispatches into evaluateMath. The optional third part becomes
                            // evaluateMath's x, and calculate's own x is not forwarded. So
                            // 'm:rand' rolls 0 to 1 while 'm:rand:6' rolls 0 to 6.
                            float yx = 0;
                            if (things.Length > 2)
                                yx = float.Parse(things[2]);
                            f = evaluateMath(things[1], caster, target, rank, yx, targetTC, originTC);
                            break;
                        case "ERxn":
                        case "rxn":
                            // Starts at 1 and folds in each of the target's reactions to the
                            // element: multiply by its damage multiplier, then add its floored
                            // damage modifier. A 0.5 reaction with a modifier of 1, then a 2
                            // without one, gives (1 × 0.5 + 1) × 2 = 3. With no target or no
                            // reactions the result stays 1.
                            f = 1;
                            if (target != null)
                            {
                                foreach (ElementReaction eR in target.getAllReactionsToElement((Element)Enum.Parse(typeof(Element), things[1])))
                                {
                                    f *= eR.damageMultiplier;
                                    if (eR.damageMod != null)
                                        f += eR.damageMod.calculate(caster, target, rank, true);
                                }
                            }
                            break;
                        case "rxnImmune":
                            // Multiplies only the multipliers and gives 1 when their product is 0
                            // or below; damage modifiers are ignored.
                            f = 0;
                            float rImmResult = 1;
                            if (target != null)
                            {
                                foreach (ElementReaction eR in target.getAllReactionsToElement((Element)Enum.Parse(typeof(Element), things[1])))
                                {
                                    rImmResult *= eR.damageMultiplier;
                                }
                                if (rImmResult <= 0)
                                    f = 1;
                            }
                            break;
                        // AVrxn and AVrxnImmune repeat the same folding for reactions keyed by an
                        // actor value name, passing Element.any.
                        case "AVrxn":
                            f = 1;
                            if (target != null)
                            {
                                foreach (ElementReaction eR in target.getAllReactionsToElement(Element.any, things[1]))
                                {
                                    f *= eR.damageMultiplier;
                                    if (eR.damageMod != null)
                                        f += eR.damageMod.calculate(caster, target, rank, true);
                                }
                            }
                            break;
                        case "AVrxnImmune":
                            f = 0;
                            float crImmResult = 1;
                            if (target != null)
                            {
                                foreach (ElementReaction eR in target.getAllReactionsToElement(Element.any, things[1]))
                                {
                                    crImmResult *= eR.damageMultiplier;
                                }
                                if (crImmResult <= 0)
                                    f = 1;
                            }
                            break;
                        // numRxns counts the target's reactions to the element; numRxnsTile counts
                        // the reactions of the tile at targetTC.
                        case "numRxns":
                            if (target != null)
                            {
                                foreach (ElementReaction eR in target.getAllReactionsToElement((Element)Enum.Parse(typeof(Element), things[1])))
                                {
                                    f += 1;
                                }
                            }
                            break;
                        case "numRxnsTile":
                            if (targetTC != null)
                            {
                                foreach (ElementReaction eR in ZoneManager.I.getTile(targetTC).getAllReactions((Element)Enum.Parse(typeof(Element), things[1])))
                                {
                                    f += 1;
                                }
                            }
                            break;
                        //Global Variables
                        case "g_gID":
                            // The key is a prefix plus the string stored in another global. If
                            // global 'hero' holds 'a1', then 'g_gID:met_:hero' reads 'met_a1'. A
                            // missing key leaves 0.
                            string gg1 = things[1] + Game1.currentGameState.getGlobalVar_string(things[2]);
                            if (Game1.currentGameState.g.ContainsKey(gg1))
                                f = float.Parse(Game1.currentGameState.g[gg1]);
                            break;
                        // gPlusLocID builds its key by appending the current location's ID to the
                        // prefix instead.
                        case "gPlusLocID":
                            string gg2 = things[1] + Game1.currentGameState.getCurrentLocation().ID;
                            if (Game1.currentGameState.g.ContainsKey(gg2))
                                f = float.Parse(Game1.currentGameState.g[gg2]);
                            break;
                        case "g": //Game Variable Storage by Key Value - sets the given position in the array to the value
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                f = Game1.currentGameState.getGlobalVar(things[1]);
                            break;
                        case "g1": //Game Variable Storage by Key Value - returns 1 if that key has any string assigned to it
                            // Values above 1 are capped at 1, but values of 0 or below pass
                            // through unchanged.
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                f = Math.Min(1, float.Parse(Game1.currentGameState.g[things[1]]));
                            break;
                        case "gIs0":
                            if (Game1.currentGameState.getGlobalVar(things[1]) == 0)
                                f = 1;
                            break;
                        // gIs1 and gIs2 require the key to exist, then parse the stored string and
                        // compare it with exactly 1 or 2.
                        case "gIs1":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (float.Parse(Game1.currentGameState.g[things[1]]) == 1)
                                    f = 1;
                            break;
                        case "gIs2":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (float.Parse(Game1.currentGameState.g[things[1]]) == 2)
                                    f = 1;
                            break;
                        case "gIsTalker": //Returns 1 if the global is the actor the player is talking to
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (Game1.currentGameState.g[things[1]] == InputManager.I.currentActorTalkingTo)
                                    f = 1;
                            break;
                        // Needs a current location. The global's string is compared with that
                        // location's ID here and with its faction ID in the next case.
                        case "gIsLocID":
                            if (Game1.currentGameState.getCurrentLocation() != null)
                                if (Game1.currentGameState.g.ContainsKey(things[1]))
                                    if (Game1.currentGameState.getGlobalVar_string(things[1]) == Game1.currentGameState.getCurrentLocation().ID)
                                        f = 1;
                            break;
                        case "gIsLocFaction":
                            if (Game1.currentGameState.getCurrentLocation() != null)
                                if (Game1.currentGameState.g.ContainsKey(things[1]))
                                    if (Game1.currentGameState.getGlobalVar_string(things[1]) == Game1.currentGameState.getCurrentLocation().getFactionID())
                                        f = 1;
                            break;
                        case "gIsTalkerFaction": //Returns 1 if the global is the faction of the actor the player is talking to
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo) != null)
                                    if (Game1.currentGameState.g[things[1]] == ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo).faction)
                                        f = 1;
                            break;
                        // Gives 1 if the actor whose ID is stored in the global has the dialog
                        // node ID given in things[2].
                        case "gIsActorWithDialogNodeID":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                            {
                                string actorID = Game1.currentGameState.getGlobalVar_string(things[1]);
                                foreach (Actor ac in ZoneManager.I.z.actors.Values)
                                {
                                    if (ac.dialogNodeID == things[2])
                                        if (actorID == ac.ID)
                                            f = 1;
                                }
                            }
                            break;
                        case "gLocDiscovered": //Global Location is Discovered
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                            {
                                // The global holds a location ID, which getLocation resolves. A
                                // null location leaves 0.
                                Location loc = Game1.currentGameState.getLocation(Game1.currentGameState.getGlobalVar_string(things[1]));
                                if (loc != null)
                                    if (loc.discovered)
                                        f = 1;
                            }
                            break;
                        case "gLocTag": //Global Location has Tag
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                            {
                                Location loc = Game1.currentGameState.getLocation(Game1.currentGameState.getGlobalVar_string(things[1]));
                                if (loc != null)
                                    if (loc.tags.Contains(things[2]))
                                        f = 1;
                            }
                            break;
                        case "gIs": //Returns 1 if the global variable holds the given string
                            // Accepts either 'gIs:key,value' or 'gIs:key:value'. Only the comma
                            // form first checks that the key exists.
                            if (things[1].Contains(','))
                            {
                                string[] commaThings = things[1].Split(',');
                                if (Game1.currentGameState.g.ContainsKey(commaThings[0]))
                                    if (Game1.currentGameState.getGlobalVar_string(commaThings[0]) == commaThings[1])
                                        f = 1;
                            }
                            else if (things.Length > 1)
                                if (Game1.currentGameState.getGlobalVar_string(things[1]) == things[2])
                                    f = 1;
                            break;
                        // gIsNot mirrors gIs. In the comma form a missing key gives 0, not 1.
                        case "gIsNot":
                            if (things[1].Contains(','))
                            {
                                string[] commaThings = things[1].Split(',');
                                if (Game1.currentGameState.g.ContainsKey(commaThings[0]))
                                    if (Game1.currentGameState.getGlobalVar_string(commaThings[0]) != commaThings[1])
                                        f = 1;
                            }
                            else if (things.Length > 1)
                                if (Game1.currentGameState.getGlobalVar_string(things[1]) != things[2])
                                    f = 1;
                            break;
                        case "gIsLessThan":
                            if (Game1.currentGameState.getGlobalVar(things[1]) < float.Parse(things[2]))
                                f = 1;
                            break;
                        case "gIsMoreThan":
                        case "gIsGreaterThan":
                            if (Game1.currentGameState.getGlobalVar(things[1]) > float.Parse(things[2]))
                                f = 1;
                            break;
                        case "gIsString":
                            // Gives 1 only when the key exists and its stored text doesn't parse
                            // as a float and is neither empty nor '0'; f1 only receives TryParse's
                            // output.
                            float f1 = 0;
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (!float.TryParse(Game1.currentGameState.g[things[1]], out f1))
                                    if (Game1.currentGameState.getGlobalVar_string(things[1]) != "")
                                        if (Game1.currentGameState.getGlobalVar_string(things[1]) != "0")
                                            f = 1;
                            break;
                        // The global must hold the ID of the party member at index things[2]. An
                        // index past the end leaves 0.
                        case "gIsPartyActorNum":
                            if (Game1.currentGameState.partyActors.Count > int.Parse(things[2]))
                                if (Game1.currentGameState.getGlobalVar_string(things[1]) == Game1.currentGameState.partyActors[int.Parse(things[2])].ID)
                                    f = 1;
                            break;
                        // Compares the party member at index things[1] with mainPlayerActorID.
                        case "mainPlayerIsPartyActorNum":
                            if (Game1.currentGameState.partyActors.Count > int.Parse(things[1]))
                                if (Game1.currentGameState.partyActors[int.Parse(things[1])].ID == Game1.currentGameState.mainPlayerActorID)
                                    f = 1;
                            break;
                        case "mainPlayerIsActorType":
                            if (ZoneManager.I.getPlayer(true, false).actorTypeID == things[1])
                                f = 1;
                            break;
                        case "tActorType":
                            if (target != null)
                                if (target.actorTypeID == things[1])
                                    f = 1;
                            break;
                        case "cActorType":
                            if (caster != null)
                                if (caster.actorTypeID == things[1])
                                    f = 1;
                            break;
                        case "gt": //gTime
                        case "gTime": //Game Variable Storage by Key Value - returns when the given position in the array was last updated
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                f = Game1.currentGameState.getGlobalVarWorldTime(things[1]);
                            break;
                        case "gtSince": //gTimeSince
                        case "gTimeSince": //Game Variable Storage by Key Value - returns the difference betwen time in the array and now
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                f = Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(things[1]);
                            break;
                        // The elapsed time is worldTime minus the time the key was last set, and
                        // each variant compares that gap with things[2]. Only the OrNeverAssigned
                        // form below gives 1 for a key that was never set.
                        case "gTimeSinceLessThan":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(things[1]) < float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "gTimeSinceLessThanOrEqual":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(things[1]) <= float.Parse(things[2]))
                                    f = 1;
                            break;
                        case "gTimeSinceMoreThanOrNeverAssigned":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                            {
                                if (Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(things[1]) > float.Parse(things[2]))
                                    f = 1;
                            }
                            else
                                f = 1;
                            break;
                        case "gTimeSinceMoreThan":
                            if (Game1.currentGameState.g.ContainsKey(things[1]))
                                if (Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(things[1]) > float.Parse(things[2]))
                                    f = 1;
                            break;
                        // Uses the key formed with the current location's ID, as gPlusLocID does.
                        case "gPlusLocIDTimeSince":
                            string gg3 = things[1] + Game1.currentGameState.getCurrentLocation().ID;
                            if (Game1.currentGameState.g.ContainsKey(gg3))
                                f = Game1.currentGameState.worldTime - Game1.currentGameState.getGlobalVarWorldTime(gg3);
                            break;
                        //Elemental
                        case "geo":
                        case "geo_visuals":
                            // geo reads the elemental strength around the caster's tile. The
                            // optional third part is the radius, defaulting to 0, and the _visuals
                            // form passes true as the last argument of getElementalStrengthOfArea.
                            bool geovisuals = false;
                            if (things[0] == "geo_visuals")
                                geovisuals = true;
                            float geoRad = 0;
                            if (things.Length > 2)
                                geoRad = float.Parse(things[2]);
                            if (caster != null)
                                f = ZoneManager.I.getElementalStrengthOfArea((Element)Enum.Parse(typeof(Element), things[1]), caster.positionTC, geoRad, geovisuals);
                            break;
                        // geoTarget prefers targetTC and falls back to the target actor's tile.
                        // With neither, f stays 0.
                        case "geoTarget":
                        case "geoTarget_visuals":
                            bool geoTvisuals = false;
                            if (things[0] == "geoTarget_visuals")
                                geoTvisuals = true;
                            float geoTRad = 0;
                            if (things.Length > 2)
                                geoTRad = float.Parse(things[2]);
                            if (targetTC != null)
                                f = ZoneManager.I.getElementalStrengthOfArea((Element)Enum.Parse(typeof(Element), things[1]), targetTC, geoTRad, geoTvisuals);
                            else if (target != null)
                                f = ZoneManager.I.getElementalStrengthOfArea((Element)Enum.Parse(typeof(Element), things[1]), target.positionTC, geoTRad, geoTvisuals);
                            break;
                        // geoXY reads a fixed tile with radius 0: 'geoXY:element:3:4'.
                        case "geoXY":
                            f = ZoneManager.I.getElementalStrengthOfArea((Element)Enum.Parse(typeof(Element), things[1]), new TileCoord(int.Parse(things[2]), int.Parse(things[3])), 0, false);
                            break;
                        //Actor's tileCoordinates
                        case "actorX":
                            Actor tcx = ZoneManager.I.getActor(things[1]);
                            if (tcx != null)
                                f = tcx.positionTC.X;
                            break;
                        case "actorY":
                            Actor tcy = ZoneManager.I.getActor(things[1]);
                            if (tcy != null)
                                f = tcy.positionTC.Y;
                            break;
                        // Tile distance between two named actors; if either ID isn't in the zone,
                        // f stays 0.
                        case "actorsDist":
                            Actor xx = ZoneManager.I.getActor(things[1]);
                            Actor yy = ZoneManager.I.getActor(things[2]);
                            if (xx != null)
                                if (yy != null)
                                    f = xx.positionTC.distanceInTiles(yy.positionTC);
                            break;
                        case "numActionsTargetingTile":
                            // Counts act timers whose pending action lists targetTC among its
                            // targets. The action filter in things[1] is ignored when absent or
                            // when it is not a key of Data.actions. ZoneManager's count of actions
                            // to be executed for that filter is added after the loop.
                            if (targetTC != null)
                            {
                                foreach (ActTimer aT in ZoneManager.I.z.actTimers)
                                {
                                    if (aT.actionToBeExecuted != null)
                                        if (aT.actionToBeExecuted.target.Contains(targetTC))
                                            if (things.Length <= 1 || aT.actionToBeExecuted.action == things[1] || !Data.actions.ContainsKey(things[1]))
                                                f += 1;
                                }
                                f += ZoneManager.I.getNumOf_actionsToBeExecuted("", things.Length > 1 ? things[1] : "");
                            }
                            break;
                        // Same count plus ZoneManager's tile-affecter timers on targetTC for the
                        // filter.
                        case "numActionsAndTimersTargetingTile":
                            if (targetTC != null)
                            {
                                foreach (ActTimer aT in ZoneManager.I.z.actTimers)
                                {
                                    if (aT.actionToBeExecuted != null)
                                        if (aT.actionToBeExecuted.target.Contains(targetTC))
                                            if (things.Length <= 1 || aT.actionToBeExecuted.action == things[1] || !Data.actions.ContainsKey(things[1]))
                                                f += 1;
                                }
                                f += ZoneManager.I.getNumOf_actionsToBeExecuted("", things.Length > 1 ? things[1] : "");
                                f += ZoneManager.I.getNumOf_tileAffecterTimers(things.Length > 1 ? things[1] : "", targetTC);
                            }
                            break;
                        case "numAlliesExceptCasterNearTargetWithinAV":
                            // Within things[1] tiles of the target, sums the actor value things[2]
                            // over conscious actors on the caster's hostile side, leaving out the
                            // caster itself.
                            if (target != null)
                            {
                                foreach (Actor at in ZoneManager.I.getActorsFromTileCoords(target.positionTC, int.Parse(things[1])))
                                {
                                    if (at.incapacitated)
                                        continue;
                                    if (at.ID == caster.ID)
                                        continue;
                                    if (at.isHostile() == caster.isHostile())
                                        f += at.getActorValue(things[2], true);
                                }
                            }
                            break;
                        // Same search, but each such ally whose value is above 0 adds 1 instead of
                        // its value.
                        case "numAlliesExceptCasterNearTargetWithinHasAV":
                            if (target != null)
                            {
                                foreach (Actor at in ZoneManager.I.getActorsFromTileCoords(target.positionTC, int.Parse(things[1])))
                                {
                                    if (at.incapacitated)
                                        continue;
                                    if (at.ID == caster.ID)
                                        continue;
                                    if (at.isHostile() == caster.isHostile())
                                        if (at.getActorValue(things[2], true) > 0)
                                            f += 1;
                                }
                            }
                            break;
                        // Uses the named AoE shape centred on the target instead of a radius, and
                        // counts conscious actors on the caster's side; the caster is not skipped.
                        case "numAlliesNearTargetWithinAoE":
                            if (caster != null)
                                if (target != null)
                                {
                                    List<TileCoord> tcs = ZoneManager.I.getTilesInAoE(Data.AoE[things[1]], target.positionTC);
                                    foreach (Actor at in ZoneManager.I.getActorsFromTileCoords(tcs))
                                    {
                                        if (at.incapacitated)
                                            continue;
                                        if (at.isHostile() == caster.isHostile())
                                            f += 1;
                                    }
                                }
                            break;
                        // Counts party members within the tile distance of (things[1], things[2]).
                        // An optional fourth part replaces the default of 2. partyNear and
                        // partyNearXY behave the same.
                        case "partyNear":
                        case "partyNearXY":
                            int tiles = 2;
                            if (things.Length > 3)
                                tiles = int.Parse(things[3]);

                            foreach (Actor pa in Game1.currentGameState.partyActors)
                            {
                                if (pa.positionTC.distanceInTiles(new TileCoord(float.Parse(things[1]), float.Parse(things[2]))) <= tiles)
                                    f += 1;
                            }
                            break;
                        case "allWithinAoEofCaster":
                        case "allWithinAOEofCaster":
                            if (caster != null)
                            {
                                // The Data.AoE entry is shared, so its faction is saved, set to
                                // the caster's for the tile query, and restored after the loop. On
                                // each tile, actors with a possess value above 0 are skipped. The
                                // rest count 1 each, or add their value of things[2] when a third
                                // part is given.
                                string AoEfaction = Data.AoE[things[1]].faction;
                                Data.AoE[things[1]].faction = caster.faction;
                                List<TileCoord> tcsWAoECaster = ZoneManager.I.getTilesInAoE(Data.AoE[things[1]], caster.positionTC, caster.facingRot, -1, null, caster.ID);
                                foreach (TileCoord tc in tcsWAoECaster)
                                {
                                    foreach (Actor at in ZoneManager.I.getActorsAt(tc))
                                    {
                                        if (at.getActorValue(Data.avIndex_possess, true) > 0)
                                            continue;
                                        if (things.Length < 3)
                                            f += 1;
                                        else
                                            f += at.getActorValue(things[2], true);
                                    }
                                }
                                Data.AoE[things[1]].faction = AoEfaction;
                            }
                            break;
                        case "allWithinAoEofTarget":
                        case "allWithinAOEofTarget":
                            // The target version needs no faction swap. It centres on the target
                            // actor's tile, or on targetTC when there is no target actor.
                            TileCoord targetOrTileTC = target != null ? target.positionTC : targetTC;
                            List<TileCoord> tcsWAoETarget = ZoneManager.I.getTilesInAoE(Data.AoE[things[1]], targetOrTileTC);
                            foreach (TileCoord tc in tcsWAoETarget)
                            {
                                foreach (Actor at in ZoneManager.I.getActorsAt(tc))
                                {
                                    if (at.getActorValue(Data.avIndex_possess, true) > 0)
                                        continue;
                                    if (things.Length < 3)
                                        f += 1;
                                    else
                                        f += at.getActorValue(things[2], true);
                                }
                            }
                            break;
                        //Anything Else!
                        case "z":
                            // Gives 1 when zV_wT has a key for the given zone ID.
                            if (Game1.currentGameState.zV_wT.ContainsKey(things[1]))
                                f = 1;
                            break;
                        case "currentZone":
                            if (Game1.currentGameState.currentZoneName == things[1])
                                f = 1;
                            break;
                        case "loc":
                            if (Game1.currentGameState.getCurrentLocation() != null)
                                if (Game1.currentGameState.getCurrentLocation().ID == things[1])
                                    f = 1;
                            break;
                        // Reads a member of the current location by name. The unboxing cast
                        // succeeds only when that member holds a float.
                        case "locFloat":
                            f = (float)DataManager.getValueFromString<Location>(Game1.currentGameState.getCurrentLocation(), things[1]);
                            break;
                        // locDiscovered and portWealth100 look the location up by ID and read its
                        // discovered flag or wealth level; portWealth100 needs at least 100.
                        case "locDiscovered":
                            if (Game1.currentGameState.getLocation(things[1]).discovered)
                                f = 1;
                            break;
                        case "portWealth100":
                            if (Game1.currentGameState.getLocation(things[1]).wealthLevel >= 100)
                                f = 1;
                            break;
                        case "maxFavor":
                            f = Game1.currentGameState.getMaxFavor(things[1]);
                            break;
                        case "totalFameLessThan": //Total of every fame value is less than a given number
                            float totalFameLT = Game1.currentGameState.getGlobalVar("fame_explore") + Game1.currentGameState.getGlobalVar("fame_trade") + Game1.currentGameState.getGlobalVar("fame_combat");
                            if (totalFameLT < float.Parse(things[1]))
                                f = 1;
                            break;
                        case "totalFameMoreThan": //Total of every fame value is more than a given number
                            float totalFameMT = Game1.currentGameState.getGlobalVar("fame_explore") + Game1.currentGameState.getGlobalVar("fame_trade") + Game1.currentGameState.getGlobalVar("fame_combat");
                            if (totalFameMT > float.Parse(things[1]))
                                f = 1;
                            break;
                        // Allied port count of the faction; factionPortsMoreThan compares it
                        // strictly with things[2].
                        case "factionPorts":
                            f = Data.factions[things[1]].getNumberOfAlliedPorts();
                            break;
                        case "factionPortsMoreThan":
                            int facNumPorts = Data.factions[things[1]].getNumberOfAlliedPorts();
                            if (facNumPorts > int.Parse(things[2]))
                                f = 1;
                            break;
                        case "factionWealth":
                            f = Data.factions[things[1]].getFactionWealth();
                            break;
                        // Counts the faction's fleets from getFleets. The M and B forms each pass
                        // one of the two flags as false.
                        case "factionFleets":
                            f = FleetManager.I.getFleets(things[1], true, true).Count;
                            break;
                        case "factionMFleets":
                            f = FleetManager.I.getFleets(things[1], true, false).Count;
                            break;
                        case "factionBFleets":
                            f = FleetManager.I.getFleets(things[1], false, true).Count;
                            break;
                        // Kill count for the actor type; a type never killed leaves 0.
                        case "kills":
                        case "k":
                            if (Game1.currentGameState.killsOfActorType.ContainsKey(things[1]))
                                f = Game1.currentGameState.killsOfActorType[things[1]];
                            break;
                        case "kills_g":
                        case "k_g":
                            string killBaseID = Game1.currentGameState.getGlobalVar_string(things[1]);
                            if (Game1.currentGameState.killsOfActorType.ContainsKey(killBaseID))
                                f = Game1.currentGameState.killsOfActorType[killBaseID];
                            break;
                        // Reads what Globals recorded about the previous actor-value affecter: it
                        // must have hit and have the given ID.
                        case "thisPreviousAVHit":
                            if (Globals.previousAVAffecterHit)
                                if (Globals.previousAvAffecter != null)
                                    if (Globals.previousAvAffecter.ID == things[1])
                                        f = 1;
                            break;
                        // Also needs the caster to be the one who used it and, when a third part
                        // is given, its actor value to match things[2].
                        case "myPreviousAVHit":
                            if (Globals.previousAVAffecterHit)
                                if (Globals.previousAvAffecterCaster == caster.ID)
                                    if (Globals.previousAvAffecter != null)
                                        if (Globals.previousAvAffecter.ID == things[1])
                                            if (things.Length <= 2 || Globals.previousAvAffecter.actorValue == things[2])
                                                f = 1;
                            break;
                        case "mod":
                        case "modEnabled":
                            // Looks the mod up by key first. Otherwise it searches for a mod whose
                            // nameWithoutSpecialChars matches and stops at the first match. Either
                            // way the mod must be enabled and its folder must exist.
                            if (DataManager.modInfos.ContainsKey(things[1]))
                            {
                                if (DataManager.modInfos[things[1]].enabled)
                                    if (DataManager.doesModFolderExist(things[1]))
                                        f = 1;
                            }
                            else
                            {
                                foreach (string fileName in DataManager.modInfos.Keys)
                                {
                                    if (DataManager.modInfos[fileName].nameWithoutSpecialChars == things[1])
                                    {
                                        if (DataManager.modInfos[fileName].enabled)
                                            if (DataManager.doesModFolderExist(fileName))
                                                f = 1;
                                        break;
                                    }
                                }
                            }
                            break;
                        case "keyHeld"://Also fits for controller/keyboard buttons
                            // commandHeld is indexed by the command name in things[1]; any value
                            // above 0 counts as held.
                            if (ControlsManager.I.commandHeld[things[1]] > 0)
                                f = 1;
                            break;
                        case "timedHitCheck":
                            // Gives the caster's timedHitPowerMult only when a controllable caster
                            // has one above 0 and the command's held value is above 0 and under
                            // 0.28. Each time the check passes it also queues three camera effects
                            // at the target's position.
                            if (caster != null)
                            if (caster.isControllable())
                                if (caster.getActorValue("timedHitPowerMult", false) > 0)
                                    if (ControlsManager.I.commandHeld[things[1]] > 0)
                                        if (ControlsManager.I.commandHeld[things[1]] < 0.28f)
                                        {
                                            f = caster.getActorValue("timedHitPowerMult", true);
                                            Camera.addFXtoQueue("", target.position, "White");
                                            Camera.addFXtoQueue("hitdashes", target.position, "White");
                                            Camera.addFXtoQueue("sfx_whipSnap_high", target.position, "White");
                                        }
                            break;
                        //Bad Operator, not valid
                        default:
                            // Unknown keywords and plain numbers land here and keep their text. If
                            // that text contains a letter, the check after the loop rejects the
                            // whole formula.
                            replacingOperand = false;
                            break;
                    }

                    // Snaps float noise to whole numbers. A fractional part under 0.000001, as in
                    // 1.0000001, is removed so the value is written as 1. f % 1 keeps f's sign, so
                    // -1.0000001 also snaps, to -1.
                    float absF = Math.Abs(f % 1); //get the positive decimal part
                    if (absF > 0 && absF < 0.000001)
                    {
                        f -= (f % 1);
                    }
                    // Caps the magnitude at 9999999: 12000000 is written as 9999999 and -12000000
                    // as -9999999, with Math.Sign keeping the sign.
                    if (Math.Abs(f) > 9999999)
                        f = Math.Sign(f) * 9999999;

                    //If the evaluated value should be replaced (this doesn't happen if it becomes an operator by itself)
                    if (replacingOperand)
                    {
                        // Replaced at the rightmost match, for the same reason as in the x branch.
                        int num = outputString.LastIndexOf(operands[i]);
                        outputString = outputString.Remove(num, operands[i].Length).Insert(num, f.ToString()); //Replaces the final value into the outputString
                    }
                }
            }
            //At this point the formula is checked for unpopulated terms
            foreach (char s in outputString)
            {
                // A letter still in the text means some operand was not turned into a number, such
                // as an unknown keyword or a misspelling. The error names the formula and the
                // actors, and 0 is returned without evaluating.
                if (char.IsLetter(s))
                {
                    string n = "Formula " + outputString;
                    if (caster != null)
                        n += " being cast by " + caster.ID;
                    if (target != null)
                        n += " targeted at " + target.ID;
                    Game1.debug_error(n + " not in proper format!!");
                    return 0;
                }
            }

            // Evaluate returns a double, which is narrowed to float. Flooring happens only after
            // all the arithmetic, so a total of 3.5 with floorResult becomes 3.
            float result = (float)Evaluate(outputString);
            if (floorResult)
                result = (float)Math.Floor(result);
            return result;
        }

        /// <summary>
        /// Looks a named formula up in Data.formulaGlobals and calculates it, unfloored, with the
        /// same actors, x and offhand flag. An unknown name logs an error and yields 0. originTC is
        /// not passed on, so the global formula derives it from the caster again.
        /// </summary>
        private float evaluateGlobalFormula(string s, Actor caster, Actor target, float rank, float x = 0, TileCoord targetTC = null, TileCoord originTC = null, bool usingOffhandParams = false)
        {
            float a = 0;
            Formula formula;
            if (!Data.formulaGlobals.TryGetValue(s, out formula))
            {
                Game1.debug_error("No global formula " + s + " found");
                return 0;
            }
            else
                a = formula.calculate(caster, target, rank, false, x, targetTC, null, usingOffhandParams);
            return a;
        }

        /// <summary>
        /// Computes one named value for m/Math terms. mathCalc is the name, and x is the optional
        /// number written after it. Many cases treat a set x as a threshold and return 1 or 0
        /// instead of the raw value. Cases that find nothing return 0, and unknown names are logged
        /// and also return 0.
        /// </summary>
        private float evaluateMath(string mathCalc, Actor caster, Actor target, float rank, float x, TileCoord targetTC = null, TileCoord originTC = null)
        {
            float retVarFloat = 0;
            // secondary_tc is the tile the 'near target' and per-tile cases centre on: a new
            // TileCoord built from targetTC, replaced by the target actor's tile whenever there is
            // a target. It is null when both are missing.
            TileCoord secondary_tc = targetTC == null ? null : new TileCoord(targetTC);
            if (target != null)
                secondary_tc = target.positionTC;

            switch (mathCalc)
            {
                //Numbers
                case "rand":
                    // x is raised to at least 1, and (int)x + 1 is passed as Next's exclusive
                    // upper bound. So x = 3 gives 0, 1, 2 or 3, and x = 0 gives 0 or 1.
                    x = Math.Max(x, 1);
                    retVarFloat = Game1.random.Next(0, (int)x + 1);
                    break;
                // Next(0, 2) returns 0 or 1, so the result is 1 or -1.
                case "randSign":
                    retVarFloat = 1;
                    if (Game1.random.Next(0, 2) > 0)
                        retVarFloat = -1;
                    break;
                //Actor Effects: Facing and Distance
                case "evasionfacing":
                case "evasionFacing":
                case "evaFacing":
                case "evafacing":
                case "evasionfacing_diffFromBack":
                case "evasionfacing_diffFromOpposite":
                    // Facing-based evasion multiplier for the target when the caster acts on it.
                    // Missing actors or an incapacitated target give 0, and a directionless target
                    // type gives 1. Otherwise the facing difference is snapped by
                    // Data.getNearestRot and mapped through getEvasionMult: 0 gives 1, 90 gives
                    // 0.5, 180 gives 0.1.
                    if (caster == null || target == null)
                        retVarFloat = 0;
                    else
                    {
                        if (target.incapacitated)
                            retVarFloat = 0;
                        else
                        {
                            if (Data.actorTypes_array[target.actorTypeIDnum].directionless)
                            {
                                retVarFloat = 1;
                                // This break leaves the switch, so the directionless 1 skips the
                                // adjustments and the cap below.
                                break;
                            }
                            float rotDiff = ZoneManager.I.getFacingDifferenceBetweenActors(caster, target);
                            rotDiff = Data.getNearestRot(rotDiff);
                            retVarFloat = getEvasionMult(rotDiff);
                            // The diffFromBack form subtracts 0.1 from the mapped value, so its
                            // lowest result is 0.
                            if (mathCalc == "evasionfacing_diffFromBack")
                                retVarFloat -= 0.1f;
                            if (mathCalc == "evasionfacing_diffFromOpposite")
                            {
                                // eTarget is the same object as target, so this turns the target
                                // itself by 180 degrees, measures and maps the facing difference
                                // again, and subtracts that multiplier before turning it back. The
                                // two facingRot changes must stay paired, or the target keeps the
                                // flipped facing after the formula runs.
                                Actor eTarget = target;
                                eTarget.facingRot += 180;
                                float rotDiffN = ZoneManager.I.getFacingDifferenceBetweenActors(caster, target);
                                rotDiffN = Data.getNearestRot(rotDiffN);
                                float evaMult = getEvasionMult(rotDiffN);
                                retVarFloat -= evaMult;
                                eTarget = target;
                                eTarget.facingRot -= 180;
                            }
                            // The result is capped at 1; the diffFromOpposite form can go below 0.
                            retVarFloat = Math.Min(1, retVarFloat);
                        }
                    }
                    break;
                // Flanking bonus limited by the target's flank modifier. With physical evasion 40,
                // a 90-degree difference maps to 0.5, so 40 - 20 = 20, and a flank modifier of 15
                // caps the result at 15. A difference of 0, a directionless type, a modifier of 0
                // or below, or an incapacitated target give 0.
                case "evaFacingMod":
                    if (caster == null || target == null)
                        retVarFloat = 0;
                    else
                    {
                        float maxEvasion = target.getActorValue(Data.avIndex_PhysEva, true);
                        float flankModifier = target.getActorValue(Data.avIndex_PhysEvaFlank, false);
                        if (target.incapacitated)
                            retVarFloat = 0;
                        else
                        {
                            if (flankModifier > 0)
                            {
                                if (Data.actorTypes_array[target.actorTypeIDnum].directionless)
                                {
                                    retVarFloat = 0;
                                    break;
                                }
                                float rotDiff = ZoneManager.I.getFacingDifferenceBetweenActors(caster, target);
                                rotDiff = Data.getNearestRot(rotDiff);
                                float evaMultMod = 0;
                                evaMultMod = getEvasionMult(rotDiff);
                                if (rotDiff != 0)
                                {
                                    float a = maxEvasion * 1;
                                    float b = maxEvasion * evaMultMod;
                                    float c = flankModifier;
                                    retVarFloat = Math.Min(a - b, c);
                                }
                            }
                        }
                    }
                    break;
                // frontFacing gives 1 when the facing difference is within 45 degrees of 0, from
                // 315 to 360 or from 0 to 45; backFacing below uses 135 to 225. Both stay 0 for a
                // directionless target.
                case "frontFacing":
                    if (target == null)
                        break;
                    if (Data.actorTypes_array[target.actorTypeIDnum].directionless)
                        break;
                    float frontFacingDiff = ZoneManager.I.getFacingDifferenceBetweenActors(caster, target);
                    if (frontFacingDiff >= 315 || frontFacingDiff <= 45)
                        retVarFloat = 1;
                    break;
                case "backFacing":
                    if (target == null)
                        break;
                    if (Data.actorTypes_array[target.actorTypeIDnum].directionless)
                        break;
                    float backFacingDiff = ZoneManager.I.getFacingDifferenceBetweenActors(caster, target);
                    if (backFacingDiff >= 135 && backFacingDiff <= 225)
                        retVarFloat = 1;
                    break;
                case "tileDistance":
                case "tiledistance":
                case "distance":
                    // Tile distance from the caster to the target actor, or to targetTC when there
                    // is no target. A non-zero x turns it into a test that gives 1 when the
                    // distance is at least x.
                    if (caster != null && target != null)
                    {
                        retVarFloat = caster.positionTC.distanceInTiles(target.positionTC);
                        if (x != 0)
                        {
                            if (retVarFloat >= x)
                                retVarFloat = 1;
                            else
                                retVarFloat = 0;
                        }
                    }
                    else if (caster != null && targetTC != null)
                    {
                        retVarFloat = caster.positionTC.distanceInTiles(targetTC);
                        if (x != 0)
                        {
                            if (retVarFloat >= x)
                                retVarFloat = 1;
                            else
                                retVarFloat = 0;
                        }
                    }
                    break;
                // Distance in tiles from the player fleet's flagship to the target; 0 without a
                // fleet, flagship or target.
                case "distanceFleet":
                    if (target != null)
                        if (FleetManager.I.getPlayerFleet() != null)
                            if (FleetManager.I.getPlayerFleet().getFlagship() != null)
                                retVarFloat = FleetManager.I.getPlayerFleet().getFlagship().positionTC.distanceInTiles(target.positionTC);
                    break;
                // distanceRaw uses TileCoord.distance rather than distanceInTiles;
                // distanceTargetTC below does the same toward targetTC.
                case "distanceRaw":
                    if (caster != null && target != null)
                        retVarFloat = caster.positionTC.distance(target.positionTC);
                    break;
                // distanceLessThan checks targetTC before the target actor, the reverse order of
                // distance, and gives 1 when the distance is strictly below x.
                case "distanceLessThan":
                    if (caster != null && targetTC != null)
                    {
                        retVarFloat = caster.positionTC.distanceInTiles(targetTC);
                        if (retVarFloat < x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    else if (caster != null && target != null)
                    {
                        retVarFloat = caster.positionTC.distanceInTiles(target.positionTC);
                        if (retVarFloat < x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "distFromCaster":
                    retVarFloat = Globals.tilesDistanceFromCaster;
                    break;
                // Gives 1 when the distance recorded in Globals.tilesDistanceFromCaster is greater
                // than x.
                case "distFromCasterLessThan":
                    if (x < Globals.tilesDistanceFromCaster)
                        retVarFloat = 1;
                    break;
                case "distanceTargetTC":
                    if (caster != null && targetTC != null)
                        retVarFloat = caster.positionTC.distance(targetTC);
                    break;
                case "cDistanceMoved":
                    // TileCoord.NegativeOne marks that no start position was recorded, and that
                    // gives 0. Otherwise the result is the tile distance from that start to the
                    // caster's current tile.
                    if (caster == null || caster.state == null || caster.state.positionBeforeMoving == TileCoord.NegativeOne)
                        retVarFloat = 0;
                    else
                        retVarFloat = caster.state.positionBeforeMoving.distanceInTiles(caster.positionTC);
                    break;
                // Reads the caster's own per-turn counter; the next case reads InputManager's
                // counter without any actor.
                case "cTilesMovedThisTurn":
                    if (caster == null || caster.state == null)
                        retVarFloat = 0;
                    else
                        retVarFloat = caster.state.tilesMovedThisTurn;
                    break;
                case "tilesMovedThisTurn":
                    retVarFloat = InputManager.I.tilesMovedThisTurn;
                    break;
                // Same computation as cDistanceMoved.
                case "cDistanceFromCOriginalPos":
                    if (caster == null || caster.state == null || caster.state.positionBeforeMoving == TileCoord.NegativeOne)
                        retVarFloat = 0;
                    else
                        retVarFloat = caster.state.positionBeforeMoving.distanceInTiles(caster.positionTC);
                    break;
                // With a target that has no recorded start, this is the caster-to-target distance;
                // with a start, it is how far the target is from its own start. With only
                // targetTC, it is the distance to that tile from the caster's start, or from the
                // caster's tile when no start is recorded.
                case "tDistanceFromCOriginalPos":
                    if (target != null)
                        if (target.state.positionBeforeMoving == TileCoord.NegativeOne)
                            retVarFloat = caster.positionTC.distanceInTiles(target.positionTC);
                        else
                            retVarFloat = target.state.positionBeforeMoving.distanceInTiles(target.positionTC);
                    else if (targetTC != null)
                        if (caster.state == null || caster.state.positionBeforeMoving == TileCoord.NegativeOne)
                            retVarFloat = caster.positionTC.distanceInTiles(targetTC);
                        else
                            retVarFloat = caster.state.positionBeforeMoving.distanceInTiles(targetTC);
                    break;
                //Actor Effects: Behavior
                case "targetExists":
                    if (target != null)
                        retVarFloat = 1;
                    break;
                case "targetIsCaster":
                    if (target != null && caster != null)
                        if (target.ID == caster.ID)
                            retVarFloat = 1;
                    break;
                // Also 1 when the target rides the caster or carries it, compared by ID through
                // mountedBy and mountedOn.
                case "targetIsCasterOrCasterMount":
                    if (target != null && caster != null)
                        if (target.ID == caster.ID || target.ID == caster.mountedBy || target.ID == caster.mountedOn)
                            retVarFloat = 1;
                    break;
                case "percentHPLost":
                    if (caster == null)
                        break;
                    // Fraction of HP missing: 30 HP of 40 gives 1 - 0.75 = 0.25.
                    float x1a = caster.getActorValue("HP", true) / caster.getActorValue("HPMax", true);
                    retVarFloat = 1 - x1a;
                    break;
                case "targetPercentHPLost":
                    if (target == null)
                        break;
                    float x1 = target.getActorValue("HP", true) / target.getActorValue("HPMax", true);
                    retVarFloat = 1 - x1;
                    break;
                case "targetPercentHPLowerThan":
                    if (target == null)
                        break;
                    // HP is floored before dividing, and the target test is inclusive: 19.6 HP of
                    // 40 gives 19 / 40 = 0.475, which passes for x = 0.5. The caster versions
                    // below use a strict comparison.
                    float x1b = (float)Math.Floor(target.getActorValue("HP", true)) / target.getActorValue("HPMax", true);
                    if (x1b <= x)
                        retVarFloat = 1;
                    break;
                case "casterPercentHPLowerThan":
                    if (caster == null)
                        break;
                    float x1c = (float)Math.Floor(caster.getActorValue("HP", true)) / caster.getActorValue("HPMax", true);
                    if (x1c < x)
                        retVarFloat = 1;
                    break;
                case "casterPercentMPLowerThan":
                    if (caster == null)
                        break;
                    float x1d = (float)Math.Floor(caster.getActorValue("MP", true)) / caster.getActorValue("MPMax", true);
                    if (x1d < x)
                        retVarFloat = 1;
                    break;
                case "tBreakableWeapon":
                    if (target == null)
                        break;
                    // The result comes from calling target.breakWeapon(), so evaluating this term
                    // runs that call every time. tBreakableArmor and tDropItem work the same way
                    // with breakArmor and dropItem.
                    if (target.breakWeapon())
                        retVarFloat = 1;
                    break;
                case "tBrokenWeapon":
                    if (target == null)
                        break;
                    // Inventory slots 0 and 1 are checked for a broken item. tArmed checks the
                    // same two slots for any item, and tArmored checks slot 2.
                    if ((target.inventory.items[0] != null && target.inventory.items[0].broken) || (target.inventory.items[1] != null && target.inventory.items[1].broken))
                    {
                        retVarFloat = 1;
                    }
                    break;
                case "tBreakableArmor":
                    if (target == null)
                        break;
                    if (target.breakArmor())
                        retVarFloat = 1;
                    break;
                case "tDropItem":
                    if (target == null)
                        break;
                    if (target.dropItem())
                        retVarFloat = 1;
                    break;
                //Battle Status
                case "cIncapped":
                    if (caster == null)
                        break;
                    // An actor counts as incapacitated either by its flag or by HP at 0 or below.
                    if (caster.incapacitated || caster.getActorValue("HP", true) <= 0)
                        retVarFloat = 1;
                    break;
                case "incapped":
                case "tIncapped":
                    if (target == null)
                        break;
                    if (target.incapacitated || target.getActorValue("HP", true) <= 0)
                        retVarFloat = 1;
                    break;
                case "tRevivable":
                    if (target == null)
                        break;
                    if (Data.actorTypes_array[target.actorTypeIDnum].unrevivable == false)
                        retVarFloat = 1;
                    break;
                // Remaining duration of the target's dying effect, read only while it is
                // incapacitated.
                case "tDeathTimerLeft":
                    if (target == null)
                        break;
                    if (target.incapacitated)
                        retVarFloat = target.getDurationOfActorValueEffect("dying");
                    break;
                case "mpCostOfDelayedAbility":
                    if (caster == null)
                        break;
                    // While the caster is casting or charging, finds its pending act timer and
                    // calculates that action's MP cost, using the stored rank and first target
                    // tile.
                    if (caster.getActorValue(Data.avIndex_casting, true) > 0 || caster.getActorValue(Data.avIndex_charging, true) > 0)
                    {
                        ActTimer actTimer = ZoneManager.I.z.getActTimerWithCasterID(caster.ID);
                        if (actTimer != null)
                            retVarFloat = Data.actions[actTimer.actionToBeExecuted.action].mpCost.calculate(caster, null, actTimer.actionToBeExecuted.rank, false, 0, actTimer.actionToBeExecuted.target[0]);
                    }
                    break;
                case "tCancel":
                    if (target == null)
                        break;
                    if (target.getActorValue("charging", true) > 0 || target.getActorValue("casting", true) > 0)
                        retVarFloat = 1;
                    break;
                case "cCritical":
                    if (caster == null)
                        break;
                    if (caster.isCritical())
                        retVarFloat = 1;
                    break;
                case "tCritical":
                    if (target == null)
                        break;
                    if (target.isCritical())
                        retVarFloat = 1;
                    break;
                case "tCurable": //Checks if the number of countdown effects that are harmful is higher than 0
                    if (target == null)
                        break;

                    // An effect counts when general removal can remove it, its magnitude's sign
                    // equals the actor value's harmfulMagnitude, and its duration is 0 or more or
                    // -3 or less. Durations -1 and -2 never count, and 'wet' is ignored while the
                    // target is drowning.
                    foreach (ActorValueEffect aVE in target.activeEffects)
                    {
                        if (Data.avs[aVE.actorValue].canBeRemovedByNonspecificAVEffectRemoval == false)
                            continue;
                        if (aVE.actorValue == "wet" && target.getActorValue(Data.avIndex_drowning, true) > 0)
                            continue;
                        if (Math.Sign(aVE.magnitude) == Data.avs[aVE.actorValue].harmfulMagnitude)
                            if (aVE.duration >= 0 || aVE.duration <= -3)
                                retVarFloat = 1;
                    }
                    break;
                case "tNegativeStatuses": //Counts the countdown effects that are harmful
                    if (target == null)
                        break;

                    // Adds 1 per effect under the same rules that tCurable tests, instead of only
                    // reporting whether any exists.
                    foreach (ActorValueEffect aVE in target.activeEffects)
                    {
                        if (Data.avs[aVE.actorValue].canBeRemovedByNonspecificAVEffectRemoval == false)
                            continue;
                        if (aVE.actorValue == "wet" && target.getActorValue(Data.avIndex_drowning, true) > 0)
                            continue;
                        if (Math.Sign(aVE.magnitude) == Data.avs[aVE.actorValue].harmfulMagnitude)
                            if (aVE.duration >= 0 || aVE.duration <= -3)
                                retVarFloat += 1;
                    }
                    break;
                case "tStatuses": //Checks the number of status effects target has, no matter what they do
                    if (target == null)
                        break;

                    foreach (ActorValueEffect aVE in target.activeEffects)
                    {
                        // Effects timed in real time are skipped here, and the harmful-sign test
                        // is dropped, so helpful statuses count too.
                        if (aVE.durationIsInRealtime)
                            continue;
                        if (Data.avs[aVE.actorValue].canBeRemovedByNonspecificAVEffectRemoval == false)
                            continue;
                        if (aVE.actorValue == "wet" && target.getActorValue(Data.avIndex_drowning, true) > 0)
                            continue;
                        if (aVE.duration >= 0 || aVE.duration <= -3)
                            retVarFloat += 1;
                    }
                    break;
                case "prevTStatuses": //Checks the number of status effects the last av affecter's target has, no matter what they do
                    // Replaces the local target with the actor Globals recorded as the previous
                    // affecter's target, then counts as tStatuses does but without skipping
                    // real-time effects.
                    target = ZoneManager.I.getActor(Globals.previousAvAffecterTarget);
                    if (target == null)
                        break;

                    foreach (ActorValueEffect aVE in target.activeEffects)
                    {
                        if (Data.avs[aVE.actorValue].canBeRemovedByNonspecificAVEffectRemoval == false)
                            continue;
                        if (aVE.actorValue == "wet" && target.getActorValue(Data.avIndex_drowning, true) > 0)
                            continue;
                        if (aVE.duration >= 0 || aVE.duration <= -3)
                            retVarFloat += 1;
                    }
                    break;
                // casterCurrentTurn is also 1 outside combat, while casterNotCurrentTurn needs
                // combat mode.
                case "casterCurrentTurn":
                    if (caster != null)
                        if (ZoneManager.I.currentTurn == caster.ID || !ZoneManager.I.combatMode)
                            retVarFloat = 1;
                    break;
                case "casterNotCurrentTurn":
                    if (caster != null)
                        if (ZoneManager.I.currentTurn != caster.ID && ZoneManager.I.combatMode)
                            retVarFloat = 1;
                    break;
                //Combat TurnOrder (ActTimers)
                case "tActTimer":
                    // The target's act timer value, or its actTime actor value when it has no
                    // timer. tActTimerLeft returns the timer's time left instead.
                    if (target != null)
                    {
                        if (ZoneManager.I.z.getActTimerWithID(target.ID) != null)
                            retVarFloat = ZoneManager.I.z.getActTimerWithID(target.ID).timer;
                        else
                            retVarFloat = target.getActorValue("actTime", true);
                    }
                    break;
                case "tActTimerLeft":
                    if (target != null)
                    {
                        if (ZoneManager.I.z.getActTimerWithID(target.ID) != null)
                            retVarFloat = ZoneManager.I.z.getActTimerWithID(target.ID).getTimeLeft();
                        else
                            retVarFloat = target.getActorValue("actTime", true);
                    }
                    break;
                // Gives 1 when the target's time left, or its actTime without a timer, is below x.
                case "tCanActBefore":
                    if (target != null)
                    {
                        float timeForActing = 99;
                        if (ZoneManager.I.z.getActTimerWithID(target.ID) != null)
                            timeForActing = ZoneManager.I.z.getActTimerWithID(target.ID).getTimeLeft();
                        else
                            timeForActing = target.getActorValue("actTime", true);
                        if (timeForActing < x)
                            retVarFloat = 1;
                    }
                    break;
                //Engrained Actor Truths
                case "weight":
                    if (target != null)
                        retVarFloat = Data.actorTypes_array[target.actorTypeIDnum].weight;
                    break;
                // Adds the type weight of each actor on targetTC and of each item entry there, one
                // type weight per entry whatever its quantity.
                case "weightAtTC":
                    if (targetTC != null)
                    {
                        foreach (Actor at in ZoneManager.I.getActorsAt(targetTC))
                            retVarFloat += Data.actorTypes_array[at.actorTypeIDnum].weight;
                        foreach (Item i in ZoneManager.I.getTile(targetTC).items)
                            retVarFloat += Data.itemTypes_array[i.IDnum].weight;
                    }
                    break;
                case "controllable":
                    if (caster != null)
                        if (caster.isControllable())
                            retVarFloat = 1;
                    break;
                case "moving":
                    if (caster.movement != Vector2.Zero)
                        retVarFloat += 1;
                    break;
                case "cFacingRot":
                    if (caster != null)
                        retVarFloat = (caster.facingRot + 360) % 360 ;
                    break;
                case "tFacingRot":
                    if (target != null)
                        retVarFloat = (target.facingRot + 360) % 360;
                    break;
                //Actor Faction Data
                case "tPlayer":
                    if (target != null)
                        if (target.faction == "player")
                            retVarFloat = 1;
                    break;
                case "tParty":
                case "party":
                    if (target != null)
                        if (Game1.currentGameState.partyActors.Contains(target))
                            retVarFloat = 1;
                    break;
                case "hostile":
                    if (caster != null)
                        if (caster.isHostile())
                            retVarFloat = 1;
                    break;
                case "tHostile":
                    if (target != null)
                        if (target.isHostile())
                            retVarFloat = 1;
                    break;
                case "unkillable":
                    if (target != null)
                        if (target.unkillable)
                            retVarFloat = 1;
                    break;
                case "tCombatant":
                    if (target != null)
                        if (ZoneManager.I.z.getActTimerWithID(target.ID) != null)
                            retVarFloat = 1;
                    break;
                case "sameHostile":
                    if (target == null)
                        break;
                    if (caster.isHostile() == target.isHostile())
                        retVarFloat = 1;
                    break;
                // Also gives 1 when the target is controllable, whatever side it is on.
                case "sameHostileOrPlayerControllable":
                    if (target == null)
                        break;
                    if (caster.isHostile() == target.isHostile())
                        retVarFloat = 1;
                    if (target.isControllable())
                        retVarFloat = 1;
                    break;
                case "diffHostile":
                    if (target == null)
                        break;
                    if (caster.isHostile() != target.isHostile())
                        retVarFloat = 1;
                    break;
                // These two compare the target's side with the zone's current actor instead of the
                // caster.
                case "sameHostileCurrentActor":
                    if (target == null)
                        break;
                    if (ZoneManager.I.getCurrentActor() != null)
                        if (ZoneManager.I.getCurrentActor().isHostile() == target.isHostile())
                            retVarFloat = 1;
                    break;
                case "diffHostileCurrentActor":
                    if (target == null)
                        break;
                    if (ZoneManager.I.getCurrentActor() != null)
                        if (ZoneManager.I.getCurrentActor().isHostile() != target.isHostile())
                            retVarFloat = 1;
                    break;
                case "casterIsTarget":
                    if (caster == null || target == null)
                        break;
                    if (target.ID == caster.ID)
                        retVarFloat = 1;
                    break;
                case "casterIsntTarget":
                    if (caster == null || target == null)
                        break;
                    if (target.ID != caster.ID)
                        retVarFloat = 1;
                    break;
                // Needs a tameable target type, opposite hostile sides and a conscious target.
                case "tTameable":
                    if (target == null)
                        break;
                    if (Data.actorTypes_array[target.actorTypeIDnum].tameable && caster.isHostile() != target.isHostile() && !target.incapacitated)
                        retVarFloat = 1;
                    break;
                //Actor Last Damage Taken
                case "tLastDmgTaken": //Target Damage
                    if (target == null)
                        break;
                    if (ZoneManager.I.getActor(target.ID) != null)
                        retVarFloat = Math.Max(0, ZoneManager.I.getActor(target.ID).lastHPDamageTaken);
                    break;
                // Damage capped at the HP the actor had before the hit: 12 damage taken at 5 HP
                // gives 5.
                case "tLastDmgTakenCappedAtHPBeforeDamageTaken":
                    if (target == null)
                        break;
                    if (ZoneManager.I.getActor(target.ID) != null)
                    {
                        Actor a = ZoneManager.I.getActor(target.ID);
                        retVarFloat = Math.Max(0, Math.Min(a.HPBeforeLastHPDamageTaken, a.lastHPDamageTaken));
                    }
                    break;
                // The Raw forms return lastHPDamageTaken with its sign.
                case "tLastDmgTakenRaw":
                    if (target == null)
                        break;
                    if (ZoneManager.I.getActor(target.ID) != null)
                        retVarFloat = ZoneManager.I.getActor(target.ID).lastHPDamageTaken;
                    break;
                case "cLastDmgTaken":
                    if (caster == null)
                        break;
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        retVarFloat = Math.Max(0, ZoneManager.I.getActor(caster.ID).lastHPDamageTaken);
                    break;
                case "cLastDmgTakenCappedAtHPBeforeDamageTaken":
                    if (caster == null)
                        break;
                    if (ZoneManager.I.getActor(caster.ID) != null)
                    {
                        Actor a = ZoneManager.I.getActor(caster.ID);
                        retVarFloat = Math.Max(0, Math.Min(a.HPBeforeLastHPDamageTaken, a.lastHPDamageTaken));
                    }
                    break;
                case "cLastDmgTakenRaw":
                    if (caster == null)
                        break;
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        retVarFloat = ZoneManager.I.getActor(caster.ID).lastHPDamageTaken;
                    break;
                case "cHPBeforeLastHPDamageTaken":
                    if (caster == null)
                        break;
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        retVarFloat = Math.Max(0, ZoneManager.I.getActor(caster.ID).HPBeforeLastHPDamageTaken);
                    break;
                case "tHPBeforeLastHPDamageTaken":
                    if (target == null)
                        break;
                    if (ZoneManager.I.getActor(target.ID) != null)
                        retVarFloat = Math.Max(0, ZoneManager.I.getActor(target.ID).HPBeforeLastHPDamageTaken);
                    break;
                case "tLastDmgHealed": //Target Health Gain
                    if (target == null)
                        break;
                    // Keeps only values of 0 or below; any positive damage returns 0.
                    if (ZoneManager.I.getActor(target.ID) != null)
                        retVarFloat = Math.Min(0, ZoneManager.I.getActor(target.ID).lastHPDamageTaken);
                    break;
                // These two compare the caster's last damage strictly with x.
                case "cLastDmgTakenGreaterThan":
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        if (ZoneManager.I.getActor(caster.ID).lastHPDamageTaken > x)
                            retVarFloat = 1;
                    break;
                case "cLastDmgTakenLessThan":
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        if (ZoneManager.I.getActor(caster.ID).lastHPDamageTaken < x)
                            retVarFloat = 1;
                    break;
                case "cLastDmgTakenVsLifeSkill":
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        retVarFloat = Math.Min(Math.Max(0, ZoneManager.I.getActor(caster.ID).lastHPDamageTaken), caster.getActorValue("skill_Life", true));
                    break;
                // Limited instead by half of skill_Life, never less than 1: skill 7 limits to 3.5,
                // and skill 1 limits to 1.
                case "cLastDmgTakenVsHalfLifeSkill":
                    if (ZoneManager.I.getActor(caster.ID) != null)
                        retVarFloat = Math.Min(Math.Max(0, ZoneManager.I.getActor(caster.ID).lastHPDamageTaken), Math.Max(1, caster.getActorValue("skill_Life", true) * 0.5f));
                    break;
                // Gives 1 when damage is below floor(skill_Life / 2) + 1. With skill 7 the bound
                // is 4, so 3 damage passes and 4 does not. The Plus2 form raises the bound by one
                // more.
                case "cLastDmgTakenLessThanHalfLifeSkillPlus1":
                    if (ZoneManager.I.getActor(caster.ID).lastHPDamageTaken < Math.Floor(caster.getActorValue("skill_Life", true) * 0.5f) + 1)
                        retVarFloat = 1;
                    break;
                case "cLastDmgTakenLessThanHalfLifeSkillPlus2":
                    if (ZoneManager.I.getActor(caster.ID).lastHPDamageTaken < Math.Floor(caster.getActorValue("skill_Life", true) * 0.5f) + 2)
                        retVarFloat = 1;
                    break;
                //Weird Actor Values
                case "cIsMP":
                    if (caster == null)
                        break;
                    // Gives 1 only when the caster's MP equals x exactly.
                    if (caster.getActorValue("MP", true) == x)
                        retVarFloat = 1;
                    break;
                case "soonestAllyActTimer":
                    // Starts from the caster's own actTime, as both the best time left and the
                    // returned timer. Each actor timer of another actor with the same hostile flag
                    // and less time left replaces both. The timer value of the soonest one is
                    // returned, not its time left.
                    float soonestTimeLeft = caster.getActorValue("actTime", true);
                    float soonestTimer = soonestTimeLeft;
                    foreach (ActTimer iterator in ZoneManager.I.z.actTimers)
                    {
                        if (iterator.isAnActorTimer())
                        {
                            Actor ally = ZoneManager.I.getActor(iterator.actorID);
                            if (ally != null)
                            {
                                if (ally.ID == caster.ID)
                                    continue; // because i don't wanna put it into an else
                                if (ally.hostile == caster.hostile)
                                {
                                    float timeLeft = iterator.getTimeLeft();
                                    if (soonestTimeLeft > timeLeft)
                                    {
                                        soonestTimeLeft = timeLeft;
                                        soonestTimer = iterator.timer;
                                    }
                                }
                            }
                        }
                    }
                    retVarFloat = soonestTimer;
                    break;
                case "soonestAllyNextActTimer":
                    float soonestNextTimeLeft = caster.getActorValue("actTime", true);
                    float soonestNextTimer = soonestNextTimeLeft;
                    foreach (ActTimer iterator in ZoneManager.I.z.actTimers)
                    {
                        if (iterator.isAnActorTimer())
                        {
                            Actor ally = ZoneManager.I.getActor(iterator.actorID);
                            if (ally != null)
                            {
                                if (ally.ID == caster.ID)
                                    continue; // because i don't wanna put it into an else
                                if (ally.hostile == caster.hostile)
                                {
                                    float timeLeft = iterator.getTimeLeft();
                                    // In the Next form, timers with 1 or less time left are
                                    // ignored, so an ally about to act is passed over.
                                    if (timeLeft > 1)
                                        if (soonestNextTimeLeft > timeLeft)
                                        {
                                            soonestNextTimeLeft = timeLeft;
                                            soonestNextTimer = iterator.timer;
                                        }
                                }
                            }
                        }
                    }
                    retVarFloat = soonestNextTimer;
                    break;
                case "tmoney": //Target Money
                    if (target == null)
                        break;
                    retVarFloat = target.inventory.numOfItem("gp", false);
                    break;
                case "tInvValue": //Target Inventory Value
                    if (target == null)
                        break;
                    retVarFloat = target.inventory.getTotalValue();
                    break;
                case "tArmed":
                    if (target == null)
                        break;
                    // Either weapon slot holding an item makes the target armed.
                    if (target.inventory.items[0] != null || target.inventory.items[1] != null)
                        retVarFloat = 1;
                    break;
                case "tArmored":
                    if (target == null)
                        break;
                    if (target.inventory.items[2] != null)
                        retVarFloat = 1;
                    break;
                case "cHumanoid":
                    if (caster == null)
                        break;
                    if (Data.actorTypes_array[caster.actorTypeIDnum].humanoid)
                        retVarFloat = 1;
                    break;
                case "tHumanoid":
                    if (target == null)
                        break;
                    if (Data.actorTypes_array[target.actorTypeIDnum].humanoid)
                        retVarFloat = 1;
                    break;
                case "tHumanoidOrRiderHumanoid":
                    if (target == null)
                        break;
                    // When the target type isn't humanoid, a humanoid rider named in mountedBy
                    // still gives 1.
                    if (Data.actorTypes_array[target.actorTypeIDnum].humanoid)
                        retVarFloat = 1;
                    else if (target.mountedBy != "")
                    {
                        Actor rider = ZoneManager.I.getActor(target.mountedBy);
                        if (rider != null)
                            if (Data.actorTypes_array[rider.actorTypeIDnum].humanoid)
                                retVarFloat = 1;
                    }
                    break;
                case "cSpriteNone":
                    if (caster.sprite == "")
                        retVarFloat = 1;
                    break;
                case "cWpnBroken":
                    if (caster == null)
                        break;
                    if (caster.getWeapon() != null && caster.getWeapon().broken)
                        retVarFloat = 1;
                    break;
                case "tIsPlayer":
                    if (target == null)
                        break;
                    if (target.ID == Game1.currentGameState.playerActorID)
                        retVarFloat = 1;
                    break;
                // An actor whose mountedOn is set is riding something; mountedBy set means
                // something rides it. An empty string means neither, and the next three cases test
                // these fields the same way.
                case "cIsRider":
                    if (caster == null)
                        break;
                    if (caster.mountedOn != "")
                        retVarFloat = 1;
                    break;
                case "tIsRider":
                    if (target == null)
                        break;
                    if (target.mountedOn != "")
                        retVarFloat = 1;
                    break;
                case "cIsMounted":
                    if (caster == null)
                        break;
                    if (caster.mountedBy != "")
                        retVarFloat = 1;
                    break;
                case "tIsMounted":
                    if (target == null)
                        break;
                    if (target.mountedBy != "")
                        retVarFloat = 1;
                    break;
                case "cNumTilesCanMove":
                    if (caster == null)
                        break;
                    // Number of tiles that getTilesInAoE returns for the caster's movement AoE
                    // from its current tile and facing.
                    retVarFloat = ZoneManager.I.getTilesInAoE(caster.ID, caster.movementAoE, caster.positionTC, caster.facingRot).Count;
                    break;
                case "tNumTilesCanMove":
                    if (target == null)
                        break;
                    retVarFloat = ZoneManager.I.getTilesInAoE(target.ID, target.movementAoE, target.positionTC, target.facingRot).Count;
                    break;
                case "tControllable":
                    if (target == null)
                        break;
                    if (target.isControllable())
                        retVarFloat = 1;
                    break;
                // Gives 1 when both are controllable or both are not.
                case "tcControllable":
                    if (target == null || caster == null)
                        break;
                    if (target.isControllable() == caster.isControllable())
                        retVarFloat = 1;
                    break;
                case "tFearless":
                    if (target == null)
                        break;
                    if (target.fearless)
                        retVarFloat = 1;
                    break;
                // While the target casts or charges, this is the time left on its pending act
                // timer.
                case "tCastTime":
                    if (target != null)
                        if (target.getActorValue("casting", true) >= 1 || target.getActorValue("charging", true) >= 1)
                        {
                            ActTimer actTimer = ZoneManager.I.z.getActTimerWithCasterID(target.ID);
                            if (actTimer != null)
                                retVarFloat = actTimer.getTimeLeft();
                        }
                    break;
                //Unique structured formulas for some skills
                case "tHPBasedMax5": //Returns a tenth of the HPmax of the target, but only up to 5
                    // A tenth of TrueHPMax, capped at 5: 30 gives 3 and 80 gives 5.
                    retVarFloat = Math.Min(5, target.getActorValue("TrueHPMax", true) * 0.1f);
                    break;
                // HP below 11, so a fractional 10.5 also passes.
                case "tIsHP10OrLess":
                    if (target == null)
                        break;
                    if (target.getActorValue("HP", true) < 11)
                        retVarFloat = 1;
                    break;
                case "cMorale_Vs_tMorale"://caster morale - target morale, only positive
                    if (target == null)
                        break;
                    // A difference of 0 or below leaves 0.
                    float moraleDiff = caster.getActorValue("morale", true) - target.getActorValue("morale", true);
                    if (moraleDiff > 0)
                        retVarFloat = moraleDiff;
                    break;
                case "cHighestRangedSkill":
                    float highestRanged = 0;
                    // Highest of skill_Bow and skill_Aim; starting from 0 means the result is
                    // never negative.
                    highestRanged = Math.Max(highestRanged, caster.getActorValue("skill_Bow", true));
                    highestRanged = Math.Max(highestRanged, caster.getActorValue("skill_Aim", true));
                    retVarFloat = highestRanged;
                    break;
                case "cLowestMeleeSkill":
                    // Lowest of the five melee skills. Starting from 99 means the result never
                    // exceeds 99.
                    float lowestMelee = 99;
                    lowestMelee = Math.Min(lowestMelee, caster.getActorValue("skill_Sword", true));
                    lowestMelee = Math.Min(lowestMelee, caster.getActorValue("skill_Axe", true));
                    lowestMelee = Math.Min(lowestMelee, caster.getActorValue("skill_Hammer", true));
                    lowestMelee = Math.Min(lowestMelee, caster.getActorValue("skill_Spear", true));
                    lowestMelee = Math.Min(lowestMelee, caster.getActorValue("skill_Flail", true));
                    retVarFloat = lowestMelee;
                    break;
                // Same lowest-of pattern over the three u_ weapon skills. cElementMaster and the
                // two cases after it do the same for their own skill lists.
                case "cWeaponMaster":
                    float lowestWS = 99;
                    lowestWS = Math.Min(lowestWS, caster.getActorValue("u_swordSkill", true));
                    lowestWS = Math.Min(lowestWS, caster.getActorValue("u_spearSkill", true));
                    lowestWS = Math.Min(lowestWS, caster.getActorValue("u_flailSkill", true));
                    retVarFloat = lowestWS;
                    break;
                case "cElementMaster":
                    float lowestES = 99;
                    lowestES = Math.Min(lowestES, caster.getActorValue("u_blazeSkill", true));
                    lowestES = Math.Min(lowestES, caster.getActorValue("u_ruinSkill", true));
                    lowestES = Math.Min(lowestES, caster.getActorValue("u_geoSkill", true));
                    retVarFloat = lowestES;
                    break;
                case "cLowestCCMeleeSkill":
                    float lowestCCMelee = 99;
                    lowestCCMelee = Math.Min(lowestCCMelee, caster.getActorValue("skill_Fist", true));
                    lowestCCMelee = Math.Min(lowestCCMelee, caster.getActorValue("skill_Dagger", true));
                    retVarFloat = lowestCCMelee;
                    break;
                case "cLowestMagicSkill":
                    float lowestMagic = 99;
                    float fireSkill = caster.getActorValue("skill_Fire", true);
                    float iceSkill = caster.getActorValue("skill_Ice", true);
                    float elecSkill = caster.getActorValue("skill_Elec", true);
                    float windSkill = caster.getActorValue("skill_Wind", true);
                    float lifeSkill = caster.getActorValue("skill_Life", true);
                    float ruinSkill = caster.getActorValue("skill_Ruin", true);

                    lowestMagic = Math.Min(lowestMagic, fireSkill);
                    lowestMagic = Math.Min(lowestMagic, iceSkill);
                    lowestMagic = Math.Min(lowestMagic, elecSkill);
                    lowestMagic = Math.Min(lowestMagic, windSkill);
                    lowestMagic = Math.Min(lowestMagic, lifeSkill);
                    lowestMagic = Math.Min(lowestMagic, ruinSkill);

                    retVarFloat = lowestMagic;
                    break;
                case "tIntelligence": //Gets the combatAI value intelligence
                    if (target != null)
                        retVarFloat = target.intelligence;
                    break;
                case "cCanBoard":
                    if (caster == null)
                        break;
                    // Gives 1 when the caster is controllable, or when any of its first five crew
                    // entries is not incapacitated.
                    if (caster.controllable)
                        retVarFloat = 1;
                    for (int i = 0; i < 5 ; i++)
                    {
                        if (caster.crew.Count > i)
                        {
                            if (!caster.crew[i].incapacitated)
                                retVarFloat = 1;
                        }
                    }
                    break;
                case "target90PercentHPCantKill": //Target currently at 90% HP, returns 0 if that would leave the target below 2 HP
                    if (target != null)
                    {
                        // 30 HP gives 27 because 3 would remain; 15 HP gives 13.5 with 1.5 left,
                        // which is under 2, so the result is 0.
                        retVarFloat = target.getActorValue("HP", true) * 0.9f;
                        if (target.getActorValue("HP", true) - retVarFloat < 2)
                            retVarFloat = 0;
                    }
                    break;
                case "aiRating_priorityMult":
                    if (caster != null)
                        retVarFloat = caster.aiRating_priorityMult;
                    break;
                case "target_aiRating_priorityMult":
                    if (target != null)
                        retVarFloat = target.aiRating_priorityMult;
                    break;
                //Party
                case "partySize":
                    retVarFloat = Game1.currentGameState.partyActors.Count;
                    // With x above 0 the count becomes a test that gives 1 when it is at least x.
                    // landingPartySize, crewSize and barracksSize follow the same rule.
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "landingPartySize":
                    retVarFloat = Game1.currentGameState.landingParty.Count;
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "crewSize":
                    retVarFloat = FleetManager.I.getPlayerFleet().getAllCrew().Count;
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "fleetSize":
                    if (FleetManager.I.getPlayerFleet() != null)
                    {
                        retVarFloat = FleetManager.I.getPlayerFleet().getBoats().Count;
                        if (x > 0)
                        {
                            // fleetSize uses a strict test: with x = 2, two boats give 0 and three
                            // give 1.
                            if (retVarFloat > x)
                                retVarFloat = 1;
                            else
                                retVarFloat = 0;
                        }
                    }
                    break;
                case "barracksSize":
                    // Barracks members and the active party are added together.
                    retVarFloat = Game1.currentGameState.partyActors_barracks.Count + Game1.currentGameState.partyActors.Count;
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "partyPower":
                case "partypower":
                    retVarFloat = Game1.currentGameState.getPartyPowerLevel(false);
                    break;
                case "partyPower_base":
                case "partypower_base":
                    retVarFloat = Game1.currentGameState.getPartyPowerLevel(true);
                    break;
                case "enemypower":
                case "enemyPower":
                    // Starts from the power level Globals records for what is currently spawning,
                    // then adds the base power of every hostile actor in the zone.
                    float enemyPower = Globals.currentlySpawningPowerLevel;
                    foreach (Actor a in ZoneManager.I.z.actors.Values)
                    {
                        if (a.isHostile())
                            enemyPower += a.getPowerLevel(true);
                    }
                    retVarFloat = enemyPower;
                    break;
                case "partyVsEnemyPower":
                    float enemyPower2 = Globals.currentlySpawningPowerLevel;
                    foreach (Actor a in ZoneManager.I.z.actors.Values)
                    {
                        if (a.isHostile())
                            enemyPower2 += a.getPowerLevel(true);
                    }
                    // An enemy total of 0 ends the case with 0, which keeps the division below
                    // from dividing by zero. Otherwise the result is the party's base power over
                    // the enemy total: 120 against 80 gives 1.5.
                    if (enemyPower2 == 0)
                        break;
                    float partyPower = Game1.currentGameState.getPartyPowerLevel(true);
                    retVarFloat = partyPower / enemyPower2;
                    break;
                case "bribeCost": //Power level as money, divided into a party of 7
                    // The power of the target's combat group times the two bribe constants,
                    // floored.
                    retVarFloat = (float)Math.Floor(ZoneManager.I.getPowerLevelOfActorCombatGroup(target.ID) * Globals.BRIBE_COST_PER_POWER_LEVEL * Globals.BRIBE_COST_MULT);
                    break;
                case "numSelectedTargets":
                    retVarFloat = InputManager.I.selectedTargets.Count;
                    break;
                // Counts selected tiles that have an actor according to getActorAt with the
                // arguments shown.
                case "numSelectedTargetsWithActors":
                    foreach (TileCoord tC in InputManager.I.selectedTargets)
                    {
                        if (ZoneManager.I.getActorAt(tC, true, "", true) != null)
                            retVarFloat += 1;
                    }
                    break;
                case "numActorsWithin":
                case "numActorsWithinX":
                    // Counts actors within (int)x tiles of the caster, skipping incapacitated ones
                    // and riders whose type can't act while riding. The caster is not skipped by
                    // this loop. The enemy, faction and ally counts below use these same rules
                    // plus their own side checks.
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, (int)x))
                        {
                            if (!a.incapacitated)
                                if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                    retVarFloat += 1;
                        }
                    }
                    break;
                case "numEnemiesWithin":
                case "numEnemiesWithinX":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() == caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                // The same enemy count with a fixed radius of 1, so x is not read.
                case "numEnemiesWithin1":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, 1))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() == caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numEnemiesWithinBesidesPlayer":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, (int)x))
                        {
                            // Also skips the actor whose ID is 'player'.
                            if (a.ID == "player")
                                continue;

                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() == caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                // Allies must share both the caster's hostile side and its faction.
                case "numFactionAlliesWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.faction != caster.faction)
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numAllies":
                    if (caster != null)
                    {
                        // numAllies scans the whole zone rather than a radius; the next case also
                        // leaves the caster out.
                        foreach (Actor a in ZoneManager.I.z.actors.Values)
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesExceptCaster":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.z.actors.Values)
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.ID == caster.ID)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(caster.positionTC, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesNearTargetWithin":
                    if (caster != null)
                    {
                        // The near-target cases centre on secondary_tc, which is the target's tile
                        // or targetTC, with radius (int)x.
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesExceptCasterNearTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.ID == caster.ID)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                // Also requires the ally to share a row or a column with secondary_tc.
                case "numAlliesInLineNearTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.positionTC.X == secondary_tc.X || a.positionTC.Y == secondary_tc.Y)
                                    retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesThatCanMeleeAttackTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            // The ally's weapon must meet the melee element requirement and its
                            // weapon action must reach the target actor's tile. This reads
                            // target.positionTC, not secondary_tc.
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.doesWeaponMeetElementRequirements(Element.melee))
                                    if (a.canWeaponActionReachTC(target.positionTC))
                                        retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesExceptCasterThatCanMeleeAttackTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.ID == caster.ID)
                                continue;
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.doesWeaponMeetElementRequirements(Element.melee))
                                    if (a.canWeaponActionReachTC(target.positionTC))
                                        retVarFloat += 1;
                        }
                    }
                    break;
                case "numAlliesThatCanRangedAttackTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.isHostile() != caster.isHostile())
                                continue;
                            // Same as the melee count, but with the ranged element requirement.
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.doesWeaponMeetElementRequirements(Element.ranged))
                                    if (a.canWeaponActionReachTC(target.positionTC))
                                        retVarFloat += 1;
                        }
                    }
                    break;
                case "canTargetMeleeAttackOrigin":
                    // Whether the target could strike back at originTC: it must be conscious, able
                    // to act if riding, and have a melee-capable weapon in either hand that can
                    // reach originTC. The calls with true select the second hand. The ranged case
                    // below is the same with Element.ranged.
                    if (target != null)
                        if (!target.incapacitated)
                            if (target.mountedOn == "" || (Data.actorTypes_array[target.actorTypeIDnum].canActWhileRiding))
                                if (target.doesWeaponMeetElementRequirements(Element.melee) || target.doesWeaponMeetElementRequirements(Element.melee, -1, true))
                                    if (target.canWeaponActionReachTC(originTC, Element.melee) || target.canWeaponActionReachTC(originTC, Element.melee, true))
                                        retVarFloat += 1;
                    break;
                case "canTargetRangedAttackOrigin":
                    if (target != null)
                        if (!target.incapacitated)
                            if (target.mountedOn == "" || (Data.actorTypes_array[target.actorTypeIDnum].canActWhileRiding))
                                if (target.doesWeaponMeetElementRequirements(Element.ranged) || target.doesWeaponMeetElementRequirements(Element.ranged, -1, true))
                                    if (target.canWeaponActionReachTC(originTC, Element.ranged) || target.canWeaponActionReachTC(originTC, Element.ranged, true))
                                        retVarFloat += 1;
                    break;
                case "numVisibleEnemiesNearTargetWithin":
                case "numEnemiesNearTargetWithin":
                    // The visible form also skips enemies for which isInvisible is true. The
                    // target itself is never counted.
                    bool visibleEnemyCounter = mathCalc == "numVisibleEnemiesNearTargetWithin";
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a == target)
                                continue;
                            if (a.incapacitated)
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.isHostile() != caster.isHostile())
                                    if (!visibleEnemyCounter || !a.isInvisible())
                                        retVarFloat += 1;
                        }
                    }
                    break;
                // Counts every actor near the target except the caster, on any side and even when
                // incapacitated.
                case "numActorsExceptCasterNearTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (a.ID == caster.ID)
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "numActorsBetweenTargetTCAndCasterInLine":
                    if (caster == null)
                    {
                        break;
                    }
                    // Steps one tile at a time from the caster toward targetTC and counts
                    // conscious actors on the tiles strictly between them: at a distance of 4,
                    // steps 1, 2 and 3 are checked.
                    for (int tileDist = 1; tileDist < caster.positionTC.distanceInTiles(targetTC); tileDist++)
                    {
                        TileCoord dtc = caster.positionTC.directionTo(targetTC);
                        TileCoord checktc = caster.positionTC + (dtc * tileDist);

                        foreach (Actor a in ZoneManager.I.getActorsAt(checktc))
                        {
                            if (a.incapacitated)
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                retVarFloat += 1;
                        }
                    }
                    break;
                // Enemies near the target are counted unless their tile is already in
                // InputManager.selectedTargets.
                case "numEnemiesNotSelectedNearTargetWithin":
                    if (caster != null)
                    {
                        foreach (Actor a in ZoneManager.I.getActorsFromTileCoords(secondary_tc, (int)x))
                        {
                            if (InputManager.I.selectedTargets.Contains(a.positionTC))
                                continue;
                            if (a == target)
                                continue;
                            if (a.incapacitated)
                                continue;
                            if (a.mountedOn == "" || (Data.actorTypes_array[a.actorTypeIDnum].canActWhileRiding))
                                if (a.isHostile() != caster.isHostile())
                                    retVarFloat += 1;
                        }
                    }
                    break;
                case "numActorsAt":
                    retVarFloat = ZoneManager.I.getActorIDsAt(secondary_tc).Count;
                    break;
                case "moreThanOneActorAt":
                    if (ZoneManager.I.getActorIDsAt(secondary_tc).Count > 1)
                        retVarFloat = 1;
                    break;
                case "numNPCsAt":
                    foreach (Actor a in ZoneManager.I.getActorsAt(secondary_tc))
                    {
                        if (a.controllable == false)
                            retVarFloat += 1;
                    }
                    break;
                case "numMovingActorsAt":
                    foreach (Actor a in ZoneManager.I.getActorsAt(secondary_tc))
                    {
                        if (a.movement != Vector2.Zero)
                            retVarFloat += 1;
                    }
                    break;
                case "numActorsMovingInto":
                    foreach (Actor a in ZoneManager.I.z.actors.Values)
                    {
                        if (a.movement != Vector2.Zero)
                            if (new TileCoord(a.position + a.movement) == targetTC)
                                retVarFloat += 1;
                    }
                    break;
                case "isTargetWithinXOf2SelectedTargets":
                    // Counts how many chosen tiles lie within x tiles of the target: every
                    // selected target, plus the visible tile selector if its position isn't
                    // selected yet. Two or more give 1.
                    int twoTargetsMet = 0;
                    foreach (TileCoord sTC in InputManager.I.selectedTargets)
                    {
                        if (target.positionTC.distanceInTiles(sTC) <= x)
                            twoTargetsMet++;
                    }
                    if (Game1.camera.tileSelectorVisible && !InputManager.I.selectedTargets.Contains(Game1.camera.tileSelectorPosition))
                        if (target.positionTC.distanceInTiles(Game1.camera.tileSelectorPosition) <= x)
                            twoTargetsMet++;
                    if (twoTargetsMet > 1)
                        retVarFloat += 1;
                    break;
                case "money":
                    retVarFloat = Game1.currentGameState.money;
                    // A positive x turns the money amount into an at-least test.
                    if (x > 0)
                    {
                        retVarFloat = 0;
                        if (Game1.currentGameState.money >= x)
                            retVarFloat = 1;
                    }
                    break;
                case "previousAVHit":
                    if (Globals.previousAVAffecterHit)
                        retVarFloat = 1;
                    break;
                case "previousAVChanceYes":
                    if (Globals.previousAVAffecterChanceYes)
                        retVarFloat = 1;
                    break;
                case "inCombat":
                case "combat":
                    if (ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "outCombat":
                    if (!ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "turnsThisCombat":
                    if (ZoneManager.I.combatMode)
                        retVarFloat = ZoneManager.I.numberOfTurnsThisCombat;
                    break;
                case "enemyKOsThisTurn":
                    if (ZoneManager.I.combatMode)
                        retVarFloat = ZoneManager.I.numberOfEnemyKOsThisTurn;
                    break;
                case "itemsHeld":
                case "itemHeld":
                case "heldItems":
                case "heldItem":
                    retVarFloat = InputManager.I.heldItems.numOfItem("", false);
                    break;
                case "player_speed":
                    // Gives 0 when there is no player, or when it is idle-animating with no
                    // movement input. Otherwise it is the player's move speed for its current
                    // tile's move cost, times 4.
                    if (ZoneManager.I.getPlayer(false, false) == null || (ZoneManager.I.getPlayer(false, false).isIdleAnimating() && ZoneManager.I.getPlayer(false, false).movementInputs == Vector2.Zero))
                        retVarFloat = 0;
                    else
                        retVarFloat = ZoneManager.I.getPlayer(false, false).getCurrentMoveSpeed(ZoneManager.I.getTile(ZoneManager.I.getPlayer(false, false).positionTC).getMoveCost()) * 4;
                    break;
                case "evaluatingAvAffecter":
                    if (Globals.evaluatingAvAffecter)
                        retVarFloat = 1;
                    break;
                case "manipItemsThisTurn":
                    if (InputManager.I.currentActionIsItemManipulation)
                        retVarFloat = 1;
                    break;
                // didntAct, didntMove and their LastTurn forms also give 1 outside combat.
                case "didntAct":
                    if (!ZoneManager.I.currentTurnActed || !ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "currentTurnActed":
                    if (ZoneManager.I.currentTurnActed)
                        retVarFloat = 1;
                    break;
                case "didntActLastTurn":
                    if (!ZoneManager.I.previousTurnActed || !ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "currentTurnMoved":
                    if (ZoneManager.I.currentTurnMoved)
                        retVarFloat = 1;
                    break;
                case "didntMove":
                    if (!ZoneManager.I.currentTurnMoved || !ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "didntMoveLastTurn":
                    if (!ZoneManager.I.previousTurnMoved || !ZoneManager.I.combatMode)
                        retVarFloat = 1;
                    break;
                case "numTileHighlightsGreenAdjacentToCaster":
                    // Counts green-highlighted tiles at most one tile from the caster.
                    if (caster != null)
                    {
                        foreach (TileCoord tC in Game1.camera.tileHighlightsGreen)
                        {
                            if (tC.distanceInTiles(caster.positionTC) <= 1)
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "cargo": case "cargoCurrent":
                    retVarFloat = Game1.currentGameState.getCargoCurrent();
                    break;
                case "cargoMax":
                    retVarFloat = Game1.currentGameState.getCargoMax();
                    break;
                // With x at 0 this is the free cargo space; otherwise it gives 1 when the space is
                // at least x.
                case "cargoSpace":
                    if (x == 0)
                        retVarFloat = Game1.currentGameState.getCargoSpace();
                    else
                    {
                        if (Game1.currentGameState.getCargoSpace() >= x)
                            retVarFloat = 1;
                    }
                    break;
                case "cargoOverLimit":
                    if (Game1.currentGameState.getCargoCurrent() > Game1.currentGameState.getCargoMax())
                        retVarFloat = 1;
                    break;
                case "maxFoodBuy":
                    int foodBuyPrice = Data.itemTypes["food"].getBuyPrice(1);
                    int foodBuyCargo = Game1.currentGameState.getCargoSpace();
                    // Food units the player can both afford and store: 250 money at a price of 30
                    // buys 8, and 5 free cargo space limits the result to 5.
                    int maxFoodBuy = (int)(Game1.currentGameState.money / foodBuyPrice);
                    retVarFloat = Math.Min(foodBuyCargo, maxFoodBuy);
                    break;
                case "fleetRepairsNeeded":
                    retVarFloat = Game1.currentGameState.getRepairsNeeded();
                    break;
                case "fleetRepairsCost":
                    retVarFloat = Game1.currentGameState.getRepairCost(true);
                    break;
                case "fleetRepairsCostBase":
                    retVarFloat = Game1.currentGameState.getRepairCost(false);
                    break;
                case "canAffordFood":
                    // Gives 1 when money covers x food at the food item's value.
                    if (x > 0)
                        if (Game1.currentGameState.money >= x * Data.itemTypes["food"].value)
                            retVarFloat = 1;
                    break;
                case "canAffordGoods":
                    if (x > 0)
                    {
                        // The trade good comes from the location tied to the current zone.
                        string itemID = Game1.currentGameState.getLocation_byItsZone(ZoneManager.I.z.ID).tradeGood_itemTypeID;
                        if (Game1.currentGameState.money >= x * Data.itemTypes[itemID].value)
                            retVarFloat = 1;
                    }
                    break;
                case "anyDuplicateCannons":
                    foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
                    {
                        // Looks for an item ID that appears twice on the same boat. Only IDs whose
                        // type has no effects and no reactions are remembered for the check. The
                        // break leaves only the inner loop.
                        List<string> namesUsed = new List<string>();
                        foreach (Item i in a.inventory.getAllItems())
                        {
                            if (namesUsed.Contains(i.ID))
                            {
                                retVarFloat = 1;
                                break;
                            }
                            else
                            if (Data.itemTypes[i.ID].effects.Count <= 0 && Data.itemTypes[i.ID].reactions.Count <= 0)
                                namesUsed.Add(i.ID);
                        }
                    }
                    break;
                // Gives 1 when some cargo item is a weapon while no boat in the player fleet
                // carries any item at all.
                case "noEquippedCannonsButSomeInCargo":
                    bool weaponInCargo = false;
                    foreach (Item i in Game1.currentGameState.cargoInventory.getAllItems())
                    {
                        if (i.isOfCategory(ItemType.ItemCategory.weapon))
                        {
                            weaponInCargo = true;
                            break;
                        }
                    }
                    bool cannonNotEquipped = true;
                    foreach (Actor a in FleetManager.I.getPlayerFleet().getBoats())
                    {
                        if (a.inventory.getAllItems().Count > 0)
                        {
                            cannonNotEquipped = false;
                            break;
                        }
                    }
                    if (cannonNotEquipped && weaponInCargo)
                        retVarFloat = 1;
                    break;
                case "tBoat":
                    if (target != null)
                        if (Data.actorTypes_array[target.actorTypeIDnum].iAmABoat)
                            retVarFloat = 1;
                    break;
                case "foodPerDay":
                    retVarFloat = Game1.currentGameState.getFoodConsumedPerDay();
                    break;
                case "playerStrongerThanFleet":
                    Actor fleetActor = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    Fleet fleet = FleetManager.I.getFleet(fleetActor);
                    if (fleet != null)
                    {
                        // The other fleet counts as weaker when its power times 3 times the
                        // talking actor's bravery is below the player fleet's power: power 10 with
                        // bravery 0.5 gives 15, so a player fleet of 16 passes.
                        bool playerStronger = fleet.getPowerLevel() * 3 * fleetActor.bravery < FleetManager.I.getPlayerFleet().getPowerLevel();
                        if (playerStronger)
                            retVarFloat = 1;
                    }
                    break;
                case "tMerchant":
                    if (FleetManager.I.getFleet(target) != null)
                        if (FleetManager.I.getFleet(target).merchant)
                            retVarFloat = 1;
                    break;
                case "pCrewNum":
                    if (FleetManager.I.getPlayerFleet() != null)
                        retVarFloat = FleetManager.I.getPlayerFleet().getNumCrew();
                    break;
                case "bCrewNum":
                    retVarFloat = 0;
                    // Crew count of the boat at index (int)x in the player fleet; an index at or
                    // past the end gives 0.
                    if (FleetManager.I.getPlayerFleet().getBoats().Count > x)
                        retVarFloat = FleetManager.I.getPlayerFleet().getBoats()[(int)x].getHowManyCrew(false, false);
                    break;
                case "cCrewNum":
                    retVarFloat = caster.getHowManyCrew(true, true);
                    break;
                case "cCrewNumMax":
                    // The caster's crew count, capped at x.
                    retVarFloat = Math.Min(caster.getHowManyCrew(true, true), x);
                    break;
                case "cCrewLow":
                    retVarFloat = 1;
                    // Types that need more than one crew lose output when crew runs low: crew at 1
                    // or below gives 0.75, and at 0.5 or below 0.5. Other types always give 1.
                    if (Data.actorTypes_array[caster.actorTypeIDnum].minimumCrew > 1)
                    {
                        if (caster.getHowManyCrew(true, true) <= 1)
                            retVarFloat = 0.75f;
                        if (caster.getHowManyCrew(true, true) <= .5f)
                            retVarFloat = 0.5f;
                    }
                    break;
                case "tCrewNum":
                    retVarFloat = target.getHowManyCrew(true, true);
                    break;
                case "cCrewMorale":
                    // Controllable casters use the player's crew morale divided by 100; all other
                    // casters get a fixed 0.7.
                    if (caster.controllable)
                        retVarFloat = Game1.currentGameState.crewMorale / 100f;
                    else
                        retVarFloat = 0.7f;
                    break;
                case "pCrewMorale":
                    retVarFloat = Game1.currentGameState.crewMorale / 100f;
                    break;
                case "cCrewNumIsNot0":
                    // Counts the caster's conscious crew members; the next case inverts the test.
                    int cCrewINZ = 0;
                    foreach (Actor a in caster.crew)
                    {
                        if (!a.incapacitated)
                            cCrewINZ++;
                    }
                    if (cCrewINZ != 0)
                        retVarFloat = 1;
                    break;
                case "cCrewNumIs0":
                    int cCrewIZ = 0;
                    foreach (Actor a in caster.crew)
                    {
                        if (!a.incapacitated)
                            cCrewIZ++;
                    }
                    if (cCrewIZ == 0)
                        retVarFloat = 1;
                    break;
                case "player_crewMorale":
                    retVarFloat = Game1.currentGameState.crewMorale;
                    break;
                case "isItThisDayOfWeek":
                    // x is used as an index into Data.days, and that entry is compared with the
                    // current day.
                    if (Data.days[(int)x] == Game1.currentGameState.whatDayIsIt())
                        retVarFloat = 1;
                    break;
                case "isItDaytime":
                    if (Game1.currentGameState.isItDaytime())
                        retVarFloat = 1;
                    break;
                case "time_days":
                    // Day of a 30-day month counted from 1: worldTime_days 45 gives 45 % 30 + 1 =
                    // 16. A positive x turns it into an at-least test.
                    float dayOfMon = ((Game1.currentGameState.worldTime_days) % 30) + 1;
                    retVarFloat = (float)Math.Floor(dayOfMon);
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "time_month":
                    float monthOfYear = Game1.currentGameState.whatMonthIsIt(Game1.currentGameState.worldTime_days);
                    retVarFloat = (float)Math.Floor(monthOfYear);
                    break;
                case "time_days_total":
                    // Total days elapsed, counted from 1.
                    retVarFloat = Game1.currentGameState.worldTime_days + 1;
                    break;
                case "dark":
                    retVarFloat = 0;
                    // Only zones flagged dark whose darkness colour has R + G + B under 200 can
                    // count as dark. Then the camera decides for the target's tile or for
                    // targetTC.
                    if (ZoneManager.I.z.dark && ZoneManager.I.z.darknessColor.R + ZoneManager.I.z.darknessColor.G + ZoneManager.I.z.darknessColor.B < 200)
                    {
                        if (target != null)
                        {
                            if (Game1.camera.checkIfDarkAtTC(target.positionTC))
                                retVarFloat = 1;
                        }
                        else if (targetTC != null)
                            if (Game1.camera.checkIfDarkAtTC(targetTC))
                                retVarFloat = 1;
                    }
                    break;
                case "light":
                    // Sum of the light colour's R, G and B at the tile; with no target and no
                    // targetTC, Transparent gives 0.
                    Color lightColor = Color.Transparent;
                    if (target != null)
                        lightColor = Game1.camera.getLightColorAtTC(target.positionTC);
                    else if (targetTC != null)
                        lightColor = Game1.camera.getLightColorAtTC(targetTC);
                    retVarFloat = lightColor.R + lightColor.G + lightColor.B;
                    break;
                case "overworld":
                    if (ZoneManager.I.z.overworld)
                        retVarFloat = 1;
                    break;
                case "peaceful":
                    if (ZoneManager.I.z.peaceful)
                        retVarFloat = 1;
                    break;
                case "playerFavor":
                    // Favor is stored in globals named 'favor_' plus a faction ID. The player's
                    // faction comes from the 'playerFaction' global, and it must exist in
                    // Data.factions or the favor stays 0.
                    string playerFaction = Game1.currentGameState.getGlobalVar_string("playerFaction");
                    float f2 = 0;
                    if (Data.factions.ContainsKey(playerFaction))
                        f2 = Game1.currentGameState.getGlobalVar("favor_" + playerFaction);
                    retVarFloat = f2;
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                // Gives 1 when that favor is below x, including the 0 used for an unknown faction.
                case "playerFavorBelow":
                    string pFaction = Game1.currentGameState.getGlobalVar_string("playerFaction");
                    float pf2 = 0;
                    if (Data.factions.ContainsKey(pFaction))
                        pf2 = Game1.currentGameState.getGlobalVar("favor_" + pFaction);
                    if (pf2 < x)
                        retVarFloat = 1;
                    else
                        retVarFloat = 0;
                    break;
                case "playerFavorWithTarget":
                    // Without a target, the actor being talked to stands in, and the favor with
                    // its faction is returned.
                    if (target == null)
                        target = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    string tFaction = target.faction;
                    float f1 = 0;
                    if (Data.factions.ContainsKey(tFaction))
                        f1 = Game1.currentGameState.getGlobalVar("favor_" + tFaction);
                    retVarFloat = f1;
                    break;
                // The Above and Below forms compare with x and the Neg forms with -x, so a Neg
                // form with x = 20 tests the favor against -20.
                case "playerFavorWithTargetAbove":
                    if (target == null)
                        target = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    string favTarfaction = target.faction;
                    float tfav1 = 0;
                    if (Data.factions.ContainsKey(favTarfaction))
                        tfav1 = Game1.currentGameState.getGlobalVar("favor_" + favTarfaction);
                    if (tfav1 >= x)
                        retVarFloat = 1;
                    break;
                case "playerFavorWithTargetAboveNeg":
                    if (target == null)
                        target = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    string favTarfactionN = target.faction;
                    float tfav1N = 0;
                    if (Data.factions.ContainsKey(favTarfactionN))
                        tfav1N = Game1.currentGameState.getGlobalVar("favor_" + favTarfactionN);
                    if (tfav1N >= -x)
                        retVarFloat = 1;
                    break;
                case "playerFavorWithTargetBelow":
                    if (target == null)
                        target = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    string favTarfHf = target.faction;
                    float tfav2 = 0;
                    if (Data.factions.ContainsKey(favTarfHf))
                        tfav2 = Game1.currentGameState.getGlobalVar("favor_" + favTarfHf);
                    if (tfav2 < x)
                        retVarFloat = 1;
                    break;
                case "playerFavorWithTargetBelowNeg":
                    if (target == null)
                        target = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                    string favTarfHfN = target.faction;
                    float tfav2N = 0;
                    if (Data.factions.ContainsKey(favTarfHfN))
                        tfav2N = Game1.currentGameState.getGlobalVar("favor_" + favTarfHfN);
                    if (tfav2N < -x)
                        retVarFloat = 1;
                    break;
                case "unreportedRareDiscoveries":
                    // Counts known journal entries in kj that are not help entries, not sold, and
                    // of rarity above 2. A non-zero x turns the count into an at-least test.
                    int num = 0;
                    foreach (string s in Game1.currentGameState.kj)
                    {
                        if (Data.journalEntries[s].category == JournalEntry.JournalCategory.help)
                            continue;
                        if (Game1.currentGameState.journalEntries_sold.Contains(s))
                            continue;
                        if (Data.journalEntries[s].rarity > 2)
                            num += 1;

                    }
                    retVarFloat = num;
                    if (x != 0)
                    {
                        retVarFloat = 0;
                        if (num >= x)
                            retVarFloat = 1;
                    }
                    break;
                case "totalFame":
                    retVarFloat = Game1.currentGameState.getGlobalVar("fame_explore") + Game1.currentGameState.getGlobalVar("fame_trade") + Game1.currentGameState.getGlobalVar("fame_combat");
                    break;
                case "nextRoyalFameReq":
                    retVarFloat = Game1.currentGameState.getRoyalQuestFameReq();
                    break;
                case "nextRoyalFameReqMet":
                    // The requirement is compared with the highest of the three fame globals.
                    float fameAverage = Math.Max(Math.Max(Game1.currentGameState.getGlobalVar("fame_explore"), Game1.currentGameState.getGlobalVar("fame_trade")), Game1.currentGameState.getGlobalVar("fame_combat"));
                    if (Game1.currentGameState.getRoyalQuestFameReq() <= fameAverage)
                        retVarFloat = 1;
                    break;
                case "journals":
                case "knownJournals":
                    retVarFloat = Game1.currentGameState.kj.Count;
                    break;
                case "journalGoals":
                    int journalGoalsMet = 0;
                    // Checks goal0 through goal19 and counts each goal that is set (not '0') and
                    // whose Done global is still '0'.
                    for (int n = 0; n < 20; n++)
                    {
                        if (Game1.currentGameState.getGlobalVar_string("goal" + n) != "0")
                        {
                            if (Game1.currentGameState.getGlobalVar_string("goal" + n + "Done") == "0")
                                journalGoalsMet += 1;
                        }
                    }
                    retVarFloat = journalGoalsMet;
                    break;
                case "museumValue":
                    // Walks every tile of the zone. On tiles holding sport_building_museum_tile,
                    // each item is worth its type's journal entry plus its 'item_' entry, each
                    // being that rarity's reward plus rewardMod. Only the best item on each tile
                    // counts. An item worth 50 + 5 from one entry and 20 from the other adds 75.
                    float totalMVal = 0;
                    Tile[,] tileArray = ZoneManager.I.z.tiles;
                    var TAUpperBound2 = tileArray.GetUpperBound(0);
                    var TAUpperBound1 = tileArray.GetUpperBound(1);
                    var LowerBound0 = tileArray.GetLowerBound(0);
                    for (int w = LowerBound0; w <= TAUpperBound2; w++)
                        for (int h = tileArray.GetLowerBound(1); h <= TAUpperBound1; h++)
                        {
                            Tile currentTile = tileArray[w, h];
                            float highestJValue = 0;
                            if (currentTile.hasItem("sport_building_museum_tile"))
                            {
                                foreach (Item i in currentTile.items)
                                {
                                    float tileJValue = 0;
                                    string journalId = Data.itemTypes[i.ID].journalID; //journalId tells us what jEntry we find this improtant item in
                                    string itemID = "item_" + i.ID; //This is the journalId assigned to the itemId

                                    if (Data.journalEntries.ContainsKey(journalId))
                                        tileJValue += Data.journalEntryRewardValues[Data.journalEntries[journalId].rarity] + Data.journalEntries[journalId].rewardMod;
                                    if (Data.journalEntries.ContainsKey(itemID))
                                        tileJValue += Data.journalEntryRewardValues[Data.journalEntries[itemID].rarity] + Data.journalEntries[itemID].rewardMod;
                                    if (tileJValue > highestJValue)
                                        highestJValue = tileJValue;
                                }
                            }
                            totalMVal += highestJValue;
                        }
                    retVarFloat = totalMVal;
                    break;
                // Counts killed actor types that have a journal entry but whose key is not in kj.
                case "killsWithoutKnownJournals":
                    retVarFloat = 0;
                    foreach (string s in Game1.currentGameState.killsOfActorType.Keys)
                    {
                        if (Data.actorTypes.ContainsKey(s))
                            if (Data.journalEntries.ContainsKey(Data.actorTypes[s].journalID))
                                if (!Game1.currentGameState.kj.Contains(s))
                                    retVarFloat += 1;
                    }
                    break;
                case "locIsPort":
                    // Uses the current location, or on the overworld the nearest location that
                    // getNearestLocation finds from the player's tile.
                    if (Game1.currentGameState.getCurrentLocation() != null)
                    {
                        if (Game1.currentGameState.getCurrentLocation().port)
                            retVarFloat = 1;
                    }
                    else if (ZoneManager.I.z.overworld)
                    {
                        Location nLoc = Game1.currentGameState.getNearestLocation(ZoneManager.I.z.ID, false, ZoneManager.I.getPlayer(false, false).positionTC, -1, 4);
                        if (nLoc != null)
                            if (nLoc.port)
                                retVarFloat = 1;
                    }
                    break;
                // Wealth level of that location, or an at-least test when x is above 0.
                case "locWealth":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        retVarFloat = Game1.currentGameState.getCurrentLocation().wealthLevel;
                    else if (ZoneManager.I.z.overworld)
                    {
                        Location nLoc = Game1.currentGameState.getNearestLocation(ZoneManager.I.z.ID, true, ZoneManager.I.getPlayer(false, false).positionTC, -1, 4);
                        if (nLoc != null)
                            retVarFloat = nLoc.wealthLevel;
                    }
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "favorWithLoc":
                    string faction = "";
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        faction = Game1.currentGameState.getCurrentLocation().getFactionID();
                    else if (ZoneManager.I.z.overworld)
                    {
                        Location nLoc = Game1.currentGameState.getNearestLocation(ZoneManager.I.z.ID, true, ZoneManager.I.getPlayer(false, false).positionTC, -1, 4);
                        if (nLoc != null)
                            faction = nLoc.getFactionID();
                    }
                    retVarFloat = Game1.currentGameState.getGlobalVar("favor_" + faction);
                    // Favor is raised to at least -99 before the optional test against x.
                    retVarFloat = Math.Max(retVarFloat, -99);
                    if (x > 0)
                    {
                        if (retVarFloat >= x)
                            retVarFloat = 1;
                        else
                            retVarFloat = 0;
                    }
                    break;
                case "locGoodsRestockPerDay":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                    {
                        Location loc = Game1.currentGameState.getCurrentLocation();
                        // Restock amount from wealth and the trade good's value, at least 1: at
                        // wealth 100 a good worth 30 gives (int)(5 × 24 × 1 / 30) = 4. Wealth of
                        // exactly 100 also guarantees at least 2.
                        float restock = Math.Max(1, (int)(5 * (24 * (loc.wealthLevel / 100) / Data.itemTypes[loc.tradeGood_itemTypeID].value)));
                        if (loc.wealthLevel == 100)
                            restock = Math.Max(restock, 2);
                        retVarFloat = restock;
                    }
                    break;
                case "locFoodPrice":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        retVarFloat = Data.itemTypes[Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID].value;
                    break;
                // The buy price for as many units as the player fleet has crew; canBuylocFood
                // compares the same total with money.
                case "locFoodPriceTotal":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        retVarFloat = Data.itemTypes[Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID].getBuyPrice((int)FleetManager.I.getPlayerFleet().getNumCrew());
                    break;
                case "canBuylocFood":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                    {
                        float foodPriceTotal = Data.itemTypes[Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID].getBuyPrice((int)FleetManager.I.getPlayerFleet().getNumCrew());
                        if (foodPriceTotal <= Game1.currentGameState.money)
                            retVarFloat = 1;
                    }
                    break;
                // These four compare the current location's xy with x strictly.
                case "locXLessThan":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        if (Game1.currentGameState.getCurrentLocation().xy.X < x)
                            retVarFloat = 1;
                    break;
                case "locYLessThan":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        if (Game1.currentGameState.getCurrentLocation().xy.Y < x)
                            retVarFloat = 1;
                    break;
                case "locXMoreThan":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        if (Game1.currentGameState.getCurrentLocation().xy.X > x)
                            retVarFloat = 1;
                    break;
                case "locYMoreThan":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                        if (Game1.currentGameState.getCurrentLocation().xy.Y > x)
                            retVarFloat = 1;
                    break;
                case "canChangeFaction":
                    if (Game1.currentGameState.getCurrentLocation() != null)
                    {
                        if (Game1.currentGameState.getCurrentLocation().canChangeFaction())
                            retVarFloat = 1;
                    }
                    break;
                //Lines
                case "casterAndTargetSameXOrY":
                    if (caster != null)
                        if (target != null)
                        {
                            if (caster.positionTC.X == target.positionTC.X)
                                retVarFloat = 1;
                            else if (caster.positionTC.Y == target.positionTC.Y)
                                retVarFloat = 1;
                        }
                    break;
                case "casterAndTargetTCSameXOrY":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            if (caster.positionTC.X == targetTC.X)
                                retVarFloat = 1;
                            else if (caster.positionTC.Y == targetTC.Y)
                                retVarFloat = 1;
                        }
                    break;
                // Asks the target tile whether it blocks, using the getBlockedBy arguments shown.
                case "tileTargetBlocksLoE":
                    if (targetTC != null)
                        if (ZoneManager.I.getTile(targetTC).getBlockedBy(targetTC, false, true))
                            retVarFloat = 1;
                    break;
                case "unoccupiableTileInTheWayOfMoveToTarget":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            // Tests the tile next to targetTC on the caster's side: targetTC plus
                            // the direction from targetTC toward the caster.
                            bool unoc_bool_ = !ZoneManager.I.isTileOccupiable(caster, targetTC + targetTC.directionTo(caster.positionTC));
                            if (unoc_bool_)
                                retVarFloat = 1;
                        }
                    break;
                case "occupiableTileTarget":
                    if (targetTC != null)
                    {
                        // Builds an AreaOfEffect from the 'oneTileWalk_selectActors' entry for
                        // this call, because isTileOccupiable takes it by ref.
                        AreaOfEffect walkAoE = new AreaOfEffect(Data.AoE["oneTileWalk_selectActors"]);
                        bool unoc_bool_ = ZoneManager.I.isTileOccupiable(ref walkAoE, targetTC, targetTC, true, 10, "");
                        if (unoc_bool_)
                            retVarFloat = 1;
                    }
                    break;
                case "occupiableBehindTileTarget":
                    if (targetTC != null)
                    {
                        AreaOfEffect walkAoE = new AreaOfEffect(Data.AoE["oneTileWalk_selectActors"]);
                        // Tests the tile beyond targetTC, one more step along the direction from
                        // the caster to the target.
                        bool unoc_bool_ = ZoneManager.I.isTileOccupiable(ref walkAoE, targetTC, targetTC + caster.positionTC.directionTo(targetTC), true, 10, "");
                        if (unoc_bool_)
                            retVarFloat = 1;
                    }
                    break;
                case "LoEBehindTileTarget":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            TileCoord tc_ = targetTC + caster.positionTC.directionTo(targetTC);
                            // Gives 1 when the tile beyond targetTC does not block.
                            bool loE_bool_ = !ZoneManager.I.getTile(tc_).getBlockedBy(tc_, false, true);
                            if (loE_bool_)
                                retVarFloat = 1;
                        }
                    break;
                case "LoEToTileTarget":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            // Line-of-sight or line-of-effect check between the caster's tile and
                            // targetTC.
                            bool loE_bool_ = ZoneManager.I.checkLineOfSightOrEffect(caster.positionTC, targetTC);
                            if (loE_bool_)
                                retVarFloat = 1;
                        }
                    break;
                case "actorInTheWayOfMoveToTarget":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            TileCoord tc = targetTC.directionTo(caster.positionTC);
                            Actor at = ZoneManager.I.getActorAt(targetTC + tc, false, caster.ID, false);
                            if (at != null)
                            {
                                // An actor on the tile before targetTC counts, except one whose
                                // mountedBy is the caster's ID.
                                if (at.mountedBy == caster.ID)
                                    break;
                                retVarFloat = 1;
                            }
                        }
                    break;
                case "actorInTheWayOfMovePastTarget":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            TileCoord tc = targetTC.directionTo(caster.positionTC);
                            // Checks the tile beyond targetTC instead, and has no mount exception.
                            Actor at = ZoneManager.I.getActorAt(targetTC - tc, false, caster.ID, false);
                            if (at != null)
                            {
                                retVarFloat = 1;
                            }
                        }
                    break;
                case "actorInTheWayOfMoveToTargetOrUnoccupiable":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            TileCoord tc = targetTC.directionTo(caster.positionTC);
                            Actor at = ZoneManager.I.getActorAt(targetTC + tc, false, caster.ID, false);
                            // Also gives 1 when the tile can't be occupied even with no actor on
                            // it.
                            if (at != null || !ZoneManager.I.isTileOccupiable(caster, (targetTC + tc), false))
                                retVarFloat = 1;
                        }
                    break;
                case "actorInTheWayOfMovePastTargetOrUnoccupiable":
                    if (caster != null)
                        if (targetTC != null)
                        {
                            TileCoord tc = targetTC.directionTo(caster.positionTC);
                            Actor at = ZoneManager.I.getActorAt(targetTC - tc, false, caster.ID, false);
                            if (at != null || !ZoneManager.I.isTileOccupiable(caster, (targetTC - tc), false))
                                retVarFloat = 1;
                        }
                    break;
                case "actorBehindTarget":
                    if (target != null && caster != null)
                    {
                        // The tile past the target along the caster-to-target direction. Any actor
                        // that getActorsAt returns there gives 1.
                        TileCoord tc = target.positionTC + caster.positionTC.directionTo(target.positionTC, true);
                        foreach (Actor a in ZoneManager.I.getActorsAt(tc, caster.ID))
                        {
                            retVarFloat = 1;
                        }
                    }
                    break;
                case "allyBehindTarget":
                    if (target != null && caster != null)
                    {
                        TileCoord tc = target.positionTC + caster.positionTC.directionTo(target.positionTC, true);
                        foreach (Actor a in ZoneManager.I.getActorsAt(tc, caster.ID))
                        {
                            // Only actors with the caster's hostile flag count.
                            if (a.hostile == caster.hostile)
                                retVarFloat = 1;
                        }
                    }
                    break;
                case "extraBodyHurtboxesCanFitAroundTarget":
                    if (caster != null)
                    {
                        // nope stays true only if every extra hurtbox offset of the caster's type,
                        // added to secondary_tc, is an occupiable tile for the caster's movement
                        // AoE.
                        bool nope = true;
                        foreach (Vector2 v in Data.actorTypes_array[caster.actorTypeIDnum].extraBodyHurtboxes)
                        {
                            if (!ZoneManager.I.isTileOccupiable(caster.movementAoE, caster.positionTC, secondary_tc + new TileCoord(v)))
                                nope = false;
                        }
                        if (nope)
                            retVarFloat = 1;
                    }
                    break;
                case "targetExistsAtOriginTC":
                    if (target != null)
                    {
                        // Gives 1 when the target actor is among the actors at originTC.
                        if (ZoneManager.I.getActorsAt(originTC).Contains(target))
                            retVarFloat = 1;
                    }
                    break;
                case "actorExistsAtOriginTC":
                    if (ZoneManager.I.isTileOccupied(originTC))
                        retVarFloat = 1;
                    break;
                case "targetPositionIsTargetTC":
                    if (target != null)
                        if (target.positionTC == targetTC)
                            retVarFloat = 1;
                    break;
                case "taskX": //the x position of the initial task for the cutscene
                    retVarFloat = Globals.currentActionTaskTC.X;
                    break;
                case "taskY": //the y position of the initial task for the cutscene
                    retVarFloat = Globals.currentActionTaskTC.Y;
                    break;
                case "height": //the height of the target's tile
                    retVarFloat = ZoneManager.I.getTile(secondary_tc).height;
                    break;
                case "fog": //the tile has not been seen
                    // Reads the current zone's fog-of-war grid at targetTC's X and Y.
                    if (!Game1.currentGameState.zoneFogOfWar[ZoneManager.I.z.ID][targetTC.X, targetTC.Y].known)
                        retVarFloat = 1;
                    break;
                case "blockItems": //This tile is blocked because of an non-clearable item being in the way
                    if (secondary_tc != null)
                        if (ZoneManager.I.getTile(secondary_tc).getBlockedBy(secondary_tc, false, false, false, false, true))
                            retVarFloat = 1;
                    break;
                // Counts buried items, except those whose type has the alwaysBuried property.
                case "buriedItemsAtTarget":
                    if (targetTC != null)
                    {
                        foreach (Item i in ZoneManager.I.getTile(targetTC).items)
                        {
                            if (i.buried && !i.hasSpecialProperty(ItemType.specialProperty.alwaysBuried))
                                retVarFloat += 1;
                        }
                    }
                    break;
                case "roofAtTarget":
                    if (targetTC != null)
                    {
                        Tile t = ZoneManager.I.getTile(targetTC);
                        if (t.hasAnyItems_roof())
                            retVarFloat += 1;
                    }
                    break;
                case "roofOrSimilarAtTarget":
                    if (targetTC != null)
                    {
                        Tile t = ZoneManager.I.getTile(targetTC);
                        // Roof items are checked first, then items with notBlackened or
                        // drawFullAlphaIfForceIgnoreDarkness; at most 1 is added.
                        if (t.hasAnyItems_roof())
                            retVarFloat += 1;
                        else if (t.hasAnyItemsWithProperty(ItemType.specialProperty.notBlackened))
                            retVarFloat += 1;
                        else if (t.hasAnyItemsWithProperty(ItemType.specialProperty.drawFullAlphaIfForceIgnoreDarkness))
                            retVarFloat += 1;
                    }
                    break;
                case "gamepad":
                    if (ControlsManager.I.padInsteadOfKeyboard || ControlsManager.I.lastInteractionWasPad)
                        retVarFloat = 1;
                    break;
                case "extraRacesUnlocked":
                    if (Globals.extraRacesUnlocked)
                        retVarFloat = 1;
                    break;
                case "ruinMode":
                    if (Globals.ruinModeOn)
                        retVarFloat = 1;
                    break;
                case "cutsceneMode":
                    if (ZoneManager.I.cutsceneMode)
                        retVarFloat = 1;
                    break;
                case "debug": case "debugMode": case "debugmode":
                    if (Globals.debugMode)
                        retVarFloat = 1;
                    break;
                case "intenseVisuals":
                    if (Globals.IntenseVisualEffectsEnabled)
                        retVarFloat = 1;
                    break;
                default:
                    // An unknown name is logged and returns 0. Unlike an unknown keyword in
                    // calculate, this does not reject the whole formula.
                    Game1.debug_error("No such formula as " + mathCalc);
                    break;
            }
            return retVarFloat;
        }

        /// <summary>
        /// Maps a snapped facing difference to a multiplier: 0 gives 1, 45 or 315 gives 0.7, 90 or
        /// 270 gives 0.5, 135 or 225 gives 0.3, and every other angle, 180 included, gives 0.1.
        /// Comparisons are exact, so an unsnapped angle falls to 0.1.
        /// </summary>
        private float getEvasionMult(float angle)
        {
            float evaMult = 0;
            if (angle == 0)
                evaMult = 1;
            else if (angle == 90 || angle == 270)
                evaMult = 0.5f;
            else if (angle == 45 || angle == 315)
                evaMult = 0.7f;
            else if (angle == 135 || angle == 225)
                evaMult = 0.3f;
            else
                evaMult = 0.1f;
            return evaMult;
        }

        /// <summary>
        /// Resolves one w/w2 parameter for the caster's weapon. 'power' asks the actor directly.
        /// With a weapon equipped, a few names read its action or item type. Failing those, a name
        /// that parses as an Element gives 1 if the weapon meets it; otherwise a weapon formula
        /// with that name is calculated, and anything else gives 0.
        /// </summary>
        private float getWeaponParameter(string param, Actor caster, Actor target, float rank, bool offhand)
        {
            if (param == "power" || param == "Power")
                return (caster.getWeaponPower(offhand) * 1) + 0;
            else
            {
                if (caster.getWeapon() != null)
                {
                    // The weapon's action for Element.none in the chosen hand is looked up in
                    // Data.actions.
                    Action act = Data.actions[caster.getWeaponAction(Element.none, offhand)];
                    switch (param)
                    {
                        case "chance":
                            if (act != null)
                                return act.avAffecters[act.primaryAvNum].chance.calculate(caster, target, rank, false, 0, null, null, offhand);
                            break;
                        case "maxRange":
                            if (act != null)
                            {
                                // Base maximum range plus the optional bonus formula.
                                float retValCopy = act.aoe.maxRange;
                                if (act.aoe.maxRangeBonus != null)
                                    retValCopy += act.aoe.maxRangeBonus.calculate(caster, target, rank, false, 0, null, null, offhand);
                                return retValCopy;
                            }
                            // When the action is null, the switch is left and the element and
                            // formula checks below run.
                            break;
                        case "weight":
                            // Item weight, at least 1.
                            return (Math.Max(1, Data.itemTypes_array[caster.getWeapon().IDnum].weight));
                        case "throwDamageMod":
                            return (Data.itemTypes_array[caster.getWeapon().IDnum].throwDamageMod);
                        case "throwRangePenalty":
                            // Range penalty of weight / 6, floored and capped at 2: weight 8 gives
                            // 1, and weight 14 gives 2.
                            return (float)(Math.Min(2, Math.Floor(Data.itemTypes_array[caster.getWeapon().IDnum].weight / 6)));
                    }
                }
                Element elem;
                // A name that parses as an Element either gives 1 here or falls through. The
                // second hand is selected with the -1, true arguments, as in
                // canTargetMeleeAttackOrigin.
                if (Enum.TryParse(param, out elem))
                {
                    elem = (Element)Enum.Parse(typeof(Element), param);
                    if (!offhand)
                    {
                        if (caster.doesWeaponMeetElementRequirements(elem))
                            return 1;
                    }
                    else
                    {
                        if (caster.doesWeaponMeetElementRequirements(elem, -1, true))
                            return 1;
                    }
                }
                // A weapon formula with this name is calculated with the same hand flag.
                if (caster.getWeaponFormula(param, offhand) != null)
                    return caster.getWeaponFormula(param, offhand).calculate(caster, target, rank, false, 0, null, null, offhand);
                else
                    return 0;
            }
        }
        /// <summary>
        /// Gives 0 for a missing actor, otherwise its inventory count of the item.
        /// </summary>
        private float getNumberOfItem(string item, Actor target)
        {
            if (target == null)
                return 0;
            return target.inventory.numOfItem(item);
        }

        /// <summary>
        /// Returns the stored text, with its spaces already removed.
        /// </summary>
        public override string ToString()
        {
            return formulaString;
        }
    }
}
