/*
 * Implements the suspend-insert tool, which places an element with suspend relative to a source
 * position held in the first grasper. The SourcePosition setter writes graspers[0], then
 * recomputes PositionOfElementWithSuspend, which is kept in graspersInternal[0]. That position is
 * derived from the drawing-element size, the size with suspend and ScaleFixPoint, and the setters
 * for the last two recompute it as well. Hit points mark only the element with suspend.
 * ResetOptions restores the knit and suspending row counts, while Reset restores the additional
 * rows, the insert side and the size with suspend.
 */
using Phx.Components.Data;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing;

public partial class Drawing2SuspendInsert : Drawing2, IDrawing2SuspendInsert
{

	#region --- members ---

	private ushort Default_KnitRowsCount = 4;
	private ushort Default_SuspendingRowsCount = 2;
	private ushort Default_AdditionalRowsCount = 0;
	private bool Default_IsInsertToTop = true;
	/// <summary>
	/// A zero size with suspend makes the SizeOfDrawingElementWithSuspend getter fall back to ade.
	/// </summary>
	private Dimension<int> Default_SizeOfDrawingElementWithSuspend = new(0, 0);
	private ScaleFixPointKind Default_ScaleFixPoint = ScaleFixPointKind.Center;

	private ushort knitRowsCount;
	private ushort suspendingRowsCount;
	private ushort additionalRowsCount;
	private bool isInsertToTop;
	private Dimension<int> sizeOfDrawingElementWithSuspend;
	private ScaleFixPointKind scaleFixPoint;

	#endregion

	#region --- constructors ---

	public Drawing2SuspendInsert()
		: base(DrawingToolKind.SuspendInsert)
	{
		// The constructor copies the defaults into the fields, so a new instance starts at them.
		knitRowsCount = Default_KnitRowsCount;
		suspendingRowsCount = Default_SuspendingRowsCount;
		additionalRowsCount = Default_AdditionalRowsCount;
		isInsertToTop = Default_IsInsertToTop;
		sizeOfDrawingElementWithSuspend = Default_SizeOfDrawingElementWithSuspend;
		scaleFixPoint = Default_ScaleFixPoint;
	}

	#endregion

	#region --- properties ---

	[Browsable(true)]
	[DefaultValue(4)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual ushort KnitRowsCount
	{
		get { return knitRowsCount; }
		set
		{
			if (knitRowsCount != value)
			{
				knitRowsCount = value;
				OnPropertyChanged(nameof(KnitRowsCount));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_KnitRowsCount);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(2)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual ushort SuspendingRowsCount
	{
		get { return suspendingRowsCount; }
		set
		{
			if (suspendingRowsCount != value)
			{
				suspendingRowsCount = value;
				OnPropertyChanged(nameof(SuspendingRowsCount));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_SuspendingRowsCount);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(0)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual ushort AdditionalRowsCount
	{
		get { return additionalRowsCount; }
		set
		{
			if (additionalRowsCount != value)
			{
				additionalRowsCount = value;
				OnPropertyChanged(nameof(AdditionalRowsCount));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_AdditionalRowsCount);
			}
		}
	}

	[DefaultValue(true)]
	public virtual bool IsInsertToTop
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isInsertToTop; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isInsertToTop != value)
			{
				isInsertToTop = value;
				OnPropertyChanged(nameof(IsInsertToTop));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_IsInsertToTop);
			}
		}
	}

