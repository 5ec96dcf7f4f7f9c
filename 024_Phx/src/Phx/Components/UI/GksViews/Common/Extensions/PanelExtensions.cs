/*
 * Returns the panel's FrameworkElement children under the mouse, or null for a null panel. The
 * query is lazy, so IsMouseOver is read only when the result is enumerated.
 */
namespace Phx.Components.UI.GksViews.Common.Extensions;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal static class PanelExtensions
{
	internal static IEnumerable<FrameworkElement> GetFrameworkElementChildsWhereMouseIsOver(this Panel panel)
	{
		if (panel == null)
		{
			return null;
		}
		return panel.Children.OfType<FrameworkElement>().Where((FrameworkElement item) => item.IsMouseOver);
	}
}
