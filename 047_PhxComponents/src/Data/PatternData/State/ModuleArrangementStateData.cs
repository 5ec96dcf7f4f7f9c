/*
 * Holds the row state of a module arrangement and routes lookups of machine, configuration and
 * collection data to the pattern project that owns the presenter. The presenter lives in the base
 * class and is cast back to ModuleArrangementData, so members that reach PatternProject need a
 * presenter of that type. Save writes a version attribute plus a base child node "b". SaveAsKe
 * also emits a region node and briefly stamps every row with region key 1 around the base save.
 * Load dispatches on the stored version, delegates content to base.Load and, for versions 4 and 5,
 * strips control data flagged as auto.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// State kind ModuleArrangement; the Kw check reads the fabric type from the presenter's
    /// metadata.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ModuleArrangementStateData: {this.ModuleArrangement?.MetaData.Name} IsInEditMode={this.ModuleArrangement?.IsInEditMode}")]
    internal class ModuleArrangementStateData : StateDataBase, IModuleArrangementStateData
    {
        /// <summary>
        /// Gives the raster-view colors and settings holder a back reference to this state.
        /// </summary>
        public ModuleArrangementStateData()
        {
            this.colorsAndSettingsForRasterViews = new ColorsAndSettingsForRasterViewsData(this);
        }

        #region public properties
        
        /// <summary>
        /// Typed view of Presenter; null when no presenter of type ModuleArrangementData is set.
        /// </summary>
        internal ModuleArrangementData ModuleArrangement => Presenter;

        IModuleArrangementData IModuleArrangementStateData.ModuleArrangement => Presenter;

        public override StateKind StateKind => StateKind.ModuleArrangement;

        /// <summary>
        /// Hides the base property; the getter uses "as", so a presenter of another type yields
        /// null instead of throwing.
        /// </summary>
        internal new ModuleArrangementData Presenter
        {
            get => base.Presenter as ModuleArrangementData;
            set => base.Presenter = value;
        }

        /// <summary>
        /// The null-conditional makes this false, not an exception, when no presenter is set,
        /// because a null fabric type never equals Kw.
        /// </summary>
        public override bool IsStateKw => ModuleArrangement?.MetaData.FabricType == FabricType.Kw;

        /// <summary>
        /// Dereferences ModuleArrangement without a null check, so this throws when no presenter is
        /// set.
        /// </summary>
        internal override PatternProjectData PatternProject => ModuleArrangement.PatternProject;

        #endregion public properties

        #region public methods

        public override void UpdateUsedInformation()
        {
            // The needle-data flag is tested first; with the else-if below, a report carrying both
            // needle-data and size flags never takes the size branch.
            if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.NeedleDataChanged) == StateDataChangedMessage.ChangeKind.NeedleDataChanged)
            {
                var needUpdateModuleThumbnail = false;
                foreach (var changedNeedleData in changeReport.ChangedNeedleData)
                {
                    switch (changedNeedleData)
                    {
                        // other version: case NeedleDataKind.StateKnit: (no such kind here)
                        // other version: case NeedleDataKind.StateEmpty: (no such kind here)
                        // other version: case NeedleDataKind.StateTuck: (no such kind here)
                        // other version: case NeedleDataKind.StateNoKnit: (no such kind here)
                        // other version: case NeedleDataKind.StateMiss: (no such kind here)
                            // needUpdateModuleThumbnail = true;
                            // break;
                    }
                }

                if (needUpdateModuleThumbnail)
                {
                    ModuleArrangement.UpdateThumbnail();
                }
            }
            else if ((changeReport.Kind & StateDataChangedMessage.ChangeKind.SizeChanged) == StateDataChangedMessage.ChangeKind.SizeChanged)
            { 
                // A size change always refreshes the arrangement thumbnail before the base update
                // runs.
                ModuleArrangement.UpdateThumbnail();
            }

            // Runs after any thumbnail refresh, whichever branch was taken.
            base.UpdateUsedInformation();
        }

        public override IMachineData FindMachineData()
        {
            // The project must exist; a missing pattern collection gives null rather than an
            // exception.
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

        #region Saving / Loading

        /// <summary>
        /// The schema entry for dataset319 selects the layout; -1 means this data is not stored,
        /// and null is returned with the node untouched.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var versionStoreSchema = schema[StorageDataIdentifier.dataset319];
            if (versionStoreSchema != -1)
            {
                // The version attribute is set before the switch, so HasAttributes is true
                // whenever a supported version is written.
                targetNode.SetAttributeValue("v", versionStoreSchema);
                switch (versionStoreSchema)
                {
                    case 6:
                        targetNode.Add(base.Save(schema, new YElement("b")));
                        break;
                    default:
                        // Any version other than 6 throws, after the "v" attribute has already
                        // been set on the node.
                        throw new VersionNotFoundException(GetType().FullName + ": " + versionStoreSchema);
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        /// <summary>
        /// Writes an arrangement in the KE layout chosen by the dataset054 schema entry; versions 5
        /// and 6 share one layout.
        /// </summary>
        public YElement SaveAsKe(IStorageSchema schema, YElement targetNode)
        {
            var versionStoreSchema = schema[StorageDataIdentifier.dataset054];
            if (versionStoreSchema != -1)
            {
                switch (versionStoreSchema)
                {
                    case 5:
                    case 6:
                        {
                            // add region node for rows
                            var moduleRegionsNode = new YElement("n0");
                            // These attributes mirror what ModuleRegionData.Save writes for
                            // version 3: kind RegionStandardLeft, key 1, sort index 0, version 3.
                            moduleRegionsNode.SetAttributeValue("t1", ModuleRegionKind.RegionStandardLeft);
                            moduleRegionsNode.SetAttributeValue("m3", 1);
                            moduleRegionsNode.SetAttributeValue("m4", 0);
                            moduleRegionsNode.SetAttributeValue("v", 3);
                            targetNode.Add(moduleRegionsNode);

                            // set needle preset key for all rows
                            foreach (var rowData in rows)
                            {
                                // Every row is bound to key 1 so that the base save writes each
                                // row as belonging to the region node added above.
                                rowData.RegionOrSinglePatternKey = new Key16(1);
                            }

                            targetNode.Add(base.Save(schema, new YElement("b")));

                            // reset we have changed
                            foreach (var rowData in rows)
                            {
                                // Rows are reset to Key16.Empty, not to the keys they held before
                                // the call.
                                rowData.RegionOrSinglePatternKey = Key16.Empty;
                            }

                            // Set last, after the child nodes; it makes HasAttributes true, so
                            // targetNode is returned.
                            targetNode.SetAttributeValue("v", versionStoreSchema);
                            break;
                        }
                    default:
                        throw new VersionNotFoundException(GetType().FullName + ": " + versionStoreSchema);
                }

                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        /// <summary>
        /// A node without a version attribute is reported as the wrong node and fails. An
        /// unsupported version is only reported, and the method still returns true.
        /// </summary>
        public override bool Load(YElement node)
        {
            var versionLoadSchema = node.VersionAttribute();
            if (versionLoadSchema != -1)
            {
                switch (versionLoadSchema)
                {
                    case 4:
                        // version has no table stitch length and no control data is auto 
                        for (var nodeIter = node.ElementIteratorXmlKindFirst(out var subnode); (int)nodeIter != -1; nodeIter = node.ElementIteratorXmlKindNext(subnode))
                        {
                            switch (nodeIter)
                            {
                                case XmlKind.XmlKind_DataState_Base:
                                    {
                                        // A failing base load aborts the whole load with false,
                                        // skipping the conversion step.
                                        if (!base.Load(subnode))
                                        {
                                            return false;
                                        }

                                        // Convert all controlDataIsAuto to normal controlData
                                        foreach (var rowData in rows)
                                        {
                                            foreach (var usedControlData in rowData.UsedControlData)
                                            {
                                                if (true /* usedControlData != ControlDataKind.TableStitchLength: other version, no such member here */)
                                                {
                                                    var controlData = rowData.GetOrDefault<IControlDataBase>(usedControlData);
                                                    // Auto control data is replaced with a writable copy
                                                    // marked transparent and stored back directly on the
                                                    // row.
                                                    if (controlData.IsAuto)
                                                    {
                                                        var newController = controlData.GetWriteable();
                                                        newController.IsTransparent = true;
                                                        rowData.SetDirect(usedControlData, newController);
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        // Runs once after all child nodes, so it sees the rows the base load
                        // filled in.
                        ConvertControlDataIsAutoToDefault();
                        break;
                    case 5:
                        // version has no table stitch length 
                        for (var nodeIter = node.ElementIteratorXmlKindFirst(out var subnode); (int)nodeIter != -1; nodeIter = node.ElementIteratorXmlKindNext(subnode))
                        {
                            switch (nodeIter)
                            {
                                // Init child nodes are accepted and skipped.
                                case XmlKind.XmlKind_DataState_Init:
                                    break;
                                case XmlKind.XmlKind_DataState_Base:
                                    {
                                        if (!base.Load(subnode))
                                        {
                                            return false;
                                        }

                                        // LoadContent needleData for Knit-State
                                        if (PatternProject.TableStitchLength.Count > 0)
                                        {
                                            UpdateUsedInformation();
                                        }

                                        break;
                                    }
                                default:
                                    // Unknown child kinds are reported as invalid, but loading
                                    // continues with the next child.
                                    FileReportWriter.AddError(node.Name.LocalName, nodeIter, FileReport.ErrorType.InvalidValue);
                                    break;
                            }
                        }
                        ConvertControlDataIsAutoToDefault();
                        break;
                    // Version 6 loads the base content without the auto-control-data conversion.
                    case 6:
                        for (var nodeIter = node.ElementIteratorXmlKindFirst(out var subnode); (int)nodeIter != -1; nodeIter = node.ElementIteratorXmlKindNext(subnode))
                        {
                            switch (nodeIter)
                            {
                                case XmlKind.XmlKind_DataState_Init:
                                    break;
                                case XmlKind.XmlKind_DataState_Base:
                                    {
                                        if (!base.Load(subnode))
                                        {
                                            return false;
                                        }

                                        // LoadContent needleData for Knit-State
                                        if (PatternProject.TableStitchLength.Count > 0)
                                        {
                                            UpdateUsedInformation();
                                        }

                                        break;
                                    }
                                default:
                                    FileReportWriter.AddError(node.Name.LocalName, nodeIter, FileReport.ErrorType.InvalidValue);
                                    break;
                            }
                        }
                        break;
                    default:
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

            // For each row, every ControlDataKind value whose stored entry reports IsAuto is
            // removed from that row.
            void ConvertControlDataIsAutoToDefault()
            {
                foreach (var rowData in rows)
                {
                    foreach (ControlDataKind controlDataKind in Enum.GetValues(typeof(ControlDataKind)))
                    {
                        if (true /* controlDataKind != ControlDataKind.TableStitchLength: other version, no such member here */ && rowData.GetOrDefault(controlDataKind).IsAuto)
                        {
                            rowData.Remove(controlDataKind);
                        }
                    }
                }
            }
        }

        #endregion Saving / Loading
        #endregion public methods

        #region Temporary .Net5 converter

        /// <summary>
        /// Combines a fixed prefix with the presenter's metadata name; throws when no presenter is
        /// set.
        /// </summary>
        protected override string TemporaryFileName => "KnittingArrangementStateData_" + this.Presenter.MetaData.Name + ".xml";

        /// <summary>
        /// Visual row numbers are not maintained for this state; both overloads do nothing.
        /// </summary>
        public override void UpdateVisualRowNumbers(int fromRowIndex)
        {
            
        }

        public override void UpdateVisualRowNumbers()
        {
            
        }
        
        #endregion Temporary .Net5 converter
    }
}
