using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.Dialogs.Shape.ResizeShape
{
    /// <summary>
    /// The window that scales one shape (declared nowhere; the grading view's resize command asks
    /// for <see cref="IResizeShapeDialog"/>): it shows <see cref="ResizeShapeDialogViewModel"/>.
    /// </summary>
    public partial class ResizeShapeDialog : DialogBase, IResizeShapeDialog
    {
        public ResizeShapeDialog()
        {
            InitializeComponent();
        }

        public void Init(ISingleShapeDataViewModel singleShapeViewModel)
        {
            DataContext = new ResizeShapeDialogViewModel(singleShapeViewModel);
            InitViewModel();
        }
    }
}
