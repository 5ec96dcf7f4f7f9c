/*
 * Wraps one optional ShapeOverlapWidthNarrowing value as an item with a translated cover label and
 * an aqua indicator that carries a short text. Value is stored before both setters run, since each
 * switches on it. Because the type parameter is nullable, a null value matches no case: it keeps
 * the empty translation key and leaves IndicatorText unset, while the colour is still set.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

public class ShapeOverlapWidthNarrowingItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeOverlapWidthNarrowing?>
	, IShapeOverlapWidthNarrowingItemViewModel
{
	public ShapeOverlapWidthNarrowingItemViewModel(Data.PatternData.Shape.ShapeOverlapWidthNarrowing? shapeElementType)
	{
		Value = shapeElementType;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	protected sealed override void SetFixedProperties()
	{
		// The colour is set outside the switch, so every item gets aqua whatever its value.
		IndicatorColor = System.Windows.Media.Colors.Aqua;

		// Automatic shows "A", and One to Six show their digit; for example, Four shows "4".
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Automatic:
				IndicatorText = "A";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.One:
				IndicatorText = "1";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Two:
				IndicatorText = "2";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Three:
				IndicatorText = "3";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Four:
				IndicatorText = "4";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Five:
				IndicatorText = "5";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Six:
				IndicatorText = "6";
				break;
		}
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;

		// Each key is the member name with a "Cover" prefix; for example, Three looks up
		// "CoverThree".
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Automatic:
				itemKey = "CoverAutomatic";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.One:
				itemKey = "CoverOne";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Two:
				itemKey = "CoverTwo";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Three:
				itemKey = "CoverThree";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Four:
				itemKey = "CoverFour";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Five:
				itemKey = "CoverFive";
				break;
			case Data.PatternData.Shape.ShapeOverlapWidthNarrowing.Six:
				itemKey = "CoverSix";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}
}
