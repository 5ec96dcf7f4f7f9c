/*
 * Code-behind for the new shape sizes dialog window. Init builds a NewShapeSizesDialogViewModel
 * from a shape collection view model and sets it as the DataContext. It then restores the window's
 * stored position, size and state from IInterProcessData, and closing the window stores them back.
 * Selecting an entry in the sizes list scrolls it into view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.Dialogs.Shape.NewShapeSizes
{
    public partial class NewShapeSizesDialog : DialogBase, INewShapeSizesDialog
    {
        public NewShapeSizesDialog()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Null when the base view model is not a NewShapeSizesDialogViewModel.
        /// </summary>
        public new NewShapeSizesDialogViewModel ViewModel => base.ViewModel as NewShapeSizesDialogViewModel;

        #endregion

        #region Methods

        public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // DataContext is set before InitViewModel runs, and the stored placement is applied
            // before SizeToScreen and MoveIntoView are called.
            var viewModel = new NewShapeSizesDialogViewModel(shapeCollectionViewModel);
            DataContext = viewModel;
            InitViewModel();
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        #endregion

        #region Save and load dialog size

        private void SaveDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetNewShapeSizesDialogPosition(this.GetPositionSizeAndWindowsState());
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stores the final placement so that the next Init can restore it.
            SaveDialogSize();
            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var positions = interProcessData.GetNewShapeSizesDialogPosition();
            // Any exception from applying the stored values is ignored, so Init still continues
            // with SizeToScreen and MoveIntoView.
            try
            {
                this.SetPositionSizeAndWindowsState(positions);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each selection change in the list scrolls the newly selected item into view.
            SizesListBox.SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            SizesListBox.ScrollIntoView(SizesListBox.SelectedItem);
        }
    }
}
