/*
 * Creates a stitch-length table control, binds it to a view model wrapping the given table data,
 * exposes it as a FrameworkElement, and releases both on cleanup.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength
{
    public class TableStitchLengthController
    {
        private TableStitchLengthControl view;
        private TableStitchLengthControlViewModel viewModel;

        /// <summary>
        /// Null until Init runs and again after Cleanup.
        /// </summary>
        public FrameworkElement View => view;

        public void Init(ITableStitchLengthViewModel tableStitchLengthViewModel)
        {
            view = new TableStitchLengthControl();
            viewModel = new TableStitchLengthControlViewModel(tableStitchLengthViewModel);
            // Bindings in the control resolve against this wrapper view model.
            view.DataContext = viewModel;
        }

        public void Cleanup()
        {
            viewModel = null;
            view = null;
        }
    }
}
