/*
 * A document viewer that refuses further zoom-in once the zoom exceeds 150 percent and swallows
 * left clicks made while either Alt key is held.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI;

internal class PrintDocumentViewer : DocumentViewer
{
    static PrintDocumentViewer()
           => DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintDocumentViewer), new FrameworkPropertyMetadata(typeof(PrintDocumentViewer)));

    protected override void OnIncreaseZoomCommand()
    {
        // Checked before the step is taken, so one step starting at 150 can still land above it.
        if (Zoom <= 150.0)
        {
            base.OnIncreaseZoomCommand();
        }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
        {
            e.Handled = true;
        }
    }
}
