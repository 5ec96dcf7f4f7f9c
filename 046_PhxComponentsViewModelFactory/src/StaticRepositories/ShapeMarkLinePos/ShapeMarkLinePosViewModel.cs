/*
 * Builds the selectable list of ShapeMarkLinePos items, one item view model per enum member, in
 * the ascending value order Enum.GetValues returns.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;

public class ShapeMarkLinePosViewModel : StaticRepository<IShapeMarkLinePosItemViewModel, Data.PatternData.Shape.ShapeMarkLinePos>, IShapeMarkLinePosViewModel
{
	public ShapeMarkLinePosViewModel()
	{
		InternalItems = [];

		foreach (Data.PatternData.Shape.ShapeMarkLinePos item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeMarkLinePos)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	/// <summary>
	/// Each call makes a fresh item for the given value.
	/// </summary>
	internal sealed override IShapeMarkLinePosItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeMarkLinePos value)
	{
		return new ShapeMarkLinePosItemViewModel(value);
	}

	/// <summary>
	/// Sets no DisplayName, unlike the repositories here that translate a heading.
	/// </summary>
	protected override void SetBaseInformation()
	{
	}
}
