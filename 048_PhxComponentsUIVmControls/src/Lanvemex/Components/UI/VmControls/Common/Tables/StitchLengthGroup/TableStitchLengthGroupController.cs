/*
 * Builds the stitch length group table control and its view model from a repository table view
 * model, binds them through DataContext, and exposes the control as a FrameworkElement.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup
{
    public class TableStitchLengthGroupController
    {
        private TableStitchLengthGroupControl view;
        private TableStitchLengthGroupControlViewModel viewModel;
        public FrameworkElement View { get { return view; } }

        /// <summary>
        /// Must run before View or Cleanup are used, because View returns null until it does.
        /// </summary>
        public void Init(ITableStitchLengthGroupViewModel tableStitchLengthGroupViewModel)
        {
            view = new TableStitchLengthGroupControl();
            viewModel = new TableStitchLengthGroupControlViewModel(tableStitchLengthGroupViewModel);
            view.DataContext = viewModel;
        }

        /// <summary>
        /// Releases the view model and drops both references; calling it before Init throws because
        /// the view model is still null.
        /// </summary>
        public void Cleanup()
        {
            viewModel.Cleanup();
            viewModel = null;

            view = null;
        }
    }
}
