/*
 * Builds and refreshes the single-shape view model's drawing parts: knitting range placements, the
 * startup contour brush, the start module, stitch raster contours, the vertical reference point,
 * plus shape line insertion and combining. The Create methods read IsSingleShapeForActiveSize and
 * GksViewViewModelBase view flags, clean up previous child view models where they have one, and
 * replace the property they own. CreateStitchRasterContoursForBody walks the rasterized points of
 * the left-half main lines and cuts the body geometry into horizontal bands, one brush per stitch
 * density. Insertion and combining run inside a TransactionUnit and then update the global
 * selection service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;

using System.Windows;
using System.Windows.Media;

using GongSolutions.Wpf.DragDrop;

using Phx.Components.Data;

using Phx.Components.Data.Facades;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions;
using Phx.Extensions.UI;
using Phx.Logging.Extensions;
using Phx.Mappings.Data.DataUtilities;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.ShapePosition;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.GksViews.Common.ViewModels.SteppingInfos;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.Basic.Interfaces;
using Phx.Logging;
using Phx.Mappings.Data.FormatConverterBoundary;
using Phx.Mappings.DataTableMapping;
using Phx.PerfMon;
using Phx.Workers;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShape
{
    public partial class GksSingleShapeViewModel : ViewModelBase, ISelectable, IActionRibbonCommands
    {
        /// <summary>
        /// Refreshs the knitting range placement view model collection.
        /// </summary>
        public void CreateKnittingRangePlacementViewModels()
        {
            // Old child view models are cleaned up before being replaced, so they stop reacting to
            // changes.
            SteppingInfoKnittingRangePlacementsViewModel?.Cleanup();
            KnittingRangePlacementViewModels.ForEach(m =>
            {
                m.Cleanup();
            });

            // For a shape that isn't the active size, the collection is set to an empty array
            // rather than null, so callers can iterate it.
            if (!IsSingleShapeForActiveSize)
            {
                KnittingRangePlacementViewModels = Array.Empty<KnittingRangePlacementViewModel>();
                return;
            }

            KnittingRangePlacementViewModels = SingleShapeHelper.CreateKnittingRangePlacementViewModels(this).ToList();
            // The selection sync runs only after the new collection is assigned, because it works
            // on the new placements.
            SyncSelectionBetweenGlobalStatusAndKnittingRangePlacements();
        }

        /// <summary>
        /// Refresh the background brush.
        /// </summary>
        public void CreateStartupContourBackgroundBrush()
        {
            if (IsSingleShapeForActiveSize)
            {
                if (GksViewViewModelBase.IsStitchRasterVisible)
                {
                    // In stitch-unit view the raster uses the fabric piece's own Key; otherwise it
                    // uses StitchDensityStartKey. The raster starts at the origin and is drawn
                    // blue.
                    Key16 tableItemKey = this.GksViewViewModelBase.IsViewInStitchUnit ? SingleShapeDataViewModel.FabricPieceViewModel.Key: SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityStartKey;
                    StartupContourBackgroundBrush = BrushCreationHelper.CreateStitchRasterBrush(this, tableItemKey, new Point(), Brushes.Blue);
                    return;
                }

                StartupContourBackgroundBrush = BrushCreationHelper.CreateStartupContourBrush(this);
                return;
            }

            // A shape that isn't the active size gets no background brush.
            StartupContourBackgroundBrush = null;
        }


        /// <summary>
        /// Refreshs the start module view model.
        /// </summary>
        public void CreateStartViewModel()
        {
            // The previous start module is cleaned up in every branch, including the branches that
            // set it to null.
            StartModuleViewModel?.Cleanup();
            if (GksViewViewModelBase.ShapingBusiness is IShapingGrading)
            {
                //Only main single shape uses this information
                StartModuleViewModel = null;
            }
            else if (SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel == null)
            {
                //No start module is used
                StartModuleViewModel = null; 
            }
            else if (SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.StartElementKeyOrId.IsEmpty)
            {
                // A start reference whose element key or id is empty counts the same as having no
                // start reference.
                StartModuleViewModel = null;
            }
            else
            {               
                StartModuleViewModel = new StartModuleViewModel(this);
            }
        }


        /// <summary>
        /// Generate the stitch raster view model
        /// </summary>
        public void CreateStitchRasterContoursForBody()
        {
            // The same empty list is assigned in both early exits, so the view gets an empty
            // contour set rather than null.
            List<ContourGeometry> list = new List<ContourGeometry>();

            if (!IsSingleShapeForActiveSize)
            {
                StitchRasterContours = list;
                return;
            }

            if (!this.GksViewViewModelBase.IsStitchRasterVisible)
            {
                StitchRasterContours = list;
                return;
            }

            IReadOnlyCollection<MainShapeLineViewModel> mainShapeLineViewModels = this.MainShapeLineViewModelsOfBody;

            if (!mainShapeLineViewModels.Any())
            {
                // With no main lines, the method returns without assigning, and
                // StitchRasterContours keeps its earlier value.
                return;
            }

            IEnumerable<MainShapeLineViewModel> leftSideMainLines = mainShapeLineViewModels.Where(main => main.IsLineLocationLeftHalf).ToList();

            Geometry backgroundGeometry = BodyGeometry;  
                   
            //Reserve the first area
            Point currentStartPosition = default;
            // The first raster brush is anchored at the inverted Y of the first main line's first
            // rasterized point, with X left at 0.
            currentStartPosition.Y = mainShapeLineViewModels.First().RasterizedInfos.First().Position.Y.Invert();
            DrawingBrush stitchRasterBrush = BrushCreationHelper.CreateStitchRasterBrush(this, SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey, currentStartPosition);
             
            //Ignore the own contours - they are covered by the stitch area, 
            //but we need information about the stitch density and the color 
            if (GksViewViewModelBase.IsViewInStitchUnit || ((this.GksViewViewModelBase.ShapingBusiness is IShapingLineShape)  && !GksViewViewModelBase.IsViewInStitchUnit))
            {
                //Create a stitch area which covers the whole body
                list.Add(new ContourGeometry(backgroundGeometry, stitchRasterBrush));
                StitchRasterContours = list;
                return;              
            }


            // Only left-half main lines feed the density transitions, with each line's sub lines
            // taken in SortIndex order.
            IEnumerable<ITableItemShapeLineViewModel> shapeLines = leftSideMainLines.SelectMany(m => m.TableItemShapeLineViewModel.SubTableItemShapeLineCollection.OrderBy(sub => sub.SortIndex));
            
            IEnumerable<SubLineRasterizedInfo> rasterizedPositions = leftSideMainLines.SelectMany(m => m.RasterizedInfos);
           
            // maxX is taken over all main lines, left and right, so the closing rectangle spans
            // the full width.
            double maxX = mainShapeLineViewModels.Max(item => item.RasterizedInfos.Max(i => i.Position.X));
            // Each pair is used as (sub-line key where the density changes, density key that
            // applies from there on). With no pairs, the body keeps one uniform density.
            IList<Tuple<Key16, Key16>> keyPairs =  GetStitchDensityTransitionTableItemKeys(shapeLines);
            if (!keyPairs.Any())
            {
                list.Add(new ContourGeometry(backgroundGeometry, stitchRasterBrush));
                StitchRasterContours = list;
                return;

            }

            // currentIndex points to the next expected transition; currentDensityKey is the
            // density of the band being collected.
            int currentIndex = 0;          
            Key16 currentDensityKey = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey;
                       
            List<Point> points = new List<Point>();

            if (this.StitchRasterContours == null)
            {
                this.StitchRasterContours = new List<ContourGeometry>();
            }
            // Points build up until a sub-line key matches the expected transition key. Then that
            // band is closed and intersected with the body. For pairs [(A,B)] and points p0(X),
            // p1(A), p2(Y): the band is p0, p1, p1+700, p0+700 with the pattern brush; density
            // then switches to B, and p1, p2 start the next band.
            foreach (var subLine in rasterizedPositions)
            {
                if (subLine.TableItemShapeLineKey.Equals(keyPairs[currentIndex].Item1))
                {
                    points.Add(subLine.Position.InvertY());
                    // The next brush is anchored at the Y of the transition point.
                    currentStartPosition = new Point(0.0,points.Last().Y) ;
                    // The two extra points shift the last and first points by 700 in X, closing
                    // the band polygon toward the right.
                    points.Add(points.Last().AdditionX(700));
                    points.Add(points.First().AdditionX(700));
    
                    StreamGeometry innerSide = new StreamGeometry();
                    using (StreamGeometryContext context = innerSide.Open())
                    {
                        context.BeginFigure(points.First(), true, true);
                        context.PolyLineTo(points.ToList(), true, false);
                    }

                    // Intersecting with the body geometry clips the band to the shape outline.
                    // Freezing makes it unmodifiable.
                    var cg = new CombinedGeometry(GeometryCombineMode.Intersect, backgroundGeometry, innerSide);
                    cg.Freeze();
                    list.Add(new ContourGeometry(cg, stitchRasterBrush));
                    currentDensityKey = keyPairs[currentIndex].Item2;
                    // The brush created here is for the following band. The band just added keeps
                    // the previous density's brush.
                    stitchRasterBrush = BrushCreationHelper.CreateStitchRasterBrush(this, currentDensityKey, currentStartPosition);

                    // At the last pair the index stays put, so that pair's key remains the one
                    // matched from then on.
                    if (currentIndex < keyPairs.Count-1)
                    {
                        currentIndex++;
                    }
                    points = new List<Point>();
                }

                // This also runs right after a band closes, so the transition point becomes the
                // first point of the next band and adjacent bands share it.
                points.Add(subLine.Position.InvertY());                              
            }

            //Last piece under the shape
            if (points.Any())
            {              
                // The remaining points are closed by a rectangle spanning X from 0 to maxX,
                // between the Y values given by MinXY and MaxXY. The rectangle is then intersected
                // with the body to form the bottom band.
                var bottomY = points.MinXY().Y;
                points.Add(new Point(0.0, bottomY));
                points.Add(new Point(maxX, bottomY));

                var topY = points.MaxXY().Y;
                points.Add(new Point(maxX, topY));               
                points.Add(new Point(0.0, topY));

                StreamGeometry union = new StreamGeometry();
                using (StreamGeometryContext context = union.Open())
                {
                    context.BeginFigure(points.First(), true, true);
                    context.PolyLineTo(points.ToList(), true, false);
                }
                var cg = new CombinedGeometry(GeometryCombineMode.Intersect, backgroundGeometry, union);
                cg.Freeze();
                // The last band's brush uses the density in effect after the final transition,
                // anchored at the first remaining point's Y.
                currentStartPosition = new Point(0.0, points.First().Y);
                stitchRasterBrush = BrushCreationHelper.CreateStitchRasterBrush(this, currentDensityKey, currentStartPosition);

                list.Add(new ContourGeometry(cg, stitchRasterBrush));
            }
            StitchRasterContours = list;
        }

        /// <summary>
        /// Refreshs the vertical reference point view model.
        /// </summary>
        public void CreateVerticalReferencePointViewModel()
        {
            // Without a vertical reference grading point, the property is left as it was.
            if (SingleShapeDataViewModel.FabricPieceViewModel.VerticalReferenceGradingPointViewModel != null)
            {
                VerticalReferencePointViewModel = SingleShapeHelper.CreateVerticalReferencePointViewModel(this);
            }
        }

        public void EndBulkChange()
        {
            // A call made while IsBulkChangeFinished is already true throws. Otherwise the call
            // only sets the flag.
            if (IsBulkChangeFinished)
            {
                throw new Exception(@"EndBulkChange was called before BeginBulkChange");
            }
            else
            {
                IsBulkChangeFinished = true;
            }
        }

        /// <summary>
        /// Inserts a shape line.
        /// </summary>
        public void InsertShapeLine()           
        {
            // Insertion needs a single target: more than one selected shape line cancels it.
            List<ITableItemShapeLineViewModel> shapeLines = GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            if (shapeLines.Count > 1)
            {
                return;
            }

            ITableItemShapeLineViewModel shapeLine = shapeLines.FirstOrDefault();

            if(shapeLine == null)
            {

                // With no selected shape line, exactly one selected shape line point item is used
                // as the target.
                if (GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.Count()!=1)
                {
                    return;
                }
                shapeLine = GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems.FirstOrDefault();
                if (shapeLine == null)
                {
                    return;
                }
            }
            

            // Completion lines never get a line inserted.
            if (shapeLine.IsCompletionLine)
            {
                return;
            }

            InsertShapeLine(shapeLine);
        }

    /// <summary>
        /// Inserts a shape line.
        /// </summary>
        public void InsertShapeLine(ITableItemShapeLineViewModel shapeLineViewModel)
        {

            // Only line-shape business supports insertion. Other shaping businesses make this a
            // no-op.
            if (!(GksViewViewModelBase.ShapingBusiness is IShapingLineShape ssv))
            {
                return;
            }
            // The transaction groups the insert and the geometry update into one InsertShapeLine
            // step.
            using (new TransactionUnit(TransactionId.InsertShapeLine))
            {            
                //Create a new main line
                Key16 newKey = ssv.ShapeLineBusiness.InsertMainLine(shapeLineViewModel.ShapeElementDataViewModel,shapeLineViewModel, true, shapeLineViewModel.LineLocationForMainLine);
                // The new view model is found by the key the business returns. If no item has that
                // key, nothing after this is done.
                var newShapeLineViewModel = shapeLineViewModel.ShapeElementDataViewModel.TableItemShapeLineCollection.FirstOrDefault(m => m.Key.Equals(newKey));
              
                if (newShapeLineViewModel != null)
                {
                    //Special default position of handknittern shapes 
                    if (false /* other version: shapeLineViewModel.SingleShapeDataViewModel.ShapeInputType == ShapeInputType.PushPullShape (ShapeInputType holds no PushPullShape) */)
                    {
                        newShapeLineViewModel.LineHandKnittingYInCourses = 5.0;
                        ssv.ShapeLineBusiness.UpdateShapeLineGeometry(newShapeLineViewModel, Business.CoordinateType.HandKnitting);
                    }
                    else
                    {
                        // The new line defaults to a Y size of 10 stitches, and its geometry is
                        // recomputed in stitch coordinates.
                        newShapeLineViewModel.LineSizeYInStitches = 10;
                        ssv.ShapeLineBusiness.UpdateShapeLineGeometry(newShapeLineViewModel, Business.CoordinateType.Stitch);
                    }
             
                    // The new line becomes the only selected line and point, the sub-line
                    // selection is cleared, and cursor keys are set to move the selected points.
                    GlobalStatus.SelectionService.SelectedShapeLinePointViewModels.SelectedItems = [newShapeLineViewModel];
                    GlobalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems = [newShapeLineViewModel];
                    GlobalStatus.SelectionService.SelectedShapeSubLineViewModels.SelectedItems = Array.Empty<ITableItemShapeLineViewModel>();
                    GksViewViewModelBase.IsMoveShapeLinePointsViaCursorKeys = true;
                }
            }
        }

        public void CombineShapeLines(IEnumerable<ITableItemShapeLineViewModel> selectedItems)
        {
            using (new TransactionUnit(TransactionId.CombineShapeLine))
            {
                // The line-shape business is resolved through the dependency injection factory,
                // not through GksViewViewModelBase.ShapingBusiness, and the combine runs in its
                // own transaction.
                DependencyInjectionFactory.GetInstance<IShapingLineShape>().SingleShapeBusiness.CombineShapeLines(selectedItems);
            }
           
        }

      
        public override void OnLanguageChanged()
        {
            // Only the contours and knitting range placement stepping views are notified here
            // before the base handling.
            SteppingInfoContoursViewModel?.OnLanguageChanged();
            SteppingInfoKnittingRangePlacementsViewModel?.OnLanguageChanged();
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Recalculate all stepping information views.
        /// </summary>
        public void RecalculateSteppingInfosPosition()
        {
            // Each stepping info view that exists is asked to map its data to UI positions again;
            // null views are skipped.
            SteppingInfoSummaryViewModel?.TransformDataToUiPositionRequest();
            SteppingInfoStartViewModel?.TransformDataToUiPositionRequest();
            SteppingInfoContoursViewModel?.TransformDataToUiPositionRequest();
            SteppingInfoShapeMarksViewModel?.TransformDataToUiPositionRequest();
            SteppingInfoKnittingRangePlacementsViewModel?.TransformDataToUiPositionRequest();
        }
      
        internal void CalculateOffsetAndSize()
        {            
            // The helper returns the shape size and gives the offset and margin through out
            // parameters.
            CurrentSize = SingleShapeHelper.CalculateSizeOfSingleShape(this, out Point offset,out Point shapeMargin);            
            // Left and top come from the offset, right and bottom from the margin. For offset
            // (10,5) and margin (3,4), the thickness is (10,5,3,4).
            SingleShapeThickness = new Thickness(offset.X, offset.Y, shapeMargin.X, shapeMargin.Y);
            // Y is the shape height plus the bottom margin, e.g. height 100 with margin Y 4 gives
            // 104. X is the X of offset.InvertX().
            VisualOffsetOfDrawingVisuals = new Point(offset.InvertX().X, CurrentSize.Height + shapeMargin.Y);
        }

       
    }
}
