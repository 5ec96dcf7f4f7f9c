/*
 * A lookless WPF content control whose default style key is its own type, so a theme style
 * supplies its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.Controls.ResizeRotateControl
{
	public class ResizeRotateControl : ContentControl
	{
		static ResizeRotateControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeRotateControl), new FrameworkPropertyMetadata(typeof(ResizeRotateControl)));
		}
	}
}
