namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Settings for knitting out at the end of a colour field; nullable values are resolved by their
/// Get method.
/// </summary>
public interface IKnitOutParameterRef : IDataContractRef
{
    event EventHandler<EventArgs<KnitOutParameterRefProperties>> Changed;

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] IKnitOutParameterRef target);

    /// <summary> gibt an, ob etwas ausgestrickt werden soll und wenn,welche Form.
    /// </summary>
    KnitOutDirection? Direction { get; set; }

    /// <summary>
    /// The direction also says whether anything is knitted out at all.
    /// </summary>
    KnitOutDirection GetDirection();


    /// <summary> liefert eine Angabe in bezug auf den Farbfeldanfang, von der aus die Strickmuster_abkürzung-paarungsmasche auf der Maschenseite abwechseln soll.
    ///           Angabe der Kslennummer als Zahl 0 - n, wobei 0 von bundstab gelieferte linke Seite, die höchze Zahl von bundstab gelieferte rechte Seite bedeutet.
    /// </summary>
    short? Position { get; set; }

    /// <summary>
    /// Column counted from 0 on the left edge up to the highest number on the right edge.
    /// </summary>
    short GetPosition();

    /// <summary>  liefert die Strick- abkürzung-paarungsmasche, die für das aus strick_n verwendet werden soll.(benötigt das Strickverstrickteil, in das ausgestrickt wird,
    ///            eine andere Masche, wird die Masche in die Masche mit Nullel geändert)
    /// </summary>
    UnionKeKeyOrId? KnittingElement { get; set; }

    /// <summary>
    /// Returns the element to use even when KnittingElement is null.
    /// </summary>
    UnionKeKeyOrId GetKnittingElement();

    /// <summary> wie breit ist eine Strickeinheit, aus der das ausstricken besteht, die wenn die Masche im Nadet verstrickt wird,
    ///           sich nach links auf die Nadel beziehen muss, die links neben der NULL-positionsnadel liegt,(also entgegen der ausstrick-### im Diagramm) und nach rechts in Zählrichtung der ausstricke.
    ///           letzteres gilt auch für die Maschen, die in der Masche gestrickt werden.wenn von Strickmuster_abkürzung andere werte vorgegeben wurden,
    ///           wird die weitere breite nicht mit ns gefüllt sondern die strickmuster_abkürzung wird so oft wiederholt,daß soviele ns eingetragen werden,daß die ns nicht entweder knapp links kommt
    ///           oder die Breite der Strickeinheit ein Vielfaches der Mustermaschenbreite ist.bei der Angabe in der Masche partiell ist die
    ///           Breite beim Verschieben des Schlittens nach rechts um so viel verschoben auszustricken wie die Breite der strickeinheit ist
    ///           ausstricken muss daher soviele Kslen nach rechts verschoben werden.
    /// </summary>
    byte? RepetitionWidth { get; set; }

    /// <summary>
    /// Width of one knitting unit in columns; the pattern is repeated until this width is filled.
    /// </summary>
    byte GetRepetitionWidth();

    /// <summary> liefert den Richtwert für die Verschiebung des ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    /// </summary>
    byte? MoveRowOffset { get; set; }

    /// <summary>
    /// Offset counted in knitting rows, like MoveRowOffset for knit-in.
    /// </summary>
    byte GetMoveRowOffset();

    /// <summary> liefert den Richtwert für die Verschiebung des ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    ///           Angabe in Anzahl Musterzeile.
    ///           Im Gegensatz zur Strickreihe sind die Mustertechniken schon berücksichtigt.
    /// </summary>
    short? VisualRowOffset { get; set; }

    /// <summary>
    /// Counted in pattern rows, where techniques are already applied.
    /// </summary>
    short GetVisualRowOffset();

    /// <summary> liefert den Richtwert für die Verschiebung des ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    ///           Angabe in Anzahl STRICKREIHEN.Im Gegensatz zur Musterzeile sind die Mustertechniken nicht berücksichtigt.
    /// </summary>
    short? TechnicRowOffset { get; set; }

    /// <summary>
    /// Counted in knitting rows, without the techniques.
    /// </summary>
    short GetTechnicRowOffset();


    /// <summary> Flag, um festzustellen, ob die Strickreihen rechts oder links vom Strickarbeitsraum liegen </summary>
    KnittingRowPlacement? RowPlacement { get; set; }

    /// <summary>
    /// Returns the row placement even when RowPlacement is null.
    /// </summary>
    KnittingRowPlacement GetRowPlacement();

    /// <summary>  liefert die Masche, die für die Band/abkettmasche am Farbfeldende verwendet werden soll.
    ///            soll in der ausstrickung eine unmögliche Masche im Nadel gestrickt werden, wird für die ~( Kslennr+schlittenwdh Kslen vor der ausstrickung eine
    ///            masche mit Nullel eingesetzt.wird die ignore-masche bzw eine Masche im Nadel außerhalb des Farbfelds mit der Kslennr+schlittenwdh gefunden,wird die masche
    ///            davor durch eine masche mit Nullel ersetzt.
    /// </summary>
    UnionKeKeyOrId? BindingOrKnotAtColorFieldEndKnittingElement { get; set; }

    UnionKeKeyOrId GetBindingOrKnotAtColorFieldEndKnittingElement();

    /// <summary> bestimmt, wie das ausstricken am Farbfeldende im Einzug gestrickt wird
    /// </summary>
    TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldEndType { get; set; }

    /// <summary>
    /// Returns the binding type even when the property is null.
    /// </summary>
    TypeBindingFieldBeginAndEnd GetBindingOrKnotAtColorFieldEndType();

    /// <summary> liefert die anzahl Kslen nach links, um die die Band/abkettmasche gegenüber der normalen Stellung, die sich aus der letzten ausstrick-reihe ergibt,verschoben gestrickt wird.Die Anzahl der verstrickten kannten wird bei der Ermittlung
    ///           der Farbenfeldbreite berücksichtigt.
    /// </summary>
    short? KnotColumnOffset { get; set; }

    /// <summary>
    /// A positive value shifts the binding left; the width it takes counts toward the colour field
    /// width.
    /// </summary>
    short GetKnotColumnOffset();

    /// <summary> Anzahl Zeilen, die zu Beginn des Farbfelds/Strickteilbereichs unberücksichtigt bleiben sollen. </summary>
    ushort? CountRowsNotUsed { get; set; }

    /// <summary>
    /// Rows at the start that are skipped; 0 skips none.
    /// </summary>
    ushort GetCountRowsNotUsed();
}
