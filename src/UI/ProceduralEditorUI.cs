/*
 * Builds an editor window from an object's public instance fields, then writes edits back to game
 * data. setupEditor reads the fields of T by reflection. Each supported field type gets a control:
 * checkboxes for bools and SpriteEffects, and text inputs for strings, numbers, enums, colors,
 * lists and Lua scripts. Controls are keyed in uiPartsDict by field name. When setupEditor is
 * called again, any field whose control already exists only has that control's text or check
 * refreshed from the new object. applyChangeTo is the write path: it chooses a target from
 * editorType and IDToEdit and hands the field name and text to DataManager.assignValueFromString.
 * Palette edits are also copied into the palette texture and rebound to two shader effects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tactics.UI
{
    /// <summary>
    /// A Window whose contents depend on the fields of the type passed to setupEditor and on the
    /// editorType string given at construction.
    /// </summary>
    public class ProceduralEditorUI : Window
    {
        /// <summary>
        /// Key used by applyChangeTo to find the target object in Data.terrainTypes,
        /// Data.bodyStructures, Data.palettes or the zone's actors. For terrain types it is also
        /// stored as the value of each reaction button.
        /// </summary>
        public string IDToEdit;
        /// <summary>
        /// Index into the edited terrain type's reactions list. applyChangeTo uses it only for
        /// "eReaction_terrain", where it must be a valid index. setupEditor sets it to -1 when no
        /// index is passed.
        /// </summary>
        public int IDNumToEdit;

        /// <summary>
        /// Picks which header buttons setupEditor adds and which object applyChangeTo writes to.
        /// Any value not matched in either method gets only a close button and ignores edits.
        /// </summary>
        private string editorType = "";

        /// <summary>
        /// Sets up a window that can be dragged on both axes and has a 1 px white outline. No
        /// controls exist until setupEditor runs.
        /// </summary>
        public ProceduralEditorUI(string name, string editorType)
        {
            this.name = name;
            draggableX = true;
            draggableY = true;

            //OUTLINE
            outlineColor = Color.White;
            outlineThickness = 1;

            // Stored for later dispatch in setupEditor and applyChangeTo.
            this.editorType = editorType;
            switch (editorType)
            {
                case "terrainType":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses typeof(T) rather than the runtime type of thing, so only fields visible on T are
        /// listed. objectToEditID and IDNumToEdit are stored before any lookup, so the header
        /// buttons and later applyChangeTo calls all target the same object.
        /// </summary>
        public void setupEditor<T>(T thing, string objectToEditID, int IDNumToEdit = -1) where T : class
        {
            IDToEdit = objectToEditID;
            this.IDNumToEdit = IDNumToEdit;

            // Becomes true only when at least one new control is created. It decides between
            // building the header and reaction buttons and merely refreshing them.
            bool addButton = false;

            // Layout cursor starts at (5, 2). Each row adds amountToNext, so rows sit 16 px apart.
            Vector2 startPos = new Vector2(5, 2);
            Vector2 pos = new Vector2(5, 2);
            Vector2 amountToNext = new Vector2(0, 16);

            //Dimensions of the Fields and Spacing
            float startXString = 200;
            // Base width for string inputs. Number inputs use a quarter of it, 30 px.
            float startXNum = 120;
            float startYString = 13;

            // GetFields with no arguments returns only public fields, including static ones, which
            // are skipped on the next line.
            FieldInfo[] fields = typeof(T).GetFields();

            // True when the last created control opened a row that a second short control (bool,
            // SpriteEffects, float, int or palette string) may share. Example: bool A is placed at
            // (5,2) and sets the flag, and the cursor moves to (5,18). Bool B then moves the
            // cursor by (180,-16) to (185,2), on A's row, and clears the flag. After B the cursor
            // returns to (5,18), so a third bool starts a fresh row.
            bool addedOneSuccessfully = false;
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].IsStatic) continue;
                string name = fields[i].Name;
                // Refresh path: the control already exists, so only its displayed state is updated
                // and the layout cursor is not moved.
                if (uiPartsDict.ContainsKey(name))
                {
                    // Casts assume the existing control was built by the branches below for the
                    // same field type.
                    if (fields[i].FieldType == typeof(Boolean))
                        ((UICheckbox)uiPartsDict[name]).check = (Boolean)fields[i].GetValue(thing);
                    else if (fields[i].FieldType == typeof(SpriteEffects))
                        ((UICheckbox)uiPartsDict[name]).check = (SpriteEffects)fields[i].GetValue(thing) == SpriteEffects.FlipHorizontally;

                    else if ((fields[i].FieldType == typeof(String)) || (fields[i].FieldType == typeof(float)) || (fields[i].FieldType == typeof(int)) || (fields[i].FieldType == typeof(Element)) || (fields[i].FieldType == typeof(TerrainType.SpriteType)) || (fields[i].FieldType == typeof(TerrainType.wallSetStyle)))
                        uiPartsDict[name].text = fields[i].GetValue(thing).ToString();

                    else if (fields[i].FieldType == typeof(Color))
                    {
                        // Only R, G and B are shown, as "R, G, B". Alpha is not displayed.
                        string output = ((Color)fields[i].GetValue(thing)).R.ToString() + ", " + ((Color)fields[i].GetValue(thing)).G.ToString() + ", " + ((Color)fields[i].GetValue(thing)).B.ToString();
                        uiPartsDict[name].text = output;
                    }
                    else if (fields[i].FieldType == typeof(List<String>))
                    {
                        string str = "";
                        foreach (string st in (List<String>)fields[i].GetValue(thing))
                            str += st + ", ";
                        // Drops the trailing ", ". For example, [1, 2] builds "1, 2, " and becomes
                        // "1, 2". An empty list leaves "".
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        uiPartsDict[name].text = str;
                    }
                    else if (fields[i].FieldType == typeof(List<Element>))
                    {
                        string str = "";
                        foreach (Element e in (List<Element>)fields[i].GetValue(thing))
                            str += e.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        uiPartsDict[name].text = str;
                    }
                    else if (fields[i].FieldType == typeof(List<float>))
                    {
                        string str = "";
                        foreach (float st in (List<float>)fields[i].GetValue(thing))
                            str += st.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        uiPartsDict[name].text = str;
                    }
                    else if (fields[i].FieldType == typeof(List<int>))
                    {
                        string str = "";
                        foreach (int st in (List<int>)fields[i].GetValue(thing))
                            str += st.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        uiPartsDict[name].text = str;
                    }
                    else if (fields[i].FieldType == typeof(LuaRunner))
                    {
                        // The text input shows the runner's script string, not the runner itself.
                        uiPartsDict[name].text = ((LuaRunner)fields[i].GetValue(thing)).script;
                    }
                    // Exact type match, so prevText is synced only on plain UITextInput controls.
                    // This keeps prevText equal to the freshly loaded text.
                    if (uiPartsDict[name].GetType() == typeof(UITextInput))
                        ((UITextInput)uiPartsDict[name]).prevText = uiPartsDict[name].text;
                }
                else
                {
                    // Remembers whether the previous field opened a shareable row. The flag is
                    // then cleared so that any field that does not pair, including an unsupported
                    // type, ends the chance to share that row.
                    bool startedNewLine = addedOneSuccessfully;
                    bool addedThisOne = false;
                    addedOneSuccessfully = false;

                    if (fields[i].FieldType == typeof(Boolean))
                    {
                        addedThisOne = true;
                        // addedThisOne is always true here, so pairing depends only on
                        // startedNewLine.
                        if (startedNewLine && addedThisOne)
                            pos += new Vector2(180, -amountToNext.Y);
                        else
                            addedOneSuccessfully = true;
                        // Initial check comes from the field value. The control is named after the
                        // field so later refreshes and edits can find it.
                        addUIPart(new UICheckbox(name, pos, (Boolean)fields[i].GetValue(thing), name, "thickIconsRevise", Color.White, Color.Gold, this.name));
                    }
                    else if (fields[i].FieldType == typeof(SpriteEffects))
                    {
                        addedThisOne = true;
                        if (startedNewLine && addedThisOne)
                            pos += new Vector2(180, -amountToNext.Y);
                        else
                            addedOneSuccessfully = true;
                        // The checkbox is ticked only when the value is exactly FlipHorizontally.
                        addUIPart(new UICheckbox(name, pos, (SpriteEffects)fields[i].GetValue(thing) == SpriteEffects.FlipHorizontally, name, "thickIconsRevise", Color.White, Color.Gold, this.name));
                    }
                    else if (fields[i].FieldType == typeof(string))
                    {
                        // Full-width string input. Non-palette strings never pair and leave the
                        // row flag cleared.
                        UITextInput inputText = new UITextInput(name, pos, new Vector2(startXNum, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "string", this.name, false, true);
                        // Matches field names containing "palette" or "Palette", or exactly pR, pG
                        // or pB. These fields pair 210 px apart, are 40 px narrower and use the
                        // palette dropdown.
                        if (name.Contains("palette") || name.Contains("Palette") || name == "pR" || name == "pG" || name == "pB")
                        {
                            if (startedNewLine)
                            {
                                // The control was already built at the old cursor, so its position
                                // and the cursor are both shifted to keep them in step.
                                inputText.position += new Vector2(210, -amountToNext.Y);
                                pos += new Vector2(210, -amountToNext.Y);
                            }
                            else
                                addedOneSuccessfully = true;
                            inputText.size.X -= 40;
                            inputText.dropdownListToUse = "palette";
                        }
                        addUIPart(inputText);
                    }
                    else if (fields[i].FieldType == typeof(float))
                    {
                        addedThisOne = true;
                        if (startedNewLine && addedThisOne)
                            pos += new Vector2(180, -amountToNext.Y);
                        else
                            addedOneSuccessfully = true;
                        // Float input, 30 px wide. It differs from the int input below only in its
                        // boolean flags and type label.
                        addUIPart(new UITextInput(name, pos, new Vector2(startXNum/4, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "float", this.name, true, true, false));
                    }
                    else if (fields[i].FieldType == typeof(int))
                    {
                        addedThisOne = true;
                        if (startedNewLine && addedThisOne)
                            pos += new Vector2(180, -amountToNext.Y);
                        else
                            addedOneSuccessfully = true;
                        addUIPart(new UITextInput(name, pos, new Vector2(startXNum/4, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "int", this.name, true, false, false));
                    }
                    else if (fields[i].FieldType == typeof(Element))
                    {
                        // Enum-like fields show their ToString text and offer a dropdown list of
                        // choices.
                        UITextInput inputText = new UITextInput(name, pos, new Vector2(80, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "Element", this.name);
                        inputText.dropdownListToUse = "element";
                        addUIPart(inputText);
                    }
                    else if (fields[i].FieldType == typeof(TerrainType.SpriteType))
                    {
                        UITextInput inputText = new UITextInput(name, pos, new Vector2(startXString, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "spriteType", this.name);
                        inputText.dropdownListToUse = "terrainSpriteType";
                        addUIPart(inputText);
                    }
                    else if (fields[i].FieldType == typeof(TerrainType.wallSetStyle))
                    {
                        UITextInput inputText = new UITextInput(name, pos, new Vector2(startXString, startYString), fields[i].GetValue(thing).ToString(), "thickIconsRevise", false, name, "wallSetStyle", this.name);
                        inputText.dropdownListToUse = "terrainWallSetStyle";
                        addUIPart(inputText);
                    }
                    else if (fields[i].FieldType == typeof(Color))
                    {
                        string output = ((Color)fields[i].GetValue(thing)).R.ToString() + ", " + ((Color)fields[i].GetValue(thing)).G.ToString() + ", " + ((Color)fields[i].GetValue(thing)).B.ToString();
                        // Shows the same "R, G, B" text as the refresh path. representsColor marks
                        // the input as holding a color.
                        UITextInput inputText = new UITextInput(name, pos, new Vector2(100, startYString), output, "thickIconsRevise", false, name, "R, G, B", this.name, false, true);
                        inputText.representsColor = true;
                        addUIPart(inputText);
                    }
                    else if (fields[i].FieldType == typeof(List<String>))
                    {
                        string str = "";
                        foreach (string st in (List<String>)fields[i].GetValue(thing))
                            str += st + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        // List of strings gets the widest input, 280 px.
                        addUIPart(new UITextInput(name, pos, new Vector2(startXString + 80, startYString), str, "thickIconsRevise", false, name, "string1, string2, ...", this.name));
                    }
                    else if (fields[i].FieldType == typeof(List<Element>))
                    {
                        string str = "";
                        foreach (Element e in (List<Element>)fields[i].GetValue(thing))
                            str += e.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        addUIPart(new UITextInput(name, pos, new Vector2(startXString, startYString), str, "thickIconsRevise", false, name, "element1, element2, ...", this.name, false, false, true));
                    }
                    else if (fields[i].FieldType == typeof(List<float>))
                    {
                        string str = "";
                        foreach (float st in (List<float>)fields[i].GetValue(thing))
                            str += st.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        addUIPart(new UITextInput(name, pos, new Vector2(startXString, startYString), str, "thickIconsRevise", false, name, "float1, float2, ...", this.name, false, true));
                    }
                    else if (fields[i].FieldType == typeof(List<int>))
                    {
                        string str = "";
                        foreach (int st in (List<int>)fields[i].GetValue(thing))
                            str += st.ToString() + ", ";
                        if (str.Length > 2)
                            str = str.Remove(str.Length - 2, 2);
                        addUIPart(new UITextInput(name, pos, new Vector2(startXString, startYString), str, "thickIconsRevise", false, name, "int1, int2, ...", this.name));
                    }
                    else if (fields[i].FieldType == typeof(LuaRunner))
                    {
                        // Shows the runner's script text. The luaScripts dropdown is attached
                        // after the control is added to the window.
                        UITextInput txt = new UITextInput(name, pos, new Vector2(startXString, startYString), ((LuaRunner)fields[i].GetValue(thing)).script, "thickIconsRevise", false, name, "string", this.name, false, true);
                        addUIPart(txt);
                        txt.dropdownListToUse = "luaScripts";
                    }
                    else
                    {
                        // Unsupported field types get no control. The cursor does not move and
                        // addButton stays unchanged.
                        continue;
                    }
                    // Reached for every control created.
                    addButton = true;

                    // Every created control ends its row. A paired control went up 16 px first, so
                    // this returns the cursor to where it was before the pair's second member.
                    pos.X = startPos.X;
                    pos += amountToNext;
                }
            }

            // Header buttons are built only on a call that created controls. A pure refresh call
            // takes the else branch.
            if (addButton)
            {
                //Close Button
                addUIPart(new Button("ui_closeWindow", null, new Vector2(383, 3), null, "closeWindow", "closeWindow", -1, null, false, "", "Click to close the window.", ""));
                ((Button)uiPartsDict["closeWindow"]).value = name;

                // Actor editors get only a clipboard button, next to the close button.
                if (editorType == "actor")
                {
                    addUIPart(new Button("ui_clipboardBtn", null, new Vector2(360, 3), new Vector2(18, 18), "saveToClipboard_actor", "saveToClipboard_actor", -1, null, false, "", "Copy the data of the current type to the clipboard.", ""));
                    ((Button)uiPartsDict["saveToClipboard_actor"]).value = editorType;
                }

                // Terrain editors get save, duplicate, delete and clipboard buttons at x 340, 320,
                // 300 and 360, each tagged with editorType.
                if (editorType == "terrainType")
                {
                    addUIPart(new Button("ui_saveBtn", null, new Vector2(340, 3), new Vector2(18, 18), "saveEditorChanges", "saveEditorChanges", -1, null, false, "", "Saves changes to ALL edited objects of this type.", ""));
                    ((Button)uiPartsDict["saveEditorChanges"]).value = editorType;

                    addUIPart(new Button("ui_plusBtn", null, new Vector2(320, 3), new Vector2(18, 18), "duplicateEditedType", "duplicateEditedType", -1, null, false, "", "Duplicates the current type.", ""));
                    ((Button)uiPartsDict["duplicateEditedType"]).value = editorType;

                    addUIPart(new Button("ui_minusBtn", null, new Vector2(300, 3), new Vector2(18, 18), "deleteEditedType", "deleteEditedType", -1, null, false, "", "Delete the current type.", ""));
                    ((Button)uiPartsDict["deleteEditedType"]).value = editorType;

                    addUIPart(new Button("ui_clipboardBtn", null, new Vector2(360, 3), new Vector2(18, 18), "saveToClipboard", "saveToClipboard", -1, null, false, "", "Copy the data of the current type to the clipboard.", ""));
                    ((Button)uiPartsDict["saveToClipboard"]).value = editorType;

                    //ELEMENTAL REACTION EDITING BUTTONS FOR TERRAIN TYPES
                    //MAX OF 8 ALLOWED               
                    addUIPart(new Button("ui_eRxnBtn", null, pos, new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain0", 0, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain0"]).value = IDToEdit;
                    // Eight reaction buttons sit in a row at the cursor, 20 px apart, spanning 160
                    // px. Each has a name suffix and an integer argument from 0 to 7, and its
                    // value is the terrain ID.
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(20,0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain1", 1, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain1"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(40, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain2", 2, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain2"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(60, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain3", 3, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain3"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(80, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain4", 4, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain4"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(100, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain5", 5, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain5"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(120, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain6", 6, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain6"]).value = IDToEdit;
                    addUIPart(new Button("ui_eRxnBtn", null, pos + new Vector2(140, 0), new Vector2(18, 18), "editEReaction_terrain", "editEReaction_terrain7", 7, null, false, "", "Edit one of the elemental reactions.", ""));
                    ((Button)uiPartsDict["editEReaction_terrain7"]).value = IDToEdit;

                    // Buttons past the reaction count are grayed. Example: with 3 reactions,
                    // buttons 3 to 7 are gray and 0 to 2 keep their default color.
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 1) ((Button)uiPartsDict["editEReaction_terrain0"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 2) ((Button)uiPartsDict["editEReaction_terrain1"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 3) ((Button)uiPartsDict["editEReaction_terrain2"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 4) ((Button)uiPartsDict["editEReaction_terrain3"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 5) ((Button)uiPartsDict["editEReaction_terrain4"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 6) ((Button)uiPartsDict["editEReaction_terrain5"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 7) ((Button)uiPartsDict["editEReaction_terrain6"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 8) ((Button)uiPartsDict["editEReaction_terrain7"]).upColor = Color.Gray;

                    // Moves the cursor below the 18 px reaction buttons so the window height
                    // includes them.
                    pos.Y += amountToNext.Y + 8;
                }

                if (editorType == "palette")
                {
                    // Palette editors get a save button in the slot other editors use for the
                    // clipboard.
                    addUIPart(new Button("ui_saveBtn", null, new Vector2(360, 3), new Vector2(18, 18), "saveEditorChanges", "saveEditorChanges", -1, null, false, "", "Saves changes to ALL edited objects of this type.", ""));
                    ((Button)uiPartsDict["saveEditorChanges"]).value = editorType;
                }

                // Window height becomes the final cursor Y, so it grows with the number of rows.
                // Width is fixed at 400.
                size = pos;
                size.X = 400;
            }
            else
            {
                // Assumes the first setupEditor call on this window was for a terrain type and
                // built the eight reaction buttons. Buttons are retargeted to the new ID and set
                // back to white before graying by the new reaction count.
                if (editorType == "terrainType")
                {
                    ((Button)uiPartsDict["editEReaction_terrain0"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain1"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain2"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain3"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain4"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain5"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain6"]).value = IDToEdit;
                    ((Button)uiPartsDict["editEReaction_terrain7"]).value = IDToEdit;

                    ((Button)uiPartsDict["editEReaction_terrain0"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain1"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain2"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain3"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain4"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain5"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain6"]).upColor = Color.White;
                    ((Button)uiPartsDict["editEReaction_terrain7"]).upColor = Color.White;

                    // Same graying rule as on first build. The white reset above keeps a terrain
                    // with more reactions from inheriting gray from the previous one.
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 1) ((Button)uiPartsDict["editEReaction_terrain0"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 2) ((Button)uiPartsDict["editEReaction_terrain1"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 3) ((Button)uiPartsDict["editEReaction_terrain2"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 4) ((Button)uiPartsDict["editEReaction_terrain3"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 5) ((Button)uiPartsDict["editEReaction_terrain4"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 6) ((Button)uiPartsDict["editEReaction_terrain5"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 7) ((Button)uiPartsDict["editEReaction_terrain6"]).upColor = Color.Gray;
                    if (Data.terrainTypes[IDToEdit].reactions.Count < 8) ((Button)uiPartsDict["editEReaction_terrain7"]).upColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Writes one edited field back. IDchanged is the field name, which is also the control
        /// name, and newValue is the control's text. Each case picks a different target for
        /// assignValueFromString.
        /// </summary>
        public void applyChangeTo(string IDchanged, string newValue)
        {
            switch (editorType)
            {
                case "terrainType":
                    // Terrain types are looked up by IDToEdit, which must be a key of
                    // Data.terrainTypes.
                    DataManager.assignValueFromString<TerrainType>(Data.terrainTypes[IDToEdit], IDchanged, newValue, true);
                    break;
                case "actor":
                    // Actors are found through the zone manager by IDToEdit.
                    DataManager.assignValueFromString<Actor>(ZoneManager.I.getActor(IDToEdit), IDchanged, newValue, true);
                    // Changing ai_lua also switches the actor's running script to the new value,
                    // so the change takes effect immediately.
                    if (IDchanged == "ai_lua")
                        if (ZoneManager.I.getActor(IDToEdit) != null)
                            ZoneManager.I.getActor(IDToEdit).ai_lua.gotoScript(newValue);
                    break;
                case "bodyStructure":
                    DataManager.assignValueFromString<BodyStructure>(Data.bodyStructures[IDToEdit], IDchanged, newValue, true);
                    break;
                case "zone":
                    // Zone edits always go to the manager's current zone, whatever IDToEdit is.
                    DataManager.assignValueFromString<Zone>(ZoneManager.I.z, IDchanged, newValue, true);
                    break;
                case "eReaction_terrain":
                    // Targets one reaction of a terrain type, so IDNumToEdit must index an
                    // existing entry.
                    DataManager.assignValueFromString<ElementReaction>(Data.terrainTypes[IDToEdit].reactions[IDNumToEdit], IDchanged, newValue, true);
                    break;
                case "palette":

                    //EDIT THE EDIT PALETTE FILE
                    DataManager.assignValueFromString<Palette>(Data.editedPalette, IDchanged, newValue, true);
                    // Palette index to texture position: 32 palettes per band, and each band is
                    // four rows of one color each. Example: id 70 gives pX = 6, pR = 2 and pY = 8,
                    // so c1 to c4 are written to rows 8 to 11 of column 6.
                    int id = Data.palettes[IDToEdit];
                    int pX = id % 32; //Mod 32
                    int pR = id / 32;
                    int pY = pR * 4;
                    // The four colors are written after assignValueFromString, so the texture gets
                    // the just-edited values.
                    DataManager.setPixelColor(Globals.paletteFile, pX, pY + 0, Data.editedPalette.c1);
                    DataManager.setPixelColor(Globals.paletteFile, pX, pY + 1, Data.editedPalette.c2);
                    DataManager.setPixelColor(Globals.paletteFile, pX, pY + 2, Data.editedPalette.c3);
                    DataManager.setPixelColor(Globals.paletteFile, pX, pY + 3, Data.editedPalette.c4);

                    // The palette texture is set again on both effects so they sample the updated
                    // pixels.
                    Game1.colorSwap.Parameters["palette"].SetValue(Game1.textures[Globals.paletteFile]);
                    Game1.paletteLight.Parameters["palette"].SetValue(Game1.textures[Globals.paletteFile]);

                    break;
                default:
                    break;
            }
        }
    }
}
