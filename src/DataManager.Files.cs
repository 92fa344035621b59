using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;
using Tactics.UI;

namespace Tactics
{
    /// <summary>
    /// Files, folders, textures, sounds, saves and mods.
    /// A save is a folder holding gameState.txt, a .txt and .png for every zone visited, the fog
    /// and info images, savePreviewData.txt and savePreviewImage.png. The game being played lives
    /// in Content/SystemSaves/current/; saving copies that folder to the save, loading copies the
    /// save back into it.
    /// </summary>
    public sealed partial class DataManager
    {
        public const string currentSaveFolder = "Content/SystemSaves/current/";
        public const string gameStateFileName = "gameState";
        public const string savePreviewDataFileName = "savePreviewData";
        public const string savePreviewImageFileName = "savePreviewImage.png";

        static readonly string[] imageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".gif" };

        /// <summary>
        /// Last write time of each text file when it was read, so a refresh can tell what changed.
        /// </summary>
        static readonly Dictionary<string, DateTime> fileLoadTimes = new Dictionary<string, DateTime>();
        static readonly Dictionary<Texture2D, Color[]> pixelCache = new Dictionary<Texture2D, Color[]>();
        static bool audioUnavailableReported = false;

        #region Files and folders

        /// <summary>
        /// Names of the files in path with the extension ("" for any). Subfolders are searched
        /// when includeSubfolders is set, skipping folders named in excludeFolders. Names are
        /// without the extension when removeExtension is set; only names starting with
        /// startsWith are listed.
        /// </summary>
        public static List<string> getFilesInPath(string path, string extension = "", bool includeSubfolders = false, bool removeExtension = true, string startsWith = "", List<string> excludeFolders = null)
        {
            List<string> names = new List<string>();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return names;
            string[] extensions = string.IsNullOrEmpty(extension) ? null : new string[] { extension };
            foreach (string file in getFilePathsInFolder(path, extensions, includeSubfolders, excludeFolders))
            {
                string name = removeExtension ? Path.GetFileNameWithoutExtension(file) : Path.GetFileName(file);
                if (!string.IsNullOrEmpty(startsWith) && !name.StartsWith(startsWith))
                    continue;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Names of the folders directly in path, without the ones in excludeFolders.
        /// </summary>
        public static List<string> getFoldersInPath(string path, List<string> excludeFolders = null)
        {
            List<string> names = new List<string>();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return names;
            foreach (string dir in Directory.GetDirectories(path).OrderBy(d => d, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(dir.TrimEnd('/', '\\'));
                if (excludeFolders != null && excludeFolders.Contains(name))
                    continue;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// The path of the first file called fileName under rootPath (subfolders included, except
        /// the ones in excludeFolders), or "" if there is none.
        /// </summary>
        public static string getFilePath(string fileName, string rootPath, List<string> excludeFolders = null)
        {
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath))
                return "";
            foreach (string file in getFilePathsInFolder(rootPath, null, true, excludeFolders))
                if (Path.GetFileName(file) == fileName)
                    return file;
            return "";
        }

        /// <summary>
        /// Whether the file exists, as given, as a .txt or .png of that name, or as a mod's own
        /// image (a mod folder holding "name.png").
        /// </summary>
        public static bool doesFileExist(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (File.Exists(path) || File.Exists(path + ".txt") || File.Exists(path + ".png"))
                return true;
            if (Data.filepath_ModData != null && File.Exists(Data.filepath_ModData + path + "/" + path + ".png"))
                return true;
            if (Data.filepath_ModData_Steam != null && File.Exists(Data.filepath_ModData_Steam + "/" + path + "/" + path + ".png"))
                return true;
            return false;
        }

        public static void createFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not create folder " + path + ": " + e.Message);
            }
        }

        /// <summary>
        /// Moves a file, replacing the target. A source given without extension is taken with the
        /// target's extension (zone paths are written without ".txt").
        /// </summary>
        public static void renameFile(string from, string to)
        {
            string source = from;
            if (!File.Exists(source))
                source = from + Path.GetExtension(to);
            if (!File.Exists(source))
                return;
            try
            {
                createFolder(Path.GetDirectoryName(to));
                if (File.Exists(to))
                    File.Delete(to);
                File.Move(source, to);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not move " + source + " to " + to + ": " + e.Message);
            }
        }

        public static void deleteFile(string path)
        {
            string file = File.Exists(path) ? path : (File.Exists(path + ".txt") ? path + ".txt" : null);
            if (file == null)
                return;
            try
            {
                File.Delete(file);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not delete " + file + ": " + e.Message);
            }
        }

        /// <summary>
        /// Writes the text, making the folders it needs. With asTextFile, ".txt" is added to a
        /// path that has no extension, which is how zone and save files are named.
        /// </summary>
        public static bool writeFile(string path, string contents, bool asTextFile = false)
        {
            if (asTextFile && Path.GetExtension(path) == "")
                path += ".txt";
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(path, contents ?? "");
                return true;
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not write " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Full paths of the files in folder with one of the extensions (null for any), in name
        /// order, folder by folder.
        /// </summary>
        static List<string> getFilePathsInFolder(string folder, string[] extensions, bool includeSubfolders, List<string> excludeFolders)
        {
            List<string> files = new List<string>();
            if (!Directory.Exists(folder))
                return files;
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (extensions != null && !extensions.Any(e => file.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
                    continue;
                files.Add(file.Replace('\\', '/'));
            }
            if (includeSubfolders)
            {
                foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(dir.TrimEnd('/', '\\'));
                    if (excludeFolders != null && excludeFolders.Contains(name))
                        continue;
                    files.AddRange(getFilePathsInFolder(dir, extensions, true, excludeFolders));
                }
            }
            return files;
        }

        static void copyFolder(string from, string to, bool clearTarget)
        {
            if (clearTarget && Directory.Exists(to))
            {
                foreach (string file in Directory.GetFiles(to))
                    File.Delete(file);
                foreach (string dir in Directory.GetDirectories(to))
                    Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(to);
            if (!Directory.Exists(from))
                return;
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                copyFolder(dir, Path.Combine(to, Path.GetFileName(dir.TrimEnd('/', '\\'))), false);
        }

        #endregion

        #region Textures

        /// <summary>
        /// Reads a PNG, BMP, JPG or GIF. A missing or unreadable file gives a blank 1x1 texture
        /// (which the zone loader takes as damaged data); silent leaves that unreported.
        /// </summary>
        public static Texture2D loadTexture2D(string path, bool silent = false)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
                    return Texture2D.FromStream(Game1.graphics.GraphicsDevice, ms);
            }
            catch (Exception e)
            {
                if (!silent)
                    Game1.debug_error("Could not load texture " + path + ": " + e.Message);
                Texture2D blank = new Texture2D(Game1.graphics.GraphicsDevice, 1, 1);
                blank.SetData(new Color[] { Color.Transparent });
                return blank;
            }
        }

        /// <summary>
        /// Loads every image under folder (subfolders too, except excludeFolders), each under its
        /// file name. Into Game1.textures they go through Game1.addTexture, so they get an ID.
        /// With onlyChangedFiles, files already loaded and unchanged since are skipped. Returns
        /// how many were loaded.
        /// </summary>
        public static int loadTexture2DsInFolder(string folder, ref Dictionary<string, Texture2D> textures, bool onlyChangedFiles, List<string> excludeFolders)
        {
            int loaded = 0;
            foreach (string file in getFilePathsInFolder(folder, imageExtensions, true, excludeFolders))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                DateTime loadedAt;
                if (onlyChangedFiles && fileLoadTimes.TryGetValue(file, out loadedAt) && loadedAt == written)
                    continue;

                string name = Path.GetFileNameWithoutExtension(file);
                Texture2D tex = loadTexture2D(file);
                if (ReferenceEquals(textures, Game1.textures))
                    Game1.addTexture(name, tex);
                else
                    textures[name] = tex;
                fileLoadTimes[file] = written;
                loaded++;
            }
            return loaded;
        }

