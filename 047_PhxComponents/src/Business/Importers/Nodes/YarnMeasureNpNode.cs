/*
 * Writes collected (front, rear, wheel number, active) tuples into the yarn measure Np table. In
 * the single-pattern path, the nodes of the given patterns are first removed from every table
 * item. Then each tuple and pattern pair gets a new node. The node goes on the first item that has
 * no node for that pattern, or on a newly created item. Front and rear stitch length keys come
 * from the stitch length entries whose Np index matches and which that pattern uses. In the
 * project path, each tuple becomes its own setup item, and stitch lengths are matched by Np index
 * alone.
 */
using System.Collections.Generic;
namespace Phx.Components.Business.Importers.Nodes
{
    internal sealed class YarnMeasureNpNode : NodeBase
    {
        /// <summary>
        /// Tuples compare by value, so adding (1, 2, 3, true) twice stores it once.
        /// </summary>
        public void Add((ushort, ushort, byte, bool) item)
        {
            if (!items.Contains(item))
            {
                items.Add(item);
            }
        }

        public IEnumerable<(ushort, ushort, byte, bool)> Items => items;
        public override bool WriteData(Phx.Components.Data.PatternData.Pattern.IPatternCollection patternCollection, Phx.Components.Data.PatternData.Pattern.ISinglePatternData[] singlePatterns)
        {
            Phx.Components.Data.PatternData.Tables.ITableRefYarnMeasureNp targetYarnMeasureNpTable = patternCollection.PatternProject.TableYarnMeasureNp;
            Phx.Components.Data.PatternData.Tables.ITableRefStitchLength stitchLengthTable = patternCollection.PatternProject.TableStitchLength;

            // clear Single Patterns
            foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYarnMeasureNp targetItem in targetYarnMeasureNpTable)
            {
                // Clearing first means a pattern has no node anywhere when the loop below starts,
                // so the free-item search begins from the first table item.
                foreach (Phx.Components.Data.PatternData.Pattern.ISinglePatternData singlePattern in singlePatterns)
                {
                    targetItem.RemoveNode(singlePattern);
                }
            }

            foreach ((ushort, ushort, byte, bool) sourceItem in items)
            {
                foreach (Phx.Components.Data.PatternData.Pattern.ISinglePatternData singlePattern in singlePatterns)
                {
                    // For one pattern and two tuples with a table holding item A, the first tuple
                    // goes to A. A then has a node for that pattern, so the second tuple gets a
                    // new item with the next free key.
                    Phx.Components.Data.PatternData.Tables.ITableItemRefNodesProviderBase<Phx.Components.Data.PatternData.Tables.ITableItemRefNodeYarnMeasureNp> targetItemYarnMeasureNp = targetYarnMeasureNpTable
                        .FirstOrDefault(tableItemRefYarnMeasureNp => tableItemRefYarnMeasureNp.Nodes.All(tableItemRefNodeYarnMeasureNp => tableItemRefNodeYarnMeasureNp.SinglePatternKey.Key != singlePattern.Key.Key))
                        ?? targetYarnMeasureNpTable.CreateItem(targetYarnMeasureNpTable.GetNextFreeKey());

                    Phx.Components.Data.PatternData.Tables.ITableItemRefNodeYarnMeasureNp targetTableItemRefNodeYarnMeasureNp = targetItemYarnMeasureNp.CreateNode(singlePattern.Key);

                    // StitchLengthFront
                    Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength? sourceStitchLength = stitchLengthTable
                        .FirstOrDefault(itemRefStitchLength => (int?)itemRefStitchLength.NpIndex == sourceItem.Item1 && singlePattern.UsedInformation.IsTableKeyUsed(Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, itemRefStitchLength.Key));

                    // If no used stitch length has the front Np index, this code leaves the front
                    // key unset.
                    if (sourceStitchLength != null)
                    {
                        targetTableItemRefNodeYarnMeasureNp.StitchLengthKeyFront = sourceStitchLength.Key;
                    }

                    // StitchLengthRear
                    sourceStitchLength = stitchLengthTable
                        .FirstOrDefault(itemRefStitchLength => (int?)itemRefStitchLength.NpIndex == sourceItem.Item2 && singlePattern.UsedInformation.IsTableKeyUsed(Phx.Components.Data.PatternData.Tables.TableKind.StitchLength, itemRefStitchLength.Key));

                    // The rear key is resolved the same way, but with the tuple's second value.
                    if (sourceStitchLength != null)
                    {
                        targetTableItemRefNodeYarnMeasureNp.StitchLengthKeyRear = sourceStitchLength.Key;
                    }

                    targetTableItemRefNodeYarnMeasureNp.WheelNumber = sourceItem.Item3;
                    targetTableItemRefNodeYarnMeasureNp.IsActive = sourceItem.Item4;
                    targetItemYarnMeasureNp.AddNode(targetTableItemRefNodeYarnMeasureNp);
                }
            }
            return true;
        }

        /// <summary>
        /// Nothing is cleared here, and each tuple always produces a new item with its own key.
        /// </summary>
        public override bool WriteData(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData)
        {
            Phx.Components.Data.PatternData.Tables.ITableRefYarnMeasureNp targetYarnMeasureNpTable = patternProjectData.TableYarnMeasureNp;
            Phx.Components.Data.PatternData.Tables.ITableRefStitchLength stitchLengthTable = patternProjectData.TableStitchLength;

            foreach ((ushort, ushort, byte, bool) sourceItem in items)
            {
                Phx.Components.Data.PatternData.Tables.ITableItemRefYarnMeasureNp newItem = targetYarnMeasureNpTable.CreateItem();
                newItem.Key = targetYarnMeasureNpTable.GetNextFreeKey();
                newItem.MainNode.WheelNumber = sourceItem.Item3;
                newItem.MainNode.IsActive = sourceItem.Item4;

                // StitchLengthFront
                Phx.Components.Data.PatternData.Tables.ITableItemRefStitchLength? sourceStitchLength = stitchLengthTable
                    .FirstOrDefault(tableItemRefStitchLength => (int?)tableItemRefStitchLength.NpIndex == sourceItem.Item1);

                if (sourceStitchLength != null)
                {
                    newItem.MainNode.StitchLengthKeyFront = sourceStitchLength.Key;
                }

                // StitchLengthRear
                sourceStitchLength = stitchLengthTable
                    .FirstOrDefault(tableItemRefStitchLength => (int?)tableItemRefStitchLength.NpIndex == sourceItem.Item2);

                if (sourceStitchLength != null)
                {
                    newItem.MainNode.StitchLengthKeyRear = sourceStitchLength.Key;
                }

                // Marking the item as part of setup distinguishes it from items that belong to
                // single patterns.
                newItem.IsInSetup = true;
                targetYarnMeasureNpTable.Add(newItem);
            }

            return true;
        }

        //(front: ushort, rear: ushort, wheelnumber: byte, active: bool)
        private readonly List<(ushort, ushort, byte, bool)> items = [];
    }
}
