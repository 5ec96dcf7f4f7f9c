/*
 * Runs the Sintral tab of the setup editor. It builds the print and function-call sub-containers
 * and shows them through a ListCollectionView that is sorted by SortIndex and filtered by
 * visibility. It also tracks which sub-container is active. ActiveViewModel and
 * ActiveSintralSubTab keep each other in step: each setter writes its own field before it sets the
 * other property, so the calls between them end after one round. DataContract, the key handlers
 * and the close-time edit commit go to the active sub-container. Cleanup and ChangeLanguage go to
 * the sub-containers.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer
{
    /// <summary>
    /// Apart from SortIndex, each override here hands its work to one or more sub-containers, or
    /// does that work before its own step.
    /// </summary>
    public class SintralContainerViewModel : ContainerViewModelBase<SetupEditorTab>
    {
        #region Fileds

        private SintralSubTab activeSintralSubTab;
        /// <summary>
        /// Starts as the print sub-container, so DataContract and the key handlers have a target
        /// before any sub-tab is chosen.
        /// </summary>
        private ContainerViewModelBase<SintralSubTab> activeViewModel;

        #endregion Fileds

        public SintralContainerViewModel(SetupEditorViewModel setupEditorViewModel)
            : base(SetupEditorTab.Sintral)
        {
            // Assigned first because PatternProjectDataViewModel, MachineDataViewModel and the
            // ActiveViewModel setter all read through this reference.
            this.SetupEditorViewModel = setupEditorViewModel;

            SintralFunctionCallSubContainerViewModel = new SintralFunctionCallSubContainerViewModel(this);
            SintralPrintSubContainerViewModel = new SintralPrintSubContainerViewModel(this);

            if (false /* other version: PatternProjectDataViewModel.ProjectKind is PatternProjectKind.SttProgressive6000 or PatternProjectKind.GmgPoint500_GmgWorks */)
            {
                SintralGlobalFunctionSubContainerViewModel = new SintralGlobalFunctionSubContainerViewModel(this);
            }

            //set default
            activeViewModel = SintralPrintSubContainerViewModel;

            // The order of this list does not decide the displayed order, because the view below
            // sorts the entries by SortIndex.
            ContainerViewModels = new ObservableCollection<ContainerViewModelBase<SintralSubTab>>
            {
                SintralPrintSubContainerViewModel,
                SintralFunctionCallSubContainerViewModel
            };

            if (SintralGlobalFunctionSubContainerViewModel != null)
            {
                ContainerViewModels.Add(SintralGlobalFunctionSubContainerViewModel);
            }

            // The view wraps ContainerViewModels, so entries added to the collection later also
            // pass through this visibility filter.
            ContainerListCollectionView = new ListCollectionView(ContainerViewModels) { Filter = ContainerViewModelBase.VisibilityFilter };
            #region SortDescriptions -------------------

            // A typed null used only inside the lambdas below, so that the SortIndex and IsVisible
            // property names can be given to the view without an instance.
            var dummyItem = (ContainerViewModelBase<SintralSubTab>)null;

            ContainerListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.SortIndex), ListSortDirection.Ascending));
            #endregion

            #region LiveSortingProperties -------------------

            // With live filtering on IsVisible, a sub-container that changes its IsVisible is
            // shown or hidden without a manual Refresh of the view. The guard skips this when the
            // view does not allow live filtering to be changed.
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

            IconResource = "FabricPieceTransitionSintral16";
            // Called last because it iterates ContainerViewModels, which must already exist.
            // ChangeLanguage is sealed, so this call from the constructor cannot reach an override
            // in a derived class.
            ChangeLanguage();
        }

        public override int SortIndex
        {
            get
            {
                // Uses the numeric value of SetupEditorTab.Sintral, so this tab's place among the
                // setup editor tabs follows the enum values.
                return (int)ContainerValue;
            }
        }

        public ListCollectionView ContainerListCollectionView { get; }

        /// <summary>
        /// Null when the project has no pattern collection; callers must allow for that.
        /// </summary>
        public IMachineDataViewModel MachineDataViewModel => PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel;

        public IPatternProjectDataViewModel PatternProjectDataViewModel => this.SetupEditorViewModel.PatternProjectDataViewModel;

        public SintralFunctionCallSubContainerViewModel SintralFunctionCallSubContainerViewModel { get; }

        public SintralGlobalFunctionSubContainerViewModel SintralGlobalFunctionSubContainerViewModel { get; }

        public SintralPrintSubContainerViewModel SintralPrintSubContainerViewModel { get; }

        /// <summary>
        /// Setting this from outside also updates ActiveSintralSubTab, so either property can be
        /// used to switch sub-tabs.
        /// </summary>
        public ContainerViewModelBase<SintralSubTab> ActiveViewModel
        {
            get => this.activeViewModel;
            set
            {
                if (ActiveViewModel != value)
                {
                    //Stored for switching between SetupEditor-Tabs
                    //the active TableFilter shuld be set in the new ViewModel
                    this.SetupEditorViewModel.StoreActiveTableFilter();

                    // The field is written before ActiveSintralSubTab is set. When that setter
                    // assigns ActiveViewModel back, the equality check above sees the same value
                    // and stops the recursion.
                    this.activeViewModel = value;

                    // A null value skips the sub-tab sync, because there is no ContainerValue to
                    // copy.
                    if (value != null)
                    {
                        ActiveSintralSubTab = value.ContainerValue;
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public ObservableCollection<ContainerViewModelBase<SintralSubTab>> ContainerViewModels { get; }

        /// <summary>
        /// Example: setting FunctionCall stores the field, then assigns the function-call view
        /// model. That setter stores the table filter and sets its field, then sets this property
        /// to FunctionCall again, which returns at once as unchanged. Control then comes back here
        /// to activate the data contract.
        /// </summary>
        public SintralSubTab ActiveSintralSubTab
        {
            get => activeSintralSubTab;
            set
            {
                if (ActiveSintralSubTab != value)
                {
                    activeSintralSubTab = value;

                    switch (value)
                    {
                        case SintralSubTab.FunctionCall:
                            ActiveViewModel = SintralFunctionCallSubContainerViewModel;
                            break;

                        case SintralSubTab.SintralPrint:
                            ActiveViewModel = SintralPrintSubContainerViewModel;
                            break;

                        case SintralSubTab.SintralGlobalFunction:
                            ActiveViewModel = SintralGlobalFunctionSubContainerViewModel;
                            break;
                    }

                    // Runs after the switch, so the call reaches the sub-container that was just
                    // selected and not the one that was active before.
                    ActiveViewModel.SetActiveDataContractInTransactionManager();

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Not stored, so it always reflects whichever sub-container is currently active.
        /// </summary>
        public override IDataContract DataContract => ActiveViewModel.DataContract;
        public SetupEditorViewModel SetupEditorViewModel { get; }

        public override void Cleanup()
        {
            SintralFunctionCallSubContainerViewModel.Cleanup();
            SintralPrintSubContainerViewModel.Cleanup();
            SintralGlobalFunctionSubContainerViewModel?.Cleanup();
        }

        public override sealed void ChangeLanguage()
        {
            // The sub-containers are translated first, then this container's own Name is set from
            // its translation key.
            ContainerViewModels.ForEach(itm => itm.ChangeLanguage());

            // ReSharper disable once StringLiteralTypo
            Name = this.Translation["SetupData_SintralContainer"].ToString();
        }


        /// <summary>
        /// Returns the active sub-container's result, so this tab reports a hotkey as handled only
        /// when that sub-container does.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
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

        internal override void CommitTableEditBeforeClose()
        {
            // The null-conditional call does nothing if ActiveViewModel was set to null.
            ActiveViewModel?.CommitTableEditBeforeClose();
        }
    }
}
