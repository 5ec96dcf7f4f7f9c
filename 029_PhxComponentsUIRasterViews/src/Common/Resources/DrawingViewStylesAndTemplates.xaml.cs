namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows;

    public partial class DrawingViewStylesAndTemplates
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawingViewStylesAndTemplates"/> class.
        /// </summary>
        public DrawingViewStylesAndTemplates()
        {
        }

        #endregion
    }
}
