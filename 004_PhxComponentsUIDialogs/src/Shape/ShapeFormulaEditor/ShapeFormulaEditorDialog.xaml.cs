using System;
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Shape.ShapeFormulaEditor;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

namespace Phx.Components.UI.Dialogs.Shape.ShapeFormulaEditor
{
    /// <summary>
    /// The formula editor window (declared nowhere; the main window's formula editor service opens
    /// it modeless through <see cref="IShapeFormulaEditorDialog"/>): it hosts the view of 048's
    /// <see cref="ShapeFormulaEditorController"/>; OK saves the expression and closes only when the
    /// save succeeds.
    /// </summary>
    public partial class ShapeFormulaEditorDialog : DialogBase, IShapeFormulaEditorDialog
    {
        private readonly ShapeFormulaEditorController controller = new ShapeFormulaEditorController();

        public ShapeFormulaEditorDialog()
        {
            InitializeComponent();
            Editor.Content = controller.View;
        }

        public void Init(ITableItemFormulaViewModel tableItemFormulaViewModel) => controller.Init(tableItemFormulaViewModel);

        public void Init(ITableItemDimensioningViewModel tableItemDimensioningViewModel) => controller.Init(tableItemDimensioningViewModel);

        public void Init(IShapeCollectionViewModel shapeCollectionViewModel) => controller.Init(shapeCollectionViewModel);

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (controller.CommitFormulaExpression())
            {
                ExitState = DialogExitState.Ok;
                Close();
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            controller.Cleanup();
        }
    }
}
