/*
 * Picks an item container Style for the grading view by view-model type. A GksFabricPieceViewModel
 * gets FabricPieceViewModelContainerStyle and a ReferenceImageViewModel gets
 * ReferenceImageViewModelContainerStyle. Any other item, null included, gets null.
 */
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.ReferenceImage;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.TemplateSelectors
{
    public class GradingViewItemsContainerStyleSelector : StyleSelector
    {
        public Style FabricPieceViewModelContainerStyle { get; set; }
        public Style ReferenceImageViewModelContainerStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            return item is GksFabricPieceViewModel
                ? FabricPieceViewModelContainerStyle
                : item is ReferenceImageViewModel
                    ? ReferenceImageViewModelContainerStyle
                    : null;
        }
    }
}
