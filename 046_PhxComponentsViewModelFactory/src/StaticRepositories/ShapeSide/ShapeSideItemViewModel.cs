/*
 * Wraps one ShapeSide value as an item with a translated display text and a separate translated
 * tooltip. Value is stored before the setters run, since the key switch reads it.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeSide;

public class ShapeSideItemViewModel : StaticRepositoryItem<Data.PatternData.Shape.ShapeSide>
	, IShapeSideItemViewModel
{
	public ShapeSideItemViewModel(Data.PatternData.Shape.ShapeSide shapeSide)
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
			// Assigning equal text raises no change notification.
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

		// The tooltip has its own key, unlike the label's; for example, Right uses
		// "ShapeMarksTable_ComboBoxItem_AlignmentRight" and
		// "ShapeMarksTable_Tooltip_AlignmentRight".
		switch (Value)
		{
			case Data.PatternData.Shape.ShapeSide.Left:
				itemKey = "ShapeMarksTable_ComboBoxItem_AlignmentLeft";
				itemToolTipKey = "ShapeMarksTable_Tooltip_AlignmentLeft";
				break;
			case Data.PatternData.Shape.ShapeSide.Right:
				itemKey = "ShapeMarksTable_ComboBoxItem_AlignmentRight";
				itemToolTipKey = "ShapeMarksTable_Tooltip_AlignmentRight";
				break;
		}

		DisplayText = Translation[itemKey].ToString();
		ToolTipText = Translation[itemToolTipKey].ToString();
	}

	protected sealed override void SetFixedProperties()
	{
	}

	#region private member
	/// <summary>
	/// This is the backing store for ToolTipText. It is declared non-null and is filled by the
	/// constructor's call to SetLanguageDependentProperties.
	/// </summary>
	private string toolTipText = default!;
	#endregion
}
