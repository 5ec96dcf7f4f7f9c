using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Technic;

/// <summary>
/// this interface allows extracting parts of a Sintral file.
/// It can be used to split sinral files into smaller chunks.
/// This is used eg for MultiSets.
/// with some small changes it can also be used for sequences!
/// </summary>
[Guid("8F0614F1-A513-4F1C-B106-25414A5679E8")]
public interface ISintralExtract
{
    /// <summary>
    /// Extract one or more key-Sections from a pattern file.
    /// </summary>
    IEnumerable<string> ExtractMcFile(ISinglePatternData singlePattern, string targetFilename);
}
