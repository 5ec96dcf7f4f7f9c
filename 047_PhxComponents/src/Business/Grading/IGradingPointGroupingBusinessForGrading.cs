using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Contains actions of <see cref="ETableViewModelType.GradingPointGrouping"/> which is only allowed to perform in Grading cockpit.
    /// </summary>
    public interface IGradingPointGroupingBusinessForGrading : IShapingBusinessForGradingBase, IGradingPointGroupingBusinessBase
    {
        #region Methods (public)

        /// <summary>
        /// Adds the <paramref name="gradingPointViewModelsToAddToGroup"/> to the selected grading point grouping.
        /// </summary>
        /// <param name="group">The selected grading point grouping.</param>
        /// <param name="gradingPointViewModelsToAddToGroup">The grading points to be added to the group.</param>
        /// <returns>True, if they were added; False otherwise.</returns>
        bool AddGradingPointsToGroup(
        ITableItemGradingPointGroupingViewModel group,
        IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup);

        /// <summary>
        /// Adds the <paramref name="gradingPointViewModelsToAddToGroup"/> and <paramref name="shapeElementViewModelsToAddToGroup"/> to the selected <paramref name="group"/>.
        /// </summary>
        /// <param name="group">The selected grading point grouping.</param>
        /// <param name="gradingPointViewModelsToAddToGroup">The grading points to be added to the group.</param>
        /// <param name="shapeElementViewModelsToAddToGroup">The shape elements to be added to the group.</param>
        /// <returns>True, if they were added; False otherwise.</returns>
        bool AddGradingPointsToGroup(
            ITableItemGradingPointGroupingViewModel group,
            IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup,
            IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToAddToGroup);

        /// <summary>
        /// Checks if a <paramref name="gradingPointViewModelsToAddToGroup"/> can be added to the selected <paramref name="group"/>.
        /// </summary>
        /// <param name="group">The selected grading point grouping.</param>
        /// <param name="gradingPointViewModelsToAddToGroup">The grading points to be added to the group.</param>
        /// <returns>True, if they can be added; False otherwise.</returns>
        bool CanAddGradingPointsToGroup(
            ITableItemGradingPointGroupingViewModel group,
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup);

        /// <summary>
        /// Checks if a <paramref name="gradingPointViewModelsToAddToGroup"/> and <paramref name="shapeElementViewModelsToGroup"/> can be added to the selected <paramref name="group"/>.
        /// </summary>
        /// <param name="group">The selected grading point grouping.</param>
        /// <param name="gradingPointViewModelsToAddToGroup">The grading points to be added to the group.</param>
        /// <param name="shapeElementViewModelsToGroup">The shape elements to be added to the group.</param>
        /// <returns>True, if they can be added; False otherwise.</returns>
        bool CanAddGradingPointsToGroup(
            ITableItemGradingPointGroupingViewModel group,
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToAddToGroup,
            IReadOnlyList<IShapeElementDataViewModel> shapeElementViewModelsToGroup);

        /// <summary>
        /// Checks if the desired <paramref name="gradingPointViewModelsToGroup"/> can be added to a group.
        /// </summary>
        /// <param name="gradingPointViewModelsToGroup">The grading points.</param>
        /// <returns>True, if they can be grouped; False otherwise.</returns>
        bool CanGradingPointsBeGrouped(
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup);

        /// <summary>
        /// Checks if the desired <paramref name="gradingPointViewModelsToGroup"/> and <paramref name="shapeElementViewModelsToGroup"/> can be added to a group.
        /// </summary>
        /// <param name="gradingPointViewModelsToGroup">The grading points.</param>
        /// <param name="shapeElementViewModelsToGroup">The shape elements.</param>
        /// <returns>True, if they can be grouped; False otherwise.</returns>
        bool CanGradingPointsBeGrouped(
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup,
            IReadOnlyList<IShapeElementDataViewModel> shapeElementViewModelsToGroup);

        /// <summary>
        /// Checks if it is allowed to remove a list of specific grading points from a group.
        /// </summary>
        /// <param name="group">The group the check is for.</param>
        /// <param name="gradingPointViewModelsToRemoveFromGroup">The grading points to remove from the group.</param>
        /// <returns>True, if they can be removed; False otherwise.</returns>
        bool CanRemoveGradingPointsFromGroup(
            ITableItemGradingPointGroupingViewModel group,
            IReadOnlyList<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup);

        /// <summary>
        /// Gets the possible grasper positions to scale a grouping.
        /// </summary>
        /// <param name="singeShapeVm">Single shape view model</param>
        /// <param name="group">The group.</param>
        /// <returns>The created positions.</returns>
        GradingPointGroupingGrasperPositions GetGradingPointGroupScalingDirections(
            ISingleShapeDataViewModel singeShapeVm,
            ITableItemGradingPointGroupingViewModel group);

        /// <summary>
        /// Calculates the top left and bottom right point that defines the surrounding rectangle.
        /// </summary>
        /// <param name="singeShapeVm">Single shape view model</param>
        /// <param name="group">Grading point grouping</param>
        /// <param name="calculateFromTargetpoint">If true, calculate from element target points.</param>
        /// <returns>
        /// A <see cref="Tuple"/> of two <see cref="Position{T}"/>.
        /// The first <see cref="Position{T}"/> defines the top left point.
        /// The second <see cref="Position{T}"/> defines the bottom right point.
        /// </returns>
        Tuple<Position<double>, Position<double>> GetSurroundingRectangleForSize(
            ISingleShapeDataViewModel singeShapeVm,
            ITableItemGradingPointGroupingViewModel group,
            bool calculateFromTargetpoint = false);

        /// <summary>
        /// Groups grading points together.
        /// </summary>
        /// <param name="gradingPointViewModelsToGroup">The grading points.</param>
        /// <returns>The created grading point grouping.</returns>
        ITableItemGradingPointGroupingViewModel GroupGradingPoints(
            IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup);

        /// <summary>
        /// Groups grading points and existing shape elements together.
        /// </summary>
        /// <param name="gradingPointViewModelsToGroup">The grading points.</param>
        /// <param name="shapeElementViewModelsToGroup">The shape elements.</param>
        /// <returns>The created grading point grouping.</returns>
        ITableItemGradingPointGroupingViewModel GroupGradingPoints(
            IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToGroup,
            IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToGroup);

        /// <summary>
        /// Moves grading point groupings.
        /// </summary>
        /// <param name="gradingPointGroupingViewModelToMove">The grading point grouping to move.</param>
        /// <param name="singleShapeVm">Single shape view model</param>
        /// <param name="offset">The offset on screen.</param>
        /// <returns>True, if moving was successful; False otherwise.</returns>
        bool MoveGradingPointGrouping(
            ITableItemGradingPointGroupingViewModel gradingPointGroupingViewModelToMove,
            ISingleShapeDataViewModel singleShapeVm,
            Point offset);

        /// <summary>
        /// Moves grading point groupings.
        /// </summary>
        /// <param name="gradingPointGroupingViewModelsToMove">The grading point grouping to move.</param>
        /// <param name="singleShapeVm">Single shape view model</param>
        /// <param name="deltaInCmX">Displacement in x in cm.</param>
        /// <param name="deltaInCmY">Displacement in y in cm.</param>
        /// <returns>True, if moving was successful; False otherwise.</returns>
        bool MoveGradingPointGroupings(
            IEnumerable<ITableItemGradingPointGroupingViewModel> gradingPointGroupingViewModelsToMove,
            ISingleShapeDataViewModel singleShapeVm,
            double deltaInCmX,
            double deltaInCmY);

        /// <summary>
        /// Removes grading points from their group.
        /// </summary>
        /// <param name="gradingPointViewModelsToRemoveFromGroup">The grading point .</param>
        /// <returns>True, if they can be removed; False otherwise.</returns>
        bool RemoveGradingPointsFromGroup(
        IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup);

        /// <summary>
        /// Removes grading points and shape elements from their group.
        /// </summary>
        /// <param name="gradingPointViewModelsToRemoveFromGroup">The grading point .</param>
        /// <param name="shapeElementViewModelsToRemoveFromGroup">The shape elements.</param>
        /// <returns>True, if they can be removed; False otherwise.</returns>
        bool RemoveGradingPointsFromGroup(
            IEnumerable<ITableItemGradingPointViewModel> gradingPointViewModelsToRemoveFromGroup,
            IEnumerable<IShapeElementDataViewModel> shapeElementViewModelsToRemoveFromGroup);

        /// <summary>
        /// Scale the <paramref name="group"/> corresponding to the <paramref name="singeShapeVm"/> and <paramref name="grasperPositions"/>.
        /// </summary>
        /// <param name="singeShapeVm">Single shape view model</param>
        /// <param name="group">The selected grading point grouping.</param>
        /// <param name="grasperPositions">Positions of the grasper which are used for scaling.</param>
        /// <param name="deltaInCmX">Displacement in x in cm.</param>
        /// <param name="deltaInCmY">Displacement in y in cm.</param>
        /// <returns>True, if successful; False otherwise.</returns>
        bool ScaleGradingPointGroup(
            ISingleShapeDataViewModel singeShapeVm,
            ITableItemGradingPointGroupingViewModel group,
            GradingPointGroupingGrasperPositions grasperPositions,
            double deltaInCmX,
            double deltaInCmY);

        /// <summary>
        /// Un-groups grading points.
        /// </summary>
        /// <param name="gradingPointGroupingViewModelsToUnGroup">The grading point groupings to un-group.</param>
        void UnGroupGradingPoints(
        IEnumerable<ITableItemGradingPointGroupingViewModel> gradingPointGroupingViewModelsToUnGroup);
        #endregion Methods
    }
}
