/*
 * A ScrollViewer with a bindable AutoScrollToEnd flag that scrolls the view to its end whenever
 * the flag's value changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Controls;

public class AutoScrollViewer : ScrollViewer
{
	/// <summary>
	/// Defaults to false and binds two-way unless the binding says otherwise, so a view-model
	/// property can drive it.
	/// </summary>
	public static readonly DependencyProperty AutoScrollToEndProperty = DependencyProperty.Register("AutoScrollToEnd", typeof(bool), typeof(AutoScrollViewer), new FrameworkPropertyMetadata(false, OnAutoScrollToEndPropertyChanged) { DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, BindsTwoWayByDefault = true });

	public bool AutoScrollToEnd
	{
		get => (bool)GetValue(AutoScrollToEndProperty);
		set => SetValue(AutoScrollToEndProperty, value);
	}

	/// <summary>
	/// Runs on every value change, including true to false, because the new value is never read;
	/// assigning the current value again raises no change.
	/// </summary>
	private static void OnAutoScrollToEndPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
	{
		var scrollViewer = dependencyObject as AutoScrollViewer;
		var autoScrollViewer = dependencyObject as AutoScrollViewer;

		if (dependencyObject is AutoScrollViewer)
		{
			autoScrollViewer.ScrollToEnd();
		}

		if (scrollViewer == null)
		{
			return;
		}

		scrollViewer.ScrollToBottom();
	}
}
