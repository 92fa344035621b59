/*
 * A clickable two-state checkbox built on Button. Setting the check property swaps the textures
 * drawn for the box. The constructor fills in texture names, label text and the hit area, then
 * sets the starting state. On input, a press flips the state, plays a sound and reports the
 * action, the name and the new state as text to the input manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
    class UICheckbox : Button
    {
        public bool check
        {
            get { return _check; }
            // Swaps both the normal and hover texture names to match the state, so
            // "ui_checkboxChecked" pairs with "ui_checkboxChecked_hover".
            set
            {
                _check = value;
                if (_check)
                {
                    texture = textureChecked;
                    hoverTexture = textureChecked + "_hover";
                }
                else
                {
                    texture = textureUnchecked;
                    hoverTexture = textureUnchecked + "_hover";
                }
            }
        }
        private bool _check = false;
        private string textureUnchecked;
        private string textureChecked;
        public UICheckbox(string name, Vector2 position, bool startState = false, string text = "", string fontName = "smallStats", Color? textColor = null, Color? textColor_hover = null, string action = "checkboxToggled") : base()
        {
            this.name = name;
            this.position = position;
            this.textureChecked = "ui_checkboxChecked";
            this.textureUnchecked = "ui_checkboxUnchecked";
            this.size = new Vector2(18, 18);
            this.action = action;

            this.text = text;
            this.font = fontName;
            this.textPosition = new Vector2(21, 2);
            this.textColor = Color.White;
            if (textColor != null)
            {
                this.textColor = textColor.Value;
                this.upColor_text = textColor.Value;
            }
            if (textColor_hover != null)
            {
                hoverColor_text = textColor_hover.Value;
            }
            // With a label, the hit area covers the measured text plus its 21-pixel offset, so
            // text measuring 50 by 12 gives 71 by 12. Without a label it is just the 18-by-18 box.
            if (text != "")
                hitbox = Game1.fonts[fontName].MeasureString(text) + new Vector2(textPosition.X, 0);
            else
                hitbox = new Vector2(18, 18);
            // Goes through the property after both texture names are assigned, because the setter
            // reads them to pick the textures.
            this.check = startState;
            this.sourceRect = new Rectangle(0, 0, 18, 18);
            this.interactive = true;
        }
        public override bool handleInput(Vector2 parentPosition)
        {
            return handleInput(parentPosition, "lm");
        }
        public override bool handleInput(Vector2 parentPosition, string pushKeyNameOverride)
        {
            if (!visible)
                return false;
            string pushKeyName = pushKeyNameOverride;
            base.handleInput(parentPosition, pushKeyName);

            // Either the given push key or "rm" flips the state, and the new value is passed on as
            // "True" or "False".
            if (ControlsManager.I.commandPressed[pushKeyName] || ControlsManager.I.commandPressed["rm"])
            {
                check = !check;
                SoundManager.I.playSound("vfx3", 1.0f, 0f, 0f, false);
                InputManager.I.handleUIPartInput(action, name, -1f, check.ToString(), -1f);
            }
            return false;
        }
    }
}
