using System;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.FabricPieceProperties;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Shape.FabricPieceProperties
{
    /// <summary>
    /// The properties window of a fabric piece (declared nowhere; written from its caller, the main
    /// window's fabric piece properties dialog service, which the grading views open, as the
    /// knitting element properties dialog): it shows 048's fabric piece property page over 048's
    /// fabric piece view model, which writes each change itself; while the window is active its
    /// fabric piece is the transaction manager's data.
    /// </summary>
    public partial class FabricPiecePropertiesDialog : DialogBase, IFabricPiecePropertiesDialog
    {
        private FabricPiecePropertiesDialogViewModel viewModel;

        public FabricPiecePropertiesDialog()
        {
            InitializeComponent();
        }

        public void Init(ITableItemFabricPieceViewModel fabricPieceViewModel)
        {
            viewModel = new FabricPiecePropertiesDialogViewModel(fabricPieceViewModel, new FabricPieceWrapperViewModel(fabricPieceViewModel, true));
            DataContext = viewModel;
            InitViewModel();
        }

        public override void Cleanup()
        {
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }

        protected override void OnActivated(EventArgs e)
        {
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = viewModel.FabricPiece.DataItem;
            base.OnActivated(e);
        }
    }

    public class FabricPiecePropertiesDialogViewModel : DialogViewModelBase
    {
        public FabricPiecePropertiesDialogViewModel(ITableItemFabricPieceViewModel fabricPiece, FabricPieceWrapperViewModel propertiesViewModel)
        {
            FabricPiece = fabricPiece;
            PropertiesViewModel = propertiesViewModel;
            // The label of the command that opens it (the grading views' fabric piece menu).
            Title = TranslationManager.Translation["ComponentControls_ShapeSizeListControl_ContextMenu_ShowSingleShapeTypePropertiesDialogCommand"].ToString() + " - " + fabricPiece.Name;
        }

        public ITableItemFabricPieceViewModel FabricPiece { get; }

        public FabricPieceWrapperViewModel PropertiesViewModel { get; }

        public override void Cleanup()
        {
            PropertiesViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
