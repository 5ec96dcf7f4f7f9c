/*
 * Builds one ShapeNarrowingLook item per enum member, in ascending value order, and gives the
 * repository a translated DisplayName.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

public class ShapeNarrowingLookViewModel :
	StaticRepository<IShapeNarrowingLookItemViewModel, Data.PatternData.Shape.ShapeNarrowingLook>, IShapeNarrowingLookViewModel
{
	public ShapeNarrowingLookViewModel()
	{
		// A new list is assigned before the loop so that Add has a target.
		InternalItems = [];

		foreach (Data.PatternData.Shape.ShapeNarrowingLook item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeNarrowingLook)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	internal sealed override IShapeNarrowingLookItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeNarrowingLook value)
	{
		return new ShapeNarrowingLookItemViewModel(value);
	}

	/// <summary>
	/// The heading comes from the "ShapeNarrowingLook" translation key, which is separate from the
	/// per-item keys.
	/// </summary>
	protected override void SetBaseInformation()
	{
		DisplayName = Translation["ShapeNarrowingLook"].ToString();
	}
}
