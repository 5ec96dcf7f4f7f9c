using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{
    /// <summary>
    /// Creates the view and its view model and connects them. Init must be called before View or
    /// Cleanup are used.
    /// </summary>
    public class TableGlobalSintralFunctionCallController
    {
        #region Private Members
        /// <summary>
        /// <see cref="TableGlobalSintralFunctionCallControl"/> container view.
        /// </summary>
        private TableGlobalSintralFunctionCallControl view;

        /// <summary>
        /// <see cref="TableGlobalSintralFunctionCallControlViewModel"/> container view model.
        /// </summary>
        private TableGlobalSintralFunctionCallControlViewModel viewModel;
        #endregion

        #region Public methods

        /// <summary>
        /// Gets the <see cref="FrameworkElement"/> container view.
        /// </summary>
        public FrameworkElement View => view;

        /// <summary>
        /// Method to initialize the <see cref="TableGlobalSintralFunctionCallControl"/>.
        /// </summary>
        /// <param name="tableGlobalSintralFunctionCallViewModel">Specific <see cref="ITableGlobalSintralFunctionCallViewModel"/> with implemented functionality for <see cref="View"/>.</param>
        public void Init(ITableGlobalSintralFunctionCallViewModel tableGlobalSintralFunctionCallViewModel)
        {
            // Initializes the control
            this.view = new TableGlobalSintralFunctionCallControl();
            // Initializes the view model.
            this.viewModel = new TableGlobalSintralFunctionCallControlViewModel(tableGlobalSintralFunctionCallViewModel);
            // Now connect to the data context:
            this.view.DataContext = this.viewModel;
        }

        /// <summary>
        /// Cleans up the controller.
        /// </summary>
        public void Cleanup()
        {
            // Requires a prior Init. Otherwise viewModel is null and this call throws.
            viewModel.Cleanup();

            // References are dropped after cleanup, so View returns null until Init is called
            // again.
            this.viewModel = null;
            this.view = null;
        }
        #endregion
    }
}
