/*
 * Wraps one ShapeOverlapWidthWidening value as an item with a translated cover label and an aqua
 * text indicator. It follows the narrowing items but covers only Automatic, One and Two. Value is
 * assigned before the setters because both switch on it.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

public class ShapeOverlapWidthWideningItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeOverlapWidthWidening>
	, IShapeOverlapWidthWideningItemViewModel
{
	public ShapeOverlapWidthWideningItemViewModel(Data.PatternData.Shape.ShapeOverlapWidthWidening shapeOverlapWidthWidening)
	{
		Value = shapeOverlapWidthWidening;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;

		// These are the same keys the narrowing items use, so both lists show identical labels for
		// matching members.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.Automatic:
				itemKey = "CoverAutomatic";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.One:
				itemKey = "CoverOne";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.Two:
				itemKey = "CoverTwo";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
		IndicatorColor = System.Windows.Media.Colors.Aqua;

		// Automatic shows "A", and One and Two show their digits.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.Automatic:
				IndicatorText = "A";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.One:
				IndicatorText = "1";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthWidening.Two:
				IndicatorText = "2";
				break;
		}
	}
}
