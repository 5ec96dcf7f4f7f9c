/*
 * Statistics entry for one knitting element key, adding a module count and a list of start
 * positions.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data;

    public interface IStatisticKnittingElementItem : IStatisticBaseItem
    {
        KeKey16 KeKey { get; }
        int CountModules { get; set; }
        /// <summary>
        /// Get-only, so callers add positions to the existing list rather than replacing it.
        /// </summary>
        IList<Tuple<int, int>> StartPositions { get; }
    }
}
