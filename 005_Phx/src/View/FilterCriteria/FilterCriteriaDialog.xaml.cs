/*
 * Code-behind for the filter criteria window. The constructor only sizes the window and moves it
 * into view. Init must be called before the window is shown: it creates the view model from the
 * categories and the owning upload view model, then binds it.
 */
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.Business;
using Phx.ViewModel.FilterCriteria;
using Phx.ViewModel.UploadToPatternShop;
using Phx.Translation;

namespace Phx.View.FilterCriteria
{
    public partial class FilterCriteriaDialog
    {
        #region Members

        private FilterCriteriaDialogViewModel viewModel;

        #endregion

        #region Ctors and Dtor

        public FilterCriteriaDialog()
        {
            InitializeComponent();

            this.SizeToScreen();

            WindowPositionHelper.MoveIntoView(this);
        }

        public void Init(List<FilterCriteriaCategory> filterCriteriaCategories, UploadToPatternShopDialogViewModel uploadToPatternShopDialogViewModel)
        {
            // InitViewModel is called only after DataContext holds the new view model.
            this.viewModel = new FilterCriteriaDialogViewModel(filterCriteriaCategories, uploadToPatternShopDialogViewModel);
            this.DataContext = this.viewModel;
            InitViewModel();
        }

        #endregion
    }
}
