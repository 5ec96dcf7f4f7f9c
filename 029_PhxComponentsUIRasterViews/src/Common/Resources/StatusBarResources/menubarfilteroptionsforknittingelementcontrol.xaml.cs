/*
 * Code-behind for a filter options control in the menu bar. It loads its markup and closes the
 * split button's drop-down when the close handler fires.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.MenubarViewModels;
using Phx.Components.UI.RasterViews.ViewModels.MenubarViewModels.Definitions;
using Phx.Components.ViewModelFactory.RowsMarks;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for MenuBarFilterOptionsForKnittingElementControl.xaml
/// </summary>
public partial class MenuBarFilterOptionsForKnittingElementControl : UserControl
{
    #region Constructors and Destructors

    public MenuBarFilterOptionsForKnittingElementControl()
    {
        this.InitializeComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Setting IsPopupOpen to false closes the drop-down of the SplitButton element named in the
    /// markup. The sender and the event arguments are not read.
    /// </summary>
    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        this.SplitButton.IsPopupOpen = false;
    }

    #endregion
}
