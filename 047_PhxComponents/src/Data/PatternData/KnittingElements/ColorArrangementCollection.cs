/*
 * Keeps the color arrangements of one pattern project in a dictionary keyed by Key16, and every
 * lookup, addition, replacement and removal locks that dictionary. Add, replace and remove link or
 * unlink each arrangement's UsedInformation under the project's UsedInformation, record a
 * transaction task with before and after values, mark the project modified and raise
 * CollectionChanged. Replace and remove skip the task, the modified flag and the event while the
 * shared IoStatus.IsLoadingOrCloningActive flag is set. Process replays recorded tasks for undo
 * and redo by calling the same add, remove and replace methods. Save and Load write and read the
 * arrangements as version 1 child elements, and Load also runs a CA check and records the keys
 * that fail it.
 */
using Phx.Components.PatternEngine.Checking;
using System.Diagnostics;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.KnittingElements;

using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Business;
using Phx.Components.Technic;

[DebuggerDisplay("ColorArrangementCollection: {colorArrangements.Count} CAs")]
internal class ColorArrangementCollection : IColorArrangementCollection, IDataContractRef, IDataContract
{
  // enables access to the pattern project this ColorArrangementCollection is a part of
  private readonly PatternProjectData patternProject;

  // event is fired when the color arrangements are changed in the list
  private readonly WeakEvent collectionChangedEvent = new();

  // collection of color arrangements
  private readonly Dictionary<Key16, ColorArrangementData> colorArrangements = [];

  // keys of CAs that became invalid during load
  internal HashSet<Key16> CaKeysInvalidAfterLoad { get; } = [];

  public ColorArrangementCollection([NotNull] PatternProjectData patternProject)
  {
    this.patternProject = patternProject;
  }

  public event EventHandler<EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData>> CollectionChanged
  {
    add => collectionChangedEvent.Add(value);
    remove => collectionChangedEvent.Remove(value);
  }

  IPatternProjectData IColorArrangementCollection.PatternProject => patternProject;

  [NotNull]
  internal PatternProjectData PatternProject => patternProject;

  IReadOnlyList<IColorArrangementData> IColorArrangementCollection.ColorArrangements
  {
    get
    {
      lock (colorArrangements)
      {
        // Returns a snapshot copied under the lock, so callers can iterate it freely, but later
        // changes to the collection do not show up in it.
        return [.. colorArrangements.Values];
      }
    }
  }

  [NotNull]
  internal ColorArrangementData[] ColorArrangements
  {
    get
    {
      lock (colorArrangements)
      {
        return [.. colorArrangements.Values];
      }
    }
  }

  /// <inheritdoc />
  public Key16[] ColorArrangementKeys
  {
    get
    {
      lock (colorArrangements)
      {
        return [.. colorArrangements.Keys];
      }
    }
  }

  public bool IsAnyCaInvalidAfterLoad => CaKeysInvalidAfterLoad.Count > 0;

  IColorArrangementData IColorArrangementCollection.CreateColorArrangement()
  {
    // The shared flag is raised only while the object is built and is then set back to false, not
    // to whatever value it had before.
    IoStatus.IsLoadingOrCloningActive = true;
    ColorArrangementData interfaceAccess = CreateColorArrangement();
    IoStatus.IsLoadingOrCloningActive = false;
    return interfaceAccess;
  }

  // creates a new color arrangement with a random id
  internal ColorArrangementData CreateColorArrangement()
  {
    // Only the Id is set here; the key is left for AddColorArrangement to assign when its Key
    // value is 0.
    ColorArrangementData result = new(patternProject) { Id = Guid.NewGuid() };
    return result;
  }

  bool IColorArrangementCollection.AddColorArrangement(IColorArrangementData ca)
  {
    return AddColorArrangement((ColorArrangementData)ca);
  }

