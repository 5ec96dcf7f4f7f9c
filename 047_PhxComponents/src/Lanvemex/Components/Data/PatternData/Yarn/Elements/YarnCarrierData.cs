/*
 * Represents a yarn carrier: the shared key, id and metadata of a yarn element, plus an ordered
 * list of Guids for yarns with color. Only AddGuid and RemoveGuid write to the list. Each of them
 * records a transaction task, raises YarnWithColorGuidsCollectionChanged and marks the owning
 * collection modified. Process replays those tasks, as well as Key and Id tasks, on undo or redo.
 * Save writes each Guid as an n0 child followed by the base data under pb, Load reads that layout
 * back, and cloning copies the base data first and then replaces the target's list.
 */
namespace Phx.Components.Data.PatternData.Yarn.Elements
{
   using System;
   using System.Collections.Generic;
   using System.Data;
   using System.IO;
   using System.Linq;
   using System.Xml.Linq;

   using Phx.Components.Infrastructure;

   public class YarnCarrierData : YarnBaseElementData, IYarnCarrierData, IPhxCloneable<YarnCarrierData>
   {
      #region Event Handling

      private readonly WeakEvent changedEvent = new();
      private readonly WeakEvent yarnWithColorGuidsCollectionChangedEvent = new();

      /// <summary>
      /// Property Changed event
      /// EventData: YarnCarrierDataProperties
      /// </summary>
      public event EventHandler<EventArgs<YarnCarrierDataProperties>> Changed
      {
         add => this.changedEvent.Add(value);
         remove => this.changedEvent.Remove(value);
      }

      public event EventHandler<EventArgs<YarnCarrierDataYarnWithColorGuidsCollectionChangeType, Guid>> YarnWithColorGuidsCollectionChanged
      {
         add => this.yarnWithColorGuidsCollectionChangedEvent.Add(value);
         remove => this.yarnWithColorGuidsCollectionChangedEvent.Remove(value);
      }

      #endregion

      #region Properties

      /// <summary>
      /// Also serves as the lock object for additions, removals and the copy in
      /// CopyYarnWithColorGuidsCollection.
      /// </summary>
      private List<Guid> yarnWithColorGuids = new();

      /// <summary>
      /// Exposes the live list itself, so readers see later additions and removals rather than a
      /// snapshot.
      /// </summary>
      public IReadOnlyList<Guid> YarnWithColorGuids => this.yarnWithColorGuids;

      #endregion

      #region Common methods
      #region Cloning

      /// <summary>
      /// The cast throws InvalidCastException when the target is a different IYarnCarrierData
      /// implementation.
      /// </summary>
      void IYarnCarrierData.CopyTo(IYarnCarrierData target) => this.CopyTo((YarnCarrierData)target);

      /// <summary>
      /// Base data is copied first, then the Guid list, which fully replaces whatever the target
      /// held.
      /// </summary>
      internal void CopyTo(YarnCarrierData target)
      {
         base.CopyTo(target);

         this.CopyYarnWithColorGuidsCollection(target);
      }

      IYarnCarrierData IPhxCloneable<IYarnCarrierData>.PhxClone()
      {
         var target = new YarnCarrierData();
         this.CopyTo(target);
         return target;
      }

      /// <summary>
      /// The fresh instance starts with its own random id and metadata, which CopyTo then
      /// overwrites with this element's values.
      /// </summary>
      public YarnCarrierData PhxClone()
      {
         var target = new YarnCarrierData();
         this.CopyTo(target);
         return target;
      }

      private void FireChangedEvent(YarnCarrierDataProperties property)
      {
         this.changedEvent.FireEvent(this, new EventArgs<YarnCarrierDataProperties>(property));
      }

      private void FireYarnWithColorGuidsCollectionChangedEvent(YarnCarrierDataYarnWithColorGuidsCollectionChangeType changeType, Guid item)
      {
         this.yarnWithColorGuidsCollectionChangedEvent.FireEvent(this, new EventArgs<YarnCarrierDataYarnWithColorGuidsCollectionChangeType, Guid>(changeType, item));
      }

      #endregion

