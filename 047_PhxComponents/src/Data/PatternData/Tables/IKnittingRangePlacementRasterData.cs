/*
 * Raster placement data for a knitting range: nullable key and Y-stepping arrays, a Y position in
 * cm and stitches, a Changed event and Clear.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;


public interface IKnittingRangePlacementRasterData : IDataContractRef
{
    [CanBeNull]
    Key16[] KnittingRangeTableItemKeys { get; set; }

    [CanBeNull]
    double[] YSteppingsInCm { get; set; }

    [CanBeNull]
    int[] YSteppingsInStitches { get; set; }

    double YPositionInCm { get; set; }

    int YPositionInStitches { get; set; }

    event EventHandler<EventArgs<KnittingRangePlacementRasterDataProperties>> Changed;

    void Clear();
}
