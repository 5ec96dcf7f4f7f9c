using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the StatisticsToolDialog (dialog of several data items at once); implemented by the main window's StatisticsToolDialogService.
/// </summary>
public interface IStatisticsToolDialogService : IMultipleDialogServiceBase<IStatisticsToolDialog, IStateDataBase>
{
}
