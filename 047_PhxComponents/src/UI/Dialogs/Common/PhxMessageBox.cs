namespace Phx.Components.UI.Dialogs.Common
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;

    using Phx.Components.Infrastructure;

    /// <summary>
    /// Creates instances of the cps <see cref="MessageBox"/> object.
    /// </summary>
    public static class PhxMessageBox
    {
        /// <summary>
        /// Displays a window that presents information to the user.
        /// </summary>
        /// <param name="messageBoxText">The text to be displayed.</param>
        /// <returns>A <see cref="MessageBoxResult"/> value that specifies which message box button was selected by the user.</returns>
        public static MessageBoxResult Show(string messageBoxText)
        {
            // The current process name serves as caption whenever no caption is passed.
            return Show(messageBoxText, Process.GetCurrentProcess().ProcessName, MessageBoxButton.OK, MessageBoxImage.None, false);
        }

        /// <summary>
        /// Displays a window that displays information and gets a result from the user, using the specified caption message text.
        /// </summary>
        /// <param name="messageBoxText">The text to be displayed.</param>
        /// <param name="caption">The string text to display in the title bar of the message box.</param>
        /// <returns>A <see cref="MessageBoxResult"/> value that specifies which message box button was selected by the user.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, false);
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/> and specifying the caption of the window and the information message displayed to the user.
        /// </summary>
        /// <param name="messageBoxText">A <see langword="String" /> that specifies the text to display.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None, false);
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/>, a type of <see cref="MessageBoxImage"/>, specifying the information message to display to the user.
        /// </summary>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(messageBoxText, Process.GetCurrentProcess().ProcessName, button, image, false);
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/>, a type of <see cref="MessageBoxImage"/>, specifying the information message and the caption to display to the user.
        /// </summary>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(messageBoxText, caption, button, image, false);
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/>, a type of <see cref="MessageBoxImage"/>, specifying the information message, caption and resizable to display to the user.
        /// </summary>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <param name="isResizable">A <see langword="Boolean"/> value that specifies if the message box is resizable.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image, bool isResizable)
        {
            // OK is only a starting value; both branches below overwrite it with the dialog's
            // answer.
            var result = MessageBoxResult.OK;

            // A message box must be shown on the UI thread; other threads block here in Invoke
            // until the user closes the dialog.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        // The box is resolved through dependency injection on the UI thread as
                        // well, so the implementation is only ever used from that thread.
                        result = DependencyInjectionFactory.GetInstance<IPhxMessageBox>().Show(messageBoxText, caption, button, image, isResizable);
                    }));
            }
            else
            {
                result = DependencyInjectionFactory.GetInstance<IPhxMessageBox>().Show(messageBoxText, caption, button, image, isResizable);
            }

            return result;
        }
    }
}
