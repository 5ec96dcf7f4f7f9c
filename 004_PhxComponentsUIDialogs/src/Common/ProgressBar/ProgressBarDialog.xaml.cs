using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

/// <summary>
/// Shows a running progress bar while ToDo runs on a worker thread and closes itself when it is
/// done, so DoModal returns once the work is finished. An exception of the work is raised again
/// on the dispatcher after the dialog has closed.
/// </summary>
public partial class ProgressBarDialog : DialogBase, IProgressBarDialog, IPrepareHelpProgressBarDialog
{
    private bool isStarted;

    public ProgressBarDialog()
    {
        InitializeComponent();
        ContentRendered += OnContentRendered;
    }

    /// <summary>
    /// The work run while the progress bar shows.
    /// </summary>
    public Action ToDo { get; set; }

    private async void OnContentRendered(object sender, EventArgs e)
    {
        if (isStarted)
        {
            return;
        }

        isStarted = true;
        ExceptionDispatchInfo failure = null;
        try
        {
            if (ToDo != null)
            {
                await Task.Run(ToDo);
            }

            ExitState = DialogExitState.OK;
        }
        catch (Exception exception)
        {
            failure = ExceptionDispatchInfo.Capture(exception);
        }

        Close();
        if (failure != null)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(failure.Throw));
        }
    }
}
