/*
 * Code-behind for a markup-defined display parameter control. The constructor only calls
 * InitializeComponent to create the elements declared in XAML.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DisplayParameterControl.xaml
    /// </summary>
    public partial class DisplayParameterControl
    {
        #region Constructors

        public DisplayParameterControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
