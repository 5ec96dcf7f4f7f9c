/*
 * Holds the options of a fill tool and computes its hit points from one grasper. Each of the six
 * search and growth options has a default. Their setters raise a property-changed notification and
 * a drawing-property event only when the value really changes. ResetOptions restores all six
 * options, and CanResetDefaultOptions reports whether any of them differs from its default.
 * CalculateHitPointsAlgorithm passes the grasper, the bit rows of the filling area and their
 * extent to HitPointMatrixHelper, which writes into the hit-point matrix of cloudOfPoints.
 */
using System;
using Phx.Components.Data;
using System.Collections;

namespace Phx.Components.Native.Drawing;

public class Drawing2Filling : Drawing2, IDrawing2Filling
{
	/// <summary>
	/// These defaults are read by ResetOptions and CanResetDefaultOptions. The constructor sets
	/// them, and nothing in this class changes them afterwards.
	/// </summary>
	private bool Default_IsGrowDiagonal;

	private bool Default_IsSearchBackgroundColor;

	private bool Default_IsSearchInOutShape;

	private bool Default_IsSearchNeedleactionKe;

	private bool Default_IsSearchSelection;

	private bool Default_IsRegardRegionBorder;

	/// <summary>
	/// The current option values start equal to the defaults, so CanResetDefaultOptions returns
	/// false on a new instance.
	/// </summary>
	private bool isGrowDiagonal;

	private bool isSearchBackgroundColor;

	private bool isSearchInOutShape;

	private bool isSearchNeedleactionKe;

	private bool isSearchSelection;

	private bool isRegardRegionBorder;

	private DisplayBackgroundType backgroundMode;

	/// <summary>
	/// Bit rows of the area to fill, with fillingAreaMaxX and fillingAreaMaxY as its extent. All
	/// three start as null and 0.
	/// </summary>
	private BitArray[] fillingArea;

	private int fillingAreaMaxX;

	private int fillingAreaMaxY;

	private int horizontalStateOffset;

	private bool isRackingMode;

