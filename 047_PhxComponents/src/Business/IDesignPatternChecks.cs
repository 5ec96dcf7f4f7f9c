/*
 * Runs checks on a single pattern: float distances in jacquard, long distances in ikat plating,
 * and the number of yarn carriers. It also estimates knitting time. No member returns a value.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.Pattern;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Guaranteed Compatibility with other entities")]
    [Guid("8136A7C6-C84C-4F8B-9975-5A7B9CA200F6")]
    public interface IDesignPatternChecks
    {
        /// <summary>
        /// Check float distances in jacquard design cell.
        /// </summary>
        void CheckFlottJacquardForLongDistances(ISinglePatternData singlePattern, int maxFloatDistance = 0);

        void CheckIkatPlatingForLongDistances(ISinglePatternData singlePattern);

        void CheckNumberOfYarnCarriers(ISinglePatternData singlePattern);

        /// <summary>
        /// Like the checks, this returns void, so no outcome goes back to the caller through the
        /// return value.
        /// </summary>
        void KnittingTimeEstimation(ISinglePatternData singlePattern);

    }
}
