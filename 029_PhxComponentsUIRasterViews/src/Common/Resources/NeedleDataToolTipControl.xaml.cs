/*
 * Code-behind for a tooltip control defined in XAML. Its constructor only calls
 * InitializeComponent to load the declared elements.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für NeedleDataToolTipControl.xaml
    /// </summary>
    public partial class NeedleDataToolTipControl
    {
        #region Constructors

        public NeedleDataToolTipControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
