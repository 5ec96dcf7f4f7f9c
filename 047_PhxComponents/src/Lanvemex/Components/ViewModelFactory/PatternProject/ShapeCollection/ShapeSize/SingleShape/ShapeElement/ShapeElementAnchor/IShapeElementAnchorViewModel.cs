/*
 * Anchor view model for one shape element. It places the element through horizontal and vertical
 * grading points, kept both for the element itself and for its base element, plus stitch offsets
 * per axis. It exposes the anchor position in cm and in stitches. ShapeElementDataViewModel links
 * back to the owning element, and ItemChanged reports changes typed by
 * ShapeElementAnchorRefProperties.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;

public interface IShapeElementAnchorViewModel : IRepositoryItem, IRepositoryBindingBase, INotifyPropertyChanged
{
    /// <summary>
    /// Each grading point is a settable Key16 paired with a get-only table item view model.
    /// </summary>
    Key16 HorizontalGradingPointKey { get; set; }
    ITableItemGradingPointViewModel HorizontalGradingPointViewModel { get; }

    /// <summary>
    /// This second set of horizontal and vertical keys refers to the base element, separate from
    /// the element's own grading point keys.
    /// </summary>
    Key16 HorizontalGradingPointKeyOfBaseElement { get; set; }
    ITableItemGradingPointViewModel HorizontalGradingPointViewModelOfBaseElement { get; }

    int HorizontalOffsetInStitches { get; set; }

    /// <summary>
    ///     Die Position des Anknüpfungspunktes in Bezug auf PatternOrigin in cm (nach Größe gerastert).
    /// </summary>
    Position<double> PositionElement { get; set; }

    /// <summary>
    ///     Die Position des Anknüpfungspunktes in Bezug auf PatternOrigin in Masche und Reihe (nach Größe gerastert).
    /// </summary>
    Position<int> PositionElementAbsoluteStitches { get; set; }

    /// <summary>
    /// The stitch position is exposed twice, as the Position&lt;int&gt; above and as these separate
    /// X/Y ints, all settable. Callers may use either form.
    /// </summary>
    int PositionElementAbsoluteStitchesX { get; set; }
    int PositionElementAbsoluteStitchesY { get; set; }

    /// <summary>
    /// Separate accessors for the cm position beside PositionElement, mirroring the stitch X/Y
    /// pair.
    /// </summary>
    double PositionElementX { get; set; }
    double PositionElementY { get; set; }

    IShapeElementAnchorRef ShapeElementAnchor { get; }

    Key16 VerticalGradingPointKey { get; set; }

    ITableItemGradingPointViewModel VerticalGradingPointViewModel { get; }

    Key16 VerticalGradingPointKeyOfBaseElement { get; set; }
    ITableItemGradingPointViewModel VerticalGradingPointViewModelOfBaseElement { get; }

    int VerticalOffsetInStitches { get; set; }

    IShapeElementDataViewModel ShapeElementDataViewModel { get; }

    event EventHandler<EventArgs<ShapeElementAnchorRefProperties>> ItemChanged;
}
