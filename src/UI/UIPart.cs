using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics.UI
{
    public class UIPart
    {
        public Vector2 position;
        public Vector2 size;
        /// <summary>
        /// When non-zero, this replaces size for hit tests in isPositionWithinUIPart.
        /// </summary>
        public Vector2 hitbox;                  //Extra hitbox you can give to make clickable area bigger than art.
        public Vector2 hitboxOffset = Vector2.Zero;
        /// <summary>
        /// The angle is in degrees, added to any angle passed into drawTexture.
        /// </summary>
        public float rotation = 0;              //Degree of rotation. 0 = Up, 90 = Right, 180 = Down, 270 = Left.

        public Rectangle sourceRect;
        private string _texture;
        /// <summary>
        /// Each unit shifts every draw of this part by -0.00000006 in depth.
        /// </summary>
        public float depthMod = 0;
        public Color color = Color.White;
        public string text;
        public Vector2 textPosition;
        public Color textColor;
        public bool drawAction = false;         //Should this UIPart activate an action on the keyboard and SteamVR input?
        public string drawActionID = "";
        public int textureIDnum = 0;
        float frameTimer = 0;
        float speed = 0;
        float timePerFrame = 1;
        bool loopAnimation = true;
        public string name = "";
        public Color outlineColor = Color.White;
        public int outlineThickness = 0;
        public string borderSetTexture = "";
        public string backgroundTexture = "";
        public float backgroundScale = 1;
        public string pR = "";
        public string pG = "";
        public string pB = "";
        public bool highlight = false;
        public string font = "thickIconsDense";
        public bool textDropShadow = false;
        public Vector2 textDropShadowOffset = Vector2.One;
        public Color textDropShadowColor;
        public SpriteEffects sprEffects = SpriteEffects.None;                //Sprite draw mirroring for flipping an image.
        public bool drawBGFillFontIfPossible = true;                                            //Fonts can use BGFill if it exists. Disable this if you want regular fonts with un-BGFilled fonts.
        public bool canBePointedAtByButtonCursor = true;                                        //Is this UIPart selectable by the button cursor? This lets it become lastPointedAtUIPart in UIManager.
        public bool canBePointedAtByButtonCursorFromItemMode = false;                           //Can this UIPart be interacted with from itemMode in UIManager? ( right now, none of this is used to any advantage XD )
        public bool buttonCursor_prioritizeOneDirectionMovementY = false;           //Make only Up/Down directions to be weighted in deciding the next target.
        public bool buttonCursor_prioritizeOneDirectionMovementX = false;           //Make only Left/Right directions to be weighted in deciding the next target.
        public float buttonCursor_extraLeewayY = 0;                                 //Add extra "fake height" to decide target. Added vertically to distances, subtracted to verticial coordinates.
        public bool blockButtonCursorWhileHoldingItem = false;                                  //Can cursor target this UIPart from an upper index when the player is holding a grabbed item? (setGrabbedItem)
        public bool blockButtonCursorWhileHoldingActor = false;                                 //Can cursor target this UIPart from an upper index when the player is holding a grabbed actor? (setGrabbedActor)
        public bool canButtonCursorToItemMode_anyDirection = false;                 //If pressing in a direction would switch the cursor to item mode, pressing in any other direction will switch it too. Causes that direction to be ignored while browsing items with the cursor.
        public Vector2 buttonCursor_changeToItemModeOnThisDirection = Vector2.Zero;             //When button cursor is on this thing, pressing a button in this direction switches it to itemmode.
        public Dictionary<Vector2, UIPart> buttonCursor_changeToUIPartOnThisDirection;          //When button cursor is on this thing, pressing a button in this direction switches it to the found UIPart. Literally: uiManager.lastPointedUIPart = uiManager.uiParts[Found UIPart]
        public Dictionary<Vector2, string> buttonCursor_actionOnThisDirection;                  //When button cursor is on this thing, pressing a button in this direction calls handleUIPartInput(). Named key with nothing, digit name with digit string data.
                                                                                                //<[0,-1],"rotAngle:1.5,loopKeysAndAngles:false"> Rotate the buttonCursor clockwise 1 degree every frame this button is held.
        public Vector2 buttonCursorOffset = Vector2.Zero;                           //Reset when ended with uiManager.resetButtonCursorOffset().               Sometimes there's circumstances where hovering a specific part of the UIPart lets you see things more easily. This can offset the button cursor "hand" visually and in movements.
        public Vector2 buttonCursorOffset_visual = Vector2.Zero;                    //Reset when ended with uiManager.resetButtonCursorOffset_visual().        Offset the button cursor but only visually. Hmm... just noticed that when the button cursor is offset, toggling might not work... hm.
        public Vector2 buttonCursorOffset_input = Vector2.Zero;                     //Reset when ended with uiManager.resetButtonCursorOffset_input().         Offset the input of the button cursor, but only regarding next target deciding. Good for making direction preferences.
        public Vector2 lastScreenPos;
        public float lastDepth;
        public bool visible = true;                         //Shows/hides drawing wise, but can still be controlled. Might want to prevent this in the future if it interferes anywhere.
        public bool interactive = false;                    //This is what allows handleInput() to even be considered when clicking, so this must be enabled to make things clickable. Finding any interactive UIPart within bounds will end the input loop.
        public bool canBeMasked = true;                     //Is this UIPart bound by the masks given?
        public bool hiddenByMask = false;                   //Was the last attempt to draw this UIPart bound by a mask, not drawing it because of it?


        public string tooltipTitle;
        public string tooltip;
        public string tooltipIcons;
        public string tooltipTopRight;
        public string tooltipActorID = "";                    //Is there an actor associated with this tooltip to show by passing their ID, to screen-rumble their UIPart and play NG's poke tooltipText if available.
        public Vector2 tooltipOffset_sizeMult = Vector2.Zero;       //Offset the tooltip based on this UIPart's size. 0,0 puts the tooltip by this UIPart's right side. If it doesn't fit there, it will attempt to switch to the left side. See doTooltip for more info.
        /// <summary>
        /// Passed to the tooltip as its minimum width.
        /// </summary>
        public float tooltipMinWidth = -1;

        public string texture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
                // The name must exist in the texture ID table, or the dictionary indexer throws.
                // This includes the names assigned by the constructors.
                textureIDnum = Game1.textures_IDs[value];
            }
        }

        #region Constructors, Upate, Draw

        public UIPart()
        {
            buttonCursor_changeToUIPartOnThisDirection = new Dictionary<Vector2, UIPart>();
            buttonCursor_actionOnThisDirection = new Dictionary<Vector2, string>();

            position = Vector2.Zero;
            size = Vector2.Zero;
            texture = "";
            text = "";
            textPosition = Vector2.Zero;
            color = Color.White;
        }

        public UIPart(string texture, Rectangle? sourceRect, Vector2 position, Vector2? size = null, string name = "", Color? color = null, string tooltipTitle = "", string tooltip = "", string tooltipIcons = "", string tooltipTopRight = "")
        {
            buttonCursor_changeToUIPartOnThisDirection = new Dictionary<Vector2, UIPart>();
            buttonCursor_actionOnThisDirection = new Dictionary<Vector2, string>();
            text = "";

            this.texture = texture;
            this.position = position;
            this.name = name;
            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;
            this.tooltipTopRight = tooltipTopRight;

            // A missing texture with no source rectangle leaves sourceRect at its default. The
            // size lookup below still needs the texture to exist when no size is given.
            if (sourceRect == null)
            {
                if(Game1.textures.ContainsKey(texture))
                    this.sourceRect = Game1.textures[texture].Bounds;
            }
            else
                this.sourceRect = sourceRect.Value;

            if(size == null) this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            else this.size = size.Value;

            if (color == null) this.color = Color.White;
            else this.color = color.Value;
        }

        public UIPart(string texture, Rectangle? sourceRect, Vector2 position, string text, string font, Vector2 textPosition, Color? textColor = null, Vector2? size = null, string name = "", Color? color = null, string tooltipTitle = "", string tooltip = "", string tooltipIcons = "", string tooltipTopRight = "")
        {
            buttonCursor_changeToUIPartOnThisDirection = new Dictionary<Vector2, UIPart>();
            buttonCursor_actionOnThisDirection = new Dictionary<Vector2, string>();

            this.texture = texture;
            this.position = position;
            this.name = name;
            this.tooltip = tooltip;
            this.tooltipTitle = tooltipTitle;
            this.tooltipIcons = tooltipIcons;
            this.tooltipTopRight = tooltipTopRight;

            this.text = text;
            this.font = font;

            // Unlike the other constructor, this one requires the texture whenever no source
            // rectangle is given.
            if (sourceRect == null) this.sourceRect = Game1.textures[texture].Bounds;
            else this.sourceRect = sourceRect.Value;

            if (size == null)
            {
                // A text-only part with no size is sized to its measured text in the given font.
                if (string.IsNullOrEmpty(texture) && text != "" )
                    this.size = Game1.fonts[font].MeasureString(text);
                else
                    this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            }
            else
                this.size = size.Value;

            if (color == null) this.color = Color.White;
            else this.color = color.Value;

            this.textPosition = textPosition;
            if (textColor == null) this.textColor = Color.Black;
            else this.textColor = textColor.Value;

        }

        //Empty UIPart to be dedicated to text.
        public UIPart(Vector2 position, string text,  string font="generic", Color? textColor = null, Color? color = null, string name = "")
        {
            buttonCursor_changeToUIPartOnThisDirection = new Dictionary<Vector2, UIPart>();
            buttonCursor_actionOnThisDirection = new Dictionary<Vector2, string>();

            this.position = position;
            this.name = name;
            this.texture = "";
            this.text = text;
            this.font = font;

            // The texture was just cleared, so any non-empty text is measured. Empty text falls
            // back to a texture lookup.
            if (string.IsNullOrEmpty(texture) && text != "")
                this.size = Game1.fonts[font].MeasureString(text);
            else
                this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);

            if (color == null) this.color = Color.White;
            else this.color = color.Value;

            if (textColor == null) this.textColor = Color.Black;
            else this.textColor = textColor.Value;
        }

        //Returns true when it wants to stop animating forever.
        public virtual bool Update(float elapsedTime)
        {
            Texture2D tempTexture;
            // Without a loaded texture there is no sheet size to step through, so the frame is
            // left alone.
            if (!Game1.textures.TryGetValue(_texture, out tempTexture))
            {
                return false;
            }
            else if (!loopAnimation && sourceRect.Y + sourceRect.Height >= tempTexture.Height && sourceRect.X + sourceRect.Width >= tempTexture.Width)
            {
                return false;
            }
            else
            {
                // speed scales elapsed time, so speed 2 with timePerFrame 1 advances one frame per
                // half unit of time.
                frameTimer += elapsedTime * speed;

                // This catches up on every frame owed since the last update, so a long frame skips
                // ahead instead of lagging. The timePerFrame > 0 check stops this loop from never
                // ending when timePerFrame is zero or negative.
                while (timePerFrame > 0 && frameTimer > timePerFrame)
                {
                    frameTimer -= timePerFrame;

                    // Frames are read row by row: step right across the sheet, then drop to the
                    // start of the next row. When both are exhausted, the animation wraps to the
                    // top-left frame only if it loops.
                    if (sourceRect.X + sourceRect.Width < tempTexture.Width) //If going right isn't bad..
                    {
                        sourceRect.X += sourceRect.Width;    //Go right!
                    }
                    else if (sourceRect.Y + sourceRect.Height * 2 <= tempTexture.Height)
                    {   //If it is bad and going down isn't.. Legible bad, I'm trying..
                        sourceRect.X = 0;           //go down!
                        sourceRect.Y += sourceRect.Height;
                    }
                    else if (loopAnimation)
                    {
                        sourceRect.X = 0;
                        sourceRect.Y = 0;
                    }
                }
                return false;
            }

        }

        public virtual void Draw(Vector2 parentPosition, float depth)
        {
            if (!visible) return;
            // The action is sent on every Draw call while drawAction is set, not once.
            if (drawAction) InputManager.I.handleUIPartInput(drawActionID, name, -1, "", -1);
            hiddenByMask = false;
            // The outline is queued before the sprite, and the sprite's depth is unaffected by it.
            if (outlineThickness != 0) drawOutline(position, parentPosition, depth, outlineThickness, outlineColor, borderSetTexture);

            if (!string.IsNullOrEmpty( _texture) )
            {
                //0 is the parameter that SHIM_UIPartProperty_Rotation sets as default, but any angle is excepted. For adding the rotation no matter what.
                drawTexture(textureIDnum, position, size, sourceRect, 0, pR, pG, pB, parentPosition, depth, sprEffects, highlight);
            }
            // The background is offset from the sprite depth so the tiles and the sprite don't
            // share a depth.
            if (backgroundTexture != "") drawRepeatingTexture(backgroundTexture, position, size, backgroundScale, "", "", "", parentPosition, depth + -0.00000003f);

            lastDepth = depth;
            // The last drawn screen position and depth are kept for code that later needs where
            // this part appeared.
            lastScreenPos = position + parentPosition;

            if (!string.IsNullOrEmpty(text))
            {
                // Text drawn over a sprite gets its own depth, 0.00000012 apart, so the two never
                // tie in the draw order. Text-only parts keep the given depth.
                if (!string.IsNullOrEmpty(_texture)) depth -= 0.00000012f;
                drawText(text, position, font, parentPosition, depth);
                // The shadow sits 0.00000012 back from the text, on the opposite side of it from
                // the sprite offset.
                if (textDropShadow) drawText(text, position + textDropShadowOffset, font, parentPosition, depth + 0.00000012f, null, 1, textDropShadowColor);
            }

        }

        public virtual void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            if (!visible) return;
            if (drawAction) InputManager.I.handleUIPartInput(drawActionID, name, -1, "", -1);
            hiddenByMask = false;
            Vector2 tlPosition = position + parentPosition;

            if (_texture != "")
            {
                Rectangle r = new Rectangle((int)tlPosition.X, (int)tlPosition.Y, (int)size.X, (int)size.Y);
                // A rotated draw uses size/2 as its origin, so the destination is moved to the
                // centre to keep the top-left at tlPosition. Clipping then runs on this shifted
                // rectangle.
                if (rotation != 0) { r.X += (int)(size.X / 2f); r.Y += (int)(size.Y / 2f); }
                Rectangle sR = sourceRect;

                // A zero-height destination would divide by zero in the scale below, so nothing at
                // all is drawn.
                if (r.Height == 0) return;
                // Source and destination are related by height alone. With a 32-pixel-tall frame
                // drawn 64 tall, scale is 0.5, so trimming 10 screen pixels trims 5 source pixels.
                // A width stretched differently from the height will clip a little off in X.
                float scale = (float)sR.Height / r.Height;         //Scale between source size and dest size, calculated only by height.

                //Next, I need to resize r and sR based on how far outside the given mask the drawn thing becomes.

                if (canBeMasked)
                {
                    if (r.X + r.Width > mask.X + mask.Width)
                    {
                        // Right overflow: shrink the source by the scaled overflow before
                        // shrinking r, because the overflow is measured from the unclipped
                        // r.Width.
                        sR.Width -= (int)(scale * ((r.Width) - (mask.X + mask.Width - r.X)));
                        r.Width = mask.X + mask.Width - r.X;
                    }

                    if (r.Y + r.Height > mask.Y + mask.Height)
                    {
                        sR.Height -= (int)(scale * ((r.Height) - (mask.Y + mask.Height - r.Y)));
                        r.Height = mask.Y + mask.Height - r.Y;
                    }

                    // Left overflow moves the source origin as well as narrowing it, so the
                    // visible part of the art stays in place instead of sliding left.
                    if (r.X < mask.X)
                    {
                        int offX = mask.X - r.X;
                        sR.X += (int)(scale * offX);
                        sR.Width -= (int)(scale * offX);
                        r.X += offX;
                        r.Width -= offX;
                    }
                    if (r.Y < mask.Y)
                    {
                        int offY = mask.Y - r.Y;
                        sR.Y += (int)(scale * offY);
                        sR.Height -= (int)(scale * offY);
                        r.Y += offY;
                        r.Height -= offY;
                    }

                }

                // This runs after clipping, so a part lying wholly outside the mask ends up with a
                // non-positive width or height and fails here. That sets hiddenByMask, and the
                // outline, background and text are skipped too.
                if (!canBeMasked || (r.X < mask.X + mask.Width && r.Y < mask.Y + mask.Height && r.X + r.Width > mask.X && r.Y + r.Height > mask.Y))
                {
                    if (rotation != 0)
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureIDnum, r, sR, color, rotation, size / 2, sprEffects, depth + depthMod * -0.00000006f, pR, pG, pB, highlight));
                    else
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureIDnum, r, sR, color, 0, Vector2.Zero, sprEffects, depth + depthMod * -0.00000006f, pR, pG, pB, highlight));
                    lastScreenPos = tlPosition;
                    lastDepth = depth;
                    hiddenByMask = false;
                }
                else
                {
                    hiddenByMask = true;
                    return;
                }
            }
            else lastScreenPos = tlPosition;

            if (outlineThickness != 0) drawOutline(position, parentPosition, depth, outlineThickness, outlineColor, borderSetTexture);
            // This masked path moves the background by +0.00000006, not the -0.00000003 used by
            // the unmasked Draw.
            if (backgroundTexture != "") drawRepeatingTexture(backgroundTexture, position, size, backgroundScale, "", "", "", parentPosition, depth - -0.00000006f);
            if (text != "")
            {
                if (!string.IsNullOrEmpty(_texture)) depth -= 0.00000012f;
                if (canBeMasked) drawText(text, position, font, parentPosition, depth, mask);
                else drawText(text, position, font, parentPosition, depth);
                if (textDropShadow)
                {
                    // The masked path always offsets the shadow by one pixel and ignores
                    // textDropShadowOffset.
                    if (canBeMasked) drawText(text, position + Vector2.One, font, parentPosition, depth + 0.00000012f, mask, 1, textDropShadowColor);
                    else drawText(text, position + Vector2.One, font, parentPosition, depth + 0.00000012f, null, 1, textDropShadowColor);
                }
            }
            // A maskable part with no texture, text or outline draws nothing, so it is marked
            // hidden. The parameterless handleInput then ignores it.
            if (_texture == "" && text == "" && outlineThickness <= 0)
                if (canBeMasked) hiddenByMask = true;

        }

        //Offsets the drawn text making it default to non-offset when no value is given. This could totally break things in obscure ways.
        public void drawText(string text, Vector2 position, string font, Vector2 parentPosition, float depth,  Rectangle? mask = null, float scale = 1, Color? textColorOverride = null, Color? colorOverride = null)
        {
            Vector2 tlPosition = position + parentPosition + textPosition;

            // depthMod shifts everything this part draws by -0.00000006 per unit. For example,
            // depthMod 2 moves it by -0.00000012, the same step used to separate text from the
            // sprite.
            depth += depthMod * -0.00000006f;
            Color t = textColor; if (textColorOverride != null) t = textColorOverride.Value;
            // Fully transparent text queues nothing at all, not even the BGFill backing.
            if (t == Color.Transparent) return;
            drawOrderString c = new drawOrderString(font, text, tlPosition, t, 0, Vector2.Zero, scale, SpriteEffects.None, depth, mask);
            hiddenByMask = false;
            Game1.drawQueueIgnoreDarkness.Add(c);
            // An empty string still gets queued, but a maskable part is marked hidden so input
            // skips it.
            if(c.text == "")
                if (canBeMasked) hiddenByMask = true;
            
            //Outline the rendered text with a dark color version behind it, a little offset.
            Color o = color; if (colorOverride != null) o = colorOverride.Value;
            // A font has a backing variant only if a font named with the "BGFill" suffix is
            // loaded. The backing is drawn slightly behind the text in its own colour.
            if (Game1.fonts.ContainsKey(font + "BGFill") && drawBGFillFontIfPossible)
            {
                if (colorOverride == null)
                {
                    // When the backing colour would match the text or be transparent, it flips to
                    // the opposite of white or black text so the outline stays visible. Other text
                    // colours keep the backing as is.
                    if (o == textColor || o == Color.Transparent)
                    {
                        if (textColor == Color.White) o = Color.Black;   //Transparent won't be used if textColor is white for outline, because it doesn't provide contrast at times it won't use the BGFill. BIND THIS WITH drawBGFillFontIfPossible IF YOU HAVE MORE REASONS TO!
                        else if (textColor == Color.Black) o = Color.White;   //Transparent won't be used if textColor is black for outline, because it doesn't provide contrast at times it won't use the BGFill. BIND THIS WITH drawBGFillFontIfPossible IF YOU HAVE MORE REASONS TO!
                    }
                }

                //So, apparently vania sucks and it's bugged as hell in multiple ways, requiring doubling of this offset or anything else with vanillafont BGFill made like that.
                Vector2 offset = new Vector2(-2, 0);
                // A string with a leading space drops the -2 shift so the backing lines up with
                // the glyphs.
                if (text.StartsWith(" ")) offset = Vector2.Zero;  //Stupid hack for making BGFill fonts not render outlines behind spaces. Since there's to support for adding odd numbers in sizes/lineIDs/positions for fonts, I've gotta deal with this stuff, hack things that shouldn't work at all, or bypass SpriteBatch's code somehow.

                // These two fonts need twice the shift, -4 pixels.
                if (font == "vania" || font == "thickIcons2") offset *= 2;

                Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(font + "BGFill", text, tlPosition + offset, o, 0, Vector2.Zero, scale, SpriteEffects.None, depth + 0.00000006f, mask));
            }
        }

        //This is redundant, at least given the current script functions but I think I'll leave it just in case, because I'm doing something wrong with the texture colors making a lot of this not really needed. Just slower.
        public void drawText(string text, Vector2 position, string font, Vector2 parentPosition, float depth, Rectangle? mask, float scale, string textColorOverride, string colorOverride = "")
        {
            // Colour names are turned into Color values through Data.getColor and passed to the
            // main overload.
            drawText(text, position, font, parentPosition, depth, mask, scale, Data.getColor(textColorOverride), Data.getColor(colorOverride));
        }

        public void drawTexture(string texture, Vector2 position, Vector2 size, Rectangle? sourceRect, float rot, string pR, string pG, string pB, Vector2 parentPosition, float depth, SpriteEffects sprE = SpriteEffects.None, bool highlight = false)
        {
            // The texture name "border" is special. It draws a one-pixel outline in the part's
            // colour instead of a sprite.
            if (texture == "border")
            { drawOutline(position, parentPosition, depth, 1, color); return; }
            depth += depthMod * -0.00000006f;

            Vector2 tlPosition = position + parentPosition;
            Rectangle r = new Rectangle((int)tlPosition.X, (int)tlPosition.Y, (int)size.X, (int)size.Y);

            //Reordered to shorten up sprite batching.
            if (rotation + rot != 0) { r.X += (int)(size.X / 2f); r.Y += (int)(size.Y / 2f); Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, r, sourceRect, color, rotation + rot, size / 2, sprE, depth, pR, pG, pB, highlight)); }
            else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, r, sourceRect, color, 0, Vector2.Zero, sprE, depth, pR, pG, pB, highlight));
        }
        public void drawTexture(int textureIDnum, Vector2 position, Vector2 size, Rectangle? sourceRect, float rot, string pR, string pG, string pB, Vector2 parentPosition, float depth, SpriteEffects sprE = SpriteEffects.None, bool highlight = false)
        {
            // This tests the part's own texture name, not the id passed in, so a "border" part
            // draws an outline whatever id is given.
            if (texture == "border")
            { drawOutline(position, parentPosition, depth, 1, color); return; }

            depth += depthMod * -0.00000006f;

            Vector2 tlPosition = position + parentPosition;
            Rectangle r = new Rectangle((int)tlPosition.X, (int)tlPosition.Y, (int)size.X, (int)size.Y);

            if (rotation + rot != 0) { r.X += (int)(size.X / 2f); r.Y += (int)(size.Y / 2f); Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureIDnum, r, sourceRect, color, rotation + rot, size / 2, sprE, depth, pR, pG, pB, highlight)); }
            else Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(textureIDnum, r, sourceRect, color, 0, Vector2.Zero, sprE, depth, pR, pG, pB, highlight));
        }

        public void drawOutline(Vector2 pos, Vector2 parentPosition, float depth, float outlineThickness, Color outlineColor, string borderSetTexture = "", Vector2? sizeOverride = null)
        {       //^Overrides affect the bottom side of the thing, not the top or left. Tweak Position to move it or Size manually for other sides.
            depth += depthMod * -0.00000006f;
            if (borderSetTexture != "")
            {


                if (Game1.textures.ContainsKey(borderSetTexture+"_corner"))
                {
                    //Draw outline in a border effect, around size of the UIPart.
                    float outlineSize = outlineThickness * 2 + 2;
                    Vector2 topLeftBorderPos = pos + parentPosition + new Vector2(-outlineSize, -outlineSize);
                    Vector2 topRightBorderPos = pos + parentPosition + new Vector2(size.X + outlineSize, -outlineSize);
                    Vector2 btmLeftBorderPos = pos + parentPosition + new Vector2(-outlineSize, size.Y + outlineSize);
                    Vector2 btmRightBorderPos = pos + parentPosition + new Vector2(size.X + outlineSize, size.Y + outlineSize);
                    if (sizeOverride != null)
                    {
                        btmLeftBorderPos = pos + parentPosition + new Vector2(-outlineSize, sizeOverride.Value.Y + outlineSize);
                        btmRightBorderPos = pos + parentPosition + new Vector2(sizeOverride.Value.X + outlineSize, sizeOverride.Value.Y + outlineSize);
                    }
                    // Left corners, right corners and pipes each get a different depth so
                    // overlapping pieces never tie.
                    float one = depth - 0.00000012f;
                    float oneR = depth - 0.00000018f;
                    float oneS = depth - 0.00000006f;

                    //corners
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture+"_corner", topLeftBorderPos, null, outlineColor, 0, Vector2.Zero, outlineThickness, SpriteEffects.None, one));
                    // One corner image is rotated 90, 180 and 270 for the other corners. It is
                    // positioned by its rotated anchor, which is why the right and bottom corners
                    // sit at the far edges.
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_corner", topRightBorderPos, null, outlineColor, 90, Vector2.Zero, outlineThickness, SpriteEffects.None, oneR));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_corner", btmRightBorderPos, null, outlineColor, 180, Vector2.Zero, outlineThickness, SpriteEffects.None, oneR));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_corner", btmLeftBorderPos, null, outlineColor, 270, Vector2.Zero, outlineThickness, SpriteEffects.None, one));

                    //pipes
                    int oneX = (int)(Game1.textures[borderSetTexture + "_corner"].Height * outlineThickness);
                    int oneY = (int)(Game1.textures[borderSetTexture + "_pipe"].Height * outlineThickness);
                    Rectangle pipeAreaWithinOuter = new Rectangle((int)topLeftBorderPos.X, (int)topLeftBorderPos.Y, (int)(btmRightBorderPos.X - topLeftBorderPos.X - oneX), (int)(btmRightBorderPos.Y - topLeftBorderPos.Y - oneX));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture+"_pipe", new Rectangle(pipeAreaWithinOuter.X + oneX, pipeAreaWithinOuter.Y, pipeAreaWithinOuter.Width - oneX, oneY), null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));                              //TOP
                    // Side pipes are one pixel longer to close the gap at the bottom corner. The
                    // right pipe is the left one mirrored.
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_pipeSides", new Rectangle(pipeAreaWithinOuter.X, pipeAreaWithinOuter.Y + oneX, oneY, pipeAreaWithinOuter.Height - oneX + 1), null, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));             //LEFT
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_pipeSides", new Rectangle((int)(topRightBorderPos.X - oneY), pipeAreaWithinOuter.Y + oneX, oneY, pipeAreaWithinOuter.Height - oneX + 1), null, outlineColor, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, oneS));        //RIGHT
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_pipe", new Rectangle(pipeAreaWithinOuter.X + oneX, (int)(btmLeftBorderPos.Y - oneY), pipeAreaWithinOuter.Width - oneX + 1, oneY), null, outlineColor, 0, Vector2.Zero, SpriteEffects.FlipVertically, oneS));         //BTM

                }
                else if (Game1.textures.ContainsKey(borderSetTexture + "_left"))
                {
                    //Draw outline in a border effect, with corner pieces and repeated side pieces.
                    float outlineSize = 0;
                    Vector2 topLeftEdge = pos + parentPosition + new Vector2(-outlineSize, -outlineSize);
                    // Each corner is centred on the part's corner, so it is pulled back by half
                    // its scaled size.
                    Vector2 topLeftBorderPos = topLeftEdge - new Vector2(Game1.textures[borderSetTexture + "_topLeft"].Width, Game1.textures[borderSetTexture + "_topLeft"].Height) * 0.5f * outlineThickness;
                    Vector2 topRightEdge = pos + parentPosition + new Vector2(size.X + outlineSize, -outlineSize);
                    Vector2 topRightBorderPos = topRightEdge - new Vector2(Game1.textures[borderSetTexture + "_topRight"].Width, Game1.textures[borderSetTexture + "_topRight"].Height) * 0.5f * outlineThickness;
                    Vector2 btmLeftEdge = pos + parentPosition + new Vector2(-outlineSize, size.Y + outlineSize);
                    Vector2 btmLeftBorderPos = btmLeftEdge - new Vector2(Game1.textures[borderSetTexture + "_btmLeft"].Width, Game1.textures[borderSetTexture + "_btmLeft"].Height) * 0.5f * outlineThickness;
                    Vector2 btmRightEdge = pos + parentPosition + new Vector2(size.X + outlineSize, size.Y + outlineSize);
                    Vector2 btmRightBorderPos = btmRightEdge - new Vector2(Game1.textures[borderSetTexture + "_btmRight"].Width, Game1.textures[borderSetTexture + "_btmRight"].Height) * 0.5f * outlineThickness;
                    // The size override moves only the bottom edges here. The corner positions
                    // were already computed from size.
                    if (sizeOverride != null)
                    {
                        btmLeftEdge = pos + parentPosition + new Vector2(-outlineSize, sizeOverride.Value.Y + outlineSize);
                        btmRightEdge = pos + parentPosition + new Vector2(sizeOverride.Value.X + outlineSize, sizeOverride.Value.Y + outlineSize);
                    }
                    float one = depth - 0.00000012f;
                    float oneR = depth - 0.00000018f;
                    float oneS = depth - 0.00000006f;

                    //all four
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_topLeft", topLeftBorderPos, null, outlineColor, 0, Vector2.Zero, outlineThickness, SpriteEffects.None, one));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_topRight", topRightBorderPos, null, outlineColor, 0, Vector2.Zero, outlineThickness, SpriteEffects.None, oneR));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_btmRight", btmRightBorderPos, null, outlineColor, 0, Vector2.Zero, outlineThickness, SpriteEffects.None, oneR));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_btmLeft", btmLeftBorderPos, null, outlineColor, 0, Vector2.Zero, outlineThickness, SpriteEffects.None, one));

                    int oneX = (int)(Game1.textures[borderSetTexture + "_top"].Width * outlineThickness);
                    int oneY = (int)(Game1.textures[borderSetTexture + "_top"].Height * outlineThickness);
                    int twoX = (int)(Game1.textures[borderSetTexture + "_left"].Width * outlineThickness);
                    int twoY = (int)(Game1.textures[borderSetTexture + "_left"].Height * outlineThickness);
                    int threeX = (int)(Game1.textures[borderSetTexture + "_right"].Width * outlineThickness);
                    int threeY = (int)(Game1.textures[borderSetTexture + "_right"].Height * outlineThickness);
                    int fourX = (int)(Game1.textures[borderSetTexture + "_btm"].Width * outlineThickness);
                    int fourY = (int)(Game1.textures[borderSetTexture + "_btm"].Height * outlineThickness);
                    Vector2 topStart = topLeftEdge + new Vector2((float)Game1.textures[borderSetTexture + "_topLeft"].Width, 0) * 0.5f * outlineThickness;
                    topStart.Y -= oneY;
                    Vector2 leftStart = topLeftEdge + new Vector2(0, (float)Game1.textures[borderSetTexture + "_topLeft"].Height) * 0.5f * outlineThickness;
                    leftStart.X -= twoX;
                    Vector2 btmStart = btmLeftEdge + new Vector2((float)Game1.textures[borderSetTexture + "_btmLeft"].Width, 0) * 0.5f * outlineThickness;
                    Vector2 rightStart = topRightEdge + new Vector2(0, (float)Game1.textures[borderSetTexture + "_topRight"].Height) * 0.5f * outlineThickness;

                    //top pipes
                    while (topStart.X < topRightEdge.X)
                    {
                        Rectangle destination = new Rectangle((int)topStart.X, (int)topStart.Y, oneX, oneY);
                        // The source is the unscaled tile. With thickness 2 and a 16-pixel
                        // destination, the source is 8 pixels wide.
                        Rectangle source = new Rectangle(0, 0, (int)(oneX / outlineThickness), (int)(oneY / outlineThickness));
                        int diff = (int)(topStart.X + oneX - topRightBorderPos.X);
                        if (diff > 0)
                        {
                            destination.Width -= diff;
                            source.Width -= (int)(diff / outlineThickness);
                        }
                        if (destination.Width > 1) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_top", destination, source, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));
                        topStart.X += oneX;
                    }
                    //left pipes
                    while (leftStart.Y < btmLeftEdge.Y)
                    {
                        Rectangle destination = new Rectangle((int)leftStart.X, (int)leftStart.Y, twoX, twoY);
                        Rectangle source = new Rectangle(0, 0, (int)(twoX / outlineThickness), (int)(twoY / outlineThickness));
                        int diff = (int)(leftStart.Y + twoY - btmLeftBorderPos.Y);
                        if (diff > 0)
                        {
                            destination.Height -= diff;
                            source.Height -= (int)(diff / outlineThickness);
                        }
                        if (destination.Height > 1) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_left", destination, source, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));
                        leftStart.Y += twoY;
                    }
                    //btm pipes
                    while (btmStart.X < btmRightEdge.X)
                    {
                        Rectangle destination = new Rectangle((int)btmStart.X, (int)btmStart.Y, fourX, fourY);
                        Rectangle source = new Rectangle(0, 0, (int)(fourX / outlineThickness), (int)(fourY / outlineThickness));
                        int diff = (int)(btmStart.X + fourX - btmRightBorderPos.X);
                        if (diff > 0)
                        {
                            destination.Width -= diff;
                            source.Width -= (int)(diff / outlineThickness);
                        }
                        if (destination.Width > 1) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_btm", destination, source, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));
                        btmStart.X += fourX;
                    }
                    //right pipes
                    while (rightStart.Y < btmRightEdge.Y)
                    {
                        Rectangle destination = new Rectangle((int)rightStart.X, (int)rightStart.Y, threeX, threeY);
                        Rectangle source = new Rectangle(0, 0, (int)(threeX / outlineThickness), (int)(threeY / outlineThickness));
                        int diff = (int)(rightStart.Y + threeY - btmRightBorderPos.Y);
                        if (diff > 0)
                        {
                            destination.Height -= diff;
                            source.Height -= (int)(diff / outlineThickness);
                        }
                        if (destination.Height > 1) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(borderSetTexture + "_right", destination, source, outlineColor, 0, Vector2.Zero, SpriteEffects.None, oneS));
                        rightStart.Y += threeY;
                    }

                }



            }
            else
            {
                //Four lines.
                depth -= 0.00000006f;

                Vector2 topLeft = new Vector2(pos.X + parentPosition.X, pos.Y + parentPosition.Y - outlineThickness);
                Vector2 topRight = new Vector2(pos.X + parentPosition.X + outlineThickness + size.X, pos.Y + parentPosition.Y - outlineThickness);
                Vector2 bottomLeft = new Vector2(pos.X + parentPosition.X, pos.Y + parentPosition.Y + size.Y);
                Vector2 bottomRight = new Vector2(pos.X + parentPosition.X + outlineThickness + size.X, pos.Y + parentPosition.Y + size.Y);
                if (sizeOverride != null)
                {
                    topRight = new Vector2(pos.X + parentPosition.X + outlineThickness + sizeOverride.Value.X, pos.Y + parentPosition.Y - outlineThickness);
                    bottomLeft = new Vector2(pos.X + parentPosition.X, pos.Y + parentPosition.Y + sizeOverride.Value.Y);
                    bottomRight = new Vector2(pos.X + parentPosition.X + outlineThickness + sizeOverride.Value.X, pos.Y + parentPosition.Y + sizeOverride.Value.Y);
                }

                //Offset the 4 lines
                topLeft.X -= outlineThickness / 2;
                topRight.X -= outlineThickness / 2;
                bottomLeft.X -= outlineThickness / 2;
                bottomRight.X -= outlineThickness / 2;

                // The top and bottom lines are shortened or extended by one thickness so the
                // corners overlap instead of leaving gaps.
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(topLeft, topRight - new Vector2(outlineThickness, 0), outlineThickness, outlineColor, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(topLeft, bottomLeft, outlineThickness, outlineColor, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(topRight, bottomRight, outlineThickness, outlineColor, depth));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(bottomLeft - new Vector2(outlineThickness, 0), bottomRight, outlineThickness, outlineColor, depth));

            }
        }



        /// <summary>
        /// Tiles the texture over the area, column by column. Tiles at the right and bottom edges
        /// are cropped, along with their source, so nothing spills outside the area.
        /// </summary>
        public void drawRepeatingTexture(string texture, Vector2 position, Vector2 size, float scale, string pR, string pG, string pB, Vector2 parentPosition, float depth, SpriteEffects sprE = SpriteEffects.None)
        {
            depth += depthMod * -0.00000006f;
            Vector2 tlPosition = position + parentPosition;
            Vector2 drawPos = position + parentPosition;
            Vector2 textureSize = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);
            // scale must be positive. At zero or below the draw position never advances and these
            // loops never end.
            while (drawPos.X < tlPosition.X + size.X)
            {
                while (drawPos.Y < tlPosition.Y + size.Y)
                {
                    Rectangle r = new Rectangle((int)drawPos.X, (int)drawPos.Y, (int)(textureSize.X * scale), (int)(textureSize.Y * scale));
                    Rectangle sR = new Rectangle(0, 0, Game1.textures[texture].Width, Game1.textures[texture].Height);
                    if (drawPos.X + r.Width > tlPosition.X + size.X)
                    {
                        r.Width = (int)((tlPosition.X + size.X) - drawPos.X);
                        // The source crop is capped at the full texture, so rounding can never ask
                        // for more pixels than exist.
                        sR.Width = Math.Min((int)(r.Width / scale), sR.Width);
                    }
                    if (drawPos.Y + r.Height > tlPosition.Y + size.Y)
                    {
                        r.Height = (int)((tlPosition.Y + size.Y) - drawPos.Y);
                        sR.Height = Math.Min((int)(r.Height / scale), sR.Height);
                    }

                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(texture, r, sR, Color.White, 0, Vector2.Zero, sprE, depth, pR, pG, pB, highlight));

                    drawPos.Y += textureSize.Y * scale;
                }
                drawPos.X += textureSize.X * scale;
                // Each new column starts again from the top of the area.
                drawPos.Y = tlPosition.Y;
            }
        }

        public void centerText(Vector2? size = null, Vector2? topLeftOffset = null)
        {
            Vector2 sizeToUse = this.size;
            if (size != null) sizeToUse = size.Value;

            // The text is measured with the part's current font and text, so set both before
            // centring.
            Vector2 fontSize = Game1.fonts[font].MeasureString(text);
            Vector2 topLeftAdd = Vector2.Zero;
            if (topLeftOffset != null) topLeftAdd = topLeftOffset.Value;

            //This probably should be inconsequential for height, I don't remember exactly why I did this,  but it can stay.
            Vector2 center = (sizeToUse - fontSize) / 2f;
            // Negative vertical centring, from text taller than the box, is clamped to 0 so the
            // text never moves above the top edge. Horizontal centring may still go negative.
            center.Y = Math.Max(0, center.Y);

            //The y puts it off centered on some fonts that have symbols as a part of the string.
            //The y - set to 0 fixes textpositon if it tries to become negative.
            textPosition = topLeftAdd + center;

        }

        /// <summary>
        /// Sets the animation speed and timing used by Update.
        /// </summary>
        public void setAnimation(float speed = 1, float timePerFrame = 1, bool loopAnimation = true, bool resetToFrame1 = false)
        {
            // Speed 0 also snaps back to the first frame, in addition to the resetToFrame1
            // request.
            if (speed == 0)
            {
                if (!UIManager.I.updatingUI.Contains(this))
                    UIManager.I.updatingUI.Remove(this);
                sourceRect.X = 0;
                sourceRect.Y = 0;
            }
            else
            {
                // A non-zero speed puts the part in the UI manager's update list once, guarded so
                // repeated calls don't add it twice.
                if (!UIManager.I.updatingUI.Contains(this))
                    UIManager.I.updatingUI.Add(this);
            }
            if (resetToFrame1)
            {
                sourceRect.X = 0;
                sourceRect.Y = 0;
            }
            this.speed = speed;
            this.timePerFrame = timePerFrame;
            this.loopAnimation = loopAnimation;

        }
        #endregion

        #region Input

        //Generic default input. Returns:
        //true = Pressed.
        //false = Not pressed, but may toggle visibility.
        public virtual bool handleInput()
        {
            // Hidden or masked-out parts neither show tooltips nor take clicks.
            if (!visible || hiddenByMask) return false;

            // A tooltip appears only if the UI manager allows one and the part has a title, body
            // or icons. A top-right label alone is not enough.
            if (UIManager.tryTooltip(true, false))
            {
                if (!string.IsNullOrEmpty(tooltip) || !string.IsNullOrEmpty(tooltipTitle) || !string.IsNullOrEmpty(tooltipIcons))
                    UIManager.doTooltip(tooltipOffset_sizeMult, tooltipTitle, tooltip, tooltipIcons, tooltipTopRight, minWidth: tooltipMinWidth, actorID: tooltipActorID);
            }

            if (interactive)
            {
                Game1.setCursor( "handPoint", 1);
                // Any mouse button press makes this part the pressed part, and the true return
                // tells the caller a press landed here.
                if (ControlsManager.I.commandPressed["lm"] || ControlsManager.I.commandPressed["rm"] || ControlsManager.I.commandPressed["mm"])
                    {ControlsManager.I.UIPartMouseDown = this; return true;}
            }
            else
                Game1.setCursor("main");
            return false;
        }

        /// <summary>
        /// Defaults to the left mouse button as the key that suppresses tooltips and triggers a
        /// press.
        /// </summary>
        public virtual bool handleInput(Vector2 parentPosition)
        {
            return handleInput(parentPosition, "lm");
        }

        public virtual bool handleInput(Vector2 parentPosition, string inputKey)
        {
            if (!visible) return false;
            // Tooltips are held back while the key is still held, so dragging doesn't keep popping
            // them up.
            if (ControlsManager.I.commandHeld[inputKey] <= 0)
                if (UIManager.tryTooltip(true, false))
                {
                    if (!string.IsNullOrEmpty(tooltip) || !string.IsNullOrEmpty(tooltipTitle) || !string.IsNullOrEmpty(tooltipIcons))
                    {
                        UIManager.doTooltip(tooltipOffset_sizeMult, tooltipTitle, tooltip, tooltipIcons, tooltipTopRight, minWidth: tooltipMinWidth, actorID: tooltipActorID);
                    }
                }
            if (interactive)
            {
                Game1.setCursor("handPoint");
                // The right and middle buttons also register a press whatever inputKey is. This
                // overload always returns false, even after a press is recorded.
                if (ControlsManager.I.commandPressed[inputKey] || ControlsManager.I.commandPressed["rm"] || ControlsManager.I.commandPressed["mm"])
                    ControlsManager.I.UIPartMouseDown = this;
            }
            return false;
        }

        /// <summary>
        /// Base parts take no focus without a mouse. Subclasses can override this.
        /// </summary>
        public virtual bool handleInput_MouselessFocus()
        {
            return false;
        }
        public virtual void handleInput_LoseFocus()
        {

        }


        /// <summary>
        /// Edges are excluded: a point exactly on a border misses. A non-zero hitbox replaces size
        /// entirely and is moved by hitboxOffset.
        /// </summary>
        public bool isPositionWithinUIPart(Vector2 pos, Vector2 uPos, UIPart uiPart)
        {
            if (uiPart.hitbox != Vector2.Zero)
            {
                uPos += uiPart.hitboxOffset;
                if (pos.X > uPos.X && pos.X < uPos.X + uiPart.hitbox.X && pos.Y > uPos.Y && pos.Y < uPos.Y + uiPart.hitbox.Y)
                {
                    return true;
                }
                else return false;
            }
            if (pos.X > uPos.X && pos.X < uPos.X + uiPart.size.X && pos.Y > uPos.Y && pos.Y < uPos.Y + uiPart.size.Y)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
