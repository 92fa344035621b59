namespace Tactics
{
    /// <summary>
    /// One task of a trigger, as the trigger editor holds it: a task ID, two comma-separated
    /// data fields (with the @ values swapped in when it runs), four named switches, a delay and
    /// a requirement formula.
    /// </summary>
    public class TriggerTask
    {
        public string effectID;
        public string data1;
        public string data2;
        public float delay;
        public bool b1, b2, b3, b4;
        public string fReq;

        public TriggerTask(string effectID, string data1, string data2, float delay, bool b1, bool b2, bool b3, bool b4, string fReq)
        {
            this.effectID = effectID;
            this.data1 = data1;
            this.data2 = data2;
            this.delay = delay;
            this.b1 = b1;
            this.b2 = b2;
            this.b3 = b3;
            this.b4 = b4;
            this.fReq = fReq;
        }

        /// <summary>
        /// Builds the task line now, so the @ values see the current state and actor a as the
        /// trigger executer, then runs it over the given area, or queues it when delayed.
        /// </summary>
        public void executeTriggerTask(TileCoord topLeftTC, TileCoord btmRightTC, Actor a = null)
        {
            string data = effectID;
            if (data1 != "") data += "," + data1;
            if (data2 != "") data += "," + data2;
            Task t = new Task(data, a);
            t.bools.Add(b1);
            t.bools.Add(b2);
            t.bools.Add(b3);
            t.bools.Add(b4);
            if (fReq != "") t.fReq = new Formula(fReq);
            t.actorID = a != null ? a.ID : "";
            if (delay > 0)
            {
                t.delay = delay;
                Tasker.addTask(t);
            }
            else Tasker.executeTask(t, t.actorID, topLeftTC, btmRightTC);
        }
    }
}
