/*
 * A top-level progress entry that names its main process and can own a list of SubProcess entries.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

public class Process : ProcessBase
{
    #region Constructors

    public Process(ProcessName processName)
    {
        MainProcessName = processName;
    }

    #endregion

    public ProcessName MainProcessName { get; set; }
    public List<SubProcess> SubProcesses { get; set; }
    /// <summary>
    /// False when SubProcesses is null, which it is until assigned, or when it is empty.
    /// </summary>
    public bool HasSubProcesses => SubProcesses is not null and {Count: > 0};
}
