/*
 * Holds one pattern-bound entry of a stitch length group: a description and two nullable short
 * correction values, tied to a single pattern key. Each property setter records an undo/redo task,
 * marks the owning group modified, raises NodeChanged and publishes a TableItemModifyMessage, in
 * that order. Process replays recorded tasks through the same setters. Save and Load map the
 * fields to XML attributes for storage version 1, and the comparison methods decide whether two
 * nodes, or this node and a main node, hold the same values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableItemRefNodeStitchLengthGroup : TableItemRefNodeBase, ITableItemRefNodeStitchLengthGroup
    {
        /// <summary>
        /// Owning group. It can be null, so every use goes through ?. and quietly does nothing, or
        /// yields null, when there is no owner. Relocate replaces it.
        /// </summary>
        private TableItemRefStitchLengthGroup tableItemStitchLengthGroup;

        private string    description;
        /// <summary>
        /// Null means "not set". Save omits null values, and IsDifferentToMainNode never treats a
        /// null value on this node as a difference.
        /// </summary>
        private short?    npCorrectionValue;
        private short?    mmCorrectionValue;

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// The constructor leaves description and both correction values null. InitDefaults or Load
        /// must run to give them values.
        /// </summary>
        public TableItemRefNodeStitchLengthGroup(TableItemRefStitchLengthGroup tableItemStitchLengthGroup, Key16 singlePatternKey)
        {
            this.tableItemStitchLengthGroup = tableItemStitchLengthGroup;
            this.singlePatternKey = singlePatternKey;
        }

        public event EventHandler<EventArgs<TableItemRefNodeStitchLengthGroupProperties>> NodeChanged
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        [CanBeNull]
        internal TableItemRefStitchLengthGroup TableItemStitchLengthGroup
        {
            get { return tableItemStitchLengthGroup; }
        }

        /// <summary>
        /// After these defaults Save writes no t1, because the description is empty, but still
        /// writes t2 and t3 as 0, since 0 is not null.
        /// </summary>
        internal void InitDefaults()
        {
            description = string.Empty;
            npCorrectionValue = 0;
            mmCorrectionValue = 0;
        }

        #region ITableItemRefNodeStitchLengthGroup
        public string Description
        {
            get { return description; }
            set
            {
                // Ordinal string inequality, so a case-only change counts as a change and is
                // recorded. The task is added before assignment so it captures the old value for
                // undo.
                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefNodeStitchLengthGroupProperties.Description);
                    description = value;
                    tableItemStitchLengthGroup?.SetModified();
                    FireChangedEvent(TableItemRefNodeStitchLengthGroupProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public short? NpCorrectionValue
        {
            get { return npCorrectionValue; }
            set
            {
                // Lifted int? comparison: null equals null, but null against 0 differs. Going from
                // null to 0 is therefore recorded and raises events.
                if ((int?)npCorrectionValue != (int?)value)
                {
                    AddTransactionTask(npCorrectionValue, value, TableItemRefNodeStitchLengthGroupProperties.NpCorrectionValue);
                    npCorrectionValue = value;
                    tableItemStitchLengthGroup?.SetModified();
                    FireChangedEvent(TableItemRefNodeStitchLengthGroupProperties.NpCorrectionValue);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public short? MmCorrectionValue
        {
            get { return mmCorrectionValue; }
            set
            {
                if ((int?)mmCorrectionValue != (int?)value)
                {
                    AddTransactionTask(mmCorrectionValue, value, TableItemRefNodeStitchLengthGroupProperties.MmCorrectionValue);
                    mmCorrectionValue = value;
                    tableItemStitchLengthGroup?.SetModified();
                    FireChangedEvent(TableItemRefNodeStitchLengthGroupProperties.MmCorrectionValue);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Returns null when there is no owner, table, project or pattern collection. Otherwise it
        /// returns the first pattern from all orders whose Key.Key equals this node's key, or null
        /// if none matches.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            PatternProjectData patternProject = tableItemStitchLengthGroup?.Table?.PatternProject;
            if (patternProject == null)
            {
                return null;
            }

            PatternCollection patternCollectionData = patternProject.PatternCollection;
            if (patternCollectionData == null)
            {
                return null;
            }

            return patternCollectionData.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }
        #endregion

        #region TableItemRefNodeBase
        public override PatternProjectData PatternProject
        {
            get { return tableItemStitchLengthGroup?.Table?.PatternProject; }
        }

        /// <summary>
        /// The cast throws InvalidCastException for other implementations of the interface. The
        /// description is copied only when non-empty, unless withEmptyDescription is set. Both
        /// correction values are copied even when null. All copies go through the target's setters,
        /// so they create transaction tasks and fire events on the target.
        /// </summary>
        public void CopyTo(ITableItemRefNodeStitchLengthGroup target, bool withEmptyDescription)
        {
            var targetNode = (TableItemRefNodeStitchLengthGroup)target;
            if (!string.IsNullOrEmpty(description) || withEmptyDescription)
            {
                target.Description = description;
            }

            targetNode.NpCorrectionValue = npCorrectionValue;
            targetNode.MmCorrectionValue = mmCorrectionValue;
        }

        /// <summary>
        /// Only values that are set on this node can make it differ. For example, if this node's
        /// npCorrectionValue is null and the main node has 5, that field is not a difference.
        /// Descriptions are compared by ordinal comparison of their translated texts, looked up by
        /// GID.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            var nodeStitchLengthGroup = (TableItemRefNodeStitchLengthGroup)mainNodeBase;

            if (description != null && String.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(nodeStitchLengthGroup.description)) != 0)
            {
                return true;
            }

            if (npCorrectionValue != null && (int?)npCorrectionValue != (int?)(nodeStitchLengthGroup.npCorrectionValue))
            {
                return true;
            }

            if (mmCorrectionValue != null && (int?)mmCorrectionValue != (int?)(nodeStitchLengthGroup.mmCorrectionValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike IsDifferentToMainNode, both correction values must match exactly, including null
        /// against null.
        /// </summary>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            return IsEqualInternal(other, true);
        }

        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            return IsEqualInternal(other, false);
        }
        #endregion

        /// <summary>
        /// Only swaps the owner. No transaction task, modified flag or event is produced.
        /// </summary>
        internal void Relocate(TableItemRefStitchLengthGroup modifyEnqueue)
        {
            this.tableItemStitchLengthGroup = modifyEnqueue;
        }

        private void FireChangedEvent(TableItemRefNodeStitchLengthGroupProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthGroupProperties>(property));
        }

        /// <summary>
        /// Does nothing when no TransactionManagerAccess instance exists.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            // A null or differently typed other node is never equal.
            if (!(other is TableItemRefNodeStitchLengthGroup itemCmp))
            {
                return false;
            }

            if ((int?)itemCmp.npCorrectionValue != (int?)npCorrectionValue)
            {
                return false;
            }

            if ((int?)itemCmp.mmCorrectionValue != (int?)mmCorrectionValue)
            {
                return false;
            }

            // The description is compared last and only on request, using the shared description
            // comparison rather than ordinal equality.
            if (withDescription && !TableItemCompareExtension.CompareDescriptions(Description, itemCmp.Description))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Undo applies the task's OldValue, and any other process type applies NewValue. Because
        /// the values pass through the public setters, a replay fires events, marks the owner
        /// modified and may record a new task if a transaction is open. A property from another
        /// enum type is ignored. An unlisted value of this enum throws.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            if (property is TableItemRefNodeStitchLengthGroupProperties propEnum)
            {
                switch (propEnum)
                {
                    case TableItemRefNodeStitchLengthGroupProperties.Description:
                        // The cast assumes the task was created with string values, matching what
                        // the Description setter records.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeStitchLengthGroupProperties.NpCorrectionValue:
                        NpCorrectionValue = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeStitchLengthGroupProperties.MmCorrectionValue:
                        MmCorrectionValue = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // -1 from the schema means this dataset is not stored, so nothing is written and null
            // is returned.
            int modeVersion = schema[StorageDataIdentifier.dataset278];
            if (modeVersion == -1)
            {
                return null;
            }

#pragma warning disable 0162
            switch (modeVersion)
            {
                case 1:
                    // A zero key is treated as "no pattern" and is not written.
                    if (singlePatternKey.Key != 0) targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
                    if (!string.IsNullOrEmpty(description)) targetNode.SetAttributeValue("t1", description);
                    if (npCorrectionValue != null) targetNode.SetAttributeValue("t2", npCorrectionValue);
                    if (mmCorrectionValue != null) targetNode.SetAttributeValue("t3", mmCorrectionValue);
                    // The version attribute is written only when something else is present. For
                    // example, with key 0, an empty description and both values null, nothing is
                    // written and the method returns null below. Existing child elements on
                    // targetNode also trigger the version attribute.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", modeVersion);
                    }

                    break;
                default:
                    // Versions other than 1 are rejected with an exception rather than returning
                    // null.
                    throw new VersionNotFoundException(GetType().FullName + ": " + modeVersion);
            }
#pragma warning restore 0162
            // A null result tells the caller there is nothing to keep for this node.
            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        public bool Load(YElement node)
        {
            // -1 means the node has no version attribute, which is reported as a wrong node.
            int version = node.VersionAttribute();
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

#pragma warning disable 0162
            switch (version)
            {
                default:
                    // Unsupported versions are reported and loading stops without touching any
                    // field.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
                case 1:
                    // Walks all attributes in order. A value that fails to parse is reported, and
                    // the loop moves on, so the method still returns true. Fields are assigned
                    // directly, bypassing the setters, so loading records no tasks, fires no
                    // events and does not mark the owner modified.
                    for (var attrEnum = node.AttribIteratorXmlKindFirst(); attrEnum != XmlKind.End; attrEnum = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrEnum)
                        {
                            // The version attribute is already handled above, and t4 is accepted
                            // but carries nothing this node keeps.
                            case XmlKind.v:
                            case XmlKind.t4:
                                break;
                            case XmlKind.t0: // Pattern
                                // The field itself is the out argument, so whatever the call
                                // assigns on failure replaces the stored key. The correction
                                // values below parse into locals instead, and keep their previous
                                // value on failure.
                                if (!node.AttribIteratorValue(out singlePatternKey))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrEnum, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                break;
                            case XmlKind.t1: // Description
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                break;
                            case XmlKind.t2: // NpCorrectionValue
                                if (!node.AttribIteratorValue(out short npValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrEnum, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                npCorrectionValue = npValue;
                                break;
                            case XmlKind.t3: // MmCorrectionValue
                                if (!node.AttribIteratorValue(out short mmValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrEnum, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                mmCorrectionValue = mmValue;
                                break;
                            default:
                                // Unknown attributes do not fail the load. They only add a warning
                                // to the file report.
                                FileReportWriter.AddWarning(node.Name.LocalName, attrEnum, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
            }
#pragma warning restore
            return true;
        }
    }
}
