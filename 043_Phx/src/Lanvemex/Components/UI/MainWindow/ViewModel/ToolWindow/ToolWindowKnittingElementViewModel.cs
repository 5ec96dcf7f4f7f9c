using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window KnittingElement.
    /// </summary>
    public class ToolWindowKnittingElementViewModel : ToolWindowViewModelBase<KnittingElementOverViewModel>, IToolWindowKnittingElementViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowKnittingElementViewModel(MainWindowViewModelBase mainWindowViewModel, Func<KnittingElementOverViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.KnittingElement, viewModel)
        {
        }

        /// <summary> Switch selected group </summary>
        /// <param name="moduleType"> The module type of the group to select. </param>
        public void SwitchToGroup(ModuleTypes moduleType)
        {
            // Reading ToolWindowContentViewModel creates the content if needed, so the group can
            // be switched even before the window was ever opened.
            this.ToolWindowContentViewModel.KnittingElementListViewModel.SwitchSelectedGroup(moduleType);
        }
    }
}
