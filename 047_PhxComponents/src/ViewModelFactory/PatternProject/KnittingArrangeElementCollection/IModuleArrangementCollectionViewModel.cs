/*
 * Defines the view model for a project's module arrangements, mirroring the color arrangement
 * collection. It exposes a read-only observable list, links to the owning project and the
 * underlying data collection, and lookups by data object or Key16. Temporary view models are
 * created, fetched in edit mode and cleaned up through separate calls.
 */
using System.Collections.ObjectModel;

using Phx.Components.ViewModelFactory.Base;

using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    public interface IModuleArrangementCollectionViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Read-only to callers; additions and removals happen inside the implementation, and
        /// bindings are notified through the observable collection.
        /// </summary>
        ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> Collection { get; }

        /// <summary>
        /// Back-reference to the owning project, whose ModuleArrangementCollectionViewModel
        /// property returns this interface type.
        /// </summary>
        IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        IModuleArrangementCollection ModuleArrangementCollection { get; }
        /// <summary>
        /// Lookup overloads by data object or by Key16; Key16 matches the type of
        /// IModuleArrangementLocalViewModel.Key.
        /// </summary>
        IModuleArrangementLocalViewModel GetModuleArrangementLocalViewModel(IModuleArrangementData moduleArrangementData);
        IModuleArrangementLocalViewModel GetModuleArrangementLocalViewModel(Key16 keKey16);

        /// <summary>
        /// Create and cleanup work on the same IModuleArrangementLocalTemporaryViewModel type, so
        /// an instance from here can be handed to the cleanup method.
        /// </summary>
        IModuleArrangementLocalTemporaryViewModel CreateModuleArrangementUnmanagedViewModel(
            IModuleArrangementData moduleArrangementElementData);
        void CleanupUnmanagedModuleArrangementViewModel(
            IModuleArrangementLocalTemporaryViewModel moduleArrangementLocalViewModel);

        /// <summary>
        /// Returns the same temporary type as the create method, resolved from a data object for
        /// edit mode.
        /// </summary>
        IModuleArrangementLocalTemporaryViewModel
            GetModuleArrangementLocalInEditModeViewModel(IModuleArrangementData moduleArrangementData);

    }
}
