/*
 * Default shape-narrowing-look repository item that adds one ShapeNarrowingLook Value to
 * DefaultStaticRepositoryItemViewModel; unlike the nullable items, it starts at the type's default
 * value.
 */
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

namespace Phx.Components.ViewModelFactory.DefaultItems;

public class DefaultShapeNarrowingLookItemViewModel : DefaultStaticRepositoryItemViewModel, IShapeNarrowingLookItemViewModel
{
	#region IShapeNarrowingLookItemViewModel Members

	public ShapeNarrowingLook Value
	{
		get;
		set;
	}

	#endregion
}
