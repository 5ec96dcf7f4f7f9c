/*
 * Code-behind for the machine preview control; its constructor only loads the markup-defined
 * layout via InitializeComponent.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using KnitExplorer.RepositoryProviderViewModels.Items;

namespace KnitExplorer.MainWindow.ViewModel.Preview {
	public partial class MachinePreviewControl : UserControlBase {
		public MachinePreviewControl() {
			InitializeComponent();
		}
	}
}
