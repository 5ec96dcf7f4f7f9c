namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// One colour of a jacquard with its front and rear stitch length keys.
/// </summary>
public interface IJacquardColorItemRef : IDataContractRef
{
    event EventHandler<EventArgs<JacquardColorItemRefProperties>> Changed;

    void CopyTo([NotNull] IJacquardColorItemRef target);

    /// <summary> Kenrzeichen, das es sich bei diesem Farbkey nicht um eine Vorgabe aus einer Stricktabelle sondern um einen individuellen Farbensatz handelt </summary>
    bool IsColorAddedByUser { get; set; }
    Key16 ColorKey { get; set; }

    Key16 StitchLengthFrontKey { get; set; }

    Key16 StitchLengthRearKey { get; set; }

    /// <summary>
    /// Two independent sort keys, so that the colours can be ordered in two different sequences.
    /// </summary>
    int SortIndexSequence1 { get; set; }

    int SortIndexSequence2 { get; set; }
}
