/*
 * Sets up a tool that deletes a range of needles (columns) using two graspers. Once the first
 * grasper exists, every later grasper is kept on the first one's row. In a Kw state, AddGrasper_Kw
 * and AddTemporaryGrasper_Kw read the knitting layer of the end columns and may move either end
 * outward by one needle. Both helpers also write the shifted first grasper back into graspers.
 * UpdateHitPointsBoundingRectangle then builds an inclusive rectangle over the columns between the
 * graspers and every row of the filter or state.
 */
using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing;

public class Drawing2DeleteNeedles : Drawing2, IDrawing2DeleteNeedles
{
	/// <summary>
	/// Set to 0 in the constructor and exposed through HorizontalStateOffset; none of the grasper
	/// or rectangle logic in this class reads it.
	/// </summary>
	private int horizontalStateOffset;

	public virtual int HorizontalStateOffset
	{
		get
		{
			return horizontalStateOffset;
		}
		set
		{
			horizontalStateOffset = value;
		}
	}

	public override int MaxGraspers => 2;

	public override bool HasFixedNumberOfGraspers => true;

	public Drawing2DeleteNeedles()
		: base(DrawingToolKind.DeleteColumns)
	{
		horizontalStateOffset = 0;
	}

	public unsafe override bool AddGrasper(ref Position<int> position)
	{
		// Kw states get layer-aware placement. With no active state, or a state that is not Kw,
		// the base behaviour runs unchanged.
		if (CurrentActiveState != null && CurrentActiveState.IsStateKw)
		{
			// The first grasper gets no layer adjustment. If the base call accepts it, a temporary
			// grasper is added at the same cell right away.
			if (graspers.Count == 0)
			{
				bool added = base.AddGrasper(ref position);
				if (added)
				{
					// A separate local is passed by ref, so AddTemporaryGrasper cannot reassign
					// the caller's position variable.
					Position<int> temporaryPosition = position;
					AddTemporaryGrasper(ref temporaryPosition);
				}
				return added;
			}
			// The second grasper goes through the layer check in AddGrasper_Kw.
			return AddGrasper_Kw(ref position);
		}
		return base.AddGrasper(ref position);
	}

	public unsafe override bool AddTemporaryGrasper(ref Position<int> position)
	{
		// Uses the same Kw test as AddGrasper. With no graspers yet, AddTemporaryGrasper_Kw falls
		// through to the base call unchanged.
		if (CurrentActiveState != null && CurrentActiveState.IsStateKw)
		{
			GC.KeepAlive(this);
			return AddTemporaryGrasper_Kw(ref position);
		}
		return base.AddTemporaryGrasper(ref position);
	}

	protected unsafe override void UpdateHitPointsBoundingRectangle()
	{
		int lastRow;
		int firstRow = 0;
		int firstColumn;
		int lastColumn;
		// When a filter or a state is present, the rows always span all of it, and the filter's
		// row count takes precedence. For example, 12 filter rows give rows 0..11.
		if (currentFilter is IStateFilter stateFilter)
		{
			lastRow = stateFilter.NrOfRows - 1;
		}
		else if (currentActiveState is IStateDataBase stateDataBase)
		{
			lastRow = stateDataBase.NrOfRows - 1;
		}
		else
		{
			// With neither a filter nor a state present, the rows come from the graspers, just as
			// the columns do.
			if (graspersInternal.Count == 1)
			{
				firstRow = graspersInternal[0].Y;
				lastRow = graspersInternal[0].Y;
			}
			else
			{
				// Without a filter or state, the upper grasper's row is included. For example,
				// graspers at Y 2 and Y 5 give rows 2..5 and a height of 4.
				firstRow = ((graspersInternal[0].Y < graspersInternal[1].Y) ? graspersInternal[0] : graspersInternal[1]).Y;
				lastRow = ((graspersInternal[0].Y > graspersInternal[1].Y) ? graspersInternal[0] : graspersInternal[1]).Y;
			}
		}
		// Columns run from the smaller grasper X to the larger one, both included, and a single
		// grasper gives one column. Every branch reads graspersInternal[0], so at least one
		// grasper must exist.
		if (graspersInternal.Count == 1)
		{
			firstColumn = graspersInternal[0].X;
			lastColumn = graspersInternal[0].X;
		}
		else
		{
			firstColumn = ((graspersInternal[0].X < graspersInternal[1].X) ? graspersInternal[0] : graspersInternal[1]).X;
			lastColumn = ((graspersInternal[0].X > graspersInternal[1].X) ? graspersInternal[0] : graspersInternal[1]).X;
		}
		// Worked case: a 20-row state with graspers at X 7 and X 3 gives Int32Rect(3, 0, 7 - 3 + 1
		// = 5, 20).
		HitPointsBoundingRectangle = new Int32Rect(firstColumn, firstRow, lastColumn - firstColumn + 1, lastRow - firstRow + 1);
		// Keeps this instance reachable until the rectangle has been stored.
		GC.KeepAlive(this);
	}

