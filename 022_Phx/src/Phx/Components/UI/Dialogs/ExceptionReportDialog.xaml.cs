/*
 * Shows the exception report window: it loads generic resources for the setup editor, builds the
 * XAML content, then passes the exception and the window itself to the view model in DataContext.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Extensions;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Theme;
using Phx.Translation;
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.UserControls.ErrorMessageControl;
using Phx.VmControls.Common;

namespace Phx.Components.UI.Dialogs
{
    /// <summary>
    /// Interaktionslogik für ExceptionReportDialog.xaml
    /// </summary>
    internal partial class ExceptionReportDialog : DialogBase
    {
        public ExceptionReportDialog(Exception exception)
        {
            GenericLoader.LoadForSetupEditor();

            // The view model is read from DataContext only after InitializeComponent, and the cast
            // expects an ExceptionReportDialogViewModel.
            InitializeComponent();

            ((ExceptionReportDialogViewModel)DataContext).Init(exception);
            ((ExceptionReportDialogViewModel)DataContext).Window = this;
        }
    }
}
