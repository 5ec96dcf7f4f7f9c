using System.Windows.Controls;

namespace Phx.Components.DxfImport.MainWindow.View.BackstageTabs
{
    /// <summary>
    /// Interaction logic for BackstageViewerRecent.xaml
    /// </summary>
    public partial class BackstageViewerRecent : Border
    {
        #region Interface

        #region Ctrs

        /// <summary>
        /// Initializes a new instance of the <see cref="BackstageViewerRecent"/> class.
        /// </summary>
        public BackstageViewerRecent()
        {
            // All content comes from the XAML; the constructor only builds it.
            InitializeComponent();
        }

        #endregion
        #endregion
    }
}
