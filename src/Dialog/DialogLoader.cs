/*
 * Defines the data behind conversations: dialog nodes with their statements, options and branching
 * rules, options that lead to other nodes, and prioritized overrides for nodes. Nodes and options
 * are built either directly or from string dictionaries through DataManager, and several fields
 * also accept alias keys. At run time a node picks its successor by evaluating per-branch formulas
 * against the player and the actor being talked to. Special effects resolve to a global trigger,
 * then a zone trigger, then a task, in that order. A static generator also produces random
 * gibberish speech whose length and punctuation follow an actor's intelligence, aggressiveness and
 * hostility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;

namespace Tactics.Dialog
{
    /// <summary>
    /// One conversation step. statements and animations are index-aligned lists, and nextNodeID and
    /// nextNodeID_fReq are paired by index; a branch with no formula at its index is taken
    /// unconditionally by getNextNodeID.
    /// </summary>
    public class DialogNode
    {
        public string ID;
        public string speakerOverride = "";
        public string portraitIcon = "";
        public List<int> portraitIconFrames;
        public List<string> dialogFX;
        public List<string> statements;
        public List<string> animations;
        public List<DialogOption> dialogOptions;
        public List<string> nextNodeID;
        public List<Formula> nextNodeID_fReq;
        public List<string> specialEffect;

        public DialogNode(string nodeID, string statement1 = "")
        {
            ID = nodeID;
            statements = new List<string>();
            animations = new List<string>();
            dialogOptions = new List<DialogOption>();
            specialEffect = new List<string>();
            portraitIconFrames = new List<int>();
            dialogFX = new List<string>();
            nextNodeID = new List<string>();
            nextNodeID_fReq = new List<Formula>();
            // Each statement gets a matching empty animation entry so the two lists keep the same
            // length.
            if (statement1 != "")
            {
                statements.Add(statement1);
                animations.Add("");
            }
        }

        public DialogNode(Dictionary<string, string> v)
        {
            // All lists are created before the dictionary is applied, so fields the dictionary
            // does not set remain empty lists.
            statements = new List<string>();
            animations = new List<string>();
            dialogOptions = new List<DialogOption>();
            specialEffect = new List<string>();
            portraitIconFrames = new List<int>();
            dialogFX = new List<string>();
            nextNodeID = new List<string>();
            nextNodeID_fReq = new List<Formula>();

            DataManager.createObjectFromDict<DialogNode>(this, v);
            // The singular keys special, animation and statement are accepted as aliases for the
            // list fields.
            DataManager.assignAliasFromDict<DialogNode>(this, v, "specialEffect", "special");
            DataManager.assignAliasFromDict<DialogNode>(this, v, "animations", "animation");
            DataManager.assignAliasFromDict<DialogNode>(this, v, "statements", "statement");
        }

        /// <summary>
        /// Resolves an effect name by precedence: a global trigger of that name wins, then a
        /// trigger in the current zone. Only when neither exists is the name run as a task on
        /// behalf of the actor being talked to, carrying the current node ID. Triggers run with the
        /// player as their subject.
        /// </summary>
        public static void executeSpecialDialogEffect(string effect, string currentActorTalkingTo, string currentDialogNode)
        {
            if (Data.globalTriggers.ContainsKey(effect))
            {
                Data.globalTriggers[effect].executeTrigger(ZoneManager.I.getPlayer());
            }
            else if (ZoneManager.I.z.getTrigger(effect) != null)
            {
                ZoneManager.I.z.getTrigger(effect).executeTrigger(ZoneManager.I.getPlayer());
            }
            else
            {
                Task t = new Task(effect);
                t.actorID = currentActorTalkingTo;
                t.currentDialogNodeID = currentDialogNode;
                Tasker.executeTask(t, currentActorTalkingTo);
            }
        }

        /// <summary>
        /// Builds random placeholder speech for an actor and returns an empty string for a null
        /// actor. Each word is one random lowercase letter. Letters are separated by a comma or a
        /// space only when a roll passes comma_speed or space_speed, so failed rolls run letters
        /// together.
        /// </summary>
        public static string createDialogString(float actorPartyPowerLevel, float threatPowerLevel, Actor a, int sentenceMin = 1, int sentenceLimit = 5, bool includeFontTag = true)
        {
            if (a == null) return "";
            float actorConfidence = 0f;
            a.getConfidenceLevel(actorPartyPowerLevel, threatPowerLevel, 1f);
            float comma_speed = 0f;
            float hyphen_speed = 0f;
            float space_speed = 0f;
            // Sentence count is 1, plus 0 or 1, plus up to twice the intelligence, then clamped to
            // [sentenceMin, sentenceLimit]. For intelligence 0.5, Next(2)=1 and a roll of 0.8:
            // round(0.8)=1, giving 3.
            int numOfSentences = 1 + Game1.random.Next(2) + (int)Math.Round(a.intelligence * 2f * Game1.random.NextDouble());
            numOfSentences = Math.Min(numOfSentences, sentenceLimit);
            numOfSentences = Math.Max(numOfSentences, sentenceMin);
            string text = "";
            // The font tag comes from the actor type's speech font and prefixes the whole string.
            if (includeFontTag) text += "<font=" + Data.actorTypes[a.actorTypeID].dialog_speechFont + ">";
            Dictionary<string, float> punctuationChances = new Dictionary<string, float>();
            // Weights in punctuationChances are relative, not probabilities; they are normalized
            // by their sum when each sentence ends. Keys must be distinct because Dictionary.Add
            // throws on a duplicate.
            if (!a.hostile)
            {
                punctuationChances.Add(". ", a.intelligence / 2f);
                punctuationChances.Add("? ", a.intelligence / 4f);
                punctuationChances.Add("! ", a.aggressiveness);
                punctuationChances.Add("... ", (1f - actorConfidence) / 8f);
                punctuationChances.Add("...! ", (1f - actorConfidence) / 8f);
                punctuationChances.Add("...? ", (1f - actorConfidence) / 4f);
                comma_speed = a.intelligence / 8f;
                space_speed = (1f - a.intelligence) / 8f;
                if (actorConfidence < 0.5f)
                {
                    hyphen_speed = (1f - actorConfidence) / 2f;
                }
            }
            else if (a.hostile)
            {
                // Hostile speakers always get the exclamation option, gain extra punctuation
                // styles depending on confidence and intelligence, and speak one extra sentence.
                punctuationChances.Add("! ", a.aggressiveness);
                if (actorConfidence > 1f)
                {
                    punctuationChances.Add(". ", a.intelligence / 2f);
                    if (a.aggressiveness > 0.8f && a.intelligence < 0.5f) punctuationChances.Add("!! ", a.aggressiveness);
                }
                punctuationChances.Add("? ", a.intelligence / 4f);
                if (actorConfidence < 1f && a.intelligence < 0.3f) punctuationChances.Add("?? ", (1f - actorConfidence) / 8f);
                if (actorConfidence < 1f && a.intelligence > 0.4f)
                {
                    punctuationChances.Add("... ", (1f - actorConfidence) / 8f);
                    punctuationChances.Add("...! ", (1f - actorConfidence) / 8f);
                    punctuationChances.Add("...? ", (1f - actorConfidence) / 4f);
                }
                if (actorConfidence < 0.3f)
                {
                    // Unlike the other entries, this one has no trailing space.
                    punctuationChances.Add("?!", (1f - actorConfidence) / 8f);
                }
                hyphen_speed = 0f;
                comma_speed = a.intelligence / 8f;
                space_speed = (1f - a.intelligence) / 8f;
                // Below full confidence, the comma chance is scaled down in proportion to
                // confidence.
                if (actorConfidence < 1f) comma_speed *= actorConfidence;
                if (actorConfidence < 0.5f)
                {
                    hyphen_speed = (1f - actorConfidence) / 2f;
                }
                // Added after the clamp, so a hostile actor can exceed sentenceLimit by one.
                numOfSentences += 1;
            }

            bool everySentenceEndsWithPunctuation = true;
            for (int sentenceNum = 0; sentenceNum < numOfSentences; sentenceNum++)
            {
                int numOfWords = 2 + Game1.random.Next(4) + (int)Math.Round(a.intelligence * 2f * Game1.random.NextDouble());
                for (int wordNum = 0; wordNum < numOfWords; wordNum++)
                {
                    char addLetter = getRandomLetter();
                    text += addLetter.ToString();
                    if (wordNum == 0)
                    {
                        // Stutter: the first letter of a sentence may be repeated after a hyphen,
                        // as in b-b.
                        if (Game1.random.NextDouble() < hyphen_speed) text += "-" + addLetter.ToString();
                    }
                    if (wordNum < numOfWords - 1)
                    {
                        if (Game1.random.NextDouble() < comma_speed) text += ", ";
                        else if (Game1.random.NextDouble() < space_speed) text += " ";
                    }
                }
                //choose punctuation at the end
                float totalWeight = 0f;
                foreach (string punct in punctuationChances.Keys)
                {
                    totalWeight += punctuationChances[punct];
                }
                // Weighted pick: a roll in [0, totalWeight) is matched against running totals in
                // enumeration order. With weights . 0.25, ? 0.125 and ! 0.5 (total 0.875) and a
                // roll of 0.3, the ranges are 0–0.25, 0.25–0.375 and 0.375–0.875, so ? is chosen.
                // If every weight is zero, no entry matches and the sentence gets no punctuation.
                float randomChance = (float)((Game1.random.NextDouble()) * totalWeight);
                float currentWeight = 0f;
                foreach (string punct in punctuationChances.Keys)
                {
                    if (randomChance < currentWeight + punctuationChances[punct])
                    {
                        text += punct;
                        // The flag clears once any sentence gets punctuation, so the period below
                        // is added only when no sentence received any.
                        everySentenceEndsWithPunctuation = false;
                        break;
                    }
                    currentWeight += punctuationChances[punct];
                }
            }


            if (everySentenceEndsWithPunctuation) text += ".";
            return text;
        }

        /// <summary>
        /// Returns the first branch whose formula, evaluated with the player and the actor
        /// currently talked to, gives at least 1. A branch beyond the end of nextNodeID_fReq is
        /// returned without a test. Example: IDs [A, B] with one formula returning 0 clears A, then
        /// B has no formula and is returned. Returns an empty string when no branch qualifies or
        /// there are no branches.
        /// </summary>
        public string getNextNodeID()
        {
            string answerNodeID = "";
            for (int i = 0; i < nextNodeID.Count; i++)
            {
                answerNodeID = nextNodeID[i];
                if (nextNodeID_fReq.Count <= i) break; //this shouldn't go on forever; it assumes there are no more formulas
                float result = nextNodeID_fReq[i].calculate(ZoneManager.I.getPlayer(), ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo));
                if (result >= 1) break;
                answerNodeID = "";
            }
            return answerNodeID;
        }

        /// <summary>
        /// Gives a uniform lowercase letter from a to z; Next's upper bound of 26 is exclusive.
        /// </summary>
        public static char getRandomLetter()
        {
            int num = Game1.random.Next(0, 26); // Zero to 25
            char let = (char)('a' + num);
            return let;
        }

        /// <summary>
        /// True as soon as one option has no requirement, or has a requirement above 0 evaluated
        /// between playerTalker and the actor talked to. False for an empty option list. This
        /// threshold differs from getNextNodeID, which needs at least 1.
        /// </summary>
        public bool anyUsableDialogOptions()
        {
            foreach (DialogOption d in dialogOptions)
            {
                if (d.fReq != null)
                {
                    if (d.fReq.calculate(ZoneManager.I.getActor(InputManager.I.playerTalker), ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo)) > 0f)
                        return true;
                }
                else
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Branch lists are taken by reference, so later changes to either node's branch lists show
        /// in both. Options are instead copied into this node's own list, replacing what it had.
        /// </summary>
        public void useNextNodeAndOptions(DialogNode dN)
        {
            nextNodeID = dN.nextNodeID;
            nextNodeID_fReq = dN.nextNodeID_fReq;
            dialogOptions.Clear();
            dialogOptions.AddRange(dN.dialogOptions);
        }

        /// <summary>
        /// Replaces this node's special effects with a copy of dN's list.
        /// </summary>
        public void useSpecialEffects(DialogNode dN)
        {
            specialEffect.Clear();
            specialEffect.AddRange(dN.specialEffect);
        }
    }

    /// <summary>
    /// A selectable reply. nextNodeID names the node it leads to; fReq, when set, decides whether
    /// it counts as usable in anyUsableDialogOptions.
    /// </summary>
    public class DialogOption
    {
        public string text = "";
        public string tooltip = "";
        public string animation = "";
        public string color = "";
        public string nextNodeID = "";
        public bool glyph = false;
        public bool includeSymbol = true;
        public bool newLineOfOptions = false;
        public Formula fReq;
        public bool bottomOption = false;
        public bool escOption = false;
        public List<string> specialEffect;
        
        public DialogOption(string text, string nextNodeID, bool bottomOption = false, bool newLineOfOptions = false)
        {
            this.text = text;
            this.nextNodeID = nextNodeID;
            this.bottomOption = bottomOption;
            this.newLineOfOptions = newLineOfOptions;
            glyph = false;
            specialEffect = new List<string>();
        }

        /// <summary>
        /// Besides field names, accepts special, formulaReq, animations and nodeToConnectTo as
        /// alias keys.
        /// </summary>
        public DialogOption(Dictionary<string, string> v)
        {
            specialEffect = new List<string>();
            DataManager.createObjectFromDict<DialogOption>(this, v);
            DataManager.assignAliasFromDict<DialogOption>(this, v, "specialEffect", "special");
            DataManager.assignAliasFromDict<DialogOption>(this, v, "fReq", "formulaReq");
            DataManager.assignAliasFromDict<DialogOption>(this, v, "animation", "animations");
            DataManager.assignAliasFromDict<DialogOption>(this, v, "nextNodeID", "nodeToConnectTo");
        }
    }

    /// <summary>
    /// Data for altering the node named by dialogNodeID_toOverride, ranked by priority; this class
    /// only covers loading it.
    /// </summary>
    public class DialogNodeOverride
    {
        public string ID = "";
        public int priority = 0;
        public string dialogNodeID_toOverride = "";
        public bool completeOverride = false;
        public Formula fReq;
        public bool overrideSpecialEffects = true;
        public List<string> specialEffect;

        public DialogNodeOverride(Dictionary<string, string> v)
        {
            specialEffect = new List<string>();
            DataManager.createObjectFromDict<DialogNodeOverride>(this, v);
            DataManager.assignAliasFromDict<DialogNodeOverride>(this, v, "specialEffect", "special");
        }
    }

    /// <summary>
    /// Sorts overrides by descending priority. Compare(5, 2) computes 2.CompareTo(5) = -1, so the
    /// priority 5 override comes first.
    /// </summary>
    class DialogNodeOverrideComparer : IComparer<DialogNodeOverride>
    {

        public int Compare(DialogNodeOverride x, DialogNodeOverride y)
        {
            return y.priority.CompareTo(x.priority);
        }
    }
}
