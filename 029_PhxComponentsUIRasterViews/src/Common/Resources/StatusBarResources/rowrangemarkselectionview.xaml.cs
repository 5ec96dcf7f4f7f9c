/*
 * Code-behind for the row range mark selection view. Its constructor only loads the markup.
 */
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.ResourcesAndDefinitions.DrawingToolReaderElementStatus;
using Phx.Components.UI.RasterViews.ViewModels.DesignProjectControl;

namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

/// <summary>
///     Interaction logic for RowRangeMarkSelectionView.xaml
/// </summary>
public partial class RowRangeMarkSelectionView
{
    #region Constructors and Destructors

    /// <summary>
    /// Named elements from the markup become available once InitializeComponent returns.
    /// </summary>
    public RowRangeMarkSelectionView()
    {
        this.InitializeComponent();
    }

    #endregion
}
