/*
 * Code-behind for the upload window. The constructor only sizes the window and moves it into view.
 * Init, which callers invoke before ShowDialog, creates the view model from the upload data and
 * the title and binds it as DataContext.
 */
using System.Windows.Controls;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Helper;
using Phx.ViewModel.UploadToPatternShop;

namespace Phx.View.UploadToPatternShop
{
    public partial class UploadToPatternShopDialog
    {
        #region Members

        private UploadToPatternShopDialogViewModel viewModel;

        #endregion

        #region Ctors and Dtor

        public UploadToPatternShopDialog()
        {
            InitializeComponent();

            this.SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        public void Init(UploadInfo uploadInfo, string title)
        {
            this.viewModel = new UploadToPatternShopDialogViewModel(uploadInfo, title);
            this.DataContext = this.viewModel;
            InitViewModel();
        }

        #endregion
    }
}
