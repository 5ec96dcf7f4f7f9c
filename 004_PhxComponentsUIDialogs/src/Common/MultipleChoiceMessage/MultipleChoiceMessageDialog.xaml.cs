using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Dialogs.Common.MultipleChoiceMessage
{
    /// <summary>
    /// A message box with one button per given text (declared nowhere; written from its callers,
    /// the element editors' close questions: save, throw, copy, cancel ...). Show returns the text
    /// of the pressed button; a box closed without a button returns null, which the callers take
    /// as cancel.
    /// </summary>
    public partial class MultipleChoiceMessageDialog : DialogBase, IMultipleChoiceMessageDialog
    {
        public MultipleChoiceMessageDialog()
        {
            InitializeComponent();
        }

        public string Show(string title, string messageBoxText, MessageBoxImage icon, IEnumerable<string> buttons)
        {
            var viewModel = new MultipleChoiceMessageDialogViewModel(title, messageBoxText, buttons);
            DataContext = viewModel;
            InitViewModel();
            if (icon != MessageBoxImage.None)
            {
                // The icons of the suppressible message box, by the same system icons.
                System.Drawing.Icon systemIcon = icon switch
                {
                    MessageBoxImage.Warning => System.Drawing.SystemIcons.Exclamation,
                    MessageBoxImage.Error => System.Drawing.SystemIcons.Hand,
                    MessageBoxImage.Question => System.Drawing.SystemIcons.Question,
                    _ => System.Drawing.SystemIcons.Information
                };
                imageMessageBox.Source = Imaging.CreateBitmapSourceFromHIcon(systemIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                imageMessageBox.Visibility = Visibility.Collapsed;
            }

            Window owner = Application.Current?.MainWindow;
            DoModal(owner != null && owner.IsVisible ? owner : null);
            string answer = viewModel.Answer;
            Cleanup();
            return answer;
        }
    }

    /// <summary>
    /// The multiple choice message box's view model: the pressed button's text is the answer.
    /// </summary>
    public class MultipleChoiceMessageDialogViewModel : DialogViewModelBase
    {
        public MultipleChoiceMessageDialogViewModel(string title, string messageBoxText, IEnumerable<string> buttons)
        {
            Title = title;
            MessageBoxText = messageBoxText;
            Buttons = buttons?.ToList() ?? new List<string>();
            ChooseCommand = new ActionCommand<string>(OnChooseCommandExecute);
        }

        public string MessageBoxText { get; }

        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// Takes the pressed button's text as the answer and closes the box.
        /// </summary>
        public ActionCommand<string> ChooseCommand { get; }

        /// <summary>
        /// The text of the pressed button; null while none was pressed (also after Cancel / Esc).
        /// </summary>
        public string Answer { get; private set; }

        private void OnChooseCommandExecute(string button)
        {
            Answer = button;
            FireDialogClose(true);
        }
    }
}
