/*
 * Links a table item shape mark to an image that can be shown or hidden, initialized and drawn.
 */
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.UI.GksViews.Common.Interfaces;

internal interface IImageOrBrushAddOn
{
    ITableItemShapeMarkViewModel TableItemShapeMarkViewModel { get; }
    bool IsImageVisible { get; set; }
    void InitializeImage();
    void InitiateDrawing();
}
