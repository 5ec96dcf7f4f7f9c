/*
 * Holds a description and four nullable short correction values for one pattern, keyed by
 * singlePatternKey, under a TableItemRefPresserFootCorrection parent. Each property setter records
 * an undo task with the old and new value, stores the value, marks the parent modified, raises
 * NodeChanged and publishes a TableItemModifyMessage. Process replays those tasks back through the
 * same setters. InitDefaults, Load and Relocate write fields directly, so none of these side
 * effects happen for them. Save and Load map the fields to attributes t0 to t5 plus a version
 * attribute v. The comparison methods skip any field that is null on this node.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableItemRefNodePresserFootCorrection : TableItemRefNodeBase,
        ITableItemRefNodePresserFootCorrection
    {
        /// <summary>
        /// Parent item, reached for SetModified, FindSinglePattern and PatternProject; every use
        /// goes through ?., so a null parent is tolerated and just skips those steps.
        /// </summary>
        private TableItemRefPresserFootCorrection tableItemPresserFootCorrection;
        
        private string description;

        /// <summary>
        /// Backing store for NodeChanged; the add and remove accessors forward to it and
        /// FireChangedEvent raises it.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Only stores the parent and key; all values stay null until InitDefaults, Load or the
        /// setters assign them.
        /// </summary>
        public TableItemRefNodePresserFootCorrection(TableItemRefPresserFootCorrection tableItemPresserFootCorrection, Key16 singlePatternKey)
        {
            this.tableItemPresserFootCorrection = tableItemPresserFootCorrection;
            this.singlePatternKey = singlePatternKey;
        }
        public event EventHandler<EventArgs<TableItemRefNodePresserFootCorrectionProperties>> NodeChanged
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        [CanBeNull]
        internal TableItemRefPresserFootCorrection TableItemPresserFootCorrection
        {
            get => tableItemPresserFootCorrection;
        }


        /// <summary>
        /// Assigns fields directly, so no undo task, modified mark or event is produced. The
        /// corrections become 0 rather than null, which makes all four take part in
        /// IsDifferentToMainNode afterwards.
        /// </summary>
        internal void InitDefaults()
        {
            description = string.Empty;
            wPresserFootDownCorrectionNic32 = 0;
            wPresserFootUpCorrectionNic32 = 0;
            ePresserFootDownCorrectionNic32 = 0;
            ePresserFootUpCorrectionNic32 = 0;
        }
        /// <summary>
        /// Comments for the position.
        /// </summary>
        public string Description
        {
            get => description;
            set {
                // The equality guard keeps a same-value assignment from recording an undo task or
                // notifying anyone. The task is added before the field changes so it can capture
                // the old value. Listeners run only after the field holds the new value and the
                // parent is marked modified.
                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefNodePresserFootCorrectionProperties.Description);
                    description = value;
                    tableItemPresserFootCorrection?.SetModified();

                    FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }


        private short? wPresserFootDownCorrectionNic32;
        public short? WPresserFootDownCorrectionNic32
        {
            get => wPresserFootDownCorrectionNic32;
            set
            {
                // Same pattern as Description. Since the type is short?, setting null when the
                // field holds 0 counts as a change and is recorded.
                if (wPresserFootDownCorrectionNic32 != value)
                {
                    AddTransactionTask(wPresserFootDownCorrectionNic32, value, TableItemRefNodePresserFootCorrectionProperties.WPresserFootDownCorrectionNic32);
                    wPresserFootDownCorrectionNic32 = value;
                    tableItemPresserFootCorrection?.SetModified();

                    FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties.WPresserFootDownCorrectionNic32);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        private short? wPresserFootUpCorrectionNic32;
        public short? WPresserFootUpCorrectionNic32
        {
            get => wPresserFootUpCorrectionNic32;
            set
            {
                // Same guarded record, assign, mark and notify sequence, tagged with its own
                // property enum value so Process can route undo and redo back here.
                if (wPresserFootUpCorrectionNic32 != value)
                {
                    AddTransactionTask(wPresserFootUpCorrectionNic32, value, TableItemRefNodePresserFootCorrectionProperties.WPresserFootUpCorrectionNic32);
                    wPresserFootUpCorrectionNic32 = value;
                    tableItemPresserFootCorrection?.SetModified();

                    FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties.WPresserFootUpCorrectionNic32);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }


        private short? ePresserFootDownCorrectionNic32;
        public short? EPresserFootDownCorrectionNic32
        {
            get => ePresserFootDownCorrectionNic32;
            set
            {
                // Same sequence as the other setters, with its own property enum value.
                if (ePresserFootDownCorrectionNic32 != value)
                {
                    AddTransactionTask(ePresserFootDownCorrectionNic32, value, TableItemRefNodePresserFootCorrectionProperties.EPresserFootDownCorrectionNic32);
                    ePresserFootDownCorrectionNic32 = value;
                    tableItemPresserFootCorrection?.SetModified();

                    FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties.EPresserFootDownCorrectionNic32);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        private short? ePresserFootUpCorrectionNic32;
        public short? EPresserFootUpCorrectionNic32
        {
            get => ePresserFootUpCorrectionNic32;
            set
            {
                // Same sequence as the other setters, with its own property enum value.
                if (ePresserFootUpCorrectionNic32 != value)
                {
                    AddTransactionTask(ePresserFootUpCorrectionNic32, value, TableItemRefNodePresserFootCorrectionProperties.EPresserFootUpCorrectionNic32);
                    ePresserFootUpCorrectionNic32 = value;
                    tableItemPresserFootCorrection?.SetModified();

                    FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties.EPresserFootUpCorrectionNic32);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Walks parent, table, project and collection; any null link yields null. Otherwise it
        /// returns the first single pattern of any order whose Key matches singlePatternKey.Key, or
        /// null if none matches.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            var patternProjectData = tableItemPresserFootCorrection?.Table?.PatternProject;
            var collection = patternProjectData?.PatternCollection;
            return collection?.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }

        /// <summary>
        /// Null whenever the parent or its table is missing.
        /// </summary>
        public override PatternProjectData PatternProject => tableItemPresserFootCorrection?.Table?.PatternProject;
        /// <inheritdoc />
        public void CopyTo(ITableItemRefNodePresserFootCorrection target, bool withEmptyDescription)
        {
            // The non-short-circuit | evaluates both sides. The description is copied when it is
            // non-empty or when withEmptyDescription is true. For example, an empty description
            // with false leaves the target's description untouched.
            if (!string.IsNullOrEmpty(description) | withEmptyDescription) target.Description = description;
            // Corrections are copied as they are, nulls included, through the target's setters.
            target.WPresserFootDownCorrectionNic32 = wPresserFootDownCorrectionNic32;
            target.WPresserFootUpCorrectionNic32 = wPresserFootUpCorrectionNic32;
            target.EPresserFootDownCorrectionNic32 = ePresserFootDownCorrectionNic32;
            target.EPresserFootUpCorrectionNic32 = ePresserFootUpCorrectionNic32;
        }
        /// <inheritdoc />
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            // The explicit cast throws InvalidCastException if the main node is another node type.
            var mainItem = (TableItemRefNodePresserFootCorrection) mainNodeBase;
            // Only fields set on this node are checked against the main node. A null field is
            // skipped whatever the main node holds. With this W down at 5 and main at null, 5 !=
            // null returns true. With this null and main at 5, nothing is compared.
            if (description != null)
            {
                // Descriptions are compared by the text TranslationManager returns for each,
                // ordinally, not by the stored strings themselves.
                if (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainItem.description)) != 0) return true;
            }

            if (wPresserFootDownCorrectionNic32 != null)
            {
                if (wPresserFootDownCorrectionNic32 != mainItem.wPresserFootDownCorrectionNic32) return true;
            }
            if (wPresserFootUpCorrectionNic32 != null)
            {
                if (wPresserFootUpCorrectionNic32 != mainItem.wPresserFootUpCorrectionNic32) return true;
            }
            if (ePresserFootDownCorrectionNic32 != null)
            {
                if (ePresserFootDownCorrectionNic32 != mainItem.ePresserFootDownCorrectionNic32) return true;
            }
            if (ePresserFootUpCorrectionNic32 != null)
            {
                if (ePresserFootUpCorrectionNic32 != mainItem.ePresserFootUpCorrectionNic32) return true;
            }

            return false;
        }

        /// <summary>
        /// Same checks as the single-argument overload, except the description is compared only
        /// when withComment is true.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment)
        {
            var mainItem = (TableItemRefNodePresserFootCorrection) mainNodeBase;

            if (withComment && description != null)
            {
                if (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainItem.description)) != 0) return true;
            }

            if (wPresserFootDownCorrectionNic32 != null)
            {
                if (wPresserFootDownCorrectionNic32 != mainItem.wPresserFootDownCorrectionNic32) return true;
            }
            if (wPresserFootUpCorrectionNic32 != null)
            {
                if (wPresserFootUpCorrectionNic32 != mainItem.wPresserFootUpCorrectionNic32) return true;
            }
            if (ePresserFootDownCorrectionNic32 != null)
            {
                if (ePresserFootDownCorrectionNic32 != mainItem.ePresserFootDownCorrectionNic32) return true;
            }
            if (ePresserFootUpCorrectionNic32 != null)
            {
                if (ePresserFootUpCorrectionNic32 != mainItem.ePresserFootUpCorrectionNic32) return true;
            }
            return false;
        }
        /// <inheritdoc />
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            // A null argument or another node type fails the pattern match and counts as not
            // equal.
            if (!(other is TableItemRefNodePresserFootCorrection otherNodePresserFootCorrection)) return false;

            // Passing true means the description takes part in the check.
            if (IsDifferentToMainNode(otherNodePresserFootCorrection, true)) return false;

            // This catches the case the difference check skips: this description is null while the
            // other's is set, such as "" or any text.
            if (description == null && otherNodePresserFootCorrection.description != null) return false;

            return true;
        }

        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            if (!(other is TableItemRefNodePresserFootCorrection otherNodePresserFootCorrection)) return false;

            // Passing false leaves descriptions out, so only the four corrections decide the
            // result.
            if (IsDifferentToMainNode(otherNodePresserFootCorrection, false)) return false;

            return true;
        }

        /// <summary>
        /// Rebinds the parent without marking anything modified or raising events. Later setters
        /// mark the new parent instead.
        /// </summary>
        internal void Relocate(TableItemRefPresserFootCorrection modifyEnqueue)
        {
            tableItemPresserFootCorrection = modifyEnqueue;
        }
        /// <summary>
        /// This method raises the <see cref="NodeChanged"/>.
        /// </summary>
        /// <remarks>
        /// Call this method to notify the client of a property change.
        /// </remarks>
        private void FireChangedEvent(TableItemRefNodePresserFootCorrectionProperties property)
        {
            // Each change fires separately, carrying only the property that changed and not the
            // values.
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodePresserFootCorrectionProperties>(property));
        }
        /// <summary>
        /// Add a data task to the <see cref="TransactionManagerAccess"/> if a transaction is open.
        /// </summary>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        /// <param name="property">used to identify the property.</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When TransactionManagerAccess.Instance is null, nothing is recorded and the setter
            // still proceeds.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        /// <inheritdoc />
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            var property = dataTaskRef.Property;
            // Tasks for other property enums are ignored rather than rejected.
            if (!(property is TableItemRefNodePresserFootCorrectionProperties nodeProperty)) return;
            switch (nodeProperty)
            {
                case TableItemRefNodePresserFootCorrectionProperties.Description:
                    // Undo applies the old value and any other process type applies the new one.
                    // The cast to IDataTaskRef<string> must match the type the setter recorded.
                    Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
                    break;
                case TableItemRefNodePresserFootCorrectionProperties.WPresserFootDownCorrectionNic32:
                    // Going through the public setter means the parent is marked modified and
                    // listeners are notified during undo and redo too.
                    WPresserFootDownCorrectionNic32 = processType == ProcessType.Undo ? ((IDataTaskRef<short?>) dataTaskRef).OldValue : ((IDataTaskRef<short?>) dataTaskRef).NewValue;
                    break;
                case TableItemRefNodePresserFootCorrectionProperties.WPresserFootUpCorrectionNic32:
                    WPresserFootUpCorrectionNic32 = processType == ProcessType.Undo ? ((IDataTaskRef<short?>) dataTaskRef).OldValue : ((IDataTaskRef<short?>) dataTaskRef).NewValue;
                    break;
                case TableItemRefNodePresserFootCorrectionProperties.EPresserFootDownCorrectionNic32:
                    EPresserFootDownCorrectionNic32 = processType == ProcessType.Undo ? ((IDataTaskRef<short?>) dataTaskRef).OldValue : ((IDataTaskRef<short?>) dataTaskRef).NewValue;
                    break;
                case TableItemRefNodePresserFootCorrectionProperties.EPresserFootUpCorrectionNic32:
                    EPresserFootUpCorrectionNic32 = processType == ProcessType.Undo ? ((IDataTaskRef<short?>) dataTaskRef).OldValue : ((IDataTaskRef<short?>) dataTaskRef).NewValue;
                    break;
                default:

                    // Reached only for a value of this node's property enum that has no case
                    // above.
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <inheritdoc />
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema entry picks the output format. A missing entry writes nothing, and any
            // unknown number throws VersionNotFoundException naming this type and the number.
            switch (schema[StorageDataIdentifier.dataset292])
            {
                case (int)DataVersionState.Missing:
                    return null;
                case 1:     // version 2.3 (its number chosen: no file gives it)
                    // A zero key, null corrections and a null or empty description are left out,
                    // so Load leaves those fields as they were.
                    if (singlePatternKey.Key != 0)
                        targetNode.SetAttributeValue("t0", (int) singlePatternKey.Key);
                    if (wPresserFootDownCorrectionNic32 != null)
                        targetNode.SetAttributeValue("t1", wPresserFootDownCorrectionNic32);
                    if (wPresserFootUpCorrectionNic32 != null)
                        targetNode.SetAttributeValue("t2", wPresserFootUpCorrectionNic32);
                    if (ePresserFootDownCorrectionNic32 != null)
                        targetNode.SetAttributeValue("t3", ePresserFootDownCorrectionNic32);
                    if (ePresserFootUpCorrectionNic32 != null)
                        targetNode.SetAttributeValue("t4", ePresserFootUpCorrectionNic32);
                    if (!string.IsNullOrEmpty(description))
                        targetNode.SetAttributeValue("t5", description);

                    // The version attribute is added only when some data attribute was written. A
                    // node with key 0, all corrections null and an empty description therefore
                    // stays attribute-free and is returned as null.
                    if (targetNode.HasAttributes)
                        targetNode.SetAttributeValue("v", (int) schema[StorageDataIdentifier.dataset292]);
                    break;
                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset292]}");
            }

            return targetNode.HasAttributes ? targetNode : null;
        }
        /// <inheritdoc />
        public bool Load(YElement node)
        {
            // The version attribute selects the parser. A missing one is reported as a wrong node,
            // and any other number as unsupported; both return false.
            switch (node.VersionAttribute())
            {
                case 1:     // version 2.3 (its number chosen: no file gives it)
                    // Iterates the node's attributes one by one until XmlKind.None. Fields are
                    // assigned directly, without undo tasks or events.
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.None; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.versionAttribute:
                                // The version attribute was already used to choose this branch.
                                continue;
                            case XmlKind.t0:
                                if (node.AttribIteratorValue(out string? singlePatternKeyAsString))
                                {
                                    // Because singlePatternKey is passed as out, the key is
                                    // overwritten by TryParse even when parsing fails; only the
                                    // error report tells the two apart.
                                    if (Key16.TryParse(singlePatternKeyAsString, out singlePatternKey))
                                        continue;
                                }
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                continue;
                            case XmlKind.t1:     //wPresserFootDownCorrectionNic32
                                // A value that does not read as a short is reported and skipped,
                                // and the field keeps its earlier value. The same holds for t2 to
                                // t4.
                                if (!node.AttribIteratorValue(out short wPresserFootDownCorrectionNic32Value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                wPresserFootDownCorrectionNic32 = wPresserFootDownCorrectionNic32Value;
                                continue;
                            case XmlKind.t2:     //wPresserFootUpCorrectionNic32
                                if (!node.AttribIteratorValue(out short wPresserFootUpCorrectionNic32Value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                wPresserFootUpCorrectionNic32 = wPresserFootUpCorrectionNic32Value;
                                continue;
                            case XmlKind.t3:     //ePresserFootDownCorrectionNic32
                                if (!node.AttribIteratorValue(out short ePresserFootDownCorrectionNic32Value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                ePresserFootDownCorrectionNic32 = ePresserFootDownCorrectionNic32Value;
                                continue;
                            case XmlKind.t4:     //ePresserFootUpCorrectionNic32
                                if (!node.AttribIteratorValue(out short ePresserFootUpCorrectionNic32Value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                ePresserFootUpCorrectionNic32 = ePresserFootUpCorrectionNic32Value;
                                continue;
                            case XmlKind.t5:     //description
                                // The description field itself is the out target, so a failed read
                                // still overwrites it.
                                if (!node.AttribIteratorValue(out description))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }
                                continue;
                        }
                        // Reached only for attribute kinds without a case above. Every handled
                        // case ends in continue, so they never get here.
                        FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                    }
                    break;
                case (int)DataVersionState.Missing:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }
            // True also when individual attributes were reported as invalid or ignored, because
            // those only add to the file report.
            return true;
        }
    }
}