  // adds a color arrangement to the collection
  internal bool AddColorArrangement([NotNull] ColorArrangementData ca)
  {
    // Rejects an arrangement whose Collection is another collection, so arrangements cannot move
    // between projects through this method.
    if (ca.Collection != this)
    {
      return false;
    }

    if (false /* patternProject.ProjectKind == PatternProjectKind.Library: other version, no such kind here */)
    {
      return false;
    }

    // A key value of 0 counts as unassigned, so the lowest free key is picked before insertion; a
    // key assigned here stays on the object even if the add below fails.
    if ((ca.Key.Key == 0) && (true /* patternProject.ProjectKind != PatternProjectKind.MachineTraining: other version, no such kind here */))
    {
      ca.Key = GetNextFreeKey();
    }

    lock (colorArrangements)
    {
      // Caps the collection at ushort.MaxValue (65535) entries, the range of Key16 keys.
      if (colorArrangements.Count >= ushort.MaxValue)
      {
        return false;
      }

      // A duplicate key makes the add fail with nothing inserted, no task recorded and no event
      // raised.
      if (!colorArrangements.TryAdd(ca.Key, ca))
      {
        return false;
      }
    }

    if (true /* patternProject.ProjectKind != PatternProjectKind.MachineTraining: other version, no such kind here */)
    {
      // The task gets a PhxClone of ca rather than ca itself, and Process clones again before
      // re-adding it.
      AddTransactionTask((ColorArrangementData)null, (ColorArrangementData)ca.PhxClone(), ColorArrangementsCollectionChangeType.Added);
    }

    // Only a thumbnail that is not user defined is flagged dirty; a user-defined thumbnail is left
    // as it is.
    if (!ca.MetaData.Thumbnail.IsUserDefined)
    {
      ca.MetaData.Thumbnail.SetDirty();
    }

    patternProject.UsedInformation.AddChild(ca.UsedInformation);
    patternProject.SetModified();

    // The event is raised after the lock is released, so handlers run outside it.
    FireCollectionChangedEvent(ColorArrangementsCollectionChangeType.Added, ca);

    return true;
  }

  public void AttachColorArrangement(IColorArrangementData ca)
  {
    if ((ca.Key.Key == 0) && (false /* ((IKnittingElementBaseData)ca).PatternProject.ProjectKind == PatternProjectKind.MachineTraining: other version, no such kind here */))
    {
      ((ColorArrangementData)ca).PatternProject = this.patternProject;
    }
  }

  bool IColorArrangementCollection.ReplaceColorArrangement(IColorArrangementData ca, bool isUpdate)
  {
    return ReplaceColorArrangement((ColorArrangementData)ca, isUpdate);
  }

  // replaces an exiting ca by ca (element with same key) and
  // fires collection changed event
  internal bool ReplaceColorArrangement([NotNull] ColorArrangementData ca, bool isUpdate)
  {
    // Replacement works by key, so an arrangement without an assigned key cannot match any stored
    // entry.
    if (ca.Key.Key == 0)
    {
      return false;
    }

    if (ca.Collection != this)
    {
      return false;
    }

    if (false /* patternProject.ProjectKind == PatternProjectKind.Library: other version, no such kind here */)
    {
      return false;
    }

    ColorArrangementData original; // (old CA) 
    lock (colorArrangements)
    {
      if (!colorArrangements.TryGetValue(ca.Key, out original))
      {
        return false;
      }

      // Passing the stored instance itself returns false, because copying it onto itself would
      // change nothing.
      if (ca == original)
      {
        return false;
      }

      // Process calls this with isUpdate false, so undo and redo of an exchange also add a Changed
      // history entry.
      if (!isUpdate)
      {
        ca.MetaData.AddModificationToHistory(new ModificationHistoryItem(ModificationHistoryClassification.Changed));
      }

      if (!IoStatus.IsLoadingOrCloningActive)
      {
        // Both clones are taken before CopyTo, so the task holds the old and new states
        // separately.
        AddTransactionTask(((ColorArrangementData)original.PhxClone()), ((ColorArrangementData)ca.PhxClone()), ColorArrangementsCollectionChangeType.Exchanged);
      }

      // The stored instance is kept and ca's data is copied into it, so references to the stored
      // object stay valid; its UsedInformation is unlinked and relinked around the copy, and the
      // shared flag is restored to its previous value afterwards.
      patternProject.UsedInformation.RemoveChild(original.UsedInformation);
      bool wasLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;
      IoStatus.IsLoadingOrCloningActive = true;
      ca.CopyTo(original);
      patternProject.UsedInformation.AddChild(original.UsedInformation);
      IoStatus.IsLoadingOrCloningActive = wasLoadingOrCloningActive;
    }

    // determine all single patterns and state data objects with the color 
    // arrangement and set them modified
    if (!IoStatus.IsLoadingOrCloningActive)
    {
      if ((false /* patternProject.ProjectKind == PatternProjectKind.Single: other version, no such kind here */) ||
          (false /* patternProject.ProjectKind == PatternProjectKind.Multi: other version, no such kind here */))
      {
        if (patternProject.PatternCollection != null)
        {
          foreach (OrderData order in patternProject.PatternCollection.Orders)
          {
            foreach (SinglePatternData singlePattern in order.SinglePatterns)
            {
              if (singlePattern.DesignState.UsedInformation.IsColorArrangementUsed(ca.Key))
              {
                singlePattern.DesignState.SetModified();
              }
            }
          }
        }
      }

      // In pattern element projects, each element whose state data uses this key is marked
      // modified.
      if (patternProject.ProjectKind == PatternProjectKind.PatternElement)
      {
        foreach (PatternElementData patternElement in patternProject.PatternElementCollection.PatternElements)
        {
          if (patternElement.StateData.UsedInformation.IsColorArrangementUsed(ca.Key))
          {
            patternElement.StateData.SetModified();
          }
        }
      }
    }

    if (!IoStatus.IsLoadingOrCloningActive)
    {
      patternProject.SetModified();

      // fire event
      FireCollectionChangedEvent(ColorArrangementsCollectionChangeType.Exchanged, original);
    }

    return true;
  }

