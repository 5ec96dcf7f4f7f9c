using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx.Components.Business.Messages;

namespace Phx.Components.Business
{
	// Messages are cached to output them when the process is completed

	/// <summary>
	/// This class provides PlatingBorderDesign functionality.
	/// </summary>
	internal class PlatingBorderDesign : IPlatingBorderDesign
	{
		#region Fields

		#region Private Fields

		/// <summary>
		/// The chached carriage directions
		/// </summary>
		private readonly Dictionary<int, IControlDataCarriageDirection> carriageDirections = new Dictionary<int, IControlDataCarriageDirection>();

		/// <summary>
		/// The cached range information of colors
		/// </summary>
		private readonly List<ColorRangeInfo> colorRanges = new List<ColorRangeInfo>();

		/// <summary>
		/// The cached range information of intarsia insertions
		/// </summary>
		private readonly List<ColorRangeInfo> insertRanges = new List<ColorRangeInfo>();

		/// <summary>
		/// The cached process messages
		/// </summary>
		private readonly List<EvidenceMessage> messages = new List<EvidenceMessage>();

		/// <summary>
		/// The instance of the search syntax generator
		/// </summary>
		private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

		/// <summary>
		/// The chached range information of selected rows
		/// </summary>
		private readonly List<SelectionRangeInfo> selectedRanges = new List<SelectionRangeInfo>();

		/// <summary>
		/// The plating colors
		/// </summary>
		private ITableRefPlatingColor tablePlatingColor;

		#endregion Private Fields

		#endregion Fields
		#region Properties

		#region Other Properties

		/// <summary>
		/// Gets a value indicating whether to do set carriage direction to data based on the algortihm. 
		/// Only true, if no selection. false is used for selection, on new calculation.
		/// </summary>
		/// <value>
		///     <c>true</c> if do set the carriage direction data; otherwise, <c>false</c>.
		/// </value>
		public bool DoSetCarriageDirection { get; set; }

		#endregion

		#endregion Properties

		#region Methods

		#region Interface IPlatingBorderDesign Methods

		/// <summary>
		/// Processes this instance.
		/// </summary>
		/// <returns>
		/// The status of the process
		/// </returns>
		public bool Process()
		{
			// Messages are collected per run and published at the end.
			this.messages.Clear();
			this.colorRanges.Clear();
			this.insertRanges.Clear();
			this.selectedRanges.Clear();

			// Check if there is a selection
			if (this.UseSelection && !this.StateData.IsSelected)
			{
				// Cancel process if no selection selection found
				this.messages.Add(new PBD_NoSelectionInPatternMessage(null));

				PublishMessages();

				return false;
			}

			// This fills selectedRanges with the blocks of consecutive rows that contain plating.
			this.ComputeSelection(this.UseSelection);

			if (this.selectedRanges == null || !this.selectedRanges.Any())
			{
				// Cancel this command, no selection found
				this.messages.Add(new PBD_NoPlatingInSearchAreaMessage());

				PublishMessages();

				return false;
			}

			foreach (SelectionRangeInfo currentSelectionRange in this.selectedRanges)
			{
				var fromIndexRow = currentSelectionRange.FromRowIndex;
				var toIndexRow = currentSelectionRange.ToRowIndex;

				for (int currentRow = fromIndexRow; currentRow <= toIndexRow; currentRow++)
				{
					this.ComputeColorRangesOfRow(currentRow);
				}
			}

			// Update carriage directions
            this.CalculateAndSetCarriageDirection(this.StartCarriageDirection, this.DoSetCarriageDirection);

            // The plating table must be set before colour corrections and insertions, because both
            // read from it.
            this.tablePlatingColor = this.StateData.PatternProject.TablePlatingColor;
			
			// All ranges are found before any are written, so insertions cannot change the
			// detection of later rows.
			foreach (ColorRangeInfo currentColorRange in this.colorRanges)
			{
				this.FindIntarsiaRange(currentColorRange);
			}

			foreach (ColorRangeInfo insertRange in this.insertRanges)
			{
				this.InsertPlatingToRange(insertRange);
			}

			PublishMessages();

			return true;
		}

		/// <summary>
		/// Gets or sets the start carriage direction.
		/// </summary>
		/// <value>
		/// The start carriage direction.
		/// </value>
		public CarriageDirection StartCarriageDirection { get; set; }

		/// <summary>
		/// Gets or sets the state data.
		/// </summary>
		/// <value>
		/// The state data.
		/// </value>
		public IDesignStateData StateData { get; set; }

		/// <summary>
		/// Gets or sets the step with of the left side.
		/// </summary>
		/// <value>
		/// The step with of the left side.
		/// </value>
		public int StepWidthLeft { get; set; }

