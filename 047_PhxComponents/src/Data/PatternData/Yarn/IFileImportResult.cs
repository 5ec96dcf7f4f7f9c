using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// Contains the result of a file import.
    /// </summary>
    public interface IFileImportResult
    {
        /// <summary> Indication of success for the import request </summary>
        bool Success { get; }

        /// <summary>
        /// Width
        /// </summary>
        uint Width { get; }

        /// <summary>
        /// Height
        /// </summary>
        uint Height { get; }

        /// <summary>
        /// FilePath
        /// </summary>
        string FilePath { get; }
    }
}
