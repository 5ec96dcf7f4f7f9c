/*
 * Holds a project's module arrangements in a dictionary keyed by Key16. Every add, replace and
 * remove also updates the project's used-information tree, its modified flag, the undo transaction
 * and CollectionChanged subscribers. Add gives a zero key the first number free across modules,
 * module arrangements and color arrangements. Replace copies new data into the stored instance, so
 * the dictionary keeps its object. Process replays recorded undo and redo tasks through these same
 * methods. Load rebuilds the dictionary from XML, checks each arrangement and collects the keys of
 * those that fail.
 */
using Phx.Components.PatternEngine.Checking;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Technic;
using Phx.Components.Infrastructure;
using JetBrains.Annotations;
using System.Diagnostics;
using System.Data;
namespace Phx.Components.Data.PatternData.KnittingElements;

[DebuggerDisplay("ModuleArrangementCollection: {moduleArrangements.Count} MAs")]
internal class ModuleArrangementCollection : IModuleArrangementCollection
{
  #region ctor

  public ModuleArrangementCollection([NotNull] PatternProjectData patternProject) => this.patternProject = patternProject;

  #endregion // ctor

  #region members

  private readonly PatternProjectData patternProject;
  /// <summary>
  /// Backs CollectionChanged; FireCollectionChangedEvent raises it with this collection as sender.
  /// </summary>
  private readonly WeakEvent          collectionChangedEvent = new();
  /// <summary>
  /// Each entry is keyed by its arrangement's Key. The dictionary is also the lock object for the
  /// accessors and for the add, replace, get, remove and find methods.
  /// </summary>
  private readonly Dictionary<Key16, ModuleArrangementData> moduleArrangements = new();

  /// <summary>
  /// Load fills this with the keys of arrangements that failed the check and had a nonzero valid-of
  /// version. IsAnyMaInvalidAfterLoad reads it.
  /// </summary>
  internal HashSet<Key16> MaKeysInvalidAfterLoad { get; } = new();

  #endregion // members

  #region IModuleArrangementCollection

  public event EventHandler<EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData>>? CollectionChanged
  {
    add => this.collectionChangedEvent.Add(value);
    remove => this.collectionChangedEvent.Remove(value);
  }

  IPatternProjectData IModuleArrangementCollection.PatternProject => this.patternProject;

  [NotNull]
  internal PatternProjectData PatternProject => this.patternProject;

  /// <summary>
  /// Returns a snapshot list taken under the lock, so the caller enumerates a copy of the values
  /// rather than the dictionary itself.
  /// </summary>
  IReadOnlyList<IModuleArrangementData> IModuleArrangementCollection.ModuleArrangements
  {
    get
    {
      lock(this.moduleArrangements)
      {
        return this.moduleArrangements.Values.ToList();
      }
    }
  }

  /// <summary>
  /// Returns a snapshot array taken under the lock, like the interface list above.
  /// </summary>
  [NotNull]
  internal ModuleArrangementData[] ModuleArrangements
  {
    get
    {
      lock(this.moduleArrangements)
      {
        return this.moduleArrangements.Values.ToArray();
      }
    }
  }

  public Key16[] ModuleArrangementKeys
  {
    get
    {
      lock(this.moduleArrangements)
      {
        return this.moduleArrangements.Keys.ToArray();
      }
    }
  }

  public bool IsAnyMaInvalidAfterLoad => this.MaKeysInvalidAfterLoad.Count > 0;

  /// <summary>
  /// Raises the global loading/cloning flag while the arrangement is built, then sets it to false.
  /// ReplaceModuleArrangement instead restores the flag's previous value.
  /// </summary>
  IModuleArrangementData IModuleArrangementCollection.CreateModuleArrangement()
  {
    IoStatus.IsLoadingOrCloningActive = true;
    ModuleArrangementData retVal = this.CreateModuleArrangement();
    IoStatus.IsLoadingOrCloningActive = false;
    return retVal;
  }

  /// <summary>
  /// Assigns a fresh Guid but no key here. AddModuleArrangement assigns one when Key.Key is 0.
  /// </summary>
  internal ModuleArrangementData CreateModuleArrangement() => new(this.patternProject)
  {
    Id = Guid.NewGuid()
  };

