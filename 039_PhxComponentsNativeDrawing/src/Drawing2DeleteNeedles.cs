using System;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing;

/// <summary>
/// Delete-needles tool. It takes exactly two graspers and, on knitting-layer states, widens the
/// marked needle span so that whole needle pairs are taken along.
/// </summary>
public class Drawing2DeleteNeedles : Drawing2, IDrawing2DeleteNeedles
{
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

	/// <summary>
	/// Exactly two graspers mark the first and last needle of the span to delete.
	/// </summary>
	public override int MaxGraspers => 2;

	public override bool HasFixedNumberOfGraspers => true;

	public Drawing2DeleteNeedles()
		: base(DrawingToolKind.DeleteColumns)
	{
		horizontalStateOffset = 0;
	}

	public unsafe override bool AddGrasper(ref Position<int> position)
	{
		// Only knitting-layer states get the layer adjustment. With no active state, or any other
		// state, the base placement is used unchanged.
		if (CurrentActiveState != null && CurrentActiveState.IsStateKw)
		{
			// The first grasper is placed as given and mirrored as a temporary grasper, so a
			// preview shows before the second point is set.
			if (graspers.Count == 0)
			{
				bool num = base.AddGrasper(ref position);
				if (num)
				{
					Position<int> position2 = position;
					AddTemporaryGrasper(ref position2);
				}
				return num;
			}
			return AddGrasper_Kw(ref position);
		}
		return base.AddGrasper(ref position);
	}

	public unsafe override bool AddTemporaryGrasper(ref Position<int> position)
	{
		if (CurrentActiveState != null && CurrentActiveState.IsStateKw)
		{
			// GC.KeepAlive keeps this instance reachable until the call below starts. The same
			// call closes the other unsafe methods here.
			GC.KeepAlive(this);
			return AddTemporaryGrasper_Kw(ref position);
		}
		return base.AddTemporaryGrasper(ref position);
	}

	/// <summary>
	/// Builds the hit rectangle. Columns always span the graspers' X range. Rows cover the whole
	/// filter or state height when one is known, and otherwise the graspers' Y range.
	/// </summary>
	protected unsafe override void UpdateHitPointsBoundingRectangle()
	{
		int num;
		int num2 = 0;
		int num3;
		int num4;
		if (currentFilter is IStateFilter stateFilter)
		{
			// Row range is 0..NrOfRows-1. For example, 10 rows give Y 0..9 and a height of 10.
			num = stateFilter.NrOfRows - 1;
		}
		else if (currentActiveState is IStateDataBase stateDataBase)
		{
			num = stateDataBase.NrOfRows - 1;
		}
		else
		{
			if (graspersInternal.Count == 1)
			{
				num2 = graspersInternal[0].Y;
				num = graspersInternal[0].Y;
			}
			else
			{
				// Without a filter or state, the upper grasper's row is included. For example,
				// graspers at Y 2 and Y 5 give rows 2..5 and a height of 4.
				num2 = ((graspersInternal[0].Y < graspersInternal[1].Y) ? graspersInternal[0] : graspersInternal[1]).Y;
				num = ((graspersInternal[0].Y > graspersInternal[1].Y) ? graspersInternal[0] : graspersInternal[1]).Y;
			}
		}
		if (graspersInternal.Count == 1)
		{
			num3 = graspersInternal[0].X;
			num4 = graspersInternal[0].X;
		}
		else
		{
			num3 = ((graspersInternal[0].X < graspersInternal[1].X) ? graspersInternal[0] : graspersInternal[1]).X;
			num4 = ((graspersInternal[0].X > graspersInternal[1].X) ? graspersInternal[0] : graspersInternal[1]).X;
		}
		// Width and height are inclusive counts. For example, X 3..7 gives a width of 5.
		Int32Rect value = new Int32Rect(num3, num2, num4 - num3 + 1, num - num2 + 1);
		HitPointsBoundingRectangle = value;
		GC.KeepAlive(this);
	}

