/*
 * Keeps at most one editor window open per controller, owned by the application's main window, and
 * fires Closed once whenever it goes away, either through Close or when the window closes by
 * itself. Open does nothing while a window exists, and Close does nothing when none does.
 */
using System;
using Phx.Components.Infrastructure;
using Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter;

/// <summary>
/// Controls the opening and closing of the DisplayParameterEditor.
/// </summary>
public class DisplayParameterEditorController
{
	/// <summary>
	/// Closes this instance.
	/// </summary>
	public void Close()
	{
		if (displayParameterEditorWindow == null)
		{
			return;
		}

		// Unhook before closing the window, so OnClosed does not also run and fire Closed a second
		// time.
		displayParameterEditorWindow.Closed -= OnClosed;
		displayParameterEditorWindow.Close();
		displayParameterEditorWindow = null;

		closedWeakEvent.FireEvent(this, new EventArgs());
	}

	/// <summary>
	/// Occurs when this instance is closed.
	/// </summary>
	public event EventHandler<EventArgs> Closed
	{
		add => closedWeakEvent.Add(value);
		remove => closedWeakEvent.Remove(value);
	}

	/// <summary>
	/// Opens the DisplayParameterEditorWindow as dialog.
	/// </summary>
	public void Open(DisplayParameterControlViewModel viewmodel)
	{
		if (displayParameterEditorWindow != null)
		{
			return;
		}

		displayParameterEditorWindow = new DisplayParameterEditorWindow
		{
			Owner = System.Windows.Application.Current.MainWindow, DataContext = viewmodel
		};
		displayParameterEditorWindow.InitViewModel();
		displayParameterEditorWindow.Closed += OnClosed;
		// Show returns at once, so Open does not wait for the window to close.
		displayParameterEditorWindow.Show();
	}

	private void OnClosed(object sender, EventArgs eventArgs)
	{
		// Clearing the field lets a later Open create a fresh window.
		displayParameterEditorWindow.Closed -= OnClosed;
		displayParameterEditorWindow = null;
		closedWeakEvent.FireEvent(this, new EventArgs());
	}

	private readonly WeakEvent closedWeakEvent = new();
	private DisplayParameterEditorWindow displayParameterEditorWindow;
}
