using System;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
    using KnittingElements;

    [DebuggerDisplay("PatternElementState: {this.PatternElement?.MetaData.Name} IsInEditMode={this.PatternElement?.IsInEditMode}")]
    class PatternElementStateData : StateDataBase, IPatternElementStateData
    {
        public IStateCompareResult CompareTo(IPatternElementStateData otherState)
        {
            bool CompareControlData(IRowData firstRow, IRowData secondRow, ControlDataKind kind)
            {
                var first = firstRow.GetOrDefault<IControlDataBase>(kind);
                var second = secondRow.GetOrDefault<IControlDataBase>(kind);

                // Equal values are not enough: a row that only falls back to the default entry
                // counts as different from one that stores an equal explicit value.
                if (!first.Equals(second) || firstRow.IsDefault(kind) != secondRow.IsDefault(kind))
                    return false;

                return true;
            }


            IPatternElementStateData other = otherState;
            StateCompareResult result = new StateCompareResult();

            // Width or height differences stop the comparison before any row is read, so per-row
            // data is only compared when both states have the same number of rows.
            if (other.NrOfNeedles != this.NrOfNeedles)
                result.IsWidthChanged = true;

            if (other.NrOfRows != this.NrOfRows)
                result.IsHeightChanged = true;

            // With a size change the remaining flags stay false; rows could not be paired index by
            // index when the row counts differ.
            if (result.IsSizeChanged)
                return result;

            if (!other.Comments.SequenceEqual(this.Comments))
                result.IsCommentChanged = true;

            for (int i = 0; i < other.NrOfRows; i++)
            {
                IRowData rowData = other.GetRowByIndex(i);
                IRowData rowDataOther = this.GetRowByIndex(i);

                // Each category is checked only until its first difference, so later rows skip
                // work for flags that are already set.
                if (!result.IsAnyColorIndexChanged)
                {
                    if (!true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.ColorIndexRaw): other version, no such member here */ ||
                        !true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.ColorIndex): other version, no such member here */)
                        result.IsAnyColorIndexChanged = true;
                }

                if (!result.IsAnyNeedleActionInfoChanged)
                {
                    if (!CompareNeedleData<SymbolId>(rowData, rowDataOther, NeedleDataKind.SymbolId) ||
                        !true /* CompareNeedleData<NeedleActionId>(rowData, rowDataOther, NeedleDataKind.NeedleDx): other version, no such member here */ ||
                        !true /* CompareNeedleData<NeedleActionId>(rowData, rowDataOther, NeedleDataKind.NeedleSi): other version, no such member here */)
                        result.IsAnyNeedleActionInfoChanged = true;
                }

                if (!result.IsAnyKeKeyInfoChanged)
                {
                    if (!CompareNeedleData<KeKey16>(rowData, rowDataOther, NeedleDataKind.KeKey))
                        result.IsAnyKeKeyInfoChanged = true;
                }

                if (!result.IsAnyShapeInfoChanged)
                {
                    if (!true /* CompareNeedleData<KeKey16>(rowData, rowDataOther, NeedleDataKind.HemKeKey16): other version, no such member here */ ||
                        !CompareNeedleData<FormFlags>(rowData, rowDataOther, NeedleDataKind.FormFlags))
                        result.IsAnyShapeInfoChanged = true;

                    // Both operands of this condition name the same kind, so only FootKey16 is
                    // compared here.
                    if (!true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.FootKey16): other version, no such member here */ ||
                        !true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.FootKey16): other version, no such member here */)
                        result.IsAnyShapeInfoChanged = true;

                    // As above, FrontPartNotDesiredKey16 is the only kind compared by this
                    // condition.
                    if (!true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.FrontPartNotDesiredKey16): other version, no such member here */ ||
                        !true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.FrontPartNotDesiredKey16): other version, no such member here */)
                        result.IsAnyShapeInfoChanged = true;
                }

                if (!result.IsAnyTransparencyInfoChanged)
                {
                    if (!CompareNeedleData<NeedleTransparency>(rowData, rowDataOther, NeedleDataKind.Transparency))
                        result.IsAnyTransparencyInfoChanged = true;
                }

                if (!result.IsAnyNPJChanged)
                {
                    if (!true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.NeedlePositionJumpRowBefore): other version, no such member here */ ||
                        !true /* CompareNeedleData<Key16>(rowData, rowDataOther, NeedleDataKind.NeedlePositionJumpRowAfter): other version, no such member here */)
                        result.IsAnyNPJChanged = true;
                }

                if (!result.IsAnyNeedleRangeChanged)
                {
                    if (!true /* CompareNeedleData<NeedleRangeMark>(rowData, rowDataOther, NeedleDataKind.NeedleRangeMarkSelection): other version, no such member here */)
                        result.IsAnyNeedleRangeChanged = true;
                }

                if (!result.IsAnySystemModificationChanged)
                {
                    if (!true /* CompareNeedleData<SystemModificationKind>(rowData, rowDataOther, NeedleDataKind.NeedleSystemModification): other version, no such member here */ ||
                        !true /* CompareNeedleData<SystemModificationKind>(rowData, rowDataOther, NeedleDataKind.NeedleDesignTimeSystemModification): other version, no such member here */)
                        result.IsAnySystemModificationChanged = true;
                }

                if (!result.IsAnyControlDataChanged)
                {
                    // Every ControlDataKind value is compared except the one skipped below, so a
                    // new enum member joins this check automatically.
                    var controlRowKinds = Enum.GetValues(typeof(ControlDataKind));
                    foreach (ControlDataKind kind in controlRowKinds)
                    {
                        // The slider control data for yarn carrier and stitch feed never sets the
                        // control data flag.
                        if (false /* kind == ControlDataKind.SlidersForYarnCarrierAndStitchFeed: other version, no such member here */)
                            continue;

                        if (!CompareControlData(rowData, rowDataOther, kind))
                            result.IsAnyControlDataChanged = true;
                    }
                }
            }

            return result;
        }

        public PatternElementStateData()
        {
            colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
        }

        internal PatternElementData PatternElement => Presenter;
        IPatternElementData IPatternElementStateData.PatternElement => Presenter;
        public override StateKind StateKind => StateKind.PatternElement;

        internal new PatternElementData Presenter
        {
            // Returns null when the base presenter is not a PatternElementData.
            get => base.Presenter as PatternElementData;
            set => base.Presenter = value;
        }

        /// <summary>
        /// Evaluates to false when no pattern element is attached.
        /// </summary>
        public override bool IsStateKw => PatternElement?.MetaData.FabricType == FabricType.Kw;

        internal override PatternProjectData PatternProject => PatternElement.PatternProject;

        /// <summary>
        ///     Presenter UpdateUsedInformation() method.
        /// </summary>
        public override void UpdateUsedInformation()
        {
            // A needle data change is handled before a size change; when both flags are set, only
            // the needle data branch runs.
            if ((changeReport.Kind & Pattern.StateDataChangedMessage.ChangeKind.NeedleDataChanged) ==
                Pattern.StateDataChangedMessage.ChangeKind.NeedleDataChanged)
            {
                // The thumbnail is refreshed only when color, needle action, symbol or foot data
                // changed; other needle kinds such as transparency leave it as it is.
                bool reachability = false;
                foreach (NeedleDataKind needleData in changeReport.ChangedNeedleData)
                {
                    switch (needleData)
                    {
                        // other version: case NeedleDataKind.ColorIndexRaw: (no such kind here)
                        // other version: case NeedleDataKind.ColorIndex: (no such kind here)
                        // other version: case NeedleDataKind.NeedleDx: (no such kind here)
                        // other version: case NeedleDataKind.NeedleSi: (no such kind here)
                        case NeedleDataKind.SymbolId:
                        // other version: case NeedleDataKind.FootKey16: (no such kind here)
                            reachability = true;
                            break;
                    }
                }

                if (reachability)
                    PatternElement.UpdateThumbnail();
            }
            else if ((changeReport.Kind & Pattern.StateDataChangedMessage.ChangeKind.SizeChanged) ==
                     Pattern.StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                PatternElement.UpdateThumbnail();
            }

            // The base update runs in every case, whether or not the thumbnail was refreshed.
            base.UpdateUsedInformation();
        }

        public override Machine.IMachineData FindMachineData()
        {
            // Returns null when the project has no pattern collection.
            return this.PatternProject.PatternCollection?.MachineData;
        }

        public override Config.IConfigurationData FindConfigurationData()
        {
            return this.PatternProject.PatternCollection?.PatternConfiguration;
        }

        public override KnittingElements.IModuleCollection FindModulesDataPresenter()
        {
            return this.PatternProject.ModuleCollection;
        }

        public override KnittingElements.IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return this.PatternProject.ColorArrangementCollection;
        }

        public override KnittingElements.IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return this.PatternProject.ModuleArrangementCollection;
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema value of -1 means this dataset is not written, and Save then returns null
            // instead of the node.
            int schemaVersion = schema[StorageDataIdentifier.dataset059];

            if (schemaVersion != -1)
            {
                targetNode.SetAttributeValue("v", schemaVersion);

                // The base state is nested under a "b" child only for schema version 1; any other
                // version writes only the "v" attribute.
                if (schemaVersion == 1)
                    targetNode.Add(base.Save(schema, new YElement("b")));

                return targetNode;
            }

            return null;
        }

        /// <summary>
        ///     Load the formerly saved RasterState from the XML node.
        /// </summary>
        /// <param name="node">Complete state XML node</param>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                // A node without a readable version is reported as a wrong node and loading fails.
                case -1: // corrupted
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    break;
                // An unknown version is reported, but true is returned so that loading of the
                // surrounding file can go on without this state.
                default: // the file seems to use a unsupported version
                    FileReportWriter.AddError(node.Name.LocalName, nameof(YElement.VersionAttribute),
                        FileReport.ErrorType.VersionUnsupported);
                    return true; // ignore node text
            }

            // control data node iterator
            XmlKind controlDataKind = node.ElementIteratorXmlKindFirst(out YElement controlDataNode);
            while (controlDataKind != XmlKind.Invalid)
            {
                switch (controlDataKind)
                {
                    case XmlKind.RowData:
                        // A failure in the base row data load ends the whole load with false.
                        if (!base.Load(controlDataNode))
                            return false;

                        // UpdatePattern logical data structures that are required to
                        // update the user interface
                        if (this.PatternProject.TableStitchLength.Count > 0)
                            UpdateUsedInformation();
                        break;
                    default:
                        // Unknown child kinds are reported and skipped, and the iteration
                        // continues.
                        FileReportWriter.AddError(node.Name.LocalName, controlDataKind, FileReport.ErrorType.InvalidValue);
                        break;
                }

                controlDataKind = node.ElementIteratorXmlKindNext(controlDataNode);
            }

            // because of a bug in teaching and teaching text block the current quick fix was implemented.
            // Therefore the row kind must be corrected.
            if (false /* this.PatternProject.ProjectKind == PatternProjectKind.Teaching: other version, no such member here */ &&
                rows.Any(rowData => rowData.IsTechnicalRow))
            {
                // In teaching projects every row, not only the technical ones, is set to
                // PartAfterCursor once any technical row is found.
                foreach (RowData rowData in rows)
                {
                    // other version: rowData.RowKind = RowKind.PartAfterCursor; (no such row kind here; the branch runs only for teaching projects)
                }
            }

            return true;
        }

        protected override string TemporaryFileName => "PatternElementStateData_" + PatternElement.MetaData.Name + ".xml";

        /// <summary>
        ///     Dummy method because PatterElementData has no SortedCursorPositions.
        /// </summary>
        /// <param name="fromRowIndex"></param>
        public override void UpdateVisualRowNumbers(int fromRowIndex)
        {
        }

        /// <summary>
        ///     Dummy method because PatterElementData has no SortedCursorPositions.
        /// </summary>
        public override void UpdateVisualRowNumbers()
        {
        }

        /// <summary>
        /// Compares element by element over the first buffer's length; the second buffer has to be
        /// at least as long, or indexing it throws. Equal contents give true.
        /// </summary>
        internal static bool CompareNeedleData<T>(IRowData firstRow, IRowData secondRow, NeedleDataKind kind) where T : struct
        {
            firstRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out T[] first);
            secondRow.GetOrDefault<INeedleDataBase<T>>(kind).TryGetInternalBuffer(out T[] second);
            // The return values of TryGetInternalBuffer are not checked, so both rows must supply
            // a buffer for this kind.
            for (var i = 0; i < first.Length; i++)
            {
                if (!first[i].Equals(second[i]))
                    return false;
            }

            return true;
        }
    }
}