  /// <summary>
  /// Casts to the concrete type, so any other IModuleArrangementData implementation throws
  /// InvalidCastException.
  /// </summary>
  bool IModuleArrangementCollection.AddModuleArrangement(IModuleArrangementData ma) => this.AddModuleArrangement((ModuleArrangementData)ma);

  /// <summary>
  /// Returns false when the arrangement belongs to another collection, when 65535 entries already
  /// exist or when its key is taken. A zero key is first replaced by GetNextFreeKey; for example,
  /// with keys 1 and 2 used anywhere in the project, the arrangement gets 3.
  /// </summary>
  internal bool AddModuleArrangement([NotNull] ModuleArrangementData ma)
  {
    if(ma.Collection != this)
    {
      return false;
    }

    if(false /* this.patternProject.ProjectKind == PatternProjectKind.NewGdmExclusiveDataBackup: other version, no such kind here */)
    {
      return false;
    }

    if(ma.Key.Key == 0 &&
       true /* this.patternProject.ProjectKind != PatternProjectKind.LargePatternProjectData: other version, no such kind here */)
    {
      ma.Key = this.GetNextFreeKey();
    }

    lock(this.moduleArrangements)
    {
      // Caps the count at ushort.MaxValue, the range of the key numbers.
      if(this.moduleArrangements.Count >= ushort.MaxValue)
      {
        return false;
      }

      // On a duplicate key, TryAdd leaves the existing entry in place and nothing below runs.
      if(!this.moduleArrangements.TryAdd(ma.Key, ma))
      {
        return false;
      }
    }

    if(true /* this.patternProject.ProjectKind != PatternProjectKind.LargePatternProjectData: other version, no such kind here */)
    {
      // Records a clone as the new value. Undo removes it by its Key, and redo adds a further
      // clone of it.
      this.AddTransactionTask(null, ma.PhxClone(), ModuleArrangementsCollectionChangeType.Added);
    }

    // Only a thumbnail that is not user-defined is marked dirty, so a user-supplied thumbnail
    // stays as it is.
    if(!ma.MetaData.Thumbnail.IsUserDefined)
    {
      ma.MetaData.Thumbnail.SetDirty();
    }

    this.patternProject.UsedInformation.AddChild(ma.UsedInformation);

    // The modified flag and the Added event come after the lock is released, so event handlers run
    // without the dictionary being locked.
    this.patternProject.SetModified();
    this.FireCollectionChangedEvent(ModuleArrangementsCollectionChangeType.Added, ma);
    return true;
  }

  public void AttachModuleArrangement(IModuleArrangementData ma)
  {
    if(false /* ma is { Key.Key: 0, PatternProject.ProjectKind: PatternProjectKind.LargePatternProjectData }: other version */)
    {
      ((ModuleArrangementData)ma).PatternProject = this.patternProject;
    }
  }

  bool IModuleArrangementCollection.ReplaceModuleArrangement(IModuleArrangementData ma, bool isUpdate) => this.ReplaceModuleArrangement((ModuleArrangementData)ma, isUpdate);

