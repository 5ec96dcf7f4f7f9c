/*
 * Backs the login dialog. Ok is enabled only when the username and password are both non-empty.
 * The credentials are checked against the pattern shop, and on success they are stored in the
 * shared inter-process data that the application reads at startup.
 */
using System;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Text;

namespace Phx.ViewModel.UploadToPatternShop
{
    public class LogInToUploadToPatternShopDialogViewModel : DialogViewModelBase
    {
        #region Members
        
        private bool incorrectCredentials;
        private string password = string.Empty;

        #endregion

        #region Properties

        public string Title { get; }

        public string Username { get; set; }

        public string Password
        {
            get => this.password;
            set => this.password = value;
        }

        /// <summary>
        /// The setter raises a change notification even when the value is unchanged, so setting
        /// true a second time still notifies the view.
        /// </summary>
        public bool IncorrectCredentials
        {
            get => this.incorrectCredentials;
            set
            {
                if (this.IncorrectCredentials != value)
                {
                    this.incorrectCredentials = value;
                }
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Ctors and Dtor

        public LogInToUploadToPatternShopDialogViewModel()
        {
            this.Title = "Login";
        }

        #endregion

        #region Protected Methods

        protected override bool OnOk()
        {
            // Credentials are stored only after the shop accepts them. The password is stored as
            // Base64 of its UTF-8 bytes, the form App decodes on the next start. On rejection,
            // IncorrectCredentials is set and false is returned.
            if (DependencyInjectionFactory.GetInstance<IPatternShop>().CheckUserExists(this.Username, this.Password))
            {
                this.InterProcessData.SetUploadToPatternShopUsername(this.Username);
                this.InterProcessData.SetUploadToPatternShopPassword(Convert.ToBase64String(Encoding.UTF8.GetBytes(this.Password)));
                return true;
            }

            this.IncorrectCredentials = true;
            return false;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            if (!string.IsNullOrEmpty(this.Username) && !string.IsNullOrEmpty(this.Password))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
