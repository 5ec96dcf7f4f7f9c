using Microsoft.Xaml.Behaviors;

using System;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.YcView.Common.Behaviors
{
    /// <summary>
    /// Determines when the view is ready to be initialized (control visible and DirectX wrapper set)
    /// and passes relevant properties to the DirectX wrapper.
    /// </summary>
    internal class ViewInitialisationBehavior : Behavior<FrameworkElement>
    {
        #region Custom dependency properties

        public IDirectXWrapper DirectXWrapper
        {
            get => (IDirectXWrapper)GetValue(DirectXWrapperProperty);
            set => SetValue(DirectXWrapperProperty, value);
        }

        #endregion Custom dependency properties

        #region Dependency properties

        public static readonly DependencyProperty DirectXWrapperProperty =
           DependencyProperty.Register("DirectXWrapper", typeof(IDirectXWrapper),
                                       typeof(ViewInitialisationBehavior),
                                       new PropertyMetadata(null, OnDirectXWrapperPropertyChanged));

        #endregion Dependency properties

        #region Data members

        private bool isInitialized = false;

        #endregion Data members

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.IsVisibleChanged += this.OnAssociatedObjectIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.IsVisibleChanged -= OnAssociatedObjectIsVisibleChanged;
            base.OnDetaching();
        }

        private void OnAssociatedObjectIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Init();
        }

        /// <summary>
        /// A function that translates logical (managed) points into device (native) points
        /// and accounts for the upside down Y-axis of the DirectX viewport.
        /// </summary>
        /// <param name="p">The point used for the translation.</param>
        /// <returns>The translated point.</returns>
        private Point PointToScreen(Point p)
        {
            // The Y coordinate is flipped against ActualHeight before conversion so that native Y
            // counts from the bottom edge.
            p.Y = this.AssociatedObject.ActualHeight - p.Y;

            // takes DPI changes into account.
            Point screenPoint = this.AssociatedObject.PointToScreen(new Point(0, 0));
            var newPoint = this.AssociatedObject.PointToScreen(p);
            // Subtracting the screen position of the origin leaves an offset relative to the
            // element, in device units.
            var result = new Point(0, 0) + (newPoint - screenPoint);
            return result;
        }

        /// <summary>
        /// Gets invoked when the DirectX wrapper property is updated.
        /// Uses the <see cref="Init"/> function to see if the view can be initialized.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnDirectXWrapperPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewInitialisationBehavior instance = d as ViewInitialisationBehavior;
            if (instance != null)
            {
                instance.Init();
            }
        }

        /// <summary>
        /// Checks if all criteria are met to initialize the view for DirectX.
        /// </summary>
        private void Init()
        {
            // Initialization runs at most once; later visibility or wrapper changes do not call
            // InitView again.
            if (this.isInitialized) return;

            if (this.AssociatedObject == null ||
                this.AssociatedObject.IsVisible == false ||
                this.DirectXWrapper == null ||
                PresentationSource.FromVisual(this.AssociatedObject) == null)
            {
                return;
            }

            // The flag is set before InitView, so the method does not retry if InitView throws.
            this.isInitialized = true;
            Func<Point, Point> converter = this.PointToScreen;

            this.DirectXWrapper.InitView(converter, this.AssociatedObject.ActualWidth, this.AssociatedObject.ActualHeight);
        }

        #endregion Methods
    }
}
