/*
 * Keeps one entry of a colour-combination table: a description, a rating and a set of yarn-colour
 * items keyed by YarnColorKey, on top of the key and flags handled by TableItemRefBase. Each
 * public setter and collection edit follows one order: compare, record an undo task through
 * AddTransactionTask, change the field or dictionary, mark the owning table modified, then raise
 * TableItemChanged or ColorCombinationsCollectionChanged. Process replays those recorded tasks for
 * undo and redo by going back through the same setters and collection methods. Save and Load turn
 * the entry into a YElement and back, and hand the base-class data to TableItemRefBase as a nested
 * child element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Part of the API - The API for plugins
    /// character item data in a table 
    /// Is an ITableItemRefColorCombination
    /// </summary>
    [Serializable]
    internal class TableItemRefColorCombination : TableItemRefBase, ITableItemRefColorCombination
    {
        #region Constructors

        /// <summary>
        /// The parent is passed unchanged to the base class; passing null makes the item bare, and
        /// a bare item records no transaction tasks and marks no table as modified.
        /// </summary>
        public TableItemRefColorCombination(TableRefColorCombination modifyParent) : base(modifyParent)
        {
        }


        /// <summary>
        /// Documented in interface - Clone this instance  
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone gets a null parent, so it is bare: copying into it records no undo tasks
            // and marks no table as modified, and its events have no subscribers yet.
            TableItemRefColorCombination result = new TableItemRefColorCombination(null);
            // withKey is true, so the clone also takes the key; description, rating and every
            // colour item follow through CopyTo.
            CopyTo(result, true);

            return result;
        }


        /// <summary>
        /// Clone this instance 
        /// </summary>
        public new ITableItemRefColorCombination PhxClone()
        {
            // This hides the base PhxClone to return the narrower interface; the cast holds
            // because PhxCloneIntern always builds a TableItemRefColorCombination.
            return (ITableItemRefColorCombination)PhxCloneIntern();
        }

        #endregion

        #region Public functions and events

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefColorCombinationProperties>> TableItemChanged
        {
            // Subscriptions are held by tableItemChangedEvent, the field that
            // FireTableItemChangedEvent raises.
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// Raised when the color combination items have changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefColorCombinationsChangeKind, Key16>> ColorCombinationsCollectionChanged
        {
            // Subscriptions are held by colorCombinationsCollectionChangedEvent, which is raised
            // by Add, both Remove overloads and the indexer setter.
            add => colorCombinationsCollectionChangedEvent.Add(value);
            remove => colorCombinationsCollectionChangedEvent.Remove(value);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public override TableKind Kind => TableKind.ColorCombination;

        /// <summary>
        /// Part of the API - Documented in interface  (ITableItemRefColorCombination)
        /// </summary>
        ITableRefColorCombination ITableItemRefColorCombination.Table => (TableRefColorCombination) modifyParent;


        /// <summary>
        /// Internal use - Reference to TableRefColorCombination modified by this reference 
        /// </summary>
        internal new TableRefColorCombination Table => (TableRefColorCombination) modifyParent;

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                // Assigning the same string is a no-op, so replaying an undo that restores the
                // current value raises no event.
                if(description != value)
                {
                    // The old value is recorded before the field is overwritten; undo in Process
                    // reads OldValue from this task.
                    this.AddTransactionTask(description, value, TableItemRefColorCombinationProperties.Description);

                    description = value;

                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorCombinationProperties.Description);
                }
            }
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public ushort Rating
        {
            get => rating;
            set
            {
                if(rating != value)
                {
                    // The task stores the previous rating, so undo after changing 3 to 5 sets
                    // Rating back to 3.
                    this.AddTransactionTask(rating, value, TableItemRefColorCombinationProperties.Rating);

                    rating = value;

                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefColorCombinationProperties.Rating);
                }
            }
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        /// <param name="newItem"></param>
        /// <returns>True when the Key was new, false when the Key already exists.</returns>
        public bool Add(YarnColorCombinationItem newItem)
        {
            // Entries are unique by YarnColorKey; a second item with the same yarn colour key
            // leaves the dictionary unchanged and returns false without recording a task or
            // raising an event.
            if(!items.ContainsKey(newItem.YarnColorKey))
            {
                // A default item stands for the missing old value; Process undoes an Added task
                // using only NewValue.
                this.AddTransactionTask(new YarnColorCombinationItem(), newItem, TableItemRefColorCombinationsChangeKind.Added);

                items.Add(newItem.YarnColorKey, newItem);
                modifyParent?.SetModified();

                // The event reports the item's ColorSchemaKey, not the YarnColorKey used as the
                // dictionary key.
                FireColorCombinationsCollectionChangedEvent(TableItemRefColorCombinationsChangeKind.Added, newItem.ColorSchemaKey);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public void Remove(YarnColorCombinationItem item)
        {
            // Only the YarnColorKey of the argument is used for the lookup; the stored item is the
            // one recorded and reported, so the argument's other fields do not matter.
            if(items.TryGetValue(item.YarnColorKey, out var value))
            {
                // A default item stands for the new value; Process undoes a Removed task by adding
                // OldValue back.
                this.AddTransactionTask(value, new YarnColorCombinationItem(), TableItemRefColorCombinationsChangeKind.Removed);

                items.Remove(value.YarnColorKey);

                modifyParent?.SetModified();
                FireColorCombinationsCollectionChangedEvent(TableItemRefColorCombinationsChangeKind.Removed, value.ColorSchemaKey);
            }
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public void Remove(Key16 yarnColorKey)
        {
            // Same steps as Remove(item), but looked up directly by yarn colour key; an unknown
            // key does nothing.
            if(items.TryGetValue(yarnColorKey, out var move))
            {
                this.AddTransactionTask(move, new YarnColorCombinationItem(), TableItemRefColorCombinationsChangeKind.Removed);

                items.Remove(move.YarnColorKey);

                modifyParent?.SetModified();
                FireColorCombinationsCollectionChangedEvent(TableItemRefColorCombinationsChangeKind.Removed, move.ColorSchemaKey);
            }
        }

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public YarnColorCombinationItem this[Key16 yarnColorKey]
        {
            // A missing key gives a default YarnColorCombinationItem instead of throwing, so
            // callers cannot tell a missing entry from a stored default one by this getter alone.
            get => items.TryGetValue(yarnColorKey, out var move) ? move : new YarnColorCombinationItem();

            set
            {
                // An existing entry is replaced and recorded as Changed with both the old and the
                // new item; the event carries the old item's ColorSchemaKey.
                if(items.TryGetValue(yarnColorKey, out var move))
                {
                    this.AddTransactionTask(move, value, TableItemRefColorCombinationsChangeKind.Changed);

                    items[yarnColorKey] = value;

                    FireColorCombinationsCollectionChangedEvent(TableItemRefColorCombinationsChangeKind.Changed, move.ColorSchemaKey);
                }
                else
                {
                    // An unknown key goes through Add, which stores the value under
                    // value.YarnColorKey rather than under the indexer argument, and records an
                    // Added task instead of a Changed one.
                    Add(value);
                }

                // The table is marked modified on both paths, including when Add returned false
                // because the key already existed.
                modifyParent?.SetModified();
            }
        }


        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        public IReadOnlyList<YarnColorCombinationItem> Items => items.Values.ToList();

        #endregion

        #region Protected functions and events

        /// <summary>
        /// Part of the API - Documented in interface  
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Base-class property values are mapped to this class's enum by name through
            // Enum.Parse, so TableItemRefBaseProperties.Key becomes
            // TableItemRefColorCombinationProperties.Key; every base member name must also exist
            // in this enum or Enum.Parse throws ArgumentException.
            FireTableItemChangedEvent((TableItemRefColorCombinationProperties) Enum.Parse(typeof(TableItemRefColorCombinationProperties), property.ToString()));
        }

        /// <summary>Raises the table item changed event.</summary>
        private void FireTableItemChangedEvent(TableItemRefColorCombinationProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefColorCombinationProperties>(property));
        }

        /// <summary>Raises the collection changed event.</summary>
        private void FireColorCombinationsCollectionChangedEvent(TableItemRefColorCombinationsChangeKind property, Key16 colorSchemaKey)
        {
            colorCombinationsCollectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefColorCombinationsChangeKind, Key16>(property, colorSchemaKey));
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Hide this by using casting to class <code>
        /// TableItemRefColorCombination ColorCombination = (TableItemRefColorCombination) item;
        /// </code>
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException for any other item type; CanCopyTo lets callers
            // check the Kind first.
            CopyTo((TableItemRefColorCombination) item, withKey);
        }

        /// <summary>
        /// Copies this entry to an other
        /// </summary>
        public void CopyTo(TableItemRefColorCombination target, bool withKey = false)
        {
            // The base class copies the key only when withKey is true; all other fields are always
            // copied.
            base.CopyTo(target, withKey);

            // The target's setters are used, so a target that belongs to a table records undo
            // tasks and raises change events for each copied value.
            target.Description = description;
            target.Rating = rating;

            // The keys are copied into a list first because Remove changes the dictionary, and
            // enumerating Keys while removing would throw InvalidOperationException; clearing
            // first makes the target hold exactly the source's items.
            foreach(Key16 yarnColorKey in target.items.Keys.ToList())
            {
                target.Remove(yarnColorKey);
            }

            foreach(KeyValuePair<Key16, YarnColorCombinationItem> item in items)
            {
                // Add cannot meet a duplicate here, since the target was emptied and the source
                // dictionary has unique keys.
                target.Add(item.Value);
            }
        }

        #endregion

        #region Instance fields

        /// <summary>
        /// Raised with TableItemRefColorCombinationProperties values, including the base properties
        /// mapped by name.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefColorCombination.TableItemChanged");
        private readonly WeakEvent colorCombinationsCollectionChangedEvent = new WeakEvent("TableItemRefColorCombination.CollectionChangeEvent");

        /// <summary>
        /// The dictionary key is always the item's own YarnColorKey, except for entries replaced
        /// through the indexer setter, which keeps the indexer argument as key.
        /// </summary>
        private readonly Dictionary<Key16, YarnColorCombinationItem> items = new Dictionary<Key16, YarnColorCombinationItem>();
        private string description = string.Empty;
        private ushort rating;

        #endregion

        #region Public functions

        /// <summary>
        /// The base call acts only on TableItemRefBaseProperties tasks, and this switch handles
        /// only this class's two enums, so each task is applied once and tasks of other enum types
        /// are ignored.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            switch(dataTaskRef.Property)
            {
                case TableItemRefColorCombinationProperties p:
                    switch(p)
                    {
                        case TableItemRefColorCombinationProperties.Description:
                            // Undo applies OldValue and redo applies NewValue, both through the
                            // public setter, so the change raises its event and marks the table
                            // modified again.
                            Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
                            break;
                        case TableItemRefColorCombinationProperties.Rating:
                            Rating = processType == ProcessType.Undo ? ((IDataTaskRef<ushort>) dataTaskRef).OldValue : ((IDataTaskRef<ushort>) dataTaskRef).NewValue;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case TableItemRefColorCombinationsChangeKind kind:
                    switch(kind)
                    {
                        case TableItemRefColorCombinationsChangeKind.Added:
                            // Added tasks whose item has an empty ColorSchemaKey are skipped in
                            // both directions.
                            if(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).NewValue.ColorSchemaKey.Key != Key16.Empty.Key)
                            {
                                if(processType == ProcessType.Undo)
                                {
                                    // Undoing an Added task removes the entry with the recorded
                                    // item's YarnColorKey; redo adds that item again.
                                    Remove(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).NewValue);
                                }
                                else
                                {
                                    Add(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).NewValue);
                                }
                            }
                            break;
                        case TableItemRefColorCombinationsChangeKind.Removed:
                            // Removed tasks mirror Added ones: the check and both directions use
                            // OldValue, because NewValue is only a default item.
                            if(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).OldValue.ColorSchemaKey.Key != Key16.Empty.Key)
                            {
                                if(processType == ProcessType.Undo)
                                {
                                    Add(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).OldValue);
                                }
                                else
                                {
                                    Remove(((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).OldValue);
                                }
                            }
                            break;
                        case TableItemRefColorCombinationsChangeKind.Changed:
                            if(processType == ProcessType.Undo)
                            {
                                // Undo of a Changed task writes the old item back under its own
                                // YarnColorKey through the indexer, which records a new Changed
                                // task of its own.
                                this[((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).OldValue.YarnColorKey] = ((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).OldValue;
                            }
                            else
                            {
                                this[((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).NewValue.YarnColorKey] = ((IDataTaskRef<YarnColorCombinationItem>) dataTaskRef).NewValue;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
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
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The format version comes from the storage schema, not from this object; a Missing
            // version writes nothing and the method returns null.
            switch(schema[StorageDataIdentifier.dataset306]) // ReSharper disable once ConvertSwitchStatementToSwitchExpression
            {
                case (int) DataVersionState.Missing:
                    break;
                case 1:
                    {
                        // Default values are left out: a rating of 0 or an empty description
                        // writes no attribute, and Load then keeps the field's default.
                        if (rating != 0)
                        {
                            targetNode.SetAttributeValue("t0", (int) rating);
                        }

                        if (!string.IsNullOrEmpty(description))
                        {
                            targetNode.SetAttributeValue("t1", description);
                        }


                        // Each colour item becomes its own child element holding the yarn colour
                        // key, the main-colour flag and the colour schema key.
                        foreach (var item in items.Values)
                        {
                            YarnColorCombinationItem itemColorCombination = item;
                            YElement tableDataOptionsColorCombination = new YElement("n0");
                            tableDataOptionsColorCombination.SetAttributeValue("c0", (int) itemColorCombination.YarnColorKey.Key);
                            tableDataOptionsColorCombination.SetAttributeValue("c1", itemColorCombination.IsMainColor);
                            tableDataOptionsColorCombination.SetAttributeValue("c2", (int) itemColorCombination.ColorSchemaKey.Key);
                            targetNode.Add(tableDataOptionsColorCombination);
                        }

                        // The version and the base-class data are written only when this entry
                        // wrote something of its own, so an entry with rating 0, no description
                        // and no items writes no key either.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", 1);

                            // The base class writes its data into a new child element, which is
                            // appended under this node.
                            targetNode.Add(base.Save(schema, new YElement("pb")));
                        }

                        break;
                    }
                default:
                    // Any version other than Missing or 1 stops saving with
                    // VersionNotFoundException naming the type and the version number.
                    throw new VersionNotFoundException(GetType().FullName + ": " + (int) schema[StorageDataIdentifier.dataset306]);
            }

            // Once the version attribute is set the node always has attributes, so null is
            // returned only when nothing was written.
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
        public override bool Load(YElement node)
        {
            switch(node.VersionAttribute())
            {
                // A node without a version attribute is reported as the wrong node and loading
                // fails.
                case (int) DataVersionState.Missing: // ReSharper disable once ConvertSwitchStatementToSwitchExpression
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    {
                        for (XmlKind name = node.AttribIteratorXmlKindFirst(); name != XmlKind.notFound; name = node.AttribIteratorXmlKindNext())
                        {
                            switch (name)
                            {
                                case XmlKind.versionD2:
                                    break;

                                case XmlKind.amountRatingD2: //  amountRating="3"
                                    // Values are read straight into the fields, bypassing the
                                    // setters, so loading records no undo tasks, raises no events
                                    // and does not mark the table modified.
                                    if (node.AttribIteratorValue(out rating))
                                    {
                                    }
                                    else
                                    {
                                        // An unreadable value is reported and loading goes on with
                                        // the field left as it was.
                                        FileReportWriter.AddError(node.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    break;

                                case XmlKind.descriptionD2: //  description="3"
                                    if (node.AttribIteratorValue(out description))
                                    {
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                                    }
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, name, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        XmlKind xmlKind;
                        YElement newNode;
                        // After the attributes, the child elements are read: colour items and the
                        // nested base-class data, each by its XmlKind.
                        xmlKind = node.ElementIteratorXmlKindFirst(out newNode);
                        for (; xmlKind != XmlKind.notFound; xmlKind = node.ElementIteratorXmlKindNext(newNode))
                        {
                            switch(xmlKind)
                            {
                                case XmlKind.itemValuesN0:
                                    // Attributes missing from the element keep the new item's
                                    // default values.
                                    YarnColorCombinationItem newItem = new YarnColorCombinationItem();

                                    for(XmlKind name = newNode.AttribIteratorXmlKindFirst(); name != XmlKind.notFound; name = newNode.AttribIteratorXmlKindNext())
                                    {
                                        switch (name)
                                        {
                                            case XmlKind.colorValue: //  c="3"
                                                if (newNode.AttribIteratorValue(out newItem.YarnColorKey))
                                                {
                                                }
                                                else
                                                {
                                                    FileReportWriter.AddError(newNode.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                                }
                                                break;
                                            case XmlKind.isMainColorValue: //  p="3"
                                                if (newNode.AttribIteratorValue(out newItem.IsMainColor))
                                                {
                                                }
                                                else
                                                {
                                                    FileReportWriter.AddError(newNode.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                                }
                                                break;
                                            case XmlKind.colorSchemaKeyValue: //  v="3"
                                                if (newNode.AttribIteratorValue(out newItem.ColorSchemaKey))
                                                {
                                                }
                                                else
                                                {
                                                    FileReportWriter.AddError(newNode.Name.LocalName, name, FileReport.ErrorType.InvalidValue, false);
                                                }
                                                break;
                                            default:
                                                FileReportWriter.AddWarning(newNode.Name.LocalName, name, FileReport.WarningType.ValueIgnored);
                                                break;
                                        }
                                    }

                                    // Items go straight into the dictionary without Add, so no
                                    // task or event is produced; a second child with the same
                                    // YarnColorKey makes Dictionary.Add throw ArgumentException,
                                    // and existing entries are not cleared first.
                                    items.Add(newItem.YarnColorKey, newItem);
                                    break;
                                case XmlKind.parameters:

                                    // The base class loads the key and flags from this child; if
                                    // it fails, this load fails as well.
                                    if(!base.Load(newNode))
                                        return false;
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, newNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        break;
                    }
                default:
                    // An unsupported version is reported, but the method still returns true with
                    // the entry left unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        #endregion
    }
}
