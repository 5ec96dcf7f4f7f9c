/*
 * Creates statistics tool dialogs for MultipleDialogServiceBase, using state data as the data
 * type. Each dialog is resolved from the dependency injection factory and initialised with the
 * given state data and the parent's pattern project view model, read at creation time.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.Data.PatternData.State;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class StatisticsToolDialogService : MultipleDialogServiceBase<IStatisticsToolDialog, IStateDataBase>, IStatisticsToolDialogService
    {
        public StatisticsToolDialogService(DialogContainerService parent)
        {
            Parent = parent;
        }

        public DialogContainerService Parent { get; }

        protected override IStatisticsToolDialog CreateAndInitDialog(IStateDataBase data)
        {
            var statisticsToolDialog = GetInstance<IStatisticsToolDialog>();
            // The last three arguments are fixed for every dialog this service opens.
            statisticsToolDialog.Init(Parent.PatternProjectDataViewModel, data, false, null, -1);
            return statisticsToolDialog;
        }
    }
}
