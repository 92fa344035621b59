/*
 * Builds the main menu as a transparent window the size of the screen, registers it with
 * UIManager, and fills it with a column of image buttons, two labels and a hidden grid of text
 * buttons for mod actions. Each button gets an action string and an id string; the closing lookup
 * in uiPartsDict uses "mainMenu_continue", the id given to the continue button. New game starts
 * disabled and is enabled only when a "newGame" save check passes. Continue is shown only when the
 * save-data path has at least one folder. The window itself is left invisible, so other code has
 * to show it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region "Setup"
        #region "Main Menu"
        private void setup_mainMenu()
        {
            // The window sits at the origin and is sized from Game1.screenRectangle at the moment
            // this runs; scaleToScreenSize is also set so it can follow later screen changes.
            this.mainMenu = new Window(Vector2.Zero, new Vector2(Game1.screenRectangle.Width, Game1.screenRectangle.Height), Color.Transparent, false, false, false);
            this.mainMenu.scaleToScreenSize = true;
            UIManager.I.addWindow(this.mainMenu);


            // mainMenuPos is a field rather than a local, so the column's anchor stays available
            // outside this method. With buttonPosMult of 60, button n is placed at y = 210 + n*60:
            // continue 210, new game 270, options 330, quit 390, mods 450.
            mainMenuPos = new Vector2(151, 210);
            float buttonPosMult = 60;

            Button continueButton = new Button("ui_continue", null, (mainMenuPos), new Vector2(258, 48), "openSaveMenu", "mainMenu_continue", -1,
                                                                        Color.White, false, "", "", "");
            continueButton.hoverTexture = "ui_continue_hover";
            continueButton.downColor = Color.Gold;
            continueButton.disabledColor = Color.Gray;
            // Continue is the only button whose value is "Autosave"; new game uses "newGame", and
            // options, mods and the text buttons use an empty string.
            continueButton.value = "Autosave";
            continueButton.actionFX = "sfx_quietThunk_low";
            continueButton.hoverFX = "sfx_ui_tk";
            continueButton.buttonCursorOffset_visual = new Vector2(0, 18);

            Button newGameButton = new Button("ui_newGame", null, (mainMenuPos+ new Vector2(0, 1 * buttonPosMult)), new Vector2(249, 48), "mainMenu_loadGame", "mainMenu_newGame", -1,
                                                                        Color.White, false, "", "", "");
            // New game is created disabled and is enabled only by the save check below, so the
            // button stays unusable when that check fails.
            newGameButton.disabled = true;
            newGameButton.hoverTexture = "ui_newGame_hover";
            newGameButton.downColor = Color.Gold;
            newGameButton.disabledColor = Color.Gray;
            newGameButton.value = "newGame";
            newGameButton.actionFX = "sfx_quietThunk_low";
            newGameButton.hoverFX = "sfx_ui_tk";
            newGameButton.buttonCursorOffset_visual = new Vector2(0, 18);

            // The first argument matches the button's value "newGame".
            if (DataManager.checkIfSaveExists("newGame", true))
                newGameButton.disabled = false;

            Button optionsButton = new Button("ui_options", null, (mainMenuPos + new Vector2(0, 2 * buttonPosMult)), new Vector2(219, 48), "openOptions", "mainMenu_options", -1,
                                                                        Color.White, false, "", "", "");
            optionsButton.hoverTexture = "ui_options_hover";
            optionsButton.downColor = Color.Gold;
            optionsButton.disabledColor = Color.Gray;
            optionsButton.value = "";
            optionsButton.actionFX = "sfx_quietThunk_low";
            optionsButton.hoverFX = "sfx_ui_tk";
            optionsButton.buttonCursorOffset_visual = new Vector2(0, 18);

            // Quit leaves value at whatever Button sets by default, unlike the other image
            // buttons, which set it explicitly.
            Button quitButton = new Button("ui_quit", null, (mainMenuPos + new Vector2(0, 3 * buttonPosMult)), new Vector2(123,48), "mainMenu_quitGame", "mainMenu_quit", -1,
                                                                        Color.White, false, "", "", "");
            quitButton.hoverTexture = "ui_quit_hover";
            quitButton.downColor = Color.Gold;
            quitButton.disabledColor = Color.Gray;
            quitButton.actionFX = "sfx_quietThunk_low";
            quitButton.hoverFX = "sfx_ui_tk";
            quitButton.buttonCursorOffset_visual = new Vector2(0, 18);

            this.mainMenu.addUIPart(continueButton);
            this.mainMenu.addUIPart(newGameButton);
            this.mainMenu.addUIPart(optionsButton);
            this.mainMenu.addUIPart(quitButton);

            this.mainMenu.addUIPart(new UIPart(new Vector2(5, 0), "v1.1", "smallStats", Color.Gray, null as Color?, "version"));
            this.mainMenu.addUIPart(new UIPart(new Vector2(405, 0), "Copyright 2024 Jordan Vale", "smallStats", Color.Gray, null as Color?, "copyright"));

            // Hiding the window here does not stop later parts from being added; the mods button
            // and the text buttons below go into the same hidden window.
            this.mainMenu.visible = false;

            // Mods is the fifth row (4 * 60), so it lands at y=450 below quit.
            Button modsMenuButton = new Button("ui_mods", null, (mainMenuPos + new Vector2(0, 4 * buttonPosMult)), new Vector2(132, 48), "mainMenu_mods", "mainMenu_mods", -1,
                                                                        Color.White, false, "", "", "");
            modsMenuButton.hoverTexture = "ui_mods_hover";
            modsMenuButton.downColor = Color.Gold;
            modsMenuButton.disabledColor = Color.Gray;
            modsMenuButton.value = "";
            modsMenuButton.actionFX = "sfx_quietThunk_low"; 
            modsMenuButton.hoverFX = "sfx_ui_tk";
            modsMenuButton.buttonCursorOffset_visual = new Vector2(0, 18);
            this.mainMenu.addUIPart(modsMenuButton);


            // These text buttons use the other Button constructor: a label drawn in the
            // "flagstaff2" font plus colors, instead of a texture name and size. They form two
            // columns that start hidden. The left column is at x=251 and holds Browse, Local Mods
            // and Create at y=478, 510 and 542. The right column is at x=401 and holds Help,
            // Upload New, Edit Content and Edit Tags at y=446, 478, 510 and 542. The steps are 32
            // pixels apart.
            Button browse = new Button((mainMenuPos + new Vector2(100, (5 * buttonPosMult) - 32)), "Browse", "flagstaff2", Color.White, "mainMenu_mods_browse", "mainMenu_mods_browse", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            browse.value = "";
            // Both color and upColor are set to black after construction, overriding the white
            // passed to the constructor.
            browse.color = Color.Black;
            browse.upColor = Color.Black;
            browse.visible = false;
            this.mainMenu.addUIPart(browse);

            Button local = new Button((mainMenuPos + new Vector2(100, (5 * buttonPosMult))), "Local Mods", "flagstaff2", Color.White, "mainMenu_mods_local", "mainMenu_mods_local", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            local.value = "";
            local.color = Color.Black;
            local.upColor = Color.Black;
            local.visible = false;
            this.mainMenu.addUIPart(local);

            Button create = new Button((mainMenuPos + new Vector2(100, (5 * buttonPosMult) + 32)), "Create", "flagstaff2", Color.White, "mainMenu_mods_create", "mainMenu_mods_create", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            create.value = "";
            create.color = Color.Black;
            create.upColor = Color.Black;
            create.visible = false;
            this.mainMenu.addUIPart(create);


            // Help starts 64 above the mods row, one step higher than the top of the left column.
            // This makes the right column four buttons tall.
            Button help = new Button((mainMenuPos + new Vector2(250, (5 * buttonPosMult) - 64)), "Help", "flagstaff2", Color.White, "mainMenu_mods_help", "mainMenu_mods_help", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            help.value = "";
            help.color = Color.Black;
            help.upColor = Color.Black;
            help.visible = false;
            this.mainMenu.addUIPart(help);

            Button upload = new Button((mainMenuPos + new Vector2(250, (5 * buttonPosMult) - 32)), "Upload New", "flagstaff2", Color.White, "mainMenu_mods_upload", "mainMenu_mods_upload", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            upload.value = "";
            upload.color = Color.Black;
            upload.upColor = Color.Black;
            upload.visible = false;
            this.mainMenu.addUIPart(upload);

            Button editContents = new Button((mainMenuPos + new Vector2(250, (5 * buttonPosMult))), "Edit Content", "flagstaff2", Color.White, "mainMenu_mods_editContent", "mainMenu_mods_editContent", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            editContents.value = "";
            editContents.color = Color.Black;
            editContents.upColor = Color.Black;
            editContents.visible = false;
            this.mainMenu.addUIPart(editContents);

            Button editTags = new Button((mainMenuPos + new Vector2(250, (5 * buttonPosMult) + 32)), "Edit Tags", "flagstaff2", Color.White, "mainMenu_mods_editTags", "mainMenu_mods_editTags", -1,
                                                            false, Color.Gold, Color.Red, Color.Gray, "", "", "");
            editTags.value = "";
            editTags.color = Color.Black;
            editTags.upColor = Color.Black;
            editTags.visible = false;
            this.mainMenu.addUIPart(editTags);

            // Only the number of folders returned for the save-data path is used; the null second
            // argument is passed through unchanged.
            int foldersInSaveData = DataManager.getFoldersInPath(Data.filepath_SaveData, null).Count;

            // With zero folders, continue is hidden; one or more folders makes it visible. The
            // lookup uses the id string rather than the local variable, so it depends on that id
            // matching the one given to continueButton.
            if (foldersInSaveData == 0)
                mainMenu.uiPartsDict["mainMenu_continue"].visible = false;
            else
                mainMenu.uiPartsDict["mainMenu_continue"].visible = true;
        }
        #endregion
        #endregion

    }
}
