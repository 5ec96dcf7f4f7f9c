/*
 * Runs a piece of work either directly or as a tracked step of the open process progress dialog.
 * The work is tracked only when a dialog container service exists, the dialog is open and it has
 * an entry for the given sub-process; in every other case the action simply runs on its own and no
 * progress is shown.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Common.ProgressBar;
using System;

namespace Phx.Components.UI.ApplicationService.ProcessProgressBar;

internal class ProcessProgressBarService : IProcessProgressBarService
{
	public ProcessProgressBarService(ApplicationService applicationService)
    {
		ApplicationService = applicationService;
    }

	public ApplicationService ApplicationService { get; }

	public void StartProgress(ProcessName processName, Enum subProcess, Action todo, Func<(double, int)>? update = null)
	{
		if (ApplicationService.DialogContainerService is null)
		{
			todo();
		}
		else
		{
			IProcessProgressBarDialog? processProgressBarDialog;
			bool isProgressBarVisible = ApplicationService.DialogContainerService.ProcessProgressBarDialogService.IsDialogOpen(out processProgressBarDialog);
			// The enum's underlying value is the index, so a member whose value is 3 selects the
			// dialog's process at index 3.
			int index = Convert.ToInt32(subProcess);
			SubProcess? currentSubProcess = processProgressBarDialog?.GetProcess(index);
			if (isProgressBarVisible is false || currentSubProcess is null)
			{
				todo();
			}
			else
			{
				currentSubProcess.State = ProcessState.Working;
				currentSubProcess.ProgressBarUpdate = update;
				currentSubProcess.ToDo = todo;
				processProgressBarDialog?.StartProcess(currentSubProcess);
				// The state becomes Finished as soon as StartProcess returns.
				currentSubProcess.State = ProcessState.Finished;
			}
		}
	}
}