  /// <summary>
  /// Updates an existing entry in place: ma's data is copied into the stored instance with the same
  /// key, and the Exchanged event reports that stored instance. Returns false for key 0, a foreign
  /// collection, an unknown key, or when ma is already the stored instance.
  /// </summary>
  internal bool ReplaceModuleArrangement([NotNull] ModuleArrangementData ma, bool isUpdate)
  {
    if(ma.Key.Key == 0)
    {
      return false;
    }

    if(ma.Collection != this)
    {
      return false;
    }

    if(false /* this.patternProject.ProjectKind == PatternProjectKind.LargePatternProjectData: other version, no such kind here */)
    {
      return false;
    }
    ModuleArrangementData oldMa;
    lock(this.moduleArrangements)
    {
      if(!this.moduleArrangements.TryGetValue(ma.Key, out oldMa))
      {
        return false;
      }

      if(ma == oldMa)
      {
        return false;
      }

      if(!isUpdate)
      {
        // only interactive modifications may be marked as changed and therefore requiring a ma check.
        ma.MetaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
      }

      // must be before copy because of GetModificationStampOfMa
      if(!IoStatus.IsLoadingOrCloningActive)
      {
        // Both sides are cloned before CopyTo overwrites oldMa, so the record keeps the previous
        // state. Undo replaces with the old clone and redo with the new one.
        this.AddTransactionTask(oldMa.PhxClone(), ma.PhxClone(), ModuleArrangementsCollectionChangeType.Exchanged);
      }

      // Detaching before CopyTo and reattaching afterwards leaves the project tree holding oldMa's
      // used information as it is after the copy.
      this.patternProject.UsedInformation.RemoveChild(oldMa.UsedInformation);

      // Saves and restores the flag rather than clearing it, so a replace called during a load or
      // clone leaves that operation's flag raised.
      bool wasLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
      IoStatus.IsLoadingOrCloningActive = true;
      ma.CopyTo(oldMa);
      this.patternProject.UsedInformation.AddChild(oldMa.UsedInformation);
      IoStatus.IsLoadingOrCloningActive = wasLoadingOrCloningActive;
    }

    // be aware that interactive editing will also be flagged as modified here
    if(!IoStatus.IsLoadingOrCloningActive)
    {
      if(false /* this.patternProject.ProjectKind is PatternProjectKind.PatternDesignOrder or
         PatternProjectKind.PatternDesignSingle: other version */)
      {
        if(this.patternProject.PatternCollection is not null)
        {
          foreach(OrderData order in this.patternProject.PatternCollection.Orders)
          {
            foreach(SinglePatternData single in order.SinglePatterns)
            {
              if(single.DesignState.UsedInformation.IsModuleArrangementUsed(ma.Key))
              {
                single.DesignState.SetModified();
              }
            }
          }
        }
      }

      if(false /* this.patternProject.ProjectKind == PatternProjectKind.EdesignPattern: other version, no such kind here */)
      {
        foreach(PatternElementData patternElement in this.patternProject.PatternElementCollection.PatternElements)
        {
          if(patternElement.StateData.UsedInformation.IsModuleArrangementUsed(ma.Key))
          {
            patternElement.StateData.SetModified();
          }
        }
      }
    }

    // During loading or cloning, no undo task was recorded above, and neither the modified flag
    // nor the event is raised here.
    if(!IoStatus.IsLoadingOrCloningActive)
    {
      this.patternProject.SetModified();
      this.FireCollectionChangedEvent(ModuleArrangementsCollectionChangeType.Exchanged, oldMa);
    }

    return true;
  }

  IModuleArrangementData? IModuleArrangementCollection.GetModuleArrangement(Key16 key) => this.GetModuleArrangement(key);

  /// <summary>
  /// Returns null when the key is not present.
  /// </summary>
  internal ModuleArrangementData? GetModuleArrangement(Key16 key)
  {
    lock(this.moduleArrangements)
    {
      if(this.moduleArrangements.TryGetValue(key, out ModuleArrangementData? ma))
      {
        return ma;
      }
    }

    return null;
  }

  /// <summary>
  /// Removes by key only, so the clone that Process recorded for undo removes the stored instance
  /// sharing its key.
  /// </summary>
  public void RemoveModuleArrangement(IModuleArrangementData ma) => this.RemoveModuleArrangement(ma.Key);

  /// <summary>
  /// Does nothing for an unknown key. The backup file is removed while the lock is held; the
  /// used-information update, undo task, modified flag and Removed event follow outside it, the
  /// last three only when not loading or cloning.
  /// </summary>
  public void RemoveModuleArrangement(Key16 key)
  {
    if(false /* this.patternProject.ProjectKind == PatternProjectKind.LargePatternProjectData: other version, no such kind here */)
    {
      return;
    }
    ModuleArrangementData? ma;
    lock(this.moduleArrangements)
    {
      if(!this.moduleArrangements.Remove(key, out ma))
      {
        return;
      }

      ma.RemoveModuleArrangementBackupFile();
    }

    this.patternProject.UsedInformation.RemoveChild(ma.UsedInformation);

    if(!IoStatus.IsLoadingOrCloningActive)
    {
      // Records the removed instance itself as the old value; undo adds a clone of it back through
      // AddModuleArrangement.
      this.AddTransactionTask(ma, null, ModuleArrangementsCollectionChangeType.Removed);

      this.patternProject.SetModified();
      this.FireCollectionChangedEvent(ModuleArrangementsCollectionChangeType.Removed, ma);
    }
  }

