// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.TaskDialog: shown as a WPF message box with the
// caption, the instruction and text, and the icon.
using System;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum TaskDialogStandardIcon
    {
        None = 0,
        Warning = 65535,
        Error = 65534,
        Information = 65533,
        Shield = 65532,
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Close = 32,
    }


    public class TaskDialog : IDisposable
    {
        public string Caption { get; set; }

        public string InstructionText { get; set; }

        public string Text { get; set; }

        public TaskDialogStandardIcon Icon { get; set; }

        public string DetailsExpandedLabel { get; set; }

        public string DetailsExpandedText { get; set; }

        public TaskDialogResult Show()
        {
            var message = string.IsNullOrEmpty(InstructionText) ? Text
                : string.IsNullOrEmpty(Text) ? InstructionText
                : InstructionText + Environment.NewLine + Environment.NewLine + Text;
            // The details always appear in the message body here. A task dialog keeps them
            // collapsed until the user expands them.
            if (!string.IsNullOrEmpty(DetailsExpandedText))
                message += Environment.NewLine + Environment.NewLine + (string.IsNullOrEmpty(DetailsExpandedLabel) ? string.Empty : DetailsExpandedLabel + ":" + Environment.NewLine) + DetailsExpandedText;
            // Shield shows no icon in this message box, where a task dialog shows the shield icon.
            var image = Icon switch
            {
                TaskDialogStandardIcon.Error => MessageBoxImage.Error,
                TaskDialogStandardIcon.Warning => MessageBoxImage.Warning,
                TaskDialogStandardIcon.Information => MessageBoxImage.Information,
                _ => MessageBoxImage.None,
            };
            return MessageBox.Show(message ?? string.Empty, Caption ?? string.Empty, MessageBoxButton.OK, image) == MessageBoxResult.OK
                ? TaskDialogResult.Ok
                : TaskDialogResult.Close;
        }

        public void Dispose()
        {
        }
    }
}
