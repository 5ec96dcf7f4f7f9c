/*
 * Keeps the yarn-carrier state of one single pattern, whose per-row and per-column content lives
 * either in memory or in a file in the project's working directory. SaveContent writes rows as t0
 * elements and columns as t1 elements to that file, LoadContent reads them back by position, and
 * UnloadContent saves pending changes before dropping the rows' needle data. IsContentLoaded and
 * IsContentModified are shared by these methods and by Save, which writes the base data and used
 * information into the pattern document and rewrites the content file when needed. Load accepts
 * two format versions; with version 1 the content is taken as loaded and written to the file at
 * once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System.IO;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Yc-State.
    /// </summary>
    internal class YcStateData : SinglePatternStateDataBase, IYcStateData
    {
        #region Konstruktoren

        public YcStateData(SinglePatternData singlePattern) : base(singlePattern) { }

        #endregion

        #region IStateDataBase

        /// <summary>
        /// Gets the kind of a <see cref="IStateDataBase"/>.
        /// </summary>
        public override StateKind StateKind
        {
            get { return StateKind.YarnCarrier; }
        }


        /// <summary>
        /// Sets a <see cref="IConnectedData"/> to modified.
        /// </summary>
        public override void SetModified()
        {
            // Changes made while loading or cloning are ignored, so restoring data does not mark
            // the content as dirty; otherwise IsContentModified makes the next UnloadContent or
            // Save rewrite the content file.
            if (!IoStatus.IsLoadingOrCloningActive)
            {
                base.SetModified();
                IsContentModified = true;
            }
        }

        public override void OptimizeMemoryOfNeedleData()
        {
            // Every needle data kind a row uses is cleared, since the switch has no case that
            // keeps one; the base class then does its own clean-up.
            foreach (RowData row in rows)
            {
                foreach (NeedleDataKind needleData in row.UsedNeedleData)
                {
                    switch (needleData)
                    {
                        // other version: case NeedleDataKind.StitchLengthRightYc: (no such kind here)
                        // other version: case NeedleDataKind.StitchLengthLeftYc: (no such kind here)
                        // other version: case NeedleDataKind.SelectionYc: (no such kind here)
                        // other version: case NeedleDataKind.StitchLengthAdjustYc: (no such kind here)
                        // other version: case NeedleDataKind.ProgramCallYc: (no such kind here)
                        // other version: case NeedleDataKind.TakedownValueYc: (no such kind here)
                        // other version: case NeedleDataKind.KnitTensionYc: (no such kind here)
                        // other version: case NeedleDataKind.YcDefinitionColorKey: (no such kind here)
                        // other version: case NeedleDataKind.YcDefinitionColorKeyDisplaySelectionYc3X15: (no such kind here)
                        // other version: case NeedleDataKind.YcDefinitionColorKeyDisplaySelectionX5CSM: (no such kind here)
                            // continue;
                        default:
                            row.Set(needleData, (NeedleDataBase)null);
                            break;
                    }
                }
            }
            base.OptimizeMemoryOfNeedleData();
        }

        public override IMachineData FindMachineData()
        {
            // The lookups below walk from the owning single pattern to its order, pattern
            // collection and project, so they need SinglePattern to be attached to those objects.
            return SinglePattern.Order.PatternCollection.MachineData;
        }

        public override IConfigurationData FindConfigurationData()
        {
            return SinglePattern.Configuration;
        }

        public override IModuleCollection FindModulesDataPresenter()
        {
            return SinglePattern.Order.PatternCollection.PatternProject.ModuleCollection;
        }

        public override IColorArrangementCollection FindColorArrangementDataPresenter()
        {
            return PatternProject.ColorArrangementCollection;
        }

        public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
        {
            return PatternProject.ModuleArrangementCollection;
        }

        #endregion IStateDataBase

        public bool IsContentLoaded { get; set; }

        public bool IsContentModified { get; set; }

        public void SaveContent(IStorageSchema schema = null)
        {
            #region Schema in dem Muster gespeichert wird setzen

            // Without a given schema, the version the project was loaded with is reused when
            // StorageSchema offers it, and the latest one is used otherwise, so a plain save keeps
            // the file in the format it came in.
            if (schema is null)
            {
                schema = new StorageSchema();
                if ((schema.GetPossibleSchemas()).Any((s) => s.SchemaVersion == PatternProject.MetaData.LoadedSchemaVersion))
                {
                    schema.LoadSchema(PatternProject.MetaData.LoadedSchemaVersion);
                }
                else
                {
                    schema.LoadLatestSchema();
                }
            }

            #endregion Schema in dem Muster gespeichert wirdsetzen

            YDocument ydocument = new YDocument();
            ydocument.WriteHeader();
            YElement content = new YElement("YcStateData");

            // Rows are written before columns; LoadContent tells them apart by element name but
            // assigns each group by position, so the order within each group matters.
            foreach (RowData rowData in Rows)
            {
                content.Add(rowData.Save(schema, new YElement("t0")));
            }
            foreach (ColumnData cellData in Columns)
            {
                content.Add(cellData.Save(schema, new YElement("t1")));
            }

            ydocument.Root.Add(content);

            // The path is the working directory followed by C and TemporaryFileName, e.g. a key
            // printed as 7 gives WorkingDirectory + "CYcStateData_7.xml"; the directory string is
            // concatenated as is, so it must end with a separator.
            ydocument.Save($"{SinglePattern.PatternProject.WorkingDirectory}C{TemporaryFileName}");
            IsContentModified = false;
        }

        public void LoadContent()
        {
            // Repeated calls do nothing while the content is already in memory.
            if (!IsContentLoaded)
            {
                string filename = $"{SinglePattern.PatternProject.WorkingDirectory}C{TemporaryFileName}";
                // A missing content file means there is no yarn-carrier state: both flags are
                // reset and the state is removed from its single pattern before returning.
                if (!File.Exists(filename))
                {
                    IsContentLoaded = false;
                    IsContentModified = false;
                    SinglePattern.IsYcStateExisting = false;
                    SinglePattern.RemoveYcState();
                    return;
                }
                YDocument ydocument = YDocument.Load(filename);

                int rowIndex = 0;
                int columnIndex = 0;

                System.Xml.Linq.XmlKind ek;
                YElement element;
                // Elements are read in file order; the n-th t0 fills rows[n] and the n-th t1 fills
                // columns[n], so the file must not hold more of either than this state has rows or
                // columns. Other element kinds are skipped.
                for (ek = ydocument.Root.ElementIteratorXmlKindFirst(out element); ek != XmlKind.None; ek = ydocument.Root.ElementIteratorXmlKindNext(element))
                {
                    switch (ek)
                    {
                        case XmlKind.t0:
                            rows[rowIndex++].Load(element);
                            break;
                        case XmlKind.t1:
                            columns[columnIndex++].Load(element);
                            break;
                    }
                }

                // Id lookups are rebuilt only after all rows and columns are filled, and a fresh
                // change report is created for the new content.
                UpdateIdDictionaries();

                changeReport = new StateDataChangedMessage(this);
                IsContentLoaded = true;
            }
        }

        public void UnloadContent()
        {
            if (IsContentLoaded)
            {
                // Pending changes are saved first, because the loop below drops the needle data
                // and they would otherwise be lost.
                if (IsContentModified)
                {
                    SaveContent();
                }

                foreach (RowData rowData in Rows)
                {
                    // All NeedleDataKind values are cleared, not only the used ones, so each row
                    // holds no needle data afterwards.
                    foreach (NeedleDataKind needleData in Enum.GetValues(typeof(NeedleDataKind)))
                    {
                        rowData.Set(needleData, (NeedleDataBase)null);
                    }
                }

                foreach (ColumnData columnData in Columns)
                {
                    // other version: columnData.Set(ControlDataKind.OpacityUpJacquardControl, null); (no such kind here, so nothing to clear)
                    // other version: columnData.Set(ControlDataKind.OpacityDownJacquardControl, null); (no such kind here, so nothing to clear)
                }

                changeReport = new StateDataChangedMessage(this);
                IsContentLoaded = false;
                IsContentModified = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema's entry for this data set picks the format: -1 writes nothing and returns
            // null, and 2 writes the base data without content as b and the used information as
            // n2; any other value adds nothing.
            switch (schema[StorageDataIdentifier.dataset242])
            {
                case -1:
                    return null;
                case 2:
                    targetNode.Add(SaveWithOrWithoutContent(schema, new YElement("b"), false));
                    targetNode.Add(usedInformation.Save(schema, new YElement("n2")));
                    // Content in memory is rewritten when it was changed, or when the target
                    // schema differs from the loaded one.
                    if (IsContentLoaded && (IsContentModified || schema.SchemaVersion != PatternProject.MetaData.LoadedSchemaVersion))
                    {
                        SaveContent(schema);
                    }
                    // The v attribute records the format only when something was written.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset242]);
                    }
                    break;
            }
            // A node without attributes, such as after an unknown schema value, yields null.
            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            System.Xml.Linq.XmlKind ek;
            YElement element;
            // The v attribute selects the format; -1 is reported as a wrong node and fails, while
            // an unknown version is reported but still returns true.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    for (ek = node.ElementIteratorXmlKindFirst(out element); ek != XmlKind.None; ek = node.ElementIteratorXmlKindNext(element))
                    {
                        if (ek == XmlKind.b)
                        {
                            // After the base data is read, the state is treated as loaded and
                            // modified and the content file is written at once, so later
                            // LoadContent and UnloadContent calls work from that file.
                            if (!base.Load(element))
                            {
                                return false;
                            }
                            IsContentLoaded = true;
                            IsContentModified = true;
                            if (false /* ApplicationSettings.ApplicationKind == ApplicationKind.PhotoEditor: other version, no such member here */ && ApplicationSettings.UIDispatcher != null)
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    SaveContent();
                                });
                            }
                            else
                            {
                                SaveContent();
                            }
                        }
                        else
                        {
                            // Unknown child elements are reported and skipped, and loading
                            // continues.
                            FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                        }
                    }
                    break;
                case 2:
                    // In version 2 only the base data and the used information are read; the
                    // content stays in its file until LoadContent.
                    for (ek = node.ElementIteratorXmlKindFirst(out element); ek != XmlKind.None; ek = node.ElementIteratorXmlKindNext(element))
                    {
                        if (ek == XmlKind.b)
                        {
                            if (!base.Load(element))
                            {
                                return false;
                            }
                        }
                        else if (ek == XmlKind.n2)
                        {
                            if (!usedInformation.Load(element))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.InvalidValue);
                        }
                    }
                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #region IWzl

        protected override string TemporaryFileName
        {
            // The pattern key keeps the content files of different single patterns apart within
            // one working directory.
            get { return $"YcStateData_{SinglePattern.Key}.xml"; }
        }
        #endregion

        public override void UpdateUsedInformation()
        {
            // Used table references are only gathered while the content is in memory; when it is
            // unloaded nothing is updated.
            if (IsContentLoaded)
            {
                // One key set is made for each TableKind value, and the sets are handed, together
                // with this state, to the used information.
                var kindCount = Enum.GetValues(typeof(TableKind)).Length;
                var tableKeys = new HashSet<Key16>[kindCount];
                for (int i = 0; i < kindCount; i++)
                {
                    tableKeys[i] = new HashSet<Key16>();
                }

                Parallel.ForEach(rows, (row) =>
                {
                    foreach (NeedleDataKind needleData in row.UsedNeedleData)
                    {
                        switch (needleData)
                        {
                            // other version: case NeedleDataKind.YcDefinitionColorKey: (no such kind here)
                            // other version: case NeedleDataKind.YcDefinitionColorKeyDisplaySelectionYc3X15: (no such kind here)
                                // INeedleDataYcDefinitionColorKey data = row.GetOrDefault<INeedleDataYcDefinitionColorKey>(needleData);
                                // lock (tableKeys[(int)TableKind.Yc])
                                // {
                                    // foreach (Key16 key in data.Occurrences)
                                    // {
                                        // Key 0 is skipped and never recorded as a used
                                        // yarn-carrier definition.
                                        // if (key.Key != 0)
                                        // {
                                            // tableKeys[(int)TableKind.Yc].Add(key);
                                        // }
                                    // }
                                // }
                                // break;
                        }
                    }
                });
                usedInformation.AddTableReferences(tableKeys, this);
            }
        }
    }
}
