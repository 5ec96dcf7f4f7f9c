/*
 * Code-behind for the anchor offset editor window; its constructor only loads the XAML, and the
 * controller sets the owner and DataContext, runs InitViewModel and shows the window.
 */
using System.CodeDom.Compiler;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor
{
    //*********************************************************************************************

    #region Class ShapeElementAnchorOffsetEditorWindow

    /// <summary>
    /// Interaction logic for ShapeElementAnchorOffsetEditorWindow.xaml
    /// </summary>
    public partial class ShapeElementAnchorOffsetEditorWindow
    {
        //*****************************************************************************************

        #region Constructor

        public ShapeElementAnchorOffsetEditorWindow()
        {
            InitializeComponent();
        }

        #endregion
    }

    #endregion
}
