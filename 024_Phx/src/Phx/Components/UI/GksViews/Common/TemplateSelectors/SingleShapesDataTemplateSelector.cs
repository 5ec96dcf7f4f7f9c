/*
 * Returns ActiveSingleShape or InActiveSingleShape for a GksSingleShapeViewModel, depending on
 * IsSingleShapeForActiveSize. Items of any other type, and null, get no template. The flag is read
 * only at the moment a template is selected.
 */
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    public class SingleShapesDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ActiveSingleShape { get; set; }
        public DataTemplate InActiveSingleShape { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is not GksSingleShapeViewModel singleShape ? null :
                    singleShape.IsSingleShapeForActiveSize ? ActiveSingleShape
                    : InActiveSingleShape;
        }
    }
}
