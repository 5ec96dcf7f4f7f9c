/*
 * Wraps one ShapeNarrowingLook value as an item with a translated label and a pair of indicator
 * icon resource names. Value is set first because both setters switch on it. Neither setter reads
 * what the other writes, so their order here does not matter.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

public class ShapeNarrowingLookItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeNarrowingLook>
	, IShapeNarrowingLookItemViewModel
{
	public ShapeNarrowingLookItemViewModel(Data.PatternData.Shape.ShapeNarrowingLook shapeElementType)
	{
		Value = shapeElementType;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;

		// Underlying and Overlying use keys that name below and above, while the two alternating
		// looks use keys named after the member.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeNarrowingLook.Underlying:
				itemKey = "NarrowLookBelowWidthLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.Overlying:
				itemKey = "NarrowLookAboveWidthLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.UnderlyingAlternating:
				itemKey = "NarrowLookUnderlyingAlternatingLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.OverlyingAlternating:
				itemKey = "NarrowLookOverlyingAlternatingLineEditLabel";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
		// In each case the white icon name is the plain name plus "_White"; for example, Overlying
		// gives "NarrowLookAbove16" and "NarrowLookAbove16_White". Both alternating looks share
		// "Dummy16".
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeNarrowingLook.Underlying:
				IndicatorIconResource = "NarrowLookBelow16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.Overlying:
				IndicatorIconResource = "NarrowLookAbove16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.UnderlyingAlternating:
				IndicatorIconResource = "Dummy16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.OverlyingAlternating:
				IndicatorIconResource = "Dummy16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
		}

	}
}
