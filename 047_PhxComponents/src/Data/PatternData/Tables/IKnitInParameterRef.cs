namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

/// <summary>
/// Settings for knitting a colour into a field; every nullable value has a Get method that always
/// returns a value.
/// </summary>
public interface IKnitInParameterRef : IDataContractRef
{
    event EventHandler<EventArgs<KnitInParameterRefProperties>> Changed;

    /// <summary>
    /// target must not be null.
    /// </summary>
    void CopyTo([NotNull] IKnitInParameterRef target);

    /// <summary> Kennzeichen, in welcher Richtung die erste Reihe gestrickt werden soll
    /// </summary>
    FirstKnittingDirection? FirstKnittingDirection { get; set; }

    /// <summary>
    /// Null in the property means not set; this returns the value to use.
    /// </summary>
    FirstKnittingDirection GetFirstKnittingDirection();


    /// <summary> liefert die Masche, die für das Ein/ausstricken verwendet werden soll.(die kann in die masche mit Nullel geändert werden,wenn die Ksl frei ist </summary>
    UnionKeKeyOrId? KnittingElement { get; set; }

    UnionKeKeyOrId GetKnittingElement();

    /// <summary> wie breit ist eine Strickeinheit, aus der das ein/ausstricken besteht.
    ///           Angabe in Anzahl an Kslen.
    ///           Wichtig ist das für die Ketts , die in der Masche und nicht in Nadet verstricken.
    ///           Im Ggs zu Maschen mit Nadel verstricken wird bei diese Maschenart praktisch bei der Bewegung des Schlittens nach rechts um die Breite der Strickeinheit verschoben gestrickt.
    ///           das ein/ausstricken muss daher soviele Kslen nach rechts verschoben werden.
    /// </summary>
    byte? RepetitionWidth { get; set; }

    /// <summary>
    /// Number of columns the knit-in is shifted to the right; 0 means no shift.
    /// </summary>
    byte GetRepetitionWidth();


    /// <summary> liefert den Richtwert für die Verschiebung des Ein/ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    /// </summary>
    byte? MoveRowOffset { get; set; }

    /// <summary>
    /// Offset counted in knitting rows.
    /// </summary>
    byte GetMoveRowOffset();


    /// <summary> liefert den Richtwert für die Verschiebung des Ein/ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    ///           Angabe in Anzahl Musterzeile.
    ///           Im Gegensatz zur Strickreihe sind die Mustertechniken (FK) bereits berücksichtigt.
    /// </summary>
    short? VisualRowOffset { get; set; }

    /// <summary>
    /// Counted in pattern rows, where techniques are already applied, unlike TechnicRowOffset.
    /// </summary>
    short GetVisualRowOffset();

    /// <summary> liefert den Richtwert für die Verschiebung des Ein/ausstrickenbereichs vom Farbfeldanfang in Strickreihen.
    ///           Angabe in Anzahl STRICKREIHEN.Im Gegensatz zur Musterzeile sind die Mustertechniken (FK) NICHT berücksichtigt.
    /// </summary>
    short? TechnicRowOffset { get; set; }

    /// <summary>
    /// Counted in knitting rows, without the techniques; keep both offsets in step when changing
    /// one.
    /// </summary>
    short GetTechnicRowOffset();


    /// <summary> Flag, um festzustellen, ob die Reihen ein- oder ausstrickens rechts oder links vom Strickarbeitsraum liegen
    /// </summary>
    KnittingRowPlacement? RowPlacement { get; set; }

    /// <summary>
    /// Returns the row placement even when RowPlacement is null.
    /// </summary>
    KnittingRowPlacement GetRowPlacement();


    /// <summary> liefert die Masche, die für die Band/knoten im Einzug der Ein/ausstrickens für alle Farbmaschen verwendet werden soll. </summary>
    UnionKeKeyOrId? BindingOrKnotAtColorFieldBeginKnittingElement { get; set; }

    UnionKeKeyOrId GetBindingOrKnotAtColorFieldBeginKnittingElement();


    /// <summary> bestimmt, wie das ein/ausstricken im Einzug gestrickt wird
    /// </summary>
    TypeBindingFieldBeginAndEnd? BindingOrKnotAtColorFieldBeginType { get; set; }

    /// <summary>
    /// Returns the binding type even when the property is null.
    /// </summary>
    TypeBindingFieldBeginAndEnd GetBindingOrKnotAtColorFieldBeginType();


    /// <summary> liefert die Anzahl Kslen nach links, um die die Band/knoten im Einzug gegenüber der normalen von bundstab vorgegebenen Position verschoben gestrickt wird.
    ///           Auf Grund dieser Verschiebung kann z.b. die Kante verstärkt werden, die in der Kante einsetzbare Kslenanzahl verschoben werden, wenn die Kante eine vorgegebene feste Position hat.
    ///           Die Verschiebung wirkt sich auch auf die Division der Bundstabbreite auf die Strickarbeitsraumbereiche aus.
    ///           Die Band/knoten wird in der Breite dann nicht durch den %Wert sondern durch die Verschiebung erreicht.
    /// </summary>
    short? KnotColumnOffset { get; set; }

    /// <summary>
    /// A positive value shifts the binding to the left by that many columns, and this also changes
    /// how the field width is split.
    /// </summary>
    short GetKnotColumnOffset();


    /// <summary> bestimmt, wie die Mindestanzahl zu strickender Kslen in der Breite garantiert werden kann.
    ///           Die Breite kann auf Grund der Berechnung der Toleranzbreite des Teils bzw in der laufenden Ausstrickung auf Grund der Kslenanzahl-verkleinerung oder verkleinerung durch
    ///           Bestimmungen wie rechter/linker Zwickel verkleinern sowie abzüglich des an den Seiten gestrickten Einzugs und des Verbinden der Farbe untereinander sowie bei den Verbindemaschen im Einzug evt
    ///           Kslen verkleinert werden.kann auf Grund des Geräts die Mindestanzahl an Kslen der Farbe somit unterschritten werden,muss ihre Summe breit und die Anzahl noch nicht bestrickter Spalten berücksichtigt.
    ///           Dann ist es ggf noch mglich, die minimale Farbenbreite durch eine Vorbestimmung des Verteilen im vor-Zwickel.
    ///           Ist auch mit dieser Maßnahme die Mindestanzahl Kslen nicht garantierbar, wird je nach Einstellung ein error mitgeteilt, die Farbe wegbleiben
    ///           gelassen oder die Stricknadeln außerhalb des Farbfelds ignoriert.
    /// </summary>
    ushort? CountMinColumns { get; set; }

    /// <summary>
    /// Lower limit on the colour width; the shown text lists an error, dropping the colour or
    /// ignoring needles as outcomes when the limit cannot be met.
    /// </summary>
    ushort GetCountMinColumns();

    /// <summary> Flag,wenn true,dann wurde der Datensatz von einer file geladen,die eine geringere Version Hat als die aktuelle (z.B FileSchema 15)</summary>
    bool IsLoadedOlderVersionThanFileSchema15 { get; }
}
