/*
 * Border processing step widths and correcting knitting elements. Each value is exposed twice: as
 * a nullable property that may be left unset, and as a Get method that returns a plain value.
 * Changed names the property through BorderProcessingParameterRefProperties, and CopyTo writes
 * into a target that must not be null.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

public interface IBorderProcessingParameterRef :
    IDataContractRef,
    IDataContract
{
	event EventHandler<EventArgs<BorderProcessingParameterRefProperties>> Changed;

    void CopyTo([NotNull] IBorderProcessingParameterRef target);

    byte? StepLeft { get; set; }

    byte GetStepLeft();

    byte? StepRight { get; set; }

    byte GetStepRight();

    byte? StepMultiGauge { get; set; }

    byte GetStepMultiGauge();

    UnionKeKeyOrId? LeftCorrectingKnittingElement { get; set; }

    UnionKeKeyOrId GetLeftCorrectingKnittingElement();

    UnionKeKeyOrId? RightCorrectingKnittingElement { get; set; }

    UnionKeKeyOrId GetRightCorrectingKnittingElement();

    UnionKeKeyOrId? MultiGaugeKnittingElement { get; set; }

    UnionKeKeyOrId GetMultiGaugeKnittingElement();
}
