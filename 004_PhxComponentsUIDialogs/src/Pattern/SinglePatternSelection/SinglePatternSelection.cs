/*
 * Defines workflow steps and a bit-flag status; NoError is 0, and NoTechnicState | NoSintral
 * combines to 6.
 */
using System;
using System.Windows.Threading;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
    public enum WorkflowPart { None, TechnicProcessing, CreateSintral, SintralCheck, Export };

    [Flags]
    public enum CompleteWorkflowStatus
    {
        NoError = 0,
        NoAction = 1 << 0,
        NoTechnicState = 1 << 1,
        NoSintral = 1 << 2,
        NoSelection = 1 << 3
    }
}
