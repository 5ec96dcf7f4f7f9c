/*
 * Sets up a tool that deletes a range of rows, mirroring the needle tool with its axes swapped. It
 * has two graspers, and every grasper after the first keeps the first one's column. Its hit
 * rectangle spans every column of the filter or state and the rows between the graspers, both ends
 * included.
 */
using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing;

public class Drawing2DeleteRows : Drawing2, IDrawing2DeleteRows
{
	public override int MaxGraspers => 2;

	public override bool HasFixedNumberOfGraspers => true;

	public Drawing2DeleteRows()
		: base(DrawingToolKind.DeleteRows)
	{
	}

	protected unsafe override void UpdateHitPointsBoundingRectangle()
	{
		int lastColumn;
		int firstColumn = 0;
		int firstRow;
		int lastRow;
		// The filter's column count takes precedence over the state's needle count. All branches
		// read graspers[0], so at least one grasper must exist.
		if (currentFilter is IStateFilter stateFilter)
		{
			lastColumn = stateFilter.NrOfColumns - 1;
		}
		else if (currentActiveState is IStateDataBase stateDataBase)
		{
			lastColumn = stateDataBase.NrOfNeedles - 1;
		}
		else
		{
			if (graspers.Count == 1)
			{
				firstColumn = graspers[0].X;
				lastColumn = graspers[0].X;
			}
			else
			{
				firstColumn = ((graspers[0].X < graspers[1].X) ? graspers[0] : graspers[1]).X;
				// Without a filter or state, the right grasper's column is included. For example,
				// X 1 and X 4 give columns 1..4.
				lastColumn = ((graspers[0].X > graspers[1].X) ? graspers[0] : graspers[1]).X;
			}
		}
		if (graspers.Count == 1)
		{
			firstRow = graspers[0].Y;
			lastRow = graspers[0].Y;
		}
		else
		{
			firstRow = ((graspers[0].Y < graspers[1].Y) ? graspers[0] : graspers[1]).Y;
			lastRow = ((graspers[0].Y > graspers[1].Y) ? graspers[0] : graspers[1]).Y;
		}
		// Example: with 16 needles and graspers at Y 6 and Y 2, the result is Int32Rect(0, 2, 16,
		// 5).
		HitPointsBoundingRectangle = new Int32Rect(firstColumn, firstRow, lastColumn - firstColumn + 1, lastRow - firstRow + 1);
		GC.KeepAlive(this);
	}

	protected unsafe override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
	{
		Position<int> result = position;
		if (graspers.Count > 0)
		{
			// After the first grasper, X is held at the origin's column, so only the row follows
			// the pointer.
			result.X = originPosition.X;
		}
		GC.KeepAlive(this);
		return result;
	}
}
