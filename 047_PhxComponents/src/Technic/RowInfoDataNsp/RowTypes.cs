namespace Phx.Components.Technic.RowInfoDataNsp;

/// <summary>
/// Values are explicit, including -1 for the undefined start state. Code that relies on the
/// numbers, such as comparisons or casts, depends on them staying as they are.
/// </summary>
public enum KEAreaTyp
{
    eUndefinedTyp = -1, // Undefinierter Bereich, Anfangszustand, nahezu nicht auftretend
    eDontCareTyp = 0, // Do not Care - derselbe Ablauf wie eNichtTyp
    eNichtTyp = 1, // Bereich kann in Ermittelung des kuerzesten Weges ausgelassen werden (analog old A)
    eKnittingTyp = 2, // Masche wird gestrickt
    eTransferTyp = 3, // Masche wird uebergeben
    eAbwKulTyp = 4 // Masche wird Kulierabschlagpfeilen uebergeben
}

/// <summary>
/// The numbers set the order of row types from 0 to 3. EmptyRow = 0 is only for internal use.
/// </summary>
public enum TypeOrder
{
    EmptyRow = 0, // this array is only for internal use!
    TransferRow = 1, // (offene / geschlossene) Uebergabe
    CastOffLoopSinkRow = 2, // kulieren, abwerfen
    KnitRow = 3, // stricken (Masche bleibt auf Strickwerkzeug)
}
