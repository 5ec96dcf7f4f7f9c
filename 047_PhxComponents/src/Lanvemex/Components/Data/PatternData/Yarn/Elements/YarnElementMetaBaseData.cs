/*
 * Holds a yarn element's descriptive metadata (text fields, flags, color, a thumbnail and a
 * modification history) and connects it to undo/redo, change notification and XML storage. Most
 * setters follow one sequence when the value differs: record the old and new value with the
 * transaction manager if one is open, store the field, mark the owning YarnBaseElementData
 * modified through SetModified, then raise Changed. Process replays a recorded task in either
 * direction by assigning through those same setters. Save writes the fields as short attributes
 * and child elements of a YElement. Load reads them straight back into the fields, so loading
 * records no task and raises no event.
 */
using Phx.Components.Data.PatternData.ModificationHistory;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Yarn.Elements;

/// <summary>
/// Provides common meta information about a <see cref="YarnBaseElementData"/>.
/// </summary>
public class YarnElementMetaBaseData : IYarnElementMetaBaseData, IDataContractRef, IDataContract, IPhxCloneable<IYarnElementMetaBaseData>, IModifyEnqueue, IPhxCloneable<YarnElementMetaBaseData>
{
    /// <summary>
    /// Backs the Changed event; add and remove forward to it, and FireChangedEvent raises it with
    /// the identifier of the property that changed.
    /// </summary>
    private readonly Phx.Components.Infrastructure.WeakEvent changedEvent = new();
    /// <summary>
    /// Backs ModificationHistoryCollectionChanged; only
    /// FireModificationHistoryCollectionChangedEvent raises it.
    /// </summary>
    private readonly Phx.Components.Infrastructure.WeakEvent modificationHistoryCollectionChangedEvent = new();

    private string name;
    private string filePath;
    private long variant;
    /// <summary>
    /// Readonly and created as a Thumbnail in the private constructor, which lets ThumbnailInternal
    /// cast it back. CopyTo copies into the target's own thumbnail instead of sharing this one.
    /// </summary>
    private readonly IThumbnail thumbnail;
    /// <summary>
    /// Holds a random color from the constructor until a setter, CopyTo or a loaded a3 attribute
    /// replaces it.
    /// </summary>
    private DataColor color;
    private ushort sortIndexForToolWindowsInProject;
    private bool isFirmware;
    private bool isFromDb;
    /// <summary>
    /// Neither saved nor loaded; its setter records a transaction task and raises Changed but does
    /// not call SetModified.
    /// </summary>
    private bool isOutOfDate;
    /// <summary>
    /// Starts true, so a fresh instance reports needing recalculation; unlike the other flags it is
    /// never saved, loaded or recorded as a transaction task.
    /// </summary>
    private bool isNativeOutOfDate = true;
    private bool isHiddenCps;
    private bool isHiddenCpsDesign;
    /// <summary>
    /// Guarded by a lock in the add, copy and patch methods; the ModificationHistory getter hands
    /// out this same list typed as read-only.
    /// </summary>
    private readonly List<IModificationHistoryItem> modificationHistory = new();
    private string description;
    private int shaderVersion;
    private string composition;
    private string producer;
    private string comment;

    /// <summary>
    /// Owner that SetModified forwards to; null for instances built by PhxClone, so their
    /// SetModified calls go nowhere. Relocate replaces it.
    /// </summary>
    private YarnBaseElementData modifyParent;

    /// <summary>
    /// Initializes a new instance of the <see cref="YarnElementMetaBaseData"/> class.
    /// </summary>
    private YarnElementMetaBaseData()
    {
        // Gives every new instance a color before anything is set, copied or loaded.
        this.color = DataColor.Random;
        // The thumbnail is constructed with a reference to this instance.
        this.thumbnail = new Thumbnail(this);
    }

