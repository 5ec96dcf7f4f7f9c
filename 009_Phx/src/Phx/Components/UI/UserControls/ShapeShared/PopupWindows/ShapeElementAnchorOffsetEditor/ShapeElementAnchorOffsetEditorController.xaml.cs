/*
 * A static controller that keeps at most one anchor offset editor open. Show closes any previous
 * editor, opens a new window owned by the main window and remembers the edited shape element.
 * Close cleans up the view model, closes the window and forgets the element. The two static fields
 * are the only shared state, and GetPopupContent returns the remembered element.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.ShapeElementAnchor;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor
{
    //*********************************************************************************************

    #region Class ShapeElementAnchorOffsetEditorController

    public static class ShapeElementAnchorOffsetEditorController
    {
        //*****************************************************************************************

        #region Variables

        private static ShapeElementAnchorOffsetEditorWindow ShapeElementAnchorOffsetEditorWindow;
        /// <summary>
        /// Set by Show and cleared by Close, so it is null when no editor has been opened or the
        /// last one was closed.
        /// </summary>
        private static IShapeElementDataViewModel ShapeElementDataViewModel;

        #endregion Variables

        //*****************************************************************************************

        #region Methods

        public static void Close()
        {
            if (ShapeElementAnchorOffsetEditorWindow == null)
            {
                return;
            }

            // Cleanup runs only when the DataContext is this editor's view model type.
            if (ShapeElementAnchorOffsetEditorWindow.DataContext is ShapeElementAnchorOffsetEditorViewModel viewModel)
            {
                viewModel.Cleanup();
            }

            ShapeElementAnchorOffsetEditorWindow.Close();
            ShapeElementDataViewModel = null;
        }

        public static IShapeElementDataViewModel GetPopupContent()
        {
            return ShapeElementDataViewModel;
        }

        public static void Show(IShapeElementDataViewModel shapeElementDataViewModel, IShapeElementAnchorViewModel shapeElementAnchorViewModel, bool isHorizontal, bool isVertical)
        {
            // Closing first replaces an open editor rather than stacking a second one, and gives
            // the old view model its Cleanup.
            Close();

            // As an owned window it stays in front of the main window and closes with it.
            ShapeElementAnchorOffsetEditorWindow = new ShapeElementAnchorOffsetEditorWindow() {
                                                                        Owner = Application.Current.MainWindow
                                                                    };

            ShapeElementDataViewModel = shapeElementDataViewModel;

            var shapeMarkOffsetEditorViewModel = new ShapeElementAnchorOffsetEditorViewModel(shapeElementDataViewModel, 
                                                                                             shapeElementAnchorViewModel,
                                                                                             isHorizontal,
                                                                                             isVertical);

            ShapeElementAnchorOffsetEditorWindow.DataContext = shapeMarkOffsetEditorViewModel;
            // Runs after DataContext is assigned, so the window's initialisation sees this view
            // model.
            ShapeElementAnchorOffsetEditorWindow.InitViewModel();
            ShapeElementAnchorOffsetEditorWindow.Show();
        }

        #endregion Methods
    }

    #endregion Class ShapeElementAnchorOffsetEditorController
}