	/// <summary>
	/// Notifies in the same way as the six options, but ResetOptions and CanResetDefaultOptions
	/// both ignore it.
	/// </summary>
	public virtual DisplayBackgroundType BackgroundMode
	{
		get
		{
			return backgroundMode;
		}
		set
		{
			// An equal value returns early, so listeners get no event for an assignment that
			// changes nothing.
			if (backgroundMode != value)
			{
				backgroundMode = value;
				OnPropertyChanged("BackgroundMode");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_BackgroundMode);
			}
		}
	}

	public virtual bool IsGrowDiagonal
	{
		get
		{
			return isGrowDiagonal;
		}
		set
		{
			if (isGrowDiagonal != value)
			{
				isGrowDiagonal = value;
				OnPropertyChanged("IsGrowDiagonal");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsGrowDiagonal);
			}
		}
	}

	public virtual bool IsSearchBackgroundColor
	{
		get
		{
			return isSearchBackgroundColor;
		}
		set
		{
			if (isSearchBackgroundColor != value)
			{
				isSearchBackgroundColor = value;
				OnPropertyChanged("IsSearchBackgroundColor");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsSearchBackgroundColor);
			}
		}
	}

	public virtual bool IsSearchInOutShape
	{
		get
		{
			return isSearchInOutShape;
		}
		set
		{
			if (isSearchInOutShape != value)
			{
				isSearchInOutShape = value;
				OnPropertyChanged("IsSearchInOutShape");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsSearchInOutShape);
			}
		}
	}

	public virtual bool IsSearchNeedleactionKe
	{
		get
		{
			return isSearchNeedleactionKe;
		}
		set
		{
			if (isSearchNeedleactionKe != value)
			{
				isSearchNeedleactionKe = value;
				OnPropertyChanged("IsSearchNeedleactionKe");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsSearchNeedleactionKe);
			}
		}
	}

	public virtual bool IsSearchSelection
	{
		get
		{
			return isSearchSelection;
		}
		set
		{
			if (isSearchSelection != value)
			{
				isSearchSelection = value;
				OnPropertyChanged("IsSearchSelection");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsSearchSelection);
			}
		}
	}

	public virtual bool IsRegardRegionBorder
	{
		get
		{
			return isRegardRegionBorder;
		}
		set
		{
			if (isRegardRegionBorder != value)
			{
				isRegardRegionBorder = value;
				OnPropertyChanged("IsRegardRegionBorder");
				FireDrawingPropertyChanged(Drawing2PropertyKind.Filling_IsRegardRegionBorder);
			}
		}
	}

	/// <summary>
	/// Unlike the options above, this setter and the IsRackingMode setter always assign and raise
	/// no notification.
	/// </summary>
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

	public virtual bool IsRackingMode
	{
		get
		{
			return isRackingMode;
		}
		set
		{
			isRackingMode = value;
		}
	}

	/// <summary>
	/// Filling starts from a single cell, which CalculateHitPointsAlgorithm reads as graspers[0].
	/// </summary>
	public override int MaxGraspers => 1;

	public override bool HasFixedNumberOfGraspers => true;

	public Drawing2Filling()
		: base(DrawingToolKind.Filling)
	{
		Default_IsGrowDiagonal = false;
		Default_IsSearchBackgroundColor = true;
		Default_IsSearchInOutShape = true;
		Default_IsSearchNeedleactionKe = false;
		Default_IsSearchSelection = false;
		Default_IsRegardRegionBorder = true;
		isGrowDiagonal = false;
		isSearchBackgroundColor = true;
		isSearchInOutShape = true;
		isSearchNeedleactionKe = false;
		isSearchSelection = false;
		isRegardRegionBorder = true;
		// backgroundMode = DisplayBackgroundType.All; (other version: DisplayBackgroundType holds no All)
		fillingArea = null;
		fillingAreaMaxX = 0;
		fillingAreaMaxY = 0;
		horizontalStateOffset = 0;
		isRackingMode = false;
	}

	public override void ResetOptions()
	{
		// The six assignments run between BeginInit and EndInit, and each setter acts only on an
		// option whose value changes.
		BeginInit();
		IsGrowDiagonal = Default_IsGrowDiagonal;
		IsSearchBackgroundColor = Default_IsSearchBackgroundColor;
		IsSearchInOutShape = Default_IsSearchInOutShape;
		IsSearchNeedleactionKe = Default_IsSearchNeedleactionKe;
		IsSearchSelection = Default_IsSearchSelection;
		IsRegardRegionBorder = Default_IsRegardRegionBorder;
		EndInit();
	}

	public unsafe override bool CanResetDefaultOptions()
	{
		// Returns false only when all six options match their defaults, and BackgroundMode is not
		// compared. For example, turning IsGrowDiagonal on makes it return true.
		if (IsGrowDiagonal == Default_IsGrowDiagonal && IsSearchBackgroundColor == Default_IsSearchBackgroundColor && IsSearchInOutShape == Default_IsSearchInOutShape && IsSearchNeedleactionKe == Default_IsSearchNeedleactionKe && IsSearchSelection == Default_IsSearchSelection && IsRegardRegionBorder == Default_IsRegardRegionBorder)
		{
			return false;
		}
		return true;
	}

	protected unsafe override void CalculateHitPointsAlgorithm()
	{
		CHitPointMatrix* hitPoints = cloudOfPoints.HitPoints;
		// The extent passed on is built from the two max fields, in X, Y order.
		Dimension<int> dimensions = new Dimension<int>(fillingAreaMaxX, fillingAreaMaxY);
		// The seed grasper must already be placed before this runs.
		Position<int> position = graspers[0];
		// The helper writes directly through the hitPoints pointer, and the KeepAlive call
		// afterwards keeps this instance reachable until that call has returned.
		HitPointMatrixHelper.CalculateDrawingElementHitpointsForFillingArea(hitPoints, ade, horizontalStateOffset, fillingArea, dimensions, edgingMode, position);
		GC.KeepAlive(this);
	}
}
