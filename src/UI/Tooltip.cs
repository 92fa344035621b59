/*
 * Lays out and draws a tooltip box with a bold title, wrapped description, a centred icon line and
 * a top text line. setTooltip must run before Draw: it measures each UIDynamicText, works out the
 * box width and height, lifts the box above the anchor point and moves it back on screen at the
 * edges, and sets the tail flags. Draw then renders the texts and queues the background, tail and
 * outline strips on Game1.drawQueueIgnoreDarkness at small depth offsets.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Tactics.UI {
	public class Tooltip : UIPart {
		#region Variables
		private UIDynamicText titleText;
		private UIDynamicText middleText;
		private UIDynamicText iconText;
		private UIDynamicText topRightText;

		private Vector2 titlePosition;

		private Vector2 iconPosition;

		private const float marginSize = 5;

		/// <summary>
		/// Scales every colour in Draw; a negative value skips drawing entirely.
		/// </summary>
		public float alpha = 0;

        /// <summary>
        /// Tail under the bottom-left corner; setTooltip sets it from its tooltipTail argument and
        /// clears it when the box has to be moved at a screen edge.
        /// </summary>
        public bool drawTail = true;
        /// <summary>
        /// Tail under the bottom-right corner, used only when the box was moved left at the right
        /// screen edge.
        /// </summary>
        public bool drawTail_right = false;


		#endregion

		#region Initialization
		public Tooltip() {
			this.texture = "";
			this.font = "generic";
			this.textPosition = new Vector2(marginSize, marginSize);
			this.titleText = new UIDynamicText(Vector2.Zero, "", "boldGeneric");
			this.middleText = new UIDynamicText(Vector2.Zero, "", "generic");
			this.iconText = new UIDynamicText(Vector2.Zero, "", "thickIcons");
			this.iconText.textColor = Color.Black;
			this.topRightText = new UIDynamicText(Vector2.Zero, "", "thickIcons");
			this.topRightText.textColor = Color.Black;

		}

		/// <summary>
		/// The position passed in is the anchor for the box's bottom-left corner; the box is placed
		/// above it unless that would leave the screen.
		/// </summary>
		public void setTooltip(Vector2 position, float width, string titleText = "", string descriptionText = "", string iconText = "", string topRightText="", float alpha = 1, bool enforceMinWidth = false, string actorID = "", int rank = 1, bool tooltipTail = true) {
            this.drawTail = tooltipTail;
            // Drops the fractional part toward zero, so 12.7 becomes 12 and -3.4 becomes -3,
            // keeping text on whole pixels.
            position.X -= position.X % 1;
            position.Y -= position.Y % 1;
			this.position = position;
			this.titlePosition = new Vector2(marginSize * 3, marginSize * 0.4f);
			Vector2 titleSize = Vector2.Zero;
			// A wrap width of 10000 keeps the title on one line.
			this.titleText.assignText(titleText, 10000, actorID, rank);
			titleSize.X = this.titleText.getWidth();
			if (!String.IsNullOrEmpty(titleText))
				titleSize.Y = Game1.fonts["boldGeneric"].MeasureString(titleText).Y;
			// Adds a 15-pixel margin on each side, so a 60-pixel title needs 90.
			titleSize.X += titlePosition.X * 2;
			width = Math.Max(width, titleSize.X);

            // Descriptions longer than 1000 characters get double the width.
            if (descriptionText.Length > 1000)
                width *= 2;

            if (descriptionText.StartsWith("<adjMaxWidth="))
            {
                // The second piece of the split, with the "adjMaxWidth=" prefix removed, must
                // parse as a float or float.Parse throws.
                string[] split = Game1.regexCarets.Split(descriptionText);
                width += float.Parse(split[1].Replace("adjMaxWidth=",""));
            }

			this.text = UIManager.WrapText(this.font, descriptionText, width - marginSize, 0);

			if (!String.IsNullOrEmpty(titleText))
				this.textPosition = new Vector2(marginSize, this.titleText.getHeight());
			else
				this.textPosition = new Vector2(marginSize, 4);
			middleText.assignText(descriptionText, width - marginSize, actorID, rank);
			float occupiedWidth = middleText.getWidth();
			// With no title and no forced minimum, the box shrinks to the text: 100 pixels of text
			// gives 100 + 5 + 3 = 108.
			if (!enforceMinWidth && titleText == "") {
				width = occupiedWidth + textPosition.X + marginSize * 0.6f;
			}
			// Otherwise the width is capped at the wider of title and text; a requested 200 with
			// title 90 and text 108 ends at 108.
			if (!enforceMinWidth)
				width = Math.Min(width, Math.Max(titleSize.X, textPosition.X + occupiedWidth + marginSize * 0.6f));

			this.iconText.assignText(iconText, width - marginSize, actorID, rank);
			float iconWidth = this.iconText.getWidth();

			// Centres the icon line and sets it below the title and description.
			this.iconPosition = new Vector2((width - iconWidth) / 2 + marginSize * 0.6f, middleText.getHeight() + this.titleText.getHeight() + marginSize * 0.4f);

			this.topRightText.assignText(topRightText, width, actorID, rank);
			this.topRightText.position.X = 0 + (width - this.topRightText.getWidth()) / 2;
			// Centred horizontally one pixel from the top.
			this.topRightText.position.Y = 1;

			// A tooltip with only a title moves the title 2 pixels right and down.
			if (!String.IsNullOrEmpty(titleText))
				if (String.IsNullOrEmpty(descriptionText) && String.IsNullOrEmpty(iconText))
					titlePosition += new Vector2(marginSize * 0.4f, marginSize * 0.4f);
			// Height is the three text heights plus 6, but never less than the title height plus
			// 3.
			size = new Vector2(width, Math.Max(middleText.getHeight() + this.titleText.getHeight() + this.iconText.getHeight() + marginSize + 1, titleSize.Y + marginSize * 0.6f));
			// Lifts the box so its bottom edge sits on the anchor.
			this.position.Y -= size.Y;
            this.drawTail_right = false;

			// These edge checks use the rounded anchor in the parameter, not the moved box; past
			// the right edge the box moves left by its width.
			if (position.X + size.X > Game1.screenRectangle.Width) {
				this.position.X -= size.X;
                this.drawTail = false;
                drawTail_right = true;
			}
			// If the lifted box would cross the top of the screen, it drops back below the anchor
			// with no tail.
			if (position.Y - size.Y < 0) {
				this.position.Y += size.Y;
                this.drawTail = false;
                this.drawTail_right = false;
			}
			if (position.X < 0) {
				this.position.X += size.X;
                this.drawTail = false;
                this.drawTail_right = false;
			}

			this.alpha = alpha;
		}
		#endregion

		#region Draw
		public override void Draw(Vector2 parentPosition, float depth) {

			if (alpha >= 0) {
				// Black background fill, faded by alpha.
				Color freakinAlpha = new Color(0, 0, 0, alpha);
				Color whiteAlpha = Color.White * alpha;
				Color blackAlpha = Color.Black * alpha;
				Color grayAlpha = Color.Gray * alpha;
				Color veryDarkGrayAlpha = new Color(170, 170, 170) * alpha;

				titleText.Draw(position + titlePosition + parentPosition, depth);
				middleText.Draw(position + textPosition + parentPosition, depth);
				iconText.Draw(position + iconPosition + parentPosition, depth);
				topRightText.Draw(position + topRightText.position + parentPosition, depth);

				// Box parts are queued at offsets from the text depth so they sort apart from the
				// text and from each other.
				depth += 0.0000002f;

				Rectangle middlePart = new Microsoft.Xna.Framework.Rectangle((int)(position.X + parentPosition.X), (int)(position.Y + parentPosition.Y), (int)size.X, (int)size.Y);
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(this.textureIDnum, middlePart, null, freakinAlpha, 0, Vector2.Zero, SpriteEffects.None, depth, "", "", "", false));
                if (this.drawTail)
                {
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_tooltip_tail", position + new Vector2(0, size.Y), whiteAlpha, 1, depth - 0.00000012f, "", "", "", false));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_tooltip_tail2", position + new Vector2(0, size.Y), freakinAlpha, 1, depth - 0.00000018f, "", "", "", false));
                }
                else if (this.drawTail_right)
                {
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_tooltip_tail", position + new Vector2(size.X - 10, size.Y), whiteAlpha, 1, depth - 0.00000012f, "", "", "", false));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_tooltip_tail2", position + new Vector2(size.X - 10, size.Y), freakinAlpha, 1, depth - 0.00000018f, "", "", "", false));
                }

                TileCoord tSize = new TileCoord(size);
				// Despite the names, outlineLeft and outlineRight are 2-pixel strips along the top
				// and bottom, and outlineUp and outlineDown run down the left and right sides.
				Rectangle outlineLeft = new Rectangle((int)(position.X + parentPosition.X - 2), (int)(position.Y + parentPosition.Y - 2), tSize.X + 4, 2);
                Rectangle outlineRight = new Rectangle((int)(position.X + parentPosition.X - 2), (int)(position.Y + tSize.Y + parentPosition.Y), tSize.X + 4, 2);
                // A left tail starts the bottom strip 10 pixels in; a right tail shortens it by
                // 12, leaving a gap where the tail joins.
                if (this.drawTail)
                    outlineRight = new Rectangle((int)(position.X + parentPosition.X + 10), (int)(position.Y + tSize.Y + parentPosition.Y), tSize.X - 10, 2);
                else if (this.drawTail_right)
                    outlineRight.Width -= 12;
				Rectangle outlineUp = new Rectangle((int)(position.X + parentPosition.X - 2), (int)(position.Y + parentPosition.Y - 2), 2, tSize.Y + 4);
                Rectangle outlineDown = new Rectangle((int)(position.X + tSize.X + parentPosition.X), (int)(position.Y + parentPosition.Y - 2), 2, tSize.Y + 4);
				// White top and left edges with gray bottom and light gray right edges give a
				// bevelled frame.
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(this.textureIDnum, outlineLeft, null, whiteAlpha, 0, Vector2.Zero, SpriteEffects.None, depth, "", "", "", false));
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(this.textureIDnum, outlineRight, null, grayAlpha, 0, Vector2.Zero, SpriteEffects.None, depth + 0.00000006f, "", "", "", false));
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(this.textureIDnum, outlineUp, null, whiteAlpha, 0,Vector2.Zero, SpriteEffects.None, depth, "", "", "", false));
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(this.textureIDnum, outlineDown, null, veryDarkGrayAlpha, 0,Vector2.Zero, SpriteEffects.None,depth+0.00000012f, "", "", "", false));
			}
		}
		#endregion

	}
}
