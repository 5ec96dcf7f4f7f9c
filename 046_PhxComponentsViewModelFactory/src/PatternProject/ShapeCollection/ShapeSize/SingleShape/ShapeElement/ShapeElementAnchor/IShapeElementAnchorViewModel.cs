/*
 * Defines the view model contract for one shape element anchor. The anchor's position is exposed
 * both as a double position and as an absolute stitch position, each with separate X and Y parts.
 * It also exposes horizontal and vertical offsets in stitches. Grading points are referenced by
 * Key16 keys for the element and for its base element, and each key has a matching read-only
 * property that gives the resolved grading point view model.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor
{
    public interface IShapeElementAnchorViewModel : IRepositoryItem, IRepositoryBindingBase
    {
        /// <summary>
        /// Gets the shape element data view model.
        /// </summary>
        IShapeElementDataViewModel ShapeElementDataViewModel { get; }

        /// <summary>
        /// The key that selects the grading point; HorizontalGradingPointViewModel is the item
        /// resolved from it.
        /// </summary>
        Key16 HorizontalGradingPointKey { get; set; }

        ITableItemGradingPointViewModel HorizontalGradingPointViewModel { get; }

        Key16 HorizontalGradingPointKeyOfBaseElement { get; set; }

        ITableItemGradingPointViewModel HorizontalGradingPointViewModelOfBaseElement { get; }

        int HorizontalOffsetInStitches { get; set; }

        /// <summary>
        /// The X and Y parts of this position are also exposed as PositionElementX and
        /// PositionElementY; a write to either part replaces the whole position.
        /// </summary>
        Position<double> PositionElement { get; set; }

        Position<int> PositionElementAbsoluteStitches { get; set; }

        int PositionElementAbsoluteStitchesX { get; set; }

        int PositionElementAbsoluteStitchesY { get; set; }

        double PositionElementX { get; set; }

        double PositionElementY { get; set; }

        IShapeElementAnchorRef ShapeElementAnchor { get; }

        Key16 VerticalGradingPointKey { get; set; }

        ITableItemGradingPointViewModel VerticalGradingPointViewModel { get; }

        Key16 VerticalGradingPointKeyOfBaseElement { get; set; }

        ITableItemGradingPointViewModel VerticalGradingPointViewModelOfBaseElement { get; }

        int VerticalOffsetInStitches { get; set; }

        /// <summary>
        /// Changes the language.
        /// </summary>
        void ChangeLanguage();

        event EventHandler<EventArgs<ShapeElementAnchorRefProperties>> ItemChanged;

        void Cleanup();
    }
}
