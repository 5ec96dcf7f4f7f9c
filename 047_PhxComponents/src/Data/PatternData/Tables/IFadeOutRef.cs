/*
 * Fade-out settings of a table item shape line. Width, the fillings and the jacquard width are
 * nullable and may stay unset, while the offset and the two flags always hold a value. CopyTo
 * needs a target that is not null.
 */
using JetBrains.Annotations;
namespace Phx.Components.Data.PatternData.Tables;

public interface IFadeOutRef :
    IDataContractRef,
    IDataContract
{
    event EventHandler<EventArgs<FadeOutRefProperties>> Changed;

    [NotNull]
    ITableItemRefShapeLine TableItemShapeLine { get; }

    void CopyTo([NotNull] IFadeOutRef target);

    ushort? Width { get; set; }

    UnionKeKeyOrId? FillingKnittingElementKeyOrId { get; set; }

    short KnittingElementOffsetX { get; set; }

    bool IsNoFadeOutInJacquards { get; set; }

    UnionKeKeyOrId? JacquardFillingKnittingElementKeyOrId { get; set; }

    bool IsNoOverwriteOfCaColor { get; set; }

    ushort? JacquardWidth { get; set; }

    UnionKeyOrId? FillingPatternElementKeyOrId { get; set; }
}