	protected unsafe override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
	{
		Position<int> result = position;
		// Once any grasper exists, the new position takes the origin's row, so dragging only
		// changes the needle.
		if (graspers.Count > 0)
		{
			result.Y = originPosition.Y;
		}
		GC.KeepAlive(this);
		return result;
	}

	private unsafe bool AddGrasper_Kw(ref Position<int> position)
	{
		// A state that is not an IDesignFilterStateData skips this filter check and goes straight
		// to the layer logic.
		IDesignFilterStateData designFilterStateData = CurrentActiveState as IDesignFilterStateData;
		if (designFilterStateData != null)
		{
			// Only the masked kinds 0, 1 and 2 get the layer adjustment. Every other kind is added
			// by the base call as given.
			switch (designFilterStateData.DesignFilterStateKind & (DesignFilterStateKind)65511)
			{
			case (DesignFilterStateKind)0:
			case (DesignFilterStateKind)1:
			case (DesignFilterStateKind)2:
				break;
			default:
				return base.AddGrasper(ref position);
			}
		}
		// With no grasper yet there is no end to compare against, so the position goes to the base
		// call unchanged.
		if (graspers.Count > 0)
		{
			Position<int> firstGrasper = graspers[0];
			Position<int> newGrasper = position;
			int firstNeedle;
			int newNeedle;
			// When both graspers are on the same needle, only the stored first grasper moves: L0
			// shifts it one needle left unless it is at needle 0, and L1 shifts it one right
			// unless it is at the last needle. For example, with 10 needles and an L1 column at 4,
			// the first grasper goes to 5 and the new one stays at 4.
			if ((firstNeedle = firstGrasper.X) == (newNeedle = newGrasper.X))
			{
				// This branch indexes Columns without a range check, so firstNeedle must already lie inside
				// the state.
				KwLayer? knittingLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
				// A column without a layer value leaves the first grasper as it was, and nothing
				// is written back.
				if (knittingLayer.HasValue)
				{
					if (knittingLayer == KwLayer.L0 && firstNeedle > 0)
					{
						firstGrasper.X = firstNeedle - 1;
					}
					if (knittingLayer == KwLayer.L1 && firstGrasper.X < CurrentActiveState.NrOfNeedles - 1)
					{
						firstGrasper.X = firstGrasper.X + 1;
					}
					graspers[0] = firstGrasper;
				}
			}
			else if (firstNeedle < newNeedle)
			{
				// When dragging right, the first grasper is the left end and steps left for L0,
				// and the new grasper is the right end and steps right for L1. For example, with
				// 20 needles, a first grasper at 4 (L0) and a new one at 9 (L1) become 3 and 10.
				if (firstNeedle >= 0 && firstNeedle < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? firstLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (firstLayer.HasValue)
					{
						if (firstLayer == KwLayer.L0)
						{
							// The left step has no firstNeedle > 0 guard here. At needle 0 it yields -1.
							firstGrasper.X = firstNeedle - 1;
						}
						graspers[0] = firstGrasper;
					}
				}
				// This range check keeps the Columns index inside 0..NrOfNeedles-1. Outside that
				// range, the new grasper keeps its X.
				if (newGrasper.X >= 0 && newGrasper.X < CurrentActiveState.NrOfNeedles)
				{
					int newNeedleIndex = newGrasper.X;
					KwLayer? newLayer = CurrentActiveState.Columns[newNeedleIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (newLayer.HasValue && newLayer == KwLayer.L1)
					{
						int lastNeedle = CurrentActiveState.NrOfNeedles - 1;
						if (newGrasper.X < lastNeedle)
						{
							newGrasper.X = newGrasper.X + 1;
						}
					}
				}
			}
			else if (firstNeedle > position.X)
			{
				// Dragging left mirrors the previous case: the first grasper is now the right end
				// and steps right for L1, and the new one steps left for L0 without going below 0.
				// The test reads position.X, which equals newNeedle here.
				if (firstNeedle >= 0 && firstNeedle < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? firstLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (firstLayer.HasValue)
					{
						if (firstLayer == KwLayer.L1 && firstNeedle < CurrentActiveState.NrOfNeedles - 1)
						{
							firstGrasper.X = firstNeedle + 1;
						}
						graspers[0] = firstGrasper;
					}
				}
				if (newGrasper.X >= 0 && newGrasper.X < CurrentActiveState.NrOfNeedles)
				{
					int newNeedleIndex = newGrasper.X;
					KwLayer? newLayer = CurrentActiveState.Columns[newNeedleIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (newLayer.HasValue && newLayer == KwLayer.L0)
					{
						if (newGrasper.X > 0)
						{
							newGrasper.X = newGrasper.X - 1;
						}
					}
				}
			}
			GC.KeepAlive(this);
			// Only the adjusted local is handed to the base call. The caller's position variable
			// keeps the value it was passed with.
			return base.AddGrasper(ref newGrasper);
		}
		return base.AddGrasper(ref position);
	}

	private unsafe bool AddTemporaryGrasper_Kw(ref Position<int> position)
	{
		IDesignFilterStateData designFilterStateData = CurrentActiveState as IDesignFilterStateData;
		if (designFilterStateData != null)
		{
			switch (designFilterStateData.DesignFilterStateKind & (DesignFilterStateKind)65511)
			{
			case (DesignFilterStateKind)0:
			case (DesignFilterStateKind)1:
			case (DesignFilterStateKind)2:
				break;
			default:
				return base.AddTemporaryGrasper(ref position);
			}
		}
		// This follows AddGrasper_Kw step for step but ends in base.AddTemporaryGrasper. The first
		// grasper's shift is still stored in graspers[0], so it remains after the temporary
		// grasper is added.
		if (graspers.Count > 0)
		{
			Position<int> firstGrasper = graspers[0];
			Position<int> newGrasper = position;
			int firstNeedle;
			int newNeedle;
			if ((firstNeedle = firstGrasper.X) == (newNeedle = newGrasper.X))
			{
				// As in AddGrasper_Kw, this index has no range check, so firstNeedle must lie
				// inside the state.
				KwLayer? knittingLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
				if (knittingLayer.HasValue)
				{
					if (knittingLayer == KwLayer.L0 && firstNeedle > 0)
					{
						firstGrasper.X = firstNeedle - 1;
					}
					if (knittingLayer == KwLayer.L1 && firstGrasper.X < CurrentActiveState.NrOfNeedles - 1)
					{
						firstGrasper.X = firstGrasper.X + 1;
					}
					graspers[0] = firstGrasper;
				}
			}
			else if (firstNeedle < newNeedle)
			{
				if (firstNeedle >= 0 && firstNeedle < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? firstLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (firstLayer.HasValue)
					{
						if (firstLayer == KwLayer.L0)
						{
							firstGrasper.X = firstNeedle - 1;
						}
						graspers[0] = firstGrasper;
					}
				}
				if (newGrasper.X >= 0 && newGrasper.X < CurrentActiveState.NrOfNeedles)
				{
					int newNeedleIndex = newGrasper.X;
					KwLayer? newLayer = CurrentActiveState.Columns[newNeedleIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (newLayer.HasValue && newLayer == KwLayer.L1)
					{
						int lastNeedle = CurrentActiveState.NrOfNeedles - 1;
						if (newGrasper.X < lastNeedle)
						{
							newGrasper.X = newGrasper.X + 1;
						}
					}
				}
			}
			else if (firstNeedle > position.X)
			{
				if (firstNeedle >= 0 && firstNeedle < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? firstLayer = CurrentActiveState.Columns[firstNeedle].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (firstLayer.HasValue)
					{
						if (firstLayer == KwLayer.L1 && firstNeedle < CurrentActiveState.NrOfNeedles - 1)
						{
							firstGrasper.X = firstNeedle + 1;
						}
						graspers[0] = firstGrasper;
					}
				}
				if (newGrasper.X >= 0 && newGrasper.X < CurrentActiveState.NrOfNeedles)
				{
					int newNeedleIndex = newGrasper.X;
					KwLayer? newLayer = CurrentActiveState.Columns[newNeedleIndex].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (newLayer.HasValue && newLayer == KwLayer.L0)
					{
						if (newGrasper.X > 0)
						{
							newGrasper.X = newGrasper.X - 1;
						}
					}
				}
			}
			GC.KeepAlive(this);
			// Only the adjusted copy is added as the temporary grasper. The caller's position
			// variable is not reassigned.
			return base.AddTemporaryGrasper(ref newGrasper);
		}
		return base.AddTemporaryGrasper(ref position);
	}
}
