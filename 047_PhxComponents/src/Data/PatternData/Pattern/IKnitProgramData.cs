using Newtonsoft.Json;

using JetBrains.Annotations;

using System.Linq;

using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

using GM = Phx.Components.Data.PatternData.Machine;
using CpuCommonTables = Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.Pattern {
    /// <summary>
    /// Knit program files. Each kind (Sintral, Jacquard, setup, Wkt, config exchange, ASCON) has a
    /// file name, an existence flag and copy access, most also a read method, plus status flags.
    /// </summary>
    public interface IKnitProgramData: IDataContract {
        /// <summary>
        /// Carries a KnitProgramProperties value naming the changed item.
        /// </summary>
        event EventHandler<EventArgs<KnitProgramProperties>> Changed;

        /// <summary>Flag knit program data is out of date (material changed, needle selection changed, knit program created, duplicated pattern).</summary>
        bool IsKnitProgramOutOfDate { get; set; }

        /// <summary>Flag knit program data is modified.</summary>
        bool IsKnitProgramModified { get; set; }

        /// <summary>Flag SINTRAL check is out of date (set from post knit program comparison).</summary>
        bool IsKnitProgramSintralCheckOutOfDate { get; set; }

        /// <summary>Flag SINTRAL check is done.</summary>
        bool IsKnitProgramSintralChecked  { get; set; }

        /// <summary>Flag Sintral content is useable on machine.</summary>
        bool IsKnitProgramSintralCheckErrorFree  { get; set; }

        /// <summary>The file name of Sintral application.</summary>
        [NotNull]
        string SintralFileName { get; }

        /// <summary>Flag Sintral file exist.</summary>
        bool IsSintralFileExist { get; }

        /// <summary>
        /// Returns the Sintral file content. Annotated non-null, so a missing file must still
        /// produce a string.
        /// </summary>
        [NotNull]
        string ReadSintralFile();

        /// <summary>
        /// The result reports whether copying succeeded. The target path must not be null.
        /// </summary>
        bool CopySintralFile([NotNull] string targetFilePath);


        /// <summary>The file name of Jacquard table.</summary>
        [NotNull]
        string JacquardFileName { get; }

        /// <summary>Flag Jacquard file exist.</summary>
        bool IsJacquardFileExist { get; }

        /// <summary>
        /// Returns the Jacquard file content. Annotated non-null, like ReadSintralFile.
        /// </summary>
        [NotNull]
        string ReadJacquardFile();

        /// <summary>
        /// The result reports whether copying succeeded. The target path must not be null.
        /// </summary>
        bool CopyJacquardFile([NotNull] string targetFilePath);


        /// <summary>The file name of the machine setup. [XML]</summary>
        [NotNull]
        string SetupFileName { get; }

        /// <summary>Flag machine setup file exist.</summary>
        bool IsSetupFileExist { get; }

        /// <summary>Read the current lastused setup file.</summary>
        /// <returns>Xml content as string.</returns>
        [NotNull]
        string ReadSetupFile();

        /// <summary>Read the current lastused setup file.</summary>
        /// <returns>Xml document.</returns>
        [CanBeNull]
        YDocument ReadSetupFileAsXml();

        /// <summary>
        /// The result reports whether copying succeeded. The target path must not be null.
        /// </summary>
        bool CopySetupFile([NotNull] string targetFilePath);

        /// <summary>
        /// Settable flag next to the setup file members. The interface does not say when it is
        /// read.
        /// </summary>
        bool DoExtractSetupFile { get; set; }


        /// <summary>The file name of the common table file.</summary>
        string WktFileName { get; }

        /// <summary>Flag Wkt file exist.</summary>
        bool IsWktFileExist { get; }

        /// <summary>
        /// Not annotated, unlike the Sintral, Jacquard and setup readers, so callers should allow
        /// null.
        /// </summary>
        string ReadWktFile();

        bool CopyWktFile(string targetFilePath);


        /// <summary>The file name of the common config interpreter file.</summary>
        string ConfigExchangeFileName { get; }

        /// <summary>Flag EInt file exist.</summary>
        bool IsConfigExchangeFileExist { get; }

        /// <summary>
        /// Not annotated for nullness, unlike the Sintral, Jacquard and setup readers.
        /// </summary>
        string ReadConfigExchangeFile();

        bool CopyConfigExchangeFile(string targetFilePath);

        /// <summary>The file name of the ASCON file.</summary>
        string AsconMasterPieceFileName { get; }
        /// <summary>
        /// ASCON files have existence and copy members only. No read method is declared.
        /// </summary>
        bool IsAsconMasterPieceFileExist { get; }
        bool CopyAsconMasterPieceFile(string targetFilePath);


        /// <summary>The file name of the ASCON Korrektur file.</summary>
        string AsconCorrectionFileName { get; }
        bool IsAsconCorrectionFileExist { get; }
        bool CopyAsconCorrectionFile(string targetFilePath);


        /// <summary>
        /// Notification hook, with no parameters and no result.
        /// </summary>
        void KnitProgramCreated();
        /// <summary>
        /// No result, so callers cannot tell from the call whether anything was deleted.
        /// </summary>
        void DeleteKnitProgram();
    }
}
