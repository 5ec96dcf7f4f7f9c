/*
 * Code-behind for a grid-based yarn color parameter control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnElementProperties
{
    /// <summary>
    /// Interaction logic for YarnColorParameterControl.xaml
    /// </summary>
    public partial class YarnColorParameterControl : Grid
    {
        public YarnColorParameterControl()
        {
            InitializeComponent();
        }
    }
}
