/*
 * Code-behind for the dialog that adds a new shape size. Init creates the view model from the
 * shape collection, the reference size and the insert direction, and binds it. It then restores
 * the window geometry stored in the shared inter-process data and fits it to the screen. When the
 * dialog closes, OnClosed writes the current geometry back to the same store, so the next dialog
 * opens where this one was left.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSize
{
    /// <summary>
    ///     Interaktionslogik für NewShapeSizeDialog.xaml
    /// </summary>
    public partial class NewShapeSizeDialog : DialogBase, INewShapeSizeDialog
    {
        [SuppressMessage("CodeMetric", "com.optiva.codemetrix.plugins.codemetrix.GeneratedCodeAnalysis:InitializeComponent()", Justification = "datei ist generiert")]
        public NewShapeSizeDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called after construction and before the dialog is shown, because the data
        /// context exists only from here on. Stored geometry is applied before SizeToScreen and
        /// MoveIntoView, so a size or position saved on a larger or detached monitor is pulled back
        /// into the visible area.
        /// </summary>
        public void Init(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel referenceShapeSize, bool isInsertBefore)
        {
            var dataViewModel = new NewShapeSizeDialogViewModel(shapeCollectionViewModel, referenceShapeSize, isInsertBefore);
            DataContext = dataViewModel;

            InitViewModel();
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        private void SaveDialogSize()
        {
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            data.SetNewShapeSizeDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        protected override void OnClosed(EventArgs e)
        {
            // Saved before base.OnClosed runs, while the window still reports its final position,
            // size and state.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var position = data.GetNewShapeSizeDialogPosition();
            // Stored geometry that cannot be applied is only written to debug output, so the
            // dialog still opens with its default size instead of failing.
            try
            {
                this.SetPositionSizeAndWindowsState(position);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.Print("Wrong positions: " + position + "Exception: " + ex);
            }
        }
    }
}
