using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.Dialogs.Shape.MultiStepNarrowingDistances
{
    /// <summary>
    /// The window of the multi-step narrowing distances (declared nowhere; the shape line
    /// attributes ask for <see cref="IMultiStepNarrowingDistancesDialog"/>): it shows
    /// <see cref="MultiStepNarrowingDistancesDialogViewModel"/>. The caller sets the title.
    /// </summary>
    public partial class MultiStepNarrowingDistancesDialog : DialogBase, IMultiStepNarrowingDistancesDialog
    {
        public MultiStepNarrowingDistancesDialog()
        {
            InitializeComponent();
        }

        public void Init(ITableItemShapeLineViewModel shapeLineTableItemViewModel)
        {
            DataContext = new MultiStepNarrowingDistancesDialogViewModel(shapeLineTableItemViewModel);
            InitViewModel();
        }
    }
}
