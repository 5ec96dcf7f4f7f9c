/*
 * Window side of the complete-workflow pattern selection dialog. The constructor sizes the window
 * and moves it into view. Init must run before any other member, because it creates the view
 * model, binds it as data context and runs the base initialization. After the dialog has run,
 * callers read the chosen patterns, the four workflow flags and the export directory through thin
 * accessors that dereference that view model directly.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
  /// <summary>
  /// Interaktionslogik für CompleteWorkflowSinglePatternSelectionDialog.xaml
  /// </summary>
  public partial class CompleteWorkflowSinglePatternSelectionDialog : DialogBase, ICompleteWorkflowSinglePatternSelectionDialog
  {
    /// <summary>
    /// Null until Init creates it; every accessor below depends on it.
    /// </summary>
    private CompleteWorkflowSinglePatternSelectionDialogViewModel viewModel;

    public CompleteWorkflowSinglePatternSelectionDialog()
    {
      InitializeComponent();
      // Dialog auf die Größe des Monitors setzen auf dem die Main-App aktuell dargestellt wird
      SizeToScreen();
      // Runs after SizeToScreen so the move works on the final window size.
      WindowPositionHelper.MoveIntoView(this);
    }

    /// <summary>
    /// Passes straight through to the view model, so a caller can also preset the selection after
    /// Init.
    /// </summary>
    public IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels
    {
      get
      {
        return viewModel.SelectedSinglePatternDataViewModels;
      }
      set
      {
        viewModel.SelectedSinglePatternDataViewModels = value;
      }
    }

    public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string title, Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
    {
      viewModel =
        new CompleteWorkflowSinglePatternSelectionDialogViewModel(patternProjectDataViewModel, title, isSinglePatternAvailableFunction);

      // The view model is bound before InitViewModel runs, so the base initialization sees it as
      // the data context.
      DataContext = viewModel;

      // Basisinitialisierung ausführen
      InitViewModel();
    }

    /// <summary>
    /// These getters return the values bound to the dialog, which the view model preloads from
    /// stored settings.
    /// </summary>
    public bool GetExecuteExport()
    {
      return viewModel.ExecuteExport;
    }

    public bool GetExecuteTechnicProcessing()
    {
      return viewModel.ExecuteTechnicProcessing;
    }

    public bool GetExecuteCreateSintral()
    {
      return viewModel.ExecuteCreateSintral;
    }

    public bool GetExecuteSintralCheck()
    {
      return viewModel.ExecuteSintralCheck;
    }

    public string GetExportDirectory()
    {
      return viewModel.ExportDirectory;
    }
  }
}
