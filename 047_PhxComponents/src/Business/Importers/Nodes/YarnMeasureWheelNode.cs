/*
 * Collects yarn measure wheel items and yarn items during an import and writes them into the
 * target tables. The Add methods run first to fill the buffers. One of the two WriteData overloads
 * then copies the buffered items either into an existing pattern collection, as per-single-pattern
 * nodes or main-node values, or into a fresh pattern project, where new items are created and
 * marked as in setup. Yarn carriers are re-linked by turning the source carrier key into an enum
 * name and matching it against the yarn carrier table of the target order.
 * WriteAdditionalAsconFiles copies up to two side files into each single pattern's working
 * directory and then deletes the source files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes
{
    /// <summary>
    /// A node for the yarn measure wheels in the setup.
    /// </summary>
    internal sealed class YarnMeasureWheelNode : NodeBase
    {
        /// <summary>
        /// Buffered wheel items in insertion order, which is the order both WriteData overloads
        /// write them in; this list is filled only through Add, so it holds no repeated item.
        /// </summary>
        private readonly List<ITableItemRefYarnMeasureWheel> items = new List<ITableItemRefYarnMeasureWheel>();

        /// <summary>
        /// Buffered yarn items; only the pattern-project overload of WriteData writes them, and
        /// each one gets a fresh key there.
        /// </summary>
        private readonly List<ITableItemRefYarn> yarnItems = new List<ITableItemRefYarn>();

        /// <summary>
        /// Adds the yarn measure wheel item, if it is not added yet.
        /// </summary>
        /// <param name="item">The yarn measure wheel item to add.</param>
        public void Add(ITableItemRefYarnMeasureWheel item)
        {
            // List.Contains uses the item type's equality, which is reference equality unless the
            // type overrides Equals, so adding the same instance twice keeps one entry; the check
            // is linear in the list size.
            if (!this.items.Contains(item))
            {
                this.items.Add(item);
            }
        }

        /// <summary>
        /// Adds the yarn item to the yarn table.
        /// </summary>
        /// <param name="item">The yarn item to add.</param>
        public void AddYarn(ITableItemRefYarn item)
        {
            // Same de-duplication as Add: a repeat of a yarn item that is already stored is
            // ignored.
            if (!this.yarnItems.Contains(item))
            {
                this.yarnItems.Add(item);
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public IEnumerable<ITableItemRefYarnMeasureWheel> Items => this.items;

        /// <summary>
        /// Gets the single yarn items.
        /// </summary>
        /// <value>The yarn items.</value>
        public IEnumerable<ITableItemRefYarn> YarnItems => this.yarnItems;

        /// <summary>
        /// Writes the data to the specific table.
        /// </summary>
        /// <param name="patternCollection">The pattern collection.</param>
        /// <param name="singlePatterns">The single patterns.</param>
        public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns)
        {
            // All changes go to the project-level wheel table shared by every pattern in the
            // collection; differences per pattern live in nodes keyed by single pattern.
            ITableRefYarnMeasureWheel targetTable = patternCollection.PatternProject.TableYarnMeasureWheel;

            int existingPatternsCount = CountExistingSinglePatterns(patternCollection);

            foreach (ITableItemRefYarnMeasureWheel sourceItem in items)
            {
                // With more than one existing single pattern, each given pattern gets its own
                // node, so the shared main node is not changed for the others; with one or none,
                // the values of the first given pattern may go straight into the main node.
                if (existingPatternsCount > 1)
                {
                    // Finding the matching global item in the target global table.
                    foreach (ISinglePatternData singlePattern in singlePatterns)
                    {
                        ITableRefYc tableYciOfOrder = singlePattern.Order.TableYc;
                        // Matches by the inner key value; if the table has no item with that key,
                        // one is created from the source key.
                        ITableItemRefYarnMeasureWheel targetItem = targetTable.FirstOrDefault(item =>
                            item.Key.Key == sourceItem.Key.Key) ?? targetTable.CreateItem(sourceItem.Key);

                        // Finding the matching node in the target global item.
                        ITableItemRefNodeYarnMeasureWheel targetNode = targetItem.Nodes.FirstOrDefault(
                            tableItemRefNodeYarnMeasureWheel => tableItemRefNodeYarnMeasureWheel.SinglePatternKey.Key ==
                                                                singlePattern.Key.Key);

                        // An existing node for this pattern is overwritten with the values of the
                        // source main node.
                        if (targetNode != null)
                        {
                            targetNode.Correction = sourceItem.MainNode.Correction;
                            targetNode.Description = sourceItem.MainNode.Description;
                            // The byte cast keeps only the low eight bits of the key in the
                            // default unchecked context. Undefined (the other version's NA) means no carrier, and the node's
                            // carrier key is then left unchanged.
                            YarnCarrierNameProvider.AsconYarnCarrier ycNumber =
                                (YarnCarrierNameProvider.AsconYarnCarrier)(byte)sourceItem.MainNode.YYarnCarrierKey.Key;
                            if (ycNumber != YarnCarrierNameProvider.AsconYarnCarrier.Undefined)
                            {
                                // The carrier is found by name in the yarn carrier table of this
                                // pattern's order, using the enum name without its first character
                                // and with every L and R removed; if no carrier has that name, the
                                // node keeps its previous carrier key.
                                ITableItemRefYc targetYc = tableYciOfOrder.FirstOrDefault(tableItemRefYc =>
                                    tableItemRefYc.YarnCarrierSintralName ==
                                    ycNumber.ToString().Substring(1).Replace("L", string.Empty).Replace("R", string.Empty));
                                if (targetYc != null)
                                {
                                    targetNode.YYarnCarrierKey = targetYc.Key;
                                }
                            }

                            // A YCU number of zero is treated as not set and leaves the target
                            // value as it was.
                            byte ycUNumber = sourceItem.MainNode.YCUNumber;
                            if (ycUNumber != 0)
                            {
                                targetNode.YCUNumber = ycUNumber;
                            }

                            // After the update, a node equal to the main node carries no override
                            // and is removed, so only patterns that differ keep a node.
                            if (!targetNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.RemoveNode(targetNode);
                            }
                        }
                        else
                        {
                            // A new node is filled first and added only if it differs from the
                            // main node; otherwise it is dropped and the pattern uses the values
                            // of the main node.
                            targetNode = targetItem.CreateNode(singlePattern.Key);
                            targetNode.Correction = sourceItem.MainNode.Correction;
                            targetNode.Description = sourceItem.MainNode.Description;
                            // Carrier and YCU handling match the existing-node case above,
                            // including leaving the key unchanged when no carrier name matches.
                            YarnCarrierNameProvider.AsconYarnCarrier ycNumber =
                                (YarnCarrierNameProvider.AsconYarnCarrier)(byte)sourceItem.MainNode.YYarnCarrierKey.Key;
                            if (ycNumber != YarnCarrierNameProvider.AsconYarnCarrier.Undefined)
                            {
                                ITableItemRefYc targetYc = tableYciOfOrder.FirstOrDefault(tableItemRefYc =>
                                    tableItemRefYc.YarnCarrierSintralName == ycNumber.ToString()[1..]
                                    .Replace("L", string.Empty).Replace("R", string.Empty));
                                if (targetYc != null)
                                {
                                    targetNode.YYarnCarrierKey = targetYc.Key;
                                }
                            }

                            byte ycUNumber = sourceItem.MainNode.YCUNumber;
                            if (ycUNumber != 0)
                            {
                                targetNode.YCUNumber = ycUNumber;
                            }

                            if (targetNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.AddNode(targetNode);
                            }
                        }
                    }
                }
                else
                {
                    // Normal single pattern based copying.
                    ISinglePatternData singlePattern = singlePatterns.FirstOrDefault();
                    // Only the first given single pattern is used in this branch; an empty array
                    // skips the source item entirely.
                    if (singlePattern != null)
                    {
                        ITableRefYc tableYciOfOrder = singlePattern.Order.TableYc;
                        ITableItemRefYarnMeasureWheel targetItem = targetTable.FirstOrDefault(item =>
                            item.Key.Key == sourceItem.Key.Key) ?? targetTable.CreateItem(sourceItem.Key);

                        ITableItemRefNodeYarnMeasureWheel targetNode = targetItem.Nodes.FirstOrDefault(
                            tableItemRefNodeYarnMeasureWheel => tableItemRefNodeYarnMeasureWheel.SinglePatternKey.Key ==
                                                                singlePattern.Key.Key);
                        // If the pattern already has its own node, the node is updated and removed
                        // again when it matches the main node, as in the multi-pattern case.
                        if (targetNode != null)
                        {
                            targetNode.Correction = sourceItem.MainNode.Correction;
                            targetNode.Description = sourceItem.MainNode.Description;
                            YarnCarrierNameProvider.AsconYarnCarrier ycNumber =
                                (YarnCarrierNameProvider.AsconYarnCarrier)(byte)sourceItem.MainNode.YYarnCarrierKey.Key;
                            if (ycNumber != YarnCarrierNameProvider.AsconYarnCarrier.Undefined)
                            {
                                ITableItemRefYc targetYc = tableYciOfOrder.FirstOrDefault(tableItemRefYc =>
                                    tableItemRefYc.YarnCarrierSintralName ==
                                    ycNumber.ToString().Substring(1).Replace("L", string.Empty).Replace("R", string.Empty));
                                if (targetYc != null)
                                {
                                    targetNode.YYarnCarrierKey = targetYc.Key;
                                }
                            }

                            byte ycUNumber = sourceItem.MainNode.YCUNumber;
                            if (ycUNumber != 0)
                            {
                                targetNode.YCUNumber = ycUNumber;
                            }

                            if (!targetNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.RemoveNode(targetNode);
                            }
                        }
                        else
                        {
                            // Without a pattern node the values are written straight into the main
                            // node, so they apply to every pattern that has no node of its own.
                            targetItem.MainNode.Correction = sourceItem.MainNode.Correction;
                            targetItem.MainNode.Description = sourceItem.MainNode.Description;

                            YarnCarrierNameProvider.AsconYarnCarrier ycNumber =
                                (YarnCarrierNameProvider.AsconYarnCarrier)(byte)sourceItem.MainNode.YYarnCarrierKey.Key;
                            if (ycNumber != YarnCarrierNameProvider.AsconYarnCarrier.Undefined)
                            {
                                // Same name rule as above: first character dropped, every L and R
                                // removed.
                                ITableItemRefYc targetYc = tableYciOfOrder.FirstOrDefault(tableItemRefYc =>
                                    tableItemRefYc.YarnCarrierSintralName ==
                                    ycNumber.ToString()[1..].Replace("L", string.Empty).Replace("R", string.Empty));
                                if (targetYc != null)
                                {
                                    targetItem.MainNode.YYarnCarrierKey = targetYc.Key;
                                }
                            }

                            byte ycUNumber = sourceItem.MainNode.YCUNumber;
                            if (ycUNumber != 0)
                            {
                                targetItem.MainNode.YCUNumber = ycUNumber;
                            }
                        }
                    }
                }
            }

            // Always reports success; items whose carrier cannot be matched are still written,
            // only without a new carrier key.
            return true;
        }

        /// <summary>
        /// Writes the specified tables data of a pattern project.
        /// </summary>
        /// <param name="patternProjectData">The pattern project.</param>
        public override bool WriteData(IPatternProjectData patternProjectData)
        {
            // The yarn carrier table of the first order serves as the root pattern's table; if the
            // project has no pattern collection or no order, nothing is written and true is still
            // returned.
            IOrderData firstOrder = patternProjectData.PatternCollection?.Orders.FirstOrDefault();

            if (firstOrder != null)
            {
                ITableRefYc targetTableYciOfRootPattern = firstOrder.TableYc;
                ITableRefYarnMeasureWheel targetTable = patternProjectData.TableYarnMeasureWheel;
                ITableRefYarn targetTableYarn = patternProjectData.TableYarn;

                foreach (ITableItemRefYarnMeasureWheel yarnMeasureWheelItem in this.items)
                {
                    // Here every buffered item becomes a new table item; the source key and wheel
                    // number are copied as they are, with no lookup for an existing item of that
                    // key.
                    var newYarnMeasureWheelItem = targetTable.CreateItem();
                    newYarnMeasureWheelItem.Key = yarnMeasureWheelItem.Key;
                    newYarnMeasureWheelItem.YarnMeasureWheelNumber = yarnMeasureWheelItem.YarnMeasureWheelNumber;
                    // Main-Node
                    newYarnMeasureWheelItem.MainNode.Correction = yarnMeasureWheelItem.MainNode.Correction;
                    newYarnMeasureWheelItem.MainNode.Description = yarnMeasureWheelItem.MainNode.Description;

                    // As in the other overload, only the low byte of the key selects the enum
                    // value; for example, a key of 261 gives 5.
                    YarnCarrierNameProvider.AsconYarnCarrier ycNumber =
                        (YarnCarrierNameProvider.AsconYarnCarrier)(byte)yarnMeasureWheelItem.MainNode.YYarnCarrierKey.Key;
                    if (ycNumber != YarnCarrierNameProvider.AsconYarnCarrier.Undefined)
                    {
                        ITableItemRefYc targetYc;
                        string hannoverYcNumber = ycNumber.ToString();
                        // Here the carrier is matched by number, not by name: the trimmed enum
                        // name is turned into a byte key by GetYarnCarrierNumber and looked up
                        // among the root table's keys.
                        byte yarnCarrierKey = YarnCarrierNameProvider.GetYarnCarrierNumber(hannoverYcNumber[1..]
                            .Replace("R", string.Empty).Replace("L", string.Empty));
                        targetYc = targetTableYciOfRootPattern.FirstOrDefault(tableItemRefYc =>
                            tableItemRefYc.Key.Key == yarnCarrierKey);
                        // A missing carrier is created with that key and added, so the wheel item
                        // always gets a carrier reference when the enum value is not Undefined.
                        if (targetYc == null)
                        {
                            targetYc = targetTableYciOfRootPattern.CreateItem();
                            targetYc.Key = new Key16(yarnCarrierKey);
                            targetTableYciOfRootPattern.Add(targetYc);
                        }

                        // The stored name only drops the first character and keeps any L or R, so
                        // it can differ from the name used for the key; the name of an existing
                        // carrier is overwritten as well.
                        targetYc.YarnCarrierSintralName = hannoverYcNumber[1..];

                        newYarnMeasureWheelItem.MainNode.YYarnCarrierKey = targetYc.Key;
                    }

                    byte ycUNumber = yarnMeasureWheelItem.MainNode.YCUNumber;
                    if (ycUNumber != 0)
                    {
                        newYarnMeasureWheelItem.MainNode.YCUNumber = ycUNumber;
                    }

                    newYarnMeasureWheelItem.IsInSetup = true;
                    targetTable.Add(newYarnMeasureWheelItem);
                }

                foreach (ITableItemRefYarn yarnMeasureWheelItem in this.yarnItems)
                {
                    ITableItemRefYarn newYarnMeasureWheelItem = targetTableYarn.CreateItem();
                    // Yarn items get a fresh key from the target table instead of their source
                    // key; the key is assigned before CopyTo is called with false.
                    newYarnMeasureWheelItem.Key = targetTableYarn.GetNextFreeKey();
                    yarnMeasureWheelItem.CopyTo(newYarnMeasureWheelItem, false);
                    targetTableYarn.Add(newYarnMeasureWheelItem);
                }
            }
            // True whether or not anything was written.
            return true;
        }

        /// <summary>
        /// This writes the extra files for the yarn measure wheel (if they were read).
        /// </summary>
        /// <param name="singlePatterns">The single patterns where they should be for now.</param>
        /// <param name="asconMasterPieceFilePath">The asconFile path of the master piece.</param>
        /// <param name="asconCorrectionFilePath">The asconFile path of the whole division file.</param>
        public void WriteAdditionalAsconFiles(ISinglePatternData[] singlePatterns, string asconMasterPieceFilePath, string asconCorrectionFilePath)
        {
            // Each single pattern receives its own copy of each given file, named by its knit
            // program and placed in the project's working directory; the directory and file name
            // are joined by plain concatenation, with no separator added.
            foreach (ISinglePatternData singlePattern in singlePatterns)
            {
                if (!string.IsNullOrEmpty(asconMasterPieceFilePath))
                {
                    // Overwrite is true, so an existing file of that name is replaced.
                    File.Copy(asconMasterPieceFilePath, singlePattern.PatternProject.WorkingDirectory + singlePattern.KnitProgram.AsconMasterPieceFileName, true);
                    // KnitProgramCreated is called after each copy, so it runs twice for a pattern
                    // when both paths are given.
                    singlePattern.KnitProgram.KnitProgramCreated();
                }

                if (!string.IsNullOrEmpty(asconCorrectionFilePath))
                {
                    File.Copy(asconCorrectionFilePath, singlePattern.PatternProject.WorkingDirectory + singlePattern.KnitProgram.AsconCorrectionFileName, true);
                    singlePattern.KnitProgram.KnitProgramCreated();
                }
            }

            // Deleting the original working files.
            if (!string.IsNullOrEmpty(asconMasterPieceFilePath))
            {
                // The source files are deleted only after all copies are made; with an empty
                // pattern array they are deleted without being copied, and if a copy throws, the
                // deletes are not reached.
                File.Delete(asconMasterPieceFilePath);
            }

            if (!string.IsNullOrEmpty(asconCorrectionFilePath))
            {
                File.Delete(asconCorrectionFilePath);
            }
        }
    }
}