  /// <summary>
  /// Scans all values under the lock, comparing each with ==. Returns Key16.Empty when ma is not
  /// stored here.
  /// </summary>
  public Key16 FindModuleArrangement(IModuleArrangementData ma)
  {
    lock(this.moduleArrangements)
    {
      foreach(ModuleArrangementData value in this.moduleArrangements.Values)
      {
        if(value == ma)
        {
          return value.Key;
        }
      }
    }

    return Key16.Empty;
  }

  /// <summary>
  /// Scans 1 through 65534 for the first number not used as a module, module arrangement or color
  /// arrangement key, so the three kinds share one key space. For example, modules {1,3} and
  /// arrangements {2} give 4. Returns Key16.Empty when every number is taken, and never returns 0.
  /// </summary>
  public Key16 GetNextFreeKey()
  {
    Key16[] moduleKeys = this.patternProject.ModuleCollection.ModuleKeys;
    Key16[] maKeys = this.patternProject.ModuleArrangementCollection.ModuleArrangementKeys;
    Key16[] caKeys = this.patternProject.ColorArrangementCollection.ColorArrangementKeys;
    for(ushort key = 1; key < ushort.MaxValue; key++)
    {
      if(!caKeys.Contains((Key16)key) && !maKeys.Contains((Key16)key) && !moduleKeys.Contains((Key16)key))
      {
        return new Key16(key);
      }
    }

    return Key16.Empty;
  }

  private void FireCollectionChangedEvent(ModuleArrangementsCollectionChangeType changeType, ModuleArrangementData item) => this.collectionChangedEvent.FireEvent(this,
    new EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData>(changeType, item));

  #endregion // IModuleArrangementCollection

  #region IDataContract

