/*
 * Checks a set of pending drawing attributes against two editing contexts and returns the ones
 * that must be rejected, each paired with a translated reason. For a drawing module, the rows to
 * examine come from the filter when one is given, or else from the module state. Whether those
 * rows contain design or technical rows decides whether color, needle action, system modification
 * and symbol attributes are allowed. A pattern element is accepted only when the technical rows of
 * its pattern data carry no symbol other than the default or the two no-stitch symbols. For the
 * expanded view, most attribute kinds are reported as read-only; kinds not named in either switch
 * pass without an entry, and in a drawing module one attribute may produce several entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Business.Drawing;

internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
{
    /// <summary>
    /// Walks the attributes in input order and appends one entry for each rule an attribute breaks,
    /// so the result keeps input order, may list a kind more than once, and is empty for an empty
    /// input. The state is read only when no filter is given. The two row flags are computed once
    /// up front and reused for every attribute.
    /// </summary>
    private (DrawingAttributeKind drawingAttributeKind, string description)[] FindDrawingAttributesInDrawingModule([NotNull] IModuleStateData state, [CanBeNull] IKnittingElementStateFilter filter, [NotNull] KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
    {
        var invalidDrawingAttributes = new List<(DrawingAttributeKind drawingAttributeKind, string description)>();

        // A null filter falls back to every row of the module state, so the row checks below then
        // cover the whole module.
        var filteredRows = filter?.GetFilteredRows() ?? state.Rows;        

        // Both flags are any-tests over the same rows. With zero rows both stay false, which
        // rejects Color, NeedleActions and SystemModification and leaves SymbolId valid only for
        // the two no-stitch values.
        var irregularRowExists = filteredRows.Any(row => row.IsDesignRow);
        var technicalRowExists = filteredRows.Any(row => row.IsTechnicalRow);

        // No code follows the switch, so continue and break both move on to the next attribute;
        // continue only ends a case before its remaining checks.
        foreach (var currentDrawingAttribute in currentDrawingAttributes)
        {
            switch (currentDrawingAttribute.Key)
            {
                // These kinds are rejected in a drawing module whatever their value is.
                case DrawingAttributeKind.KnittingElement:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
                    break;
                case DrawingAttributeKind.RowRangeMark:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_RowRangeMarks"].ToString()));
                    break;
                case DrawingAttributeKind.CA:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
                    break;
                case DrawingAttributeKind.MA:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
                    break;
                // Jacquard and JacquardTableItem share one message.
                case DrawingAttributeKind.Jacquard:
                case DrawingAttributeKind.JacquardTableItem:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
                    break;
                case DrawingAttributeKind.ColumnCycle:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"].ToString()));
                    break;

                // Global control data is rejected only when its value is a delete request; any
                // other value passes without an entry.
                case DrawingAttributeKind.GlobalControlData:
                    if (currentDrawingAttribute.Value is not IDrawingAttributeDelete)
                    {
                        continue;
                    }
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
                    break;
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
                    // The transparent and delete checks are independent. A value implementing both
                    // interfaces yields two entries, and a transparent value that is not a delete
                    // keeps its transparent entry even though the case then ends with continue.
                    if (currentDrawingAttribute.Value is IDrawingAttributeCdTransparent)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
                    }
                    if (currentDrawingAttribute.Value is not IDrawingAttributeDelete)
                    {
                        continue;
                    }
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
                    break;

                // RackingRearValue adds a racking relation check on top of the transparent and
                // delete checks, so one value can produce up to three entries.
                case DrawingAttributeKind.RackingRearValue:
                    if (currentDrawingAttribute.Value is IDrawingAttributeCdTransparent)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
                    }
                    if (currentDrawingAttribute.Value is IDrawingAttributeDelete)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
                    }
                    // Only values that carry a racking relation are tested further. A relative
                    // racking instruction is rejected, while any other relation passes.
                    if (currentDrawingAttribute.Value is not IControlDataRackingRearValue value)
                    {
                        continue;
                    }
                    if (value.RackingRelationInstruction == RackingRelation.Relative)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
                    }
                    break;
                case DrawingAttributeKind.StitchLengthFront:
                case DrawingAttributeKind.StitchLengthRear:
                case DrawingAttributeKind.StitchLengthSecondFront:
                case DrawingAttributeKind.StitchLengthSecondRear:
                    // Stitch length values are rejected only when transparent. Delete values are
                    // accepted for these kinds, unlike the control data kinds above, and the
                    // message key comes from the CA group.
                    if (currentDrawingAttribute.Value is not IDrawingAttributeCdTransparent)
                    {
                        continue;
                    }
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
                    break;
                // All four warp kinds are rejected with one shared message, whatever their value
                // is.
                case DrawingAttributeKind.WarpRotation:                
                case DrawingAttributeKind.WarpYcColor:                
                case DrawingAttributeKind.WarpCamElementFront:
               case DrawingAttributeKind.WarpCamElementRear:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"].ToString()));
                    break;

                // ShapeAttribute falls through into the form kinds and gets the same not-possible
                // message.
                case DrawingAttributeKind.ShapeAttribute:

                case DrawingAttributeKind.FormBorderColor:
                case DrawingAttributeKind.FormMark:
                case DrawingAttributeKind.InsideOutsideForm:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                    break;

                // These two kinds get the same not-possible message in both contexts this file
                // checks.
                case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                case DrawingAttributeKind.PendingFormTransparency:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                    break;

                case DrawingAttributeKind.Color:
                    if (!technicalRowExists) // allow Copy Paste between technic state and design state
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Color"].ToString()));
                    }
                    // The color type check is separate from the row check. For example, a
                    // placeholder or jacquard color pasted where no technical row exists yields
                    // two entries for one attribute.
                    if (currentDrawingAttribute.Value is ITableItemRefColor { ColorType: TableColorTypes.PlaceHolderColor or TableColorTypes.JacquardColor })
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                    }
                    break;

                case DrawingAttributeKind.NeedleActions:
                    // Needle actions are accepted only when at least one technical row is among
                    // the filtered rows; otherwise they are rejected.
                    if (technicalRowExists)
                    {
                        continue;
                    }
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));
                    break;

                case DrawingAttributeKind.SystemModification:
                    if (!technicalRowExists) // allow Copy Paste between technic state and design state
                    {
                        // System modification reuses the needle actions message when no technical
                        // row is present.
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));
                    }

                    // First returns the first SystemModification entry in the whole input, so with
                    // duplicate entries each one is tested through the first one's value. First
                    // cannot throw here, because the current entry itself matches.
                    var systemModification = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);
                    // Values that do not carry needle data end the checks for this attribute.
                    if (systemModification.Value is not IDrawingAttributeSystemModificationNeedleData daSysModNeedleData)
                    {
                        continue;
                    }
                    if (false /* other version: (daSysModNeedleData.Front & SystemModificationNeedleFlags.System1) == SystemModificationNeedleFlags.System1 && (daSysModNeedleData.Front & SystemModificationNeedleFlags.System2) == SystemModificationNeedleFlags.System2 */)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                    }
                    if (false /* other version: (daSysModNeedleData.Rear & SystemModificationNeedleFlags.System1) == SystemModificationNeedleFlags.System1 && (daSysModNeedleData.Rear & SystemModificationNeedleFlags.System2) == SystemModificationNeedleFlags.System2 */)
                    {
                        invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                    }

                    break;

                case DrawingAttributeKind.SymbolId:
                    // Any design row makes every symbol valid. Without one, only NoStitchFront or
                    // NoStitchRear pass, and a value that is not a SymbolId is rejected. For
                    // example, with only technical rows a NoStitchRear symbol passes, but any
                    // other symbol gets the Symbols message.
                    var isValidSymbolId = irregularRowExists;
                    if (!isValidSymbolId && currentDrawingAttribute.Value is SymbolId symbolId)
                    {
                        isValidSymbolId = symbolId == SymbolId.NoStitchFront || symbolId == SymbolId.NoStitchRear;
                    }
                    if (isValidSymbolId)
                    {
                        continue;
                    }

                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Symbols"].ToString()));
                    break;

                case DrawingAttributeKind.PatternElement:

                    // The check below returns true when the pattern element is acceptable, so a
                    // true result skips the entry. A value that is not an
                    // IDrawingAttributePatternElement keeps false and is reported.
                    var daPatternElementIsInvalid = false;
                    if (currentDrawingAttribute.Value is IDrawingAttributePatternElement daPatternElement)
                    {
                        daPatternElementIsInvalid = CheckPatternElementForInsertInDrawingOrStartModule(filteredRows.ToArray(), daPatternElement);
                    }
                    if (daPatternElementIsInvalid)
                    {
                        continue;
                    }
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
                    break;
            }
        }
        return invalidDrawingAttributes.ToArray();
    }

    /// <summary>
    /// Decides whether a pattern element may be inserted by looking only at the element's own
    /// pattern data. True means every technical row of the element holds only allowed symbols.
    /// </summary>
    private static bool CheckPatternElementForInsertInDrawingOrStartModule(IRowData[] filteredRows, IDrawingAttributePatternElement daPatternElement)
    {
        // Transformed data takes precedence over the active data when present. Design rows of the
        // element are ignored, so an element with no technical rows yields true.
        var rowsInPatternElement = (daPatternElement.PatternElementDataWithTransformation ?? daPatternElement.ActivePatternElementData).StateData.Rows.Where(row => row.IsTechnicalRow).ToArray();
        // The default value is included so that needle positions without a symbol do not count as
        // invalid.
        var validSymbolIds = new SymbolId[] { default, SymbolId.NoStitchFront, SymbolId.NoStitchRear };

        // For each technical row the symbol needle data is read and all of its occurrences are
        // tested, and a single symbol outside the three allowed values makes the element invalid.
        // Example: occurrences of only default and NoStitchFront in every row make this false and
        // the result true; one other symbol anywhere makes the result false.
        var invalidSymbolDir = rowsInPatternElement.Any(row => row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId /* other version: SymbolDir */).Occurrences.Any(symbolId => !validSymbolIds.Contains(symbolId))); // allow NoStitchFront oder NoStitchRear in the pattern-structure-element

        return !invalidSymbolDir;
    }

    private static bool CheckPatternElementForInsertInTechnicState(IDrawingAttributePatternElement daPatternElement)
    {
        // Uses the same data selection as the drawing-module check, preferring transformed data
        // over the active data.
        var patternElementData = daPatternElement.PatternElementDataWithTransformation ?? daPatternElement.ActivePatternElementData;
        var rowsInPatternElement = patternElementData.StateData.Rows;

        if (true /* other version: patternElementData.MetaData.SourceStateKind != StateKind.Basic */)
        {
            return false;
        }

        var invalidProgram = rowsInPatternElement.Any(row => row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId /* other version: SymbolDir */).Occurrences.Any(symbolId => symbolId != 0));

        return !invalidProgram;
    }

    /// <summary>
    /// Validates attributes for the expanded view without any row context. The long case list gets
    /// the read-only message, two kinds get the not-possible message, and any kind not listed
    /// passes. Each attribute gives at most one entry, in input order, and an empty input gives an
    /// empty array.
    /// </summary>
    private (DrawingAttributeKind drawingAttributeKind, string description)[] FindDrawingAttributesInExpanded(KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
    {
        var invalidDrawingAttributes = new List<(DrawingAttributeKind drawingAttributeKind, string description)>();
        foreach (var currentDrawingAttribute in currentDrawingAttributes)
        {
            switch (currentDrawingAttribute.Key)
            {
                // expanded: all drawing attributes are read-only
                case DrawingAttributeKind.CA:
                case DrawingAttributeKind.CarriageDirection:
                case DrawingAttributeKind.CarriageSpeed:
                case DrawingAttributeKind.CollectionChamberMonitoring:
                case DrawingAttributeKind.CollectionClamp:
                case DrawingAttributeKind.Comb:
                case DrawingAttributeKind.Cycle:
                case DrawingAttributeKind.HoldDownFront:
                case DrawingAttributeKind.HoldDownRear:
                case DrawingAttributeKind.IntarsiaBinding:
                case DrawingAttributeKind.JacquardNumber:
                case DrawingAttributeKind.KnittingInRacking:
                case DrawingAttributeKind.KnittingOut:
                case DrawingAttributeKind.KnittingSystem:
                case DrawingAttributeKind.KwLayer:
                case DrawingAttributeKind.KwNarrowingSequence:
                case DrawingAttributeKind.KwStructureTransferSequence:
                case DrawingAttributeKind.LockRearrangeRow:
                case DrawingAttributeKind.MA:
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
                case DrawingAttributeKind.RowNumberVisual:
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
                case DrawingAttributeKind.Ylc:
                case DrawingAttributeKind.Ypi:
                case DrawingAttributeKind.Color:
                case DrawingAttributeKind.NeedleActions:
                case DrawingAttributeKind.SymbolId:
                case DrawingAttributeKind.KnittingElement:
                case DrawingAttributeKind.PatternElement:
                case DrawingAttributeKind.ShapeAttribute:
                case DrawingAttributeKind.YcPreset:
                case DrawingAttributeKind.RowRangeMark:
                case DrawingAttributeKind.NeedleRangeMarks:
                case DrawingAttributeKind.SintralRowNo:
                case DrawingAttributeKind.Jacquard:
                case DrawingAttributeKind.CheckAreaYcOffset:
                case DrawingAttributeKind.GlobalControlData:
                case DrawingAttributeKind.JacquardTableItem:
                case DrawingAttributeKind.SystemFunction:
                case DrawingAttributeKind.GlobalDelete:
                case DrawingAttributeKind.LockBorderFixation:
                case DrawingAttributeKind.NdTransparency:
                case DrawingAttributeKind.WarpRotation:
                case DrawingAttributeKind.WarpYcColor:
                case DrawingAttributeKind.WarpCamElementFront:
                case DrawingAttributeKind.WarpCamElementRear:
                case DrawingAttributeKind.SystemModification:
                case DrawingAttributeKind.FormBorderColor:
                case DrawingAttributeKind.FormMark:
                case DrawingAttributeKind.InsideOutsideForm:
                case DrawingAttributeKind.NeedleBedDistance:
                case DrawingAttributeKind.Ycli:
                case DrawingAttributeKind.ColumnCycle:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"].ToString()));
                    break;

                // These two kinds are reported as not possible rather than read-only, which
                // matches how the drawing module treats them.
                case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                case DrawingAttributeKind.PendingFormTransparency:
                    invalidDrawingAttributes.Add((currentDrawingAttribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                    break;
            }
        }

        return invalidDrawingAttributes.ToArray();
    }
}
