/*
 * Drag action for a free shape mark. When the mark's grading point is mirrored on the vertical
 * origin axis, the constructor finds the shape mark in the host whose grading point equals the
 * mirror partner. It stores that mark as MirroredPoint, so the base MoveDelta moves both marks
 * together.
 */
using Phx.Components.Business.LabeledSelectable;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    internal class MoveFreeShapeMarkAction : MoveGradingPointActionBase<FreeShapeMark>
    {
        internal MoveFreeShapeMarkAction(SingleShapeVisualHostBase singleShapeVisualHostBase, FreeShapeMark movingFreeShapeMark)
            : base(singleShapeVisualHostBase, movingFreeShapeMark)
        {
            // Without this flag MirroredPoint stays null and only the dragged mark moves.
            if (movingFreeShapeMark.GksGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
            {
                // The loop stops at the first matching mark. If none matches, MirroredPoint stays
                // null.
                foreach (ShapeMarkBase shapeMark in singleShapeVisualHostBase.VisualCollection.OfType<ShapeMarkBase>())
                {
                    // Each candidate's view model is cast to ShapeMarkViewModelBase. Marks with no
                    // table grading point are skipped.
                    var gradingPointViewModel = ((ShapeMarkViewModelBase)shapeMark.SingleShapePartViewModelBase).TableItemGradingPointViewModel;
                    if (gradingPointViewModel is not null)
                    {
                        var mirroredPointViewModel =
                            movingFreeShapeMark.SingleShapePartViewModelBase.ShapingBase.GradingPointBusiness
                                .GetMirroredGradingPointOfVerticalOriginAxis(
                                    movingFreeShapeMark.GksGradingPointViewModel.TableItemGradingPointViewModel);

                        // A null mirror result means there is no partner, so no candidate can
                        // match.
                        if (mirroredPointViewModel is not null &&
                            gradingPointViewModel!.Equals(mirroredPointViewModel))
                        {
                            this.MirroredPoint = shapeMark;
                            break;
                        }
                    }
                }
            }
        }
    }
}
