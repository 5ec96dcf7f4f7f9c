/*
 * Default KwLayer repository item that adds one nullable KwLayer Value to
 * DefaultStaticRepositoryItemViewModel; it starts as null, and setting it raises no notification.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.StaticRepositories.KwLayer;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultKwLayerItemViewModel : DefaultStaticRepositoryItemViewModel, IKwLayerItemViewModel
{
	#region IKwLayerItemViewModel Members

	public KwLayer? Value
	{
		get;
		set;
	}

	#endregion
}
