/*
 * Chooses a DataTemplate for drawing-tool info items by view-model type. ResizeRotateViewModelBase
 * is tested before GksViewViewModelBase, so an item matching both gets ResizeRotateTemplate, and
 * any other item goes to the base DataTemplateSelector.
 */
using Phx.Components.UI.GksViews.Common.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    public class DrawingToolInfoTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ResizeRotateTemplate { get; set; }
        public DataTemplate MoveSingleShapePartTemplate { get; set; }
        public DataTemplate SingleShapePartMousePositionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is ResizeRotateViewModelBase
                ? ResizeRotateTemplate
                : item is GksViewViewModelBase
                    ? MoveSingleShapePartTemplate
                    : base.SelectTemplate(item, container);
        }
    }
}
