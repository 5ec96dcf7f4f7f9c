/*
 * Keeps at most one knitting range placement editor open, held in static state. Show closes any
 * previous window, stores the data view model, wraps it in a new editor view model and shows a
 * window owned by the application's main window. Close cleans up that view model, clears the
 * stored data view model and closes the window. GetPopupContent returns the stored data view
 * model, or null once Close has run.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor
{
    public static class KnittingRangePlacementEditorController
    {
        private static IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; set; }
        private static KnittingRangePlacementEditorWindow KnittingRangePlacementEditorWindow { get; set; }

        /// <summary>
        /// Returns without effect when no window has been created yet.
        /// </summary>
        public static void Close()
        {
            if (KnittingRangePlacementEditorWindow == null)
                return;

            if (KnittingRangePlacementEditorWindow.DataContext is KnittingRangePlacementEditorViewModel vm)
                vm.Cleanup();

            KnittingRangePlacementDataViewModel = null;
            KnittingRangePlacementEditorWindow.Close();
        }

        public static IKnittingRangePlacementDataViewModel GetPopupContent()
        {
            return KnittingRangePlacementDataViewModel;
        }

        public static void Show(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            // Closing first means a second Show replaces the open editor instead of opening
            // another one.
            Close();

            KnittingRangePlacementEditorWindow = new KnittingRangePlacementEditorWindow
            {
                Owner = System.Windows.Application.Current.MainWindow
            };

            KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;

            KnittingRangePlacementEditorViewModel vm = new KnittingRangePlacementEditorViewModel(knittingRangePlacementDataViewModel);
            
            // DataContext is assigned before InitViewModel and Show, so the window already has its
            // view model when these run.
            KnittingRangePlacementEditorWindow.DataContext = vm;
            KnittingRangePlacementEditorWindow.InitViewModel();

            KnittingRangePlacementEditorWindow.Show();
        }
    }
}
