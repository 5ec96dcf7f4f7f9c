/*
 * Reads and writes the XML-like template files that hold a pattern project's configuration and its
 * parameter tables, and marks which table rows came from a template rather than from the firmware
 * baseline. Each loader first builds a throwaway pattern collection for the template's machine and
 * gauge and fills it through ITemplateManager. It then walks the file's root child elements in
 * document order, loads each known element into the matching project table, and compares rows
 * against the throwaway collection to set IsFromTemplate, IsFirmware and MatchingName. The
 * exporters run the same comparison the other way and write the rows that are absent from that
 * baseline or differ from it. Temporary collections and modules are released with Cleanup when the
 * work ends, and Version attributes decide which files the loaders accept.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Implements IUserTemplates with no instance state of its own. The two static version fields
    /// at the end are the only members shared between calls, and every service this class uses is
    /// fetched from DependencyInjectionFactory inside the method that needs it. Callers can
    /// therefore use one instance for any mix of exports, imports and checks without any order of
    /// calls, as long as each template file was written by the matching exporter here.
    /// </summary>
    internal class UserTemplates : IUserTemplates
    {
        /// <summary>
        /// Writes a configuration template. PatternConfiguration.Save writes into a
        /// ConfigurationData root, and root attributes then record the project kind, machine id,
        /// needle hook gauge, needle gauge, type name and configuration version.
        /// GetInfosFromConfigurationTemplate and IsConfigurationTemplateCompatibleWithMachine read
        /// those attributes without touching the body. When the project has no PatternCollection,
        /// the body stays empty and every machine-related attribute comes from a null value.
        /// </summary>
        public void ExportConfigurationTemplate(IPatternProjectData patternProjectData, string filename)
        {
            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // LoadLatestSchema runs before the schema is handed to PatternConfiguration.Save
            // below. Save receives the schema as an argument, so reordering these calls would hand
            // Save a schema that has not been loaded yet.
            storageSchema.LoadLatestSchema();

            YDocument document = new();
            // WriteHeader is called on the empty document before the root element exists. The root
            // is assigned only afterwards, at the ConfigurationData step below.
            document.WriteHeader();

            // Only PatternKw counts as the Kw kind here. Every other ProjectKind writes IsKw as
            // False, and IsConfigurationTemplateCompatibleWithMachine later compares this flag
            // strictly against the caller's isKw.
            bool isKw = patternProjectData.ProjectKind == PatternProjectKind.PatternKw;
            // The null-conditional on PatternCollection makes all four values null together when
            // the project has no collection. ToString on a null nullable gives empty text, so the
            // Machine, NeedleHook and NeedleGauge attributes below are still written but parse to
            // 0 when read back.
            int? machineId = patternProjectData.PatternCollection?.MachineData.Attrib.BaseData.DalranixMcId;
            int? needleHookGaugeId = patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.NeedleHookGaugeId;
            byte? needleGaugeId = patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.GaugeId;
            string? typeName = patternProjectData.PatternCollection?.MachineData.Attrib.BaseData.TypeName;


            // The root is assigned to the document before Save runs, so the configuration body is
            // written as children of the element that becomes the document root, and the
            // attributes set afterwards land on that same element.
            YElement rootNode = new("ConfigurationData");
            document.Root = rootNode;
            patternProjectData.PatternCollection?.PatternConfiguration.Save(storageSchema, rootNode);

            // The attributes are set after the body has been saved. IsKw and Machine are the two
            // that GetInfosFromConfigurationTemplate and
            // IsConfigurationTemplateCompatibleWithMachine read without a presence check, so they
            // must stay on this element for those readers to work.
            document.Root.SetAttributeValue("IsKw", isKw.ToString());
            document.Root.SetAttributeValue("Machine", machineId.ToString());
            document.Root.SetAttributeValue("NeedleHook", needleHookGaugeId.ToString());
            document.Root.SetAttributeValue("NeedleGauge", needleGaugeId.ToString());
            document.Root.SetAttributeValue("TypeName", typeName);
            // The Version value comes from version_Configuration. LoadConfigurationTemplate
            // accepts a file only when this attribute parses to exactly 1, so changing the field
            // also decides which files that loader will take.
            document.Root.SetAttributeValue("Version", version_Configuration.ToString());

            document.Save(filename);
        }

        /// <summary>
        /// Restores PatternConfiguration from a configuration template and reports whether it
        /// worked. It returns false when the file is missing, when Version is not 1, when the
        /// project has no PatternCollection, or when PatternConfiguration.Load itself returns
        /// false. The usedFromTemplateEditor argument plays no part in the result.
        /// </summary>
        public bool LoadConfigurationTemplate(IPatternProjectData patternProjectData, string filename, bool usedFromTemplateEditor)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            // The whole document is loaded here. Only the root element is used afterwards, both
            // for the Version check and as the node handed to PatternConfiguration.Load.
            YDocument document = YDocument.Load(filename);
            // Version text that does not parse leaves version at 0, which fails the check below.
            // For example, Version="1" passes, while Version="2", the value that
            // ExportSetupDataTemplate writes into setup templates, is rejected here.
            int.TryParse(document.Root!.Attribute("Version").Value, out int version);
            // The && chain short-circuits. PatternConfiguration.Load runs only after the version
            // check and the collection null check have both passed, so a project without a
            // PatternCollection returns false without reaching Load.
            if (version == 1 && patternProjectData.PatternCollection != null && patternProjectData.PatternCollection.PatternConfiguration.Load(document.Root))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads only the root attributes of a configuration template. The return value pairs IsKw
        /// with the machine id in a one-entry dictionary, and the out parameters carry the needle
        /// hook gauge, the needle gauge and the type name. A missing file returns an empty
        /// dictionary, and the out values stay 0, 0 and empty text.
        /// </summary>
        public Dictionary<bool, int> GetInfosFromConfigurationTemplate(string filename, out int machineNeedleHook, out byte machineGauge, out string typeName)
        {
            // The out parameters get their defaults first, so they are assigned on every path.
            // That covers the early return for a missing file and any optional attribute that
            // turns out to be absent.
            machineNeedleHook = 0; machineGauge = 0; typeName = string.Empty;

            if (!File.Exists(filename))
            {
                return [];
            }

            YDocument document = YDocument.Load(filename);
            // IsKw and Machine are read without a presence check, so the expected input is a file
            // from ExportConfigurationTemplate, which always sets both. Text that does not parse
            // becomes false and 0, in the same way as an empty Machine written for a project
            // without a collection.
            bool.TryParse(document.Root!.Attribute("IsKw").Value, out bool isKw);
            int.TryParse(document.Root!.Attribute("Machine").Value, out int machineId);
            // NeedleHook, NeedleGauge and TypeName are optional, and when one is absent its
            // default from above stays in place. For example, a file with only IsKw="True" and
            // Machine="12" returns {true: 12}, with 0, 0 and empty text in the out parameters.
            if (document.Root!.Attribute("NeedleHook") is not null)
            {
                int.TryParse(document.Root!.Attribute("NeedleHook").Value, out machineNeedleHook);
            }
            if (document.Root!.Attribute("NeedleGauge") is not null)
            {
                // NeedleGauge is parsed as a byte, matching the byte gauge id written on export. A
                // value above 255, or text that is not a number, fails TryParse and leaves
                // machineGauge at 0.
                byte.TryParse(document.Root!.Attribute("NeedleGauge").Value, out machineGauge);
            }
            if (document.Root!.Attribute("TypeName") is not null)
            {
                typeName = document.Root!.Attribute("TypeName").Value;
            }

            // The result is a Dictionary<bool, int> with exactly one entry. Callers read the
            // single pair to get both the kind flag and the machine id, and a missing file is
            // recognised by the dictionary being empty.
            return new Dictionary<bool, int> { { isKw, machineId } };
        }

        /// <summary>
        /// Decides whether a configuration template fits a given machine. It checks, in order, for
        /// a non-zero machine id in the file, for matching Kw kinds, for matching clamp support and
        /// clamp configuration, and for matching band take-down availability. The first check that
        /// fails returns false, and passing all of them returns true. The template's machine is
        /// loaded through a fresh IMachineData read by id so that its attributes can be compared
        /// with the caller's.
        /// </summary>
        public bool IsConfigurationTemplateCompatibleWithMachine(string filename, IMachineData machineData, bool isKw)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            YDocument document = YDocument.Load(filename);
            // These are the same two attributes that ExportConfigurationTemplate always writes.
            // Text that does not parse becomes false and 0 here, and the checks below then decide
            // the result from those values.
            bool.TryParse(document.Root!.Attribute("IsKw").Value, out bool isKwInTemplate);
            int.TryParse(document.Root!.Attribute("Machine").Value, out int machineIdInTemplate);

            // A zero id covers both a Machine attribute of 0 and text that failed to parse,
            // including the empty text written for a project without a collection. Any of these
            // makes the template incompatible before any machine data is read.
            if (machineIdInTemplate == 0)
            {
                return false;
            }

            // A Kw template never matches a non-Kw request and the reverse also fails, whatever
            // machine the file names.
            if (isKwInTemplate != isKw)
            {
                return false;
            }

            // A separate IMachineData instance is read for the template's machine id. The caller's
            // machineData is only compared against it in this method and is never assigned to.
            IMachineData machineDataInTemplate = DependencyInjectionFactory.GetInstance<IMachineData>();
            machineDataInTemplate.Read(machineIdInTemplate);

            // Clamp support must agree in both directions. A clamp-capable template on a machine
            // without clamps fails, and so does a template without clamps on a clamp-capable
            // machine.
            if (machineDataInTemplate.Attrib.Clamp.IsClampPossible != machineData.Attrib.Clamp.IsClampPossible)
            {
                return false;
            }
            // When clamps exist, the machine's UsedConfig must equal at least one of the template
            // machine's PossibleConfigurations on all five compared fields. For example, if every
            // candidate has a different CountYcTracks from UsedConfig, clampMatch stays false and
            // the method returns false even when the left and right positions agree.
            if (machineDataInTemplate.Attrib.Clamp.IsClampPossible)
            {
                bool clampMatch = false;
                foreach (IMcAttribClampItem item in machineDataInTemplate.Attrib.Clamp.PossibleConfigurations)
                {
                    // All five fields must match within one candidate, so a match spread over
                    // different candidates does not count. The loop keeps going after a match, but
                    // that cannot change the outcome, because clampMatch is only ever set to true.
                    if (machineData.Attrib.Clamp.UsedConfig.CountClampPosLeft == item.CountClampPosLeft
                     && machineData.Attrib.Clamp.UsedConfig.CountClampPosRight == item.CountClampPosRight
                     && machineData.Attrib.Clamp.UsedConfig.IsMotorDrivenClamp == item.IsMotorDrivenClamp
                     && machineData.Attrib.Clamp.UsedConfig.CollectionClamp == item.CollectionClamp
                     && machineData.Attrib.Clamp.UsedConfig.CountYcTracks == item.CountYcTracks)
                    {
                        clampMatch = true;
                    }
                }
                if (!clampMatch)
                {
                    return false;
                }
            }
            // Band take-down availability must agree exactly, in the same two-way manner as clamp
            // support. This is the last check, so reaching the return below means the template is
            // compatible.
            if (machineDataInTemplate.Attrib.BandTakeDown.IsAvailable != machineData.Attrib.BandTakeDown.IsAvailable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads a setup template's tables into the project with each table's Load and then sets
        /// provenance flags against a firmware baseline built for the template's machine and gauge.
        /// It returns false for an empty or missing filename, or when processing an element throws;
        /// otherwise it returns true. Unlike LoadParameterTableData, the type of the baseline
        /// collection follows the project's ProjectKind rather than the file's IsKw attribute.
        /// </summary>
        public bool LoadParameterTableDataInNewPattern(IPatternProjectData patternProjectData, string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return false;
            }

            YDocument document = YDocument.Load(filename);

            IPatternCollection temporaryTableData;
            // Only PatternKw gets the Kw collection type, and every other kind uses
            // IPatternCollection. This keeps the baseline tables of the same kind as the project
            // tables they are compared with.
            if (patternProjectData.ProjectKind is not (PatternProjectKind.PatternKw /* or PatternProjectKind.FirmwareDataKw (other version) */))
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            }
            else
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
            }

            (int machineId, byte gaugeId, byte hookGaugeId) = GetMachineAndGaugeFromSetupTemplate(filename);
            // The template manager is fetched before the machine data is set, but it is only used
            // after the project's machine data has been copied onto the baseline.
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // Machine data is read for the template's ids first, and then the project's own
            // machine data is copied onto it with CopyTo. The baseline therefore follows the
            // project's machine when a PatternCollection exists, and the ids from the file
            // otherwise.
            temporaryTableData.MachineData.Read(machineId, gaugeId, hookGaugeId);
            patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableData.MachineData);
            // LoadTemplates must run after the machine data is in place. ChangeGauge then aligns
            // the loaded tables with that machine data's GaugeId, and
            // CheckAndSetIsFromTemplateInitial compares the project rows against this result.
            templateManager.LoadTemplates(temporaryTableData);
            templateManager.ChangeGauge(temporaryTableData.PatternProject, temporaryTableData.MachineData.Attrib.Gauges.GaugeId);

            // Versions 1 and 2 are both accepted. The value is passed on to
            // CheckAndSetIsFromTemplateInitial, where version 1 forces the full comparison with
            // the firmware for the indexed tables, while version 2 keeps the IsFromTemplate flags
            // already stored in the file.
            int.TryParse(document.Root!.Attribute("Version").Value, out int version);
            if (version == 1 || version == 2)
            {
                try
                {
                    // Elements are handled in document order, and names without a case are
                    // ignored. Each table case loads first and sets flags afterwards, because the
                    // flagging walks the keys of the table that was just loaded.
                    foreach (YElement element in document.Root!.ElementsXmlKind())
                    {
                        switch (element.Name.LocalName)
                        {
                            case "MainTakeDown":
                                patternProjectData.TableTakeDownMain.Load(element);
                                // The flagging uses the default isUserTemplateEditor of false. For
                                // a version 2 file, that call only refreshes IsFirmware and
                                // MatchingName on this table, and IsFromTemplate stays as it was
                                // loaded from the element.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.MainTakeDown, patternProjectData, temporaryTableData, version);
                                break;
                            case "AuxiliaryTakeDown":
                                patternProjectData.TableTakeDownAuxiliary.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.AuxiliaryTakeDown, patternProjectData, temporaryTableData, version);
                                break;
                            case "YDI":
                                patternProjectData.TableYdi.Load(element);
                                // YDI has its own element and its own flag case. The flagging
                                // compares each row's YdiIndex and content with the baseline row
                                // at the same key.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.YDI, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchLength":
                                patternProjectData.TableStitchLength.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchLength, patternProjectData, temporaryTableData, version);
                                break;
                            // StitchLengthSettings carries no table; it sets IsStitchLengthInMM.
                            // When an s1 attribute is present, element.AttribValue supplies the
                            // bool that is assigned, and without a PatternCollection the value is
                            // read and then dropped.
                            case "StitchLengthSettings":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s1")
                                    {
                                        element.AttribValue(out bool isStitchLengthInMM);
                                        if (patternProjectData.PatternCollection != null)
                                        {
                                            patternProjectData.PatternCollection.PatternConfiguration.IsStitchLengthInMM = isStitchLengthInMM;
                                        }
                                    }
                                }
                                break;
                            case "GroupCorrection":
                                patternProjectData.TableStitchLengthGroup.Load(element);
                                // Group correction rows are flagged by NpgkIndex and content,
                                // following the same rule as the other indexed tables for version
                                // 1 files.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.GroupCorrection, patternProjectData, temporaryTableData, version);
                                break;
                            case "Speed":
                                patternProjectData.TableCarriageSpeed.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Speed, patternProjectData, temporaryTableData, version);
                                break;
                            case "Cycle":
                                patternProjectData.TableCycle.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Cycle, patternProjectData, temporaryTableData, version);
                                break;
                            case "ColumnCycle":
                                patternProjectData.TableColumnCycle.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.ColumnCycle, patternProjectData, temporaryTableData, version);
                                break;
                            case "Racking":
                                patternProjectData.TableRackingCorrection.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Racking, patternProjectData, temporaryTableData, version);
                                break;
                            case "PresserFoot":
                                patternProjectData.TablePresserFootCorrection.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.PresserFoot, patternProjectData, temporaryTableData, version);
                                break;
                            case "Fournisseur":
                                patternProjectData.TableSfoInit.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Fournisseur, patternProjectData, temporaryTableData, version);
                                break;
                            case "FunctionCall":
                                patternProjectData.TableRowSintralFunctionCall.Load(element);
                                // Sintral function call rows are compared with the firmware for
                                // every version, so this flagging can mark rows even in a version
                                // 2 file. It also renames non-firmware rows that have no
                                // MatchingName.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.FunctionCall, patternProjectData, temporaryTableData, version);
                                break;
                            case "SintralCall":
                                patternProjectData.TableSintralPrint.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralCall, patternProjectData, temporaryTableData, version);
                                break;
                            case "SintralFunction":
                                patternProjectData.TableGlobalSintralFunctionCall.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralFunction, patternProjectData, temporaryTableData, version);
                                break;
                            // The stitch density table sits under ShapeCollection.Grading. With no
                            // ShapeCollection, the null-conditional skips the load, and the
                            // matching flag case in CheckAndSetIsFromTemplateInitial also stops
                            // early, so nothing changes for this element.
                            case "StitchDensity":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                patternProjectData.ShapeCollection?.Grading.TableStitchDensity.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchDensity, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchDensitySettings":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                // The s2 attribute restores GradingProperties.StitchDensityTo as a
                                // double. The value is assigned only when the project has a
                                // ShapeCollection.
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s2")
                                    {
                                        element.AttribValue(out double stitchDensityTo);
                                        if (patternProjectData.ShapeCollection != null)
                                        {
                                            patternProjectData.ShapeCollection.Grading.GradingProperties.StitchDensityTo = stitchDensityTo;
                                        }
                                    }
                                }
                                break;
                            // SintralFunctionSelection restores two keys from its attributes. s3
                            // feeds SintralFunctionTransferKey and s4 feeds
                            // SintralFunctionBeforeStartKey, each built as a new key from the
                            // ushort that AttribValue reads. The assignment happens only when the
                            // project has a ShapeCollection.
                            case "SintralFunctionSelection":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    switch (attribute.Name.LocalName)
                                    {
                                        case "s3":
                                            element.AttribValue(out ushort sintralFunctionTransferKeyId);
                                            if (patternProjectData.ShapeCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionTransferKey = new((ushort)sintralFunctionTransferKeyId);
                                            }
                                            break;
                                        case "s4":
                                            element.AttribValue(out ushort sintralFunctionBeforeStartKeyId);
                                            if (patternProjectData.ShapeCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = new((ushort)sintralFunctionBeforeStartKeyId);
                                            }
                                            break;
                                    }
                                }
                                break;
                            case "Colors":
                                patternProjectData.TableColor.Load(element);
                                // Colors are compared with the two-argument IsEqual during
                                // flagging, the same form that the export and the startup check
                                // use, so all three agree on what counts as a changed color row.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Colors, patternProjectData, temporaryTableData, version);
                                break;
                            case "NeedleBedDistance":
                                patternProjectData.TableNeedleBedDistance.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.NeedleBedDistance, patternProjectData, temporaryTableData, version);
                                break;
                            // The control-data defaults are applied to every single pattern of
                            // every order. Each DesignState loads the element, the
                            // collection-level SinglePatternDefaults are re-initialised from that
                            // state, references are checked, and the transaction client is
                            // updated. With several single patterns, the collection defaults end
                            // up initialised from the last one processed.
                            case "ControlDataDefaultValues":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Fabric ||
                                    patternProjectData.ProjectKind == PatternProjectKind.FabricKw ||
                                    patternProjectData.ProjectKind == PatternProjectKind.Shape ||
                                    patternProjectData.ProjectKind == PatternProjectKind.ShapeKw (other version) */)
                                {
                                    continue;
                                }
                                foreach (IOrderData order in patternProjectData.PatternCollection?.Orders)
                                {
                                    foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                                    {
                                        singlePattern.DesignState.DefaultControlData.Load(element);
                                        singlePattern.PatternProject.PatternCollection?.SinglePatternDefaults.DefaultControlDataOfState.InitFrom(singlePattern.DesignState.DefaultControlData);
                                        singlePattern.DesignState.DefaultControlData.CheckValidReferences();
                                        singlePattern.DesignState.UpdateTransactionClient();
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    temporaryTableData.Cleanup();
                    return false;
                }
            }

            // On the success path the baseline is released as well. It was needed only for
            // comparison and holds nothing that the project keeps.
            temporaryTableData.Cleanup();
            return true;
        }

        /// <summary>
        /// A variant of the setup template loader that uses each table's LoadTemplate(element,
        /// false) instead of Load. GroupCorrection is the exception and still uses Load. There is
        /// no YDI or ControlDataDefaultValues case, so those elements are skipped. Building the
        /// baseline, the version check, the flagging and the handling of failures are the same as
        /// in LoadParameterTableDataInNewPattern.
        /// </summary>
        public bool LoadSetupDataTemplateForKnittingElement(IPatternProjectData patternProjectData, string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return false;
            }

            YDocument document = YDocument.Load(filename);

            IPatternCollection temporaryTableData;
            // As in the sibling loader, the type of the baseline collection follows the project's
            // kind, with only PatternKw choosing IPatternCollectionKw.
            if (patternProjectData.ProjectKind is not (PatternProjectKind.PatternKw /* or PatternProjectKind.FirmwareDataKw (other version) */))
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            }
            else
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
            }

            (int machineId, byte gaugeId, byte hookGaugeId) = GetMachineAndGaugeFromSetupTemplate(filename);
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // The read, copy, load and gauge change run in the same order as in
            // LoadParameterTableDataInNewPattern, so both loaders build identical baselines for
            // the same project and file.
            temporaryTableData.MachineData.Read(machineId, gaugeId, hookGaugeId);
            patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableData.MachineData);
            templateManager.LoadTemplates(temporaryTableData);
            templateManager.ChangeGauge(temporaryTableData.PatternProject, temporaryTableData.MachineData.Attrib.Gauges.GaugeId);

            // A version outside 1 and 2 skips the element loop entirely; the baseline is still
            // built and released below.
            int.TryParse(document.Root!.Attribute("Version").Value, out int version);
            if (version == 1 || version == 2)
            {
                try
                {
                    // Unknown element names fall through the switch untouched, and in this method
                    // that includes YDI and ControlDataDefaultValues.
                    foreach (YElement element in document.Root!.ElementsXmlKind())
                    {
                        switch (element.Name.LocalName)
                        {
                            case "MainTakeDown":
                                // The indexed tables here are loaded with LoadTemplate and a false
                                // second argument. The flagging afterwards is the same as for the
                                // Load-based loaders and still depends on the version read from
                                // the file.
                                patternProjectData.TableTakeDownMain.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.MainTakeDown, patternProjectData, temporaryTableData, version);
                                break;
                            case "AuxiliaryTakeDown":
                                patternProjectData.TableTakeDownAuxiliary.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.AuxiliaryTakeDown, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchLength":
                                patternProjectData.TableStitchLength.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchLength, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchLengthSettings":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s1")
                                    {
                                        element.AttribValue(out bool isStitchLengthInMM);
                                        if (patternProjectData.PatternCollection != null)
                                        {
                                            patternProjectData.PatternCollection.PatternConfiguration.IsStitchLengthInMM = isStitchLengthInMM;
                                        }
                                    }
                                }
                                break;
                            // GroupCorrection is the one table in this method that is loaded with
                            // Load rather than LoadTemplate. Its flagging call is the same as for
                            // the other tables.
                            case "GroupCorrection":
                                patternProjectData.TableStitchLengthGroup.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.GroupCorrection, patternProjectData, temporaryTableData, version);
                                break;
                            case "Speed":
                                patternProjectData.TableCarriageSpeed.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Speed, patternProjectData, temporaryTableData, version);
                                break;
                            case "Cycle":
                                patternProjectData.TableCycle.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Cycle, patternProjectData, temporaryTableData, version);
                                break;
                            case "ColumnCycle":
                                patternProjectData.TableColumnCycle.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.ColumnCycle, patternProjectData, temporaryTableData, version);
                                break;
                            case "Racking":
                                patternProjectData.TableRackingCorrection.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Racking, patternProjectData, temporaryTableData, version);
                                break;
                            case "PresserFoot":
                                patternProjectData.TablePresserFootCorrection.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.PresserFoot, patternProjectData, temporaryTableData, version);
                                break;
                            case "Fournisseur":
                                patternProjectData.TableSfoInit.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Fournisseur, patternProjectData, temporaryTableData, version);
                                break;
                            case "FunctionCall":
                                patternProjectData.TableRowSintralFunctionCall.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.FunctionCall, patternProjectData, temporaryTableData, version);
                                break;
                            case "SintralCall":
                                patternProjectData.TableSintralPrint.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralCall, patternProjectData, temporaryTableData, version);
                                break;
                            case "SintralFunction":
                                patternProjectData.TableGlobalSintralFunctionCall.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralFunction, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchDensity":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                // Stitch density goes through LoadTemplate on the grading table
                                // when a ShapeCollection exists. Without one, the flag case
                                // returns early just as it does for the Load-based loaders.
                                patternProjectData.ShapeCollection?.Grading.TableStitchDensity.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchDensity, patternProjectData, temporaryTableData, version);
                                break;
                            case "StitchDensitySettings":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s2")
                                    {
                                        element.AttribValue(out double stitchDensityTo);
                                        if (patternProjectData.ShapeCollection != null)
                                        {
                                            patternProjectData.ShapeCollection.Grading.GradingProperties.StitchDensityTo = stitchDensityTo;
                                        }
                                    }
                                }
                                break;
                            // Here both ShapeCollection and PatternCollection must be present
                            // before either key is assigned, so a project without a
                            // PatternCollection simply skips the selection.
                            case "SintralFunctionSelection":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    switch (attribute.Name.LocalName)
                                    {
                                        case "s3":
                                            element.AttribValue(out ushort sintralFunctionTransferKeyId);
                                            if (patternProjectData.ShapeCollection != null && patternProjectData.PatternCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionTransferKey = new((ushort)sintralFunctionTransferKeyId);
                                            }
                                            break;
                                        case "s4":
                                            element.AttribValue(out ushort sintralFunctionBeforeStartKeyId);
                                            if (patternProjectData.ShapeCollection != null && patternProjectData.PatternCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = new((ushort)sintralFunctionBeforeStartKeyId);
                                            }
                                            break;
                                    }
                                }
                                break;
                            case "Colors":
                                patternProjectData.TableColor.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Colors, patternProjectData, temporaryTableData, version);
                                break;
                            case "NeedleBedDistance":
                                patternProjectData.TableNeedleBedDistance.LoadTemplate(element, false);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.NeedleBedDistance, patternProjectData, temporaryTableData, version);
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    temporaryTableData.Cleanup();
                    return false;
                }
            }

            temporaryTableData.Cleanup();
            return true;
        }

        /// <summary>
        /// The main setup template loader, with two modes. Normally it keeps the project's machine
        /// data and builds a baseline from the template's ids. With isUserTemplateEditor set, it
        /// uses the default machine ids and pushes the baseline's machine data and gauge into the
        /// project. In that mode it also patches stitch lengths before loading, forces the full
        /// comparison with the firmware for every version, and can create a first order so that the
        /// control-data defaults have a single pattern to go into.
        /// </summary>
        public bool LoadParameterTableData(IPatternProjectData patternProjectData, string filename, bool isUserTemplateEditor)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return false;
            }

            YDocument document = YDocument.Load(filename);

            // Here the kind comes from the file, so a Kw template builds a Kw baseline even for a
            // project that is not Kw, unlike the loaders that decide by ProjectKind.
            bool isKw = GetKwFromSetupDataTemplate(filename);
            (int machineId, byte gaugeId, byte hookGaugeId) = GetMachineAndGaugeFromSetupTemplate(filename, isUserTemplateEditor);

            // The Kw or plain collection type is chosen from the file's flag read just above, not
            // from the project.
            IPatternCollection temporaryTableData = isKw ? DependencyInjectionFactory.GetInstance<IPatternCollectionKw>() : DependencyInjectionFactory.GetInstance<IPatternCollection>();
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // In editor mode GetMachineAndGaugeFromSetupTemplate has returned the defaults, so
            // this reads the default machine whatever the file names.
            temporaryTableData.MachineData.Read(machineId, gaugeId, hookGaugeId);

            if (isUserTemplateEditor)
            {
                // Editor mode reverses the copy. Machine data reached through the baseline's
                // PatternProject.PatternCollection is copied into the project, and the project's
                // PatternProject is switched to the baseline gauge, so the project being edited
                // takes on the baseline machine.
                temporaryTableData.PatternProject.PatternCollection?.MachineData.CopyTo(patternProjectData.PatternCollection?.MachineData);
                templateManager.ChangeGauge(patternProjectData.PatternCollection?.PatternProject, temporaryTableData.MachineData.Attrib.Gauges.GaugeId);
            }
            else
            {
                // Outside the editor, the project's machine data is copied over what was read, as
                // in the other loaders. The baseline then matches the machine the project already
                // uses.
                patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableData.MachineData);
            }

            // Templates are loaded only after the copy above, so in either mode the baseline
            // reflects the final machine data before ChangeGauge aligns its tables.
            templateManager.LoadTemplates(temporaryTableData);
            templateManager.ChangeGauge(temporaryTableData.PatternProject, temporaryTableData.MachineData.Attrib.Gauges.GaugeId);

            // Versions 1 and 2 are accepted, and in editor mode the version no longer limits which
            // rows get the full comparison, because the editor flag forces it.
            int.TryParse(document.Root!.Attribute("Version").Value, out int version);
            if (version == 1 || version == 2)
            {
                try
                {
                    foreach (YElement element in document.Root!.ElementsXmlKind())
                    {
                        switch (element.Name.LocalName)
                        {
                            case "MainTakeDown":
                                patternProjectData.TableTakeDownMain.Load(element);
                                // The editor flag is forwarded to every flagging call. In editor
                                // mode, version 2 files therefore get the same full comparison
                                // with the firmware as version 1 files.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.MainTakeDown, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "AuxiliaryTakeDown":
                                patternProjectData.TableTakeDownAuxiliary.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.AuxiliaryTakeDown, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "YDI":
                                patternProjectData.TableYdi.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.YDI, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "StitchLength":
                                // In the editor, the project's stitch length table is patched with
                                // gauge entries from a firmware module before the template rows
                                // are loaded. Template rows then overwrite whatever the patch
                                // filled in.
                                if (isUserTemplateEditor)
                                {
                                    PatchStitchLengthTable(patternProjectData.TableStitchLength, patternProjectData);
                                }
                                XElement n = element.ToXElement();
                                patternProjectData.TableStitchLength.Load(element);
                                // Flagging for stitch length compares against its own patched
                                // firmware module, not against temporaryTableData, and only
                                // IsFirmware is decided from the baseline passed in here.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchLength, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "StitchLengthSettings":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s1")
                                    {
                                        element.AttribValue(out bool isStitchLengthInMM);
                                        if (patternProjectData.PatternCollection != null)
                                        {
                                            patternProjectData.PatternCollection.PatternConfiguration.IsStitchLengthInMM = isStitchLengthInMM;
                                        }
                                    }
                                }
                                // The settings element changes only the IsStitchLengthInMM flag
                                // and adds no rows, so there is no flagging call for it.
                                break;
                            case "GroupCorrection":
                                patternProjectData.TableStitchLengthGroup.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.GroupCorrection, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "Speed":
                                patternProjectData.TableCarriageSpeed.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Speed, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "Cycle":
                                patternProjectData.TableCycle.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Cycle, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "ColumnCycle":
                                patternProjectData.TableColumnCycle.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.ColumnCycle, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "Racking":
                                patternProjectData.TableRackingCorrection.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Racking, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "PresserFoot":
                                patternProjectData.TablePresserFootCorrection.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.PresserFoot, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "Fournisseur":
                                patternProjectData.TableSfoInit.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Fournisseur, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "FunctionCall":
                                patternProjectData.TableRowSintralFunctionCall.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.FunctionCall, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "SintralCall":
                                patternProjectData.TableSintralPrint.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralCall, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "SintralFunction":
                                patternProjectData.TableGlobalSintralFunctionCall.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralFunction, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "StitchDensity":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                patternProjectData.ShapeCollection?.Grading.TableStitchDensity.Load(element);
                                // Stitch density flags are forwarded the editor flag but do not
                                // use it; that flag case compares every row regardless of version
                                // or mode.
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchDensity, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "StitchDensitySettings":
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                {
                                    continue;
                                }
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    if (attribute.Name == "s2")
                                    {
                                        element.AttribValue(out double stitchDensityTo);
                                        if (patternProjectData.ShapeCollection != null)
                                        {
                                            patternProjectData.ShapeCollection.Grading.GradingProperties.StitchDensityTo = stitchDensityTo;
                                        }
                                    }
                                }
                                break;
                            case "SintralFunctionSelection":
                                foreach (XAttribute attribute in element.AttribsXmlKind())
                                {
                                    switch (attribute.Name.LocalName)
                                    {
                                        case "s3":
                                            element.AttribValue(out ushort sintralFunctionTransferKeyId);
                                            if (patternProjectData.ShapeCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionTransferKey = new((ushort)sintralFunctionTransferKeyId);
                                            }
                                            break;
                                        case "s4":
                                            element.AttribValue(out ushort sintralFunctionBeforeStartKeyId);
                                            if (patternProjectData.ShapeCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = new((ushort)sintralFunctionBeforeStartKeyId);
                                            }
                                            break;
                                    }
                                }
                                break;
                            case "Colors":
                                patternProjectData.TableColor.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Colors, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "NeedleBedDistance":
                                patternProjectData.TableNeedleBedDistance.Load(element);
                                CheckAndSetIsFromTemplateInitial(SetupTemplateItem.NeedleBedDistance, patternProjectData, temporaryTableData, version, isUserTemplateEditor);
                                break;
                            case "ControlDataDefaultValues":
                                // In the editor, a project with no orders cannot receive
                                // control-data defaults. A first order with a minimal single
                                // pattern is therefore created, and the whole load restarts from
                                // the file, with the nested call's result returned directly. If
                                // creation does not return Ok, this element is skipped with
                                // continue.
                                if (isUserTemplateEditor && !patternProjectData.PatternCollection.Orders.Any())
                                {
                                    IOrderManagement orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
                                    // The creating info describes a pattern of one row by one
                                    // needle, with clamp, start, comb and pickup options turned
                                    // off. The colour index and the needle-data id are fixed
                                    // values used as they stand.
                                    SinglePatternCreatingInfo singlePatternCreatingInfo = new()
                                    {
                                        NrOfRows = 1,
                                        NrOfNeedles = 1,
                                        SinglePatternFilling =
                                        {
                                            DefaultColorIndex = new Key16((ushort)4),
                                            DefaultNeedleData = new UnionKeKeyOrId(new Guid("a1159eba-629b-4cc7-93e3-203586fd1bf1")),
                                        },
                                        CombUsage = Data.PatternData.Config.CombUsage.None,
                                        UseClamp = false,
                                        UsePickupAfterPressOff = false,
                                        IsCombThreadModule = false,
                                        IsClampingAtCastOff = false,
                                        StartData = DependencyInjectionFactory.GetInstance<IStartData>(),
                                        UseStart = false,
                                        SelectedFabricType = FabricType.FullyFashion,
                                        // SelectedKnittingTechnology = KnittingTechnology.None, (other version: KnittingTechnology holds no "none")
                                    };
                                    // The recursive call reads the file again and applies every
                                    // element again, including those already handled in this pass,
                                    // now with an order in place.
                                    if (orderManagement.CreateFirstOrderWithNewSinglePattern(patternProjectData.PatternCollection, ref singlePatternCreatingInfo, out ISinglePatternData singlePatternCreated) == OrderErrorCode.Ok)
                                    {
                                        return LoadParameterTableData(patternProjectData, filename, isUserTemplateEditor);
                                    }
                                    continue;
                                }
                                if (false /* patternProjectData.ProjectKind == PatternProjectKind.Fabric (other version) */)
                                {
                                    continue;
                                }
                                // Unlike LoadParameterTableDataInNewPattern and
                                // ImportParameterTableData, this path does not re-initialise the
                                // collection's SinglePatternDefaults from the loaded state; it
                                // only loads, checks references and updates the transaction
                                // client.
                                foreach (IOrderData order in patternProjectData.PatternCollection?.Orders)
                                {
                                    foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                                    {
                                        singlePattern.DesignState.DefaultControlData.Load(element);
                                        singlePattern.DesignState.DefaultControlData.CheckValidReferences();
                                        singlePattern.DesignState.UpdateTransactionClient();
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    temporaryTableData.Cleanup();
                    return false;
                }
            }

            temporaryTableData.Cleanup();
            return true;
        }

        /// <summary>
        /// Returns the IsKw root attribute of a setup template. A missing file or text that does
        /// not parse gives false, the same answer as a file that really holds False.
        /// </summary>
        public bool GetKwFromSetupDataTemplate(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            YDocument document = YDocument.Load(filename);

            bool.TryParse(document.Root!.Attribute("IsKw").Value, out bool isKw);
            return isKw;
        }

        /// <summary>
        /// Reads the machine, gauge and needle hook gauge ids from a setup template's root. A
        /// missing file, all three values being zero, or isUsedInTemplateEditor being set each
        /// return the MachineData defaults, with DefaultGaugeId used for both gauge slots.
        /// Otherwise the parsed values are returned as they are, so a partial set such as
        /// Machine="12" without gauges gives (12, 0, 0).
        /// </summary>
        public (int machineId, byte gaugeId, byte needleHookGaugeId) GetMachineAndGaugeFromSetupTemplate(string filename, bool isUsedInTemplateEditor = false)
        {
            if (!File.Exists(filename))
            {
                return (MachineData.DefaultMcId, MachineData.DefaultGaugeId, MachineData.DefaultGaugeId);
            }

            YDocument document = YDocument.Load(filename);

            // The ?. on each attribute sends an absent attribute to TryParse as null, which fails
            // and leaves 0. Unlike Version in the loaders, none of these three attributes is
            // required.
            int.TryParse(document.Root!.Attribute("Machine")?.Value, out int machineId);
            byte.TryParse(document.Root!.Attribute("GaugeId")?.Value, out byte gaugeId);
            byte.TryParse(document.Root!.Attribute("NeedleHookGaugeId")?.Value, out byte needleHookGaugeId);

            // && binds tighter than ||, so the condition reads: all three are zero, or editor mode
            // is on. For example, (0, 0, 0) and any values in editor mode both become the
            // defaults, while (12, 8, 0) is returned unchanged.
            return machineId == 0 && gaugeId == 0 && needleHookGaugeId == 0 || isUsedInTemplateEditor
                ? (MachineData.DefaultMcId, MachineData.DefaultGaugeId, MachineData.DefaultGaugeId)
                : (machineId, gaugeId, needleHookGaugeId);
        }

        /// <summary>
        /// Re-marks IsFromTemplate on project rows that match the currently selected setup
        /// template, without loading any template values into the project. The template file comes
        /// from IInterProcessData, choosing the Kw or fully fashion selection by project kind; with
        /// no selection or a missing file nothing happens. No version check is made, and rows are
        /// only ever set to true here.
        /// </summary>
        public void CheckAndSetIsFromTemplateAtStartup(IPatternProjectData patternProjectData)
        {
            IInterProcessData interprocess = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            string filenameTemplate;
            // The kind is decided by ProjectKind. PatternKw reads the Kw selection and every other
            // kind reads the fully fashion one, so a wrong kind would compare against an unrelated
            // template.
            if (patternProjectData.ProjectKind is not (PatternProjectKind.PatternKw /* or PatternProjectKind.FirmwareDataKw (other version) */))
            {
                filenameTemplate = interprocess.GetSelectedSetupTemplateFileFullyFashion();
            }
            else
            {
                filenameTemplate = interprocess.GetSelectedSetupTemplateFileKw();
            }

            // An empty selection and a path that no longer exists both end the method silently,
            // leaving every flag as it was.
            if (string.IsNullOrEmpty(filenameTemplate) || !File.Exists(filenameTemplate))
            {
                return;
            }

            YDocument templateDocument = YDocument.Load(filenameTemplate);

            (int machineId, byte gaugeId, byte needleHookGaugeId) = GetMachineAndGaugeFromSetupTemplate(filenameTemplate);
            // Two firmware collections are built for the same machine. The "Scanned" one stays
            // pure firmware and is passed as templateData. The "Editable" one receives each
            // template table for comparison. Both use the Kw collection type for Kw projects.
            bool isKwProject = patternProjectData.ProjectKind == PatternProjectKind.PatternKw;
            IPatternCollection temporaryTableDataScannedPattern = isKwProject ? DependencyInjectionFactory.GetInstance<IPatternCollectionKw>() : DependencyInjectionFactory.GetInstance<IPatternCollection>();
            IPatternCollection temporaryTableDataEditablePattern = isKwProject ? DependencyInjectionFactory.GetInstance<IPatternCollectionKw>() : DependencyInjectionFactory.GetInstance<IPatternCollection>();
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            // The same read, copy, load and gauge sequence runs once for each collection, so both
            // start from identical baseline content before the loop sends template rows into the
            // editable one.
            temporaryTableDataScannedPattern.MachineData.Read(machineId, gaugeId, needleHookGaugeId);
            patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableDataScannedPattern.MachineData);
            templateManager.LoadTemplates(temporaryTableDataScannedPattern);
            templateManager.ChangeGauge(temporaryTableDataScannedPattern.PatternProject, temporaryTableDataScannedPattern.MachineData.Attrib.Gauges.GaugeId);
            temporaryTableDataEditablePattern.MachineData.Read(machineId, gaugeId, needleHookGaugeId);
            patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableDataEditablePattern.MachineData);
            templateManager.LoadTemplates(temporaryTableDataEditablePattern);
            templateManager.ChangeGauge(temporaryTableDataEditablePattern.PatternProject, temporaryTableDataEditablePattern.MachineData.Attrib.Gauges.GaugeId);

            // Settings elements such as StitchLengthSettings and SintralFunctionSelection have no
            // case here and are skipped. ControlDataDefaultValues is listed only to be skipped
            // explicitly, so only table elements are compared.
            foreach (YElement element in templateDocument.Root!.ElementsXmlKind())
            {
                switch (element.Name.LocalName)
                {
                    case "MainTakeDown":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.MainTakeDown, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "AuxiliaryTakeDown":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.AuxiliaryTakeDown, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "YDI":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.YDI, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "StitchLength":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.StitchLength, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "GroupCorrection":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.GroupCorrection, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "Speed":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.Speed, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "Cycle":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.Cycle, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "ColumnCycle":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.ColumnCycle, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "Racking":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.Racking, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "PresserFoot":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.PresserFoot, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "Fournisseur":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.Fournisseur, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "FunctionCall":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.FunctionCall, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "SintralCall":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.SintralCall, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "SintralFunction":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.SintralFunction, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "StitchDensity":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.StitchDensity, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "Colors":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.Colors, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "NeedleBedDistance":
                        CheckAndSetIsFromTemplate(SetupTemplateItem.NeedleBedDistance, patternProjectData, element, temporaryTableDataEditablePattern, temporaryTableDataScannedPattern);
                        break;
                    case "ControlDataDefaultValues":
                        break;
                }
            }
            // Both temporary collections are released after the loop, and nothing from them is
            // kept in the project except the flags already set.
            temporaryTableDataEditablePattern.Cleanup();
            temporaryTableDataScannedPattern.Cleanup();
        }

        /// <summary>
        /// Sets provenance flags on a project table that has just received template rows, comparing
        /// each row with the firmware collection. For the indexed tables, the IsFromTemplate
        /// comparison runs only for version 1 or in the user template editor, while IsFirmware and
        /// the MatchingName reset run for every row. The sintral tables, stitch density, colors and
        /// needle bed distance compare regardless of version. IsFromTemplate is set here and never
        /// cleared.
        /// </summary>
        private void CheckAndSetIsFromTemplateInitial(SetupTemplateItem setupTemplateItem, IPatternProjectData patternProjectData, IPatternCollection firmwarePatternCollection, int version, bool isUserTemplateEditor = false)
        {
            switch (setupTemplateItem)
            {
                case SetupTemplateItem.MainTakeDown:
                    foreach (Key16 key in patternProjectData.TableTakeDownMain.Keys)
                    {
                        // A row is marked when the firmware lacks its key, when IsEqual reports a
                        // difference, or when WMFIndex differs. For example, key 5 present in both
                        // with equal content but WMFIndex 2 against 3 is marked, while an
                        // identical row keeps whatever flag it was loaded with.
                        if (version == 1 || isUserTemplateEditor)
                        {
                            if (!firmwarePatternCollection.PatternProject.TableTakeDownMain.ContainsKey(key) || !firmwarePatternCollection.PatternProject.TableTakeDownMain[key].IsEqual(patternProjectData.TableTakeDownMain[key]) || firmwarePatternCollection.PatternProject.TableTakeDownMain[key].WMFIndex != patternProjectData.TableTakeDownMain[key].WMFIndex)
                            {
                                patternProjectData.TableTakeDownMain[key].IsFromTemplate = true;
                            }
                        }

                        // IsFirmware is recomputed from key presence in the firmware table alone,
                        // and then ResetMatchingNameOfFirmwareItem clears MatchingName for such
                        // rows. The order matters, because the reset reads the IsFirmware value
                        // set on this line.
                        patternProjectData.TableTakeDownMain[key].IsFirmware = firmwarePatternCollection.PatternProject.TableTakeDownMain.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableTakeDownMain[key]);
                    }
                    break;

                case SetupTemplateItem.AuxiliaryTakeDown:
                    foreach (Key16 key in patternProjectData.TableTakeDownAuxiliary.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // The same rule as for the main take-down, with WPFIndex as the
                            // compared index. The index is tested before IsEqual here, which
                            // changes only the order of evaluation, not which rows are marked.
                            if (!firmwarePatternCollection.PatternProject.TableTakeDownAuxiliary.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableTakeDownAuxiliary[key].WPFIndex != patternProjectData.TableTakeDownAuxiliary[key].WPFIndex || !firmwarePatternCollection.PatternProject.TableTakeDownAuxiliary[key].IsEqual(patternProjectData.TableTakeDownAuxiliary[key]))
                            {
                                patternProjectData.TableTakeDownAuxiliary[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableTakeDownAuxiliary[key].IsFirmware = firmwarePatternCollection.PatternProject.TableTakeDownAuxiliary.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableTakeDownAuxiliary[key]);
                    }
                    break;

                case SetupTemplateItem.YDI:
                    foreach (Key16 key in patternProjectData.TableYdi.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // YDI rows use YdiIndex as their compared index, and otherwise follow
                            // the take-down rule, including the IsFirmware and name reset after
                            // the check.
                            if (!firmwarePatternCollection.PatternProject.TableYdi.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableYdi[key].YdiIndex != patternProjectData.TableYdi[key].YdiIndex || !firmwarePatternCollection.PatternProject.TableYdi[key].IsEqual(patternProjectData.TableYdi[key]))
                            {
                                patternProjectData.TableYdi[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableYdi[key].IsFirmware = firmwarePatternCollection.PatternProject.TableYdi.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableYdi[key]);
                    }
                    break;

                case SetupTemplateItem.StitchLength:
                    // Stitch length is compared against a separately loaded firmware module rather
                    // than firmwarePatternCollection. PatchStitchLengthTable first fills that
                    // module's per-gauge values using the project's machine data. The comparison
                    // uses NpIndex and IsEqualByGauges, while IsFirmware still comes from
                    // firmwarePatternCollection.
                    IModuleData module = DependencyInjectionFactory.GetInstance<IModuleData>();
                    DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(module);
                    PatchStitchLengthTable(module.PatternProject.TableStitchLength, patternProjectData);

                    foreach (Key16 key in patternProjectData.TableStitchLength.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Comparing by gauges lets gauge entries that exist on only one side,
                            // or MmValues of 0, count as equal. A row whose NpIndex and per-gauge
                            // NpValues match the module is not marked.
                            if (!module.PatternProject.TableStitchLength.ContainsKey(key) || module.PatternProject.TableStitchLength[key].NpIndex != patternProjectData.TableStitchLength[key].NpIndex || !IsEqualByGauges(module.PatternProject.TableStitchLength[key], patternProjectData.TableStitchLength[key]))
                            {
                                patternProjectData.TableStitchLength[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableStitchLength[key].IsFirmware = firmwarePatternCollection.PatternProject.TableStitchLength.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableStitchLength[key]);
                    }

                    // The module is released once the loop ends; it exists only for this
                    // comparison, and a new one is loaded on each call.
                    module.Cleanup();
                    break;

                case SetupTemplateItem.GroupCorrection:
                    foreach (Key16 key in patternProjectData.TableStitchLengthGroup.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Group correction rows compare NpgkIndex before content, marking a
                            // row when either differs or the firmware lacks the key.
                            if (!firmwarePatternCollection.PatternProject.TableStitchLengthGroup.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableStitchLengthGroup[key].NpgkIndex != patternProjectData.TableStitchLengthGroup[key].NpgkIndex || !firmwarePatternCollection.PatternProject.TableStitchLengthGroup[key].IsEqual(patternProjectData.TableStitchLengthGroup[key]))
                            {
                                patternProjectData.TableStitchLengthGroup[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableStitchLengthGroup[key].IsFirmware = firmwarePatternCollection.PatternProject.TableStitchLengthGroup.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableStitchLengthGroup[key]);
                    }
                    break;

                case SetupTemplateItem.Speed:
                    foreach (Key16 key in patternProjectData.TableCarriageSpeed.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Carriage speed rows compare MsecIndex and content. A row whose index
                            // matches but whose content differs is still marked.
                            if (!firmwarePatternCollection.PatternProject.TableCarriageSpeed.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableCarriageSpeed[key].MsecIndex != patternProjectData.TableCarriageSpeed[key].MsecIndex || !firmwarePatternCollection.PatternProject.TableCarriageSpeed[key].IsEqual(patternProjectData.TableCarriageSpeed[key]))
                            {
                                patternProjectData.TableCarriageSpeed[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableCarriageSpeed[key].IsFirmware = firmwarePatternCollection.PatternProject.TableCarriageSpeed.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableCarriageSpeed[key]);
                    }
                    break;

                case SetupTemplateItem.Cycle:
                    foreach (Key16 key in patternProjectData.TableCycle.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Cycle rows and the column cycle rows below both use RSIndex as their
                            // compared index, against their own firmware tables.
                            if (!firmwarePatternCollection.PatternProject.TableCycle.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableCycle[key].RSIndex != patternProjectData.TableCycle[key].RSIndex || !firmwarePatternCollection.PatternProject.TableCycle[key].IsEqual(patternProjectData.TableCycle[key]))
                            {
                                patternProjectData.TableCycle[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableCycle[key].IsFirmware = firmwarePatternCollection.PatternProject.TableCycle.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableCycle[key]);
                    }
                    break;

                case SetupTemplateItem.ColumnCycle:
                    foreach (Key16 key in patternProjectData.TableColumnCycle.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            if (!firmwarePatternCollection.PatternProject.TableColumnCycle.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableColumnCycle[key].RSIndex != patternProjectData.TableColumnCycle[key].RSIndex || !firmwarePatternCollection.PatternProject.TableColumnCycle[key].IsEqual(patternProjectData.TableColumnCycle[key]))
                            {
                                patternProjectData.TableColumnCycle[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableColumnCycle[key].IsFirmware = firmwarePatternCollection.PatternProject.TableColumnCycle.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableColumnCycle[key]);
                    }
                    break;

                case SetupTemplateItem.Racking:
                    foreach (Key16 key in patternProjectData.TableRackingCorrection.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Racking correction rows compare VciIndex and content with the
                            // firmware row at the same key.
                            if (!firmwarePatternCollection.PatternProject.TableRackingCorrection.ContainsKey(key) || firmwarePatternCollection.PatternProject.TableRackingCorrection[key].VciIndex != patternProjectData.TableRackingCorrection[key].VciIndex || !firmwarePatternCollection.PatternProject.TableRackingCorrection[key].IsEqual(patternProjectData.TableRackingCorrection[key]))
                            {
                                patternProjectData.TableRackingCorrection[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableRackingCorrection[key].IsFirmware = firmwarePatternCollection.PatternProject.TableRackingCorrection.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableRackingCorrection[key]);
                    }
                    break;

                case SetupTemplateItem.PresserFoot:
                    foreach (Key16 key in patternProjectData.TablePresserFootCorrection.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Presser foot correction rows compare EsciIndex and content with the
                            // firmware row at the same key.
                            if (!firmwarePatternCollection.PatternProject.TablePresserFootCorrection.ContainsKey(key) || firmwarePatternCollection.PatternProject.TablePresserFootCorrection[key].EsciIndex != patternProjectData.TablePresserFootCorrection[key].EsciIndex || !firmwarePatternCollection.PatternProject.TablePresserFootCorrection[key].IsEqual(patternProjectData.TablePresserFootCorrection[key]))
                            {
                                patternProjectData.TablePresserFootCorrection[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TablePresserFootCorrection[key].IsFirmware = firmwarePatternCollection.PatternProject.TablePresserFootCorrection.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TablePresserFootCorrection[key]);
                    }
                    break;

                case SetupTemplateItem.Fournisseur:
                    foreach (Key16 key in patternProjectData.TableSfoInit.Keys)
                    {
                        if (version == 1 || isUserTemplateEditor)
                        {
                            // Rows of the table initialised by the Fournisseur element have no
                            // index compared, only key presence and IsEqual.
                            if (!firmwarePatternCollection.PatternProject.TableSfoInit.ContainsKey(key) || !firmwarePatternCollection.PatternProject.TableSfoInit[key].IsEqual(patternProjectData.TableSfoInit[key]))
                            {
                                patternProjectData.TableSfoInit[key].IsFromTemplate = true;
                            }
                        }

                        patternProjectData.TableSfoInit[key].IsFirmware = firmwarePatternCollection.PatternProject.TableSfoInit.ContainsKey(key);
                        ResetMatchingNameOfFirmwareItem(patternProjectData.TableSfoInit[key]);
                    }
                    break;

                case SetupTemplateItem.FunctionCall:
                    foreach (Key16 key in patternProjectData.TableRowSintralFunctionCall.Keys)
                    {
                        // Sintral function call rows are compared for every version. Beyond
                        // IsEqual, the Name, InstructionCode, AdditionalInstruction and
                        // Description must also match, or the row is marked.
                        if (!firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall.ContainsKey(key) ||
                            !firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall[key].IsEqual(patternProjectData.TableRowSintralFunctionCall[key]) ||
                            firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall[key].Name != patternProjectData.TableRowSintralFunctionCall[key].Name ||
                            firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall[key].InstructionCode != patternProjectData.TableRowSintralFunctionCall[key].InstructionCode ||
                            firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall[key].AdditionalInstruction != patternProjectData.TableRowSintralFunctionCall[key].AdditionalInstruction ||
                            firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall[key].Description != patternProjectData.TableRowSintralFunctionCall[key].Description)
                        {
                            patternProjectData.TableRowSintralFunctionCall[key].IsFromTemplate = true;
                        }

                        patternProjectData.TableRowSintralFunctionCall[key].IsFirmware = firmwarePatternCollection.PatternProject.TableRowSintralFunctionCall.ContainsKey(key);
                        // Firmware rows lose their MatchingName, and rows outside the firmware
                        // that have none get ID followed by the key's text. MatchTables later
                        // pairs template rows with project rows by this name, so every row outside
                        // the firmware ends up with one.
                        if (patternProjectData.TableRowSintralFunctionCall[key].IsFirmware)
                        {
                            patternProjectData.TableRowSintralFunctionCall[key].MatchingName = string.Empty;
                        }
                        else if (string.IsNullOrEmpty(patternProjectData.TableRowSintralFunctionCall[key].MatchingName))
                        {
                            patternProjectData.TableRowSintralFunctionCall[key].MatchingName = $"ID{key}";
                        }
                    }
                    break;

                case SetupTemplateItem.SintralCall:
                    foreach (Key16 key in patternProjectData.TableSintralPrint.Keys)
                    {
                        // Sintral print rows are compared on Description, Command, Instruction and
                        // ExecutionDefinition on top of IsEqual, again regardless of version.
                        if (!firmwarePatternCollection.PatternProject.TableSintralPrint.ContainsKey(key) ||
                            !firmwarePatternCollection.PatternProject.TableSintralPrint[key].IsEqual(patternProjectData.TableSintralPrint[key]) ||
                            firmwarePatternCollection.PatternProject.TableSintralPrint[key].Description != patternProjectData.TableSintralPrint[key].Description ||
                            firmwarePatternCollection.PatternProject.TableSintralPrint[key].Command != patternProjectData.TableSintralPrint[key].Command ||
                            firmwarePatternCollection.PatternProject.TableSintralPrint[key].Instruction != patternProjectData.TableSintralPrint[key].Instruction ||
                            firmwarePatternCollection.PatternProject.TableSintralPrint[key].ExecutionDefinition != patternProjectData.TableSintralPrint[key].ExecutionDefinition)
                        {
                            patternProjectData.TableSintralPrint[key].IsFromTemplate = true;
                        }

                        patternProjectData.TableSintralPrint[key].IsFirmware = firmwarePatternCollection.PatternProject.TableSintralPrint.ContainsKey(key);
                        if (patternProjectData.TableSintralPrint[key].IsFirmware)
                        {
                            patternProjectData.TableSintralPrint[key].MatchingName = string.Empty;
                        }
                        else if (string.IsNullOrEmpty(patternProjectData.TableSintralPrint[key].MatchingName))
                        {
                            patternProjectData.TableSintralPrint[key].MatchingName = $"ID{key}";
                        }
                    }
                    break;

                case SetupTemplateItem.SintralFunction:
                    foreach (Key16 key in patternProjectData.TableGlobalSintralFunctionCall.Keys)
                    {
                        // Global sintral function rows are compared on Name, InstructionCode and
                        // Description. IsFirmware is set afterwards, but MatchingName is left as
                        // it is for these rows.
                        if (!firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(key) ||
                            !firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall[key].IsEqual(patternProjectData.TableGlobalSintralFunctionCall[key]) ||
                            firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall[key].Name != patternProjectData.TableGlobalSintralFunctionCall[key].Name ||
                            firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall[key].InstructionCode != patternProjectData.TableGlobalSintralFunctionCall[key].InstructionCode ||
                            firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall[key].Description != patternProjectData.TableGlobalSintralFunctionCall[key].Description)
                        {
                            patternProjectData.TableGlobalSintralFunctionCall[key].IsFromTemplate = true;
                        }

                        patternProjectData.TableGlobalSintralFunctionCall[key].IsFirmware = firmwarePatternCollection.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(key);
                    }
                    break;

                case SetupTemplateItem.StitchDensity:
                    // Both the project and the firmware collection need a ShapeCollection, or
                    // nothing is marked. Stitch density, colors and needle bed distance get no
                    // IsFirmware or MatchingName handling at all.
                    if (patternProjectData.ShapeCollection == null || firmwarePatternCollection.PatternProject.ShapeCollection == null)
                    {
                        break;
                    }
                    foreach (Key16 key in patternProjectData.ShapeCollection.Grading.TableStitchDensity.Keys)
                    {
                        if (!firmwarePatternCollection.PatternProject.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) ||
                            !firmwarePatternCollection.PatternProject.ShapeCollection.Grading.TableStitchDensity[key].IsEqual(patternProjectData.ShapeCollection.Grading.TableStitchDensity[key]))
                        {
                            patternProjectData.ShapeCollection.Grading.TableStitchDensity[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Colors:
                    foreach (Key16 key in patternProjectData.TableColor.Keys)
                    {
                        // Colors use the two-argument IsEqual with true, the same form that the
                        // export and the startup check use, so the three agree on what a changed
                        // colour row is.
                        if (!firmwarePatternCollection.PatternProject.TableColor.ContainsKey(key) || !firmwarePatternCollection.PatternProject.TableColor[key].IsEqual(patternProjectData.TableColor[key], true))
                        {
                            patternProjectData.TableColor[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.NeedleBedDistance:
                    foreach (Key16 key in patternProjectData.TableNeedleBedDistance.Keys)
                    {
                        // Needle bed distance rows are marked when the firmware lacks the key or
                        // IsEqual reports a difference, for every version.
                        if (!firmwarePatternCollection.PatternProject.TableNeedleBedDistance.ContainsKey(key) || !firmwarePatternCollection.PatternProject.TableNeedleBedDistance[key].IsEqual(patternProjectData.TableNeedleBedDistance[key]))
                        {
                            patternProjectData.TableNeedleBedDistance[key].IsFromTemplate = true;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used at startup to find project rows whose current values equal the template's. The
        /// template element is loaded into temporaryTableData. For each key it contains, the
        /// project row is marked when it exists and equals the template row, and the baseline in
        /// templateData either lacks the key or differs from the project value. A row equal to both
        /// template and baseline stays unmarked, since it cannot be told apart from the firmware
        /// value.
        /// </summary>
        private void CheckAndSetIsFromTemplate(SetupTemplateItem setupTemplateItem, IPatternProjectData patternProjectData, YElement subNode, IPatternCollection temporaryTableData, IPatternCollection templateData)
        {
            switch (setupTemplateItem)
            {
                case SetupTemplateItem.MainTakeDown:
                    // Loading the element into the editable collection replaces what its table
                    // held from the baseline for the keys in the template; only those keys are
                    // walked below.
                    temporaryTableData.PatternProject.TableTakeDownMain.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableTakeDownMain.Keys)
                    {
                        // For example, take main take-down key 4: if the template row equals the
                        // project row and the baseline row differs, the row is marked. If the
                        // baseline row also equals the project row, neither branch fires and the
                        // flag stays as it was.
                        if (patternProjectData.TableTakeDownMain.ContainsKey(key) && templateData.PatternProject.TableTakeDownMain.ContainsKey(key) && !templateData.PatternProject.TableTakeDownMain[key].IsEqual(patternProjectData.TableTakeDownMain[key]) && temporaryTableData.PatternProject.TableTakeDownMain[key].IsEqual(patternProjectData.TableTakeDownMain[key]))
                        {
                            patternProjectData.TableTakeDownMain[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableTakeDownMain.ContainsKey(key) && !templateData.PatternProject.TableTakeDownMain.ContainsKey(key) && temporaryTableData.PatternProject.TableTakeDownMain[key].IsEqual(patternProjectData.TableTakeDownMain[key]))
                        {
                            patternProjectData.TableTakeDownMain[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.AuxiliaryTakeDown:
                    temporaryTableData.PatternProject.TableTakeDownAuxiliary.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableTakeDownAuxiliary.Keys)
                    {
                        if (patternProjectData.TableTakeDownAuxiliary.ContainsKey(key) && templateData.PatternProject.TableTakeDownAuxiliary.ContainsKey(key) && !templateData.PatternProject.TableTakeDownAuxiliary[key].IsEqual(patternProjectData.TableTakeDownAuxiliary[key]) && temporaryTableData.PatternProject.TableTakeDownAuxiliary[key].IsEqual(patternProjectData.TableTakeDownAuxiliary[key]))
                        {
                            patternProjectData.TableTakeDownAuxiliary[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableTakeDownAuxiliary.ContainsKey(key) && !templateData.PatternProject.TableTakeDownAuxiliary.ContainsKey(key) && temporaryTableData.PatternProject.TableTakeDownAuxiliary[key].IsEqual(patternProjectData.TableTakeDownAuxiliary[key]))
                        {
                            patternProjectData.TableTakeDownAuxiliary[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.YDI:
                    // YDI uses the same two-branch rule as the take-down tables. Keys that appear
                    // only in the project, and not in the template element, are never visited.
                    temporaryTableData.PatternProject.TableYdi.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableYdi.Keys)
                    {
                        if (patternProjectData.TableYdi.ContainsKey(key) && templateData.PatternProject.TableYdi.ContainsKey(key) && !templateData.PatternProject.TableYdi[key].IsEqual(patternProjectData.TableYdi[key]) && temporaryTableData.PatternProject.TableYdi[key].IsEqual(patternProjectData.TableYdi[key]))
                        {
                            patternProjectData.TableYdi[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableYdi.ContainsKey(key) && !templateData.PatternProject.TableYdi.ContainsKey(key) && temporaryTableData.PatternProject.TableYdi[key].IsEqual(patternProjectData.TableYdi[key]))
                        {
                            patternProjectData.TableYdi[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.StitchLength:
                    // For stitch length, the template element is loaded into both collections. The
                    // first branch then marks any row whose templateData version equals the
                    // project row by IsEqualByGauges, and the second handles keys absent from
                    // templateData by comparing the temporaryTableData version.
                    temporaryTableData.PatternProject.TableStitchLength.Load(subNode);
                    templateData.PatternProject.TableStitchLength.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableStitchLength.Keys)
                    {
                        if (patternProjectData.TableStitchLength.ContainsKey(key) && templateData.PatternProject.TableStitchLength.ContainsKey(key) && IsEqualByGauges(templateData.PatternProject.TableStitchLength[key], patternProjectData.TableStitchLength[key]))
                        {
                            patternProjectData.TableStitchLength[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableStitchLength.ContainsKey(key) && !templateData.PatternProject.TableStitchLength.ContainsKey(key) && IsEqualByGauges(temporaryTableData.PatternProject.TableStitchLength[key], patternProjectData.TableStitchLength[key]))
                        {
                            patternProjectData.TableStitchLength[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.GroupCorrection:
                    temporaryTableData.PatternProject.TableStitchLengthGroup.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableStitchLengthGroup.Keys)
                    {
                        if (patternProjectData.TableStitchLengthGroup.ContainsKey(key) && templateData.PatternProject.TableStitchLengthGroup.ContainsKey(key) && !templateData.PatternProject.TableStitchLengthGroup[key].IsEqual(patternProjectData.TableStitchLengthGroup[key]) && temporaryTableData.PatternProject.TableStitchLengthGroup[key].IsEqual(patternProjectData.TableStitchLengthGroup[key]))
                        {
                            patternProjectData.TableStitchLengthGroup[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableStitchLengthGroup.ContainsKey(key) && !templateData.PatternProject.TableStitchLengthGroup.ContainsKey(key) && temporaryTableData.PatternProject.TableStitchLengthGroup[key].IsEqual(patternProjectData.TableStitchLengthGroup[key]))
                        {
                            patternProjectData.TableStitchLengthGroup[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Speed:
                    temporaryTableData.PatternProject.TableCarriageSpeed.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableCarriageSpeed.Keys)
                    {
                        // Carriage speed uses the general rule: a project row equal to the
                        // template row is marked unless the baseline holds the same value at that
                        // key.
                        if (patternProjectData.TableCarriageSpeed.ContainsKey(key) && templateData.PatternProject.TableCarriageSpeed.ContainsKey(key) && !templateData.PatternProject.TableCarriageSpeed[key].IsEqual(patternProjectData.TableCarriageSpeed[key]) && temporaryTableData.PatternProject.TableCarriageSpeed[key].IsEqual(patternProjectData.TableCarriageSpeed[key]))
                        {
                            patternProjectData.TableCarriageSpeed[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableCarriageSpeed.ContainsKey(key) && !templateData.PatternProject.TableCarriageSpeed.ContainsKey(key) && temporaryTableData.PatternProject.TableCarriageSpeed[key].IsEqual(patternProjectData.TableCarriageSpeed[key]))
                        {
                            patternProjectData.TableCarriageSpeed[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Cycle:
                    temporaryTableData.PatternProject.TableCycle.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableCycle.Keys)
                    {
                        // Cycle rows follow the same rule. A row that the template and baseline
                        // both lack is never visited, because the loop runs over the template's
                        // keys.
                        if (patternProjectData.TableCycle.ContainsKey(key) && templateData.PatternProject.TableCycle.ContainsKey(key) && !templateData.PatternProject.TableCycle[key].IsEqual(patternProjectData.TableCycle[key]) && temporaryTableData.PatternProject.TableCycle[key].IsEqual(patternProjectData.TableCycle[key]))
                        {
                            patternProjectData.TableCycle[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableCycle.ContainsKey(key) && !templateData.PatternProject.TableCycle.ContainsKey(key) && temporaryTableData.PatternProject.TableCycle[key].IsEqual(patternProjectData.TableCycle[key]))
                        {
                            patternProjectData.TableCycle[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.ColumnCycle:
                    temporaryTableData.PatternProject.TableColumnCycle.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableColumnCycle.Keys)
                    {
                        if (patternProjectData.TableColumnCycle.ContainsKey(key) && templateData.PatternProject.TableColumnCycle.ContainsKey(key) && !templateData.PatternProject.TableColumnCycle[key].IsEqual(patternProjectData.TableColumnCycle[key]) && temporaryTableData.PatternProject.TableColumnCycle[key].IsEqual(patternProjectData.TableColumnCycle[key]))
                        {
                            patternProjectData.TableColumnCycle[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableColumnCycle.ContainsKey(key) && !templateData.PatternProject.TableColumnCycle.ContainsKey(key) && temporaryTableData.PatternProject.TableColumnCycle[key].IsEqual(patternProjectData.TableColumnCycle[key]))
                        {
                            patternProjectData.TableColumnCycle[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Racking:
                    temporaryTableData.PatternProject.TableRackingCorrection.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableRackingCorrection.Keys)
                    {
                        if (patternProjectData.TableRackingCorrection.ContainsKey(key) && templateData.PatternProject.TableRackingCorrection.ContainsKey(key) && !templateData.PatternProject.TableRackingCorrection[key].IsEqual(patternProjectData.TableRackingCorrection[key]) && temporaryTableData.PatternProject.TableRackingCorrection[key].IsEqual(patternProjectData.TableRackingCorrection[key]))
                        {
                            patternProjectData.TableRackingCorrection[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableRackingCorrection.ContainsKey(key) && !templateData.PatternProject.TableRackingCorrection.ContainsKey(key) && temporaryTableData.PatternProject.TableRackingCorrection[key].IsEqual(patternProjectData.TableRackingCorrection[key]))
                        {
                            patternProjectData.TableRackingCorrection[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.PresserFoot:
                    temporaryTableData.PatternProject.TablePresserFootCorrection.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TablePresserFootCorrection.Keys)
                    {
                        if (patternProjectData.TablePresserFootCorrection.ContainsKey(key) && templateData.PatternProject.TablePresserFootCorrection.ContainsKey(key) && !templateData.PatternProject.TablePresserFootCorrection[key].IsEqual(patternProjectData.TablePresserFootCorrection[key]) && temporaryTableData.PatternProject.TablePresserFootCorrection[key].IsEqual(patternProjectData.TablePresserFootCorrection[key]))
                        {
                            patternProjectData.TablePresserFootCorrection[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TablePresserFootCorrection.ContainsKey(key) && !templateData.PatternProject.TablePresserFootCorrection.ContainsKey(key) && temporaryTableData.PatternProject.TablePresserFootCorrection[key].IsEqual(patternProjectData.TablePresserFootCorrection[key]))
                        {
                            patternProjectData.TablePresserFootCorrection[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Fournisseur:
                    temporaryTableData.PatternProject.TableSfoInit.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableSfoInit.Keys)
                    {
                        // The table loaded from the Fournisseur element is compared in the same
                        // way, through IsEqual alone, with no index field involved.
                        if (patternProjectData.TableSfoInit.ContainsKey(key) && templateData.PatternProject.TableSfoInit.ContainsKey(key) && !templateData.PatternProject.TableSfoInit[key].IsEqual(patternProjectData.TableSfoInit[key]) && temporaryTableData.PatternProject.TableSfoInit[key].IsEqual(patternProjectData.TableSfoInit[key]))
                        {
                            patternProjectData.TableSfoInit[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableSfoInit.ContainsKey(key) && !templateData.PatternProject.TableSfoInit.ContainsKey(key) && temporaryTableData.PatternProject.TableSfoInit[key].IsEqual(patternProjectData.TableSfoInit[key]))
                        {
                            patternProjectData.TableSfoInit[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.FunctionCall:
                    temporaryTableData.PatternProject.TableRowSintralFunctionCall.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableRowSintralFunctionCall.Keys)
                    {
                        // Unlike the initial flagging, sintral function calls here use IsEqual
                        // only, without the extra Name and InstructionCode checks.
                        if (patternProjectData.TableRowSintralFunctionCall.ContainsKey(key) && templateData.PatternProject.TableRowSintralFunctionCall.ContainsKey(key) && !templateData.PatternProject.TableRowSintralFunctionCall[key].IsEqual(patternProjectData.TableRowSintralFunctionCall[key]) && temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].IsEqual(patternProjectData.TableRowSintralFunctionCall[key]))
                        {
                            patternProjectData.TableRowSintralFunctionCall[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableRowSintralFunctionCall.ContainsKey(key) && !templateData.PatternProject.TableRowSintralFunctionCall.ContainsKey(key) && temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].IsEqual(patternProjectData.TableRowSintralFunctionCall[key]))
                        {
                            patternProjectData.TableRowSintralFunctionCall[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.SintralCall:
                    temporaryTableData.PatternProject.TableSintralPrint.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableSintralPrint.Keys)
                    {
                        if (patternProjectData.TableSintralPrint.ContainsKey(key) && templateData.PatternProject.TableSintralPrint.ContainsKey(key) && !templateData.PatternProject.TableSintralPrint[key].IsEqual(patternProjectData.TableSintralPrint[key]) && temporaryTableData.PatternProject.TableSintralPrint[key].IsEqual(patternProjectData.TableSintralPrint[key]))
                        {
                            patternProjectData.TableSintralPrint[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableSintralPrint.ContainsKey(key) && !templateData.PatternProject.TableSintralPrint.ContainsKey(key) && temporaryTableData.PatternProject.TableSintralPrint[key].IsEqual(patternProjectData.TableSintralPrint[key]))
                        {
                            patternProjectData.TableSintralPrint[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.SintralFunction:
                    temporaryTableData.PatternProject.TableGlobalSintralFunctionCall.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableGlobalSintralFunctionCall.Keys)
                    {
                        if (patternProjectData.TableGlobalSintralFunctionCall.ContainsKey(key) && templateData.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(key) && !templateData.PatternProject.TableGlobalSintralFunctionCall[key].IsEqual(patternProjectData.TableGlobalSintralFunctionCall[key]) && temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].IsEqual(patternProjectData.TableGlobalSintralFunctionCall[key]))
                        {
                            patternProjectData.TableGlobalSintralFunctionCall[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableGlobalSintralFunctionCall.ContainsKey(key) && !templateData.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(key) && temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].IsEqual(patternProjectData.TableGlobalSintralFunctionCall[key]))
                        {
                            patternProjectData.TableGlobalSintralFunctionCall[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.StitchDensity:
                    // The stitch density load uses ?., so a collection without a ShapeCollection
                    // skips it. The null check then leaves the case when any of the three
                    // ShapeCollections is missing.
                    temporaryTableData.PatternProject.ShapeCollection?.Grading.TableStitchDensity.Load(subNode);
                    if (patternProjectData.ShapeCollection == null || temporaryTableData.PatternProject.ShapeCollection == null || templateData.PatternProject.ShapeCollection == null)
                    {
                        break;
                    }
                    foreach (Key16 key in temporaryTableData.PatternProject.ShapeCollection.Grading.TableStitchDensity.Keys)
                    {
                        if (patternProjectData.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) && templateData.PatternProject.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) && !templateData.PatternProject.ShapeCollection.Grading.TableStitchDensity[key].IsEqual(patternProjectData.ShapeCollection.Grading.TableStitchDensity[key]) && temporaryTableData.PatternProject.ShapeCollection.Grading.TableStitchDensity[key].IsEqual(patternProjectData.ShapeCollection.Grading.TableStitchDensity[key]))
                        {
                            patternProjectData.ShapeCollection.Grading.TableStitchDensity[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) && !templateData.PatternProject.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) && temporaryTableData.PatternProject.ShapeCollection.Grading.TableStitchDensity[key].IsEqual(patternProjectData.ShapeCollection.Grading.TableStitchDensity[key]))
                        {
                            patternProjectData.ShapeCollection.Grading.TableStitchDensity[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.Colors:
                    temporaryTableData.PatternProject.TableColor.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableColor.Keys)
                    {
                        // Colors again use IsEqual with true on both comparisons, matching the
                        // other colour checks in this class.
                        if (patternProjectData.TableColor.ContainsKey(key) && templateData.PatternProject.TableColor.ContainsKey(key) && !templateData.PatternProject.TableColor[key].IsEqual(patternProjectData.TableColor[key], true) && temporaryTableData.PatternProject.TableColor[key].IsEqual(patternProjectData.TableColor[key], true))
                        {
                            patternProjectData.TableColor[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableColor.ContainsKey(key) && !templateData.PatternProject.TableColor.ContainsKey(key) && temporaryTableData.PatternProject.TableColor[key].IsEqual(patternProjectData.TableColor[key], true))
                        {
                            patternProjectData.TableColor[key].IsFromTemplate = true;
                        }
                    }
                    break;

                case SetupTemplateItem.NeedleBedDistance:
                    temporaryTableData.PatternProject.TableNeedleBedDistance.Load(subNode);

                    foreach (Key16 key in temporaryTableData.PatternProject.TableNeedleBedDistance.Keys)
                    {
                        if (patternProjectData.TableNeedleBedDistance.ContainsKey(key) && templateData.PatternProject.TableNeedleBedDistance.ContainsKey(key) && !templateData.PatternProject.TableNeedleBedDistance[key].IsEqual(patternProjectData.TableNeedleBedDistance[key]) && temporaryTableData.PatternProject.TableNeedleBedDistance[key].IsEqual(patternProjectData.TableNeedleBedDistance[key]))
                        {
                            patternProjectData.TableNeedleBedDistance[key].IsFromTemplate = true;
                        }
                        else if (patternProjectData.TableNeedleBedDistance.ContainsKey(key) && !templateData.PatternProject.TableNeedleBedDistance.ContainsKey(key) && temporaryTableData.PatternProject.TableNeedleBedDistance[key].IsEqual(patternProjectData.TableNeedleBedDistance[key]))
                        {
                            patternProjectData.TableNeedleBedDistance[key].IsFromTemplate = true;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills in per-gauge NpValue and MmValue entries on every node of the target stitch length
        /// table, so its rows can be compared gauge by gauge. Rows whose key exists in the firmware
        /// module take their gauge list from the firmware row's main node. Other rows take the
        /// gauge ids of the first firmware row and copy values from their own main node. Missing
        /// MmValues are looked up from the project machine's stitch length data by NpValue.
        /// </summary>
        private static void PatchStitchLengthTable(ITableRefStitchLength targetTableStitchLength, IPatternProjectData patternProjectData)
        {
            // A fresh module is loaded with templates on each call, so the firmware reference
            // never comes from the caller and is released at the end of this method.
            IModuleData module = DependencyInjectionFactory.GetInstance<IModuleData>();
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(module);
            ITableRefStitchLength firmwareTableStitchLength = module.PatternProject.TableStitchLength;
            foreach (ITableItemRefStitchLength targetItem in targetTableStitchLength)
            {
                if (firmwareTableStitchLength.ContainsKey(targetItem.Key))
                {
                    // Only the firmware row's main node supplies gauge entries, and they are
                    // applied to every node of the target row, not only to its main node.
                    IReadOnlyList<IStitchLengthGaugeNpMmValue> firmwareMainNodesGaugeValues = firmwareTableStitchLength[targetItem.Key].MainNode.GaugeNpMmValues;
                    foreach (ITableItemRefNodeStitchLength targetItemNode in targetItem.Nodes)
                    {
                        foreach (IStitchLengthGaugeNpMmValue gauge in firmwareMainNodesGaugeValues)
                        {
                            // For a gauge id the target node lacks, the firmware entry's MmValue
                            // is resolved first when it is 0 or absent and NpValue is known. That
                            // same firmware entry is then passed to AddGaugeNpMmValue.
                            if (!targetItemNode.GaugeNpMmValues.Any(m => m.GaugeId == gauge.GaugeId))
                            {
                                // Both branches perform the same lookup and differ only in whether
                                // MmValue was 0 or absent. With NpValue absent, the entry is added
                                // unchanged. With no PatternCollection, the ?. sets MmValue to
                                // null.
                                if (gauge.MmValue.HasValue && gauge.MmValue.Value == 0 && gauge.NpValue.HasValue)
                                {
                                    gauge.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(gauge.NpValue.Value).MM;
                                }
                                else if (!gauge.MmValue.HasValue && gauge.NpValue.HasValue)
                                {
                                    gauge.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(gauge.NpValue.Value).MM;
                                }

                                targetItemNode.AddGaugeNpMmValue(gauge);
                            }
                            else if (targetItemNode.GaugeNpMmValues.FirstOrDefault(m => m.GaugeId == gauge.GaugeId && m.MmValue.HasValue && m.MmValue.Value == 0) != null)
                            {
                                // A target entry with MmValue exactly 0 counts as unset and is
                                // recomputed from its own NpValue. Entries with any other MmValue
                                // are kept, and an entry without an NpValue stays at 0.
                                IStitchLengthGaugeNpMmValue mmItem = targetItemNode.GaugeNpMmValues.First(m => m.GaugeId == gauge.GaugeId);
                                if (mmItem.NpValue.HasValue)
                                {
                                    mmItem.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(mmItem.NpValue.Value).MM;
                                }
                            }
                        }
                    }
                    // continue moves to the next target row, so the else branch below is reserved
                    // for rows that the firmware module does not know.
                    continue;
                }
                else
                {
                    // Rows unknown to the firmware borrow the gauge id list of the first firmware
                    // row. This expects the firmware table to hold at least one row, since First
                    // is used.
                    byte[] mmItemIds = firmwareTableStitchLength.First().MainNode.GaugeNpMmValues.Select(v => v.GaugeId).ToArray();
                    foreach (ITableItemRefNodeStitchLength targetItemNode in targetItem.Nodes)
                    {
                        // The source values come from the first gauge entry of the row's own main
                        // node, and a main node without entries leaves every node of that row
                        // untouched. For example, with firmware gauges {1, 2} and a node that has
                        // only gauge 1, where the main node's first entry is Np 40 and Mm 2.5,
                        // gauge 2 is created with Np 40 and Mm 2.5.
                        IStitchLengthGaugeNpMmValue mainNodeMmItem = targetItem.MainNode.GaugeNpMmValues.FirstOrDefault();
                        if (mainNodeMmItem is null)
                        {
                            continue;
                        }
                        foreach (byte gaugeId in mmItemIds)
                        {
                            if (!targetItemNode.GaugeNpMmValues.Any(v => v.GaugeId == gaugeId))
                            {
                                IStitchLengthGaugeNpMmValue newMmItem = targetItemNode.CreateGaugeNpMmValue(gaugeId);
                                newMmItem.MmValue = mainNodeMmItem.MmValue;
                                newMmItem.NpValue = mainNodeMmItem.NpValue;
                                targetItemNode.AddGaugeNpMmValue(newMmItem);
                            }
                            else if (targetItemNode.GaugeNpMmValues.FirstOrDefault(v => v.GaugeId == gaugeId && !v.MmValue.HasValue) != null)
                            {
                                // Here an entry counts as unset only when MmValue is absent, not
                                // when it is 0, which differs from the firmware-row branch above.
                                IStitchLengthGaugeNpMmValue gaugeNpMmItem = targetItemNode.GaugeNpMmValues.First(v => v.GaugeId == gaugeId);
                                if (gaugeNpMmItem.NpValue.HasValue)
                                {
                                    gaugeNpMmItem.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(gaugeNpMmItem.NpValue.Value).MM;
                                }
                            }
                        }
                    }
                }
            }
            // The module is released after every target row has been handled; the target table
            // keeps the entries that were added or filled.
            module.Cleanup();
        }

        /// <summary>
        /// Compares two stitch length rows by ItemType, main-node PowerTensionSettings and
        /// main-node Description, and then gauge by gauge over the gauge ids that both main nodes
        /// share. NpValues must agree when both are present, and MmValues must agree only when both
        /// are present and above 0. Gauge ids found on one side only are ignored. A null other
        /// returns false.
        /// </summary>
        private bool IsEqualByGauges(ITableItemRefStitchLength parent, ITableItemRefStitchLength other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.ItemType == parent.ItemType
                && other.MainNode.PowerTensionSettings == parent.MainNode.PowerTensionSettings
                && other.MainNode.Description == parent.MainNode.Description)
            {
                // The shorter list is iterated and each of its entries is looked up in the longer
                // one. When the lengths are equal, the entries of other are the ones iterated.
                IStitchLengthGaugeNpMmValue[] tempArray = other.MainNode.GaugeNpMmValues.ToArray();
                IStitchLengthGaugeNpMmValue[] tempArray2 = parent.MainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();
                if (tempArray2.Length < tempArray.Length)
                {
                    tempArray = parent.MainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();
                    tempArray2 = other.MainNode.GaugeNpMmValues.ToArray();
                }
                foreach (IStitchLengthGaugeNpMmValue itemOfSmallerArray in tempArray)
                {
                    IStitchLengthGaugeNpMmValue itemOfBiggerArray = tempArray2.FirstOrDefault(v => v.GaugeId == itemOfSmallerArray.GaugeId);
                    if (itemOfBiggerArray != null)
                    {
                        // For example, gauge 3 with Np 40 on both sides and Mm 0 against 2.5
                        // passes, because an Mm of 0 skips the Mm check. Np 40 against 41 returns
                        // false at once.
                        if (itemOfBiggerArray.NpValue.HasValue && itemOfSmallerArray.NpValue.HasValue && itemOfBiggerArray.NpValue.Value != itemOfSmallerArray.NpValue.Value)
                        {
                            return false;
                        }

                        if (itemOfBiggerArray.MmValue.HasValue && itemOfSmallerArray.MmValue.HasValue && itemOfBiggerArray.MmValue.Value > 0 && itemOfSmallerArray.MmValue.Value > 0 && itemOfBiggerArray.MmValue.Value != itemOfSmallerArray.MmValue.Value)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a version 2 setup template holding the requested table kinds. For the indexed
        /// tables, rows go into the file when the firmware baseline lacks them, or when they are
        /// flagged IsFromTemplate and differ from it. The sintral tables, stitch density, colors
        /// and needle bed distance export every row that differs, whatever its flag. Exported rows
        /// missing from the baseline are marked IsFromTemplate and get a MatchingName, so exporting
        /// changes the project. Only Pattern and PatternKw projects are exported.
        /// </summary>
        public void ExportSetupDataTemplate(IPatternProjectData patternProjectData, SetupTemplateItem[] itemsToExport, string filename, ISinglePatternData singlePatternData)
        {
            if (patternProjectData.ProjectKind != PatternProjectKind.Pattern && patternProjectData.ProjectKind != PatternProjectKind.PatternKw)
            {
                return;
            }

            bool isKw = patternProjectData.ProjectKind == PatternProjectKind.PatternKw;


            IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            // The schema is loaded once and shared by every SaveOnlyMainLines call and by
            // SaveForTemplate below.
            storageSchema.LoadLatestSchema();

            IPatternCollection temporaryTableData = isKw ? DependencyInjectionFactory.GetInstance<IPatternCollectionKw>() : DependencyInjectionFactory.GetInstance<IPatternCollection>();
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            // The baseline is read for a fixed machine and gauge triple, used as it stands, and is
            // then overwritten by the project's machine data when a PatternCollection exists.
            temporaryTableData.MachineData.Read(363, 8, 8);
            patternProjectData.PatternCollection?.MachineData.CopyTo(temporaryTableData.MachineData);
            // A project without a PatternCollection leaves machineId null, and its ToString below
            // writes the Machine attribute as empty text.
            int? machineId = patternProjectData.PatternCollection?.MachineData.Attrib.BaseData.DalranixMcId;

            templateManager.LoadTemplates(temporaryTableData);
            templateManager.ChangeGauge(temporaryTableData.PatternProject, temporaryTableData.MachineData.Attrib.Gauges.GaugeId);

            YDocument document = new();
            document.WriteHeader();

            // The root is named RootElement, unlike ConfigurationData for configuration templates.
            // The loaders check only the root's attributes and children, not its name.
            YElement rootElement = new("RootElement");
            document.Root = rootElement;
            document.Root.SetAttributeValue("IsKw", isKw.ToString());
            document.Root.SetAttributeValue("Machine", machineId.ToString());
            // GaugeId and NeedleHookGaugeId are the names that GetMachineAndGaugeFromSetupTemplate
            // reads back; the configuration template uses NeedleGauge and NeedleHook instead.
            document.Root.SetAttributeValue("GaugeId", patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.GaugeId);
            document.Root.SetAttributeValue("NeedleHookGaugeId", patternProjectData.PatternCollection?.MachineData.Attrib.Gauges.NeedleHookGaugeId);
            // version_Setup is written here, and the setup loaders accept it together with the
            // older value 1.
            document.Root.SetAttributeValue("Version", version_Setup.ToString());

            // Items are exported in the order of itemsToExport, and that order becomes the element
            // order the loaders later walk.
            foreach (SetupTemplateItem itemToExport in itemsToExport)
            {
                switch (itemToExport)
                {
                    case SetupTemplateItem.MainTakeDown:
                        // The dictionary collects the keys to export, and its value keeps each
                        // row's IsFromTemplate from before this export. Only the keys are used
                        // below.
                        Dictionary<Key16, bool> tmListMainTabelRefs = [];
                        foreach (Key16 key in patternProjectData.TableTakeDownMain.Keys)
                        {
                            ITableItemRefTakeDownMain item = patternProjectData.TableTakeDownMain[key];
                            ITableRefTakeDownMain tempTable = temporaryTableData.PatternProject.TableTakeDownMain;
                            // A row the baseline lacks is exported and marked IsFromTemplate on
                            // the project. An empty MatchingName is filled with ID plus the key,
                            // so that MatchTables can pair the row by name on import.
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListMainTabelRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                // A row the baseline also has is exported only when it is already
                                // marked IsFromTemplate and differs in WMFIndex or content.
                                if (item.IsFromTemplate)
                                {
                                    int? WMFIndexTemporaryTable = tempTable[key].WMFIndex;
                                    int? WMFIndexUserTable = item.WMFIndex;
                                    if (WMFIndexTemporaryTable != WMFIndexUserTable)
                                    {
                                        tmListMainTabelRefs.Add(key, item.IsFromTemplate);
                                    }
                                    else
                                    {
                                        // A content difference made up only of ItemType does not
                                        // count. For example, if IsEqual reports just ItemType the
                                        // row is skipped, while ItemType together with any other
                                        // property exports it.
                                        if (!tempTable[key].IsEqual(item, out Enum[] gettingNotEqualKeys)
                                            && !(gettingNotEqualKeys.Length == 1 && gettingNotEqualKeys[0].ToString() == TableItemRefTakeDownMainProperties.ItemType.ToString()))
                                        {
                                            tmListMainTabelRefs.Add(key, item.IsFromTemplate);
                                        }
                                    }
                                }

                            }
                        }

                        // SaveOnlyMainLines writes only the selected keys, and a null result adds
                        // nothing to the document.
                        if (tmListMainTabelRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableTakeDownMain.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.MainTakeDown.ToString()), [.. tmListMainTabelRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;

                    case SetupTemplateItem.AuxiliaryTakeDown:
                        Dictionary<Key16, bool> tmListAuxiliaryTabelRefs = [];
                        foreach (Key16 key in patternProjectData.TableTakeDownAuxiliary.Keys)
                        {
                            ITableItemRefTakeDownAuxiliary item = patternProjectData.TableTakeDownAuxiliary[key];
                            ITableRefTakeDownAuxiliary tempTable = temporaryTableData.PatternProject.TableTakeDownAuxiliary;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListAuxiliaryTabelRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                // Auxiliary rows use a single combined test on WPFIndex or
                                // content, without the ItemType exception of the main table.
                                if (item.IsFromTemplate)
                                {
                                    int? WPFIndexTemporaryTable = tempTable[key].WPFIndex;
                                    int? WPFIndexUserTable = item.WPFIndex;
                                    if (WPFIndexTemporaryTable != WPFIndexUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListAuxiliaryTabelRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListAuxiliaryTabelRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableTakeDownAuxiliary.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.AuxiliaryTakeDown.ToString()), [.. tmListAuxiliaryTabelRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;

                    case SetupTemplateItem.YDI:
                        Dictionary<Key16, bool> tmListYdiTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableYdi.Keys)
                        {
                            ITableItemRefYdi item = patternProjectData.TableYdi[key];
                            ITableRefYdi tempTable = temporaryTableData.PatternProject.TableYdi;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListYdiTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                // YDI rows follow the auxiliary rule with YdiIndex as the compared
                                // index.
                                if (item.IsFromTemplate)
                                {
                                    int? ydiIndexTemporaryTable = tempTable[key].YdiIndex;
                                    int? ydiIndexUserTable = item.YdiIndex;
                                    if (ydiIndexTemporaryTable != ydiIndexUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListYdiTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListYdiTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableYdi.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.YDI.ToString()), [.. tmListYdiTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;

                    case SetupTemplateItem.StitchLength:
                        // Stitch length gathers the project rows on a throwaway collection and
                        // loads a fresh firmware module, then patches both with the same gauge
                        // fill so their per-gauge values can be compared.
                        Dictionary<Key16, bool> tmListStitchLengthTableRefs = [];
                        IPatternCollection temporaryTableStitchLength = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                        foreach (ITableItemRefStitchLength item in patternProjectData.TableStitchLength)
                        {
                            // Each project row is passed to AddOrCopyTo on the throwaway
                            // collection's table, and that table is what gets patched below.
                            temporaryTableStitchLength.PatternProject.TableStitchLength.AddOrCopyTo(item);
                        }
                        IModuleData module = DependencyInjectionFactory.GetInstance<IModuleData>();
                        templateManager.LoadTemplates(module);
                        PatchStitchLengthTable(module.PatternProject.TableStitchLength, patternProjectData);
                        PatchStitchLengthTable(temporaryTableStitchLength.PatternProject.TableStitchLength, patternProjectData);
                        foreach (Key16 key in patternProjectData.TableStitchLength.Keys)
                        {
                            ITableItemRefStitchLength item = patternProjectData.TableStitchLength[key];
                            ITableRefStitchLength tempTable = temporaryTableData.PatternProject.TableStitchLength;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListStitchLengthTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? stitchlengthTemporaryTable = tempTable[key].NpIndex;
                                    int? stitchlengthUserTable = item.NpIndex;
                                    // For rows the baseline also has, the comparison is between
                                    // the patched module row and the patched throwaway row, with
                                    // NpIndex taken from the baseline and the project as usual.
                                    if (stitchlengthTemporaryTable != stitchlengthUserTable || !IsEqualByGauges(module.PatternProject.TableStitchLength[key], temporaryTableStitchLength.PatternProject.TableStitchLength[key]))
                                    {
                                        tmListStitchLengthTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }

                        // Both helpers are released before anything is written, since only the
                        // collected keys are needed from here on.
                        temporaryTableStitchLength.Cleanup();
                        module.Cleanup();

                        if (tmListStitchLengthTableRefs.Count > 0)
                        {
                            // The settings element is written only when at least one stitch length
                            // row is exported, and it comes before the table element in the file.
                            YElement settingsElem = new("StitchLengthSettings");
                            settingsElem.SetAttributeValue("s1", patternProjectData.PatternCollection.PatternConfiguration.IsStitchLengthInMM);
                            document.Root.Add(settingsElem);
                            YElement mainTakeDownElem = patternProjectData.TableStitchLength.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.StitchLength.ToString()), [.. tmListStitchLengthTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.GroupCorrection:
                        Dictionary<Key16, bool> tmListGroupCorrectionTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableStitchLengthGroup.Keys)
                        {
                            ITableItemRefStitchLengthGroup item = patternProjectData.TableStitchLengthGroup[key];
                            ITableRefStitchLengthGroup tempTable = temporaryTableData.PatternProject.TableStitchLengthGroup;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListGroupCorrectionTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    // Group correction rows are exported when NpgkIndex or content
                                    // differs from the baseline, provided they are already
                                    // flagged.
                                    if (tempTable[key].NpgkIndex != item.NpgkIndex || !tempTable[key].IsEqual(item))
                                    {
                                        tmListGroupCorrectionTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListGroupCorrectionTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableStitchLengthGroup.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.GroupCorrection.ToString()), [.. tmListGroupCorrectionTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.Speed:
                        Dictionary<Key16, bool> tmListSpeedTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableCarriageSpeed.Keys)
                        {
                            ITableItemRefCarriageSpeed item = patternProjectData.TableCarriageSpeed[key];
                            ITableRefCarriageSpeed tempTable = temporaryTableData.PatternProject.TableCarriageSpeed;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListSpeedTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? speedTemporaryTable = tempTable[key].MsecIndex;
                                    int? speedUserTable = item.MsecIndex;
                                    // Carriage speed rows compare MsecIndex and content, and are
                                    // exported only when already flagged.
                                    if (speedTemporaryTable != speedUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListSpeedTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListSpeedTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableCarriageSpeed.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.Speed.ToString()), [.. tmListSpeedTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.Cycle:
                        Dictionary<Key16, bool> tmListCycleTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableCycle.Keys)
                        {
                            ITableItemRefCycle item = patternProjectData.TableCycle[key];
                            ITableRefCycle tempTable = temporaryTableData.PatternProject.TableCycle;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListCycleTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? cycleTemporaryTable = tempTable[key].RSIndex;
                                    int? cycleUserTable = item.RSIndex;
                                    // Cycle rows, and the column cycle rows below, compare RSIndex
                                    // and content.
                                    if (cycleTemporaryTable != cycleUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListCycleTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListCycleTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableCycle.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.Cycle.ToString()), [.. tmListCycleTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.ColumnCycle:
                        Dictionary<Key16, bool> tmListColumnCycleTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableColumnCycle.Keys)
                        {
                            ITableItemRefColumnCycle item = patternProjectData.TableColumnCycle[key];
                            ITableRefColumnCycle tempTable = temporaryTableData.PatternProject.TableColumnCycle;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListColumnCycleTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? cycleTemporaryTable = tempTable[key].RSIndex;
                                    int? cycleUserTable = item.RSIndex;
                                    if (cycleTemporaryTable != cycleUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListColumnCycleTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListColumnCycleTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableColumnCycle.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.ColumnCycle.ToString()), [.. tmListColumnCycleTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.Racking:
                        Dictionary<Key16, bool> tmListRackingTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableRackingCorrection.Keys)
                        {
                            ITableItemRefRackingCorrection item = patternProjectData.TableRackingCorrection[key];
                            ITableRefRackingCorrection tempTable = temporaryTableData.PatternProject.TableRackingCorrection;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListRackingTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? rcTemporaryTable = tempTable[key].VciIndex;
                                    int? rcUserTable = item.VciIndex;
                                    // Racking correction rows compare VciIndex and content.
                                    if (rcTemporaryTable != rcUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListRackingTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListRackingTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableRackingCorrection.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.Racking.ToString()), [.. tmListRackingTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.PresserFoot:
                        Dictionary<Key16, bool> tmListPresserFootTableRefs = [];
                        foreach (Key16 key in patternProjectData.TablePresserFootCorrection.Keys)
                        {
                            ITableItemRefPresserFootCorrection item = patternProjectData.TablePresserFootCorrection[key];
                            ITableRefPresserFootCorrection tempTable = temporaryTableData.PatternProject.TablePresserFootCorrection;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListPresserFootTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    int? pfcTemporaryTable = tempTable[key].EsciIndex;
                                    int? pfcUserTable = item.EsciIndex;
                                    // Presser foot correction rows compare EsciIndex and content.
                                    if (pfcTemporaryTable != pfcUserTable || !tempTable[key].IsEqual(item))
                                    {
                                        tmListPresserFootTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListPresserFootTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TablePresserFootCorrection.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.PresserFoot.ToString()), [.. tmListPresserFootTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.Fournisseur:
                        Dictionary<Key16, bool> tmListSfoTableRefs = [];
                        foreach (Key16 key in patternProjectData.TableSfoInit.Keys)
                        {
                            ITableItemRefSfoInit item = patternProjectData.TableSfoInit[key];
                            ITableRefSfoInit tempTable = temporaryTableData.PatternProject.TableSfoInit;
                            if (!tempTable.ContainsKey(key))
                            {
                                tmListSfoTableRefs.Add(key, item.IsFromTemplate);
                                item.IsFromTemplate = true;

                                if (string.IsNullOrEmpty(item.MatchingName))
                                {
                                    item.MatchingName = $"ID{key}";
                                }
                            }
                            else
                            {
                                if (item.IsFromTemplate)
                                {
                                    // Flagged rows from the Fournisseur table are exported on a
                                    // content difference alone.
                                    if (!tempTable[key].IsEqual(item))
                                    {
                                        tmListSfoTableRefs.Add(key, item.IsFromTemplate);
                                    }
                                }

                            }
                        }
                        if (tmListSfoTableRefs.Count > 0)
                        {
                            YElement mainTakeDownElem = patternProjectData.TableSfoInit.SaveOnlyMainLines(storageSchema, new YElement(SetupTemplateItem.Fournisseur.ToString()), [.. tmListSfoTableRefs.Keys]);
                            if (mainTakeDownElem != null)
                            {
                                document.Root.Add(mainTakeDownElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.FunctionCall:
                        YElement fcElem = new("FunctionCall");
                        List<Key16> fcListOfFunctionCall = [];
                        foreach (Key16 key in patternProjectData.TableRowSintralFunctionCall.Keys)
                        {
                            // Sintral function calls are exported whenever they are absent from
                            // the baseline or differ from it in content, Name, InstructionCode,
                            // AdditionalInstruction or Description, whatever their IsFromTemplate
                            // flag. The project rows are not modified here.
                            if (!temporaryTableData.PatternProject.TableRowSintralFunctionCall.ContainsKey(key) ||
                                !temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].IsEqual(patternProjectData.TableRowSintralFunctionCall[key]) ||
                                temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].Name != patternProjectData.TableRowSintralFunctionCall[key].Name ||
                                temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].InstructionCode != patternProjectData.TableRowSintralFunctionCall[key].InstructionCode ||
                                temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].AdditionalInstruction != patternProjectData.TableRowSintralFunctionCall[key].AdditionalInstruction ||
                                temporaryTableData.PatternProject.TableRowSintralFunctionCall[key].Description != patternProjectData.TableRowSintralFunctionCall[key].Description)
                            {
                                fcListOfFunctionCall.Add(key);
                            }
                        }

                        // The element is added only when there are keys and SaveOnlyMainLines
                        // returns something other than null. The element passed to
                        // SaveOnlyMainLines is the one added.
                        if (fcListOfFunctionCall.Any() && patternProjectData.TableRowSintralFunctionCall.SaveOnlyMainLines(storageSchema, fcElem, fcListOfFunctionCall.ToArray()) != null)
                        {
                            document.Root.Add(fcElem);
                        }
                        break;
                    case SetupTemplateItem.SintralCall:
                        YElement sintralCallElem = new(nameof(SetupTemplateItem.SintralCall));
                        List<Key16> sintralCallListOfSintralCall = [];
                        foreach (Key16 key in patternProjectData.TableSintralPrint.Keys)
                        {
                            if (!temporaryTableData.PatternProject.TableSintralPrint.ContainsKey(key) ||
                                !temporaryTableData.PatternProject.TableSintralPrint[key].IsEqual(patternProjectData.TableSintralPrint[key]) ||
                                temporaryTableData.PatternProject.TableSintralPrint[key].Description != patternProjectData.TableSintralPrint[key].Description ||
                                temporaryTableData.PatternProject.TableSintralPrint[key].Command != patternProjectData.TableSintralPrint[key].Command ||
                                temporaryTableData.PatternProject.TableSintralPrint[key].Instruction != patternProjectData.TableSintralPrint[key].Instruction ||
                                temporaryTableData.PatternProject.TableSintralPrint[key].ExecutionDefinition != patternProjectData.TableSintralPrint[key].ExecutionDefinition)
                            {
                                sintralCallListOfSintralCall.Add(key);
                            }
                        }

                        if (sintralCallListOfSintralCall.Any() && patternProjectData.TableSintralPrint.SaveOnlyMainLines(storageSchema, sintralCallElem, sintralCallListOfSintralCall.ToArray()) != null)
                        {
                            document.Root.Add(sintralCallElem);
                        }
                        break;

                    case SetupTemplateItem.SintralFunction:
                        YElement sintralFunctionElem = new(nameof(SetupTemplateItem.SintralFunction));
                        YElement sintralFunctionSelectionElem = new("SintralFunctionSelection");
                        List<Key16> sintralFunctionListOfSintralFunction = [];
                        foreach (Key16 key in patternProjectData.TableGlobalSintralFunctionCall.Keys)
                        {
                            if (!temporaryTableData.PatternProject.TableGlobalSintralFunctionCall.ContainsKey(key) ||
                                !temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].IsEqual(patternProjectData.TableGlobalSintralFunctionCall[key]) ||
                                temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].Name != patternProjectData.TableGlobalSintralFunctionCall[key].Name ||
                                temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].InstructionCode != patternProjectData.TableGlobalSintralFunctionCall[key].InstructionCode ||
                                temporaryTableData.PatternProject.TableGlobalSintralFunctionCall[key].Description != patternProjectData.TableGlobalSintralFunctionCall[key].Description)
                            {
                                sintralFunctionListOfSintralFunction.Add(key);
                            }
                        }

                        if (sintralFunctionListOfSintralFunction.Any() && patternProjectData.TableGlobalSintralFunctionCall.SaveOnlyMainLines(storageSchema, sintralFunctionElem, sintralFunctionListOfSintralFunction.ToArray()) != null)
                        {
                            document.Root.Add(sintralFunctionElem);
                        }

                        // The selection element with s3 and s4 is written whenever SintralFunction
                        // is exported, even when no function rows differ. The keys are stored as
                        // int and read back as ushort by the loaders.
                        sintralFunctionSelectionElem.SetAttributeValue("s3", (int)patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionTransferKey.Key);
                        sintralFunctionSelectionElem.SetAttributeValue("s4", (int)patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionBeforeStartKey.Key);
                        document.Root.Add(sintralFunctionSelectionElem);
                        break;
                    case SetupTemplateItem.StitchDensity:
                        YElement stitchDensityElem = new(nameof(SetupTemplateItem.StitchDensity));
                        YElement stitchDensityStettingsElem = new("StitchDensitySettings");
                        List<Key16> stitchDensityListOfStitchDensity = [];
                        // The project and the baseline are both reached through ShapeCollection
                        // without a null check, so this item expects projects that have one.
                        foreach (Key16 key in patternProjectData.ShapeCollection.Grading.TableStitchDensity.Keys)
                        {
                            if (!temporaryTableData.PatternProject.ShapeCollection.Grading.TableStitchDensity.ContainsKey(key) ||
                            !temporaryTableData.PatternProject.ShapeCollection.Grading.TableStitchDensity[key].IsEqual(patternProjectData.ShapeCollection.Grading.TableStitchDensity[key]))
                            {
                                stitchDensityListOfStitchDensity.Add(key);
                            }
                        }
                        // The s2 settings element goes in before the table element, and only when
                        // some rows differ.
                        if (stitchDensityListOfStitchDensity.Any())
                        {
                            stitchDensityStettingsElem.SetAttributeValue("s2", patternProjectData.ShapeCollection.Grading.GradingProperties.StitchDensityTo);
                            document.Root.Add(stitchDensityStettingsElem);
                            if (patternProjectData.ShapeCollection.Grading.TableStitchDensity.SaveOnlyMainLines(storageSchema, stitchDensityElem, stitchDensityListOfStitchDensity.ToArray()) != null)
                            {
                                document.Root.Add(stitchDensityElem);
                            }
                        }
                        break;
                    case SetupTemplateItem.Colors:
                        YElement colorsElem = new(nameof(SetupTemplateItem.Colors));
                        List<Key16> colorsListOfColors = [];
                        foreach (Key16 key in patternProjectData.TableColor.Keys)
                        {
                            if (!temporaryTableData.PatternProject.TableColor.ContainsKey(key) ||
                                !temporaryTableData.PatternProject.TableColor[key].IsEqual(patternProjectData.TableColor[key], true))
                            {
                                // A colour row is exported when the baseline lacks it or the
                                // two-argument IsEqual with true reports a difference.
                                colorsListOfColors.Add(key);
                            }
                        }

                        if (colorsListOfColors.Any() && patternProjectData.TableColor.SaveOnlyMainLines(storageSchema, colorsElem, colorsListOfColors.ToArray()) != null)
                        {
                            document.Root.Add(colorsElem);
                        }
                        break;

                    case SetupTemplateItem.NeedleBedDistance:
                        YElement needleBedDistanceElem = new("NeedleBedDistance");
                        List<Key16> needleBedDistanceListOfNeedleBedDistance = [];
                        foreach (Key16 key in patternProjectData.TableNeedleBedDistance.Keys)
                        {
                            if (!temporaryTableData.PatternProject.TableNeedleBedDistance.ContainsKey(key) ||
                                !temporaryTableData.PatternProject.TableNeedleBedDistance[key].IsEqual(patternProjectData.TableNeedleBedDistance[key]))
                            {
                                needleBedDistanceListOfNeedleBedDistance.Add(key);
                            }
                        }

                        if (needleBedDistanceListOfNeedleBedDistance.Any() && patternProjectData.TableNeedleBedDistance.SaveOnlyMainLines(storageSchema, needleBedDistanceElem, needleBedDistanceListOfNeedleBedDistance.ToArray()) != null)
                        {
                            document.Root.Add(needleBedDistanceElem);
                        }
                        break;

                    case SetupTemplateItem.ControlDataDefaultValues:
                        // The control-data defaults come from the passed single pattern rather
                        // than the project tables. With a null singlePatternData, nothing is
                        // written for this item.
                        YElement controlDataDefaltValuesElem = new(nameof(SetupTemplateItem.ControlDataDefaultValues));
                        if (singlePatternData != null)
                        {
                            document.Root.Add(singlePatternData.DesignState.DefaultControlData.SaveForTemplate(storageSchema, controlDataDefaltValuesElem));
                        }
                        break;
                    default:
                        continue;
                }
            }

            // Save happens before the baseline is released. The IsFromTemplate and MatchingName
            // changes made above stay on the project.
            document.Save(filename);
            temporaryTableData.Cleanup();
        }

        /// <summary>
        /// Imports the selected kinds from a setup template into the project. Rows of the indexed
        /// tables go into a scratch table first, and MatchTables merges them into the project by
        /// MatchingName and key while respecting firmware rows. The sintral tables, stitch density,
        /// colors, needle bed distance and control data are loaded directly into the project. The
        /// method returns false for a missing file, a document that fails to load, a table whose
        /// Load fails, or an exception during processing.
        /// </summary>
        public bool ImportParameterTableData(IPatternProjectData patternProjectData, List<SetupTemplateItem> itemsToImport, string templateFilePath)
        {
            if (string.IsNullOrEmpty(templateFilePath) || !File.Exists(templateFilePath))
            {
                return false;
            }

            YDocument document;

            try
            {
                // Loading is wrapped so that a malformed file returns false instead of throwing
                // out of the method.
                document = YDocument.Load(templateFilePath);
            }
            catch
            {
                return false;
            }

            // temporaryTableData only holds scratch tables and gets no machine data or templates.
            // templateData is the firmware baseline used by MatchTables and by the flagging.
            IPatternCollection temporaryTableData;
            IPatternCollection templateData;
            if (patternProjectData.ProjectKind is not (PatternProjectKind.PatternKw /* or PatternProjectKind.FirmwareDataKw (other version) */))
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                templateData = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            }
            else
            {
                temporaryTableData = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
                templateData = DependencyInjectionFactory.GetInstance<IPatternCollectionKw>();
            }

            (int machineId, byte gaugeId, byte hookGaugeId) = GetMachineAndGaugeFromSetupTemplate(templateFilePath);
            ITemplateManager templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            templateData.MachineData.Read(machineId, gaugeId, hookGaugeId);
            patternProjectData.PatternCollection?.MachineData.CopyTo(templateData.MachineData);
            templateManager.LoadTemplates(templateData);
            templateManager.ChangeGauge(templateData.PatternProject, templateData.MachineData.Attrib.Gauges.GaugeId);

            // Versions 1 and 2 are accepted, and the version is passed to MatchTables, where it
            // decides whether firmware rows are overwritten for every template row or only for
            // flagged ones.
            int.TryParse(document.Root!.Attribute("Version").Value, out int version);
            if (version == 1 || version == 2)
            {
                try
                {
                    foreach (YElement element in document.Root!.ElementsXmlKind())
                    {
                        // An element name that does not parse leaves templateItem at the enum's
                        // default value, so such an element passes the filter only when that value
                        // is in itemsToImport.
                        Enum.TryParse(element.Name.LocalName, out SetupTemplateItem templateItem);
                        if (itemsToImport.Contains(templateItem))
                        {
                            switch (element.Name.LocalName)
                            {
                                case "MainTakeDown":
                                    ITableRefTakeDownMain userTableTakeDownMain = temporaryTableData.PatternProject.TableTakeDownMain;
                                    ITableRefTakeDownMain projectTableTakeDownMain = patternProjectData.TableTakeDownMain;

                                    // A false from Load stops the import at once, and elements
                                    // already merged stay merged in the project.
                                    if (!userTableTakeDownMain.Load(element))
                                    {
                                        return false;
                                    }
                                    // MatchTables writes into the project table. The flagging
                                    // afterwards then runs over all project keys, including rows
                                    // that were not in the template.
                                    MatchTables(userTableTakeDownMain, projectTableTakeDownMain, templateData.PatternProject.TableTakeDownMain, version);

                                    // With version 1 the flagging recomputes IsFromTemplate
                                    // against the baseline; with version 2 it keeps the flags that
                                    // MatchTables set.
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.MainTakeDown, patternProjectData, templateData, version);
                                    break;
                                case "AuxiliaryTakeDown":
                                    ITableRefTakeDownAuxiliary userTableTakeDownAux = temporaryTableData.PatternProject.TableTakeDownAuxiliary;
                                    ITableRefTakeDownAuxiliary projectTableTakeDownAux = patternProjectData.TableTakeDownAuxiliary;

                                    if (!userTableTakeDownAux.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableTakeDownAux, projectTableTakeDownAux, templateData.PatternProject.TableTakeDownAuxiliary, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.AuxiliaryTakeDown, patternProjectData, templateData, version);
                                    break;
                                case "YDI":
                                    ITableRefYdi userTableYdi = temporaryTableData.PatternProject.TableYdi;
                                    ITableRefYdi projectTableYdi = patternProjectData.TableYdi;

                                    if (!userTableYdi.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableYdi, projectTableYdi, templateData.PatternProject.TableYdi, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.YDI, patternProjectData, templateData, version);
                                    break;
                                case "StitchLength":
                                    ITableRefStitchLength userTableStitchLength = temporaryTableData.PatternProject.TableStitchLength;
                                    ITableRefStitchLength projectTableStitchLength = patternProjectData.TableStitchLength;

                                    if (!userTableStitchLength.Load(element))
                                    {
                                        return false;
                                    }
                                    // Stitch length rows are merged like the other indexed tables,
                                    // and their flagging uses the patched firmware module inside
                                    // CheckAndSetIsFromTemplateInitial.
                                    MatchTables(userTableStitchLength, projectTableStitchLength, templateData.PatternProject.TableStitchLength, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchLength, patternProjectData, templateData, version);
                                    break;
                                case "StitchLengthSettings":
                                    foreach (XAttribute attribute in element.AttribsXmlKind())
                                    {
                                        if (attribute.Name == "s1")
                                        {
                                            element.AttribValue(out bool isStitchLengthInMM);
                                            if (patternProjectData.PatternCollection != null)
                                            {
                                                patternProjectData.PatternCollection.PatternConfiguration.IsStitchLengthInMM = isStitchLengthInMM;
                                            }
                                        }
                                    }
                                    break;
                                case "GroupCorrection":
                                    ITableRefStitchLengthGroup userTableStitchLengthGroup = temporaryTableData.PatternProject.TableStitchLengthGroup;
                                    ITableRefStitchLengthGroup projectTableStitchLengthGroup = patternProjectData.TableStitchLengthGroup;

                                    if (!userTableStitchLengthGroup.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableStitchLengthGroup, projectTableStitchLengthGroup, templateData.PatternProject.TableStitchLengthGroup, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.GroupCorrection, patternProjectData, templateData, version);
                                    break;
                                case "Speed":
                                    ITableRefCarriageSpeed userTableCarriageSpeed = temporaryTableData.PatternProject.TableCarriageSpeed;
                                    ITableRefCarriageSpeed projectTableCarriageSpeed = patternProjectData.TableCarriageSpeed;

                                    if (!userTableCarriageSpeed.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableCarriageSpeed, projectTableCarriageSpeed, templateData.PatternProject.TableCarriageSpeed, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Speed, patternProjectData, templateData, version);
                                    break;
                                case "Cycle":
                                    ITableRefCycle userTableCycle = temporaryTableData.PatternProject.TableCycle;
                                    ITableRefCycle projectTableCycle = patternProjectData.TableCycle;

                                    if (!userTableCycle.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableCycle, projectTableCycle, templateData.PatternProject.TableCycle, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Cycle, patternProjectData, templateData, version);
                                    break;
                                case "ColumnCycle":
                                    ITableRefColumnCycle userTableColumnCycle = temporaryTableData.PatternProject.TableColumnCycle;
                                    ITableRefColumnCycle projectTableColumnCycle = patternProjectData.TableColumnCycle;

                                    if (!userTableColumnCycle.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableColumnCycle, projectTableColumnCycle, templateData.PatternProject.TableColumnCycle, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.ColumnCycle, patternProjectData, templateData, version);
                                    break;
                                case "Racking":
                                    ITableRefRackingCorrection userTableRackingCorrection = temporaryTableData.PatternProject.TableRackingCorrection;
                                    ITableRefRackingCorrection projectTableRackingCorrection = patternProjectData.TableRackingCorrection;

                                    if (!userTableRackingCorrection.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableRackingCorrection, projectTableRackingCorrection, templateData.PatternProject.TableRackingCorrection, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Racking, patternProjectData, templateData, version);
                                    break;
                                case "PresserFoot":
                                    ITableRefPresserFootCorrection userTablePresserFootCorrection = temporaryTableData.PatternProject.TablePresserFootCorrection;
                                    ITableRefPresserFootCorrection projectTablePresserFootCorrection = patternProjectData.TablePresserFootCorrection;

                                    if (!userTablePresserFootCorrection.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTablePresserFootCorrection, projectTablePresserFootCorrection, templateData.PatternProject.TablePresserFootCorrection, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.PresserFoot, patternProjectData, templateData, version);
                                    break;
                                case "Fournisseur":
                                    ITableRefSfoInit userTableSfoInit = temporaryTableData.PatternProject.TableSfoInit;
                                    ITableRefSfoInit projectTableSfoInit = patternProjectData.TableSfoInit;

                                    if (!userTableSfoInit.Load(element))
                                    {
                                        return false;
                                    }
                                    MatchTables(userTableSfoInit, projectTableSfoInit, templateData.PatternProject.TableSfoInit, version);

                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Fournisseur, patternProjectData, templateData, version);
                                    break;
                                case "FunctionCall":
                                    // The sintral tables bypass MatchTables and are loaded
                                    // straight into the project, then flagged against the baseline
                                    // for every version.
                                    patternProjectData.TableRowSintralFunctionCall.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.FunctionCall, patternProjectData, templateData, version);
                                    break;
                                case "SintralCall":
                                    patternProjectData.TableSintralPrint.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralCall, patternProjectData, templateData, version);
                                    break;
                                case "SintralFunction":
                                    patternProjectData.TableGlobalSintralFunctionCall.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.SintralFunction, patternProjectData, templateData, version);
                                    break;
                                case "StitchDensity":
                                    if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                    {
                                        continue;
                                    }
                                    patternProjectData.ShapeCollection?.Grading.TableStitchDensity.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.StitchDensity, patternProjectData, templateData, version);
                                    break;
                                case "StitchDensitySettings":
                                    if (false /* patternProjectData.ProjectKind == PatternProjectKind.Grading (other version) */)
                                    {
                                        continue;
                                    }
                                    foreach (XAttribute attribute in element.AttribsXmlKind())
                                    {
                                        if (attribute.Name == "s2")
                                        {
                                            element.AttribValue(out double stitchDensityTo);
                                            if (patternProjectData.ShapeCollection != null)
                                            {
                                                patternProjectData.ShapeCollection.Grading.GradingProperties.StitchDensityTo = stitchDensityTo;
                                            }
                                        }
                                    }
                                    break;
                                case "SintralFunctionSelection":
                                    foreach (XAttribute attribute in element.AttribsXmlKind())
                                    {
                                        switch (attribute.Name.LocalName)
                                        {
                                            case "s3":
                                                element.AttribValue(out ushort sintralFunctionTransferKeyId);
                                                if (patternProjectData.ShapeCollection != null)
                                                {
                                                    patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionTransferKey = new((ushort)sintralFunctionTransferKeyId);
                                                }
                                                break;
                                            case "s4":
                                                element.AttribValue(out ushort sintralFunctionBeforeStartKeyId);
                                                if (patternProjectData.ShapeCollection != null)
                                                {
                                                    patternProjectData.PatternCollection.PatternConfiguration.SintralFunctionBeforeStartKey = new((ushort)sintralFunctionBeforeStartKeyId);
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                case "Colors":
                                    patternProjectData.TableColor.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.Colors, patternProjectData, templateData, version);
                                    break;
                                case "NeedleBedDistance":
                                    patternProjectData.TableNeedleBedDistance.Load(element);
                                    CheckAndSetIsFromTemplateInitial(SetupTemplateItem.NeedleBedDistance, patternProjectData, templateData, version);
                                    break;
                                case "ControlDataDefaultValues":
                                    if (false /* patternProjectData.ProjectKind == PatternProjectKind.Fabric ||
                                        patternProjectData.ProjectKind == PatternProjectKind.FabricKw ||
                                        patternProjectData.ProjectKind == PatternProjectKind.Shape ||
                                        patternProjectData.ProjectKind == PatternProjectKind.ShapeKw (other version) */)
                                    {
                                        continue;
                                    }
                                    // As in LoadParameterTableDataInNewPattern, every single
                                    // pattern loads the defaults, and the collection defaults are
                                    // re-initialised from each in turn, so the last one wins.
                                    foreach (IOrderData order in patternProjectData.PatternCollection?.Orders)
                                    {
                                        foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                                        {
                                            singlePattern.DesignState.DefaultControlData.Load(element);
                                            singlePattern.PatternProject.PatternCollection?.SinglePatternDefaults.DefaultControlDataOfState.InitFrom(singlePattern.DesignState.DefaultControlData);
                                            singlePattern.DesignState.DefaultControlData.CheckValidReferences();
                                            singlePattern.DesignState.UpdateTransactionClient();
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception releases the baseline and returns false, while earlier merges
                    // remain in the project.
                    templateData.Cleanup();
                    return false;
                }
            }

            templateData.Cleanup();
            return true;
        }

        /// <summary>
        /// Lists the SetupTemplateItem kinds present in a setup template by parsing each root child
        /// name, for versions 1 and 2 only. The three settings elements are excluded explicitly.
        /// Duplicate element names produce duplicate entries, and a missing file, another version
        /// or an exception gives an empty array.
        /// </summary>
        public SetupTemplateItem[] GetUsedSetupDataTemplateItems(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return [];
            }

            YDocument document = YDocument.Load(filename);

            int.TryParse(document.Root!.Attribute("Version").Value, out int version);

            if (version == 1 || version == 2)
            {
                try
                {
                    List<SetupTemplateItem> result = [];
                    foreach (YElement element in document.Root!.ElementsXmlKind())
                    {
                        if (element.Name.LocalName != "StitchLengthSettings" &&
                            element.Name.LocalName != "SintralFunctionSelection" &&
                            element.Name.LocalName != "StitchDensitySettings" &&
                            Enum.TryParse(element.Name.LocalName, out SetupTemplateItem templateItem))
                        {
                            result.Add(templateItem);
                        }
                    }
                    return [.. result];
                }
                catch (Exception)
                {
                    // do nothing
                }
            }

            return [];
        }

        /// <summary>
        /// These values are written into the Version attribute by the two exporters. Configuration
        /// files are accepted only as 1, and setup files as 1 or 2.
        /// </summary>
        private static readonly int version_Configuration = 1;
        private static readonly int version_Setup = 2;

        /// <summary>
        /// Clears MatchingName on rows flagged as firmware. A firmware row in the project therefore
        /// never matches a template row by a non-empty name in MatchTables.
        /// </summary>
        internal static void ResetMatchingNameOfFirmwareItem<T>(T item) where T : ITableItemRefParameterBase
        {
            if (item.IsFirmware)
            {
                item.MatchingName = string.Empty;
            }
        }

        /// <summary>
        /// Merges scratch rows loaded from a template into the project table. A row with a
        /// MatchingName first looks for a project row of the same name. Failing that, it is added
        /// as a clone when its key is free, or it overwrites the row at that key when the key is
        /// unused and no sintral function uses that row. Afterwards, if the firmware table has the
        /// key, the project row at that key is overwritten and marked as firmware.
        /// </summary>
        internal static void MatchTables<T>(ITableRefParameterBase<T> userTemplateTable, ITableRefParameterBase<T> targetTable, ITableRefParameterBase<T> firmwareTable, int version) where T : ITableItemRefParameterBase
        {
            foreach (T userItem in userTemplateTable)
            {
                if (!string.IsNullOrEmpty(userItem.MatchingName))
                {
                    // Names are compared with CompareOrdinal, so case matters: "ID12" does not
                    // match "id12".
                    ITableItemRefParameterBase? matchingItem = targetTable.FirstOrDefault(item => string.CompareOrdinal(userItem.MatchingName, item.MatchingName) == 0);
                    if (matchingItem != null)
                    {
                        // IsOverwritable, IsInSetup and IsUsedInSintralFunction are saved before
                        // CopyTo and restored after it. The template supplies the values while the
                        // project keeps these three flags.
                        bool isOverwritable = matchingItem.IsOverwritable;
                        bool isInSetup = matchingItem.IsInSetup;
                        bool isUsedInSintralFunction = matchingItem.IsUsedInSintralFunction;
                        userItem.CopyTo(matchingItem, false);
                        matchingItem.IsOverwritable = isOverwritable;
                        matchingItem.IsInSetup = isInSetup;
                        matchingItem.IsUsedInSintralFunction = isUsedInSintralFunction;
                        matchingItem.IsFromTemplate = true;
                    }
                    else if (!targetTable.ContainsKey(userItem.Key))
                    {
                        // A clone is added when no row has the name and the key is free. Its three
                        // flags start false, and continue skips the firmware step for it.
                        ITableItemRefParameterBase? newItem = userItem.PhxClone() as ITableItemRefParameterBase;
                        newItem.IsOverwritable = false;
                        newItem.IsInSetup = false;
                        newItem.IsUsedInSintralFunction = false;
                        newItem.IsFromTemplate = true;
                        targetTable.Add(newItem);
                        continue;
                    }
                    else if (!targetTable.PatternProject.UsedInformation.GetUsedTableKeys(targetTable.Kind).Contains(userItem.Key))
                    {
                        // When the key is taken but is not among the project's used keys for this
                        // table kind, the row at that key is overwritten unless a sintral function
                        // uses it. Its flags are not saved and restored on this path.
                        ITableItemRefParameterBase existingItem = targetTable[userItem.Key];
                        if (!existingItem.IsUsedInSintralFunction)
                        {
                            userItem.CopyTo(existingItem, false);
                            existingItem.IsFromTemplate = true;
                        }
                    }
                }

                // && binds tighter than ||, so version 1 always overwrites and version 2 only for
                // rows whose IsFromTemplate came back true from the file. For example, with
                // version 2, key 7 in the firmware and a template row flagged false, project row 7
                // is left as the name-based step left it.
                if (firmwareTable.ContainsKey(userItem.Key) && (version == 2 && userItem.IsFromTemplate || version == 1))
                {
                    // The project row at the key is overwritten with the template values, again
                    // keeping the three usage flags. Setting both IsFirmware and IsFromTemplate
                    // marks it as a firmware row changed by a template.
                    ITableItemRefParameterBase firmwareItem = targetTable[userItem.Key];
                    bool isOverwritable = firmwareItem.IsOverwritable;
                    bool isInSetup = firmwareItem.IsInSetup;
                    bool isUsedInSintralFunction = firmwareItem.IsUsedInSintralFunction;
                    userItem.CopyTo(firmwareItem, false);
                    firmwareItem.IsOverwritable = isOverwritable;
                    firmwareItem.IsInSetup = isInSetup;
                    firmwareItem.IsUsedInSintralFunction = isUsedInSintralFunction;
                    firmwareItem.IsFirmware = true;
                    firmwareItem.IsFromTemplate = true;
                }
            }
        }
    }
}
