using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.AssignKwShapes;

/// <summary>
/// Interface for the AssignKwShapesDialog
/// </summary>
[Guid("67093E3C-7F93-4132-9887-1001D493AA19")]
public interface IAssignKwShapesDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Initializes the specified shape collection view model and pattern vm.
  /// </summary>
  void Init(IShapeCollectionViewModel shapeCollectionViewModel, ISinglePatternDataViewModel singlePatternDataViewModel);
}
