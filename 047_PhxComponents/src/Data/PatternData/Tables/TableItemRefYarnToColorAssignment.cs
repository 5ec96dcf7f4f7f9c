/*
 * Holds one entry of a yarn-to-color assignment table: a yarn key, a thread count, a yarn id, a
 * yarn reference key and a description, on top of the table position key kept by TableItemRefBase.
 * Each setter follows the same pattern when the value really changes: record an undo/redo task
 * holding the old and new value, store the field, mark the owning table modified and raise
 * TableItemChanged. Process replays such tasks by assigning through those same setters, and CopyTo
 * and cloning copy values through them too. Save writes only the version 5 format, leaving out
 * default values, while Load accepts versions 1 to 5 and hands the nested pb element to the base
 * class.
 */
namespace Phx.Components.Data.PatternData.Tables
{
   using System;
   using System.Xml.Linq;


   /// <summary>
   /// Yarn To Color Assignment Table EntryData
   /// </summary>
   internal class TableItemRefYarnToColorAssignment : TableItemRefBase, ITableItemRefYarnToColorAssignment
   {



      #region private data
      /// <summary>
      /// Backing store for the TableItemChanged subscribers; the event's add and remove accessors
      /// forward to it, and the private FireTableItemChangedEvent raises it with the changed
      /// property.
      /// </summary>
      private readonly Phx.Components.Infrastructure.WeakEvent tableItemChangedEvent = new();
      /// <summary>
      /// Save writes this key only when its Key member is non-zero, and the YarnKey setter compares
      /// only that member, so Key alone decides whether a change counts.
      /// </summary>
      private Key16 yarnKey;
      /// <summary>
      /// Yarn-Reference-Key, used to alter yarn of segments.
      /// </summary>
      private Phx.Components.Data.PatternData.Yarn.YarnKey yarnReferenceKey;
      /// <summary>
      /// Yarn-Element-Threadcount
      /// </summary>
      private ushort threadCount = 1;
      /// <summary>
      /// Yarn-Element-Id
      /// </summary>
      private Phx.Components.Data.PatternData.Yarn.YarnId id = Phx.Components.Data.PatternData.Yarn.YarnId.Empty();
      /// <summary>
      /// Description.
      /// </summary>
      private string description = string.Empty;
      #endregion

      #region ITableItemRefBase

      /// <summary>
      /// Initializes a new instance of the <see cref="TableItemRefYarnToColorAssignment"/> class.
      /// </summary>
      /// <param name="modifyParent">
      /// Parent node
      /// </param>
      public TableItemRefYarnToColorAssignment(TableRefBase modifyParent)
         : base(modifyParent)
      {
      }

      /// <summary>
      /// Clone intern
      /// </summary>
      /// <returns>clone</returns>
      public override ITableItemRefBase PhxCloneIntern()
      {
         // A null parent leaves the clone attached to no table, so the
         // `modifyParent?.SetModified()` calls in the setters do nothing for it.
         var item = new TableItemRefYarnToColorAssignment(null);
         // Passing true copies the table position key as well, so the clone has the same MainIndex
         // and SubIndex as the source; the remaining values go through the target's setters in
         // CopyTo.
         CopyTo(item, true);

         return item;
      }

      /// <summary>
      /// Clone.
      /// </summary>
      /// <returns> A data file item. </returns>
      public new ITableItemRefYarnToColorAssignment PhxClone()
      {
         // PhxCloneIntern in this class always constructs a TableItemRefYarnToColorAssignment, so
         // this cast holds here; `new` hides the base PhxClone so callers get the typed interface.
         return (ITableItemRefYarnToColorAssignment)PhxCloneIntern();
      }

      /// <summary>
      /// Event fires, when TableItemRefBase change.
      /// </summary>
      public event EventHandler<EventArgs<TableItemRefYarnToColorAssignmentProperties>> TableItemChanged
      {
         // Subscriptions are kept in tableItemChangedEvent rather than in a compiler-generated
         // delegate field, so removal must also go through it.
         add { this.tableItemChangedEvent.Add(value); }
         remove { this.tableItemChangedEvent.Remove(value); }
      }

      /// <summary>
      /// Gets file kind.
      /// </summary>
      public override TableKind Kind => TableKind.YarnToColorAssignment;

      /// <summary>
      /// Gets the main index of segment
      /// </summary>
      public ushort MainIndex => this.Key.GetYarnToColorAssignmentMainNumber();

