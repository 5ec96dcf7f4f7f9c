/*
 * Code-behind for a XAML page; it only builds its markup-defined visual tree when constructed.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
    /// <summary>
    /// Interaction logic for YarnCarrierPage.xaml
    /// </summary>
    public partial class YarnCarrierPage : Phx.Components.UI.BasicControls.BaseClasses.UserControlBase
    {
        public YarnCarrierPage()
        {
            // Named elements from the XAML stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
