namespace Phx.Components.UI.BasicControls.Helpers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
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
		public static T FindVisualParent<T>(this DependencyObject element, int maxLevels = int.MaxValue) where T : DependencyObject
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

		/// <summary>
		/// The nearest element from the source upwards (the source included) whose data context is
		/// the view model; null when there is none.
		/// </summary>
		public static FrameworkElement FindVisualParentWithDataContext(this DependencyObject source, object viewModel)
		{
			for (var current = source; current != null; current = GetParent(current))
			{
				if (current is FrameworkElement frameworkElement && ReferenceEquals(frameworkElement.DataContext, viewModel))
				{
					return frameworkElement;
				}
			}
			return null;
		}

		/// <summary>
		/// The nearest ancestor (the element itself included) of type T with the given name, or null.
		/// </summary>
		public static T FindVisualParent<T>(this DependencyObject element, string name) where T : FrameworkElement
		{
			for (var current = element; current != null; current = GetParent(current))
			{
				if (current is T found && found.Name == name)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The nearest ancestor of type T (the element itself included), or null.
		/// </summary>
		public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
		{
			return FindVisualParent<T>(element);
		}

		/// <summary>
		/// The nearest ancestor of type T (the element itself included), or null.
		/// </summary>
		public static T FindParentControl<T>(DependencyObject element) where T : DependencyObject
		{
			return FindVisualParent<T>(element);
		}

		/// <summary>
		/// Whether the element is the container itself or lies below it in the tree.
		/// </summary>
		public static bool ContainsElement(DependencyObject container, DependencyObject element)
		{
			for (var current = element; current != null; current = GetParent(current))
			{
				if (ReferenceEquals(current, container))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The first descendant of type T (depth first) whose name is childName (any name when
		/// childName is empty) and that meets the condition (if given), or null.
		/// </summary>
		public static T FindChild<T>(this DependencyObject parent, string childName = null, Func<T, bool> condition = null) where T : DependencyObject
		{
			if (parent == null)
			{
				return null;
			}
			for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
			{
				var child = VisualTreeHelper.GetChild(parent, index);
				if (child is T found
					&& (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName)
					&& (condition == null || condition(found)))
				{
					return found;
				}
				var below = FindChild(child, childName, condition);
				if (below != null)
				{
					return below;
				}
			}
			return null;
		}

		/// <summary>
		/// The first descendant of type T, depth first, or null.
		/// </summary>
		public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
		{
			return FindChild<T>(parent);
		}

		/// <summary>
		/// The descendant of type T (named childName, if given) closest to the parent (breadth first),
		/// or null.
		/// </summary>
		public static T FindNearestChild<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
		{
			var queue = new Queue<DependencyObject>();
			if (parent != null)
			{
				queue.Enqueue(parent);
			}
			while (queue.Count > 0)
			{
				var current = queue.Dequeue();
				for (int index = 0; index < VisualTreeHelper.GetChildrenCount(current); index++)
				{
					var child = VisualTreeHelper.GetChild(current, index);
					if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
					{
						return found;
					}
					queue.Enqueue(child);
				}
			}
			return null;
		}

		/// <summary>
		/// All descendants of type T in tree order (depth first).
		/// </summary>
		public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
		{
			return FindInVisualTreeDownExplicit(parent, typeof(T)).Cast<T>();
		}

		/// <summary>
		/// All descendants of type T in tree order (depth first).
		/// </summary>
		public static IEnumerable<T> FindInVisualTreeDown<T>(DependencyObject parent) where T : DependencyObject
		{
			return FindChildren<T>(parent);
		}

		/// <summary>
		/// All descendants that are of the given type, in tree order (depth first).
		/// </summary>
		public static IEnumerable<DependencyObject> FindInVisualTreeDownExplicit(DependencyObject parent, Type type)
		{
			if (parent == null)
			{
				yield break;
			}
			for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
			{
				var child = VisualTreeHelper.GetChild(parent, index);
				if (type.IsInstanceOfType(child))
				{
					yield return child;
				}
				foreach (var below in FindInVisualTreeDownExplicit(child, type))
				{
					yield return below;
				}
			}
		}

		/// <summary>
		/// The cell of the data grid that shows the given cell info, or null when its row is not
		/// generated (scrolled out of view).
		/// </summary>
		public static DataGridCell TryToFindGridCell(DataGrid dataGrid, DataGridCellInfo cellInfo)
		{
			if (dataGrid == null || cellInfo.Column == null || !(dataGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item) is DataGridRow row))
			{
				return null;
			}
			return FindVisualParent<DataGridCell>(cellInfo.Column.GetCellContent(row));
		}

		/// <summary>
		/// Moves the keyboard focus from the focused element to the next one, so that an element
		/// being edited commits its value.
		/// </summary>
		public static void MoveFocusToNextUiElement()
		{
			(Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		/// <summary>
		/// The device pixels per independent pixel of the screen (1.0 at 96 dpi).
		/// </summary>
		public static double PixelsPerDip => VisualTreeHelper.GetDpi(new DrawingVisual()).PixelsPerDip;

		/// <summary>
		/// The horizontal resolution of the screen in dots per inch.
		/// </summary>
		public static double DpiX => VisualTreeHelper.GetDpi(new DrawingVisual()).PixelsPerInchX;

		/// <summary>
		/// The vertical resolution of the screen in dots per inch.
		/// </summary>
		public static double DpiY => VisualTreeHelper.GetDpi(new DrawingVisual()).PixelsPerInchY;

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
