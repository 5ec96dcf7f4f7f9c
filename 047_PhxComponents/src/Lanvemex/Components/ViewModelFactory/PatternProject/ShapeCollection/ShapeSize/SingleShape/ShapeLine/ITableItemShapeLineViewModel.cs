using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeCurveType;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

/// <summary>
/// View model for one shape line table entry: main line or sub line, its stepping, sizes in cm and
/// stitches, marks, mirroring and rasterize result.
/// </summary>
public interface ITableItemShapeLineViewModel : ITableItemRefPositionInfoBaseViewModel<ITableItemRefShapeLine>
{
    int SortIndex { get; }

    IBindOffRefViewModel BindOffViewModel { get; }

    ICurveParameterRefViewModel CurveParameterForMainLineViewModel { get; }

    IFadeOutRefViewModel FadeOutViewModel { get; }

    IGoreDataRefViewModel GoreDataForMainLineViewModel { get; }

    IMultiStepNarrowingRefViewModel MultiStepNarrowingViewModel { get; }

    IMultiStepWideningRefViewModel MultiStepWideningViewModel { get; }

    INarrowingRefViewModel NarrowingViewModel { get; }

    ISteppingPresetRefViewModel SteppingPresetViewModel { get; }

    ReadOnlyObservableCollection<ITableItemShapeMarkViewModel> TableItemShapeMarkCollection { get; }

    /// <summary>
    /// Can be null when the line has no stitch density of its own.
    /// </summary>
    [CanBeNull]
    ITableItemStitchDensityViewModel StitchDensityViewModel { get; }

    /// <summary>
    /// Can be null when the line has no mirrored counterpart; ShapeLineMirroredKey holds its key.
    /// </summary>
    [CanBeNull]
    ITableItemShapeLineViewModel ShapeLineMirroredViewModel { get; }

    IWideningRefViewModel WideningViewModel { get; }

    event EventHandler<EventArgs<TableItemShapeLineViewModelProperties>> ItemChanged;

    /// <summary>
    /// Adds a shape mark tied to this line, as opposed to the free marks of the single shape.
    /// </summary>
    ITableItemShapeMarkViewModel AddLineDependentTableItemShapeMark(ITableItemRefShapeMark newTableItemShapeMark);

    /// <summary>
    /// Creates the entry only; AddLineDependentTableItemShapeMark puts it into
    /// TableItemShapeMarkCollection.
    /// </summary>
    ITableItemRefShapeMark CreateTableItemShapeMark();

    void RemoveTableItemShapeMark(ITableItemShapeMarkViewModel item);

    IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    bool IsMultiStep { get; }

    /// <summary>
    /// Colour is the WPF form and ItemColor the stored form of the line colour.
    /// </summary>
    Color Color { get; set; }
    DataColor ItemColor { get; set; }

    /// <summary>
    /// MainIndex and SubIndex order the line; a sub line shares its main line's main index.
    /// </summary>
    ushort MainIndex { get; }

    ushort SubIndex { get; }

    /// <summary>
    /// A line is either a main line or a sub line; properties named ForMainLine or ForSubLine apply
    /// only to that kind.
    /// </summary>
    bool IsSubLine { get; }
    bool IsMainLine { get; }

    /// <summary>
    /// Can be null, so a caller must handle a line with no main line.
    /// </summary>
    [CanBeNull]
    ITableItemShapeLineViewModel GetMainLine();

    /// <summary>
    /// Hand knitting sizes are doubles, the stitch sizes below ints.
    /// </summary>
    double LineHandKnittingXInStitches { get; set; }
    double LineHandKnittingYInCourses { get; set; }

    /// <summary>
    ///     Die Größenangabe in f x cm für das PVI Format
    /// </summary>
    double LineSizeXInCm { get; set; }

    /// <summary>
    ///     Die Größenangabe in y cm für das PVI Format
    /// </summary>
    double LineSizeYInCm { get; set; }

    /// <summary>
    /// Stepping in stitches per axis; the remaining-width values below hold what is left of it.
    /// </summary>
    int LineSteppingXInStitches { get; set; }
    int LineSteppingYInStitches { get; set; }

    int LineSizeXInStitches { get; set; }

    int LineSizeYInStitches { get; set; }

    ShapeCurveType ShapeCurveTypeForMainLine { get; set; }
    IShapeCurveTypeItemViewModel ShapeCurveTypeForMainLineViewModel { get; }

    /// <summary>
    ///     Schrittweite von der Linie zur MutterOder Tochterlinie
    /// </summary>
    ushort SteppingFactor { get; set; }

    bool IsDynamicLineFunction { get; set; }
    bool IsSteppingFactorFixedForSubLine { get; set; }

    /// <summary>
    /// Schrittweite in Handstrickreihen von der Linie zur Mutter- oder Tochterlinie
    /// </summary>
    ushort SteppingFactorHandKnitting { get; set; }

    bool IsGoreKnitting { get; set; }

    /// <summary>
    /// Diese Verzögerungsreihe hat zusätzlich Einfluss auf die Vorbereitung einer Waschkompensationsreihe, die im Intarsia-Modus notwendig ist.
    /// </summary>
    bool IsEndRowCompensationRow { get; set; }

    /// <summary>
    /// Unterdrückt die Handstrickreihe im Muster (allerdings nicht auf dem PC), bei der die Henkel hochgehängt werden, damit die Stickerei von der geneigten Linie aus fortgesetzt werden kann
    /// </summary>
    bool IsHandKnittingSuppressFirstYForSubLine { get; set; }

