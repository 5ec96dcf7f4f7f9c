using System.Windows.Controls;

namespace Phx.Components.UI.YcView.Common.Resources
{
    /// <summary>
    /// Interaction logic for BitmapLinkControl.xaml
    /// </summary>
    public partial class BitmapLinkControl : Grid
    {
        /// <summary>
        /// Empty grid whose content comes only from its XAML.
        /// </summary>
        public BitmapLinkControl()
        {
            InitializeComponent();
        }
    }
}
