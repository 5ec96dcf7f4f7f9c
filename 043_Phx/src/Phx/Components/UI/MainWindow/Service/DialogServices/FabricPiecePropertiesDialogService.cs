/*
 * Creates one fabric piece properties dialog per ITableItemFabricPieceViewModel for the
 * multiple-dialog base. The dialog is resolved through the dependency injection factory and
 * initialized with the view model. Tracking, showing and closing are handled by the base class.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Shape.FabricPieceProperties;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the FabricPieceProperties dialog.
    /// </summary>
    public class FabricPiecePropertiesDialogService : MultipleDialogServiceBase<IFabricPiecePropertiesDialog, ITableItemFabricPieceViewModel>, IFabricPiecePropertiesDialogService
    {
        /// <summary>
        /// Creates and initializes the dialog.
        /// </summary>
        /// <returns></returns>
        protected override IFabricPiecePropertiesDialog CreateAndInitDialog(ITableItemFabricPieceViewModel data)
        {
            IFabricPiecePropertiesDialog dialog = DependencyInjectionFactory.GetInstance<IFabricPiecePropertiesDialog>();
            // Init must run before returning, because OpenDialog in the base shows the dialog as
            // soon as this method returns.
            dialog.Init(data);
            return dialog;
        }
    }
}
