using System;
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification
{
	/// <summary>
	/// Provides a set of accessor methods for raising the events independently of whether the target element is a 
	/// UIElement or a ContentElement.
	/// </summary>
	static class RoutedEventHelper
	{
		/// <summary>
		/// Only UIElement and ContentElement can raise routed events. Any other DependencyObject is
		/// ignored silently.
		/// </summary>
		internal static void RaiseEvent(DependencyObject target, RoutedEventArgs args)
		{
			if (target is UIElement)
			{
				((UIElement)target).RaiseEvent(args);
			}
			else if (target is ContentElement)
			{
				((ContentElement)target).RaiseEvent(args);
			}
		}

		/// <summary>
		/// A target that is neither UIElement nor ContentElement gets no handler and raises no
		/// error.
		/// </summary>
		internal static void AddHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
		{
			if (element is UIElement uie)
			{
				uie.AddHandler(routedEvent, handler);
				return;
			}

			if (element is ContentElement ce)
			{
				ce.AddHandler(routedEvent, handler);
				return;
			}

		}

		internal static void RemoveHandler(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
		{
			if (element is UIElement uie)
			{
				uie.RemoveHandler(routedEvent, handler);
				return;
			}

			if (element is ContentElement ce)
			{
				ce.RemoveHandler(routedEvent, handler);
				return;
			}
		}
	}
}
