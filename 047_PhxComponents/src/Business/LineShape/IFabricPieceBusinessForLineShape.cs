/*
 * Declares the line-shape operations on fabric pieces, single shapes and shape elements, joining
 * the line-shape base with the fabric-piece base. It creates, mirrors, moves, duplicates and
 * anchors shape elements, sets control dimensioning between two grading points, and turns
 * direction lists into steppings. It also builds fabric pieces and shape elements from DXF end
 * points. All operations take and return view models, not raw data objects.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business.LineShape;

public interface IFabricPieceBusinessForLineShape : IShapingBusinessForLineShapeBase, IFabricPieceBusinessBase
{
    /// <summary>
    /// A struct with public mutable fields: assigning a field of list[i] in a
    /// List&lt;SingleStep&gt; does not compile, so read the element, change it and write it back.
    /// StepX and StepY are signed ints, while SteppingFactor is a ushort and cannot go below zero.
    /// </summary>
    public struct SingleStep
    {
        public int StepX;
        public int StepY;
        public ushort SteppingFactor;
    }

    /// <summary>
    /// The returned view model is nullable, so callers must handle null; createLines defaults to
    /// false.
    /// </summary>
    ISingleShapeDataViewModel? CreateNewSingleShapeForLineShape(ShapeInputType shapeInputType, ShapeInputUnit shapeInputUnit, IShapeSizeDataViewModel shapeSizeDataViewModel, bool createLines = false);
    void MirrorShapeElementHorizontalForLineShape(IShapeElementDataViewModel shapeElementDataViewModel);
    void MirrorShapeVertikalForLineShape(ISingleShapeDataViewModel singleShapeDataViewModel);
    void MirrorShapeElementVerticalForLineShape(IShapeElementDataViewModel shapeElementDataViewModel);
    void MoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, Position<int> offset);
    /// <summary>
    /// isHorizontal chooses the axis that the integer offset applies to.
    /// </summary>
    void SetAnchorOffsetOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, bool isHorizontal, int offset);
    void SetAnchorPointsOfShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpBaseElementViewModel, ITableItemGradingPointViewModel gpShapeElementViewModel, bool isHorizontal);
    /// <summary>
    /// Both creation methods default the element type to Base and place the element at an integer
    /// position on the given fabric piece.
    /// </summary>
    void CreateAsymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<int> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base);
    void CreateSymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<int> elementPosition, ShapeElementType shapeElementType = ShapeElementType.Base);
    IShapeElementDataViewModel CreateShapeElementWithoutLines(ITableItemFabricPieceViewModel fabricPieceViewModel, ShapeElementType shapeElementType);
    /// <summary>
    /// The target fabric piece is optional and defaults to null; the result is a dictionary with
    /// Key16 keys and values.
    /// </summary>
    Dictionary<Key16, Key16> DuplicateShapeElement(IShapeElementDataViewModel sourceShapeElementDataViewModel, Position<int> elementPosition, ITableItemFabricPieceViewModel? targetFabricPiece = null);
    void DuplicateShapeElementMirrored(IShapeElementDataViewModel sourceShapeElementDataViewModel);
    /// <summary>
    /// The offset is a double defaulting to 0.0, unlike the integer positions used by the element
    /// methods.
    /// </summary>
    ITableItemControlDimensioningViewModel SetControlDimensioning(ISingleShapeDataViewModel targetSingleShapeDataViewModel, ITableItemGradingPointViewModel startGradingPoint, ITableItemGradingPointViewModel endGradingPoint, bool isHorizontal, double offset = 0.0);
    void SetShapeElementType(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementType shapeElementType, bool increasingChanged);
    /// <summary>
    /// Each Direction in the list is turned into SingleStep values, and isForLeftSide picks the
    /// side they are computed for.
    /// </summary>
    List<SingleStep> GetSteppings(List<IFabricPieceBusinessBase.Direction> singleVectorSteps, bool isForLeftSide);
    /// <summary>
    /// DXF end points arrive as double positions, while the other element methods place elements at
    /// Position&lt;int&gt;.
    /// </summary>
    ITableItemFabricPieceViewModel CreateDxfImportFabricPieceForLineShape(IShapeCollectionViewModel shapeCollectionViewModel, string name, bool mirror, List<Position<double>> leftEndPoints, List<Position<double>> rightEndPoints, int quantity, ITableItemStitchDensityViewModel stitchDensity);
    /// <summary>
    /// isClockwiseTurning gives the winding direction of the end point list.
    /// </summary>
    void CreateDxfImportShapeElementForLineShape(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> endPointList, bool isClockwiseTurning);
}
