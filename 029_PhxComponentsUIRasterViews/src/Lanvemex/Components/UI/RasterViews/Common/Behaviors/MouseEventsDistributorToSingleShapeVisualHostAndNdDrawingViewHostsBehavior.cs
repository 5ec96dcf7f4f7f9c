/*
 * Picks which visual host receives the forwarded mouse events, with a fixed priority. First comes
 * a SingleShapeVisualHost whose view model is in single-shape edit mode. Next comes the raster
 * shape host, if its DesignViewViewModel is in raster shape edit mode. Otherwise the drawing host
 * is used. The choice is made again when the single-shape items control changes and whenever
 * either edit-mode flag is set. A change to either base host property still resets the target to
 * the drawing host until one of these triggers runs again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior : MouseEventsDistributorToVisualHostBehavior
    {
        /// <summary>
        /// Replacing the items control reruns the selection, because the set of
        /// SingleShapeVisualHost descendants may have changed.
        /// </summary>
        public static readonly DependencyProperty AttachedSingleShapeItemsControlProperty =
                    DependencyProperty.Register("AttachedSingleShapeItemsControl",
                        typeof(ItemsControl),
                        typeof(MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior),
                        new FrameworkPropertyMetadata(null, AttachedSingleShapeItemsControlChangedCallback));


        private static void AttachedSingleShapeItemsControlChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior =
                d as MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior;
            if (mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior == null) return;

            SetMouseHandledVisualHost(mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior);
        }

        /// <summary>
        /// Its change callback does nothing, so this value is only stored and has no effect on
        /// which host receives events.
        /// </summary>
        public static readonly DependencyProperty IsShapeLayerSelectedProperty =
            DependencyProperty.Register("IsShapeLayerSelected",
                typeof(bool), 
                typeof(MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior), new FrameworkPropertyMetadata(false, IsShapeLayerSelectedChangedCallback));

        private static void IsShapeLayerSelectedChangedCallback(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
        }

        public bool IsShapeLayerSelected
        {
            get { return (bool)GetValue(IsShapeLayerSelectedProperty); }
            set { SetValue(IsShapeLayerSelectedProperty, value); }
        }

        /// <summary>
        /// No change callback is given, but the coerce callback runs every time the value is set.
        /// That makes each set a point where the handling host is chosen again.
        /// </summary>
        public static readonly DependencyProperty IsInSingleShapeEditModeProperty = 
            DependencyProperty.Register("IsInSingleShapeEditMode",
                typeof (bool), typeof (MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior),
                new PropertyMetadata (false, null, IsInSingleShapeEditModeCoerceValueCallback));

        private static object IsInSingleShapeEditModeCoerceValueCallback(DependencyObject d, object basevalue)
        {
            // The incoming value is converted to bool and returned as is, so coercion never alters
            // the property. It is used only as a hook to rerun the selection.
            var isInSingleShapeEditMode = Convert.ToBoolean( basevalue);
            var mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior =
                d as MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior;
            if (mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior != null)
            {
                // The selection reads each view model's own edit-mode flag, not this property, so
                // the result depends on those view models already being up to date when the value
                // is set.
                SetMouseHandledVisualHost(mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior);
            }
            return isInSingleShapeEditMode;
        }
        

        public ItemsControl AttachedSingleShapeItemsControl
        {
            get { return (ItemsControl)GetValue(AttachedSingleShapeItemsControlProperty); }
            set { SetValue(AttachedSingleShapeItemsControlProperty, value); }
        }

        public bool IsInSingleShapeEditMode
        {
            get { return (bool)GetValue(IsInSingleShapeEditModeProperty); }
            set { SetValue(IsInSingleShapeEditModeProperty, value); }
        }

        public static readonly DependencyProperty IsInRasterShapeEditModeProperty = 
            DependencyProperty.Register("IsInRasterShapeEditMode",
                typeof (bool), typeof (MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior),
                new PropertyMetadata (false, null, IsInRasterShapeEditModeCoerceValueCallback));

        /// <summary>
        /// Like the single-shape flag, this is a pass-through coercion whose only effect is to
        /// choose the handling host again.
        /// </summary>
        private static object IsInRasterShapeEditModeCoerceValueCallback(DependencyObject d, object basevalue)
        {
            var isInRasterShapeEditMode = Convert.ToBoolean( basevalue);
            var mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior =
                d as MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior;
            if (mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior != null)
            {
                SetMouseHandledVisualHost(mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior);
            }
            return isInRasterShapeEditMode;
        }

        public bool IsInRasterShapeEditMode
        {
            get { return (bool)GetValue(IsInRasterShapeEditModeProperty); }
            set { SetValue(IsInRasterShapeEditModeProperty, value); }
        }

        /// <summary>
        /// An example of the priority: when one single shape is in edit mode and the design view is
        /// also in raster shape edit mode, the single shape host wins. That host is assigned, and
        /// the method returns before the raster host is ever checked.
        /// </summary>
        private static void SetMouseHandledVisualHost(MouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior)
        {
            // The descendants are copied into a list before the loop, and the first host in visual
            // tree order whose view model is in edit mode is chosen. Any later matches are
            // ignored.
            foreach (var ssvh in VisualHelperClass.FindInVisualTreeDown<SingleShapeVisualHost>(mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.AttachedSingleShapeItemsControl).ToList())
            {
                var singleShapeViewModel = ssvh.DataContext as SingleShapeViewModel;

                // Hosts without a SingleShapeViewModel data context are skipped, not treated as a
                // reason to stop the search.
                if (singleShapeViewModel != null)
                {
                    if (singleShapeViewModel.IsInSingleShapeEditMode)
                    {
                        mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.HandledVisualHost = ssvh;
                        return;
                    }
                }
            }
            {
                // This is reached only when no single shape host is in edit mode.
                var rasterViewShapeHost = mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.AttachedRasterShapeVisualHost; // RasterShape
                if (rasterViewShapeHost != null)
                {
                    var designViewViewModel = rasterViewShapeHost.DataContext as DesignViewViewModel;
                    // The raster host is chosen only if its data context is a DesignViewViewModel
                    // and that view model reports raster shape edit mode. Otherwise control falls
                    // through to the drawing host.
                    if (designViewViewModel != null && designViewViewModel.IsInRasterShapeEditMode)
                    {
                        mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.HandledVisualHost = mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.AttachedRasterShapeVisualHost;
                        return;
                    }
                }
                // This is the fallback. If no drawing host is bound, the handling host becomes
                // null and the base handlers simply drop mouse events.
                mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.HandledVisualHost = mouseEventsDistributorToSingleShapeVisualHostAndNdDrawingViewHostsBehavior.AttachedDrawingVisualHost; // DrawingView
            }
        }
    }
}
