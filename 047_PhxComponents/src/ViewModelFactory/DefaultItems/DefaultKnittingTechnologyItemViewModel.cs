/*
 * Default knitting-technology repository item that adds one nullable KnittingTechnology Value to
 * DefaultStaticRepositoryItemViewModel; the value is null until it is assigned.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData;
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultKnittingTechnologyItemViewModel : DefaultStaticRepositoryItemViewModel, IKnittingTechnologyItemViewModel
{
	#region IKnittingTechnologyItemViewModel Members

	/// <summary>
	/// Plain auto-property, so assigning it raises no change notification.
	/// </summary>
	public Nullable<KnittingTechnology> Value
	{
		get;
		set;
	}

	#endregion
}