  IColorArrangementData IColorArrangementCollection.GetColorArrangement(Key16 key)
  {
    return GetColorArrangement(key);
  }

  // gets a color arrangement with the specified key
  internal ColorArrangementData GetColorArrangement(Key16 key)
  {
    lock (colorArrangements)
    {
      // Returns null when no arrangement has the key.
      if (colorArrangements.TryGetValue(key, out ColorArrangementData ca))
      {
        return ca;
      }
    }

    return null;
  }

  public void RemoveColorArrangement(IColorArrangementData element)
  {
    // Removal goes by key, so whatever instance is stored under element's key is removed, even if
    // it is not element itself.
    RemoveColorArrangement(element.Key);
  }

  public void RemoveColorArrangement(Key16 key)
  {
    if (false /* patternProject.ProjectKind == PatternProjectKind.MachineTraining: other version, no such kind here */)
    {
      return;
    }

    // remove the color arrangement from the collection
    ColorArrangementData removedElement;
    lock (colorArrangements)
    {
      // An unknown key returns silently, with no task recorded and no event raised.
      if (!colorArrangements.Remove(key, out removedElement))
      {
        return;
      }

      removedElement.RemoveColorArrangementBackupFile();
    }

    // The removed element is unlinked from the project's UsedInformation even while loading or
    // cloning, while the task, modified flag and event are skipped then.
    patternProject.UsedInformation.RemoveChild(removedElement.UsedInformation);

    if (!IoStatus.IsLoadingOrCloningActive)
    {
      // transaction
      AddTransactionTask(removedElement, (ColorArrangementData)null, ColorArrangementsCollectionChangeType.Removed);

      // set modified
      patternProject.SetModified();

      // fire event
      FireCollectionChangedEvent(ColorArrangementsCollectionChangeType.Removed, removedElement);
    }
  }

  // finds a color arrangement in the collection and returns its key;
  // if there is no such color arrangement, key.key = 0 is returned
  public Key16 FindColorArrangement(IColorArrangementData ColorArrangement)
  {
    lock (colorArrangements)
    {
      // Linear scan comparing each stored value with the argument using ==.
      foreach (ColorArrangementData current in colorArrangements.Values)
      {
        if (current == (ColorArrangementData)ColorArrangement)
        {
          return current.Key;
        }
      }
    }

    return Key16.Empty;
  }

