/*
 * Dialog contract for the multi-step narrowing distances of one shape line, initialised with that
 * line's table item view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape.MultiStepNarrowingDistances;

[Guid("A8B68178-B33D-4F84-B69B-FBE0ED3E2F37")]
public interface IMultiStepNarrowingDistancesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// It has the same signature as the widening distances dialog.
  /// </summary>
  void Init(ITableItemShapeLineViewModel shapeLineTableItemViewModel);
}
