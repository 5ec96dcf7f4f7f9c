using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.UI.ApplicationService.Services;

/// <summary>
/// Opens and closes the properties dialogs of the single shapes, one per single shape.
/// </summary>
public interface ISingleShapePropertiesDialogService : IMultipleDialogServiceBase<ISingleShapePropertiesDialog, ISingleShapeDataViewModel>
{
}
