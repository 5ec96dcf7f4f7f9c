/*
 * Declares a dialog that works on diamond pattern data, with a flag about transaction use.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.Argyle
{
    [Guid("12C01681-5359-49FC-A7CD-99B890BA6E84")]
    public interface IArgyleDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// withTransaction is passed alongside the diamond data, and the interface leaves its
        /// handling to the implementation.
        /// </summary>
        void Init(IDiamondData diamondData, bool withTransaction);
    }
}
