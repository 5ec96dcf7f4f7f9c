/*
 * Chooses the DataTemplate for grading view items: GksFabricPieceViewModel gets
 * FabricPieceDataTemplate and ReferenceImageViewModel gets ReferenceImageDataTemplate. Any other
 * item, null included, gets null rather than the base class's choice.
 */
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    public class GradingViewItemsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FabricPieceDataTemplate { get; set; }
        public DataTemplate ReferenceImageDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is GksFabricPieceViewModel
                ? FabricPieceDataTemplate
                : item is ReferenceImageViewModel
                    ? ReferenceImageDataTemplate
                    : null;
        }
    }
}
