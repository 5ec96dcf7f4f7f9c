namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Bind-off settings for the left and right side of an intarsia field.
/// </summary>
public interface IIntarsiaBindingParameterRef : IDataContractRef
{
    event EventHandler<EventArgs<IntarsiaBindingParameterRefProperties>> Changed;

    void CopyTo([NotNull] IIntarsiaBindingParameterRef target);

    #region Einbindungskennzeichen im Abkettbereich

    /// <summary> Kennzeichen, ob die Masche am Kettanfang für die Strickarbeit links mit dem Faden verbindungen werden soll oder mit der Weiterstrickmasche direkt
    ///           oder mit einer speziellen Masche oder gar nicht (wenn die Masche am Teileanfang keinen Abkettanfang markiert hat)
    /// </summary>
    BindingType? LeftBindingType { get; set; }

    /// <summary>
    /// Each nullable property has a Get method returning a non-null value; null means no value was
    /// set on this entry.
    /// </summary>
    BindingType GetLeftBindingType();

    /// <summary> Kennzeichen, ob die Masche am Kettende für die Strickarbeit rechts mit dem Faden verbindungen werden soll oder mit der Weiterstrickmasche direkt
    ///           oder mit einer speziellen Masche oder gar nicht (wenn die Masche am Teileanfang keinen Abkettanfang markiert hat)
    /// </summary>
    BindingType? RightBindingType { get; set; }

    BindingType GetRightBindingType();


    /// <summary> liefert die Abkettrichtung des Ketts für die Strickarbeit links
    /// </summary>
    BindingDirection? LeftBindingDirection { get; set; }

    BindingDirection GetLeftBindingDirection();

    /// <summary> liefert die Abkettrichtung des Ketts für die Strickarbeit rechts
    /// </summary>
    BindingDirection? RightBindingDirection { get; set; }

    BindingDirection GetRightBindingDirection();


    /// <summary> liefert die Masche, die für die linke Masche im Abkettbereich eingesetzt werden kann.  </summary>
    UnionKeKeyOrId? LeftBindingKnittingElement { get; set; }

    /// <summary>
    /// Returns a value even when LeftBindingKnittingElement is null.
    /// </summary>
    UnionKeKeyOrId GetLeftBindingKnittingElement();


    /// <summary> liefert die Masche, die für die rechte Masche im Abkettbereich eingesetzt werden kann. </summary>
    UnionKeKeyOrId? RightBindingKnittingElement { get; set; }

    UnionKeKeyOrId GetRightBindingKnittingElement();
    #endregion
}
