using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// The Guid fixes this interface's COM identity. Here the listed region kinds are the ones that
/// should not be seen, which is the reverse of the knitting element filter. Unlike moduleState,
/// neither array is annotated not null, and rowRangeMarks is keyed by Key16 values.
/// </summary>
[Guid("52706FAA-6C6D-4B17-8E98-61CCE645EED5")]
public interface IStartElementStateFilter : IStateFilter
{
    /// <summary>
    /// Initializes the filter with the specified Design and Technic rows
    /// and the knitting element' regions number, which states should not be seen.
    /// Every knitting element' regions number that isn't included in the specified
    /// knittingElementRegionKinds, will be seen as not filtered.
    /// </summary>
    /// <param name="moduleState">The module state</param>
    /// <param name="isDesignRowsVisible">Is design rows visible</param>
    /// <param name="isTechnicRowsVisible">Is technic rows visible</param>
    /// <param name="knittingElementRegionKinds">The knitting element regions</param>
    /// <param name="rowRangeMarks">The row range marks</param>
    void Init([NotNull] IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible, ModuleRegionKind[] knittingElementRegionKinds, Key16[] rowRangeMarks);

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
