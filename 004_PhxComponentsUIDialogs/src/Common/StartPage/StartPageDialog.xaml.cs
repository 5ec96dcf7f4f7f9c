using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.StartPage;

namespace Phx.Components.UI.Dialogs.Common.StartPage
{
    /// <summary>
    /// The start page window (declared nowhere; the main application's start asks for
    /// <see cref="IStartPageDialog"/> when started without a file): it hosts 048's start page over
    /// <see cref="StartPageControlViewModel"/> and closes when the start page asks to.
    /// </summary>
    public partial class StartPageDialog : DialogBase, IStartPageDialog
    {
        public StartPageDialog()
        {
            InitializeComponent();
            var viewModel = new StartPageControlViewModel();
            viewModel.RequestClose += OnRequestClose;
            StartPage.DataContext = viewModel;
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            (StartPage.DataContext as StartPageControlViewModel)?.Cleanup();
            base.OnClosed(e);
        }
    }
}
