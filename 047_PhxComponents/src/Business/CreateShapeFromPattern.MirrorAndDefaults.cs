/*
 * Decides whether a shape element's left and right main-line steps can be mirrored, applies
 * default border and form-module parameters to an inserted shape line, and sets the function of a
 * shape element's last row from the bind-off-at-end parameters. These methods read state shared
 * across the partial class: the raster form mode, the parameter object and the flag for a
 * non-default bind-off key.
 */
using KnittingTechnology = Phx.Components.Data.PatternData.KnittingTechnology;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.Business;

internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
{
    #region Mirror element

    /// <summary>
    /// Sides count as mirrorable only if they have equal step counts, the raster is not taken from
    /// a pattern knitted on all needles, and every pair of steps at the same index matches under
    /// the mirror comparison; for example, 3 left steps against 2 right steps return false at once.
    /// </summary>
    private bool CanElementBeMirrored(List<MainLineSteps> leftSteps, List<MainLineSteps> rightSteps)
    {
        if (leftSteps.Count != rightSteps.Count)
            return false;

        if (_rasterFormMode == RasterFormMode.TakeFromPattern && SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.AllNeedles)
            return false;

        for (var i = 0; i < leftSteps.Count; ++i)
        {
            if (!CompareMainLineSteps(leftSteps[i], rightSteps[i], forMirrorCheck: true))
                return false;
        }

        return true;
    }

    #endregion Mirror element

    #region Set default parameter

    /// <summary>
    /// Border data defaults are applied before form-module defaults, and only the form-module step
    /// receives the step data and the first-line-of-side flag.
    /// </summary>
    private void SetDefaultParameter(IShapeElementData shapeElement, ITableItemRefShapeLine insertedLine, MainLineSteps mainLineSteps, bool firstLineOfSide)
    {
        SetDefaultBorderDataParameter(shapeElement, insertedLine);
        SetDefaultFormModuleParameter(shapeElement, insertedLine, mainLineSteps, firstLineOfSide);
    }

    #endregion Set default parameter

    #region Set bind off at the end

    private void SetBindOffAtTheEnd(IShapeElementDataViewModel baseShapeElement)
    {
        // Lines sharing the highest MainIndex form the last row, and each of them gets its
        // function set below.
        var maxY = baseShapeElement.TableItemShapeLineCollection.Max(x => x.MainIndex);

        foreach (var itemShapeLine in baseShapeElement.TableItemShapeLineCollection
            .Where(x => x.MainIndex == maxY)
            .ToList())
        {
            // When bind-off at the end is off, last-row lines are reset to WithoutFunction and
            // IsDynamicLineFunction is left unchanged.
            if (_parameter.IsBindOffAtTheEnd)
            {
                // When existing shape symbols are respected, lines already marked BindOff keep all
                // their settings, including the filling key; otherwise every last-row line is
                // overwritten.
                if (_parameter.IsRespectExistingShapeSymbols)
                {
                    if (itemShapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOff)
                    {
                        itemShapeLine.IsDynamicLineFunction = false;
                        itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;

                        // The filling key is replaced only when _isNotDefaultBindOffAtTheEndKe is
                        // set; otherwise the bind-off view model keeps its current key.
                        if (_isNotDefaultBindOffAtTheEndKe)
                            itemShapeLine.BindOffViewModel.FillingUnionKeyOrId =
                                new UnionKeKeyOrId(_parameter.BindOffAtTheEndUnionKeKeyOrId);
                    }
                }
                else
                {
                    itemShapeLine.IsDynamicLineFunction = false;
                    itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.BindOff;

                    if (_isNotDefaultBindOffAtTheEndKe)
                        itemShapeLine.BindOffViewModel.FillingUnionKeyOrId =
                            new UnionKeKeyOrId(_parameter.BindOffAtTheEndUnionKeKeyOrId);
                }
            }
            else
                itemShapeLine.ShapeLineFunctionType = ShapeLineFunctionType.WithoutFunction;
        }
    }

    #endregion Set bind off at the end
}
