/*
 * Per-size correction, keyed by a shape size Guid, given both in cm as a double and in stitches as
 * a short.
 */
namespace Phx.Components.Data.PatternData.Tables;
using JetBrains.Annotations;

public interface ISizeSpecificDimensioningData : IDataContractRef
{
    event EventHandler<EventArgs<SizeSpecificDimensioningDataProperties>> Changed;

    void CopyTo([NotNull] ISizeSpecificDimensioningData target);

    Guid ShapeSizeId { get; set; }

    double CorrectionInCm { get; set; }

    short CorrectionInStitches { get; set; }
}
