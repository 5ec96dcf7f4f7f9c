/*
 * Extension helpers for WPF elements: clearing attached behaviors, and reading an element's
 * position and bounds on a Canvas.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

public static class FrameworkElementExtension
{
	public static void Detach(this DependencyObject dependencyObject)
	{
		if (dependencyObject == null)
		{
			return;
		}
		BehaviorCollection behaviorCollection = Interaction.GetBehaviors(dependencyObject);
		// A null or empty behavior collection needs no work; clearing the collection detaches
		// every behavior from the object.
		if (behaviorCollection == null || !behaviorCollection.Any())
		{
			return;
		}
		behaviorCollection.Clear();
	}

	public static Point GetCanvasLeftTop(this FrameworkElement frameworkElement)
	{
		// Unset Canvas attached values come back as NaN and are returned unchanged here.
		double left = Canvas.GetLeft(frameworkElement);
		double top = Canvas.GetTop(frameworkElement);
		return new Point(left, top);
	}

	public static Point GetCanvasRightBottom(this FrameworkElement frameworkElement)
	{
		double right = Canvas.GetRight(frameworkElement);
		double bottom = Canvas.GetBottom(frameworkElement);
		return new Point(right, bottom);
	}

	public static Rect GetRectangle(this FrameworkElement frameworkElement)
	{
		double left = Canvas.GetLeft(frameworkElement);
		double top = Canvas.GetTop(frameworkElement);
		// double.Equals treats NaN as equal to NaN, unlike ==, so an unset Left or Top becomes 0.
		// An element with no Canvas position and an actual size of 40 by 20 gives Rect(0, 0, 40,
		// 20).
		left = (left.Equals(double.NaN) ? 0.0 : left);
		top = (top.Equals(double.NaN) ? 0.0 : top);
		return new Rect(left, top, frameworkElement.ActualWidth, frameworkElement.ActualHeight);
	}
}
