using System.Collections.ObjectModel;
using System.Windows;
using Phx.Components.UI.GksViews.Common.DrawingTools;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

/// <summary>
/// The members of the view that its drawing tools, single shape hosts and shape element list read.
/// </summary>
public abstract partial class GksViewViewModelBase
{
    private DrawingToolsController drawingToolsController;

    /// <summary>
    /// The drawing tools of this view, made on first use.
    /// </summary>
    public DrawingToolsController DrawingToolsController => drawingToolsController ??= new DrawingToolsController(this);

    /// <summary>
    /// The mouse position over the single shape host under the mouse, relative to the origin point
    /// of its shape (Y upward); the host sets it on every mouse move.
    /// </summary>
    public Point MousePositionRelatedToActiveSingleShapeOriginPoint
    {
        get => mousePositionRelatedToActiveSingleShapeOriginPoint;
        set
        {
            if (mousePositionRelatedToActiveSingleShapeOriginPoint == value)
            {
                return;
            }

            mousePositionRelatedToActiveSingleShapeOriginPoint = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// The rows of the shape element list, one per shape element of the shown fabric piece.
    /// </summary>
    public ObservableCollection<ShapeElementDataWrapperViewModel> ShapeElementDataWrapperViewModels { get; } = new();
}
