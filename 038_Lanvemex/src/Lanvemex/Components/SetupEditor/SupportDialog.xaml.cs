using System.Windows;

namespace Phx.Components.SetupEditor
{
    /// <summary>
    /// The setup editor's support window, which its main window's support command opens with the
    /// main window view model as data context (declared nowhere; the plainest window).
    /// </summary>
    public partial class SupportDialog : Window
    {
        public SupportDialog()
        {
            InitializeComponent();
        }
    }
}
