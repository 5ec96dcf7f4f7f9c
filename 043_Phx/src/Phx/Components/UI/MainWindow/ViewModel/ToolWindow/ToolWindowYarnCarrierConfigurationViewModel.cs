using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierConfiguration;
using System;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{

    /// <summary>
    /// ToolWindow für die Garn-Verstellung.
    /// </summary>
    public class ToolWindowYarnCarrierConfigurationViewModel : ToolWindowViewModelBase<YarnCarrierConfigurationViewModel>, IToolWindowYarnCarrierConfigurationViewModel
    {

        /// <summary>
        /// Konstruktor der ToolWindow für die Garn-Verstellung.
        /// </summary>
        /// <param name="mainWindowViewModel">MainWindowViewModel, das dieses ToolWindow erstellt hat.</param>
        /// <param name="viewModel">ViewModel der Tables.</param>
        public ToolWindowYarnCarrierConfigurationViewModel(MainWindowViewModelBase mainWindowViewModel, Func<YarnCarrierConfigurationViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.YarnCarrierConfiguration, viewModel)
        {
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // The content view model is only cleaned up if it was ever created, so cleanup does
            // not create it just to dispose it.
            if (IsViewModelInitialized)
            {
                ToolWindowContentViewModel.Cleanup();
            }
            // Runs after the content cleanup so the base class tears down last.
            base.Cleanup();
        }
    }
}
