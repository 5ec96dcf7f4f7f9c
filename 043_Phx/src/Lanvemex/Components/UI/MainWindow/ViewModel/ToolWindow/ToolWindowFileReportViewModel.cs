using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.ImportReport;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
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
