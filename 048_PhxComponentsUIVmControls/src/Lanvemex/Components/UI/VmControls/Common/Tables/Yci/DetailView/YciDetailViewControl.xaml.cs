/*
 * Code-behind for a XAML user control derived from UserControlBase.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.Yci.DetailView {

    public partial class YciDetailViewControl : UserControlBase {
        public YciDetailViewControl() {
            // Loads the XAML markup; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
