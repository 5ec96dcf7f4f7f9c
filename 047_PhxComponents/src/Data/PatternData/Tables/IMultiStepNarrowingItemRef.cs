namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

/// <summary>
/// One step pair of a multi-step narrowing.
/// </summary>
public interface IMultiStepNarrowingItemRef : IDataContractRef
{
    /// <summary>
    /// Raised with the changed property set.
    /// </summary>
    event EventHandler<EventArgs<MultiStepNarrowingItemRefProperties>> Changed;

    /// <summary> Sticheinheit des Paars, was steppen soll </summary>
    short Distance { get; set; }

    /// <summary>
    /// Look of the narrowing for this pair only.
    /// </summary>
    ShapeNarrowingLook ShapeNarrowingLook { get; set; }

    /// <summary> spezielle Details zum Steppen in den Zungen </summary>
    ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing { get; set; }

    /// <summary> Nadelmuster der Zungen an- abketten </summary>
    MultiStepSide Side { get; set; }

    /// <summary> Index der Stufe in eine Reihe hinein von außen; 0 = Außen,1 = 2. Stufe von außen   </summary>
    ushort Index { get; set; }

    /// <summary> Reihenindex der Stufe (0-5)   </summary>
    ushort SteppingRowIndex { get; set; }

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] IMultiStepNarrowingItemRef target);

    /// <summary>
    /// Compares values, not identity, so two pairs can match without being the same object.
    /// </summary>
    bool IsEqual(IMultiStepNarrowingItemRef other);
}
