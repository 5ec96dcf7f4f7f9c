/*
 * Builds a machine's gauge catalog from a JSON machine database reader and keeps the user's chosen
 * gauge and needle-hook gauge on top of it. The catalog lives in DalranixMcData and is filled only
 * by the reader constructor or CopyTo; it holds the machine gauges, their needle-hook gauges and
 * the density records. The selection lives in ClientMcData, together with a HasClientData flag.
 * Selection setters first raise HasClientData, then record an old/new task with the transaction
 * manager and raise DataChanged, and Process replays those tasks for undo and redo through the
 * same setters. Save writes the selection as attributes a0 and a1 only once client data exists,
 * and Load reads them back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class McAttribGauges : IMcAttribGauges, IDataContractRef, IDataContract
    {      
        #region IdentifierObjectBase

      
        /// <summary>
        /// Subscriptions are held by _dataChangedEvent. The event carries the GaugeProperties value
        /// that changed and fires after the new value has been stored.
        /// </summary>
        public event EventHandler<EventArgs<GaugeProperties>> DataChanged
        {
            add => _dataChangedEvent.Add(value);
            remove => _dataChangedEvent.Remove(value);
        }

        #endregion
        
        #region private-Fields
        
        /// <summary>
        /// Catalog read from the machine database. It is filled only by the reader constructor or
        /// by CopyTo, and no setter changes it.
        /// </summary>
        private readonly DalranixMcData _dalranixData = new();
        private readonly ClientMcData _clientData = new();
        private readonly WeakEvent _dataChangedEvent = new();
        
        /// <summary>
        /// False until a setter, Load or CopyTo sets it. While it is false, Save writes nothing and
        /// the setters accept even a value equal to the current default.
        /// </summary>
        private bool _hasClientData;

        #endregion

        #region ctors

        /// <summary>
        /// Leaves the catalog lists empty and both ids at 0. The catalog can then arrive only
        /// through CopyTo, because Load fills just the selection.
        /// </summary>
        public McAttribGauges()
        {
            
        }

        /// <summary>
        /// Throws KeyNotFoundException if any machine gauge or needle-hook gauge name has no
        /// density-table row. First throws InvalidOperationException if the machine lists no gauges
        /// or no needle-hook gauges.
        /// </summary>
        public McAttribGauges(JsonMcDbReader jsonMcDb)
        {
            var gaugeDensities = jsonMcDb.DalranixTables.TableGaugeDensity;
            var gauges = jsonMcDb.Stollmachine.Gauges;

            // store densities
            Dictionary<string, JsonTableItemGaugeDensity> densities = new Dictionary<string, JsonTableItemGaugeDensity>();
            foreach (var density in gaugeDensities.GaugeDensity)
            {
                // Keyed by gauge name, so a duplicate name in the density table makes Add throw
                // ArgumentException.
                densities.Add(density.Gauge, density);
            }

            // iterate over smr, so that the order of the GaugeIDs is perserved
            int machineGaugeId = 0;
            HashSet<string> allUsedGauges = new();
            // MachineGaugeId is the 1-based position in the machine's gauge list and links each
            // gauge to its hook rows. Example: gauges A (hooks A, B) and B (hook B) give
            // gaugesList MachineGaugeIds 1 and 2 and hook rows (1,A), (1,B), (2,B).
            foreach (var gauge in gauges.Gauges)
            {
                machineGaugeId++;
                // Collects every name used as a machine gauge or as a hook gauge, so that only
                // those get density records. The set drops repeats, so the example yields {A, B}.
                allUsedGauges.Add(gauge.Gauge);
                var item = new McAttribGaugesItem
                {
                    MachineGaugeId = machineGaugeId,
                    GaugeId = densities[gauge.Gauge].GaugeID,
                    NeedleCount = gauge.NeedleCount,
                    NeedleCountABLeft = gauge.NeedleCountABLeft
                };
                
                _dalranixData.gaugesList.Add(item);

                // Each hook row carries its parent's MachineGaugeId, which is how
                // NeedleHookGaugeIds(int) finds the hooks of one gauge later.
                foreach (var gaugeNeedleHook in gauge.NeedleHookGauges)
                {
                    allUsedGauges.Add(gaugeNeedleHook.Gauge);
                    var itemHook = new McAttribGaugesNeedleHookItem()
                    {
                        MachineGaugeId = machineGaugeId,
                        GaugeId = densities[gaugeNeedleHook.Gauge].GaugeID,
                        StitchLength = gaugeNeedleHook.NP
                    };

                    _dalranixData.gaugesNeedleHookList.Add(itemHook);
                }
            }

            // Creates one density record per distinct used name, copying the table's GaugeID,
            // density and sort order. SortOrderId is stored on the record, but this list follows
            // the set's enumeration.
            foreach (var usedGauge in allUsedGauges)
            {
                McAttribGaugesDensityItem item = new McAttribGaugesDensityItem()
                {
                    GaugeId = densities[usedGauge].GaugeID,
                    Gauge = usedGauge,
                    NeedleDensity = densities[usedGauge].Density,
                    SortOrderId = densities[usedGauge].SortOrder,
                };
                _dalranixData.gaugesDensityList.Add(item);
            }

            // NP resolution is copied once from the machine base data and exposed read-only by
            // NPResolution.
            _dalranixData.npResolution = jsonMcDb.Stollmachine.Base.NPResolution;
            // The default selection is the first machine gauge and the first hook row overall,
            // which is A and A in the example. HasClientData stays false, so these defaults are
            // not saved.
            _clientData.gaugeId = _dalranixData.gaugesList.First().GaugeId;
            _clientData.needleHookGaugeId = _dalranixData.gaugesNeedleHookList.First().GaugeId;
        }

        #endregion
        

        public double NPResolution => _dalranixData.npResolution;
        public byte GaugeId
        {
            // Stored as int but exposed as byte, which matches the byte parse in Load and the
            // byte-typed task cast in Process.
            get => (byte) _clientData.gaugeId;
            set
            {
                // Equal values are ignored only once client data exists. The first assignment
                // still goes through even if it equals the default, so the value becomes explicit
                // client data.
                if (HasClientData && _clientData.gaugeId == value) return;

                // Runs before the value's own task is recorded, so the HasClientData task precedes
                // the GaugeId task in an open transaction.
                HasClientData = true;
                this.AddTransactionTask(oldValue:(byte)_clientData.gaugeId, newValue:value, property: GaugeProperties.GaugeId);

                _clientData.gaugeId = value;

                _dataChangedEvent.FireEvent(this, new EventArgs<GaugeProperties>(GaugeProperties.GaugeId));
            }
        }

        /// <summary>
        /// Each real flag change is recorded as a transaction task and announced. Process can then
        /// return the object to the no-selection state on undo.
        /// </summary>
        private bool HasClientData
        {
            get => _hasClientData;
            set
            {
                if (_hasClientData == value) return;

                this.AddTransactionTask(oldValue:_hasClientData, newValue:value, property: GaugeProperties.HasClientData);

                _hasClientData = value;

                _dataChangedEvent.FireEvent(this, new EventArgs<GaugeProperties>(GaugeProperties.HasClientData));
            }
        }

        public int NeedleHookGaugeId
        {
            get => _clientData.needleHookGaugeId;
            set
            {
                // Same pattern as GaugeId, but the tasks and the stored value are int.
                if (HasClientData && _clientData.needleHookGaugeId == value) return;

                HasClientData = true;
                this.AddTransactionTask(oldValue:_clientData.needleHookGaugeId, newValue:value, property:GaugeProperties.NeedleHookGaugeId);

                _clientData.needleHookGaugeId = value;

                _dataChangedEvent.FireEvent(this, new EventArgs<GaugeProperties>(GaugeProperties.NeedleHookGaugeId));
            }
        }

        public IReadOnlyList<IMcAttribGaugesItem> GaugesList => _dalranixData.gaugesList;
        public IReadOnlyList<IMcAttribGaugesDensityItem> GaugeDensityList => _dalranixData.gaugesDensityList;

        /// <summary>
        /// Looks up the first catalog gauge whose GaugeId equals the selection. If none matches,
        /// for example with the id 0 left by the parameterless constructor, it returns 0. Density
        /// and Gauge below fall back to 0.0 and null the same way.
        /// </summary>
        public int NeedleCount => _dalranixData.gaugesList.Where(e => e.GaugeId == _clientData.gaugeId).FirstOrDefault()?.NeedleCount ?? 0;
        public double Density => _dalranixData.gaugesDensityList.Where(e => e.GaugeId == _clientData.gaugeId).FirstOrDefault()?.NeedleDensity ?? 0.0;
        public string Gauge => _dalranixData.gaugesDensityList.Where(e => e.GaugeId == _clientData.gaugeId).FirstOrDefault()?.Gauge;

        /// <summary>
        /// Resolves the hook selection against the density records rather than the hook rows. It
        /// returns that gauge's name, or null when no record has the id.
        /// </summary>
        public string Hook => _dalranixData.gaugesDensityList.Where(e => e.GaugeId == _clientData.needleHookGaugeId).FirstOrDefault()?.Gauge;

        /// <summary>
        /// Lazy sequence of GaugeIds in machine order. An id repeats if two machine gauges share
        /// it.
        /// </summary>
        public IEnumerable<int> PossibleGaugeIds => _dalranixData.gaugesList.Select(a => a.GaugeId);
        /// <summary>
        /// With a selected gauge that exists in the catalog, returns only that gauge's hook ids.
        /// Otherwise returns every hook row's id in stored order, repeats included: in the example
        /// without client data that is [id(A), id(B), id(B)].
        /// </summary>
        public IReadOnlyList<int> NeedleHookGaugeIds()
        {
            if (HasClientData && 
                _clientData.gaugeId > 0 &&
                _dalranixData.gaugesList.Any(e => e.GaugeId == _clientData.gaugeId))
            {
                return NeedleHookGaugeIds(gaugeId: _clientData.gaugeId);
            }
            else
            {
                List<int> values = new();
                foreach (var gaugeNeedleHook in _dalranixData.gaugesNeedleHookList)
                {
                    values.Add(gaugeNeedleHook.GaugeId);
                }
                return values;
            }
        }

        public IReadOnlyList<int> NeedleHookGaugeIds(int gaugeId)
        {
            List<int> values = new();
                    
            // First throws InvalidOperationException when no machine gauge has this id. When
            // several gauges share the id, only the first one's MachineGaugeId is used.
            var gaugeDataRecord = _dalranixData.gaugesList.Where(e => e.GaugeId == gaugeId).First();
            int gaugeMachineId = gaugeDataRecord.MachineGaugeId;
                    
            // Example: the GaugeId of B maps to MachineGaugeId 2, so the result is [id(B)].
            foreach (var gaugeNeedleHook in _dalranixData.gaugesNeedleHookList.Where(e => e.MachineGaugeId == gaugeMachineId))
            {
                values.Add(gaugeNeedleHook.GaugeId);
            }
                    
            return values;
        }

        /// <summary>
        /// Applies a recorded task. Tasks for other property enums are ignored, Undo applies
        /// OldValue and any other ProcessType applies NewValue. The values go through the public
        /// setters, so events still fire.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is not GaugeProperties property) return;

            switch (property)
            {                
                case GaugeProperties.HasClientData:
                    // These casts must match the types passed to AddTransactionTask: bool here,
                    // byte for GaugeId and int for NeedleHookGaugeId. A mismatch throws
                    // InvalidCastException.
                    var hasClientDataTask = (IDataTaskRef<bool>)dataTaskRef;
                    HasClientData = processType == ProcessType.Undo ?
                        hasClientDataTask.OldValue : 
                        hasClientDataTask.NewValue;
                    break;
                case GaugeProperties.GaugeId:
                    var gaugeIdTask = (IDataTaskRef<byte>)dataTaskRef;
                    GaugeId = processType == ProcessType.Undo ?
                        gaugeIdTask.OldValue : 
                        gaugeIdTask.NewValue;
                    break;
                case GaugeProperties.NeedleHookGaugeId:
                    var needleHookGaugeIdTask = (IDataTaskRef<int>)dataTaskRef;
                    NeedleHookGaugeId = processType == ProcessType.Undo ?
                        needleHookGaugeIdTask.OldValue : 
                        needleHookGaugeIdTask.NewValue;
                    break;
                default:
                    // Reached for a GaugeProperties value that has no case here.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Records nothing when no transaction manager instance exists. Whether a task is kept also
        /// depends on a transaction being open.
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// A null destination is ignored, and any type other than McAttribGauges makes the cast
        /// throw InvalidCastException. The flag is copied through its field, so no task or event
        /// results.
        /// </summary>
        public void CopyTo(IMcAttribGauges destination)
        {
            if (destination == null) return;
            var destinationObj = (McAttribGauges)destination;
            
            destinationObj._hasClientData = _hasClientData;
            
            // Each catalog item is copied into a new object and appended to the destination's
            // lists.
            this._dalranixData.CopyTo(destinationObj._dalranixData);
            this._clientData.CopyTo(destinationObj._clientData);
        }

        #region Serialization

        /// <summary>
        /// Catalog holder: the NP resolution plus the three lists built by the reader constructor.
        /// </summary>
        internal class DalranixMcData
        {
            public double npResolution;
            public List<McAttribGaugesItem> gaugesList = new();
            public List<McAttribGaugesDensityItem> gaugesDensityList = new();
            public List<McAttribGaugesNeedleHookItem> gaugesNeedleHookList = new();

            public void CopyTo(DalranixMcData target)
            {
                target.npResolution = npResolution;

                foreach (var item in gaugesList)
                {
                    McAttribGaugesItem subItem = new McAttribGaugesItem();
                    item.CopyTo(subItem);
                    target.gaugesList.Add(subItem);
                }

                foreach (var item in gaugesDensityList)
                {
                    McAttribGaugesDensityItem subItem = new McAttribGaugesDensityItem();
                    item.CopyTo(subItem);
                    target.gaugesDensityList.Add(subItem);
                }

                foreach (var item in gaugesNeedleHookList)
                {
                    McAttribGaugesNeedleHookItem subItem = new McAttribGaugesNeedleHookItem();
                    item.CopyTo(subItem);
                    target.gaugesNeedleHookList.Add(subItem);
                }
            }
        }

        /// <summary>
        /// User selection. Both ids refer to GaugeId values in the catalog.
        /// </summary>
        internal class ClientMcData
        {
            public int gaugeId;
            public int needleHookGaugeId;
            
            public void CopyTo(ClientMcData target)
            {
                target.gaugeId = gaugeId;
                target.needleHookGaugeId = needleHookGaugeId;    
            }
        }

        #endregion
        #region Save
        /// <summary>
        /// The schema gives the version to write for dataset205. A value of -1 skips the object, 1
        /// is the only supported layout, and anything else throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset205];
            
            if (version == -1)
            {
                return null;
            }

            
            if (version != 1)
            {
                throw new VersionNotFoundException(GetType().FullName + @": " + version);
            }

            // Without client data nothing is written, so the defaults taken from the machine
            // database are never persisted.
            if(HasClientData)
            {
                targetNode.SetAttributeValue("v", version);
                targetNode.SetAttributeValue("a0", _clientData.gaugeId);
                targetNode.SetAttributeValue("a1", _clientData.needleHookGaugeId);
            }

            // Returns the node only if it now has attributes or child elements, and null
            // otherwise.
            return targetNode.HasAttributes | targetNode.HasElements ? targetNode : null;
        }

        #endregion

        #region Load
        /// <summary>
        /// Returns false only when the node has no version attribute. An unsupported version is
        /// reported but still returns true, without reading any values.
        /// </summary>
        public bool Load(YElement node)
        {
            int version = node.VersionAttribute();
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            if (version != 1)
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return true;
            }

            // Walks the node's attributes. The version attribute is skipped, a0 and a1 fill the
            // selection, an unparsable value is reported and skipped, and an unknown attribute
            // only produces a warning.
            for (XmlKind a = node.AttribIteratorXmlKindFirst(); a != XmlKind.Unknown; a = node.AttribIteratorXmlKindNext())
            {
                switch (a)
                {
                    case XmlKind.AttributeVersion:
                        break;
                    case XmlKind.AttributeA0:
                        if (!node.AttribIteratorValue(out byte gaugeIdTmp))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                            break;
                        }
                        // Stored through the field, so no task or event is made for the id itself.
                        // Only the HasClientData change goes through its property.
                        _clientData.gaugeId = gaugeIdTmp;
                        HasClientData = true;
                        break;
                    case XmlKind.AttributeA1:
                        if (!node.AttribIteratorValue(out int needleHookGaugeIdTmp))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, a, FileReport.ErrorType.InvalidValue, false);
                            break;
                        }
                        _clientData.needleHookGaugeId = needleHookGaugeIdTmp;
                        HasClientData = true;
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, a, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
            return true;
        }

        #endregion        
    }
}
