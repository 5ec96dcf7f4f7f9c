/*
 * Declares, on top of IShapingBusinessBase, the grading point operations that work on
 * ITableItemGradingPointViewModel instances. These are yes-or-no queries, candidate lists for
 * control dimensioning and anchor moves, lookups of mirrored points, dimensionings and fixed
 * directions, and the changes that join, unmirror or remove points. Several changing members take
 * a withUpdate flag that defaults to true, and the single-point Remove takes forceRemoving, which
 * defaults to false, so callers that leave them out get those values.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Grading point operations shared by the grading and the line shape shaping: position in
    /// the shape line chain, mirrorings, position dependencies, control dimensionings, removal.
    /// </summary>
    public interface IGradingPointBusinessBase : IShapingBusinessBase
    {
        ITableItemGradingPointViewModel GetMirroredOnVerticalOriginAxisGradingPoint(ITableItemGradingPointViewModel x1);
        bool IsLastGradingPoint(ITableItemGradingPointViewModel gp);
        bool IsShapeMark(ITableItemGradingPointViewModel gp);
        bool IsFirstGradingPoint(ITableItemGradingPointViewModel gp);
        bool IsRemovable(ITableItemGradingPointViewModel tableItemGradingPointViewModel);
        /// <summary>
        /// isHorizontal selects the direction. GetPossibleGradingPointsForControlDimensioning takes
        /// the same flag, so a candidate list and a check for one target refer to the same
        /// direction only when both get the same value.
        /// </summary>
        bool CanSetControlDimensioningTo(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel targetGradingPoint, bool isHorizontal);
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForControlDimensioning(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal);
        /// <summary>
        /// When the optional flags are left out, isHorizontal is false and withUpdate is true.
        /// </summary>
        void JoinGradingPoints(ITableItemGradingPointViewModel sourceGradingPoint, ITableItemGradingPointViewModel clientGradingPoint, bool isHorizontal = false, bool withUpdate = true);
        void RemoveGradingPointMirroringOnVerticalOriginAxis(ITableItemGradingPointViewModel gradingPointViewModel);
        void RemoveGradingPointMirroringLocal(ITableItemGradingPointViewModel gradingPointViewModel);
        void RemoveAllGradingPointMirrorings(ITableItemGradingPointViewModel gradingPointViewModel);
        void RemoveGradingPointMirroring(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel mirrorGp, bool withUpdate = true);
        /// <summary>
        /// The single-point Remove returns a bool and can be forced. The overload for a sequence
        /// returns nothing and takes no force flag.
        /// </summary>
        bool Remove(ITableItemGradingPointViewModel gp, bool forceRemoving = false);
        void Remove(IEnumerable<ITableItemGradingPointViewModel> gradingPointsToRemove);
        IList<ITableItemDimensioningViewModel> GetDimensionings(ITableItemGradingPointViewModel gradingPointViewModel);
        FixedDirectionType GetFixedDirectionInCurrentSize(ITableItemGradingPointViewModel gradingPointViewModel);
        FixedDirectionType GetFixedDirectionForRelativeMovingInsideGroupInCurrentSize(ITableItemGradingPointViewModel gradingPointViewModel);
        void RemoveAllGradingPositionDependencies(ITableItemGradingPointViewModel gradingPointViewModel);
        void RemoveGradingPositionDependency(ITableItemGradingPointViewModel sourceGp, ITableItemGradingPointViewModel partnerGp, bool withUpdate = true);
        ITableItemGradingPointViewModel GetMirroredGradingPointOfVerticalOriginAxis(ITableItemGradingPointViewModel sourceGp);
        /// <summary>
        /// Unlike the other members, this one also takes a single shape data view model and returns
        /// a reference position info view model.
        /// </summary>
        ITableItemRefPositionInfoBaseViewModel GetGradingLineCalculatorInfo(ITableItemGradingPointViewModel gradingPointViewModel, ISingleShapeDataViewModel singleShapeDataViewModel);
        bool IsFromShapeElementBase(ITableItemGradingPointViewModel gradingPointViewModel);
        bool IsOriginFromAdditionalShapeElementWithOnlyOneSide(ITableItemGradingPointViewModel gradingPointViewModel);
        /// <summary>
        /// Takes the shape element together with the point to move, and returns the possible anchor
        /// points as a sequence.
        /// </summary>
        IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForMovingAnchor(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpToMove);
        bool Unmirror(ITableItemGradingPointViewModel gp, bool withUpdate = true);
        bool CanBeMirrored(ITableItemGradingPointViewModel gradingPointViewModel);
    }
}
