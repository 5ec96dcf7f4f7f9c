using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Contains a node of a reclaiming table.
    /// </summary>
    internal class TableItemRefNodeReclaiming : TableItemRefNodeBase, ITableItemRefNodeReclaiming
    {
#region private members

        private TableItemRefReclaiming tableItemReclaiming;
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();
        private string description;
        private short? value;

#endregion

#region c'tor

        public TableItemRefNodeReclaiming(TableItemRefReclaiming tableItemReclaiming, Key16 singlePatternKey)
        {
            // The owner may be null. All owner calls use ?. so the node still works detached.
            this.tableItemReclaiming = tableItemReclaiming;
            this.singlePatternKey = singlePatternKey;
        }

#endregion

#region public members

        /// <summary>
        /// Represents a method that will handle the notifications of a node changing event.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeReclaimingProperties>> NodeChanged
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Gets a reference to the table item.
        /// </summary>
        [CanBeNull]
        internal TableItemRefReclaiming TableItemReclaiming => tableItemReclaiming;

        /// <summary>
        /// Sets some default values for new instances of <see cref="TableItemRefNodeReclaiming" />.
        /// </summary>
        internal void InitDefaults()
        {
            // A new node starts with value 0 and an empty description, not null. So Save writes no
            // t2, and IsEqual's null check does not trigger for it.
            value           = 0;
            description = string.Empty;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get => description;
            set
            {
                // Order matters: the old value is recorded for undo before it is overwritten. The
                // owning table is marked modified, then listeners and the aggregator are notified.
                // An unchanged assignment records nothing and raises nothing.
                if (description != value)
                {
                    AddTransactionTask(description, value, TableItemRefNodeReclaimingProperties.Description);
                    description = value;
                    tableItemReclaiming?.SetModified();
                    FireChangedEvent(TableItemRefNodeReclaimingProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public short? Value
        {
            get => value;
            set
            {
                // This follows the same order as Description. The comparison is on short?, so null
                // to 0 counts as a change.
                if (this.value != value)
                {
                    AddTransactionTask(this.value, value, TableItemRefNodeReclaimingProperties.Value);
                    this.value = value;
                    tableItemReclaiming?.SetModified();
                    FireChangedEvent(TableItemRefNodeReclaimingProperties.Value);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Finds the communication object reference of this node.
        /// </summary>
        /// <returns>returns the singlepattern reference or null</returns>
        public ISinglePatternData FindSinglePattern()
        {
            PatternProjectData patternProject = tableItemReclaiming?.Table?.PatternProject;
            if (patternProject == null)
            {
                return null;
            }

            PatternCollection patterns = patternProject.PatternCollection;
            if (patterns == null)
            {
                return null;
            }

            // A node whose key matches no pattern, for example a deleted one, yields null. The
            // same happens when the owner, the table or the project is missing.
            SinglePatternData singlePattern = patterns.SinglePatternsOfAllOrders.FirstOrDefault(
                singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);

            return singlePattern;
        }

        /// <summary>
        /// Gets the PatternProject.
        /// </summary>
        public override PatternProjectData PatternProject => tableItemReclaiming?.Table?.PatternProject;

        /// <summary>
        /// Copies the content of this table node to another table node.
        /// </summary>
        /// <param name="target">The table node, to which the content from this table node should be copied.</param>
        /// <param name="withEmptyDescription">If set to <c>true</c> the content will be copied also if value has an empty description.</param>
        public void CopyTo(ITableItemRefNodeReclaiming target, bool withEmptyDescription)
        {
            // The non-short-circuit | evaluates both operands, which gives the same result as ||
            // here because they have no side effects. An empty description is copied only when
            // withEmptyDescription is true. The value is always copied.
            if ((!string.IsNullOrEmpty(description)) | withEmptyDescription)
            {
                target.Description = description;
            }

            target.Value = value;
        }

        /// <summary>
        /// Returns a value indicating if this table node is different to the mainnode.
        /// </summary>
        /// <param name="mainNodeBase">Mainnode, to which this content should be compared.</param>
        /// <returns>
        /// Returns true if the both tablenodes are different.
        /// </returns>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            // The direct cast throws InvalidCastException when the main node is another node type.
            // IsEqualInternal checks the type first and returns false instead.
            TableItemRefNodeReclaiming other = (TableItemRefNodeReclaiming)mainNodeBase;

            // If texts are not equal we get a difference irrespective of language setting.

            if (description != null && string.CompareOrdinal(Phx.Translation.TranslationManager.GetTextByGID(description), Phx.Translation.TranslationManager.GetTextByGID(other.description)) != 0)
            {
                return true;
            }

            // A null value on this side never counts as a difference, even when the other node has
            // a value.
            if (value != null && value != other.value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating if this table node is equal to another table node.
        /// </summary>
        /// <param name="other">Other node, to which this content should be compared.</param>
        /// <returns>
        /// Returns true if the both tablenodes are equal.
        /// </returns>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            return IsEqualInternal(other, true);
        }

        /// <summary>
        /// Returns a value indicating if this table node is equal to another table node.
        /// Description will not be compared !.
        /// </summary>
        /// <param name="other">Other node, to which this content should be compared.</param>
        /// <returns>
        /// Returns true if the both tablenodes are equal.
        /// </returns>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            return IsEqualInternal(other, false);
        }

#endregion

#region internal members

        /// <summary>
        /// Refreshes the table reference.
        /// </summary>
        internal void Relocate(TableItemRefReclaiming modifyEnqueue)
        {
            // This only swaps the owner reference. No modified flag or event is raised.
            tableItemReclaiming = modifyEnqueue;
        }

#endregion

#region other members

        /// <summary>
        /// Fires the changed event for the given property.
        /// </summary>
        /// <param name="property">The property, which has been changed.</param>
        private void FireChangedEvent(TableItemRefNodeReclaimingProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeReclaimingProperties>(property));
        }

        /// <summary>
        /// Adds the transaction task.
        /// </summary>
        /// <typeparam name="T">type of the property</typeparam>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The changed property.</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager instance, or no open transaction, the change is not
            // recorded and cannot be undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Returns a value indicating if this table node is equal to another table node.
        /// </summary>
        /// <param name="other">Other node, to which this content should be compared.</param>
        /// <param name="withDescription">If true the description of a node will be compared.</param>
        /// <returns>
        /// Returns true if the both tablenodes are equal.
        /// </returns>
        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            TableItemRefNodeReclaiming otherTableItem = other as TableItemRefNodeReclaiming;
            if (otherTableItem == null)
            {
                return false;
            }

            if (withDescription ? IsDifferentToMainNode(otherTableItem) : (value != null && value != otherTableItem.value))
            {
                return false;
            }

            if (withDescription)
            {
                // Only a null description here against a non-null one on the other side fails. A
                // non-null description here is already covered by IsDifferentToMainNode.
                if (description == null && otherTableItem.description != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the old or new value of a data task to this node.
        /// </summary>
        /// <param name="dataTaskRef">The data task reference, which is processed.</param>
        /// <param name="processType">The type of the process, which should be executed.</param>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The as-cast to a nullable enum yields null when the task belongs to a different
            // property enum.
            TableItemRefNodeReclaimingProperties? p = dataTaskRef.Property as TableItemRefNodeReclaimingProperties?;
            if (p != null)
            {
                switch (p.Value)
                {
                    case TableItemRefNodeReclaimingProperties.Description:
                        // Undo and redo go through the public setters. That records a new
                        // transaction task only if a transaction is open, and it fires change
                        // notifications like a user edit would. The casts assume the task was
                        // created with the matching type by AddTransactionTask.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefNodeReclaimingProperties.Value:
                        Value = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A property of this enum without a case here is rejected. A task for
                        // another property type has p null and is ignored silently.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Transforms this node into an xml node.
        /// </summary>
        /// <param name="schema">The current storage schema of this node.</param>
        /// <param name="targetNode">The current node, to which this node will be transformed.</param>
        /// <returns>The created node or null if transform failed.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            switch (schema[StorageDataIdentifier.dataset233])
            {
                case -1:
                    return null;

                case 1:
                    if (singlePatternKey.Key != 0)
                    {
                        // Key 0 is never written, so on loading an absent t0 leaves the key as it
                        // was set in the constructor.
                        targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
                    }

                    if (value != null)
                    {
                        // A null value is left out rather than written as empty, so Load leaves
                        // value untouched for it.
                        targetNode.SetAttributeValue("t1", value);
                    }

                    if (!string.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("t2", description);
                    }

                    // A node with no data attributes gets no version attribute and is dropped by
                    // returning null. For example, key 0, a null value and an empty description
                    // produce nothing.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset233]);
                    }
                    else
                    {
                        return null;
                    }

                    break;

                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset233]);
            }

            return targetNode;
        }

        /// <summary>
        /// Builds the content of this table node from an xml node.
        /// </summary>
        /// <param name="node">The node, which contains all data.</param>
        /// <returns>
        /// Returns false if loading failed.
        /// </returns>
        public bool Load(YElement node)
        {
            // Only version 1 is readable. Any other version reports an error and returns false
            // before any field is touched.
            if (node.VersionAttribute() == 1)
            {
                // Attributes are walked through the node's own iterator, so AttribIteratorValue
                // always refers to the attribute of the current step.
                for (XmlKind t = node.AttribIteratorXmlKindFirst(); t != XmlKind.none; t = node.AttribIteratorXmlKindNext())
                {
                    switch (t)
                    {
                        case XmlKind.version:
                            break;

                        case XmlKind.t0:
                            // The key is read straight into the field. On a parse failure the
                            // error is reported and loading continues with the other attributes.
                            if (!node.AttribIteratorValue(out singlePatternKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out Int16 t1))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, t, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                // The value is assigned only after a successful parse, so a bad t1
                                // leaves the previous value in place.
                                value = t1;
                            }

                            break;

                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out description))
                            {
                                // Unlike the other cases, this reports the attribute name rather
                                // than the kind.
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        default:
                            // Unknown attributes only produce a warning and do not make Load fail.
                            FileReportWriter.AddWarning(node.Name.LocalName, t, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }

            return true;
        }

#endregion
    }
}
