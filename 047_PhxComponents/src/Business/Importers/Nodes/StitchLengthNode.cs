namespace Phx.Components.Business.Importers.Nodes
{
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Translation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Implements the import node for stitch length values
    /// </summary>
    internal sealed class StitchLengthNode : NodeBase
    {
        /// <summary>
        /// Holds all imported stitch length items.
        /// </summary>
        private readonly List<StitchLengthItem> items = new List<StitchLengthItem>();

        /// <summary>
        /// Adds a new stitch length item to the internal item list.
        /// </summary>
        /// <param name="index">Index of the stitch length item</param>
        /// <param name="value">Stitch length value of the item</param>
        /// <param name="npgkIndex">IndexNPGK of the stitch length item</param>
        /// <param name="isProtect">Specifies whether the item is protected</param>
        /// <param name="description">Sets the description of the item</param>
        public void Add(ushort index, ushort value, ushort npgkIndex, bool isProtect, string description)
        {
            // Items keep their insertion order and are not merged. Duplicates of an Index
            // overwrite each other in the collection overload and create separate entries in the
            // project overload.
            this.items.Add(new StitchLengthItem() { Index = index, Value = value, NPGKIndex = npgkIndex, IsProtect = isProtect, Description = description });
        }

        /// <summary>
        /// Writes the imported stitch length information back.
        /// </summary>
        /// <param name="patternCollection">Reference to the pattern collection in which data has to be written</param>
        /// <param name="singlePatterns">Reference to a list of <see cref="ISinglePatternData"/>-objects in which data has to be written</param>
        /// <returns>Value whether the importing was successful</returns>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            ITableRefStitchLength targetTable = patternCollection.PatternProject.TableStitchLength;

            // Two or more existing single patterns take the per-pattern path below; zero or one
            // takes the else path, which writes only the first entry of singlePatterns and can
            // fall back to the main node.
            int countSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

            // Only this gauge's value is written. Values stored for other gauges on the same node
            // are left as they are.
            byte gaugeId = patternCollection.MachineData.Attrib.Gauges.GaugeId;
            // This is the project's unit. The value is stored by the setup's unit
            // (IsMMValuesInSetup), so a mismatch only raises the warning and the value is never
            // converted.
            bool isMMValues = patternCollection.PatternConfiguration.IsStitchLengthInMM;

            // All single pattern usages information exists in setup?
            if (countSinglePatterns > 1)
            {
                // Write all data for each single pattern...
                foreach (StitchLengthItem sourceItem in this.items)
                {
                    // Items form the outer loop, so each imported item is applied to every single
                    // pattern before the next item.
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        // search for existing index item
                        ITableItemRefStitchLength existingIndex = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthType.Index && item.NpIndex == sourceItem.Index && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        // With several single patterns, an index with no matching table item is
                        // skipped for that pattern. No new table entry is created here.
                        if (existingIndex != null)
                        {
                            ITableItemRefNodeStitchLength existingNode = existingIndex.Nodes.FirstOrDefault(tableItemRefNodeStitchLength => tableItemRefNodeStitchLength.SinglePatternKey.Key == singlePattern.Key.Key);

                            if (existingNode != null)
                            {
                                // search for existing gauge value
                                IStitchLengthGaugeNpMmValue existingGauge = existingNode.GaugeNpMmValues.FirstOrDefault(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId == gaugeId);

                                // create gauge item if it's not available
                                if (existingGauge == null)
                                {
                                    existingGauge = existingNode.CreateGaugeNpMmValue(gaugeId);
                                    existingNode.AddGaugeNpMmValue(existingGauge);
                                }

                                // Show warning if units (mm/pct) don't match and message box is not shown
                                if (isMMValues != IsMMValuesInSetup && !IsDifferentUnitMessageDone)
                                {
                                    string message = TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString();
                                    PhxMessageBox.Show(message, TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);

                                    // Setting the flag keeps the warning to one box per import
                                    // rather than one per item and pattern, as long as the flag
                                    // stays set.
                                    IsDifferentUnitMessageDone = true;
                                }

                                // check whether the value has to be written to mm or nrry
                                if (IsMMValuesInSetup)
                                {
                                    // Only one of MmValue and NpValue is set. The other keeps
                                    // whatever it held before.
                                    existingGauge.MmValue = sourceItem.Value;
                                }
                                else
                                {
                                    existingGauge.NpValue = sourceItem.Value;
                                }

                                // Write group reference key
                                if (sourceItem.NPGKIndex != 0)
                                {
                                    ITableItemRefStitchLengthGroup npgkReference = patternCollection.PatternProject.TableStitchLengthGroup.FirstOrDefault(tableItemRefStitchLengthGroup => tableItemRefStitchLengthGroup.NpgkIndex == sourceItem.NPGKIndex);

                                    if (npgkReference != null)
                                    {
                                        // The group key lives on the index item, not the node, so
                                        // it is shared by all single patterns. When several
                                        // patterns run for one item, the last write wins.
                                        existingIndex.TableItemStitchLengthGroupKey = npgkReference.Key;
                                    }
                                }

                                // Write is protect flag and description
                                existingNode.IsProtect = sourceItem.IsProtect;
                                // An empty or null description never clears the existing one.
                                if (!string.IsNullOrEmpty(sourceItem.Description))
                                {
                                    existingNode.Description = sourceItem.Description;
                                }

                                // Remove the node if it is equal to main node
                                if (!existingNode.IsDifferentToMainNode(existingIndex.MainNode))
                                {
                                    // Only nodes that differ from the main node are kept. This
                                    // check runs after every field is written, so a node becomes
                                    // redundant only when the imported values equal the main
                                    // node's.
                                    existingIndex.RemoveNode(existingNode);
                                }
                            }
                            else
                            {
                                ITableItemRefNodeStitchLength newStitchLengthNode = existingIndex.CreateNode(singlePattern.Key);

                                // create gauge item if it's not available
                                IStitchLengthGaugeNpMmValue existingGauge = newStitchLengthNode.GaugeNpMmValues.FirstOrDefault(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId == gaugeId);

                                if (existingGauge == null)
                                {
                                    existingGauge = newStitchLengthNode.CreateGaugeNpMmValue(gaugeId);
                                    newStitchLengthNode.AddGaugeNpMmValue(existingGauge);
                                }

                                // Show warning if units (mm/pct) don't match and message box is not shown
                                if (isMMValues != IsMMValuesInSetup && !IsDifferentUnitMessageDone)
                                {
                                    string message = TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString();
                                    PhxMessageBox.Show(message, TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);

                                    IsDifferentUnitMessageDone = true;
                                }

                                // check whether the value has to be written to mm or nrry
                                if (IsMMValuesInSetup)
                                {
                                    existingGauge.MmValue = sourceItem.Value;
                                }
                                else
                                {
                                    existingGauge.NpValue = sourceItem.Value;
                                }

                                // Write group reference key
                                if (sourceItem.NPGKIndex != 0)
                                {
                                    ITableItemRefStitchLengthGroup npgkReference = patternCollection.PatternProject.TableStitchLengthGroup.FirstOrDefault(tableItemRefStitchLengthGroup => tableItemRefStitchLengthGroup.NpgkIndex == sourceItem.NPGKIndex);

                                    if (npgkReference != null)
                                    {
                                        existingIndex.TableItemStitchLengthGroupKey = npgkReference.Key;
                                    }
                                }

                                // Write is protect flag and description
                                newStitchLengthNode.IsProtect = sourceItem.IsProtect;
                                if (!string.IsNullOrEmpty(sourceItem.Description))
                                {
                                    newStitchLengthNode.Description = sourceItem.Description;
                                }

                                // Add node
                                if (newStitchLengthNode.IsDifferentToMainNode(existingIndex.MainNode))
                                {
                                    // The new node is attached only when it overrides something.
                                    // Otherwise it is dropped, and the main node keeps serving
                                    // this pattern.
                                    existingIndex.AddNode(newStitchLengthNode);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null result, from an empty array, means nothing is written at all.
                ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();

                if (singlePattern != null)
                {
                    foreach (StitchLengthItem sourceItem in this.items)
                    {
                        // search for existing index item
                        ITableItemRefStitchLength existingIndex = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthType.Index && item.NpIndex == sourceItem.Index && (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));

                        // If no item is used by this single pattern, fall back to one used
                        // anywhere in the project or marked as coming from a setup.
                        if (existingIndex == null)
                        {
                            // search for existing index item (not single pattern specific)
                            existingIndex = targetTable.FirstOrDefault(item => item.ItemType == TableItemStitchLengthType.Index && item.NpIndex == sourceItem.Index && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key) || item.IsInSetup));
                        }

                        if (existingIndex != null)
                        {
                            ITableItemRefNodeStitchLength existingNode = existingIndex.Nodes.FirstOrDefault(tableItemRefNodeStitchLength => tableItemRefNodeStitchLength.SinglePatternKey.Key == singlePattern.Key.Key);

                            // An existing per-pattern node is updated. Otherwise the main node is
                            // written below, so no new node is created on this path.
                            if (existingNode != null)
                            {
                                // search for existing gauge value
                                IStitchLengthGaugeNpMmValue existingGauge = existingNode.GaugeNpMmValues.FirstOrDefault(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId == gaugeId);

                                // create gauge item if it's not available
                                if (existingGauge == null)
                                {
                                    existingGauge = existingNode.CreateGaugeNpMmValue(gaugeId);
                                    existingNode.AddGaugeNpMmValue(existingGauge);
                                }

                                // Show warning if units (mm/pct) don't match and message box is not shown
                                if (isMMValues != IsMMValuesInSetup && !IsDifferentUnitMessageDone)
                                {
                                    string message = TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString();
                                    PhxMessageBox.Show(message, TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);

                                    IsDifferentUnitMessageDone = true;
                                }

                                // check whether the value has to be written to mm or nrry
                                if (IsMMValuesInSetup)
                                {
                                    existingGauge.MmValue = sourceItem.Value;
                                }
                                else
                                {
                                    existingGauge.NpValue = sourceItem.Value;
                                }

                                // Write group reference key
                                if (sourceItem.NPGKIndex != 0)
                                {
                                    ITableItemRefStitchLengthGroup npgkReference = patternCollection.PatternProject.TableStitchLengthGroup.FirstOrDefault(tableItemRefStitchLengthGroup => tableItemRefStitchLengthGroup.NpgkIndex == sourceItem.NPGKIndex);

                                    if (npgkReference != null)
                                    {
                                        existingIndex.TableItemStitchLengthGroupKey = npgkReference.Key;
                                    }
                                }

                                // Write is protect flag and description
                                existingNode.IsProtect = sourceItem.IsProtect;
                                if (!string.IsNullOrEmpty(sourceItem.Description))
                                {
                                    existingNode.Description = sourceItem.Description;
                                }

                                // Remove the node if it is equal to main node
                                if (!existingNode.IsDifferentToMainNode(existingIndex.MainNode))
                                {
                                    existingIndex.RemoveNode(existingNode);
                                }
                            }
                            else
                            {
                                // the main node must be overwritten
                                existingNode = existingIndex.MainNode;

                                // create gauge item if it's not available
                                IStitchLengthGaugeNpMmValue existingGauge = existingNode.GaugeNpMmValues.FirstOrDefault(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId == gaugeId);

                                if (existingGauge == null)
                                {
                                    existingGauge = existingNode.CreateGaugeNpMmValue(gaugeId);
                                    existingNode.AddGaugeNpMmValue(existingGauge);
                                }

                                // Show warning if units (mm/pct) don't match and message box is not shown
                                if (isMMValues != IsMMValuesInSetup && !IsDifferentUnitMessageDone)
                                {
                                    string message = TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString();
                                    PhxMessageBox.Show(message, TranslationManager.Translation["Warning"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);

                                    IsDifferentUnitMessageDone = true;
                                }

                                // check whether the value has to be written to mm or nrry
                                if (IsMMValuesInSetup)
                                {
                                    // No redundancy check follows for the main node, since it is
                                    // the reference the other nodes are compared against.
                                    existingGauge.MmValue = sourceItem.Value;
                                }
                                else
                                {
                                    existingGauge.NpValue = sourceItem.Value;
                                }

                                // Write group reference key
                                if (sourceItem.NPGKIndex != 0)
                                {
                                    ITableItemRefStitchLengthGroup npgkReference = patternCollection.PatternProject.TableStitchLengthGroup.FirstOrDefault(tableItemRefStitchLengthGroup => tableItemRefStitchLengthGroup.NpgkIndex == sourceItem.NPGKIndex);

                                    if (npgkReference != null)
                                    {
                                        existingIndex.TableItemStitchLengthGroupKey = npgkReference.Key;
                                    }
                                }

                                // Write is protect flag and description
                                existingNode.IsProtect = sourceItem.IsProtect;
                                if (!string.IsNullOrEmpty(sourceItem.Description))
                                {
                                    existingNode.Description = sourceItem.Description;
                                }
                            }
                        }
                    }
                }
            }

            // Reports success even when items found no matching table entry and were skipped.
            return true;
        }

        /// <summary>
        /// Writes the imported stitch length information back.
        /// </summary>
        /// <param name="patternProjectData">Reference to the pattern data in which data has to be written</param>
        /// <returns>Value whether the importing was successful</returns>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            ITableRefStitchLength targetTable = patternProjectData.TableStitchLength;
            // Without a pattern collection there is no machine data, so gauge id 1 is used.
            byte gaugeId = patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 1;

            foreach (StitchLengthItem sourceItem in this.items)
            {
                ITableItemRefStitchLength createdItem = targetTable.CreateItem();

                createdItem.Key = targetTable.GetNextFreeKey();
                createdItem.NpIndex = sourceItem.Index;

                IStitchLengthGaugeNpMmValue newGauge = createdItem.MainNode.CreateGaugeNpMmValue(gaugeId);

                // Both units receive the raw value. This path performs no unit check and shows no
                // warning, unlike the collection overload.
                newGauge.NpValue = sourceItem.Value;
                newGauge.MmValue = sourceItem.Value;
                createdItem.MainNode.AddGaugeNpMmValue(newGauge);
                createdItem.MainNode.IsProtect = sourceItem.IsProtect;
                // The group key is built straight from NPGKIndex, including 0. It is not looked up
                // in the group table.
                createdItem.TableItemStitchLengthGroupKey = new Key16(sourceItem.NPGKIndex);
                // Unlike the collection overload, the description is copied even when it is empty
                // or null.
                createdItem.MainNode.Description = sourceItem.Description;
                // The collection overload only matches items of type Index, so this type is
                // required for later imports to find the entry.
                createdItem.ItemType = TableItemStitchLengthType.Index;
                // With IsInSetup set, the lookups in the collection overload match this entry even
                // when no pattern marks its key as used.
                createdItem.IsInSetup = true;

                targetTable.Add(createdItem);
            }

            return true;
        }

        /// <summary>
        /// Implements stitch length importer items
        /// </summary>
        private struct StitchLengthItem
        {
            /// <summary>
            /// Gets or sets the index of the stitch length value
            /// </summary>
            public ushort Index;

            /// <summary>
            /// Gets or sets the stitch length value
            /// </summary>
            public ushort Value;

            /// <summary>
            /// Gets or sets the NP group of the stitch length value
            /// </summary>
            public ushort NPGKIndex;

            /// <summary>
            /// Gets or sets a value indicating whether the value is protect from automatic optimization run
            /// </summary>
            public bool IsProtect;

            /// <summary>
            /// Gets or sets a string containing a description of the value
            /// </summary>
            public string Description;
        }
    }
}
