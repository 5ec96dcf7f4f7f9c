using System;

using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Pattern.Argyle
{
    public partial class ArgyleConfigurationDialog : DialogBase
    {
        public ArgyleConfigurationDialog()
        {
            InitializeComponent();
            // Here the view model is assigned after InitializeComponent, so bindings re-evaluate
            // once it is set.
            DataContext = new ArgyleConfigurationDialogViewModel();
            InitViewModel();

            // The saved size has to be applied before SizeToScreen and MoveIntoView, so that a
            // stored size or position that no longer fits the screen gets corrected.
            LoadDialogSize();

            // now call this method, the dialog content are loaded first
            SizeToScreen();

            // Move the dialog into visible area
            WindowPositionHelper.MoveIntoView(this);
        }

        public ArgyleConfigurationDialogViewModel ViewModel
        {
            get { return DataContext as ArgyleConfigurationDialogViewModel; }
        }

        /// <summary>
        /// Document switches leave this dialog unchanged.
        /// </summary>
        public void DocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel) { }

        protected override void OnClosed(EventArgs e)
        {
            // The size is stored under this dialog's own entry, separate from ArgyleDialog's.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            // Load position, size and windows state of last opend dialog or window (if exist).
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetArgyleConfigurationDialog());
        }

        private void SaveDialogSize()
        {
            // save position, size and windows state to InterProcessData to be able to set the window's position, size and windows state when opening the next time. 
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetArgyleConfigurationDialog(this.GetPositionSizeAndWindowsState());
        }
    }
}
