/*
 * Describes one region of a module state: a key, kind, sort index and optional own color. Rows are
 * not stored in the region; membership is found by matching each row's RegionOrSinglePatternKey to
 * the region key. Every setter that changes a value records an undo task with old and new values,
 * marks the owning module state modified and raises Changed. Process replays those tasks through
 * the same setters. Save writes version 3 attributes. Load reads them, can stamp a span of rows
 * with the key from stored start and end row ids, and registers the key with the owner. A nested
 * converter maps region kinds to fixed GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;

// ReSharper disable once CheckNamespace
namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// You can use region merging by filling a range of rows with the regionKey.
    /// Or you can define explicit regions with the definition in the data context of the module.
    /// - use regionKey==0 to separate regions
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{RegionKind} ({Key})")]
    internal class ModuleRegionData : IModuleRegionData, IDataContractRef
    {
        /// <summary>
        /// Changed through the setter; Load writes it directly, bypassing transactions and events.
        /// </summary>
        private ModuleRegionKind regionKind;
        /// <summary>
        /// May be null, as Clone passes null. The Color getter, NrOfRows, Rows and Load dereference
        /// it without a null check.
        /// </summary>
        private ModuleStateData moduleState;

        protected Phx.Components.Data.Key16 key;
        /// <summary>
        /// A new region starts with sort index 1; a region node written by SaveAsKe stores 0.
        /// </summary>
        protected int sortIndex = 1;

        /// <summary>
        /// Null means the region has no color of its own, and the getter falls back to the module's
        /// metadata color.
        /// </summary>
        private Phx.Components.Data.DataColor color;

        /// <summary>
        /// Handlers of Changed are kept in this WeakEvent rather than in a delegate field.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent changedEvent = new Phx.Components.Infrastructure.WeakEvent();

        #region public events

        /// <summary>
        /// Raised with the property identifier after each setter that actually changed a value.
        /// </summary>
        public event System.EventHandler<EventArgs<ModuleRegionDataProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        #endregion public events

        #region public properties

        IModuleStateData IModuleRegionData.ModuleStateData => moduleState;

        /// <summary>
        /// Assigning only replaces the owner; the key obtained from the previous owner at
        /// construction is kept.
        /// </summary>
        internal ModuleStateData ModuleStateData
        {
            get => moduleState;
            set => moduleState = value;
        }

        public ModuleRegionKind RegionKind
        {
            get { return regionKind; }
            // An equal value is a no-op, with no transaction task, no modified flag and no event.
            // The task is added before the assignment so it captures the old value.
            set
            {
                if (regionKind != value)
                {
                    AddTransactionTask(regionKind, value, ModuleRegionDataProperties.RegionKind);
                    regionKind = value;
                    moduleState?.SetModified();

                    FireChangedEvent(ModuleRegionDataProperties.RegionKind);
                }
            }
        }

        /// <summary>
        /// Has no effect when the region has no owner.
        /// </summary>
        public void SetModified()
        {
            moduleState?.SetModified();
        }

        public Phx.Components.Data.Key16 Key
        {
            get { return key; }
            // Equality is by the underlying Key value. Rows are not relabelled: after changing key
            // 3 to 5, Rows and NrOfRows match only rows already carrying 5.
            set
            {
                if (key.Key != value.Key)
                {
                    AddTransactionTask(key, value, ModuleRegionDataProperties.Key);
                    key = value;
                    moduleState?.SetModified();

                    FireChangedEvent(ModuleRegionDataProperties.Key);
                }
            }
        }

        public int SortIndex
        {
            get { return sortIndex; }
            set
            {
                if (sortIndex != value)
                {
                    AddTransactionTask(sortIndex, value, ModuleRegionDataProperties.SortIndex);
                    sortIndex = value;
                    moduleState?.SetModified();

                    FireChangedEvent(ModuleRegionDataProperties.SortIndex);
                }
            }
        }

        public Phx.Components.Data.DataColor Color
        {
            // Without an own color this returns the owning module's metadata color, since the
            // switch has only a default case; it needs a non-null owner.
            get
            {
                if (color == null)
                {
                    var baseColor = moduleState.Module.MetaData.Color;
                    switch (RegionKind)
                    {
                        // other version: case ModuleRegionKind.Standard1x1L1Left: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 1);
                        // other version: case ModuleRegionKind.Standard1x1L2Left: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 2);
                        // other version: case ModuleRegionKind.Standard1x1L3Left: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 3);
                        // other version: case ModuleRegionKind.Standard1x1L1Right: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 4);
                        // other version: case ModuleRegionKind.Standard1x1L2Right: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 5);
                        // other version: case ModuleRegionKind.Standard1x1L3Right: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 6);
                        // other version: case ModuleRegionKind.Standard1x1L4Right: (no such kind here)
                            // return DataColor.GetRgbColorForSubColor(baseColor.Color, 7);
                        default:
                            return baseColor;
                    }
                }

                return color;
            }
            set
            {
                if (color != value)
                {
                    // For RegionStandardLeft the value goes to the module's metadata color instead
                    // of this field, without a transaction task or Changed event from this region.
                    // The getter then reads it back from the module while the own color stays
                    // null.
                    if (regionKind != ModuleRegionKind.RegionStandardLeft)
                    {
                        AddTransactionTask(color, value, ModuleRegionDataProperties.Color);
                        color = value;
                        moduleState?.SetModified();

                        FireChangedEvent(ModuleRegionDataProperties.Color);
                    }
                    else
                    {
                        moduleState.Module.MetaData.Color = value;
                    }
                }
            }
        }

        /// <summary>
        /// Scans all rows of the owner on each call. With row keys 1, 2, 1 and region key 1, the
        /// count is 2.
        /// </summary>
        public int NrOfRows => moduleState.Rows.Count(a => a.RegionOrSinglePatternKey.Key == key.Key);

        #endregion public properties

        #region Construction

        /// <summary>
        /// The key comes from the owner's GetUniqueRegionKey; a null owner gives Key16.Empty.
        /// </summary>
        public ModuleRegionData(ModuleStateData moduleState)
        {
            this.moduleState = moduleState;
            this.key = moduleState?.GetUniqueRegionKey() ?? Key16.Empty;
        }

        #endregion Construction

        #region copying

        void IModuleRegionData.CopyTo(IModuleRegionData targetRegion)
        {
            // The cast throws InvalidCastException for any other IModuleRegionData implementation.
            this.CopyTo((ModuleRegionData)targetRegion);
        }

        /// <summary>
        /// Copies through the target's setters, so each changed value records a task and raises an
        /// event on the target. Kind is set before Color because the Color setter chooses its
        /// target by kind. A null own color leaves the target's color unchanged.
        /// </summary>
        internal void CopyTo([NotNull]ModuleRegionData targetRegion)
        {
            targetRegion.Key = key;
            targetRegion.RegionKind = regionKind;
            targetRegion.SortIndex = sortIndex;
            if (color != null) { targetRegion.Color = color; }
        }

        /// <summary>
        /// The clone has no owner, so its key starts empty until CopyTo overwrites it, and
        /// owner-dependent members need ModuleStateData set first.
        /// </summary>
        internal ModuleRegionData Clone()
        {
            var returnData = new Phx.Components.Data.PatternData.State.ModuleRegionData(null);
            CopyTo(returnData);
            return returnData;
        }

        #endregion copying

        #region interface IModuleRegionData

        public IRowData FirstRow => Rows.FirstOrDefault();

        /// <summary>
        /// Enumerates every matching row to reach the last; null when no row carries the key.
        /// </summary>
        public IRowData LastRow => Rows.LastOrDefault();

        /// <summary>
        /// A lazy iterator evaluated against the owner's current rows on each enumeration, yielding
        /// matches in the owner's row order.
        /// </summary>
        public IEnumerable<IRowData> Rows
        {
            get
            {
                foreach (var row in moduleState.Rows)
                {
                    if (row.RegionOrSinglePatternKey.Key == Key.Key)
                    {
                        yield return row;
                    }
                }
            }
        }

        #endregion interface IModuleRegionData


        private void FireChangedEvent(ModuleRegionDataProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<ModuleRegionDataProperties>(property));
        }

        #region Transaction

        #region IDataContract Implementation

        /// <summary>
        /// Replays an undo or redo task by assigning OldValue for Undo and NewValue otherwise
        /// through the setters. Tasks whose property is not a ModuleRegionDataProperties are
        /// ignored, and unlisted values of that enum throw.
        /// </summary>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            var propertyCo = dataTaskRef.Property;
            switch (propertyCo)
            {
                case ModuleRegionDataProperties regionDataProperty:
                    switch (regionDataProperty)
                    {
                        case ModuleRegionDataProperties.Key:
                            Key = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        case ModuleRegionDataProperties.SortIndex:
                            SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                            break;
                        case ModuleRegionDataProperties.RegionKind:
                            RegionKind = processType == ProcessType.Undo ? ((IDataTaskRef<ModuleRegionKind>)dataTaskRef).OldValue : ((IDataTaskRef<ModuleRegionKind>)dataTaskRef).NewValue;
                            break;
                        case ModuleRegionDataProperties.Color:
                            Color = processType == ProcessType.Undo ? ((IDataTaskRef<DataColor>)dataTaskRef).OldValue : ((IDataTaskRef<DataColor>)dataTaskRef).NewValue;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
            }
        }

        /// <summary>
        /// Does nothing when no transaction manager instance exists.
        /// </summary>
        protected void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            Phx.Components.Data.PatternData.TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        #endregion  IDataContract Implementation

        #region Load / Save

        // Suppress Converter dataset097 because this class can be saved only together with its owning 
        // ModuleStateData, so there is no need for a versioning converter

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The dataset098 schema entry selects the layout; -1 means not stored and returns
            // null.
            var versionStoreSchema = schema[StorageDataIdentifier.dataset098];
            if (versionStoreSchema != -1)
            {
                switch (versionStoreSchema)
                {
                    case 3:
                        targetNode.SetAttributeValue("t1", regionKind);
                        // The key is written as its integer value; the color is written as hex
                        // only when the region has its own color.
                        targetNode.SetAttributeValue("m3", (int)key.Key);
                        targetNode.SetAttributeValue("m4", sortIndex);
                        if (color != null)
                        {
                            targetNode.SetAttributeValue("m5", color.ToHex());
                        }

                        // Set last; with at least three attributes already present, the node is
                        // always returned for version 3.
                        targetNode.SetAttributeValue("v", versionStoreSchema);
                        break;
                    default:
                        throw new VersionNotFoundException(GetType().FullName + ": " + versionStoreSchema);
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        /// <summary>
        /// Only a bad key or sort index aborts with false. Other bad attributes are reported, and
        /// loading continues.
        /// </summary>
        public bool Load(YElement node)
        {
            var versionLoadSchema = node.VersionAttribute();
            // uint.MaxValue marks a row id that was not present in the node.
            uint topRowId = uint.MaxValue;
            uint bottomRowId = uint.MaxValue;
            if (versionLoadSchema != -1)
            {
                switch (versionLoadSchema)
                {
                    case 3:
                        for (var attribIter = node.AttribIteratorXmlKindFirst(); (int)attribIter != -1; attribIter = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribIter)
                            {
                                case XmlKind.XmlKind_DataRegion_Color_Removed:
                                    break;
                                case XmlKind.XmlKind_DataRegion_Color:
                                    // An unparsable color is reported and the color field is left
                                    // unchanged.
                                    if (node.AttribIteratorValue(out string value))
                                    {
                                        try
                                        {
                                            this.color = new DataColor(value);
                                        }
                                        catch (Exception)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                        }
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                    }

                                    break;
                                case XmlKind.XmlKind_Region_Kind:
                                    // Enum.TryParse writes straight into the field, bypassing the
                                    // setter; on failure it leaves regionKind at the enum's
                                    // default value.
                                    if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out regionKind))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.XmlKind_DataRegion_StartRow_UID:
                                    if (!node.AttribIteratorValue(out topRowId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.XmlKind_DataRegion_EndRow_UID:
                                    if (!node.AttribIteratorValue(out bottomRowId))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                    }
                                    break;
                                case XmlKind.XmlKind_Region_Key:
                                    if (!node.AttribIteratorValue(out value) || !Key16.TryParse(value, out this.key))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue, true);
                                        return false;
                                    }
                                    break;
                                case XmlKind.XmlKind_Region_SortIndex:
                                    if (!node.AttribIteratorValue(out sortIndex))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue, true);
                                        return false;
                                    }
                                    break;
                                // Parsed like the color attribute; whichever of the two comes
                                // later overwrites the field.
                                case XmlKind.XmlKind_Region_End_Color:
                                    if (node.AttribIteratorValue(out value))
                                    {
                                        try
                                        {
                                            this.color = new DataColor(value);
                                        }
                                        catch (Exception)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                        }
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribIter, FileReport.ErrorType.InvalidValue);
                                    }

                                    break;
                                default:
                                    // Unknown attributes only produce a warning.
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Stamping needs both row ids. A uid the owner does not resolve gives -1
                        // and skips the span. Top index 2 and bottom index 4 stamp rows 2, 3 and
                        // 4; top above bottom stamps nothing.
                        if (topRowId != uint.MaxValue && bottomRowId != uint.MaxValue)
                        {
                            var topRow = moduleState.GetRowByUid(topRowId)?.RowIndex ?? -1;
                            var bottomRow = moduleState.GetRowByUid(bottomRowId)?.RowIndex ?? -1;
                            if (topRow >= 0 && bottomRow >= 0)
                            {
                                for (int rowIter = topRow; rowIter <= bottomRow; ++rowIter)
                                {
                                    var row = moduleState.GetRowByIndex(rowIter);
                                    row.RegionOrSinglePatternKey = key;
                                }
                            }
                        }

                        // Registers the loaded key with the owner; this runs whether or not a row
                        // span was stamped.
                        moduleState.AddUniqueRegionKey(this.Key);
                        break;
                    default:
                        // An unsupported version is reported, yet the method still returns true.
                        FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                        break;
                }
            }
            else
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            return true;
        }

        internal static class ModuleRegionConverterFromOldFormat
        {
            #region internal field

            static readonly Guid RegionIdStandardLeft = new Guid("{C56C2069-05A3-424D-8598-E3B620957407}");
            static readonly Guid RegionIdStandardRight = new Guid("{5BDFCDC4-CC9F-44A2-B983-8B3664509242}");
            static readonly Guid RegionId1x1L1Left = new Guid("{EEB3FE66-126B-46A5-8333-18621290A552}");
            static readonly Guid RegionId1x1L1Right = new Guid("{D9B408CF-FE2F-4F66-9204-99A23B9C9DAE}");
            
            #endregion internal field

            #region internal properties

            static readonly System.Collections.Generic.Dictionary<ModuleRegionKind, Guid> resolver;

            #endregion internal properties
            /// <summary>
            /// Fills the resolver with a single entry, mapping RegionStandardLeft to its GUID.
            /// </summary>
            static ModuleRegionConverterFromOldFormat()
            {
                resolver = new System.Collections.Generic.Dictionary<ModuleRegionKind, Guid>();
                resolver[ModuleRegionKind.RegionStandardLeft] = RegionIdStandardLeft;
                // resolver[ModuleRegionKind.Standard1x1L1Left] = RegionIdStandardRight; (other version: ModuleRegionKind holds no Standard1x1L1Left..L3Left)
                // resolver[ModuleRegionKind.Standard1x1L2Left] = RegionId1x1L1Left;
                // resolver[ModuleRegionKind.Standard1x1L3Left] = RegionId1x1L1Right;
            }

            #region internal methods

            internal static Guid ResolveRegion(ModuleRegionKind regionKind)
            {
                // The indexer throws KeyNotFoundException for any kind without an entry.
                return resolver[regionKind];
            }

            internal static ModuleRegionKind ResolveRegion(Guid regionId)
            {
                // First throws InvalidOperationException when no entry holds the given GUID.
                return resolver.First(item => item.Value == regionId).Key;
            }

            #endregion internal methods
        }

        #endregion Load / Save

        #endregion Transaction
    }
}
