using System;
using Lanvemex.Components.UI.ApplicationService.Services;
using Lanvemex.Components.UI.MainWindow.ViewModel.MainWindow;
using Lanvemex.Components.UI.VmControls.Common.Tables.KnittingRange;

namespace Lanvemex.Components.UI.MainWindow.ViewModel.ToolWindow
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
