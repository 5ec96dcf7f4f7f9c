/*
 * Holds the state of the export template dialog: a checkable entry for every value of
 * SetupTemplateItem, and the single patterns of a project, one of which is chosen. Init must be
 * called with the project first. Until then SinglePatterns is empty and the chosen pattern is
 * null. The caller reads the checked items through GetSetupTemplateItemsToExport. OK stays
 * disabled while no entry is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.ExportTemplate
{
    /// <summary>
    /// One check box per setup template item (all checked at first) and the project's single
    /// patterns (the first one chosen). OK needs at least one checked item.
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Dialog_ExportTemplate)]
    public class ExportTemplateDialogViewModel : DialogViewModelBase
    {
        private ISinglePatternDataViewModel singlePatternDataViewModel;

        /// <summary>
        /// Built once per dialog from every enum value in declaration order. Each entry starts
        /// checked, so an untouched dialog exports every item.
        /// </summary>
        public List<ExportTemplateItemViewModel> Items { get; } = Enum.GetValues<SetupTemplateItem>().Select(item => new ExportTemplateItemViewModel(item)).ToList();

        public IReadOnlyList<ISinglePatternDataViewModel> SinglePatterns { get; private set; } = Array.Empty<ISinglePatternDataViewModel>();

        public ISinglePatternDataViewModel SinglePatternDataViewModel
        {
            get => singlePatternDataViewModel;
            set
            {
                // Setting the pattern that is already chosen raises no change notification.
                if (SinglePatternDataViewModel != value)
                {
                    singlePatternDataViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // A project without a pattern collection gives an empty list instead of null, so the
            // binding and FirstOrDefault below still work. The list is a copy taken now, so later
            // changes to the collection do not show here.
            SinglePatterns = patternProjectDataViewModel.PatternCollectionViewModel?.AllSinglePatternCollection.ToList() ?? new List<ISinglePatternDataViewModel>();
            // The private setter raises nothing by itself, so the list change is announced here,
            // before the selection that refers to it.
            OnPropertyChanged(() => SinglePatterns);
            // An empty list leaves the chosen pattern null.
            SinglePatternDataViewModel = SinglePatterns.FirstOrDefault();
        }

        /// <summary>
        /// Keeps the order of Items, which is the enum order. Returns an empty list when nothing is
        /// checked.
        /// </summary>
        public List<SetupTemplateItem> GetSetupTemplateItemsToExport() => Items.Where(item => item.IsChecked).Select(item => item.Item).ToList();

        /// <summary>
        /// Returns false once every box is cleared, so OK cannot run with nothing to export.
        /// </summary>
        protected override bool OnOkCommandCanExecute(object obj) => Items.Any(item => item.IsChecked);
    }

    /// <summary>
    /// A setup template item of the export dialog and whether it is exported.
    /// </summary>
    public class ExportTemplateItemViewModel : BindingBase
    {
        private bool isChecked = true;

        public ExportTemplateItemViewModel(SetupTemplateItem item)
        {
            Item = item;
        }

        public SetupTemplateItem Item { get; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (IsChecked != value)
                {
                    isChecked = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
