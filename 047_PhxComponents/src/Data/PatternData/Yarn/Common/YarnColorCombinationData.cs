/*
 * Holds one yarn color combination: a name, a comment, an Index that the owning
 * YarnColorCollectionData assigns, a separate SortIndex and a list of YarnColorData. Each setter
 * and the color add and remove methods record an undo task if a transaction is open, mark the
 * owning collection modified through modifyParent, and raise a weak event. Process replays those
 * tasks through the same paths. Save writes format version 1 or 2 as the storage schema selects.
 * Load reads either version, and for version 1, which has no sort attribute, it derives SortIndex
 * from Index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Common;

public class YarnColorCombinationData : IYarnColorCombinationData, IDataContractRef, IDataContract, IPhxCloneable<IYarnColorCombinationData>, IPhxCloneable<YarnColorCombinationData> {

  /// <summary>
  /// name and comment stay null until they are set or loaded. Save omits them when they are null or
  /// empty.
  /// </summary>
  private string name;
  private string comment;
  private int index;
  private int sortIndex;
  /// <summary>
  /// Target for SetModified and InvalidThumbnail forwarding. It is set by the constructor and by
  /// Relocate, and it is null when the combination is detached or cloned.
  /// </summary>
  private YarnColorCollectionData? modifyParent;

  public event EventHandler<EventArgs<YarnColorCombinationDataProperties>> Changed {
    add => changedEvent.Add(value);
    remove => changedEvent.Remove(value);
  }

  public event EventHandler<EventArgs<YarnColorCombinationDataColorsCollectionChangeType, IYarnColorData>> ColorsCollectionChanged {
    add => colorsCollectionChangedEvent.Add(value);
    remove => colorsCollectionChangedEvent.Remove(value);
  }

  public string Name {
    get => name;
    set {
      // As in the other setters, an equal value returns early. Otherwise the undo task captures
      // the old value before the field is overwritten.
      if (name != value) {
        AddTransactionTask(name, value, YarnColorCombinationDataProperties.Name);
        name = value;
        SetModified();
        FireChangedEvent(YarnColorCombinationDataProperties.Name);
      }
    }
  }

  public string Comment {
    get => comment;
    set {
      if (comment != value) {
        AddTransactionTask(comment, value, YarnColorCombinationDataProperties.Comment);
        comment = value;
        SetModified();
        FireChangedEvent(YarnColorCombinationDataProperties.Comment);
      }
    }
  }

  public IReadOnlyList<IYarnColorData> Colors => colors;

  /// <summary>
  /// The owning collection sets this from its free index search whenever the combination is added
  /// there, which overwrites any earlier value, including one set by CopyTo or read by Load.
  /// </summary>
  public int Index {
    get => index;
    set {
      if (index != value) {
        AddTransactionTask(index, value, YarnColorCombinationDataProperties.Index);
        index = value;
        SetModified();
        FireChangedEvent(YarnColorCombinationDataProperties.Index);
      }
    }
  }

  /// <summary>
  /// Kept apart from Index. The collection copies Index into it only for items added through the
  /// interface method, and version 1 loading derives it from Index.
  /// </summary>
  public int SortIndex {
    get => sortIndex;
    set {
      if (sortIndex != value) {
        AddTransactionTask(sortIndex, value, YarnColorCombinationDataProperties.SortIndex);
        sortIndex = value;
        SetModified();
        FireChangedEvent(YarnColorCombinationDataProperties.SortIndex);
      }
    }
  }

  /// <summary>
  /// Casts to the concrete type, so any other implementation throws InvalidCastException.
  /// </summary>
  void IYarnColorCombinationData.CopyTo(IYarnColorCombinationData target) {
    CopyTo((YarnColorCombinationData)target);
  }

  /// <summary>
  /// Copies through the target's setters, so with an open transaction each changed value and each
  /// color removal and addition is recorded on the target. The target's existing colors are removed
  /// before the clones are added. If the target is later added to a collection, the copied Index is
  /// replaced.
  /// </summary>
  internal void CopyTo(YarnColorCombinationData target) {
    target.Name = name;
    target.Comment = comment;
    CopyColorsCollection(target);
    target.Index = index;
    target.SortIndex = sortIndex;
  }
  IYarnColorCombinationData IPhxCloneable<IYarnColorCombinationData>.PhxClone() {
    YarnColorCombinationData clone = new();
    CopyTo(clone);
    return clone;
  }

  /// <summary>
  /// Creates a parentless instance whose changes are not forwarded until a collection relocates it.
  /// </summary>
  public YarnColorCombinationData PhxClone() {
    YarnColorCombinationData clone = new();
    CopyTo(clone);
    return clone;
  }

  private void FireChangedEvent(YarnColorCombinationDataProperties property) {
    changedEvent.FireEvent(this, new EventArgs<YarnColorCombinationDataProperties>(property));
  }

  private void FireColorsCollectionChangedEvent(YarnColorCombinationDataColorsCollectionChangeType changeType, YarnColorData item) {
    colorsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnColorCombinationDataColorsCollectionChangeType, IYarnColorData>(changeType, item));
  }

  /// <summary>
  /// Property tasks are replayed through the setters. Color list tasks follow the same scheme as
  /// the parent collection: the recorded instance is removed and added back.
  /// </summary>
  public void Process(IDataTaskRef dataTaskRef, ProcessType processType) {
    // Tasks whose property belongs to another enum type match neither case and are ignored.
    switch (dataTaskRef.Property) {
      case YarnColorCombinationDataProperties yarnColorCombinationDataProperty:
        switch (yarnColorCombinationDataProperty) {
          case YarnColorCombinationDataProperties.Name:
            // The explicit cast throws InvalidCastException if a Name or Comment task does not
            // carry string values. The same holds for int values on the Index and SortIndex tasks.
            Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
            break;
          case YarnColorCombinationDataProperties.Comment:
            Comment = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
            break;
          case YarnColorCombinationDataProperties.Index:
            Index = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;
          case YarnColorCombinationDataProperties.SortIndex:
            SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        break;
      case YarnColorCombinationDataColorsCollectionChangeType yarnColorCombinationDataColorsCollectionChangeType:
        switch (yarnColorCombinationDataColorsCollectionChangeType) {
          case YarnColorCombinationDataColorsCollectionChangeType.Added:
            // Tasks of another generic type, or with a null color, are skipped without error.
            if (dataTaskRef is IDataTaskRef<YarnColorData> { NewValue: not null } addElementTaskRefYarnColorData) {
              if (processType == ProcessType.Undo) {
                RemoveYarnColorData(addElementTaskRefYarnColorData.NewValue);
              } else {
                AddYarnColorData(addElementTaskRefYarnColorData.NewValue);
              }
            }
            break;
          case YarnColorCombinationDataColorsCollectionChangeType.Removed:
            if (dataTaskRef is IDataTaskRef<YarnColorData> { OldValue: not null } removeElementTaskRefYarnColorData) {
              if (processType == ProcessType.Redo) {
                RemoveYarnColorData(removeElementTaskRefYarnColorData.OldValue);
              } else {
                AddYarnColorData(removeElementTaskRefYarnColorData.OldValue);
              }
            }
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        break;
    }
  }

  /// <summary>
  /// Does nothing when TransactionManagerAccess has no instance.
  /// </summary>
  private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) {
    TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
  }

  public YElement? Save(IStorageSchema schema, YElement targetNode) {
    // A version of -1 from the schema means this data set is not written, and null is returned.
    int version = schema[StorageDataIdentifier.dataset354];
    if (version != -1) {
      switch (version) {
        case 1:
          // Null or empty name and comment are left out instead of being written as empty
          // attributes.
          if (!string.IsNullOrEmpty(name)) { targetNode.SetAttributeValue("a0", name); }
          if (!string.IsNullOrEmpty(comment)) { targetNode.SetAttributeValue("a1", comment); }
          foreach (IYarnColorData data in colors) {
            targetNode.Add(((IDataContract)data).Save(schema, new YElement("n0")));
          }
          // a2 is always written, so the node always has attributes, receives "v" and is returned.
          targetNode.SetAttributeValue("a2", index);

          if ((targetNode.HasAttributes) || (targetNode.HasElements)) {
            targetNode.SetAttributeValue("v", version);
          }
          break;
        // Version 2 writes the same content as version 1 and adds SortIndex as a3.
        case 2:
          if (!string.IsNullOrEmpty(name)) { targetNode.SetAttributeValue("a0", name); }
          if (!string.IsNullOrEmpty(comment)) { targetNode.SetAttributeValue("a1", comment); }
          foreach (IYarnColorData data in colors) {
            targetNode.Add(((IDataContract)data).Save(schema, new YElement("n0")));
          }
          targetNode.SetAttributeValue("a2", index);
          targetNode.SetAttributeValue("a3", sortIndex);

          if ((targetNode.HasAttributes) || (targetNode.HasElements)) {
            targetNode.SetAttributeValue("v", version);
          }
          break;
        default:
          // Any other schema version throws, naming this class and the version.
          throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
      }

      return targetNode.HasAttributes ? targetNode : null;
    }

    return null;
  }

  public bool Load(YElement node) {
    // Fields are assigned directly, bypassing the setters, so reading records no undo tasks and
    // raises no Changed events. Only the color additions go through the normal add path.
    int version = node.VersionAttribute();
    switch (version) {
      case -1:
        // Without a version attribute the node is reported as the wrong node, and nothing is read.
        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
      case 1:
        for (XmlKind xmlType = node.AttribIteratorXmlKindFirst(); xmlType != XmlKind.XmlKindNone; xmlType = node.AttribIteratorXmlKindNext()) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.InternalNameAttribute:
              if (node.AttribIteratorValue(out name) == false) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            case XmlKind.InfoAttribute:
              if (node.AttribIteratorValue(out comment) == false) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            case XmlKind.IndexIntRawAttribute:
              // If parsing fails, index is left at 0, because int.TryParse writes its out argument
              // even on failure.
              if ((node.AttribIteratorValue(out string? indexIntRawAttribute) == false) || (int.TryParse(indexIntRawAttribute, out index) == false)) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }

        for (XmlKind xmlType = node.ElementIteratorXmlKindFirst(out YElement? colorsCollectionNode); xmlType != XmlKind.XmlKindNone; xmlType = node.ElementIteratorXmlKindNext(colorsCollectionNode)) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.YarnColorDataArrayElementCollection:
              YarnColorData yarnColorData = CreateNewYarnColorData();
              // A color that fails to load makes Load return false at once. Colors already added
              // stay in the list.
              if (yarnColorData.Load(colorsCollectionNode) == false) { return false; }
              AddYarnColorData(yarnColorData);
              break;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }
        // Version 1 files have no a3, so SortIndex takes the index just read. When the parent
        // collection then adds this item, it may change Index but leaves SortIndex as read.
        sortIndex = index;
        break;
      case 2:
        for (XmlKind xmlType = node.AttribIteratorXmlKindFirst(); xmlType != XmlKind.XmlKindNone; xmlType = node.AttribIteratorXmlKindNext()) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.InternalNameAttribute:
              if (node.AttribIteratorValue(out name) == false) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            case XmlKind.InfoAttribute:
              if (node.AttribIteratorValue(out comment) == false) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            case XmlKind.IndexIntRawAttribute:
              if ((node.AttribIteratorValue(out string? indexIntRawAttribute) == false) || (int.TryParse(indexIntRawAttribute, out index) == false)) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            case XmlKind.SortIndexIntRawAttribute:
              // A failed parse here leaves sortIndex at 0, for the same TryParse reason as index.
              if ((node.AttribIteratorValue(out string? sortIndexIntRawAttribute) == false) || (int.TryParse(sortIndexIntRawAttribute, out sortIndex) == false)) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false);
              }
              continue;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }

        for (XmlKind xmlType = node.ElementIteratorXmlKindFirst(out YElement? colorsCollectionNode); xmlType != XmlKind.XmlKindNone; xmlType = node.ElementIteratorXmlKindNext(colorsCollectionNode)) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.YarnColorDataArrayElementCollection:
              YarnColorData yarnColorData = CreateNewYarnColorData();
              // As in version 1, a failing color aborts the load and keeps earlier colors.
              if (yarnColorData.Load(colorsCollectionNode) == false) { return false; }
              AddYarnColorData(yarnColorData);
              break;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }
        break;
      default:
        // An unsupported version is only logged. Load returns true and leaves the fields
        // unchanged.
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        break;
    }

    return true;
  }

  /// <summary>
  /// Handlers for both public events are held in WeakEvent instances.
  /// </summary>
  private readonly WeakEvent changedEvent = new();
  private readonly WeakEvent colorsCollectionChangedEvent = new();
  /// <summary>
  /// Colors in insertion order. Unlike combinations, they are given no index. Additions and
  /// removals lock on this list.
  /// </summary>
  private List<IYarnColorData> colors = new();

  /// <summary>
  /// The given collection receives this combination's modification and thumbnail forwarding until
  /// Relocate changes it.
  /// </summary>
  public YarnColorCombinationData(YarnColorCollectionData parent) {
    modifyParent = parent;
  }

  /// <summary>
  /// Parentless instance, used by the clone methods.
  /// </summary>
  public YarnColorCombinationData() {
  }

  void IYarnColorCombinationData.AddYarnColorData(IYarnColorData newItem) {
    // Only concrete YarnColorData items are accepted; others are ignored.
    if (newItem is YarnColorData yarnColorData) {
      AddYarnColorData(yarnColorData);
    }
  }

  void IYarnColorCombinationData.RemoveYarnColorData(IYarnColorData itemToRemove) {
    // Items that are not YarnColorData are ignored.
    if (itemToRemove is YarnColorData yarnColorData) {
      RemoveYarnColorData(yarnColorData);
    }
  }

  IYarnColorData IYarnColorCombinationData.CreateNewYarnColorData() {
    return CreateNewYarnColorData();
  }

  /// <summary>
  /// Only changes where SetModified and InvalidThumbnail are forwarded. The collection calls it
  /// with itself on add and with null on remove.
  /// </summary>
  internal void Relocate(YarnColorCollectionData? newModifyParent) {
    modifyParent = newModifyParent;
  }

  internal void SetModified() {
    // Without a modifyParent, this and InvalidThumbnail do nothing.
    modifyParent?.SetModified();
  }

  internal void InvalidThumbnail() {
    modifyParent?.InvalidThumbnail();
  }

  private void CopyColorsCollection(YarnColorCombinationData target) {
    // Removes through a ToList snapshot, because RemoveYarnColorData changes the list being
    // enumerated.
    foreach (IYarnColorData color in target.colors.ToList()) {
      target.RemoveYarnColorData((YarnColorData)color);
    }
    foreach (IYarnColorData color in Colors) {
      IYarnColorData clone = color.PhxClone();
      target.AddYarnColorData((YarnColorData)clone);
    }
  }

  /// <summary>
  /// The steps after the lock run whether or not the color was present. ResetParents is called only
  /// after the Removed event has fired.
  /// </summary>
  private void RemoveYarnColorData(YarnColorData elementToRemove) {
    lock (colors) {
      if (colors.Contains(elementToRemove)) {
        colors.Remove(elementToRemove);
      }
    }
    AddTransactionTask<YarnColorData?>(elementToRemove, null, YarnColorCombinationDataColorsCollectionChangeType.Removed);
    FireColorsCollectionChangedEvent(YarnColorCombinationDataColorsCollectionChangeType.Removed, elementToRemove);
    elementToRemove.ResetParents();
    SetModified();
  }

  /// <summary>
  /// No index is assigned here; the color is appended at the end. The undo task is recorded before
  /// the list changes, and the event fires outside the lock.
  /// </summary>
  private void AddYarnColorData(YarnColorData newElement) {
    newElement.Relocate(this);
    AddTransactionTask<YarnColorData?>(null, newElement, YarnColorCombinationDataColorsCollectionChangeType.Added);
    lock (colors) {
      colors.Add(newElement);
    }
    FireColorsCollectionChangedEvent(YarnColorCombinationDataColorsCollectionChangeType.Added, newElement);
    SetModified();
  }

  /// <summary>
  /// The new color is created with this combination as parent but is not in the list until it is
  /// added.
  /// </summary>
  private YarnColorData CreateNewYarnColorData() {
    return new YarnColorData(this);
  }
}
