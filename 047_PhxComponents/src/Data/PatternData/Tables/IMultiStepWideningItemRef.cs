namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Shape;

/// <summary>
/// One step pair of a multi-step widening.
/// </summary>
public interface IMultiStepWideningItemRef : IDataContractRef
{
    /// <summary>
    /// Raised with the changed property set.
    /// </summary>
    event EventHandler<EventArgs<MultiStepWideningItemRefProperties>> Changed;

    /// <summary> Sticheinheit des Paars, was steppen soll </summary>
    short Distance { get; set; }

    /// <summary> spezielle Details zum Steppen in den Zungen </summary>
    ShapeOverlapWidthWidening ShapeOverlapWidthWidening { get; set; }

    /// <summary> Nadelmuster der Zungen an- abketten </summary>
    MultiStepSide Side { get; set; }

    /// <summary> Index der Stufe in eine Reihe hinein von außen; 0 = Außen,1 = 2. Stufe von außen   </summary>
    ushort Index { get; set; }

    /// <summary> Reihenindex der Stufe (0-5)   </summary>
    ushort SteppingRowIndex { get; set; }

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] IMultiStepWideningItemRef target);

    /// <summary>
    /// Compares values, not identity, so two pairs can match without being the same object.
    /// </summary>
    bool IsEqual(IMultiStepWideningItemRef other);
}
