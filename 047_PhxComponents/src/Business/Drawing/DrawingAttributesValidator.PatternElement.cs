/*
 * Checks each drawing attribute being applied to a pattern element against that element's state
 * and returns one (kind, message) entry per rejection, with the message read from the translation
 * table. Most kinds are decided by two properties of the target element: whether it is McJacquard,
 * which rejects most kinds outright, and whether its source is RasterForm. Kinds refused on a
 * raster form are not reported one by one; they are gathered and merged into a single entry placed
 * first. Kinds with no matching case are accepted, and an empty attribute array gives an empty
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Drawing
{
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        /// <summary>
        /// Walks the attributes in input order, so the entries that are not raster-form entries
        /// keep that order in the result. An attribute kind may produce zero, one or, for
        /// RackingRearValue and SystemModification, two entries.
        /// </summary>
        private (DrawingAttributeKind kind, string message)[] FindDrawingAttributesInPatternElement(
            [NotNull] IPatternElementStateData state,
            KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
        {
            // Result list; each entry pairs the rejected kind with the text shown to the user.
            var attributes = new List<(DrawingAttributeKind kind, string message)>();

            // Kinds rejected only because the target is a raster form. They are held back here and
            // merged into one entry after the loop.
            var rasterFormAttributes = new List<DrawingAttributeKind>();
            foreach (var attribute in currentDrawingAttributes)
            {
                var kind = attribute.Key;

                // Jacquard-bezogene Sachen auswerten
                // Auf Musterelemente beschränkt, nicht Input oder Output

                switch (kind)
                {
                    // Colour rules are checked in order: a McJacquard element refuses the colour,
                    // a raster form defers it to the merged entry, and otherwise only the colour
                    // type matters.
                    case DrawingAttributeKind.Color:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        // A value that is not a table colour reference is accepted without further
                        // checks.
                        var attrColor = attribute.Value as ITableItemRefColor;
                        if (attrColor == null)
                            continue;
                        
                        // Definition, placeholder and Jacquard colours are refused on a pattern
                        // element. Any other colour type falls through to the continue below and
                        // is accepted.
                        if (attrColor.ColorType == TableColorTypes.DefinitionColor
                            || attrColor.ColorType == TableColorTypes.PlaceHolderColor
                            || attrColor.ColorType == TableColorTypes.JacquardColor)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                        }

                        continue;
                    // The McJacquard and raster-form checks run before the type test, so they
                    // apply even when the value is not a knitting element attribute.
                    case DrawingAttributeKind.KnittingElement:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        // A value of another type is accepted silently.
                        if (!(attribute.Value is IDrawingAttributeKnittingElement knittingAttr)) 
                            continue;
                        
                        // The active regionized design module may be null. The condition below
                        // guards against that before reading its rows.
                        var designModuleData = knittingAttr.ModuleRegionHost.GetActiveRegionizedDesignModule();
                        // Because && binds tighter than ||, the element is accepted in either of
                        // two cases. The first is an active design module of type
                        // DesignTechnicModule that has at least one design row. The second is a
                        // host module of type JacquardSymbol while the inter-process data reports
                        // McJacquard mode. The IsMcJacquard test is always true here, because
                        // McJacquard targets already left this case above.
                        if (!state.PatternElement.IsMcJacquard 
                            && ((designModuleData != null 
                            && designModuleData.StateData.DesignRows.Any() 
                            && designModuleData.ModuleType == ModuleTypes.DesignTechnicModule /* other version: Design */) 
                            || knittingAttr.ModuleRegionHost.Module.ModuleType == ModuleTypes.JacquardSymbol /* other version: McDesign */
                            && DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUseMcJacquardMode()))
                        {
                            continue;
                        }
                        
                        // Reached for a knitting element with no qualifying design module, for
                        // example an active module with no design rows.
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_KnittingElement"].ToString()));
                        continue;

                    // The type test runs first, so a value of another type is accepted even on
                    // McJacquard or raster-form targets.
                    case DrawingAttributeKind.PatternElement:
                        if (!(attribute.Value is IDrawingAttributePatternElement patternElement))
                            continue;

                        // A McJacquard target accepts only a McJacquard source element. Either
                        // way, the McJacquard branch ends the evaluation for this attribute.
                        if (state.PatternElement.IsMcJacquard)
                        {
                            if (!patternElement.SourcePatternElementData.IsMcJacquard)
                            {
                                attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_PatternElement"].ToString()));
                            }
                            continue;
                        }

                        // A raster-form target is reported with its own immediate entry here
                        // rather than through the merged raster-form list.
                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            // Compatibility is decided by the source element's MetaData.Source
                            // being RasterForm. The second operand of the || starts with a
                            // constant false, so SourceIsRasterCompatible does not affect the
                            // result.
                            var compatibleSources = patternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.RasterForm
                                || (false /* other version: (patternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.AuxiliaryFormView
                                    || patternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.Imported) */ &&
                                    SourceIsRasterCompatible(patternElement.SourcePatternElementData.StateData.DefaultNeedleData));


                            if (compatibleSources)
                            {
                                continue;
                            }

                            // Local function: true when both default colour index keys equal
                            // Key16.Empty.Key and both default needle actions are Float.
                            bool SourceIsRasterCompatible(IDefaultNeedleData DefaultNeedleData) => DefaultNeedleData.DefaultColorIndexFrontValue.Key == Key16.Empty.Key && DefaultNeedleData.DefaultColorIndexRearValue.Key == Key16.Empty.Key && DefaultNeedleData.DefaultNeedleActionFrontValue == NeedleActionId.Float && DefaultNeedleData.DefaultNeedleActionRearValue == NeedleActionId.Float;
                            // The same message key that heads the merged raster-form entry, but
                            // used here as a stand-alone entry for this attribute.
                            var text = Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_RasterForm_Invalid"].ToString();
                            attributes.Add((attribute.Key, text));

                            continue;
                        }

                        // Uses the transformed data when present and otherwise the active data.
                        // Every source value reaches the default branch, so the attribute is
                        // accepted.
                        switch ((patternElement.PatternElementDataWithTransformation ?? patternElement.ActivePatternElementData).MetaData.Source)
                        {
                            // other version: case PatternElementSource.NewPatternElement:
                            // other version: case PatternElementSource.KnittingElement:
                            //     attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_KnittingElement"].ToString()));
                            //     continue;
                            // other version: case PatternElementSource.AuxiliaryFormView:
                            // other version: case PatternElementSource.Imported:
                                // Sources that stem from a lock form group or a knitting element
                                // group are allowed. Any other auxiliary or imported source is
                                // rejected.
                            //     if (patternElement.SourcePatternElementData.MetaData.SourceStateKind == StateKind.LockFormGroup 
                            //         || patternElement.SourcePatternElementData.MetaData.SourceStateKind == StateKind.KnittingElementGroup)
                            //         continue;
                            //     attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_PatternElementSource"].ToString()));
                            //     continue;
                            // All other sources are accepted.
                            default:
                                continue;
                        }

                    // A border colour is accepted only if its table is presented by this very
                    // pattern element, so border colours from other elements are refused.
                    case DrawingAttributeKind.FormBorderColor:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        var borderColor = attribute.Value as ITableItemRefFormBorderColor;
                        if (borderColor == null)
                            continue;

                        // A null Table, or a presenter that is not pattern element data, leaves
                        // bcOwner null and leads to the rejection below.
                        var bcOwner = borderColor.Table?.Presenter as IPatternElementData;
                        if (bcOwner != null && bcOwner.Id == state.PatternElement.Id)
                            continue;
                        
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_FormBorderColor"].ToString()));

                        continue;

                    // Same ownership rule as FormBorderColor, applied to form mark references.
                    case DrawingAttributeKind.FormMark:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        var formMark = attribute.Value as ITableItemRefFormMarks;
                        if (formMark == null)
                            continue;

                        // Owner match is by Id, so another data object with the same Id as the
                        // target also passes.
                        var fmOwner = formMark.Table?.Presenter as IPatternElementData;
                        if (fmOwner != null && fmOwner.Id == state.PatternElement.Id)
                            continue;
                        
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_FormMark"].ToString()));

                        continue;
                    
                    // Both kinds are always refused on a pattern element. Only the wording
                    // differs: the McJacquard text or the generic not-possible-here text.
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add(
                                (attribute.Key,
                                    Phx.Translation.TranslationManager.Translation
                                        ["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        continue;

                    // The order is reversed compared with the other cases: the raster-form test
                    // comes first. A McJacquard element accepts a symbol id, and all other
                    // elements refuse it.
                    case DrawingAttributeKind.SymbolId:
                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        if (state.PatternElement.IsMcJacquard)
                        {
                            continue;
                        }
                        
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_SymbolId"].ToString()));
                        continue;

                    // Row range marks are refused on every pattern element. A raster form only
                    // routes the refusal into the merged entry.
                    case DrawingAttributeKind.RowRangeMark:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_RowRangeMarks"].ToString()));
                        continue;

                    // Same three-way rule as RowRangeMark, with its own message key.
                    case DrawingAttributeKind.RowNumberVisual:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_RowNumberVisual"].ToString()));
                        continue;

                    // Refused unconditionally, with no McJacquard or raster-form distinction.
                    case DrawingAttributeKind.ColumnCycle:
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_ColumnCycle"].ToString()));
                        continue;

                    // Only a delete value is refused. Any other global control data value is
                    // accepted.
                    case DrawingAttributeKind.GlobalControlData:
                        if (!(attribute.Value is IDrawingAttributeDelete))
                            continue;
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_DeleteGlobalControlData"].ToString()));
                        continue;

                    // All four warp kinds share one rule: McJacquard text, merged raster-form
                    // entry, or the warp-specific message.
                    case DrawingAttributeKind.WarpRotation:
                    case DrawingAttributeKind.WarpYcColor:
                    case DrawingAttributeKind.WarpCamElementFront:
                    case DrawingAttributeKind.WarpCamElementRear:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }
                        attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_PatternElement_Warp"].ToString()));
                        continue;

                    // On a raster form, shape attributes are accepted outright instead of being
                    // added to the merged list.
                    case DrawingAttributeKind.ShapeAttribute:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            continue;
                        }

                        // Looks up the first ShapeAttribute entry in the array, so if several are
                        // present each one is judged by the value of the first.
                        var shapeAttr = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.ShapeAttribute);
                        var atrFormNeedleData = shapeAttr.Value as IDrawingAttributeFormNeedleData;

                        if (atrFormNeedleData == null)
                            continue;

                        // Without the BasicGore flag there is nothing to check, and the attribute
                        // passes.
                        if (((atrFormNeedleData.FormFlags) & FormFlags.BasicGore /* other version: Spickel */) == 0)
                            continue;

                        // Masks out BasicGore. A zero result means BasicGore is the only flag set.
                        // For example, flags = BasicGore gives zero and enters this block, while
                        // BasicGore plus any other flag skips it and is rejected below.
                        if ((atrFormNeedleData.FormFlags & ~(FormFlags.BasicGore /* other version: Spickel | FormFlags.Raute */)) == 0)
                        {
                            // The predicate matches no attribute, so Any is false and the
                            // BasicGore-only case is always accepted here.
                            if (!currentDrawingAttributes.Any(attr => false /* other version:
                                (attr.Key == DrawingAttributeKind.Rapportlänge) ||
                                (attr.Key == DrawingAttributeKind.Rappportbreite) */))
                                continue;
                        }

                        // Unlike the other messages, this text is a fixed literal and not a
                        // translation key.
                        attributes.Add((attribute.Key, "Ungültige Attribut-Kombination mit Spickel"));

                        continue;
                    // Machine and control kinds share one rule: refused on McJacquard, routed to
                    // the merged entry on a raster form, and accepted everywhere else.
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
                    case DrawingAttributeKind.Ylc:
                    case DrawingAttributeKind.Ypi:
                    case DrawingAttributeKind.NeedleActions:
                    case DrawingAttributeKind.YcPreset:
                    case DrawingAttributeKind.NeedleRangeMarks:
                    case DrawingAttributeKind.SintralRowNo:
                    case DrawingAttributeKind.Jacquard:
                    case DrawingAttributeKind.CheckAreaYcOffset:
                    case DrawingAttributeKind.JacquardTableItem:
                    case DrawingAttributeKind.SystemFunction:
                    case DrawingAttributeKind.GlobalDelete:
                    case DrawingAttributeKind.LockBorderFixation:
                    case DrawingAttributeKind.NdTransparency:
                    case DrawingAttributeKind.NeedleBedDistance:
                    case DrawingAttributeKind.Ycli:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }

                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        continue;
                    // Inside/outside form is refused only on McJacquard elements. Raster forms
                    // accept it.
                    case DrawingAttributeKind.InsideOutsideForm:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }
                        continue;

                    // The first branch has no continue, so the relative-racking check below still
                    // runs. A McJacquard target with a relative value therefore gets two entries,
                    // and a raster-form target gets one merged and one direct entry.
                    case DrawingAttributeKind.RackingRearValue:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                        }
                        else if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                        }

                        // A value of another type ends the check, and any entry added just above
                        // is kept.
                        var crRacking = attribute.Value as IControlDataRackingRearValue;
                        if (crRacking == null)
                            continue;

                        // Relative racking is refused on every pattern element, whatever its
                        // source.
                        if (crRacking.RackingRelationInstruction == RackingRelation.Relative)
                        {
                            attributes.Add((attribute.Key,  Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
                        }

                        continue;
                    // Front and rear needle settings are each checked for a forbidden bit
                    // combination.
                    case DrawingAttributeKind.SystemModification:
                        if (state.PatternElement.IsMcJacquard)
                        {
                            attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_McJacquard_Invalid"].ToString()));
                            continue;
                        }
                        
                        if (state.PatternElement.MetaData.Source == PatternElementSource.RasterForm)
                        {
                            rasterFormAttributes.Add(attribute.Key);
                            continue;
                        }

                        {
                            // Re-reads the first SystemModification entry in the array, in the
                            // same way as the ShapeAttribute case.
                            var systemModSystem =
                                currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);

                            // A value of another type adds no entry.
                            if (systemModSystem.Value is IDrawingAttributeSystemModificationNeedleData systemModNeedleRange)
                            {
                                // System Modification: 01 and System Change: 02 => not allowed
                                if (((byte) systemModNeedleRange.Front & 0x01) == 0x01 &&
                                    ((byte) systemModNeedleRange.Front & 0x02) == 0x02)
                                {
                                    attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                                }

                                // Checked independently of the front, so both sides can each add
                                // an entry. For example, Front = 0x03 and Rear = 0x03 give two
                                // identical messages, while 0x01 or 0x02 alone on a side passes.
                                if (((byte)systemModNeedleRange.Rear & 0x01) == 0x01 &&
                                    ((byte)systemModNeedleRange.Rear & 0x02) == 0x02)
                                {
                                    attributes.Add((attribute.Key, Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                                }
                            }
                        }
                        // break leaves only the switch; the foreach continues with the next
                        // attribute exactly as continue would.
                        break;
                }
            }
            
            // raster form attributes accumulate

            if (rasterFormAttributes.Any())
            {
                // Builds one message: the raster-form heading followed by one "\n - text" line per
                // collected kind, each text taken from GetText.
                var sb = new System.Text.StringBuilder();
                sb.Append(Phx.Translation.TranslationManager.Translation["DrawingAttributeValidator_RasterForm_Invalid"].ToString());

                // For example, Color and RowRangeMark collected in that order give the heading,
                // then a line for Color, then a line for RowRangeMark.
                foreach (var attribute in rasterFormAttributes)
                {
                    var attrText = GetText(attribute);
                    sb.AppendFormat("\n - {0}", attrText);
                }

                // The merged entry is keyed by the first collected kind and inserted at index 0,
                // so it comes before every other rejection.
                attributes.Insert(0, (rasterFormAttributes.First(), sb.ToString()));
            }

            // Returns a new array. An empty array means every attribute was accepted.
            return attributes.ToArray();
        }
    }
}
