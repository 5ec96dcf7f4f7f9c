/*
 * Dialog contract for the multi-step widening distances of one shape line, initialised with that
 * line's table item view model.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape.MultiStepWideningDistances;

[Guid("65F99492-C94E-4A4B-BAE1-D03DAE01EEC8")]
public interface IMultiStepWideningDistancesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// It has the same signature as the narrowing distances dialog.
  /// </summary>
  void Init(ITableItemShapeLineViewModel shapeLineTableItemViewModel);
}
