/*
 * Drives the save list's UI inputs and checks what a save restores, how a save with spaces in its
 * name is stored, how a save missing its preview file is listed, how loading a missing save leaves
 * the game, and how the main menu's Continue list loads a save. The helpers open the list and wait
 * for its refresh timers, save into the first empty slot, and load by name, waiting until the game
 * is back in travel mode. Every test starts with NewGame on the shared fixture and works through
 * Game1.currentGameState and the save folder on disk.
 */
using System.IO;
using System.Linq;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Being in the "game" xUnit collection keeps these tests from running in parallel with other
    /// classes that drive the same game instance.
    /// </summary>
    [Collection("game")]
    public class SaveTests
    {
        readonly GameFixture game;
        public SaveTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// The grid is read again on every use, so the checks see the slots as the latest refresh
        /// left them.
        /// </summary>
        UIGrid Grid => GameFixture.Field<UIGrid>(InputManager.I, "saveSelectGrid");

        /// <summary>The escape menu's "save" button: the save list opens and fills its slots.</summary>
        void OpenSaveMenu()
        {
            InputManager.I.changeMode(InputManager.gameMode.menu);
            InputManager.I.handleUIPartInput("openSaveMenu_lm", "openSaveMenu", -1, "openSaveMenu");
            // The list counts as filled only once both the refresh timer and the new-slot timer
            // have ended, with a limit of 1200.
            Assert.True(game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh") && !UIManager.I.doesTimerExist("addNewSaveSlot"), 1200));
        }

        void CloseSaveMenuAndResume()
        {
            InputManager.I.handleUIPartInput("closeSaveMenu_lm", "closeSaveMenu", -1, "closeSaveMenu");
            InputManager.I.handleUIPartInput("resumeGame_lm", "resumeGame", -1, "resumeGame");
            // Two frames let the close and resume inputs take effect before the test changes game
            // state again.
            game.Frames(2);
        }

        /// <summary>Saves into the save list's empty slot with the slot's save button; returns the save's name.</summary>
        string SaveInEmptySlot()
        {
            OpenSaveMenu();
            // An empty slot shows a save button but no load button; First throws if no slot is in
            // that state.
            UIGroup slot = Grid.uiParts.OfType<UIGroup>().First(g => g.uiPartsDict["saveButton"].visible && !g.uiPartsDict["loadButton"].visible);
            InputManager.I.handleUIPartInput("saveButton_lm", "saveButton", -1, slot.name);
            // The result of this wait is not asserted, so a slow save shows up later as a missing
            // save or as a wrong value after loading.
            game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh"), 1200);
            return slot.name;
        }

        void Load(string saveName)
        {
            OpenSaveMenu();
            InputManager.I.handleUIPartInput("loadButton_lm", "loadButton", -1, saveName);
            game.Frames(1);
            // Loading is finished once loading is off and the game is back in play and in travel
            // mode.
            Assert.True(game.Until(() => !InputManager.I.loading && Game1.currentGameMode == Game1.GameMode.Game
                && InputManager.I.currentMode == InputManager.gameMode.travel, 600));
        }

        [Fact]
        public void SavingFromTheSaveMenuAndLoadingBringsTheSavedGameBack()
        {
            game.NewGame();
            GameState gs = Game1.currentGameState;
            Actor player = ZoneManager.I.getPlayer();
            // One tile east of the start, so a restored position differs from the position a new
            // game gives.
            TileCoord savedTC = player.positionTC + new TileCoord(1, 0);
            ZoneManager.I.repositionActor(player, savedTC, false);
            gs.money = 4321;
            gs.setGlobalVar("saveTestVar", 7);
            player.inventory.addItem(new Item("potion", 3));
            int potions = player.inventory.numOfItem("potion");
            int partySize = gs.partyActors.Count;
            gs.tryLearnNewJournalEntry("creature_bandit", false, false);

            string name = SaveInEmptySlot();
            Assert.True(DataManager.checkIfSaveExists(name));
            // Saves must land under XDG_DATA_HOME; if that variable is unset, the expected prefix
            // is "/nowhere", so this check fails.
            Assert.StartsWith(System.Environment.GetEnvironmentVariable("XDG_DATA_HOME") ?? "/nowhere", Path.GetFullPath(Data.filepath_SaveData));
            CloseSaveMenuAndResume();

            // Every value saved above is changed here, so each assertion after the load can only
            // pass if the load restored it.
            gs.money = 5;
            gs.setGlobalVar("saveTestVar", 99);
            ZoneManager.I.repositionActor(player, savedTC + new TileCoord(0, 1), false);
            player.inventory.addItem(new Item("potion", 5));
            gs.kj.Remove("creature_bandit");

            Load(name);
            // The state is read again after the load, so the checks look at whatever
            // Game1.currentGameState holds now and not at the object changed above.
            gs = Game1.currentGameState;
            Assert.Equal("zTown1", ZoneManager.I.z.ID);
            Assert.Equal(4321, gs.money);
            Assert.Equal(7, gs.getGlobalVar("saveTestVar"));
            Assert.Equal(savedTC, ZoneManager.I.getPlayer().positionTC);
            Assert.Equal(potions, ZoneManager.I.getPlayer().inventory.numOfItem("potion"));
            Assert.Contains("creature_bandit", gs.kj);
            Assert.Equal(partySize, gs.partyActors.Count);
            Assert.NotNull(FleetManager.I.getPlayerFleet());
            Assert.Equal(name, gs.saveName);
        }

        [Fact]
        public void ASaveNameWithSpacesIsSavedAndLoadedUnderThatName()
        {
            game.NewGame();
            // Six hex characters from a new GUID keep the name different from earlier runs' saves
            // in the same folder.
            string name = "my save " + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            Game1.currentGameState.money = 1357;
            OpenSaveMenu();
            UIGroup slot = Grid.uiParts.OfType<UIGroup>().First(g => !g.uiPartsDict["loadButton"].visible);
            // The slot's name field, typed into and entered.
            InputManager.I.handleUIPartInput("textInput_saveName_entered", slot.name, -1, name);
            Assert.True(game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh"), 1200));
            Assert.True(Grid.uiPartsDict.ContainsKey(name));
            // The slot is now addressed by the typed name, which the grid used as its key after
            // the refresh.
            InputManager.I.handleUIPartInput("saveButton_lm", "saveButton", -1, name);
            game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh"), 1200);
            // The name, spaces included, is used as is for the folder under the save path.
            Assert.True(File.Exists(Data.filepath_SaveData + name + "/gameState.txt"));
            // The list shows it as a save that can be loaded.
            Assert.True(((UIGroup)Grid.uiPartsDict[name]).uiPartsDict["loadButton"].visible);
            CloseSaveMenuAndResume();

            Game1.currentGameState.money = 1;
            Load(name);
            Assert.Equal(name, Game1.currentGameState.saveName);
            Assert.Equal(1357, Game1.currentGameState.money);
        }

        [Fact]
        public void ASaveWithoutPreviewDataIsStillListedToLoad()
        {
            game.NewGame();
            string name = SaveInEmptySlot();
            CloseSaveMenuAndResume();
            // Only the preview file is removed; the save's other files stay in place.
            File.Delete(Data.filepath_SaveData + name + "/savePreviewData.txt");

            OpenSaveMenu();
            Assert.True(Grid.uiPartsDict.ContainsKey(name));
            Assert.True(((UIGroup)Grid.uiPartsDict[name]).uiPartsDict["loadButton"].visible);
            CloseSaveMenuAndResume();
        }

        [Fact]
        public void LoadingASaveThatDoesNotExistLeavesTheGameInProgress()
        {
            game.NewGame();
            Game1.currentGameState.money = 777;
            // The current save folder's game state is recorded so the check below can show that a
            // failed load wrote nothing there.
            string current = File.ReadAllText(DataManager.currentSaveFolder + "gameState.txt");
            Assert.False(DataManager.checkIfSaveExists("no such save"));

            // Load still waits for travel mode, which the game stays in if nothing is loaded.
            Load("no such save");
            Assert.Equal(777, Game1.currentGameState.money);
            Assert.Equal("zTown1", ZoneManager.I.z.ID);
            Assert.Equal(current, File.ReadAllText(DataManager.currentSaveFolder + "gameState.txt"));
        }

        [Fact]
        public void ContinueOnTheMainMenuListsTheSavesAndLoadsOne()
        {
            game.NewGame();
            Game1.currentGameState.money = 2468;
            string name = SaveInEmptySlot();
            CloseSaveMenuAndResume();

            InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu", -1, "");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu && !InputManager.I.loading, 600));
            Assert.True(InputManager.I.getMainMenuVisible());
            // Continue: the list of saves, each to load, and no slot to save into.
            InputManager.I.handleUIPartInput("openSaveMenu_lm", "mainMenu_continue", -1, "Autosave");
            Assert.True(game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh"), 1200));
            Assert.All(Grid.uiParts.OfType<UIGroup>(), g => Assert.False(g.uiPartsDict["saveButton"].visible));
            UIGroup slot = (UIGroup)Grid.uiPartsDict[name];
            Assert.True(slot.uiPartsDict["loadButton"].visible);
            Assert.Equal("$2468", slot.uiPartsDict["money"].text); // from the save's preview data

            // The load is sent straight to the grid, because Load would first try to open the
            // in-game save menu.
            InputManager.I.handleUIPartInput("loadButton_lm", "loadButton", -1, name);
            game.Frames(1);
            Assert.True(game.Until(() => !InputManager.I.loading && Game1.currentGameMode == Game1.GameMode.Game
                && InputManager.I.currentMode == InputManager.gameMode.travel, 600));
            Assert.Equal(2468, Game1.currentGameState.money);
            Assert.Equal(name, Game1.currentGameState.saveName);
        }
    }
}
