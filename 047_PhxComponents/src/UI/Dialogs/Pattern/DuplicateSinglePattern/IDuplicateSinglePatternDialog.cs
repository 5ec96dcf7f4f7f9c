using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using System.Windows.Forms;
using System;

namespace Phx.Components.UI.Dialogs.Pattern.DuplicateSinglePattern
{
    /// <summary>
    /// The fixed Guid identifies this contract for COM interop and must stay unique.
    /// </summary>
    [Guid("28BAD2CA-5BFE-4D75-8044-86790465FFED")]
    public interface IDuplicateSinglePatternDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// Gets or sets the new/duplicated single pattern name.
        /// </summary>
        string? NewSinglePatternName { get; set; }
        /// <summary>
        /// Gets or sets the original single pattern name (for display purpose).
        /// </summary>
        string? OriginalSinglePatternName { get; set; }

        /// <summary>
        /// Result holds the WinForms outcome, so the caller can tell confirm from cancel.
        /// </summary>
        DialogResult Result { get; }

        (bool IsSelected, string Name, IPendingFormDataViewModel JacquardFormData)[] SingleShapeInfos { get; set; }

        /// <summary>
        /// CanDuplicateJacquards states whether duplicating jacquards is offered;
        /// IsDuplicateJacquards holds the user's choice.
        /// </summary>
        bool CanDuplicateJacquards { get; set; }

        bool IsDuplicateJacquards { get; set; }
    }
}
