/*
 * Dialog contract for correcting a single pattern's Sintral name, initialised with that pattern's
 * view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSintralNameCorrection;

[Guid("157E2F48-8098-4B6D-88E9-029CD157F530")]
public interface ISinglePatternSintralNameCorrectionDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// This is its only own member, and its only input is the view model.
  /// </summary>
  void Init(ISinglePatternDataViewModel singlePatternDataViewModel);
}
