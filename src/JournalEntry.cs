using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    /// <summary>
    /// Data record for one journal entry. It is built either in code from an ID and category, or
    /// from a string dictionary of field values.
    /// </summary>
    public class JournalEntry
    {
        public enum JournalCategory
        {
            /// <summary>
            /// The first seven names take values 0 to 6, invisible is 7 and other is 8.
            /// Parsed names must match these exactly, including case.
            /// </summary>
            notes, help, creature, item, actorClass, equipment, artifact, invisible = 7, other = 8
        }

        public string ID;
        public JournalCategory category = JournalCategory.other;
        public string title = "";
        public string text = "";
        public bool halfPage = false;
        public int rarity = 0;// 0: basic, 1: uncommon, 2: rare
        public int rewardMod = 0;//to modify the amount of credits earned from reading this entry
        public bool countsForCompletion = true;//should this count towards Completion%?

        public JournalEntry(string ID, JournalCategory category)
        {
            this.ID = ID;
            this.category = category;
        }

        public JournalEntry(Dictionary<string, string> v)
        {
            DataManager.createObjectFromDict(this, v);

            // This runs after the generic fill, so it sets category last. A name that is not in
            // the enum makes Enum.Parse throw.
            if (v.ContainsKey("category")) category = (JournalCategory)Enum.Parse(typeof(JournalCategory), v["category"]);
        }
    }
}
