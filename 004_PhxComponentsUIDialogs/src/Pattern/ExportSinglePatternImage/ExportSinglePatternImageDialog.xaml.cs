/*
 * Code-behind for the single-pattern image export dialog. After construction it holds no view
 * model of its own. Init supplies the fabric view, pattern data and state, which go into a new
 * view model set as DataContext.
 */
using Phx.Components.UI.Theme;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.Dialogs.Pattern.ExportSinglePatternImage
{
    /// <summary>
    /// Interaction logic for ExportSinglePatternImageDialog.xaml
    /// </summary>
    public partial class ExportSinglePatternImageDialog : DialogBase, IExportSinglePatternImageDialog
    {

        #region Constructors and Destructors

        public ExportSinglePatternImageDialog()
        {
            GenericLoader.Load();
            InitializeComponent();
        }
        #endregion

        public void Init(IFabricViewCppBase fabricViewCpp, ISinglePatternDataViewModel singlePatternDataViewModel, IStateDataBase stateData)
        {
            DataContext = new ExportSinglePatternImageDialogViewModel(fabricViewCpp, singlePatternDataViewModel, stateData);
            // Runs after DataContext is assigned. Each call to Init builds a fresh view model, so
            // nothing from an earlier view model carries over.
            InitViewModel();
        }
    }
}
