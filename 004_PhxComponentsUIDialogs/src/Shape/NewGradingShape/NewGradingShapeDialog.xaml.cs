using System.Windows;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.VmControls.Shape.NewGradingShape;

namespace Phx.Components.UI.Dialogs.Shape.NewGradingShape
{
    /// <summary>
    /// The new grading shape window (declared nowhere; the main start and the grading configuration
    /// ask for <see cref="INewGradingShapeDialog"/>): the shape type list of 048's
    /// <see cref="NewGradingShapeControlViewModel"/> and the name the caller gives the shape; OK
    /// applies the chosen type and closes only when that succeeds.
    /// </summary>
    public partial class NewGradingShapeDialog : DialogBase, INewGradingShapeDialog
    {
        public NewGradingShapeDialog()
        {
            InitializeComponent();
        }

        private NewGradingShapeControlViewModel ControlViewModel => DataContext as NewGradingShapeControlViewModel;

        public IShapeCollection ShapeData => ControlViewModel?.ShapeData;

        public string ProjectName => ProjectNameBox.Text;

        public void Init(IShapeCollection shapeData, bool useAsAdjustShapeType)
        {
            DataContext = new NewGradingShapeControlViewModel(shapeData, useAsAdjustShapeType);
            ProjectNameBox.Text = shapeData.MetaData.Name;
        }

        public override void Cleanup()
        {
            ControlViewModel?.Cleanup();
            base.Cleanup();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (ControlViewModel.ApplyData())
            {
                ExitState = DialogExitState.Ok;
                Close();
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
