/*
 * Contract for a dialog that receives a pattern project, a title and a predicate through Init. It
 * exposes the single pattern ViewModels it works with in SelectedSinglePatternDataViewModels.
 * Through its base interfaces it also takes part in cleanup, dialog handling and hot keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

/// <summary>
/// Selection dialog of the complete workflow: the single patterns the workflow runs on.
/// </summary>
[Guid("798C3129-24E1-4B3A-8D74-E941CC7947EA")]
public interface ICompleteWorkflowSinglePatternSelectionDialog : ICleanup, IDialogBase, IHotKeyClient
{
  IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels { get; set; }

  /// <summary>
  /// The predicate is called with a single pattern ViewModel and returns a bool. It is the only
  /// input that decides availability.
  /// </summary>
  void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string title, Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction);
}