    /// <summary>
    /// Anweisung, dass der Strickpfad der Nachfolgereihe im Muster und auf der Maschine durch Löschen der dieser Reihe vorausgehenden Platinenverschiebungsreihe hergestellt werden soll (Neigungsreihenanfang, bei dem wegen fehlender Platinenbreite eine Platinenverschiebung der Maschine erschient.)
    /// </summary>
    bool IsHandKnittingSubstitutionRowForSubLine { get; set; }

    /// <summary>
    /// Wenn Haupt- und Teilstrickladen-Positionierung auf unterschiedliche Nadeln zielen, soll nach der Ladenverstellung mit dieser Masche wieder aufgesetzt werden
    /// </summary>
    bool IsHorizontalAlwaysToOriginForMainLine { get; set; }

    /// <summary>
    /// Die Linie wird eingefügt, nachdem mit dem UP-Bindungsrapport verdichtet wurde, wegen Musterung
    /// </summary>
    bool IsInsertedByBindOffForSubLine { get; set; }

    /// <summary>
    /// Liegt diese Merkmalslinie am Schlauchbeginn
    /// </summary>
    bool IsStartForMainLine { get; set; }

    /// <summary>
    /// Mit dem Ausprägen von Merkmalslinie zu Merkmalslinie auch die Maschendichten ändern
    /// </summary>
    bool IsStitchDensityTransitionForSubLine { get; set; }

    /// <summary>
    /// Nach einem Teilstrickladen-Bereich soll die Liegemaschine senkrecht ins Muster zurückfinden, d.h. ihren alten Lochabstand wiederfinden
    /// </summary>
    bool IsVerticalAlwaysToOriginForMainLine { get; set; }

    /// <summary>
    ///     Wo liegt die Merkmalslinie im Anbau
    /// </summary>
    LineLocation LineLocationForMainLine { get; set; }

    /// <summary>
    /// Festlegen wie Unter- und Oberlinien untereinander aufgrund der Maschendichte berechnet werden (Spreizung der Maschendichte).
    /// </summary>
    ShapeLineFunctionType ShapeLineFunctionType { get; set; }

    /// <summary>
    ///     Stepping-Restbreite (noch ausstehend an Maschinen voller Anbaubreite bzw. falsch verwendete Anbaubreite)
    /// </summary>
    int LineSteppingRemainingXInStitches { get; set; }

    /// <summary>
    ///     Stepping-Restbreite (noch ausstehend an Maschinen voller Anbaubreite bzw. falsch verwendete Anbaubreite)
    /// </summary>
    int LineSteppingRemainingYInStitches { get; set; }

    /// <summary>
    /// Key of the mirrored line; ShapeLineMirroredViewModel is resolved from it.
    /// </summary>
    Key16 ShapeLineMirroredKey { get; set; }

    /// <summary>
    /// Annotated never null; use an empty array when there are no marks.
    /// </summary>
    [NotNull]
    Key16[] ShapeMarkKeys { get; set; }

    Key16 StitchDensityKey { get; set; }

    /// <summary>
    /// <para/>Das Verhältnis, in dem zwei Verschraubungslinien pro Reihe zueinander stehen.
    /// <para/>z.B. für eins mit Sinker Verschraubung hat entweder die Henkelmasche oder die Sinkermasche den GroupFactor = 1 und die jeweils andere den GroupFactor = 0.
    /// </summary>
    ushort GroupFactor { get; set; }

    /// <summary>
    /// <para/>Eindeutige Gruppenidentfikation, z.B. für eins in zwei Hälften geteilte Sinkerless-Waren . Jede der beiden Hälften bekommt einen anderen Gruppenidentifikator.
    /// </summary>
    ushort GroupFactorId { get; set; }
    /// <summary>
    ///     Kommentierung
    /// </summary>
    string Description { [NotNull] get; set; }

    /// <summary>
    ///     Flag welches die erste "START" Linie in einer Shape kennzeichnet, d.h. hier beginnt auch das Geometrie-Muster.
    /// </summary>
    bool IsStartGeometry { get; set; }

    /// <summary>
    ///     Datenfelder zur Überwachung der Erreichung des Zielpunktes bzw. der Abstände vom letzten Formelement
    /// </summary>
    Position<int> DeviationPositionInStitches { get; set; }

    /// <summary>
    /// Monitoring fields are set together with TargetPositionInStitches and
    /// DeviationPositionInStitches.
    /// </summary>
    double EffectiveCurveLengthInCm { get; set; }
    bool IsMonitoringDistanceExceed { get; set; }
    ShapeLineErrorState ErrorState { get; set; }
    Position<int> TargetPositionInStitches { get; set; }

    /// <summary>
    ///     Liefert das Rasterergebnis-Ziel-Objekt für diese Linie
    /// </summary>
    IRasterizeInformationViewModel RasterizeInformationViewModel { get; }

    /// <summary>
    /// Sub lines belonging to this line.
    /// </summary>
    ReadOnlyObservableCollection<ITableItemShapeLineViewModel> SubTableItemShapeLineCollection { get; }

    /// <summary>
    ///     Current target position in Fts X
    /// </summary>
    int TargetPositionInStitchesX { get; set; }

    /// <summary>
    ///     Current target position in Fts Y
    /// </summary>
    int TargetPositionInStitchesY { get; set; }

    /// <summary>
    /// Prarameter for curve type or curve constants TI
    /// </summary>
    [NotNull]
    ICurveParameterRef CurveParameterForMainLine { get; }

    /// <summary>
    /// Border stitch settings of this line.
    /// </summary>
    IStitchLengthBorderViewModel StitchLengthBorderViewModel { get; }

    bool IsCompletionLine { get; set; }
}