  /// <summary>
  /// Replays a task recorded by AddTransactionTask; the task's Property holds the change type. For
  /// Added, undo removes and redo adds a clone; Removed is the reverse. For Exchanged, undo
  /// replaces with the old value and redo with the new, passing isUpdate false so a Changed history
  /// entry is added. Adding a clone keeps the recorded object itself out of the dictionary. A task
  /// with another property type is ignored, and an unknown change type throws.
  /// </summary>
  public virtual void Process(IDataTaskRef dataTaskRef,
                              ProcessType  processType)
  {
    if(dataTaskRef.Property is not ModuleArrangementsCollectionChangeType changeType)
    {
      return;
    }

    switch(changeType)
    {
      case ModuleArrangementsCollectionChangeType.Added:
        if(dataTaskRef is IDataTaskRef<ModuleArrangementData?> addDataTaskRef &&
           addDataTaskRef.NewValue is not null)
        {
          if(processType == ProcessType.Undo)
          {
            this.RemoveModuleArrangement(addDataTaskRef.NewValue);
          }
          else
          {
            this.AddModuleArrangement((ModuleArrangementData)addDataTaskRef.NewValue.PhxClone());
          }
        }

        break;

      case ModuleArrangementsCollectionChangeType.Removed:
        if(dataTaskRef is IDataTaskRef<ModuleArrangementData?> removeDataTaskRef &&
           removeDataTaskRef.OldValue is not null)
        {
          if(processType == ProcessType.Undo)
          {
            this.AddModuleArrangement((ModuleArrangementData)removeDataTaskRef.OldValue.PhxClone());
          }
          else
          {
            this.RemoveModuleArrangement(removeDataTaskRef.OldValue);
          }
        }

        break;

      case ModuleArrangementsCollectionChangeType.Exchanged:
        if(dataTaskRef is IDataTaskRef<ModuleArrangementData?> replaceDataTaskRef)
        {
          if(processType == ProcessType.Undo)
          {
            if(replaceDataTaskRef.OldValue is not null)
            {
              this.ReplaceModuleArrangement(replaceDataTaskRef.OldValue, false);
            }
          }
          else
          {
            if(replaceDataTaskRef.NewValue is not null)
            {
              this.ReplaceModuleArrangement(replaceDataTaskRef.NewValue, false);
            }
          }
        }

        break;

      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  /// <summary>
  /// Nothing is recorded when TransactionManagerAccess.Instance is null.
  /// </summary>
  private void AddTransactionTask<T>(T? oldValue,
                                     T? newValue,
                                     Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

  #endregion // IDataContract

  #region IDataContractRef

  public string? WorkingDirectory => this.patternProject.WorkingDirectory;

  #endregion // IDataContractRef

  #region Load / Save

  /// <summary>
  /// Schema version -1 omits the collection, and any version other than 1 throws. Version 1 writes
  /// one p0 element per arrangement and sets v only if something was written, so an empty
  /// collection with a bare target node returns null.
  /// </summary>
  public YElement? Save(IStorageSchema schema,
                        YElement       targetNode)
  {
    int localVersion = schema[StorageDataIdentifier.dataset321];

    switch(localVersion)
    {
      case -1:
        return null;

      case 1:
      {
        foreach(ModuleArrangementData moduleArrangement in this.moduleArrangements.Values)
        {
          targetNode.Add(moduleArrangement.Save(schema, new YElement("p0")));
        }

        if(targetNode.HasAttributes || targetNode.HasElements)
        {
          targetNode.SetAttributeValue("v", localVersion);
        }

        break;
      }
      default:
        throw new VersionNotFoundException(GetType().FullName + ": " + localVersion);
    }

    return targetNode.HasAttributes
             ? targetNode
             : null;
  }

  /// <summary>
  /// A version of -1 is reported as a wrong node and fails. An unsupported version is reported but
  /// returns true with nothing loaded. A child that fails to load stops the loop with false and
  /// keeps the arrangements read before it.
  /// </summary>
  public bool Load(YElement node)
  {
    IMACheck macheck = DependencyInjectionFactory.GetInstance<IMACheck>();

    int version = node.VersionAttribute();

    switch(version)
    {
      case -1:
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
        return false;

      case 1:
        break;

      default:
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        return true;
    }

    for(XmlKind iterator = node.ElementIteratorXmlKindFirst(out YElement? childNode);
        iterator != XmlKind.Illegal;
        iterator = node.ElementIteratorXmlKindNext(childNode))
    {
      switch(iterator)
      {
        case XmlKind.KnitMa:
        {
          if(true /* this.patternProject.ProjectKind != PatternProjectKind.LargePatternProjectData: other version, no such kind here */)
          {
            ModuleArrangementData ma = this.CreateModuleArrangement();

            if(!ma.Load(childNode))
            {
              return false;
            }

            // The check runs only when the stored valid-of version differs from the checker's
            // version. A failure is reported and the key recorded only if that stored version was
            // above 0, so an arrangement with version 0 is checked without any message.
            if(true /* ApplicationSettings.ApplicationKind != ApplicationKind.GdmEngine: other version */ &&
               ma.MetaData.ValidOfVersion != macheck.MACheckVersion)
            {
              bool shouldCheckMa = ma.MetaData.ValidOfVersion > 0;

              macheck.ModuleArrangement = ma;
              bool checkResult = macheck.Check();
              if(!checkResult && shouldCheckMa)
              {
                if(ma.StateData.EvidenceMessages.Length != 0)
                {
                  foreach(IEvidenceMessageData message in ma.StateData.EvidenceMessages)
                  {
                    string text = ma.MetaData.Name + ": " + message.TranslatedMessage;
                    this.PatternProject.AddOutputMessage(new EvidenceMessageOutput(text, false));
                  }
                }

                this.MaKeysInvalidAfterLoad.Add(ma.Key);
                FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.MACheckFailed);
              }
            }

            // Assigning through the indexer overwrites an earlier arrangement with the same key.
            // Loading records no undo task, sets no modified flag and raises no event.
            this.moduleArrangements[ma.Key] = ma;
            this.patternProject.UsedInformation.AddChild(ma.UsedInformation);
          }
          else
          {
            ModuleArrangementData ma = this.moduleArrangements[Key16.Empty];

            if(!ma.Load(childNode))
            {
              return false;
            }

            this.moduleArrangements.Clear();
            this.moduleArrangements[ma.Key] = ma;
          }

          break;
        }
        default:
          FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
          break;
      }
    }

    List<ModuleArrangementData> mas = this.moduleArrangements.Values.ToList();
    // When every arrangement has sort index 0, indices are numbered in dictionary enumeration
    // order; for example, three arrangements all at 0 get 0, 1 and 2. If any has a nonzero index,
    // all indices are left as loaded.
    if(mas.All(moduleArrangementData => moduleArrangementData.MetaData.SortIndexForToolWindowsInProject == 0))
    {
      for(ushort i = 0; i < mas.Count; i++)
      {
        mas[i].MetaData.SortIndexForToolWindowsInProject = i;
      }
    }

    return true;
  }

  #endregion // Load / Save
}
