/*
 * Holds the per-sub-pattern data of one YCI table item: a description and a set of yarn-carrier
 * values keyed by carrier number, tied to a sub-pattern by the key it is built with. Description
 * changes, and value changes while the node has an owning item, follow one sequence: record the
 * old/new pair with the transaction manager, change the state, fire a weak event and, outside
 * loading or cloning, publish a TableItemModifyMessage. Process replays those recorded pairs for
 * undo and redo through the same methods. Save and Load map the node to a version-1 element with
 * t0 (key), t1 (description) and one n0 child per value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The captured singlePatternKey parameter stays writable, and Load overwrites it when the element
/// carries t0; tableItemYci is copied into a field so Relocate can move the node to another item.
/// </summary>
internal class TableItemRefNodeYci(TableItemRefYci tableItemYci, Key16 singlePatternKey) : TableItemRefNodeBase, ITableItemRefNodeYci
{
    [NotNull]
    private readonly WeakEvent changedEvent = new();

    [NotNull]
    private readonly WeakEvent collectionChangedEvent = new();

    private string description;
    private TableItemRefYci tableItemYci = tableItemYci;

    /// <summary>
    /// One value per carrier number; Save writes them in dictionary order, and Load drops values
    /// whose number is 0.
    /// </summary>
    [NotNull]
    private readonly Dictionary<byte, YciYarnCarrierValue> values = new();


    public event EventHandler<EventArgs<TableItemRefNodeYciProperties>> NodeChanged
    {
        add => changedEvent.Add(value);
        remove => changedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<YarnCarrierCollectionChangeType, IYciYarnCarrierValue>> YarnCarrierCollectionChanged
    {
        add => collectionChangedEvent.Add(value);
        remove => collectionChangedEvent.Remove(value);
    }


    /// <summary>
    /// Null while the node has no owning item; FindSinglePattern and PatternProject then return
    /// null, and CreateValue stores values without undo entries or events.
    /// </summary>
    [CanBeNull]
    internal TableItemRefYci TableItemYci => tableItemYci;

    internal void InitDefaults()
    {
        description = string.Empty;
    }

    public string Description
    {
        get => description;
        // Assigning the current text does nothing, so no undo entry, event or message is produced;
        // otherwise the pair is recorded before the field changes, so undo can restore the earlier
        // text.
        set
        {
            if (description != value)
            {
                AddTransactionTask(description, value, TableItemRefNodeYciProperties.Description);
                description = value;
                tableItemYci?.SetModified();
                
                // Invoke Event
                FireChangedEvent(TableItemRefNodeYciProperties.Description);
                
                if (!IoStatus.IsLoadingOrCloningActive)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    /// <summary>
    /// Walks owner item, table, presenter and pattern collection, returning null at the first
    /// missing link or when the presenter is not a PatternProjectData; the match compares only the
    /// numeric Key values and returns the first sub-pattern found across all orders.
    /// </summary>
    public ISinglePatternData FindSinglePattern()
    {
        PatternProjectData patternProjectData = this.tableItemYci?.Table?.Presenter as PatternProjectData;
        if (patternProjectData == null) return null;
        PatternCollection patternCollection = patternProjectData.PatternCollection;
        if (patternCollection == null) return null;
        
        return patternCollection
            .SinglePatternsOfAllOrders
            .FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
    }

    public override PatternProjectData PatternProject => this.tableItemYci?.Table?.PatternProject;
    
    public IReadOnlyCollection<IYciYarnCarrierValue> Values => values.Values;

    public bool ExistsValue(byte yarnCarrierNumber) => values.ContainsKey(yarnCarrierNumber);

    public IYciYarnCarrierValue this [byte yarnCarrierNumber] => values.TryGetValue(yarnCarrierNumber, out YciYarnCarrierValue value) ? value : null;

    /// <summary>
    /// The new value is created with this node as owner. With an owning item it goes through
    /// SetValue, which records Added or Exchanged for undo and fires the collection event; without
    /// one it is put straight into the dictionary, replacing any value with that number, with no
    /// undo entry or event.
    /// </summary>
    public IYciYarnCarrierValue CreateValue(byte yarnCarrierNumber)
    {
        YciYarnCarrierValue result = new(this, yarnCarrierNumber);
        if (tableItemYci != null)
        {
            SetValue(result);
            if (!IoStatus.IsLoadingOrCloningActive)
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
        else
            values[yarnCarrierNumber] = result;

        return result;
    }

    /// <summary>
    /// Unknown carrier numbers are ignored. The removed object itself is kept in the undo entry, so
    /// undo puts the same object back through SetValue.
    /// </summary>
    public void RemoveValue(byte yarnCarrierNumber)
    {
        if (values.ContainsKey(yarnCarrierNumber))
        {
            YciYarnCarrierValue value = values[yarnCarrierNumber];

            AddTransactionTask(value, null, YarnCarrierCollectionChangeType.Removed);

            values.Remove(yarnCarrierNumber);
            
            FireYarnCarrierCollectionChangedEvent(YarnCarrierCollectionChangeType.Removed, value);
            if (!IoStatus.IsLoadingOrCloningActive)
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
        }
    }

    /// <summary>
    /// Throws InvalidCastException unless the target is a TableItemRefNodeYci. An empty description
    /// is copied only with withEmptyDescription. Target values are removed over a snapshot list,
    /// because RemoveValue changes the dictionary that is being read, and each removal is recorded
    /// for undo.
    /// </summary>
    public void CopyTo(ITableItemRefNodeYci target, bool withEmptyDescription)
    {
        TableItemRefNodeYci otherNodeYci = (TableItemRefNodeYci)target;
        if (!string.IsNullOrEmpty(description) || withEmptyDescription) target.Description = description;
        foreach (KeyValuePair<byte, YciYarnCarrierValue> keyValuePair in otherNodeYci.values
                     .ToList())
            otherNodeYci.RemoveValue(keyValuePair.Key);

        // The target receives copies created by and belonging to the target.
        foreach (KeyValuePair<byte, YciYarnCarrierValue> yarnCarrierValue in values) yarnCarrierValue.Value.CopyTo(otherNodeYci.CreateValue(yarnCarrierValue.Key));
    }

    /// <summary>
    /// Throws InvalidCastException for other node types. Descriptions are translated with
    /// TranslationManager.GetTextByGID and compared ordinally; a null description on this node
    /// skips that check, leaving only the value comparison.
    /// </summary>
    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
    {
        TableItemRefNodeYci otherNodeYci = (TableItemRefNodeYci)mainNodeBase;
        if (description != null && string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(otherNodeYci.description)) != 0) return true;
        return AreValuesDifferent(otherNodeYci);
    }

    /// <summary>
    /// Different when the counts differ, when one of this node's carrier numbers is missing in the
    /// other node, or when a value's Equals fails; with equal counts and every key found, both
    /// nodes hold the same numbers.
    /// </summary>
    private bool AreValuesDifferent(TableItemRefNodeYci otherNodeYci)
    {
        if (values.Count != otherNodeYci.values.Count) return true;

        foreach (byte key in values.Keys)
            if (!otherNodeYci.values.TryGetValue(key, out YciYarnCarrierValue otherValue) || !values[key].Equals(otherValue))
                return true;

        return false;
    }

    public bool IsEqual(ITableItemRefNodeBase other) => IsEqualInternal(other, true);

    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other) => IsEqualInternal(other, false);

    /// <summary>
    /// Points this node and each of its values at the new owning item; passing null detaches the
    /// node, after which CreateValue stops recording undo entries.
    /// </summary>
    internal void Relocate(TableItemRefYci modifyEnqueue)
    {
        tableItemYci = modifyEnqueue;

        foreach (YciYarnCarrierValue value in values.Values)
            value.Relocate(this);
    }

    /// <summary>
    /// Exchanged records the replaced value as old so undo can restore it; Added records null as
    /// old, so undoing an add removes the value by carrier number.
    /// </summary>
    private void SetValue(YciYarnCarrierValue yarnCarrierValue)
    {
        if (values.ContainsKey(yarnCarrierValue.YarnCarrierNumber))
        {
            AddTransactionTask(values[yarnCarrierValue.YarnCarrierNumber], yarnCarrierValue, YarnCarrierCollectionChangeType.Exchanged);
            values[yarnCarrierValue.YarnCarrierNumber] = yarnCarrierValue;
            FireYarnCarrierCollectionChangedEvent(YarnCarrierCollectionChangeType.Exchanged, yarnCarrierValue);
        }
        else
        {
            AddTransactionTask(null, yarnCarrierValue, YarnCarrierCollectionChangeType.Added);
            values[yarnCarrierValue.YarnCarrierNumber] = yarnCarrierValue;
            FireYarnCarrierCollectionChangedEvent(YarnCarrierCollectionChangeType.Added, yarnCarrierValue);
        }

        if (!IoStatus.IsLoadingOrCloningActive)
            EventAggregator.MultiPublish(new TableItemModifyMessage(this));
    }
    
    private void FireChangedEvent(TableItemRefNodeYciProperties property)
    {
        changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeYciProperties>(property));
    }

    private void FireYarnCarrierCollectionChangedEvent(YarnCarrierCollectionChangeType changeType, IYciYarnCarrierValue value)
    {
        collectionChangedEvent.FireEvent(this, new EventArgs<YarnCarrierCollectionChangeType, IYciYarnCarrierValue>(changeType, value));
    }

    /// <summary>
    /// Does nothing when there is no transaction manager instance; the enum passed as property
    /// selects the branch Process uses to replay the entry.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) =>
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(
            this,
            oldValue,
            newValue,
            property);

    /// <summary>
    /// With withDescription the description is checked twice, translated and ordinal in
    /// IsDifferentToMainNode and again through CompareDescriptions, and both checks must pass.
    /// </summary>
    private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
    {
        if (other is not TableItemRefNodeYci otherNode) return false;
        if (withDescription ? IsDifferentToMainNode(otherNode) : AreValuesDifferent(otherNode)) return false;

        if (withDescription && !TableItemCompareExtension.CompareDescriptions(Description, otherNode.Description)) return false;

        return true;
    }
    
    /// <summary>
    /// Undo applies OldValue and redo applies NewValue through the normal methods, so a replay
    /// records entries again if a transaction is open. Entries with a null value are skipped. An
    /// unknown member of either enum throws ArgumentOutOfRangeException, and a property of any
    /// other type is ignored.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case TableItemRefNodeYciProperties tableItemRefNodeYciProp:
                switch (tableItemRefNodeYciProp)
                {
                    case TableItemRefNodeYciProperties.Description:
                        Description = processType == ProcessType.Undo
                            ? ((IDataTaskRef<string>)dataTaskRef).OldValue
                            : ((IDataTaskRef<string>)dataTaskRef).NewValue;

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;

            case YarnCarrierCollectionChangeType valueCollectionChangeType:
                switch (valueCollectionChangeType)
                {
                    case YarnCarrierCollectionChangeType.Added:
                        if (((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                RemoveValue(((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).NewValue.YarnCarrierNumber);
                            else
                                SetValue(((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).NewValue);

                            return;
                        }

                        break;
                    case YarnCarrierCollectionChangeType.Removed:
                        if (((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                SetValue(((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).OldValue);
                            else
                                RemoveValue(((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).OldValue.YarnCarrierNumber);
                            return;
                        }

                        break;
                    case YarnCarrierCollectionChangeType.Exchanged:
                        if (((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).OldValue != null && ((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).NewValue != null)
                        {
                            SetValue(processType == ProcessType.Undo
                                ? ((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).OldValue
                                : ((IDataTaskRef<YciYarnCarrierValue>)dataTaskRef).NewValue);
                            return;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
        }
    }
    
    /// <summary>
    /// A dataset245 version of -1 means the data is not stored, and null is returned. Version 1
    /// writes the key only when it is non-zero and the description only when it is non-empty, and
    /// sets v whenever anything was written. A node with key 0, no description and no values
    /// therefore yields null, while a node with only values still returns the element. Any other
    /// version throws VersionNotFoundException.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        int version = schema[StorageDataIdentifier.dataset245];
        if (version != -1)
        {
            if (version == 1)
            {
                if (singlePatternKey.Key != 0) targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
                if (!string.IsNullOrEmpty(description)) targetNode.SetAttributeValue("t1", description);
                foreach (YciYarnCarrierValue yarnCarrierValue in values.Values)
                    targetNode.Add(yarnCarrierValue.Save(schema, new YElement("n0")));
                if (targetNode.HasAttributes || targetNode.HasElements) targetNode.SetAttributeValue("v", version);
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        return null;
    }

    /// <summary>
    /// Only version 1 is read, and any other version is reported as VersionUnsupported and returns
    /// false. A bad attribute value is reported and reading goes on, and unknown attributes are
    /// reported as ignored.
    /// </summary>
    public bool Load(YElement node)
    {
        int attribVersion = node.VersionAttribute();
        if (attribVersion == 1)
        {
            // Each matched case ends with continue, so only unmatched attributes reach the
            // ValueIgnored warning below.
            for (XmlKind xmlKindAttrib = node.AttribIteratorXmlKindFirst(); xmlKindAttrib != XmlKind.None; xmlKindAttrib = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKindAttrib)
                {
                    case XmlKind.t1:
                        if (!node.AttribIteratorValue(out description)) FileReportWriter.AddError(node.Name.LocalName, xmlKindAttrib, FileReport.ErrorType.InvalidValue);

                        continue;
                    case XmlKind.t0:
                        if (!node.AttribIteratorValue(out singlePatternKey)) FileReportWriter.AddError(node.Name.LocalName, xmlKindAttrib, FileReport.ErrorType.InvalidValue);

                        continue;
                    case XmlKind.v:
                        continue;
                }

                FileReportWriter.AddWarning(node.Name.LocalName, xmlKindAttrib, FileReport.WarningType.ValueIgnored);
            }

            for (XmlKind xmlKindElement = node.ElementIteratorXmlKindFirst(out var child); xmlKindElement != XmlKind.None; xmlKindElement = node.ElementIteratorXmlKindNext(child))
                switch (xmlKindElement)
                {
                    // Each n0 is read into a temporary value and copied into one created by
                    // CreateValue, so the stored value belongs to this node. Carrier number 0 is
                    // dropped silently. A child that fails to load aborts with false, and the
                    // values read before it stay.
                    case XmlKind.n0:
                        var yarnCarrierValueYci = new YciYarnCarrierValue();
                        if (!yarnCarrierValueYci.Load(child))
                            return false;
                        if (yarnCarrierValueYci.YarnCarrierNumber > 0)
                            yarnCarrierValueYci.CopyTo(CreateValue(yarnCarrierValueYci.YarnCarrierNumber));
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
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
