namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

/// <summary>
/// Marks the shape line table that shows one main (master) line with its sub lines: the grading
/// table (<see cref="TableShapeLineControlViewModelBase.IsGks"/> tests for it).
/// </summary>
public interface ITableMasterItemLineViewModel
{
}
