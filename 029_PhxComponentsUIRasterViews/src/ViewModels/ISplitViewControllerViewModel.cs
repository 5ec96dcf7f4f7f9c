using System.Windows;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    /// <summary>
    /// splitterview derived viewmodel interface
    /// </summary>
    public interface ISplitViewControllerViewModel
    {
        /// <summary>
        /// sets the PatternView mode side by side if true, otherwise on top of each other
        /// </summary>
        bool IsSplitViewVerticalMode { get; set; }
        /// <summary>
        /// View model of the second (right) pattern view of the split view; null when none exists.
        /// </summary>
        PatternViewViewModel? PatternViewViewModel_Right { get; }
    }
}
