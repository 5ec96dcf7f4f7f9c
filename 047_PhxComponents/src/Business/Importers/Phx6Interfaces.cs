using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers;

/// <summary>
///   Defines the interface of an importer
/// </summary>
[Guid("1431D1F8-FE79-4964-86D0-2F5DD8584872")]
public interface IJacImportExport
{
    /// <summary>
    ///   Import a Jacquard to a pattern collection.
    /// </summary>
    /// <param name="fileName">Path of the Jacquard to import</param>
    /// <returns>PatternCollection containing the imported Jacquard</returns>
    [NotNull]
    IPatternCollection ImportJacToPattern([NotNull] string fileName);
        
    /// <summary>
    ///   Import a Jacquard to a pattern element.
    /// </summary>
    /// <param name="fileName">Path of the Jacquard to import</param>
    /// <returns>Pattern element containing the imported Jacquard</returns>
    [NotNull]
    IPatternElementData ImportJacToPatternElement([NotNull] string fileName);

    /// <summary>
    ///   Export a Jacquardstate to the given location.
    /// </summary>
    /// <param name="jacquardState"> Jacquard being exported </param>
    /// <param name="fileName"> Path of exported Jacquard</param>
    /// <param name="isUncompressed"> Exported Jacquard compressed or not</param>
    /// <param name="startLine"> Jacquard negotiation starting line</param>
    /// <param name="stepSize">Jacquard negotiation step size</param>
    /// <param name="endLine">Jacquard negotiation ending line</param>
    /// <returns>Boolean value to check if export was successful or not</returns>
    bool ExportJac([NotNull] IStateDataBase jacquardState, [NotNull] string fileName, bool isUncompressed, int startLine = -1, int stepSize = -1, int endLine = -1);
}

/// <summary>
///   Defines the interface for an MC jacquard importer/exporter
/// </summary>
[Guid("58B4D61C-E043-4675-92BC-5F715018D7F1")]
public interface IMcJacImportExport
{
    /// <summary>
    ///   Import a Jacquard to a pattern collection.
    /// </summary>
    /// <param name="fileName">Path of the Jacquard to import</param>
    /// <returns>PatternCollection containing the imported Jacquard</returns>
    [NotNull]
    IPatternCollection ImportMcJacToPattern([NotNull] string fileName);

    /// <summary>
    ///   Import a Jacquard to a pattern element.
    /// </summary>
    /// <param name="fileName">The file to import from.</param>
    /// <returns>Pattern element containing the imported Jacquard</returns>
    [NotNull]
    IMcJacquardPatternElementData ImportMcJacToPatternElement([NotNull] string fileName);

    /// <summary>
    ///   Export a Jacquardstate to the given location.
    /// </summary>
    /// <param name="jacquardState">Jacquard being exported</param>
    /// <param name="fileName">Path of exported Jacquard</param>
    /// <param name="isUncompressed">true = non compressed format, false = rle format</param>
    /// <returns>Boolean value to check if export was successful or not</returns>
    bool ExportMcJac([NotNull] IStateDataBase jacquardState, [NotNull] string fileName, bool isUncompressed);
        
    /// <summary>
    ///   Read a pattern from a jacquard
    /// </summary>
    /// <param name="fileName">Path of the jacquard file</param>
    /// <param name="createStateAction">Function which creates a state of the passed size</param>
    /// <returns>The generated state</returns>
    IStateDataBase ReadJacquardToState(string fileName, System.Func<int, int, IStateDataBase > createStateAction);
}
