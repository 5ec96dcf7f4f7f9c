using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.GoreKnittingOptions;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.GoreKnittingOptions
{
    /// <summary>
    /// The gore knitting options of a shape line (declared nowhere; written from its caller, the
    /// shape line attributes' "gore knitting options" command, which opens it modally and cleans it
    /// up after): it shows 048's gore knitting options control for the line, whose view model
    /// writes each change into the line's gore data itself, so the dialog only closes.
    /// </summary>
    public partial class GoreKnittingOptionsDialog : DialogBase, IGoreKnittingOptionsDialog
    {
        private readonly GoreKnittingOptionsControl optionsControl = new GoreKnittingOptionsControl();
        private bool isInitialized;

        public GoreKnittingOptionsDialog()
        {
            InitializeComponent();
        }

        public void Init(bool isGks, ISingleShapeDataViewModel singleShapeDataViewModel, ITableItemShapeLineViewModel shapeLine)
        {
            optionsControl.Init(isGks, singleShapeDataViewModel, shapeLine);
            isInitialized = true;
            DataContext = new GoreKnittingOptionsDialogViewModel(optionsControl.View);
            InitViewModel();
        }

        public override void Cleanup()
        {
            if (isInitialized)
            {
                optionsControl.Cleanup();
                isInitialized = false;
            }

            base.Cleanup();
        }
    }

    [HelpTopic(HelpTopicId.Dialog_GoreKnittingOptions)]
    public class GoreKnittingOptionsDialogViewModel : DialogViewModelBase
    {
        public GoreKnittingOptionsDialogViewModel(FrameworkElement optionsView)
        {
            OptionsView = optionsView;
            // The label of the command that opens the dialog.
            Title = TranslationManager.Translation["OpenGoreKnittingOptionsDialog"].ToString();
        }

        public FrameworkElement OptionsView { get; }
    }
}
