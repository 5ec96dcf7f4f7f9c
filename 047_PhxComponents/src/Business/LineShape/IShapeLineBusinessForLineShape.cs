/*
 * Declares line-shape operations on shape lines: removing lines, computing curves, updating group
 * factors, line functions and geometry, inserting main and sub lines, and toggling mirrored lines
 * of a shape element.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Key = Phx.Components.Data.Key16;

namespace Phx.Components.Business.LineShape;

public interface IShapeLineBusinessForLineShape : IShapingBusinessForLineShapeBase, IShapeLineBusinessBase
{
    void Remove(IList<ITableItemShapeLineViewModel> shapeLinesToRemove);
    void CalculateCurve(ITableItemShapeLineViewModel mainLine, ShapeCurveType curveType);
    void UpdateGroupFactorLis(ITableItemShapeLineViewModel modifiedShapeLine, CoordinateType coordinateType);
    void UpdateLineFunction(ITableItemShapeLineViewModel modifiedShapeLine);
    /// <summary>
    /// The two UpdateShapeLineGeometry overloads differ only in taking a CoordinateType or a
    /// ShapeInputType.
    /// </summary>
    void UpdateShapeLineGeometry(ITableItemShapeLineViewModel modifiedShapeLine, CoordinateType coordinateType);
    void UpdateShapeLineGeometry(ITableItemShapeLineViewModel modifiedShapeLine, ShapeInputType shapeInputType);
    /// <summary>
    /// This overload returns only the new line's key, while the next one takes explicit deltas and
    /// a factor defaulting to 1 and returns the line's view model.
    /// </summary>
    Key InsertMainLine(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel selectedShapeLine, bool after, LineLocation side);
    ITableItemShapeLineViewModel InsertMainLine(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel selectedShapeLine, bool after, LineLocation side, int deltaX, int deltaY, ushort factor = 1);
    ITableItemShapeLineViewModel InsertSubLine(ITableItemShapeLineViewModel currentShapeLine, bool afterCurrent, bool insertMirrored, int deltaX, int deltaY, ushort factor);
    /// <summary>
    /// preserveLeft chooses which side's lines are kept when mirroring is toggled; the bool reports
    /// the outcome.
    /// </summary>
    bool ToggleMirrorShapeLines(IShapeElementDataViewModel shapeElementDataViewModel, bool preserveLeft);
}
