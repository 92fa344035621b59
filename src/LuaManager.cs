using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using MoonSharp.Interpreter;

namespace Tactics
{
    /// <summary>
    /// The actors' AI scripts, run on MoonSharp. Each file "name.lua" of the AI folder is the
    /// script "name". A script may define
    ///   update(me, ai)                   run when the actor's runner says it is time, and
    ///   onSignal(me, ai, signal, value)  run when the game sends the actor a signal
    ///                                    (startTurn, aggro, damaged, critical, incapped,
    ///                                    allyKilled, combatStart, combatEnd, attractAttention).
    /// "me" is the Actor and "ai" its LuaRunner; the globals "zone" (ZoneManager), "game" (the
    /// GameState), "aiManager" (AIManager) and "log" are there too, so a script acts through
    /// the game's own methods.
    /// </summary>
    public sealed class LuaManager
    {
        public static LuaManager I { get; } = new LuaManager();

        public const string scriptFolder = "Content/Data/SystemData/AI/";

        private Dictionary<string, Script> scripts = new Dictionary<string, Script>();
        private HashSet<string> reportedMissingScripts = new HashSet<string>();
        private bool initialized = false;

        /// <summary>
        /// Makes the game's types known to Lua and reads every script of the AI folder.
        /// </summary>
        public void Initialize()
        {
            UserData.RegisterType<Actor>();
            UserData.RegisterType<ActorState>();
            UserData.RegisterType<LuaRunner>();
            UserData.RegisterType<ZoneManager>();
            UserData.RegisterType<AIManager>();
            UserData.RegisterType<GameState>();
            UserData.RegisterType<TileCoord>();
            UserData.RegisterType<TileCoordAndRot>();
            UserData.RegisterType<Item>();
            UserData.RegisterType<Vector2>();

            scripts.Clear();
            reportedMissingScripts.Clear();
            initialized = true;
            if (!Directory.Exists(scriptFolder)) return;
            foreach (string file in Directory.GetFiles(scriptFolder, "*.lua", SearchOption.AllDirectories))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                Script s = new Script(CoreModules.Preset_SoftSandbox);
                s.Options.DebugPrint = text => Game1.debug_drawString("lua_" + name, text);
                s.Globals["log"] = (System.Action<string>)(text => Game1.debug_drawString("lua_" + name, text));
                s.Globals["zone"] = ZoneManager.I;
                s.Globals["aiManager"] = AIManager.I;
                try
                {
                    s.DoString(File.ReadAllText(file), null, name);
                    scripts[name] = s;
                }
                catch (InterpreterException e)
                {
                    Game1.debug_error("AI script '" + name + "' could not be read: " + e.DecoratedMessage);
                }
            }
            // The editors offer the scripts read here for an actor's AI.
            UI.UITextInput.dropdownLists["luaScripts"] = new List<string>(scripts.Keys);
        }

        /// <summary>
        /// Sends the signal to every actor within radius tiles of origin; with a faction, only to
        /// that faction's actors.
        /// </summary>
        public void sendSignal(TileCoord origin, string signal, int radius, string faction = "", string value = "")
        {
            if (ZoneManager.I.z == null || origin == null) return;
            foreach (Actor a in new List<Actor>(ZoneManager.I.z.actors.Values))
            {
                if (faction != "" && a.faction != faction) continue;
                if (a.positionTC.distanceInTiles(origin) > radius) continue;
                sendSignal_toOneActor(a, signal, value);
            }
        }

        /// <summary>
        /// Hands the signal to the actor's script, if it has one that listens.
        /// </summary>
        public void sendSignal_toOneActor(Actor a, string signal, string value = "")
        {
            if (a == null || a.ai_lua == null) return;
            runFunction(a, a.ai_lua, "onSignal", signal, value);
        }

        /// <summary>
        /// Calls the named function of the runner's script with the actor, the runner and args.
        /// Nothing happens when the script or the function does not exist.
        /// </summary>
        public void runFunction(Actor me, LuaRunner runner, string function, params object[] args)
        {
            Script s = getScript(runner.script);
            if (s == null) return;
            DynValue f = s.Globals.Get(function);
            if (f.Type != DataType.Function) return;
            object[] allArgs = new object[args.Length + 2];
            allArgs[0] = me;
            allArgs[1] = runner;
            args.CopyTo(allArgs, 2);
            call(s, runner.script, () => s.Call(f, allArgs));
        }

        /// <summary>
        /// Runs a put-off function of a script with the actor and its runner.
        /// </summary>
        public void runClosure(Actor me, LuaRunner runner, Closure function)
        {
            Script s = getScript(runner.script);
            if (s == null) return;
            call(s, runner.script, () => function.Call(me, runner));
        }

        private Script getScript(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Script s;
            if (scripts.TryGetValue(name, out s)) return s;
            // Actors made while the data loads, before the scripts are read, wait quietly.
            if (initialized && reportedMissingScripts.Add(name))
                Game1.debug_error("No AI script '" + name + "' in " + scriptFolder);
            return null;
        }

        private void call(Script s, string scriptName, Func<DynValue> run)
        {
            // The game state is handed over on each call, since a new or loaded game replaces it.
            s.Globals["game"] = Game1.currentGameState;
            try
            {
                run();
            }
            catch (InterpreterException e)
            {
                Game1.debug_error("AI script '" + scriptName + "': " + e.DecoratedMessage);
            }
        }
    }
}
