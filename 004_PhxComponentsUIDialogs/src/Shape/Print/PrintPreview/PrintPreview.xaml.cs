/*
 * Code-behind for the print-preview window. It binds a new PrintPreviewViewModel with the window
 * itself as parent and restores the placement stored in inter-process data. It writes the
 * placement back when the window starts closing. Init passes in the shape collection that the view
 * model's Title reads, so the title cannot be built before Init runs.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Shape.Print.Preview;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System.ComponentModel;

namespace Phx.Components.UI.Dialogs.Shape.Print.PrintPreview
{
    public partial class PrintPreviewDialog : DialogBase, IPrintPreviewDialog
    {
        public PrintPreviewDialog()
        {
            InitializeComponent();

            // Cancel is switched off, so the preview can be closed but not cancelled.
            IsCancelSupported = false;
            DataContext = new PrintPreviewViewModel(this);

            IInterProcessData data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(data.GetPrintingPreviewDialog());

            Closing += OnClosing;
        }

        public PrintPreviewViewModel ViewModel
        {
            get
            {
                // The 'as' cast yields null if DataContext has been replaced by an object of
                // another type.
                return this.DataContext as PrintPreviewViewModel;
            }
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            DependencyInjectionFactory.GetInstance<IInterProcessData>().SetPrintingPreviewDialog(this.GetPositionSizeAndWindowsState());
            // The handler detaches itself, so the placement is saved at most once: if a close is
            // cancelled and tried again, the second attempt does not save.
            Closing -= OnClosing;
        }

        public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            ViewModel.ShapeCollectionViewModel = shapeCollectionViewModel;
        }
    }
}
