/*
 * Ribbon window for the sequence editor that creates its own view model as DataContext, moves
 * itself into the visible screen area, and shuts the whole application down once it closes.
 */
using System;
using System.Windows;
using Lanvemex;
using ActiproSoftware.Windows.Controls.Ribbon;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.ViewModel;
using Window = ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow;

namespace Phx.View
{
    public partial class SequenceEditorDialog : RibbonWindow
    {
        private SequenceEditorDialogViewModel viewModel;

        public SequenceEditorDialog()
        {
            this.InitializeComponent();
            this.viewModel = new SequenceEditorDialogViewModel();

            this.DataContext = this.viewModel;

            WindowPositionHelper.MoveIntoView(this);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Closing this window ends the application even if other windows are still open.
            App.Current.Shutdown();
        }
    }
}
