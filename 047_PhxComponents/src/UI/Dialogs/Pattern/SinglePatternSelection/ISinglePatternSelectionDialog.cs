using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

/// <summary> Dialog for selecting a single pattern from a list of patterns </summary>
[Guid("DEBD96DC-DECB-4AD0-965C-6688739AD80D")]
public interface ISinglePatternSelectionDialog : ICleanup, IDialogBase, IHotKeyClient
{
  /// <summary> Gets or sets the selected single pattern view models </summary>
  IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels { get; set; }

  /// <summary>
  /// The title is shown by the dialog, so one contract serves several selection purposes; the
  /// availability function filters the offered patterns.
  /// </summary>
  void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string title, Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction);
}
