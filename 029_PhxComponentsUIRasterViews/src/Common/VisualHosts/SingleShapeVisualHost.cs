namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;

/// <summary>
/// Host for the visuals of one single shape in the design view (<see cref="SingleShapePartVisualBase"/>s
/// and the echoes of the move actions). The part visuals place themselves relative to
/// <see cref="PendingFormAnchorPoint"/>; the selected part models of the view model are
/// synchronised to the selection state of the part visuals, as the raster shape host does.
/// </summary>
public class SingleShapeVisualHost : VisualHostBase
{
    public static readonly DependencyProperty PendingFormAnchorPointProperty =
        DependencyProperty.Register(nameof(PendingFormAnchorPoint), typeof(Point), typeof(SingleShapeVisualHost),
                                    new FrameworkPropertyMetadata(default(Point), PendingFormAnchorPointPropertyChangedCallback));

    public static readonly DependencyProperty SelectedMainLineModelsProperty = RegisterSelectedModels(nameof(SelectedMainLineModels));

    public static readonly DependencyProperty SelectedShapeLinePointModelsProperty = RegisterSelectedModels(nameof(SelectedShapeLinePointModels));

    public static readonly DependencyProperty SelectedOriginOrFreeShapeMarkModelsProperty = RegisterSelectedModels(nameof(SelectedOriginOrFreeShapeMarkModels));

    public static readonly DependencyProperty SelectedControlDimensionModelsProperty = RegisterSelectedModels(nameof(SelectedControlDimensionModels));

    public static readonly DependencyProperty SelectedKnittingRangeModelsProperty = RegisterSelectedModels(nameof(SelectedKnittingRangeModels));

    public static readonly DependencyProperty SelectedAdditionalShapeElementModelsProperty = RegisterSelectedModels(nameof(SelectedAdditionalShapeElementModels));

    /// <summary>
    /// Anchor point of the shape in stitches (row/column index); the part visuals multiply it by
    /// the cell size of the needle data area to get their origin on the panel.
    /// </summary>
    public Point PendingFormAnchorPoint
    {
        get => (Point)GetValue(PendingFormAnchorPointProperty);
        set => SetValue(PendingFormAnchorPointProperty, value);
    }

    /// <summary>
    /// The geometry of the body contour, as the body contour visual last drew it.
    /// </summary>
    public Geometry BodyContourGeometry { get; set; }

    public IReadOnlyCollection<SingleShapePartModel> SelectedMainLineModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedMainLineModelsProperty);
        set => SetValue(SelectedMainLineModelsProperty, value);
    }

    public IReadOnlyCollection<SingleShapePartModel> SelectedShapeLinePointModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedShapeLinePointModelsProperty);
        set => SetValue(SelectedShapeLinePointModelsProperty, value);
    }

    public IReadOnlyCollection<SingleShapePartModel> SelectedOriginOrFreeShapeMarkModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedOriginOrFreeShapeMarkModelsProperty);
        set => SetValue(SelectedOriginOrFreeShapeMarkModelsProperty, value);
    }

    public IReadOnlyCollection<SingleShapePartModel> SelectedControlDimensionModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedControlDimensionModelsProperty);
        set => SetValue(SelectedControlDimensionModelsProperty, value);
    }

    public IReadOnlyCollection<SingleShapePartModel> SelectedKnittingRangeModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedKnittingRangeModelsProperty);
        set => SetValue(SelectedKnittingRangeModelsProperty, value);
    }

    public IReadOnlyCollection<SingleShapePartModel> SelectedAdditionalShapeElementModels
    {
        get => (IReadOnlyCollection<SingleShapePartModel>)GetValue(SelectedAdditionalShapeElementModelsProperty);
        set => SetValue(SelectedAdditionalShapeElementModelsProperty, value);
    }

    /// <summary>
    /// The selected lists start empty (not null): the selection helpers concatenate them unchecked.
    /// </summary>
    private static DependencyProperty RegisterSelectedModels(string name)
        => DependencyProperty.Register(name, typeof(IReadOnlyCollection<SingleShapePartModel>), typeof(SingleShapeVisualHost),
                                       new FrameworkPropertyMetadata(Array.Empty<SingleShapePartModel>(), SelectedModelsChangedCallback));

    private static void PendingFormAnchorPointPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The part visuals read the anchor when they are drawn, so they are drawn again.
        if (d is SingleShapeVisualHost singleShapeVisualHost)
        {
            singleShapeVisualHost.CreateAllVisuals();
        }
    }

    /// <summary>
    /// Visuals whose part left the selection are deselected, visuals whose part is in the new
    /// selection are selected; a null list counts as no selection.
    /// </summary>
    private static void SelectedModelsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not SingleShapeVisualHost singleShapeVisualHost)
        {
            return;
        }

        var previousSelected = (e.OldValue as IEnumerable<SingleShapePartModel> ?? Enumerable.Empty<SingleShapePartModel>()).ToList();
        var currentSelected = (e.NewValue as IEnumerable<SingleShapePartModel> ?? Enumerable.Empty<SingleShapePartModel>()).ToList();
        var partVisuals = singleShapeVisualHost.RenderedVisualCollection.OfType<SingleShapePartVisualBase>()
                                               .Concat(singleShapeVisualHost.VisualCollection.OfType<SingleShapePartVisualBase>())
                                               .Distinct()
                                               .ToList();
        foreach (var partVisual in partVisuals)
        {
            if (currentSelected.Contains(partVisual.SingleShapePartModel))
            {
                SetSelected(partVisual, true);
            }
            else if (previousSelected.Contains(partVisual.SingleShapePartModel))
            {
                SetSelected(partVisual, false);
            }
        }
    }

    private static void SetSelected(SingleShapePartVisualBase partVisual, bool isSelected)
    {
        partVisual.IsSelected = isSelected;
        partVisual.DrawingVisualState.IsSelected = isSelected;
    }
}
}
