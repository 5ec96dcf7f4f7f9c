using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Microsoft.Win32;
using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Common;

/// <summary>
/// Static entry point for message boxes that the user can suppress; a remembered answer is returned
/// without showing anything.
/// </summary>
public static class PhxSuppressibleMessageBox
{
	public enum MessageBoxName
	{
		UpdateRasterShape_MessageBoxContent_NoSelection = 0,
		UpdateRasterShape_MessageBoxContent_NoSearchCriteriaDefined = 1,
		ResizeStateFromShape_MessageBoxText_ShapeTooBig = 2,
		SystemCheck_HwAccelerationNotEnabled = 3,
		LoadModule_TemplateLoadedSuccessful = 4
	}

	/// <summary>
	/// One stored entry per message box, serialized as a list into the inter-process data;
	/// IsChecked marks the box as suppressed and Result is the answer to replay.
	/// </summary>
	public class SerializableSuppressibleMessageBox
    {
        #region Members
        public MessageBoxName MessageBoxName { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public bool IsChecked { get; set; }
        public MessageBoxResult Result { get; set; } 
        #endregion
    }

    /// <summary>
    /// Returns true only when a stored entry for this name exists and is checked; result stays None
    /// in every other case.
    /// </summary>
    public static bool GetValue(MessageBoxName name, out MessageBoxResult result)
    {
        result = MessageBoxResult.None;
        string? suppressiblePhxMessageBoxSuppressedMessageBoxes = DependencyInjectionFactory
            .GetInstance<IInterProcessData>()
            .GetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2();
        // Nothing has been stored yet, so no box is suppressed.
        if (suppressiblePhxMessageBoxSuppressedMessageBoxes is null)
        {
            return false;
        }

        // Data that fails to deserialize is treated like an empty list, so the box is shown again
        // rather than throwing.
        var retrievedMessages = suppressiblePhxMessageBoxSuppressedMessageBoxes.TryDeserializeObject<List<SerializableSuppressibleMessageBox>>();
        if (retrievedMessages is null)
        {
            retrievedMessages = new List<SerializableSuppressibleMessageBox>();
        }

        // If two entries share a name, the first one wins.
        var item = retrievedMessages.FirstOrDefault(x => x.MessageBoxName == name);
        if (item is not {IsChecked: true})
        {
            return false;
        }

        result = retrievedMessages.First(x => x.MessageBoxName == name).Result;
        return retrievedMessages.First(x => x.MessageBoxName == name).IsChecked;
    }

    /// <summary>
    ///     Displays the suppressible MessageBox.
    /// </summary>
    /// <param name="messageBoxText">A <see cref="string" /> that specifies the text to display.</param>
    /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user.</returns>
    public static MessageBoxResult Show(MessageBoxName name, string messageBoxText) =>
        Show(name, messageBoxText, Process.GetCurrentProcess().ProcessName);

    /// <summary>
    ///     Displays the suppressible MessageBox.
    /// </summary>
    /// <param name="messageBoxText">A <see cref="string" /> that specifies the text to display.</param>
    /// <param name="caption">A <see cref="string" /> that specifies the title bar caption to displayed.</param>
    /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user.</returns>
    public static MessageBoxResult Show(MessageBoxName name, string messageBoxText, string caption) =>
        Show(name, messageBoxText, caption, MessageBoxButton.OK);

    /// <summary>
    ///     Displays the suppressible MessageBox.
    /// </summary>
    /// <param name="messageBoxText">A <see cref="string" /> that specifies the text to display.</param>
    /// <param name="caption">A <see cref="string" /> that specifies the title bar caption to displayed.</param>
    /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
    /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user.</returns>
    public static MessageBoxResult Show(MessageBoxName name, string messageBoxText, string caption, MessageBoxButton button) =>
        Show(name, messageBoxText, caption, button, MessageBoxImage.None);

    /// <summary>
    ///     Displays the suppressible MessageBox.
    /// </summary>
    /// <param name="messageBoxText">A <see cref="string" /> that specifies the text to display.</param>
    /// <param name="caption">A <see cref="string" /> that specifies the title bar caption to displayed.</param>
    /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
    /// <param name="image">
    ///     A <see cref="MessageBoxImage" /> value that specifies the icon to display.
    /// </param>
    /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user.</returns>
    public static MessageBoxResult Show(MessageBoxName name, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image) =>
        Show(name, messageBoxText, caption, button, image, false);

    /// <summary>
    ///     Displays the suppressible MessageBox.
    /// </summary>
    /// <param name="messageBoxText">A <see cref="string" /> that specifies the text to display.</param>
    /// <param name="caption">A <see cref="string" /> that specifies the title bar caption to displayed.</param>
    /// <param name="button">A <see cref="MessageBoxButton" /> value that specifies which button or buttons to display.</param>
    /// <param name="image">
    ///     A <see cref="MessageBoxImage" /> value that specifies the icon to display.
    /// </param>
    /// <param name="isResizable">Specifies whether the message box can be resized.</param>
    /// <returns>A <see cref="MessageBoxResult" /> value that specifies which message box button is clicked by the user.</returns>
    public static MessageBoxResult Show(
        MessageBoxName name,
        string messageBoxText,
        string caption,
        MessageBoxButton button,
        MessageBoxImage image,
        bool isResizable)
    {
        // A suppressed box never reaches the UI; the stored answer is returned directly, even when
        // called from a worker thread.
        if (GetValue(name, out MessageBoxResult result))
        {
            return result;
        }

        // The dialog must be created on the UI dispatcher thread; when already there, it is shown
        // directly to avoid a blocking Invoke.
        if (ApplicationSettings.UIDispatcher.CheckAccess())
        {
            return DependencyInjectionFactory
                .GetInstance<IPhxSuppressibleMessageBox>()
                .Show(name, messageBoxText, caption, button, image, isResizable);
        }

        // The OK default is only returned if the invoked delegate did not assign a result; Invoke
        // blocks until the dialog closes.
        MessageBoxResult tmpResult = MessageBoxResult.OK;
        ApplicationSettings.UIDispatcher.Invoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
                tmpResult = DependencyInjectionFactory
                    .GetInstance<IPhxSuppressibleMessageBox>()
                    .Show(name, messageBoxText, caption, button, image, isResizable)));

        return tmpResult;
    }
}
