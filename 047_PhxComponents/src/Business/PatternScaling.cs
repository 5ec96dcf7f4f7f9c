using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.PatternProject;
using System.Collections.Generic;
using System;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business
{
	/// <summary>
	/// Class implements pattern scaling.
	/// </summary>
	internal class PatternScaling : IPatternScaling
	{
		/// <summary>
		/// Scales the specified single pattern with scaling colors and jacquard.
		/// </summary>
		/// <param name="singlePattern">Single pattern to scale.</param>
		/// <param name="newWidthCm">Target width of single pattern in cm.</param>
		/// <param name="newHeightCm">Target height of single pattern in cm.</param>
		public void ScaleSinglePatternWithScalingColors(ISinglePatternData singlePattern, double newWidthCm, double newHeightCm)
		{
			// Centimetres become stitch counts first, so all later steps work on whole needles and
			// rows.
			Tuple<int, int> newSizeInStitches = GetNewSizeInStitches(singlePattern, newWidthCm, newHeightCm);
			int newWidthInStitches = newSizeInStitches.Item1;
			int newHeightInStitches = newSizeInStitches.Item2;

			// Create temporary, scaled single pattern in pattern project.
			ISinglePatternData tempSinglePattern = singlePattern.Order.DuplicateSinglePattern(singlePattern);

			// Use temporary single pattern for scaling to protect single pattern.
			ScaleWidth(tempSinglePattern.DesignState, GetWidthWithoutDoubling(singlePattern.DesignState, newWidthInStitches));
			// Width is scaled before height, so the row pass runs on rows that already have the
			// new needle count.
			ScaleHeight(tempSinglePattern.DesignState, newHeightInStitches);

			// Adjust single pattern design data.
			AdjustWidth(singlePattern.DesignState, newWidthInStitches);
			// The real pattern is only cropped or extended here. Its colours are then overwritten
			// from the resampled copy, so both states must end with the same row and needle
			// counts.
			AdjustHeight(singlePattern.DesignState, newHeightInStitches);

			// Transfer colors and jacquard data.
			TransferColorAndJacquardData(tempSinglePattern.DesignState, singlePattern.DesignState);

			// Compensate jacquard key data changes.
			DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(singlePattern.DesignState, true);

			// Remove temporary pattern.
			singlePattern.Order.RemoveSinglePattern(tempSinglePattern);
		}

		/// <summary>
		/// Scales the specified single pattern with scaling colors and jacquard.
		/// </summary>
		/// <param name="singlePattern">Single pattern to scale.</param>
		/// <param name="newWidthNeedles">Target width of single pattern in stitches.</param>
		/// <param name="newHeightStitches">Target height of single pattern in stitches.</param>
		public void ScaleSinglePatternWithScalingColors(ISinglePatternData singlePattern, int newWidthNeedles, int newHeightStitches)
		{
			// Create temporary, scaled single pattern in pattern project.
			ISinglePatternData tempSinglePattern = singlePattern.Order.DuplicateSinglePattern(singlePattern);

			// Use temporary single pattern for scaling to protect single pattern.
			ScaleWidth(tempSinglePattern.DesignState, GetWidthWithoutDoubling(singlePattern.DesignState, newWidthNeedles));
			// Same order as the centimetre overload: resample the copy, crop the original, then
			// copy the data back.
			ScaleHeight(tempSinglePattern.DesignState, newHeightStitches);

			// Adjust single pattern design data.
			AdjustWidth(singlePattern.DesignState, newWidthNeedles);
			// After this call the original is expected to match the copy's dimensions, because
			// TransferColorAndJacquardData indexes both with the target's size.
			AdjustHeight(singlePattern.DesignState, newHeightStitches);

			// Transfer colors and jacquard data.
			TransferColorAndJacquardData(tempSinglePattern.DesignState, singlePattern.DesignState);

			// Compensate jacquard key data changes.
			DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(singlePattern.DesignState, true);

			// Remove temporary pattern.
			singlePattern.Order.RemoveSinglePattern(tempSinglePattern);
		}

		/// <summary>
		/// Scales the specified single pattern keeping colors and jacquard.
		/// </summary>
		/// <param name="singlePattern">Single pattern to scale.</param>
		/// <param name="newWidthCm">Target width of single pattern.</param>
		/// <param name="newHeightCm">Target height of single pattern.</param>
		public void ScaleSinglePatternKeepingColors(ISinglePatternData singlePattern, double newWidthCm, double newHeightCm)
		{
			// No resampling happens on this path. Existing colours and jacquard keep their
			// positions, and the design is only cropped or extended.
			Tuple<int, int> newSizeInStitches = GetNewSizeInStitches(singlePattern, newWidthCm, newHeightCm);
			int newWidthInStitches = newSizeInStitches.Item1;
			int newHeightInStitches = newSizeInStitches.Item2;

			AdjustWidth(singlePattern.DesignState, newWidthInStitches);
			AdjustHeight(singlePattern.DesignState, newHeightInStitches);
		}

		/// <summary>
		/// Scales the specified single pattern keeping colors and jacquard.
		/// </summary>
		/// <param name="singlePattern">Single pattern to scale.</param>
		/// <param name="newWidthNeedles">Target width of single pattern in stitches.</param>
		/// <param name="newHeightStitches">Target height of single pattern in stitches.</param>
		public void ScaleSinglePatternKeepingColors(ISinglePatternData singlePattern, int newWidthNeedles, int newHeightStitches)
		{
			// AdjustWidth subtracts the doubling widths, so the final width can be smaller
			// than newWidthNeedles.
			AdjustWidth(singlePattern.DesignState, newWidthNeedles);
			AdjustHeight(singlePattern.DesignState, newHeightStitches);
		}

		/// <summary>
		/// Get the new size in stitches.
		/// </summary>
		private Tuple<int, int> GetNewSizeInStitches(ISinglePatternData singlePattern, double newWidthCm, double newHeightCm)
		{
			// Missing data gives a size of 0 by 0. AdjustWidth then ignores it, but AdjustHeight
			// removes every row.
			if (singlePattern == null || singlePattern.StitchDensityItem == null || singlePattern.PatternProject.ShapeCollection == null)
			{
				return new Tuple<int, int>(0, 0);
			}

			double densityFactor = singlePattern.PatternProject.ShapeCollection.Grading.GradingProperties.StitchDensityTo;
			// The target size is rounded up, so the result is never smaller than requested.
			// Example: 10 cm at 7 needles per 10 density units is 7.0, giving 7 stitches; 10.1 cm
			// gives 7.07, which becomes 8.
			int newWidthInStitches = (int)Math.Ceiling(newWidthCm * (singlePattern.StitchDensityItem.Needles / densityFactor));
			int newHeightInStitches = (int)Math.Ceiling(newHeightCm * (singlePattern.StitchDensityItem.Rows / densityFactor));

			return new Tuple<int, int>(newWidthInStitches, newHeightInStitches);
		}

		/// <summary>
		/// Gets the target width without the doubling widths, as applied by AdjustWidth.
		/// </summary>
		private int GetWidthWithoutDoubling(IDesignStateData designState, int newWidthStitches)
		{
			IStartData startData = designState.SinglePattern.StartData;
			if (startData.UseDoubling && !startData.StartElementKeyOrId.IsEmpty)
			{
				newWidthStitches -= startData.DoublingWidthLeft + startData.DoublingWidthRight;
			}
			return newWidthStitches;
		}

		/// <summary>
		/// Scales a design state's width.
		/// </summary>
		/// <param name="designState">Design state data.</param>
		/// <param name="newWidthStitches">New width.</param>
		private void ScaleWidth(IDesignStateData designState, int newWidthStitches)
		{
			if (designState == null)
			{
				return;
			}

			// Columns are picked with Bresenham-style integer error stepping, which spreads the
			// deletions evenly across the width.
			int currentWidthNeedles = designState.NrOfNeedles;

			// 1. Reduce width.
			if (newWidthStitches < currentWidthNeedles)
			{
				// The cap on collected columns keeps the count at exactly the difference, even if
				// the error term would mark one more.
				int nrOfDeleteNeedles = currentWidthNeedles - newWidthStitches;

				// Columns marked for deletion.
				IList<IColumnData> columns = new List<IColumnData>();

				// Starting value is currentWidthNeedles
				int r = currentWidthNeedles;

				// True ratio
				int newHeight = newWidthStitches;

				// Real fraction.
				int d = 2 * newHeight - r;

				// Number of kept columns.
				int k = 0;

				// Iterate over every column.
				for (int i = 0; i < currentWidthNeedles; i++)
				{
					// If error is positive, the column is kept, otherwise it is marked for deletion.
					if (d > 0)
					{
						k++;
						// Example: reducing 5 to 3 gives d = 1, so columns 0, 2 and 4 are kept and
						// columns 1 and 3 are removed.
						d -= 2 * r;
					}
					else
					{
						// Column objects are collected before removal, so the deletions never
						// shift the indices still being read.
						IColumnData column = designState.GetColumnByIndex(i);
						if (columns.Count < nrOfDeleteNeedles)
						{
							columns.Add(column);
						}
					}

					d += 2 * newHeight;
				}

				// Remove skipped columns.
				designState.RemoveNeedles(columns, false);
			}

			// 2. Increase width.
			else if (newWidthStitches > currentWidthNeedles)
			{
				// Indices at which new columns are inserted.
				IList<int> needleIndices = new List<int>();

				// Starting value is newWidthNeedles
				int newWidth = newWidthStitches;

				// True ratio
				int needleCount = currentWidthNeedles;

				// Real fraction.
				int d = 2 * needleCount - newWidth;

				// Number of existing columns passed.
				int k = 0;

				// Iterate over next width
				for (int i = 0; i < newWidthStitches; i++)
				{
					// If error is positive, an existing column is passed, otherwise a new column is inserted.
					if (d > 0)
					{
						k++;
						d -= 2 * newWidth;
					}
					else
					{
						// Indices refer to positions in the widened layout. Each insertion shifts
						// later columns, which keeps later indices in step.
						needleIndices.Add(i);
					}

					d += 2 * needleCount;
				}

				// Insert
				foreach (var needleIndex in needleIndices)
				{
					var correctedNeedleIndex = needleIndex;

					// Indices are clamped to the current needle range, so an insert never lands
					// past the last existing needle.
					if (correctedNeedleIndex >= designState.NrOfNeedles)
					{
						// Might occure if new width is bigger than the pattern element.
						correctedNeedleIndex = designState.NrOfNeedles - 1;
					}
					if (correctedNeedleIndex < 0)
					{
						// Might occure if original width was 0.
						correctedNeedleIndex = 0;
					}

					// Insert one new needle.
					designState.InsertNeedles(correctedNeedleIndex, 1, true, true, false);
				}
			}
		}

		/// <summary>
		/// Scales a design state's height.
		/// </summary>
		/// <param name="designState">Design state data.</param>
		/// <param name="newHeightStitches">New height.</param>
		private void ScaleHeight(IDesignStateData designState, int newHeightStitches)
		{
			if (designState == null)
			{
				return;
			}

			// This uses the same integer error stepping as ScaleWidth, applied to rows.
			int currentHeight = designState.NrOfRows;

			// 1. Reduce height.
			if (newHeightStitches < currentHeight)
			{
				int nrOfDeleteRow = currentHeight - newHeightStitches;

				// Ids of rows marked for deletion.
				IList<uint> rows = new List<uint>();

				// Starting value is currentHeight
				int r = currentHeight;

				// True ratio
				int newHeight = newHeightStitches;

				// Real fraction.
				int d = 2 * newHeight - r;

				// Number of kept rows.
				int k = 0;

				// Iterate over every row.
				for (int i = 0; i < currentHeight; i++)
				{
					// If error is positive, the row is kept, otherwise it is marked for deletion.
					if (d > 0)
					{
						k++;
						d -= 2 * r;
					}
					else
					{
						// Rows are recorded by id rather than index, because each RemoveRow shifts
						// the indices of the rows after it.
						IRowData row = designState.GetRowByIndex(i);
						if (rows.Count < nrOfDeleteRow)
						{
							rows.Add(row.RowId);
						}
					}

					d += 2 * newHeight;
				}

				// Remove skipped rows.
				foreach (uint rowId in rows)
				{
					IRowData row = designState.GetRowByUid(rowId);
					designState.RemoveRow(row);
				}
			}
			// 2. Increase height.
			else if (newHeightStitches > currentHeight)
			{
				// Indices at which new rows are inserted.
				IList<int> rowIndices = new List<int>();

				// Starting value is newHeightStitches.
				int newHeight = newHeightStitches;

				// True ratio.
				int rowCount = currentHeight;

				// Real fraction.
				int d = 2 * rowCount - newHeight;

				// Number of existing rows passed.
				int k = 0;

				// Iterate over next height.
				for (int i = 0; i < newHeightStitches; i++)
				{
					// If error is positive, an existing row is passed, otherwise a new row is inserted.
					if (d > 0)
					{
						k++;
						d -= 2 * newHeight;
					}
					else
					{
						rowIndices.Add(i);
					}

					d += 2 * rowCount;
				}

				// Insert
				foreach (var rowIndex in rowIndices)
				{
					var correctedRowIndex = rowIndex;

					// Indices are clamped to the current row range before each single-row insert.
					if (correctedRowIndex >= designState.NrOfRows)
					{
						// Might occure if new height is bigger than the pattern element.
						correctedRowIndex = designState.NrOfRows - 1;
					}
					if (correctedRowIndex < 0)
					{
						// Might occure if original height was 0.
						correctedRowIndex = 0;
					}

					// Insert one new row.
					designState.InsertRows(correctedRowIndex, 1, true, true, false);
				}
			}
		}

		/// <summary>
		/// Adjust a design state's width resulting in new width in stitches.
		/// </summary>
		/// <param name="designState">Design state data.</param>
		/// <param name="newWidthStitches">New width in stitches.</param>
		private void AdjustWidth(IDesignStateData designState, int newWidthStitches)
		{
			int currentWidthNeedles = designState.NrOfNeedles;

			// When doubling is on and a start element is set, the doubling margins are taken out
			// of the target width, so the design area plus its margins matches the request.
			IStartData startData = designState.SinglePattern.StartData;

			if (startData.UseDoubling)
			{
				if (!startData.StartElementKeyOrId.IsEmpty)
				{
					newWidthStitches -= startData.DoublingWidthLeft;
					newWidthStitches -= startData.DoublingWidthRight;
				}
			}

			// 1. Reduce width
			if (newWidthStitches < currentWidthNeedles)
			{
				// A target width of zero or less leaves the width unchanged.
				if (newWidthStitches > 0)
				{
					int nrOfDeleteNeedles = currentWidthNeedles - newWidthStitches;
					// Odd removals put the extra column on the right. Example: removing 7 gives 3
					// on the left and 4 on the right.
					int leftRemove = nrOfDeleteNeedles / 2;
					if (false /* designState.SinglePattern.PatternProject.ProjectKind == PatternProjectKind.JacquardDesigner ||
						designState.SinglePattern.KnittingTechnology == KnittingTechnology.Flatbed: other version */)
					{
						// Make sure to really remove 2 columns in case of odd number.
						if (leftRemove % 2 != 0)
						{
							// For these kinds, the left removal is rounded up to an even count.
							// Example: 3 becomes 4 on the left, so the right side takes the
							// remaining 3.
							++leftRemove;
						}
					}
					designState.RemoveNeedles(0, leftRemove, false);
					// The needle count is read again because the left removal shifted all column
					// indices.
					currentWidthNeedles = designState.NrOfNeedles;
					int rightRemove = nrOfDeleteNeedles - leftRemove;
					designState.RemoveNeedles(currentWidthNeedles - rightRemove, rightRemove, false);
					// The resize runs after cropping so shape-dependent data follows the new
					// width.
					DependencyInjectionFactory.GetInstance<IResizeStateFromShape>().Resize(designState, newWidthStitches, designState.NrOfRows);
				}
			}

			// 2. Increase width
			else if (newWidthStitches > currentWidthNeedles)
			{
				DependencyInjectionFactory.GetInstance<IResizeStateFromShape>().Resize(designState, newWidthStitches, designState.NrOfRows);
			}
		}

		/// <summary>
		/// Adjust a design state's height resulting in new height in stitches.
		/// </summary>
		/// <param name="designState">Design state data.</param>
		/// <param name="newHeightStitches">New height in stitches.</param>
		private void AdjustHeight(IDesignStateData designState, int newHeightStitches)
		{
			int currentHeight = designState.NrOfRows;

			// 1. Reduce height
			if (newHeightStitches < currentHeight)
			{
				int nrOfDeleteRow = currentHeight - newHeightStitches;

				// Rows are always cropped from the end, never from the start.
				designState.RemoveRows(currentHeight - nrOfDeleteRow, nrOfDeleteRow);
			}

			// 2. Increase height
			else if (newHeightStitches > currentHeight)
			{
				DependencyInjectionFactory.GetInstance<IResizeStateFromShape>().Resize(designState, designState.NrOfNeedles, newHeightStitches);
			}
		}

		/// <summary>
		/// Transfers color and jacquard data from source state to target state.
		/// </summary>
		/// <param name="sourceState">Source design state data.</param>
		/// <param name="targetState">Target design state data.</param>
		/// <remarks>
		/// Assumes same dimension of both states.
		/// </remarks>
		private void TransferColorAndJacquardData(IDesignStateData sourceState, IDesignStateData targetState)
		{
			// Loop bounds come from the target. The source must have at least this many rows and
			// needles.
			int height = targetState.NrOfRows;
			int width = targetState.NrOfNeedles;

			// Go through all elements.
			for (int r = 0; r < height; ++r)
			{
				IRowData sourceRow = sourceState.GetRowByIndex(r);
				IRowData targetRow = targetState.GetRowByIndex(r);

				// Source color data and writeable target color data.
				INeedleDataColorIndexFront sourceFrontColorNeedleData = sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
				INeedleDataColorIndexRear sourceRearColorNeedleData = sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
				// Targets are writable copies, so changes only apply through the Set calls below.
				INeedleDataColorIndexFrontRw targetFrontColorNeedleData = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
				INeedleDataColorIndexRearRw targetRearColorNeedleData = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

				// Writeable target needle action data.
				INeedleDataNeedleActionRw targetNeedleActionFrontData = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
				INeedleDataNeedleActionRw targetNeedleActionRearData = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

				// Source jacquard data and writeable target jacquard data.
				INeedleDataJacquardKey sourceJacquardData = sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
				INeedleDataJacquardKeyRw targetJacquardData = targetRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
				INeedleDataKeKey sourceKeKeyData = sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
				INeedleDataKeKeyRw targetKeKeyData = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
				INeedleDataKeOffsetX sourceKeOffsetXData = sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
				INeedleDataKeOffsetXRw targetKeOffsetXData = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
				INeedleDataKeOffsetY sourceKeOffsetYData = sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
				INeedleDataKeOffsetYRw targetKeOffsetYData = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
				INeedleDataSymbolIdRw targetSymbolIdData = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

				// Special handling for scaling to ensure that jacquard knitting works as expected.
				bool isToClearJacquardDataNeeded = false;

				// Clear existing jacquard data of the target row first.
				for (int c = 0; c < width; ++c)
				{
					// Jacquard.
					if (targetJacquardData[c].Key != JKey16.Empty.Key)
					{
						// Any old jacquard in the target row is removed first, so jacquard cells
						// that are empty in the source come out empty instead of keeping stale
						// keys.
						isToClearJacquardDataNeeded = true;
						targetJacquardData[c] = JKey16.Empty;
						targetKeKeyData[c] = KeKey16.Empty;
						targetKeOffsetXData[c] = targetState.DefaultNeedleData.EmptyKeOffsetXValue;
						targetKeOffsetYData[c] = targetState.DefaultNeedleData.EmptyKeOffsetYValue;

						// Jacquard needle action data.
						// other version: targetNeedleActionFrontData[c] = NeedleActionId.TakeWhiteFront;
						// other version: targetNeedleActionRearData[c] = NeedleActionId.TakeBlackRear;

						// Jacquard symbol id data.
						targetSymbolIdData[c] = SymbolId.None;
					}
				}

				// Copy color and jacquard data from source.
				for (int c = 0; c < width; ++c)
				{
					// Color front.
					targetFrontColorNeedleData[c] = sourceFrontColorNeedleData[c];

					// Color rear.
					targetRearColorNeedleData[c] = sourceRearColorNeedleData[c];

					// Jacquard.
					if (sourceJacquardData[c].Key != JKey16.Empty.Key)
					{
						// Only non-empty source jacquard is copied. Needle actions and symbols are
						// not copied; the later jacquard check and update rebuilds them.
						isToClearJacquardDataNeeded = true;
						targetJacquardData[c] = sourceJacquardData[c];
						targetKeKeyData[c] = sourceKeKeyData[c];
						targetKeOffsetXData[c] = sourceKeOffsetXData[c];
						targetKeOffsetYData[c] = sourceKeOffsetYData[c];
					}
				}

				// Jacquard-related data is written back only if the row had or received jacquard.
				// Colours are always written.
				if (isToClearJacquardDataNeeded)
				{
					targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardData);
					targetRow.Set(NeedleDataKind.KeKey, targetKeKeyData);
					targetRow.Set(NeedleDataKind.KeOffsetX, targetKeOffsetXData);
					targetRow.Set(NeedleDataKind.KeOffsetY, targetKeOffsetYData);
					targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontData);
					targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearData);
					targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdData);
				}

				// Write to target rows.
				targetRow.Set(NeedleDataKind.ColorIndexFront, targetFrontColorNeedleData);
				targetRow.Set(NeedleDataKind.ColorIndexRear, targetRearColorNeedleData);
			}
		}
	}
}
