/*
 * Resize dialog contract for a single shape, which receives its view model through Init.
 */
using JetBrains.Annotations;

using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.Dialogs.Shape.ResizeShape;

[Guid("28419622-15DB-4FC6-ACD1-53110E7C00CF")]
public interface IResizeShapeDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// NotNull is an analysis hint only; it adds no run-time null check.
  /// </summary>
  void Init([NotNull] ISingleShapeDataViewModel singleShapeViewModel);
}
