/*
 * Declares a dialog whose only added member is a read-write count of table entries to add.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.AddMultipleTableEntries
{
    [Guid("80F9A9D6-917E-4BB7-8144-ACDDE2EE3ABE")]
    public interface IAddMultipleTableEntriesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// A plain int with no range set by the interface, so zero or negative values are not
        /// excluded here.
        /// </summary>
        int TableEntriesToAdd { get; set; }
    }
}
