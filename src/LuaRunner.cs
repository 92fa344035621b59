using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace Tactics
{
    /// <summary>
    /// One actor's AI script: which script it runs, when it runs next and the calls the script
    /// put off for later. The script itself lives in LuaManager; this runner decides when its
    /// update function runs for the actor, and is handed to the script as "ai".
    /// </summary>
    public class LuaRunner
    {
        /// <summary>Name of the script (a file of the AI folder, without ".lua"); "" runs nothing.</summary>
        public string script = "";
        /// <summary>The script the actor was given first.</summary>
        public string baseScript = "";
        /// <summary>Whether noises and signals may turn the actor from its base behaviour.</summary>
        public bool allowChangingFromBaseScript = true;
        /// <summary>
        /// Seconds until the script's update runs again. 0 runs it on the next update; -1 waits
        /// until the actor's AI is readied (each turn outside combat); -2 waits until it has a
        /// target or sees an enemy.
        /// </summary>
        public float waitTime = -1f;
        public List<LuaDelayedCommand> delayedCommands = new List<LuaDelayedCommand>();

        public LuaRunner(string script)
        {
            if (script == null) script = "";
            this.script = script;
            baseScript = script;
        }

        /// <summary>
        /// Switches to another script. Whatever the old script had waiting is dropped, and the
        /// new one runs when the actor is next readied.
        /// </summary>
        public void gotoScript(string newScript)
        {
            if (newScript == null) newScript = "";
            script = newScript;
            waitTime = -1f;
            delayedCommands.Clear();
        }

        /// <summary>
        /// Lets the update rest: for seconds above 0, or until the AI is readied (-1), or until a
        /// target or enemy is found (-2).
        /// </summary>
        public void wait(float seconds = -1f)
        {
            waitTime = seconds;
        }

        /// <summary>
        /// Runs function (with the actor and this runner) after seconds; -1 waits until the
        /// actor's AI is readied.
        /// </summary>
        public void after(float seconds, Closure function)
        {
            if (function != null)
                delayedCommands.Add(new LuaDelayedCommand(seconds, function));
        }

        /// <summary>
        /// Counts down, then runs the script's update for the actor the zone is updating. Put-off
        /// calls run when their delay is over.
        /// </summary>
        public void Update(float elapsedTime)
        {
            Actor me = ZoneManager.I.getActor(ZoneManager.I.currentActorUpdating);
            if (me == null || me.ai_lua != this) return;

            foreach (LuaDelayedCommand ldc in new List<LuaDelayedCommand>(delayedCommands))
            {
                if (ldc.delay == -1) continue;
                ldc.delay -= elapsedTime;
                if (ldc.delay > 0) continue;
                delayedCommands.Remove(ldc);
                LuaManager.I.runClosure(me, this, ldc.function);
                if (me.ai_lua != this) return;
            }

            if (waitTime > 0)
            {
                waitTime -= elapsedTime;
                if (waitTime > 0) return;
                waitTime = 0;
            }
            if (waitTime != 0) return;

            // Unless the script asks for something else, it waits for the next readying.
            waitTime = -1f;
            LuaManager.I.runFunction(me, this, "update");
        }
    }

    /// <summary>
    /// A call a script put off: function runs once delay seconds are over (-1: once the actor's
    /// AI is readied).
    /// </summary>
    public class LuaDelayedCommand
    {
        public float delay;
        public Closure function;

        public LuaDelayedCommand(float delay, Closure function)
        {
            this.delay = delay;
            this.function = function;
        }
    }
}
