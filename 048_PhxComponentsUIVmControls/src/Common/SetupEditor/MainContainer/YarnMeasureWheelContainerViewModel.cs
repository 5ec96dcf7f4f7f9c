/*
 * Builds the yarn measure wheel tab of the setup editor from three sub-containers (settings,
 * correction and yarn data), all created only when a pattern collection is present. They are shown
 * through a ListCollectionView that is filtered by visibility and sorted. The active one is
 * tracked both as a view model and as a sub-tab enum whose setters keep each other in step.
 * Switching sub-tabs commits edits in the tables not being shown and refreshes sorting in the
 * table being shown. Key handling, the data contract and commits are forwarded to the active
 * sub-container, and the tab uses a fixed icon with no machine exchange handling.
 */
namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer {
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Windows.Data;
   using System.Windows.Input;
   using Phx.Components.UI.BasicControls.Helpers;
   using Phx.Components.ViewModelFactory.PatternProject;
   using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
   using Phx.Extensions;
   using SubContainer;
   using static ViewModelFactory.ViewModel;

   public class YarnMeasureWheelContainerViewModel : ContainerViewModelBase<SetupEditorTab> {
      private ContainerViewModelBase<YarnMeasureWheelSubTab> activeViewModel;
      private YarnMeasureWheelSubTab activeYarnMeasureWheelSubTab;

      public YarnMeasureWheelContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.YarnMeasureWheel) {
         this.SetupEditorViewModel = setupEditorViewModel;

         // Without a pattern collection all three stay null, so activeViewModel starts null and
         // the collection holds three null items.
         if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
            this.YarnMeasureWheelSettingsSubContainerViewModel = new YarnMeasureWheelSettingsSubContainerViewModel(this);
            this.YarnMeasureWheelCorrectionSubContainerViewModel = new YarnMeasureWheelCorrectionSubContainerViewModel(this);
            this.YarnMeasureWheelYarnDataSubContainerViewModel = new YarnMeasureWheelYarnDataSubContainerViewModel(this);
         }

         // Settings becomes active through the field, so no table filter is stored and no data
         // contract is set during construction.
         this.activeViewModel = this.YarnMeasureWheelSettingsSubContainerViewModel;

         this.ContainerViewModels = new ObservableCollection<ContainerViewModelBase<YarnMeasureWheelSubTab>> {
            this.YarnMeasureWheelSettingsSubContainerViewModel,
            this.YarnMeasureWheelCorrectionSubContainerViewModel,
            this.YarnMeasureWheelYarnDataSubContainerViewModel
         };

         // dummyItem stays null and only gives the Property.NameOf lambdas a typed receiver for
         // the SortIndex and IsVisible names.
         ContainerViewModelBase<YarnMeasureWheelSubTab> dummyItem = null;
         this.ContainerListCollectionView = new ListCollectionView(this.ContainerViewModels);
         this.ContainerListCollectionView.Filter = ContainerViewModelBase.VisibilityFilter;
         this.ContainerListCollectionView.SortDescriptions.Add(
            new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));

         // Live filtering on IsVisible re-filters the view whenever a sub-container's visibility
         // changes, and is switched on only when the view reports that it can be.
         if (this.ContainerListCollectionView.CanChangeLiveFiltering) {
            this.ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveFiltering = true;
         }

         if (this.ContainerListCollectionView.CanChangeLiveSorting) {
            this.ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveSorting = true;
         }

         // The icon is a fixed resource key rather than one taken from a sub-container, so it is
         // set even when no sub-containers exist.
         this.IconResource = "YlcWheel16";
         this.ChangeLanguage();
      }

      public ListCollectionView ContainerListCollectionView { get; }

      public override int SortIndex => (int)this.ContainerValue;

      public IPatternProjectDataViewModel PatternProjectDataViewModel => this.SetupEditorViewModel.PatternProjectDataViewModel;
      /// <summary>
      /// Dereferences PatternCollectionViewModel without a null check, so it may be read only when
      /// a pattern collection exists.
      /// </summary>
      public IMachineDataViewModel MachineDataViewModel => this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel;


      public ContainerViewModelBase<YarnMeasureWheelSubTab> ActiveViewModel {
         get { return this.activeViewModel; }
         set {
            // Assigning the same instance does nothing. StoreActiveTableFilter runs while the
            // outgoing sub-container is still active, and a null value leaves the sub-tab enum
            // unchanged.
            if (this.ActiveViewModel != value) {
               this.SetupEditorViewModel.StoreActiveTableFilter();
               this.activeViewModel = value;

               if (value != null) {
                  this.ActiveYarnMeasureWheelSubTab = value.ContainerValue;
               }

               this.OnAutoPropertyChanged();
            }
         }
      }

      public ObservableCollection<ContainerViewModelBase<YarnMeasureWheelSubTab>> ContainerViewModels { get; }

      public YarnMeasureWheelSubTab ActiveYarnMeasureWheelSubTab {
         get { return this.activeYarnMeasureWheelSubTab; }
         set {
            // The field is written before the switch, so the ActiveViewModel setter's call back
            // with the same value returns here.
            if (this.ActiveYarnMeasureWheelSubTab == value) {
               return;
            }

            this.activeYarnMeasureWheelSubTab = value;

            // Every case dereferences the settings and correction sub-containers, so switching
            // requires a pattern collection. Example: choosing Settings first makes settings
            // active, then commits any open edit in the correction table, and then re-sorts the
            // settings table.
            switch (value) {
               case YarnMeasureWheelSubTab.Settings:
                  this.ActiveViewModel = this.YarnMeasureWheelSettingsSubContainerViewModel;
                  this.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel.CommitTableEditBeforeClose();
                  this.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel.UpdateSorting();
                  break;
               case YarnMeasureWheelSubTab.Correction:
                  this.ActiveViewModel = this.YarnMeasureWheelCorrectionSubContainerViewModel;
                  this.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel.CommitTableEditBeforeClose();
                  this.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel.UpdateSorting();
                  break;
               case YarnMeasureWheelSubTab.YarnData:
                  // Both tables are committed before the active view model changes, so
                  // StoreActiveTableFilter in the ActiveViewModel setter runs after the commits;
                  // the yarn data sub-container gets no sort refresh.
                  this.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel.CommitTableEditBeforeClose();
                  this.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel.CommitTableEditBeforeClose();
                  this.ActiveViewModel = this.YarnMeasureWheelYarnDataSubContainerViewModel;
                  break;
            }

            // Makes the transaction manager follow the data contract of the sub-container now
            // shown.
            this.ActiveViewModel.SetActiveDataContractInTransactionManager();
            this.OnAutoPropertyChanged();
         }
      }

      public override Data.PatternData.IDataContract DataContract => this.ActiveViewModel.DataContract;
      public SetupEditorViewModel SetupEditorViewModel { get; }
      /// <summary>
      /// The public setters allow replacing a sub-container after construction, but
      /// ContainerViewModels and the view keep the instances created in the constructor.
      /// </summary>
      public YarnMeasureWheelSettingsSubContainerViewModel YarnMeasureWheelSettingsSubContainerViewModel { get; set; }
      public YarnMeasureWheelCorrectionSubContainerViewModel YarnMeasureWheelCorrectionSubContainerViewModel { get; set; }
      public YarnMeasureWheelYarnDataSubContainerViewModel YarnMeasureWheelYarnDataSubContainerViewModel { get; set; }

      /// <summary>
      /// Sealed, so the call from the constructor cannot reach an override in a derived class.
      /// </summary>
      public sealed override void ChangeLanguage() {
         // With no pattern collection the items are null and are skipped.
         this.ContainerViewModels.ForEach(itm => {
            itm?.ChangeLanguage();
         });

         this.Name = this.Translation["SetupData_YarnMeasureWheelContainer"].ToString();
      }

      /// <summary>
      /// Without a pattern collection ActiveViewModel is null, so hotkey and key forwarding need
      /// one, while CommitTableEditBeforeClose guards with a null-conditional call.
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

      public override void Cleanup() {
         // Each call is null-conditional because all three sub-containers are null when no pattern
         // collection existed at construction.
         this.YarnMeasureWheelSettingsSubContainerViewModel?.Cleanup();
         this.YarnMeasureWheelCorrectionSubContainerViewModel?.Cleanup();
         this.YarnMeasureWheelYarnDataSubContainerViewModel?.Cleanup();
      }

      internal override void CommitTableEditBeforeClose() {
         this.ActiveViewModel?.CommitTableEditBeforeClose();
      }
   }
}
