using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;

/// <summary>
/// Narrowing look choices, each shown with an icon resource instead of indicator text.
/// </summary>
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

		// The translation keys are edit-label keys, so the texts are shared with the line edit
		// labels.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedFromBelow:
				itemKey = "NarrowLookBelowWidthLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedFromAbove:
				itemKey = "NarrowLookAboveWidthLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedCyclicBelowAlternatingSectionLength:
				itemKey = "NarrowLookUnderlyingAlternatingLineEditLabel";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedCyclicAboveAlternatingSectionLength:
				itemKey = "NarrowLookOverlyingAlternatingLineEditLabel";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
		// Every white icon name is the base name plus "_White", for example "NarrowLookBelow16"
		// gives "NarrowLookBelow16_White", so both resources must exist.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedFromBelow:
				IndicatorIconResource = "NarrowLookBelow16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedFromAbove:
				IndicatorIconResource = "NarrowLookAbove16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			// Both cyclic looks share the "Dummy16" icon, so only their text tells them apart.
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedCyclicBelowAlternatingSectionLength:
				IndicatorIconResource = "Dummy16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
			case Data.PatternData.Shape.ShapeNarrowingLook.NarrowedCyclicAboveAlternatingSectionLength:
				IndicatorIconResource = "Dummy16";
				IndicatorWhiteIconResource = IndicatorIconResource + "_White";
				break;
		}

	}
}
