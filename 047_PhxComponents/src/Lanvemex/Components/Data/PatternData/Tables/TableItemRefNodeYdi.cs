/*
 * Holds a description and sixteen per-track left/right position pairs for one table item's
 * reference to a single pattern, with undo support, change notification and versioned XML
 * persistence. TableItemRefNodeYdi owns a fixed array of YdiTrackValue objects, one for each track
 * from 1 to 16, and each value points back to its node so its setters can mark the owning table
 * item modified. Every property setter follows the same order: record a transaction task with the
 * old and new value, assign, mark the owner modified, fire the weak changed event, and publish a
 * TableItemModifyMessage unless loading or cloning is active. Process replays recorded tasks for
 * undo and redo through those same setters. Save and Load write and read one element per node,
 * with one child element per track value that holds data.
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
    #region types

    /// <summary>
    /// The node is tied to one single pattern through singlePatternKey and to its owning table item
    /// through tableItemYdi. Load can change the key and Relocate can change the owner.
    /// </summary>
    internal class TableItemRefNodeYdi : TableItemRefNodeBase, ITableItemRefNodeYdi
    {
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Owning table item; may be null, in which case setters skip SetModified and both
        /// PatternProject and FindSinglePattern yield null.
        /// </summary>
        private TableItemRefYdi tableItemYdi;

        /// <summary>
        /// Stays null until InitDefaults or Load sets it; while it is null, IsDifferentToMainNode
        /// skips the description check.
        /// </summary>
        private string description;
        /// <summary>
        /// Indexed directly by track number. Slot 0 is never filled and slots 1 to 16 hold one
        /// value each, so loops over it start at 1 and TrackValues skips the null slot.
        /// </summary>
        [NotNull]
        private readonly YdiTrackValue[] values = new YdiTrackValue[17];

        public TableItemRefNodeYdi(TableItemRefYdi tableItemYdi, Key16 singlePatternKey)
        {
            this.tableItemYdi = tableItemYdi;
            this.singlePatternKey = singlePatternKey;

            // Each value gets this node as owner so its setters can reach the table item and
            // record transaction tasks; a value without an owner records none.
            for (byte i = 1; i <= 16; i++)
            {
                values[i] = new YdiTrackValue(this, i);
            }
        }

        public event EventHandler<EventArgs<TableItemRefNodeYdiProperties>> NodeChanged
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        [CanBeNull]
        internal TableItemRefYdi TableItemYdi
        {
            get { return tableItemYdi; }
        }

        /// <summary>
        /// An empty description is omitted by Save, and CopyTo passes it on only when
        /// withEmptyDescription is true.
        /// </summary>
        internal void InitDefaults()
        {
            description = string.Empty;
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    // Recorded before the assignment so the task holds the previous text, which
                    // Process restores on undo.
                    AddTransactionTask(description, value, TableItemRefNodeYdiProperties.Description);
                    description = value;
                    if (tableItemYdi != null) tableItemYdi.SetModified();
                    FireChangedEvent(TableItemRefNodeYdiProperties.Description);
                    // During loading or cloning only the message is suppressed; SetModified and
                    // the changed event still run.
                    if (!IoStatus.IsLoadingOrCloningActive)
                        EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(this));
                }
            }
        }
        /// <summary>
        /// return Pattern Whose Key is Orderkey.Patternkey for TableEditor (PatternListDiplayFilter)
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            // Any link in the chain of owner, table and project may be null; a missing link gives
            // null instead of an exception.
            var patternProject = TableItemYdi?.Table?.PatternProject;
            if (patternProject == null) return null;
            var patternCollection = patternProject.PatternCollection;
            if (patternCollection == null) return null;
            // Matches on the raw Key value; if no single pattern of any order has it,
            // FirstOrDefault returns null.
            return patternCollection.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
        }

        public override PatternProjectData PatternProject
        {
            // Null when the node has no owner or the owner has no table.
            get { return TableItemYdi?.Table?.PatternProject; }
        }

        #region ITableItemRefNode

        public IEnumerable<IYdiTrackValue> TrackValues
        {
            get
            {
                // Yields tracks 1 to 16 in order and skips the null in slot 0, so callers see
                // exactly sixteen values.
                foreach (var v in values)
                {
                    if (v != null) yield return v;
                }
            }
        }

        public IYdiTrackValue this[byte track]
        {
            get
            {
                // Track 0 is rejected as well, since its slot is empty.
                if (track < 1 || track > 16) throw new ArgumentOutOfRangeException("track");
                return values[track];
            }
        }

        #endregion

        #region copyable

        public void CopyTo(ITableItemRefNodeYdi target, bool withEmptyDescription)
        {
            // The cast throws InvalidCastException when target is another implementation of the
            // interface.
            var targetYdi = (TableItemRefNodeYdi)target;

            // The target's setter is used, so the copy is recorded as a transaction task and
            // raises change events like a user edit.
            if (!string.IsNullOrEmpty(description) | withEmptyDescription) target.Description = description;
            // Only left and right positions are copied, each through the target value's setters;
            // track numbers are untouched, so track i always maps to track i.
            for (int i = 1; i < values.Length; i++)
            {
                values[i].CopyTo(targetYdi.values[i]);
            }
        }

        /// <summary>
        /// Is it different to the main (base) TableItemNode
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            var mainYdi = (TableItemRefNodeYdi)mainNodeBase;
            // Descriptions are compared by their translated text using ordinal comparison, so two
            // different ids that translate to the same text count as equal.
            if (description != null && string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainYdi.description)) != 0) return true;
            for (int i = 1; i < values.Length; i++)
            {
                // Track values are compared slot by slot on positions only, and the first mismatch
                // returns true. The pattern key is not part of the comparison.
                if (!values[i].Equals(mainYdi.values[i])) return true;
            }
            return false;
        }
        /// <summary>
        /// Is it different to the main (base) TableItemNode with configurable Description check
        /// </summary>
        /// <param name="withComment">if true, check description for difference, false -> ignore description</param>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase, bool withComment)
        {
            var mainYdi = (TableItemRefNodeYdi)mainNodeBase;
            // Identical to the other overload except that withComment false drops the description
            // comparison entirely.
            if (withComment && description != null && string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainYdi.description)) != 0) return true;
            for (int i = 1; i < values.Length; i++)
            {
                if (!values[i].Equals(mainYdi.values[i])) return true;
            }
            return false;
        }
        #endregion

        #region comparable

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
        /// Moves the node under another table item and points every track value back at this node,
        /// so later setter calls mark the new owner modified.
        /// </summary>
        internal void Relocate(TableItemRefYdi modifyEnqueue)
        {
            tableItemYdi = modifyEnqueue;
            foreach (var cast in TrackValues.Cast<YdiTrackValue>())
            {
                cast.Relocate(this);
            }
        }
        private void FireChangedEvent(TableItemRefNodeYdiProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeYdiProperties>(property));
        }

        /// <summary>
        /// Adds a transaction task if the transaction is open
        /// </summary>
        /// <typeparam name="T">The property type</typeparam>
        /// <param name="oldValue">The value before transaction</param>
        /// <param name="newValue">The current value</param>
        /// <param name="property">The changed property</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // With no transaction manager instance nothing is recorded, so the change cannot be
            // undone.
            var manager = TransactionManagerAccess.Instance;
            manager?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            // Any other node type is never equal.
            var ydi = other as TableItemRefNodeYdi;

            if (ydi == null) return false;

            if (IsDifferentToMainNode(ydi, withDescription)) return false;

            // With withDescription, descriptions must pass two checks: the translated-text check
            // inside IsDifferentToMainNode and then CompareDescriptions on the raw values.
            if (withDescription && !TableItemCompareExtension.CompareDescriptions(Description, ydi.Description)) return false;

            return true;
        }


        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks for other property enums are ignored silently, while an unknown value of this
            // enum throws.
            var property = dataTaskRef.Property as TableItemRefNodeYdiProperties?;
            if (property != null)
            {
                switch (property.Value)
                {
                    case TableItemRefNodeYdiProperties.Description:
                        // Undo applies OldValue and redo applies NewValue, both through the
                        // Description setter, so the modified flag, event and message follow as
                        // for a normal edit.
                        Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema gives the format version to write; -1 means this data is not written at
            // all, and null is returned.
            var tableItemVersion = schema[StorageDataIdentifier.dataset244];
            if (tableItemVersion == -1) return null;
            switch (tableItemVersion)
            {
                case 1:
                    // A zero key and an empty description are omitted rather than written.
                    if (singlePatternKey.Key != 0) targetNode.SetAttributeValue("t0", singlePatternKey.Key);
                    if (!string.IsNullOrEmpty(description)) targetNode.SetAttributeValue("t1", description);
                    foreach (var trackValue in TrackValues)
                    {
                        // Each track writes into a fresh n0 element; a track value with both
                        // positions unset returns null from its Save.
                        targetNode.Add(trackValue.Save(schema, new YElement("n0")));
                    }
                    // The version attribute is added only when something was written. With key 0,
                    // no description and no track elements, the node has no attributes and the
                    // final check returns null.
                    if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", tableItemVersion);
                    break;
                default:
                    // Any schema version other than 1 throws.
                    throw new VersionNotFoundException(GetType().FullName + @": " + tableItemVersion);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            const int tableItemYdiLoadCurrentVersion = 1;
            // Only version 1 is readable; any other version is reported, and the load fails before
            // any field is touched.
            if (node.VersionAttribute() == tableItemYdiLoadCurrentVersion)
            {
                // Attributes are walked by their XmlKind. A value that fails to parse is reported
                // as an error, but the load continues.
                for (var xmlKindAttr = node.AttribIteratorXmlKindFirst(); xmlKindAttr != XmlKind.none; xmlKindAttr = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKindAttr)
                    {
                        case XmlKind.version: continue;
                        case XmlKind.singlePatternId: if (!node.AttribIteratorValue(out singlePatternKey)) FileReportWriter.AddError(node.Name.LocalName, xmlKindAttr, FileReport.ErrorType.InvalidValue); continue;
                        case XmlKind.description:     if (!node.AttribIteratorValue(out description))     FileReportWriter.AddError(node.Name.LocalName, xmlKindAttr, FileReport.ErrorType.InvalidValue); continue;
                    }
                    // Reached only for kinds that have no case above, which are reported as
                    // ignored.
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKindAttr, FileReport.WarningType.ValueIgnored);
                }

                YElement element;
                for (var xmlKindElement = node.ElementIteratorXmlKindFirst(out element); xmlKindElement != XmlKind.none; xmlKindElement = node.ElementIteratorXmlKindNext(element))
                {
                    switch (xmlKindElement)
                    {
                        case XmlKind.trackValue:
                            {
                                // Each stored track value is parsed into a detached temporary that
                                // has no owner and therefore records no transaction tasks while
                                // its fields are set.
                                var tableTrackValue = new YdiTrackValue();
                                // A track value with an unsupported version aborts the whole node
                                // load with false, while attributes and tracks read before it stay
                                // applied.
                                if (!tableTrackValue.Load(element)) return false;
                                // Track numbers 1 to 16 are accepted. An element without a track
                                // number leaves Track at 0 and is reported as invalid, and so is
                                // 17 or above.
                                if (tableTrackValue.Track > 0 && tableTrackValue.Track < values.Length)
                                {
                                    // Positions are copied into the existing slot through its
                                    // setters, so the node keeps its own value objects and only
                                    // their positions change.
                                    tableTrackValue.CopyTo(values[tableTrackValue.Track]);
                                    tableTrackValue.Relocate(this);
                                }
                                else FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                continue;
                            }

                        // Child elements of any other kind are reported and skipped.
                        default: FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored); continue;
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
    }

    /// <summary>
    /// One track's optional left and right positions; null means unset, and a track with both unset
    /// is not written by Save.
    /// </summary>
    internal class YdiTrackValue : IYdiTrackValue
    {
        private readonly WeakEvent changedEvent = new WeakEvent();
        private TableItemRefNodeYdi tableItemNodeYdi;
        private byte track;
        private ushort? positionLeft;
        private ushort? positionRight;

        /// <summary>
        /// Used by Load for detached values: the owner stays null, and the track stays 0 until Load
        /// reads a number.
        /// </summary>
        public YdiTrackValue()
        {

        }

        public YdiTrackValue(TableItemRefNodeYdi tableItemNodeYdi, byte track)
        {
            this.tableItemNodeYdi = tableItemNodeYdi;
            this.track = track;
        }

        public event EventHandler<EventArgs<YdiTrackValueProperties>> Changed
        {
            add { changedEvent.Add(value); }
            remove { changedEvent.Remove(value); }
        }

        /// <summary>
        /// Copies positions only, not the track number, and goes through the target's setters.
        /// </summary>
        public void CopyTo(IYdiTrackValue target)
        {
            target.PositionLeft = positionLeft;
            target.PositionRight = positionRight;
        }

        public byte Track
        {
            get { return track; }
        }

        public ushort? PositionLeft
        {
            get { return positionLeft; }
            set
            {
                if (positionLeft != value)
                {
                    AddTransactionTask(positionLeft, value, YdiTrackValueProperties.PositionLeft);
                    positionLeft = value;
                    // SetModified runs only when this value has an owner and that owner has a
                    // table item.
                    if (tableItemNodeYdi != null) if (tableItemNodeYdi.TableItemYdi != null) tableItemNodeYdi.TableItemYdi.SetModified();
                    FireChangedEvent(YdiTrackValueProperties.PositionLeft);
                    if (!IoStatus.IsLoadingOrCloningActive)
                        EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(tableItemNodeYdi));
                }
            }
        }

        public ushort? PositionRight
        {
            get { return positionRight; }
            set
            {
                if (positionRight != value)
                {
                    AddTransactionTask(positionRight, value, YdiTrackValueProperties.PositionRight);
                    positionRight = value;
                    if (tableItemNodeYdi != null) if (tableItemNodeYdi.TableItemYdi != null) tableItemNodeYdi.TableItemYdi.SetModified();
                    FireChangedEvent(YdiTrackValueProperties.PositionRight);
                    if (!IoStatus.IsLoadingOrCloningActive)
                        EventAggregator.MultiPublish<TableItemModifyMessage>(new TableItemModifyMessage(tableItemNodeYdi));
                }
            }
        }

        /// <summary>
        /// Only rebinds the owner; positions and track stay unchanged.
        /// </summary>
        internal void Relocate(TableItemRefNodeYdi modifyEnqueue)
        {
            tableItemNodeYdi = modifyEnqueue;
        }
        public bool Equals(YdiTrackValue other)
        {
            // Nullable comparison: two unset positions are equal, while unset and 0 are not. The
            // track number is ignored, so values of different tracks can compare equal.
            return positionLeft == other.positionLeft
                && positionRight == other.positionRight;
        }

        private void FireChangedEvent(YdiTrackValueProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<YdiTrackValueProperties>(property));
        }

        /// <summary>
        /// Adds a transaction task if the transaction is open
        /// </summary>
        /// <typeparam name="T">The property type</typeparam>
        /// <param name="oldValue">The value before transaction</param>
        /// <param name="newValue">The current value</param>
        /// <param name="property">The changed property</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Values without an owner, such as the temporaries built by Load, never record
            // transaction tasks.
            if (tableItemNodeYdi != null)
            {
                var manager = TransactionManagerAccess.Instance;
                manager?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        #region IDataTask methods

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks for other property enums are ignored, and unknown values of this enum throw.
            var property = dataTaskRef.Property as YdiTrackValueProperties?;
            if (property != null)
            {
                switch (property.Value)
                {
                    case YdiTrackValueProperties.PositionLeft:
                        // Undo takes OldValue and redo takes NewValue, applied through the setter
                        // of the matching position.
                        PositionLeft = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case YdiTrackValueProperties.PositionRight:
                        PositionRight = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        #endregion

        #region IData Members

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 from the schema means track values are not written, and null is returned.
            var trackValueVersion = schema[StorageDataIdentifier.dataset243];
            if (trackValueVersion == -1) return null;
            switch (trackValueVersion)
            {
                case 1:
                    // For example, on track 3 with left 120 and right unset, the result is t0=120,
                    // t2=3 and v=1, with no t1.
                    if (positionLeft.HasValue) targetNode.SetAttributeValue("t0", (object)positionLeft);
                    if (positionRight.HasValue) targetNode.SetAttributeValue("t1", (object)positionRight);
                    // The track number and version are written only when a position was written,
                    // so a track with both positions unset gets no attributes and Save returns
                    // null.
                    if (targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("t2", (int)track);
                        targetNode.SetAttributeValue("v", trackValueVersion);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + @": " + trackValueVersion);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            const int tableItemYdiLoadCurrentVersion = 1;
            if (node.VersionAttribute() == tableItemYdiLoadCurrentVersion)
            {
                for (var xmlKindAttr = node.AttribIteratorXmlKindFirst(); xmlKindAttr != XmlKind.none; xmlKindAttr = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKindAttr)
                    {
                        case XmlKind.version: continue;
                        // Positions are parsed as ushort and assigned to the fields directly,
                        // bypassing the setters, so no transaction task, event or message results.
                        case XmlKind.positionLeft:    { ushort value; if (!node.AttribIteratorValue(out value)) FileReportWriter.AddError(node.Name.LocalName, xmlKindAttr, FileReport.ErrorType.InvalidValue); else positionLeft = value; continue; }
                        case XmlKind.positionRight:   { ushort value; if (!node.AttribIteratorValue(out value)) FileReportWriter.AddError(node.Name.LocalName, xmlKindAttr, FileReport.ErrorType.InvalidValue); else positionRight = value; continue; }
                        // Without this attribute the track keeps its prior value, which is 0 for a
                        // fresh value, and the node's Load rejects it.
                        case XmlKind.number:          if (!node.AttribIteratorValue(out track))           FileReportWriter.AddError(node.Name.LocalName, xmlKindAttr, FileReport.ErrorType.InvalidValue); continue;
                    }
                    FileReportWriter.AddWarning(node.Name.LocalName, xmlKindAttr, FileReport.WarningType.ValueIgnored);
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                return false;
            }
            // Returns true even when values failed to parse; only an unsupported version returns
            // false.
            return true;
        }

        #endregion
    }

    #endregion
}
