/*
 * Chooses the data template for a table entry shown in a context menu. The item runs through a
 * fixed chain of type checks, some against region-node classes and the rest against view-model
 * interfaces, and the method returns the template property paired with the first type it matches.
 * Each template is a plain settable property, so whoever declares the selector must fill the ones
 * it needs. An unset property makes SelectTemplate return null, just as an unmatched item does.
 * Adding a table kind means a new property plus a new check, placed where no earlier check would
 * catch the item first.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcliRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class ContextMenuItemTableItemTemplateSelector : DataTemplateSelector {
		public DataTemplate CarriageSpeedItemDataTemplate { get; set; }

		public DataTemplate CheckAreaYcOffsetDataDataTemplate { get; set; }

		public DataTemplate CycleItemDataTemplate { get; set; }
		public DataTemplate ColumnCycleItemDataTemplate { get; set; }
 
		public DataTemplate FournisseurIndexItemDataTemplate { get; set; }
 
		public DataTemplate HoldDownItemDataTemplate { get; set; }
	 
		public DataTemplate LocalKnittingElementItemDataTemplate { get; set; }

		public DataTemplate ReclaimingItemDataTemplate { get; set; }
		 
		public DataTemplate RowRangeMarkItemDataTemplate { get; set; }
 
		public DataTemplate RowSintralFunctionCallItemDataTemplate { get; set; }
 
		public DataTemplate SintralPrintItemDataTemplate { get; set; }
 
		public DataTemplate StitchLengthItemDataTemplate { get; set; }

		public DataTemplate StitchLengthSecondItemDataTemplate { get; set; }
 
		public DataTemplate TableItemPresserFootCorrectionViewModelExDataTemplate { get; set; }
 
		public DataTemplate TableItemRackingCorrectionViewModelExDataTemplate { get; set; }
 
		public DataTemplate TakeDownAuxiliaryItemDataTemplate { get; set; }

		public DataTemplate TakeDownMainItemDataTemplate { get; set; }

		public DataTemplate YciItemDataTemplate { get; set; }
 
		public DataTemplate YcliItemDataTemplate { get; set; }

		public DataTemplate YdiItemDataTemplate { get; set; }

		public DataTemplate YpiItemDataTemplate { get; set; }
		public DataTemplate NeedleBedDistanceItemDataTemplate { get; set; }

		/// <summary>
		/// The checks run top to bottom and return on the first hit. If an item satisfied two of
		/// them, for example a region node that also implemented an interface tested later, the
		/// earlier branch decides its template.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if(item is TableItemTakeDownMainViewModelRegionNode) {
				return this.TakeDownMainItemDataTemplate;
			}
			if(item is TableItemTakeDownAuxiliaryViewModelRegionNode) {
				return this.TakeDownAuxiliaryItemDataTemplate;
			}
			if(item is TableItemCarriageSpeedViewModelRegionNode) {
				return this.CarriageSpeedItemDataTemplate;
			}
			if(item is TableItemStitchLengthViewModelRegionNode) {
				return this.StitchLengthItemDataTemplate;
			}
			if(item is TableItemStitchLengthSecondViewModelRegionNode) {
				return this.StitchLengthSecondItemDataTemplate;
			}
			if(item is TableItemCycleViewModelRegionNode) {
				return this.CycleItemDataTemplate;
			}
			if(item is TableItemColumnCycleViewModelRegionNode) {
				return this.ColumnCycleItemDataTemplate;
			}
			// From here on the chain mixes interface checks with class checks; an interface test
			// matches any implementing type, not just one class.
			if(item is ITableItemSintralPrintViewModel) {
				return this.SintralPrintItemDataTemplate;
			}
			if(item is ITableItemRowSintralFunctionCallViewModel) {
				return this.RowSintralFunctionCallItemDataTemplate;
			}
			if(item is TableItemRackingCorrectionViewModelRegionNode) {
				return this.TableItemRackingCorrectionViewModelExDataTemplate;
			}
			if(item is TableItemPresserFootCorrectionViewModelRegionNode) {
				return this.TableItemPresserFootCorrectionViewModelExDataTemplate;
			}
			if(item is ITableItemYciViewModel) {
				return this.YciItemDataTemplate;
			}
			if(item is ITableItemYcliViewModel) {
				return this.YcliItemDataTemplate;
			}
			if(item is ITableItemYdiViewModel) {
				return this.YdiItemDataTemplate;
			}
			if(item is TableItemYpiViewModelRegionNode) {
				return this.YpiItemDataTemplate;
			}
			if(item is TableItemReclaimingViewModelRegionNode) {
				return this.ReclaimingItemDataTemplate;
			}
			// IKnittingActionViewModelBase is tested after the table-specific types, so an item
			// matching both is shown with its table template rather than
			// LocalKnittingElementItemDataTemplate.
			if(item is IKnittingActionViewModelBase) {
				return this.LocalKnittingElementItemDataTemplate;
			}
			if(item is ICheckAreaYcOffsetDataViewModel) {
				return this.CheckAreaYcOffsetDataDataTemplate;
			}
			if(item is ITableItemRowRangeMarkViewModel) {
				return this.RowRangeMarkItemDataTemplate;
			}
			if(item is ITableItemFournisseurIndexViewModel) {
				return this.FournisseurIndexItemDataTemplate;
			}
			if(item is ITableItemNeedleBedDistanceViewModel) {
				return this.NeedleBedDistanceItemDataTemplate;
			}
			// Unmatched items, null included (a null reference fails every is test), get no
			// template here instead of the base selector's choice.
			return null;
		}
	}
}
