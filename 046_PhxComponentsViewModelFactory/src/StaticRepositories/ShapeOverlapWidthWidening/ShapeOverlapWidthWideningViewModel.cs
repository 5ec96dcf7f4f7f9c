/*
 * Builds one ShapeOverlapWidthWidening item per enum member, in the order Enum.GetValues gives,
 * and names the repository from the "ShapeOverlapWidthWidening" translation key.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

public class ShapeOverlapWidthWideningViewModel :
	StaticRepository<IShapeOverlapWidthWideningItemViewModel, Data.PatternData.Shape.ShapeOverlapWidthWidening>, IShapeOverlapWidthWideningViewModel
{
	public ShapeOverlapWidthWideningViewModel()
	{
		InternalItems = [];

		// Each member goes through CreateNewItem, so changing the item type needs only that
		// override.
		foreach (Data.PatternData.Shape.ShapeOverlapWidthWidening item in System.Enum.GetValues(typeof(Data.PatternData.Shape.ShapeOverlapWidthWidening)))
		{
			InternalItems.Add(CreateNewItem(item));
		}
	}

	internal sealed override IShapeOverlapWidthWideningItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeOverlapWidthWidening value)
	{
		return new ShapeOverlapWidthWideningItemViewModel(value);
	}

	/// <summary>
	/// This heading key differs from the narrowing repository's, although the item labels match.
	/// </summary>
	protected override void SetBaseInformation()
	{
		DisplayName = Translation["ShapeOverlapWidthWidening"].ToString();
	}
}
