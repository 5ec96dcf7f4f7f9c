/*
 * Builds a dialog sized and placed for the screen, then, once Init supplies the project, title and
 * availability filter, creates a view model, binds it as the data context and exposes its selected
 * single patterns.
 */
namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
    using System;
    using System.Collections.Generic;

    using Phx.Components.UI.BasicControls.Helpers;

    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

    public partial class SinglePatternSelectionDialog : ISinglePatternSelectionDialog
    {
        /// <summary>
        /// Null until Init runs, so Init must be called before SelectedSinglePatternDataViewModels
        /// is read or set.
        /// </summary>
        private SinglePatternSelectionDialogViewModel viewModel;

        public SinglePatternSelectionDialog()
        {
            InitializeComponent();

            SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        /// Forwards to the view model, so reads and writes act on the selection of the view model
        /// created by the latest Init call.
        /// </summary>
        public IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels
        {
            get { return viewModel.SelectedSinglePatternDataViewModels; }
            set { viewModel.SelectedSinglePatternDataViewModels = value; }
        }

        public void Init(
            IPatternProjectDataViewModel patternProjectDataViewModel,
            string title,
            Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
        {
            viewModel = new SinglePatternSelectionDialogViewModel(
                patternProjectDataViewModel, title, isSinglePatternAvailableFunction);

            DataContext = viewModel;

            InitViewModel();
        }
    }
}
