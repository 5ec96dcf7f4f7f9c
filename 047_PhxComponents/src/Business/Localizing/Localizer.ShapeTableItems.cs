/*
 * Copies stitch densities, knitting ranges with their sub-items, and grading points from a source
 * pattern's tables into a target's, and returns the key each item has in the target. Each method
 * checks a per-kind mapping dictionary from source key to target key, so later references to an
 * already handled source key get the recorded target key and the item is not added again; a zero
 * key is passed through unchanged. Knitting ranges also bring along the colors, stitch densities,
 * stitch lengths, modules, pattern elements, color arrangements and control-data table entries
 * they reference, through LocalizeDependentItems and other localize methods of the partial class.
 * A grading point's FabricPieceKey is looked up in _mappingFabricPieceKey, so fabric pieces must
 * be localized first, and ReorganizeGradingPoints runs afterwards to remap dependency keys once
 * every imported grading point has its target key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business.Helpers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Localizing
{
    internal partial class Localizer : ILocalizer
    {
        /// <summary>
        /// Localizes the <see cref="ITableRefStitchDensity"/>.
        /// </summary>
        /// <param name="sourceTableStitchDensity">
        /// The source-<see cref="ITableRefStitchDensity"/>.
        /// </param>
        /// <param name="targetTableStitchDensity">
        /// The target-<see cref="ITableRefStitchDensity"/>.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// The new <see cref="Key16"/>.
        /// </returns>
        private Key16 LocalizeStitchDensityTableItem(
            [NotNull] ITableRefStitchDensity sourceTableStitchDensity,
            [NotNull] ITableRefStitchDensity targetTableStitchDensity, Key16 key)
        {
            // A zero key means no referenced item, so it is returned as is and neither table is
            // read or changed.
            if (key.Key == 0)
            {
                return key;
            }
            // The source table's indexer is used directly, so the key is expected to exist in the
            // source table.
            var sourceStitchDensity = sourceTableStitchDensity[key];
            // Changes are made to a clone so the source table's item keeps its original values and
            // key.
            var localizedStitchDensity = sourceStitchDensity.PhxClone();

            //scale test part values to other stitc density
            var sourceStitchDensityTo = sourceTableStitchDensity.GradingData.GradingProperties.StitchDensityTo;
            // The measured values are rescaled by the ratio of the target's StitchDensityTo to the
            // source's, so the item describes the same fabric at the target's grading stitch
            // density.
            var targetStitchDensityTo = targetTableStitchDensity.GradingData.GradingProperties.StitchDensityTo;
            // if stitch density is not equal, do scaling
            if (!targetStitchDensityTo.Equals(sourceStitchDensityTo))
            {
                // Multiplication is done before division, then rounded to two decimals with
                // midpoints away from zero; for example Needles 7 with source 9 and target 10
                // gives 70 / 9 = 7.777…, stored as 7.78.
                localizedStitchDensity.Needles =
                    Math.Round(
                        localizedStitchDensity.Needles *
                        targetStitchDensityTo / sourceStitchDensityTo, 2,
                        MidpointRounding.AwayFromZero);

                // Rows use the same factor and rounding as Needles, so both directions of the
                // gauge stay in proportion.
                localizedStitchDensity.Rows =
                    Math.Round(
                        localizedStitchDensity.Rows *
                        targetStitchDensityTo / sourceStitchDensityTo, 2,
                        MidpointRounding.AwayFromZero);

                // The optional check values are only scaled when they have a value; a null stays
                // null.
                if (localizedStitchDensity.NeedlesAfterKnitForChecking.HasValue)
                {
                    localizedStitchDensity.NeedlesAfterKnitForChecking =
                        Math.Round(
                            localizedStitchDensity.NeedlesAfterKnitForChecking.Value *
                            targetStitchDensityTo / sourceStitchDensityTo, 2,
                            MidpointRounding.AwayFromZero);
                }

                if (localizedStitchDensity.RowsAfterKnitForChecking.HasValue)
                {
                    localizedStitchDensity.RowsAfterKnitForChecking =
                        Math.Round(localizedStitchDensity.RowsAfterKnitForChecking.Value *
                                   targetStitchDensityTo / sourceStitchDensityTo, 2,
                                   MidpointRounding.AwayFromZero);
                }
            }

            //item with same key exists in both tables
            if (targetTableStitchDensity.ContainsKey(key))
            {
                // key has already been set for a different item
                if (_mappingStitchDensityKey.TryGetValue(key, out var mappedKey))
                {
                    // A source key that was already mapped to a new target key gets that key
                    // again, and the clone is dropped without being added.
                    localizedStitchDensity.Key = mappedKey;
                    return localizedStitchDensity.Key;
                }

                // check if item is actually the same in both tables

                var existingStitchDensity = ((ITableRefStitchDensity)targetTableStitchDensity)[key];

                // The comparison is made against the clone rescaled to the target gauge. When the
                // entry matches, the shared key is returned and no mapping is recorded.
                if (existingStitchDensity.IsEqual(localizedStitchDensity))
                {
                    // use item from target table, don't add a copy
                    return sourceStitchDensity.Key;
                }

                // there is another table item which is identical to the one being imported
                foreach (var stitchDensityItem in targetTableStitchDensity)
                {
                    // Any target item equal to the rescaled clone is reused under its own key; no
                    // mapping is recorded here, so a later call with the same key repeats the
                    // comparison and the scan.
                    if (stitchDensityItem.IsEqual(localizedStitchDensity))
                    {
                        // use item from target table, don't add a copy
                        return stitchDensityItem.Key;
                    }
                }

                // create new item with new key in target table
                localizedStitchDensity.Key = targetTableStitchDensity.GetNextFreeMainKey();
                // The key collides with a different target item, so the clone gets the next free
                // main key, and the mapping lets later references to the same source key reuse it.
                _mappingStitchDensityKey[key] = localizedStitchDensity.Key;
            }
            // target table does not contain key
            else
            {
                // use original key
                localizedStitchDensity.Key = key;
                // The key is free in the target, so the item keeps it and the mapping records the
                // identity pair.
                _mappingStitchDensityKey[key] = localizedStitchDensity.Key;
            }

            // Reached only when the clone was given a key in one of the two branches above; all
            // reuse paths have already returned.
            targetTableStitchDensity.Add(localizedStitchDensity);
            return localizedStitchDensity.Key;
        }

        /// <summary>
        /// Localizes the <see cref="ITableRefKnittingRange"/>.
        /// </summary>
        /// <param name="sourceTableKnittingRange">
        /// The source-<see cref="ITableRefKnittingRange"/>.
        /// </param>
        /// <param name="targetTableKnittingRange">
        /// The target-<see cref="ITableRefKnittingRange"/>.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// The new <see cref="Key16"/>.
        /// </returns>
        private Key16 LocalizeKnittingRangeTableItem([NotNull] ITableRefKnittingRange sourceTableKnittingRange,
            [NotNull] ITableRefKnittingRange targetTableKnittingRange,
            Key16 key)
        {
            // A zero key means no knitting range is referenced and is returned unchanged.
            if (key.Key == 0)
            {
                return key;
            }

            var sourceKnittingRange = sourceTableKnittingRange[key];
            // Sub-items are not localized on their own; they are mapped while their main item is
            // handled, so the mapping is expected to already hold this key.
            if (sourceKnittingRange.IsSubItem)
            {
                return _mappingKnittingRangeKey[key];
            }

            // Dependent references are localized on the clone before any key decision, so
            // referenced colors, densities and other items are brought into the target tables even
            // when this call then returns an existing mapped key.
            var localizedKnittingRange = sourceKnittingRange.PhxClone();

            LocalizeDependentItems(sourceTableKnittingRange, targetTableKnittingRange, sourceKnittingRange,
                localizedKnittingRange);

            //item with same key exists in both tables
            if (targetTableKnittingRange.ContainsKey(key))
            {
                // key has already been set for a different item
                if (_mappingKnittingRangeKey.TryGetValue(key, out var mappedKey))
                {
                    localizedKnittingRange.Key = mappedKey;
                    return localizedKnittingRange.Key;
                }

                // check if item is actually the same in both tables

                var existingKnittingRange = targetTableKnittingRange[key];

                // The comparison is made against the unlocalized source item, not the clone; on a
                // match the mapping is the identity, because the clone still carries the source
                // key.
                if (existingKnittingRange.IsEqual(sourceKnittingRange))
                {
                    // use item from target table, don't add a copy
                    _mappingKnittingRangeKey[key] = localizedKnittingRange.Key;

                    // Sub-items are paired by position, so source sub-item i is mapped to the
                    // target's sub-item i under the same main index.
                    var sourceSubItems = sourceTableKnittingRange.GetSubItems(sourceKnittingRange.MainIndex);
                    var targetSubItems = targetTableKnittingRange.GetSubItems(localizedKnittingRange.MainIndex);

                    for (var i = 0; i < sourceSubItems.Length; i++)
                    {
                        _mappingKnittingRangeKey[sourceSubItems[i].Key] = targetSubItems[i].Key;
                    }

                    return sourceKnittingRange.Key;
                }

                // key is not used for any other item in target table
                if (!(targetTableKnittingRange.GradingData.ShapeCollection.PatternProject.UsedInformation
                    .IsTableKeyUsed(TableKind.KnittingRangeType, key)))
                {
                    // save mapping
                    _mappingKnittingRangeKey[key] = localizedKnittingRange.Key;

                    // overwrite item in target table with source item
                    sourceKnittingRange.CopyTo(targetTableKnittingRange[key], false);

                    // The target's sub-items under this main index are all removed, then each
                    // source sub-item is cloned, localized and added under its own source key,
                    // with an identity mapping.
                    var subItemsToRemove = sourceTableKnittingRange.GetSubItems(sourceKnittingRange.MainIndex);
                    foreach (var itemToRemove in targetTableKnittingRange.GetSubItems(localizedKnittingRange.MainIndex))
                    {
                        targetTableKnittingRange.Remove(itemToRemove.Key);
                    }

                    foreach (var subItem in subItemsToRemove)
                    {
                        // save mapping
                        _mappingKnittingRangeKey[subItem.Key] = subItem.Key;
                        var localizedSubItem = subItem.PhxClone();
                        LocalizeDependentItems(sourceTableKnittingRange, targetTableKnittingRange, subItem,
                            localizedSubItem);

                        targetTableKnittingRange.Add(localizedSubItem);
                    }

                    // The overwritten target item is fetched again and its references localized,
                    // because CopyTo carried over the source table's keys.
                    localizedKnittingRange = targetTableKnittingRange[key];
                    LocalizeDependentItems(sourceTableKnittingRange, targetTableKnittingRange, sourceKnittingRange,
                        localizedKnittingRange);

                    return localizedKnittingRange.Key;
                }

                // create new item with new key in target table
                localizedKnittingRange.Key = targetTableKnittingRange.GetNextFreeMainKey();
                _mappingKnittingRangeKey[key] = localizedKnittingRange.Key;
            }
            else
            {
                // use original key
                localizedKnittingRange.Key = key;

                // save mapping
                _mappingKnittingRangeKey[key] = localizedKnittingRange.Key;
            }

            // The main item is added before its sub-items, whose keys are derived from the main
            // item's key.
            targetTableKnittingRange.Add(localizedKnittingRange);

            // Sub-items are found by the main number of the source key; each gets a new key built
            // from the target main item's main number and the sub-item's SubIndex, so when the
            // main item was moved to a new key, for example, its sub-items move with it and keep
            // their SubIndex.
            foreach (var subItem in sourceTableKnittingRange.GetSubItems(key.GetKnittingRangeTypeMainNumber()))
            {
                var localizedSubItem = subItem.PhxClone();
                localizedSubItem.Key = key.CreateKnittingRangeKey(localizedKnittingRange.Key.GetKnittingRangeTypeMainNumber(), subItem.SubIndex);

                // save mapping
                _mappingKnittingRangeKey[subItem.Key] = localizedSubItem.Key;

                LocalizeDependentItems(sourceTableKnittingRange, targetTableKnittingRange, subItem,
                    localizedSubItem);

                targetTableKnittingRange.Add(localizedSubItem);
            }

            return localizedKnittingRange.Key;
        }

        /// <summary>
        /// Rewrites every reference on the target item, which still carries source-table keys from
        /// the clone or from CopyTo, into a key of the matching target table;
        /// sourceTableItemKnittingRange is only used to reach the source project for pattern
        /// elements and color arrangements.
        /// </summary>
        private void LocalizeDependentItems(ITableRefKnittingRange sourceTableKnittingRange,
            ITableRefKnittingRange targetTableKnittingRange,
            ITableItemRefKnittingRange sourceTableItemKnittingRange,
            ITableItemRefKnittingRange targetTableItemKnittingRange)
        {
            // Color keys go through LocalizeColorTableItem and then through _mappingColorKey as
            // well, so if the returned key has an entry there, that entry replaces it.
            if (targetTableItemKnittingRange.YarnColorKey.Key != 0)
            {
                targetTableItemKnittingRange.YarnColorKey = LocalizeColorTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                    targetTableKnittingRange.GradingData.PatternProject.TableColor, Key16.Empty, Key16.Empty,
                    targetTableItemKnittingRange.YarnColorKey);

                if (_mappingColorKey.TryGetValue(targetTableItemKnittingRange.YarnColorKey, out var colorKey))
                {
                    targetTableItemKnittingRange.YarnColorKey = colorKey;
                }
            }

            // The three additional yarn colors follow the same two-step remapping as the main yarn
            // color.
            if (targetTableItemKnittingRange.AdditionalYarnColor1Key.Key != 0)
            {
                targetTableItemKnittingRange.AdditionalYarnColor1Key = LocalizeColorTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                    targetTableKnittingRange.GradingData.PatternProject.TableColor, Key16.Empty, Key16.Empty,
                    targetTableItemKnittingRange.AdditionalYarnColor1Key);

                if (_mappingColorKey.TryGetValue(targetTableItemKnittingRange.AdditionalYarnColor1Key, out var colorKey))
                {
                    targetTableItemKnittingRange.AdditionalYarnColor1Key = colorKey;
                }
            }

            if (targetTableItemKnittingRange.AdditionalYarnColor2Key.Key != 0)
            {
                targetTableItemKnittingRange.AdditionalYarnColor2Key = LocalizeColorTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                    targetTableKnittingRange.GradingData.PatternProject.TableColor,
                    Key16.Empty, Key16.Empty, targetTableItemKnittingRange.AdditionalYarnColor2Key);

                if (_mappingColorKey.TryGetValue(targetTableItemKnittingRange.AdditionalYarnColor2Key, out var colorKey))
                {
                    targetTableItemKnittingRange.AdditionalYarnColor2Key = colorKey;
                }
            }

            if (targetTableItemKnittingRange.AdditionalYarnColor3Key.Key != 0)
            {
                targetTableItemKnittingRange.AdditionalYarnColor3Key = LocalizeColorTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableColor,
                    targetTableKnittingRange.GradingData.PatternProject.TableColor,
                    Key16.Empty, Key16.Empty, targetTableItemKnittingRange.AdditionalYarnColor3Key);

                if (_mappingColorKey.TryGetValue(targetTableItemKnittingRange.AdditionalYarnColor3Key, out var colorKey))
                {
                    targetTableItemKnittingRange.AdditionalYarnColor3Key = colorKey;
                }
            }

            // The condition is the constant false, so any set HeightByMeasurementKey becomes null
            // and no measurement is localized.
            if (targetTableItemKnittingRange.HeightByMeasurementKey != null)
            {
                targetTableItemKnittingRange.HeightByMeasurementKey = false /* targetTableKnittingRange.GradingData.PatternProject.ProjectKind == PatternProjectKind.FacadeProject: other version */
                    ? LocalizeMeasurementTableItem(
                        sourceTableKnittingRange.GradingData.TableMeasurement[
                            targetTableItemKnittingRange.HeightByMeasurementKey.Value],
                        sourceTableKnittingRange.GradingData.TableMeasurement,
                        targetTableKnittingRange.GradingData.TableMeasurement)
                    : (Key16?)null;
            }

            // As with the measurement key, the constant false condition clears any set
            // HeightByFormulaKey to null.
            if (targetTableItemKnittingRange.HeightByFormulaKey != null)
            {
                targetTableItemKnittingRange.HeightByFormulaKey = false /* targetTableKnittingRange.GradingData.PatternProject.ProjectKind == PatternProjectKind.FacadeProject: other version */
                    ? LocalizeFormulaTableItem(
                        sourceTableKnittingRange.GradingData.TableFormula[
                            targetTableItemKnittingRange.HeightByFormulaKey.Value],
                        sourceTableKnittingRange.GradingData.TableMeasurement,
                        sourceTableKnittingRange.GradingData.TableFormula,
                        targetTableKnittingRange.GradingData.TableMeasurement,
                        targetTableKnittingRange.GradingData.TableFormula)
                    : (Key16?)null;
            }

            // Stitch densities go through the rescaling localizer above, using the grading data of
            // both tables.
            if (targetTableItemKnittingRange.StitchDensityKey.Key != 0)
            {
                targetTableItemKnittingRange.StitchDensityKey = LocalizeStitchDensityTableItem(
                    sourceTableKnittingRange.GradingData.TableStitchDensity,
                    targetTableKnittingRange.GradingData.TableStitchDensity,
                    targetTableItemKnittingRange.StitchDensityKey);
            }

            // The module is found in the source project's module collection; FillId is only
            // replaced when both the host and the localized module exist, keeping
            // KnittingTechnology and MirrorKind and taking the unflagged key.
            if (targetTableItemKnittingRange.FillId.IsKey)
            {
                var fillId = sourceTableKnittingRange.GradingData.ShapeCollection.PatternProject.ModuleCollection
                    .GetModuleRegionHost(targetTableItemKnittingRange.FillId.Key);

                if (fillId != null)
                {
                    var localizedModule = LocalizeLocalizedKnittingElement(fillId.Module,
                        targetTableKnittingRange.GradingData.ShapeCollection.PatternProject.ModuleCollection);

                    if (localizedModule != null)
                    {
                        targetTableItemKnittingRange.FillId = new UnionKeKeyOrId(localizedModule.Key.UnFlaggedKey,
                            targetTableItemKnittingRange.FillId.KnittingTechnology, targetTableItemKnittingRange.FillId.MirrorKind);
                    }
                }
            }

            //fill pattern element
            if (targetTableItemKnittingRange.FillPatternElementKeyOrId.IsKey)
            {
                var fillPatternElement =
                    targetTableItemKnittingRange.FillPatternElementKeyOrId;

                // The first pattern element of the source item's own project with an equal key is
                // taken; if none is found or localization returns null, the key is left as it was.
                var pattern = sourceTableItemKnittingRange.Table.GradingData.ShapeCollection.PatternProject
                    .PatternElementCollection.PatternElements.FirstOrDefault(itm => itm.Key.Equals(fillPatternElement.Key));

                if (pattern != null)
                {
                    var localizedPattern = LocalizeLocalizedPatternElement(pattern,
                        targetTableKnittingRange.GradingData.ShapeCollection.PatternProject.PatternElementCollection);

                    if (localizedPattern != null)
                    {
                        targetTableItemKnittingRange.FillPatternElementKeyOrId = localizedPattern.Key;
                    }
                }
            }

            //localize the stich lenght items
            if (targetTableItemKnittingRange.StitchLengthFrontKey.Key != Key16.Empty.Key)
            {
                // Unlike colors, the result of stitch-length localization is used directly,
                // without a further mapping lookup.
                targetTableItemKnittingRange.StitchLengthFrontKey = LocalizeStitchLengthTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                    targetTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                    Key16.Empty, Key16.Empty, targetTableItemKnittingRange.StitchLengthFrontKey);
            }

            if (targetTableItemKnittingRange.StitchLengthRearKey.Key != Key16.Empty.Key)
            {
                targetTableItemKnittingRange.StitchLengthRearKey = LocalizeStitchLengthTableItem(
                    sourceTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                    targetTableKnittingRange.GradingData.PatternProject.TableStitchLength,
                    Key16.Empty, Key16.Empty, targetTableItemKnittingRange.StitchLengthRearKey);
            }

            // Control Data
            foreach (var controlData in targetTableItemKnittingRange.ControlDataValues)
            {
                // Each control-data kind is cast to its writable interface and its key localized;
                // other kinds are left unchanged.
                switch (controlData.Kind)
                {
                    case ControlDataKind.CA:
                        var controlDataColorArrangement = (IControlDataCARw)controlData;

                        // A null key means no color arrangement is referenced; the key is only
                        // replaced when the arrangement is found in the source project and its
                        // localization returns an item.
                        if (controlDataColorArrangement.Key != null)
                        {
                            var colorArrangement = sourceTableItemKnittingRange.Table.GradingData.ShapeCollection.PatternProject
                                .ColorArrangementCollection.GetColorArrangement(controlDataColorArrangement.Key.Value);

                            if (colorArrangement != null)
                            {
                                var localizedColorArrangement = LocalizeLocalizedColorArrangement(
                                    colorArrangement,
                                    targetTableKnittingRange.GradingData.ShapeCollection.PatternProject
                                        .ColorArrangementCollection);

                                if (localizedColorArrangement != null)
                                {
                                    controlDataColorArrangement.SetKey(localizedColorArrangement.Key);
                                }
                            }
                        }

                        break;
                    case ControlDataKind.TakeDownMain:
                        var controlDataTakeDownMain = (IControlDataTakeDownMainRw)controlData;

                        if (controlDataTakeDownMain.Key != null)
                        {
                            // Take-down main values are set through SetKeyOrValue using the Key of
                            // the localized result, while the auxiliary and carriage-speed entries
                            // below take the returned key through SetKey.
                            controlDataTakeDownMain.SetKeyOrValue(LocalizeTakeDownMainTableItem(
                                sourceTableKnittingRange.GradingData.PatternProject.TableTakeDownMain,
                                targetTableKnittingRange.GradingData.PatternProject.TableTakeDownMain,
                                Key16.Empty, Key16.Empty, controlDataTakeDownMain.Key.Value).Key);
                        }

                        break;
                    case ControlDataKind.TakeDownAuxiliary:
                        var controlDataTakeDownAuxiliary = (IControlDataTakeDownAuxiliaryRw)controlData;

                        if (controlDataTakeDownAuxiliary.Key != null)
                        {
                            controlDataTakeDownAuxiliary.SetKey(LocalizeTakeDownAuxiliaryTableItem(
                                sourceTableKnittingRange.GradingData.PatternProject.TableTakeDownAuxiliary,
                                targetTableKnittingRange.GradingData.PatternProject.TableTakeDownAuxiliary,
                                Key16.Empty, Key16.Empty, controlDataTakeDownAuxiliary.Key.Value));
                        }

                        break;
                    case ControlDataKind.CarriageSpeed:
                        var controlDataCarriageSpeed = (IControlDataCarriageSpeedRw)controlData;

                        if (controlDataCarriageSpeed.Key != null)
                        {
                            controlDataCarriageSpeed.SetKey(LocalizeCarriageSpeedTableItem(
                                sourceTableKnittingRange.GradingData.PatternProject.TableCarriageSpeed,
                                targetTableKnittingRange.GradingData.PatternProject.TableCarriageSpeed,
                                Key16.Empty, Key16.Empty, controlDataCarriageSpeed.Key.Value));
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Localizes the <see cref="ITableRefGradingPoint"/>.
        /// </summary>
        /// <param name="sourceTableGradingPoint">
        /// The source-<see cref="ITableRefGradingPoint"/>.
        /// </param>
        /// <param name="targetTableGradingPoint">
        /// The target-<see cref="ITableRefGradingPoint"/>.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// The new <see cref="Key16"/>.
        /// </returns>
        private Key16 LocalizeGradingPointTableItem([NotNull] ITableRefGradingPoint sourceTableGradingPoint,
            [NotNull] ITableRefGradingPoint targetTableGradingPoint,
            Key16 key)
        {
            // A zero key returns Key16.Empty, not the key passed in.
            if (key.Key == 0)
                return Key16.Empty;

            // The clone is added to the target; the source item is never modified.
            var localizedGradingPoint = sourceTableGradingPoint[key].PhxClone();

            //item with same key exists in both tables
            if (targetTableGradingPoint.ContainsKey(key))
            {
                // Unlike the other tables, there is no equality check: a key present in the target
                // either reuses an earlier mapping or always gets a new key.
                if (_mappingGradingPointKey.TryGetValue(key, out var localizedKey))
                {
                    localizedGradingPoint.Key = localizedKey;
                    return localizedGradingPoint.Key;
                }

                // create new item with new key in target table
                localizedGradingPoint.Key = targetTableGradingPoint.GetNextFreeMainKey();
                _mappingGradingPointKey[key] = localizedGradingPoint.Key;
            }
            else
            {
                localizedGradingPoint.Key = key;
                _mappingGradingPointKey[key] = localizedGradingPoint.Key;
            }

            targetTableGradingPoint.Add(localizedGradingPoint);
            // The fabric piece key is looked up through the mapping's indexer, so that fabric
            // piece must already have been localized in this run.
            localizedGradingPoint.FabricPieceKey = _mappingFabricPieceKey[localizedGradingPoint.FabricPieceKey];

            // The shape-type control id is reset to Guid.Empty on the imported copy.
            localizedGradingPoint.ShapeTypeControlId = Guid.Empty;
            return localizedGradingPoint.Key;
        }

        /// <summary>
        /// Updates the dependency reference keys for all imported grading points, since newly created keys cannot be set in the constructor.
        /// </summary>
        /// <param name="targetGradingPointTable">
        /// The target grading point table.
        /// </param>
        /// <param name="addedFabricPieceKeys">
        /// The added fabric piece keys.
        /// </param>
        private void ReorganizeGradingPoints([NotNull] ITableRefGradingPoint targetGradingPointTable,
            [NotNull] List<Key16> addedFabricPieceKeys)
        {
            // Only grading points whose fabric piece is in the list of newly added fabric pieces
            // are rewritten; grading points already in the target keep their dependencies.
            foreach (var gradingPoint in targetGradingPointTable.Where(gp => addedFabricPieceKeys.Contains(gp.FabricPieceKey)))
            {
                // The dependencies are copied into a list first, so the loop runs over a fixed
                // snapshot.
                foreach (var gpd in gradingPoint.Dependencies.ToList())
                {
                    // Each of the five optional grading-point references is replaced only if it
                    // has a value and the mapping has an entry for it; unmapped references keep
                    // their key.
                    if (gpd.KindAxisGradingPoint1 != null)
                    {
                        if (_mappingGradingPointKey.TryGetValue(gpd.KindAxisGradingPoint1.Value, out var newKey))
                        {
                            gpd.KindAxisGradingPoint1 = newKey;
                        }
                    }
                    if (gpd.KindAxisGradingPoint2 != null)
                    {
                        if (_mappingGradingPointKey.TryGetValue(gpd.KindAxisGradingPoint2.Value, out var newKey))
                        {
                            gpd.KindAxisGradingPoint2 = newKey;
                        }
                    }
                    if (gpd.KindMirrorGradingPointAxis != null)
                    {
                        if (_mappingGradingPointKey.TryGetValue(gpd.KindMirrorGradingPointAxis.Value, out var newKey))
                        {
                            gpd.KindMirrorGradingPointAxis = newKey;
                        }
                    }
                    if (gpd.KindMirrorGradingPointMirrored != null)
                    {
                        if (_mappingGradingPointKey.TryGetValue(gpd.KindMirrorGradingPointMirrored.Value, out var newKey))
                        {
                            gpd.KindMirrorGradingPointMirrored = newKey;
                        }
                    }
                    if (gpd.KindPositionGradingPoint != null)
                    {
                        if (_mappingGradingPointKey.TryGetValue(gpd.KindPositionGradingPoint.Value, out var newKey))
                        {
                            gpd.KindPositionGradingPoint = newKey;
                        }
                    }
                }
            }
        }
    }
}
