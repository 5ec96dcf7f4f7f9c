/*
 * Moves the np table of a single pattern to and from CSV or XML files. All four methods take the
 * same path, reporting state flag, table filter and stitch length unit flag.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.UI.BasicControls.Enums;

    [Guid("11DDA819-0A68-41C8-A4A7-408AAD7E1667")]
    public interface IExportNp
    {
        /// <summary>
        /// The last flag selects millimetres for stitch lengths, so export and import need the same
        /// value for the numbers to match.
        /// </summary>
        void ExportNpTableCsv(ISinglePatternData singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm);
        void ExportNpTableXml(ISinglePatternData singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm);
        void ImportNpTableCsv(ISinglePatternData singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm);
        void ImportNpTableXml(ISinglePatternData singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm);
    }
}
