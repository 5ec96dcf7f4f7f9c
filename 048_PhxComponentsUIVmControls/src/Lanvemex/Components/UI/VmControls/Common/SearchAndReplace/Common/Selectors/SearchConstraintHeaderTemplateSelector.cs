using System.Windows;
using System.Windows.Controls;

using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Selectors;

/// <summary>
/// Picks the header template for a search or replace category from its DrawingAttribute, so
/// categories of different kinds get their own layout.
/// </summary>
public class SearchConstraintHeaderTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// A template for a carriage speed header item. A carriage speed header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.CarriageSpeed"/>.
	/// </summary>
	public DataTemplate CarriageSpeedDataTemplate { get; set; }

	/// <summary>
	/// A template for a cycle header item. A cycle header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.Cycle"/>.
	/// </summary>
	public DataTemplate CycleDataTemplate { get; set; }

	/// <summary>
	/// A template for a column cycle header item. A column cycle header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.ColumnCycle"/>.
	/// </summary>
	public DataTemplate ColumnCycleDataTemplate { get; set; }

	/// <summary>
	/// A template for a default header item.
	/// </summary>
	public DataTemplate DefaultDataTemplate { get; set; }

	/// <summary>
	/// A template for a RowSintralFunctionCall header item. A RowSintralFunctionCall header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.RowSintralFunctionCall"/>.
	/// </summary>
	public DataTemplate RowSintralFunctionCallDataTemplate { get; set; }

	/// <summary>
	/// A template for a racking correction header item. A racking correction header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.RackingCorrection"/>.
	/// </summary>
	public DataTemplate RackingCorrectionDataTemplate { get; set; }

	/// <summary>
	/// A template for a reclaiming header item. A reclaiming header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.ReclaimingRow"/> or <see cref="DrawingAttributeKind.ReclaimingColumn"/>.
	/// </summary>
	public DataTemplate ReclaimingDataTemplate { get; set; }

	/// <summary>
	/// A template for a sintral print header item. A sintral print header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.SintralPrint"/>.
	/// </summary>
	public DataTemplate SintralPrintDataTemplate { get; set; }

	/// <summary>
	/// A template for a stitch length header item. A stitch length header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.StitchLength"/> or <see cref="DrawingAttributeKind.StitchLengthStrikebar"/>.
	/// </summary>
	public DataTemplate StitchLengthDataTemplate { get; set; }

	/// <summary>
	/// A template for a stitch length second header item. A stitch length second header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.StitchLengthSecond"/> or <see cref="DrawingAttributeKind.StitchLengthSecondStrikebar"/>.
	/// </summary>
	public DataTemplate StitchLengthSecondDataTemplate { get; set; }

	/// <summary>
	/// A template for a takedown auxiliary header item. A takedown auxiliary header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.TakeDownAuxiliary"/>.
	/// </summary>
	public DataTemplate TakeDownAuxiliaryDataTemplate { get; set; }

	/// <summary>
	/// A template for a takedown main header item. A takedown main header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.TakeDownMain"/>.
	/// </summary>
	public DataTemplate TakeDownMainDataTemplate { get; set; }

	/// <summary>
	/// A template for a presser foot correction header item. A presser foot correction header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.PresserFootCorrection"/>.
	/// </summary>
	public DataTemplate PresserFootCorrectionDataTemplate { get; set; }

	/// <summary>
	/// A template for a hold down header item.
	/// </summary>
	public DataTemplate HoldDownDataTemplate { get; set; }

	/// <summary>
	/// A template for a YCI header item. A YCI header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.Yci"/>.
	/// </summary>
	public DataTemplate YciDataTemplate { get; set; }

	/// <summary>
	/// A template for a YDI header item. A YDI header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.Ydi"/>.
	/// </summary>
	public DataTemplate YdiDataTemplate { get; set; }

	/// <summary>
	/// A template for a YPI header item. A YPI header item is a drawing attribute with a drawing attribute equal to <see cref="DrawingAttributeKind.Ypi"/>.
	/// </summary>
	public DataTemplate YpiDataTemplate { get; set; }

	/// <summary>
	/// Only SearchOrReplaceCategoryViewModel items are switched on; anything else, null included,
	/// goes to the base selector.
	/// </summary>
	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		if (item is SearchOrReplaceCategoryViewModel searchOrReplaceCategory)
		{
			switch (searchOrReplaceCategory.DrawingAttribute)
			{
				case DrawingAttributeKind.CarriageSpeed:

					return CarriageSpeedDataTemplate;

				case DrawingAttributeKind.Cycle:

					return CycleDataTemplate;

				case DrawingAttributeKind.ColumnCycle:

					return ColumnCycleDataTemplate;

				case DrawingAttributeKind.RackingCorrection:

					return RackingCorrectionDataTemplate;

				// Row and column reclaiming share one header template.
				// other version: case DrawingAttributeKind.ReclaimingRow:
				// other version: case DrawingAttributeKind.ReclaimingColumn:

				// 	return ReclaimingDataTemplate;

				// other version: case DrawingAttributeKind.RowSintralFunctionCall:

				// 	return RowSintralFunctionCallDataTemplate;

				case DrawingAttributeKind.SintralPrint:

					return SintralPrintDataTemplate;

				// The plain and strikebar variants of stitch length share one header template.
				// other version: case DrawingAttributeKind.StitchLength:
				// other version: case DrawingAttributeKind.StitchLengthStrikebar:

				// 	return StitchLengthDataTemplate;

				// The plain and strikebar variants of the second stitch length share one header
				// template.
				// other version: case DrawingAttributeKind.StitchLengthSecond:
				// other version: case DrawingAttributeKind.StitchLengthSecondStrikebar:

				// 	return StitchLengthSecondDataTemplate;

				case DrawingAttributeKind.TakeDownAuxiliary:

					return TakeDownAuxiliaryDataTemplate;

				case DrawingAttributeKind.TakeDownMain:

					return TakeDownMainDataTemplate;

				case DrawingAttributeKind.PresserFootCorrection:

					return PresserFootCorrectionDataTemplate;

				case DrawingAttributeKind.Yci:

					return YciDataTemplate;

				case DrawingAttributeKind.Ydi:

					return YdiDataTemplate;

				case DrawingAttributeKind.Ypi:

					return YpiDataTemplate;

				// Every other attribute kind, including any kind added to the enum later, gets
				// DefaultDataTemplate. A new kind needs its own case here to get a specific
				// header. HoldDownDataTemplate has no case, so hold down categories land here too.
				default:

					return DefaultDataTemplate;
			}
		}
		else
		{
			return base.SelectTemplate(item, container);
		}
	}
}