        /// <summary>
        /// Saves the texture as PNG (".png" is added to a path without extension).
        /// </summary>
        public static void writeTexture(string path, Texture2D tex)
        {
            if (tex == null)
                return;
            if (Path.GetExtension(path) == "")
                path += ".png";
            try
            {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                using (FileStream fs = File.Create(path))
                    tex.SaveAsPng(fs, tex.Width, tex.Height);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not write texture " + path + ": " + e.Message);
            }
        }

        static Color[] getPixels(Texture2D tex)
        {
            Color[] pixels;
            if (!pixelCache.TryGetValue(tex, out pixels))
            {
                pixels = new Color[tex.Width * tex.Height];
                tex.GetData(pixels);
                pixelCache[tex] = pixels;
            }
            return pixels;
        }

        /// <summary>
        /// The colour of one pixel of a loaded texture; transparent outside it or for an unknown
        /// texture.
        /// </summary>
        public static Color getPixelColor(string textureName, int x, int y)
        {
            if (Game1.textures == null || !Game1.textures.ContainsKey(textureName) || Game1.textures[textureName] == null)
                return Color.Transparent;
            Texture2D tex = Game1.textures[textureName];
            if (x < 0 || y < 0 || x >= tex.Width || y >= tex.Height)
                return Color.Transparent;
            return getPixels(tex)[y * tex.Width + x];
        }

