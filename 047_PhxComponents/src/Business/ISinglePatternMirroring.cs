namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// Defines the methods used to mirror single patterns.
    /// </summary>
    [Guid("AE369391-9DDB-4E94-9E1A-59A39C62C0F1")]
    public interface ISinglePatternMirroring
    {
        /// <summary>
        /// Mirrors the single pattern with its full content.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>The mirrored single pattern.</returns>
        ISinglePatternData MirrorSinglePatternFullContent(ISinglePatternData singlePattern);

        /// <summary>
        /// Mirrors only the locations of the single pattern.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>The mirrored single pattern.</returns>
        ISinglePatternData MirrorSinglePatternOnlyLocations(ISinglePatternData singlePattern);
    }
}
