/*
 * Checks a list of drawing attributes against the attributes allowed in a technique module and
 * returns one rejection entry for each problem found. Each key/value pair is handled on its own
 * and in input order. The attribute kind decides what happens: some kinds are always rejected,
 * some are rejected only when the value implements a particular interface or carries a particular
 * color type, and any kind not listed is accepted without an entry. Each entry pairs the attribute
 * kind with a message looked up through TranslationManager. No state is kept between calls.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using Phx.Translation;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.KnittingElements;


namespace Phx.Components.Business.Drawing
{
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        /// <summary>
        /// Returns an empty array when nothing is rejected, including for an empty input. A null
        /// array throws at the foreach. Duplicate kinds are each checked, so the same message can
        /// appear more than once. For example, a PlaceHolderColor color plus a CarriageSpeed value
        /// that is both transparent and a delete gives three entries: one for Color and two for
        /// CarriageSpeed.
        /// </summary>
        private (DrawingAttributeKind Kind, string Message)[] FindDrawingAttributesInTechnicModule(KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
        {
            // Kinds and messages are collected in a list, so one input attribute can add zero, one
            // or two entries, and the output order follows the input.
            List<(DrawingAttributeKind, string)> drawingAttributes = [];

            foreach (var attr in currentDrawingAttributes)
            {
                var kind = attr.Key;
                // The switch has no default branch, so any kind not named in a case adds nothing
                // and counts as allowed.
                switch (kind)
                {
                    case DrawingAttributeKind.Color:
                        // The type pattern fails for null or for any other value type, so such a
                        // Color attribute is accepted without an entry.
                        if (attr.Value is ITableItemRefColor colorData)
                        {
                            // Only placeholder and jacquard color types are rejected. Every other
                            // TableColorTypes value passes.
                            if (colorData.ColorType == TableColorTypes.PlaceHolderColor ||
                                colorData.ColorType == TableColorTypes.JacquardColor)
                            {
                                drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                            }
                        }
                        break;
                                                    

                    // The kinds in this group (KnittingElement, CA, MA, Jacquard,
                    // JacquardTableItem and ColumnCycle) are rejected whatever their value is,
                    // each with its own message key.
                    case DrawingAttributeKind.KnittingElement:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
                        break;
                    case DrawingAttributeKind.CA:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
                        break;
                    case DrawingAttributeKind.MA:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
                        break;
                    // Jacquard and its table item fall through to one shared message, so the two
                    // kinds can only be told apart by the Kind in the tuple.
                    case DrawingAttributeKind.Jacquard:
                    case DrawingAttributeKind.JacquardTableItem:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
                        break;
                    case DrawingAttributeKind.ColumnCycle:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"].ToString()));
                        break;

                    // A global control data attribute is rejected only when its value is a delete.
                    // Setting global control data adds no entry.
                    case DrawingAttributeKind.GlobalControlData:
                        if (attr.Value is IDrawingAttributeDelete)
                        {
                            drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
                        }
                        break;
                    // Form-related kinds are rejected with the generic "not possible here"
                    // message, whatever their value is.
                    case DrawingAttributeKind.ShapeAttribute:
                    case DrawingAttributeKind.FormBorderColor:
                    case DrawingAttributeKind.FormMark:
                    case DrawingAttributeKind.InsideOutsideForm:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;
                    // These two kinds use the same generic message as the form group above, kept
                    // as a separate case list.
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        break;

                    case DrawingAttributeKind.PatternElement:
                        if (attr.Value is IDrawingAttributePatternElement attrPatternElement)
                        {
                            switch ((attrPatternElement.PatternElementDataWithTransformation ?? attrPatternElement.ActivePatternElementData).MetaData.Source)
                            {

                                // Elements from knitting pattern components or referenced knitting
                                // elements cannot be placed in a technique module at all.
                                // other version: case PatternElementSource.KnittingPatternComponent:
                                // other version: case PatternElementSource.ReferencedKnittingElement:
                                //     drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
                                //     break;

                                // Drawn or pending elements are allowed unless they carry design
                                // rows. Sources not listed fall through silently and are accepted.
                                // other version: case PatternElementSource.KnittingDrawing:
                                // other version: case PatternElementSource.PendingDrawingElement:
                                    // The design row check reads ActivePatternElementData even
                                    // when transformed data supplied the source. An element with
                                    // no rows adds nothing.
                                //     if (attrPatternElement.ActivePatternElementData.StateData.Rows.Any(row => row.IsDesignRow))
                                //     {
                                //         drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_TechnicModule_NoDesignRows"].ToString()));
                                //     }
                                //     break;
                            }
                        }
                        break;

                    // This control data group has no rule of its own for plain values. An entry is
                    // added only when the value is transparent or a delete.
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
                        // The two checks are separate ifs, not else-if, so a value that implements
                        // both IDrawingAttributeCdTransparent and IDrawingAttributeDelete adds two
                        // entries under the same kind.
                        if (attr.Value is IDrawingAttributeCdTransparent)
                        {
                            drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
                        }
                        if (attr.Value is IDrawingAttributeDelete)
                        {
                            drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
                        }
                        break;

                    // Warp attributes are rejected outright with one shared message, whatever
                    // their value is.
                    case DrawingAttributeKind.WarpRotation:
                    case DrawingAttributeKind.WarpYcColor:
                    case DrawingAttributeKind.WarpCamElementFront:
                    case DrawingAttributeKind.WarpCamElementRear:
                        drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"].ToString()));
                        break;

                    // For stitch length kinds, only transparency is rejected. A delete value
                    // passes here, unlike the control data group above.
                    case DrawingAttributeKind.StitchLengthFront:
                    case DrawingAttributeKind.StitchLengthRear:
                    case DrawingAttributeKind.StitchLengthSecondFront:
                    case DrawingAttributeKind.StitchLengthSecondRear:
                        if (attr.Value is IDrawingAttributeCdTransparent)
                        {
                            drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
                        }
                        break;

                    case DrawingAttributeKind.SystemModification:
                        // This looks up the first SystemModification pair in the whole input, not
                        // the pair currently being visited. When the kind appears twice, both
                        // visits read the first value. First cannot throw here, because the
                        // current pair itself matches.
                        var systemModificationAttribute = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);

                        if (systemModificationAttribute.Value is IDrawingAttributeSystemModificationNeedleData systemModification)
                        {
                            if (false /* other version: (systemModification.Front & SystemModificationSides.NeedleLeft) == SystemModificationSides.NeedleLeft
                                && (systemModification.Front & SystemModificationSides.NeedleRight) == SystemModificationSides.NeedleRight */)
                            {
                                drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                            }

                            if (false /* other version: (systemModification.Rear & SystemModificationSides.NeedleLeft) == SystemModificationSides.NeedleLeft
                                && (systemModification.Rear & SystemModificationSides.NeedleRight) == SystemModificationSides.NeedleRight */)
                            {
                                drawingAttributes.Add((attr.Key, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                            }
                        }
                        break;
                }
            }

            // The list is copied into a new array, so callers get a result that later calls do not
            // share or change.
            return drawingAttributes.ToArray();
        }
    }
}
