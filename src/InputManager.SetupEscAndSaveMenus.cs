/*
 * Builds the pause-menu UI and its save/load sub-window, registering each window with UIManager.I
 * and leaving it hidden. setup_escMenuWindow makes a centered stone window of labelled buttons. It
 * also makes a translucent background window that holds four info panels, whose text is markup
 * strings that UIDynamicText.assignText receives here and evaluates later against game state.
 * setup_saveMenuWindow makes a separate window with a scrollable save-entry grid, a vertical
 * slider bound to that grid, and close, folder and arrow buttons. Parts are found again through
 * uiPartsDict under the name given to their constructor. The methods fill the escMenuWindow,
 * escMenuBGWindow, saveMenuWindow and saveSelectGrid fields for the rest of the class.
 */
using Microsoft.Xna.Framework;

namespace Tactics
{
    public sealed partial class InputManager
    {
        # region "Functions: Windows"
        /// <summary>
        /// Creates the pause window and its background window in one pass. Each button is added and
        /// then fetched straight back from uiPartsDict by its name, so that name string must match
        /// the one given to the constructor, or the lookup throws KeyNotFoundException.
        /// </summary>
        void setup_escMenuWindow()
        {
            // Create Pause Menu Window
            Vector2 ws = new Vector2(134.0f, 162.0f);
            // The window is 134 by 162 pixels. Its zero position does not decide where it appears,
            // because alignCenterX and alignCenterY are switched on just below.
            escMenuWindow = new Tactics.UI.Window(
                new Vector2(0.0f, 0.0f),
                ws,
                Globals.UI_windowColor_escMenu,
                Color.White,
                2,
                false, // No Title Bar
                false // isTooltip
                );
            escMenuWindow.name = "escMenu";
            Tactics.UI.UIManager.I.addWindow(escMenuWindow);
            escMenuWindow.alignCenterX = true;
            escMenuWindow.alignCenterY = true;
            escMenuWindow.draggableX = false;
            // Starts hidden; nothing in this method makes it visible.
            escMenuWindow.visible = false;

            // Border/Fill Style
            escMenuWindow.borderSetTexture = "ui_stoneBorder";
            // The stone fill texture is drawn at twice its scale, matching the stone-styled quest
            // panel built further down.
            escMenuWindow.backgroundTexture = "ui_stoneFill";
            escMenuWindow.backgroundScale = 2.0f;

            // Close Button
            //  + Button
            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    "ui_closeWindow_med",
                    null,
                    new Vector2( ws.X - 18.0f, 0.0f ),
                    null,
                    "resumeGame",
                    "resumeGame"
                )
            );
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["resumeGame"]).hoverColor = Color.Gold;
            
            // Quit Menu Buttons
            string dfFont = "flagstaff2";

            // Menu buttons start 8 pixels in from the window's top-left corner and are stacked one
            // every 32 pixels, so the rows land at y = 8, 40, 72 and so on.
            float default_escMenu_menu_x = 8.0f;
            float default_escMenu_menu_y = 8.0f;
            // Each button's height is later set to this value minus 2, which is 30, so
            // neighbouring buttons are separated by a 2-pixel gap.
            float button_deltaY = 32.0f;

            // All menu labels are black with a dark stone drop shadow shifted 2 pixels right and
            // down. The same four-line styling block is repeated after every button.
            Color colorOf_buttonText = Color.Black;
            Color colorOf_buttonTextDropShadow = Globals.UI_stoneDark;

            // Save/Load is the first row at (8, 8). Gold, Orange and Gray are passed the same way
            // to every menu button, so they must be changed in all five calls to keep the menu
            // consistent.
            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    new Vector2(default_escMenu_menu_x, default_escMenu_menu_y),
                    "Save/Load",
                    dfFont,
                    colorOf_buttonText,
                    "openSaveMenu",
                    "openSaveMenu",
                    -1,
                    false,
                    Color.Gold,
                    Color.Orange,
                    Color.Gray,
                    "", "", ""
                ));
            // Setting size.Y after construction replaces whatever height the constructor gave the
            // button, so the row pitch stays at 32 pixels.
            escMenuWindow.uiPartsDict["openSaveMenu"].size.Y = button_deltaY - 2.0f;
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["openSaveMenu"]).upColor = colorOf_buttonText;
            escMenuWindow.uiPartsDict["openSaveMenu"].textDropShadow = true;
            escMenuWindow.uiPartsDict["openSaveMenu"].textDropShadowColor = colorOf_buttonTextDropShadow;
            escMenuWindow.uiPartsDict["openSaveMenu"].textDropShadowOffset = new Vector2( 2.0f, 2.0f );
            
            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    new Vector2(default_escMenu_menu_x, default_escMenu_menu_y + button_deltaY),
                    "Options",
                    dfFont,
                    colorOf_buttonText,
                    "openOptions",
                    "openOptions",
                    -1,
                    false,
                    Color.Gold,
                    Color.Orange,
                    Color.Gray,
                    "", "", ""
                ));
            // Options is the second row at y = 8 + 32 = 40 and gets the same 30-pixel height and
            // shadow styling.
            escMenuWindow.uiPartsDict["openOptions"].size.Y = button_deltaY - 2.0f;
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["openOptions"]).upColor = colorOf_buttonText;
            escMenuWindow.uiPartsDict["openOptions"].textDropShadow = true;
            escMenuWindow.uiPartsDict["openOptions"].textDropShadowColor = colorOf_buttonTextDropShadow;
            escMenuWindow.uiPartsDict["openOptions"].textDropShadowOffset = new Vector2(2.0f, 2.0f);

            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    new Vector2(default_escMenu_menu_x, default_escMenu_menu_y + 2.0f*button_deltaY ),
                    "Abandon Run",
                    dfFont,
                    colorOf_buttonText,
                    "abortMission",
                    "abortMission",
                    -1,
                    false,
                    Color.Gold,
                    Color.Orange,
                    Color.Gray,
                    "", "", ""
                ));
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["abortMission"]).upColor = colorOf_buttonText;
            // Abandon Run sits in the third row at y = 8 + 2 × 32 = 72.
            escMenuWindow.uiPartsDict["abortMission"].size.Y = button_deltaY - 2.0f;
            escMenuWindow.uiPartsDict["abortMission"].textDropShadow = true;
            escMenuWindow.uiPartsDict["abortMission"].textDropShadowColor = colorOf_buttonTextDropShadow;
            escMenuWindow.uiPartsDict["abortMission"].textDropShadowOffset = new Vector2(2.0f, 2.0f);
            // The button is hidden, but its slot is not reclaimed, because the rows after it still
            // use 3× and 4× the spacing.
            escMenuWindow.uiPartsDict["abortMission"].visible = false;
            
            // Lowering the base y by 10 affects only the two buttons added after this line. Main
            // Menu ends up at y = -2 + 3 × 32 = 94 and Quit Game at y = -2 + 4 × 32 = 126.
            default_escMenu_menu_y -= 10.0f;
            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    new Vector2(default_escMenu_menu_x - 2.0f, default_escMenu_menu_y + 3.0f * button_deltaY),
                    "Main Menu",
                    dfFont,
                    colorOf_buttonText,
                    "quitToMainMenu",
                    "quitToMainMenu",
                    -1,
                    false,
                    Color.Gold,
                    Color.Orange,
                    Color.Gray,
                    "", "", ""
                ));
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["quitToMainMenu"]).upColor = colorOf_buttonText;
            // Main Menu is also placed 2 pixels further left (x = 6) than the other rows.
            escMenuWindow.uiPartsDict["quitToMainMenu"].size.Y = button_deltaY - 2.0f;
            escMenuWindow.uiPartsDict["quitToMainMenu"].textDropShadow = true;
            escMenuWindow.uiPartsDict["quitToMainMenu"].textDropShadowColor = colorOf_buttonTextDropShadow;
            escMenuWindow.uiPartsDict["quitToMainMenu"].textDropShadowOffset = new Vector2(2.0f, 2.0f);

            escMenuWindow.addUIPart(
                new Tactics.UI.Button(
                    new Vector2(default_escMenu_menu_x, default_escMenu_menu_y + 4.0f * button_deltaY),
                    "Quit Game",
                    dfFont,
                    colorOf_buttonText,
                    "quitGame",
                    "quitGame",
                    -1,
                    false,
                    Color.Gold,
                    Color.Orange,
                    Color.Gray,
                    "", "", ""
                ));
            ((Tactics.UI.Button)escMenuWindow.uiPartsDict["quitGame"]).upColor = colorOf_buttonText;
            // Quit Game spans y 126 to 156, which stays inside the 162-pixel window height.
            escMenuWindow.uiPartsDict["quitGame"].size.Y = button_deltaY - 2.0f;
            escMenuWindow.uiPartsDict["quitGame"].textDropShadow = true;
            escMenuWindow.uiPartsDict["quitGame"].textDropShadowColor = colorOf_buttonTextDropShadow;
            escMenuWindow.uiPartsDict["quitGame"].textDropShadowOffset = new Vector2(2.0f, 2.0f);
            
            // -------------------- BG WINDOW

            // Create Escape Pause Background-Splat When Paused
            escMenuBGWindow = new Tactics.UI.Window(
                Vector2.Zero,
                Vector2.Zero,
                new Color(0.0f, 0.0f, 0.0f, 0.25f),
                false, // no border
                false, // no title bar
                false // isTooltip
                );
            escMenuBGWindow.name = "escMenuBG";
            Tactics.UI.UIManager.I.addWindow(escMenuBGWindow);
            // Hidden like the pause window; the four info groups built below are added to this
            // window, not to the button window.
            escMenuBGWindow.visible = false;


            // -------- INFO PANELS -------- 

            // Left Position: Info + Score
            Tactics.UI.UIGroup info_left = new Tactics.UI.UIGroup(
                new Vector2( 0.0f, 80.0f ),
                new Vector2(160.0f, 400.0f),
                "leftInfoPanel",
                Globals.UI_parchmentLight,
                Color.White,
                2,
                "pixel"
                );

            //  ~ Border/Fill Style
            info_left.borderSetTexture = "ui_parchmentBorder";
            // The parchment panels get a 2-pixel outline in addition to their border texture set.
            info_left.outlineThickness = 2;
            info_left.backgroundTexture = "ui_parchmentFill";
            // The parchment fill is drawn at twice its scale, as with the other textured windows
            // here.
            info_left.backgroundScale = 2.0f;

            //  ~ Title
            float f_deltaY = 34.0f;
            // The "Fame" title is static text; only the rows below change with game state.
            info_left.addUIPart( new Tactics.UI.UIPart(
                new Vector2( 40.0f, 14.0f ),
                "Fame",
                "bigDPComic",
                Globals.UI_parchmentDarkest,
                null,
                ""
            ) );

            //  ~ Text
            info_left.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY),
                    "f1",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f1"]).upColor_text = Globals.UI_parchmentDarkest;
            // The fame rows sit at y = 20 + 34·n, giving 54, 88, 122 and 156 for n = 1 to 4,
            // inside the 400-pixel panel.
            info_left.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY*2.0f),
                    "f2",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f2"]).upColor_text = Globals.UI_parchmentDarkest;
            info_left.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY * 3.0f),
                    "f3",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f3"]).upColor_text = Globals.UI_parchmentDarkest;
            // The fourth row is given a 40-pixel-tall box where the others get 30, though it is
            // hidden below.
            info_left.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY * 4.0f),
                    "f4",
                    "bigDPComic",
                    new Vector2(180.0f, 40.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f4"]).upColor_text = Globals.UI_parchmentDarkest;

            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f1"]).assignText("<iconBig=fame_explore><math=g:fame_explore>", 0.0f, "", 1, 1.0f,"");
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f2"]).assignText("<iconBig=fame_trade><math=g:fame_trade>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f3"]).assignText("<iconBig=fame_combat><math=g:fame_combat>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["f4"]).assignText("<iconBig=fame_piracy><math=g:fame_piracy>", 0.0f, "", 1, 1.0f, "");

            // Tooltips are attached per row, so hovering an icon-and-number line names which fame
            // value it shows.
            info_left.uiPartsDict["f1"].tooltip = "Exploration Fame";
            info_left.uiPartsDict["f2"].tooltip = "Trade Fame";
            info_left.uiPartsDict["f3"].tooltip = "Combat Fame";
            info_left.uiPartsDict["f4"].tooltip = "Piracy";
            // The piracy row still receives its markup above but is hidden, leaving a blank slot
            // between f3 and the escort line at y = 20 + 7 × 34 = 258.
            info_left.uiPartsDict["f4"].visible = false;

            // Escort Parent NPC
            info_left.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY * 7.0f),
                    "escort",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["escort"]).upColor_text = Globals.UI_parchmentDarkest;
            ((Tactics.UI.UIDynamicText)info_left.uiPartsDict["escort"]).assignText("<textIf=Escort=gTimeSinceLessThan:playerEscort:721><n><escortInfo=><escortTime=>", 0.0f, "", 1, 1.0f, "" );

            // Right Position: Info + Score
            Tactics.UI.UIGroup info_right = new Tactics.UI.UIGroup(
                new Vector2(0.0f, 80.0f),
                new Vector2(160.0f, 400.0f),
                "rightInfoPanel",
                Globals.UI_parchmentLight,
                Color.White,
                2,
                "pixel"
                );

            //  ~ Border/Fill Style
            info_right.borderSetTexture = "ui_parchmentBorder";
            // The right panel copies the left panel's size, colors and parchment styling exactly.
            info_right.outlineThickness = 2;
            info_right.backgroundTexture = "ui_parchmentFill";
            // Both side panels are constructed at (0, 80); nothing in this method moves them
            // apart.
            info_right.backgroundScale = 2.0f;

            //  ~ Title: Factions
            float f_deltaY_r = 34.0f;
            // The "Factions" title starts 10 pixels further left than "Fame" (x = 30 versus 40).
            info_right.addUIPart( new Tactics.UI.UIPart(
                new Vector2( 30.0f, 14.0f ),
                "Factions",
                "bigDPComic",
                Globals.UI_parchmentDarkest,
                null,
                ""
            ) );
            
            //  ~ Text
            info_right.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY_r),
                    "f1",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f1"]).upColor_text = Globals.UI_parchmentDarkest;
            // Faction rows use the same 34-pixel pitch through f_deltaY_r, so the two panels' rows
            // line up at y = 54, 88, 122 and 156.
            info_right.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY_r*2.0f),
                    "f2",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f2"]).upColor_text = Globals.UI_parchmentDarkest;
            // The rows differ only in their key and multiplier; the key must match the one used in
            // the assignText and tooltip calls below.
            info_right.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY_r * 3.0f),
                    "f3",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f3"]).upColor_text = Globals.UI_parchmentDarkest;
            // Row f4 is built in full and then hidden at the end of this block.
            info_right.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(20.0f, 20.0f + f_deltaY_r * 4.0f),
                    "f4",
                    "bigDPComic",
                    new Vector2(180.0f, 30.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f4"]).upColor_text = Globals.UI_parchmentDarkest;

            // Rank
            info_right.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(12.0f, 20.0f + f_deltaY_r * 7.0f),
                    "frank",
                    "bigDPComic",
                    new Vector2(150.0f, 60.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["frank"]).upColor_text = Globals.UI_parchmentDarkest;

            // Each faction row's markup begins with two conditional background tags, built by
            // concatenating two string literals. The four strings differ only in the faction key.
            // They are prepended to the icon, current-favor and max-favor markup, which uses setX
            // to put the slash at a fixed x of 84.
            string faction_seartial_striked = "<bgIf=ui_questItemMarker=gIs:playerFaction,seartial + g:royalSummons - 1>" +
                "<bgIf=escMenu_highlightFaction=gIs:playerFaction,seartial>";
            string faction_jasce_striked = "<bgIf=ui_questItemMarker=gIs:playerFaction,jasce + g:royalSummons - 1>" +
                "<bgIf=escMenu_highlightFaction=gIs:playerFaction,jasce>";
            string faction_rumane_striked = "<bgIf=ui_questItemMarker=gIs:playerFaction,rumane + g:royalSummons - 1>" +
                "<bgIf=escMenu_highlightFaction=gIs:playerFaction,rumane>";
            string faction_lask_striked = "<bgIf=ui_questItemMarker=gIs:playerFaction,lask + g:royalSummons - 1>" +
                "<bgIf=escMenu_highlightFaction=gIs:playerFaction,lask>";
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f1"]).assignText(faction_seartial_striked+"<iconBig=factionIcon_seartial><math=g:favor_seartial><setX=84>/<math=maxFavor:seartial>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f2"]).assignText(faction_jasce_striked + "<iconBig=factionIcon_jasce><math=g:favor_jasce><setX=84>/<math=maxFavor:jasce>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f3"]).assignText(faction_rumane_striked+"<iconBig=factionIcon_rumane><math=g:favor_rumane><setX=84>/<math=maxFavor:rumane>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["f4"]).assignText(faction_lask_striked + "<iconBig=factionIcon_lask><math=g:favor_lask><setX=84>/<math=maxFavor:lask>", 0.0f, "", 1, 1.0f, "");
            ((Tactics.UI.UIDynamicText)info_right.uiPartsDict["frank"]).assignText( 
                "<adjX=12><textIf=Rank=g:playerRank><prankIcon><n=><color=Black><prank=>", 0.0f, "", 1, 1.0f, "" );

            // Tooltip names follow the same f1 to f4 order as the faction strings: seartial,
            // jasce, rumane, lask.
            info_right.uiPartsDict["f1"].tooltip = "Seartial Favor";
            info_right.uiPartsDict["f2"].tooltip = "Jasce Favor";
            info_right.uiPartsDict["f3"].tooltip = "Rumane Favor";
            info_right.uiPartsDict["f4"].tooltip = "Lask Favor";
            info_right.uiPartsDict["frank"].tooltip = "Royal Rank";
            // The Lask row is hidden, like the piracy row in the left panel. The rank block still
            // stays at row 7 (y = 258).
            info_right.uiPartsDict["f4"].visible = false;
            
            // Bottom Position: Location From, Travel Time
            int isMulti = 1;
            float unitH = 24.0f;
            // The port text is placed 6 pixels above the panel's top edge.
            float h_modify = -6.0f;
            Tactics.UI.UIGroup info_bottom = new Tactics.UI.UIGroup(
                new Vector2(0.0f, isMulti * unitH),
                new Vector2(400.0f, isMulti * unitH),
                "bottomInfoPanel",
                Globals.UI_stoneLight,
                Color.White,
                2,
                "pixel"
                );

            //  ~ Border Style
            info_bottom.borderSetTexture = "ui_tbgBorder";
            // The bottom panel has a border texture and a sourceRect but no background texture or
            // scale, unlike the other three panels.
            info_bottom.sourceRect = new Rectangle( 0, 0, 1, 1 );
            info_bottom.outlineThickness = 2;

            // The text box starts 28 pixels in and is 400 − 2 × 28 = 344 wide, leaving equal
            // margins. Its 70-pixel height is larger than the 24-pixel panel. Unlike the other
            // text parts, its assignText call passes 0.5 instead of 1.0 for the fifth argument.
            info_bottom.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(28.0f, h_modify),
                    "portInfo",
                    "thickIconsRevise2",
                    new Vector2(400.0f-(28.0f*2.0f), 70.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_bottom.uiPartsDict["portInfo"]).assignText("<locName_center=><n=><locFaction_center=>", 0.0f, "", 1, 0.5f, "");

            // Top Position: Quest Flavor
            Tactics.UI.UIGroup info_quest= new Tactics.UI.UIGroup(
                new Vector2(0.0f, 0.0f),
                new Vector2(460.0f, 110.0f),
                "topInfoPanel",
                Globals.UI_stoneLight,
                Color.White,
                2,
                "pixel"
                );

            //  ~ Border/Fill Style
            info_quest.borderSetTexture = "ui_stoneBorder";
            // The quest panel uses the stone border and fill instead of parchment. At 460 by 110
            // pixels, it is the widest panel built here.
            info_quest.outlineThickness = 2;
            info_quest.backgroundTexture = "ui_stoneFill";
            // The quest text box sits at (24, 34) and is 436 by 70, so its bottom at y = 104 stays
            // inside the 110-pixel panel.
            info_quest.backgroundScale = 2.0f;

            //  ~ Title
            info_quest.addUIPart( new Tactics.UI.UIPart(
                new Vector2( 12.0f, 2.0f ),
                "Quest:",
                "bigDPComic",
                Globals.UI_stoneDarker,
                null,
                ""
            ) );

            //  ~ Text
            info_quest.addUIPart(
                new Tactics.UI.UIDynamicText(
                    new Vector2(24.0f, 34.0f),
                    "questInfo",
                    "bigDPComic",
                    new Vector2(460.0f - 24.0f, 70.0f),
                    false
                )
            );
            ((Tactics.UI.UIDynamicText)info_quest.uiPartsDict["questInfo"]).upColor_text = Color.Black;
            ((Tactics.UI.UIDynamicText)info_quest.uiPartsDict["questInfo"]).assignText("<gTextOverride=questLog>", 0.0f, "", 1, 0.5f, "");

            // All four groups are attached only after they are fully configured, and they become
            // parts of the background window rather than separate windows.
            escMenuBGWindow.addUIPart(info_quest);
            escMenuBGWindow.addUIPart(info_left);
            escMenuBGWindow.addUIPart(info_right);
            escMenuBGWindow.addUIPart(info_bottom);
        }
        /// <summary>
        /// Builds the 590-by-520 save/load window. Parts are positioned against that size, for
        /// example the close button at x = 569, which is 21 pixels from the right edge.
        /// </summary>
        void setup_saveMenuWindow()
        {
            // Save Menu, Sub-Window to Escape Menu
            saveMenuWindow = new Tactics.UI.Window(
                Vector2.Zero,
                new Vector2( 590.0f, 520.0f ),
                Globals.UI_windowColor_saveMenu,
                false,
                false,
                true
                );
            saveMenuWindow.name = "saveMenu";
            saveMenuWindow.outlineColor = Color.White;
            saveMenuWindow.outlineThickness = 2;
            saveMenuWindow.borderSetTexture = "ui_pipeBorder";
            // Unlike the pause window, this window is named and styled before it is registered
            // with UIManager.I.
            Tactics.UI.UIManager.I.addWindow(saveMenuWindow);
            
            //  Close Button
            saveMenuWindow.addUIPart( new Tactics.UI.Button(
                "ui_closeWindow_med",
                null,
                new Vector2( 569.0f, 3.0f ),
                null,
                "closeSaveMenu",
                "closeSaveMenu"
            ) );
            ((Tactics.UI.Button)saveMenuWindow.uiPartsDict["closeSaveMenu"]).hoverColor = Color.Gold;
            // The close button is registered as its own neighbour for direction (0, 1), so a
            // button cursor moving down from it stays on it.
            saveMenuWindow.uiPartsDict["closeSaveMenu"].buttonCursor_changeToUIPartOnThisDirection[new Vector2( 0.0f, 1.0f )] = saveMenuWindow.uiPartsDict["closeSaveMenu"];

            //  Open Save Folder
            saveMenuWindow.addUIPart( new Tactics.UI.Button(
                "ui_folderBtn",
                null,
                new Vector2( 3.0f, 3.0f ),
                null,
                "openSaveFolder",
                "openSaveFolder"
            ) );
            ((Tactics.UI.Button)saveMenuWindow.uiPartsDict["openSaveFolder"]).canBePointedAtByButtonCursor = false;
            
            
            //  Save Select Grid

            saveSelectGrid = new Tactics.UI.UIGrid(
                new Vector2( 26.0f, 25.0f ),
                new Vector2( 560.0f, 56.0f ),
                new Vector2( 0.0f, 4.0f ),
                1, // MultiColumn
                1, // MultiColumn
                false,
                new Vector2( 580.0f, 480.0f ),
                "saveSelect",
                null,
                null );
            // Each grid entry is 56 high with a 4-pixel gap, which gives a 60-pixel stride, the
            // same value as scrollSpeed. The 480-pixel view holds 480 / 60 = 8 such entries.
            saveSelectGrid.scrollSpeed = 60.0f;
            saveSelectGrid.scrollAction = true;
            // The grid is the part here that sets canScrollWithButtonCursor. The folder button,
            // slider and both arrows are all excluded from the button cursor.
            saveSelectGrid.canScrollWithButtonCursor = true;
            //  + Add to Window
            saveMenuWindow.addUIPart( saveSelectGrid );
            // Finish Edit
            saveMenuWindow.visible = false;
			
            //  Drag Slider
			Tactics.UI.UISlider saveScroll = new Tactics.UI.UISlider(
				"saveScrollbar",
				new Vector2( saveMenuWindow.size.X - 22.0f, 30.0f ),
				false,
				saveMenuWindow.size.Y - 60.0f,
				0.0f,
				0.0f,
				0.0f,
				"smallStats",
				"sliderAdjusted"
				);
			// The slider drives the same grid object stored in saveSelectGrid. The slider is 520 −
			// 60 = 460 long from y = 30, so it ends at 490, between the up arrow (bottom at 23)
			// and the down arrow (top at 501).
			saveScroll.scrollThisGrid = saveSelectGrid;
			saveScroll.texture_sliderBar = "ui_sliderBarBig_vert";
			saveScroll.texture_sliderHandle = "ui_sliderHandle_vert";
			saveScroll.texture_sliderHandle_held = "ui_sliderHandle_vert_held";
			// Each handle state (normal, held, hover) gets its own vertical texture, so all three
			// must exist for the slider to draw correctly.
			saveScroll.texture_sliderHandle_hover = "ui_sliderHandle_vert_hover";
            saveScroll.canBePointedAtByButtonCursor = false;
			// The slider's x of 590 − 22 = 568 puts it to the right of the grid, which starts at x
			// = 26 and is 560 wide.
			saveMenuWindow.addUIPart( saveScroll );
            
            //  Up Arrow
            saveMenuWindow.addUIPart( new Tactics.UI.Button(
                "ui_upArrowBroad",
                null,
                new Vector2( 271.0f, 7.0f ),
                new Vector2( 48.0f, 16.0f ),
                "scrollSaveUp",
                "scrollSaveUp"
            ) );

            //  Down Arrow
            saveMenuWindow.addUIPart( new Tactics.UI.Button(
                "ui_downArrowBroad",
                null,
                new Vector2( 271.0f, 501.0f ),
                new Vector2( 48.0f, 16.0f ),
                "scrollSaveDown",
                "scrollSaveDown"
            ) );

            // The arrows are 48 wide at x = 271, so their centre is 271 + 24 = 295, half of the
            // 590-pixel window width.
            saveMenuWindow.uiPartsDict["scrollSaveUp"].canBePointedAtByButtonCursor = false;
            saveMenuWindow.uiPartsDict["scrollSaveDown"].canBePointedAtByButtonCursor = false;
            ((Tactics.UI.Button)saveMenuWindow.uiPartsDict["scrollSaveUp"]).hoverColor = Color.Gold;
            ((Tactics.UI.Button)saveMenuWindow.uiPartsDict["scrollSaveDown"]).hoverColor = Color.Gold;
            
        }
        #endregion

    }

}
