/*
 * Holds one clamp-row-kind entry for a static repository list, shaped like the clamp-kind item: a
 * clamp-row-kind Value plus a numeric value, its bounds and a decimal-place count.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampRowKind;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultClampRowKindItemViewModel : DefaultStaticRepositoryItemViewModel, IClampRowKindItemViewModel
{
	#region IClampRowKindItemViewModel Members

	public void Cleanup()
	{
	}

	public int DecimalPlaces
	{
		get;
		set;
	}

	public Data.PatternData.Tables.ClampRowKind Value
	{
		get;
		set;
	}

	public double Maximum
	{
		get;
		set;
	}

	public double Minimum
	{
		get;
		set;
	}

	/// <summary>
	/// These setters raise no change notification, so a bound view sees a later write only when it
	/// reads the value again.
	/// </summary>
	public double NumericValue
	{
		get;
		set;
	}

	#endregion
}
