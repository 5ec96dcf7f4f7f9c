using System.Windows.Controls;

namespace Phx.Components.UI.YcDebugView.Common.Resources
{
    /// <summary>
    /// Control for link in tooltip.
    /// </summary>
    public partial class BitmapLinkControl : Grid
    {
        #region Constructor
       
        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapLinkControl"/> class.
        /// </summary>
        public BitmapLinkControl()
        {
            // Loads the XAML layout; this grid is the link shown inside the tooltip.
            this.InitializeComponent();
        }

        #endregion Constructor
  
    }
}
