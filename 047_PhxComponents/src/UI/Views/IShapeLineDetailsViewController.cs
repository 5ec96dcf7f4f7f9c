/*
 * Describes a controller for a shape line details tool window: View is its WPF element, and it has
 * Show, Close, an IsOpen query and an Init step.
 */
using System.Runtime.InteropServices;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Views;

[Guid("48BF05D1-58D7-402D-A452-EA8FF0CBF0F1"), Singleton]
public interface IShapeLineDetailsViewController : ICleanup, IToolWindowContentViewModel, IHotKeyClient
{
    FrameworkElement View { get; }

    void Show ();
    void Close ();

    bool IsOpen ();

    void Init ();
}
