/*
 * Per-size control dimension, tied to a shape size by its Guid, holding a length both in stitches
 * and in cm, with change notification and CopyTo.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

public interface ISizeSpecificControlDimensioningData : IDataContractRef
{
    event EventHandler<EventArgs<SizeSpecificControlDimensioningDataProperties>> Changed;

    void CopyTo([NotNull] ISizeSpecificControlDimensioningData target);

    Guid ShapeSizeId { get; set; }

    int LengthInStitches { get; set; }

    double LengthInCm { get; set; }
}
