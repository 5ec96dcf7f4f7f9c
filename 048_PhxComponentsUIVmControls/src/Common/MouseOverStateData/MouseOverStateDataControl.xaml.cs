/*
 * Code-behind for a UserControlBase-derived control whose only logic is a constructor that loads
 * its XAML layout.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.MouseOverStateData
{
    /// <summary>
    /// Interaktionslogik für MouseOverStateDataControl.xaml
    /// </summary>
    public partial class MouseOverStateDataControl : UserControlBase
    {
        public MouseOverStateDataControl()
        {
            // Named elements declared in the XAML stay null until this call builds them.
            InitializeComponent();
        }
    }
}
