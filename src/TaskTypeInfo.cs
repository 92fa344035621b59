/*
 * Describes one kind of task as plain data: an ID, display texts, minimum entry counts for some
 * data lists, how many of four named bool buttons to show, and a delegate holding the task's
 * logic. Instances are filled either field by field after the empty constructor or in one call
 * through the full constructor, whose trailing parameters default to zero and empty strings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteFontPlus;

namespace Tactics
{
	public class TaskTypeInfo
	{
		/// <summary>
		/// The tile area is given by two corners, top-left and bottom-right; the remaining lists
		/// carry the task's typed data, and the bool result is left to each implementation.
		/// </summary>
		public delegate bool TaskFunction(TileCoord topLeftTC, TileCoord btmRightTC,
            Actor a,
            List <string> strings,
		    List <float> floats,
            List<bool> bools,
		    List <TileCoord> tileCoords,
            List <Vector2> v2s);

        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned separately.
        /// </summary>
        public TaskFunction taskFunction;

        public string taskID = "";
        public string description = "";
        public string data1Text = "";
        public string data2Text = "";

        /// <summary>
        /// Only strings, floats and tile coords have minimum counts; bools and Vector2 lists have
        /// none.
        /// </summary>
        public int minimumStrings    = 0; // minimum stringList entries filled
        public int minimumFloats     = 0;
        public int minimumTC         = 0;

        /// <summary>
        /// Only four name and description slots exist, b1 to b4.
        /// </summary>
        public int showThisManyBoolButtons = 0;

        public string b1Name          = "";
        public string b2Name          = "";
        public string b3Name          = "";
        public string b4Name          = "";

        public string b1Description  = "";
        public string b2Description  = "";
        public string b3Description  = "";
        public string b4Description  = "";


        /// <summary>
        /// Leaves every field at its initializer: empty strings, zero counts, null delegate.
        /// </summary>
        public TaskTypeInfo()
		{

		}

        /// <summary>
        /// Parameters pair each button name with its description, e.g. b1Name then b1Description,
        /// unlike the grouped field layout.
        /// </summary>
        public TaskTypeInfo(string taskID, 
            string description, 
            string data1Text, 
            string data2Text,
            int showThisManyBoolButtons,
            int minimumStrings = 0,
            int minimumFloats = 0,
            int minimumTC = 0,
            string b1Name = "",
            string b1Description = "",
            string b2Name = "",
            string b2Description = "",
            string b3Name = "",
            string b3Description = "",
            string b4Name = "",
            string b4Description = "")
        {
            this.taskID = taskID;
            this.description = description;
            this.data1Text = data1Text;
            this.data2Text = data2Text;
            this.minimumStrings = minimumStrings;
            this.minimumFloats = minimumFloats;
            this.minimumTC = minimumTC;

            this.showThisManyBoolButtons = showThisManyBoolButtons;

            this.b1Name = b1Name;
            this.b2Name = b2Name;
            this.b3Name = b3Name;
            this.b4Name = b4Name;

            this.b1Description = b1Description;
            this.b2Description = b2Description;
            this.b3Description = b3Description;
            this.b4Description = b4Description;
        }
    }
}