      /// <summary>
      /// Replays one recorded task. For Key and Id, Undo applies OldValue and any other process
      /// type applies NewValue; other YarnCarrierDataProperties values throw. Tasks whose property
      /// is neither of the two enum types are ignored.
      /// </summary>
      public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
      {
         switch (dataTaskRef.Property)
         {
            case YarnCarrierDataProperties propertyValue:
               switch (propertyValue)
               {
                  case YarnCarrierDataProperties.Key:
                     this.Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                     break;
                  case YarnCarrierDataProperties.Id:
                     this.Id = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                     break;
                  default: throw new ArgumentOutOfRangeException();
               }

               break;
            case YarnCarrierDataYarnWithColorGuidsCollectionChangeType changeType:
               switch (changeType)
               {
                  // AddGuid records Guid.Empty as the old value and the Guid as the new value. So
                  // Undo removes NewValue, and any other process type adds it again.
                  case YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Added:
                     if (dataTaskRef is IDataTaskRef<Guid> addGuidRef)
                     {
                        _ = addGuidRef.NewValue;
                        if (processType == ProcessType.Undo)
                        {
                           this.RemoveGuid(addGuidRef.NewValue);
                        }
                        else
                        {
                           this.AddGuid(addGuidRef.NewValue);
                        }
                     }

                     break;
                  // RemoveGuid records the Guid as the old value and Guid.Empty as the new value,
                  // so the Guid is read from OldValue. Redo removes it, and any other process type
                  // adds it back. The restored Guid goes to the end of the list, not to its former
                  // index.
                  case YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Removed:
                     if (dataTaskRef is IDataTaskRef<Guid> removeGuidRef)
                     {
                        _ = removeGuidRef.NewValue;
                        if (processType == ProcessType.Redo)
                        {
                           this.RemoveGuid(removeGuidRef.OldValue);
                        }
                        else
                        {
                           this.AddGuid(removeGuidRef.OldValue);
                        }
                     }

                     break;
                  default: throw new ArgumentOutOfRangeException();
               }

               break;
         }
      }

      private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
      #endregion

      #region Save & Load

      /// <summary>
      /// Controlled by dataset347 rather than the base's dataset341. With version 1 and two Guids,
      /// the node gets two n0 children in list order, each with a0 set to one Guid, then a pb child
      /// holding the base data, then v=1.
      /// </summary>
      public override YElement Save(IStorageSchema schema, YElement targetNode)
      {
         int version = schema[StorageDataIdentifier.dataset347];

         if (version == -1)
         {
            return null;
         }

         if (version == 1)
         {
            foreach (var yarnWithColorGuid in this.yarnWithColorGuids)
            {
               YElement n0 = new YElement("n0");
               n0.SetAttributeValue("a0", yarnWithColorGuid);
               targetNode.Add(n0);
            }

            targetNode.Add(base.Save(schema, new YElement("pb")));

            if (targetNode.HasAttributes || targetNode.HasElements)
            {
               targetNode.SetAttributeValue("v", version);
            }
         }
         else
         {
            throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
         }

         // The only attribute set here is v, so the node is returned exactly when it received at
         // least one child.
         return targetNode.HasAttributes ? targetNode : null;
      }

