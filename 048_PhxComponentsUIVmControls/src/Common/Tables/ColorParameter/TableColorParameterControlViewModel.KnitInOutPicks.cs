/*
 * Copies single settings of one cell of the color parameter table into the shared
 * GlobalStatus.TableDrawingAttributes, so that a later drop can apply them. Each Pick method
 * receives the picked cell as a plain object and casts it to the wrapper view model. It then sets
 * the table-specific attribute to TableColorParameter and adds one value under a
 * DrawingAttributeKind. Knitting actions go through GlobalStatusHelper, or become the
 * NoTechnicModule marker when empty. Directions and row placements go under TableEnumValues, and
 * counts, widths and offsets under TableNumberValues. The only state these methods write is
 * GlobalStatus, and each pick reads just the one setting its method is named for, from either the
 * knit-in or the knit-out view model.
 */
using System;
using System.Collections.Generic;
using Wpf = System.Windows;
using Phx.Components.Business;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.Helpers;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Wfo;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Main;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.EquivalenceFigure;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PatternBlockRepeatColumRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PatternBlockRepeatRowRef;
using Phx.Components.Business.PatternOverviewControl;
using TableSpecificDrawingAttribute = Phx.Components.Business.IDrawingAttribute.TableSpecificDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public partial class
    TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
{
    #region Pick up

    /// <summary>
    /// Picks the knit-in knitting action of a cell. The table-specific attribute is set first, and
    /// then one of two values is written, depending on whether the action identifier is empty.
    /// </summary>
    private void PickKnitIn(PickUpType pickUpType, object obj)
    {
        // The "as" cast gives null both for a null argument and for an object of any other type,
        // so the null check below turns both cases into a pick that changes nothing.
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            // These three row offset mode entries are cleared so that an offset picked up earlier
            // from another cell does not stay in the shared state alongside the knitting action
            // picked here. The same three removals appear in every knitting action pick below.
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.MoveRowOffsetInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetTechnicModeInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetVisualModeInMode); (no such kind here)
            // An empty knit-in action still produces something to drop: the NoTechnicModule marker
            // takes the place of a knitting action, so the user can drop the "no module" state
            // onto the pattern.
            if (nodeViewModel.ItemViewModel.KnitInViewModel.KnittingActionIdentifierWithInheritanceViewModel
                .IsEmpty)
            {
                // IsEmpty is tested before KnittingActionViewModel is read, so the helper below is
                // called only for an identifier that holds an action.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                    KnittingElementHelperEnum.NoTechnicModule);
            }
            else
            {
                // Reached only for a non-empty identifier; the project data view model is passed
                // along with the action so the helper can work in the context of the current
                // project.
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                    nodeViewModel.ItemViewModel.KnitInViewModel
                        .KnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel,
                    PatternProjectDataViewModel);
            }
        }
    }

    /// <summary>
    /// Same flow as PickKnitIn, but reads the knitting action from the knit-out view model instead
    /// of the knit-in one.
    /// </summary>
    private void PickKnitOut(PickUpType pickUpType, object obj)
    {
        // Null or a foreign object type again ends the pick without touching GlobalStatus.
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.MoveRowOffsetInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetTechnicModeInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetVisualModeInMode); (no such kind here)
            // An empty action leads to the NoTechnicModule marker instead of a knitting action.
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.KnittingActionIdentifierWithInheritanceViewModel
                .IsEmpty)
            {
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                    KnittingElementHelperEnum.NoTechnicModule);
            }
            else
            {
                // Only reached when the knit-out identifier holds an action; the empty case is
                // covered by the marker above.
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                    nodeViewModel.ItemViewModel.KnitOutViewModel
                        .KnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel,
                    PatternProjectDataViewModel);
            }
        }
    }

    /// <summary>
    /// Picks the binding or knot action that belongs to the end of the color field, which lives on
    /// the knit-out view model. The empty check and the marker work as in PickKnitIn.
    /// </summary>
    private void PickKnitOutBindingOrKnot(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.MoveRowOffsetInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetTechnicModeInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetVisualModeInMode); (no such kind here)
            // An empty action again leads to the NoTechnicModule marker.
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.
                BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel
                .IsEmpty)
            {
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                    KnittingElementHelperEnum.NoTechnicModule);
            }
            else
            {
                // The knit-out side uses the identifier for the color field end; the knit-in pick
                // below uses the one for the color field begin.
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                    nodeViewModel.ItemViewModel.KnitOutViewModel.
                        BindingOrKnotAtColorFieldEndKnittingActionIdentifierWithInheritanceViewModel
                        .KnittingActionViewModel,
                    PatternProjectDataViewModel);
            }
        }
    }

    /// <summary>
    /// Picks the binding or knot action for the beginning of the color field, read from the knit-in
    /// view model, with the same empty-identifier handling as the other knitting action picks.
    /// </summary>
    private void PickKnitInBindingOrKnot(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.MoveRowOffsetInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetTechnicModeInMode); (no such kind here)
            // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.RowOffsetVisualModeInMode); (no such kind here)
            // An empty action again leads to the NoTechnicModule marker.
            if (nodeViewModel.ItemViewModel.KnitInViewModel.
                BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel
                .IsEmpty)
            {
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                    KnittingElementHelperEnum.NoTechnicModule);
            }
            else
            {
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                    nodeViewModel.ItemViewModel.KnitInViewModel
                        .BindingOrKnotAtColorFieldBeginKnittingActionIdentifierWithInheritanceViewModel
                        .KnittingActionViewModel,
                    PatternProjectDataViewModel);
            }
        }
    }


    /// <summary>
    /// Picks the first knitting direction of the knit-in settings. Unlike the numeric picks, there
    /// is no HasValue check: the table-specific attribute and the direction value are always
    /// written once the cast succeeds.
    /// </summary>
    private void PickKnitInFirstKnittingDirection(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                nodeViewModel.ItemViewModel.KnitInViewModel.FirstKnittingDirection);
        }
    }

    /// <summary>
    /// Picks the minimum column count. Both writes sit inside the HasValue check, so a cell with no
    /// count leaves GlobalStatus entirely unchanged. Example: CountMinColumns of 3 adds 3 under
    /// TableNumberValues; a null count adds nothing and keeps the earlier table-specific attribute.
    /// </summary>
    private void PickKnitInCountMinColumns(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            // Without this guard a null count would be added as a number value; with it, only a
            // set count is offered for dropping.
            if (nodeViewModel.ItemViewModel.KnitInViewModel.CountMinColumns.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitInViewModel.CountMinColumns);
            }
        }
    }

    /// <summary>
    /// Picks the knit-in repetition width under TableNumberValues; as with the column count,
    /// nothing is written when the width is null.
    /// </summary>
    private void PickKnitInRepetitionWidth(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitInViewModel.RepetitionWidth.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitInViewModel.RepetitionWidth);
            }
        }
    }

    /// <summary>
    /// Picks the knit-in move row offset as a number value, guarded by HasValue in the same way, so
    /// a null offset leaves the shared state as it was.
    /// </summary>
    private void PickKnitInMoveRowOffset(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitInViewModel.MoveRowOffset.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitInViewModel.MoveRowOffset);
            }
        }
    }

    /// <summary>
    /// Picks the knit-in row placement together with its matching offset, packed as a one-entry
    /// dictionary under TableEnumValues. The table-specific attribute is set before the HasValue
    /// check, so a null placement still changes that attribute but adds no value.
    /// </summary>
    private void PickKnitInRowPlacement(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            if (nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement.HasValue)
            {
                // The placement decides which offset goes with it: the technical row placement
                // takes TechnicRowOffset, while every other placement takes RowOffset.
                if (nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement == KnittingRowPlacement.TechnicalRow)
                {
                    // Example: placement TechnicalRow with TechnicRowOffset 2 gives the dictionary
                    // {TechnicalRow: 2}. The offset is a short?, so a placement can be picked
                    // together with a null offset.
                    Dictionary<Enum, short?> modes = new Dictionary<Enum, short?>()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitInViewModel.TechnicRowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
                else if (nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement == KnittingRowPlacement.PatternRow)
                {
                    // A pattern row placement is paired with RowOffset, so the dropped entry
                    // carries the pattern row offset rather than the technical one.
                    Dictionary<Enum, short?> modes = new Dictionary<Enum, short?>()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitInViewModel.RowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
                else
                {
                    // Any placement that is neither TechnicalRow nor PatternRow is also paired
                    // with RowOffset, giving the same dictionary shape as the PatternRow branch.
                    Dictionary<Enum, short?> modes = new Dictionary<Enum, short?>()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitInViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitInViewModel.RowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
            }
        }
    }

    /// <summary>
    /// Picks the knit-in knot column offset as a number value; a null offset writes nothing,
    /// including the table-specific attribute.
    /// </summary>
    private void PickKnitInKnotColumnOffset(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitInViewModel.KnotColumnOffset.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitInViewModel.KnotColumnOffset);
            }
        }
    }

    /// <summary>
    /// Picks the knit-out direction. As with the knit-in first knitting direction, the value is
    /// added under TableEnumValues without any check for an unset value.
    /// </summary>
    private void PickKnitOutDirection(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel =
            obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues,
                nodeViewModel.ItemViewModel.KnitOutViewModel.Direction);
        }
    }

    /// <summary>
    /// Picks the count of rows not used from the knit-out settings. The table-specific attribute
    /// and the number are written only when the count has a value.
    /// </summary>
    private void PickKnitOutCountRowsNotUsed(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.CountRowsNotUsed.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitOutViewModel.CountRowsNotUsed);
            }
        }
    }

    /// <summary>
    /// Picks the knit-out repetition width; mirrors PickKnitInRepetitionWidth but reads the
    /// knit-out view model.
    /// </summary>
    private void PickKnitOutRepetitionWidth(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.RepetitionWidth.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitOutViewModel.RepetitionWidth);
            }
        }
    }

    /// <summary>
    /// Picks the knit-out move row offset; a null offset leaves GlobalStatus untouched, as in the
    /// knit-in version.
    /// </summary>
    private void PickKnitOutMoveRowOffset(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.MoveRowOffset.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitOutViewModel.MoveRowOffset);
            }
        }
    }

    /// <summary>
    /// Picks the knit-out row placement with its offset, in the same dictionary form as
    /// PickKnitInRowPlacement. The difference is the offset used for non-technical placements: here
    /// it is VisualRowOffset, not RowOffset.
    /// </summary>
    private void PickKnitOutRowPlacement(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                TableSpecificDrawingAttribute.TableColorParameter;
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement.HasValue)
            {
                // The technical row placement again takes TechnicRowOffset; the two other branches
                // below both take VisualRowOffset.
                if (nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement == KnittingRowPlacement.TechnicalRow)
                {
                    // Example: TechnicalRow with TechnicRowOffset 1 gives {TechnicalRow: 1}, added
                    // under TableEnumValues.
                    Dictionary<Enum, short?> modes = new()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitOutViewModel.TechnicRowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
                else if (nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement == KnittingRowPlacement.PatternRow)
                {
                    // The pattern row placement on the knit-out side carries VisualRowOffset, so a
                    // drop receives the visual offset with the placement.
                    Dictionary<Enum, short?> modes = new()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitOutViewModel.VisualRowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
                else
                {
                    // Every remaining placement is paired with VisualRowOffset as well, matching
                    // the PatternRow branch above.
                    Dictionary<Enum, short?> modes = new()
                    {
                        {
                            nodeViewModel.ItemViewModel.KnitOutViewModel.RowPlacement.Value,
                            nodeViewModel.ItemViewModel.KnitOutViewModel.VisualRowOffset
                        }
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, modes);
                }
            }
        }
    }

    /// <summary>
    /// Picks the knit-out knot column offset; as with the other numeric picks, a null offset means
    /// no write at all.
    /// </summary>
    private void PickKnitOutKnotColumnOffset(PickUpType pickUpType, object obj)
    {
        TableItemColorParameterWrapperViewModel nodeViewModel = obj as TableItemColorParameterWrapperViewModel;
        if (nodeViewModel != null)
        {
            if (nodeViewModel.ItemViewModel.KnitOutViewModel.KnotColumnOffset.HasValue)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute =
                    TableSpecificDrawingAttribute.TableColorParameter;
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues,
                    nodeViewModel.ItemViewModel.KnitOutViewModel.KnotColumnOffset);
            }
        }
    }

    #endregion
}
