using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.KnittingRange;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window KnittingRange.
    /// </summary>
    public class ToolWindowKnittingRangeViewModel : ToolWindowViewModelBase<TableKnittingRangeControlViewModel>, IToolWindowKnittingRangeViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowKnittingRangeViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableKnittingRangeControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.KnittingRange, viewModel)
        {
        }
    }
}
