/*
 * Chooses one of seven data templates based on the runtime type of the bound view model. The
 * templates are plain settable properties. Any that are left unassigned are null, and an item of
 * that type then gets no template.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;

public class DrawingToolInfoTemplateSelector : DataTemplateSelector
{
    #region Public Properties

    public DataTemplate MoveSingleShapePartTemplate { get; set; }

    public DataTemplate ResizeRotateSelectionTemplate { get; set; }

    public DataTemplate ResizeRotateTemplate { get; set; }

    public DataTemplate ScaleSelectionTemplate { get; set; }

    public DataTemplate ScaleTemplate { get; set; }

    public DataTemplate MoveRasterShapePartTemplate { get; set; }

    public DataTemplate SuspendInsertTemplate { get; set; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The checks run in order and the first match wins, so an item that implements both the rotate
    /// and the scale interface gets ResizeRotateTemplate. The interface checks come before the two
    /// concrete shape types. Items that match none fall through to the base selector, which returns
    /// null by default.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is IDrawingNdAreaRotateViewModel)
        {
            return this.ResizeRotateTemplate;
        }

        if (item is IDrawingNdAreaRotateSelectionViewModel)
        {
            return this.ResizeRotateSelectionTemplate;
        }

        if (item is IDrawingNdAreaScaleViewModel)
        {
            return this.ScaleTemplate;
        }

        if (item is IDrawingNdAreaScaleSelectionViewModel)
        {
            return this.ScaleSelectionTemplate;
        }

        if (item is IDrawingNdAreaSuspendInsertViewModel)
        {
            return this.SuspendInsertTemplate;
        }

        if (item is SingleShapeViewModel)
        {
            return this.MoveSingleShapePartTemplate;
        }

        if (item is RasterShapeViewModel)
        {
            return this.MoveRasterShapePartTemplate;
        }

        return base.SelectTemplate(item, container);
    }

    #endregion
}
