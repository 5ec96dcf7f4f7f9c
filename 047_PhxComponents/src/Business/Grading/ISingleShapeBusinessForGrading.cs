/*
 * Declares the grading variant of single-shape operations: raster calculation, creating and moving
 * grading points, finding lines and marks mirrored over the origin, copying their data to the
 * mirrored side or to all sizes, and updating line geometry. Implementers must also provide the
 * members of its three base interfaces.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business.Grading
{
    public interface ISingleShapeBusinessForGrading : IShapingBusinessForGradingBase, IShapingBusinessBase, ISingleShapeBusinessBase
    {
        /// <summary>
        /// Works out the raster information (stitch raster) of the given single shape, which its
        /// thumbnail and printouts draw.
        /// </summary>
        void CalculateRasterInformation(ISingleShapeDataViewModel singleShapeDataViewModel);
        /// <summary>
        /// The last three parameters are optional, so a caller may pass only the target line, the
        /// offsets and the mirror flag.
        /// </summary>
        ITableItemGradingPointViewModel CreateGradingPointForShapeLine(ITableItemShapeLineViewModel destShapeLine, double offsetLinearX, double offsetLinearY, bool insertMirrored, Guid shapeTypeControlId = default(Guid), Key16 gradingPointKey =  default(Key16), Key16 mirroredGradingPointKey = default(Key16));
        /// <summary>
        /// Unlike the shape-line variant, this takes the single shape and a mark content kind
        /// instead of a destination line.
        /// </summary>
        ITableItemGradingPointViewModel CreateGradingPointForShapeMarkForGrading(ISingleShapeDataViewModel singleShapeDataViewModel, double offsetLinearX, double offsetLinearY, bool insertMirrored, MarkContentKind markContentKind);
        /// <summary>
        /// Pairs with IsShapeLineMirroredOverOrigin, which answers with a bool for the same master
        /// line.
        /// </summary>
        ITableItemShapeLineViewModel GetMirroredOverOriginShapeLine(ITableItemShapeLineViewModel masterShapeLine);
        bool IsShapeLineMirroredOverOrigin(ITableItemShapeLineViewModel masterShapeLine);
        /// <summary>
        /// Deltas are in cm; the point to skip and both flags default to null and false, so most
        /// callers pass only the shape, the points and the deltas.
        /// </summary>
        void MoveGradingPointsForGrading(ISingleShapeDataViewModel singleShapeDataViewModel, IList<ITableItemGradingPointViewModel> gradingPoints, double deltaInCmX, double deltaInCmY, ITableItemGradingPointViewModel gpDepenendGpToIgnore = null, bool ignoreUpdate = false, bool moveInsideGroup = false);
        ITableItemShapeMarkViewModel GetMirroredOverOriginShapeMarkVm(ITableItemShapeMarkViewModel shapeMark);
        bool IsShapeMarkMirroredOverOrigin(ITableItemShapeMarkViewModel shapeMark);
        /// <summary>
        /// The copy kind chooses between the mirrored side and all sizes; the shape-line
        /// counterpart below takes its own kind enum.
        /// </summary>
        void CopyShapeMarkDataToMirrorredSideOrToAllSizes(CopyShapeMarkDataKind copyKind, ITableItemShapeMarkViewModel sourceShapeMark);
        void CopyShapeLineDataToMirrorredSideOrToAllSizes(CopyShapeLineDataKind copyKind, ITableItemShapeLineViewModel sourceShapeLine);
        void UpdateShapeLineGeometry(ITableItemShapeLineViewModel modifiedShapeLine, bool behaviorChanged, TableItemShapeLineViewModelProperties changedProperty);
        /// <summary>
        /// The steppings arrive as one pair, line objects as key and integer positions as value,
        /// and the bool reports the outcome.
        /// </summary>
        bool SetPredefinedStepSublinesAndBasePoints(ITableItemShapeLineViewModel shapeLine, KeyValuePair<IList<ILineObject>, IList<Position<int>>> predefinedSteppings);
        void UpdateGradingPointMarks(ISingleShapeDataViewModel singleShapeDataViewModel);
        void CopyPointPropertiesTo(ITableItemGradingPointViewModel sourcePoint, ITableItemGradingPointViewModel targetPoint, ISingleShapeDataViewModel targetSingleShapeDataViewModel);
    }
}
