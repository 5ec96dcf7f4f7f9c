/*
 * Creates the presser foot correction table view and its view model and binds them through
 * DataContext. Init must run before View returns a control, and Cleanup only after Init.
 */
#region Implemented namespaces
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.PresserFootCorrection
{
    public class TablePresserFootCorrectionController
    {
        private TablePresserFootCorrectionControl view;
        private TablePresserFootCorrectionControlViewModel viewModel;

        public FrameworkElement View 
        {
            get { return view;}
        }

        public void Init(ITablePresserFootCorrectionViewModel tablePresserFootCorrectionViewModel)
        {
            view = new TablePresserFootCorrectionControl();
            viewModel = new TablePresserFootCorrectionControlViewModel(tablePresserFootCorrectionViewModel);
            view.DataContext = viewModel;
        }


        public void Cleanup()
        {
            // The view model is cleaned up first, and then both references are dropped, so View
            // returns null afterwards.
            viewModel.Cleanup();
            viewModel = null;
            view = null;
        }
    }
}
