/*
 * Checks a set of pending drawing attributes against a target area and returns, for each one that
 * cannot be applied there, a pair of its kind and a translated reason. The start-area check reads
 * the module state's rows, optionally narrowed by a filter, to learn whether design or technical
 * rows are present, and lets some attributes pass only under those conditions. The technic check
 * decides on each attribute's kind and value alone. Both walk the input array in order, so results
 * keep input order and one kind can yield several entries. Kinds not named in a switch contribute
 * nothing, and an empty result means every attribute may be applied.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Business.Drawing
{
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        /// <summary>
        /// Returns the attributes that cannot go into the start area, each with a translated
        /// reason. Row-dependent rules use the filtered rows when a filter is given. The search-row
        /// test for Color always uses every row of the state.
        /// </summary>
        private (DrawingAttributeKind kind, string name)[] FindDrawingAttributesInStart(
            [NotNull] IModuleStateData state,
            [CanBeNull] IStartElementStateFilter filter,
            KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes
        )
        {
            // Entries are collected in a list and copied to an array on return, so the caller gets
            // an array sized to the number of rejections.
            var retVal = new List<(DrawingAttributeKind kind, string name)>();

            // The state's full row list is used when the filter is null and also when the filter
            // returns null from GetFilteredRows, because of the null-coalescing fallback.
            IReadOnlyList<IRowData> filteredRows = filter?.GetFilteredRows() ?? state.Rows;

            // Both flags are computed once, before the loop, because several cases below read
            // them. With an empty row selection both are false, so Color (unless a search row
            // exists), NeedleActions, SystemModification and SymbolId are all rejected.
            bool containsDesign = filteredRows.Any(row => row.IsDesignRow);
            bool containsTechnic = filteredRows.Any(row => row.IsTechnicalRow);

            // Each key/value pair is judged on its own. If the array holds the same kind twice, it
            // is checked twice and can add two entries.
            foreach (var attribute in currentDrawingAttributes)
            {
                switch (attribute.Key)
                {
                    // KnittingElement, CA and MA are always rejected in the start area, whatever
                    // their value or the rows present.
                    case DrawingAttributeKind.KnittingElement:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
                        break;

                    case DrawingAttributeKind.CA:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
                        break;

                    case DrawingAttributeKind.MA:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
                        break;

                    // Both jacquard kinds share one message, so the kind in the tuple is the only
                    // way to tell them apart.
                    case DrawingAttributeKind.Jacquard:
                    case DrawingAttributeKind.JacquardTableItem:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
                        break;

                    case DrawingAttributeKind.ColumnCycle:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"].ToString()));
                        break;

                    // GlobalControlData is rejected only when its value is a delete marker. Any
                    // other value passes.
                    case DrawingAttributeKind.GlobalControlData:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
                        break;

                    // These form-related kinds get the generic "not possible here" message with no
                    // condition.
                    case DrawingAttributeKind.ShapeAttribute:
                    case DrawingAttributeKind.FormBorderColor:
                    case DrawingAttributeKind.FormMark:
                    case DrawingAttributeKind.InsideOutsideForm:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;

                    // These two kinds get the same generic message as the form group above, again
                    // with no condition.
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;

                    // For these control-data kinds the value decides. Values that match none of
                    // the three type tests pass silently.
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
                    case DrawingAttributeKind.RowRangeMark:
                    case DrawingAttributeKind.CheckAreaYcOffset:
                    case DrawingAttributeKind.SystemFunction:
                    case DrawingAttributeKind.LockBorderFixation:
                    case DrawingAttributeKind.NeedleBedDistance:
                    case DrawingAttributeKind.Ycli:
                        // The three type tests are independent, not else-if. A value implementing
                        // several of these interfaces adds one entry per match.
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
                        // This pattern applies to every kind in the group, not only
                        // RackingRearValue. Any value implementing IControlDataRackingRearValue
                        // with a Relative instruction is rejected, while other relations pass.
                        if (attribute.Value is IControlDataRackingRearValue rackingRearValue)
                            if (rackingRearValue.RackingRelationInstruction == RackingRelation.Relative) // other version: RelativeToCAValue
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
                        break;

                    // Stitch-length kinds are rejected only for a transparent value, with their
                    // own message. A delete value passes here, unlike in the group above.
                    case DrawingAttributeKind.StitchLengthFront:
                    case DrawingAttributeKind.StitchLengthRear:
                    case DrawingAttributeKind.StitchLengthSecondFront:
                    case DrawingAttributeKind.StitchLengthSecondRear:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
                        break;

                    // The four warp kinds are always rejected in the start area.
                    case DrawingAttributeKind.WarpRotation:
                    case DrawingAttributeKind.WarpYcColor:
                    case DrawingAttributeKind.WarpCamElementFront:
                    case DrawingAttributeKind.WarpCamElementRear:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"].ToString()));
                        break;

                    // Color has two separate checks that can both add an entry. The first rejects
                    // the colour when the selected rows hold no technical row and the whole module
                    // holds no search row. The second rejects placeholder and jacquard colour
                    // types regardless of the rows.
                    case DrawingAttributeKind.Color:
                        // This scans state.Rows, not filteredRows. Example: the filter selects two
                        // design rows and the module has one search row elsewhere; containsSearch
                        // is true, so no Color entry is added even though containsTechnic is
                        // false.
                        bool containsSearch = state.Rows.Any(row => row.IsSearchRow());
                        if (!containsTechnic && !containsSearch)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Color"].ToString()));

                        // Only values of type ITableItemRefColor are inspected. A Color value of
                        // another type can still pass if the row condition above holds.
                        if (attribute.Value is ITableItemRefColor color)
                            if (color.ColorType == TableColorTypes.PlaceHolderColor || color.ColorType == TableColorTypes.JacquardColor)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                        break;

                    // NeedleActions need at least one technical row among the selected rows.
                    case DrawingAttributeKind.NeedleActions:
                        if (!containsTechnic)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));
                        break;

                    // SystemModification uses the same row rule and the same NeedleActions message
                    // when no technical row is selected.
                    case DrawingAttributeKind.SystemModification:
                        if (!containsTechnic)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_NeedleActions"].ToString()));

                        // First searches the whole input array, so with duplicate
                        // SystemModification pairs the value of the first one is inspected each
                        // time. It cannot throw, because the current attribute itself has this
                        // key.
                        KeyValuePair<DrawingAttributeKind, object> attr = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);
                        if (attr.Value is IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData modificationData)
                        {
                            if (false /* other version: ((modificationData.Front & SystemModificationCode.NeedlesBacklashRightIn) == SystemModificationCode.NeedlesBacklashRightIn)
                                && ((modificationData.Front & SystemModificationCode.NeedlesBacklashLeftBack) == SystemModificationCode.NeedlesBacklashLeftBack) */)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));

                            if (false /* other version: ((modificationData.Rear & SystemModificationCode.NeedlesBacklashRightIn) == SystemModificationCode.NeedlesBacklashRightIn)
                                && ((modificationData.Rear & SystemModificationCode.NeedlesBacklashLeftBack) == SystemModificationCode.NeedlesBacklashLeftBack) */)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                        }
                        break;

                    // SymbolId needs at least one design row among the selected rows.
                    case DrawingAttributeKind.SymbolId:
                        if (!containsDesign)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Symbols"].ToString()));
                        break;

                    // The flag starts false, so a PatternElement value that is not an
                    // IDrawingAttributePatternElement is always rejected.
                    case DrawingAttributeKind.PatternElement:
                        bool containsPatternElement = false;
                        // The selected rows are copied to an array for the shared pattern-element
                        // check. Its result alone decides whether the element is accepted.
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributePatternElement patternElement)
                            containsPatternElement = CheckPatternElementForInsertInDrawingOrStartModule(filteredRows.ToArray(), patternElement);

                        if (!containsPatternElement)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
                        break;

                    // In this loop continue has the same effect as break: unlisted kinds add
                    // nothing and the loop moves to the next pair.
                    default:
                        continue;
                }
            }

            // The order of entries follows the order of currentDrawingAttributes, and within one
            // pair the order of the checks above.
            return retVal.ToArray();
        }

        /// <summary>
        /// Returns the attributes that cannot be applied in the technic area. No rows are
        /// consulted, so each decision rests on the kind and, for some kinds, the value's type or
        /// fields.
        /// </summary>
        private (DrawingAttributeKind kind, string name)[] FindDrawingAttributesInTechnic(KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
        {
            // Collected the same way as in the start check.
            var retVal = new List<(DrawingAttributeKind kind, string name)>();

            // Each pair is again judged independently, so duplicates can each produce an entry.
            foreach (var attribute in currentDrawingAttributes)
            {
                switch (attribute.Key)
                {
                    // Symbols, range marks, row-number display, knitting elements, CA, MA and ND
                    // transparency are always rejected here, each with a message specific to the
                    // technic area.
                    case DrawingAttributeKind.SymbolId:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_SymbolId"].ToString()));
                        break;

                    case DrawingAttributeKind.RowRangeMark:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_RowRangeMarks"].ToString()));
                        break;

                    case DrawingAttributeKind.NeedleRangeMarks:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_NeedleRangeMarks"].ToString()));
                        break;

                    case DrawingAttributeKind.RowNumberVisual:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_RowNumberVisual"].ToString()));
                        break;

                    case DrawingAttributeKind.KnittingElement:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_KnittingElement"].ToString()));
                        break;

                    case DrawingAttributeKind.CA:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_CA"].ToString()));
                        break;

                    case DrawingAttributeKind.MA:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_MA"].ToString()));
                        break;

                    case DrawingAttributeKind.NdTransparency:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_NdTransparency"].ToString()));
                        break;

                    // These numbering kinds are rejected with an empty name. The entry still
                    // counts as a rejection, but it carries no message text.
                    case DrawingAttributeKind.JacquardNumber:
                    case DrawingAttributeKind.RowNumber:
                    case DrawingAttributeKind.RowUid:
                    case DrawingAttributeKind.StrokeNumber:
                    case DrawingAttributeKind.SintralRowNo:
                        retVal.Add((attribute.Key, string.Empty));
                        break;

                    // Color is always rejected in the technic area, whereas the start check allows
                    // it under row conditions.
                    case DrawingAttributeKind.Color:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_Color"].ToString()));
                        break;

                    // Both jacquard kinds share one technic message, as in the start check.
                    case DrawingAttributeKind.Jacquard:
                    case DrawingAttributeKind.JacquardTableItem:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_Jacquard"].ToString()));
                        break;

                    case DrawingAttributeKind.ColumnCycle:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_ColumnCycle"].ToString()));
                        break;

                    // SystemFunction, Ycs and YcPreset are always rejected here. In the start
                    // check they fall in the control-data group and are rejected only for certain
                    // values.
                    case DrawingAttributeKind.SystemFunction:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_Systemfunction"].ToString()));
                        break;

                    case DrawingAttributeKind.Ycs:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_Ycs"].ToString()));
                        break;

                    case DrawingAttributeKind.YcPreset:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_YcPreset"].ToString()));
                        break;

                    // The flag starts false, so a value of another type is rejected. Otherwise the
                    // technic-state check receives only the element, with no rows.
                    case DrawingAttributeKind.PatternElement:
                        bool containsPatternElement = false;
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributePatternElement patternElement)
                            containsPatternElement = CheckPatternElementForInsertInTechnicState(patternElement);

                        if (!containsPatternElement)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_PatternElement"].ToString()));
                        break;

                    // NeedleActions are rejected if either side is DontCare. Example: front set to
                    // any other action and rear DontCare gives one entry. A value not implementing
                    // IDrawingAttributeNeedleActions passes.
                    case DrawingAttributeKind.NeedleActions:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeNeedleActions needleActions)
                            if (needleActions.NeedleActionFront == NeedleActionId.DontCare || needleActions.NeedleActionRear == NeedleActionId.DontCare)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_NeedleActionDontCare"].ToString()));
                        break;

                    // In this group only a transparent value is rejected. Delete and
                    // relative-racking values pass here, unlike in the start check. The
                    // stitch-length kinds are included, so they get the technic message rather
                    // than the CA one.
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
                    case DrawingAttributeKind.LockRearrangeRow:
                    case DrawingAttributeKind.Fournisseur:
                    case DrawingAttributeKind.MachineSlow:
                    case DrawingAttributeKind.MachineStop:
                    case DrawingAttributeKind.PresserFootW:
                    case DrawingAttributeKind.PresserFootE:
                    case DrawingAttributeKind.PresserFootS:
                    case DrawingAttributeKind.PresserFootCorrection:
                    case DrawingAttributeKind.RackingCorrection:
                    case DrawingAttributeKind.RackingRearType:
                    case DrawingAttributeKind.ReclaimingFront:
                    case DrawingAttributeKind.ReclaimingRear:
                    case DrawingAttributeKind.SintralFunction:
                    case DrawingAttributeKind.SintralPrint:
                    case DrawingAttributeKind.StitchLengthFront:
                    case DrawingAttributeKind.StitchLengthRear:
                    case DrawingAttributeKind.StitchLengthSecondFront:
                    case DrawingAttributeKind.StitchLengthSecondRear:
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
                    case DrawingAttributeKind.Ydi:
                    case DrawingAttributeKind.Ylc:
                    case DrawingAttributeKind.LockBorderFixation:
                    case DrawingAttributeKind.NeedleBedDistance:
                    case DrawingAttributeKind.Ycli:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_ControlDataTransparent"].ToString()));
                        break;

                    // RackingRearValue is handled apart from the group above because it has a
                    // second rule. A transparent value and a Relative racking instruction are each
                    // rejected, and a value matching both adds two entries.
                    case DrawingAttributeKind.RackingRearValue:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_ControlDataTransparent"].ToString()));
                        if (attribute.Value is IControlDataRackingRearValue rackingRearValue)
                            if (rackingRearValue.RackingRelationInstruction == RackingRelation.Relative) // other version: RelativeToCAValue
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
                        break;

                    // The four warp kinds are always rejected, with the technic message.
                    case DrawingAttributeKind.WarpRotation:
                    case DrawingAttributeKind.WarpYcColor:
                    case DrawingAttributeKind.WarpCamElementFront:
                    case DrawingAttributeKind.WarpCamElementRear:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_Warp"].ToString()));
                        break;

                    // As in the start check, First returns the first SystemModification pair in
                    // the array, which always exists because the current pair matches.
                    case DrawingAttributeKind.SystemModification:
                        KeyValuePair<DrawingAttributeKind, object> attr = currentDrawingAttributes.First(valuePair => valuePair.Key == DrawingAttributeKind.SystemModification);
                        if (attr.Value is IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData modificationData)
                        {
                            if (false /* other version: ((modificationData.Front & SystemModificationCode.NeedlesBacklashRightIn) == SystemModificationCode.NeedlesBacklashRightIn)
                                && ((modificationData.Front & SystemModificationCode.NeedlesBacklashLeftBack) == SystemModificationCode.NeedlesBacklashLeftBack) */)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));

                            if (false /* other version: ((modificationData.Rear & SystemModificationCode.NeedlesBacklashRightIn) == SystemModificationCode.NeedlesBacklashRightIn)
                                && ((modificationData.Rear & SystemModificationCode.NeedlesBacklashLeftBack) == SystemModificationCode.NeedlesBacklashLeftBack) */)
                                retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                        }
                        break;

                    // GlobalControlData is rejected only when its value is a delete marker, with
                    // the technic message.
                    case DrawingAttributeKind.GlobalControlData:
                        if (attribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
                            retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_DeleteGlobalControlData"].ToString()));
                        break;

                    // The form kinds get the generic message. ShapeAttribute is split out below
                    // with its own technic message, while the start check gives it the generic
                    // one.
                    case DrawingAttributeKind.FormBorderColor:
                    case DrawingAttributeKind.FormMark:
                    case DrawingAttributeKind.InsideOutsideForm:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;

                    case DrawingAttributeKind.ShapeAttribute:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_Technic_ShapeSymbols"].ToString()));
                        break;

                    // These two kinds get the generic message with no condition, as in the start
                    // check.
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                        retVal.Add((attribute.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;

                    // Unlisted kinds are skipped, the same as break here.
                    default:
                        continue;
                }
            }

            // The array is empty when every attribute may be applied in the technic area.
            return retVal.ToArray();
        }
    }
}
