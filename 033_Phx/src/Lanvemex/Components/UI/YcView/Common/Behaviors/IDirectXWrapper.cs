using System;
using System.Windows;

namespace Phx.Components.UI.YcView.Common.Behaviors;

/// <summary>
/// Represents a wrapper class around the DirectXControl to expose needed methods while keeping dependencies
/// </summary>
internal interface IDirectXWrapper
{
    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="pointToScreenFunction">Function to convert points to screen points.</param>
    /// <param name="actualWidth">Width of the view.</param>
    /// <param name="actualHeight">Height of the view.</param>
    void InitView(Func<Point, Point> pointToScreenFunction, double actualWidth, double actualHeight);
}
