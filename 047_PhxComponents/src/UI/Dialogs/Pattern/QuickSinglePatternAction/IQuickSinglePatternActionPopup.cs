/*
 * Declares a popup offering quick actions on one single pattern view model.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.QuickSinglePatternAction
{
    [Guid("5C7316B4-2EFD-4397-BF00-652DC56DCEE3")]
    public interface IQuickSinglePatternActionPopup : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(ISinglePatternDataViewModel singlePatternDataViewModel);
    }
}
