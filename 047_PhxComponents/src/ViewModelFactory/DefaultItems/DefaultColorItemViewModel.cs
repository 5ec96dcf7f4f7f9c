/*
 * Supplies a default color table item: color, brush, index and sub-view-model properties over
 * DefaultTableItemRefBaseViewModel<ITableItemRefColor>, plus an ItemChanged event carrying
 * TableItemRefColorProperties. Every settable member is an auto-property, so values are only
 * stored and nothing is derived or synchronized between them.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultColorItemViewModel : DefaultTableItemRefBaseViewModel<ITableItemRefColor>, ITableItemColorViewModel
{
	#region ITableItemColorViewModel Members

	public event EventHandler<EventArgs<TableItemRefColorProperties>> ItemChanged;

	public ITableColorViewModel TableColorViewModel
	{
		get;
		set;
	}

	/// <summary>
	/// Color, Brush, ColorInHex and ItemColor are stored separately, and setting one leaves the
	/// others unchanged.
	/// </summary>
	public Color Color
	{
		get;
		set;
	}

	public Brush Brush
	{
		get;
		set;
	}

	public TableColorTypes ColorType
	{
		get;
		set;
	}

	public string ColorInHex
	{
		get;
		set;
	}

	public string Description
	{
		get;
		set;
	}

	/// <summary>
	/// Get-only with no initializer or constructor assignment, so it always reads null;
	/// UsedYarnCarrier and YarnColorYarnCarriers behave the same way.
	/// </summary>
	public string IndicatorIndex
	{
		get;
	}

	public bool IsSubItem
	{
		get;
		set;
	}

	public Color IndicatorColor
	{
		get;
		set;
	}

	public DataColor ItemColor
	{
		get;
		set;
	}

	public ushort MainIndex
	{
		get;
		set;
	}

	public Brush SelectedBrush
	{
		get;
		set;
	}

	public ushort SubIndex
	{
		get;
		set;
	}

	public ITableItemMultiSystemColorViewModel TableItemMultiSystemColorViewModel
	{
		get;
		set;
	}

	public ITableItemPlatingColorViewModel TableItemPlatingColorViewModel
	{
		get;
		set;
	}

	public ITableItemYarnToColorAssignmentViewModel TableItemYarnToColorAssignmentViewModel
	{
		get;
		set;
	}

	public bool HasSubItems
	{
		get;
		set;
	}

	public string UsedYarnCarrier
	{
		get;
	}

	public string YarnColorYarnCarriers
	{
		get;
	}

	#endregion

	/// <summary>
	/// Raises ItemChanged with this item as sender and does nothing when no handler is attached;
	/// derived classes can override it to intercept the event.
	/// </summary>
	protected virtual void OnItemChanged(EventArgs<TableItemRefColorProperties> e)
	{
		ItemChanged?.Invoke(this, e);
	}
}
