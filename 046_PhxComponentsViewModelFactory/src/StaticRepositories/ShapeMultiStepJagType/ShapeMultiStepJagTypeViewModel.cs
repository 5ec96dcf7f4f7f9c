/*
 * Fills the repository with one ShapeMultiStepJagType item per enum member. Each item comes from
 * CreateNewItem, in the order Enum.GetValues yields, which is ascending by underlying value.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;

public class ShapeMultiStepJagTypeViewModel :
	StaticRepository<IShapeMultiStepJagTypeItemViewModel, Data.PatternData.Shape.ShapeMultiStepJagType>, IShapeMultiStepJagTypeViewModel
{
	public ShapeMultiStepJagTypeViewModel()
	{
		InternalItems = [];

		foreach (Data.PatternData.Shape.ShapeMultiStepJagType item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeMultiStepJagType)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	internal sealed override IShapeMultiStepJagTypeItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeMultiStepJagType value)
	{
		return new ShapeMultiStepJagTypeItemViewModel(value);
	}

	/// <summary>
	/// This class leaves DisplayName unset, while other repositories here translate a heading into
	/// it.
	/// </summary>
	protected override void SetBaseInformation()
	{
	}
}
