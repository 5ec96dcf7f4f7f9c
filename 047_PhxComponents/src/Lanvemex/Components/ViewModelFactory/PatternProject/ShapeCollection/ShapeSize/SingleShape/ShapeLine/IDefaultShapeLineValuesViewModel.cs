using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

/// <summary>
/// Default values new shape lines take: fillings per stepping kind, narrowing and widening widths,
/// borders and step widths.
/// </summary>
public interface IDefaultShapeLineValuesViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Union fields hold either a key or an id, so one property can refer to either kind of
    /// element.
    /// </summary>
    UnionKeKeyOrId BindOffKnittingElement { get; set; }
    ushort BindingOffFromStepWidth { get; set; }

    UnionKeKeyOrId FadeOutFillingUnionKeyOrId { get; set; }
    /// <summary>
    /// Fade-out width and Jacquard fade-out width are separate values.
    /// </summary>
    ushort FadeOutWidth { get; set; }
    UnionKeKeyOrId JacquardFillingUnionKeyOrId { get; set; }
    ushort FadeOutJacquardWidth { get; set; }
    UnionKeKeyOrId MultiStepNarrowingFillingUnionKeyOrId { get; set; }
    UnionKeKeyOrId MultiStepWideningFillingUnionKeyOrId { get; set; }

    UnionKeKeyOrId NarrowingFillingUnionKeyOrId { get; set; }

    /// <summary>
    ///     Anbau - Anzahl der bei Richtungswechsel wiederholten Maschen.
    /// </summary>
    int NarrowingIncrease { get; set; }

    /// <summary>
    ///     Anbau - Aussehen der Begrenzung der Bindungsfläche.
    /// </summary>
    ShapeNarrowingLook NarrowingShapeNarrowingLook { get; set; }

    /// <summary>
    ///     Anbau - Breite des Rapport (Anzahl zu wiederholender Maschen).
    /// </summary>
    ushort NarrowingWidth { get; set; }

    RibType RibType { get; set; }

    UnionKeKeyOrId WideningFillingUnionKeyOrId { get; set; }

    /// <summary>
    ///     Abtrag - Anzahl der bei Richtungswechsel wiederholten Maschen.
    /// </summary>
    int WideningIncrease { get; set; }

    /// <summary>
    ///     Abtrag - Überlappung der sich im Bindungsrapport überlappenden Bindungen.
    /// </summary>
    ShapeOverlapWidthWidening WideningShapeOverlapWidthWidening { get; set; }

    /// <summary>
    ///     Abtrag - Breite des Bindungsrapport (Anzahl zu wiederholender Maschen).
    /// </summary>
    ushort WideningWidth { get; set; }

    IDefaultShapeLineValueData DefaultShapeLineValues { get; }

    /// <summary>
    /// Can be null; callers must check before use.
    /// </summary>
    [CanBeNull]
    IGradingPropertiesDataViewModel GradingPropertiesDataViewModel { get; }

    /// <summary>
    ///     Abgrenzungsmasche beim Kettrand vorn, Höhe (x Reihen)
    /// </summary>
    /// <remarks>
    ///     Größter Wert zweier Fälle möglich [read/send] (verwendet, wenn diese größer ist als der im def. Wert angegebene
    ///     Abgrenzungsmaschen-Abstand)
    /// </remarks>
    ushort StitchLengthBorderWidthFront { get; set; }

    /// <summary>
    ///     Abgrenzungsmasche beim Kettrand hinten, Höhe (x Reihen)
    /// </summary>
    /// <remarks>
    ///     Größter Wert zweier Fälle möglich [read/send] (verwendet, wenn diese größer ist als der im def. Wert angegebene
    ///     Abgrenzungsmaschen-Abstand)
    /// </remarks>
    ushort StitchLengthBorderWidthRear { get; set; }

    /// <summary>
    /// Keys for the border stitch at front and rear, paired with the width values above.
    /// </summary>
    Key16 StitchLengthBorderKeyFront { get; set; }
    Key16 StitchLengthBorderKeyRear { get; set; }

    /// <summary>
    ///     Schrittweite - Verminderung bei schmäler werdenden Linien [read/send]
    /// </summary>
    /// <remarks>
    ///     Muss definiert werden für den Fall, dass an einer Stelle die Zunahme nur in einer Richtung gemeint ist.
    ///     Der Wert wird verwendet, falls weder <see cref="NarrowingIncrease" /> noch <see cref="WideningIncrease" /> angegeben
    ///     sind (Null).
    /// </remarks>
    short SteppingWidhtNarrowing { get; set; }

    /// <summary>
    ///     Schrittweite - Vermehrung bei breiter werdenden Linien [read/send]
    /// </summary>
    /// <remarks>
    ///     Muss definiert werden für den Fall, dass an einer Stelle die Zunahme nur in einer Richtung gemeint ist.
    ///     Der Wert wird verwendet, falls weder <see cref="WideningIncrease" /> noch <see cref="NarrowingIncrease" /> angegeben
    ///     sind (Null).
    /// </remarks>
    short SteppingWidhtWidening { get; set; }

    /// <summary>
    ///     Linien-Anbaupreset - Aussehen des Linien-Anbaus (mehrschrittiger Anbau). PMod.<see cref="SteppingWidhtNarrowing" />.
    /// </summary>
    ShapeNarrowingLook MultiStepNarrowingShapeNarrowingLook { get; set; }

    /// <summary>
    ///     Linien-Anbaupreset - Überlappung der Linien beim Anbau (mehrschrittiger Anbau). PMod.
    ///     <see cref="SteppingWidhtNarrowing" />.
    /// </summary>
    ShapeOverlapWidthNarrowing MultiStepNarrowingShapeOverlapWidthNarrowing { get; set; }

    /// <summary>
    /// These identifiers carry no not-null annotation, unlike the fill identifiers elsewhere.
    /// </summary>
    IKnittingActionIdentifierViewModel MultiStepNarrowingKnittingElementIdentifierViewModel { get; }
    IKnittingActionIdentifierViewModel MultiStepWideningKnittingElementIdentifierViewModel { get; }

    UnionKeyOrId FadeOutFillingPatternElementKeyOrId { get; set; }

    /// <summary>
    /// Carries which default line value changed.
    /// </summary>
    event EventHandler<EventArgs<DefaultShapeLineValueProperties>> ItemChanged;
}