      /// <summary>
      /// Gets the sub index; if exist
      /// </summary>
      public ushort SubIndex
      {
         get
         {
            // Both numbers are decoded from the position key and the main number is discarded;
            // IsSubItem treats any sub number above 0 as a sub item, so a key decoding to main 3,
            // sub 0 is a main item.
            this.Key.GetYarnToColorAssignmentMainAndSubNumber(out _, out ushort sub);
            return sub;
         }
      }

      /// <summary>
      /// Gets a value indicating whether is sub item.
      /// </summary>
      public virtual bool IsSubItem => this.SubIndex > 0;

      #endregion

      #region description

      /// <summary>
      /// Gets or sets description.
      /// </summary>
      public string Description
      {
         get
         {
            return this.description;
         }

         // The setters in this class are also the path used by undo/redo (Process) and by CopyTo,
         // so any side effect added here also runs during replay and copying.
         set
         {
            // Null is stored as an empty string, so the field is never null through this setter;
            // Save then skips the attribute because it is empty.
            if (value == null)
            {
               value = string.Empty;
            }

            // Assigning the current value does nothing: no task, no modified flag, no event.
            if (this.description != value)
            {
               // The task is recorded before the field is overwritten, so it still captures the
               // old value for Undo.
               this.AddTransactionTask(this.description, value, TableItemRefYarnToColorAssignmentProperties.Description);

               this.description = value;
               // The null check matters for items built without a parent, such as clones, which
               // have no table to mark.
               this.modifyParent?.SetModified();

               // Raised last, so handlers already see the new value through the property.
               this.FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties.Description);
            }
         }
      }

      #endregion

      #region YarnKey

