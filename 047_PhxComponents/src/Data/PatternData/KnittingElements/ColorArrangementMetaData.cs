  /*
   * Holds the descriptive metadata of one color arrangement and keeps it in step with undo, change
   * notification and XML storage. The metadata covers name, file path, fabric type, color,
   * visibility flags, a file-time variant stamp and a modification history. The usual setter path
   * is: skip an equal value, hand old and new value to the transaction manager, store the field,
   * mark the owning ColorArrangementData modified, and raise Changed. Process later replays those
   * recorded values for undo and redo through the same setters. Save writes the fields for storage
   * dataset 4, and Load reads format versions 1 to 4 straight into the fields, bypassing setters,
   * events and transactions. The only lock taken is on the history list, and CopyTo copies
   * everything, cloning history items, into another metadata object.
   */
  using JetBrains.Annotations;

using Phx.Components.Data.PatternData.KnittingElements;

using System;
using XmlFile = System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.KnittingElements
{
  /// <summary>
  /// Each instance is tied to the ColorArrangementData passed to its constructor. It exposes that
  /// arrangement through both IColorArrangementMetaData and IKnittingElementMetaBaseData, and
  /// implements IDataContractRef so recorded transaction tasks can be handed back to Process.
  /// </summary>
  internal class ColorArrangementMetaData : CustomMeta.CustomMetaDataBase, IColorArrangementMetaData, IDataContractRef
  {
    #region implementation of the interface IKnittingElementMetaData
    /// <summary>
    /// Owning arrangement. Most setters call its SetModified, and the firmware Name lookup uses its
    /// Id; being readonly, the link cannot change after construction.
    /// </summary>
    private readonly ColorArrangementData colorArrangement;

    /// <summary>
    /// The thumbnail is created here from the same arrangement; its field is readonly, so this is
    /// the only place it is assigned.
    /// </summary>
    public ColorArrangementMetaData(ColorArrangementData colorArrangement)
    {
      this.colorArrangement = colorArrangement;
      thumbnail = new Thumbnail(this.colorArrangement);
    }

    /// <summary>
    /// Backing store for the Changed event: FireChangedEvent raises it, and the event accessors
    /// forward subscriptions to it.
    /// </summary>
    private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

    #region ImplementationOfIColorArrangementMetaData

    #region ImplementationOfIKnittingElementMetaData
    /// <summary>
    /// The explicit interface members and the internal ColorArrangement property all return the
    /// same owning object, typed as each caller needs.
    /// </summary>
    IColorArrangementData IColorArrangementMetaData.ColorArrangement => colorArrangement;

    [NotNull]
    internal ColorArrangementData ColorArrangement => colorArrangement;

    IKnittingElementBaseData IKnittingElementMetaBaseData.KnittingElementBase => colorArrangement;
    #endregion

    /// <summary>
    /// Raw stored name. It is what Save writes and CopyTo copies, even when the Name getter returns
    /// a translated text instead.
    /// </summary>
    private string name = string.Empty;

    [System.Xml.Serialization.XmlIgnore]
    public string Name
    {
      get
      {
        // For firmware elements the getter ignores the field and looks up a translation by the
        // arrangement's Id, so setting Name on such an element changes the field without changing
        // what the getter returns.
        if (IsFirmware)
        {
          return Translation.TranslationManager.GetTextByKDB(colorArrangement.Id);
        }
        else
        {
          return name;
        }
      }
      set
      {
        var oldValue = name;
        // Shared setter pattern: an equal value does nothing; otherwise undo data is recorded, the
        // field is updated, the owner is marked modified and Changed is raised with the key that
        // Process switches on.
        if (name != value)
        {
          // Recorded before the field is overwritten, so the task still holds the old value that
          // an undo must restore.
          AddTransactionTask(oldValue, value, ColorArrangementMetaDataProperties.Name);
          name = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.Name);
        }
      }
    }

    /// <summary>
    /// Empty by default; Save writes the path attribute only when it is non-empty.
    /// </summary>
    private string filePath = string.Empty;

    public string FilePath
    {
      get => filePath;
      set
      {
        if (filePath != value)
        {
          AddTransactionTask(filePath, value, ColorArrangementMetaDataProperties.FilePath);
          filePath = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.FilePath);
        }
      }
    }

    /// <summary>
    /// Saved only when it differs from default(FabricType), and read back only by format versions 2
    /// and later. CopyTo into a ModuleMetaData leaves it out.
    /// </summary>
    private FabricType fabricType;

    public FabricType FabricType
    {
      get => fabricType;
      set
      {
        if (fabricType != value)
        {
          AddTransactionTask(fabricType, value, ColorArrangementMetaDataProperties.FabricType);
          fabricType = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.FabricType);
        }
      }
    }

    /// <summary>
    /// Save never writes this flag, so it survives only in memory and through CopyTo. Its setter
    /// records undo data but does not mark the owner modified.
    /// </summary>
    private bool isOutOfDate = false;
    [System.Xml.Serialization.XmlIgnore]
    public bool IsOutOfDate
    {
      get => isOutOfDate;
      set
      {
        if (isOutOfDate != value)
        {
          AddTransactionTask(isOutOfDate, value, ColorArrangementMetaDataProperties.IsOutOfDate);
          isOutOfDate = value;
          FireChangedEvent(ColorArrangementMetaDataProperties.IsOutOfDate);
        }
      }
    }

    /// <summary>
    /// Stamp in Windows file-time units (100-nanosecond ticks since 1601 UTC), starting at the
    /// moment of construction. Save always writes it, and PatchModificationHistoryForDB overwrites
    /// it with history timestamps.
    /// </summary>
    private long variant = DateTime.Now.ToFileTime();

    public long Variant
    {
      get => variant;
      // Unlike Name or Color, changing Variant records undo data and raises Changed but leaves the
      // owner's modified state alone.
      set
      {
        if (variant != value)
        {
          AddTransactionTask(variant, value, ColorArrangementMetaDataProperties.Variant);
          variant = value;
          FireChangedEvent(ColorArrangementMetaDataProperties.Variant);
        }
      }
    }

    /// <summary>
    /// Converts the stamp back to local time, so a value made by DateTime.Now.ToFileTime()
    /// round-trips to the same instant. A loaded value outside the file-time range makes
    /// FromFileTime throw ArgumentOutOfRangeException.
    /// </summary>
    public DateTime VariantAsDateTime => DateTime.FromFileTime(variant);

    /// <summary>
    /// Starts as DataColor.Random. Save always writes it as hex, and Load replaces it only when the
    /// stored text parses.
    /// </summary>
    private DataColor color = DataColor.Random;

    public DataColor Color
    {
      get => color;
      set
      {
        if (color != value)
        {
          AddTransactionTask(color, value, ColorArrangementMetaDataProperties.Color);
          color = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.Color);
        }
      }
    }

    /// <summary>
    /// Zero is both the default and the value Save omits; only format versions 2 and later read it
    /// back.
    /// </summary>
    private ushort sortIndexForToolWindowsInProject = 0;

    public ushort SortIndexForToolWindowsInProject
    {
      get => sortIndexForToolWindowsInProject;
      set
      {
        if (sortIndexForToolWindowsInProject != value)
        {
          AddTransactionTask(sortIndexForToolWindowsInProject, value, ColorArrangementMetaDataProperties.SortIndexForToolWindowsInProject);
          sortIndexForToolWindowsInProject = value;
          FireChangedEvent(ColorArrangementMetaDataProperties.SortIndexForToolWindowsInProject);
        }
      }
    }

    /// <summary>
    /// When true, Name switches to the translated lookup and Save leaves out the name attribute.
    /// The flag's own attribute is written only when true.
    /// </summary>
    private bool isFirmware;

    public bool IsFirmware
    {
      get => isFirmware;
      set
      {
        if (isFirmware != value)
        {
          AddTransactionTask(isFirmware, value, ColorArrangementMetaDataProperties.IsFirmware);
          isFirmware = value;
          FireChangedEvent(ColorArrangementMetaDataProperties.IsFirmware);
        }
      }
    }

    private bool isFromDb;

    public bool IsFromDb
    {
      get => isFromDb;
      // This setter records no transaction task and does not mark the owner modified.
      // AddTransactionTask therefore never receives IsFromDb from this class, even though Process
      // has a case for it.
      set
      {
        if (isFromDb != value)
        {
          isFromDb = value;
          FireChangedEvent(ColorArrangementMetaDataProperties.IsFromDb);
        }
      }
    }

    /// <summary>
    /// XmlIgnore keeps it out of reflection-based XML serialization, but Save still writes it under
    /// t4 when non-zero. Load sets it to -1 when that attribute cannot be read.
    /// </summary>
    private int validOfVersion;
    [System.Xml.Serialization.XmlIgnore]
    public int ValidOfVersion
    {
      get => validOfVersion;
      set
      {
        if (validOfVersion != value)
        {
          AddTransactionTask(validOfVersion, value, ColorArrangementMetaDataProperties.ValidOfVersion);
          validOfVersion = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.ValidOfVersion);
        }
      }
    }

    /// <summary>
    /// The three IsHidden flags share one pattern: false by default and written by Save only when
    /// true, each under its own attribute. IsHiddenCpsLite is read back only by format version 4;
    /// older versions skip its attribute.
    /// </summary>
    private bool isHiddenCps = false;

    public bool IsHiddenCps
    {
      get => isHiddenCps;
      set
      {
        if (isHiddenCps != value)
        {
          AddTransactionTask(isHiddenCps, value, ColorArrangementMetaDataProperties.IsHiddenCps);
          isHiddenCps = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.IsHiddenCps);
        }
      }
    }

    private bool isHiddenCpsDesign = false;

    public bool IsHiddenCpsDesign
    {
      get => isHiddenCpsDesign;
      set
      {
        if (isHiddenCpsDesign != value)
        {
          AddTransactionTask(isHiddenCpsDesign, value, ColorArrangementMetaDataProperties.IsHiddenCpsDesign);
          isHiddenCpsDesign = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.IsHiddenCpsDesign);
        }
      }
    }

    private bool isHiddenCpsLite = false;

    public bool IsHiddenCpsLite
    {
      get => isHiddenCpsLite;
      set
      {
        if (isHiddenCpsLite != value)
        {
          AddTransactionTask(isHiddenCpsLite, value, ColorArrangementMetaDataProperties.IsHiddenCpsLite);
          isHiddenCpsLite = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.IsHiddenCpsLite);
        }
      }
    }
    /// <summary>
    /// Both thumbnail properties return the same instance created in the constructor.
    /// </summary>
    IThumbnail IKnittingElementMetaBaseData.Thumbnail => thumbnail;

    public Thumbnail Thumbnail => thumbnail;

    /// <summary>
    /// Returns a snapshot array taken under the list lock, so callers can enumerate it while other
    /// threads add entries. The array holds the same item objects, not clones.
    /// </summary>
    [Phx.ThreadSafe]
    public PatternData.ModificationHistory.IModificationHistoryItem[] ModificationHistory
    {
      get
      {
        lock (modificationHistoryLocalized)
        {
          var array = (from aa in modificationHistoryLocalized
                       select aa as PatternData.ModificationHistory.IModificationHistoryItem)
                      .ToArray();
          return array;
        }
      }
    }

    /// <summary>
    /// Resets the history to a single Created entry. ClearHistory raises no event, so the following
    /// add raises Changed exactly once.
    /// </summary>
    public void UpdateNewHistory()
    {
      ClearHistory();
      AddModificationToHistory(new PatternData.ModificationHistory.ModificationHistoryItem(PatternData.ModificationHistory.ModificationHistoryClassification.Created));
    }
    [Phx.ThreadSafe]
    internal void AddModificationToHistory(PatternData.ModificationHistory.ModificationHistoryItem item)
    {
      // Changed is raised while the lock is still held. Because Monitor locks are reentrant, a
      // handler that reads ModificationHistory on the same thread does not block, but other
      // threads wait until the handlers return.
      lock (modificationHistoryLocalized)
      {
        modificationHistoryLocalized.Add(item);
        FireChangedEvent(ColorArrangementMetaDataProperties.ModificationHistory);
      }
    }
    /// <summary>
    /// Empties the list under its lock without raising Changed and without recording undo data.
    /// </summary>
    public void ClearHistory()
    {
      lock (modificationHistoryLocalized)
      {
        modificationHistoryLocalized.Clear();
      }
    }

    /// <summary>
    /// The list object itself is the lock target for every locked history access; it is readonly,
    /// so the lock identity never changes.
    /// </summary>
    private readonly List<PatternData.ModificationHistory.ModificationHistoryItem> modificationHistoryLocalized =
      new List<PatternData.ModificationHistory.ModificationHistoryItem>();

    /// <summary>
    /// Saved only when non-empty, and read by every supported format version.
    /// </summary>
    private string description = string.Empty;

    public string Description
    {
      get => description;
      set
      {
        if (description != value)
        {
          AddTransactionTask(description, value, ColorArrangementMetaDataProperties.Description);
          description = value;
          colorArrangement.SetModified();
          FireChangedEvent(ColorArrangementMetaDataProperties.Description);
        }
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException if target is a different IColorArrangementMetaData
    /// implementation.
    /// </summary>
    void IColorArrangementMetaData.CopyTo(IColorArrangementMetaData target)
    {
      CopyTo((ColorArrangementMetaData)target);
    }

    /// <summary>
    /// Copies through the target's public setters, so each differing value fires the target's
    /// Changed event, records a transaction task on the target, and for most properties marks the
    /// target's arrangement modified. Name is copied from the raw field, so a firmware source
    /// passes its stored name rather than the translation.
    /// </summary>
    internal void CopyTo([NotNull] ColorArrangementMetaData target)
    {
      thumbnail.CopyTo(target.Thumbnail, false);
      target.Name = this.name;
      target.FilePath = filePath;
      target.FabricType = fabricType;
      target.Description = string.Empty;
      target.IsOutOfDate = isOutOfDate;
      target.Variant = variant;
      target.Color = color;
      target.IsFirmware = isFirmware;
      target.IsFromDb = isFromDb;
      target.ValidOfVersion = validOfVersion;
      target.IsHiddenCps = isHiddenCps;
      target.IsHiddenCpsDesign = isHiddenCpsDesign;
      target.IsHiddenCpsLite = isHiddenCpsLite;
      target.Description = description;
      target.SortIndexForToolWindowsInProject = sortIndexForToolWindowsInProject;
      // History items are cloned one by one so source and target never share an item. Only the
      // source list is locked; the target list is cleared and filled directly, which raises no
      // event on the target.
      lock (modificationHistoryLocalized)
      {
        target.modificationHistoryLocalized.Clear();
        foreach (PatternData.ModificationHistory.ModificationHistoryItem entry in modificationHistoryLocalized)
        {
          target.modificationHistoryLocalized.Add(entry.CreateClone());
        }
      }
    }
    /// <summary>
    /// Same copy for a module target, minus FabricType. The target's history is cleared before the
    /// source lock is taken and is then filled with clones.
    /// </summary>
    internal void CopyTo([NotNull] ModuleMetaData target)
    {
      thumbnail.CopyTo(target.Thumbnail, false);
      target.Name = this.name;
      target.FilePath = filePath;
      target.Description = string.Empty;
      target.IsOutOfDate = isOutOfDate;
      target.Variant = variant;
      target.Color = color;
      target.IsFirmware = isFirmware;
      target.IsFromDb = isFromDb;
      target.ValidOfVersion = validOfVersion;
      target.IsHiddenCps = isHiddenCps;
      target.IsHiddenCpsDesign = isHiddenCpsDesign;
      target.IsHiddenCpsLite = isHiddenCpsLite;
      target.Description = description;
      target.SortIndexForToolWindowsInProject = sortIndexForToolWindowsInProject;
      target.ModificationHistory.Clear();
      lock (modificationHistoryLocalized)
      {
        foreach (PatternData.ModificationHistory.ModificationHistoryItem entry in modificationHistoryLocalized)
        {
          target.ModificationHistory.Add(entry.CreateClone());
        }
      }
    }

    #endregion

    #region Implementation of IDataContractRef

    /// <summary>
    /// Wraps the property key in EventArgs so one event serves every property; subscribers tell
    /// changes apart by that key.
    /// </summary>
    private void FireChangedEvent(ColorArrangementMetaDataProperties property)
    {
      changedEvent.FireEvent(this, new EventArgs<ColorArrangementMetaDataProperties>(property));
    }

    public event EventHandler<EventArgs<ColorArrangementMetaDataProperties>> Changed
    {
      add => changedEvent.Add(value);
      remove => changedEvent.Remove(value);
    }

    #region Implementation of IDataContract

    /// <summary>
    /// Replays a recorded task: Undo assigns the task's OldValue and any other ProcessType assigns
    /// NewValue, always through the public setter so events and modified flags follow. The generic
    /// type in each cast must match the type passed to AddTransactionTask for that property, or the
    /// cast throws InvalidCastException. Tasks keyed by another enum type are ignored.
    /// </summary>
    public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
      if (dataTaskRef.Property is ColorArrangementMetaDataProperties property)
      {
        switch (property)
        {
          case ColorArrangementMetaDataProperties.Name:
            Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.FilePath:
            FilePath = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.FabricType:
            FabricType = processType == ProcessType.Undo ? ((IDataTaskRef<FabricType>)dataTaskRef).OldValue : ((IDataTaskRef<FabricType>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.Description:
            Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsOutOfDate:
            IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.Variant:
            Variant = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue : ((IDataTaskRef<long>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.Color:
            Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsFirmware:
            IsFirmware = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsFromDb:
            IsFromDb = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsHiddenCps:
            IsHiddenCps = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsHiddenCpsDesign:
            IsHiddenCpsDesign = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.IsHiddenCpsLite:
            IsHiddenCpsLite = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.ValidOfVersion:
            ValidOfVersion = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;
          case ColorArrangementMetaDataProperties.SortIndexForToolWindowsInProject:
            SortIndexForToolWindowsInProject = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
            break;
          // Reached for a key of this enum that has no case here, for example ModificationHistory,
          // which this class never records as a task.
          default: throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Hands this object, both values and the property key to the transaction manager. When no
    /// manager instance exists the call does nothing, and the property still changes, just without
    /// undo data.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
      (TransactionManagerAccess.Instance)
        ?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }
    #endregion

    /// <summary>
    /// Asks the schema which dataset to write. -1 writes nothing and returns null, 4 is the only
    /// layout handled here, and any other number throws VersionNotFoundException naming this type.
    /// </summary>
    public XmlFile.YElement Save(IStorageSchema schema, XmlFile.YElement targetNode)
    {
      var dataSet = schema[StorageDataIdentifier.dataset314];
      if (dataSet == -1)
      {
        return null;
      }

      switch (dataSet)
      {
        // Example: a non-firmware arrangement named A, with an empty path, default flags, no
        // history and sort index 0, gets t0 = A, t2 = the variant, t6 = the color hex, an n1
        // thumbnail child and finally v = 4.
        case 4:
          // Firmware names come from translations, so the stored name is left out for them.
          if (!IsFirmware)
          {
            targetNode.SetAttributeValue(XmlKind.t0, name);
          }
          if (!string.IsNullOrEmpty(filePath))
          {
            targetNode.SetAttributeValue(XmlKind.t1, filePath);
          }
          targetNode.SetAttributeValue(XmlKind.t2, variant);
          if (isFirmware)
          {
            targetNode.SetAttributeValue(XmlKind.t3, isFirmware);
          }
          if (validOfVersion != 0)
          {
            targetNode.SetAttributeValue(XmlKind.t4, validOfVersion);
          }
          if (!string.IsNullOrEmpty(description))
          {
            targetNode.SetAttributeValue(XmlKind.t5, description);
          }
          targetNode.SetAttributeValue(XmlKind.t6, color.ToHex());
          if (isHiddenCps)
          {
            targetNode.SetAttributeValue(XmlKind.t7, isHiddenCps);
          }
          if (isHiddenCpsLite)
          {
            targetNode.SetAttributeValue(XmlKind.t8, isHiddenCpsLite);
          }
          if (isHiddenCpsDesign)
          {
            targetNode.SetAttributeValue(XmlKind.t9, isHiddenCpsDesign);
          }
          if(sortIndexForToolWindowsInProject != 0)
          {
            targetNode.SetAttributeValue(XmlKind.u0, sortIndexForToolWindowsInProject);
          }
          if (fabricType != default(FabricType))
          {
            targetNode.SetAttributeValue(XmlKind.u1, fabricType);
          }
          if (isFromDb)
          {
            targetNode.SetAttributeValue(XmlKind.u2, isFromDb);
          }
          // Each history item, and then the thumbnail, builds its own child element from the same
          // schema.
          foreach (var modificationHistory in modificationHistoryLocalized)
          {
            targetNode.Add(modificationHistory.Save(schema, new XmlFile.YElement(XmlKind.n0)));
          }
          targetNode.Add(thumbnail.Save(schema, new XmlFile.YElement(XmlKind.n1)));
          // The version marker is written only when something else was written. Since t2 and t6
          // are set unconditionally above, this holds whenever dataset 4 is saved, and the method
          // then returns the node.
          if (targetNode.HasAttributes || targetNode.HasElements)
          {
            targetNode.SetAttributeValue(XmlKind.v, dataSet);
          }
          break;
        default:
          throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + dataSet.ToString());
      }
      return targetNode.HasAttributes ? targetNode : null;
    }
    /// <summary>
    /// Reads values straight into the fields, bypassing the setters: no transaction tasks, no
    /// Changed events and no SetModified calls. Absent attributes leave their field unchanged, so a
    /// node without t2 keeps the construction-time variant. Returns false only for a version of -1
    /// or a history or thumbnail child that fails to load; bad attribute values are reported and
    /// skipped.
    /// </summary>
    public bool Load(XmlFile.YElement node)
    {
      var version = node.VersionAttribute();
      switch (version)
      {
        // A version of -1 is reported as a wrong node and stops loading before any field changes.
        case -1:
          FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
          return false;
        // Version 1 reads name, path, variant, firmware flag, valid version, description, color
        // and the Cps and CpsDesign flags. t8 is accepted but not read, and u0, u1 or u2
        // attributes reach the default branch and are reported as ignored.
        case 1:
          for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
          {
            switch (attribKind)
            {
              case XmlKind.t8: break;
              case XmlKind.v: break;
              case XmlKind.t0:
                // AttribIteratorValue writes straight into the field. On failure an InvalidValue
                // error is recorded and loading goes on with the next attribute.
                if (!node.AttribIteratorValue(out name))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t1:
                if (!node.AttribIteratorValue(out filePath))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t2:
                if (!node.AttribIteratorValue(out variant))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t3:
                if (!node.AttribIteratorValue(out isFirmware))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t4:
                if (!node.AttribIteratorValue(out validOfVersion))
                {
                  // A t4 value that cannot be read leaves -1 in validOfVersion; Save writes that
                  // back later, since it is non-zero.
                  validOfVersion = -1;
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t5:
                if (!node.AttribIteratorValue(out description))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t6:
                if (!node.AttribIteratorValue(out string colorValue))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                else
                {
                  // Parsing happens in the DataColor constructor. If it throws, the error is
                  // recorded and color keeps its previous value.
                  try
                  {
                    color = new DataColor(colorValue);
                  }
                  catch (Exception)
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                  }
                }
                break;
              case XmlKind.t7:
                if (!node.AttribIteratorValue(out isHiddenCps))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t9:
                if (!node.AttribIteratorValue(out isHiddenCpsDesign))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          // The history is rebuilt from child elements, not merged: the list is emptied first, so
          // a node without n0 children leaves it empty. A child that fails to parse returns false
          // with the entries read so far already in the list.
          modificationHistoryLocalized.Clear();
          for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlNode); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(xmlNode))
          {
            switch (elementKind)
            {
              case XmlKind.n0:
                var modificationHistory = PatternData.ModificationHistory.ModificationHistoryItem.CreateFromXml(xmlNode);
                if (modificationHistory == null)
                {
                  return false;
                }
                modificationHistoryLocalized.Add(modificationHistory);
                break;
              case XmlKind.n1:
                if (!thumbnail.Load(xmlNode))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        // Version 2 adds the sort index (u0) and fabric type (u1) to what version 1 reads; u2 is
        // still reported as ignored.
        case 2:
          for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
          {
            switch (attribKind)
            {
              case XmlKind.t8: break;
              case XmlKind.v: break;
              case XmlKind.t0:
                if (!node.AttribIteratorValue(out name))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t1:
                if (!node.AttribIteratorValue(out filePath))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t2:
                if (!node.AttribIteratorValue(out variant))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t3:
                if (!node.AttribIteratorValue(out isFirmware))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t4:
                if (!node.AttribIteratorValue(out validOfVersion))
                {
                  validOfVersion = -1;
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t5:
                if (!node.AttribIteratorValue(out description))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t6:
                if (!node.AttribIteratorValue(out string colorValue))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                else
                {
                  try
                  {
                    color = new DataColor(colorValue);
                  }
                  catch (Exception)
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                  }
                }
                break;
              case XmlKind.t7:
                if (!node.AttribIteratorValue(out isHiddenCps))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t9:
                if (!node.AttribIteratorValue(out isHiddenCpsDesign))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u0:
                if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u1:
                // The short-circuit keeps fabricType unchanged when the raw text cannot be read.
                // If the text is read but matches no member name or number, Enum.TryParse sets
                // fabricType to its default before the error is recorded.
                if (!node.AttribIteratorValue(out string fabricTypeValue) || Enum.TryParse(fabricTypeValue, out fabricType) == false)
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          modificationHistoryLocalized.Clear();
          for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlNode); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(xmlNode))
          {
            switch (elementKind)
            {
              case XmlKind.n0:
                var modificationHistory = PatternData.ModificationHistory.ModificationHistoryItem.CreateFromXml(xmlNode);
                if (modificationHistory == null)
                {
                  return false;
                }
                modificationHistoryLocalized.Add(modificationHistory);
                break;
              case XmlKind.n1:
                if (!thumbnail.Load(xmlNode))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        // Version 3 adds the from-database flag (u2) to what version 2 reads.
        case 3:
          for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
          {
            switch (attribKind)
            {
              case XmlKind.t8: break;
              case XmlKind.v: break;
              case XmlKind.t0:
                if (!node.AttribIteratorValue(out name))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t1:
                if (!node.AttribIteratorValue(out filePath))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t2:
                if (!node.AttribIteratorValue(out variant))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t3:
                if (!node.AttribIteratorValue(out isFirmware))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t4:
                if (!node.AttribIteratorValue(out validOfVersion))
                {
                  validOfVersion = -1;
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t5:
                if (!node.AttribIteratorValue(out description))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t6:
                if (!node.AttribIteratorValue(out string colorValue))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                else
                {
                  try
                  {
                    color = new DataColor(colorValue);
                  }
                  catch (Exception)
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                  }
                }
                break;
              case XmlKind.t7:
                if (!node.AttribIteratorValue(out isHiddenCps))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t9:
                if (!node.AttribIteratorValue(out isHiddenCpsDesign))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u0:
                if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u1:
                if (!node.AttribIteratorValue(out string fabricTypeValue) || Enum.TryParse(fabricTypeValue, out fabricType) == false)
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u2:
                if (!node.AttribIteratorValue(out isFromDb))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          modificationHistoryLocalized.Clear();
          for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlNode); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(xmlNode))
          {
            switch (elementKind)
            {
              case XmlKind.n0:
                var modificationHistory = PatternData.ModificationHistory.ModificationHistoryItem.CreateFromXml(xmlNode);
                if (modificationHistory == null)
                {
                  return false;
                }
                modificationHistoryLocalized.Add(modificationHistory);
                break;
              case XmlKind.n1:
                if (!thumbnail.Load(xmlNode))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        // Version 4 matches what Save writes: t8 now fills IsHiddenCpsLite instead of being
        // skipped.
        case 4:
          for (var attribKind = node.AttribIteratorXmlKindFirst(); attribKind != XmlKind.None; attribKind = node.AttribIteratorXmlKindNext())
          {
            switch (attribKind)
            {
              case XmlKind.v: break;
              case XmlKind.t0:
                if (!node.AttribIteratorValue(out name))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t1:
                if (!node.AttribIteratorValue(out filePath))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t2:
                if (!node.AttribIteratorValue(out variant))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t3:
                if (!node.AttribIteratorValue(out isFirmware))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t4:
                if (!node.AttribIteratorValue(out validOfVersion))
                {
                  validOfVersion = -1;
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t5:
                if (!node.AttribIteratorValue(out description))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t6:
                if (!node.AttribIteratorValue(out string colorValue))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                else
                {
                  try
                  {
                    color = new DataColor(colorValue);
                  }
                  catch (Exception)
                  {
                    FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                  }
                }
                break;
              case XmlKind.t7:
                if (!node.AttribIteratorValue(out isHiddenCps))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t8:
                if (!node.AttribIteratorValue(out isHiddenCpsLite))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.t9:
                if (!node.AttribIteratorValue(out isHiddenCpsDesign))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u0:
                if (!node.AttribIteratorValue(out sortIndexForToolWindowsInProject))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u1:
                if (!node.AttribIteratorValue(out string fabricTypeValue) || Enum.TryParse(fabricTypeValue, out fabricType) == false)
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              case XmlKind.u2:
                if (!node.AttribIteratorValue(out isFromDb))
                {
                  FileReportWriter.AddError(node.Name.LocalName, attribKind, FileReport.ErrorType.InvalidValue);
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }

          modificationHistoryLocalized.Clear();
          for (var elementKind = node.ElementIteratorXmlKindFirst(out var xmlNode); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(xmlNode))
          {
            switch (elementKind)
            {
              case XmlKind.n0:
                var modificationHistory = PatternData.ModificationHistory.ModificationHistoryItem.CreateFromXml(xmlNode);
                if (modificationHistory == null)
                {
                  return false;
                }
                modificationHistoryLocalized.Add(modificationHistory);
                break;
              case XmlKind.n1:
                if (!thumbnail.Load(xmlNode))
                {
                  return false;
                }
                break;
              default:
                FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                break;
            }
          }
          break;
        default:
          // Any other version is reported as unsupported; no attribute or child is read, and the
          // method goes on to the final return.
          FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
          break;
      }
      return true;
    }

    /// <summary>
    /// Collapses the history to at most two fresh entries carrying a fixed text and the current
    /// Version.ReleaseLine. The first keeps the first Created entry's time (or now if there is
    /// none), and the second keeps the last Changed entry's time if one exists. Example: Created
    /// T1, Changed T2 and T3 become Created T1 and Changed T3, with variant = T3 as file time. No
    /// lock, event or transaction task is involved.
    /// </summary>
    public void PatchModificationHistoryForDB()
    {
      var created = modificationHistoryLocalized.FirstOrDefault(m => m.Modification == PatternData.ModificationHistory.ModificationHistoryClassification.Created);
      var changed = modificationHistoryLocalized.LastOrDefault(m => m.Modification == PatternData.ModificationHistory.ModificationHistoryClassification.Changed);

      modificationHistoryLocalized.Clear();
      var createdNew = new PatternData.ModificationHistory.ModificationHistoryItem("DALRANIX", created?.Timestamp ?? DateTime.Now, Version.ReleaseLine, PatternData.ModificationHistory.ModificationHistoryClassification.Created);
      modificationHistoryLocalized.Add(createdNew);
      // Set from the Created time first, so variant is defined even when no Changed entry exists;
      // a Changed entry then overwrites it.
      variant = createdNew.Timestamp.ToFileTime();
      if (changed != null)
      {
        var changedNew = new PatternData.ModificationHistory.ModificationHistoryItem("DALRANIX", changed.Timestamp, Version.ReleaseLine, PatternData.ModificationHistory.ModificationHistoryClassification.Changed);
        modificationHistoryLocalized.Add(changedNew);
        variant = changedNew.Timestamp.ToFileTime();
      }
    }

    /// <summary>
    /// Replaces the whole history with a single Imported entry. The clear is direct, while the add
    /// goes through AddModificationToHistory and so raises Changed once.
    /// </summary>
    public void PatchModificationHistoryForDBImportFromM1Plus()
    {
      modificationHistoryLocalized.Clear();
      AddModificationToHistory(new PatternData.ModificationHistory.ModificationHistoryItem(PatternData.ModificationHistory.ModificationHistoryClassification.Imported));

    }
    #endregion

    #endregion

    /// <summary>
    /// Created once in the constructor from the owning arrangement. Load fills it from the n1
    /// child, Save writes it back, and CopyTo copies it into the target's thumbnail.
    /// </summary>
    private readonly Thumbnail thumbnail;

  }
}
