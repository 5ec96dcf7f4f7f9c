/*
 * Holds the state shared by yarn elements: a Key16 key, a Guid id and a metadata object, with XML
 * save and load that derived element types nest inside their own nodes. The Key and Id setters do
 * three things in order: hand the change to the transaction manager, mark the owning
 * YarnElementCollection modified, and raise the derived type's change event. Save writes key, id
 * and metadata into one node, and Load reads that node back. SetModified has no effect until
 * Relocate has supplied an owning collection.
 */
using System;
using System.Data;
using System.IO;

using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Yarn.Elements
{
   public abstract class YarnBaseElementData : IYarnBaseElementData, IDataContractRef, IDataContract
   {
      private Key16 key;
      private Guid id;
      /// <summary>
      /// Only the constructor assigns this, always with a YarnElementMetaBaseData, which is what
      /// lets MetaDataInternal cast it.
      /// </summary>
      private IYarnElementMetaBaseData metaData;
      /// <summary>
      /// Set only by Relocate; while it is null, SetModified does nothing.
      /// </summary>
      private YarnElementCollection modifyParent;

      public abstract YarnElementKind ElementKind { get; }
      protected abstract void FireChangedEvent(YarnBaseElementDataProperties property);
      public abstract void Process(IDataTaskRef dataTaskRef, ProcessType processType);
      protected abstract void OnUpdateThumbnailRequest(object sender, EventArgs e);
      public abstract bool SaveAsFileStream(IStorageSchema schema, Stream stream, bool createMetaBlock = true, bool addHistory = true);
      public abstract bool LoadFromFileStream(Stream stream);

      public Key16 Key
      {
         get => this.key;
         set
         {
            // Assigning an equal key is a no-op, so it produces no transaction task, modified flag
            // or event.
            if (!this.key.Equals(value))
            {
               // This is recorded before the field changes, so the task still holds the previous
               // key for undo.
               this.AddTransactionTask(this.key, value, YarnBaseElementDataProperties.Key);

               this.key = value;
               this.SetModified();
               this.FireChangedEvent(YarnBaseElementDataProperties.Key);
            }
         }
      }

      public Guid Id
      {
         get => this.id;
         set
         {
            // As with Key, an unchanged id produces no task, modified flag or event.
            if (this.id != value)
            {
               this.AddTransactionTask(this.id, value, YarnBaseElementDataProperties.Id);

               this.id = value;
               this.SetModified();
               this.FireChangedEvent(YarnBaseElementDataProperties.Id);
            }
         }
      }

      public IYarnElementMetaBaseData MetaData => this.metaData;

      #region Common methods

      #region Cloning

      void IYarnBaseElementData.CopyTo(IYarnBaseElementData target) => this.CopyTo((YarnBaseElementData)target);

      /// <summary>
      /// This goes through the target's setters, so the target records its own transaction tasks,
      /// marks its own parent modified and fires its events. Metadata is copied into the target's
      /// existing metadata object rather than replacing it.
      /// </summary>
      internal void CopyTo(YarnBaseElementData target)
      {
         target.Key = this.key;
         target.Id = this.id;
         this.metaData.CopyTo(target.MetaData);
      }

      #endregion

      /// <summary>
      /// Passes the old value, new value and property tag to the transaction manager; when no
      /// manager instance exists, the change is not recorded.
      /// </summary>
      private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

      #endregion

      #region Save & Load

      /// <summary>
      /// Returns null when the schema reports -1 for dataset341, which leaves the element out of
      /// the file. For version 1 with key 5, the node gets a0=5, a1 set to the id, an n0 child
      /// holding the metadata, and v=1. Any other version throws VersionNotFoundException.
      /// </summary>
      public virtual YElement Save(IStorageSchema schema, YElement targetNode)
      {
         int version = schema[StorageDataIdentifier.dataset341];

         if (version == -1)
         {
            return null;
         }

         if (version == 1)
         {
            targetNode.SetAttributeValue("a0", (int)this.key.Key);
            targetNode.SetAttributeValue("a1", this.id);
            targetNode.Add(this.metaData.Save(schema, new YElement("n0")));

            if (targetNode.HasAttributes || targetNode.HasElements)
            {
               targetNode.SetAttributeValue("v", version);
            }
         }
         else
         {
            throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
         }

         // With version 1, a0 and a1 are always set, so the node is returned rather than null.
         return targetNode.HasAttributes ? targetNode : null;
      }

      /// <summary>
      /// Reads a node written by Save. A node without a version attribute is reported as the wrong
      /// node and fails. Unsupported versions are only reported, and the method still returns true.
      /// </summary>
      public virtual bool Load(YElement node)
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
                     case XmlKind.a0:
                        // Parses straight into the field and bypasses the setter, so loading
                        // records no transaction task and fires no event. An unparsable value is
                        // reported and loading continues.
                        if (!node.AttribIteratorValue(out string keyString) || !Key16.TryParse(keyString, out this.key))
                        {
                           FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                        }

                        break;
                     case XmlKind.a1:
                        if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out this.id))
                        {
                           FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                        }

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
                        // A metadata load failure aborts the whole load, whereas unknown
                        // attributes or children only produce warnings.
                        if (!this.metaData.Load(element))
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
               FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
               break;
         }

         return true;
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Each new element starts with a fresh random id, and the metadata thumbnail's update
      /// request is routed to the derived type's handler.
      /// </summary>
      protected YarnBaseElementData()
      {
         this.id = Guid.NewGuid();
         this.metaData = new YarnElementMetaBaseData(this);
         this.MetaDataInternal.ThumbnailInternal.UpdateThumbnailRequest += this.OnUpdateThumbnailRequest;
      }

      #endregion

      #region Type specific methods

      internal YarnElementMetaBaseData MetaDataInternal => (YarnElementMetaBaseData)this.metaData;

      internal virtual void Relocate(YarnElementCollection newModifyParent)
      {
         this.modifyParent = newModifyParent;
      }

      /// <summary>
      /// Modification is tracked on the owning collection, not on the element itself.
      /// </summary>
      internal virtual void SetModified()
      {
         this.modifyParent?.SetModified();
      }

      public void InvalidThumbnail()
      {
         this.metaData.IsNativeOutOfDate = true;
         this.MetaDataInternal.InvalidThumbnail();
      }

      /// <summary>
      /// Turns the element into a distinct copy. It clears the firmware, database, out-of-date and
      /// hidden flags, assigns newGuid or a random id through the Id setter, stamps Variant with
      /// the current local time as a file time, and logs an IdChanged history entry.
      /// </summary>
      public void ChangeIdentity(bool changeColor = true, Guid? newGuid = null)
      {
         this.MetaDataInternal.Name = this.MetaDataInternal.Name;

         this.MetaDataInternal.IsFirmware = false;
         this.MetaDataInternal.IsFromDb = false;
         this.MetaDataInternal.IsOutOfDate = false;
         this.MetaDataInternal.IsHiddenCps = false;
         this.MetaDataInternal.IsHiddenCpsDesign = false;

         // If we load a machine yarn and want to save a pattern with this yarn. Then we need a new color
         if (!changeColor && DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(this.Id) != null)
         {
            changeColor = true;
         }

         // This must stay after the repository check above, because that check looks up the old
         // id.
         this.Id = newGuid ?? Guid.NewGuid();
         this.MetaDataInternal.Variant = DateTime.Now.ToFileTime();
         this.MetaDataInternal.AddModificationToHistory(new ModificationHistory.ModificationHistoryItem(ModificationHistory.ModificationHistoryClassification.IdChanged));
         
         if (changeColor)
         {
            // The color is computed from the new id, so it follows every identity change.
            this.MetaDataInternal.Color = this.Id.ToColor();
         }
      }

      /// <summary>
      /// Writes a new document whose root holds one node named after ElementKind. It returns true
      /// whenever it completes; failures surface as exceptions.
      /// </summary>
      public bool SaveFile(string fileName, IStorageSchema schema, bool isModifyHistory)
      {
         if (isModifyHistory)
         {
            this.MetaDataInternal.AddModificationToHistory(new ModificationHistory.ModificationHistoryItem(ModificationHistory.ModificationHistoryClassification.Changed));
         }

         // Without the RefreshId right, the element gets a new id before writing, and that change
         // passes through the Id setter with its transaction task, modified flag and event.
         if (!AccessSecurity.IsRightGranted(SecurityRights.RefreshId))
         {
            this.Id = Guid.NewGuid();
         }

         var savefile = new YDocument();
         savefile.WriteHeader();
         savefile.Root.Add(this.Save(schema, new YElement(this.ElementKind.ToString())));
         savefile.Save(fileName);

         return true;
      }

      public bool LoadFile(string filename)
      {
         // A missing file returns false without touching the loading flag.
         if (!File.Exists(filename))
         {
            return false;
         }

         // The flag is cleared afterwards only if this call set it, so nested loads leave it set
         // for the outer caller. It is also cleared when the file cannot be parsed.
         bool isLoadingOrCloningActive = IoStatus.IsLoadingOrCloningActive;

         if (!isLoadingOrCloningActive)
         {
            IoStatus.IsLoadingOrCloningActive = true;
         }

         try
         {
            return this.Load(YDocument.Load(filename).Root);
         }
         finally
         {
            if (!isLoadingOrCloningActive)
            {
               IoStatus.IsLoadingOrCloningActive = false;
            }
         }
      }

      #endregion
   }
}
