/*
 * Dialog for reporting an exception, whose constructor runs a loader, builds the XAML content,
 * then hands the exception and the dialog itself to its view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Theme;

namespace Phx.Components.UI.Dialogs;

/// <summary>
/// Interaction logic for ExceptionReportDialog.xaml
/// </summary>
internal partial class ExceptionReportDialog : DialogBase
{
	#region ctor

	public ExceptionReportDialog(Exception? exception)
	{
		GenericLoader.LoadForSetupEditor();

		// The casts below need DataContext to be an ExceptionReportDialogViewModel once this runs,
		// or they throw.
		InitializeComponent();

		((ExceptionReportDialogViewModel)DataContext).Init(exception);
		((ExceptionReportDialogViewModel)DataContext).Window = this;
	}

	#endregion
}