    /// <summary>
    /// Occurs when <see cref="YarnElementMetaBaseData"/> has changed.
    /// </summary>
    public event EventHandler<EventArgs<YarnElementMetaBaseDataProperties>> Changed
    {
        add
        {
            // Subscriptions live in the WeakEvent field, and handlers are reached only through
            // FireChangedEvent.
            this.changedEvent.Add(value);
        }

        remove
        {
            this.changedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Occurs when the modification history collection has changed.
    /// </summary>
    public event EventHandler<EventArgs<YarnElementMetaBaseDataModificationHistoryCollectionChangeType, IModificationHistoryItem>> ModificationHistoryCollectionChanged
    {
        add
        {
            this.modificationHistoryCollectionChangedEvent.Add(value);
        }

        remove
        {
            this.modificationHistoryCollectionChangedEvent.Remove(value);
        }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name
    {
        get
        {
            return this.name;
        }

        set
        {
            // The equality guard keeps a same-value assignment from recording an empty undo step,
            // marking the parent modified or raising Changed; replaying a task that is already
            // applied therefore does nothing.
            if (this.name != value)
            {
                // Recorded before the field changes so the task captures the previous value;
                // Process undoes by writing OldValue back through this setter.
                this.AddTransactionTask(this.name, value, YarnElementMetaBaseDataProperties.Name);

                this.name = value;
                this.SetModified();

                // Raised last, so handlers see the new value and a parent already marked modified.
                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Name);
            }
        }
    }

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    public string FilePath
    {
        get
        {
            return this.filePath;
        }

        set
        {
            if (this.filePath != value)
            {
                // Recorded as string, matching the IDataTaskRef<string> cast Process uses for
                // FilePath.
                this.AddTransactionTask(this.filePath, value, YarnElementMetaBaseDataProperties.FilePath);

                this.filePath = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.FilePath);
            }
        }
    }

    /// <summary>
    /// Gets or sets the variant.
    /// </summary>
    public long Variant
    {
        get
        {
            return this.variant;
        }

        set
        {
            if (this.variant != value)
            {
                // Recorded as long, which is why Process casts the task to IDataTaskRef<long> for
                // this property; the type passed here and the cast there must stay matched or the
                // cast throws.
                this.AddTransactionTask(this.variant, value, YarnElementMetaBaseDataProperties.Variant);

                this.variant = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Variant);
            }
        }
    }

