/*
 * Checks a set of pending drawing attributes against what may be drawn into a knitting arrangement
 * element, and returns each rejected attribute kind paired with a translated reason text. The
 * single method picks one of two rule sets from the state filter. With no filter or the
 * MaExecutingFilter, it inspects the values of many kinds. With any other filter, it rejects most
 * kinds by kind alone. Attributes are examined in input order, kinds matched by no case produce no
 * entry, and the attributes themselves are not changed.
 */
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

using Phx.Translation;

namespace Phx.Components.Business.Drawing
{
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        /// <summary>
        /// Returns one tuple per rejection, not one per attribute, so a control data value that is
        /// both transparent and a delete yields two entries with the same kind, while accepted
        /// attributes yield none. Example under a null filter: input [CA, Yci holding a transparent
        /// delete value, Color whose table color type is neither placeholder nor jacquard] gives
        /// three entries. These are the CA message, then the ControlDataTransparent and
        /// ControlDataDelete messages for Yci; Color adds nothing.
        /// </summary>
        private (DrawingAttributeKind, string)[] FindDrawingAttributesInKnittingArrangeElement(IStateFilter filter, KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
        {
            // Entries are collected in the order attributes are visited, so the returned array
            // keeps the input order of the rejected attributes; an empty input array yields an
            // empty result.
            var faultyAttributes = new List<(DrawingAttributeKind, string)>();
            // A null filter is treated like the MaExecutingFilter and selects the rules that look
            // at attribute values; any other filter kind takes the else branch, where most kinds
            // are rejected by kind alone.
            if (filter is null ||
                filter.CurrentFilter is StateFilterKind.MaExecutingFilter)
            {
                // Inside this loop, continue and break end the current attribute the same way
                // because no statement follows the switch; continue marks the paths that add
                // nothing.
                foreach (var attribute in currentDrawingAttributes)
                {
                    switch (attribute.Key)
                    {
                        // Only colors that reference a table item are inspected; any other value
                        // under the Color key passes this case without a message.
                        case DrawingAttributeKind.Color:
                            {
                                // Placeholder and jacquard color types are rejected with the
                                // design InvalidColorType message; every other table color type is
                                // accepted here.
                                if (attribute.Value is ITableItemRefColor colorRefTableItem
                                    && (colorRefTableItem.ColorType is TableColorTypes.PlaceHolderColor
                                        || colorRefTableItem.ColorType is TableColorTypes.JacquardColor))
                                {
                                    faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"]}"));
                                }
                                break;
                            }
                        // CA, MA, Jacquard, JacquardTableItem and ColumnCycle are rejected
                        // whatever their value, each with a knitting element message; the two
                        // jacquard kinds share one text.
                        case DrawingAttributeKind.CA:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"]}"));
                            break;
                        case DrawingAttributeKind.MA:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"]}"));
                            break;
                        case DrawingAttributeKind.Jacquard:
                        case DrawingAttributeKind.JacquardTableItem:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"]}"));
                            break;
                        case DrawingAttributeKind.ColumnCycle:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"]}"));
                            break;
                        // Global control data is refused only when the value is a delete request;
                        // any other value passes.
                        case DrawingAttributeKind.GlobalControlData:
                            {
                                if (attribute.Value is not IDrawingAttributeDelete)
                                {
                                    continue;
                                }
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"]}"));
                                break;
                            }
                        // Row range marks and row number visuals use the MA message keys rather
                        // than knitting element ones, so their texts match those of the other rule
                        // set.
                        case DrawingAttributeKind.RowRangeMark:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_RowRangeMarks"]}"));
                            break;
                        case DrawingAttributeKind.RowNumberVisual:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_RowNumberVisual"]}"));
                            break;
                        // These form and shape kinds and the two kinds in the next group all get
                        // the same NotPossibleHere text; the groups are separate but behave
                        // identically.
                        case DrawingAttributeKind.ShapeAttribute:
                        case DrawingAttributeKind.FormBorderColor:
                        case DrawingAttributeKind.FormMark:
                        case DrawingAttributeKind.InsideOutsideForm:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"]}"));
                            break;
                        case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                        case DrawingAttributeKind.PendingFormTransparency:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"]}"));
                            break;
                        // Pattern elements are judged by the source recorded in their metadata,
                        // not by their content.
                        case DrawingAttributeKind.PatternElement:
                            {
                                // A value under this key that is not a pattern element attribute
                                // is accepted without a message.
                                if (attribute.Value is not IDrawingAttributePatternElement drawingAttributePatternElement)
                                {
                                    continue;
                                }
                                // Prefers the transformed pattern element data when present and
                                // falls back to the active data, so a transformed element is
                                // judged by the transformed copy's metadata.
                                var peData = drawingAttributePatternElement.PatternElementDataWithTransformation
                                             ?? drawingAttributePatternElement.ActivePatternElementData;
                                // Only user generated pattern elements are rejected; any other
                                // source leaves this inner switch with no entry.
                                switch (peData.MetaData.Source)
                                {
                                    case PatternElementSource.UserGenerated:
                                    // other version: case PatternElementSource.Server:
                                        faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"]}"));
                                        break;
                                    // other version: case PatternElementSource.Module:
                                    // other version: case PatternElementSource.Frame:
                                        // The design row test always reads
                                        // ActivePatternElementData, even when the source was taken
                                        // from the transformed data above.
                                    //     if (drawingAttributePatternElement.ActivePatternElementData.StateData.Rows.Any(row => row.IsDesignRow))
                                    //     {
                                    //         faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_ModuleArrangements_NoDesignRows"]}"));
                                    //     }
                                    //     break;
                                }

                                // Reached for every pattern element attribute that passed the type
                                // test, whether or not an entry was added.
                                break;
                            }
                        // This large group of machine control data kinds is checked by value: a
                        // transparent value and a delete value are each rejected, and any other
                        // value is accepted. Compared with the else branch, this group omits
                        // RowNumber, RowUid, StrokeNumber, SintralRowNo and the stitch length
                        // kinds, and it includes Ylc.
                        case DrawingAttributeKind.CarriageDirection:
                        case DrawingAttributeKind.CarriageSpeed:
                        case DrawingAttributeKind.CollectionChamberMonitoring:
                        case DrawingAttributeKind.CollectionClamp:
                        case DrawingAttributeKind.Comb:
                        case DrawingAttributeKind.Cycle:
                        case DrawingAttributeKind.HoldDownFront:
                        case DrawingAttributeKind.HoldDownRear:
                        case DrawingAttributeKind.IntarsiaBinding:
                        case DrawingAttributeKind.KnittingInRacking:
                        case DrawingAttributeKind.KnittingOut:
                        case DrawingAttributeKind.KnittingSystem:
                        case DrawingAttributeKind.KwLayer:
                        case DrawingAttributeKind.KwNarrowingSequence:
                        case DrawingAttributeKind.KwStructureTransferSequence:
                        case DrawingAttributeKind.LockRearrangeRow:
                        case DrawingAttributeKind.Fournisseur:
                        case DrawingAttributeKind.MachineSlow:
                        case DrawingAttributeKind.MachineStop:
                        case DrawingAttributeKind.PresserFootW:
                        case DrawingAttributeKind.PresserFootE:
                        case DrawingAttributeKind.PresserFootS:
                        case DrawingAttributeKind.PresserFootCorrection:
                        case DrawingAttributeKind.RackingAdditionalFrontValue:
                        case DrawingAttributeKind.RackingAdditionalRearValue:
                        case DrawingAttributeKind.RackingCorrection:
                        case DrawingAttributeKind.RackingRearType:
                        case DrawingAttributeKind.RackingRearValue:
                        case DrawingAttributeKind.ReclaimingFront:
                        case DrawingAttributeKind.ReclaimingRear:
                        case DrawingAttributeKind.SintralFunction:
                        case DrawingAttributeKind.SintralPrint:
                        case DrawingAttributeKind.Stroke:
                        case DrawingAttributeKind.TakeDownAuxiliary:
                        case DrawingAttributeKind.TakeDownFabricSensor:
                        case DrawingAttributeKind.TakeDownMain:
                        case DrawingAttributeKind.TakeDownMainOpen:
                        case DrawingAttributeKind.TransferCastingOffCombine:
                        case DrawingAttributeKind.TransferMultiSystem:
                        case DrawingAttributeKind.TransferSeparateKw:
                        case DrawingAttributeKind.TransferSurrounding:
                        case DrawingAttributeKind.Yci:
                        case DrawingAttributeKind.Ycs:
                        case DrawingAttributeKind.Ydi:
                        case DrawingAttributeKind.Ylc:
                        case DrawingAttributeKind.Ypi:
                        case DrawingAttributeKind.YcPreset:
                        case DrawingAttributeKind.CheckAreaYcOffset:
                        case DrawingAttributeKind.SystemFunction:
                        case DrawingAttributeKind.LockBorderFixation:
                        case DrawingAttributeKind.NeedleBedDistance:
                        case DrawingAttributeKind.Ycli:
                            // This check does not end the case, so the delete check below still
                            // runs and can add a second entry for the same attribute.
                            if (attribute.Value is IDrawingAttributeCdTransparent)
                            {
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"]}"));
                            }

                            // A value that is neither transparent nor a delete leaves here with
                            // nothing added; a transparent value that is not a delete keeps its
                            // single entry.
                            if (attribute.Value is not IDrawingAttributeDelete)
                            {
                                continue;
                            }
                            {
                                // The braces only form a block; reaching it means the value is a
                                // delete request.
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"]}"));
                                break;
                            }
                        // Stitch lengths are rejected only when transparent, and with the CA
                        // ControlDataTransparent text rather than the knitting element one;
                        // deleting a stitch length is accepted in this branch.
                        case DrawingAttributeKind.StitchLengthFront:
                        case DrawingAttributeKind.StitchLengthRear:
                        case DrawingAttributeKind.StitchLengthSecondFront:
                        case DrawingAttributeKind.StitchLengthSecondRear:
                            if (attribute.Value is not IDrawingAttributeCdTransparent)
                            {
                                continue;
                            }
                            {
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"]}"));
                                break;
                            }
                        // Knitting elements are accepted when the value is not a knitting element
                        // attribute or when its host module is a form module; all others are
                        // rejected with the Ma_KnittingElement text.
                        case DrawingAttributeKind.KnittingElement:
                            {
                                // Evaluation runs left to right with short circuiting, so
                                // ModuleRegionHost.Module is read only after the type test has
                                // bound attrValue.
                                if (attribute.Value is not IDrawingAttributeKnittingElement attrValue
                                    || false /* other version: attrValue.ModuleRegionHost.Module.ModuleType == ModuleTypes.KnittingArrangement */
                                    || attrValue.ModuleRegionHost.Module.IsFormModule
                                    || false /* other version: attrValue.ModuleRegionHost.Module.ModuleType == ModuleTypes.GarmentPart */)
                                {
                                    continue;
                                }
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_Ma_KnittingElement"]}"));
                                break;
                            }
                        // Only needle data values for system modification are examined further.
                        case DrawingAttributeKind.SystemModification:
                            {
                                // Reads from the whole input array instead of the loop variable;
                                // with several SystemModification entries, every visit inspects
                                // the first one.
                                var systemModification = currentDrawingAttributes.First(attr => attr.Key is DrawingAttributeKind.SystemModification);
                                // Values that are not needle data for system modification are
                                // accepted without a message.
                                if (systemModification.Value is not IDrawingAttributeSystemModificationNeedleData systemModificationValue)
                                {
                                    continue;
                                }
                                if (false /* other version: (systemModificationValue.Front & DrawingAttributeNeedleBedAvailability.FrontNeedleBedAvailable) == DrawingAttributeNeedleBedAvailability.FrontNeedleBedAvailable
                                    && (systemModificationValue.Front & DrawingAttributeNeedleBedAvailability.FrontNeedleBedNotAvailable) == DrawingAttributeNeedleBedAvailability.FrontNeedleBedNotAvailable */)
                                {
                                    faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"]}"));
                                }

                                if (false /* other version: (systemModificationValue.Rear & DrawingAttributeNeedleBedAvailability.FrontNeedleBedAvailable) == DrawingAttributeNeedleBedAvailability.FrontNeedleBedAvailable
                                    && (systemModificationValue.Rear & DrawingAttributeNeedleBedAvailability.FrontNeedleBedNotAvailable) == DrawingAttributeNeedleBedAvailability.FrontNeedleBedNotAvailable */)
                                {
                                    faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"]}"));
                                }
                                break;
                            }
                        // The four warp kinds are rejected by kind with the shared Warp message.
                        case DrawingAttributeKind.WarpRotation:
                        case DrawingAttributeKind.WarpYcColor:
                        case DrawingAttributeKind.WarpCamElementFront:
                        case DrawingAttributeKind.WarpCamElementRear:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"]}"));
                            break;
                        // Kinds not listed in this branch, such as NeedleActions or SymbolId, add
                        // nothing.
                        default:
                            continue;
                    }
                }
            }
            else
            {
                // In this branch values are inspected only for GlobalControlData; every other
                // listed kind is rejected by its key, so the outcome depends on which kinds are
                // present.
                foreach (var attribute in currentDrawingAttributes)
                {
                    switch (attribute.Key)
                    {
                        // CA, MA, the jacquard kinds and ColumnCycle get the same messages as in
                        // the first branch.
                        case DrawingAttributeKind.CA:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"]}"));
                            break;
                        case DrawingAttributeKind.MA:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"]}"));
                            break;
                        case DrawingAttributeKind.Jacquard:
                        case DrawingAttributeKind.JacquardTableItem:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"]}"));
                            break;
                        case DrawingAttributeKind.ColumnCycle:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"]}"));
                            break;
                        // As in the first branch, only a delete of global control data is refused.
                        case DrawingAttributeKind.GlobalControlData:
                            {
                                if (attribute.Value is not IDrawingAttributeDelete)
                                {
                                    continue;
                                }
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"]}"));
                                break;
                            }
                        case DrawingAttributeKind.RowRangeMark:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_RowRangeMarks"]}"));
                            break;
                        case DrawingAttributeKind.RowNumberVisual:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_RowNumberVisual"]}"));
                            break;
                        // Every pattern element is rejected here, whatever its source or value,
                        // with the MA PatternElements text.
                        case DrawingAttributeKind.PatternElement:
                            {
                                faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_PatternElements"]}"));
                                break;
                            }
                        // All control data kinds, including stitch lengths and the row and stroke
                        // numbering kinds, share the MA ControlData message, whether the value
                        // sets, deletes or makes the data transparent.
                        case DrawingAttributeKind.CarriageDirection:
                        case DrawingAttributeKind.CarriageSpeed:
                        case DrawingAttributeKind.CollectionChamberMonitoring:
                        case DrawingAttributeKind.CollectionClamp:
                        case DrawingAttributeKind.Comb:
                        case DrawingAttributeKind.Cycle:
                        case DrawingAttributeKind.HoldDownFront:
                        case DrawingAttributeKind.HoldDownRear:
                        case DrawingAttributeKind.IntarsiaBinding:
                        case DrawingAttributeKind.KnittingInRacking:
                        case DrawingAttributeKind.KnittingOut:
                        case DrawingAttributeKind.KnittingSystem:
                        case DrawingAttributeKind.KwLayer:
                        case DrawingAttributeKind.KwNarrowingSequence:
                        case DrawingAttributeKind.KwStructureTransferSequence:
                        case DrawingAttributeKind.LockRearrangeRow:
                        case DrawingAttributeKind.Fournisseur:
                        case DrawingAttributeKind.MachineSlow:
                        case DrawingAttributeKind.MachineStop:
                        case DrawingAttributeKind.PresserFootW:
                        case DrawingAttributeKind.PresserFootE:
                        case DrawingAttributeKind.PresserFootS:
                        case DrawingAttributeKind.PresserFootCorrection:
                        case DrawingAttributeKind.RackingAdditionalFrontValue:
                        case DrawingAttributeKind.RackingAdditionalRearValue:
                        case DrawingAttributeKind.RackingCorrection:
                        case DrawingAttributeKind.RackingRearType:
                        case DrawingAttributeKind.RackingRearValue:
                        case DrawingAttributeKind.ReclaimingFront:
                        case DrawingAttributeKind.ReclaimingRear:
                        case DrawingAttributeKind.RowNumber:
                        case DrawingAttributeKind.RowUid:
                        case DrawingAttributeKind.SintralFunction:
                        case DrawingAttributeKind.SintralPrint:
                        case DrawingAttributeKind.StitchLengthFront:
                        case DrawingAttributeKind.StitchLengthRear:
                        case DrawingAttributeKind.StitchLengthSecondFront:
                        case DrawingAttributeKind.StitchLengthSecondRear:
                        case DrawingAttributeKind.Stroke:
                        case DrawingAttributeKind.StrokeNumber:
                        case DrawingAttributeKind.TakeDownAuxiliary:
                        case DrawingAttributeKind.TakeDownFabricSensor:
                        case DrawingAttributeKind.TakeDownMain:
                        case DrawingAttributeKind.TakeDownMainOpen:
                        case DrawingAttributeKind.TransferCastingOffCombine:
                        case DrawingAttributeKind.TransferMultiSystem:
                        case DrawingAttributeKind.TransferSeparateKw:
                        case DrawingAttributeKind.TransferSurrounding:
                        case DrawingAttributeKind.Yci:
                        case DrawingAttributeKind.Ycs:
                        case DrawingAttributeKind.Ydi:
                        case DrawingAttributeKind.Ypi:
                        case DrawingAttributeKind.YcPreset:
                        case DrawingAttributeKind.SintralRowNo:
                        case DrawingAttributeKind.CheckAreaYcOffset:
                        case DrawingAttributeKind.SystemFunction:
                        case DrawingAttributeKind.LockBorderFixation:
                        case DrawingAttributeKind.NeedleBedDistance:
                        case DrawingAttributeKind.Ycli:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_ControlData"]}"));
                            break;
                        // Drawing contents such as colors, needle actions, symbols, knitting
                        // elements and system modification are refused as locked; unlike the first
                        // branch, Color is rejected for every color type.
                        case DrawingAttributeKind.JacquardNumber:
                        case DrawingAttributeKind.Color:
                        case DrawingAttributeKind.NeedleActions:
                        case DrawingAttributeKind.SymbolId:
                        case DrawingAttributeKind.KnittingElement:
                        case DrawingAttributeKind.ShapeAttribute:
                        case DrawingAttributeKind.NeedleRangeMarks:
                        case DrawingAttributeKind.GlobalDelete:
                        case DrawingAttributeKind.NdTransparency:
                        case DrawingAttributeKind.SystemModification:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_MA_Locked"]}"));
                            break;
                        // Only the three form kinds get NotPossibleHere here; ShapeAttribute is in
                        // the locked group above.
                        case DrawingAttributeKind.FormBorderColor:
                        case DrawingAttributeKind.FormMark:
                        case DrawingAttributeKind.InsideOutsideForm:
                            faultyAttributes.Add((attribute.Key, $"{TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"]}"));
                            break;
                        // Unlisted kinds are accepted in this branch, among them the warp kinds,
                        // Ylc, GlobalDeleteFinishingLayer and PendingFormTransparency.
                        default:
                            continue;
                    }
                }
            }

            // A new array is built from the list on each call, so the caller receives its own copy
            // of the results.
            return faultyAttributes.ToArray();
        }
    }
}
