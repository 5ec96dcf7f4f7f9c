/*
 * Declares a colour selection dialog contract: callers set and read SelectedColor, a WPF Color
 * value, and a CanChangeAlpha flag that concerns its alpha channel.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;


namespace Phx.Components.UI.Dialogs.Common.ColorSelection;

[Guid("1CB14F79-4F96-43C9-9CC9-657FCA0DDBA8")]
public interface IColorSelectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
    Color SelectedColor { get; set; }

    bool CanChangeAlpha { get; set; }
}
