/*
 * Lets the user tick filter criteria and pushes the ticked subset back to the upload view model
 * that opened the dialog. The category list shown is that view model's own list, passed in by
 * reference. Apply builds new category objects that hold only the checked items and hands them
 * over through RefreshSelectedFilterCriteria. OnOk itself returns false.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Collections.Generic;
using Phx.ViewModel.UploadToPatternShop;

namespace Phx.ViewModel.FilterCriteria
{
    public class FilterCriteriaDialogViewModel : DialogViewModelBase
    {
        #region Members

        /// <summary>
        /// Holds the subset built by Apply and starts empty.
        /// </summary>
        private List<FilterCriteriaCategory> selectedFilterCriteriaCategories = new List<FilterCriteriaCategory>();

        #endregion

        #region Properties

        public string Title { get; }

        public List<FilterCriteriaCategory> FilterCriteriaCategories { get; }

        public List<FilterCriteriaCategory> SelectedFilterCriteriaCategories
        {
            get => this.selectedFilterCriteriaCategories;
            set
            {
                // object.Equals compares List references here, so assigning the same instance
                // raises no change notification.
                if (Equals(value, this.SelectedFilterCriteriaCategories))
                {
                    return;
                }

                this.selectedFilterCriteriaCategories = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionRibbonCommand ApplyCommand { get; }

        public UploadToPatternShopDialogViewModel UploadToPatternShopDialogViewModel { get; }

        #endregion

        #region Ctors and Dtor

        public FilterCriteriaDialogViewModel(List<FilterCriteriaCategory> filterCriteriaCategories, UploadToPatternShopDialogViewModel uploadToPatternShopDialogViewModel)
        {
            this.Title = Phx.Translation.TranslationManager.Translation["UploadToPatternShop_FilterCriteria"].ToString();

            this.ApplyCommand = new ActionRibbonCommand(this.OnApplyCommandExecute);
            
            this.FilterCriteriaCategories = filterCriteriaCategories;
            this.UploadToPatternShopDialogViewModel = uploadToPatternShopDialogViewModel;
        }

        #endregion

        #region Protected Methods

        protected override bool OnOk()
        {
            return false;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            return true;
        }

        #endregion

        #region Private Methods

        private void OnApplyCommandExecute()
        {
            // The list is cleared and refilled in place, so its setter is bypassed and no change
            // notification is raised for it.
            this.SelectedFilterCriteriaCategories.Clear();

            // Each source category is copied with only its checked items. For example, category A
            // with x checked and y unchecked becomes a new A holding a copy of x. A category with
            // nothing checked is dropped by the count check below.
            foreach (var categories in this.FilterCriteriaCategories)
            {
                FilterCriteriaCategory category = new FilterCriteriaCategory
                {
                    FilterCriteriaItems = new List<FilterCriteriaItem>(),
                    Name = categories.Name
                };
                foreach (var filterItem in categories.FilterCriteriaItems)
                {
                    if (filterItem.IsChecked)
                    {
                        FilterCriteriaItem newItem = new FilterCriteriaItem
                        {
                            IsChecked = true,
                            Name = filterItem.Name,
                            GroupId = filterItem.GroupId
                        };
                        category.FilterCriteriaItems.Add(newItem);
                    }
                }

                if (category.FilterCriteriaItems.Count > 0)
                {
                    this.SelectedFilterCriteriaCategories.Add(category);
                }
            }

            // The upload view model keeps its own ToList copy, so a later Clear here does not
            // change what it holds.
            this.UploadToPatternShopDialogViewModel.RefreshSelectedFilterCriteria(this.SelectedFilterCriteriaCategories);
        }
        #endregion
    }
}
