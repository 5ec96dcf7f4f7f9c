/*
 * Shows a WPF message box with translated buttons, a system icon and a "don't show again" check
 * box, and returns the clicked button as a MessageBoxResult. The second Show overload first asks
 * PhxSuppressibleMessageBox.GetValue whether an entry exists for the box's name; if one does, it
 * returns without opening the window. When the check box is ticked and the user clicks Yes or No,
 * the handler loads the JSON list of entries from IInterProcessData, adds one for this name if it
 * is absent, marks it checked and writes the list back. The handlers persist the name, title and
 * text that Show stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.TMessageBox
{
    public partial class TSuppressibleMessageBox : Window, IPhxSuppressibleMessageBox
    {
        /// <summary>
        /// Sets the translated captions and starts with only OK visible and no icon; Show later
        /// replaces both through DisplayButtons and DisplayImage.
        /// </summary>
        public TSuppressibleMessageBox()
        {
            this.InitializeComponent();
            buttonOk.Content = TranslationManager.Translation["Dialogs_TMessageBox_TextOk"].ToString();
            buttonCancel.Content = TranslationManager.Translation["Dialogs_TMessageBox_TextCancel"].ToString();
            buttonYes.Content = TranslationManager.Translation["Dialogs_TMessageBox_TextYes"].ToString();
            buttonNo.Content = TranslationManager.Translation["Dialogs_TMessageBox_TextNo"].ToString();
            HideMessageBoxCheckBox.Content = TranslationManager.Translation["SuppressibleMessageBox_DontShowAgain"].ToString();

            this.imageMessageBox.Visibility = Visibility.Collapsed;

            this.DisplayButtons(MessageBoxButton.OK);
        }

        #region IMessageBox Members
        /// <summary>
        /// display the messagebox
        /// </summary>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false)
        {
            // The main window becomes the owner only when it exists and is visible, so the box
            // stays above it; otherwise the box opens without an owner.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                this.Owner = Application.Current.MainWindow;
            }
            this.Title = caption;
            this.messageTextBlock.Text = messageBoxText;
            if (isResizable)
            {
                ResizeMode = ResizeMode.CanResize;
            }

            // OnLoaded removes itself after running, so the handler added on each Show call runs
            // once per showing.
            this.Loaded += this.OnLoaded;

            this.DisplayImage(icon);
            this.DisplayButtons(button);

            if (false) // other version: ApplicationSettings.ApplicationKind == ApplicationKind.Developer (no such kind here)
            {
                Result = MessageBoxResult.No; //NRS-86628: simulate user click No
            }
            else
            {
                // ShowDialog blocks until a button handler or the title bar closes the window.
                // Closing without a button leaves Result at its default, MessageBoxResult.None.
                this.ShowDialog();
            }
            return Result;
        }
        #endregion

        /// <summary>
        /// display the messagebox
        /// </summary>
        public MessageBoxResult Show(PhxSuppressibleMessageBox.MessageBoxName name, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool isResizable = false)
        {
            // These three values are kept only so the Yes and No handlers can build a persisted
            // entry; with the first Show overload they stay at their defaults.
            MessageBoxName = name;
            MessageBoxTitle = caption;
            MessageBoxText = messageBoxText;

            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                this.Owner = Application.Current.MainWindow;
            }
            this.Title = caption;
            this.messageTextBlock.Text = messageBoxText;
            if (isResizable)
            {
                ResizeMode = ResizeMode.CanResize;
            }

            this.Loaded += this.OnLoaded;

            this.DisplayImage(icon);
            this.DisplayButtons(button);

            if (false) // other version: ApplicationSettings.ApplicationKind == ApplicationKind.Developer (no such kind here)
            {
                Result = MessageBoxResult.No; //NRS-86628: simulate user click No
            }
            else
            {
                // When an entry is found, the window is not shown and the call returns
                // MessageBoxResult.None instead of a button result.
                bool entryFound = PhxSuppressibleMessageBox.GetValue(MessageBoxName, out MessageBoxResult result);
                if (entryFound == false)
                {
                    this.ShowDialog();
                }
                else
                {
                    Result = MessageBoxResult.None;
                }
            }
            return Result;
        }

        /// <summary>
        /// Set by the button handlers just before Close; Show returns it after ShowDialog.
        /// </summary>
        private MessageBoxResult Result { get; set; }

        private PhxSuppressibleMessageBox.MessageBoxName MessageBoxName { get; set; }

        private string MessageBoxTitle { get; set; }

        public string MessageBoxText { get; set; }

        /// <summary>
        /// Chooses the visible buttons and the one to focus on load. OK, and any value not listed,
        /// falls to the default branch, which shows OK alone. Cancel appears only for OKCancel and
        /// YesNoCancel, and the focused button is always OK or Yes.
        /// </summary>
        private void DisplayButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    this.buttonOk.Visibility = Visibility.Visible;
                    this.buttonToFocus = this.buttonOk;
                    this.buttonCancel.Visibility = Visibility.Visible;
                    this.buttonYes.Visibility = Visibility.Collapsed;
                    this.buttonNo.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    this.buttonYes.Visibility = Visibility.Visible;
                    this.buttonToFocus = this.buttonYes;
                    this.buttonNo.Visibility = Visibility.Visible;
                    this.buttonOk.Visibility = Visibility.Collapsed;
                    this.buttonCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.buttonYes.Visibility = Visibility.Visible;
                    this.buttonToFocus = this.buttonYes;
                    this.buttonNo.Visibility = Visibility.Visible;
                    this.buttonCancel.Visibility = Visibility.Visible;
                    this.buttonOk.Visibility = Visibility.Collapsed;
                    break;
                default:
                    this.buttonOk.Visibility = Visibility.Visible;
                    this.buttonToFocus = this.buttonOk;
                    this.buttonYes.Visibility = Visibility.Collapsed;
                    this.buttonNo.Visibility = Visibility.Collapsed;
                    this.buttonCancel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Assigned by DisplayButtons and focused once in OnLoaded.
        /// </summary>
        private FrameworkElement buttonToFocus;

        /// <summary>
        /// Focus is set in Loaded rather than in Show, because the buttons are only part of a live
        /// visual tree once the window has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.buttonToFocus?.Focus();
            this.Loaded -= this.OnLoaded;
        }

        /// <summary>
        /// Maps the requested image to a system icon. Because the enum shares values, Exclamation
        /// falls into the Warning case, Stop and Hand into the Error case, and Information into the
        /// Asterisk case. None and any other value fall back to the information icon, so an icon is
        /// always shown once Show runs.
        /// </summary>
        private void DisplayImage(MessageBoxImage image)
        {
            System.Drawing.Icon icon;
            switch (image)
            {
                case MessageBoxImage.Warning:
                    icon = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxImage.Error:
                    icon = System.Drawing.SystemIcons.Hand;
                    break;
                case MessageBoxImage.Asterisk:
                    icon = System.Drawing.SystemIcons.Information;
                    break;
                case MessageBoxImage.Question:
                    icon = System.Drawing.SystemIcons.Question;
                    break;
                default:
                    icon = System.Drawing.SystemIcons.Information;
                    break;
            }
            this.imageMessageBox.Source = ToImageSource(icon);
            this.imageMessageBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only this handler clears Application.MainWindow. WPF makes the first window created the
        /// main window, so a box opened before any other window would otherwise stay registered as
        /// main after it closes.
        /// </summary>
        private void OnButtonClickOk(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            if (Application.Current.MainWindow == this)
            {
                Application.Current.MainWindow = null;
            }
            this.Close();
        }

        /// <summary>
        /// Cancel and OK never write a suppression entry, even with the check box ticked; only Yes
        /// and No do.
        /// </summary>
        private void OnButtonClickCancel(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// With the check box ticked, this records the box's name in the shared JSON list before
        /// closing with Yes. For example, with an empty store the list becomes one entry with
        /// IsChecked false and Result Yes and is written; that entry is then set to IsChecked true
        /// and written again. If an entry for the name already exists, only its IsChecked is set to
        /// true, and its stored Result and text stay as they were.
        /// </summary>
        private void OnButtonClickYes(object sender, RoutedEventArgs e)
        {
            if (HideMessageBoxCheckBox.IsChecked == true)
            {
                IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
                string suppressedMessageBoxesAsJson = interProcessData.GetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2();

                // With no stored JSON at all, the list starts out empty.
                if (suppressedMessageBoxesAsJson == null)
                {
                    suppressedMessageBoxesAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(new List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>());
                }

                // Once the null check below has run, the list is never null, so the All, Any and
                // First calls that follow always have a list to work on.
                List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox> suppressedMessageBoxes =
                    suppressedMessageBoxesAsJson.TryDeserializeObject<List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>>();

                // current version does not suppress any messageboxes, yet
                if (suppressedMessageBoxes == null)
                {
                    suppressedMessageBoxes = new List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>();
                }

                // add messagebox unless it already exists
                bool newEntryRequiresPersisting = suppressedMessageBoxes.All(x => x.MessageBoxName != this.MessageBoxName);
                if (newEntryRequiresPersisting)
                {
                    PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox messageBox = new PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox()
                    {
                        MessageBoxName = this.MessageBoxName,
                        Title = this.MessageBoxTitle,
                        Content = this.MessageBoxText,
                        IsChecked = false,
                        Result = MessageBoxResult.Yes
                    };

                    suppressedMessageBoxes.Add(messageBox);

                    string suppressedMessageBoxesAsJsonNew = Newtonsoft.Json.JsonConvert.SerializeObject(suppressedMessageBoxes);
                    interProcessData.SetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2(suppressedMessageBoxesAsJsonNew);
                }

                // This check is true on every path here, because the block above adds the entry
                // whenever it was missing. First therefore always finds a match, and the first
                // matching entry is the one marked.
                bool messageBoxWasAlreadySuppressed = suppressedMessageBoxes.Any(x => x.MessageBoxName == this.MessageBoxName);
                if (messageBoxWasAlreadySuppressed)
                {
                    suppressedMessageBoxes.First(x => x.MessageBoxName == this.MessageBoxName).IsChecked = true;
                    string suppressedMessageBoxesAsJsonNew = Newtonsoft.Json.JsonConvert.SerializeObject(suppressedMessageBoxes);
                    interProcessData.SetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2(suppressedMessageBoxesAsJsonNew);
                }
            }

            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Same flow as the Yes handler, except that a newly added entry stores Result No. An
        /// existing entry keeps its earlier Result and only becomes checked.
        /// </summary>
        private void OnButtonClickNo(object sender, RoutedEventArgs e)
        {
            if (HideMessageBoxCheckBox.IsChecked == true)
            {
                IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
                string suppressedMessageBoxesAsJson = interProcessData.GetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2();

                if (suppressedMessageBoxesAsJson == null)
                {
                    suppressedMessageBoxesAsJson = Newtonsoft.Json.JsonConvert.SerializeObject(new List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>());
                }

                List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox> suppressedMessageBoxes =
                    suppressedMessageBoxesAsJson.TryDeserializeObject<List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>>();

                // current version does not suppress any messageboxes, yet
                if (suppressedMessageBoxes == null)
                {
                    suppressedMessageBoxes = new List<PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox>();
                }

                bool newEntryRequiresPersisting = suppressedMessageBoxes.All(x => x.MessageBoxName != this.MessageBoxName);

                // add messagebox entry to required persisted messageboxes unless it already exists
                if (newEntryRequiresPersisting)
                {
                    PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox messageBox = new PhxSuppressibleMessageBox.SerializableSuppressibleMessageBox()
                    {
                        MessageBoxName = MessageBoxName,
                        Title = MessageBoxTitle,
                        Content = MessageBoxText,
                        IsChecked = false,
                        Result = MessageBoxResult.No
                    };

                    suppressedMessageBoxes.Add(messageBox);
                    string suppressedMessageBoxesAsJsonNew = Newtonsoft.Json.JsonConvert.SerializeObject(suppressedMessageBoxes);
                    interProcessData.SetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2(suppressedMessageBoxesAsJsonNew);
                }

                bool messageBoxWasAlreadySuppressed = suppressedMessageBoxes.Any(x => x.MessageBoxName == this.MessageBoxName);
                if (messageBoxWasAlreadySuppressed)
                {
                    suppressedMessageBoxes.First(x => x.MessageBoxName == this.MessageBoxName).IsChecked = true;
                    string suppressedMessageBoxesAsJsonNew = Newtonsoft.Json.JsonConvert.SerializeObject(suppressedMessageBoxes);
                    interProcessData.SetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2(suppressedMessageBoxesAsJsonNew);
                }
            }

            this.Result = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Turns the icon's native handle into a WPF bitmap; Int32Rect.Empty takes the whole icon
        /// at its own size.
        /// </summary>
        private ImageSource ToImageSource(System.Drawing.Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
