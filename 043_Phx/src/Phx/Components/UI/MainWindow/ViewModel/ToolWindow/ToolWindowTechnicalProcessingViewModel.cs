using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.TechnicalProcessing;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// ToolWindow für TechnicalProcessing
    /// </summary>
    public class ToolWindowTechnicalProcessingViewModel : ToolWindowViewModelBase<TechnicalProcessingControlViewModel>, IToolWindowTechnicalProcessingViewModel
    {
        /// <summary>
        /// Konstruktor des ToolWindow für TechnicalProcessing.
        /// </summary>
        /// <param name="mainWindowViewModel">MainWindowViewModel, das dieses ToolWindow erstellt hat.</param>
        /// <param name="getTechnicalProcessingControlViewModel">ViewModel der TableControl.</param>
        public ToolWindowTechnicalProcessingViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TechnicalProcessingControlViewModel> getTechnicalProcessingControlViewModel)
            : base(mainWindowViewModel, ToolWindowType.TechnicalProcessing, getTechnicalProcessingControlViewModel)
        {
        }
    }
}
