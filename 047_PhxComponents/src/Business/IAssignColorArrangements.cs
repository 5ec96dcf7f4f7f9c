using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business
{
    /// <summary>
    /// The list overload returns nothing, so only the single-pattern overload reports an outcome.
    /// In the single form, resultFileName comes before assignSingleColorAreas. As a result,
    /// positional optional arguments do not line up between the overloads, and these should be
    /// passed by name. All optional parameters default to false or null.
    /// </summary>
    [Guid("685310BF-6AFD-4828-89F0-7034C016307C")]
    public interface IAssignColorArrangements
    {
        /// <summary>
        /// This function assign the best colorArrangement
        /// </summary>
        /// <param name="sourceDirectory">Directory in which is searched for colorArrangement</param>
        /// <param name="singlePatternList">list singlePattern in which the CA are searched</param>
        /// <param name="assignOnlyCompleteCAs">CA whithout sub CA</param>
        /// <param name="tryExactNumberOfColors">Search only for CAs with exactly the same count colors</param>
        /// <param name="useSelection">Use only marked areas</param>
        void AssignCaAutomatically(Guid sourceDirectory, List<ISinglePatternData> singlePatternList, bool deleteAssignments, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, bool assignSingleColorAreas = false, bool matchSubColors = false);

        /// <summary>
        /// This function assign the best colorArrangement
        /// </summary>
        /// <param name="sourceDirectory">Directory in which is searched for colorArrangement</param>
        /// <param name="singlePatternData">single Pattern in which the CA are searched</param>
        /// <param name="assignOnlyCompleteCAs">CA whithout sub CA</param>
        /// <param name="tryExactNumberOfColors">Search only for CAs with exactly the same count colors</param>
        /// <param name="useSelection">Use only marked areas</param>
        bool AssignCaAutomatically(Guid sourceDirectory, ISinglePatternData singlePatternData, bool deleteAssignments, bool assignOnlyCompleteCAs, bool tryExactNumberOfColors, bool useSelection, string resultFileName = null, bool assignSingleColorAreas = false, bool matchSubColors = false);
    }
}
