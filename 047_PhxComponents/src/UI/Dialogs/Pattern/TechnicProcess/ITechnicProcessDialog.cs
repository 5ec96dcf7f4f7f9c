/*
 * Technic process dialog contract, initialised with one single pattern view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.TechnicProcess;

[Guid("C7480A3D-67F9-48B8-8F68-0735CF34DDEC")]
public interface ITechnicProcessDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// It shares this Init signature with the properties dialog and the Sintral name dialog.
  /// </summary>
  void Init(ISinglePatternDataViewModel singlePatternDataViewModel);
}
