namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DisplayParameterConfigurationControl.xaml
    /// </summary>
    public partial class DisplayParameterConfigurationControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayParameterConfigurationControl"/> class.
        /// </summary>
        public DisplayParameterConfigurationControl()
        {
            // The XAML parts of this display option editor only exist after this call, so no other
            // code should come ahead of it.
            this.InitializeComponent();
        }

        #endregion
    }
}
