/*
 * Declares a properties dialog for a single module and its repository item.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.KnittingElement.KnittingElementProperties
{
    [Guid("7206074E-6F57-4DA3-AB53-D55EDE0C8909")]
    public interface IKnittingElementPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IModuleData module, IRepositoryItemBase repositoryItemBase);
        /// <summary>
        /// Init takes no read-only flag here, so the only member on this interface that sets
        /// read-only mode is this property.
        /// </summary>
        bool IsReadOnly { get; set; }
    }
}
