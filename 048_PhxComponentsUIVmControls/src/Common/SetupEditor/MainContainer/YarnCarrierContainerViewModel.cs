/*
 * Builds the yarn carrier tab of the setup editor from up to six sub-containers, shown through a
 * ListCollectionView that is filtered by visibility and sorted. Ydi is always built; Yci, Ycli and
 * Ypi are built only outside the template editor, and YcWidth and Yua additionally need a pattern
 * collection. In the template editor the collection therefore holds null entries for Yci and Ypi.
 * The active sub-container is kept both as a view model and as a sub-tab enum whose setters keep
 * each other in step, and key handling, the data contract and commits go to the active one.
 * Machine exchanges recompute visibility through UpdateMachineDependencies, and Cleanup detaches
 * that handler and cleans each sub-container that was built.
 */
namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer {
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Windows.Data;
   using System.Windows.Input;
   using Phx.Components.Data.PatternData.Machine;
   using Phx.Components.UI.BasicControls.Helpers;
   using Phx.Components.ViewModelFactory.PatternProject;
   using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
   using Phx.Extensions;
   using Phx.Framework;
   using SubContainer;
   using static ViewModelFactory.ViewModel;

   public class YarnCarrierContainerViewModel : ContainerViewModelBase<SetupEditorTab> {
      private ContainerViewModelBase<YarnCarrierSubTab> activeViewModel;
      private YarnCarrierSubTab activeYarnCarrierSubTab;

      public YarnCarrierContainerViewModel(SetupEditorViewModel setupEditorViewModel) : base(SetupEditorTab.YarnCarrier) {
         this.SetupEditorViewModel = setupEditorViewModel;
         this.YdiSubContainerViewModel = new YdiSubContainerViewModel(this);

         // Yci, Ycli and Ypi exist only outside the template editor; YcWidth and Yua are created
         // under the same pattern collection condition, tested twice.
         if (!this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.YciSubContainerViewModel = new YciSubContainerViewModel(this);
            this.YcliSubContainerViewModel = new YcliSubContainerViewModel(this);
            this.YpiSubContainerViewModel = new YpiSubContainerViewModel(this);
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
               this.YcWidthSubContainerViewModel = new YcWidthSubContainerViewModel(this);
            }

            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
               this.YuaSubContainerViewModel = new YuaSubContainerViewModel(this);
            }
         }

         // Ydi becomes active through the field, so no table filter is stored and no data contract
         // is set during construction.
         this.activeViewModel = this.YdiSubContainerViewModel;

         // In the template editor Yci and Ypi are null here and stay in the collection as null
         // items, which ChangeLanguage skips with its null-conditional call.
         this.ContainerViewModels = new ObservableCollection<ContainerViewModelBase<YarnCarrierSubTab>> {
            this.YdiSubContainerViewModel,
            this.YciSubContainerViewModel,
            this.YpiSubContainerViewModel
         };

         // Ycli joins the list only when the YCLowPrese feature is enabled; otherwise it is still
         // built and cleaned up but never listed.
         if (Features.IsFeatureEnabled(FeatureKind.YCLowPrese) && !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.ContainerViewModels.Add(this.YcliSubContainerViewModel);
         }

         // Yua and YcWidth are appended after the first three items, so their place in the view
         // comes from the SortIndex sorting rather than from list order.
         if (this.YuaSubContainerViewModel != null && !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.ContainerViewModels.Add(this.YuaSubContainerViewModel);
         }

         // Both YcWidth and Ycli exist under this condition, so their visibility is set without
         // null checks; because isNarrowGaiter is false, both start hidden.
         if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null
             && !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            var isNarrowGaiter = false /* other version: this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.NarrowGaiter ||
                                 this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.VeryNarrowGaiter */;
            this.YcWidthSubContainerViewModel.IsVisible = isNarrowGaiter;
            this.YcliSubContainerViewModel.IsVisible = isNarrowGaiter;
         }

         if (this.YcWidthSubContainerViewModel != null && !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.ContainerViewModels.Add(this.YcWidthSubContainerViewModel);
         }

         // In the template editor Yci is null, so a fixed icon resource key is used; otherwise the
         // tab takes Yci's icon.
         this.IconResource = this.SetupEditorViewModel.IsUsedInTemplateEditor ? "YarnCarrierCorrectionYCI16" : this.YciSubContainerViewModel.IconResource;

         // The handler is attached under the same condition in which UpdateMachineDependencies
         // does any work.
         if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null && !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineExchange;
         }

         // dummyItem stays null and only supplies the lambdas with a receiver; just the names
         // SortIndex and IsVisible are taken from it, and the view resolves those names on the
         // yarn carrier items.
         ContainerViewModelBase<TakeDownSubTab> dummyItem = null;
         this.ContainerListCollectionView = new ListCollectionView(this.ContainerViewModels);
         this.ContainerListCollectionView.Filter = ContainerViewModelBase.VisibilityFilter;
         this.ContainerListCollectionView.SortDescriptions.Add(
            new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));

         // Live filtering on IsVisible lets the toggles in UpdateMachineDependencies show or hide
         // Ypi, YcWidth and Ycli in the view without a Refresh.
         if (this.ContainerListCollectionView.CanChangeLiveFiltering) {
            this.ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveFiltering = true;
         }

         if (this.ContainerListCollectionView.CanChangeLiveSorting) {
            this.ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
            this.ContainerListCollectionView.IsLiveSorting = true;
         }

         this.ChangeLanguage();

         // Sets the initial visibility of Ypi, YcWidth and Ycli once the view exists; it does
         // nothing in the template editor or without a pattern collection.
         this.UpdateMachineDependencies();
      }

      public ListCollectionView ContainerListCollectionView { get; }

      public override int SortIndex => (int)this.ContainerValue;

      public IPatternProjectDataViewModel PatternProjectDataViewModel => this.SetupEditorViewModel.PatternProjectDataViewModel;
      /// <summary>
      /// Dereferences PatternCollectionViewModel without a null check, so it may be read only when
      /// a pattern collection exists, which UpdateMachineDependencies checks first.
      /// </summary>
      public IMachineDataViewModel MachineDataViewModel => this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel;

      public YuaSubContainerViewModel YuaSubContainerViewModel { get; }

      public YpiSubContainerViewModel YpiSubContainerViewModel { get; }

      public YdiSubContainerViewModel YdiSubContainerViewModel { get; }

      public YciSubContainerViewModel YciSubContainerViewModel { get; }

      public YcliSubContainerViewModel YcliSubContainerViewModel { get; }

      public YcWidthSubContainerViewModel YcWidthSubContainerViewModel { get; }

      public ContainerViewModelBase<YarnCarrierSubTab> ActiveViewModel {
         get { return this.activeViewModel; }
         set {
            // Assigning the same instance does nothing. StoreActiveTableFilter runs while the
            // outgoing sub-container is still active, and a null value leaves the sub-tab enum
            // unchanged.
            if (this.ActiveViewModel != value) {
               this.SetupEditorViewModel.StoreActiveTableFilter();
               this.activeViewModel = value;

               if (value != null) {
                  this.ActiveYarnCarrierSubTab = value.ContainerValue;
               }

               this.OnAutoPropertyChanged();
            }
         }
      }

      public ObservableCollection<ContainerViewModelBase<YarnCarrierSubTab>> ContainerViewModels { get; }

      public YarnCarrierSubTab ActiveYarnCarrierSubTab {
         get { return this.activeYarnCarrierSubTab; }
         set {
            // The field is written before the switch, so when the ActiveViewModel setter calls
            // back here with the same value, it returns at this check.
            if (this.ActiveYarnCarrierSubTab == value) {
               return;
            }

            this.activeYarnCarrierSubTab = value;

            // The filter is read for every change but applied only in the Ypi case.
            var activeGridFilter = this.SetupEditorViewModel.IsDuplicate
               ? Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate
               : Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;

            // Each case requires its sub-container to exist, because the call after the switch
            // uses the newly active view model; in the template editor only Ydi is built.
            switch (value) {
               case YarnCarrierSubTab.Ydi:
                  this.ActiveViewModel = this.YdiSubContainerViewModel;
                  break;
               case YarnCarrierSubTab.Yci:
                  this.ActiveViewModel = this.YciSubContainerViewModel;
                  break;
               case YarnCarrierSubTab.Ycli:
                  this.ActiveViewModel = this.YcliSubContainerViewModel;
                  break;
               case YarnCarrierSubTab.Yua:
                  this.ActiveViewModel = this.YuaSubContainerViewModel;
                  break;
               case YarnCarrierSubTab.Ypi:
                  this.ActiveViewModel = this.YpiSubContainerViewModel;
                  this.YpiSubContainerViewModel.TableYpiControlViewModel.ActiveTableFilter = activeGridFilter;
                  break;
               case YarnCarrierSubTab.YcWidth:
                  this.ActiveViewModel = this.YcWidthSubContainerViewModel;
                  break;
            }

            // Makes the transaction manager follow the data contract of the sub-container now
            // shown.
            this.ActiveViewModel.SetActiveDataContractInTransactionManager();
            this.OnAutoPropertyChanged();
         }
      }

      /// <summary>
      /// The tab's data contract is always that of the active sub-container, so it changes with
      /// every sub-tab switch.
      /// </summary>
      public override Data.PatternData.IDataContract DataContract => this.ActiveViewModel.DataContract;
      public SetupEditorViewModel SetupEditorViewModel { get; }

      private void OnMachineExchange(object sender, System.EventArgs e) {
         this.UpdateMachineDependencies();
      }

      private void UpdateMachineDependencies() {
         // Does nothing without a pattern collection or inside the template editor, which is
         // exactly where Ypi, YcWidth or the machine data may be missing.
         if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null &&
             !this.SetupEditorViewModel.IsUsedInTemplateEditor) {
            var ptrsGenIINotAvailable = this.MachineDataViewModel.MachineSupportedYcViewModel.IsYcTypeAutarc;
            var isNarrowGaiter = false /* other version: this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.NarrowGaiter ||
                                 this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.VeryNarrowGaiter */;
            // Ypi is visible exactly when the machine's supported yarn carrier view model reports
            // IsYcTypeAutarc.
            this.YpiSubContainerViewModel.IsVisible = ptrsGenIINotAvailable;
            // A non-null YcWidth implies a non-null Ycli, since both are built outside the
            // template editor and YcWidth also needs a pattern collection; with isNarrowGaiter
            // false, both are hidden.
            if (this.YcWidthSubContainerViewModel != null) {
               this.YcWidthSubContainerViewModel.IsVisible = isNarrowGaiter;
               this.YcliSubContainerViewModel.IsVisible = isNarrowGaiter;
            }
         }
      }

      /// <summary>
      /// Sealed, so the constructor's call cannot reach an override in a derived class; the
      /// null-conditional call covers the null items from the template editor.
      /// </summary>
      public sealed override void ChangeLanguage() {
         this.ContainerViewModels.ForEach(itm => {
            itm?.ChangeLanguage();
         });

         this.Name = this.Translation["SetupData_YarnCarrierContainer"].ToString();
      }

      /// <summary>
      /// Forwards to the active sub-container; Ydi, which is always built, is active from
      /// construction on.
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
         // Removing a handler that was never attached, as in the template editor, leaves the event
         // unchanged; Ydi is always built, so it is cleaned without a null check.
         if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null) {
            this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineExchange;
         }

         this.YciSubContainerViewModel?.Cleanup();
         this.YcliSubContainerViewModel?.Cleanup();
         this.YdiSubContainerViewModel.Cleanup();
         this.YpiSubContainerViewModel?.Cleanup();
         this.YuaSubContainerViewModel?.Cleanup();
         this.YcWidthSubContainerViewModel?.Cleanup();
      }

      internal override void CommitTableEditBeforeClose() {
         // The null-conditional call skips the commit when no sub-container is active.
         this.ActiveViewModel?.CommitTableEditBeforeClose();
      }
   }
}
