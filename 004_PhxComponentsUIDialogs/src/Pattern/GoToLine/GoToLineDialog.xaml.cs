using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Pattern.GoToLine
{
    /// <summary>
    /// The "go to line" dialog of the raster views (declared nowhere; its view model is 004's
    /// GoToLineDialogViewModel, which works on the active drawing view, jumps and closes itself;
    /// opened non-modal by the main window's go-to-line dialog service).
    /// </summary>
    public partial class GoToLineDialog : DialogBase, IGoToLineDialog
    {
        public GoToLineDialog()
        {
            InitializeComponent();
            // The label of the ribbon command that opens it.
            Title = TranslationManager.Translation["MainWindow_Ribbon_GoTo_Label"].ToString();
            DataContext = new GoToLineDialogViewModel();
            InitViewModel();
        }
    }
}
