/*
 * Tool tip configuration dialog contract: Init takes the pattern project view model, and
 * SetActiveToolTipConfig picks which configuration type is active.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.ToolTipConfig;

[Guid("0FBBE42D-AD4F-4B95-AAC8-579214FCA0F8")]
public interface IToolTipConfigDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// The configuration is chosen by enum value, not by object.
  /// </summary>
  void SetActiveToolTipConfig(ToolTipConfigurationType type);

  void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
