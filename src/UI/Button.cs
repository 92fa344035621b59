/*
 * Button is a clickable UI part that reports hover, press, hold and release to InputManager as
 * action strings made from its action plus a suffix such as "_lm", "_rm", "_mm", "_hover",
 * "held_…_lm", "_heldRelease" or "_itemRelease". Each frame handleInput marks hover and applies
 * hover or down colours, then Draw swaps in hover texture, scale and pR/pG/pB, draws through the
 * base class and restores them. minorUpdates, run at the end of every Draw, resets colours and
 * clears hover, so handleInput must run before Draw each frame for any hover effect to show.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tactics.UI {
    public class Button : UIPart {
        //Graphics
        public int hoverTextureIDnum;
        public string hoverTexture {
            get { return _hoverTexture; }
            // Assigning the name also looks up its numeric ID in Game1.textures_IDs, which Draw
            // swaps in only when it is non-zero.
            set { _hoverTexture = value; hoverTextureIDnum = Game1.textures_IDs[value]; }
        }

        //Action
        public string action = "";
        public int IDnum = -1;
        public string value = "";
        string _hoverTexture = "";
        public bool animateOnlyOnHover = false;
        public bool hoverAction = false;
        public bool hoverActionCountsAsInteraction = true;
        public bool heldAction = false;
        public bool heldActionPreventsReleaseAction = true;
        /// <summary>
        /// Both intervals use the same units as ControlsManager.I.commandHeld, which the
        /// held-repeat test compares them against.
        /// </summary>
        public float heldActionInterval = 0.3f;
        public float heldActionInitialInterval = 0f;
        /// <summary>
        /// Reset to heldActionInitialInterval on each press and advanced by heldActionInterval on
        /// each repeat, so it also records how many repeats have fired.
        /// </summary>
        private float heldActionTimer = 0;
        /// <summary>
        /// When true, holding the input over a button that has an action no longer returns true by
        /// itself; only a fired action returns true.
        /// </summary>
        public bool dontInterceptClickExceptOnAction = false;
        public bool disabled = false;
        public bool showTooltipsWhenDisabled = false;

        //FX
        public string hoverFX = "sfx_ui_tk";
        public bool playFX = true;
        public string actionFX = "sfx_switchOption";

        //Colouring
        public Color upColor_text = Color.White;
        public Color upColor = Color.White;
        /// <summary>
        /// Transparent means "not set" for each of these six colours: each is applied only when it
        /// differs from Transparent.
        /// </summary>
        public Color hoverColor = Color.Transparent;
        public Color hoverColor_text = Color.Transparent;
        public Color downColor = Color.Transparent;
        public Color downColor_text = Color.Transparent;
        public Color disabledColor = Color.Transparent;
        public Color disabledColor_text = Color.Transparent;
        /// <summary>
        /// Added to outlineThickness when hover starts and subtracted in minorUpdates when it ends,
        /// so the net change stays zero once the pointer leaves.
        /// </summary>
        public int hoverOutlineThicknessMod = 0;
        public bool highlightOnHover = false;

        /// <summary>
        /// Scales around the centre: size 100x40 with 1.1 moves position by (-5,-2) and draws at
        /// 110x44.
        /// </summary>
        public float hoverScaleMult = 1;
        public string hoverpR = "";
        public string hoverpG = "";
        public string hoverpB = "";

        protected bool previousHover = false;
        /// <summary>
        /// Set by handleInput and cleared at the end of each Draw; previousHover carries the last
        /// frame's value into Update and the hover-start checks.
        /// </summary>
        protected bool hover = false;

        public Button() {
            this.position = Vector2.Zero;
            this.size = new Vector2();
            this.tooltip = "";
            this.texture = "";
        }

        /// <summary>
        /// When sourceRect or size is null, the texture name must be a key in Game1.textures, since
        /// both fall back to that texture's bounds.
        /// </summary>
        public Button(string texture, Rectangle? sourceRect, Vector2 position, Vector2? size = null, string action = "", string name = "", int ID = -1, Color? color = null, bool hoverAction = false, string tooltipTitle = "", string tooltip = "", string tooltipIcons = "") {
            this.texture = texture;
            this.position = position;
            this.interactive = true;

            if (!sourceRect.HasValue)
                this.sourceRect = Game1.textures[texture].Bounds;
            else
                this.sourceRect = sourceRect.Value;

            if (size.HasValue)
                this.size = size.Value;
            else
                this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);

            this.action = action;

            this.name = name;

            this.IDnum = ID;

            if (color.HasValue)
                this.color = color.Value;
            else
                this.color = Color.White;

            upColor_text = this.color;
            upColor = this.color;

            this.hoverAction = hoverAction;

            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;
        }

        /// <summary>
        /// Text variant: with no size given, an empty texture and non-empty text take their size
        /// from measuring the text with the named font; otherwise the texture's dimensions are
        /// used. Text colour defaults to black.
        /// </summary>
        public Button(string texture, Rectangle? sourceRect, Vector2 position, string text, string font, Vector2 textPosition, Color? textColor = null, Vector2? size = null, string action = "", string name = "", int ID = -1, Color? color = null, bool hoverAction = false, string tooltipTitle = "", string tooltip = "", string tooltipIcons = "") {
            this.texture = texture;
            this.position = position;
            this.interactive = true;

            if (!sourceRect.HasValue)
                this.sourceRect = Game1.textures[texture].Bounds;
            else
                this.sourceRect = sourceRect.Value;

            this.action = action;

            this.name = name;

            this.IDnum = ID;

            this.text = text;
            this.font = font;

            if (size.HasValue) {
                this.size = size.Value;
            } else {
                if (string.IsNullOrEmpty(texture) && text != "")
                    this.size = Game1.fonts[font].MeasureString(text);
                else
                    this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            }

            if (color.HasValue)
                this.color = color.Value;
            else
                this.color = Color.White;

            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;

            this.textPosition = textPosition;

            if (textColor.HasValue)
                this.textColor = textColor.Value;
            else
                this.textColor = Color.Black;

            upColor_text = this.textColor;
            upColor = this.color;

            this.hoverAction = hoverAction;
        }

        /// <summary>
        /// Chains with an empty texture and a zero size, then replaces size with the measured text
        /// so the hit area matches the label.
        /// </summary>
        public Button(Vector2 position, string text, string font, Color textColor, string action = "", string name = "", int ID = -1, bool hoverAction = false, Color? hoverColor_text = null, Color? downColor_text = null, Color? disabledColor_text = null, string tooltipTitle = "", string tooltip = "", string tooltipIcons = "") : this("", null, position, new Vector2(), action, name, ID, textColor, hoverAction, tooltipTitle, tooltip, tooltipIcons) {
            this.textColor = textColor;
            upColor_text = textColor;
            upColor = color;
            this.interactive = true;
            color = Color.White;

            this.text = text;
            this.font = font;
            this.size = Game1.fonts[font].MeasureString(text);
            this.textPosition = new Vector2();

            if (hoverColor_text.HasValue)
                this.hoverColor_text = hoverColor_text.Value;
            if (downColor_text.HasValue)
                this.downColor_text = downColor_text.Value;
            if (disabledColor_text.HasValue)
                this.disabledColor_text = disabledColor_text.Value;
        }

        /// <summary>
        /// With animateOnlyOnHover, an unhovered button keeps its source rectangle at the origin
        /// and skips base animation, so the animation restarts from the first frame each time hover
        /// begins. previousHover is used because hover is already cleared by Draw.
        /// </summary>
        public override bool Update(float elapsedTime) {
            if (animateOnlyOnHover) {
                if (previousHover) {
                    return base.Update(elapsedTime);
                } else {
                    sourceRect.X = 0;
                    sourceRect.Y = 0;
                    return false;
                }
            } else {
                return base.Update(elapsedTime);
            }
        }

        /// <summary>
        /// The hover changes are applied only for the base draw and then restored; without the
        /// restore, size would be multiplied by hoverScaleMult again on every frame.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth) {
            if (disabled) {
                if (disabledColor_text != Color.Transparent) textColor = disabledColor_text;
                if (disabledColor != Color.Transparent) color = disabledColor;
            }

            Vector2 cachedSize = size;
            Vector2 cachedPos = position;

            string cachedpR = pR;
            string cachedpG = pG;
            string cachedpB = pB;
            int cachedTextureID = textureIDnum;

            if (hover && interactive) {
                position += size * (1 - hoverScaleMult) / 2;
                size *= hoverScaleMult;
                if (hoverTextureIDnum != 0) textureIDnum = hoverTextureIDnum;
                pR = hoverpR;
                pG = hoverpG;
                pB = hoverpB;
            }

            base.Draw(parentPosition, depth);

            position = cachedPos;
            size = cachedSize;
            textureIDnum = cachedTextureID;
            pR = cachedpR;
            pG = cachedpG;
            pB = cachedpB;

            minorUpdates();
        }

        /// <summary>
        /// Same steps as the unmasked Draw, passing the mask through to the base class.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask) {
            if (disabled) {
                if (disabledColor_text != Color.Transparent) textColor = disabledColor_text;
                if (disabledColor != Color.Transparent) color = disabledColor;
            }

            Vector2 cachedSize = size;
            Vector2 cachedPos = position;

            string cachedpR = pR;
            string cachedpG = pG;
            string cachedpB = pB;
            int cachedTextureID = textureIDnum;

            if (hover && interactive) {
                position += size * (1 - hoverScaleMult) / 2;
                size *= hoverScaleMult;
                if (hoverTextureIDnum != 0) textureIDnum = hoverTextureIDnum;
                pR = hoverpR;
                pG = hoverpG;
                pB = hoverpB;
            }

            base.Draw(parentPosition, depth, mask);

            position = cachedPos;
            size = cachedSize;
            textureIDnum = cachedTextureID;
            pR = cachedpR;
            pG = cachedpG;
            pB = cachedpB;

            minorUpdates();
        }

        /// <summary>
        /// Colours return to the up colours after every draw, so hover, down and disabled colours
        /// last a single frame and must be reapplied each frame.
        /// </summary>
        protected void minorUpdates() {
            if (highlightOnHover) highlight = hover;
            textColor = upColor_text;
            color = upColor;
            if (!hover && previousHover) outlineThickness -= hoverOutlineThicknessMod;
            previousHover = hover;
            hover = false;
        }

        //Deal with interaction with inputs - overriden because handleUIPartInput needs excess code
        public override bool handleInput(Vector2 parentPosition) { return handleInput(parentPosition, "lm"); }
        /// <summary>
        /// Returns true when this button consumes the input.
        /// </summary>
        public override bool handleInput(Vector2 parentPosition, string inputKey) {
            if (!visible || hiddenByMask) return false;
            else if (disabled && !showTooltipsWhenDisabled) return false;

            // A disabled button that shows tooltips still runs base handling, with interactive
            // turned off for that call and restored afterwards, and never reports interaction.
            bool cachedInteractive = interactive;
            if (disabled) interactive = false;

            base.handleInput(parentPosition, inputKey);

            if (disabled) {
                interactive = cachedInteractive;
                return false;
            }

            if (interactive) {
                Game1.setCursor("handPoint", 1);
                hover = true;
                if (!previousHover) {
                    outlineThickness += hoverOutlineThicknessMod;
                    // The hover sound plays only when hover changes something visible: an outline
                    // change, a hover text or fill colour, or a hover texture.
                    if (!(hoverOutlineThicknessMod == 0 && !(hoverColor_text != Color.Transparent) && !(hoverColor != Color.Transparent)) || hoverTexture != "") { //if it doesn't not do anything... meh..
                        Camera.addFXtoQueue(hoverFX, "White", parentPosition + position + size / 2, true, -1, 0);
                    }
                }
            }

            // A fresh press restarts the repeat schedule.
            if (ControlsManager.I.commandPressed[inputKey]) heldActionTimer = heldActionInitialInterval;
            bool isThisTheUIPartButtonDown = ControlsManager.I.UIPartMouseDown == this;
            if (!interactive) isThisTheUIPartButtonDown = false;
            // Down colours apply only to the part ControlsManager records as pressed, while the
            // input is still held.
            if (ControlsManager.I.commandHeld[inputKey] > 0 && isThisTheUIPartButtonDown) {
                if (downColor_text != Color.Transparent) textColor = downColor_text;
                if (downColor != Color.Transparent) color = downColor;

                if (heldAction) {
                    // Example with initial 0 and interval 0.3: repeats fire once held exceeds 0.3,
                    // 0.6, 0.9 and so on; with initial 0.5 the first fires after 0.8.
                    if (ControlsManager.I.commandHeld[inputKey] > heldActionTimer + heldActionInterval) {
                        heldActionTimer += heldActionInterval;
                        // The repeat event always carries the "_lm" suffix, whatever inputKey is.
                        InputManager.I.handleUIPartInput("held_" + action + "_lm", name, IDnum, value, -1);
                    }
                }
            } else if (ControlsManager.I.UIPartMouseDown == null) {
                //So held down doesn't ping-pong colours when the mouse leaves the part
                if (interactive) {
                    if (hoverColor_text != Color.Transparent) textColor = hoverColor_text;
                    if (hoverColor != Color.Transparent) color = hoverColor;
                }
            }

            previousHover = hover;

            //Release heldTexture
            if (ControlsManager.I.commandReleased[inputKey] && InputManager.I.heldTexture != "") {
                // This fires on any release while a texture is being carried, whether or not this
                // button was pressed.
                InputManager.I.handleUIPartInput(action + "_heldRelease", name, IDnum, value, -1);
            }
            //Release heldItems
            if (ControlsManager.I.commandReleased[inputKey] && InputManager.I.heldItems.numOfItem("", false, false) > 0) {
                // Likewise fires on any release while items are held, so a button can act as a
                // drop target.
                InputManager.I.handleUIPartInput(action + "_itemRelease", name, IDnum, value, -1);
            }

            if (ControlsManager.I.commandReleased[inputKey] && isThisTheUIPartButtonDown) {
                // Example: with initial 0, the timer exceeds 0 once any repeat has fired, so that
                // release triggers no action; with initial 0.5, it takes two repeats (0.5 to 0.8
                // to 1.1, past 1.0).
                if (heldAction && heldActionPreventsReleaseAction)
                    if (heldActionTimer > heldActionInitialInterval * 2) return false;

                if (action != "") {
                    if (playFX) Camera.addFXtoQueue(actionFX, "White", parentPosition + position + size / 2, true, -1, 0);
                    InputManager.I.handleUIPartInput(action + "_lm", name, IDnum, value, -1);
                    return true;
                }
            } else if (ControlsManager.I.commandReleased["rm"] & isThisTheUIPartButtonDown) {
                if (action != "") {
                    InputManager.I.handleUIPartInput(action + "_rm", name, IDnum, value, -1);
                    return true;
                }
            } else if (ControlsManager.I.commandReleased["mm"] & isThisTheUIPartButtonDown) {
                if (action != "") {
                    InputManager.I.handleUIPartInput(action + "_mm", name, IDnum, value, -1);
                    return true;
                }
            } else if (hoverAction && ControlsManager.I.UIPartMouseDown == null) {
                if (action != "") {
                    InputManager.I.handleUIPartInput(action + "_hover", name, IDnum, value, -1);
                    return hoverActionCountsAsInteraction;
                }
            }

            //Don't pass any input down if you're interacting with the button
            if (!dontInterceptClickExceptOnAction)
                if (ControlsManager.I.commandHeld[inputKey] > 0 && action != "")
                    return true;
            // Nothing fired and the input is not being held on this button, so the input passes on
            // to other parts.
            return false;
        }
    }
}
