#region Using

using System.Windows.Controls;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Resources
{
    /// <summary>
    ///     DebugOutputPanel-class
    /// </summary>
    public partial class DebugOutputPanel : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DebugOutputPanel" /> class.
        /// </summary>
        public DebugOutputPanel()
        {
            // Loads the XAML part of the panel, which declares no content.
            InitializeComponent();
        }
    }
}
