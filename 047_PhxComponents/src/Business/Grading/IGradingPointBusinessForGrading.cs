using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System.Collections.Generic;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Contains actions of <see cref="ETableViewModelType.GradingPoint"/> which is only allowed to perform in Grading cockpit.
    /// </summary>
    public interface IGradingPointBusinessForGrading : IShapingBusinessForGradingBase, IGradingPointBusinessBase
    {
        /// <summary>
        /// Checks if another can be insert before <paramref name="gradingPointViewModel"/>.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to check.</param>
        /// <param name="insertMirrored">True, if grading point will get inserted into an existing mirrored grading point symmetry.</param>
        /// <returns>-/-.</returns>
        bool CanBeInsertAnotherGradingPointBefore(ITableItemGradingPointViewModel gradingPointViewModel, bool insertMirrored);

        /// <summary>
        /// Checks if <paramref name="gradingPointViewModel"/> is able to be mirrored.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point view model.</param>
        /// <returns>-/-.</returns>
        bool CanBeMirrored(ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Checks if <paramref name="sourceGradingPoint"/> is able to be mirrored to <paramref name="targetGradingPoint"/>.
        /// </summary>
        /// <param name="sourceGradingPoint">The grading point view model to check.</param>
        /// <param name="targetGradingPoint">The possible mirrored grading point.</param>
        /// <returns>-/-.</returns>
        bool CanBeMirroredTo(
            ITableItemGradingPointViewModel sourceGradingPoint,
            ITableItemGradingPointViewModel targetGradingPoint);

        /// <summary>
        /// Checks if local mirroring of <paramref name="gradingPointViewModel"/> can be removed.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to unmirror locally.</param>
        /// <returns>-/-.</returns>
        bool CanLocalMirrorringBeRemoved(ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Gets the not <see cref="ITableItemMeasuringViewModel"/> attached dimensionings of a grading point.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to get the dimensionings of.</param>
        /// <returns>The <see cref="ITableItemDimensioningViewModel"/>s of the grading point.</returns>
        IList<ITableItemDimensioningViewModel> GetDimensionings(ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Gets a list of all grading points that could be set as a axis point for a mirrored grading point.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shapecollection view model containing the grading point to place the list.</param>
        /// <param name="isMirroringOnHorizontalAxis">True, if mirroring should become set on the horizontal axis; False if mirroring should become set on the vertical axis.</param>
        /// <param name="startGradingPoint">The start mirroring grading point.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleAxisGradingPointsToSetMirrorGradingPoint(
            IShapeCollectionViewModel shapeCollectionViewModel,
            bool isMirroringOnHorizontalAxis,
            ITableItemGradingPointViewModel startGradingPoint);

        /// <summary>
        /// Gets a list of all grading points that could be set as a left end points of nearly positioned fabric pieces.
        /// </summary>
        /// <param name="leftStartGradingPoint">The left start grading point of a fabric piece.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsLeftEndPoint(
            ITableItemGradingPointViewModel leftStartGradingPoint);

        /// <summary>
        /// Gets a list of all grading points that could be set as a left start points of nearly positioned fabric pieces.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model containing the grading points.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsLeftStartPoint(
            IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Gets a list of all grading points that could be set as a right end points of nearly positioned fabric pieces.
        /// </summary>
        /// <param name="rightStartGradingPoint">The right start grading point of a fabric piece.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsRightEndPoint(
            ITableItemGradingPointViewModel rightStartGradingPoint);

        /// <summary>
        /// Gets a list of all grading points that could be set as a right start points of nearly positioned fabric pieces.
        /// </summary>
        /// <param name="leftStartGradingPoint">The left start grading point of the last fabric piece.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCombineAsRightStartPoint(
            ITableItemGradingPointViewModel leftStartGradingPoint);

        /// <summary>
        /// Gets a list of all grading points that could be set as a symmetrically positioned grading point.
        /// </summary>
        /// <param name="sourceGradingPoint">The source grading point to create symmetry for.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForCreateSymmetry(
            ITableItemGradingPointViewModel sourceGradingPoint);

        /// <summary>
        /// Gets a list of all grading points that could be set as a start point of a dimensioning.
        /// </summary>
        /// <param name="sourceGradingPoint">The source grading point.</param>
        /// <param name="isHorizontal">True, for horizontal dimensioning; False for vertical dimensioning.</param>
        /// <returns>The possible start points for dimensioning.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForDimensioning(
            ITableItemGradingPointViewModel sourceGradingPoint,
            bool isHorizontal);

        /// <summary>
        /// Gets a list of all grading points that could be unmirrored locally.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shapecollection view model containing the grading point to place the list.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForRemoveLocalMirrroring(
            IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Gets a list of all grading points that could be unmirrored on vertical origin axis.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shapecollection view model containing the grading point to place the list.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForRemoveMirrroringOnVerticalOriginAxis(
            IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Gets a list of all grading points that could be position dependent for another grading point.
        /// </summary>
        /// <param name="sourceGradingPoint">The source grading point to get the list of possible positioned dependent grading points for.</param>
        /// <param name="isHorizontal">True, if position should be dependent in horizontal direction; False for vertical direction.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetGradingPointPositionDependency(
            ITableItemGradingPointViewModel sourceGradingPoint,
            bool isHorizontal);

        /// <summary>
        /// Gets a list of all grading points that could be set as a mirror point for a grading point.
        /// </summary>
        /// <param name="sourceGradingPoint">The source grading point to get the list of possible mirrored grading points for.</param>
        /// <param name="axisGradingPoint">The axis grading point to set the mirror on.</param>
        /// <param name="isMirroringHorizontalAxis">True, if grading point should become mirrored horizontal; False otherwise.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetMirrorGradingPoint(
            ITableItemGradingPointViewModel sourceGradingPoint,
            ITableItemGradingPointViewModel axisGradingPoint,
            bool isMirroringHorizontalAxis);

        /// <summary>
        /// Gets a list of all grading points that could be set as a mirror source point for a grading point.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model containing the grading points.</param>
        /// <param name="isMirroringOnHorizontalAxis">True, if mirroring should become set on the horizontal axis; False if mirroring should become set on the vertical axis.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleSourceGradingPointsToSetMirrorGradingPoint(
            IShapeCollectionViewModel shapeCollectionViewModel,
            bool isMirroringOnHorizontalAxis);

        /// <summary>
        /// Gets a list of all grading points that could be joined to another grading point.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model containing the grading points.</param>
        /// <returns>-/-.</returns>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleSourceGradingPointsToJoinGradingPoint(
            IShapeCollectionViewModel shapeCollectionViewModel);

        /// <summary>
        /// Inverts a <paramref name="sourceGradingPoint"/> to the target <paramref name="targetGradingPoint"/>.
        /// </summary>
        /// <param name="sourceGradingPoint">The grading point to invert.</param>
        /// <param name="targetGradingPoint">The grading point to invert.</param>
        /// <param name="horizontal">True, if grading points should become mirrored horizontal; False otherwise.</param>
        /// <param name="sizeToModify">The shapesize to modify the grading points up, null for all sizes.</param>
        void InvertToGradingPoint(
            ITableItemGradingPointViewModel sourceGradingPoint,
            ITableItemGradingPointViewModel targetGradingPoint,
            bool horizontal,
            IShapeSizeDataViewModel sizeToModify = null);

        /// <summary>
        /// Checks if the <paramref name="gradingPointViewModel"/> is removable on occlusion of the metod;
        /// It can become removed only if it has no dependencies or if it has no further mirroring or if the mirroring point can become moved to another existing grading point.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to check.</param>
        /// <returns>-/-.</returns>
        bool IsRemovable(ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Mirrors a grading point.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to mirror.</param>
        /// <param name="withUpdate">True, if it should become updated; False otherwise.</param>
        /// <returns>True, if a grading point was mirrored; False otherwise.</returns>
        bool Mirror(ITableItemGradingPointViewModel gradingPointViewModel, bool withUpdate = true);

        /// <summary>
        /// Mirrors a grading point in relation to a grading point axis.
        /// </summary>
        /// <param name="gradingPointSource">The source grading point.</param>
        /// <param name="gradingPointToMirror">The grading point to mirror.</param>
        /// <param name="gradingPointAxis">The axis grading point to mirror at.</param>
        /// <param name="isMirroringHorizontal">True, if grading points should become mirrored horizontal; False otherwise.</param>
        void MirrorGradingPointOnGradingPointAxis(
            ITableItemGradingPointViewModel gradingPointSource,
            ITableItemGradingPointViewModel gradingPointToMirror,
            ITableItemGradingPointViewModel gradingPointAxis,
            bool isMirroringHorizontal);

        /// <summary>
        /// Mirrors a grading point and all of the dependent points to a target grading point.
        /// </summary>
        /// <param name="sourceGradingPoint">The grading point to mirror.</param>
        /// <param name="targetGradingPoint">The grading point to mirror to.</param>
        /// <param name="horizontal">True, if grading points should become mirrored horizontal; False otherwise.</param>
        /// <param name="sizeToModify">The shapesize to modify the grading points up, null for all sizes.</param>
        void MirrorOnGradingPoint(
            ITableItemGradingPointViewModel sourceGradingPoint,
            ITableItemGradingPointViewModel targetGradingPoint,
            bool horizontal,
            IShapeSizeDataViewModel sizeToModify = null);

        /// <summary>
        /// Sets the mirror of a source grading point to a target grading point
        /// </summary>
        /// <param name="sourceGp">The source grading point to mirror.</param>
        /// <param name="targetGp">the target grading point to get the mirrored one.</param>
        /// <returns>-/-.</returns>
        bool MirrorTo(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel targetGp);

        /// <summary>
        /// Removes the mirroring on the vertical origin axis of a grading point.
        /// </summary>
        /// <param name="gradingPointViewModel">The grading point to remove the mirroring of.</param>
        void RemoveGradingPointMirroringOnVerticalOriginAxis(
            ITableItemGradingPointViewModel gradingPointViewModel);

        /// <summary>
        /// Unmirror a grading point.
        /// </summary>
        /// <param name="gp">The grading point to unmirror.</param>
        /// <param name="withUpdate">True, if it should become updated; False otherwise.</param>
        /// <returns>True, if a grading point unmirroring was successful; False otherwise.</returns>
        bool Unmirror(ITableItemGradingPointViewModel gp, bool withUpdate = true);

        /// <summary>
        /// Checks if a <paramref name="gp"/> is located on the left half in fabric piece.
        /// </summary>
        /// <param name="gp">The grading point to check.</param>
        /// <returns>-/-.</returns>
        bool IsLocationLeftHalf(ITableItemGradingPointViewModel gp);

        /// <summary>
        /// Checks if two grading points can be inverted.
        /// </summary>
        /// <param name="gp1">The first grading point.</param>
        /// <param name="gp2">The second grading point.</param>
        /// <param name="horizontal">True, if grading points should become mirrored horizontal; False otherwise.</param>
        /// <returns>True, if two grading points can be inverted; False otherwise.</returns>
        bool CanGradingPointsBeInverted(
            ITableItemGradingPointViewModel gp1,
            ITableItemGradingPointViewModel gp2,
            bool horizontal);

        /// <summary>
        /// Checks if dimensioning can be flipped.
        /// </summary>
        /// <param name="gpFixed">Grading point that dimensioning is connected to.</param>
        /// <param name="gpToFlip">Grading point that dimensioning has to be flipped to.</param>
        /// <param name="horizontal">Dimensioning orientation.</param>
        /// <returns>True, if dimensioning of a grading point can be flipped; False otherwise.</returns>
        bool CanFlipDimensioning(
            ITableItemGradingPointViewModel gpFixed,
            ITableItemGradingPointViewModel gpToFlip,
            bool horizontal);
    }
}
