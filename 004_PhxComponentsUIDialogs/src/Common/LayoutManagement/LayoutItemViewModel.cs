/*
 * Pairs one layout configuration entry with the layout management dialog's view model that owns
 * it, and tracks whether that entry's name is being edited; of its properties, only the renaming
 * flag can change and raise a notification.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.Layout;

namespace Phx.Components.UI.Dialogs.Common.LayoutManagement
{
    /// <summary>
    /// One layout of the layout management dialog: the layout configuration entry it shows and
    /// whether its name is being edited.
    /// </summary>
    public class LayoutItemViewModel : BindingBase
    {
        private bool isRenamingActive;

        public LayoutItemViewModel(ILayoutConfigurationItemViewModel layoutConfigurationItemViewModel, LayoutManagementDialogViewModel parentViewModel)
        {
            LayoutConfigurationItemViewModel = layoutConfigurationItemViewModel;
            ParentViewModel = parentViewModel;
        }

        public ILayoutConfigurationItemViewModel LayoutConfigurationItemViewModel { get; }

        public LayoutManagementDialogViewModel ParentViewModel { get; }

        public bool IsRenamingActive
        {
            get { return isRenamingActive; }
            set
            {
                // Comparing first means setting the same value again raises no notification, so
                // bound views refresh only when renaming really starts or ends.
                if (isRenamingActive != value)
                {
                    isRenamingActive = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
