namespace Phx.Components.UI.VmControls.Common.NewColorSelection;

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.BasicControls.BaseClasses;

/// <summary>
/// Interaction logic for ColorSelectionView.xaml. provides a new color selection ui
/// </summary>
public partial class ColorSelectionView : UserControlBase
{
    /// <summary>
    /// show or hide the contextmenu
    /// </summary>
    public static readonly DependencyProperty ShowContextMenuProperty = DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(ColorSelectionView), new PropertyMetadata(true));

    public ColorSelectionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// overwrite OnContextMenuOpening, here we can set the Handled to true -> no contextmenu shown
    /// </summary>
    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
    {
        // The default is true, so the menu is suppressed only when the property is set to false.
        if ( ! this.ShowContextMenu)
        {
            // cancel contextmenu
            e.Handled = true;

            // Returning here skips the base handling, so no menu opens.
            return;
        }

        base.OnContextMenuOpening(e);
    }

    /// <summary>
    /// show the contextmenu
    /// </summary>
    public bool ShowContextMenu
    {
        get { return (bool)GetValue(ShowContextMenuProperty); }
        set { SetValue(ShowContextMenuProperty, value); }
    }
}
