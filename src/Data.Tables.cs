using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    /// <summary>
    /// The tables that are built in code rather than read from the data files: wall sets,
    /// palettes, elements, weather, days and the rebindable commands.
    /// </summary>
    public partial class Data
    {
        // wallSetKey bits: a set bit means that neighbour borders the tile.
        private const int N = 1, NE = 2, E = 4, SE = 8, S = 16, SW = 32, W = 64, NW = 128;
        private const int edges = N | E | S | W;

        /// <summary>
        /// Every table holds all 256 keys, so wallSetKey always finds its exact entry.
        /// </summary>
        private static void loadWallSets()
        {
            int c = terrainTextureColumns;

            // 16 by 4 cells for the 16 edge combinations (corners do not matter): a 3x3 frame with
            // the plain inside at column 1, row 1, the column ends to its right and the row ends
            // below it.
            Dictionary<int, int> edgeCells = new Dictionary<int, int>
            {
                { N | W, 0 }, { N, 1 }, { N | E, 2 }, { N | E | W, 3 },
                { W, c }, { 0, c + 1 }, { E, c + 2 }, { E | W, c + 3 },
                { S | W, 2 * c }, { S, 2 * c + 1 }, { S | E, 2 * c + 2 }, { S | E | W, 2 * c + 3 },
                { N | S | W, 3 * c }, { N | S, 3 * c + 1 }, { N | S | E, 3 * c + 2 }, { edges, 3 * c + 3 },
            };
            wallSet16SpriteOffset = new Dictionary<int, int>();
            wallSet20SpriteOffset = new Dictionary<int, int>();
            // wallSet20 adds the four inner corners (only a diagonal neighbour borders) right of the
            // frame.
            int[] innerCorners = { NW, NE, SW, SE };
            int[] innerCornerCells = { 4, 5, c + 4, c + 5 };
            for (int key = 0; key < 256; key++)
            {
                wallSet16SpriteOffset.Add(key, edgeCells[key & edges]);
                int cell20 = edgeCells[key & edges];
                if ((key & edges) == 0)
                    for (int i = 0; i < innerCorners.Length; i++)
                        if ((key & innerCorners[i]) != 0) { cell20 = innerCornerCells[i]; break; }
                wallSet20SpriteOffset.Add(key, cell20);
            }

            // 48 cells, 16 by 3: the 3x3 frame at columns 1-3 with the plain inside at column 2,
            // row 1; the vertical ends in column 0; the horizontal ends and the lone tile in row 0
            // from column 4; then the 31 combinations with inner corners, in key order, filling
            // the rest up to the last cell, which holds the alternate plain inside.
            Dictionary<int, int> blobCells = new Dictionary<int, int>
            {
                { N | E | W, 0 }, { N | W, 1 }, { N, 2 }, { N | E, 3 },
                { N | S | W, 4 }, { N | S, 5 }, { N | S | E, 6 }, { edges, 7 },
                { E | W, c }, { W, c + 1 }, { 0, c + 2 }, { E, c + 3 },
                { S | E | W, 2 * c }, { S | W, 2 * c + 1 }, { S, 2 * c + 2 }, { S | E, 2 * c + 3 },
            };
            List<int> usedCells = new List<int>(blobCells.Values);
            usedCells.Add(2 * c + 15);
            int nextCell = 0;
            wallSet48SpriteOffset = new Dictionary<int, int>();
            for (int key = 0; key < 256; key++)
            {
                int blob = blobKey(key);
                if (!blobCells.ContainsKey(blob))
                {
                    while (usedCells.Contains(nextCell % 16 + (nextCell / 16) * c)) nextCell++;
                    blobCells.Add(blob, nextCell % 16 + (nextCell / 16) * c);
                    nextCell++;
                }
                wallSet48SpriteOffset.Add(key, blobCells[blob]);
            }

            // Three-cell strips: ends and middle, across for rows and down for columns.
            wallSet3SpriteOffset = new Dictionary<int, int>();
            wallSet3NSSpriteOffset = new Dictionary<int, int>();
            for (int key = 0; key < 256; key++)
            {
                wallSet3SpriteOffset.Add(key, stripCell(key, W, E, 1));
                wallSet3NSSpriteOffset.Add(key, stripCell(key, N, S, c));
            }
            // Ledges along the north or south side run across; along east or west they run down.
            ledgeSet_North_SpriteOffset = wallSet3SpriteOffset;
            ledgeSet_South_SpriteOffset = wallSet3SpriteOffset;
            ledgeSet_East_SpriteOffset = wallSet3NSSpriteOffset;
            ledgeSet_West_SpriteOffset = wallSet3NSSpriteOffset;
        }

        /// <summary>
        /// A diagonal neighbour only changes the sprite when both edges beside it are open.
        /// </summary>
        private static int blobKey(int key)
        {
            if ((key & (N | E)) != 0) key &= ~NE;
            if ((key & (S | E)) != 0) key &= ~SE;
            if ((key & (S | W)) != 0) key &= ~SW;
            if ((key & (N | W)) != 0) key &= ~NW;
            return key;
        }

        /// <summary>
        /// Cell 0 is the start end, cell 1 the middle, cell 2 the far end; step is the distance
        /// between cells. A tile bordered at both ends or neither takes the middle.
        /// </summary>
        private static int stripCell(int key, int startSide, int endSide, int step)
        {
            bool start = (key & startSide) != 0;
            bool end = (key & endSide) != 0;
            if (start && !end) return 0;
            if (end && !start) return 2 * step;
            return step;
        }

        //Palettes------------------------------------------------------------------------------------

        // Named palettes, after the numbered ones. pR, pG and pB are the identity channels 0-2.
        // The zone palettes are slots that take the colours of the current zone's choice.
        private static readonly string[] namedPalettes =
        {
            "pWhite", "pBlack", "pRed", "pBlue", "pGreen", "pYellow", "pOrange", "pPurple", "pPurpleD",
            "pGold", "pMythril", "pIce", "pOil", "pWood", "pWoodDark", "pGrey3", "pGreyD2", "pCGrey",
            "pBW", "pBWFlash", "pWhiteFlash", "pWhiteLight", "pLaser", "pFade", "pFadeDarker", "pFadeAnim",
            "pHurt", "pDead", "pDeading", "pDecay", "pCrewless", "pCrewNum", "pCrewMorale", "pUnarmored",
            "pInventory",
        };
        private static readonly string[] zonePalettes =
        {
            "zoneDirt", "zoneDirtDark", "zoneRock", "zoneGrass", "zoneGrassDark", "zoneStone", "zoneStoneDark",
            "zoneStoneLight", "zoneWater", "zoneWood", "zoneWoodDark", "zoneMisc1", "zoneMisc2", "zoneMisc3",
            "zoneMisc4", "zoneMisc5", "zoneMisc6", "zoneMisc7", "zoneMisc8",
        };
        // The zone palette each slot currently shows, so a slot is only rewritten on a change.
        private static string[] zonePalettesApplied;
        private static float animatedPalettes_timer, fastAnimatedPalettes_timer, slowAnimatedPalettes_timer;
        private static int animatedPalettes_step, fastAnimatedPalettes_step, slowAnimatedPalettes_step;

        /// <summary>
        /// The palette texture packs 32 palettes per band of four rows. Its last codes go to the
        /// named and zone palettes; every code below them is also reachable as "p" + code. The
        /// animated palettes keep a copy of their starting colours.
        /// </summary>
        private static void loadPalettes()
        {
            Texture2D tex = Game1.textures[Globals.paletteFile];
            int capacity = 32 * (tex.Height / 4);
            int numbered = Math.Max(3, capacity - namedPalettes.Length - zonePalettes.Length);

            palettes = new Dictionary<string, int>();
            List<int> codes = new List<int>();
            registerPalette("pR", 0, codes);
            registerPalette("pG", 1, codes);
            registerPalette("pB", 2, codes);
            for (int code = 0; code < numbered; code++)
                registerPalette("p" + code, code, codes);
            for (int i = 0; i < namedPalettes.Length; i++)
                registerPalette(namedPalettes[i], numbered + i, codes);
            for (int i = 0; i < zonePalettes.Length; i++)
                registerPalette(zonePalettes[i], numbered + namedPalettes.Length + i, codes);
            palettes_array = codes.ToArray();
            zonePalettesApplied = new string[zonePalettes.Length];

            animatedPalettes_originalBytes = new Dictionary<string, byte[]>();
            animatedPalettes_reqGlobalVar_originalBytes = new Dictionary<string, byte[]>();
            fastAnimatedPalettes_originalBytes = new Dictionary<string, byte[]>();
            slowAnimatedPalettes_originalBytes = new Dictionary<string, byte[]>();
            animatedPalettes_originalBytes.Add("pFadeAnim", getPaletteBytes("pFadeAnim"));
            fastAnimatedPalettes_originalBytes.Add("pWhiteFlash", getPaletteBytes("pWhiteFlash"));
            fastAnimatedPalettes_originalBytes.Add("pBWFlash", getPaletteBytes("pBWFlash"));
        }

        private static void registerPalette(string name, int code, List<int> codes)
        {
            palettes[name] = code;
            codes.Add(code);
        }

        private static byte[] getPaletteBytes(string name)
        {
            int code = palettes[name];
            byte[] bytes = new byte[16];
            for (int i = 0; i < 4; i++)
            {
                Color col = DataManager.getPixelColor(Globals.paletteFile, code % 32, (code / 32) * 4 + i);
                bytes[i * 4] = col.R;
                bytes[i * 4 + 1] = col.G;
                bytes[i * 4 + 2] = col.B;
                bytes[i * 4 + 3] = col.A;
            }
            return bytes;
        }

        /// <summary>
        /// Writes four colours, as RGBA bytes, into a palette's column; the first colour is taken
        /// from position 'shift' of the four, so the colours cycle as shift grows.
        /// </summary>
        private static void setPaletteBytes(string name, byte[] bytes, int shift)
        {
            int code = palettes[name];
            for (int i = 0; i < 4; i++)
            {
                int b = ((i + shift) % 4) * 4;
                DataManager.setPixelColor(Globals.paletteFile, code % 32, (code / 32) * 4 + i, new Color(bytes[b], bytes[b + 1], bytes[b + 2], bytes[b + 3]));
            }
        }

        /// <summary>
        /// Cycles the colours of the animated palettes: every 0.15 s, fast ones every 0.05 s and
        /// slow ones every 0.5 s. Those that need a global variable cycle while the variable named
        /// like the palette is above 0, and show their starting colours otherwise.
        /// </summary>
        public static void updatePalettes(float elapsedTime)
        {
            if (stepPaletteTimer(ref animatedPalettes_timer, ref animatedPalettes_step, 0.15f, elapsedTime))
            {
                foreach (KeyValuePair<string, byte[]> p in animatedPalettes_originalBytes)
                    setPaletteBytes(p.Key, p.Value, animatedPalettes_step);
                foreach (KeyValuePair<string, byte[]> p in animatedPalettes_reqGlobalVar_originalBytes)
                {
                    bool on = Game1.currentGameState != null && Game1.currentGameState.getGlobalVar(p.Key) > 0;
                    setPaletteBytes(p.Key, p.Value, on ? animatedPalettes_step : 0);
                }
            }
            if (stepPaletteTimer(ref fastAnimatedPalettes_timer, ref fastAnimatedPalettes_step, 0.05f, elapsedTime))
                foreach (KeyValuePair<string, byte[]> p in fastAnimatedPalettes_originalBytes)
                    setPaletteBytes(p.Key, p.Value, fastAnimatedPalettes_step);
            if (stepPaletteTimer(ref slowAnimatedPalettes_timer, ref slowAnimatedPalettes_step, 0.5f, elapsedTime))
                foreach (KeyValuePair<string, byte[]> p in slowAnimatedPalettes_originalBytes)
                    setPaletteBytes(p.Key, p.Value, slowAnimatedPalettes_step);
        }

        private static bool stepPaletteTimer(ref float timer, ref int step, float interval, float elapsedTime)
        {
            timer += elapsedTime;
            if (timer < interval) return false;
            timer %= interval;
            step = (step + 1) % 4;
            return true;
        }

        /// <summary>
        /// Copies the colours of the palettes the zone picked into the zone palette slots that
        /// terrain and effects draw with. A choice that names no palette leaves its slot as is.
        /// </summary>
        public static void setPalettesToZonePalettes(ref Zone zone)
        {
            string[] chosen =
            {
                zone.zoneDirtPalette, zone.zoneDirtDarkPalette, zone.zoneRockPalette, zone.zoneGrassPalette,
                zone.zoneGrassDarkPalette, zone.zoneStonePalette, zone.zoneStoneDarkPalette, zone.zoneStoneLightPalette,
                zone.zoneWaterPalette, zone.zoneWoodPalette, zone.zoneWoodDarkPalette, zone.zoneMisc1Palette,
                zone.zoneMisc2Palette, zone.zoneMisc3Palette, zone.zoneMisc4Palette, zone.zoneMisc5Palette,
                zone.zoneMisc6Palette, zone.zoneMisc7Palette, zone.zoneMisc8Palette,
            };
            for (int i = 0; i < zonePalettes.Length; i++)
            {
                if (chosen[i] == zonePalettesApplied[i] || !palettes.ContainsKey(chosen[i])) continue;
                setPaletteBytes(zonePalettes[i], getPaletteBytes(chosen[i]), 0);
                zonePalettesApplied[i] = chosen[i];
            }
        }

        //Elements, weather, days, commands-------------------------------------------------------------

        private static void loadElements()
        {
            elementAssociations = new Dictionary<Element, List<Element>>
            {
                // Fighting unarmed counts as using fists.
                { Element.unarmed, new List<Element> { Element.fist } },
                { Element.fistWpn, new List<Element> { Element.fist } },
                { Element.punchDaggerWpn, new List<Element> { Element.fist, Element.dagger } },
                { Element.hammerDaggerWpn, new List<Element> { Element.hammer, Element.dagger } },
                { Element.shieldShotWpn, new List<Element> { Element.shield } },
                // A buff of this kind reacts, once applied, with its "applied" element first.
                { Element.weaponBuff, new List<Element> { Element.appliedWeaponBuffs } },
                { Element.spellBuff, new List<Element> { Element.appliedSpellBuffs } },
                { Element.spellstrike, new List<Element> { Element.appliedSpellstrike } },
            };

            elementIconText = new Dictionary<Element, string>
            {
                { Element.sword, "skill_Sword" }, { Element.dagger, "skill_Dagger" }, { Element.fist, "skill_Fist" },
                { Element.axe, "skill_Axe" }, { Element.hammer, "skill_Hammer" }, { Element.flail, "skill_Flail" },
                { Element.whip, "skill_Flail" }, { Element.spear, "skill_Spear" }, { Element.bow, "skill_Bow" },
                { Element.aim, "skill_Aim" }, { Element.shield, "skill_Shield" },
                { Element.fire, "skill_Fire" }, { Element.ice, "skill_Ice" }, { Element.water, "skill_Ice" },
                { Element.elec, "skill_Elec" }, { Element.wind, "skill_Wind" }, { Element.life, "skill_Life" },
                { Element.ruin, "skill_Ruin" }, { Element.geo, "skill_Geo" },
            };

            // The magic elements mark their damage numbers with their skill icon behind the digits.
            elementIconBG = new Dictionary<Element, string>();
            foreach (Element e in new Element[] { Element.fire, Element.ice, Element.water, Element.elec, Element.wind, Element.life, Element.ruin, Element.geo })
                elementIconBG.Add(e, elementIconText[e]);
        }

        /// <summary>
        /// One entry per weather type, so the current weather is always found; what a weather
        /// spawns or casts starts empty.
        /// </summary>
        /// <summary>
        /// The body structures that actor types name. A part is added after the part it hangs
        /// from; the held items (item0, item1) hang from the arms.
        /// </summary>
        private static void loadBodyStructures()
        {
            BodyStructure humanoid = new BodyStructure();
            humanoid.addBodyPart("body");
            humanoid.addBodyPart("back", "body");
            humanoid.addBodyPart("legs", "body");
            humanoid.addBodyPart("torso", "body");
            humanoid.addBodyPart("armL", "torso");
            humanoid.addBodyPart("shoulderL", "armL");
            humanoid.addBodyPart("item1", "armL");
            humanoid.addBodyPart("armR", "torso");
            humanoid.addBodyPart("shoulderR", "armR");
            humanoid.addBodyPart("item0", "armR");
            humanoid.addBodyPart("head", "torso");
            humanoid.addBodyPart("face", "head");
            humanoid.addBodyPart("front", "torso");
            bodyStructures["humanoid"] = humanoid;

            BodyStructure boat = new BodyStructure();
            boat.addBodyPart("body", solidCollision: true);
            boat.addBodyPart("mount", "body");
            bodyStructures["boat"] = boat;

            BodyStructure single = new BodyStructure();
            single.addBodyPart("body");
            bodyStructures["single"] = single;
        }

        private static void loadWeather()
        {
            weather = new Dictionary<WeatherType, Weather>();
            foreach (WeatherType w in Enum.GetValues(typeof(WeatherType)))
                weather.Add(w, new Weather(w));
        }

        private static void loadDays()
        {
            days = new List<Day>
            {
                new Day("Monday", "icon_day1_big", "icon_day1"),
                new Day("Tuesday", "icon_day2_big", "icon_day2"),
                new Day("Wednesday", "icon_day3_big", "icon_day3"),
                new Day("Thursday", "icon_day4_big", "icon_day4"),
                new Day("Friday", "icon_day5_big", "icon_day5"),
                new Day("Saturday", "icon_day6_big", "icon_day6"),
                new Day("Sunday", "icon_day7_big", "icon_day7"),
            };
        }

        /// <summary>
        /// Every command a key can be bound to, in the order the options menu lists them; the
        /// keybinds file is written from this list.
        /// </summary>
        private static void loadKeybindingNames()
        {
            keybindingNames = new Dictionary<string, string>
            {
                { "up", "Up" }, { "down", "Down" }, { "left", "Left" }, { "right", "Right" },
                { "use", "Use / Confirm" }, { "cancel", "Cancel" }, { "esc", "Back" }, { "escMenu", "Menu" },
                { "move", "Move" }, { "wait", "Wait" }, { "endTurn", "End Turn" }, { "rotate", "Rotate" },
                { "manualPathing", "Manual Path" }, { "combatMode", "Combat Mode" }, { "examine", "Examine" },
                { "get", "Pick Up" }, { "grabMode", "Grab" }, { "itemContext", "Item Options" },
                { "splitStack", "Split Stack" }, { "sendToStash", "Send to Stash" },
                { "abil", "Ability" }, { "abilSelect", "Abilities" }, { "weaponSelect", "Weapons" }, { "commandSelect", "Commands" },
                { "abil1", "Ability 1" }, { "abil2", "Ability 2" }, { "abil3", "Ability 3" }, { "abil4", "Ability 4" },
                { "abil5", "Ability 5" }, { "abil6", "Ability 6" }, { "abil7", "Ability 7" }, { "abil8", "Ability 8" },
                { "abil9", "Ability 9" }, { "abil10", "Ability 10" }, { "abil11", "Ability 11" }, { "abil12", "Ability 12" },
                { "abil13", "Ability 13" }, { "abil14", "Ability 14" },
                { "item1", "Item 1" }, { "item2", "Item 2" },
                { "nextTarget", "Next Target" }, { "prevTarget", "Previous Target" }, { "highlightAll", "Highlight All" },
                { "nextPlayer", "Next Character" }, { "prevPlayer", "Previous Character" },
                { "player1", "Character 1" }, { "player2", "Character 2" }, { "player3", "Character 3" },
                { "player4", "Character 4" }, { "player5", "Character 5" }, { "player6", "Character 6" },
                { "reorderLeft", "Reorder Left" }, { "reorderRight", "Reorder Right" },
                { "inventory", "Inventory" }, { "inventoryView", "Inventory View" }, { "classWindow", "Class" },
                { "fleetWindow", "Fleet" }, { "journal", "Journal" }, { "map", "Map" },
                { "pointPlayer", "Point at Character" }, { "pointInv", "Point at Inventory" },
                { "pointPlayerInv", "Point at Character Inventory" }, { "pointStash", "Point at Stash" },
                { "speedUp", "Speed Up" }, { "speedUpToggle", "Toggle Speed Up" },
                { "quicksave", "Quick Save" }, { "quickload", "Quick Load" }, { "saveWindow", "Save" },
                { "console", "Console" }, { "buildMode", "Build Mode" }, { "undo", "Undo" }, { "stamp", "Stamp" },
                { "fillTool", "Fill" }, { "eyedropper", "Eyedropper" }, { "toggleLight", "Toggle Light" },
                { "triggerWindow", "Triggers" },
            };
        }
    }
}
