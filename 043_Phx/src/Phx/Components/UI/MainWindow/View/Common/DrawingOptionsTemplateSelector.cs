/*
 * Picks the options panel template for the active drawing tool from the interfaces its view model
 * implements. SelectTemplate only considers items that implement IDrawingNdAreaBaseViewModel. It
 * tests the tool interfaces in a fixed order and returns the template property for the first one
 * matched. Everything else goes to the base DataTemplateSelector, which returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.MainWindow.View.Common
{
    public class DrawingOptionsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each property is the template for one tool's options and stays null until assigned; a
        /// matched tool whose property is unset yields null without falling through to the base
        /// selector.
        /// </summary>
        public DataTemplate CircleOptionsTemplate { get; set; }
        public DataTemplate DeleteNeedlesOptionsTemplate { get; set; }
        public DataTemplate DeleteRowsOptionsTemplate { get; set; }
        public DataTemplate FillingLineOptionsTemplate { get; set; }
        public DataTemplate FillingOptionsTemplate { get; set; }
        public DataTemplate FillingSelectionOptionsTemplate { get; set; }
        public DataTemplate InsertModuleInMaTemplate { get; set; }
        public DataTemplate InsertNeedlesOptionsTemplate { get; set; }
        public DataTemplate InsertRowsOptionsTemplate { get; set; }
        public DataTemplate LineOptionsTemplate { get; set; }
        public DataTemplate MoveOptionsTemplate { get; set; }
        public DataTemplate MoveShapeOptionsTemplate { get; set; }
        public DataTemplate MultiCopyOptionsTemplate { get; set; }
        public DataTemplate PencilOptionsTemplate { get; set; }
        public DataTemplate PolygonOptionsTemplate { get; set; }
        public DataTemplate RectangleOptionsTemplate { get; set; }
        public DataTemplate RotateOptionsTemplate { get; set; }
        public DataTemplate RotateSelectionOptionsTemplate { get; set; }
        public DataTemplate ScaleOptionsTemplate { get; set; }
        public DataTemplate ScaleSelectionOptionsTemplate { get; set; }
        public DataTemplate SplineOptionsTemplate { get; set; }
        public DataTemplate SprayCanOptionsTemplate { get; set; }
        public DataTemplate SuspendInsertOptionsTemplate { get; set; }
        public DataTemplate TextOptionsTemplate { get; set; }

        /// <summary>
        /// container is only passed on to the base implementation; the result depends on the item's
        /// type alone.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This check keeps items that are not drawing tool view models, including null, away
            // from the switch, so they go straight to the base call.
            if (item is IDrawingNdAreaBaseViewModel)
            {
                // One class may implement several of these interfaces, and the first matching case
                // wins, so the order of the cases decides between overlapping tools.
                switch (item)
                {
                    case IDrawingNdAreaCircleViewModel:
                        return CircleOptionsTemplate;

                    case IDrawingNdAreaDeleteNeedlesViewModel:
                        return DeleteNeedlesOptionsTemplate;

                    case IDrawingNdAreaDeleteRowsViewModel:
                        return DeleteRowsOptionsTemplate;

                    case IDrawingNdAreaFillingLineViewModel:
                        return FillingLineOptionsTemplate;

                    // Checked before IDrawingNdAreaFillingViewModel, so an object implementing
                    // both gets FillingSelectionOptionsTemplate, not FillingOptionsTemplate.
                    case IDrawingNdAreaFillingSelectionViewModel:
                        return FillingSelectionOptionsTemplate;

                    case IDrawingNdAreaFillingViewModel:
                        return FillingOptionsTemplate;

                    case IDrawingNdAreaInsertNeedlesViewModel:
                        return InsertNeedlesOptionsTemplate;

                    case IDrawingNdAreaInsertRowsViewModel:
                        return InsertRowsOptionsTemplate;

                    case IDrawingNdAreaLineViewModel:
                        return LineOptionsTemplate;

                    // Likewise checked before IDrawingNdAreaMoveViewModel, so a view model
                    // implementing both gets MoveShapeOptionsTemplate.
                    case IDrawingNdAreaMoveShapeViewModel:
                        return MoveShapeOptionsTemplate;

                    case IDrawingNdAreaMoveViewModel:
                        return MoveOptionsTemplate;

                    case IDrawingNdAreaMultiCopyViewModel:
                        return MultiCopyOptionsTemplate;

                    case IDrawingNdAreaPencilViewModel:
                        return PencilOptionsTemplate;

                    case IDrawingNdAreaPolygonViewModel:
                        return PolygonOptionsTemplate;

                    case IDrawingNdAreaRectangleViewModel:
                        return RectangleOptionsTemplate;

                    // Here the order is reversed: the plain rotate case comes before its selection
                    // variant, so an object implementing both IDrawingNdAreaRotateViewModel and
                    // IDrawingNdAreaRotateSelectionViewModel gets RotateOptionsTemplate. The scale
                    // pair below follows the same order.
                    case IDrawingNdAreaRotateViewModel:
                        return RotateOptionsTemplate;

                    case IDrawingNdAreaRotateSelectionViewModel:
                        return RotateSelectionOptionsTemplate;

                    case IDrawingNdAreaScaleViewModel:
                        return ScaleOptionsTemplate;

                    case IDrawingNdAreaScaleSelectionViewModel:
                        return ScaleSelectionOptionsTemplate;

                    case IDrawingNdAreaSplineViewModel:
                        return SplineOptionsTemplate;

                    case IDrawingNdAreaTextViewModel:
                        return TextOptionsTemplate;

                    case IDrawingNdAreaSprayCanViewModel:
                        return SprayCanOptionsTemplate;

                    case IDrawingNdAreaSuspendInsertViewModel:
                        return SuspendInsertOptionsTemplate;

                    case IDrawingNdAreaInsertModuleInMaViewModel:
                        return InsertModuleInMaTemplate;
                }
            }

            // Reached when the item is not a drawing tool view model or matches none of the cases.
            return base.SelectTemplate(item, container);
        }
    }
}
