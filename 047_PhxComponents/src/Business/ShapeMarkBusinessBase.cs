/*
 * Provides the shape-mark operations shared by the grading and line-shape variants, which keep the
 * shaping object they are built with in a read-only property. Deleting line-dependent marks
 * removes each one from its owning shape line by key, and only then empties the global selection
 * of line-dependent marks. Centering sets a mark's offset to half the size of its pattern element,
 * with signs flipped by the mark's alignment corner. Mirror-kind updates take their value from the
 * first source that applies: the knitting element, the shape line's side, or a grading point's
 * vertical mirroring dependency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business.SelectionService;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business
{
    /// <summary>
    /// Subclasses pass their own shaping type to the constructor and hide Shaping with a typed
    /// property that casts this base value back.
    /// </summary>
    internal abstract class ShapeMarkBusinessBase : Phx.Components.Business.Base.IShapeMarkBusinessBase, Phx.Components.Business.Base.IShapingBusinessBase
    {
        protected ShapeMarkBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        /// <summary>
        /// It is set once in the constructor and has no setter, so every method works against the
        /// same shaping object.
        /// </summary>
        public ShapingBase Shaping { get; }

        #region Common

        /// <summary>
        /// Null input returns at once, and marks of any other kind are ignored. If no
        /// line-dependent mark is found, the method returns before the selection is looked at, so
        /// input that holds only free marks leaves the selection as it was.
        /// </summary>
        public void DeleteLineDependentShapeMarks(IEnumerable<ITableItemShapeMarkViewModel> tableItemShapeMarkViewModels)
        {
            if (tableItemShapeMarkViewModels == null)
            {
                return;
            }

            var lineDependend = tableItemShapeMarkViewModels
                .Where(a => a.ShapeMarkKind.Equals(ShapeMarkKind.LineDependend)).ToList();

            if (!lineDependend.Any())
            {
                return;
            }

            foreach (var item in lineDependend)
            {
                DeleteLineDependentShapeMark(item);
            }

            // The selection is cleared only when it exists and holds items. It is not filtered
            // down to the deleted marks, so any other selected line-dependent marks are dropped
            // too.
            var items = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService
                .SelectedLineDependentShapeMarkViewModels;
            if (items == null || !items.SelectedItems.Any())
            {
                return;
            }

            DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedLineDependentShapeMarkViewModels.Clear();
        }

        #endregion Common

        /// <summary>
        /// Writes the offset from the shape line as the centre of the pattern element behind the
        /// mark's knitting action. If that action is not a pattern element, or it has no element
        /// data, the method returns and the existing offset is kept.
        /// </summary>
        public void CenterMarkContentToGradingPoint(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            int xValue;
            int yValue;
            if (false /* tableItemShapeMarkViewModel.MarkContentKind == MarkContentKind.FreeComponentAlignmentMarkContent (other version) */)
            {
                // get the center of the associated module
                var moduleVm = tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel.KnittingActionViewModel
                    as IModuleViewModelBase;
                if (moduleVm is null)
                {
                    return;
                }

                var knittingTechnology = tableItemShapeMarkViewModel.DataItem.KnittingElement.KnittingTechnology ??
                                         tableItemShapeMarkViewModel.SingleShapeDataViewModel.FabricPieceViewModel
                                             .KnittingTechnology;
                var mirrorKind = tableItemShapeMarkViewModel.DataItem.KnittingElement.MirrorKind.GetValueOrDefault();
                // Knit not mirrored keeps Unset, so the lookup below falls back to the first
                // regionized module.
                // var regionKind = ModuleRegionKind.Unset; (other version: the region kinds of Knit/Purl modules are another encoding)
                // if (knittingTechnology == KnittingTechnology.Knit && mirrorKind == MirrorKind.MirroredVertical)
                // {
                    // regionKind = ModuleRegionKind.KnitMirroredVertical;
                // }
                // else if (knittingTechnology == KnittingTechnology.Purl && mirrorKind == MirrorKind.NotMirrored)
                // {
                    // regionKind = ModuleRegionKind.PurlNotMirrored;
                // }
                // else if (knittingTechnology == KnittingTechnology.Purl && mirrorKind == MirrorKind.MirroredVertical)
                // {
                    // regionKind = ModuleRegionKind.PurlMirroredVertical;
                // }

                // find the regionized module of the region kind or the first regionized module
                var regionizedModuleVm = moduleVm.RegionizedModuleViewModels.FirstOrDefault(itm => false /* itm.RegionKind == regionKind (other version) */);
                if (regionizedModuleVm == null)
                {
                    regionizedModuleVm = moduleVm.RegionizedModuleViewModels.FirstOrDefault();
                }
                if (regionizedModuleVm == null)
                {
                    return;
                }
                yValue = regionizedModuleVm.RegionizedModule.StateData.NrOfDesignRows / 2;
                xValue = regionizedModuleVm.RegionizedModule.StateData.NrOfNeedles / 2;
            }
            else
            {
                // get the center of the associated pattern element
                var haveKnittingActionVm = tableItemShapeMarkViewModel.KnittingActionIdentifierViewModel
                    .KnittingActionViewModel as IPatternElementViewModelBase;
                if (haveKnittingActionVm is null)
                {
                    return;
                }

                var kiElement = haveKnittingActionVm.PatternElementData;
                if (kiElement == null)
                {
                    return;
                }

                // Integer division truncates, so odd sizes round down: an element of 21 needles
                // and 10 rows gives x 10 and y 5.
                xValue = kiElement.StateData.NrOfNeedles / 2;
                yValue = kiElement.StateData.NrOfRows / 2;
            }

            // Left anchors negate x and bottom anchors negate y. Continuing the example, LeftTop
            // gives (-10, 5), RightBottom gives (10, -5) and LeftBottom gives (-10, -5), while
            // RightTop or any other anchor keeps (10, 5).
            if (tableItemShapeMarkViewModel.Alignment == ShapeSideAnchor.LeftBottom ||
                tableItemShapeMarkViewModel.Alignment == ShapeSideAnchor.LeftTop)
            {
                xValue *= -1;
            }

            if (tableItemShapeMarkViewModel.Alignment == ShapeSideAnchor.LeftBottom ||
                tableItemShapeMarkViewModel.Alignment == ShapeSideAnchor.RightBottom)
            {
                yValue *= -1;
            }

            tableItemShapeMarkViewModel.OffsetInStitchesAtShapeLine = new Point(xValue, yValue);
        }

        /// <summary>
        /// Uses the first rule that applies: copy the knitting element's own mirror kind, else use
        /// the main line's side for a line-dependent mark, else use the grading point's vertical
        /// mirroring dependencies. A null mark, an empty knitting element, or a mark with none of
        /// these sources is left unchanged.
        /// </summary>
        public void UpdateKnittingElementMirrorKind(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            if (tableItemShapeMarkViewModel == null || tableItemShapeMarkViewModel.KnittingElement.IsEmpty)
            {
                return;
            }

            if (tableItemShapeMarkViewModel.KnittingElement.MirrorKind != null)
            {
                tableItemShapeMarkViewModel.DataItem.MirrorKind =
                    tableItemShapeMarkViewModel.KnittingElement.MirrorKind.Value;
                return;
            }

            // Left half means not mirrored, and any other line location gives MirroredVertical.
            // This branch writes the view model's MirrorKind, while the other branches write the
            // data item.
            if (tableItemShapeMarkViewModel.ShapeMarkKind == ShapeMarkKind.LineDependend)
            {
                tableItemShapeMarkViewModel.MirrorKind = tableItemShapeMarkViewModel.TableItemShapeLineViewModel.LineLocationForMainLine == LineLocation.LeftHalf
                    ? MirrorKind.NotMirrored
                    : MirrorKind.MirroredVertical;
                return;
            }

            // If no dependency on the vertical axis has a mirrored reference point, the mark
            // counts as not mirrored.
            if (tableItemShapeMarkViewModel.TableItemGradingPointViewModel != null)
            {
                // does one dependency contain the orientation VerticalMirroring?
                if (!tableItemShapeMarkViewModel.TableItemGradingPointViewModel.GradingPointDependenciesCollection
                    .Any(dp => dp.KindMirrorGradingPointMirroredViewModel != null &&
                               dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis))
                {
                    tableItemShapeMarkViewModel.DataItem.MirrorKind = MirrorKind.NotMirrored;
                    return;
                }

                // search for a GradingPointDependency with orientation VerticalMirroring
                foreach (var dependency in tableItemShapeMarkViewModel.TableItemGradingPointViewModel
                             .GradingPointDependenciesCollection.Where(dp =>
                                 dp.KindMirrorGradingPointMirroredViewModel != null &&
                                 dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis))
                {
                    var refPointVm = dependency.KindMirrorGradingPointMirroredViewModel;
                    if (refPointVm is null)
                        continue;
                    // Only the first matching dependency decides, because both outcomes return.
                    // Its reference position is resolved for the mark's shape size and then
                    // compared on x. A mark at x 40 against a reference at 50 is NotMirrored, and
                    // a mark at 60 is MirroredVertical; equal x counts as not mirrored.
                    if (tableItemShapeMarkViewModel.AbsolutePositionInStitches.X <=
                        refPointVm.GetRefPositionInfoBaseVm(
                            tableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeSizeDataViewModel).DataItem
                            .AbsolutePositionInStitches.X)
                    {
                        tableItemShapeMarkViewModel.DataItem.MirrorKind = MirrorKind.NotMirrored;
                        return;
                    }

                    tableItemShapeMarkViewModel.DataItem.MirrorKind = MirrorKind.MirroredVertical;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the mark from its shape line's data by key; a mark with no shape line is skipped
        /// without error.
        /// </summary>
        private void DeleteLineDependentShapeMark(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            tableItemShapeMarkViewModel.TableItemShapeLineViewModel?.DataItem.RemoveShapeMark(tableItemShapeMarkViewModel.DataItem.Key);
        }
    }
}
