using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Tactics.UI {
	class UISlider : UIPart {
		public string texture_sliderHandle;
		public string texture_sliderHandle_hover;
		public string texture_sliderHandle_held;
		public string texture_sliderBar;
		
		public UIGrid scrollThisGrid;
		
		//all values
		public string action = "sliderAdjusted";
		public string value = "";
		public int IDnum = 0;
		
		//values that pertain to the data provider
		/////////////////////////////////////////////
		public float num {
			get {
				return _num;
			}
			set {
				float prevNum = _num;
				// Order matters: the value is first snapped by Data.getNearest to a multiple of
				// roundToNearest, then clamped to min..max. With roundToNearest 1 and max 40, 42.6
				// becomes 43 and then 40. The click sound plays only when the stored value
				// actually changes.
				_num = Math.Max(min, Math.Min(max, Data.getNearest(value, roundToNearest)));
				makeSound(prevNum, _num);
			}
		}
		//pre  float num: the default number
		
		public float min = 0;
		//pre  float min: the minimum permitted number
		
		public float max = 100;
		//pre  float max: the maximum permitted number
		/////////////////////////////////////////////

		//values that just effect the display
		public bool horizontal = true;
		//pre  bool horizontal: whether the slider is directed horizontaly or not

		//all variables
		private float _num = 0;
		
		private bool hover = false;
		
		public float roundToNearest = 1;
		//the slider will round to the nearest number of this valuePF
		
		public float extraBarPastHandle = 13;
		//the handle should not be able to go beyond the bar (since it will cause the handle to jut way over the bar), so a number will be calculated with that in mind. this is the extra, unused part of the bar that is only there in case the handle goes past

		//=============================================================


		public UISlider (string name, Vector2 position, bool horizontal = true, float sizeXY = 92f, float startAt = 0, float min = 0, float max = 0, string font = "smallStats", string action = "sliderAdjusted") {
			//set all variables
			this.name = name;
			this.position = position;
			this.horizontal = horizontal;
			
			canBePointedAtByButtonCursor = true;
			
			//set drawing variables
			texture_sliderHandle = "ui_sliderHandle";
			texture_sliderHandle_hover = "ui_sliderHandle_hover";
			texture_sliderHandle_held = "ui_sliderHandle_held";
			texture_sliderBar = "ui_sliderBar";
			
			//set size
			if (this.horizontal)
				size = new Vector2(sizeXY, 18);
			else
				size = new Vector2(18, sizeXY);
			
			this.action = action;
			
			//set min and max
			this.min = min;
			this.max = max;

			//set num, clamped to the min and max just set
			num = startAt;

			//set text variables
			text = text;
			this.font = font;
			textPosition = new Vector2(111, 2);
			textColor = Color.White;
			
			//set source rect
			sourceRect = new Rectangle(0,0, 92, 18);
			
			//make interactive
			interactive = true;
		}


		public override void Draw (Vector2 parentPosition, float depth) {
			if (!visible)
				return;
			
			//assign useful variables
			Vector2 barPosition = Vector2.Zero;
			Vector2 handlePosition = Vector2.Zero;
			float priorNum = num;
			
			//if there is a grid, set num based on its scroll position (this is because they both need to effect each other and repositioning over and over helps keep the visuals accurate)
			if (scrollThisGrid != null)
				num = scrollThisGrid.getRowOfScrollOffset();
			
			//make num fit within the proper bounds
			num = Math.Max(num, min);
			num = Math.Min(num, max);
			
			float unitsAwayFromMin = num - min;
			float totalPossibleUnits = max - min;
			float fractionAwayFromMin = unitsAwayFromMin / totalPossibleUnits;
			
			if (horizontal) {
				barPosition = new Vector2(0, (Game1.textures[texture_sliderHandle].Height - Game1.textures[texture_sliderBar].Height)/2);
				drawTexture(texture_sliderBar, position + barPosition, new Vector2(size.X, Game1.textures[texture_sliderBar].Height), null, 0, "", "", "", parentPosition, depth, SpriteEffects.None, false);

				// The handle travels over size.X minus extraBarPastHandle, shifted in by half the
				// extra so it stays on the bar. With size.X 92, extra 13 and fraction 0.5, the
				// left edge is 0.5*79 + 6.5 - w/2 = 46 - w/2, which centres a handle of width w on
				// the bar.
				handlePosition = new Vector2(fractionAwayFromMin * (size.X - extraBarPastHandle) - Game1.textures[texture_sliderHandle].Width / 2 + extraBarPastHandle / 2f, 0);
			}
			else {
				barPosition = new Vector2((Game1.textures[texture_sliderHandle].Width - Game1.textures[texture_sliderBar].Width)/2, 0);
				drawTexture(texture_sliderBar, position + barPosition, new Vector2(Game1.textures[texture_sliderBar].Width, size.Y), null, 0, "", "", "", parentPosition, depth, SpriteEffects.None, false);

				// This is the vertical version of the horizontal placement, measured along size.Y.
				handlePosition = new Vector2(0, fractionAwayFromMin * (size.Y - extraBarPastHandle) - Game1.textures[texture_sliderHandle].Height / 2 + extraBarPastHandle / 2f);
			}
			
			if (ControlsManager.I.UIPartMouseDown == this)
				drawTexture(texture_sliderHandle_held, position + handlePosition, new Vector2(Game1.textures[texture_sliderHandle].Width, Game1.textures[texture_sliderHandle].Height), null, 0, "", "", "", parentPosition, depth - 0.00000006f, SpriteEffects.None, false);
			else if (hover)
				drawTexture(texture_sliderHandle_hover, position + handlePosition, new Vector2(Game1.textures[texture_sliderHandle].Width, Game1.textures[texture_sliderHandle].Height), null, 0, "", "", "", parentPosition, depth - 0.00000006f, SpriteEffects.None, false);
			else
				drawTexture(texture_sliderHandle, position + handlePosition, new Vector2(Game1.textures[texture_sliderHandle].Width, Game1.textures[texture_sliderHandle].Height), null, 0, "", "", "", parentPosition, depth - 0.00000006f, SpriteEffects.None, false);
			
			// Hover lasts a single frame. It is set again only when the push-key handleInput runs,
			// so the hover texture shows only on frames where that call happened before Draw.
			hover = false;

			lastScreenPos = position + parentPosition;
			lastDepth = depth;
		}
		
		/// <summary>
		/// Only the parent position is tested against the mask. The slider is drawn whole or not at
		/// all.
		/// </summary>
		public override void Draw (Vector2 parentPosition, float depth, Rectangle mask) {
			//if the parent position is inside the mask
			if (mask.Contains(new Point((int)parentPosition.X, (int)parentPosition.Y)))
				Draw(parentPosition, depth);
		}

		public override bool handleInput (Vector2 parentPosition) {
			if (!visible)
				return false;
			if (ControlsManager.I.commandReleased["lm"] || ControlsManager.I.commandReleased["rm"])
				return false;
			
			priorParentPosition = parentPosition;
			
			Game1.setCursor("handPoint", 1);
			
			//adjust mouse pos
			Vector2 relativeClickPosition = ControlsManager.I.mousePos() - position - parentPosition;
			
			float priorNum = num;
			
			//if a click was pressed this frame
			if (ControlsManager.I.commandPressed["lm"]) {
				// A press only claims the slider. The value follows the mouse from the next frame
				// on, while the button stays held.
				ControlsManager.I.UIPartMouseDown = this;
				return true;
			}
			//if the mouse is being CONTINUALLY held down and this object was the one that was originally clicked
			if (ControlsManager.I.UIPartMouseDown == this) {
				if (ControlsManager.I.commandHeld["lm"] > 0 || ControlsManager.I.commandHeld["rm"] > 0) {
					Game1.setCursor("handClosed", 2);
					
					num = getNumBasedOnClickPosition(relativeClickPosition);
					InputManager.I.handleUIPartInput(action, name, IDnum, value, num);
					if (scrollThisGrid != null)
						scrollThisGrid.scroll((int)(priorNum - num));
					// Ownership is reasserted on every held frame, so the held texture and
					// dragging continue.
					ControlsManager.I.UIPartMouseDown = this;
					return true;
				}
			}
			//if the scroll wheel has changed, then make this bar change accordingly
			if (ControlsManager.I.scrollWheelChange != 0) {
				// Each wheel event moves the value by exactly 1 whatever its magnitude, and it is
				// not scaled by roundToNearest. A vertical slider takes the opposite sign, so
				// wheel direction matches screen direction.
				if (horizontal)
					num += Math.Sign(ControlsManager.I.scrollWheelChange);
				else
					num += -Math.Sign(ControlsManager.I.scrollWheelChange);
				
				InputManager.I.handleUIPartInput(action, name, IDnum, value, num);
				if (scrollThisGrid != null)
					scrollThisGrid.scroll((int)(priorNum - num));
				return true;
			}
			
			return false;
		}
		
		private Vector2 priorParentPosition = Vector2.Zero;
		
		public override bool handleInput (Vector2 parentPosition, string pushKeyNameOverride) {
			if (!visible)
				return false;
			
			hover = true;
			
			if (pushKeyNameOverride == "lm" || pushKeyNameOverride == "rm")
				return handleInput(parentPosition);
			
			if (ControlsManager.I.commandReleased[pushKeyNameOverride])
				return false;
			
			float priorNum = num;
			
			priorParentPosition = parentPosition;
			
			Game1.setCursor("handPoint", 1);
			
			//if the mouse is being CONTINUALLY held down and this object was the one that was originally clicked
			if (ControlsManager.I.commandHeld[pushKeyNameOverride] > 0) {
				// These short timers keep the button cursor on this slider, and hidden, while the
				// key is held. They are refreshed every frame, so they lapse about 0.1 s after
				// release.
				ControlsManager.I.preventMovingButtonCursorToOtherButtons_timer = 0.1f;
				ControlsManager.I.hideButtonCursor_timer = 0.1f;
				
				Game1.setCursor("handClosed", 2);
				
				// A tap moves one step. Once left or right has been held longer than 0.24 s, the
				// value moves one step every frame.
				if (ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandHeld["left"] > 0.24f)
					num -= roundToNearest;
				else if (ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandHeld["right"] > 0.24f)
					num += roundToNearest;
				
				num = Math.Max(min, num);
				num = Math.Min(max, num);
				
				InputManager.I.handleUIPartInput(action, name, IDnum, value, num);
				if (scrollThisGrid != null)
					scrollThisGrid.scroll((int)(priorNum - num));
				
				ControlsManager.I.UIPartMouseDown = this;
				
				return true;
			}
			
			return false;
		}
		
		public override bool handleInput_MouselessFocus () {
			//adjust mouse pos
			Vector2 relativeClickPosition = ControlsManager.I.mousePos() - position - priorParentPosition;
			
			ControlsManager.I.UIPartMouseDownLast = null;
			
			hover = false;
			
			// This returns true whenever the left button is released or pressed this frame. Only a
			// continuing hold reaches the drag below.
			if (!(!ControlsManager.I.commandReleased["lm"] && !ControlsManager.I.commandReleased["lm"] && !ControlsManager.I.commandPressed["lm"]))
				return true;
			
			if (ControlsManager.I.commandPressed["lm"])
				return true;
			
			float priorNum = num;
			
			//if the mouse is being CONTINUALLY held down and this object was the one that was originally clicked
			if (ControlsManager.I.commandHeld["lm"] > 0 || ControlsManager.I.commandHeld["rm"] > 0) {
				Game1.setCursor("handClosed", 2);
				
				num = getNumBasedOnClickPosition(relativeClickPosition);
				InputManager.I.handleUIPartInput(action, name, IDnum, value, num);
				if (scrollThisGrid != null)
					scrollThisGrid.scroll((int)(priorNum - num));
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// The result is the click position mapped linearly onto min..max and clamped. With size.X
		/// 92, extra 13, min 0 and max 100, a click 39.5 px right of half the handle width gives
		/// 50.
		/// </summary>
		private float getNumBasedOnClickPosition(Vector2 relativeClickPosition) {
			float newNum = 0;
			if (horizontal) {
				//adjust right edge of handle to be lined up with what the player clicked
				relativeClickPosition.X -= Game1.textures[texture_sliderHandle].Width / 2;
				
				//up until the end of the bar, minus the little part out of the far left of it
				float adjustedSizeX = size.X - extraBarPastHandle;
				
				//get fraction between far left of bar and farthest right available option
				newNum = min + (relativeClickPosition.X / adjustedSizeX) * (max - min);
			}
			else {
				//adjust bottom edge of handle to be lined up with what the player clicked
				relativeClickPosition.Y -= Game1.textures[texture_sliderHandle].Height / 2;
				
				//up until the end of the bar, minus the little part out of the far left of it
				float adjustedSizeY = size.Y - extraBarPastHandle;
				
				//get fraction between far left of bar and farthest right available option
				newNum = min + (relativeClickPosition.Y / adjustedSizeY) * (max - min);
			}
			
			//truncate value to fit requirements
			newNum = Math.Max(min, newNum);
			newNum = Math.Min(max, newNum);
			
			return newNum;
		}

		public override void handleInput_LoseFocus () {
			// Losing focus ends any drag, so later held input no longer moves this slider.
			ControlsManager.I.UIPartMouseDown = null;
		}
		
		public void changeNumAndHandleAction (int numMod) {
			// numMod goes through the num setter, so it is rounded, clamped and may click before
			// being reported.
			num += numMod;
			InputManager.I.handleUIPartInput(action, name, IDnum, value, num);
		}
		
		private void makeSound (float prevNum, float newNum) {
			if (Game1.firstGameLoaded)
				if (prevNum != newNum)
					SoundManager.I.playSound("sfx_ui_click", 1, newNum / max - 0.5f, 0, false);
		}
	}
}
