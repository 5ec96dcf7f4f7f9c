/*
 * Wraps one ShapeMarkLinePos value as a list item whose display text and tooltip come from the
 * Translation lookup. The constructor stores the value first and then fills the texts, because the
 * key switch reads Value.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeMarkLinePos;

public class ShapeMarkLinePosItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeMarkLinePos>
	, IShapeMarkLinePosItemViewModel
{
	public ShapeMarkLinePosItemViewModel(Data.PatternData.Shape.ShapeMarkLinePos shapeSide)
	{
		Value = shapeSide;

		SetLanguageDependentProperties();
		SetFixedProperties();
	}

	public string ToolTipText
	{
		get => toolTipText;
		set
		{
			// Assigning the current text again raises no change notification.
			if (ToolTipText != value)
			{
				toolTipText = value;
				OnAutoPropertyChanged();
			}
		}
	}

	protected sealed override void SetLanguageDependentProperties()
	{
		var itemKey = string.Empty;
		var itemToolTipKey = string.Empty;

		// Both members map each key to the same string, so the display text and the tooltip are
		// equal; AtEndPosition gives "EndOnly_ReferenceItem" for both.
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeMarkLinePos.AtStartPosition:
				itemKey = "StartOnly_ReferenceItem";
				itemToolTipKey = "StartOnly_ReferenceItem";
				break;
			case Data.PatternData.Shape.ShapeMarkLinePos.AtEndPosition:
				itemKey = "EndOnly_ReferenceItem";
				itemToolTipKey = "EndOnly_ReferenceItem";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
		ToolTipText = Translation[itemToolTipKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
	}

	#region private member
	private string toolTipText = default!;
	#endregion
}