	[Browsable(false)]
	public virtual Position<int> PositionOfElementWithSuspend
	{
		get
		{
			Position<int> position;

			// Returns Position<int>.Empty while no internal grasper exists.
			if (this.graspersInternal.Count > 0)
			{
				position = this.graspersInternal[0];
			}
			else
			{
				position = Position<int>.Empty;
			}

			GC.KeepAlive(this);

			return position;
		}
		set
		{
			if (this.PositionOfElementWithSuspend != value)
			{
				// Only the first internal grasper is kept: it is added when the list is empty and
				// replaced when the list holds one.
				if (this.graspersInternal.Count == 0)
				{
					this.graspersInternal.Add(value);
				}
				else if (this.graspersInternal.Count == 1)
				{
					this.graspersInternal[0] = value;
				}

				OnPropertyChanged(nameof(PositionOfElementWithSuspend));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_PositionOfElementWithSuspend);
			}
		}
	}

	[Browsable(false)]
	public virtual Position<int> SourcePosition
	{
		get
		{
			Position<int> position;

			if (this.graspers.Count > 0)
			{
				position = this.graspers[0];
			}
			else
			{
				position = Position<int>.Empty;
			}

			GC.KeepAlive(this);

			return position;
		}
		set
		{
			// The value is copied into a local because AddGrasper takes it by ref.
			Position<int> pos = value;
			if (this.SourcePosition != pos)
			{
				if (this.graspers.Count == 0)
				{
					AddGrasper(ref pos);
				}
				else
				{
					this.graspers[0] = pos;
				}

				// Recomputing after the grasper update keeps the element with suspend aligned to
				// the new source position.
				CalculateAndSetPositionOfElementWithSuspend();

				OnPropertyChanged(nameof(SourcePosition));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_SourcePosition);
			}
		}
	}

	[Browsable(false)]
	public virtual Dimension<int> SizeOfDrawingElementWithSuspend
	{
		get
		{
			// A zero width or height returns ade, so the (0,0) default makes the element with
			// suspend use that extent.
			if (this.sizeOfDrawingElementWithSuspend.Width == 0 || this.sizeOfDrawingElementWithSuspend.Height == 0)
			{
				return this.ade;
			}
			else
			{
				return this.sizeOfDrawingElementWithSuspend;
			}
		}
		set
		{
			if (this.sizeOfDrawingElementWithSuspend != value)
			{
				this.sizeOfDrawingElementWithSuspend = value;
				// The position is recalculated before this property notifies, so it is already
				// updated when listeners hear of the new size.
				CalculateAndSetPositionOfElementWithSuspend();

				OnPropertyChanged(nameof(SizeOfDrawingElementWithSuspend));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_SizeOfDrawingElementWithSuspend);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(ScaleFixPointKind.Center)]
	[RefreshProperties(RefreshProperties.Repaint)]
	public virtual ScaleFixPointKind ScaleFixPoint
	{
		get { return scaleFixPoint; }
		set
		{
			if (scaleFixPoint != value)
			{
				scaleFixPoint = value;
				CalculateAndSetPositionOfElementWithSuspend();

				OnPropertyChanged(nameof(ScaleFixPoint));

				FireDrawingPropertyChanged(Drawing2PropertyKind.SuspendInsert_ScaleFixPoint);
			}
		}
	}

	public virtual ushort MaxPossibleAdditionalRows
	{
		get
		{
			ushort maximalRows = 0;

			// A zero height or count yields 0, and the integer division rounds down. Example:
			// height 10, KnitRowsCount 4 and SuspendingRowsCount 2 give 10 / 4 = 2, then 2 * 2 =
			// 4.
			if (this.SizeOfDrawingElement.Height != 0 && this.KnitRowsCount != 0 && this.SuspendingRowsCount != 0)
			{
				int rowsPerElement = this.SizeOfDrawingElement.Height / this.KnitRowsCount;
				maximalRows = (ushort) (this.SuspendingRowsCount * rowsPerElement);
			}

			return maximalRows;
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
		// Only the knit and suspending row counts are options here; Reset handles the other
		// settings.
		this.KnitRowsCount = Default_KnitRowsCount;
		this.SuspendingRowsCount = Default_SuspendingRowsCount;
	}

	public override void Reset()
	{
		// The base reset runs first. The suspend-specific values then go back to their defaults
		// through the setters, so each one that changes raises notifications.
		base.Reset();

		this.AdditionalRowsCount = Default_AdditionalRowsCount;
		this.IsInsertToTop = Default_IsInsertToTop;
		this.SizeOfDrawingElementWithSuspend = Default_SizeOfDrawingElementWithSuspend;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		return !((this.KnitRowsCount == Default_KnitRowsCount) && (this.SuspendingRowsCount == Default_SuspendingRowsCount));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveGrasper(int grasperIndex, ref Position<int> position)
	{
		// An out-of-range index returns false. Index 0 moves the source, which also repositions
		// the element with suspend; any other valid index succeeds without moving anything.
		if ((grasperIndex < this.graspers.Count) && (grasperIndex >= 0))
		{
			if (grasperIndex == 0)
			{
				this.SourcePosition = position;
				return true;
			}
			else
			{
				return true;
			}
		}
		GC.KeepAlive(this);
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
	{
		// Returns false when there is no grasper or the offset is zero. Otherwise the tool moves
		// by shifting SourcePosition. Example: source (3,4) with offset (2,-1) becomes (5,3).
		if (this.graspers.Count == 0)
		{
			GC.KeepAlive(this);

			return false;
		}

		if (offsetX == 0 && offsetY == 0)
		{
			return false;
		}

		Position<int> posSourcePosition = this.SourcePosition;
		posSourcePosition.X += offsetX;
		posSourcePosition.Y += offsetY;

		this.SourcePosition = posSourcePosition;

		return true;
	}

	protected override unsafe void CalculateHitPoints()
	{
		// With a source present, the internal grasper is placed before its bounds and the point
		// cloud are built. Hit points are then marked and their bounds taken.
		if (this.graspers.Count > 0)
		{
			CalculateGraspersInternal();
			UpdateGraspersInternalBoundingRectangle();
			CreateCloudOfPoints();
			CalculateHitPointsAlgorithm();
			UpdateHitPointsBoundingRectangle();
		}
		else
		{
			CHitPointMatrix* pHitPoints;
			// With no grasper, a 1 by 1 hit-point matrix is constructed in native memory. If
			// construction throws, the memory is deleted and the exception is rethrown.
			CHitPointMatrix* pMemory = (CHitPointMatrix*) NativeModule.@new(48UL);
			try
			{
				if (pMemory != null)
				{
					pHitPoints = NativeModule.ConstructHitPointMatrix(pMemory, 1, 1, HitPointMatrixProvider.HitPointMatrixProviderDefault);
				}
				else
				{
					// If allocation returns null, the matrix pointer stays null and is passed on
					// as such.
					pHitPoints = null;
				}
			}
			catch
			{
				NativeModule.delete(pMemory);

				throw;
			}
			InitKwLayerInMatrix(pHitPoints);
			this.cloudOfPoints.HitPoints = pHitPoints;
		}

		// Listeners are notified in both branches.
		raise_CloudOfPointsChanged(this, null);
	}

	/// <summary>
	/// Places the element with the suspend at the source position so that its ScaleFixPoint side
	/// lines up with the same side of the drawing element.
	/// </summary>
	private void CalculateAndSetPositionOfElementWithSuspend()
	{
		// Without a source position there is nothing to align.
		if (this.graspers.Count == 0)
		{
			return;
		}

		Position<int> position = this.SourcePosition;
		Dimension<int> size = this.SizeOfDrawingElement;
		Dimension<int> sizeWithSuspend = this.SizeOfDrawingElementWithSuspend;
		// These offsets align centres, right edges and bottom edges, while Left and Top keep the
		// source X or Y. Example: source (10,20), size 8x6 and size with suspend 4x2 give a
		// centred point of (12,22), rightX 14 and bottomY 24.
		int centredX = position.X + (size.Width - sizeWithSuspend.Width) / 2;
		int centredY = position.Y + (size.Height - sizeWithSuspend.Height) / 2;
		int rightX = position.X + size.Width - sizeWithSuspend.Width;
		int bottomY = position.Y + size.Height - sizeWithSuspend.Height;

		// A value with no case here leaves the source position as it is, which lines up the
		// top-left corners.
		switch (this.scaleFixPoint)
		{
			case ScaleFixPointKind.Center:
				position.X = centredX;
				position.Y = centredY;
				break;
			case ScaleFixPointKind.Left:
				position.Y = centredY;
				break;
			case ScaleFixPointKind.Right:
				position.X = rightX;
				position.Y = centredY;
				break;
			case ScaleFixPointKind.Top:
				position.X = centredX;
				break;
			case ScaleFixPointKind.Bottom:
				position.X = centredX;
				position.Y = bottomY;
				break;
			case ScaleFixPointKind.RightTop:
				position.X = rightX;
				break;
			case ScaleFixPointKind.LeftBottom:
				position.Y = bottomY;
				break;
			case ScaleFixPointKind.RightBottom:
				position.X = rightX;
				position.Y = bottomY;
				break;
		}

		this.PositionOfElementWithSuspend = position;
	}

	protected override void CalculateGraspersInternal()
	{
		// Placing the internal grasper uses the same calculation as the property setters.
		CalculateAndSetPositionOfElementWithSuspend();
	}

	protected override unsafe void CalculateHitPointsAlgorithm()
	{
		if (this.graspers.Count > 0)
		{
			Dimension<int> sizeOfDrawingElement = this.SizeOfDrawingElementWithSuspend;

			Position<int> positionOfElementWithSuspend = this.PositionOfElementWithSuspend;

			// Marks the area of the element with suspend, using its own size and position rather
			// than those of the source element.
			HitPointMatrixHelper.SetDrawingElementAreaInMatrix(cloudOfPoints.HitPoints, positionOfElementWithSuspend,
				sizeOfDrawingElement);
		}

		GC.KeepAlive(this);
	}

	protected override void UpdateHitPointsBoundingRectangle()
	{
		// The bounds use the size with suspend, matching the area that CalculateHitPointsAlgorithm
		// marks.
		Dimension<int> dimAde = this.SizeOfDrawingElementWithSuspend;
		CreateHitPointsBoundingRect(dimAde);
	}

	#endregion

}
