/*
 * Hands a visual host surface to a drawing tools controller view model so the controller can work
 * on that surface. Both dependency properties share one change callback, so the mapping runs no
 * matter which of the two is set first. Once the controller is set, the callback tests the host's
 * runtime type and stores it in the controller's Cd area, Nd bar area or Nd area slot. The type
 * tests run in that order, and only the first match is stored. The behavior hooks no events of its
 * own; all of its work happens in the property callbacks.
 */
using System.Windows;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MapVisualHostToDrawingToolsControllerBehavior : Behavior<FrameworkElement>
    {
        #region "DependencyProperties"

        /// <summary>
        /// A change to this property reruns the shared callback, so a host that was bound before
        /// the controller still gets mapped when the controller arrives.
        /// </summary>
        public static readonly DependencyProperty AttachedDrawingToolsControllerViewModelProperty =
            DependencyProperty.Register("AttachedDrawingToolsControllerViewModel",
                typeof (DrawingToolsControllerViewModel), typeof (MapVisualHostToDrawingToolsControllerBehavior),
                new FrameworkPropertyMetadata(null,PropertyChangedCallback));

        /// <summary>
        /// Runs when the controller or the surface changes, and fills a slot once both are set.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mapVisualHostToDrawingToolsControllerBehavior = d as MapVisualHostToDrawingToolsControllerBehavior;
            if (mapVisualHostToDrawingToolsControllerBehavior != null)
            {
                // With no controller there is nowhere to store the host, so nothing is mapped yet.
                // The later controller assignment triggers this callback again.
                if ( mapVisualHostToDrawingToolsControllerBehavior.AttachedDrawingToolsControllerViewModel == null)
                    return;

                // Each match returns at once, so a host stored in one slot is never also offered
                // to a later slot.
                var cdAreaVisualHost = mapVisualHostToDrawingToolsControllerBehavior.AttachedVisualHost as DrawingViewCdAreaVisualHost;
                if (cdAreaVisualHost != null)
                {
                    mapVisualHostToDrawingToolsControllerBehavior.AttachedDrawingToolsControllerViewModel.CdAreaVisualHost = cdAreaVisualHost;
                    return;
                }

                var ndBarAreaVisualHost = mapVisualHostToDrawingToolsControllerBehavior.AttachedVisualHost as DrawingViewNdBarAreaVisualHost;
                if (ndBarAreaVisualHost != null)
                {
                    mapVisualHostToDrawingToolsControllerBehavior.AttachedDrawingToolsControllerViewModel.NdBarAreaVisualHost = ndBarAreaVisualHost;
                    return;
                }

                // A null host, or a host of none of the three types, changes no slot. A slot
                // filled by an earlier host is not cleared.
                var ndAreaVisualHost = mapVisualHostToDrawingToolsControllerBehavior.AttachedVisualHost as DrawingViewNdAreaVisualHostBase;
                if (ndAreaVisualHost != null)
                {
                    mapVisualHostToDrawingToolsControllerBehavior.AttachedDrawingToolsControllerViewModel.NdAreaVisualHost = ndAreaVisualHost;
                }
                
            }
        }

        public DrawingToolsControllerViewModel AttachedDrawingToolsControllerViewModel
        {
            get { return (DrawingToolsControllerViewModel)GetValue(AttachedDrawingToolsControllerViewModelProperty); }
            set { SetValue(AttachedDrawingToolsControllerViewModelProperty, value); }
        }

        /// <summary>
        /// Setting this maps the surface to the controller through the shared change callback.
        /// </summary>
        public static readonly DependencyProperty AttachedVisualHostProperty =
            DependencyProperty.Register("AttachedVisualHost",
                typeof(VisualHostBase), typeof(MapVisualHostToDrawingToolsControllerBehavior),
                new PropertyMetadata(null, PropertyChangedCallback));

        #endregion

        public VisualHostBase AttachedVisualHost
        {
            get { return (VisualHostBase)GetValue(AttachedVisualHostProperty); }
            set { SetValue(AttachedVisualHostProperty, value); }
        }

        /// <summary>
        /// Nothing is subscribed here, so attaching and detaching leave the mapping done by the
        /// callbacks in place.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
