namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources;

using Phx.Components.UI.BasicControls.BaseClasses;


public partial class DisplayParameterEditorWindow
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DisplayParameterEditorWindow"/> class.
    /// </summary>
    public DisplayParameterEditorWindow()
    {
        // The XAML parts of this editor window only exist after this call, so keep it first.
        this.InitializeComponent();
    }

    #endregion
}
