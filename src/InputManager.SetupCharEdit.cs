/*
 * Builds the character-edit window: a draggable, stone-styled panel that starts hidden and is
 * handed to UIManager once it is fully built. It holds a name text field, two portraits and a
 * close button. It also has several rows that each pair a label, a previous arrow, a next arrow
 * and a numeric readout, plus a custom body-part row and a race selector. After adding each part,
 * the code fetches it back from uiPartsDict by the key it was given and casts it to its concrete
 * type to finish its settings, so each key and its part's type must stay in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region Private Methods

        /// <summary>
        /// Replaces whatever the caller's variable held with a new Window. The name parameter
        /// becomes the window's name, the key of the name text field and the close button's value.
        /// With the default, all three are "charEdit".
        /// </summary>
        private void setup_charEditWindow(ref Window charEditWindow, string name = "charEdit")
        {
            // Named colours shared by the labels, readouts and text fields below.
            Color fillColor = Globals.UI_windowColor;
            Color borderColor = Globals.UI_stoneDarker;
            Color textColor = Color.Black;

            // Position (300, 300) and size (240, 280). The part offsets further down are laid out
            // to fit inside this 240-pixel width.
            charEditWindow = new Window(new Vector2(300f, 300f), new Vector2(240f, 280f), fillColor, Color.White, 2, false, false);
            charEditWindow.name = name;
            charEditWindow.draggableX = true;
            charEditWindow.draggableY = true;

            // The window starts hidden, and nothing in this method makes it visible.
            charEditWindow.visible = false;

            charEditWindow.borderSetTexture = "ui_stoneBorder";
            charEditWindow.backgroundTexture = "ui_stoneFill";
            charEditWindow.backgroundScale = 2;

            // Font key used by the name field and by every row label.
            string font = "bigDPComic";

            // The key comes from the name parameter, not a fixed string, so looking up the name
            // field needs the window's name. The action string passed here is "charEdit_entered".
            UITextInput name_input = new UITextInput(name, new Vector2(-10, 2), new Vector2(194, 26), "", font, false, "", "", "charEdit_entered", false, true, true, 0, 204f, -1, -1, 2f);
            charEditWindow.addUIPart(name_input);
            // These settings are applied after addUIPart and still take effect, because the window
            // keeps the same object that name_input refers to.
            name_input.color = textColor;
            name_input.textColor = textColor;
            name_input.clearIfText = "?";
            name_input.allowBrackets = false;
            name_input.extraCursor = "chiselCursor";
            name_input.FXOnTextInput = "stoneSpecks_textInput";
            name_input.FXOnTextDelete = "stoneSpecks_textDelete";
            name_input.buttonCursorOffset_visual = new Vector2(26, 6);

            // The two portraits sit 100 pixels apart vertically, at y 68 and 168. Their IDnum
            // values, 0 and 180, are set just below through casts that depend on these keys
            // holding UIActorContent parts.
            charEditWindow.addUIPart(new UIActorContent("portrait", "", "portrait_noHighlight", new Vector2(32, 68), null, null, 10, 10, 4f, 0f));
            charEditWindow.addUIPart(new UIActorContent("portrait2", "", "portrait_noHighlight", new Vector2(32, 168), null, null, 10, 10, 4f, 0f));

            ((UIActorContent)charEditWindow.uiPartsDict["portrait"]).IDnum = 0;
            ((UIActorContent)charEditWindow.uiPartsDict["portrait"]).bValue1 = true;
            ((UIActorContent)charEditWindow.uiPartsDict["portrait2"]).IDnum = 180;
            ((UIActorContent)charEditWindow.uiPartsDict["portrait2"]).bValue1 = true;

            // Placed at x 212 with width 24, so its right edge is at 236, inside the 240-wide
            // window. Its value is set to the window name just below.
            charEditWindow.addUIPart(new Button("ui_closeWindow_big", null, new Vector2(212f, 3f), new Vector2(24f, 24f), "closeWindow", "closeWindow"));
            ((Button)charEditWindow.uiPartsDict["closeWindow"]).hoverColor = Color.Gold;
            ((Button)charEditWindow.uiPartsDict["closeWindow"]).value = name;

            // Hover and pressed colours shared by every arrow button. textOffset moves each row
            // label 2 pixels left, so a label given x 96 is drawn at x 94.
            Color textHoverColor = Color.White;
            Color textDownColor = Color.Gold;
            Vector2 textOffset = new Vector2(-2, 0);

            // Each row follows one layout: label at x 94, previous arrow at x 168, next arrow at x
            // 200, and the readout at x 188 between them. Rows are 40 pixels apart: 40, 80, 120,
            // 160, 200. Both arrows share one action ("head_change") and differ only in their
            // trailing value, -1 for previous and +1 for next.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 40) + textOffset, "Head", font, borderColor, null, "headName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 40f), new Vector2(32f, 32f), "head_change", "head_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 40f), new Vector2(32f, 32f), "head_change", "head_next", 1));
            // The readout starts as "0" in the "thickIcons2" font and is keyed "num_head",
            // following the num_<row> pattern the other rows repeat.
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 40), "0", "thickIcons2", borderColor, Color.Transparent, "num_head"));
            ((Button)charEditWindow.uiPartsDict["head_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["head_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["head_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["head_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["head_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["head_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";

            // Face row at y 80, with the same layout and key pattern as the head row.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 80) + textOffset, "Face", font, borderColor, null, "faceName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 80f), new Vector2(32f, 32f), "face_change", "face_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 80f), new Vector2(32f, 32f), "face_change", "face_next", 1));
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 80), "0", "thickIcons2", borderColor, Color.Transparent, "num_face"));
            ((Button)charEditWindow.uiPartsDict["face_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["face_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["face_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["face_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["face_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["face_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";
            
            // Skin row at y 120.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 120) + textOffset, "Skin", font, borderColor, null, "skinName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 120f), new Vector2(32f, 32f), "skin_change", "skin_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 120f), new Vector2(32f, 32f), "skin_change", "skin_next", 1));
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 120), "0", "thickIcons2", borderColor, Color.Transparent, "num_skin"));
            ((Button)charEditWindow.uiPartsDict["skin_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["skin_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["skin_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["skin_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["skin_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["skin_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";

            // Cloth row at y 160.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 160) + textOffset, "Cloth", font, borderColor, null, "clothName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 160f), new Vector2(32f, 32f), "cloth_change", "cloth_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 160f), new Vector2(32f, 32f), "cloth_change", "cloth_next", 1));
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 160), "0", "thickIcons2", borderColor, Color.Transparent, "num_cloth"));
            ((Button)charEditWindow.uiPartsDict["cloth_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["cloth_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["cloth_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["cloth_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["cloth_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["cloth_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";

            // The legs row takes y 200, the same slot the armor row uses below.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 200) + textOffset, "Legs", font, borderColor, null, "legsName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 200f), new Vector2(32f, 32f), "legs_change", "legs_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 200f), new Vector2(32f, 32f), "legs_change", "legs_next", 1));
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 200), "0", "thickIcons2", borderColor, Color.Transparent, "num_legs"));
            ((Button)charEditWindow.uiPartsDict["legs_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["legs_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["legs_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["legs_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["legs_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["legs_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";

            // All four legs parts start hidden. Because both rows share y 200, this leaves the
            // armor row as the only visible one in that slot.
            charEditWindow.uiPartsDict["legsName"].visible = false;
            charEditWindow.uiPartsDict["legs_prev"].visible = false;
            charEditWindow.uiPartsDict["legs_next"].visible = false;
            charEditWindow.uiPartsDict["num_legs"].visible = false;

            // Same coordinates as the legs row. Its parts are not hidden, so this row shows at y
            // 200 from the start.
            charEditWindow.addUIPart(new UIPart(new Vector2(96, 200) + textOffset, "Armor", font, borderColor, null, "armorName"));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(168f, 200f), new Vector2(32f, 32f), "armor_change", "armor_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 200f), new Vector2(32f, 32f), "armor_change", "armor_next", 1));
            charEditWindow.addUIPart(new UIPart(new Vector2(188, 200), "0", "thickIcons2", borderColor, Color.Transparent, "num_armor"));
            ((Button)charEditWindow.uiPartsDict["armor_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["armor_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["armor_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["armor_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["armor_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["armor_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";

            // Text field keyed "customPart", preset to "head". It is tied to the "bodyPart"
            // dropdown list just below.
            UITextInput custom_label = new UITextInput("customPart", new Vector2(-8, 240), new Vector2(90, 24), "head", font, false, "", "", "", false, false, true, 0, 0f, -1, -1, 2f);
            charEditWindow.addUIPart(custom_label);
            custom_label.dropdownListToUse = "bodyPart";
            custom_label.textColor = borderColor;
            // Custom-row arrows sit at x 100 and x 200, leaving room between them for the
            // custom_name field.
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_prev", null, new Vector2(100f, 240f), new Vector2(32f, 32f), "custom_change", "custom_prev", -1));
            charEditWindow.addUIPart(new Button("ui_chargenArrowBtn_next", null, new Vector2(200f, 240f), new Vector2(32f, 32f), "custom_change", "custom_next", 1));
            // Starts at x 117 and is 80 wide, so it ends at x 197, just short of the next arrow at
            // 200. Its height 28 / 2 is integer division, giving 14. Unlike the other text fields
            // it uses the "generic" font at scale 1.
            UITextInput custom_name = new UITextInput("custom_name", new Vector2(117, 250), new Vector2(80, 28 / 2), "0", "generic", false, "", "", "customPart_entered", false, true, false, 0, 0f, -1, -1, 1f);
            charEditWindow.addUIPart(custom_name);
            ((Button)charEditWindow.uiPartsDict["custom_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["custom_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["custom_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["custom_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["custom_prev"]).hoverTexture = "ui_chargenArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["custom_next"]).hoverTexture = "ui_chargenArrowBtn_next_hover";
            // Only the text colour is set here. The field's own colour is left at whatever the
            // constructor gives it.
            custom_name.textColor = Color.Black;

            // The race name is a Button showing "Human". Its row at y 246 overlaps the custom row
            // at y 240, and the custom row is hidden at the end, so the race row is what shows
            // there.
            charEditWindow.addUIPart(new Button(new Vector2(62f, 246f), "Human", font, Globals.UI_stoneDarker, null, "raceName", -1, false));

            // Race arrows use the larger arrow textures and sit at x 6 and x 200, wider apart than
            // the other rows' arrows.
            charEditWindow.addUIPart(new Button("ui_chargenBigArrowBtn_prev", null, new Vector2(6f, 246f), new Vector2(32f, 32f), "race_change", "race_prev", -1, Color.White));
            charEditWindow.addUIPart(new Button("ui_chargenBigArrowBtn_next", null, new Vector2(200f, 246f), new Vector2(32f, 32f), "race_change", "race_next", 1, Color.White));
            ((Button)charEditWindow.uiPartsDict["race_prev"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["race_prev"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["race_next"]).hoverColor = textHoverColor;
            ((Button)charEditWindow.uiPartsDict["race_next"]).downColor = textDownColor;
            ((Button)charEditWindow.uiPartsDict["race_prev"]).hoverTexture = "ui_chargenBigArrowBtn_prev_hover";
            ((Button)charEditWindow.uiPartsDict["race_next"]).hoverTexture = "ui_chargenBigArrowBtn_next_hover";

            // Drawn at 110 × 30, but its hitbox is widened to 155 and moved 10 pixels left.
            // Measured from its x of 62, the hitbox spans from 52 to 207. It is also kept out of
            // button-cursor pointing and plays no sound effect.
            charEditWindow.uiPartsDict["raceName"].size = new Vector2(110, 30f);
            ((Button)charEditWindow.uiPartsDict["raceName"]).hoverColor_text = Globals.UI_stoneDark;
            ((Button)charEditWindow.uiPartsDict["raceName"]).canBePointedAtByButtonCursor = false;
            ((Button)charEditWindow.uiPartsDict["raceName"]).playFX = false;
            ((Button)charEditWindow.uiPartsDict["raceName"]).hitbox = new Vector2(155, 30f);
            ((Button)charEditWindow.uiPartsDict["raceName"]).hitboxOffset = new Vector2(-10, 0);

            // The "human" entry is read only after ContainsKey confirms it exists. Without it, the
            // race label and arrows are left with no tooltip.
            if (Data.actorTypes.ContainsKey("human"))
            {
                charEditWindow.uiPartsDict["raceName"].tooltipTitle = "Human";
                charEditWindow.uiPartsDict["raceName"].tooltip = Data.actorTypes["human"].description;

                // The race arrows repeat the label's description and title, so hovering either
                // arrow shows the same text.
                charEditWindow.uiPartsDict["race_prev"].tooltip = Data.actorTypes["human"].description;
                charEditWindow.uiPartsDict["race_next"].tooltip = Data.actorTypes["human"].description;
                charEditWindow.uiPartsDict["race_prev"].tooltipTitle = "Human";
                charEditWindow.uiPartsDict["race_next"].tooltipTitle = "Human";
            }

            // custom body part stuff
            charEditWindow.uiPartsDict["customPart"].visible = false;
            // Together with "customPart" above, the custom arrows and the custom_name field start
            // hidden. The custom row only appears once something sets these visible again.
            charEditWindow.uiPartsDict["custom_prev"].visible = false;
            charEditWindow.uiPartsDict["custom_next"].visible = false;
            charEditWindow.uiPartsDict["custom_name"].visible = false;
            // The second portrait, at y 168, also starts hidden, so only the first portrait shows
            // at first.
            charEditWindow.uiPartsDict["portrait2"].visible = false;

            // Registered last, after every part is added and configured. The window is still
            // invisible at this point.
            UIManager.I.addWindow(charEditWindow);
        }

        #endregion
    }
}
