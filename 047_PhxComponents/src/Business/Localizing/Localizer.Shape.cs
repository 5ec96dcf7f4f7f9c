/*
 * Copies one shape from a source shape collection into a target collection and rewrites the keys
 * the copy carries so they point into the target's tables instead of the source's. LocalizeShape
 * clones the shape and places it in a size with the same name as its source size, creating that
 * size if the target lacks it. It then moves the clone's fabric piece, shape lines, shape elements
 * and marks over, and afterwards fixes the fabric piece's vertical reference grading point,
 * grading points, control dimensionings and start data. LocalizeShapeForGks follows a shorter path
 * into the target's selected size. Both read the shared _mappingGradingPointKey field after the
 * per-item localizations have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Business.Localizing;


#nullable enable
/// <summary>
/// Implements a <see cref="ILocalizer"/>.
/// </summary>
internal partial class Localizer : ILocalizer
{
    /// <summary>
    /// Localizes the given <paramref name="sourceSingleShape"/> to the given <paramref name="targetShapeCollection"/>.
    /// </summary>
    /// <param name="sourceSingleShape">The <see cref="ISingleShapeData"/> to localize.</param>
    /// <param name="targetShapeCollection">The <see cref="IShapeCollection"/> to localize to.</param>
    /// <returns>The localized <see cref="ISingleShapeData"/>.</returns>
    public ISingleShapeData LocalizeShape(ISingleShapeData sourceSingleShape, IShapeCollection targetShapeCollection)
    {
        // Captured before cloning because its Key is what gets localized into the target fabric
        // piece table further down; the GKS variant uses FabricPieceKey instead.
        var sourceUsedTableFabricPiece = sourceSingleShape.TableItemFabricPiece;
        // The null-forgiving operator assumes the source shape belongs to one of its own
        // collection's sizes; if it does not, sourceShapeSize is null and the next line throws
        // when reading its Name.
        var sourceShapeSize = sourceSingleShape.ShapeCollection.ShapeSizes.FirstOrDefault(size => size.SingleShapes.Contains(sourceSingleShape))!;
        // Sizes are matched across collections by Name only, so a target size with the same name
        // is reused even if its Id differs.
        var destinationShapeSize = targetShapeCollection.ShapeSizes.FirstOrDefault(size => size.Name == sourceShapeSize.Name);
        if (destinationShapeSize is null)
        {
            // No target size has this name, so a new one is created under the source size's name.
            // It copies the source Id and Description so the new size mirrors the source size.
            destinationShapeSize = targetShapeCollection.CreateShapeSize(sourceShapeSize.Name);
            destinationShapeSize.Id = sourceShapeSize.Id;
            destinationShapeSize.Description = sourceShapeSize.Description;
            // The sort index is taken from the target's ShapeSizes.Count as read after
            // CreateShapeSize returns.
            destinationShapeSize.SortIndex = targetShapeCollection.ShapeSizes.Count;
        }

        // The clone is what gets rewritten and returned; sourceSingleShape itself is only read
        // from here on.
        var targetSingleShape = sourceSingleShape.PhxClone();
        // The Id check spans the shapes of all groups in the target, not just the chosen size. A
        // clash gives the clone a new identity so two shapes in one collection never share an Id.
        if (targetShapeCollection.GetSingleShapesOfAllGroups().FirstOrDefault(singleShapeData => singleShapeData.Id == targetSingleShape.Id) is not null)
        {
            targetSingleShape.ChangeIdentity();
        }
        // Keys are handled separately from Ids: the source key is kept unless the target already
        // holds a shape under it, in which case the target issues a fresh unique key.
        targetSingleShape.Key = targetShapeCollection.GetSingleShape(sourceSingleShape.Key) is not null ? targetShapeCollection.GetUniqueSingleShapeKey() : sourceSingleShape.Key;
        // The clone must be in the target before the helpers below run, because
        // LocalizeShapeElementData reads its target tables through the clone's own ShapeCollection
        // and PatternProject.
        destinationShapeSize.AddSingleShape(targetSingleShape);
        // Returns the key the source fabric piece has in the target's fabric piece table. This
        // variant passes false as the last argument, while the GKS variant passes true.
        var tableKeyFabricPiece = LocalizeFabricPieceTableItem(sourceSingleShape.ShapeCollection.Grading.TableFabricPiece, targetShapeCollection.Grading.TableFabricPiece, sourceUsedTableFabricPiece.Key, false);
        // Update the FabricPiece used it in the table and the UsedInformation
        targetSingleShape.FabricPieceKey = tableKeyFabricPiece;

        if (false /* sourceSingleShape.PatternProject.ProjectKind == PatternProjectKind.FullPatternConversion: other version */ && targetShapeCollection.GetSingleShapesOfAllGroups().Count() == 1)
        {
            // Take over grading information within full pattern conversion
            var sourceGrading = sourceSingleShape.ShapeCollection.Grading;
            var targetGrading = targetShapeCollection.Grading;

            targetGrading.SelectedShapeSizeId = sourceGrading.SelectedShapeSizeId;
            targetGrading.GradingProperties.UserInputUnit = sourceGrading.GradingProperties.UserInputUnit;
            targetGrading.GradingProperties.StitchDensityTo = sourceGrading.GradingProperties.StitchDensityTo;
            targetGrading.GradingProperties.IsHandKnittingMethod = sourceGrading.GradingProperties.IsHandKnittingMethod;
            targetGrading.GradingProperties.DeviationMeasuringUnitMonitoring = sourceGrading.GradingProperties.DeviationMeasuringUnitMonitoring;
            targetGrading.GradingProperties.MaximumDeviationLength = sourceGrading.GradingProperties.MaximumDeviationLength;
            targetGrading.GradingProperties.MaximumDeviationWidth = sourceGrading.GradingProperties.MaximumDeviationWidth;
            targetGrading.GradingProperties.FirstWideningAfterStartSteppingLogic = sourceGrading.GradingProperties.FirstWideningAfterStartSteppingLogic;
            sourceGrading.GradingProperties.DefaultShapeLineValues.CopyTo(targetGrading.GradingProperties.DefaultShapeLineValues);
            if (sourceGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey,
                                sourceGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement = sourceGrading.GradingProperties.DefaultShapeLineValues.BindOffKnittingElement;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.IsKey)
            {
                var sourcePatternElement = sourceSingleShape.ShapeCollection.PatternProject.PatternElementCollection.GetPatternElement(sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.Key);
                if (sourcePatternElement is not null)
                {
                    var targetPatternElement = LocalizeLocalizedPatternElement(sourcePatternElement, targetShapeCollection.PatternProject.PatternElementCollection);
                    if (targetPatternElement is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId = targetPatternElement.Key;
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutFillingPatternElementKeyOrId;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.FadeOutJacquardFillingKnittingElementKeyOrId;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId;
            }
            
            if (sourceGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, sourceGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.KnittingTechnology, sourceGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.NarrowingFillingUnionKeyOrId;
            }

            if (sourceGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.IsKey)
            {
                var sourceModuleHost = sourceSingleShape.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(sourceGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        targetGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId =
                            new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.KnittingTechnology, 
                                sourceGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId.MirrorKind);
                    }
                }
            }
            else
            {
                targetGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId = sourceGrading.GradingProperties.DefaultShapeLineValues.WideningFillingUnionKeyOrId;
            }

            sourceGrading.GradingDefinition.CopyTo(targetGrading.GradingDefinition);
            targetGrading.GradingConfiguration.FabricType = sourceGrading.GradingConfiguration.FabricType;
            targetGrading.GradingConfiguration.ShapeId = sourceGrading.GradingConfiguration.ShapeId;
            foreach (var typeKeyValuePair in sourceGrading.GradingConfiguration.ShapeTypeControlValues)
            {
                targetGrading.GradingConfiguration.SetShapeTypeControlValue(typeKeyValuePair.Key, typeKeyValuePair.Value);
            }
        }


        // These four steps rewrite the clone's line-table defaults, lines, elements and marks from
        // source keys to target keys. They run before the fabric piece fixes below, which read
        // keys these steps may have remapped.
        UpdateDefaultsInLineTable(sourceSingleShape, targetSingleShape);
        LocalizeShapeLineData(sourceSingleShape.ShapeCollection, targetSingleShape);
        LocalizeShapeElementData(sourceSingleShape.ShapeCollection, targetSingleShape);
        LocalizeShapeMarkData(sourceSingleShape.ShapeCollection, targetShapeCollection, targetSingleShape);

        // Read from the clone after its FabricPieceKey has been reassigned, so this is the fabric
        // piece the clone now uses.
        var newFabricPiece = targetSingleShape.TableItemFabricPiece;
        // When the piece's vertical reference grading point has an entry in
        // _mappingGradingPointKey, the mapped key replaces it; without an entry the key is left as
        // it is.
        if (_mappingGradingPointKey.TryGetValue(newFabricPiece.VerticalReferenceGradingPointKey, out var newReferenceStartPointKey))
        {
            newFabricPiece.VerticalReferenceGradingPointKey = newReferenceStartPointKey;
        }

        // Grading points are reorganized only for the newly localized fabric piece, passed as a
        // one-element collection.
        ReorganizeGradingPoints(targetShapeCollection.Grading.TableGradingPoint, [newFabricPiece.Key]);
        // Receives the source shape's original fabric piece key, not the localized one, together
        // with both collections.
        LocalizeControlDimensionings(sourceSingleShape.FabricPieceKey, sourceSingleShape.ShapeCollection, targetShapeCollection);

        // This loop covers every fabric piece in the target table, not only the one just added, so
        // pieces already present are processed again.
        foreach (var targetFabricPiece in targetShapeCollection.Grading.TableFabricPiece)
        {
            // Only pieces with a non-empty start element and at least one start row range mark key
            // are passed on; a null or empty mark key array skips the piece.
            if (targetFabricPiece.StartData.StartElementKeyOrId.IsEmpty is false &&
                targetFabricPiece.StartData.StartRowRangeMarkKeys is { Length: > 0 })
            {
                // The minimizer is resolved from the dependency injection factory on each matching
                // piece and works against the target project's module collection.
                DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>()
                    .MinimizeStartBeforeAssign(targetFabricPiece.StartData, targetShapeCollection.PatternProject.ModuleCollection);
            }
        }

        // Runs last, after every key on the clone has been rewritten, so the used information is
        // built from target keys.
        targetSingleShape.UpdateUsedInformation();
        return targetSingleShape;
    }

    /// <summary>
    /// Shorter variant of LocalizeShape. The clone always goes into the target's SelectedShapeSize
    /// instead of a size matched by name, and there is no Id clash check, so a clone whose Id
    /// already exists in the target keeps it. Line-table defaults and start data are not processed
    /// and UpdateUsedInformation is not called; plain dimensionings are localized in addition to
    /// control dimensionings.
    /// </summary>
    public ISingleShapeData LocalizeShapeForGks(ISingleShapeData sourceSingleShape, IShapeCollection targetShapeCollection)
    {
        var targetSingleShape = sourceSingleShape.PhxClone();
        // Same key rule as in LocalizeShape: the source key is kept unless the target already
        // holds a shape under it.
        targetSingleShape.Key = targetShapeCollection.GetSingleShape(sourceSingleShape.Key) is not null ? targetShapeCollection.GetUniqueSingleShapeKey() : sourceSingleShape.Key;
        targetShapeCollection.Grading.SelectedShapeSize.AddSingleShape(targetSingleShape);

        // The source fabric piece is identified by the shape's FabricPieceKey, and true is passed
        // as the last argument.
        var tableKeyFabricPiece = LocalizeFabricPieceTableItem(sourceSingleShape.ShapeCollection.Grading.TableFabricPiece, targetShapeCollection.Grading.TableFabricPiece, sourceSingleShape.FabricPieceKey, true);
        // Update the FabricPiece used it in the table and the UsedInformation
        targetSingleShape.FabricPieceKey = tableKeyFabricPiece;
        // Line, element and mark localization run after the clone has been added, for the same
        // reason as in LocalizeShape.
        LocalizeShapeLineData(sourceSingleShape.ShapeCollection, targetSingleShape);
        LocalizeShapeElementData(sourceSingleShape.ShapeCollection, targetSingleShape);
        LocalizeShapeMarkData(sourceSingleShape.ShapeCollection, targetShapeCollection, targetSingleShape);

        // Unlike LocalizeShape, grading points are reorganized before the vertical reference key
        // is remapped.
        ReorganizeGradingPoints(targetShapeCollection.Grading.TableGradingPoint, [tableKeyFabricPiece]);

        // The null-forgiving indexer assumes the key returned by LocalizeFabricPieceTableItem
        // exists in the target table; a missing key would make the next line throw.
        var newFabricPiece = targetShapeCollection.Grading.TableFabricPiece[tableKeyFabricPiece]!;
        // Same rule as in LocalizeShape: the key is replaced only when _mappingGradingPointKey has
        // an entry for it.
        if (_mappingGradingPointKey.TryGetValue(newFabricPiece.VerticalReferenceGradingPointKey, out var newReferenceStartPointKey))
        {
            newFabricPiece.VerticalReferenceGradingPointKey = newReferenceStartPointKey;
        }

        // Both dimensioning kinds are keyed by the source fabric piece key and copied from the
        // source collection to the target.
        LocalizeDimensionings(sourceSingleShape.FabricPieceKey, sourceSingleShape.ShapeCollection, targetShapeCollection);
        LocalizeControlDimensionings(sourceSingleShape.FabricPieceKey, sourceSingleShape.ShapeCollection, targetShapeCollection);
        return targetSingleShape;
    }

    /// <summary>
    /// Walks the clone's shape marks, which still hold source keys, and rewrites them in place to
    /// target keys. This covers grading points, module-hosted knitting elements, pattern elements
    /// and knitting range keys, including those in sub heights and raster placements. When a
    /// knitting element or pattern element is not found in the source, or localizing it yields
    /// null, the mark keeps its old reference.
    /// </summary>
    private void LocalizeShapeMarkData([NotNull] IShapeCollection sourceShapeCollection, [NotNull] IShapeCollection targetShapeCollection, [NotNull] ISingleShapeData targetSingleShape)
    {
        foreach (var shapeMark in targetSingleShape.TableShapeMark)
        {
            // A grading point key of zero is left untouched; any other key is localized through
            // the source and target grading point tables.
            if (shapeMark.GradingPointKey.Key != 0)
            {
                shapeMark.GradingPointKey = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetShapeCollection.Grading.TableGradingPoint, shapeMark.GradingPointKey);
            }

            // Only key-based knitting elements are looked up; a knitting element held by Id passes
            // through unchanged.
            if (shapeMark.KnittingElement.IsKey)
            {
                // check for moduleHost
                var sourceModuleHost = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeMark.KnittingElement.Key);
                if (sourceModuleHost is not null)
                {
                    // The module behind the source region host is localized into the target module
                    // collection.
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetShapeCollection.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        // The new union takes the localized module's unflagged key but keeps the
                        // mark's original KnittingTechnology and MirrorKind.
                        shapeMark.KnittingElement = new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, shapeMark.KnittingElement.KnittingTechnology, shapeMark.KnittingElement.MirrorKind);
                    }
                }
            }

            // Unlike the knitting element, the pattern element is checked only for being non-empty
            // before its Key is used for the lookup.
            if (shapeMark.PatternElement.IsEmpty is false)
            {
                // check for pattern element
                var sourcePatternElement = sourceShapeCollection.PatternProject.PatternElementCollection.GetPatternElement(shapeMark.PatternElement.Key);
                if (sourcePatternElement is not null)
                {
                    var targetModuleData = LocalizeLocalizedPatternElement(sourcePatternElement, targetShapeCollection.PatternProject.PatternElementCollection);
                    if (targetModuleData is not null)
                    {
                        // Only the key from the localized pattern element is carried over.
                        shapeMark.PatternElement = new UnionKeyOrId(targetModuleData.Key);
                    }
                }
            }

            foreach (var placementRasterData in shapeMark.KnittingRangePlacementCollection)
            {
                // Each placement's main knitting range key is localized first; sub heights and
                // raster keys follow.
                placementRasterData.KnittingRangeTableItemKey = LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetShapeCollection.Grading.TableKnittingRange, placementRasterData.KnittingRangeTableItemKey);
                // Iterates over a copy because the loop body adds and removes entries of the same
                // collection. Each sub height is replaced by a new KnittingHeight with a localized
                // Key and the same Height and HeightInStitches.
                foreach (var knittingHeight in placementRasterData.SubKnittingRangeTypeHeightsNew.ToList())
                {
                    placementRasterData.AddSubKnittingRangeTypeHeight(new KnittingHeight
                        {
                            Key = LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetShapeCollection.Grading.TableKnittingRange, knittingHeight.Key),
                            Height = knittingHeight.Height,
                            HeightInStitches = knittingHeight.HeightInStitches
                        }
                    );
                    // The original entry is removed only after its replacement has been added.
                    placementRasterData.RemoveSubKnittingRangeTypeHeight(knittingHeight);
                }

                var rasterPlacement = placementRasterData.KnittingRangePlacementRasterData;
                // A null key array is skipped. Otherwise a new array is built with each key
                // localized in the same order and length, for example three source keys become
                // three target keys.
                if (rasterPlacement.KnittingRangeTableItemKeys is not null)
                {
                    var localizedKeys = new List<Key16>();
                    foreach (var k in rasterPlacement.KnittingRangeTableItemKeys)
                        localizedKeys.Add(LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetShapeCollection.Grading.TableKnittingRange, k));
                    rasterPlacement.KnittingRangeTableItemKeys = localizedKeys.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Walks every shape element of the clone and rewrites its grading point, knitting element,
    /// pattern element and color keys from the source collection to the target. Target tables are
    /// reached through the clone's own ShapeCollection and PatternProject, so the clone must
    /// already be in the target collection when this is called. A reference whose source item is
    /// not found, or whose localization yields null, keeps its old value.
    /// </summary>
    private void LocalizeShapeElementData([NotNull] IShapeCollection sourceShapeCollection, [NotNull] ISingleShapeData targetSingleShape)
    {
        foreach (var element in targetSingleShape.AllShapeElements)
        {
            // The origin grading point is localized for each element.
            element.OriginGradingPointKey = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, element.OriginGradingPointKey);
            if (false /* element.ShapeElementType == ShapeElementType.Standard: other version */)
            {
                continue;
            }

            var elementAnchor = element.ElementAnchorRef;
            // The horizontal and vertical anchor keys, and the matching keys of the base element,
            // are each localized through the same grading point tables.
            elementAnchor.HorizontalGradingPointKey = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, elementAnchor.HorizontalGradingPointKey);
            elementAnchor.HorizontalGradingPointKeyOfBaseElement = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, elementAnchor.HorizontalGradingPointKeyOfBaseElement);
            elementAnchor.VerticalGradingPointKey = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, elementAnchor.VerticalGradingPointKey);
            elementAnchor.VerticalGradingPointKeyOfBaseElement = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, elementAnchor.VerticalGradingPointKeyOfBaseElement);

            var fillOptions = element.FillOptionsRef;

            // Border and fill knitting elements follow the same rule as shape marks: key-based
            // only, looked up as module region hosts, then rewritten with the localized unflagged
            // key and the original technology and mirror kind.
            if (fillOptions.BorderElement.IsKey)
            {
                // check for moduleHost
                var sourceModuleHost = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(fillOptions.BorderElement.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetSingleShape.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        fillOptions.BorderElement = new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, fillOptions.BorderElement.KnittingTechnology, fillOptions.BorderElement.MirrorKind);
                    }
                }
            }

            if (fillOptions.FillElement.IsKey)
            {
                // check for moduleHost
                var sourceModuleHost = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(fillOptions.FillElement.Key);
                if (sourceModuleHost is not null)
                {
                    var targetModuleData = LocalizeLocalizedKnittingElement(sourceModuleHost.Module, targetSingleShape.PatternProject.ModuleCollection);
                    if (targetModuleData is not null)
                    {
                        fillOptions.FillElement = new UnionKeKeyOrId(targetModuleData.Key.UnFlaggedKey, fillOptions.FillElement.KnittingTechnology, fillOptions.FillElement.MirrorKind);
                    }
                }
            }

            // Here the pattern element is checked with IsKey, not IsEmpty as for shape marks, and
            // only its localized key is kept.
            if (fillOptions.FillPatternElement.IsKey)
            {
                // check for pattern element
                var sourcePatternElement = sourceShapeCollection.PatternProject.PatternElementCollection.GetPatternElement(fillOptions.FillPatternElement.Key);
                if (sourcePatternElement is not null)
                {
                    var targetPatternElement = LocalizeLocalizedPatternElement(sourcePatternElement, targetSingleShape.PatternProject.PatternElementCollection);
                    if (targetPatternElement is not null)
                    {
                        fillOptions.FillPatternElement = new UnionKeyOrId(targetPatternElement.Key);
                    }
                }
            }

            // Border and fill colors are localized between the source and target project color
            // tables, with Key16.Empty passed for the two middle arguments.
            fillOptions.BorderColorKey = LocalizeColorTableItem(sourceShapeCollection.PatternProject.TableColor, targetSingleShape.PatternProject.TableColor, Key16.Empty, Key16.Empty, fillOptions.BorderColorKey);
            fillOptions.FillColorKey = LocalizeColorTableItem(sourceShapeCollection.PatternProject.TableColor, targetSingleShape.PatternProject.TableColor, Key16.Empty, Key16.Empty, fillOptions.FillColorKey);
        }
    }
}
#nullable disable
