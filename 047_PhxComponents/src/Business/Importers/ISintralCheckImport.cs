/*
 * Declares an importer that turns a SimX file into a pattern collection for a single pattern,
 * using the chosen import options, and reads the file's row and needle counts.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Business.Importers;

[Guid("BA6B04EF-93AF-4FBE-B761-C24BA57F39BD")]
public interface ISintralCheckImport
{
    IPatternCollection ImportSimX(string fileName, List<ImportOptionEnum> selectedImportOptions, ISinglePatternData singlePattern);

    /// <summary>
    /// Returns a success flag and passes the row and needle counts back through the two ref
    /// parameters.
    /// </summary>
    bool GetSimXMetaData(string fileName, ref int numberOfRows, ref int numberOfNeedles);
}
