/*
 * Declares a dialog for plating borders whose setup takes no arguments.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.PlatingBorder
{
    [Guid("0FBBE42D-AD4F-4B95-AAC8-579214FCA0F9")]
    public interface IPlatingBorderDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init();
    }
}
