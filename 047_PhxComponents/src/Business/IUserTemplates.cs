/*
 * Declares import and export of configuration templates and setup-data templates against a pattern
 * project, with files named by string paths. Most loads and imports return bool, and compatibility
 * with a machine is checked separately.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business
{
    [Guid("EDB7CC66-C2BA-41AB-84B1-96841A3C47A1")]
    public interface IUserTemplates
    {
        void ExportConfigurationTemplate(IPatternProjectData patternProjectData, string filename);
        bool LoadConfigurationTemplate(IPatternProjectData patternProjectData, string filename, bool usedFromTemplateEditor = false);
        /// <summary>
        /// The Dictionary&lt;bool,int&gt; return holds at most two entries, keyed true and false.
        /// The needle hook, the gauge (a byte, 0 to 255) and the type name come back as out
        /// parameters, which an implementation must assign before returning normally.
        /// </summary>
        Dictionary<bool, int> GetInfosFromConfigurationTemplate(string filename, out int machineNeedleHook,
                                                                out byte machineGauge, out string typeName);
        bool IsConfigurationTemplateCompatibleWithMachine(string filename, IMachineData machineData, bool isKw);

        void ExportSetupDataTemplate(IPatternProjectData patternProjectData, SetupTemplateItem[] itemsToExport, string filename, ISinglePatternData singlePatternData);
        SetupTemplateItem[] GetUsedSetupDataTemplateItems(string filename);
        /// <summary>
        /// Takes the items as a List, whereas ExportSetupDataTemplate takes an array and
        /// GetUsedSetupDataTemplateItems returns one.
        /// </summary>
        bool ImportParameterTableData(IPatternProjectData patternProjectData, List<SetupTemplateItem> itemsToImport, string templateFilePath);
        bool LoadParameterTableDataInNewPattern(IPatternProjectData patternProjectData, string filename);
        bool LoadSetupDataTemplateForKnittingElement(IPatternProjectData patternProjectData, string filename);
        bool LoadParameterTableData([NotNull] IPatternProjectData patternProjectData, [NotNull] string filename,
                                    bool isUserTemplateEditor = false);
        void CheckAndSetIsFromTemplateAtStartup(IPatternProjectData patternProjectData);
        bool GetKwFromSetupDataTemplate(string filename);
    }
}
