/*
 * Optional additional parameters. Each nullable property can stay unset, and the matching Get
 * method returns a non-nullable value. CopyTo writes the values into another reference, which must
 * not be null.
 */
using JetBrains.Annotations;
namespace Phx.Components.Data.PatternData.Tables;

public interface IAdditionalParameterRef :
    IDataContractRef,
    IDataContract
{
	event EventHandler<EventArgs<AdditionalParameterRefProperties>> Changed;

    void CopyTo([NotNull] IAdditionalParameterRef target);

    YcBorderPosInstruction? YcBorderPosInstruction { get; set; }

    YcBorderPosInstruction GetYcBorderPosInstruction();

    short? YcBorderPosNeedleOffset { get; set; }

    short GetYcBorderPosNeedleOffset();

    YcInSystem? YcInSystem { get; set; }

    YcInSystem GetYcInSystem();
}
