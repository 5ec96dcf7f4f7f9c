/*
 * Holds the design layer of a single knitting pattern: its needle and row grid, plus an optional
 * finishing layer and an optional filter layer that are kept the same size as that grid. Every row
 * and needle insert, duplicate or remove is applied to the finishing layer first and then to the
 * base grid, so the two stay aligned by index. The finishing layer is recorded for undo and redo
 * through AddTransactionTask and Process, while the filter layer is swapped without an undo task.
 * Edits mark the technic state and the knit program as out of date and mark the design thumbnail
 * dirty. Save and Load persist the base grid, the finishing layer and a row counter in versioned
 * XML nodes.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Config;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Native.NativeExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media.Imaging;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.State
{

    /// <summary>
    /// Shows the pattern name in the debugger, matching ToString.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("DesignState: {SinglePattern.Name}")]
    internal class DesignStateData : SinglePatternStateDataBase, IDesignStateData
    {
        /// <summary>
        /// Stored through the NumberInsertedRowsByStart property, saved as attribute "a0" when
        /// non-zero and read back from version 6 nodes.
        /// </summary>
        private ushort numberInsertedRowsByStart;
        /// <summary>
        /// Optional filter layer with the same needle and row count as this grid; null when no
        /// filter exists.
        /// </summary>
        private DesignFilterStateData filterState;
        /// <summary>
        /// Optional finishing layer kept in step with this grid by the row and needle overrides
        /// below; null when absent.
        /// </summary>
        private FinishingStateData finishingState;

        /// <summary>
        /// The colour and raster-view settings helper receives this instance, so it works on this
        /// state's data.
        /// </summary>
        public DesignStateData(SinglePatternData singlePattern) : base(singlePattern)
        {
            colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
        }

        public override StateKind StateKind => StateKind.Design;
        public override string ToString() => "DesignState: " + SinglePattern.Name;

        public override BitmapSource CreateColorThumbnail(Dimension<int> thumbnailDimension)
        {
            // The thumbnail builder is resolved from the dependency container on each call, and
            // the requested width and height are passed to it.
            return DependencyInjectionFactory.GetInstance<IStateColorThumbnail>().CreateDesignThumbnail(this, thumbnailDimension.Width, thumbnailDimension.Height);
        }

        public override void SetModified()
        {
            // Changes made while a file is loading or a pattern is being cloned are not counted as
            // modifications, so reading data does not mark anything out of date.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                base.SetModified();
                if (SinglePattern.TechnicState != null)
                {
                    // The technic state and the knit program are built from the design, so any
                    // design edit marks both as needing regeneration; the technic state may not
                    // exist yet, hence the null check.
                    SinglePattern.TechnicState.IsOutOfDate = true;
                }
                SinglePattern.KnitProgram.IsKnitProgramOutOfDate = true;
            }
        }

        [Obsolete("Info wird jetzt an Reihen gespeichert")]
        public ushort NumberInsertedRowsByStart
        {
            get { return numberInsertedRowsByStart; }
            set
            {
                // Setting the same value again records no undo task and fires no event.
                if (numberInsertedRowsByStart != value)
                {
                    // The undo task is recorded before the field changes, so it still captures the
                    // old value; Process replays it on undo and redo.
                    AddTransactionTask(numberInsertedRowsByStart, value, DesignStateDataProperties.NumberInsertedRowsByStart);
                    numberInsertedRowsByStart = value;
                    FireChangedEvent(DesignStateDataProperties.NumberInsertedRowsByStart);
                }
            }
        }

        #region TransactionClient

        public override void UpdateTransactionClient()
        {
            // Only needle actions and colour indices on either bed change what the thumbnail
            // shows, so edits to other needle data kinds leave it valid.
            if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.NeedleDataChanged) == StateDataChangedMessage.ChangeKind.NeedleDataChanged)
            {
                bool visibleDataChanged = false;
                foreach (var dataKind in changeReport.ChangedNeedleData)
                {
                    switch (dataKind)
                    {
                        case NeedleDataKind.NeedleActionFront:
                        case NeedleDataKind.NeedleActionRear:
                        case NeedleDataKind.ColorIndexFront:
                        case NeedleDataKind.ColorIndexRear:
                        // other version: case NeedleDataKind.PlatingInfo: (no such kind here)
                            visibleDataChanged = true;
                            break;
                    }
                }
                if (visibleDataChanged)
                {
                    SinglePattern.DesignStateThumbnail.SetDirty();
                }
            }
            else if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.SizeChanged) == StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                SinglePattern.DesignStateThumbnail.SetDirty();
            }

            // The base update runs after the thumbnail check.
            base.UpdateTransactionClient();
        }

        #endregion

        public override void OptimizeMemoryOfNeedleData()
        {
            // Memory optimisation of the needle data is left to the base class; Save calls this
            // method before writing.
            base.OptimizeMemoryOfNeedleData();
            foreach (var rowData in this.rows)
            {
                // other version: rowData.Set(NeedleDataKind.MotifsFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.MotifsRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.StitchWeightedFrontPass, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.ColoredTransferFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.ColoredTransferRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.NuanceFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.NuanceRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.Instructions, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.ClusterFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.ClusterRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.FingerFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.FingerRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.IntarsiaFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.IntarsiaRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.HandknitFront, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.HandknitRear, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.FeedPlattingInfo, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.HandPlattingInfo, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.And, null); (no such kind here, so nothing to clear)
                // other version: rowData.Set(NeedleDataKind.ShaftingHandknitData, null); (no such kind here, so nothing to clear)
            }
        }

        /// <summary>
        /// Renumbers rows one-based from the given index to the end; for example, fromRowIndex 3
        /// gives rows 3, 4, 5 the visual numbers 4, 5, 6.
        /// </summary>
        public override void UpdateVisualRowNumbers(int fromRowIndex)
        {
            for (var i = fromRowIndex; i < rows.Count; i++)
            {
                rows[i].VisualRowNumber = i + 1;
            }
        }

        /// <summary>
        /// Collects each control data kind that carries a real, non-automatic value anywhere in the
        /// design: in its rows, in the state defaults, in rastered pending forms and in the
        /// finishing layer. Each kind appears at most once, in the order first found. Returns null
        /// when the grid has no rows yet.
        /// </summary>
        public override ControlDataKind[] GetUsedKindsOfControlDataWithoutEmpty
        {
            get
            {
                if (rows == null)
                {
                    return null;
                }

                List<ControlDataKind> usedKindsOfControlData = new List<ControlDataKind>();
                foreach (IRowData rowData in rows)
                {
                    foreach (ControlDataKind kind in rowData.UsedControlData)
                    {
                        // Transparent values count as empty and are skipped, as are kinds already
                        // collected.
                        if (usedKindsOfControlData.Contains(kind) || rowData.GetOrDefault(kind).IsTransparent)
                        {
                            continue;
                        }

                        // A kind is kept only when its row value is not automatic.
                        if (false /* kind == ControlDataKind.StartFrontAt: other version, no such member here */ || !rowData.GetOrDefault(kind).IsAuto)
                        {
                            usedKindsOfControlData.Add(kind);
                        }
                    }
                }

                // State-wide defaults add the kinds that no row has already supplied; null,
                // transparent and automatic defaults are ignored.
                foreach (ControlDataBase defaultControlData in defaultControlDataOfState.Defaults.Values)
                {
                    if (defaultControlData == null || defaultControlData.IsTransparent || usedKindsOfControlData.Contains(defaultControlData.Kind))
                    {
                        continue;
                    }

                    if (false /* defaultControlData.Kind == ControlDataKind.StartFrontAt: other version, no such member here */ || !defaultControlData.IsAuto)
                    {
                        usedKindsOfControlData.Add(defaultControlData.Kind);
                    }
                }

                // The finishing layer's rows are scanned inside this loop, so they are considered
                // only when the pattern has at least one pending form; further passes add nothing
                // new because of the duplicate check.
                foreach (PendingFormData pendingForm in SinglePattern.PendingForms)
                {
                    if (pendingForm.RasteredForm != null)
                    {
                        AddUsedNonAutoKinds(usedKindsOfControlData, pendingForm.RasteredForm.StateData.Rows);
                    }
                    if (finishingState != null)
                    {
                        AddUsedNonAutoKinds(usedKindsOfControlData, finishingState.Rows);
                    }
                }

                return usedKindsOfControlData.ToArray();
            }
        }

        /// <summary>
        /// Adds each kind used in the given rows whose value is neither automatic nor transparent
        /// and not yet listed, keeping the list free of duplicates.
        /// </summary>
        private static void AddUsedNonAutoKinds(List<ControlDataKind> usedKindsOfControlData, IEnumerable<IRowData> sourceRows)
        {
            foreach (IRowData rowData in sourceRows)
            {
                foreach (ControlDataKind kind in rowData.UsedControlData)
                {
                    if (!usedKindsOfControlData.Contains(kind) &&
                        !rowData.GetOrDefault(kind).IsAuto &&
                        !rowData.GetOrDefault(kind).IsTransparent)
                    {
                        usedKindsOfControlData.Add(kind);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the anchor of the first pending form when its anchor column or row was among the
        /// removed ones, then lets the base class handle the size change. Only the first pending
        /// form is relocated.
        /// </summary>
        internal override void OnSizeChanged(StateSizeChangedArgument stateSizeChangedArgument)
        {
            PendingFormData pendingForm = SinglePattern.PendingForms.FirstOrDefault();
            if (pendingForm != null)
            {
                IColumnData newColumn = pendingForm.ColumnOfAnchor;
                IRowData newRow = pendingForm.RowOfAnchor;

                if (stateSizeChangedArgument.OldColumns?.Contains(pendingForm.ColumnOfAnchor) == true)
                {
                    // The new index is the old anchor index minus the number of removed columns
                    // that lay before it. Example: anchor at 10 with columns 4, 5 and 10 removed
                    // gives 10 - 2 = 8; if only 7 needles remain, Math.Min clamps it to 6.
                    int numberOfColumnsBeforeAnchor = stateSizeChangedArgument.OldColumns?.Count(a => a.ColumnIndex < pendingForm.ColumnIndexOfAnchor) ?? 0;
                    int anchorColumnIndex = Math.Min(NrOfNeedles - 1, pendingForm.ColumnIndexOfAnchor - numberOfColumnsBeforeAnchor);
                    newColumn = GetColumnByIndex(anchorColumnIndex);
                }

                if (stateSizeChangedArgument.OldRows?.Contains(pendingForm.RowOfAnchor) == true)
                {
                    // Rows use the same rule: removed rows 1 and 2 before an anchor row at 5 (row
                    // 5 itself removed too) move the anchor to row 3, clamped to the last
                    // remaining row.
                    int numberOfRowsBeforeAnchor = stateSizeChangedArgument.OldRows?.Count(a => a.RowIndex < pendingForm.RowIndexOfAnchor) ?? 0;
                    int anchorRowIndex = Math.Min(NrOfRows - 1, pendingForm.RowIndexOfAnchor - numberOfRowsBeforeAnchor);
                    newRow = GetRowByIndex(anchorRowIndex);
                }

                // The form is relocated even when neither anchor was removed, in which case it
                // keeps its previous column and row.
                pendingForm.SetLocation(newColumn, newRow);
            }

            // The pending-form anchor is updated before the base class handles the size change.
            base.OnSizeChanged(stateSizeChangedArgument);
        }

        public override void CopyContent(IStateDataBase targetStateContract, bool withRows)
        {
            // The base copies the shared grid content; the finishing layer is copied only when the
            // target is also a design state.
            base.CopyContent(targetStateContract, withRows);
            if (targetStateContract is DesignStateData targetState)
            {
                if (finishingState != null)
                {
                    // The target first gets a fresh finishing layer sized to its own grid, which
                    // this layer's content is then copied into.
                    targetState.CreateFinishingState();
                    finishingState.CopyContent(targetState.FinishingState, withRows);
                }
            }
        }

        #region helper methods

        private void FireChangedEvent(DesignStateDataProperties property)
        {
            // Listeners receive the enum member's name as the property name.
            propertyChangedEvent.FireEvent(this, new EventArgs<string>(property.ToString()));
        }

        #endregion

        #region IDesignFilterStateData

        /// <summary>
        /// The interface exposes the filter layer read-only; the internal property below is the one
        /// that changes it.
        /// </summary>
        IDesignFilterStateData IDesignStateData.DesignFilterState
        {
            get { return filterState; }
        }

        [CanBeNull]
        internal DesignFilterStateData DesignFilterState
        {
            get => filterState;
            set
            {
                // The filter layer is swapped without an undo task; listeners are notified only
                // when the reference actually changes.
                if (filterState != value)
                {
                    filterState = value;
                    FireChangedEvent(DesignStateDataProperties.DesignFilterState);
                }
            }
        }

        /// <summary>
        /// The filter layer is sized to the current grid and uses empty colors as defaults. It is set
        /// without an undo task.
        /// </summary>
        public void CreateDesignFilterState()
        {
            // Empty colour keys on both beds serve as the filter's defaults.
            var newFilterState = new DesignFilterStateData(this)
            {
                DefaultNeedleData =
                {
                    // DefaultNeedleActionFrontValue = NeedleActionId.UserDefinedGray, (other version: NeedleActionId holds no UserDefinedGray)
                    // DefaultNeedleActionRearValue = NeedleActionId.UserDefinedGray, (other version: NeedleActionId holds no UserDefinedGray)
                    DefaultColorIndexFrontValue = Key16.Empty,
                    DefaultColorIndexRearValue = Key16.Empty,
                }
            };
            
            // The filter is sized to the current needle and row count before it is attached, so
            // listeners see a complete layer.
            newFilterState.CreateStateData(NrOfNeedles, NrOfRows);
            DesignFilterState = newFilterState;
            DesignFilterState.IsUndoAbility = true;
        }

        /// <summary>
        /// Builds the same kind of filter layer as CreateDesignFilterState but does not attach it
        /// to this state, and turns its undo ability off. The caller owns the returned layer.
        /// </summary>
        public IDesignFilterStateData CreateUnattachedDesignFilterState()
        {
            var newFilterState = new DesignFilterStateData(this)
            {
                DefaultNeedleData =
                {
                    // DefaultNeedleActionFrontValue = NeedleActionId.UserDefinedGray, (other version: NeedleActionId holds no UserDefinedGray)
                    // DefaultNeedleActionRearValue = NeedleActionId.UserDefinedGray, (other version: NeedleActionId holds no UserDefinedGray)
                    DefaultColorIndexFrontValue = Key16.Empty,
                    DefaultColorIndexRearValue = Key16.Empty,
                }
            };
            newFilterState.CreateStateData(NrOfNeedles, NrOfRows);
            newFilterState.IsUndoAbility = false;
            return newFilterState;
        }

        /// <summary>
        /// Detaching fires a change event but, unlike RemoveFinishingState, does not call
        /// SetModified.
        /// </summary>
        public void RemoveDesignFilterState()
        {
            if (DesignFilterState != null)
            {
                DesignFilterState = null;
            }
        }

        public override IMachineData FindMachineData()
        {
            // Returns null when the project has no pattern collection.
            return PatternProject.PatternCollection?.MachineData;
        }

        public override IConfigurationData FindConfigurationData()
        {
            return SinglePattern.Configuration;
        }

        public override IModuleCollection FindModulesDataPresenter()
        {
            return PatternProject.ModuleCollection;
        }

        public override IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return PatternProject.ColorArrangementCollection;
        }

        public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return PatternProject.ModuleArrangementCollection;
        }
        #endregion
        
        #region Direct.Add

        /// <summary>
        /// The interface exposes the finishing layer read-only; the internal property below changes
        /// it and records undo.
        /// </summary>
        IFinishingStateData IDesignStateData.FinishingState
        {
            get { return finishingState; }
        }

        [CanBeNull]
        internal FinishingStateData FinishingState
        {
            get { return finishingState; }
            set
            {
                if (finishingState != value)
                {
                    // The undo task stores the old and new layer objects, so undo restores the
                    // same instance rather than a copy.
                    AddTransactionTask(finishingState, value, DesignStateDataProperties.FinishingState);
                    
                    if (finishingState != null)
                    {
                        // The used-information tree is re-linked, so only the current finishing
                        // layer's usage is counted as a child of the pattern.
                        SinglePattern.UsedInformation.RemoveChild(finishingState.UsedInformation);
                    }

                    finishingState = value;

                    if (finishingState != null)
                    {
                        SinglePattern.UsedInformation.AddChild(finishingState.UsedInformation);
                    }

                    FireChangedEvent(DesignStateDataProperties.FinishingState);
                }
            }
        }

        /// <summary>
        /// Creates a finishing layer with empty colour keys on both beds, sizes it to the current
        /// grid and attaches it through the property, which records an undo task.
        /// </summary>
        public void CreateFinishingState()
        {
            var newFinishingState = new FinishingStateData(this);
            // newFinishingState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.UserDefinedGray; (other version: NeedleActionId holds no UserDefinedGray)
            // newFinishingState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.UserDefinedGray; (other version: NeedleActionId holds no UserDefinedGray)
            newFinishingState.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
            newFinishingState.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;

            newFinishingState.CreateStateData(NrOfNeedles, NrOfRows);
            FinishingState = newFinishingState;
            IsUndoAbility = true;
        }

        /// <summary>
        /// Detaching goes through the property, so the removal can be undone, and SetModified marks
        /// the technic state and knit program out of date.
        /// </summary>
        public void RemoveFinishingState()
        {
            if (FinishingState != null)
            {
                FinishingState = null;
                SetModified();
            }
        }

        #endregion
        #region Process

        [SuppressMessage("Component Usage", "CPS2409:Do not cast DataTaskRef to IDataTaskRef<T>", Justification = "Unknown when migrating to V2.11")]
        [SuppressMessage("Design", "CPS2543:Use of default initialized nullable", Justification = "Not relevant before NRT")]
        [SuppressMessage("Design", "CPS2558:Tunneling of nullable parameter", Justification = "Not relevant before NRT")]
        [SuppressMessage("Design", "CPS2564:Nullable value is assigned to non-nullable field", Justification = "Not relevant before NRT")]
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base handles its own properties first; this override only handles
            // DesignStateDataProperties values.
            base.Process(dataTaskRef, processType);
            Enum property = dataTaskRef.Property;

            if (property is DesignStateDataProperties dsProperty)
            {
                switch (dsProperty)
                {
                    // Undo and redo need no action here for this property.
                    case DesignStateDataProperties.NumberInsertedRowsByStart:
                        break;

                    case DesignStateDataProperties.FinishingState:
                        // Undo restores the layer held before the change and redo the one set by
                        // it; both go through the setter, so the used-information links and the
                        // change event follow.
                        FinishingState = processType == ProcessType.Undo ? ((IDataTaskRef<FinishingStateData>)dataTaskRef).OldValue : ((IDataTaskRef<FinishingStateData>)dataTaskRef).NewValue;
                        break;

                    default:
                        // Any other DesignStateDataProperties value has no undo handling here and
                        // is rejected.
                        throw new ArgumentOutOfRangeException();

                }
            }
        }

        #endregion
        #region Storage

        /// <summary>
        /// Writes this state only when the schema asks for dataset version 6; a schema value of -1
        /// means the dataset is not stored, and any other value throws VersionNotFoundException.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            const int v = 6;
            int sV = schema[StorageDataIdentifier.dataset053];
            if (sV != -1)
            {
                switch (sV)
                {
                    case v:
                        // Needle data is optimised before the base grid is written.
                        OptimizeMemoryOfNeedleData();
                        // The base grid goes into child "b" and the finishing layer, when present,
                        // into "n0"; the counter is written only when non-zero.
                        targetNode.Add(base.Save(schema, new YElement(@"b")));
                        if (finishingState != null) { targetNode.Add(finishingState.Save(schema, new YElement(@"n0"))); }
                        if (numberInsertedRowsByStart != 0) { targetNode.SetAttributeValue(@"a0", (int)numberInsertedRowsByStart); }
                        // The version attribute is written only when something else was written,
                        // so an empty node carries no version.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue(@"v", sV);
                        }
                        break;
                    default:
                        throw new VersionNotFoundException(GetType().FullName + @": " + sV);
                }

                // A node with attributes is returned to the caller; otherwise null is returned.
                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        /// <summary>
        /// Reads node versions 2 to 6. Versions 2 and 3 hold only the base grid, versions 4 and 5
        /// may add a finishing layer, and version 6 also reads the row counter from an attribute.
        /// Returns false on a missing version or a failed child load; unknown children are reported
        /// and skipped.
        /// </summary>
        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    // A missing version attribute is reported as a wrong node, and loading stops.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                    return false;
                case 2:
                {
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.Unknown; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.PatternDataNodeV01:
                                // A failed base load aborts the whole load at once.
                                if (!base.Load(element)) { return false; }
                                break;

                            default:
                                // Unexpected children are reported as errors but do not stop
                                // loading.
                                FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, ErrorType.InvalidValue);
                                break;
                        }
                    }

                    // Remove record mark messages because in design state, they have no function.
                    if (false /* EvidenceMessages.Any(message => message.ShortSign == Drawing.EvidenceMessages.RecordMarksFiveRowsBeforeNotValid): other version, no such message here */)
                    {
                        // EvidenceMessages = EvidenceMessages.Where(message => message.ShortSign != Drawing.EvidenceMessages.RecordMarksFiveRowsBeforeNotValid).ToArray(); (other version)
                    }

                    break;
                }
                case 3:
                {
                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.Unknown; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.PatternDataNodeV01:
                                if (!base.Load(element)) { return false; }
                                break;

                            default:
                                FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, ErrorType.InvalidValue);
                                break;
                        }
                    }

                    break;
                }
                case 4: case 5:
                    {
                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.Unknown; kind = node.ElementIteratorXmlKindNext(element))
                        {
                            switch (kind)
                            {
                                case XmlKind.PatternDataNodeV01:
                                    if (!base.Load(element)) { return false; }
                                    break;

                                case XmlKind.FinishingStateData:
                                    // The field is set directly, bypassing the property setter, so
                                    // loading records no undo task, fires no event and does not
                                    // link the layer's used information here.
                                    finishingState = new FinishingStateData(this);
                                    if (!finishingState.Load(element)) { return false; }
                                    break;

                                default:
                                    FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, ErrorType.InvalidValue);
                                    break;
                            }
                        }

                        break;
                    }
                case 6:
                    {
                        // Attributes are read before child elements.
                        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.Unknown; kind = node.AttribIteratorXmlKindNext())
                        {
                            switch (kind)
                            {
                                case XmlKind.ShortAttribute37:
                                    // The attribute's value is parsed straight into the field; a
                                    // value that cannot be read aborts the load.
                                    if (!node.AttribIteratorValue(out numberInsertedRowsByStart))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, kind, ErrorType.InvalidValue, true);
                                        return false;
                                    }
                                    break;

                                default:
                                    // Unknown attributes only produce a warning and are ignored.
                                    FileReportWriter.AddWarning(node.Name.LocalName, kind, WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.Unknown; kind = node.ElementIteratorXmlKindNext(element))
                        {
                            switch (kind)
                            {
                                case XmlKind.PatternDataNodeV01:
                                    if (!base.Load(element)) { return false; }
                                    break;

                                case XmlKind.FinishingStateData:
                                    finishingState = new FinishingStateData(this);
                                    if (!finishingState.Load(element)) { return false; }
                                    break;

                                default:
                                    FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, ErrorType.InvalidValue);
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    // An unsupported version is reported, but the method still returns true and
                    // leaves this state unchanged.
                    FileReportWriter.AddError(node.Name.LocalName, @"VersionAttribute", ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The file name includes the pattern key, so each pattern gets its own temporary file.
        /// </summary>
        protected override string TemporaryFileName => "DesignStateData_" + SinglePattern.Key + ".xml";

        #endregion

        #region Functions

        #region Row functions

        /// <summary>
        /// The finishing layer gets its row first, so both grids keep the same row count; only the
        /// design row is returned.
        /// </summary>
        public override IRowData AddRow()
        {
            if (FinishingState != null)
            {
                FinishingState.AddRow();
            }

            return base.AddRow();
        }

        /// <summary>
        /// The finishing layer receives the same needle insertion with the same arguments before
        /// the design grid does.
        /// </summary>
        public override void InsertNeedles(int startneedle, int count, bool insertAfter, bool copyNeedleData, bool considerRacking = false)
        {
            if (FinishingState != null)
            {
                FinishingState.InsertNeedles(startneedle, count, insertAfter, copyNeedleData, considerRacking);
            }

            base.InsertNeedles(startneedle, count, insertAfter, copyNeedleData, considerRacking);
        }

        /// <summary>
        /// The duplication is mirrored on the finishing layer; the returned columns are the design
        /// grid's only.
        /// </summary>
        public override IColumnData[] DuplicateNeedles(int srcNeedleIndex, int srcNeedleCount, int targetNeedleIndex, int insertCount, bool copyNeedleData, bool considerRacking = false)
        {
            if (FinishingState != null)
            {
                FinishingState.DuplicateNeedles(srcNeedleIndex, srcNeedleCount, targetNeedleIndex, insertCount, copyNeedleData, considerRacking);
            }

            return base.DuplicateNeedles(srcNeedleIndex, srcNeedleCount, targetNeedleIndex, insertCount, copyNeedleData, considerRacking);
        }

        /// <summary>
        /// Rows are inserted at the same index in both grids; the finishing layer's new rows are
        /// not returned.
        /// </summary>
        public override IRowData[] InsertRows(int rowIndex, int count, bool insertAbove, bool copyNeedleData, bool copyControlData)
        {
            if (FinishingState != null)
            {
                FinishingState.InsertRows(rowIndex, count, insertAbove, copyNeedleData, copyControlData);
            }

            return base.InsertRows(rowIndex, count, insertAbove, copyNeedleData, copyControlData);
        }

        /// <summary>
        /// The supplied rows belong to the design grid only, so the finishing layer gets the same
        /// number of fresh rows created by itself. Each is marked attached before insertion.
        /// </summary>
        public override void InsertRows(int rowIndex, IRowData[] newRows, bool insertAbove)
        {
            if (FinishingState != null)
            {
                IRowData[] finishingRows = new IRowData[newRows.Length];
                for (int i = 0; i < newRows.Length; i++)
                {
                    finishingRows[i] = FinishingState.CreateUnattachedRow();
                    ((RowData)finishingRows[i]).IsUnattachedRow = false;
                }
                FinishingState.InsertRows(rowIndex, finishingRows, insertAbove);
            }

            base.InsertRows(rowIndex, newRows, insertAbove);
        }

        /// <summary>
        /// The duplication is mirrored on the finishing layer at the same indices before the design
        /// grid is changed.
        /// </summary>
        public override IRowData[] DuplicateRows(int srcRowIndex, int srcRowCount, int targetRowIndex, int insertCount, bool copyNeedleData, bool copyControlData)
        {
            if (FinishingState != null)
            {
                FinishingState.DuplicateRows(srcRowIndex, srcRowCount, targetRowIndex, insertCount, copyNeedleData, copyControlData);
            }

            return base.DuplicateRows(srcRowIndex, srcRowCount, targetRowIndex, insertCount, copyNeedleData, copyControlData);
        }

        public override void RemoveNeedles(IEnumerable<IColumnData> deleteNeedles, bool considerRacking = false)
        {
            // The sequence is materialised once, so the argument is enumerated only a single time.
            IColumnData[] toDelete = deleteNeedles.ToArray();
            // This index query is deferred; it is enumerated in the finishing filter below, which
            // runs before base.RemoveNeedles.
            IEnumerable<int> needleIndexes = toDelete.Select(a => a.ColumnIndex);

            if (FinishingState != null)
            {
                // Finishing columns are matched by index, not by object, because the design
                // columns do not belong to the finishing layer.
                ColumnData[] finishingDelete = FinishingState.Columns.Where(a => needleIndexes.Contains(a.ColumnIndex)).ToArray();
                FinishingState.RemoveNeedles(finishingDelete, considerRacking);
            }

            base.RemoveNeedles(toDelete, considerRacking);
        }

        public override void RemoveRows(IEnumerable<IRowData> deleteRows)
        {
            // An array argument is reused as it is; any other sequence is copied once.
            var rows = deleteRows as IRowData[] ?? deleteRows.ToArray();
            // Row indexes are captured into an array before any removal, then used to pick the
            // matching finishing rows.
            int[] rowIndexes = rows.Select(a => a.RowIndex).ToArray();

            if (FinishingState != null)
            {
                RowData[] finishingDelete = FinishingState.Rows.Where(a => rowIndexes.Contains(a.RowIndex))
                    .ToArray();
                // The finishing rows are removed first, then the design rows, so both grids keep
                // the same row count.
                FinishingState.RemoveRows(finishingDelete);
            }

            base.RemoveRows(rows);
        }

        #endregion

        #endregion
    }
}
