namespace Phx.Components.UI.VmControls.Common.Web
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Infrastructure;
    using Phx.Components.UI.Dialogs.Common;
    using Phx.Translation;

    /// <summary>
    /// Interaction logic for WebControl.xaml
    /// </summary>
    public partial class WebControl : UserControl, IDisposable
    {
        /// <summary>
        /// Routed commands whose CanExecute and Executed handlers are defined below, for stepping
        /// back and forward in the browser history and opening the current page outside the
        /// control.
        /// </summary>
        public static RoutedCommand GoBackwardCommand = new RoutedCommand();
        public static RoutedCommand GoForewardCommand = new RoutedCommand();
        public static RoutedCommand GoToBrowserCommand = new RoutedCommand();
        private readonly WebBrowser browser;

        private bool disposed;
        /// <summary>
        /// Set only after a navigation is started, so it stays null until the first successful
        /// Navigate call.
        /// </summary>
        private string currentUrl;

        public WebControl()
        {
            this.InitializeComponent();
            this.browser = new WebBrowser();

            // Runs before any page loads so that script error dialogs are muted from the start.
            this.SuppressscriptErrors(true);
            this.Navigate(HelpUriBuilder.ToDefault());
            this.browser.Navigating += this.OnBrowserOnNavigating;
            // This static event holds a reference to the control. Cleanup and Dispose detach it.
            TranslationManager.LanguageChanged += this.OnLanguageChanged;
            this.browserHost.Content = this.browser;
        }

        /// <summary>
        /// Uses reflection to reach the WebBrowser's private ActiveX object and set its Silent
        /// property; if the field or the object is not found, nothing is changed.
        /// </summary>
        private void SuppressscriptErrors(bool hide)
        {
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi != null)
            {
                object browser = fi.GetValue(this.browser);
                if (browser != null)
                {
                    browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { hide });
                }
            }
        }

        /// <summary>
        /// Detaches both handlers so the static language event no longer keeps this control alive.
        /// </summary>
        public void Cleanup()
        {
            this.browser.Navigating -= this.OnBrowserOnNavigating;
            TranslationManager.LanguageChanged -= this.OnLanguageChanged;
        }

        /// <summary>
        /// The debug message box appears only for users who hold the DebugHelp right.
        /// </summary>
        public void Navigate2Default()
        {
            if (AccessSecurity.IsRightGranted(SecurityRights.DebugHelp))
            {
                PhxMessageBox.Show("Default: " + HelpUriBuilder.ToDefault());
            }

            // This method checks the default file itself and returns if it is missing, which stops
            // Navigate from calling back into Navigate2Default in an endless loop.
            string uri = HelpUriBuilder.ToDefault();

            // check if file exists
            if (uri.StartsWith("file://"))
            {
                string file = uri.Substring(7);
                int pos = file.IndexOf('?');
                if (pos > 0)
                {
                    file = file.Substring(0, pos);
                }

                pos = file.IndexOf('#');
                if (pos > 0)
                {
                    file = file.Substring(0, pos);
                }

                if (!File.Exists(file))
                {
                    return;
                }
            }

            this.Navigate(uri);
        }

        /// <summary>
        /// The initial flag suppresses the debug message box for a first, automatic navigation.
        /// </summary>
        public void Navigate2Topic(HelpTopicId topic, bool initial = false)
        {
            if (AccessSecurity.IsRightGranted(SecurityRights.DebugHelp) && !initial)
            {
                PhxMessageBox.Show($"Id: {topic} (0x{(int)topic:X})");
            }

            this.Navigate(HelpUriBuilder.ToTopic(topic));
        }

        public void Navigate2Message(IEvidenceMessageData message)
        {
            if (true /* message.ShortSign != EvidenceIndex.EvidenceKEXMarkerMessage &&
                message.ShortSign != EvidenceIndex.EvidenceOptEditInf - other version: EvidenceMessageKind holds no marker or optional-edit kinds */)
            {
                // Example: a ShortSign worth 0x1000 plus MessageCode 5 gives 0x1005, which the
                // debug box shows in hex.
                int fullMessageCode = (int)message.ShortSign + message.MessageCode;

                string strMessageParameters = message.GetParametersForUri();

                if (AccessSecurity.IsRightGranted(SecurityRights.DebugHelp))
                {
                    PhxMessageBox.Show(new StringBuilder().AppendFormat("0x{0:X}", fullMessageCode) + "\n" + strMessageParameters);
                }

                // The parameterless overload is used when the message supplies no parameters.
                if (string.IsNullOrEmpty(strMessageParameters))
                {
                    this.Navigate(HelpUriBuilder.ToMessage(fullMessageCode));
                }
                else
                {
                    this.Navigate(HelpUriBuilder.ToMessage(fullMessageCode, strMessageParameters));
                }
            }
        }

        private void OnBrowserOnNavigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        /// <summary>
        /// Only local file URLs are rewritten; other URLs keep their current page when the language
        /// changes.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // only if we are using local file uri
            if (this.currentUrl != null && this.currentUrl.StartsWith("file://"))
            {
                // Points just past "lang=" and swaps the two characters there for the current
                // language, so "...?lang=en" becomes "...?lang=de" when the current language is
                // "de".
                int pos = this.currentUrl.IndexOf("lang=", StringComparison.Ordinal) + 5;
                this.currentUrl = this.currentUrl.Remove(pos, 2);
                this.currentUrl = this.currentUrl.Insert(pos, TranslationManager.CurrentLanguage);

                this.Navigate(this.currentUrl);
            }
        }

        /// <summary>
        /// Empty or null URLs are ignored and leave currentUrl unchanged.
        /// </summary>
        private void Navigate(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            // check if file exists
            if (url.StartsWith("file://"))
            {
                string file = url.Substring(7);
                int pos = file.IndexOf('?');
                if (pos > 0)
                {
                    file = file.Substring(0, pos);
                }

                pos = file.IndexOf('#');
                if (pos > 0)
                {
                    file = file.Substring(0, pos);
                }

                // A missing local file redirects to the default page instead of loading an error
                // page.
                if (!File.Exists(file))
                {
                    this.Navigate2Default();
                    return;
                }
            }

            // currentUrl is recorded only after the browser has been told to navigate.
            this.browser.Navigate(url);
            this.currentUrl = url;
        }

        private void GoBackwardCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returns false while the browser is missing, so the command cannot fire on a null
            // browser.
            e.CanExecute = this.browser != null && this.browser.CanGoBack;
        }

        private void GoBackwardCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.browser.GoBack();
        }

        private void GoForewardCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.browser != null && this.browser.CanGoForward;
        }

        private void GoForewardCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.browser.GoForward();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Detaches the language handler and disposes the browser; disposed is set only on this
        /// path, so repeated calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                TranslationManager.LanguageChanged -= this.OnLanguageChanged;
                this.browser.Dispose();
                this.disposed = true;
            }
        }

        private void GoToBrowserCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Does nothing until some page has been loaded.
        /// </summary>
        private void GoToBrowserCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.currentUrl))
            {
                ProcessStarter.StartBrowser(this.currentUrl);
            }
        }
    }
}
