/*
 * Lays out child UI parts in a scrolling grid where each cell holds UIPartsPerCell consecutive
 * entries of uiParts, and cells fill rows of cellsPerRow. List order decides placement, while
 * uiPartsDict maps unique names to the same parts, so getPartPosition can find a part's index and
 * derive its row, column and scrolled position. For a dragged cell, that position follows the
 * mouse instead. handleInput forwards clicks to the child under the mouse, runs cell drags that
 * reorder the list through swapCellUIParts, and scrolls on the wheel. handleInput_MouselessFocus
 * keeps a drag alive while the mouse is outside the grid.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics.UI
{
	public class UIGrid : UIPart
	{
		/// <summary>
		/// Index i sits in cell i / UIPartsPerCell; the name-based lookups need this list and
		/// uiPartsDict to agree, which the add, remove, clear and rename methods keep.
		/// </summary>
		public List<UIPart> uiParts;
		public Dictionary<string, UIPart> uiPartsDict;

		public Vector2 cellSize;
		public Vector2 cellBorderSize;
		/// <summary>
		/// When nonzero, replaces the width and height of the mask in the unmasked Draw overload.
		/// </summary>
		public Vector2 maskOverride;
		/// <summary>
		/// Vertical scroll, kept between 0 and a negative limit by the scroll methods and added to
		/// every part position.
		/// </summary>
		private Vector2 scrollOffset;
		public int UIPartsPerCell;
		public int cellsPerRow;
		/// <summary>
		/// In grid-local coordinates; when its width is positive, a drag can only start with the
		/// mouse inside it.
		/// </summary>
		public Rectangle canOnlyStartDragWhenClickingInThisRect;

		public Color borderColor;

		public bool applyMask = true; // If false, parts are drawn without the grid's mask

		public bool canDragCells = false;
		public bool drawDraggedCellsWithinGridBoundariesOnly = false;
		public float timeHoldKeyBeforeCanDrag = 0f;
		public string startDragAction = "";
		public string dragAction = "";
		public bool dragActionOnlyInsteadOfActuallyReordering = false;

		public bool drawDragHighlightTargetRectangle = true;
		public bool drawDragHighlightSelfRectangle = false;

		/// <summary>
		/// Set when a drag starts and cleared once the key is no longer held, so one press starts
		/// at most one drag.
		/// </summary>
		private bool waitUntilNextMouseUpToDragCells = false;

		public float scrollSpeed = 34;
		public bool canScrollWithScrollWheel = true;
		public bool canScrollWithButtonCursor = false;
		public int scrollWithButtonCursorRowsPerScroll = 1;
		public bool scrollAction = false;

		private bool leftToRight = true;

		/// <summary>
		/// Cell being dragged, or -1 when none; its parts are placed at dragPosition + dragOffset
		/// instead of their slot.
		/// </summary>
		private int draggingCellNumber = -1;
		/// <summary>
		/// Mouse position relative to the grid with the scroll removed; getPartPosition adds
		/// scrollOffset back, so the dragged cell follows the cursor at any scroll.
		/// </summary>
		private Vector2 dragPosition = Vector2.Zero;
		private Vector2 dragOffset = Vector2.Zero;

		/// <summary>
		/// Saved by handleInput so handleInput_MouselessFocus can convert the mouse into grid
		/// coordinates, since it receives no parent position.
		/// </summary>
		private Vector2 priorParentPosition = Vector2.Zero;

		public UIGrid()
		{
			uiParts = new List<UIPart>();
			uiPartsDict = new Dictionary<string, UIPart>();
			position = Vector2.Zero;
			size = Vector2.Zero;
			scrollOffset = Vector2.Zero;
			texture = "";
		}

		public UIGrid(Vector2 position, Vector2 cellSize, Vector2 cellBorderSize, int UIPartsPerCell, int cellsPerRow, bool leftToRight, Vector2? size = null, string name = "", Color? color = null, Color? borderColor = null)
		{
			uiParts = new List<UIPart>();
			uiPartsDict = new Dictionary<string, UIPart>();
			scrollOffset = Vector2.Zero;
			text = "";
			texture = "";

			this.position = position;
			this.name = name;

			this.leftToRight = leftToRight;

			this.cellSize = cellSize;
			this.cellBorderSize = cellBorderSize;
			this.UIPartsPerCell = UIPartsPerCell;
			this.cellsPerRow = cellsPerRow;

			if (size.HasValue)
				this.size = size.Value;
			else
				this.size = new Vector2(Game1.textures[texture].Width, Game1.textures[texture].Height);

			if (color.HasValue)
				this.color = color.Value;
			else
				this.color = Color.White;

			if (borderColor.HasValue)
				this.borderColor = borderColor.Value;
			else
				this.borderColor = Color.White;

			tooltip = "";
		}

		public void addUIPart(UIPart uiPart, int insertIndex = -1)
		{

			if (insertIndex == -1)
				uiParts.Add(uiPart);
			else
				uiParts.Insert(insertIndex, uiPart);

			// Duplicate names take the lowest free _N suffix and the part itself is renamed; with
			// "slot" and "slot_1" taken, a new "slot" becomes "slot_2".
			string newName = uiPart.name;
			if (uiPartsDict.ContainsKey(newName))
			{
				int counter = 1;
				while (uiPartsDict.ContainsKey(newName))
				{
					newName = uiPart.name + "_" + counter;
					counter++;
				}
				uiPart.name = newName;
			}

			uiPartsDict.Add(uiPart.name, uiPart);
		}

		public void removeUIPart(UIPart uiPart)
		{
			uiParts.Remove(uiPart);
			uiPartsDict.Remove(uiPart.name);
		}
		public void clearUIParts()
		{
			uiParts.Clear();
			uiPartsDict.Clear();
		}
		public void renameUIPartAt(int index, string newName)
		{
			string actualNewName = newName;
			if (uiPartsDict.ContainsKey(actualNewName))
			{
				int counter = 1;
				while (uiPartsDict.ContainsKey(actualNewName))
				{
					actualNewName = newName + "_" + counter;
					counter++;
				}
				newName = actualNewName;
			}

			uiPartsDict.Remove(uiParts[index].name);
			uiParts[index].name = actualNewName;
			uiPartsDict[actualNewName] = uiParts[index];
		}

		public void renameUIPart(string oldName, string newName)
		{
			string actualNewName = newName;
			if (uiPartsDict.ContainsKey(newName))
			{
				int counter = 1;
				while (uiPartsDict.ContainsKey(actualNewName))
				{
					actualNewName = newName + "_" + counter;
					counter++;
				}
				newName = actualNewName;
			}

			// oldName must be a key, since the dictionary indexer throws otherwise; renaming a
			// part to its own name finds it taken and gives oldName_1.
			uiPartsDict[oldName].name = newName;
			uiPartsDict.Add(newName, uiPartsDict[oldName]);
			uiPartsDict.Remove(oldName);
		}

		public override void Draw(Vector2 parentPosition, float depth)
		{
			if (!visible)
				return;

			// Each part is drawn 0.0000001 lower in depth than the one before, so list order fixes
			// the layering.
			float currentDepth = depth - 0.0000001f;
			Vector2 newPos = position + parentPosition; // Grid's position on the screen itself, from top-left corner.

			Rectangle maskToUse = new Rectangle((int)(newPos.X), (int)(newPos.Y), (int)(size.X), (int)(size.Y - 1));

			if (maskOverride != Vector2.Zero)
			{
				maskToUse.Width = (int)maskOverride.X;
				maskToUse.Height = (int)maskOverride.Y;
			}

			Vector2 dragPositionOnScreen = Vector2.Zero;
			int loopCounter = 0;
			foreach (UIPart uiPart in uiParts)
			{
				bool shouldMask = true;
				// getPartPosition includes the part's own position, so it is subtracted here to
				// pass the cell origin as the part's parent position.
				newPos = position + parentPosition + getPartPosition(uiPart.name, ref shouldMask) - uiPart.position;
				float depthAdjustment = 0;
				// The dragged cell's parts shift 0.0001 in depth, far more than the step between
				// parts, and getPartPosition clears shouldMask for them so they draw unmasked.
				if (draggingCellNumber != -1)
					if (loopCounter >= draggingCellNumber * UIPartsPerCell && loopCounter < (draggingCellNumber + 1) * UIPartsPerCell)
					{
						depthAdjustment = -0.0001f;
						dragPositionOnScreen = newPos;
					}

				if (applyMask & shouldMask)
					uiPart.Draw(newPos, currentDepth + depthAdjustment, maskToUse);
				else
					uiPart.Draw(newPos, currentDepth + depthAdjustment);

				currentDepth -= 0.0000001f;

				loopCounter++;
			}

			// The gold outline marks the cell under the drag point only when it differs from the
			// dragged cell, holds parts and is not hidden by a mask.
			if (draggingCellNumber >= 0)
			{
				int targetCell = getNumberOfCellAt(dragPosition);
				int targetUIPartIndex = targetCell * UIPartsPerCell;
				if ((targetCell != draggingCellNumber) && (targetCell >= 0) && ((targetCell * UIPartsPerCell) < uiParts.Count) && (!uiParts[targetUIPartIndex].hiddenByMask))
				{
					Vector2 targetCellPosition = getPartPosition(uiParts[targetCell * UIPartsPerCell].name) + position;
					if (drawDragHighlightTargetRectangle)
						if (targetCellPosition.X < size.X && targetCellPosition.Y < size.Y)
							drawOutline(targetCellPosition + scrollOffset, parentPosition, depth - 0.0001f, 2, Color.Gold, "", cellSize);
				}

				if (drawDragHighlightSelfRectangle)
					drawOutline(dragPositionOnScreen, Vector2.Zero, depth - 0.0001f, 2, Color.White, "", cellSize);
			}

			base.Draw(parentPosition, depth);
		}

		public override void Draw(Vector2 parentPosition, float depth, Rectangle maskMax)
		{
			if (!visible)
				return;

			float currentDepth = depth - 0.0000001f;
			Vector2 newPos = position + parentPosition; // Grid's position on the screen itself, from top-left corner.
			Rectangle drawMask = new Rectangle((int)newPos.X, (int)newPos.Y, (int)size.X, (int)(size.Y - 1));
			// Parts clip to the overlap of the parent's mask and the grid's own area.
			drawMask = Rectangle.Intersect(maskMax, drawMask);

			foreach (UIPart uiPart in uiParts)
			{
				bool shouldMask = true;
				newPos = position + parentPosition + getPartPosition(uiPart.name, ref shouldMask) - uiPart.position;

				if (applyMask & shouldMask)
					uiPart.Draw(newPos, currentDepth, drawMask);
				else
					uiPart.Draw(newPos, currentDepth);

				currentDepth -= 0.0000001f;
			}

			base.Draw(parentPosition, depth, maskMax);

			// A grid hidden by its parent's mask passes that flag to every child that can be
			// masked.
			if (hiddenByMask)
			{
				foreach (UIPart uiPart in uiParts)
					if (uiPart.canBeMasked)
						uiPart.hiddenByMask = this.hiddenByMask;
			}
		}

		public override bool handleInput(Vector2 parentPosition)
		{
			return handleInput(parentPosition, "lm");
		}
		public override bool handleInput(Vector2 parentPosition, string inputKey)
		{
			if (!visible)
				return false;

			priorParentPosition = parentPosition;

			Vector2 mousePosRelativeToGridTL = ControlsManager.I.mousePos() - position - parentPosition;
			Vector2 newPos = Vector2.Zero;

			if (draggingCellNumber > -1)
				Game1.setCursor("handClosed", 2);
			else
			{

				// The first child under the mouse that reports the input as handled ends the
				// grid's handling for this frame.
				foreach (UIPart uiPart in uiParts)
				{
					newPos = getPartPosition(uiPart.name);
					if (isPositionWithinUIPart(mousePosRelativeToGridTL, newPos, uiPart))
					{
						if (uiPart.handleInput(newPos - uiPart.position + position + parentPosition, inputKey))
						{
							return true;
						}
					}
				}

			}

			if (canDragCells)
			{
				if (InputManager.I.heldActor != null)
					return false;

				if (draggingCellNumber < 0)
					if (canOnlyStartDragWhenClickingInThisRect.Width > 0)
						if (!canOnlyStartDragWhenClickingInThisRect.Contains((int)mousePosRelativeToGridTL.X, (int)mousePosRelativeToGridTL.Y))
							return false;

				if (ControlsManager.I.commandHeld[inputKey] <= 0)
					waitUntilNextMouseUpToDragCells = false;

				// A drag starts once the key has been held past 0.06 seconds and past
				// timeHoldKeyBeforeCanDrag, and either the mouse is moving or the hold has passed
				// 0.2 seconds.
				if (!waitUntilNextMouseUpToDragCells && draggingCellNumber < 0 &&
					(ControlsManager.I.commandHeld[inputKey] > 0.06f) &&
					(ControlsManager.I.commandHeld[inputKey] > timeHoldKeyBeforeCanDrag) && // If the mouse held timer is higher than the hold timer AND the mouse is moving or is being held for extra time...
					((ControlsManager.I.mouseChange != Vector2.Zero) || (ControlsManager.I.commandHeld[inputKey] > 0.2f))) // Don't start dragging until has been held over 0.2s. (This gives leniency between mouse presses and deliberate holds)
				{
					waitUntilNextMouseUpToDragCells = true;
					draggingCellNumber = getNumberOfCellAt(mousePosRelativeToGridTL);

					// Integer division counts only full cells; 7 parts at 2 per cell give 3 cells,
					// so starting on cell 3 cancels the drag.
					if (draggingCellNumber >= uiParts.Count / UIPartsPerCell)
					{
						draggingCellNumber = -1;
						return false;
					}

					SoundManager.I.playSound("sfx_step");
					if (startDragAction != "")
						InputManager.I.handleUIPartInput(startDragAction, name, draggingCellNumber);
					// The drag continues only if the mouse was over the same cell when the key
					// went down; an offset of minus half a cell centres the dragged cell on the
					// cursor.
					if (getNumberOfCellAt(ControlsManager.I.positionOnMousePressed - position - parentPosition) == draggingCellNumber)
						dragOffset = -cellSize / 2;
					else
						draggingCellNumber = -1;
				}

				if (draggingCellNumber >= 0)
				{
					if (draggingCellNumber >= uiParts.Count / UIPartsPerCell)
					{
						draggingCellNumber = -1;
						return false;
					}

					ControlsManager.I.UIPartMouseDown = this;

					// On release, the cell under the mouse is the target. Reordering is skipped
					// when dragActionOnlyInsteadOfActuallyReordering is set, and Ctrl in build
					// mode moves rather than swaps. dragAction gets the source cell as index and
					// the target as text. A negative target only ends the drag.
					if ((ControlsManager.I.commandHeld[inputKey] <= 0) || ControlsManager.I.commandReleased[inputKey])
					{
						int newCell = getNumberOfCellAt(mousePosRelativeToGridTL);
						SoundManager.I.playSound("sfx_step");
						if (newCell >= 0)
						{
							if (!dragActionOnlyInsteadOfActuallyReordering)
							{
								if (InputManager.I.currentMode == InputManager.gameMode.build && ControlsManager.I.commandHeld["Ctrl"] > 0)
									swapCellUIParts(draggingCellNumber, newCell, false);
								else
									swapCellUIParts(draggingCellNumber, newCell);
							}
							InputManager.I.handleUIPartInput(dragAction, name, draggingCellNumber, newCell.ToString());
						}

						draggingCellNumber = -1;
						dragPosition = Vector2.Zero;
						dragOffset = Vector2.Zero;
					}
					else
					{
						dragPosition = mousePosRelativeToGridTL - scrollOffset;

						return true;
					}
				}

				// With canDragCells on, any held key is consumed even without a drag, so the wheel
				// is not read on that frame.
				if (ControlsManager.I.commandHeld[inputKey] > 0)
					return true;
			}

			if (canScrollWithScrollWheel)
				if (ControlsManager.I.scrollWheelChange != 0)
				{
					scroll(new Vector2(0, ControlsManager.I.scrollWheelChange));
				}

			return false;
		}

		public override bool handleInput_MouselessFocus()
		{
			// Inside the grid this returns false and handleInput takes over; outside, it keeps the
			// drag point following the mouse.
			if (draggingCellNumber != -1)
			{
				Game1.setCursor("handClosed", 2);

				dragPosition = ControlsManager.I.mousePos() - position - priorParentPosition;
				Vector2 newMousePos2 = ControlsManager.I.mousePos() - priorParentPosition;

				if (newMousePos2.X >= position.X && newMousePos2.X <= position.X + size.X &&
					newMousePos2.Y >= position.Y && newMousePos2.Y <= position.Y + size.Y)
					return false;

				// Releasing outside the grid ends the drag without reordering or calling
				// dragAction.
				if (ControlsManager.I.commandHeld["lm"] <= 0 || ControlsManager.I.commandReleased["lm"])
				{
					draggingCellNumber = -1;
					dragPosition = Vector2.Zero;
					dragOffset = Vector2.Zero;
				}

				ControlsManager.I.UIPartMouseDown = null;

				return true;
			}
			return false;
		}

		public void scroll(Vector2 movement)
		{
			// A change of 120 moves scrollSpeed pixels, 34 by default.
			movement /= 120;
			movement *= scrollSpeed;

			scrollOffset += movement;
			// Rows are cells divided by cellsPerRow, rounded up. With 10 single-part cells, 3 per
			// row, 50-pixel rows and a 120-pixel grid, that gives 4 rows and a range of -80 to 0.
			// Shorter content pins the offset at 0 because Min is applied last.
			int numberOfRows = (int)Math.Ceiling((float)((float)uiParts.Count / UIPartsPerCell / cellsPerRow));
			scrollOffset.Y = Math.Max(scrollOffset.Y, -numberOfRows * (cellSize.Y + cellBorderSize.Y) + size.Y);
			scrollOffset.Y = Math.Min(scrollOffset.Y, 0);

			if (scrollAction)
				InputManager.I.handleUIPartInput(name + "_scroll", name, getRowOfScrollOffset());
		}

		public bool scroll(int rows)
		{
			int oldRow = getRowOfScrollOffset();
			// Positive rows move the offset toward 0, showing earlier rows; the return reports
			// whether getRowOfScrollOffset changed.
			scrollOffset.Y += rows * (cellSize.Y + cellBorderSize.Y);
			int numberOfRows = (int)Math.Ceiling((float)((float)uiParts.Count / UIPartsPerCell / cellsPerRow));
			scrollOffset.Y = Math.Max(scrollOffset.Y, -numberOfRows * (cellSize.Y + cellBorderSize.Y) + size.Y);
			scrollOffset.Y = Math.Min(scrollOffset.Y, 0);

			int newRow = getRowOfScrollOffset();
			if (scrollAction)
				InputManager.I.handleUIPartInput(name + "_scroll", name, newRow);

			if (newRow != oldRow)
				return true;

			return false;
		}

		public void scrollTo(int row)
		{
			scrollOffset.Y = -row * (cellSize.Y + cellBorderSize.Y);
			int numberOfRows = (int)Math.Ceiling((float)((float)uiParts.Count / UIPartsPerCell / cellsPerRow));
			// Unlike scroll, the limit lets the last row reach the top: 4 rows of 50 pixels allow
			// down to -150.
			scrollOffset.Y = Math.Max(scrollOffset.Y, -(numberOfRows - 1) * (cellSize.Y + cellBorderSize.Y));
			scrollOffset.Y = Math.Min(scrollOffset.Y, 0);

			if (scrollAction)
				InputManager.I.handleUIPartInput(name + "_scroll", name, getRowOfScrollOffset());
		}

		public int getRowOfScrollOffset()
		{
			// Rounds up, so a partly scrolled row counts as passed; -80 with 50-pixel rows gives
			// row 2.
			return (int)Math.Ceiling(-scrollOffset.Y / (cellSize.Y + cellBorderSize.Y));
		}

		public int getRowOfPos(float pos)
		{
			return (int)Math.Ceiling(-pos / (cellSize.Y + cellBorderSize.Y));
		}

		public int getNumberOfCellAt(Vector2 v)
		{
			// Subtracting the fraction truncates toward zero, so points less than one pitch above
			// or left still map to row or column 0. With 40-pixel cells, 10-pixel borders, 3 per
			// row and no scroll, (120, 60) gives column 2, row 1, cell 5.
			v -= scrollOffset;
			float newYPos = v.Y / (cellSize.Y + cellBorderSize.Y);
			newYPos -= newYPos % 1;

			float newXPos = v.X / (cellSize.X + cellBorderSize.X);
			newXPos -= newXPos % 1;

			int result = (int)(newXPos + (newYPos * cellsPerRow));

			return result;
		}

		public void swapCellUIParts(int cell1, int cell2, bool replace = true)
		{
			// A check of Count + 1 > index + UIPartsPerCell means the whole cell lies inside the
			// list.
			int uiPartIndex1 = cell1 * UIPartsPerCell;
			int uiPartIndex2 = cell2 * UIPartsPerCell;

			uiPartIndex1 = Math.Max(uiPartIndex1, 0);
			uiPartIndex2 = Math.Max(uiPartIndex2, 0);

			// Runs only when both cells are full: each source part is removed and reinserted at
			// uiPartIndex2 - 1, or at 0 when the target index is 0, leaving the other parts in
			// order.
			if (!replace)
			{
				if ((uiParts.Count + 1 > uiPartIndex2 + UIPartsPerCell) && (uiParts.Count + 1 > uiPartIndex1 + UIPartsPerCell))
				{
					// This handles putting the selected UIPart into the specified target cell -- NOT swapping both source and target UIParts' places.
					// The rest of the UIParts (besides source and target) remain in their original order and just shift to accommodate the moved UIPart.
					for (int loopCounter = 0; loopCounter < UIPartsPerCell; loopCounter++)
					{
						UIPart temp1 = uiParts[uiPartIndex1 + loopCounter];
						uiParts.Remove(temp1);
						if (uiPartIndex2 == 0)
							uiPartIndex2 = 1;
						uiParts.Insert(uiPartIndex2 - 1, temp1);
					}
				}
				InputManager.I.handleUIPartInput("swapGridItem", name);
			}
			else
			{
				if (cell1 != cell2)
				{
					// Both parts are removed, then reinserted, with the -1 absorbing the index
					// shift from the earlier removal. With one part per cell, swapping cells 0 and
					// 2 turns [A,B,C,D] into [C,B,A,D].
					if ((uiParts.Count + 1 > uiPartIndex2 + UIPartsPerCell) && (uiParts.Count + 1 > uiPartIndex1 + UIPartsPerCell))
					{
						for (int loopCounter = 0; loopCounter < UIPartsPerCell; loopCounter++)
						{
							UIPart temp1 = uiParts[uiPartIndex1 + loopCounter];
							UIPart temp2 = uiParts[uiPartIndex2 + loopCounter];

							uiParts.Remove(temp1);
							uiParts.Remove(temp2);

							if (uiPartIndex1 > uiPartIndex2)
							{
								if (uiPartIndex1 <= 0)
									uiPartIndex1 = 1;
								uiParts.Insert(uiPartIndex1 - 1, temp2);
								uiParts.Insert(uiPartIndex2, temp1);
							}
							else
							{
								if (uiPartIndex2 <= 0)
									uiPartIndex2 = 1;
								uiParts.Insert(uiPartIndex2 - 1, temp1);
								uiParts.Insert(uiPartIndex1, temp2);
							}
						}
					}
					else if (uiParts.Count + 1 > uiPartIndex1 + UIPartsPerCell)
					{
						for (int loopCounter = 0; loopCounter < UIPartsPerCell; loopCounter++)
						{
							UIPart temp1 = uiParts[uiPartIndex1 + loopCounter];
							uiParts.Remove(temp1);
							uiParts.Add(temp1);
						}
					}
				}
				InputManager.I.handleUIPartInput("swapGridItem", name);
			}
		}

		public Vector2 getPartPosition(string name, bool addGridPosition = true)
		{
			bool throwaway = false;
			return getPartPosition(name, ref throwaway, addGridPosition);
		}
		/// <summary>
		/// With addGridPosition true the result starts at zero, with false at the grid position;
		/// columns go along X, or along Y when leftToRight is false. An unknown name gives only
		/// that start plus scrollOffset.
		/// </summary>
		public Vector2 getPartPosition(string name, ref bool shouldMask, bool addGridPosition = true)
		{
			Vector2 result = Vector2.Zero;
			if (!addGridPosition)
				result = position;

			if (uiPartsDict.ContainsKey(name))
			{
				int loopCounter = uiParts.IndexOf(uiPartsDict[name]);
				int horizontalLocation = loopCounter / UIPartsPerCell;
				int verticalLocation = horizontalLocation / cellsPerRow;
				horizontalLocation %= cellsPerRow;

				result.Y += (cellSize.Y + cellBorderSize.Y) * verticalLocation;
				if (leftToRight)
					result.X += (cellSize.X + cellBorderSize.X) * horizontalLocation;
				else
					result.Y += (cellSize.Y + cellBorderSize.Y) * horizontalLocation;

				shouldMask = true;
				// The dragged cell takes the drag position and is left unmasked;
				// drawDraggedCellsWithinGridBoundariesOnly pulls it back inside the grid's area.
				if ((horizontalLocation + (cellsPerRow * verticalLocation)) == draggingCellNumber)
				{
					result = dragPosition + dragOffset;
					shouldMask = false;

					if (drawDraggedCellsWithinGridBoundariesOnly)
					{
						result.X = Math.Max(result.X, position.X);
						if (result.X + cellSize.X > position.X + size.X)
							result.X = position.X;

						result.Y = Math.Max(result.Y, position.Y);
						if (result.Y + cellSize.Y > position.Y + size.Y)
							result.Y = size.Y - cellSize.Y;
					}
				}

				result += uiPartsDict[name].position;
			}

			return result + scrollOffset;
		}
		/// <summary>
		/// Here addGridPosition true starts from the grid position, the opposite of the name-based
		/// overload, and the dragged cell is not pulled back inside the grid.
		/// </summary>
		public Vector2 getPartPosition(UIPart part, bool addGridPosition = true)
		{
			Vector2 result = Vector2.Zero;
			if (addGridPosition)
				result = position;

			if (uiParts.Contains(part))
			{
				int loopCounter = uiParts.IndexOf(part);
				int horizontalLocation = loopCounter / UIPartsPerCell;
				int verticalLocation = horizontalLocation / cellsPerRow;
				horizontalLocation %= cellsPerRow;

				result.Y += (cellSize.Y + cellBorderSize.Y) * verticalLocation;
				if (leftToRight)
					result.X += (cellSize.X + cellBorderSize.X) * horizontalLocation;
				else
					result.Y += (cellSize.Y + cellBorderSize.Y) * horizontalLocation;

				if ((horizontalLocation + (cellsPerRow * verticalLocation)) == draggingCellNumber)
				{
					result = dragPosition + dragOffset;
				}

				result += uiParts[loopCounter].position;
			}

			return result + scrollOffset;
		}
	}
}