        /// <summary>
        /// Changes one pixel of a loaded texture (palette editing and palette animation).
        /// </summary>
        public static void setPixelColor(string textureName, int x, int y, Color color)
        {
            if (Game1.textures == null || !Game1.textures.ContainsKey(textureName) || Game1.textures[textureName] == null)
                return;
            Texture2D tex = Game1.textures[textureName];
            if (x < 0 || y < 0 || x >= tex.Width || y >= tex.Height)
                return;
            getPixels(tex)[y * tex.Width + x] = color;
            tex.SetData(0, new Rectangle(x, y, 1, 1), new Color[] { color }, 0, 1);
        }

        /// <summary>
        /// Replaces every pixel of one colour with another.
        /// </summary>
        public static void replaceColorTexture2D(ref Texture2D tex, Color from, Color to)
        {
            if (tex == null)
                return;
            Color[] pixels = new Color[tex.Width * tex.Height];
            tex.GetData(pixels);
            bool changed = false;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i] == from)
                {
                    pixels[i] = to;
                    changed = true;
                }
            }
            if (changed)
            {
                tex.SetData(pixels);
                pixelCache.Remove(tex);
            }
        }

        /// <summary>
        /// A terrain type changed colour: the zone images (zone data and the current game) are
        /// recoloured so their tiles keep that terrain type.
        /// </summary>
        public static void changeTerrainTypeColor(Color oldColor, Color newColor)
        {
            List<string> folders = new List<string> { "Content/Data/ZoneData/", currentSaveFolder };
            foreach (string folder in folders)
            {
                foreach (string png in getFilePathsInFolder(folder, new string[] { ".png" }, true, new List<string> { "Backup" }))
                {
                    string zonePath = png.Substring(0, png.Length - 4);
                    if (!File.Exists(zonePath + ".txt"))
                        continue; // not a zone image (fog, info, preview)
                    Texture2D tex = loadTexture2D(png, true);
                    Color[] pixels = new Color[tex.Width * tex.Height];
                    tex.GetData(pixels);
                    if (pixels.Contains(oldColor))
                    {
                        replaceColorTexture2D(ref tex, oldColor, newColor);
                        writeTexture(png, tex);
                    }
                    tex.Dispose();
                }
            }
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Loads every .wav under folder (subfolders too, except excludeFolders), each under its
        /// file name. With onlyChangedFiles, unchanged files already loaded are skipped.
        /// </summary>
        public static int loadSoundsInFolder(string folder, ref Dictionary<string, SoundEffect> sounds, bool onlyChangedFiles, List<string> excludeFolders)
        {
            int loaded = 0;
            foreach (string file in getFilePathsInFolder(folder, new string[] { ".wav" }, true, excludeFolders))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                DateTime loadedAt;
                if (onlyChangedFiles && fileLoadTimes.TryGetValue(file, out loadedAt) && loadedAt == written)
                    continue;
                try
                {
                    SoundEffect sound = SoundEffect.FromFile(file);
                    sounds[Path.GetFileNameWithoutExtension(file)] = sound;
                    fileLoadTimes[file] = written;
                    loaded++;
                }
                catch (NoAudioHardwareException e)
                {
                    if (!audioUnavailableReported)
                        Game1.debug_error("No audio device, sounds are not loaded: " + e.Message);
                    audioUnavailableReported = true;
                    return loaded;
                }
                catch (Exception e)
                {
                    Game1.debug_error("Could not load sound " + file + ": " + e.Message);
                }
            }
            return loaded;
        }

        #endregion

        #region Saves and zones

        static string getSaveFolder(string saveName, bool systemSave)
        {
            if (systemSave || saveName == "current")
                return "Content/SystemSaves/" + saveName + "/";
            return Data.filepath_SaveData + saveName + "/";
        }

        /// <summary>
        /// Whether the save holds a game state. System saves (mainMenu, newGame, current) are in
        /// Content/SystemSaves, the player's in Data.filepath_SaveData.
        /// </summary>
        public static bool checkIfSaveExists(string saveName, bool systemSave = false)
        {
            if (string.IsNullOrEmpty(saveName))
                return false;
            return File.Exists(getSaveFolder(saveName, systemSave) + gameStateFileName + ".txt");
        }

        public static bool checkIfFileExistsInSave(string saveName, string fileName, bool systemSave = false)
        {
            return File.Exists(getSaveFolder(saveName, systemSave) + fileName);
        }

        /// <summary>
        /// Whether the game being played has its own copy of the zone.
        /// </summary>
        public static bool checkIfZoneExistsInCurrentData(string zoneName)
        {
            return File.Exists(currentSaveFolder + zoneName + ".txt");
        }

        /// <summary>
        /// Whether the zone is part of the game's zone data or an enabled mod.
        /// </summary>
        public static bool checkIfZoneExistsInZoneData(string zoneID)
        {
            if (File.Exists("Content/Data/ZoneData/" + zoneID + ".txt") || File.Exists("Content/Data/ZoneData/SetPieces/" + zoneID + ".txt"))
                return true;
            List<string> excludeMods = getExcludeMods();
            return getFilesInPath(Data.filepath_ModData, ".txt", true, true, "", excludeMods).Contains(zoneID)
                || getFilesInPath(Data.filepath_ModData_Steam, ".txt", true, true, "", excludeMods).Contains(zoneID);
        }

        /// <summary>
        /// Removes a zone from a save, so it is built again when next entered. deleteFogAndInfo
        /// also removes its fog and info images; forgetVisit also drops the game state's fog
        /// memory and last-visit time of the zone.
        /// </summary>
        public static void deleteSavedZoneData(string saveName, string zoneName, bool deleteFogAndInfo = false, bool forgetVisit = false)
        {
            string path = getSaveFolder(saveName, saveName == "current") + zoneName;
            deleteFile(path + ".txt");
            deleteFile(path + ".png");
            if (deleteFogAndInfo)
            {
                deleteFile(path + "_fog.png");
                deleteFile(path + "_info.png");
            }
            if (forgetVisit && Game1.currentGameState != null)
            {
                Game1.currentGameState.zoneFogOfWar.Remove(zoneName);
                Game1.currentGameState.zV_wT.Remove(zoneName);
            }
        }

        /// <summary>
        /// IDs of every zone in the zone data and in the game being played.
        /// </summary>
        public static List<string> getAllZoneIDs()
        {
            List<string> ids = getFilesInPath("Content/Data/ZoneData/", ".txt");
            foreach (string id in getFilesInPath(currentSaveFolder, ".txt"))
                if (id != gameStateFileName && id != savePreviewDataFileName && !ids.Contains(id))
                    ids.Add(id);
            return ids;
        }

        /// <summary>
        /// Loads a save: it is copied into the current game folder, its game state is read and the
        /// saved zone is entered where the player stood. Returns false if there is no such save.
        /// </summary>
        public static bool loadGame(string saveName, bool systemSave = false)
        {
            string folder = getSaveFolder(saveName, systemSave);
            if (!File.Exists(folder + gameStateFileName + ".txt"))
            {
                Game1.debug_error("No save called " + saveName + ".");
                return false;
            }

            bool wasLoadingNewSave = Game1.loading_newSave;
            Game1.loading_newSave = true;
            try
            {
                if (Path.GetFullPath(folder) != Path.GetFullPath(currentSaveFolder))
                    copyFolder(folder, currentSaveFolder, true);

                if (!loadTextFile(currentSaveFolder + gameStateFileName) || Game1.currentGameState == null)
                    return false;

                GameState gs = Game1.currentGameState;

                // Textures the game made and kept (GameState.addTextureToSave).
                foreach (string texID in gs.texturesToSave)
                    if (File.Exists(currentSaveFolder + texID + ".png"))
                        Game1.addTexture(texID, loadTexture2D(currentSaveFolder + texID + ".png"));

                TileCoord playerTC = TileCoord.NegativeOne;
                foreach (Actor a in gs.partyActors)
                    if (a.ID == gs.playerActorID)
                        playerTC = a.positionTC;

                ZoneManager.I.loadNewZone(gs.currentZoneName, playerTC);
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not load save " + saveName + ": " + e.Message);
                return false;
            }
            finally
            {
                Game1.loading_newSave = wasLoadingNewSave;
            }
            return true;
        }

        /// <summary>
        /// Saves the game being played: the current zone and the game state are written to the
        /// current game folder, which is then copied to the save with its preview data and image.
        /// With keepSaveName the game keeps its own save name (quick- and autosaves).
        /// </summary>
        public static bool saveGame(string saveName, bool systemSave = false, bool keepSaveName = false)
        {
            GameState gs = Game1.currentGameState;
            if (gs == null || string.IsNullOrEmpty(saveName))
                return false;

            try
            {
                createFolder(currentSaveFolder);
                if (ZoneManager.I.z != null)
                    ZoneManager.I.saveZone(ref ZoneManager.I.z, "current", true);

                string ownName = gs.saveName;
                gs.saveName = saveName;
                string state = gs.ToString();
                if (keepSaveName)
                    gs.saveName = ownName;
                writeFile(currentSaveFolder + gameStateFileName, state, true);

                string target = getSaveFolder(saveName, systemSave);
                if (Path.GetFullPath(target) != Path.GetFullPath(currentSaveFolder))
                    copyFolder(currentSaveFolder, target, true);

                writeFile(target + savePreviewDataFileName, gs.ToPreviewDataString(saveName), true);
                try
                {
                    Texture2D preview = makeSavePreviewImage();
                    if (preview != null)
                    {
                        writeTexture(target + savePreviewImageFileName, preview);
                        preview.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // The save is complete without its picture.
                    Game1.debug_error("No preview image for " + saveName + ": " + e.Message);
                }
                return true;
            }
            catch (Exception e)
            {
                Game1.debug_error("Could not save " + saveName + ": " + e.Message);
                return false;
            }
        }

        public static bool quicksave()
        {
            return saveGame("Quicksave 1", false, true);
        }

        /// <summary>
        /// Saves into the Autosave slot. The main menu's game is never autosaved.
        /// </summary>
        public static bool autosave(bool showMessage = true)
        {
            GameState gs = Game1.currentGameState;
            if (gs == null || gs.saveName == "mainMenu")
                return false;
            bool saved = saveGame("Autosave", false, true);
            if (saved && showMessage)
            {
                Actor player = ZoneManager.I.getPlayer(false, false);
                if (player != null)
                    UIManager.I.addDamageNumber(new DamageNumber("Autosaved!", player.position));
            }
            return saved;
        }

        /// <summary>
        /// A small picture of the last frame drawn without the interface.
        /// </summary>
        static Texture2D makeSavePreviewImage()
        {
            Texture2D screen = Game1.renderTargetScreenWithoutUI;
            if (screen == null || screen.IsDisposed)
                return null;
            const int width = 150, height = 100;
            Color[] source = new Color[screen.Width * screen.Height];
            screen.GetData(source);
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = source[(y * screen.Height / height) * screen.Width + (x * screen.Width / width)];
                    c.A = 255;
                    pixels[y * width + x] = c;
                }
            Texture2D preview = new Texture2D(Game1.graphics.GraphicsDevice, width, height);
            preview.SetData(pixels);
            return preview;
        }

        #endregion

        #region Mods

        /// <summary>
        /// Mod settings from mods.ini, by mod ID (local folder name or workshop ID).
        /// </summary>
        public static Dictionary<string, ModInfo> modInfos = new Dictionary<string, ModInfo>();
        /// <summary>
        /// Mod zones to merge into a zone when it is entered, by that zone's ID. A mod zone joins
        /// this list with "mergeInto=zoneID;" in its [Zone] block.
        /// </summary>
        public static Dictionary<string, List<string>> zoneMerges = new Dictionary<string, List<string>>();

        static bool loadingModData = false;

        static bool isZoneMergeFile(string fileName)
        {
            foreach (List<string> merges in zoneMerges.Values)
                if (merges.Contains(fileName))
                    return true;
            return false;
        }

        /// <summary>
        /// IDs of the mods switched off in the mod list.
        /// </summary>
        public static List<string> getExcludeMods()
        {
            List<string> exclude = new List<string>();
            foreach (ModInfo mI in modInfos.Values)
                if (!mI.enabled)
                    exclude.Add(mI.ID);
            return exclude;
        }

        /// <summary>
        /// Orders (ID, order) pairs by order; mods without an order (-1) go last.
        /// </summary>
        public static void sortAllModsByOrder(ref List<KeyValuePair<string, int>> keys_order)
        {
            keys_order = keys_order.OrderBy(kvp => kvp.Value < 0 ? int.MaxValue : kvp.Value).ToList();
        }

        /// <summary>
        /// The text of mods.ini: every mod's [ModInfo] block, in load order.
        /// </summary>
        public static string convertModInfosToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (ModInfo mI in modInfos.Values.OrderBy(m => m.order < 0 ? int.MaxValue : m.order))
            {
                sb.Append(mI.ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }

        public static bool doesModFolderExist(string modID)
        {
            if (string.IsNullOrEmpty(modID))
                return false;
            return (Data.filepath_ModData != null && Directory.Exists(Data.filepath_ModData + modID))
                || (Data.filepath_ModData_Steam != null && Directory.Exists(Data.filepath_ModData_Steam + "/" + modID));
        }

        /// <summary>
        /// Every mod folder (local, then workshop) as (ID, path), in load order.
        /// </summary>
        static List<KeyValuePair<string, string>> getModFolders()
        {
            List<KeyValuePair<string, string>> mods = new List<KeyValuePair<string, string>>();
            foreach (string folder in getFoldersInPath(Data.filepath_ModData))
                mods.Add(new KeyValuePair<string, string>(folder, Data.filepath_ModData + folder));
            foreach (string folder in getFoldersInPath(Data.filepath_ModData_Steam))
                mods.Add(new KeyValuePair<string, string>(folder, Data.filepath_ModData_Steam + "/" + folder));
            return mods.OrderBy(m => modInfos.ContainsKey(m.Key) && modInfos[m.Key].order >= 0 ? modInfos[m.Key].order : int.MaxValue).ToList();
        }

        /// <summary>
        /// Reads every enabled mod in load order: its images become textures, its sounds sounds,
        /// its text files data laid over the game's. Mod zones are not read here (they load when
        /// entered) but a zone that merges into another is listed in zoneMerges.
        /// </summary>
        public static void refreshModData()
        {
            zoneMerges.Clear();
            I.modsAddLocations = false;
            List<string> exclude = getExcludeMods();

            loadingModData = true;
            try
            {
                foreach (KeyValuePair<string, string> mod in getModFolders())
                {
                    if (exclude.Contains(mod.Key))
                        continue;

                    if (Game1.textures != null)
                        loadTexture2DsInFolder(mod.Value, ref Game1.textures, false, null);
                    if (SoundManager.I != null)
                        loadSoundsInFolder(mod.Value, ref SoundManager.I.sounds, false, null);

                    foreach (string file in getFilePathsInFolder(mod.Value, new string[] { ".txt" }, true, null))
                    {
                        string text = loadTextFileAsString(file);
                        List<KeyValuePair<string, Dictionary<string, string>>> blocks = parseBlocks(text);
                        if (blocks.Count > 0 && blocks[0].Key.Equals("Zone", StringComparison.OrdinalIgnoreCase))
                        {
                            Dictionary<string, string> zoneValues = blocks[0].Value;
                            if (zoneValues.ContainsKey("mergeInto") && zoneValues["mergeInto"] != "")
                            {
                                string into = zoneValues["mergeInto"];
                                if (!zoneMerges.ContainsKey(into))
                                    zoneMerges.Add(into, new List<string>());
                                string name = Path.GetFileNameWithoutExtension(file);
                                if (!zoneMerges[into].Contains(name))
                                    zoneMerges[into].Add(name);
                            }
                            continue;
                        }
                        readInTextFileData(text, true, file);
                        fileLoadTimes[file] = File.GetLastWriteTimeUtc(file);
                    }
                }
            }
            finally
            {
                loadingModData = false;
            }
        }

        /// <summary>
        /// Reads the game's own data again where it changed since it was read (all of it with
        /// reloadUnchanged). Returns whether anything was read again, so the caller can read the
        /// mods and the last data over it.
        /// </summary>
        public static bool refreshCoreData(bool definitions, bool textures = false, bool ai = false, bool misc = false, bool dialog = false, bool imageData = false, bool instances = false, bool sounds = false, bool reloadUnchanged = false)
        {
            bool changed = false;

            if (textures && Game1.textures != null)
            {
                if (loadTexture2DsInFolder("Content/Images/", ref Game1.textures, !reloadUnchanged, null) > 0)
                {
                    changed = true;
                    pixelCache.Clear();
                }
            }
            if (sounds && SoundManager.I != null)
                if (loadSoundsInFolder("Content/Sound/", ref SoundManager.I.sounds, !reloadUnchanged, null) > 0)
                    changed = true;

            if (definitions)
            {
                List<string> ignore = new List<string> { "items" };
                if (reloadUnchanged || textFolderChanged("Content/Data/SystemData/Definitions/", null))
                {
                    loadTextFilesInFolder("Content/Data/SystemData/Definitions/items/", null, true);
                    loadTextFilesInFolder("Content/Data/SystemData/Definitions/", ignore, true);
                    changed = true;
                }
            }
            if (ai && refreshTextFolder("Content/Data/SystemData/AI/", reloadUnchanged)) changed = true;
            if (misc && refreshTextFolder("Content/Data/SystemData/Misc/", reloadUnchanged)) changed = true;
            if (dialog && refreshTextFolder("Content/Data/SystemData/Dialog/", reloadUnchanged)) changed = true;
            if (imageData && refreshTextFolder("Content/Images/", reloadUnchanged)) changed = true;
            if (instances && refreshTextFolder("Content/Data/SystemData/Instances/", reloadUnchanged)) changed = true;

            return changed;
        }

        static bool refreshTextFolder(string folder, bool reloadUnchanged)
        {
            if (!reloadUnchanged && !textFolderChanged(folder, null))
                return false;
            loadTextFilesInFolder(folder, null, true);
            return true;
        }

        static bool textFolderChanged(string folder, List<string> excludeFolders)
        {
            foreach (string file in getFilePathsInFolder(folder, new string[] { ".txt" }, true, excludeFolders))
            {
                DateTime loadedAt;
                if (!fileLoadTimes.TryGetValue(file, out loadedAt) || loadedAt != File.GetLastWriteTimeUtc(file))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the installed workshop mods that are not listed yet. Without the workshop
        /// service (not running or not signed in) there are none.
        /// </summary>
        public static void addNewModListingsOfWorkshopMods(ref Dictionary<string, string> namesAndPaths)
        {
            if (!SteamAPI.IsSteamRunning())
                return;
            foreach (string folder in getFoldersInPath(Data.filepath_ModData_Steam))
            {
                string path = Data.filepath_ModData_Steam + "/" + folder;
                if (namesAndPaths.ContainsValue(path))
                    continue;
                string name = modInfos.ContainsKey(folder) ? modInfos[folder].name : folder;
                if (namesAndPaths.ContainsKey(name))
                    name = folder;
                if (namesAndPaths.ContainsKey(name))
                    continue;
                namesAndPaths.Add(name, path);
                InputManager.I.addNewModListing(name, path);
            }
        }

        #endregion
    }
}