		/// <summary>
		/// Gets or sets the step with of the right side.
		/// </summary>
		/// <value>
		/// The step with of the right side.
		/// </value>
		public int StepWidthRight { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether selection to be used.
		/// </summary>
		/// <value>
		/// <c>true</c> if the selection to be used; otherwise, <c>false</c>.
		/// </value>
		public bool UseSelection { get; set; }

		#endregion

		#region Private Methods

		/// <summary>
		/// Calculates the carriage direction automatically.
		/// </summary>
		/// <param name="carriageDirectionStart">The start carriage direction.</param>
        /// <param name="doSetDataToRows">True, if the data is to be applied to the row data. True for call with no selection.</param>
		private void CalculateAndSetCarriageDirection(CarriageDirection carriageDirectionStart, bool doSetDataToRows)
		{
            carriageDirections.Clear();

            foreach (SelectionRangeInfo currentSelectionRange in this.selectedRanges)
			{
                // Every selected row range starts again from the start direction, so direction
                // alternates only within a block of consecutive plating rows.
                CarriageDirection carriageDirection = carriageDirectionStart;
                for (int rowIndex = currentSelectionRange.FromRowIndex; rowIndex <= currentSelectionRange.ToRowIndex; rowIndex++)
				{
					IRowData rowData = this.StateData.GetRowByIndex(rowIndex);
					IControlDataCarriageDirection cdcd = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
					// Rows with a fixed direction are cached as well, so FindIntarsiaRange can
					// look up any row in the selected ranges.
					this.carriageDirections[rowIndex] = cdcd;

					if (cdcd.IsAuto == true)
					{
						IControlDataCarriageDirectionRw cdcdrw = cdcd.GetWriteable();

						cdcdrw.SetCarriageDirectionInstruction(carriageDirection);
						this.carriageDirections[rowIndex] = cdcdrw as IControlDataCarriageDirection;

                        // Without this flag, only the cache gets the computed direction and the
                        // row data stays unchanged.
                        if (doSetDataToRows)
                        {
                            rowData.Set(ControlDataKind.CarriageDirection, cdcdrw);
                        }
                    }

                    // The direction flips for every row, whether or not the row is automatic. Any
                    // other direction value stays as it is for the rest of the range.
                    if (carriageDirection == CarriageDirection.CarColLeft)
					{
						carriageDirection = CarriageDirection.CarColRight;
					}
					else if (carriageDirection == CarriageDirection.CarColRight)
					{
						carriageDirection = CarriageDirection.CarColLeft;
					}
				}
			}
		}

		/// <summary>
		/// Computes the color ranges of the row with the given row index.
		/// </summary>
		/// <param name="rowIndex">Index of the row.</param>
		private void ComputeColorRangesOfRow(int rowIndex)
		{
			IRowData row = this.StateData.GetRowByIndex(rowIndex);
			INeedleDataColorIndexFront colors = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);

			var positions = new List<int>();
			// Position 0 is recorded as a run start only when its key is not 0. Later, a position
			// is recorded each time the key changes.
			Key16 lastColor = colors[0];
			if (lastColor.Key != 0)
			{
				positions.Add(0);
			}

			for (int i = 0; i < colors.Length; i++)
			{
				if (colors[i].Key != lastColor.Key)
				{
					positions.Add(i);
					lastColor = colors[i];
				}
			}

			var rangeInfo = new List<ColorRangeInfo>();
			for (int i = 0; i < positions.Count; i++)
			{
				var posFrom = positions[i];
				if (colors[posFrom].GetTableColorType() == TableColorTypes.PlatingColor)
				{
					// The last run reaches up to the last needle of the pattern.
					var posTo = i < positions.Count - 1 ? positions[i + 1] - 1 : this.StateData.NrOfNeedles - 1;
					var currentColorRange = new ColorRangeInfo()
					{
						PositionFrom = posFrom,
						PositionTo = posTo,
						ColorKey = colors[posFrom],
						Row = row,
						PositionIndex = 0,
						ColorKeyLeftNeighbor = new Key16(0)
					};

					// On the first needle there is no left neighbour, so the key stays 0.
					if (currentColorRange.PositionFrom - 1 >= 0)
					{
						currentColorRange.ColorKeyLeftNeighbor = colors[currentColorRange.PositionFrom - 1];
					}

					if (currentColorRange.PositionTo < colors.Length - 1)
					{
						currentColorRange.ColorKeyRigthNeighbor = colors[currentColorRange.PositionTo + 1];
					}

					rangeInfo.Add(currentColorRange);
				}
			}

			// cache the selected color ranges
			if (rangeInfo.Count > 1)
			{
				// PositionIndex counts the plating ranges of a row from 1, but only when the row
				// has more than one. A single range keeps 0.
				var rangeIndex = 1;
				foreach (ColorRangeInfo colorRange in rangeInfo)
				{
					colorRange.PositionIndex = rangeIndex;
					this.colorRanges.Add(colorRange);

					rangeIndex++;
				}
			}
			else if (rangeInfo.Count == 1)
			{
				// cache the selected color range
				this.colorRanges.Add(rangeInfo.First());
			}
		}

