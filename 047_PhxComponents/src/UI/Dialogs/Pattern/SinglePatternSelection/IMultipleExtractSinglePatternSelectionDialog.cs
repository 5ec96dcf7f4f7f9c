/*
 * Selection dialog contract that is filled from a pattern project and filters candidates with a
 * caller-supplied predicate; the chosen view models are read or preset through a list property.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

[Guid("C7EF23AB-E003-4B87-9A9C-1B3DCB7934C7")]
public interface IMultipleExtractSinglePatternSelectionDialog : ICleanup, IDialogBase, IHotKeyClient
{
  IList<ISinglePatternDataViewModel> SelectedSinglePatternDataViewModels { get; set; }

  /// <summary>
  /// The predicate takes a single pattern view model and returns a bool that marks it as available.
  /// </summary>
  void Init(IPatternProjectDataViewModel patternProjectDataViewModel, Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction);
}