  public Key16 GetNextFreeKey()
  {
    // Keys are drawn from one space shared by modules, module arrangements and color arrangements;
    // for example, with CA keys 1 and 2 and module key 3, the loop returns 4.
    var ml = patternProject.ModuleCollection.ModuleKeys;
    var mal = patternProject.ModuleArrangementCollection.ModuleArrangementKeys;
    var cal = patternProject.ColorArrangementCollection.ColorArrangementKeys;
    // Tries values 1 to 65534 in order, each checked against the three key arrays.
    for (ushort i = 1; i < ushort.MaxValue; i++)
    {
      if (!(cal.Contains((Key16)i) || mal.Contains((Key16)i) || ml.Contains((Key16)i)))
      {
        return new Key16(i);
      }
    }

    // Reached only when every value in that range is already taken.
    return Key16.Empty;
  }

  private void FireCollectionChangedEvent(ColorArrangementsCollectionChangeType changeType, ColorArrangementData item)
  {
    collectionChangedEvent.FireEvent(this, new EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData>(changeType, item));
  }

  #region [ IDataContract members ]

  /// <summary>
  /// Task properties that are not a ColorArrangementsCollectionChangeType are ignored.
  /// </summary>
  public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
  {
    // must be of type ColorArrangementsCollectionChangeType
    if (dataTaskRef.Property is ColorArrangementsCollectionChangeType property)
    {
      if (property == ColorArrangementsCollectionChangeType.Added)
      {
        if ((dataTaskRef as IDataTaskRef<ColorArrangementData>)?.NewValue != null)
        {
          if (processType == ProcessType.Undo)
          {
            // Undoing an add removes by the key of the recorded new value.
            RemoveColorArrangement((dataTaskRef as IDataTaskRef<ColorArrangementData>)!.NewValue);
          }
          else
          {
            // Redo adds a clone, so the recorded value is never inserted into the dictionary
            // itself and can be replayed again.
            AddColorArrangement((ColorArrangementData)(dataTaskRef as IDataTaskRef<ColorArrangementData>)!.NewValue.PhxClone());
          }
        }
      }
      else if (property == ColorArrangementsCollectionChangeType.Removed)
      {
        if ((dataTaskRef as IDataTaskRef<ColorArrangementData>)?.OldValue != null)
        {
          if (processType == ProcessType.Undo)
          {
            AddColorArrangement((ColorArrangementData)(dataTaskRef as IDataTaskRef<ColorArrangementData>)!.OldValue.PhxClone());
          }
          else
          {
            RemoveColorArrangement((dataTaskRef as IDataTaskRef<ColorArrangementData>)!.OldValue);
          }
        }
      }
      else if (property == ColorArrangementsCollectionChangeType.Exchanged)
      {
        if (processType == ProcessType.Undo)
        {
          if ((dataTaskRef as IDataTaskRef<ColorArrangementData>)?.OldValue != null)
          {
            // Undoing an exchange copies the old state back onto the stored instance; redo copies
            // the new state.
            ReplaceColorArrangement((dataTaskRef as IDataTaskRef<ColorArrangementData>)!.OldValue, false);
          }
        }
        else
        {
          if ((dataTaskRef as IDataTaskRef<ColorArrangementData>)?.NewValue != null)
          {
            ReplaceColorArrangement((dataTaskRef as IDataTaskRef<ColorArrangementData>)!.NewValue, false);
          }
        }
      }
      else
      {
        // An unknown change type throws.
        throw new ArgumentOutOfRangeException();
      }
    }
  }

  private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
  {
    // When TransactionManagerAccess.Instance is null, nothing is recorded.
    TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
  }

  #endregion

  #region [ IStorageSerializeable members ]

  public string WorkingDirectory => patternProject.WorkingDirectory;

  public YElement Save(IStorageSchema schema, YElement targetNode)
  {
    // A schema value of -1 means this data set is not written, and Save returns null.
    int DataVersion = schema[Phx.Components.Data.PatternData.StorageDataIdentifier.dataset316];
    if (DataVersion != -1)
    {
      switch (DataVersion)
      {
      // main version
      case 1:
        // data objects
        foreach (ColorArrangementData ca in colorArrangements.Values)
        {
          targetNode.Add(ca.Save(schema, new YElement("p0")));
        }

        // set the version attribute
        if (targetNode.HasAttributes || targetNode.HasElements)
        {
          targetNode.SetAttributeValue("v", DataVersion);
        }

        break;
      default:
        // Any schema version other than 1 throws.
        throw new VersionNotFoundException(GetType().FullName + ": " + DataVersion);
      }

      return (targetNode.HasAttributes) ? targetNode : null;
    }

    return null;
  }

