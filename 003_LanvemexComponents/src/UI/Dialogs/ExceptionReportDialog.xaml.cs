using Phx.Components.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ExceptionReportDialog.xaml
    /// </summary>
    internal partial class ExceptionReportDialog
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionReportDialog"/> class.
        /// </summary>
        public ExceptionReportDialog(Exception exception)
        {
            GenericLoader.LoadForSetupEditor();
            // The view model is created by the XAML, so it can only be initialised and given the
            // window after InitializeComponent.
            InitializeComponent();
            ((ExceptionReportDialogViewModel)DataContext).Init(exception);
            ((ExceptionReportDialogViewModel)DataContext).Window = this;
        }
    }
}
