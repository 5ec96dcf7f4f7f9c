using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDescription;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.ShapeGradingDescription
{
    /// <summary>
    /// The description (information) of a grading shape (declared nowhere; written from its
    /// callers, the grading ribbon's information command and KnitExplorer's grading shape item):
    /// it shows 048's description view over the shape collection; the caller saves the collection
    /// when the dialog was closed with OK.
    /// </summary>
    public partial class ShapeGradingDescriptionDialog : DialogBase, IShapeGradingDescriptionDialog
    {
        private ShapeGradingDescriptionDialogViewModel viewModel;

        public ShapeGradingDescriptionDialog()
        {
            InitializeComponent();
        }

        public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            viewModel = new ShapeGradingDescriptionDialogViewModel(new ShapeGradingDescriptionViewModel(shapeCollectionViewModel));
            DataContext = viewModel;
            InitViewModel();
        }

        public override void Cleanup()
        {
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }
    }

    public class ShapeGradingDescriptionDialogViewModel : DialogViewModelBase
    {
        public ShapeGradingDescriptionDialogViewModel(ShapeGradingDescriptionViewModel descriptionViewModel)
        {
            DescriptionViewModel = descriptionViewModel;
            // Key chosen in the family of the description's texts (ShapeGradingDescription_Label_*).
            Title = TranslationManager.Translation["ShapeGradingDescription_Title"].ToString();
        }

        public ShapeGradingDescriptionViewModel DescriptionViewModel { get; }

        public override void Cleanup()
        {
            DescriptionViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
