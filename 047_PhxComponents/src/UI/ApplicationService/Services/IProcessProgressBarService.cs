/*
 * Contract to run an action under a named progress process, with an optional callback that yields
 * a percent and an index.
 */
using System;

namespace Phx.Components.UI.ApplicationService.Services;

public interface IProcessProgressBarService
{
    void StartProgress(Phx.Components.UI.Dialogs.Common.ProgressBar.ProcessName processName, Enum subProcess, Action todo, Func<(double Percent, int Index)>? update = null);
}
