using System.Windows;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.YcView.ViewModels;

namespace Phx.Components.UI.YcView.Common.Behaviors;

/// <summary>
/// Behavior used to handle the resizing of the view area.
/// </summary>
internal class ViewResizeBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Property used to bind the TransformationHandler to the behavior.
    /// </summary>
    public static readonly DependencyProperty TransformationHandlerProperty =
        DependencyProperty.Register(nameof(TransformationHandler), typeof(TransformationHandler),
            typeof(ViewResizeBehavior), new PropertyMetadata(null));

    /// <summary>
    /// Property used to indicate whether the behavior is used in the overview.
    /// </summary>
    public static readonly DependencyProperty IsOverviewProperty = DependencyProperty.Register(nameof(IsOverview),
        typeof(bool), typeof(ViewResizeBehavior), new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets the TransformationHandler used to handle the view resizing.
    /// </summary>
    public TransformationHandler TransformationHandler
    {
        get => (TransformationHandler)GetValue(TransformationHandlerProperty);
        set => SetValue(TransformationHandlerProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the behavior is used in the overview.
    /// </summary>
    public bool IsOverview
    {
        get => (bool)GetValue(IsOverviewProperty);
        set => SetValue(IsOverviewProperty, value);
    }

    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();

        // SizeChanged also fires on the first layout pass, so the handler gets an initial size
        // without a separate call.
        AssociatedObject.SizeChanged += OnViewAreaSizeChanged;
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        // Unsubscribes before base detaching, while AssociatedObject is still set, so the element
        // no longer holds a reference to this behavior.
        AssociatedObject.SizeChanged -= OnViewAreaSizeChanged;

        base.OnDetaching();
    }

    private void OnViewAreaSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Reads ActualWidth/ActualHeight from the element instead of e.NewSize; both give the new
        // size once SizeChanged fires. Does nothing while no handler is bound, so resizes before
        // binding are not replayed.
        TransformationHandler?.HandleViewResize(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight, IsOverview);
    }
}
