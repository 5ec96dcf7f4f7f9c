namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Tells how a grading point is derived from other grading points: by mirroring, by an axis or by a
/// position.
/// </summary>
public interface IGradingPointDependencyRef : IDataContractRef
{
    /// <summary>
    /// Raised with the changed property set.
    /// </summary>
    event EventHandler<EventArgs<GradingPointDependencyRefProperties>> Changed;

    void CopyTo([NotNull] IGradingPointDependencyRef target);

    /// <summary> Kennzeichen, das diese Instanz nur aus Vorgaben besteht, daher kann sie iw NICHT bearbeitet werden.
    ///           Grund: Wber diese Bestimmung _kann_ über den Schablonen-Editor eine Bestimmung geändert werden.
    ///           Kindifferenzierte Werte von Referenzen (z.b. Gpin neues Markenverhältnis) an die Kinderwürden conflikten,
    ///           z.b. mit Bezug: Gp_75 ändern,dann den entsrechenden Kind ableiten.
    /// </summary>
    bool IsBare { get; }

    /// <summary>
    /// Read-only, so which of the key groups below applies is fixed for this entry.
    /// </summary>
    GradingPointDependendyKind Kind { get; }

    GradingPointDependencyOrientation Orientation { get; set; }

    #region Referenzen auf andere Gruppen ist abhängig von kind
    /// <summary>
    /// The Kind* keys are null where Kind does not use them; only the group matching Kind is read.
    /// </summary>
    Key16? KindMirrorGradingPointMirrored { get; set; }

    Key16? KindMirrorGradingPointAxis { get; set; }

    Key16? KindAxisGradingPoint1 { get; set; }

    Key16? KindAxisGradingPoint2 { get; set; }

    Key16? KindPositionGradingPoint { get; set; }

    #endregion


}
