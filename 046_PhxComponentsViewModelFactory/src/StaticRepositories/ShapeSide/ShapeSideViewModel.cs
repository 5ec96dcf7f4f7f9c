/*
 * Builds one ShapeSide item per enum member, in ascending value order, through CreateNewItem.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;

public class ShapeSideViewModel : StaticRepository<IShapeSideItemViewModel, Data.PatternData.Shape.ShapeSide>, IShapeSideViewModel
{
	public ShapeSideViewModel()
	{
		InternalItems = [];

		foreach (Data.PatternData.Shape.ShapeSide item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeSide)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	/// <summary>
	/// Each call makes a fresh item, so no item instance is shared between repositories.
	/// </summary>
	internal sealed override IShapeSideItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeSide value)
	{
		return new ShapeSideItemViewModel(value);
	}

	/// <summary>
	/// Sets no DisplayName, so this class gives the repository no translated heading.
	/// </summary>
	protected override void SetBaseInformation()
	{
	}
}
