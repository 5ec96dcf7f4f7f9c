/*
 * Removes selected sub lines of a shape line for grading, together with the same-index sub lines
 * under the line mirrored over the origin of their main line, then deletes them all by key and
 * updates the single shape for grading. Nothing happens when the selection is null, empty or holds
 * any main line.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal class ShapeLineBusinessForGrading : ShapeLineBusinessBase, IShapeLineBusinessForGrading
    {
        internal ShapeLineBusinessForGrading(
            ShapingGrading shaping) :
            base(shaping)
        {

        }

        /// <summary>
        /// Exposes the grading shaping passed to the constructor.
        /// </summary>
        public new ShapingGrading Shaping { get => base.Shaping as ShapingGrading; }

        public void RemoveSubLines(IList<ITableItemShapeLineViewModel> shapeLinesToRemove)
        {
            if (shapeLinesToRemove == null || shapeLinesToRemove.Count == 0)
                return;

            if (shapeLinesToRemove.Any(sl => sl.IsMainLine))
                return;

            // The first selected line supplies the element data and main line for the whole batch,
            // so the selection is handled as one element's lines.
            var shapeElementDataViewModel = shapeLinesToRemove.First().ShapeElementDataViewModel;
            var mainLine = shapeLinesToRemove.First().GetMainLine();
            if (mainLine != null)
            {
                var mirroredOverOriginShapeLine = Shaping.SingleShapeBusiness.GetMirroredOverOriginShapeLine(mainLine);
                if (mirroredOverOriginShapeLine != null)
                { 
                    foreach (var subLine in mirroredOverOriginShapeLine.SubTableItemShapeLineCollection)
                    {
                        // Mirrored sub lines whose sub index matches a selected one are appended
                        // to the caller's list itself, so they reach the removal below.
                        if (shapeLinesToRemove.Any(sl => sl.SubIndex == subLine.SubIndex))
                            shapeLinesToRemove.Add(subLine);
                    }
                }
            }

            BasicShapeLineFcts.RemoveLinesCom(shapeElementDataViewModel.SingleShapeDataViewModel.SingleShape,
                                               shapeElementDataViewModel.ShapeElementData,
                                               shapeElementDataViewModel.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable,
                                               shapeLinesToRemove.Select(itm => itm.Key).ToList());

            Shaping.SingleShapeBusinessBaseInternal.UpdateSingleShapeForGrading(shapeElementDataViewModel.SingleShapeDataViewModel, true, false, false, null);
        }
    }
}
