using System.Collections.Generic;

namespace Tactics
{
    /// <summary>
    /// One effect of a trigger: a task type (effectID) with its values, run as a Task when the
    /// trigger fires, after an optional delay.
    /// </summary>
    public class TriggerEffect
    {
        public string effectID;
        public string sValue;
        public string sValue2;
        public float fValue;
        public int xValue;
        public int yValue;
        public bool bValue1;
        public bool bValue2;
        public float delay;
        public string fReq;
        /// <summary>
        /// A whole task line; when set it is run instead of the separate values.
        /// </summary>
        public string taskString = "";
        /// <summary>
        /// xValue/yValue are a tile of the zone holding the trigger, so they move with the zone.
        /// </summary>
        public bool XYRefersToThisZone = false;

        public TriggerEffect(string effectID, string sValue, string sValue2, float fValue, int xValue, int yValue, bool bValue1 = false, bool bValue2 = false, float delay = 0f, string fReq = "1")
        {
            this.effectID = effectID;
            this.sValue = sValue;
            this.sValue2 = sValue2;
            this.fValue = fValue;
            this.xValue = xValue;
            this.yValue = yValue;
            this.bValue1 = bValue1;
            this.bValue2 = bValue2;
            this.delay = delay;
            this.fReq = fReq;
        }

        /// <summary>
        /// Reads a [TriggerEffect] block, whose keys are the field names.
        /// </summary>
        public TriggerEffect(Dictionary<string, string> v)
            : this("", "", "", 0f, -1, -1)
        {
            DataManager.createObjectFromDict(this, v);
        }

        /// <summary>
        /// Runs the effect as a task for actor a over the given area. A positive delay first
        /// queues it on the zone manager's trigger timers, which call back with delayWaited set.
        /// </summary>
        public void executeTriggerEffect(TileCoord topLeftTC, TileCoord btmRightTC, Actor a = null, bool delayWaited = false)
        {
            string actorID = a != null ? a.ID : "";
            if (!delayWaited && delay > 0)
            {
                ZoneManager.I.triggerTimers.Add(new ZoneManager.TriggerEffectTimer(this, topLeftTC, btmRightTC, actorID));
                return;
            }
            Task t = new Task(this);
            t.actorID = actorID;
            Tasker.executeTask(t, actorID, topLeftTC, btmRightTC);
        }
    }
}
