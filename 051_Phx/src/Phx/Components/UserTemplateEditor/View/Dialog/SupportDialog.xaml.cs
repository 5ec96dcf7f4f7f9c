/*
 * A support window whose hyperlinks open their target in the system's default handler.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Phx.Components.UserTemplateEditor.View.Dialog
{
    /// <summary>
    /// Interaction logic for SupportDialog.xaml
    /// </summary>
    public partial class SupportDialog : Window
    {
        #region Constructors

        public SupportDialog()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var uri = e.Uri.AbsoluteUri;
            // UseShellExecute must be true for a URL to open on .NET Core, where it defaults to
            // false. The returned process is discarded.
            _ = Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
        #endregion
    }
}
