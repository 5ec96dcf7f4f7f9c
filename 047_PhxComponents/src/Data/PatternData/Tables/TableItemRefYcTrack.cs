/*
 * Holds one YC track table entry on top of the base table item: two byte fields, an entry-type
 * enum, three optional bytes and two optional flags. Every setter works the same way: it skips
 * equal values, records an old/new transaction task, stores the value, marks the parent modified
 * and raises TableItemChanged. Process replays recorded tasks through those setters. Save writes
 * schema version 2 as short attributes plus a "pb" child for the base data. Load reads the same
 * layout back, writing fields directly, and passes "pb" to the base.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
// ReSharper disable PossibleInvalidOperationException

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Represents a table item reference for YC entries.
/// </summary>
internal class TableItemRefYcTrack : TableItemRefBase, ITableItemRefYcTrack
{
    #region Constructor

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="modifyParent">Parent element for modifications.</param>
    public TableItemRefYcTrack(TableRefBase modifyParent) : base(modifyParent)
    {
    }

    #endregion

    #region Implementation of the IPhxCloneable
    /// <inheritdoc cref="IPhxCloneable{T}.PhxClone"/>
    public override ITableItemRefBase PhxCloneIntern()
    {
        // The clone gets no parent, so the setters that CopyTo calls reach no SetModified through
        // modifyParent?.; the parent is left untouched by cloning.
        var ret = new TableItemRefYcTrack(null);
        // Passing true copies the key as well, so the clone matches the source item exactly, not
        // just its field values.
        CopyTo(ret, true);
        return ret;
    }

    /// <inheritdoc cref="IPhxCloneable{T}.PhxClone"/>
    public ITableItemRefYcTrack PhxClone() => (ITableItemRefYcTrack)PhxCloneIntern();

    #endregion
#region Specific events

/// <inheritdoc cref="PhxUiWeakEventManager"/>
private readonly WeakEvent tableItemChangedEvent = new();

/// <inheritdoc/>
public event EventHandler<EventArgs<TableItemRefYcTrackProperties>> TableItemChanged
{
    // Handlers are kept by the WeakEvent instance rather than a plain delegate field; subscribing
    // and unsubscribing go straight to it.
    add => tableItemChangedEvent.Add(value);
    remove => tableItemChangedEvent.Remove(value);
}


#endregion

#region Item properties

/// <inheritdoc/> 
public override TableKind Kind => TableKind.YcTrack;
/// <inheritdoc/>
public byte Track
{
    get => track;
    set
    {
        // Assigning the current value is a no-op: no transaction task, no modified flag and no
        // event. This keeps undo history free of empty steps.
        if (track == value)
            return;

        // Recorded before the field is overwritten, so the task still captures the old value that
        // Process uses for Undo; the generic type here must match the cast in Process.
        AddTransactionTask<byte>(track, value, TableItemRefYcTrackProperties.Track);

        track = value;
        // Null for a parentless item such as a fresh clone, in which case only the transaction and
        // the event happen.
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.Track);
    }
}

private byte track;

/// <inheritdoc/>
public byte ChangedTrackForTandemRight
{
    get => changedTrackForTandemRight;
    set
    {
        if (changedTrackForTandemRight == value)
            return;

        AddTransactionTask<byte>(changedTrackForTandemRight, value, TableItemRefYcTrackProperties.ChangedTrackForTandemRight);

        changedTrackForTandemRight = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.ChangedTrackForTandemRight);
    }
}

private byte changedTrackForTandemRight;

/// <inheritdoc/>
public YcTrackEntryType YcTrackEntryType
{
    get => ycTrackEntryType;
    set
    {
        if (ycTrackEntryType == value)
            return;

        AddTransactionTask<YcTrackEntryType>(ycTrackEntryType, value, TableItemRefYcTrackProperties.YcTrackEntryType);

        ycTrackEntryType = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.YcTrackEntryType);
    }
}

private YcTrackEntryType ycTrackEntryType;

/// <inheritdoc/>
public byte? TrackSplitPositionSen2
{
    get => trackSplitPositionSen2;
    set
    {
        // Nullable comparison: null to null counts as equal and returns, while null to 5 or 5 to
        // null counts as a change and is recorded.
        if (trackSplitPositionSen2 == value)
            return;

        AddTransactionTask<byte?>(trackSplitPositionSen2, value, TableItemRefYcTrackProperties.TrackSplitPositionSen2);

        trackSplitPositionSen2 = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.TrackSplitPositionSen2);
    }
}

private byte? trackSplitPositionSen2;

/// <inheritdoc/>
public byte? TrackSplitPositionSen3
{
    get => trackSplitPositionSen3;
    set
    {
        if (trackSplitPositionSen3 == value)
            return;

        AddTransactionTask<byte?>(trackSplitPositionSen3, value, TableItemRefYcTrackProperties.TrackSplitPositionSen3);

        trackSplitPositionSen3 = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.TrackSplitPositionSen3);
    }
}

private byte? trackSplitPositionSen3;

/// <inheritdoc/>
public byte? TrackSplitPositionSen4
{
    get => trackSplitPositionSen4;
    set
    {
        if (trackSplitPositionSen4 == value)
            return;

        AddTransactionTask<byte?>(trackSplitPositionSen4, value, TableItemRefYcTrackProperties.TrackSplitPositionSen4);

        trackSplitPositionSen4 = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.TrackSplitPositionSen4);
    }
}

private byte? trackSplitPositionSen4;

/// <inheritdoc/>
public bool? LeftSideForAllocationLocked
{
    get => leftSideForAllocationLocked;
    set
    {
        if (leftSideForAllocationLocked == value)
            return;

        AddTransactionTask<bool?>(leftSideForAllocationLocked, value, TableItemRefYcTrackProperties.LeftSideForAllocationLocked);

        leftSideForAllocationLocked = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.LeftSideForAllocationLocked);
    }
}

private bool? leftSideForAllocationLocked;

/// <inheritdoc/>
public bool? RightSideForAllocationLocked
{
    get => rightSideForAllocationLocked;
    set
    {
        if (rightSideForAllocationLocked == value)
            return;

        AddTransactionTask<bool?>(rightSideForAllocationLocked, value, TableItemRefYcTrackProperties.RightSideForAllocationLocked);

        rightSideForAllocationLocked = value;
        modifyParent?.SetModified();

        FireTableItemChangedEvent(TableItemRefYcTrackProperties.RightSideForAllocationLocked);
    }
}

private bool? rightSideForAllocationLocked;


#endregion

#region Public methods

/// <inheritdoc/>
public override void CopyTo(ITableItemRefBase item, bool withKey)
{
    // Throws InvalidCastException if the item is some other table item kind; only another
    // TableItemRefYcTrack is accepted.
    CopyTo((TableItemRefYcTrack)item, withKey);
}

/// <summary>
/// Copies data of the item to target item.
/// </summary>
/// <param name="target">Target item.</param>
/// <param name="withKey">Indicates whether key should be copied, too.</param>
public void CopyTo(TableItemRefYcTrack target, bool withKey = false)
{
    // Base data is copied first; each assignment below then goes through the target's setters.
    // Fields that differ on the target record tasks, mark its parent and fire its events, while
    // equal fields are skipped.
    base.CopyTo(target, withKey);
    target.Track = track;
    target.ChangedTrackForTandemRight = changedTrackForTandemRight;
    target.YcTrackEntryType = ycTrackEntryType;
    target.TrackSplitPositionSen2 = trackSplitPositionSen2;
    target.TrackSplitPositionSen3 = trackSplitPositionSen3;
    target.TrackSplitPositionSen4 = trackSplitPositionSen4;
    target.LeftSideForAllocationLocked = leftSideForAllocationLocked;
    target.RightSideForAllocationLocked = rightSideForAllocationLocked;
}

#endregion

#region Private methods

/// <inheritdoc/>
protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
{
    // Maps the base property to this type's enum by its name; Enum.Parse throws ArgumentException
    // when that name has no member here.
    FireTableItemChangedEvent((TableItemRefYcTrackProperties)Enum.Parse(typeof(TableItemRefYcTrackProperties), property.ToString()));
}

/// <summary>
/// Fires the TableItemChanged event.
/// </summary>
/// <param name="property">Property the has been changed.</param>
private void FireTableItemChangedEvent(TableItemRefYcTrackProperties property)
{
    tableItemChangedEvent.FireEvent(this,
        new EventArgs<TableItemRefYcTrackProperties>(property));
}

#endregion

#region IDataContractRef methods

/// <inheritdoc/>
public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
{
    base.Process(dataTaskRef, processType);

    // The base has already handled its own properties, so any property not of this type's enum
    // ends here.
    if (dataTaskRef.Property is not TableItemRefYcTrackProperties property)
        return;

    switch (property)
    {
        case TableItemRefYcTrackProperties.Track:
            // Undo takes OldValue and every other process type takes NewValue. Assigning through
            // the setter, not the field, makes the replay mark the parent and fire the event. The
            // cast to byte must match the type the setter recorded, or it throws
            // InvalidCastException.
            Track = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue :
                    ((IDataTaskRef<byte>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.ChangedTrackForTandemRight:
            ChangedTrackForTandemRight = processType == ProcessType.Undo ? ((IDataTaskRef<byte>)dataTaskRef).OldValue :
                    ((IDataTaskRef<byte>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.YcTrackEntryType:
            // The enum task was recorded as IDataTaskRef<YcTrackEntryType>, so the same closed
            // type is needed for the cast.
            YcTrackEntryType = processType == ProcessType.Undo ? ((IDataTaskRef<YcTrackEntryType>)dataTaskRef).OldValue :
                    ((IDataTaskRef<YcTrackEntryType>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.TrackSplitPositionSen2:
            // The nullable fields were recorded as byte?, so a null old or new value is restored
            // as null.
            TrackSplitPositionSen2 = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue :
                    ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.TrackSplitPositionSen3:
            TrackSplitPositionSen3 = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue :
                    ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.TrackSplitPositionSen4:
            TrackSplitPositionSen4 = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue :
                    ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.LeftSideForAllocationLocked:
            // The flags were recorded as bool?; casting to IDataTaskRef<bool> here would fail.
            LeftSideForAllocationLocked = processType == ProcessType.Undo ? ((IDataTaskRef<bool?>)dataTaskRef).OldValue :
                    ((IDataTaskRef<bool?>)dataTaskRef).NewValue;
            break;

        case TableItemRefYcTrackProperties.RightSideForAllocationLocked:
            RightSideForAllocationLocked = processType == ProcessType.Undo ? ((IDataTaskRef<bool?>)dataTaskRef).OldValue :
                    ((IDataTaskRef<bool?>)dataTaskRef).NewValue;
            break;

        default:
            // Reached only for a member of this enum that has no case above, so a new property
            // needs a case here as well as a setter.
            throw new ArgumentOutOfRangeException();
    }
}

#endregion

#region Data access

/// <inheritdoc/>
public override YElement Save(IStorageSchema schema, YElement targetNode)
{
    // A version of -1 means this dataset is not stored under the schema, so nothing is written and
    // null is returned.
    int version = schema[StorageDataIdentifier.dataset048];
    if (version == -1)
        return null;
    switch (version)
    {
        case 2:
            {
                // Default values are left out. For example, track 0 writes no t0, and Load then
                // leaves track at whatever the item already holds.
                if (track != 0)
                {
                    targetNode.SetAttributeValue("t0", track);
                }
                if (changedTrackForTandemRight != 0)
                {
                    targetNode.SetAttributeValue("t1", changedTrackForTandemRight);
                }
                if (ycTrackEntryType != 0)
                {
                    // Omitted when the enum's underlying value is 0. Load reads this back as a
                    // string and parses it with Enum.TryParse.
                    targetNode.SetAttributeValue("t2", ycTrackEntryType);
                }
                // Only set values are written. Null is left out, so the absence of t3 restores
                // null only on an item that is still null.
                if (trackSplitPositionSen2 != null)
                {
                    targetNode.SetAttributeValue("t3", trackSplitPositionSen2);
                }
                if (trackSplitPositionSen3 != null)
                {
                    targetNode.SetAttributeValue("t4", trackSplitPositionSen3);
                }
                if (trackSplitPositionSen4 != null)
                {
                    targetNode.SetAttributeValue("t5", trackSplitPositionSen4);
                }
                if (leftSideForAllocationLocked != null)
                {
                    targetNode.SetAttributeValue("t6", leftSideForAllocationLocked);
                }
                if (rightSideForAllocationLocked != null)
                {
                    targetNode.SetAttributeValue("t7", rightSideForAllocationLocked);
                }
                // The base data is always saved into a separate "pb" child, which Load picks out
                // by that name.
                targetNode.Add(base.Save(schema, new YElement("pb")));
                // The version attribute is added only if something was written, so an empty node
                // gets no "v".
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    // Load needs "v" to choose its reading branch; without it Load reports
                    // WrongNode and fails.
                    targetNode.SetAttributeValue("v", version);
                }
            }
            break;
        default:
            // Only version 2 is written; any other schema version throws VersionNotFoundException
            // naming this type.
            throw new VersionNotFoundException(GetType().FullName + ": " + version);
    }
    // Because "v" is set whenever any attribute or child exists, a non-null result always carries
    // its version.
    return targetNode.HasAttributes ? targetNode : null;
}


/// <inheritdoc/>
public override bool Load(YElement node)
{
    // The iterators signal the end by returning an XmlKind whose integer value is -1.
    const int iteratorEnd = -1;

    switch (node.VersionAttribute())
    {
        // A missing version attribute reports a WrongNode error and fails the load before any
        // field is read.
        case -1:
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        case 2:
            for (var attribute = node.AttribIteratorXmlKindFirst(); (int)attribute != iteratorEnd; attribute = node.AttribIteratorXmlKindNext())
            {
                switch (attribute)
                {
                    // "v" was already used to choose this branch, so it is skipped here.
                    case XmlKind.VersionAttribute:
                        break;
                    case XmlKind.t0:
                        // Reads straight into the field, bypassing the setter. No transaction,
                        // modified flag or event is raised while loading.
                        if (!node.AttribIteratorValue(out track))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        break;
                    case XmlKind.t1:
                        if (!node.AttribIteratorValue(out changedTrackForTandemRight))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        break;
                    case XmlKind.t2:
                        // Two steps: read the raw string, then parse it into the enum. A failure
                        // at either step reports InvalidValue, and the loop carries on with the
                        // other attributes.
                        if (!node.AttribIteratorValue(out string t2Number)
                            || !Enum.TryParse(t2Number, out ycTrackEntryType))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        break;
                    case XmlKind.t3:
                        // A temporary is used for the nullable fields, so a failed read reports an
                        // error and leaves trackSplitPositionSen2 unchanged instead of assigning
                        // to it.
                        if (!node.AttribIteratorValue(out byte t3Number))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        else
                            trackSplitPositionSen2 = t3Number;
                        break;
                    case XmlKind.t4:
                        if (!node.AttribIteratorValue(out byte t4Number))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        else
                            trackSplitPositionSen3 = t4Number;
                        break;
                    case XmlKind.t5:
                        if (!node.AttribIteratorValue(out byte t5Number))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        else
                            trackSplitPositionSen4 = t5Number;
                        break;
                    case XmlKind.t6:
                        // Same pattern for the flags: a value that does not parse as bool is
                        // reported and the field keeps its previous value.
                        if (!node.AttribIteratorValue(out bool t6Bool))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        else
                            leftSideForAllocationLocked = t6Bool;
                        break;
                    case XmlKind.t7:
                        if (!node.AttribIteratorValue(out bool t7Bool))
                            FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
                        else
                            rightSideForAllocationLocked = t7Bool;
                        break;
                    default:
                        // Unknown attributes only raise a ValueIgnored warning. They do not fail
                        // the load.
                        FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Child elements are walked separately after all attributes, handing each element to
            // the matching case.
            var elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
            while ((int)elementKind != iteratorEnd)
            {
                switch (elementKind)
                {
                    // A "pa" child is accepted without any action or warning.
                    case XmlKind.pa:
                        break;
                    case XmlKind.pb:
                        // A failed base load aborts with false. Attribute fields read above stay
                        // assigned.
                        if (!base.Load(element))
                            return false;
                        break;
                    default:
                        // Any other child element is ignored with a warning naming that element.
                        FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
                elementKind = node.ElementIteratorXmlKindNext(element);
            }
            break;
        default:
            // An unsupported version is logged as an error, but the method still returns true with
            // no field read.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
            break;
    }

    // True here means only that the node was structurally accepted; individual value errors go to
    // FileReportWriter.
    return true;
}

#endregion

}
