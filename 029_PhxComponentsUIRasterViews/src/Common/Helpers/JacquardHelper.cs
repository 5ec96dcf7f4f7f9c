using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    /// <summary>
    /// The open jacquard table commands of the raster views.
    /// </summary>
    internal static class JacquardHelper
    {
        /// <summary>
        /// Shows the jacquard table tool window and scrolls to and selects the given item (null
        /// selects none), as the form mark and border colour tables are opened from the views.
        /// </summary>
        internal static void OpenJacquardTableAndSelectItem(DrawingViewViewModelBase drawingViewViewModelBase, ITableItemJacquardViewModel jacquardToSelect)
        {
            var toolWindowJacquardViewModel = drawingViewViewModelBase.ApplicationService?.ToolWindowManagerService?.ToolWindowJacquardViewModel;
            if (toolWindowJacquardViewModel == null)
            {
                return;
            }

            toolWindowJacquardViewModel.Show();
            toolWindowJacquardViewModel.ScrollAndSelectedItem(jacquardToSelect);
        }
    }
}
