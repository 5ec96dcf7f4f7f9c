namespace Phx.Components.Business
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Phx.Components.Data;
    using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

    /// <summary>
    /// Class for all information needed for shuffle color combinations.
    /// </summary>
    [Guid("F2B4EF1A-BCD6-4EA7-982B-0CD02BD2EBA2")]
    public interface IShuffleColorCombination
    {
        /// <summary>
        /// Gets all shuffle color combinations needed from the current SinglePatternViewModel.
        /// </summary>
        /// <param name="singlePattern">Single Pattern which holds the needed vin info.</param>
        /// <param name="combinationNumber">Counter for collection a list of shuffle color combination.</param>
        /// <param name="combinationsCount">Count of all collected shuffle color combinations.</param>
        IReadOnlyList<Key16> GetShuffleColorCombination(ISinglePatternDataViewModel singlePattern, ref int combinationNumber, out int combinationsCount);
    }
}
