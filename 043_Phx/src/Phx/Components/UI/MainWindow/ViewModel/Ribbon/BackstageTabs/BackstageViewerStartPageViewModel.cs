/*
 * View model for the ribbon's backstage start page, tied to a help topic. It only exposes the
 * recent view model and the parent ribbon it receives, and both are fixed at construction.
 */
#region allowed using

using Phx.Components.UI.BasicControls.BaseClasses;

#endregion allowed using

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.BackstageTabs
{
    [HelpTopic(HelpTopicId.Control_RibbonBackstageStartpage)]
    public class BackstageViewerStartPageViewModel : BindingBase
    {
        public BackstageViewerRecentViewModel BackstageViewerRecentViewModel { get; }
        public RibbonViewModelBase ParentViewModel { get; }

        /// <summary>
        /// Both values are stored as given and never checked.
        /// </summary>
        public BackstageViewerStartPageViewModel(BackstageViewerRecentViewModel backstageViewerRecentViewModel, RibbonViewModelBase ribbonViewModelBase)
        {
            BackstageViewerRecentViewModel = backstageViewerRecentViewModel;
            ParentViewModel = ribbonViewModelBase;
        }
    }
}