        /// <summary>
        /// Computes the selection.
        /// </summary>
        /// <param name="useSelection">if set to <c>true</c> use selection, otherwise do it on whole pattern.</param>
        private void ComputeSelection(bool useSelection)
        {
			// create a list of valid rows
			var rowDatas = new List<IRowData>();
            foreach (IRowData row in this.StateData.Rows)
			{
                var selection = (row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection));
                // Selected rows, and every row when no selection is used, are checked over their
                // full width. Otherwise only the span of selected columns and rectangle marks is
                // checked.
                if (row.IsRowSelected || !useSelection)
				{
					var colors = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndex);
					bool isPlating = colors.Occurrences.Any(a => a.GetTableColorType() == TableColorTypes.PlatingColor);
					if (isPlating)
					{
						// Add row if it countains any plating color
						rowDatas.Add(row);
					}
				}
				else
				{
					// Get the indices of selected columns
					int indexFrom = int.MaxValue;
					int indexTo = int.MinValue;
					if (this.StateData.Columns.Any(a => a.IsColumnSelected))
					{
						// Column numbers are 1-based and are turned into 0-based needle indices.
						// The bounds widen to cover both the column selection and the rectangle
						// marks.
						indexFrom = Math.Min(indexFrom, this.StateData.Columns.First(a => a.IsColumnSelected).ColumnNumber - 1);
						indexTo = Math.Max(indexTo, this.StateData.Columns.Last(a => a.IsColumnSelected).ColumnNumber - 1);
					}

					if (selection.Occurrences.Any(e => (e & SelectionKind.Rectangle) == SelectionKind.Rectangle))
					{
						indexFrom = Math.Min(indexFrom, selection.IndexOf(selection.First(a => (a & SelectionKind.Rectangle) == SelectionKind.Rectangle)));
						indexTo = Math.Max(indexTo, selection.LastIndexOf(selection.Last(a => (a & SelectionKind.Rectangle) == SelectionKind.Rectangle)));
					}

					// Check if the row supports the current selection marks
					int length = indexTo - indexFrom + 1;
					var colors = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndex);
					var isPlating = colors.Skip(indexFrom).Take(length).Any(a => a.GetTableColorType() == TableColorTypes.PlatingColor);
					if (isPlating)
					{
						// Add row if it countains any plating color
						rowDatas.Add(row);
					}
				}
			}

			// cancel process if no rows countains plating colors
			if (!rowDatas.Any())
			{
				return;
			}

			if (rowDatas.Count == 1)
			{
				// Given only one plating row
				SelectionRangeInfo rangeInfo = new SelectionRangeInfo()
				{
					FromRowIndex = rowDatas.First().RowIndex,
					ToRowIndex = rowDatas.First().RowIndex
				};

				this.selectedRanges.Add(rangeInfo);
			}
			else
			{
				// Search row ranges with continuous plating colors
				SelectionRangeInfo rangeInfo;
				// Consecutive row indices are joined into one range. Example: plating rows 4, 5,
				// 6, 9 and 10 give the ranges 4..6 and 9..10. This relies on Rows being in
				// ascending index order.
				var newRangeStartRowIndex = rowDatas.First().RowIndex;
				for (int colIndex = 1; colIndex < rowDatas.Count; colIndex++)
				{
					var currentRowIndex = rowDatas[colIndex].RowIndex;
					var previousRowIndex = rowDatas[colIndex - 1].RowIndex;
					if (currentRowIndex != previousRowIndex + 1)
					{
						rangeInfo = new SelectionRangeInfo()
						{
							FromRowIndex = newRangeStartRowIndex,
							ToRowIndex = previousRowIndex
						};

						this.selectedRanges.Add(rangeInfo);
						newRangeStartRowIndex = currentRowIndex;
					}
				}

				rangeInfo = new SelectionRangeInfo()
				{
					FromRowIndex = newRangeStartRowIndex,
					ToRowIndex = rowDatas.Last().RowIndex
				};

				this.selectedRanges.Add(rangeInfo);
			}
		}

		/// <summary>
		/// Corrects the range with color respecting border lines.
		/// Border lines are colors which have the same colors or are the same colors of neighbor colors.
		/// Correct the length (=range) of the row if there is a border line as neighbor of the search color.
		/// </summary>
		/// <param name="rangeInfo">Contains data about the color range</param>
		private void CorrectRangeWithColor(ColorRangeInfo rangeInfo)
		{
			// Only rows that contain any plating colour on the front are trimmed.
			var countPlating = rangeInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(e => e.GetTableColorType() == TableColorTypes.PlatingColor);
			if (countPlating)
			{
				var needleColors = rangeInfo.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
				Key16 currentColor;
				if (!rangeInfo.IsLeft)
				{
					// Starting from the outer end, needles are removed while they hold a plating
					// whose colours all occur in the range's plating. The loop stops at the first
					// plating that does not.
					for (int colIndex = rangeInfo.PositionTo; colIndex >= rangeInfo.PositionFrom; colIndex--)
					{
						currentColor = needleColors[colIndex];
						if (currentColor.GetTableColorType() == TableColorTypes.PlatingColor)
						{
							var isLinesWithSameColors = this.IsPlatingWithSameColors(rangeInfo.ColorKey, currentColor);
							if (!isLinesWithSameColors)
							{
								break;
							}

							rangeInfo.PositionTo--;
						}
					}

					// Next, needles are removed from the outer end until one of them holds a
					// colour that belongs to the range's plating.
					for (int colIndex = rangeInfo.PositionTo; colIndex >= rangeInfo.PositionFrom; colIndex--)
					{
						currentColor = needleColors[colIndex];
						if (currentColor.GetTableColorType() == TableColorTypes.PlatingColor)
						{
							// A plating needle is compared by the first colour of its plating
							// entry.
							currentColor = this.tablePlatingColor[currentColor].ColorKeys.FirstOrDefault();
						}

						if (!this.tablePlatingColor[rangeInfo.ColorKey].ColorKeys.Contains(currentColor))
						{
							rangeInfo.PositionTo--;
							continue;
						}

						break;
					}
				}
				else
				{
					for (int colIndex = rangeInfo.PositionFrom; colIndex <= rangeInfo.PositionTo; colIndex++)
					{
						currentColor = needleColors[colIndex];
						if (currentColor.GetTableColorType() == TableColorTypes.PlatingColor)
						{
							var isLinesWithSameColors = this.IsPlatingWithSameColors(rangeInfo.ColorKey, currentColor);
							if (!isLinesWithSameColors)
							{
								break;
							}

							rangeInfo.PositionFrom++;
						}
					}

					for (int colIndex = rangeInfo.PositionFrom; colIndex <= rangeInfo.PositionTo; colIndex++)
					{
						currentColor = needleColors[colIndex];
						if (currentColor.GetTableColorType() == TableColorTypes.PlatingColor)
						{
							currentColor = this.tablePlatingColor[currentColor].ColorKeys.FirstOrDefault();
						}

						if (!this.tablePlatingColor[rangeInfo.ColorKey].ColorKeys.Contains(currentColor))
						{
							rangeInfo.PositionFrom++;
							continue;
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Corrects the range of intarsia insertation with the selection.
		/// </summary>
		/// <param name="rangeCurrent">The current range.</param>
		private void CorrectRangeWithSelection(ColorRangeInfo rangeCurrent)
		{
			// Without a selection the range is kept as it is.
			if (this.UseSelection)
			{
				var columnDatas = this.StateData.Columns.ToList();
				var selection = rangeCurrent.Row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
				bool hasSelection = selection.Occurrences.Any(e => (e & SelectionKind.Rectangle) == SelectionKind.Rectangle);
				if (hasSelection)
				{
					if (!rangeCurrent.IsLeft)
					{
						var rowDatas = rangeCurrent.Row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
						// The end moves inward until it reaches a needle that has a rectangle mark
						// or lies in a selected column, so no needle outside the selection gets
						// written.
						for (int colIndex = rangeCurrent.PositionTo; colIndex >= rangeCurrent.PositionFrom; colIndex--)
						{
							if ((rowDatas[colIndex] & SelectionKind.Rectangle) == SelectionKind.Rectangle)
							{
								break;
							}

							if (columnDatas[colIndex].IsColumnSelected)
							{
								break;
							}

							rangeCurrent.PositionTo--;
						}
					}
					else
					{
						var rowDatas = rangeCurrent.Row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
						for (int colIndex = rangeCurrent.PositionFrom; colIndex <= rangeCurrent.PositionTo; colIndex++)
						{
							if ((rowDatas[colIndex] & SelectionKind.Rectangle) == SelectionKind.Rectangle)
							{
								break;
							}

							if (columnDatas[colIndex].IsColumnSelected)
							{
								break;
							}

							rangeCurrent.PositionFrom++;
						}
					}
				}
				else if (this.StateData.Columns.Any(a => a.IsColumnSelected))
				{
					if (!rangeCurrent.IsLeft)
					{
						for (int colIndex = rangeCurrent.PositionTo; colIndex >= rangeCurrent.PositionFrom; colIndex--)
						{
							if (columnDatas[colIndex].IsColumnSelected)
							{
								break;
							}

							rangeCurrent.PositionTo--;
						}
					}
					else
					{
						for (int colIndex = rangeCurrent.PositionFrom; colIndex <= rangeCurrent.PositionTo; colIndex++)
						{
							if (columnDatas[colIndex].IsColumnSelected)
							{
								break;
							}

							rangeCurrent.PositionFrom++;
						}
					}
				}
			}
		}

        /// <summary>
        /// Finds the intarsia range.
        /// </summary>
        /// <param name="rangeInfo">The range information.</param>
        private void FindIntarsiaRange(ColorRangeInfo rangeInfo)
        {
            // Every colour range comes from a row inside a selected range, so its row index is
            // already cached by CalculateAndSetCarriageDirection. Rows without a direction
            // instruction get no intarsia ranges.
            var carriageDirectionToUse = this.carriageDirections[rangeInfo.Row.RowIndex].CarriageDirectionInstruction;
            if (!carriageDirectionToUse.HasValue)
            {
                return;
            }

            CarriageDirection carriageDirectionCurrent = carriageDirectionToUse.Value;
            int stepSize = 1;

            foreach (ColorRangeInfo rangeCurrent in this.colorRanges)
            {
                // Each range is only compared with ranges of the same colour key in the next row,
                // so a border is only found between two neighbouring rows.
                if (rangeCurrent.Row.RowIndex == rangeInfo.Row.RowIndex + 1)
                {
                    if (rangeCurrent.ColorKey.Key == rangeInfo.ColorKey.Key)
                    {
                        // For rows whose direction is automatic, the start direction is used here
                        // instead of the alternated value cached for the row.
                        if (carriageDirections[rangeInfo.Row.RowIndex].IsAuto)
                        {
                            carriageDirectionCurrent = this.StartCarriageDirection;
                        }

                        // With the carriage to the left, the insertion goes on the right border.
                        // Example: this row 10..20 and the next row 12..30 with StepWidthRight 2
                        // give a new range 21..28 in this row.
                        if (carriageDirectionCurrent == CarriageDirection.CarColLeft)
                        {
                            // current range is in the bottom row range
                            if (rangeCurrent.PositionTo > rangeInfo.PositionTo &&
                                rangeCurrent.PositionFrom <= rangeInfo.PositionTo + stepSize)
                            {
                                ColorRangeInfo currentRange = new ColorRangeInfo()
                                {
                                    PositionFrom = rangeInfo.PositionTo + 1,
                                    PositionTo = rangeCurrent.PositionTo - StepWidthRight,
                                    Row = rangeInfo.Row,
                                    ColorKey = rangeInfo.ColorKey,
                                    ColorKeyLeftNeighbor = rangeInfo.ColorKeyLeftNeighbor,
                                    ColorKeyRigthNeighbor = rangeInfo.ColorKeyRigthNeighbor,
                                    IsLeft = false
                                };

                                // The range is first cut to the selection, then to colour borders.
                                // Either step can shrink it to nothing.
                                this.CorrectRangeWithSelection(currentRange);
                                this.CorrectRangeWithColor(currentRange);
                                // Ranges that the corrections shrank to zero or negative length
                                // are dropped.
                                if (currentRange.Length > 0)
                                {
                                    this.insertRanges.Add(currentRange);
                                }
                            }
                            else if (rangeCurrent.PositionTo < rangeInfo.PositionTo &&
                                     rangeCurrent.PositionTo >= rangeInfo.PositionFrom - stepSize)
                            {
                                ColorRangeInfo currentRange = new ColorRangeInfo()
                                {
                                    PositionFrom = rangeCurrent.PositionTo + 1,
                                    PositionTo = rangeInfo.PositionTo - StepWidthRight,
                                    Row = rangeCurrent.Row,
                                    ColorKey = rangeInfo.ColorKey,
                                    ColorKeyLeftNeighbor = rangeCurrent.ColorKeyLeftNeighbor,
                                    ColorKeyRigthNeighbor = rangeCurrent.ColorKeyRigthNeighbor,
                                    IsLeft = false
                                };

                                this.CorrectRangeWithSelection(currentRange);
                                this.CorrectRangeWithColor(currentRange);
                                if (currentRange.Length > 0)
                                {
                                    this.insertRanges.Add(currentRange);
                                }
                            }
                        }
                        else if (carriageDirectionCurrent == CarriageDirection.CarColRight)
                        {
                            // current range is in the bottom row
                            if (rangeCurrent.PositionFrom < rangeInfo.PositionFrom &&
                                rangeCurrent.PositionTo >= rangeInfo.PositionFrom - stepSize)
                            {
                                // Example: the next row starts at 5, StepWidthLeft is 2 and this
                                // range starts at 15. That gives currentFrom 7, 8 positions, and a
                                // range 7..14 in this row.
                                int currentFrom = rangeCurrent.PositionFrom + this.StepWidthLeft;
                                int currentPositions = rangeInfo.PositionFrom - currentFrom;

                                ColorRangeInfo currentRange = new ColorRangeInfo()
                                {
                                    PositionFrom = currentFrom,
                                    PositionTo = currentFrom + currentPositions - 1,
                                    Row = rangeInfo.Row,
                                    ColorKey = rangeInfo.ColorKey,
                                    ColorKeyLeftNeighbor = rangeInfo.ColorKeyLeftNeighbor,
                                    ColorKeyRigthNeighbor = rangeInfo.ColorKeyRigthNeighbor,
                                    IsLeft = true
                                };

                                this.CorrectRangeWithSelection(currentRange);
                                this.CorrectRangeWithColor(currentRange);
                                if (currentRange.Length > 0)
                                {
                                    this.insertRanges.Add(currentRange);
                                }
                            }
                            // current range is in the bottom row range
                            else if (rangeCurrent.PositionFrom > rangeInfo.PositionFrom &&
                                     rangeCurrent.PositionFrom <= rangeInfo.PositionTo + stepSize)
                            {
                                ColorRangeInfo currentRange = new ColorRangeInfo()
                                {
                                    PositionFrom = rangeInfo.PositionFrom + this.StepWidthLeft,
                                    PositionTo = rangeCurrent.PositionFrom - 1,
                                    Row = rangeCurrent.Row,
                                    ColorKey = rangeInfo.ColorKey,
                                    ColorKeyLeftNeighbor = rangeCurrent.ColorKeyLeftNeighbor,
                                    ColorKeyRigthNeighbor = rangeCurrent.ColorKeyRigthNeighbor,
                                    IsLeft = true
                                };

                                this.CorrectRangeWithSelection(currentRange);
                                this.CorrectRangeWithColor(currentRange);
                                if (currentRange.Length > 0)
                                {
                                    this.insertRanges.Add(currentRange);
                                }
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Gets the all color keys.
		/// </summary>
		/// <param name="platingColor">Color of the plating.</param>
		/// <returns>
		/// A new instance of Key16[]
		/// </returns>
		[NotNull]
		private static Key16[] GetAllColorKeys([NotNull]ITableItemRefPlatingColor platingColor)
		{
			// The order Color1 to Color8 is significant, because callers compare these arrays
			// position by position.
			var platingColors = new Key16[] {
				platingColor.Color1Key,
				platingColor.Color2Key,
				platingColor.Color3Key,
				platingColor.Color4Key,
				platingColor.Color5Key,
				platingColor.Color6Key,
				platingColor.Color7Key,
				platingColor.Color8Key
			};
			return platingColors;
		}

		/// <summary>
		/// Gets the all YPI keys.
		/// </summary>
		/// <param name="platingColor">Color of the plating.</param>
		/// <returns>
		/// A new instance of Key16[]
		/// </returns>
		[NotNull]
		private static Key16[] GetAllYpiKeys([NotNull] ITableItemRefPlatingColor platingColor)
		{
			var platingColors = new Key16[] {
				platingColor.Ypi1Key,
				platingColor.Ypi2Key,
				platingColor.Ypi3Key,
				platingColor.Ypi4Key,
				platingColor.Ypi5Key,
				platingColor.Ypi6Key,
				platingColor.Ypi7Key,
				platingColor.Ypi8Key
			};
			return platingColors;
		}

		/// <summary>
		/// returns the colorKey of the platingColor list if the colors and Ypis are the same
		/// If no item available in the table it will be added
		/// </summary>
		/// <param name="platingColors">Colors of plating.</param>
		/// <param name="platingColorItem">The plating colour item.</param>
		/// <returns></returns>
		private Key16 GetChangedPlatingColor(Key16[] platingColors, ITableItemRefPlatingColor platingColorItem)
		{
			var platingYpis = GetAllYpiKeys(platingColorItem);
			var platingColorNew = Key16.Empty;
			foreach (var item in this.tablePlatingColor)
			{
				// An existing entry is reused only when colours and YPIs match in the same order
				// in all eight slots.
				if (GetAllColorKeys(item).SequenceEqual(platingColors) && GetAllYpiKeys(item).SequenceEqual(platingYpis))
				{
					platingColorNew = item.Key;
					break;
				}
			}

			// Key16.Empty means no matching entry was found.
			if (platingColorNew.Key == Key16.Empty.Key)
			{
				// no entry found, the plating is not available in table, so add it to table
				bool success = false;
				var ca = DependencyInjectionFactory.GetInstance<IColorAssignment>();
				// An entry without colour keys counts as free. If none is free, an error message
				// is cached and Empty is returned, so the caller skips the range.
				var freeItem = this.tablePlatingColor.FirstOrDefault(a => !a.ColorKeys.Any());
				if (freeItem != null)
				{
					platingColorNew = freeItem.Key;
					success = true;
					var index = 0;
					foreach (var key in platingColors)
					{
						// Colours are assigned to slots 0 to 7 in the rearranged order.
						ca.AssignPlatingColor(freeItem, key, index++);
					}

					// The YPIs keep the slot order of the source entry. Only the colours are
					// rearranged.
					for (int n = 0; n < platingYpis.Length; n++)
					{
						switch (n)
						{
							case 0: freeItem.Ypi1Key = platingYpis[n]; break;
							case 1: freeItem.Ypi2Key = platingYpis[n]; break;
							case 2: freeItem.Ypi3Key = platingYpis[n]; break;
							case 3: freeItem.Ypi4Key = platingYpis[n]; break;
							case 4: freeItem.Ypi5Key = platingYpis[n]; break;
							case 5: freeItem.Ypi6Key = platingYpis[n]; break;
							case 6: freeItem.Ypi7Key = platingYpis[n]; break;
							case 7: freeItem.Ypi8Key = platingYpis[n]; break;
						}
					}
				}

				if (success)
				{
					this.messages.Add(new PBD_NewPlatingColorMessage(
						freeItem.Key.GetPlatingColorName(),
						this.StateData,
						searchSyntaxGenerator.SearchColor(freeItem.Key)));
				}
				else
				{
					this.messages.Add(new PBD_NewPlatingColorErrorMessage());
				}
			}

			return platingColorNew;
		}

		/// <summary>
		/// Gets the index of the leading color using the plating color, Ypi and carriage direction of the row 
		/// which contains the plating to insert as intarsia.
		/// </summary>
		/// <param name="platingColorItem">The plating color item.</param>
		/// <param name="carriageDirection">The carriage direction.</param>
		/// <returns>The index of the color</returns>
		private int GetIndexOfLeadingColor(ITableItemRefPlatingColor platingColorItem, CarriageDirection? carriageDirection)
		{
			// Without a YPI table or a carriage direction, the first colour leads.
			var ypiTable = (platingColorItem.Table?.Presenter as IPatternProjectData)?.TableYpi;
			if (ypiTable == null || !carriageDirection.HasValue)
			{
				return 0;
			}

			// Only the first four colour slots can become the leading colour.
			var ypiNeedles = new int?[4];
			Key16[] platingYpis = GetAllYpiKeys(platingColorItem);
			Key16[] platingColors = GetAllColorKeys(platingColorItem);

			for (var colorIndex = 0; colorIndex < ypiNeedles.Length; colorIndex++)
			{
				// Empty colour slots are null and cannot lead. A filled slot without a YPI entry
				// keeps 0.
				ypiNeedles[colorIndex] = platingColors[colorIndex].Key == Key16.Empty.Key ? (int?)null : 0;
				if (ypiTable.ContainsKey(platingYpis[colorIndex]) && ypiNeedles[colorIndex].HasValue)
				{
					var ypiCurrent = ypiTable[platingYpis[colorIndex]];
					// The carriage moving left uses the right engaging width. The carriage moving
					// right uses the left one.
					if (carriageDirection.Value == CarriageDirection.CarColLeft)
					{
						short frontYpiForCarrierRight = ypiCurrent.GetEngagingWidthRight(this.StateData.SinglePattern);
						ypiNeedles[colorIndex] = frontYpiForCarrierRight;
					}
					else if (carriageDirection.Value == CarriageDirection.CarColRight)
					{
						short frontYpiForCarrierLeft = ypiCurrent.GetEngagingWidthLeft(this.StateData.SinglePattern);
						ypiNeedles[colorIndex] = frontYpiForCarrierLeft;
					}
				}
			}

			var lowestYpiNeedle = int.MaxValue;
			var currentLeadingColor = 0;
			for (var colorIndex = 0; colorIndex < ypiNeedles.Length; colorIndex++)
			{
				if (ypiNeedles[colorIndex].HasValue)
				{
					// The comparison is strict, so on equal widths the lowest slot index wins.
					if (ypiNeedles[colorIndex].Value < lowestYpiNeedle)
					{
						lowestYpiNeedle = ypiNeedles[colorIndex].Value;
						currentLeadingColor = colorIndex;
					}
				}
			}

			return currentLeadingColor;
		}

		/// <summary>
		/// Gets the rearranged colors of plating color.
		/// </summary>
		/// <param name="platingColorItem">The plating colour item.</param>
		/// <param name="insertRange">The color range of intarsia insertion.</param>
		/// <returns>An array of Key16 (new arrangement)</returns>
		private Key16[] GetRearrangedColorsOfPlatingColor(ITableItemRefPlatingColor platingColorItem, ColorRangeInfo insertRange)
		{
			// A left-side insertion borders the left neighbour, a right-side insertion the right
			// one.
			var neighbor = insertRange.IsLeft ? insertRange.ColorKeyLeftNeighbor : insertRange.ColorKeyRigthNeighbor;
			CarriageDirection? carriageDirection = insertRange.Row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
			int currentLeadingColor = this.GetIndexOfLeadingColor(platingColorItem, carriageDirection);
			Key16[] platingColors = GetAllColorKeys(platingColorItem);

			// When the neighbour is itself a plating, nothing is rearranged and the range is
			// skipped.
			if (neighbor.GetTableColorType() == TableColorTypes.PlatingColor)
			{
				neighbor = platingColors.First(a => !a.Equals(Key16.Empty));
				return null;
			}

			var neighborIndex = Array.IndexOf(platingColors, neighbor);
			// The range is skipped when the neighbour colour is not part of the plating.
			if (neighborIndex < 0)
			{
				return null;
			}

			// The neighbour colour is swapped into the leading slot. Example: colours [A,B,C] with
			// leading slot 0 and neighbour C give [C,B,A].
			var temp = platingColors[currentLeadingColor];
			platingColors[currentLeadingColor] = neighbor;
			platingColors[neighborIndex] = temp;

			return platingColors;
		}

		/// <summary>
		/// Inserts the plating to range as intarsia.
		/// </summary>
		/// <param name="insertRange">The color range of intarsia insertion.</param>
		private void InsertPlatingToRange(ColorRangeInfo insertRange)
		{
			// Ranges without a colour key are skipped.
			if (insertRange.ColorKey.Key == Key16.Empty.Key)
			{
				return;
			}

			ITableItemRefPlatingColor platingColorItem = this.tablePlatingColor[insertRange.ColorKey];
			var rearrangedColors = this.GetRearrangedColorsOfPlatingColor(platingColorItem, insertRange);
			if (rearrangedColors == null)
			{
				return;
			}

			Key16 platingColor = this.GetChangedPlatingColor(rearrangedColors, platingColorItem);
			if (platingColor.Key == Key16.Empty.Key)
			{
				return;
			}

			// Front and rear colour indices both get the new plating on every needle of the range.
			INeedleDataColorIndexFrontRw firstColors = insertRange.Row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
			INeedleDataColorIndexRearRw secondColors = insertRange.Row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			for (int colIndex = insertRange.PositionFrom; colIndex <= insertRange.PositionTo; colIndex++)
			{
				firstColors[colIndex] = platingColor;
				secondColors[colIndex] = platingColor;
			}

			// The writable copies are written back to the row so the change takes effect.
			insertRange.Row.Set(NeedleDataKind.ColorIndexFront, firstColors);
			insertRange.Row.Set(NeedleDataKind.ColorIndexRear, secondColors);
		}

		/// <summary>
		/// Determines whether both plating has same colors.
		/// </summary>
		/// <param name="firstColorKey">The first colour key.</param>
		/// <param name="secondColorKey">The second colour key.</param>
		/// <returns>
		///   <c>true</c> if both plating has same colors; otherwise, <c>false</c>.
		/// </returns>
		private bool IsPlatingWithSameColors(Key16 firstColorKey, Key16 secondColorKey)
		{
			ITableItemRefPlatingColor itemA = this.tablePlatingColor[firstColorKey];
			ITableItemRefPlatingColor itemB = this.tablePlatingColor[secondColorKey];

			var first = itemA.ColorKeys;
			var second = itemB.ColorKeys;

			if (first == null || second == null)
			{
				return false;
			}

			// The result is true when every colour of the first plating also occurs in the second.
			// The check is not symmetric.
			var result = first.Except(second);
			return !result.Any();
		}

		/// <summary>
		/// Publishes the process messages.
		/// </summary>
		private void PublishMessages()
		{
			// This replaces any earlier messages on the state data with the ones cached in this
			// run.
			this.StateData.EvidenceMessages = this.messages.Select(a => a.Data).ToArray();
		}

        /// <summary>
        /// Class ColorRangeInfo. This class stores information about a range of color.
        /// </summary>
        private class ColorRangeInfo
        {
            #region Properties
            #region Other Properties

            /// <summary>
            /// Gets or sets the color key.
            /// </summary>
            /// <value>The color key.</value>
            public Key16 ColorKey { get; set; }

            /// <summary>
            /// Gets or sets the color key of the color left neighbor.
            /// </summary>
            /// <value>The color key of the color left neighbor.</value>
            public Key16 ColorKeyLeftNeighbor { get; set; }

            /// <summary>
            /// Gets or sets the color key of the color rigth neighbor.
            /// </summary>
            /// <value>The color key of the color rigth neighbor.</value>
            public Key16 ColorKeyRigthNeighbor { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the insert carriage direction is left.
            /// </summary>
            /// <value>
            ///     <c>true</c> if the insert is left; otherwise, <c>false</c>.
            /// </value>
            public bool IsLeft { get; set; }

            /// <summary>
            /// Gets the length (count of needles) of the range.
            /// </summary>
            /// <value>The length.</value>
            public int Length
            {
                get
                {
                    // Both ends count. Example: 21..28 has a length of 8.
                    return this.PositionTo - this.PositionFrom + 1;
                }
            }

            /// <summary>
            /// Gets or sets the position from.
            /// </summary>
            /// <value>The position from.</value>
            public int PositionFrom { get; set; }

            /// <summary>
            /// Gets or sets the index of the position.
            /// </summary>
            /// <value>The index of the position.</value>
            public int PositionIndex { get; set; }

            /// <summary>
            /// Gets or sets the position to.
            /// </summary>
            /// <value>The position to.</value>
            public int PositionTo { get; set; }

            /// <summary>
            /// Gets or sets the row.
            /// </summary>
            /// <value>The row.</value>
            public IRowData Row { get; set; }

            #endregion

            #endregion Properties
        }

        /// <summary>
        /// Class SelectionRangeInfo. This class stores information about a selection.
        /// </summary>
        private class SelectionRangeInfo
        {
            #region Properties
            #region Other Properties

            /// <summary>
            /// Gets or sets from row index.
            /// </summary>
            /// <value>From row index.</value>
            public int FromRowIndex { get; set; }

            /// <summary>
            /// Gets or sets to row index.
            /// </summary>
            /// <value>To row index.</value>
            public int ToRowIndex { get; set; }

            #endregion

            #endregion Properties
        }

        #endregion
        #endregion
        #region Others

        #region Static Fields

        /// <summary>
        /// The trace switch
        /// </summary>
        public static TraceSwitch TraceSwitch { get; } = new TraceSwitch("PlatingBorderDesign.TraceSwitch", "PlatingBorderDesign Trace Switch");

        #endregion Static Fields
        #endregion
    }
}
