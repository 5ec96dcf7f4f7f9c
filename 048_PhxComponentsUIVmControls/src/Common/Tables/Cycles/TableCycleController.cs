/*
 * Builds a cycle table control and its overview view model from an item view model. Init must run
 * before View is used or Cleanup is called.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Cycles
{
    using System.Windows;

    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;

    public class TableCycleController
    {
        private TableCycleControl view;
        private TableCycleOverviewControlViewModel viewModel;
        public FrameworkElement View => this.view;
        public void Init(ITableCycleViewModel tableCycleViewModel)
        {
            this.view = new TableCycleControl();
            this.viewModel = new TableCycleOverviewControlViewModel(tableCycleViewModel);
            this.view.DataContext = this.viewModel;
        }


        /// <summary>
        /// Cleanup dereferences the view model, so calling it without a prior Init, or calling it
        /// twice, throws.
        /// </summary>
        public void Cleanup()
        {
            this.viewModel.Cleanup();
            this.viewModel = null;
            this.view = null;
       }
    }
}
