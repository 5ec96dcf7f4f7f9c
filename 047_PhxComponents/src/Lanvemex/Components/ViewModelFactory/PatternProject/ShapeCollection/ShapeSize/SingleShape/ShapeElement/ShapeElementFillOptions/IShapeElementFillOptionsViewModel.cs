/*
 * Fill and border options for one shape element. It holds border and fill colours by key, knitting
 * elements, border sizes per side, fill spacing, kind, edging and reference position, and a
 * Jacquard flag. AssignPatternElement sets the pattern element from its data object, and
 * ItemChanged reports changes typed by ShapeElementFillOptionsRefProperties.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementFillOptions;

public interface IShapeElementFillOptionsViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged
{
    BorderBehaviour BorderBehaviour { get; set; }

    Key16 BorderColorKey { get; set; }
    ITableItemColorViewModel BorderColorViewModel { get; }

    /// <summary>
    /// Border and fill knitting elements use UnionKeKeyOrId, while FillPatternElement below uses
    /// UnionKeyOrId. The two types are not interchangeable.
    /// </summary>
    UnionKeKeyOrId BorderElement { get; set; }
    short BorderHeightBottom { get; set; }
    short BorderHeightTop { get; set; }

    /// <summary>
    /// The NotNull annotation on both knitting action identifier view models promises callers a
    /// non-null value.
    /// </summary>
    [NotNull]
    IKnittingActionIdentifierViewModel BorderKnittingActionIdentifierViewModel { get; }

    /// <summary>
    /// Border widths and heights are signed shorts, so the type itself admits negative values.
    /// </summary>
    short BorderWidthLeft { get; set; }
    short BorderWidthRight { get; set; }

    Key16 FillColorKey { get; set; }
    ITableItemColorViewModel FillColorViewModel { get; }

    /// <summary>
    /// Fill spacing is given separately for X and Y as shorts.
    /// </summary>
    short FillDistanceStitchesX { get; set; }
    short FillDistanceStitchesY { get; set; }

    EdgingType FillEdgingType { get; set; }
    UnionKeKeyOrId FillKnittingElement { get; set; }
    FillKind FillKind { get; set; }

    [NotNull]
    IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel { get; }

    UnionKeyOrId FillPatternElement { get; set; }

    ShapeElementReferencePosition FillReferenceStartPosition { get; set; }

    /// <summary>
    ///     Identifiziert, ob die Füllung die rechte und linke Kante (FillWidthLeft, FillWidthRight)
    ///     mit einer Jacquardfüllung belegt.
    /// </summary>
    bool IsJacquard { get; set; }

    IShapeElementFillOptionsRef ShapeElementFillOptions { get; }
    IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    /// <summary>
    /// Accepts a full IPatternElementData, whereas the FillPatternElement setter takes a
    /// UnionKeyOrId.
    /// </summary>
    void AssignPatternElement(IPatternElementData patternElementData);

    event EventHandler<EventArgs<ShapeElementFillOptionsRefProperties>> ItemChanged;
}
