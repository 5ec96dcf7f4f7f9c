/*
 * Builds and tears down the carriage-speed table: Init creates the control, wraps the given view
 * model and binds it as DataContext. Cleanup releases both, so Init must come first.
 */
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed
{
    public class TableCarriageSpeedController
    {
        private TableCarriageSpeedControl view;
        private TableCarriageSpeedControlViewModel viewModel;

        public FrameworkElement View => view;

        public void Init(ITableCarriageSpeedViewModel tableCarriageSpeedViewModel)
        {
            view = new TableCarriageSpeedControl();
            viewModel = new TableCarriageSpeedControlViewModel(tableCarriageSpeedViewModel);
            view.DataContext = viewModel;
        }

        public void Cleanup()
        {
            viewModel.Cleanup();
            // After both fields are cleared, View returns null until Init runs again.
            viewModel = null;
            view = null;
        }
    }
}
