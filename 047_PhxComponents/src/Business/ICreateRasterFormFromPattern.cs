/*
 * Creates a raster form from a design state, either from the whole state or from its selection.
 * Each method returns a result value and hands out the created form data.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;

    using JetBrains.Annotations;

    [Guid("6B4322CE-7FE7-4FC8-A633-4B088F0F4B64")]
    public interface ICreateRasterFormFromPattern
    {
        /// <summary>
        /// The out form data is annotated as possibly null, so callers should inspect the returned
        /// result before using it.
        /// </summary>
        CreateRasterFormFromPatternResult CreateRasterForm([NotNull] IDesignStateData designState, [CanBeNull] out IPatternElementData formData);
        CreateRasterFormFromPatternResult CreateRasterFormFromSelection([NotNull] IDesignStateData designState, [CanBeNull] out IPatternElementData formData);
    }
}
