/*
 * Backstage view model that stores the ribbon view model passed to its constructor and exposes it
 * read-only for binding.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.BackstageTabs
{
    [HelpTopic(HelpTopicId.StartNew)]
    public class BackstageViewerNewViewModel : BindingBase
    {
        public BackstageViewerNewViewModel(RibbonViewModelBase ribbonViewModelBase)
        {
            ParentViewModel = ribbonViewModelBase;
        }

        /// <summary>
        /// Set only in the constructor and never null-checked, so it holds whatever the caller
        /// passed, including null.
        /// </summary>
        public RibbonViewModelBase ParentViewModel { get; }
    }
}
