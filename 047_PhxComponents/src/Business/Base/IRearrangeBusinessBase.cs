/*
 * Declares the z-order operations of a shaping business object: moving elements forward, to the
 * front, backward or to the back, and computing new z-index values within a fabric piece.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business.Base {
    public interface IRearrangeBusinessBase : IShapingBusinessBase {
        void BringForward();
        void BringToFront();
        /// <summary>
        /// The shape element variants take a ShapeElementType, so their values are computed per
        /// element kind; the knitting range and shape mark variants take only the fabric piece.
        /// </summary>
        int GetNewBackZIndexForShapeElement(ITableItemFabricPieceViewModel fabricpiece, ShapeElementType shapeElementType);
        int GetNewFrontZIndexForKnittingRange(ITableItemFabricPieceViewModel fabricpiece);
        int GetNewFrontZIndexForShapeElement(ITableItemFabricPieceViewModel fabricpiece, ShapeElementType shapeElementType);
        int GetNewFrontZIndexForShapeMark(ITableItemFabricPieceViewModel fabricpiece);
        int GetZIndexForShapeElementFadeOut(IShapeElementData shapeelement);
        int GetZIndexForShapemarkAtShapeLineStartOrEnd(IShapeElementData shapeelement);
        void SendBackward();
        void SentToBack();
    }
}
