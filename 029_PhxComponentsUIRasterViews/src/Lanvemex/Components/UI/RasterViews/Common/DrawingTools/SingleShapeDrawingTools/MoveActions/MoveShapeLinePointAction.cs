/*
 * Drags a main shape line point while showing temporary echo lines in place of the lines that meet
 * at it. The constructor builds echoes for the point, and for its mirrored partner when there is
 * one, then removes the original line visuals those points hinge on. MoveDelta moves the point and
 * redraws every echo. MoveCompleted deletes all echo visuals from the host. The mirrored partner
 * must be found before the original lines are removed, because the removal set is built from it.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions;
using Phx.Extensions.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    class MoveShapeLinePointAction : MoveSingleShapePointVisualAction<MainShapeLinePointVisual>
    {
        internal MoveShapeLinePointAction(SingleShapeVisualHost singleShapeVisualHost,
            MainShapeLinePointVisual movingMainShapeLinePointVisual)
            : base(singleShapeVisualHost, movingMainShapeLinePointVisual)
        {
            // The echoes are built first, while every point visual is still in the collection,
            // because they look up the neighbouring points there.
            this.CreateShapeLineEcho(singleShapeVisualHost, movingMainShapeLinePointVisual);

            // The shaping business comes from the injected application service, not from the host
            // or the visual.
            var shapingBase = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
            var mainLinePointViewModel = movingMainShapeLinePointVisual.MainShapeLinePointModel;
            var gradingPoint = mainLinePointViewModel.TableItemGradingPointViewModel;
            var mirroredGradingPoint = shapingBase.GradingPointBusiness.GetMirroredGradingPointOfVerticalOriginAxis(movingMainShapeLinePointVisual.MainShapeLinePointModel.TableItemGradingPointViewModel);
            // A mirrored echo is made only when the grading point is flagged as mirrored on the
            // vertical origin axis and a mirrored grading point was actually returned.
            if (gradingPoint.IsMirroredOnVerticalOriginAxis && mirroredGradingPoint != null)
            {
                // The candidates are limited to points of the same shape element, then matched by
                // their grading point.
                var mlps = singleShapeVisualHost.VisualCollection.OfType<MainShapeLinePointVisual>()
                    .Where(item => item.MainShapeLinePointModel.ShapeElementDataViewModel.Equals(mainLinePointViewModel.ShapeElementDataViewModel))
                    .ToList();
                this.MirroredShapeLinePointVisual = mlps.FirstOrDefault(item => item.MainShapeLinePointModel.TableItemGradingPointViewModel.Equals(mirroredGradingPoint));
                // The type pattern also skips the echo when no matching visual was found.
                if (this.MirroredShapeLinePointVisual is MainShapeLinePointVisual mirroredMainShapeLinePointVisual)
                {
                    this.CreateShapeLineEcho(singleShapeVisualHost, mirroredMainShapeLinePointVisual);
                }
            }
            // This must stay after MirroredShapeLinePointVisual is set, or the mirrored point's
            // lines would stay visible under its echo.
            this.RemoveOriginMainShapeLines();
        }
        

        public MainShapeLinePointVisual MainShapeLinePointVisual => (MainShapeLinePointVisual)this.DrawingVisual;

        public override void MoveCompleted()
        {
            base.MoveCompleted();

            // Every MainShapeLineEchoVisual is removed, including those of the mirrored point. The
            // list is copied first, so the collection is not changed while it is being queried.
            var toRemove = this.SingleShapeVisualHost.VisualCollection.OfType<MainShapeLineEchoVisual>().ToList();
            this.SingleShapeVisualHost.VisualCollection.RemoveRange(toRemove);
        }

        public override void MoveDelta(Position<int> deltaRowsColumns)
        {
            // The echoes are redrawn only after the base call has moved the point they end or
            // start at.
            base.MoveDelta(deltaRowsColumns);

            this.SingleShapeVisualHost.VisualCollection.OfType<MainShapeLineEchoVisual>()
                .ForEach(item => item.InitiateDrawing());
        }

        /// <summary>
        /// Adds two echoes for one point: the incoming line from the previous point to this point,
        /// and the outgoing line from this point to the point of the next line.
        /// </summary>
        protected void CreateShapeLineEcho(SingleShapeVisualHost singleShapeVisualHostBase,
            MainShapeLinePointVisual shapeLinePointToMoveVisual)
        {
            var shapeLinePointToMoveModel = shapeLinePointToMoveVisual.MainShapeLinePointModel;
            // A visual without a model gets no echoes.
            if (shapeLinePointToMoveModel == null)
            {
                return;
            }

            // Get the line point from which the current line begins

            var allMainShapeLinePoints = singleShapeVisualHostBase.VisualCollection
                .OfType<MainShapeLinePointVisual>()
                .Where(item => item.MainShapeLinePointModel.ShapeElementDataViewModel.Equals(shapeLinePointToMoveModel.ShapeElementDataViewModel)).ToList();

            // The previous point is the one whose next line is this point's line and that lies on
            // the same half. Mirrored shapes hold a point on each half for the same lines, and the
            // half flag tells them apart.
            var mainShapeLine = allMainShapeLinePoints.FirstOrDefault(d => d.MainShapeLinePointModel.NextMainShapeLineModel.Equals(shapeLinePointToMoveModel.MainShapeLineModel) && d.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointToMoveVisual.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf));

            // With no previous point found, the last point of the element is used as the start.
            // Last requires the list to hold at least one point.
            if (mainShapeLine == null)
            {
                if (true /* !shapeLinePointToMoveVisual.MainShapeLinePointModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Cutting) (other version) */)
                {
                    // In case the point to be moved is right after the last grading point of the cutting shape element

                    mainShapeLine = allMainShapeLinePoints.Last();
                }
            }

            // The incoming echo draws this point's own line model.
            var lineEcho = new MainShapeLineEchoVisual(this.SingleShapeVisualHost, this.SingleShapeVisualHost.ZoomValue, shapeLinePointToMoveModel.MainShapeLineModel)
            {
                StartMainShapeLinePointVisual = mainShapeLine,
                EndMainShapeLinePointVisual = shapeLinePointToMoveVisual
            };

            singleShapeVisualHostBase.VisualCollection.Add(lineEcho);

            // These visuals leave the host collection but stay in allMainShapeLinePoints, so the
            // searches below still see them.
            if (shapeLinePointToMoveModel.IsLastGradingPoint)
            {
                // When the moved node is the last node of a main shape line
                // Delete the other last node of another mainshape line. There must be none displayed
                allMainShapeLinePoints
                    .Where(item => item.MainShapeLinePointModel.IsLastGradingPoint && !item.Equals(shapeLinePointToMoveVisual))
                    .ForEach(item => singleShapeVisualHostBase.VisualCollection.Remove(item));
            }

            // Now, draw the next shapeLine starting from the last point to be moved
            var nextMainShapeLineModel = shapeLinePointToMoveModel.NextMainShapeLineModel;
            var nextStartLineEcho = new MainShapeLineEchoVisual(this.SingleShapeVisualHost, this.SingleShapeVisualHost.ZoomValue, nextMainShapeLineModel);
            MainShapeLinePointVisual edLinePoint = null;
            // A second last grading point can exist only for a mirrored pair. The count uses the
            // list taken before the removal above, so it still includes the removed visuals.
            if (shapeLinePointToMoveModel.IsLastGradingPoint)
            {
                if(allMainShapeLinePoints.Count(item => item.MainShapeLinePointModel.IsLastGradingPoint) > 1) {
                    // The end point is taken from the point whose next line is the same line and
                    // whose half matches that line's half.
                    edLinePoint = allMainShapeLinePoints.FirstOrDefault(item => item.MainShapeLinePointModel.NextMainShapeLineModel != null && item.MainShapeLinePointModel.NextMainShapeLineModel.Equals(nextMainShapeLineModel) && item.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf == nextMainShapeLineModel.IsLineLocationLeftHalf);
                }
            }

            if (edLinePoint == null)
            {
                // Otherwise the end point is the first point whose own line is the next line.
                edLinePoint = allMainShapeLinePoints.FirstOrDefault(item => item.MainShapeLinePointModel != null && item.MainShapeLinePointModel.MainShapeLineModel.Equals(nextMainShapeLineModel));
            }

            if (edLinePoint != null)
            {
                nextStartLineEcho.EndMainShapeLinePointVisual = edLinePoint;
            }
            else
            {
                // With no point on the next line, the echo closes back to the first point of the
                // element. First needs a non-empty list.
                nextStartLineEcho.EndMainShapeLinePointVisual = allMainShapeLinePoints.First();
            }
            nextStartLineEcho.StartMainShapeLinePointVisual = shapeLinePointToMoveVisual;
            singleShapeVisualHostBase.VisualCollection.Add(nextStartLineEcho);
        }

        /// <summary>
        /// Returns an IEnumerable that contains all the grading points that will be removed after drawing the lines' echo
        /// The two nodes that the current line hinges on aren't considered to be consumed.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ITableItemGradingPointViewModel> GradingPointsToRemove()
        {
            // Yields the moved point's grading point and that of its next line, then the same pair
            // for the mirrored point.
            var mainShapeLinePointModel = this.MainShapeLinePointVisual.MainShapeLinePointModel;
            if(mainShapeLinePointModel is null)
            {
                yield break;
            }

            yield return mainShapeLinePointModel.TableItemGradingPointViewModel;

            if (mainShapeLinePointModel.NextMainShapeLineModel != null)
            {
                yield return mainShapeLinePointModel.NextMainShapeLineModel.TableItemShapeLineViewModel.TableItemGradingPointViewModel;
            }

            if (this.MirroredShapeLinePointVisual == null)
            {
                yield break;
            }

            // If MirroredShapeLinePointVisual is set but is not a MainShapeLinePointVisual, the
            // model stays that of the moved point, so its two grading points are yielded again.
            // Contains is not affected by the duplicates.
            if (this.MirroredShapeLinePointVisual is MainShapeLinePointVisual mirroredMainShapeLinePointVisual)
            {
                mainShapeLinePointModel = mirroredMainShapeLinePointVisual.MainShapeLinePointModel;
            }
            if (mainShapeLinePointModel is null)
            {
                yield break;
            }

            yield return mainShapeLinePointModel.TableItemGradingPointViewModel;

            if (mainShapeLinePointModel.NextMainShapeLineModel != null)
            {
                yield return mainShapeLinePointModel.NextMainShapeLineModel.TableItemShapeLineViewModel.TableItemGradingPointViewModel;
            }
        }

        /// <summary>
        /// Returns the corresponding original lines of the current shapeelement.
        /// </summary>
        private IEnumerable<MainShapeLineVisual> LinesToRemove()
        {
            // Lines are matched by shape element type, not by the same element view model.
            var lines = this.SingleShapeVisualHost.VisualCollection
                .OfType<MainShapeLineVisual>()
                .Where(d => d.MainShapeLineModel.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType
                    .Equals(this.MainShapeLinePointVisual.MainShapeLinePointModel.ShapeElementDataViewModel.ShapeElementType));

            // The iterator is lazy, so each Contains call below runs it again.
            var gradingPointsToRemove = this.GradingPointsToRemove();

            return lines.Where(item => gradingPointsToRemove.Contains(item.MainShapeLineModel.TableItemShapeLineViewModel.TableItemGradingPointViewModel));
        }

        private void RemoveOriginMainShapeLines()
        {
            // The query reads the VisualCollection, so it is copied to a list before any removal.
            this.LinesToRemove().ToList()
                .ForEach(item => { this.SingleShapeVisualHost.VisualCollection.Remove(item); });
        }
    }
}
