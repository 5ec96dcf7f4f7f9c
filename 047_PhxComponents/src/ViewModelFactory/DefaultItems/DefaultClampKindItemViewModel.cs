/*
 * Holds one clamp-kind entry for a static repository list: a clamp-kind Value, a numeric value
 * with its bounds, and a decimal-place count, all stored as plain properties.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ClampKind;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultClampKindItemViewModel : DefaultStaticRepositoryItemViewModel, IClampKindItemViewModel
{
	#region IClampKindItemViewModel Members

	public void Cleanup()
	{
	}

	public int DecimalPlaces
	{
		get;
		set;
	}

	public Data.PatternData.Tables.ClampKind Value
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
	/// Stored exactly as assigned; nothing here keeps it between Minimum and Maximum or rounds it
	/// to DecimalPlaces.
	/// </summary>
	public double NumericValue
	{
		get;
		set;
	}

	#endregion
}