	/// <summary>
	/// After the first grasper is placed, the row is pinned to the origin's row, so dragging only
	/// moves along needles.
	/// </summary>
	protected unsafe override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
	{
		Position<int> result = position;
		if (graspers.Count > 0)
		{
			result.Y = originPosition.Y;
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Adds the second grasper on a knitting-layer state. Both ends are pushed outward so a
	/// Layer0/Layer1 needle pair at either edge is taken together. The first grasper is rewritten
	/// in place and the new one is adjusted before it is added.
	/// </summary>
	private unsafe bool AddGrasper_Kw(ref Position<int> position)
	{
		IDesignFilterStateData designFilterStateData = CurrentActiveState as IDesignFilterStateData;
		if (designFilterStateData != null)
		{
			// Only the kinds 0, 1 and 2 of the masked state kind are adjusted. Every other kind
			// falls back to base placement.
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
		if (graspers.Count > 0)
		{
			Position<int> position2 = graspers[0];
			Position<int> position3 = position;
			int x;
			int x2;
			// Both graspers are on the same needle. A Layer0 needle extends the span one needle
			// left and a Layer1 needle one needle right, so the span can grow from 1 to 2 needles.
			// Neither step passes the ends 0 and NrOfNeedles-1.
			if ((x = position2.X) == (x2 = position3.X))
			{
				// This branch indexes Columns without a range check, so x must already lie inside
				// the state.
				KwLayer? knittingLayer = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
				if (knittingLayer.HasValue)
				{
					if (knittingLayer == KwLayer.L0 && x > 0)
					{
						position2.X = x - 1;
					}
					if (knittingLayer == KwLayer.L1 && position2.X < CurrentActiveState.NrOfNeedles - 1)
					{
						position2.X = position2.X + 1;
					}
					graspers[0] = position2;
				}
			}
			else if (x < x2)
			{
				if (x >= 0 && x < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? knittingLayer2 = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer2.HasValue)
					{
						if (knittingLayer2 == KwLayer.L0)
						{
							// The left step has no x > 0 guard here. At needle 0 it yields -1.
							position2.X = x - 1;
						}
						graspers[0] = position2;
					}
				}
				if (position3.X >= 0 && position3.X < CurrentActiveState.NrOfNeedles)
				{
					int x3 = position3.X;
					KwLayer? knittingLayer3 = CurrentActiveState.Columns[x3].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer3.HasValue && knittingLayer3 == KwLayer.L1)
					{
						int num = CurrentActiveState.NrOfNeedles - 1;
						if (position3.X < num)
						{
							position3.X = position3.X + 1;
						}
					}
				}
			}
			else if (x > position.X)
			{
				if (x >= 0 && x < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? knittingLayer4 = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer4.HasValue)
					{
						if (knittingLayer4 == KwLayer.L1 && x < CurrentActiveState.NrOfNeedles - 1)
						{
							position2.X = x + 1;
						}
						graspers[0] = position2;
					}
				}
				if (position3.X >= 0 && position3.X < CurrentActiveState.NrOfNeedles)
				{
					int x4 = position3.X;
					KwLayer? knittingLayer5 = CurrentActiveState.Columns[x4].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer5.HasValue && knittingLayer5 == KwLayer.L0)
					{
						if (position3.X > 0)
						{
							position3.X = position3.X - 1;
						}
					}
				}
			}
			GC.KeepAlive(this);
			// The adjusted copy is added, not the caller's position, so the caller's ref value is
			// left as it was.
			return base.AddGrasper(ref position3);
		}
		return base.AddGrasper(ref position);
	}

	/// <summary>
	/// Same layer adjustment as AddGrasper_Kw, but for the temporary preview grasper. Keep the two
	/// methods in step, or the preview and the final span will differ.
	/// </summary>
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
		if (graspers.Count > 0)
		{
			Position<int> position2 = graspers[0];
			Position<int> position3 = position;
			int x;
			int x2;
			if ((x = position2.X) == (x2 = position3.X))
			{
				KwLayer? knittingLayer = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
				if (knittingLayer.HasValue)
				{
					if (knittingLayer == KwLayer.L0 && x > 0)
					{
						position2.X = x - 1;
					}
					if (knittingLayer == KwLayer.L1 && position2.X < CurrentActiveState.NrOfNeedles - 1)
					{
						position2.X = position2.X + 1;
					}
					graspers[0] = position2;
				}
			}
			else if (x < x2)
			{
				if (x >= 0 && x < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? knittingLayer2 = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer2.HasValue)
					{
						if (knittingLayer2 == KwLayer.L0)
						{
							position2.X = x - 1;
						}
						graspers[0] = position2;
					}
				}
				if (position3.X >= 0 && position3.X < CurrentActiveState.NrOfNeedles)
				{
					int x3 = position3.X;
					KwLayer? knittingLayer3 = CurrentActiveState.Columns[x3].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer3.HasValue && knittingLayer3 == KwLayer.L1)
					{
						int num = CurrentActiveState.NrOfNeedles - 1;
						if (position3.X < num)
						{
							position3.X = position3.X + 1;
						}
					}
				}
			}
			else if (x > position.X)
			{
				if (x >= 0 && x < CurrentActiveState.NrOfNeedles)
				{
					KwLayer? knittingLayer4 = CurrentActiveState.Columns[x].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer4.HasValue)
					{
						if (knittingLayer4 == KwLayer.L1 && x < CurrentActiveState.NrOfNeedles - 1)
						{
							position2.X = x + 1;
						}
						graspers[0] = position2;
					}
				}
				if (position3.X >= 0 && position3.X < CurrentActiveState.NrOfNeedles)
				{
					int x4 = position3.X;
					KwLayer? knittingLayer5 = CurrentActiveState.Columns[x4].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
					if (knittingLayer5.HasValue && knittingLayer5 == KwLayer.L0)
					{
						if (position3.X > 0)
						{
							position3.X = position3.X - 1;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return base.AddTemporaryGrasper(ref position3);
		}
		return base.AddTemporaryGrasper(ref position);
	}
}
