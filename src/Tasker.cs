using System.Collections.Generic;
using Steamworks;

namespace Tactics
{
    /// <summary>
    /// Runs the game's tasks: at once (executeTask), or after their delay (addTask, then Update
    /// each frame). Each queued task counts its own delay down from the moment it was queued, so
    /// two tasks queued together with delays 0.29 and 0.3 run in that order, 0.01 s apart. It also
    /// holds what a workshop upload needs between its steps.
    /// </summary>
    public static class Tasker
    {
        public static List<Task> tasksToExecute = new List<Task>();

        // Workshop upload: the item created last, and the name and tags being uploaded.
        public static PublishedFileId_t recentModID;
        public static string modToUploadName = "";
        public static IList<string> modToUploadTags = new List<string>();
        public static CallResult<SubmitItemUpdateResult_t> SubmitItemUpdateResult;
        public static bool editingModTagsOnly = false;

        /// <summary>
        /// Counts every queued task down and runs those that are due, in the order they were
        /// queued. Tasks queued while this runs wait for the next frame.
        /// </summary>
        public static void Update(float elapsedTime)
        {
            if (tasksToExecute.Count == 0) return;
            List<Task> due = new List<Task>();
            foreach (Task t in tasksToExecute)
            {
                t.delay -= elapsedTime;
                if (t.delay <= 0) due.Add(t);
            }
            foreach (Task t in due)
            {
                // A task run before may have cleared this one.
                if (!tasksToExecute.Remove(t)) continue;
                executeTask(t, t.actorID);
            }
        }

        public static void addTask(Task t)
        {
            if (t != null) tasksToExecute.Add(t);
        }

        /// <summary>
        /// Runs the task now for the actor (the task's own actor when none is given) over the tile
        /// rectangle. Returns whether it ran.
        /// </summary>
        public static bool executeTask(Task t, string actorID = "", TileCoord topLeftTC = null, TileCoord btmRightTC = null)
        {
            if (t == null) return false;
            if (!string.IsNullOrEmpty(actorID)) t.actorID = actorID;
            if (topLeftTC == null) topLeftTC = TileCoord.Zero;
            if (btmRightTC == null) btmRightTC = topLeftTC;
            return t.executeTask(topLeftTC, btmRightTC);
        }

        /// <summary>
        /// Drops the queued tasks of the given type (a task type or task ID) for the actor; with
        /// no actor, for everyone.
        /// </summary>
        public static void clearTask(string taskType, string actorID = "")
        {
            tasksToExecute.RemoveAll(t => (t.type.ToString() == taskType || t.taskID == taskType)
                && (actorID == "" || t.actorID == actorID));
        }
    }
}
