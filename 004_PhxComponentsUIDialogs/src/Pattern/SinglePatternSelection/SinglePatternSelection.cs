using System;
using System.Windows.Threading;
using Dalranix.Cps.Common;
using Dalranix.Cps.Dialogs.Training;
using Dalranix.Cps.DialogsUtilities;
using Phx.Components.VmControlList;
using Phx.Components.UI.Dialogs.Common.SintralAnalyzeResult;
using System.Windows;
using Dalranix.Cps.KnittingDomain.Common;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
    /// <summary>
    /// Steps of the complete workflow, in the order they run; None means no step.
    /// </summary>
    public enum WorkflowPart { None, TechnicProcessing, CreateSintral, SintralCheck, Export };

    /// <summary>
    /// Bits combine, so one status can report several missing parts at once.
    /// </summary>
    [Flags]
    public enum CompleteWorkflowStatus
    {
        /// <summary>
        /// Zero, so it is only set when no other bit is.
        /// </summary>
        NoError = 0,
        NoAction = 1 << 0,
        NoTechnicState = 1 << 1,
        NoSintral = 1 << 2,
        NoSelection = 1 << 3
    }
}
