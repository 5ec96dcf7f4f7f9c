using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.Business
{
    /// <summary>
    /// Drawing order of the parts of a single shape: shape elements, shape marks and knitting range
    /// placements each have their own z-index order (a higher z-index is drawn in front). The four
    /// arrange commands act on what the selection service holds selected; the Get methods give the
    /// z-index for a part that is being created.
    /// </summary>
    internal abstract class RearrangeBusinessBase : IRearrangeBusinessBase
    {
        protected RearrangeBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        private enum ZOrderMove
        {
            Forward,
            ToFront,
            Backward,
            ToBack
        }

        public void BringForward() => Rearrange(ZOrderMove.Forward);

        public void BringToFront() => Rearrange(ZOrderMove.ToFront);

        public void SendBackward() => Rearrange(ZOrderMove.Backward);

        public void SentToBack() => Rearrange(ZOrderMove.ToBack);

        /// <summary>
        /// Behind every shape element of the fabric piece, in every size.
        /// </summary>
        public int GetNewBackZIndexForShapeElement(ITableItemFabricPieceViewModel fabricpiece, ShapeElementType shapeElementType)
        {
            return ShapeElementsOf(fabricpiece).Select(element => element.ZIndex).DefaultIfEmpty(0).Min() - 1;
        }

        /// <summary>
        /// In front of every shape element of the fabric piece, in every size: a new element of any
        /// type comes in front of the existing ones.
        /// </summary>
        public int GetNewFrontZIndexForShapeElement(ITableItemFabricPieceViewModel fabricpiece, ShapeElementType shapeElementType)
        {
            return ShapeElementsOf(fabricpiece).Select(element => element.ZIndex).DefaultIfEmpty(0).Max() + 1;
        }

        public int GetNewFrontZIndexForShapeMark(ITableItemFabricPieceViewModel fabricpiece)
        {
            return SingleShapesOf(fabricpiece)
                .SelectMany(ShapeMarksOf)
                .Select(mark => mark.ZIndex)
                .DefaultIfEmpty(0)
                .Max() + 1;
        }

        public int GetNewFrontZIndexForKnittingRange(ITableItemFabricPieceViewModel fabricpiece)
        {
            return SingleShapesOf(fabricpiece)
                .SelectMany(KnittingRangePlacementsOf)
                .Select(placement => placement.ZIndex)
                .DefaultIfEmpty(0)
                .Max() + 1;
        }

        /// <summary>
        /// The fade-out of an element is drawn in the element's own layer.
        /// </summary>
        public int GetZIndexForShapeElementFadeOut(IShapeElementData shapeelement)
        {
            return shapeelement.ZIndex;
        }

        /// <summary>
        /// A mark that sits at the start or end of a shape line is drawn in the layer of the line's
        /// shape element.
        /// </summary>
        public int GetZIndexForShapemarkAtShapeLineStartOrEnd(IShapeElementData shapeelement)
        {
            return shapeelement.ZIndex;
        }

        private static void Rearrange(ZOrderMove move)
        {
            ISelectionService selectionService = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService;

            // Shape elements and shape marks stand once per size under the same key: the order is
            // changed in every size of the fabric piece alike.
            var selectedElements = selectionService.SelectedShapeElementViewModels.SelectedItems.ToList();
            foreach (var fabricPiece in selectedElements.Select(element => element.SingleShapeDataViewModel?.FabricPieceViewModel).Where(piece => piece != null).Distinct())
            {
                var selectedKeys = new HashSet<ushort>(selectedElements
                    .Where(element => element.SingleShapeDataViewModel.FabricPieceViewModel == fabricPiece)
                    .Select(element => element.Key.Key));
                foreach (var singleShape in SingleShapesOf(fabricPiece))
                {
                    Reorder(singleShape.ShapeElementCollection.ToList(), element => selectedKeys.Contains(element.Key.Key),
                        element => element.ZIndex, (element, zIndex) => element.ZIndex = zIndex, move);
                }
            }

            var selectedMarks = selectionService.SelectedOriginOrFreeShapeMarkViewModels.SelectedItems.ToList();
            foreach (var fabricPiece in selectedMarks.Select(mark => mark.SingleShapeDataViewModel?.FabricPieceViewModel).Where(piece => piece != null).Distinct())
            {
                var selectedKeys = new HashSet<ushort>(selectedMarks
                    .Where(mark => mark.SingleShapeDataViewModel.FabricPieceViewModel == fabricPiece)
                    .Select(mark => mark.Key.Key));
                foreach (var singleShape in SingleShapesOf(fabricPiece))
                {
                    Reorder(ShapeMarksOf(singleShape).ToList(), mark => selectedKeys.Contains(mark.Key.Key),
                        mark => mark.ZIndex, (mark, zIndex) => mark.ZIndex = zIndex, move);
                }
            }

            // A knitting range placement belongs to one shape line or mark of one size.
            var selectedPlacements = selectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItems.ToList();
            foreach (var singleShape in selectedPlacements.Select(placement => placement.TableItemPositionInfoBaseViewModel?.SingleShapeDataViewModel).Where(shape => shape != null).Distinct())
            {
                Reorder(KnittingRangePlacementsOf(singleShape).ToList(), selectedPlacements.Contains,
                    placement => placement.ZIndex, (placement, zIndex) => placement.ZIndex = zIndex, move);
            }
        }

        /// <summary>
        /// Puts the selected items one step or all the way to the front or back of their order and
        /// hands the z-index values the items had before out again in the new order, so the values
        /// in use stay the same. One step forward passes the next unselected item in front;
        /// selected items keep their order among themselves.
        /// </summary>
        private static void Reorder<T>(IList<T> items, Func<T, bool> isSelected, Func<T, int> getZIndex, Action<T, int> setZIndex, ZOrderMove move)
        {
            var ordered = items.OrderBy(getZIndex).ToList();
            var zIndexes = ordered.Select(getZIndex).ToList();
            List<T> result;

            switch (move)
            {
                case ZOrderMove.ToFront:
                    result = ordered.Where(item => !isSelected(item)).Concat(ordered.Where(isSelected)).ToList();
                    break;
                case ZOrderMove.ToBack:
                    result = ordered.Where(isSelected).Concat(ordered.Where(item => !isSelected(item))).ToList();
                    break;
                case ZOrderMove.Forward:
                    result = new List<T>(ordered);
                    for (int i = result.Count - 2; i >= 0; i--)
                    {
                        if (isSelected(result[i]) && !isSelected(result[i + 1]))
                        {
                            (result[i], result[i + 1]) = (result[i + 1], result[i]);
                        }
                    }
                    break;
                default:
                    result = new List<T>(ordered);
                    for (int i = 1; i < result.Count; i++)
                    {
                        if (isSelected(result[i]) && !isSelected(result[i - 1]))
                        {
                            (result[i], result[i - 1]) = (result[i - 1], result[i]);
                        }
                    }
                    break;
            }

            for (int i = 0; i < result.Count; i++)
            {
                if (getZIndex(result[i]) != zIndexes[i])
                {
                    setZIndex(result[i], zIndexes[i]);
                }
            }
        }

        private static IEnumerable<ISingleShapeDataViewModel> SingleShapesOf(ITableItemFabricPieceViewModel fabricpiece)
        {
            return fabricpiece?.GetSingleShapeViewModels() ?? Enumerable.Empty<ISingleShapeDataViewModel>();
        }

        private static IEnumerable<IShapeElementDataViewModel> ShapeElementsOf(ITableItemFabricPieceViewModel fabricpiece)
        {
            return SingleShapesOf(fabricpiece).SelectMany(singleShape => singleShape.ShapeElementCollection);
        }

        private static IEnumerable<ITableItemShapeMarkViewModel> ShapeMarksOf(ISingleShapeDataViewModel singleShape)
        {
            return singleShape.TableShapeMarkViewModel?.Items ?? Enumerable.Empty<ITableItemShapeMarkViewModel>();
        }

        /// <summary>
        /// The knitting range placements of a single shape hang at its shape lines and marks.
        /// </summary>
        private static IEnumerable<IKnittingRangePlacementDataViewModel> KnittingRangePlacementsOf(ISingleShapeDataViewModel singleShape)
        {
            var lines = singleShape.TableShapeLineViewModel?.Items.SelectMany(line => line.KnittingRangePlacementCollection)
                        ?? Enumerable.Empty<IKnittingRangePlacementDataViewModel>();
            return lines.Concat(ShapeMarksOf(singleShape).SelectMany(mark => mark.KnittingRangePlacementCollection));
        }
    }
}
