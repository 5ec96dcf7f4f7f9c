/*
 * Chooses the template for one context-menu item in two stages. First, plain menu-item view models
 * are matched by type in a fixed order, and the first match wins. Next, a repository item that is
 * not a table kind is routed by its ControlDataKind. Some kinds read an instruction from the
 * repository view model and switch to the selectable-value or number-control template, one kind
 * gets no template, and every other kind, or a null kind, gets
 * MenuItemRepositoryItemDefaultDataTemplate. Items that match none of this, table-kind repository
 * items included, return null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Comb;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainOpen;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferMultiSystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YcPreset;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	public class MenuItemSpecificControlDataTemplateSelector : DataTemplateSelector {
		public DataTemplate MenuItemCaMaDataTemplate { get; set; }

		public DataTemplate MenuItemCheckAreaYcOffsetDataTemplate { get; set; }

		public DataTemplate MenuItemDrawingAttributeCdOptionsDataTemplate { get; set; }

	 
		public DataTemplate MenuItemMultiSystemDataTemplate { get; set; }
 
		public DataTemplate MenuItemOpenTableInteractionDataTemplate { get; set; }

		public DataTemplate MenuItemPresserFootEDataTemplate { get; set; }

		public DataTemplate MenuItemPresserFootWDataTemplate { get; set; }
 
		public DataTemplate MenuItemRackingRearValueItemDataTemplate { get; set; }

		public DataTemplate MenuItemRepositoryItemDefaultDataTemplate { get; set; }
 
		public DataTemplate MenuItemSelectableRackingValueDataTemplate { get; set; }
 
		public DataTemplate MenuItemStandardDataTemplate { get; set; }

		public DataTemplate MenuItemTakeDownMainW0DataTemplate { get; set; }

		public DataTemplate MenuItemWithNumberControlDataTemplate { get; set; }

		public DataTemplate MenuItemWithSelectableValueDataTemplate { get; set; }

		public DataTemplate MenuItemWithSimpleOptionDataTemplate { get; set; }
		public DataTemplate MenuItemFournisseurAdditionalCALDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			// A null item gets no template; the type chain below would reach the same result, so
			// this check only shortcuts it.
			if(item == null) {
				return null;
			}
			if(item is ContextMenuOpenTableInteractionViewModel) {
				return this.MenuItemOpenTableInteractionDataTemplate;
			}
			// Order matters: ContextMenuItemStandardViewModel is tested before the racking, option
			// and repository types, so an item that also matched a later type would get the
			// standard template.
			if(item is ContextMenuItemStandardViewModel) {
				return this.MenuItemStandardDataTemplate;
			}
			if(item is ContextMenuRackingItemSelectionViewModel) {
				return this.MenuItemSelectableRackingValueDataTemplate;
			}
		 
			if(item is ContextMenuMultiSystemItemViewModel) {
				return this.MenuItemMultiSystemDataTemplate;
			}

			if(item is DrawingAttributeCdOptionsViewModel) {
				return MenuItemDrawingAttributeCdOptionsDataTemplate;
			}
			if(item is ContextMenuSimpleOptionViewModel) {
				return this.MenuItemWithSimpleOptionDataTemplate;
			}
			if(item is ContextMenuRackingItemViewModel) {
				return this.MenuItemRackingRearValueItemDataTemplate;
			}
			// Table-kind repository items skip this block and get null at the bottom of the
			// method.
			if(item is ContextMenuRepositoryItemViewModel contextMenuRepositoryItemViewModel && !contextMenuRepositoryItemViewModel.IsTableKind) {
				ControlDataKind? controlDataKind = contextMenuRepositoryItemViewModel.ControlDataKind;
				// A repository item with no ControlDataKind skips the switch and gets the default
				// repository template.
				if(controlDataKind != null) {
					// GetValueOrDefault only unwraps the nullable here, because the null case has
					// already been handled just above.
					ControlDataKind valueOrDefault = controlDataKind.GetValueOrDefault();
					switch(valueOrDefault) {
						// case ControlDataKind.TakeDownMainW0: (other version)
							// return this.MenuItemTakeDownMainW0DataTemplate;
						// case ControlDataKind.TensionArmSpeed: (other version)
							// return MenuItemWithSelectableValueDataTemplate;
						case ControlDataKind.TakeDownMainOpen:
							if(false /* ((IControlDataItemTakeDownMainOpenViewModel)contextMenuRepositoryItemViewModel.Repository).TakeDownMainOpenInstruction == IControlDataEnums.TakeDownMainOpen.OpenWithValue (other version) */) {
								return MenuItemWithSelectableValueDataTemplate;
							}
							break;
						case ControlDataKind.Comb:
							if(false /* ((IControlDataItemCombViewModel)contextMenuRepositoryItemViewModel.Repository).CombInstruction == CombInstruction.Position (other version) */) {
								return MenuItemWithSelectableValueDataTemplate;
							}
							break;
						case ControlDataKind.TransferSurrounding:
							// The cast assumes a TransferSurrounding repository implements
							// IControlDataItemTransferSurroundingViewModel. Any instruction other
							// than Off selects the value template, while Off breaks to the default
							// repository template.
							if(((IControlDataItemTransferSurroundingViewModel)contextMenuRepositoryItemViewModel.Repository).TransferSurroundingInstruction != TransferSurrounding.Off) {
								return MenuItemWithSelectableValueDataTemplate;
							}
							break;
						case ControlDataKind.TransferMultiSystem:
							if(!(false /* ((IControlDataItemTransferMultiSystemViewModel)contextMenuRepositoryItemViewModel.Repository).TransferMultiSystemInstruction == IControlDataEnums.TransferMultiSystem.BeginOfTransferProcess (other version) */)) {
								// TransferMultiSystem items return null here, so they get no
								// template instead of the default repository one.
								return null;
							}
							break;
						case ControlDataKind.YcPreset: {
							// As with TransferSurrounding, the Repository must implement
							// IControlDataItemYcPresetViewModel or the cast throws
							// InvalidCastException.
							IControlDataItemYcPresetViewModel controlDataItemYcPresetViewModel = (IControlDataItemYcPresetViewModel)contextMenuRepositoryItemViewModel.Repository;
							if(true /* controlDataItemYcPresetViewModel.ClampInstruction != ClampInstruction.Clamp1Body (other version) */ && true /* controlDataItemYcPresetViewModel.ClampInstruction != ClampInstruction.Clamp2Body (other version) */ && true /* controlDataItemYcPresetViewModel.ClampOpenInstruction != ClampInstruction.OpenWithClosingMovement (other version) */ && true /* controlDataItemYcPresetViewModel.YcBorderPos != IControlDataEnums.YCBorderPos.Unknown (other version) */) {
								// Breaking leads to the default repository template; only when the
								// condition fails does the item get
								// MenuItemWithNumberControlDataTemplate.
								break;
							}
							return MenuItemWithNumberControlDataTemplate;
						}
						// case ControlDataKind.CheckAreaYcOffsetData: (other version)
							// return MenuItemCheckAreaYcOffsetDataTemplate;
						// case ControlDataKind.TakeDownCA: (other version)
						// case ControlDataKind.TakeDownMA: (other version)
							// // This kind is matched only when the repository is a knitting action;
							// // other repositories get the default template.
							// if(!(contextMenuRepositoryItemViewModel.Repository is IKnittingActionViewModelBase)) {
								// break;
							// }
							// return MenuItemCaMaDataTemplate;
						// case ControlDataKind.Wait: (other version)
							// return MenuItemWithNumberControlDataTemplate;
						// case ControlDataKind.PresserFootNoKnittingPositionEinzel: (other version)
							// return MenuItemPresserFootEDataTemplate;
						// case ControlDataKind.PresserFootNoKnittingPositionWaterfall: (other version)
							// return MenuItemPresserFootWDataTemplate;
						// case ControlDataKind.FournisseurAdditionalCAL: (other version)
							// return MenuItemFournisseurAdditionalCALDataTemplate;
					}
				}
				// This line is reached by a null kind, a kind without a case, or any case that
				// ends in break.
				return MenuItemRepositoryItemDefaultDataTemplate;
			}
			// Types not tested above, and table-kind repository items, receive no template.
			return null;
		}
	}
}
