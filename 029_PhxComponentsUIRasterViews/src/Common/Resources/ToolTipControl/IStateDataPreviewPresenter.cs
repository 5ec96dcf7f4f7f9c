using phdpds = Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.Common.Resources.ToolTipControl
{
    /// <summary>
    /// interface for state data preview
    /// </summary>
    internal interface IStateDataPreviewPresenter
    {
        /// <summary>
        /// Gets the state data to show in preview.
        /// </summary>
        /// <returns>the state data to show in preview</returns>
        phdpds.IStateDataBase GetPreviewStateData();
    }
}
