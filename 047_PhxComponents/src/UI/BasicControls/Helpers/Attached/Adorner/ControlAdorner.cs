namespace Phx.Components.UI.BasicControls.Helpers.Attached.Adorner;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// Control adorner.
/// </summary>
/// <seealso cref="System.Windows.Documents.Adorner" />
public class ControlAdorner(UIElement adornedElement) : System.Windows.Documents.Adorner(adornedElement)
{
    private System.Windows.Controls.Control? child;

    private Transform? appliedTransform;

    private Transform? baseTransform;

    /// <summary>
    /// Gets or sets the child.
    /// </summary>
    /// <value>
    /// The child.
    /// </value>
    public System.Windows.Controls.Control? Child
    {
        // The setter keeps the visual tree in step: the old child is detached before the new one
        // is attached.
        get => child;
        set
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (child is not null)
            {
                RemoveVisualChild(child);
            }

            child = value;
            if (child is not null)
            {
                AddVisualChild(child);
            }
        }
    }

    /// <summary>
    /// Gets or sets the placeholder.
    /// </summary>
    /// <value>
    /// The placeholder.
    /// </value>
    public AdornedPlaceholder? Placeholder { get; set; }

    /// <summary>
    /// Gets a value that represents the number of visual child elements that have been added to this <see cref="Adorner"/>.
    /// </summary>
    /// <returns>The number of child elements.</returns>
    protected override int VisualChildrenCount => 1;

    /// <summary>
    /// Implements any custom measuring behavior for the adorner.
    /// </summary>
    /// <param name="finalSize">A <see cref="Size"/> object representing the final area within the parent that this object should use to </param>
    /// <returns>
    /// A <see cref="Size"/> object that represents the final size that was used to </returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
        // Child must be set before layout; ControlAdorner is only created with a Child, and it is
        // removed from the layer once Child is cleared.
        child!.Arrange(new Rect(new Point(0, 0), finalSize));
        // Positioning runs after every arrange, so the content follows the placeholder when the
        // layout changes.
        UpdateLocation();

        return new Size(child.ActualWidth, child.ActualHeight);
    }

    /// <summary>
    /// Returns the <see cref="Visual"/> child at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the requested child element in the collection.</param>
    /// <returns>The requested child element. This should not return null; if the provided index is out of range, an exception is thrown.</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">If index is out of range.</exception>
    protected override Visual GetVisualChild(int index) => index != 0 ? throw new ArgumentOutOfRangeException() : (Visual)child!;

    /// <summary>
    /// Implements any custom measuring behavior for the adorner.
    /// </summary>
    /// <param name="constraint">A size to constrain the adorner to.</param>
    /// <returns>
    /// A <see cref="System.Windows.Size" /> object representing the amount of layout space needed by the adorner.
    /// </returns>
    protected override Size MeasureOverride(Size constraint)
    {
        child!.Measure(constraint);
        return child.DesiredSize;
    }

    /// <summary>
    /// Shifts the adorner through RenderTransform so that its content lines up with the registered
    /// AdornedPlaceholder.
    /// </summary>
    private void UpdateLocation()
    {
        if (Placeholder is null)
        {
            return;
        }

        // This maps adorner coordinates into placeholder coordinates. An identity result means no
        // offset is needed.
        GeneralTransform tempTransform = TransformToDescendant(Placeholder);
        if (tempTransform == Transform.Identity)
        {
            return;
        }

        if (!ReferenceEquals(RenderTransform, appliedTransform))
        {
            baseTransform = RenderTransform;
        }

        Transform? tempTransform2 = baseTransform;
        // An existing non-identity transform is combined with the offset and flattened into a
        // single MatrixTransform. The transform in place before the adorner positioned itself is
        // kept as the base, so each arrange pass starts again from that base.
        if (tempTransform2 is null || tempTransform2 == Transform.Identity)
        {
            RenderTransform = (Transform)tempTransform;
        }
        else
        {
            TransformGroup tempTransformGroup = new();
            tempTransformGroup.Children.Add(tempTransform2);
            tempTransformGroup.Children.Add((Transform)tempTransform);
            // ReSharper disable once RedundantCast
            RenderTransform = (Transform)new MatrixTransform(tempTransformGroup.Value);
        }

        appliedTransform = RenderTransform;
    }
}
