using Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens the ShapeDataPropertiesDialog (one dialog at a time); implemented by the main window's ShapeDataPropertiesDialogService.
/// </summary>
public interface IShapeDataPropertiesDialogService : ISingleDialogServiceBase<IShapeDataPropertiesDialog>
{
}
