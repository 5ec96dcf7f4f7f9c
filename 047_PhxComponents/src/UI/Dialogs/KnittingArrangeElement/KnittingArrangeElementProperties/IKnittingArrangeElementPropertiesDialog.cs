/*
 * Declares a properties dialog for a module arrangement that also receives a repository item and a
 * read-only flag.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties
{
    [Guid("092201EF-125C-471C-A0CF-C2920528E050")]
    public interface IKnittingArrangeElementPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IModuleArrangementData moduleArrangementData, bool isReadOnly, IRepositoryItemBase repositoryItemBase);
        /// <summary>
        /// Init sets read-only mode once at setup, and this property lets callers read or change it
        /// afterwards.
        /// </summary>
        bool IsReadOnly { get; set; }
    }
}
