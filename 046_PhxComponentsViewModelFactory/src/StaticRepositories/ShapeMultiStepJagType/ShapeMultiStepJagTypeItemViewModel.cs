/*
 * Wraps one ShapeMultiStepJagType value as an item whose display text is a translated combo box
 * label, with no indicator or tooltip. The constructor assigns Value before calling the setters,
 * since the key switch reads it.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMultiStepJagType;

public class ShapeMultiStepJagTypeItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeMultiStepJagType>,
	IShapeMultiStepJagTypeItemViewModel
{
	public ShapeMultiStepJagTypeItemViewModel(Data.PatternData.Shape.ShapeMultiStepJagType shapeMultiStepJagType)
	{
		Value = shapeMultiStepJagType;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;

		// Each of the four listed members picks its own key; for example, Pleat looks up
		// "ShapeMultiStepJagType_ComboBoxItem_Pleat". Any other value keeps the empty key.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeMultiStepJagType.Default:
				itemKey = "ShapeMultiStepJagType_ComboBoxItem_Default";
				break;
			case Data.PatternData.Shape.ShapeMultiStepJagType.Trapeze:
				itemKey = "ShapeMultiStepJagType_ComboBoxItem_Trapeze";
				break;
			case Data.PatternData.Shape.ShapeMultiStepJagType.SawTeeth:
				itemKey = "ShapeMultiStepJagType_ComboBoxItem_SawTeeth";
				break;
			case Data.PatternData.Shape.ShapeMultiStepJagType.Pleat:
				itemKey = "ShapeMultiStepJagType_ComboBoxItem_Pleat";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
	}
}
