using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

namespace Phx.Components.UI.Dialogs.Shape.ShapeFormulaEditor;

/// <summary> Dialog for creating &amp; editing Sintral formulas. </summary>
[Guid("A903D73D-7C53-450E-960B-B565C7444E0F")]
public interface IShapeFormulaEditorDialog : IDialogBase, ICleanup, IHotKeyClient
{
  /// <summary>
  /// Initializes the specified table item formula view model.
  /// </summary>
  /// <param name="tableItemFormulaViewModel"> The table item formula view model. </param>
  void Init(ITableItemFormulaViewModel tableItemFormulaViewModel);

  /// <summary>
  /// Overload that opens the editor for the formula of a dimensioning.
  /// </summary>
  void Init(ITableItemDimensioningViewModel tableItemDimensioningViewModel);

  /// <summary>
  /// Overload that opens the editor for the given shape collection.
  /// </summary>
  void Init(IShapeCollectionViewModel shapeCollectionViewModel);
}
