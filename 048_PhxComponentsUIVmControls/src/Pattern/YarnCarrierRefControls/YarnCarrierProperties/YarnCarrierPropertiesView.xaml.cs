/*
 * Code-behind for a control derived from UserControlBase; its constructor only loads the
 * XAML-defined layout through InitializeComponent and adds no further logic.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.YarnCarrierProperties
{
    /// <summary>
    /// Interaction logic for YarnCarrierPropertiesView.xaml
    /// </summary>
    public partial class YarnCarrierPropertiesView : UserControlBase
    {
        public YarnCarrierPropertiesView()
        {
            InitializeComponent();
        }
    }
}
