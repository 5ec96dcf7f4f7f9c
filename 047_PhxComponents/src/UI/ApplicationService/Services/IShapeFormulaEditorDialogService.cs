/*
 * Contract for formula editor dialogs tied either to a formula table item or to a dimensioning
 * table item. Open, close and lookup each have one overload per item kind, and one extra call
 * closes every dialog.
 */
using Phx.Components.UI.Dialogs.Shape.ShapeFormulaEditor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Dialog implementation to edit shape formula
/// </summary>
public interface IShapeFormulaEditorDialogService
{
    /// <summary>
    /// Both OpenDialog overloads return the dialog interface, so the caller keeps a handle to the
    /// dialog it opened.
    /// </summary>
    IShapeFormulaEditorDialog OpenDialog(ITableItemFormulaViewModel tableItemFormulaViewModel);
    IShapeFormulaEditorDialog OpenDialog(ITableItemDimensioningViewModel tableItemDimensioningViewModel);

    void CloseDialog(ITableItemFormulaViewModel tableItemFormulaViewModel);

    /// <summary>
    /// The out dialog is nullable, so read it together with the bool result.
    /// </summary>
    bool IsDialogOpen(out IShapeFormulaEditorDialog? shapeFormulaEditorDialog, ITableItemDimensioningViewModel tableItemDimensioningViewModel);
    bool IsDialogOpen(out IShapeFormulaEditorDialog? shapeFormulaEditorDialog, ITableItemFormulaViewModel tableItemFormulaViewModel);

    void CloseDialog(ITableItemDimensioningViewModel tableItemDimensioningViewModel);
    void CloseAllDialogs();
}
