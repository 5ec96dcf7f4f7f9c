using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State
{
    [DebuggerDisplay("ExpandedState: {SinglePattern.Name}")]
    internal class ExpandedStateData : SinglePatternStateDataBase, IExpandedStateData
    {
        #region compacting colors of ExpandedState ( e.g. to reduce file size by optimizing color arrangement) 

        private ExpandedStateData compactedExpandedState = null;

        /// <summary>
        /// The compact copy is built once and cached until UnloadCompactCopyOfPatternRows clears
        /// it. UpdateTransactionClient keeps it in step with later changes.
        /// </summary>
        public IExpandedStateData CreateCompactCopyOfPatternRows()
        {
            if (compactedExpandedState == null)
            {
                compactedExpandedState = new ExpandedStateData(SinglePattern);
                CreateOrUpdateCompactCopyOfPatternRows(compactedExpandedState);
            }
            return compactedExpandedState;
        }

        /// <summary>
        /// Merges all source rows that share a visual row into one target row. For each needle, the
        /// value comes from the source row with the highest CopyPriority. This relies on rows with
        /// the same VisualRowNumber being adjacent in this.rows. A visual row that appears again
        /// after a different one gets a new target row.
        /// </summary>
        private void CreateOrUpdateCompactCopyOfPatternRows(StateDataBase targetState)
        {
            // The target gets one row per visual row, not one per source row.
            targetState.CreateStateData(this.nrOfNeedles, this.NrOfVisualRows);

            var copyInstructionst = new Dictionary<int, CopyInstruction[]>();
            IRowData previousRow = null;
            int currentRow = 0;
            foreach (IRowData currentStateRow in this.rows)
            {
                bool createNewRow = false;
                if (previousRow != null)
                {
                    if (currentStateRow.VisualRowNumber != previousRow.VisualRowNumber)
                    {
                        // The target row index only advances when the visual row number changes,
                        // so consecutive rows of one visual row all feed the same target row.
                        currentRow++;
                        createNewRow = true;
                    }
                }
                else
                {
                    createNewRow = true;
                }

                if (createNewRow)
                {
                    var targetRow = targetState.GetRowByIndex(currentRow);
                    targetRow.VisualRowNumber = currentStateRow.VisualRowNumber;
                }

                // Collects the per-needle winners before anything is copied. All source rows of a
                // visual row must be weighed before the winner is known.
                CalculateCopyInstructions(currentStateRow, currentRow, copyInstructionst);

                previousRow = currentStateRow;

            }

            foreach (var (targetRowIndex, copyInstructions) in copyInstructionst)
            {
                var targetRow = targetState.GetRowByIndex(targetRowIndex);

                bool copyControlDataFromSouceRow = true;
                int rackingRearAdjustment = 0;

                for (int columnIndex = 0; columnIndex < targetState.NrOfNeedles; columnIndex++)
                {
                    // Int32.MaxValue marks a needle where no source row scored above Undefined.
                    // Such needles are skipped and keep the target's initial data.
                    if (copyInstructions[columnIndex].SourceRowIndex != Int32.MaxValue)
                    {
                        var sourceRow = this.GetRowByIndex(copyInstructions[columnIndex].SourceRowIndex);

                        // Control data and the rear racking offset are set once per target row, on
                        // its first needle that has a source row.
                        if (copyControlDataFromSouceRow)
                        {

                            //get the stitch and first copy all control data from stitch row
                            var stitchRow = this.rows.Where(r => r.VisualRowNumber == targetRow.VisualRowNumber).FirstOrDefault(r => r.IsKnitRow);
                            // The first knit row of the visual row wins for control data. Only
                            // when none exists does the source row of the first copied span supply
                            // it.
                            if (stitchRow != null)
                            {
                                CopyControlData(stitchRow, targetRow);

                                var rearRacking2 = stitchRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                                if (rearRacking2.Value.HasValue)
                                {
                                    if (rearRacking2.Value.Value != 0)
                                    {
                                        // The rear offset is the negated rear racking value. For
                                        // example, a racking of 2 reads rear needles two columns
                                        // to the left.
                                        rackingRearAdjustment = -rearRacking2.Value.Value;
                                    }
                                }
                            }
                            else
                            {
                                //now copy control data from sourceRow
                                CopyControlData(sourceRow, targetRow);

                                var rearRacking = sourceRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                                if (rearRacking.Value.HasValue)
                                {
                                    if (rearRacking.Value.Value != 0)
                                    {
                                        rackingRearAdjustment = -rearRacking.Value.Value;
                                    }
                                }
                            }

                            copyControlDataFromSouceRow = false;
                        }

                        //now find out colex span with same source row 
                        int spanWidth = 0;
                        int lastIndexOfSpan;
                        int columnIndexRear;
                        // The loop runs one past the last needle, so a span that reaches the right
                        // edge still ends. For example, source rows [5,5,7] give a first span of
                        // columns 0..1 with width 2.
                        for (lastIndexOfSpan = columnIndex + 1; lastIndexOfSpan <= targetState.NrOfNeedles; lastIndexOfSpan++)
                        {
                            if (lastIndexOfSpan == targetState.NrOfNeedles || copyInstructions[columnIndex].SourceRowIndex != copyInstructions[lastIndexOfSpan].SourceRowIndex)
                            {
                                // Steps back from the first differing (or past-the-end) column to
                                // the last column of the span.
                                lastIndexOfSpan--;
                                spanWidth = lastIndexOfSpan - columnIndex + 1;

                                // Need to copy whole need data line!
                                foreach (NeedleDataKind needleDataKind in (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)))
                                {
                                    switch (needleDataKind)
                                    {
                                        // other version: case NeedleDataKind.Index: (no such kind here)
                                            // CopyNeedleData<SymbolId>();
                                            // break;
                                        // other version: case NeedleDataKind.ColorF1: (no such kind here)
                                        // other version: case NeedleDataKind.ColorF2: (no such kind here)
                                            // CopyNeedleData<Key16>();
                                            // break;
                                        case NeedleDataKind.NeedleActionFront:
                                            CopyNeedleData<NeedleActionId>();
                                            break;
                                        // other version: case NeedleDataKind.ColorO1: (no such kind here)
                                        // other version: case NeedleDataKind.ColorO2: (no such kind here)
                                        // other version: case NeedleDataKind.ColorO3: (no such kind here)
                                            // CopyNeedleData<KeKey16>();
                                            // break;
                                        // other version: case NeedleDataKind.ColorJ: (no such kind here)
                                            // CopyNeedleData<JKey16>();
                                            // break;
                                        // other version: case NeedleDataKind.StitchLengthSecond: (no such kind here)
                                            // CopyNeedleData<StitchLengthSecondKind>();
                                            // break;
                                        // other version: case NeedleDataKind.StitchLength: (no such kind here)
                                        case NeedleDataKind.StitchLengthIndexRear:
                                        // other version: case NeedleDataKind.StitchLengthExtra1: (no such kind here)
                                        // other version: case NeedleDataKind.StitchLengthExtra2: (no such kind here)
                                        // other version: case NeedleDataKind.StitchLengthExtra3: (no such kind here)
                                            CopyNeedleData<ushort>();
                                            break;
                                        // other version: case NeedleDataKind.MarkerSeries: (no such kind here)
                                        // other version: case NeedleDataKind.MarkerSeries2: (no such kind here)
                                            // CopyNeedleData<FormFlags>();
                                            // break;
                                        // other version: case NeedleDataKind.Synch: (no such kind here)
                                            // CopyNeedleData<SelectionKind>();
                                            // break;
                                        // other version: case NeedleDataKind.Color: (no such kind here)
                                            // CopyNeedleData<uint>();
                                            // break;
                                        // other version: case NeedleDataKind.ColorR: (no such kind here)
                                            // CopyNeedleData<int>();
                                            // break;
                                        // other version: case NeedleDataKind.FrontRackingValue: (no such kind here)
                                            // CopyNeedleData<SystemModificationKind>();
                                            // break;
                                        default:
                                            break;
                                    }

                                    // Copies only the span's columns into the target buffer, so
                                    // columns taken from other source rows stay intact. The
                                    // writeable copy is closed and set back on the row so the
                                    // change is kept.
                                    void CopyNeedleData<T>() where T : struct
                                    {
                                        T[] sourceNeedleData;
                                        ((NeedleDataBase<T>)sourceRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out sourceNeedleData);
                                        NeedleDataBase<T> targetNeedleData = (NeedleDataBase<T>)targetRow.GetOrDefault(needleDataKind).GetWriteable();
                                        Array.Copy(sourceNeedleData, columnIndex, targetNeedleData.OpenDirectData(), columnIndex, spanWidth);
                                        targetNeedleData.CloseDirectData(true);
                                        targetRow.Set(needleDataKind, targetNeedleData);
                                    }
                                }

                                // Rear data is copied at columns shifted by the racking offset.
                                // The span is cut to stay inside the needle range. For example,
                                // with offset -2, a span at column 1 with width 4 starts at 0 and
                                // keeps width 3.
                                columnIndexRear = columnIndex + rackingRearAdjustment;
                                if (columnIndexRear < 0)
                                {
                                    spanWidth = spanWidth - Math.Abs(columnIndexRear);
                                    columnIndexRear = 0;
                                }
                                else if (columnIndexRear + spanWidth >= this.nrOfNeedles)
                                {
                                    spanWidth = spanWidth - Math.Abs(this.nrOfNeedles - columnIndexRear - spanWidth);
                                }

                                // A span pushed completely outside the bed copies no rear data.
                                if ((columnIndexRear < targetState.NrOfNeedles) && (spanWidth > 0))
                                {
                                    foreach (NeedleDataKind needleDataKind in (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind)))
                                    {
                                        switch (needleDataKind)
                                        {
                                            // other version: case NeedleDataKind.ColorR1: (no such kind here)
                                            // other version: case NeedleDataKind.ColorR2: (no such kind here)
                                                // CopyRearNeedleData<Key16>();
                                                // break;
                                            case NeedleDataKind.StitchLengthSecondRear:
                                                CopyRearNeedleData<StitchLengthSecondKind>();
                                                break;
                                            case NeedleDataKind.NeedleActionRear:
                                                CopyRearNeedleData<NeedleActionId>();
                                                break;
                                            // other version: case NeedleDataKind.RearRackingValue: (no such kind here)
                                                // CopyRearNeedleData<SystemModificationKind>();
                                                // break;
                                            default:
                                                break;
                                        }

                                        void CopyRearNeedleData<T>() where T : struct
                                        {
                                            T[] sourceNeedleData;
                                            ((NeedleDataBase<T>)sourceRow.GetOrDefault(needleDataKind)).TryGetInternalBuffer(out sourceNeedleData);
                                            NeedleDataBase<T> targetNeedleData = (NeedleDataBase<T>)targetRow.GetOrDefault(needleDataKind).GetWriteable();
                                            Array.Copy(sourceNeedleData, columnIndexRear, targetNeedleData.OpenDirectData(), columnIndexRear, spanWidth);
                                            targetNeedleData.CloseDirectData(true);
                                            targetRow.Set(needleDataKind, targetNeedleData);
                                        }
                                    }
                                }

                                // Continues after the span. The outer loop's increment moves to
                                // the next column, and the break leaves the span search.
                                columnIndex = lastIndexOfSpan;
                                break;
                            }
                        }
                    }
                }
            }
        }

        public void UnloadCompactCopyOfPatternRows()
        {
            compactedExpandedState = null;
        }

        private static void CopyControlData(IRowData sourceRow,IRowData targetRow)
        {
            foreach (var controlKind in sourceRow.UsedControlData)
            {
                var controlData = (IControlDataBaseRw)sourceRow.GetOrDefault(controlKind);
                targetRow.Set(controlKind, controlData);
            }
        }
        /// <summary>
        /// Updates the per-needle winners of one target row with this source row. A stored winner
        /// is replaced only by a strictly higher priority, so on equal priority the earlier source
        /// row stays.
        /// </summary>
        private static void CalculateCopyInstructions(IRowData sourceRow, int targetRowIndex, Dictionary<int, CopyInstruction[]> copyInstructionContainer)
        {
            if (!copyInstructionContainer.TryGetValue(targetRowIndex, out var copyInstructions))
            {
                // One instruction per needle, created when the first source row of a target row
                // arrives.
                copyInstructions = new CopyInstruction[sourceRow.State.NrOfNeedles];
                for (int i = 0; i < copyInstructions.Length; i++)
                {
                    copyInstructions[i] = new CopyInstruction();
                    copyInstructions[i].Init();
                }
                copyInstructionContainer.Add(targetRowIndex, copyInstructions);
            }

            sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var needleActionFront);
            sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var needleActionRear);
            var rackingAdjustment = sourceRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            int rackingAdjustmentValue = 0;
            if (rackingAdjustment.Value.HasValue)
            {
                if (rackingAdjustment.Value.Value != 0)
                {
                    // Same negated rear racking as in the copy step. It gives the rear needle that
                    // faces a front column.
                    rackingAdjustmentValue = -rackingAdjustment.Value.Value;
                }
            }

            for (int columnIndex = 0; columnIndex < copyInstructions.Length; columnIndex++)
            {
                CopyPriority priority = CopyPriority.Undefined;
                switch (needleActionFront[columnIndex])
                {
                    // other version: case NeedleActionId.LowerAndStitch: (no such kind here)
                    // other version: case NeedleActionId.AufraffStitchLower: (no such kind here)
                    // other version: case NeedleActionId.LowerStitchRaise: (no such kind here)
                    // other version: case NeedleActionId.TuckTransferStitch: (no such kind here)
                    // other version: case NeedleActionId.TuckTransferStitchRelease: (no such kind here)
                        // priority = CopyPriority.StitchFront;
                        // break;
                    // other version: case NeedleActionId.Outside: (no such kind here)
                        // priority = CopyPriority.Outside;
                        // break;
                    // other version: case NeedleActionId.LowerOneStep: (no such kind here)
                    // other version: case NeedleActionId.TuckLower: (no such kind here)
                        // priority = CopyPriority.TuckFront;
                        // break;
                    // other version: case NeedleActionId.LowerOneStepAndBack: (no such kind here)
                    // other version: case NeedleActionId.LowerTransferAndRaise: (no such kind here)
                    // other version: case NeedleActionId.LowerAndFloat: (no such kind here)
                        // priority = CopyPriority.Float;
                        // break;
                    // other version: case NeedleActionId.EmptyHook: (no such kind here)
                        // break;
                    // other version: case NeedleActionId.Inactive: (no such kind here)
                        // break;
                    default:
                        break;
                }

                // Outside is the highest priority, so rear actions are not looked at for such
                // columns.
                if (priority < CopyPriority.Outside)
                {
                    int iRear = columnIndex + rackingAdjustmentValue;
                    // Without racking, the rear index equals the front column and is always in
                    // range. With racking, rear needles shifted off the bed are ignored.
                    if ((rackingAdjustmentValue == 0) || (iRear >= 0 && iRear < copyInstructions.Length))
                    {
                        switch (needleActionRear[iRear])
                        {
                            // other version: case NeedleActionId.LowerAndStitch: (no such kind here)
                            // other version: case NeedleActionId.AufraffStitchLower: (no such kind here)
                            // other version: case NeedleActionId.LowerStitchRaise: (no such kind here)
                            // other version: case NeedleActionId.TuckTransferStitch: (no such kind here)
                            // other version: case NeedleActionId.TuckTransferStitchRelease: (no such kind here)
                                // A rear stitch beats any front result below Outside.
                                // priority = CopyPriority.StitchRear;
                                // break;
                            // other version: case NeedleActionId.LowerOneStep: (no such kind here)
                            // other version: case NeedleActionId.TuckLower: (no such kind here)
                                // A rear tuck only wins if the front did not already score a tuck
                                // or stitch.
                                // if (priority < CopyPriority.TuckFront)
                                // {
                                    // priority = CopyPriority.TuckRear;
                                // }
                                // break;
                            // other version: case NeedleActionId.LowerOneStepAndBack: (no such kind here)
                            // other version: case NeedleActionId.LowerTransferAndRaise: (no such kind here)
                            // other version: case NeedleActionId.LowerAndFloat: (no such kind here)
                                // A rear float only counts when the front gave nothing.
                                // if (priority == CopyPriority.Undefined)
                                // {
                                    // priority = CopyPriority.Float;
                                // }
                                // break;
                            default:
                                break;
                        }
                    }
                }

                if (priority > copyInstructions[columnIndex].Priority)
                {
                    copyInstructions[columnIndex].Priority = priority;
                    copyInstructions[columnIndex].SourceRowIndex = sourceRow.RowIndex;
                }
            }
        }
        /// <summary>
        /// The numeric order is the ranking. Comparisons with &lt; and &gt; depend on it, so
        /// reordering the members changes which row wins.
        /// </summary>
        private enum CopyPriority : byte
        {
            Undefined = 0,
            Float = 1,
            TuckRear = 2,
            TuckFront = 3,
            StitchRear = 4,
            StitchFront = 5,
            Outside = 6
        }

        private class CopyInstruction
        {
            internal int SourceRowIndex;
            internal CopyPriority Priority;
            internal void Init()
            {
                // Int32.MaxValue stands for "no source row yet" and is tested in the copy step.
                SourceRowIndex = Int32.MaxValue;
                Priority = CopyPriority.Undefined;
            }
        }
        #endregion


        /// <summary>
        /// Expanded state is not undoable. Its Id comes from the pattern, so it matches the
        /// pattern's ExpandedStateId.
        /// </summary>
        public ExpandedStateData(SinglePatternData singlePattern) : base(singlePattern)
        {
            this.IsUndoAbility = false;
            this.Id = singlePattern.ExpandedStateId;
        }

        public override StateKind StateKind => StateKind.Expanded;

        /// <summary>
        /// When a compact copy exists, it is rebuilt into a temporary state. The content is then
        /// copied into the cached instance, so any reference to it stays valid. SizeChanged is set
        /// because the visual row count may have changed.
        /// </summary>
        public override void UpdateTransactionClient()
        {
            base.UpdateTransactionClient();
            if (this.compactedExpandedState != null)
            {
                var temporaryCompactedExpandedState = new ExpandedStateData(SinglePattern);
                this.CreateOrUpdateCompactCopyOfPatternRows(temporaryCompactedExpandedState);
                temporaryCompactedExpandedState.CopyContent(this.compactedExpandedState, withRows: true);

                this.compactedExpandedState.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.SizeChanged;
                this.compactedExpandedState.UpdateTransactionClient();
            }
        }
        /// <summary>
        /// key for used start values
        /// </summary>
        public KeKey16 UsedStartKey { get; set; }

        /// <summary>
        /// Default needle and control data are set before CreateStateData, so the rows are created
        /// with this state's defaults before the content is copied in.
        /// </summary>
        public IExpandedStateData CreateTemporaryCopy()
        {
            var clone = new ExpandedStateData(SinglePattern);
            clone.DefaultNeedleData.InitFrom(this.DefaultNeedleData, true);
            clone.DefaultControlData.InitFrom(this.DefaultControlData);
            clone.CreateStateData(nrOfNeedles, NrOfRows);
            this.CopyContent(clone, withRows: true);
            return clone;
        }

        /// <summary>
        /// UsedStartKey is passed on to both expanded and technic targets. Other target kinds get
        /// only the base content.
        /// </summary>
        public override void CopyContent(IStateDataBase targetStateContract, bool withRows)
        {
            base.CopyContent(targetStateContract, withRows);
            if (targetStateContract is ExpandedStateData targetState)
            {
                targetState.UsedStartKey = this.UsedStartKey;
            }
            else if (targetStateContract is TechnicStateData technicStateData)
            {
                technicStateData.UsedStartKey = this.UsedStartKey;
            }
        }
        /// <summary>
        /// Changes to this state are not marked as modifications.
        /// </summary>
        public override void SetModified()
        {

        }

        public override IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViews
        {
            get
            {
                return SinglePattern.ColorsAndSettingsForExpandedState;
            }
        }

        public override Machine.IMachineData FindMachineData()
        {
            return SinglePattern.Order.PatternCollection.MachineData;
        }

        public override Config.IConfigurationData FindConfigurationData()
        {
            return SinglePattern.Configuration;
        }

        public override KnittingElements.IModuleCollection FindModulesDataPresenter()
        {
            return SinglePattern.Order.PatternCollection.PatternProject.ModuleCollection;
        }

        public override KnittingElements.IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return this.PatternProject.ColorArrangementCollection;
        }

        public override KnittingElements.IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return this.PatternProject.ModuleArrangementCollection;
        }


        #region Save / Load code

        /// <summary>
        /// Returns null when the schema does not ask for this data (-1). A version other than 1
        /// returns the node without content.
        /// </summary>
        public override System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
        {
            int requestedVersion = schema[StorageDataIdentifier.dataset058 /* ExpandedStateData: chosen, the free number among the state data sets 053-059 */];
            if (requestedVersion != -1)
            {
                if (requestedVersion == 1)
                {
                    // The base state is written as child "b". Load reads it back as the BaseState
                    // element.
                    targetNode.Add(base.Save(schema, new System.Xml.Linq.YElement("b")));
                    // Only write the version number if the container node has attributes or elements.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", requestedVersion); 
                    }
                }
                return targetNode;
            }
            return null;
        }
        public override bool Load(System.Xml.Linq.YElement node)
        {
            // A missing version fails the load. An unsupported version is reported, but the load
            // still returns true.
            int version = node.VersionAttribute();
            if (version == -1)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }
            switch (version)
            {
                case 1:

                    var subNode = node.ElementIteratorXmlKindFirst(out var currentElement);
                    while (subNode != System.Xml.Linq.XmlKind.None)
                    {
                        switch (subNode)
                        {
                            case System.Xml.Linq.XmlKind.BaseState:
                                // A failing base load stops the whole load.
                                if (false == base.Load(currentElement))
                                {
                                    return false;
                                }
                                break;
                            default:
                                // Unknown child elements are reported and skipped. They do not
                                // fail the load.
                                FileReportWriter.AddError(node.Name.LocalName, currentElement.Name.LocalName,
                                    FileReport.ErrorType.InvalidValue, false);
                                break;
                        }
                        subNode = node.ElementIteratorXmlKindNext(currentElement);
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }

        protected override string TemporaryFileName => $"ExpandedStateData_{SinglePattern.Key}.xml";
        #endregion

    }

    [DebuggerDisplay("PartialExpandedState: {SinglePattern.Name}")]
    internal class PartialExpandedStateData : ExpandedStateData
    {
        /// <summary>
        /// A new Guid is used so this variant never shares the pattern's ExpandedStateId.
        /// </summary>
        public PartialExpandedStateData(SinglePatternData singlePattern) : base(singlePattern)
        {
            this.Id = Guid.NewGuid();
        }

        public override StateKind StateKind => StateKind.PartialExpanded;

        public override void SetModified()
        {

        }

        public override IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViews
        {
            get
            {
                return SinglePattern.ColorsAndSettingsForExpandedState;
            }
        }

        #region Save / Load code, invalid

        /// <summary>
        /// This variant exists only in memory. Save and Load always throw.
        /// </summary>
        public override System.Xml.Linq.YElement Save(IStorageSchema schema, System.Xml.Linq.YElement targetNode)
        {
            throw new NotSupportedException("PartialExpandedState cannot be serialized");
        }
        public override bool Load(System.Xml.Linq.YElement node)
        {
            throw new NotSupportedException("PartialExpandedState cannot be serialized");
        }

        #endregion

    }

}
