/*
 * Code-behind for a user control that only builds its XAML-defined content on construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.FabricView.Common.Resources
{
    /// <summary>
    ///     Interaction logic for ErrorControl.xaml
    /// </summary>
    public partial class ErrorControl : UserControl
    {
        public ErrorControl()
        {
            InitializeComponent();
        }
    }
}
