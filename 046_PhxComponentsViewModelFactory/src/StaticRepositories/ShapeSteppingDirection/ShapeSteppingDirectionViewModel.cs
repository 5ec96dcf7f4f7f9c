/*
 * Builds one ShapeSteppingDirection item per enum member, in the order Enum.GetValues returns, and
 * names the repository from the "ShapeSteppingDirection" translation key.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;

public class ShapeSteppingDirectionViewModel : StaticRepository<IShapeSteppingDirectionItemViewModel, Data.PatternData.Shape.ShapeSteppingDirection>, IShapeSteppingDirectionViewModel
{
	public ShapeSteppingDirectionViewModel()
	{
		InternalItems = [];

		// List order follows the ascending underlying values, not the order of the cases in the
		// item's switch.
		foreach (Data.PatternData.Shape.ShapeSteppingDirection item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeSteppingDirection)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	internal sealed override IShapeSteppingDirectionItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeSteppingDirection value)
	{
		return new ShapeSteppingDirectionItemViewModel(value);
	}

	/// <summary>
	/// The heading is read from Translation each time this runs.
	/// </summary>
	protected override void SetBaseInformation()
	{
		DisplayName = Translation["ShapeSteppingDirection"].ToString();
	}
}
