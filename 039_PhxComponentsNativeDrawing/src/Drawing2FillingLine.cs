/*
 * Configures the filling-line tool through a set of search options, a search direction, a
 * background mode and a horizontal state offset. Each option setter stores a new value only when
 * it differs, then raises the standard property-changed notification and a tool-specific drawing
 * notification. The Default_ fields give the baseline that ResetOptions restores and
 * CanResetDefaultOptions compares against. Once graspers exist, a moved grasper is held on one
 * axis chosen from SearchDirection, and the tool reports a fixed count of two graspers.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Phx.Components.Native.Drawing;

public class Drawing2FillingLine : Drawing2, IDrawing2FillingLine
{

	#region --- members ---

	/// <summary>
	/// Baseline values for the options. ResetOptions copies the five boolean ones back through the
	/// properties, and CanResetDefaultOptions answers true as soon as any of those five differs.
	/// </summary>
	private bool Default_IsSearchBackgroundColor = true;
	private bool Default_IsSearchInOutShape = true;
	private bool Default_IsSearchNeedleactionKe = false;
	private bool Default_IsSearchSelection = false;
	private bool Default_IsRegardRegionBorder = true;
	private SearchDirectionType Default_SearchDirection = SearchDirectionType.Left | SearchDirectionType.Right;

	/// <summary>
	/// Current option values behind the public properties. They start equal to the defaults above,
	/// so a new instance has nothing to reset.
	/// </summary>
	private bool isSearchBackgroundColor = true;
	private bool isSearchInOutShape = true;
	private bool isSearchNeedleactionKe = false;
	private bool isSearchSelection = false;
	private bool isRegardRegionBorder = true;
	private SearchDirectionType searchDirection = SearchDirectionType.Left | SearchDirectionType.Right;

	private DisplayBackgroundType backgroundMode /* other version: = DisplayBackgroundType.WhitePattern */;
	private BitArray[]? fillingArea = null;
	private int fillingAreaMaxX = 0;
	private int fillingAreaMaxY = 0;
	private int horizontalStateOffset = 0;
	private bool isRackingMode = false;

	#endregion

	#region --- constructors ---

	public Drawing2FillingLine()
		: base(DrawingToolKind.FillingLine)
	{
	}

	#endregion

	#region --- properties ---

	[Browsable(true)]
	// [DefaultValue(DisplayBackgroundType.WhitePattern)] (other version: DisplayBackgroundType holds no WhitePattern)
	[RefreshProperties(RefreshProperties.All)]
	public virtual DisplayBackgroundType BackgroundMode
	{
		get { return backgroundMode; }
		set
		{
			// Comparing first keeps a repeated assignment of the same value from raising either
			// notification. The other option setters here follow the same pattern, except
			// IsRackingMode.
			if (backgroundMode != value)
			{
				backgroundMode = value;
				OnPropertyChanged(nameof(BackgroundMode));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_BackgroundMode);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(true)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual bool IsSearchBackgroundColor
	{
		// U1 marshalling makes the bool cross the native boundary as a single byte.
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isSearchBackgroundColor; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isSearchBackgroundColor != value)
			{
				isSearchBackgroundColor = value;
				OnPropertyChanged(nameof(IsSearchBackgroundColor));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_IsSearchBackgroundColor);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(true)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual bool IsSearchInOutShape
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isSearchInOutShape; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isSearchInOutShape != value)
			{
				isSearchInOutShape = value;
				OnPropertyChanged(nameof(IsSearchInOutShape));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_IsSearchInOutShape);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(false)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual bool IsSearchNeedleactionKe
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isSearchNeedleactionKe; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isSearchNeedleactionKe != value)
			{
				isSearchNeedleactionKe = value;
				OnPropertyChanged(nameof(IsSearchNeedleactionKe));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_IsSearchNeedleactionKe);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(true)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual bool IsRegardRegionBorder
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isRegardRegionBorder; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isRegardRegionBorder != value)
			{
				isRegardRegionBorder = value;
				OnPropertyChanged(nameof(IsRegardRegionBorder));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_IsRegardRegionBorder);
			}
		}
	}

	[Browsable(true)]
	[DefaultValue(false)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual bool IsSearchSelection
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isSearchSelection; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (isSearchSelection != value)
			{
				isSearchSelection = value;
				OnPropertyChanged(nameof(IsSearchSelection));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_IsSearchSelection);
			}
		}
	}

	/// <summary>
	/// SearchDirection is a flags value whose default combines Left and Right.
	/// UpdateGrasperPositionAccordingOptions treats any value holding either flag as horizontal.
	/// </summary>
	[Browsable(true)]
	[DefaultValue(SearchDirectionType.Left | SearchDirectionType.Right)]
	[RefreshProperties(RefreshProperties.All)]
	public virtual SearchDirectionType SearchDirection
	{
		get { return searchDirection; }
		set
		{
			if (searchDirection != value)
			{
				searchDirection = value;
				OnPropertyChanged(nameof(SearchDirection));

				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_SearchDirection);
			}
		}
	}

	public virtual int HorizontalStateOffset
	{
		get { return horizontalStateOffset; }
		set
		{
			if (horizontalStateOffset != value)
			{
				horizontalStateOffset = value;
				OnPropertyChanged(nameof(HorizontalStateOffset));
				FireDrawingPropertyChanged(Drawing2PropertyKind.FillingLine_HorizontalStateOffset);
			}
		}
	}

	/// <summary>
	/// Unlike the options above, this setter stores the value without comparing it and raises no
	/// notification.
	/// </summary>
	public virtual bool IsRackingMode
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return isRackingMode; }
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			isRackingMode = value;
		}
	}

	/// <summary>
	/// Reports a maximum of two graspers, and HasFixedNumberOfGraspers below marks that count as
	/// fixed.
	/// </summary>
	public override int MaxGraspers
	{
		get { return 2; }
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
		// The assignments go through the properties rather than the fields, so each option that
		// changes still raises its notifications. The base class's BeginInit and EndInit enclose
		// them.
		BeginInit();

		IsSearchBackgroundColor = Default_IsSearchBackgroundColor;
		IsSearchInOutShape = Default_IsSearchInOutShape;
		IsSearchNeedleactionKe = Default_IsSearchNeedleactionKe;
		IsSearchSelection = Default_IsSearchSelection;
		IsRegardRegionBorder = Default_IsRegardRegionBorder;

		EndInit();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanResetDefaultOptions()
	{
		// True when at least one boolean option differs from its default. For example, with only
		// IsSearchSelection switched to true, the conjunction is false and its negation gives
		// true.
		return !((IsSearchBackgroundColor == Default_IsSearchBackgroundColor)
			&& (IsSearchInOutShape == Default_IsSearchInOutShape)
			&& (IsSearchNeedleactionKe == Default_IsSearchNeedleactionKe)
			&& (IsSearchSelection == Default_IsSearchSelection)
			&& (IsRegardRegionBorder == Default_IsRegardRegionBorder));
	}

	/// <summary>
	/// Holds one coordinate of a moved grasper at its original value. A horizontal direction takes
	/// X from originPosition and keeps Y from position; any other direction does the reverse.
	/// Example: with SearchDirection Left, position (7,3) and origin (2,5) give (2,3).
	/// </summary>
	protected override Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
	{
		Position<int> modifiedPosition = position;

		// With no graspers yet, the position passes through unchanged.
		if (this.graspers.Count > 0)
		{
			// Prüfen ob die Suchrichtung horizontal oder vertikal ist.
			if ((this.SearchDirection
					& (SearchDirectionType.Left
					| SearchDirectionType.Right))
				!= 0)
			{
				modifiedPosition.X = originPosition.X;
			}
			else
			{
				// Reached when SearchDirection holds neither Left nor Right, including a value of
				// zero.
				modifiedPosition.Y = originPosition.Y;
			}
		}

		return modifiedPosition;
	}

	#endregion

}
