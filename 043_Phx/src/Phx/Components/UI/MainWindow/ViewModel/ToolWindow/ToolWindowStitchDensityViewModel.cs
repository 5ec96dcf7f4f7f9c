/*
 * Puts the stitch density table into a tool window of type StitchDensity. The base class creates
 * the content view model from the given factory and runs the window.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowStitchDensityViewModel: ToolWindowViewModelBase<TableStitchDensityControlViewModel>, IToolWindowStitchDensityViewModel
    {
        public ToolWindowStitchDensityViewModel(Phx.Components.UI.MainWindow.ViewModel.MainWindow.MainWindowViewModelBase mainWindowViewModel, Func<Phx.Components.UI.VmControls.Common.Tables.StitchDensity.TableStitchDensityControlViewModel> viewModel) : base(mainWindowViewModel, Phx.Components.UI.MainWindow.ViewModel.ToolWindowType.StitchDensity, viewModel)
        {
        }
    }
}
