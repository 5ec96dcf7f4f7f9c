/*
 * Keeps a shape collection's name, file path, fabric type, description, thumbnail and a list of
 * modification history items, and reads and writes them as XML. Every property setter follows one
 * sequence: skip an equal value, record the old and new value with the transaction manager when
 * one exists, mark the owning collection modified, then raise Changed with the property that
 * changed. Process replays those recorded pairs for undo or redo through the same setters.
 * Thumbnail changes only mark the collection modified. Load accepts a version 2 layout of child
 * elements and a version 3 layout of attributes plus child nodes, writes fields directly and
 * reports problems to the file report.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using System;
using System.Data;
using static Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryItem;
using static Phx.Components.Data.PatternData.FileReportWriter;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Each setter passes this instance to the transaction manager together with the old and new
    /// value; Process applies such a task's old value on undo and its new value otherwise.
    /// </summary>
    internal class ShapeCollectionMetaData : CustomMetaDataBase, IShapeCollectionMetaData, IDataContractRef
    {
        #region Constructor

        /// <summary>
        /// Creates and initializes a new instance of the <see cref="ShapeCollectionMetaData"/> class
        /// </summary>
        /// <param name="shapeCollection">The parent shape collection</param>
        public ShapeCollectionMetaData(ShapeCollection shapeCollection)
        {
            // The thumbnail is built for the same collection, and its Changed event is wired here
            // so that thumbnail edits mark the collection modified through OnThumbnailChanged.
            this.shapeCollection = shapeCollection;
            this.thumbnail = new Thumbnail(this.shapeCollection);
            this.thumbnail.Changed += this.OnThumbnailChanged;
        }

        #endregion

        #region Changed Event

        /// <summary>
        /// Gets fired when ever a property of the shape collection has changed
        /// </summary>
        public event EventHandler<EventArgs<ShapeCollectionMetaDataProperties>> Changed
        {
            // Subscriptions are kept in the WeakEvent instance rather than in a delegate field,
            // and FireChangedEvent raises them.
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        #endregion

        #region Fields

        /// <summary>
        /// The parent shape collection
        /// </summary>
        private readonly ShapeCollection shapeCollection;

        /// <summary>
        /// Contains the registered properties and associated observers.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        #endregion

        #region Properties

        /// <summary>
        /// Like the other backing fields below, this is written directly by Load, so loading
        /// records no transaction task, does not mark the collection modified and raises no Changed
        /// event.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public new string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                // The comparison is ordinal string equality, so a value that differs only in case
                // still counts as a change, while assigning an equal value records nothing, sets
                // no modified flag and raises no event.
                if (this.name != value)
                {
                    // The task is recorded before the field changes so that the captured old value
                    // is the one being replaced, and the event fires last so that listeners read
                    // the new value.
                    this.AddTransactionTask(this.name, value, ShapeCollectionMetaDataProperties.Name);

                    this.name = value;

                    this.shapeCollection.SetModified();

                    this.FireChangedEvent(ShapeCollectionMetaDataProperties.Name);
                }
            }
        }

        private string filePath = string.Empty;

        /// <summary>
        /// Gets or sets the file path
        /// </summary>
        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                if (this.filePath != value)
                {
                    this.AddTransactionTask(this.filePath, value, ShapeCollectionMetaDataProperties.FilePath);

                    this.filePath = value;

                    this.shapeCollection.SetModified();

                    this.FireChangedEvent(ShapeCollectionMetaDataProperties.FilePath);
                }
            }
        }

        private FabricType fabricType;

        /// <summary>
        /// Gets or sets the fabric type
        /// </summary>
        public FabricType FabricType
        {
            get
            {
                return this.fabricType;
            }

            set
            {
                if (this.fabricType != value)
                {
                    this.AddTransactionTask(this.fabricType, value, ShapeCollectionMetaDataProperties.FabricType);

                    this.fabricType = value;

                    this.shapeCollection.SetModified();

                    this.FireChangedEvent(ShapeCollectionMetaDataProperties.FabricType);
                }
            }
        }

        private string description = string.Empty;

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.description != value)
                {
                    this.AddTransactionTask(this.description, value, ShapeCollectionMetaDataProperties.Description);
                    this.description = value;
                    this.shapeCollection.SetModified();
                    this.FireChangedEvent(ShapeCollectionMetaDataProperties.Description);
                }
            }
        }

        /// <summary>
        /// Gets the thumbnail of this instance
        /// </summary>
        IThumbnail IShapeCollectionMetaData.Thumbnail => this.thumbnail;

        /// <summary>
        /// Gets the thumbnail of this instance
        /// </summary>
        public Thumbnail Thumbnail => this.thumbnail;

        /// <summary>
        /// This is created once in the constructor and never replaced; CopyTo copies into the
        /// target's existing thumbnail and Load fills this one in place.
        /// </summary>
        private readonly Thumbnail thumbnail;

        /// <summary>
        /// Gets the modification history of the pattern
        /// </summary>
        public IModificationHistoryItem[] ModificationHistory => this.modificationHistory.Cast<IModificationHistoryItem>().ToArray();

        /// <summary>
        /// The ModificationHistory property builds a new array on each read, so callers cannot add
        /// to or remove from this list through it.
        /// </summary>
        private readonly List<ModificationHistoryItem> modificationHistory = new List<ModificationHistoryItem>();
        #endregion


        #region Methods

        /// <summary>
        /// Add a new modification element
        /// </summary>
        /// <param name="item">The modificaton that shall be added</param>
        internal void AddModificationToHistory(ModificationHistoryItem item)
        {
            // Unlike the setters, adding history records no transaction task and does not mark the
            // collection modified; it only raises Changed with ModificationHistory.
            this.modificationHistory.Add(item);

            // At most 20 items are kept by dropping index 1, so the first item survives: adding a
            // 21st item to a full list removes the second-oldest and leaves 20, with the original
            // first item still at index 0.
            if (this.modificationHistory.Count > 20)
            {
                this.modificationHistory.RemoveAt(1);
            }

            this.FireChangedEvent(ShapeCollectionMetaDataProperties.ModificationHistory);
        }

        /// <summary>
        /// Copies the data from this instance to <paramref name="target"/>
        /// </summary>
        /// <param name="target">The target to copy to</param>
        void IShapeCollectionMetaData.CopyTo(IShapeCollectionMetaData target)
        {
            // The cast throws InvalidCastException for any other implementation of the interface;
            // a null target passes the cast and fails in CopyTo on target.Thumbnail.
            this.CopyTo((ShapeCollectionMetaData)target);
        }

        /// <summary>
        /// Copies the data from this instance to <paramref name="target"/>
        /// </summary>
        /// <param name="target">The target to copy to</param>
        internal void CopyTo(ShapeCollectionMetaData target)
        {
            // Values go through the target's public setters, so each field that differs records a
            // transaction task on the target, marks the target's collection modified and raises
            // the target's Changed event.
            this.thumbnail.CopyTo(target.Thumbnail, false);

            target.Name = this.name;
            target.FilePath = this.filePath;
            target.Description = string.Empty;
            target.FabricType = this.fabricType;
            target.Description = this.description;
        }

        /// <summary>
        /// Handles the changed Event of the thumbnail
        /// </summary>
        /// <param name="sender">
        /// The sender of the event
        /// </param>
        /// <param name="e">
        /// The event arguments of the event
        /// </param>
        private void OnThumbnailChanged(object sender, EventArgs<ThumbnailProperties> e)
        {
            // Only the modified flag is set; thumbnail edits raise no Changed event of this class.
            this.shapeCollection.SetModified();
        }

        #endregion

        #region FireChangedEvent

        private void FireChangedEvent(ShapeCollectionMetaDataProperties property)
        {
            // A new event-args object is built for every notification and carries only which
            // property changed.
            this.changedEvent.FireEvent(this, new EventArgs<ShapeCollectionMetaDataProperties>(property));
        }

        #endregion

        #region IDataContract implementation

        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A task whose Property is not one of this class's enum values is ignored, so a task
            // meant for another contract does nothing here.
            if (!(dataTaskRef.Property is ShapeCollectionMetaDataProperties modifyingEnum))
            {
                return;
            }

            // Each case applies OldValue on undo and NewValue otherwise through the public setter,
            // so a replay also marks the collection modified and raises Changed.
            // ModificationHistory and any other unlisted value reach default and throw, since no
            // setter records them.
            switch (modifyingEnum)
            {
                case ShapeCollectionMetaDataProperties.Name:
                    // The cast relies on AddTransactionTask having been called with T as string
                    // for this property; a task built with another type throws
                    // InvalidCastException.
                    var nameTaskRef = (IDataTaskRef<string>)dataTaskRef;
                    this.Name = processType == ProcessType.Undo ? nameTaskRef.OldValue : nameTaskRef.NewValue;
                    return;

                case ShapeCollectionMetaDataProperties.FilePath:
                    var filePathTaskRef = (IDataTaskRef<string>)dataTaskRef;
                    this.FilePath = processType == ProcessType.Undo ? filePathTaskRef.OldValue : filePathTaskRef.NewValue;
                    return;

                case ShapeCollectionMetaDataProperties.Description:
                    var descriptionTaskRef = (IDataTaskRef<string>)dataTaskRef;
                    this.Description = processType == ProcessType.Undo ? descriptionTaskRef.OldValue : descriptionTaskRef.NewValue;
                    return;

                case ShapeCollectionMetaDataProperties.FabricType:
                    var fabricTypeTaskRef = (IDataTaskRef<FabricType>)dataTaskRef;
                    this.FabricType = processType == ProcessType.Undo ? fabricTypeTaskRef.OldValue : fabricTypeTaskRef.NewValue;
                    return;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Adds the data task element if the transaction manager is currently open
        /// </summary>
        /// <typeparam name="T">Type of the task element</typeparam>
        /// <param name="oldValue">Old value of the data task</param>
        /// <param name="newValue">New value of the data task</param>
        /// <param name="property">The property to change</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // When no transaction manager instance exists the call is skipped and the edit is not
            // recorded.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Save itself into a xml element as child of the passed target node
        /// </summary>
        /// <param name="schema">
        /// The storage schema that is to be used for the storage
        /// </param>
        /// <param name="targetNode">
        /// Target node in which the new olb element will be written to
        /// </param>
        /// <returns>
        /// Returns the new olb node
        /// </returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema decides the layout: -1 writes nothing and returns null, 3 writes the
            // layout below, and any other version throws VersionNotFoundException.
            var version = schema[StorageDataIdentifier.dataset002];

            if (version == -1)
            {
                return null;
            }
            else if (version == 3)
            {
                // Attributes are set on targetNode itself rather than on a new child, and that
                // same node is returned.
                targetNode.SetAttributeValue("v", version);
                // The name is written even when empty, while description and file path below are
                // left out when null or empty. On load, a missing attribute leaves its field at
                // its current value.
                targetNode.SetAttributeValue("t0", this.name);

                if (true /* this.fabricType != FabricType.Undefined: other version, FabricType holds no Undefined */)
                {
                    targetNode.SetAttributeValue("t1", this.fabricType);
                }

                if (!string.IsNullOrEmpty(this.description))
                {
                    targetNode.SetAttributeValue("t2", this.description);
                }

                if (!string.IsNullOrEmpty(this.filePath))
                {
                    targetNode.SetAttributeValue("t3", this.filePath);
                }

                // The thumbnail writes into its own n0 child, which Load hands back to
                // Thumbnail.Load.
                targetNode.Add(this.thumbnail.Save(schema, new YElement("n0")));

                if (false /* this.shapeCollection.PatternProject.ProjectKind == PatternProjectKind.Logical: other version, no such kind here */
                    || false /* this.shapeCollection.PatternProject.ProjectKind == PatternProjectKind.Template: other version, no such kind here */)
                {
                    foreach (var item in this.modificationHistory)
                    {
                        targetNode.Add(item.Save(schema, new YElement("n1")));
                    }
                }
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode;
        }

        /// <summary>
        /// Load the olb data from a xml node
        /// </summary>
        /// <param name="node">
        /// The node from which the olb will be loaded
        /// </param>
        /// <returns>
        /// True if loaded successfully, false otherwise
        /// </returns>
        public bool Load(YElement node)
        {
            // Load sets fields directly instead of using the setters, and it appends to the
            // history without clearing or capping it. Loading into an instance that already holds
            // items adds to them, and a loaded history can exceed 20 items.
            var version = node.VersionAttribute();

            switch (version)
            {
                // A node without a readable version is reported as the wrong node and the load
                // fails.
                case -1:
                    AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                    return false;

                case 2:
                    // backward compatibility

                    for (var element = node.ElementIteratorXmlKindFirst(out var childNode); element != XmlKind.None; element = node.ElementIteratorXmlKindNext(childNode))
                    {
                        // Version 2 stores each value as a child element. Every handled case
                        // continues the loop, so the warning after the switch is reached only for
                        // unrecognised elements.
                        switch (element)
                        {
                            case XmlKind.sstring_NAME_8:
                                // The element text is taken as is, without the extension stripping
                                // that version 3 applies.
                                this.name = childNode.Value;
                                continue;

                            case XmlKind.sstring_FABRIC_TYPE_8:
                                // Enum.TryParse sets the field to the default FabricType when
                                // parsing fails, so a bad value both logs an error and resets the
                                // field.
                                if (!Enum.TryParse(childNode.Value, out this.fabricType))
                                {
                                    AddError(node.Name.LocalName, childNode.Name.LocalName, ErrorType.InvalidValue);
                                }

                                continue;

                            case XmlKind.sstring_OLB_HISTORY_8:
                                // The sstring_OLB_HISTORY_8 element fills the description field.
                                this.description = childNode.Value;
                                continue;

                            case XmlKind.targetnode_MODIFICATION_HISTORY:

                                // Without a pattern project the history element is skipped
                                // silently, and continue also bypasses the ignored-value warning.
                                if (this.shapeCollection.PatternProject == null)
                                {
                                    continue;
                                }

                                // These defaults remain for any attribute that is missing: empty
                                // author and guid, the current local time and Created.
                                var author = string.Empty;
                                var editDateTime = DateTime.Now;
                                var editClassification = ModificationHistoryClassification.Created;
                                var guid = string.Empty;
                                for (var item = childNode.AttribIteratorXmlKindFirst(); item != XmlKind.None; item = childNode.AttribIteratorXmlKindNext())
                                {
                                    string value;
                                    switch (item)
                                    {
                                        case XmlKind.t0:
                                            if (!childNode.AttribIteratorValue(out author))
                                            {
                                                AddError(node.Name.LocalName, item, ErrorType.InvalidValue);
                                            }

                                            break;
                                        case XmlKind.t1:
                                            // The value is read as ticks for new DateTime, and
                                            // ticks outside DateTime's range make the constructor
                                            // throw. A value that cannot be read keeps the current
                                            // time and, unlike the other attributes, logs no
                                            // error.
                                            if (childNode.AttribIteratorValue(out long temp))
                                            {
                                                editDateTime = new DateTime(temp);
                                            }

                                            break;
                                        case XmlKind.t2:
                                            // If the string cannot be read, TryParse is skipped
                                            // and Created stays; if parsing fails, TryParse itself
                                            // sets the default enum value.
                                            if (!childNode.AttribIteratorValue(out value)
                                                || !Enum.TryParse(value, out editClassification))
                                            {
                                                AddError(node.Name.LocalName, childNode.Name.LocalName, ErrorType.InvalidValue);
                                            }

                                            break;
                                        case XmlKind.t3:
                                            if (!childNode.AttribIteratorValue(out guid))
                                            {
                                                AddError(node.Name.LocalName, item, ErrorType.InvalidValue);
                                            }
                                            break;
                                    }
                                }

                                // The item is added even when attributes reported errors, using
                                // whatever values were read or defaulted.
                                this.modificationHistory.Add(new ModificationHistoryItem(author, editDateTime, guid, editClassification));
                                continue;
                        }

                        AddWarning(node.Name.LocalName, childNode.Name.LocalName, WarningType.ValueIgnored);
                    }

                    break;

                case 3:

                    // Version 3 keeps scalar values in attributes and the thumbnail and history in
                    // child elements; the attributes are read first.
                    for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            // The version attribute is skipped here so that it raises no
                            // ignored-value warning.
                            case XmlKind.v:
                                continue;
                            case XmlKind.t0:
                                // When the read fails, the error is logged and the extension
                                // stripping below is skipped.
                                if (!node.AttribIteratorValue(out this.name))
                                {
                                    AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                    continue;
                                }

                                // Known extensions are removed wherever they occur, not only at
                                // the end. .slsfkw must be checked before .slsf, because removing
                                // .slsf first would turn "Front.slsfkw" into "Frontkw" instead of
                                // "Front".
                                if (this.name.Contains(".sgsf"))
                                {
                                    this.name = this.name.Replace(".sgsf", string.Empty);
                                }

                                if (this.name.Contains(".slsfkw"))
                                {
                                    this.name = this.name.Replace(".slsfkw", string.Empty);
                                }

                                if (this.name.Contains(".slsf"))
                                {
                                    this.name = this.name.Replace(".slsf", string.Empty);
                                }

                                if (this.name.Contains(".srf"))
                                {
                                    this.name = this.name.Replace(".srf", string.Empty);
                                }

                                break;

                            case XmlKind.t1:
                                // fabricType is left unchanged when the attribute string cannot be
                                // read, but it is reset to the default value when the string does
                                // not parse.
                                if (!node.AttribIteratorValue(out string lfabricType) || !Enum.TryParse(lfabricType, out this.fabricType))
                                {
                                    AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t2:
                                if (!node.AttribIteratorValue(out this.description))
                                {
                                    AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t3:
                                if (!node.AttribIteratorValue(out this.filePath))
                                {
                                    AddError(node.Name.LocalName, attribute, ErrorType.InvalidValue);
                                }

                                break;

                            default:
                                // Unknown attributes are not stored and are reported as warnings.
                                AddWarning(node.Name.LocalName, attribute, WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Element kinds other than n0 and n1 are passed over here without a warning,
                    // unlike in version 2.
                    for (var element = node.ElementIteratorXmlKindFirst(out var childNode); element != XmlKind.None; element = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (element)
                        {
                            case XmlKind.n0:
                                // A thumbnail that fails to load fails the whole load, with the
                                // attributes and any earlier history already applied.
                                if (!this.thumbnail.Load(childNode))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.n1:
                                // A history node that CreateFromXml cannot build, returning null,
                                // also ends the load with false; items added before it stay in the
                                // list.
                                var newModificationHistory = ModificationHistoryItem.CreateFromXml(childNode);
                                if (newModificationHistory == null)
                                {
                                    return false;
                                }

                                this.modificationHistory.Add(newModificationHistory);
                                break;
                        }
                    }

                    break;
                default:
                    // An unsupported version is reported, yet the method falls through to return
                    // true with no field changed.
                    AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported);
                    break;
            }

            return true;
        }

        #endregion
    }
}
