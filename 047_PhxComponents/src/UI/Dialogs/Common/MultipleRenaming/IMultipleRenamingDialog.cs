/*
 * Declares a renaming dialog contract whose Init takes a sequence of IMultiRenaming view models
 * named usedViewModels.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.Dialogs.Common.MultipleRenaming;

[Guid("F4968001-A57A-4A7D-A6BC-30FD13734F9E")]
public interface IMultipleRenamingDialog : IDialogBase,ICleanup,IHotKeyClient
{
    void Init(IEnumerable<IMultiRenaming> usedViewModels);
}
