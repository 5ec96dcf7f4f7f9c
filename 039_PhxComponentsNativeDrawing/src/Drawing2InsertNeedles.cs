/*
 * Implements the column-insert tool, whose kind is InsertColumns. Insert mode, copy mode, insert
 * count and a horizontal insert direction are options that raise notifications when changed, and
 * ResetOptions restores them from the Default_ fields. With one grasper,
 * UpdateHitPointsBoundingRectangle marks a single column at or just left of the grasper. That
 * column spans the rows of the current filter, else the rows of the active state, else only the
 * grasper row.
 */
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace Phx.Components.Native.Drawing;

public class Drawing2InsertNeedles : Drawing2, IDrawing2InsertNeedles
{

	#region --- members ---

	/// <summary>
	/// Default_InsertCount is an int and is cast to ushort in ResetOptions. insertCount itself is a
	/// ushort, so counts range from 0 to 65535.
	/// </summary>
	private InsertModeKind Default_InsertMode /* other version: = InsertModeKind.OverwriteDrawingElement */;
	private CopyModeKind Default_CopyMode /* other version: = CopyModeKind.CopyWithProperties */;
	private int Default_InsertCount = 1;
	private InsertDirectionHorizontalKind Default_InsertDirection = InsertDirectionHorizontalKind.Right;

	private InsertModeKind insertMode /* other version: = InsertModeKind.OverwriteDrawingElement */;
	private CopyModeKind copyMode /* other version: = CopyModeKind.CopyWithProperties */;
	private ushort insertCount = 1;
	private InsertDirectionHorizontalKind insertDirection = InsertDirectionHorizontalKind.Right;

	private int horizontalStateOffset = 0;

	#endregion

	#region --- constructors ---

	public Drawing2InsertNeedles()
		: base(DrawingToolKind.InsertColumns)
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

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertNeedles_InsertMode);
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

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertNeedles_CopyMode);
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

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertNeedles_InsertCount);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(InsertDirectionHorizontalKind.Right)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual InsertDirectionHorizontalKind InsertDirection
	{
		get { return insertDirection; }
		set
		{
			if (insertDirection != value)
			{
				insertDirection = value;
				OnPropertyChanged(nameof(InsertDirection));

				FireDrawingPropertyChanged(Drawing2PropertyKind.InsertNeedles_InsertDirection);
			}
		}
	}

	/// <summary>
	/// Unlike the options above, this setter raises no notification.
	/// </summary>
	public virtual int HorizontalStateOffset
	{
		get { return horizontalStateOffset; }
		set { horizontalStateOffset = value; }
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
		InsertCount = (ushort) Default_InsertCount;
		InsertDirection = Default_InsertDirection;

		EndInit();
	}

	/// <summary>
	/// The rectangle is one column wide and covers every row of the filter, else every row of the
	/// active state, else only the grasper row. Example: 200 rows with the grasper at X=5 going
	/// Left gives (4, 0, 1, 200).
	/// </summary>
	protected override void UpdateHitPointsBoundingRectangle()
	{
		int leftX = 0;
		int topY = 0;
		int rightX = 0;
		int bottomY = 0;

		topY = 0;
		leftX = 0;
		bottomY = 0;
		rightX = 0;

		// The field is read once into a local, so the null check and the row count use the same
		// filter.
		IStateFilter? CurrentFilter = this.currentFilter;

		if (CurrentFilter != null)
		{
			bottomY = CurrentFilter.NrOfRows - 1;
		}
		else if (this.currentActiveState != null)
		{
			// NrOfRows - 1 is the last row index, so the height bottomY - topY + 1 equals
			// NrOfRows.
			bottomY = this.currentActiveState.NrOfRows - 1;
		}
		else if (this.graspers.Count == 1)
		{
			// With neither a filter nor a state, only the grasper's row is covered.
			topY = this.graspers[0].Y;
			bottomY = this.graspers[0].Y;
		}
		// Without exactly one grasper, X stays 0 and column 0 is marked.
		if (this.graspers.Count == 1)
		{
			if (this.insertDirection == InsertDirectionHorizontalKind.Left)
			{
				// Left targets the column just before the grasper. A grasper at X = 0 gives -1.
				leftX = this.graspers[0].X - 1;
				rightX = this.graspers[0].X - 1;
			}
			else
			{
				leftX = this.graspers[0].X;
				rightX = this.graspers[0].X;
			}
		}

		// The width is always 1, because leftX equals rightX in every branch; the height follows
		// the branch chosen above.
		Int32Rect hitPointsBoundingRectangle = new Int32Rect(leftX, topY, rightX - leftX + 1, bottomY - topY + 1);
		this.HitPointsBoundingRectangle = hitPointsBoundingRectangle;

		GC.KeepAlive(this);
		return;
	}

	#endregion

}
