/*
 * Turns a markup string into positioned text runs, textures, special zones and deferred commands,
 * then draws them and can reveal them one step at a time. The string assignText overload first
 * clears everything through the parameterless assignText. It then splits the markup with
 * Game1.regexCarets and handles each tag in one switch. That switch moves a running cursor and
 * appends entries to parallel lists, and plain text is wrapped through UIManager.WrapText. Update
 * advances the reveal counters and runs commands once the reveal reaches their position, and Draw
 * reads the same counters to decide what to show. Each text list, and likewise each texture list,
 * must grow and shrink together so one index describes one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Tactics.Dialog;
namespace Tactics.UI
{
    public class UIDynamicText : Button
    {
        /// <summary>
        /// One text run per index, shared across texts, textColors, textSpeedMults, fonts and
        /// textPositions. Every append in this class pushes to all five lists together, because
        /// Draw, Update, getWidth and getHeight index them in lockstep. Positions are offsets from
        /// this element's position, not screen coordinates.
        /// </summary>
        List<String> texts;
        List<Color> textColors;
        List<float> textSpeedMults;
        List<String> fonts;
        List<Vector2> textPositions;
        /// <summary>
        /// One drawable image per index, shared across textures, sourceRects, texturePositions,
        /// textureSizes, the three palette-name lists and texturesRots. A null source rectangle is
        /// passed to drawTexture as-is. The palette lists hold names such as "pR", "pDead" or an
        /// actor's palette, not colours.
        /// </summary>
        List<String> textures;
        List<Rectangle?> sourceRects;
        List<Vector2> texturePositions, textureSizes;
        List<string> texturespR, texturespG, texturespB;
        List<float> texturesRots;
        /// <summary>
        /// Zones loaded by the specialZone tag, with their draw rectangles. The parameterless
        /// assignText removes each zone from ZoneManager.I.specialZones before clearing these
        /// lists, so zones from an old layout are not left registered there.
        /// </summary>
        List<ZoneManager.SpecialZone> specialZones;
        List<Vector2> specialZonePositions, specialZoneSizes;
        /// <summary>
        /// Raw "cmd=..." pieces and the cursor position where each was met. Update runs them one at
        /// a time once the reveal has reached their position. A leading command can also run at
        /// once at the end of assignText.
        /// </summary>
        List<String> commands;
        List<Vector2> commandPositions;
        /// <summary>
        /// Parent offset recorded at the start of each Draw. Update and executeCommand add it to
        /// position to place effects and damage numbers in screen space. Before the first Draw it
        /// is zero, so effects queued earlier land relative to the origin.
        /// </summary>
        Vector2 lastDrawnParentPosition;
        /// <summary>
        /// Pushes every text run further down in depth by multiples of the same 0.00000006 step
        /// that separates runs and textures in Draw.
        /// </summary>
        public float textDepthMod = 0;

        /// <summary>
        /// When false, Draw shows every run and texture whatever the counters hold, and isRevealed
        /// reports true.
        /// </summary>
        public bool dynamicReveal = false;
        bool reassignIndefinitely = false;
        /// <summary>
        /// An interval below zero turns timed reassignment off. When it is zero or more, Update
        /// stops revealing altogether and instead re-runs assignText with the stored text each time
        /// the timer passes the interval.
        /// </summary>
        float reassignIndefinitely_timer = -1, reassignIndefinitely_interval = -1;
        /// <summary>
        /// Reveal progress. textsRevealed indexes the run being typed out and lettersRevealed the
        /// next character in it. texturesRevealed counts textures already shown, and
        /// commandsRevealed counts commands already run. Draw and Update both depend on these four
        /// values staying in step with the lists.
        /// </summary>
        int textsRevealed = 0;
        int texturesRevealed = 0;
        int lettersRevealed = 0;
        int commandsRevealed = 0;
        /// <summary>
        /// While parsing, holds the multiplier set by the last speed tag and is copied into
        /// textSpeedMults for each new run. During the reveal, Update overwrites it with the
        /// multiplier of the run being typed.
        /// </summary>
        float currentTextSpeedMult = 1;
        float textSpeed = Globals.BASE_DIALOG_SPEED;
        string reassignIndefinitely_text = "", reassignIndefinitely_actorID = "";
        float reassignIndefinitely_maxWidth = 0;
        /// <summary>
        /// Scaled reveal time. assignText sets it to -1, so the first step waits slightly longer.
        /// Each time it passes revealTime, one letter or one texture is revealed, and pause
        /// commands push it below zero to delay the next step.
        /// </summary>
        float timer = 0;
        public float revealTime = 1;
        public bool playRevealFX = true;
        /// <summary>
        /// Effect queued per revealed letter and texture. A revealFX, rfx or vfx tag replaces it,
        /// and the reset in assignText does not restore the default.
        /// </summary>
        public string revealFX = "sfx_ui_click";

        /// <summary>
        /// Creates only the empty lists and leaves position, size and font at the Button defaults.
        /// Without a usable size, a later assignText needs an explicit maxWidth, because it falls
        /// back to size.X.
        /// </summary>
        public UIDynamicText()
        {
            texts = new List<string>();
            textColors = new List<Color>();
            fonts = new List<string>();
            textPositions = new List<Vector2>();
            textSpeedMults = new List<float>();
            specialZones = new List<ZoneManager.SpecialZone>();
            specialZonePositions = new List<Vector2>();
            specialZoneSizes = new List<Vector2>();

            textures = new List<string>();
            texturePositions = new List<Vector2>();
            textureSizes = new List<Vector2>();
            sourceRects = new List<Rectangle?>();
            texturespR = new List<string>();
            texturespG = new List<string>();
            texturespB = new List<string>();
            texturesRots = new List<float>();
            commands = new List<string>();
            commandPositions = new List<Vector2>();
            canBePointedAtByButtonCursor = false;
        }
        /// <summary>
        /// Text-only element that is not made interactive. Size stays unset here, so callers pass
        /// maxWidth to assignText or use the overload that also takes a size.
        /// </summary>
        public UIDynamicText(Vector2 position, string name = "", string font = "generic")
        {
            this.position = position;
            this.name = name;
            lastDrawnParentPosition = Vector2.Zero;

            texts = new List<string>();
            textColors = new List<Color>();
            fonts = new List<string>();
            textPositions = new List<Vector2>();
            textSpeedMults = new List<float>();
            specialZones = new List<ZoneManager.SpecialZone>();
            specialZonePositions = new List<Vector2>();
            specialZoneSizes = new List<Vector2>();

            textures = new List<string>();
            texturePositions = new List<Vector2>();
            textureSizes = new List<Vector2>();
            sourceRects = new List<Rectangle?>();
            texturespR = new List<string>();
            texturespG = new List<string>();
            texturespB = new List<string>();
            texturesRots = new List<float>();
            commands = new List<string>();
            commandPositions = new List<Vector2>();
            canBePointedAtByButtonCursor = false;
            this.font = font;
        }
        /// <summary>
        /// Adds a size, whose X becomes the wrap width whenever assignText gets a maxWidth of zero
        /// or less. It also sets whether the content is typed out over time.
        /// </summary>
        public UIDynamicText(Vector2 position, string name, string font, Vector2 size, bool dynamicReveal = false)
            : this(position, name, font)
        {
            this.size = size;
            this.dynamicReveal = dynamicReveal;
        }
        /// <summary>
        /// Texture-backed button that keeps the same markup machinery. When sourceRect or size is
        /// null, the texture is looked up in Game1.textures to take its bounds or dimensions, so
        /// the name must be a loaded texture in those cases.
        /// </summary>
        public UIDynamicText(string texture, Rectangle? sourceRect, Vector2 position,
            Vector2? size = null, String action = "", string name = "", int ID = -1, Color? color = null,
            bool hoverAction = false, string tooltipTitle = "", String tooltip = "", string tooltipIcons = "")
        {
            this.texture = texture;
            this.position = position;
            lastDrawnParentPosition = Vector2.Zero;

            texts = new List<string>();
            textColors = new List<Color>();
            fonts = new List<string>();
            textPositions = new List<Vector2>();
            textSpeedMults = new List<float>();
            specialZones = new List<ZoneManager.SpecialZone>();
            specialZonePositions = new List<Vector2>();
            specialZoneSizes = new List<Vector2>();

            textures = new List<string>();
            texturePositions = new List<Vector2>();
            textureSizes = new List<Vector2>();
            sourceRects = new List<Rectangle?>();
            texturespR = new List<string>();
            texturespG = new List<string>();
            texturespB = new List<string>();
            texturesRots = new List<float>();
            commands = new List<string>();
            commandPositions = new List<Vector2>();
            canBePointedAtByButtonCursor = false;
            this.interactive = true;

            if (!sourceRect.HasValue) this.sourceRect = Game1.textures[texture].Bounds; else this.sourceRect = sourceRect.Value;
            // With no explicit size, the button is exactly the texture's pixel size.
            if (size.HasValue) this.size = size.Value; else this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            this.action = action;
            this.name = name;
            this.IDnum = ID;

            if (color.HasValue) this.color = color.Value; else this.color = Color.White;
            upColor_text = this.color;
            upColor = this.color;
            this.hoverAction = hoverAction;
            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;
        }
        /// <summary>
        /// Texture button with a single text label. Default text colour is black and default tint
        /// is white, and the up colours are captured so hover states can return to them.
        /// </summary>
        public UIDynamicText(string texture, Rectangle? sourceRect, Vector2 position,
            string text, string font, Vector2 textPosition, Color? textColor = null,
            Vector2? size = null, string action = "", string name = "", int ID = -1, Color? color = null,
            bool hoverAction = false, string tooltipTitle = "", String tooltip = "", string tooltipIcons = "")
        {
            this.texture = texture;
            this.position = position;
            lastDrawnParentPosition = Vector2.Zero;

            texts = new List<string>();
            textColors = new List<Color>();
            fonts = new List<string>();
            textPositions = new List<Vector2>();
            textSpeedMults = new List<float>();
            specialZones = new List<ZoneManager.SpecialZone>();
            specialZonePositions = new List<Vector2>();
            specialZoneSizes = new List<Vector2>();

            textures = new List<string>();
            texturePositions = new List<Vector2>();
            textureSizes = new List<Vector2>();
            sourceRects = new List<Rectangle?>();
            texturespR = new List<string>();
            texturespG = new List<string>();
            texturespB = new List<string>();
            texturesRots = new List<float>();
            commands = new List<string>();
            commandPositions = new List<Vector2>();
            canBePointedAtByButtonCursor = false;
            this.interactive = true;

            if (!sourceRect.HasValue) this.sourceRect = Game1.textures[texture].Bounds; else this.sourceRect = sourceRect.Value;
            this.action = action;
            this.name = name;
            this.IDnum = ID;

            this.text = text;
            this.font = font;
            if (size.HasValue) this.size = size.Value; else
            {
                // Size falls back to the measured text only when no texture is given and the text
                // is non-empty. Otherwise the texture's dimensions are used.
                if (String.IsNullOrEmpty(texture) && text != "") this.size = Game1.fonts[font].MeasureString(text); 
                else this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            }

            if (color.HasValue) this.color = color.Value; else this.color = Color.White;
            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;
            this.textPosition = textPosition;
            if (textColor.HasValue) this.textColor = textColor.Value; else this.textColor = Color.Black;
            upColor_text = this.textColor;
            upColor = this.color;
            this.hoverAction = hoverAction;
        }
        /// <summary>
        /// Plain text button built by chaining to the texture constructor with an empty texture and
        /// a zero size. It then re-creates every list and measures its size from the text in the
        /// given font.
        /// </summary>
        public UIDynamicText(Vector2 position, string text, string font, Color textColor,
            String action = "", string name = "", int ID = -1, bool hoverAction = false,
            Color? hoverColor_text = null, Color? downColor_text = null, Color? disabledColor_text = null, string tooltipTitle = "", String tooltip = "", string tooltipIcons = "")
            : this("", null, position, Vector2.Zero, action, name, ID, textColor, hoverAction, tooltipTitle, tooltip, tooltipIcons)
        {
            this.textColor = textColor;
            this.upColor_text = textColor;
            // upColor takes the value color has at this point, which is textColor passed through
            // the chained call. Only afterwards is color reset to white.
            this.upColor = color;
            lastDrawnParentPosition = Vector2.Zero;

            texts = new List<string>();
            textColors = new List<Color>();
            fonts = new List<string>();
            textPositions = new List<Vector2>();
            textSpeedMults = new List<float>();
            specialZones = new List<ZoneManager.SpecialZone>();
            specialZonePositions = new List<Vector2>();
            specialZoneSizes = new List<Vector2>();

            textures = new List<string>();
            texturePositions = new List<Vector2>();
            textureSizes = new List<Vector2>();
            sourceRects = new List<Rectangle?>();
            texturespR = new List<string>();
            texturespG = new List<string>();
            texturespB = new List<string>();
            texturesRots = new List<float>();
            commands = new List<string>();
            commandPositions = new List<Vector2>();
            canBePointedAtByButtonCursor = false;
            this.interactive = true;

            this.color = Color.White;

            this.text = text;
            this.font = font;
            this.size = Game1.fonts[font].MeasureString(text);
            this.textPosition = Vector2.Zero;

            // Hover, down and disabled text colours are overwritten only when supplied, so omitted
            // ones keep whatever Button holds.
            if (hoverColor_text.HasValue) this.hoverColor_text = hoverColor_text.Value;
            if (downColor_text.HasValue) this.downColor_text = downColor_text.Value;
            if (disabledColor_text.HasValue) this.disabledColor_text = disabledColor_text.Value;
        }

        /// <summary>
        /// Advances the reveal by one step or more per call. The base update's result is discarded.
        /// The method returns true only once every run, texture and command is done and no timed
        /// reassignment is active.
        /// </summary>
        public override bool Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            bool txtFinished = textsRevealed >= texts.Count;
            bool texFinished = texturesRevealed >= textures.Count;
            bool cmdFinished = commandsRevealed >= commands.Count;

            // Timed reassignment takes over the element entirely. While an interval is set,
            // nothing is typed out, the content is rebuilt once the timer passes the interval, and
            // the method always reports unfinished.
            if (reassignIndefinitely_interval >= 0)
            {
                reassignIndefinitely_timer += elapsedTime;
                if (reassignIndefinitely_timer > reassignIndefinitely_interval)
                {
                    // Rank is passed as 0 and the stored interval is passed back, so the rebuilt
                    // content keeps reassigning.
                    assignText(reassignIndefinitely_text, reassignIndefinitely_maxWidth, reassignIndefinitely_actorID, 0, reassignIndefinitely_interval);
                    reassignIndefinitely_timer -= reassignIndefinitely_interval;
                }
                return false;
            }

            else if (txtFinished && texFinished && cmdFinished) return true;
            else
            {

                // A pending command fires when the next text run is either finished or has not
                // been passed yet. That means the command lies at or left of the run on the same
                // row, or on an earlier row. The same test is applied against the next texture,
                // using its vertical middle. Only one command runs per call, and the early return
                // makes the following ones wait for later calls.
                if (!cmdFinished)
                    if ((txtFinished || (commandPositions[commandsRevealed].X <= textPositions[textsRevealed].X && commandPositions[commandsRevealed].Y == textPositions[textsRevealed].Y) || commandPositions[commandsRevealed].Y < textPositions[textsRevealed].Y)
                        && ((texFinished || (commandPositions[commandsRevealed].X <= texturePositions[texturesRevealed].X && commandPositions[commandsRevealed].Y <= texturePositions[texturesRevealed].Y + textureSizes[texturesRevealed].Y / 2)) || (commandPositions[commandsRevealed].Y < texturePositions[texturesRevealed].Y)))
                    {
                        executeCommand(commands[commandsRevealed], commandPositions[commandsRevealed]);
                        commandsRevealed++;
                        return false;
                    }

                // Time is scaled by the current run's multiplier, the base dialog speed and the
                // global dialog speed. For example, with a product of 50 and revealTime 1, an
                // elapsedTime of 0.02 adds exactly one step per call. A run with speed 0.5 halves
                // that.
                timer += elapsedTime * currentTextSpeedMult * textSpeed * Globals.dialogSpeedMult;
                // A global speed of zero shows everything at once. revealAll leaves
                // commandsRevealed alone, so pending commands still fire, one per later call.
                if (Globals.dialogSpeedMult == 0) revealAll();
                // Each loop pass spends one revealTime on one step. A revealed texture zeroes the
                // timer and returns, so at most one texture appears per call and leftover time is
                // dropped.
                while (timer > revealTime)
                {
                    timer -= revealTime;
                    if (!texFinished)
                    {
                        // A texture goes before the next text when it sits at or before that run
                        // (not to its right and not below it), or when its vertical middle is
                        // above the run's top. After all text is done, every remaining texture
                        // qualifies in turn.
                        if ((txtFinished || (texturePositions[texturesRevealed].X <= textPositions[textsRevealed].X && texturePositions[texturesRevealed].Y <= textPositions[textsRevealed].Y)) || texturePositions[texturesRevealed].Y + textureSizes[texturesRevealed].Y / 2 < textPositions[textsRevealed].Y)
                        {
                            if (this.playRevealFX)
                                Camera.addFXtoQueue(revealFX, "White", lastDrawnParentPosition + position + texturePositions[texturesRevealed], false, -1, 0);
                            texturesRevealed++;
                            timer = 0;
                            return false;
                        }
                    }

                    // Reaching this point with text finished also means every texture is done,
                    // since the test above always passes once the text is finished.
                    if (txtFinished) return false;
                    
                    if (textsRevealed < texts.Count)
                    {
                        // The run's own multiplier replaces the current one, so the next timer
                        // increment uses this run's speed.
                        currentTextSpeedMult = textSpeedMults[textsRevealed];
                        {
                            // The reveal effect is placed at the width of the substring before the
                            // current letter. For "Hi there" with lettersRevealed 3, it measures
                            // "Hi " and queues the effect over the 't'. Spaces get no effect.
                            if (texts[textsRevealed].Length > lettersRevealed && texts[textsRevealed][lettersRevealed] != ' ')
                            {
                                Vector2 letterPos = Game1.fonts[fonts[textsRevealed]].MeasureString(texts[textsRevealed].Remove(lettersRevealed)); 
                                if (playRevealFX) Camera.addFXtoQueue(revealFX, "White", lastDrawnParentPosition + position + textPositions[textsRevealed] + new Vector2(letterPos.X, 0), true, -1, 0);
                            }
                            // A run of n letters takes n + 1 steps. At lettersRevealed == n, Draw
                            // already shows the whole run, and one more step moves to the next
                            // run. That extra step leaves a brief gap between runs.
                            lettersRevealed++;
                            if (lettersRevealed > texts[textsRevealed].Length)
                            {
                                textsRevealed++;
                                lettersRevealed = 0;
                                timer = 0;
                            }
                            // A run starting with "gDyn=" is skipped without typing, because Draw
                            // replaces its text with a global value every frame. Only one such run
                            // is skipped per step.
                            if (textsRevealed < texts.Count)
                                if (texts[textsRevealed].StartsWith("gDyn="))
                                {
                                    textsRevealed++;
                                    lettersRevealed = 0;
                                    timer = 0;
                                }
                        }
                    }
                    else
                    {
                        // Reached when an earlier pass of this loop in the same call consumed the
                        // last run.
                        txtFinished = true;
                        return false;
                    }
                }
                
                return false;
            }
        }

        #region drawing
        /// <summary>
        /// Renders runs, then textures, then special zones. The parent position is stored before
        /// the visibility check, so effects stay correctly placed even for a hidden element.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth)
        {
            lastDrawnParentPosition = parentPosition;

            if (!visible) return;
            Color color_original;

            for (int i = 0; i < texts.Count; i++)
            {
                string t = texts[i];
                // For a "gDyn=name" run, the name is taken after the first '=' and stripped of
                // whitespace with Game1.regexSpace. The global's current value is then shown. The
                // value is fetched on every draw, so it tracks changes without a reassign.
                if (t.StartsWith("gDyn="))
                {
                    string newGlobalVar = t.Split('=')[1];
                    newGlobalVar = Game1.regexSpace.Replace(newGlobalVar, "");
                    t = Game1.currentGameState.getGlobalVar(newGlobalVar).ToString();
                }

                // Runs beyond textsRevealed are not drawn, and the run being typed is cut to its
                // first lettersRevealed characters.
                if (dynamicReveal)
                {
                    if (textsRevealed < i) break;
                    if (textsRevealed == i && lettersRevealed < texts[i].Length)
                        t = t.Remove(lettersRevealed);
                }

                // Only runs whose colour equals the default up colour react to hover and
                // mouse-down. Runs coloured by a color tag keep their colour. The textColor field
                // is set before each drawText call and restored to upColor_text after drawing.
                textColor = textColors[i];
                if (textColor == upColor_text)
                {
                    if (ControlsManager.I.UIPartMouseDown == this && hover) textColor = downColor_text;
                    else if (hover) textColor = hoverColor_text;
                    else textColor = upColor_text;
                }

                // Worked depths with 3 textures and textDepthMod 0: run 0 sits at depth minus 4
                // steps of 0.00000006, while textures use depth minus 0, 1 and 2 steps. Every run
                // therefore gets a lower depth value than every texture.
                drawText(t, position + textPositions[i], fonts[i], parentPosition, depth - (i + textDepthMod) * 0.00000006f - (textures.Count + 1) * 0.00000006f);
            }

            // Tint is forced to white while drawing textures so the button colour does not tint
            // them, then restored.
            color_original = color;
            color = Color.White;
            for (int i = 0; i < textures.Count; i++)
            {
                // Textures with an index at or past texturesRevealed stay hidden. A bg tag inserts
                // at index 0, so that background is the first texture revealed.
                if (dynamicReveal && texturesRevealed <= i) break;

                drawTexture(textures[i], position + texturePositions[i], textureSizes[i], sourceRects[i], 
                    texturesRots[i], texturespR[i], texturespG[i], texturespB[i], 
                    parentPosition, depth - i * 0.00000006f, SpriteEffects.None, false);
            }
            color = color_original;

            // Special zones are drawn through the camera at their stored rectangles, without
            // adding position or parentPosition.
            for (int i = 0; i < specialZones.Count; i++)
            {
                Game1.camera.Draw(
                    new Rectangle((int)specialZonePositions[i].X, (int)specialZonePositions[i].Y, (int)specialZoneSizes[i].X, (int)specialZoneSizes[i].Y),
                    specialZones[i].position, specialZones[i].zone, -0.1f, specialZones[i].scale,
                    false, false, false, false, drawingSpecialZone: true);
            }

            textColor = upColor_text;
            lastScreenPos = position + parentPosition;
            minorUpdates();
        }
        /// <summary>
        /// The mask is ignored, so masked drawing behaves exactly like the unmasked overload.
        /// </summary>
        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            Draw(parentPosition, depth);
        }
        #endregion

        /// <summary>
        /// Resets the element to blank content, with every counter at zero and every list cleared.
        /// It also drops the element from UIManager.I.updatingUI, and the string overload re-adds
        /// it only if it needs updates. The timed-reassignment fields and revealFX are left
        /// untouched here.
        /// </summary>
        public void assignText()
        {
            texturesRevealed = 0;
            textsRevealed = 0;
            lettersRevealed = 0;
            commandsRevealed = 0;
            timer = -1;
            currentTextSpeedMult = 1;
            texts.Clear();
            textColors.Clear();
            textPositions.Clear();
            textSpeedMults.Clear();
            fonts.Clear();

            textures.Clear();
            textureSizes.Clear();
            sourceRects.Clear();
            texturesRots.Clear();
            texturePositions.Clear();
            texturespR.Clear();
            texturespG.Clear();
            texturespB.Clear();

            // Zones must leave ZoneManager's list before the local list is cleared, because
            // afterwards nothing here refers to them.
            foreach (var s in specialZones) ZoneManager.I.specialZones.Remove(s);
            specialZones.Clear();
            specialZonePositions.Clear();
            specialZoneSizes.Clear();

            if (UIManager.I.updatingUI.Contains(this))
            {
                UIManager.I.updatingUI.Remove(this);
            }

            commands.Clear();
            commandPositions.Clear();
        }
        /// <summary>
        /// Lays out markup from scratch. maxWidth of zero or less means size.X. actorID selects the
        /// actor for formulas and actor tags. rank is passed to formulas, and an interval of zero
        /// or more starts timed reassignment. A non-empty textOverride is laid out instead of text,
        /// while text itself stays stored for later reassignments.
        /// </summary>
        public void assignText(string text, float maxWidth = 0, String actorID = "", int rank = 1, float reassignIndefinitely_interval = -1, string textOverride = "")
        {
            this.assignText();
            // Empty text leaves the element blank and returns before any reassignment is set up,
            // so an interval passed with empty text does nothing.
            if (string.IsNullOrEmpty(text)) return;
            if (reassignIndefinitely_interval >= 0)
            {
                reassignIndefinitely = true;
                reassignIndefinitely_timer = 0;
                this.reassignIndefinitely_interval = reassignIndefinitely_interval;
            }
            // Stored before any override is applied, so Update and forceReassign rebuild from the
            // same original markup.
            reassignIndefinitely_text = text;
            reassignIndefinitely_maxWidth = maxWidth;
            reassignIndefinitely_actorID = actorID;

            string textOriginal = text;
            if (textOverride != "") text = textOverride;
            // Only elements that type out over time or reassign on a timer are put in updatingUI.
            if (dynamicReveal || reassignIndefinitely) if (!UIManager.I.updatingUI.Contains(this)) UIManager.I.updatingUI.Add(this);
            text.Replace("\n", "<n=>");
            // popoutPos is added to text run positions only. baseX, adjbaseX and adjYScaled set
            // it, and multi-line runs grow its Y. imgPopoutPos is added only to textures placed
            // after adjImgX or adjImgY.
            Vector2 popoutPos = Vector2.Zero, imgPopoutPos = Vector2.Zero;
            if (maxWidth <= 0)
                maxWidth = this.size.X;

            this.text = text;
            // Each piece is either plain text or a tag whose fields are separated by '='. A piece
            // whose first field matches no case falls to the default branch and is kept as text,
            // '=' characters included.
            string[] splitByCaret = Game1.regexCarets.Split(text);

            // The running cursor, relative to the element. Tags move it, and each text run
            // advances it by the run's width.
            Vector2 posOfNewline = Vector2.Zero;
            float lineHeight = 0;
            string font = this.font;
            // Colour and font carry over from piece to piece until a color or font tag changes
            // them.
            Color color = upColor_text;
            // Set true after each text run and false after most image tags. While true, the next
            // run is pulled a further half space plus one pixel left, and a pause attaches to the
            // last run's position.
            bool startOfLine = false;
            bool cutOff = false;
            foreach (string s in splitByCaret)
            {
                // Empty pieces are skipped. Once finalTextIf sets cutOff, every later piece is
                // skipped too.
                if (s == "" || cutOff) continue;
                string text2 = s;
                // Line height is measured from tall glyphs in the current font on every piece, so
                // a font change affects line breaks from the next piece on.
                lineHeight = Game1.fonts[font].MeasureString("WM8").Y;
                string[] splitByEqual = s.Split('=');
                // Any exception inside a tag handler is logged, and the parse stops. Entries added
                // so far stay, and the final command and speed reset below are skipped.
                try
                {
                    // Resolved once per piece and may be null. Tags that read it are written on
                    // the assumption that an actor is set.
                    Actor dialogActor = ZoneManager.I.getActor(actorID, true, false, true, false);
                    if (splitByEqual.Length > 0)
                    {
                        switch (splitByEqual[0])
                        {
                            // An unknown or missing font name falls back to the element's own
                            // font.
                            case "font":
                                text2 = "";
                                if (splitByEqual.Length > 1 && Game1.fonts.ContainsKey(splitByEqual[1])) font = splitByEqual[1];
                                else font = this.font;
                                break;
                            case "s1":
                            case "subtitle1":
                            case "sub1":
                                if (text.StartsWith("("))
                                    break;
                                if (Game1.fonts.ContainsKey(splitByEqual[1])) font = splitByEqual[1];
                                else font = this.font;
                                // Line count for the subtitle string is clamped to the range 2 to
                                // 4 by the number of pieces. With 3 pieces, min(4, 2) gives 2.
                                // With 10 pieces it gives 4. With 2 pieces, min gives 1 and max
                                // raises it to 2.
                                int numOfLines = 4;
                                numOfLines = System.Math.Min(numOfLines, splitByCaret.Length - 1);
                                numOfLines = System.Math.Max(numOfLines, 2);
                                // The generated string is trimmed two characters at a time from
                                // the front until it fits 4 pixels inside maxWidth, so the end of
                                // the string is what survives.
                                text2 = Tactics.Dialog.DialogNode.createDialogString(1, 1, dialogActor, 2, numOfLines);
                                while (Game1.fonts[font].MeasureString(text2).X > maxWidth - 4) text2 = text2.Remove(0, 2);
                                break;
                            // Starts a new line at the left edge and returns to the element's own
                            // font.
                            case "s2":
                            case "subtitle2":
                            case "sub2":
                                if (text.StartsWith("("))
                                    break;
                                posOfNewline.Y += lineHeight * 1;
                                posOfNewline.X = 0;
                                font = this.font;
                                text2 = "";
                                break;
                            // Affects only runs created after this tag. For example, speed=0.5
                            // halves their reveal rate, and a bare speed tag returns to 1.
                            case "speed":
                                text2 = "";
                                if (splitByEqual.Length == 1 || splitByEqual[1] == "") currentTextSpeedMult = 1;
                                else currentTextSpeedMult = float.Parse(splitByEqual[1]);
                                break;
                            // Becomes a "cmd=p=<seconds>" command, with 0.7 as the default.
                            // executeCommand subtracts five times the value from the reveal timer,
                            // so pause=0.7 sets the timer back by 3.5. Typing resumes once scaled
                            // time climbs back past revealTime.
                            case "p":
                            case "pause":
                                text2 = "";
                                float pauseTime = 0.7f;
                                if (splitByEqual.Length > 1 && splitByEqual[1] != "") pauseTime = float.Parse(splitByEqual[1]);
                                string newCommand = "cmd=p=" + pauseTime.ToString();
                                commands.Add(newCommand);
                                // The tiny X nudge places the command just right of a run starting
                                // at the same point. Update's `<=` test then fails until that run
                                // has been revealed, so the pause happens after it.
                                if (startOfLine)
                                    commandPositions.Add(textPositions[textPositions.Count - 1] + new Vector2(0.00001f, 0));
                                else
                                    commandPositions.Add(posOfNewline + new Vector2(0.00001f, 0));
                                break;
                            // Centres the title in the space left on the line. With maxWidth 200,
                            // cursor X 0 and a title 80 wide, X moves to 60. The trailing newline
                            // makes the text flow below continue on a fresh line.
                            case "title":
                                text2 = splitByEqual[1] + "\n";
                                posOfNewline.X += (maxWidth - posOfNewline.X - Game1.fonts[font].MeasureString(splitByEqual[1]).X) / 2;
                                break;
                            // Like title but moves a quarter of the free space. With the same
                            // numbers the title starts at 30.
                            case "indent":
                                text2 = splitByEqual[1] + "\n";
                                posOfNewline.X += (maxWidth - posOfNewline.X - Game1.fonts[font].MeasureString(splitByEqual[1]).X) / 4;
                                break;
                            // Block image centred on a new line. img_g reads the texture name from
                            // a global, and imgIf needs a positive formula result. An empty name
                            // or "0" adds nothing, and an unknown texture is logged and skipped.
                            case "imgBig":
                            case "imgHuge":
                            case "img":
                            case "image":
                            case "img_g":
                            case "imgIf":
                                text2 = "";
                                string imgIDtoAdd = splitByEqual[1];
                                if (splitByEqual[0] == "img_g") imgIDtoAdd = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                if (splitByEqual[0] == "imgIf")
                                {
                                    if (splitByEqual[2] == "") break;
                                    else if (new Formula(splitByEqual[2]).calculate(dialogActor) <= 0) break;
                                }
                                if (imgIDtoAdd == "" || imgIDtoAdd == "0") break;
                                if (!Game1.textures.ContainsKey(imgIDtoAdd))
                                {
                                    Game1.debug_error("No such texture as " + imgIDtoAdd);
                                    break;
                                }
                                // imgBig doubles and imgHuge triples the texture size.
                                float imgWidth = Game1.textures[imgIDtoAdd].Width, imgHeight = Game1.textures[imgIDtoAdd].Height;
                                if (splitByEqual[0] == "imgBig")
                                {
                                    imgWidth *= 2; imgHeight *= 2;
                                }
                                else if (splitByEqual[0] == "imgHuge")
                                {
                                    imgWidth *= 3; imgHeight *= 3;
                                }
                                // Worked layout: with lineHeight 12, maxWidth 200, cursor Y 0 and
                                // a 32 by 32 image, the image goes to (84, 12), and the cursor
                                // ends at (116, 44), the image's bottom-right.
                                posOfNewline.Y += lineHeight;
                                posOfNewline.X = (maxWidth - imgWidth) / 2;
                                textures.Add(imgIDtoAdd);
                                texturePositions.Add(posOfNewline + imgPopoutPos);
                                textureSizes.Add(new Vector2(imgWidth, imgHeight));
                                texturespR.Add("pR");
                                texturespG.Add("pG");
                                texturespB.Add("pB");
                                sourceRects.Add(null);
                                texturesRots.Add(0f);
                                posOfNewline.X += imgWidth;
                                posOfNewline.Y += imgHeight;
                                startOfLine = false;
                                break;
                            // Inline icon family. icon_action and icon_support look up the icon of
                            // an action or support ability in Data, so their field is an ID there
                            // rather than a texture name. Other variants need an existing texture.
                            case "thinIcon":
                            case "thinnerIcon":
                            case "icon":
                            case "icon_low":
                            case "iconLow":
                            case "icon_big":
                            case "iconBig":
                            case "iconBig_low":
                            case "icon_action":
                            case "icon_support":
                            case "icon_tiny":
                                text2 = "";
                                if (splitByEqual[1] == "") break;
                                if (splitByEqual[0] == "icon_action" || splitByEqual[0] == "icon_support") { }
                                else if (!Game1.textures.ContainsKey(splitByEqual[1])) break;
                                string iconImgID = splitByEqual[1];
                                if (splitByEqual[0] == "icon_action") iconImgID = Data.actions[splitByEqual[1]].icon;
                                if (splitByEqual[0] == "icon_support") iconImgID = Data.supportAbilities[splitByEqual[1]].icon;
                                if (!Game1.textures.ContainsKey(iconImgID)) break;

                                textures.Add(iconImgID);
                                // Advance width starts at the texture width. thinIcon takes 3 and
                                // thinnerIcon 5 off it, action and support icons add 2, and
                                // icon_tiny later takes 8 off.
                                float iconSpriteLength = Game1.textures[iconImgID].Width;
                                if (splitByEqual[0] == "thinIcon") iconSpriteLength -= 3;
                                if (splitByEqual[0] == "thinnerIcon") iconSpriteLength -= 5;
                                if (splitByEqual[0] == "icon_action" || splitByEqual[0] == "icon_support") iconSpriteLength += 2;
                                // Wraps when two icon widths would not fit. A 16-wide icon at X
                                // 190 with maxWidth 200 needs 222 and moves to the next line.
                                if (posOfNewline.X + iconSpriteLength * 2 > maxWidth)
                                {
                                    posOfNewline.Y += lineHeight;
                                    posOfNewline.X = 0;
                                }
                                // Icons sit 3 pixels left of the cursor, and thin ones 3 more. If
                                // that would start left of zero, the icon is pinned at 0 and the
                                // cursor pushed right by the overshoot.
                                Vector2 iconPos = posOfNewline - new Vector2(3, 0);
                                if (splitByEqual[0] == "thinIcon" || splitByEqual[0] == "thinnerIcon") iconPos.X -= 3;
                                if (iconPos.X < 0)
                                {
                                    posOfNewline.X += -iconPos.X;
                                    iconPos.X = 0;
                                }
                                // Low variants drop the icon 2 pixels and shift it 1 left.
                                // icon_tiny shifts it 4 left and 4 down.
                                if (splitByEqual[0] == "icon_low" || splitByEqual[0] == "iconLow" || splitByEqual[0] == "iconBig_low")
                                {
                                    iconPos.Y += 2;
                                    iconPos.X -= 1;
                                }
                                if (splitByEqual[0] == "icon_tiny")
                                {
                                    iconPos.X -= 4;
                                    iconSpriteLength -= 8;
                                    iconPos.Y += 4;
                                }
                                // Drawn size is doubled for big variants, halved for icon_tiny and
                                // natural otherwise. Action icons take their palettes from the
                                // action data, and other icons use the default palette names.
                                texturePositions.Add(iconPos + imgPopoutPos);
                                if (splitByEqual[0] == "icon_big" || splitByEqual[0] == "iconBig" || splitByEqual[0] == "iconBig_low")
                                    textureSizes.Add(new Vector2(Game1.textures[iconImgID].Width*2, Game1.textures[iconImgID].Height * 2));
                                else if (splitByEqual[0] == "icon_tiny")
                                    textureSizes.Add(new Vector2(Game1.textures[iconImgID].Width / 2, Game1.textures[iconImgID].Height / 2));
                                else
                                    textureSizes.Add(new Vector2(Game1.textures[iconImgID].Width, Game1.textures[iconImgID].Height));
                                if (splitByEqual[0] == "icon_action")
                                {
                                    texturespR.Add(Data.actions[splitByEqual[1]].icon_pR);
                                    texturespG.Add(Data.actions[splitByEqual[1]].icon_pG);
                                    texturespB.Add(Data.actions[splitByEqual[1]].icon_pB);
                                }
                                else
                                {
                                    texturespR.Add("pR");
                                    texturespG.Add("pG");
                                    texturespB.Add("pB");
                                }
                                sourceRects.Add(null);
                                texturesRots.Add(0f);
                                // Big variants advance the cursor twice, matching their doubled
                                // width.
                                if (splitByEqual[0] == "icon_big" || splitByEqual[0] == "iconBig")
                                    posOfNewline.X += iconSpriteLength;
                                posOfNewline.X += iconSpriteLength;
                                startOfLine = false;
                                break;
                            // Adds an icon through addIcon without wrapping. Its field must be a
                            // texture name, because addIcon skips unknown names.
                            case "iconNoWrap":
                                addIcon(splitByEqual[1], ref posOfNewline, maxWidth, lineHeight, 1, "pR", "pG", "pB", false);
                                text2 = "";
                                startOfLine = false;
                                break;
                            // Field 2 is a formula whose result becomes the horizontal fill
                            // fraction passed to addIcon. A result of 2.5 shows two full icons and
                            // a half one on a dark backdrop.
                            case "iconPercentWidth":
                            case "iconPW":
                                float ICpercWidthVal = new Formula(splitByEqual[2]).calculate(dialogActor, dialogActor, rank);
                                addIcon(splitByEqual[1], ref posOfNewline, maxWidth, lineHeight, 1, "pR", "pG", "pB", true, true, ICpercWidthVal);
                                text2 = "";
                                startOfLine = false;
                                break;
                            // A background icon centred on the cursor and raised by a quarter of
                            // its height. A copy of the cursor is passed, so the text that follows
                            // starts where it would have anyway.
                            case "iconBG":
                                Vector2 iconPos2=new Vector2(posOfNewline.X + 5 - Game1.textures[splitByEqual[1]].Width/2, posOfNewline.Y - Game1.textures[splitByEqual[1]].Height / 4);
                                addIcon(splitByEqual[1], ref iconPos2, maxWidth, lineHeight, 1, "pR", "pG", "pB", false, false);
                                text2 = "";
                                startOfLine = false;
                                break;
                            // Background images are inserted at index 0, so they are revealed
                            // first and get the highest depth of all textures. The gbg variants
                            // read the texture name from a global, where "0" means none. Unknown
                            // textures are logged and skipped.
                            case "bg":
                            case "bg1":
                            case "bg4":
                            case "background":
                            case "bgIf":
                            case "gbg":
                            case "gbgX0":
                                text2 = "";
                                if (!(splitByEqual.Length > 1)) break;
                                string bgIDtoAdd = splitByEqual[1];
                                if (bgIDtoAdd == "") break;
                                if (splitByEqual[0].StartsWith("gbg"))
                                {
                                    bgIDtoAdd = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                    if (bgIDtoAdd == "0") break;
                                }
                                if (!Game1.textures.ContainsKey(bgIDtoAdd))
                                {
                                    Game1.debug_error("No such texture as " + bgIDtoAdd);
                                    break;
                                }
                                Vector2 bgPopoutPos = posOfNewline;
                                // Horizontal placement is centred on the content laid out so far,
                                // treating the image as twice its texture width. With getWidth 200
                                // and a 50-wide texture, X = (200 - 100) / 2 - 4 = 46. gbgX0 pins
                                // it to the left edge instead.
                                bgPopoutPos.X = ((this.getWidth() - Game1.textures[bgIDtoAdd].Width * 2) / 2) - 4;
                                if (splitByEqual[0] == "gbgX0") bgPopoutPos.X = 0;
                                // bgIf needs a positive formula in field 2. Other variants read
                                // fields 2 and 3 as extra X and Y offsets when they are present.
                                if (splitByEqual[0] == "bgIf")
                                {
                                    if (splitByEqual[2] == "") break;
                                    if (new Formula(splitByEqual[2]).calculate(dialogActor) <= 0) break;
                                }
                                else if (splitByEqual.Length > 2) { bgPopoutPos.X += float.Parse(splitByEqual[2]); bgPopoutPos.Y += float.Parse(splitByEqual[3]); }
                                // Drawn at twice the texture size by default, four times for bg4
                                // and one time for bg1.
                                float bgmult = 2;
                                if (splitByEqual[0] == "bg4") bgmult = 4;
                                else if (splitByEqual[0] == "bg1") bgmult = 1;
                                textures.Insert(0, bgIDtoAdd);
                                texturePositions.Insert(0, bgPopoutPos + imgPopoutPos);
                                textureSizes.Insert(0, new Vector2(Game1.textures[bgIDtoAdd].Width, Game1.textures[bgIDtoAdd].Height) * bgmult);
                                texturespR.Insert(0, "pR");
                                texturespG.Insert(0, "pG");
                                texturespB.Insert(0, "pB");
                                sourceRects.Insert(0, null);
                                texturesRots.Insert(0, 0f);
                                startOfLine = false;
                                break;
                            // Damage badge with a given number. An "elemBG_" texture for the
                            // element sits behind the number, which uses the thickIconsDense font.
                            // At the start of a line the cursor first steps in by 12% of the badge
                            // width, then by 12% more in every case.
                            case "dmgDisplay_noMath":
                                string elemBG = "elemBG_" + splitByEqual[1];
                                float elemBGwidth = Game1.textures[elemBG].Width;
                                if (posOfNewline.X == 0) posOfNewline.X += elemBGwidth * 0.12f;
                                posOfNewline.X += elemBGwidth * 0.12f;
                                // Worked with a 20-wide badge at X 0: the cursor goes to 2.4, then
                                // 4.8, and the badge is placed at X 4.8 + 5 - 10 = -0.2. addIcon
                                // is told not to clamp, so the negative X stays.
                                Vector2 posOfElemBG = new Vector2(posOfNewline.X + 5 - elemBGwidth / 2, posOfNewline.Y - Game1.textures[elemBG].Height / 4);
                                addIcon(elemBG, ref posOfElemBG, maxWidth, lineHeight, 1, "pR", "pG", "pB", false, false);
                                text2 = "";
                                string mySign = splitByEqual[2];
                                // The number is appended as its own run directly, outside the
                                // wrapping path below. Each digit after the first moves it 3
                                // pixels left so the number stays roughly centred on the badge.
                                texts.Add(mySign);
                                textColors.Add(color);
                                textSpeedMults.Add(currentTextSpeedMult);
                                fonts.Add("thickIconsDense");
                                // With sign "12", the number goes at 4.8 - 2 - 3 = -0.2. The
                                // cursor then moves on by 32% of the badge width, to 11.2 in the
                                // example.
                                Vector2 posOfDmgNum = posOfNewline + popoutPos + new Vector2(-2 - (mySign.Length - 1) * 3, 0);
                                textPositions.Add(posOfDmgNum);
                                posOfNewline.X += elemBGwidth * 0.32f;
                                break;
                            // Like dmgDisplay_noMath, but the number comes from a formula and is
                            // rounded up. dmgDisplay_sign adds "+" to positive results, so 2.1
                            // shows "+3" and -2.1 shows "-2".
                            case "dmgDisplay_sign":
                            case "dmgDisplay":
                                string elemBG2 = "elemBG_" + splitByEqual[1];
                                float elemBGwidth2 = Game1.textures[elemBG2].Width;
                                if (posOfNewline.X == 0) posOfNewline.X += elemBGwidth2 * 0.12f;
                                posOfNewline.X += elemBGwidth2 * 0.12f;
                                Vector2 posOfElemBG2 = new Vector2(posOfNewline.X + 5 - elemBGwidth2 / 2, posOfNewline.Y - Game1.textures[elemBG2].Height / 4);
                                addIcon(elemBG2, ref posOfElemBG2, maxWidth, lineHeight, 1, "pR", "pG", "pB", false, false);
                                text2 = "";
                                float mathResult = new Formula(splitByEqual[2]).calculate(ZoneManager.I.getActor(actorID), null, rank);
                                double roundedUp = Math.Ceiling(mathResult);
                                string mySign2 = roundedUp.ToString();
                                if (splitByEqual[0] == "dmgDisplay_sign")
                                    if (mathResult > 0) mySign2 = mySign2.Insert(0, "+");
                                texts.Add(mySign2);
                                textColors.Add(color);
                                textSpeedMults.Add(currentTextSpeedMult);
                                fonts.Add("thickIconsDense");
                                Vector2 posOfDmgNum2 = posOfNewline + popoutPos + new Vector2(-2 - (mySign2.Length - 1) * 3, 0);
                                textPositions.Add(posOfDmgNum2);
                                posOfNewline.X += elemBGwidth2 * 0.32f;
                                break;
                            // Inline item sprite one tile in size. The item_global variants read
                            // the item ID from a global, and field 2 picks the sprite cell passed
                            // to getSourceRect. The line wraps first if a whole tile would
                            // overflow.
                            case "item_global":
                            case "item_global_low":
                            case "item":
                            case "item_low":
                                text2 = "";
                                string itemTypee = splitByEqual[1];
                                int subRectNum = 1;
                                if (splitByEqual.Length > 2) subRectNum = int.Parse(splitByEqual[2]);
                                if (splitByEqual[0].StartsWith("item_global")) itemTypee = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                if (posOfNewline.X + Game1.tileVector2.X > maxWidth)
                                {
                                    posOfNewline.Y += lineHeight;
                                    posOfNewline.X = 0;
                                }
                                if (!Data.itemTypes.ContainsKey(itemTypee))
                                {
                                    Game1.debug_error("No item '" + itemTypee + "' exists");
                                    break;
                                }
                                // Low variants shift only this sprite down 3 pixels. The cursor's
                                // Y is restored after the sprite is added.
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y += 3;
                                Item item = new Item(itemTypee);
                                if (!String.IsNullOrEmpty(Data.itemTypes[itemTypee].texture)) textures.Add(Data.itemTypes[itemTypee].texture);
                                else textures.Add("items");
                                // The sprite is centred half a tile left of the cursor and 1 pixel
                                // up. The cursor then advances half a tile plus 2.
                                texturePositions.Add(posOfNewline - new Vector2(Game1.tileVector2.X / 2, 1) + imgPopoutPos);
                                textureSizes.Add(Game1.tileVector2);
                                texturespR.Add(item.getpR());
                                texturespG.Add(item.getpG());
                                texturespB.Add(item.getpB());
                                sourceRects.Add(Data.itemTypes[itemTypee].getSourceRect(false, true, subRectNum));
                                texturesRots.Add(0f);
                                posOfNewline.X += Game1.tileVector2.X / 2 + 2;
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y -= 3;
                                startOfLine = false;
                                break;
                            // Item sprite at twice tile size. Items with a double horizontal
                            // sprite scale get two more tiles of width, and a double vertical
                            // scale takes one tile off the width. _low and _lower lower only this
                            // sprite, by 6 and 8 pixels.
                            case "itemBig":
                            case "itemBig_low":
                            case "itemBig_global":
                            case "itemBig_global_low":
                            case "itemBig_lower":
                            case "itemBig_global_lower":
                                text2 = "";
                                string itemType = splitByEqual[1];
                                int subRectNum2 = 1;
                                if (splitByEqual.Length > 2) subRectNum2 = int.Parse(splitByEqual[2]);
                                if (splitByEqual[0].StartsWith("itemBig_global")) itemType = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                if (posOfNewline.X + Game1.tileVector2.X > maxWidth)
                                {
                                    posOfNewline.Y += lineHeight;
                                    posOfNewline.X = 0;
                                }
                                if (!Data.itemTypes.ContainsKey(itemType))
                                {
                                    Game1.debug_error("No item '" + itemType + "' exists");
                                    break;
                                }
                                Vector2 sizee = Game1.tileVector2 * 2;
                                if (Data.itemTypes[itemType].spriteScaleMult.X == 2) sizee.X += Game1.tileSize * 2;
                                if (Data.itemTypes[itemType].spriteScaleMult.Y == 2) sizee.X -= Game1.tileSize;
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y += 6;
                                if (splitByEqual[0].EndsWith("_lower")) posOfNewline.Y += 8;
                                Item item2 = new Item(itemType);
                                if (!String.IsNullOrEmpty(Data.itemTypes[itemType].texture)) textures.Add(Data.itemTypes[itemType].texture);
                                else textures.Add("items");
                                // The sprite is offset up and left by a quarter of its own size.
                                // The cursor advances by one tile plus 2, less than the drawn
                                // width, so neighbours may overlap the sprite.
                                texturePositions.Add(posOfNewline - sizee/4 - new Vector2(0, 1) + imgPopoutPos);
                                textureSizes.Add(sizee);
                                texturespR.Add(item2.getpR());
                                texturespG.Add(item2.getpG());
                                texturespB.Add(item2.getpB());
                                sourceRects.Add(Data.itemTypes[itemType].getSourceRect(false, true, subRectNum2));
                                texturesRots.Add(0f);
                                posOfNewline.X += Game1.tileVector2.X + 2;
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y -= 6;
                                if (splitByEqual[0].EndsWith("_lower")) posOfNewline.Y -= 8;
                                startOfLine = false;
                                break;
                            // Inserts the item's name. The global variant logs a missing item and
                            // inserts nothing.
                            case "itemName_global":
                            case "itemName":
                                string itemName = "";
                                if (splitByEqual[0] == "itemName_global")
                                {
                                    if (!(Data.itemTypes.ContainsKey(Game1.currentGameState.getGlobalVar_string(splitByEqual[1])))) Game1.debug_error("No such item as " + splitByEqual[1]);
                                    else itemName = Data.itemTypes[Game1.currentGameState.getGlobalVar_string(splitByEqual[1])].name;
                                }
                                else itemName = Data.itemTypes[splitByEqual[1]].name;
                                text2 = itemName;
                                break;
                            // Inserts the item's value as a number. The global variant logs a
                            // missing item and shows 0.
                            case "itemValue_global":
                            case "itemValue":
                                float itemVal = 0;
                                if (splitByEqual[0] == "itemValue_global")
                                {
                                    if (!(Data.itemTypes.ContainsKey(Game1.currentGameState.getGlobalVar_string(splitByEqual[1])))) Game1.debug_error("No such item as " + splitByEqual[1]);
                                    else itemVal = Data.itemTypes[Game1.currentGameState.getGlobalVar_string(splitByEqual[1])].value;
                                }
                                else itemVal = Data.itemTypes[splitByEqual[1]].value;
                                text2 = itemVal.ToString();
                                break;
                            // Inserts the price for buying one of the item.
                            case "buyPrice":
                                float buyPrice = 0;
                                buyPrice = Data.itemTypes[splitByEqual[1]].getBuyPrice(1);
                                text2 = buyPrice.ToString();
                                break;
                            // Terrain tile sprite using the terrain type's own palettes and source
                            // cell. Big variants double its drawn size without changing how far
                            // the cursor moves.
                            case "terrain":
                            case "terrain_low":
                            case "terrainBig":
                            case "terrainBig_low":
                                text2 = "";
                                string terrainType = splitByEqual[1];
                                if (posOfNewline.X + Game1.tileVector2.X > maxWidth)
                                {
                                    posOfNewline.Y += lineHeight;
                                    posOfNewline.X = 0;
                                }
                                if (!Data.terrainTypes.ContainsKey(terrainType))
                                {
                                    Game1.debug_error("No terrain '" + terrainType + "' exists");
                                    break;
                                }
                                TerrainType terrainT = Data.terrainTypes[terrainType];
                                Vector2 terrainSize = Game1.tileVector2;
                                if (splitByEqual[0].Contains("Big")) terrainSize *= 2;
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y += 3;
                                if (!String.IsNullOrEmpty(terrainT.texture)) textures.Add(terrainT.texture);
                                else textures.Add("terrain");
                                texturePositions.Add(posOfNewline - new Vector2(Game1.tileVector2.X / 2, 1) + imgPopoutPos);
                                textureSizes.Add(terrainSize);
                                texturespR.Add(terrainT.pR);
                                texturespG.Add(terrainT.pG);
                                texturespB.Add(terrainT.pB);
                                sourceRects.Add(TerrainType.getSourceRect(terrainT.IDnum));
                                texturesRots.Add(0f);
                                posOfNewline.X += Game1.tileVector2.X / 2 + 2;
                                if (splitByEqual[0].EndsWith("_low")) posOfNewline.Y -= 3;
                                startOfLine = false;
                                break;
                            // Actor sprite or portrait. A numeric field is first resolved to a
                            // party actor, or for PFleet variants to a boat in the player fleet,
                            // at that index.
                            case "actor":
                            case "actor_low":
                            case "actorBig":
                            case "actorBig_low":
                            case "actorHuge":
                            case "actorHuge_low":
                            case "portrait":
                            case "portraitBig":
                            case "portraitHuge":
                            case "portraitCommodore":
                            case "portraitBigCommodore":
                            case "portraitHugeCommodore":
                            case "actorPFleet":
                            case "actorBigPFleet":
                            case "actorHugePFleet":
                                text2 = "";
                                string spriteID = "";
                                string actorTypeID = "";
                                string armorID = "";
                                string skinID = "";
                                string clothID = "";
                                Actor partyMember = null;
                                int pfleetID = 0;
                                if(int.TryParse(splitByEqual[1], out pfleetID))
                                {
                                    if (splitByEqual[0].Contains("PFleet")) splitByEqual[1] = FleetManager.I.getPlayerFleet().getBoats()[pfleetID].actorTypeID;
                                    else splitByEqual[1] = Game1.currentGameState.partyActors[pfleetID].ID;
                                }
                                // Commodore variants ignore the field and use the commodore of the
                                // fleet of the actor named by actorID.
                                if (splitByEqual[0].Contains("Commodore")) splitByEqual[1] = FleetManager.I.getFleet(ZoneManager.I.getActor(actorID)).getCommodore(true).ID;

                                // actor variants accept an actor type with a default sprite and
                                // use that type's palettes.
                                if (splitByEqual[0].StartsWith("actor"))
                                {
                                    if (Data.actorTypes.ContainsKey(splitByEqual[1]) && Data.actorTypes[splitByEqual[1]].defaultSprite != "")
                                    {
                                        actorTypeID = splitByEqual[1];
                                        spriteID = Data.actorTypes[actorTypeID].defaultSprite;
                                        armorID = Data.actorTypes[splitByEqual[1]].armorPalette;
                                        skinID = Data.actorTypes[splitByEqual[1]].skinPalette;
                                        clothID = Data.actorTypes[splitByEqual[1]].clothPalette;
                                    }
                                    else
                                    {
                                        partyMember = ZoneManager.I.getActor(splitByEqual[1]);
                                    }
                                }
                                // portrait variants need a live actor, whose own palettes are
                                // used, or a dead party actor, which is drawn with the "pDead"
                                // palette. Anything else adds nothing. The head body part supplies
                                // the base sprite.
                                if (splitByEqual[0].StartsWith("portrait"))
                                {
                                    if (ZoneManager.I.getActor(splitByEqual[1]) != null)
                                    {
                                        partyMember = ZoneManager.I.getActor(splitByEqual[1]);
                                        armorID = partyMember.armorPalette;
                                        skinID = partyMember.skinPalette;
                                        clothID = partyMember.clothPalette;
                                    }
                                    else if (Game1.currentGameState.getActor(ref Game1.currentGameState.partyActors_dead, splitByEqual[1]) != null)
                                    {
                                        partyMember = Game1.currentGameState.getActor(ref Game1.currentGameState.partyActors_dead, splitByEqual[1]);
                                        armorID = "pDead";
                                        skinID = "pDead";
                                        clothID = "pDead";
                                    }
                                    else break;
                                    actorTypeID = partyMember.actorTypeID;
                                    if (partyMember.getBodyPart("head") != null) spriteID = partyMember.getBodyPart("head").sprite;
                                    
                                }
                                if (spriteID == "") break;
                                if (!Game1.textures.ContainsKey(spriteID))
                                {
                                    Game1.debug_error("No such texture as " + spriteID);
                                    break;
                                }

                                // Worked size with tileSize 16 and extras of 8 and 16 gives 24 by
                                // 32. Big variants double that to 48 by 64 and Huge ones quadruple
                                // it, while the source cell stays 24 by 32. The line wraps if the
                                // full drawn width would overflow.
                                float length = Data.actorTypes[actorTypeID].baseSpriteExtraWidth + Game1.tileSize;
                                float height = Data.actorTypes[actorTypeID].baseSpriteExtraHeight + Game1.tileSize;

                                int l = (int)length;
                                int h = (int)height;
                                if (splitByEqual[0].Contains("Big"))
                                {
                                    length *= 2;
                                    height *= 2;
                                }
                                if (splitByEqual[0].Contains("Huge"))
                                {
                                    length *= 4;
                                    height *= 4;
                                }
                                if (posOfNewline.X + length > maxWidth)
                                {
                                    posOfNewline.Y += lineHeight;
                                    posOfNewline.X = 0;
                                }
                                // Portraits add a quarter of their size here and subtract it again
                                // below, so they sit exactly at the cursor. Actor sprites only
                                // subtract it: a 48 by 64 sprite is drawn at the cursor minus (12,
                                // 17).
                                Vector2 posOfPortrait = posOfNewline;
                                if (splitByEqual[0].Contains("_low")) posOfPortrait.Y += 6;
                                if (splitByEqual[0].StartsWith("portrait"))
                                    posOfPortrait += new Vector2(length / 4, height / 4 + 1);
                                Rectangle sourceRectt = new Rectangle(0, 0, l, h);
                                // Field 2 picks a facing row by stepping the source cell down
                                // whole cell heights, so row 2 of a 32-high cell starts at Y 64.
                                // Types flagged noFacingRotRows ignore it.
                                if (splitByEqual.Length > 2)
                                    if (!Data.actorTypes[actorTypeID].noFacingRotRows)
                                        sourceRectt.Y += h * int.Parse(splitByEqual[2]);

                                textures.Add(spriteID);
                                texturePositions.Add(posOfPortrait - new Vector2(length / 4, height / 4 + 1) + imgPopoutPos);
                                textureSizes.Add(new Vector2(length, height));
                                texturespR.Add(armorID);
                                texturespG.Add(skinID);
                                texturespB.Add(clothID);
                                sourceRects.Add(sourceRectt);
                                texturesRots.Add(0f);
                                if (splitByEqual[0].StartsWith("portrait"))
                                {
                                    if (splitByEqual[0].EndsWith("Full"))
                                    {
                                        foreach (BodyPart bp in partyMember.bodyParts.Values)
                                        {
                                            if (bp.sprite != "")
                                            {
                                                int destWidth = Game1.textures[bp.sprite].Width;
                                                int destHeight = Game1.textures[bp.sprite].Height;
                                                spriteID = partyMember.getBodyPart("face").sprite;
                                                textures.Add(bp.sprite);
                                                texturePositions.Add(posOfPortrait - new Vector2(destWidth / 4, destHeight / 4+1) + imgPopoutPos);
                                                textureSizes.Add(new Vector2(destWidth, destHeight));
                                                texturespR.Add(armorID);
                                                texturespG.Add(skinID);
                                                texturespB.Add(clothID);
                                                sourceRects.Add(new Rectangle(0, 0, destWidth, destHeight));
                                                texturesRots.Add(0f);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ordinary portraits add the face layer over the head,
                                        // with the same position, size and palettes.
                                        if (partyMember.getBodyPart("face") != null)
                                            if (partyMember.getBodyPart("face").sprite != "")
                                            {
                                                spriteID = partyMember.getBodyPart("face").sprite;
                                                textures.Add(spriteID);
                                                texturePositions.Add(posOfPortrait - new Vector2(length / 4, height / 4 + 1) + imgPopoutPos);
                                                textureSizes.Add(new Vector2(length, height));
                                                texturespR.Add(armorID);
                                                texturespG.Add(skinID);
                                                texturespB.Add(clothID);
                                                sourceRects.Add(new Rectangle(0, 0, l, h));
                                                texturesRots.Add(0f);
                                            }
                                    }
                                }
                                // The cursor advances by the drawn width plus 2 for every variant
                                // that got this far.
                                posOfNewline.X += length + 2;
                                startOfLine = false;
                                break;
                            // Divider line. When the cursor is mid-line it first drops a line,
                            // then 5 more pixels. The line is 3 pixels tall and 4 pixels above the
                            // new cursor, and br_brown uses the brown divider texture.
                            case "linebreak":
                            case "br":
                            case "lineBreak":
                            case "br_brown":
                                if (posOfNewline.X!=0) posOfNewline.Y += lineHeight;
                                posOfNewline.Y += 5;
                                posOfNewline.X = 0;
                                // Width defaults to 60% of maxWidth, so 120 of a 200-wide box, and
                                // field 1 can set it explicitly.
                                float width = maxWidth * 0.6f;
                                if (splitByEqual.Length > 1 && splitByEqual[1]!="") width = float.Parse(splitByEqual[1]);
                                if (splitByEqual[0] == "br_brown") textures.Add("breakLine_brown");
                                else textures.Add("breakLine");
                                texturePositions.Add(posOfNewline + new Vector2(0, -4) + imgPopoutPos);
                                textureSizes.Add(new Vector2(width, 3));
                                texturespR.Add("pR");
                                texturespG.Add("pG");
                                texturespB.Add("pB");
                                sourceRects.Add(null);
                                texturesRots.Add(0f);
                                text2 = "";
                                startOfLine = false;
                                break;
                            // Hard line break that keeps colour and font.
                            case "n":
                                posOfNewline.Y += lineHeight;
                                posOfNewline.X = 0;
                                text2 = "";
                                break;
                            // Half line break, rounded down, so a line height of 13 moves 6
                            // pixels.
                            case "hn":
                                posOfNewline.Y += (float)Math.Floor(lineHeight / 2);
                                posOfNewline.X = 0;
                                text2 = "";
                                break;
                            // Divider that does not drop a line first, and is shifted right by a
                            // quarter of maxWidth. Unlike linebreak, it reads field 1 without
                            // checking that it exists.
                            case "brAdj":
                                posOfNewline.Y += 5;
                                posOfNewline.X = 0;
                                float brWidth = maxWidth * 0.6f;
                                if (splitByEqual[1] != "") brWidth = float.Parse(splitByEqual[1]);
                                textures.Add("breakLine");
                                texturePositions.Add(posOfNewline + new Vector2(maxWidth / 4, -4) + imgPopoutPos);
                                textureSizes.Add(new Vector2(brWidth, 3));
                                texturespR.Add("pR");
                                texturespG.Add("pG");
                                texturespB.Add("pB");
                                sourceRects.Add(null);
                                texturesRots.Add(0f);

                                text2 = "";
                                break;
                            // Evaluates field 1 as a formula against the dialog's actor, or
                            // against none if it is not found. math keeps a trailing space.
                            // mathMin0 clamps at zero and mathInt floors, and both drop the space.
                            // For -2.5 the three give "-2.5 ", "0" and "-3".
                            case "math":
                            case "mathMin0":
                            case "mathInt":
                                if (splitByEqual.Length > 1)
                                {
                                    Formula f = new Formula(splitByEqual[1]);
                                    float result = 0;
                                    if (ZoneManager.I.getActor(actorID) != null)
                                        result = f.calculate(ZoneManager.I.getActor(actorID), null, rank, true);
                                    else result = f.calculate(null, null, rank, true);
                                    text2 = result.ToString();
                                    text2 += " ";
                                    startOfLine = false;
                                    if (splitByEqual[0] == "mathMin0")
                                    {
                                        float min0 = Math.Max(0, result);
                                        text2 = min0.ToString();
                                    }
                                    if (splitByEqual[0] == "mathInt")
                                    {
                                        double flooredResult = Math.Floor(result);
                                        text2 = flooredResult.ToString();
                                    }
                                }
                                else text2 = "";
                                break;
                            // Like math, but without the trailing space and without the last
                            // argument the other math tags pass to calculate.
                            case "mathDecimal":
                                Formula f2 = new Formula(splitByEqual[1]);
                                float result2 = f2.calculate(ZoneManager.I.getActor(actorID), null, rank);
                                text2 = result2.ToString();
                                break;
                            // Adds a copy of the formula result one pixel left and one down, in
                            // the colour named by field 2. The main run then flows normally,
                            // producing a shadowed number.
                            case "dropShadow_math":
                                if (splitByEqual.Length > 1)
                                {
                                    Formula f3 = new Formula(splitByEqual[1]);
                                    float result3 = 0;
                                    if (ZoneManager.I.getActor(actorID) != null)
                                        result3 = f3.calculate(ZoneManager.I.getActor(actorID), null, rank, true);
                                    else result3 = f3.calculate(null, null, rank, true);
                                    text2 = result3.ToString();
                                    text2 += " ";
                                }
                                else text2 = "";
                                textColors.Add(Data.getColor(splitByEqual[2]));
                                texts.Add(text2);
                                textSpeedMults.Add(currentTextSpeedMult);
                                fonts.Add(font);
                                textPositions.Add(posOfNewline + popoutPos + new Vector2(-1, 1));
                                break;
                            // Nudge the cursor by field 1 pixels. The wrap width is unaffected.
                            case "adjX":
                            case "xAdj":
                                text2 = "";
                                posOfNewline.X += float.Parse(splitByEqual[1]);
                                break;
                            case "adjY":
                            case "yAdj":
                                text2 = "";
                                posOfNewline.Y += float.Parse(splitByEqual[1]);
                                break;
                            // Offsets textures added after this tag, across the rest of the
                            // markup, not only the next one.
                            case "adjImgX":
                                text2 = "";
                                imgPopoutPos.X += float.Parse(splitByEqual[1]);
                                break;
                            case "adjImgY":
                                text2 = "";
                                imgPopoutPos.Y += float.Parse(splitByEqual[1]);
                                break;
                            // Absolute cursor placement relative to the element.
                            case "setX":
                                text2 = "";
                                posOfNewline.X = float.Parse(splitByEqual[1]);
                                break;
                            case "setY":
                                text2 = "";
                                posOfNewline.Y = float.Parse(splitByEqual[1]);
                                break;
                            // Sets both the cursor X and popoutPos.X. popoutPos.X is where wrapped
                            // lines restart, and it is also added to each later text run's X.
                            case "baseX":
                                text2 = "";
                                posOfNewline.X = float.Parse(splitByEqual[1]);
                                popoutPos.X = posOfNewline.X;
                                break;
                            case "adjbaseX":
                                text2 = "";
                                posOfNewline.X += float.Parse(splitByEqual[1]);
                                popoutPos.X += float.Parse(splitByEqual[1]);
                                break;
                            // Centres field 1 on the remaining line width, measured in the
                            // element's own font, not the current font.
                            case "center":
                            case "centerText":
                                text2 = splitByEqual[1];
                                posOfNewline.X += (maxWidth - Game1.fonts[this.font].MeasureString(text2).X) / 2;
                                break;
                            // Shifts every run, texture and command laid out so far by half the
                            // free width. With maxWidth 200 and content 150 wide, everything moves
                            // 25 right. Field 2 can replace the measured width, and field 1 snaps
                            // the shift through Data.getNearest. Entries after this tag and
                            // special zones do not move.
                            case "centerAll":
                                text2 = "";
                                float textWidth = getWidth();
                                if (splitByEqual.Length > 2 && splitByEqual[2]!="") textWidth = float.Parse(splitByEqual[2]);
                                float adjustZeroing = ((maxWidth - textWidth) / 2);
                                if (splitByEqual.Length > 1 && splitByEqual[1] != "") adjustZeroing = Data.getNearest(adjustZeroing, float.Parse(splitByEqual[1]));
                                for (int i = 0; i < textPositions.Count; i++)
                                {
                                    textPositions[i] = new Vector2(textPositions[i].X + adjustZeroing, textPositions[i].Y);
                                }
                                for (int i = 0; i < texturePositions.Count; i++)
                                {
                                    texturePositions[i] = new Vector2(texturePositions[i].X + adjustZeroing, texturePositions[i].Y);
                                }
                                for (int i = 0; i < commandPositions.Count; i++)
                                {
                                    commandPositions[i] = new Vector2(commandPositions[i].X + adjustZeroing, commandPositions[i].Y);
                                }

                                break;
                            // Strips whitespace from the first run. When it has two or more
                            // characters, every run moves left by a quarter of its width, less 2.
                            // This needs at least one run before the tag.
                            case "center2Digit":
                                text2 = "";
                                float adjustZeroing2 = 0;
                                texts[0] = Game1.regexSpace.Replace(texts[0], "");
                                if (texts[0].Length > 1) adjustZeroing2 = -(Game1.fonts[this.font].MeasureString(texts[0]).X / 4) + 2;
                                for (int i = 0; i < textPositions.Count; i++)
                                {
                                    textPositions[i] = new Vector2(textPositions[i].X + adjustZeroing2, textPositions[i].Y);
                                }
                                break;
                            // Moves text runs so the content's right edge meets size.X. The width
                            // is first rounded down to even, so 151 becomes 150 and with size.X
                            // 200 runs shift 50 right. Textures are not moved.
                            case "rightAdjusted":
                                text2 = "";
                                float rightEdge = getWidth();
                                rightEdge -= rightEdge % 2;
                                for (int i = 0; i < textPositions.Count; i++)
                                {
                                    textPositions[i] = new Vector2(textPositions[i].X - rightEdge + this.size.X, textPositions[i].Y);
                                }
                                break;
                            // Adds a side margin of a quarter of the screen width beyond 800, so
                            // 1000 gives 50. Any screen scale above 1 gives a flat 20 instead. The
                            // wrap width shrinks by both margins.
                            case "adjXScaled":
                                text2 = "";
                                float xAdjustScaled = System.Math.Max(0f, (Game1.scaledScreenRectangle.Width - 800f) * 0.25f);
                                if (Globals.screenScale > 1) xAdjustScaled = 20;
                                posOfNewline.X += xAdjustScaled;
                                maxWidth -= xAdjustScaled * 2;
                                break;
                            // At screen scales above 1, the cursor and text offset both jump to Y
                            // -90.
                            case "adjYScaled":
                                text2 = "";
                                if (Globals.screenScale > 1)
                                {
                                    posOfNewline.Y = -90;
                                    popoutPos.Y = -90;
                                }
                                break;
                            case "adjMaxWidth":
                                maxWidth += float.Parse(splitByEqual[1]);
                                text2 = "";
                                break;
                            // Adds a copy two pixels right and down in the colour from field 2.
                            // The same text then flows normally on top.
                            case "dropShadow":
                                textColors.Add(Data.getColor(splitByEqual[2]));
                                texts.Add(splitByEqual[1]);
                                textSpeedMults.Add(currentTextSpeedMult);
                                fonts.Add(font);
                                textPositions.Add(posOfNewline + popoutPos + new Vector2(2, 2));
                                text2 = splitByEqual[1];
                                break;
                            // Shows field 1 only when formula field 2 is positive.
                            case "textIf":
                                text2 = "";
                                Formula f4 = new Formula(splitByEqual[2]);
                                if (f4.calculate(dialogActor, null, rank, true) > 0) text2 = splitByEqual[1];
                                break;
                            // Chooses field 1 when formula field 3 is positive, otherwise field 2.
                            case "textIf2":
                            case "textIfElse":
                                text2 = "";
                                Formula f5 = new Formula(splitByEqual[3]);
                                if (f5.calculate(dialogActor, null, rank, true) > 0) text2 = splitByEqual[1];
                                else text2 = splitByEqual[2];
                                break;
                            // When formula field 2 is positive, field 1 is shown and every later
                            // piece is skipped.
                            case "finalTextIf":
                            case "textIfFinal":
                                text2 = "";
                                Formula f6 = new Formula(splitByEqual[2]);
                                if (f6.calculate(dialogActor, null, rank, true) > 0)
                                {
                                    text2 = splitByEqual[1];
                                    cutOff = true;
                                }
                                break;
                            // Chooses one option from field 1, split with Game1.regexFslash, using
                            // the shared Game1.random.
                            case "rand":
                                text2 = "";
                                string[] random = Game1.regexFslash.Split(splitByEqual[1]);
                                text2 = random[Game1.random.Next(0, random.Length)];
                                break;
                            // Replaces the shared Game1.random with a generator seeded from the
                            // actor ID and the day count. The same actor gets the same pick within
                            // that span, and later users of Game1.random continue from this seed.
                            case "randset":
                            case "randSet":
                            case "randSeed":
                                text2 = "";
                                Game1.random = new Random(actorID.GetHashCode() + (int)(Game1.currentGameState.worldTime_days / 6));//our random wordlist changes every week
                                string[] random2 = Game1.regexFslash.Split(splitByEqual[1]);
                                text2 = random2[Game1.random.Next(0, random2.Length)];
                                break;
                            // Seeds only from the actor ID, so the same actor always gets the same
                            // option in a run.
                            case "randSetID":
                            case "randSeedID":
                                text2 = "";
                                Game1.random = new Random(actorID.GetHashCode());
                                string[] random3 = Game1.regexFslash.Split(splitByEqual[1]);
                                text2 = random3[Game1.random.Next(0, random3.Length)];
                                break;
                            // A bare color tag returns to the default colour, which makes later
                            // runs respond to hover again.
                            case "color":
                                text2 = "";
                                color = upColor_text;
                                if (splitByEqual.Length>1 && splitByEqual[1] != "") color = Data.getColor(splitByEqual[1]);
                                
                                break;
                            // Inserts the binding of the named command. The keybindsPadOrNot
                            // variant picks field 1 when a pad is in use and field 2 otherwise.
                            case "keybind":
                                text2 = ControlsManager.I.getKeyStringOfCommand(splitByEqual[1]);
                                break;
                            case "keybindsPadOrNot":
                                if (ControlsManager.I.padInsteadOfKeyboard) text2 = ControlsManager.I.getKeyStringOfCommand(splitByEqual[1]);
                                else text2 = ControlsManager.I.getKeyStringOfCommand(splitByEqual[2]);
                                break;
                            case "gameTime":
                                text2 = GameState.convertGameTimeToString((int)Game1.currentGameState.gameTime);
                                break;
                            // First option for a male dialog actor, second otherwise. pmf makes
                            // the same choice for the player.
                            case "m/f":
                            case "mf":
                            case "gender":
                            case "sex":
                                text2 = "";
                                string[] sexPicker = Game1.regexFslash.Split(splitByEqual[1]);
                                if (dialogActor.male) text2 = sexPicker[0]; else text2 = sexPicker[1];
                                break;
                            case "pmf":
                                text2 = "";
                                string[] sexPicker2 = Game1.regexFslash.Split(splitByEqual[1]);
                                if (ZoneManager.I.getPlayer().male) text2 = sexPicker2[0]; else text2 = sexPicker2[1];
                                break;
                            // Uses the named actor if it exists, else the dialog actor's name.
                            case "actorName":
                                if (ZoneManager.I.getActor(splitByEqual[1]) != null)
                                    text2 = ZoneManager.I.getActor(splitByEqual[1]).name;
                                else if (ZoneManager.I.getActor(actorID) != null)
                                    text2 = dialogActor.name;
                                break;
                            // Name of the commodore of the dialog actor's fleet.
                            case "commodoreName":
                                splitByEqual[1] = FleetManager.I.getFleet(ZoneManager.I.getActor(actorID)).getCommodore(true).ID;
                                text2 = ZoneManager.I.getActor(splitByEqual[1]).name;
                                break;
                            // Names by index. Indexes outside the party or fleet leave the piece
                            // unchanged.
                            case "partyActorName":
                                int partyActM = int.Parse(splitByEqual[1]);
                                if (Game1.currentGameState.partyActors.Count > partyActM)
                                    text2 = Game1.currentGameState.partyActors[partyActM].name;
                                break;
                            case "partyBoatName":
                                int partyBoatM = int.Parse(splitByEqual[1]);
                                if (FleetManager.I.getPlayerFleet().getBoats().Count > partyBoatM)
                                    text2 = FleetManager.I.getPlayerFleet().getBoats()[partyBoatM].name;
                                break;
                            case "player":
                                text2 = ZoneManager.I.getPlayer().name;
                                break;
                            case "pname":
                                text2 = ZoneManager.I.getPlayer(true).name;
                                break;
                            // Rank title plus the player's name when a faction is set and the rank
                            // is nonzero. Otherwise the player's actor type name is used in place
                            // of the title.
                            case "pfullname":
                            case "pnamefull":
                                if (Data.factions.ContainsKey(Game1.currentGameState.getGlobalVar_string("playerFaction"))
                                    && Game1.currentGameState.getGlobalVar("playerRank") != 0)
                                {
                                    string rankName = Data.factions[Game1.currentGameState.getGlobalVar_string("playerFaction")].rankTitles[(int)Game1.currentGameState.getGlobalVar("playerRank")];
                                    text2 = rankName + " " + ZoneManager.I.getPlayer(true).name;
                                }
                                else
                                {
                                    text2 = Data.actorTypes_array[ZoneManager.I.getPlayer(true).actorTypeIDnum].name + " " + ZoneManager.I.getPlayer(true).name;
                                }
                                break;
                            // Draws the player's rank icon at the cursor, or offset by fields 1
                            // and 2. A copy of the cursor is passed, so following text is not
                            // moved. The icon is scaled 2 with empty palette names and no
                            // wrapping.
                            case "prankIcon":
                                Vector2 rankIconPos = new Vector2(posOfNewline.X, posOfNewline.Y);
                                if (splitByEqual.Length > 2) { int bx = int.Parse(splitByEqual[1]); int by = int.Parse(splitByEqual[2]); rankIconPos = new Vector2(posOfNewline.X + bx, posOfNewline.Y + by); }
                                if (Data.factions.ContainsKey(Game1.currentGameState.getGlobalVar_string("playerFaction")))
                                    if(Game1.currentGameState.getGlobalVar("playerRank") != 0) 
                                        addIcon(Data.factions[Game1.currentGameState.getGlobalVar_string("playerFaction")].rankIcons[(int)Game1.currentGameState.getGlobalVar("playerRank")],
                                            ref rankIconPos, 16, 16, 2, "", "", "", false);
                                text2 = "";
                                break;
                            // Rank title, or the player's actor type name when no faction is set.
                            case "prank":
                                text2 = "";
                                if (Data.factions.ContainsKey(Game1.currentGameState.getGlobalVar_string("playerFaction")))
                                {
                                    if (Game1.currentGameState.getGlobalVar("playerRank") != 0)
                                        text2 = Data.factions[Game1.currentGameState.getGlobalVar_string("playerFaction")].rankTitles[
                                            (int)Game1.currentGameState.getGlobalVar("playerRank")];
                                }
                                else if (ZoneManager.I.getPlayer(true) != null) text2 = Data.actorTypes_array[ZoneManager.I.getPlayer(true).actorTypeIDnum].name;
                                break;
                            case "pfaction":
                                text2 = "";
                                if (Data.factions.ContainsKey(Game1.currentGameState.getGlobalVar_string("playerFaction")))
                                    text2 = Data.factions[Game1.currentGameState.getGlobalVar_string("playerFaction")].name;
                                break;
                            case "pfactionIcon":
                                text2 = "";
                                string factionID = Game1.currentGameState.getGlobalVar_string("playerFaction");
                                if (Data.factions.ContainsKey(factionID))
                                    addIcon("factionIcon_" + Data.factions[factionID].ID, ref posOfNewline, maxWidth, lineHeight, 2);
                                break;
                            // Faction name of the actor being talked to, or nothing if that
                            // faction is unknown.
                            case "talkerFaction":
                                text2 = "";
                                string talkerFaction = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo).faction;
                                if (Data.factions.ContainsKey(talkerFaction))
                                    text2 = Data.factions[talkerFaction].name;
                                break;
                            case "fleetdesc":
                            case "fleetDesc":
                                text2 = FleetManager.I.getFleet(dialogActor).getFleetDescription();
                                break;
                            // Builds a fleet's small-talk line from faction favour and the
                            // flagship's state. Favour below -30 does not produce text. It
                            // switches the dialog node instead, to an attack for non-merchant
                            // fleets and a refusal for merchants.
                            case "fleetChat":
                                text2 = "";
                                string fleetFaction = FleetManager.I.getFleet(dialogActor).faction;
                                float fleetFac = Game1.currentGameState.getGlobalVar("favor_" + fleetFaction);
                                Actor flagship = FleetManager.I.getFleet(dialogActor).getFlagship(true);
                                if (fleetFac < -30)
                                {
                                    if(!FleetManager.I.getFleet(flagship).merchant)
                                        InputManager.I.changeToDialogNode("dialog_fleet_aggressive_attack");
                                    else InputManager.I.changeToDialogNode("dialog_fleet_chat_refuse");
                                }
                                else if (flagship.aiVarX > 0)
                                {
                                    // A positive aiVarX is read as a destination tile. Heading to
                                    // the faction capital gives the home line. Merchants carrying
                                    // a trade good that differs from the destination's own good
                                    // say they will sell it, mentioning investment when the
                                    // faction can invest. Other merchants say investment, and
                                    // warships say defence.
                                    Location fleetDestination = Game1.currentGameState.getLocation("eral",
                                        new TileCoord(flagship.aiVarX, flagship.aiVarY));
                                    if (fleetDestination.ID == Data.factions[fleetFaction].capital_locationID)
                                        text2 = "We're heading home to " + fleetDestination.name + ".";
                                    else
                                    {
                                        text2 = "We're on our way to " + fleetDestination.name;
                                        if (FleetManager.I.getFleet(flagship).merchant)
                                        {
                                            var cargoItems = FleetManager.I.getFleet(flagship).cargo.getAllItems(false,
                                                ItemType.specialProperty.none, ItemType.specialProperty.tradeGood);
                                            if (cargoItems.Count > 0 && fleetDestination.tradeGood_itemTypeID != cargoItems[0].ID)
                                            {
                                                if (Data.factions[fleetFaction].canInvest)
                                                    text2 += " to invest and sell " + Data.itemTypes[cargoItems[0].ID].name + ".";
                                                else
                                                    text2 += " to sell " + Data.itemTypes[cargoItems[0].ID].name + ".";
                                            }
                                            else
                                            {
                                                text2 += " to make an investment.";
                                            }
                                        }
                                        else
                                        {
                                            text2 += " to defend the area.";
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a destination, the fleet names the nearest location
                                    // or says it is still charting.
                                    Location currentLocation = Game1.currentGameState.getNearestLocation("eral", true, flagship.positionTC);
                                    if (currentLocation!=null)
                                        text2 = "Are you also visiting " + currentLocation.name + "?";
                                    else
                                        text2 = "We're still charting a course.";
                                }
                                break;
                            // Replaces everything laid out so far with generated gossip. The
                            // recursive assignText resets all lists, and pieces after this tag are
                            // then appended to the gossip content.
                            case "gossip":
                                text2 = "";
                                assignText(Game1.currentGameState.generateGossip(dialogActor.ID), maxWidth, actorID, rank, reassignIndefinitely_interval);
                                break;

                            // Current location name, or the nearest location within range on an
                            // overworld. The _center variant centres it.
                            case "locName":
                            case "locName_center":
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    text2 = Data.stripCodeFromString(Game1.currentGameState.getCurrentLocation().name);
                                else if (ZoneManager.I.z.overworld && Game1.currentGameState.getNearestLocation(ZoneManager.I.z.ID, false,
                                        ZoneManager.I.getPlayer().positionTC, -1, 3) != null)
                                    text2 = Game1.currentGameState.getNearestLocation(ZoneManager.I.z.ID, false,
                                        ZoneManager.I.getPlayer().positionTC, -1, 3).name;
                                else text2 = "";
                                if (splitByEqual[0].EndsWith("_center"))
                                    posOfNewline.X += (maxWidth - Game1.fonts[this.font].MeasureString(text2).X) / 2;
                                // A black copy two pixels right and down is added here. The normal
                                // flow then draws the same text on top, so the name appears with a
                                // shadow.
                                texts.Add(text2);
                                textColors.Add(Color.Black);
                                textSpeedMults.Add(currentTextSpeedMult);
                                fonts.Add(font);
                                textPositions.Add(posOfNewline + popoutPos + new Vector2(2, 2));
                                break;
                            // Property of a location given by ID, or if none is found, by an ID
                            // read from the global of that name.
                            case "locProperty":
                                string locID = splitByEqual[1];
                                string locProperty = splitByEqual[2];
                                Location isInLocation = Game1.currentGameState.getLocation(locID);
                                if (isInLocation == null)
                                {
                                    locID = Game1.currentGameState.getGlobalVar_string(locID);
                                    isInLocation = Game1.currentGameState.getLocation(locID);
                                }
                                string valu = DataManager.getValueFromString(isInLocation, locProperty).ToString();
                                text2 = Data.stripCodeFromString(valu);
                                break;
                            // Adds the current location's faction icon, then its description. The
                            // centred variant leaves room for the icon by subtracting one tile.
                            case "locFaction":
                            case "locFaction_center":
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                {
                                    addIcon(Game1.currentGameState.getCurrentLocation().getFactionIcon(false), ref posOfNewline, maxWidth, lineHeight, 2);
                                    text2 = Game1.currentGameState.getCurrentLocation().getFactionDescription() ?? "";
                                }
                                else text2 = "";
                                if (splitByEqual[0].EndsWith("_center"))
                                    posOfNewline.X += (maxWidth - Game1.fonts[this.font].MeasureString(text2).X) / 2 - Game1.tileSize;
                                break;
                            case "locFactionComparison":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                {
                                    text2 = Game1.currentGameState.getCurrentLocation().getFactionComparisonText();
                                }
                                break;
                            case "locFactionIcon":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                {
                                    addItemIcon(Game1.currentGameState.getCurrentLocation().getFactionIcon(false), ref posOfNewline, imgPopoutPos, 2);
                                }
                                break;
                            case "locGoodsName":
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    text2 = Data.itemTypes[Game1.currentGameState.getCurrentLocation().tradeGood_itemTypeID].name;
                                break;
                            case "locGoodsPrice":
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    text2 = Data.itemTypes[Game1.currentGameState.getCurrentLocation().tradeGood_itemTypeID].value.ToString();
                                break;
                            case "locGoodsIcon":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    addItemIcon(Game1.currentGameState.getCurrentLocation().tradeGood_itemTypeID, ref posOfNewline, imgPopoutPos, 2);
                                break;
                            // Market rate rounded up, with tomorrow's rate appended when it
                            // differs. A rate of 10.2 with a change of 1.5 shows "11 > 12".
                            case "locMarketRate":
                                Location locStats = Game1.currentGameState.getCurrentLocation();
                                if (locStats != null)
                                {
                                    float locMarketRate = (float)Math.Ceiling((double)locStats.marketRate);
                                    float locMarketRateFuture = (float)Math.Ceiling((double)locStats.marketRate + locStats.marketRate_newDay_change);
                                    text2 = (locMarketRate).ToString();
                                    if (locMarketRateFuture != locMarketRate)
                                        text2 += " > " + locMarketRateFuture.ToString();
                                }
                                break;
                            case "locFoodIcon":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    addItemIcon(Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID, ref posOfNewline, imgPopoutPos,2);
                                break;
                            case "locFoodName":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    text2 = Data.itemTypes[Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID].name;
                                break;
                            case "locFoodDesc":
                                text2 = "";
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    text2 = Data.itemTypes[Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID].description;
                                break;
                            // Lists a food's effects, one line each. locFoodEffects uses the
                            // current location's café food with icons at scale 2, and foodEffects
                            // uses field 1 at scale 1. Each line is added as a run directly,
                            // outside wrapping, and the cursor then moves to the next line.
                            case "locFoodEffects":
                            case "foodEffects":
                                text2 = "";
                                string itemTypeID = "";
                                float scaleOfIcons = 2;
                                if (Game1.currentGameState.getCurrentLocation() != null)
                                    itemTypeID = Game1.currentGameState.getCurrentLocation().cafeFood_itemTypeID;
                                if (splitByEqual[0] == "foodEffects")
                                {
                                    itemTypeID = splitByEqual[1];
                                    scaleOfIcons = 1;
                                }

                                if (itemTypeID != "")
                                {
                                    addIcon("icon_crewMorale", ref posOfNewline, maxWidth, lineHeight, scaleOfIcons);
                                    texts.Add("Morale +" + Data.itemTypes[itemTypeID].power + "%");
                                    textPositions.Add(posOfNewline);
                                    textColors.Add(color);
                                    textSpeedMults.Add(currentTextSpeedMult);
                                    fonts.Add(font);
                                    posOfNewline.X = 0;
                                    posOfNewline.Y += lineHeight;
                                    foreach (ActorValueEffect eff in Data.itemTypes[itemTypeID].effects)
                                    {
                                        if (Game1.textures.ContainsKey(eff.actorValue))
                                            addIcon(eff.actorValue, ref posOfNewline, maxWidth, lineHeight, scaleOfIcons);
                                        else
                                            addIcon(Data.avs[eff.actorValue].icon, ref posOfNewline, maxWidth, lineHeight, scaleOfIcons);
                                        // Positive magnitudes get a "+". Values flagged as
                                        // percentages get "%", and values flagged not to show
                                        // magnitude drop the number.
                                        string magString = " ";
                                        if (eff.magnitude > 0) magString += '+';//negative values already carry their sign
                                        magString += eff.magnitude.ToString();
                                        if (Data.avs[eff.actorValue].percentage) magString += "%";
                                        if (!Data.avs[eff.actorValue].showDamageNumbersMagnitude) magString = "";
                                        // Duration is shown one less than stored, but at least 1.
                                        // A stored 3 reads "for 2 days", while 1 and 2 both read
                                        // "for 1 day".
                                        float dur = System.Math.Max(1, eff.duration - 1);
                                        string dayString = Data.avs[eff.actorValue].name + magString + " for " + dur.ToString();
                                        if (dur == 1) dayString += " day"; else dayString += " days";
                                        texts.Add(dayString);
                                        textPositions.Add(posOfNewline);
                                        textColors.Add(color);
                                        textSpeedMults.Add(currentTextSpeedMult);
                                        fonts.Add(font);
                                        posOfNewline.X = 0;
                                        posOfNewline.Y += lineHeight;
                                    }
                                }
                                break;
                            // Inserts the named actor's trivia. Unknown actors leave the piece
                            // unchanged.
                            case "actorTrivia":
                                if (ZoneManager.I.getActor(splitByEqual[1]) != null)
                                {
                                    text2 = ZoneManager.I.getActor(splitByEqual[1]).getTrivia(); 
                                }
                                break;
                            // Shows icons for up to five of the actor's most used actions that it
                            // still has. Nothing is shown when fewer than two actions have usage
                            // counts. Icons use the action palette of the class owning each
                            // action.
                            case "favAbils":
                                Actor favActor = ZoneManager.I.getActor(splitByEqual[1]);
                                if (favActor == null)
                                {
                                    texts.Clear();
                                    textures.Clear();
                                    text2 = "";
                                }
                                else
                                {
                                    text2 = "";
                                    if (favActor.actions_timesUsed.Count>1)
                                    {
                                        var actsByUsage = favActor.actions_timesUsed.OrderBy(kv => kv.Value).ToList();
                                        actsByUsage.Reverse();
                                        int numFavAbils = 0;
                                        foreach(var kvp in actsByUsage)
                                        {
                                            if(favActor.hasActorValue(kvp.Key))
                                            {
                                                numFavAbils++;
                                                addIcon(Data.actions[kvp.Key].icon, ref posOfNewline, maxWidth, lineHeight, 2,
                                                Data.actorClasses[Data.actions[kvp.Key].getOwnerActorClass()].paletteActionR,
                                                Data.actorClasses[Data.actions[kvp.Key].getOwnerActorClass()].paletteActionG,
                                                Data.actorClasses[Data.actions[kvp.Key].getOwnerActorClass()].paletteActionB);
                                            }
                                            if (numFavAbils >= 5) break;
                                        }
                                    }
                                }
                                startOfLine = false;
                                break;
                            // Adds one line per statistic past its threshold: junkstone held above
                            // 200, braziers lit beyond the original files above 15, and rocks
                            // blasted above 25.
                            case "gameTrivia":
                                text2 = "";
                                int mcount = Game1.currentGameState.numOfItemInParty("c_junkstone", true);
                                if (mcount > 200) {
                                    text2 = "Junkstone Hoarded: " + mcount;
                                    text2 += '\n';
                                }

                                Formula fBraz = new Formula("itemsWorld:c_brazier");
                                Formula fBrazOrig = new Formula("itemsWorldOriginalFiles:c_brazier");
                                float braziers = fBraz.calculate() - fBrazOrig.calculate();
                                if (braziers > 15)
                                {
                                    text2 += "Braziers Lit: " + braziers;
                                    text2 += '\n';
                                }

                                float rocksBlasted = Game1.currentGameState.getGlobalVar("rocksBlasted");
                                if (rocksBlasted > 25)
                                {
                                    text2 += "Rocks Blasted: " + rocksBlasted;
                                    text2 += '\n';
                                }
                                startOfLine = false;
                                break;
                            // Known entries over entries counting toward completion, with a
                            // truncated percentage. 30 known out of 120 counting shows "30 / 120 (
                            // 25% )".
                            case "journalEntries":
                                int jEntriesTotal = Data.journalEntries.Count;
                                foreach (JournalEntry ent in Data.journalEntries.Values)
                                    if (!ent.countsForCompletion) jEntriesTotal--;
                                int jCompletion = (int)((float)Game1.currentGameState.kj.Count / (float)jEntriesTotal * 100);
                                text2 = "" + Game1.currentGameState.kj.Count + " / " + jEntriesTotal + " ( " + jCompletion + "% )";
                                break;
                            // Sum of kill counts over all actor types, each truncated to a whole
                            // number first.
                            case "enemiesDefeated":
                                text2 = 0.ToString();
                                int totalKills = 0;
                                foreach(float f in Game1.currentGameState.killsOfActorType.Values)
                                {
                                    int num = (int)f;
                                    totalKills += num;
                                }
                                text2 = totalKills.ToString();
                                startOfLine = false;
                                break;
                            // KO totals across active, barracks, dead and missing party members.
                            case "partyKOs":
                                text2 = 0.ToString();
                                float totalKOs = 0;
                                foreach (Actor a in Game1.currentGameState.partyActors) totalKOs+=a.timesKOd;
                                foreach (Actor a in Game1.currentGameState.partyActors_barracks) totalKOs += a.timesKOd;
                                foreach (Actor a in Game1.currentGameState.partyActors_dead) totalKOs += a.timesKOd;
                                foreach (Actor a in Game1.currentGameState.partyActors_missing) totalKOs += a.timesKOd;
                                text2 = totalKOs.ToString();
                                startOfLine = false;
                                break;
                            case "partyDeaths":
                                text2 = Game1.currentGameState.partyActors_dead.Count.ToString();
                                startOfLine = false;
                                break;
                            // When the named global holds text other than "0", the whole markup is
                            // laid out again with that text as the override. The method returns in
                            // every case, so pieces after this tag are never laid out by this
                            // call.
                            case "gTextOverride":
                                string overrideText = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                if (overrideText == "0") overrideText = "";
                                if (textOverride == "" && overrideText != "") assignText(text, maxWidth, actorID, rank, reassignIndefinitely_interval, overrideText);
                                return;
                            // Inserts a global's value as text. gNot0 inserts nothing when the
                            // value is "0".
                            case "g":
                            case "get":
                                text2 = "";
                                if (splitByEqual.Length > 1)
                                    text2 = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                break;
                            case "gNot0":
                                text2 = "";
                                if (splitByEqual.Length > 1)
                                    if(Game1.currentGameState.getGlobalVar_string(splitByEqual[1])!="0")
                                        text2 = Game1.currentGameState.getGlobalVar_string(splitByEqual[1]);
                                break;
                            // Leaves the piece as the run text "gDyn=name". Draw swaps in the
                            // global's current value on each frame, and the flow reserves the
                            // width of "0000" for it.
                            case "gDyn":
                                break;
                            // Latitude and longitude text, from the player's tile on the eral zone
                            // or from the current location elsewhere. The Negative999 coordinate
                            // is passed when neither applies.
                            case "overworldPos":
                                text2 = "";
                                TileCoord pos = TileCoord.Negative999;
                                if (ZoneManager.I.z.ID == "eral")
                                {
                                    pos = ZoneManager.I.getPlayer().positionTC;
                                }
                                else
                                {
                                    Location locationBeingdrawn = Game1.currentGameState.getCurrentLocation();
                                    if (locationBeingdrawn != null)
                                    {
                                        pos = new TileCoord(locationBeingdrawn.xy);
                                    }

                                }
                                text2 = Game1.currentGameState.getLatLongOverworldPos(pos);
                                break;
                            // Icon for the current hour. A daytimer of 13.7 gives index 13, so
                            // "ui_dayTime13". The huge width passed means it never wraps.
                            case "clockhand":
                                text2 = "";
                                startOfLine = false;
                                int clockhand = (int)(((float)Game1.currentGameState.worldTime_daytimer / 24) * 24 % 24);
                                addIcon("ui_dayTime" + clockhand, ref posOfNewline, 9999f, lineHeight, 2);
                                break;
                            // Day number counted from 1.
                            case "days":
                                int days = 1 + (int)(Game1.currentGameState.worldTime_days);
                                text2 = days.ToString();
                                break;
                            case "getHourMinTime":
                                text2 = Game1.currentGameState.getHourMinTime();
                                break;
                            case "dayname":
                                text2 = Game1.currentGameState.whatDayIsIt().name;
                                break;
                            // Morale icon index is morale divided by 5, clamped to 0 through 19.
                            // Morale 63 gives 12, so "crewmorale12".
                            case "crewmorale":
                                text2 = "";
                                startOfLine = false;
                                int mBoost = (int)(Math.Max(0, Math.Min(19, Game1.currentGameState.crewMorale / 5f)));
                                // In fun mode, one draw in ten replaces it with a value from -20
                                // to 2 clamped at 0, so mostly 0.
                                if (Globals.funmode)
                                    if (Game1.random.NextDouble() < 0.1) mBoost = Math.Max(0, Game1.random.Next(-20, 3));
                                addIcon("crewmorale" + mBoost, ref posOfNewline, 999f,999f, 2);
                                break;
                            // Food icon shows whole days of food left, clamped to 0 through 9.
                            // With 45 food and 10 eaten per day it shows 4. Zero days, including
                            // no consumption, uses the "pLaser" palette on the red channel.
                            case "food":
                                text2 = "";
                                startOfLine = false;
                                if (FleetManager.I.getPlayerFleet() == null) break;
                                int numFood = Game1.currentGameState.cargoInventory.numOfItem("food");
                                int foodConsumed = Game1.currentGameState.getFoodConsumedPerDay();
                                int foodMeter = numFood;
                                if (foodConsumed > 0) foodMeter /= foodConsumed; else foodMeter = 0;
                                int mBoost2 = (int)(Math.Max(0, Math.Min(9, foodMeter)));
                                string sourceRed = "pR";
                                if (mBoost2 == 0) sourceRed = "pLaser";
                                addIcon("ui_food" + mBoost2, ref posOfNewline, 999f, 999f, 2, sourceRed);
                                break;
                            // Within 721 world-time units of the playerEscort global being
                            // assigned, this shows the faction icon from the text before the first
                            // underscore. It also shows " x" and the last character of the value
                            // as the ship count, in black for the rest of the markup.
                            case "escortInfo":
                                text2 = "";
                                string escortInfo = Game1.currentGameState.getGlobalVar_string("playerEscort");
                                string[] escortInfoTokens = escortInfo.Split('_');
                                if(Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("playerEscort") < 721)
                                {
                                    if (Data.factions.ContainsKey(escortInfoTokens[0]))
                                        addIcon("factionIcon_" + escortInfoTokens[0], ref posOfNewline, maxWidth, lineHeight, 2, "pR", "pG", "pB");
                                    string escortShips = escortInfo.Remove(0, escortInfo.Length - 1);
                                    color = Color.Black;
                                    text2 = " x" + escortShips;
                                }
                                break;
                            // Remaining escort time in days, shown only while positive.
                            case "escortTime":
                                text2 = "";
                                float escortTime = Game1.currentGameState.convertWorldTimeToDays(721 - Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("playerEscort"), true);
                                if (escortTime>0) text2 = " (" + escortTime + "d)";
                                break;
                            // Loads the named special zone with its own drawing off and scale near
                            // one third. Draw renders it into a rectangle at the cursor minus
                            // (224, 126), sized by fields 2 and 3.
                            case "specialZone":
                                var specialZoneSize = new Vector2(float.Parse(splitByEqual[2]), float.Parse(splitByEqual[3]));
                                var specialZoneNew = ZoneManager.I.loadSpecialZone(splitByEqual[1], true);
                                specialZoneNew.draw = false;
                                specialZoneNew.scale = 0.3333334f;
                                specialZoneNew.targetScale = 0.333334f;
                                specialZones.Add(specialZoneNew);
                                specialZonePositions.Add(posOfNewline - new Vector2(224, 126));
                                specialZoneSizes.Add(specialZoneSize);
                                text2 = "";
                                break;
                            // Groups crew by XP gained, computed as current XP minus the "<id>_xp"
                            // global, and skips crew with no gain. Each group shows its portraits
                            // on one line and "+Nxp" on the next. With four groups or fewer, the
                            // list starts on a fresh line.
                            case "XPbreakdown":
                                text2 = "";
                                var XPparty =  new Dictionary<int, List<string>>();

                                foreach(Actor a in FleetManager.I.getPlayerFleet().getAllCrew(false))
                                {
                                    int amtOfXP = (int)(a.getActorValue(Data.actorClasses[a.actorClass].actorValueXP) - Game1.currentGameState.getGlobalVar(a.ID + "_xp"));
                                    if (amtOfXP <= 0) continue;
                                    if (!XPparty.ContainsKey(amtOfXP)) XPparty.Add(amtOfXP, new List<string>());
                                    XPparty[amtOfXP].Add(a.ID);
                                }
                                if (XPparty.Count <= 4) posOfNewline = new Vector2(0, posOfNewline.Y + lineHeight);
                                foreach (int i in XPparty.Keys)
                                {
                                    foreach(string crewID in XPparty[i])
                                    {
                                        addPortrait(crewID, ref posOfNewline, maxWidth, lineHeight, 2);
                                    }
                                    posOfNewline = new Vector2(0, posOfNewline.Y + lineHeight);
                                    string tex = "   +" + i + "xp";
                                    texts.Add(tex);
                                    textPositions.Add(posOfNewline);
                                    textColors.Add(color);
                                    textSpeedMults.Add(currentTextSpeedMult);
                                    fonts.Add(font);
                                    posOfNewline.X += Game1.fonts[font].MeasureString(tex).X;
                                    posOfNewline = new Vector2(0, posOfNewline.Y + lineHeight);
                                }
                                startOfLine = false;
                                break;
                            // Changes the effect queued for each revealed letter and texture, for
                            // this element from now on.
                            case "revealFX":
                            case "rfx":
                            case "vfx":
                                revealFX = splitByEqual[1];
                                text2 = "";
                                break;
                            // Sets the text and texture counters past any count, so content
                            // appears fully once parsing ends. commandsRevealed is left unchanged.
                            case "reveal":
                                lettersRevealed = 99999;
                                textsRevealed = 99999;
                                texturesRevealed = 99999;
                                text2 = "";
                                break;
                            // Shows one palette entry as a 1 by 4 slice of the palette file over a
                            // pixel backdrop, both rotated by 90. Index 70 maps to column 70 % 32
                            // = 6 and row (70 / 32) * 4 = 8.
                            case "palette":
                            case "paletteBig":
                                text2 = "";
                                int paletteColumn = Data.palettes[splitByEqual[1]] % 32;
                                float paletteMult = 1;
                                if (splitByEqual[0] == "paletteBig") paletteMult = 2;
                                Vector2 backPos = new Vector2(-316, 22);
                                if (paletteMult == 2) backPos = new Vector2(-316, 22);
                                textures.Add("pixel");
                                texturePositions.Add(backPos + posOfNewline + imgPopoutPos);
                                textureSizes.Add(new Vector2(8, 26) * paletteMult);
                                texturespR.Add("pR");
                                texturespG.Add("pG");
                                texturespB.Add("pB");
                                sourceRects.Add(null);
                                texturesRots.Add(90);

                                Vector2 palettePos = new Vector2(-50, 10);
                                if (paletteMult == 2) palettePos = new Vector2(-252, 60);
                                textures.Add(Globals.paletteFile);
                                texturePositions.Add(palettePos + posOfNewline + imgPopoutPos);
                                textureSizes.Add(new Vector2(6, 24) * paletteMult);
                                texturespR.Add("pR");
                                texturespG.Add("pG");
                                texturespB.Add("pB");
                                int paletteRow = (Data.palettes[splitByEqual[1]] / 32) * 4;
                                sourceRects.Add(new Rectangle(paletteColumn, paletteRow, 1, 4));
                                texturesRots.Add(90);
                                if (paletteMult == 2) posOfNewline += new Vector2(32, 0);
                                break;
                            // Fills the area with wispLevel letters of noise in the wisp2 font,
                            // starting a new row whenever a row reaches maxWidth. The cursor then
                            // returns to where it started, plus 10, so following text overlays the
                            // noise.
                            case "wispBG":
                                int wispLevel = int.Parse(splitByEqual[1]);
                                Vector2 pos2 = posOfNewline;
                                string noiseChars = "abcdefghijklkmnopqrstuvwxyzabcdefghijklkmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
                                StringBuilder noiseRow = new StringBuilder();
                                float spaceWidth = Game1.fonts["wisp2"].MeasureString("A").X + 3;
                                float wispTextSpeed = Math.Max(currentTextSpeedMult, currentTextSpeedMult * (wispLevel / 40));
                                float fadeVal = 1.05f - (0.05f * Math.Max(1, InputManager.I.currentDialogLine));
                                Color wispFadeColor = new Color(72, 72, 89) * fadeVal;
                                // Seeding from the current dialog node gives the same noise for a
                                // node within a run. The shared Game1.random stays replaced
                                // afterwards.
                                Game1.random = new Random(InputManager.I.currentDialogNode.GetHashCode());
                                for (int j = 0; j < wispLevel; j++)
                                {
                                    char rndChar = noiseChars[Game1.random.Next(noiseChars.Length)];
                                    // An immediate repeat of the previous letter is redrawn once,
                                    // which makes doubled letters rarer without ruling them out.
                                    if (noiseRow.Length > 0 && rndChar == noiseRow[noiseRow.Length - 1])
                                        rndChar = noiseChars[Game1.random.Next(noiseChars.Length)];
                                    noiseRow.Append(rndChar);
                                    if (noiseRow.Length * spaceWidth >= maxWidth)
                                    {
                                        texts.Add(noiseRow.ToString());
                                        textColors.Add(wispFadeColor);
                                        textSpeedMults.Add(wispTextSpeed);
                                        fonts.Add("wisp2");
                                        textPositions.Add(posOfNewline + popoutPos);
                                        posOfNewline.Y += lineHeight;
                                        posOfNewline.X = 0;
                                        noiseRow.Clear();
                                    }
                                }
                                if(noiseRow.ToString() !="")
                                {
                                    texts.Add(noiseRow.ToString());
                                    textColors.Add(wispFadeColor);
                                    textSpeedMults.Add(wispTextSpeed);
                                    fonts.Add("wisp2");
                                    textPositions.Add(posOfNewline + popoutPos);
                                }
                                posOfNewline = pos2;
                                posOfNewline.X += 10;
                                text2 = "";
                                break;
                            // The whole piece is stored, so executeCommand sees the command name
                            // in its second '=' field. The cursor nudge places the command just
                            // after anything already at this spot.
                            case "cmd":
                            case "command":
                                commands.Add(s);
                                posOfNewline += new Vector2(0.00001f, 0);
                                commandPositions.Add(posOfNewline);
                                text2 = "";
                                break;
                            // A piece with an empty first field, such as a lone '=', shows a
                            // single '='.
                            case "":
                                text2 = "=";
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Game1.debug_error(splitByEqual[0] + "' error: " + ex.Message);
                    return;
                }
                // Places the piece's resulting text. Away from the left edge, the cursor first
                // steps back 2 pixels. If the previous piece was also text, it steps back half a
                // space and one more.
                if (text2 != "")
                {
                    if (posOfNewline.X > 1)
                    {
                        posOfNewline.X -= 2;
                        if (startOfLine)
                            posOfNewline.X -= 1 + Game1.fonts[font].MeasureString(" ").X / 2;
                    }
                    startOfLine = true;
                    // Wrapping is told where the line starts, so the first line only gets the rest
                    // of maxWidth.
                    text2 = UIManager.WrapText(font, text2, maxWidth, posOfNewline.X);
                    if (text2.Contains("\n"))
                    {
                        // A wrap that puts even the first word on a new line moves the cursor down
                        // a line to popoutPos.X and drops the leading newline.
                        if (text2.StartsWith("\n"))
                        {
                            posOfNewline.X = popoutPos.X;
                            posOfNewline.Y += lineHeight;
                            text2 = text2.Remove(0, 1);
                        }
                        else if (posOfNewline.X != 0)
                        {
                            // Mid-line, the first wrapped line becomes its own run at the cursor,
                            // and the rest starts at the left of the next line. The remainder is
                            // then added as one multi-line run.
                            string[] newlineSplit = Game1.regexNewline.Split(text2, 2);
                            texts.Add(newlineSplit[0]);
                            textColors.Add(color);
                            textSpeedMults.Add(currentTextSpeedMult);
                            fonts.Add(font);
                            textPositions.Add(posOfNewline);
                            posOfNewline.X = popoutPos.X;
                            posOfNewline.Y += lineHeight;
                            text2 = newlineSplit[1];
                        }
                    }
                    texts.Add(text2);
                    textColors.Add(color);
                    textSpeedMults.Add(currentTextSpeedMult);
                    fonts.Add(font);
                    textPositions.Add(posOfNewline + popoutPos);
                    // popoutPos.Y grows by the run's height beyond one line. A three-line run 36
                    // high with lineHeight 12 adds 24, so later pieces sit below it.
                    popoutPos.Y += (Game1.fonts[font].MeasureString(text2).Y - (lineHeight));
                    // After a multi-line run, the cursor X is the width of its last line.
                    // Otherwise it advances by the run's width. A gDyn run instead reserves the
                    // width of "0000", because its drawn value changes.
                    if (text2.Contains("\n"))
                    {
                        string[] newlineSplit2 = Game1.regexNewline.Split(text2);
                        if (newlineSplit2.Length != 0) posOfNewline.X = Game1.fonts[font].MeasureString(newlineSplit2[newlineSplit2.Length - 1]).X;
                        else posOfNewline.X = popoutPos.X;
                    }
                    else
                    {
                        if (text2.StartsWith("gDyn="))//dynamic text always starts with gDyn=
                            posOfNewline.X += Game1.fonts[font].MeasureString("0000").X;
                        else
                            posOfNewline.X += Game1.fonts[font].MeasureString(text2).X;
                    }
                    // Every run ends with the cursor pulled 2 pixels back, together with the 2
                    // subtracted at the start of the next run.
                    posOfNewline.X -= 2;
                }
            }
            // The typing speed starts at normal for the reveal, until Update loads the first run's
            // multiplier.
            currentTextSpeedMult = 1;
            // Markup that opens with a command runs that first command right away instead of
            // waiting for the reveal.
            if (text.StartsWith("<cmd"))
            {
                executeCommand(commands[0], commandPositions[0]);
                commandsRevealed++;
            }
            if (textOverride != "") text = textOriginal;
        }
        /// <summary>
        /// Appends one icon at the cursor and advances the cursor by its scaled width. Empty or
        /// unknown texture names add nothing and leave the cursor alone. sourcePercentX below 1
        /// crops the icon over a full darkened copy. Above 1, it draws full icons and recurses for
        /// the remainder.
        /// </summary>
        void addIcon(string tex, ref Vector2 pos, float maxWidth, float lineHeight, float scale = 1,
            string pR = "pR", string pG = "pG", string pB = "pB",
            bool wrapAroundAsNeeded = true, bool cantHaveXPosLessThan0 = true, float sourcePercentX = 1, float sourcePercentY = 1)
        {
            if (tex != "" && Game1.textures.ContainsKey(tex))
            {
                float iconSpriteLength = Game1.textures[tex].Width*scale;
                // Wraps when twice the scaled width would overflow, so a 16-wide icon at scale 2
                // needs 64 free pixels.
                if (wrapAroundAsNeeded)
                    if (pos.X + iconSpriteLength * 2 > maxWidth)
                    {
                        pos.Y += lineHeight;
                        pos.X = 0;
                    }
                // The same 3-pixel left shift and clamp at zero as the icon tag.
                Vector2 iconPos = pos - new Vector2(3, 0);
                if (cantHaveXPosLessThan0)
                    if (iconPos.X < 0)
                    {
                        pos.X += -iconPos.X;
                        iconPos.X = 0;
                    }
                // The backdrop is the same icon at full size with "pFadeDarker" palettes, added
                // first so the cropped part is drawn over it. It uses a copy of the cursor, so the
                // cursor moves once.
                if (sourcePercentX < 1)
                {
                    Vector2 midPos = new Vector2(pos.X, pos.Y);
                    addIcon(tex, ref midPos, maxWidth, lineHeight, scale, "pFadeDarker", "pFadeDarker", "pFadeDarker", false, false, 1, sourcePercentY);
                }
                textures.Add(tex);
                // Cropping rounds both the drawn size and the source cell down. Half of a 10-wide
                // icon at scale 2 draws 10 pixels from a 5-pixel-wide cell.
                if (sourcePercentX >= 1 && sourcePercentY >= 1)
                    textureSizes.Add(new Vector2(Game1.textures[tex].Width * scale, Game1.textures[tex].Height * scale));
                else
                {
                    Vector2 sizef = new Vector2(Game1.textures[tex].Width, Game1.textures[tex].Height) * scale;
                    textureSizes.Add(new Vector2((float)Math.Floor(sizef.X * sourcePercentX), (float)Math.Floor(sizef.Y * sourcePercentY)));
                }
                texturePositions.Add(iconPos);
                texturespR.Add(pR);
                texturespG.Add(pG);
                texturespB.Add(pB);
                if (sourcePercentX >= 1 && sourcePercentY >= 1) sourceRects.Add(null);
                else
                {
                    Rectangle r = new Rectangle(0, 0, (int)Math.Floor(Game1.textures[tex].Width * sourcePercentX), (int)Math.Floor(Game1.textures[tex].Height * sourcePercentY));
                    sourceRects.Add(r);
                }
                texturesRots.Add(0f);
                pos.X += iconSpriteLength;
                // Worked with 2.5: one full icon is added, then the call recurses with 1.5 for
                // another full icon, then with 0.5 for a half icon on its backdrop. That fills
                // three slots, each advancing the cursor a full width, and any of them may wrap.
                if (sourcePercentX > 1) addIcon(tex, ref pos, maxWidth, lineHeight, scale, pR, pG, pB, wrapAroundAsNeeded, cantHaveXPosLessThan0, sourcePercentX-1, sourcePercentY);
            }
        }
        /// <summary>
        /// Adds an item sprite sized to tiles times scale, with no wrapping. Double-wide sprites
        /// get an extra tile of width, and at scale 2 a double-tall sprite takes one tile off. The
        /// cursor advances by the drawn width plus 2.
        /// </summary>
        void addItemIcon(String itemID, ref Vector2 pos, Vector2 popoutPos, float scale)
        {
            Item item = new Item(itemID);
            Vector2 size = Game1.tileVector2 * scale;
            if (Data.itemTypes[itemID].spriteScaleMult.X == 2) size.X += Game1.tileSize * scale;
            if (Data.itemTypes[itemID].spriteScaleMult.Y == 2 && scale==2) size.X -= Game1.tileSize;
            if (!String.IsNullOrEmpty(Data.itemTypes[itemID].texture)) textures.Add(Data.itemTypes[itemID].texture);
            else textures.Add("items");
            texturePositions.Add(pos - new Vector2(Game1.tileVector2.X / 2, 1) + popoutPos);
            textureSizes.Add(size);
            texturespR.Add(item.getpR());
            texturespG.Add(item.getpG());
            texturespB.Add(item.getpB());
            sourceRects.Add(Data.itemTypes[itemID].getSourceRect(false, true, 1));
            texturesRots.Add(0f);
            pos.X += size.X + 2;
        }
        /// <summary>
        /// Adds a crew member's head and face at scale, as the portrait tag does. Dead party
        /// members use "pDead" palettes. Unknown actors, a missing head sprite or an unknown
        /// texture add nothing and leave the cursor unchanged.
        /// </summary>
        void addPortrait(string actorID, ref Vector2 pos, float maxWidth, float lineHeight, float scale)
        {
            string spriteID = "";
            string actorTypeID = "";
            string armorID = "";
            string skinID = "";
            string clothID = "";
            Actor partyMember = null;

            if (ZoneManager.I.getActor(actorID, true, false, true, false) != null)
            {
                partyMember = ZoneManager.I.getActor(actorID, true, false, true, false);
                armorID = partyMember.armorPalette;
                skinID = partyMember.skinPalette;
                clothID = partyMember.clothPalette;
            }
            else if (Game1.currentGameState.getActor(ref Game1.currentGameState.partyActors_dead, actorID) != null)
            {
                partyMember = Game1.currentGameState.getActor(ref Game1.currentGameState.partyActors_dead, actorID);
                armorID = "pDead";
                skinID = "pDead";
                clothID = "pDead";
            }
            else return;
            actorTypeID = partyMember.actorTypeID;
            if (partyMember.getBodyPart("head") != null) spriteID = partyMember.getBodyPart("head").sprite;

            if (spriteID == "") return;
            if (!Game1.textures.ContainsKey(spriteID))
            {
                Game1.debug_error("No such texture as " + spriteID);
                return;
            }

            float length = Data.actorTypes[actorTypeID].baseSpriteExtraWidth + Game1.tileSize;
            float height = Data.actorTypes[actorTypeID].baseSpriteExtraHeight + Game1.tileSize;

            int l = (int)length;
            int h = (int)height;
            length *= scale;
            height *= scale;
            // Wraps when the scaled portrait would overflow. The net position offset is zero, so
            // the portrait sits at the cursor, and the cursor advances by its width plus 2.
            if (pos.X + length > maxWidth)
            {
                pos.Y += lineHeight;
                pos.X = 0;
            }
            Vector2 posOfPortrait = pos;
            posOfPortrait += new Vector2(length / 4, height / 4 + 1);
            Rectangle sourceRectt = new Rectangle(0, 0, l, h);

            textures.Add(spriteID);
            texturePositions.Add(posOfPortrait - new Vector2(length / 4, height / 4 + 1));
            textureSizes.Add(new Vector2(length, height));
            texturespR.Add(armorID);
            texturespG.Add(skinID);
            texturespB.Add(clothID);
            sourceRects.Add(sourceRectt);
            texturesRots.Add(0f);

            spriteID = partyMember.getBodyPart("face").sprite;
            textures.Add(spriteID);
            texturePositions.Add(posOfPortrait - new Vector2(length / 4, height / 4 + 1));
            textureSizes.Add(new Vector2(length, height));
            texturespR.Add(armorID);
            texturespG.Add(skinID);
            texturespB.Add(clothID);
            sourceRects.Add(new Rectangle(0, 0, l, h));
            texturesRots.Add(0f);

            pos.X += length + 2;
        }
        /// <summary>
        /// Runs one stored command whose second '=' field is the command name and whose later
        /// fields are its arguments. Pieces without a name, and unknown names, do nothing.
        /// </summary>
        void executeCommand(string command, Vector2 commandPos)
        {
            string[] splitByEqual = command.Split('=');
            if (splitByEqual.Length > 1)
            {
                switch (splitByEqual[1])
                {
                    case "gAdd":
                    case "gVarAdd":
                    case "globalAdd":
                        // Adds to a global, kept between -9999999 and 9999999.
                        Game1.currentGameState.modGlobalVar(splitByEqual[2], int.Parse(splitByEqual[3]), -9999999, 9999999);
                        break;
                    case "money":
                        Game1.currentGameState.money += int.Parse(splitByEqual[2]);
                        break;
                    case "anim":
                        Actor a = ZoneManager.I.getActor(InputManager.I.currentActorTalkingTo);
                        if (a != null) a.animator.Animate(a.getAnim(splitByEqual[2]), 1f, 0, false, false);
                        break;
                    case "fame":
                        Game1.currentGameState.modFame(splitByEqual[2], int.Parse(splitByEqual[3]));
                        break;
                    case "favor":
                        Game1.currentGameState.modFavor(splitByEqual[2], int.Parse(splitByEqual[3]), true, true);
                        break;

                    case "dmgNum":
                        // Damage numbers appear at the command's place in screen space, so they
                        // depend on lastDrawnParentPosition being current.
                        UIManager.I.addDamageNumber(lastDrawnParentPosition + position + commandPos, splitByEqual[2]);
                        break;
                    case "task":
                        var t = new Task(splitByEqual[2]);
                        t.executeTask(Tactics.TileCoord.Zero,Tactics.TileCoord.Zero);
                        break;
                    // With a count, only that many more textures are revealed. Without one,
                    // everything is revealed except pending commands.
                    case "reveal":
                        if (splitByEqual.Length > 2) texturesRevealed += int.Parse(splitByEqual[2]);
                        else revealAll();
                        break;
                    case "p":
                    case "pause":
                        // Pause multiplies its seconds by 5 against the reveal timer. A value of 1
                        // puts the timer 5 further back.
                        timer -= float.Parse(splitByEqual[2]) * 5;
                        break;
                    case "fx":
                        Camera.addFXtoQueue(splitByEqual[2], "White", lastDrawnParentPosition + commandPos + position, false, -1, 0);
                        break;
                    case "sfx":
                        SoundManager.I.playSound(splitByEqual[2]);
                        break;
                    case "advanceDialog":
                        UIManager.I.timer(float.Parse(splitByEqual[2]), "advanceDialog");
                        break;
                    // Opens the journal at the named entry, with a page-turn effect when intense
                    // effects are on. The window is centred, moved down 80, made non-interactive
                    // and brought to the front.
                    case "openJournal":
                        InputManager.I.refreshJournal(true, InputManager.I.getJournalEntryIDNum(splitByEqual[2]));
                        if (Globals.IntenseVisualEffectsEnabled)
                            Camera.addFXtoQueue("journalTurnPage", "White", InputManager.I.journalWindow.position + new Vector2(-110, -56), false, -1, 0);
                        SoundManager.I.playSound("sfx_pageFlip");
                        InputManager.I.journalWindow.centerWindow();
                        InputManager.I.journalWindow.position.Y += 80;
                        InputManager.I.journalWindow.interactive = false;
                        UIManager.I.bringWindowToFront(InputManager.I.journalWindow);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Counter values larger than any list make Update and Draw treat all text and textures as
        /// shown. Commands still wait, since commandsRevealed is not changed.
        /// </summary>
        public void revealAll()
        {
            textsRevealed = 9999;
            texturesRevealed = 9999;
            lettersRevealed = 99999;
        }
        /// <summary>
        /// Restarts the typing from the first run and texture and makes sure Update is being
        /// called. commandsRevealed is kept, so commands that already ran are not repeated.
        /// </summary>
        public void unrevealAll()
        {
            timer = 0;
            textsRevealed = 0;
            texturesRevealed = 0;
            lettersRevealed = 0;
            if (!UIManager.I.updatingUI.Contains(this))
                UIManager.I.updatingUI.Add(this);
        }
        /// <summary>
        /// Bottom of the last text run and of the last texture, whichever is lower, or 0 when
        /// empty. A last run at Y 40 that is 12 tall and a last texture at Y 30 that is 32 tall
        /// give 62. Earlier entries are not checked.
        /// </summary>
        public float getHeight()
        {
            float height = 0;
            if (texts.Count > 0)
            {
                float h = textPositions[texts.Count - 1].Y;
                h += Game1.fonts[fonts[texts.Count - 1]].MeasureString(texts[texts.Count - 1]).Y;
                if (h > height) height = h;
            }
            if (textures.Count > 0)
            {
                float e = texturePositions[textures.Count - 1].Y;
                e += textureSizes[textures.Count - 1].Y;
                if (e > height) height = e;
            }
            return height;
        }
        /// <summary>
        /// Rightmost edge over all runs and textures. During parsing it sees only entries added so
        /// far. With getAbsoluteValue, entries starting left of zero are measured from zero.
        /// </summary>
        public float getWidth(bool getAbsoluteValue = false)
        {
            float largestWidth = 0;
            for (int i = 0; i < texts.Count; i++)
            {
                float h = textPositions[i].X;
                if (getAbsoluteValue)
                { if (h < 0) h = 0; }
                h += Game1.fonts[fonts[i]].MeasureString(texts[i]).X;
                if (h > largestWidth) largestWidth = h;
            }
            for (int i = 0; i < textures.Count; i++)
            {
                float e = texturePositions[i].X;
                if (getAbsoluteValue)
                { if (e < 0) e = 0; }
                e += textureSizes[i].X;
                if (e > largestWidth) largestWidth = e;
            }
            return largestWidth;
        }
        /// <summary>
        /// When anything starts left of zero, shifts all runs and textures right so the leftmost
        /// edge is at 0. A minimum of -6 moves everything 6 right. Content that starts right of
        /// zero is left alone, as are commands and special zones.
        /// </summary>
        public bool setMinXPosToZero()
        {
            bool didAdjust = false;
            float smallestWidth = 0;
            for (int i = 0; i < texts.Count; i++)
            {
                float h = textPositions[i].X;
                if (h < smallestWidth) smallestWidth = h;
            }
            for (int i = 0; i < textures.Count; i++)
            {
                float e = texturePositions[i].X;
                if (e < smallestWidth) smallestWidth = e;
            }
            if (smallestWidth != 0)
            {
                didAdjust = true;
                for (int i = 0; i < texts.Count; i++)
                {
                    textPositions[i] = new Vector2(textPositions[i].X - smallestWidth, textPositions[i].Y);
                }
                for (int i = 0; i < textures.Count; i++)
                {
                    texturePositions[i] = new Vector2(texturePositions[i].X - smallestWidth, texturePositions[i].Y);
                }
            }
            return didAdjust;
        }
        /// <summary>
        /// Static elements always count as revealed. Dynamic ones count once every run, texture and
        /// command is done.
        /// </summary>
        public bool isRevealed()
        {
            if (!dynamicReveal) return true;
            else if (textsRevealed >= texts.Count && texturesRevealed >= textures.Count && commandsRevealed >= commands.Count) return true;
            else return false;
        }
        /// <summary>
        /// Rebuilds from the last stored text, width and actor with rank 0, keeping any
        /// reassignment interval.
        /// </summary>
        public void forceReassign()
        {
            reassignIndefinitely_timer = reassignIndefinitely_interval + 0.1f;
            this.assignText(reassignIndefinitely_text, reassignIndefinitely_maxWidth, reassignIndefinitely_actorID, 0, reassignIndefinitely_interval);
        }
    }
}
