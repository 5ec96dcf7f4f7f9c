using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business.Base
{
    /// <summary>
    /// Fabric piece operations shared by the grading and the line shape shaping.
    /// </summary>
    public interface IFabricPieceBusinessBase : IShapingBusinessBase
    {
        /// <summary>
        /// The side a contour tracer walks along. The order is a turn order: one up is a quarter
        /// turn clockwise, one down a quarter turn anticlockwise (modulo 4).
        /// </summary>
        enum Direction : byte
        {
            Left,
            Top,
            Right,
            Bottom
        }

        void RemoveShapeElement(IShapeElementDataViewModel shapeElementDataViewModel);
        void RemoveFabricPiece(ITableItemFabricPieceViewModel fabricPieceViewModel);
        ITableItemFabricPieceViewModel Duplicate(ITableItemFabricPieceViewModel sourceFabricPieceViewModel);
        void GetSingleStepVectorsFromBitmap(WriteableBitmap bitmap, out List<Direction> leftSingleStepVectors, out Position<int> startPixel, out List<Direction> rightSingleStepVectors, Color? outsideShapeColor = null);
        void MirrorShapeMarkDesignElementContent(ITableItemGradingPointViewModel gradingPointViewModel, bool horizontal);
        void UpdateFabricPieceProperty(ITableItemFabricPieceViewModel fabricPieceViewModel, TableItemRefFabricPieceProperties changedValue);
        void UpdateFabricPieceStartData(ITableItemFabricPieceViewModel fabricPieceViewModel);
        void UpdateFabricPieceProperty(ITableItemFabricPieceViewModel fabricPieceViewModel, ProtectionRowsRefProperties changedValue);
    }
}
