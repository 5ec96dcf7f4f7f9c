/*
 * Reads and writes one cycle table item as an XML element and replays its recorded changes for
 * undo and redo. Process takes a recorded task and either sets one cycle property through its
 * setter or adds or removes an override node, using the old value for undo and the new value
 * otherwise. Save writes the settings that differ from their defaults as attributes, then the main
 * node, the override nodes and the base data as child elements. Load reads the same layout back,
 * records problems in FileReportWriter, and fills the main node, the override dictionary and the
 * base data.
 */
using System;
using System.Data;
using Phx.Components.Data.PatternData.Pattern;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.Tables
{
    internal partial class TableItemRefCycle
    {
        /// <summary>
        /// Replays one recorded task. The task's Property value decides the branch: a
        /// TableItemRefCycleProperties value sets one field, and a TableItemRefNodesChangeType
        /// value changes the node collection.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class runs first, so the base properties are handled there; this method
            // only adds the cycle-specific cases.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefCycleProperties property)
            {
                switch (property)
                {
                    case TableItemRefCycleProperties.ItemType:
                        // Undo restores OldValue and redo applies NewValue. For example, a task
                        // recorded as Direct to Counter sets ItemType back to Direct on undo. The
                        // assignment goes through the public setter, so the setter's checks and
                        // change events run as well.
                        ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemCycleType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemCycleType>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefCycleProperties.RSIndex:
                        RSIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefCycleProperties.CounterName:
                        CounterName = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefCycleProperties.MinValue:
                        MinValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefCycleProperties.MaxValue:
                        MaxValue = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefCycleProperties.CycleBehavior:
                        CycleBehavior = processType == ProcessType.Undo ? ((IDataTaskRef<CycleBehaviorType>)dataTaskRef).OldValue : ((IDataTaskRef<CycleBehaviorType>)dataTaskRef).NewValue;
                        return;
                    // A cycle property with no case here is treated as an error rather than
                    // ignored.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (dataTaskRef.Property is TableItemRefNodesChangeType changeProperty)
            {
                switch (changeProperty)
                {
                    case TableItemRefNodesChangeType.Added:
                        // A task with no node attached changes nothing.
                        if (null != ((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).NewValue)
                        {
                            // Undoing an addition removes the node that was added, and redoing it
                            // adds the node again.
                            if (processType == ProcessType.Undo)
                                RemoveNode(((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).NewValue);
                            else
                                AddNode(((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).NewValue);
                        }
                        return;
                    case TableItemRefNodesChangeType.Removed:
                        if (null != ((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).OldValue)
                        {
                            // Undoing a removal puts the removed node back, and redoing it removes
                            // the node again.
                            if (processType == ProcessType.Undo)
                                AddNode(((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).OldValue);
                            else
                                RemoveNode(((IDataTaskRef<TableItemRefNodeCycle>)dataTaskRef).OldValue);
                        }
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Saves with the override nodes included.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return Save(schema, targetNode, true);
        }

        // ReSharper disable once CognitiveComplexity
        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // The schema supplies the format version to write for this kind of data.
            int targetVersion = schema[StorageDataIdentifier.dataset032];

            switch (targetVersion)
            {
                // -1 means this data is not written at all, so the caller gets null and adds
                // nothing.
                case -1:
                    return null;
                case 2:
                    // Each attribute is written only when it differs from its default. For
                    // example, with min and max both equal to 1, t4 and t5 are left out, and Load
                    // then keeps the field defaults. Changing a default therefore changes how
                    // files without these attributes are read.
                    if (itemType != TableItemCycleType.Direct)
                        targetNode.SetAttributeValue("t0", itemType);

                    if (rsIndex != null)
                        targetNode.SetAttributeValue("t1", rsIndex);

                    if (!String.IsNullOrEmpty(counterName))
                        targetNode.SetAttributeValue("t2", counterName);

                    if (cycleBehavior != CycleBehaviorType.RowHeightCycle)
                        targetNode.SetAttributeValue("t3", cycleBehavior);

                    if (minValue != MinValueDefault)
                        targetNode.SetAttributeValue("t4", minValue);

                    if (maxValue != MaxValueDefault)
                        targetNode.SetAttributeValue("t5", maxValue);

                    // The main node is always written, as the n0 child element.
                    targetNode.Add(mainNode.Save(schema, new YElement("n0")));

                    // The per-single-pattern override nodes are written only when the caller asks
                    // for them, each as an n1 child element.
                    if (isWithSubNodes)
                        foreach (TableItemRefNodeCycle node in nodes.Values)
                            targetNode.Add(node.Save(schema, new YElement("n1")));

                    // The base-class data is written as its own pb child element.
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute "v" is stamped only when something else was written,
                    // so an element left empty stays empty.
                    if ((targetNode.HasAttributes) || (targetNode.HasElements))
                        targetNode.SetAttributeValue("v", targetVersion);

                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + targetVersion);
            }

            // An element with attributes (including "v") goes back to the caller; one without any
            // attributes yields null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        // ReSharper disable once CognitiveComplexity
        public override bool Load(YElement node)
        {
            // The version attribute picks which layout to parse; -1 is the value given when no
            // usable version is found.
            int loadVersion = node.VersionAttribute();

            switch (loadVersion)
            {
                case -1:
                    // A node without a usable version is reported as a wrong node, and the load
                    // fails.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                    // Walks the attributes in file order. An attribute that cannot be read, or
                    // that is unknown, is reported as a warning and skipped, and the field keeps
                    // its previous value.
                    for (var kind = node.AttribIteratorXmlKindFirst(); kind != System.Xml.Linq.XmlKind.Unknown; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case System.Xml.Linq.XmlKind.VersionAttribute:
                                break;
                            case System.Xml.Linq.XmlKind.PTyAttribute:
                                // The enum is parsed from its text name.
                                if (!node.AttribIteratorValue(out string aTy) || !Enum.TryParse(aTy, out itemType))
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                            case System.Xml.Linq.XmlKind.PTrAttribute:
                                if (!node.AttribIteratorValue(out string aTr))
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                else
                                {
                                    // An empty value clears the index to null. A non-empty value
                                    // must parse as a ushort, otherwise a warning is reported and
                                    // the old index is kept.
                                    if (!String.IsNullOrEmpty(aTr))
                                    {
                                        if (!ushort.TryParse(aTr, out ushort maTr))
                                            FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                        else
                                            rsIndex = maTr;
                                    }
                                    else
                                        rsIndex = null;
                                }
                                break;
                            case System.Xml.Linq.XmlKind.PNmAttribute:
                                // Unlike the other attributes, an unreadable counter name is
                                // reported as an error, although the load goes on.
                                if (!node.AttribIteratorValue(out counterName))
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case System.Xml.Linq.XmlKind.PCyAttribute:
                                if (!node.AttribIteratorValue(out string aCy) || !Enum.TryParse(aCy, out cycleBehavior))
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                            case System.Xml.Linq.XmlKind.PLoAttribute:
                                // Min and max are read straight into their fields, not through the
                                // setters, so no transaction task or change event is produced.
                                if (!node.AttribIteratorValue(out minValue))
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                            case System.Xml.Linq.XmlKind.PHiAttribute:
                                if (!node.AttribIteratorValue(out maxValue))
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Walks the child elements. A child element that fails to load aborts the
                    // whole load with false, and an unknown child element is only warned about.
                    for (System.Xml.Linq.XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != System.Xml.Linq.XmlKind.Unknown; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case System.Xml.Linq.XmlKind.RowNode:
                                // Loads the main node in place; the main node was created in the
                                // constructor.
                                if (!mainNode.Load(element))
                                    return false;
                                break;
                            case System.Xml.Linq.XmlKind.DataReferenceNode:
                                // An override node needs a "t2" attribute holding its Key16
                                // single-pattern key. If it is missing or cannot be parsed, the
                                // load fails.
                                if (element.Attribute("t2") == null || !Key16.TryParse(element.Attribute("t2")?.Value, out Key16 xmlKey16Value))
                                    return false;

                                TableItemRefNodeCycle newNode = (TableItemRefNodeCycle)CreateNode(xmlKey16Value);
                                if (!newNode.Load(element))
                                    return false;
                                // The node is stored through the indexer, not AddNode. A repeated
                                // key therefore overwrites the earlier node, and no transaction
                                // task, relocation or collection event happens here.
                                nodes[newNode.SinglePatternKey] = newNode;
                                break;
                            case System.Xml.Linq.XmlKind.ParameterBaseNode:
                                if (!base.Load(element))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // A Direct item type is not kept after loading. It is switched to CycleSwitch
                    // through the setter, so this change does go through the transaction task and
                    // the change events.
                    if (itemType == TableItemCycleType.Direct)
                        ItemType = TableItemCycleType.CycleSwitch;

                    break;
                default:
                    // An unsupported version is reported as an error, but Load still returns true,
                    // with nothing read from the node.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
