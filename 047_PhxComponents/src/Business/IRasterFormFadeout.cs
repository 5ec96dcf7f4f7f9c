using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Provides entry points for storing the fade out and the preset markings in the raster.
/// </summary>
[Guid("1d71fc64-abd3-434c-b00c-1e051b60b45a")]
public interface IRasterFormFadeout
{
    /// <summary>
    /// Messages collected during the conversion from raster form to fade out or raster form/fade out to recalculated raster form.
    /// </summary>
    IReadOnlyList<EvidenceMessage> Messages { get; }

    /// <summary>
    /// Converts the <see cref="ISingleRaster"/> of all <see cref="ISheetData{ISingleRaster}"/>s of all <see cref="IPatternCollectionDesign"/>s of the passed <see cref="IStateDataBase"/> to the fade out of their <see cref="ISingleRaster.RasterFormDependent"/>
    /// <see cref="ISingleRaster.RasterFormDependent"/> is created from the <see cref="ISingleRaster.ContourForImport"/> by use of a <see cref="IRouteForImport"/>.
    /// Modules marked <see cref="FormFlags.EdgeMark"/>, the edge module calculated from this modules and the <see cref="Region.MarkingMaskEdge"/> are lost.
    /// The stitch split of the raster is taken from the <see cref="ISingleRaster.ContourForImport"/>. The entry range positions and threads are lost.
    /// Needles, borders and pattern instructions are recalculated for all <see cref="ISingleRaster"/> of the passed <see cref="IStateDataBase"/>.
    /// Fade out and preset marking parameter tables are created for all <see cref="ISingleRaster.RasterFormDependent"/> of the passed <see cref="IStateDataBase"/> where needed.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/> with all <see cref="ISingleRaster"/>s which should be converted.</param>
    /// <param name="is1x1">A indicator determine if the 70 or 77 gauge should be used.</param>
    void Convert([NotNull] IStateDataBase stateData, bool is1x1);

    /// <summary>
    /// Deletes all fade out and preset marking parameter tables created for the <see cref="ISingleRaster.RasterFormDependent"/> of all <see cref="ISheetData{ISingleRaster}"/> of all <see cref="IPatternCollectionDesign"/> of the passed <see cref="IStateDataBase"/>.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/> with all <see cref="ISingleRaster"/>s which raster form data should be deleted.</param>
    void RemoveAllRasterFormData([NotNull] IStateDataBase stateData);
}
