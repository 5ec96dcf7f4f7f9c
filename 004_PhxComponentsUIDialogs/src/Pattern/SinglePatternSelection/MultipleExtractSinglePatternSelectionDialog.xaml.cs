/*
 * Code-behind for a dialog that lets the user pick several single patterns for extraction. Init
 * builds a MultipleExtractSinglePatternSelectionDialogViewModel with a translated title, binds it
 * as DataContext and then calls the base dialog's InitViewModel, and the selection is read back
 * through SelectedSinglePatternDataViewModels.
 */
using System.Collections.Generic;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

/// <summary>
/// Interaction logic for MultipleExtractSinglePatternSelectionDialog.xaml
/// </summary>
public partial class MultipleExtractSinglePatternSelectionDialog: DialogBase, IMultipleExtractSinglePatternSelectionDialog
{
    /// <summary>
    /// Null until Init runs, so SelectedSinglePatternDataViewModels must not be used before Init.
    /// </summary>
    private SinglePatternSelectionDialogViewModel viewModel;

    public MultipleExtractSinglePatternSelectionDialog()
    {
        InitializeComponent();
        SizeToScreen();
        WindowPositionHelper.MoveIntoView(this);
    }

    public IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels
    {
        get { return viewModel.SelectedSinglePatternDataViewModels; }
        set { viewModel.SelectedSinglePatternDataViewModels = value; }
    }

    public void Init(IPatternProjectDataViewModel patternProjectDataViewModel,
        System.Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
    {
        string title = TranslationManager.Translation["CreateMultipleSintralJacuqardSetupFilesDialogTitle"].ToString();

        viewModel = new MultipleExtractSinglePatternSelectionDialogViewModel(patternProjectDataViewModel,
            title, isSinglePatternAvailableFunction);
        DataContext = viewModel;

        // Runs only once DataContext points at the new view model.
        InitViewModel();
    }
}
