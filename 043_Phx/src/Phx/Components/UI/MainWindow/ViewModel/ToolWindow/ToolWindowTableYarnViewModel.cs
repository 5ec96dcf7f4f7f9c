using System;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.Yarn;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// ToolWindow für die Yarn-Tabelle. 
    /// </summary>
    public class ToolWindowTableYarnViewModel : ToolWindowViewModelBase<TableYarnControlViewModel>, IToolWindowTableYarnViewModel
    {
        /// <summary>
        /// Konstruktor der ToolWindow für die Yarn-Tabelle. 
        /// </summary>
        /// <param name="mainWindowViewModel">MainWindowViewModel, das dieses ToolWindow erstellt hat. </param>
        /// <param name="viewModel">ViewModel der Table. </param>
        public ToolWindowTableYarnViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableYarnControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.TableYarn, viewModel)
        {
        }
    }
}
