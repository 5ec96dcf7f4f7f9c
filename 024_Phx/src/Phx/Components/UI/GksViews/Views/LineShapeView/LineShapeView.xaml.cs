/*
 * Code-behind for a line shape view built on UserControlBase; all of its content comes from the
 * paired XAML.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.GksViews.Views.LineShapeView
{
    /// <summary>
    /// Interaction logic for LineShapeView.xaml
    /// </summary>
    public partial class LineShapeView : UserControlBase
    {
        #region Constructors

        public LineShapeView()
        {
            // Must run first in the constructor, because it creates the named XAML elements and
            // their bindings.
            InitializeComponent();
        }

        #endregion
    }
}
