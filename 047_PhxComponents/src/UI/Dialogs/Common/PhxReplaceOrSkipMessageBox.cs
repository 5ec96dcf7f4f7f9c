namespace Phx.Components.UI.Dialogs.Common
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;

    using Phx.Components.Infrastructure;

    /// <summary>
    /// Displays a message box with replace or skip text as buttons. Designed to be used with merge actions.
    /// </summary>
    public static class PhxReplaceOrSkipMessageBox
    {
        /// <summary>
        /// A delegate type is required because a lambda cannot capture an out parameter, so the
        /// call is made through this delegate into a local.
        /// </summary>
        private delegate MessageBoxResult Del(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image, bool isResizable = false);

        private static MessageBoxResult MessageBoxShow(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image, bool isResizable = false)
        {
            return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, caption, button, image, isResizable);
        }

        /// <summary>
        /// Displays a window that presents information to the user.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">The text to be displayed.</param>
        /// <returns>A <see cref="MessageBoxResult"/> value that specifies which message box button was selected by the user.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText)
        {
            // On the UI thread the out value is passed straight through to the message box
            // implementation.
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, Process.GetCurrentProcess().ProcessName, MessageBoxButton.OK, MessageBoxImage.None, false);
            }
            else
            {
                // The out parameter must be assigned before it can be copied into the local that
                // the lambda captures.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                // Lambdas cannot use out parameters, so the result flag is written to this local
                // inside Invoke and copied out afterwards.
                var temp = forAllConflicts;
                // Invoke is synchronous, so temp and result hold the user's answer once it
                // returns.
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, Process.GetCurrentProcess().ProcessName, MessageBoxButton.OK, MessageBoxImage.None, false);
                    }));
                // Copies the flag captured on the UI thread back into the caller's out parameter.
                forAllConflicts = temp;

                return result;
            }
        }

        /// <summary>
        /// Displays a window that displays information and gets a result from the user, using the specified caption message text. Designed to be used with merge actions.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">The text to be displayed.</param>
        /// <param name="caption">The string text to display in the title bar of the message box.</param>
        /// <returns>A <see cref="MessageBoxResult"/> value that specifies which message box button was selected by the user.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, string caption)
        {
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, false);
            }
            else
            {
                // Same pattern as the single-text overload: assign the out value, capture a local,
                // block in Invoke, then copy back.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                var temp = forAllConflicts;
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, false);
                    }));
                forAllConflicts = temp;

                return result;
            }
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/> and specifying the caption of the window and the information message displayed to the user. Designed to be used with merge actions.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">A <see langword="String" /> that specifies the text to display.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button)
        {
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, caption, button, MessageBoxImage.None, false);
            }
            else
            {
                // Same pattern as the single-text overload: assign the out value, capture a local,
                // block in Invoke, then copy back.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                var temp = forAllConflicts;
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, caption, button, MessageBoxImage.None, false);
                    }));
                forAllConflicts = temp;

                return result;
            }
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/> and a type of <see cref="MessageBoxImage"/>, specifying the information message to display to the user. Designed to be used with merge actions.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, MessageBoxButton button, MessageBoxImage image)
        {
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, Process.GetCurrentProcess().ProcessName, button, image, false);
            }
            else
            {
                // Same pattern as the single-text overload; the caption defaults to the process
                // name.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                var temp = forAllConflicts;
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, Process.GetCurrentProcess().ProcessName, button, image, false);
                    }));
                forAllConflicts = temp;

                return result;
            }
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/>, a type of <see cref="MessageBoxImage"/>, specifying the information message and the caption to display to the user. Designed to be used with merge actions.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, caption, button, image, false);
            }
            else
            {
                // Same pattern as the single-text overload: assign the out value, capture a local,
                // block in Invoke, then copy back.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                var temp = forAllConflicts;
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, caption, button, image, false);
                    }));
                forAllConflicts = temp;

                return result;
            }
        }

        /// <summary>
        /// Displays a window that gets a result from the user, using a type of <see cref="MessageBoxButton"/>, a type of <see cref="MessageBoxImage"/>, specifying the information message, caption and resizable to display to the user. Designed to be used with merge actions.
        /// </summary>
        /// <param name="forAllConflicts">If reoccurring conflicts should be handled with the selected result button, the flag is set to <see langword="true"/>, and to <see langword="false"/> otherwise.</param>
        /// <param name="messageBoxText">A <see langword="String" /> representing a message to display in a message box.</param>
        /// <param name="caption">A <see langword="String" /> that specifies the title bar caption to display.</param>
        /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
        /// <param name="image">A <see cref="MessageBoxImage" /> value that specifies the icon to display.</param>
        /// <param name="isResizable">A <see langword="Boolean"/> value that specifies if the message box is resizable.</param>
        /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user. <see langword="Yes" /> is returned if the user clicks an OK button.</returns>
        public static MessageBoxResult Show(out bool forAllConflicts, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image, bool isResizable)
        {
            if (ApplicationSettings.UIDispatcher.CheckAccess())
            {
                return DependencyInjectionFactory.GetInstance<IPhxReplaceOrSkipMessageBox>().Show(out forAllConflicts, messageBoxText, caption, button, image, isResizable);
            }
            else
            {
                // Same pattern as the other overloads; here isResizable is forwarded instead of
                // fixed to false.
                forAllConflicts = false;
                var show = (Del)MessageBoxShow;
                var result = MessageBoxResult.OK;
                var temp = forAllConflicts;
                ApplicationSettings.UIDispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                        result = show(out temp, messageBoxText, caption, button, image, isResizable);
                    }));
                forAllConflicts = temp;

                return result;
            }
        }
    }
}
