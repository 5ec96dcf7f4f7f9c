/*
 * Code-behind for the pattern selection window: the constructor sizes and positions it, and Init
 * creates the view model and binds it. Init therefore has to run before the window is shown or
 * SelectedSinglePatterns is read, because viewModel is null until then.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Phx;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Buttons;
using Phx.Components.UI.BasicControls.Collections;
using Phx.ViewModel.SinglePatternSelection;
using Phx.Helper;
using Phx.Translation;

namespace Phx.View.SinglePatternSelection
{
    /// <summary>
    ///     Interaction logic for SinglePatternSelectionDialog.xaml
    /// </summary>
    public partial class SinglePatternSelectionDialog
    {
        private SinglePatternSelectionDialogViewModel viewModel;

        public SinglePatternSelectionDialog()
        {
            InitializeComponent();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        /// <summary>
        ///     Gets the selected Singlepatterns..
        /// </summary>
        public IList<SinglePatternInfo> SelectedSinglePatterns => viewModel.SelectedSinglePatterns;


        /// <summary>
        ///     Inits the dialog.
        /// </summary>
        public void Init(List<SinglePatternInfo>? singlePatternInfos,string? title, Func<SinglePatternInfo, bool>? isSinglePatternAvailableFunction)
        {
            // Each call replaces the previous view model together with its selection state.
            viewModel = new SinglePatternSelectionDialogViewModel(singlePatternInfos, title, isSinglePatternAvailableFunction);
                
            DataContext = viewModel;

            InitViewModel();
        }
    }
}
