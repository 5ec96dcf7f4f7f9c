using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Expanded data.
    /// </summary>
    public interface IExpandedStateData : ISinglePatternStateDataBase
    {
        #region non-static Properties

        /// <summary>
        /// Gets/Sets key of first row from where to start using data.
        /// </summary>
        KeKey16 UsedStartKey
        {
            // The key marks the row where use of the data begins.
            get;
            set;
        }
        #endregion non-static Properties

        /// <summary>
        /// Necessary to get a row with corretly resolved design relations. Normally resolved design relations get
        /// removed from memory if thy are not needed anymore. By this method a instance can be created where all relations
        /// are resolved and all relations kept in memory will be removed when this ExpandedStateData is removed from memory.
        /// </summary>
        /// <returns>ExpandedStateData instance with resolved relations</returns>
        [NotNull]
        IExpandedStateData CreateTemporaryCopy();

        /// <summary>
        /// Create a ExpandedStateData instance by which the PatternRows held by this instance are relocated. This is necessary
        /// to reduce the total amount of the Expanded data for the given values e.g. NrOfRows, UsedStart-, UsedEndKey.
        /// </summary>
        /// <returns>A instance with the same PatternRows istance. The instance has no connections to other StateDataBase instances.</returns>
        [NotNull]
        IExpandedStateData CreateCompactCopyOfPatternRows();

        /// <summary>
        /// Unloads the compacted data of PatternRows. After calling this method, GetFilteredData may return no data.
        /// </summary>
        void UnloadCompactCopyOfPatternRows();
    }
}
