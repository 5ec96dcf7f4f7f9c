/*
 * Holds the track and yc configuration of a machine. Machine data read from the JSON gives track
 * and yc count limits, a resolution flag and a list of track entries. Each entry carries its yc
 * types per side position, mapped from the JSON by McAttribUtil.GetYcTypeID. The only user choice
 * is UsedConfigId. Setting it marks user data, records old and new value with the transaction
 * manager and raises DataChanged, and Process replays recorded values for undo and redo through
 * the same setters. Save and Load handle only that id, and CopyTo clones both parts into another
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    class McAttribTrackYcConfig : IMcAttribTrackYcConfig
    {
        /// <summary>
        /// The user's choice; the only value Save writes and Load reads.
        /// </summary>
        readonly ClientMcData clientData = new ClientMcData();
        /// <summary>
        /// Machine data from the JSON; changed afterwards only by CopyTo.
        /// </summary>
        readonly DalranixMcData dalranixData = new DalranixMcData();
        readonly WeakEvent dataChangedEvent = new WeakEvent();

        /// <summary>
        /// True once the id was set or loaded; until then Save writes nothing.
        /// </summary>
        bool hasClientData;

        public event EventHandler<EventArgs<TrackYcConfigProperties>> DataChanged
        {
            add { dataChangedEvent.Add(value); }
            remove { dataChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Leaves all counts at 0 and the configuration list empty, so ConfigIds is empty and
        /// GetTrackYcConfig yields nothing.
        /// </summary>
        public McAttribTrackYcConfig()
        {
        }

        public McAttribTrackYcConfig(JsonMcDbReader jsonMcDb)
        {
            //---track & yc count
            JsonYcTypesTrack jYcTypesTrack = jsonMcDb.Stollmachine.YcTypesOnTrack;
            // The limits are copied as given; nothing checks them against the track entries.
            dalranixData.trackCount = jYcTypesTrack.TrackCount;
            dalranixData.ycCountPerSystem = jYcTypesTrack.MaxCountPerSystem;
            dalranixData.ycCountPerTrack = jYcTypesTrack.MaxCountPerTrack;
            dalranixData.ycCountPerTrackKaW = jYcTypesTrack.MaxCountPerTrackKaW;
            dalranixData.ycCountPerTrackClamp = jYcTypesTrack.MaxCountPerTrackClamp;
            // Taken from the Base section, not from the track section.
            dalranixData.highResolution = jsonMcDb.Stollmachine.Base.YCHighPositioningResolution;

            //---tracks & yc types
            foreach (JsonYcTypesTrackItem configTrackItem in jYcTypesTrack.Config1)
            {
                // One list entry per element of Config1, in JSON order.
                McAttribTrackYcConfigItem newTrack = new McAttribTrackYcConfigItem
                {
                    Track = configTrackItem.Track,
                    YcCount = configTrackItem.YcCount
                };

                //---yc-types on position
                List<YcType> csv = [];
                // Each side list keeps the JSON order with one YcType per item; the same mapping
                // runs for LL, L, R and RR.
                foreach (var item in configTrackItem.LL)
                {
                    csv.Add(McAttribUtil.GetYcTypeID(item));
                }

                newTrack.YcTypesLL = csv.ToArray();

                List<YcType> csvL = [];
                foreach (var item in configTrackItem.L)
                {
                    csvL.Add(McAttribUtil.GetYcTypeID(item));
                }

                newTrack.YcTypesL = csvL.ToArray();

                List<YcType> csvR = [];
                foreach (var item in configTrackItem.R)
                {
                    csvR.Add(McAttribUtil.GetYcTypeID(item));
                }

                newTrack.YcTypesR = csvR.ToArray();

                List<YcType> csvRR = [];
                foreach (var item in configTrackItem.RR)
                {
                    csvRR.Add(McAttribUtil.GetYcTypeID(item));
                }

                newTrack.YcTypesRR = csvRR.ToArray();

                dalranixData.configList.Add(newTrack);
            }
        }

        public int TrackCount => dalranixData.trackCount;

        public int YcCountPerTrack => dalranixData.ycCountPerTrack;

        public int YcCountPerTrackKaW => dalranixData.ycCountPerTrackKaW;

        public int YcCountPerTrackClamp => dalranixData.ycCountPerTrackClamp;

        public int YcCountPerSystem => dalranixData.ycCountPerSystem;

        public bool HighResolution => dalranixData.highResolution;

        public int UsedConfigId
        {
            get => clientData.usedConfigId;
            set
            {
                // Unchanged values are skipped only after user data exists, so the first set
                // always records and marks user data. The id is not checked against ConfigIds.
                if (HasClientData && clientData.usedConfigId == value)
                    return;

                // Setting HasClientData first means the first change records two transaction tasks
                // and fires two events, HasClientData before UsedConfigId.
                HasClientData = true;
                this.AddTransactionTask(clientData.usedConfigId, value, TrackYcConfigProperties.UsedConfigId);
                dataChangedEvent.FireEvent(this, new EventArgs<TrackYcConfigProperties>(TrackYcConfigProperties.UsedConfigId));
                clientData.usedConfigId = value;
            }
        }

        /// <summary>
        /// Private flag with its own transaction task, so undoing the first change can set it back
        /// to false, after which Save writes nothing again.
        /// </summary>
        bool HasClientData
        {
            get => hasClientData;
            set
            {
                if (hasClientData == value)
                    return;

                this.AddTransactionTask(hasClientData, value, TrackYcConfigProperties.HasClientData);
                dataChangedEvent.FireEvent(this, new EventArgs<TrackYcConfigProperties>(TrackYcConfigProperties.HasClientData));
                hasClientData = value;
            }
        }

        public int[] ConfigIds
        {
            // One id per track entry in list order, without removing repeats, so entries sharing
            // an id give that id more than once.
            get { return dalranixData.configList.Select(item => item.ConfigId).ToArray(); }
        }

        public IEnumerable<IMcAttribTrackYcConfigItem> GetTrackYcConfig(int configId)
        {
            // Returns a deferred query over the live list: filtering runs on enumeration, and the
            // result is empty when no entry has the id.
            return dalranixData.configList.Where(item => item.ConfigId == configId);
        }

        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks carrying any other property enum are ignored.
            if (dataTaskRef.Property is TrackYcConfigProperties)
            {
                switch ((TrackYcConfigProperties)(object)dataTaskRef.Property)
                {
                    case TrackYcConfigProperties.HasClientData:
                        // Undo applies the recorded old value and any other process type the new
                        // one, through the setters, so their checks, transaction call and event
                        // run again.
                        HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TrackYcConfigProperties.UsedConfigId:
                        UsedConfigId = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    default:
                        // Reached only by a TrackYcConfigProperties value without a case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Nothing is recorded when no transaction manager instance exists.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public void CopyTo(IMcAttribTrackYcConfig destination)
        {
            if (destination == null)
                return;

            // Throws InvalidCastException for any other IMcAttribTrackYcConfig implementation.
            McAttribTrackYcConfig target = (McAttribTrackYcConfig)destination;
            // The field is copied directly, skipping the setter, so copying records no transaction
            // task and fires no event.
            target.hasClientData = this.hasClientData;

            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // -1 means the schema has no entry for this data set, and nothing is written.
            int version = schema[StorageDataIdentifier.dataset200];
            if (version != -1)
            {
                if (version == 1)
                {
                    // Without user data no attribute is written, so the check below returns null.
                    if (hasClientData)
                    {
                        targetNode.SetAttributeValue("v", version);
                        targetNode.SetAttributeValue("a0", clientData.usedConfigId);
                    }
                }
                else
                    throw new VersionNotFoundException(GetType().FullName + @": " + version);

                // Returns null when the node carries neither attributes nor child elements.
                return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
            }
            return null;
        }

        public bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            if (version != -1)
            {
                if (version == 1)
                {
                    // A missing attribute keeps the current id; the value goes straight into
                    // clientData.
                    for (XmlKind key = node.AttribIteratorXmlKindFirst(); key != XmlKind.None; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
                            case XmlKind.Version:
                                break; //known

                            case XmlKind.a0:
                                // An unparsable value is reported and skipped.
                                if (!node.AttribIteratorValue(out int x0))
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    clientData.usedConfigId = x0;
                                    // Sets the flag through its setter, so loading can record one
                                    // transaction task and fire one event.
                                    HasClientData = true;
                                }
                                break;

                            default:
                                // Unknown attributes cause a warning, not an error.
                                FileReportWriter.AddWarning(node.Name.LocalName, key, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                }
                else
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
            }
            else
            {
                // A node without a version attribute is treated as the wrong node, and Load fails.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            // Also reached after an unsupported version, which is reported but leaves the id
            // unchanged.
            return true;
        }


        class ClientMcData
        {
            public int usedConfigId { get; set; }

            public void CopyTo(ClientMcData target)
            {
                target.usedConfigId = this.usedConfigId;
            }
        }

        /// <summary>
        /// CopyTo gives the target new entries, copied item by item, added to its list, so source
        /// and target share no entry.
        /// </summary>
        class DalranixMcData
        {
            public int trackCount;
            public int ycCountPerTrack;
            public int ycCountPerTrackKaW;
            public int ycCountPerTrackClamp;
            public int ycCountPerSystem;
            public bool highResolution;

            public int configListId;
            public List<McAttribTrackYcConfigItem> configList = new List<McAttribTrackYcConfigItem>();

            public void CopyTo(DalranixMcData target)
            {
                target.trackCount = this.trackCount;
                target.ycCountPerTrack = this.ycCountPerTrack;
                target.ycCountPerTrackKaW = this.ycCountPerTrackKaW;
                target.ycCountPerTrackClamp = this.ycCountPerTrackClamp;
                target.ycCountPerSystem = this.ycCountPerSystem;
                target.highResolution = this.highResolution;

                target.configListId = this.configListId;
                foreach (McAttribTrackYcConfigItem config in configList)
                {
                    McAttribTrackYcConfigItem _config = new McAttribTrackYcConfigItem();
                    config.CopyTo(_config);

                    target.configList.Add(_config);
                }
            }
        }
    }
}
