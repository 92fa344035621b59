/*
 * Holds one mod's ID, display name, enabled flag, order and workshop flag, plus a copy of the name
 * with matches of five shared Game1 regexes removed. Either constructor fills the fields and then
 * derives the stripped name; ToString formats the main fields as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tactics
{
    public class ModInfo
    {
        public string ID = "";
        public string name = "";
        public string nameWithoutSpecialChars = "";
        public bool enabled = true;
        public int order = -1;
        public bool workshopMod = false;

        public ModInfo(string ID, string name, bool enabled, int order = -1, bool workshopMod = false) {
            this.ID = ID;
            this.name = name;
            this.enabled = enabled;
            this.order = order;
            this.workshopMod = workshopMod;
            // Each regex match is replaced with nothing, and each step works on the previous
            // step's result.
            this.nameWithoutSpecialChars = Game1.regexSpace.Replace(name, "");
            this.nameWithoutSpecialChars = Game1.regexColon.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexMinus.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexOperators.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexPeriod.Replace(nameWithoutSpecialChars, "");
        }

        public ModInfo(Dictionary<string, string> v) {
            // The stripping below reads name, so it must run after this call has filled the fields
            // from the dictionary.
            DataManager.createObjectFromDict(this, v);
            this.nameWithoutSpecialChars = Game1.regexSpace.Replace(name, "");
            this.nameWithoutSpecialChars = Game1.regexColon.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexMinus.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexOperators.Replace(nameWithoutSpecialChars, "");
            this.nameWithoutSpecialChars = Game1.regexPeriod.Replace(nameWithoutSpecialChars, "");
        }

        /// <summary>
        /// The output omits workshopMod and nameWithoutSpecialChars, spans two lines, and ends with
        /// a newline.
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[ModInfo]");
            builder.Append(" ID="); builder.Append(ID); builder.Append("; ");
            builder.Append("name="); builder.Append(name); builder.Append(";\n");

            builder.Append("enabled="); builder.Append(enabled); builder.Append("; ");
            builder.Append("order="); builder.Append(order); builder.Append(";\n");

            return builder.ToString();
        }
    }
}
