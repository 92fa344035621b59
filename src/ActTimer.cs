/*
 * Tracks a countdown for an actor's turn, a queued action, or a timed item, advancing it with
 * increment until timer reaches timeToAct. The constructor used sets which kind the timer is, and
 * getID and isAnActorTimer read that back in the same way. increment reads shared game state
 * (ZoneManager.I actors and Game1.camera) to decide whether time may pass at all. A timer that
 * reaches its limit stays full until resetTimer sets it back to zero.
 */
using Steamworks;
using System.Collections.Generic;

namespace Tactics {
    public class ActTimer {

        /// <summary>
        /// Counts up from the start value toward timeToAct; increment never lets it exceed
        /// timeToAct.
        /// </summary>
        public float timer = 0;
        public float timeToAct;
        public int IDnum;
        public string actorID;
        public bool recurring;
        public ActionExecution actionToBeExecuted;
        public Item itemTimed;
        /// <summary>
        /// Tile of a timed item lying in the world; null when either coordinate was passed as -1,
        /// which skips the camera distance check in increment.
        /// </summary>
        public TileCoord itemTC;

		public bool paused = false;

        public bool forTestPurposes = false;

        public ActTimer(string actor, float timeToAct, int IDnum, float timer = 0) {
            this.timer = timer;
            this.timeToAct = timeToAct;
            this.IDnum = IDnum;
            this.actionToBeExecuted = null;
            this.actorID = actor;
            recurring = true;
        }

        /// <summary>
        /// Action timers leave actorID empty, so increment skips every actor check for them.
        /// </summary>
        public ActTimer(ActionExecution action, float timeToAct, int IDnum, bool recurring = false) {
            timer = 0;
            this.timeToAct = timeToAct;
            this.IDnum = IDnum;
            actionToBeExecuted = action;
            actorID = "";
            this.recurring = recurring;
        }

        /// <summary>
        /// The length comes from the item's type table entry, not from a parameter.
        /// </summary>
        public ActTimer(Item item, int IDnum, int X=-1, int Y=-1, string actorID="", float timer = 0) {
            this.timer = timer;
            timeToAct = Data.itemTypes_array[item.IDnum].timer;
            this.IDnum = IDnum;
            if (X == -1 || Y == -1) itemTC = null;
            else itemTC = new TileCoord(X, Y);
			this.actorID = actorID;
            actionToBeExecuted = null;
            recurring = true;
            // A timerUp reaction with a non-empty newID turns the item into another one, so the
            // timer is made non-recurring.
            if (item.containsReactionTo(Element.timerUp)) if (!string.IsNullOrEmpty(item.getReactionTo(Element.timerUp).newID)) recurring = false; // instead change item to stop the timer
            itemTimed = item;
        }

        /// <summary>
        /// itemTimed, itemTC and actionToBeExecuted are copied as references, so the copy shares
        /// those objects; paused is not copied, so the copy starts unpaused.
        /// </summary>
        public ActTimer(ActTimer a, bool forTestPurposes = false) {
            timer = a.timer;
            timeToAct = a.timeToAct;
            itemTimed = a.itemTimed;
            itemTC = a.itemTC;
            recurring = a.recurring;
            actorID = a.actorID;
            IDnum = a.IDnum;
            this.forTestPurposes = forTestPurposes;
            actionToBeExecuted = a.actionToBeExecuted;
        }

		public ActTimer(Dictionary<string, string> v) {
			DataManager.createObjectFromDict(this, v);
		}
		
		public bool isAnActorTimer() {
			// if actorID not empty and is an actor (not just if there's an actor with that ID - e.g. Calm action on the apple tree)
			return actionToBeExecuted == null && itemTimed == null && ZoneManager.I.getActor (actorID, false, false, false, false) != null;
        }

		/// <summary>
		/// Identity comes from the first kind that is present, checked in this order: the item's
		/// ID, then actorID, then the action name, then an empty string.
		/// </summary>
		public string getID() {
			if (itemTimed != null) return itemTimed.ID; 
				else if (!string.IsNullOrEmpty(actorID)) return actorID;
				else if (actionToBeExecuted != null) return actionToBeExecuted.action;
				else return "";
		}

        /// <summary>
        /// Returns true only on the call where timer reaches timeToAct; any early return leaves
        /// timer unchanged.
        /// </summary>
        public bool increment(float inc = 1, bool updateActiveEffects=true) {
            if (paused) return false;
            if (timeToAct == 0) return false;
            if (!string.IsNullOrEmpty(actorID)) {
				Actor actor = ZoneManager.I.getActor(actorID, false, false, false, false);
                if (actor == null) return false; // this can happen on finale
				// Active effects are updated before the incapacitation and stun returns, so they
				// still tick on a turn the actor cannot use.
				if (!forTestPurposes && updateActiveEffects) actor.updateActiveEffects(inc, false);
				
				// The actor's turn is held only if it is incapacitated with no preserve, unless it
				// is dying and controllable.
				if (actor.incapacitated && actor.getActorValue("preserve") <= 0 && (actor.getActorValue("dying") <= 0 || !actor.controllable))
					return false; // don't spend turns for knocked-out targets
				if (!forTestPurposes) if (actor.getActorValue("stun") > 0) return false; // don't spend an action when stunned, matching how getActionPermit handles it
			}
			
			if (itemTimed != null) {
				if (itemTimed.buried)
					return false;
                // Items more than 28 tiles from the camera do not advance.
                if (itemTC != null) if (itemTC.distanceInTiles(new TileCoord(Game1.camera.position)) > 28) return false;
				// An item timer that also has an actorID is stopped here if its item has
				// dontIncrementTimerInInventory.
				if (!string.IsNullOrEmpty(actorID))
					if (itemTimed.hasSpecialProperty(ItemType.specialProperty.dontIncrementTimerInInventory)) return false;
            }

            // Example: with timeToAct 5, timer 4.5 and inc 1, timer becomes 5.5, is clamped to 5,
            // and the call returns true.
            timer += inc;
            if (timer > timeToAct) timer = timeToAct;
            return timer >= timeToAct;
        }

        public void resetTimer() {
            timer = 0;
        }

        public float getTimeLeft() {
            return timeToAct - timer;
        }

        public override string ToString() {
			string returnString = "[actTimer]\n";
			returnString += "IDnum=" + IDnum.ToString() + "; ";
			returnString += "actorID=" + actorID.ToString() + ";\n";
			returnString += "timer=" + timer.ToString() + "; ";
			returnString += "timeToAct=" + timeToAct.ToString() + ";\n";
            returnString += "recurring=" + recurring.ToString() + "; ";
            returnString += "paused=" + paused.ToString() + ";\n";
            // combatMode is read from ZoneManager, not from this timer.
            returnString += "combatMode=" + ZoneManager.I.combatMode.ToString() + ";\n";
        
            returnString += "\n";
            return returnString;
        }
    }
}
