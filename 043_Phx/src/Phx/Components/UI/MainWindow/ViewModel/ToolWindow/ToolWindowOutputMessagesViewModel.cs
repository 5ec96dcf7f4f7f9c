/*
 * Hosts the output message list as a tool window that opens itself when the output message service
 * reports a change. The constructor subscribes to the service's change event and Cleanup
 * unsubscribes again, so Cleanup has to run for the handler to be detached.
 */
using Phx.Components.Base.BaseModelTypes;
using Phx.Components.Base.OutputMessages;
using Phx.Components.Base.Tools.Guid;
using Phx.Components.Business;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Output;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow;

public class ToolWindowOutputMessagesViewModel : ToolWindowViewModelBase<OutputControlViewModel>, IToolWindowOutputMessagesViewModel
{
    public ToolWindowOutputMessagesViewModel(MainWindowViewModelBase mainWindowViewModel, Func<OutputControlViewModel> viewModel) : base(mainWindowViewModel, ToolWindowType.OutputMessages, viewModel)
    {
        // When no service instance is returned, nothing is subscribed and the window never opens
        // automatically.
        IOutputMessageService? service = DependencyInjectionFactory.GetInstance<IOutputMessageService>();
        if (service != null)
        {
            service.OutputMessagesChanged += this.OutputMessageService_OutputMessagesChanged;
        }
    }

    public override void Cleanup()
    {
        this.ToolWindowContentViewModel?.Cleanup();

        var service = DependencyInjectionFactory.GetInstance<IOutputMessageService>();
        if (service != null)
        {
            // Detaching stops the service's event from holding on to and calling into this
            // instance after cleanup.
            service.OutputMessagesChanged -= this.OutputMessageService_OutputMessagesChanged;
        }
        base.Cleanup();
    }

    private void OutputMessageService_OutputMessagesChanged(object? sender, EventArgs e)
    {
        // Only a closed window is shown; an open one is left as it is on each further change.
        if (!this.IsOpen)
        {
            this.Show();
        }
    }
}
