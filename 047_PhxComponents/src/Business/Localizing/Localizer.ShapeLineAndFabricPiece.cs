/*
 * Copies shape-line and fabric-piece data from a source shape collection into a target one,
 * rewriting every key so it points at the matching item in the target tables.
 * LocalizeShapeLineData edits the target single shape's shape lines in place. Each key they hold
 * is still a source key, so it is resolved in the source project and replaced with the key
 * returned by the other localize helpers of this partial class. LocalizeFabricPieceTableItem
 * clones one source fabric piece, picks its target key, rewrites its element and stitch-density
 * references, and adds it to the target table. The _mappingFabricPieceKey dictionary is shared
 * across calls, so a source key that was already moved to a new key in the target resolves to that
 * same key again.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;
using Phx.Translation;

#endregion

namespace Phx.Components.Business.Localizing {
    internal partial class Localizer : ILocalizer {
        /// <summary>
        /// Walks every shape line of the target shape. Stitch-length, knitting-element and
        /// pattern-element references are localized on every line. Grading-point and knitting-range
        /// keys are localized only on lines that are not sub-items. Lookups always go to
        /// sourceShapeCollection's project, while localized copies land in targetSingleShape's
        /// project.
        /// </summary>
        private void LocalizeShapeLineData(IShapeCollection sourceShapeCollection, ISingleShapeData targetSingleShape) {
            foreach (ITableItemRefShapeLine shapeData in targetSingleShape.TableShapeLine) {
                // A null border key means no stitch length is set, and the line is left alone.
                // Otherwise the source key goes through LocalizeStitchLengthTableItem with empty
                // old and default keys, and the resulting target key replaces it.
                if (shapeData.StitchLengthBorderKeyFront != null) {
                    ITableRefStitchLength sourceStitchLengthTable = sourceShapeCollection.PatternProject.TableStitchLength;
                    ITableRefStitchLength targetTableStitchLength = targetSingleShape.PatternProject.TableStitchLength;

                    Key16 oldStitchLength = Key16.Empty;
                    Key16 defaultTargetKey = Key16.Empty;
                    Key16 key = LocalizeStitchLengthTableItem(sourceStitchLengthTable, targetTableStitchLength, oldStitchLength, defaultTargetKey, shapeData.StitchLengthBorderKeyFront.Value);
                    shapeData.StitchLengthBorderKeyFront = Key16.Empty;
                    shapeData.StitchLengthBorderKeyFront = key;
                }

                // The rear border key follows the same steps as the front key, using the same pair
                // of stitch-length tables.
                if (shapeData.StitchLengthBorderKeyRear != null) {
                    ITableRefStitchLength sourceStitchLengthTable = sourceShapeCollection.PatternProject.TableStitchLength;
                    ITableRefStitchLength targetTableStitchLength = targetSingleShape.PatternProject.TableStitchLength;

                    Key16 oldStitchLength = Key16.Empty;
                    Key16 defaultTargetKey = Key16.Empty;
                    Key16 key = LocalizeStitchLengthTableItem(sourceStitchLengthTable, targetTableStitchLength, oldStitchLength, defaultTargetKey, shapeData.StitchLengthBorderKeyRear.Value);

                    shapeData.StitchLengthBorderKeyRear = Key16.Empty;
                    shapeData.StitchLengthBorderKeyRear = key;
                }

                // Only the key form of the union is localized; id-based references are kept
                // unchanged. If the key has no module in the source collection, or localization
                // returns null, the original reference stays. On success a new union is built from
                // the localized module's unflagged key, carrying over the old knitting technology
                // and mirror kind.
                if (shapeData.BindOffKnittingElement != null && shapeData.BindOffKnittingElement.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.BindOffKnittingElement.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.BindOffKnittingElement = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.BindOffKnittingElement.Value.KnittingTechnology, shapeData.BindOffKnittingElement.Value.MirrorKind);
                        }
                    }
                }

                // Fade-out, narrowing, widening and the two multi-step fillings repeat the
                // bind-off pattern: resolve the key in the source module collection, localize into
                // the target module collection, keep technology and mirror kind.
                if (shapeData.FadeOut.FillingKnittingElementKeyOrId != null && shapeData.FadeOut.FillingKnittingElementKeyOrId.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.FadeOut.FillingKnittingElementKeyOrId.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.FadeOut.FillingKnittingElementKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.FadeOut.FillingKnittingElementKeyOrId.Value.KnittingTechnology, shapeData.FadeOut.FillingKnittingElementKeyOrId.Value.MirrorKind);
                        }
                    }
                }

                // Pattern elements are looked up in the pattern element collection rather than the
                // module collection. On success only the localized element's key is assigned, so
                // no technology or mirror kind is rebuilt here.
                if (shapeData.FadeOut.FillingPatternElementKeyOrId != null && shapeData.FadeOut.FillingPatternElementKeyOrId.Value.IsKey) {
                    IPatternElementData? pElement = sourceShapeCollection.PatternProject.PatternElementCollection.GetPatternElement(shapeData.FadeOut.FillingPatternElementKeyOrId.Value.Key);
                    if (pElement != null) {
                        IPatternElementData localizedKnittingElement = LocalizeLocalizedPatternElement(pElement, targetSingleShape.PatternProject!.PatternElementCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.FadeOut.FillingPatternElementKeyOrId = localizedKnittingElement.Key;
                        }
                    }
                }

                if (shapeData.Narrowing.FillingUnionKeyOrId != null && shapeData.Narrowing.FillingUnionKeyOrId.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.Narrowing.FillingUnionKeyOrId.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.Narrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.Narrowing.FillingUnionKeyOrId.Value.KnittingTechnology, shapeData.Narrowing.FillingUnionKeyOrId.Value.MirrorKind);
                        }
                    }
                }

                if (shapeData.Widening.FillingUnionKeyOrId != null && shapeData.Widening.FillingUnionKeyOrId.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.Widening.FillingUnionKeyOrId.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.Widening.FillingUnionKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.Widening.FillingUnionKeyOrId.Value.KnittingTechnology, shapeData.Widening.FillingUnionKeyOrId.Value.MirrorKind);
                        }
                    }
                }

                if (shapeData.MultiStepNarrowing.FillingUnionKeyOrId != null && shapeData.MultiStepNarrowing.FillingUnionKeyOrId.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.MultiStepNarrowing.FillingUnionKeyOrId.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.MultiStepNarrowing.FillingUnionKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.MultiStepNarrowing.FillingUnionKeyOrId.Value.KnittingTechnology, shapeData.MultiStepNarrowing.FillingUnionKeyOrId.Value.MirrorKind);
                        }
                    }
                }

                if (shapeData.MultiStepWidening.FillingUnionKeyOrId != null && shapeData.MultiStepWidening.FillingUnionKeyOrId.Value.IsKey) {
                    IModuleRegionHost pElement = sourceShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(shapeData.MultiStepWidening.FillingUnionKeyOrId.Value.Key);
                    if (pElement != null) {
                        IModuleData localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetSingleShape.PatternProject!.ModuleCollection);
                        if (localizedKnittingElement != null) {
                            shapeData.MultiStepWidening.FillingUnionKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, shapeData.MultiStepWidening.FillingUnionKeyOrId.Value.KnittingTechnology, shapeData.MultiStepWidening.FillingUnionKeyOrId.Value.MirrorKind);
                        }
                    }
                }

                // Sub-items skip grading localization. The grading point and knitting range keys
                // move between the grading tables of the two shape collections, not of the pattern
                // projects.
                if (!shapeData.IsSubItem) {
                    shapeData.GradingPointKey = LocalizeGradingPointTableItem(sourceShapeCollection.Grading.TableGradingPoint, targetSingleShape.ShapeCollection.Grading.TableGradingPoint, shapeData.GradingPointKey);

                    foreach (IKnittingRangePlacementData item in shapeData.KnittingRangePlacementCollection) {
                        Key16 oldKey = item.KnittingRangeTableItemKey;
                        item.KnittingRangeTableItemKey = LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetSingleShape.ShapeCollection.Grading.TableKnittingRange, item.KnittingRangeTableItemKey);
                        // Sub heights are re-keyed only when the placement's own range key
                        // changed. For example, if 5 becomes 12, each sub height gets its
                        // localized key. If the key stayed 5, they are assumed to match already
                        // and are left untouched.
                        if (oldKey.Key != item.KnittingRangeTableItemKey.Key) {
                            // ToList takes a snapshot because the loop adds to and removes from
                            // the same collection. Enumerating it live would see the newly added
                            // entries or fail on modification. The re-keyed copy keeps Height and
                            // HeightInStitches and is added before the old entry is removed.
                            foreach (KnittingHeight subHeight in item.SubKnittingRangeTypeHeightsNew.ToList()) {
                                item.AddSubKnittingRangeTypeHeight(new KnittingHeight {
                                    Key = LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetSingleShape.ShapeCollection.Grading.TableKnittingRange, subHeight.Key),
                                    Height = subHeight.Height,
                                    HeightInStitches = subHeight.HeightInStitches
                                });
                                item.RemoveSubKnittingRangeTypeHeight(subHeight);
                            }
                        }

                        // Raster keys are always re-localized, whether or not the placement key
                        // changed. A fresh array of localized keys in the same order replaces the
                        // old one.
                        var rasterDataItem = item.KnittingRangePlacementRasterData;
                        var migrateKeys = new List<Key16>();
                        foreach (Key16 key in rasterDataItem.KnittingRangeTableItemKeys) {
                            migrateKeys.Add(LocalizeKnittingRangeTableItem(sourceShapeCollection.Grading.TableKnittingRange, targetSingleShape.ShapeCollection.Grading.TableKnittingRange, key));
                        }
                        rasterDataItem.KnittingRangeTableItemKeys = migrateKeys.ToArray();
                    }
                }
            }
        }

        /// <summary>
        ///     Localize a fabricPiecetable item.
        /// </summary>
        /// <param name="sourceTableFabricPiece">The source table.</param>
        /// <param name="targetTableFabricPiece">The target table.</param>
        /// <param name="key">The key to localize.</param>
        /// <returns>The localized key.</returns>
        private Key16 LocalizeFabricPieceTableItem([NotNull] ITableRefFabricPiece sourceTableFabricPiece, [NotNull] ITableRefFabricPiece targetTableFabricPiece, Key16 key, bool importToGks = false) {
            // A key of 0 means no fabric piece is referenced. It is returned unchanged and nothing
            // is added to the target table.
            if (key.Key == 0) {
                return key;
            }

            // The target item starts as a clone of the source item, so every later change edits
            // the copy and leaves the source table as it was.
            ITableItemRefFabricPiece sourceTableItemFabricPiece = sourceTableFabricPiece[key];
            ITableItemRefFabricPiece targetTableItemFabricPiece = sourceTableItemFabricPiece!.PhxClone();
            // Key choice: if the target table has no item with this key, the key is kept and
            // mapped to itself. On a collision, a key already in the mapping is reused. Otherwise
            // the next free main key is taken and recorded. For example, source 7 colliding with
            // an existing target 7 and no mapping gets, say, 9, and 7→9 is stored.
            if (targetTableFabricPiece.ContainsKey(key)) {
                // When the key was already mapped, the mapped key is returned at once. The fresh
                // clone is discarded and nothing is added, so the item inserted on the earlier
                // call is the one referenced.
                if (_mappingFabricPieceKey.TryGetValue(key, out var localizedKey)) {
                    targetTableItemFabricPiece.Key = localizedKey;
                    return targetTableItemFabricPiece.Key;
                }

                targetTableItemFabricPiece.Key = targetTableFabricPiece.GetNextFreeMainKey();
                // The mapping is stored before the item is added. A later call for the same source
                // key, which finds the key in the target, therefore takes the early return instead
                // of allocating yet another key.
                _mappingFabricPieceKey[key] = targetTableItemFabricPiece.Key;
            } else {
                targetTableItemFabricPiece.Key = key;
                _mappingFabricPieceKey[key] = targetTableItemFabricPiece.Key;
            }

            // With importToGks set, a name clash with any target item triggers renaming. The base
            // text is the translation of the name by GID, and " 1", " 2" and so on are appended
            // until one is unused. For example, if "Front 1" exists, the name becomes "Front 2".
            // If every suffix below ushort.MaxValue is taken, the name stays unchanged.
            if (importToGks && targetTableFabricPiece.Any(fp => fp.Name.Equals(targetTableItemFabricPiece.Name))) {
                string name = TranslationManager.GetTextByGID(targetTableItemFabricPiece.Name);
                for (int i = 1; i < ushort.MaxValue; i++) {
                    var testName = new System.Text.StringBuilder();
                    testName.Append(name);
                    testName.Append(" ");
                    testName.Append(i);
                    if (!targetTableFabricPiece.Any(fp => fp.Name.Equals(testName.ToString()))) {
                        targetTableItemFabricPiece.Name = testName.ToString();
                        break;
                    }
                }
            }

            // Start, doubling, inverse doubling, protection-row, and fill references are each
            // localized the same way. The key is resolved in the source table's project module
            // collection (reached through GradingData.ShapeCollection.PatternProject) and
            // localized into the target table's collection. Id references and unresolved keys are
            // kept.
            if (targetTableItemFabricPiece.StartData.StartElementKeyOrId.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.StartData.StartElementKeyOrId.Key);
                if (pElement != null) {
                    IModuleCollection? targetKnittingElementCollection = targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection;
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetKnittingElementCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.StartData.StartElementKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.StartData.StartElementKeyOrId.KnittingTechnology, targetTableItemFabricPiece.StartData.StartElementKeyOrId.MirrorKind);
                    }
                }
            }

            // The doubling element follows the start element's steps, writing back a union with
            // the localized unflagged key and the original technology and mirror kind.
            if (targetTableItemFabricPiece.StartData.DoublingElementKeyOrId.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.StartData.DoublingElementKeyOrId.Key);
                if (pElement != null) {
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.StartData.DoublingElementKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.StartData.DoublingElementKeyOrId.KnittingTechnology, targetTableItemFabricPiece.StartData.DoublingElementKeyOrId.MirrorKind);
                    }
                }
            }

            // The inverse doubling element is handled the same as the doubling element.
            if (targetTableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.Key);
                if (pElement != null) {
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.StartData.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.KnittingTechnology, targetTableItemFabricPiece.StartData.InverseDoublingElementKeyOrId.MirrorKind);
                    }
                }
            }

            // The protection-row element used with a comb can hold a needle action instead. Only
            // its key form is localized, as IsKey gates the lookup.
            if (targetTableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.Key);
                if (pElement != null) {
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.KnittingTechnology, targetTableItemFabricPiece.ProtectionRowsRef.WithCombKnittingElementOrNeedleAction.MirrorKind);
                    }
                }
            }

            // The protection-row element used without a comb is handled the same as the with-comb
            // one.
            if (targetTableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction.Key);
                if (pElement != null) {
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction.KnittingTechnology, targetTableItemFabricPiece.ProtectionRowsRef.WithoutCombKnittingElementOrNeedleAction.MirrorKind);
                    }
                }
            }

            // The fill knitting element or needle action is localized in the same way. An id or a
            // key missing from the source modules stays as it is.
            if (targetTableItemFabricPiece.FillKnittingElementOrNeedleAction.IsKey) {
                IModuleRegionHost? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection.GetModuleRegionHost(targetTableItemFabricPiece.FillKnittingElementOrNeedleAction.Key);
                if (pElement != null) {
                    IModuleData? localizedKnittingElement = LocalizeLocalizedKnittingElement(pElement.Module, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.ModuleCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.FillKnittingElementOrNeedleAction = new UnionKeKeyOrId(localizedKnittingElement.Key.UnFlaggedKey, targetTableItemFabricPiece.FillKnittingElementOrNeedleAction.KnittingTechnology, targetTableItemFabricPiece.FillKnittingElementOrNeedleAction.MirrorKind);
                    }
                }
            }

            // The fill pattern element is found by a linear search over the source
            // PatternElements, matching on Key. The union is copied to a local so the lambda
            // compares against a fixed value. On success only the localized key is assigned.
            if (targetTableItemFabricPiece.FillPatternElement.IsKey) {
                UnionKeyOrId fillPatternElement = targetTableItemFabricPiece.FillPatternElement;
                IPatternElementData? pElement = sourceTableFabricPiece.GradingData.ShapeCollection.PatternProject.PatternElementCollection.PatternElements.FirstOrDefault(itm => itm.Key.Equals(fillPatternElement.Key));
                if (pElement != null) {
                    IPatternElementData? localizedKnittingElement = LocalizeLocalizedPatternElement(pElement, targetTableFabricPiece.GradingData.ShapeCollection.PatternProject.PatternElementCollection);
                    if (localizedKnittingElement != null) {
                        targetTableItemFabricPiece.FillPatternElement = localizedKnittingElement.Key;
                    }
                }
            }

            // Both stitch-density keys are read from the source item and moved from the source
            // grading data's density table into the target's. A key with no counterpart is handled
            // entirely by LocalizeStitchDensityTableItem.
            targetTableItemFabricPiece.StitchDensityPatternKey = LocalizeStitchDensityTableItem(sourceTableFabricPiece.GradingData.TableStitchDensity, targetTableFabricPiece.GradingData.TableStitchDensity, sourceTableItemFabricPiece.StitchDensityPatternKey);
            targetTableItemFabricPiece.StitchDensityStartKey = LocalizeStitchDensityTableItem(sourceTableFabricPiece.GradingData.TableStitchDensity, targetTableFabricPiece.GradingData.TableStitchDensity, sourceTableItemFabricPiece.StitchDensityStartKey);

            // The clone is added only after all its references point into the target. The returned
            // key is the target-side key chosen above, which callers store in place of the source
            // key.
            targetTableFabricPiece.Add(targetTableItemFabricPiece);
            return targetTableItemFabricPiece.Key;
        }
    }
}
