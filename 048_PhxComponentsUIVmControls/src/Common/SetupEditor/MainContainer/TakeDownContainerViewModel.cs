/*
 * Builds the take-down tab of the setup editor as a container of sub-containers. The main and
 * auxiliary sub-containers are always created; the correction sub-container is created only when a
 * pattern collection exists and the editor is not the template editor. The sub-containers sit in
 * an observable collection and are shown through a ListCollectionView that is filtered by
 * visibility, sorted, and re-filtered live. The active sub-container is tracked both as a view
 * model and as a sub-tab enum, and the two setters keep each other in step. Key handling, the data
 * contract and commit calls go to the active sub-container, while a machine exchange reruns the
 * visibility update until Cleanup detaches it.
 */
namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer {
   using System;
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Windows.Data;
   using System.Windows.Input;
   using Phx.Components.UI.BasicControls.Helpers;
   using Phx.Components.ViewModelFactory.PatternProject;
   using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
   using static Phx.Components.ViewModelFactory.ViewModel;
   using Phx.Extensions;
   using SubContainer;

   public class TakeDownContainerViewModel : ContainerViewModelBase<SetupEditorTab> {
      /// <summary>
      /// Paired with activeViewModel; the setter writes this field before its switch, which is what
      /// ends the round trip between the two setters.
      /// </summary>
      private TakeDownSubTab activeTakeDownSubTab;
      private ContainerViewModelBase<TakeDownSubTab> activeViewModel;

      public TakeDownContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.TakeDown) {
         this.SetupEditorViewModel = setupEditorViewModel;
         this.TakeDownMainSubContainerViewModel = new TakeDownMainSubContainerViewModel(this);
         this.TakeDownAuxiliarySubContainerViewModel = new TakeDownAuxiliarySubContainerViewModel(this);
         // The MachineExchanged handler is attached only together with the correction
         // sub-container. Without a pattern collection, or inside the template editor, the tab
         // never reacts to machine exchanges.
         if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null &&
             !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.TakeDownCorrectionSubContainerViewModel = new TakeDownCorrectionSubContainerViewModel(this);
            this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineExchange;
         }

         // Main becomes active through the field rather than the setter, so no table filter is
         // stored and no data contract is set during construction.
         this.activeViewModel = this.TakeDownMainSubContainerViewModel;

         this.ContainerViewModels = new ObservableCollection<ContainerViewModelBase<TakeDownSubTab>> {
            this.TakeDownMainSubContainerViewModel,
            this.TakeDownAuxiliarySubContainerViewModel
         };

         // Correction is added only when it was built, so every item in ContainerViewModels is
         // non-null, and ChangeLanguage relies on that by calling each item without a null check.
         if (this.TakeDownCorrectionSubContainerViewModel != null) {
            this.ContainerViewModels.Add(this.TakeDownCorrectionSubContainerViewModel);
         }

         // dummyItem stays null and only gives the Property.NameOf lambdas a typed receiver; the
         // property names taken from it drive the sorting and the live shaping.
         ContainerViewModelBase<TakeDownSubTab> dummyItem = null;
         this.ContainerListCollectionView = new ListCollectionView(this.ContainerViewModels);
         // Items rejected by VisibilityFilter drop out of the view, and the remaining ones are
         // sorted ascending by each item's SortIndex.
         this.ContainerListCollectionView.Filter = ContainerViewModelBase.VisibilityFilter;
         this.ContainerListCollectionView.SortDescriptions.Add(
            new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));

         // Live filtering on IsVisible re-filters the view when UpdateMachineDependencies toggles
         // the auxiliary sub-container, with no explicit Refresh; it is switched on only when the
         // view reports that it can be.
         if (this.ContainerListCollectionView.CanChangeLiveFiltering) {
            this.ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveFiltering = true;
         }

         if (this.ContainerListCollectionView.CanChangeLiveSorting) {
            this.ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveSorting = true;
         }

         // Sets the initial auxiliary visibility and the tab icon, then translates the names of
         // the tab and all sub-containers.
         this.UpdateMachineDependencies();
         this.ChangeLanguage();
      }

      /// <summary>
      /// Orders this tab among the setup editor tabs by the integer value of its SetupEditorTab
      /// member.
      /// </summary>
      public override int SortIndex => (int)this.ContainerValue;

      public ListCollectionView ContainerListCollectionView { get; }

      private void OnMachineExchange(object sender, EventArgs e) {
         this.UpdateMachineDependencies();
      }

      private void UpdateMachineDependencies() {
         // Without a pattern collection the auxiliary sub-container keeps its current visibility;
         // with one, it is visible exactly when the machine's auxiliary take-down view model is
         // enabled.
         if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
            var auxTakeDownAvailable = this.MachineDataViewModel.MachineAuxTakeDownViewModel.IsEnabled;
            this.TakeDownAuxiliarySubContainerViewModel.IsVisible = auxTakeDownAvailable;
         }

         // The tab icon is copied from the main take-down table view model on every call, whether
         // or not a pattern collection exists.
         this.IconResource = this.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel.TableTakeDownMainViewModel.IconResource;
      }

      /// <summary>
      /// Yields null when there is no pattern collection; UpdateMachineDependencies reads it only
      /// after checking that one exists.
      /// </summary>
      public IMachineDataViewModel MachineDataViewModel => this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel;

      public IPatternProjectDataViewModel PatternProjectDataViewModel => this.SetupEditorViewModel.PatternProjectDataViewModel;

      public TakeDownCorrectionSubContainerViewModel TakeDownCorrectionSubContainerViewModel { get; }
      public TakeDownAuxiliarySubContainerViewModel TakeDownAuxiliarySubContainerViewModel { get; }

      public TakeDownMainSubContainerViewModel TakeDownMainSubContainerViewModel { get; }

      public ContainerViewModelBase<TakeDownSubTab> ActiveViewModel {
         get { return this.activeViewModel; }
         set {
            // Assigning the same instance does nothing. StoreActiveTableFilter runs before the
            // field changes, so it still sees the outgoing sub-container as active, and a null
            // value leaves the sub-tab enum unchanged.
            if (this.ActiveViewModel != value) {
               this.SetupEditorViewModel.StoreActiveTableFilter();
               this.activeViewModel = value;

               if (value != null) {
                  this.ActiveTakeDownSubTab = value.ContainerValue;
               }

               this.OnAutoPropertyChanged();
            }
         }
      }

      public ObservableCollection<ContainerViewModelBase<TakeDownSubTab>> ContainerViewModels { get; }

      public TakeDownSubTab ActiveTakeDownSubTab {
         get { return this.activeTakeDownSubTab; }
         set {
            // Example: setting Auxiliary while Main is active writes Auxiliary to the field, then
            // assigns ActiveViewModel. That setter calls back here with Auxiliary and returns at
            // this check, so the recursion stops after one step.
            if (this.ActiveTakeDownSubTab == value) {
               return;
            }

            this.activeTakeDownSubTab = value;

            // When the setup editor is a duplicate, the filter comes from the duplicate option,
            // otherwise from the normal option; it is applied only to the main and auxiliary
            // tables.
            var activeGridFilter = this.SetupEditorViewModel.IsDuplicate
               ? Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate
               : Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;

            switch (value) {
               case TakeDownSubTab.Main:
                  this.ActiveViewModel = this.TakeDownMainSubContainerViewModel;
                  this.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel.ActiveTableFilter = activeGridFilter;
                  break;
               case TakeDownSubTab.Auxiliary:
                  this.ActiveViewModel = this.TakeDownAuxiliarySubContainerViewModel;
                  this.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel.ActiveTableFilter = activeGridFilter;
                  break;
               // This case requires the correction sub-container, which exists only with a pattern
               // collection outside the template editor; no filter is applied to it.
               case TakeDownSubTab.Correction:
                  this.ActiveViewModel = this.TakeDownCorrectionSubContainerViewModel;
                  break;
            }

            // Runs on every sub-tab change, including one that started in the ActiveViewModel
            // setter, so the transaction manager follows the data contract of the sub-container
            // now shown.
            this.ActiveViewModel.SetActiveDataContractInTransactionManager();
            this.OnAutoPropertyChanged();
         }
      }

      public override Data.PatternData.IDataContract DataContract => this.ActiveViewModel.DataContract;
      public SetupEditorViewModel SetupEditorViewModel { get; }

      public override void Cleanup() {
         // Main and auxiliary always exist and are cleaned directly; correction is cleaned only if
         // it was built.
         if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
            this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineExchange;
         }

         this.TakeDownMainSubContainerViewModel.Cleanup();
         this.TakeDownAuxiliarySubContainerViewModel.Cleanup();
         this.TakeDownCorrectionSubContainerViewModel?.Cleanup();
      }

      /// <summary>
      /// Sealed, so the call from the constructor cannot reach an override in a derived class.
      /// Sub-containers are translated first, then the tab name is set, and the tooltip is set to
      /// the form "&lt;translated command text&gt; (&lt;hotkey text&gt;)".
      /// </summary>
      public sealed override void ChangeLanguage() {
         this.ContainerViewModels.ForEach(itm => {
            itm.ChangeLanguage();
         });

         this.Name = this.Translation["SetupData_TakeDownContainer"].ToString();
         this.Tooltip = this.Translation["ShowTableTakeDownMainRibbonCommand"].ToString() + " (" + HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ShowTableTakeDownMainRibbonCommand, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText + ")";
      }

      /// <summary>
      /// Key handling goes only to the active sub-container, and its result is returned unchanged.
      /// </summary>
      public override bool HandleHotKey(KeyEventArgs e) {
         return this.ActiveViewModel.HandleHotKey(e);
      }

      public override void HandlePreviewKeyUp(KeyEventArgs e) {
         this.ActiveViewModel.HandlePreviewKeyUp(e);
      }

      public override void HandlePreviewKeyDown(KeyEventArgs e) {
         this.ActiveViewModel.HandlePreviewKeyDown(e);
      }

      internal override void CommitTableEditBeforeClose() {
         // The null-conditional call skips the commit when no sub-container is active.
         this.ActiveViewModel?.CommitTableEditBeforeClose();
      }
   }
}
