/*
 * Holds one node's values for a table item reference: a description, left and right engaging
 * widths, left and right height offsets, and a single-pattern key. Each property setter ignores
 * unchanged values; otherwise it records the old and new value with the transaction manager,
 * stores the value, marks the parent TableItemRefYpi modified, raises NodeChanged and publishes a
 * TableItemModifyMessage. Process replays those recorded tasks for undo and redo through the same
 * setters. Save and Load map the fields to and from attributes of a YElement for storage version
 * 1. Load writes fields directly, so it records no transaction and raises no events.
 */
using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Translation;
using System.Data;
using System.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    ///     Reference to GenericGroupMaster Item
    /// </summary>
    internal class TableItemRefNodeYpi : TableItemRefNodeBase, ITableItemRefNodeYpi
    {
        //CA2213(warning): 'TableItemRefNodeYpi' contains field 'changedEvent' that is of IDisposable type
        //'WeakEvent', but it is never disposed.
#pragma warning disable CA2213 // Disposable fields should be disposed
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();
        /// <summary>
        /// Null until InitDefaults or Load assigns it; Save omits the attribute when this is null
        /// or empty.
        /// </summary>
        private string description;
        /// <summary>
        /// The four nullable numbers stay null after construction. Save omits null values, and
        /// IsDifferentToMainNode counts a null value here as no difference.
        /// </summary>
        private short? engagingWidthLeft;
        private short? engagingWidthRight;
        private sbyte? heightOffsetToLeft;
        private sbyte? heightOffsetToRight;
        /// <summary>
        /// Parent reference, possibly null. Setters use it to mark the parent modified, and
        /// PatternProject and FindSinglePattern use it to reach the pattern project. Relocate can
        /// replace it.
        /// </summary>
        private TableItemRefYpi tableItemYpi;
#pragma warning restore CA2213 // Disposable fields should be disposed

        /// <summary>
        ///     Constructor for a table item ref ypi node
        /// </summary>
        /// <param name="tableItemYpi">The table item ref parent object</param>
        /// <param name="singlePatternKey">A pattern key</param>
        public TableItemRefNodeYpi([CanBeNull] TableItemRefYpi tableItemYpi, Key16 singlePatternKey)
        {
            // The constructor sets only the parent and key; the value fields keep their null
            // defaults until InitDefaults or Load runs.
            this.tableItemYpi = tableItemYpi;
            this.singlePatternKey = singlePatternKey;
        }

        /// <summary>
        ///     Event if the value of a member value has changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeYpiProperties>> NodeChanged
        {
            // Subscribers are kept by the WeakEvent instance, and FireChangedEvent raises the
            // event through it.
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// May be null, because the constructor accepts a null parent and Relocate can assign one.
        /// </summary>
        [CanBeNull]
        internal TableItemRefYpi TableItemYpi => tableItemYpi;

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so no transaction task, modified
        /// flag, event or message results. After this call every number is 0, not null, and the
        /// description is empty.
        /// </summary>
        internal void InitDefaults()
        {
            description = string.Empty;
            engagingWidthRight = 0;
            engagingWidthLeft = 0;
            heightOffsetToRight = 0;
            heightOffsetToLeft = 0;
        }

        /// <summary>
        ///     The table item description
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // The early equality check keeps a repeated assignment from adding an undo step or
                // raising events.
                if(description != value)
                {
                    // Recorded before the field is overwritten, so the task captures the previous
                    // value as the undo value.
                    AddTransactionTask(description, value, TableItemRefNodeYpiProperties.Description);
                    description = value;
                    // The null-conditional lets a node without a parent still accept changes; only
                    // the modified flag is skipped.
                    tableItemYpi?.SetModified();
                    FireChangedEvent(TableItemRefNodeYpiProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// The NUD engage width (left) as number of needles
        /// </summary>
        public short? EngagingWidthLeft
        {
            get => engagingWidthLeft;
            set
            {
                // Nullable comparison: null to 0 counts as a change and is recorded, while null to
                // null does not.
                if(engagingWidthLeft != value)
                {
                    AddTransactionTask(engagingWidthLeft, value, TableItemRefNodeYpiProperties.EngagingWidthLeft);
                    engagingWidthLeft = value;
                    tableItemYpi?.SetModified();
                    FireChangedEvent(TableItemRefNodeYpiProperties.EngagingWidthLeft);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// The NUD engage width (right) as number of needles
        /// </summary>
        public short? EngagingWidthRight
        {
            get => engagingWidthRight;
            set
            {
                if(engagingWidthRight != value)
                {
                    AddTransactionTask(engagingWidthRight, value, TableItemRefNodeYpiProperties.EngagingWidthRight);
                    engagingWidthRight = value;
                    tableItemYpi?.SetModified();
                    FireChangedEvent(TableItemRefNodeYpiProperties.EngagingWidthRight);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// The NUD height offset (left) as been of picks
        /// </summary>
        public sbyte? HeightOffsetToLeft
        {
            get => heightOffsetToLeft;
            set
            {
                if(heightOffsetToLeft != value)
                {
                    AddTransactionTask(heightOffsetToLeft, value, TableItemRefNodeYpiProperties.HeightOffsetToLeft);
                    heightOffsetToLeft = value;
                    tableItemYpi?.SetModified();
                    FireChangedEvent(TableItemRefNodeYpiProperties.HeightOffsetToLeft);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// The NUD height offset (right) as been of picks
        /// </summary>
        public sbyte? HeightOffsetToRight
        {
            get => heightOffsetToRight;
            set
            {
                if(heightOffsetToRight != value)
                {
                    AddTransactionTask(heightOffsetToRight, value, TableItemRefNodeYpiProperties.HeightOffsetToRight);
                    heightOffsetToRight = value;
                    tableItemYpi?.SetModified();
                    FireChangedEvent(TableItemRefNodeYpiProperties.HeightOffsetToRight);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// The corresponding single pattern
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            // Walks from the parent to its table and then to the pattern project; a missing link
            // anywhere returns null.
            var patternProject = tableItemYpi?.Table?.PatternProject;
            if(patternProject == null)
            {
                return null;
            }
            var collection = patternProject.PatternCollection;
            if(collection == null)
            {
                return null;
            }
            // Matches on the raw Key value of the stored Key16 and returns the first single
            // pattern of any order with that key, or null when none matches.
            return collection.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }

        /// <summary>
        /// The corresponding pattern project (shortcut to the containing table object)
        /// </summary>
        public override PatternProject.PatternProjectData PatternProject => tableItemYpi?.Table?.PatternProject;

        /// <inheritdoc />
        public void CopyTo(ITableItemRefNodeYpi target, bool withEmptyDescription)
        {
            // The non-short-circuit OR evaluates both operands, and the result is the same as a
            // logical OR: the description is copied when it is non-empty or when
            // withEmptyDescription is true.
            if(!string.IsNullOrEmpty(description) | withEmptyDescription)
            {
                // Assigned through the target's properties, so for a TableItemRefNodeYpi target
                // each differing value goes through its setters and is recorded and announced
                // there.
                target.Description = description;
            }
            // The numeric values are always copied, including null, so a null here clears the
            // target's value.
            target.EngagingWidthLeft = engagingWidthLeft;
            target.EngagingWidthRight = engagingWidthRight;
            target.HeightOffsetToLeft = heightOffsetToLeft;
            target.HeightOffsetToRight = heightOffsetToRight;
        }

        /// <inheritdoc />
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            // Direct cast: passing a node of another type throws InvalidCastException, not false.
            var otherYpi = (TableItemRefNodeYpi)mainNodeBase;

            // Descriptions are compared after resolving each through
            // TranslationManager.GetTextByGID, and ordinally. A null description here skips the
            // check, so only a set local description can differ.
            if((description != null) && String.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(otherYpi.description)) != 0)
            {
                return true;
            }
            // Each numeric value is compared only when this node has one. For example, local null
            // and main 5 gives no difference; local 3 and main 5 returns true.
            if(engagingWidthLeft != null)
            {
                if(engagingWidthLeft != otherYpi.engagingWidthLeft)
                {
                    return true;
                }
            }
            if(engagingWidthRight != null)
            {
                if(engagingWidthRight != otherYpi.engagingWidthRight)
                {
                    return true;
                }
            }
            if(heightOffsetToLeft != null)
            {
                if(heightOffsetToLeft != otherYpi.heightOffsetToLeft)
                {
                    return true;
                }
            }
            if(heightOffsetToRight != null)
            {
                if(heightOffsetToRight != otherYpi.heightOffsetToRight)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compare all the table item values
        /// </summary>
        /// <param name="other">The other table item object</param>
        /// <returns>True if all values are equal otherwise false</returns>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            // The description is compared through TableItemCompareExtension.CompareDescriptions,
            // after the four numeric values.
            return IsEqualInternal(other, withDescription: true);
        }

        /// <summary>
        /// Compare all the table item values (without the description)
        /// </summary>
        /// <param name="other"></param>
        /// <returns>True if all values are equal otherwise false</returns>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            // Same comparison as IsEqual without the description, so two nodes that differ only in
            // description are equal here.
            return IsEqualInternal(other, withDescription: false);
        }

        /// <summary>
        ///     Relocate the node to another parent object. Shall only be used if a table item ref ypi node is combined with anther
        /// </summary>
        /// <param name="modifyEnqueue"></param>
        internal void Relocate(TableItemRefYpi modifyEnqueue)
        {
            // Only the parent reference changes: no transaction, event or modified flag. Later
            // setter calls mark the new parent modified.
            tableItemYpi = modifyEnqueue;
        }

        void FireChangedEvent(TableItemRefNodeYpiProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeYpiProperties>(property));
        }

        void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no transaction manager instance exists, the null-conditional skips recording
            // and the change cannot be undone. Whether a task is stored also depends on an open
            // transaction.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            // Unlike IsDifferentToMainNode, a node of another type or null yields false instead of
            // an exception.
            var otherTableItemNodeYpi = other as TableItemRefNodeYpi;
            if(otherTableItemNodeYpi == null)
            {
                return false;
            }
            // Lifted nullable comparison: null equals null, but null and 0 are unequal. For
            // example, left widths null and 0 make the nodes unequal.
            if(otherTableItemNodeYpi.engagingWidthLeft != engagingWidthLeft)
            {
                return false;
            }
            if(otherTableItemNodeYpi.engagingWidthRight != engagingWidthRight)
            {
                return false;
            }
            if(otherTableItemNodeYpi.heightOffsetToLeft != heightOffsetToLeft)
            {
                return false;
            }
            if(otherTableItemNodeYpi.heightOffsetToRight != heightOffsetToRight)
            {
                return false;
            }
            // Checked last, and only when withDescription is true.
            if(withDescription && !TableItemCompareExtension.CompareDescriptions(Description, otherTableItemNodeYpi.Description))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Process the node data
        /// </summary>
        /// <param name="dataTaskRef">The data task to interpret</param>
        /// <param name="processType">The process type</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose Property is not a TableItemRefNodeYpiProperties value are ignored
            // without error.
            if(dataTaskRef.Property is TableItemRefNodeYpiProperties property)
            {
                switch(property)
                {
                    case TableItemRefNodeYpiProperties.Description:
                    {
                        // Undo applies the recorded OldValue; every other process type applies
                        // NewValue. The value goes through the public setter, so this node's
                        // modified flag, event and message follow as for a user edit.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    }
                    break;
                    case TableItemRefNodeYpiProperties.EngagingWidthLeft:
                    {
                        // The cast type must match the type used when the task was recorded, here
                        // short?; a task of another generic type throws InvalidCastException.
                        EngagingWidthLeft = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                    }
                    break;
                    case TableItemRefNodeYpiProperties.EngagingWidthRight:
                    {
                        EngagingWidthRight = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                    }
                    break;
                    case TableItemRefNodeYpiProperties.HeightOffsetToLeft:
                    {
                        HeightOffsetToLeft = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
                    }
                    break;
                    case TableItemRefNodeYpiProperties.HeightOffsetToRight:
                    {
                        HeightOffsetToRight = processType == ProcessType.Undo ? ((IDataTaskRef<sbyte?>)dataTaskRef).OldValue : ((IDataTaskRef<sbyte?>)dataTaskRef).NewValue;
                    }
                    break;
                    default:
                        // Reached for an enum value not handled above, for example a value added
                        // to TableItemRefNodeYpiProperties later without a case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Create a xml representation for this object
        /// </summary>
        /// <param name="schema">The storage schema represents the creator program version</param>
        /// <param name="targetNode">The target xml structure where elements shall be appended</param>
        /// <returns>The target xml structure or null if an error occurred</returns>
        /// 
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The storage schema gives the version for dataset234. -1 means the data is not
            // written and the method returns null; 1 writes attributes; any other value throws.
            int version = schema[StorageDataIdentifier.dataset234];
            if(version != -1)
            {
                if(version == 1)
                {
                    // The version attribute is written first; Load reads it back through
                    // VersionAttribute and rejects nodes where it is not 1.
                    targetNode.SetAttributeValue("v", version);
                    // A key of 0 is not written, so Load leaves the key as it was when t0 is
                    // absent.
                    if(singlePatternKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int) singlePatternKey.Key);
                    }
                    if(!string.IsNullOrEmpty(description))
                    {
                        targetNode.SetAttributeValue("t2", description);
                    }
                    // Null values produce no attribute. Load then leaves the corresponding field
                    // unchanged, so a node loaded into fresh defaults gets 0 rather than null.
                    if(engagingWidthLeft != null)
                    {
                        targetNode.SetAttributeValue("t3", engagingWidthLeft);
                    }
                    if(engagingWidthRight != null)
                    {
                        targetNode.SetAttributeValue("t4", engagingWidthRight);
                    }
                    if(heightOffsetToLeft != null)
                    {
                        targetNode.SetAttributeValue("t5", heightOffsetToLeft);
                    }
                    if(heightOffsetToRight != null)
                    {
                        targetNode.SetAttributeValue("t6", heightOffsetToRight);
                    }
                }
                else
                {
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
                }
                // A null result tells the caller nothing was appended; a node carrying attributes
                // is returned for further use.
                return !targetNode.HasAttributes ? null : targetNode;
            }
            return null;
        }

        /// <summary>
        ///     Load the xml node values
        /// </summary>
        /// <param name="node">The node to read</param>
        /// <returns>Success</returns>
        public bool Load(YElement node)
        {
            // Only version 1 is read. Any other version is reported as VersionUnsupported and the
            // node keeps its current values.
            if(node.VersionAttribute() == 1)
            {
                // Iterates the node's attributes until the iterator yields -1. The loop handles
                // each attribute by its XmlKind, and the order of attributes does not matter.
                for(var child = node.AttribIteratorXmlKindFirst(); (int)child != -1; child = node.AttribIteratorXmlKindNext())
                {
                    switch(child)
                    {
                        // version
                        case XmlKind.v:
                            continue;
                        // single pattern key
                        case XmlKind.t0:
                        {
                            // Read straight into the field; on failure the error is reported and
                            // reading continues with the next attribute.
                            if(!node.AttribIteratorValue(out singlePatternKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                        }
                        continue;
                        // description
                        case XmlKind.t2:
                        {
                            if(!node.AttribIteratorValue(out description))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            continue;
                        }
                        // engaging width left
                        case XmlKind.t3:
                        {
                            // The numeric attributes are read as text first, so an empty value can
                            // mean null rather than a parse error.
                            if(!node.AttribIteratorValue(out string txtValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            // An empty attribute clears the value to null, which differs from an
                            // absent attribute, where the field is left unchanged.
                            if(string.IsNullOrEmpty(txtValue))
                            {
                                engagingWidthLeft = null;
                                continue;
                            }
                            // Text that is not a valid short, including an out-of-range number
                            // such as 40000, is reported as InvalidValue and keeps the previous
                            // value.
                            if(!short.TryParse(txtValue, out var value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            engagingWidthLeft = value;
                            continue;
                        }
                        // engaging width right
                        case XmlKind.t4:
                        {
                            if(!node.AttribIteratorValue(out string txtValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            if(string.IsNullOrEmpty(txtValue))
                            {
                                engagingWidthRight = null;
                                continue;
                            }
                            if(!short.TryParse(txtValue, out var value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            engagingWidthRight = value;
                            continue;
                        }
                        // height offset to left
                        case XmlKind.t5:
                        {
                            if(!node.AttribIteratorValue(out string txtValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            if(string.IsNullOrEmpty(txtValue))
                            {
                                heightOffsetToLeft = null;
                                continue;
                            }
                            // The height offsets parse as sbyte, so only -128 to 127 is accepted.
                            // For example, 200 is reported as InvalidValue.
                            if(!sbyte.TryParse(txtValue, out var value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            heightOffsetToLeft = value;
                            continue;
                        }
                        // height offset to right
                        case XmlKind.t6:
                        {
                            if(!node.AttribIteratorValue(out string txtValue))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            if(string.IsNullOrEmpty(txtValue))
                            {
                                heightOffsetToRight = null;
                                continue;
                            }
                            if(!sbyte.TryParse(txtValue, out var value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, child, FileReport.ErrorType.InvalidValue);
                                continue;
                            }
                            heightOffsetToRight = value;
                            continue;
                        }
                        default:
                        {
                            // Unknown attributes only produce a warning, and Load still returns
                            // true.
                            FileReportWriter.AddWarning(node.Name.LocalName, child, FileReport.WarningType.ValueIgnored);
                        }
                        continue;
                    }
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }
            // True means the version was accepted; errors reported for single attributes do not
            // change this result.
            return true;
        }
    }
}
