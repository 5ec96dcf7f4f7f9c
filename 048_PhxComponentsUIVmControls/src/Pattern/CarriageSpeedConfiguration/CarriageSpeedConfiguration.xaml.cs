/*
 * Code-behind for a user control that only loads its markup; the owning view model sets its data
 * context.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.CarriageSpeedConfiguration
{
    public partial class CarriageSpeedConfiguration : UserControlBase
    {
        public CarriageSpeedConfiguration()
        {
            InitializeComponent();
        }
    }
}
