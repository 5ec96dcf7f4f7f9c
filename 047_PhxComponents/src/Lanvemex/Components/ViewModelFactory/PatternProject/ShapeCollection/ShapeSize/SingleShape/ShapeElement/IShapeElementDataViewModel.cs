using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementFillOptions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.StaticRepositories;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

/// <summary>
/// View model for one shape element (base or additional) of a single shape, with stepping,
/// mirroring, anchor and fill settings.
/// </summary>
public interface IShapeElementDataViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged, IHighlightMouseOverInformation
{
    /// <summary>
    ///     Charakterisiert die Bewegung bei den Begrenzungslinien.
    /// </summary>
    bool IsClockwiseTurningForLeftLines { get; set; }

    /// <summary>
    ///     Charakterisiert die Bewegung bei den Begrenzungslinien.
    /// </summary>
    bool IsClockwiseTurningForRightLines { get; set; }

    bool IsCurveBindOffAllowed { get; set; }

    /// <summary>
    /// Read-only; decides whether the fill options can be edited.
    /// </summary>
    bool IsFillOptionsEnable { get; }

    /// <summary>
    ///     Liefert, ob das ShapeElement steigend ist. gibt es einen TI mit dieser Eigenschaft, macht dieser das ShapeElement
    ///     steigend
    /// </summary>
    bool IsIncreasing { get; }

    bool IsLocked { get; set; }

    /// <summary>
    ///     Gibt an, ob das Rastern bei diesem Formelement erlaubt ist
    /// </summary>
    bool IsRasteringEnabled { get; set; }

    /// <summary>
    /// Even step heights for narrowing and widening are set separately; the minimum heights below
    /// likewise apply per direction.
    /// </summary>
    bool IsStepHeightEvenNarrowing { get; set; }

    bool IsStepHeightEvenWidening { get; set; }

    bool IsVisible { get; set; }

    Key16 Key { get; set; }

    /// <summary>
    ///     Richtung der Bewegung für die Spiegelung von Linie 1 auf Linie 2 und umgekehrt
    /// </summary>
    /// <remarks>
    ///     Bei Stepping-Factor-Änderung benötigt werden. Ansonsten existieren andere Methoden, die die Richtung intern selbst
    ///     herausfinden können.
    /// </remarks>
    ShapeSteppingDirection LineMirrorDirection { get; set; }

    /// <summary>
    /// Minimum step height when narrowing; widening has its own value.
    /// </summary>
    int MinStepHeightNarrowing { get; set; }

    int MinStepHeightWidening { get; set; }

    string Name { get; set; }

    /// <summary>
    /// Geometry and attributes mirror independently, so one may be mirrored while the other is not.
    /// </summary>
    MirrorKind GeometryMirrorType { get; set; }
    MirrorKind AttributesMirrorType { get; set; }

    ITableItemShapeMarkViewModel OriginShapeMarkPointViewModel { get; }

    /// <summary>
    /// Nullable bool, so null is a third state beside visible and hidden, for example for a mixed
    /// selection.
    /// </summary>
    bool? IsLeftSideShapeLinesVisible { get; set; }

    bool? IsRightSideShapeLinesVisible { get; set; }

    int RibWidth { get; set; }

    IShapeElementTypeItemViewModel SelectedShapeElementTypeViewModel { get; }

    IShapeElementData ShapeElementData { get; }
    IShapeElementAnchorViewModel ShapeElementAnchorViewModel { get; }
    IShapeElementFillOptionsViewModel ShapeElementFillOptionsViewModel { get; }

    ShapeElementType ShapeElementType { get; set; }

    IEnumerable<IShapeElementTypeItemViewModel> ShapeElementTypeItemViewModels { get; }

    IShapeElementTypeViewModel ShapeElementTypeViewModel { get; }

    /// <summary>
    /// Keys of the shape lines of this element; ShapeLinesRef and TableItemShapeLineCollection give
    /// the resolved views of the same lines.
    /// </summary>
    Key16[] ShapeLineKeys { get; set; }

    IEnumerable<ITableItemRefShapeLine> ShapeLinesRef { get; }

    ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

    ISingleShapeStartDataViewModel SingleShapeStartDataViewModel { get; }

    /// <summary>
    ///     Beschreibt, inwiefern die Höhenberechnung des Formelements mit der Reihe davor bzw. danach vergleicht
    /// </summary>
    ShapeElementReferencePosition StartHeightSteppingCalculation { get; set; }

    /// <summary>
    ///     Erste Reihe, an der das Formelement beginnt
    /// </summary>
    ushort StartRowHeightFactor { get; set; }

    /// <summary>
    /// Der Rapport-Offset . Werte >= 2 werden für die Stiche benötigt, wenn vor dem Anschlagen hergestrickt wird (Reihenzahl - Rapport-Offset = Startreihe)
    /// </summary>
    ushort StartRowHeightFactorOffset { get; set; }

    ISteppingPresetRefViewModel SteppingPresetViewModel { get; }

    ISteppingTextPositionsRef SteppingTextPositionsRef { get; }

    /// <summary>
    /// Step widths in stitches, set per direction like the step heights.
    /// </summary>
    int StepWidthNarrowing { get; set; }

    int StepWidthWidening { get; set; }

    ReadOnlyObservableCollection<ITableItemShapeLineViewModel> TableItemShapeLineCollection { get; }

    /// <summary>
    /// Drawing order; ZIndexFadeOut is a separate order used for the fade-out.
    /// </summary>
    int ZIndex { get; set; }

    int ZIndexFadeOut { get; set; }

    /// <summary>
    /// Carries which ShapeElementProperties member changed.
    /// </summary>
    event EventHandler<EventArgs<ShapeElementProperties>> ItemChanged;
}
