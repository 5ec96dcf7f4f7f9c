namespace Phx.Components.UI.VmControls.Common.Tables.Ydi
{
    using System.Windows;

    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

    /// <summary>
    /// Koordiniert View und ViewModel für das GridControl TableYdiControl
    /// </summary>
    public class TableYdiController
    {
        /// <summary>
        /// Stores the view.
        /// </summary>
        private TableYdiControl view;

        /// <summary>
        /// Stores the view model
        /// </summary>
        private TableYdiControlViewModel viewModel;

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        public FrameworkElement View
        {
            get { return this.view; }
        }

        /// <summary>
        /// Erstellt View und ViewModel und setzt das ViewModel als DataContext der View
        /// </summary>
        public void Init(ITableYdiViewModel tableYdiViewModel)
        {
            // The view model is set as DataContext only after the view is built, so the view's
            // data-context handling sees it.
            this.view = new TableYdiControl();
            this.viewModel = new TableYdiControlViewModel(tableYdiViewModel);
            this.view.DataContext = this.viewModel;
        }

        /// <summary>
        /// Clean up the viewmodel
        /// </summary>
        public void Cleanup()
        {
            // Cleanup must run after Init. Otherwise viewModel is null and this call throws.
            this.viewModel.Cleanup();
            // The fields are cleared so the controller no longer holds the view or its view model.
            // Calling Cleanup a second time then throws.
            this.viewModel = null;
            this.view = null;
        }
    }
}
