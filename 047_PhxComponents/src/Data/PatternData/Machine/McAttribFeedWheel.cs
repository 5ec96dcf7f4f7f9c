/*
 * Tracks which feed wheel types a machine supports and which of them the user has chosen, each
 * with a side. The supported list is built once from the machine database strings, while the
 * choices live in a dictionary keyed by type, so each type appears at most once. SetFeedWheel,
 * RemoveFeedWheelType and ReloadFeedWheelTypes record undo tasks and raise DataChanged. Process
 * replays most tasks by editing the dictionary and the hasClientData field directly, without new
 * tasks or events; a Reload redo instead runs ReloadFeedWheelTypes again. Save writes one child
 * element per chosen type, and Load rebuilds the dictionary from those children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

#nullable enable
namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribFeedWheel : IMcAttribFeedWheel
    {
        #region Events
        public event EventHandler<EventArgs<FeedWheelProperties>> DataChanged
        {
            add => dataChangedEvent.Add(value);
            remove => dataChangedEvent.Remove(value);
        }
        /// <summary>
        /// Owner; SetFeedWheel and RemoveFeedWheelType go through its own parent to mark the
        /// pattern collection modified, and a null anywhere on that chain skips the marking.
        /// </summary>
        private readonly McAttrib? parent;
        #endregion

        #region Data
        /// <summary>
        /// The supported types, filled by the JSON constructor and CopyTo.
        /// </summary>
        private readonly DalranixMcData dalranixData = new DalranixMcData();
        /// <summary>
        /// The user's chosen types and sides; every public editing method and Process change it.
        /// </summary>
        private readonly ClientMcData clientData = new ClientMcData();
        /// <summary>
        /// True while choices exist; Save writes nothing while it is false.
        /// </summary>
        private bool hasClientData = false;
        #endregion

        #region Events
        private readonly WeakEvent dataChangedEvent = new WeakEvent();
        #endregion

        #region Constructors
        public McAttribFeedWheel(McAttrib mcAttrib)
        {
            parent = mcAttrib;
        }

        public McAttribFeedWheel(JsonMcDbReader jsonMcDb, McAttrib parent)
        {
            this.parent = parent;
            var data = jsonMcDb.Stollmachine.FeedWheel;
            // One flag per known database string; unknown strings fall to the default branch and
            // are dropped.
            bool hasEFSMemmingerSerial = false, hasEFSMemminger = false, hasATCMemminger = false, hasBTSRCAN = false, hasLGLCAN = false;
            foreach (var item in data.FeedWheels)
            {
                switch (item)
                {
                    case "SER_Memminger":
                        hasEFSMemmingerSerial = true;
                        break;
                    case "CAN_Memminger":
                        hasEFSMemminger = true;
                        break;
                    case "CAN_MemmingerATC":
                        hasATCMemminger = true;
                        break;
                    case "CAN_BTSR":
                        hasBTSRCAN = true;
                        break;
                    case "CAN_LGL":
                        hasLGLCAN = true;
                        break;
                    default:
                        break;
                }
            }

            // Types are appended in this fixed order, not the database order, and a repeated
            // string still adds its type once. Example: the strings CAN_LGL, SER_Memminger,
            // CAN_LGL give Memminger_EFS_Serial then LGL_CAN.
            if (hasEFSMemmingerSerial)
                dalranixData._supportedTypes.Add(FeedWheelType.Memminger_EFS_Serial);

            if (hasEFSMemminger)
                dalranixData._supportedTypes.Add(FeedWheelType.Memminger_EFS_CAN);

            if (hasATCMemminger)
                dalranixData._supportedTypes.Add(FeedWheelType.Memminger_ATC_CAN);

            if (hasBTSRCAN)
                dalranixData._supportedTypes.Add(FeedWheelType.BTSR_CAN);

            if (hasLGLCAN)
                dalranixData._supportedTypes.Add(FeedWheelType.LGL_CAN);
        }
        #endregion

        #region Readonly Properties
        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value)
                    return;
                this.AddTransactionTask(hasClientData, value, FeedWheelProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<FeedWheelProperties>(FeedWheelProperties.HasClientData));
                hasClientData = value;
            }
        }
        #endregion

        #region FeedWheel Types
        /// <summary>
        /// Clears the choices without recording them, so undo can restore only the HasClientData
        /// flag, not the cleared entries.
        /// </summary>
        public void InitFeedWheelTypes()
        {
            clientData._usedTypes.Clear();
            HasClientData = false;
        }

        public IReadOnlyList<FeedWheelType> PossibleFeedWheelTypes()
        {
            // UsedTypes builds a new list on each call, so callers get a snapshot that later
            // changes do not alter.
            return clientData.UsedTypes;
        }

        public IReadOnlyList<FeedWheelType> ValidFeedWheelTypes()
        {
            return dalranixData.SupportedTypes;
        }

        public bool HasFeedWheelType(FeedWheelType type)
        {
            return clientData._usedTypes.ContainsKey(type);
        }

        /// <summary>
        /// Handles three cases: None and an unchanged side return at once, a new type is added with
        /// a Type task whose old value is null, and a known type with a different side gets a Side
        /// task holding both tuples. Example: on an empty dictionary, setting a type with side A
        /// adds it; setting it again with side B records old (type, A) and new (type, B).
        /// </summary>
        public void SetFeedWheel(FeedWheelType type, FeedWheelSide side)
        {
            if (type == FeedWheelType.None)
                return;
            else if (clientData._usedTypes.ContainsKey(type) && clientData._usedTypes[type] == side)
                return;
            else if (!clientData._usedTypes.ContainsKey(type))
            {
                // Unlike HasClientData, the dictionary changes before the event, so handlers
                // already see the new entry.
                clientData._usedTypes.Add(type, side);
                Tuple<FeedWheelType, FeedWheelSide> newItem = new Tuple<FeedWheelType, FeedWheelSide>(type, side);
                // Process undoes this task by removing the key taken from NewValue, since OldValue
                // is null.
                this.AddTransactionTask(null, newItem, FeedWheelProperties.Type);
                dataChangedEvent.FireEvent(this, new EventArgs<FeedWheelProperties>(FeedWheelProperties.Type));
            }
            else
            {
                Tuple<FeedWheelType, FeedWheelSide> oldItem = new Tuple<FeedWheelType, FeedWheelSide>(type, clientData._usedTypes[type]);
                clientData._usedTypes[type] = side;
                Tuple<FeedWheelType, FeedWheelSide> newItem = new Tuple<FeedWheelType, FeedWheelSide>(type, side);
                this.AddTransactionTask(oldItem, newItem, FeedWheelProperties.Side);
                dataChangedEvent.FireEvent(this, new EventArgs<FeedWheelProperties>(FeedWheelProperties.Side));
            }
            // Recorded after the Type or Side task, so undo, replaying newest first, restores the
            // flag before the entry.
            HasClientData = true;
            parent?.parent?.PatternCollection?.SetModified();
        }

        public FeedWheelSide GetSide(FeedWheelType type)
        {
            if (clientData._usedTypes.ContainsKey(type))
                return clientData._usedTypes[type];
            else
                return FeedWheelSide.None;
        }

        public void RemoveFeedWheelType(FeedWheelType type)
        {
            // None and types that are not chosen are ignored, so nothing is recorded for them.
            if (type != FeedWheelType.None && clientData._usedTypes.ContainsKey(type))
            {
                Tuple<FeedWheelType, FeedWheelSide> oldItem = new Tuple<FeedWheelType, FeedWheelSide>(type, clientData._usedTypes[type]);
                this.AddTransactionTask(oldItem, null, FeedWheelProperties.Remove);
                clientData._usedTypes.Remove(type);
                parent?.parent?.PatternCollection?.SetModified();
                dataChangedEvent.FireEvent(this, new EventArgs<FeedWheelProperties>(FeedWheelProperties.Remove));
                // Removing the last type clears the flag, after which Save writes nothing.
                HasClientData = clientData._usedTypes.Count > 0;
            }
        }

        /// <summary>
        /// The live dictionary is passed as the new value, so the old entries must be copied before
        /// Clear; undo restores from that copy.
        /// </summary>
        private void ReloadFeedWheelTypes()
        {
            Dictionary<FeedWheelType, FeedWheelSide> oldCopy = new Dictionary<FeedWheelType, FeedWheelSide>(clientData._usedTypes);
            clientData._usedTypes.Clear();
            HasClientData = false;
            this.AddTransactionTask(oldCopy, clientData._usedTypes, FeedWheelProperties.Reload);
            dataChangedEvent.FireEvent(this, new EventArgs<FeedWheelProperties>(FeedWheelProperties.Reload));
        }
        #endregion

        #region BaseClass - DataTaskProcessManager.ITaskManager
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is FeedWheelProperties property)
            {
                switch (property)
                {
                    case FeedWheelProperties.HasClientData:
                        // Assigns the field directly, so replaying raises no event and records no
                        // task.
                        if (processType == ProcessType.Undo)
                            hasClientData = ((IDataTaskRef<bool>)dataTaskRef).OldValue;
                        else if (processType == ProcessType.Redo)
                            hasClientData = ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case FeedWheelProperties.Type:
                        // Undoing an addition removes the type and recomputes the flag; removing
                        // the only entry makes it false.
                        if (processType == ProcessType.Undo)
                        {
                            var valueRemove = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).NewValue;
                            clientData._usedTypes.Remove(valueRemove.Item1);
                            hasClientData = clientData._usedTypes.Count > 0;
                        }
                        if (processType == ProcessType.Redo)
                        {
                            var valueAdd = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).NewValue;
                            clientData._usedTypes.Add(valueAdd.Item1, valueAdd.Item2);
                            hasClientData = true;
                        }
                        break;
                    case FeedWheelProperties.Side:
                        if (processType == ProcessType.Undo)
                        {
                            var typeAndSide = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).OldValue;
                            // Both undo and redo overwrite the side of a type that is already
                            // present, picking OldValue or NewValue.
                            clientData._usedTypes[typeAndSide.Item1] = typeAndSide.Item2;
                            hasClientData = true;
                        }
                        if (processType == ProcessType.Redo)
                        {
                            var typeAndSide = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).NewValue;
                            clientData._usedTypes[typeAndSide.Item1] = typeAndSide.Item2;
                            hasClientData = true;
                        }
                        break;
                    case FeedWheelProperties.Remove:
                        if (processType == ProcessType.Undo)
                        {
                            var typeAndSide = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).OldValue;
                            // Undoing a removal puts back the removed tuple taken from OldValue.
                            clientData._usedTypes.Add(typeAndSide.Item1, typeAndSide.Item2);
                            hasClientData = true;
                        }
                        else if (processType == ProcessType.Redo)
                        {
                            var typeAndSide = ((IDataTaskRef<Tuple<FeedWheelType, FeedWheelSide>>)dataTaskRef).OldValue;
                            clientData._usedTypes.Remove(typeAndSide.Item1);
                            hasClientData = clientData._usedTypes.Count > 0;
                        }
                        break;
                    case FeedWheelProperties.Reload:
                        if (processType == ProcessType.Undo)
                        {
                            // The as-cast yields null for any other payload type, and then nothing
                            // is restored.
                            var valueOldCopy = dataTaskRef as IDataTaskRef<Dictionary<FeedWheelType, FeedWheelSide>>;
                            
                            if (valueOldCopy?.OldValue != null)
                            {
                                // Copied so the dictionary held by the task is not shared with
                                // live data; hasClientData is left alone because the HasClientData
                                // task recorded by the reload restores it.
                                clientData._usedTypes = new Dictionary<FeedWheelType, FeedWheelSide>(valueOldCopy.OldValue);
                            }
                        }
                        else if (processType == ProcessType.Redo)
                        {
                            // Redo repeats the whole reload, so it again records tasks if a
                            // transaction is open and fires events.
                            ReloadFeedWheelTypes();
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T? oldValue, T? newValue, Enum? property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public void CopyTo(IMcAttribFeedWheel destination)
        {
            if (destination == null)
                return;

            // The cast throws InvalidCastException for other IMcAttribFeedWheel implementations.
            var target = (McAttribFeedWheel)destination;

            // Field assignment, so the destination records no undo task and raises no event.
            target.hasClientData = hasClientData;

            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        public FeedWheelType GetCurrentActiveFeedWheelType()
        {
            // Returns the first key in the dictionary's enumeration order, or None when nothing is
            // chosen.
            return clientData.UsedTypes.Count > 0 ? clientData.UsedTypes.First() : FeedWheelType.None;
        }

        public bool CompareClientDalranix()
        {
            // True when the user has chosen no types.
            return clientData._usedTypes.Count == 0;
        }

        
        internal class ClientMcData
        {
            public Dictionary<FeedWheelType, FeedWheelSide> _usedTypes = new Dictionary<FeedWheelType, FeedWheelSide>();
            public IReadOnlyList<FeedWheelType> UsedTypes => new List<FeedWheelType>(_usedTypes.Keys);

            public void CopyTo(ClientMcData target)
            {
                // Both CopyTo methods hand over a copy of the collection, so source and
                // destination do not share it afterwards.
                target._usedTypes = new Dictionary<FeedWheelType, FeedWheelSide>(_usedTypes);
            }
        }
        
        internal class DalranixMcData
        {
            /// <summary>
            /// Exposes the same list object under a read-only type, not a copy.
            /// </summary>
            public IReadOnlyList<FeedWheelType> SupportedTypes => _supportedTypes;
            public List<FeedWheelType> _supportedTypes = new List<FeedWheelType>();

            public void CopyTo(DalranixMcData target)
            {
                target._supportedTypes = new List<FeedWheelType>(_supportedTypes);
            }
        }
        #endregion

        #region Persistence
        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema gives the storage version; -1 makes Save return null without touching
            // targetNode.
            int storageDataInfo = schema[StorageDataIdentifier.dataset326];

            if (storageDataInfo == -1)
                return null;

            switch (storageDataInfo)
            {
                case 1:
                    if (HasClientData)
                    {
                        // The version attribute is written whenever client data exists, even
                        // before any child is added.
                        targetNode.SetAttributeValue(XmlKind.v,
                            storageDataInfo);
                        if (clientData.UsedTypes.Count > 0)
                        {
                            foreach (KeyValuePair<FeedWheelType, FeedWheelSide> entry in clientData._usedTypes)
                            {
                                // One child per entry, with the type in a0 and the side in a1;
                                // Load parses both back with Enum.TryParse.
                                YElement element = new YElement("n0");
                                element.SetAttributeValue("a0", entry.Key);
                                element.SetAttributeValue("a1", entry.Value);
                                targetNode.Add(element);
                            }
                        }
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + storageDataInfo);
            }

            if (!targetNode.HasAttributes && !targetNode.HasElements)
                return null;
            return targetNode;
        }

        public bool Load(YElement node)
        {
            int iniKind = node.VersionAttribute();
            switch (iniKind)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Only the version attribute is expected on the node itself; anything else is
                    // reported and ignored.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NoNode; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.v:
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // Child elements of any other kind are skipped without a report.
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement item); kind != XmlKind.NoNode; kind = node.ElementIteratorXmlKindNext(item))
                    {
                        if (kind == XmlKind.n0)
                        {
                            FeedWheelType type = FeedWheelType.None;
                            FeedWheelSide side = FeedWheelSide.None;
                            // Type and side start as None, and a successfully parsed attribute
                            // sets isValid.
                            bool isValid = false;
                            for (XmlKind childAttributeKind = item.AttribIteratorXmlKindFirst(); childAttributeKind != XmlKind.NoNode; childAttributeKind = item.AttribIteratorXmlKindNext())
                            {
                                switch (childAttributeKind)
                                {
                                    case XmlKind.v:
                                        break;
                                    case XmlKind.a0:
                                        if (!item.AttribIteratorValue(out string? typeText) || !Enum.TryParse<FeedWheelType>(typeText, out type))
                                        {
                                            FileReportWriter.AddError(item.Name.LocalName, childAttributeKind, FileReport.ErrorType.InvalidValue, false);
                                            // Moves on to the child's next attribute, so this
                                            // attribute does not set isValid.
                                            continue;
                                        }
                                        isValid = true;
                                        break;
                                    case XmlKind.a1:
                                        if (!item.AttribIteratorValue(out string? sideText) || !Enum.TryParse<FeedWheelSide>(sideText, out side))
                                        {
                                            FileReportWriter.AddError(item.Name.LocalName, childAttributeKind, FileReport.ErrorType.InvalidValue, false);
                                            continue;
                                        }
                                        isValid = true;
                                        break;
                                    default:
                                        FileReportWriter.AddWarning(item.Name.LocalName, childAttributeKind, FileReport.WarningType.ValueIgnored);
                                        break;
                                }
                            }

                            if (isValid)
                            {
                                // Writes the dictionary and field directly, so loading records no
                                // undo task and raises no event, unlike the comb's Load.
                                clientData._usedTypes.Add(type, side);
                                hasClientData = true;
                            }
                        }
                    }
                    break;
                default:
                    // An unsupported version is reported, but Load still returns true and leaves
                    // the choices unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion
    }
}
