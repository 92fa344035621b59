/*
 * Builds the options window once: a hidden, stone-styled window that is registered with the UI
 * manager, with two tab buttons, a close button, and two panels of the same size placed at the
 * same spot. Of the two panels, only the settings panel starts visible. Each control is added to
 * its parent first and then fetched back by its string name through uiPartsDict, so every lookup
 * must come after the matching addUIPart and each name must be unique within its parent.
 * Button-cursor navigation is wired by hand. A direction vector such as (0,1), meaning downward in
 * screen coordinates, is mapped to the part the cursor jumps to. The keybind panel is filled from
 * Data.keybindingNames, with three parts per binding in a scrollable grid, and a slider is tied to
 * that grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Tactics{
public sealed partial class InputManager{

	
/// <summary>
/// Creates every part of the options window and stores the window, both panels and the keybind grid
/// in the fields optionsWindow, options_settings, options_keybinds and keybindsGrid. Those fields
/// are only valid after this runs. Nothing here reads the current settings except the fullscreen
/// resolution, so the other controls keep their constructor defaults until something else fills
/// them.
/// </summary>
void setup_optionsWindow(){
	Color windowColor = Globals.UI_windowColor;
	// The window is 590x520. Both panels below sit at (10,50) with size 570x440, so they end at x
	// 580 and y 490 and stay inside the window.
	optionsWindow = new Tactics.UI.Window(Vector2.Zero, new Vector2(590,520), windowColor, false, false, true);
	optionsWindow.name = "options";
	optionsWindow.outlineColor = Color.White;
	optionsWindow.outlineThickness = 2;
	optionsWindow.borderSetTexture = "ui_stoneBorder";
	optionsWindow.backgroundTexture = "ui_stoneFill";
	optionsWindow.backgroundScale = 2;
	// The window is built hidden and stays hidden here; nothing in this method shows it.
	optionsWindow.visible = false;
	
	// These locals hold the stone colours from Globals despite their names. All labels, checkbox
	// text and input boxes below reuse them, so changing one of these assignments restyles the
	// whole panel.
	Color yellow = Globals.UI_stoneDarker;
	Color yellow_dark = Globals.UI_stoneDark;
	Color textInputColor = Globals.UI_stoneDarker;
	Color textInputColor_outline = Globals.UI_stoneDark;
	// These resource names are shared by every text input below, so all of them use the same font,
	// chisel cursor and stone-speck effects when characters are typed or deleted.
	string fontSet = "DPComic";
	string CURSOR_textInput = "chiselCursor_highlight";
	string FX_textInput = "stoneSpecks_textInput_small";
	string FX_textInputDelete = "stoneSpecks_textDelete_small";
	Color FXcolor = Color.Black;

	// The window is handed to the UI manager before any parts are added to it.
	UI.UIManager.I.addWindow(optionsWindow);

	UI.Button settings = new UI.Button(new Vector2(150, 10), "Settings",
		"bigDPComic", FXcolor, "showSettings", "showSettings", -1, false, Color.Gold, Color.Orange);
	settings.textDropShadow = true;
	settings.textDropShadowOffset = new Vector2(2,2);
	settings.textDropShadowColor = yellow_dark;
	
	UI.Button keybinds = new UI.Button(new Vector2(350, 10), "Keybinds",
		"bigDPComic", FXcolor, "showKeybinds", "showKeybinds", -1, false, Color.Gold, Color.Orange);
	keybinds.textDropShadow = true;
	keybinds.textDropShadowOffset = new Vector2(2,2);
	keybinds.textDropShadowColor = yellow_dark;

	// Cancel, Save and Default are given an empty name, so they are never looked up through
	// uiPartsDict. They are configured through these locals instead. They share the row y 400 at x
	// 30, 180 and 450.
	UI.Button closeOptions = new UI.Button(new Vector2(30, 400), "Cancel",
		"flagstaff2", FXcolor, "closeOptions", "", -1, false, Color.Gold, Color.Orange);
	closeOptions.color = yellow_dark;
	closeOptions.upColor = yellow;
	closeOptions.textDropShadow = true;
	closeOptions.textDropShadowColor = yellow_dark;
	closeOptions.textDropShadowOffset = new Vector2(2,2);
	UI.Button saveOptions = new UI.Button(new Vector2(180, 400), "Save",
		"flagstaff2", FXcolor, "saveOptions", "", -1, false, Color.Gold, Color.Orange);
	saveOptions.color = yellow_dark;
	saveOptions.upColor = yellow_dark;
	saveOptions.textDropShadow = true;
	saveOptions.textDropShadowColor = yellow_dark;
	saveOptions.textDropShadowOffset = new Vector2(2,2);
	UI.Button optionsDefault = new UI.Button(new Vector2(450, 400), "Default",
		"flagstaff2", FXcolor, "defaultOptions", "", -1, false, Color.Gold, Color.Orange);
	optionsDefault.color = yellow_dark;
	optionsDefault.upColor = yellow_dark;
	optionsDefault.textDropShadow = true;
	optionsDefault.textDropShadowColor = yellow_dark;
	optionsDefault.textDropShadowOffset = new Vector2(2,2);
	optionsDefault.canBePointedAtByButtonCursor = true;
	// This second Default button has the same position as the settings panel's Default button but
	// belongs to the keybinds panel. The two never overlap on screen as long as only one panel is
	// visible. Unlike the other three bottom buttons, its text colour is white.
	UI.Button keybindsDefault = new UI.Button(new Vector2(450, 400), "Default",
		"flagstaff2", Color.White, "defaultKeybinds", "", -1, false, Color.Gold, Color.Orange);
	keybindsDefault.canBePointedAtByButtonCursor = true;
	keybindsDefault.textDropShadow = true;
	keybindsDefault.textDropShadowColor = yellow_dark;
	keybindsDefault.textDropShadowOffset = new Vector2(2,2);

	// The close X uses the texture-based Button constructor and is named "closeX". At x 563 it
	// sits near the right edge of the 590-wide window. It shares the "closeOptions" string with
	// the Cancel button.
	optionsWindow.addUIPart(new UI.Button("ui_closeWindow_big", null, new Vector2(563, 3), null, "closeOptions", "closeX", -1, null, false));
	((UI.Button)optionsWindow.uiPartsDict["closeX"]).hoverColor = Color.Gold;
	// Pressing down from the close X moves the button cursor to the Keybinds tab, which sits
	// below-left of it on the top row.
	optionsWindow.uiPartsDict["closeX"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,1)] = keybinds;
	optionsWindow.addUIPart(settings);
	optionsWindow.addUIPart(keybinds);
	
	options_settings = new UI.UIGroup(new Vector2(10, 50), new Vector2(570,440), "settings", null, yellow, 2);
	optionsWindow.addUIPart(options_settings);
	options_settings.addUIPart(saveOptions);
	options_settings.addUIPart(closeOptions);
	options_settings.addUIPart(optionsDefault);

	// pos is a running layout cursor. X stays at 10, and Y is advanced after each row, so every
	// control in a row is placed as pos plus a fixed X offset. Traced through, Y goes 10, 40, 76,
	// 107, 125, 155, 173, 203, 221, 251, 269, 305, 311, 331 and 351.
	Vector2 pos = new Vector2(10,10);
	options_settings.addUIPart(new UI.UICheckbox("fullscreen", pos, false, "Fullscreen", fontSet, yellow, yellow_dark, "checkboxToggled"));
		options_settings.uiPartsDict["fullscreen"].textColor = yellow;
		options_settings.uiPartsDict["fullscreen"].tooltipTitle = "Fullscreen";
		options_settings.uiPartsDict["fullscreen"].tooltip = "Toggles fullscreen.";
		((UI.UICheckbox)options_settings.uiPartsDict["fullscreen"]).visible = true;
		// Down from either tab goes to the fullscreen checkbox, the first control of the settings
		// panel. This link works across containers because it stores the part object, not a name.
		optionsWindow.uiPartsDict["showSettings"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,1)] = options_settings.uiPartsDict["fullscreen"];
		optionsWindow.uiPartsDict["showKeybinds"].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,1)] = options_settings.uiPartsDict["fullscreen"];
	// Borderless and fullscreen share the "checkboxToggled" string and sit 100 apart on the first
	// row.
	options_settings.addUIPart(new UI.UICheckbox("borderless", pos + new Vector2(100,0), false, "Borderless", fontSet, yellow, yellow_dark, "checkboxToggled"));
		options_settings.uiPartsDict["borderless"].textColor = yellow;
		options_settings.uiPartsDict["borderless"].tooltipTitle = "Borderless";
		options_settings.uiPartsDict["borderless"].tooltip = "Whether to use Borderless Windowed mode when fullscreen. Recommended.";
		((UI.UICheckbox)options_settings.uiPartsDict["borderless"]).visible = true;
	// The resolution input's upper bounds default to the Reach-profile constants from Globals.
	// When Globals.usingHiDefProfile is set, they rise to 4096x3072.
	int maxSizeX = Globals.MAX_RESOLUTION_WIDTH_REACH_PROFILE;
	int maxSizeY = Globals.MAX_RESOLUTION_HEIGHT_REACH_PROFILE;
	if(Globals.usingHiDefProfile){
		maxSizeX = 4096;
		maxSizeY = 3072;
	}
	// The last four arguments follow the same pattern as every other numeric input in this method:
	// a digit count, 0, a low value and a high value. Here four digits are enough for the largest
	// bound of 4096, and the width range runs from 800 to maxSizeX.
	options_settings.addUIPart(new UI.UITextInput("resolutionX", pos + new Vector2(200,2), new Vector2(34,13), "", fontSet, false, "Fullscreen Resolution", "", "", true, false, false, 4, 0, 800, maxSizeX));
		options_settings.uiPartsDict["resolutionX"].tooltip = "Enter the desired resolution for Fullscreen mode.";
		options_settings.uiPartsDict["resolutionX"].textColor = yellow;
		options_settings.uiPartsDict["resolutionX"].color = textInputColor;
		// The resolution boxes are excluded from button-cursor navigation. The same is done for
		// the volume boxes, so keyboard or pad focus moves between checkboxes and buttons only.
		options_settings.uiPartsDict["resolutionX"].canBePointedAtByButtonCursor = false;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionX"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionX"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionX"]).FXOnTextDelete = FX_textInputDelete;
	// This is the "x" separator between width and height, named "resX". It sits at x 378, just
	// left of the height box at x 382.
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(378,2), "x", fontSet, yellow, null, "resX"));
	// The height box mirrors the width box but has an empty label, and its range runs from 600 to
	// maxSizeY.
	options_settings.addUIPart(new UI.UITextInput("resolutionY", pos + new Vector2(382,2), new Vector2(34,13), "", fontSet, false, "", "", "", true, false, false, 4, 0, 600, maxSizeY));
		options_settings.uiPartsDict["resolutionY"].tooltip = "Enter the desired resolution for Fullscreen mode.";
		options_settings.uiPartsDict["resolutionY"].textColor = yellow;
		options_settings.uiPartsDict["resolutionY"].color = textInputColor;
		options_settings.uiPartsDict["resolutionY"].canBePointedAtByButtonCursor = false;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionY"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionY"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["resolutionY"]).FXOnTextDelete = FX_textInputDelete;
	// Both boxes must already be added before these lookups. They show the current values from
	// Globals.fullscreenResolutionX and Globals.fullscreenResolutionY as decimal strings.
	options_settings.uiPartsDict["resolutionX"].text = Globals.fullscreenResolutionX.ToString();
	options_settings.uiPartsDict["resolutionY"].text = Globals.fullscreenResolutionY.ToString();
	// The spaces around "Apply" widen the button's text. Its part name and its other string are
	// both "applyResolution", and it ends the first row at x offset 462.
	UI.Button applyResolution = new UI.Button(pos + new Vector2(462,0), "  Apply  ", "thickIcons", Color.White, "applyResolution", "applyResolution", -1, false, Color.Yellow, Color.Gold);
	applyResolution.color = yellow;
	applyResolution.upColor = yellow;
	applyResolution.outlineColor = textInputColor;
	applyResolution.outlineThickness = 2;
	applyResolution.hoverOutlineThicknessMod = 1;
	applyResolution.visible = true;
	options_settings.addUIPart(applyResolution);

	pos.Y += 30;
	
	// The four checkboxes in the 40 row share the "options_UI" string and are spaced at x offsets
	// 0, 140, 300 and 440.
	options_settings.addUIPart(new UI.UICheckbox("intenseVisuals", pos + new Vector2(0,0), false, "Intense Visuals", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["intenseVisuals"].tooltipTitle = "Intense Visuals";
	// The tooltip uses the markup <n> and <color=...>, the same markup the other tooltips in this
	// method use.
	options_settings.uiPartsDict["intenseVisuals"].tooltip = "Toggles most full-screen flash or shake effects.<n>It may help, but this is <color=Red>NOT<color=White> guaranteed to make the game safe for those with photosensitivity.";
	options_settings.uiPartsDict["intenseVisuals"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("colorblind", pos + new Vector2(140,0), false, "Colorblind Adjust", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["colorblind"].tooltipTitle = "Colorblind Adjust";
	options_settings.uiPartsDict["colorblind"].tooltip = "Changes green highlights to bright white (more visible against red highlights).";
	options_settings.uiPartsDict["colorblind"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("dyslexicFont", pos + new Vector2(300,0), false, "Dyslexic-friendly Font", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["dyslexicFont"].tooltipTitle = "Dyslexic Font";
	options_settings.uiPartsDict["dyslexicFont"].tooltip = "Use 'Open Dyslexic', a more readable font, for dialog.";
	options_settings.uiPartsDict["dyslexicFont"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("retroVisuals", pos + new Vector2(440,0), false, "Retro Visuals", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["retroVisuals"].tooltipTitle = "Retro Visuals";
	options_settings.uiPartsDict["retroVisuals"].tooltip = "Use a more restricted color palette, making the game look 'retro'. Just for fun.";
	options_settings.uiPartsDict["retroVisuals"].textColor = yellow;

	pos.Y += 36;
	
	// This is a 2-pixel-high divider drawn with the "pixel" texture across the full panel width.
	// It is placed 8 above the row that follows, at y 76 − 8 = 68.
	options_settings.addUIPart(new UI.UIPart("pixel", null, new Vector2(0, pos.Y - 8), new Vector2(options_settings.size.X, 2), "", yellow));

	Vector2 offsetDown_volume = new Vector2(0,1);
	// Each volume box takes up to three digits with a range of 0 to 200, which allows values above
	// 100%. All three share the "options_volume_textEntered" string.
	options_settings.addUIPart(new UI.UITextInput("masterVolume", pos + offsetDown_volume, new Vector2(22,13), "", fontSet, false, "Master", "", "options_volume_textEntered", true, false, false, 3, 0, 0, 200));
		options_settings.uiPartsDict["masterVolume"].canBePointedAtByButtonCursor = false;
		options_settings.uiPartsDict["masterVolume"].textColor = yellow;
		options_settings.uiPartsDict["masterVolume"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["masterVolume"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["masterVolume"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["masterVolume"]).FXOnTextDelete = FX_textInputDelete;
	// The row repeats one pattern three times: a box, then a "%" label, then a slider. Master uses
	// x 0, 74 and 92, sound uses 190, 260 and 278, and music uses 380, 446 and 464. Each slider is
	// 82 long, so master ends at 174 before sound starts at 190, and music ends at 546, inside the
	// 570-wide panel.
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(74,0) + offsetDown_volume, "%", fontSet, yellow));
	options_settings.addUIPart(new UI.UITextInput("soundVolume", pos + new Vector2(190,0) + offsetDown_volume, new Vector2(22,13), "", fontSet, false, "Sound", "", "options_volume_textEntered", true, false, false, 3, 0, 0, 200));
		options_settings.uiPartsDict["soundVolume"].canBePointedAtByButtonCursor = false;
		options_settings.uiPartsDict["soundVolume"].textColor = yellow;
		options_settings.uiPartsDict["soundVolume"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["soundVolume"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["soundVolume"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["soundVolume"]).FXOnTextDelete = FX_textInputDelete;
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(260,0) + offsetDown_volume, "%", fontSet, yellow));
	options_settings.addUIPart(new UI.UITextInput("musicVolume", pos + new Vector2(380,0) + offsetDown_volume, new Vector2(22,13), "", fontSet, false, "Music", "", "options_volume_textEntered", true, false, false, 3, 0, 0, 200));
		options_settings.uiPartsDict["musicVolume"].canBePointedAtByButtonCursor = false;
		options_settings.uiPartsDict["musicVolume"].textColor = yellow;
		options_settings.uiPartsDict["musicVolume"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["musicVolume"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["musicVolume"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["musicVolume"]).FXOnTextDelete = FX_textInputDelete;
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(446,0) + offsetDown_volume, "%", fontSet, yellow));

	// Each slider uses the same 0 to 200 range as its text box and the value 100, and each has its
	// own "sliderAdjusted_..." string. To add a fourth volume, both a box and a slider are needed,
	// along with matching textures and roundToNearest.
	options_settings.addUIPart(new UI.UISlider("slider_masterVolume", pos + new Vector2(92,-1), true, 82, 100, 0, 200, fontSet, "sliderAdjusted_masterVolume"));
	options_settings.addUIPart(new UI.UISlider("slider_soundVolume", pos + new Vector2(278,-1), true, 82, 100, 0, 200, fontSet, "sliderAdjusted_soundVolume"));
	options_settings.addUIPart(new UI.UISlider("slider_musicVolume", pos + new Vector2(464,-1), true, 82, 100, 0, 200, fontSet, "sliderAdjusted_musicVolume"));
	((UI.UISlider)options_settings.uiPartsDict["slider_masterVolume"]).texture_sliderBar = "ui_sliderBar_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_masterVolume"]).texture_sliderHandle = "ui_sliderHandle_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_masterVolume"]).texture_sliderHandle_held = "ui_sliderHandle_p_held";
	((UI.UISlider)options_settings.uiPartsDict["slider_masterVolume"]).texture_sliderHandle_hover = "ui_sliderHandle_p_hover";
	((UI.UISlider)options_settings.uiPartsDict["slider_masterVolume"]).roundToNearest = 5;
	((UI.UISlider)options_settings.uiPartsDict["slider_soundVolume"]).roundToNearest = 5;
	((UI.UISlider)options_settings.uiPartsDict["slider_soundVolume"]).texture_sliderBar = "ui_sliderBar_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_soundVolume"]).texture_sliderHandle = "ui_sliderHandle_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_soundVolume"]).texture_sliderHandle_held = "ui_sliderHandle_p_held";
	((UI.UISlider)options_settings.uiPartsDict["slider_soundVolume"]).texture_sliderHandle_hover = "ui_sliderHandle_p_hover";
	((UI.UISlider)options_settings.uiPartsDict["slider_musicVolume"]).roundToNearest = 5;
	((UI.UISlider)options_settings.uiPartsDict["slider_musicVolume"]).texture_sliderBar = "ui_sliderBar_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_musicVolume"]).texture_sliderHandle = "ui_sliderHandle_p";
	((UI.UISlider)options_settings.uiPartsDict["slider_musicVolume"]).texture_sliderHandle_held = "ui_sliderHandle_p_held";
	((UI.UISlider)options_settings.uiPartsDict["slider_musicVolume"]).texture_sliderHandle_hover = "ui_sliderHandle_p_hover";

	pos.Y += 31;
	
	// This divider sits at y 107 − 8 = 99, above the combat difficulty title.
	options_settings.addUIPart(new UI.UIPart("pixel", null, new Vector2(0, pos.Y - 8), new Vector2(options_settings.size.X, 2), "", yellow));
	
	options_settings.addUIPart(new UI.UIPart(pos, "Combat Difficulty", fontSet, Color.White, null, "difficultyTitle"));
	options_settings.uiPartsDict["difficultyTitle"].tooltip = "Set how difficult you want tactical combat to be.";
	options_settings.uiPartsDict["difficultyTitle"].textColor = yellow;
	
	pos.Y += 18;

	// The six difficulty checkboxes all share "options_difficultyCheckbox". Their part names
	// (easiestMode, easyMode, normalMode, hardMode, hardestMode, hardestMode2) are what lookups
	// use, not the shown labels. They step 100 apart, except the last, which sits at 490 so that
	// it still fits in the 570-wide panel.
	options_settings.addUIPart(new UI.UICheckbox("easiestMode", pos, false, "Squire", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["easiestMode"].tooltipTitle = "Squire";
	options_settings.uiPartsDict["easiestMode"].tooltip = "For players who are newer to RPGs, or veterans who want to breeze through combat.";
	// tooltipIcons holds a second block of tooltip markup, with <icon=...> glyphs and <br=>/<n=>
	// breaks, that lists each mode's stat changes.
	options_settings.uiPartsDict["easiestMode"].tooltipIcons = "<br=>Enemy Stats <icon=HP><icon=MP> -30%<n>Enemy Stats <icon=PhysAtk><icon=MagAtk> -60%<n=>Player +1 <icon=moveDistance> Move";
	options_settings.uiPartsDict["easiestMode"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("easyMode", pos + new Vector2(100,0), false, "Knight", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["easyMode"].tooltipTitle = "Knight";
	options_settings.uiPartsDict["easyMode"].tooltip = "Played RPGs, but not a lot of strategy games? Pick this!";
	options_settings.uiPartsDict["easyMode"].tooltipIcons = "<br=>Enemy Stats <icon=HP><icon=MP> -10%<n>Enemy Stats <icon=PhysAtk><icon=MagAtk> -20%";
	options_settings.uiPartsDict["easyMode"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("normalMode", pos + new Vector2(200,0), false, "Vanguard", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["normalMode"].tooltipTitle = "Vanguard";
	options_settings.uiPartsDict["normalMode"].tooltip = "Recommended if you are very comfortable with strategy or tactics games.";
	options_settings.uiPartsDict["normalMode"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardMode", pos + new Vector2(300,0), false, "Titan", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["hardMode"].tooltipTitle = "Titan";
	options_settings.uiPartsDict["hardMode"].tooltip = "For players who want an extra challenging experience!";
	options_settings.uiPartsDict["hardMode"].tooltipIcons = "<br=>Enemy Stats <icon=HP><icon=MP> +10%<n>Enemy Stats <icon=PhysAtk><icon=MagAtk> +20%";
	options_settings.uiPartsDict["hardMode"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardestMode", pos + new Vector2(400,0), false, "Slayer", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["hardestMode"].tooltipTitle = "Slayer";
	options_settings.uiPartsDict["hardestMode"].tooltip = "Don't choose this unless you know what you're doing! Only for those who like punishment.";
	options_settings.uiPartsDict["hardestMode"].tooltipIcons = "<br=>Enemy Stats <icon=HP><icon=MP> +30%<n>Enemy Stats <icon=PhysAtk><icon=MagAtk> +60%";
	options_settings.uiPartsDict["hardestMode"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardestMode2", pos + new Vector2(490,0), false, "RUIN", fontSet, yellow, yellow_dark, "options_difficultyCheckbox"));
	options_settings.uiPartsDict["hardestMode2"].tooltipTitle = "Ruin Mode";
	options_settings.uiPartsDict["hardestMode2"].tooltip = "The ultimate challenge! Enemies are not only stronger, but more versatile.";
	options_settings.uiPartsDict["hardestMode2"].tooltipIcons = "<br=>Enemy Stats <icon=HP><icon=MP> +40%<n>Enemy Stats <icon=PhysAtk><icon=MagAtk> +80%<n=>Stronger enemy abilities";
	options_settings.uiPartsDict["hardestMode2"].textColor = yellow;

	pos.Y += 30;

	options_settings.addUIPart(new UI.UIPart(pos, "Combat AI Speed/Skill", fontSet, Color.White, null, "AItitle"));
	options_settings.uiPartsDict["AItitle"].tooltip = "Set how quick and/or intelligent you want the enemy AI to be.";
	
	pos.Y += 18;
	// The title's colour is set after pos.Y advances. This order is harmless because the part was
	// already placed with the earlier pos.
	options_settings.uiPartsDict["AItitle"].textColor = yellow;

	// The five AI checkboxes share "options_AICheckbox" and use the same 100-pixel spacing as the
	// combat difficulty row above them.
	options_settings.addUIPart(new UI.UICheckbox("easiestAI", pos, false, "Foolish", fontSet, yellow, yellow_dark, "options_AICheckbox"));
	options_settings.uiPartsDict["easiestAI"].tooltipTitle = "Foolish";
	options_settings.uiPartsDict["easiestAI"].tooltip = "Foolish AI acts as fast as possible, even if that means doing the dumbest thing possible.";
	options_settings.uiPartsDict["easiestAI"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("easyAI", pos + new Vector2(100,0), false, "Hasty", fontSet, yellow, yellow_dark, "options_AICheckbox"));
	options_settings.uiPartsDict["easyAI"].tooltipTitle = "Hasty";
	options_settings.uiPartsDict["easyAI"].tooltip = "Hasty AI makes decisions quicker, and therefore less intelligently.";
	options_settings.uiPartsDict["easyAI"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("normalAI", pos + new Vector2(200,0), false, "Normal", fontSet, yellow, yellow_dark, "options_AICheckbox"));
	options_settings.uiPartsDict["normalAI"].tooltipTitle = "Normal";
	options_settings.uiPartsDict["normalAI"].tooltip = "Normal AI thinks things through, but tries not to make you wait.";
	options_settings.uiPartsDict["normalAI"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardAI", pos + new Vector2(300,0), false, "Thoughtful", fontSet, yellow, yellow_dark, "options_AICheckbox"));
	options_settings.uiPartsDict["hardAI"].tooltipTitle = "Thoughtful";
	options_settings.uiPartsDict["hardAI"].tooltip = "Thoughtful AI strives to make the best choice it can, even if it takes slightly longer.";
	options_settings.uiPartsDict["hardAI"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardestAI", pos + new Vector2(400,0), false, "Ponderous", fontSet, yellow, yellow_dark, "options_AICheckbox"));
	options_settings.uiPartsDict["hardestAI"].tooltipTitle = "Ponderous";
	options_settings.uiPartsDict["hardestAI"].tooltip = "Ponderous AI is willing to take twice as long as normal so it can analyze every option.";
	options_settings.uiPartsDict["hardestAI"].textColor = yellow;

	pos.Y += 30;

	options_settings.addUIPart(new UI.UIPart(pos, "Exploration Difficulty", fontSet, Color.White, null, "difficultyTitleS"));
	options_settings.uiPartsDict["difficultyTitleS"].tooltip = "Set how difficult you want travel and real-time elements to be.";

	options_settings.uiPartsDict["difficultyTitleS"].textColor = yellow;
	
	pos.Y += 18;

	options_settings.addUIPart(new UI.UICheckbox("easiestModeS", pos, false, "Explorer", fontSet, yellow, yellow_dark, "options_difficultySCheckbox"));
	options_settings.uiPartsDict["easiestModeS"].tooltipTitle = "Explorer";
	options_settings.uiPartsDict["easiestModeS"].tooltip = "For free spirits who just want to see the world.";
	options_settings.uiPartsDict["easiestModeS"].tooltipIcons = "<br=>Won't die at 0% morale<n=>-50% morale decay<n=>-50% food consumed";
	options_settings.uiPartsDict["easiestModeS"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("easyModeS", pos + new Vector2(100,0), false, "Sailor", fontSet, yellow, yellow_dark, "options_difficultySCheckbox"));
	options_settings.uiPartsDict["easyModeS"].tooltipTitle = "Sailor";
	options_settings.uiPartsDict["easyModeS"].tooltip = "A slightly more relaxed sailing challenge.";
	options_settings.uiPartsDict["easyModeS"].tooltipIcons = "<br=>-50% morale decay";
	options_settings.uiPartsDict["easyModeS"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("normalModeS", pos + new Vector2(200,0), false, "Midshipman", fontSet, yellow, yellow_dark, "options_difficultySCheckbox"));
	options_settings.uiPartsDict["normalModeS"].tooltipTitle = "Midshipman";
	options_settings.uiPartsDict["normalModeS"].tooltip = "Recommended if you are comfortable managing crew and resources.";
	options_settings.uiPartsDict["normalModeS"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardModeS", pos + new Vector2(300,0), false, "Navigator", fontSet, yellow, yellow_dark, "options_difficultySCheckbox"));
	options_settings.uiPartsDict["hardModeS"].tooltipTitle = "Navigator";
	options_settings.uiPartsDict["hardModeS"].tooltip = "For players who want more tension in their travels.";
	options_settings.uiPartsDict["hardModeS"].tooltipIcons = "<br=>+25% morale decay";
	options_settings.uiPartsDict["hardModeS"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("hardestModeS", pos + new Vector2(400,0), false, "Sea Dog", fontSet, yellow, yellow_dark, "options_difficultySCheckbox"));
	options_settings.uiPartsDict["hardestModeS"].tooltipTitle = "Sea Dog";
	options_settings.uiPartsDict["hardestModeS"].tooltip = "Not for first timers!<n=>You'd better know the seas forwards and backwards!";
	options_settings.uiPartsDict["hardestModeS"].tooltipIcons = "<br=>Map doesn't show position<n=>+25% morale decay";
	options_settings.uiPartsDict["hardestModeS"].textColor = yellow;

	// pos still advances past the hidden exploration row, by 18 for the title and 30 for the
	// checkboxes. The rows below keep the positions they would have if that row were shown, so
	// making it visible needs no layout change.
	pos.Y += 30;

	options_settings.uiPartsDict["difficultyTitleS"].visible = false;
	options_settings.uiPartsDict["easiestModeS"].visible = false;
	options_settings.uiPartsDict["easyModeS"].visible = false;
	options_settings.uiPartsDict["normalModeS"].visible = false;
	options_settings.uiPartsDict["hardModeS"].visible = false;
	options_settings.uiPartsDict["hardestModeS"].visible = false;

	options_settings.addUIPart(new UI.UIPart(pos, "Save Mode", fontSet, Color.White, null, "saveModeTitle"));
	options_settings.uiPartsDict["saveModeTitle"].tooltip = "Set how lenient the game is about saving.";

	options_settings.uiPartsDict["saveModeTitle"].textColor = yellow;
	
	pos.Y += 18;

	options_settings.addUIPart(new UI.UICheckbox("easiestSave", pos, false, "Anytime", fontSet, yellow, yellow_dark, "options_SaveCheckbox"));
	options_settings.uiPartsDict["easiestSave"].tooltipTitle = "Anytime";
	options_settings.uiPartsDict["easiestSave"].tooltip = "Recommended. You can save any time except during combat.";
	options_settings.uiPartsDict["easiestSave"].textColor = yellow;
	options_settings.addUIPart(new UI.UICheckbox("easySave", pos + new Vector2(100,0), false, "Hardcore", fontSet, yellow, yellow_dark, "options_SaveCheckbox"));
	options_settings.uiPartsDict["easySave"].tooltipTitle = "Hardcore";
	options_settings.uiPartsDict["easySave"].tooltip = "You can only save in port.";
	options_settings.uiPartsDict["easySave"].textColor = yellow;

	options_settings.uiPartsDict["saveModeTitle"].visible = false;
	options_settings.uiPartsDict["easiestSave"].visible = false;
	options_settings.uiPartsDict["easySave"].visible = false;

	// The XP multiplier sits on the same 269 row at x offset 260, so it does not collide with the
	// hidden save-mode boxes. It takes three digits, from 0 to 999, and its "%" label is at 366.
	options_settings.addUIPart(new UI.UITextInput("XPmult", pos + new Vector2(260,2), new Vector2(20,13), "", fontSet, false, "XP Multiplier", "", "options_UI", true, false, false, 3, 0, 0, 999));
	options_settings.uiPartsDict["XPmult"].tooltip = "How much XP you receive. 100% is recommended.";
	options_settings.uiPartsDict["XPmult"].textColor = yellow;
		options_settings.uiPartsDict["XPmult"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["XPmult"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["XPmult"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["XPmult"]).FXOnTextDelete = FX_textInputDelete;
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(366,2), "%", fontSet, yellow, null, "XPmultP"));
	options_settings.addUIPart(new UI.UICheckbox("timedHitsMode", pos + new Vector2(420,0), false, "Timed Hits Mode", fontSet, yellow, yellow_dark, "options_TimedHitsCheckbox"));
	options_settings.uiPartsDict["timedHitsMode"].tooltipTitle = "Timed Hits Mode";
	options_settings.uiPartsDict["timedHitsMode"].tooltip = "All your weapon attacks deal +25% damage if you press the 'Use' ( <keybind=use> ) button just before damage is dealt.<n>(Stacks with the Chisel's 'Timed Hits' passive.)";
	options_settings.uiPartsDict["timedHitsMode"].textColor = yellow;
	options_settings.uiPartsDict["timedHitsMode"].visible = false;
	
	pos.Y += 36;

	// This divider sits at y 305 − 8 = 297. The extra 6 added on the next line gives the first row
	// below it a little more room.
	options_settings.addUIPart(new UI.UIPart("pixel", null, new Vector2(0, pos.Y - 8), new Vector2(options_settings.size.X, 2), "", yellow));

	pos.Y += 6;
	// In the lower rows, the left column holds numeric boxes at x offset 0 and the right column
	// holds checkboxes at x offset 300. Each checkbox has a small vertical nudge of −2, 2 or 6 to
	// line it up with its box.
	options_settings.addUIPart(new UI.UICheckbox("prioritizeKeyboardControls", pos + new Vector2(300, -2), false, "Keyboard Control", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["prioritizeKeyboardControls"].tooltipTitle = "Keyboard Control";
	options_settings.uiPartsDict["prioritizeKeyboardControls"].tooltip = "Overrides mouse controls with keyboard-only methods of menu navigation, look, use, etc.<n=>Enable this if you prefer using only the keyboard.";
	options_settings.uiPartsDict["prioritizeKeyboardControls"].textColor = yellow;
	options_settings.uiPartsDict["prioritizeKeyboardControls"].visible = true;

	options_settings.addUIPart(new UI.UITextInput("doubleClickSpeed", pos, new Vector2(34,13), "", fontSet, false, "Double-click Speed", "", "options_UI", true, false, false, 4, 0, 100, 2000));
	options_settings.uiPartsDict["doubleClickSpeed"].tooltip = "Maximum time between clicks that still registers as a double-click.";
	options_settings.uiPartsDict["doubleClickSpeed"].textColor = yellow;
	options_settings.uiPartsDict["doubleClickSpeed"].color = textInputColor;
	((UI.UITextInput)options_settings.uiPartsDict["doubleClickSpeed"]).extraCursor = CURSOR_textInput;
	((UI.UITextInput)options_settings.uiPartsDict["doubleClickSpeed"]).FXOnTextInput = FX_textInput;
	((UI.UITextInput)options_settings.uiPartsDict["doubleClickSpeed"]).FXOnTextDelete = FX_textInputDelete;
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(164,0), "ms", fontSet, yellow));

	pos.Y += 20;
	options_settings.addUIPart(new UI.UICheckbox("PauseOnLossOfFocus", pos + new Vector2(300,2), false, "Pause if Window Loses Focus", fontSet, yellow, yellow_dark, "options_UI"));
	options_settings.uiPartsDict["PauseOnLossOfFocus"].tooltipTitle = "Pause if Window Loses Focus";
	options_settings.uiPartsDict["PauseOnLossOfFocus"].tooltip = "Pauses the game if you click out of the game window.";
	options_settings.uiPartsDict["PauseOnLossOfFocus"].textColor = yellow;

	// Camera scroll speed is limited to two digits, from 0 to 30.
	options_settings.addUIPart(new UI.UITextInput("combatCameraSpeed", pos, new Vector2(20,13), "", fontSet, false, "Camera Scroll Speed", "", "options_UI", true, false, false, 2, 0, 0, 30));
		options_settings.uiPartsDict["combatCameraSpeed"].tooltip = "How quickly you can move the camera in combat.";
		options_settings.uiPartsDict["combatCameraSpeed"].textColor = yellow;
		options_settings.uiPartsDict["combatCameraSpeed"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["combatCameraSpeed"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["combatCameraSpeed"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["combatCameraSpeed"]).FXOnTextDelete = FX_textInputDelete;
	pos.Y += 20;

	// Dialog speed takes three digits from 0 to 200. Its tooltip tells the player that 0 shows
	// text instantly.
	options_settings.addUIPart(new UI.UITextInput("dialogSpeed", pos, new Vector2(20,13), "", fontSet, false, "Dialog Speed", "", "options_UI", true, false, false, 3, 0, 0, 200));
		options_settings.uiPartsDict["dialogSpeed"].tooltip = "How quickly dialog text appears. If set to 0, it appears instantly.";
		options_settings.uiPartsDict["dialogSpeed"].textColor = yellow;
		options_settings.uiPartsDict["dialogSpeed"].color = textInputColor;
		((UI.UITextInput)options_settings.uiPartsDict["dialogSpeed"]).extraCursor = CURSOR_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["dialogSpeed"]).FXOnTextInput = FX_textInput;
		((UI.UITextInput)options_settings.uiPartsDict["dialogSpeed"]).FXOnTextDelete = FX_textInputDelete;
	options_settings.addUIPart(new UI.UIPart(pos + new Vector2(110,0), "%", fontSet, Color.White, null, "dialogSpeedP"));
	options_settings.uiPartsDict["dialogSpeedP"].textColor = yellow;

	// Double Cursor Size is the only checkbox in this block with its own string,
	// "options_DoubleCursorSize", instead of "options_UI".
	options_settings.addUIPart(new UI.UICheckbox("DoubleCursorSize", pos + new Vector2(300,6), false, "Double Cursor Size", fontSet, yellow, yellow_dark, "options_DoubleCursorSize"));
	options_settings.uiPartsDict["DoubleCursorSize"].tooltipTitle = "Double Cursor Size";
	options_settings.uiPartsDict["DoubleCursorSize"].tooltip = "Doubles the size of the mouse cursor.";
	options_settings.uiPartsDict["DoubleCursorSize"].textColor = yellow;

	pos.Y += 30;

	// The keybinds panel has the same position and size as the settings panel, so the two are
	// stacked, and it starts hidden. It is drawn with the "pixel" texture over the source
	// rectangle (0,0,1,1) in black, and outlined with the pipe border set.
	options_keybinds = new UI.UIGroup(new Vector2(10, 50), new Vector2(570, 440), "keybinds", Color.Black, Color.White, 2, "pixel");
	options_keybinds.sourceRect = new Rectangle(0,0,1,1);
	options_keybinds.borderSetTexture = "ui_pipeBorder";
	options_keybinds.visible = false;
	optionsWindow.addUIPart(options_keybinds);

	// The keybinds panel's Default button is added before the grid. Its up-link is set after the
	// loop, once the grid's final row exists.
	options_keybinds.addUIPart(keybindsDefault);

	// The loop below adds three parts per binding, at x 0, 180 and 420, into this grid with
	// 16-high cells and 1-pixel spacing. A scroll speed of 17 therefore moves exactly one row, 16
	// plus 1.
	keybindsGrid = new UI.UIGrid(new Vector2(30, 30), new Vector2(540,16), new Vector2(1,1), 3, 1, true, new Vector2(540,357), "keybindsGrid", Color.White, Color.White);
	keybindsGrid.scrollSpeed = 17;
	keybindsGrid.canScrollWithScrollWheel = true;
	keybindsGrid.scrollAction = true;
	keybindsGrid.canScrollWithButtonCursor = true;
	keybindsGrid.canBePointedAtByButtonCursor = true;
	
	// When scrolling is driven by the button cursor, one scroll step moves five rows.
	keybindsGrid.scrollWithButtonCursorRowsPerScroll = 5;

	// These three locals carry state from one binding to the next. previousAddedButtonName holds
	// the previous key. previousBlankButtonName ends up holding the key from two entries back, not
	// a blank one. nextButtonBlank records whether the previous entry was blank.
	string previousAddedButtonName = "";
	string previousBlankButtonName = "";
	bool nextButtonBlank = false;
	// The rows appear in the order in which Data.keybindingNames yields its keys. Each key names
	// the row's label button, and each value is the text the label shows.
	foreach(string keybindKey in Data.keybindingNames.Keys){
		string keybindValue = Data.keybindingNames[keybindKey];
			// This is the row's label button, named after the binding key. Its "rebindKey" string
			// is shared with the empty button beside it.
			keybindsGrid.addUIPart(new UI.Button(new Vector2(0,0),
				keybindValue,
				"boldGeneric", Color.Yellow, "rebindKey", keybindKey, -1, false, Color.White, Color.Red), -1);
			keybindsGrid.uiPartsDict[keybindKey].canBePointedAtByButtonCursor = true;

			// The second button's name comes from the display text plus "_kb", while its value
			// holds the binding key. Code that receives this button can therefore recover the key
			// from value rather than from the name. It starts with empty text and is 200 wide.
			string rebindKbPartName = keybindValue + "_kb";

			keybindsGrid.addUIPart(new UI.Button(new Vector2(180,0),
				"",
				"generic", Color.White, "rebindKey", rebindKbPartName, -1, false, Color.Yellow, Color.Red), -1);
			keybindsGrid.uiPartsDict[rebindKbPartName].size = new Vector2(200,16);
			keybindsGrid.uiPartsDict[rebindKbPartName].canBePointedAtByButtonCursor = false;
			((UI.Button)keybindsGrid.uiPartsDict[rebindKbPartName]).value = keybindKey;
			((UI.Button)keybindsGrid.uiPartsDict[rebindKbPartName]).canBePointedAtByButtonCursor = false;

			string buttonClearName = keybindKey + "_clear";

			// The clear button is named key + "_clear" and also stores the key in value.
			keybindsGrid.addUIPart(new UI.Button("ui_xMark", null, new Vector2(420,0), null, "clearKeybind", buttonClearName), -1);
			((UI.Button)keybindsGrid.uiPartsDict[buttonClearName]).value = keybindKey;
			((UI.Button)keybindsGrid.uiPartsDict[buttonClearName]).hoverColor = Color.Gold;
			((UI.Button)keybindsGrid.uiPartsDict[buttonClearName]).downColor = Color.Red;
			// Up, down and right from a clear button all return the cursor to the label button of
			// the same row.
			keybindsGrid.uiPartsDict[buttonClearName].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,1)] = keybindsGrid.uiPartsDict[keybindKey];
			keybindsGrid.uiPartsDict[buttonClearName].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,-1)] = keybindsGrid.uiPartsDict[keybindKey];
			keybindsGrid.uiPartsDict[buttonClearName].buttonCursor_changeToUIPartOnThisDirection[new Vector2(1,0)] = keybindsGrid.uiPartsDict[keybindKey];

			// A value that is empty or made only of spaces marks a spacer row. Its label is taken
			// out of cursor navigation, and its clear button is hidden.
			bool thisButtonBlank = keybindValue.Replace(" ", "") == "";
			if(thisButtonBlank == true){
				keybindsGrid.uiPartsDict[keybindKey].canBePointedAtByButtonCursor = false;
				keybindsGrid.uiPartsDict[buttonClearName].visible = false;
			}

		// When the previous entry was blank, this row and the row before the blank are linked to
		// each other. For keys A, B (blank) and C, the iteration for C sets C's up-link to A and
		// A's down-link to C, so the cursor skips B.
		if(nextButtonBlank == true){
			keybindsGrid.uiPartsDict[keybindKey].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,-1)] = keybindsGrid.uiPartsDict[previousBlankButtonName];
			keybindsGrid.uiPartsDict[previousBlankButtonName].buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,1)] = keybindsGrid.uiPartsDict[keybindKey];
		}
		// The shift order matters. previousBlankButtonName must take the old
		// previousAddedButtonName before previousAddedButtonName is overwritten with the current
		// key.
		nextButtonBlank = thisButtonBlank;
		previousBlankButtonName = previousAddedButtonName;
		previousAddedButtonName = keybindKey;
	}
	
	// Each binding adds exactly three parts, in the order label, rebind, clear. That makes
	// uiParts[Count − 3] the label of the last binding, so pressing up from Default lands on the
	// bottom row.
	keybindsDefault.buttonCursor_changeToUIPartOnThisDirection[new Vector2(0,-1)] = keybindsGrid.uiParts[keybindsGrid.uiParts.Count-3];

	options_keybinds.addUIPart(new UI.UIPart(new Vector2(12,8), "Click a command to rebind.", "generic", Color.White));
	
	// The scroll arrows sit at y 7 and y 400 and are left out of cursor navigation. Only the up
	// arrow starts hidden.
	options_keybinds.addUIPart(new UI.Button("ui_upArrowBroad", null, new Vector2(251,7), new Vector2(48,16), "scrollKeybindUp", "scrollKeybindUp"));
	options_keybinds.addUIPart(new UI.Button("ui_downArrowBroad", null, new Vector2(251,400), new Vector2(48,16), "scrollKeybindDown", "scrollKeybindDown"));
	options_keybinds.uiPartsDict["scrollKeybindUp"].visible = false;
	options_keybinds.uiPartsDict["scrollKeybindUp"].canBePointedAtByButtonCursor = false;
	options_keybinds.uiPartsDict["scrollKeybindDown"].canBePointedAtByButtonCursor = false;

	((UI.Button)options_keybinds.uiPartsDict["scrollKeybindUp"]).hoverColor = Color.Gold;
	((UI.Button)options_keybinds.uiPartsDict["scrollKeybindDown"]).hoverColor = Color.Gold;

	// The grid is added after the instruction text and the arrows, so it is the last of these in
	// the panel's part order.
	options_keybinds.addUIPart(keybindsGrid);
	
	// The vertical scrollbar sits at x 570 − 32 = 538 and y 30, level with the grid's top, and is
	// as long as the grid's size.Y. It starts at 0. Its maximum is the binding count minus
	// size.Y/17. With the 357-pixel height, that is 21 rows, so for example 40 bindings give a
	// maximum of 19.
	UI.UISlider keybindScrollbar = new UI.UISlider("keybindScrollbar", new Vector2(options_keybinds.size.X - 32, 30), false, keybindsGrid.size.Y, 0, 0, Data.keybindingNames.Count - keybindsGrid.size.Y/17,
		"smallStats", "sliderAdjusted");
	// scrollThisGrid ties the slider to keybindsGrid. Like the arrows, the slider is kept out of
	// button-cursor navigation.
	keybindScrollbar.scrollThisGrid = keybindsGrid;
	keybindScrollbar.texture_sliderBar = "ui_sliderBarBig_vert";
	keybindScrollbar.texture_sliderHandle = "ui_sliderHandle_vert";
	keybindScrollbar.texture_sliderHandle_held = "ui_sliderHandle_vert_held";
	keybindScrollbar.texture_sliderHandle_hover = "ui_sliderHandle_vert_hover";
	keybindScrollbar.canBePointedAtByButtonCursor = false;
	options_keybinds.addUIPart(keybindScrollbar);
}

}
}
