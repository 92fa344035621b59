/*
 * Holds four colors, all white by default or read by name as four vertically stacked pixels of
 * Globals.paletteFile.
 */
using Microsoft.Xna.Framework;

namespace Tactics
{
    public class Palette
    {
        public Color c1;
        public Color c2;
        public Color c3;
        public Color c4;

        public Palette()
        {
            c1 = Color.White;
            c2 = Color.White;
            c3 = Color.White;
            c4 = Color.White;
        }

        public Palette(string paletteName)
        {
            int paletteCode = Data.palettes[paletteName];

            // Codes run 32 per band of four rows: code 37 gives x = 5 and y = 4, so the colors
            // come from pixels (5,4) to (5,7).
            int x = paletteCode % 32;
            int y = (paletteCode / 32) * 4;

            c1 = DataManager.getPixelColor(Globals.paletteFile, x, y);
            c2 = DataManager.getPixelColor(Globals.paletteFile, x, y + 1);
            c3 = DataManager.getPixelColor(Globals.paletteFile, x, y + 2);
            c4 = DataManager.getPixelColor(Globals.paletteFile, x, y + 3);
        }
    }
}
