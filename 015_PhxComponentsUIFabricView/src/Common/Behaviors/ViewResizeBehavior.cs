/*
 * Forwards each size change of the attached element to TransformationHandler.HandleViewResize with
 * the element's new actual width and height. Size changes that happen while no handler is bound
 * are dropped and are not replayed when a handler is set later.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.FabricView.ViewModels.Modules;



namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    

    public class ViewResizeBehavior : Behavior<FrameworkElement>
    {

        #region Public Fields

        public static readonly DependencyProperty TransformationHandlerProperty = DependencyProperty.Register("TransformationHandler", typeof(TransformationHandler), typeof(ViewResizeBehavior), new PropertyMetadata(null));

        #endregion
        #region Public Properties

        public TransformationHandler TransformationHandler
        {
            get => (TransformationHandler)GetValue(TransformationHandlerProperty);
            set => SetValue(TransformationHandlerProperty, value);
        }

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SizeChanged += OnViewAreaSizeChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= OnViewAreaSizeChanged;
            base.OnDetaching();
        }

        #endregion

        #region Private Methods

        private void OnViewAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (TransformationHandler != null)
            {
                // Inside SizeChanged the ActualWidth and ActualHeight already hold the new size.
                TransformationHandler.HandleViewResize(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
            }
        }

        #endregion
    }
}
