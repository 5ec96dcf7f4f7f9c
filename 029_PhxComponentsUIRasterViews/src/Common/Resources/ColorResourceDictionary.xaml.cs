/*
 * Code-behind for a resource dictionary. Its constructor is empty and does not call
 * InitializeComponent, so the class adds no behaviour of its own.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ColorResources.xaml
    /// </summary>
    public partial class ColorResourceDictionary : ResourceDictionary
    {
        #region Constructors

        public ColorResourceDictionary()
        {
        }

        #endregion
    }
}
