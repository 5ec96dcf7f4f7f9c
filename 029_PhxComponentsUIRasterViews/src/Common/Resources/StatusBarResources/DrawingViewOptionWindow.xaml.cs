namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

using Phx.Components.UI.BasicControls.BaseClasses;


public partial class DrawingViewOptionWindow
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DrawingViewOptionWindow"/> class.
    /// </summary>
    public DrawingViewOptionWindow()
    {
        // The XAML parts of this options window only exist after this call, so keep it first.
        this.InitializeComponent();
    }

    #endregion
}
