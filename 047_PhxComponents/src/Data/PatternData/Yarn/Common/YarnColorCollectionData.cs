/*
 * Keeps a list of yarn color combinations and a selected color variant for a yarn element. The
 * variant setter and the add and remove methods follow one pattern: record an undo task if a
 * transaction is open, change the state, mark the parent element modified, and raise a weak event.
 * Process replays recorded tasks for undo and redo through those same paths. Adding a combination
 * relocates it to this collection and gives it the lowest free Index. Save and Load map the list
 * to "n0" child elements and the variant to the "a0" attribute, with "v" holding the format
 * version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Common;

public class YarnColorCollectionData : IYarnColorCollectionData, IDataContractRef, IDataContract, IPhxCloneable<IYarnColorCollectionData>, IPhxCloneable<YarnColorCollectionData> {

  /// <summary>
  /// Owning element that receives the SetModified and InvalidThumbnail calls. It is null for
  /// instances built with the parameterless constructor, such as clones, and then those calls do
  /// nothing.
  /// </summary>
  private readonly YarnBaseElementData? parent;

  public event EventHandler<EventArgs<YarnColorCollectionDataProperties>> Changed {
    add => changedEvent.Add(value);
    remove => changedEvent.Remove(value);
  }

  public event EventHandler<EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData>> ColorCombinationsCollectionChanged {
    add => colorCombinationsCollectionChangedEvent.Add(value);
    remove => colorCombinationsCollectionChangedEvent.Remove(value);
  }

  public IReadOnlyList<IYarnColorCombinationData> ColorCombinations => colorCombinations;

  public int SelectedColorVariant {
    get => selectedColorVariant;
    set {
      // An equal value returns early, so it produces no task, event or modified flag. Otherwise
      // the undo task captures the old value before the field changes. Unlike list changes in this
      // class, a new variant also invalidates the parent's thumbnail.
      if (selectedColorVariant != value) {
        AddTransactionTask(selectedColorVariant, value, YarnColorCollectionDataProperties.SelectedColorVariant);
        selectedColorVariant = value;
        SetModified();
        FireChangedEvent(YarnColorCollectionDataProperties.SelectedColorVariant);
        InvalidThumbnail();
      }
    }
  }



  /// <summary>
  /// Casts to the concrete type, so any other IYarnColorCollectionData implementation throws
  /// InvalidCastException.
  /// </summary>
  void IYarnColorCollectionData.CopyTo(IYarnColorCollectionData target) {
    CopyTo((YarnColorCollectionData)target);
  }

  /// <summary>
  /// Replaces the target's combinations with clones of this instance's, then sets the variant
  /// through the setter. With an open transaction, each removal, each addition and the variant
  /// change are recorded on the target. The clones get fresh Index values from the target and do
  /// not keep the source indexes.
  /// </summary>
  internal void CopyTo(YarnColorCollectionData target) {
    CopyColorCombinationsCollection(target);

    target.SelectedColorVariant = selectedColorVariant;
  }
  IYarnColorCollectionData IPhxCloneable<IYarnColorCollectionData>.PhxClone() {
    YarnColorCollectionData clone = new();
    CopyTo(clone);
    return clone;
  }

  /// <summary>
  /// Builds a parentless instance, so changes to the clone are not forwarded to any element.
  /// </summary>
  public YarnColorCollectionData PhxClone() {
    YarnColorCollectionData clone = new();
    CopyTo(clone);
    return clone;
  }

  private void FireChangedEvent(YarnColorCollectionDataProperties property) {
    changedEvent.FireEvent(this, new EventArgs<YarnColorCollectionDataProperties>(property));
  }

  private void FireColorCombinationsCollectionChangedEvent(YarnColorCollectionDataColorCombinationsCollectionChangeType changeType, YarnColorCombinationData item) {
    colorCombinationsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnColorCollectionDataColorCombinationsCollectionChangeType, IYarnColorCombinationData>(changeType, item));
  }

  public void Process(IDataTaskRef dataTaskRef, ProcessType processType) {

    // Dispatches on the enum type of the recorded property. A property of any other enum type
    // matches neither case and is ignored.
    switch (dataTaskRef.Property) {
      case YarnColorCollectionDataProperties yarnColorCollectionDataProperty:
        switch (yarnColorCollectionDataProperty) {
          case YarnColorCollectionDataProperties.SelectedColorVariant:
            // Replays through the setter, so the parent is marked modified, Changed fires and the
            // thumbnail is invalidated as for a direct edit. A task with another value type throws
            // InvalidCastException at the cast.
            SelectedColorVariant = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        break;
      // For "Added", undo removes the recorded instance itself and redo inserts that same instance
      // again. "Removed" mirrors this, so redo removes and undo inserts it again. Reusing the
      // instance keeps later undo and redo steps pointing at the item in the live list.
      case YarnColorCollectionDataColorCombinationsCollectionChangeType colorCombinationsCollectionDataArticleDataColorCombinationsCollectionChangeType:
        switch (colorCombinationsCollectionDataArticleDataColorCombinationsCollectionChangeType) {
          case YarnColorCollectionDataColorCombinationsCollectionChangeType.Added:
            // A task not typed for YarnColorCombinationData, or one holding a null item, is
            // skipped without error.
            if (dataTaskRef is IDataTaskRef<YarnColorCombinationData> { NewValue: not null } addElementTaskRefYarnColorCombinationData) {
              if (processType == ProcessType.Undo) {
                RemoveYarnColorCombinationData(addElementTaskRefYarnColorCombinationData.NewValue);
              } else {
                AddYarnColorCombinationData(addElementTaskRefYarnColorCombinationData.NewValue);
              }
            }
            break;
          case YarnColorCollectionDataColorCombinationsCollectionChangeType.Removed:
            if (dataTaskRef is IDataTaskRef<YarnColorCombinationData> { OldValue: not null } removeElementTaskRefYarnColorCombinationData) {
              if (processType == ProcessType.Redo) {
                RemoveYarnColorCombinationData(removeElementTaskRefYarnColorCombinationData.OldValue);
              } else {
                AddYarnColorCombinationData(removeElementTaskRefYarnColorCombinationData.OldValue);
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
  /// AddDataTaskElementIfTransactionIsOpen decides whether the task is stored.
  /// </summary>
  private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) {
    TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
  }

  public YElement? Save(IStorageSchema schema, YElement targetNode) {
    // The schema maps this data set to a format version. A value of -1 means it is not written,
    // and Save returns null.
    int version = schema[StorageDataIdentifier.dataset355];
    if (version != -1) {
      switch (version) {
        case 1:
          // Each combination writes itself into a new "n0" element, appended in list order.
          foreach (IYarnColorCombinationData data in colorCombinations) {
            targetNode.Add(((IDataContract)data).Save(schema, new YElement("n0")));
          }

          // a0 is written even at its initial -1, so a version 1 node always has attributes,
          // receives "v" and is returned.
          targetNode.SetAttributeValue("a0", selectedColorVariant);

          if ((targetNode.HasAttributes) || (targetNode.HasElements)) {
            targetNode.SetAttributeValue("v", version);
          }
          break;
        default:
          // Any version other than 1 throws, naming this class and the version.
          throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
      }

      return targetNode.HasAttributes ? targetNode : null;
    }

    return null;
  }

  public bool Load(YElement node) {
    // A node without a version attribute is reported as the wrong node, and nothing is read.
    int version = node.VersionAttribute();
    if (version == -1) {
      FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
      return false;
    }

    switch (version) {
      case 1:
        for (XmlKind xmlType = node.AttribIteratorXmlKindFirst(); xmlType != XmlKind.XmlKindNone; xmlType = node.AttribIteratorXmlKindNext()) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.SelectedColorVariantIntRawAttribute:
              // The field is written directly, bypassing the setter, so no undo task, event or
              // modified flag results. If the text does not parse, int.TryParse still writes its
              // out argument, which leaves the variant at 0 rather than -1.
              if ((node.AttribIteratorValue(out string? selectedColorVariantIntRawAttribute) == false) || (int.TryParse(selectedColorVariantIntRawAttribute, out selectedColorVariant) == false)) {
                FileReportWriter.AddError(node.Name.LocalName, xmlType, FileReport.ErrorType.InvalidValue, false); }
              continue;

            default:
              // Unknown attributes are reported as ignored and skipped.
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }

        for (XmlKind xmlType = node.ElementIteratorXmlKindFirst(out YElement? colorCombinationsCollectionNode); xmlType != XmlKind.XmlKindNone; xmlType = node.ElementIteratorXmlKindNext(colorCombinationsCollectionNode)) {
          switch (xmlType) {
            case XmlKind.VersionAttribute:
              continue;

            case XmlKind.YarnColorCombinationDataArrayElementCollection:
              // Each combination is created with this collection as parent, loaded, then added. A
              // failed child load returns false at once and keeps the combinations already added.
              // Adding replaces the Index read from the file with the next free index, so saved
              // indexes 3 and 5, in that order, become 0 and 1.
              YarnColorCombinationData colorCombinationData = CreateNewYarnColorCombinationData();
              if (colorCombinationData.Load(colorCombinationsCollectionNode) == false) { return false; }
              AddYarnColorCombinationData(colorCombinationData);
              break;

            default:
              FileReportWriter.AddWarning(node.Name.LocalName, xmlType, FileReport.WarningType.ValueIgnored);
              continue;
          }
        }
        break;

      default:
        // An unsupported version is only logged. Load still returns true with nothing read.
        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
        break;
    }

    return true;
  }

  /// <summary>
  /// Handlers for both public events are held in WeakEvent instances rather than in C# event
  /// fields.
  /// </summary>
  private readonly WeakEvent changedEvent = new();
  private readonly WeakEvent colorCombinationsCollectionChangedEvent = new();
  /// <summary>
  /// Also used as the lock object around additions, removals and the free index search.
  /// </summary>
  private List<IYarnColorCombinationData> colorCombinations = new();
  private int selectedColorVariant = -1;

  public YarnColorCollectionData(YarnBaseElementData parent) {
    this.parent = parent;
  }

  /// <summary>
  /// Parentless instance, used by the clone methods.
  /// </summary>
  public YarnColorCollectionData() {
  }

  void IYarnColorCollectionData.ResetSelectedColorVariant() {
    SelectedColorVariant = -1;
  }

  void IYarnColorCollectionData.AddYarnColorCombinationData(IYarnColorCombinationData newItem) {
    // Only concrete YarnColorCombinationData items are accepted; others are ignored. After adding,
    // SortIndex is set to the assigned Index so the new entry sorts at its slot. Load and undo or
    // redo add without this step.
    if (newItem is YarnColorCombinationData colorCombinationData) {
      AddYarnColorCombinationData(colorCombinationData);
      colorCombinationData.SortIndex = colorCombinationData.Index;
    }
  }

  void IYarnColorCollectionData.RemoveYarnColorCombinationData(IYarnColorCombinationData itemToRemove) {
    // Items that are not YarnColorCombinationData are ignored.
    if (itemToRemove is YarnColorCombinationData colorCombinationData) {
      RemoveYarnColorCombinationData(colorCombinationData);
    }
  }

  IYarnColorCombinationData IYarnColorCollectionData.CreateNewYarnColorCombinationData() {
    return CreateNewYarnColorCombinationData();
  }

  /// <summary>
  /// Forwards to the parent element. Without a parent, this and InvalidThumbnail do nothing.
  /// </summary>
  internal void SetModified() {
    parent?.SetModified();
  }

  internal void InvalidThumbnail() {
    parent?.InvalidThumbnail();
  }

  /// <summary>
  /// Relocating first points the element's SetModified at this collection, so the Index assignment
  /// below already reaches this collection's parent. The undo task is recorded before the list
  /// changes, and the event fires outside the lock.
  /// </summary>
  private void AddYarnColorCombinationData(YarnColorCombinationData newElement) {
    newElement.Relocate(this);
    AddTransactionTask<YarnColorCombinationData?>(null, newElement, YarnColorCollectionDataColorCombinationsCollectionChangeType.Added);
    lock (colorCombinations) {
      newElement.Index = GetNextFreeIndex();
      colorCombinations.Add(newElement);
    }
    FireColorCombinationsCollectionChangedEvent(YarnColorCollectionDataColorCombinationsCollectionChangeType.Added, newElement);
    SetModified();
  }

  /// <summary>
  /// Returns the first list position whose item's Index differs from that position, or else the
  /// count. Indexes 0, 1, 3 give 2, and 0, 1, 2 give 3. It compares by position, so a list holding
  /// 1 then 0 gives 0.
  /// </summary>
  private int GetNextFreeIndex() {
    lock (colorCombinations) {
      for (int i = 0; i < colorCombinations.Count; i++) {
        if (colorCombinations[i].Index != i) {
          return i;
        }
      }
    }
    return colorCombinations.Count;
  }

  /// <summary>
  /// The steps after the lock run whether or not the item was in the list. Relocate(null) comes
  /// after the event, so handlers still see the item attached. After that, its edits no longer
  /// reach this collection.
  /// </summary>
  private void RemoveYarnColorCombinationData(YarnColorCombinationData elementToRemove) {
    lock (colorCombinations) {
      if (colorCombinations.Contains(elementToRemove)) {
        colorCombinations.Remove(elementToRemove);
      }
    }
    AddTransactionTask<YarnColorCombinationData?>(elementToRemove, null, YarnColorCollectionDataColorCombinationsCollectionChangeType.Removed);
    FireColorCombinationsCollectionChangedEvent(YarnColorCollectionDataColorCombinationsCollectionChangeType.Removed, elementToRemove);
    elementToRemove.Relocate(null);
    SetModified();
  }

  private void CopyColorCombinationsCollection(YarnColorCollectionData target) {
    // Removes through a ToList snapshot, because RemoveYarnColorCombinationData changes the list
    // being enumerated.
    foreach (IYarnColorCombinationData colorCombination in target.colorCombinations.ToList()) {
      target.RemoveYarnColorCombinationData((YarnColorCombinationData)colorCombination);
    }
    foreach (IYarnColorCombinationData colorCombination in ColorCombinations) {
      IYarnColorCombinationData clone = colorCombination.PhxClone();
      target.AddYarnColorCombinationData((YarnColorCombinationData)clone);
    }
  }

  /// <summary>
  /// The new combination points at this collection for modification, but it is not in the list
  /// until it is added.
  /// </summary>
  private YarnColorCombinationData CreateNewYarnColorCombinationData() {
    return new YarnColorCombinationData(this);
  }
}
