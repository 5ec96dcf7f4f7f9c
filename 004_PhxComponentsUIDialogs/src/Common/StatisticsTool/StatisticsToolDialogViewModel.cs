using Phx.Components.Data.PatternData.State;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.StatisticsTool;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.StatisticsTool
{
    /// <summary>
    /// View model of the statistics dialog: it holds the statistics tool of one state, either as a
    /// duplicate of an open statistics tool window (sharing its data storage) or on its own.
    /// </summary>
    public class StatisticsToolDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// The duplicate of an open statistics tool: it shares that tool's data storage and its
        /// choice to count only the selection.
        /// </summary>
        public StatisticsToolDialogViewModel(IStateDataBase stateData, IPatternProjectDataViewModel patternProjectDataViewModel,
            IStatisticsToolDataStorage statisticsToolDataStorage, bool isSelection)
        {
            StatisticsToolViewModel = new StatisticsToolViewModel(stateData, patternProjectDataViewModel, statisticsToolDataStorage, true, isSelection);
        }

        public StatisticsToolDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateData, bool isDuplicate)
        {
            StatisticsToolViewModel = new StatisticsToolViewModel(patternProjectDataViewModel, stateData, isDuplicate);
        }

        public StatisticsToolViewModel StatisticsToolViewModel { get; }

        public override void Cleanup()
        {
            StatisticsToolViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
