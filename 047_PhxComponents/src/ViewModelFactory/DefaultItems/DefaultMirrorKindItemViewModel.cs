/*
 * Default mirror-kind repository item that adds one nullable MirrorKind Value to
 * DefaultStaticRepositoryItemViewModel; it starts as null, and setting it raises no notification.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultMirrorKindItemViewModel : DefaultStaticRepositoryItemViewModel, IMirrorKindItemViewModel
{
	#region IMirrorKindItemViewModel Members

	public MirrorKind? Value
	{
		get;
		set;
	}

	#endregion
}
