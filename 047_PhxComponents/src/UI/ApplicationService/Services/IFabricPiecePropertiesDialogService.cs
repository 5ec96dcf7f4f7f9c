using Phx.Components.UI.Dialogs.Shape.FabricPieceProperties;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens and closes the properties dialogs of the fabric pieces, one per fabric piece.
/// </summary>
public interface IFabricPiecePropertiesDialogService : IMultipleDialogServiceBase<IFabricPiecePropertiesDialog, ITableItemFabricPieceViewModel>
{
}