      /// <summary>
      /// Gets or sets Yarn-Element-Key.
      /// </summary>
      public Key16 YarnKey
      {
         get
         {
            return yarnKey;
         }

         set
         {
            // Only the Key member is compared; a value with the same Key is treated as unchanged,
            // so no task or event is produced.
            if (yarnKey.Key != value.Key)
            {
               // Same order as the other setters: record the old and new value, then assign, mark
               // the parent and notify.
               AddTransactionTask(yarnKey, value, TableItemRefYarnToColorAssignmentProperties.YarnKey);

               yarnKey = value;
               modifyParent?.SetModified();

               FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties.YarnKey);
            }
         }
      }

      #endregion

      #region ThreadCount

      /// <summary>
      /// Gets or sets Yarn-Element-Threadcount.
      /// </summary>
      public ushort ThreadCount
      {
         get
         {
            return this.threadCount;
         }

         set
         {
            // No range check is made, so 0 or any other ushort is accepted; Save omits the
            // attribute only when the value is 1.
            if (this.threadCount != value)
            {
               this.AddTransactionTask(this.threadCount, value, TableItemRefYarnToColorAssignmentProperties.ThreadCount);

               this.threadCount = value;
               this.modifyParent?.SetModified();

               this.FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties.ThreadCount);
            }
         }
      }

      #endregion

      #region Id (Yarnname, Yarncolor, Yarnkind without Count)

      /// <summary>
      /// Gets or sets Yarn-Element-Id.
      /// </summary>
      public Phx.Components.Data.PatternData.Yarn.YarnId Id
      {
         get
         {
            return id;
         }

         set
         {
            // Uses YarnId.Equals, so whether two ids with the same Guid and different kind count
            // as equal depends on that type.
            if (!id.Equals(value))
            {
               AddTransactionTask(id, value, TableItemRefYarnToColorAssignmentProperties.Id);

               id = value;
               modifyParent?.SetModified();

               FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties.Id);
            }
         }
      }

      #endregion

      #region YarnReferenceKey

      /// <summary>
      /// Gets or sets Yarn-Reference-Key. Used reference key to color segments
      /// </summary>
      public Phx.Components.Data.PatternData.Yarn.YarnKey YarnReferenceKey
      {
         get
         {
            return this.yarnReferenceKey;
         }

         set
         {
            // The whole key is compared with Equals, unlike YarnKey, where only the Key member is
            // compared.
            if (!this.yarnReferenceKey.Equals(value))
            {
               this.AddTransactionTask(this.yarnReferenceKey, value, TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey);

               // Called with the old and the new key while the field still holds the old one; it
               // must stay before the assignment below and after the transaction task.
               this.UpdateYarnElementUsed(this.yarnReferenceKey, value, this);
               this.yarnReferenceKey = value;
               this.modifyParent?.SetModified();

               this.FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey);
            }
         }
      }

      #endregion

      #region CopyHelper

      /// <summary>
      /// Copy to another item.
      /// </summary>
      /// <param name="item">
      /// The target item.
      /// </param>
      /// <param name="withKey">
      /// Copy with key?
      /// </param>
      public override void CopyTo(ITableItemRefBase item, bool withKey)
      {
         // The item must be a TableItemRefYarnToColorAssignment; any other ITableItemRefBase makes
         // the cast throw InvalidCastException.
         this.CopyTo((TableItemRefYarnToColorAssignment)item, withKey);
      }

      /// <summary>
      /// Copy into another instance.
      /// </summary>
      /// <param name="target">
      /// Traget
      /// </param>
      /// <param name="withKey">
      /// Copy with key?
      /// </param>
      public void CopyTo(TableItemRefYarnToColorAssignment target, bool withKey = false)
      {
         // The base part is copied first, including the position key when withKey is true; the
         // default false leaves the target's key untouched.
         base.CopyTo(target, withKey);

         // Values go through the target's setters, so for each value that differs the target
         // records a transaction task, marks its own parent modified and raises its own event;
         // equal values are skipped by the setters' checks.
         target.YarnKey = yarnKey;
         target.ThreadCount = threadCount;
         target.Id = id;
         // Through the setter, the target's UpdateYarnElementUsed also runs when the reference key
         // changes.
         target.YarnReferenceKey = yarnReferenceKey;
         target.Description = description;
      }

      #endregion

      /// <summary>
      /// Maps a base property to this class's enum by name: the base member's ToString() is parsed
      /// as a TableItemRefYarnToColorAssignmentProperties value, so Enum.Parse throws
      /// ArgumentException unless this enum has a member with the same name.
      /// </summary>
      protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
      {
          this.FireTableItemChangedEvent((TableItemRefYarnToColorAssignmentProperties)Enum.Parse(typeof(TableItemRefYarnToColorAssignmentProperties), property.ToString()));
      }

      private void FireTableItemChangedEvent(TableItemRefYarnToColorAssignmentProperties property)
      {
         // Each change is reported as a separate event naming one property, so a CopyTo that
         // changes three values raises three events on the target.
         this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYarnToColorAssignmentProperties>(property));
      }

      #region ProcessDataRef


      /// <summary>
      /// Process Data Tasks.
      /// </summary>
      /// <param name="processType">
      /// Process type.
      /// </param>
      /// <param name="dataTaskRef">
      /// Data task.
      /// </param>
      /// <exception cref="ArgumentOutOfRangeException">
      /// Exception.
      /// </exception>
      public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
      {
         // The base handles its own properties first; tasks whose Property is a base enum value
         // fail the pattern test below and end here.
         base.Process(dataTaskRef, processType);

         // The pattern match both filters the tasks meant for this class and provides the typed
         // value for the switch.
         if (dataTaskRef.Property is TableItemRefYarnToColorAssignmentProperties property)
         {
            switch (property)
            {
               case TableItemRefYarnToColorAssignmentProperties.Description:
                  // Undo restores OldValue and any other process type applies NewValue; the task
                  // must have been created with the matching generic type (string here), or the
                  // cast throws InvalidCastException.
                  this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                  break;
               case TableItemRefYarnToColorAssignmentProperties.YarnKey:
                  this.YarnKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                  break;
               case TableItemRefYarnToColorAssignmentProperties.ThreadCount:
                  this.ThreadCount = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>)dataTaskRef).OldValue : ((IDataTaskRef<ushort>)dataTaskRef).NewValue;
                  break;
               case TableItemRefYarnToColorAssignmentProperties.Id:
                  this.Id = processType == ProcessType.Undo ? ((IDataTaskRef<Phx.Components.Data.PatternData.Yarn.YarnId>)dataTaskRef).OldValue : ((IDataTaskRef<Phx.Components.Data.PatternData.Yarn.YarnId>)dataTaskRef).NewValue;
                  break;
               case TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey:
                  this.YarnReferenceKey = processType == ProcessType.Undo ? ((IDataTaskRef<Phx.Components.Data.PatternData.Yarn.YarnKey>)dataTaskRef).OldValue : ((IDataTaskRef<Phx.Components.Data.PatternData.Yarn.YarnKey>)dataTaskRef).NewValue;
                  break;
               default:
                  // Reached only by enum values without a case above, for example a member added
                  // to TableItemRefYarnToColorAssignmentProperties without a branch here.
                  throw new ArgumentOutOfRangeException();
            }
         }
      }

      #endregion

      #region Load/Save

      /// <summary>
      /// Save all relevant data into XML.
      /// </summary>
      /// <param name="schema">
      /// The storage schema.
      /// </param>
      /// <param name="targetNode">
      /// The target Node.
      /// </param>
      /// <returns>The target node, or null if nothing was saved.</returns>
      public override YElement Save(IStorageSchema schema, YElement targetNode)
      {
         // The schema decides which format to write for this dataset; -1 means this item is not
         // written at all.
         int version = schema[StorageDataIdentifier.dataset184];

         // Nothing is written and null is returned, so the caller has no node to add.
         if (version == -1)
         {
            return null;
         }

         // Only version 5 can be written; any other schema version falls to the
         // VersionNotFoundException below.
         if (version == 5) //is newest
         {
            // Default values are left out: key 0, thread count 1, empty Guid, empty reference key
            // and empty description. Load assigns a field only when its attribute is present, so a
            // fresh item keeps its initial values for the missing ones.
            if (this.yarnKey.Key != 0)
            {
               targetNode.SetAttributeValue(
                  "t1",
                  (int)this.yarnKey.Key);
            }

            // Example: thread count 1 writes nothing and thread count 3 writes t2="3".
            if (this.threadCount != 1)
            {
               targetNode.SetAttributeValue(
                  "t2",
                  (int)this.threadCount);
            }

            // Guid and kind are written as a pair and only for a non-empty Guid, matching Load,
            // which rebuilds the id only when it has read a non-empty Guid.
            if (this.id.Guid != Guid.Empty)
            {
               targetNode.SetAttributeValue(
                  "t3",
                  this.id.Guid);

               targetNode.SetAttributeValue(
                  "t4",
                  this.id.Kind);
            }

            // Reads the property, which returns the same field; the attribute is written only for
            // a non-empty reference key.
            if (this.YarnReferenceKey != Phx.Components.Data.PatternData.Yarn.YarnKey.Empty)
            {
               targetNode.SetAttributeValue(
                  "t5",
                  this.yarnReferenceKey);
            }

            // Covers both null and empty, although the setter already turns null into an empty
            // string.
            if (!string.IsNullOrEmpty(this.description))
            {
               targetNode.SetAttributeValue(
                  "t6",
                  this.description);
            }

            // Save baseclass TableItemRefBase
            targetNode.Add(base.Save(schema, new YElement(XmlKind.pb)));
            // The base part has just been added as a child, so the version attribute "v" appears
            // whenever this class or the base contributed anything.
            if (targetNode.HasElements || targetNode.HasAttributes)
            {
               targetNode.SetAttributeValue(
                  "v",
                  version);
            }
         }
         else
         {
            // The message holds the type name and the version requested, for example a schema
            // asking for version 4 is refused here.
            throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
         }

         // Since "v" is added whenever anything was written, null comes back only when neither
         // this item nor the base contributed a value, for example an all-default item whose base
         // adds no element.
         if (targetNode.HasAttributes)
         {
            return targetNode;
         }

         return null;
      }

      /// <summary>
      /// Load all relevant data from XML.
      /// </summary>
      /// <param name="node">The source node.</param>
      /// <returns>true if succeeded otherwise false.</returns>
      public override bool Load(YElement node)
      {
         // Everything below writes the fields directly instead of using the setters, so loading
         // records no transaction tasks, does not mark the parent modified and raises no events.
         int version = node.VersionAttribute();

         switch (version)
         {
            // A version of -1 is treated as a node of the wrong kind, and the only exit here that
            // returns false without going through base.Load.
            case -1:
               {
                  Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                  return false;
               }

            // Version 1 holds only the yarn key and thread count as attributes, and takes the
            // position key from a TablePos child element instead of a pb child handled by the
            // base.
            case 1:
               {
                  // In this version unknown attributes are skipped silently, while versions 2 to 5
                  // log a ValueIgnored warning for them.
                  for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                  {
                     switch (xmlKind)
                     {
                        case XmlKind.YarnKey:
                        {
                           // The field is passed as the out argument, so it gets whatever the call
                           // assigned even when it reports failure; an invalid key is logged as an
                           // error and loading continues.
                           if (!node.AttribIteratorValue(out this.yarnKey))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.ThreadCount:
                        {
                           // An unreadable thread count only produces a warning, unlike the key,
                           // which produces an error.
                           if (!node.AttribIteratorValue(out this.threadCount))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           }

                           continue;
                        }

                        default:
                        {
                           continue;
                        }
                     }
                  }

                  // The child elements are walked with an iterator that stops when it returns -1
                  // cast to XmlKind.
                  XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
                  while ((int)elementKind != -1)
                  {
                     switch (elementKind)
                     {
                        case XmlKind.TablePos:
                        {
                           for (XmlKind attributeXmlKind = element.AttribIteratorXmlKindFirst(); (int)attributeXmlKind != -1; attributeXmlKind = element.AttribIteratorXmlKindNext())
                           {
                              switch (attributeXmlKind)
                              {
                                 case XmlKind.TablePosKey:
                                 {
                                        // The position key is set only when it parses, so an
                                        // invalid TablePosKey keeps the current key and logs an
                                        // error.
                                        if (!element.AttribIteratorValue(out Key16 key))
                                        {
                                          Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, attributeXmlKind, FileReport.ErrorType.InvalidValue);
                                        }

                                    else
                                    {
                                       // Goes through the base Key property, which MainIndex and
                                       // SubIndex decode.
                                       this.Key = key;
                                    }

                                    continue;
                                 }

                                 default:
                                 {
                                    continue;
                                 }
                              }
                           }

                           break;
                        }

                        // Any child other than TablePos is reported as ignored.
                        default:
                        {
                                Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                           break;
                        }
                     }

                     elementKind = node.ElementIteratorXmlKindNext(element);
                  }

                  break;
               }

            // Versions 2 and 3 share one body, which reads the same attributes as version 4: id
            // and reference key as attributes, the base part as a pb child.
            case 2:
            case 3:
               {
                  {
                     Guid guid = Guid.Empty;
                     Phx.Components.Data.PatternData.Yarn.YarnElementKind kind = 0;
                     for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                     {
                        switch (xmlKind)
                        {
                           // The table item number may be present but is not used; it is skipped
                           // without a warning.
                           case XmlKind.NumberOfTableItem:
                              {
                                 continue;
                              }

                           case XmlKind.YarnKey:
                              {
                                 if (!node.AttribIteratorValue(out this.yarnKey))
                                 {
                                             Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                 }

                                 continue;
                              }

                           case XmlKind.ThreadCount:
                              {
                                 if (!node.AttribIteratorValue(out this.threadCount))
                                 {
                                             Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                 }

                                 continue;
                              }

                           // The Guid goes into a local and is only used after the loop, so IdGuid
                           // and IdType may appear in either order. Guid.TryParse leaves
                           // Guid.Empty on failure, so a bad value results in no id.
                           case XmlKind.IdGuid:
                              {
                                 if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out guid))
                                 {
                                             Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                 }

                                 continue;
                              }

                           case XmlKind.IdType:
                              {
                                 // On a failed parse Enum.TryParse sets kind to its default (0),
                                 // so the id is then built with kind 0 if a valid Guid was read.
                                 if (!node.AttribIteratorValue(out string type) || !Enum.TryParse(type, out kind))
                                 {
                                             Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                 }

                                 continue;
                              }

                           case XmlKind.YarnReferenceKey:
                              {
                                 // The parse writes straight into the field as an out argument, so
                                 // the field holds whatever TryParse assigned, even when the
                                 // attribute is invalid.
                                 if (!node.AttribIteratorValue(out string key) || !Phx.Components.Data.PatternData.Yarn.YarnKey.TryParse(key, out this.yarnReferenceKey))
                                 {
                                             Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                 }

                                 continue;
                              }

                           default:
                              {
                                          // From version 2 on, unknown attributes produce a
                                          // warning.
                                          Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                 continue;
                              }
                        }
                     }

                     // An empty Guid, whether missing or unreadable, leaves the current id
                     // unchanged; otherwise the id is rebuilt with the third argument set to -1.
                     if (guid != Guid.Empty)
                     {
                        this.id = new Phx.Components.Data.PatternData.Yarn.YarnId(guid, kind, -1);
                     }

                     XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
                     while ((int)elementKind != -1)
                     {
                        switch (elementKind)
                        {
                           case XmlKind.pb:
                              {
                                 // A failing base load stops the whole load with false; the fields
                                 // read above stay assigned.
                                 if (!base.Load(element))
                                 {
                                    return false;
                                 }

                                 break;
                              }

                           default:
                              {
                                          Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                 break;
                              }
                        }

                        elementKind = node.ElementIteratorXmlKindNext(element);
                     }

                     break;
                  }
               }

            // Same steps as versions 2 and 3, kept as a separate case.
            case 4:
               {
                  Guid guid = Guid.Empty;
                  Phx.Components.Data.PatternData.Yarn.YarnElementKind kind = 0;

                  for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                  {
                     switch (xmlKind)
                     {
                        case XmlKind.NumberOfTableItem:
                        {
                           continue;
                        }

                        case XmlKind.YarnKey:
                        {
                           if (!node.AttribIteratorValue(out this.yarnKey))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.ThreadCount:
                        {
                           if (!node.AttribIteratorValue(out this.threadCount))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           }

                           continue;
                        }

                        case XmlKind.IdGuid:
                        {
                           if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out guid))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.IdType:
                        {
                           if (!node.AttribIteratorValue(out string type) || !Enum.TryParse(type, out kind))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.YarnReferenceKey:
                        {
                           if (!node.AttribIteratorValue(out string key) || !Phx.Components.Data.PatternData.Yarn.YarnKey.TryParse(key, out this.yarnReferenceKey))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        default:
                        {
                                Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           continue;
                        }
                     }
                  }

                  if (guid != Guid.Empty)
                  {
                     this.id = new Phx.Components.Data.PatternData.Yarn.YarnId(guid, kind, -1);
                  }

                  XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
                  while ((int)elementKind != -1)
                  {
                     switch (elementKind)
                     {
                        case XmlKind.pb:
                        {
                           if (!base.Load(element))
                           {
                              return false;
                           }

                           break;
                        }

                        default:
                        {
                                Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                           break;
                        }
                     }

                     elementKind = node.ElementIteratorXmlKindNext(element);
                  }

                  break;
               }

            // Version 5 is the format Save writes, and adds the description to the version 4
            // attributes.
            case 5:
               {
                  Guid guid = Guid.Empty;
                  Phx.Components.Data.PatternData.Yarn.YarnElementKind kind = 0;

                  for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                  {
                     switch (xmlKind)
                     {
                        case XmlKind.NumberOfTableItem:
                        {
                           continue;
                        }

                        case XmlKind.YarnKey:
                        {
                           if (!node.AttribIteratorValue(out this.yarnKey))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.ThreadCount:
                        {
                           if (!node.AttribIteratorValue(out this.threadCount))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           }

                           continue;
                        }

                        case XmlKind.IdGuid:
                        {
                           if (!node.AttribIteratorValue(out string idString) || !Guid.TryParse(idString, out guid))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.IdType:
                        {
                           if (!node.AttribIteratorValue(out string type) || !Enum.TryParse(type, out kind))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        case XmlKind.YarnReferenceKey:
                        {
                           if (!node.AttribIteratorValue(out string key) || !Phx.Components.Data.PatternData.Yarn.YarnKey.TryParse(key, out this.yarnReferenceKey))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                           }

                           continue;
                        }

                        // The description is read straight into the field through an out argument,
                        // so the null-to-empty rule of the Description setter is not applied here.
                        case XmlKind.DescriptionAlt:
                        {
                           if (!node.AttribIteratorValue(out this.description))
                           {
                                   Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           }

                           continue;
                        }

                        default:
                        {
                                Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                           continue;
                        }
                     }
                  }

                  // Same rule as in the older versions: the id changes only when a non-empty Guid
                  // was read.
                  if (guid != Guid.Empty)
                  {
                     this.id = new Phx.Components.Data.PatternData.Yarn.YarnId(guid, kind, -1);
                  }

                  XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
                  while ((int)elementKind != -1)
                  {
                     switch (elementKind)
                     {
                        case XmlKind.pb:
                        {
                           if (!base.Load(element))
                           {
                              return false;
                           }

                           break;
                        }

                        default:
                        {
                                Phx.Components.Data.PatternData.FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                           break;
                        }
                     }

                     elementKind = node.ElementIteratorXmlKindNext(element);
                  }

                  break;
               }

            // An unknown version is reported as VersionUnsupported and no attributes or children
            // are read.
            default:
               {
                        Phx.Components.Data.PatternData.FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                  break;
               }
         }

         // Reached after every handled version and after the unsupported-version branch; false
         // comes back only for version -1 or a failing base.Load.
         return true;
      }

      #endregion
   }
}
