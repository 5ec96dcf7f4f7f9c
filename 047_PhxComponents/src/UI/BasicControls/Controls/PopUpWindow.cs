/*
 * Shows a borderless, transparent window that sizes itself to its content, keeps a resize grip and
 * is placed by the caller. Its per-instance close command clears the command and the content, then
 * closes the window. Two brush properties load close icons from ImageLibrary.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.BasicControls.Controls;

public class PopUpWindow : Window
{
    public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register(
        nameof(CloseCommand),
        typeof(ICommand),
        typeof(PopUpWindow),
        new PropertyMetadata(null));

    public PopUpWindow()
    {
        ResizeMode = ResizeMode.CanResizeWithGrip;
        AllowsTransparency = true;
        WindowStyle = WindowStyle.None;
        Background = Brushes.Transparent;
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.Manual;
        CloseCommand = new ActionCommand(OnCloseWindowCommandExecute);
    }

    public ICommand CloseCommand
    {
        get => (ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public Brush CloseIcon => ImageLibrary.LoadDrawingBrush("SymbolViewCloseIcon14", false);

    public Brush MouseOverCloseIcon => ImageLibrary.LoadDrawingBrush("SymbolViewCloseIcon14_MouseOver", false);

    private void OnCloseWindowCommandExecute()
    {
        // The command and the content are cleared before Close, so the closed window no longer
        // holds either of them.
        CloseCommand = null;
        Content = null;
        Close();
    }
}
