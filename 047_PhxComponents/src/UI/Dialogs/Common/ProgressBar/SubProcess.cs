/*
 * A progress entry for one step inside a Process, named by any enum value.
 */
using System;

namespace Phx.Components.UI.Dialogs.Common.ProgressBar;

public class SubProcess : ProcessBase
{
    #region Constructors

    public SubProcess(Enum processName)
    {
        SubProcessName = processName;
    }

    #endregion

    public Enum SubProcessName { get; set; }
}
