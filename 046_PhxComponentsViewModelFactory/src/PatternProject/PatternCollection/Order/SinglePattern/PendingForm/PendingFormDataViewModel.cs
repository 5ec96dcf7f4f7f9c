/*
 * Wraps one pending form of a single pattern for binding. Most properties forward straight to the
 * underlying pending-form data, and its Location change is raised again as notifications for the
 * anchor indexes and bottom-left position. The constructor also builds three lists of the knitting
 * elements, module arrangements and color arrangements that the rastered form uses, each exposed
 * read-only. It subscribes to the form's usage events so that each list is re-synced when that
 * usage changes, and every sync that adds or removes an item tells the parent single-pattern view
 * model to update its own list. The remove command drops every pending form that shares this one's
 * shape key inside one transaction, and Cleanup must be called to detach the data and usage
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm
{
	/// <summary>
	/// PendingFormData ViewModel
	/// </summary>
	public class PendingFormDataViewModel : RepositoryBindingBase, IPendingFormDataViewModel
	{
		/// <summary>
		/// Holds the form whose usage events the constructor subscribed to, so Cleanup unsubscribes
		/// from that same instance even if RasteredForm later returns something else; it stays null
		/// when no form existed at construction.
		/// </summary>
		private IPatternElementData attachedForm;

		/// <summary>
		/// Initializes a new instance of the <see cref="PendingFormDataViewModel"/> class.
		/// </summary>
		/// <param name="parentViewModel">The SinglePattern View Model</param>
		/// <param name="pendingFormData">The PendingForm Model</param>
		public PendingFormDataViewModel(SinglePatternDataViewModel parentViewModel, IPendingFormData pendingFormData)
		{
			ParentViewModel = parentViewModel;
			PendingFormData = pendingFormData;
			// Cleanup removes this handler again; without that call the data's event keeps a
			// reference to this instance.
			PendingFormData.Changed += OnItemChanged;
			// Walks up the parent chain to reach the pattern project's shape collection;
			// ParentViewModel must already be set, since SinglePatternDataViewModel reads it.
			IShapeCollectionViewModel shapeCollectionViewModel = this.SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel;
			SingleShapeDataViewModel = shapeCollectionViewModel.GetSingleShapeViewModel(pendingFormData.SingleShape);
			this.RemovePendingFormCommand = new ActionRibbonCommand(this.OnRemovePendingFormCommandExecute)
			{
				LabelTranslationKey = "ShapeListControl_RemoveFromDesignState"
			};
			// Each mutable list is created before its read-only wrapper, which mirrors the list it
			// is given; bindings read the wrappers while the Update methods edit the Items lists.
			UsedKnittingElementItems = new AsyncObservableCollection<IModuleLocalViewModel>();
			UsedKnittingElementCollection = new ReadOnlyObservableCollection<IModuleLocalViewModel>(UsedKnittingElementItems);
			UsedModuleArrangementItems = new AsyncObservableCollection<IModuleArrangementLocalViewModel>();
			UsedModuleArrangementCollection = new ReadOnlyObservableCollection<IModuleArrangementLocalViewModel>(UsedModuleArrangementItems);
			UsedColorArrangementItems = new AsyncObservableCollection<IColorArrangementLocalViewModel>();
			UsedColorArrangementCollection = new ReadOnlyObservableCollection<IColorArrangementLocalViewModel>(UsedColorArrangementItems);
			// Fills the three lists from the current form, leaving each empty when there is no
			// rastered form; a fill that adds items already makes the parent refresh during
			// construction.
			this.UpdateUsedKnittingElements();
			this.UpdateUsedModuleArrangements();
			this.UpdateUsedColorArrangements();

			// Usage changes of the initial form refresh the lists; Cleanup detaches the handlers.
			if (RasteredForm != null)
			{
				this.attachedForm = RasteredForm;
				this.attachedForm.UsedInformation.ModuleChanged += OnUsedInformationModuleChanged;
				this.attachedForm.UsedInformation.ModuleArrangementChanged += OnUsedInformationModuleArrangementChanged;
				this.attachedForm.UsedInformation.ColorArrangementChanged += OnUsedInformationColorArrangementChanged;
			}
		}

		/// <inheritdoc />
		public SinglePatternDataViewModel ParentViewModel { get; }

		public ActionRibbonCommand RemovePendingFormCommand { get; }

		public AsyncObservableCollection<IModuleLocalViewModel> UsedKnittingElementItems { get; }

		public ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; }

		public AsyncObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementItems { get; }

		public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; }

		public AsyncObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementItems { get; }

		public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; }

		/// <summary>
		/// Gets the Application Service
		/// </summary>
		public static IApplicationService ApplicationService
		{
			// Resolved from the dependency container on every access rather than stored.
			get { return DependencyInjectionFactory.GetInstance<IApplicationService>(); }
		}

		/// <inheritdoc />
		public int ColumnIndexOfAnchor => PendingFormData.ColumnIndexOfAnchor;

		/// <inheritdoc />
		public IColumnData ColumnOfAnchor => PendingFormData.ColumnOfAnchor;

		/// <inheritdoc />
		public IPatternElementData RasteredForm => PendingFormData.RasteredForm;

		/// <inheritdoc />
		public Position<int> LeftBottomFormLocation => PendingFormData.LeftBottomFormLocation;

		/// <inheritdoc />
		public int MiddleOfBaseRow => PendingFormData.MiddleOfBaseRow;

		/// <inheritdoc />
		public IPendingFormData PendingFormData { get; }

		/// <inheritdoc />
		public int RowIndexOfAnchor => PendingFormData.RowIndexOfAnchor;

		/// <inheritdoc />
		public IRowData RowOfAnchor => PendingFormData.RowOfAnchor;

		/// <inheritdoc />
		public ISinglePatternData SinglePattern => PendingFormData.SinglePattern;

		/// <inheritdoc />
		public ISinglePatternDataViewModel SinglePatternDataViewModel => this.ParentViewModel;

		/// <inheritdoc />
		public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

		/// <inheritdoc />
		public Key16 SingleShapeKey => PendingFormData.SingleShapeKey;

		/// <inheritdoc />
		public override void ChangeLanguage()
		{
			this.OnPropertyChanged(() => Translation);
		}

		/// <inheritdoc />
		public void SetLocation(IColumnData column, IRowData row)
		{
			// The view model keeps no location of its own, so its location properties show the new
			// position once the data raises its Location change.
			this.PendingFormData.SetLocation(column, row);
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Detaching mirrors the constructor; the three lists are left as they are.
			PendingFormData.Changed -= this.OnItemChanged;
			if (attachedForm != null)
			{
				this.attachedForm.UsedInformation.ModuleChanged -= OnUsedInformationModuleChanged;
				this.attachedForm.UsedInformation.ModuleArrangementChanged -= OnUsedInformationModuleArrangementChanged;
				this.attachedForm.UsedInformation.ColorArrangementChanged -= OnUsedInformationColorArrangementChanged;
			}
		}

		private void OnItemChanged(object sender, EventArgs<PendingFormDataProperties> e)
		{
			// Only Location is handled; any other property value passes through the switch without
			// raising notifications.
			switch (e.Argument)
			{
				case PendingFormDataProperties.Location:
					// One Location change refreshes all three position properties, since a move
					// can change each of them.
					this.OnPropertyChanged(() => LeftBottomFormLocation);
					this.OnPropertyChanged(() => ColumnIndexOfAnchor);
					this.OnPropertyChanged(() => RowIndexOfAnchor);
					break;

				// case PendingFormDataProperties.RasteredForm: (other version)
				// 	// Unhooks the previous form first, so a replaced form no longer triggers list
				// 	// updates here.
				// 	if (attachedForm != null)
				// 	{
				// 		this.attachedForm.UsedInformation.ModuleChanged -= OnUsedInformationModuleChanged;
				// 		this.attachedForm.UsedInformation.ModuleArrangementChanged -= OnUsedInformationModuleArrangementChanged;
				// 		this.attachedForm.UsedInformation.ColorArrangementChanged -= OnUsedInformationColorArrangementChanged;
				// 	}

				// 	// When RasteredForm becomes null nothing is attached, and the updates below
				// 	// then empty all three lists.
				// 	if (RasteredForm != null)
				// 	{
				// 		this.attachedForm = RasteredForm;
				// 		// Every attached form gets this same fixed name written into its metadata.
				// 		this.attachedForm.MetaData.Name = "my Form";
				// 		this.attachedForm.UsedInformation.ModuleChanged += OnUsedInformationModuleChanged;
				// 		this.attachedForm.UsedInformation.ModuleArrangementChanged += OnUsedInformationModuleArrangementChanged;
				// 		this.attachedForm.UsedInformation.ColorArrangementChanged += OnUsedInformationColorArrangementChanged;
				// 	}

				// 	// Runs even when RasteredForm did not change identity, so the lists are always
				// 	// rebuilt from the current form.
				// 	this.UpdateUsedKnittingElements();
				// 	this.UpdateUsedColorArrangements();
				// 	this.UpdateUsedModuleArrangements();

				// 	break;
			}
		}

		/// <summary>
		/// The key and flag in the event arguments are not read; the whole list is rebuilt from the
		/// form's current usage, and the two handlers below work the same way.
		/// </summary>
		private void OnUsedInformationModuleChanged(object sender, EventArgs<Key16, bool> e)
		{
			this.UpdateUsedKnittingElements();
		}

		private void OnUsedInformationModuleArrangementChanged(object sender, EventArgs<Key16, bool> e)
		{
			this.UpdateUsedModuleArrangements();
		}

		private void OnUsedInformationColorArrangementChanged(object sender, EventArgs<Key16, bool> e)
		{
			this.UpdateUsedColorArrangements();
		}

		private void OnRemovePendingFormCommandExecute()
		{
			// Matching compares only the Key field, so every pending form of the same shape is
			// removed, not just this one; a shape placed three times yields three removals.
			Key16 shapeKey = this.SingleShapeKey;
			// Where is lazy, so the ToList call in the loop below snapshots the matches before the
			// removals change PendingFormCollection, which would otherwise be enumerated while it
			// is being modified.
			IEnumerable<IPendingFormDataViewModel> pendingformsToRemove = this.SinglePatternDataViewModel.PendingFormCollection.Where(x => x.SingleShapeKey.Key == shapeKey.Key);

			IDesignStateData designState = this.SinglePattern.DesignState;

			// The finishing-state removal and all shape removals run inside one transaction unit,
			// so they are grouped as one action.
			using (var transactionUnit = new TransactionUnit(TransactionId.CallAction))
			{
				designState.RemoveFinishingState();
				foreach (IPendingFormDataViewModel pendingFormDataViewModel in pendingformsToRemove.ToList())
				{
					ApplicationService.SinglePatternService.RemoveSingleShapeFromSinglePattern(pendingFormDataViewModel);
				}
			}
		}

		/// <summary>
		/// Syncs the list with the form's used knitting-element keys in two passes: add each found
		/// view model not yet listed, then remove each listed one that was not found. For example,
		/// list {A,B} and found {B,C} add C, remove A, keep B, and notify the parent once. Existing
		/// items keep their order and new ones go to the end.
		/// </summary>
		private void UpdateUsedKnittingElements()
		{
			bool isChanged = false;

			// The empty fallback lets a missing rastered form clear the whole list through the
			// removal pass.
			IEnumerable<Key16> modules = Array.Empty<Key16>();
			if (this.PendingFormData.RasteredForm != null)
			{
				modules = this.PendingFormData.RasteredForm.UsedInformation.GetUsedKnittingElementKeys();
			}

			var foundModules = new List<IModuleLocalViewModel>();
			foreach (var key in modules)
			{
				// Four levels up reaches the pattern project; Contains below compares these
				// results with listed items, so a key must map to an item equal to the one already
				// listed for it to count as unchanged.
				var moduleLocalViewModel = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(key);
				foundModules.Add(moduleLocalViewModel);
			}

			foreach (var foundModule in foundModules)
			{
				if (!this.UsedKnittingElementItems.Contains(foundModule))
				{
					this.UsedKnittingElementItems.Add(foundModule);
					isChanged = true;
				}
			}

			// ToList copies the list so items can be removed while iterating.
			foreach (var usedKnittingElementItem in this.UsedKnittingElementItems.ToList())
			{
				if (!foundModules.Contains(usedKnittingElementItem))
				{
					this.UsedKnittingElementItems.Remove(usedKnittingElementItem);
					isChanged = true;
				}
			}

			// The parent is notified only on an actual change, so a repeated event with the same
			// usage costs no parent refresh.
			if (isChanged)
			{
				ParentViewModel.UpdateUsedKnittingElements();
			}
		}

		/// <summary>
		/// Same two-pass sync as UpdateUsedKnittingElements, applied to module arrangements and
		/// reported to the parent's module-arrangement update.
		/// </summary>
		private void UpdateUsedModuleArrangements()
		{
			bool isChanged = false;

			IEnumerable<Key16> moduleArrangements = Array.Empty<Key16>();
			if (this.PendingFormData.RasteredForm != null)
			{
				moduleArrangements = this.PendingFormData.RasteredForm.UsedInformation.GetUsedModuleArrangementsKeys();
			}

			var foundModules = new List<IModuleArrangementLocalViewModel>();
			foreach (var key in moduleArrangements)
			{
				var moduleLocalViewModel = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(key);
				foundModules.Add(moduleLocalViewModel);
			}

			foreach (var foundModule in foundModules)
			{
				if (!this.UsedModuleArrangementItems.Contains(foundModule))
				{
					this.UsedModuleArrangementItems.Add(foundModule);
					isChanged = true;
				}
			}

			foreach (var usedKnittingElementItem in this.UsedModuleArrangementItems.ToList())
			{
				if (!foundModules.Contains(usedKnittingElementItem))
				{
					this.UsedModuleArrangementItems.Remove(usedKnittingElementItem);
					isChanged = true;
				}
			}

			if (isChanged)
			{
				ParentViewModel.UpdateUsedModuleArrangements();
			}
		}

		/// <summary>
		/// Same two-pass sync for color arrangements, reported to the parent's color-arrangement
		/// update.
		/// </summary>
		private void UpdateUsedColorArrangements()
		{
			bool isChanged = false;

			IEnumerable<Key16> colorArrangements = Array.Empty<Key16>();
			if (this.PendingFormData.RasteredForm != null)
			{
				colorArrangements = this.PendingFormData.RasteredForm.UsedInformation.GetUsedColorArrangementsKeys();
			}

			var foundModules = new List<IColorArrangementLocalViewModel>();
			foreach (var key in colorArrangements)
			{
				var moduleLocalViewModel = ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(key);
				foundModules.Add(moduleLocalViewModel);
			}

			foreach (var foundModule in foundModules)
			{
				if (!this.UsedColorArrangementItems.Contains(foundModule))
				{
					this.UsedColorArrangementItems.Add(foundModule);
					isChanged = true;
				}
			}

			foreach (var usedColorArrangement in this.UsedColorArrangementItems.ToList())
			{
				if (!foundModules.Contains(usedColorArrangement))
				{
					this.UsedColorArrangementItems.Remove(usedColorArrangement);
					isChanged = true;
				}
			}

			// isChanged is set by both passes, so a removal alone still reaches the parent.
			if (isChanged)
			{
				ParentViewModel.UpdateUsedColorArrangements();
			}
		}
	}
}
