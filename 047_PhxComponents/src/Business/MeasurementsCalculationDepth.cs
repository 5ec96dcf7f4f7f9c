namespace Phx.Components.Business
{
    /// <summary>
    /// Which grading points the measurement calculation moves: the iteration starts with the
    /// narrowest depth and widens it pass by pass.
    /// </summary>
    internal enum MeasurementsCalculationDepth
    {
        /// <summary>Fixed points and points at a matching distance.</summary>
        FixedAndMatchingDistance,

        /// <summary>Fixed points only.</summary>
        Fixed,

        /// <summary>All points.</summary>
        All
    }
}
