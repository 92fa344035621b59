using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Tactics {
    /// <summary>
    /// This set of data defines what actions end up getting sent to the TaskManager after a Trigger's logic section has evaluated to true
    /// </summary>
    public partial class Task {
        public string actorID;
        public TaskType type;
        public List<string> strings;
        public List<float> floats;
        public List<Boolean> bools;
        public List<TileCoord> tileCoords;
        public List<Vector2> v2s;
        public string taskID = "";
        public string currentDialogNodeID = "";
        public float delay = 0f;
        public Formula fReq = new Formula("");

        /// <summary>
        /// -1 marks "no delay given", so a delay parsed from the string is kept unless a different
        /// value is passed.
        /// </summary>
        public Task(string data, Actor a = null, float delay = -1f) {
            createTaskFromSingleString(data, a);
            if (delay != -1) this.delay = delay;
        }

        public Task(string effectID, string sValue, string sValue2 = "", float fValue = 0f, int xValue = -1, int yValue = -1, bool bValue1 = false, bool bValue2 = false, float delay = 0f) {
            // Both of these constructors ignore a failed parse and leave type at its default
            // value; here v2s is never created and stays null.
            Enum.TryParse(effectID, out type);
            strings = new List<string>();
            floats = new List<float>();
            bools = new List<Boolean>();
            tileCoords = new List<TileCoord>();
            strings.Add(sValue);
            strings.Add(sValue2);
            floats.Add(fValue);
            tileCoords.Add(new TileCoord(xValue, yValue));
            bools.Add(bValue1);
            bools.Add(bValue2);
            this.delay = delay;
        }

        public Task(string data, float delay) {
            createTaskFromSingleString(data, null);
            this.delay = delay;
        }

        public Task(TriggerEffect tE) {
            // An empty task string falls back to the separate structured fields, and only that
            // path copies the condition formula.
            if (tE.taskString != "") {
                createTaskFromSingleString(tE.taskString, null);
            } else {
                Enum.TryParse(tE.effectID, out type);
                strings = new List<string>();
                floats = new List<float>();
                bools = new List<Boolean>();
                tileCoords = new List<TileCoord>();
                strings.Add(tE.sValue);
                strings.Add(tE.sValue2);
                floats.Add(tE.fValue);
                tileCoords.Add(new TileCoord(tE.xValue, tE.yValue));
                bools.Add(tE.bValue1);
                bools.Add(tE.bValue2);
                fReq = new Formula(tE.fReq);
            }
        }

        private void createTaskFromSingleString(string data, Actor a) {
            strings = new List<string>();
            floats = new List<float>();
            bools = new List<Boolean>();
            v2s = new List<Vector2>();
            tileCoords = new List<TileCoord>();

            string[] data2 = new string[0];
            string taskIDMaybe = "";
            // With no comma the whole line is the ID and data2 stays empty, so there are no
            // arguments to parse.
            if (data.Contains(",")) {
                data2 = data.Split(',');
                taskIDMaybe = data2[0];
            } else taskIDMaybe = data;

            // A known task ID leaves type at its default; the ID's details are looked up from the
            // table later.
            if (Data.taskTypeInfo.ContainsKey(taskIDMaybe)) {//it is a taskID, not a valid tasktype. we need to get its info from the table later on, taskmanager executes
                taskID = taskIDMaybe;
            } else Enum.TryParse(taskIDMaybe, out type);

            Vector2 v = Vector2.One * -1f;
            //for the bits after commas, we parse to find:
            //strings intended for strings - any word unless stated otherwise by a following header
            //floats intended for floats - any word unless stated otherwise by a following header
            //bools by false or true
            //delay   // for tasks in the same results spot, put a delay of a large negative value (like -9999) to make them execute instantly and on top of eachother

            //we do the reset of headers first, and floats and bools if applicable. after we know no header applies, we figure out what type the string is to add it appropriately. if no type, it gets added as string
            for (int i = 1; i < data2.Length; i++) {
                bool tempb = false;
                float tempf = 0f;
                // A token starting with "@F" or "@A" is consumed whole and always lands in floats
                // or strings, never in the header handling below.
                if (data2[i].StartsWith("@F")) {//@Fformula
                    Formula f = new Formula(data2[i].Remove(0, 2));
                    floats.Add(f.calculate());
                    continue;
                } else if (data2[i].StartsWith("@A")) {//@Aactorid //gets special treatment because of local loader being used and //trigger reference for expansion allowing y==trigger
                    strings.Add(getActorIDOfReplaceString(data2[i].Remove(0, 2), a));
                    continue;
                }
                // Runs before the "@" header check, so a formula embedded mid-token is evaluated
                // and spliced in first; everything after "@F" is taken as the formula, so nothing
                // can follow it in the same token.
                if (data2[i].Contains("@F")) {//@Fformula embedded in task after a comma split, like: StartDialog,blah,This_Card_Cost:@F{Ecost},bool and whatnot
                    Formula f = new Formula(data2[i].Remove(0, data2[i].IndexOf("@F") + 2));//+2 BECAUSE IT CONTAINS @F
                    data2[i] = data2[i].Remove(data2[i].IndexOf("@F")) + f.calculate().ToString();
                }
                // Everything after "@G" is the global variable name, and the text before "@G" is
                // kept as a prefix; this runs after any "@F" splice, so an "@F" result would
                // become part of the name.
                if (data2[i].Contains("@G")) {//@Gstringname embedded in task after a comma split, like: StartDialog,blah,This_Card_Cost:@GPriests Required,bool and whatnot
                    string globalVarName = data2[i].Remove(0, data2[i].IndexOf("@G") + 2);//+2 BECAUSE IT CONTAINS @G
                    data2[i] = data2[i].Remove(data2[i].IndexOf("@G")) + Game1.currentGameState.getGlobalVar_string(globalVarName);
                }
                // Header order matters: the four-letter "@XY" forms must be tested before "@X",
                // and any "@" token matching no known header falls through to the delay branch.
                if (data2[i].StartsWith("@")) {//@headers - for things like tiles, or for things that have to go in their own set, like localstrings, or any control over delay
                    if (data2[i].StartsWith("@R")) fReq = new Formula(data2[i].Remove(0, 2));
                    else if (data2[i].StartsWith("@XYA")) { // $XYA is the actor's tc, used for things like auto teleporters
                        string actorID2 = getActorIDOfReplaceString(data2[i].Remove(0, 4), a);
                        // When "player" or "current" resolves to no actor, the name is empty and
                        // nothing is added, so later coordinate indexes shift down by one.
                        if (actorID2 != "") {
                            Actor a2 = ZoneManager.I.getActor(actorID2);
                            if (a2 != null) {
                                tileCoords.Add(new TileCoord(a2.positionTC));
                                v2s.Add(tileCoords[tileCoords.Count - 1].ToVector2());
                            } else {
                                Game1.debug_error("No actor '" + actorID2 + "' found for @XYA for task '" + taskID + "'");
                                tileCoords.Add(TileCoord.NegativeOne);
                                v2s.Add(tileCoords[tileCoords.Count - 1].ToVector2());
                            }
                        }
                    } else if (data2[i].StartsWith("@XYT")) { // $XYT is the activating tile, used for things like auto teleporters
                        tileCoords.Add(new TileCoord(Globals.currentActionTaskTC));
                        v2s.Add(tileCoords[tileCoords.Count - 1].ToVector2());
                    } else if (data2[i].StartsWith("@XYI")) { // $XYI is the nearest item with propertyName.
                        string iPN = data2[i].Remove(0, 4);

                        if (iPN != "") {
                            tileCoords.Add(new TileCoord(ZoneManager.I.getNearestItem_tc(TileCoord.Zero, 999, iPN, ItemType.specialProperty.none, -1)));
                            v2s.Add(tileCoords[tileCoords.Count - 1].ToVector2());
                        }
                    } else if (data2[i].StartsWith("@XYL")) { // $XYL is the named location, offset to its location item if there is one.
                        string iPN = data2[i].Remove(0, 4);

                        if (iPN != "") {
                            Location l = Game1.currentGameState.getLocation(iPN);
                            if (l != null) {
                                tileCoords.Add(l.xy);
                                bool foundItem = false;
                                // The item offset is only looked up when the location is in the
                                // current zone; otherwise v2s falls back to the plain location
                                // tile.
                                if (l.zoneThisLocationIsIn == ZoneManager.I.z.ID) {//ONLY WORKS FOR THIS SET, ENABLED. doesn't work for items on other sets - lol, lazy default to loc.xy.
                                    if (ZoneManager.I.getTile(l.xy).hasAnyItemsWithProperty(ItemType.specialProperty.location, null)) {
                                        List<Item> itemsAtLoc = ZoneManager.I.getTile(l.xy).getAllItemsWithProperty(ItemType.specialProperty.location, true);
                                        if (itemsAtLoc.Count > 0) {
                                            // The item's offset is divided by tile size so the
                                            // vector stays in tile units, e.g. offset 16 with
                                            // tileSize 32 adds half a tile.
                                            v2s.Add(l.xy.ToVector2() + itemsAtLoc[0].offset / Game1.tileSize);
                                            foundItem = true;
                                        }
                                    }
                                }
                                // Ensures every tile added for a found location gets a matching
                                // v2s entry, keeping the two lists paired by index.
                                if (!foundItem) v2s.Add(tileCoords[tileCoords.Count - 1].ToVector2());
                            }
                        }
                    } else if (data2[i].StartsWith("@X")) { // x is a coordinate
                        // "@X" only sets the pending x; nothing is stored until "@Y" arrives, and
                        // an "@Y" with no "@X" before it keeps x at -1.
                        v.X = float.Parse(data2[i].Remove(0, 2));
                    } else if (data2[i].StartsWith("@Y")) { // y ends the coordinate
                        v.Y = float.Parse(data2[i].Remove(0, 2));
                        v2s.Add(v);
                        tileCoords.Add(new TileCoord(v));
                    } else if (data2[i].StartsWith("@T")) {//@TtravelPoint
                        TileCoord tc = ZoneManager.I.getTravelPoint(data2[i].Remove(0, 2));
                        v2s.Add(tc.ToVector2());
                        tileCoords.Add(tc);
                    } else if (data2[i].StartsWith("@S")) {//@Sstringlocalizationstuff
                        strings.Add(data2[i].Remove(0, 2));
                    } else { // delay is the leftover remainder
                        // Drops only the "@" and parses the rest as the delay; a non-numeric
                        // unknown header throws here instead of being kept as a string.
                        delay = float.Parse(data2[i].Remove(0, 1));
                    }
                } else if (bool.TryParse(data2[i], out tempb)) bools.Add(tempb);
                else if (float.TryParse(data2[i], out tempf)) floats.Add(tempf);
                else strings.Add(data2[i]);
            }
        }

        /// <summary>
        /// Names that match no alias come back unchanged; "trigger" with no actor given also comes
        /// back as the literal word.
        /// </summary>
        private string getActorIDOfReplaceString(string replaceString, Actor triggerActor) {
            string actorID = replaceString;
            switch (replaceString) {
                case "player":
                case "Player":
                    if (ZoneManager.I.getPlayer() != null) actorID = ZoneManager.I.getPlayer().ID;
                    else actorID = "";
                    break;
                case "current":
                case "Current":
                    if (ZoneManager.I.getCurrentActor() != null) actorID = ZoneManager.I.getCurrentActor().ID;
                    else actorID = "";
                    break;
                case "talker":
                case "Talker":
                    // May return null or empty, as it passes through the input manager's value
                    // without checking it.
                    actorID = InputManager.I.currentActorTalkingTo;
                    break;
                case "trigger":
                case "Trigger":
                    if (triggerActor != null) actorID = triggerActor.ID;
                    break;
            }
            return actorID;
        }

        public Task(Dictionary<string, string> v) {
            strings = new List<string>();
            floats = new List<float>();
            bools = new List<Boolean>();
            tileCoords = new List<TileCoord>();
            // Here an unknown effectID throws instead of falling back to a default type.
            type = (TaskType)Enum.Parse(typeof(TaskType), v["effectID"]);
            if (v.ContainsKey("sValue")) strings.Add(v["sValue"]);
            if (v.ContainsKey("sValue2")) strings.Add(v["sValue2"]);
            if (v.ContainsKey("fValue")) floats.Add(float.Parse(v["fValue"]));
            // An "xValue" key requires a "yValue" key as well, or the lookup throws.
            if (v.ContainsKey("xValue")) tileCoords.Add(new TileCoord(int.Parse(v["xValue"]), int.Parse(v["yValue"])));
            if (v.ContainsKey("bValue1")) bools.Add(Boolean.Parse(v["bValue1"]));
            if (v.ContainsKey("bValue2")) bools.Add(Boolean.Parse(v["bValue2"]));
            // Runs last, so matching entries in the dictionary can overwrite the fields set above.
            DataManager.createObjectFromDict(this, v);
        }
    }
}
