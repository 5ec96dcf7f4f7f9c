/*
 * Clamp settings given as nullable properties, each paired with a Get method that returns a
 * non-nullable value. Changed names the property through ClampParameterRefProperties, and CopyTo
 * needs a target that is not null.
 */
using JetBrains.Annotations;
namespace Phx.Components.Data.PatternData.Tables;

public interface IClampParameterRef :
    IDataContractRef,
    IDataContract
{
	event EventHandler<EventArgs<ClampParameterRefProperties>> Changed;

    void CopyTo([NotNull] IClampParameterRef target);

    ClampKind? Kind { get; set; }

    ClampKind GetKind();

    ushort? Offset { get; set; }

    ushort GetOffset();

    ClampRowKind? RowKind { get; set; }

    ClampRowKind GetRowKind();

    ushort? RowOffset { get; set; }

    ushort GetRowOffset();

    ClampOpen? Open { get; set; }

    ClampOpen GetOpen();

    ushort? OpenRowOffset { get; set; }

    ushort GetOpenRowOffset();
}
