namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// GetStatistics returns nothing, so GetDataStorage is the only member here that hands out
    /// collected data.
    /// </summary>
    [Guid("2CF0DCA1-76CA-40F7-A4EF-19704D5137D4")]
    public interface IStatisticsTool
    {
        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <param name="stateDataBase">The state data base.</param>
        /// <param name="selection">if the selection was set by user <c>true</c> else <c>false</c>.</param>
        void GetStatistics(IStateDataBase stateDataBase, bool selection, bool onlyShape);

        /// <summary>
        /// Call after GetStatistics so the storage holds the results of that run.
        /// </summary>
        IStatisticsToolDataStorage GetDataStorage();
    }
}
