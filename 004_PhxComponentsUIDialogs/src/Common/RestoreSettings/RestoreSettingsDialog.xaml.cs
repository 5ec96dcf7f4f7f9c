/*
 * Window for the restore-settings dialog. The constructor builds the XAML, makes a
 * RestoreSettingsDialogViewModel its DataContext, runs InitViewModel, then sizes and positions the
 * window. The four Restore flags and RestoreFilePath only forward to that view model, so callers
 * read the user's choices through the dialog itself.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.Dialogs.Common.RestoreSettings
{
    /// <summary>Interaktionslogik für RestoreSettingsDialog.xaml</summary>
    public partial class RestoreSettingsDialog : DialogBase, IRestoreSettingsDialog
    {
        private RestoreSettingsDialogViewModel viewModel;
        /// <summary>Initialisiert eine neue Instanz der <see cref="RestoreSettingsDialog"/> Klasse.</summary>
        public RestoreSettingsDialog()
            : base()
        {
            this.InitializeComponent();


            // The view model is assigned and bound before InitViewModel runs, so the XAML bindings
            // already resolve against this instance.
            this.viewModel = new RestoreSettingsDialogViewModel();
            this.DataContext = this.viewModel;

            this.InitViewModel();

            // Sizing comes before MoveIntoView, so the position check works on the final window
            // size.
            this.SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        public bool RestoreCustomerRepository
        {
            get
            {
                return this.viewModel.RestoreCustomerRepository;
            }
        }
        public bool RestoreLayouts
        {
            get
            {
                return this.viewModel.RestoreLayouts;
            }
        }
        public bool RestoreMachines
        {
            get
            {
                return this.viewModel.RestoreMachines;
            }
        }
        public bool RestoreReports
        {
            get
            {
                return this.viewModel.RestoreReports;
            }
        }
        

        public string RestoreFilePath
        {
            get
            {
                return this.viewModel.RestoreFilePath;
            }
            set
            {
                // The guard leaves the view model untouched when the same path is assigned again.
                if (this.viewModel.RestoreFilePath != value)
                {
                    this.viewModel.RestoreFilePath = value;
                }
            }
        }
    }
}
