using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Common.ImportReport;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window File Report.
    /// </summary>
    public class ToolWindowFileReportViewModel : ToolWindowViewModelBase<ImportReportViewModel>, IToolWindowFileReportViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowFileReportViewModel(MainWindowViewModelBase mainWindowViewModel, Func<ImportReportViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.FileReport, viewModel)
        {
        }
    }
}
