/*
 * Shows the statistics tool in a dialog window backed by a StatisticsToolDialogViewModel. Either
 * Init overload builds that view model, can select a main tab and a sub tab, binds it as
 * DataContext, calls InitViewModel and then restores the saved window position and size. On close,
 * the current position, size and window state are written back through IInterProcessData, and
 * Cleanup releases the view model.
 */
using System;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.StatisticsTool
{
    public partial class StatisticsToolDialog : DialogBase, IStatisticsToolDialog
    {
        /// <summary>
        /// Created by Init; it stays null before Init and again after Cleanup, which is why Cleanup
        /// uses a null-conditional call.
        /// </summary>
        private StatisticsToolDialogViewModel viewModel;
        public StatisticsToolDialog()
        {
            this.InitializeComponent();
        }

        public override void Cleanup()
        {
            this.viewModel?.Cleanup();
            this.viewModel = null;
            base.Cleanup();
        }

        /// <summary>
        /// Unlike the other overload, this one always applies the main tab. An activeSubTab of -1
        /// leaves the view model's own sub tab selection in place.
        /// </summary>
        public void Init(IStateDataBase stateData, IStatisticsToolDataStorage statisticsToolDataStorage, 
            IPatternProjectDataViewModel patternProjectDataViewModel, StatisticsToolTab activeMainTab, int activeSubTab, bool isSelection)
        {
            this.viewModel = new StatisticsToolDialogViewModel(stateData, patternProjectDataViewModel, statisticsToolDataStorage, isSelection);
            this.viewModel.StatisticsToolViewModel.ActiveMainTab = activeMainTab;
            if (activeSubTab != -1)
            {
                this.viewModel.StatisticsToolViewModel.SetSubTab(activeSubTab);
            }
            this.DataContext = this.viewModel;
            
            this.InitViewModel();
            this.LoadDialogSize();
        }

        /// <summary>
        /// A null activeMainTab and an activeSubTab of -1 both leave the view model's defaults
        /// untouched, so a caller may pass only the first three arguments.
        /// </summary>
        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateData, bool isDuplicate, StatisticsToolTab? activeMainTab = null, 
            int activeSubTab = -1)
        {
            this.viewModel = new StatisticsToolDialogViewModel(patternProjectDataViewModel, stateData, isDuplicate);
            if (activeMainTab.HasValue)
            {
                this.viewModel.StatisticsToolViewModel.ActiveMainTab = activeMainTab.Value;
            }
            if (activeSubTab != -1)
            {
                this.viewModel.StatisticsToolViewModel.SetSubTab(activeSubTab);
            }
            this.DataContext = this.viewModel;

            this.InitViewModel();
            this.LoadDialogSize();
        }

        protected override void OnClosed(EventArgs e)
        {
            this.SaveDialogSize();
            base.OnClosed(e);
        }

        /// <summary>
        /// Both Init overloads read the same stored position, the one SaveDialogSize writes, so any
        /// instance of this dialog opens with the last saved placement.
        /// </summary>
        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetStatisticsDuplicateDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetStatisticsDuplicateDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }
}
