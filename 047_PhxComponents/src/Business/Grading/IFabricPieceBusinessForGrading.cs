using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System.Collections.Generic;
using System.Windows;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Contains actions of <see cref="ETableViewModelType.FabricPiece"/> which is only allowed to perform in Grading cockpit.
    /// </summary>
    public interface IFabricPieceBusinessForGrading : IFabricPieceBusinessBase, IShapingBusinessForGradingBase
    {
        /// <summary>
        /// Creates a new empty fabric piece.
        /// Empty fabric pieces with a start grading point are only allowed on the left half.
        /// Empty fabric pieces with end grading point are only allowed on the right half.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection the empty fabric piece is added to.</param>
        /// <param name="withStart">True, if the new empty fabric piece has a start grading point; False otherwise.</param>
        /// <param name="gradingViewPosition">The Grading View point position the fabric piece has to be added at.</param>
        /// <returns>The created fabric piece.</returns>
        ITableItemFabricPieceViewModel AddNewFabricPiece
        (
            IShapeCollectionViewModel shapeCollectionViewModel,
            bool withStart,
            Position<double> gradingViewPosition
        );

        /// <summary>
        /// Combines two fabric pieces.
        /// </summary>
        /// <param name="leftFabricPieceViewModel">The fabric piece that has to be positioned the the left of the <paramref name="rightFabricPieceViewModel"/>.</param>
        /// <param name="rightFabricPieceViewModel">The fabric piece that has to be positioned the the right of the <paramref name="leftFabricPieceViewModel"/>.</param>
        /// <param name="uiPosition">The grading view position.</param>
        /// <returns>The new combined fabric piece.</returns>
        ITableItemFabricPieceViewModel CombineFabricPieces
        (
            ITableItemFabricPieceViewModel leftFabricPieceViewModel,
            ITableItemFabricPieceViewModel rightFabricPieceViewModel,
            Point uiPosition
        );

        /// <summary>
        /// Combines two fabric pieces according to their start and end points.
        /// </summary>
        /// <param name="startLeftGp">Start Grading Point of the fabric piece to the left.</param>
        /// <param name="endLeftGp">End Grading Point of the fabric piece to the left.</param>
        /// <param name="startRightGp">Start Grading Point of the fabric piece to the right.</param>
        /// <param name="endRightGp">End Grading Point of the fabric piece to the right.</param>
        /// <param name="uiPosition">The grading view position.</param>
        /// <returns>The new combined fabric piece.</returns>
        ITableItemFabricPieceViewModel CombineFabricPieces
        (
            ITableItemGradingPointViewModel startLeftGp,
            ITableItemGradingPointViewModel endLeftGp,
            ITableItemGradingPointViewModel startRightGp,
            ITableItemGradingPointViewModel endRightGp,
            Point uiPosition
        );

        /// <summary>
        /// Creates an asymmetrical shape element for a <paramref name="fabricPieceViewModel"/> at a specific <paramref name="elementPosition"/>
        /// and a <paramref name="shapeElementType"/>.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to add a shape element to.</param>
        /// <param name="elementPosition">The position where the shape element has to be added at.</param>
        /// <param name="shapeElementType">The shape type of the element. Start and End grading points of the element will have this type.</param>
        void CreateAsymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<double> elementPosition,
            ShapeElementType shapeElementType = ShapeElementType.Base);

        /// <summary>
        /// Creates a symmetrical shape element for a <paramref name="fabricPieceViewModel"/> at a specific <paramref name="elementPosition"/>
        /// and a <paramref name="shapeElementType"/>.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to add a shape element to.</param>
        /// <param name="elementPosition">The position where the shape element has to be added at.</param>
        /// <param name="shapeElementType">The shape type of the element. Start and End grading points of the element will have this type.</param>
        void CreateSymmetricalShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, Position<double> elementPosition,
            ShapeElementType shapeElementType = ShapeElementType.Base);

        /// <summary>
        /// Divides a fabric piece in two new fabric pieces.
        /// </summary>
        /// <param name="fabricPieceViewModelToDivide">The fabric piece view model to divide.</param>
        /// <returns>Both divided fabric pieces.</returns>
        IList<ITableItemFabricPieceViewModel> DivideFabricPiece(ITableItemFabricPieceViewModel fabricPieceViewModelToDivide);

        /// <summary>
        /// Returns a possible fabric pieces for combine.
        /// </summary>
        /// <param name="fabricPieceTable">The fabric piece table.</param>
        /// <param name="asLeftFabricPiece">True, if the wanted fabric piece is the left one in the combine; False, if its the right one.</param>
        /// <returns>The possible fabric pieces.</returns>
        IEnumerable<ITableItemFabricPieceViewModel> GetPossibleFabricPiecesForCombine(ITableFabricPieceViewModel fabricPieceTable, bool asLeftFabricPiece);

        /// <summary>
        /// Mirrors the <paramref name="fabricPieceViewModel"/> in the grading view.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to mirror.</param>
        void Mirror(ITableItemFabricPieceViewModel fabricPieceViewModel);

        /// <summary>
        /// Mirrors a shape element horizontal.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The shape element to mirror.</param>
        void MirrorShapeElementHorizontal(IShapeElementDataViewModel shapeElementDataViewModel);

        /// <summary>
        /// Mirrors a shape element vertical.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The shape element to mirror.</param>
        void MirrorShapeElementVertical(IShapeElementDataViewModel shapeElementDataViewModel);

        /// <summary>
        /// Moves a shape element passed.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The shape element to move.</param>
        /// <param name="offset">The negative offset in the grading view.</param>
        void MoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel, Point offset);

        /// <summary>
        /// Resets the current grading points symmetry for the <paramref name="fabricPieceViewModel"/>.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to reset the grading point symmetry at.</param>
        /// <param name="forShapeMarks">True, if this setting concerns the the grading points of shape marks; False otherwise.</param>
        void ResetGradingPointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool forShapeMarks);

        /// <summary>
        /// Sets the shape elment type of a <paramref name="sourceShapeElementDataViewModel"/> in all other sizes than current.
        /// </summary>
        /// <param name="sourceShapeElementDataViewModel">The source shape element.</param>
        void SetShapeElementPropertiesInOtherSizes(IShapeElementDataViewModel sourceShapeElementDataViewModel);

        /// <summary>
        /// Sets the reference position for a shape element.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The shape element to set the reference position to.</param>
        /// <param name="startHeightSteppingCalculation">The new reference position.</param>
        void SetShapeElementReferencePosition(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementReferencePosition startHeightSteppingCalculation);

        /// <summary>
        /// Sets a shape element type to all sizes.
        /// </summary>
        /// <param name="shapeElementDataViewModel">The shape element to set the shape element type to.</param>
        /// <param name="shapeElementType">The new shape element type.</param>
        void SetShapeElementTypeToAllSizes(IShapeElementDataViewModel shapeElementDataViewModel, ShapeElementType shapeElementType);

        /// <summary>
        /// Sets the grading point symmetry for a fabric piece.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to set the grading point symmetry to.</param>
        /// <param name="onLeftHalf">True, if symmetry should be set in left half; False for the right half.</param>
        void SetShapePointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf);

        /// <summary>
        /// Checks if grading point symmetry can be applied to the fabric piece.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to apply the symetry to.</param>
        /// <param name="onLeftHalf">True, if symmetry should be set in left half; False for the right half.</param>
        /// <param name="forShapeLines">True, if this checkup concerns shape lines.</param>
        /// <returns>True, if symmetry can be applied; False otherwise.</returns>
        bool CanSetGradingpointSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf, bool forShapeLines);

        /// <summary>
        /// Updates the rotation angle of a FabricPiece.
        /// </summary>
        /// <param name="fabricPieceViewModel">The fabric piece to rotate.</param>
        /// <param name="newRotationAngle">The new rotation angle.</param>
        void UpdateFabricPieceRotationAngle(ITableItemFabricPieceViewModel fabricPieceViewModel, int newRotationAngle);

        /// <summary>
        /// Duplicates a shape element to a new position in the current fabric piece or to a target fabric piece.
        /// In source size, the copies of shape element and grading points have a shape element group dependency to the source shape element.
        /// In all other sizes, the grading points of the copied shape element are independent.
        /// </summary>
        /// <param name="sourceShapeElementDataViewModel">The shape element to copy.</param>
        /// <param name="elementPosition">The position to copy the shape element to.</param>
        /// <param name="targetFabricPiece">The target fabric piece for the copied shape element. If null, the source fabric piece is used.</param>
        /// <returns>A dictionary of source grading point id to the new grading point id.</returns>
        Dictionary<Key16, Key16> DuplicateShapeElement
        (
            IShapeElementDataViewModel sourceShapeElementDataViewModel,
            Position<double> elementPosition,
            ITableItemFabricPieceViewModel targetFabricPiece = null
        );

        /// <summary>
        /// Set control dimensioning.
        /// </summary>
        /// <param name="targetFabricPiece">Fabric piece.</param>
        /// <param name="startGradingPoint">Start of control dimensioning.</param>
        /// <param name="endGradingPoint">End of control dimensioning.</param>
        /// <param name="isHorizontal">Dimensioned in horizontal direction.</param>
        /// <param name="offset">The offset on the dimension line: Negative above points to the dimension line; Positve below.</param>
        /// <returns>The created control dimensioning.</returns>
        ITableItemControlDimensioningViewModel SetControlDimensioning
        (
            ITableItemFabricPieceViewModel targetFabricPiece,
            ITableItemGradingPointViewModel startGradingPoint,
            ITableItemGradingPointViewModel endGradingPoint,
            bool isHorizontal,
            double offset = 0.0
        );

        /// <summary>
        /// Sets the shape mark points symmetry.
        /// </summary>
        /// <param name="fabricPieceViewModel">Fabric piece</param>
        /// <param name="onLeftHalf">True, if symmetry should be set in left half; False for the right half.</param>
        void SetMarkPointsSymmetry(ITableItemFabricPieceViewModel fabricPieceViewModel, bool onLeftHalf);

        /// <summary>
        /// Create a new fabric piece for vectorization of a background image in the grading view.
        /// </summary>
        /// <param name="backgroundImageViewModel">Background image to vectorize.</param>
        /// <param name="shapeCollectionViewModel">Shape collection that will contain the new shape.</param>
        /// <param name="title">Name of new shape.</param>
        /// <returns>The created vectorized fabric piece.</returns>
        ITableItemFabricPieceViewModel CreateVectorizedFabricPiece(
            ITableItemBackgroundImageViewModel backgroundImageViewModel,
            IShapeCollectionViewModel shapeCollectionViewModel,
            string title
        );

        /// <summary>
        /// Create a new mirrored fabric piece for vectorization of a background image in the grading view.
        /// </summary>
        /// <param name="backgroundImageViewModel">Background image to vectorize.</param>
        /// <param name="shapeCollectionViewModel">Shape collection that will contain the new shape.</param>
        /// <param name="title">Name of new shape.</param>
        /// <returns>The created mirrored vectorized fabric piece.</returns>
        ITableItemFabricPieceViewModel CreateVectorizedMirroredFabricPiece(
            ITableItemBackgroundImageViewModel backgroundImageViewModel,
            IShapeCollectionViewModel shapeCollectionViewModel,
            string title
        );

        /// <summary>
        /// Detect nearest shape lines from a targeted background image point, create shape points and create a
        /// shape line between them inside the fabric piece.
        /// </summary>
        /// <param name="backGroundImage">Background image to vectorize.</param>
        /// <param name="fabricPiece">Vectorized fabric piece to add the shape element to.</param>
        /// <param name="targetPoint">Position for detecting nearest shape lines.</param>
        void CreateVectorizedShapeElement(
            ITableItemBackgroundImageViewModel backGroundImage,
            ITableItemFabricPieceViewModel fabricPiece,
            Point targetPoint
        );

        /// <summary>
        /// Detect nearest shape lines from a background image rectangular area, Create shape points and create a
        /// shape line between them inside the fabric piece.
        /// </summary>
        /// <param name="backGroundImage">Background image to vectorize.</param>
        /// <param name="fabricPiece">Vectorized fabric piece to add the shape element to.</param>
        /// <param name="detectArea">Rectangular area for detecting nearest shape lines.</param>
        void CreateVectorizedShapeElement(
            ITableItemBackgroundImageViewModel backGroundImage,
            ITableItemFabricPieceViewModel fabricPiece,
            Rect detectArea
        );

        /// <summary>
        /// Checks if a given <paramref name="shapeElementViewModel"/> can be mirrored.
        /// </summary>
        /// <param name="shapeElementViewModel">The shape element view model to check.</param>
        /// <param name="onHorizontalAxis">True, if the <paramref name="shapeElementViewModel"/> has to be mirrored at the horizontal axis; False if it has to be mirrored at the vertical one.</param>
        /// <returns>True, if the shape element can be mirrored; False otherwise.</returns>
        bool CanMirrorShapeElement(IShapeElementDataViewModel shapeElementViewModel, bool onHorizontalAxis);

        /// <summary>
        /// Creates a new fabric piece for import of Dxf geometries to grading view.
        /// Creates mirrored fabric pieces too.
        /// </summary>
        /// <param name="shapeCollectionViewModel">Shape collection that will contain the new shape.</param>
        /// <param name="name">Name of new shape.</param>
        /// <param name="mirror">Create a mirrored fabric piece</param>
        /// <param name="leftEndPoints">Left start points of imported dxf geometry</param>
        /// <param name="rightEndPoints">Right start points of imported dxf geometry.</param>
        /// <param name="quantity">Number of fabric pieces to be created.</param>
        /// <param name="tableItemStitchDensityViewModel">StichDensity of fabric.</param>
        /// <returns>The created fabric piece.</returns>
        ITableItemFabricPieceViewModel CreateDxfImportFabricPieceForGrading(
            IShapeCollectionViewModel shapeCollectionViewModel,
            string name,
            bool mirror,
            List<Position<double>> leftEndPoints,
            List<Position<double>> rightEndPoints,
            int quantity,
            ITableItemStitchDensityViewModel tableItemStitchDensityViewModel);

        /// <summary>
        /// Creates a new shape element in source shape imported from a Dxf geometry.
        /// </summary>
        /// <param name="fabricPieceViewModel">Fabric piece to add the shape element to.</param>
        /// <param name="endPointList">List of points connected to empty end grading points in fabric piece.</param>
        void CreateDxfImportShapeElement(ITableItemFabricPieceViewModel fabricPieceViewModel, List<Position<double>> endPointList);
    }
}
