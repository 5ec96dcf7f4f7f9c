namespace Phx.Components.UI.BasicControls.Helpers.Attached.Adorner;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// Placeholder adorner.
/// </summary>
public class AdornedPlaceholder : FrameworkElement
{
    /// <summary>
    /// Gets the adorned element.
    /// </summary>
    /// <value>
    /// The adorned element.
    /// </value>
    public FrameworkElement? AdornedElement => (Adorner?.AdornedElement as FrameworkElement);

    /// <summary>
    /// Gets the adorner.
    /// </summary>
    /// <value>
    /// The adorner.
    /// </value>
    public Adorner? Adorner
    {
        // Walks up the visual tree from this element until it reaches an Adorner; returns null
        // when the placeholder is not hosted inside one.
        get
        {
            Visual? tmpVisual = this;
            while (tmpVisual is not null and not System.Windows.Documents.Adorner)
            {
                tmpVisual = (Visual?)VisualTreeHelper.GetParent(tmpVisual);
            }

            return (Adorner?)tmpVisual;
        }
    }

    /// <summary>
    /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the
    /// <see cref="T:System.Windows.FrameworkElement" /> derived class.
    /// </summary>
    /// <param name="availableSize">The available size that parent elements can give to the child elements.</param>
    /// <returns>The size to be used by host elements ("container"?) to measure the object.</returns>
    protected override Size MeasureOverride(Size availableSize)
    {
        // Zero is the fallback size when no adorned element is found or its size is unknown.
        Size returnValue = new(0, 0);

        // Upward request to Adorner
        if (Adorner is ControlAdorner tempAdorner)
        {
            // Registers this placeholder with the hosting ControlAdorner so that the adorner's
            // arrange pass can move its content to line up with it.
            tempAdorner.Placeholder = this;
        }

        // Internal Question to Adorner's DataContext
        FrameworkElement? tempElement = AdornedElement;
        if (tempElement is not null)
        {
            // Before the first layout pass ActualWidth and ActualHeight are both zero, so the
            // declared Width and Height are used instead. These may be NaN when unset, which the
            // next check handles.
            returnValue = Math.Abs(tempElement.ActualHeight - 0) < double.Epsilon && Math.Abs(tempElement.ActualWidth - 0) < double.Epsilon ?
                new Size(tempElement.Width, tempElement.Height) :
                new Size(tempElement.ActualWidth, tempElement.ActualHeight);
        }

        // Internal check
        if (double.IsNaN(returnValue.Height) || double.IsNaN(returnValue.Width))
        {
            // A NaN in either dimension is not a valid measure result, so both are reset to zero.
            returnValue = new Size(0, 0);
        }

        // Return results
        return returnValue;
    }
}
