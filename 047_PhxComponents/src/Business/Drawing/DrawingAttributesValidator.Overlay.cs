/*
 * Decides which drawing attributes are refused when they are placed on an overlay, and pairs each
 * refused attribute with a translated error message. The single method walks the given attribute
 * array once, and a switch on each attribute kind picks one of three outcomes. Some kinds are
 * always refused, some are refused only when their value has a certain type or content, and the
 * rest pass without a message. Nothing is thrown and nothing is written back. The caller gets the
 * collected (kind, message) pairs as an array and decides what to do with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;

namespace Phx.Components.Business.Drawing;

/// <summary>
/// Der Prüfer für die DrawingAttributes.
/// </summary>
internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
{
    /// <summary>
    /// Returns one entry per refused attribute, in the order the attributes appear in the input
    /// array. An empty result means nothing in the array was refused. Several input pairs of the
    /// same kind are judged one by one, and each refused pair gets its own entry. A null array
    /// throws as soon as the foreach starts.
    /// </summary>
    private (DrawingAttributeKind AttributeKind, string Error)[] FindDrawingAttributesInOverlay(
        [NotNull] IFinishingStateData state,
        KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes,
        IDrawingAttribute.IDrawingAttributeInsertMode insertMode)
    {
        // A list is used because the number of rejections isn't known up front. It becomes an
        // array only on return.
        var foundInvalidDrawingAttrs = new List<(DrawingAttributeKind AttributeKind, string Error)>();
        foreach (var valuePair in currentDrawingAttributes)
        {
            var attributeKind = valuePair.Key;
            // Every case ends in continue instead of break. Because the switch is the last
            // statement in the loop body, both simply move on to the next attribute pair.
            switch (attributeKind)
            {
                // Only table color references are checked. Any other value under the Color kind
                // passes without a message.
                case DrawingAttributeKind.Color:
                {
                    // 1. Colors
                    // Es sind nicht alle Farb-Typen einsetzbar
                    if (valuePair.Value is not Phx.Components.Data.PatternData.Tables.ITableItemRefColor itemRefColors)
                    {
                        continue;
                    }
                    // Exactly these three color types are refused, and every other ColorType of an
                    // ITableItemRefColor is accepted. Example: a reference with ColorType
                    // JacquardColor adds (Color, invalid color type message) to the result.
                    if (itemRefColors.ColorType == Phx.Components.Data.PatternData.Tables.TableColorTypes.DefinitionColor
                        || itemRefColors.ColorType == Phx.Components.Data.PatternData.Tables.TableColorTypes.PlaceHolderColor
                        || itemRefColors.ColorType == Phx.Components.Data.PatternData.Tables.TableColorTypes.JacquardColor)
                    {
                        foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                        continue;
                    }
                }
                    continue;
                // Knitting elements are accepted only when they come from a suitable active design
                // module, and refused otherwise.
                case DrawingAttributeKind.KnittingElement:
                {
                    // 2. KnittingElement
                    if (valuePair.Value is not IDrawingAttribute.IDrawingAttributeKnittingElement iKnittingElement)
                    {
                        // A KnittingElement pair whose value isn't
                        // IDrawingAttributeKnittingElement is neither checked nor refused.
                        continue;
                    }
                    // The module region host supplies the currently active regionized design
                    // module. Its rows and module type decide the outcome below.
                    var activeModule = iKnittingElement.ModuleRegionHost.GetActiveRegionizedDesignModule();
                    // All three tests must hold for the element to pass: the active module has at
                    // least one design row, its type is JacquardElement, and the host module's
                    // metadata ValidOfVersion is above zero. Example: a JacquardElement module
                    // with zero design rows fails the first test and falls through to the
                    // rejection.
                    if (activeModule.StateData.DesignRows.Count != 0
                        && activeModule.ModuleType == ModuleTypes.JacquardElement
                        && iKnittingElement.ModuleRegionHost.Module.MetaData.ValidOfVersion > 0)
                    {
                        continue;
                    }
                    // Reached whenever any of the three tests above fails. The message key is the
                    // one specific to knitting elements on an overlay.
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_KnittingElement"].ToString()));
                }
                    continue;
                // Pattern elements (symbols, chains, cloths) are only accepted here if their value
                // has the expected interface type.
                case DrawingAttributeKind.PatternElement:
                {
                    // 3. Symbole, Ketten, Tücher.
                    if (valuePair.Value is not IDrawingAttribute.IDrawingAttributePatternElement iPatternElement)
                    {
                        continue;
                    }
                    // The transformed element data takes precedence. The active element data is
                    // used only when no transformation result is present, so the source metadata
                    // is read from whichever element would actually be placed.
                    var patternElement = iPatternElement.PatternElementDataWithTransformation ?? iPatternElement.ActivePatternElementData;
                    switch (patternElement.MetaData.Source)
                    {
                        // Plating and independent structures are always rejected, with the same
                        // message as knitting elements.
                        // other version: case PatternElementSource.Plating:
                        // other version: case PatternElementSource.IndependantStructure:
                        // {
                        //     foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_KnittingElement"].ToString()));
                        // }
                        //     continue;
                        // other version: case PatternElementSource.RegionizedDesign:
                        // other version: case PatternElementSource.SymbolElementTile:
                        // {
                            // SLC-2096: Es darf kein Tuch positioniert oder transformiert werden,
                        //     if (iPatternElement.SourcePatternElementData.MetaData.SourceStateKind != StateKind.Knit
                        //         && iPatternElement.SourcePatternElementData.MetaData.SourceStateKind != StateKind.Design
                        //         && iPatternElement.SourcePatternElementData.MetaData.SourceStateKind != StateKind.FormSymbol)
                        //     {
                        //         foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_PatternElementSource"].ToString()));
                        //     }

                            // SLC-2099 Spiegelformen + Formzeichen, verhindern
                        //     if (insertMode is { IsInsertModeShapeSymbols: not true })
                        //     {
                        //         continue;
                        //     }
                        //     const FormFlags formFlagsOnlyForRasterForm = FormFlags.ActionNeedleOn | FormFlags.ActionNeedleOff | FormFlags.ActionCustomerCamOn;
                            // Rejects only when a row of the element carries one of these flags
                            // and the single pattern also has pending forms. With no pending
                            // forms, such an element passes.
                        //     if (patternElement.StateData.Rows.Any(rowData => rowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags)
                        //                                                            .Any(_fb => (_fb & formFlagsOnlyForRasterForm) != FormFlags.None))
                        //         && state.SinglePattern.PendingForms.Count > 0)
                        //     {
                        //         foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_PatternElementWithInvalidFormsymbols"].ToString()));
                        //     }
                        // }
                        //     continue;
                    }
                }
                    continue;
                // Symbol ids are refused unconditionally, whatever their value.
                case DrawingAttributeKind.SymbolId:
                    // 4. SymbolId
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_SymbolId"].ToString()));
                    continue;
                // Row range marks are refused unconditionally, whatever their value. Their message
                // key belongs to the pattern element group, not the overlay group.
                case DrawingAttributeKind.RowRangeMark:
                    // 5. RowRangeMark
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_PatternElement_RowRangeMarks"].ToString()));
                    continue;
                // Row number visuals are likewise refused regardless of value, with their own
                // pattern element message key.
                case DrawingAttributeKind.RowNumberVisual:
                    // 6. RowNumberVisual
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_PatternElement_RowNumberVisual"].ToString()));
                    continue;
                // The form border color, form mark and inside/outside form kinds share the generic
                // "not possible here" message. No value is inspected for them.
                case DrawingAttributeKind.FormBorderColor:
                case DrawingAttributeKind.FormMark:
                case DrawingAttributeKind.InsideOutsideForm:
                    // 7. NeedleDataKind.FormBorderColorKey, NeedleDataKind.IsFormMark, NeedleDataKind.InsideOutsideForm
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                    continue;
                case DrawingAttributeKind.ShapeAttribute:
                {
                    // NeedleDataKind.FormFlags: ActionNeedleOn, ActionNeedleOff & ActionCustomerCamOn: Nicht in Formen!
                    if (valuePair.Value is not IDrawingAttribute.IDrawingAttributeFormNeedleData idaFormNeedle
                        || true /* other version: (idaFormNeedle.FormFlags & FormFlags.ActionNeedleOn) == FormFlags.None
                        && (idaFormNeedle.FormFlags & FormFlags.ActionNeedleOff) == FormFlags.None
                        && (idaFormNeedle.FormFlags & FormFlags.ActionCustomerCamOn) == FormFlags.None */)
                    {
                        continue;
                    }
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                }
                    continue;
                // Global control data is judged only by the runtime type of its value, never by
                // its content.
                case DrawingAttributeKind.GlobalControlData:
                {
                    // 8. globalControlData
                    if (valuePair.Value is IDrawingAttribute.IDrawingAttributeDelete)
                    {
                        // No continue follows this add, so the same pair is still tested against
                        // IDrawingAttributeDefault below.
                        foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_PatternElement_DeleteGlobalControlData"].ToString()));
                    }

                    // A value that implements both IDrawingAttributeDelete and
                    // IDrawingAttributeDefault therefore produces two entries for one attribute,
                    // each with a different message. A value implementing neither interface is
                    // accepted.
                    if (valuePair.Value is not IDrawingAttribute.IDrawingAttributeDefault)
                    {
                        continue;
                    }
                    // The default-value case reuses the control data message that the long list of
                    // machine control kinds further down also uses.
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_ControlData"].ToString()));
                }

                    continue;
                case DrawingAttributeKind.NeedleActions:
                    // 9. NeedleActions
                    if (valuePair.Value is not IDrawingAttribute.IDrawingAttributeNeedleActions iNeedleActions
                        || true /* other version: iNeedleActions.NeedleActionFront != NeedleActionId.NullHinzu
                        && iNeedleActions.NeedleActionRear != NeedleActionId.NullHinzu */)
                    {
                        continue;
                    }
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_WrongNeedleAction"].ToString()));
                    continue;

                // All four warp kinds are refused with one shared warp message, independent of
                // their values.
                case DrawingAttributeKind.WarpRotation:
                case DrawingAttributeKind.WarpYcColor:
                case DrawingAttributeKind.WarpCamElementFront:
                case DrawingAttributeKind.WarpCamElementRear:
                    // 10. Warp-Attribute
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_PatternElement_Warp"].ToString()));
                    continue;

                // Every machine, carriage, take-down, racking, yarn carrier and Sintral control
                // kind in this list is refused outright. They all share the overlay control data
                // message. To let one of these kinds through, it has to be moved out of this
                // group, because no value is inspected here.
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
                case DrawingAttributeKind.RowUid:
                case DrawingAttributeKind.SintralFunction:
                case DrawingAttributeKind.SintralPrint:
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
                case DrawingAttributeKind.YcPreset:
                case DrawingAttributeKind.SintralRowNo:
                case DrawingAttributeKind.CheckAreaYcOffset:
                case DrawingAttributeKind.SystemFunction:
                case DrawingAttributeKind.LockBorderFixation:
                case DrawingAttributeKind.NeedleBedDistance:
                case DrawingAttributeKind.Ycli:
                case DrawingAttributeKind.ColumnCycle:

                    // 11. ControlData (alle anderen)
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_Overlay_ControlData"].ToString()));
                    continue;

                // These special field kinds are refused with the same generic message used for the
                // form kinds above.
                case DrawingAttributeKind.NeedleRangeMarks:
                case DrawingAttributeKind.Jacquard:
                case DrawingAttributeKind.JacquardTableItem:
                case DrawingAttributeKind.NdTransparency:
                    // 12. Spezielle Remis&loesen Felder und ähnliches
                    foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                    continue;
                // The value is looked up again in the whole array with First, which returns the
                // earliest SystemModification pair. A match always exists because the current pair
                // has that kind. When the array holds several SystemModification pairs, every
                // iteration inspects the first one, not its own.
                case DrawingAttributeKind.SystemModification:
                {
                    // 13. Systemmodifikation: “schließen” und “nicht drucken” zusammen:
                    var valuePair1 = 
                        // ReSharper disable once RedundantEnumerableCastCall
                        currentDrawingAttributes.Cast<KeyValuePair<DrawingAttributeKind, object>>()
                            .First(valuePair => valuePair.Key == DrawingAttributeKind.SystemModification);

                    // SLC-548: Systemmodification non_printable and hook_closing
                    // SystemModificationData.Front, SystemMODification.Rear
                    if (valuePair1.Value is not IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData systemModificationNeedleData)
                    {
                        // If the looked-up value isn't system modification needle data, the pair
                        // passes without a message.
                        continue;
                    }

                    if (false /* other version: ((byte)systemModificationNeedleData.Front & (byte)SystemModificationId.NotPrint) == (byte)SystemModificationId.NotPrint
                        && ((byte)systemModificationNeedleData.Front & (byte)SystemModificationId.HookClosing) == (byte)SystemModificationId.HookClosing */)
                    {
                        foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                    }
                    if (false /* other version: ((byte)systemModificationNeedleData.Rear & (byte)SystemModificationId.NotPrint) == (byte)SystemModificationId.NotPrint
                        && ((byte)systemModificationNeedleData.Rear & (byte)SystemModificationId.HookClosing) == (byte)SystemModificationId.HookClosing */)
                    {
                        foundInvalidDrawingAttrs.Add((valuePair.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                    }
                }

                    continue;

                // Any kind not named in a case above passes without a message. This includes kinds
                // added to DrawingAttributeKind later unless a case is added for them.
                default:
                    continue;
            }
        }

        // ToArray hands the caller its own copy of the collected pairs. When nothing was refused,
        // the result is an empty array rather than null.
        return foundInvalidDrawingAttrs.ToArray();
    }
}
