/*
 * Implements the row-insert tool, the vertical counterpart of the column-insert tool. Insert mode,
 * copy mode, count and a vertical direction are options that raise notifications when changed.
 * ResetOptions restores them from the Default_ fields, but restores the direction only when
 * considerInsertDirectionForResetting is set. With one grasper, UpdateHitPointsBoundingRectangle
 * marks one row at or just above the grasper. That row spans the filter's columns, else the
 * state's needles, else the grasper column alone.
 */
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace Phx.Components.Native.Drawing;

public class Drawing2InsertRows : Drawing2, IDrawing2InsertRows
{

	#region --- members ---

	private InsertModeKind Default_InsertMode /* other version: = InsertModeKind.OverwriteDrawingElement */;
	private CopyModeKind Default_CopyMode /* other version: = CopyModeKind.CopyWithProperties */;
	private int Default_InsertCount = 1;
	private InsertDirectionVerticalKind Default_InsertDirection = InsertDirectionVerticalKind.Below;

	private InsertModeKind insertMode /* other version: = InsertModeKind.OverwriteDrawingElement */;
	private CopyModeKind copyMode /* other version: = CopyModeKind.CopyWithProperties */;
	private ushort insertCount = 1;
	private InsertDirectionVerticalKind insertDirection = InsertDirectionVerticalKind.Below;

	/// <summary>
	/// Starts false and is never assigned in the shown code, so ResetOptions leaves InsertDirection
	/// as it is.
	/// </summary>
	private bool considerInsertDirectionForResetting = false;

	#endregion

	#region --- constructors ---

	public Drawing2InsertRows()
		: base(DrawingToolKind.InsertRows)
	{
	}

	#endregion

	#region --- properties ---

	[Browsable(true)]
	// [DefaultValue(InsertModeKind.OverwriteDrawingElement)] (other version: InsertModeKind holds no OverwriteDrawingElement)
	[RefreshProperties(RefreshProperties.All)]
	public virtual InsertModeKind InsertMode
	{
		get { return insertMode; }
		set
		{
			if (insertMode != value)
			{
				insertMode = value;
				OnPropertyChanged(nameof(InsertMode));

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertRows_InsertMode);
			}
		}
	}

	[Browsable(true)]
	// [DefaultValue(CopyModeKind.CopyWithProperties)] (other version: CopyModeKind holds no CopyWithProperties)
	[RefreshProperties(RefreshProperties.All)]
	public virtual CopyModeKind CopyMode
	{
		get { return copyMode; }
		set
		{
			if (copyMode != value)
			{
				copyMode = value;
				OnPropertyChanged(nameof(CopyMode));

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertRows_CopyMode);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(1)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual ushort InsertCount
	{
		get { return insertCount; }
		set
		{
			if (insertCount != value)
			{
				insertCount = value;
				OnPropertyChanged(nameof(InsertCount));

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertRows_InsertCount);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(InsertDirectionVerticalKind.Below)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual InsertDirectionVerticalKind InsertDirection
	{
		get { return insertDirection; }
		set
		{
			if (insertDirection != value)
			{
				insertDirection = value;
				OnPropertyChanged(nameof(InsertDirection));

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertRows_InsertDirection);
			}
		}
	}

	public override int MaxGraspers
	{
		get { return 1; }
	}

	public override bool HasFixedNumberOfGraspers
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return true; }
	}

	#endregion

	#region --- functions ---

	public override void ResetOptions()
	{
		// The assignments go through the properties, so each value that changes fires its
		// notifications. BeginInit and EndInit enclose them.
		BeginInit();

		InsertMode = Default_InsertMode;
		CopyMode = Default_CopyMode;
		// The int default is cast to ushort to match the property type.
		InsertCount = (ushort) Default_InsertCount;
		if (considerInsertDirectionForResetting == true)
		{
			InsertDirection = Default_InsertDirection;
		}

		EndInit();
	}

	/// <summary>
	/// The rectangle is one row high and spans every column of the filter, else every needle of the
	/// active state, else only the grasper column. Example: 120 needles with the grasper at Y=10
	/// going Above gives (0, 9, 120, 1).
	/// </summary>
	protected override void UpdateHitPointsBoundingRectangle()
	{
		int topY = 0;
		int bottomY = 0;
		int leftX = 0;
		int rightX = 0;

		leftX = 0;
		topY = 0;
		rightX = 0;
		bottomY = 0;

		// The field is read once into a local, so the null check and the column count use the same
		// filter.
		IStateFilter? CurrentFilter = this.currentFilter;

		if (CurrentFilter != null)
		{
			// Last column index, so the width becomes NrOfColumns.
			rightX = CurrentFilter.NrOfColumns - 1;
		}
		else if (this.currentActiveState != null)
		{
			// For the active state, the needle count takes the place of the column count.
			rightX = this.currentActiveState.NrOfNeedles - 1;
		}
		else if (this.graspers.Count == 1)
		{
			leftX = this.graspers[0].X;
			rightX = this.graspers[0].X;
		}
		// Without exactly one grasper, Y stays 0 and row 0 is marked.
		if (this.graspers.Count == 1)
		{
			if (this.insertDirection == InsertDirectionVerticalKind.Above)
			{
				// Above targets the row just before the grasper. A grasper at Y = 0 gives -1.
				topY = this.graspers[0].Y - 1;
				bottomY = this.graspers[0].Y - 1;
			}
			else
			{
				topY = this.graspers[0].Y;
				bottomY = this.graspers[0].Y;
			}
		}

		// The height is always 1, because topY equals bottomY. Example: Below, with the grasper at
		// Y=10 and a 120-column filter, gives (0, 10, 120, 1).
		Int32Rect hitPointsBoundingRectangle = new Int32Rect(leftX, topY, rightX - leftX + 1, bottomY - topY + 1);
		this.HitPointsBoundingRectangle = hitPointsBoundingRectangle;

		GC.KeepAlive(this);
		return;
	}

	#endregion

}
