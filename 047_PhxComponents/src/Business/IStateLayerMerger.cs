namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Native;

    /// <summary>
    /// Interface for creating a rastermatrix-PatternElement, which does not belong to an Order
    /// </summary>
    [Guid("19BFC1D5-8F8F-4A88-BD36-E7B4594FCA8C")]
    public interface IStateLayerMerger
    {
        /// <summary>
        /// Gets or sets a value indicating whether the shape rasterpattern is a real cut out or only a virtual shows the lines of the shape with the current rasterpattern.
        /// </summary>
        /// <value><c>true</c> if it is a real cut out, <c>false</c> otherwise.</value>
        bool IsRealCutOut { get; set; }

        /// <summary>
        /// Creates the merged state.
        /// </summary>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <param name="designViewMode">The design view mode.</param>
        /// <param name="showFormSymbols">if set to <c>true</c> shows the Form symbols.</param>
        /// <returns>A merged state.</returns>
        IPatternElementStateData CreateMergedState(ISinglePatternData singlePatternData, RasterImageDesignViewMode designViewMode, bool showFormSymbols = true);

        /// <summary>
        /// Creates the merged state.
        /// </summary>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <param name="withBaseLayer">if set to <c>true</c> [with base layer].</param>
        /// <param name="withPendingForm">if set to <c>true</c> [with pending form].</param>
        /// <param name="withFinishingLayer">if set to <c>true</c> [with finishing layer].</param>
        /// <param name="showFormSymbols"> if set to <c>true</c> [show form symbols].</param>
        /// <returns>A merged state.</returns>
        IPatternElementStateData CreateMergedState(ISinglePatternData singlePatternData, bool withBaseLayer = true, bool withPendingForm = true, bool withFinishingLayer = true, bool showFormSymbols = true);
    }
}
