/*
 * Backs a tool window that lists the module's predefined distortions, each wrapped in a selectable
 * item. The constructor subscribes to the module's distortion collection and replays its current
 * contents as an Add. From then on, SyncCollection keeps the wrapper list in step with adds and
 * removes. Selection lives in each wrapper's IsSelected flag, and SelectedPredefinedDistortion
 * names an item only when exactly one is selected. Hot keys, mouse handlers and ribbon commands
 * drive selection and creation, and Cleanup must run to drop the collection subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Navigation;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.ToolWindowManagers;
using Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage;
using Phx.Components.UI.VmControls.Common.OpenElements.FrameElement;
using Phx.Components.UI.VmControls.Common.OpenElements.KnittingElementBase;
using Phx.Components.UI.VmControls.Common.Synchronize.MessageDomain;
using Phx.Components.ViewModelFactory.PatternProject.AvailableYarnList;
using Phx.Components.ViewModelFactory.PatternProject.AutomaticLoopChange;
using Phx.Components.ViewModelFactory.PatternProject.CastOffTemplate;
using Phx.Components.ViewModelFactory.PatternProject.CaseExtensions;
using Phx.Components.ViewModelFactory.PatternProject.CylinderCam;
using Phx.Components.ViewModelFactory.PatternProject.DesignArtwork;
using Phx.Components.ViewModelFactory.PatternProject.DesignFeeder.ColorAndYarnDataBase;
using Phx.Components.ViewModelFactory.PatternProject.FrameOperations;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingParameter;
using Phx.Components.ViewModelFactory.PatternProject.Layout;
using Phx.Components.ViewModelFactory.PatternProject.Object3D;
using Phx.Components.ViewModelFactory.PatternProject.PkDevices;
using Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion;
using Phx.Components.ViewModelFactory.PatternProject.PredefinedYarnRoutes;
using Phx.Components.ViewModelFactory.PatternProject.SelectedAndReservedYarns;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows.NeedleStimuli.AboveStimuli;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows.NeedleStimuli.BeyondStimuli;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows.NeedleStimuli.LoopLineStimuli.SingleLoopLineStimuli;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows.NeedleStimuli.RowStimuli.SingleRowStimuli;
using Phx.Components.ViewModelFactory.PatternProject.StructureRows.NeedleStimuliSetList;
using Phx.Components.ViewModelFactory.PatternProject.Warnings;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.PredefinedDistortionList
{
	/// <summary>
	/// PredefinedDistortionListViewModel
	/// </summary>
	public class PredefinedDistortionListViewModel : ToolWindowContentViewModelBase,
																	 IHotkeyConfigurationYarnElementList
	{
		/// <summary>
		/// Wrappers shown in the list, one per distortion view model; CollectionView, Items and
		/// SelectedItems all read from this one collection.
		/// </summary>
		private readonly ObservableCollection<PredefinedDistortionItemWrapperViewModel> items =
		new ObservableCollection<PredefinedDistortionItemWrapperViewModel>();
		/// <summary>
		/// Holds the single selected wrapper, or null when zero or several are selected or the
		/// selection was cleared.
		/// </summary>
		private PredefinedDistortionItemWrapperViewModel selectedPredefinedDistortion;
		private bool showSelection;


		/// <summary>
		/// Initializes a new instance of the <see cref="PredefinedDistortionListViewModel"/> class.
		/// </summary>
		/// <param name="moduleLocalViewModel">The module local view model.</param>
		public PredefinedDistortionListViewModel([NotNull] IModuleLocalViewModel moduleLocalViewModel)
		{
			ModuleLocalViewModel = moduleLocalViewModel;
			PredefinedDistortionCollectionViewModel = ModuleLocalViewModel.PredefinedDistortionCollectionViewModel;
			// Subscribed before the initial sync so later adds and removes reach SyncCollection;
			// Cleanup removes this handler.
			PredefinedDistortionCollectionViewModel.PredefinedDistortionCollection.AddCollectionChanged(OnElementsChanged);

			// Wraps the items collection itself, so wrappers added by SyncCollection appear in the
			// view directly.
			CollectionView = new ListCollectionView(items);
			// Replays the collection's current contents as one Add event so the list starts
			// filled; the duplicate check in SyncCollection keeps any distortion from being
			// wrapped twice.
			OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PredefinedDistortionCollectionViewModel.PredefinedDistortionCollection));

			CreateNewPredefinedDistortionCommand = new ActionRibbonCommand(OnCreateNewPredefinedDistortionCommandExecute)
																			   {
																				   Label = "Create new Predefined Distortion",
																			   };
			SelectAllCommand = new ActionRibbonCommand(OnSelectAllCommandExecute)
								   {
									   LabelTranslationKey = nameof(PhxSR.SelectAllKeToolwinMenuItem),
									   HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAll, typeof(IHotkeyConfigurationYarnElementList)),
								   };
			// Enabled only while at least one wrapper is selected.
			RemoveSelectedCommand = new ActionRibbonCommand(OnRemoveSelectedCommandExecute, CanExecuteRemoveSelectedCommand)
										{
											LabelTranslationKey = nameof(PhxSR.ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem),
											HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Delete, typeof(IHotkeyConfigurationYarnElementList)),
										};
		}


		public ActionRibbonCommand CreateNewPredefinedDistortionCommand { get; }


		/// <summary>
		/// Gets the module local view model.
		/// </summary>
		/// <value>The module local view model.</value>
		[NotNull]
		public IModuleLocalViewModel ModuleLocalViewModel { get; }

		/// <summary>
		/// Gets the predefined distortion collection view model.
		/// </summary>
		/// <value>The predefined distortion collection view model.</value>
		[NotNull]
		public IPredefinedDistortionCollectionViewModel PredefinedDistortionCollectionViewModel { get; }

		/// <inheritdoc />
		///  <summary>
		///  If the view is opened the method will be called after the other control is deactivated.
		///  </summary>
		public override void OnActivated()
		{
			ShowSelection = true;
		}

		/// <inheritdoc />
		///  <summary>
		///  If this opened control will be deactivated this method will be called before the next control is deactivating or this control is closed.
		///  </summary>
		public override void OnDeactivated()
		{
			ShowSelection = false;
		}

		/// <summary>
		/// Gets or sets the show selection.
		/// </summary>
		/// <value>The show selection.</value>
		public bool ShowSelection
		{
			get => showSelection;

			set
			{
				// Notifies only on an actual change, so repeated activations raise nothing.
				if (ShowSelection == value)
				{
					return;
				}

				showSelection = value;
				OnAutoPropertyChanged();
			}
		}

		public ListCollectionView CollectionView { get; }

		public IEnumerable<PredefinedDistortionItemWrapperViewModel> Items => items;

		public ActionRibbonCommand RemoveSelectedCommand { get; }

		public ActionRibbonCommand SelectAllCommand { get; }

		public PredefinedDistortionItemWrapperViewModel SelectedPredefinedDistortion
		{
			get => selectedPredefinedDistortion;

			set
			{
				if (selectedPredefinedDistortion == value)
				{
					return;
				}

				selectedPredefinedDistortion = value;
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Builds a fresh list on each read, a snapshot that later selection changes do not alter.
		/// </summary>
		public IList<PredefinedDistortionItemWrapperViewModel> SelectedItems => items.Where(x => x.IsSelected).ToList();

		public override void Cleanup()
		{
			// Unsubscribes before base cleanup so the collection no longer calls OnElementsChanged
			// for this discarded view model.
			PredefinedDistortionCollectionViewModel.PredefinedDistortionCollection.RemoveCollectionChanged(OnElementsChanged);

			base.Cleanup();
		}

		/// <summary>
		/// Handles the hot key.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
		/// <returns><c>true</c> if the hot key command should not be processed any further; otherwise <c>false</c>.</returns>
		public override bool HandleHotKey([NotNull] KeyEventArgs e)
		{
			// Maps the key press to an action through this window's hotkey configuration.
			var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

			switch (hotKeyAction)
			{
				case HotkeyActions.SelectAll:
					// Select all and delete are consumed only when their command can execute;
					// otherwise control falls through to the base handler.
					if (SelectAllCommand.CanExecute())
					{
						SelectAllCommand.Execute();

						return true;
					}
					break;
				case HotkeyActions.Delete:
					if (RemoveSelectedCommand.CanExecute())
					{
						RemoveSelectedCommand.Execute();

						return true;
					}
					break;
				case HotkeyActions.DeselectAll:
					// Always consumes the key; unlike ClearSelection it only clears the IsSelected
					// flags and does not itself reset SelectedPredefinedDistortion.
					items.ForEach(itm => { itm.IsSelected = false; });
					return true;
			}

			return base.HandleHotKey(e);
		}

		[UsedImplicitly]
		public void OnDoubleClickHandler([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
		{
			// Only left-button double-clicks act.
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}

			// Passes the single-selection item, which is null when zero or several items are
			// selected.
			OpenDistortion(SelectedPredefinedDistortion);
		}

		private void OpenDistortion(PredefinedDistortionItemWrapperViewModel e)
		{
		}

		[UsedImplicitly]
		public void OnMouseDownHandler([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}

			// Only clicks delivered by the list box itself are considered.
			if (sender is ListBox)
			{
				var orgSource = e.OriginalSource as FrameworkElement;

				// A click whose source is not bound to a wrapper, such as empty space in the list,
				// clears the selection; a source that is not a FrameworkElement changes nothing.
				if (orgSource != null && !(orgSource.DataContext is PredefinedDistortionItemWrapperViewModel))
				{
					ClearSelection();
				}
			}
		}

		[NotNull]
		[UsedImplicitly]
		internal IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();


		/// <summary>
		/// Clears the single-selection item first, then the flag on each selected wrapper.
		/// </summary>
		private void ClearSelection()
		{
			SelectedPredefinedDistortion = null;

			foreach (var itm in Items.Where(a => a.IsSelected))
			{
				itm.IsSelected = false;
			}
		}

		private bool CanExecuteRemoveSelectedCommand(object obj) => items.Any(itm => itm.IsSelected);

		private void OnElementsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs e)
		{
			SyncCollection(items, e);
		}

		private void OnRemoveSelectedCommandExecute()
		{
		}

		private void OnCreateNewPredefinedDistortionCommandExecute()
		{
			// The dialog offers the ToString forms of the module's regions.
			var regions = ModuleLocalViewModel.Regions.Select(itm => itm.ToString()).ToArray();
			var messageBox = DependencyInjectionFactory.GetInstance<IMultipleChoiceMessageDialog>();
			// The chosen text is parsed back into a ModuleRegionKind; if it does not parse,
			// nothing is created.
			if (Enum.TryParse(messageBox.Show("Knitting Element Region", "Region", MessageBoxImage.Information, regions), out ModuleRegionKind region))
			{
				var regionizedModule = ModuleLocalViewModel.ModuleRegionHost.GetRegionizedModule(region);
				// The new data object is built here but added to the collection only at the end,
				// after its region, size and arrays are set.
				var predefinedDistortionData = ModuleLocalViewModel.PredefinedDistortionCollectionViewModel.PredefinedDistortionCollectionData.CreateNewPredefinedDistortionData();
				predefinedDistortionData.RegionKind = region;
				// The matrix is six cells larger than the region in each direction and its origin
				// sits at (3,3), leaving three cells on every side; e.g. 100 needles and 40 design
				// rows give a 106 by 46 matrix.
				predefinedDistortionData.OriginalPoint = new Position<int>(3,3);
				predefinedDistortionData.MatrixSize = new Dimension<int>(regionizedModule.StateData.NrOfNeedles + 6, regionizedModule.StateData.NrOfDesignRows + 6);
				// Must run after MatrixSize is set.
				predefinedDistortionData.ResizeArrays();
				// (other version: NeedleActionId holds no push back / rest position needle; the new
				// matrix keeps the values ResizeArrays gives it)
				// for (var row = 0; row < predefinedDistortionData.MatrixSize.Height; row++)
				// {
				// 	for (var needle = 0; needle < predefinedDistortionData.MatrixSize.Width; needle++)
				// 	{
				// 		predefinedDistortionData.NeedleActions[row][needle] = new NeedleActionIds(NeedleActionId.PushBackNeedle, NeedleActionId.RestPositionNeedle);
				// 	}
				// }

				ModuleLocalViewModel.PredefinedDistortionCollectionViewModel.PredefinedDistortionCollectionData.AddPredefinedDistortionData(predefinedDistortionData);
			}
		}

		private void OnSelectAllCommandExecute()
		{
			items.ForEach(itm => { itm.IsSelected = true; });
		}

		/// <summary>
		/// Only Add and Remove are handled; Replace, Move and Reset leave the wrapper list
		/// unchanged, and items that are not IPredefinedDistortionViewModel are skipped by OfType.
		/// </summary>
		private void SyncCollection(ICollection<PredefinedDistortionItemWrapperViewModel> observableCollection, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
					{
						foreach (var newItem in e.NewItems.OfType<IPredefinedDistortionViewModel>())
						{
							// Wrappers are matched to distortions through
							// KnittingElementDistortionRegionViewModel, so an already wrapped
							// distortion gets no second wrapper.
							if (observableCollection.All(itm => itm.KnittingElementDistortionRegionViewModel != newItem))
							{
								var es = new PredefinedDistortionItemWrapperViewModel(this, newItem);
								observableCollection.Add(es);
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems != null)
					{
						foreach (var item in e.OldItems.OfType<IPredefinedDistortionViewModel>())
						{
							// Removes only the first matching wrapper; a distortion with no
							// wrapper is ignored.
							var itemToRemove = observableCollection.FirstOrDefault(itm => itm?.KnittingElementDistortionRegionViewModel == item);

							if (itemToRemove != null)
							{
								observableCollection.Remove(itemToRemove);
							}
						}
					}
					break;
			}
		}


		/// <summary>
		/// Counts the selected wrappers: exactly one becomes SelectedPredefinedDistortion, and any
		/// other count clears it; e.g. three selected gives null, one selected gives that item.
		/// </summary>
		internal void UpdateSelected()
		{
			int selectedCnt = items.Count(itm => itm.IsSelected);

			if (selectedCnt > 1 || selectedCnt == 0)
			{
				SelectedPredefinedDistortion = null;
			}
			else
			{
				SelectedPredefinedDistortion = items.First(itm => itm.IsSelected);
			}
		}
	}
}
