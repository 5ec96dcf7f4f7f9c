/*
 * Runs the stitch-length tab of the setup editor. It holds four sub-containers (Np, Nps, Pnp and
 * Npgk), shown through a ListCollectionView that is sorted by SortIndex and filtered by IsVisible.
 * Nps and Pnp start hidden. Their visibility is then set from the current machine's system
 * settings, both on construction and each time MachineExchanged fires. Choosing a sub-tab through
 * ActiveStitchLengthSubTab or ActiveViewModel switches the active sub-container and gives its
 * table the general table filter, or the duplicate filter when the editor is a duplicate.
 * DataContract, key handling and edit commits go to the active sub-container.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer
{
    public class StitchLengthContainerViewModel : ContainerViewModelBase<SetupEditorTab>
    {
        #region Fileds

        private StitchLengthSubTab activeStitchLengthSubTab;
        /// <summary>
        /// Starts as the Np sub-container, so DataContract and the key handlers have a target
        /// before any sub-tab is chosen.
        /// </summary>
        private ContainerViewModelBase<StitchLengthSubTab> activeViewModel;

        #endregion Fileds

        public StitchLengthContainerViewModel(SetupEditorViewModel setupEditorViewModel)
            : base(SetupEditorTab.StitchLength)
        {
            // Assigned first because PatternProjectDataViewModel and MachineDataViewModel read
            // through it.
            this.SetupEditorViewModel = setupEditorViewModel;

            StitchLengthNpSubContainerViewModel = new StitchLengthNpSubContainerViewModel(this);
            StitchLengthNpsSubContainerViewModel = new StitchLengthNpsSubContainerViewModel(this);
            StitchLengthPnpSubContainerViewModel = new StitchLengthPnpSubContainerViewModel(this);
            StitchLengthNpgkSubContainerViewModel = new StitchLengthNpgkSubContainerViewModel(this);
            // Nps and Pnp start hidden. UpdateMachineDependencies at the end of the constructor
            // shows them if the machine supports them; without a pattern collection they stay
            // hidden.
            StitchLengthNpsSubContainerViewModel.IsVisible = false;
            StitchLengthPnpSubContainerViewModel.IsVisible = false;

            switch (PatternProjectDataViewModel.ProjectKind)
            {
                // Other version (machine project kinds this version does not have):
                // case PatternProjectKind.SttProgressive6000:
                // case PatternProjectKind.GmgPoint500_GmgWorks:
                //     //stitch correction machine configuration only for STT6500 and GMGPoint500
                //     StitchLengthCorrectionSubContainerViewModel = new StitchLengthCorrectionSubContainerViewModel(this);
                //     break;
                //
                // case PatternProjectKind.GmgCompact:
                // case PatternProjectKind.GmgCompactVariabel70:
                // case PatternProjectKind.WmgVario_WmgProgressBasic:
                // case PatternProjectKind.GmgSelECT_GmgProgress:
                // case PatternProjectKind.GmgSelECTVariabel70:
                // case PatternProjectKind.WmgVarioVariabel70:
                //     {
                //         //not available for GMG COMPACT KLS 
                //         StitchLengthNpgkSubContainerViewModel.IsVisible = false;
                //         StitchLengthNpsSubContainerViewModel.IsVisible = true;
                //         StitchLengthPnpSubContainerViewModel.IsVisible = true;
                //         break;
                //     }
            }

            if(this.SetupEditorViewModel.IsUsedInTemplateEditor && this.StitchLengthCorrectionSubContainerViewModel != null)
            {
                //correction offset must be entered in the information and not in the template
                this.StitchLengthCorrectionSubContainerViewModel.IsVisible = false;
            }

            //set default
            activeViewModel = StitchLengthNpSubContainerViewModel;

            // The order of this list does not decide the displayed order, because the view below
            // sorts the entries by SortIndex.
            ContainerViewModels = new ObservableCollection<ContainerViewModelBase<StitchLengthSubTab>>
            {
                StitchLengthNpSubContainerViewModel,
                StitchLengthNpsSubContainerViewModel,
                StitchLengthPnpSubContainerViewModel,
                StitchLengthNpgkSubContainerViewModel
            };

            // Subscribes only when a pattern collection exists. Cleanup unsubscribes under the
            // same condition, so the two checks must stay matched or the handler stays attached.
            if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged +=
                    OnMachineExchange;
            }

            if (StitchLengthCorrectionSubContainerViewModel != null)
            {
                ContainerViewModels.Add(StitchLengthCorrectionSubContainerViewModel);
            }

            // The view wraps ContainerViewModels and applies the visibility filter to each entry,
            // including entries added later.
            ContainerListCollectionView = new ListCollectionView(ContainerViewModels) { Filter = ContainerViewModelBase.VisibilityFilter };
            #region SortDescriptions -------------------

            // A typed null used only inside the lambdas below, so that property names can be given
            // to the view without an instance.
            var dummyItem = (ContainerViewModelBase<StitchLengthSubTab>)null;

            ContainerListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));
            #endregion

            #region LiveSortingProperties -------------------

            // Live filtering on IsVisible lets UpdateMachineDependencies show or hide Nps and Pnp
            // in the view just by setting IsVisible, without a Refresh.
            if (ContainerListCollectionView.CanChangeLiveFiltering)
            {
                ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveFiltering = true;
            }

            if (ContainerListCollectionView.CanChangeLiveSorting)
            {
                ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveSorting = true;
            }

            #endregion

            // The tab uses the same icon as its Np sub-container.
            IconResource = StitchLengthNpSubContainerViewModel.IconResource;
            ChangeLanguage();
            // Called after ContainerViewModels and the view exist, so the first visibility result
            // is applied to entries the view already holds.
            UpdateMachineDependencies();
        }

        public override int SortIndex
        {
            get
            {
                // Sorted among the setup editor tabs by the numeric value of
                // SetupEditorTab.StitchLength.
                return (int)ContainerValue;
            }
        }

        public ListCollectionView ContainerListCollectionView { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel => this.SetupEditorViewModel.PatternProjectDataViewModel;

        /// <summary>
        /// Null when the project has no pattern collection. UpdateMachineDependencies reads this
        /// only after checking for that case.
        /// </summary>
        public IMachineDataViewModel MachineDataViewModel => PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel;
        
        /// <summary>
        /// ContainerViewModels and the view keep the instance created in the constructor, so
        /// assigning a different one here does not change the listed entry.
        /// </summary>
        public StitchLengthPnpSubContainerViewModel StitchLengthPnpSubContainerViewModel { get; set; }
        public StitchLengthCorrectionSubContainerViewModel StitchLengthCorrectionSubContainerViewModel { get; }

        public StitchLengthNpgkSubContainerViewModel StitchLengthNpgkSubContainerViewModel { get; }

        public StitchLengthNpsSubContainerViewModel StitchLengthNpsSubContainerViewModel { get; }

        public StitchLengthNpSubContainerViewModel StitchLengthNpSubContainerViewModel { get; }

        /// <summary>
        /// Setting this from outside also sets ActiveStitchLengthSubTab, so the table filter is
        /// applied whichever property the view binds to.
        /// </summary>
        public ContainerViewModelBase<StitchLengthSubTab> ActiveViewModel
        {
            get => this.activeViewModel;
            set
            {
                if (ActiveViewModel != value)
                {
                    //Stored for switching between SetupEditor-Tabs
                    //the active TableFilter shuld be set in the new ViewModel
                    this.SetupEditorViewModel.StoreActiveTableFilter();

                    // The field is written before ActiveStitchLengthSubTab is set. When that
                    // setter assigns ActiveViewModel back, the equality check above ends the
                    // recursion.
                    this.activeViewModel = value;

                    // A null value skips the sub-tab sync, because there is no ContainerValue to
                    // copy.
                    if (value != null)
                    {
                        ActiveStitchLengthSubTab = value.ContainerValue;
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public ObservableCollection<ContainerViewModelBase<StitchLengthSubTab>> ContainerViewModels { get; }

        public StitchLengthSubTab ActiveStitchLengthSubTab
        {
            get => activeStitchLengthSubTab;
            set
            {
                // The early return also ends the mutual call with the ActiveViewModel setter,
                // because the field already holds the new value by then.
                if (ActiveStitchLengthSubTab == value)
                {
                    return;
                }

                activeStitchLengthSubTab = value;

                // The filter is read once, before the switch. An editor opened as a duplicate uses
                // the separate duplicate filter from the general options.
                var tableFilter = this.SetupEditorViewModel.IsDuplicate ?
                        ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate :
                        ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;

                // Example: setting Nps stores the field, then assigns the Nps view model. That
                // setter stores the table filter and sets this property to Nps again, which
                // returns at once. Then the Nps second-length table gets the filter read above.
                switch (value)
                {
                    case StitchLengthSubTab.Np:
                        ActiveViewModel = StitchLengthNpSubContainerViewModel;
                        StitchLengthNpSubContainerViewModel.TableStitchLengthControlViewModel.ActiveTableFilter = tableFilter;
                        break;
                    case StitchLengthSubTab.Npgk:
                        ActiveViewModel = StitchLengthNpgkSubContainerViewModel;
                        StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel.ActiveTableFilter = tableFilter;
                        break;
                    case StitchLengthSubTab.Nps:
                        ActiveViewModel = StitchLengthNpsSubContainerViewModel;
                        StitchLengthNpsSubContainerViewModel.TableStitchLengthSecondControlViewModel.ActiveTableFilter = tableFilter;
                        break;
                    case StitchLengthSubTab.Correction:
                        ActiveViewModel = StitchLengthCorrectionSubContainerViewModel;
                        break;
                    case StitchLengthSubTab.Pnp:
                        ActiveViewModel = StitchLengthPnpSubContainerViewModel;
                        StitchLengthPnpSubContainerViewModel.TableReclaimingControlViewModel.ActiveTableFilter = tableFilter;
                        break;
                }

                // Runs after the switch, so the call reaches the sub-container just selected.
                ActiveViewModel.SetActiveDataContractInTransactionManager();

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Not stored, so it always reflects the currently active sub-container.
        /// </summary>
        public override IDataContract DataContract => ActiveViewModel.DataContract;
        public SetupEditorViewModel SetupEditorViewModel { get; }

        public override sealed void ChangeLanguage()
        {
            // Sub-containers are translated first, then this container's Name and Tooltip.
            ContainerViewModels.ForEach(itm => itm.ChangeLanguage());

            // ReSharper disable once StringLiteralTypo
            Name = this.Translation["SetupData_StitchLengthContainer"].ToString();
            // The tooltip is the translated command text followed by the translated hotkey for
            // StitchLengthColor in parentheses, so it also changes when the language changes.
            Tooltip = this.Translation["ShowStitchlengthColorsRibbonCommand"].ToString() + " (" + HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.StitchLengthColor, typeof(IHotkeyConfigurationMainWindowViewModel)).TranslatedText + ")";
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Returns the active sub-container's result for the hotkey.
            return ActiveViewModel.HandleHotKey(e);
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            ActiveViewModel.HandlePreviewKeyUp(e);
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            ActiveViewModel.HandlePreviewKeyDown(e);
        }

        public override void Cleanup()
        {
            // Same condition as the subscription in the constructor, so the handler is removed
            // exactly when it was added.
            if (this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.SetupEditorViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchange;
            }

            StitchLengthNpSubContainerViewModel.Cleanup();
            StitchLengthNpsSubContainerViewModel.Cleanup();
            StitchLengthPnpSubContainerViewModel.Cleanup();
            StitchLengthNpgkSubContainerViewModel.Cleanup();
            StitchLengthCorrectionSubContainerViewModel?.Cleanup();
        }

        /// <summary>
        /// Reruns the visibility update whenever the machine is exchanged, so Nps and Pnp follow
        /// the new machine's settings.
        /// </summary>
        private void OnMachineExchange(object sender, EventArgs e)
        {
            UpdateMachineDependencies();
        }

        private void UpdateMachineDependencies()
        {
            // Without a pattern collection, nothing is changed and the sub-containers keep their
            // current visibility.
            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                // Both flags are read fresh on each call and overwrite the previous visibility.
                // Example: a machine with second stitch length but no reclaiming shows Nps and
                // hides Pnp. Npgk is not touched here.
                var isNps = MachineDataViewModel.MachineSystemViewModel.IsSecondStitchLength;
                var isPnp = MachineDataViewModel.MachineSystemViewModel.IsReclaiming;

                StitchLengthNpsSubContainerViewModel.IsVisible = isNps;
                StitchLengthPnpSubContainerViewModel.IsVisible = isPnp;
            }
        }

        internal override void CommitTableEditBeforeClose()
        {
            // The null-conditional call does nothing if ActiveViewModel was set to null.
            ActiveViewModel?.CommitTableEditBeforeClose();
        }
    }
}
