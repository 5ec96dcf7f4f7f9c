/*
 * Declares a dialog that offers state names and holds the one chosen.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.ImportStateSelection
{
    [Guid("901F7720-CB45-417C-84AC-46D5B16EDEDA")]
    public interface IImportStateSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// A string, while the choices come from the States array.
        /// </summary>
        string SelectedState { get; set; }

        string[] States { get; set; }
    }
}
