/*
 * Code-behind for the login window: the constructor builds and binds its own view model, and
 * password edits are forwarded to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.ViewModel.UploadToPatternShop;

namespace Phx.View.UploadToPatternShop
{
    public partial class LogInToUploadToPatternShopDialog
    {
        #region Members

        private LogInToUploadToPatternShopDialogViewModel viewModel;

        #endregion

        #region Ctors and Dtor

        public LogInToUploadToPatternShopDialog()
        {
            InitializeComponent();

            this.viewModel = new LogInToUploadToPatternShopDialogViewModel();
            this.DataContext = this.viewModel;
            InitViewModel();

            this.SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be data-bound, so each
        /// change is copied into the view model by hand. A sender of any other type is ignored.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox != null)
            {
                this.viewModel.Password = passwordBox.Password;
            }
        }

        #endregion
    }
}
