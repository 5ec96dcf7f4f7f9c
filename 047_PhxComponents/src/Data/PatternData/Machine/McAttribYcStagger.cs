using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <inheritdoc />
    /// <summary>
    /// Data for global Yc settings (stagger)
    /// </summary>
    internal class McAttribYcStagger : IMcAttribYcStagger
    {
        /// <summary>
        /// Save writes nothing while this is false, so machine defaults are not stored in the
        /// pattern; any client edit sets it.
        /// </summary>
        private bool hasClientData;
        public event EventHandler<EventArgs<YcStaggerProperties>> DataChanged
        {
            add => dataChangedEvent.Add(value);
            remove => dataChangedEvent.Remove(value);
        }

        /// <summary>
        /// Filled only by the machine constructor and CopyTo.
        /// </summary>
        private readonly DalranixMcData dalranixData = new DalranixMcData();
        private readonly ClientMcData clientData = new ClientMcData();
        private readonly WeakEvent dataChangedEvent = new WeakEvent();

        /// <inheritdoc />
        /// <summary>
        /// Constructor, for internal client use
        /// </summary>
        public McAttribYcStagger()
        {
        }

        /// <inheritdoc />
        /// <summary>
        /// Constructor, for machine use
        /// </summary>
        /// <param name="jsonMcDb">The JSON machine database</param>
        public McAttribYcStagger(JsonMcDbReader jsonMcDb)
        {
            //Constructor for machine use
            JsonYcStagger ycStagger = jsonMcDb.Stollmachine.YcStagger;
            // Writes the field directly, so no undo task or DataChanged event is raised and
            // HasClientData stays false for machine defaults.
            clientData.ydf = ycStagger.DistanceFF;
            // Tracks are numbered from 1, so index i maps to track i + 1; each Normal, Clamp and
            // KnitAndWear array must hold at least YcTrackCount entries or the indexer throws.
            for (int i = 0; i < ycStagger.YcTrackCount; i++)
            {
                McAttribYcStaggerItem tmp = new McAttribYcStaggerItem
                {
                    TrackNumber = i + 1,
                    NormalLeft = ycStagger.Normal.Left[i],
                    ClampLeft = ycStagger.Clamp.Left[i],
                    KawLeft = ycStagger.KnitAndWear.Left[i],
                    NormalRight = ycStagger.Normal.Right[i],
                    ClampRight = ycStagger.Clamp.Right[i],
                    KawRight = ycStagger.KnitAndWear.Right[i]
                };
                // The dalranix list is only filled here and copied in CopyTo; the getters,
                // setters, Save and Load use only the client list.
                dalranixData.ycStaggerList.Add(tmp);
                // The same item instance goes into both lists, so until CopyTo or Load runs, edits
                // through the client list also change the dalranix list.
                clientData.ycStaggerList.Add(tmp);
            }
        }

        /// <summary>
        /// YDF 
        /// </summary>
        public int YDF
        {
            get => clientData.ydf;
            set
            {
                // filter out SetXXX-calls when value is already valid and client data is already initialized
                if (HasClientData && clientData.ydf == value)
                {
                    return;
                }
                // The undo task and event are raised before the field changes, so handlers still
                // read the old value through YDF.
                HasClientData = true;
                AddTransactionTask(clientData.ydf, value, YcStaggerProperties.YDF);
                dataChangedEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(YcStaggerProperties.YDF));
                clientData.ydf = value;
            }
        }

        /// <summary>
        /// Private, but its changes are still recorded for undo and raise DataChanged like public
        /// properties.
        /// </summary>
        private bool HasClientData
        {
            get => hasClientData;
            set
            {
                // Without this guard an undo of HasClientData could record a second, empty task.
                if (hasClientData == value)
                {
                    return;
                }
                AddTransactionTask(hasClientData, value, YcStaggerProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(YcStaggerProperties.HasClientData));
                hasClientData = value;
            }
        }
        /// <summary>
        /// Get n-feed (normal) stagger for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Normal stagger for left half</param>
        /// <param name="right">Normal stagger for right half</param>
        public void GetStagger(int track, out int left, out int right)
        {
            // Only tracks 1 to 16 pass; a track in range that has no list entry makes First throw
            // InvalidOperationException.
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            // First fails on an empty list, for example in an object made with the parameterless
            // constructor that has not been loaded.
            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            left = element.NormalLeft;
            right = element.NormalRight;
        }

        /// <summary>
        /// Set n-feed (normal) stagger for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Normal stagger for left half</param>
        /// <param name="right">Normal stagger for right half</param>
        public void SetStagger(int track, int left, int right)
        {
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            // The track is stored in the tuple so Process can apply undo and redo to the right
            // track.
            HasClientData = true;
            AddTransactionTask(new Tuple<int, int, int>(track, element.NormalLeft, element.NormalRight),
                new Tuple<int, int, int>(track, left, right), YcStaggerProperties.YcStagger);
            // Fired before the item changes, so handlers see the old values.
            dataChangedEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(YcStaggerProperties.YcStagger));
            element.NormalLeft = left;
            element.NormalRight = right;
        }

        /// <summary>
        /// Get stagger for clamp pattern for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Clamp stagger for left half</param>
        /// <param name="right">Clamp stagger for right half</param>
        public void GetStaggerClamp(int track, out int left, out int right)
        {
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            left = element.ClampLeft;
            right = element.ClampRight;
        }

        /// <summary>
        /// Set stagger for clamp pattern for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Clamp stagger for left half</param>
        /// <param name="right">Clamp stagger for right half</param>
        public void SetStaggerClamp(int track, int left, int right)
        {
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            HasClientData = true;
            AddTransactionTask(new Tuple<int, int, int>(track, element.ClampLeft, element.ClampRight),
                new Tuple<int, int, int>(track, left, right), YcStaggerProperties.YcStaggerClamp);
            // Raises the YcStagger event kind, not YcStaggerClamp, so listeners cannot tell a
            // clamp change from a normal one.
            dataChangedEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(YcStaggerProperties.YcStagger));
            element.ClampLeft = left;
            element.ClampRight = right;
        }

        /// <summary>
        /// Get stagger for Knit and Wear pattern for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Knit and Wear stagger for left half</param>
        /// <param name="right">Knit and Wear stagger for right half</param>
        public void GetStaggerKaw(int track, out int left, out int right)
        {
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            left = element.KawLeft;
            right = element.KawRight;
        }

        /// <summary>
        /// Set stagger for Knit and Wear pattern for left and right half of a track.
        /// </summary>
        /// <param name="track">The track number (1-16)</param>
        /// <param name="left">Knit and Wear stagger for left half</param>
        /// <param name="right">Knit and Wear stagger for right half</param>
        public void SetStaggerKaw(int track, int left, int right)
        {
            if (track < 1 || track > 16)
            {
                throw new ArgumentOutOfRangeException($"Track out of Range ({track})!");
            }

            McAttribYcStaggerItem element = clientData.ycStaggerList.First(e => e.TrackNumber == track);
            HasClientData = true;
            AddTransactionTask(new Tuple<int, int, int>(track, element.KawLeft, element.KawRight),
                new Tuple<int, int, int>(track, left, right), YcStaggerProperties.YcStaggerKaw);
            // Raises the YcStagger event kind for Knit and Wear changes too.
            dataChangedEvent.FireEvent(this, new EventArgs<YcStaggerProperties>(YcStaggerProperties.YcStagger));
            element.KawLeft = left;
            element.KawRight = right;
        }

        /// <summary>
        /// Process TransactionManage  Undo/Redo-commands.
        /// </summary>
        /// <param name="dataTaskRef">The data task ref, containing the property and new/old values</param>
        /// <param name="processType">The process type, Undo or Redo</param>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose Property is not a YcStaggerProperties value are skipped silently.
            if (!(dataTaskRef.Property is YcStaggerProperties ycProperty))
            {
                return;
            }

            switch (processType)
            {
                case ProcessType.Undo:
                    // Undo goes back through the public setters, so each replay records new tasks
                    // if a transaction is open and fires DataChanged again.
                    switch (ycProperty)
                    {
                        case YcStaggerProperties.HasClientData:
                            // The cast must match the type given to AddTransactionTask for this
                            // property, or an InvalidCastException is thrown.
                            HasClientData = ((IDataTaskRef<bool>)dataTaskRef).OldValue;
                            break;
                        case YcStaggerProperties.YDF:
                            YDF = ((IDataTaskRef<int>)dataTaskRef).OldValue;
                            break;
                        case YcStaggerProperties.YcStagger:
                            Tuple<int, int, int> oldValN = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).OldValue;
                            SetStagger(oldValN.Item1, oldValN.Item2, oldValN.Item3);
                            break;
                        case YcStaggerProperties.YcStaggerClamp:
                            Tuple<int, int, int> oldValC = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).OldValue;
                            SetStaggerClamp(oldValC.Item1, oldValC.Item2, oldValC.Item3);
                            break;
                        case YcStaggerProperties.YcStaggerKaw:
                            Tuple<int, int, int> oldValK = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).OldValue;
                            SetStaggerKaw(oldValK.Item1, oldValK.Item2, oldValK.Item3);
                            break;
                        default:
                            // Only reached if a new YcStaggerProperties value is added without a
                            // case here.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case ProcessType.Redo:
                    switch (ycProperty)
                    {
                        case YcStaggerProperties.HasClientData:
                            HasClientData = ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        case YcStaggerProperties.YDF:
                            YDF = ((IDataTaskRef<int>)dataTaskRef).NewValue;
                            break;
                        case YcStaggerProperties.YcStagger:
                            Tuple<int, int, int> oldValN = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).NewValue;
                            SetStagger(oldValN.Item1, oldValN.Item2, oldValN.Item3);
                            break;
                        case YcStaggerProperties.YcStaggerClamp:
                            Tuple<int, int, int> oldValC = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).NewValue;
                            SetStaggerClamp(oldValC.Item1, oldValC.Item2, oldValC.Item3);
                            break;
                        case YcStaggerProperties.YcStaggerKaw:
                            Tuple<int, int, int> oldValK = ((IDataTaskRef<Tuple<int, int, int>>)dataTaskRef).NewValue;
                            SetStaggerKaw(oldValK.Item1, oldValK.Item2, oldValK.Item3);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds a new global data task, only of there is an open transaction
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="oldValue">The old value</param>
        /// <param name="newValue">The new value</param>
        /// <param name="property">The property identifier</param>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Does nothing when no TransactionManagerAccess instance exists or no transaction is
            // open; changes are then applied but cannot be undone.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Copies all internal data into a target object.
        /// </summary>
        /// <param name="destination">The target object</param>
        public void CopyTo(IMcAttribYcStagger destination)
        {
            if (destination == null)
            {
                return;
            }

            // The cast throws if the destination is a different implementation of
            // IMcAttribYcStagger.
            McAttribYcStagger target = (McAttribYcStagger)destination;
            // Assigns the field directly so no undo task or event is raised on the target.
            target.hasClientData = hasClientData;
            // Items are appended and not replaced, so a target that already has items ends up with
            // duplicate track numbers.
            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        private class DalranixMcData
        {
            public readonly List<McAttribYcStaggerItem> ycStaggerList = new List<McAttribYcStaggerItem>();

            /// <summary>
            /// Makes a deep copy of each item so the target does not share instances with the
            /// source.
            /// </summary>
            public void CopyTo(DalranixMcData target)
            {
                foreach (McAttribYcStaggerItem entry in ycStaggerList)
                {
                    McAttribYcStaggerItem tmp = new McAttribYcStaggerItem();
                    entry.CopyTo(tmp);
                    target.ycStaggerList.Add(tmp);
                }
            }
        }

        internal class ClientMcData
        {
            public int ydf;
            public readonly List<McAttribYcStaggerItem> ycStaggerList = new List<McAttribYcStaggerItem>();

            public void CopyTo(ClientMcData target)
            {
                target.ydf = ydf;
                foreach (McAttribYcStaggerItem entry in ycStaggerList)
                {
                    McAttribYcStaggerItem tmp = new McAttribYcStaggerItem();
                    entry.CopyTo(tmp);
                    target.ycStaggerList.Add(tmp);
                }
            }
        }
        #region IMcDataContract

        /// <summary>
        /// Save data to node
        /// </summary>
        /// <param name="schema">store definition data</param>
        /// <param name="targetNode">node to save data into</param>
        /// <returns>in case of changed (not null) or unchanged (null) data</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // -1 means the schema excludes this data set, so nothing is written.
            int dataSet = schema[StorageDataIdentifier.dataset215];
            if (dataSet == -1)
            {
                return null;
            }
            switch (dataSet)
            {
                case 1:
                    // When there is no client data, the node stays empty and null is returned.
                    if (hasClientData)
                    {
                        targetNode.SetAttributeValue(XmlKind.Version, dataSet);
                        targetNode.SetAttributeValue(XmlKind.a0 /* YDF: chosen, no file gives its name */, clientData.ydf);
                        foreach (McAttribYcStaggerItem entry in clientData.ycStaggerList)
                        {
                            // Items are written in list order as "n0" children; Load reads them
                            // back in the same order.
                            targetNode.Add(entry.Save(schema, new YElement("n0")));
                        }
                    }
                    break;
                default:
                    // Only data set 1 can be written; any other version fails.
                    throw new VersionNotFoundException($"{GetType().FullName}: {dataSet}");
            }
            // Returns null for an empty node so the caller can leave it out.
            return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
        }

        /// <summary>
        /// Load data from node
        /// </summary>
        /// <param name="node">node to load data from</param>
        /// <returns>success</returns>
        public bool Load(YElement node)
        {
            int dataSet = node.VersionAttribute();
            switch (dataSet)
            {
                case -1:
                    // -1 means the version attribute is missing; it counts as a wrong node and
                    // fails the load.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    for (XmlKind attrib = node.AttribIteratorXmlKindFirst(); attrib != XmlKind.Unknown; attrib = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrib)
                        {
                            case XmlKind.Version: break;
                            case XmlKind.a0 /* YDF: chosen, no file gives its name */:
                                // A bad YDF value is reported and skipped, and the rest of the
                                // node is still read.
                                if (!node.AttribIteratorValue(out int val))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                // Goes through the setter, so the load raises an undo task, an
                                // event and sets HasClientData.
                                YDF = val;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    foreach (YElement entry in node.Elements())
                    {
                        switch (entry.Name.LocalName)
                        {
                            case "n0":
                                //Read all items
                                McAttribYcStaggerItem dataMachine = new McAttribYcStaggerItem();
                                if (!dataMachine.Load(entry))
                                {
                                    // A failing item stops the load at once; items read before it
                                    // stay in the list.
                                    return false;
                                }
                                // Appends to the existing list; loading into an object that
                                // already has tracks produces duplicates, and First then returns
                                // the earlier item.
                                clientData.ycStaggerList.Add(dataMachine);
                                // Field set directly, so no undo task or event for it.
                                hasClientData = true;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, entry.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    // An unknown version is reported but the load still returns true with nothing
                    // read.
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion
    }
}
