namespace Phx.Components.UI.BasicControls.Helpers
{
	using System;
	using System.Windows;
	using System.Windows.Media;

	/// <summary>
	/// Searches of the visual tree.
	/// </summary>
	public static class VisualHelperClass
	{
		/// <summary>
		/// Returns the nearest visual ancestor of the element (or the element itself) that is of
		/// the given type, or null.
		/// </summary>
		public static FrameworkElement FindVisualParent(FrameworkElement element, Type type)
		{
			DependencyObject current = element;
			while (current != null)
			{
				if (type.IsInstanceOfType(current))
				{
					return current as FrameworkElement;
				}
				current = GetParent(current);
			}
			return null;
		}

		/// <summary>
		/// Returns the nearest visual ancestor of the element (or the element itself) of type T,
		/// looking at most maxLevels steps up, or null.
		/// </summary>
		public static T FindVisualParent<T>(DependencyObject element, int maxLevels = int.MaxValue) where T : DependencyObject
		{
			DependencyObject current = element;
			for (int level = 0; current != null && level <= maxLevels; level++)
			{
				if (current is T found)
				{
					return found;
				}
				current = GetParent(current);
			}
			return null;
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			// Content elements (Run, Hyperlink, ...) are no visuals; they go up through their
			// logical parent.
			if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
			{
				return VisualTreeHelper.GetParent(element);
			}
			return LogicalTreeHelper.GetParent(element);
		}
	}
}
