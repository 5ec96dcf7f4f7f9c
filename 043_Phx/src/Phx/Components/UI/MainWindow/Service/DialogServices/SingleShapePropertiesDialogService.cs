/*
 * Supplies the factory step for MultipleDialogServiceBase, using single shape data view models as
 * the data type. Each call resolves a fresh single shape properties dialog from the dependency
 * injection factory. It initialises the dialog with the given shape data before returning it.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class SingleShapePropertiesDialogService : MultipleDialogServiceBase<ISingleShapePropertiesDialog, ISingleShapeDataViewModel>, ISingleShapePropertiesDialogService
    {
        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>ISingleShapePropertiesDialog</returns>
        protected override ISingleShapePropertiesDialog CreateAndInitDialog(ISingleShapeDataViewModel data)
        {
            var d = GetInstance<ISingleShapePropertiesDialog>();
            d.Init(data);
            return d;
        }
    }
}
