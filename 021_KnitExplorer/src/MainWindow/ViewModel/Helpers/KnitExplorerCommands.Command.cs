using Phx.Components.UI.BasicControls.BaseClasses;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    public partial class KnitExplorerCommands : BindingBase
    {
    }
}
