/*
 * Stitch length values for one gauge: a read-only gauge id with optional Np and Mm values, plus
 * comparison, copying and change notification.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

public interface IStitchLengthGaugeNpMmValue : IDataContractRef
{
    event EventHandler<EventArgs<StitchLengthGaugeNpMmValueProperties>> Changed;

    void CopyTo([NotNull] IStitchLengthGaugeNpMmValue target);

    bool IsEqual(IStitchLengthGaugeNpMmValue other);

    byte GaugeId { get; }

    ushort? NpValue { get; set; }

    ushort? MmValue { get; set; }
}
