/*
 * Builds the editor panel for map triggers as one piece of the partial InputManager class. The
 * panel is a draggable window that starts hidden and holds header buttons, trigger-wide settings
 * and two scrolling grids: one of effect rows and one of task rows. Controls are stored under
 * string keys in each container's uiPartsDict and carry string action names such as
 * "addNewTrigger" or "textInput_entered". Code that handles or reveals them must use exactly the
 * same strings. Each grid is filled with 99 hidden, prebuilt row groups, and every row button is
 * given its row index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;
using Steamworks;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Creates the window and both grids, then assigns them to buildTriggerWindow,
        /// buildTriggerEffectGrid and buildTriggerTaskGrid. A second call builds new parts and
        /// overwrites those fields.
        /// </summary>
        void setup_buildTriggerWindow ()
        {
            // Shared height of every text input below. Stacked inputs sit 14 px apart (16, 30,
            // 44), so a height of 13 leaves a 1 px gap between lines.
            float inputHeight = 13f;
            buildTriggerWindow = new Window (new Vector2 (120f, 20f), new Vector2 (300f, 110f), Globals.UI_windowColor_build, Color.White, 1, false, false);
            buildTriggerWindow.draggableX = true;
            buildTriggerWindow.draggableY = true;
            // The window is handed to UIManager right away but made invisible. It stays hidden
            // until something sets visible again.
            UIManager.I.addWindow (buildTriggerWindow);
            buildTriggerWindow.visible = false;

            //Effect grid
            buildTriggerEffectGrid = new UIGrid (new Vector2 (5, 120f), new Vector2 (298f, 65f), Vector2.One, 1, 1, false, new Vector2 (300f, 290f), "triggerEffects", null, Color.White);
            buildTriggerEffectGrid.scrollSpeed = 66;
            buildTriggerEffectGrid.canDragCells = true;
            // Each grid has its own drag action name, so a dragged cell can be told apart as an
            // effect or a task.
            buildTriggerEffectGrid.dragAction = "dragTriggerEffect";
            buildTriggerWindow.addUIPart(buildTriggerEffectGrid);

            //Task grid
            buildTriggerTaskGrid = new UIGrid (new Vector2 (5, 120f), new Vector2 (298f, 65f), Vector2.One, 1, 1, false, new Vector2 (300f, 290f), "triggerTasks", null, Color.White);
            buildTriggerTaskGrid.scrollSpeed = 66;
            buildTriggerTaskGrid.canDragCells = true;
            buildTriggerTaskGrid.dragAction = "dragTriggerTask";
            buildTriggerWindow.addUIPart(buildTriggerTaskGrid);

            //Add/remove trigger buttons.
            buildTriggerWindow.addUIPart(new Button("ui_plusBtn", null, new Vector2(78f, 2f), new Vector2(18f, 18f), "addNewTrigger", "addNewTrigger"));
            // Looking the button up right after adding it only works because it is stored under
            // the key passed as its last constructor argument.
            buildTriggerWindow.uiPartsDict["addNewTrigger"].text = "  New Trigger";
            buildTriggerWindow.uiPartsDict["addNewTrigger"].font = "debug";
            buildTriggerWindow.addUIPart(new Button("ui_minusBtn", null, new Vector2(198f, 2f), new Vector2(18f, 18f), "deleteTrigger", "deleteTrigger"));
            buildTriggerWindow.uiPartsDict["deleteTrigger"].text = "  Delete";
            buildTriggerWindow.uiPartsDict["deleteTrigger"].font = "debug";
            // Besides the two grids, only New Trigger, the "#" label, the ID number and the alias
            // input start visible. Delete, test and every control below start hidden.
            buildTriggerWindow.uiPartsDict["deleteTrigger"].visible = false;
            buildTriggerWindow.addUIPart(new Button("ui_undoBtn", null, new Vector2(278f, 2f), new Vector2(18f, 18f), "testTrigger", "testTrigger"));
            buildTriggerWindow.uiPartsDict["testTrigger"].visible = false;
            buildTriggerWindow.uiPartsDict["testTrigger"].tooltipTitle = "Test Trigger";
            // The test button keeps its tooltip title and text even while hidden, so they appear
            // as soon as it is shown.
            buildTriggerWindow.uiPartsDict["testTrigger"].tooltip = "Makes a save, runs the trigger, then loads the save 5s after the last Task starts.";

            //Add/remove task buttons.
            buildTriggerWindow.addUIPart(new Button("ui_plusBtn", null, new Vector2(11f, 20f), new Vector2(18f, 18f), "addNewTriggerTask", "addNewTriggerTask"));
            buildTriggerWindow.uiPartsDict["addNewTriggerTask"].text = "  Task";
            buildTriggerWindow.uiPartsDict["addNewTriggerTask"].font = "debug";
            buildTriggerWindow.uiPartsDict["addNewTriggerTask"].visible = false;

            // Shares the y offset of 20 with the task add and paste buttons, in the row under the
            // header.
            buildTriggerWindow.addUIPart(new Button("ui_plusBtn", null, new Vector2(1100f, 20f), new Vector2(18f, 18f), "addNewTriggerEffect", "addNewTriggerEffect"));
            buildTriggerWindow.uiPartsDict["addNewTriggerEffect"].text = " Effect";
            buildTriggerWindow.uiPartsDict["addNewTriggerEffect"].font = "debug";
            buildTriggerWindow.uiPartsDict["addNewTriggerEffect"].visible = false;

            // Sits in the same column as New Trigger (x 78), one row lower. It uses an icon with
            // empty text and a tooltip instead of a label.
            buildTriggerWindow.addUIPart(new Button("ui_clipboardBtn", null, new Vector2(78f, 20f), new Vector2(18f, 18f), "pasteNewTriggerTask", "pasteNewTriggerTask"));
            buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].text = "";
            buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].font = "debug";
            buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].visible = false;
            buildTriggerWindow.uiPartsDict["pasteNewTriggerTask"].tooltip = "Paste Task";
            buildTriggerWindow.addUIPart(new Button("ui_clipboardBtn", null, new Vector2(278f, 20f), new Vector2(18f, 18f), "saveToClipboard_trigger", "saveToClipboard_trigger"));
            buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].text = "";
            buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].font = "debug";
            buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].visible = false;
            buildTriggerWindow.uiPartsDict["saveToClipboard_trigger"].tooltip = "Copy Raw Trigger Data to Clipboard";

            // The "#" label and the part keyed "triggerIDnum" (starting as "0") sit left of the
            // alias input at x 16.
            buildTriggerWindow.addUIPart(new UIPart("", null, new Vector2(4f, 3f), "#", "generic", Vector2.Zero, Color.White, null));
            buildTriggerWindow.addUIPart(new UIPart("", null, new Vector2(11f, 3f), "0", "generic", Vector2.Zero, Color.White, null, "triggerIDnum"));
            buildTriggerWindow.addUIPart(new UITextInput("aliasID", new Vector2(16f, 4f), new Vector2(48f, inputHeight), "", "thickIconsRevise", false, "", "aliasID", "textInput_entered", false, true));
            // Trigger Only Once starts checked, so a new trigger fires once unless the box is
            // cleared.
            buildTriggerWindow.addUIPart(new UICheckbox("happensOnce", new Vector2(145f, 22f), startState:true, text: "Trigger Only Once", fontName: "smallStats"));
            buildTriggerWindow.uiPartsDict["happensOnce"].visible = false;

            //Task help
            string taskHelpStr = "Tasks use various data types.";
            taskHelpStr += "<n><color=Gold>#<color=>  is a number. (Ex: #speed)";
            taskHelpStr += "<n><color=Gold>?<color=>  is optional. (Ex: ?actorID)";
            taskHelpStr += "<n><color=Gold>XY<color=> is a coord or travel point.";
            taskHelpStr += "<n><color=SkyBlue>    Special values list:<color=>";
            taskHelpStr += "<n>These values are swapped in on trigger execution:";
            taskHelpStr += "<n><color=Gold>@X,@Y<color=> = coords (@X8.5,@Y6)";
            taskHelpStr += "<n><color=Gold>@T<color=> = travel point (@TA2)";
            taskHelpStr += "<n><color=Gold>@F<color=> = formula (@Fg:myVar-1)";
            taskHelpStr += "<n><color=Gold>@G<color=> = globalVar (@GmyVar)";
            taskHelpStr += "<n><color=Gold>@S<color=> = treat as string (@S47)";
            taskHelpStr += "<n><color=Gold>@A<color=> = ID of actor:";
            taskHelpStr += "<n><color=Gold>  @APlayer<color=> = player";
            taskHelpStr += "<n><color=Gold>  @ACurrent<color=> = current turn";
            taskHelpStr += "<n><color=Gold>  @ATrigger<color=> = trigger executer";
            taskHelpStr += "<n><color=Gold>  @ATalker<color=> = dialog speaker";
            taskHelpStr += "<n><color=Gold>@XYA<color=> gets coords of actor as above. (@XYAPlayer)";
            taskHelpStr += "<n><color=Gold>@XYI<color=> gets first coord of an item type. (@XYIc_bones1)";
            // The action name is empty and -1 replaces a row index. The title and taskHelpStr go
            // in the tooltip slots, the same slots that row buttons use for "Add XY" and its text.
            buildTriggerWindow.addUIPart(new Button("classIcon_unknown", null, new Vector2 (110f, 22f), new Vector2(16f, 16f), "", "taskHelp", -1, null, false, "<color=SkyBlue>Task Help<color=>", taskHelpStr, ""));
            buildTriggerWindow.uiPartsDict["taskHelp"].visible = false;

            //Triggered by
            buildTriggerWindow.addUIPart(new UITextInput("triggerElement", new Vector2(145, 41f), new Vector2(70f, inputHeight), "", "thickIconsRevise", false, "Triggered by", "Element", "textInput_entered", false, true));
            buildTriggerWindow.uiPartsDict["triggerElement"].visible = false;
            ((UITextInput)buildTriggerWindow.uiPartsDict["triggerElement"]).dropdownListToUse = "element";
            // Player Only also starts checked. Its tooltip says it matters only in combat.
            buildTriggerWindow.addUIPart(new UICheckbox("playerOnly", new Vector2(145f, 60f), startState: true, text: "Player Only", fontName: "smallStats"));
            buildTriggerWindow.uiPartsDict["playerOnly"].visible = false;
            buildTriggerWindow.uiPartsDict["playerOnly"].tooltip = "If checked, only triggers on the main player, not on any party member. Only relevant in combat.";
            
            //Trigger details.
            buildTriggerWindow.addUIPart(new UICheckbox("happensOnZoneEntry", new Vector2(11f, 41f), startState: false, text: "Trigger On Zone Entry", fontName: "smallStats"));
            buildTriggerWindow.uiPartsDict["happensOnZoneEntry"].visible = false;
            buildTriggerWindow.addUIPart(new UICheckbox("travelModeOnly", new Vector2(11f, 60f), startState: false, text: "Travel Mode Only", fontName: "smallStats"));
            buildTriggerWindow.uiPartsDict["travelModeOnly"].visible = false;
            // These two checkboxes pass startState, text and fontName by position, not by name.
            buildTriggerWindow.addUIPart(new UICheckbox("triggerForEveryStepInArea", new Vector2(11f, 79f), false, "Trigger On Every Step", "smallStats"));
            buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"].visible = false;
            buildTriggerWindow.uiPartsDict["triggerForEveryStepInArea"].tooltip = "If unchecked, trigger only fires when a party member first enters the trigger area, not once per step.";
            buildTriggerWindow.addUIPart(new UICheckbox("disableOnZoneEntry", new Vector2(145f, 79), false, "Disable On Zone Entry", "smallStats"));
            buildTriggerWindow.uiPartsDict["disableOnZoneEntry"].visible = false;
            buildTriggerWindow.uiPartsDict["disableOnZoneEntry"].tooltip = "Mark as triggered (but don't actually execute) every time zone is entered. For triggers that fire through dialog/other means.";
            // This window-level "fReq" does not clash with the per-row "fReq" inputs, because each
            // container keeps its own uiPartsDict.
            buildTriggerWindow.addUIPart(new UITextInput("fReq", new Vector2(11f, 100f), new Vector2(180f, inputHeight), "", "thickIconsRevise", false, "Req. Formula", "Must = greater than 0", "textInput_entered", false, true));
            buildTriggerWindow.uiPartsDict["fReq"].visible = false;

            //Down arrow.
            buildTriggerWindow.addUIPart(new UIPart("ui_downArrowBroad", null, new Vector2(126f, 443f), new Vector2(48f, 16f), "downArrow"));
            // The down arrow is also created hidden.
            buildTriggerWindow.uiPartsDict["downArrow"].visible = false;

            // Builds a fixed pool of 99 effect rows named "tE0" through "tE98". They are added to
            // the grid in index order, so the grid's child order matches i.
            for (int i = 0; i < 99; i++)
            {
                //Effect
                UIGroup group = new UIGroup(new Vector2(2f, 0f), new Vector2(280f, 60f), "tE" + i, null, Color.White);
                // Every row reuses the same part keys (effectID, sValue, fValue, …). This is
                // allowed only because each group holds its own dictionary. Code reading a row
                // must first pick the group, then the key.
                group.addUIPart(new UITextInput("effectID", new Vector2(2, 2f), new Vector2(110f, inputHeight), "", "thickIconsRevise", false, "", "effectID", "textInput_entered", false, true));
                ((UITextInput)group.uiPartsDict["effectID"]).dropdownListToUse = "trigger";
                group.addUIPart(new UITextInput("sValue", new Vector2(4f, 16f), new Vector2(200f, inputHeight), "", "thickIconsRevise", false, "s", "sValue", "textInput_entered", false, true));
                group.addUIPart(new UITextInput("sValue2", new Vector2(4, 30f), new Vector2(200f, inputHeight), "", "thickIconsRevise", false, "s2", "sValue2", "textInput_entered", false, true));
                // Starting values: fValue "0", fReq "1", x and y "-1", delay "0". A new or cleared
                // row shows these until edited.
                group.addUIPart(new UITextInput("fValue", new Vector2(125f, 2f), new Vector2(26, inputHeight), "0", "thickIconsRevise", false, "f", "fValue", "textInput_entered", true, true));
                group.addUIPart(new UITextInput("fReq", new Vector2(165f, 2f), new Vector2(30, inputHeight), "1", "thickIconsRevise", false, "fReq", "fReq", "textInput_entered", false, true));
                group.addUIPart(new UITextInput("xValue", new Vector2(17f, 44f), new Vector2(30f, inputHeight), "-1", "thickIconsRevise", false, "x", "", "textInput_entered", true));
                group.addUIPart(new UITextInput("yValue", new Vector2(67f, 44f), new Vector2(30f, inputHeight), "-1", "thickIconsRevise", false, "y", "", "textInput_entered", true));
                // The XY button gets the row index i, so its action can be tied to this row rather
                // than to all 99.
                group.addUIPart(new Button("ui_XYBtn", null, new Vector2(1f, 44f), new Vector2(13, 13), "setTriggerEffectXY", "setTriggerEffectXY", i, null, false, "", "Set XY", ""));
                group.addUIPart(new UITextInput("delay", new Vector2(140f, 44f), new Vector2(40f, inputHeight), "0", "thickIconsRevise", false, "@", "delay", "textInput_entered", true, true));
                group.addUIPart(new UICheckbox("bValue1", new Vector2(205f, 42f), startState: false, text: "b1", fontName: "smallStats"));
                group.addUIPart(new UICheckbox("bValue2", new Vector2(245f, 42), startState: false, text: "b2", fontName: "smallStats"));
 
                // The Duplicate and Remove buttons (x 230 and 252, 18 px wide, 4 px apart) also
                // carry i, which identifies the row they act on.
                group.addUIPart(new Button("ui_plusBtn", null, new Vector2(230f, 5f), new Vector2(18, 18), "duplicateTriggerEffect", "duplicateTriggerEffect", i, null, false, "", "Duplicate", ""));
                group.addUIPart(new Button("ui_minusBtn", null, new Vector2(252f, 5f), new Vector2(18, 18), "removeTriggerEffect", "removeTriggerEffect", i, null, false, "", "Remove", ""));
                // Rows start hidden. The pool sets the most rows the grid can hold, not how many
                // are in use.
                group.visible = false;
                buildTriggerEffectGrid.addUIPart(group);
            }

            //Task
            for (int i = 0; i < 99; i++)
            {
                // Unlike effect rows, task rows are 290 px wide, start at x 0, and get a black
                // fill texture behind their inputs.
                UIGroup group = new UIGroup(new Vector2(0f, 0f), new Vector2(290f, 60f), "tT" + i, Color.Black, Color.White);
                group.backgroundTexture = "ui_blackFill";
                group.addUIPart(new UITextInput("effectID", new Vector2(0, 2f), new Vector2(140f, inputHeight), "", "thickIconsRevise", false, "", "effectID", "textInput_entered", false, true));
                ((UITextInput)group.uiPartsDict["effectID"]).dropdownListToUse = "trigger";
                // The two wide data inputs (266 px) hold the task's values. The help text above
                // shows the @-prefixed forms that can be typed here.
                group.addUIPart(new UITextInput("data1", new Vector2(0, 16f), new Vector2(266f, inputHeight), "", "thickIconsRevise", false, "", "data1", "textInput_entered", false, true));
                group.addUIPart(new UITextInput("data2", new Vector2(0, 30f), new Vector2(266f, inputHeight), "", "thickIconsRevise", false, "", "data2", "textInput_entered", false, true));
                group.addUIPart(new UITextInput("fReq", new Vector2(156f, 2f), new Vector2(30, inputHeight), "1", "thickIconsRevise", false, "fReq", "fReq", "textInput_entered", false, true));
                // The task delay sits at x 220 on the bottom line, to the right of the four flag
                // checkboxes.
                group.addUIPart(new UITextInput("delay", new Vector2(220f, 44f), new Vector2(40f, inputHeight), "0", "thickIconsRevise", false, "@", "delay", "textInput_entered", true, true));
                group.addUIPart(new Button("ui_XYBtn", null, new Vector2(2f, 45f), new Vector2(13, 13), "setTriggerTaskXY", "setTriggerTaskXY", i, null, false, "Add XY", "Adds X,Y coordinates.", ""));
                // The TP button sits 16 px right of the XY button on the bottom line. Both carry
                // the row index i.
                group.addUIPart(new Button("ui_TPBtn", null, new Vector2(18f, 45f), new Vector2(13, 13), "setTriggerTaskTP", "setTriggerTaskTP", i, null, false, "Add TP", "Adds a travel point, which is substituted with that point's XY the instant the trigger fires.", ""));
                group.addUIPart(new UICheckbox("b1", new Vector2(55, 43f), startState: false, text: "b1", fontName: "smallStats"));
                // All four flag checkboxes get the same label offset. They are spaced 40 px apart
                // from x 55 to x 175.
                group.uiPartsDict["b1"].textPosition = new Vector2(17f, 3f);
                group.addUIPart(new UICheckbox("b2", new Vector2(95, 43f), startState: false, text: "b2", fontName: "smallStats"));
                group.uiPartsDict["b2"].textPosition = new Vector2(17f, 3f);
                group.addUIPart(new UICheckbox("b3", new Vector2(135, 43f), startState: false, text: "b3", fontName: "smallStats"));
                group.uiPartsDict["b3"].textPosition = new Vector2(17f, 3f);
                group.addUIPart(new UICheckbox("b4", new Vector2(175, 43f), startState: false, text: "b4", fontName: "smallStats"));
                group.uiPartsDict["b4"].textPosition = new Vector2(17f, 3f);
                // Duplicate, Remove and Copy sit 20 px apart (x 230, 250, 270) with 18 px icons,
                // leaving 2 px gaps. All three pass the row index i.
                group.addUIPart(new Button("ui_plusBtn", null, new Vector2(230f, 1f), new Vector2(18, 18), "duplicateTriggerTask", "duplicateTriggerTask", i, null, false, "", "Duplicate", ""));
                group.addUIPart(new Button("ui_minusBtn", null, new Vector2(250f, 1f), new Vector2(18, 18), "removeTriggerTask", "removeTriggerTask", i, null, false, "", "Remove", ""));
                group.addUIPart(new Button("ui_copyBtn", null, new Vector2(270f, 1f), new Vector2(18, 18), "copyTriggerTask", "copyTriggerTask", i, null, false, "", "Copy", ""));
                // The row is hidden before it is added, so the grid never shows unused rows.
                group.visible = false;
                buildTriggerTaskGrid.addUIPart(group);
            }
        }
    }
}
