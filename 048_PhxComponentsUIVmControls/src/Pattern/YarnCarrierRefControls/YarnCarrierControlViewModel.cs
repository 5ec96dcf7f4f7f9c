using System;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.HelpTopics;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.FournisseurGrouping;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.ViewModel;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls
{
    /// <summary>
    /// Links this panel to the yarn carrier help topic.
    /// </summary>
    [HelpTopic(HelpTopicId.Yarncarrier)]
    public class YarnCarrierControlViewModel : ToolWindowContentViewModelBase
    {
        #region public YarnCarrierControlViewModel(IRecolorSlimStateViewModel recolorSlimStateViewModel, IUpdateRecolorSlimStateService updateRecolorSlimStateService)

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnCarrierControlViewModel"/> class.
        /// </summary>
        public YarnCarrierControlViewModel(IRecolorSlimStateViewModel recolorSlimStateViewModel, IUpdateRecolorSlimStateService updateRecolorSlimStateService)
        {
            // This constructor observes configuration and tandem changes and the color table; the
            // order-only constructor below does none of this and is always disabled.
            PatternCollectionViewModel = recolorSlimStateViewModel.OrderDataViewModel.PatternCollectionViewModel;

            YarnCarriersDataViewModel = new YarnCarriersDataViewModel(recolorSlimStateViewModel, updateRecolorSlimStateService);
            
            UpdateStateSenAndYlrTab();

            TableColorParameterControlViewModel = new TableColorParameterControlViewModel(PatternCollectionViewModel.PatternProjectDataViewModel.TableColorParameterViewModel);

            // The other version disabled the panel for an out-of-date recolor state (none here).
            IsEnabled = true; // other version: IsEnabled = !(YarnCarriersDataViewModel.RecolorSlimStateViewModel.StateInformation == RecolorSlimStateInformation.OutOfDate) (no such state here)

            TableColorParameterControlViewModel.UpdateRecolorSlimStateService = updateRecolorSlimStateService;

            // Observation is paired with StopObserve in Cleanup.
            TableColorParameterControlViewModel.StartObserve();

            // Both subscriptions hold this instance alive through the source objects until Cleanup
            // removes them.
            PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += OnConfigurationChanged;

            PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Tandem.DataChanged += TandemOnDataChanged;

            FournisseurGroupingControlViewModel = new FournisseurGroupingControlViewModel(recolorSlimStateViewModel.OrderDataViewModel.PatternCollectionViewModel, recolorSlimStateViewModel.OrderDataViewModel);
        }

        #endregion

        #region public YarnCarrierControlViewModel(IOrderDataViewModel orderDataViewModel)

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnCarrierControlViewModel"/> class.
        /// </summary>
        public YarnCarrierControlViewModel(IOrderDataViewModel orderDataViewModel)
        {
            // No subscriptions, color table or grouping are created here, so those properties stay
            // null.
            PatternCollectionViewModel = orderDataViewModel.PatternCollectionViewModel;

            YarnCarriersDataViewModel = new YarnCarriersDataViewModel(orderDataViewModel);

            UpdateStateSenAndYlrTab();

            // The panel is always read-only when built this way.
            IsEnabled = false;
        }

        #endregion
        #region public bool IsEnabled {get;}

        /// <summary>
        /// Gets a value indicating whether YarnCarrier combination is active.
        /// </summary>
        public bool IsEnabled { get; }

        #endregion

        #region public bool IsTabSenKnittingAreasEnabled

        /// <summary>
        /// Gets a value indicating whether sen-knitting-Areas is active.    
        /// </summary>
        public bool IsTabSenKnittingAreasEnabled
        {
            get => isTabSenKnittingAreasEnabled;
            set
            {
                if (isTabSenKnittingAreasEnabled == value)
                    return;

                isTabSenKnittingAreasEnabled = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public bool IsTabYlrEnabled

        /// <summary>
        /// Gets a value indicating whether TabYlr is active.    
        /// </summary>
        public bool IsTabYlrEnabled
        {
            get => isTabYlrEnabled;
            set
            {
                if (isTabYlrEnabled == value)
                    return;

                isTabYlrEnabled = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public bool IsTandemMc

        /// <summary>
        /// Gets a value indicating whether tandem is active.    
        /// </summary>
        public bool IsTandemMc
        {
            get => isTandemMc;
            set
            {
                if (IsTandemMc == value)
                    return;

                isTandemMc = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public bool ShowTandem

        /// <summary>
        /// Gets a value indicating whether tandem is active.    
        /// </summary>
        public bool ShowTandem
        {
            get => showTandem;
            set
            {
                if (ShowTandem == value)
                    return;

                showTandem = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public string TabSenKnittingAreasInfo

        /// <summary>
        /// Gets or sets the tooltip in the tab SenKnittingAreas.    
        /// </summary>
        public string TabSenKnittingAreasInfo
        {
            get => tabSenKnittingAreasInfo;
            set
            {
                if (TabSenKnittingAreasInfo == value)
                    return;

                tabSenKnittingAreasInfo = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        /// <summary>
        /// Gets the pattern collection view model.
        /// </summary>
        public IPatternCollectionViewModel PatternCollectionViewModel { get; }

        #endregion

        #region public YarnCarriersDataViewModel YarnCarriersDataViewModel {get;}

        /// <summary>
        /// Gets the YarnCarriers view model.
        /// </summary>
        public YarnCarriersDataViewModel YarnCarriersDataViewModel { get; }

        #endregion

        #region public FournisseurGroupingControlViewModel FournisseurGroupingControlViewModel { get; }

        /// <summary>
        /// Gets the fournisseur grouping control view model.
        /// </summary>
        public FournisseurGroupingControlViewModel FournisseurGroupingControlViewModel { get; }

        #endregion

        #region public TableColorParameterControlViewModel TableColorParameterControlViewModel { get; }

        /// <summary>
        /// Gets table ColorParameter control view model.
        /// </summary>
        public TableColorParameterControlViewModel TableColorParameterControlViewModel { get; }

        #endregion

        #region public bool IsColorParameterExpanded

        /// <summary>
        /// Gets or sets a value indicating whether the ColorParameter is expanded.
        /// </summary>
        public bool IsColorParameterExpanded
        {
            get => isColorParameterExpanded;
            set
            {
                if (isColorParameterExpanded == value)
                    return;
                isColorParameterExpanded = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region public override void Cleanup()

        /// <summary>
        /// Cleans up this instance.
        /// </summary>
        /// <remarks>
        /// Called when the HotView item this ViewModel is related to is unregistered.
        /// </remarks>
        public override void Cleanup()
        {
            YarnCarriersDataViewModel?.Cleanup();
            FournisseurGroupingControlViewModel?.Cleanup();

            // Both handlers must be detached here or the configuration and machine objects keep
            // this view model alive.
            PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= OnConfigurationChanged;
            PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.Tandem.DataChanged -= TandemOnDataChanged;

            if (TableColorParameterControlViewModel != null)
            {
                TableColorParameterControlViewModel.StopObserve();

                // Undo tasks of the color table are removed before it is cleaned up, so no undo
                // step refers to a disposed table.
                TransactionManagerInstance.RemoveTaskOfGroup(TableColorParameterControlViewModel.UndoGroupId);
                TableColorParameterControlViewModel.Cleanup();
            }

            base.Cleanup();
        }

        #endregion

        #region public override bool HandleHotKey(KeyEventArgs e)

        /// <summary>
        /// Handles the hot key.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // The carrier data gets the key first; the color table sees it only if it was not
            // handled.
            bool isHotKeyHandled = YarnCarriersDataViewModel.HandleHotKey(e);

            if (!isHotKeyHandled)
                isHotKeyHandled = TableColorParameterControlViewModel?.HandleHotKey(e) ?? false;

            return isHotKeyHandled;
        }

        #endregion

        #region public override void HandlePreviewKeyUp(KeyEventArgs e)

        /// <summary>
        /// Handles the key up.
        /// </summary>
        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            // This is null when built from the order-only constructor.
            TableColorParameterControlViewModel?.HandlePreviewKeyUp(e);
        }

        #endregion

        #region private void UpdateStateSenAndYlrTab()

        /// <summary>
        /// Works out which of the sen-knitting and Ylr tabs is enabled from the comb usage, clamp,
        /// tandem availability and activity, and the SensUsed value.
        /// </summary>
        private void UpdateStateSenAndYlrTab()
        {
            var combuse = false; // other version: PatternCollectionViewModel.ConfigurationDataViewModel.CombUsage == CombUsage.Ylr (no Ylr comb usage here)
            var useclamp = PatternCollectionViewModel.ConfigurationDataViewModel.UseClamp;
            IsTandemMc = PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsAvailable;
            var ismactive = PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsEnabled;
            // Tandem settings are shown only on an available, active tandem machine that is not in
            // Ylr comb mode.
            ShowTandem = IsTandemMc && ismactive && !combuse;
            // Ylr comb or clamp on a non-tandem machine disables both tabs and explains why in the
            // tooltip.
            if ((combuse  || useclamp)  && !IsTandemMc)
            {
                TabSenKnittingAreasInfo = Translation["YarnCarrierDialog_NoSenTab_InfoToolTip"].ToString();
                IsTabSenKnittingAreasEnabled = false;
                IsTabYlrEnabled = false;
            }
            else if (IsTandemMc && ismactive)
            {
                // On an active tandem machine exactly one tab is enabled: Ylr when SensUsed is 1,
                // otherwise sen-knitting.
                if (PatternCollectionViewModel.ConfigurationDataViewModel.SensUsed == 1)
                {
                    IsTabYlrEnabled = true;
                    IsTabSenKnittingAreasEnabled = false;
                }
                else
                {
                    IsTabYlrEnabled = false;
                    IsTabSenKnittingAreasEnabled = true;
                }
            }
            else
            {
                // Otherwise sen-knitting needs more than one sens, and Ylr stays disabled.
                if (PatternCollectionViewModel.ConfigurationDataViewModel.SensUsed > 1)
                {
                    IsTabSenKnittingAreasEnabled = true;
                    IsTabYlrEnabled = false;
                }
                else
                {
                    IsTabSenKnittingAreasEnabled = false;
                    IsTabYlrEnabled = false;
                }
            }
        }

        #endregion

        #region private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)

        /// <summary>
        /// This event handler updates the data in the viewmodel, when the desired data has changed in the configuration data viewmodel.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            switch (e.Argument)
            {
                // Other configuration changes do not affect tab availability.
                case ConfigurationProperties.SensUsed:
                    UpdateStateSenAndYlrTab();
                    break;
            }
        }

        #endregion

        private void TandemOnDataChanged(object sender, EventArgs<TandemProperties> e)
        {
            switch (e.Argument)
            {
                // Only availability is watched; a change to the tandem enabled state alone does
                // not recompute the tabs.
                // case TandemProperties.IsAvailable: (other version: availability raises no change here)
                //     UpdateStateSenAndYlrTab();
                //     break;
            }
        }
 
        private bool isTabSenKnittingAreasEnabled;
        private bool isTabYlrEnabled;
        private bool isTandemMc;
        private bool showTandem;
        private string tabSenKnittingAreasInfo;
        /// <summary>
        /// The color-parameter section starts expanded.
        /// </summary>
        private bool isColorParameterExpanded = true;
    }
}
