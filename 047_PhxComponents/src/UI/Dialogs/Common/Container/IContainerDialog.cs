/*
 * Declares a dialog contract that takes a WPF UIElement through Init and exposes its content
 * margin, SizeToContent mode and minimum width and height as settable properties.
 */
using System.Runtime.InteropServices;
using System.Windows;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Common.Container;

[Guid("09F6BAA1-EB76-42F8-B64A-B9B395D0D5FE")]
public interface IContainerDialog : IDialogBase, ICleanup, IHotKeyClient
{
    void Init(UIElement uiElement);

    Thickness ContentMargin { get; set; }

    /// <summary>
    /// The public modifier on an interface member changes nothing, since interface members are
    /// public by default.
    /// </summary>
    public SizeToContent SizeToContent { get; set; }

    public double MinHeight { get; set; }

    public double MinWidth { get; set; }
}
