/*
 * Declares a dialog showing an order's properties, set up from one order data view model.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.OrderProperties
{
    [Guid("AB840F09-4A42-4E39-AB34-64A5403C9069")]
    public interface IOrderPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IOrderDataViewModel orderDataViewModel);
    }
}