      /// <summary>
      /// Reads the layout written by Save. Loaded Guids are appended to the current list through
      /// AddGuid, so each one records a task, raises the collection event and marks the parent
      /// modified.
      /// </summary>
      public override bool Load(YElement node)
      {
         switch (node.VersionAttribute())
         {
            case -1:
               FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
               return false;
            case 1:
               for (var attributeKind = node.AttribIteratorXmlKindFirst(); (int)attributeKind != -1; attributeKind = node.AttribIteratorXmlKindNext())
               {
                  switch (attributeKind)
                  {
                     case XmlKind.v:
                        break;
                     default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                        break;
                  }
               }

               for (var elementKind = node.ElementIteratorXmlKindFirst(out YElement element); (int)elementKind != -1; elementKind = node.ElementIteratorXmlKindNext(element))
               {
                  switch (elementKind)
                  {
                     case XmlKind.v:
                        break;
                     case XmlKind.n0:
                        // Unlike the base attributes, a bad Guid aborts the load with false, and
                        // any Guids read before it stay in the list.
                        if (!element.AttribIteratorValue(out string yarnWithColorGuidString) || !Guid.TryParse(yarnWithColorGuidString, out var yarnWithColor))
                        {
                           FileReportWriter.AddError(node.Name.LocalName, elementKind, FileReport.ErrorType.InvalidValue);
                           return false;
                        }

                        this.AddGuid(yarnWithColor);
                        break;
                     case XmlKind.pb:
                        // The base key, id and metadata come from the pb child.
                        if (!base.Load(element))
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
               // Unsupported versions are only reported, and the method still returns true.
               FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
               break;
         }


         return true;
      }

      #endregion

      #region Type specific methods

      /// <summary>
      /// Instantiates the <see cref="YarnCarrierData"/> class.
      /// </summary>
      public YarnCarrierData()
      {
      }

      public override YarnElementKind ElementKind => YarnElementKind.YarnCarrier;

      /// <summary>
      /// Casts by underlying numeric value, so the event carries the YarnCarrierDataProperties
      /// member with the same number as the base property.
      /// </summary>
      protected override void FireChangedEvent(YarnBaseElementDataProperties property)
      {
         this.FireChangedEvent((YarnCarrierDataProperties)property);
      }

      /// <summary>
      /// Carriers do nothing with thumbnail update requests.
      /// </summary>
      protected override void OnUpdateThumbnailRequest(object sender, EventArgs eventArgs)
      {
      }

      /// <summary>
      /// A history entry is added only when both flags are true. The root node is always named
      /// YarnCarrier, and the method returns true whenever it completes.
      /// </summary>
      public override bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true)
      {
         if (createMetaBlock & addHistory)
         {
            this.MetaDataInternal.AddModificationToHistory(new ModificationHistory.ModificationHistoryItem(ModificationHistory.ModificationHistoryClassification.Changed));
         }

         var savefile = new YDocument();
         savefile.WriteHeader();
         savefile.Root.Add(this.Save(schema, new YElement("YarnCarrier")));
         savefile.Save(stream);
         return true;
      }

      public override bool LoadFromFileStream(Stream stream)
      {
         // Rewinds first, so a stream that was already read or written loads from its start; the
         // stream must support seeking.
         stream.Seek(0, SeekOrigin.Begin);
         // Same flag handling as LoadFile: the flag is set here and cleared afterwards only when
         // no outer load had already set it.
         var isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;

         if (!isLoadingOrCloningActive)
         {
            IoStatus.IsLoadingOrCloningActive = true;
         }

         try
         {
            return this.Load(YDocument.Load(stream).Root);
         }
         finally
         {
            if (!isLoadingOrCloningActive)
            {
               IoStatus.IsLoadingOrCloningActive = false;
            }
         }
      }

      /// <summary>
      /// Empties the target through RemoveGuid over a snapshot, because RemoveGuid changes the list
      /// being enumerated. Each removal takes one occurrence, so duplicates are all cleared. The
      /// source Guids are then added in order under the source's lock. For example, source [A, B]
      /// copied over target [C] gives [A, B], with one Removed event and two Added events.
      /// </summary>
      private void CopyYarnWithColorGuidsCollection(YarnCarrierData target)
      {
         foreach (var helper in target.yarnWithColorGuids.ToList())
         {
            target.RemoveGuid(helper);
         }

         lock (this.yarnWithColorGuids)
         {
            foreach (var element in this.yarnWithColorGuids)
            {
               // ReSharper disable once InconsistentlySynchronizedField
               target.AddGuid(element);
            }
         }
      }

      /// <summary>
      /// Removes the first matching Guid if present. The task, event and modified flag follow even
      /// when the Guid was absent.
      /// </summary>
      public void RemoveGuid(Guid elementToRemove)
      {
         lock (this.yarnWithColorGuids)
         {
            if (this.yarnWithColorGuids.Contains(elementToRemove))
            {
               this.yarnWithColorGuids.Remove(elementToRemove);
            }
         }
         this.AddTransactionTask(elementToRemove, Guid.Empty, YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Removed);
         this.FireYarnWithColorGuidsCollectionChangedEvent(YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Removed, elementToRemove);
         this.SetModified();
      }

      /// <summary>
      /// There is no duplicate check, so adding the same Guid twice stores it twice. The task is
      /// recorded before the list changes.
      /// </summary>
      public void AddGuid(Guid newElement)
      {
         this.AddTransactionTask(Guid.Empty, newElement, YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Added);

         lock (this.yarnWithColorGuids)
         {
            this.yarnWithColorGuids.Add(newElement);
         }
         this.FireYarnWithColorGuidsCollectionChangedEvent(YarnCarrierDataYarnWithColorGuidsCollectionChangeType.Added, newElement);
         this.SetModified();
      }
      #endregion
   }
}
