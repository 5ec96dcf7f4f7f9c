using Lanvemex.Components.UI.BasicControls.BaseClasses;

namespace Lanvemex.Components.UI.VmControls.Common.Tables.Yci.DetailView {

    public partial class YciDetailViewControl : UserControlBase {
        /// <summary>
        /// Grid layout comes from the XAML; data is supplied by the hosting screen.
        /// </summary>
        public YciDetailViewControl() {
            // Builds the TableDataGridBase child declared in the markup.
            this.InitializeComponent();
        }
    }
}
