/*
 * Rasterization data: nullable arrays of shape line keys and of steppings in stitches and in cm,
 * plus an end position in stitches, a Changed event and Clear.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;


public interface IRasterizeInformation : IDataContractRef
{
    [CanBeNull]
    Key16[] ShapeLineKeys { get; set; }

    [CanBeNull]
    Position<int>[] SteppingsInStitches { get; set; }

    [CanBeNull]
    Position<double>[] SteppingsInCm { get; set; }

    Position<int> EndPosInStitches { get; set; }

    event EventHandler<EventArgs<RasterizeInformationProperties>> Changed;

    void Clear();
}
