using System;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

[Guid("5195D9BD-5C25-44F0-A8B0-F5520F7B0FF7")]
public interface IProgressBarDialog : IDialogBase, ICleanup, IHotKeyClient
{
    /// <summary>
    /// The work run while the progress bar shows.
    /// </summary>
    Action ToDo { get; set; }
}

/// <summary>
/// Progress dialog that tracks a process made of named sub-steps.
/// </summary>
[Guid("E1B50D9C-4BEF-4FF8-8B22-319D52B65AAE")]
public interface IProcessProgressBarDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(Process process);

    /// <summary>
    /// Returns a sub-step by its index within the process.
    /// </summary>
    SubProcess GetProcess(int subProcess);

    void StartProcess(SubProcess processName);
}

public enum ProcessName
{
    OpenFabricViewExpandedProcess,
    OpenPatternReport,
    /// <summary>
    /// Opening a fabric view of any state (technic or expanded); the fabric view's own
    /// initialisation step reports under it.
    /// </summary>
    OpenFabricView,
    /// <summary>
    /// A step outside any named process: the fabric view's first display start reports under it.
    /// </summary>
    Unknown
}

/// <summary>
/// Sub-steps of opening the fabric view, listed in the order they run.
/// </summary>
public enum SubProcesses_OpenFabricView
{
    Expand,
    InitAndReadData,
    StartDisplay,
    /// <summary>
    /// A step no process lists: the fabric view's first display start reports under it.
    /// </summary>
    Unknown,
    /// <summary>
    /// The last step of opening the expanded fabric view from the pattern ribbon (its process
    /// lists it third, after the data read and the display start).
    /// </summary>
    CheckNds
}

public enum SubProcesses_OpenPatternReport
{
    Create
}

/// <summary>
/// Lifecycle of a step; NotStarted is the default.
/// </summary>
public enum ProcessState
{
    NotStarted,
    Working,
    Finished
}
