/*
 * Default direction-type repository item that adds one nullable DirectionType Value to
 * DefaultStaticRepositoryItemViewModel; the value stays null until a caller sets it.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using System;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultDirectionTypeItemViewModel : DefaultStaticRepositoryItemViewModel, IDirectionTypeItemViewModel
{
	#region IDirectionTypeItemViewModel Members

	public Nullable<Data.PatternData.Tables.DirectionType> Value
	{
		get;
		set;
	}

	#endregion
}
