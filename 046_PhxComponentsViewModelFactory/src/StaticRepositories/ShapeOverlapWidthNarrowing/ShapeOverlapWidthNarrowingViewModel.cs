/*
 * Builds one item per ShapeOverlapWidthNarrowing member and names the repository from the
 * "ShapeOverlapWidthNarrowing" translation key.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

public class ShapeOverlapWidthNarrowingViewModel :
	StaticRepository<IShapeOverlapWidthNarrowingItemViewModel, Data.PatternData.Shape.ShapeOverlapWidthNarrowing?>, IShapeOverlapWidthNarrowingViewModel
{
	public ShapeOverlapWidthNarrowingViewModel()
	{
		InternalItems = [];

		// The loop variable is the non-nullable enum and is converted implicitly when passed to
		// CreateNewItem, so this loop never adds an item with a null value.
		foreach (Data.PatternData.Shape.ShapeOverlapWidthNarrowing item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeOverlapWidthNarrowing)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	internal sealed override IShapeOverlapWidthNarrowingItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeOverlapWidthNarrowing? value)
	{
		return new ShapeOverlapWidthNarrowingItemViewModel(value);
	}

	/// <summary>
	/// DisplayName uses its own key, not one of the item keys.
	/// </summary>
	protected override void SetBaseInformation()
	{
		DisplayName = Translation["ShapeOverlapWidthNarrowing"].ToString();
	}
}
