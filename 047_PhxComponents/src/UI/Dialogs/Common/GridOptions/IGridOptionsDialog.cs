/*
 * Declares a grid options dialog contract whose Init takes a grid option view model and a flag for
 * showing visibility check boxes.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;

namespace Phx.Components.UI.Dialogs.Common.GridOptions;

[Guid("300B0215-AFF3-4024-B958-39C03A889C63")]
public interface IGridOptionsDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(IGridOptionViewModel gridOptionViewModel, bool showVisibilityCheckBoxes);
}
