/*
 * Default raster-image control-data-kind repository item: a nullable kind Value, its control data
 * group held both as an enum and as a view model, and a selectability flag, all stored as plain
 * properties.
 */
using Phx.Components.Native;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ControlDataGroup;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultRasterImageControlDataKindItemViewModel : DefaultStaticRepositoryItemViewModel, IRasterImageControlDataKindItemViewModel
{
	#region IRasterImageControlDataKindItemViewModel Members

	public RasterImageControlDataKind? Value
	{
		get;
		set;
	}

	/// <summary>
	/// Kept separate from ControlDataGroupKindItemViewModel, so setting one does not update the
	/// other.
	/// </summary>
	public ControlDataGroupKind ControlDataGroupKind
	{
		get;
		set;
	}

	public bool IsSelectable
	{
		get;
		set;
	}

	public IControlDataGroupKindItemViewModel ControlDataGroupKindItemViewModel
	{
		get;
		set;
	}

	#endregion
}
