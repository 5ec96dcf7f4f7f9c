using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;

namespace Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall
{
    /// <summary>
    /// Owns one table view and its view model. Init must run before View is read, and Cleanup ends
    /// the pair.
    /// </summary>
    public class TableRowSintralFunctionCallController
    {
        #region members

        private TableRowSintralFunctionCallControl view;

        private TableRowSintralFunctionCallControlViewModel viewModel;

        #endregion

        #region properties

        /// <summary>
        /// Gets the view.
        /// </summary>
        public FrameworkElement View { get { return this.view; } }

        #endregion

        #region function members

        #region initialization

        /// <summary>
        /// Initialize the table control. Create the view as well as the view model and initialize them accordingly.
        /// </summary>
        /// <param name="tableRowSintralFunctionCallViewModel">The table row sintral function call view model.</param>
        public void Init(ITableRowSintralFunctionCallViewModel tableRowSintralFunctionCallViewModel)
        {
            view = new TableRowSintralFunctionCallControl();
            // The view model is built before it is assigned as the data context, so the view's
            // first data context change already sees a complete view model.
            viewModel = new TableRowSintralFunctionCallControlViewModel(tableRowSintralFunctionCallViewModel);

            view.DataContext = viewModel;
        }

        public void Cleanup()
        {
            // Cleanup must run after Init. Before Init, viewModel is null, and calling Cleanup
            // twice also fails on the null view model.
            viewModel.Cleanup();
            viewModel = null;
            view = null;
        }
        #endregion

        #endregion
    }
}
