/*
 * Holds the tandem settings of a machine. One part is machine data read once from the JSON:
 * availability, asynchronous support, system distance and the list of possible couplings. The
 * other part is the user's choices: enabled, asynchronous and coupling width. Each public setter
 * first marks that user data exists, then records the old and new value with the transaction
 * manager and raises DataChanged. Process replays recorded values for undo and redo through those
 * same setters. Save and Load handle only the user choices, CopyTo clones both parts, and
 * NeedleBedWidth and NeedleCount are derived from the chosen coupling width and the parent's gauge
 * density.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Machine
{
    class McAttribTandem : IMcAttribTandem
    {
        /// <summary>
        /// Only NeedleCount reads the owner, for its gauge density. CopyTo leaves it alone, so a
        /// copy keeps its own parent.
        /// </summary>
        readonly McAttrib parent;
        /// <summary>
        /// User choices; the only values Save writes and Load reads.
        /// </summary>
        readonly ClientMcData clientData = new ClientMcData();
        /// <summary>
        /// Machine data from the JSON; it is never saved and is changed afterwards only by CopyTo.
        /// </summary>
        readonly DalranixMcData dalranixData = new DalranixMcData();
        readonly WeakEvent dataChangedEvent = new WeakEvent();

        /// <summary>
        /// True once any user value was set or loaded; until then Save writes nothing, and the
        /// first set of a property goes through even when the value equals the default.
        /// </summary>
        bool hasClientData;

        public event EventHandler<EventArgs<TandemProperties>> DataChanged
        {
            add { dataChangedEvent.Add(value); }
            remove { dataChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Leaves all machine data at defaults, so IsAvailable and IsAsynchronPossible are false
        /// and all three public setters return without effect until CopyTo fills the instance.
        /// </summary>
        public McAttribTandem(McAttrib mcAttrib)
        {
            parent = mcAttrib;
        }

        public McAttribTandem(JsonMcDbReader jsonMcDb, McAttrib parent)
        {
            this.parent = parent;
            JsonTandem jTandem = jsonMcDb.Stollmachine.Tandem;
            dalranixData.isAvailable = jTandem.Enable;
            dalranixData.isAsynchronPossible = jTandem.Asynchron;
            dalranixData.sysDistance = jTandem.CouplingWidth;
            // The tandem starts disabled whatever the machine supports.
            clientData.isEnabled = false;

            foreach (JsonTandemItem oTandemItem in jTandem.TandemItems)
            {
                // Every coupling read from the JSON gets CouplingId 0.
                McAttribTandemItem _mcAttribTandemItem = new McAttribTandemItem
                {
                    CouplingId = 0,
                    CouplingWidth = Convert.ToInt32(oTandemItem.Width),
                    NeedleBedArea = oTandemItem.NBArea
                };
                dalranixData.tandemList.Add(_mcAttribTandemItem);
            }

            // The default coupling width is that of the first listed coupling; with an empty list
            // it stays 0.
            if (dalranixData.tandemList.Count > 0)
                clientData.couplingWidth = dalranixData.tandemList[0].CouplingWidth;
        }

        public bool IsAvailable => dalranixData.isAvailable;

        public bool IsAsynchronPossible => dalranixData.isAsynchronPossible;

        public bool IsAsynchron
        {
            // Reads true only while the tandem is also enabled: asynchronous true with enabled
            // false reads false, but the stored flag is kept and shows again once enabled.
            get => clientData.isAsychron && clientData.isEnabled;
            set
            {
                // On machines without asynchronous support the call is ignored: nothing is
                // recorded and no event fires.
                if (dalranixData.isAsynchronPossible == false)
                    return;
                // Unchanged values are skipped only after user data exists, so the very first set
                // always records and marks user data.
                if (HasClientData && clientData.isAsychron == value)
                    return;

                // Setting HasClientData first means the first change of any property records two
                // transaction tasks and fires two events, HasClientData before this property.
                HasClientData = true;
                this.AddTransactionTask(clientData.isAsychron, value, TandemProperties.IsAsychron);
                clientData.isAsychron = value;
                dataChangedEvent.FireEvent(this, new EventArgs<TandemProperties>(TandemProperties.IsAsychron));
            }
        }

        public bool IsEnabled
        {
            get => dalranixData.isAvailable && clientData.isEnabled;
            set
            {
                // Ignored on machines without tandem, like CouplingWidth below.
                if (dalranixData.isAvailable == false)
                    return;
                if (HasClientData && clientData.isEnabled == value)
                    return;

                HasClientData = true;
                this.AddTransactionTask(clientData.isEnabled, value, TandemProperties.IsEnabled);
                clientData.isEnabled = value;
                dataChangedEvent.FireEvent(this, new EventArgs<TandemProperties>(TandemProperties.IsEnabled));
            }
        }

        public double SysDistance => dalranixData.sysDistance;

        public int CouplingWidth
        {
            get => clientData.couplingWidth;
            set
            {
                // Any width is accepted, including one missing from PossibleTandemList; then
                // NeedleBedWidth returns 0 and NeedleCount -1.
                if (dalranixData.isAvailable == false)
                    return;
                if (HasClientData && clientData.couplingWidth == value)
                    return;

                HasClientData = true;
                this.AddTransactionTask(clientData.couplingWidth, value, TandemProperties.CouplingWidth);
                clientData.couplingWidth = value;
                dataChangedEvent.FireEvent(this, new EventArgs<TandemProperties>(TandemProperties.CouplingWidth));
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

                this.AddTransactionTask(hasClientData, value, TandemProperties.HasClientData);
                hasClientData = value;
                dataChangedEvent.FireEvent(this, new EventArgs<TandemProperties>(TandemProperties.HasClientData));
            }
        }


        public IReadOnlyList<IMcAttribTandemItem> PossibleTandemList => dalranixData.tandemList;

        public double NeedleBedWidth
        {
            get
            {
                if (IsAvailable)
                {
                    // Returns the area of the first coupling whose width equals the chosen
                    // coupling width; 0 when the tandem isn't available or no coupling matches.
                    foreach (IMcAttribTandemItem item in dalranixData.tandemList)
                    {
                        if (item.CouplingWidth == clientData.couplingWidth)
                            return item.NeedleBedArea;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// needle count per whole machine width with needlebed area and density
        /// </summary>
        public int NeedleCount
        {
            get
            {
                if (IsAvailable)
                {
                    // Example: density 2.5 and needle bed width 80 give 200 - 1 + 0.5 = 199.5,
                    // which the int cast truncates to 199.
                    double density = parent.Gauges.Density;
                    double needleBedWidth = NeedleBedWidth;
                    if (density > 0 && needleBedWidth > 0)
                    {
                        // rounding "5.999 => 6" or "5.001 => 5" and the "- 1" because first is "0"
                        return (int)((density * needleBedWidth) - 1 + 0.5);
                    }
                }
                // -1 when the tandem isn't available or density or needle bed width isn't
                // positive, which includes a coupling width without a matching coupling.
                return -1;
            }
        }

        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks carrying any other property enum are ignored.
            if (dataTaskRef.Property is TandemProperties)
            {
                switch ((TandemProperties)(object)dataTaskRef.Property)
                {
                    // Undo applies the recorded old value and any other process type the new one;
                    // the value goes through the public setter, so its checks, transaction call
                    // and event run as for a user change.
                    case TandemProperties.HasClientData:
                        HasClientData = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TandemProperties.IsEnabled:
                        IsEnabled = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TandemProperties.IsAsychron:
                        IsAsynchron = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case TandemProperties.CouplingWidth:
                        CouplingWidth = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    default:
                        // Reached only by a TandemProperties value without a case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Nothing is recorded when no transaction manager instance exists; the property
            // travels as Enum so Process can switch on it later.
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        public void CopyTo(IMcAttribTandem destination)
        {
            if (destination == null)
                return;

            // Throws InvalidCastException for any other IMcAttribTandem implementation.
            McAttribTandem target = (McAttribTandem)destination;
            // The field is copied directly, skipping the setter, so copying records no transaction
            // task and fires no event.
            target.hasClientData = this.hasClientData;

            dalranixData.CopyTo(target.dalranixData);
            clientData.CopyTo(target.clientData);
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // -1 means the schema has no entry for this data set, and nothing is written.
            int version = schema[StorageDataIdentifier.dataset210];
            if (version != -1)
            {
                if (version == 1)
                {
                    // Without user data no attribute is written, so the check below returns null.
                    if (hasClientData)
                    {
                        targetNode.SetAttributeValue("v", version);
                        targetNode.SetAttributeValue("a0", clientData.isEnabled);
                        targetNode.SetAttributeValue("a1", clientData.isAsychron);
                        targetNode.SetAttributeValue("a2", clientData.couplingWidth);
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
                    // Attributes are read one after another; a missing attribute keeps the current
                    // value, and values go straight into clientData, bypassing the setters'
                    // availability checks.
                    for (XmlKind key = node.AttribIteratorXmlKindFirst(); key != XmlKind.None; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
                            case XmlKind.Version:
                            // Accepted and skipped so files written with this attribute load
                            // without a warning.
                            // case Machine.dataset210.specialAttributesV1: (other version: another storage scheme)
                                break; //known

                            case XmlKind.a0:
                                // An unparsable value is reported and skipped, and the remaining
                                // attributes still load.
                                if (!node.AttribIteratorValue(out bool x0))
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    clientData.isEnabled = x0;
                                    // Only the first successful attribute changes the flag, so
                                    // loading produces at most one transaction task and one event.
                                    HasClientData = true;
                                }
                                break;

                            case XmlKind.a1:
                                if (!node.AttribIteratorValue(out bool x1))
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    clientData.isAsychron = x1;
                                    HasClientData = true;
                                }
                                break;

                            case XmlKind.a2:
                                if (!node.AttribIteratorValue(out int x2))
                                    FileReportWriter.AddError(node.Name.LocalName, key, FileReport.ErrorType.InvalidValue);
                                else
                                {
                                    clientData.couplingWidth = x2;
                                    HasClientData = true;
                                }
                                break;

                            default:
                                // Unknown attributes cause a warning, not an error, and are
                                // skipped.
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

            // Also reached after an unsupported version, which is reported but leaves all data
            // unchanged.
            return true;
        }


        /// <summary>
        /// Plain holder of the user choices; CopyTo overwrites all three fields.
        /// </summary>
        class ClientMcData
        {
            public bool isEnabled;
            public bool isAsychron;
            public int couplingWidth;

            public void CopyTo(ClientMcData target)
            {
                target.isEnabled = this.isEnabled;
                target.isAsychron = this.isAsychron;
                target.couplingWidth = this.couplingWidth;
            }
        }

        /// <summary>
        /// CopyTo gives the target new coupling objects added to its list, so source and target
        /// share no coupling item.
        /// </summary>
        class DalranixMcData
        {
            public bool isAvailable;
            public bool isAsynchronPossible;
            public bool isAsynchron;
            public double sysDistance;
            public int couplingWidth;
            public List<McAttribTandemItem> tandemList = new List<McAttribTandemItem>();

            public void CopyTo(DalranixMcData target)
            {
                target.isAvailable = this.isAvailable;
                target.isAsynchronPossible = this.isAsynchronPossible;
                target.isAsynchron = this.isAsynchron;
                target.sysDistance = this.sysDistance;
                target.couplingWidth = this.couplingWidth;

                foreach (McAttribTandemItem item in tandemList)
                {
                    McAttribTandemItem _item = new McAttribTandemItem();
                    item.CopyTo(_item);
                    target.tandemList.Add(_item);
                }
            }
        }
    }

    /// <summary>
    /// CopyTo copies all three properties onto any IMcAttribTandemItem implementation.
    /// </summary>
    public class McAttribTandemItem : IMcAttribTandemItem
    {
        public int CouplingId { get; set; }
        public int CouplingWidth { get; set; }
        public double NeedleBedArea { get; set; }

        public void CopyTo(IMcAttribTandemItem target)
        {
            target.CouplingId = this.CouplingId;
            target.CouplingWidth = this.CouplingWidth;
            target.NeedleBedArea = this.NeedleBedArea;
        }
    }
}
