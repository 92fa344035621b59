using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// A zone's scripted event: one or more tile areas, the elements that set it off, a
    /// requirement formula, and the effects and tasks it runs when it fires.
    /// </summary>
    public class Trigger
    {
        public int numID = -1;
        public string aliasID = "";
        /// <summary>
        /// Corners of each trigger area; topLeft[i] and btmRight[i] bound area i, both inclusive.
        /// </summary>
        public List<TileCoord> topLeft = new List<TileCoord>();
        public List<TileCoord> btmRight = new List<TileCoord>();
        public List<TriggerEffect> triggerEffects = new List<TriggerEffect>();
        public List<TriggerTask> triggerTasks = new List<TriggerTask>();
        /// <summary>
        /// Elements that fire the trigger when they reach it. Empty (or none) means it fires by
        /// stepping into its area.
        /// </summary>
        public List<Element> triggeredByElement = new List<Element>();
        public bool onlyExecuteOnce = false;
        public bool triggerOnPlayerActorOnly = false;
        public bool triggerImmediatelyOnEnteringZone = false;
        public bool triggerForEveryStepInArea = false;
        public bool disableOnZoneEntry = false;
        public bool travelModeOnly = false;
        public Formula reqFormula = new Formula("1");

        /// <summary>
        /// A deep copy, so a zone can hold its own instance of a global trigger.
        /// </summary>
        public Trigger(Trigger t)
        {
            numID = t.numID;
            aliasID = t.aliasID;
            for (int i = 0; i < t.topLeft.Count; i++)
            {
                topLeft.Add(new TileCoord(t.topLeft[i]));
                btmRight.Add(new TileCoord(t.btmRight[i]));
            }
            foreach (TriggerEffect te in t.triggerEffects)
            {
                TriggerEffect copy = new TriggerEffect(te.effectID, te.sValue, te.sValue2, te.fValue, te.xValue, te.yValue, te.bValue1, te.bValue2, te.delay, te.fReq);
                copy.taskString = te.taskString;
                copy.XYRefersToThisZone = te.XYRefersToThisZone;
                triggerEffects.Add(copy);
            }
            foreach (TriggerTask tt in t.triggerTasks)
                triggerTasks.Add(new TriggerTask(tt.effectID, tt.data1, tt.data2, tt.delay, tt.b1, tt.b2, tt.b3, tt.b4, tt.fReq));
            triggeredByElement.AddRange(t.triggeredByElement);
            onlyExecuteOnce = t.onlyExecuteOnce;
            triggerOnPlayerActorOnly = t.triggerOnPlayerActorOnly;
            triggerImmediatelyOnEnteringZone = t.triggerImmediatelyOnEnteringZone;
            triggerForEveryStepInArea = t.triggerForEveryStepInArea;
            disableOnZoneEntry = t.disableOnZoneEntry;
            travelModeOnly = t.travelModeOnly;
            reqFormula = new Formula(t.reqFormula.formulaString);
        }

        /// <summary>
        /// A trigger with one area and one effect.
        /// </summary>
        public Trigger(TileCoord topLeft, TileCoord btmRight, TriggerEffect triggerEffect, bool triggerForEveryStepInArea)
        {
            this.topLeft.Add(topLeft);
            this.btmRight.Add(btmRight);
            triggerEffects.Add(triggerEffect);
            this.triggerForEveryStepInArea = triggerForEveryStepInArea;
        }

        /// <summary>
        /// Reads the block that ToString writes. Missing keys keep their defaults.
        /// </summary>
        public Trigger(Dictionary<string, string> v)
        {
            string s;
            if (v.TryGetValue("numID", out s)) numID = int.Parse(s);
            if (v.TryGetValue("aliasID", out s)) aliasID = s;
            if (v.TryGetValue("onlyExecuteOnce", out s)) onlyExecuteOnce = bool.Parse(s);
            if (v.TryGetValue("triggerOnPlayerActorOnly", out s)) triggerOnPlayerActorOnly = bool.Parse(s);
            if (v.TryGetValue("triggerImmediatelyOnEnteringZone", out s)) triggerImmediatelyOnEnteringZone = bool.Parse(s);
            if (v.TryGetValue("triggerForEveryStepInArea", out s)) triggerForEveryStepInArea = bool.Parse(s);
            if (v.TryGetValue("disableOnZoneEntry", out s)) disableOnZoneEntry = bool.Parse(s);
            if (v.TryGetValue("travelModeOnly", out s)) travelModeOnly = bool.Parse(s);
            if (v.TryGetValue("reqFormula", out s)) reqFormula = new Formula(s);
            if (v.TryGetValue("triggeredByElement", out s))
                foreach (string e in s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    triggeredByElement.Add((Element)Enum.Parse(typeof(Element), e.Trim()));

            // Areas are "x1,y1,x2,y2" under area0, area1, ...
            for (int i = 0; v.TryGetValue("area" + i, out s); i++)
            {
                string[] c = s.Split(',');
                topLeft.Add(new TileCoord(int.Parse(c[0]), int.Parse(c[1])));
                btmRight.Add(new TileCoord(int.Parse(c[2]), int.Parse(c[3])));
            }
            for (int i = 0; v.ContainsKey("effect" + i + "_effectID"); i++)
            {
                string p = "effect" + i + "_";
                TriggerEffect te = new TriggerEffect(v[p + "effectID"], getOr(v, p + "sValue", ""), getOr(v, p + "sValue2", ""),
                    float.Parse(getOr(v, p + "fValue", "0")), int.Parse(getOr(v, p + "xValue", "-1")), int.Parse(getOr(v, p + "yValue", "-1")),
                    bool.Parse(getOr(v, p + "bValue1", "False")), bool.Parse(getOr(v, p + "bValue2", "False")),
                    float.Parse(getOr(v, p + "delay", "0")), getOr(v, p + "fReq", "1"));
                te.taskString = getOr(v, p + "taskString", "");
                te.XYRefersToThisZone = bool.Parse(getOr(v, p + "XYRefersToThisZone", "False"));
                triggerEffects.Add(te);
            }
            for (int i = 0; v.ContainsKey("task" + i + "_effectID"); i++)
            {
                string p = "task" + i + "_";
                triggerTasks.Add(new TriggerTask(v[p + "effectID"], getOr(v, p + "data1", ""), getOr(v, p + "data2", ""),
                    float.Parse(getOr(v, p + "delay", "0")),
                    bool.Parse(getOr(v, p + "b1", "False")), bool.Parse(getOr(v, p + "b2", "False")),
                    bool.Parse(getOr(v, p + "b3", "False")), bool.Parse(getOr(v, p + "b4", "False")),
                    getOr(v, p + "fReq", "1")));
            }
        }

        static string getOr(Dictionary<string, string> v, string key, string fallback)
        {
            string s;
            return v.TryGetValue(key, out s) ? s : fallback;
        }

        /// <summary>
        /// One "[Trigger]" block of key=value; pairs holding the areas, effects and tasks, which
        /// the Dictionary constructor reads back.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Trigger] numID="); s.Append(numID.ToString());
            s.Append("; aliasID="); s.Append(aliasID);
            s.Append("; onlyExecuteOnce="); s.Append(onlyExecuteOnce.ToString());
            s.Append("; triggerOnPlayerActorOnly="); s.Append(triggerOnPlayerActorOnly.ToString());
            s.Append("; triggerImmediatelyOnEnteringZone="); s.Append(triggerImmediatelyOnEnteringZone.ToString());
            s.Append("; triggerForEveryStepInArea="); s.Append(triggerForEveryStepInArea.ToString());
            s.Append("; disableOnZoneEntry="); s.Append(disableOnZoneEntry.ToString());
            s.Append("; travelModeOnly="); s.Append(travelModeOnly.ToString());
            s.Append("; reqFormula="); s.Append(reqFormula.formulaString);
            s.Append(";\n triggeredByElement="); s.Append(string.Join(",", triggeredByElement));
            s.Append(";\n");
            for (int i = 0; i < topLeft.Count; i++)
            {
                s.Append(" area" + i + "="); s.Append(topLeft[i].X + "," + topLeft[i].Y + "," + btmRight[i].X + "," + btmRight[i].Y);
                s.Append(";");
            }
            for (int i = 0; i < triggerEffects.Count; i++)
            {
                TriggerEffect te = triggerEffects[i];
                string p = "; effect" + i + "_";
                s.Append("\n effect" + i + "_effectID="); s.Append(te.effectID);
                s.Append(p + "sValue="); s.Append(te.sValue);
                s.Append(p + "sValue2="); s.Append(te.sValue2);
                s.Append(p + "fValue="); s.Append(te.fValue.ToString());
                s.Append(p + "xValue="); s.Append(te.xValue.ToString());
                s.Append(p + "yValue="); s.Append(te.yValue.ToString());
                s.Append(p + "bValue1="); s.Append(te.bValue1.ToString());
                s.Append(p + "bValue2="); s.Append(te.bValue2.ToString());
                s.Append(p + "delay="); s.Append(te.delay.ToString());
                s.Append(p + "fReq="); s.Append(te.fReq);
                s.Append(p + "taskString="); s.Append(te.taskString);
                s.Append(p + "XYRefersToThisZone="); s.Append(te.XYRefersToThisZone.ToString());
                s.Append(";");
            }
            for (int i = 0; i < triggerTasks.Count; i++)
            {
                TriggerTask tt = triggerTasks[i];
                string p = "; task" + i + "_";
                s.Append("\n task" + i + "_effectID="); s.Append(tt.effectID);
                s.Append(p + "data1="); s.Append(tt.data1);
                s.Append(p + "data2="); s.Append(tt.data2);
                s.Append(p + "delay="); s.Append(tt.delay.ToString());
                s.Append(p + "b1="); s.Append(tt.b1.ToString());
                s.Append(p + "b2="); s.Append(tt.b2.ToString());
                s.Append(p + "b3="); s.Append(tt.b3.ToString());
                s.Append(p + "b4="); s.Append(tt.b4.ToString());
                s.Append(p + "fReq="); s.Append(tt.fReq);
                s.Append(";");
            }
            s.Append("\n");
            return s.ToString();
        }

        #region areas
        /// <summary>
        /// Index of the first area holding the tile nearest v, or -1.
        /// </summary>
        public int indexOfTriggeringArea(Vector2 v)
        {
            TileCoord tc = new TileCoord(v, true);
            for (int i = 0; i < topLeft.Count; i++)
                if (tc.isWithin(topLeft[i], btmRight[i], true))
                    return i;
            return -1;
        }

        public bool isV2InTriggerArea(Vector2 v)
        {
            return indexOfTriggeringArea(v) != -1;
        }

        /// <summary>
        /// Outlines one area, given the screen positions of its corner tiles (a tile's screen
        /// position is its centre, so the outline reaches half a tile beyond each).
        /// </summary>
        public void Draw(Vector2 topLeftScreenPos, Vector2 btmRightScreenPos, float thickness, Color color, float depth)
        {
            Vector2 halfTile = Vector2.One * Game1.camera.tileScale / 2;
            Vector2 tl = topLeftScreenPos - halfTile;
            Vector2 br = btmRightScreenPos + halfTile;
            Vector2 tr = new Vector2(br.X, tl.Y);
            Vector2 bl = new Vector2(tl.X, br.Y);
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(tl, tr, thickness, color, depth));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(tr, br, thickness, color, depth));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(br, bl, thickness, color, depth));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(bl, tl, thickness, color, depth));
        }
        #endregion

        #region checks
        /// <summary>
        /// Done flags are kept per zone in the game state, so they only apply to the current
        /// zone's own triggers.
        /// </summary>
        bool isOneOfCurrentZonesTriggers()
        {
            return ZoneManager.I.z != null && ZoneManager.I.z.triggers.Contains(this);
        }

        bool isFlaggedAsDone()
        {
            List<int> done;
            return isOneOfCurrentZonesTriggers()
                && Game1.currentGameState.triggersFlaggedAsDone.TryGetValue(ZoneManager.I.z.ID, out done)
                && done.Contains(numID);
        }

        void flagAsDone()
        {
            if (!isOneOfCurrentZonesTriggers()) return;
            string zoneID = ZoneManager.I.z.ID;
            if (!Game1.currentGameState.triggersFlaggedAsDone.ContainsKey(zoneID))
                Game1.currentGameState.triggersFlaggedAsDone.Add(zoneID, new List<int>());
            if (!Game1.currentGameState.triggersFlaggedAsDone[zoneID].Contains(numID))
                Game1.currentGameState.triggersFlaggedAsDone[zoneID].Add(numID);
        }

        /// <summary>
        /// Whether the trigger may fire for actor a now: not already done in this zone, not a
        /// travel-only trigger in combat, the player if it is player-only, and its requirement
        /// formula above 0. Global triggers keep no done flags.
        /// </summary>
        public bool checkIfCanTrigger(Actor a = null, bool globalTrigger = false)
        {
            if (!globalTrigger && isFlaggedAsDone()) return false;
            if (travelModeOnly && ZoneManager.I.combatMode) return false;
            if (triggerOnPlayerActorOnly && a != null && a.ID != Game1.currentGameState.playerActorID) return false;
            if (reqFormula.formulaString == "") return true;
            return reqFormula.calculate(a, a) > 0;
        }

        /// <summary>
        /// Called for each trigger on zone entry. A disableOnZoneEntry trigger is marked done
        /// without firing; otherwise true when it fires on entering the zone.
        /// </summary>
        public bool checkIfEnteringZoneTriggers()
        {
            if (disableOnZoneEntry)
            {
                flagAsDone();
                return false;
            }
            return triggerImmediatelyOnEnteringZone;
        }

        /// <summary>
        /// Triggers set off by walking: no element, none, or a pressure element that tile
        /// reactions leave to the stepping actor.
        /// </summary>
        bool isTriggeredByStepping()
        {
            if (triggeredByElement.Count == 0) return true;
            foreach (Element e in triggeredByElement)
                if (e == Element.none || e == Element.pressureMove || e == Element.pressureMoveTo
                    || e == Element.pressureMoveAcross || e == Element.pressurePlateDown)
                    return true;
            return false;
        }

        bool isAnyPartyActorInArea()
        {
            foreach (Actor p in Game1.currentGameState.partyActors)
                if (isV2InTriggerArea(p.position))
                    return true;
            return false;
        }

        /// <summary>
        /// Whether actor a, stepping onto its next tile, fires the trigger. Entering an area fires
        /// once until the party has left it again, unless the trigger fires on every step.
        /// </summary>
        public bool checkIfActorTriggers(Actor a)
        {
            if (a == null || !isTriggeredByStepping()) return false;
            List<int> standingIn = ZoneManager.I.triggersCurrentlyStandingIn;
            if (!isV2InTriggerArea(a.position + a.movement))
            {
                if (standingIn.Contains(numID) && !isAnyPartyActorInArea())
                    standingIn.Remove(numID);
                return false;
            }
            bool alreadyInside = standingIn.Contains(numID);
            if (!alreadyInside)
                standingIn.Add(numID);
            if (alreadyInside && !triggerForEveryStepInArea) return false;
            return checkIfCanTrigger(a);
        }

        /// <summary>
        /// Whether using the tile tc fires this trigger.
        /// </summary>
        public bool checkIfUseTriggers(TileCoord tc)
        {
            if (!triggeredByElement.Contains(Element.use)) return false;
            if (!isV2InTriggerArea(tc.ToVector2())) return false;
            return checkIfCanTrigger(ZoneManager.I.getCurrentActor());
        }
        #endregion

        /// <summary>
        /// Runs every effect and task for actor a, over the area a stands in (or the first area).
        /// A once-only trigger is marked done first.
        /// </summary>
        public void executeTrigger(Actor a = null)
        {
            if (onlyExecuteOnce) flagAsDone();

            int area = a != null ? indexOfTriggeringArea(a.position) : -1;
            if (area == -1 && topLeft.Count > 0) area = 0;
            TileCoord areaTopLeft = null, areaBtmRight = null;
            if (area != -1)
            {
                areaTopLeft = topLeft[area];
                areaBtmRight = btmRight[area];
            }
            else if (a != null)
            {
                areaTopLeft = a.positionTC;
                areaBtmRight = a.positionTC;
            }

            // Copies, because an effect may change this trigger or the zone holding it.
            foreach (TriggerEffect te in new List<TriggerEffect>(triggerEffects))
                te.executeTriggerEffect(areaTopLeft, areaBtmRight, a);
            foreach (TriggerTask tt in new List<TriggerTask>(triggerTasks))
                tt.executeTriggerTask(areaTopLeft, areaBtmRight, a);
        }
    }
}
