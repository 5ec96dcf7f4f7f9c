/*
 * Declares a resize-pattern dialog contract that receives its design state through Init.
 */
using JetBrains.Annotations;

using System.Runtime.InteropServices;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.Dialogs.Pattern.ResizePattern;

[Guid("318894ED-2596-475C-A413-C338354FEA11")]
public interface IResizePatternDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// NotNull is an analysis hint from JetBrains.Annotations; it adds no run-time null check.
  /// </summary>
  void Init([NotNull] IDesignStateData designStateData);
}
