/*
 * Calls IDirectXWrapper.InitView once, as soon as the element is visible, connected to a
 * presentation source and has a wrapper bound. Either a visibility change or a new wrapper value
 * can be the trigger. It passes the element's current size and a function that turns element
 * points with Y measured from the bottom into screen offsets from the element's top-left corner.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;


namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    internal interface IDirectXWrapper
    {
        void InitView(Func<Point, Point> pointToScreenFunction, double actualWidth, double actualHeight);
    }

    public class ViewInitialisationBehavior : Behavior<FrameworkElement>
    {
        #region Private Fields

        /// <summary>
        /// Set before InitView is called. After it is set, later wrapper or visibility changes
        /// never initialise again, so the size passed is the size at that first call.
        /// </summary>
        private bool isInitialized = false;

        #endregion

        #region Public Fields

        public static readonly DependencyProperty DirectXWrapperProperty = DependencyProperty.Register("DirectXWrapper", typeof(IDirectXWrapper), typeof(ViewInitialisationBehavior), new PropertyMetadata(null, OnDirectXWrapperPropertyChanged));

        #endregion

        #region Internal Properties

        internal IDirectXWrapper DirectXWrapper
        {
            get => (IDirectXWrapper)GetValue(DirectXWrapperProperty);
            set => SetValue(DirectXWrapperProperty, value);
        }

        #endregion

        #region Private Methods

        private Point PointToScreen( Point p )
        {
            // Flips Y so (0,0) is the bottom-left corner. With a height of 200, the point (10,50)
            // becomes (10,150).
            p.Y = AssociatedObject.ActualHeight - p.Y;
            // Calculate the offset from the origin
            var originPointScreen  = AssociatedObject.PointToScreen( new Point(0, 0));
            var targetPointOnScreen = AssociatedObject.PointToScreen( p);
            // Subtracting the origin's screen point cancels out where the window is. Because
            // PointToScreen works in device pixels, display scaling above 100% makes the offset
            // larger than the input.
            return new Point( 0, 0 ) + (targetPointOnScreen - originPointScreen);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += OnAssociatedObjectIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.IsVisibleChanged -= OnAssociatedObjectIsVisibleChanged;
            base.OnDetaching();
        }

        private void OnAssociatedObjectIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Init();
        }

        private static void OnDirectXWrapperPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ViewInitialisationBehavior behavior)
            {
                behavior.Init();
            }
        }

        private void Init()
        {
            if (isInitialized)
            {
                return;
            }

            if (AssociatedObject == null 
                || !AssociatedObject.IsVisible 
                || DirectXWrapper == null
                || PresentationSource.FromVisual(AssociatedObject) == null )
            {
                return;
            }

            isInitialized = true;

            Func<Point, Point> pointToScreenFunction = PointToScreen;
            DirectXWrapper.InitView(pointToScreenFunction, AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
        }

        #endregion

    }
}