  public bool Load(YElement node)
  {
    var caCheck = DependencyInjectionFactory.GetInstance<ICACheck>();
    var version = node.VersionAttribute();
    switch (version)
    {
      case -1:
        // A missing version attribute reports a wrong node and fails the load.
        FileReportWriter.AddError(node.Name.LocalName, $"{node.Name}", FileReport.ErrorType.WrongNode, true);
        return false;

      // main version
      case 1:
        break;

      default:
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        // An unsupported version is reported but returns true, leaving the collection without
        // loaded content.
        return true;
    }

    XmlKind n = node.ElementIteratorXmlKindFirst(out YElement child);
    while (n != XmlKind.kNone)
    {
      switch (n)
      {
        // ca (colourArrangement)
        case XmlKind.kFinestCA:
          if (true /* this.patternProject.ProjectKind != PatternProjectKind.MachineTraining: other version, no such kind here */)
          {
            // Each element gets a fresh arrangement with a new Guid before its own Load runs.
            ColorArrangementData ca = CreateColorArrangement();
            if (ca.Load(child) == false)
            {
              // A failed child stops the whole load with false; arrangements loaded before it stay
              // in the dictionary.
              return false;
            }

            if (true /* ApplicationSettings.ApplicationKind != ApplicationKind.FinestKniter: other version, no such member here */)
            {
              // check CA for data model change (CA data model created with earlier VisionShell builds)
              if (ca.MetaData.ValidOfVersion != caCheck.CACheckVersion)
              {
                // Messages, invalid marking and the warning appear only when ValidOfVersion is
                // above 0; for example, 3 against a checker at 4 with a failed check reports all
                // three, while 0 runs the check silently.
                bool doAddMessages = ca.MetaData.ValidOfVersion > 0;
                caCheck.ColorArrangement = ca;
                if (!caCheck.Check(true) && doAddMessages)
                {
                  if(ca.StateData.EvidenceMessages.Length > 0)
                  {
                    foreach (var evidenceMessage in ca.StateData.EvidenceMessages)
                    {
                      var output = $"{ca.MetaData.Name}: {evidenceMessage.TranslatedMessage}";
                      DependencyInjectionFactory.GetInstance<IOutputMessageService>().AddOutputMessage(new EvidenceMessageOutput(output, false));
                    }
                  }
                  CaKeysInvalidAfterLoad.Add(ca.Key);
                  FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.CACheckFailed);
                }
              }
            }

            // The arrangement is inserted even if the check failed; the indexer lets a later
            // duplicate key overwrite an earlier one, and loading raises no event and records no
            // task.
            this.colorArrangements[ca.Key] = ca;
            patternProject.UsedInformation.AddChild(ca.UsedInformation);
          }
          else
          {
            ColorArrangementData ca = colorArrangements[Key16.Empty];
            if (ca.Load(child) == false)
            {
              return false;
            }

            colorArrangements.Clear();
            this.colorArrangements[ca.Key] = ca;
          }
          break;

        // others
        default:
          FileReportWriter.AddWarning(node.Name.LocalName, $"{child.Name.LocalName}", FileReport.WarningType.ValueIgnored);
          break;
      }

      n = node.ElementIteratorXmlKindNext(child);
    }

    var CAs = colorArrangements.Values.ToList();
    // When every sort index is 0, indices 0 to n-1 are assigned in dictionary order; for example,
    // three arrangements get 0, 1 and 2, and an empty collection makes no change.
    if (CAs.All(ca=>ca.MetaData.SortIndexForToolWindowsInProject == 0))
    {
      for (ushort i = 0; i < CAs.Count; i++)
      {
        CAs[i].MetaData.SortIndexForToolWindowsInProject = i;
      }
    }

    return true;
  }

  #endregion
}
