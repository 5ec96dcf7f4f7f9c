/*
 * Code-behind for the shape mark offset editor window, with a plain constructor and one that
 * places the window beside a given point.
 */
using System.Windows;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor
{
    //*********************************************************************************************

    #region Class ShapeMarkOffsetEditorWindow

    /// <summary>
    /// Interaction logic for ShapeMarkOffsetEditorWindow.xaml
    /// </summary>
    public partial class ShapeMarkOffsetEditorWindow
    {
        //*****************************************************************************************

        #region Constructor

        public ShapeMarkOffsetEditorWindow()
        {
            InitializeComponent();
        }

        public ShapeMarkOffsetEditorWindow(Point startupPosition)
        {
            InitializeComponent();

            // The window's top-left lands 80 units above and 10 to the right of the point, so
            // (200, 400) gives Left 210, Top 320.
            Top = startupPosition.Y - 80;
            Left = startupPosition.X + 10;
        }

        #endregion
    }

    #endregion
}
