using System;
using System.Data;
using System.Xml.Serialization;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Part of the API - The API for plugins
    /// Base class of all common item data variations in refences 
    /// Is an ITableItemRefBase
    /// </summary>
    [Serializable]
    internal abstract class TableItemRefBase : ITableItemRefBase, IModifyEnqueue
    {
        #region Public functions

        /// <summary>
        /// Part of the API - The API for plugins
        /// Clone this instance
        /// </summary>
        public abstract ITableItemRefBase PhxCloneIntern();

        /// <summary>
        /// Part of the API - The API for plugins
        /// Clone this instance
        /// </summary>
        public ITableItemRefBase PhxClone()
        {
            // Delegates to the virtual clone so callers of the base type get the derived copy.
            return PhxCloneIntern();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Part of the API - Documented in interface 
        /// </summary>
        public bool IsBare => modifyParent == null;

        #endregion

        #region Protected properties

        /// <summary>
        /// Part of the API - Documented in interface  (ITableItemRefBase)
        /// </summary>
        ITableRefBase ITableItemRefBase.Table => modifyParent;

        #endregion

        #region Internal properties

        /// <summary>
        /// Internal use - Reference to TableRefBase modified by this reference 
        /// </summary>
        [CanBeNull]
        internal TableRefBase Table => modifyParent;

        #endregion


        #region Protected instance fields

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        protected TableRefBase modifyParent;
        /// <summary>
        /// The key of this table data item 
        /// </summary>
        protected Key16 key;
        /// <summary>
        /// Both flags are written by Save only when true and default to false on load, so an absent
        /// attribute means false.
        /// </summary>
        private bool isMarkedAsError;
        private bool isFromTemplate;

        #endregion

        #region Constructor

        /// <summary>
        /// A null parent makes the item bare: no transaction tasks are recorded and no parent is
        /// marked modified or told about key changes.
        /// </summary>
        protected TableItemRefBase([CanBeNull] TableRefBase modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public abstract TableKind Kind { get; }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        [XmlIgnore]
        public virtual Key16 Key
        {
            get => key;
            set
            {
                // Only the numeric key is compared, so setting an equal key does nothing, records
                // no undo step and fires no event.
                if(key.Key != value.Key)
                {
                    // The parent mapping is updated while the field still holds the old key, so
                    // the parent can find the entry under the old key before it moves.
                    modifyParent?.UpdateMapping(key, value);

                    // The undo task needs the old value, so it is recorded before the field is
                    // overwritten.
                    this.AddTransactionTask(key, value, TableItemRefBaseProperties.Key);

                    key = value;

                    modifyParent?.SetModified();

                    
                    // Runs after the new key is stored, so derived items see the new key.
                    InitItemColorPerKey();
                    

                    FireTableItemChangedEvent(TableItemRefBaseProperties.Key);
                }
            }
        }


        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        [XmlIgnore]
        public bool IsMarkedAsError
        {
            get => isMarkedAsError;
            set
            {
                if(isMarkedAsError != value)
                {
                    // Unlike Key and IsFromTemplate, this also marks the parent modified.
                    this.AddTransactionTask(isMarkedAsError, value, TableItemRefBaseProperties.IsMarkedAsError);

                    isMarkedAsError = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefBaseProperties.IsMarkedAsError);
                }
            }
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        [XmlIgnore]
        public bool IsFromTemplate
        {
            get => isFromTemplate;
            set
            {
                // IsFromTemplate records no transaction task and does not mark the parent
                // modified, so changing it directly is not undoable.
                if(isFromTemplate != value)
                {
                    isFromTemplate = value;
                    FireTableItemChangedEvent(TableItemRefBaseProperties.IsFromTemplate);
                }
            }
        }

        #endregion

        #region Protected functions and events

        /// <summary>
        /// Internal use - Raises the table item changed event
        /// </summary>
        protected abstract void FireTableItemChangedEvent(TableItemRefBaseProperties property);


        #endregion

        #region Public functions


        /// <summary>
        /// Documented in interface  
        /// </summary>
        public virtual bool IsEqual(ITableItemRefBase other)
        {
            // Throws if other is null; only key and kind are compared, not the derived data.
            return key.Key == other.Key.Key && Kind == other.Kind;
        }

        /// <summary>
        /// Documented in interface  
        /// </summary>
        public virtual bool CanCopyTo(ITableItemRefBase item)
        {
            return item.Kind == Kind;
        }

        /// <summary>
        /// Documented in interface  
        /// </summary>
        public abstract void CopyTo(ITableItemRefBase item, bool withKey);

        #endregion

        #region Overrided functions

        /// <summary>
        /// Documented in interface  
        /// </summary>
        public override string ToString()
        {
            // base.ToString() gives the type name, e.g. "...TableItemRefColorCombination [Key:
            // ...]".
            return string.Format(base.ToString() + " [Key: {0}]", Key);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Documented in interface  (IComparable)
        /// </summary>
        public int CompareTo(Object obj)
        {
            // Any boxed value type is passed to the key's CompareTo, which decides whether that
            // type is accepted.
            if(obj is ValueType value)
                return Key.Key.CompareTo(value);

            if(obj is TableItemRefBase refBase)
                return Key.Key.CompareTo(refBase.Key.Key);

            throw new ArgumentException("obj is not a valid type", nameof(obj));
        }

        /// <summary>
        /// Documented in interface 
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not a TableItemRefBaseProperties are ignored here, so
            // derived classes can handle their own enums after calling the base.
            if(dataTaskRef.Property is TableItemRefBaseProperties property)
            {
                switch(property)
                {
                    case TableItemRefBaseProperties.Key:
                        // Goes through the Key setter, so the parent mapping, events and a new
                        // transaction task follow the same path as a direct change.
                        Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>) dataTaskRef).OldValue : ((IDataTaskRef<Key16>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefBaseProperties.IsMarkedAsError:
                        IsMarkedAsError = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    case TableItemRefBaseProperties.IsFromTemplate:
                        IsFromTemplate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>) dataTaskRef).OldValue : ((IDataTaskRef<bool>) dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Overrided from interface   
        /// Override with <code>
        /// case StorageDataIdentifier.dataset003: { }
        /// </code>
        ///  and  <code>
        /// case 3: { }
        ///</code>
        /// </summary>
        public virtual YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The base data is versioned by dataset012, independently of any derived class's
            // dataset.
            switch(schema[StorageDataIdentifier.dataset012]) // ReSharper disable once ConvertSwitchStatementToSwitchExpression
            {
                case -1:
                    return null;
                case 1:
                {
                    // A zero key is not written and nothing sets it on load, so it stays at the
                    // default.
                    if(key.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int) key.Key);
                    }

                    if(isMarkedAsError)
                    {
                        targetNode.SetAttributeValue("t2", isMarkedAsError);
                    }

                    // The version attribute is written only when some data was written, so an
                    // all-default item saves nothing.
                    if(targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("v", 1);
                    }

                    break;
                }
                // Version 2 adds the template flag as "t3"; version 1 drops it.
                case 2:
                {
                    if (key.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int) key.Key);
                    }

                    if (isMarkedAsError)
                    {
                        targetNode.SetAttributeValue("t2", isMarkedAsError);
                    }

                    if (isFromTemplate)
                    {
                        targetNode.SetAttributeValue("t3", isFromTemplate);
                    }

                    if (targetNode.HasAttributes)
                    {
                        targetNode.SetAttributeValue("v", 2);
                    }

                    break;
                }
                default:
                    // A schema version this class does not know is a programming error, not a file
                    // error, so it throws.
                    throw new VersionNotFoundException(GetType().FullName + ": " + (int)schema[StorageDataIdentifier.dataset012]);
            }

            // Null tells the caller to leave out the element.
            return !targetNode.HasAttributes ? null : targetNode;
        }

        /// <summary>
        /// Overrided from interface   
        /// Override with <code>
        /// case StorageDataIdentifier.dataset003: { }
        /// </code>
        ///  and  <code>
        /// case 3: { }
        ///</code>
        /// </summary>
        public virtual bool Load(YElement node)
        {
            switch(node.VersionAttribute())
            {
                case -1: // ReSharper disable once ConvertSwitchStatementToSwitchExpression
                    // A missing version attribute is reported and stops loading with false.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Version 1 accepts both version attribute spellings and has no template flag.
                    for(XmlKind name = node.AttribIteratorXmlKindFirst(); name != XmlKind.notFound; name = node.AttribIteratorXmlKindNext())
                    {
                        switch(name)
                        {
                            case XmlKind.versionD2:
                            case XmlKind.versionD2Char:
                                break;
                            case XmlKind.keyD2: //  key="x1hp"
                                // Setting through Key keeps the parent mapping and transaction
                                // task in step during load.
                                if(node.AttribIteratorValue(out ushort newKey))
                                {
                                    Key = new Key16(newKey);
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                    // A bad key aborts the load because the item cannot be
                                    // identified without it.
                                    return false;
                                }

                                break;
                            case XmlKind.isMarkedAsError:
                                // The flags are read straight into the fields, bypassing the
                                // setters, so loading them fires no event and records no undo
                                // step.
                                if(node.AttribIteratorValue(out isMarkedAsError))
                                {
                                }
                                else
                                {
                                    // A bad flag is reported but loading goes on.
                                    FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, true);
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, name, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                case 2:
                    for (XmlKind name = node.AttribIteratorXmlKindFirst(); name != XmlKind.notFound; name = node.AttribIteratorXmlKindNext())
                    {
                        switch (name)
                        {
                            case XmlKind.versionD2:
                                break;
                            case XmlKind.keyD2: //  key="x1hp"
                                if (node.AttribIteratorValue(out ushort newKey))
                                {
                                    Key = new Key16(newKey);
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                    return false;
                                }

                                break;
                            case XmlKind.isMarkedAsError:
                                if (node.AttribIteratorValue(out isMarkedAsError))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, true);
                                }

                                break;
                            case XmlKind.isFromTemplate: 
                                if (node.AttribIteratorValue(out isFromTemplate))
                                {
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, true);
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, name, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                default:
                    // An unknown version is reported but still returns true, leaving the item at
                    // defaults.
                    FileReportWriter.AddError("TableItemBase", "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;

            }

            return true;
        }

        /// <summary>
        /// Documented in interface  
        /// </summary>
        public virtual void CopyTo(TableItemRefBase item, bool withKey)
        {
            // Without withKey the target keeps its own key, so a copy into an existing table slot
            // does not change its mapping.
            if(withKey)
            {
                item.Key = key;
            }
        }


        /// <summary>
        /// Documented in interface  (IModifyEnqueue)
        /// </summary>
        public void SetModified()
        {
            modifyParent?.SetModified();
        }

        /// <summary>
        /// Pass module still used info  
        /// </summary>
        public virtual void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            modifyParent?.UpdateModuleUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// Pass color arrangement still used info </summary>
        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            modifyParent?.UpdateColorArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// Pass module arrangement still used info  
        /// </summary>
        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            modifyParent?.UpdateModuleArrangementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// Pass pattern element still used info  
        /// </summary>
        public virtual void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            modifyParent?.UpdatePatternElementUsed(oldValue, newValue, source);
        }


        /// <summary>
        /// Part of the API - Documented in interface  
        /// Pass yarn element still used info  
        /// </summary>
        public virtual void UpdateYarnElementUsed(Yarn.YarnKey oldValue, Yarn.YarnKey newValue, IDataContract source)
        {
            modifyParent?.UpdateYarnElementUsed(oldValue, newValue, source);
        }

        /// <summary>
        /// Part of the API - Documented in interface 
        /// Pass table element still used info  
        /// </summary>
        public virtual void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            modifyParent?.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
        }

        #endregion

        #region Internal functions


        /// <summary>
        /// Internal use - Relocate table item to another reference 
        /// </summary>
        internal virtual void Relocate(TableRefBase tableRefBase)
        {
            // Only the reference changes; the parent's key mapping is not updated here.
            modifyParent = tableRefBase;
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// Update all items color per Key.
        /// When the Key has been changed.
        /// In the future this may be even done for overridden properties.
        /// </summary>
        protected virtual void InitItemColorPerKey()
        {
        }

        /// <summary>
        /// Add transaction item
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Bare items, such as clones made with a null parent, never create undo steps.
            if(!IsBare)
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion
    }
}