    /// <summary>
    /// Gets the thumbnail.
    /// </summary>
    public IThumbnail Thumbnail
    {
        get
        {
            return this.thumbnail;
        }
    }

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    /// <value>
    /// The color.
    /// </value>
    public DataColor Color
    {
        get
        {
            return this.color;
        }

        set
        {
            if (this.color != value)
            {
                // Recorded as DataColor; Process casts to IDataTaskRef<DataColor> to read it back.
                this.AddTransactionTask(this.color, value, YarnElementMetaBaseDataProperties.Color);

                this.color = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Color);
            }
        }
    }

    /// <summary>
    /// Gets or sets the sort index.
    /// </summary>
    public ushort SortIndexForToolWindowsInProject
    {
        get
        {
            return this.sortIndexForToolWindowsInProject;
        }

        set
        {
            if (this.sortIndexForToolWindowsInProject != value)
            {
                // Recorded as ushort, so Process casts to IDataTaskRef<ushort>; Save widens the
                // same value to int when writing.
                this.AddTransactionTask(this.sortIndexForToolWindowsInProject, value, YarnElementMetaBaseDataProperties.SortIndexForToolWindowsInProject);

                this.sortIndexForToolWindowsInProject = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.SortIndexForToolWindowsInProject);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is firmware.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is firmware; otherwise, <c>false</c>.
    /// </value>
    public bool IsFirmware
    {
        get
        {
            return this.isFirmware;
        }

        set
        {
            if (this.isFirmware != value)
            {
                // Recorded as bool; every bool flag with a task is replayed by Process through an
                // IDataTaskRef<bool> cast.
                this.AddTransactionTask(this.isFirmware, value, YarnElementMetaBaseDataProperties.IsFirmware);

                this.isFirmware = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsFirmware);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is from database.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is from database; otherwise, <c>false</c>.
    /// </value>
    public bool IsFromDb
    {
        get
        {
            return this.isFromDb;
        }

        set
        {
            if (this.isFromDb != value)
            {
                this.AddTransactionTask(this.isFromDb, value, YarnElementMetaBaseDataProperties.IsFromDb);

                this.isFromDb = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsFromDb);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the element is out of date.
    /// </summary>
    public bool IsOutOfDate
    {
        get
        {
            return this.isOutOfDate;
        }

        set
        {
            if (this.isOutOfDate != value)
            {
                this.AddTransactionTask(this.isOutOfDate, value, YarnElementMetaBaseDataProperties.IsOutOfDate);

                // No SetModified call here, unlike the neighbouring setters; Save does not write
                // this flag, so the change leaves no persisted state behind.
                this.isOutOfDate = value;
                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsOutOfDate);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the native element needs recalculation.
    /// </summary>
    public bool IsNativeOutOfDate
    {
        get
        {
            return this.isNativeOutOfDate;
        }

        set
        {
            if (this.isNativeOutOfDate != value)
            {
                // No transaction task and no SetModified: Process has no case for this property
                // and would throw in its default branch if asked to replay it.
                this.isNativeOutOfDate = value;
                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsNativeOutOfDate);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is hidden in the CPS application.
    /// </summary>
    public bool IsHiddenCps
    {
        get
        {
            return this.isHiddenCps;
        }

        set
        {
            if (this.isHiddenCps != value)
            {
                this.AddTransactionTask(this.isHiddenCps, value, YarnElementMetaBaseDataProperties.IsHiddenCps);

                this.isHiddenCps = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsHiddenCps);
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is hidden in the CPS Design application.
    /// </summary>
    public bool IsHiddenCpsDesign
    {
        get
        {
            return this.isHiddenCpsDesign;
        }

        set
        {
            if (this.isHiddenCpsDesign != value)
            {
                this.AddTransactionTask(this.isHiddenCpsDesign, value, YarnElementMetaBaseDataProperties.IsHiddenCpsDesign);

                this.isHiddenCpsDesign = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.IsHiddenCpsDesign);
            }
        }
    }

    /// <summary>
    /// Gets the modification history.
    /// </summary>
    public IReadOnlyList<IModificationHistoryItem> ModificationHistory
    {
        get
        {
            // Returns the live list, not a copy, so a caller sees later additions and the Clear in
            // PatchModificationHistoryForDB.
            return this.modificationHistory;
        }
    }

    /// <summary>
    /// Gets or sets the text input by the user containing information about this instance.
    /// </summary>
    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            if (this.description != value)
            {
                // Recorded as string; the Description case in Process reads it back through
                // IDataTaskRef<string>.
                this.AddTransactionTask(this.description, value, YarnElementMetaBaseDataProperties.Description);

                this.description = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Description);
            }
        }
    }

    /// <summary>
    /// Gets or sets the shader version.
    /// </summary>
    public int ShaderVersion
    {
        get
        {
            return this.shaderVersion;
        }

        set
        {
            if (this.shaderVersion != value)
            {
                // Recorded as int, matching the IDataTaskRef<int> cast in Process.
                this.AddTransactionTask(this.shaderVersion, value, YarnElementMetaBaseDataProperties.ShaderVersion);

                this.shaderVersion = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.ShaderVersion);
            }
        }
    }

    /// <summary>
    /// Gets or sets the composition.
    /// </summary>
    public string Composition
    {
        get
        {
            return this.composition;
        }

        set
        {
            if (this.composition != value)
            {
                this.AddTransactionTask(this.composition, value, YarnElementMetaBaseDataProperties.Composition);

                this.composition = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Composition);
            }
        }
    }

    /// <summary>
    /// Gets or sets the producer.
    /// </summary>
    public string Producer
    {
        get
        {
            return this.producer;
        }

        set
        {
            if (this.producer != value)
            {
                this.AddTransactionTask(this.producer, value, YarnElementMetaBaseDataProperties.Producer);

                this.producer = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Producer);
            }
        }
    }

    /// <summary>
    /// Gets or sets the comment.
    /// </summary>
    public string Comment
    {
        get
        {
            return this.comment;
        }

        set
        {
            if (this.comment != value)
            {
                this.AddTransactionTask(this.comment, value, YarnElementMetaBaseDataProperties.Comment);

                this.comment = value;
                this.SetModified();

                this.FireChangedEvent(YarnElementMetaBaseDataProperties.Comment);
            }
        }
    }

    /// <inheritdoc/>
    void IYarnElementMetaBaseData.CopyTo(IYarnElementMetaBaseData target)
    {
        // The cast throws InvalidCastException when target is some other IYarnElementMetaBaseData
        // implementation.
        this.CopyTo((YarnElementMetaBaseData)target);
    }

    /// <summary>
    /// Copies specified instance to specified target instance.
    /// </summary>
    /// <param name="target"> Specifies target instance. </param>
    internal void CopyTo(YarnElementMetaBaseData target)
    {
        // Values go through the target's setters, so only properties that differ on the target
        // change. Each such change follows that setter's rules, usually recording a task when a
        // transaction is open, marking the target's parent modified and raising the target's
        // Changed event.
        target.Name = this.name;
        target.FilePath = this.filePath;
        target.Variant = this.variant;
        // Copies into the target's existing thumbnail object rather than handing over this
        // instance's thumbnail.
        this.thumbnail.CopyTo(target.Thumbnail);
        target.Color = this.color;
        target.SortIndexForToolWindowsInProject = this.sortIndexForToolWindowsInProject;
        target.IsFirmware = this.isFirmware;
        target.IsFromDb = this.isFromDb;
        target.IsOutOfDate = this.isOutOfDate;
        target.IsNativeOutOfDate = this.isNativeOutOfDate;
        target.IsHiddenCps = this.isHiddenCps;
        target.IsHiddenCpsDesign = this.isHiddenCpsDesign;
        // History is written directly into the target's list, so unlike the properties it raises
        // no ModificationHistoryCollectionChanged event and records no transaction task.
        this.CopyModificationHistoryCollection(target);
        target.Description = this.description;
        target.ShaderVersion = this.shaderVersion;
        target.Composition = this.composition;
        target.Producer = this.producer;
        target.Comment = this.comment;
    }

    /// <inheritdoc/>
    IYarnElementMetaBaseData IPhxCloneable<IYarnElementMetaBaseData>.PhxClone()
    {
        // The private constructor leaves modifyParent null, so SetModified calls made by the
        // clone's setters during CopyTo reach no parent.
        YarnElementMetaBaseData clone = new YarnElementMetaBaseData();

        this.CopyTo(clone);

        return clone;
    }

    /// <inheritdoc/>
    public YarnElementMetaBaseData PhxClone()
    {
        // Same construction as the explicit interface clone, returning the concrete type.
        YarnElementMetaBaseData clone = new YarnElementMetaBaseData();

        this.CopyTo(clone);

        return clone;
    }

    /// <summary>
    /// Fires the changed event.
    /// </summary>
    private void FireChangedEvent(YarnElementMetaBaseDataProperties property)
    {
        // The event arguments carry only the property identifier, not the old or new value.
        this.changedEvent.FireEvent(this, new EventArgs<YarnElementMetaBaseDataProperties>(property));
    }

    /// <summary>
    /// Fires the modification history collection changed event for the specified item and the specified change type.
    /// </summary>
    private void FireModificationHistoryCollectionChangedEvent(YarnElementMetaBaseDataModificationHistoryCollectionChangeType changeType, ModificationHistoryItem item)
    {
        // Only AddModificationToHistory(ModificationHistoryItem) calls this; loading, copying and
        // patching change the list without it.
        this.modificationHistoryCollectionChangedEvent.FireEvent(this, new EventArgs<YarnElementMetaBaseDataModificationHistoryCollectionChangeType, IModificationHistoryItem>(changeType, item));
    }

    /// <inheritdoc/>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Tasks whose Property is not a YarnElementMetaBaseDataProperties value are ignored. Undo
        // assigns OldValue and any other process type assigns NewValue, both through the public
        // setters. Example: after Name went from "A" to "B", Undo sets Name back to "A", and a
        // redo sets "B" again.
        if (dataTaskRef.Property is YarnElementMetaBaseDataProperties property)
        {
            switch (property)
            {
                case YarnElementMetaBaseDataProperties.Name:
                    this.Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.FilePath:
                    this.FilePath = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Variant:
                    this.Variant = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue : ((IDataTaskRef<long>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Color:
                    this.Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.SortIndexForToolWindowsInProject:
                    this.SortIndexForToolWindowsInProject = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.IsFirmware:
                    this.IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.IsFromDb:
                    this.IsFromDb = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.IsOutOfDate:
                    this.IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.IsHiddenCps:
                    this.IsHiddenCps = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.IsHiddenCpsDesign:
                    this.IsHiddenCpsDesign = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Description:
                    this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.ShaderVersion:
                    this.ShaderVersion = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Composition:
                    this.Composition = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Producer:
                    this.Producer = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                case YarnElementMetaBaseDataProperties.Comment:
                    this.Comment = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                    break;

                default:
                    // Reached for a property with no case, such as IsNativeOutOfDate, whose setter
                    // never records a task.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// If a transaction is open, adds a new data task element to the transaction manager.
    /// <para>
    /// Silently does nothing otherwise.
    /// </para>
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        // When TransactionManagerAccess.Instance is null the call is skipped, so setters still
        // work with no transaction manager present.
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <inheritdoc/>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema maps this identifier to the format version to write; -1 makes Save return
        // null and write nothing, 1 writes the layout below, and any other value throws.
        const StorageDataIdentifier Identifier = StorageDataIdentifier.dataset350;
        const int CurrentVersion = 1;

        int version = schema[Identifier];

        if (version == -1)
        {
            return null;
        }

        if (version == CurrentVersion)
        {
            // Null or empty strings are left out, so Load skips them and a freshly built instance
            // keeps null for that field.
            if (!string.IsNullOrEmpty(this.name))
            {
                targetNode.SetAttributeValue("a0", this.name);
            }

            if (!string.IsNullOrEmpty(this.filePath))
            {
                targetNode.SetAttributeValue("a1", this.filePath);
            }

            // Numbers and flags are written every time, even when zero or false.
            targetNode.SetAttributeValue("a2", this.variant);

            // The thumbnail saves itself into a new child element n0, and Load passes that element
            // back to thumbnail.Load.
            targetNode.Add(this.thumbnail.Save(schema, new YElement("n0")));

            // Stored as hex text; Load parses it with DataColor.TryParse.
            targetNode.SetAttributeValue("a3", this.color.ToHex());

            // Widened to int for writing; Load parses it back with ushort.TryParse.
            targetNode.SetAttributeValue("a4", (int)this.sortIndexForToolWindowsInProject);

            targetNode.SetAttributeValue("a5", this.isFirmware);

            targetNode.SetAttributeValue("a6", this.isFromDb);

            targetNode.SetAttributeValue("a7", this.isHiddenCps);

            targetNode.SetAttributeValue("a8", this.isHiddenCpsDesign);

            // Each history item becomes its own n1 child, and Load appends one item for each n1 it
            // meets.
            foreach (IModificationHistoryItem element in this.modificationHistory)
            {
                targetNode.Add(element.Save(schema, new YElement("n1")));
            }

            if (!string.IsNullOrEmpty(this.description))
            {
                targetNode.SetAttributeValue("a9", this.description);
            }

            targetNode.SetAttributeValue("b0", this.shaderVersion);

            if (!string.IsNullOrEmpty(this.composition))
            {
                targetNode.SetAttributeValue("b1", this.composition);
            }

            if (!string.IsNullOrEmpty(this.producer))
            {
                targetNode.SetAttributeValue("b2", this.producer);
            }

            if (!string.IsNullOrEmpty(this.comment))
            {
                targetNode.SetAttributeValue("b3", this.comment);
            }

            // The version attribute v is written only when some other attribute or child was
            // written.
            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", version);
            }
        }
        else
        {
            // Any schema version other than -1 or 1 is unsupported for writing.
            throw new System.Data.VersionNotFoundException($"{this.GetType().FullName}: {version}");
        }

        // A node with no attributes is returned as null rather than as an empty element.
        if (!targetNode.HasAttributes)
        {
            return null;
        }

        return targetNode;
    }

    /// <inheritdoc/>
    public bool Load(YElement node)
    {
        // A -1 result is treated as a wrong node: it is reported as an error and Load fails.
        int version = node.VersionAttribute();

        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);

            return false;
        }

        if (version == 1)
        {
            // Attributes are read straight into the backing fields, bypassing the setters, so
            // loading records no transaction task, calls no SetModified and raises no Changed
            // event. Fields with no matching attribute keep their current values.
            for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
            {
                switch (kind)
                {
                    case XmlKind.v:
                        break;

                    case XmlKind.a0:
                        if (!node.AttribIteratorValue(out this.name))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a1:
                        if (!node.AttribIteratorValue(out this.filePath))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a2:
                        // If the value cannot be read, the || short-circuits and variant is
                        // untouched; if the text is present but malformed, such as "12x",
                        // long.TryParse logs the error and leaves variant at 0, not its earlier
                        // value.
                        if (!node.AttribIteratorValue(out string stringValue) || !long.TryParse(stringValue, out this.variant))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a3:
                        // The raw text is read first and then parsed back from the hex form Save
                        // writes.
                        if (!node.AttribIteratorValue(out string colorString) || !DataColor.TryParse(colorString, out this.color))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a4:
                        // Text such as "70000" is outside the ushort range, so ushort.TryParse
                        // fails and also resets the field to 0.
                        if (!node.AttribIteratorValue(out string indexString) || !ushort.TryParse(indexString, out this.sortIndexForToolWindowsInProject))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a5:
                        // bool.TryParse ignores case and sets the field to false when it fails.
                        if (!node.AttribIteratorValue(out string firmwareStringValue) || !bool.TryParse(firmwareStringValue, out this.isFirmware))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a6:
                        if (!node.AttribIteratorValue(out string isFromDbValue) || !bool.TryParse(isFromDbValue, out this.isFromDb))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a7:
                        if (!node.AttribIteratorValue(out string stringCpsValue) || !bool.TryParse(stringCpsValue, out this.isHiddenCps))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a8:
                        // Same outcome as the combined checks above, with the read and the parse
                        // failures reported in separate branches.
                        if (!node.AttribIteratorValue(out string stringCpsDesignValue))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }
                        else if (!bool.TryParse(stringCpsDesignValue, out this.isHiddenCpsDesign))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.a9:
                        if (!node.AttribIteratorValue(out this.description))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.b0:
                        if (!node.AttribIteratorValue(out string shaderVersionValue) || !int.TryParse(shaderVersionValue, out this.shaderVersion))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.b1:
                        if (!node.AttribIteratorValue(out this.composition))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.b2:
                        if (!node.AttribIteratorValue(out this.producer))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    case XmlKind.b3:
                        if (!node.AttribIteratorValue(out this.comment))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
                        }

                        break;

                    // Unknown attributes produce a warning and are skipped, so extra attributes do
                    // not fail the load.
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Child elements are handled after all attributes, so a failure here happens after the
            // attribute values are already in the fields.
            for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
            {
                switch (kind)
                {
                    case XmlKind.v:
                        break;

                    case XmlKind.n0:
                        // A thumbnail that fails to load makes the whole Load return false, with
                        // the attributes already read left in place.
                        if (!this.thumbnail.Load(element))
                        {
                            return false;
                        }

                        break;

                    case XmlKind.n1:
                        // Each stored item is created with the Imported classification and then
                        // filled in by item.Load.
                        ModificationHistoryItem item = this.CreateNewModificationHistoryItem();

                        if (!item.Load(element))
                        {
                            return false;
                        }

                        // Added through the private method that raises no collection-changed
                        // event; an item that fails to load returns false before it is added, and
                        // items added earlier stay in the list.
                        this.AddModificationHistoryItem(item);

                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
        }
        else
        {
            // An unsupported version is reported, but Load still returns true without reading
            // anything.
            FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
        }

        return true;
    }

    /// <summary>
    /// Creates a new instance of <see cref="ModificationHistoryItem"/>.
    /// </summary>
    /// <returns> The instance of <see cref="ModificationHistoryItem"/>. </returns>
    [SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "VS2022 17.1")]
    private ModificationHistoryItem CreateNewModificationHistoryItem()
    {
        return new ModificationHistoryItem(ModificationHistoryClassification.Imported);
    }

    /// <summary>
    /// Adds a <see cref="ModificationHistoryItem"/> to this instance.
    /// </summary>
    /// <param name="element"> Specifies an instance of <see cref="ModificationHistoryItem"/> to add. </param>
    private void AddModificationHistoryItem(ModificationHistoryItem element)
    {
        // Locks the list for the add and raises no event; Load is the caller.
        lock (this.modificationHistory)
        {
            this.modificationHistory.Add(element);
        }
    }

    /// <summary>
    /// Adds a <see cref="ModificationHistoryItem"/> to this instance.
    /// </summary>
    /// <param name="modificationHistoryItem"> Specifies an instance of <see cref="ModificationHistoryItem"/> to add. </param>
    internal void AddModificationToHistory(ModificationHistoryItem modificationHistoryItem)
    {
        lock (this.modificationHistory)
        {
            this.modificationHistory.Add(modificationHistoryItem);
            // Raised inside the lock, so handlers run while it is held and another thread adding
            // history waits until they return.
            this.FireModificationHistoryCollectionChangedEvent(YarnElementMetaBaseDataModificationHistoryCollectionChangeType.Added, modificationHistoryItem);
        }
    }

    /// <summary>
    /// Copies the modification history collection of the properties of specified target.
    /// </summary>
    /// <param name="target"> Specifies the target <see cref="YarnElementMetaBaseData"/>. </param>
    private void CopyModificationHistoryCollection(YarnElementMetaBaseData target)
    {
        target.modificationHistory.Clear();

        lock (this.modificationHistory)
        {
            target.modificationHistory.Clear();

            // OfType keeps only ModificationHistoryItem entries, and the target receives the
            // result of CreateClone for each one.
            foreach (ModificationHistoryItem item in this.modificationHistory.OfType<ModificationHistoryItem>())
            {
                target.modificationHistory.Add(item.CreateClone());
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="YarnElementMetaBaseData"/> class.
    /// </summary>
    public YarnElementMetaBaseData(YarnBaseElementData yarnBaseElementData)
        : this()
    {
        // Sets the owner that SetModified forwards to; the chained private constructor has already
        // chosen the random color and built the thumbnail.
        this.modifyParent = yarnBaseElementData;
    }

    /// <summary>
    /// Gets an instance of a storage thumbnail.
    /// </summary>
    internal Thumbnail ThumbnailInternal
    {
        get
        {
            // The readonly field is only ever assigned a Thumbnail, in the private constructor, so
            // this cast succeeds.
            return (Thumbnail)this.thumbnail;
        }
    }

    /// <summary>
    /// Called by the element to signalizes that the element was modified.
    /// </summary>
    public void SetModified()
    {
        // Forwards to the owning element; with no owner, as for a clone, it does nothing.
        this.modifyParent?.SetModified();
    }

    /// <summary>
    /// Moves this instance to a new parent.
    /// </summary>
    /// <param name="newModifyParent"> Specifies the new parent. </param>
    internal virtual void Relocate(YarnBaseElementData newModifyParent)
    {
        // Only changes where later SetModified calls go; the previous owner is not notified.
        this.modifyParent = newModifyParent;
    }

    /// <summary>
    /// Adds a modification history for specified reason.
    /// </summary>
    /// <param name="modificationHistoryClassification"> Specifies the reason. </param>
    public void AddModificationToHistory(ModificationHistoryClassification modificationHistoryClassification)
    {
        // The item is added with a collection-changed event first, so its handlers run before the
        // owner is marked modified.
        this.AddModificationToHistory(new ModificationHistoryItem(modificationHistoryClassification));

        this.SetModified();
    }

    /// <inheritdoc/>
    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
    }

    /// <inheritdoc/>
    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    /// <inheritdoc/>
    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    /// <inheritdoc/>
    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
    }

    /// <inheritdoc/>
    public void UpdateTableUsed(Key16 oldKey, Key16 newKey, Tables.TableKind targetTableKind, IDataContract source)
    {
    }

    /// <inheritdoc/>
    public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
    {
    }

    /// <summary>
    /// Removes all modifications history and adds created and last changed items.
    /// </summary>
    public void PatchModificationHistoryForDB()
    {
        lock (this.modificationHistory)
        {
            // Keeps the timestamps of the earliest Created entry and the latest Changed entry;
            // every other entry is discarded by the Clear below.
            IModificationHistoryItem first = this.modificationHistory.FirstOrDefault(a => a.Modification == ModificationHistoryClassification.Created);
            IModificationHistoryItem last = this.modificationHistory.LastOrDefault(a => a.Modification == ModificationHistoryClassification.Changed);

            this.modificationHistory.Clear();

            // The new Created entry takes the old Created timestamp, or the current local time
            // when the history had no Created entry.
            ModificationHistoryItem create = new ModificationHistoryItem("DALRANIX", first?.Timestamp ?? DateTime.Now, string.Empty, ModificationHistoryClassification.Created);

            this.modificationHistory.Add(create);

            // variant is written directly, bypassing the Variant setter, so no task, SetModified
            // or Changed event follows. Example: Created at t1 and Changed entries at t2 and t3
            // leave [Created t1, Changed t3] with variant = t3.ToFileTime().
            this.variant = create.Timestamp.ToFileTime();

            // With no Changed entry the history holds only the Created item, and variant stays
            // that item's file time.
            if (last != null)
            {
                ModificationHistoryItem change = new ModificationHistoryItem("DALRANIX", last.Timestamp, string.Empty, ModificationHistoryClassification.Changed);

                this.modificationHistory.Add(change);

                this.variant = change.Timestamp.ToFileTime();
            }
        }
    }

    /// <summary>
    /// Sets the thumbnail dirty, indicating that it has to be recreated.
    /// </summary>
    public void InvalidThumbnail()
    {
        // Only marks the thumbnail dirty through the concrete Thumbnail; it raises no Changed
        // event and does not call SetModified.
        this.ThumbnailInternal.SetDirty();
    }
}
