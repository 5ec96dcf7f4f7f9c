/*
 * Wraps a form-marks table item view model for its table, keeping visibility and knitting-element
 * selector state and passing color straight through to the wrapped item. The parent table view
 * model supplies the sibling items, the maximum sort index and the knitting-element selector. When
 * the selector's choice changes, the handler writes either a knitting element or a pattern element
 * into the item, resets the other to default, and closes the selector. ParentViewModel must be
 * set, through the constructor or SetParent, before global status, the selector or the sort-index
 * lookups are used, because each of them dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.Base.Columns;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements.Base;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElements.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.FormMarks {
	public class TableItemFormMarksWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefFormMarks, ITableItemFormMarksViewModel> {

		bool isKnittingElementSelectorOpen;
		bool isVisible = true;

		public TableItemFormMarksWrapperViewModel(TableFormMarksControlViewModel parentViewModel, ITableItemFormMarksViewModel itemViewModel) : base(itemViewModel, true) {
			ParentViewModel = parentViewModel;
		}

		/// <summary>
		/// Leaves ParentViewModel null until SetParent is called.
		/// </summary>
		public TableItemFormMarksWrapperViewModel() {
		}

		public override bool IsInGlobalStatus {
			get => base.IsInGlobalStatus;
			set {
				// The parent is notified only on a real change, and only after the base value is
				// stored.
				if( IsInGlobalStatus != value ) {
					base.IsInGlobalStatus = value;
					ParentViewModel.SetItemToGlobalStatus(this);
				}
			}
		}

		public bool IsVisible {
			get => this.isVisible;
			set {
				if( IsVisible != value ) {
					this.isVisible = value;
					OnAutoPropertyChanged();
				}
			}
		}
		public void SetParent( TableFormMarksControlViewModel tableFormBorderColorControlView ) {
			ParentViewModel = tableFormBorderColorControlView;
		}

		public TableFormMarksControlViewModel ParentViewModel { get; private set; }
		/// <summary>
		/// No local copy is kept; the color is read from and written to the wrapped item, and an
		/// unchanged value is not written back.
		/// </summary>
		public override DataColor ItemColor {
			get => ItemViewModel.ItemColor;
			set {
				if( ItemColor != value ) 
					ItemViewModel.ItemColor = value;
			}
		}

		public bool IsKnittingElementSelectorOpen {
			get => this.isKnittingElementSelectorOpen;
			set {
				if( IsKnittingElementSelectorOpen != value ) {
					this.isKnittingElementSelectorOpen = value;
					OnAutoPropertyChanged();
				}
			}
		}
		/// <summary>
		/// Each read loads the parent's selector with this item's knitting element or, when that is
		/// empty, its pattern element converted to the knitting-element key form, then attaches the
		/// change handler.
		/// </summary>
		public KnittingActionSelectorHelper FillingKeSelectorHelper {
			get {
				KnittingActionSelectorHelper selectorHelper = ParentViewModel.GetKnittingElementSelector();
				UnionKeKeyOrId keKeyOrId = ItemViewModel.KnittingElement;
				bool isPatternElement = false;
				if( keKeyOrId.IsEmpty ) {
					keKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.PatternElement);
					isPatternElement = true;
				}
				selectorHelper.SetKeyOrId(keKeyOrId, isPatternElement, false);
				selectorHelper.SelectedKnittingElementChanged += OnFillingKnittingElementComboBoxChanged;
				return selectorHelper;
			}
		}

		public override ushort SortIndex { get; set; }
		

		/// <summary>
		/// The item-change subscription is made after base initialization; Cleanup removes the same
		/// handler.
		/// </summary>
		internal override void InitItemViewModel() {
			base.InitItemViewModel();
			ItemViewModel.ItemChanged += OnItemChanged;
		}

		public override void Cleanup() {
			base.Cleanup();
			ItemViewModel.ItemChanged -= OnItemChanged;
		}
		protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefFormMarks, ITableItemFormMarksViewModel>> GetInternalItems() => ParentViewModel.InternalItems;
		protected override int GetMaxSortIndex() => ParentViewModel.GetMaxSortIndex();
		void OnItemChanged( object sender, EventArgs<TableItemRefFormMarksProperties> e ) {
			TableItemRefFormMarksProperties item = e.Argument;
		}
		void OnFillingKnittingElementComboBoxChanged( object sender, EventArgs e ) {
			// The cast means this handler expects to be attached only to a
			// KnittingActionSelectorHelper.
			KnittingActionSelectorHelper keSelector = (KnittingActionSelectorHelper)sender;
			UnionKeKeyOrId? selectedKeOrId = keSelector.KeyOrId;
			if( selectedKeOrId is not null ) {
				// A pattern-element selection is converted back to the pattern key form before it
				// is stored.
				if( keSelector.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement ) {
					UnionKeyOrId newKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(selectedKeOrId.Value);
					ItemViewModel.KnittingElement = default;
					ItemViewModel.PatternElement = newKeyOrId;
				}
				else {
					ItemViewModel.KnittingElement = selectedKeOrId.Value;
					ItemViewModel.PatternElement = default;
				}
			}
			// The selector closes even when no key was selected.
			IsKnittingElementSelectorOpen = false;
		}
	}
}
