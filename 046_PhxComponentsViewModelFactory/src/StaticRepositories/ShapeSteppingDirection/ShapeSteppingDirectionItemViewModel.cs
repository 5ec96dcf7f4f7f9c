/*
 * Wraps one ShapeSteppingDirection value as an item with a translated label and a coral indicator
 * whose text shows the direction. Value is set first because both setters switch on it.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSteppingDirection;

public class ShapeSteppingDirectionItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeSteppingDirection>
	, IShapeSteppingDirectionItemViewModel
{
	public ShapeSteppingDirectionItemViewModel(Data.PatternData.Shape.ShapeSteppingDirection shapeSteppingDirection)
	{
		Value = shapeSteppingDirection;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;

		// Each key is "ShapeSteppingDirection_" plus the member name; for example, ToLeft looks up
		// "ShapeSteppingDirection_ToLeft".
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeSteppingDirection.Automatic:
				itemKey = "ShapeSteppingDirection_Automatic";
				break;
			case Data.PatternData.Shape.ShapeSteppingDirection.ToLeft:
				itemKey = "ShapeSteppingDirection_ToLeft";
				break;
			case Data.PatternData.Shape.ShapeSteppingDirection.ToRight:
				itemKey = "ShapeSteppingDirection_ToRight";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
		IndicatorColor = System.Windows.Media.Colors.Coral;

		// Automatic shows both arrows "<>", ToLeft shows "<" and ToRight shows ">". Any other
		// value leaves the text unset, but the indicator is still coral.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeSteppingDirection.Automatic:
				IndicatorText = "<>";
				break;
			case Data.PatternData.Shape.ShapeSteppingDirection.ToLeft:
				IndicatorText = "<";
				break;
			case Data.PatternData.Shape.ShapeSteppingDirection.ToRight:
				IndicatorText = ">";
				break;
		}
	}
}
