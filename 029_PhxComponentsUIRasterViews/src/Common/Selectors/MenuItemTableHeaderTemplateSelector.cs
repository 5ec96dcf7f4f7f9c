using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	/// <summary>
	/// Picks the header template from the header item's table kind; anything that is not a header
	/// item gets null.
	/// </summary>
	public class MenuItemTableHeaderTemplateSelector : DataTemplateSelector {
		public DataTemplate CarriageSpeedHeaderDataTemplate { get; set; }

		public DataTemplate CdAreaContextMenuItemHeaderPresserFootCorrectionDataTemplate { get; set; }

		public DataTemplate CycleHeaderDataTemplate { get; set; }
		public DataTemplate ColumnCycleHeaderDataTemplate { get; set; }
 
		public DataTemplate HoldDownHeaderDataTemplate { get; set; }

		public DataTemplate ReclaimingHeaderDataTemplate { get; set; }

		 
		public DataTemplate RowRangeMarkHeaderDataTemplate { get; set; }

		public DataTemplate RowSintralFunctionCallHeaderDataTemplate { get; set; }
 
		public DataTemplate SintralPrintHeaderDataTemplate { get; set; }
 
		public DataTemplate StitchLengthHeaderDataTemplate { get; set; }

		public DataTemplate StitchLengthSecondHeaderDataTemplate { get; set; }
 
		public DataTemplate TakeDownAuxiliaryHeaderDataTemplate { get; set; }

		public DataTemplate TakeDownMainHeaderDataTemplate { get; set; }

		public DataTemplate CdAreaContextMenuItemHeaderRackingCorrectionDataTemplate { get; set; }

		public DataTemplate YciHeaderDataTemplate { get; set; }
 
		public DataTemplate YcliHeaderDataTemplate { get; set; }

		public DataTemplate YdiHeaderDataTemplate { get; set; }

		public DataTemplate YpiHeaderDataTemplate { get; set; }
		public DataTemplate NeedleBedDistanceHeaderDataTemplate { get; set; }

		/// <summary>
		/// Every kind without its own header template returns null. That includes HoldDown, even
		/// though HoldDownHeaderDataTemplate exists.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(!(item is ContextMenuTableHeaderItemViewModel contextMenuTableHeaderItemViewModel)) {
				return null;
			}
			switch(contextMenuTableHeaderItemViewModel.Kind) {
				case TableKind.CarriageSpeed:
					return this.CarriageSpeedHeaderDataTemplate;
				case TableKind.Cycle:
					return this.CycleHeaderDataTemplate;
			    case TableKind.ColumnCycle:
			        return this.ColumnCycleHeaderDataTemplate;
				case TableKind.PresserFootCorrection:
					return this.CdAreaContextMenuItemHeaderPresserFootCorrectionDataTemplate;
				case TableKind.RackingCorrection:
					return this.CdAreaContextMenuItemHeaderRackingCorrectionDataTemplate;
				case TableKind.Reclaiming:
					return this.ReclaimingHeaderDataTemplate;
				case TableKind.StitchLength:
					return this.StitchLengthHeaderDataTemplate;
				case TableKind.StitchLengthSecond:
					return this.StitchLengthSecondHeaderDataTemplate;
				case TableKind.TakeDownAuxiliary:
					return this.TakeDownAuxiliaryHeaderDataTemplate;
				case TableKind.TakeDownMain:
					return this.TakeDownMainHeaderDataTemplate;
				case TableKind.Yci:
					return this.YciHeaderDataTemplate;
				case TableKind.Ycli:
					return YcliHeaderDataTemplate;
				case TableKind.Ydi:
					return this.YdiHeaderDataTemplate;
				case TableKind.Ypi:
					return this.YpiHeaderDataTemplate;
				case TableKind.SintralPrint:
					return this.SintralPrintHeaderDataTemplate;
				case TableKind.RowRangeMark:
					return this.RowRangeMarkHeaderDataTemplate;
				case TableKind.RowSintralFunctionCall:
					return this.RowSintralFunctionCallHeaderDataTemplate;
				case TableKind.NeedleBedDistance:
					return NeedleBedDistanceHeaderDataTemplate;
				// These kinds are listed on purpose so that having no header template is visibly
				// meant; they behave the same as the default branch.
				// other version (no such kinds here): case TableKind.PressureRegulation 
				    // or TableKind.InputOutputInstruction
				    // or TableKind.KnittingElementReference
				    // or TableKind.ColourChangeControl
				    // or TableKind.ProjectRunning
				    // or TableKind.PresserFootTable
				    // or TableKind.FootPliersUsageTable
				    // or TableKind.WaitTable
				    // or TableKind.HoldDown
				    // or TableKind.ClampInteraction
				    case TableKind.FournisseurIndex: // or (the kinds of another version around it)
				    // or TableKind.YarnCarrierOpenInteraction
				    // or TableKind.ProjectLoadingInstruction
				    // or TableKind.ProjectEndMarking
				    // or TableKind.ReclaimInstruction
				    // or TableKind.DelayInstruction
				    // or TableKind.TakeDownMainPosition
				    // or TableKind.TakeDownAuxPosition
				    // or TableKind.PresserFootOpen
				    // or TableKind.StitchLengthDuringOSSR
				    // or TableKind.InsertToMultiYarnCarrierOperation
				    // or TableKind.CA_VarStitchRow_Table
				    // or TableKind.MA_VarStitchRow_Table
				    // or TableKind.TakeDownFourArea_Table
				    // or TableKind.CarriageSpeedAndPositionTable
				    // or TableKind.CA_VarStitchRow_Table_Step5
				    // or TableKind.EndCondition
				    // or TableKind.WeftTensionControl
				    // or TableKind.PresserFootWh
				    // or TableKind.PresserFootWz
				    // or TableKind.PresserFootF 
				    // or TableKind.BarSpeedIndex:
					return null;
				default:
					return null;
			}
		}
	}
}
