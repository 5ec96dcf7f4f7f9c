/*
 * Properties dialog contract for one single pattern, set up by passing that pattern's view model
 * to Init.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternProperties;

[Guid("7206074E-6F57-4DA3-AB53-D55EDE0C8910")]
public interface ISinglePatternPropertiesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// This is the only member the interface declares itself; the rest comes from IDialogBase,
  /// ICleanup and IHotKeyClient.
  /// </summary>
  void Init(ISinglePatternDataViewModel singlePatternDataViewModel);
}
