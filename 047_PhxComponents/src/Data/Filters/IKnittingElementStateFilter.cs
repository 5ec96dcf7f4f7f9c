using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// The Guid fixes this interface's COM identity. Both Init overloads take the same visibility
/// flags, and the properties below return them afterwards. Only the first overload filters by
/// region. Region kinds not in its array count as not filtered, so an empty array filters no
/// regions. The array is annotated not null, so pass an empty array rather than null.
/// </summary>
[Guid("52706FAA-6C6D-4B17-8E98-61CCE645EED2")]
public interface IKnittingElementStateFilter : IStateFilter
{
    /// <summary>
    /// Initializes the filter with the specified Design and Technic rows
    /// and the knitting element' regions, which states should be seen.
    /// Every knitting element' region that isn't included in the specified
    /// knittingElementRegionKinds, will be seen as not filtered. 
    /// </summary>
    /// <param name="moduleState">The module state</param>
    /// <param name="isDesignRowsVisible">Is design rows visible</param>
    /// <param name="isTechnicRowsVisible">Is technic rows visible</param>
    /// <param name="knittingElementRegionKinds">The knitting element regions.</param>
    void Init([NotNull] IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible, [NotNull] ModuleRegionKind[] knittingElementRegionKinds);

    /// <summary>
    /// Initializes the filter with the specified Design and Technic rows.
    /// This function is otherwise the same as the other corresponding function,
    /// but it doesn't filter knitting elements.
    /// </summary>
    /// <param name="moduleState">The module state</param>
    /// <param name="isDesignRowsVisible">Is design rows visible</param>
    /// <param name="isTechnicRowsVisible">Is technic rows visible</param>
    void Init([NotNull] IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible);

    /// <summary>
    /// Gets a value indicating whether the technic rows are visible.
    /// </summary>
    /// <value><c>true</c> if this instance is technic rows visible; otherwise, <c>false</c>.</value>
    bool IsTechnicRowsVisible { get; }

    /// <summary>
    /// Gets a value indicating whether the design rows are visible.
    /// </summary>
    /// <value><c>true</c> if this instance is design rows visible; otherwise, <c>false</c>.</value>
    bool IsDesignRowsVisible { get; }
}
