/*
 * Keeps at most one shape data properties dialog open, through SingleDialogServiceBase. The base
 * OpenDialog calls CreateAndInitDialog only when no dialog is open. This override resolves the
 * dialog from the dependency injection factory and binds it to the shape collection, which it
 * reaches through the parent container's main window view model.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.Shape.ShapeDataProperties;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.DependencyInjectionFactory;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public class ShapeDataPropertiesDialogService : SingleDialogServiceBase<IShapeDataPropertiesDialog>, IShapeDataPropertiesDialogService
    {
        /// <summary>
        /// Constr
        /// </summary>
        /// <param name="parent"></param>
        public ShapeDataPropertiesDialogService(DialogContainerService parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Returns the parent DialogContainerService instance.
        /// </summary>
        public DialogContainerService Parent { get; }

        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>IShapeDataPropertiesDialog</returns>
        protected override IShapeDataPropertiesDialog CreateAndInitDialog()
        {
            var d = GetInstance<IShapeDataPropertiesDialog>();
            // The view model chain is read each time a new dialog is created, so a dialog opened
            // after the previous one closed binds to whichever shape collection the project holds
            // at that moment.
            d.Init(Parent.MainWindowViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel);
            return d;
        }
    }
}
