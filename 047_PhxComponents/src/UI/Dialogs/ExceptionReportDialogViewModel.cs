using System;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs
{
    /// <summary>
    /// View model of the ExceptionReportDialog that every program shows for an exception nothing
    /// else handled: it holds the exception and its report (type, message and stack trace of the
    /// exception and of its inner exceptions).
    /// </summary>
    public class ExceptionReportDialogViewModel : ViewModelBase
    {
        private Exception exception;

        public Exception Exception => exception;

        public string ReportText => exception?.ToString() ?? string.Empty;

        /// <summary>
        /// The dialog showing this view model.
        /// </summary>
        public Window Window { get; set; }

        public void Init(Exception exception)
        {
            this.exception = exception;
            OnPropertyChanged(nameof(Exception));
            OnPropertyChanged(nameof(ReportText));
        }
    }
}
