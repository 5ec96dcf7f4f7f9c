/*
 * Ties the generic state data of a pattern state to a color arrangement. The arrangement is the
 * base class presenter, and it supplies the pattern project through which the machine,
 * configuration and collection lookups are resolved. Save writes the base state data under a child
 * "b" with a version taken from the schema, and SaveAsKe writes the same base data plus a fixed
 * "n0" element while every row temporarily carries region key 1. Load reads versions 4 and 5 back.
 * Visual row numbers are recomputed from a start row onward, with all rows of one visual row range
 * sharing a number.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Uses null-conditional access, so the debugger display works while no presenter is set.
    /// </summary>
    [DebuggerDisplay("ColorArrangementStateData: {this.ColorArrangement?.MetaData.Name} IsInEditMode={this.ColorArrangement?.IsInEditMode}")]
    internal class ColorArrangementStateData : StateDataBase, IColorArrangementStateData
    {
        public ColorArrangementStateData()
        {
            // The raster view colors and settings object is created once per instance and receives
            // this instance.
            colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
        }

        internal ColorArrangementData ColorArrangement => Presenter;
        IColorArrangementData IColorArrangementStateData.ColorArrangement => Presenter;
        public override StateKind StateKind => StateKind.ColorArrangement;
        /// <summary>
        /// False when no arrangement is set, since a null fabric type never equals Kw.
        /// </summary>
        public override bool IsStateKw => ColorArrangement?.MetaData.FabricType == FabricType.Kw;



        /// <summary>
        /// Hides the base Presenter. The getter returns null when the base presenter is not a
        /// ColorArrangementData, while the setter stores any value.
        /// </summary>
        internal new ColorArrangementData Presenter
        {
            get { return base.Presenter as ColorArrangementData; }
            set { base.Presenter = value; }
        }

        /// <summary>
        /// Dereferences the arrangement without a null check, so this property and every Find
        /// method below need a presenter to be set.
        /// </summary>
        internal override PatternProjectData PatternProject => ColorArrangement.PatternProject;

        public override void UpdateUsedInformation()
        {
            // These are bit flag tests, so a branch runs when its flag is set among others. When
            // both needle data and size changes are reported, only this first branch is evaluated,
            // and base.UpdateUsedInformation runs in every case.
            if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.NeedleDataChanged) ==
                StateDataChangedMessage.ChangeKind.NeedleDataChanged)
            {
                var anyNeedleModified = false;
                foreach (NeedleDataKind type in changeReport.ChangedNeedleData)
                {
                    switch (type)
                    {
                        // other version: case NeedleDataKind.FrontNeedleData: (no such kind here)
                        // other version: case NeedleDataKind.RearNeedleData: (no such kind here)
                        // other version: case NeedleDataKind.DummyNeedleColor: (no such kind here)
                        // other version: case NeedleDataKind.ColorChangeIndex: (no such kind here)
                        // other version: case NeedleDataKind.NeedleColor: (no such kind here)
                            // anyNeedleModified = true;
                            // break;
                    }
                }

                if (anyNeedleModified == true)
                {
                    ColorArrangement.UpdateThumbnail();
                }
            }
            else if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.SizeChanged) == StateDataChangedMessage.ChangeKind.SizeChanged)
            {
                // A reported size change refreshes the arrangement's thumbnail.
                ColorArrangement.UpdateThumbnail();
            }

            base.UpdateUsedInformation();
        }

        public override IMachineData FindMachineData()
        {
            // Returns null when the project has no pattern collection.
            return PatternProject.PatternCollection?.MachineData;
        }

        public override IConfigurationData FindConfigurationData()
        {
            return PatternProject.PatternCollection?.PatternConfiguration;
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

        #region File Operation

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The dataset315 entry picks the format; Missing means nothing is saved and null is
            // returned.
            var dataSetVersion = schema[StorageDataIdentifier.dataset315];
            if (dataSetVersion != (int)DataVersionState.Missing)
            {
                // Written before the switch, so HasAttributes is always true for a supported
                // version and the node itself is returned.
                targetNode.SetAttributeValue("v", dataSetVersion);

                switch (dataSetVersion)
                {
                    case 5:
                        // The base state data is nested in a child named "b" rather than stored on
                        // this node.
                        targetNode.Add(base.Save(schema, new YElement("b")));
                        break;

                    default:
                        throw new VersionNotFoundException($"{GetType().FullName}: {dataSetVersion}");
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        public YElement SaveAsKe(IStorageSchema schema, YElement targetNode)
        {
            // Uses the dataset054 entry rather than dataset315, and writes "v" only after the
            // children.
            var dataSetVersion = schema[StorageDataIdentifier.dataset054];
            if (dataSetVersion != (int)DataVersionState.Missing)
            {
                switch (dataSetVersion)
                {
                    case 5:
                        var prm5 = new YElement("n0");
                        // prm5.SetAttributeValue("t1", ModuleRegionKind.None); (other version: ModuleRegionKind holds no "nothing" value)
                        prm5.SetAttributeValue("m3", 1);
                        prm5.SetAttributeValue("m4", 0);
                        prm5.SetAttributeValue("v", 3);
                        targetNode.Add(prm5);

                        // Each row carries Key16(1) as its region key only while base.Save runs.
                        // Afterwards every row is set to Key16.Empty, not to the key it held
                        // before.
                        foreach (var rowData in rows)
                        {
                            rowData.RegionOrSinglePatternKey = new Key16(1);
                        }
                        targetNode.Add(base.Save(schema, new YElement("b")));
                        foreach (var rowData in rows)
                        {
                            rowData.RegionOrSinglePatternKey = Key16.Empty;
                        }
                        targetNode.SetAttributeValue("v", dataSetVersion);
                        break;

                    default:
                        throw new VersionNotFoundException($"{GetType().FullName}: {dataSetVersion}");
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        public override bool Load(YElement node)
        {
            // A missing version is reported as a fatal wrong node, and the load fails.
            var version = node.VersionAttribute();
            if (version == (int)DataVersionState.Missing)
            {
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            switch (version)
            {
                case 4:
                    // For version 4, only the base child is read; other children are ignored
                    // without a report.
                    for (var childKind = node.ElementIteratorXmlKindFirst(out YElement childNode); childKind != XmlKind.Invalid; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.Base:
                                // A failing base load stops the method at once with false.
                                if (false == base.Load(childNode))
                                {
                                    return false;
                                }

                                // After the base data is loaded, every auto control data in each
                                // row is replaced through SetDirect by a writeable copy with
                                // IsTransparent set.
                                foreach (var row in rows)
                                {
                                    foreach (var dataKind in row.UsedControlData)
                                    {
                                        if (false /* dataKind == ControlDataKind.Min: other version, no such member here */)
                                        {
                                            continue;
                                        }
                                        var controlData = row.GetOrDefault<IControlDataBase>(dataKind);
                                        if (controlData.IsAuto == false)
                                        {
                                            continue;
                                        }
                                        var cdWrite = controlData.GetWriteable();
                                        cdWrite.IsTransparent = true;
                                        row.SetDirect(dataKind, cdWrite);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                    break;

                default:
                    // Unsupported versions are reported, yet Load returns true with nothing read;
                    // placing this label before case 5 does not affect matching.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;

                case 5:
                    for (var childKind = node.ElementIteratorXmlKindFirst(out YElement childNode); childKind != XmlKind.Invalid; childKind = node.ElementIteratorXmlKindNext(childNode))
                    {
                        switch (childKind)
                        {
                            case XmlKind.n0:
                                // Children of kind n0 hold nothing this method reads and are
                                // skipped.
                                break;

                            case XmlKind.Base:
                                if (false == base.Load(childNode))
                                {
                                    return false;
                                }
                                // The used information is recomputed only when the project's
                                // stitch length table has entries.
                                if (PatternProject.TableStitchLength.Count > 0)
                                {
                                    UpdateUsedInformation();
                                }
                                break;

                            default:
                                // Any other child is reported as an invalid value and skipped.
                                FileReportWriter.AddError(node.Name.LocalName, childKind, FileReport.ErrorType.InvalidValue, false);
                                break;
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Built from the presenter's metadata name, so it needs a presenter to be set.
        /// </summary>
        protected override string TemporaryFileName => $"ColorArrangementStateData_{Presenter.MetaData.Name}.xml";

        #endregion ////

        /// <summary>
        /// Updates the visual row numbers needs to be overwritten, because cr data is saved only locally not in the state data
        /// </summary>
        public override void UpdateVisualRowNumbers(int fromRowIndex)
        {
            // A start index at or past the row count leaves all numbers unchanged.
            if (rows.Count <= fromRowIndex)
            {
                return;
            }

            // get the VisualRowNumber before the first row (only if the first row isn't the first row at all)
            var previousVisualRowNumber = 1;
            if (fromRowIndex > 0)
            {
                previousVisualRowNumber = rows[fromRowIndex - 1].VisualRowNumber;
            }

            // the next VisualRowNumber will be one more than the VisualRowNumber before, unless the VisualRowNumber before
            // and the VisualRowNumber of the row are the same
            var nextVisualRowNumber = previousVisualRowNumber;
            if (fromRowIndex > 0 && previousVisualRowNumber != rows[fromRowIndex].VisualRowNumber)
            {
                nextVisualRowNumber++;
            }

            // get the ranges from the row there the first row after the CR row is until the last row
            var cdRangesVisualRows = GetVisualRowRanges(fromRowIndex, NrOfRows - 1);
            // Example: for rows 0 to 2 numbered 1, 1, 5 and a call from index 2, previous is 1 and
            // row 2 differs, so numbering starts at 2. If row 2 had been 1, it would continue
            // visual row 1. Each following range then gets the next number.
            foreach (var cdRange in cdRangesVisualRows)
            {
                // get all the rows of the visual rows range, and give them the same visual row number
                foreach (var row in rows.Where(entry => entry.RowIndex >= cdRange.From && entry.RowIndex <= cdRange.To))
                {
                    row.VisualRowNumber = nextVisualRowNumber;
                }
                nextVisualRowNumber++;
            }
        }

        /// <summary>
        /// Renumbers every row, with the first visual row getting number 1.
        /// </summary>
        public override void UpdateVisualRowNumbers()
        {
            // From index 0 numbering starts at 1, with no comparison against a previous row.
            UpdateVisualRowNumbers(0);
        }
    }
}
