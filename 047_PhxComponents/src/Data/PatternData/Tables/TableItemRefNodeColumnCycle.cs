/*
 * Holds one entry of a column cycle and keeps its value, description, size modification text and
 * single pattern key. Each public setter follows the same path: it checks for a real change and
 * for missing data, records the old and new values with the transaction manager, marks the owning
 * column cycle modified, raises NodeChanged and publishes a TableItemModifyMessage. Process
 * replays recorded values through those same setters for undo and redo. Save and Load move the
 * fields to and from a YElement in storage version 1. Load writes the fields directly, so it skips
 * the setter checks, the transactions and the notifications.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    ///     Representing a value of a <see cref = "TableItemRefColumnCycle" />.
    /// </summary>
    internal class TableItemRefNodeColumnCycle : TableItemRefNodeBase, ITableItemRefNodeColumnCycle
    {
        /// <summary>
        ///     Change notification event.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        ///     Holds the reference to the column cycle, this node belongs to
        /// </summary>
        private TableItemRefColumnCycle tableItemColumnCycle;

        /// <summary>
        ///     Gets or sets the value
        /// </summary>
        private ushort? value;

        /// <summary>
        ///     Gets or sets the description
        /// </summary>
        private string description;

        /// <summary>
        ///     Gets or sets the size modification text of this node.
        /// </summary>
        [CanBeNull]
        private string sizeModificationText;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TableItemRefNodeColumnCycle" /> class.
        /// </summary>
        /// <param name="tableItemColumnCycle">The object which is holding <see cref="TableItemRefNodeColumnCycle" />.</param>
        /// <param name="singlePatternKey">The single pattern key for lazy loading upon tis key.</param>
        public TableItemRefNodeColumnCycle([CanBeNull] TableItemRefColumnCycle tableItemColumnCycle, Key16 singlePatternKey)
        {
            this.tableItemColumnCycle = tableItemColumnCycle;
            this.singlePatternKey = singlePatternKey;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref = "TableItemRefNodeColumnCycle" /> class.
        /// </summary>
        /// <param name="tableItemColumnCycle">The object which is holding <see cref = "TableItemRefNodeColumnCycle" />.</param>
        /// <param name="value">The value.</param>
        /// <param name="description">The description.</param>
        public TableItemRefNodeColumnCycle([NotNull] TableItemRefColumnCycle tableItemColumnCycle, ushort value, string description)
        {
            this.tableItemColumnCycle = tableItemColumnCycle;
            singlePatternKey = Key16.Empty;
            this.value = value;
            this.description = description;
        }

        /// <summary>
        ///     Occurs when the data contract changed via a public setter.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeColumnCycleProperties>> NodeChanged
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        ///     Gets the header node.
        /// </summary>
        /// <value>The header node.</value>
        [CanBeNull]
        internal TableItemRefColumnCycle TableItemColumnCycle => tableItemColumnCycle;

        /// <summary>
        ///     Gets or sets the value of the spread size node.
        /// </summary>
        /// <value>The value.</value>
        /// <exception cref="System.ArgumentNullException">Value</exception>
        public ushort? Value
        {
            get { return value; }

            set
            {
                // Assigning the current value again does nothing: no transaction entry, no event
                // and no message.
                if (this.value != value)
                {
                    // Null is refused only while the node has no single pattern key (Key is 0). A
                    // node with a key may clear its value.
                    if (!value.HasValue && singlePatternKey.Key == 0)
                    {
                        throw new ArgumentNullException(nameof(Value));
                    }

                    // The task is recorded before the field changes, so it captures the true old
                    // value for Process to restore on undo. T is inferred as ushort?, which is the
                    // type Process casts back to.
                    AddTransactionTask(this.value, value, TableItemRefNodeColumnCycleProperties.Value);

                    this.value = value;
                    // The parent is marked modified first, and then listeners are told by the
                    // event and the aggregated message.
                    tableItemColumnCycle?.SetModified();
                    FireChangedEvent(TableItemRefNodeColumnCycleProperties.Value);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the text of the size modification.
        /// </summary>
        /// <value>The text to describe the size missings/additions.</value>
        public string SizeModificationText
        {
            get { return sizeModificationText; }

            set
            {
                // This comparison runs before null is turned into an empty string. So assigning
                // null while the text is already empty still records and announces a change from
                // "" to "".
                if (sizeModificationText != value)
                {
                    // For a node without a single pattern key, null is stored as an empty string.
                    // For a node with a key, null stays null, which Save then omits.
                    if (value == null && singlePatternKey.Key == 0)
                    {
                        value = string.Empty;
                    }

                    AddTransactionTask(this.sizeModificationText, value, TableItemRefNodeColumnCycleProperties.SizeModificationText);

                    sizeModificationText = value;
                    tableItemColumnCycle?.SetModified();
                    FireChangedEvent(TableItemRefNodeColumnCycleProperties.SizeModificationText);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the description of the spread size node.
        /// </summary>
        /// <value>The description.</value>
        /// <exception cref="System.ArgumentNullException">Description</exception>
        public string Description
        {
            get { return description; }

            set
            {
                // Same rules as Value, except that the refused value is a null string.
                if (description != value)
                {
                    if (value == null && singlePatternKey.Key == 0)
                    {
                        throw new ArgumentNullException(nameof(Description));
                    }

                    AddTransactionTask(this.description, value, TableItemRefNodeColumnCycleProperties.Description);

                    description = value;
                    tableItemColumnCycle?.SetModified();
                    FireChangedEvent(TableItemRefNodeColumnCycleProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Gets the single pattern data by pattern key.
        /// </summary>
        /// <returns>The single pattern data or <c>null</c>.</returns>
        public ISinglePatternData FindSinglePattern()
        {
            // Walks owner, table, project and pattern collection. It returns null if any link is
            // missing or if no single pattern of any order has the same numeric key.
            return tableItemColumnCycle?.Table?.PatternProject?.PatternCollection?.SinglePatternsOfAllOrders.FirstOrDefault(
                singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }

        /// <summary>
        /// Gets the pattern project of this node (shortcut).
        /// </summary>
        public override PatternProject.PatternProjectData PatternProject => tableItemColumnCycle?.Table?.PatternProject;

        /// <summary>
        ///     Copies the node to another node.
        /// </summary>
        /// <param name="target">The target node.</param>
        /// <param name="withEmptyDescription">If <c>true</c> the description will be copied even if this is empty; otherwise, <c>false</c>.</param>
        public void CopyTo([NotNull] ITableItemRefNodeColumnCycle target, bool withEmptyDescription)
        {
            // An empty or null description is copied only when withEmptyDescription is set. Value
            // and size modification text are always copied.
            if (!string.IsNullOrEmpty(description) || withEmptyDescription)
            {
                // All three assignments go through the target's public setters, so they are
                // subject to its checks, transaction recording and notifications.
                target.Description = description;
            }

            target.Value = value;
            target.SizeModificationText = sizeModificationText;
        }

        /// <summary>
        ///     Determines whether this variant node has difference to the main node.
        /// </summary>
        /// <param name="mainNodeBase">The main node.</param>
        /// <returns> <c>true</c> if any difference values are set; otherwise, <c>false</c> .</returns>
        public bool IsDifferentToMainNode([NotNull] ITableItemRefNodeBase mainNodeBase)
        {
            // The cast throws InvalidCastException if the main node is another node type.
            var mainNode = (TableItemRefNodeColumnCycle)mainNodeBase;
            // A null field on this node means it sets nothing, so that field is skipped.
            // Descriptions are compared by their translated text, so two different GIDs that
            // resolve to the same text count as equal.
            if ((description != null) && (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.description)) != 0))
            {
                return true;
            }

            // Example: variant value null and main value 7 gives no difference; variant value 5
            // and main value 7 gives true.
            if (value.HasValue && value != mainNode.value)
            {
                return true;
            }

            if (sizeModificationText != null && string.CompareOrdinal(sizeModificationText, mainNode.sizeModificationText) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Determines whether this variant node has difference to the main node.
        /// </summary>
        /// <param name="mainNodeBase">The main node.</param>
        /// <param name="withComment">if <c>true</c> then a comparison of the description will be made, otherwise, <c>false</c>.</param>
        /// <returns>
        ///     <c>true</c> if any difference values are set; otherwise, <c>false</c> .
        /// </returns>
        public bool IsDifferentToMainNode([NotNull] ITableItemRefNodeBase mainNodeBase, bool withComment)
        {
            var mainNode = (TableItemRefNodeColumnCycle)mainNodeBase;
            // The description is compared only when withComment is set, using CompareDescriptions
            // on the public Description values rather than translating GIDs.
            if (withComment && !Description.CompareDescriptions(mainNode.Description))
            {
                return true;
            }

            if (value.HasValue && value != mainNode.value)
            {
                return true;
            }

            if ((sizeModificationText != null) && (string.CompareOrdinal(sizeModificationText, mainNode.sizeModificationText) != 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Determines whether the references contents are equal.
        /// </summary>
        /// <param name="other">Node to compare to.</param>
        /// <returns> <c>true</c> if the specified object is equal; otherwise, <c>false</c> . </returns>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            var otherNode = other as TableItemRefNodeColumnCycle;
            if (otherNode == null)
            {
                return false;
            }

            // This node is the variant and the other node is the main node, so only fields set on
            // this node are compared. Example: this value null and the other's value 5 still
            // passes.
            if (IsDifferentToMainNode(otherNode, true))
            {
                return false;
            }

            // include description
            if (description == null && otherNode.description != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Determines whether the references contents are equal.
        /// </summary>
        /// <param name="other">Node to compare to.</param>
        /// <returns> <c>true</c> if the specified object is equal; otherwise, <c>false</c> . </returns>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            var otherNode = other as TableItemRefNodeColumnCycle;
            if (otherNode == null)
            {
                return false;
            }

            // Same one-sided comparison as IsEqual, with descriptions ignored completely.
            if (IsDifferentToMainNode(otherNode, false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Relocates the node to another ColumnDefintion.
        /// </summary>
        /// <param name="modifyEnqueue">The new parent, the ColumnDefinition.</param>
        internal void Relocate(TableItemRefColumnCycle modifyEnqueue)
        {
            // Only swaps the owner. It records no transaction, fires no event and does not mark
            // either column cycle modified.
            tableItemColumnCycle = modifyEnqueue;
        }

        /// <summary>
        ///     Fires the changed event.
        /// </summary>
        /// <param name="property">The property.</param>
        private void FireChangedEvent(TableItemRefNodeColumnCycleProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeColumnCycleProperties>(property));
        }

        /// <summary>
        /// Adds a data task element to the transaction task data.
        /// </summary>
        /// <typeparam name="T">Type of property.</typeparam>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The transaction property.</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Does nothing when there is no transaction manager instance. Whether anything is
            // recorded otherwise depends on an open transaction.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Process a data taskr reference.
        /// </summary>
        /// <param name="dataTaskRef">The reference of the data task.</param>
        /// <param name="processType">The type of transaction processing.</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property belongs to another enum type are ignored without error.
            Enum property = dataTaskRef.Property;
            if (property is TableItemRefNodeColumnCycleProperties)
            {
                switch ((TableItemRefNodeColumnCycleProperties)property)
                {
                    case TableItemRefNodeColumnCycleProperties.Value:
                        // Undo takes the old value and any other processing type takes the new
                        // value. Because the value goes through the setter, the setter's null
                        // check and notifications apply during replay as well.
                        Value = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeColumnCycleProperties.SizeModificationText:
                        SizeModificationText = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeColumnCycleProperties.Description:
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Reached only for a member of TableItemRefNodeColumnCycleProperties that
                        // has no case above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        ///     Saves the specified schema, as an xml node.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>The node containing saved data.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The stored version selects the format. -1 stores nothing, 1 is the only written
            // format, and any other value throws.
            switch (schema[StorageDataIdentifier.dataset370])
            {
                case -1:
                    return null;

                case 1:
                    {
                        // Each attribute is written only when its field holds data, so an absent
                        // attribute stands for an unset field.
                        if (value.HasValue)
                        {
                            targetNode.SetAttributeValue("t0", value);
                        }

                        if (!string.IsNullOrEmpty(description))
                        {
                            targetNode.SetAttributeValue("t1", description);
                        }

                        if (singlePatternKey.Key != 0)
                        {
                            // The key is written as its numeric Key cast to int, and only when it
                            // is nonzero.
                            targetNode.SetAttributeValue("t2", (int)singlePatternKey.Key);
                        }

                        if (sizeModificationText != null)
                        {
                            targetNode.SetAttributeValue("t3", sizeModificationText);
                        }

                        // The version attribute is added only if some data attribute was written,
                        // so an empty node leaves targetNode without attributes.
                        if (targetNode.HasAttributes)
                        {
                            targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset370]);
                        }
                    }
                    break;

                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {schema[StorageDataIdentifier.dataset370]}");
            }

            // Returns null for a node that had nothing to store.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        ///     Loads the specified node, of a xml tree.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>Bool indicating the success of loading.</returns>
        public bool Load(YElement node)
        {
            // Any version attribute other than 1 is reported as unsupported, and Load returns
            // false without reading any attribute.
            if (node.VersionAttribute() == 1)
            {
                // The attribute iterator keeps its position in the node, and (XmlKind)(-1) marks
                // the end of the attributes.
                for (var kind = node.AttribIteratorXmlKindFirst(); kind != (XmlKind)(-1); kind = node.AttribIteratorXmlKindNext())
                {
                    switch (kind)
                    {
                        // Version
                        case XmlKind.V:
                            // The version was already checked above, so its attribute is skipped.
                            continue;

                        // Value (compatible to other file formats)
                        case XmlKind.Value:
                            // A value that cannot be read is reported, and the loop moves to the
                            // next attribute without changing the field.
                            if (!node.AttribIteratorValue(out ushort fromFile))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            value = fromFile;
                            break;

                        // Description (compatible to other file formats)
                        case XmlKind.Description:
                            // Reads straight into the field, bypassing the Description setter and
                            // its null check.
                            if (!node.AttribIteratorValue(out description))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            break;

                        // SinglePatternKey
                        case XmlKind.SinglePatternKey:
                            // Needs both a readable string and a successful Key16.TryParse. Either
                            // failure is reported as an invalid value.
                            if (!node.AttribIteratorValue(out string key) || !Key16.TryParse(key, out singlePatternKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            break;

                        // SizeModificationText → StoringModificationText
                        case XmlKind.StoringModificationText:
                            // Reads straight into the field, so no conversion from null to empty
                            // string happens here.
                            if (!node.AttribIteratorValue(out sizeModificationText))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                            break;

                        default:
                            // Unknown attributes are reported as ignored and do not make the load
                            // fail.
                            FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }

            // Reaching here means the version was accepted. Errors on single attributes are only
            // reported, so the result is still true.
            return true;
        }
    }
}
