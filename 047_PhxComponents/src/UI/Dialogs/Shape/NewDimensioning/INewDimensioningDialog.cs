/*
 * Dialog contract for a new dimensioning between two grading points, with flags for horizontal
 * direction and for whether an existing dimensioning may be deleted.
 */
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.Dialogs.Shape.NewDimensioning;

[Guid("4E92DB74-BC96-40C7-AF30-6C99CCCF5321")]
public interface INewDimensioningDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Both endpoints are passed as grading point table item view models.
  /// </summary>
  void Init(ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, bool isHorizontal, bool canDeleteExistingDimensioning);
}
