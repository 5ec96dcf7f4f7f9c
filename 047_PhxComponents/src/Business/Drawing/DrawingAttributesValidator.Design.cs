using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business.Drawing
{
    /// <summary>
    /// Represents a class for validating drawing attributes within the application.
    /// </summary>
    /// <remarks>
    /// The DrawingAttributesValidator class ensures that drawing attributes used in design actions such as
    /// modification, insertion, and deletion meet the necessary criteria and are allowed in the given context.
    /// It interacts with different data models and implements various validation rules to identify and prevent
    /// invalid operations. The class primarily focuses on maintaining consistency and preventing logical errors
    /// with drawing attributes during design operations.
    /// </remarks>
    internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
    {
        // The "no layer" of another version (KwLayer.NotSet): the per-file "no layer" mark.
        private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Validates the state of the current design to ensure compliance with the required rules.
        /// This is primarily used at to prevent the draw of invalid design elements and attributes.
        /// This shall not be extended for drawing attributes used in forms, jacquards or cam parts.
        /// </summary>
        /// <param name="designState">The current design state data to validate.</param>
        /// <param name="currentDrawingAttributes">The dictionary of current drawing attributes.</param>
        /// <param name="insertMode">The mode for inserting drawing attributes, which can influence the validation logic.</param>
        /// <returns>An array of tuples where each tuple contains a drawing attribute kind and its associated wrong state message.</returns>
        private (DrawingAttributeKind, string)[] FindDrawingAttributesInDesign(
            IDesignStateData designState,
            KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes,
            IDrawingAttribute.IDrawingAttributeInsertMode insertMode)
        {
            // Initialize the list to store the result
            var result = new List<(DrawingAttributeKind, string)>();

            // Iterate over the selected drawing attributes and check them
            foreach (var drawingAttribute in currentDrawingAttributes)
            {
                // Get the drawing attribute kind
                DrawingAttributeKind kind = drawingAttribute.Key;

                // Check the type of drawing attribute
                switch (kind)
                {
                    case DrawingAttributeKind.Color:
                    {
                        // Check if the drawing attribute is a color attribute
                        if (drawingAttribute.Value is ITableItemRefColor itemRefColor && 
                            itemRefColor.ColorType is TableColorTypes.DefinitionColor or
                            TableColorTypes.PlaceHolderColor or TableColorTypes.JacquardColor)
                        {
                            result.Add(new(kind,
                                TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
                            continue;
                        }
                        continue;
                    }
                    case DrawingAttributeKind.KnittingElement:
                    {
                        // Check if the drawing attribute is a knitting element attribute
                        if (drawingAttribute.Value is IDrawingAttributeKnittingElement attributeKnittingElement)
                        {
                            // Check if the drawing attribute is applicable to the active module
                            var activeModuleRegion =
                                attributeKnittingElement.ModuleRegionHost.GetActiveRegionizedDesignModule();
                            var moduleType = activeModuleRegion.ModuleType;
                            // Knitting elements are refused unless the active region is a Jacquard
                            // module that already has design rows. The only other way through is
                            // the McJacquard case below.
                            if (!(activeModuleRegion.StateData.DesignRows.Any() && moduleType ==
                                    ModuleTypes.JacquardElement))
                            {
                                // The second way through needs all three conditions together: the
                                // host module is McJacquard, the McJacquard mode is switched on in
                                // the inter-process data, and the single pattern uses Jacquard
                                // technology. If any one is false, the message is added.
                                if (!(attributeKnittingElement.ModuleRegionHost.Module.ModuleType == ModuleTypes.JacquardSymbol /* other version: McJacquard */ &&
                                      DependencyInjectionFactory.GetInstance<IInterProcessData>().GetUseMcJacquardMode() &&
                                      false /* other version: designState.SinglePattern.KnittingTechnology == KnittingTechnology.Jacquard */))
                                {
                                    result.Add(new(kind,
                                        TranslationManager.Translation["DrawingAttributeValidator_Design_KnittingElement"].ToString()));
                                }
                            }

                            // Check if the drawing attribute is applicable to the active design filter
                            if (designState.DesignFilterState != null)
                            {
                                // Masking off the fold and collapse flags keeps them from stopping
                                // the L0/L1 cases from matching. A value that fits none of the cases falls through to
                                // the final continue with no message.
                                switch (designState.DesignFilterState.DesignFilterStateKind &
                                        ~DesignFilterStateKind.IsFoldedAndCollapsedFlag) // other version: & DesignFilterStateKind.NotSet
                                {
                                    case DesignFilterStateKind.RowL0: // other version: L0, L0InL1 (the arm checks an L0 filter)
                                    case DesignFilterStateKind.ColumnL0:
                                        if (activeModuleRegion.Key.ModuleRegionKind != ModuleRegionKind.RegionKwL0Left /* other version: L0Plain */ &&
                                            activeModuleRegion.Key.ModuleRegionKind != ModuleRegionKind.RegionKwL0Right /* other version: L0Variant */)
                                        {
                                            result.Add(new(kind,
                                                TranslationManager.Translation[
                                                    "DrawingAttributeValidator_Design_CannotDrawL1VariantInL0DesignFilterState"].ToString()));
                                        }

                                        // This continue moves on to the next drawing attribute, so
                                        // the KW layer mode check in the else branch is never
                                        // reached while a design filter state is set.
                                        continue;

                                    case DesignFilterStateKind.RowL1: // other version: L1, L1InL0 (the arm checks an L1 filter)
                                    case DesignFilterStateKind.ColumnL1:
                                        if (activeModuleRegion.Key.ModuleRegionKind != ModuleRegionKind.RegionKwL1Left /* other version: L1Plain */ &&
                                            activeModuleRegion.Key.ModuleRegionKind != ModuleRegionKind.RegionKwL1Right /* other version: L1Variant */)
                                        {
                                            result.Add(new(kind,
                                                TranslationManager.Translation[
                                                    "DrawingAttributeValidator_Design_CannotDrawL0VariantInL1DesignFilterState"].ToString()));
                                        }

                                        continue;
                                }
                            }
                            else
                            {
                                // No messge for general L0 and L1 state, but check the ussage of the KW mode switch
                                var currentKwLayerMode = NoLayer;
                                // The null-conditional covers a missing global status service.
                                // Without an active drawing area the mode stays NotSet and no
                                // layer message is added.
                                var visualWindow = DependencyInjectionFactory.GetInstance<IGlobalStatus>()
                                    ?.CurrentActiveDrawingNdAreaViewModel;
                                if (visualWindow != null)
                                {
                                    currentKwLayerMode = visualWindow.KwLayerMode;
                                }

                                // The KW mode switch applies only when no design filter state is
                                // set. It rejects a region from the opposite layer, while NotSet
                                // accepts every region.
                                if (currentKwLayerMode == KwLayer.L0) // User wants to draw on knitting layer L0 
                                {
                                    if (activeModuleRegion.Key.ModuleRegionKind is ModuleRegionKind.RegionKwL1Left or ModuleRegionKind.RegionKwL1Right /* other version: L1Plain, L1Variant */)
                                    {
                                        result.Add(new(kind,
                                            TranslationManager.Translation[
                                                "DrawingAttributeValidator_Design_CannotDrawL1VariantWithKwModeOptionL0"].ToString()));
                                    }
                                }
                                else if (currentKwLayerMode == KwLayer.L1) // User wants to draw on knitting layer L1
                                {
                                    if (activeModuleRegion.Key.ModuleRegionKind is ModuleRegionKind.RegionKwL0Left or ModuleRegionKind.RegionKwL0Right /* other version: L0Plain, L0Variant */)
                                    {
                                        result.Add(new(kind,
                                            TranslationManager.Translation[
                                                "DrawingAttributeValidator_Design_CannotDrawL0VariantWithKwModeOptionL1"].ToString()));
                                    }
                                }
                            }
                        }

                        continue;
                    }
                    case DrawingAttributeKind.PatternElement:
                    {
                        // Check if the drawing attribute is applicable to the active designer
                        if (drawingAttribute.Value is IDrawingAttributePatternElement attributePatternElement)
                        {
                            // Check if the pattern element is existing data
                            var patternElementData = attributePatternElement.PatternElementDataWithTransformation ?? 
                                                     attributePatternElement.ActivePatternElementData;
                            // Transformed data is preferred over the active pattern element data.
                            // Either one must be non-null, because MetaData is read without a null
                            // check.
                            switch (patternElementData.MetaData.Source)
                            {
                                // Unknown source should never happen and model shapes are not allowed
                                // other version: case PatternElementSource.Unknown:
                                // Unknown sources and shapes from a knitting model are always
                                // rejected, so the checks on state, form and technology below are
                                // skipped for them.
                                // other version: case PatternElementSource.FromKnittingModel:
                                //     result.Add(new(kind,
                                //         TranslationManager.Translation["DrawingAttributeValidator_Design_PatternElement"].ToString()));
                                //     break;
                                // Motifs of Designer like single symbols
                                // other version: case PatternElementSource.FromMotifsOfDesigner or PatternElementSource.PatternShape or PatternElementSource.TransformationCopy:
                                // {
                                //     // Check if the drawing attribute is applicable to the source state
                                //     if (patternElementData.MetaData.SourceStateKind != StateKind.InDesign && patternElementData.MetaData.SourceStateKind != StateKind.PatternProject)
                                //     {
                                //         result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_PatternElementSource"].ToString()));
                                //     }
                                //     // Check if the drawing attribute is applicable to the mode and rows used by the pattern element
                                //     else if (insertMode == null || insertMode.IsInsertModeShapeSymbols)
                                //     {
                                //         var shapeNonTransformedFormAttributes = false;
                                //         var shapeAttributesTransformed = false;
                                //         var outsideShapeNeedleActions = false;
                                //         // The flags are ORed across all rows, so one row that
                                //         // matches is enough to set a flag for the whole pattern
                                //         // element.
                                //         foreach (var row in patternElementData.StateData.Rows)
                                //         {
                                //             // Validate form attributes of shape
                                //             shapeNonTransformedFormAttributes |= row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).Occurrences.Count > 1;
                                //             shapeNonTransformedFormAttributes |= row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).Occurrences.Count > 1;
                                //             shapeNonTransformedFormAttributes |= row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).Occurrences.Count > 1;
                                //             // The Off needle action on either bed, or invisible
                                //             // transparency, marks needles outside the shape.
                                //             outsideShapeNeedleActions |= row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).Occurrences.Contains(NeedleActionId.Off);
                                //             outsideShapeNeedleActions |= row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).Occurrences.Contains(NeedleActionId.Off);
                                //             outsideShapeNeedleActions |= row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).Occurrences.Contains(NeedleTransparency.Invisible);
                                            
                                //             // Search for form module if there are multiple occs
                                //             if (row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences.Count > 1)
                                //             {
                                //                 foreach (var moduleKey in row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences)
                                //                 {
                                //                     // Key 0 is skipped. Any other form module key whose
                                //                     // module is not a MotifForms module counts as a
                                //                     // transformed shape attribute.
                                //                     if (moduleKey.Key != 0 && designState.PatternProject.ModuleCollection.GetModuleType(moduleKey) != ModuleTypes.MotifForms)
                                //                     {
                                //                         shapeAttributesTransformed = true;
                                //                     }
                                //                 }
                                //             }
                                //         }

                                //         // The form and outside-shape flags only produce messages
                                //         // while a pending form exists. Without one they are
                                //         // gathered but have no effect.
                                //         if (designState.SinglePattern.PendingForms.Count > 0)
                                //         {
                                //             // Pending form is existent and we cannot change transformation attributes of form and outside shape
                                //             if (shapeNonTransformedFormAttributes | shapeAttributesTransformed)
                                //             {
                                //                 result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                                //             }

                                //             if (outsideShapeNeedleActions)
                                //             {
                                //                 result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_PatternElementWithOutsideShape"].ToString()));
                                //             }
                                //         }
                                //     }
                                    
                                //     // Check if the kntting technology is valid for the pattern element
                                //     if (designState.SinglePattern.KnittingTechnology == KnittingTechnology.Intarsia)
                                //     {
                                //         var withMcJacquardModule = false;
                                //         // Host keys come from the KeKey occurrences of every row
                                //         // with the flag bits removed, leave out key 0, and are
                                //         // de-duplicated. For example, occurrences 5, flagged 5 and
                                //         // 0 reduce to a set holding only 5.
                                //         var hostKeysOfShape = patternElementData.StateData.Rows.SelectMany(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Select(o => o.UnFlaggedKey))
                                //             .Where(hkey => hkey.Key != 0).ToHashSet();
                                //         foreach (var hostKeyOfShape in hostKeysOfShape)
                                //         {
                                //             // Each host key must resolve to a module region host
                                //             // in the project's module collection, because Module
                                //             // is read without a null check.
                                //             var moduleTypeOfShape = designState.PatternProject.ModuleCollection.GetModuleRegionHost(hostKeyOfShape).Module.ModuleType;
                                //             if (moduleTypeOfShape == ModuleTypes.McJacquard)
                                //             {
                                //                 withMcJacquardModule = true;
                                //             }
                                //         }

                                //         if (withMcJacquardModule)
                                //         {
                                //             result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_PatternElementWithMcJacquard"].ToString()));
                                //         }
                                //     }
                                    
                                //     // Check if a jacquard set module is within a pattern element
                                //     if (designState.PatternProject.ProjectKind == PatternProject.PatternProjectKind.SetPatternProject)
                                //     {
                                //         // This check looks at the pattern element's own project,
                                //         // not the design's project, for McJacquard modules.
                                //         if (patternElementData.PatternProject.ModuleCollection.ModuleRegionHosts.Any(host => host.Module.ModuleType == ModuleTypes.McJacquard))
                                //         {
                                //             result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_PatternElementWithJacquardSymbolModule"].ToString()));
                                //         }
                                //     }

                                //     break;
                                // }
                            }
                            
                            // Entry drawing attribute is valid for the active designer, but we must also check if the pattern element is being drawn with the active design filter state
                            KwLayer currentKwLayerMode = NoLayer;
                            // A design filter state takes priority over the KW mode switch. Filter
                            // values that match no case leave the mode at NotSet, and the layer
                            // check is then skipped.
                            if (designState.DesignFilterState != null)
                            {
                                // KwMode can be ignored if it is set together with L0/L1 filter state
                                switch ((designState.DesignFilterState.DesignFilterStateKind & ~DesignFilterStateKind.IsFoldedAndCollapsedFlag)) // other version: & DesignFilterStateKind.NotSet
                                {
                                    case DesignFilterStateKind.RowL0: // other version: L0, L0InL1
                                    case DesignFilterStateKind.ColumnL0:
                                        currentKwLayerMode = KwLayer.L0;
                                        break;
                                    case DesignFilterStateKind.RowL1: // other version: L1, L1InL0
                                    case DesignFilterStateKind.ColumnL1:
                                        currentKwLayerMode = KwLayer.L1;
                                        break;
                                }
                            }
                            else
                            {
                                var visualWindow = DependencyInjectionFactory.GetInstance<IGlobalStatus>()?.CurrentActiveDrawingNdAreaViewModel;
                                if (visualWindow != null)
                                {
                                    currentKwLayerMode = visualWindow.KwLayerMode;
                                }
                            }

                            // Check if the pattern element is valid for the in the current design filter state
                            if (currentKwLayerMode == NoLayer)
                            {
                                // With no layer mode there is nothing to compare, so this
                                // attribute is left without a layer message.
                                continue;
                            }
                            var layersOfShape = patternElementData.StateData.Rows.Select(rowData => rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)).ToArray();
                            if (currentKwLayerMode == KwLayer.L0)
                            {
                                // The element is rejected only when no row allows the layer. A row
                                // with a null or NotSet layer is valid for both L0 and L1, so a
                                // single such row lets the element pass. An element with no rows
                                // always fails this check.
                                if (!layersOfShape.Any(layer => layer.KnittingLayer is null or NoLayer or KwLayer.L0))
                                {
                                    result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_CannotDrawPatternElementInL0DesignFilterState"].ToString()));
                                }
                            }
                            else if (currentKwLayerMode == KwLayer.L1)
                            {
                                if (!layersOfShape.Any(layer => layer.KnittingLayer is null or NoLayer or KwLayer.L1))
                                {
                                    result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_CannotDrawPatternElementInL1DesignFilterState"].ToString()));
                                }
                            }
                        }
                        continue;
                    }
                    case DrawingAttributeKind.SymbolId:
                    case DrawingAttributeKind.NeedleRangeMarks:
                    case DrawingAttributeKind.RowNumberVisual:
                    case DrawingAttributeKind.NdTransparency:
                    {
                        // The translation key is built from the enum name. Renaming any of these
                        // four enum members also changes its key, for example SymbolId becomes
                        // DrawingAttributeValidator_Design_SymbolId.
                        result.Add(new(kind, TranslationManager.Translation[$"DrawingAttributeValidator_Design_{kind}"].ToString()));
                        continue;
                    }
                    case DrawingAttributeKind.RowRangeMark:
                    {
                        result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_RowRangeMarks"].ToString()));
                        continue;
                    }
                    case DrawingAttributeKind.GlobalControlData:
                    {
                        // Global control data is refused only when it is a delete attribute. Any
                        // other value passes without a message.
                        if (drawingAttribute.Value is IDrawingAttributeDelete)
                        {
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_DeleteGlobalControlData"].ToString()));
                        }

                        continue;
                    }
                    
                    case DrawingAttributeKind.NeedleActions:
                    {
                        if (drawingAttribute.Value is IDrawingAttributeNeedleActions needleActions)
                        {
                            // DontCare and Off are checked separately, so one needle action
                            // attribute can produce both messages.
                            if (needleActions.NeedleActionFront == NeedleActionId.DontCare || 
                                needleActions.NeedleActionRear == NeedleActionId.DontCare)
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_NeedleActionDontCare"].ToString()));
                            }
                            
                            if (needleActions.NeedleActionFront == NeedleActionId.OutsideForm /* other version: Off */ || 
                                needleActions.NeedleActionRear == NeedleActionId.OutsideForm)
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_NeedleActionOutside"].ToString()));
                            }
                        }

                        continue;
                    }
                    
                    case DrawingAttributeKind.FormBorderColor:
                    {
                        // Check if the drawing attribute is applicable to the current design
                        if (designState.SinglePattern.PendingForms.Count > 0)
                        {
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                        }
                        
                        if (drawingAttribute.Value is ITableItemRefFormBorderColor itemRefFormBorderColor)
                        {
                            // The form border colour is accepted only when its table's presenter
                            // is this design's single pattern. A null table makes the left side
                            // null, so the colour is rejected. The pending-form message above may
                            // already have been added, and the continue does not remove it.
                            if (itemRefFormBorderColor.Table?.Presenter as ISinglePatternData == designState.SinglePattern)
                            {
                                continue;
                            }
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormBorderColor"].ToString()));
                        }

                        continue;
                    }
                    case DrawingAttributeKind.FormMark:
                    {
                        // Check if the drawing attribute is applicable to the current design
                        if (designState.SinglePattern.PendingForms.Count > 0)
                        {
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                        }
                        
                        if (drawingAttribute.Value is ITableItemRefFormMarks itemRefFormMarks)
                        {
                            // The same ownership rule applies to form marks: a mark from another
                            // pattern's table, or with no table, is rejected.
                            if (itemRefFormMarks.Table?.Presenter as ISinglePatternData == designState.SinglePattern)
                            {
                                continue;
                            }
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormMark"].ToString()));
                        }

                        continue;
                    }
                    case DrawingAttributeKind.InsideOutsideForm:
                    {
                        // Check if the drawing attribute is applicable to the current design
                        if (designState.SinglePattern.PendingForms.Count > 0)
                        {
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                        }
                        
                        continue;
                    }
                    case DrawingAttributeKind.ShapeAttribute:
                    {
                        if (designState.SinglePattern.PendingForms.Count > 0)
                        {
                            // Do not allow to draw forms during an form action
                            // Unless we apply a shape attribute to an existing form
                            var shapeAttrData = currentDrawingAttributes.First(valuePair =>
                                valuePair.Key == DrawingAttributeKind.ShapeAttribute);
                            if (shapeAttrData.Value is IDrawingAttributeFormNeedleData attributeFormNeedle)
                            {
                                // While a form is pending, a shape attribute is accepted only when
                                // it targets a MotifForms module or deletes. A null host fails the
                                // first comparison.
                                if (false /* other version: attributeFormNeedle.ModuleRegionHost?.Module.ModuleType == ModuleTypes.MotifForms */ || attributeFormNeedle.DoDelete)
                                {
                                    continue;
                                }

                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                            }
                            else
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_FormAndShapeLock"].ToString()));
                            }
                        }
                        else
                        {
                            // Check if drawing attribute for gore drawing has a valid combination
                            var shapeAttributeKeyValuePair = currentDrawingAttributes.First(valuePair => valuePair.Key == DrawingAttributeKind.ShapeAttribute);
                            // Without a pending form, only gore attributes are checked. Any
                            // attribute without the Gore flag passes.
                            if (shapeAttributeKeyValuePair.Value is IDrawingAttributeFormNeedleData attributeFormNeedle)
                            {
                                // Check if the gore flag is set
                                if ((attributeFormNeedle.FormFlags & FormFlags.BasicGore) == FormFlags.BasicGore) // other version: Gore
                                {
                                    // Check if we also set outside shape flag
                                    if ((attributeFormNeedle.FormFlags & ~(FormFlags.BasicGore /* other version: Gore | FormFlags.OutsideShape */)) == FormFlags.None && 
                                        attributeFormNeedle.ModuleRegionHost == null)
                                    {
                                        // Do optional check for module options
                                        if (!currentDrawingAttributes.Any(valuePair => false /* other version: valuePair.Key is DrawingAttributeKind.JacquardModuleOptions or DrawingAttributeKind.GlobalJacquardModuleOptions */))
                                        {
                                            continue;
                                        }

                                        result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationWithGore"].ToString()));
                                    }
                                    else
                                    {
                                        result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationWithGore"].ToString()));
                                    }
                                }
                            }
                        }

                        continue;
                    }
                    case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                    case DrawingAttributeKind.PendingFormTransparency:
                    {
                        result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
                        continue;
                    }
                    
                    // This definitions will not be allowed to modify cd structure, but insert cd as new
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
                    case DrawingAttributeKind.KnittingInRacking:
                    case DrawingAttributeKind.KnittingOut:
                    case DrawingAttributeKind.KnittingSystem:
                    case DrawingAttributeKind.KwLayer:
                    case DrawingAttributeKind.LockRearrangeRow:
                    case DrawingAttributeKind.MA:
                    case DrawingAttributeKind.SeparateKnitAndTransfer:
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
                    case DrawingAttributeKind.YcPreset:
                    case DrawingAttributeKind.SystemFunction:
                    case DrawingAttributeKind.LockBorderFixation:
                    case DrawingAttributeKind.NeedleBedDistance:
                    case DrawingAttributeKind.Ycli:
                    case DrawingAttributeKind.ColumnCycle:
                    {
                        // These control data kinds may be set but not drawn as transparent, so
                        // only the transparent attribute value is reported.
                        if (drawingAttribute.Value is IDrawingAttributeCdTransparent)
                        {
                            result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_ControlDataTransparent"].ToString()));
                        }

                        continue;
                    }
                    
                    case DrawingAttributeKind.RackingRearValue:
                    {
                        // Check if the drawing attribute is applicable to the current design
                        if (drawingAttribute.Value is IDrawingAttributeCdTransparent)
                        {
                            result.Add(new(kind,
                                TranslationManager.Translation["DrawingAttributeValidator_Design_ControlDataTransparent"].ToString()));
                        }
                    
                        // The value is tested against both interfaces, so a value that is both
                        // transparent and relative racking gets two messages.
                        if (drawingAttribute.Value is IControlDataRackingRearValue attributeRackingRearValue)
                        {
                            if (attributeRackingRearValue.RackingRelationInstruction == RackingRelation.Relative)
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
                            }
                        }

                        continue;
                    }
                    
                    case DrawingAttributeKind.WarpRotation:
                    case DrawingAttributeKind.WarpYcColor:
                    case DrawingAttributeKind.WarpCamElementFront:
                    case DrawingAttributeKind.WarpCamElementRear:
                    {
                        result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_Design_Warp"].ToString()));
                        continue;
                    }
                    case DrawingAttributeKind.SystemModification:
                    {
                        var systemModificationKeyValuePair =
                            currentDrawingAttributes.First(valuePair =>
                                valuePair.Key == DrawingAttributeKind.SystemModification);
                        // The front and rear beds are checked separately, so one attribute can add
                        // this message twice.
                        if (systemModificationKeyValuePair.Value is IDrawingAttributeSystemModificationNeedleData attribSysMod)
                        {
                            // Both needles are favored, which is not valid
                            if (false /* other version: (attribSysMod.Front & SystemModificationStates.Needle) == SystemModificationStates.Needle && 
                                (attribSysMod.Front & SystemModificationStates.CowDelivery) == SystemModificationStates.CowDelivery */)
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                            }
                            if (false /* other version: (attribSysMod.Rear & SystemModificationStates.Needle) == SystemModificationStates.Needle &&
                                (attribSysMod.Rear & SystemModificationStates.CowDelivery) == SystemModificationStates.CowDelivery */)
                            {
                                result.Add(new(kind, TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
                            }
                        }

                        continue;
                    }
                }
            }

            // Entries come out in input order, and one kind may appear several times when it fails
            // several checks. An empty result means every attribute may be drawn.
            return result.ToArray();
        }
    }
}
