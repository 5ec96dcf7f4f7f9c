/*
 * Declares a layout management dialog contract whose Init takes an option management view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Option;

namespace Phx.Components.UI.Dialogs.Common.LayoutManagement;

[Guid("F7B0B76D-EB81-4D9A-B026-BF0E5E87CDE7")]
public interface ILayoutManagementDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IOptionManagementViewModel optionManagementViewModel);
}
