/*
 * Builds the dialog that reports an unhandled exception. It loads shared resources, builds the
 * view from XAML, then gives the exception and the window itself to the view model held in
 * DataContext.
 */
using System;
using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.ExceptionReport;
using Phx.Components.UI.Theme;

namespace Phx.Components.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ExceptionReportDialog.xaml
    /// </summary>
    internal partial class ExceptionReportDialog : DialogBase
    {
        #region Constructors

        public ExceptionReportDialog(Exception exception)
        {
            // This runs before InitializeComponent, so whatever it loads is already present when
            // the XAML is parsed.
            GenericLoader.LoadForSetupEditor();

            InitializeComponent();

            ((ExceptionReportDialogViewModel)DataContext).Init(exception);
            ((ExceptionReportDialogViewModel)DataContext).Window = this;
        }
        #endregion
    }
}
